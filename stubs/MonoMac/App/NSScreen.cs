// Stand-in for MonoMac (AppKit): NSScreen on WinForms' Screen. Frames are in Cocoa's screen
// coordinates: origin at the bottom left of the main screen, Y going up.
using System.Drawing;
using MonoMac.Foundation;
using WinScreen = System.Windows.Forms.Screen;

namespace MonoMac.AppKit
{
	public class NSScreen : NSObject
	{
		readonly WinScreen Host;

		NSScreen(WinScreen NewHost) { Host = NewHost; }

		public static NSScreen[] Screens
		{
			get { return System.Array.ConvertAll(WinScreen.AllScreens, S => new NSScreen(S)); }
		}

		public static NSScreen MainScreen { get { return new NSScreen(WinScreen.PrimaryScreen); } }

		internal static NSScreen Of(System.Windows.Forms.Control C) { return new NSScreen(WinScreen.FromControl(C)); }

		public RectangleF Frame { get { return ToCocoa(Host.Bounds); } }
		public RectangleF VisibleFrame { get { return ToCocoa(Host.WorkingArea); } }

		internal static RectangleF ToCocoa(Rectangle R)
		{
			return new RectangleF(R.X, WinScreen.PrimaryScreen.Bounds.Height - R.Bottom, R.Width, R.Height);
		}

		internal static Rectangle FromCocoa(RectangleF R)
		{
			return Rectangle.Round(new RectangleF(R.X, WinScreen.PrimaryScreen.Bounds.Height - R.Bottom, R.Width, R.Height));
		}
	}
}
