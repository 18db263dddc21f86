/*
 * A vertical menu that lays out only its visible items, one Art.MenuItemHeight row each. It tracks
 * three indices into its item list: hovered, pressed and selected, where -1 means none. Keys move
 * the selection among visible, enabled items with wraparound; they arrive through ProcessCmdKey,
 * RunShortcut and the Return handlers. Mouse moves set the hovered item and restart a 300 ms
 * timer, whose tick opens a hovered submenu or closes deeper popups. Activating an item goes
 * through ShowSubMenu. That method either opens the item's submenu beside its row, or closes all
 * popups and invokes the item's click handler, and then raises OnSelect.
 */
using System;
using System.Collections.Generic;
using PeldeLia.Utilities;

namespace PeldeLia.Menus
{
    /// <summary>Represents a list of menu items.</summary>
    public class HCMenuList : HCControl, IPopupControlList, IKeyControl
    {
        /// <summary>Gets a value indicating the allowed key types that this container can receive.
        /// </summary>
        public KeyControlTypes AllowedKeyTypes { get { return KeyControlTypes.Move; } }

        /// <summary>
        /// A negative wheel delta moves the selection down; any other delta, zero included, moves
        /// it up.
        /// </summary>
        public override void OnMouseWheel(HCMouseEvent e)
        {
            if (e.Delta < 0)
            {
                RunShortcut("MoveDown");
            }
            else
            {
                RunShortcut("MoveUp");
            }
        }

        /// <summary>
        /// Indexes the raw list, so hidden items count here even though they take no row on screen.
        /// </summary>
        public HCMenuItem this[int Index]{get{return MyItems[Index];}}

        /// <summary>Runs the specified shortcut.</summary>
        public bool RunShortcut(string NewId)
        {
            // Each move command returns true even when no other item could be selected. A
            // successful move clears the hover so that only the keyboard highlight shows. Unknown
            // ids return false.
            if(NewId == "MoveDown")
            {
                if(SelectNext())
                {
					MyOver = -1;
                    Invalidate();
                }
                return true;
            }
            if(NewId == "MoveUp")
            {
                if(SelectPrevious())
                {
					MyOver = -1;
                    Invalidate();
                }
                return true;
            }
            if(NewId == "MoveLeft")
            {
                Controls.HostControl.HideLastPopup();
                return true;
            }
            if(NewId == "MoveRight")
            {
                // MoveRight only opens a submenu; a plain item is not activated by it.
                if(CurrentSelected > -1 && CurrentSelected < MyItems.Count)
                {
                    HCMenuItem Item = MyItems[CurrentSelected];
                    if(IsItemVisible(Item))
                    {
                        if(Item.Enabled)
                        {
                            if(Item.IsSubMenu)
                            {
                                ShowSubMenu(CurrentSelected);
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs TSTick on the control's thread through Invoke when needed, and swallows any
        /// exception raised while doing so.
        /// </summary>
        void OnTick(object State)
        {
			try
			{
	            if(InvokeRequired)
	            {
	                Invoke(new VEmpty(TSTick));
	            }
	            else
	            {
	                TSTick();
	            }
			}catch{}
        }

        void TSTick()
        {
            // If a visible, enabled submenu item is hovered, it replaces any popups opened after
            // this list with its own. Hovering another item that is not the selection only closes
            // those deeper popups. The timer is stopped only when an item index is hovered; with
            // nothing hovered it keeps ticking.
            if(MyOver > -1 && MyOver < MyItems.Count)
            {
                HCMenuItem Item = MyItems[MyOver];
                if(IsItemVisible(Item) && Item.Enabled && Item.IsSubMenu)
                {
                    Controls.HostControl.HidePopupsAfter(this);
                    ShowSubMenu(MyOver);
                }
                else if(MyCurrentSelected != MyOver)
                {
                    Controls.HostControl.HidePopupsAfter(this);
                }
				Stop();
            }
        }

		/// <summary>Stops all timers on this control.</summary>
		public void Stop()
		{
			// Disposing and nulling the timer lets OnMouseEnter and OnMouseMove create a fresh
			// one.
			if(MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
		}

        private void ShowSubMenu(int Index)
        {
			// Index -1 means no selection and does nothing.
			if(Index > -1)
			{
	            HCMenuItem Item = MyItems[Index];
	            MyPress = -1;
	            if(Item.IsSubMenu)
	            {
	                Invalidate();
	                // The row is selected before GetSelectionBox is called, so the box describes
	                // this row. The submenu receives the row's host bounds and opens 5 pixels
	                // inside the row's right edge and one pixel above its top.
	                CurrentSelected = Index;
	                HCRectangle VisibleRectangle = GetSelectionBox();
	                HCPoint P = PointToHost(VisibleRectangle.Location);
	                Item.ShowSubMenu(Controls.HostControl,
	                    new HCRectangle(P.X, P.Y,
	                        VisibleRectangle.Width,
	                        VisibleRectangle.Height),
	                        PointToHost(new HCPoint(VisibleRectangle.Right - 5, VisibleRectangle.Top - 1)));
	            }
	            else
	            {
	                // A plain item closes the whole popup chain before its click handler runs.
	                Controls.HostControl.HidePopups();
	                if(Item.OnClick != null)
	                {
	                    Item.OnClick(Item, Item.Id);
	                }
	            }
	            // OnSelect is raised with the item id for submenu items and plain items alike.
	            if(OnSelect != null)
	            {
	                OnSelect(Item.Id);
	            }
			}
        }

        public override void OnKeyUp(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                // Releasing Return activates the selection; the press highlight was set in
                // OnKeyDown.
                ShowSubMenu(CurrentSelected);
            }
            base.OnKeyUp(e);
        }

        HCSafeTimer MyTimer;
        public event VString OnSelect;
        public event VObject OnSelectionChanged;

        /// <summary>
        /// MyOver is the hovered item, MyPress is the item under a mouse or Return press, and
        /// MyCurrentSelected is the keyboard selection.
        /// </summary>
        List<HCMenuItem> MyItems = new List<HCMenuItem>();
        int MyOver = -1;
        int MyPress = -1;
        int MyCurrentSelected = -1;

        public HCMenuList()
        {
            Cursor = HCCursor.Hand;
            Selectable = true;
            AllowWheel = true;
        }

        /// <summary>
        /// Resets the indices directly, so OnSelectionChanged is not raised.
        /// </summary>
        public void Clear()
        {
            MyItems.Clear();
            MyCurrentSelected = -1;
            MyOver = -1;
            MyPress = -1;
        }

        public int Count { get { return MyItems.Count; } }

        /// <summary>Gets or sets the currently selected item.</summary>
        public int CurrentSelected
        {
            get
            {
                return MyCurrentSelected;
            }
            set
            {
                // The event fires only on an actual change. The Select helpers and GetSelectionBox
                // write MyCurrentSelected directly and so never raise it.
                if (MyCurrentSelected != value)
                {
                    MyCurrentSelected = value;
                    if (OnSelectionChanged != null)
                    {
                        OnSelectionChanged(this);
                    }
                }
            }
        }

        /// <summary>
        /// Hidden items, and Pro items while Keyboard.F5 is false, take no row in layout, hit
        /// testing or navigation.
        /// </summary>
        private bool IsItemVisible(HCMenuItem Item)
        {
            return (Item.Visible && (!Item.Pro || Keyboard.F5));
        }

        /// <summary>
        /// Scans forward from the first item and stops on reaching the current selection. It
        /// returns false when nothing selectable lies before the selection; with selection 0 the
        /// loop does not run at all.
        /// </summary>
        private bool SelectHome()
        {
            int Selected = 0;
            while (Selected != MyCurrentSelected && Selected < MyItems.Count)
            {
                if (IsItemVisible(MyItems[Selected]) && MyItems[Selected].Enabled)
                {
                    MyCurrentSelected = Selected;
                    return true;
                }
                Selected++;
            }
            return false;
        }

        /// <summary>
        /// Searches forward from the item after the selection, wrapping to 0, for a visible,
        /// enabled item. The loop ends when it returns to the selection. With no selection (-1)
        /// that never happens, so AllowSelect ends the loop at the second wrap. Example: with 3
        /// items, selection 2 and only item 1 enabled, it starts at 3, wraps to 0, skips 0 and
        /// selects 1.
        /// </summary>
        private bool SelectNext()
        {
            int Selected = MyCurrentSelected + 1;
            if (Selected == MyItems.Count)
            {
                Selected = 0;
            }
            bool AllowSelect = false;
            while (Selected != MyCurrentSelected)
            {
                if (Selected >= 0 && Selected < MyItems.Count)
                {
                    if (IsItemVisible(MyItems[Selected]) && MyItems[Selected].Enabled)
                    {
                        MyCurrentSelected = Selected;
                        return true;
                    }
                }
                Selected++;
                if (Selected >= MyItems.Count)
                {
                    Selected = 0;
                    if (AllowSelect) break;
                    AllowSelect = true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors SelectNext, walking backward from the item before the selection. With no
        /// selection it starts at the last item and stops the second time it passes below 0. An
        /// empty list starts at -1, which equals the selection, so the loop is skipped.
        /// </summary>
        private bool SelectPrevious()
        {
            int Selected = MyCurrentSelected - 1;
            if (Selected < 0)
            {
                Selected = MyItems.Count - 1;
            }
            bool Wrapped = false;
            while (Selected != MyCurrentSelected)
            {
                if (IsItemVisible(MyItems[Selected]) && MyItems[Selected].Enabled)
                {
                    MyCurrentSelected = Selected;
                    return true;

                }
                Selected--;
                if (Selected == -1)
                {
                    if (Wrapped) break;
                    Wrapped = true;
                    Selected = MyItems.Count - 1;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans backward from the last item and stops at the current selection, returning false if
        /// nothing selectable lies after it.
        /// </summary>
        private bool SelectEnd()
        {
            int Selected = MyItems.Count - 1;
            while (Selected != MyCurrentSelected && Selected >= 0)
            {
                if (IsItemVisible(MyItems[Selected]) && MyItems[Selected].Enabled)
                {
                    MyCurrentSelected = Selected;
                    return true;
                }
                Selected--;
            }
            return false;
        }

        /// <summary>
        /// First pulls an out-of-range selection back to the last item and steps it back off hidden
        /// items. It then counts the visible items before the selection to find its row. Example:
        /// with item 1 hidden and selection 2, the row is 1 and the box sits at y =
        /// Art.MenuItemHeight.
        /// </summary>
        public HCRectangle GetSelectionBox()
        {
            int Top = 0;
            if (MyCurrentSelected >= MyItems.Count)
            {
                MyCurrentSelected = MyItems.Count - 1;
            }
            while (MyCurrentSelected > 0 && !IsItemVisible(MyItems[MyCurrentSelected]))
            {
                MyCurrentSelected--;
            }
            for (int i = 0; i < CurrentSelected; i++)
            {
                if (IsItemVisible(MyItems[i]))
                {
                    Top++;
                }
            }
            return new HCRectangle(0, Art.MenuItemHeight * Top,
                Width, Art.MenuItemHeight);
        }

        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            // First keys with codes 65 to 90 (the ASCII range of A to Z) are matched
            // case-sensitively against the start of each visible, enabled item's text. The first
            // item that matches is selected.
            if (MyItems.Count > 0 && (int)keyData.GetFirstKey() > 64 && (int)keyData.GetFirstKey() < 91)
            {
                string Text = keyData.GetFirstKey().ToString();
                for (int i = 0; i < MyItems.Count; i++)
                {
                    if (IsItemVisible(MyItems[i]) && MyItems[i].Enabled)
                    {
                        if (MyItems[i].Text.Text.StartsWith(Text))
                        {
                            CurrentSelected = i;
                            MyOver = -1;
                            Invalidate();
                            return true;
                        }
                    }
                }
            }
            // Navigation keys return true only when the selection actually moved. Escape, Left and
            // Right always claim the key, and any other key returns false.
            if (keyData.IsUp)
            {
                if (SelectPrevious())
                {
					MyOver = -1;
                    Invalidate();
                    return true;
                }
            }
            else if (keyData.IsDown)
            {
                if (SelectNext())
                {
					MyOver = -1;
                    Invalidate();
                    return true;
                }
            }
            else if (keyData.IsHome)
            {
                if (SelectHome())
                {
					MyOver = -1;
                    Invalidate();
                    return true;
                }
            }
            else if (keyData.IsEnd)
            {
                if (SelectEnd())
                {
					MyOver = -1;
                    Invalidate();
                    return true;
                }
            }
            else if (keyData.IsEscape)
            {
                // Escape closes every popup, while Left closes only the innermost one.
                Controls.HostControl.HidePopups();
                return true;
            }
            else if (keyData.IsLeft)
            {
                Controls.HostControl.HideLastPopup();
                return true;
            }
            else if (keyData.IsRight)
            {
                if (CurrentSelected > -1 && CurrentSelected < MyItems.Count)
                {
                    HCMenuItem Item = MyItems[CurrentSelected];
                    if (IsItemVisible(Item))
                    {
                        if (Item.Enabled)
                        {
                            if (Item.IsSubMenu)
                            {
                                ShowSubMenu(CurrentSelected);
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts the 300 ms hover timer if none is running.
        /// </summary>
        public override void OnMouseEnter()
        {
            if (MyTimer == null)
            {
                MyTimer = new HCSafeTimer(new VObject(OnTick), 300, 300);
            }
        }

        /// <summary>
        /// Clears hover and press, so any tick already pending has no item to act on.
        /// </summary>
        public override void OnMouseLeave()
        {
            MyOver = -1;
            MyPress = -1;
            Invalidate();
            Stop();
        }

        public override void OnMouseDown(HCMouseEvent e)
        {
            // The press targets the hovered item. That index is -1 over a disabled item or empty
            // space, so such clicks do nothing on release.
            MyPress = MyOver;
            Invalidate();
        }

        public override void OnMouseUp(HCMouseEvent e)
        {
            // Activation happens wherever the mouse is released, as long as the press started on
            // an enabled item.
            if (MyPress != -1)
            {
                int Pressed = MyPress;
                CurrentSelected = Pressed;
                MyPress = -1;
                ShowSubMenu(CurrentSelected);
            }
        }

        public override void OnMouseMove(HCMouseEvent e)
        {
            // Converts the pointer's y into a visible row number, then counts only visible items
            // to find the item index for that row. A disabled item in that row leaves Over at -1.
            // Example: with items visible, hidden, visible and Y at 1.5 rows, the row is 1 and the
            // item is 2.
            int FindOver = e.Y / Art.MenuItemHeight;
            int Over = -1;
            {
                int Vert = 0;
                for (int i = 0; i < MyItems.Count; i++)
                {
                    if (IsItemVisible(MyItems[i]))
                    {
                        if (Vert == FindOver)
                        {
                            if (MyItems[i].Enabled)
                            {
                                Over = i;
                            }
                            break;
                        }
                        Vert++;
                    }
                }
            }
            // Every movement pushes the next tick 300 ms out, so hover actions happen only once
            // the pointer rests.
            if (MyTimer != null)
            {
                MyTimer.Change(300, 300);
            }
            else
            {
                MyTimer = new HCSafeTimer(new VObject(OnTick), 300, 300);
            }
            if (MyOver != Over)
            {
                MyOver = Over;
                Invalidate();
            }
        }

        public void AddItem(HCMenuItem NewItem)
        {
            MyItems.Add(NewItem);
        }

        /// <summary>
        /// Pressing Return shows the selected item as pressed; activation happens on release in
        /// OnKeyUp.
        /// </summary>
        public override void OnKeyDown(HCKeyEvent e)
        {
            if (e.Key.IsReturn && CurrentSelected > -1)
            {
                MyPress = CurrentSelected;
                MyOver = -1;
                Invalidate();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Rows are stacked by visible index, and each row is drawn one pixel smaller than the row
        /// pitch in both directions. Only rows that meet the clip are drawn.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            HCRectangle ItemRectangle;
            {
                int Vert = 0;
                for (int i = 0; i < MyItems.Count; i++)
                {
                    HCMenuItem Item = MyItems[i];
                    if (IsItemVisible(Item))
                    {
                        ItemRectangle = new HCRectangle(0, Vert * Art.MenuItemHeight, Width - 1, Art.MenuItemHeight - 1);
                        if (e.Clip.IntersectsWith(ItemRectangle))
                        {
                            Item.Render(e.Graphics, ItemRectangle, (MyOver == i),
                                (MyCurrentSelected == i), (MyPress == i));
                        }
                        Vert++;
                    }
                }
            }
        }

        /// <summary>Gets the preferred height of this control given the new width.
        /// <para>Note: This method changes the size of a normal control.</para></summary>
        /// <param name="NewWidth">The new width of this control.</param>
        /// <returns>An integer representing the preferred height.</returns>
        public int GetPreferredHeight(int NewWidth)
        {
            // The height is the visible row count times Art.MenuItemHeight; for example, 4 rows of
            // 20 pixels give 80.
            int VisibleItems = 0;
            for (int i = 0; i < MyItems.Count; i++)
            {
                if (IsItemVisible(MyItems[i]))
                {
                    VisibleItems++;
                }
            }
            return Art.MenuItemHeight * VisibleItems;
        }
    }
}
