/*
 * Wraps an HTML source string in a struct whose Equals and equality operators compare the string
 * contents and whose hash is the string's hash. The value converts implicitly to string and prints
 * as the raw string.
 */
using System;
using PeldeLia;

namespace LordaNo.CustomValues
{
	public struct HTMLSource
	{
		public HTMLSource(string NewValue)
		{
			MyValue = NewValue;
		}

		private string MyValue;
		public string Value
		{
			get { return MyValue; }
			set { MyValue = value; }
		}

		public override int GetHashCode()
		{
			return MyValue.GetHashCode();
		}

		public override bool Equals(System.Object obj)
		{
			if (obj is HTMLSource)
				return (((HTMLSource)(obj)).Value == MyValue);
			return false;
		}

		public static bool operator == (HTMLSource x, HTMLSource y)
		{
			return (x.Value == y.Value);
		}

		public static bool operator != (HTMLSource x, HTMLSource y)
		{
			return (x.Value != y.Value);
		}

		public static implicit operator String(HTMLSource x)
		{
			return x.Value;
		}

		public override string ToString()
		{
			return MyValue;
		}
	}
}
