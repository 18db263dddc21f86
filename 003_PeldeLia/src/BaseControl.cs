/*
 * Adapts an AppKit view to a Windows Forms style control. Integer position and size properties
 * read and write the view's Frame. AppKit mouse events are turned into top-left-based points by
 * HostPointToView and passed as HCMouseEvent values to the empty virtual OnBase* hooks. DrawRect
 * wraps the current graphics context in an HCGraphics and calls OnBasePaint, so subclasses add
 * behaviour by overriding these hooks.
 */
using System;
using System.Drawing;
using PeldeLia.Utilities;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Keys = System.Windows.Forms.Keys;
using ControlStyles = System.Windows.Forms.ControlStyles;

namespace PeldeLia
{
	public class BaseControl : NSView, IControl
	{
		/// <summary>
		/// Shared by every instance; CreateGraphics draws into this 1x1 image rather than onto any
		/// view.
		/// </summary>
		private static HCImage B = new HCImage(1, 1);
		private BaseControls MyControls;
		public HCColor BackColor = HCColors.Transparent;
		public HCColor ForeColor = HCColors.Black;
		private HCCursor MyCursor;
		private bool MyVisible = true;

		public BaseControl()
		{
			MyControls = new BaseControls(this);
		}

		/// <summary>
		/// Returning true puts the view's origin at the top-left with Y growing downward, matching
		/// the Left and Top properties below.
		/// </summary>
		public override bool IsFlipped
		{
			get
			{
				return true;
			}
		}

		public void SetStyle(ControlStyles NewStyle, bool Value)
		{

		}

		void IControl.Dispose()
		{
			base.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
		}

		public BaseControls Controls
		{
			get
			{
				return MyControls;
			}
		}

		public HCCursor Cursor
		{
			get
			{
				return MyCursor;
			}
			set
			{
				if (MyCursor != value)
				{
					MyCursor = value;
				}
			}
		}

		/// <summary>
		/// Converts between Bounds, which is relative to the superview, and coordinates relative to
		/// the form's InnerBounds; with no form, Bounds passes through unchanged. For example,
		/// InnerBounds.Left 10 and Bounds.Left 50 read back as 40, and setting 40 stores 50.
		/// </summary>
		public HCRectangle AdjustedBounds
		{
			get
			{
				HCForm MyForm = FindForm();
				if (MyForm == null)
				{
					return Bounds;
				}
				HCRectangle Temp = Bounds;
				return new HCRectangle(Temp.Left - MyForm.InnerBounds.Left, Bounds.Top - MyForm.InnerBounds.Top, Bounds.Width, Bounds.Height);
			}
			set
			{
				HCForm MyForm = FindForm();
				if (MyForm == null)
				{
					Bounds = value;
				}
				else
				{
					Bounds = new HCRectangle(MyForm.InnerBounds.Left + value.Left, MyForm.InnerBounds.Top + value.Top, value.Width, value.Height);
				}
			}
		}



		/// <summary>
		/// Returns null when the view is in no window; the cast throws if the window is not an
		/// HCForm.
		/// </summary>
		public HCForm FindForm()
		{
			return (HCForm)Window;
		}

		public bool Visible
		{
			get
			{
				return MyVisible;
			}
			set
			{
				MyVisible = value;
				// Hidden is kept opposite to MyVisible; both start as a new view does, shown.
				Hidden = !value;
			}
		}

		public HCGraphics CreateGraphics()
		{
			return HCGraphics.FromImage(B);
		}

		/// <summary>
		/// This is the whole frame size, with nothing subtracted; the setter goes through Size, so
		/// OnResize fires.
		/// </summary>
		public HCSize ClientSize
		{
			get
			{
				return new HCSize(Width, Height);
			}
			set
			{
				Size = value;
			}
		}

		public override void MouseMoved(NSEvent theEvent)
		{
			HCPointD P = HostPointToView(theEvent.LocationInWindow);
			OnBaseMouseMove(new HCMouseEvent((int)P.X, (int)P.Y, MouseButtons.None, 0));
		}

		/// <summary>
		/// Walks up from this view through every superview, subtracting each frame's left from X
		/// and adding each frame's top to Offset. Height ends as the frame height of the outermost
		/// ancestor that implements ICustomView. Window Y counts up from the bottom, so it is
		/// flipped: Height 500, event Y 400 and Offset 30 give 500 - 400 - 30 = 70. With no such
		/// ancestor, Height stays 0.
		/// </summary>
		protected HCPointD HostPointToView(PointF P)
		{
			NSView V = this;
			float Height = 0;
			float Offset = 0;
			while (V != null)
			{
				P.X = P.X - V.Frame.Left;
				Offset += V.Frame.Top;
				V = V.Superview;
				if (V is ICustomView)
				{
					Height = V.Frame.Height;
				}
			}

			P.Y = Height - P.Y - Offset;

			return new HCPointD(P.X, P.Y);
		}

		/// <summary>
		/// A press with Control held is reported as a right-button down. Otherwise a single click
		/// is a left down, a second click calls only OnDoubleClick, and higher click counts send
		/// nothing.
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
			HCPointD P = HostPointToView(theEvent.LocationInWindow);
			if (KeyboardInfo.IsPressed(Keys.ControlKey))
			{
				OnBaseMouseDown(new HCMouseEvent((int)P.X, (int)P.Y, MouseButtons.Right, 0));
			}
			else
			{
				if (theEvent.ClickCount == 1)
				{
					OnBaseMouseDown(new HCMouseEvent((int)P.X, (int)P.Y, MouseButtons.Left, 0));
				}
				else if (theEvent.ClickCount == 2)
				{
					OnDoubleClick(null);
				}
			}
		}

		public override void RightMouseDown(NSEvent theEvent)
		{
			HCPointD P = HostPointToView(theEvent.LocationInWindow);
			OnBaseMouseDown(new HCMouseEvent((int)P.X, (int)P.Y, MouseButtons.Right, 0));
		}

		/// <summary>
		/// Uses the same Control-key test as MouseDown, so a Control-click's release also reports
		/// the right button.
		/// </summary>
		public override void MouseUp(NSEvent theEvent)
		{
			HCPointD P = HostPointToView(theEvent.LocationInWindow);
			if (KeyboardInfo.IsPressed(Keys.ControlKey))
			{
				OnBaseMouseUp(new HCMouseEvent((int)P.X, (int)P.Y, MouseButtons.Right, 0));
			}
			else
			{
				OnBaseMouseUp(new HCMouseEvent((int)P.X, (int)P.Y, MouseButtons.Left, 0));
			}
		}

		public override void RightMouseUp(NSEvent theEvent)
		{
			HCPointD P = HostPointToView(theEvent.LocationInWindow);
			OnBaseMouseUp(new HCMouseEvent((int)P.X, (int)P.Y, MouseButtons.Right, 0));
		}

		protected virtual void OnDoubleClick(EventArgs e)
		{

		}


		protected virtual void OnMouseLeave(EventArgs e)
		{

		}

		protected virtual void OnMouseEnter(EventArgs e)
		{

		}

		protected virtual void OnBaseMouseMove(HCMouseEvent e)
		{

		}

		protected virtual void OnBaseMouseDown(HCMouseEvent e)
		{

		}

		protected virtual void OnBaseMouseUp(HCMouseEvent e)
		{

		}


		/// <summary>
		/// Empty dirty rectangles are skipped. The rectangle's floats are truncated to ints for
		/// both the clip and OnBasePaint. An exception from painting is logged with a stack trace
		/// and passed to HCSafeThread.SendError instead of leaving DrawRect.
		/// </summary>
		public override void DrawRect(RectangleF dirtyRect)
		{
			if (dirtyRect.Width > 0 && dirtyRect.Height > 0)
			{
				try
				{
					HCGraphics Canvas = new HCGraphics(NSGraphicsContext.CurrentContext);
					Canvas.ClipRectangle(new HCRectangle((int)dirtyRect.Left, (int)dirtyRect.Top, (int)dirtyRect.Width, (int)dirtyRect.Height), GraphicsClipTypes.Intersect);
					OnBasePaint(Canvas, new HCRectangle((int)dirtyRect.Left, (int)dirtyRect.Top, (int)dirtyRect.Width, (int)dirtyRect.Height));
					Canvas.Dispose();
				}
				catch (Exception E)
				{
					Tools.WriteLine("Error " + GetType() + " " + new System.Diagnostics.StackTrace());
					HCSafeThread.SendError(E);
				}
			}
		}

		protected virtual void OnBasePaint(HCGraphics Canvas, HCRectangle ClipRectangle)
		{

		}

		/// <summary>
		/// DisplayRect redraws the whole frame at once rather than marking it for later; zero-sized
		/// views are skipped.
		/// </summary>
		public void Invalidate()
		{
			if (Frame.Width > 0 && Frame.Height > 0)
			{
				this.DisplayRect(new RectangleF(0, 0, (int)Frame.Width, (int)Frame.Height));
			}
		}

		protected virtual void OnResize(EventArgs e)
		{

		}

		/// <summary>
		/// Only the size setters (Width, Height, Bounds, Size) call OnResize; Left, Top and
		/// Location move the view without it.
		/// </summary>
		public int Left
		{
			get
			{
				return (int)Frame.Left;
			}
			set
			{
				SetFrameOrigin(new PointF(value, Frame.Y));
			}
		}

		public int Top
		{
			get
			{
				return (int)Frame.Top;
			}
			set
			{
				SetFrameOrigin(new PointF(Frame.X, value));
			}
		}

		public int Width
		{
			get
			{
				return (int)Frame.Width;
			}
			set
			{
				SetFrameSize(new SizeF(value, Frame.Height));
				OnResize(null);
			}
		}

		public int Height
		{
			get
			{
				return (int)Frame.Height;
			}
			set
			{
				SetFrameSize(new SizeF(Frame.Width, value));
				OnResize(null);
			}
		}

		public HCRectangle Bounds
		{
			get
			{
				return new HCRectangle(Left, Top, Width, Height);
			}
			// Origin and size are both set before a single OnResize, so overrides see the final
			// frame.
			set
			{
				SetFrameOrigin(new PointF(value.X, value.Y));
				SetFrameSize(new SizeF(value.Width, value.Height));
				OnResize(null);
			}
		}

		public HCSize Size
		{
			get
			{
				return new HCSize(Width, Height);
			}
			set
			{
				SetFrameSize(new SizeF(value.Width, value.Height));
				OnResize(null);
			}
		}

		public HCPoint Location
		{
			get
			{
				return new HCPoint(Left, Top);
			}
			set
			{
				SetFrameOrigin(new PointF(value.X, value.Y));
			}
		}

		public bool InvokeRequired
		{
			get
			{
				return false;
			}
		}

		public void Invoke(object Temp)
		{

		}
	}
}
