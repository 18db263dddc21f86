/*
 * Holds a fixed palette of six base icon colors, lighter and darker variants derived from them
 * with Art.Adjust, and brushes and pens built from those colors. Every member is a static field,
 * so all callers share the same brush and pen objects. Static initializers run in textual order,
 * so each derived color must stay declared after the base it reads, and each brush or pen after
 * its color.
 */
namespace PeldeLia.Utilities
{
    public class IconColors
    {
        /// <summary>
        /// Instances carry no state; every member is static.
        /// </summary>
        public IconColors()
        {
        }

        public static HCColor Purple = new HCColor(156, 49, 211);
        public static HCColor Green = new HCColor(160, 210, 50);
        /// <summary>
        /// The themes read their defaults from here: Blue backs focus and grab, DarkBlue the
        /// highlight, LightBlue the hover color and Red the press and caret colors.
        /// </summary>
        public static HCColor Blue = new HCColor(46, 127, 210);
        public static HCColor Red = new HCColor(210, 61, 46);
        public static HCColor Orange = new HCColor(210, 139, 46);
        public static HCColor Yellow = new HCColor(210, 200, 46);

        /// <summary>
        /// The Light set uses an offset of 40; LightishBlue uses 20, so it falls between Blue and
        /// LightBlue.
        /// </summary>
        public static HCColor LightPurple = Art.Adjust(Purple, 40);
        public static HCColor LightGreen = Art.Adjust(Green, 40);
        public static HCColor LightBlue = Art.Adjust(Blue, 40);
        public static HCColor LightRed = Art.Adjust(Red, 40);
        public static HCColor LightOrange = Art.Adjust(Orange, 40);
        public static HCColor LightYellow = Art.Adjust(Yellow, 40);
        public static HCColor LightishBlue = Art.Adjust(Blue, 20);


        /// <summary>
        /// The Dark set uses −40 throughout.
        /// </summary>
        public static HCColor DarkPurple = Art.Adjust(Purple, -40);
        public static HCColor DarkGreen = Art.Adjust(Green, -40);
        public static HCColor DarkBlue = Art.Adjust(Blue, -40);
        public static HCColor DarkRed = Art.Adjust(Red, -40);
        public static HCColor DarkOrange = Art.Adjust(Orange, -40);
        public static HCColor DarkYellow = Art.Adjust(Yellow, -40);

        /// <summary>
        /// The VeryDark set uses −80, except orange and yellow, which take −120.
        /// </summary>
        public static HCColor VeryDarkPurple = Art.Adjust(Purple, -80);
        public static HCColor VeryDarkGreen = Art.Adjust(Green, -80);
        public static HCColor VeryDarkBlue = Art.Adjust(Blue, -80);
        public static HCColor VeryDarkRed = Art.Adjust(Red, -80);
        public static HCColor VeryDarkOrange = Art.Adjust(Orange, -120);
        public static HCColor VeryDarkYellow = Art.Adjust(Yellow, -120);

        /// <summary>
        /// Built once when the class initializes, from the colors above. No VeryDark pens exist,
        /// and LightishBlue has only a brush.
        /// </summary>
        public static HCBrush PurpleBrush = new HCBrush(Purple);
        public static HCBrush GreenBrush = new HCBrush(Green);
        public static HCBrush BlueBrush = new HCBrush(Blue);
        public static HCBrush RedBrush = new HCBrush(Red);
        public static HCBrush OrangeBrush = new HCBrush(Orange);
        public static HCBrush YellowBrush = new HCBrush(Yellow);

        public static HCPen PurplePen = new HCPen(Purple);
        public static HCPen GreenPen = new HCPen(Green);
        public static HCPen BluePen = new HCPen(Blue);
        public static HCPen RedPen = new HCPen(Red);
        public static HCPen OrangePen = new HCPen(Orange);
        public static HCPen YellowPen = new HCPen(Yellow);

        public static HCBrush DarkPurpleBrush = new HCBrush(DarkPurple);
        public static HCBrush DarkGreenBrush = new HCBrush(DarkGreen);
        public static HCBrush DarkBlueBrush = new HCBrush(DarkBlue);
        public static HCBrush DarkRedBrush = new HCBrush(DarkRed);
        public static HCBrush DarkOrangeBrush = new HCBrush(DarkOrange);
        public static HCBrush DarkYellowBrush = new HCBrush(DarkYellow);

        public static HCBrush VeryDarkPurpleBrush = new HCBrush(VeryDarkPurple);
        public static HCBrush VeryDarkGreenBrush = new HCBrush(VeryDarkGreen);
        public static HCBrush VeryDarkBlueBrush = new HCBrush(VeryDarkBlue);
        public static HCBrush VeryDarkRedBrush = new HCBrush(VeryDarkRed);
        public static HCBrush VeryDarkOrangeBrush = new HCBrush(VeryDarkOrange);
        public static HCBrush VeryDarkYellowBrush = new HCBrush(VeryDarkYellow);

        public static HCPen DarkPurplePen = new HCPen(DarkPurple);
        public static HCPen DarkGreenPen = new HCPen(DarkGreen);
        public static HCPen DarkBluePen = new HCPen(DarkBlue);
        public static HCPen DarkRedPen = new HCPen(DarkRed);
        public static HCPen DarkOrangePen = new HCPen(DarkOrange);
        public static HCPen DarkYellowPen = new HCPen(DarkYellow);

        public static HCBrush LightPurpleBrush = new HCBrush(LightPurple);
        public static HCBrush LightGreenBrush = new HCBrush(LightGreen);
        public static HCBrush LightBlueBrush = new HCBrush(LightBlue);
        public static HCBrush LightRedBrush = new HCBrush(LightRed);
        public static HCBrush LightOrangeBrush = new HCBrush(LightOrange);
        public static HCBrush LightYellowBrush = new HCBrush(LightYellow);

        public static HCPen LightPurplePen = new HCPen(LightPurple);
        public static HCPen LightGreenPen = new HCPen(LightGreen);
        public static HCPen LightBluePen = new HCPen(LightBlue);
        public static HCPen LightRedPen = new HCPen(LightRed);
        public static HCPen LightOrangePen = new HCPen(LightOrange);
        public static HCPen LightYellowPen = new HCPen(LightYellow);

        public static HCBrush LightishBlueBrush = new HCBrush(LightishBlue);
    }
}
