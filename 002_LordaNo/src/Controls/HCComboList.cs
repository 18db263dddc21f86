/*
 * A popup list of translatable choices drawn as stacked rows of equal height, where the user picks
 * a row with the mouse, Return, arrow keys, Home/End, the wheel or a first letter. Mouse movement
 * sets the hovered row (MyOver), a button press copies it into the pressed row (MyPress), and the
 * release commits it to CurrentSelected and raises OnSelect with that choice's Value. Keyboard
 * navigation and the wheel move CurrentSelected, which raises only OnSelectionChanged. Return
 * mirrors the mouse: key down shows the row as pressed and key up raises OnSelect. In font mode
 * each row is drawn in a font named by its own text, cached in a dictionary shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
namespace LordaNo.Controls
{
    using PeldeLia.Menus;
    public class HCComboList : HCControl, IPopupControlList, IKeyControl
    {
        public HCComboList()
        {
            Cursor = HCCursor.Hand;
            Selectable = true;
            AllowWheel = true;
        }
        public event VString OnSelect;
        public event VObject OnSelectionChanged;
        /// <summary>
        /// -1 means no row is selected.
        /// </summary>
        int MyCurrentSelected = -1;
        public int CurrentSelected
        {
            get
            {
                return MyCurrentSelected;
            }

            set
            {
                // OnSelectionChanged fires only on a real change, so assigning the current index
                // again raises nothing.
                if (MyCurrentSelected != value)
                {
                    MyCurrentSelected = value;
                    if (OnSelectionChanged!=null) {
                        OnSelectionChanged(this);
                    }
                }
            }
        }
        public HCRectangle GetSelectionBox()
        {
            // The row's top is ComboItemHeight times the index, e.g. height 20 and index 3 give y
            // = 60. With nothing selected (-1) the box lies one row above the control.
            return new HCRectangle(0, Art.ComboItemHeight * CurrentSelected, Width, Art.ComboItemHeight);
        }

        bool MyIsFont;
        public bool IsFont
        {
            get
            {
                return MyIsFont;
            }

            set
            {
                MyIsFont = value;
            }
        }
        public override void OnMouseLeave()
        {
            // Clearing the press here means a button released outside the control commits nothing,
            // because OnMouseUp acts only when MyPress is not -1.
            MyOver = -1;
            MyPress = -1;
            Invalidate();
        }
        public override void OnMouseDown(HCMouseEvent e)
        {
            // The press takes whatever row is hovered, so pressing below the last row (MyOver -1)
            // arms nothing.
            MyPress = MyOver;
            Invalidate();
        }
        public override void OnMouseUp(HCMouseEvent e)
        {
            if (MyPress!=-1) {
                // The index is kept in a local because MyPress is reset before OnSelect runs;
                // OnSelectionChanged handlers run before OnSelect.
                int Press = MyPress;
                CurrentSelected = Press;
                MyPress=-1;
                Invalidate();
                if (OnSelect!=null)
                {
                    OnSelect(MyChoice[Press].Value);
                }
            }
        }
        public override void OnMouseMove(HCMouseEvent e)
        {
            // Integer division maps Y to a row, e.g. height 20 and Y 45 give row 2. Rows at or
            // past the end of the list become -1.
            int NewOver = e.Y / Art.ComboItemHeight;
            if (NewOver >= MyChoice.Length)
            {
                NewOver = -1;
            }
            if (MyOver != NewOver)
            {
                MyOver = NewOver;
                Invalidate();
            }
        }
        /// <summary>
        /// Starting with an empty array lets rendering, sizing and mouse code read Length before
        /// any choices are assigned.
        /// </summary>
        LangText[] MyChoice = new LangText[0];
        public LangText[] Choice
        {
            get
            {
                return MyChoice;
            }
            set
            {
                MyChoice = value;
            }
        }
        /// <summary>
        /// Hover and pressed row indices, -1 for none; both only change how rows are painted.
        /// </summary>
        int MyOver = -1;
        int MyPress = -1;
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            if (Choice!=null && Choice.Length > 0)
            {
                // Codes 65 to 90 are the letters A to Z; the first item whose text starts with the
                // key's string form, compared case-sensitively, becomes selected.
                if ((int)keyData.GetFirstKey() > 64 && (int)keyData.GetFirstKey() < 91)
                {
                    string FirstLetter = keyData.GetFirstKey().ToString();
                    for (int i = 0; i < Choice.Length; i++)
                    {
                        //Items whose text could not be translated are skipped.
                        if (Choice[i].Text != null && Choice[i].Text.StartsWith(FirstLetter))
                        {
                            CurrentSelected = i;
                            // Hover is cleared so a stale mouse highlight does not compete with
                            // the keyboard selection.
                            MyOver = -1;
                            Invalidate();
                            return true;
                        }
                    }
                }
                // Up, Down, Home and End return true only when the selection moved, so at a
                // boundary the key is reported unhandled. With 5 items and index 4, Down tests 4 <
                // 4 and returns false. With nothing selected, Up and Home do nothing while Down
                // selects row 0.
                if (keyData.IsUp)
                {
                    if (CurrentSelected > 0)
                    {
                        CurrentSelected -= 1;
                        MyOver = -1;
                        Invalidate();
                        return true;
                    }
                }
                else if (keyData.IsDown)
                {
                    if (CurrentSelected < (Choice.Length - 1))
                    {
                        CurrentSelected += 1;
                        MyOver = -1;
                        Invalidate();
                        return true;
                    }
                }
                else if (keyData.IsHome)
                {
                    if (CurrentSelected > 0)
                    {
                        CurrentSelected = 0;
                        MyOver = -1;
                        Invalidate();
                        return true;
                    }
                }
                else if (keyData.IsEnd)
                {
                    if (CurrentSelected < (Choice.Length - 1))
                    {
                        CurrentSelected = Choice.Length - 1;
                        MyOver = -1;
                        Invalidate();
                        return true;
                    }
                }
                else if (keyData.IsEscape)
                {
                    // Escape closes the popups, but only when the list has items, because of the
                    // outer check.
                    Controls.HostControl.HidePopups();
                    return true;
                }
            }
            return false;
        }
        public override void OnKeyDown(HCKeyEvent e)
        {
            // Return down only shows the selected row as pressed; the selection itself does not
            // change here.
            if (e.Key.IsReturn && CurrentSelected > -1) {
                MyPress = CurrentSelected;
                MyOver = -1;
                Invalidate();
            }

            base.OnKeyDown(e);
        }
        public override void OnKeyUp(HCKeyEvent e)
        {
            if (e.Key.IsReturn && CurrentSelected > -1) {
                if (OnSelect!=null)
                {
                    // OnSelect fires on key release, matching the mouse, where selection is
                    // reported on button up.
                    OnSelect(Choice[CurrentSelected].Value);
                }
                MyPress = -1;
            }

            base.OnKeyUp(e);
        }
        /// <summary>
        /// Keyed by font name only, so the size first requested for a name is reused by every later
        /// call, across all instances, and a null result is cached too.
        /// </summary>
        static Dictionary<string, HCFont> MyFonts = new Dictionary<string, HCFont>();
        FontStyle GetFontStyle(string Name, ref bool Found)
        {
            // Every name is reported as found with regular style, so GetFont always builds a font
            // on a cache miss.
            Found = true;
            return FontStyle.Regular;
        }

        HCFont GetFont(string Name, float Size)
        {
            if (MyFonts.ContainsKey(Name))
            {
                return MyFonts[Name];
            }
            bool Found = false;
            FontStyle s = GetFontStyle(Name, ref Found);
            HCFont f = null;
            if (Found)
            {
                f = new HCFont(Name, Size, s);
            }
            MyFonts.Add(Name, f);
            return f;
        }
        public override void OnRender(HCEvent e)
        {
            {
                HCRectangle r;
                // Only rows that meet the clip are painted. Background priority is pressed, then
                // selected, then hovered; other rows get text with no button face.
                for (int i = 0; i < MyChoice.Length; i++)
                {
                    r = new HCRectangle(0, i * Art.ComboItemHeight, Width - 1, Art.ComboItemHeight - 1);
                    if (e.Clip.IntersectsWith(r))
                    {
                        if (MyPress == i)
                        {
                            Art.DrawFlatButton(e.Graphics, new HCRectangle(r.Left, r.Top, r.Width, r.Height), PushButtonState.Pressed);
                        }
                        else if (MyCurrentSelected == i)
                        {
                            Art.DrawFlatButton(e.Graphics, new HCRectangle(r.Left, r.Top, r.Width, r.Height), PushButtonState.Focus);
                        }
                        else if (MyOver == i)
                        {
                            Art.DrawFlatButton(e.Graphics, new HCRectangle(r.Left, r.Top, r.Width, r.Height), PushButtonState.Over);
                        }
                        if (IsFont)
                        {
                            // Font size is (row height - 6) * 0.7, e.g. a 26-pixel row gives 14.
                            HCFont f = GetFont(MyChoice[i].ToString(), (r.Height - 6) * 0.7f);
                            if (f != null)
                            {
                                // The text brush is highlighted when the row is hovered or
                                // selected, and drawn as pressed when it is the pressed row.
                                e.Graphics.DrawString(MyChoice[i].ToString(), f, ArtColors.GetTextBrush(MyOver == i || MyCurrentSelected == i, MyPress == i, false), new HCRectangle(r.Left + 3, r.Top + 1, r.Width - 6, r.Height - 2), Art.SFormat);
                            }
                        }

                        else
                        {
                            Art.DrawTextInCenterLeft(e.Graphics,MyChoice[i].ToString(),r.Height - 6, ArtColors.GetTextBrush(MyOver == i || MyCurrentSelected == i, MyPress == i, false), new HCRectangle(r.Left + 3, r.Top + 1, r.Width - 6, r.Height - 2));
                        }
                    }
                }

            }
        }
        public int GetPreferredHeight(int NewWidth)
        {
            // The width is ignored: height is rows times item height, e.g. 5 items at 20 give 100.
            return Art.ComboItemHeight * MyChoice.Length;
        }
        public KeyControlTypes AllowedKeyTypes
        {
            get
            {
                return KeyControlTypes.Move;
            }
        }
        public override void OnMouseWheel(HCMouseEvent e)
        {
            // A negative delta, scrolling toward the user, moves the selection down.
            if (e.Delta < 0)
            {
                RunShortcut("MoveDown");
                return;
            }
            RunShortcut("MoveUp");
        }
        /// <summary>
        /// Unlike ProcessCmdKey, both known ids return true even when the selection is already at
        /// the end; unknown ids return false.
        /// </summary>
        public bool RunShortcut(string NewId)
        {
            switch (NewId)
            {
                case "MoveDown":
                    {
                        if (CurrentSelected < (Choice.Length - 1))
                        {
                            CurrentSelected += 1;
                            MyOver = -1;
                            Invalidate();
                        }
                        return true;
                    }
                case "MoveUp":
                    {
                        if (CurrentSelected > 0)
                        {
                            CurrentSelected -= 1;
                            MyOver = -1;
                            Invalidate();
                        }
                        return true;
                    }
            }
            return false;
        }
    }
}
