/*
 * Holds a blend as parallel arrays of positions and factors and converts it to a System.Drawing
 * Blend with ToWinBlend. The constructor keeps the caller's arrays rather than copies, so later
 * changes to them show through the properties and the next conversion.
 */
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
    public class HCNonLinearBlend
    {
         private double[] MyPositions; 
         private double[] MyFactors; 
         public HCNonLinearBlend(double[] NewPositions, double[] NewFactors)
        {
            MyPositions = NewPositions;
            MyFactors = NewFactors;
        }
         
         /// <summary>
         /// Each call makes new float arrays, one per source array and of the same length, with
         /// every value narrowed from double. A Blend returned earlier therefore shares no arrays
         /// with later results.
         /// </summary>
         public Drawing2D.Blend ToWinBlend()
        {
            Drawing2D.Blend result = new Drawing2D.Blend();
            float[] p = new float[MyPositions.Length - 1 + 1];
            for (int i = 0; i < p.Length; i++) p[i] = (float)MyPositions[i];
            float[] f = new float[MyFactors.Length - 1 + 1];
            for (int i = 0; i < f.Length; i++) f[i] = (float)MyFactors[i];
            result.Factors = f;
            result.Positions = p;
            return result;
        }
         
        public double[] Positions
        {
            get
            {
                return MyPositions;
            }
        }
         
        public double[] Factors
        {
            get
            {
                return MyFactors;
            }
        }
    }
}
