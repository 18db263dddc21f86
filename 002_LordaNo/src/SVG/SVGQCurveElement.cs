/*
 * Holds one quadratic Bézier path segment as a flat list of points, read back through Count and
 * the indexer. The numeric constructor stores the control point and then the end point. The string
 * constructors take a command token followed by coordinate pairs, and a lowercase command marks
 * the points as relative.
 */
using System;
using System.Collections.Generic;
using PeldeLia;

namespace LordaNo.SVG
{
	internal class SVGQCurveElement : ISVGElement
	{
		private List<HCPointD> MyPoints = new List<HCPointD>();
		private bool MyRelative;
		private bool MyShort;

		public SVGQCurveElement(double NewX, double NewY, double NewX1, double NewY1)
		{
			// The control point goes in first so that index 0 is the control point and index 1 is
			// the end point; both are narrowed to float.
			MyPoints.Add(new HCPointD((float)NewX1, (float)NewY1));
			MyPoints.Add(new HCPointD((float)NewX, (float)NewY));
		}

		public SVGQCurveElement(List<string> Values, bool NewShort)
		{
			MyShort = NewShort;
			MyRelative = char.IsLower(Values[0][0]);
			// Values are read in pairs after the command token, and an unpaired trailing value is
			// dropped: ["q","1","2","3","4","5"] gives (1,2) and (3,4), and "5" is ignored.
			for (int a = 1; a < Values.Count - 1; a += 2)
				MyPoints.Add(new HCPointD((float)Tools.ToDouble(Values[a]), (float)Tools.ToDouble(Values[a + 1])));
		}

		/// <summary>
		/// Leaves MyShort false, so IsShorthand reports false.
		/// </summary>
		public SVGQCurveElement(List<string> Values)
		{
			MyRelative = char.IsLower(Values[0][0]);
			for (int a = 1; a < Values.Count - 1; a += 2)
				MyPoints.Add(new HCPointD((float)Tools.ToDouble(Values[a]), (float)Tools.ToDouble(Values[a + 1])));
		}

		public bool IsShorthand
		{
			get
			{
				return MyShort;
			}
		}

		#region ISVGElement Members

		public bool Relative
		{
			get
			{
				return MyRelative;
			}
		}

		public SVGElementTypes Type
		{
			get
			{
				return SVGElementTypes.QCurve;
			}
		}

		public int Count
		{
			get
			{
				return MyPoints.Count;
			}
		}

		public HCPointD this[int Index]
		{
			get
			{
				return MyPoints[Index];
			}
		}

		#endregion
	}
}
