/*
 * A focusable button drawn as a translucent box with a white border and bold centered text. Click
 * is raised on a mouse release inside the control or on a Return key release. The fill shows the
 * first state that applies, in the order pressed, focused, hovered, normal. A disabled button
 * draws a shadow fill with no border and dark red text. A language change refreshes the text and
 * repaints.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class DrarevexButton : HCControl
    {
        private static HCBrush NormalBrush = new HCBrush (new HCColor (40, 255, 255, 255));
        private static HCBrush OverBrush = new HCBrush (new HCColor (80, 255, 255, 255));
        private static HCPen MyBorder = new HCPen (HCColors.White, 2);
        
        public event VObject Click;
        
        public DrarevexButton ()
        {
            Selectable = true;
            Cursor = HCCursor.Hand;
            IsSolid = false;
            DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
        }

        private bool MyOver;
        public override void OnMouseEnter ()
        {
            MyOver = true;
            Invalidate ();
        }

        public override void OnMouseLeave ()
        {
            MyOver = false;
            Invalidate ();
        }

        private void HippoSettings_OnLanguageChanged ()
        {
            MyText.Refresh ();
            Invalidate ();
        }

        private LangText MyText;
        public LangText Text {
            get {
                return MyText;
            }
            set {
                MyText = value;
            }
        }

        protected override void OnGotFocus ()
        {
            Invalidate ();
        }

        protected override void OnLostFocus ()
        {
            Invalidate ();
        }

        public override void OnKeyDown (HCKeyEvent e)
        {
            if (e.Key.IsReturn) {
                Pressed = true;
                Invalidate ();
            } else {
                base.OnKeyDown (e);
            }
        }

        public override void OnKeyUp (HCKeyEvent e)
        {
            // Click fires on the release of Return, not on the press.
            if (e.Key.IsReturn) {
                Pressed = false;
                if (Click != null) {
                    Click (this);
                }
                Invalidate ();
            }
        }

        public override void OnMouseDown (HCMouseEvent e)
        {
            Pressed = true;
            Focus ();
            Invalidate ();
        }

        public override void OnMouseUp (HCMouseEvent e)
        {
            Pressed = false;
            Invalidate ();
            var R = new HCRectangle (0, 0, Width, Height);
            // Only a release inside the control's own rectangle raises Click, so pressing and
            // dragging off cancels it.
            if (R.Contains (e.Location)) {
                if (Click != null) {
                    Click (this);
                }
            }
        }

        private bool MyPressed = false;
        private bool Pressed {
            get {
                return MyPressed;
            }
            set {
                MyPressed = value;
            }
        }

        public override void OnRender (HCEvent e)
        {
            var Rect = new HCRectangle (0, 0, Width, Height);
            int Padding = 2;
            // The text area is inset 2 on the left and top and 4 on the right and bottom. For
            // example, 100x30 gives (2,2,94,24).
            var TextRect = new HCRectangle (Padding, Padding, Rect.Width - Padding - Padding - 2,
                               Rect.Height - Padding - Padding - 2);
            var TextBrush = HCBrush.White;
            if (!Enabled) {
                e.Graphics.FillFlatRectangle (ArtColors.ShadowBrush, Rect);
                TextBrush = IconColors.VeryDarkRedBrush;
            } else {
                if (Pressed) {
                    e.Graphics.FillFlatRectangle (IconColors.DarkBlueBrush, Rect);
                } else if (Focused) {
                    e.Graphics.FillFlatRectangle (IconColors.BlueBrush, Rect);
                } else if (MyOver) {
                    e.Graphics.FillFlatRectangle (OverBrush, Rect);
                } else {
                    e.Graphics.FillFlatRectangle (NormalBrush, Rect);
                }
                e.Graphics.DrawRectangle (MyBorder, Rect);
            }
            if (!string.IsNullOrEmpty (Text)) {
                Art.DrawBoldTextInCenter (e.Graphics, Text, Art.TextHeight, TextBrush, TextRect);
            }
        }
    }
}
