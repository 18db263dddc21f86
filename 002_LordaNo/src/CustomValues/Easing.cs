/*
 * Wraps an easing value as a struct with value equality, a hash taken from the double, an implicit
 * conversion back to double and the double's own text form. Unlike Degrees, the constructor stores
 * the number without any range change.
 */
using System;
using PeldeLia;

namespace LordaNo.CustomValues
{
	public struct Easing
	{
		public Easing(double NewValue)
		{
			MyValue = NewValue;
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
			if (obj is Easing)
				return (((Easing)(obj)).Value == MyValue);
			return false;
		}

		public static bool operator == (Easing x, Easing y)
		{
			return (x.Value == y.Value);
		}

		public static bool operator != (Easing x, Easing y)
		{
			return (x.Value != y.Value);
		}

		public static implicit operator Double(Easing x)
		{
			return x.Value;
		}

		public override string ToString()
		{
			return MyValue.ToString();
		}
	}
}
