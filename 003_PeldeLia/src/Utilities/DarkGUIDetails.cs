/*
 * Dark theme that overrides the light defaults of GUIDetails by reversing the ramp that GetColor
 * walks. BottomColor is white, MidColor is light gray and TopColor is near-black, so low indices
 * come out light and high indices dark, and Lighten negates its amount to match. The adjust colors
 * swap ends compared with the base, and the tint ramp tops out at the light MidColor.
 */
namespace PeldeLia.Utilities
{
	internal class DarkGUIDetails : GUIDetails
	{
		private static HCColor MyDarkInfo = new HCColor(230,Art.Adjust(IconColors.Red,-120));

		public DarkGUIDetails()
		{

		}

		public override int Lighten(int Amount)
		{
			// Negated so that an amount that lightens under the base theme still moves toward the
			// light end of this reversed ramp.
			return -Amount;
		}

		public override HCColor Border
		{
			get
			{
				return HCColors.Black;
			}
		}

		public override HCBrush PanelActiveTextBrush
		{
			get
			{
				return HCBrush.White;
			}
		}

		public override HCColor Input
		{
			get
			{
				return new HCColor(245,245,245);
			}
		}

		public override HCColor OverText
		{
			get
			{
				return HCColors.White;
			}
		}

		public override HCColor Info
		{
			get
			{
				return MyDarkInfo;
			}
		}

        private HCColor MyMidColor = new HCColor(200,200,200);
        public override HCColor MidColor
		{
			get
			{
				return MyMidColor;
			}
		}

        private HCColor MyBottomColor = new HCColor(20,20,0);
        /// <summary>
        /// TopColor returns this (20,20,0) field, so GetColor(255) yields that near-black color.
        /// </summary>
        public override HCColor TopColor
		{
			get
			{
				return MyBottomColor;
			}
		}

		public override HCColor BottomColor
		{
			get
			{
				return HCColors.White;
			}
		}

        private HCColor MyHighlight = IconColors.DarkBlue;
        public override HCColor Highlight
		{
			get
			{
				return MyHighlight;
			}
		}

        private HCColor MyDarkFocus = IconColors.Blue;
        public override HCColor Focus
		{
			get
			{
				return MyDarkFocus;
			}
		}

        private HCColor MyDarkOver = IconColors.LightBlue;
        public override HCColor Over
		{
			get
			{
				return MyDarkOver;
			}
		}

        public override HCColor TopTintColor
		{
			get
			{
				return MyMidColor;
			}
		}
		public override HCColor BottomAdjustColor
		{
			get
			{
				// The four-argument HCColor takes alpha first, so this is translucent white at
				// alpha 100, the reverse of the base bottom end.
				return new HCColor(100,255,255,255);
			}
		}
		public override HCColor TopAdjustColor
		{
			get
			{
				return new HCColor(100,0,0,0);
			}
		}
		public override HCColor BottomShadowColor
		{
			get
			{
				return HCColors.Black;
			}
		}

	}
}
