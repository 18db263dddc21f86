/*
 * Sizes and draws a tooltip box on a drop shadow, with an optional bold title above optional body
 * text. Measure computes Size from the text; setting Location then fixes Bounds from that Size,
 * and Render draws inside Bounds. The calls must therefore come in the order Measure, Location,
 * Render. Each instance listens to OnLanguageChanged so its LangText strings refresh.
 */
using System;
using System.Linq;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace PeldeLia
{
	public class HCTooltip
	{
		public const int MarginLeft = 3;
		public const int MarginTop = 3;
		/// <summary>
		/// The right and bottom margins are larger than the left and top, leaving room for the
		/// shadow drawn beyond the box.
		/// </summary>
		public const int MarginRight = 12;
		public const int MarginBottom = 12;
		public const int Padding = 2;
		
		private LangText MyTitle = new LangText();
		private LangText MyText = new LangText();
		private HCPoint MyLocation = new HCPoint();
		private HCRectangle MyBounds = new HCRectangle();
		private HCSize MySize = new HCSize(100, 24);
		private HCSizeD MyTextSize = new HCSizeD();
		private HCSizeD MyTitleSize = new HCSizeD();
		
		#region Creation and destruction
		public HCTooltip()
		{
			// Each constructor subscribes to a static event, so Dispose must be called or the
			// tooltip stays referenced by DrarevexSettings.
			DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
		}
		
		public HCTooltip(LangText NewTitle, LangText NewText)
		{
			MyTitle = NewTitle;
			MyText = NewText;
			DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
		}
		
		public HCTooltip(LangText NewText)
		{
			MyText = NewText;
			DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
		}
		
		public void Dispose()
		{
			DrarevexSettings.OnLanguageChanged -= DrarevexSettings_OnLanguageChanged;
		}

		private void DrarevexSettings_OnLanguageChanged()
		{
			MyText.Refresh();
			MyTitle.Refresh();
		}
		#endregion
		
		#region Public members
		public HCPoint Location
		{
			get
			{
				return MyLocation;
			}
			set
			{
				MyLocation = value;
				// Bounds is taken from Size at this moment, so a later Measure does not change it
				// until Location is set again.
				MyBounds = new HCRectangle(Location, Size);
			}
		}
		
		public HCRectangle Bounds
		{
			get
			{
				return MyBounds;
			}
		}
		
		public LangText Title
		{
			get
			{
				return MyTitle;
			}
			set
			{
				MyTitle = value;
			}
		}
		
		public LangText Text
		{
			get
			{
				return MyText;
			}
			set
			{
				MyText = value;
			}
		}
		
		public void Measure(HCGraphics Canvas)
		{
			MyTextSize = new HCSizeD();
			int H = 0;
			if (!MyTitle.IsEmpty)
			{
				// Adds one extra pixel of height when a title is shown, matching the same step in
				// Render.
				H++;
				MyTitleSize = Art.MeasureRenderText(Canvas, MyTitle.ToString(), Art.GetFontBold(Art.TextHeight * 0.9f), 250);
				H += (int)MyTitleSize.Height;
			}
			if (!MyText.IsEmpty)
			{
				MyTextSize = Art.MeasureRenderText(Canvas, MyText.ToString(), Art.GetFont(Art.TextHeight * 0.9f), 250);
				H += (int)MyTextSize.Height;
			}
			// Example: with no title and text measured at 80 by 14, Size is 3+12+2+2+80 = 99 wide
			// and 3+12+2+2+14 = 33 high. Text wraps at 250.
			MySize = new HCSize(MarginLeft + MarginRight + Padding + Padding + (int)Math.Max(MyTextSize.Width, MyTitleSize.Width), MarginTop + MarginBottom + Padding + Padding + H);
		}
		
		public HCSize Size
		{
			get
			{
				return MySize;
			}
		}
		
		public void Render(HCEvent e)
		{
			// The box is Bounds minus the margins, so Bounds of 99 by 33 gives a box of 84 by 18.
			HCRectangle TooltipBounds = new HCRectangle(Bounds.Left + HCTooltip.MarginLeft, Bounds.Top + HCTooltip.MarginTop, Bounds.Width - HCTooltip.MarginRight - HCTooltip.MarginLeft, Bounds.Height - HCTooltip.MarginBottom - HCTooltip.MarginTop);
			HCRectangle ShadowBounds = new HCRectangle(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height);
			// Corner rounding relative to the box's smaller side: 3/18 for an 84 by 18 box,
			// doubled when passed on.
			float Smoothness = (float)HCTooltip.MarginLeft / Math.Min(TooltipBounds.Width, TooltipBounds.Height);
			HCPath P = new HCPath();
			P.AddRectangle(TooltipBounds);
			e.Graphics.SaveState();
	        // Excluding the box from the clip limits the shadow to the area around it, and
	        // RestoreState removes the clip before the box is filled.
	        e.Graphics.ClipPath(P, GraphicsClipTypes.Exclude);
	        Art.FillRoundRectangle(e.Graphics, new HCColor(120, 0, 0, 0), new HCColor(0, 0, 0, 0), ShadowBounds, Smoothness * 2.0);
	        e.Graphics.Smooth();
	        e.Graphics.RestoreState();
			e.Graphics.FillFlatRectangle(ArtColors.InfoBrush, TooltipBounds);
			
			bool RTL = DrarevexSettings.LanguageRTL;
			HAligns Align = HAligns.Left;
			// Right-to-left languages align text to the right and pass the RTL flag on to the
			// renderer.
			if (RTL) Align = HAligns.Right;
			int H = 0;
			if (!MyTitle.IsEmpty)
			{
				H++;
				Art.RenderText(e.Graphics, MyTitle.ToString(), Art.GetFontBold(Art.TextHeight * 0.9f), ArtColors.TextBrush, TooltipBounds.Left + Padding, Bounds.Top + Padding + 1, Bounds.Width - HCTooltip.MarginRight - Padding - Padding - HCTooltip.MarginLeft + 1, Align, true, RTL);
				H += (int)MyTitleSize.Height;
			}
			if (!MyText.IsEmpty)
			{
				Art.RenderText(e.Graphics, MyText.ToString(), Art.GetFont(Art.TextHeight * 0.9f), ArtColors.TextBrush, TooltipBounds.Left + Padding, TooltipBounds.Top + Padding + H, Bounds.Width - HCTooltip.MarginRight - Padding - Padding - HCTooltip.MarginLeft + 1, Align, true, RTL);
			}
		}
		#endregion
	}
}
