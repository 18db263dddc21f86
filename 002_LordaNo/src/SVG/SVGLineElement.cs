/*
 * Holds a line path command as a list of points. Values[0] is the command letter, and a lowercase
 * letter marks the command as relative. The tokens after it are read in x,y pairs.
 */
using System;
using System.Collections.Generic;
using PeldeLia;

namespace LordaNo.SVG
{
	class SVGLineElement : ISVGElement
	{
		private bool MyRelative;
		private List<HCPointD> MyPoints = new List<HCPointD>();

		public SVGLineElement(List<string> Values)
		{
			MyRelative = char.IsLower(Values[0][0]);
			double x = 0, y = 0;
			int i = 1;
			// Reading stops at the first missing token, so a trailing odd value is dropped. For
			// example, ["L","1","2","3"] gives the single point (1,2).
			while (true)
			{
                if (Values.Count > i)
                {
                    x = Tools.ToDouble(Values[i]);
                }
                else
                {
                    break;
                }
                if (Values.Count > i + 1)
                {
                    y = Tools.ToDouble(Values[i + 1]);
                }
                else
                {
                    break;
                }
				// Coordinates are narrowed to float when the point is stored.
				MyPoints.Add(new HCPointD((float)x, (float)y));
				i += 2;
			}
		}

		/// <summary>
		/// This constructor leaves Relative false.
		/// </summary>
		public SVGLineElement(double NewX, double NewY)
		{
			MyPoints.Add(new HCPointD((float)NewX, (float)NewY));
		}

		public bool Relative
		{
			get { return MyRelative; }
		}

		public SVGElementTypes Type
		{
			get { return SVGElementTypes.Line; }
		}

		public int Count
		{
			get { return MyPoints.Count; }
		}

		public HCPointD this[int Index]
		{
			get { return MyPoints[Index]; }
		}


	}
}
