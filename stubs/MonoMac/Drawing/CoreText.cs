// Stand-in for MonoMac.CoreText's CTFont on System.Drawing. Its glyph numbers are the characters' code points,
// which CGContext.ShowGlyphsAtPoint draws back as characters.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using MonoMac.CoreGraphics;

namespace MonoMac.CoreText
{
	public enum CTFontOrientation { Default, Horizontal, Vertical }

	public class CTFont : IDisposable
	{
		readonly Font MyFont;

		public CTFont(string name, float size)
		{
			MyFont = new Font(name, Math.Max(size, 0.1f), GraphicsUnit.Pixel);
		}

		/// <summary>
		/// A glyph's outline in y-up glyph space, its origin on the baseline, mapped through transform; null for a
		/// glyph with no outline (a space), as CoreText gives.
		/// </summary>
		public CGPath GetPathForGlyph(ushort glyph, ref CGAffineTransform transform)
		{
			var Shape = CGContext.TextShape(MyFont, ((char)glyph).ToString());
			if (Shape.PointCount == 0)
				return null;
			var M = transform.ToMatrix();
			M.Multiply(new Matrix(1, 0, 0, -1, 0, 0));
			Shape.Transform(M);
			var P = new CGPath();
			P.Path.AddPath(Shape, false);
			return P;
		}

		// Each glyph's horizontal advance as the glyph is measured on its own; the sum is returned.
		public double GetAdvancesForGlyphs(CTFontOrientation orientation, ushort[] glyphs, SizeF[] advances, int count)
		{
			double Total = 0;
			for (int i = 0; i < count; i++)
			{
				var Size = CGContext.MeasureText(((char)glyphs[i]).ToString(), MyFont);
				advances[i] = new SizeF(Size.Width, 0);
				Total += Size.Width;
			}
			return Total;
		}

		/// <summary>
		/// The glyph for a glyph name: a single character ("A"), "uniXXXX" or "uXXXX[XX]"; 0 when the name
		/// names no character.
		/// </summary>
		public ushort GetGlyphWithName(string glyphName)
		{
			int Code;
			if (glyphName.Length == 1)
				return glyphName[0];
			if ((glyphName.StartsWith("uni") && glyphName.Length == 7 && int.TryParse(glyphName.Substring(3), NumberStyles.HexNumber, null, out Code))
				|| (glyphName.StartsWith("u") && glyphName.Length >= 5 && glyphName.Length <= 7 && int.TryParse(glyphName.Substring(1), NumberStyles.HexNumber, null, out Code)))
				return Code <= 0xFFFF ? (ushort)Code : (ushort)0;
			return 0;
		}

		public void Dispose()
		{
		}
	}
}
