// Stand-in for MonoMac's NSColor (a System.Drawing.Color) and NSCursor (a WinForms Cursor).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSColor : NSObject
	{
		internal Color Color;

		public static NSColor FromCalibratedRgba(float red, float green, float blue, float alpha)
		{
			return new NSColor { Color = CGColor.FromComponents(red, green, blue, alpha) };
		}

		public float RedComponent { get { return Color.R / 255f; } }

		public float GreenComponent { get { return Color.G / 255f; } }

		public float BlueComponent { get { return Color.B / 255f; } }

		public float AlphaComponent { get { return Color.A / 255f; } }
	}

	public class NSCursor : NSObject
	{
		public readonly Cursor Cursor;

		NSCursor(Cursor C)
		{
			Cursor = C;
		}

		/// <summary>
		/// A cursor from the image's first bitmap rep (the colour hints are not used, as in AppKit).
		/// </summary>
		public NSCursor(NSImage image, NSColor foregroundColorHint, NSColor backgroundColorHint, PointF hotSpot)
		{
			var Rep = image != null && image.Representations().Length > 0 ? image.Representations()[0] as NSBitmapImageRep : null;
			Cursor = Rep == null ? Cursors.Default : FromBitmap(Rep.Bitmap, (int)hotSpot.X, (int)hotSpot.Y);
		}

		// Builds a .cur file in memory (32-bit image, mask from alpha, sides padded to whole bytes) and loads it.
		static Cursor FromBitmap(Bitmap B, int X, int Y)
		{
			int W = (B.Width + 7) / 8 * 8, H = (B.Height + 7) / 8 * 8, Row = (W + 31) / 32 * 4;
			var Mask = new byte[Row * H];
			var Stream = new MemoryStream();
			var O = new BinaryWriter(Stream);
			O.Write((short)0); O.Write((short)2); O.Write((short)1);
			O.Write((byte)W); O.Write((byte)H); O.Write((short)0); O.Write((short)X); O.Write((short)Y);
			O.Write(40 + W * H * 4 + Mask.Length); O.Write(22);
			O.Write(40); O.Write(W); O.Write(2 * H); O.Write((short)1); O.Write((short)32); O.Write(0); O.Write(W * H * 4 + Mask.Length); O.Write(0L); O.Write(0L);
			for (int y = H - 1; y >= 0; y--)
				for (int x = 0; x < W; x++)
				{
					var C = x < B.Width && y < B.Height ? B.GetPixel(x, y) : Color.Transparent;
					O.Write(C.ToArgb());
					if (C.A < 128)
						Mask[(H - 1 - y) * Row + x / 8] |= (byte)(0x80 >> (x % 8));
				}
			O.Write(Mask);
			Stream.Position = 0;
			return new Cursor(Stream);
		}

		public static NSCursor ArrowCursor { get; } = new NSCursor(Cursors.Default);
		public static NSCursor CrosshairCursor { get; } = new NSCursor(Cursors.Cross);
		public static NSCursor PointingHandCursor { get; } = new NSCursor(Cursors.Hand);
		public static NSCursor IBeamCursor { get; } = new NSCursor(Cursors.IBeam);
		public static NSCursor ResizeUpDownCursor { get; } = new NSCursor(Cursors.SizeNS);
		public static NSCursor ResizeLeftRightCursor { get; } = new NSCursor(Cursors.SizeWE);

		public static NSCursor CurrentCursor { get; private set; } = ArrowCursor;

		/// <summary>
		/// Makes this the cursor of the application's windows.
		/// </summary>
		public void Set()
		{
			CurrentCursor = this;
			Cursor.Current = Cursor;
			foreach (Form F in Application.OpenForms)
				F.Cursor = Cursor;
		}
	}
}
