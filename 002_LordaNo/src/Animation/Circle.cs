/*
 * Defines a circle shape as a closed path in a 100 by 100 coordinate box, adding no settings of
 * its own to the Shape base.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
    public class Circle : Shape
    {
        public Circle()
        {
        }

        public Circle(XmlNode N)
            : base(N)
        {
        }

        public Circle(Shape NewShape)
            : base(NewShape)
        {
        }

        public override LibraryItemTypes Type
        {
            get { return LibraryItemTypes.Circle; }
        }

        public override ILibraryItem Duplicate()
        {
            return new Circle(this);
        }

        public override HCImage GetEditorImage()
        {
            return ImageManager.Get("Circle");
        }

        /// <summary>
        /// Two arcs over the whole box, starting at 0 and at 180 with a span of 180 each, form one
        /// closed outline. Ratio is not used.
        /// </summary>
        public override List<ShapeElement> GetElements(double Ratio)
        {
            List<ShapeElement> Elements = new List<ShapeElement>();
            Elements.Add(new ShapeArc(0, 0, 100, 100, 0, 180));
            Elements.Add(new ShapeArc(0, 0, 100, 100, 180, 180));
            Elements.Add(new ShapeClose());
            return Elements;
        }
    }
}
