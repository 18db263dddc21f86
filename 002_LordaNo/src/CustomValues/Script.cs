/*
 * Wraps script text as a value type that compares by ordinal string equality and converts
 * implicitly to string. A default Script holds null, which ToString and the conversion return as
 * is.
 */
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.CustomValues
{
	public struct Script
	{
		private string MyValue;

		public Script(string NewValue)
		{
			this.MyValue = NewValue;
		}

		public string Value
		{
			get
			{
				return MyValue;
			}
			set
			{
				MyValue = value;
			}
		}

		public override int GetHashCode()
		{
			return MyValue.GetHashCode();
		}
		
		public override bool Equals(object obj)
		{
			if (obj is Script)
			{
				return ((Script)obj).Value == MyValue;
			}
			return false;
		}

		public static bool operator ==(Script x, Script y)
		{
			return (x.Value == y.Value);
		}

		public static bool operator !=(Script x, Script y)
		{
			return (x.Value != y.Value);
		}

		public static implicit operator string(Script x)
		{
			return x.Value;
		}

		public override string ToString()
		{
			return MyValue;
		}
	}
}
