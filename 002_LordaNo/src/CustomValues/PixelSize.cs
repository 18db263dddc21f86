/*
 * A width and height pair of doubles that is equal only when both parts match exactly, and that
 * prints as the two values joined by a comma, each formatted through Tools.ToMoney.
 */
using System.Drawing;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.CustomValues
{
	public struct PixelSize
	{
		private double MyXValue;
		private double MyYValue;

		public PixelSize(double NewValueX, double NewValueY)
		{
			this.MyXValue = NewValueX;
			this.MyYValue = NewValueY;
		}

		public double X
		{
			get
			{
				return MyXValue;
			}
			set
			{
				MyXValue = value;
			}
		}

		public double Y
		{
			get
			{
				return MyYValue;
			}
			set
			{
				MyYValue = value;
			}
		}

		public override int GetHashCode()
		{
			// Sizes that are equal as doubles always hash alike, while different doubles that
			// round to the same float share a hash but still compare unequal.
			SizeF S = new SizeF((float)MyXValue, (float)MyYValue);
			return S.GetHashCode();
		}
		
		public override bool Equals(object obj)
		{
			if (obj is PixelSize)
			{
				PixelSize C = (PixelSize)obj;
				return (C.X == MyXValue && ((PixelSize)obj).Y == MyYValue);
			}
			return false;
		}

		public static bool operator ==(PixelSize x, PixelSize y)
		{
			return (x.X == y.X && x.Y == y.Y);
		}

		public static bool operator !=(PixelSize x, PixelSize y)
		{
			return (x.X != y.X || !(x.Y == y.Y));
		}

		public override string ToString()
		{
			return Tools.ToMoney(MyXValue) + "," + Tools.ToMoney(MyYValue);
		}
	}
}
