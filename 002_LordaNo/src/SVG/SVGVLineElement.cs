/*
 * Holds the single Y value of a vertical line path segment, read from the token after the command;
 * a lowercase command makes it relative. The numeric constructor leaves it absolute.
 */
using System;
using System.Collections.Generic;
using PeldeLia;

namespace LordaNo.SVG
{
	internal class SVGVLineElement : ISVGElement
	{
		private double MyY;
		private bool MyRelative;

		public SVGVLineElement(List<string> Values)
		{
			MyRelative = char.IsLower(Values[0][0]);
			// A command with no value leaves Y at 0.
			if (Values.Count > 1)
				MyY = Tools.ToDouble(Values[1]);
		}

		public SVGVLineElement(double NewY)
		{
			MyY = NewY;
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
				return SVGElementTypes.VLine;
			}
		}

		public double Y
		{
			get
			{
				return MyY;
			}
		}


		#endregion
	}
}
