/*
 * Defines a ring slice in a 100 by 100 box from an inner radius percentage, a start angle and a
 * sweep angle. All three are editable with change notification and stored as the innerradius,
 * startangle and sweepangle attributes. GetElements turns them into one closed path of two
 * straight edges and two arcs.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

using LordaNo.CustomValues;

namespace LordaNo.Animation
{
    public class DonutSegment : Shape
    {
        private int MyStartAngle = 0;
        private Percent MyInnerRadius = new Percent(50); // 1 - 99
        private int MySweepAngle = 90; // 1 - 359

        public DonutSegment()
        {
        }

        public DonutSegment(XmlNode N)
            : base(N)
        {
        }

        public DonutSegment(Shape NewShape)
            : base(NewShape)
        {
        }

        public override LibraryItemTypes Type
        {
            get { return LibraryItemTypes.DonutSegment; }
        }

        public override ILibraryItem Duplicate()
        {
            return new DonutSegment(this);
        }

        public override HCImage GetEditorImage()
        {
            return ImageManager.Get("DonutSegment");
        }

        public override List<ShapeElement> GetElements(double Ratio)
        {
            List<ShapeElement> Elements = new List<ShapeElement>();

            // Unlike Donut, this half is used directly as the inner radius around the center
            // (50,50), so 50 gives an inner radius of 25 against the outer 50.
            int InnerOffset = (int)InnerRadius / 2;

            double CenterX, CenterY, LineX, LineY, InnerX, InnerY, LineInnerX, LineInnerY;
            // Adding 270 shifts the zero point. StartAngle 0 gives BaseAngle 270, whose cosine of
            // 0 and sine of -1 place the start at (50,0), the top middle of the box; a StartAngle
            // of 360 wraps to the same point.
            int BaseAngle = (StartAngle + 270) % 360;
            double StartAngleRad = BaseAngle * (Math.PI / 180.0);
            double LineRad = SweepAngle * (Math.PI / 180.0);
            // CenterX and CenterY are the outer start point and LineX and LineY the outer end; the
            // Inner pairs are the same two angles on the inner circle. With StartAngle 0,
            // SweepAngle 90 and InnerRadius 50, the outer start is (50,0), the outer end (100,50),
            // the inner start (50,25) and the inner end (75,50).
            CenterX = 50.0 + 50.0 * Math.Cos(StartAngleRad);
            CenterY = 50.0 + 50.0 * Math.Sin(StartAngleRad);
            LineX = 50.0 + 50.0 * Math.Cos(StartAngleRad + LineRad);
            LineY = 50.0 + 50.0 * Math.Sin(StartAngleRad + LineRad);
            InnerX = 50.0 + InnerOffset * Math.Cos(StartAngleRad);
            InnerY = 50.0 + InnerOffset * Math.Sin(StartAngleRad);
            LineInnerX = 50.0 + InnerOffset * Math.Cos(StartAngleRad + LineRad);
            LineInnerY = 50.0 + InnerOffset * Math.Sin(StartAngleRad + LineRad);

            // Each edge starts where the previous one ended. The path goes from the outer end in
            // to the inner end, runs the inner arc backwards by a negative sweep to the inner
            // start, goes out to the outer start, then follows the outer arc forward to the outer
            // end before closing.
            Elements.Add(new ShapeLine(LineX, LineY, LineInnerX, LineInnerY));
            Elements.Add(new ShapeArc(50 - InnerOffset, 50 - InnerOffset, InnerOffset + InnerOffset, InnerOffset + InnerOffset, BaseAngle + SweepAngle, -SweepAngle));
            Elements.Add(new ShapeLine(InnerX, InnerY, CenterX, CenterY));
            Elements.Add(new ShapeArc(0, 0, 100, 100, BaseAngle, SweepAngle));
            Elements.Add(new ShapeClose());

            return Elements;
        }

        [Editable(Min = 1, Max = 99, Help = "~InnerRadiusHelp")]
        public Percent InnerRadius
        {
            get { return MyInnerRadius; }
            set
            {
                if (MyInnerRadius != value)
                {
                    MyInnerRadius = value;
                    GlobalChange.ChangeValue(this, "InnerRadius");
                }
            }
        }

        /// <summary>
        /// The editor accepts 0 to 360, and 360 draws the same as 0 because of the modulo in
        /// GetElements.
        /// </summary>
        [Editable(Min = 0, Max = 360, Help = "~StartAngleHelp")]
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

        [Editable(Min = 1, Max = 359, Help = "~SweepAngleHelp")]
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

        /// <summary>
        /// Any missing attribute keeps its default of 50, 0 or 90.
        /// </summary>
        protected internal override void LoadCustomValues(XmlNode N)
        {
            if (N["innerradius"] != null) MyInnerRadius = new Percent(Tools.ToInt(N["innerradius"].Value));
            if (N["startangle"] != null) MyStartAngle = Tools.ToInt(N["startangle"].Value);
            if (N["sweepangle"] != null) MySweepAngle = Tools.ToInt(N["sweepangle"].Value);
        }

        /// <summary>
        /// The shape passed in must be a DonutSegment, or the cast throws InvalidCastException.
        /// </summary>
        protected internal override void CopyCustomValues(Shape NewShape)
        {
            DonutSegment D = (DonutSegment)NewShape;
            MyInnerRadius = D.InnerRadius;
            MyStartAngle = D.StartAngle;
            MySweepAngle = D.SweepAngle;
        }

        protected internal override string SaveCustomValues()
        {
            HCStringBuilder Out = new HCStringBuilder();
            Out.Append(" innerradius=\"" + InnerRadius + "\"");
            Out.Append(" startangle=\"" + StartAngle + "\"");
            Out.Append(" sweepangle=\"" + SweepAngle + "\"");
            return Out.ToString();
        }
    }
}
