using System;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.VectorDrawing
{
	/// <summary>
	/// Creates a line, bezier arc line given 2 points and a single adjustable int.
	/// </summary>
	public class DrawingLine
	{
		/// <summary>
		/// Adjust runs from -100 to 100 and sets the arc's sweep as Adjust/100 of 180 degrees. 0 is
		/// a straight line, 100 a half circle, and the sign picks the side the arc bulges to.
		/// </summary>
		HCPointD MyA, MyB;
		int MyAdjust;
		HCRectangleD MyArcBounds = new HCRectangleD();
		float MyStartAngle, MySweepAngle;
		/// <summary>
		/// These are the hit-test strips that Refresh rebuilds: five along an arc, or one along a
		/// straight line. Contains and Intersects look only at these strips, so they go stale until
		/// Refresh runs again.
		/// </summary>
		LineBounds[] LineB;

		/// <summary>
		/// Construct an empty line
		/// </summary>
		public DrawingLine()
		{
		}

		/// <summary>
		/// Construct from xml node
		/// </summary>
		/// <param name="N">The xml node to read from</param>
		public DrawingLine(XmlNode N)
		{
			// A missing adjust attribute leaves the line straight (0), which matches ToXml
			// dropping the attribute when Adjust is 0.
			if (N["adjust"] != null)
				MyAdjust = Convert.ToInt32( N[ "adjust" ].Value );
			if (N["x1"] != null && N["y1"] != null)
				MyA = new HCPointD( (float) (N["x1"].Value).ToDouble(), (float) (N["y1"].Value).ToDouble() );
			if (N["x2"] != null && N["y2"] != null)
				MyB = new HCPointD( (float) (N["x2"].Value).ToDouble(), (float) (N["y2"].Value).ToDouble() );
			// The arc bounds, angles and hit-test strips are derived values, so they must be built
			// once the points are read.
			Refresh();
		}

		/// <summary>
		/// Construct with normal adjust
		/// </summary>
		/// <param name="NewA">Point a</param>
		/// <param name="NewB">Point b</param>
		/// <param name="NewAdjust">The adjust</param>
		public DrawingLine(HCPoint NewA, HCPoint NewB, int NewAdjust)
		{
			MyA = NewA.ToPointF();
			MyB = NewB.ToPointF();
			MyAdjust = NewAdjust;
			Refresh();
		}

		/// <summary>
		/// Construct with normal adjust
		/// </summary>
		/// <param name="NewA">Point a</param>
		/// <param name="NewB">Point b</param>
		/// <param name="NewAdjust">The adjust</param>
		public DrawingLine(HCPointD NewA, HCPointD NewB, int NewAdjust)
		{
			MyA = NewA;
			MyB = NewB;
			MyAdjust = NewAdjust;
			Refresh();
		}

		/// <summary>
		/// Construct that tries to figure out the adjust, given A, B, and a mid point on the arc.  Gets called when user tries to autoclean points into an arc.
		/// </summary>
		/// <param name="NewA">Point a</param>
		/// <param name="Mid">A point on the arc</param>
		/// <param name="NewB">Point b</param>
		public DrawingLine(HCPointD NewA, HCPointD Mid, HCPointD NewB)
		{
			MyA = NewA;
			MyB = NewB;
			double Dist;
			// The sign of the mid point's distance to the chord decides which side the arc bulges
			// to and becomes the sign of Adjust.
			Dist = Tools.GetDistToLine( Mid.X, Mid.Y, NewA, NewB );
			if (Dist != 0)
			{
				HCPointD Center;
				double DistB;
				Center = CircleCenter( NewA, Mid, NewB );
				DistB = Math.Sqrt((NewA.X - Center.X) * (NewA.X - Center.X) + (NewA.Y - Center.Y) * (NewA.Y - Center.Y));
				if (DistB > 0)
				{
					double DistC;
					DistC = Math.Sqrt((NewA.X - NewB.X) * (NewA.X - NewB.X) + (NewA.Y - NewB.Y) * (NewA.Y - NewB.Y));
					// A chord of 4 or less is too short for a useful arc fit, so the line stays
					// straight.
					if (DistC > 4)
					{
						double r;
						// This is the central angle over the chord, 2*asin(chord/2/radius). With
						// the mid point on a half circle, chord = 2*radius, so the angle is PI and
						// Adjust is 100.
						r = 2 * Math.Asin(DistC / 2 / DistB);
						MyAdjust = (int) Math.Round(r / Math.PI * 100);
						if (Dist < 0) MyAdjust = -MyAdjust;
						if (MyAdjust > 100) MyAdjust = 100; else if (MyAdjust < -100) MyAdjust = -100;
						// A fitted bend of 4 or less in either direction is treated as noise and
						// snapped to a straight line.
						if (MyAdjust <= 4 && MyAdjust >= -4) 
							MyAdjust = 0;
					}
				}
			}
			Refresh();
		}

		/// <summary>
		/// Get the center of a circle which contains three points on its perimeter.  Used in auto-cleaning.
		/// </summary>
		/// <param name="A">First point in circle</param>
		/// <param name="B">Second point in circle</param>
		/// <param name="C">Third point in circle</param>
		/// <returns>Circle center</returns>
		private HCPointD CircleCenter(HCPointD A, HCPointD B, HCPointD C)
		{
			// This intersects the perpendicular bisectors of AB and BC, using the direction
			// vectors of the two chords.
			double ma, mb, mc, md;
			HCPointD Result = new HCPointD(0, 0);
			ma = (B.Y - A.Y);
			mb = (B.X - A.X);
			mc = (C.Y - B.Y);
			md = (C.X - B.X);
			double mab, mcd;
			mab = mb * (A.X + B.X) / 2 + ma * (A.Y + B.Y) / 2;
			mcd = md * (B.X + C.X) / 2 + mc * (B.Y + C.Y) / 2;
			Result.X = (mab * mc - ma * mcd) / (mb * mc - ma * md);
			Result.Y = (mb * mcd - mab * md) / (mb * mc - ma * md);
			return Result;
		}
		
		/// <summary>
		/// Get the bounding rectangle of the line
		/// </summary>
		/// <returns>Bounding rectangle</returns>
		public HCRectangleD GetBounds()
		{
			double left=0;
			double top=0;
			double right=0;
			double bottom=0;
			if (MyAdjust != 0)
			{
				double Start, Sweep;
				// Stored angles are in degrees, and the sampling below works in radians.
				Start = Math.PI * (GetStartAngle() / 180f);
				Sweep = Math.PI * (GetSweepAngle() / 180f);
				double Step = .1;
				double r;
				float X, Y;
				bool First = true;
				double MyRadius, MyCenterX, MyCenterY;
				MyRadius = MyArcBounds.Width / 2;
				MyCenterX = MyArcBounds.Left + MyArcBounds.Width / 2;
				MyCenterY = MyArcBounds.Top + MyArcBounds.Height / 2;
				// A negative sweep is turned into the same arc running forward, so the loop always
				// counts upward.
				if (Sweep < 0)
				{
					Start += Sweep;
					Sweep = -Sweep;
				}
				// The circle is sampled every 0.1 radians from the start angle. The result is a
				// close fit to the arc rather than its exact extent, and no sample is taken at
				// Start+Sweep itself.
				for (r = Start; r < Start + Sweep; r = r + Step)
				{
					X = (float) (MyCenterX + MyRadius * Math.Cos(r));
					Y = (float) (MyCenterY + MyRadius * Math.Sin(r));
					if (First)
					{
						left = X;
						top = Y;
						right = X;
						bottom = Y;
						First = false;
					}
					else
					{
						if (X < left) left = X;
						if (Y < top) top = Y;
						if (X > right) right = X;
						if (Y > bottom) bottom = Y;
					}
				}

			}
			else
			{
				if (MyA.X > MyB.X)
				{
					left = MyB.X;
					right = MyA.X;
				}
				else
				{
					left = MyA.X;
					right = MyB.X;
				}
				if (MyA.Y > MyB.Y)
				{
					top = MyB.Y;
					bottom = MyA.Y;
				}
				else
				{
					top = MyA.Y;
					bottom = MyB.Y;
				}
			}
			return new HCRectangleD(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Scale the drawing line in X and in Y
		/// </summary>
		/// <param name="ScaleX">Scale value for X</param>
		/// <param name="ScaleY">Scale value for Y</param>
		public void Scale(double ScaleX, double ScaleY)
		{
			MyA.X = (float) (MyA.X * ScaleX);
			MyA.Y = (float) (MyA.Y * ScaleY);
			MyB.X = (float) (MyB.X * ScaleX);
			MyB.Y = (float) (MyB.Y * ScaleY);
			Refresh();
		}

		/// <summary>
		/// Compare this line to another one. Used in undoing to quickly see if the points are the same.
		/// </summary>
		/// <param name="NewLine">The new line to compare to this</param>
		/// <returns>True if the points/adjust are the same, False otherwise</returns>
		public bool Match(DrawingLine NewLine)
		{
			// Points are compared for exact equality, so any move at all, however small, counts as
			// a change for undo.
			if (Adjust != NewLine.Adjust || A != NewLine.A || B != NewLine.B)
				return false;
			return true;
		}

		/// <summary>
		/// Make a copy of the drawingline
		/// </summary>
		/// <returns>The duplicate drawingline</returns>
		public DrawingLine Duplicate()
		{
			return new DrawingLine(new HCPointD(MyA.X,MyA.Y), new HCPointD(MyB.X,MyB.Y), MyAdjust);
		}
	
		/// <summary>
		/// Used a lot because arcs have to be sent as ellipses with a start angle and a sweep angle.
		/// </summary>
		/// <returns>The HCRectangleD enclosing the arc ellipse</returns>
		public HCRectangleD GetArcBounds()
		{
			return MyArcBounds;
		}
		/// <summary>
		/// Used a lot because arcs have to be sent as ellipses with a start angle and a sweep angle.
		/// </summary>
		/// <returns>The start angle of the drawing line.</returns>
		public float GetStartAngle()
		{
			return MyStartAngle;
		}

		/// <summary>
		/// Used a lot because arcs have to be sent as ellipses with a start angle and a sweep angle.
		/// </summary>
		/// <returns>The sweeping angle of the drawing line</returns>
		public float GetSweepAngle()
		{
			return MySweepAngle;
		}

		/// <summary>
		/// The adjust used to create the bezier curve on this DrawingLine
		/// </summary>
		public int Adjust
		{
			get
			{
				return MyAdjust;
			}
			set
			{
				// Values are clamped to -100..100, the range Refresh maps onto 0..180 degrees.
				// Setting this does not call Refresh.
				if (value < -100)
					value = -100;
				else if (value > 100)
					value = 100;
				MyAdjust = value;
			}
		}

		/// <summary>
		/// The A end point of this drawing line
		/// </summary>
		public HCPointD A
		{
			get
			{
				return MyA;
			}
			// The point setters do not call Refresh. Callers must refresh after changing an end,
			// or the arc and hit-test data stay stale.
			set
			{
				MyA = value;
			}
		}

		/// <summary>
		/// The B end point of this drawing line
		/// </summary>
		public HCPointD B
		{
			get
			{
				return MyB;
			}
			set
			{
				MyB = value;
			}
		}

		/// <summary>
		/// Tell if a certain point is inside the A grab area
		/// </summary>
		/// <param name="X">X value to check</param>
		/// <param name="Y">Y value to check</param>
		/// <returns>True if X,Y is in the grab area for A</returns>
		public bool AContains(int X, int Y)
		{
			// The grab area is an open 8x8 box around the end point, so a point exactly 4 away on
			// any axis misses.
			return (X > MyA.X - 4 && X < MyA.X + 4 && Y > MyA.Y - 4 && Y < MyA.Y + 4);
		}

		/// <summary>
		/// Tell if a certain point is inside the B grab area
		/// </summary>
		/// <param name="X">X value to check</param>
		/// <param name="Y">Y value to check</param>
		/// <returns>True if X,Y is in the grab area for B</returns>
		public bool BContains(int X, int Y)
		{
			return (X > MyB.X - 4 && X < MyB.X + 4 && Y > MyB.Y - 4 && Y < MyB.Y + 4);
		}

		/// <summary>
		/// Tell if a certain point is inside the line grab area
		/// </summary>
		/// <param name="X">X value to check</param>
		/// <param name="Y">Y value to check</param>
		/// <returns>True if X,Y is in the line's grab area</returns>
		public bool Contains(int X, int Y)
		{
			if (LineB != null)
			{
				for (int i=0; i<LineB.Length; i++)
				{
					if (LineB[i].Contains(X,Y))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tell if a certain line segment intersects with this line's grab area
		/// </summary>
		/// <param name="A">The A point of the segment</param>
		/// <param name="B">The B point of the segment</param>
		/// <param name="InterP">The intersection point (if they intersect)</param>
		/// <returns>True if the points intersect, false otherwise</returns>
		public bool Intersects(HCPoint A, HCPoint B, ref HCPointD InterP)
		{
			// A zero-length query segment is never reported as an intersection.
			if (LineB != null && A != B)
			{
				for (int i=0; i<LineB.Length; i++)
				{
					if (LineB[i].IntersectsLine(A,B, ref InterP))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Refreshes the line. Needed a lot when changing the adjust or the points.
		/// </summary>
		public void Refresh()
		{
			double MyRadius;
			double p, deltaX, deltaY;
			double Mag;
			p = Tools.GetAngleRad(MyA.X, MyA.Y, MyB.X, MyB.Y);
			deltaX = MyB.X - MyA.X;
			deltaY = MyB.Y - MyA.Y;
			Mag = Math.Sqrt( deltaX * deltaX + deltaY * deltaY );
			double Angle, EndAngle;
			// Half of the sweep angle is the angle the chord subtends from the center. With chord
			// length Mag, radius = Mag/2/sin(Angle/2), and the center sits Mag/2/tan(Angle/2) from
			// the chord's midpoint. For example, Adjust 50 with a chord of 10 gives a sweep of 90
			// degrees, a radius of about 7.07 and an offset of 5.
			Angle = Math.PI * ( Math.Abs(Adjust) / 100.0);
			double XPos;
			double  r;
			r = Math.Tan(Angle * .5);
			double d;
			d = Math.Sin(Angle / 2);
			XPos = 0;
			// When Adjust is 0, both terms are 0. The center then lands on the chord midpoint, the
			// radius is 0, and the arc bounds collapse to that point.
			if (r != 0)
				XPos = Mag*.5/r;
			MyRadius = 0;
			if (d != 0)
				MyRadius = ( Mag * .5 / d );
			HCPointD MyCenter;
			MyCenter = new HCPointD((MyB.X + MyA.X) * .5, (MyB.Y + MyA.Y) * .5);
			// The center is pushed perpendicular to the chord, to the left or right depending on
			// the sign of Adjust.
			EndAngle = Math.PI / 2;
			if (Adjust < 0)
				EndAngle = -EndAngle;
			//Adjust center so that the chord points will touch...
			double CenterX, CenterY;
			CenterX = (MyCenter.X + XPos * Math.Cos(p + EndAngle));
			CenterY = (MyCenter.Y + XPos * Math.Sin(p + EndAngle));
			//calculate start angle
			double myStart;
			myStart = p - EndAngle - Angle * .5;
			MyStartAngle = (float) (myStart / Math.PI * 180);
			MySweepAngle = (float) (Angle / Math.PI * 180);
			// For a negative Adjust, the same arc is described from its other end with a negative
			// sweep.
			if (Adjust < 0)
			{
				MyStartAngle += MySweepAngle;
				MySweepAngle = -MySweepAngle;
			}
			MyArcBounds = new HCRectangleD((float) (CenterX - MyRadius), (float) (CenterY - MyRadius), (float) (MyRadius * 2), (float) (MyRadius * 2));
			// An Adjust of -2..2 is hit-tested as a straight line. Anything larger is split into
			// five straight strips of equal angle along the arc.
			if (Adjust < -2 || Adjust > 2)
			{
				LineB = new LineBounds[5];
				double CurAngle, EndAngleX;
				for (int i = 0; i < 5; i++)
				{
					CurAngle = myStart + (i * .2 * Angle);
					EndAngleX = myStart + ((i+1) * .2 * Angle);
					LineB[i] = new LineBounds(new HCPointD( CenterX + MyRadius * Math.Cos(CurAngle), CenterY + MyRadius * Math.Sin(CurAngle)),	new HCPointD( CenterX + MyRadius * Math.Cos(EndAngleX), CenterY + MyRadius * Math.Sin(EndAngleX)) );
				}
			}
			else
			{
				LineB = new LineBounds[1];
				LineB[0] = new LineBounds(A,B);
			}
		}

		/// <summary>
		/// Save the drawingline to a xml subnode
		/// </summary>
		/// <returns>The part of the xml file that represents this line</returns>
		public string ToXml()
		{
			HCStringBuilder SB=new  HCStringBuilder();
			// The adjust attribute is written only for arcs. The reader treats a missing attribute
			// as 0.
			if (Adjust != 0)
			{
				SB.Append("\t\t\t\t<Line x1=\"" + A.X.ToDoubleOrInt() + "\" y1=\"" + A.Y.ToDoubleOrInt() + "\" x2=\"" + B.X.ToDoubleOrInt() + "\" y2=\"" + B.Y.ToDoubleOrInt() + "\" adjust=\"" + Adjust + "\" />\r\n");
			}
			else
			{
				SB.Append("\t\t\t\t<Line x1=\"" + A.X.ToDoubleOrInt() + "\" y1=\"" + A.Y.ToDoubleOrInt() + "\" x2=\"" + B.X.ToDoubleOrInt() + "\" y2=\"" + B.Y.ToDoubleOrInt() + "\" />" + "\r\n");
			}
			return SB.ToString();
		}
	}

	/// <summary>
	/// LineBounds encloses the line within a rectangular area (4 points) to do quick contains and intersects tests.
	/// </summary>
	internal class LineBounds
	{
		HCPointD[] Corners;
		HCPointD MyPointA;
		HCPointD MyPointB;


		/// <summary>
		/// Create the bounding rectangle around the line
		/// </summary>
		/// <param name="PointA">End point of segment</param>
		/// <param name="PointB">End point of segment</param>
		public LineBounds(HCPointD PointA, HCPointD PointB)
		{
			MyPointA = PointA;
			MyPointB = PointB;
			double angle;
			angle = Tools.GetAngleRad(PointA.X, PointA.Y, PointB.X, PointB.Y);
			// Each strip extends 4 units on either side of the segment, matching the 4-unit grab
			// box around the ends.
			int Width=4;
			float rX, rY;
			rX = (float) (Width * Math.Cos(angle + Math.PI / 2));
			rY = (float) (Width * Math.Sin(angle + Math.PI / 2));
			Corners = new HCPointD[4];
			// When the two ends coincide the corners are left unset. The equality check in
			// Contains then makes the strip never match.
			if (PointA != PointB)
			{
				Corners[0] = new HCPointD(PointA.X + rX, PointA.Y + rY );
				Corners[1] = new HCPointD(PointB.X + rX, PointB.Y + rY );
				Corners[2] = new HCPointD(PointB.X - rX, PointB.Y - rY );
				Corners[3] = new HCPointD(PointA.X - rX, PointA.Y - rY );
			}
		}

		/// <summary>
		/// Tell if the bounding x,y value is contained in this rectanlge
		/// </summary>
		/// <param name="X">X to test</param>
		/// <param name="Y">Y to test</param>
		/// <returns>True if it is contained.</returns>
		public bool Contains(int X, int Y)
		{
			if (Corners[0] == Corners[2])
				return false;
			double a,b,c,d;
			// Each term is the cross product of the two corners on one edge, taken relative to the
			// test point. The point is inside the convex strip only when all four have the same
			// sign, so a point exactly on an edge (sign 0) does not count.
			a = (Corners[0].X - X) * (Corners[1].Y - Y) - (Corners[1].X - X) * (Corners[0].Y - Y);
			b = (Corners[1].X - X) * (Corners[2].Y - Y) - (Corners[2].X - X) * (Corners[1].Y - Y);
			c = (Corners[2].X - X) * (Corners[3].Y - Y) - (Corners[3].X - X) * (Corners[2].Y - Y);
			d = (Corners[3].X - X) * (Corners[0].Y - Y) - (Corners[0].X - X) * (Corners[3].Y - Y);
			try
			{
				return Math.Sign(a) == Math.Sign(b) && Math.Sign(b) == Math.Sign(c) && Math.Sign(c) == Math.Sign(d);
			}
			catch
			{
			}	
			return false;
		}

		/// <summary>
		/// Tell if the segment A-B crosses the line this strip encloses.
		/// </summary>
		/// <param name="A">Start of the segment</param>
		/// <param name="B">End of the segment</param>
		/// <param name="InterP">Set to the crossing point when there is one</param>
		/// <returns>True if the two segments cross.</returns>
		public bool IntersectsLine(HCPoint A, HCPoint B, ref HCPointD InterP)
		{
			double rX = MyPointB.X - MyPointA.X, rY = MyPointB.Y - MyPointA.Y;
			double sX = B.X - A.X, sY = B.Y - A.Y;
			double Denom = rX * sY - rY * sX;
			// Parallel segments never count as crossing.
			if (Denom == 0)
				return false;
			double t = ((A.X - MyPointA.X) * sY - (A.Y - MyPointA.Y) * sX) / Denom;
			double u = ((A.X - MyPointA.X) * rY - (A.Y - MyPointA.Y) * rX) / Denom;
			if (t < 0 || t > 1 || u < 0 || u > 1)
				return false;
			InterP = new HCPointD(MyPointA.X + t * rX, MyPointA.Y + t * rY);
			return true;
		}
	}
}
