// Stand-in for MonoMac.CoreText's CTFont on System.Drawing. Its glyph numbers are the characters' code points,
// which CGContext.ShowGlyphsAtPoint draws back as characters.
using System;
using System.Globalization;

namespace MonoMac.CoreText
{
	public class CTFont : IDisposable
	{
		public CTFont(string name, float size)
		{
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
