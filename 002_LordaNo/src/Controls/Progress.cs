/*
 * Draws a horizontal bar filled in proportion to Value between Min and Max, with the value as text
 * in a column at the left, followed by "%" when IsPercent is set. Its height follows
 * Art.PropertyMediumHeight and is updated on each interface size change.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class Progress : HCControl
    {
        #region Constructors (1)

        public Progress()
        {
            this.Height = Art.PropertyMediumHeight;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertyMediumHeight;
        }

        #endregion Constructors

        #region Fields (5)

        private string MyId;
        private int MyValue;
        private int MyMin;
        private int MyMax = 100;
        private bool MyIsPercent = true;

        #endregion Fields

        #region Properties (5)

        public bool IsPercent
        {
            get
            {
                return MyIsPercent;
            }
            set
            {
                MyIsPercent = value;
            }
        }

        public int Min
        {
            get
            {
                return MyMin;
            }
            set
            {
                MyMin = value;
            }
        }

        public int Max
        {
            get
            {
                return MyMax;
            }
            set
            {
                MyMax = value;
            }
        }

        /// <summary>
        /// Clamps to the range Min to Max and invalidates only when the stored value changes, so
        /// with Max 100, setting 150 stores 100.
        /// </summary>
        public int Value
        {
            get
            {
                return MyValue;
            }
            set
            {
                if (value < Min)
                {
                    value = Min;
                }
                if (value > Max)
                {
                    value = Max;
                }
                if (MyValue != value)
                {
                    MyValue = value;
                    Invalidate();
                }
            }
        }

        public String Id
        {
            get { return MyId; }
            set { MyId = value; }
        }

        #endregion Properties

        #region Methods (1)

        public override void OnRender(HCEvent e)
        {
            string a = null;

            if (IsPercent)
            {
                a = "%";
            }

            // The label column is 2.5 text heights wide, and the bar sits to its right in the
            // middle half of the height. For example, Height 24 gives Height2 6 and a bar from y 6
            // with a height of 11.
            var TextSpace = (int)(Art.TextHeight * 2.5);
            var Height2 = (int)(Height * 0.25);
            HCRectangle bounds = new HCRectangle(TextSpace, Height2, Width - 1 - TextSpace, Height - 1 - Height2 - Height2);
            // Ratio maps Value into the range 0 to 1, so Min 0, Max 200 and Value 50 give 0.25,
            // and a 100-pixel bar fills 25 pixels.
            var Ratio = (float)(((float)Value - (float)Min) / ((float)Max - (float)Min));

            var LineWidth = Tools.RoundDouble((double)bounds.Width * (double)Ratio);
            // When the control is disabled nothing is drawn.
            if (Enabled)
            {
                e.Graphics.FillFlatRectangle(ArtColors.ControlBrush, bounds);
                e.Graphics.FillFlatRectangle(IconColors.GreenBrush, new HCRectangle(bounds.Left, bounds.Top, LineWidth, bounds.Height));

                Art.DrawTextInCenter(e.Graphics, Value.ToString() + a, Art.TextHeight, ArtColors.TextBrush, new HCRectangle(0, 0, TextSpace, Height));
            }
        }

        #endregion Methods

    }
}
