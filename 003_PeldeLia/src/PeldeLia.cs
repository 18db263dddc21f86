/*
 * Implements a tree of lightweight controls drawn inside a host form. Each HCControl keeps its own
 * bounds and state flags, and holds its children in an HCControlList. That list also records the
 * host form, which every control reaches for rendering, invalidation, invoking and screen
 * conversion. Mouse input goes down the tree through HitTest, which turns the point into each
 * child's coordinates. Painting goes down through HCControls, which translates the graphics to
 * each child. Focus is recorded in the shared Tools.ActiveControl or Tools.ActivePopupControl
 * slot. HCControlList also keeps native BaseControl views and moves them into or out of the host
 * form's Controls whenever the host changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace PeldeLia
{
	public class HCControl : IControl
	{
		private bool MyVisible = true;
		private bool MyEnabled = true;
		private bool MySelectable;
		private bool MyFocused;
		private string MyText;
		private HCCursor MyCursor;
		private HCControl MyParent;
		private HCTooltip MyTip;
		private bool MyAllowDrop;
		private bool MyInPopup;
		/// <summary>
		/// Set when a mouse down lands on this control and cleared by mouse up or by starting a
		/// drag; while set, mouse moves also raise MouseDrag.
		/// </summary>
		private bool MyGrab;
		private bool MyIsDisposed;
		/// <summary>
		/// When set, the parent's render pass clips this control's drawing to its ActualBounds.
		/// </summary>
		private bool MyClipBounds;
		private bool MyAllowWheel;
		/// <summary>
		/// FindHCControl only descends into children that are visible and have this flag set.
		/// </summary>
		private bool MyIsSolid;
		
		/// <summary>
		/// Child list; its HostControl doubles as this control's host form, so every host-dependent
		/// member checks it for null.
		/// </summary>
		private HCControlList MyControls;
		private HCRectangle MyBounds = new HCRectangle();
		private HCColor MyBackColor = HCColors.Transparent;
		private HCColor MyForeColor = HCColors.Transparent;

		#region Receive Events
		public event VObjectMouse MouseDown;
		public event VObjectMouse MouseUp;
		public event VObjectMouse MouseDrag;
		public event VObjectMouse MouseWheel;
		public event VObjectDrag DragDrop;
		public event VObjectDrag DragEnter;
		public event VObjectKey KeyDown;
		public event VObject DragLeave;		
		public event VObject GotFocus;
		public event VObject LostFocus;
		public event VObject SizeChanged;
		public event VObject LocationChanged;
		public event VObject EnabledChanged;
		#endregion

		/// <summary>
		/// Forwards to the host form; reads false and ignores writes while the control is detached.
		/// </summary>
		public bool Rendering
		{
			get
			{
				if ((MyControls == null) || (MyControls.HostControl == null))
				{
					return false;
				}
				else
				{
					return MyControls.HostControl.Rendering;
				}
			}
			set
			{
				if ((MyControls != null) && (MyControls.HostControl != null))
				{
					MyControls.HostControl.Rendering = value;
				}
			}
		}
		/// <summary>
		/// Bounds measured from the form's InnerBounds origin. Example: Bounds.Left 50 and
		/// InnerBounds.Left 10 read as 40, and setting 40 stores 50 again.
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
				else
				{
					HCRectangle box = Bounds;
					return new HCRectangle(box.Left - MyForm.InnerBounds.Left, Bounds.Top - MyForm.InnerBounds.Top, Bounds.Width, Bounds.Height);
				}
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
		/// Called by HCControlList.Add and Remove. Setting the host on this control's own list also
		/// moves its native views and pushes the host down to all descendants. The popup flag is
		/// copied only from a non-null parent. If this control holds the active slot, that slot is
		/// cleared so a moved or detached control is not kept as the active one.
		/// </summary>
		public void SetParent(HCForm NewHost, HCControl NewParent)
		{
			MyControls.HostControl = NewHost;
			MyParent = NewParent;
			if (NewParent != null)
			{
				MyInPopup = NewParent.InPopup;
			}
			if (InPopup && (Tools.ActivePopupControl == this))
			{
				Tools.ActivePopupControl = null;
			}
			else if ((Tools.ActiveControl == this))
			{
				Tools.ActiveControl = null;
			}
			OnParentChanged();
		}
		
		public virtual bool InPopup
		{
			get
			{
				return MyInPopup;
			}
		}

		public bool IsSolid
		{
			get
			{
				return MyIsSolid;
			}
			set
			{
				 
				MyIsSolid = value;
			}
		}
		public bool ClipBounds
		{
			get
			{
				return MyClipBounds;
			}
			set
			{
				 
				MyClipBounds = value;
			}
		}
		public bool AllowWheel
		{
			set
			{
				 
				MyAllowWheel = value;
			}
			get
			{
				 
				return MyAllowWheel;
			}
		}
		
		#region Parent And Event
		/// <summary>
		/// Hook that runs after the host, parent and popup flag have been updated.
		/// </summary>
		protected virtual void OnParentChanged()
		{
		
		}
		public HCControl Parent
		{
			get
			{
				return MyParent;
			}
		}
	
		public bool IsDisposed
		{
			get
			{
				return MyIsDisposed;
			}
		}
		#endregion
		#region Drag And Drop
		
		public HCTooltip Tip
		{
			get
			{
				return MyTip;
			}
			set
			{
				MyTip = value;
			}
		}
		public bool AllowDrop
		{
			get
			{
				 
				return MyAllowDrop;
			}
			set
			{
				 
				MyAllowDrop = value;
			}
		}
		/// <summary>
		/// Raises DragEnter; OnDragOver does nothing unless overridden.
		/// </summary>
		public virtual void OnDragEnter(HCDragEvent drgevent)
		{
			if (DragEnter != null)
			{
				DragEnter(this, drgevent);
			}
		}
		public virtual void OnDragOver(HCDragEvent drgevent)
		{
		}


		public virtual void OnDragLeave()
		{
			if (DragLeave != null)
			{
				DragLeave(this);
			}
		}

		public virtual void OnDragDrop(HCDragEvent drgevent)
		{
			if (DragDrop != null)
			{
				DragDrop(this, drgevent);
			}
		}
		/// <summary>
		/// Grab is cleared first so that mouse moves after the drag no longer raise MouseDrag.
		/// </summary>
		public void DoDragDrop(object Drag, DragDropEffects Effect)
		{
			MyGrab = false;
			if (Controls.HostControl != null)
			{
				Controls.HostControl.DoDragDrop(Drag, Effect);
			}
		}
		public void DoDragDrop(object Drag, DragDropEffects Effect, HCControl DragScroll)
		{
			MyGrab = false;
			Controls.HostControl.DoDragDrop(Drag, Effect, DragScroll);
		}
		#endregion
		#region Controls and Controls managing
		public bool SelectAnyControl()
		{
			return Controls.SelectAnyControl();
		}
		/// <summary>
		/// Searches the whole subtree, not only direct children.
		/// </summary>
		public bool Contains(HCControl Control)
		{
			return MyControls.Contains(Control);
		}
		/// <summary>
		/// True when this control or any descendant has its focused flag set.
		/// </summary>
		public bool ContainsFocus()
		{
			if (Focused)
			{
				return true;
			}
			return MyControls.ContainsFocus();
		}
		/// <summary>
		/// Null while detached; callers must handle that.
		/// </summary>
		protected HCForm FindForm()
		{
			if (MyControls.HostControl != null)
			{
				return MyControls.HostControl;
			}
			return null;
		}
		protected HCGraphics CreateGraphics()
		{
			if (MyControls.HostControl != null)
			{
				return MyControls.HostControl.CreateGraphics();
			}
			return null;
		}
		#endregion
		/// <summary>
		/// The flag makes repeated calls do nothing. Children and native views are disposed through
		/// the list, and the parent link is dropped.
		/// </summary>
		public virtual void Dispose()
		{
			if (!MyIsDisposed)
			{
				MyIsDisposed = true;
				Controls.Dispose();
				MyParent = null;
			}
		}
		/// <summary>
		/// The list starts with no host and this control as owner; a host arrives only when the
		/// control is added to an attached parent.
		/// </summary>
		public HCControl()
		{
			MyControls = new HCControlList(null, this);
		}
		#region Invoke
		public bool InvokeRequired
		{
			get
			{
				if ((Controls == null) || (Controls.HostControl == null))
				{
					return false;
				}
				else
				{
					return Controls.HostControl.InvokeRequired;
				}
			}
		}
		public void Invoke(Delegate Del)
		{
			Controls.HostControl.Invoke(Del);
		}
		public void Invoke(Delegate Del, object Param)
		{
			Controls.HostControl.Invoke(Del, new object[] { Param });
		}
		#endregion
		#region Position and Size
		
		/// <summary>
		/// Subtracts the screen position of this control's origin. Example: origin on screen at
		/// (300,200) and P (310,215) give (10,15).
		/// </summary>
		public HCPoint ScreenToPoint(HCPoint P)
		{
			var T = PointToScreen(new HCPoint());
			return new HCPoint(P.X - T.X, P.Y - T.Y);
		}

		/// <summary>
		/// P is in this control's local coordinates. The Left/Top of this control and of every
		/// ancestor are added to it. Example: a child at (5,5) inside a parent at (20,30) turns
		/// local (1,2) into (26,37).
		/// </summary>
		public HCPoint PointToHost(HCPoint P)
		{
			HCControl MyMaster = this;
			do
			{
				P.X = P.X + MyMaster.Left;
				P.Y = P.Y + MyMaster.Top;
				MyMaster = MyMaster.Parent;
			} while (MyMaster != null);
			return P;
		}

		/// <summary>
		/// Without a host, or when the conversion throws, the error is logged and the host-form
		/// point is returned instead of a screen point.
		/// </summary>
		public HCPoint PointToScreen(HCPoint P)
		{
			try
			{
				P = PointToHost(P);
				if ((Controls == null) || (Controls.HostControl == null))
				{
					return P;
				}
				else
				{
					return Controls.HostControl.PointToScreen(P);
				}
			}
			catch (Exception e)
			{
				Tools.TrackError("PointToScreen " + e);
				return P;
			}
		}
		
		/// <summary>
		/// Requires a host form. Only the location is converted and the size is kept.
		/// </summary>
		public HCRectangle RectangleToScreen(HCRectangle R)
		{
			var NewLocation = PointToHost(R.Location);
			return new HCRectangle(Controls.HostControl.PointToScreen(NewLocation), R.Size);
		}
		#endregion
		#region Drawing
		public HCColor BackColor
		{
			set
			{
				MyBackColor = value;
			}
			get
			{
				return MyBackColor;
			}
		}
		public HCColor ForeColor
		{
			set
			{
				MyForeColor = value;
			}
			get
			{
				return MyForeColor;
			}
		}
		public HCCursor Cursor
		{
			set
			{
				MyCursor = value;
			}
			get
			{
				return MyCursor;
			}
		}
		/// <summary>
		/// Setting the text queues a repaint of the whole control.
		/// </summary>
		public virtual string Text
		{
			set
			{
				MyText = value;
				Invalidate();
			}
			get
			{
				return MyText;
			}
		}
		#endregion
		#region Position and Size
		/// <summary>
		/// Replacing the whole rectangle calls OnResize even when only the location differs, then
		/// CheckResize reports the change.
		/// </summary>
		public HCRectangle Bounds
		{
			get
			{
				return MyBounds;
			}
			set
			{
				if (MyBounds != value)
				{
					MyBounds = value;

					OnResize();
					CheckResize();
				}
			}
		}

		/// <summary>
		/// Compares against OldBounds, the bounds last reported. The union of the old and new areas
		/// is shifted into this control's coordinates and invalidated, so both the vacated area and
		/// the new area repaint. Example: old (10,10,20,20) and new (15,10,20,20) give a union of
		/// (10,10,25,20) and an invalidated box of (-5,0,25,20).
		/// </summary>
		private void CheckResize()
		{
			if (OldBounds != MyBounds)
			{
				bool ResizeChange = false;
				bool MoveChange = false;
				if (OldBounds.Size != MyBounds.Size)
				{
					ResizeChange = true;
				}
				if (OldBounds.Location != MyBounds.Location)
				{
					MoveChange = true;
				}
				HCRectangle box = HCRectangle.Union(OldBounds, MyBounds);
				box.X = box.X - MyBounds.Left;
				box.Y = box.Y - MyBounds.Top;
				// Updated before the invalidate and the events, so a handler that moves the
				// control again is compared with the new bounds.
				OldBounds = MyBounds;
				 
				Invalidate(box);
				if (MoveChange && this.LocationChanged != null)
				{
					this.LocationChanged(this);
				}
				if (ResizeChange && this.SizeChanged != null)
				{
					this.SizeChanged(this);
				}
			}
		}
		HCRectangle OldBounds = new HCRectangle();

		/// <summary>
		/// Rendering uses this for its size, intersection and clip tests. Overrides can report an
		/// area that differs from Bounds.
		/// </summary>
		public virtual HCRectangle ActualBounds
		{
			get
			{
				return MyBounds;
			}
		}
		/// <summary>
		/// Position-only setters skip OnResize; only Width, Height, Size and Bounds call it.
		/// </summary>
		public int Left
		{
			set
			{
				if (MyBounds.X != value)
				{
					MyBounds.X = value;
					CheckResize();
				}
			}
			get
			{
				return MyBounds.X;
			}
		}
		public int Top
		{
			set
			{
				if (MyBounds.Y != value)
				{
					MyBounds.Y = value;
					CheckResize();
				}
			}
			get
			{
				return MyBounds.Y;
			}
		}
		public int Width
		{
			set
			{
				if (MyBounds.Width != value)
				{
					MyBounds.Width = value;
					OnResize();
					CheckResize();
				}
			}
			get
			{
				return MyBounds.Width;
			}
		}
		public int Height
		{
			set
			{
				if (MyBounds.Height != value)
				{
					MyBounds.Height = value;
					
					OnResize();
					CheckResize();
				}
			}
			get
			{
				return MyBounds.Height;
			}
		}
		/// <summary>
		/// Derived from the stored bounds; there is no setter.
		/// </summary>
		public int Right
		{
			get
			{
				return MyBounds.Right;
			}
		}
		public int Bottom
		{
			get
			{
				return MyBounds.Bottom;
			}
		}
		public HCSize Size
		{
			set
			{
				if (MyBounds.Size != value)
				{
					MyBounds.Size = value;
					OnResize();
					CheckResize();
				}
			}
			get
			{
				return MyBounds.Size;
			}
		}
		public HCPoint Location
		{
			set
			{
				if (MyBounds.Location != value)
				{
					MyBounds.Location = value;
					CheckResize();
				}
			}
			get
			{
				return MyBounds.Location;
			}
		}
		#endregion
		#region Focus and Visible
		/// <summary>
		/// Does nothing unless the control is selectable, enabled, visible and not already focused.
		/// When a host exists, host rendering is switched off while the slot, the event and the
		/// hook are updated, then switched back on. Popup controls use the separate popup slot.
		/// </summary>
		public virtual void Focus()
		{
			if (Selectable && Enabled && Visible && !Focused)
			{
				if (Controls.HostControl != null)
				{
					Rendering = false;
				}
				MyFocused = true;
				if (InPopup)
				{
					Tools.ActivePopupControl = this;
				}
				else
				{
					Tools.ActiveControl = this;
				}
				if (GotFocus != null)
				{
					this.GotFocus(this);
				}
				OnGotFocus();
				if (Controls.HostControl != null)
				{
					Rendering = true;
				}
			}
		}
		/// <summary>
		/// Clears the flag, then raises LostFocus and OnLostFocus. The Tools active slots are left
		/// as they are.
		/// </summary>
		public void Blur()
		{
			if (Focused)
			{
				MyFocused = false;
				if (LostFocus != null)
				{
					this.LostFocus(this);
				}
				OnLostFocus();
			}
		}
		/// <summary>
		/// Raises LostFocus only; the focused flag and OnLostFocus are untouched.
		/// </summary>
		public void RunBlur()
		{
			if (this.LostFocus != null)
			{
				this.LostFocus(this);
			}
		}
		
		protected virtual void OnVisibleChanged(EventArgs e)
		{
		}
		#endregion
		#region Keyboard
		
		public virtual void OnKeyUp(HCKeyEvent e)
		{ 
		}
		
		public virtual void OnKeyDown(HCKeyEvent e)
		{
			if (KeyDown != null)
			{
				this.KeyDown(this, e);
			}
		}
		
		public virtual bool ProcessCmdKey(PeldeLia.Menus.ShortcutKey keyData)
		{
			return false;
		}
		
		public virtual void OnKeyPress(HCKeyEvent e)
		{
		}
		#endregion
		#region Mouse

		/// <summary>
		/// e is in the parent's coordinates and the edges count as hits, so for Left 10 and Width
		/// 20 any X from 10 to 30 hits. The point is shifted to local coordinates and children are
		/// tried in list order, so the first one hit wins. Only the final target dispatches the
		/// event, because each child dispatches inside its own recursion. For drag-drop tests
		/// nothing is dispatched: a target that doesn't allow drop returns null, so the parent
		/// tries later siblings and then itself.
		/// </summary>
		public HCControl HitTest(HitTests Test, HCMouseEvent e)
		{
			HCControl target = null;
			if (Enabled && Visible && (e.X >= Left) && (e.X <= Left + Width) && (e.Y >= Top) && (e.Y <= Top + Height))
			{
				e = new HCMouseEvent(e.X - Left, e.Y - Top, e.Button, e.Delta, e.DragDrop);
				target = this;
				HCControl inrange = null;
				// A wheel-enabled control keeps wheel events and does not ask its children.
				if (AllowWheel && (Test == HitTests.MouseWheel))
				{
					target = this;
				}
				else
				{
					for (int I = 0; I < MyControls.Count; I++)
					{
						inrange = MyControls[I].HitTest(Test, e);
						if (inrange != null)
						{
							target = inrange;
							break;
						}
					}
				}
				if (target == this)
				{
					if (!e.DragDrop)
					{
						switch (Test)
						{
							case HitTests.MouseDown:
								MyGrab = true;
								OnMouseDown(e);
								break;
							case HitTests.MouseUp:
								MyGrab = false;
								OnMouseUp(e);
								break;
							// While grabbed, MouseDrag is raised before the move handler.
							case HitTests.MouseMove:
								if (MyGrab)
								{
									OnMouseDrag(e);
								}
								OnMouseMove(e);
								break;
							case HitTests.MouseWheel:
								OnMouseWheel(e);
								break;
						}
					}
					else
					{
						if (AllowDrop)
						{
							return target;
						}
						else
						{
							return null;
						}
					}
				}
			}
			return target;
		}
		
		public virtual void OnMouseWheel(HCMouseEvent e)
		{
			if (MouseWheel != null)
			{
				this.MouseWheel(this, e);
			}
		}
		
		/// <summary>
		/// Same dispatch as the MouseMove branch but without hit testing, so the caller supplies
		/// coordinates in this control's space.
		/// </summary>
		public void HitMouseMove(HCMouseEvent e)
		{
			if (MyGrab)
			{
				OnMouseDrag(e);
			}
			OnMouseMove(e);
		}
		
		public virtual void OnMouseDrag(HCMouseEvent e)
		{
			if (MouseDrag != null)
			{
				this.MouseDrag(this, e);
			}
		}
		
		public virtual void OnMouseMove(HCMouseEvent e)
		{
		}
		
		public virtual void OnMouseDown(HCMouseEvent e)
		{
			if (MouseDown != null)
			{
				this.MouseDown(this, e);
			}
		}
		
		/// <summary>
		/// Ends the grab without hit testing, as the MouseUp branch does.
		/// </summary>
		public void HitMouseUp(HCMouseEvent e)
		{
			MyGrab = false;
			OnMouseUp(e);
		}
		
		public virtual void OnMouseUp(HCMouseEvent e)
		{
			if (MouseUp != null)
			{
				this.MouseUp(this, e);
			}
		}
		
		public virtual bool OnDoubleClick()
		{
			return false;
		}
		
		public virtual void OnMouseEnter()
		{ 
		}
		
		public virtual void OnMouseLeave()
		{
		}
		#endregion
		#region OnEvents
		protected virtual void OnResize()
		{
		}
		protected virtual void OnGotFocus()
		{ 
		}
		protected virtual void OnLostFocus()
		{
		}
		#endregion
		#region Render and Invalidate
		public virtual void Refresh()
		{
		}

		/// <summary>
		/// The base draws only the children; overrides can draw themselves and then call
		/// HCControls.
		/// </summary>
		public virtual void OnRender(HCEvent e)
		{
			HCControls(e);
		}
		
		/// <summary>
		/// Skips children that are hidden, have zero size, or whose ActualBounds miss the current
		/// clip. Each drawn child gets its own saved state, translated to its Left/Top so it draws
		/// at its own origin. Example: Left 10 with ActualBounds.Left 8 gives a clip starting at
		/// -2. RestoreState undoes the translation and the clip before the next sibling.
		/// </summary>
		protected void HCControls(HCEvent e)
		{
			for (int I = 0; I < this.MyControls.Count; I++)
			{
				 
				HCControl MyControl = this.MyControls[I];
				HCRectangle r = MyControl.ActualBounds;
				if ((r.Width > 0) && (r.Height > 0) && MyControl.Visible)
				{
					HCRectangle clip = e.Clip;
					if (clip.IntersectsWith(r))
					{
						 
						e.Graphics.SaveState();
						e.Graphics.TranslateTransform(MyControl.Left, MyControl.Top);
						if (MyControl.ClipBounds)
						{
							e.Graphics.ClipRectangle(new HCRectangle(MyControl.ActualBounds.Left - MyControl.Left, MyControl.ActualBounds.Top - MyControl.Top, MyControl.ActualBounds.Width, MyControl.ActualBounds.Height), GraphicsClipTypes.Intersect);
						}
						 
						MyControl.OnRender(e);
						e.Graphics.RestoreState();
					}
				}
			}
		}
		/// <summary>
		/// Ignored while hidden, zero-sized or detached.
		/// </summary>
		public void Invalidate()
		{
			if (Visible)
			{
				if (MyBounds.Width > 0 && MyBounds.Height > 0)
				{
					if (Controls.HostControl != null)
					{
						Controls.HostControl.AddInvalidate(this);
					}
				}
			}
		}
		
		/// <summary>
		/// NewBox is in this control's coordinates, as CheckResize passes it.
		/// </summary>
		public void Invalidate(HCRectangle NewBox)
		{
			if (Visible)
			{
				if (NewBox.Width > 0 && NewBox.Height > 0)
				{
					if (Controls.HostControl != null)
					{
						Controls.HostControl.AddInvalidate(this, NewBox);
					}
				}
			}
		}

		
		#endregion
		public HCControlList Controls
		{
			get
			{
				return MyControls;
			}
			set
			{
				MyControls = value;
			}
		}
		#region States
		public bool Focused
		{
			get
			{
				return MyFocused;
			}
		}
		public bool Selectable
		{
			get
			{
				return MySelectable;
			}
			set
			{
				MySelectable = value;
			}
		}
		/// <summary>
		/// Invalidate is called before and after the change. Because it does nothing while hidden,
		/// only the visible side takes effect: hiding repaints the old area and showing repaints
		/// the new one.
		/// </summary>
		public bool Visible
		{
			get
			{
				 
				return MyVisible;
			}
			set
			{
				if (MyVisible != value)
				{
					Invalidate();
					MyVisible = value;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// Disabling the control that holds either active slot blurs it instead of invalidating.
		/// Every change then raises EnabledChanged through OnEnabledChanged.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return MyEnabled;
			}
			set
			{
				if (MyEnabled != value)
				{
					MyEnabled = value;
					if (!Enabled && ((this == Tools.ActiveControl) || (this == Tools.ActivePopupControl)))
					{
						Blur();
					}
					else
					{
						Invalidate();
					}
					OnEnabledChanged();
				}
			}
		}
		protected virtual void OnEnabledChanged()
		{
			if (EnabledChanged != null)
			{
				this.EnabledChanged(this);
			}
		}
		#endregion
	}
	/// <summary>
	/// Keeps two lists: HCControl children, which Count and the indexer expose, and native
	/// BaseControl views, which are placed in the host form's Controls while a host is set.
	/// </summary>
	public class HCControlList
	{
		private HCForm MyHost;
		private HCControl MyOwner;
		private List<HCControl> MyHCControls = new List<HCControl>();
		private List<BaseControl> MyControls = new List<BaseControl>();
		
		public HCControlList(HCForm NewHost, HCControl NewOwner)
		{
			MyHost = NewHost;
			MyOwner = NewOwner;
		}
		
		/// <summary>
		/// Box is in the owner's coordinates. The owner is the result when the box fits inside it.
		/// The first visible solid child whose Bounds contain the box replaces that result through
		/// a recursive search with the box shifted. Example: box (30,40,10,10) in a child at
		/// (20,20,50,50) is searched as (10,20,10,10).
		/// </summary>
		public HCControl FindHCControl(HCRectangle Box)
		{
			HCControl target = null;
			if (MyOwner != null)
			{
				if (Box.Left >= 0 && Box.Top >= 0 && Box.Right <= MyOwner.Width && Box.Bottom <= MyOwner.Height)
				{
					target = MyOwner;
				}
			}
			for (int I = 0; I < MyHCControls.Count; I++)
			{
				HCControl Inner = MyHCControls[I];
				if (Inner.Visible && Inner.IsSolid)
				{
					if (Inner.Bounds.Contains(Box))
					{
						target = Inner.Controls.FindHCControl(new HCRectangle(Box.Left - Inner.Left, Box.Top - Inner.Top, Box.Width, Box.Height));
						break;
					}
				}
			}
			return target;
		}
		/// <summary>
		/// A change of host removes native views from the old form, passes the new host to every
		/// child's list and so to all descendants, then adds the native views to the new form.
		/// Setting the same host does nothing.
		/// </summary>
		public HCForm HostControl
		{
			set
			{
				if (MyHost != value)
				{
					if (MyHost != null)
					{
						for (int I = 0; I < MyControls.Count; I++)
						{
							MyHost.Controls.Remove(MyControls[I]);
						}
					}
					MyHost = value;
					for (int I = 0; I < MyHCControls.Count; I++)
					{
						MyHCControls[I].Controls.HostControl = value;
					}
					 
					if (MyHost != null)
					{
						for (int I = 0; I < MyControls.Count; I++)
						{
							value.Controls.Add(MyControls[I]);
						}
					}
				}
			}
			get
			{
				return MyHost;
			}
		}
		public HCControl Owner
		{
			set
			{
				MyOwner = value;
			}
			get
			{
				return MyOwner;
			}
		}
		/// <summary>
		/// While attached, the view goes into the host form at once; otherwise the HostControl
		/// setter adds it later.
		/// </summary>
		public void Add(BaseControl NewControl)
		{
			MyControls.Add(NewControl);
			if (MyHost != null)
			{
				((HCBaseForm)MyHost).Controls.Add(NewControl);
			}
		}
		/// <summary>
		/// Native views are removed and disposed back to front. Children are emptied recursively
		/// and then disposed, without being detached through SetParent.
		/// </summary>
		public void Clear()
		{
			for (int I = MyControls.Count - 1; I >= 0; I--)
			{
				BaseControl Test = MyControls[I];
				MyControls.Remove(Test);
				if (MyHost != null)
				{
					((HCBaseForm)MyHost).Controls.Remove(Test);
				}
				((NSObject)Test).Dispose();
			}
			
			for (int I = MyHCControls.Count - 1; I >= 0; I--)
			{
				HCControl Test = MyHCControls[I];
				Test.Controls.Clear();
				MyHCControls.Remove(Test);
				Test.Dispose();
			}
		}
		/// <summary>
		/// Removes native views only, without disposing them; HCControl children stay.
		/// </summary>
		public void ClearControls()
		{
			for (int I = MyControls.Count - 1; I >= 0; I--)
			{
				BaseControl Test = MyControls[I];
				MyControls.Remove(Test);
				if (MyHost != null)
				{
					((HCBaseForm)MyHost).Controls.Remove(Test);
				}
			}
		}
		public void Remove(BaseControl NewControl)
		{
			MyControls.Remove(NewControl);
			if (MyHost != null)
			{
				((HCBaseForm)MyHost).Controls.Remove(NewControl);
			}
		}
		
		/// <summary>
		/// SetParent gives the child this list's host and owner as its parent. Duplicates are not
		/// checked.
		/// </summary>
		public void Add(HCControl NewControl)
		{
			MyHCControls.Add(NewControl);
			NewControl.SetParent(MyHost, MyOwner);
			 
		}
		/// <summary>
		/// Detaching with a null host pulls the child's native views out of the form and clears its
		/// active slot.
		/// </summary>
		public void Remove(HCControl NewControl)
		{
			 
			MyHCControls.Remove(NewControl);
			NewControl.SetParent(null, null);
		}
		/// <summary>
		/// Depth-first search through each child's own list.
		/// </summary>
		public bool Contains(HCControl NewControl)
		{
			for (int I = 0; I < MyHCControls.Count; I++)
			{
				if (MyHCControls[I] == NewControl)
				{
					return true;
				}
				else if (MyHCControls[I].Contains(NewControl))
				{
					return true;
				}
			}
			return false;
		}
		public bool ContainsFocus()
		{
			for (int I = 0; I < MyHCControls.Count; I++)
			{
				if (MyHCControls[I].Focused)
				{
					return true;
				}
				else if (MyHCControls[I].ContainsFocus())
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns true at once if focus already lies in this subtree. Otherwise the first enabled,
		/// visible, selectable child in list order is focused. A child that is not selectable is
		/// searched into before the next sibling is tried.
		/// </summary>
		public bool SelectAnyControl()
		{
			if (ContainsFocus())
			{
				return true;
			}
			for (int I = 0; I < MyHCControls.Count; I++)
			{
				if (MyHCControls[I].Enabled && MyHCControls[I].Visible)
				{
					if (MyHCControls[I].Selectable)
					{
						MyHCControls[I].Focus();
						return true;
					}
					if (MyHCControls[I].SelectAnyControl())
					{
						return true;
					}
				}
			}
			return false;
		}
		public int Count
		{
			get
			{
				return MyHCControls.Count;
			}
		}
		public HCControl this[int Index]
		{
			get
			{
				return MyHCControls[Index];
			}
		}
		/// <summary>
		/// Removes native views from the host and disposes them, disposes the children, then
		/// empties both lists. The host reference is kept.
		/// </summary>
		public void Dispose()
		{
			if (MyControls.Count > 0)
			{
				for (int I = 0; I < MyControls.Count; I++)
				{
					BaseControl Test = MyControls[I];
					if (MyHost != null)
					{
						((HCBaseForm)MyHost).Controls.Remove(Test);
					}
					((NSObject)Test).Dispose();
				}
				MyControls.Clear();
			}
			for (int I = 0; I < MyHCControls.Count; I++)
			{
				MyHCControls[I].Dispose();
			}
			MyHCControls.Clear();
			
		}
	}
	/// <summary>
	/// Plain flags that handlers set for the code that raised the event to read.
	/// </summary>
	public class HCCancelEvent
	{
		public bool Cancel;
		public bool Destroy;
	}
	public class HCEvent
	{
		public HCRectangle OriginalClip;
		public HCGraphics Graphics;

		public HCEvent(HCGraphics NewGraphics, HCRectangle NewClip)
		{
			OriginalClip = NewClip;
			Graphics = NewGraphics;
		}

		/// <summary>
		/// Read from Graphics on each access, not from OriginalClip; the casts drop fractional
		/// parts.
		/// </summary>
		public HCRectangle Clip
		{
			get
			{
				var MyClip = Graphics.ClipBounds;
				return new HCRectangle((int)MyClip.Left, (int)MyClip.Top, (int)MyClip.Width, (int)MyClip.Height);
			}
		}
	}
	/// <summary>
	/// X and Y are relative to the control receiving the event; HitTest builds a new instance at
	/// each level.
	/// </summary>
	public class HCMouseEvent
	{
		public MouseButtons Button;
		public int X;
		public int Y;
		public int Delta;
		public bool DragDrop;

		/// <summary>
		/// This overload leaves DragDrop false.
		/// </summary>
		public HCMouseEvent(int NewX, int NewY, MouseButtons NewButton, int NewDelta)
		{
			X = NewX;
			Y = NewY;
			Delta = NewDelta;
			Button = NewButton;
		}

		public HCMouseEvent(int NewX, int NewY, MouseButtons NewButton, int NewDelta, bool NewDragDrop)
		{
			X = NewX;
			Y = NewY;
			Delta = NewDelta;
			Button = NewButton;
			DragDrop = NewDragDrop;
		}

		public HCPoint Location
		{
			get
			{
				return new HCPoint(X, Y);
			}
		}
		
	}
	public class HCKeyEvent
	{
		public char KeyChar;
		public PeldeLia.Menus.ShortcutKey Key;
		
		public HCKeyEvent(char NewKeyChar, PeldeLia.Menus.ShortcutKey NewKey)
		{
			KeyChar = NewKeyChar;
			Key = NewKey;
		}
		
		/// <summary>
		/// KeyChar is '\0' when only a key is given.
		/// </summary>
		public HCKeyEvent(PeldeLia.Menus.ShortcutKey NewKey)
		{
			KeyChar = '\0';
			Key = NewKey;
		}
		
		/// <summary>
		/// Key is a default ShortcutKey when only a character is given.
		/// </summary>
		public HCKeyEvent(char NewKeyChar)
		{
			KeyChar = NewKeyChar;
			Key = new PeldeLia.Menus.ShortcutKey();
		}
		
	}

}
