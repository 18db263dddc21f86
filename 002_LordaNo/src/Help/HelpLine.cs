/*
 * Holds a help line's position, adjustment and selection flag read from optional XML attributes; x
 * and y default to 50, adjust to 0 and selected to false when absent, and all values are read-only
 * after construction.
 */
#region

using System;
using PeldeLia;
using PeldeLia.Xml;

#endregion

namespace LordaNo.Help
{
	/// <summary>
	/// A help line with text and an icon
	/// </summary>
	internal class HelpLine
	{
		private Double MyAdjust;

		private Boolean MySelected;

		private Double MyX = 50;
		private Double MyY = 50;

		/// <summary>
		/// The regular constructor
		/// </summary>
		public HelpLine(XmlNode N)
		{
			if (null != N["x"]) {
				MyX = Tools.ToDouble(N["x"].Value);
			}

			if (null != N["y"]) {
				MyY = Tools.ToDouble(N["y"].Value);
			}

			if (null != N["adjust"]) {
				MyAdjust = Tools.ToDouble(N["adjust"].Value);
			}

			// Convert.ToBoolean throws on anything other than "true" or "false".
			if (null != N["selected"]) {
				MySelected = Convert.ToBoolean(N["selected"].Value);
			}
		}

		public Double X
		{
			get { return MyX; }
		}

		public Double Y
		{
			get { return MyY; }
		}

		public Boolean Selected
		{
			get { return MySelected; }
		}

		public Double Adjust
		{
			get { return MyAdjust; }
		}
	}
}
