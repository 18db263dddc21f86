/*
 * Wraps a Cocoa window in a WinForms-style form that subclasses extend by overriding protected
 * OnBase* hooks. The constructor builds a flipped CustomView inside the content view, hosts child
 * controls through Controls, and wires the resize, key-status, zoom and close callbacks. Incoming
 * events pass through SendEvent, which keeps KeyboardInfo's pressed-key set current, and then
 * through the mouse and key overrides, which turn Cocoa's bottom-up Y into top-down client Y
 * before calling the hooks. Painting runs the other way: Invalidate redraws the inner view, and
 * its DrawRect calls OnBasePaint. ShowDialog pumps a modal session until the window hides, and
 * OnResign ends that session.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;

using MonoMac;
using MonoMac.Foundation;
using MonoMac.AppKit;

using PeldeLia.Menus;
using PeldeLia.Utilities;
using Keys = System.Windows.Forms.Keys;

namespace PeldeLia
{
	public class HCBaseForm : NSWindow
	{		
		/// <summary>
		/// Shared by every form and passed as the sender to MakeKeyAndOrderFront, Miniaturize,
		/// PerformClose and PerformZoom; it stays null until the application assigns
		/// CurrentAppDelegate.
		/// </summary>
		private static NSApplicationDelegate MyCurrentAppDelegate = null;
		/// <summary>
		/// Set by MakeKeyWindow and DoActivate and not cleared when a window resigns, so ActiveForm
		/// and Focused report the last window activated.
		/// </summary>
		private static HCBaseForm MyActiveWindow = null;
		public bool MyShowIcon = true;
		/// <summary>
		/// One-pixel image shared by all forms; CreateGraphics draws into it, so anything drawn
		/// through that graphics object never reaches the window.
		/// </summary>
		private static HCImage B=new HCImage(1,1);
		public bool IsDisposed;
		public BaseControls Controls;
		/// <summary>
		/// Pending drag stored by DoDragDrop; MouseDragged reports it through OnBaseDragOver, and
		/// MouseUp hands it to OnBaseDragDrop and then clears it.
		/// </summary>
		private HCDragEvent MyDrag;
		private HCControl MyDragScroll;
		/// <summary>
		/// Window bounds saved when Fullscreen is turned on and restored when it is turned off.
		/// </summary>
		private HCRectangle OldBounds=new HCRectangle();
		private CustomView _innerControl;
		
		/// <summary>
		/// Records the creating thread for InvokeRequired, so the form must be built on the UI
		/// thread for that check to hold. The style always has a title bar and close button;
		/// Sizeable and Minimizable add resizing and minimizing. ReleasedWhenClosed is false, so a
		/// close only hides the window and the object stays usable for Show, ShowDialog and the
		/// IsVisible loop.
		/// </summary>
		public HCBaseForm(bool Sizeable,bool Minimizable)
		{
			MyMainThread = Thread.CurrentThread;
			_innerControl=new CustomView(this);
			Controls=new BaseControls(_innerControl);
			NSWindowStyle A = NSWindowStyle.Titled | NSWindowStyle.Closable;
			if (Sizeable==true) A|=NSWindowStyle.Resizable;
			if (Minimizable==true) A|=NSWindowStyle.Miniaturizable;
			this.StyleMask=A;
			this.DidResignKey+=new EventHandler(OnResign);
			this.DidBecomeKey+=new EventHandler(OnBecome);

			this.DidResize+=new EventHandler (MyOnResize);
			this.IsOpaque=true;
			this.DisableCursorRects();
			
			// The inner view is added under the content view rather than replacing it, so Bounds
			// and Size must resize it by hand.
			this.ContentView.AddSubview(_innerControl);
			this.WillUseStandardFrame=UseStandardFrame;
			this.ShouldZoom=NSAllowZoom;
			this.AcceptsMouseMovedEvents=true;
			this.ReleasedWhenClosed=false;
			this.WindowShouldClose=ShouldClose;
		}
		
		public event EventHandler Disposed;
		public event VObject OnClosed;

		/// <summary>
		/// Cocoa calls this before closing. A subclass vetoes the close by setting Cancel in
		/// OnBaseClosing; OnClosed fires only when the close goes ahead, and the return value tells
		/// Cocoa whether to close.
		/// </summary>
		bool ShouldClose(NSObject Object)
		{
			HCCancelEvent CE=new HCCancelEvent();
			OnBaseClosing(CE);
			
			if (CE.Cancel==false)
			{
				if (OnClosed!=null)
				OnClosed(this);
			} 
			return !CE.Cancel;
		}
		
		public virtual void OnBaseClosing(HCCancelEvent e)
		{
			
		}
		
		/// <summary>
		/// The sender argument is ignored in favour of the shared delegate; OnShown runs after
		/// every ordering to front, including through Show.
		/// </summary>
		public override void MakeKeyAndOrderFront (MonoMac.Foundation.NSObject sender)
		{
			base.MakeKeyAndOrderFront(CurrentAppDelegate);
			OnShown(new EventArgs());
		}

		public static MonoMac.AppKit.NSApplicationDelegate CurrentAppDelegate
		{
			get { return MyCurrentAppDelegate; }
			set { MyCurrentAppDelegate = value; }
		}

		public string Text
		{
			get { return Title; }
			set
			{
				// Null becomes an empty string; any exception from setting Title is swallowed and
				// leaves the old title in place.
				if (value==null) value=string.Empty;
				try
				{
					Title=value;
				} catch {}
			}
		}
		
		public BaseControl ActiveControl
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public override void MakeKeyWindow ()
		{
			// Recording the window before the base call means ActiveForm already points here while
			// Cocoa makes it key.
			MyActiveWindow=this;
			base.MakeKeyWindow ();
		}
		
		public static HCBaseForm ActiveForm
		{
			get 
			{
				return MyActiveWindow;
			}
		}

		public void Minimize()
		{
			Miniaturize (CurrentAppDelegate);
		}

		/// <summary>
		/// Runs for every event sent to this window. Key down and up add the key to KeyboardInfo
		/// only while the event is dispatched, so KeyDown and KeyUp see it in GetKeys, then remove
		/// it and return without reaching the dispatch at the end. FlagsChanged tracks modifiers: a
		/// press adds the key and offers the whole set to OnBaseCmdKeyPressed, and a release
		/// removes it.
		/// </summary>
		public override void SendEvent (NSEvent theEvent)
		{
			switch (theEvent.Type)
			{
			case NSEventType.KeyDown:
			case NSEventType.KeyUp:
					KeyboardInfo.AddKey(HCConvert.FromEvent(theEvent.KeyCode,theEvent.ModifierFlags));
					base.SendEvent (theEvent);
					KeyboardInfo.RemoveKey(HCConvert.FromEvent(theEvent.KeyCode,theEvent.ModifierFlags));
				 return;
				
			case NSEventType.FlagsChanged:
				{
					Keys K=HCConvert.FromEvent(theEvent.KeyCode,theEvent.ModifierFlags);
					
					if (HCConvert.IsPressing(K,theEvent.ModifierFlags))
					{
						KeyboardInfo.AddKey (K);
						OnBaseCmdKeyPressed(KeyboardInfo.GetKeys());
					} else {
						KeyboardInfo.RemoveKey (K);
					}
				}
				break;


				
			case NSEventType.LeftMouseDown: 
			case NSEventType.RightMouseDown: 
				// Window Y grows upward, so a Y above the content height lies in the title bar;
				// with content 400 high, a click at Y 410 calls TitlebarClicked before normal
				// dispatch.
				if (theEvent.LocationInWindow.Y>this.ContentView.Bounds.Height)
				{
					TitlebarClicked ();
				}
				break;
			}
			base.SendEvent (theEvent);
		}
		
		public void Close()
		{
			PerformClose(CurrentAppDelegate);

		}
		
		/// <summary>
		/// Only stores the drag; nothing is reported until the next MouseDragged or MouseUp.
		/// </summary>
		public void DoDragDrop(object Drag,DragDropEffects Effect)
		{
			MyDragScroll=null;
			MyDrag=new HCDragEvent(Drag,Effect);
		}
		
		public void DoDragDrop(object Drag,DragDropEffects Effect,HCControl DragScroll)
		{
			// While the drag is pending, DragScroll receives left-button drag events in its own
			// coordinates.
			MyDragScroll = DragScroll;
			MyDrag=new HCDragEvent(Drag,Effect);
		}
		
		HCCursor MyCursor;

		public HCCursor Cursor
		{
			get
			{
				return MyCursor;
			}
			set 
			{
				// NSCursor.Set runs only when the value changes, so if the cursor was changed
				// elsewhere, assigning the same value again won't restore it.
				if (MyCursor!=value)
				{
					MyCursor=value;
					switch (value)
					{
					case HCCursor.Arrow: MonoMac.AppKit.NSCursor.ArrowCursor.Set();
						break;
					case HCCursor.Cross: MonoMac.AppKit.NSCursor.CrosshairCursor.Set();
						break;
					case HCCursor.Hand: MonoMac.AppKit.NSCursor.PointingHandCursor.Set();
						break;
					case HCCursor.IBeam: MonoMac.AppKit.NSCursor.IBeamCursor.Set();
						break;
					case HCCursor.HSplit: MonoMac.AppKit.NSCursor.ResizeUpDownCursor.Set();
						break;
					// Shapes that have no built-in NSCursor come from ImageManager.
					case HCCursor.SizeAll: PeldeLia.Utilities.ImageManager.GetSizeAllCursor().Set();
						break;
					case HCCursor.SizeNESW: PeldeLia.Utilities.ImageManager.GetSizeSWNECursor().Set();
						break;
					case HCCursor.SizeNS: PeldeLia.Utilities.ImageManager.GetSizeNSCursor().Set();
						break;	
					case HCCursor.SizeNWSE: PeldeLia.Utilities.ImageManager.GetSizeNWSECursor().Set();
						break;
					case HCCursor.SizeWE: PeldeLia.Utilities.ImageManager.GetSizeWECursor().Set();
						break;
					case HCCursor.DragCopy: PeldeLia.Utilities.ImageManager.GetDragCopyCursor().Set();
						break;
					case HCCursor.DragNone: PeldeLia.Utilities.ImageManager.GetDragNoneCursor().Set();
						break;
					case HCCursor.None: PeldeLia.Utilities.ImageManager.GetNoneCursor().Set();
						break;
					case HCCursor.VSplit: MonoMac.AppKit.NSCursor.ResizeLeftRightCursor.Set();
						break;
					case HCCursor.WaitCursor: MonoMac.AppKit.NSCursor.ArrowCursor.Set();
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Zooming is allowed only while the window is resizable.
		/// </summary>
		bool NSAllowZoom(NSWindow window, RectangleF newFrame)
		{
			return AllowResize;
		}
		
		public bool AllowResize
		{
			get 
			{
				return ((this.StyleMask & NSWindowStyle.Resizable)==NSWindowStyle.Resizable);
			}
			set
			{
				if (value) this.StyleMask|=NSWindowStyle.Resizable;
				else this.StyleMask&=~NSWindowStyle.Resizable;
			}
		}
		/// <summary>
		/// MyOldFrame holds the centred frame to return to after un-maximizing; MyNewFrame is the
		/// last standard frame handed to Cocoa.
		/// </summary>
		private RectangleF MyNewFrame=new RectangleF();
		private RectangleF MyOldFrame=new RectangleF();
		
		/// <summary>
		/// Cocoa asks for the standard frame when zooming. A window that spans the screen's width
		/// from its left edge counts as maximized and gets the stored frame back; otherwise its
		/// current size is recorded centred on the screen and the whole screen frame is returned.
		/// With a 1440x900 screen at 0,0 and an 800x600 window, the restore frame becomes
		/// (320,150,800,600) and the target becomes (0,0,1440,900). During a live resize, the last
		/// answer is reused.
		/// </summary>
		RectangleF UseStandardFrame(NSWindow window, RectangleF newFrame)
		{
			if (InLiveResize==false)
			{
				if ((Frame.Width==Screen.Frame.Width)&&
				    (Frame.Left==Screen.Frame.Left))
				{
					// back to normal
					MyNewFrame=MyOldFrame;
				} else {
					// max
					MyOldFrame=new RectangleF(
						Screen.Frame.Left + (Screen.Frame.Width - Frame.Width)/2,
						Screen.Frame.Top + (Screen.Frame.Height - Frame.Height)/2,
					    this.Frame.Width,this.Frame.Height);
					MyNewFrame=Screen.Frame;
				}
			}
			return MyNewFrame;
		}
		/// <summary>
		/// Always reports false and ignores assignment, so the resize grip isn't shown.
		/// </summary>
		public override bool ShowsResizeIndicator 
		{
			get
			{
				return false;
			}
			set
			{
				
			}
		}

		/// <summary>
		/// Runs on DidResize and after the Bounds and Size setters, with null arguments in the
		/// latter case. It first syncs the inner view to the content size through ClientSize, then
		/// calls OnResize; exceptions from subclasses go to SendError instead of escaping into
		/// Cocoa.
		/// </summary>
		void MyOnResize (object Sender, EventArgs e)
		{
			ClientSize=new HCSize(ContentView.Bounds.Size);
			try
			{
				OnResize(e);
			} catch (Exception ex)
			{
				HCSafeThread.SendError(ex);
			}
		}

		public void SetMaximize(bool Max)
		{
			Tools.WriteLine ("Zoom");
			// PerformZoom toggles, so it is called only when the current state differs from the
			// one requested.
			if (IsMaximized!=Max)
				PerformZoom(CurrentAppDelegate);

		}
		
		/// <summary>
		/// Uses the same full-width, left-edge test as UseStandardFrame, so both agree on what
		/// counts as maximized; a minimized window, or one with no screen, reports false.
		/// </summary>
		public bool IsMaximized
		{
			get 
			{
				if (Screen==null)
				{
					return false;
				}
				return (Frame.Width==Screen.Frame.Width)&&
					(Frame.Left==Screen.Frame.Left)&&
					!IsMiniaturized;
			}
		}
		
		public bool IsNormal
		{
			get 
			{
				return !IsZoomed&&!IsMiniaturized;
			}
		}
		
		private bool MyFullscreen=false;
		
		public bool Fullscreen
		{
			get
			{
				return MyFullscreen;
			}
			// Turning on hides the menu bar and Dock, saves Bounds, adds the full-screen style and
			// stretches the window to the screen frame. Turning off restores the bounds first and
			// then flips the style bit and options with XOR, which clears them because turning on
			// set them; the change guard keeps on and off paired.
			set 
			{
				if (MyFullscreen!=value)
				{
					MyFullscreen=value;
					if (value==true)
					{
						NSApplication.SharedApplication.PresentationOptions|=NSApplicationPresentationOptions.AutoHideMenuBar|NSApplicationPresentationOptions.AutoHideDock;
						OldBounds=this.Bounds;
						this.StyleMask|=NSWindowStyle.FullScreenWindow;
						this.Bounds=new HCRectangle((int) this.Screen.Frame.Left,(int) Screen.Frame.Top,(int)Screen.Frame.Width,(int)Screen.Frame.Height);
					} else {
						this.Bounds=OldBounds;
						this.StyleMask^=NSWindowStyle.FullScreenWindow;
						NSApplication.SharedApplication.PresentationOptions^=NSApplicationPresentationOptions.AutoHideMenuBar|NSApplicationPresentationOptions.AutoHideDock;
						
					}
				}
			}
		}
		
		private bool MyCenterParent=false;
		
		/// <summary>
		/// Only sets a flag, which ShowDialog(HCBaseForm) reads when placing the window; nothing
		/// here resets it.
		/// </summary>
		public void CenterParent()
		{
			MyCenterParent=true;	
		}

		protected virtual void OnShown(EventArgs e)
		{
			
		}
		protected virtual void OnClosing(CancelEventArgs e)
		{
			
		}
		protected virtual void OnDoubleClick(EventArgs e) {}
		protected virtual void OnMouseLeave(EventArgs e) {}
		protected virtual void OnDragLeave(EventArgs e) {}
		
		/// <summary>
		/// Called from OnBecome; OnActivated receives null EventArgs.
		/// </summary>
		public void DoActivate()
		{
			MyActiveWindow=this;
			OnActivated(null);
		}
		
		public void DoDectivate()
		{
			OnDeactivate(null);
		}
		
		protected virtual void OnDeactivate(EventArgs e) {}
		protected virtual void OnActivated(EventArgs e) {}
		protected virtual void OnResize(EventArgs e)
		{
		}

		/// <summary>
		/// Reads the inner view's size. The setter ignores any size with a zero or negative side,
		/// and it resizes both the window content and the inner view only when the value differs
		/// from the outer frame's size.
		/// </summary>
		public HCSize ClientSize
		{
			get
			{
				return new HCSize(_innerControl.Frame.Size);
			}
			set
			{
				if ((value.Width>0)&&(value.Height>0))
				{
					if ((value.Width!=Frame.Width)||(value.Height!=Frame.Height))
					{
						SetContentSize(new SizeF(value.Width,value.Height));
						_innerControl.Frame=new RectangleF(_innerControl.Frame.Location,value.ToWinSizeF());
					}
				}
			}
		}
		

		
		/// <summary>
		/// Returns true when the keys were consumed as a shortcut; KeyDown then skips the key-down
		/// and key-press hooks and remembers the keys in CmdKey.
		/// </summary>
		protected virtual bool OnBaseCmdKeyPressed(ShortcutKey keyData) {return false;}
		
		protected virtual void OnBaseMouseMove(HCMouseEvent e){}

		protected virtual void OnBaseMouseDown(HCMouseEvent e) {}
		protected virtual void OnBaseMouseUp(HCMouseEvent e) {}
		protected virtual void OnBaseMouseWheel(HCMouseEvent e) {}
		protected virtual void OnBasePaint(HCEvent RE) {}
		protected virtual void OnBaseDragEnter(HCDragEvent drgevent) {}
		
		protected virtual void OnBaseDragOver(HCDragEvent drgevent) {}
		protected virtual void OnBaseDragDrop(HCDragEvent drgevent) {}
		
		protected virtual void OnBaseKeyDown(HCKeyEvent e) {}
		protected virtual void OnBaseKeyUp(HCKeyEvent e) {}
		protected virtual void OnBaseKeyPress(HCKeyEvent e) {}
		
		protected virtual void TitlebarClicked()
		{
		}
		
		public DialogResult DialogResult
		{
			get {return MyResult;}
			set {MyResult=value;}
		}
		/// <summary>
		/// Defaults to Cancel; ShowDialog returns whatever value is assigned before the window
		/// hides.
		/// </summary>
		DialogResult MyResult=DialogResult.Cancel;
		
		/// <summary>
		/// Reads from Bounds but writes the frame origin directly, keeping the size, so no resize
		/// hook runs.
		/// </summary>
		public int Left
		{
			get 
			{
				return Bounds.Left;
			}
			set
			{
				SetFrameOrigin(new PointF(value,Frame.Y));
			}
		}
		
		public int Top
		{
			get
			{
				return Bounds.Top;
			}
			set
			{
				SetFrameOrigin(new PointF(Frame.X,value));
			}
		}
		
		public int Width
		{
			get { return Bounds.Width; }
			set 
			{
				// Goes through the Bounds setter, so the inner view is resized and OnResize runs.
				Bounds=new HCRectangle(Bounds.Left,Bounds.Top,value,Bounds.Height);
			}
		}
		
		public int Height
		{
			get { return Bounds.Height; }
			set 
			{
				Bounds=new HCRectangle(Bounds.Left,Bounds.Top,Bounds.Width,value);
			}
		}
		
		/// <summary>
		/// The frame is truncated to integers, so a width of 799.6 reads as 799. The setter
		/// redisplays the window, resizes the inner view to the new content view, and then calls
		/// MyOnResize directly.
		/// </summary>
		public HCRectangle Bounds
		{
			get 
			{
				return new HCRectangle((int)Frame.Left,(int) Frame.Top,(int)Frame.Width,(int) Frame.Height);
			}	
			set 
			{ 
				SetFrame (new RectangleF(value.Left,value.Top,value.Width,value.Height),true);
				_innerControl.SetFrameSize(ContentView.Frame.Size);
				MyOnResize(null,null);
				
			}
		}
		
		public HCSize Size
		{
			get
			{
				return Bounds.Size;
			}
			set 
			{
				// Keeps the current origin and otherwise follows the same steps as the Bounds
				// setter.
				SetFrame(new RectangleF(this.Frame.X,this.Frame.Y,value.Width,value.Height),true);
				_innerControl.SetFrameSize(ContentView.Frame.Size);
				MyOnResize(null,null);
			}
		}
		
		public HCPoint Location
		{
			get
			{
				return Bounds.Location;
			}
			set
			{
				SetFrameOrigin(new PointF(value.X,value.Y));
			}
		}
		
		public void Invalidate()
		{
			Invalidate(new HCRectangle(0,0,(int)_innerControl.Frame.Width,(int) _innerControl.Frame.Height));
		}

		/// <summary>
		/// DisplayRectIgnoringOpacity draws at once through the inner view's DrawRect instead of
		/// marking the area dirty; boxes with no area are skipped. The inner view is flipped, so
		/// Top counts down from the top of the client area.
		/// </summary>
		public void Invalidate(HCRectangle Box)
		{
			if ((Box.Width>0)&&(Box.Height>0))
			{
				_innerControl.DisplayRectIgnoringOpacity(new RectangleF(Box.Left ,Box.Top ,Box.Width ,Box.Height));
			}
		}
		
		/// <summary>
		/// Polls Rect every millisecond without end and redraws the area gathered since the last
		/// pass, clearing it first so later additions start a new area.
		/// </summary>
		void DrawLoop()
		{
			while (true)
			{
				Thread.Sleep(1);
				HCRectangle MyBox=Rect.GetBounds();
				if ((MyBox.Width>0)&&(MyBox.Height>0))
				{
					Rect.Clear();
					_innerControl.DisplayRectIgnoringOpacity(new RectangleF(MyBox.Left,MyBox.Top,MyBox.Width,MyBox.Height));
				}
			}
		}
		
		/// <summary>
		/// Makes one pass of the same redraw-and-clear step as DrawLoop.
		/// </summary>
		void TSDisplay()
		{
			HCRectangle MyBox=Rect.GetBounds();
			if ((MyBox.Width>0)&&(MyBox.Height>0))
			{
				Rect.Clear();
				_innerControl.DisplayRectIgnoringOpacity(new RectangleF(MyBox.Left,MyBox.Top,MyBox.Width,MyBox.Height));
			}
		}
		/// <summary>
		/// Gathers a bounding area to redraw, which DrawLoop and TSDisplay read and clear.
		/// </summary>
		private ExpandableRectangle Rect=new ExpandableRectangle();

		public HCSize MinimumSize
		{
			get { return MyMinimumSize; }
			set { MyMinimumSize=value; }
		}
		private HCSize MyMinimumSize=new HCSize(0,0);
		
		#region "TitleHeight and mouse pos "
		
		/// <summary>
		/// The outer frame height minus the content height, which is the title bar; for example,
		/// 622 minus 600 gives 22.
		/// </summary>
		int TitleHeight
		{
			get 
			{
				return (int) (Frame.Height - ContentView.Frame.Height);
			}
		}
		
		/// <summary>
		/// Subtracts the window origin and the title bar height. With Bounds at (100,50) and a
		/// 22-pixel title bar, the point (150,100) becomes (50,28).
		/// </summary>
		public HCPoint PointToClient(HCPoint P)
		{
			return new HCPoint(P.X-Bounds.Left,P.Y-Bounds.Top-TitleHeight);
		}
		
		public HCPoint PointToScreen(HCPoint P)
		{
			return new HCPoint(P.X + Bounds.Left, P.Y + Bounds.Top+TitleHeight);
		}
		#endregion
		
		/// <summary>
		/// Reads SystemInformation.CursorPosition, which MouseMoved and MouseDragged update on each
		/// event.
		/// </summary>
		public static HCPoint MousePosition
		{
			get 
			{
				return SystemInformation.CursorPosition;
			}
		}
		
		public bool TopMost
		{
			get 
			{
				return false;
			}
			set 
			{
			}
		}
		
		private bool MyAllowDrop=false;
		public bool AllowDrop
		{
			get 
			{
				return MyAllowDrop;
			}
			set
			{
				MyAllowDrop=value;
			}
		}

		#region "CreateGraphics() and forget it :)"
		
		public HCGraphics CreateGraphics()
		{            
			return HCGraphics.FromImage(B);
		}
		#endregion
		
		#region "Show/Hide/ShowDialog"
		/// <summary>
		/// Hides by performing a close, so ShouldClose runs and a subclass can cancel it; because
		/// the window isn't released, it can be shown again.
		/// </summary>
		public void Hide()
		{

			this.PerformClose(CurrentAppDelegate);
		}
		
		
		public void Show()
		{
			IsParent=false;
			this.MakeKeyAndOrderFront(CurrentAppDelegate);
		}

		/// <summary>
		/// Non-zero while a modal session started by ShowDialog is open; OnResign ends the session
		/// and sets this back to zero.
		/// </summary>
		IntPtr ModalSession=IntPtr.Zero;
		
		/// <summary>
		/// Starts a modal session and pumps it, plus one pass of the default run loop, until the
		/// window is no longer visible, then returns DialogResult. The session itself is ended in
		/// OnResign when the hidden window loses key status.
		/// </summary>
		public DialogResult ShowDialog()
		{
			IsParent=false;
			ModalSession=NSApplication.SharedApplication.BeginModalSession(this);
			OnShown(new EventArgs());
			do
			{
				NSApplication.SharedApplication.RunModalSession(ModalSession);
				NSRunLoop.Current.LimitDateForMode(NSRunLoopMode.Default);
			} while (this.IsVisible);
			return DialogResult;
		}
		
		public NSWindow Owner
		{
			get
			{
				return ParentWindow;
			}
		}
		
		/// <summary>
		/// Null falls back to the plain overload. Otherwise the dialog gets NewForm as its parent
		/// window. NewForm is flagged IsParent for the duration, so its own OnResign doesn't end a
		/// session when it loses key status to the dialog. With CenterParent the dialog is centred
		/// on a visible parent, or else on the screen: a parent at (100,100) of 800x600 places a
		/// 400x300 dialog at (300,250).
		/// </summary>
		public DialogResult ShowDialog(HCBaseForm NewForm)
		{
			if (NewForm==null) return ShowDialog();
			IsParent=false;
			
			if (ParentWindow!=NewForm)
			{
				ParentWindow=NewForm;
				Invalidate();
			}
			NewForm.IsParent=true;
			ModalSession=NSApplication.SharedApplication.BeginModalSession(this);
			if (MyCenterParent)
			{
				if (NewForm.Visible)
				{
					Location=new HCPoint(NewForm.Left+(NewForm.Width-Width)/2,NewForm.Top+(NewForm.Height-Height)/2);
				} else {
					Location=new HCPoint((int) (Screen.Frame.Width-Width)/2,(int) (Screen.Frame.Height-Height)/2);
				}
			}
			OnShown(new EventArgs());
			do
			{
				NSApplication.SharedApplication.RunModalSession(ModalSession);
				NSRunLoop.Current.LimitDateForMode(NSRunLoopMode.Default);
			} while (this.IsVisible);
			NewForm.IsParent=false;
			
			return DialogResult;

		}
		
		#endregion
		


		
		#region "IsParent
		public bool IsParent
		{
			get {return MyIsParent;}
			set {MyIsParent=value;}
		}
		private bool MyIsParent=false;
		#endregion
		/// <summary>
		/// Gaining or losing key status clears the tracked keys and any remembered shortcut,
		/// because key-up events for keys released in another window never arrive here.
		/// </summary>
		private void OnBecome (object Sender,EventArgs e)
		{
			KeyboardInfo.ClearKeys();
			CmdKey=new ShortcutKey();
			this.DoActivate();
		}
		
		private void OnResign(object Sender,EventArgs e)
		{
			KeyboardInfo.ClearKeys();
			CmdKey=new ShortcutKey();
			this.DoDectivate();
			// Ends the modal session only when this window is hidden, isn't the parent of an open
			// dialog and actually holds a session; this ends ShowDialog's session for good.
			if ((IsVisible==false)&&(IsParent==false)&&(this.ModalSession!=IntPtr.Zero))
			{
				Tools.WriteLine ("End "+Title);
				NSApplication.SharedApplication.EndModalSession(ModalSession);
				ModalSession=IntPtr.Zero;
			}
		}
		
		
		

		
		#region "Cursors
		
		/// <summary>
		/// Gets and sets the Mouse cursor when the program isn't dragging and when
		/// no controls are visible over the mouse's cursor position.
		/// </summary>
		public HCCursor DefaultCursor {
			// Only stores the value; unlike Cursor, it doesn't call NSCursor.Set.
			get { return MyDefaultCursor; } 
			set 
			{ 
				if (MyDefaultCursor!=value)
				{
					MyDefaultCursor=value;
					
				}
			}
		}
		
		private HCCursor MyDefaultCursor;
		#endregion
		
		public void BringToFront()
		{}
		
		public bool Focused
		{
			get {return MyActiveWindow==this;}
		}
		
		/// <summary>
		/// The shortcut consumed by the last KeyDown. KeyUp skips OnBaseKeyUp for that same key, so
		/// a shortcut gives no stray key-up. It is reset when the window gains or loses key status
		/// and by any key-down that isn't a shortcut.
		/// </summary>
		private ShortcutKey CmdKey=new ShortcutKey();
		
		

		#region "has icon"
		/// <summary>
		/// determines if there is an icon to display in the titlebar
		/// </summary>
		public bool ShowIcon
		{
			get {return MyShowIcon;}
			set {MyShowIcon=value;}
		}
		
		private HCIcon MyIcon;
		public HCIcon Icon
		{
			get { return MyIcon; }
			set { MyIcon=value; }
		}
		
		#endregion
		#region "BaseWindow"


		/// <summary>
		/// The view found under the pointer by the last MouseMoved; MouseDragged reuses it instead
		/// of hit-testing again.
		/// </summary>
		private NSView CurrentMouseMove=null;

		private readonly Thread MyMainThread;
		public bool InvokeRequired {
			get{ return (Thread.CurrentThread!=MyMainThread);}
		}
		
		public bool Visible
		{ 
			get { return this.IsVisible;}
			set { this.IsVisible=value; }
		}



		public virtual void Refresh()
		{
				
		}
		
		public void Invoke(Delegate MyInvoke)
		{
			// Invokes the method through reflection, so exceptions it throws arrive wrapped in
			// TargetInvocationException.
			InvokeOnMainThread (delegate {MyInvoke.Method.Invoke(MyInvoke.Target,null);});
		}
		
		public void Invoke(Delegate MyInvoke,params Object[] Values)
		{
			InvokeOnMainThread (delegate {MyInvoke.Method.Invoke(MyInvoke.Target,Values);});
		}
		#endregion
		#region "Drag and Mouse events "
		/// <summary>
		/// Stores the pointer position as the frame's left plus the event X, and as the frame's Y
		/// plus the window height minus the event Y. With a pending drag, the drag-scroll control
		/// gets a left-button drag in its own coordinates and the form gets OnBaseDragOver.
		/// Otherwise the move goes to the view found by the last MouseMoved, as MouseMoved would
		/// send it.
		/// </summary>
		public override void MouseDragged (MonoMac.AppKit.NSEvent theEvent)
		{
			try 
			{
				SystemInformation.CursorPosition=new HCPoint((int)(this.Frame.Left+theEvent.LocationInWindow.X),(int) (Frame.Top+ Bounds.Height - theEvent.LocationInWindow.Y));
				if (MyDrag!=null)
				{
					if (MyDragScroll!=null)
					{
						HCPoint FF = new HCPoint(SystemInformation.CursorPosition.X,SystemInformation.CursorPosition.Y);
						FF=MyDragScroll.ScreenToPoint (FF);
						MyDragScroll.OnMouseDrag(new HCMouseEvent (FF.X,FF.Y,MouseButtons.Left,0));
					}
					OnBaseDragOver(MyDrag);
				} else {
				   
					SystemInformation.CursorPosition=new HCPoint((int)(this.Frame.Left + theEvent.LocationInWindow.X), (int)(this.Frame.Top + this.Bounds.Height - theEvent.LocationInWindow.Y));
				    NSView Z = null;
				    if (CurrentMouseMove!=null) Z=CurrentMouseMove;
				
				    if (Z==_innerControl)
				    {
					    // Subtracting from the content height turns upward window Y into top-down
					    // client Y: with a height of 400, an event Y of 390 gives 10. A result of
					    // zero or less, which includes the title bar, isn't reported.
					    int Y=(int)( ContentView.Bounds.Height - theEvent.LocationInWindow.Y);
					    if (Y>0)
					    {
					    	OnBaseMouseMove(new HCMouseEvent((int)theEvent.LocationInWindow.X,Y,MouseButtons.None,0));
					    }
				    } else if (Z is BaseControl) {
					
					    BaseControl FF = (BaseControl) Z;
					    if (FF!=null)
					    {
						    FF.MouseMoved(theEvent);
					    }
				    }
				}
			} catch (Exception e)
			{
				HCSafeThread.SendError(e);
			}
		}

		
		public override void MouseMoved (NSEvent theEvent)
		{
			try {
				SystemInformation.CursorPosition=new HCPoint((int)(this.Frame.Left + theEvent.LocationInWindow.X), (int)(this.Frame.Top + this.Bounds.Height - theEvent.LocationInWindow.Y));
				// Hit-testing gives the inner view itself or a child; only BaseControl children
				// receive the move, and any other view is ignored.
				NSView Z=_innerControl.HitTest(theEvent.LocationInWindow);
				CurrentMouseMove=Z;
				if (Z==_innerControl)
				{
					int Y=(int)( ContentView.Bounds.Height - theEvent.LocationInWindow.Y);
					if (Y>0)
					{
						OnBaseMouseMove(new HCMouseEvent((int)theEvent.LocationInWindow.X,Y,MouseButtons.None,0));
					}
				} else if (Z is BaseControl) {
					
					BaseControl FF = (BaseControl) Z;
					if (FF!=null)
					{
						FF.MouseMoved(theEvent);
					}
				}
			} catch (Exception e)
			{
				HCSafeThread.SendError(e);
			}
				
		}
		
		private bool IsDown=false;
		
		/// <summary>
		/// A click with Control held is reported as the right button. Otherwise the first click of
		/// a sequence reports a left-button down, a second click calls OnDoubleClick instead, and a
		/// third or later click reports nothing.
		/// </summary>
		public override void MouseDown (NSEvent theEvent)
		{
			IsDown=true;
			try {
				int Y=(int)(ContentView.Bounds.Height - theEvent.LocationInWindow.Y);
				if (Y>0)
				{
					if (KeyboardInfo.IsPressed(Keys.ControlKey))
					{
						OnBaseMouseDown(new HCMouseEvent((int)theEvent.LocationInWindow.X,Y,MouseButtons.Right,0));
					} else if (theEvent.ClickCount==1)
					{
						OnBaseMouseDown(new HCMouseEvent((int)theEvent.LocationInWindow.X,(int)(ContentView.Bounds.Height - theEvent.LocationInWindow.Y),MouseButtons.Left,0));
					} else if (theEvent.ClickCount==2)
					{
						OnDoubleClick(null);
					}
						
				}
			} catch (Exception e)
			{
				HCSafeThread.SendError(e);
			}
			
		}
		
		public override void RightMouseDown (NSEvent theEvent)
		{
			IsDown=true;
			try {
				int Y=(int)(ContentView.Bounds.Height - theEvent.LocationInWindow.Y);
				if (Y>0)
				{
					OnBaseMouseDown(new HCMouseEvent((int)theEvent.LocationInWindow.X,Y,MouseButtons.Right,0));	
				}
			} catch (Exception e)
			{
				HCSafeThread.SendError(e);
			}
		}

		/// <summary>
		/// Acts only after a down was seen by this form. A pending drag is dropped through
		/// OnBaseDragDrop and cleared instead of reporting a mouse-up; otherwise the button follows
		/// the same Control-key rule as MouseDown.
		/// </summary>
		public override void MouseUp (NSEvent theEvent)
		{
			if (IsDown==true)
			{
				IsDown=false;
				try {
					if (MyDrag!=null)
					{
						OnBaseDragDrop(MyDrag);
						MyDrag=null;
					} else {
						int Y=(int)(ContentView.Bounds.Height - theEvent.LocationInWindow.Y);
						if (Y>0)
						{
							if (KeyboardInfo.IsPressed(Keys.ControlKey))
							{
								OnBaseMouseUp(new HCMouseEvent((int)theEvent.LocationInWindow.X,Y,MouseButtons.Right,0));	
							} else {
						        OnBaseMouseUp(new HCMouseEvent((int)theEvent.LocationInWindow.X,Y,MouseButtons.Left,0));
							}
						}
					}
				} catch (Exception e)
				{
					HCSafeThread.SendError(e);
				}
			}
		}
		
		public override void RightMouseUp (NSEvent theEvent)
		{
			if (IsDown==true)
			{
				IsDown=false;
				try {
					int Y = (int) (ContentView.Bounds.Height - theEvent.LocationInWindow.Y);
					if (Y>0)
				    {
						OnBaseMouseUp(new HCMouseEvent((int)theEvent.LocationInWindow.X,Y,MouseButtons.Right,0));
					}
				} catch (Exception e)
				{
					HCSafeThread.SendError(e);
				}
			}
		}
		
		/// <summary>
		/// Uses only the first character, ignoring modifiers, together with the keys that SendEvent
		/// added to KeyboardInfo for this dispatch; events with no characters are skipped.
		/// </summary>
		public override void KeyDown (NSEvent theEvent)
		{
			try {
				if (theEvent.CharactersIgnoringModifiers.Length>0)
				{
					HCKeyEvent e= new HCKeyEvent(theEvent.CharactersIgnoringModifiers[0],KeyboardInfo.GetKeys());
					
					if (!OnBaseCmdKeyPressed(e.Key))
					{
						CmdKey=new ShortcutKey();
						OnBaseKeyDown(e);
						OnBaseKeyPress(e);
					} else {
						CmdKey=e.Key;
					}
							
				}
			} catch (Exception ex)
			{
				HCSafeThread.SendError(ex);
			}
		}
		
		public override void KeyUp (NSEvent theEvent)
		{
			try {
				if (theEvent.CharactersIgnoringModifiers.Length>0)
				{
					HCKeyEvent e = new HCKeyEvent(theEvent.CharactersIgnoringModifiers[0],KeyboardInfo.GetKeys());
					// CmdKey isn't cleared here, so key-ups of the consumed combination keep being
					// skipped until another key-down or a change in key status.
					if ((CmdKey.IsEmpty)||(CmdKey!=e.Key))
					{
					OnBaseKeyUp(e);
					}
				}
			} catch (Exception ex)
			{
				HCSafeThread.SendError(ex);
			}
		}
		#endregion
		
		#region "Nested type: CustomView"
		/// <summary>
		/// Flipped, so y grows downward and drawing uses the top-left origin that Invalidate and
		/// OnBasePaint expect.
		/// </summary>
		public class CustomView : NSView, ICustomView
		{
			private HCBaseForm Parent = null;
			public CustomView(HCBaseForm NewParent)
			{
				Parent=NewParent;
			}
			public override bool IsFlipped
			{
				get
				{
					return true;
				}
			}
			/// <summary>
			/// Wraps the current Cocoa graphics context, clips it to the dirty rectangle and hands
			/// both to the form's OnBasePaint. Failures are logged with the window title and stack
			/// trace and then passed to SendError.
			/// </summary>
			public override void DrawRect (RectangleF dirtyRect)
			{
				if (dirtyRect.Width>0 && dirtyRect.Height>0)
				{
					try
					{
						HCGraphics Gravity = new HCGraphics(NSGraphicsContext.CurrentContext);
						
						Gravity.ClipRectangle(new HCRectangle((int)dirtyRect.Left,(int)dirtyRect.Top,(int)dirtyRect.Width,(int)dirtyRect.Height),GraphicsClipTypes.Intersect);
						Parent.OnBasePaint(new HCEvent(Gravity, new HCRectangle((int)dirtyRect.Left,(int)dirtyRect.Top,(int)dirtyRect.Width,(int)dirtyRect.Height)));
						Gravity.Dispose();
					} catch (Exception E)
					{
						Tools.WriteLine ("Error " + Parent.Title + " " + new System.Diagnostics.StackTrace().ToString());
						HCSafeThread.SendError(E);
					}
				}
				
			}
		}
		#endregion
	}
}
