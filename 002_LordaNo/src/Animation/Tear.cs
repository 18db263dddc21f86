/*
 * Builds a teardrop outline in a 0 to 100 box: two straight lines meet at a tip at 50, 0, and an
 * arc around a circle near the bottom closes the shape. Every measurement is derived from the
 * single Size percentage.
 */
using System.Collections.Generic;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System;

namespace LordaNo.Animation
{

	public class Tear : Shape
	{

		private Percent MySize = new Percent(50);

		public Tear() : base()
		{
		}

		public Tear(XmlNode N) : base(N)
		{
		}

		public Tear(Shape NewTear) : base(NewTear)
		{
		}

		public override LibraryItemTypes Type
		{
			get
			{
				return LibraryItemTypes.Tear;
			}
		}

		public override ILibraryItem Duplicate()
		{
			return new Tear(this);
		}

		public override HCImage GetEditorImage()
		{
			return ImageManager.Get("Tear");
		}

		public override List<ShapeElement> GetElements(double Ratio)
		{
			// With Size 50 the radius is 17, the circle centre sits at 50, 83 so its bottom
			// touches 100, and MyDegrees is 75; larger sizes widen the circle and lower MyDegrees.
			// Ratio is not used.
			int MyTopSize = 100 - (int)((int)Size * 0.35);
			int MyCircleSize = (int)((int)Size * 0.35);
			int MyDegrees = 90 - (int)((int)Size * 0.3);
			double MyRadians = MyDegrees * (System.Math.PI / 180);

			var MyPath = new List<ShapeElement>();

			// 4.71238898038469 is 1.5 pi, so the two points lie on the circle MyRadians either
			// side of its smallest-Y direction, where the tip lines join it.
			double X1 = 50 + MyCircleSize * System.Math.Cos(4.71238898038469 - MyRadians);
			double Y1 = MyTopSize + MyCircleSize * System.Math.Sin(4.71238898038469 - MyRadians);
			double X2 = 50 + MyCircleSize * System.Math.Cos(4.71238898038469 + MyRadians);
			double Y2 = MyTopSize + MyCircleSize * System.Math.Sin(4.71238898038469 + MyRadians);

			MyPath.Add(new ShapeLine(X1, Y1, 50, 0));
			MyPath.Add(new ShapeLine(50, 0, X2, Y2));
			// The arc starts at 270 plus MyDegrees and sweeps the rest of the circle, 360 minus
			// twice MyDegrees, which is 345 and 210 for Size 50.
			MyPath.Add(new ShapeArc(50 - MyCircleSize, MyTopSize - MyCircleSize, MyCircleSize * 2, MyCircleSize * 2, 270 + MyDegrees, 360 - MyDegrees - MyDegrees));
			MyPath.Add(new ShapeClose());

			return MyPath;
		}

		[Editable(Min = 1, Max = 99, Help = "~SizeHelp")]
		public Percent Size
		{
			get
			{
				return MySize;
			}
			set
			{
				if (MySize != value)
				{
					MySize = value;
					GlobalChange.ChangeValue(this, "Size");
				}
			}
		}

		protected internal override void LoadCustomValues(XmlNode N)
		{
			if (N["size"] != null)
			{
				MySize = new Percent(Tools.ToInt(N["size"].Value));
			}
		}

		protected internal override void CopyCustomValues(Shape NewShape)
		{
			var NewTear = (Tear)NewShape;
			MySize = NewTear.Size;
		}

		protected internal override string SaveCustomValues()
		{
			var S = new HCStringBuilder();
			S.Append(" size=\"" + Size + "\"");
			return S.ToString();
		}

	}
}
