using System;
using PeldeLia;

namespace LordaNo.Controls
{
	/// <summary>
	/// Hue and saturation wheel at a set lightness: the angle is the hue, the distance from the
	/// centre the saturation. A press or drag picks a colour and raises OnColorChanged.
	/// </summary>
	public class ColorWheel : HCControl
	{
		private const int Cell = 4;
		private HslColor MyHsl = new HslColor(0, 0, 128);
		private byte MyAlpha = 255;
		private static HCPen MarkerOuter = new HCPen(HCColors.Black, 2);
		private static HCPen MarkerInner = new HCPen(HCColors.White, 1);

		public event VObject OnColorChanged;

		public byte Hue { get { return MyHsl.H; } set { MyHsl.H = value; Invalidate(); } }

		public byte Saturation { get { return MyHsl.S; } set { MyHsl.S = value; Invalidate(); } }

		public byte Lightness { get { return MyHsl.L; } set { MyHsl.L = value; Invalidate(); } }

		/// <summary>
		/// Setting the colour stores its hue, saturation and lightness; the alpha is kept and
		/// given back with every colour read.
		/// </summary>
		public HCColor Color
		{
			get { return ToColor(MyHsl, MyAlpha); }
			set
			{
				MyAlpha = value.A;
				double r = value.R / 255.0, g = value.G / 255.0, b = value.B / 255.0;
				double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
				double l = (max + min) / 2, h = 0, s = 0, d = max - min;
				if (d > 0)
				{
					s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
					if (max == r) h = (g - b) / d + (g < b ? 6 : 0);
					else if (max == g) h = (b - r) / d + 2;
					else h = (r - g) / d + 4;
					h /= 6;
				}
				MyHsl = new HslColor((byte)Math.Round(h * 255), (byte)Math.Round(s * 255), (byte)Math.Round(l * 255));
				Invalidate();
			}
		}

		private static HCColor ToColor(HslColor C, byte Alpha)
		{
			double h = C.H / 255.0, s = C.S / 255.0, l = C.L / 255.0;
			double q = l < 0.5 ? l * (1 + s) : l + s - l * s;
			double p = 2 * l - q;
			return new HCColor(Alpha, Channel(p, q, h + 1.0 / 3), Channel(p, q, h), Channel(p, q, h - 1.0 / 3));
		}

		private static int Channel(double p, double q, double t)
		{
			if (t < 0) t += 1;
			if (t > 1) t -= 1;
			double v = t < 1.0 / 6 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2.0 / 3 ? p + (q - p) * (2.0 / 3 - t) * 6 : p;
			return (int)Math.Round(v * 255);
		}

		private void Pick(HCMouseEvent e)
		{
			double radius = Math.Min(Width, Height) / 2.0;
			if (radius <= 0) return;
			double x = e.X - Width / 2.0, y = e.Y - Height / 2.0;
			double angle = Math.Atan2(y, x) / (2 * Math.PI);
			if (angle < 0) angle += 1;
			MyHsl.H = (byte)Math.Round(angle * 255);
			MyHsl.S = (byte)Math.Round(Math.Min(1, Math.Sqrt(x * x + y * y) / radius) * 255);
			Invalidate();
			if (OnColorChanged != null) OnColorChanged(this);
		}

		public override void OnMouseDown(HCMouseEvent e)
		{
			Pick(e);
			base.OnMouseDown(e);
		}

		public override void OnMouseDrag(HCMouseEvent e)
		{
			Pick(e);
			base.OnMouseDrag(e);
		}

		public override void OnRender(HCEvent e)
		{
			double radius = Math.Min(Width, Height) / 2.0;
			double cx = Width / 2.0, cy = Height / 2.0;
			for (int y = 0; y < Height; y += Cell)
			{
				for (int x = 0; x < Width; x += Cell)
				{
					double dx = x + Cell / 2.0 - cx, dy = y + Cell / 2.0 - cy;
					double distance = Math.Sqrt(dx * dx + dy * dy);
					if (distance > radius) continue;
					double angle = Math.Atan2(dy, dx) / (2 * Math.PI);
					if (angle < 0) angle += 1;
					HslColor c = new HslColor((byte)Math.Round(angle * 255), (byte)Math.Round(distance / radius * 255), MyHsl.L);
					HCBrush b = new HCBrush(ToColor(c, 255));
					e.Graphics.FillRectangle(b, x, y, Cell, Cell);
					b.Dispose();
				}
			}
			double a = MyHsl.H / 255.0 * 2 * Math.PI, d = MyHsl.S / 255.0 * radius;
			int px = (int)(cx + Math.Cos(a) * d), py = (int)(cy + Math.Sin(a) * d);
			e.Graphics.DrawEllipse(MarkerOuter, px - 5, py - 5, 10, 10);
			e.Graphics.DrawEllipse(MarkerInner, px - 4, py - 4, 8, 8);
		}
	}
}
