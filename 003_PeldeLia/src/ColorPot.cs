/*
 * Implements a clickable color swatch that can be dragged out as a color value and accepts colors
 * dropped onto it. Mouse down records a grab point, and moving away from it starts a drag carrying
 * the current Color. A drop that delivers an HCColor replaces Color and the tooltip text. Mouse up
 * and a released Return key raise Click. Every state change calls Invalidate so that OnRender
 * repaints the pressed, focused, hover and drop-target looks.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace PeldeLia
{
    public class ColorPot : HCControl
    {
        public ColorPot()
        {
            Selectable = true;
            Cursor = HCCursor.Hand;
            IsSolid = true;
        }

        public event VObject Click;


        bool MyShowDrop;
        /// <summary>
        /// The setter repaints only when the value actually changes.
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
                    Invalidate();
                }
            }
        }

        HCColor MyColor = HCColors.Black;
        public HCColor Color
        {
            get
            {
                return MyColor;
            }
            set
            {
                // The old brush is disposed before a new one is built, so OnRender always fills
                // with a brush that matches MyColor.
                MyColor = value;
                MyBrush.Dispose();
                MyBrush = new HCBrush(value);
                Invalidate();
            }
        }

        public override void OnDragDrop(HCDragEvent drgevent)
        {
            ShowDrop = false;
            String[] FormatArray = drgevent.GetFormats();

            // Only the first offered format is inspected, and the drop is ignored unless that data
            // is an HCColor.
            object Dragging = drgevent.GetData(FormatArray[0]);
            if (Dragging is HCColor)
            {
                Color = (HCColor)Dragging;
                // The tooltip is rebuilt from the color's text form, so the help shown always
                // describes the dropped color.
                Help = new PeldeLia.Languages.LangText(Tools.FromColor(Color));
            }
            
            base.OnDragDrop(drgevent);
        }


        public override void OnDragLeave()
        {
            ShowDrop = false;
        }


        public override void OnDragEnter(HCDragEvent drgevent)
        {
            // The Move effect and drop highlight are set only when the control allows drops and
            // the first format is a color; otherwise the effect is left unchanged.
            if (AllowDrop)
            {
                String[] FormatArray = drgevent.GetFormats();
                object Dragging = drgevent.GetData(FormatArray[0]);

                if (Dragging is HCColor)
                {
                    drgevent.Effect = DragDropEffects.Move;
                    ShowDrop = true;
                }
            }
        }


        /// <summary>
        /// Holds the mouse-down position so that OnMouseMove can measure how far the pointer has
        /// travelled.
        /// </summary>
        private HCPoint GrabPoint = new HCPoint();

        public override void OnMouseMove(HCMouseEvent e)
        {
            if (Pressed)
            {
                // A drag starts only when the pointer is more than 2 pixels away on both axes. For
                // example, moving from (10,10) to (14,11) passes the X test but fails the Y test,
                // so no drag starts.
                if (e.X < GrabPoint.X - 2 ||
                    e.X > GrabPoint.X + 2)
                {
                    if (e.Y < GrabPoint.Y - 2 ||
                        e.Y > GrabPoint.Y + 2)
                    {
                        // Pressed is cleared before DoDragDrop so that the swatch is not drawn as
                        // pressed during the drag.
                        Pressed = false;
                        Invalidate();
                        DoDragDrop(Color, DragDropEffects.Copy | DragDropEffects.Move);
                    }
                }
            }
        }


        protected override void OnGotFocus()
        {
            Invalidate();
        }


        protected override void OnLostFocus()
        {
            Invalidate();
        }


        private Boolean MyOver;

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


        private LangText MyHelp;
        public LangText Help
        {
            get
            {
                return MyHelp;
            }
            set
            {
                // A new tooltip is made only for non-empty text, so setting empty help leaves the
                // previous Tip in place.
                if (value != MyHelp)
                {
                    MyHelp = value;
                    if (!MyHelp.IsEmpty)
                    {
                        Tip = new HCTooltip(value);
                    }
                }
            }
        }


        public override void OnKeyDown(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = true;
                Invalidate();
            }

            base.OnKeyDown(e);
        }


        public override void OnKeyUp(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = false;
                if (Click != null)
                {
                    Click(this);
                }
                Invalidate();
            }

            base.OnKeyUp(e);
        }


        /// <summary>
        /// Takes focus and stores the grab point that the drag threshold in OnMouseMove measures
        /// from.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            Focus();
            Pressed = true;
            GrabPoint = new HCPoint(e.X, e.Y);
            Invalidate();
        }


        public override void OnMouseUp(HCMouseEvent e)
        {
            Pressed = false;
            Invalidate();
            if (Click != null)
            {
                Click(this);
            }
        }
        

        private Boolean MyPressed;

        private Boolean Pressed
        {
            get
            {
                return MyPressed;
            }
            set
            {
                MyPressed = value;
            }
        }

        private HCBrush MyBrush = new HCBrush(new HCColor(0, 0, 0));

        public override void OnRender(HCEvent e)
        {
             HCRectangle FullRect = new HCRectangle(0, 0, Width, Height);
            e.Graphics.Rough();
            // The background precedence is pressed, then focused, then hover; only one of these
            // fills is painted.
            if (Pressed)
            {
                e.Graphics.FillRectangle(ArtColors.HighlightBrush, FullRect);
            }
            else if (Focused)
            {
                e.Graphics.FillRectangle(ArtColors.FocusBrush, FullRect);
            }
            else if (MyOver)
            {
                e.Graphics.FillRectangle(ArtColors.OverBrush, FullRect);
            }

            Int32 Padding = 2;
            HCRectangle ColorRect = new HCRectangle(Padding, Padding, FullRect.Width - Padding - Padding, FullRect.Height - Padding - Padding);
            // A partly transparent color is drawn over a hatch so that its transparency is
            // visible; an opaque fill covers the hatch entirely.
            if (Color.A < 255)
            {
                HCBrush Hat = new HCBrush(HatchStyle.LightDownwardDiagonal, HCColors.White, HCColors.Black);
                e.Graphics.FillRectangle(Hat, ColorRect);
                Hat.Dispose();
            }
            e.Graphics.FillRectangle(MyBrush, ColorRect);

            // A pure white swatch gets an outline so that it stays visible against a light
            // background, whatever its alpha is.
            if (MyColor.R == 255 && MyColor.G == 255 && MyColor.B == 255)
            {
                e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetPen(128), ColorRect);
            }
            e.Graphics.Smooth();

            // The drop outline is inset by one pixel and drawn after the swatch, so it stays on
            // top.
            if (ShowDrop)
            {
                e.Graphics.DrawRectangle(Art.DropPen, new HCRectangle(1, 1, Width - 2, Height - 2));
            }
        }
    }
}
