/*
 * Stores the points of a curve path command as HCPointD values, narrowing every parsed double to
 * float. The token-list constructors treat the first token as the command letter, where lowercase
 * means relative. They pair the remaining tokens into X/Y points, so a command holding several
 * segments becomes one flat point list that callers read through Count and the indexer.
 */
using PeldeLia;
using System;
using System.Collections.Generic;

namespace LordaNo.SVG
{
    internal class SVGCurveElement : ISVGElement
    {
        private bool MyRelative = false;
        private bool MyShort;
        private List<HCPointD> MyPoints = new List<HCPointD>();

        /// <summary>
        /// Points are stored in the order first control point, second control point, end point, so
        /// index 2 is the end point even though it is the first pair of arguments.
        /// </summary>
        public SVGCurveElement(double NewX, double NewY, double NewX1, double NewY1, double NewX2, double NewY2)
        {
            MyPoints.Add(new HCPointD((float)NewX1, (float)NewY1));
            MyPoints.Add(new HCPointD((float)NewX2, (float)NewY2));
            MyPoints.Add(new HCPointD((float)NewX, (float)NewY));
        }
        public SVGCurveElement(List<string> Values, bool NewShort)
        {
            // Only this constructor sets IsShorthand; the other two leave it false.
            MyShort = NewShort;
            MyRelative = char.IsLower(Values[0][0]);

            // Tokens are taken in pairs. An odd trailing value is dropped: 6 tokens (the letter
            // plus 5 values) give X = 1 and 3, so two points, and the fifth value is ignored.
            for (int X = 1; X <= Values.Count - 2; X += 2)
            {
                MyPoints.Add(new HCPointD((float)Tools.ToDouble(Values[X]), (float)Tools.ToDouble(Values[(X + 1)])));
            }
        }

        public SVGCurveElement(List<string> Values)
        {
            MyRelative = char.IsLower(Values[0][0]);

            for (int X = 1; X <= Values.Count - 2; X += 2)
            {
                MyPoints.Add(new HCPointD((float)Tools.ToDouble(Values[X]), (float)Tools.ToDouble(Values[(X + 1)])));
            }

        }

        public bool IsShorthand
        {
            get { return MyShort; }
        }

        public bool Relative
        {
            get { return MyRelative; }
        }

        public SVGElementTypes Type
        {
            get { return SVGElementTypes.Curve; }
        }

        public int Count
        {
            get { return MyPoints.Count; }
        }

        public HCPointD this[int Index]
        {
            get { return MyPoints[Index]; }
        }
    }
}
