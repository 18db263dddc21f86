/*
 * Reads a swap dialog from an XML node: an optional version range and one HelpLibraryItem per
 * LibraryItem child. It draws that list as a dialog with a title bar, the library items and a
 * Cancel button row. The dialog is at most 300 pixels times Scale wide. The item cannot be
 * clicked, adds no search words and never matches a search. Measure writes either the screen
 * height or the print height, so printing leaves the on-screen layout alone.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	/// <summary>
	/// Represents a swap dialog showing library items in the help.
	/// </summary>
	internal class HelpSwap: IHelpPageItem
	{
		#region Fields

		private int MyHeight;
		private int MyPrintHeight;
		private System.Collections.Generic.List<HelpLibraryItem> MyItems = new System.Collections.Generic.List<HelpLibraryItem>();
		private Version MyVersion = new Version(1,0);
		/// <summary>
		/// The default major version is int.MaxValue, so when there is no maxversion attribute, no
		/// real version is above the limit.
		/// </summary>
		private Version MyMaxVersion = new Version(2147483647,0);

		#endregion Fields
		#region Constructors

		public HelpSwap(XmlNode N)
		{
			if (N["maxversion"] != null) MyMaxVersion = new Version(N["maxversion"].Value);
			if (N["version"] != null) MyVersion = new Version(N["version"].Value);
			for(XmlNode N2 = N.FirstChild; N2 != null; N2 = N2.NextSibling)
			{
				if (N2.Name == "LibraryItem") MyItems.Add(new HelpLibraryItem(N2));
			}
		}

		#endregion Constructors
		#region IHelpPageItem Members

		public string BasicText
		{
			get
			{
				return null;
			}
		}

		public Version Version
		{
			get
			{
				return MyVersion;
			}
		}

		public Version MaxVersion
		{
			get
			{
				return MyMaxVersion;
			}
		}

		public ClickableTypes Clickable
		{
			get
			{
				return ClickableTypes.None;
			}
		}

		public bool Click(HCControl Parent, HCPoint P)
		{
			return false;
		}

		public void GetSearchWords(System.Collections.Generic.Dictionary<string, int> NewWords)
		{

		}

		public bool Contains(System.Collections.Generic.List<string> Words)
		{
			return false;
		}

		public void Refresh()
		{
			
		}
		
		public int Height
		{
			get
			{
				return MyHeight;
			}
		}

		public int PrintHeight
		{
			get
			{
				return MyPrintHeight;
			}
		}

		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
		{
			if (Width > (int)(Scale * 300)) Width = (int)(Scale * 300);

			// The height is 10 pixels of spacing, plus the scaled title bar and button row, plus
			// whatever MeasureLibraryAndBorders returns for the items. The same sum is written to
			// only one of the two height fields.
			if (Print) MyPrintHeight = 10
				+ (int)(Scale * (HelpRender.TitlebarHeight + HelpRender.DialogButtonsHeight))
				+ HelpRender.MeasureLibraryAndBorders(MyItems, Scale);
			else MyHeight = 10
				+ (int)(Scale * (HelpRender.TitlebarHeight + HelpRender.DialogButtonsHeight))
				+ HelpRender.MeasureLibraryAndBorders(MyItems, Scale);
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, System.Collections.Generic.List<string> Search)
		{
			int temp = Left + Width;
			// The width is capped the same way as in Measure. For example, a Scale of 1.5 allows
			// at most 450 pixels.
			if (Width > (int)(Scale * 300)) Width = (int)(Scale * 300);
			// For right-to-left languages the capped dialog moves to the right edge. With Left 10,
			// Width 800 and Scale 1, Width becomes 300 and Left becomes 510.
			if (DrarevexSettings.LanguageRTL) Left = temp - Width;

			// Each helper draws at Top and moves it down by ref. This order stacks the title bar,
			// then the library, then the buttons, which matches the parts summed in Measure.
			HelpRender.RenderTitlebar(Canvas, "Swap", "~Swap", true, Left, ref Top, Width, Scale);
			HelpRender.RenderLibrary(Canvas, MyItems, Left, ref Top, Width, Scale);
			HelpRender.RenderDialogButtons(Canvas, null, "~Cancel", Left, ref Top, Width, Scale);
		}
		#endregion IHelpPageItem Members
	}
}
