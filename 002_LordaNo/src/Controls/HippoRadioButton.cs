/*
 * Draws a round, focusable radio button and turns it on from a mouse press or the Return key. User
 * input only ever sets Checked to true: pressing a button that is already checked changes nothing
 * and raises no Click, so a button is cleared only by writing false to Checked. The mouse and
 * focus overrides update hover state and call Invalidate, so OnRender repaints with the new state.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    /// <summary>
    /// A radio button in radio button group.
    /// </summary>
    public class DrarevexRadioButton : HCControl
    {
        /// <summary>
        /// Shared semi-transparent white fills for the idle and hover states; alpha 80 makes the
        /// hover fill twice as opaque as the idle one.
        /// </summary>
        private static HCBrush NormalBrush = new HCBrush(new HCColor(40, 255, 255, 255));
        private static HCBrush OverBrush = new HCBrush(new HCColor(80, 255, 255, 255));
        private static HCPen MyBorder = new HCPen(HCColors.White, 2);
        /// <summary>
        /// Backing field of Checked.
        /// </summary>
        private bool MyPressed;
        private VObject MyClick;
        private bool MyOver = false;

        /// <summary>
        /// A radio button in radio button group.
        /// </summary>
        public DrarevexRadioButton()
        {
            Selectable = true;
            Cursor = HCCursor.Hand;
        }

        public event VObject Click
        {
            add { this.MyClick = (VObject)Delegate.Combine(this.MyClick, value); }
            remove { this.MyClick = (VObject)Delegate.Remove(this.MyClick, value); }
        }

        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate(); 
        }
        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();

        }
        protected override void OnGotFocus()
        {
            Invalidate();
        }
        protected override void OnLostFocus()
        {
            Invalidate();
        }

        /// <summary>
        /// Return checks the button and raises Click only on the change from unchecked to checked;
        /// every other key goes to the base handler.
        /// </summary>
        public override void OnKeyDown(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                if (!Checked)
                {
                    Checked = !Checked;
                    if (MyClick != null) { MyClick(this); }
                }
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
        /// <summary>
        /// A press on an unchecked button checks it and raises Click, and it takes focus either
        /// way.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            if (!Checked)
            {
                Checked = !Checked;
                if (MyClick != null) { MyClick(this); }
            }
            Focus();
        }

        /// <summary>
        /// Repaints only when the value really changes, so writing the same value twice costs
        /// nothing.
        /// </summary>
        public bool Checked
        {
            get { return MyPressed; }
            set
            {
                if (MyPressed != value)
                {
                    MyPressed = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Paints a Height by Height circle at the left edge. Focus wins over hover when choosing
        /// the fill, and a disabled button gets only the shadow fill, with no border and no check
        /// dot.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            HCRectangle Box = new HCRectangle(0, 0, Height, Height);
            if (!Enabled)
            {
                e.Graphics.FillEllipse(ArtColors.ShadowBrush, Box);
            }
            else
            {
                if (Focused)
                {
                    e.Graphics.FillEllipse(IconColors.BlueBrush, Box);
                }
                else if (MyOver)
                {
                    e.Graphics.FillEllipse(OverBrush, Box);   
                }
                else { e.Graphics.FillEllipse(NormalBrush, Box); }
                e.Graphics.DrawEllipse(MyBorder, Box);
                if (Checked)
                {
                    // The check dot is inset 4 pixels on each side: with Height 20 it is a 12 by
                    // 12 circle at (4, 4).
                    e.Graphics.FillEllipse(HCBrush.White, Box.Left + 4, Box.Top + 4, Box.Width - 8, Box.Height - 8);
                }
            }
        }
    }
}
