/*
 * Draws language-aware text centred on an input-coloured strip, repainting when the text is
 * replaced or a language change refreshes it.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class PanelLabel: HCControl
	{
		private LangText MyText;

		public PanelLabel()
		{
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
		}

		void HippoSettings_OnLanguageChanged()
		{
			MyText.Refresh();
			Invalidate();
		}

		public LangText Text
		{
			get { return MyText; }
			set
			{
				if (value != MyText)
				{
					MyText = value;

					Invalidate();
				}
			}
		}

		public override void OnRender(HCEvent e)
		{
			var TextRect = new HCRectangle(0, 1, Width - 1, Height - 2);

			e.Graphics.FillFlatRectangle(ArtColors.InputBrush, TextRect);

			// The font size is three quarters of the strip height, so a 22-high control gets a
			// 20-high strip and size 15.
			Art.DrawTextInCenter(e.Graphics, Text, TextRect.Height * (float)0.75,
				ArtColors.InputTextBrush, new HCRectangle(1, 2, Width - 1, Height - 2));
		}
	}
}
