// Stand-in for MonoMac's NSGraphicsContext: an AppKit context whose GraphicsPort (CGContext) draws on a
// System.Drawing.Graphics - a view's paint Graphics, or a Graphics on a bitmap rep's Bitmap.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSGraphicsContext : NSObject
	{
		CGContext MyPort;
		bool MyFlipped;

		/// <summary>
		/// A context on g for a view's paint: g.Transform must already map the view's coordinates to g's
		/// (with the Y flip for an unflipped view); flipped is the view's IsFlipped. g stays the caller's.
		/// </summary>
		public NSGraphicsContext(Graphics g, bool flipped) : this(new CGContext(g, null, false), flipped)
		{
		}

		NSGraphicsContext(CGContext port, bool flipped)
		{
			MyPort = port;
			MyFlipped = flipped;
		}

		/// <summary>
		/// The context with this handle, as the native bridge hands out the current context.
		/// </summary>
		public NSGraphicsContext(IntPtr handle)
		{
			var Found = Lookup(handle) as NSGraphicsContext;
			if (Found != null)
			{
				MyPort = Found.MyPort;
				MyFlipped = Found.MyFlipped;
			}
		}

		[ThreadStatic]
		static NSGraphicsContext MyCurrent;

		// One per thread, as in AppKit.
		public static NSGraphicsContext CurrentContext
		{
			get { return MyCurrent; }
			set { MyCurrent = value; }
		}

		public CGContext GraphicsPort { get { return MyPort; } }

		public bool IsFlipped { get { return MyFlipped; } }

		/// <summary>
		/// An unflipped context drawing into the rep's pixels, origin at the bottom left as in Quartz.
		/// </summary>
		public static NSGraphicsContext FromBitmap(NSBitmapImageRep bitmapRep)
		{
			var B = bitmapRep.Bitmap;
			var G = Graphics.FromImage(B);
			G.SetClip(new Rectangle(0, 0, B.Width, B.Height));
			G.Transform = new Matrix(1, 0, 0, -1, 0, B.Height);
			return new NSGraphicsContext(new CGContext(G, bitmapRep, true), false);
		}
	}
}
