using System;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.VectorDrawing
{
	/// <summary>
	/// A closed string of drawing lines: the last line ends where the first one starts, and the
	/// inside can be filled.
	/// </summary>
	public class DrawingShape : DrawingLines
	{
		/// <summary>
		/// Create an empty shape
		/// </summary>
		public DrawingShape()
		{
		}

		/// <summary>
		/// Construct from the "Shape" subnode of a vector drawing xml file.
		/// </summary>
		public DrawingShape(XmlNode N) : base(N)
		{
		}

		public override bool IsClosed
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Joins the end of the last line back to the start of the first one.
		/// </summary>
		public override void Close()
		{
			if (Count > 1 && (this[Count - 1].B.X != this[0].A.X || this[Count - 1].B.Y != this[0].A.Y))
			{
				Add(this[Count - 1].B, this[0].A);
			}
		}

		public override IDrawingShape Duplicate()
		{
			DrawingShape NewS = new DrawingShape();
			for (int i = 0; i < Count; i++)
			{
				NewS.Add(this[i].Duplicate());
			}
			return NewS;
		}

		/// <summary>
		/// As for lines, and with IncludeFills a point inside the shape grabs the whole shape.
		/// </summary>
		public override int Contains(int X, int Y, bool IncludeFills, out LineGrabs Grab)
		{
			int Index = base.Contains(X, Y, IncludeFills, out Grab);
			if (Index == -1 && IncludeFills && Count > 2)
			{
				// Even-odd ray test against the straight chords of the lines.
				bool Inside = false;
				for (int i = 0; i < Count; i++)
				{
					HCPointD A = this[i].A, B = this[i].B;
					if ((A.Y > Y) != (B.Y > Y) && X < A.X + (Y - A.Y) * (B.X - A.X) / (B.Y - A.Y))
					{
						Inside = !Inside;
					}
				}
				if (Inside)
				{
					Grab = LineGrabs.Line;
					Index = 0;
				}
			}
			return Index;
		}

		public override string ToXml()
		{
			HCStringBuilder SB = new HCStringBuilder();
			SB.Append("\t\t\t<Shape>\r\n");
			for (int i = 0; i < Count; i++)
			{
				SB.Append(this[i].ToXml());
			}
			SB.Append("\t\t\t</Shape>\r\n");
			return SB.ToString();
		}
	}
}
