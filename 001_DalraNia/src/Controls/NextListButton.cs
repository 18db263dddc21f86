/*
 * Draws a page-navigation button: a next or previous arrow above a page-number caption. Mouse and
 * Return key both set the shared Pressed flag, which, together with the hover flag and focus,
 * chooses the button face and the text brush in OnRender. The Click event fires when the mouse is
 * released inside the bounds, or when Return is released while the button has the focus.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace DalraNia.Controls
{
    public class NextListButton : HCControl
    {
        /// <summary>
        /// Picks the Next symbol when true and the Previous symbol when false. It is set only in
        /// the constructor.
        /// </summary>
        bool MyForwards = true;
        /// <summary>
        /// Page number passed with the "PageNumber" language string to build the caption.
        /// </summary>
        int MyPage = 1;

        public NextListButton(int NewPage, bool NewForwards)
            : base()
        {
            MyForwards = NewForwards;
            MyPage = NewPage;

            // Selectable lets the button take the focus, which the Return key handling and the
            // focus face depend on.
            this.Selectable = true;
            this.Cursor = HCCursor.Hand;
        }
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
        public override void OnMouseDown(HCMouseEvent e)
        {
            Pressed = true;
            this.Invalidate();
        }
        public override void OnMouseUp(HCMouseEvent e)
        {
            Pressed = false;
            this.Invalidate();

            // Click fires only if the release point lies inside the control, so pressing and then
            // dragging out cancels it. Pressed is cleared either way.
            HCRectangle R = new HCRectangle(0, 0, this.Width, this.Height);
            if (R.Contains(e.Location) == true)
            {
                if (MyClick != null) { MyClick(this); }
            }
        }
        bool Pressed { get { return MyPressed; } set { MyPressed = value; } }

        event VObject MyClick;

        bool MyPressed = false;
        bool MyOver = false;

        protected override void OnGotFocus()
        {// Called when this control Gets the Focus. Light it in someway to show it has the focus.
            this.Invalidate();
        }
        protected override void OnLostFocus()
        {// Called when this control Loses the Focus.
            this.Invalidate();
        }
        public event VObject Click
        {// Occurs when I have been Clicked.
            add { MyClick += value; }
            remove { MyClick -= value; }
        }
        public override void OnKeyDown(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = true;
                this.Invalidate();
            }

            base.OnKeyDown(e);
        }
        public override void OnKeyUp(HCKeyEvent e)
        {// A Key has been Raised while this control had the Focus.
            if (e.Key.IsReturn)
            {
                Pressed = false;
                // A Return release raises Click with no bounds test, since a key event has no
                // pointer position.
                if (MyClick != null) { MyClick(this); }
                this.Invalidate();
            }
        }
        public override void OnRender(HCEvent e)
        {
            HCRectangle R = new HCRectangle(0, 0, this.Width, this.Height);
            // The content area is inset 2 pixels on each side, and the shadow offset is also taken
            // off its width and height.
            HCRectangleD Pos = new HCRectangleD(2, 2, this.Width - 4 - Art.ShadowOffset, this.Height - 4 - Art.ShadowOffset);

            // When disabled, or when enabled but idle, no button face is drawn; only the symbol
            // and the caption appear.
            if (this.Enabled == true)
            {
                if (Pressed == true) { Art.DrawButton(e.Graphics, R, PushButtonState.Pressed); }
                else if (Focused == true) { Art.DrawButton(e.Graphics, R, PushButtonState.Focus); }
                else if (MyOver == true) { Art.DrawButton(e.Graphics, R, PushButtonState.Over); }
            }

            // Splits the content area into the top three quarters for the symbol and the bottom
            // quarter for the caption. If Pos were 80 by 40 at (2,2), Pos2 is 80 by 10 at (2,32)
            // and Pos1 starts as 80 by 30.
            HCRectangle Pos2 = new HCRectangle((int)Pos.Left, (int)Pos.Top + (int)(Pos.Height * 0.75), (int)Pos.Width, (int)(Pos.Height * 0.25));
            HCRectangle Pos1 = new HCRectangle((int)Pos.Left, (int)Pos.Top, (int)Pos.Width, (int)(Pos.Height * 0.75));

            // Shrinks Pos1 to its centred middle half. From 80 by 30 at (2,2) this gives 40 by 15
            // at (22,9), with the quarter offsets 20 and 7.5 truncated.
            Pos1 = new HCRectangle(Pos1.Left + (int)(Pos1.Width * 0.25), Pos1.Top + (int)(Pos1.Height * 0.25), ((int)(Pos1.Width * 0.5)), ((int)(Pos1.Height * 0.5)));

            // The text brush uses the hover style when the mouse is over the button or it has the
            // focus, and the disabled style when Enabled is false.
            if (MyForwards == true) { e.Graphics.FillPath(ArtColors.GetTextBrush((MyOver || Focused), Pressed, !Enabled), ArtSymbols.Get(Symbols.Next, Pos1)); }
            else { e.Graphics.FillPath(ArtColors.GetTextBrush((MyOver || Focused), Pressed, !Enabled), ArtSymbols.Get(Symbols.Previous, Pos1)); }

            Art.DrawTextInCenter(e.Graphics, Lang.Get("PageNumber", MyPage), Art.TextHeight, ArtColors.GetTextBrush((MyOver || Focused), Pressed, !Enabled), Pos2);
        }
    }
}
