/*
 * Reads a test page from an XML node: a version range, a background color (white if the attribute
 * is missing), a full flag and one HelpObject per Object child. The image folder is passed in.
 * HelpRender.RenderTestPage draws the page and receives this instance, so it can read Full, Color
 * and ImageFolder. The layout is a fixed 768 by 592 design scaled to fit the available width. The
 * item cannot be clicked and is never matched by a search.
 */
using System;
using System.Drawing;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	/// <summary>
	/// Represents a test page in the help.
	/// </summary>
	internal class HelpTestPage: IHelpPageItem
	{
		#region Fields

		private int MyHeight;
		private int MyPrintHeight;
		private string MyImageFolder;
		private bool MyFull;
		private System.Collections.Generic.List<HelpObject> MyItems = new System.Collections.Generic.List<HelpObject>();
		private Version MyVersion = new Version(1,0);
		private Version MyMaxVersion = new Version(2147483647,0);
		private HCColor MyColor = HCColors.White;

		#endregion Fields
		#region Constructors

		public HelpTestPage(XmlNode N, string NewImages)
		{
			MyImageFolder = NewImages;
			if (N["maxversion"] != null) MyMaxVersion = new Version(N["maxversion"].Value);
			if (N["version"] != null) MyVersion = new Version(N["version"].Value);
			if (N["color"] != null) MyColor = Tools.ToColor(N["color"].Value, HCColors.White);
			// Convert.ToBoolean accepts only "True" or "False", ignoring case, and throws on any
			// other text.
			if (N["full"] != null) MyFull = Convert.ToBoolean(N["full"].Value);
			for(XmlNode N2 = N.FirstChild; N2 != null; N2 = N2.NextSibling)
			{
				if (N2.Name == "Object") MyItems.Add(new HelpObject(N2));
			}
		}

		#endregion Constructors
		#region Properties

		public bool Full
		{
			get
			{
				return MyFull;
			}
		}

		public string ImageFolder
		{
			get
			{
				return MyImageFolder;
			}
		}

		public HCColor Color
		{
			get
			{
				return MyColor;
			}
		}

		#endregion Properties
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
			// The width is capped at 768 times Scale, and then Scale is recalculated from the real
			// width so the height stays in proportion. Width 384 at Scale 1 gives Scale 0.5 and a
			// height of 10 + 296 = 306. Width 1000 gives Width 768 and a height of 602.
			if (Width > (int)(Scale * 768)) Width = (int)(Scale * 768);
			Scale = Width / 768f;
			if (Print) MyPrintHeight = 10 + (int)(Scale * 592);
			else MyHeight = 10 + (int)(Scale * 592);
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, System.Collections.Generic.List<string> Search)
		{
			int temp = Left + Width;
			// The same cap and rescale as in Measure are applied, so the drawing matches the
			// measured height.
			if (Width > (int)(Scale * 768)) Width = (int)(Scale * 768);
			Scale = Width / 768f;
			// For right-to-left languages the page is aligned to the right edge of the given area.
			if (DrarevexSettings.LanguageRTL) Left = temp - Width;
			HelpRender.RenderTestPage(Canvas, this, MyItems, Left, ref Top, Width, Scale);
		}
		#endregion IHelpPageItem Members
	}
}
