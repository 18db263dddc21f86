/*
 * Reads a timeline player page item from XML, with its version range, colour and Object children,
 * and lays it out as a fixed-size block. Measure stores a height that depends only on Scale.
 * Render draws a titlebar and then the player below it, passing Top by reference so the second
 * draw starts where the first ended. The item adds nothing to search and ignores clicks.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	internal class HelpTimelinePlayer : IHelpPageItem
	{
		private int MyHeight = 0;
		private int MyPrintHeight = 0;
		private string MyImageFolder;
		private HelpMenuData MyMenu = null;
		private List<HelpObject> MyItems = new List<HelpObject>();
		private Version MyVersion = new Version(1, 0);
		/// <summary>
		/// With no maxversion attribute, the ceiling stays at the largest major number Version can
		/// hold.
		/// </summary>
		private Version MyMaxVersion = new Version(Int32.MaxValue, 0);
		private HCColor MyColor = HCColors.White;

		public HelpTimelinePlayer(XmlNode N, string NewImages)
		{
			MyImageFolder = NewImages;

			if (N["maxversion"] != null)
			{
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (N["version"] != null)
			{
				MyVersion = new Version(N["version"].Value);
			}

			if (N["color"] != null)
			{
				MyColor = Tools.ToColor(N["color"].Value, HCColors.White);
			}

			for (XmlNode Child = N.FirstChild; Child != null; Child = Child.NextSibling)
			{
				if (Child.Name == "Object")
				{
					MyItems.Add(new HelpObject(Child));
				}
				else if (Child.Name == "Menu")
				{
					MyMenu = new HelpMenuData(Child);
				}
			}
		}

		public HelpMenuData Menu { get { return MyMenu; } }
		public string ImageFolder { get { return MyImageFolder; } }
		public HCColor Color { get { return MyColor; } }
		public string BasicText { get { return null; } }
		public Version Version { get { return MyVersion; } }
		public Version MaxVersion { get { return MyMaxVersion; } }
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
			if (Width > (int)(Scale * 300f)) Width = (int)(Scale * 400);

			// Only the height for the requested mode is updated, and the other keeps its previous
			// value. With Scale 1 the height is 10 + 325 = 335.
			if (Print)
			{
				MyPrintHeight = 10 + (int)(Scale * 325);
			}
			else
			{
				MyHeight = 10 + (int)(Scale * 325);
			}
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
		{
			int Right = Left;
			Right += Width;
			// The player is capped at Scale*400 pixels wide. Under a right-to-left language it is
			// pushed against the right edge: Left 0, Width 1000, Scale 1 gives Width 400 and Left
			// 600.
			if (Width > (int)(Scale * 400f)) Width = (int)(Scale * 400);
			if (DrarevexSettings.LanguageRTL) Left = Right - Width;

			HelpRender.RenderTitlebar(Canvas, "Play", "~Timeline", true, Left, ref Top, Width, Scale);

			HelpRender.RenderTimelinePlayer(Canvas, this, MyItems, Left, ref Top, Width, Scale);
		}
	}
}
