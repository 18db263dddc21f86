/*
 * Wraps a string as a value type that compares, hashes, prints and converts like the string it
 * holds.
 */
using System;

namespace LordaNo.CustomValues
{
	public struct CSS
	{
		public CSS(string NewValue)
		{
			MyValue = NewValue;
		}

		public string Value {
			get {
				return MyValue;
			}
			set {
				MyValue = value;
			}
		}
		
		public override int GetHashCode()
		{
			// A default CSS holds null and hashes to 0.
			if (Value == null) {
				return 0;
			}
			return Value.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			// Equals only matches another CSS with the same text; a plain string is never equal.
			if (obj is CSS) {
				return ((CSS)obj).Value == Value;
			}
			return false;
		}

		public static bool operator == (CSS x, CSS y) {
			return x.Value == y.Value;
		}
		public static bool operator != (CSS x, CSS y) {
			return x.Value != y.Value;
		}
		/// <summary>
		/// The implicit conversion lets a CSS be passed wherever a string is expected.
		/// </summary>
		public static implicit operator String(CSS x) {
			return x.Value;
		}
		public override string ToString()
		{
			return MyValue;
		}
		
		string MyValue;
	}
}
