/*
 * Provides one node of a nested list control: a row with children, an attached object, text and an
 * icon, which reacts to focus, mouse and keyboard input. A press or Return press sets the pressed
 * look and the choice, and the release decides whether to toggle Open, fill a pending child list
 * through OnFillTempOpen, or raise OnClick. Choice is stored on the attached object when it
 * implements INestChoose, or else in a local flag when ManualChoose is set; single-choice
 * selections report to the parent Nest through NewChoice. OnRender draws left to right (menu
 * button, expander or lock, icon, text or preview, then a check at the right), and OnResize
 * repeats that arithmetic to place the rename box.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using System.Collections.Generic;
using LordaNo.CustomValues;

namespace LordaNo.Controls
{
	public delegate object ObjNestItem (NestItem Item);

	public class NestItem : HCControl, IKeyControl
	{
		/// <summary>
		/// Creates an item whose menu button shows the list symbol; the button stays hidden until
		/// Menu is set to true.
		/// </summary>
		public NestItem ()
		{
			Selectable = true;

			MyMenuButton.Symbol = Symbols.List;
			MyMenuButton.Arrangement = ButtonArrangements.Symbol;
			MyMenuButton.Click += MyMenuButton_Click;
			MyMenuButton.Drag += MyMenuButton_Drag;
			Controls.Add (MyMenuButton);
			MyMenuButton.Visible = false;

			GlobalChange.OnValueChanged += HandleOnValueChanged;
		}

		/// <summary>
		/// Creates an item with a close symbol on its menu button, an icon key and text; it also
		/// listens for language changes so that an open rename box can rescale its font.
		/// </summary>
		public NestItem (string NewIcon, LangText NewText)
		{
			Selectable = true;

			MyMenuButton.Symbol = Symbols.Close;
			MyMenuButton.Arrangement = ButtonArrangements.Symbol;
			Controls.Add (MyMenuButton);
			MyMenuButton.Visible = false;
			MyMenuButton.Click += MyMenuButton_Click;
			MyMenuButton.Drag += MyMenuButton_Drag;

			MyIcon = NewIcon;
			MyText = NewText;

			GlobalChange.OnValueChanged += HandleOnValueChanged;
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
		}

		public event VNestItem OnFocus;
		public event VNestItem OnClick;
		public event VNestItem OnMenu;
		public event BoolNestItemString OnMenuId;
		public event VNestItemXY OnRightClick;
		public event VNestItem OnOpenChanged;
		public event VNestItem OnFillTempOpen;
		public event StringNestItemString OnRenamed;

		/// <summary>
		/// Only acts once StartRename has created the box, using the same 0.7 factor that
		/// StartRename applies when it builds the box.
		/// </summary>
		void HippoSettings_OnLanguageChanged ()
		{
			if (MyTextBox != null)
			{
				MyTextBox.FontSize = Art.NestFolderHeight * 0.7f;
			}
		}

		public string Id
		{
			get
			{
				return MyId;
			}
			set
			{
				MyId = value;
			}
		}

		public Additions Addition
		{
			get
			{
				return MyAddition;
			}
			set
			{
				MyAddition = value;
			}
		}

		public bool AllowClickText
		{
			get
			{
				return MyAllowClickText;
			}
			set
			{
				MyAllowClickText = value;
			}
		}

		public bool ManualChoose
		{
			get
			{
				return MyManualChoose;
			}
			set
			{
				MyManualChoose = value;
			}
		}

		public bool ManualAllowMultiChoose
		{
			get
			{
				return MyManualAllowMultiChoose;
			}
			set
			{
				MyManualAllowMultiChoose = value;
			}
		}

		/// <summary>
		/// Returns false whenever the attached object does not implement INestChoose; manual mode
		/// uses ManualAllowMultiChoose instead.
		/// </summary>
		public bool AllowMultiChoose
		{
			get
			{
				return MyObject is INestChoose && ((INestChoose) MyObject).AllowMultiChoose;
			}
		}

		/// <summary>
		/// The getter falls back to the local flag even when ManualChoose is off, while the setter
		/// ignores the value unless the object implements INestChoose or ManualChoose is on.
		/// Setting true in single-choice mode calls NewChoice on the parent, so the parent must be
		/// a Nest or the cast throws; setting false never notifies the parent.
		/// </summary>
		public bool Chosen
		{
			get
			{
				if (MyObject is INestChoose)
				{
					return ((INestChoose) MyObject).Chosen;
				}
				else
				{
					return MyChosen;
				}
			}
			set
			{
				if (MyObject != null && MyObject is INestChoose)
				{
					INestChoose Item = (INestChoose) MyObject;
					// The object route skips the repaint and the parent notice when the value is
					// unchanged, whereas the manual route repaints on every set.
					if (Item.Chosen != value)
					{
						Item.Chosen = value;
						Invalidate ();

						if (value && !Item.AllowMultiChoose && Parent != null)
						{
							((Nest) Parent).NewChoice (this);
						}
					}
				}
				else if (ManualChoose)
				{
					MyChosen = value;
					Invalidate ();
					if (value && !ManualAllowMultiChoose && Parent != null)
					{
						((Nest) Parent).NewChoice (this);
					}
				}
			}
		}

		public int RenameAdjust
		{
			get
			{
				return MyRenameAdjust;
			}
			set
			{
				MyRenameAdjust = value;
			}
		}

		public bool ShowDrop
		{
			get
			{
				return MyShowDrop;
			}
			set
			{
				if (MyShowDrop != value)
				{
					MyShowDrop = value;
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// Builds the text box once and reuses it. OnResize runs before it is shown so that its
		/// bounds match the current layout, and it starts with the current text value.
		/// </summary>
		public void StartRename ()
		{
			if (MyTextBox == null)
			{
				MyTextBox = new HCTextBox ();
				Controls.Add (MyTextBox);
				MyTextBox.LostFocus += MyTextBox_LostFocus;
				MyTextBox.OnEnterPressed += MyTextBox_OnEnter;
				MyTextBox.OnEscapePressed += MyTextBox_OnEscapePressed;
				MyTextBox.AllowClear = true;
				MyTextBox.FontSize = Art.NestFolderHeight * 0.7f;
			}
			OnResize ();
			MyTextBox.Visible = true;
			MyTextBox.Text = MyText.Value;
			MyTextBox.Focus ();
		}

		/// <summary>
		/// Detaching LostFocus while focus moves back to the item stops that focus change from
		/// calling EndRename, so Escape discards the edit instead of saving it.
		/// </summary>
		void MyTextBox_OnEscapePressed (object Value)
		{
			MyTextBox.LostFocus -= MyTextBox_LostFocus;
			MyTextBox.Visible = false;
			Focus ();
			MyTextBox.LostFocus += MyTextBox_LostFocus;
		}

		public bool AllowDrag
		{
			get
			{
				return MyAllowDrag;
			}
			set
			{
				MyAllowDrag = value;
			}
		}

		/// <summary>
		/// Saves the edit, and moves focus back only if the item still sits in a parent.
		/// </summary>
		void MyTextBox_OnEnter (object Value)
		{
			EndRename ();
			if (Parent != null)
			{
				Focus ();
			}
		}

		void MyTextBox_LostFocus (object sender)
		{
			EndRename ();
		}

		/// <summary>
		/// Requires StartRename to have created the box. The stored text becomes whatever OnRenamed
		/// returns, so the handler may alter the name; with no handler, or unchanged text, only the
		/// box is hidden.
		/// </summary>
		public void EndRename ()
		{
			if (OnRenamed != null)
			{
				if (MyTextBox.Text != Text.Value) { Text = new LangText (OnRenamed (this, MyTextBox.Text)); }
			}
			MyTextBox.Visible = false;
			Invalidate ();
		}
		
		public override void Dispose ()
		{
			GlobalChange.OnValueChanged -= HandleOnValueChanged;
			MyMenuButton.Click -= MyMenuButton_Click;
			MyMenuButton.Drag -= MyMenuButton_Drag;
			base.Dispose ();
		}
		
		/// <summary>
		/// Compares by reference, so only a change to this item's own attached object triggers a
		/// repaint.
		/// </summary>
		void HandleOnValueChanged (object Value1, string Value2)
		{
			if (Value1 == MyObject)
			{
				Invalidate ();
			}
		}

		public bool CanPress
		{
			get
			{
				return MyCanPress;
			}
			set
			{
				MyCanPress = value;
			}
		}

		/// <summary>
		/// Besides showing the button, this flag shifts the expander, icon and text to the right in
		/// OnRender, OnResize and OnMouseUp.
		/// </summary>
		public bool Menu
		{
			get
			{
				return MyMenu;
			}
			set
			{
				if (MyMenu != value)
				{
					MyMenu = value;
					MyMenuButton.Visible = value;
				}
			}
		}

		void MyMenuButton_Click (object Value)
		{
			if (OnMenu != null)
			{
				OnMenu (this);
			}
		}

		/// <summary>
		/// Marks a childless item as expandable and closed; the next release inside the expander
		/// area raises OnFillTempOpen so children can be added on demand.
		/// </summary>
		public void ShowTempOpen ()
		{
			MyTempOpen = true;
			MyOpen = false;
		}

		public bool Locked
		{
			get
			{
				return MyLocked;
			}
			set
			{
				MyLocked = value;
			}
		}

		/// <summary>
		/// Pointer position at the last press, used as the origin of the drag threshold.
		/// </summary>
		HCPoint GrabPoint = new HCPoint ();

		protected override void OnGotFocus ()
		{
			Invalidate ();
			// Only items without children report focus here; OnMouseDown also raises OnFocus when
			// the item already had focus.
			if (Count == 0 && OnFocus != null)
			{
				OnFocus (this);
			}
		}

		protected override void OnLostFocus ()
		{
			Invalidate ();
		}

		public override void OnMouseEnter ()
		{
			if (CanPress)
			{
				MyOver = true;
				Invalidate ();
			}
		}
		
		public override void OnMouseLeave ()
		{
			if (CanPress)
			{
				MyOver = false;
				Invalidate ();
			}
		}

		public override void OnMouseDown (HCMouseEvent e)
		{
			if (CanPress)
			{
				// Painting is paused while the pressed state and choice change, and resumed at the
				// end, so the row repaints once.
				Rendering = false;
				// A right press records the grab point but leaves Pressed false, so no drag can
				// start from it.
				if (e == null || e.Button != MouseButtons.Right)
				{
					Pressed = true;
					if (e != null)
					{
						GrabPoint = new HCPoint (e.X, e.Y);
					}
				}
				else
				{
					GrabPoint = new HCPoint (e.X, e.Y);
				}
				if (!Focused)
				{
					Focus ();
				}
				else if (OnFocus != null)
				{
					OnFocus (this);
				}
				// Multi-choice toggles the choice, while single choice always sets it, which makes
				// Nest clear the others.
				if (ManualAllowMultiChoose || AllowMultiChoose)
				{
					Chosen = !Chosen;
				}
				else
				{
					Chosen = true;
				}
				Invalidate ();
				Rendering = true;
			}
		}

		public override void OnMouseMove (HCMouseEvent e)
		{
			if (Pressed && AllowDrag)
			{
				// A drag needs more than 2 pixels of movement on both axes. From a grab at
				// (10,10), moving to (13,11) does nothing, while (13,13) starts the drag.
				if (e.X < GrabPoint.X - 2 || e.X > GrabPoint.X + 2)
				{
					if (e.Y < GrabPoint.Y - 2 || e.Y > GrabPoint.Y + 2)
					{
						MyMenuButton_Drag (null);
					}
				}
			}
		}

		/// <summary>
		/// Clears the pressed look before the drag begins. The payload carries the Id and the
		/// object, and Spare points back to this item so a drop target can find the source row.
		/// </summary>
		void MyMenuButton_Drag (object Value)
		{
			if (Pressed)
			{
				Pressed = false;
				Invalidate ();
			}
			NamedObject Item = new NamedObject (Id, Object);
			Item.Spare = this;
			DoDragDrop (Item, DragDropEffects.Copy | DragDropEffects.Move, Parent);

		}
		
		public override void OnMouseUp (HCMouseEvent e)
		{
			if (CanPress)
			{
				Pressed = false;
				// The host form's painting is paused while event handlers run, and is resumed
				// after the branches below.
				HCForm RootForm = Controls.HostControl;
				if (RootForm != null)
				{
					RootForm.Rendering = false;
				}
				Invalidate ();
				// e is null when OnKeyUp forwards a Return, so the open rectangle cannot match and
				// only AllowClickText can toggle Open.
				if (e != null && e.Button == MouseButtons.Right && OnRightClick != null)
				{
					OnRightClick (this, e.X, e.Y);
				}
				else
				{
					int NextX = 0;

					// Menu.
					int EndAdjust;
					if (MyMenu)
					{
						// Uses 0.75 of the row height for the menu button, where OnRender uses
						// 0.85 of Art.NestItemHeight.
						EndAdjust = (int) (Height * 0.75);
						NextX += EndAdjust + 5;
					}
					// With Height 20 and Menu on, EndAdjust is 15 and NextX is 20, giving an
					// expander hit area of x=22, width 32 and height 20.
					HCRectangle OpenRectangle = new HCRectangle (NextX + 2, 0, (int) (Height * 1.5) + 2, Height);
					// Open.
					if (Count > 0)
					{
						if ((e != null && OpenRectangle.Contains (e.Location)) || AllowClickText)
						{
							Open = !Open;
							if (OnOpenChanged != null)
							{
								OnOpenChanged (this);
							}
						}
						else
						{
							if (OnClick != null)
							{
								OnClick (this);
							}
						}
					}
					else if (MyTempOpen)
					{
						if ((e != null && OpenRectangle.Contains (e.Location)) || AllowClickText)
						{
							// TempOpen is cleared before the fill handler runs, so once children
							// are added the item acts as an ordinary parent.
							MyTempOpen = false;
							if (OnFillTempOpen != null)
							{
								OnFillTempOpen (this);
							}
							Open = true;
							if (OnOpenChanged != null)
							{
								OnOpenChanged (this);
							}
						}
						else
						{
							if (OnClick != null)
							{
								OnClick (this);
							}
						}
					}
					else
					{
						if (OnClick != null)
						{
							OnClick (this);
						}
					}
				}
				if (RootForm != null)
				{
					RootForm.Rendering = true;
				}
			}
		}

		public override void OnKeyDown (HCKeyEvent e)
		{
			if (CanPress)
			{
				// Return mimics a press (pressed look and choice) without the focus and
				// painting-pause steps of OnMouseDown.
				if (e.Key.IsReturn)
				{
					Pressed = true;
					if (ManualAllowMultiChoose || AllowMultiChoose)
					{
						Chosen = !Chosen;
					}
					else
					{
						Chosen = true;
					}
					Invalidate ();
				}
			}
			base.OnKeyDown (e);
		}
		
		public override void OnKeyUp (HCKeyEvent e)
		{
			if (CanPress)
			{
				if (e.Key.IsReturn)
				{
					// The Return release runs the same open or click logic as a mouse release,
					// with a null event.
					OnMouseUp (null);
				}
			}
			// The Apps key opens the menu even when CanPress is false, but only while the menu
			// button is shown.
			if (MyMenu && e.Key.IsApps)
			{
				if (OnMenu != null)
				{
					OnMenu (this);
				}
			}
			base.OnKeyUp (e);
		}
		
		bool Pressed
		{
			get { return MyPressed; }
			set { MyPressed = value; }
		}

		public override void Refresh ()
		{
			MyText.Refresh ();
		}

		public object Object
		{
			get
			{
				return MyObject;
			}
			set
			{
				MyObject = value;
			}
		}

		public object State
		{
			get
			{
				return MyState;
			}
			set
			{
				MyState = value;
			}
		}

		/// <summary>
		/// Only adds to the child list; the child is not added to Controls and is not drawn by this
		/// item.
		/// </summary>
		public void Add (NestItem NewItem)
		{
			MyItems.Add (NewItem);
		}

		public int Count
		{
			get
			{
				return MyItems.Count;
			}
		}

		public NestItem this [int Index]
		{
			get
			{
				return MyItems [Index];
			}
		}

		public bool Open
		{
			get
			{
				return MyOpen;
			}
			set
			{
				MyOpen = value;
			}
		}

		public LangText Text
		{
			get
			{
				return MyText;
			}
			set
			{
				MyText = value;
			}
		}

		public string Icon
		{
			get
			{
				return MyIcon;
			}
			set
			{
				MyIcon = value;
			}
		}

		/// <summary>
		/// The text box's left edge is the sum of the widths drawn before the text. For example,
		/// with Height 20, no menu, children present and no editable object, BorderWidth is 1 and
		/// MidAdjust is 14 + 20 = 34. At Width 200 the box is then 162 wide, or 17 fewer when
		/// chosen to leave room for the check.
		/// </summary>
		protected override void OnResize ()
		{
			int ButtonHeight = (int) (Height * 0.85);
			int ListHeight = (int) (Art.NestItemHeight * 0.85);
			MyMenuButton.Bounds = new HCRectangle (3, (Height - ButtonHeight) / 2, ListHeight, ButtonHeight);
			if (MyTextBox != null)
			{
				int MidAdjust = 0;
				if (MyMenu)
				{
					MidAdjust += ListHeight + 5;
				}

				IEditableObject EditableObject = null;
				if (MyObject is IEditableObject)
				{
					EditableObject = (IEditableObject) MyObject;
				}

				if (Count > 0 || Locked)
				{
					MidAdjust += Height / 2 + 4;
				}

				int BorderWidth = (int) (Height * 0.05);
				MidAdjust += Height - BorderWidth - BorderWidth + 2;

				if (EditableObject != null)
				{
					MidAdjust += Height - 2;
				}

				if (Count > 0)
				{
					if (Chosen)
					{
						MyTextBox.Bounds = new HCRectangle (MidAdjust + RenameAdjust, 0, Width - MidAdjust - 4 - RenameAdjust - 17, Height - 1);
					}
					else
					{
						MyTextBox.Bounds = new HCRectangle (MidAdjust + RenameAdjust, 0, Width - MidAdjust - 4 - RenameAdjust, Height - 1);
					}
				}
				else
				{
					if (Chosen)
					{
						MyTextBox.Bounds = new HCRectangle (MidAdjust + RenameAdjust, 1, Width - MidAdjust - 4 - RenameAdjust - 17, Height - 3);
					}
					else
					{
						MyTextBox.Bounds = new HCRectangle (MidAdjust + RenameAdjust, 1, Width - MidAdjust - 4 - RenameAdjust, Height - 3);
					}
				}
			}
		}
		
		public override void OnRender (HCEvent e)
		{
			HCImage Image = null;
			HCRectangle Rectangle;
			HCBrush Brush = ArtColors.TextBrush;
			int MidAdjust = 0;

			// Menu.
			int EndAdjust;
			if (MyMenu)
			{
				EndAdjust = (int) (Art.NestItemHeight * 0.85);
				MidAdjust += EndAdjust + 5;
			}
			
			// The background follows a fixed priority: pressed, then focused, then hovered or
			// chosen. The text brush changes with it.
			if (Pressed)
			{
				Art.DrawFlatButton (e.Graphics, new HCRectangle (0, 0, Width - 1, Height - 1), PushButtonState.Pressed);
				Brush = ArtColors.HighlightTextBrush;
			}
			else if (Focused && CanPress)
			{
				Art.DrawFlatButton (e.Graphics, new HCRectangle (0, 0, Width - 1, Height - 1), PushButtonState.ControlOver);
				Brush = ArtColors.OverTextBrush;
			}
			else if (MyOver || Chosen)
			{
				if (CanPress)
				{
					Art.DrawFlatButton (e.Graphics, new HCRectangle (0, 0, Width - 1, Height - 1), PushButtonState.Over);
					Brush = ArtColors.OverTextBrush;
				}
			}
			
			// An editable object supplies its own image; otherwise the Icon key is looked up in
			// ImageManager.
			IEditableObject EditableObject = null;
			if (MyObject is IEditableObject)
			{
				EditableObject = (IEditableObject) MyObject;
				Image = EditableObject.GetEditorImage ();
			}
			else
			{
				Image = ImageManager.Get (Icon);
			}
			int ButtonSize = (int) (Height * 0.85);
			
			// A filled down arrow marks an open parent, and an outlined right arrow marks a closed
			// parent or a pending temporary open.
			if (Count > 0 || MyTempOpen)
			{
				Rectangle = new HCRectangle (MidAdjust + 2, (Height - ButtonSize) / 2 - 1, ButtonSize, ButtonSize);
				if (Open)
				{
					e.Graphics.FillPath (Brush, ArtSymbols.Get (Symbols.Down, Rectangle));
				}
				else
				{
					HCPen Pen = new HCPen (Brush.Color);
					e.Graphics.DrawPath (Pen, ArtSymbols.Get (Symbols.Right, Rectangle));
					Pen.Dispose ();
				}
				MidAdjust += ButtonSize + 4;
			}
			else if (Locked)
			{
				Rectangle = new HCRectangle (MidAdjust + 2, (Height - ButtonSize) / 2 - 1, ButtonSize, ButtonSize);
				Art.DrawImageInCentre (e.Graphics, ImageManager.Get ("Lock"), Rectangle);
				MidAdjust += ButtonSize + 4;
			}

			int Adjust;
			
			if (Image != null)
			{
				Adjust = 1;

				// A locked item draws its icon in a disabled style, at a fixed 0.8 factor.
				if (MyLocked)
				{
					Art.DrawImageCentredDisabled (e.Graphics, Image, new HCRectangle (MidAdjust, Adjust, Height - Adjust - Adjust, Height - Adjust - Adjust), 0.8f);
				}
				else
				{
					Art.DrawImageInCentre (e.Graphics, Image, new HCRectangle (MidAdjust, Adjust, Height - Adjust - Adjust, Height - Adjust - Adjust));
				}
				MidAdjust += Height - Adjust - Adjust + 2;
			}
			
			// Reserves 21 pixels on the right for the check mark of a chosen item.
			int MyShadowSpace = 0;
			if (Chosen)
			{
				MyShadowSpace = 21;
			}
			if (EditableObject != null)
			{
				// While the rename box is visible, the preview is drawn without text so it does
				// not show through the box.
				if (MyTextBox != null && MyTextBox.Visible)
				{
					EditableObject.RenderPreview (e.Graphics, new HCRectangle (MidAdjust, 1, Width - 2 - MidAdjust - MyShadowSpace, Height - 5), null, null, Brush, State);
				}
				else
				{
					EditableObject.RenderPreview (e.Graphics, new HCRectangle (MidAdjust, 1, Width - 2 - MidAdjust - MyShadowSpace, Height - 5), Text, null, Brush, State);
				}
				MidAdjust += Height - 2;
			}
			else if (!String.IsNullOrEmpty (Text))
			{
				if (MyTextBox == null || !MyTextBox.Visible)
				{
					Rectangle = new HCRectangle (MidAdjust, 0, Width - MidAdjust - 4 - MyShadowSpace, Height - 2);
					Art.DrawTextInCenterLeft (e.Graphics, Text, Art.TextHeight, Brush, Rectangle);
				}
			}

			if (Chosen)
			{
				// With Height 20, CheckSize is 10 and the check sits at x = Width-14, y = 5.
				int CheckSize = (int) (Height * 0.5);
				Art.DrawCheck (e.Graphics, true, new HCRectangle (Width - 4 - CheckSize, (Height - CheckSize) / 2, CheckSize, CheckSize), Brush);
			}
			else if (Addition != Additions.None)
			{
				if (Addition == Additions.Check)
				{
					int CheckSize = (int) (Height * 0.5);
					Art.DrawCheck (e.Graphics, true, new HCRectangle (Width - 4 - CheckSize, (Height - CheckSize) / 2, CheckSize, CheckSize), Brush);
				}
				else
				{
					int AdditionSize = (int) (Height * 0.7);
					Art.DrawAddition (e.Graphics, Addition, new HCRectangleD (Width - 4 - AdditionSize, (Height - AdditionSize) / 2, AdditionSize, AdditionSize));
				}
			}

			// Outlines the row while it is a drop target.
			if (ShowDrop)
			{
				e.Graphics.DrawRectangle (Art.DropPen, new HCRectangle (1, 1, Width - 4, Height - 4));
			}

			base.OnRender (e);
		}

		KeyControlTypes MyKeyControl = KeyControlTypes.Move;
		public KeyControlTypes AllowedKeyTypes
		{
			get { return MyKeyControl; }
			set { MyKeyControl = value; }
		}

		/// <summary>
		/// A double click asks the OnMenuId handler to run "Rename" and always reports the click as
		/// handled.
		/// </summary>
		public override bool OnDoubleClick ()
		{
			RunShortcut ("Rename");
			return true;
		}

		/// <summary>
		/// Returns the handler's result, or false when no handler is attached.
		/// </summary>
		public bool RunShortcut (string NewId)
		{
			if (OnMenuId != null)
			{
				return OnMenuId (this, NewId);
			}
			else
			{
				return false;
			}
		}

		string MyIcon;
		string MyId;
		LangText MyText;
		bool MyAllowClickText = false;
		bool MyLocked = false;
		/// <summary>
		/// Items start open, so children show until Open is set to false or ShowTempOpen is called.
		/// </summary>
		bool MyOpen = true;
		bool MyTempOpen = false;
		bool MyChosen = false;
		bool MyManualChoose = false;
		bool MyManualAllowMultiChoose = false;
		bool MyShowDrop = false;
		bool MyPressed = false;
		bool MyCanPress = true;
		bool MyOver;
		bool MyMenu = false;
		bool MyAllowDrag = false;

		List<NestItem> MyItems = new List<NestItem> ();
		object MyObject;
		object MyState;
		HCTextBox MyTextBox;
		FlatButton MyMenuButton = new FlatButton ();
		int MyRenameAdjust = 0;
		Additions MyAddition = Additions.None;
	}
}
