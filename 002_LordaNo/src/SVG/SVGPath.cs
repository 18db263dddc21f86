using System;
using System.Collections.Generic;
using System.Globalization;
using PeldeLia;
using PeldeLia.Xml;
using LordaNo.Animation;
using LordaNo.CustomValues;
using LordaNo.VectorDrawing;

namespace LordaNo.SVG
{
	/// <summary>
	/// A drawn SVG shape: a "path" with its "d" data, or a rect, circle, ellipse, polyline, polygon
	/// or line turned into the same path elements. It draws itself, or converts itself into one
	/// drawing layer whose curves are flattened into straight lines.
	/// </summary>
	internal class SVGPath : ISVGObject
	{
		private ISVGObject MyParent;
		private SVGStyle MyStyle;
		private SVGStyleSheet MyStyleSheet;
		private string MyId;
		private HCMatrix MyTransform;
		private List<ISVGElement> MyElements = new List<ISVGElement>();

		public SVGPath(XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS)
		{
			MyParent = NewParent;
			MyStyleSheet = SS;
			MyStyle = new SVGStyle(Node, this, SS);
			Load(Node);
			if (Node["d"] != null)
				ParseData(Node["d"].Value);
		}

		/// <summary>
		/// Builds the path of a basic shape; TagName is the lower-case element name.
		/// </summary>
		public SVGPath(string TagName, XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS)
		{
			MyParent = NewParent;
			MyStyleSheet = SS;
			MyStyle = new SVGStyle(Node, this, SS);
			Load(Node);
			switch (TagName)
			{
				case "rect":
					double X = Get(Node, "x"), Y = Get(Node, "y"), W = Get(Node, "width"), H = Get(Node, "height");
					double RX = Get(Node, "rx"), RY = Get(Node, "ry");
					// A missing radius takes the other one, and neither may pass half the side.
					if (Node["rx"] == null) RX = RY;
					if (Node["ry"] == null) RY = RX;
					RX = Math.Min(RX, W / 2);
					RY = Math.Min(RY, H / 2);
					if (RX > 0 && RY > 0)
					{
						MyElements.Add(new SVGMoveElement(X + RX, Y));
						MyElements.Add(new SVGHLineElement(X + W - RX));
						MyElements.Add(new SVGArcElement(X + W, Y + RY, RX, RY, 0, false, true));
						MyElements.Add(new SVGVLineElement(Y + H - RY));
						MyElements.Add(new SVGArcElement(X + W - RX, Y + H, RX, RY, 0, false, true));
						MyElements.Add(new SVGHLineElement(X + RX));
						MyElements.Add(new SVGArcElement(X, Y + H - RY, RX, RY, 0, false, true));
						MyElements.Add(new SVGVLineElement(Y + RY));
						MyElements.Add(new SVGArcElement(X + RX, Y, RX, RY, 0, false, true));
					}
					else
					{
						MyElements.Add(new SVGMoveElement(X, Y));
						MyElements.Add(new SVGHLineElement(X + W));
						MyElements.Add(new SVGVLineElement(Y + H));
						MyElements.Add(new SVGHLineElement(X));
					}
					MyElements.Add(new SVGCloseElement());
					break;
				case "circle":
				case "ellipse":
					double CX = Get(Node, "cx"), CY = Get(Node, "cy");
					double ERX = TagName == "circle" ? Get(Node, "r") : Get(Node, "rx");
					double ERY = TagName == "circle" ? ERX : Get(Node, "ry");
					// Two half arcs make the whole ellipse.
					MyElements.Add(new SVGMoveElement(CX + ERX, CY));
					MyElements.Add(new SVGArcElement(CX - ERX, CY, ERX, ERY, 0, false, true));
					MyElements.Add(new SVGArcElement(CX + ERX, CY, ERX, ERY, 0, false, true));
					MyElements.Add(new SVGCloseElement());
					break;
				case "line":
					MyElements.Add(new SVGMoveElement(Get(Node, "x1"), Get(Node, "y1")));
					MyElements.Add(new SVGLineElement(Get(Node, "x2"), Get(Node, "y2")));
					break;
				case "polyline":
				case "polygon":
					if (Node["points"] != null)
					{
						List<string> Numbers = Split(Node["points"].Value);
						for (int a = 0; a + 1 < Numbers.Count; a += 2)
						{
							double PX = Tools.ToDouble(Numbers[a]), PY = Tools.ToDouble(Numbers[a + 1]);
							if (a == 0)
								MyElements.Add(new SVGMoveElement(PX, PY));
							else
								MyElements.Add(new SVGLineElement(PX, PY));
						}
						if (TagName == "polygon" && MyElements.Count > 0)
							MyElements.Add(new SVGCloseElement());
					}
					break;
			}
		}

		private void Load(XmlNode Node)
		{
			if (Node["id"] != null)
				MyId = Node["id"].Value;
			if (Node["transform"] != null)
				MyTransform = SVGStyleSheet.LoadTransform(Node["transform"].Value);
		}

		private static double Get(XmlNode Node, string Name)
		{
			if (Node[Name] != null)
				return Tools.ToDouble(Node[Name].Value);
			return 0;
		}

		/// <summary>
		/// Splits path data into its numbers, written in plain decimal form. Numbers may run on
		/// without separators, as in "10-5" or "0.5.5".
		/// </summary>
		private static List<string> Split(string Data)
		{
			List<string> Numbers = new List<string>();
			int a = 0;
			while (a < Data.Length)
			{
				char C = Data[a];
				if (char.IsDigit(C) || C == '.' || C == '-' || C == '+')
				{
					int Start = a;
					bool Dot = C == '.';
					a++;
					while (a < Data.Length)
					{
						C = Data[a];
						if (char.IsDigit(C)) { a++; }
						else if (C == '.' && !Dot) { Dot = true; a++; }
						else if ((C == 'e' || C == 'E') && a + 1 < Data.Length && (char.IsDigit(Data[a + 1]) || Data[a + 1] == '-' || Data[a + 1] == '+'))
						{
							a += 2;
							while (a < Data.Length && char.IsDigit(Data[a])) a++;
							break;
						}
						else break;
					}
					double Value;
					if (double.TryParse(Data.Substring(Start, a - Start), NumberStyles.Float, CultureInfo.InvariantCulture, out Value))
						Numbers.Add(Value.ToString("0.##########", CultureInfo.InvariantCulture));
				}
				else
				{
					a++;
				}
			}
			return Numbers;
		}

		/// <summary>
		/// Reads the "d" attribute into path elements. A command's numbers are split into one
		/// element per group, e.g. "H 10 20" gives two horizontal lines.
		/// </summary>
		private void ParseData(string Data)
		{
			int a = 0;
			while (a < Data.Length)
			{
				char Command = Data[a];
				if (!char.IsLetter(Command) || Command == 'e' || Command == 'E')
				{
					a++;
					continue;
				}
				int End = a + 1;
				while (End < Data.Length && !(char.IsLetter(Data[End]) && Data[End] != 'e' && Data[End] != 'E'))
					End++;
				List<string> Numbers = Split(Data.Substring(a + 1, End - a - 1));
				a = End;
				string Letter = Command.ToString();
				switch (char.ToUpperInvariant(Command))
				{
					case 'M':
						MyElements.Add(new SVGMoveElement(Values(Letter, Numbers, 0, Numbers.Count)));
						break;
					case 'L':
						MyElements.Add(new SVGLineElement(Values(Letter, Numbers, 0, Numbers.Count)));
						break;
					case 'H':
						for (int b = 0; b < Numbers.Count; b++)
							MyElements.Add(new SVGHLineElement(Values(Letter, Numbers, b, 1)));
						break;
					case 'V':
						for (int b = 0; b < Numbers.Count; b++)
							MyElements.Add(new SVGVLineElement(Values(Letter, Numbers, b, 1)));
						break;
					case 'C':
						for (int b = 0; b + 5 < Numbers.Count; b += 6)
							MyElements.Add(new SVGCurveElement(Values(Letter, Numbers, b, 6)));
						break;
					case 'S':
						for (int b = 0; b + 3 < Numbers.Count; b += 4)
							MyElements.Add(new SVGCurveElement(Values(Letter, Numbers, b, 4), true));
						break;
					case 'Q':
						for (int b = 0; b + 3 < Numbers.Count; b += 4)
							MyElements.Add(new SVGQCurveElement(Values(Letter, Numbers, b, 4)));
						break;
					case 'T':
						for (int b = 0; b + 1 < Numbers.Count; b += 2)
							MyElements.Add(new SVGQCurveElement(Values(Letter, Numbers, b, 2), true));
						break;
					case 'A':
						MyElements.Add(new SVGArcElement(Values(Letter, Numbers, 0, Numbers.Count)));
						break;
					case 'Z':
						MyElements.Add(new SVGCloseElement(Values(Letter, Numbers, 0, 0)));
						break;
				}
			}
		}

		private static List<string> Values(string Letter, List<string> Numbers, int Start, int Count)
		{
			List<string> Result = new List<string>();
			Result.Add(Letter);
			Result.AddRange(Numbers.GetRange(Start, Count));
			return Result;
		}

		public string Id
		{
			get { return MyId; }
		}

		public SVGStyle Style
		{
			get { return MyStyle; }
		}

		public ISVGObject Parent
		{
			get { return MyParent; }
		}

		public SVGObjectTypes Type
		{
			get { return SVGObjectTypes.Path; }
		}

		/// <summary>
		/// Walks the elements into figures of absolute points: curves and arcs become Segments
		/// straight pieces each. The bool of each figure tells whether it was closed.
		/// </summary>
		private List<KeyValuePair<List<HCPointD>, bool>> GetFigures(int Segments)
		{
			List<KeyValuePair<List<HCPointD>, bool>> Figures = new List<KeyValuePair<List<HCPointD>, bool>>();
			List<HCPointD> Points = null;
			HCPointD Current = new HCPointD(0, 0);
			HCPointD Start = Current;
			// The last control point, reflected by the shorthand curves.
			HCPointD Control = Current;
			SVGElementTypes LastType = SVGElementTypes.Move;
			for (int e = 0; e < MyElements.Count; e++)
			{
				ISVGElement Element = MyElements[e];
				double OX = Element.Relative ? Current.X : 0, OY = Element.Relative ? Current.Y : 0;
				if (Points == null && Element.Type != SVGElementTypes.Move)
				{
					Points = new List<HCPointD>();
					Points.Add(Current);
					Figures.Add(new KeyValuePair<List<HCPointD>, bool>(Points, false));
				}
				switch (Element.Type)
				{
					case SVGElementTypes.Move:
						SVGMoveElement Move = (SVGMoveElement)Element;
						for (int p = 0; p < Move.Count; p++)
						{
							HCPointD P = new HCPointD(OX + Move[p].X, OY + Move[p].Y);
							// The first point starts a figure, the others draw lines to.
							if (p == 0)
							{
								Points = new List<HCPointD>();
								Figures.Add(new KeyValuePair<List<HCPointD>, bool>(Points, false));
								Start = P;
							}
							Points.Add(P);
							Current = P;
							OX = Element.Relative ? Current.X : 0;
							OY = Element.Relative ? Current.Y : 0;
						}
						break;
					case SVGElementTypes.Line:
						SVGLineElement Line = (SVGLineElement)Element;
						for (int p = 0; p < Line.Count; p++)
						{
							Current = new HCPointD(OX + Line[p].X, OY + Line[p].Y);
							Points.Add(Current);
							OX = Element.Relative ? Current.X : 0;
							OY = Element.Relative ? Current.Y : 0;
						}
						break;
					case SVGElementTypes.HLine:
						Current = new HCPointD(OX + ((SVGHLineElement)Element).X, Current.Y);
						Points.Add(Current);
						break;
					case SVGElementTypes.VLine:
						Current = new HCPointD(Current.X, OY + ((SVGVLineElement)Element).Y);
						Points.Add(Current);
						break;
					case SVGElementTypes.Curve:
						SVGCurveElement Curve = (SVGCurveElement)Element;
						HCPointD C1, C2, CEnd;
						if (Curve.IsShorthand)
						{
							if (Curve.Count < 2) break;
							C1 = (LastType == SVGElementTypes.Curve) ? new HCPointD(2 * Current.X - Control.X, 2 * Current.Y - Control.Y) : Current;
							C2 = new HCPointD(OX + Curve[0].X, OY + Curve[0].Y);
							CEnd = new HCPointD(OX + Curve[1].X, OY + Curve[1].Y);
						}
						else
						{
							if (Curve.Count < 3) break;
							C1 = new HCPointD(OX + Curve[0].X, OY + Curve[0].Y);
							C2 = new HCPointD(OX + Curve[1].X, OY + Curve[1].Y);
							CEnd = new HCPointD(OX + Curve[2].X, OY + Curve[2].Y);
						}
						for (int s = 1; s <= Segments; s++)
						{
							double t = (double)s / Segments, u = 1 - t;
							Points.Add(new HCPointD(u * u * u * Current.X + 3 * u * u * t * C1.X + 3 * u * t * t * C2.X + t * t * t * CEnd.X,
								u * u * u * Current.Y + 3 * u * u * t * C1.Y + 3 * u * t * t * C2.Y + t * t * t * CEnd.Y));
						}
						Control = C2;
						Current = CEnd;
						break;
					case SVGElementTypes.QCurve:
						SVGQCurveElement QCurve = (SVGQCurveElement)Element;
						HCPointD Q1, QEnd;
						if (QCurve.IsShorthand)
						{
							if (QCurve.Count < 1) break;
							Q1 = (LastType == SVGElementTypes.QCurve) ? new HCPointD(2 * Current.X - Control.X, 2 * Current.Y - Control.Y) : Current;
							QEnd = new HCPointD(OX + QCurve[0].X, OY + QCurve[0].Y);
						}
						else
						{
							if (QCurve.Count < 2) break;
							Q1 = new HCPointD(OX + QCurve[0].X, OY + QCurve[0].Y);
							QEnd = new HCPointD(OX + QCurve[1].X, OY + QCurve[1].Y);
						}
						for (int s = 1; s <= Segments; s++)
						{
							double t = (double)s / Segments, u = 1 - t;
							Points.Add(new HCPointD(u * u * Current.X + 2 * u * t * Q1.X + t * t * QEnd.X, u * u * Current.Y + 2 * u * t * Q1.Y + t * t * QEnd.Y));
						}
						Control = Q1;
						Current = QEnd;
						break;
					case SVGElementTypes.Arc:
						SVGArcElement Arc = (SVGArcElement)Element;
						for (int p = 0; p < Arc.Count; p++)
						{
							HCPointD AEnd = new HCPointD(OX + Arc[p].X, OY + Arc[p].Y);
							AddArc(Points, Current, AEnd, Arc[p], Segments);
							Current = AEnd;
							OX = Element.Relative ? Current.X : 0;
							OY = Element.Relative ? Current.Y : 0;
						}
						break;
					case SVGElementTypes.Close:
						Figures[Figures.Count - 1] = new KeyValuePair<List<HCPointD>, bool>(Points, true);
						Current = Start;
						// A command after the close starts a new figure at the start point.
						Points = null;
						break;
				}
				LastType = Element.Type;
			}
			return Figures;
		}

		/// <summary>
		/// Adds an elliptical arc from From to To as straight pieces, by the SVG rules for finding
		/// the centre from the radii and the two flags.
		/// </summary>
		private static void AddArc(List<HCPointD> Points, HCPointD From, HCPointD To, ArcPart Part, int Segments)
		{
			double RX = Math.Abs(Part.RX), RY = Math.Abs(Part.RY);
			if (RX == 0 || RY == 0 || (From.X == To.X && From.Y == To.Y))
			{
				Points.Add(To);
				return;
			}
			double Phi = Part.Rotation * Math.PI / 180, CosPhi = Math.Cos(Phi), SinPhi = Math.Sin(Phi);
			double DX = (From.X - To.X) / 2, DY = (From.Y - To.Y) / 2;
			double X1 = CosPhi * DX + SinPhi * DY, Y1 = -SinPhi * DX + CosPhi * DY;
			// Radii too small to reach are scaled up until they just do.
			double Lambda = (X1 * X1) / (RX * RX) + (Y1 * Y1) / (RY * RY);
			if (Lambda > 1)
			{
				RX *= Math.Sqrt(Lambda);
				RY *= Math.Sqrt(Lambda);
			}
			double Num = RX * RX * RY * RY - RX * RX * Y1 * Y1 - RY * RY * X1 * X1;
			double Den = RX * RX * Y1 * Y1 + RY * RY * X1 * X1;
			double Co = Math.Sqrt(Math.Max(0, Num / Den));
			if (Part.LargeArc == Part.Sweep) Co = -Co;
			double CX1 = Co * RX * Y1 / RY, CY1 = -Co * RY * X1 / RX;
			double CX = CosPhi * CX1 - SinPhi * CY1 + (From.X + To.X) / 2;
			double CY = SinPhi * CX1 + CosPhi * CY1 + (From.Y + To.Y) / 2;
			double Theta = Math.Atan2((Y1 - CY1) / RY, (X1 - CX1) / RX);
			double Sweep = Math.Atan2((-Y1 - CY1) / RY, (-X1 - CX1) / RX) - Theta;
			if (Part.Sweep && Sweep < 0) Sweep += 2 * Math.PI;
			else if (!Part.Sweep && Sweep > 0) Sweep -= 2 * Math.PI;
			int Count = Math.Max(2, (int)Math.Ceiling(Segments * Math.Abs(Sweep) / (Math.PI / 2)));
			for (int s = 1; s < Count; s++)
			{
				double A = Theta + Sweep * s / Count;
				Points.Add(new HCPointD(CX + RX * Math.Cos(A) * CosPhi - RY * Math.Sin(A) * SinPhi, CY + RX * Math.Cos(A) * SinPhi + RY * Math.Sin(A) * CosPhi));
			}
			Points.Add(To);
		}

		private static HCColor WithOpacity(HCColor Color, double Opacity)
		{
			return new HCColor((int)Math.Round(Color.A * Math.Max(0, Math.Min(1, Opacity))), Color);
		}

		/// <summary>
		/// The gradient named by the fill, with its links resolved, or null.
		/// </summary>
		private ISVGObject GetGradient()
		{
			if (string.IsNullOrEmpty(MyStyle.FillId))
				return null;
			ISVGObject Gradient = MyStyleSheet.GetObject(MyStyle.FillId);
			if (Gradient is SVGLinearGradient)
				((SVGLinearGradient)Gradient).UpdateLink(MyStyleSheet);
			else if (Gradient is SVGRadialGradient)
				((SVGRadialGradient)Gradient).UpdateLink(MyStyleSheet);
			else
				Gradient = null;
			return Gradient;
		}

		private bool HasFill
		{
			get { return GetGradient() != null || MyStyle.Fill.A > 0; }
		}

		private bool HasStroke
		{
			get { return MyStyle.Stroke.A > 0 && MyStyle.StrokeWidth > 0; }
		}

		public void Render(HCGraphics Canvas)
		{
			List<KeyValuePair<List<HCPointD>, bool>> Figures = GetFigures(12);
			HCPath Path = new HCPath();
			for (int f = 0; f < Figures.Count; f++)
			{
				List<HCPointD> Points = Figures[f].Key;
				Path.StartFigure();
				for (int p = 1; p < Points.Count; p++)
					Path.AddLine(Points[p - 1].X, Points[p - 1].Y, Points[p].X, Points[p].Y);
				if (Figures[f].Value)
					Path.CloseFigure();
			}
			Canvas.SaveState();
			if (MyTransform != null)
				Canvas.MultiplyTransform(MyTransform);
			if (HasFill)
			{
				ISVGObject Gradient = GetGradient();
				HCBrush Brush;
				if (Gradient is SVGLinearGradient)
				{
					SVGLinearGradient Linear = (SVGLinearGradient)Gradient;
					HCRectangleD B = Path.GetBounds();
					Brush = new HCBrush(new HCRectangle((int)B.Left, (int)B.Top, (int)B.Width + 1, (int)B.Height + 1), WithOpacity(Linear.StartColor, Linear.StartOpacity * MyStyle.Opacity), WithOpacity(Linear.EndColor, Linear.EndOpacity * MyStyle.Opacity), (float)Linear.Angle);
				}
				else if (Gradient is SVGRadialGradient)
				{
					SVGRadialGradient Radial = (SVGRadialGradient)Gradient;
					Brush = new HCBrush(Path.GetBounds(), WithOpacity(Radial.StartColor, Radial.StartOpacity * MyStyle.Opacity), WithOpacity(Radial.EndColor, Radial.EndOpacity * MyStyle.Opacity));
				}
				else
				{
					Brush = new HCBrush(WithOpacity(MyStyle.Fill, MyStyle.FillOpacity * MyStyle.Opacity));
				}
				Canvas.FillPath(Brush, Path);
				Brush.Dispose();
			}
			if (HasStroke)
			{
				HCPen Pen = new HCPen(WithOpacity(MyStyle.Stroke, MyStyle.StrokeOpacity * MyStyle.Opacity), (float)MyStyle.StrokeWidth);
				Canvas.DrawPath(Pen, Path);
				Pen.Dispose();
			}
			Canvas.RestoreState();
		}

		/// <summary>
		/// Adds one drawing layer holding every figure of the path, placed through the transform of
		/// the groups it is in. Filled paths give a closed layer of shapes, others an open layer of
		/// lines. Higher Quality keeps more points on curves.
		/// </summary>
		public void Convert(DrawingData Data, ConvertState State, int Quality)
		{
			bool Fill = HasFill;
			if (!Fill && !HasStroke)
				return;
			HCMatrix Transform = State.Transform;
			if (MyTransform != null)
			{
				Transform = State.Transform.Duplicate();
				Transform.Multiply(MyTransform);
			}

			DrawingLayer Layer = new DrawingLayer();
			Layer.Name = Data.FindName(Fill);
			Layer.IsClosed = Fill;
			if (Fill)
			{
				ISVGObject Gradient = GetGradient();
				if (Gradient is SVGLinearGradient)
				{
					SVGLinearGradient Linear = (SVGLinearGradient)Gradient;
					Layer.FillType = FillTypes.Gradient;
					Layer.Color = WithOpacity(Linear.StartColor, Linear.StartOpacity * MyStyle.Opacity);
					Layer.GradientColor = WithOpacity(Linear.EndColor, Linear.EndOpacity * MyStyle.Opacity);
					// A layer's gradient angle 0 runs down the shape, an SVG angle 0 runs right.
					Layer.GradientAngle = new Degrees(Linear.Angle - 90);
				}
				else if (Gradient is SVGRadialGradient)
				{
					SVGRadialGradient Radial = (SVGRadialGradient)Gradient;
					Layer.FillType = FillTypes.RadialGradient;
					Layer.Color = WithOpacity(Radial.StartColor, Radial.StartOpacity * MyStyle.Opacity);
					Layer.GradientColor = WithOpacity(Radial.EndColor, Radial.EndOpacity * MyStyle.Opacity);
					if (Radial.CXPercent)
						Layer.GradientCenterX = new Easing(Radial.CX - 50);
					if (Radial.CYPercent)
						Layer.GradientCenterY = new Easing(Radial.CY - 50);
				}
				else
				{
					Layer.FillType = FillTypes.Solid;
					Layer.Color = WithOpacity(MyStyle.Fill, MyStyle.FillOpacity * MyStyle.Opacity);
				}
			}
			if (HasStroke)
			{
				// The width grows with the scale of the transform.
				double Scale = Math.Sqrt(Math.Abs(Transform[0, 0] * Transform[1, 1] - Transform[0, 1] * Transform[1, 0]));
				Layer.BorderColor = WithOpacity(MyStyle.Stroke, MyStyle.StrokeOpacity * MyStyle.Opacity);
				Layer.BorderWidth = Math.Max(1, (int)Math.Round(MyStyle.StrokeWidth * Scale));
				if (MyStyle.DashLength <= 0)
					Layer.BorderType = BorderTypes.Solid;
				else if (MyStyle.DashLength <= MyStyle.StrokeWidth)
					Layer.BorderType = BorderTypes.Dotted;
				else
					Layer.BorderType = BorderTypes.Dashed;
			}
			else
			{
				Layer.BorderType = BorderTypes.None;
			}

			List<KeyValuePair<List<HCPointD>, bool>> Figures = GetFigures(2 + Quality / 10);
			for (int f = 0; f < Figures.Count; f++)
			{
				List<HCPointD> Figure = Figures[f].Key;
				// A closed figure, or any filled one, gets its closing line back to the start.
				if ((Fill || Figures[f].Value) && (Figure[0].X != Figure[Figure.Count - 1].X || Figure[0].Y != Figure[Figure.Count - 1].Y))
					Figure.Add(Figure[0]);
				HCPointD[] Points = Figure.ToArray();
				if (Points.Length < 2)
					continue;
				Transform.TransformPoints(Points);
				IDrawingShape Shape = Fill ? (IDrawingShape)new DrawingShape() : new DrawingLines();
				for (int p = 1; p < Points.Length; p++)
					Shape.Add(new DrawingLine(Points[p - 1], Points[p], 0));
				Shape.LightClean(Quality);
				if (Shape.Count > 0)
					Layer.Add(Shape);
			}
			if (Layer.Count > 0)
			{
				Layer.Refresh();
				Data.Add(Layer);
			}
		}
	}
}
