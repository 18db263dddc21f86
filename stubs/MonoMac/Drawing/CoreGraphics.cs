// Stand-in for MonoMac.CoreGraphics: CGContext draws on a System.Drawing.Graphics whose Transform is the CTM
// (user space to device pixels; a bitmap context starts with a bottom-left origin, as Quartz does), CGPath on
// GraphicsPath, CGGradient on gradient brushes, CGAffineTransform on Matrix.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using MonoMac.AppKit;

namespace MonoMac.CoreGraphics
{
	public struct CGAffineTransform
	{
		public float xx, yx, xy, yy, x0, y0;

		public CGAffineTransform(float xx, float yx, float xy, float yy, float x0, float y0)
		{
			this.xx = xx; this.yx = yx; this.xy = xy; this.yy = yy; this.x0 = x0; this.y0 = y0;
		}

		public static CGAffineTransform MakeIdentity() { return new CGAffineTransform(1, 0, 0, 1, 0, 0); }

		public static CGAffineTransform MakeScale(float sx, float sy) { return new CGAffineTransform(sx, 0, 0, sy, 0, 0); }

		internal Matrix ToMatrix() { return new Matrix(xx, yx, xy, yy, x0, y0); }
	}

	public enum CGTextDrawingMode { Fill, Stroke, FillStroke, Invisible, FillClip, StrokeClip, FillStrokeClip, Clip }

	public enum CGTextEncoding { FontSpecific, MacRoman }

	[Flags]
	public enum CGGradientDrawingOptions { None = 0, DrawsBeforeStartLocation = 1, DrawsAfterEndLocation = 2 }

	public class CGColorSpace : IDisposable
	{
		public static CGColorSpace CreateDeviceRGB() { return new CGColorSpace(); }

		public void Dispose() { }
	}

	public class CGColor : IDisposable
	{
		internal Color Color;

		public CGColor(float red, float green, float blue, float alpha) { Color = FromComponents(red, green, blue, alpha); }

		public CGColor(float red, float green, float blue) : this(red, green, blue, 1) { }

		internal static Color FromComponents(float r, float g, float b, float a)
		{
			Func<float, int> C = v => (int)Math.Round(Math.Max(0, Math.Min(1, v)) * 255);
			return Color.FromArgb(C(a), C(r), C(g), C(b));
		}

		public void Dispose() { }
	}

	public class CGGradient : IDisposable
	{
		// Stops sorted by location.
		internal float[] Locations;
		internal Color[] Colors;

		public CGGradient(CGColorSpace colorspace, CGColor[] colors, float[] locations)
		{
			var Order = new int[colors.Length];
			for (int i = 0; i < Order.Length; i++)
				Order[i] = i;
			Locations = new float[colors.Length];
			for (int i = 0; i < Order.Length; i++)
				Locations[i] = locations != null ? locations[i] : (colors.Length > 1 ? i / (float)(colors.Length - 1) : 0);
			Array.Sort((float[])Locations.Clone(), Order);
			Array.Sort(Locations);
			Colors = Array.ConvertAll(Order, i => colors[i].Color);
		}

		// The colour at a location: stops are blended linearly, the first and last stop extend to the ends.
		internal Color ColorAt(float t)
		{
			if (t <= Locations[0])
				return Colors[0];
			for (int i = 1; i < Locations.Length; i++)
			{
				if (t <= Locations[i])
				{
					float f = (t - Locations[i - 1]) / Math.Max(1e-6f, Locations[i] - Locations[i - 1]);
					Func<int, int, int> L = (a, b) => (int)Math.Round(a + (b - a) * f);
					Color A = Colors[i - 1], B = Colors[i];
					return Color.FromArgb(L(A.A, B.A), L(A.R, B.R), L(A.G, B.G), L(A.B, B.B));
				}
			}
			return Colors[Colors.Length - 1];
		}

		// A blend over the location range [t0, t1] mapped onto 0..1.
		internal ColorBlend Blend(float t0, float t1)
		{
			var Pos = new List<float> { 0 };
			var Col = new List<Color> { ColorAt(t0) };
			foreach (float L in Locations)
				if (L > t0 && L < t1)
				{
					Pos.Add((L - t0) / (t1 - t0));
					Col.Add(ColorAt(L));
				}
			Pos.Add(1);
			Col.Add(ColorAt(t1));
			return new ColorBlend { Positions = Pos.ToArray(), Colors = Col.ToArray() };
		}

		public void Dispose() { }
	}

	/// <summary>
	/// A path in its own space. Points and shapes go through Transform (the CTM when the path is a context's
	/// current path, in device space).
	/// </summary>
	public class CGPath : IDisposable
	{
		internal GraphicsPath Path = new GraphicsPath(FillMode.Winding);
		internal Matrix Transform;
		PointF Current;
		bool HasCurrent;

		PointF Map(float x, float y)
		{
			var P = new[] { new PointF(x, y) };
			if (Transform != null)
				Transform.TransformPoints(P);
			return P[0];
		}

		void AddShape(GraphicsPath Shape, bool Connect)
		{
			if (Transform != null)
				Shape.Transform(Transform);
			Path.AddPath(Shape, Connect);
			if (Shape.PointCount > 0)
				Current = Shape.GetLastPoint();
			HasCurrent = Shape.PointCount > 0;
		}

		public void MoveToPoint(float x, float y)
		{
			Path.StartFigure();
			Current = Map(x, y);
			HasCurrent = true;
		}

		public void AddLineToPoint(float x, float y)
		{
			var P = Map(x, y);
			if (HasCurrent)
				Path.AddLine(Current, P);
			Current = P;
			HasCurrent = true;
		}

		public void CloseSubpath()
		{
			Path.CloseFigure();
		}

		public void AddRect(RectangleF rect)
		{
			var Shape = new GraphicsPath();
			Shape.AddPolygon(new[] { rect.Location, new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Bottom), new PointF(rect.Left, rect.Bottom) });
			AddShape(Shape, false);
		}

		public void AddElipseInRect(RectangleF rect)
		{
			var Shape = new GraphicsPath();
			Shape.AddEllipse(Math.Min(rect.Left, rect.Right), Math.Min(rect.Top, rect.Bottom), Math.Abs(rect.Width), Math.Abs(rect.Height));
			AddShape(Shape, false);
		}

		// Angles in radians, measured from +x towards +y; a line joins the current point to the arc's start.
		public void AddArc(float x, float y, float radius, float startAngle, float endAngle, bool clockwise)
		{
			double Sweep = endAngle - startAngle, Full = 2 * Math.PI;
			if (!clockwise)
			{
				while (Sweep < 0) Sweep += Full;
				Sweep = Math.Min(Sweep, Full);
			}
			else
			{
				while (Sweep > 0) Sweep -= Full;
				Sweep = Math.Max(Sweep, -Full);
			}
			if (radius <= 0)
				return;
			var Shape = new GraphicsPath();
			Shape.AddArc(x - radius, y - radius, 2 * radius, 2 * radius, (float)(startAngle * 180 / Math.PI), (float)(Sweep * 180 / Math.PI));
			bool Connect = HasCurrent;
			if (!Connect)
				Path.StartFigure();
			AddShape(Shape, Connect);
		}

		public RectangleF BoundingBox
		{
			get { return Path.PointCount == 0 ? RectangleF.Empty : Path.GetBounds(); }
		}

		public void Dispose() { }
	}

	/// <summary>
	/// A Quartz context on a System.Drawing.Graphics. The Graphics' Transform always holds the CTM; clipping and
	/// fills of the current path are done in device space.
	/// </summary>
	public class CGContext : IDisposable
	{
		static int LastHandle;
		Graphics MyGraphics;
		readonly bool OwnsGraphics;
		readonly NSBitmapImageRep Target;
		readonly IntPtr MyHandle = new IntPtr(++LastHandle);
		CGPath Current = new CGPath();
		State S = new State { Fill = Color.Black, Stroke = Color.Black, LineWidth = 1, Antialias = true, SmoothFonts = true };
		readonly Stack<State> Saved = new Stack<State>();
		bool AllowsAntialias = true, AllowsSmoothing = true;

		class State
		{
			public Color Fill, Stroke;
			public float LineWidth;
			public float[] Dash;
			public Font Font;
			public CGTextDrawingMode TextMode;
			public bool Antialias, SmoothFonts;
			public GraphicsState Graphics;

			public State Copy() { return (State)MemberwiseClone(); }
		}

		/// <summary>
		/// A context on a Graphics whose Transform is already the CTM; the Graphics stays the caller's.
		/// </summary>
		internal CGContext(Graphics g, NSBitmapImageRep target, bool ownsGraphics)
		{
			MyGraphics = g;
			Target = target;
			OwnsGraphics = ownsGraphics;
			ApplyQuality();
		}

		// A bitmap's pixels are brought up to date with any writes made through its data pointer first.
		Graphics G
		{
			get
			{
				if (Target != null)
					Target.Changing();
				return MyGraphics;
			}
		}

		public IntPtr Handle { get { return MyHandle; } }

		public CGAffineTransform TextMatrix { get; set; } = CGAffineTransform.MakeIdentity();

		void ApplyQuality()
		{
			bool Smooth = S.Antialias && AllowsAntialias;
			MyGraphics.SmoothingMode = Smooth ? SmoothingMode.AntiAlias : SmoothingMode.None;
			MyGraphics.TextRenderingHint = Smooth && S.SmoothFonts && AllowsSmoothing ? TextRenderingHint.AntiAlias : TextRenderingHint.SingleBitPerPixelGridFit;
		}

		public void SetShouldAntialias(bool shouldAntialias) { S.Antialias = shouldAntialias; ApplyQuality(); }

		public void SetAllowsAntialiasing(bool allowsAntialiasing) { AllowsAntialias = allowsAntialiasing; ApplyQuality(); }

		public void SetShouldSmoothFonts(bool shouldSmoothFonts) { S.SmoothFonts = shouldSmoothFonts; ApplyQuality(); }

		public void SetAllowsFontSmoothing(bool allowsFontSmoothing) { AllowsSmoothing = allowsFontSmoothing; ApplyQuality(); }

		public void SaveState()
		{
			var Copy = S.Copy();
			Copy.Graphics = G.Save();
			Saved.Push(Copy);
		}

		public void RestoreState()
		{
			if (Saved.Count == 0)
				return;
			S = Saved.Pop();
			G.Restore(S.Graphics);
			ApplyQuality();
		}

		#region CTM

		public void ConcatCTM(CGAffineTransform transform) { G.MultiplyTransform(transform.ToMatrix(), MatrixOrder.Prepend); }

		public void ScaleCTM(float sx, float sy) { G.ScaleTransform(sx, sy, MatrixOrder.Prepend); }

		public void TranslateCTM(float tx, float ty) { G.TranslateTransform(tx, ty, MatrixOrder.Prepend); }

		public void RotateCTM(float angle) { G.RotateTransform((float)(angle * 180 / Math.PI), MatrixOrder.Prepend); }

		#endregion

		#region Current path

		CGPath Path
		{
			get
			{
				Current.Transform = G.Transform;
				return Current;
			}
		}

		public void MoveTo(float x, float y) { Path.MoveToPoint(x, y); }

		public void AddLineToPoint(float x, float y) { Path.AddLineToPoint(x, y); }

		public void AddRect(RectangleF rect) { Path.AddRect(rect); }

		public void AddEllipseInRect(RectangleF rect) { Path.AddElipseInRect(rect); }

		public void AddArc(float x, float y, float radius, float startAngle, float endAngle, bool clockwise)
		{
			Path.AddArc(x, y, radius, startAngle, endAngle, clockwise);
		}

		// An empty path adds nothing, as in Quartz (libgdiplus would fault on it).
		public void AddPath(CGPath path)
		{
			if (path.Path.PointCount == 0)
				return;
			var Shape = (GraphicsPath)path.Path.Clone();
			Shape.Transform(G.Transform);
			Current.Path.AddPath(Shape, false);
		}

		// The current path back in user space, or null when the CTM can't be inverted.
		GraphicsPath UserPath()
		{
			var M = G.Transform;
			if (!M.IsInvertible)
				return null;
			M.Invert();
			var P = (GraphicsPath)Current.Path.Clone();
			P.Transform(M);
			return P;
		}

		public RectangleF GetPathBoundingBox()
		{
			var P = UserPath();
			return P == null || P.PointCount == 0 ? RectangleF.Empty : P.GetBounds();
		}

		// Paints or clips with a device-space path, then clears the current path.
		void Device(GraphicsPath P, Action<Graphics, GraphicsPath> Paint)
		{
			var g = G;
			var M = g.Transform;
			g.ResetTransform();
			Paint(g, P);
			g.Transform = M;
		}

		void Consume(FillMode Mode, Action<Graphics, GraphicsPath> Paint)
		{
			var P = Current.Path;
			Current = new CGPath();
			P.FillMode = Mode;
			if (P.PointCount > 0)
				Device(P, Paint);
		}

		public void FillPath() { Consume(FillMode.Winding, (g, p) => g.FillPath(new SolidBrush(S.Fill), p)); }

		public void EOFillPath() { Consume(FillMode.Alternate, (g, p) => g.FillPath(new SolidBrush(S.Fill), p)); }

		// An upright rectangle clips as a rectangle: libgdiplus keeps such a clip cheap, while a path clip is
		// rebuilt as a bitmap at every later change of transform or state, which made each paint take seconds.
		public void Clip()
		{
			Consume(FillMode.Winding, (g, p) =>
			{
				RectangleF Box;
				if (UprightBox(p.PathPoints, out Box))
					g.SetClip(Box, CombineMode.Intersect);
				else
					g.SetClip(p, CombineMode.Intersect);
			});
		}

		static bool UprightBox(PointF[] Pts, out RectangleF Box)
		{
			float X0 = float.MaxValue, Y0 = float.MaxValue, X1 = float.MinValue, Y1 = float.MinValue;
			foreach (var Q in Pts)
			{
				X0 = Math.Min(X0, Q.X); Y0 = Math.Min(Y0, Q.Y);
				X1 = Math.Max(X1, Q.X); Y1 = Math.Max(Y1, Q.Y);
			}
			bool IsBox = Pts.Length == 4;
			for (int i = 0; IsBox && i < 4; i++)
			{
				PointF A = Pts[i], B = Pts[(i + 1) % 4];
				IsBox = (A.X == X0 || A.X == X1) && (A.Y == Y0 || A.Y == Y1) && (A.X == B.X || A.Y == B.Y);
			}
			Box = RectangleF.FromLTRB(X0, Y0, X1, Y1);
			return IsBox;
		}

		// libgdiplus clips by a path's outline whatever its fill mode, so the even-odd rule is made here:
		// each figure's region is xor-ed in, an upright rectangle as a rectangle, as Clip keeps it cheap.
		public void EOClip()
		{
			Consume(FillMode.Alternate, (g, p) =>
			{
				using (var R = new Region())
				using (var It = new GraphicsPathIterator(p))
				using (var Figure = new GraphicsPath())
				{
					bool Closed;
					RectangleF Box;
					R.MakeEmpty();
					while (It.NextSubpath(Figure, out Closed) > 0)
					{
						if (UprightBox(Figure.PathPoints, out Box))
							R.Xor(Box);
						else
							R.Xor(Figure);
					}
					g.SetClip(R, CombineMode.Intersect);
				}
			});
		}

		public void StrokePath()
		{
			var P = UserPath();
			Current = new CGPath();
			if (P != null && P.PointCount > 0)
				G.DrawPath(MakePen(), P);
		}

		public void FillRect(RectangleF rect)
		{
			Current = new CGPath();
			AddRect(rect);
			FillPath();
		}

		// As in Cocoa, the clip's box lies within the context: it is found in device space, where
		// GDI+ bounds it by the surface, and taken back through the CTM.
		public RectangleF GetClipBoundingBox()
		{
			var M = G.Transform;
			G.ResetTransform();
			var D = G.VisibleClipBounds;
			G.Transform = M;
			var Corners = new[] { D.Location, new PointF(D.Right, D.Top), new PointF(D.Left, D.Bottom), new PointF(D.Right, D.Bottom) };
			M.Invert();
			M.TransformPoints(Corners);
			float X0 = Math.Min(Math.Min(Corners[0].X, Corners[1].X), Math.Min(Corners[2].X, Corners[3].X));
			float Y0 = Math.Min(Math.Min(Corners[0].Y, Corners[1].Y), Math.Min(Corners[2].Y, Corners[3].Y));
			float X1 = Math.Max(Math.Max(Corners[0].X, Corners[1].X), Math.Max(Corners[2].X, Corners[3].X));
			float Y1 = Math.Max(Math.Max(Corners[0].Y, Corners[1].Y), Math.Max(Corners[2].Y, Corners[3].Y));
			return RectangleF.FromLTRB(X0, Y0, X1, Y1);
		}

		#endregion

		#region Colours and lines

		public void SetFillColor(float red, float green, float blue, float alpha) { S.Fill = CGColor.FromComponents(red, green, blue, alpha); }

		public void SetFillColor(CGColor color) { S.Fill = color.Color; }

		public void SetStrokeColor(float red, float green, float blue, float alpha) { S.Stroke = CGColor.FromComponents(red, green, blue, alpha); }

		public void SetStrokeColor(CGColor color) { S.Stroke = color.Color; }

		public void SetLineWidth(float w) { S.LineWidth = w; }

		public void SetLineDash(float phase, float[] lengths) { S.Dash = lengths != null && lengths.Length > 0 ? (float[])lengths.Clone() : null; }

		Pen MakePen()
		{
			var P = new Pen(S.Stroke, S.LineWidth);
			if (S.Dash != null && S.LineWidth > 0)
				P.DashPattern = Array.ConvertAll(S.Dash, d => Math.Max(d / S.LineWidth, 0.01f));
			return P;
		}

		#endregion

		#region Gradients

		// Fills the clip with the gradient between start and end; before/after them only when the options say so.
		public void DrawLinearGradient(CGGradient gradient, PointF startPoint, PointF endPoint, CGGradientDrawingOptions options)
		{
			float Dx = endPoint.X - startPoint.X, Dy = endPoint.Y - startPoint.Y;
			// GDI+ refuses a gradient whose axis is a hair off horizontal or vertical; such an axis is straightened.
			if (Math.Abs(Dx) < 1e-3f * Math.Abs(Dy))
				Dx = 0;
			if (Math.Abs(Dy) < 1e-3f * Math.Abs(Dx))
				Dy = 0;
			float Len2 = Dx * Dx + Dy * Dy;
			var Box = GetClipBoundingBox();
			if (Len2 <= 0 || Box.Width <= 0 || Box.Height <= 0)
				return;
			float T0 = float.MaxValue, T1 = float.MinValue, Side = 0, Len = (float)Math.Sqrt(Len2);
			foreach (var C in new[] { Box.Location, new PointF(Box.Right, Box.Top), new PointF(Box.Left, Box.Bottom), new PointF(Box.Right, Box.Bottom) })
			{
				float T = ((C.X - startPoint.X) * Dx + (C.Y - startPoint.Y) * Dy) / Len2;
				T0 = Math.Min(T0, T);
				T1 = Math.Max(T1, T);
				Side = Math.Max(Side, Math.Abs((C.X - startPoint.X) * -Dy + (C.Y - startPoint.Y) * Dx) / Len);
			}
			if ((options & CGGradientDrawingOptions.DrawsBeforeStartLocation) == 0)
				T0 = Math.Max(T0, 0);
			if ((options & CGGradientDrawingOptions.DrawsAfterEndLocation) == 0)
				T1 = Math.Min(T1, 1);
			if (T1 - T0 <= 1e-6f)
				return;
			Func<float, float, PointF> At = (t, s) => new PointF(startPoint.X + t * Dx - s * Dy / Len, startPoint.Y + t * Dy + s * Dx / Len);
			Side += 1;
			var Brush = new LinearGradientBrush(At(T0, 0), At(T1, 0), Color.Black, Color.White);
			Brush.InterpolationColors = gradient.Blend(T0, T1);
			Brush.WrapMode = WrapMode.TileFlipX;
			G.FillPolygon(Brush, new[] { At(T0, -Side), At(T1, -Side), At(T1, Side), At(T0, Side) });
		}

		// Fills the end circle, blending from the start centre outwards.
		public void DrawRadialGradient(CGGradient gradient, PointF startCenter, float startRadius, PointF endCenter, float endRadius, CGGradientDrawingOptions options)
		{
			if (endRadius <= 0)
				return;
			var Circle = new GraphicsPath();
			Circle.AddEllipse(endCenter.X - endRadius, endCenter.Y - endRadius, 2 * endRadius, 2 * endRadius);
			var Brush = new PathGradientBrush(Circle);
			Brush.CenterPoint = startCenter;
			var Blend = gradient.Blend(0, 1);
			Array.Reverse(Blend.Colors);
			Blend.Positions = Array.ConvertAll(Blend.Positions, p => 1 - p);
			Array.Reverse(Blend.Positions);
			Brush.InterpolationColors = Blend;
			G.FillPath(Brush, Circle);
		}

		#endregion

		#region Text

		public void SetTextDrawingMode(CGTextDrawingMode mode) { S.TextMode = mode; }

		public void SelectFont(string name, float size, CGTextEncoding textEncoding) { S.Font = new Font(name, Math.Max(size, 0.1f), GraphicsUnit.Pixel); }

		// Glyph numbers are the characters' code points (see CTFont.GetGlyphWithName); the point is on the
		// baseline and text space is y-up, mapped through the text matrix.
		public void ShowGlyphsAtPoint(float x, float y, ushort[] glyphs, int count)
		{
			if (S.Font == null)
				return;
			var Text = new System.Text.StringBuilder();
			for (int i = 0; i < count; i++)
				Text.Append((char)glyphs[i]);
			var Shape = TextShape(S.Font, Text.ToString());
			var M = G.Transform;
			M.Multiply(new Matrix(1, 0, 0, 1, x, y));
			M.Multiply(TextMatrix.ToMatrix());
			M.Multiply(new Matrix(1, 0, 0, -1, 0, 0));
			Shape.Transform(M);
			var Mode = S.TextMode;
			if (Mode == CGTextDrawingMode.Fill || Mode == CGTextDrawingMode.FillClip || Mode == CGTextDrawingMode.FillStroke || Mode == CGTextDrawingMode.FillStrokeClip)
				Device(Shape, (g, p) => g.FillPath(new SolidBrush(S.Fill), p));
			if (Mode == CGTextDrawingMode.Clip || Mode == CGTextDrawingMode.FillClip || Mode == CGTextDrawingMode.StrokeClip || Mode == CGTextDrawingMode.FillStrokeClip)
				Device(Shape, (g, p) => g.SetClip(p, CombineMode.Intersect));
		}

		/// <summary>
		/// Draws an AppKit string: in a flipped context the point is the top left of the text, otherwise the
		/// bottom left and the glyphs stand upright in y-up space.
		/// </summary>
		internal void DrawText(string Text, Font F, Color C, PointF P, bool Flipped, float Height)
		{
			var g = G;
			var M = g.Transform;
			if (!Flipped)
			{
				g.TranslateTransform(P.X, P.Y);
				g.ScaleTransform(1, -1);
				P = new PointF(0, -Height);
			}
			g.DrawString(Text, F, new SolidBrush(C), P, TextFormat);
			g.Transform = M;
		}

		// The outline of Text in y-down space, its origin on the baseline.
		internal static GraphicsPath TextShape(Font Font, string Text)
		{
			var F = Font.FontFamily;
			float Ascent = Font.Size * F.GetCellAscent(Font.Style) / F.GetEmHeight(Font.Style);
			var Shape = new GraphicsPath();
			Shape.AddString(Text, F, (int)Font.Style, Font.Size, new PointF(0, -Ascent), StringFormat.GenericTypographic);
			return Shape;
		}

		static readonly Graphics Measurer = Graphics.FromImage(new Bitmap(1, 1));

		internal static SizeF MeasureText(string Text, Font F)
		{
			lock (Measurer)
				return Measurer.MeasureString(Text, F, PointF.Empty, TextFormat);
		}

		internal static readonly StringFormat TextFormat = MakeTextFormat();

		static StringFormat MakeTextFormat()
		{
			var F = (StringFormat)StringFormat.GenericTypographic.Clone();
			F.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			return F;
		}

		#endregion

		#region Images

		// Draws pixels Source of a bitmap rep into Dest in user space, with the bitmap's first row at Dest's top
		// edge (the larger y), as an unflipped Quartz image.
		internal void DrawImage(NSBitmapImageRep Rep, RectangleF Dest, RectangleF Source, float Fraction)
		{
			int W = (int)Math.Round(Source.Width), H = (int)Math.Round(Source.Height);
			if (W <= 0 || H <= 0)
				return;
			var g = G;
			var M = g.Transform;
			var E = M.Elements;
			bool Exact = Math.Abs(E[0]) == 1 && E[1] == 0 && E[2] == 0 && Math.Abs(E[3]) == 1 && Math.Abs(Dest.Width) == W && Math.Abs(Dest.Height) == H;
			var B = Exact ? Rep.Bitmap : Rep.Padded;
			if (!Exact)
				Source.Offset(1, 1);
			var Mode = g.PixelOffsetMode;
			// The scaling goes into the transform: libgdiplus honours it only for a whole-number destination.
			g.TranslateTransform(Dest.X, Dest.Y + Dest.Height);
			g.ScaleTransform(Dest.Width / W, -Dest.Height / H);
			g.PixelOffsetMode = PixelOffsetMode.Half;
			var Attributes = new System.Drawing.Imaging.ImageAttributes();
			if (Fraction < 1)
				Attributes.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix { Matrix33 = Math.Max(0, Fraction) });
			g.DrawImage(B, new Rectangle(0, 0, W, H), Source.X, Source.Y, Source.Width, Source.Height, GraphicsUnit.Pixel, Attributes);
			g.PixelOffsetMode = Mode;
			g.Transform = M;
		}

		#endregion

		public void Dispose()
		{
			if (OwnsGraphics && MyGraphics != null)
			{
				MyGraphics.Dispose();
				MyGraphics = null;
			}
		}
	}
}
