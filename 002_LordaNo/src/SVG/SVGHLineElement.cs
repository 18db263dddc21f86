/*
 * Holds one horizontal-line path command: its x value and whether the command letter was
 * lowercase, which marks it as relative.
 */
using System;
using System.Collections.Generic;
using PeldeLia;

namespace LordaNo.SVG
{
	class SVGHLineElement : ISVGElement
	{
		private double MyX;
		private bool MyRelative;

		public SVGHLineElement(List<string> Values)
		{
			MyRelative =char.IsLower( Values[0][0]);
            // With only the command letter present, X stays 0.
            if (Values.Count > 1)
            {
                MyX = Tools.ToDouble(Values[1]);
            }
		}

		/// <summary>
		/// This constructor leaves Relative false.
		/// </summary>
		public SVGHLineElement(double NewX)
		{
			MyX = NewX;
		}

		public bool Relative
		{
			get { return MyRelative; }
		}

		public SVGElementTypes Type
		{
			get { return SVGElementTypes.HLine; }
		}

		public double X
		{
			get { return MyX; }
		}


	}
}
