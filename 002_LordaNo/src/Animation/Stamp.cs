/*
 * Builds a stamp-like outline in a 0 to 100 box as an ordered list of lines, arcs and a close
 * marker, with a repeating pattern on each of the four sides chosen separately per side.
 * GetElements draws the top from X 0 to 100, the right from Y 0 to 100, the bottom back from X 100
 * to 0 and the left back from Y 100 to 0. Each side continues from where the previous one ended,
 * and GetOffset centres the repeats. The edge settings live in private fields that the editable
 * properties, the XML load and save methods and the copy method all read and write. Only the
 * property setters report changes through GlobalChange.
 */
using System.Collections.Generic;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{

	public class Stamp : Shape
	{

		/// <summary>
		/// These initial values, InsideCircle on every side and an edge size of 5, are the defaults
		/// that SaveCustomValues leaves out of the XML, so changing one here means changing the
		/// matching test there.
		/// </summary>
		private StampEdges MyTopEdge = StampEdges.InsideCircle;
		private StampEdges MyBottomEdge = StampEdges.InsideCircle;
		private StampEdges MyLeftEdge = StampEdges.InsideCircle;
		private StampEdges MyRightEdge = StampEdges.InsideCircle;
		private Percent MyEdgeSize = new Percent(5);

		public Stamp() : base()
		{
		}

		public Stamp(XmlNode N) : base(N)
		{
		}

		public Stamp(Shape NewShape) : base(NewShape)
		{
		}

		public override LibraryItemTypes Type
		{
			get
			{
				return LibraryItemTypes.Stamp;
			}
		}

		/// <summary>
		/// Returns a new Stamp made through the constructor that takes an existing shape.
		/// </summary>
		public override ILibraryItem Duplicate()
		{
			return new Stamp(this);
		}

		public override HCImage GetEditorImage()
		{
			return ImageManager.Get("Stamp");
		}

		/// <summary>
		/// Returns the outline for a shape whose proportions are given by Ratio; after each side
		/// one straight connector line reaches the next corner, and the list ends with a ShapeClose
		/// element.
		/// </summary>
		public override List<ShapeElement> GetElements(double Ratio)
		{
			// Negative ratios are mirrored to positive, and zero, NaN or infinite ones fall back
			// to 1, so the scaling below works on a positive finite ratio.
			if (Ratio < 0) Ratio = 0 - Ratio;
			if (double.IsInfinity(Ratio) || Ratio == 0 || double.IsNaN(Ratio)) Ratio = 1;
			
			var MyPath = new List<ShapeElement>();
			// MyEdgeSize sets the spacing along the top and bottom and MyEdgeSize2 the spacing
			// along the right and left, and only one of them is scaled. With EdgeSize 5, a Ratio
			// of 2 makes MyEdgeSize2 10 and a Ratio of 0.5 makes MyEdgeSize 10, each passed
			// through Tools.RoundDouble.
			double MyEdgeSize = EdgeSize.Value;
            double MyEdgeSize2 = EdgeSize.Value;

            if (Ratio > 1)
            {
                MyEdgeSize2 = Tools.RoundDouble(MyEdgeSize2 * Ratio);
            }
            else
            {
                MyEdgeSize = Tools.RoundDouble(MyEdgeSize / Ratio);
            }
			
			// Every pattern measurement is a fixed fraction of one of the two sizes, and the names
			// ending in 2 follow the other size. With an unscaled EdgeSize of 5 this gives MyFirst
			// 2.5, MySecond 1.25, MyRadius 3.75, MyLength 10, MyOffset 7.5 and OffsetR 5.625.
			double MyFirst = MyEdgeSize * (0.5d);
			double MyFirst2 = MyEdgeSize2 * (0.5d);
            double MySecond = MyEdgeSize * (0.25d);
            double MySecond2 = MyEdgeSize2 * (0.25d);

			// Start positions that centre the repeats on each side. Tri uses a period of one edge
			// size, Box and Arc a period of two, and Box and Tri also reserve one edge size; see
			// GetOffset for worked values.
			double TriLeft = GetOffset(100d, MyEdgeSize, MyEdgeSize);
			double TriBottom = GetOffset(100d, MyEdgeSize2, MyEdgeSize2);
			double BoxLeft = GetOffset(100d, MyEdgeSize, MyEdgeSize * 2);
			double BoxBottom = GetOffset(100d, MyEdgeSize2, MyEdgeSize2 * 2);
			double ArcLeft = GetOffset(100d, 0, MyEdgeSize * 2);
			double ArcBottom = GetOffset(100d, 0, MyEdgeSize2 * 2);
			
			double MyRadius2 = MyEdgeSize2 * (0.75d);
			double MyRadius = MyEdgeSize * (0.75d);
			double MyLength = MyEdgeSize * 2;
			double MyLength2 = MyEdgeSize2 * 2;
			double MyOffset = MyEdgeSize * (1.5d);
			double MyOffset2 = MyEdgeSize2 * (1.5d);
			
			// X and Y hold the end of the last pattern drawn on the current side; if a side's loop
			// never runs they keep the corner set before it, so the connector line then spans the
			// whole side.
			double X = (0);
			double Y = (0);
			double OffsetR = MyRadius * (1.5d);
			double OffsetR2 = MyRadius2 * (1.5d);
			
			// Do TOP side
			switch (TopEdge)
			{
				case StampEdges.Wave:
					// Wave: each MyLength period adds three arcs whose depth comes from MyRadius2,
					// so the depth follows the right and left size while the spacing follows
					// MyEdgeSize; the loop stops once another full period would pass 100.
					for (double I = ArcLeft; I <= 100 - MyLength; I += MyLength)
					{
						MyPath.Add(new ShapeArc(I - MyEdgeSize / 2, 0, MyEdgeSize, MyRadius2, 270, 90));
						MyPath.Add(new ShapeArc(I + MyEdgeSize / 2, 0, MyEdgeSize, MyRadius2, 180, -180));
						MyPath.Add(new ShapeArc(I + MyLength - MyEdgeSize / 2, 0, MyEdgeSize, MyRadius2, 180, 90));
						X = (I + MyLength);
					}
					break;
				case StampEdges.OutsideCircle:
					// OutsideCircle: each period joins two arcs at its ends with a line lying half
					// of OffsetR2 in from the edge.
					for (double I = ArcLeft; I <= 100 - MyLength; I += MyLength)
					{
						MyPath.Add(new ShapeArc(I - MyOffset / 2, 0, MyOffset, OffsetR2, 270, 90));
						MyPath.Add(new ShapeLine(I + MyOffset / 2, OffsetR2 / 2, I + MyLength - MyOffset / 2, OffsetR2 / 2));
						MyPath.Add(new ShapeArc(I + MyLength - MyOffset / 2, 0, MyOffset, OffsetR2, 180, 90));
						X = (I + MyLength);
					}
					break;
				case StampEdges.InsideCircle:
					// InsideCircle: each period is a line of MySecond along the edge, an arc of
					// width MyOffset, and a line on to the end of the period; with size 5 that is
					// 1.25, 7.5 and 1.25 units, filling the 10-unit period.
					for (double I = ArcLeft; I <= 100 - MyLength; I += MyLength)
					{
						MyPath.Add(new ShapeLine(I, 0, I + MySecond, 0));
						MyPath.Add(new ShapeArc(I + MySecond, -(OffsetR2 / 2), MyOffset, OffsetR2, 180, -180));
						MyPath.Add(new ShapeLine(I + MyOffset + MySecond, 0, I + MyLength, 0));
						X = (I + MyLength);
					}
					break;
				case StampEdges.Box:
					// Box: each period cuts a rectangular notch, running along to half an edge
					// size, in to depth MyRadius2, across to MyOffset, back out and on to
					// MyLength. With size 5 the notch spans 2.5 to 7.5 at depth 3.75, and the
					// bound keeps the last notch MySecond short of 100.
					for (double I = BoxLeft; I <= 100 - MySecond - MyLength; I += MyLength)
					{
						MyPath.Add(new ShapeLine(I, 0, I + MyEdgeSize / 2, 0));
						MyPath.Add(new ShapeLine(I + MyEdgeSize / 2, 0, I + MyEdgeSize / 2, MyRadius2));
						MyPath.Add(new ShapeLine(I + MyEdgeSize / 2, MyRadius2, I + MyOffset, MyRadius2));
						MyPath.Add(new ShapeLine(I + MyOffset, MyRadius2, I + MyOffset, 0));
						MyPath.Add(new ShapeLine(I + MyOffset, 0, I + MyLength, 0));
						X = (I + MyLength);
					}
					break;
				case StampEdges.Triangle:
					// Triangle: a zigzag with one tooth per edge size, peaking at depth MyRadius2
					// halfway along.
					for (double I = TriLeft; I <= 100 - MySecond - MyEdgeSize; I += MyEdgeSize)
					{
						MyPath.Add(new ShapeLine(I, 0, I + MyEdgeSize / 2, MyRadius2));
						MyPath.Add(new ShapeLine(I + MyEdgeSize / 2, MyRadius2, I + MyEdgeSize, 0));
						X = (I + MyEdgeSize);
					}
					break;
			}
			
			// Joins the end of the top pattern, or the origin when none was drawn, to the
			// top-right corner.
			MyPath.Add(new ShapeLine(X, Y, 100, 0));
			
			X = 100;
			Y = 0;
			
			// Do RIGHT side
			switch (RightEdge)
			{
				case StampEdges.Wave:
					// The right side mirrors the top along Y: spacing comes from MyEdgeSize2,
					// while the pattern depth inwards from 100 comes from the horizontal-size
					// values MyRadius and OffsetR.
					for (double I = ArcBottom; I <= 100 - MyLength2; I += MyLength2)
					{
						MyPath.Add(new ShapeArc(100 - MyRadius, I - MyEdgeSize2 / 2, MyRadius, MyEdgeSize2, 0, 90));
						MyPath.Add(new ShapeArc(100 - MyRadius, I + MyEdgeSize2 / 2, MyRadius, MyEdgeSize2, 270, -180));
						MyPath.Add(new ShapeArc(100 - MyRadius, I + MyLength2 - MyEdgeSize2 / 2, MyRadius, MyEdgeSize2, 270, 90));
						Y = (I + MyLength2);
					}
					break;
				case StampEdges.OutsideCircle:
					for (double I = ArcBottom; I <= 100 - MyLength2; I += MyLength2)
					{
						MyPath.Add(new ShapeArc(100 - OffsetR, I - MyOffset2 / 2, OffsetR, MyOffset2, 0, 90));
						MyPath.Add(new ShapeLine(100 - OffsetR / 2, I + MyOffset2 / 2, 100 - OffsetR / 2, I + MyLength2 - MyOffset2 / 2));
						MyPath.Add(new ShapeArc(100 - OffsetR, I + MyLength2 - MyOffset2 / 2, OffsetR, MyOffset2, 270, 90));
						Y = (I + MyLength2);
					}
					break;
				case StampEdges.InsideCircle:
					for (double I = ArcBottom; I <= 100 - MyLength2; I += MyLength2)
					{
						MyPath.Add(new ShapeLine(100, I, 100, I + MySecond2));
						MyPath.Add(new ShapeArc(100 - OffsetR / 2, I + MySecond2, OffsetR, MyOffset2, 270, -180));
						MyPath.Add(new ShapeLine(100, I + MyOffset2 + MySecond2, 100, I + MyLength2));
						Y = (I + MyLength2);
					}
					break;
				case StampEdges.Box:
					// Box on this side measures its notch in Y with MyFirst2 and MyOffset2 and
					// cuts in to 100 minus MyRadius.
					for (double I = BoxBottom; I <= 100 - MySecond2 - MyLength2; I += MyLength2)
					{
						MyPath.Add(new ShapeLine(100, I, 100, I + MyFirst2));
						MyPath.Add(new ShapeLine(100, I + MyFirst2, 100 - MyRadius, I + MyFirst2));
						MyPath.Add(new ShapeLine(100 - MyRadius, I + MyFirst2, 100 - MyRadius, I + MyOffset2));
						MyPath.Add(new ShapeLine(100 - MyRadius, I + MyOffset2, 100, I + MyOffset2));
						MyPath.Add(new ShapeLine(100, I + MyOffset2, 100, I + MyLength2));
						Y = (I + MyLength2);
					}
					break;
				case StampEdges.Triangle:
					for (double I = TriBottom; I <= 100 - MyEdgeSize2 - MySecond2; I += MyEdgeSize2)
					{
						MyPath.Add(new ShapeLine(100, I, 100 - MyRadius, I + MyEdgeSize2 / 2));
						MyPath.Add(new ShapeLine(100 - MyRadius, I + MyEdgeSize2 / 2, 100, I + MyEdgeSize2));
						Y = (I + MyEdgeSize2);
					}
					break;
			}
			
			// Reaches the bottom-right corner from wherever the right side ended.
			MyPath.Add(new ShapeLine(X, Y, 100, 100));
			
			X = 100;
			Y = 100;
			
			// Do BOTTOM side
			switch (BottomEdge)
			{
				case StampEdges.Wave:
					for (double I = ArcLeft; I <= 100 - MyLength; I += MyLength)
					{
						MyPath.Add(new ShapeArc(100 - I - MyEdgeSize / 2, 100 - MyRadius2, MyEdgeSize, MyRadius2, 90, 90));
						MyPath.Add(new ShapeArc(100 - I - MyEdgeSize - MyEdgeSize / 2, 100 - MyRadius2, MyEdgeSize, MyRadius2, 0, -180));
						MyPath.Add(new ShapeArc(100 - I - MyLength - MyEdgeSize / 2, 100 - MyRadius2, MyEdgeSize, MyRadius2, 0, 90));
						X = (100 - I - MyLength);
					}
					break;
				case StampEdges.OutsideCircle:
					for (double I = ArcLeft; I <= 100 - MyLength; I += MyLength)
					{
						MyPath.Add(new ShapeArc(100 - I - MyOffset / 2, 100 - OffsetR2, MyOffset, OffsetR2, 90, 90));
						MyPath.Add(new ShapeLine(100 - I - MyOffset / 2, 100 - OffsetR2 / 2, 100 - I - MyLength + MyOffset / 2, 100 - OffsetR2 / 2));
						MyPath.Add(new ShapeArc(100 - I - MyLength - MyOffset / 2, 100 - OffsetR2, MyOffset, OffsetR2, 0, 90));
						X = (100 - I - MyLength);
					}
					break;
				case StampEdges.InsideCircle:
					for (double I = ArcLeft; I <= 100 - MyLength; I += MyLength)
					{
						MyPath.Add(new ShapeLine(100 - I, 100, 100 - I - MySecond, 100));
						MyPath.Add(new ShapeArc(100 - I - MyOffset - MySecond, 100 - OffsetR2 / 2, MyOffset, OffsetR2, 0, -180));
						MyPath.Add(new ShapeLine(100 - I - MyOffset - MySecond, 100, 100 - I - MyLength, 100));
						X = (100 - I - MyLength);
					}
					break;
				case StampEdges.Box:
					for (double I = BoxLeft; I <= 100 - MySecond - MyLength; I += MyLength)
					{
						MyPath.Add(new ShapeLine(100 - I, 100, 100 - I - MyEdgeSize / 2, 100));
						MyPath.Add(new ShapeLine(100 - I - MyEdgeSize / 2, 100, 100 - I - MyEdgeSize / 2, 100 - MyRadius2));
						MyPath.Add(new ShapeLine(100 - I - MyEdgeSize / 2, 100 - MyRadius2, 100 - I - MyOffset, 100 - MyRadius2));
						MyPath.Add(new ShapeLine(100 - I - MyOffset, 100 - MyRadius2, 100 - I - MyOffset, 100));
						MyPath.Add(new ShapeLine(100 - I - MyOffset, 100, 100 - I - MyLength, 100));
						X = (100 - I - MyLength);
					}
					break;
				case StampEdges.Triangle:
					for (double I = TriLeft; I <= 100 - MyEdgeSize - MySecond; I += MyEdgeSize)
					{
						MyPath.Add(new ShapeLine(100 - I, 100, 100 - I - MyEdgeSize / 2, 100 - MyRadius2));
						MyPath.Add(new ShapeLine(100 - I - MyEdgeSize / 2, 100 - MyRadius2, 100 - I - MyEdgeSize, 100));
						X = (100 - I - MyEdgeSize);
					}
					break;
			}
			
			// Reaches the bottom-left corner from wherever the bottom ended.
			MyPath.Add(new ShapeLine(X, Y, 0, 100));
			
			X = 0;
			Y = 100;
			
			// Do LEFT side
			switch (LeftEdge)
			{
				case StampEdges.Wave:
					// The left side walks from Y 100 back towards 0, mirroring the right side
					// across X 0.
					for (double I = ArcBottom; I <= 100 - MyLength2; I += MyLength2)
					{
						MyPath.Add(new ShapeArc(0, 100 - I - MyEdgeSize2 / 2, MyRadius, MyEdgeSize2, 180, 90));
						MyPath.Add(new ShapeArc(0, 100 - I - MyEdgeSize2 - MyEdgeSize2 / 2, MyRadius, MyEdgeSize2, 90, -180));
						MyPath.Add(new ShapeArc(0, 100 - I - MyLength2 - MyEdgeSize2 / 2, MyRadius, MyEdgeSize2, 90, 90));
						Y = (100 - I - MyLength2);
					}
					break;
				case StampEdges.OutsideCircle:
					for (double I = ArcBottom; I <= 100 - MyLength2; I += MyLength2)
					{
						MyPath.Add(new ShapeArc(0, 100 - I - MyOffset2 / 2, OffsetR, MyOffset2, 180, 90));
						MyPath.Add(new ShapeLine(OffsetR / 2, 100 - I - MyOffset2 / 2, OffsetR / 2, 100 - I - MyLength2 + MyOffset2 / 2));
						MyPath.Add(new ShapeArc(0, 100 - I - MyLength2 - MyOffset2 / 2, OffsetR, MyOffset2, 90, 90));
						Y = (100 - I - MyLength2);
					}
					break;
				case StampEdges.InsideCircle:
					for (double I = ArcBottom; I <= 100 - MyLength2; I += MyLength2)
					{
						MyPath.Add(new ShapeLine(0, 100 - I, 0, 100 - I - MySecond2));
						MyPath.Add(new ShapeArc(-(OffsetR / 2), 100 - I - MyOffset2 - MySecond2, OffsetR, MyOffset2, 90, -180));
						MyPath.Add(new ShapeLine(0, 100 - I - MyOffset2 - MySecond2, 0, 100 - I - MyLength2));
						Y = (100 - I - MyLength2);
					}
					break;
				case StampEdges.Box:
					for (double I = BoxBottom; I <= 100 - MySecond2 - MyLength2; I += MyLength2)
					{
						MyPath.Add(new ShapeLine(0, 100 - I, 0, 100 - I - MyFirst2));
						MyPath.Add(new ShapeLine(0, 100 - I - MyFirst2, MyRadius, 100 - I - MyFirst2));
						MyPath.Add(new ShapeLine(MyRadius, 100 - I - MyFirst2, MyRadius, 100 - I - MyOffset2));
						MyPath.Add(new ShapeLine(MyRadius, 100 - I - MyOffset2, 0, 100 - I - MyOffset2));
						MyPath.Add(new ShapeLine(0, 100 - I - MyOffset2, 0, 100 - I - MyLength2));
						Y = (100 - I - MyLength2);
					}
					break;
				case StampEdges.Triangle:
					for (double I = TriBottom; I <= 100 - MyEdgeSize2 - MySecond2; I += MyEdgeSize2)
					{
						MyPath.Add(new ShapeLine(0, 100 - I, MyRadius, 100 - I - MyEdgeSize2 / 2));
						MyPath.Add(new ShapeLine(MyRadius, 100 - I - MyEdgeSize2 / 2, 0, 100 - I - MyEdgeSize2));
						Y = (100 - I - MyEdgeSize2);
					}
					break;
				default:
					// Only this side has a default branch; it adds a full-height line from the
					// bottom-left to the top-left corner before the connector below.
					MyPath.Add(new ShapeLine(0, 100, 0, 0));
                    break;
			}
			
			// Final connector back to the origin, followed by the close marker.
			MyPath.Add(new ShapeLine(X, Y, 0, 0));
			MyPath.Add(new ShapeClose());
			
			return MyPath;
		}

		/// <summary>
		/// Returns the start position that centres as many whole steps as fit into Total minus
		/// Reduce, splitting the leftover plus Reduce evenly between both ends. With Total 100 and
		/// size 5, Box gives R 95, 9 steps of 10 and 5 left, so (5 + 5) / 2 = 5. Arc fits 10 steps
		/// into 100 with nothing left, giving 0, and Triangle fits 19 steps of 5, giving 2.5.
		/// </summary>
		private double GetOffset(double Total, double Reduce, double Step)
		{
			var R = Total - Reduce;
			var S = (int)(R / Step);
			var MyRemaining = R - S * Step;
	 		return (Reduce + MyRemaining) / (2.0);
		}
		
		/// <summary>
		/// The setter reports a change through GlobalChange only when the new value differs by !=;
		/// the edge properties below follow the same rule under their own names.
		/// </summary>
		[Editable(Min = 1, Max = 25, Help = "~EdgeSizeHelp")]
		public Percent EdgeSize
		{
			get
			{
				return MyEdgeSize;
			}
			set
			{
				if (MyEdgeSize != value)
				{
					MyEdgeSize = value;
					GlobalChange.ChangeValue(this, "EdgeSize");
				}
			}
		}

		[Editable(Help = "~TopEdgeHelp")]
		public StampEdges TopEdge
		{
			get
			{
				return MyTopEdge;
			}
			set
			{
				if (MyTopEdge != value)
				{
					MyTopEdge = value;
					GlobalChange.ChangeValue(this, "TopEdge");
				}
			}
		}

		[Editable(Help = "~RightEdgeHelp")]
		public StampEdges RightEdge
		{
			get
			{
				return MyRightEdge;
			}
			set
			{
				if (MyRightEdge != value)
				{
					MyRightEdge = value;
					GlobalChange.ChangeValue(this, "RightEdge");
				}
			}
		}

		[Editable(Help = "~BottomEdgeHelp")]
		public StampEdges BottomEdge
		{
			get
			{
				return MyBottomEdge;
			}
			set
			{
				if (MyBottomEdge != value)
				{
					MyBottomEdge = value;
					GlobalChange.ChangeValue(this, "BottomEdge");
				}
			}
		}

		[Editable(Help = "~LeftEdgeHelp")]
		public StampEdges LeftEdge
		{
			get
			{
				return MyLeftEdge;
			}
			set
			{
				if (MyLeftEdge != value)
				{
					MyLeftEdge = value;
					GlobalChange.ChangeValue(this, "LeftEdge");
				}
			}
		}

		/// <summary>
		/// Each attribute is optional, and a missing one leaves the current value. A value that
		/// fails to convert or parse is swallowed by the empty catch, which also keeps the current
		/// value. Edge names match case-insensitively, and fields are set directly, so no change is
		/// reported.
		/// </summary>
		protected internal override void LoadCustomValues(XmlNode N)
		{
			if (N["edgesize"] != null)
			{
				try
				{
					MyEdgeSize = new Percent(Tools.ToInt(N["edgesize"].Value));
				}
				catch
				{}
			}
			
			if (N["topedge"] != null)
			{
				try
				{
					MyTopEdge = (StampEdges)System.Enum.Parse(typeof(StampEdges), N["topedge"].Value, true);
				}
				catch
				{}
			}
			
			if (N["bottomedge"] != null)
			{
				try
				{
					MyBottomEdge = (StampEdges)System.Enum.Parse(typeof(StampEdges), N["bottomedge"].Value, true);
				}
				catch
				{}
			}
			
			if (N["rightedge"] != null)
			{
				try
				{
					MyRightEdge = (StampEdges)System.Enum.Parse(typeof(StampEdges), N["rightedge"].Value, true);
				}
				catch
				{}
			}
			
			if (N["leftedge"] != null)
			{
				try
				{
					MyLeftEdge = (StampEdges)System.Enum.Parse(typeof(StampEdges), N["leftedge"].Value, true);
				}
				catch
				{}
			}
		}

		/// <summary>
		/// Copies the edge settings from the given shape, which must be a Stamp or the cast throws;
		/// fields are set directly, without change reports.
		/// </summary>
		protected internal override void CopyCustomValues(Shape NewShape)
		{
			var NewStamp = (Stamp)NewShape;
			MyTopEdge = NewStamp.TopEdge;
			MyBottomEdge = NewStamp.BottomEdge;
			MyLeftEdge = NewStamp.LeftEdge;
			MyRightEdge = NewStamp.RightEdge;
			MyEdgeSize = NewStamp.EdgeSize;
		}

		/// <summary>
		/// Writes attribute text only for values that differ from the field initialisers, so an
		/// all-default stamp yields an empty string and LoadCustomValues then leaves those fields
		/// at their initial values.
		/// </summary>
		protected internal override string SaveCustomValues()
		{
			var S = new HCStringBuilder();
			if (MyEdgeSize.Value != 5) S.Append(" edgesize=\"" + MyEdgeSize.ToString() + "\"");
			if (MyTopEdge != StampEdges.InsideCircle) S.Append(" topedge=\"" + MyTopEdge.ToString() + "\"");
			if (MyBottomEdge != StampEdges.InsideCircle) S.Append(" bottomedge=\"" + MyBottomEdge.ToString() + "\"");
			if (MyLeftEdge != StampEdges.InsideCircle) S.Append(" leftedge=\"" + MyLeftEdge.ToString() + "\"");
			if (MyRightEdge != StampEdges.InsideCircle) S.Append(" rightedge=\"" + MyRightEdge.ToString() + "\"");
			return S.ToString();
		}

	}

}
