/*
 * Holds one help-page entry made of an optional icon, a bold title, a sub text, a note and a
 * shortcut, read from an XML node or built from an icon name and title. Search code uses
 * GetSearchWords and Contains over the three texts, and the page layout calls Measure before
 * Render: both apply the same 34 * Scale indent and 6 * Scale top offset when an icon is present,
 * so changing one without the other makes heights and drawing disagree. A click lazily builds a
 * popup menu whose handler copies the sub text or opens the Language tab.
 */
#region

using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using PeldeLia.Xml;

#endregion

namespace LordaNo.Help
{
	/// <summary>
	/// Contains data on a Help Menu icon
	/// </summary>
	internal class HelpIconData : IHelpPageItem
	{
		private int MyHeight;

		private int MyPrintHeight;

		/// <summary>
		/// Defaults of 1.0 and Int32.MaxValue.0 make an entry with no version attributes apply to
		/// every version.
		/// </summary>
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(Int32.MaxValue, 0);

		private String MyImage;
		private LangText MyText;
		private LangText MySubText;
		private LangText MyNote;
		private Boolean MyPro;

		private ShortcutKey MyShortcut = new ShortcutKey();

		/// <summary>
		/// Displayed when a user clicks on it
		/// </summary>
		private PopupMenu MyMenu;

		/// <summary>
		/// The parent control
		/// </summary>
		private HCControl MyParent;

		/// <summary>
		/// The default constructor
		/// </summary>
		public HelpIconData()
		{
		}

		/// <summary>
		/// Menu Constructor
		/// </summary>
		public HelpIconData(String NewIcon, LangText NewText)
		{
			// Sub text and note stay unset with this constructor.
			MyText = NewText;
			MyImage = NewIcon;
		}

		/// <summary>
		/// The XML Constructor
		/// </summary>
		public HelpIconData(XmlNode N)
		{
			// Every attribute is optional and keeps its field default when absent; "pro" goes
			// through Convert.ToBoolean, which accepts only "true" or "false" in any case and
			// throws otherwise.
			if (null != N["maxversion"]) {
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (null != N["version"]) {
				MyVersion = new Version(N["version"].Value);
			}

			if (null != N["text"]) {
				MyText = new LangText(N["text"].Value);
			}

			if (null != N["subtext"]) {
				MySubText = new LangText(N["subtext"].Value);
			}

			if (null != N["note"]) {
				MyNote = new LangText(N["note"].Value);
			}

			if (null != N["shortcut"]) {
				MyShortcut = new ShortcutKey(N["shortcut"].Value);
			}

			if (null != N["pro"]) {
				MyPro = Convert.ToBoolean(N["pro"].Value);
			}

			// The node's inner text is taken as the icon name, so an element with no content
			// yields an empty image and no icon is drawn.
			MyImage = N.InnerText;
		}

		/// <summary>
		/// Fills words with key/value pairs
		/// </summary>
		public void GetSearchWords(Dictionary<String, Int32> NewWords)
		{
			HelpData.ParseSearchWords(NewWords, MyText);
			HelpData.ParseSearchWords(NewWords, MySubText);
			HelpData.ParseSearchWords(NewWords, MyNote);
		}

		/// <summary>
		/// Does this contain these words?
		/// </summary>
		public Boolean Contains(List<String> Words)
		{
			// Each text is lower-cased but the search words are not, so words must already be
			// lower case to match; the first hit returns true and an empty list returns false.
			for (Int32 a = 0; a < Words.Count; a++) {
				if (MyText.Text != null && Tools.StringToLower(MyText.Text).IndexOf(Words[a]) > -1) {
					return true;
				} else if (MySubText.Text != null && Tools.StringToLower(MySubText.ToString()).IndexOf(Words[a]) > -1) {
					return true;
				} else if (MyNote.Text != null && Tools.StringToLower(MyNote.ToString()).IndexOf(Words[a]) > -1) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// PRO feature?
		/// </summary>
		public Boolean Pro
		{
			get { return MyPro; }
		}

		/// <summary>
		/// Are we clickable
		/// </summary>
		public ClickableTypes Clickable
		{
			get { return ClickableTypes.Text; }
		}

		/// <summary>
		/// Cick happens
		/// </summary>
		public Boolean Click(HCControl Parent, HCPoint P)
		{
			// Kept so OnMenuPress can reach the host control to open the Language tab.
			MyParent = Parent;

			// The menu is built once, on the first click, so whether the title translation entry
			// exists depends on Text and SubText at that moment.
			if (null == MyMenu) {
				MyMenu = new PopupMenu();
				MyMenu.AddItem(new HCMenuItem("~Copy", "Copy", ImageManager.Get("Copy"), OnMenuPress, new ShortcutKey()));

				if (!String.IsNullOrEmpty(MySubText.Value) && !String.IsNullOrEmpty(MyText.Value)) {
					MyMenu.AddItem(new HCMenuItem("~TitleTranslation", "TitleTranslation", ImageManager.Get("Earth"), OnMenuPress, new ShortcutKey()));
				}

				MyMenu.AddItem(new HCMenuItem("~Translation", "Translation", ImageManager.Get("Earth"), OnMenuPress, new ShortcutKey()));
			}

			// Runs on every click, so the second entry's visibility follows the current language:
			// hidden in US English except on a debug PC.
			MyMenu[1].Visible = DrarevexSettings.Language != LanguageNames.USEnglish || Tools.IsDebugPC;
			Parent.Controls.HostControl.ShowPopup(MyMenu, Parent, P);
			// Always false, whatever happens in the menu.
			return false;
		}

		/// <summary>
		/// Menu button has been pressed
		/// </summary>
		private void OnMenuPress(Object Sender, String NewId)
		{
			switch (NewId) {
				case "Copy":
					// Only the sub text is copied; an empty or null sub text leaves the clipboard
					// untouched.
					String MyCopyText = MySubText.Text;

					if (!String.IsNullOrEmpty(MyCopyText)) {
						HCClipboard.SetText(MyCopyText);
					}
					break;
				case "Translation":
					// Opens the Language tab on the sub text's value with tildes removed, falling
					// back to the title when there is no sub text.
					if (String.IsNullOrEmpty(MySubText.Value)) {
						MyParent.Controls.HostControl.ShowTab("Language", MyText.Value.Replace("~", String.Empty));
					} else {
						MyParent.Controls.HostControl.ShowTab("Language", MySubText.Value.Replace("~", String.Empty));
					}
					break;
				case "TitleTranslation":
					if (!String.IsNullOrEmpty(MyText.Value)) {
						MyParent.Controls.HostControl.ShowTab("Language", MyText.Value.Replace("~", String.Empty));
					}
					break;
			}
		}

		/// <summary>
		/// The version that this was created with
		/// </summary>
		public Version Version
		{
			get { return MyVersion; }
		}

		/// <summary>
		/// The highest version this applies to
		/// </summary>
		public Version MaxVersion
		{
			get { return MyMaxVersion; }
		}

		/// <summary>
		/// The menu text
		/// </summary>
		public LangText Text
		{
			get { return MyText; }
			set { MyText = value; }
		}

		/// <summary>
		/// The text shown when you're in the map and look up help items
		/// </summary>
		public LangText SubText
		{
			get { return MySubText; }
			set { MySubText = value; }
		}

		/// <summary>
		/// Extra note give with the above subtext
		/// </summary>
		public LangText Note
		{
			get { return MyNote; }
			set { MyNote = value; }
		}

		public ShortcutKey Shortcut
		{
			get { return MyShortcut; }
			set { MyShortcut = value; }
		}

		/// <summary>
		/// The icon to render next to this text
		/// </summary>
		public String Image
		{
			get { return MyImage; }
			set { MyImage = value; }
		}

		public void Refresh()
		{
			// The note is not refreshed here.
			MyText.Refresh();
			MySubText.Refresh();
		}

		/// <summary>
		/// Contains the plain string
		/// </summary>
		public String BasicText
		{
			get
			{
				HCStringBuilder S = new HCStringBuilder();
				// Each of the three parts is preceded by a CRLF, so the result starts with a line
				// break.
				S.Append("\r\n" + MyText);
				S.Append("\r\n" + MySubText);
				S.Append("\r\n" + MyNote);
				return S.ToString();
			}
		}

		/// <summary>
		/// The height of this object
		/// </summary>
		public Int32 Height
		{
			get { return MyHeight; }
		}

		/// <summary>
		/// The height of this object when printed
		/// </summary>
		public Int32 PrintHeight
		{
			get { return MyPrintHeight; }
		}

		/// <summary>
		/// Measuring happens of the text
		/// </summary>
		public void Measure(HCGraphics Canvas, Int32 Width, Single Scale, Boolean Print)
		{
			// An entry with no image, title or sub text gets 10 for both heights.
			if (!String.IsNullOrEmpty(MyImage) || !String.IsNullOrEmpty(MyText) || !String.IsNullOrEmpty(MySubText)) {
				Int32 P = 0;
				Int32 Y = 0;

				if (!String.IsNullOrEmpty(MyImage)) {
					// With an icon, text starts 6 * Scale lower and the wrap width shrinks by the
					// 32-pixel icon plus a 2-pixel gap.
					Y = Tools.RoundDouble(6 * Scale);
					Width -= (Int32) (Scale*34f);
				}

				HCFont MyFont = Art.GetFont(16*Scale);
				if (!String.IsNullOrEmpty(MyText)) {
					HCFont F = Art.GetFontBold(16 * Scale);
					// P and Y carry the running horizontal and vertical position, so each later
					// piece continues where the last one ended.
					HelpArt.MeasureText(Canvas, MyText, F, 0, Width, ref P, ref Y);
				}

				if (!String.IsNullOrEmpty(SubText)) {
					// A dot separates each following piece from the one before.
					HelpArt.MeasureDot(0, Width, ref P, ref Y, (Int32) (8*Scale), (Int32) MyFont.Size);
					HelpArt.MeasureText(Canvas, SubText, MyFont, 0, Width, ref P, ref Y);
				}

				if (!String.IsNullOrEmpty(Note)) {
					HelpArt.MeasureDot(0, Width, ref P, ref Y, (Int32) (8*Scale), (Int32) MyFont.Size);
					HelpArt.MeasureText(Canvas, Note, MyFont, 0, Width, ref P, ref Y);
				}

				if (!Shortcut.IsEmpty) {
					HelpArt.MeasureDot(0, Width, ref P, ref Y, (Int32)(8 * Scale), (Int32)MyFont.Size);
					HelpArt.MeasureShortcut(Canvas, Shortcut, MyFont, 0, Width, ref P, ref Y);
				}

				// The last line's font size is added so the bottom line counts in full.
				Int32 L = Y + (Int32) MyFont.Size;

				// With an icon the content is never shorter than the icon: at Scale 1, an L of 22
				// becomes 34, giving a height of 44.
				if (!String.IsNullOrEmpty(MyImage) && L < Scale*34) {
					L = (Int32) (Scale*34);
				}

				// Only the height for the requested mode is updated, so screen and print layouts
				// each need their own Measure call.
				if (Print) {
					MyPrintHeight = L + 10;
				} else {
					MyHeight = L + 10;
				}
			} else {
				MyPrintHeight = 10;
				MyHeight = 10;
			}
		}

		public void Render(HCGraphics Canvas, Int32 Left, Int32 Top, Int32 Width, Single Scale, Boolean Over, Boolean Pressed, Boolean Print, List<String> Search)
		{
			Boolean RTL = DrarevexSettings.LanguageRTL;
			if (RTL) {
				// The Pro badge wins over the New badge unless F5 is held; New shows when this
				// entry's version is at least the running major.minor, e.g. 3.2 against 3.2.
				if (Pro && !Keyboard.F5) {
					// In right-to-left layouts the badge sits just past the right edge, otherwise
					// just before the left edge.
					Art.DrawAddition(Canvas, Additions.Pro, new HCRectangle(Left + Width + 2, Top, (Int32) (14*Scale), (Int32) (14*Scale)));
				} else if (Version >= new Version(Tools.Version.Major, Tools.Version.Minor)) {
					Art.DrawAddition(Canvas, Additions.New, new HCRectangle(Left + Width + 2, Top, (Int32) (14*Scale), (Int32) (14*Scale)));
				}
			} else {
				if (Pro && !Keyboard.F5) {
					Art.DrawAddition(Canvas, Additions.Pro, new HCRectangle(Left - (Int32) (14*Scale) - 2, Top, (Int32) (14*Scale), (Int32) (14*Scale)));
				} else if (Version >= new Version(Tools.Version.Major, Tools.Version.Minor)) {
					Art.DrawAddition(Canvas, Additions.New, new HCRectangle(Left - (Int32) (14*Scale) - 2, Top, (Int32) (14*Scale), (Int32) (14*Scale)));
				}
			}

			if (!String.IsNullOrEmpty(MyImage) || !String.IsNullOrEmpty(MyText) || !String.IsNullOrEmpty(MySubText)) {
				Single Height = 32*Scale;
				Single OurWidth = 32*Scale;

				HCFont MyFont = Art.GetFont(16 * Scale);
				Int32 Y = Top;
				Int32 X = Left;

				if (RTL) {
					// X starts at the right edge for right-to-left text and moves left past the
					// icon.
					X += Width;
				}

				if (!String.IsNullOrEmpty(MyImage)) {
					HCImage Icon = ImageManager.Get(MyImage);
					if (RTL) {
						Canvas.DrawImage(Icon, Left + Width - (Int32) OurWidth, Top, (Int32) OurWidth, (Int32) Height);
						X -= (Int32)(34 * Scale);
					} else {
						Canvas.DrawImage(Icon, Left, Top, (Int32) OurWidth, (Int32) Height);
						X += (Int32) (34*Scale);
					}
					Y += Tools.RoundDouble(6 * Scale);
				}

				// Z is the running position handed to each draw call, matching P in Measure.
				Int32 Z = X;
				if (!String.IsNullOrEmpty(MyText)) {
					HCFont F = Art.GetFontBold(16 * Scale);
					HelpArt.DrawText(Canvas, MyText, F, ArtColors.InputTextBrush, Left, Left + Width, ref Z, ref Y, Print, Search);
				}

				if (!String.IsNullOrEmpty(SubText)) {
					HelpArt.DrawDot(Canvas, ArtColors.HighlightBrush, Left, Left + Width, ref Z, ref Y, (Int32)(8 * Scale), (Int32)MyFont.Size);
					HelpArt.DrawText(Canvas, SubText, MyFont, ArtColors.InputTextBrush, Left, Left + Width, ref Z, ref Y, Print, Search);
				}

				if (!String.IsNullOrEmpty(Note)) {
					HelpArt.DrawDot(Canvas, ArtColors.HighlightBrush, Left, Left + Width, ref Z, ref Y, (Int32)(8 * Scale), (Int32)MyFont.Size);
					// The note is drawn in darker gray to set it apart from the main text.
					HelpArt.DrawText(Canvas, Note, MyFont, HCBrush.DarkerGray, Left, Left + Width, ref Z, ref Y, Print, Search);
				}

				if (!Shortcut.IsEmpty) {
					HelpArt.DrawDot(Canvas, ArtColors.HighlightBrush, Left, Left + Width, ref Z, ref Y, (Int32)(8 * Scale), (Int32)MyFont.Size);
					HelpArt.DrawShortcut(Canvas, Shortcut, MyFont, HCBrush.DarkerGray, Left, Left + Width, ref Z, ref Y, Print, Search);
				}
			}
		}
	}
}
