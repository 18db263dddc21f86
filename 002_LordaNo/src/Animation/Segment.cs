/*
 * Describes a pie slice inside a 100 by 100 box: two radii from the centre (50, 50) joined by an
 * arc and closed. The start angle and sweep are whole degrees. They are persisted as startangle
 * and sweepangle attributes through the load, copy and save hooks that Shape declares.
 */
using System;
using System.Collections.Generic;

using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
    public class Segment : Shape
    {
        public Segment() { }
        public Segment(XmlNode N) : base(N) { }
        public Segment(Shape NewShape) : base(NewShape) { }

        public override LibraryItemTypes Type { get { return LibraryItemTypes.Segment; } }

        public override ILibraryItem Duplicate() { return new Segment(this); }

        public override HCImage GetEditorImage() { return ImageManager.Get("Segment"); }

        private int MyStartAngle;
        private int MySweepAngle = 90;

        public override List<ShapeElement> GetElements(double Ratio)
        {
            List<ShapeElement> Elements = new List<ShapeElement>();
            double SX, SY, EX, EY;
            // Adding 270 moves zero to the top of the box when y grows downward. Example:
            // StartAngle 0 gives 270, so the start point is (50 + 50·cos 270°, 50 + 50·sin 270°) =
            // (50, 0). With SweepAngle 90, the end is at 360°, which is (100, 50).
            int StartAngle1 = (StartAngle + 270) % 360;
            // Multiplying by π/180 converts degrees to radians for Math.Cos and Math.Sin.
            double StartRadians = StartAngle1 * 0.017453292519943295;
            double SweepRadians = this.SweepAngle * 0.017453292519943295;
            SX = 50 + 50 * Math.Cos(StartRadians);
            SY = 50 + 50 * Math.Sin(StartRadians);
            EX = 50 + 50 * Math.Cos(StartRadians + SweepRadians);
            EY = 50 + 50 * Math.Sin(StartRadians + SweepRadians);
            // The path runs from the arc's end point to the centre, then out to the start point,
            // so the arc added next continues from there and the close joins the arc end back to
            // the first line.
            Elements.Add(new ShapeLine(EX, EY, 50, 50));
            Elements.Add(new ShapeLine(50, 50, SX, SY));
            // The arc uses the full box as its ellipse and takes the shifted start angle in
            // degrees, so it matches the radian-based endpoints computed above.
            Elements.Add(new ShapeArc(0, 0, 100, 100, StartAngle1, this.SweepAngle));
            Elements.Add(new ShapeClose());
            return Elements;
        }

        [Editable(Min = 0, Max = 360, Help="~StartAngleHelp")]
        public int StartAngle
        {
            get { return MyStartAngle; }
            set
            {
                if (MyStartAngle != value)
                {
                    MyStartAngle = value;
                    GlobalChange.ChangeValue(this, "StartAngle");
                }
            }
        }

        /// <summary>
        /// Limiting the sweep to 1..359 keeps the slice from being empty or a full circle. These
        /// are editor limits only; LoadCustomValues stores whatever integers the XML holds.
        /// </summary>
        [Editable(Min = 1, Max = 359, Help= "~SweepAngleHelp")]
        public int SweepAngle
        {
            get { return MySweepAngle; }
            set
            {
                if (MySweepAngle != value)
                {
                    MySweepAngle = value;
                    GlobalChange.ChangeValue(this, "SweepAngle");
                }
            }
        }

        protected internal override void LoadCustomValues(XmlNode N)
        {
            if (N["startangle"] != null) MyStartAngle = Tools.ToInt(N["startangle"].Value);
            if (N["sweepangle"] != null) MySweepAngle = Tools.ToInt(N["sweepangle"].Value);
        }

        protected internal override void CopyCustomValues(Shape NewShape)
        {
            // The cast requires NewShape to be a Segment; any other Shape throws.
            Segment S = (Segment)NewShape;
            MyStartAngle = S.StartAngle;
            MySweepAngle = S.SweepAngle;
        }

        /// <summary>
        /// Both attributes are always written, even at their defaults, so a saved segment reloads
        /// with the same angles.
        /// </summary>
        protected internal override string SaveCustomValues()
        {
            HCStringBuilder Builder = new HCStringBuilder();
            Builder.Append(" startangle=\"" + StartAngle + "\"");
            Builder.Append(" sweepangle=\"" + SweepAngle + "\"");
            return Builder.ToString();
        }
    }
}
