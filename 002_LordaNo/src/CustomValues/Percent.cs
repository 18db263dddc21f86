/*
 * A whole-number percentage held as a plain int, compared by that int alone and implicitly
 * convertible to int. ToString gives only the digits, with no percent sign, so 25 prints as "25".
 */
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.CustomValues
{
	public struct Percent
	{
		private int MyValue;

		public Percent(int NewValue)
		{
			this.MyValue = NewValue;
		}

		public int Value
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
			if (obj is Percent)
			{
				return ((Percent)obj).Value == MyValue;
			}
			return false;
		}

		public static bool operator ==(Percent x, Percent y)
		{
			return (x.Value == y.Value);
		}

		public static bool operator !=(Percent x, Percent y)
		{
			return !(x.Value == y.Value);
		}

		public static implicit operator int(Percent x)
		{
			return x.Value;
		}

		public override string ToString()
		{
			return MyValue.ToString();
		}
	}
}
