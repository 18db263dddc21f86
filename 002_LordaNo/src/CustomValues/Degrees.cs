/*
 * Wraps an angle in degrees, which the constructors and the + and - operators fold into the range
 * from 0 up to but not including 360. For example, -30 becomes 330 and 725 becomes 5. Equality and
 * hashing use the stored double, and the value converts implicitly to double. The Value setter
 * stores its input without folding.
 */
using System;
using PeldeLia;

namespace LordaNo.CustomValues
{
	public struct Degrees
	{
		public Degrees(double NewValue)
		{
			MyValue = NewValue;
			while (MyValue < 0)
				MyValue += 360;
			while (MyValue >= 360)
				MyValue -= 360;
		}

		public Degrees(string NewValue)
		{
			MyValue = Tools.ToDouble(NewValue);
			while (MyValue < 0)
				MyValue += 360;
			while (MyValue >= 360)
				MyValue -= 360;
		}

		private double MyValue;
		public double Value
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
			if (obj is Degrees)
				return (((Degrees)(obj)).Value == MyValue);
			return false;
		}

		public static bool operator == (Degrees x, Degrees y)
		{
			return (x.Value == y.Value);
		}

		public static bool operator != (Degrees x, Degrees y)
		{
			return (x.Value != y.Value);
		}

		public static implicit operator Double(Degrees x)
		{
			return x.Value;
		}

		/// <summary>
		/// Each operator builds a new Degrees through the folding constructor, so 350 + 20 gives
		/// 10.
		/// </summary>
		public static Degrees operator + (Degrees x, double y)
		{
			return new Degrees(x.Value + y);
		}

		public static Degrees operator + (Degrees x, int y)
		{
			return new Degrees(x.Value + y);
		}

		public static Degrees operator - (Degrees x, double y)
		{
			return new Degrees(x.Value - y);
		}

		public static Degrees operator - (Degrees x, int y)
		{
			return new Degrees(x.Value - y);
		}

		public override string ToString()
		{
			return Tools.ToMoney(MyValue);
		}

		/// <summary>
		/// Trims trailing zeros from the formatted text, so 12.50 becomes 12.5. The dot is removed
		/// only after two zeros have gone, so 90.00 becomes 90. A degree sign is then appended.
		/// </summary>
		public string ToDisplayString()
		{
			string ret = Tools.ToMoney(MyValue);
			if (ret.EndsWith("0"))
			{
				ret = ret.Substring(0, ret.Length - 1);
				if (ret.EndsWith("0"))
				{
					ret = ret.Substring(0, ret.Length - 1);
					if (ret.EndsWith("."))
						ret = ret.Substring(0, ret.Length - 1);
				}
			}
			return ret + "°";
		}
	}
}
