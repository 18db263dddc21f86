/*
 * A value type holding one color as four bytes for alpha, red, green and blue. It can be built
 * from integers, from another color with a new alpha, or from System.Drawing.Color, and ToWinColor
 * converts it back. Equals and both operators compare all four channels, and ToString gives a
 * readable form.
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
namespace PeldeLia
{
    public struct HCColor
    {
         public Byte R;
         public Byte G; 
         public Byte B; 
         public Byte A;
         /// <summary>
         /// Always opaque. Each int is cast to byte, which in an unchecked context keeps the low 8
         /// bits, so 300 becomes 44 and -1 becomes 255.
         /// </summary>
         public HCColor(int NewRed, int NewGreen, int NewBlue)
        {
            R = (byte)NewRed;
            G = (byte)NewGreen;
            B = (byte)NewBlue;
            A = 255;
        }
         
         /// <summary>
         /// Alpha comes first, matching the ARGB argument order that ToWinColor passes to FromArgb.
         /// </summary>
         public HCColor(int NewAplha, int NewRed, int NewGreen, int NewBlue)
        {
            R = (byte)NewRed;
            G = (byte)NewGreen;
            B = (byte)NewBlue;
            A = (byte)NewAplha;
        }
         
         public HCColor(int NewAplha, HCColor C)
        {
            R = C.R;
            G = C.G;
            B = C.B;
            A = (byte)NewAplha;
        }
         
         public HCColor(Drawing.Color C)
        {
            A = C.A;
            R = C.R;
            G = C.G;
            B = C.B;
        }
         
         public override bool Equals(object obj)
        {
            if (obj is HCColor)
            {
                HCColor C2 = (HCColor)obj;
                return C2.A == A && C2.R == R && C2.G == G && C2.B == B;
            }
            return false;
        }
         
         public override int GetHashCode()
        {
            return (base.GetHashCode()) ;
        }
         
         public static bool operator ==(HCColor a, HCColor b)
        {
            return a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B;
        }
         
         public static bool operator !=(HCColor a, HCColor b)
        {
            return a.R != b.R || a.G != b.G || a.B != b.B || a.A != b.A;
        }
         
         public Drawing.Color ToWinColor()
        {
            return (Drawing.Color.FromArgb((int)A, (int)R, (int)G, (int)B)) ;
        }
         
         /// <summary>
         /// Alpha is shown only when the color is not fully opaque: (255, 0, 0) prints "[HCColor
         /// 255,0,0]", and the same color with alpha 128 prints "[HCColor (128) 255,0,0]".
         /// </summary>
         public override string ToString()
        {
            if (A == 255)
            {
                return ("[HCColor " + R + "," + G + "," + B + "]") ;
            }
            return ("[HCColor (" + A + ") " + R + "," + G + "," + B + "]") ;
        }
    }
}
