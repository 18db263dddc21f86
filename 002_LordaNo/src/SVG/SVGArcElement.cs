/*
 * Holds the elliptical arc segments of one path command, each kept as an ArcPart with radii,
 * rotation, large-arc and sweep flags and an end point. The token-list constructor treats the
 * first token as the command letter, takes a lowercase letter to mean relative coordinates, and
 * reads the remaining values in groups of seven. Callers walk the segments through Count and the
 * indexer.
 */
using System;
using System.Collections.Generic;
using PeldeLia;

namespace LordaNo.SVG
{
    internal class SVGArcElement : ISVGElement
    {
        private bool MyRelative = false;
        private List<ArcPart> MyParts = new List<ArcPart>();

        /// <summary>
        /// Builds a single absolute segment from explicit values, because MyRelative keeps its
        /// false default here.
        /// </summary>
        public SVGArcElement(double NewX, double NewY, double NewRX, double NewRY, double NewRotation, bool NewLargeArc, bool NewSweep)
        {
            MyParts.Add(new ArcPart(NewX, NewY, NewRX, NewRY, NewRotation, NewLargeArc, NewSweep));
        }

        public SVGArcElement(List<string> Values)
        {
            MyRelative = char.IsLower(Values[0][0]);

            // The bound X <= Count - 7 means only complete groups of seven are read. For example,
            // 15 tokens (the letter plus 14 values) give X = 1 and X = 8, so two parts. With 16
            // tokens the loop also stops after X = 8, so the one extra value is ignored.
            for (int X = 1; X <= Values.Count - 7; X += 7)
            {
                MyParts.Add(new ArcPart(Values, X));
            }
        }

        public bool Relative
        {
            get { return MyRelative; }
        }

        public SVGElementTypes Type
        {
            get { return SVGElementTypes.Arc; }
        }

        public int Count
        {
            get { return MyParts.Count; }
        }

        public ArcPart this[int Index]
        {
            get { return MyParts[Index]; }
        }
    }

    /// <summary>
    /// Used by Path
    /// </summary>
    internal struct ArcPart
    {
        private double MyX;
        private double MyY;
        private double MyRX;
        private double MyRY;
        private double MyRotation;
        private bool MyLargeArc;
        private bool MySweep;

        public ArcPart(double NewX, double NewY, double NewRX, double NewRY, double NewRotation, bool NewLargeArc, bool NewSweep)
        {
            MyX = NewX;
            MyY = NewY;
            MyRX = NewRX;
            MyRY = NewRY;
            MyRotation = NewRotation;
            MyLargeArc = NewLargeArc;
            MySweep = NewSweep;
        }

        /// <summary>
        /// Reads the values in SVG arc order: rx, ry, x-axis rotation, large-arc flag, sweep flag,
        /// then the end x and y. A flag is true only when its integer equals exactly 1, so 0, 2 or
        /// any other number gives false.
        /// </summary>
        public ArcPart(List<string> Values, int StartIndex)
        {
            MyRX = Tools.ToDouble(Values[StartIndex]);
            MyRY = Tools.ToDouble(Values[StartIndex + 1]);
            MyRotation = Tools.ToDouble(Values[StartIndex + 2]);
            MyLargeArc = ((Tools.ToInt(Values[StartIndex + 3]) == 1));
            MySweep = ((Tools.ToInt(Values[StartIndex + 4]) == 1));
            MyX = Tools.ToDouble(Values[StartIndex + 5]);
            MyY = Tools.ToDouble(Values[StartIndex + 6]);
        }

        public double X
        {
            get { return MyX; }
        }

        public double Y
        {
            get { return MyY; }
        }

        public double RX
        {
            get { return MyRX; }
        }

        public double RY
        {
            get { return MyRY; }
        }

        public double Rotation
        {
            get { return MyRotation; }
        }

        public bool LargeArc
        {
            get { return MyLargeArc; }
        }

        public bool Sweep
        {
            get { return MySweep; }
        }
    }
}
