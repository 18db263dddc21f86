/*
 * Reads a timeline from an XML node: an index (default 1), a frame, Layer children and optional
 * Script and Menu children. Measure and Render use the same top-to-bottom order: a panel bar, a
 * script sprite row if there is a script, and each layer row followed by its sprite rows. A single
 * popup menu is drawn last, over the rows. The timeline's own menu is chosen first; otherwise the
 * menu from the last layer that reports one is used. The height is made large enough to include
 * that menu. The width is at most 600 pixels times Scale.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using PeldeLia.Languages;

namespace LordaNo.Help
{
	/// <summary>
	/// Represents a timeline of frames and layers in the help.
	/// </summary>
	internal class HelpTimeline: IHelpPageItem
	{
		#region Fields

		private int MyHeight;
		private int MyPrintHeight;
		private string MyImageFolder;
		private HelpMenuData MyMenu;
		private HelpTimelineScript MyScript;
		private int MyFrame;
		private int MyIndex = 1;
		private System.Collections.Generic.List<HelpTimelineLayer> MyItems = new System.Collections.Generic.List<HelpTimelineLayer>();
		private Version MyVersion = new Version(1,0);
		private Version MyMaxVersion = new Version(2147483647,0);

		#endregion Fields
		#region Constructors

		public HelpTimeline(XmlNode N, string NewImages)
		{
			MyImageFolder = NewImages;
			if (N["maxversion"] != null) MyMaxVersion = new Version(N["maxversion"].Value);
			if (N["version"] != null) MyVersion = new Version(N["version"].Value);
			if (N["index"] != null) MyIndex = Tools.ToInt(N["index"].Value);
			if (N["frame"] != null) MyFrame = Tools.ToInt(N["frame"].Value);
			for(XmlNode N2 = N.FirstChild; N2 != null; N2 = N2.NextSibling)
			{
				// If a node has several Script or Menu children, each one replaces the previous
				// one, so only the last is kept.
				if (N2.Name == "Layer") MyItems.Add(new HelpTimelineLayer(N2));
				else if (N2.Name == "Script") MyScript = new HelpTimelineScript(N2);
				else if (N2.Name == "Menu") MyMenu = new HelpMenuData(N2);
			}
		}

		#endregion Constructors
		#region Properties

		public HelpMenuData Menu
		{
			get
			{
				return MyMenu;
			}
		}

		public string ImageFolder
		{
			get
			{
				return MyImageFolder;
			}
		}

		public int Frame
		{
			get
			{
				return MyFrame;
			}
		}

		public int Index
		{
			get
			{
				return MyIndex;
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
			if (Width > (int)(Scale * 600)) Width = (int)(Scale * 600);

			// z adds up the height of the rows. m records the lowest point of a menu.
			int z = (int)(HelpRender.PanelbarHeight * Scale);
			int m = 0;
			if (MyScript != null) z += (int)(HelpRender.TimelineSpriteHeight * Scale);
			for(int i = 0; i < MyItems.Count; i++)
			{
				if (MyItems[i].Menu != null)
				{
					// A layer's menu starts half a row below the layer's top. For example, if the
					// rows so far total z = 100 at Scale 1, with a layer height of 20 and a menu
					// height of 150, then m = 260. Each later menu overwrites m, which matches
					// Render using the last menu.
					m = z + (int)(HelpRender.TimelineLayerHeight * Scale * .5) + HelpRender.MeasureMenu(MyItems[i].Menu, Scale);
				}
				z += (int)(HelpRender.TimelineLayerHeight * Scale);
				for(int j = 0; j < MyItems[i].Count; j++)
				{
					if (MyItems[i][j].Menu != null)
					{
						m = z + (int)(HelpRender.TimelineSpriteHeight * Scale * .5) + HelpRender.MeasureMenu(MyItems[i][j].Menu, Scale);
					}
					z += (int)(HelpRender.TimelineSpriteHeight * Scale);
				}
			}
			// The timeline's own menu takes precedence and is drawn from origin 0.
			if (MyMenu != null) m = HelpRender.MeasureMenu(MyMenu, Scale);
			// A menu that reaches below the rows increases the height. In the example above, rows
			// ending at 180 give a height of 10 + 260.
			if (m > z) z = m;

			if (Print) MyPrintHeight = 10 + z;
			else MyHeight = 10 + z;
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, System.Collections.Generic.List<string> Search)
		{
			int temp = Left + Width;
			if (Width > (int)(Scale * 600)) Width = (int)(Scale * 600);
			if (DrarevexSettings.LanguageRTL) Left = temp - Width;

			// With a script, the bar reads Scene plus Index, receives the timeline's menu and is
			// followed by the script sprite row. Without a script, the bar reads Timeline plus
			// Index and receives no menu.
			if (MyScript != null)
			{
				HelpRender.RenderTimelinePanelbar(Canvas, Lang.Get("Scene") + Index, false, Frame, Menu, Left, ref Top, Width, Scale);
				HelpRender.RenderSprite(Canvas, "Script", "~Script", HCColors.White, null, true, MyScript.Frames, Frame, false, Left, ref Top, Width, Scale);
			}
			else HelpRender.RenderTimelinePanelbar(Canvas, Lang.Get("Timeline") + Index, true, Frame, null, Left, ref Top, Width, Scale);
			HelpMenuData m = null;
			HelpMenuData md = null;
			for(int i = 0; i < MyItems.Count; i++)
			{
				md = HelpRender.RenderLayer(Canvas, Lang.Get("Layer") + MyItems[i].Index, MyItems[i], Frame, Left, ref Top, Width, Scale);
				// Only the last non-null menu returned by the layers is kept, matching the way
				// Measure overwrites m.
				if (md != null) m = md;
			}
			// The menu is drawn after all rows so that it sits over them. The timeline's own menu
			// is used in preference to a layer's menu.
			if (Menu != null)
			{
				int mt = 0;
				HelpRender.RenderMenu(Canvas, Menu, 0, ref mt, Scale);
			}
			else if (m != null)
			{
				int mt = 0;
				HelpRender.RenderMenu(Canvas, m, 0, ref mt, Scale);
			}
		}
		#endregion IHelpPageItem Members
	}
}
