/*
 * A horizontal progress bar. Assigning Value clamps it to Min..Max and repaints only on change.
 * Rendering fills a shadow background and a green bar whose width is proportional to
 * (Value-Min)/(Max-Min). The Min and Max setters neither re-clamp Value nor repaint.
 */
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class HippoProgress : HCControl
    {
        private int MyValue = 0;
        private int MyMin = 0;
        private int MyMax = 100;

        public HippoProgress ()
        {
        }

        public int Min  {
            get { 
                return MyMin; 
            }
            set { 
                MyMin = value; 
            }
        }

        public int Max  {
            get {
                return MyMax;
            }
            set {
                MyMax = value;
            }
        }

        public int Value {
            get {
                return MyValue;
            }
            set {
                // Min is applied before Max, so if Min exceeds Max the value ends up as Max.
                if (value < Min) {
                    value = Min;
                }
                if (value > Max) {
                    value = Max;
                }
                if (MyValue != value) {
                    MyValue = value;
                    Invalidate ();
                }
            }
        }

        public override void OnRender (HCEvent e)
        {
            var Rect = new HCRectangle (0, 0, Width - 1, Height - 1);
            double Prog = ((float)MyValue - (float)Min) / ((float)Max - (float)Min);
            // For example, Min 0, Max 100, Value 25 and Width 201 give Rect.Width 200, Prog 0.25
            // and a bar 50 wide.
            int x = Tools.RoundDouble (Rect.Width * Prog);
            e.Graphics.FillFlatRectangle (ArtColors.ShadowBrush, Rect);
            e.Graphics.FillFlatRectangle (IconColors.GreenBrush, 
                new HCRectangle (Rect.Left, Rect.Top, x, Rect.Height));
        }      
    }
}
