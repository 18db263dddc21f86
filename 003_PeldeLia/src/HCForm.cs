/*
 * Implements a self-drawn window that paints its own title bar, border and caption buttons, and
 * moves or resizes itself from mouse drags on those areas. It passes mouse, wheel, key and drag
 * events to a tree of hosted controls and to a stack of popups, where the most recently shown
 * popup is tested first. Repaints go through a nesting counter behind the Rendering property:
 * while any caller holds rendering off, invalidated areas are merged into one waiting rectangle
 * and are flushed when the count returns to zero. The form also saves its maximized state and
 * normal bounds under keys built from its type name, manages optional dialog buttons and a lazily
 * created toolbar, and shows delayed tooltips for hovered controls.
 */
using System;
using PeldeLia;
using Core = PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using System.Collections.Generic;

namespace PeldeLia
{
	public class HCForm:HCBaseForm
	{
		/// <summary>
		/// Top-level hosted controls; set to null in Dispose, which is why several methods test it
		/// for null before use.
		/// </summary>
		private HCControlList MyControls;
		/// <summary>
		/// Control currently under the pointer, or the control that took the mouse-down while a
		/// grab is active; it receives enter and leave notifications when this changes.
		/// </summary>
		private HCControl MyLastMouseHit;
		/// <summary>
		/// Control that had focus when the form was deactivated, so OnActivated can give focus back
		/// to it.
		/// </summary>
		private HCControl MyHiddenActive;
		/// <summary>
		/// Control that last received OnDragEnter during a drag-over; used to send OnDragLeave when
		/// the target changes.
		/// </summary>
		private HCControl MyLastMouseDrag;
		/// <summary>
		/// Control that received the last key-down, so the matching key-up reaches it even if focus
		/// moves in between.
		/// </summary>
		private HCControl MyLastKeyDown;
		private HCTooltip MyTip;
		private HCSafeTimer MyTipTimer;
		/// <summary>
		/// True between a mouse-down and a mouse-up (or the end of a drag); while it is set, moves
		/// go to the grabbed control and to any move or resize in progress.
		/// </summary>
		private bool MyGrabbed;
		private bool MyAllowArrowTabbing;
		private bool MyAllowTabbing = true;
		/// <summary>
		/// Nesting counter behind Rendering: zero means repaints go out at once, any other value
		/// means they are queued in MyWaiting.
		/// </summary>
		private int MyRendering;
		
		/// <summary>
		/// Border or title zone picked on the last mouse move without a grab; it decides what a
		/// later grabbed move does to the window.
		/// </summary>
		private FormGrab MyOverGrab;
		private bool IsSizeable;
		private bool MyIsMinimizable;
		/// <summary>
		/// Open popups in stacking order; the last entry is the topmost, is hit-tested first and is
		/// painted last.
		/// </summary>
		private List<HCPopup> MyPopups = new List<HCPopup>();
		/// <summary>
		/// Union of the areas invalidated while rendering was held off; flushed as a single
		/// Invalidate once the counter returns to zero.
		/// </summary>
		private ExpandableRectangle MyWaiting = new ExpandableRectangle();
		private MenuManager MyToolBar;
		
		private DialogButtons MyDialogButtons;
		
		/// <summary>
		/// Normal-state bounds written most recently by UpdateMax, so unchanged bounds are not
		/// saved again.
		/// </summary>
		private HCRectangle LastBounds = default(HCRectangle);
		
		public HCForm(bool NewSizeable, bool NewMinimizable):base(NewSizeable, NewMinimizable)
		{
			this.Icon = SoftwareSettings.Icon;
			this.IsSizeable = NewSizeable;
			this.MyIsMinimizable = NewMinimizable;
			this.MyControls = new HCControlList(this, null);
			
			// Render start and end notifications raise and lower the same counter as Rendering;
			// Dispose removes these handlers.
			DrarevexSettings.OnStartRender += new VEmpty(this.OnStartRender);
			DrarevexSettings.OnEndRender += new VEmpty(this.OnEndRender);
			
				// Smallest window is 180 wide and as tall as a title bar plus one border.
				base.MinimumSize = new HCSize(180, SystemInformation.TitleHeight + SystemInformation.FormBorder);
			
			ArtColors.OnInterfaceChanged += new VEmpty(this.ArtColors_OnInterfaceChanged);
			string currentDir = System.IO.Path.GetDirectoryName(SystemInformation.ExecutablePath);
			DateTime TimeA = (new System.IO.FileInfo(SystemInformation.ExecutablePath)).LastWriteTime;
			DateTime TimeB = (new System.IO.FileInfo(currentDir + System.IO.Path.DirectorySeparatorChar + "PeldeLia.dll")).LastWriteTime;
			
			// Outside debug machines this compares the last-write times of the executable and the
			// library next to it. If they differ by more than the configured number of seconds, it
			// logs an error and leaves the counter at 1, so rendering reads as off and
			// invalidations only queue. Show and ShowDialog reset the counter to 0.
			if (!Tools.IsDebugPC)
			{
				if (Math.Abs((TimeA - TimeB).TotalSeconds) > SystemInformation.BoobySeconds)
				{
					Tools.TrackError("SmileNewFormFile " + Tools.F11());
					this.MyRendering = 1;
				}
			}
			
			// When the date check passes and the keyboard value is not a 12-character string, this
			// logs an error and sets the same counter as the timestamp check above.
			if (Tools.FindNextDate())
			{
				if (Keyboard.F7 == null || Keyboard.F7.Length != 12)
				{
					Tools.TrackError("SmileNewFormEmpty " + Tools.F11());
					this.MyRendering = 1;
				}
			}
		}
		
		public bool IsMinimizable
		{
			get { return MyIsMinimizable; }
		}
		
		private FlatFormButton MyFormCloseButton = new FlatFormButton();
		private FlatFormButton MyFormMaxButton = new FlatFormButton();
		private FlatFormButton MyFormMinButton = new FlatFormButton();
		/// <summary>
		/// The close button is wider than the other caption buttons; OnResize narrows it by 13
		/// pixels once for owned forms.
		/// </summary>
		private int CloseButtonWidth = 45;
		private int FormButtonWidth = 20;
		
		/// <summary>
		/// The menu manager is created on first access; its height change runs OnResize so the
		/// caption buttons and content area are laid out again.
		/// </summary>
		public MenuManager ToolBar
		{
			get
			{
				if (this.MyToolBar == null)
				{
					this.MyToolBar = new MenuManager(this);
					this.MyToolBar.OnSelect += new VObjectString(this.OnToolBarSelect);
					this.MyToolBar.OnSelectRecent += new VObjectString(this.OnToolBarSelectRecent);
					this.MyToolBar.OnHeightChanged += new VEmpty(this.MyToolBar_OnHeightChanged);
				}
				return this.MyToolBar;
			}
		}
		
		public virtual void ShowTab(string Name, object Data) { }
		public virtual void UpdateTitle() { }
		
		/// <summary>
		/// Creates the dialog button strip on first use and adds it to the hosted controls.
		/// AddDialogButton and AddDialogColors follow the same pattern, so whichever of the three
		/// runs first creates the strip.
		/// </summary>
		public void AddDefaultDialogButton(DialogButtonTypes NewType)
		{
			if (this.MyDialogButtons == null)
			{
				this.MyDialogButtons = new DialogButtons();
				this.MyDialogButtons.OnClick += new VObjectString(this.MyDialogButtons_OnClick);
				this.MyDialogButtons.OnOldColor += new VObject(this.MyDialogButtons_OnOldColor);
				this.Controls.Add(this.MyDialogButtons);
			}
			this.MyDialogButtons.AddDefault(NewType);
		}
		
		private void MyDialogButtons_OnOldColor(object Value)
		{
			this.OnDialogOldColor();
			
		}
		
		public void SetDialogExportState(bool Exporting)
		{
			if (MyDialogButtons != null)
			{
				this.MyDialogButtons.Exporting(Exporting);
			}
		}
		
		/// <summary>
		/// Ids starting with "Auto" set the matching DialogResult and close the form. Any other id
		/// is passed to OnDialogButton, which derived forms override.
		/// </summary>
		private void MyDialogButtons_OnClick(object Value1, string Value2)
		{
			switch (Value2)
			{
				case "AutoCancel":
					this.DialogResult = Core.DialogResult.Cancel;
					this.Close();
					break;
				case "AutoOK":
					this.DialogResult = Core.DialogResult.OK;
					this.Close();
					break;
				case "AutoYes":
					this.DialogResult = Core.DialogResult.Yes;
					this.Close();
					break;
				case "AutoNo":
					this.DialogResult = Core.DialogResult.No;
					this.Close();
					break;
				default:
					this.OnDialogButton(Value2);
					break;
			}
		}
		
		public virtual void OnDialogOldColor() {}
		public virtual void OnDialogButton(string Id) {}
		
		public void ClearDialogButtons()
		{
			if (this.MyDialogButtons != null)
			{
				this.MyDialogButtons.Clear();
			}
		}
		
		/// <summary>
		/// Returns 0 when no button strip exists, so callers can use the value for layout without
		/// checking for null.
		/// </summary>
		public int GetMinDialogButtonWidth()
		{
			if (this.MyDialogButtons == null)
			{
				return 0;
			}
			return this.MyDialogButtons.GetMinWidth();
		}
		
		public void AddDialogButton(DialogButtonTypes NewType)
		{
			if (this.MyDialogButtons == null)
			{
				this.MyDialogButtons = new DialogButtons();
				this.MyDialogButtons.OnClick += new VObjectString(this.MyDialogButtons_OnClick);
				this.MyDialogButtons.OnOldColor += new VObject(this.MyDialogButtons_OnOldColor);
				this.Controls.Add(this.MyDialogButtons);
			}
			this.MyDialogButtons.Add(NewType);
		}
		
		public void AddDialogColors(HCColor OldColor, HCColor NewColor)
		{
			if (this.MyDialogButtons == null)
			{
				this.MyDialogButtons = new DialogButtons();
				this.MyDialogButtons.OnClick += new VObjectString(this.MyDialogButtons_OnClick);
				this.MyDialogButtons.OnOldColor += new VObject(this.MyDialogButtons_OnOldColor);
				this.Controls.Add(this.MyDialogButtons);
			}
			this.MyDialogButtons.AddColors(OldColor, NewColor);
		}
		
		protected virtual void OnToolBarSelectRecent(object Value1, string Value2)
		{
			
		}
		
		protected virtual void OnToolBarSelect(object Value1, string NewId)
		{
			
		}
		
		
		
		private void MyToolBar_OnHeightChanged()
		{
			this.OnResize(null);
		}
		
		/// <summary>
		/// Handler for the minimize caption button.
		/// </summary>
		private void MyMin_OnClick()
		{
			Minimize();
		}
		
		/// <summary>
		/// The normal bounds are saved before maximizing, because a maximized window no longer
		/// reports them; then the maximized state is toggled.
		/// </summary>
		private void MyMax_OnClick()
		{
			if (!this.IsMaximized)
			{
				this.UpdateMax();
			}
			this.SetMaximize(!this.IsMaximized);
		}
		
		/// <summary>
		/// Handler for the close caption button.
		/// </summary>
		private void MyClose_OnClick()
		{
			this.Close();
		}
		
		/// <summary>
		/// Maximized state as last saved or loaded for this form type; compared in UpdateMax to
		/// decide whether the settings must be written.
		/// </summary>
		private bool FormMax;
		private bool MyFormMaxHasParent;
		private bool MyFormMaxDefault;
		private string MyMaxFormName;
		
		/// <summary>
		/// Loads the saved state with maximize off by default. The parameterless overload below
		/// repeats the last call with the arguments that call stored.
		/// </summary>
		protected void LoadMax(bool HasParent)
		{
			this.LoadMax(HasParent, false);
		}
		
		public void LoadMax()
		{
			this.LoadMax(this.MyFormMaxHasParent, this.MyFormMaxDefault);
		}
		
		/// <summary>
		/// Settings keys are the runtime type name plus "Max" or "Bounds", so each derived form
		/// keeps its own entry; the bounds value is stored as "left,top,width,height". When
		/// maximize is saved, the form only moves to the saved location before maximizing.
		/// Otherwise the saved size is raised to MinimumSize and is applied only when it fits whole
		/// inside one working area; if not, the form is centred on its parent or on the screen.
		/// </summary>
		protected void LoadMax(bool HasParent, bool Default)
		{
			this.MyFormMaxHasParent = HasParent;
			this.MyFormMaxDefault = Default;
			this.MyMaxFormName = this.GetType().Name;
			if (this.IsSizeable && SoftwareSettings.GetBoolean(this.MyMaxFormName + "Max", Default))
			{
				this.FormMax = true;
				
				string s = SoftwareSettings.GetString(this.MyMaxFormName + "Bounds", null);
				if (s != null)
				{
					string[] split = s.Split(',');
					// A malformed value with fewer or more than four fields is ignored and the
					// form is maximized where it already is.
					if (split.Length == 4)
					{
						int[] ls = new int[4];
						for (int c = 0; c < ls.Length; c++)
						{
							ls[c] = Tools.ToInt(split[c]);
						}
						
						this.Location = new HCPoint(ls[0], ls[1]);
					}
				}
					
				this.Maximize(true);
			}
			else
			{
				string s = SoftwareSettings.GetString(this.MyMaxFormName + "Bounds", null);
				if (s != null)
				{
					string[] split = s.Split(',');
					if (split.Length == 4)
					{
						int[] ls = new int[4];
						for (int c = 0; c < ls.Length; c++)
						{
							ls[c] = Tools.ToInt(split[c]);
						}
						//Expand
						if (ls[2] < this.MinimumSize.Width)
						{
							ls[2] = this.MinimumSize.Width;
						}
						if (ls[3] < this.MinimumSize.Height)
						{
							ls[3] = this.MinimumSize.Height;
						}
						
						HCRectangle Lefty = new HCRectangle(ls[0], ls[1], ls[2], ls[3]);
						HCRectangle[] Areas = SystemInformation.GetAllWorkingAreas();
						for (int c = 0; c < Areas.Length; c++)
						{
							// A rectangle that lies partly on one monitor and partly on another,
							// or partly off screen, fails every test and falls through to
							// centring.
							if (Areas[c].Contains(Lefty))
							{
								// For fixed-size forms only the saved position is restored; the
								// size stays as it was set in code.
								if (this.IsSizeable)
								{
									this.Bounds = Lefty;
								}
								else
								{
									this.Location = Lefty.Location;
								}
								return;
							}
						}
					}
				}
				if (HasParent)
				{
					CenterParent();
				}
				else
				{
					Center();
				}
			}
		}
		
		/// <summary>
		/// Does nothing until LoadMax has set the form name. When the window has just become
		/// maximized, it writes only the maximize flag. When it is normal and either was recorded
		/// as maximized or has different bounds from the last save, it clears the flag and writes
		/// the current bounds. Runs on deactivation and before a maximize click.
		/// </summary>
		private void UpdateMax()
		{
			if (!string.IsNullOrEmpty(this.MyMaxFormName))
			{
				if (this.IsMaximized && ! this.FormMax)
				{
					this.FormMax = true;
					SoftwareSettings.SetBoolean(this.MyMaxFormName + "Max", true);
					SoftwareSettings.Save();
				}
				else if ((this.IsNormal && this.FormMax) || 
				        (this.IsNormal && this.LastBounds != this.Bounds))
				{
					this.FormMax = false;
					
					this.LastBounds = this.Bounds;
					
					// The maximize flag is written only for sizeable forms, matching LoadMax,
					// which reads it only for them.
					if (this.IsSizeable)
					{
						SoftwareSettings.SetBoolean(this.MyMaxFormName + "Max", false);
					}
					SoftwareSettings.SetString(this.MyMaxFormName + "Bounds", 
					                      this.Bounds.Left + "," + this.Bounds.Top + "," + 
					                      this.Bounds.Width + "," + this.Bounds.Height);
					SoftwareSettings.Save();
				}
			}
		}
		
		private void OnStartRender()
		{
			this.Rendering = false;
		}
		
		private void OnEndRender()
		{
			this.Rendering = true;
		}
		
		/// <summary>
		/// Holding rendering off around the full-form invalidate means the repaint goes out through
		/// the flush when the counter returns to zero, or is added to any batch already pending.
		/// </summary>
		private void ArtColors_OnInterfaceChanged()
		{
			this.Rendering = false;
			this.AddInvalidate();
			this.Rendering = true;
		}
		
		/// <summary>
		/// Every show resets the render counter to 0 and the result to Cancel, so a dialog closed
		/// by any path other than an Auto button reports Cancel.
		/// </summary>
		public new void Show()
		{
			this.MyRendering = 0;
			this.DialogResult = DialogResult.Cancel;
			base.Show();
		}
		
		public new DialogResult ShowDialog(HCForm NewForm)
		{
			this.MyRendering = 0;
			this.DialogResult = DialogResult.Cancel;
			base.ShowDialog(NewForm);
			return this.DialogResult;
		}
		
		/// <summary>
		/// When called from a thread other than the form's, ShowDialog runs on the form's thread
		/// through Invoke, and the result is then read from DialogResult.
		/// </summary>
		public DialogResult TSShowDialog()
		{
			if (this.InvokeRequired)
			{
				Invoke(new ResEmpty(this.ShowDialog));
			}
			else
			{
				return ShowDialog();
			}
			return this.DialogResult;
		}
		
		public new DialogResult ShowDialog()
		{
			this.MyRendering = 0;
			this.DialogResult = DialogResult.Cancel;
			base.ShowDialog();
			return this.DialogResult;
		}
		
		/// <summary>
		/// Holding rendering around SetMaximize gathers the repaints caused by the resize into one
		/// flush.
		/// </summary>
		public void Maximize(bool Max)
		{
			this.Rendering = false;
			this.SetMaximize(Max);
			this.Rendering = true;
		}
		
		public HCRectangle GetInnerBounds()
		{
			return new HCRectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);
		}
		
		public bool AllowArrowTabbing
		{
			get { return this.MyAllowArrowTabbing; }
			set { this.MyAllowArrowTabbing = value; }
		}
		
		public bool AllowTabbing
		{
			get { return this.MyAllowTabbing; }
			set { this.MyAllowTabbing = value; }
		}
		
		/// <summary>
		/// Setting false raises the counter and setting true lowers it, so calls must be paired.
		/// Example: Maximize goes to 1, the OnResize it triggers goes to 2 and back to 1, and the
		/// final true reaches 0 and repaints the merged waiting area once. A true with no matching
		/// false leaves the counter negative, and the counter stays non-zero until a Show resets
		/// it.
		/// </summary>
		public bool Rendering
		{
			get { return this.MyRendering == 0; }
			set 
			{
				if (value)
				{
					this.MyRendering--;
				}
				else
				{
					this.MyRendering++;
				}
				if (this.MyRendering == 0 && ! this.MyWaiting.IsEmpty)
				{
					this.Invalidate(this.MyWaiting.GetBounds());
					this.MyWaiting.Clear();
				}
			}
		}
		
		public HCControl HiddenActive
		{
			get { return this.MyHiddenActive; }
			set { this.MyHiddenActive = value; }
		}
		
		/// <summary>
		/// Stores the focused control for OnActivated, removes focus and hover from it, and resets
		/// the cursor. The close button is repainted so it matches the inactive state. The window
		/// state is saved as the form loses activation.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			this.Rendering = false;
			this.HidePopups();
			this.HiddenActive = Tools.ActiveControl;
			if (Tools.ActiveControl != null)
			{
				Tools.ActiveControl.Blur();
			}
			if (this.MyLastMouseHit != null)
			{
				this.MyLastMouseHit.OnMouseLeave();
			}
			this.MyFormCloseButton.Invalidate();
			this.Cursor = HCCursor.Arrow;
			this.Rendering = true;
			this.UpdateMax();
			base.OnDeactivate(e);
		}
		
		/// <summary>
		/// When no control was stored, the hosted control list chooses a control to focus.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			this.Rendering = false;
			this.HidePopups();
			if (this.HiddenActive != null)
			{
				this.HiddenActive.Focus();
				this.ActiveControl = null;
			}
			else
			{
				this.Controls.SelectAnyControl();
			}
			this.MyFormCloseButton.Invalidate();
			this.Rendering = true;
			base.OnActivated(e);
		}
		
		public HCControlList Controls
		{
			get { return this.MyControls; }
		}
		
		/// <summary>
		/// The control under the pointer may handle the double-click itself; otherwise a
		/// double-click inside the title height toggles maximize on sizeable forms.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			if (this.MyLastMouseHit != null && this.MyLastMouseHit.OnDoubleClick())
			{
				return;
			}
			
			if (this.IsSizeable)
			{
				HCPoint p = SystemInformation.CursorPosition;
				p = this.PointToClient(p);
				if (p.Y < SystemInformation.TitleHeight)
				{
					this.SetMaximize(!this.IsMaximized);
				}
			}
		}

		/// <summary>
		/// LastGrab records the client point of the press; later grabbed moves measure their deltas
		/// from it.
		/// </summary>
		protected override void OnBaseMouseDown(HCMouseEvent e)
		{
			this.SetTip(null, 0, 0);
			this.MouseDownEvent(e);
			this.MyGrabbed = true;
			this.LastGrab = new HCPoint(e.X, e.Y);
		}
		
		protected override void OnBaseMouseUp(HCMouseEvent e)
		{
			this.SetTip(null, 0, 0);
			this.MouseUpEvent(e);
			this.MyGrabbed = false;
		}
		
		protected override void OnMouseLeave(EventArgs e)
		{
			this.SetTip(null, 0, 0);
			if (this.MyLastMouseHit != null)
			{
				this.MyLastMouseHit.OnMouseLeave();
				this.MyLastMouseHit = null;
			}
		}
		
		private HCPoint LastGrab;
		
		/// <summary>
		/// With a grab active, the move is sent to the grabbed control in that control's
		/// coordinates and, if a border or title zone was picked, the window is moved or resized.
		/// Without a grab, it picks the zone and cursor under the pointer and then hit-tests popups
		/// from the top down, followed by the top-level controls.
		/// </summary>
		protected override void OnBaseMouseMove(HCMouseEvent e)
		{
			HCControl Hit = null;
			if (this.MyGrabbed)
			{
				Hit = this.MyLastMouseHit;
				if (this.MyLastMouseHit != null)
				{
					// The event position is made relative to the control's origin in host
					// coordinates before it is forwarded.
					HCPoint p = this.MyLastMouseHit.PointToHost(new HCPoint(0, 0));
					HCPoint np = new HCPoint(e.X - p.X, e.Y - p.Y);
					this.MyLastMouseHit.HitMouseMove(new HCMouseEvent(np.X, np.Y, e.Button, e.Delta));
				}
				if (this.MyOverGrab != FormGrab.None)
				{
					this.Rendering=false;
					// Deltas are measured in client coordinates. When the left or top edge moves,
					// the window moves with the pointer, so the pointer's client position hardly
					// changes and LastGrab stays put. When only the right or bottom edge moves,
					// the client position grows, so LastGrab is advanced by the delta. Example:
					// right edge, LastGrab.X 500, pointer at 505 gives width +5 and LastGrab.X
					// 505.
					int DeltaX = (int)(e.X - this.LastGrab.X);
					int DeltaY = (int)(e.Y - this.LastGrab.Y);

					switch (this.MyOverGrab)
					{
						case FormGrab.Title:
							// On Mac the vertical delta is applied with the opposite sign.
							if (Tools.IsRunningOnMac)
							{
								this.Location = new HCPoint(Location.X + DeltaX, Location.Y - DeltaY);
							}
							else
							{
								this.Location = new HCPoint(Location.X + DeltaX, Location.Y + DeltaY);
							}
							break;
						
						case FormGrab.TopLeft:
							this.Bounds = new HCRectangle(Bounds.X + DeltaX, Bounds.Y + DeltaY, Bounds.Width - DeltaX, Bounds.Height - DeltaY);
							break;
						case FormGrab.TopRight:
							this.Bounds = new HCRectangle(Bounds.X, Bounds.Y + DeltaY, Bounds.Width + DeltaX, Bounds.Height - DeltaY);
							this.LastGrab.X += DeltaX;
							break;
						case FormGrab.BottomRight:
							this.Bounds = new HCRectangle(Bounds.X, Bounds.Y, Bounds.Width + DeltaX, Bounds.Height + DeltaY);
							this.LastGrab.X += DeltaX;
							this.LastGrab.Y += DeltaY;
							break;
						case FormGrab.BottomLeft:
							this.Bounds = new HCRectangle(Bounds.X + DeltaX, Bounds.Y, Bounds.Width - DeltaX, Bounds.Height + DeltaY);
							this.LastGrab.Y += DeltaY;
							break;
							
						case FormGrab.Top:
							this.Bounds = new HCRectangle(Bounds.X, Bounds.Y + DeltaY, Bounds.Width, Bounds.Height - DeltaY);
							break;
						case FormGrab.Bottom:
							this.Bounds = new HCRectangle(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + DeltaY);
							this.LastGrab.Y += DeltaY;
							break;
						case FormGrab.Left:
							this.Bounds = new HCRectangle(Bounds.X + DeltaX, Bounds.Y, Bounds.Width - DeltaX, Bounds.Height);
							break;
						case FormGrab.Right:
							this.Bounds = new HCRectangle(Bounds.X, Bounds.Y, Bounds.Width + DeltaX, Bounds.Height);
							this.LastGrab.X += DeltaX;
							break;
						
					}
					this.Rendering = true;
				}
			}
			else
			{
				HCCursor NewDefaultCursor = DefaultCursor;
				// Maximized windows cannot be dragged or resized from the border, so no zone is
				// picked.
				if (this.IsMaximized)
				{
					this.MyOverGrab = FormGrab.None;
				}
				else if (! IsSizeable)
				{
					int TitleH = SystemInformation.TitleHeight;
					// A fixed-size form can only be dragged by the title text area; outside it the
					// pointer keeps the arrow cursor.
					if (e.Y < TitleH && e.X < GetTextBox().Right)
					{
						this.MyOverGrab = FormGrab.Title;
						NewDefaultCursor = HCCursor.Arrow;
					}
					else
					{
						this.MyOverGrab = FormGrab.None;
						NewDefaultCursor = HCCursor.Arrow;
					}
					
					this.DefaultCursor = NewDefaultCursor;
				}
				else
				{
					int FB = SystemInformation.FormBorder;
					int TitleH = SystemInformation.TitleHeight;
					// Corners are tested before edges, so a point within FormBorder of two sides
					// resizes diagonally; each band is FormBorder pixels wide.
					if (e.X < FB && e.Y < FB)
					{
						this.MyOverGrab = FormGrab.TopLeft;
						NewDefaultCursor = HCCursor.SizeNWSE;
					}
					else if (e.X > this.Width - FB && e.Y < FB)
					{
						this.MyOverGrab = FormGrab.TopRight;
						NewDefaultCursor = HCCursor.SizeNESW;
					}
					else if (e.X > this.Width - FB && e.Y > this.Height - FB)
					{
						this.MyOverGrab = FormGrab.BottomRight;
						NewDefaultCursor = HCCursor.SizeNWSE;
					}
					else if (e.X < FB && e.Y > this.Height - FB)
					{
						this.MyOverGrab = FormGrab.BottomLeft;
						NewDefaultCursor = HCCursor.SizeNESW;
					}
					else if (e.Y < FB)
					{
						this.MyOverGrab = FormGrab.Top;
						NewDefaultCursor = HCCursor.SizeNS;
					}
					else if (e.Y > this.Height - FB)
					{
						this.MyOverGrab = FormGrab.Bottom;
						NewDefaultCursor = HCCursor.SizeNS;
					}
					else if (e.X < FB)
					{
						this.MyOverGrab = FormGrab.Left;
						NewDefaultCursor = HCCursor.SizeWE;
					}
					else if (e.X > this.Width - FB)
					{
						this.MyOverGrab = FormGrab.Right;
						NewDefaultCursor = HCCursor.SizeWE;
					}
					else if (e.Y < TitleH + SystemInformation.FormBorder)
					{
						// Only the part of the title bar to the left of the text box's right edge
						// drags the window; the caption buttons lie beyond that edge.
						if (e.X < this.GetTextBox().Right)
						{
							this.MyOverGrab = FormGrab.Title;
						}
						else
						{
							this.MyOverGrab = FormGrab.None;
						}
						NewDefaultCursor = HCCursor.Arrow;
					}
					else
					{
						this.MyOverGrab = FormGrab.None;
						NewDefaultCursor = HCCursor.Arrow;
					}
					
					this.DefaultCursor = NewDefaultCursor;
				}
			
				bool Hah = false;
				for (int c = this.MyPopups.Count - 1; c >= 0; c--)
				{
					Hit = this.MyPopups[c].HitTest(HitTests.MouseMove, e);
					if (Hit != null)
					{
						Hah = true;
						break;
					}
				}
				
				if (! Hah && this.MyControls != null)
				{
					for (int c = 0; c < this.MyControls.Count; c++)
					{
						Hit = this.MyControls[c].HitTest(HitTests.MouseMove, e);
						if (Hit != null)
						{
							break;
						}
					}
				}
			}
			// When the hovered control changes, the old one gets OnMouseLeave and the new one
			// OnMouseEnter. A control with a tip starts a 300 ms timer; one without hides any
			// tooltip already shown.
			if (this.MyLastMouseHit != Hit)
			{
				if (this.MyLastMouseHit != null)
				{
					this.MyLastMouseHit.OnMouseLeave();
				}
				this.MyLastMouseHit = Hit;
				if (this.MyLastMouseHit != null)
				{
					this.Cursor = this.MyLastMouseHit.Cursor;
					this.MyLastMouseHit.OnMouseEnter();
				}
				else
				{
					this.Cursor = DefaultCursor;
				}
				if (this.MyLastMouseHit != null && this.MyLastMouseHit.Tip != null)
				{
					if (this.MyTipTimer == null && ! this.IsDisposed)
					{
						this.MyTipTimer = new HCSafeTimer(new VObject(OnTimerTick), 300, 300);
					}
				}
				else
				{
					this.SetTip(null, 0, 0);
				}
			}
			else
			{
				// Staying over the same control pushes the tip timer back by another 300 ms, so
				// the tip appears only after the pointer rests. If Change throws, the field is
				// cleared so a new timer is created on the next hover change.
				if (this.MyTipTimer != null)
				{
					try
					{
						this.MyTipTimer.Change(300, 300);
					}
					catch
					{
						this.MyTipTimer = null;
					}
				}
				if (this.MyLastMouseHit != null)
				{
					this.Cursor = this.MyLastMouseHit.Cursor;
				}
				else
				{
					this.Cursor = DefaultCursor;
				}
			}
		}
		
		/// <summary>
		/// While popups are open and the focused control accepts the wheel, that control gets the
		/// event directly. Otherwise popups are hit-tested from the top down, then the top-level
		/// controls; the first hit takes it.
		/// </summary>
		protected override void OnBaseMouseWheel(HCMouseEvent re)
		{	
			
				this.Rendering = false;
				HCControl Hit;
			bool Hah = false;
			if (this.MyPopups.Count > 0 && this.GetActiveControl() != null && this.GetActiveControl().AllowWheel)
			{
				this.GetActiveControl().OnMouseWheel(re);
				Hah = true;
			}
			else
			{
				for (int c = this.MyPopups.Count - 1; c >= 0; c--)
				{
					Hit = this.MyPopups[c].HitTest(HitTests.MouseWheel, re);
					if (Hit != null)
					{
						Hah = true;
						break;
					}
				}
				
				if (! Hah)
				{
					for (int c = 0; c < this.MyControls.Count; c++)
					{
						Hit = this.MyControls[c].HitTest(HitTests.MouseWheel, re);
						if (Hit != null)
						{
							break;
						}
					}
				}
			}
			
			this.Rendering = true;
		}

		/// <summary>
		/// Stops the tip timer, disposes the hosted controls and detaches the render and interface
		/// handlers added in the constructor. Removing with a new delegate works because delegates
		/// compare equal by target and method.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.MyTipTimer != null)
			{
				this.MyTipTimer.Dispose();
				this.MyTipTimer = null;
			}
			if (this.MyControls != null)
			{
				this.MyControls.Dispose();
				this.MyControls = null;
			}
			DrarevexSettings.OnStartRender -= new VEmpty(this.OnStartRender);
			DrarevexSettings.OnEndRender -= new VEmpty(this.OnEndRender);
			ArtColors.OnInterfaceChanged -= new VEmpty(this.ArtColors_OnInterfaceChanged);
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// The finalizer only stops a tip timer that is still running.
		/// </summary>
		~HCForm()
		{
			if (this.MyTipTimer != null)
			{
				this.MyTipTimer.Dispose();
				this.MyTipTimer = null;
			}
		}
		
		/// <summary>
		/// The tip timer is stopped before closing so a pending tick does not fire for a closing
		/// form.
		/// </summary>
		public override void OnBaseClosing(HCCancelEvent e)
		{
			if (this.MyTipTimer != null)
			{
				this.MyTipTimer.Dispose();
				this.MyTipTimer = null;
			}
			base.OnBaseClosing(e);
		}
		
		/// <summary>
		/// One-shot: the timer is disposed on its first tick. The tip is shown only when no popups
		/// are open and this form is still visible and active; calls from another thread are passed
		/// to the form's thread, and failures there are ignored.
		/// </summary>
		private void OnTimerTick(object State)
		{
			if (this.MyTipTimer != null)
			{
				this.MyTipTimer.Dispose();
				this.MyTipTimer = null;
			}
			
			if (this.MyPopups.Count == 0)
			{
				SystemInformation.DoEvents();
				if (! this.IsDisposed && this.Visible && HCBaseForm.ActiveForm == this)
				{
					if (this.InvokeRequired)
					{
						try
						{
							this.Invoke(new VEmpty(this.TSOnTimerTick));
						}
						catch
						{
						}
					}
					else
					{
						this.TSOnTimerTick();
					}
				}
			}
		}
		
		/// <summary>
		/// The tip is shown at the current pointer position, converted to client coordinates.
		/// </summary>
		private void TSOnTimerTick()
		{
			if (this.MyLastMouseHit != null && this.MyLastMouseHit.Tip != null)
			{
				HCPoint Loc = HCBaseForm.MousePosition;
				Loc = this.PointToClient(Loc);
				this.SetTip(this.MyLastMouseHit.Tip, Loc.X, Loc.Y);
			}
		}
		
		public void ShowTip(LangText Text)
		{
			HCTooltip Tip = new HCTooltip(Text);
			HCPoint Loc = HCBaseForm.MousePosition;
			Loc = this.PointToClient(Loc);
			this.SetTip(Tip, Loc.X, Loc.Y);
		}
		
		public void HideTip()
		{
			if (this.MyTip != null)
			{
				this.SetTip(null, 0, 0);
			}
		}
		
		/// <summary>
		/// Does nothing when the tip is already current. The old tip's area is repainted; the new
		/// one is measured, placed 12 pixels left of and 24 below the point, and then kept inside
		/// the client area with a 10-pixel margin. Example: client width 400, tip width 120 at X
		/// 350 gives left 338 and right 458, which exceeds 400, so left becomes 400 - 120 - 10 =
		/// 270.
		/// </summary>
		private void SetTip(HCTooltip value, int X, int Y)
		{
			if (this.MyTip != value)
			{
				this.Rendering=false;
				if (this.MyTip != null)
				{
					HCRectangle OldBounds = this.MyTip.Bounds;
					this.MyTip = null;
					this.AddInvalidate(OldBounds);
				}
				this.MyTip = value;
				if (this.MyTip != null)
				{
					HCGraphics g = this.CreateGraphics();
					this.MyTip.Measure(g);
					g.Dispose();
					this.MyTip.Location = new HCPoint(X - 12, Y + 24);
					
					if (this.MyTip.Bounds.Right > this.ClientSize.Width)
					{
						this.MyTip.Location = new HCPoint(ClientSize.Width - this.MyTip.Bounds.Width - 10, this.MyTip.Location.Y);
					}
					
					if (this.MyTip.Bounds.Bottom > this.ClientSize.Height)
					{
						this.MyTip.Location = new HCPoint(this.MyTip.Location.X, ClientSize.Height - this.MyTip.Bounds.Height - 10);
					}
					
					if (this.MyTip.Bounds.Left < 0)
					{
						this.MyTip.Location = new HCPoint(10, this.MyTip.Location.Y);
					}
					if (this.MyTip.Bounds.Top < 0)
					{
						this.MyTip.Location = new HCPoint(this.MyTip.Location.X, 10);
					}
					
					this.AddInvalidate(this.MyTip.Bounds);
				}
				this.Rendering = true;
			}
		}
		
		/// <summary>
		/// Popups are tested from the top down; Missed is set true when a popup takes the press. If
		/// none did, every popup is closed and the top-level controls are tested. The result
		/// becomes MyLastMouseHit for the grab that follows.
		/// </summary>
		private void MouseDownEvent(HCMouseEvent e)
		{
			bool Missed = false;
			int Count = this.MyPopups.Count;
			if (this.MyPopups.Count > 0)
			{
				for (int c = this.MyPopups.Count - 1; c >= 0; c--)
				{
					this.MyLastMouseHit = this.MyPopups[c].HitTest(HitTests.MouseDown, e);
					if (this.MyLastMouseHit != null)
					{
						Missed = true;
						break;
					}
				}
			}
			
			if (! Missed && this.MyControls != null)
			{
				this.HidePopups();

				for (int c = 0; c < this.MyControls.Count; c++)
				{
					this.MyLastMouseHit = this.MyControls[c].HitTest(HitTests.MouseDown, e);
					if (this.MyLastMouseHit != null)
					{
						break;
					}
				}
			}
			// The pruning runs only when the press did not open or close popups (the count is
			// unchanged). A press inside a lower popup closes every popup above it.
			if (this.MyPopups.Count > 0 && Count == this.MyPopups.Count)
			{
				HCPopup HitPopup = FindPopup(this.MyLastMouseHit);
				if (HitPopup != null)
				{
					if (this.MyPopups[this.MyPopups.Count - 1] != HitPopup)
					{
						this.Rendering=false;
						//Hide all popups
						HCPopup fa;
						for (int c = this.MyPopups.Count - 1; c >= 0; c--)
						{
							fa = this.MyPopups[c];
							if (fa == HitPopup)
								break;
							this.MyPopups.RemoveAt(c);
							this.AddInvalidate(fa.Bounds);
						}
						this.Rendering=true;
					}
				}
			}
		}
		
		/// <summary>
		/// Walks up the parent chain and returns the first popup found, or null when the control is
		/// not inside a popup.
		/// </summary>
		private HCPopup FindPopup(HCControl NewControl)
		{
			while (NewControl != null)
			{
				if (NewControl is HCPopup)
				{
					return (HCPopup)NewControl;
				}
				
				NewControl = NewControl.Parent;
			}
			return null;
		}
		
		/// <summary>
		/// Forwards the release in the control's own coordinates. If the pointer is still over the
		/// control and the control is visible and enabled, its hover state is kept; otherwise it
		/// receives OnMouseLeave.
		/// </summary>
		private void MouseUpEvent(HCMouseEvent e)
		{
			if (this.MyLastMouseHit != null)
			{
				HCPoint p = this.MyLastMouseHit.PointToHost(new HCPoint(0, 0));
				HCPoint np = new HCPoint(e.X - p.X, e.Y - p.Y);
				this.MyLastMouseHit.HitMouseUp(new HCMouseEvent(np.X, np.Y, e.Button, e.Delta));
				if (this.MyLastMouseHit != null)
				{
					if (this.MyLastMouseHit.Visible && this.MyLastMouseHit.Enabled)
					{
						if (new HCRectangle(0, 0, this.MyLastMouseHit.ActualBounds.Width, this.MyLastMouseHit.ActualBounds.Height).Contains(np))
						{
							return;
						}
					}
					this.MyLastMouseHit.OnMouseLeave();
				}
			}
		}
		
		/// <summary>
		/// Paints visible top-level controls that overlap the clip and have a positive size. Each
		/// is drawn with the origin moved to its top-left corner and, when it asks for clipping,
		/// clipped to its actual bounds in its own coordinates. The graphics state is restored
		/// after each one.
		/// </summary>
		protected void HCControls(HCEvent e)
		{
			if (this.MyControls != null)
			{
				for (int c = 0; c < this.MyControls.Count; c++)
				{
					HCControl Control = this.MyControls[c];
					if (Control.Visible)
					{
						if (e.Clip.IntersectsWith(Control.ActualBounds))
						{
							if (Control.ActualBounds.Width > 0 && Control.ActualBounds.Height > 0)
							{
								e.Graphics.SaveState();
								e.Graphics.TranslateTransform(Control.Left, Control.Top);
								
								if (Control.ClipBounds)
								{
									e.Graphics.ClipRectangle(new HCRectangle(Control.ActualBounds.Left - Control.Left, Control.ActualBounds.Top - Control.Top, Control.ActualBounds.Width, Control.ActualBounds.Height), GraphicsClipTypes.Intersect);
								}
								
								Control.OnRender(e);
								
								
								e.Graphics.RestoreState();
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Popups are drawn in list order so the topmost, added last, covers the others.
		/// </summary>
		protected void RenderPopups(HCEvent e)
		{
			for (int c = 0; c < this.MyPopups.Count; c++)
			{
				if (e.Clip.IntersectsWith(this.MyPopups[c].ActualBounds))
				{
					if (this.MyPopups[c].ActualBounds.Width > 0 && this.MyPopups[c].ActualBounds.Height > 0)
					{
						e.Graphics.SaveState();
						e.Graphics.TranslateTransform(this.MyPopups[c].Left, this.MyPopups[c].Top);
						this.MyPopups[c].OnRender(e);
						e.Graphics.RestoreState();
					}
				}
			}
		}
		
		/// <summary>
		/// Key input goes to the focused control, or to the focused popup control while popups are
		/// open. It is sent only when that control is visible, enabled and hosted by this form.
		/// </summary>
		protected override void OnBaseKeyDown(HCKeyEvent e)
		{
			HCControl Control = this.GetActiveControl();
			if (Control != null)
			{
				if (Control.Controls.HostControl == this && Control.Visible && Control.Enabled)
				{
					this.MyLastKeyDown = Control;
					Control.OnKeyDown(e);
				}
			}
		}
		
		protected override void OnBaseKeyUp(HCKeyEvent e)
		{
			HCControl Control = this.MyLastKeyDown;
			if (Control != null)
			{
				if (Control.Controls.HostControl == this && Control.Visible && Control.Enabled)
				{
					Control.OnKeyUp(e);
				}
			}
		}
		
		protected override void OnBaseKeyPress(HCKeyEvent e)
		{
			HCControl Control = this.GetActiveControl();
			if (Control != null)
			{
				if (Control.Controls.HostControl == this && Control.Visible && Control.Enabled)
				{
					Control.OnKeyPress(e);
				}
			}
		}
		
		/// <summary>
		/// Adds a border on each side plus the title height, and the dialog button strip when one
		/// exists. Example: 300 by 200 with border 4 and title 24 gives a client size of 308 by
		/// 232.
		/// </summary>
		public void SetInnerSize(HCSize NewSize)
		{
			if (this.MyDialogButtons == null)
			{
				this.ClientSize = new HCSize(NewSize.Width + SystemInformation.FormBorder * 2,
				                             NewSize.Height + SystemInformation.FormBorder * 2 + SystemInformation.TitleHeight);
			}
			else
			{
				this.ClientSize = new HCSize(NewSize.Width + SystemInformation.FormBorder * 2,
				                             NewSize.Height + SystemInformation.FormBorder * 2 + SystemInformation.TitleHeight + Art.DialogButtonHeight);
			}
		}
		
		/// <summary>
		/// Computes the area left for content after the border, title, menu, toolbar and dialog
		/// buttons. It also positions the dialog buttons and tells the toolbar its allowed area, so
		/// reading it changes layout. The toolbar's side decides which edge loses ToolbarWidth or
		/// ToolbarHeight.
		/// </summary>
		public HCRectangle InnerBounds
		{
			get
			{
				int bh = 0;
				if (this.MyDialogButtons != null)
				{
					// The button strip height includes a gap above and below the buttons.
					bh = Art.DialogButtonHeight + Art.Gap;
					bh += Art.Gap;
				}
				
				if (this.Fullscreen)
				{
					if (MyDialogButtons != null)
					{
						MyDialogButtons.Bounds = new HCRectangle(0, ClientSize.Height - 1 - bh, ClientSize.Width - 1 - Art.Gap, bh);
					}
					
					if (this.MyToolBar != null)
					{
						this.MyToolBar.AllowedBounds(new HCRectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1 - bh), false);
						
						switch (Art.ToolbarPosition)
						{
							case "Left":
								return new HCRectangle(this.MyToolBar.ToolbarWidth, this.MyToolBar.MenuHeight, ClientSize.Width - 1 - this.MyToolBar.ToolbarWidth, ClientSize.Height - 1 - bh - this.MyToolBar.MenuHeight);
							case "Right":
								return new HCRectangle(0, this.MyToolBar.MenuHeight, ClientSize.Width - 1 - this.MyToolBar.ToolbarWidth, ClientSize.Height - 1 - bh - this.MyToolBar.MenuHeight);
							case "Bottom":
								return new HCRectangle(0, this.MyToolBar.MenuHeight, ClientSize.Width - 1, ClientSize.Height - this.MyToolBar.ToolbarHeight - 1 - bh - this.MyToolBar.MenuHeight);
							default:
								return new HCRectangle(0, this.MyToolBar.MenuHeight + this.MyToolBar.ToolbarHeight, ClientSize.Width - 1, ClientSize.Height - this.MyToolBar.ToolbarHeight - 1 - bh - this.MyToolBar.MenuHeight);
						}
					}
					else
					{
						return new HCRectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1 - bh);
					}
				}
				else
				{
					int fb = SystemInformation.FormBorder;
					
					// A maximized window has no side or bottom border; the top still reserves
					// FormBorder above the content.
					if (this.IsMaximized)
					{
						fb = 0;
					}
					
					if (MyDialogButtons != null)
					{
						MyDialogButtons.Bounds = new HCRectangle(fb, ClientSize.Height - fb - 1 - bh, ClientSize.Width - 1 - fb - fb - Art.Gap, bh);
					}
					
					int th = SystemInformation.TitleHeight;
					if (this.MyToolBar != null)
					{
						this.MyToolBar.AllowedBounds(new HCRectangle(fb,
						                                             th + SystemInformation.FormBorder, 
						                                             ClientSize.Width - fb - fb - 1, 
						                                             ClientSize.Height - SystemInformation.FormBorder - th - fb - 1 - bh), false);
						switch (Art.ToolbarPosition)
						{
							case "Bottom":
								return new HCRectangle(fb,
						                               this.MyToolBar.MenuHeight + th + SystemInformation.FormBorder, 
						                               ClientSize.Width - fb - fb - 1, 
						                               ClientSize.Height - SystemInformation.FormBorder - th - fb - this.MyToolBar.ToolbarHeight - 1 - bh - this.MyToolBar.MenuHeight);
							case "Right":
								return new HCRectangle(fb,
						                               this.MyToolBar.MenuHeight + th + SystemInformation.FormBorder, 
						                               ClientSize.Width - fb - fb - 1 - this.MyToolBar.ToolbarWidth, 
						                               ClientSize.Height - SystemInformation.FormBorder - th - fb - 1 - bh - this.MyToolBar.MenuHeight);
							case "Left":
								return new HCRectangle(fb + this.MyToolBar.ToolbarWidth,
						                               this.MyToolBar.MenuHeight + th + SystemInformation.FormBorder, 
						                               ClientSize.Width - fb - fb - 1 - this.MyToolBar.ToolbarWidth, 
						                               ClientSize.Height - SystemInformation.FormBorder - th - fb - 1 - bh - this.MyToolBar.MenuHeight);
							default:
								return new HCRectangle(fb,
						                               this.MyToolBar.MenuHeight + th + SystemInformation.FormBorder + this.MyToolBar.ToolbarHeight, 
						                               ClientSize.Width - fb - fb - 1, 
						                               ClientSize.Height - SystemInformation.FormBorder - th - fb - this.MyToolBar.ToolbarHeight - 1 - bh - this.MyToolBar.MenuHeight);
						}
					}
					
					// Example without toolbar or buttons: client 800 by 600, border 4, title 24
					// gives (4, 28, 791, 567).
					return new HCRectangle(fb,
					                       th + SystemInformation.FormBorder,
					                       ClientSize.Width - fb - fb - 1,
					                       ClientSize.Height - SystemInformation.FormBorder - th - fb - 1 - bh);
				}
			}
		}
		
		/// <summary>
		/// Lays out the caption buttons, closes popups and repaints everything, holding rendering
		/// off so the work ends in a single flush.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			this.Rendering = false;
			
			if (this.Fullscreen)
			{
				// In fullscreen the caption buttons are collapsed to zero size just above the top
				// edge.
				MyFormCloseButton.Bounds = new HCRectangle(0, -1, 0, 0);
				if (this.MyFormMaxButton.Visible)
				{
					MyFormMaxButton.Bounds = new HCRectangle(0, -1, 0, 0);
				}
				if (this.MyFormMinButton.Visible)
				{
					MyFormMinButton.Bounds = new HCRectangle(0, -1, 0, 0);
				}
			}
			else
			{
				int fb = SystemInformation.FormBorder;
				
				if (this.IsMaximized)
				{
					fb = 0;
				}
				
				int th = SystemInformation.TitleHeight;
				
				// Owned forms get a narrower close button, 45 becomes 32. The check against 45
				// keeps the reduction from repeating on later resizes.
				if (this.CloseButtonWidth == 45 &&
				   this.Owner != null)
				{
					this.CloseButtonWidth -= 13;
				}
				
				// On Mac the buttons run left to right from the border. Elsewhere they run right
				// to left: close, then maximize, then minimize, each shown only when visible.
				if (Tools.IsRunningOnMac)
				{
					int j = fb;
					MyFormCloseButton.Bounds = new HCRectangle(j, 2, this.FormButtonWidth, th);
					
					if (this.MyFormMaxButton.Visible)
					{
						j += this.FormButtonWidth;
						MyFormMaxButton.Bounds = new HCRectangle(j, 2, this.FormButtonWidth, th);
					}
					if (this.MyFormMinButton.Visible)
					{
						j += this.FormButtonWidth;
						MyFormMinButton.Bounds = new HCRectangle(j, 2, this.FormButtonWidth, th);
					}
				}
				else
				{
					int j = Width - fb - SystemInformation.FormBorder - CloseButtonWidth;
					MyFormCloseButton.Bounds = new HCRectangle(j, 0, this.CloseButtonWidth, th);
					
					if (this.MyFormMaxButton.Visible)
					{
						j -= this.FormButtonWidth;
						MyFormMaxButton.Bounds = new HCRectangle(j, 0, this.FormButtonWidth, th);
					}
					if (this.MyFormMinButton.Visible)
					{
						j -= this.FormButtonWidth;
						MyFormMinButton.Bounds = new HCRectangle(j, 0, this.FormButtonWidth, th);
					}
				}
			}
		
			this.HidePopups();
			this.Invalidate();
			this.Rendering = true;
		}
		
		/// <summary>
		/// Moves focus to the next selectable control in tree order, wrapping at the end. When the
		/// focused control is not in the list, Pos is -1 and becomes 0, the first control. When
		/// nothing is selectable, focus is cleared.
		/// </summary>
		private void FindNextActive()
		{
			if (this.MyControls.Count > 0)
			{
				List<HCControl> List = new List<HCControl>();
				int Pos = this.GetSelectableList(null, this.GetActiveControl(), List);
				
				if (List.Count == 0)
				{
					if (this.MyPopups.Count == 0)
					{
						Tools.ActiveControl = null;
					}
					else
					{
						Tools.ActivePopupControl = null;
					}
				}
				else
				{
					Pos++;
					if (Pos >= List.Count)
					{
						Pos = 0;
					}
					List[Pos].Focus();
				}
			}
		}
		
		/// <summary>
		/// Depth-first walk that adds each visible, enabled, selectable control before its
		/// descendants; hidden or disabled controls are skipped with their whole subtree. It
		/// returns the list index of First, or -1 when First is not reached.
		/// </summary>
		private int GetSelectableList(HCControl Current, HCControl First, List<HCControl> NewList)
		{
			HCControlList Controls = null;
			if (Current == null)
			{
				Controls = this.Controls;
			}
			else
			{
				Controls = Current.Controls;
			}
			
			int FirstTarget = -1;
			int T = -1;
			for (int c = 0; c < Controls.Count; c++)
			{
				if (Controls[c].Visible && Controls[c].Enabled)
				{
					if (Controls[c].Selectable)
					{
						NewList.Add(Controls[c]);
						if (Controls[c] == First)
						{
							T = NewList.Count - 1;
						}
					}
					FirstTarget = GetSelectableList(Controls[c], First, NewList);
					if (FirstTarget != -1)
					{
						T = FirstTarget;
					}
				}
			}
			
			return T;
		}
		
		/// <summary>
		/// The reverse of FindNextActive. An unknown current control gives -1, then -2, which wraps
		/// to the last entry.
		/// </summary>
		private void FindPreviousActive()
		{
			if (this.MyControls.Count > 0)
			{
				List<HCControl> List = new List<HCControl>();
				int Pos = this.GetSelectableList(null, this.GetActiveControl(), List);
				
				if (List.Count == 0)
				{
					if (this.MyPopups.Count == 0)
					{
						Tools.ActiveControl = null;
					}
					else
					{
						Tools.ActivePopupControl = null;
					}
				}
				else
				{
					Pos--;
					if (Pos < 0)
					{
						Pos = List.Count - 1;
					}
					List[Pos].Focus();
				}
			}
		}
		
		public bool HasPopups
		{
			get { return this.MyPopups.Count > 0; }
		}
		
		/// <summary>
		/// Tab and Right (when allowed) move focus forward; Shift+Tab and Left move it back, each
		/// after closing popups and the tip. Control+H minimizes. Other keys go to the focused
		/// control and then to its parents until one handles them; the walk stops when it would
		/// leave a popup for a control outside it.
		/// </summary>
		protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
		{
			if ((this.AllowTabbing && keyData.IsTab) || 
			    (this.AllowArrowTabbing && keyData.IsRight))
			{
				this.HidePopups();
				this.SetTip(null, 0, 0);
				this.FindNextActive();
				return true;
			}
			
			if ((this.AllowTabbing && keyData.IsShiftTab) || 
			    (this.AllowArrowTabbing && keyData.IsLeft))
			{
				this.HidePopups();
				this.SetTip(null, 0, 0);
				this.FindPreviousActive();
				return true;
			}
			
			if (keyData == ShortcutKey.ControlH)
			{
				this.Minimize();
				return true;
			}
			
			HCControl Control = this.GetActiveControl();
			while (Control != null)
			{
				if (Control.Controls.HostControl == this && Control.Visible && Control.Enabled && Control.ProcessCmdKey(keyData))
				{
					return true;
				}
				if (Control.InPopup && Control.Parent != null && Control.Parent.InPopup == false)
				{
					break;
				}
				Control = Control.Parent;
			}
			return false;
		}
		
		/// <summary>
		/// Only top-level controls are tested, not popups. When the drop target changes, the old
		/// one gets OnDragLeave; the new one's Effect is reset to None before OnDragEnter, so the
		/// cursor shows a copy only when the target sets an effect.
		/// </summary>
		protected override void OnBaseDragOver(HCDragEvent drgevent)
		{
			this.Rendering = false;
			HCPoint p = this.PointToClient(new HCPoint(drgevent.X, drgevent.Y));
			HCControl Control = null;
			HCMouseEvent e = new HCMouseEvent(p.X, p.Y, MouseButtons.None, 0, true);
			for (int c = 0; c < this.MyControls.Count; c++)
			{
				Control = this.MyControls[c].HitTest(HitTests.MouseMove, e);
				if (Control != null)
				{
					break;
				}
			}
			
			if (this.MyLastMouseDrag != Control)
			{
				if (MyLastMouseDrag != null)
				{
					this.MyLastMouseDrag.OnDragLeave();
				}
				this.MyLastMouseDrag = Control;
				if (this.MyLastMouseDrag != null)
				{
					drgevent.Effect = DragDropEffects.None;
					this.MyLastMouseDrag.OnDragEnter(drgevent);
					if (drgevent.Effect == DragDropEffects.None)
					{
						Cursor = HCCursor.DragNone;
					}
					else
					{
						Cursor = HCCursor.DragCopy;
					}
				}
				else
				{
					Cursor = HCCursor.DragNone;
				}
			}
			else if (this.MyLastMouseDrag != null)
			{
				this.MyLastMouseDrag.OnDragOver(drgevent);
			}
			this.Rendering = true;
		}
		
		/// <summary>
		/// Each new drag into the form starts with no target, so the first drag-over sends
		/// OnDragEnter.
		/// </summary>
		protected override void OnBaseDragEnter(HCDragEvent drgevent)
		{
			this.MyLastMouseDrag = null;
		}
		
		protected override void OnDragLeave(EventArgs e)
		{
			this.MyLastMouseDrag = null;
			this.MyGrabbed = false;
		}
		
		/// <summary>
		/// After the drop, pending messages are processed and a synthetic mouse move at the drop
		/// point refreshes the hover state and cursor.
		/// </summary>
		protected override void OnBaseDragDrop(HCDragEvent drgevent)
		{
			this.MyGrabbed = false;
			if (this.MyLastMouseDrag != null)
			{
				this.MyLastMouseDrag.OnDragDrop(drgevent);
				SystemInformation.DoEvents();
				HCPoint p = this.PointToClient(new HCPoint(drgevent.X, drgevent.Y));
				OnBaseMouseMove(new HCMouseEvent(p.X, p.Y, MouseButtons.None, 0));
				this.MyLastMouseDrag = null;
			}
		}
		
		/// <summary>
		/// Converts a rectangle from the control's coordinates to host coordinates, widened by one
		/// pixel. It is repainted at once or added to the waiting area, depending on Rendering.
		/// </summary>
		public void AddInvalidate(HCControl NewControl, HCRectangle B)
		{
			HCPoint Host = NewControl.PointToHost(new HCPoint(B.Left, B.Top));
			HCRectangle A = new HCRectangle(Host.X, Host.Y, B.Width + 1, B.Height + 1);
			A.IntersectsWith(new HCRectangle(0, 0, ClientSize.Width, ClientSize.Height));
			
			HCControl Last = NewControl.Parent;
			while (Last != null)
			{
				if (Last.ClipBounds)
				{
					Host = Last.PointToHost(new HCPoint(0, 0));
					A.IntersectsWith(new HCRectangle(Host.X, Host.Y,
					                                 Last.ActualBounds.Width + 1,
					                                 Last.ActualBounds.Height + 1));
				}
				Last = Last.Parent;
			}
			
			if (this.Rendering)
			{
				Invalidate(A);
			}
			else
			{
				MyWaiting.Add(A);
			}
		}
		
		/// <summary>
		/// Uses the control's actual bounds, offset from its layout bounds, so an area drawn
		/// outside the nominal bounds is repainted too.
		/// </summary>
		public void AddInvalidate(HCControl NewControl)
		{
			HCControl Last = NewControl;
			HCPoint Host = NewControl.PointToHost(new HCPoint(NewControl.ActualBounds.Left - NewControl.Bounds.Left, 
			                                                          NewControl.ActualBounds.Top - NewControl.Bounds.Top));
			HCRectangle HO = new HCRectangle(Host.X,
			                                 Host.Y,
			                                 NewControl.ActualBounds.Width,
			                                 NewControl.ActualBounds.Height);
			
			HO.IntersectsWith(new HCRectangle(0, 0, ClientSize.Width, ClientSize.Height));
			Last = NewControl.Parent;
			while (Last != null)
			{
				if (Last.ClipBounds)
				{
					Host = Last.PointToHost(new HCPoint(0, 0));
					HO.IntersectsWith(new HCRectangle(Host.X,
						                              Host.Y,
						                              Last.ActualBounds.Width,
						                              Last.ActualBounds.Height));
				}
				Last = Last.Parent;
			}
			
			if (this.Rendering)
			{
				Invalidate(HO);
			}
			else
			{
				MyWaiting.Add(HO);
			}
		}
		
		public void AddInvalidate()
		{
			HCRectangle HO = new HCRectangle(0, 0, ClientSize.Width, ClientSize.Height);
			
			if (this.Rendering)
			{
				Invalidate(HO);
			}
			else
			{
				MyWaiting.Add(HO);
			}
		}
		
		public void AddInvalidate(HCRectangle Clip)
		{
			if (this.Rendering)
			{
				Invalidate(Clip);
			}
			else
			{
				MyWaiting.Add(Clip);
			}
		}
		
		/// <summary>
		/// Removes popups from the top down and queues each area, so the whole set repaints in one
		/// flush.
		/// </summary>
		public void HidePopups()
		{
			if (this.MyPopups.Count > 0)
			{
				this.Rendering = false;
				HCPopup fa;
				for (int c = this.MyPopups.Count - 1; c >= 0; c--)
				{
					fa = this.MyPopups[c];					
					this.MyPopups.RemoveAt(c);
					this.AddInvalidate(fa.Bounds);
				}
				this.Rendering = true;
			}
		}
		
		/// <summary>
		/// After the top popup is removed, focus goes to the popup that is now on top.
		/// </summary>
		public void HideLastPopup()
		{
			if (this.MyPopups.Count > 0)
			{
				this.Rendering = false;
				
				int LastIndex = this.MyPopups.Count - 1;
				HCPopup Last = this.MyPopups[LastIndex];					
				this.MyPopups.RemoveAt(LastIndex);
				this.AddInvalidate(Last.Bounds);
				if (MyPopups.Count > 0)
				{
					this.MyPopups[MyPopups.Count - 1].Focus();
				}
				this.Rendering = true;
			}
		}
		
		/// <summary>
		/// Closes every popup above the one containing Control. If Control is not inside a popup,
		/// Popup is null and every popup is closed.
		/// </summary>
		public void HidePopupsAfter(HCControl Control)
		{
			HCPopup Popup = FindPopup(Control);
			
			if (this.MyPopups.Count > 0)
			{
				this.Rendering = false;
				HCPopup fa;
				for (int c = this.MyPopups.Count - 1; c >= 0; c--)
				{
					if (this.MyPopups[c] == Popup)
						break;
					fa = this.MyPopups[c];					
					this.MyPopups.RemoveAt(c);
					this.AddInvalidate(fa.Bounds);
				}
				if (this.MyPopups.Count > 0)
				{
					this.MyPopups[MyPopups.Count - 1].Focus();
				}
				this.Rendering = true;
			}
		}
		
		/// <summary>
		/// These overloads convert the location from the caller's coordinates to host coordinates.
		/// The first passes a zero-size anchor, so the popup never flips and is only pushed back
		/// inside the client area.
		/// </summary>
		public void ShowPopup(HCPopup NewPop, HCControl From, HCPoint NewLocation)
		{
			NewLocation = From.PointToHost(NewLocation);
			ShowPopup(NewPop, 
			          new HCRectangle(NewLocation.X, NewLocation.Y, 0, 0),
			          NewLocation);
		}
		
		public void ShowPopup(HCPopup NewPop, HCControl From, HCRectangle NewVisibleBounds, HCPoint NewLocation)
		{
			NewLocation = From.PointToHost(NewLocation);
			this.ShowPopup(NewPop, NewVisibleBounds, NewLocation);
		}
		
		/// <summary>
		/// The popup is placed 3 pixels up and left of the location and no taller than the client
		/// area. If its bottom overflows and the anchor has height and room above it, it moves
		/// above the anchor; otherwise it is pinned to the bottom. The horizontal case is similar,
		/// with a 12-pixel overlap. Example: client height 400, popup height 150 at Y 300 under an
		/// anchor at Y 290 moves to top 140.
		/// </summary>
		public void ShowPopup(HCPopup NewPop, HCRectangle NewBounds, HCPoint NewLocation)
		{
			//Expand
			NewPop.Bounds = new HCRectangle(NewLocation.X - 3, NewLocation.Y - 3, NewPop.PreferredWidth, NewPop.PreferredHeight);
			if (NewPop.Height > this.ClientSize.Height)
			{
				NewPop.Height = this.ClientSize.Height;
			}
			if (NewPop.Bottom > this.ClientSize.Height)
			{
				if (NewBounds.Y - NewPop.Height < 0 || NewBounds.Height == 0)
				{
					NewPop.Top = this.ClientSize.Height - NewPop.Height;
				}
				else
				{
					NewPop.Top = NewBounds.Y - NewPop.Height;
				}
			}
			
			if (NewPop.Top < 0)
			{
				NewPop.Top = 0;
			}
			
			if (NewPop.Right > this.ClientSize.Width)
			{
				if (NewBounds.X - NewPop.Width + 12 < 0 || NewBounds.Width == 0)
				{
					NewPop.Left = this.ClientSize.Width - NewPop.Width;
				}
				else
				{
					NewPop.Left = NewBounds.X - NewPop.Width + 12;
				}
			}
			
			if (NewPop.Left < 0)
			{
				NewPop.Left = 0;
			}
			
			ShowPopup(NewPop);
		}
		
		/// <summary>
		/// While any popup is open, the popup-wide focused control is used instead of the form-wide
		/// one.
		/// </summary>
		protected HCControl GetActiveControl()
		{
			if (this.MyPopups.Count > 0)
			{
				return Tools.ActivePopupControl;
			}
			else
			{
				return Tools.ActiveControl;
			}
		}
		
		/// <summary>
		/// Showing a popup that is already open only refocuses and repaints it, without changing
		/// its order. A new popup goes on top and gets focus.
		/// </summary>
		public void ShowPopup(HCPopup NewPop)
		{
			this.Rendering=false;
			for (int c = this.MyPopups.Count - 1; c >= 0; c--)
			{
				if (this.MyPopups[c] == NewPop)
				{
					this.MyPopups[c].Focus();
					this.AddInvalidate(this.MyPopups[c].Bounds);
					this.Rendering=true;
					return;
				}
			}
			
			this.MyPopups.Add(NewPop);
			NewPop.SetParent(this, null);
			NewPop.Focus();
			
			this.AddInvalidate(NewPop.Bounds);
			this.Rendering = true;
		}
		
		/// <summary>
		/// A click on the title bar closes all popups.
		/// </summary>
		protected override void TitlebarClicked()
		{
			this.HidePopups();
		}
		
		/// <summary>
		/// Fills the background and, outside fullscreen and Mac, draws the border, icon and caption
		/// text when the clip reaches into the title area. Owned forms use different color indices
		/// from top-level ones.
		/// </summary>
		protected virtual void OnRender(HCEvent e)
		{
			if (this.Owner == null)
			{
				e.Graphics.Clear(ArtColors.Control);
			}
			else
			{
				e.Graphics.Clear(ArtColors.CurrentGUI.GetColor(200));
			}
			
			if (! this.Fullscreen && !Tools.IsRunningOnMac)
			{
				int fb = SystemInformation.FormBorder;
				int th = SystemInformation.TitleHeight;
				
				if (e.Clip.Top < fb + th)
				{
					if (IsMaximized)
					{
						fb = 0;
					}
					else if (this.Owner == null)
					{
						e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetPen(200), new HCRectangle(0, 0, this.Width - 1, this.Height - 1));
					}
					else
					{
						e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetPen(170), new HCRectangle(0, 0, this.Width - 1, this.Height - 1));
					}
					
					int fx = fb + SystemInformation.FormBorder;
					if (Tools.IsRunningOnMac)
					{
						fx += this.FormButtonWidth;
						if (this.MyFormMaxButton.Visible)
						{
							fx += this.FormButtonWidth;
						}
						if (this.MyFormMinButton.Visible)
						{
							fx += this.FormButtonWidth;
						}
					}
					
					if (this.Icon != null && this.ShowIcon)
					{
						e.Graphics.DrawIcon(this.Icon, new HCRectangle(fx, SystemInformation.FormBorder / 2, th, th));
						fx += th + SystemInformation.FormBorder;
					}
					
					if (! string.IsNullOrEmpty(this.Text))
					{
						HCRectangle TextBox = this.GetTextBox();
						e.Graphics.SaveState();
						e.Graphics.ClipRectangle(TextBox,
						                         GraphicsClipTypes.Intersect);
						HCBrush BH = null;
						if (this.Owner == null)
						{
							BH = ArtColors.CurrentGUI.GetBrush(120);
						}
						else
						{
							BH = ArtColors.CurrentGUI.GetBrush(40);
						}
						// When maximized with a toolbar, a small dot is drawn before the caption
						// and the text is moved right by the text box height.
						if (this.IsMaximized && this.MyToolBar != null)
						{
							e.Graphics.FillEllipse(BH, TextBox.Left, TextBox.Top + TextBox.Height/4, TextBox.Height/2, TextBox.Height/2);
							Art.DrawBoldTextInCenterLeft(e.Graphics, Text, th * 0.6f, BH, new HCRectangle(TextBox.Left + TextBox.Height, TextBox.Top, 2000, TextBox.Height));
						}
						else
						{
							Art.DrawBoldTextInCenterLeft(e.Graphics, Text, th * 0.6f, BH, new HCRectangle(TextBox.Left, TextBox.Top, 2000, TextBox.Height));
						}
						e.Graphics.RestoreState();
					}
				}
			}
		}
		
		/// <summary>
		/// Gives the caption text area. On Mac it starts after the left-side buttons and the icon.
		/// Elsewhere the variable y holds the left edge, after the border and icon, and the width
		/// ends at the leftmost visible caption button. When maximized with a menu, the menu width
		/// plus a gap is also skipped.
		/// </summary>
		private HCRectangle GetTextBox()
		{
			int fb = SystemInformation.FormBorder;
			
			if (this.IsMaximized)
			{
				fb = 0;
			}
			if (Tools.IsRunningOnMac)
			{
				int x = fb + SystemInformation.FormBorder + this.FormButtonWidth;
				if (this.MyFormMaxButton.Visible)
				{
					x += this.FormButtonWidth;
				}
				if (this.MyFormMinButton.Visible)
				{
					x += this.FormButtonWidth;
				}
				int y = fb + SystemInformation.FormBorder;
				int b = SystemInformation.TitleHeight;
				
				if (this.Icon != null && this.ShowIcon)
				{
					x += b + SystemInformation.FormBorder;
				}
				
				if (this.IsMaximized && MyToolBar != null && MyToolBar.MenuWidth > 0)
				{
					x += this.MyToolBar.MenuWidth + Art.Gap;
				}
				
				return new HCRectangle(x,//0
                                	SystemInformation.FormBorder/2,//1
                                	Width - x - y - SystemInformation.FormBorder,//2
                                	b);//3
			}
			else
			{
				int x = Width - fb - SystemInformation.FormBorder - this.CloseButtonWidth;
				if (this.MyFormMaxButton.Visible)
				{
					x -= this.FormButtonWidth;
				}
				if (this.MyFormMinButton.Visible)
				{
					x -= this.FormButtonWidth;
				}
				int y = fb + SystemInformation.FormBorder;
				int b = SystemInformation.TitleHeight;
				
				if (this.Icon != null && this.ShowIcon)
				{
					y += b + SystemInformation.FormBorder;
				}
				
				if (this.IsMaximized && MyToolBar != null && MyToolBar.MenuWidth > 0)
				{
					y += this.MyToolBar.MenuWidth + Art.Gap;
				}
				
				
				
				return new HCRectangle(y,//0
                                	SystemInformation.FormBorder/2,//1
                                	x - y - SystemInformation.FormBorder,//2
                                	b);//3
			}
		}
				
		/// <summary>
		/// If the clip falls inside a single control found by FindHCControl, only that control is
		/// drawn, at its host offset. Otherwise the form and all controls are drawn. Popups and
		/// then the tooltip follow in either case so they stay on top.
		/// </summary>
		protected override void OnBasePaint(HCEvent RE)
		{
			if (this.Controls != null)
			{
				RE.Graphics.Smooth();
				HCControl Control = this.Controls.FindHCControl(RE.Clip);
				if (Control == null)
				{
					OnRender(RE);
					this.HCControls(RE);
				}
				else
				{
					RE.Graphics.SaveState();
					HCPoint Loc = Control.PointToHost(new HCPoint(0, 0));
					RE.Graphics.TranslateTransform(Loc.X, Loc.Y);
					Control.OnRender(RE);
					RE.Graphics.RestoreState();
				}
				this.RenderPopups(RE);
	
				if (this.MyTip != null)
				{
					if (RE.Clip.IntersectsWith(this.MyTip.Bounds))
					{
						this.MyTip.Render(RE);
					}
				}
			}
		}
	}
}
