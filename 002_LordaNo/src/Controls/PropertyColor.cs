/*
 * A property row that shows a color as a filled swatch with its text form, next to a name label in
 * a fixed 115-pixel column and a "more" button at the right. Clicking the button, or releasing the
 * mouse anywhere right of the label, opens a ColorForm seeded with the current color and the
 * AllowAlpha setting. On OK the chosen color is stored and OnChanged is raised. Setting Value from
 * code only stores the color and repaints, without raising OnChanged. The constructor subscribes
 * to the shared language and interface size events, and Dispose removes both handlers.
 */
using LordaNo.Forms;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class PropertyColor : HCControl, IPropertyInput
    {
        #region Constructors (1)

        public PropertyColor()
        {
            Controls.Add(MyName);
            Controls.Add(MyMore);
            MyMore.Symbol = Symbols.More;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += MyMore_Click;
            this.Height = Art.PropertyMediumHeight;
            DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public override void Dispose()
        {
            DrarevexSettings.OnLanguageChanged -= HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            base.Dispose();
        }

        void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertyMediumHeight;
        }


        public LangText Help
        {
            get
            {
                return MyName.Help;
            }
            set
            {
                MyName.Help = value;
            }
        }

        public override void OnMouseDown(HCMouseEvent e)
        {
            MyMore.Focus();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Shares the button's click path, passing null as the sender.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {
            if (e.X > 115 && e.Y > 0 && e.Y < this.Height)
            {
                MyMore_Click(null);
            }
            base.OnMouseUp(e);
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

        #endregion Constructors

        #region Methods (1)

        private void HippoSettings_OnLanguageChanged()
        {
            MyName.Refresh();
            this.Invalidate();
        }

        public bool AllowAlpha
        {
            get
            {
                return MyAllowAlpha;
            }
            set
            {
                MyAllowAlpha = value;
            }
        }

        public LangText Name
        {
            get
            {
                return MyName.Text;
            }
            set
            {
                MyName.Text = value;
            }
        }

        #endregion Methods

        /// <summary>
        /// The dialog is shown modally against the host control, and any result other than OK
        /// leaves the value unchanged.
        /// </summary>
        void MyMore_Click(object Value)
        {
            ColorForm a = ColorForm.Create(MyValue);
            a.AllowAlpha = AllowAlpha; 
            var Result = a.ShowDialog(Controls.HostControl);
            if (Result == DialogResult.OK)
            {
                MyValue = a.Color;
                Invalidate();
                if (OnChanged != null)
                {
                    OnChanged(this);
                }

            }
        }

       

    

        public HCColor Value
        {
            get
            {
                return MyValue;
            }
            set
            {
                if (MyValue != value)
                {
                    MyValue = value;
                    Invalidate();
                }
            }
        }

       

        protected override void OnResize()
        {
            MyName.Bounds = new HCRectangle(0, 0, 115, Height);
            MyMore.Bounds = new HCRectangle(Width - Height + 4, 1, Height - 4, Height - 4);
        }

        public override void OnRender(HCEvent e)
        {
            // The swatch runs from x 115 to Width - Height + 3, one pixel left of the more button,
            // which starts at Width - Height + 4.
            HCRectangle bounds = new HCRectangle(115, 1, Width - Height - 115 + 3, Height - 4);
            // Any alpha below 255 first gets a black and white diagonal crosshatch so the
            // transparency shows through the fill.
            if (MyValue.A < 255)
            {
                HCBrush ao = new HCBrush(HatchStyle.DiagonalCross, HCColors.White, HCColors.Black);
                e.Graphics.FillRectangle(ao, bounds);
                ao.Dispose();
            }
            // Brushes and pens are created for each paint and disposed right after use.
            HCBrush a = new HCBrush(MyValue);
            e.Graphics.FillFlatRectangle(a, bounds);
            a.Dispose();
            // Text color is chosen for contrast. Alpha below 128 gives white text over a black
            // copy one pixel down and to the right; otherwise the mean of R, G and B picks white
            // below 128 and black from 128, so (200, 200, 50) averages 150 and gets black.
            var Value = (MyValue.R + MyValue.B + MyValue.G) / 3;
            if (MyValue.A < 128)
            {
                Art.DrawTextInCenterLeft(e.Graphics, Tools.FromColor(MyValue), Art.TextHeight, HCBrush.Black, new HCRectangle(bounds.Left + 3, bounds.Top + 3, bounds.Width - 4, bounds.Height - 4));
                Art.DrawTextInCenterLeft(e.Graphics, Tools.FromColor(MyValue), Art.TextHeight, HCBrush.White, new HCRectangle(bounds.Left + 2 , bounds.Top + 2, bounds.Width - 4, bounds.Height - 4));
            }else
            if (Value < 128)
            {
                Art.DrawTextInCenterLeft(e.Graphics, Tools.FromColor(MyValue), Art.TextHeight, HCBrush.White, new HCRectangle(bounds.Left + 2, bounds.Top + 2, bounds.Width - 4, bounds.Height - 4));
            }
            else
            {
                Art.DrawTextInCenterLeft(e.Graphics, Tools.FromColor(MyValue), Art.TextHeight, HCBrush.Black, new HCRectangle(bounds.Left + 2, bounds.Top + 2, bounds.Width - 4, bounds.Height - 4));
            }
            // A hover outline is drawn around the swatch while the mouse is over the row.
            if (MyOver)
            {
                HCPen p = new HCPen(ArtColors.Over);
                e.Graphics.DrawRectangle(p, bounds);
                p.Dispose();
            }
            base.OnRender(e);
        }

        // Fields (5)

        private HCButton MyMore = new HCButton();
        private PropertyName MyName = new PropertyName();
        private HCColor MyValue = IconColors.Red;
        private bool MyAllowAlpha;


        private bool MyOver;
        public event VObject OnChanged; 
    }
}
