// Stand-in for MonoMac (AppKit): NSResponder and NSView. Views are not WinForms controls: the window's
// Form paints the view tree and hit-tests it. Frames are in the superview's coordinates, with the
// origin at the bottom left unless the superview IsFlipped, as in Cocoa.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSResponder : NSObject
	{
		public virtual NSResponder NextResponder { get { return null; } }

		// Unhandled events go up the responder chain: superview, then the window.
		public virtual void MouseDown(NSEvent theEvent) { if (NextResponder != null) NextResponder.MouseDown(theEvent); }
		public virtual void RightMouseDown(NSEvent theEvent) { if (NextResponder != null) NextResponder.RightMouseDown(theEvent); }
		public virtual void MouseUp(NSEvent theEvent) { if (NextResponder != null) NextResponder.MouseUp(theEvent); }
		public virtual void RightMouseUp(NSEvent theEvent) { if (NextResponder != null) NextResponder.RightMouseUp(theEvent); }
		public virtual void MouseMoved(NSEvent theEvent) { if (NextResponder != null) NextResponder.MouseMoved(theEvent); }
		public virtual void MouseDragged(NSEvent theEvent) { if (NextResponder != null) NextResponder.MouseDragged(theEvent); }
		public virtual void RightMouseDragged(NSEvent theEvent) { if (NextResponder != null) NextResponder.RightMouseDragged(theEvent); }
		public virtual void KeyDown(NSEvent theEvent) { if (NextResponder != null) NextResponder.KeyDown(theEvent); }
		public virtual void KeyUp(NSEvent theEvent) { if (NextResponder != null) NextResponder.KeyUp(theEvent); }
		public virtual void FlagsChanged(NSEvent theEvent) { if (NextResponder != null) NextResponder.FlagsChanged(theEvent); }
	}

	public class NSView : NSResponder
	{
		RectangleF MyFrame;
		NSView MySuperview;
		readonly List<NSView> MySubviews = new List<NSView>();
		internal NSWindow HostWindow;
		bool MyHidden;

		public NSView() {}
		public NSView(RectangleF frameRect) { MyFrame = frameRect; }

		public virtual RectangleF Frame
		{
			get { return MyFrame; }
			set
			{
				if (MyFrame == value) return;
				Redisplay();
				MyFrame = value;
				Redisplay();
			}
		}

		public RectangleF Bounds { get { return new RectangleF(PointF.Empty, MyFrame.Size); } }
		public void SetFrameOrigin(PointF newOrigin) { Frame = new RectangleF(newOrigin, MyFrame.Size); }
		public void SetFrameSize(SizeF newSize) { Frame = new RectangleF(MyFrame.Location, newSize); }

		public NSView Superview { get { return MySuperview; } }
		public NSWindow Window { get { return MySuperview != null ? MySuperview.Window : HostWindow; } }
		public override NSResponder NextResponder { get { return MySuperview != null ? MySuperview : (NSResponder)Window; } }
		public virtual bool IsFlipped { get { return false; } }

		public bool Hidden
		{
			get { return MyHidden; }
			set
			{
				if (MyHidden == value) return;
				MyHidden = value;
				if (MySuperview != null) MySuperview.Redisplay();
			}
		}

		public void AddSubview(NSView aView)
		{
			aView.RemoveFromSuperview();
			aView.MySuperview = this;
			MySubviews.Add(aView);
			aView.Redisplay();
		}

		public void RemoveFromSuperview()
		{
			if (MySuperview == null) return;
			Redisplay();
			MySuperview.MySubviews.Remove(this);
			MySuperview = null;
		}

		/// <summary>The deepest visible view holding the point, given in the superview's coordinates.</summary>
		public virtual NSView HitTest(PointF aPoint)
		{
			if (MyHidden || !MyFrame.Contains(aPoint)) return null;
			PointF Local = FromSuperview(aPoint);
			for (int I = MySubviews.Count - 1; I >= 0; I--)
			{
				NSView Hit = MySubviews[I].HitTest(Local);
				if (Hit != null) return Hit;
			}
			return this;
		}

		public virtual void DrawRect(RectangleF dirtyRect) {}

		/// <summary>Draws the rectangle (in this view's coordinates) now.</summary>
		public void DisplayRect(RectangleF rect)
		{
			if (Window != null) Window.InvalidateClient(ViewRectToClient(rect), true);
		}

		public void DisplayRectIgnoringOpacity(RectangleF rect)
		{
			DisplayRect(rect);
		}

		void Redisplay()
		{
			if (Window != null && !MyHidden) Window.InvalidateClient(ViewRectToClient(Bounds), false);
		}

		bool FlipsAgainstSuperview { get { return IsFlipped != (MySuperview != null && MySuperview.IsFlipped); } }

		PointF FromSuperview(PointF P)
		{
			float Dy = P.Y - MyFrame.Y;
			return new PointF(P.X - MyFrame.X, FlipsAgainstSuperview ? MyFrame.Height - Dy : Dy);
		}

		/// <summary>A point of this view in the Form's client area (origin top left, as WinForms).</summary>
		internal PointF ViewToClient(PointF P)
		{
			NSView V = this;
			while (true)
			{
				P = new PointF(V.MyFrame.X + P.X, V.MyFrame.Y + (V.FlipsAgainstSuperview ? V.MyFrame.Height - P.Y : P.Y));
				if (V.MySuperview == null) return new PointF(P.X, V.MyFrame.Height - P.Y);
				V = V.MySuperview;
			}
		}

		internal RectangleF ViewRectToClient(RectangleF R)
		{
			PointF A = ViewToClient(R.Location), B = ViewToClient(new PointF(R.Right, R.Bottom));
			return RectangleF.FromLTRB(Math.Min(A.X, B.X), Math.Min(A.Y, B.Y), Math.Max(A.X, B.X), Math.Max(A.Y, B.Y));
		}

		/// <summary>
		/// Draws this view and its subviews where they meet the dirty area (client coordinates), each
		/// clipped to its superview, with NSGraphicsContext.CurrentContext drawing in its own coordinates.
		/// </summary>
		internal void PaintTree(Graphics G, RectangleF Dirty, RectangleF ParentVisible)
		{
			if (MyHidden) return;
			RectangleF Visible = RectangleF.Intersect(ViewRectToClient(Bounds), ParentVisible);
			RectangleF Area = RectangleF.Intersect(Visible, Dirty);
			if (Area.Width <= 0 || Area.Height <= 0) return;
			PointF Origin = ViewToClient(PointF.Empty);
			float Sy = ViewToClient(new PointF(0, 1)).Y - Origin.Y;
			GraphicsState State = G.Save();
			NSGraphicsContext Old = NSGraphicsContext.CurrentContext;
			try
			{
				G.ResetTransform();
				G.SetClip(Area, CombineMode.Intersect);
				G.Transform = new Matrix(1, 0, 0, Sy, Origin.X, Origin.Y);
				RectangleF Local = new RectangleF(Area.X - Origin.X, Sy > 0 ? Area.Y - Origin.Y : Origin.Y - Area.Bottom, Area.Width, Area.Height);
				NSGraphicsContext.CurrentContext = new NSGraphicsContext(G, IsFlipped);
				DrawRect(Local);
			}
			finally
			{
				NSGraphicsContext.CurrentContext = Old;
				G.Restore(State);
			}
			foreach (NSView Sub in MySubviews.ToArray()) Sub.PaintTree(G, Dirty, Visible);
		}
	}
}
