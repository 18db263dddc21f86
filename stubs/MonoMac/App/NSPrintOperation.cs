// Stand-in for MonoMac (AppKit): NSPrintOperation with no printer. It keeps the view and Cocoa's
// default page setup (US Letter, margins 72 and 90 points); running it prints nothing and reports
// that nothing was printed.
using System.Drawing;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSPrintInfo : NSObject
	{
		public SizeF PaperSize { get; set; } = new SizeF(612, 792);
		public float LeftMargin { get; set; } = 72;
		public float RightMargin { get; set; } = 72;
		public float TopMargin { get; set; } = 90;
		public float BottomMargin { get; set; } = 90;
	}

	public class NSPrintOperation : NSObject
	{
		readonly NSView View;
		readonly NSPrintInfo MyPrintInfo = new NSPrintInfo();

		NSPrintOperation(NSView NewView) { View = NewView; }

		public static NSPrintOperation FromView(NSView view) { return new NSPrintOperation(view); }

		/// <summary>The operation that is printing now; none ever is.</summary>
		public static NSPrintOperation CurrentOperation { get { return null; } }

		public NSPrintInfo PrintInfo { get { return MyPrintInfo; } }
		public int CurrentPage { get { return 0; } }

		public bool RunOperation() { return false; }
	}
}
