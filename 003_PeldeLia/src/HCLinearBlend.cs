/*
 * Holds a multi-color gradient as parallel arrays of colors and positions and converts it to a
 * System.Drawing ColorBlend with ToWinBlend. The arrays are stored as passed, not copied, so later
 * changes by the caller show in Colors, Positions and the next conversion.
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
    public class HCLinearBlend
    {
         private HCColor[] MyColors; 
         private Double[] MyPositions;
         public HCLinearBlend(HCColor[] NewColors, Double[] NewPositions)
        {
            MyColors = NewColors;
            MyPositions = NewPositions;
        }
         
         /// <summary>
         /// Builds fresh arrays on each call, converting each color with ToWinColor and narrowing
         /// each position from double to float. The two arrays are sized from their own sources and
         /// are not checked against each other.
         /// </summary>
         public Drawing2D.ColorBlend ToWinBlend()
        {
            Drawing2D.ColorBlend RetVal = new Drawing2D.ColorBlend();
            Drawing.Color[] C = new Drawing.Color[MyColors.Length - 1 + 1];
            int X;
            for (X = 0; X <= C.Length - 1; X++)
            {
                C[X] = MyColors[X].ToWinColor();
            }
            Single[] P = new Single[MyPositions.Length - 1 + 1];
            for (int I = 0; I <= P.Length - 1; I++)
            {
                P[I] = (Single)MyPositions[I];
            }
            RetVal.Colors = C;
            RetVal.Positions = P;
            return RetVal;
        }
         
        public HCColor[] Colors
        {
            get
            {
                return MyColors;
            }
        }
         
        public Double[] Positions
        {
            get
            {
                return MyPositions;
            }
        }
    }
}
