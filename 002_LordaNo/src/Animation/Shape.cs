/*
 * Builds a drawable shape from a list of line, arc, start and close elements that GetElements
 * supplies on a 0–100 grid. GetPath scales those elements into a box and flattens arcs into short
 * lines for drawing on screen, while GetVML and the two GetSVG methods turn the same elements into
 * path strings. Fill and border settings are read from XML attributes, written back by ToXml with
 * default values left out, and each setter raises a GlobalChange notification when its value
 * changes. Subclasses hook in through GetElements, Type, IsClosed and the custom load, copy and
 * save methods.
 */
using System;
using System.Collections.Generic;

using PeldeLia.Xml;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;

using LordaNo.Controls;

using LordaNo.CustomValues;

namespace LordaNo.Animation
{
	/// <summary>
	/// This is the base for every automatic shape (eg triangle, rectangle..)
	/// </summary>
	[Editable(ReadOnly = true)]
	public class Shape : ILibraryItem, LordaNo.CustomValues.IEditableObject, IPropertyPreview
	{
		#region Constructors
		/// <summary>
		/// Leaves every setting at its field initializer: a solid blue fill, a dark blue border
		/// colour, no border and a border width of 1.
		/// </summary>
		public Shape()
		{
		}
		
		/// <summary>
		/// Reads each attribute only when it is present, so a missing one keeps the field default.
		/// Colours fall back to those same defaults when ToColor cannot parse them.
		/// </summary>
		public Shape(PeldeLia.Xml.XmlNode N)
		{
			if (N["folder"] != null)
				MyFolder = N["folder"].Value;
			
			if (N["color"] != null)
				MyColor = PeldeLia.Tools.ToColor(N["color"].Value, IconColors.Blue);
			if (N["bordercolor"] != null)
				MyBorderColor = PeldeLia.Tools.ToColor(N["bordercolor"].Value, IconColors.DarkBlue);
			if (N["gradientcolor"] != null)
				MyGradientColor = PeldeLia.Tools.ToColor(N["gradientcolor"].Value, IconColors.LightBlue);
			if (N["gradientangle"] != null)
				MyGradientAngle = new Degrees(N["gradientangle"].Value);
			if (N["borderwidth"] != null)
				MyBorderWidth = PeldeLia.Tools.ToInt(N["borderwidth"].Value);
			if (N["gradientcenterx"] != null)
				MyGradientCenterX = new Easing(PeldeLia.Tools.ToDouble(N["gradientcenterx"].Value));
			if (N["gradientcentery"] != null)
				MyGradientCenterY = new Easing(PeldeLia.Tools.ToDouble(N["gradientcentery"].Value));

			// An unknown fill or border type name makes Enum.Parse throw, and the empty catch
			// keeps the default Solid or None instead of failing the load.
			if (N["filltype"] != null)
				try
				{ MyFillType = (FillTypes)Enum.Parse(typeof(FillTypes), N["filltype"].Value); }
				catch
				{ }
			if (N["bordertype"] != null)
				try
				{ MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N["bordertype"].Value); }
				catch
				{ }
			
			// Runs last, so subclasses read their own attributes after the shared ones. Because
			// this is a virtual call from the base constructor, an override runs before the
			// subclass constructor body.
			LoadCustomValues(N);
		}
		
		/// <summary>
		/// Assigns the fields directly rather than through the setters, so no change notifications
		/// fire while duplicating. CopyCustomValues then copies any subclass state.
		/// </summary>
		public Shape(Shape NewShape)
		{
			MyColor = NewShape.Color;
			MyBorderColor = NewShape.BorderColor;
			MyGradientColor = NewShape.GradientColor;
			MyBorderWidth = NewShape.BorderWidth;
			MyFillType = NewShape.FillType;
			MyBorderType = NewShape.BorderType;
			MyGradientAngle = NewShape.GradientAngle;
			MyGradientCenterX = NewShape.GradientCenterX;
			MyGradientCenterY = NewShape.GradientCenterY;
			MyFolder = NewShape.Folder;

			CopyCustomValues(NewShape);
		}
		#endregion Constructos

		#region ILibraryItem
		/// <summary>
		/// These are fixed capabilities reported to the library. Shapes may be placed in a timeline
		/// or movie, renamed, flipped, skewed and converted to an image, while AllowEdit,
		/// AllowReload and AllowSave are false.
		/// </summary>
		public bool HasScriptId { get { return false; } }
		public bool HasVerticalText { get { return false; } }
		public bool HasWebPage { get { return false; } }
		public bool HasOuterBorder { get { return false; } }
		public int RotateDivision { get { return 0; } }
		public bool AllowInTimeline { get { return true; } }
		public bool AllowReload { get { return false; } }
		public bool AllowRename { get { return true; } }
		public bool AllowSave { get { return false; } }
		public bool AllowInMovie { get { return true; } }
		public bool AllowConvertToImage { get { return true; } }
		public bool ContainsImages { get { return false; } }
		public bool ContainsImage(string Image) { return false; }
		public bool AllowFlip { get { return true; } }
		public bool AllowSkew { get { return true; } }
		public bool AllowEdit { get { return false; } }

		private string MyFolder;
		public string Folder
		{
			get
			{ return MyFolder; }
			set
			{ MyFolder = value; }
		}

		/// <summary>
		/// Subclasses may override this. The base size of 100 by 100 has the same span as the grid
		/// the elements use.
		/// </summary>
		public virtual PeldeLia.HCSize DefaultSize
		{
			get
			{ return new PeldeLia.HCSize(100, 100); }
		}
		#endregion ILibraryItem

		/// <summary>
		/// The base reports Triangle and subclasses override it. ToXml uses this value as the
		/// element tag name.
		/// </summary>
		public virtual LibraryItemTypes Type
		{
			get
			{ return LibraryItemTypes.Triangle; }
		}
		
		/// <summary>
		/// Virtual, so subclasses can return their own type. The base copy goes through the copy
		/// constructor.
		/// </summary>
		public virtual ILibraryItem Duplicate()
		{
			return new Shape(this);
		}

		/// <summary>
		/// Returns the outline in grid units, where 0–100 spans the box, and Ratio is the box width
		/// over its height. The base returns null, and GetPath, GetVML and GetSVG read E.Count
		/// without a check, so a subclass must override this before those methods are called.
		/// </summary>
		public virtual List<ShapeElement> GetElements(Double Ratio)
		{ return null; }

		
		#region Custom methods
		/// <summary>
		/// These are the hooks for subclasses. LoadCustomValues ends the XML constructor and
		/// CopyCustomValues ends the copy constructor. In ToXml, SaveCustomValues adds extra
		/// attributes and SaveCustomContent adds child markup, and a null or empty content string
		/// makes the element self-closing.
		/// </summary>
		protected internal virtual void LoadCustomValues(PeldeLia.Xml.XmlNode N)
		{}

		protected internal virtual void CopyCustomValues(Shape NewShape)
		{}

		protected internal virtual String SaveCustomValues()
		{ return null; }

		protected internal virtual String SaveCustomContent()
		{ return null; }
		#endregion

		#region Properties

		/// <summary>
		/// Every setter in this region stores the value and calls GlobalChange.ChangeValue with the
		/// property name only when the value differs, so assigning the same value raises nothing.
		/// The Requires entries name IsClosed as a string, so renaming that property must update
		/// them.
		/// </summary>
		private FillTypes MyFillType = FillTypes.Solid;
		[Editable(Requires = new String[] {"IsClosed"}, Help = "~FillTypeHelp")]
		public FillTypes FillType
		{
			get
			{ return MyFillType; }
			set
			{
				if (MyFillType != value)
				{
					MyFillType = value;
					PeldeLia.GlobalChange.ChangeValue(this, "FillType");
				}
			}
		}

		private Degrees MyGradientAngle = new Degrees(0);
		/// <summary>
		/// RequiresValue pairs a property name with a value. This one ties the angle to FillType
		/// being Gradient, and the angle is added to 90 for the linear brush in Render and
		/// RenderPreview.
		/// </summary>
		[Editable(RequiresValue = new String[] {"FillType", "Gradient"}, Help = "~GradientAngleHelp")]
		public Degrees GradientAngle
		{
			get
			{ return MyGradientAngle; }
			set
			{
				if (MyGradientAngle != value)
				{
					MyGradientAngle = value;
					PeldeLia.GlobalChange.ChangeValue(this, "GradientAngle");
				}
			}
		}

		private Easing MyGradientCenterX = new Easing(0);
		/// <summary>
		/// Editable between -50 and 50, and tied to the RadialGradient fill type. The value is
		/// passed along with GradientCenterY to CreateRadialGradient.
		/// </summary>
		[Editable(Min = -50, Max = 50, RequiresValue = new String[] {"FillType", "RadialGradient"}, Help = "~GradientCenterXHelp")]
		public Easing GradientCenterX
		{ 
			get
			{ return MyGradientCenterX; }
			set
			{
				if (MyGradientCenterX != value)
				{
					MyGradientCenterX = value;
					PeldeLia.GlobalChange.ChangeValue(this, "GradientCenterX");
				}
			}
		}

		private Easing MyGradientCenterY = new Easing(0);
		[Editable(Min = -50, Max = 50, RequiresValue = new String[] {"FillType", "RadialGradient"}, Help = "~GradientCenterYHelp")]
		public Easing GradientCenterY
		{
			get
			{ return MyGradientCenterY; }
			set
			{
				if (MyGradientCenterY != value)
				{		
					MyGradientCenterY = value;
					PeldeLia.GlobalChange.ChangeValue(this, "GradientCenterY");
				}
			}
		}

		private PeldeLia.HCColor MyColor = IconColors.Blue;
		[Editable(AllowAlpha = true, Requires = new String[] {"IsClosed"}, Help = "~ColorHelp")]
		public PeldeLia.HCColor Color
		{
			get
			{ return MyColor; }
			set
			{ 
				if (MyColor != value)
				{
					MyColor = value;
					PeldeLia.GlobalChange.ChangeValue(this, "Color");
				}
			}
		}
		
		/// <summary>
		/// True for both gradient kinds. The Requires entry of GradientColor refers to it by name.
		/// </summary>
		public bool IsGradientFill
		{ get { return FillType == FillTypes.Gradient || FillType == FillTypes.RadialGradient; } }
		
		private PeldeLia.HCColor MyGradientColor = IconColors.LightBlue;
		[Editable(AllowAlpha = true, Requires = new String[] {"IsGradientFill"}, Help = "~GradientColorHelp")]
		public PeldeLia.HCColor GradientColor
		{
			get
			{ return MyGradientColor; }
			set
			{
				if (MyGradientColor != value)
				{
					MyGradientColor = value;
					PeldeLia.GlobalChange.ChangeValue(this, "GradientColor");
				}
			}
		}
		
		private PeldeLia.BorderTypes MyBorderType = PeldeLia.BorderTypes.None;
		[Editable(Help = "~BorderTypeHelp")]
		public PeldeLia.BorderTypes BorderType
		{
			get
			{ return MyBorderType; }
			set
			{
				if (MyBorderType != value)
				{
					MyBorderType = value;
					PeldeLia.GlobalChange.ChangeValue(this, "BorderType");
				}
			}
		}
		
		private PeldeLia.HCColor MyBorderColor = IconColors.DarkBlue;
		[Editable(AllowAlpha = true, RequiresValue = new String[] {"BorderType", "!None"}, Help = "~BorderColorHelp")]
		public PeldeLia.HCColor BorderColor
		{
			get
			{ return MyBorderColor; }
			set
			{
				if (MyBorderColor != value)
				{
					MyBorderColor = value;
					PeldeLia.GlobalChange.ChangeValue(this, "BorderColor");
				}
			}
		}
		
		/// <summary>
		/// Editable from 0 to 100. For on-screen drawing it is reduced to a pen width of 1 to 3, as
		/// Render shows.
		/// </summary>
		private int MyBorderWidth = 1;
		[Editable(Min = 0, Max = 100, RequiresValue = new String[] {"BorderType", "!None"}, Help = "~BorderWidthHelp")]
		public int BorderWidth
		{
			get
			{ return MyBorderWidth; }
			set
			{
				if (MyBorderWidth != value)
				{
					MyBorderWidth = value;
					PeldeLia.GlobalChange.ChangeValue(this, "BorderWidth");
				}
			}
		}

		/// <summary>
		/// Always returns null and ignores any assignment.
		/// </summary>
		public object Value
		{ 
			get
			{ return null; }
			set
			{ }
		}
		#endregion Editable Properties

		public void Dispose()
		{ }

		public virtual bool IsClosed { get { return true; } }
		public virtual PeldeLia.HCImage GetEditorImage() { return null; }
		/// <summary>
		/// The editor name is the type name prefixed with ~, so the base class gives "~Shape".
		/// </summary>
		public LangText GetEditorName() { return new LangText("~" + GetType().Name); }
		public string SortName { get { return null; } }

		#region ToXml
		/// <summary>
		/// Builds one element indented by two tabs, with Type as its tag and an encoded name
		/// attribute. Each attribute is written only when its field differs from the initializer,
		/// so a default shape saves as &lt;Triangle name="x" /&gt;. The XML constructor then
		/// restores the omitted values from those same initializers.
		/// </summary>
		public String ToXml(String Name)
		{
			PeldeLia.HCStringBuilder SB = new PeldeLia.HCStringBuilder();
			SB.Append("\t\t<" + Type.ToString() + " name=\"" + PeldeLia.Tools.AttEncode(Name) + "\"");
			
			if (!String.IsNullOrEmpty(MyFolder))
				SB.Append(" folder=\"" + PeldeLia.Tools.AttEncode(MyFolder) + "\"");
			if (MyColor != IconColors.Blue)
				SB.Append(" color=\"" + PeldeLia.Tools.FromColor(MyColor) + "\"");
			if (MyGradientColor != IconColors.LightBlue)
				SB.Append(" gradientcolor=\"" + PeldeLia.Tools.FromColor(MyGradientColor) + "\"");
			if ((Double)MyGradientAngle != 0)
				SB.Append(" gradientangle=\"" + MyGradientAngle.ToString() + "\"");
			if ((Double)MyGradientCenterX != 0)
				SB.Append(" gradientcenterx=\"" + PeldeLia.Tools.ToDoubleOrInt(MyGradientCenterX.Value) + "\"");
			if ((Double)MyGradientCenterY != 0)
				SB.Append(" gradientcentery=\"" + PeldeLia.Tools.ToDoubleOrInt(MyGradientCenterY.Value) + "\"");
			if (MyBorderColor != IconColors.DarkBlue)
				SB.Append(" bordercolor=\"" + PeldeLia.Tools.FromColor(MyBorderColor) + "\"");
			if (MyFillType != FillTypes.Solid)
				SB.Append(" filltype=\"" + MyFillType.ToString() + "\"");
			if (MyBorderType != BorderTypes.None)
				SB.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
			if (MyBorderWidth != 1)
				SB.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
			
			// Subclass attributes follow the shared ones, before the tag is closed.
			SB.Append(SaveCustomValues());

			// When there is content, the element gets a separate closing tag at the same two-tab
			// indent. Otherwise it is self-closing.
			String Content = SaveCustomContent();
			if (String.IsNullOrEmpty(Content))
				SB.Append(" />\r\n");
			else
			{
				SB.Append(" >\r\n");
				SB.Append(Content);
				SB.Append("\t\t</" + Type.ToString() + ">\r\n");
			}
			
			return SB.ToString();
		}
		#endregion ToXml
		
		#region Get methods

		/// <summary>
		/// Derives Ratio from the box, so a 200 by 100 box gives 2.
		/// </summary>
		public PeldeLia.HCPath GetPath(PeldeLia.HCRectangle Box)
		{ return GetPath(Box, (Double)Box.Width / (Double)Box.Height); }
		
		public PeldeLia.HCPath GetPath(PeldeLia.HCRectangle Box, Double Ratio)
		{
			Box = new PeldeLia.HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height);
			
			List<ShapeElement> E = GetElements(Ratio);

			PeldeLia.HCPath Result = new PeldeLia.HCPath();
			
			// Element coordinates are percentages of the box. With Box.Left at 10 and Width at
			// 200, an X1 of 50 maps to 10 + 50 / 100 * 200 = 110.
			for (int N = 0; N < E.Count; N++)
				switch (E[N].Type)
				{
					case ShapeElementTypes.Line:
						
						ShapeLine L = (ShapeLine)E[N];
						
						Result.AddLine(Box.Left + (float)(L.X1 / 100 * Box.Width), Box.Top + (float)(L.Y1 / 100 * Box.Height),
									  Box.Left + (float)(L.X2 / 100 * Box.Width), Box.Top + (float)(L.Y2 / 100 * Box.Height));

						break;
					case ShapeElementTypes.Arc:

						ShapeArc A = (ShapeArc)E[N];

						PeldeLia.HCRectangleD R = new PeldeLia.HCRectangleD(
							Box.Left + (float)(A.Left / 100 * Box.Width), Box.Top + (float)(A.Top / 100 * Box.Height),
							(float)(A.Width / 100 * Box.Width), (float)(A.Height / 100 * Box.Height));

						// Angles are in degrees and are converted to radians for Math.Cos and
						// Math.Sin.
						double Start = (double)A.StartAngle * 0.017453292519943295;
						double Sweep = (double)A.SweepAngle * 0.017453292519943295;
						double X1, Y1, X2, Y2;
						// Points along the arc are 0.1 radian apart. A 90 degree sweep, about
						// 1.571 radians, yields about 15 line segments.
						float A1 = 0.1f;

						// Y1 and Y2 hold the x and y of the current point on the ellipse, and X1
						// and X2 keep the previous point. AddLine therefore receives the previous
						// x and y followed by the current x and y.
						Y1 = R.Left + R.Width * 0.5 + R.Width * 0.5 * Math.Cos(Start);
						Y2 = R.Top + R.Height * 0.5 + R.Height * 0.5 * Math.Sin(Start);
							
						// A negative sweep walks the angle downward and a positive one walks it
						// upward. Each loop stops before reaching Start + Sweep.
						if (Sweep < 0)
							for (float a = (float)Start - A1; a > Start + Sweep; a -= A1)
							{
								X1 = Y1; X2 = Y2;
								Y1 = R.Left + R.Width * 0.5 + R.Width * 0.5 * Math.Cos(a);
								Y2 = R.Top + R.Height * 0.5 + R.Height * 0.5 * Math.Sin(a);
								Result.AddLine((float)X1, (float)X2, (float)Y1, (float)Y2);
							}
						else
						{
							Y1 = R.Left + R.Width * 0.5 + R.Width * 0.5 * Math.Cos(Start);
							Y2 = R.Top + R.Height * 0.5 + R.Height * 0.5 * Math.Sin(Start);

							for (float a = (float)Start + A1; a < Start + Sweep; a += A1)
							{
								X1 = Y1; X2 = Y2;
								Y1 = R.Left + R.Width * 0.5 + R.Width * 0.5 * Math.Cos(a);
								Y2 = R.Top + R.Height * 0.5 + R.Height * 0.5 * Math.Sin(a);
								Result.AddLine((float)X1, (float)X2, (float)Y1, (float)Y2);
							}
						}

						break;
					// Close ends the current figure and Start begins a new one in the path.
					case ShapeElementTypes.Close:
						Result.CloseFigure();
						break;
					case ShapeElementTypes.Start:
						Result.StartFigure();
						break;
				}

			return Result;
		}

		/// <summary>
		/// VML coordinates are integers at ten times grid units, so 12.34 becomes 123.
		/// </summary>
		private int ScaleVML(Double Value)
		{ return (int)Math.Round(Value * 10); }

		/// <summary>
		/// Offset is added to every grid coordinate before scaling. Last holds the previous end
		/// point in scaled units, and (-1, -1) means there is none.
		/// </summary>
		public String GetVML(int Offset, double Ratio)
		{
			List<ShapeElement> E = GetElements(Ratio);
			
			ShapeLine L;
			ShapeArc A;

			PeldeLia.HCPoint Last = new PeldeLia.HCPoint(-1, -1);
			PeldeLia.HCStringBuilder SB = new PeldeLia.HCStringBuilder();

			bool HasLast = false;
			for (int N = 0; N < E.Count; N++)
				switch (E[N].Type)
				{
					case ShapeElementTypes.Line:

						L = (ShapeLine)E[N];
						
						// When a line's start differs from the previous end, it is preceded by an
						// m move if nothing has been drawn, or by an extra line to that start
						// otherwise. A line that continues from the previous end writes only its
						// end point.
						if (ScaleVML(Offset + L.X1) != Last.X || ScaleVML(Offset + L.Y1) != Last.Y)
						{
							if (HasLast)
								SB.Append(" l");
							else
								SB.Append("m");
							SB.Append(" " + ScaleVML(Offset + L.X1) + "," + ScaleVML(Offset + L.Y1));
							HasLast = true;
						}

						if (HasLast)
							SB.Append(" l");
						SB.Append(" " + ScaleVML(Offset + L.X2) + "," + ScaleVML(Offset + L.Y2));
						Last = new PeldeLia.HCPoint(ScaleVML(Offset + L.X2), ScaleVML(Offset + L.Y2));
						HasLast = true;
						break;

					case ShapeElementTypes.Arc:

						A = (ShapeArc)E[N];

						Double Start = (Double)A.StartAngle * 0.017453292519943295;
						Double Sweep = (Double)A.SweepAngle * 0.017453292519943295;

						// Writes at for a negative sweep and wa otherwise. The bounding box
						// corners follow, then the start and end points on the ellipse, all passed
						// through ScaleVML.
						if (Sweep < 0)
							SB.Append(" at ");
						else
							SB.Append(" wa ");

						SB.Append(ScaleVML(Offset + A.Left) + "," + ScaleVML(Offset + A.Top) + "," + ScaleVML(Offset + A.Left + A.Width) + "," + ScaleVML(Offset + A.Top + A.Height));
						int X1 = ScaleVML(Offset + A.Left + A.Width * 0.5 + A.Width * 0.5 * Math.Cos(Start));
						int Y1 = ScaleVML(Offset + A.Top + A.Height * 0.5 + A.Height * 0.5 * Math.Sin(Start));
						int X2 = ScaleVML(Offset + A.Left + A.Width * 0.5 + A.Width * 0.5 * Math.Cos(Start + Sweep));
						int Y2 = ScaleVML(Offset + A.Top + A.Height * 0.5 + A.Height * 0.5 * Math.Sin(Start + Sweep));
						SB.Append("," + X1 + "," + Y1 + "," + X2 + "," + Y2);
						Last = new PeldeLia.HCPoint(X2, Y2);
						HasLast = true;
						
						break;
					// Close writes x and resets Last, so the next line begins with m. Start resets
					// without writing anything.
					case ShapeElementTypes.Close:
						SB.Append(" x");
						HasLast = false;
						Last = new PeldeLia.HCPoint(-1, -1);
						break;
					case ShapeElementTypes.Start:
						HasLast = false;
						Last = new PeldeLia.HCPoint(-1, -1);
						break;
				}
			
			// The e command ends the VML path.
			SB.Append(" e");

			return SB.ToString();
		}

		
		public String GetSVG(int Offset, double Ratio)
		{
			List<ShapeElement> E = GetElements(Ratio);
			
			ShapeLine L;
			ShapeArc A;

			PeldeLia.HCPointD Last = new PeldeLia.HCPointD(-1, -1);
			PeldeLia.HCStringBuilder SB = new PeldeLia.HCStringBuilder();

			for (int N = 0; N < E.Count; N++)
				switch (E[N].Type)
				{
					case ShapeElementTypes.Line:

						L = (ShapeLine)E[N];
						
						if (Tools.ToDoubleOrInt(Offset + L.X1 * Ratio) != Tools.ToDoubleOrInt(Last.X) || Tools.ToDoubleOrInt(Offset + L.Y1) != Tools.ToDoubleOrInt(Last.Y))
						{
							if (Last.X == -1 && Last.Y == -1)
								SB.Append(" M" + Tools.ToDoubleOrInt(Offset + L.X1 * Ratio) + "," + Tools.ToDoubleOrInt(Offset + L.Y1));
							else
								SB.Append(" L" + Tools.ToDoubleOrInt(Offset + L.X1 * Ratio) + "," + Tools.ToDoubleOrInt(Offset + L.Y1));
						}

						SB.Append(" L" + Tools.ToDoubleOrInt(Offset + L.X2 * Ratio) + "," + Tools.ToDoubleOrInt(Offset + L.Y2));
						Last = new PeldeLia.HCPointD(Offset + L.X2 * Ratio, Offset + L.Y2);
						break;

					case ShapeElementTypes.Arc:

						A = (ShapeArc)E[N];

						Double Start = (Double)A.StartAngle * 0.017453292519943295;
						Double Sweep = (Double)A.SweepAngle * 0.017453292519943295;

						double X1 = Offset + Ratio * (A.Left + A.Width * 0.5 + A.Width * 0.5 * Math.Cos(Start));
						double Y1 = Offset + A.Top + A.Height * 0.5 + A.Height * 0.5 * Math.Sin(Start);
						double X2 = Offset + Ratio * (A.Left + A.Width * 0.5 + A.Width * 0.5 * Math.Cos(Start + Sweep));
						double Y2 = Offset + A.Top + A.Height * 0.5 + A.Height * 0.5 * Math.Sin(Start + Sweep);
						
						if (Tools.ToDoubleOrInt(X1) != Tools.ToDoubleOrInt(Last.X) || Tools.ToDoubleOrInt(Y1) != Tools.ToDoubleOrInt(Last.Y))
						{
							if (Last.X == -1 && Last.Y == -1)
								SB.Append(" M" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
							else
								SB.Append(" L" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
						}

						// Arc radii are half the arc box and rotation is 0. The large-arc flag is
						// 1 when the sweep is 180 degrees or more in either direction, and the
						// sweep flag is 1 for a positive sweep, so a SweepAngle of -270 gives
						// flags 1 and 0.
						SB.Append(" A" + Tools.ToDoubleOrInt(A.Width * Ratio * 0.5) + "," + Tools.ToDoubleOrInt(A.Height * 0.5) + " 0");
						
						if (A.SweepAngle >= 180 || A.SweepAngle <= -180)
							SB.Append(" 1");
						else
							SB.Append(" 0");

						if (Sweep < 0)
							SB.Append(" 0");
						else
							SB.Append(" 1");

						SB.Append(" " + Tools.ToDoubleOrInt(X2) + "," + Tools.ToDoubleOrInt(Y2));
						Last = new PeldeLia.HCPointD(X2, Y2);
						
						break;
					case ShapeElementTypes.Close:
						SB.Append(" Z");
						Last = new PeldeLia.HCPointD(-1, -1);
						break;
					case ShapeElementTypes.Start:
						Last = new PeldeLia.HCPointD(-1, -1);
						break;
				}
			
			// For closed shapes, an open last figure is finished with Z. If the elements ended
			// with Close, Last is already (-1, -1) and no second Z is written.
			if (IsClosed)
				if (Last.X != -1 || Last.Y != -1)
					SB.Append(" Z");

			return SB.ToString();
		}

		/// <summary>
		/// Produces the same output as GetSVG except that no coordinate or radius is multiplied by
		/// Ratio, which only reaches GetElements.
		/// </summary>
		public String GetSVG2(int Offset, double Ratio)
		{
			List<ShapeElement> E = GetElements(Ratio);
			
			ShapeLine L;
			ShapeArc A;

			PeldeLia.HCPointD Last = new PeldeLia.HCPointD(-1, -1);
			PeldeLia.HCStringBuilder SB = new PeldeLia.HCStringBuilder();

			for (int N = 0; N < E.Count; N++)
				switch (E[N].Type)
				{
					case ShapeElementTypes.Line:

						L = (ShapeLine)E[N];
						
						if (Tools.ToDoubleOrInt(Offset + L.X1) != Tools.ToDoubleOrInt(Last.X) || Tools.ToDoubleOrInt(Offset + L.Y1) != Tools.ToDoubleOrInt(Last.Y))
						{
							if (Last.X == -1 && Last.Y == -1)
								SB.Append(" M" + Tools.ToDoubleOrInt(Offset + L.X1) + "," + Tools.ToDoubleOrInt(Offset + L.Y1));
							else
								SB.Append(" L" + Tools.ToDoubleOrInt(Offset + L.X1) + "," + Tools.ToDoubleOrInt(Offset + L.Y1));
						}

						SB.Append(" L" + Tools.ToDoubleOrInt(Offset + L.X2) + "," + Tools.ToDoubleOrInt(Offset + L.Y2));
						Last = new PeldeLia.HCPointD(Offset + L.X2, Offset + L.Y2);
						break;

					case ShapeElementTypes.Arc:

						A = (ShapeArc)E[N];

						Double Start = (Double)A.StartAngle * 0.017453292519943295;
						Double Sweep = (Double)A.SweepAngle * 0.017453292519943295;

						double X1 = Offset + A.Left + A.Width * 0.5 + A.Width * 0.5 * Math.Cos(Start);
						double Y1 = Offset + A.Top + A.Height * 0.5 + A.Height * 0.5 * Math.Sin(Start);
						double X2 = Offset + A.Left + A.Width * 0.5 + A.Width * 0.5 * Math.Cos(Start + Sweep);
						double Y2 = Offset + A.Top + A.Height * 0.5 + A.Height * 0.5 * Math.Sin(Start + Sweep);
						
						if (Tools.ToDoubleOrInt(X1) != Tools.ToDoubleOrInt(Last.X) || Tools.ToDoubleOrInt(Y1) != Tools.ToDoubleOrInt(Last.Y))
						{
							if (Last.X == -1 && Last.Y == -1)
								SB.Append(" M" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
							else
								SB.Append(" L" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
						}

						SB.Append(" A" + Tools.ToDoubleOrInt(A.Width * 0.5) + "," + Tools.ToDoubleOrInt(A.Height * 0.5) + " 0");
						
						if (A.SweepAngle >= 180 || A.SweepAngle <= -180)
							SB.Append(" 1");
						else
							SB.Append(" 0");

						if (Sweep < 0)
							SB.Append(" 0");
						else
							SB.Append(" 1");

						SB.Append(" " + Tools.ToDoubleOrInt(X2) + "," + Tools.ToDoubleOrInt(Y2));
						Last = new PeldeLia.HCPointD(X2, Y2);
						
						break;
					case ShapeElementTypes.Close:
						SB.Append(" Z");
						Last = new PeldeLia.HCPointD(-1, -1);
						break;
					case ShapeElementTypes.Start:
						Last = new PeldeLia.HCPointD(-1, -1);
						break;
				}
			
			if (IsClosed)
				if (Last.X != -1 || Last.Y != -1)
					SB.Append(" Z");

			return SB.ToString();
		}
		#endregion

		public double GetEditorImageRatio() { return 1; }

		/// <summary>
		/// Draws a square icon with sides of Box.Height - 2 at the left of the box, then the name
		/// and ScriptId to its right.
		/// </summary>
		public void RenderPreview(PeldeLia.HCGraphics Canvas, PeldeLia.HCRectangle Box, string Name, string ScriptId, PeldeLia.HCBrush TextBrush, Object State)
		{
			PeldeLia.HCRectangle R = new PeldeLia.HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2);
			PeldeLia.HCPath PxP = null;
			
			// A closed shape first gets a shadow fill offset 3 pixels down and right. The shape
			// itself is then drawn over it at an offset of 1.
			if (IsClosed)
			{
				PxP = GetPath(R);
				Canvas.FillPath(PeldeLia.Utilities.ArtColors.ShadowBrush, PxP);
				
				R = new PeldeLia.HCRectangle(Box.Left +1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			}
			else
			{
				R = new PeldeLia.HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			}
			
			PxP = GetPath(R);

			if (IsClosed && FillType != FillTypes.None)
			{
				PeldeLia.HCBrush A = null;

				// Solid uses Color alone, and RadialGradient uses both colours and the centre
				// values. Any other fill type, Gradient included, gets a linear brush at 90 plus
				// GradientAngle degrees. Each brush rectangle is one pixel larger than R in both
				// directions.
				switch (FillType)
				{
					case FillTypes.Solid:
						A = new PeldeLia.HCBrush(Color);
						break;
					case FillTypes.RadialGradient:
						A = PeldeLia.Utilities.Art.CreateRadialGradient(new PeldeLia.HCRectangle(R.Left, R.Top, R.Width + 1, R.Height + 1), Color, GradientColor, GradientCenterX.Value, GradientCenterY.Value);
						break;
					default:
						A = new PeldeLia.HCBrush(new PeldeLia.HCRectangle(R.Left, R.Top, R.Width + 1, R.Height + 1), Color, GradientColor, 90 + (float)GradientAngle);
						break;
				}

				Canvas.FillPath(A, PxP);
				A.Dispose();
			}

			if (BorderType != PeldeLia.BorderTypes.None)
			{
				// Border widths map to pen widths: 1–3 gives 1, 4–7 gives 2, and any other value,
				// 0 included, gives 3. DashStyle takes BorderType directly.
				int LW;
				if (BorderWidth > 0 && BorderWidth < 4)
					LW = 1;
				else
					if (BorderWidth >= 4 && BorderWidth < 8)
						LW = 2;
					else
						LW = 3;

				PeldeLia.HCPen P = new PeldeLia.HCPen(BorderColor, LW);
				P.LineJoin = PeldeLia.LineJoin.MiterClipped;
				P.MiterLimit = 1;
				P.DashStyle = BorderType;
				
				Canvas.DrawPath(P, PxP);

				P.Dispose();
			}

			// The text area starts 4 pixels to the right of the icon and takes the rest of the box
			// width.
			PeldeLia.Utilities.Art.DrawScriptId(Canvas, Name, ScriptId, PeldeLia.Utilities.Art.TextHeight, TextBrush, new PeldeLia.HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}

		/// <summary>
		/// Fits the largest centred square into the box, with S as the scale per grid unit. A 200
		/// by 80 box first gives S = 2, which is too tall, so S becomes 0.8 and the square is 80
		/// wide, starting at Left + 60.
		/// </summary>
		public void Render(PeldeLia.HCGraphics Canvas, PeldeLia.HCRectangle Box, PeldeLia.PushButtonState Mouse, Object State)
		{ 
			float S = Box.Width / 100.0f;
			if ((int)(S * 100.0f) > Box.Height)
				S = (float)Box.Height / 100.0f;
				
			PeldeLia.HCRectangle R = new PeldeLia.HCRectangle(Box.Left + Box.Width / 2 - (int)(S * 100 * 0.5f),
										                        Box.Top + Box.Height / 2 - (int)(S * 100 * 0.5f), (int)(S * 100), (int)(S * 100));
		
			PeldeLia.HCPath PxP = GetPath(R);

			// Fill and border follow the same rules as RenderPreview, without the shadow or the
			// text.
			if (IsClosed && FillType != FillTypes.None)
			{
				PeldeLia.HCBrush A = null;

				switch (FillType)
				{
					case FillTypes.Solid:
						A = new PeldeLia.HCBrush(Color);
						break;
					case FillTypes.RadialGradient:
						A = PeldeLia.Utilities.Art.CreateRadialGradient(new PeldeLia.HCRectangle(R.Left, R.Top, R.Width + 1, R.Height + 1), Color, GradientColor, GradientCenterX.Value, GradientCenterY.Value);
						break;
					default:
						A = new PeldeLia.HCBrush(new PeldeLia.HCRectangle(R.Left, R.Top, R.Width + 1, R.Height + 1), Color, GradientColor, 90 + (float)GradientAngle);
						break;
				}

				Canvas.FillPath(A, PxP);
				A.Dispose();
			}

			if (BorderType != PeldeLia.BorderTypes.None)
			{
				int LW;
				if (BorderWidth > 0 && BorderWidth < 4)
					LW = 1;
				else
					if (BorderWidth >= 4 && BorderWidth < 8)
						LW = 2;
					else
						LW = 3;

				PeldeLia.HCPen P = new PeldeLia.HCPen(BorderColor, LW);
				P.LineJoin = PeldeLia.LineJoin.MiterClipped;
				P.MiterLimit = 1;
				P.DashStyle = BorderType;
				
				Canvas.DrawPath(P, PxP);

				P.Dispose();
			}
		}
	}
}
