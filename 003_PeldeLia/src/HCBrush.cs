/*
 * Describes a brush as plain data: a kind from HCBrushTypes plus the colors, bounds, angle, image,
 * hatch style and blends that kind needs. These values are read back through the properties. Each
 * constructor sets the kind: one color gives Solid, an image gives Texture, and a hatch style
 * gives Hatch. Bounds with an angle give Linear, and the other bounds-based constructors give
 * Radial. Fields a constructor does not set keep their defaults, such as a scale of 1 by 1, a
 * center of (-1, -1) and an empty radius. The static brushes are shared instances, and
 * CenterPoint, LinearBlend, RadialBlend and Scale have setters, so changing one of those on a
 * static brush changes it for every user.
 */
using System; 
using Sys = System; 
using Drawing = System.Drawing; 
using Drawing2D = System.Drawing.Drawing2D; 
using Text = System.Text; 
using Diagnostics = System.Diagnostics; 
using Threading = System.Threading; 
using IO = System.IO; 
using Net = System.Net; 
using Linq = System.Linq; 
using PeldeLia.Utilities; 
using PeldeLia.Languages; 
namespace PeldeLia
{
    public class HCBrush
    {
         private HCColor MyColor; 
         private HCColor MyColor2; 
         private Single MyAngle; 
         private HCBrushTypes MyType; 
         private HCLinearBlend MyLinearBlend; 
         private HCImage MyImage; 
         private HatchStyle MyHatch; 
         private HCNonLinearBlend MyRadialBlend; 
         /// <summary>
         /// Starts at 1 by 1 for every constructor; only the Scale setter changes it.
         /// </summary>
         private HCSizeD MyScale = new HCSizeD(1D, 1D); 
         private HCRectangle MyBounds = new PeldeLia.HCRectangle(); 
         /// <summary>
         /// Stays at (-1, -1) for the kinds whose constructors give no center, which are Solid,
         /// Texture, Hatch and Linear, unless the CenterPoint setter is used.
         /// </summary>
         private HCPoint MyCenterPoint = new HCPoint(-1, -1); 
         private HCSize MyRadius = new HCSize();
         public HCBrush(HCColor NewColor)
        {
            MyColor = NewColor;
            MyType = HCBrushTypes.Solid;
        }
         
         public HCBrush(HCImage NewImage)
        {
            MyImage = NewImage;
            MyType = HCBrushTypes.Texture;
        }
         
         public HCBrush(HCRectangle NewBounds, HCPoint NewCenter, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = NewBounds;
            MyCenterPoint = NewCenter;
            MyType = HCBrushTypes.Radial;
        }
         
         /// <summary>
         /// Same as the four-argument radial constructor but also keeps an explicit radius; the
         /// other radial constructors leave Radius as an empty HCSize.
         /// </summary>
         public HCBrush(HCRectangle NewBounds, HCPoint NewCenter, HCSize NewRadius, HCColor NewColor, HCColor NewColor2)
        {
            MyRadius = NewRadius;
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = NewBounds;
            MyCenterPoint = NewCenter;
            MyType = HCBrushTypes.Radial;
        }
         
         /// <summary>
         /// The center is the middle of the bounds in integer arithmetic. Bounds at Left 10, Top
         /// 20, Width 101, Height 50 give 10 + 50 and 20 + 25, so (60, 45).
         /// </summary>
         public HCBrush(HCRectangle NewBounds, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = NewBounds;
            MyCenterPoint = new HCPoint(NewBounds.Left + NewBounds.Width / 2, NewBounds.Top + NewBounds.Height / 2);
            MyType = HCBrushTypes.Radial;
        }
         
         /// <summary>
         /// The double bounds and center are converted by casting to int, which drops the fraction
         /// toward zero, so 10.7 becomes 10 and -0.5 becomes 0.
         /// </summary>
         public HCBrush(HCRectangleD NewBounds, HCPointD NewCenter, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = new HCRectangle((int)NewBounds.Left, (int)NewBounds.Top, (int)NewBounds.Width, (int)NewBounds.Height);
            MyCenterPoint = new HCPoint((int)NewCenter.X, (int)NewCenter.Y);
            MyType = HCBrushTypes.Radial;
        }

         /// <summary>
         /// The middle is taken from the double bounds before truncating. Left 0.5 with Width 3
         /// gives a center X of (int)2.0 = 2, while the stored Left becomes 0 and the stored Width
         /// 3.
         /// </summary>
         public HCBrush(HCRectangleD NewBounds, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = new HCRectangle((int)NewBounds.Left, (int)NewBounds.Top, (int)NewBounds.Width, (int)NewBounds.Height);
            MyCenterPoint = new HCPoint((int)(NewBounds.Left + NewBounds.Width / 2d), (int)(NewBounds.Top + NewBounds.Height / 2d));
            MyType = HCBrushTypes.Radial;
        }
         
         public HCBrush(HatchStyle NewHatch, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyHatch = NewHatch;
            MyType = HCBrushTypes.Hatch;
        }
         
         /// <summary>
         /// The only constructor that produces a Linear brush; the angle is kept as given, together
         /// with the bounds.
         /// </summary>
         public HCBrush(HCRectangle NewBounds, HCColor NewColor, HCColor NewColor2, Single NewAngle)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyAngle = NewAngle;
            MyBounds = NewBounds;
            MyType = HCBrushTypes.Linear;
        }

         /// <summary>
         /// Has no body, since the brush holds only values and references passed in.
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
         
        public HCColor Color2
        {
            get
            {
                return MyColor2;
            }
        }
         
        public HCSize Radius
        {
            get
            {
                return MyRadius;
            }
        }
         
        public Single Angle
        {
            get
            {
                return MyAngle;
            }
        }
         
        public HCRectangle Bounds
        {
            get
            {
                return MyBounds;
            }
        }
         
        public HCPoint CenterPoint
        {
            get
            {
                return MyCenterPoint;
            }
            set
            {
                MyCenterPoint = value;
            }
        }
         
        public HCLinearBlend LinearBlend
        {
            get
            {
                return MyLinearBlend;
            }
            set
            {
                MyLinearBlend = value;
            }
        }
         
        public HatchStyle Hatch
        {
            get
            {
                return MyHatch;
            }
        }
         
        public HCNonLinearBlend RadialBlend
        {
            get
            {
                return MyRadialBlend;
            }
            set
            {
                MyRadialBlend = value;
            }
        }
         
        public HCImage Image
        {
            get
            {
                return MyImage;
            }
        }
         
        public HCSizeD Scale
        {
            get
            {
                return MyScale;
            }
            set
            {
                MyScale = value;
            }
        }
         
        public HCBrushTypes Type
        {
            get
            {
                return MyType;
            }
        }
         /// <summary>
         /// Created once, before the type's static members are first used, and shared by every
         /// caller. Each is a Solid brush. The three gray shades without a named HCColors entry use
         /// the values 80, 50 and 230 in all three channels.
         /// </summary>
         public static HCBrush White = new HCBrush(HCColors.White) ;
         public static HCBrush Black = new HCBrush(HCColors.Black) ;
         public static HCBrush Gray = new HCBrush(HCColors.Gray) ;
         public static HCBrush DarkGray = new HCBrush(HCColors.DarkGray) ;
         public static HCBrush DarkerGray = new HCBrush(new HCColor(80, 80, 80)) ;
         public static HCBrush VeryDarkGray = new HCBrush(new HCColor(50, 50, 50)) ;
         public static HCBrush LightGray = new HCBrush(HCColors.LightGray) ;
         public static HCBrush VeryLightGray = new HCBrush(new HCColor(230, 230, 230)) ;
         public static HCBrush Transparent = new HCBrush(HCColors.Transparent) ;
    }
}
