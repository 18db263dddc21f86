/*
 * Value types for integer and double-precision sizes, points and rectangles, with conversions to
 * and from their System.Drawing counterparts. Integer types built from float sources round each
 * component with Math.Round, while the double types copy float values without rounding. Every type
 * compares field by field through Equals, == and !=, and the two rectangle types also accept each
 * other in Equals. The rectangle types add edge properties, point and rectangle hit tests, and
 * intersection tests that treat the right and bottom edges as exclusive, and HCRectangle can merge
 * two rectangles into one bounding rectangle.
 */
using System;

namespace PeldeLia
{
	public struct HCSize
	{

		public int Width;
		public int Height;

		public HCSize(int NewWidth, int NewHeight)
		{
			Width=NewWidth;
			Height=NewHeight;
		}
		public HCSize(System.Drawing.Size S)
		{
			Width=S.Width;
			Height=S.Height;
		}
		/// <summary>
		/// Math.Round uses banker's rounding by default, so a midpoint goes to the even integer: a
		/// width of 2.5 becomes 2 and 3.5 becomes 4, and the cast to int happens only after
		/// rounding.
		/// </summary>
		public HCSize(System.Drawing.SizeF S)
		{
			Width=(int) Math.Round(S.Width);
			Height=(int) Math.Round(S.Height);
		}

		/// <summary>
		/// Only a boxed HCSize can be equal; any other object, null included, gives false, so an
		/// HCSizeD holding the same numbers still compares unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is HCSize)
			{
				HCSize S=(HCSize) obj;
				return S.Width==Width &&
					S.Height==Height;
			}
			else
			{
				return false;
			}
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCSize s1, HCSize s2)
		{
			return s1.Width==s2.Width &&
				s1.Height==s2.Height;
		}
		public static bool operator !=(HCSize s1, HCSize s2)
		{
			return s1.Width!=s2.Width ||
				s1.Height!=s2.Height;
		}



		public override string ToString()
		{
			return "[Size "+Width+","+Height+"]";
		}

		public System.Drawing.Size ToWinSize()
		{
			return new System.Drawing.Size(Width, Height);
		}
		public System.Drawing.SizeF ToWinSizeF()
		{
			return new System.Drawing.SizeF(Width, Height);
		}
	}
	public struct HCSizeD
	{
		public double Width;
		public double Height;

		public HCSizeD(double NewWidth, double NewHeight)
		{
			Width=NewWidth;
			Height=NewHeight;
		}
		/// <summary>
		/// Float values widen to double exactly, so nothing is rounded here, unlike the HCSize
		/// constructor from SizeF.
		/// </summary>
		public HCSizeD(System.Drawing.SizeF NewSize)
		{
			Width=NewSize.Width;
			Height=NewSize.Height;
		}

		public override bool Equals(object obj)
		{
			if (obj is HCSizeD)
			{
				HCSizeD S=(HCSizeD) obj;
				return S.Width==Width &&
					S.Height==Height;
			}
			else
			{
				return false;
			}
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCSizeD S1, HCSizeD S2)
		{
			return S1.Width==S2.Width &&
				S1.Height==S2.Height;
		}
		public static bool operator !=(HCSizeD S1, HCSizeD S2)
		{
			return S1.Width!=S2.Width ||
				S1.Height!=S2.Height;
		}



		public override string ToString()
		{
			// String concatenation formats the doubles with the current culture, so on some
			// machines 1.5 prints as 1,5, which then reads ambiguously next to the comma
			// separator.
			return "[SizeD "+Width+","+Height+"]";
		}
	}




	public struct HCPoint
	{
		public int X;
		public int Y;

		public HCPoint(int NewX, int NewY)
		{
			X=NewX;
			Y=NewY;
		}
		public HCPoint(System.Drawing.Point P)
		{
			X=P.X;
			Y=P.Y;
		}

		public override bool Equals(object obj)
		{
			if (obj is HCPoint)
			{
				HCPoint P=(HCPoint) obj;
				return P.X==X &&
					P.Y==Y;
			}
			else
			{
				return false;
			}
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCPoint P1, HCPoint P2)
		{
			return P1.X==P2.X &&
				P1.Y==P2.Y;
		}
		public static bool operator !=(HCPoint P1, HCPoint P2)
		{
			return P1.X!=P2.X ||
				P1.Y!=P2.Y;
		}



		/// <summary>
		/// Returns an HCPointD with the same coordinates; int to double is exact, so the values do
		/// not change.
		/// </summary>
		public HCPointD ToPointF()
		{
			return new HCPointD(X, Y);
		}
		public System.Drawing.PointF ToWinPointF()
		{
			return new System.Drawing.PointF(X, Y);
		}
		public System.Drawing.Point ToWinPoint()
		{
			return new System.Drawing.Point(X, Y);
		}

		public override string ToString()
		{
			return "[HCPoint "+X+","+Y+"]";
		}
	}
	public struct HCPointD
	{
		public double X;
		public double Y;

		public HCPointD(double NewX, double NewY)
		{
			X=NewX;
			Y=NewY;
		}


		public override bool Equals(object obj)
		{
			if (obj is HCPointD)
			{
				HCPointD P=(HCPointD) obj;
				return P.X==X &&
					P.Y==Y;
			}
			else
			{
				return false;
			}
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCPointD P1, HCPointD P2)
		{
			return P1.X==P2.X &&
				P1.Y==P2.Y;
		}
		public static bool operator !=(HCPointD P1, HCPointD P2)
		{
			return P1.X!=P2.X ||
				P1.Y!=P2.Y;
		}

		/// <summary>
		/// Each double is narrowed to float, which keeps only about seven significant digits, so
		/// large or finely fractional coordinates come back approximately.
		/// </summary>
		public System.Drawing.PointF ToWinPointF()
		{
			return new System.Drawing.PointF((float) X, (float) Y);
		}

		public override string ToString()
		{
			return "[HCPointD "+X+","+Y+"]";
		}
	}



	public struct HCRectangle
	{

		public int X;
		public int Y;
		public int Width;
		public int Height;

		public HCRectangle(int NewX, int NewY, int NewWidth, int NewHeight)
		{
			X=NewX;
			Y=NewY;
			Width=NewWidth;
			Height=NewHeight;
		}
		public HCRectangle(System.Drawing.Rectangle Rec)
		{
			X=Rec.X;
			Y=Rec.Y;
			Width=Rec.Width;
			Height=Rec.Height;
		}
		/// <summary>
		/// Each component is rounded on its own, so the right edge is not rounded from X+Width: X
		/// 0.5 and Width 0.5 give X 0 and Width 0, although the float right edge was 1.0.
		/// </summary>
		public HCRectangle(System.Drawing.RectangleF Rec)
		{
			X=(int) Math.Round(Rec.X);
			Y=(int) Math.Round(Rec.Y);
			Width=(int) Math.Round(Rec.Width);
			Height=(int) Math.Round(Rec.Height);
		}

		public HCRectangle(HCPoint Location, HCSize NewSize)
		{
			X=Location.X;
			Y=Location.Y;
			Width=NewSize.Width;
			Height=NewSize.Height;
		}


		/// <summary>
		/// An HCRectangleD argument is also accepted, with this rectangle's ints widened to double,
		/// so HCRectangleD(1,2,3,4) equals HCRectangle(1,2,3,4) here even though the == operator
		/// only takes two HCRectangles.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is HCRectangle)
			{
				HCRectangle Rec=(HCRectangle) obj;
				return Rec.X==X &&
					Rec.Y==Y &&
					Rec.Width==Width &&
					Rec.Height==Height;
			}
			else if (obj is HCRectangleD)
			{
				HCRectangleD Rec=(HCRectangleD) obj;
				return Rec.X==X &&
					Rec.Y==Y &&
					Rec.Width==Width &&
					Rec.Height==Height;
			}
			else
			{
				return false;
			}
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCRectangle Rec1, HCRectangle Rec2)
		{
			return Rec1.X==Rec2.X &&
				Rec1.Y==Rec2.Y &&
				Rec1.Width==Rec2.Width &&
				Rec1.Height==Rec2.Height;
		}
		public static bool operator !=(HCRectangle Rec1, HCRectangle Rec2)
		{
			return Rec1.X!=Rec2.X ||
				Rec1.Y!=Rec2.Y ||
				Rec1.Width!=Rec2.Width ||
				Rec1.Height!=Rec2.Height;
		}


		public int Left
		{
			get { return X; }
		}
		public int Top
		{
			get { return Y; }
		}
		/// <summary>
		/// Right and Bottom are computed on demand and are exclusive edges: X 10 with Width 5 gives
		/// Right 15, one past the last covered column.
		/// </summary>
		public int Right
		{
			get { return X+Width; }
		}
		public int Bottom
		{
			get { return Y+Height; }
		}

		/// <summary>
		/// Setting Location only writes X and Y, so the rectangle moves while Width and Height stay
		/// the same.
		/// </summary>
		public HCPoint Location
		{
			get
			{
				return new HCPoint(X, Y);
			}
			set
			{
				X=value.X;
				Y=value.Y;
			}
		}


		public HCSize Size
		{
			get
			{
				return new HCSize(Width, Height);
			}
			set
			{
				Width=value.Width;
				Height=value.Height;
			}
		}

		public System.Drawing.Rectangle ToWinRectangle()
		{
			return new System.Drawing.Rectangle(X, Y, Width, Height);
		}
		public HCRectangleD ToRectangleD()
		{
			return new HCRectangleD(X, Y, Width, Height);
		}

		public bool IntersectsWith(HCRectangle Rec)
		{
			// The right and bottom tests use >, so a rectangle that ends exactly at this one's
			// left or top edge does not count as intersecting.
			return (Rec.Right>Left && Rec.Left<Right && Rec.Bottom>Top && Rec.Top<Bottom);
		}
		/// <summary>
		/// This rectangle's int edges are widened to double, so a fractional edge such as Right
		/// 10.5 against Left 10 counts as overlapping.
		/// </summary>
		public bool IntersectsWith(HCRectangleD Rec)
		{
			return (Rec.Right>Left && Rec.Left<Right && Rec.Bottom>Top && Rec.Top<Bottom);
		}

		/// <summary>
		/// All four tests are inclusive, so a rectangle contains itself and any rectangle that
		/// touches its edges from the inside.
		/// </summary>
		public bool Contains(HCRectangle Rec)
		{
			return (Rec.Left>=Left && Rec.Right<=Right && Rec.Top>=Top && Rec.Bottom<=Bottom);
		}

		/// <summary>
		/// The parameters shadow the X and Y fields, so the bounds come from Left and Top. The
		/// right and bottom edges are exclusive: in (0,0,10,10) the point (9,9) is inside and
		/// (10,10) is not.
		/// </summary>
		public bool Contains(int X, int Y)
		{
			return (X>=Left && Y>=Top && X<Right && Y<Bottom);
		}
		public bool Contains(HCPoint P)
		{
			return (P.X>=Left && P.Y>=Top && P.X<Right && P.Y<Bottom);
		}
		public bool Contains(HCPointD P)
		{
			return (P.X>=Left && P.Y>=Top && P.X<Right && P.Y<Bottom);
		}

		/// <summary>
		/// Takes the smaller left and top edges and the larger right and bottom edges. Example: A
		/// (0,0,10,10) and B (5,-5,10,10) give left 0, top -5, right 15, bottom 10, so the result
		/// is (0,-5,15,15). Zero-size rectangles are not skipped, so a default (0,0,0,0) still
		/// stretches the result to reach the origin.
		/// </summary>
		public static HCRectangle Union(HCRectangle A, HCRectangle B)
		{
			int NewX=A.X;
			int NewY=A.Y;
			int Right=A.Right;
			int Bottom=A.Bottom;
			if (B.X<NewX) NewX=B.X;
			if (B.Y<NewY) NewY=B.Y;
			if (B.Right>Right) Right=B.Right;
			if (B.Bottom>Bottom) Bottom=B.Bottom;
			return new HCRectangle(NewX, NewY,
				Right-NewX, Bottom-NewY);
		}


		public override string ToString()
		{
			return "[Rectangle "+X+","+Y+" : "+Width+","+Height+"]";
		}
	}
	public struct HCRectangleD
	{

		public double X;
		public double Y;
		public double Width;
		public double Height;

		public HCRectangleD(double NewX, double NewY, double NewWidth, double NewHeight)
		{
			X=NewX;
			Y=NewY;
			Width=NewWidth;
			Height=NewHeight;
		}
		public HCRectangleD(System.Drawing.Rectangle Rec)
		{
			X=Rec.X;
			Y=Rec.Y;
			Width=Rec.Width;
			Height=Rec.Height;
		}
		/// <summary>
		/// Unlike the HCRectangle constructor from RectangleF, the float values are kept without
		/// rounding.
		/// </summary>
		public HCRectangleD(System.Drawing.RectangleF Rec)
		{
			X=Rec.X;
			Y=Rec.Y;
			Width=Rec.Width;
			Height=Rec.Height;
		}

		public override bool Equals(object obj)
		{
			if (obj is HCRectangleD)
			{
				HCRectangleD Rec=(HCRectangleD) obj;
				return Rec.X==X &&
					Rec.Y==Y &&
					Rec.Width==Width &&
					Rec.Height==Height;
			}
			else if (obj is HCRectangle)
			{
				HCRectangle Rec=(HCRectangle) obj;
				return Rec.X==X &&
					Rec.Y==Y &&
					Rec.Width==Width &&
					Rec.Height==Height;
			}
			else
			{
				return false;
			}
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCRectangleD Rec1, HCRectangleD Rec2)
		{
			return Rec1.X==Rec2.X &&
				Rec1.Y==Rec2.Y &&
				Rec1.Width==Rec2.Width &&
				Rec1.Height==Rec2.Height;
		}
		public static bool operator !=(HCRectangleD Rec1, HCRectangleD Rec2)
		{
			return Rec1.X!=Rec2.X ||
				Rec1.Y!=Rec2.Y ||
				Rec1.Width!=Rec2.Width ||
				Rec1.Height!=Rec2.Height;
		}


		public double Left
		{
			get { return X; }
		}
		public double Top
		{
			get { return Y; }
		}
		public double Right
		{
			get { return X+Width; }
		}
		public double Bottom
		{
			get { return Y+Height; }
		}

		public HCPointD Location
		{
			get
			{
				return new HCPointD(X, Y);
			}
			set
			{
				X=value.X;
				Y=value.Y;
			}
		}


		public HCSizeD Size
		{
			get
			{
				return new HCSizeD(Width, Height);
			}
			set
			{
				Width=value.Width;
				Height=value.Height;
			}
		}

		/// <summary>
		/// The doubles are narrowed to float, so very large or finely fractional coordinates lose
		/// precision.
		/// </summary>
		public System.Drawing.RectangleF ToWinRectangleF()
		{
			return new System.Drawing.RectangleF((float) X, (float) Y, (float) Width, (float) Height);
		}

		public bool IntersectsWith(HCRectangle Rec)
		{
			return (Rec.Right>Left && Rec.Left<Right && Rec.Bottom>Top && Rec.Top<Bottom);
		}
		public bool IntersectsWith(HCRectangleD Rec)
		{
			return (Rec.Right>Left && Rec.Left<Right && Rec.Bottom>Top && Rec.Top<Bottom);
		}

		/// <summary>
		/// Same half-open rule as HCRectangle: for a rectangle at 0 with Width 2.5, x 2.4 is inside
		/// and x 2.5 is not.
		/// </summary>
		public bool Contains(HCPoint P)
		{
			return (P.X>=Left && P.Y>=Top && P.X<Right && P.Y<Bottom);
		}
		public bool Contains(HCPointD P)
		{
			return (P.X>=Left && P.Y>=Top && P.X<Right && P.Y<Bottom);
		}


		public override string ToString()
		{
			return "[RectangleD "+X+","+Y+" : "+Width+","+Height+"]";
		}
	}
}
