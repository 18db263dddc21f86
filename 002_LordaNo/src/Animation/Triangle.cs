/*
 * Defines a triangle shape with a fixed outline that ignores the Ratio argument. Everything else,
 * including loading from XML and copying, comes from Shape through the matching base constructors.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
    public class Triangle : Shape
    {
        public Triangle() { }
        public Triangle(XmlNode N) : base(N) { }
        public Triangle(Shape NewTriangle) : base(NewTriangle) { }
        public override LibraryItemTypes Type { get { return LibraryItemTypes.Triangle; } }
        public override ILibraryItem Duplicate()
        {
            return new Triangle(this);
        }
        public override HCImage GetEditorImage()
        {
            return ImageManager.Get("Triangle");
        }
        /// <summary>
        /// Three line elements join (0,100), (50,0) and (100,100) in turn in a 0 to 100 space, and
        /// ShapeClose ends the outline.
        /// </summary>
        public override List<ShapeElement> GetElements(double Ratio)
        {
            List<ShapeElement> Ret = new List<ShapeElement>();

            Ret.Add(new ShapeLine(0, 100, 50, 0));
            Ret.Add(new ShapeLine(50, 0, 100, 100));
            Ret.Add(new ShapeLine(100, 100, 0, 100));
            Ret.Add(new ShapeClose());

            return Ret;
        }
    }
}
