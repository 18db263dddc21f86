/*
 * Defines a rectangle shape whose outline is the four edges of a square in a 0–100 coordinate
 * space; loading and copying go to Shape.
 */
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System.Collections.Generic;

namespace LordaNo.Animation
{
	public class Box : Shape
	{
		public Box()
		{
		}

		public Box(XmlNode N) : base(N)
		{
		}

		public Box(Shape NewShape) : base(NewShape)
		{
		}

		public override LibraryItemTypes Type
		{
			get
			{
				return LibraryItemTypes.Box;
			}
		}

		public override ILibraryItem Duplicate()
		{
			return new Box(this);
		}

		public override HCImage GetEditorImage()
		{
			return ImageManager.Get("Rectangle");
		}

		/// <summary>
		/// Ratio is not used. The lines run (0,0)→(100,0)→(100,100)→(0,100)→(0,0), each starting
		/// where the last ended, and a ShapeClose ends the path.
		/// </summary>
		public override List<ShapeElement> GetElements(double Ratio)
		{
			List<ShapeElement> list = new List<ShapeElement>();
			list.Add(new ShapeLine(0.0, 0.0, 100.0, 0.0));
			list.Add(new ShapeLine(100.0, 0.0, 100.0, 100.0));
			list.Add(new ShapeLine(100.0, 100.0, 0.0, 100.0));
			list.Add(new ShapeLine(0.0, 100.0, 0.0, 0.0));
			list.Add(default(ShapeClose));
			return list;
		}
	}
}
