/*
 * Supplies the light theme's colors and lazily created brushes and pens for drawing the UI, with
 * virtual color properties that a subclass such as DarkGUIDetails overrides to re-theme everything
 * built on them. Most shades come from GetColor, which maps an index of 0–255 onto a two-segment
 * ramp BottomColor → MidColor → TopColor. GetTintColor, GetShadowColor and GetAdjustColor each do
 * one linear blend, alpha included, between their own Bottom/Top pair. Brushes and pens are built
 * on first request and then kept, in a per-instance field or a dictionary keyed by index, so an
 * instance hands back the same object for the same request.
 */
using System;
using System.Collections.Generic;

namespace PeldeLia.Utilities
{
	public class GUIDetails
	{
        /// <summary>
        /// Per-index caches filled by the Get*Brush and Get*Pen methods; entries are never removed,
        /// so each distinct index requested keeps one object for the life of this instance.
        /// </summary>
        private Dictionary<int,HCBrush> MyBrushes = new Dictionary<int, HCBrush>();
        private Dictionary<int,HCBrush> MyDisabledBrushes = new Dictionary<int, HCBrush>();
        private Dictionary<int,HCPen> MyPens = new Dictionary<int, HCPen>();
        private Dictionary<int,HCBrush> MyTintBrushes = new Dictionary<int, HCBrush>();
        private Dictionary<int,HCBrush> MyShadowBrushes = new Dictionary<int, HCBrush>();
        private Dictionary<int,HCPen> MyShadowPens = new Dictionary<int, HCPen>();
        private Dictionary<int,HCBrush> MyAdjustBrushes = new Dictionary<int, HCBrush>();
        private Dictionary<int,HCPen> MyAdjustPens = new Dictionary<int, HCPen>();

		public GUIDetails()
		{

		}

		/// <summary>
		/// The base theme returns the amount unchanged; DarkGUIDetails negates it.
		/// </summary>
		public virtual int Lighten(int Amount)
		{
			return Amount;
		}

		/// <summary>
		/// Base ramp midpoint; GetColor lands on exactly this gray at index 128.
		/// </summary>
		private HCColor MyMidColor = new HCColor(128,128,128);
		/// <summary>
		/// Shadow ramp ends, alpha first as GetShadowColor's blend shows: black at alpha 150 for
		/// index 0, fading to black at alpha 20 for index 255.
		/// </summary>
		private HCColor MyBottomShadowColor = new HCColor(150,0,0,0);
		private HCColor MyTopShadowColor = new HCColor(20,0,0,0);
		/// <summary>
		/// Adjust ramp runs from translucent black at index 0 to translucent white at index 255,
		/// both at alpha 100.
		/// </summary>
		private HCColor MyBottomAdjustColor = new HCColor(100,0,0,0);
		private HCColor MyTopAdjustColor = new HCColor(100,255,255,255);
		private HCColor MyHighlight =IconColors.DarkBlue;
		private HCColor MyLightFocus = IconColors.Blue;
		private HCColor MyLightOver = IconColors.LightBlue;
		private HCColor MyPress =IconColors.Red;
		private HCColor MyCarot =IconColors.Red;
		private HCColor MyInput = HCColors.White;
		private HCColor MyInputText = HCColors.Black;
		private HCColor MyOverText = HCColors.White;
		private HCColor MyHighlightText = HCColors.White;
        private HCColor MyInfo = new HCColor(235, Art.Adjust(IconColors.LightYellow, 80));
		private HCColor MyBorder = new HCColor(140,140,140);
		/// <summary>
		/// Width shared by the grab pens; HiddenGrabPen uses twice this.
		/// </summary>
		private float GrabPenWidth = 1f;

		public virtual HCColor Border
		{
			get
			{
				return MyBorder;
			}
		}
		public virtual HCColor Focus
		{
			get
			{
				return MyLightFocus;
			}
		}
		public virtual HCColor Over
		{
			get
			{
				return MyLightOver;
			}
		}
		/// <summary>
		/// Created on first read and then reused; the same null-check pattern backs every cached
		/// brush and pen below.
		/// </summary>
		private HCBrush MyPressBrush;

		public virtual HCBrush PressBrush
		{
			get
			{
				if(MyPressBrush == null)
				{
					MyPressBrush = new HCBrush(MyPress);
				}
				return MyPressBrush;
			}
		}
		public virtual HCBrush PanelActiveTextBrush
		{
			get
			{
				return GetBrush(255);
			}
		}
		public virtual HCBrush PanelInactiveTextBrush
		{
			get
			{
				return GetBrush(0);
			}
		}

		/// <summary>
		/// Goes through ArtColors.CurrentGUI rather than this instance, so the pen comes from
		/// whichever GUIDetails that returns, at ramp index 180.
		/// </summary>
		public HCPen BorderPen
		{
			get
			{
				return ArtColors.CurrentGUI.GetPen(180);
			}
		}

		private HCPen MyInputFocusEdgePen;
		public HCPen InputFocusEdgePen
		{
			get
			{
				if(MyInputFocusEdgePen == null)
				{
					// Built from the virtual Focus at first read, so a subclass override is
					// captured then; later reads return the same pen even if Focus would now give
					// another color.
					MyInputFocusEdgePen = new HCPen(Focus,2);
				}
				return MyInputFocusEdgePen;
			}
		}
		private HCPen MyInputOverEdgePen;
		public HCPen InputOverEdgePen
		{
			get
			{
				if(MyInputOverEdgePen == null)
				{
					MyInputOverEdgePen = new HCPen(Over,2);
				}
				return MyInputOverEdgePen;
			}
		}
		private HCPen MyGrabPen2;
		private HCPen MyGrabPen;
		private HCPen MyLightGrabPen;
		private HCPen MyHiddenGrabPen;
		private HCPen MyBackGrabPen;
		private HCPen MyLoopPen;
		private HCPen MyHighlightLoopPen;
		private HCPen MyNormalPlayPen;
		private HCPen MyHighlightTransitionPen;
		private HCPen MyTransitionPen;
		private HCPen MyNarrowLoopPen;
		private HCPen MyNarrowHighlightLoopPen;
		private HCPen MyNarrowNormalPlayPen;
        private HCPen MyNarrowHighlightTransitionPen;
		private HCPen MyNarrowTransitionPen;
        private HCPen MyHighlightSoundWavePen;
        private HCPen MySoundWavePen;
		public HCPen LoopPen
		{
			get
			{
				if(MyLoopPen == null)
				{
					// Index 20 sits near the BottomColor end: weight 20/128 = 0.15625 gives
					// (20,20,20) here, and 255 + round(−55 × 0.15625) = 246 under DarkGUIDetails.
					MyLoopPen = new HCPen(GetColor(20),2);
					MyLoopPen.DashStyle = BorderTypes.Dotted;
				}
				return MyLoopPen;
			}
		}
		public HCPen NarrowLoopPen
		{
			get
			{
				if(MyNarrowLoopPen == null)
				{
					MyNarrowLoopPen = new HCPen(GetColor(20),1);
					MyNarrowLoopPen.DashStyle = BorderTypes.Dotted;
				}
				return MyNarrowLoopPen;
			}
		}
		public HCPen HighlightLoopPen
		{
			get
			{
				if(MyHighlightLoopPen == null)
				{
					MyHighlightLoopPen = new HCPen(Highlight,2);
					MyHighlightLoopPen.DashStyle = BorderTypes.Dotted;
				}
				return MyHighlightLoopPen;
			}
		}
		public HCPen TransitionPen
		{
			get
			{
				if(MyTransitionPen == null)
				{
					// Index 0 is exactly BottomColor, so the transition pens are black in the base
					// theme and white under DarkGUIDetails.
					MyTransitionPen = new HCPen(GetColor(0),3);
				}
				return MyTransitionPen;
			}
		}
		public HCPen HighlightTransitionPen
		{
			get
			{
				if(MyHighlightTransitionPen == null)
				{
					MyHighlightTransitionPen = new HCPen(Highlight,3);
				}
				return MyHighlightTransitionPen;
			}
		}
		public HCPen NarrowHighlightLoopPen
		{
			get
			{
				if(MyNarrowHighlightLoopPen == null)
				{
					MyNarrowHighlightLoopPen = new HCPen(Highlight,1);
					MyNarrowHighlightLoopPen.DashStyle = BorderTypes.Dotted;
				}
				return MyNarrowHighlightLoopPen;
			}
		}
		public HCPen NarrowTransitionPen
		{
			get
			{
				if(MyNarrowTransitionPen == null)
				{
					MyNarrowTransitionPen = new HCPen(GetColor(0),1);
				}
				return MyNarrowTransitionPen;
			}
		}
		public HCPen NarrowHighlightTransitionPen
		{
			get
			{
				if(MyNarrowHighlightTransitionPen == null)
				{
					MyNarrowHighlightTransitionPen = new HCPen(Highlight,1);
				}
				return MyNarrowHighlightTransitionPen;
			}
		}
		public HCPen SoundWavePen
		{
			get
			{
				if(MySoundWavePen == null)
				{
					MySoundWavePen = new HCPen(GetColor(0),1);
				}
				return MySoundWavePen;
			}
		}
        public HCPen HighlightSoundWavePen
        {
            get
            {
                if (MyHighlightSoundWavePen == null)
                {
                    MyHighlightSoundWavePen = new HCPen(Highlight, 1);
                }
                return MyHighlightSoundWavePen;
            }
        }
		public HCPen NormalPlayPen
		{
			get
			{
				if(MyNormalPlayPen == null)
				{
					// Index 60 gives (60,60,60) in the base theme: weight 60/128 = 0.46875, and
					// 128 × 0.46875 = 60.
					MyNormalPlayPen = new HCPen(GetColor(60),2);
					MyNormalPlayPen.DashStyle = BorderTypes.Dotted;
				}
				return MyNormalPlayPen;
			}
		}
		public HCPen NarrowNormalPlayPen
		{
			get
			{
				if(MyNarrowNormalPlayPen == null)
				{
					MyNarrowNormalPlayPen = new HCPen(GetColor(60),1);
					MyNarrowNormalPlayPen.DashStyle = BorderTypes.Dotted;
				}
				return MyNarrowNormalPlayPen;
			}
		}
		public HCPen GrabPen
		{
			get
			{
				if(MyGrabPen == null)
				{
					// GrabColor is virtual, so overriding it recolors this pen, GrabBrush and
					// LightGrabPen together; GrabPen2 and HiddenGrabPen use fixed icon colors
					// instead.
					MyGrabPen = new HCPen(GrabColor,GrabPenWidth);
					MyGrabPen.DashStyle = BorderTypes.Dashed;
				}
				return MyGrabPen;
			}
		}
		public HCPen GrabPen2
		{
			get
			{
				if(MyGrabPen2 == null)
				{
					MyGrabPen2 = new HCPen(IconColors.Red,GrabPenWidth);
					MyGrabPen2.DashStyle = BorderTypes.Dashed;
				}
				return MyGrabPen2;
			}
		}
		public HCPen LightGrabPen
		{
			get
			{
				if(MyLightGrabPen == null)
				{
					// The same GrabColor wrapped with a leading 50, the two-argument HCColor form
					// that the disabled shades use with 100.
					MyLightGrabPen = new HCPen(new HCColor(50,GrabColor),GrabPenWidth);
					MyLightGrabPen.DashStyle = BorderTypes.Dashed;
				}
				return MyLightGrabPen;
			}
		}
		public HCPen HiddenGrabPen
		{
			get
			{
				if(MyHiddenGrabPen == null)
				{
					// Twice GrabPenWidth and dotted, unlike the dashed grab pens.
					MyHiddenGrabPen = new HCPen(IconColors.Yellow,GrabPenWidth*2);
					MyHiddenGrabPen.DashStyle = BorderTypes.Dotted;
				}
				return MyHiddenGrabPen;
			}
		}
		public HCPen BackGrabPen
		{
			get
			{
				if(MyBackGrabPen == null)
				{
					MyBackGrabPen = new HCPen(HCColors.White,GrabPenWidth);
				}
				return MyBackGrabPen;
			}
		}
		public virtual HCColor GrabColor
		{
			get
			{
				return IconColors.Blue;
			}
		}
		public HCBrush GrabBrush
		{
			get
			{
				if(MyGrabBrush == null)
				{
					MyGrabBrush = new HCBrush(GrabColor);
				}
				return MyGrabBrush;
			}
		}
		public virtual HCColor OverText
		{
			get
			{
				return MyOverText;
			}
		}
		private HCBrush MyGrabBrush;
		private HCBrush MyOverTextBrush;

		public HCBrush OverTextBrush
		{
			get
			{
				if(MyOverTextBrush == null)
				{
					MyOverTextBrush = new HCBrush(OverText);
				}
				return MyOverTextBrush;
			}
		}
		public virtual HCColor HighlightText
		{
		    get
		    {
		        return MyHighlightText;
		    }
		}
		private HCBrush MyHighlightTextBrush;

		public HCBrush HighlightTextBrush
		{
			get
			{
				if(MyHighlightTextBrush == null)
				{
					MyHighlightTextBrush = new HCBrush(HighlightText);
				}
				return MyHighlightTextBrush;
			}
		}
		public virtual HCColor Highlight
		{
			get
			{
				return MyHighlight;
			}
		}
		private HCBrush MyHighlightBrush;

		public HCBrush HighlightBrush
		{
			get
			{
				if(MyHighlightBrush == null)
				{
					MyHighlightBrush = new HCBrush(Highlight);
				}
				return MyHighlightBrush;
			}
		}
		public virtual HCColor InputText
		{
			get
			{
				return MyInputText;
			}
		}
		private HCBrush MyInputTextBrush;

		public HCBrush InputTextBrush
		{
			get
			{
				if(MyInputTextBrush == null)
				{
					MyInputTextBrush = new HCBrush(InputText);
				}
				return MyInputTextBrush;
			}
		}
		private HCPen MyInputTextPen;

		public HCPen InputTextPen
		{
			get
			{
				if(MyInputTextPen == null)
				{
					MyInputTextPen = new HCPen(InputText);
				}
				return MyInputTextPen;
			}
		}
		public virtual HCColor Input
		{
			get
			{
				return MyInput;
			}
		}
		private HCBrush MyInputBrush;

		public HCBrush InputBrush
		{
			get
			{
				if(MyInputBrush == null)
				{
					MyInputBrush = new HCBrush(Input);
				}
				return MyInputBrush;
			}
		}
		public virtual HCColor Info
		{
			get
			{
				return MyInfo;
			}
		}
		private HCBrush MyInfoBrush;

		public HCBrush InfoBrush
		{
			get
			{
				if(MyInfoBrush == null)
				{
					MyInfoBrush = new HCBrush(Info);
				}
				return MyInfoBrush;
			}
		}
		public virtual HCColor InfoText
		{
			get
			{
				return HCColors.Black;
			}
		}
		private HCBrush MyInfoTextBrush;
		public HCBrush InfoTextBrush
		{
			get
			{
				if(MyInfoTextBrush == null)
				{
					MyInfoTextBrush = new HCBrush(InfoText);
				}
				return MyInfoTextBrush;
			}
		}
		public virtual HCColor Carot
		{
			get
			{
				return MyCarot;
			}
		}
		private HCBrush MyCarotBrush;

		public HCBrush CarotBrush
		{
			get
			{
				if(MyCarotBrush == null)
				{
					MyCarotBrush = new HCBrush(Carot);
				}
				return MyCarotBrush;
			}
		}
		private HCBrush MyFocusBrush;

		public HCBrush FocusBrush
		{
			get
			{
				if(MyFocusBrush == null)
				{
					MyFocusBrush = new HCBrush(Focus);
				}
				return MyFocusBrush;
			}
		}
		private HCPen MyFocusPen;

		public HCPen FocusPen
		{
			get
			{
				if(MyFocusPen == null)
				{
					MyFocusPen = new HCPen(Focus);
				}
				return MyFocusPen;
			}
		}
		private HCBrush MyOverBrush;

		public HCBrush OverBrush
		{
			get
			{
				if(MyOverBrush == null)
				{
					MyOverBrush = new HCBrush(Over);
				}
				return MyOverBrush;
			}
		}
		public virtual HCColor BottomColor
		{
			get
			{
				// Dark end of the base ramp: GetColor(0) returns this.
				return HCColors.Black;
			}
		}
		public virtual HCColor TopColor
		{
			get
			{
				return HCColors.White;
			}
		}
		public virtual HCColor BottomTintColor
		{
			get
			{
				return HCColors.Transparent;
			}
		}
		public virtual HCColor TopTintColor
		{
			get
			{
				return HCColors.White;
			}
		}
		public virtual HCColor BottomShadowColor
		{
			get
			{
				return MyBottomShadowColor;
			}
		}
		public virtual HCColor TopShadowColor
		{
			get
			{
				return MyTopShadowColor;
			}
		}
		public virtual HCColor BottomAdjustColor
		{
			get
			{
				return MyBottomAdjustColor;
			}
		}
		public virtual HCColor TopAdjustColor
		{
			get
			{
				return MyTopAdjustColor;
			}
		}
		public virtual HCColor MidColor
		{
			get
			{
				return MyMidColor;
			}
		}

		/// <summary>
		/// Two-segment ramp. Indices 0–128 blend BottomColor toward MidColor with weight Index/128,
		/// and 129–255 blend MidColor toward TopColor with weight (Index−128)/127, so 0, 128 and
		/// 255 land on the three anchors. Only R, G and B are blended. The weight is not clamped,
		/// so indices outside 0–255 extrapolate past the ends.
		/// </summary>
		public HCColor GetColor(int Index)
		{
			if(Index <= 128)
			{
				// Base example: index 64 gives weight 0.5, so R = 0 + round((128 − 0) × 0.5) = 64,
				// giving (64,64,64).
				float Weigth = (float)Index/128;
				return new HCColor(BottomColor.R + Tools.RoundDouble((MidColor.R - BottomColor.R) * Weigth),
				                   BottomColor.G + Tools.RoundDouble((MidColor.G - BottomColor.G) * Weigth),
				                   BottomColor.B + Tools.RoundDouble((MidColor.B - BottomColor.B) * Weigth));
			}
			else
			{
				// Base example: index 192 gives weight 64/127, so R = 128 + round((255 − 128) ×
				// 64/127) = 128 + 64 = 192.
				float Weigth = ((float)Index-128)/127;
				HCColor bs = MidColor;
				HCColor bs2 =TopColor;
				return new HCColor(bs.R + Tools.RoundDouble((bs2.R - bs.R) * Weigth),
                   bs.G + Tools.RoundDouble((bs2.G - bs.G) * Weigth),
                   bs.B + Tools.RoundDouble((bs2.B - bs.B) * Weigth));
			}
		}

		/// <summary>
		/// Each index gets one brush built from GetColor and cached, so the brush keeps the color
		/// the theme gave at the first request.
		/// </summary>
		public HCBrush GetBrush(int Index)
		{
			if(MyBrushes.ContainsKey(Index))
			{
				return MyBrushes[Index];
			}
			HCBrush HB = new HCBrush(GetColor(Index));
			MyBrushes.Add(Index,HB);
			return HB;
		}
		/// <summary>
		/// Same ramp color as GetBrush, wrapped with a leading 100 to match GetDisabledColor, and
		/// cached apart from the normal brushes.
		/// </summary>
		public HCBrush GetDisabledBrush(int Index)
		{
			if(MyDisabledBrushes.ContainsKey(Index))
			{
				return MyDisabledBrushes[Index];
			}
			HCBrush HB = new HCBrush(new HCColor(100,GetColor(Index)));
			MyDisabledBrushes.Add(Index,HB);
			return HB;
		}

		public HCColor GetDisabledColor(int Index)
		{
			return new HCColor(100,GetColor(Index));
		}
        /// <summary>
        /// Pen counterpart of GetBrush; BorderPen reaches this through ArtColors.CurrentGUI.
        /// </summary>
        public HCPen GetPen(int Index)
        {
            if (MyPens.ContainsKey(Index))
            {
                return MyPens[Index];
            }
            HCPen HB = new HCPen(GetColor(Index));
            MyPens.Add(Index, HB);
            return HB;
        }

        /// <summary>
        /// Single linear blend over all four channels with weight Index/255. In the base theme,
        /// index 0 gives HCColors.Transparent and 255 gives white; DarkGUIDetails tops out at
        /// MidColor, so 255 gives (200,200,200) there.
        /// </summary>
        public HCColor GetTintColor(int Index)
        {
            float Weigth = (float)Index / 255;
            HCColor bs = BottomTintColor;
            HCColor bs2 = TopTintColor;
            return new HCColor(bs.A + Tools.RoundDouble((bs2.A - bs.A) * Weigth),
                               bs.R + Tools.RoundDouble((bs2.R - bs.R) * Weigth),
                               bs.G + Tools.RoundDouble((bs2.G - bs.G) * Weigth),
                               bs.B + Tools.RoundDouble((bs2.B - bs.B) * Weigth));
        }

        public HCBrush GetTintBrush(int Index)
        {
            if (MyTintBrushes.ContainsKey(Index))
            {
                return MyTintBrushes[Index];
            }
            HCBrush HB = new HCBrush(GetTintColor(Index));
            MyTintBrushes.Add(Index, HB);
            return HB;
        }

        /// <summary>
        /// Same four-channel blend between the shadow ends. Base example: index 51 gives weight
        /// 0.2, so alpha = 150 + round((20 − 150) × 0.2) = 124 while the color channels stay 0.
        /// DarkGUIDetails overrides only the bottom end.
        /// </summary>
        public HCColor GetShadowColor(int Index)
        {
            float Weigth = (float)Index / 255;
            HCColor bs = BottomShadowColor;
            HCColor bs2 = TopShadowColor;
            return new HCColor(bs.A + Tools.RoundDouble((bs2.A - bs.A) * Weigth),
            bs.R + Tools.RoundDouble((bs2.R - bs.R) * Weigth),
            bs.G + Tools.RoundDouble((bs2.G - bs.G) * Weigth),
            bs.B + Tools.RoundDouble((bs2.B - bs.B) * Weigth));
        }

        public HCBrush GetShadowBrush(int Index)
        {
            if (MyShadowBrushes.ContainsKey(Index))
            {
                return MyShadowBrushes[Index];
            }
            HCBrush HB = new HCBrush(GetShadowColor(Index));
            MyShadowBrushes.Add(Index, HB);
            return HB;
        }

        public HCPen GetShadowPen(int Index)
        {
            if (MyShadowPens.ContainsKey(Index))
            {
                return MyShadowPens[Index];
            }
            HCPen HB = new HCPen(GetShadowColor(Index));
            MyShadowPens.Add(Index, HB);
            return HB;
        }

        /// <summary>
        /// Base example: index 128 gives weight about 0.502, so alpha stays 100 and R = 0 +
        /// round(255 × 0.502) = 128, a translucent mid-gray. DarkGUIDetails swaps the ends, so its
        /// blend runs from white to black.
        /// </summary>
        public HCColor GetAdjustColor(int Index)
        {
            float Weigth = (float)Index / 255;
            HCColor bs = BottomAdjustColor;
            HCColor bs2 = TopAdjustColor;
            return new HCColor(bs.A + Tools.RoundDouble((bs2.A - bs.A) * Weigth),
                               bs.R + Tools.RoundDouble((bs2.R - bs.R) * Weigth),
                               bs.G + Tools.RoundDouble((bs2.G - bs.G) * Weigth),
                               bs.B + Tools.RoundDouble((bs2.B - bs.B) * Weigth));
        }

        public HCBrush GetAdjustBrush(int Index)
        {
            if (MyAdjustBrushes.ContainsKey(Index))
            {
                return MyAdjustBrushes[Index];
            }
            HCBrush HB = new HCBrush(GetAdjustColor(Index));
            MyAdjustBrushes.Add(Index, HB);
            return HB;
        }

        /// <summary>
        /// Pens for the adjust ramp, cached per index apart from the brushes in MyAdjustBrushes.
        /// </summary>
        public HCPen GetAdjustPen(int Index)
        {
            if (MyAdjustPens.ContainsKey(Index))
            {
                return MyAdjustPens[Index];
            }
            HCPen HB = new HCPen(GetAdjustColor(Index));
            MyAdjustPens.Add(Index, HB);
            return HB;
        }
	}
}
