/*
 * Hosts one child control inside fixed margins and paints a shadow in the margin band around a
 * filled content box. The right and bottom margins are wider than the left and top. OnResize keeps
 * the child inset by margin plus padding. A click on the margin band hides the popups through the
 * host control; any other click focuses the child.
 */
using System;

namespace PeldeLia
{
    public class HCPopup : HCControl
    {
        private HCControl MyControl;
        public const int MarginLeft=3;
        public const int MarginTop=3;
        public const int MarginRight = 12;
        public const int MarginBottom = 12;
        public const int Padding = 2;


        public HCPopup()
            : base()
        {

        }

        public override bool InPopup
        {
            get
            {
                return true;
            }
        }


        public override void Focus()
        {
            if (MyControl != null)
                MyControl.Focus();
        }

        public virtual int PreferredWidth
        {
            get
            {
                return 200 + Utilities.Art.InterfaceSize * 4;
            }
        }

        public virtual int PreferredHeight
        {
            get
            {
                return 220;
            }
        }

        public HCControl Control
        {
            get
            {
                return MyControl;
            }
            set
            {
                if (MyControl != null)
                    Controls.Remove(MyControl);
                MyControl = value;
                if (MyControl != null)
                    Controls.Add(MyControl);
            }
        }

        public override void OnMouseDown(HCMouseEvent e)
        {
            // Clicks on or beyond an edge of the content box count as outside; for example, with
            // Width 200, an X of 188 or more hides the popups.
            if ((e.X <= MarginLeft) || (e.Y <= MarginTop) || (e.X >= Width - MarginRight) || (e.Y >= Height - MarginBottom))
                Controls.HostControl.HidePopups();
            else
                Focus();
        }

        protected override void OnResize()
        {
            if (MyControl != null)
                MyControl.Bounds = new HCRectangle(MarginLeft+Padding,MarginTop+Padding,Width-MarginLeft-MarginRight-Padding*2,Height-MarginTop-MarginBottom-Padding*2);
        }

        public override void OnRender(HCEvent e)
        {
            HCRectangle B1 = new HCRectangle(MarginLeft,MarginTop,Width-MarginLeft-MarginRight,Height - MarginTop - MarginBottom);
            HCRectangle B2 = new HCRectangle(0,0,Width,Height);
            // S is the left margin divided by the content box's smaller side; for example, a 185
            // by 205 box gives about 0.016, and three times that goes to FillRoundRectangle.
            float S = (float)MarginLeft / (float)Math.Min(B1.Width, B1.Height);
            HCPath P1 = new HCPath();
            P1.AddRectangle(B1);
            e.Graphics.SaveState();
            // Excluding the content box keeps the shadow fill in the margin band; the state is
            // restored before the content box itself is filled.
            e.Graphics.ClipPath(P1,GraphicsClipTypes.Exclude);
                Utilities.Art.FillRoundRectangle(e.Graphics,new HCColor(120,0,0,0),new HCColor(0,0,0,0), B2, S * 3);

            e.Graphics.Smooth();
            e.Graphics.RestoreState();
            e.Graphics.FillFlatRectangle(Utilities.ArtColors.InfoBrush, B1);

            base.OnRender(e);
        }
    }
}
