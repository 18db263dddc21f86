/*
 * Defines a ring shape as two closed circles in a 100 by 100 box. The inner circle is sized by an
 * editable InnerRadius percentage, which is read, copied and written as the innerradius attribute.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

using LordaNo.CustomValues;

namespace LordaNo.Animation
{
    public class Donut : Shape
    {
        /// <summary>
        /// The default of 50 gives an inner circle half the outer diameter.
        /// </summary>
        private Percent MyInnerRadius = new Percent(50); // 1 - 99

        public Donut()
        {
        }

        public Donut(XmlNode N)
            : base(N)
        {
        }

        public Donut(Shape NewShape)
            : base(NewShape)
        {
        }

        public override LibraryItemTypes Type
        {
            get { return LibraryItemTypes.Donut; }
        }

        public override ILibraryItem Duplicate()
        {
            return new Donut(this);
        }

        public override HCImage GetEditorImage()
        {
            return ImageManager.Get("Donut");
        }

        /// <summary>
        /// InnerRadius is cast to int and halved with integer division, and the inner circle is
        /// inset by 50 minus that. A value of 50 gives an inset of 25 and a 50-wide inner circle;
        /// 99 halves to 49, giving an inset of 1 and a 98-wide circle. The outer and inner outlines
        /// are each closed separately, and Ratio is not used.
        /// </summary>
        public override List<ShapeElement> GetElements(double Ratio)
        {
            List<ShapeElement> Elements = new List<ShapeElement>();
            int InnerOffset = 50 - (int)InnerRadius / 2;
            Elements.Add(new ShapeArc(0, 0, 100, 100, 0, 180));
            Elements.Add(new ShapeArc(0, 0, 100, 100, 180, 180));
            Elements.Add(new ShapeClose());
            Elements.Add(new ShapeArc(InnerOffset, InnerOffset, 100 - InnerOffset - InnerOffset, 100 - InnerOffset - InnerOffset, 0, 180));
            Elements.Add(new ShapeArc(InnerOffset, InnerOffset, 100 - InnerOffset - InnerOffset, 100 - InnerOffset - InnerOffset, 180, 180));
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
        /// Without the attribute the default of 50 stays.
        /// </summary>
        protected internal override void LoadCustomValues(XmlNode N)
        {
            if (N["innerradius"] != null) MyInnerRadius = new Percent(Tools.ToInt(N["innerradius"].Value));
        }

        /// <summary>
        /// The shape passed in must be a Donut, or the cast throws InvalidCastException.
        /// </summary>
        protected internal override void CopyCustomValues(Shape NewShape)
        {
            Donut D = (Donut)NewShape;
            MyInnerRadius = D.InnerRadius;
        }

        protected internal override string SaveCustomValues()
        {
            HCStringBuilder Out = new HCStringBuilder();
            Out.Append(" innerradius=\"" + InnerRadius + "\"");
            return Out.ToString();
        }
    }
}
