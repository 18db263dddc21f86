using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.VectorDrawing
{
	/// <summary>
	/// Basically a string of drawing lines
	/// </summary>
	public class DrawingLines : IDrawingShape, IUndoIndexedProperties
	{
		bool MyFlipV, MyFlipH;
		float MyRotate;
		List<DrawingLine> MyLines = new List<DrawingLine>();

		HCPoint MyMove = new HCPoint (0,0);
		HCSize MyScale = new HCSize(0,0);

		/// <summary>
		/// Create empty drawing lines
		/// </summary>
		public DrawingLines()
		{
		}

		/// <summary>
		/// Create the drawing lines from an optional list of drawing lines
		/// </summary>
		/// <param name="NewLines">Existing drawing lines</param>
		public DrawingLines(List<DrawingLine> NewLines)
		{
			// The given list is kept rather than copied, so later changes to it show up in this
			// shape.
			MyLines = NewLines;
		}

		/// <summary>
		/// Construct from a subnode of a vector drawing xml file.
		/// </summary>
		/// <param name="N">The part of the vector drawing xml file marking these lines ("Lines")</param>
		public DrawingLines(XmlNode N)
		{
			XmlNode P; 
			P = N.FirstChild;
			while (P != null)
			{
				// Child nodes other than Line are skipped.
				if (P.Name == "Line")
				{
					MyLines.Add(new DrawingLine(P));
				}
				P = P.NextSibling;
			}
		}

		#region IDrawingShape Members

		/// <summary>
		/// Tell if the shape is closed or not.
		/// </summary>
		/// <returns>Always false since they are two independent lines</returns>
		public virtual bool IsClosed
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Pretty useless function.  Prints out a line to the terminal window.  Debug only.
		/// </summary>
		public virtual void Close()
		{
			Tools.WriteLine("Close " + MyLines.Count);
		}

		/// <summary>
		/// Get the bounding rectangle of the drawing
		/// </summary>
		/// <returns>The bounding rectangle</returns>
		public HCRectangleD GetBounds()
		{
			HCRectangleD MyRect;
			MyRect = new HCRectangleD();
			// An empty shape returns a default rectangle. Otherwise the first line's bounds are
			// grown to enclose every later line.
			if (MyLines.Count > 0)
				MyRect = MyLines[0].GetBounds();
			HCRectangleD Src;
			for (int i = 1; i < MyLines.Count; i ++)
			{
				Src = MyLines[i].GetBounds();
				if (Src.Right > MyRect.Right)
					MyRect.Width = MyRect.Width + (Src.Right - MyRect.Right);
				if (Src.Bottom > MyRect.Bottom)
					MyRect.Height = MyRect.Height + (Src.Bottom - MyRect.Bottom);
				if (Src.Left < MyRect.Left)
				{
					MyRect.Width = MyRect.Width + (MyRect.Left - Src.Left);
					MyRect.X = Src.Left;
				}
				if (Src.Top < MyRect.Top)
				{
					MyRect.Height = MyRect.Height + (MyRect.Top - Src.Top);
					MyRect.Y = Src.Top;
				}
			}
			return MyRect;
		}

		/// <summary>
		/// Scale the drawing.
		/// </summary>
		/// <param name="ScaleX">Scale value for X</param>
		/// <param name="ScaleY">Scale value for Y</param>
		public void Scale(double ScaleX, double ScaleY)
		{
			for (int i = 0; i < MyLines.Count; i++)
				MyLines[i].Scale(ScaleX, ScaleY);
		}

		/// <summary>
		/// Compares this DrawingLines with a new one.  Used for undoing.
		/// </summary>
		/// <param name="NewShape">The new shape to compare against</param>
		/// <returns>True if the drawinglines are identical, False otherwise</returns>
		public bool Match(IDrawingShape NewShape)
		{
			if (NewShape.IsClosed != IsClosed)
				return false;
			// Lines are compared pairwise in order, so the same segments in a different order do
			// not match.
			if (MyLines.Count != NewShape.Count)
				return false;
			for (int i = 0; i < MyLines.Count; i++)
			{
				if (!MyLines[i].Match(NewShape[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Make an exact duplicate of the drawingline.  Used in copying shapes.
		/// </summary>
		/// <returns>The duplicate new IDrawingShape</returns>
		public virtual IDrawingShape Duplicate()
		{
			DrawingLines NewS;
			NewS = new DrawingLines();
			for (int i = 0; i < MyLines.Count; i++)
			{
				NewS.Add(MyLines[i].Duplicate());
			}
			return NewS;
		}

		/// <summary>
		/// The index of one of the DrawingLines that make up this DrawingLines
		/// </summary>
		public DrawingLine this[int Index]
		{
			get
			{
				return MyLines[Index];
			}
		}

		/// <summary>
		/// Add a DrawingLine to the DrawingLines
		/// </summary>
		/// <param name="NewLine">The new line to add</param>
		public void Add(DrawingLine NewLine)
		{
			MyLines.Add(NewLine);
		}

		/// <summary>
		/// Add a new line given 2 floats
		/// </summary>
		/// <param name="NewA">New A point</param>
		/// <param name="NewB">New B point</param>
		public void Add(HCPointD NewA, HCPointD NewB)
		{
			MyLines.Add(new DrawingLine(NewA, NewB, 0));
		}

		/// <summary>
		/// Add a new line given 2 integers
		/// </summary>
		/// <param name="NewA">New A point</param>
		/// <param name="NewB">New B point</param>
		public void Add(HCPoint NewA, HCPoint NewB)
		{
			MyLines.Add(new DrawingLine(NewA, NewB, 0));
		}

		/// <summary>
		/// Remove a drawing line
		/// </summary>
		/// <param name="Index">The index to remove (0 based)</param>
		public void Remove(int Index)
		{
			//if deleting middle point, join up new points..
			if (MyLines.Count > 0 && Index > 0 && Index < MyLines.Count - 1)
			{
				MyLines[Index-1].B = MyLines[Index+1].A;
				MyLines[Index-1].Refresh();
			}
			MyLines.RemoveAt(Index);
		}

		/// <summary>
		/// Adds an extra point to one of the DrawingLines by splitting it on the curve (if possible).
		/// </summary>
		/// <param name="Index">The DrawingLine index to split</param>
		public void AddPointToLine(int Index)
		{
			// An out-of-range index is ignored.
			if (MyLines.Count > 0 && Index > -1 && Index < MyLines.Count)
			{
				DrawingLine Line;
				Line = MyLines[Index];

				HCPointD myB;
				//find the point on the curve to split it at.
				//	if the line is an arc, center a new point in the arc.
				if (Line.Adjust != 0)
				{
					HCRectangleD Bounds;
					float StartAngle, SweepAngle;
					Bounds = Line.GetArcBounds();
					StartAngle = Line.GetStartAngle();
					SweepAngle = Line.GetSweepAngle();
					float Angle;
					HCPointD Center;
					double Radius;
					// The new point sits at the angular middle of the arc. The stored angles are
					// in degrees, so they are converted to radians before the point is placed.
					Angle = StartAngle + SweepAngle / 2;
					Center = new HCPointD(Bounds.Left + Bounds.Width / 2, Bounds.Top + Bounds.Height / 2);
					Radius = Bounds.Width / 2;
					Angle = (float) (Math.PI * (Angle / 180));
					myB = new HCPointD(Center.X + Radius * (float) Math.Cos(Angle),
											Center.Y + Radius * (float) Math.Sin(Angle));
				}
				else
				{
					//not an arc - just put a point in the middle of the line.
					myB = new HCPointD((Line.B.X + Line.A.X) / 2, (Line.B.Y + Line.A.Y) / 2);
				}

				//add a new line starting with the new point myB and going to the old B
				DrawingLine newLine;
				// Each half spans half the original sweep, so each gets half the Adjust. Integer
				// division rounds toward zero: Adjust 45 splits into 22 and 22.
				newLine = new DrawingLine(myB, Line.B, Line.Adjust / 2);
				Line.B = newLine.A;
				Line.Adjust = Line.Adjust / 2;
				MyLines.Insert(Index + 1, newLine);
				// Line's B and Adjust were changed directly, so its derived arc data must be
				// rebuilt here.
				Line.Refresh();
			}
		}

		/// <summary>
		/// The number of drawing lines (the count)
		/// </summary>
		public int Count
		{
			get
			{
				return MyLines.Count;
			}
		}

		
		/// <summary>
		/// Sets one of the A ends of the lines 
		/// </summary>
		/// <param name="Index">The position of the DrawingLine to set the A as</param>
		/// <param name="NewPoint">The new point</param>
		public void SetA(int Index, HCPointD NewPoint)
		{
			// Lines form a chain in which each line's A equals the previous line's B, so the
			// shared point is moved in both.
			MyLines[Index].A = NewPoint;
			MyLines[Index].Refresh();
			if (Index > 0)
			{
				MyLines[Index-1].B = NewPoint;
				MyLines[Index-1].Refresh();
			}
		}

		/// <summary>
		/// Sets one of the B points of the lines.  0 based, first line is 0.
		/// </summary>
		/// <param name="Index">The drawing line index to set the B point for</param>
		/// <param name="NewPoint">The new B point</param>
		public void SetB(int Index, HCPointD NewPoint)
		{
			// The next line's A is updated as well, to keep the chain joined.
			MyLines[Index].B = NewPoint;
			MyLines[Index].Refresh();
			if (Index < MyLines.Count - 1)
			{
				MyLines[Index+1].A = NewPoint;
				MyLines[Index+1].Refresh();
			}
		}

		/// <summary>
		/// The Move property 
		/// </summary>
		public HCPoint Move
		{
			get
			{
				return MyMove;
			}
			set
			{
				int DiffX;
				int DiffY;
				// Every point is shifted by the difference between the new value and the stored
				// MyMove.
				DiffX = value.X - MyMove.X;
				DiffY = value.Y - MyMove.Y;
				MyMove = value;
				for (int i = 0; i < MyLines.Count; i++)
				{
					MyLines[i].A = new HCPointD(MyLines[i].A.X + DiffX, MyLines[i].A.Y + DiffY);
					MyLines[i].B = new HCPointD(MyLines[i].B.X + DiffX, MyLines[i].B.Y + DiffY);
					MyLines[i].Refresh();
				}
			}
		}

		/// <summary>
		/// Represents the total scale change since the creation of the DrawingLines.
		/// </summary>
		public HCSize ScalePoints
		{
			get
			{
				return MyScale;
			}
			set
			{
				int DiffX;
				int DiffY;
				DiffX = value.Width - MyScale.Width;
				DiffY = value.Height - MyScale.Height;
				HCRectangleD MyRect;
				MyRect = GetBounds();
				double FactorX, FactorY;
				// The change in size is turned into a ratio of the current bounds, anchored at the
				// top-left corner. For example, a width of 100 and a DiffX of 50 gives a FactorX
				// of 1.5.
				FactorX = (MyRect.Width + DiffX)/MyRect.Width;
				FactorY = (MyRect.Height + DiffY)/MyRect.Height;
				// A change that would collapse or invert the shape is refused, and the stored
				// scale is left as it was.
				if (FactorX <= 0 || FactorY <= 0)
					return ;
				MyScale = value;
				for (int i = 0; i < MyLines.Count; i++)
				{
					MyLines[i].A = new HCPointD(MyRect.Left + (MyLines[i].A.X - MyRect.Left) * FactorX, MyRect.Top + (MyLines[i].A.Y - MyRect.Top) * FactorY);
					MyLines[i].B = new HCPointD(MyRect.Left + (MyLines[i].B.X - MyRect.Left) * FactorX, MyRect.Top + (MyLines[i].B.Y - MyRect.Top) * FactorY);
					MyLines[i].Refresh();
				}
			}
		}

		/// <summary>
		/// Get/Set if the shape is vertically flipped.  Used for pictures.
		/// </summary>
		public bool FlipV
		{
			get
			{
				return MyFlipV;
			}
			set
			{
				//Flip the lines appropriately..
				if (MyFlipV != value)
				{
					MyFlipV = value;
					//vertical flip
					HCRectangleD Bounds;
					// Each point is mirrored within the current bounds, y' = Top + Bottom - y.
					// With Top 10 and Bottom 50, y = 20 becomes 40. The bounds themselves do not
					// change.
					Bounds = GetBounds();
					for (int i=0; i < MyLines.Count; i++)
					{
						// The flip runs only when the state actually changes, so setting the same
						// value twice does not flip the shape back.
						MyLines[i].A = new HCPointD(MyLines[i].A.X, Bounds.Bottom - MyLines[i].A.Y + Bounds.Top);
						MyLines[i].B = new HCPointD(MyLines[i].B.X, Bounds.Bottom - MyLines[i].B.Y + Bounds.Top);
						MyLines[i].Refresh();
					}
				}
			}
		}

		/// <summary>
		/// Get/Set if the shape is horizontally flipped.  Used for pictures.
		/// </summary>
		public bool FlipH
		{
			get
			{
				return MyFlipH;
			}
			set
			{
				if (MyFlipH != value)
				{
					MyFlipH = value;
					//horizontal flip
					HCRectangleD Bounds;
					Bounds = GetBounds();
					for (int i = 0; i < MyLines.Count; i++)
					{
						MyLines[i].A = new HCPointD(Bounds.Right - MyLines[i].A.X + Bounds.Left, MyLines[i].A.Y);
						MyLines[i].B = new HCPointD(Bounds.Right - MyLines[i].B.X + Bounds.Left, MyLines[i].B.Y);
						MyLines[i].Refresh();
					}
				}
			}
		}

		/// <summary>
		/// Get/Set the rotation (used for pictures only)
		/// </summary>
		public float Rotate
		{
			get
			{
				return MyRotate;
			}
			set
			{
				float Diff;
				// Only the change from the previous angle is applied, about the centre of the
				// current bounds. This lets repeated sets add up to the requested total.
				Diff = value - MyRotate;
				MyRotate = value;
				HCMatrix Matrix;
				Matrix = new HCMatrix();
				HCRectangleD OB;
				OB = GetBounds();
				HCPointD OCenter;
				OCenter = new HCPointD(OB.Left + OB.Width / 2, OB.Top + OB.Height / 2);
				Matrix.RotateAt(Diff, OCenter);
				HCPointD[] Points;
				for (int i = 0; i < MyLines.Count; i++)
				{
					Points = new HCPointD[]{MyLines[i].A, MyLines[i].B};
					Matrix.TransformPoints(Points);
					MyLines[i].A = Points[0];
					MyLines[i].B = Points[1];
					MyLines[i].Refresh();
				}
			}
		}


		/// <summary>
		/// Clean up the drawingline by joining overlapping points and removing unnecessary points.  Does agressive cleaning.
		/// </summary>
		public void Clean()
		{
			//Fix overlapping points.
			for (int i = MyLines.Count - 1; i > 0; i--)
			{
				// This catches a line whose ends lie within 3 units of each other on both axes.
				if (MyLines[i].A.X > MyLines[i].B.X - 3 && MyLines[i].A.X < MyLines[i].B.X + 3 && MyLines[i].A.Y > MyLines[i].B.Y - 3 && MyLines[i].A.Y < MyLines[i].B.Y + 3)
				{
					MyLines[i-1].B = MyLines[i].B;
					MyLines[i-1].Refresh();
					MyLines.RemoveAt(i);
				}
			}
			double curAngle, prevAngle;
			for (int i = MyLines.Count-1; i > 0; i--)
			{
				// Only nearly straight pairs are merged (|Adjust| below 4), so real arcs keep
				// their own segments.
				if (MyLines[i].Adjust < 4 && MyLines[i].Adjust > -4 && MyLines[i-1].Adjust < 4 && MyLines[i-1].Adjust > -4)
				{
					// Adding 2*PI to both values shifts both angles by the same amount, so the
					// difference being compared is unchanged.
					curAngle = Tools.GetAngleRad(MyLines[i].A.X, MyLines[i].A.Y, MyLines[i].B.X, MyLines[i].B.Y) + 2*Math.PI;
					prevAngle = Tools.GetAngleRad(MyLines[i-1].A.X, MyLines[i-1].A.Y, MyLines[i-1].B.X, MyLines[i-1].B.Y) + 2*Math.PI;
					//Watch for going from like 0 degrees to 359.9 degrees.  Keep the comparison -.15 <-> +.15 degrees.
					if (curAngle > prevAngle - .15 && curAngle < prevAngle + .15)
					{
						MyLines[i-1].B = MyLines[i].B;
						MyLines[i-1].Refresh();
						MyLines.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Cleans the drawing lines but makes sure the points still remain close to where the user drew them.
		/// </summary>
		/// <param name="Quality">Quality setting from 0-100.  Higher numbers leave more points, but are higher quality.</param>
		public void LightClean(int Quality)
		{
			double Factor;
			// The tolerance shrinks as quality rises: quality 100 gives 0.05 and quality 0 gives
			// 5.05. The angle tolerance below is Factor/15, which comes to about 0.34 at quality
			// 0.
			Factor = 5 * ((101 - Quality) / 100.0);
			//Fix overlapping points.
			for (int i = MyLines.Count - 1; i > 0; i--)
			{
				if (MyLines[i].A.X > MyLines[i].B.X - Factor && MyLines[i].A.X < MyLines[i].B.X + Factor && MyLines[i].A.Y > MyLines[i].B.Y - Factor && MyLines[i].A.Y < MyLines[i].B.Y + Factor)
				{
					MyLines[i-1].B = MyLines[i].B;
					MyLines[i-1].Refresh();
					MyLines.RemoveAt(i);
				}
			}
			double curAngle, prevAngle;
			for (int i = MyLines.Count-1; i > 0; i--)
			{
				if (MyLines[i].Adjust < Factor && MyLines[i].Adjust > -Factor && MyLines[i-1].Adjust < Factor && MyLines[i-1].Adjust > -Factor)
				{
					curAngle = Tools.GetAngleRad(MyLines[i].A.X, MyLines[i].A.Y, MyLines[i].B.X, MyLines[i].B.Y) + 2 * Math.PI;
					prevAngle = Tools.GetAngleRad(MyLines[i-1].A.X, MyLines[i-1].A.Y, MyLines[i-1].B.X, MyLines[i-1].B.Y) + 2 * Math.PI;
					//Watch for going from like 0 degrees to 359.9 degrees.  Keep the comparison -.15 <-> +.15 degrees.
					if (curAngle > prevAngle - Factor / 15 && curAngle < prevAngle + Factor / 15)
					{
						MyLines[i-1].B = MyLines[i].B;
						MyLines[i-1].Refresh();
						MyLines.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Finds the index of a DrawingLine that X,Y would be a candidate for grabbling. Used in moving or changing the shapes.
		/// </summary>
		/// <param name="X">X to check</param>
		/// <param name="Y">Y to check</param>
		/// <param name="IncludeFills">This parameter is ignored - not used in hand made shapes, but is in regular ones</param>
		/// <param name="Grab">The grab point that X,Y is in.</param>
		/// <returns></returns>
		public virtual int Contains(int X, int Y, bool IncludeFills, out LineGrabs Grab)
		{
			Grab = LineGrabs.None;
			// The first line that matches wins. End-point grabs are checked before the line body,
			// so a point near a joint picks that line's A or B ahead of any line behind it.
			for (int i = 0; i < MyLines.Count; i++)
			{
				if (MyLines[i].AContains(X,Y))
				{
					Grab = LineGrabs.A;
					return i;
				}
				else if (MyLines[i].BContains(X,Y))
				{
					Grab = LineGrabs.B;
					return i;
				}
				else if (MyLines[i].Contains(X,Y))
				{
					Grab = LineGrabs.Line;
					return i;
				}
			}
			// -1 means nothing was hit, and in that case Grab stays None.
			return -1;
		}

		/// <summary>
		/// Represents a shape as an xml string
		/// </summary>
		/// <returns>The part of the Xml string that represents these DrawingLines. (No header, must be a subnode)</returns>
		public virtual string ToXml()
		{
			HCStringBuilder SB=new  HCStringBuilder();
			// Each line writes its own indented Line element inside this Lines element, which the
			// XmlNode constructor reads back.
			SB.Append("\t\t\t<Lines>\r\n");
			for (int i = 0; i < MyLines.Count; i++)
			{
				SB.Append(MyLines[i].ToXml());
			}
			SB.Append("\t\t\t</Lines>\r\n");
			return SB.ToString();
		}

		#endregion

		#region IUndoIndexedProperties Members

		/// <summary>
		/// Set a property value for this shape.
		/// </summary>
		/// <param name="Property">The property to set the value for.  Only "A" and "B" points are valid.</param>
		/// <param name="Index">The index of the drawing line to set the property of</param>
		/// <param name="NewItem">The new value to set the property to.</param>
		public void SetProperty(string Property, int Index, object NewItem)
		{
			// Property names other than "A" and "B" are ignored. The value is cast to HCPointD, so
			// any other type throws.
			if (Index < MyLines.Count && Property != null)
				switch(Property)
				{
					case "A":
						SetA(Index, (HCPointD) NewItem);
						break;
					case "B":
						SetB(Index, (HCPointD) NewItem);
						break;
				}
		}

		/// <summary>
		/// Get a property from the shape
		/// </summary>
		/// <param name="Property">The property to get ("A" or "B" valid)</param>
		/// <param name="Index">The index of the drawing line to get the property value of.</param>
		/// <returns>The value of the property</returns>
		public object GetProperty(string Property, int Index)
		{
			// An unknown property name or an out-of-range index returns null.
			if (Index >= 0 && Index < MyLines.Count && Property != null)
			switch(Property)
			{
				case "A":
					return MyLines[Index].A;
				case "B":
					return MyLines[Index].B;
			}
			return null;
		}

		#endregion
	}
}
