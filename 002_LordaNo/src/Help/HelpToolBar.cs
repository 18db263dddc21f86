/*
 * Reads a row of tool buttons from XML for a help page, with the same version range as other page
 * items. Measure stores 10 plus the scaled toolbar height for screen or print. Render caps the
 * width and hands the buttons to the shared toolbar renderer. The item adds nothing to search and
 * ignores clicks.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	internal class HelpToolBar : IHelpPageItem
	{
		private int MyHeight = 0;
		private int MyPrintHeight = 0;
		private List<HelpToolButton> MyItems = new List<HelpToolButton>();
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(Int32.MaxValue, 0);

		public HelpToolBar (XmlNode N)
		{
			if (N["maxversion"] != null)
			{
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (N["version"] != null)
			{
				MyVersion = new Version(N["version"].Value);
			}

			// Only ToolButton children are read, in file order, and other children are skipped.
			for (XmlNode Child = N.FirstChild; Child != null; Child = Child.NextSibling)
			{
				if (Child.Name == "ToolButton")
				{
					MyItems.Add(new HelpToolButton(Child));
				}
			}
		}

		public string BasicText { get { return null; } }
		public Version Version { get { return MyVersion; } }
		public Version MaxVersion { get { return MyMaxVersion; } }
		public List<HelpToolButton> Items { get { return MyItems; } }
		public ClickableTypes Clickable { get { return ClickableTypes.None; } }

		public bool Click(HCControl Parent, HCPoint P)
		{
			return false;
		}

		public void GetSearchWords(Dictionary<string, int> NewWords)
		{
		}

		public bool Contains(List<string> Words)
		{
			return false;
		}

		public void Refresh()
		{
		}

		public int Height { get { return MyHeight; } }
		public int PrintHeight { get { return MyPrintHeight; } }

		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
		{
			if (Width > (int)(Scale * 300f)) Width = (int)(Scale * 300);

			// Only the height for the requested mode changes, and the other keeps its earlier
			// value.
			if (Print)
			{
				MyPrintHeight = 10 + (int)(Scale * HelpRender.ToolBarHeight);
			}
			else
			{
				MyHeight = 10 + (int)(Scale * HelpRender.ToolBarHeight);
			}
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
		{
			int Right = Left;
			Right += Width;
			// Width is capped at Scale*900. In right-to-left languages the bar is aligned to the
			// right edge: Left 100, Width 1200, Scale 1 gives Width 900 and Left 400.
			if (Width > (int)(Scale * 900f)) Width = (int)(Scale * 900);
			if (DrarevexSettings.LanguageRTL) Left = Right - Width;
			HelpRender.RenderToolBar(Canvas, MyItems, Left, ref Top, Width, Scale);
		}
	}
}
