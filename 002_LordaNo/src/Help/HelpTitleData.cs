/*
 * Represents a help page heading: an optional icon plus localisable text, drawn large and centred.
 * A "new" badge is added when its version is at least the running major.minor. Search uses its
 * text and lower-cased keywords. A click shows a popup to copy the text or open the language tab
 * for it, and it stores the parent control that the menu handler later uses, so Click must run
 * before a menu press.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Xml;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace LordaNo.Help
{
	internal class HelpTitleData : IHelpPageItem
	{
		private string MyIcon;
		private LangText MyText = new LangText();
		private string MyKeywords;
		private int MyHeight = 0;
		private int MyPrintHeight = 0;
		private bool MyPro = false;
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(Int32.MaxValue, 0);
		PopupMenu MyMenu = null;
		HCControl MyParent;

		/// <summary>
		/// Builds a heading without XML, so keywords stay null and Contains sees only the text.
		/// </summary>
		public HelpTitleData(string NewIcon, LangText NewText)
		{
			MyIcon = NewIcon;
			MyText = NewText;
		}

		public HelpTitleData(XmlNode N)
		{
			if (N["pro"] != null)
			{
				MyPro = Convert.ToBoolean(N["pro"].Value);
			}

			if (N["maxversion"] != null)
			{
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (N["version"] != null)
			{
				MyVersion = new Version(N["version"].Value);
			}

			if (N["icon"] != null)
			{
				MyIcon = N["icon"].Value;
			}

			if (N["keywords"] != null)
			{
				MyKeywords = N["keywords"].Value.ToLower();
			}

			MyText = new LangText(N.InnerText);
		}

		public bool Pro { get { return MyPro; } }
		public Version Version { get { return MyVersion; } }
		public Version MaxVersion { get { return MyMaxVersion; } }
		public ClickableTypes Clickable { get { return ClickableTypes.Text; } }

		public void GetSearchWords(Dictionary<string, int> NewWords)
		{
			HelpData.ParseSearchWords(NewWords, (string)MyText);
		}

		public bool Click(HCControl Parent, HCPoint P)
		{
			MyParent = Parent;

			// The menu is built on the first click and reused. Item 1 is the Translation entry,
			// which is hidden under US English unless running on a debug PC; this is checked again
			// on every click.
			if (MyMenu == null)
			{
				MyMenu = new PopupMenu();
				MyMenu.AddItem(new HCMenuItem("~Copy", "Copy", ImageManager.Get("Copy"), OnMenuPress, default(ShortcutKey)));
				MyMenu.AddItem(new HCMenuItem("~Translation", "Translation", ImageManager.Get("Earth"), OnMenuPress, default(ShortcutKey)));
			}

			MyMenu[1].Visible = DrarevexSettings.Language != LanguageNames.USEnglish || Tools.IsDebugPC;
			Parent.Controls.HostControl.ShowPopup(MyMenu, Parent, P);
			return false;
		}

		void OnMenuPress(object Sender, string NewId)
		{
			switch (NewId)
			{
				case "Copy":

					// Null or empty text is not copied, which leaves the clipboard unchanged.
					string T = MyText.Text;
					if (!String.IsNullOrEmpty(T))
					{
						HCClipboard.SetText(T);
					}
					break;

				case "Translation":

					// Uses the parent saved by the most recent Click, and strips every '~' from
					// the text's Value before passing it on.
					MyParent.Controls.HostControl.ShowTab("Language", MyText.Value.Replace("~", String.Empty));
					break;
			}
		}

		public string BasicText { get { return MyText.Text + " " + MyKeywords; } }

		public bool Contains(List<string> Words)
		{
			// Returns true on the first word found as a substring of the lower-cased text or of
			// the keywords. An empty word list gives false.
			for (int n = 0; n < Words.Count; n++)
			{
				if (Tools.StringToLower(MyText.ToString()).IndexOf(Words[n]) > -1)
				{
					return true;
				}
				else if (MyKeywords != null && MyKeywords.IndexOf(Words[n]) > -1)
				{
					return true;
				}
			}

			return false;
		}

		public void Refresh()
		{
			MyText.Refresh();
		}

		public string Icon { get { return MyIcon; } set { MyIcon = value; } }
		public LangText Text { get { return MyText; } set { MyText = value; } }
		public int Height { get { return MyHeight; } }
		public int PrintHeight { get { return MyPrintHeight; } }

		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
		{
			HCFont FBig = Art.GetFontBold(32 * Scale);
			int X = 0, H = 0;
			HelpArt.MeasureText(Canvas, (string)Text, FBig, 0, Width, ref X, ref H);
			// Height is the wrapped text height plus the font's Size plus 10*Scale; for example H
			// 40, Size 32 and Scale 1 give 82. Print uses the same height.
			int A = H + (int)FBig.Size;
			MyHeight = A + (int)(10 * Scale);
			MyPrintHeight = MyHeight;
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
		{
			HCFont FBig = Art.GetFontBold(32 * Scale);
			int X = 0, Y = 0;
			HelpArt.MeasureText(Canvas, (string)Text, FBig, 0, Width, ref X, ref Y);
			int TextWidth = X;
			bool RTL = DrarevexSettings.LanguageRTL;

			if (RTL)
			{
				if (String.IsNullOrEmpty(Icon))
				{
					// Right-to-left mirrors the centring and places X at the far end of the text:
					// Width 500 and TextWidth 200 give X 350.
					X = Left + (Width + TextWidth) / 2;
					Y = Top;
					HelpArt.DrawText(Canvas, (string)Text, FBig, ArtColors.InputTextBrush, Left, Left + Width, ref X, ref Y, Print, Search);
				}
				else
				{
					// The icon's right edge sits at Offset (367 for Width 500, TextWidth 200,
					// Scale 1), and the text starts 34*Scale left of Offset, at 333.
					int Offset = Left + (int)((Width + TextWidth + 34 * Scale) / 2);
					Art.DrawImageInCentre(Canvas, ImageManager.Get(Icon), new HCRectangle(Offset - (int)(32 * Scale), Top, (int)(32 * Scale), (int)(32 * Scale)));
					X = Offset - (int)(34 * Scale);
					Y = Top;
					HelpArt.DrawText(Canvas, (string)Text, FBig, ArtColors.InputTextBrush, Left, Left + Width, ref X, ref Y, Print, Search);
				}
			}
			else if (String.IsNullOrEmpty(Icon))
			{
				// Without an icon the text is centred, so Left 0, Width 500 and TextWidth 200 put
				// X at 150.
				X = Left + (Width - TextWidth) / 2;
				Y = Top;
				HelpArt.DrawText(Canvas, (string)Text, FBig, ArtColors.InputTextBrush, Left, Left + Width, ref X, ref Y, Print, Search);
			}
			else
			{
				// With an icon, 34*Scale for the icon and a gap is taken off before centring:
				// Width 500 and TextWidth 200 give Offset 133, the icon at 133 and the text at
				// 167.
				int Offset = Left + (int)((Width - TextWidth - 34 * Scale) / 2);
				Art.DrawImageInCentre(Canvas, ImageManager.Get(Icon), new HCRectangle(Offset, Top, (int)(32 * Scale), (int)(32 * Scale)));
				X = Offset + (int)(34 * Scale);
				Y = Top;
				HelpArt.DrawText(Canvas, (string)Text, FBig, ArtColors.InputTextBrush, Left, Left + Width, ref X, ref Y, Print, Search);
			}

			// The badge is drawn 14*Scale+2 pixels left of Left, in the margin beside the heading.
			if (Version >= new Version(Tools.Version.Major, Tools.Version.Minor))
			{
				Art.DrawAddition(Canvas, Additions.New, new HCRectangle(Left - (int)(14 * Scale) - 2, Top, (int)(20 * Scale), (int)(20 * Scale)));
			}
		}
	}
}
