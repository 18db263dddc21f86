/*
 * Holds one paragraph of localized help text, taken either from a LangText or from an XML node's
 * inner text. It is measured and drawn with a 16-point font multiplied by Scale. The text adds its
 * words to the search index and matches searched words. Clicking it opens a popup menu with Copy
 * and Translation. The chosen command is handled in OnMenuPress, using the parent control saved by
 * the click.
 */
using System;
using System.Drawing;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	/// <summary>
	/// Represents a text item on a help page.
	/// </summary>
	internal class HelpTextData: IHelpPageItem
	{
		#region Fields

		private int MyHeight;
		private int MyPrintHeight;
		private LangText MyText = new LangText();
		private PeldeLia.PopupMenu MyMenu;
		/// <summary>
		/// This is set on each click so that the menu handler, which runs later, can reach the host
		/// control.
		/// </summary>
		private HCControl MyParent;
		private Version MyVersion = new Version(1,0);
		private Version MyMaxVersion = new Version(2147483647,0);

		#endregion Fields
		#region Constructors

		public HelpTextData(LangText NewText)
		{
			MyText = NewText;
		}

		public HelpTextData(XmlNode N)
		{
			if (N["maxversion"] != null) MyMaxVersion = new Version(N["maxversion"].Value);
			if (N["version"] != null) MyVersion = new Version(N["version"].Value);
			MyText = new LangText(N.InnerText);
		}

		#endregion Constructors
		#region IHelpPageItem Members

		public ClickableTypes Clickable
		{
			get
			{
				return ClickableTypes.Text;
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

		public bool Click(HCControl Parent, HCPoint P)
		{
			MyParent = Parent;
			// The menu is built on the first click and then reused. Only the visibility of
			// Translation is recalculated on each click.
			if (MyMenu == null)
			{
				MyMenu = new PeldeLia.PopupMenu();
				MyMenu.AddItem(new HCMenuItem("~Copy", "Copy", PeldeLia.Utilities.ImageManager.Get("Copy"), new VObjectString(OnMenuPress), new ShortcutKey()));
				MyMenu.AddItem(new HCMenuItem("~Translation", "Translation", PeldeLia.Utilities.ImageManager.Get("Earth"), new VObjectString(OnMenuPress), new ShortcutKey()));
			}
			// Translation is hidden when the language is US English, unless Tools.IsDebugPC is
			// set.
			MyMenu[1].Visible = (DrarevexSettings.Language != LanguageNames.USEnglish) || Tools.IsDebugPC;

			Parent.Controls.HostControl.ShowPopup(MyMenu, Parent, P);
			return false;
		}

		private void OnMenuPress(object Sender, string NewId)
		{
			if (NewId != null)
			{
				switch(NewId)
				{
					case "Copy":
						// The displayed text is copied only if it is not empty.
						string t = MyText.Text;
						if (!string.IsNullOrEmpty(t)) HCClipboard.SetText(t);
						break;

					case "Translation":
						// The Language tab is opened with the raw Value, with every '~' removed.
						MyParent.Controls.HostControl.ShowTab("Language", MyText.Value.Replace("~", string.Empty));
						break;
				}
			}
		}

		public string BasicText
		{
			get
			{
				return MyText.Text;
			}
		}

		public void GetSearchWords(System.Collections.Generic.Dictionary<string, int> NewWords)
		{
			HelpData.ParseSearchWords(NewWords, (string)MyText);
		}

		public bool Contains(System.Collections.Generic.List<string> Words)
		{
			// The text is lowercased before IndexOf. Any one word is enough for a match, and the
			// match is a substring, so "art" matches "start".
			for(int i = 0; i < Words.Count; i++)
			{
				if (Tools.StringToLower(MyText.ToString()).IndexOf(Words[i]) > -1) return true;
			}
			return false;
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

		public void Refresh()
		{
			// This lets the LangText update itself, for example after a language change.
			MyText.Refresh();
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
			HCFont f = Art.GetFont(16 * Scale);
			int x = 0;
			int y = 0;
			// MeasureText moves y down as the text wraps within Width, starting from 0. Adding one
			// font height and 10 pixels of spacing gives the height. For example, a final y of 40
			// with a 16-point font gives 66.
			HelpArt.MeasureText(Canvas, (string)Text, f, 0, Width, ref x, ref y);
			int z = y + (int)f.Size;
			if (Print) MyPrintHeight = z + 10;
			else MyHeight = z + 10;
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, System.Collections.Generic.List<string> Search)
		{
			HCFont f = Art.GetFont(16 * Scale);
			int x = Left;
			int y = Top;
			// For right-to-left languages, drawing starts at the right edge. Left and Left + Width
			// are still passed as the bounds for wrapping.
			if (DrarevexSettings.LanguageRTL) x = Left + Width;
		
			// Search is passed on so that DrawText receives the searched words.
			HelpArt.DrawText(Canvas, (string)Text, f, ArtColors.InputTextBrush, Left, Left + Width, ref x, ref y, Print, Search);
		}
		#endregion IHelpPageItem Members
	}
}
