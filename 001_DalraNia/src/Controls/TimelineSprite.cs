/*
 * Provides the timeline row for one sprite of a scene layer: it draws the sprite's icon and
 * preview, and lets the user reorder, move, duplicate, delete, lock, hide and retime the sprite
 * and its frames. Mouse, keyboard and shortcut input lead to ShowSpriteMenu, OnSpriteMenuPress and
 * RunShortcut, which change the sprite's Layer and mostly record an undo step in
 * LocalChange.Get(MyMovie).Undo before doing so. That shared LocalChange state also holds the
 * current Time, SelectedFrame and SelectedLayer, and ShowSpriteMenu sets SelectedLayer before the
 * menu handlers read it. Rows drag one another by wrapping the sprite in a NamedObject, and the
 * receiving row's OnDragDrop inserts it below itself. Pasting and frame-time changes are passed to
 * the owner through the OnPasteFrames and OnFramesChanged events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Menus;
using DalraNia.Forms;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.CustomValues;
using LordaNo.Controls;
using LordaNo;
using Keys = System.Windows.Forms.Keys;

namespace DalraNia.Controls
{
	internal class TimelineSprite : HCControl, IKeyControl
	{
		private VEmpty OnFramesChangedEmpty = null;
		public event VEmpty OnFramesChanged
		{
			// Lock-free subscribe: the loop reads the current delegate, builds the combined one
			// and swaps it in only if the field still holds what was read. If another thread
			// changed it in between, CompareExchange returns that other value and the loop
			// retries. The remove accessor and the other two events follow the same pattern.
			add
			{
				VEmpty oldHandler;
				VEmpty origHandler;

				do
				{
					origHandler = this.OnFramesChangedEmpty;
					oldHandler = origHandler;
					VEmpty newHandler = (VEmpty)Delegate.Combine(oldHandler, value);
					origHandler = Interlocked.CompareExchange<VEmpty>(ref this.OnFramesChangedEmpty, newHandler, oldHandler);
				}
				while (origHandler != oldHandler);
			}
			remove
			{
				VEmpty oldHandler;
				VEmpty origHandler;
				do
				{
					origHandler = this.OnFramesChangedEmpty;
					oldHandler = origHandler;
					VEmpty newHandler = (VEmpty)Delegate.Remove(oldHandler, value);
					origHandler = Interlocked.CompareExchange<VEmpty>(ref this.OnFramesChangedEmpty, newHandler, oldHandler);
				}
				while (origHandler != oldHandler);
			}
		}

		private VEmpty OnPasteFramesEmpty = null;
		public event VEmpty OnPasteFrames
		{
			add
			{
				VEmpty oldHandler;
				VEmpty origHandler;

				do
				{
					origHandler = this.OnPasteFramesEmpty;
					oldHandler = origHandler;
					VEmpty newHandler = (VEmpty)Delegate.Combine(oldHandler, value);
					origHandler = Interlocked.CompareExchange<VEmpty>(ref this.OnPasteFramesEmpty, newHandler, oldHandler);
				}
				while (origHandler != oldHandler);
			}
			remove
			{
				VEmpty oldHandler;
				VEmpty origHandler;
				do
				{
					origHandler = this.OnPasteFramesEmpty;
					oldHandler = origHandler;
					VEmpty newHandler = (VEmpty)Delegate.Remove(oldHandler, value);
					origHandler = Interlocked.CompareExchange<VEmpty>(ref this.OnPasteFramesEmpty, newHandler, oldHandler);
				}
				while (origHandler != oldHandler);
			}
		}

		private VSprite MyOnEditSprite = null;
		public event VSprite OnEditSprite
		{
			add
			{
				VSprite oldHandler;
				VSprite origHandler;

				do
				{
					origHandler = this.MyOnEditSprite;
					oldHandler = origHandler;
					VSprite newHandler = (VSprite)Delegate.Combine(oldHandler, value);
					origHandler = Interlocked.CompareExchange<VSprite>(ref this.MyOnEditSprite, newHandler, oldHandler);
				}
				while (origHandler != oldHandler);
			}
			remove
			{
				VSprite oldHandler;
				VSprite origHandler;
				do
				{
					origHandler = this.MyOnEditSprite;
					oldHandler = origHandler;
					VSprite newHandler = (VSprite)Delegate.Remove(oldHandler, value);
					origHandler = Interlocked.CompareExchange<VSprite>(ref this.MyOnEditSprite, newHandler, oldHandler);
				}
				while (origHandler != oldHandler);
			}
		}

		/// <summary>
		/// Ctrl+Alt+Right and Ctrl+Alt+Left are matched against the full key before modifiers are
		/// stripped, so they shift frame times instead of falling into the switch below.
		/// </summary>
		public override bool ProcessCmdKey(ShortcutKey keyData)
		{
			if (keyData == ShortcutKey.ControlAltRight)
			{
				InsertTime();
				return true;
			}
			else if (keyData == ShortcutKey.ControlAltLeft)
			{
				RemoveTime();
				return true;
			}

			// Once the modifiers are removed, only the bare key is left, so the Control state is
			// read from the live keyboard. The Windows key also counts as Control.
			keyData = keyData.Duplicate();
			keyData.RemoveModifiers();
			Keys key = keyData.GetFirstKey();
			bool control = (KeyboardInfo.IsPressed(Keys.ControlKey) || KeyboardInfo.IsPressed(Keys.LWin));
			switch (key)
			{
				case Keys.V:
					// Paste only raises OnPasteFrames and leaves the pasting to the subscriber. It
					// then falls through to return false, so Ctrl+V is reported as unhandled,
					// while Ctrl+C returns true.
					if (control && HCClipboard.ContainsData("Hippo.Frames") && this.OnPasteFramesEmpty != null)
						this.OnPasteFramesEmpty();
					break;
				case Keys.C:
					if (control)
					{
						try
						{
							HCClipboard.SetData("Hippo.Frames", LocalChange.Get(this.MyMovie).GetSelectedXml());
						}
						catch (Exception ex)
						{
							MessageForm.Show(this, ex.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
						}
						return true;
					}
					break;
			}
			return false;
		}

		private bool MyShowDrop = false;
		/// <summary>
		/// The setter repaints only on a real change. The flag draws the drop line at the bottom of
		/// the row in OnRender.
		/// </summary>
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
					this.Invalidate();
				}
			}
		}
		public override void OnDragLeave()
		{
			ShowDrop = false;
		}
		/// <summary>
		/// Only the first offered format is read. A drag is accepted only when it carries a
		/// NamedObject that wraps a Sprite other than this row's own, so dragging a row onto itself
		/// shows no drop line.
		/// </summary>
		public override void OnDragEnter(HCDragEvent drgevent)
		{
			String[] formats = drgevent.GetFormats();
			object data = drgevent.GetData(formats[0]);
			object obj = null;
			if (data is NamedObject)
				obj = ((NamedObject)data).Object;
			if (obj is Sprite && obj != this.Sprite)
			{
				drgevent.Effect = DragDropEffects.Move;
				ShowDrop = true;
			}
		}
		public override void OnDragDrop(HCDragEvent drgevent)
		{
			// Rendering is paused while the sprite is removed and re-inserted, then turned back on
			// at the end whether or not a move happened.
			HCForm frm = this.Controls.HostControl;
			if (frm != null) frm.Rendering = false;
			ShowDrop = false;
			String[] formats = drgevent.GetFormats();
			Object data = drgevent.GetData(formats[0]);
			Object o = null;
			if (data is NamedObject) o = ((NamedObject)data).Object;
			if (o is Sprite && o != this.Sprite)
			{
				Sprite s = (Sprite)o;
				Layer l = s.Parent;
				int org_ind = -1;
				// Finds the dragged sprite's current position in its source layer. This is needed
				// both for the undo record and for correcting the target index below.
				for (int j = 0; j < l.Count; j++)
				{
					if (l[j] == s)
					{
						org_ind = j;
						break;
					}
				}
				// The drop lands just below this row. In the same layer, removing the sprite first
				// moves later rows up by one. Example: the sprite is at 2 and is dropped on row 5,
				// so x starts at 6 and becomes 5, which again sits right after this row (now at
				// 4).
				int x = this.Index + 1;
				if (s.ParentItem == this.Sprite.Parent && x > org_ind)
					x--;
				// The undo record is taken before the layers change, so it captures the original
				// and target positions.
				LocalChange.Get(this.MyMovie).Undo.MoveFolderItem(l, this.Sprite.Parent, org_ind, x, s);
				l.RemoveSprite(s);
				s.ParentItem = this.Sprite.Parent;
				this.Sprite.Parent.AddSprite(x, s);
			}
			if (frm != null) frm.Rendering = true;
			base.OnDragDrop(drgevent);
		}

		/// <summary>
		/// The item Id is the scene layer index the constructor wrote with i.ToString(). The sprite
		/// is moved to position 0, the top of that layer, and the undo is recorded first.
		/// </summary>
		private void OnFolderMenuPress(Object Sender, String NewId)
		{
			HCMenuItem mi = (HCMenuItem)Sender;
			int i = Tools.ToInt(mi.Id);
			Sprite s = this.Sprite;
			Layer p = s.Parent;
			Layer f = this.MyMovie.CurrentScene[i];
			LocalChange.Get(this.MyMovie).Undo.MoveFolderItem(p, f, this.Index, 0, s);
			p.RemoveSprite(s);
			s.ParentItem = f;
			f.AddSprite(0, s);
		}

		/// <summary>
		/// The row's position in its layer, set by the owner. It is used as the sprite's index in
		/// undo records, in menu visibility and in the drop target.
		/// </summary>
		private int MyIndex = 0;
		public int Index
		{
			get
			{
				return this.MyIndex;
			}
			set
			{
				this.MyIndex = value;
			}
		}

		/// <summary>
		/// Handles every global change notice. A ScriptId or ItemName change of this sprite
		/// refreshes the tooltip title and text. Any other change to this sprite, any "Value"
		/// change of any object, or a change to any library item only triggers a repaint.
		/// </summary>
		private void GlobalChange_OnValueChanged(Object Value1, String Value2)
		{
			if (Value1 == MySprite && (Value2 == "ScriptId" || Value2 == "ItemName"))
			{
				if (MySprite != null && this.Tip == null)
					this.Tip = new HCTooltip(new LangText(MySprite.ScriptId), new LangText(MySprite.ItemName));
				else if (MySprite != null && this.Tip != null)
				{
					this.Tip.Title = new LangText(MySprite.ScriptId);
					this.Tip.Text = new LangText(MySprite.ItemName);
				}
				this.Invalidate();
			}
			else if (Value1 == MySprite || Value2 == "Value")
			{
				this.Invalidate();
			}
			else if (Value1 is ILibraryItem)
			{
				this.Invalidate();
			}
			else if (Value1 is Library && Value2 == "Remove")
			{
				// A library removal repaints only when this sprite's item name is no longer in the
				// library, because OnRender then switches to the dashed placeholder.
				if (!MyMovie.Library.Contains(MySprite.ItemName))
					this.Invalidate();
			}
		}

		private Sprite MySprite = null;
		public Sprite Sprite
		{
			get
			{
				return this.MySprite;
			}
			set
			{
				this.MySprite = value;
			}
		}

		private bool MyHasLayers = false;
		private ISceneHolder MyMovie = null;
		private PopupMenu MySpriteMenu = null;

		String MyIcon = null;
		private HCMenuItem MyFolderMenuItem;

		public TimelineSprite(ISceneHolder NewMovie, Sprite NewSprite)
		{
			this.MyMovie = NewMovie;
			this.MySprite = NewSprite;
			this.Selectable = true;
			this.AllowDrop = true;
			this.MyMenuButton = new FlatButton();
			this.MyMenuButton.Symbol = Symbols.More;
			this.MyMenuButton.Click += MyMenuButton_Click;
			this.MyMenuButton.Drag += MyMenuButton_Drag;
			this.Controls.Add(this.MyMenuButton);
			// The order is the one ShowSpriteMenu addresses by index. With more than one layer
			// the move-to-layer entry comes before Lock, Hidden and Delete.
			this.MySpriteMenu = new PopupMenu();
			this.MySpriteMenu.AddItem(new HCMenuItem("~MoveToFront", "MoveToFront", ImageManager.Get("Top"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~MoveForward", "MoveForward", ImageManager.Get("Up"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~MoveBackward", "MoveBackward", ImageManager.Get("Down"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~MoveToBack", "MoveToBack", ImageManager.Get("Bottom"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~Edit", "Edit", ImageManager.Get("Edit"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~IncreaseTime", "IncreaseTime", ImageManager.Get("AddTime"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~DecreaseTime", "DecreaseTime", ImageManager.Get("RemoveTime"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~InsertTime", "InsertTime", ImageManager.Get("AddTime"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~RemoveTime", "RemoveTime", ImageManager.Get("RemoveTime"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~Swap", "Swap", ImageManager.Get("Swap"), OnSpriteMenuPress));
			// Decided once at construction. ShowSpriteMenu uses it to know whether Lock, Hidden
			// and Delete sit at 14 to 16 or at 13 to 15.
			this.MyHasLayers = NewMovie.CurrentScene.LayerCount > 1;
			if (this.MyHasLayers)
			{
				this.MyFolderMenuItem = new HCMenuItem("~MoveToLayer", "MoveToLayer", ImageManager.Get("AddFolder"), OnSpriteMenuPress);
				for (int i = 0; i < NewMovie.CurrentScene.LayerCount; i++)
				{
					// The current layer of the sprite is left out, so every entry in the sub-menu
					// is a real move.
					if (NewMovie.CurrentScene[i] != NewSprite.Parent)
					{
						this.MyFolderMenuItem.AddItem(new HCMenuItem(NewMovie.CurrentScene[i].Name, i.ToString(), ImageManager.Get("Folder"), OnFolderMenuPress));
					}
				}
				this.MySpriteMenu.AddItem(this.MyFolderMenuItem);
			}
			this.MySpriteMenu.AddItem(new HCMenuItem("~Lock", "Lock", ImageManager.Get("Lock"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~Hidden", "Hidden", ImageManager.Get("Eye"), OnSpriteMenuPress));
			this.MySpriteMenu.AddItem(new HCMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), OnSpriteMenuPress));
			this.Tip = new HCTooltip(new LangText(NewSprite.ScriptId), new LangText(NewSprite.ItemName));
			// Subscribes to app-wide change notices. Dispose removes this handler so a disposed
			// row no longer reacts.
			GlobalChange.OnValueChanged += this.GlobalChange_OnValueChanged;
		}
		public override void Dispose()
		{
			GlobalChange.OnValueChanged -= this.GlobalChange_OnValueChanged;
			this.MyMenuButton.Click -= MyMenuButton_Click;
			base.Dispose();
		}

		FlatButton MyMenuButton = null;

		/// <summary>
		/// When the sprite is neither locked nor hidden and the selection is not already on it, the
		/// last frame in list order at or before the current time is selected. Example: frames at
		/// 0, 10 and 20 with time 15 select the frame at 10. If no frame qualifies, the selection
		/// becomes null. The menu then opens at the button's centre.
		/// </summary>
		private void MyMenuButton_Click(Object Value)
		{
			if (!this.Sprite.Lock && !this.Sprite.Hidden)
				if (LocalChange.Get(this.MyMovie).SelectedFrame == null || LocalChange.Get(this.MyMovie).SelectedFrame.Parent != this.Sprite)
					if (this.Sprite.Count > 0)
					{
						ITimelineFrame frm = null;
						for (int i = 0; i < this.Sprite.Count; i++)
							if (this.Sprite[i].Time <= LocalChange.Get(MyMovie).Time)
								frm = this.Sprite[i];
						LocalChange.Get(this.MyMovie).SelectedFrame = frm;
						this.Invalidate();
					}
			ShowSpriteMenu(this.MyMenuButton.Left + this.MyMenuButton.Width / 2, this.MyMenuButton.Top + this.MyMenuButton.Height / 2);
		}

		private void ShowSpriteMenu(int X, int Y)
		{
			if (!this.Visible)
				return;
			// SelectedLayer is set here because OnSpriteMenuPress reads it later for Delete.
			if (this.Sprite == null)
				LocalChange.Get(this.MyMovie).SelectedLayer = null;
			else
				LocalChange.Get(this.MyMovie).SelectedLayer = this.Sprite.Parent;

			// With no sprite, both flags count as true, so entries that change the sprite stay
			// hidden.
			bool locked = this.Sprite == null || this.Sprite.Lock;
			bool hidden = this.Sprite == null || this.Sprite.Hidden;

			// Entries 0 to 3 are the reorder entries. Their visibility depends on this row's Index
			// compared with the start and the size of the selected layer.
			this.MySpriteMenu[0].Visible = (this.Index != 0);
			this.MySpriteMenu[1].Visible = (this.Index > 1);
			if (LocalChange.Get(this.MyMovie).SelectedLayer == null)
			{
				this.MySpriteMenu[2].Visible = false;
				this.MySpriteMenu[3].Visible = false;
				this.MySpriteMenu[5].Visible = !locked;
				this.MySpriteMenu[6].Visible = false;
			}
			else
			{
				this.MySpriteMenu[2].Visible = (this.Index < LocalChange.Get(this.MyMovie).SelectedLayer.Count - 2);
				this.MySpriteMenu[3].Visible = (this.Index != LocalChange.Get(this.MyMovie).SelectedLayer.Count - 1);
				this.MySpriteMenu[5].Visible = !locked;
				this.MySpriteMenu[6].Visible = (!locked && LocalChange.Get(this.MyMovie).SelectedFrame != null);
			}

			bool usetime = this.Sprite != null && this.Sprite.UseTimeline;
			bool wasFolder = usetime;
			// Entries 10 and 11, InsertTime and RemoveTime, appear only for an unlocked sprite
			// that uses the timeline.
			this.MySpriteMenu[10].Visible = locked ? false : usetime;
			this.MySpriteMenu[11].Visible = locked ? false : usetime;

			// A clipboard query that throws simply hides Paste instead of stopping the menu.
			try
			{
				MySpriteMenu[7].Visible = !locked && HCClipboard.ContainsData("Hippo.Frames");
			}
			catch
			{
				MySpriteMenu[7].Visible = false;
			}
			if (LocalChange.Get(this.MyMovie).SelectedFrame != null && LocalChange.Get(this.MyMovie).SelectedFrame.Parent == this.Sprite)
			{
				ITimelineFrame previous = null;
				ITimelineFrame next = null;
				ITimelineFrame frm = LocalChange.Get(this.MyMovie).SelectedFrame;
				// Finds the neighbours of the selected frame: previous ends as the last earlier
				// frame seen before the first later one, and next is that first later frame, where
				// the loop stops. Example: frames at 0, 4 and 5 with 4 selected give previous 0
				// and next 5. IncreaseTime is then hidden because 5 is not greater than 4+1, while
				// DecreaseTime shows.
				for (int i = 0; i < frm.Parent.Count; i++)
				{
					if (frm != frm.Parent[i] && frm.Parent[i].Time < frm.Time)
						previous = frm.Parent[i];
					else if (frm != frm.Parent[i] && frm.Parent[i].Time > frm.Time)
					{
						next = frm.Parent[i];
						break;
					}
				}

				// Entries 8 and 9 move the selected frame by one frame. They are shown only if
				// that leaves a gap to the next or previous frame and stays below TimeLineMaxFrame.
				this.MySpriteMenu[8].Visible = (!locked && wasFolder && frm.Time < CommonSettings.TimeLineMaxFrame && (next == null || next.Time > frm.Time + 1));
				this.MySpriteMenu[9].Visible = (!locked && wasFolder && frm.Time > 0.001 && (previous == null || previous.Time < frm.Time - 1));
			}
			else
			{
				this.MySpriteMenu[8].Visible = false;
				this.MySpriteMenu[9].Visible = false;
			}
			this.MySpriteMenu[12].Visible = !locked;
			// The MoveToLayer entry exists only with more than one layer and takes index 13. Lock,
			// Hidden and Delete therefore shift by one. The Lock entry shows checked when the
			// sprite is locked, and Hidden and Delete are hidden while it is locked.
			if (this.MyHasLayers)
			{
				MySpriteMenu[14].Checked = locked;
				MySpriteMenu[15].Visible = !locked;
				MySpriteMenu[15].Checked = hidden;
				MySpriteMenu[16].Visible = !locked;
			}
			else
			{
				MySpriteMenu[13].Checked = locked;
				MySpriteMenu[14].Visible = !locked;
				MySpriteMenu[14].Checked = hidden;
				MySpriteMenu[15].Visible = !locked;
			}
			this.Controls.HostControl.ShowPopup(this.MySpriteMenu, this, new HCPoint(X, Y));
		}
		/// <summary>
		/// Each branch records the move in the undo first, then removes the sprite and inserts it
		/// at the new index. Index 0 is the front, so MoveForward lowers the index. Rendering is
		/// paused around the change.
		/// </summary>
		public void SpriteMover(String Direction)
		{
			HCForm frm = this.Controls.HostControl;
			frm.Rendering = false;
			Layer l = this.Sprite.Parent;
			switch (Direction)
			{
				case "MoveForward":
					if (this.Index > 0)
					{
						LocalChange.Get(this.MyMovie).Undo.MoveItem(l, this.Index, this.Index - 1, this.Sprite);
						l.RemoveSprite(this.Sprite);
						l.AddSprite(this.Index - 1, this.Sprite);
					}
					break;
				case "MoveBackward":
					if (this.Index < l.Count - 1)
					{
						LocalChange.Get(this.MyMovie).Undo.MoveItem(l, this.Index, this.Index + 1, this.Sprite);
						l.RemoveSprite(this.Sprite);
						l.AddSprite(this.Index + 1, this.Sprite);
					}
					break;
				case "MoveToFront":
					if (this.Index > 0)
					{
						LocalChange.Get(this.MyMovie).Undo.MoveItem(l, this.Index, 0, this.Sprite);
						l.RemoveSprite(this.Sprite);
						l.AddSprite(0, this.Sprite);
					}
					break;
				case "MoveToBack":
					// Count minus one is recorded before the removal. After it, Count has dropped
					// by one, so AddSprite(l.Count) appends at that same last position. Example:
					// in 4 sprites, 3 is recorded and the insert goes to 3.
					LocalChange.Get(this.MyMovie).Undo.MoveItem(l, this.Index, l.Count - 1, this.Sprite);
					l.RemoveSprite(this.Sprite);
					l.AddSprite(l.Count, this.Sprite);
					break;
				default: break;
			}
			frm.Rendering = true;
		}

		/// <summary>
		/// Shifts every frame at or after the current time one frame later. Nothing moves when the
		/// last collected frame in list order has already reached TimeLineMaxFrame. The Time of all
		/// collected frames is recorded for undo first, but only frames that use the timeline are
		/// changed.
		/// </summary>
		private void InsertTime()
		{
			if (this.Sprite != null && this.Sprite.UseTimeline)
			{
				Frame[] frms = this.GetFramesAfterTime();
				if (frms.Length > 0 && frms[frms.Length - 1].Time < CommonSettings.TimeLineMaxFrame)
				{
					LocalChange.Get(this.MyMovie).Undo.ChangeProperty(frms, "Time");
					for (int i = 0; i < frms.Length; i++)
					{
						if (frms[i].UseTimeline)
							frms[i].Time = frms[i].Time + 1;
					}
				}
			}
		}

		/// <summary>
		/// Shifts frames at or after the current time one frame earlier, only when the first
		/// collected frame lies strictly after that time. Example: with time 10, frames at 12 and
		/// 15 become 11 and 14. A frame at exactly 10 blocks the whole shift, so no frame can move
		/// to before the current time.
		/// </summary>
		private void RemoveTime()
		{
			if (this.Sprite != null && this.Sprite.UseTimeline)
			{
				Frame[] frms = this.GetFramesAfterTime();
				if (frms.Length > 0 && frms[0].Time > LocalChange.Get(this.MyMovie).Time)
				{
					LocalChange.Get(this.MyMovie).Undo.ChangeProperty(frms, "Time");
					for (int i = 0; i < frms.Length; i++)
					{
						if (frms[i].UseTimeline)
							frms[i].Time = frms[i].Time - 1;
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty array for no sprite, no frames or a locked sprite, so both callers do
		/// nothing in those cases. Frames at exactly the current time are included, and the list
		/// order of the sprite is kept.
		/// </summary>
		private Frame[] GetFramesAfterTime()
		{
			if (this.Sprite == null || this.Sprite.Count == 0 || this.Sprite.Lock)
				return new Frame[0];
			List<Frame> frms = new List<Frame>();
			for (int i = 0; i < this.Sprite.Count; i++)
				if (this.Sprite[i].Time >= LocalChange.Get(this.MyMovie).Time)
					frms.Add(this.Sprite[i]);

			Frame[] frm = new Frame[frms.Count];
			for (int i = 0; i < frms.Count; i++)
				frm[i] = frms[i];
			return frm;
		}

		private void OnSpriteMenuPress(Object Sender, String NewId)
		{
			// SelectedLayer was set to this sprite's parent by ShowSpriteMenu when the menu
			// opened. Delete removes the sprite from it at Index.
			Layer l = LocalChange.Get(MyMovie).SelectedLayer;
			HCForm frm = this.Controls.HostControl;
			switch (NewId)
			{
				case "InsertTime":
					InsertTime();
					break;
				case "RemoveTime":
					RemoveTime();
					break;
				case "Edit":
					if (this.MyOnEditSprite != null)
						MyOnEditSprite(Sprite);
					break;
				case "CopyFrames":
					try
					{
						HCClipboard.SetData("Hippo.Frames", LocalChange.Get(this.MyMovie).GetSelectedXml());
					}
					catch (Exception ex)
					{
						MessageForm.Show(this, ex.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
					}
					break;
				case "PasteFrames":
					if (HCClipboard.ContainsData("Hippo.Frames") && this.OnPasteFramesEmpty != null)
						this.OnPasteFramesEmpty();
					break;
				case "MoveForward":
				case "MoveBackward":
				case "MoveToFront":
				case "MoveToBack":
					SpriteMover(NewId);
					break;
				case "IncreaseTime":
					// The selected frame's Time is recorded for undo before it moves by one.
					// OnFramesChanged is raised afterwards so the owner can update the frame
					// display.
					if (this.Sprite != null && this.Sprite.UseTimeline && LocalChange.Get(this.MyMovie).SelectedFrame != null)
					{
						frm.Rendering = false;
						LocalChange.Get(this.MyMovie).Undo.ChangeProperty(LocalChange.Get(this.MyMovie).SelectedFrame, "Time");
						LocalChange.Get(this.MyMovie).SelectedFrame.Time += 1;
						if (this.OnFramesChangedEmpty != null)
							this.OnFramesChangedEmpty();
						frm.Rendering = true;
					}
					break;
				case "DecreaseTime":
					if (this.Sprite != null && this.Sprite.UseTimeline && LocalChange.Get(this.MyMovie).SelectedFrame != null)
					{
						frm.Rendering = false;
						LocalChange.Get(this.MyMovie).Undo.ChangeProperty(LocalChange.Get(this.MyMovie).SelectedFrame, "Time");
						LocalChange.Get(this.MyMovie).SelectedFrame.Time -= 1;
						if (this.OnFramesChangedEmpty != null)
							this.OnFramesChangedEmpty();
						frm.Rendering = true;
					}
					break;
				case "Duplicate":
					frm.Rendering = false;
					// The copy is inserted at the top of the same layer with an undo record.
					// MoveToTime is then called with the current time so the scene is set to that
					// time again.
					Sprite spr1 = this.Sprite.Duplicate(Sprite.Parent, false);
					LocalChange.Get(MyMovie).Undo.AddItem(Sprite.Parent, 0, spr1);
					this.Sprite.Parent.AddSprite(0, spr1);
					this.MyMovie.MoveToTime(LocalChange.Get(this.MyMovie).Time);
					frm.Rendering = true;
					break;
				case "Swap":
					// The dialog is told whether the current item is a sound and whether the
					// change target is a movie. The undo is recorded and the name changed only
					// when a different item is chosen.
					SwapForm df1 = SwapForm.Create(this.MyMovie.Library, this.MyMovie.Library.IsSound(this.Sprite.ItemName), this.MyMovie.ChangeName == ISceneNames.Movie);
					if (df1.ShowDialog(this.Controls.HostControl) == DialogResult.OK)
					{
						if (this.Sprite.ItemName != df1.Value)
						{
							LocalChange.Get(MyMovie).Undo.ChangeProperty(Sprite, "ItemName");
							this.Sprite.ItemName = df1.Value;
						}
					}
					break;
				case "Delete":
					frm.Rendering = false;
					LocalChange.Get(this.MyMovie).Undo.RemoveItem(l, this.Index, this.Sprite);
					l.RemoveSprite(this.Sprite);
					// A selected frame that belonged to the removed sprite is cleared, so the
					// selection never points into a sprite that is no longer in the layer.
					if (LocalChange.Get(this.MyMovie).SelectedFrame != null && LocalChange.Get(this.MyMovie).SelectedFrame.Parent == this.Sprite)
						LocalChange.Get(this.MyMovie).SelectedFrame = null;
					frm.Rendering = true;
					break;
				case "Lock":
					frm.Rendering = false;
					// Lock and Hidden toggle the flag and drop a selected frame of this sprite.
					// OnMouseDown and the menu button do not select frames of a locked or hidden
					// sprite either.
					Sprite.Lock = !Sprite.Lock;
					if (LocalChange.Get(this.MyMovie).SelectedFrame != null && LocalChange.Get(this.MyMovie).SelectedFrame.Parent == this.Sprite)
						LocalChange.Get(this.MyMovie).SelectedFrame = null;
					frm.Rendering = true;
					break;
				case "Hidden":
					frm.Rendering = false;
					Sprite.Hidden = !Sprite.Hidden;
					if (LocalChange.Get(this.MyMovie).SelectedFrame != null && LocalChange.Get(this.MyMovie).SelectedFrame.Parent == this.Sprite)
						LocalChange.Get(this.MyMovie).SelectedFrame = null;
					frm.Rendering = true;
					break;
				default:
					break;
			}
		}
		protected override void OnGotFocus()
		{
			this.Invalidate();
		}

		protected override void OnLostFocus()
		{
			this.Invalidate();
		}

		/// <summary>
		/// True while the pointer is over the row. OnRender uses it for the hover background and
		/// the text brush.
		/// </summary>
		private bool MyOver = false;
		public override void OnMouseEnter()
		{
			MyOver = true;
			this.Invalidate();
		}
		public override void OnMouseLeave()
		{
			MyOver = false;
			this.Invalidate();
		}

		/// <summary>
		/// Uses the same frame-selection rule as the menu button. Focus is taken and the row
		/// repainted on every press. A right click opens the menu at the pointer. Any other button,
		/// or a null event, marks the row pressed and stores the grab point when there is an event.
		/// </summary>
		public override void OnMouseDown(HCMouseEvent e)
		{
			if (!this.Sprite.Lock && !this.Sprite.Hidden)
				if (LocalChange.Get(this.MyMovie).SelectedFrame == null || LocalChange.Get(this.MyMovie).SelectedFrame.Parent != this.Sprite)
					if (this.Sprite.Count > 0)
					{
						ITimelineFrame frm = null;
						for (int i = 0; i < this.Sprite.Count; i++)
							if (this.Sprite[i].Time <= LocalChange.Get(MyMovie).Time)
								frm = this.Sprite[i];
						LocalChange.Get(this.MyMovie).SelectedFrame = frm;
					}
			this.Focus();
			this.Invalidate();

			if (e == null || e.Button != MouseButtons.Right)
			{
				Pressed = true;
				if (e != null)
					GrabPoint = new HCPoint(e.X, e.Y);
			}
			else
				ShowSpriteMenu(e.X, e.Y);
		}
		HCPoint GrabPoint;
		/// <summary>
		/// A drag starts only once the pointer has moved more than 2 pixels from the grab point on
		/// both axes. Example: with a grab at (10,10), (13,11) does not start one, but (13,13)
		/// does. The drag clears Pressed, so it starts once per press.
		/// </summary>
		public override void OnMouseMove(HCMouseEvent e)
		{
			if (Pressed)
				if (e.X < (GrabPoint.X - 2) || e.X > (GrabPoint.X + 2))
					if (e.Y < (GrabPoint.Y - 2) || e.Y > (GrabPoint.Y + 2))
						MyMenuButton_Drag(null);
		}
		/// <summary>
		/// Clears the pressed look, then starts a drag with the sprite wrapped in a NamedObject
		/// named by its item. OnDragEnter and OnDragDrop of another row unwrap it.
		/// </summary>
		private void MyMenuButton_Drag(Object Value)
		{
			if (Pressed)
			{
				Pressed = false;
				this.Invalidate();
			}
			Tools.WriteLine("Start Drag");
			if (this.Sprite != null && this.Parent != null)
				this.DoDragDrop(new NamedObject(Sprite.ItemName, Sprite), DragDropEffects.Copy | DragDropEffects.Move, this.Parent);
		}

		/// <summary>
		/// A null event comes from OnKeyUp for Enter and opens the menu at the button's centre. A
		/// right-button release opens it at the pointer. The pressed state is cleared and the row
		/// repainted with rendering paused.
		/// </summary>
		public override void OnMouseUp(HCMouseEvent e)
		{
			this.Pressed = false;
			HCForm frm = null;
			if (this.Controls.HostControl != null)
				frm = this.Controls.HostControl;
			if (frm != null) frm.Rendering = false;
			this.Invalidate();
			if (e == null)
				ShowSpriteMenu(this.MyMenuButton.Left + this.MyMenuButton.Width / 2, this.MyMenuButton.Top + this.MyMenuButton.Height / 2);
			else if (e.Button == MouseButtons.Right)
				ShowSpriteMenu(e.X, e.Y);
			if (frm != null) frm.Rendering = true;
		}

		/// <summary>
		/// Enter shows the pressed look on key down. The matching key up calls OnMouseUp(null) to
		/// open the menu, and the Apps key opens it directly.
		/// </summary>
		public override void OnKeyDown(HCKeyEvent e)
		{
			if (e.Key.IsReturn)
			{
				this.Pressed = true;
				this.Invalidate();
			}
			base.OnKeyDown(e);
		}

		public override void OnKeyUp(HCKeyEvent e)
		{
			if (e.Key.IsReturn)
				OnMouseUp(null);
			else if (e.Key.IsApps)
				ShowSpriteMenu(this.MyMenuButton.Left + this.MyMenuButton.Width / 2, this.MyMenuButton.Top + this.MyMenuButton.Height / 2);
			base.OnKeyUp(e);
		}

		private bool MyPressed = false;
		private bool Pressed
		{
			get
			{
				return MyPressed;
			}
			set
			{
				this.MyPressed = value;
			}
		}

		public String Icon
		{
			get
			{
				return this.MyIcon;
			}
			set
			{
				this.MyIcon = value;
			}
		}

		protected override void OnResize()
		{
			// Keeps the menu button square at the right end of the row. Example: at height 24 it
			// sits at x = Width - 22, y = 2, and is 20 by 20.
			this.MyMenuButton.Bounds = new HCRectangle(base.Width - base.Height + 2, 2, base.Height - 4, base.Height - 4);
		}
		public override void OnRender(HCEvent e)
		{
			int x = 0;
			// Background by priority: pressed, then focused, then hovered. Otherwise the row is a
			// flat fill, and right and bottom border lines follow.
			if (Pressed)
				Art.DrawRecButton(e.Graphics, new HCRectangle(0, 0, base.Width - 1, base.Height - 1), PushButtonState.Pressed);
			else if (this.Focused)
				Art.DrawRecButton(e.Graphics, new HCRectangle(0, 0, base.Width - 1, base.Height - 1), PushButtonState.Focus);
			else if (MyOver)
				Art.DrawRecButton(e.Graphics, new HCRectangle(0, 0, base.Width - 1, base.Height - 1), PushButtonState.Normal);
			else
				e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, new HCRectangle(0, 0, base.Width - 1, base.Height - 1));
			e.Graphics.DrawLine(ArtColors.BorderPen, 0, base.Height - 1, base.Width, base.Height - 1);
			e.Graphics.DrawLine(ArtColors.BorderPen, base.Width - 1, 0, base.Width - 1, base.Height);

			HCImage si = null;
			// The library lookup by item name decides the layout below: without an item, a dashed
			// box and the plain name are drawn.
			IEditableObject io = (IEditableObject)MyMovie.Library[MySprite.ItemName];

			// The icon cell at the left shows the lock icon, else the eye icon for hidden, else
			// the item's own editor image. Example: at height 24 it is 18 by 18 at (0,2), and the
			// preview starts at x = 20.
			if (Sprite.Lock)
				Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Lock"), new HCRectangle(x, 2, base.Height - 6, base.Height - 6), 2);
			else if (Sprite.Hidden)
				Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Eye"), new HCRectangle(x, 2, base.Height - 6, base.Height - 6), 2);
			else if (io != null)
			{
				si = io.GetEditorImage();
				Art.DrawImageInCentre(e.Graphics, si, new HCRectangle(x, 2, base.Height - 6, base.Height - 6));
			}
			x += base.Height - 4;

			if (io == null)
			{
				HCPen pn = ArtColors.CurrentGUI.GetPen(100);
				pn.DashStyle = BorderTypes.Dashed;
				e.Graphics.DrawRectangle(pn, new HCRectangle(2, 2, base.Height - 6, base.Height - 6));
				pn.Dispose();
				Art.DrawTextInCenterLeft(e.Graphics, MySprite.ItemName, Art.TextHeight,
					ArtColors.GetTextBrush(MyOver || base.Focused, Pressed, Sprite.Lock),
					new HCRectangle(base.Height, 0, base.Width - base.Height, base.Height));
			}
			else
			{
				ILibraryItem itm = (ILibraryItem)io;
				// An empty ScriptId is passed as null. The library is passed only for items that
				// contain images, and null otherwise.
				if (Sprite == null || String.IsNullOrEmpty(Sprite.ScriptId))
				{
					if (itm.ContainsImages)
					{
						io.RenderPreview(e.Graphics,
						new HCRectangle(x, 1, base.Width - x - base.Height, base.Height - 3), MySprite.ItemName, null,
							ArtColors.GetTextBrush(MyOver || base.Focused, Pressed, Sprite.Lock), MyMovie.Library);
					}
					else
					{
						io.RenderPreview(e.Graphics,
						new HCRectangle(x, 1, base.Width - x - base.Height, base.Height - 3), MySprite.ItemName, null,
						ArtColors.GetTextBrush(MyOver || base.Focused, Pressed, Sprite.Lock), null);
					}
				}
				else if (itm.ContainsImages)
				{
					io.RenderPreview(e.Graphics,
					new HCRectangle(x, 1, base.Width - x - base.Height, base.Height - 3), MySprite.ItemName,
					Sprite.ScriptId, ArtColors.GetTextBrush(MyOver || base.Focused, Pressed, Sprite.Lock), MyMovie.Library);
				}
				else
				{
					io.RenderPreview(e.Graphics,
					new HCRectangle(x, 1, base.Width - x - base.Height, base.Height - 3), MySprite.ItemName,
					Sprite.ScriptId, ArtColors.GetTextBrush(MyOver || base.Focused, Pressed, Sprite.Lock), null);
				}

			}
			x += base.Height - 2;
			if (ShowDrop)
				e.Graphics.DrawLine(Art.DropPen, 1, base.Height - 2, base.Width - 1, base.Height - 2);

			base.OnRender(e);
		}

		/// <summary>
		/// Declares that this control takes the Duplicate and Delete shortcut types.
		/// </summary>
		public KeyControlTypes AllowedKeyTypes
		{
			get
			{
				return KeyControlTypes.Duplicate |
					KeyControlTypes.Delete;
			}
		}

		/// <summary>
		/// Copy and Paste always report the shortcut as handled, even if nothing is on the
		/// clipboard. Delete uses the sprite's own parent layer rather than SelectedLayer. Any
		/// other id returns false.
		/// </summary>
		public bool RunShortcut(String NewId)
		{
			HCForm frm = this.Controls.HostControl;
			switch (NewId)
			{
				case "Copy":
					try
					{
						HCClipboard.SetData("Hippo.Frames", LocalChange.Get(this.MyMovie).GetSelectedXml());
					}
					catch (Exception ex)
					{
						MessageForm.Show(this, ex.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
					}
					return true;
				case "Paste":
					if (HCClipboard.ContainsData("Hippo.Frames") && this.OnPasteFramesEmpty != null)
						this.OnPasteFramesEmpty();
					return true;
				case "Delete":
					frm.Rendering = false;
					Layer l1 = this.Sprite.Parent;
					LocalChange.Get(this.MyMovie).Undo.RemoveItem(l1, this.Index, this.Sprite);
					l1.RemoveSprite(this.Sprite);
					if (LocalChange.Get(this.MyMovie).SelectedFrame != null && LocalChange.Get(this.MyMovie).SelectedFrame.Parent == this.Sprite)
						LocalChange.Get(this.MyMovie).SelectedFrame = null;
					frm.Rendering = true;
					return true;
				case "Duplicate":
					frm.Rendering = false;
					Sprite spr = this.Sprite.Duplicate(this.Sprite.Parent, false);
					LocalChange.Get(MyMovie).Undo.AddItem(this.Sprite.Parent, 0, spr);
					this.Sprite.Parent.AddSprite(0, spr);
					this.MyMovie.MoveToTime(LocalChange.Get(this.MyMovie).Time);
					// When the selection was in the original sprite, it moves to the copy's frame
					// with the same time, so the selection follows the new sprite that is now at
					// the top.
					if (LocalChange.Get(this.MyMovie).SelectedFrame != null && LocalChange.Get(this.MyMovie).SelectedFrame.Parent == this.Sprite)
					{
						for (int i = 0; i < spr.Count; i++)
						{
							if (spr[i].Time == LocalChange.Get(this.MyMovie).SelectedFrame.Time)
							{
								LocalChange.Get(this.MyMovie).SelectedFrame = spr[i];
								break;
							}
						}
					}
					frm.Rendering = true;
					return true;
			}
			return false;
		}
	}
}
