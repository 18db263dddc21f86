/*
 * Describes a font by name, size, style and unit, and builds the matching AppKit font from those
 * values only when asked. GetNative caches the built font, and setting Name or Size drops that
 * cache through Dispose, so the next GetNative call rebuilds it from the new values. Duplicate
 * copies the description but not the cached native font.
 */
using System;
using System.Drawing;
using MonoMac;
using MonoMac.AppKit;

namespace PeldeLia
{
	public class HCFont
	{
		private double MySize;
		private string MyName;
		private FontStyle MyStyle;
		private NSFont MyFont;
		private double MyLineHeight = 1.0;
		private GraphicsUnit MyUnit = GraphicsUnit.Pixel;

		public HCFont (string NewName, double NewSize)
		{
			MyName = NewName;
			MySize = NewSize;
		}

		public HCFont (string NewName, double NewSize, FontStyle NewStyle)
		{
			MyName = NewName;
			MySize = NewSize;
			MyStyle = NewStyle;
		}

		public HCFont (string NewName, double NewSize, FontStyle NewStyle, GraphicsUnit NewUnit)
		{
			MyName = NewName;
			MySize = NewSize;
			MyStyle = NewStyle;
			MyUnit = NewUnit;
		}

		public HCFont Duplicate ()
		{
			return new HCFont (Name, Size, Style, Unit);
		}

		public NSFont GetNative ()
		{
			NSFontTraitMask WhichMask;
			// A cached font whose handle is zero is thrown away here so that the block below
			// builds a new one.
			if (MyFont != null) {
				if (MyFont.Handle == IntPtr.Zero) {
					MyFont.Dispose ();
					MyFont = null;
					Console.WriteLine ("Font failed.");
				}
			}

			if (MyFont == null) {
			
				string WhichName = Name;

				// A family unknown to HCGraphics is replaced with the fallback family before the
				// font manager is asked.
				if (HCGraphics.FontExists (WhichName) == false) {
					WhichName = "Microsoft Sans Serif";
				}

				// Bold maps to the Bold trait and anything else to Unbold, and Italic is added on
				// top, so Bold|Italic gives Bold|Italic.
				if ((Style & FontStyle.Bold) == FontStyle.Bold) {
					WhichMask = NSFontTraitMask.Bold;
				} else {
					WhichMask = NSFontTraitMask.Unbold;
				}
				if ((Style & FontStyle.Italic) == FontStyle.Italic) {
					WhichMask = WhichMask | NSFontTraitMask.Italic;
				}

				MyFont = NSFontManager.SharedFontManager.FontWithFamily (WhichName, WhichMask, 0, (float)Size);
				// The fallback family is tried once, and its result is returned even if that
				// lookup also fails.
				if (MyFont == null || MyFont.Handle == IntPtr.Zero) {
					WhichName = "Microsoft Sans Serif";
					MyFont = NSFontManager.SharedFontManager.FontWithFamily (WhichName, WhichMask, 0, (float)Size);
				}
			}
			return MyFont;
		}

		public void Dispose ()
		{
			if (MyFont != null) {
				MyFont.Dispose ();
				MyFont = null;
			}
		}


		#region Accessors
		public string Name {
			get {
				return MyName;
			}
			set {
				MyName = value;
				// Clearing the cache here makes GetNative use the new value.
				Dispose ();
			}
		}

		public double Size {
			get {
				return MySize;
			}
			set {
				MySize = value;
				Dispose ();
			}
		}
		public FontStyle Style {
			get {
				return MyStyle;
			}
		}

		public double LineHeight {
			get {
				return MyLineHeight;
			}
			set {
				MyLineHeight = value;
			}
		}
		public GraphicsUnit Unit {
			get {
				return MyUnit;
			}
		}
		#endregion
	}
}
