/*
 * Builds a star outline centred on 50, 50 in a 0 to 100 box as pairs of lines that alternate
 * between outer and inner points, followed by a close marker. The point count and both radii live
 * in private fields reached through editable properties that report changes. Loading, copying and
 * saving set or write all three fields directly.
 */
using System.Collections.Generic;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System;

namespace LordaNo.Animation
{
	public class Star : Shape
	{

		private int MyPoints = 5;
		private Percent MyLargeRadius = new Percent(100);
		private Percent MySmallRadius = new Percent(50);

		public Star() : base()
		{
		}

		public Star(XmlNode N) : base(N)
		{
		}

		public Star(Shape NewShape) : base(NewShape)
		{
		}

		public override LibraryItemTypes Type
		{
			get
			{
				return LibraryItemTypes.Star;
			}
		}

		public override ILibraryItem Duplicate()
		{
			return new Star(this);
		}

		public override HCImage GetEditorImage()
		{
			return ImageManager.Get("Star");
		}

		public override List<ShapeElement> GetElements(double Ratio)
		{
			var MyPath = new List<ShapeElement>();

			int X1, Y1, X2, Y2, X3, Y3;

			// Each radius is half its percentage, truncated by integer division, so a LargeRadius
			// of 100 reaches the box edge at 50 and a SmallRadius of 25 gives 12. Ratio is not
			// used.
			int MyInner = (int)SmallRadius / 2;
			int MyOuter = (int)LargeRadius / 2;

			double MyShift = System.Math.PI * 2 / MyPoints;
			double MyAngle = 0;

	        for (int MyCounter = 0; MyCounter < MyPoints; MyCounter++)
			{
				// Starting at 1.5 pi puts the first outer point at the smallest Y. With 5 points
				// and radii 100 and 50 the step is 72 degrees, and the first pass goes from 50, 0
				// through an inner point 36 degrees on at radius 25 to the next outer point near
				// 98, 35.
				MyAngle = MyCounter * MyShift + System.Math.PI * 1.5;
				X1 = 50 + Tools.RoundDouble(MyOuter * System.Math.Cos(MyAngle));
				Y1 = 50 + Tools.RoundDouble(MyOuter * System.Math.Sin(MyAngle));
				X2 = 50 + Tools.RoundDouble(MyInner * System.Math.Cos(MyAngle + MyShift / 2));
				Y2 = 50 + Tools.RoundDouble(MyInner * System.Math.Sin(MyAngle + MyShift / 2));
				X3 = 50 + Tools.RoundDouble(MyOuter * System.Math.Cos(MyAngle + MyShift));
                Y3 = 50 + Tools.RoundDouble(MyOuter * System.Math.Sin(MyAngle + MyShift));

				MyPath.Add(new ShapeLine(X1, Y1, X2, Y2));
				MyPath.Add(new ShapeLine(X2, Y2, X3, Y3));
			}

			MyPath.Add(new ShapeClose());

			return MyPath;
		}

		[Editable(Min = 3, Max = 40, Help = "~PointsHelp")]
		public int Points
		{
			get
			{
				return MyPoints;
			}
			set
			{
				if (MyPoints != value)
				{
					MyPoints = value;
					GlobalChange.ChangeValue(this, "Points");
				}
			}
		}

		[Editable(Min = 10, Max = 100, Help = "~SmallRadiusHelp")]
		public Percent SmallRadius
		{
			get
			{
				return MySmallRadius;
			}
			set
			{
				if (MySmallRadius != value)
				{
					MySmallRadius = value;
					GlobalChange.ChangeValue(this, "SmallRadius");
				}
			}
		}

		[Editable(Min = 10, Max = 100, Help = "~LargeRadiusHelp")]
		public Percent LargeRadius
		{
			get
			{
				return MyLargeRadius;
			}
			set
			{
				if (MyLargeRadius != value)
				{
					MyLargeRadius = value;
					GlobalChange.ChangeValue(this, "LargeRadius");
				}
			}
		}

		protected internal override void LoadCustomValues(XmlNode N)
		{
			// Each attribute is optional, and a missing one keeps the current value.
			if (N["points"] != null)
			{
				MyPoints = Tools.ToInt(N["points"].Value);
			}
			if (N["smallradius"] != null)
			{
				MySmallRadius = new Percent(Tools.ToInt(N["smallradius"].Value));
			}
			if (N["largeradius"] != null)
			{
				MyLargeRadius = new Percent(Tools.ToInt(N["largeradius"].Value));
			}
		}

		protected internal override void CopyCustomValues(Shape NewShape)
		{
			var NewStar = (Star)NewShape;
			MyPoints = NewStar.Points;
			MyLargeRadius = NewStar.LargeRadius;
			MySmallRadius = NewStar.SmallRadius;
		}

		protected internal override string SaveCustomValues()
		{
			var S = new HCStringBuilder();
			// All three values are always written, defaults included.
			S.Append(" points=\"" + Points + "\"");
			S.Append(" smallradius=\"" + SmallRadius + "\"");
			S.Append(" largeradius=\"" + LargeRadius + "\"");
			return S.ToString();
		}

	}

}
