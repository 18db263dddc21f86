// Stand-in for MonoMac's NSFont and NSFontManager on System.Drawing fonts (sizes in points = pixels of user space).
using System;
using System.Drawing;
using System.Linq;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Flags]
	public enum NSFontTraitMask { Italic = 1, Bold = 2, Unbold = 4 }

	public class NSFont : NSObject
	{
		internal readonly Font Font;

		internal NSFont(Font F)
		{
			Font = F;
		}
	}

	public class NSFontManager : NSObject
	{
		public static NSFontManager SharedFontManager { get; } = new NSFontManager();

		public string[] AvailableFontFamilies
		{
			get { return FontFamily.Families.Select(F => F.Name).Distinct().ToArray(); }
		}

		// A family that is not installed is matched to the nearest one, as System.Drawing does.
		public NSFont FontWithFamily(string family, NSFontTraitMask traits, int weight, float size)
		{
			var Style = FontStyle.Regular;
			if ((traits & NSFontTraitMask.Bold) != 0)
				Style |= FontStyle.Bold;
			if ((traits & NSFontTraitMask.Italic) != 0)
				Style |= FontStyle.Italic;
			try
			{
				return new NSFont(new Font(family, Math.Max(size, 0.1f), Style, GraphicsUnit.Pixel));
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
	}
}
