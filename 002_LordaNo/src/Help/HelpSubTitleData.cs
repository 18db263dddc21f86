/*
 * Shows a section subtitle in a help page: localized text with an optional icon, a "pro" flag and
 * a version range read from XML. Render centres a bold line and places the icon before it, or
 * after it in right-to-left layout. It also draws a Pro or New marker just left of the item. A
 * click opens a popup menu with Copy and Translation; the menu callback uses the parent stored at
 * that click. The subtitle adds its words to the search index and matches searches by substring.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System;
using System.Collections.Generic;

namespace LordaNo.Help
{
    internal class HelpSubTitleData : IHelpPageItem
    {
        private int MyHeight;
        private int MyPrintHeight;
        private string MyIcon;
        private bool MyPro;
        private LangText MyText = new LangText();
        /// <summary>
        /// Created on the first click and reused afterwards.
        /// </summary>
        private PopupMenu MyMenu;
        /// <summary>
        /// Stored at each click so OnMenuPress can reach the host control later.
        /// </summary>
        private HCControl MyParent;
        private System.Version MyVersion = new System.Version(1, 0);
        private System.Version MyMaxVersion = new System.Version(int.MaxValue, 0);

        /// <summary>
        /// Subtitle built in code, with no icon or pro flag and the default version range.
        /// </summary>
        public HelpSubTitleData(LangText NewText)
        {
            MyText = NewText;
        }

        public HelpSubTitleData(XmlNode N)
        {
            if (N["pro"] != null)
            {
                MyPro = Convert.ToBoolean(N["pro"].Value);
            }
            if (N["maxversion"] != null)
            {
                MyMaxVersion = new System.Version(N["maxversion"].Value);
            }
            if (N["version"] != null)
            {
                MyVersion = new System.Version(N["version"].Value);
            }
            if (N["icon"] != null)
            {
                MyIcon = N["icon"].Value;
            }
            // The inner text becomes the LangText; Translation later strips every "~" from its
            // Value.
            MyText = new LangText(N.InnerText);
        }

        public bool Pro
        {
            get
            {
                return MyPro;
            }
        }
        public void GetSearchWords(Dictionary<string, int> NewWords)
        {
            HelpData.ParseSearchWords(NewWords, MyText);
        }

        #region IHelpPageItem Members

        public System.Version Version
        {
            get
            {
                return MyVersion;
            }
        }
        public System.Version MaxVersion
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
                return ClickableTypes.Text;
            }
        }
        public bool Click(HCControl Parent, HCPoint P)
        {
            MyParent = Parent;
            if (MyMenu == null)
            {
                MyMenu = new PopupMenu();
                MyMenu.AddItem(new HCMenuItem("~Copy", "Copy", ImageManager.Get("Copy"), new VObjectString(OnMenuPress)));
                MyMenu.AddItem(new HCMenuItem("~Translation", "Translation", ImageManager.Get("Earth"), new VObjectString(OnMenuPress)));
            }
            // Visibility is set again on each click: Translation appears for any language except
            // US English, and always on a debug PC.
            MyMenu[1].Visible = DrarevexSettings.Language != LanguageNames.USEnglish || Tools.IsDebugPC;
            Parent.Controls.HostControl.ShowPopup(MyMenu, Parent, P);
            return false;
        }

        void OnMenuPress(object Sender, string NewId)
        {
            switch (NewId)
            {
                case "Copy":
                    {
                        // Copies the displayed text, not its Value; nothing is copied when it is
                        // empty.
                        string T = MyText.Text;
                        if (!string.IsNullOrEmpty(T))
                        {
                            HCClipboard.SetText(T);
                        }
                    }
                    break;
                case "Translation":
                    // Every "~" is removed, so "~HelpA" opens the Language tab at "HelpA".
                    MyParent.Controls.HostControl.ShowTab("Language", MyText.Value.Replace("~",string.Empty));
                    break;
            }
        }

        public string BasicText
        {
            get
            {
                return MyText.Text;
            }
        }

        public bool Contains(List<string> Words)
        {
            // True if any word appears. Only the text is lowercased, so the words must already be
            // lowercase to match.
            for (int I = 0; I < Words.Count; I++)
            {
                if (Tools.StringToLower(MyText.ToString()).IndexOf(Words[I]) > -1)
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

        public string Icon
        {
            get
            {
                return MyIcon;
            }
            set
            {
                MyIcon = value;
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
        #endregion

        #region IHelpItem Members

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
            // The height is a fixed 30 × Scale whatever the text length, and print uses the same
            // value.
            MyHeight = (int)(30 * Scale);
            MyPrintHeight = MyHeight;
        }

        public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            // The Pro marker takes precedence while Keyboard.F5 is false. Otherwise New is shown
            // when the item's version is at least the app's major.minor; with the app at 3.2,
            // version 3.2 shows New and 3.1 doesn't. Either marker is a 16 × Scale square, 2 px
            // left of Left.
            if (Pro && !Keyboard.F5)
            {
                Art.DrawAddition(Canvas, Additions.Pro, new HCRectangle(Left - ((int)(16 * Scale)) - 2, Top, (int)(16 * Scale), (int)(16 * Scale)));
            }
            else if (Version >= new Version(Tools.Version.Major, Tools.Version.Minor))
            {
                Art.DrawAddition(Canvas, Additions.New, new HCRectangle(Left - ((int)(16 * Scale)) - 2, Top, (int)(16 * Scale), (int)(16 * Scale)));
            }
            HCFont FontTitle = Art.GetFontBold(20 * Scale);

            int X = 0;
            int Y = 0;
            // Measuring from 0,0 gives the line's width and height, which are used to centre it.
            HelpArt.MeasureText(Canvas, Text, FontTitle, 0, Width, ref X, ref Y);
            int LineHeight = Y + (int)FontTitle.Size;
            int LineWidth = X;

            bool RTL = DrarevexSettings.LanguageRTL;
            if (RTL)
            {
                if (string.IsNullOrEmpty(Icon))
                {
                    // X is the right end of the centred text, because right-to-left drawing runs
                    // leftward. With Width 400 and a line width of 100, the text spans Left+150 to
                    // Left+250.
                    X = Left + ((Width + LineWidth) / 2);
                    // Centres the line vertically in a 20 × Scale band.
                    Y = Top + (int)(((20 * Scale) - LineHeight) / 2);
                    HelpArt.DrawText(Canvas, Text, FontTitle, ArtColors.InputTextBrush, Left, Left + Width, ref X, ref Y, Print, Search);
                }
                else
                {
                    // The text plus a 22 × Scale icon slot is centred as one group. In
                    // right-to-left layout the icon takes the right end and the text ends 22 ×
                    // Scale left of it.
                    int IconLeft = Left + ((int)((Width + LineWidth + 22 * Scale) / 2));
                    Art.DrawImageInCentre(Canvas, ImageManager.Get(Icon), new HCRectangle(IconLeft - (int)(20 * Scale), Top, (int)(20 * Scale), (int)(20 * Scale)));
                    X = IconLeft - (int)(22 * Scale);
                    Y = Top + (int)(((20 * Scale) - LineHeight) / 2);
                    HelpArt.DrawText(Canvas, Text, FontTitle, ArtColors.InputTextBrush, Left, Left + Width, ref X, ref Y, Print, Search);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Icon))
                {
                    X = Left + ((Width - LineWidth) / 2);
                    Y = Top + (int)(((20 * Scale) - LineHeight) / 2);
                    HelpArt.DrawText(Canvas, Text, FontTitle, ArtColors.InputTextBrush, Left, Left + Width, ref X, ref Y, Print, Search);
                }
                else
                {
                    // Left-to-right: the icon starts the centred group, and the text begins 22 ×
                    // Scale after the icon's left edge.
                    int IconLeft = Left + ((int)((Width - LineWidth - 22 * Scale) / 2));
                    Art.DrawImageInCentre(Canvas, ImageManager.Get(Icon), new HCRectangle(IconLeft, Top, (int)(20 * Scale), (int)(20 * Scale)));
                    X = IconLeft + (int)(22 * Scale);
                    Y = Top + (int)(((20 * Scale) - LineHeight) / 2);
                    HelpArt.DrawText(Canvas, Text, FontTitle, ArtColors.InputTextBrush, Left, Left + Width, ref X, ref Y, Print, Search);
                }
            }
        }

        #endregion
    }
}
