/*
 * Holds a colour and width fixed at construction, plus a settable miter limit, line join and dash
 * style; static instances cover common grays, black and white.
 */
using MonoMac.CoreGraphics;

namespace PeldeLia
{
    public class HCPen
    {
        /// <summary>
        /// These statics are single shared instances, so setting MiterLimit, LineJoin or DashStyle
        /// on one changes it for every user of that pen.
        /// </summary>
        public static HCPen LightGray = new HCPen(HCColors.LightGray);
        public static HCPen Gray = new HCPen(HCColors.Gray);
        public static HCPen Black = new HCPen(HCColors.Black);
        public static HCPen White = new HCPen(HCColors.White);
        public static HCPen DarkerGray = new HCPen(new HCColor(80, 80, 80));

        HCColor MyColor;
        float MyWidth;
        /// <summary>
        /// Defaults are a miter limit of 10 and round joins, while the dash style stays at the
        /// enum's zero value.
        /// </summary>
        float MyMiterLimit=10f;
        BorderTypes MyDashStyle;

        LineJoin MyLineJoin=LineJoin.Round;

        /// <summary>
        /// The width defaults to 1.
        /// </summary>
        public HCPen(HCColor NewColor)
        {
            MyColor = NewColor;
            MyWidth = 1;
        }

        public HCPen(HCColor NewColor, float NewWidth)
        {
            MyColor = NewColor;
            MyWidth = NewWidth;

        }

        /// <summary>
        /// Does nothing, because the pen holds only plain values.
        /// </summary>
        public void Dispose()
        {

        }

     
        public HCColor Color
        {
            get
            {
                return MyColor;
            }
        }

        public float Width
        {
            get
            {
                return MyWidth;
            }
        }

  
        public float MiterLimit
        {
            get
            {
                return MyMiterLimit;
            }

            set
            {
                MyMiterLimit=value;
            }
        }

        public LineJoin LineJoin
        {
            get
            {
                return MyLineJoin;
            }

            set
            {
                MyLineJoin = value;
            }
        }



        public BorderTypes DashStyle
        {
            get
            {
                return MyDashStyle;
            }

            set
            {
                MyDashStyle = value;
            }
        }
    }
}
