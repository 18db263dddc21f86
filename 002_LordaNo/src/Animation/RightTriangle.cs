/*
 * Supplies a fixed right triangle on the 0 to 100 grid with its right angle at (0, 100). It adds
 * no custom values.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
   public class RightTriangle : Shape
   {
        public RightTriangle()
        {
        }
        public RightTriangle(XmlNode N)
            : base(N)
        {
        }
        public RightTriangle(Shape NewShape)
            : base(NewShape)
        {
        }
		public override LibraryItemTypes Type { get { return LibraryItemTypes.RightTriangle; } }
		public override ILibraryItem Duplicate() { return new RightTriangle(this); }
        public override HCImage GetEditorImage() {return ImageManager.Get("RightTriangle"); }
        /// <summary>
        /// Ratio is not used, so the outline is the same at any aspect ratio. The hypotenuse runs
        /// from (0,0) to (100,100).
        /// </summary>
        public override List<ShapeElement> GetElements(double Ratio)
       {
            List<ShapeElement> Points=new List<ShapeElement>();
            Points.Add(new ShapeLine(0, 0, 100, 100));
            Points.Add(new ShapeLine(100, 100, 0, 100));
            Points.Add(new ShapeLine(0, 100, 0, 0));
            Points.Add(new ShapeClose());
            return Points;
         }
   }
}
