// Stand-in for MonoMac (AppKit): NSWindow on a real WinForms Form. The Form paints the content view
// tree; its mouse and key events become NSEvents handed to SendEvent. Frame is in Cocoa's screen
// coordinates (origin bottom left), LocationInWindow has its origin at the content's bottom left.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Flags]
	public enum NSWindowStyle : uint
	{
		Titled = 1,
		Closable = 2,
		Miniaturizable = 4,
		Resizable = 8,
		FullScreenWindow = 1 << 14
	}

	public delegate RectangleF NSWindowFrame(NSWindow window, RectangleF newFrame);
	public delegate bool NSWindowFramePredicate(NSWindow window, RectangleF newFrame);
	public delegate bool NSObjectPredicate(NSObject sender);

	public class NSWindow : NSResponder
	{
		internal readonly WindowForm HostForm;
		readonly NSView MyContentView;
		NSWindowStyle MyStyle;
		RectangleF MyUserFrame, MyZoomedFrame;
		NSView MouseDownView;
		bool OrderingOut;
		internal bool LiveResize;

		public NSWindow()
		{
			HostForm = new WindowForm(this);
			MyContentView = new NSView(new RectangleF(PointF.Empty, HostForm.ClientSize));
			MyContentView.HostWindow = this;
			StyleMask = NSWindowStyle.Titled;
			ReleasedWhenClosed = true;
			NSApplication.SharedApplication.Windows.Add(this);
		}

		public event EventHandler DidResize;
		public event EventHandler DidBecomeKey;
		public event EventHandler DidResignKey;
		public NSWindowFrame WillUseStandardFrame { get; set; }
		public NSWindowFramePredicate ShouldZoom { get; set; }
		public NSObjectPredicate WindowShouldClose { get; set; }

		public NSView ContentView { get { return MyContentView; } }
		public bool IsOpaque { get; set; }
		public bool AcceptsMouseMovedEvents { get; set; }
		public bool ReleasedWhenClosed { get; set; }
		public virtual bool ShowsResizeIndicator { get; set; }
		public void DisableCursorRects() {}

		public string Title
		{
			get { return HostForm.Text; }
			set { HostForm.Text = value; }
		}

		public NSWindowStyle StyleMask
		{
			get { return MyStyle; }
			set
			{
				MyStyle = value;
				bool Resizable = (value & NSWindowStyle.Resizable) != 0;
				if ((value & NSWindowStyle.FullScreenWindow) != 0 || (value & NSWindowStyle.Titled) == 0) HostForm.FormBorderStyle = FormBorderStyle.None;
				else HostForm.FormBorderStyle = Resizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
				HostForm.MaximizeBox = Resizable;
				HostForm.MinimizeBox = (value & NSWindowStyle.Miniaturizable) != 0;
				HostForm.ControlBox = (value & NSWindowStyle.Closable) != 0 || HostForm.MinimizeBox;
			}
		}

		public RectangleF Frame { get { return NSScreen.ToCocoa(HostForm.Bounds); } }

		public void SetFrame(RectangleF frameRect, bool display)
		{
			HostForm.Bounds = NSScreen.FromCocoa(frameRect);
		}

		public void SetFrameOrigin(PointF aPoint)
		{
			SetFrame(new RectangleF(aPoint, Frame.Size), true);
		}

		public void SetContentSize(SizeF aSize)
		{
			HostForm.ClientSize = Size.Round(aSize);
		}

		public void Center()
		{
			Rectangle Area = System.Windows.Forms.Screen.FromControl(HostForm).WorkingArea;
			HostForm.Location = new Point(Area.X + (Area.Width - HostForm.Width) / 2, Area.Y + (Area.Height - HostForm.Height) / 2);
		}

		public NSScreen Screen { get { return NSScreen.Of(HostForm); } }

		public bool IsVisible
		{
			get { return !OrderingOut && !HostForm.IsDisposed && HostForm.Visible; }
			set { if (value) OrderFront(this); else OrderOut(this); }
		}

		public bool IsMiniaturized { get { return HostForm.WindowState == FormWindowState.Minimized; } }
		public bool IsZoomed { get { return HostForm.WindowState == FormWindowState.Maximized || (!MyZoomedFrame.IsEmpty && Frame == MyZoomedFrame); } }
		public bool InLiveResize { get { return LiveResize; } }
		public bool IsKeyWindow { get { return NSApplication.SharedApplication.KeyWindow == this; } }

		// Not made the Form's Owner: Mono's X11 moves a Form whose Owner changes into a hidden window, where
		// it never shows again (a reused dialog shown for another window ran an invisible modal loop).
		public NSWindow ParentWindow { get; set; }

		public virtual void MakeKeyAndOrderFront(NSObject sender)
		{
			OrderFront(sender);
			MakeKeyWindow();
		}

		public void OrderFront(NSObject sender)
		{
			HostForm.Show();
			HostForm.BringToFront();
		}

		/// <summary>The key window takes the keyboard: X11 without a window manager gives no focus on activation.</summary>
		public virtual void MakeKeyWindow()
		{
			BecomeKey();
			if (!HostForm.Visible) return;
			HostForm.Activate();
			HostForm.Focus();
		}

		/// <summary>Hides the window; a key window gives the key to the window that held it before.</summary>
		public void OrderOut(NSObject sender)
		{
			if (HostForm.IsDisposed) return;
			OrderingOut = true;
			bool WasKey = IsKeyWindow;
			try
			{
				ResignKey();
				HostForm.Hide();
			}
			finally { OrderingOut = false; }
			if (!WasKey) return;
			List<NSWindow> Order = NSApplication.SharedApplication.KeyOrder;
			for (int I = Order.Count - 1; I >= 0; I--)
			{
				if (Order[I] != this && Order[I].IsVisible && Order[I].HostForm.Enabled)
				{
					Order[I].MakeKeyWindow();
					break;
				}
			}
		}

		public void PerformClose(NSObject sender)
		{
			if (WindowShouldClose != null && !WindowShouldClose(sender)) return;
			Close();
		}

		public void Close()
		{
			OrderOut(this);
			if (ReleasedWhenClosed) Dispose();
			NSApplication.SharedApplication.WindowClosed();
		}

		public void Miniaturize(NSObject sender)
		{
			HostForm.WindowState = FormWindowState.Minimized;
		}

		/// <summary>Toggles between the standard frame (from WillUseStandardFrame) and the user's frame.</summary>
		public void PerformZoom(NSObject sender)
		{
			RectangleF Standard = Screen.VisibleFrame;
			if (WillUseStandardFrame != null) Standard = WillUseStandardFrame(this, Standard);
			if (ShouldZoom != null && !ShouldZoom(this, Standard)) return;
			if (Frame == Standard && !MyUserFrame.IsEmpty)
			{
				MyZoomedFrame = RectangleF.Empty;
				SetFrame(MyUserFrame, true);
			}
			else
			{
				MyUserFrame = Frame;
				SetFrame(Standard, true);
				MyZoomedFrame = Frame;
			}
		}

		internal void BecomeKey()
		{
			NSApplication App = NSApplication.SharedApplication;
			App.KeyOrder.Remove(this);
			App.KeyOrder.Add(this);
			if (App.KeyWindow == this) return;
			NSWindow Old = App.KeyWindow;
			if (Old != null) Old.ResignKey();
			App.KeyWindow = this;
			if (DidBecomeKey != null) DidBecomeKey(this, EventArgs.Empty);
		}

		internal void ResignKey()
		{
			NSApplication App = NSApplication.SharedApplication;
			if (App.KeyWindow != this) return;
			App.KeyWindow = null;
			if (DidResignKey != null) DidResignKey(this, EventArgs.Empty);
		}

		internal void ContentResized()
		{
			SizeF Old = MyContentView.Frame.Size;
			MyContentView.Frame = new RectangleF(PointF.Empty, HostForm.ClientSize);
			if (Old != MyContentView.Frame.Size && DidResize != null) DidResize(this, EventArgs.Empty);
		}

		/// <summary>Repaints a part of the client area, at once when asked and possible.</summary>
		internal void InvalidateClient(RectangleF Area, bool Now)
		{
			if (HostForm.IsDisposed || !HostForm.Visible) return;
			Rectangle R = Rectangle.FromLTRB((int)Math.Floor(Area.Left), (int)Math.Floor(Area.Top), (int)Math.Ceiling(Area.Right), (int)Math.Ceiling(Area.Bottom));
			if (HostForm.InvokeRequired)
			{
				HostForm.BeginInvoke((MethodInvoker)delegate { if (!HostForm.IsDisposed) HostForm.Invalidate(R); });
				return;
			}
			HostForm.Invalidate(R);
			if (Now && !HostForm.InPaint) HostForm.Update();
		}

		/// <summary>
		/// Hands an event on as Cocoa does: a mouse down to the view under the mouse, drags and the
		/// up to that same view, from where unhandled events go up the responder chain; mouse moves and
		/// keys to the first responder, which is the window.
		/// </summary>
		public virtual void SendEvent(NSEvent theEvent)
		{
			switch (theEvent.Type)
			{
				case NSEventType.LeftMouseDown:
				case NSEventType.RightMouseDown:
					if (!IsKeyWindow) MakeKeyWindow();
					MouseDownView = MyContentView.HitTest(theEvent.LocationInWindow) ?? MyContentView;
					if (theEvent.Type == NSEventType.LeftMouseDown) MouseDownView.MouseDown(theEvent);
					else MouseDownView.RightMouseDown(theEvent);
					break;
				case NSEventType.LeftMouseUp:
				case NSEventType.RightMouseUp:
				case NSEventType.LeftMouseDragged:
				case NSEventType.RightMouseDragged:
					NSView Target = MouseDownView ?? MyContentView.HitTest(theEvent.LocationInWindow) ?? MyContentView;
					if (theEvent.Type == NSEventType.LeftMouseUp) { MouseDownView = null; Target.MouseUp(theEvent); }
					else if (theEvent.Type == NSEventType.RightMouseUp) { MouseDownView = null; Target.RightMouseUp(theEvent); }
					else if (theEvent.Type == NSEventType.LeftMouseDragged) Target.MouseDragged(theEvent);
					else Target.RightMouseDragged(theEvent);
					break;
				case NSEventType.MouseMoved:
					MouseMoved(theEvent);
					break;
				case NSEventType.KeyDown:
					KeyDown(theEvent);
					break;
				case NSEventType.KeyUp:
					KeyUp(theEvent);
					break;
				case NSEventType.FlagsChanged:
					FlagsChanged(theEvent);
					break;
			}
		}

		protected override void Dispose(bool disposing)
		{
			NSApplication.SharedApplication.Windows.Remove(this);
			NSApplication.SharedApplication.KeyOrder.Remove(this);
			if (NSApplication.SharedApplication.KeyWindow == this) NSApplication.SharedApplication.KeyWindow = null;
			if (!HostForm.IsDisposed) InvokeOnMainThread(HostForm.Dispose);
			base.Dispose(disposing);
		}
	}
}
