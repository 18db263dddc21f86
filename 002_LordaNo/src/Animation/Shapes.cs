/*
 * Defines the path elements a shape outline is built from (lines, elliptical arcs, close and start
 * markers) and a base library item that turns lists of them into VML or SVG path strings.
 * Subclasses supply geometry and style for each sub-shape index through the virtual members, such
 * as Count, GetElements, Bounds, AllBounds, IsClosed, IsEmpty and the fill and border getters.
 * GetVML and GetSVG read those members and place each sub-shape inside the shared AllBounds. XML
 * loading, copying and saving go through protected custom-value hooks that derived classes
 * override to keep their own settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.CustomValues;
using LordaNo.Animation;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
	public struct ShapeLine : ShapeElement
	{
		public double X1;
		public double Y1;
		public double X2;
		public double Y2;
		
		public ShapeLine(double NewX1, double NewY1, double NewX2, double NewY2)
		{
			X1 = NewX1;
			X2 = NewX2;
			Y1 = NewY1;
			Y2 = NewY2;
		}
		
		public ShapeElementTypes Type
		{
			get
			{
				return ShapeElementTypes.Line;
			}
		}
	}

	/// <summary>
	/// Elliptical arc inscribed in the box Left, Top, Width, Height, starting at StartAngle and
	/// running SweepAngle degrees; a negative sweep reverses the drawing direction in both VML and
	/// SVG output.
	/// </summary>
	public struct ShapeArc : ShapeElement
	{
		public double Left;
		public double Top;
		public double Width;
		public double Height;
		public double StartAngle;
		public double SweepAngle;
		
		public ShapeArc(double NewLeft, double NewTop, double NewWidth, double NewHeight, double NewStartAngle, double NewSweepAngle)
		{
			Left = NewLeft;
			Top = NewTop;
			Width = NewWidth;
			Height = NewHeight;
			StartAngle = NewStartAngle;
			SweepAngle = NewSweepAngle;
		}		
		public ShapeElementTypes Type
		{
			get
			{
				return ShapeElementTypes.Arc;
			}
		}
	}
	
	public struct ShapeClose : ShapeElement
	{		
		public ShapeElementTypes Type
		{
			get
			{
				return ShapeElementTypes.Close;
			}
		}
	}
	
	/// <summary>
	/// Draws nothing: both converters reset their current point here, so the next segment opens a
	/// new figure.
	/// </summary>
	public struct ShapeOpen : ShapeElement
	{		
		public ShapeElementTypes Type
		{
			get
			{
				return ShapeElementTypes.Start;
			}
		}
	}

	public class Shapes : ILibraryItem, IEditableObject
	{

		private string MyFolder;
		
		public Shapes()
		{			
		}

		/// <summary>
		/// LoadCustomValues is virtual and called from this base constructor, so an override runs
		/// before the derived constructor body and can't rely on fields that body sets.
		/// </summary>
		public Shapes(XmlNode N)
		{
			if (N["folder"] != null) MyFolder = N["folder"].Value;
			LoadCustomValues(N);
		}
		
		public Shapes(Shapes NewShape)
		{
			MyFolder = NewShape.Folder;
			CopyCustomValues(NewShape);
		}
		
		public bool HasScriptId
		{
			get { return false; }
		}

		public bool HasVerticalText
		{
			get { return false; }
		}

		public bool HasWebPage
		{
			get { return false; }
		}

		public bool HasOuterBorder
		{
			get { return false; }
		}

		public int RotateDivision
		{
			get { return 0; }
		}
		
		public bool AllowInTimeline
		{
			get { return true; }
		}

		public bool AllowReload
		{
			get { return false; }
		}
		
		public bool AllowRename
		{
			get { return true; }
		}

		public bool AllowSave
		{
			get { return true; }
		}

		public bool AllowInMovie
		{
			get { return true; }
		}

		public bool AllowConvertToImage
		{
			get { return true; }
		}
		
		public bool ContainsImages
		{
			get { return false; }
		}

		public bool ContainsImage(string Image)
		{
			return false;
		}
		
		public bool AllowFlip
		{
			get { return true; }
		}

		public bool AllowSkew
		{
			get { return true; }
		}
		
		public bool AllowEdit
		{
			get { return true; }
		}

		public string Folder
		{
			get { return MyFolder; }
			set { MyFolder = value; }
		}
		
		public virtual HCSize DefaultSize
		{
			get { return new HCSize(100, 100); }
		}
		
		public virtual LibraryItemTypes Type
		{
			get { return LibraryItemTypes.Triangle; }
		}
		
		public virtual ILibraryItem Duplicate()
		{
			return new Shapes(this);
		}
		
		/// <summary>
		/// Returns the outline of sub-shape Index in drawing order; both converters read its Count
		/// directly, so a null result throws there.
		/// </summary>
		public virtual List<ShapeElement> GetElements(int Index, double Ratio)
		{
			return null;
		}
		
		protected internal virtual void LoadCustomValues(XmlNode N)
		{
		}

		protected internal virtual void CopyCustomValues(Shapes NewShape)
		{
		}
		
		/// <summary>
		/// ToXml appends this inside the opening tag, so it carries attribute text, while
		/// SaveCustomContent becomes the element body.
		/// </summary>
		protected internal virtual string SaveCustomValues()
		{
			return null;
		}
		
		protected internal virtual string SaveCustomContent()
		{
			return null;
		}

		public object Value
		{
			get
			{
				return null;
			}

			set
			{
			}
		}
		
		public void Dispose()
		{
		}
		
		public virtual HCImage GetEditorImage()
		{
			return null;
		}
		
		public LangText GetEditorName()
		{
			return new LangText("~" + this.GetType().Name);
		}
					
		/// <summary>
		/// The element is named after Type; it self-closes when SaveCustomContent is null or empty,
		/// otherwise it wraps that content in a matching closing tag.
		/// </summary>
		public string ToXml(String Name)
		{
			HCStringBuilder Xml = new HCStringBuilder();
			Xml.Append("\t\t<" + Type.ToString() + " name=\"" + Name.AttEncode() + "\"");
			if (!String.IsNullOrEmpty(MyFolder)) Xml.Append(" folder=\"" + MyFolder.AttEncode() + "\"");
			Xml.Append(SaveCustomValues());
			
			string Content = SaveCustomContent();
			
			if (String.IsNullOrEmpty(Content)) {
				Xml.Append(" />\r\n");
			}
			else {
				Xml.Append(" >\r\n");
				Xml.Append(Content);
				Xml.Append("\t\t</" + Type.ToString() + ">\r\n");
			}
			
			return Xml.ToString();
		}
		
		public virtual int Count
		{
			get { return 0; }
		}
		
		public virtual bool IsClosed(int Index)
		{
			return true;
		}
		
		public virtual bool IsEmpty(int Index)
		{
			return false;
		}
		
		public virtual HCColor BorderColor(int Index)
		{
			return HCColors.Black;
		}

		public virtual HCColor GradientColor(int Index)
		{
			return HCColors.Gray;
		}
		
		public virtual HCColor Color(int Index)
		{
			return HCColors.White;
		}
		
		public virtual Easing GradientCenterX(int Index)
		{
			return new Easing(0);
		}
		public virtual Easing GradientCenterY(int Index)
		{
			return new Easing(0);
		}

		public virtual BorderTypes BorderType(int Index)
		{
			return BorderTypes.Solid;
		}
		
		public virtual int BorderWidth(int Index)
		{
			return 1;
		}

		public virtual Degrees GradientAngle(int Index)
		{
			return new Degrees(0);
		}
		
		public virtual FillTypes FillType(int Index)
		{
			return FillTypes.Solid;
		}
		
		public virtual HCRectangle Bounds(int Index)
		{
			return new HCRectangle();
		}
		
		public virtual HCRectangle AllBounds
		{
			get { return new HCRectangle(); }
		}
		
		public string SortName
		{
			get { return null; }
		}

		/// <summary>
		/// True when any non-empty sub-shape uses a linear or radial gradient fill; with Count 0 it
		/// is false.
		/// </summary>
		public bool HasGradient
		{
			get
			{
				for (int I = 0; I < Count; ++I) {
					if (!IsEmpty(I)) {
						if (FillType(I) == FillTypes.Gradient || FillType(I) == FillTypes.RadialGradient) return true;
					}
				}
				return false;
			}
		}
		
		/// <summary>
		/// Largest width among non-empty sub-shapes whose border isn't None, or 0 if none qualify.
		/// Example: widths 2 Solid, 5 None and 3 Solid give 3.
		/// </summary>
		public int GetMaxBorderWidth()
		{
			int Result = 0, Width;
			
			for (int I = 0; I < Count; ++I) {
				if (!IsEmpty(I)) {
					if (BorderType(I) != BorderTypes.None) {
						Width = BorderWidth(I);
						if (Width > Result) Result = Width;
					}
				}
			}
			
			return Result;
		}
		
		public HCPath GetPath(int Index, HCRectangle Box)
		{
			return GetPath(Index, Box, (double)Box.Width / (double)Box.Height);
		}

		public HCPath GetPath(int Index, HCRectangle Box, double Ratio)
		{
			return null;
		}
		
		/// <summary>
		/// VML path commands: "m" moves, "l" draws a line, "at" and "wa" draw counter-clockwise and
		/// clockwise arcs, "x" closes a figure and "e" ends the path. Every coordinate passes
		/// through ScaleVML, so the numbers are integers in tenths of the 100-unit space.
		/// </summary>
		public string GetVML(int Index, int Offset, double Ratio)
		{
			List<ShapeElement> Elements = GetElements(Index, Ratio);
			
			ShapeLine Line;
			ShapeArc Arc;
			HCPoint OldPoint = new HCPoint(-1, -1);
			HCStringBuilder Result = new HCStringBuilder();
			
			double X, Y, W, H, X1, Y1, X2, Y2;
			double Start, Sweep;
			
			// Connected decides between "m" and "l" for a figure's first point; OldPoint (-1,-1)
			// means there is no current point, as at the start and after Close or Start.
			bool Connected = false;
			int EndX, EndY, CenterX, CenterY;
			
			HCRectangle ElementBounds = Bounds(Index);
			HCRectangle AllBounds = this.AllBounds;

			// EW and EH are the sub-shape's size as fractions of AllBounds, and OffsetX1 and
			// OffsetY1 place its corner on a 0 to 100 scale of AllBounds plus Offset. Example:
			// AllBounds Left 0 Width 200, ElementBounds Left 50 Width 100, Offset 0 give EW 0.5
			// and OffsetX1 25, so a point X 100 maps to 75.
			double EW = (double)(ElementBounds.Width) / AllBounds.Width;
			double EH = (double)(ElementBounds.Height) / AllBounds.Height;
			
			double OffsetX1 = (double)Offset + 100 * (((double)(ElementBounds.Left - AllBounds.Left)) / (double)AllBounds.Width);
			double OffsetY1 = (double)Offset + 100 * (((double)(ElementBounds.Top - AllBounds.Top)) / (double)AllBounds.Height);
			
			for (int I = 0; I < Elements.Count; ++I) {
				switch (Elements[I].Type) {
					case ShapeElementTypes.Line:							
						Line = (ShapeLine)Elements[I];
						
						X1 = OffsetX1 + Line.X1 * EW;
						X2 = OffsetX1 + Line.X2 * EW;
						Y1 = OffsetY1 + Line.Y1 * EH;
						Y2 = OffsetY1 + Line.Y2 * EH;					

						// The start point is written only when it differs from the previous end,
						// so chained segments don't repeat a vertex; after this block Connected is
						// true, so the end point always follows " l".
						if (ScaleVML(X1) != OldPoint.X || ScaleVML(Y1) != OldPoint.Y) {
							if (Connected) {
								Result.Append(" l");
							}
							else {
								Result.Append("m");
							}
							Result.Append(" " + ScaleVML(X1) + "," + ScaleVML(Y1));
							Connected = true;
						}
						if (Connected) {
							Result.Append(" l");
						}
						Result.Append(" " + ScaleVML(X2) + "," + ScaleVML(Y2));
						OldPoint = new HCPoint(ScaleVML(X2), ScaleVML(Y2));
						Connected = true;
						break;
					case ShapeElementTypes.Arc:
						Arc = (ShapeArc)Elements[I];
						// Degrees become radians for Math.Cos and Math.Sin, and y grows downward.
						// Example: StartAngle 90 gives the point (X+W/2, Y+H), the bottom middle
						// of the box.
						Start = Arc.StartAngle * Math.PI / 180;
						Sweep = Arc.SweepAngle * Math.PI / 180;						
						
						// A VML arc takes its bounding box as left, top, right, bottom, then the
						// start and end points on the ellipse; CenterX and CenterY hold the start
						// point.
						if (Sweep < 0) {
							Result.Append(" at ");
						}
						else {
							Result.Append(" wa ");
						}							
						X = OffsetX1 + Arc.Left * EW;
						Y = OffsetY1 + Arc.Top * EH;
						W = Arc.Width * EW;
						H = Arc.Height * EH;
						
						Result.Append(ScaleVML(X) + "," + ScaleVML(Y) + "," + ScaleVML(X + W) + "," + ScaleVML(Y + H));
						
						CenterX = ScaleVML(X + W * 0.5 + W * 0.5 * Math.Cos(Start));
						CenterY = ScaleVML(Y + H * 0.5 + H * 0.5 * Math.Sin(Start));
						EndX = ScaleVML(X + W * 0.5 + W * 0.5 * Math.Cos(Start + Sweep));
						EndY = ScaleVML(Y + H * 0.5 + H * 0.5 * Math.Sin(Start + Sweep));
						
						Result.Append("," + CenterX + "," + CenterY + "," + EndX + "," + EndY);

						OldPoint = new HCPoint(EndX, EndY);
						Connected = true;
						break;
					case ShapeElementTypes.Close:
						Result.Append(" x");							
						Connected = false;
						OldPoint = new HCPoint(-1, -1);
						break;
					case ShapeElementTypes.Start:
						Connected = false;
						OldPoint = new HCPoint(-1, -1);
						break;
				}
			}
			
			Result.Append(" e");
			
			return Result.ToString();
		}
		
		/// <summary>
		/// Rounds to an integer count of tenths, e.g. 12.34 gives 123 and 12.36 gives 124.
		/// </summary>
		private int ScaleVML(double Value)
		{
			return (int)Math.Round(Value * 10);
		}
		
		public double GetEditorImageRatio()
		{
			return 1;
		}
		
		public string GetSVG(int Index, int Offset, double Ratio)
		{
			List<ShapeElement> Elements = GetElements(Index, Ratio);
			
			ShapeLine Line;
			ShapeArc Arc;
			HCPointD OldPoint = new HCPointD(-1, -1);
			HCStringBuilder Result = new HCStringBuilder();
			
			double X, Y, W, H, X1, Y1, X2, Y2;
			double Start, Sweep;

			HCRectangle ElementBounds = Bounds(Index);
			HCRectangle AllBounds = this.AllBounds;

			double EW = (double)(ElementBounds.Width) / AllBounds.Width;
			double EH = (double)(ElementBounds.Height) / AllBounds.Height;
			
			double OffsetX1 = Offset + 100 * (((double)(ElementBounds.Left - AllBounds.Left)) / (double)AllBounds.Width);
			double OffsetY1 = Offset + 100 * (((double)(ElementBounds.Top - AllBounds.Top)) / (double)AllBounds.Height);
			
			for (int I = 0; I < Elements.Count; ++I) {
				switch (Elements[I].Type) {
					case ShapeElementTypes.Line:							
						Line = (ShapeLine)Elements[I];
						
						X1 = OffsetX1 + Line.X1 * EW;
						X2 = OffsetX1 + Line.X2 * EW;
						Y1 = OffsetY1 + Line.Y1 * EH;
						Y2 = OffsetY1 + Line.Y2 * EH;					

						if (X1.ToDoubleOrInt() != OldPoint.X.ToDoubleOrInt() || Y1.ToDoubleOrInt() != OldPoint.Y.ToDoubleOrInt()) {
							if (OldPoint.X == -1 && OldPoint.Y == -1) {
								Result.Append(" M" + X1.ToDoubleOrInt() + "," + Y1.ToDoubleOrInt());
							}
							else {
								Result.Append(" L" + X1.ToDoubleOrInt() + "," + Y1.ToDoubleOrInt());
							}
						}

						Result.Append(" L" + X2.ToDoubleOrInt() + "," + Y2.ToDoubleOrInt());
						OldPoint = new HCPointD(X2, Y2);
						break;
					case ShapeElementTypes.Arc:
						Arc = (ShapeArc)Elements[I];
						Start = Arc.StartAngle * Math.PI / 180;
						Sweep = Arc.SweepAngle * Math.PI / 180;						
						
						X = OffsetX1 + Arc.Left * EW;
						Y = OffsetY1 + Arc.Top * EH;
						W = Arc.Width * EW;
						H = Arc.Height * EH;
						
						X1 = X + W * 0.5 + W * 0.5 * Math.Cos(Start);
						Y1 = Y + H * 0.5 + H * 0.5 * Math.Sin(Start);
						X2 = X + W * 0.5 + W * 0.5 * Math.Cos(Start + Sweep);
						Y2 = Y + H * 0.5 + H * 0.5 * Math.Sin(Start + Sweep);

						if (X1.ToDoubleOrInt() != OldPoint.X.ToDoubleOrInt() || Y1.ToDoubleOrInt() != OldPoint.Y.ToDoubleOrInt()) {
							if (OldPoint.X == -1 && OldPoint.Y == -1) {
								Result.Append(" M" + X1.ToDoubleOrInt() + "," + Y1.ToDoubleOrInt());
							}
							else {
								Result.Append(" L" + X1.ToDoubleOrInt() + "," + Y1.ToDoubleOrInt());
							}
						}
						
						// SVG arc order: radii, x-axis rotation 0, large-arc flag, sweep flag, end
						// point. The large-arc flag is 1 for sweeps of 180 degrees or more in
						// either direction and the sweep flag is 1 for positive sweeps, so
						// SweepAngle -90 writes "0 0".
						Result.Append(" A" + (W * 0.5).ToDoubleOrInt() + "," + (H * 0.5).ToDoubleOrInt() + " 0");
						
						if (Arc.SweepAngle >= 180 || Arc.SweepAngle <= -180) {
							Result.Append(" 1");
						}
						else {
							Result.Append(" 0");
						}
								
						if (Sweep < 0) {
							Result.Append(" 0");
						}
						else {
							Result.Append(" 1");
						}
						
						Result.Append(" " + X2.ToDoubleOrInt() + "," + Y2.ToDoubleOrInt());

						OldPoint = new HCPointD(X2, Y2);
						break;
					case ShapeElementTypes.Close:
						Result.Append(" Z");							
						OldPoint = new HCPointD(-1, -1);
						break;
					case ShapeElementTypes.Start:
						OldPoint = new HCPointD(-1, -1);
						break;
				}
			}
			
			// After a Close or Start element OldPoint is (-1,-1), so a figure that has already
			// been closed doesn't get a second "Z".
			if (IsClosed(Index)) {
				if (OldPoint.X != -1 || OldPoint.Y != -1) {
					Result.Append(" Z");
				}
			}
			
			return Result.ToString();
		}
		
		public virtual void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
		{
		}
	}
}
