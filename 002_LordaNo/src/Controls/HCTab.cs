/*
 * A tab strip control. It keeps an ordered list of pages, and each page pairs a title, id,
 * optional icon and close flag with a content control that fills the area below the strip.
 * SelectedIndex is the one place where switching happens: it saves and blurs the focused child of
 * the outgoing page, shows only the chosen page's control, restores that page's last focus,
 * records the page in a history list and raises OnSelectedIndexChanged. OnRender lays out the
 * headers from left to right and writes each page's Bounds and CloseBounds, which the mouse
 * handlers then hit-test. Headers that would reach the all-tabs button get empty bounds and are
 * reached through that button's popup menu. ClosePage falls back to the most recently selected
 * page that is still open.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class HCTab : HCControl
    {
        public event VObject OnSelectedIndexChanged;

        public HCTab ()
        {
            ClipBounds = true;

            // Language and size events are static, so this control stays reachable from them until
            // it unsubscribes; Dispose removes both handlers.
            DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;

            // The all-tabs button is a child of the strip. Its menu is filled on demand by
            // MyAllTabs_OnShowMenu, so nothing is added to it here.
            Controls.Add (MyAllTabs);
            MyAllTabs.Menu = MyFunctionMenu;
            MyAllTabs.OnShowMenu += MyAllTabs_OnShowMenu;
            MyAllTabs.Help = new LangText ("~TabListHelp");
            MyAllTabs.Symbol = Symbols.DownDelta;
        }

        /// <summary>
        /// Moves the page to the end of the history. The list therefore holds each page at most
        /// once, ordered from least to most recently selected, and ClosePage uses its last entry as
        /// the fallback.
        /// </summary>
        private void AddHistory (int Index)
        {
            HCTabPage P = MyPages [Index];
            RemoveFromHistory (P);
            MyHistory.Add (P);
        }

        private void RemoveFromHistory (HCTabPage P)
        {
            // Walks backward so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = MyHistory.Count - 1; i >= 0; i--) {
                if (MyHistory [i] == P) {
                    MyHistory.RemoveAt (i);
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds the popup each time it opens, so it lists the current pages in their
        /// current order. Each item carries its page index as a string, which OnMenuPress parses
        /// back.
        /// </summary>
        private bool MyAllTabs_OnShowMenu (object Value1, object Value2)
        {
            var PopupMenu = (PopupMenu)Value2;
            PopupMenu.Clear ();
            for (int i = 0; i < MyPages.Count; i++) {
                PopupMenu.AddItem (new HCMenuItem (MyPages [i].Text, i.ToString (), ImageManager.Get (MyPages [i].Icon), 
                    new VObjectString (OnMenuPress)));
            }
            return true;
        }

        private void OnMenuPress (object Sender, string NewIndex)
        {
            // An index outside 0..Count-1 is ignored.
            int Index = Tools.ToInt (NewIndex);
            if (Index > -1 && Index < MyPages.Count) {
                HCTabPage Page = MyPages [Index];
                // A nonzero width means OnRender drew this header in the strip, so selecting it is
                // enough. A header with empty bounds was pushed past the all-tabs button, so the
                // page is moved to the front, where the next render lays it out first.
                if (Page.Bounds.Width > 0) {
                    SelectedIndex = Index;
                } else {
                    // Passing through -1 saves the outgoing focus and makes the final assignment
                    // of 0 a real change. If index 0 was already selected, setting 0 directly
                    // would be a no-op even though a different page now sits at index 0.
                    SelectedIndex = -1;
                    MyPages.RemoveAt (Index);
                    MyPages.Insert (0, Page);
                    SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Layout depends on Art.PanelTitleHeight, so it is recomputed when the interface size
        /// changes.
        /// </summary>
        private void Art_OnInterfaceSizeChanged ()
        {
            OnResize ();
        }

        public override void Dispose ()
        {
            DrarevexSettings.OnLanguageChanged -= HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            base.Dispose ();
        }

        private void HippoSettings_OnLanguageChanged ()
        {
            // Refreshes each title's LangText. Header widths are measured from the text on the
            // next render.
            for (int i = 0; i < MyPages.Count; i++) {
                MyPages [i].Text.Refresh ();
            }
        }

        /// <summary>
        /// Returns the index of the first page whose Id equals Name, or -1 if none does.
        /// </summary>
        public int FindIndex (string Name)
        {
            int Result = -1;
            for (int i = 0; i < MyPages.Count; i++) {
                if (MyPages [i].Id == Name) {
                    return i;
                }
            }
            return Result;
        }

        /// <summary>
        /// Compares titles with the LangText == operator. The first match wins, and -1 means none
        /// matched.
        /// </summary>
        public int FindTitle (LangText Name)
        {
            int Result = -1;
            for (int i = 0; i < MyPages.Count; i++) {
                if (MyPages [i].Text == Name) {
                    return i;
                }
            }
            return Result;
        }

        public int FindTitle (LangText Name, string Id)
        {
            int Result = -1;
            for (int i = 0; i < MyPages.Count; i++) {
                if (MyPages [i].Text == Name && MyPages [i].Id == Id) {
                    return i;
                }
            }
            return Result;
        }

        /// <summary>
        /// Selects the first page with this Id. If no page matches, nothing changes.
        /// </summary>
        public void Show (string Name)
        {
            for (int i = 0; i < MyPages.Count; i++) {
                if (MyPages [i].Id == Name) {
                    SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Matches pages by their content control.
        /// </summary>
        public void Show (MultiTabControl TabControl)
        {
            for (int i = 0; i < MyPages.Count; i++) {
                if (MyPages [i].Control == TabControl) {
                    SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Appends the page without selecting it. Its control becomes a child here, but it gets its
        /// bounds only when OnResize runs, for example through Refresh.
        /// </summary>
        public HCTabPage AddPage (LangText NewText, string NewId, string NewIcon, bool NewCanClose, MultiTabControl NewControl)
        {
            var Page = new HCTabPage (NewText, NewId, NewIcon, NewCanClose, NewControl);
            MyPages.Add (Page);
            Controls.Add (Page.Control);
            return Page;
        }

        public override void Refresh ()
        {
            OnResize ();
        }

        /// <summary>
        /// Moves keyboard focus into the selected page's content. With no valid selection it does
        /// nothing.
        /// </summary>
        public void SelectPage ()
        {
            if (SelectedIndex > -1 && SelectedIndex < MyPages.Count) {
                MyPages [SelectedIndex].Control.SelectAnyControl ();
            }
        }

        /// <summary>
        /// The value must be -1 or a valid page index, because any other number is used directly as
        /// a list index. Assigning the current value does nothing and raises no event.
        /// </summary>
        public int SelectedIndex {
            get {
                return MySelectedIndex;
            }
            set {
                if (MySelectedIndex != value) {
                    // Rendering is switched off around the visibility and focus changes and
                    // switched back on before the history update and the event.
                    Rendering = false;
                    if (MyCurrentPage != null) {
                        // The focused control is remembered only if it lies inside the outgoing
                        // page's content. Otherwise LastFocus is cleared, so reselecting the page
                        // never pulls focus back to a control outside it.
                        if (IsChild (Tools.ActiveControl)) {
                            MyCurrentPage.LastFocus = Tools.ActiveControl;
                            Tools.ActiveControl.Blur ();
                        } else {
                            MyCurrentPage.LastFocus = null;
                        }
                        MyCurrentPage = null;
                    }
                    MySelectedIndex = value;
                    // With -1, page visibility is left as it was and nothing is added to history.
                    // Only the outgoing focus is saved.
                    if (MySelectedIndex > -1) {
                        for (int i = 0; i < MyPages.Count; i++) {
                            MyPages [i].Control.Visible = i == MySelectedIndex;
                        }
                        MyCurrentPage = MyPages [MySelectedIndex];
                        if (MyCurrentPage.LastFocus != null) {
                            MyCurrentPage.LastFocus.Focus ();
                        }
                        // Only the header strip is invalidated here. The content area changes
                        // through the page controls' own Visible flags.
                        Invalidate (new HCRectangle (0, 0, Width, Art.PanelTitleHeight + 2));
                    }
                    Rendering = true;
                    if (MySelectedIndex > -1) {
                        AddHistory (MySelectedIndex);
                    }
                    // Raised last, so handlers see the new index, CurrentControl and history.
                    if (OnSelectedIndexChanged != null) {
                        OnSelectedIndexChanged (this);
                    }
                }
            }
        }

        public HCTabPage this [int Index] {
            get {
                return MyPages [Index];
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or the stored index is past the end of the list.
        /// </summary>
        public MultiTabControl CurrentControl {
            get {
                if (MySelectedIndex == -1 || MySelectedIndex >= MyPages.Count) {
                    return null;
                } else {
                    return MyPages [MySelectedIndex].Control;
                }
            }
        }

        /// <summary>
        /// Requires a selection: with MySelectedIndex at -1, the list indexer throws.
        /// </summary>
        public string SelectedId {
            get {
                return MyPages [MySelectedIndex].Id;
            }
        }

        public int Count {
            get {
                return MyPages.Count;
            }
        }

        /// <summary>
        /// Closing the selected page saves its focus and clears MyCurrentPage first. The page is
        /// then removed from history, from the child controls and from the list, in that order.
        /// </summary>
        public void ClosePage (int Index)
        {
            bool Current = false;
            if (MyCurrentPage != null && MyCurrentPage == MyPages [Index]) {
                Current = true;
                if (IsChild (Tools.ActiveControl)) {
                    MyPages [Index].LastFocus = Tools.ActiveControl;
                    Tools.ActiveControl.Blur ();
                } else {
                    MyPages [Index].LastFocus = null;
                }
                MyCurrentPage = null;
            }
            RemoveFromHistory (MyPages [Index]);
            Controls.Remove (MyPages [Index].Control);
            MyPages.RemoveAt (Index);
            // After the closed page leaves the history, the last history entry is the most
            // recently selected page that remains open.
            if (Current && MyHistory.Count > 0) {
                var Page = MyHistory [MyHistory.Count - 1];
                for (int i = 0; i < MyPages.Count; i++) {
                    if (MyPages [i] == Page) {
                        // Resetting the index first makes the setter run even when the fallback's
                        // new index equals the old one. For example, with A,B,C selected at 1 and
                        // history A,C,B, closing B leaves C at index 1.
                        MySelectedIndex = -1;
                        SelectedIndex = i;
                        return;
                    }
                }
            }
            // Indices above the removed one shift down, so the selection follows its page. For
            // example, with A,B,C,D and C selected at 2, closing B gives 1, which is still C. The
            // setter runs for that same page and raises OnSelectedIndexChanged again.
            if (SelectedIndex >= Index) {
                SelectedIndex--;
                // This covers closing the selected first page with no history to fall back on: the
                // index drops to -1, then jumps to 0 if any pages remain.
                if (SelectedIndex == -1 && MyPages.Count > 0) {
                    SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Starts from the control's parent, so the page's content control itself does not count as
        /// its own child. A null control returns false. Callers check that MyCurrentPage is not
        /// null first.
        /// </summary>
        private bool IsChild (HCControl Control)
        {
            while (Control != null) {
                Control = Control.Parent;
                if (Control == MyCurrentPage.Control) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Holds the selected page as an object rather than an index, so the focus bookkeeping
        /// stays tied to the right page while MyPages is reordered or shrinks.
        /// </summary>
        private HCTabPage MyCurrentPage;
        private int MySelectedIndex = -1;
        private List<HCTabPage> MyPages = new List<HCTabPage> ();
        private PanelButton MyAllTabs = new PanelButton ();
        private PopupMenu MyFunctionMenu = new PopupMenu ();
        private List<HCTabPage> MyHistory = new List<HCTabPage> ();

        /// <summary>
        /// LastOver is the page whose close button is hovered or pressed. On release, the pressed
        /// look is cleared and the page is closed only if the pointer is still inside that close
        /// button, so dragging off cancels the close.
        /// </summary>
        public override void OnMouseUp (HCMouseEvent e)
        {
            if ((LastOver > -1 & LastOver < MyPages.Count)) {
                Rendering = false;
                MyPages [LastOver].PressClose = false;
                // The range is checked again before CloseBounds is used.
                if ((LastOver > -1 & LastOver < MyPages.Count)
                && MyPages [LastOver].CloseBounds.Contains (e.X, e.Y)) {
                    ClosePage (LastOver);
                }
                LastOver = -1;
                Invalidate (new HCRectangle (0, 0, Width, Art.PanelTitleHeight + 2));
                Rendering = true;
            } else {
                base.OnMouseUp (e);
            }
        }

        public override void OnMouseDown (HCMouseEvent e)
        {
            // Pressing on a close button only marks it pressed, and closing waits for mouse up.
            // Any other press selects the first tab whose header contains the point.
            if ((LastOver > -1 & LastOver < MyPages.Count)) {
                MyPages [LastOver].PressClose = true;
                Invalidate (new HCRectangle (0, 0, Width, Art.PanelTitleHeight + 2));
            } else {
                for (int i = 0; i < MyPages.Count; i++) {
                    if (MyPages [i].Bounds.Contains (e.X, e.Y)) {
                        SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Index of the header under the pointer, used for hover drawing. The strip is repainted
        /// only when the index changes.
        /// </summary>
        private int MyOver = -1;
        private int Over {
            get {
                return MyOver;
            }
            set {
                if (MyOver != value) {
                    MyOver = value;
                    Invalidate (new HCRectangle (0, 0, Width, Art.PanelTitleHeight + 2));
                }
            }
        }

        public override void OnMouseLeave ()
        {
            Over = -1;
            // Hover on a close button is dropped unless it is being held down. A held button keeps
            // LastOver so that OnMouseUp can still reset it.
            if ((LastOver > -1 && LastOver < MyPages.Count) && !MyPages [LastOver].PressClose) {
                MyPages [LastOver].OverClose = false;
                LastOver = -1;
                Invalidate (new HCRectangle (0, 0, Width, Art.PanelTitleHeight + 2));
            }
            base.OnMouseLeave ();
        }

        /// <summary>
        /// Page index whose close button is hovered or pressed, or -1 when there is none.
        /// </summary>
        private int LastOver = -1;

        public override void OnMouseMove (HCMouseEvent e)
        {
            for (int i = 0; i < MyPages.Count; i++) {
                // The close box lies inside the header, so it is tested first. While some close
                // button is held, hovering another one does not move LastOver to it.
                if (MyPages [i].CanClose && MyPages [i].CloseBounds.Contains (e.X, e.Y)) {
                    Cursor = HCCursor.Hand;
                    if (LastOver == -1
                    || (LastOver > -1 && LastOver < MyPages.Count) && !MyPages [LastOver].PressClose) {
                        MyPages [i].OverClose = true;
                        if (LastOver != i) {
                            LastOver = i;
                            Invalidate (new HCRectangle (0, 0, Width, Art.PanelTitleHeight + 2));
                        }
                    }
                    return;
                } else if (MyPages [i].Bounds.Contains (e.X, e.Y)) {
                    // The hand cursor marks headers that a click would change. The selected header
                    // and empty space show the arrow.
                    if (i != SelectedIndex) {
                        Cursor = HCCursor.Hand;
                    } else {
                        Cursor = HCCursor.Arrow;
                    }
                    Over = i;
                    // Moving from a close box onto a header body ends the close hover, unless that
                    // button is pressed.
                    if ((LastOver > -1 && LastOver < MyPages.Count) && !MyPages [LastOver].PressClose) {
                        MyPages [LastOver].OverClose = false;
                        LastOver = -1;
                        Invalidate (new HCRectangle (0, 0, Width, Art.PanelTitleHeight + 2));
                    }
                    return;
                }
            }
            Over = -1;
            Cursor = HCCursor.Arrow;
        }

        /// <summary>
        /// Content controls fill everything below the strip, and the all-tabs button is a square in
        /// the top right corner. For example, with Width 400, Height 300 and PanelTitleHeight 20,
        /// the button is at (378,2) at 20x20 and each page control is at (0,27) at 400x273.
        /// </summary>
        protected override void OnResize ()
        {
            for (int i = 0; i < MyPages.Count; i++) {
                MyPages [i].Control.Bounds = new HCRectangle (0, Art.PanelTitleHeight + 7,
                        Width, Height - Art.PanelTitleHeight - 7);
            }
            MyAllTabs.Bounds = new HCRectangle (Width - 2 - Art.PanelTitleHeight, 2, Art.PanelTitleHeight,
                                   Art.PanelTitleHeight);
        }

        public override void OnRender (HCEvent e)
        {
            e.Graphics.FillFlatRectangle (ArtColors.ControlLightBrush, 0, 0, Width, Art.PanelTitleHeight + 4);
                HCTabPage P;
            HCSizeD Size;
            int w = 0;
            int CurX = 4;
            for (int i = 0; i < MyPages.Count; i++) {
                P = MyPages [i];
                Size = e.Graphics.MeasureString (MyPages [i].Text, Art.GetFontBold (Art.TextHeight), 2000, Art.SFormat);
                // The header width is the bold text width plus 20, plus PanelTitleHeight each for
                // an icon and a close button, clamped to 70..200. For example, text 50 wide with
                // an icon and a close button at height 20 gives 110.
                w = (int)Size.Width;
                w += 20;
                if (MyPages [i].Icon != null) {
                    w += Art.PanelTitleHeight;
                }
                if (MyPages [i].CanClose) {
                    w += Art.PanelTitleHeight;
                }
                if (w < 70) {
                    w = 70;
                }
                if (w > 200) {
                    w = 200;
                }
                var R = new HCRectangle (CurX, 4, w, Art.PanelTitleHeight);

                // A header whose right edge passes the all-tabs button gets empty bounds, so it is
                // neither drawn nor hit-tested. Widths are at least 70 and the gap is 5, so right
                // edges only grow, and every later header is hidden as well.
                if (R.Right > MyAllTabs.Left - 2) {
                    P.Bounds = new HCRectangle ();
                    P.CloseBounds = new HCRectangle ();
                } else {
                    int x = 0, y = 0;
                    // The selected header is one pixel taller and starts one pixel higher than the
                    // others. Its fill shade depends on whether the form has an owner.
                    if (i == MySelectedIndex) {
                        if (FindForm ().Owner == null) {
                            e.Graphics.FillFlatRectangle (ArtColors.CurrentGUI.GetBrush (220), new HCRectangle (R.Left, R.Top - 1, R.Width, R.Height + 1));
                        } else {
                            e.Graphics.FillFlatRectangle (ArtColors.CurrentGUI.GetBrush (200), new HCRectangle (R.Left, R.Top - 1, R.Width, R.Height + 1));
                        }
                        if (MyPages [i].Icon != null) {
                            Art.DrawImageInCentre (e.Graphics, ImageManager.Get (MyPages [i].Icon), new HCRectangle (R.Left + 2,
                                 R.Top, R.Height - 1, R.Height - 1));
                            // x and y reserve the icon and close-button widths, so the text
                            // rectangle R.Width-20-x-y keeps clear of both.
                            x = R.Height;
                        }
                        if (MyPages [i].CanClose) {
                            // The close box is 0.7 of the header height and sits 0.85 of the
                            // height in from the right edge. At height 20 that gives a 14x15 box
                            // at R.Right-19, with an 8x8 glyph at R.Right-16.
                            MyPages [i].CloseBounds = new HCRectangle (R.Right - 2 - (int)Math.Round (R.Height * 0.85),
                                 R.Top + (int)Math.Round (R.Height * 0.15) - 1, (int)Math.Round (R.Height * 0.7), (int)Math.Round (R.Height * 0.7) + 1);
                            if (MyPages [i].PressClose) {
                                Art.DrawButton (e.Graphics, MyPages [i].CloseBounds, PushButtonState.Pressed);
                                e.Graphics.FillPath (ArtColors.PressTextBrush, ArtSymbols.Get (Symbols.Close,
                                          new HCRectangle (R.Right - 2 - (int)Math.Round (R.Height * 0.7), R.Top + (int)Math.Round (R.Height * 0.3) - 1, (int)Math.Round (R.Height * 0.4), (int)Math.Round (R.Height * 0.4))));
                            } else if (MyPages [i].OverClose) {
                                Art.DrawButton (e.Graphics, MyPages [i].CloseBounds, PushButtonState.Over);
                                e.Graphics.FillPath (ArtColors.OverTextBrush, ArtSymbols.Get (Symbols.Close,
                                          new HCRectangle (R.Right - 2 - (int)Math.Round (R.Height * 0.7), R.Top + (int)Math.Round (R.Height * 0.3) - 1, (int)Math.Round (R.Height * 0.4), (int)Math.Round (R.Height * 0.4))));
                            } else {
                                e.Graphics.FillPath (ArtColors.CurrentGUI.GetBrush (100), ArtSymbols.Get (Symbols.Close,
                                               new HCRectangle (R.Right - 2 - (int)Math.Round (R.Height * 0.7), R.Top + (int)Math.Round (R.Height * 0.3) - 1, (int)Math.Round (R.Height * 0.4), (int)Math.Round (R.Height * 0.4))));
                            }
                            y = R.Height;
                        }
                        Art.DrawBoldTextInCenter (e.Graphics, P.Text, Art.TextHeight, ArtColors.TextBrush,
                           new HCRectangle (R.Left + 10 + x, R.Top, R.Width - 20 - x - y, R.Height - 1));
                        e.Graphics.FillFlatRectangle (ArtColors.ShadowBrush, R.Right, R.Top + 2, 2, R.Height - 2);
                    } else {
                        if (Over == i) {
                            e.Graphics.FillFlatRectangle (ArtColors.CurrentGUI.OverBrush, new HCRectangle (R.Left, R.Top + 1, R.Width, R.Height - 1));
                        } else if (FindForm ().Owner == null) {
                            e.Graphics.FillFlatRectangle (ArtColors.CurrentGUI.GetBrush (235), new HCRectangle (R.Left, R.Top + 1, R.Width, R.Height - 1));
                        } else {
                            e.Graphics.FillFlatRectangle (ArtColors.CurrentGUI.GetBrush (215), new HCRectangle (R.Left, R.Top + 1, R.Width, R.Height - 1));
                        }
                        if (MyPages [i].Icon != null) {
                            // The clip keeps the icon inside the lowered header, and the saved
                            // state is restored before the text is drawn.
                            e.Graphics.SaveState ();
                            e.Graphics.ClipRectangle (new HCRectangle (R.Left + 2, R.Top + 2,
                                           R.Height - 1, R.Height - 3), GraphicsClipTypes.Replace);
                            if (Over == i) {
                                Art.DrawImageInCentre (e.Graphics, ImageManager.Get (MyPages [i].Icon), new HCRectangle (R.Left + 2,
                                           R.Top + 2, R.Height - 1, R.Height - 1));
                            } else {
                                Art.DrawImageCentredDisabled (e.Graphics, ImageManager.Get (MyPages [i].Icon), new HCRectangle (R.Left + 2,
                                           R.Top + 2, R.Height - 1, R.Height - 1), 0.7f);
                            }
                            e.Graphics.RestoreState ();
                            x = R.Height;
                        }
                        if (MyPages [i].CanClose) {
                            // Same layout as for the selected header, two pixels lower to match
                            // the lowered fill.
                            MyPages [i].CloseBounds = new HCRectangle (R.Right - 2 - (int)Math.Round (R.Height * 0.85),
                                R.Top + (int)Math.Round (R.Height * 0.15) + 1, (int)Math.Round (R.Height * 0.7), (int)Math.Round (R.Height * 0.7) + 1);
                            if (MyPages [i].PressClose) {
                                Art.DrawButton (e.Graphics, MyPages [i].CloseBounds, PushButtonState.Pressed);
                                e.Graphics.FillPath (ArtColors.PressTextBrush, ArtSymbols.Get (Symbols.Close,
                                               new HCRectangle (R.Right - 2 - (int)Math.Round (R.Height * 0.7), R.Top + (int)Math.Round (R.Height * 0.3) + 1, (int)Math.Round (R.Height * 0.4), (int)Math.Round (R.Height * 0.4))));
                            } else if (MyPages [i].OverClose) {
                                Art.DrawButton (e.Graphics, MyPages [i].CloseBounds, PushButtonState.Over);
                                e.Graphics.FillPath (ArtColors.OverTextBrush, ArtSymbols.Get (Symbols.Close,
                                               new HCRectangle (R.Right - 2 - (int)Math.Round (R.Height * 0.7), R.Top + (int)Math.Round (R.Height * 0.3) + 1, (int)Math.Round (R.Height * 0.4), (int)Math.Round (R.Height * 0.4))));
                            } else if (Over == i) {
                                e.Graphics.FillPath (ArtColors.OverTextBrush, ArtSymbols.Get (Symbols.Close,
                                               new HCRectangle (R.Right - 2 - (int)Math.Round (R.Height * 0.7), R.Top + (int)Math.Round (R.Height * 0.3) + 1, (int)Math.Round (R.Height * 0.4), (int)Math.Round (R.Height * 0.4))));
                            } else {
                                e.Graphics.FillPath (ArtColors.CurrentGUI.GetBrush (160), ArtSymbols.Get (Symbols.Close,
                                               new HCRectangle (R.Right - 2 - (int)Math.Round (R.Height * 0.7), R.Top + (int)Math.Round (R.Height * 0.3) + 1, (int)Math.Round (R.Height * 0.4), (int)Math.Round (R.Height * 0.4))));
                            }
                            y = R.Height;
                        }
                        if (Over == i) {
                            Art.DrawBoldTextInCenter (e.Graphics, P.Text, Art.TextHeight, ArtColors.OverTextBrush,
                                new HCRectangle (R.Left + 10 + x, R.Top + 2, R.Width - 20 - x - y, R.Height - 2));
                        } else {
                            Art.DrawBoldTextInCenter (e.Graphics, P.Text, Art.TextHeight, ArtColors.CurrentGUI.GetBrush (120),
                                new HCRectangle (R.Left + 10 + x, R.Top + 2, R.Width - 20 - x - y, R.Height - 2));
                        }         
                        e.Graphics.FillFlatRectangle (ArtColors.LightShadowBrush, R.Right, R.Top + 2, 1, R.Height - 2);
                    }
                    // Bounds are written only for drawn headers. The mouse handlers hit-test
                    // against whatever the last render stored.
                    P.Bounds = R;
                }
                CurX += w + 5;
            }
            base.OnRender (e);
        }
    }

    /// <summary>
    /// Plain data for one tab. OnRender writes Bounds and CloseBounds, the mouse handlers set
    /// OverClose and PressClose, and the selection and close code save LastFocus.
    /// </summary>
    public class HCTabPage
    {
        public string Id;
        public string Icon;
        public LangText Text;
        public MultiTabControl Control;
        public HCControl LastFocus;
        public HCRectangle Bounds;
        public HCRectangle CloseBounds;
        public bool CanClose;
        public bool OverClose;
        public bool PressClose;

        public HCTabPage (LangText NewText, string NewId, string NewIcon, bool NewCanClose, MultiTabControl NewControl)
        {
            CanClose = NewCanClose;
            Icon = NewIcon;
            Text = NewText;
            Id = NewId;
            Control = NewControl;
        }
    }
}
