/*
 * Defines one clickable entry in the search results. It either points at an item on a help page
 * through Page and Index, or carries a list of alternative words for a "did you mean" suggestion.
 * The constructor sets a base weight from the item type. The search page adds the weights of
 * merged hits and attaches their items with AddItems. Text builds a snippet from the page's first
 * paragraph, the hit and the attached items; Title gives the page title or the suggestion label.
 * Measure and Render lay out a dot, a bold title and the snippet, and Click raises OnClick with
 * the entry itself.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System.Collections.Generic;

namespace LordaNo.Help
{
    internal class HelpSearchResult : IHelpPageItem
    {
        public event VObject OnClick;

        /// <summary>
        /// The search page reads Page and Index to merge hits and to fetch video items; the
        /// suggestion constructor leaves them unset.
        /// </summary>
        public HelpPageData Page;
        public int Index;
        private int MyHeight;
        private int MyPrintHeight;
        private int MyWeight = 1;
        private bool MyIsVideo;
        /// <summary>
        /// Extra items from later hits on the same page, appended to the snippet in order.
        /// </summary>
        private List<IHelpPageItem> MyItems = new List<IHelpPageItem>();
        /// <summary>
        /// Non-null only for a suggestion; Text, Title and Render branch on it.
        /// </summary>
        private List<string> MyAlternative;

        public HelpSearchResult(List<string> NewAlternative)
        {
            // A weight of 1000000 keeps the suggestion above every page result after sorting.
            MyWeight = 1000000;
            MyAlternative = NewAlternative;
        }
        public HelpSearchResult(HelpPageData NewPage, int NewIndex)
        {
            Page = NewPage;
            Index = NewIndex;
            IHelpPageItem Item = NewPage[NewIndex];
            // Base weights are 51 for a title hit, 6 for a subtitle hit and 1 otherwise. Video
            // items keep weight 1 and are only flagged, because the search page collects them
            // separately.
            if (Item is HelpTitleData)
            {
                MyWeight += 50;
            }
            else if (Item is HelpSubTitleData)
            {
                MyWeight += 5;
            }
            else if (Item is HelpVideoData)
            {
                MyIsVideo = true;
            }
            else if (Item is HelpVideoListData)
            {
                MyIsVideo = true;
            }

            // A hit on the version information page loses 100, so its title hit drops to -49 and
            // sorts below ordinary hits.
            if (NewPage.Text.Value == "~HelpVersionInformationTitle")
            {
                MyWeight -= 100;
            }
        }

        public List<string> Alternative
        {
            get
            {
                return MyAlternative;
            }
        }

        public string BasicText
        {
            get
            {
                return null;
            }
        }

        public bool IsVideo
        {
            get
            {
                return MyIsVideo;
            }
        }

        public void AddItems(IHelpPageItem Item)
        {
            MyItems.Add(Item);
        }
        public int Weight
        {
            get
            {
                return MyWeight;
            }
            set
            {
                MyWeight = value;
            }
        }

        #region IHelpPageItem Members

        public System.Version Version
        {
            get
            {
                return new System.Version();
            }
        }

        public System.Version MaxVersion
        {
            get
            {
                return new System.Version();
            }
        }

        /// <summary>
        /// Returns one line of plain text for a page item. Icon items join Text, SubText and Note
        /// with " • " and skip empty parts, so Text "A", an empty SubText and Note "B" give "A •
        /// B".
        /// </summary>
        private string GetItemText(IHelpPageItem Item)
        {
            string T = null;
            if (Item is HelpTextData)
            {
                T = ((HelpTextData)Item).Text;
            }
            else if (Item is HelpTitleData)
            {
                T = ((HelpTitleData)Item).Text;
            }
            else if (Item is HelpSubTitleData)
            {
                T = ((HelpSubTitleData)Item).Text;
            }
            else if (Item is HelpCodeData)
            {
                T = ((HelpCodeData)Item).Text;
            }
            else if (Item is HelpIconData)
            {
                HelpIconData I = (HelpIconData)Item;
                T = I.Text;
                if (!string.IsNullOrEmpty(I.SubText))
                {
                    if (!string.IsNullOrEmpty(T))
                    {
                        T += " • ";
                    }
                    T += I.SubText;
                }
                if (!string.IsNullOrEmpty(I.Note))
                {
                    if (!string.IsNullOrEmpty(T))
                    {
                        T += " • ";
                    }
                    T += I.Note;
                }
            }
            else
            {
                T = Page[Index].ToString();
            }
            if (T != null)
            {
                // Line breaks are flattened so each part stays on one line; Text then joins the
                // parts with "\r\n".
                T = T.Trim().Replace("\r\n", " ");
            }
            return T;
        }
        private string Text
        {
            get
            {
                string T = null;
                // Alternative words are joined with single spaces, so ["color", "colour"] gives
                // "color colour".
                if (MyAlternative != null)
                {
                    for (int I = 0; I < MyAlternative.Count; I++)
                    {
                        if (I > 0)
                        {
                            T += " ";
                        }
                        T += MyAlternative[I];
                    }
                    return T;
                }
                IHelpPageItem Item = Page[Index];

                // The page's first paragraph, when index 1 holds text, opens the snippet for
                // context.
                if (Page.Count > 1 && Page[1] is HelpTextData)
                {
                    T = GetItemText(Page[1]);
                }

                // The hit item is added only past index 1, so the title (0) and the opening
                // paragraph (1) are not repeated.
                if (Index > 1)
                {
                    T += "\r\n" + GetItemText(Item);
                }
                for (int I = 0; I < MyItems.Count; I++)
                {
                    T += "\r\n" + GetItemText(MyItems[I]);
                }

                // Long snippets are cut to 400 characters and end with "...", which keeps each
                // entry's height bounded.
                if (T != null && T.Length > 400)
                {
                    T = T.Substring(0, 400) + "...";
                }
                return T;
            }
        }
        private string Title
        {
            get
            {
                if (MyAlternative != null)
                {
                    return Lang.Get("DidYouMean");
                }
                // With no title at index 0 this returns null, and Measure and Render then skip the
                // dot and title line.
                if (Page[0] is HelpTitleData)
                {
                    return ((HelpTitleData)Page[0]).Text.ToString();
                }
                return null;
            }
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
            // Follows the same steps as Render: dot, title, a line advance of 1.3 × the font size,
            // X reset, then the snippet. The two must change together or the measured height won't
            // match what is drawn.
            HCFont FontNormal = Art.GetFont(16 * Scale);
            HCFont FontTitle = Art.GetFontBold(16 * Scale);

            int X = 0;
            int Y = 0;
            string T = Text;
            string Title = this.Title;
            if (!string.IsNullOrEmpty(Title))
            {
                HelpArt.MeasureDot(0, Width, ref X, ref Y, (int)(8 * Scale), (int)FontNormal.Size);
                HelpArt.MeasureText(Canvas, Title, FontTitle, 0, Width, ref X, ref Y);

                Y += (int)(FontTitle.Size * 1.3);
                X = 0;
            }
            if (!string.IsNullOrEmpty(T))
            {
                HelpArt.MeasureText(Canvas, T, FontNormal, 0, Width, ref X, ref Y);
            }
            // At Scale 1 with a 16 px font, 20 (from 20.8) is added for the last line, plus a 10
            // px gap.
            int NewHeight = Y + (int)(FontNormal.Size * 1.3);
            if (Print)
            {
                MyPrintHeight = NewHeight + 10;
            }
            else
            {
                MyHeight = NewHeight + 10;
            }
        }

        public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            HCFont FontNormal = Art.GetFont(16 * Scale);
            HCFont FontTitle = Art.GetFontBold(16 * Scale);

            int X = Left;
            int Y = Top;
            string T = Text;
            string Title = this.Title;
            HCBrush B = ArtColors.InputTextBrush;
            // Text is white while hovered or pressed, to contrast with the highlight behind it.
            if (Over || Pressed)
            {
                B = HCBrush.White;
            }

            if (DrarevexSettings.LanguageRTL)
            {
                // In right-to-left layout, drawing starts at the right edge and returns there
                // after the title.
                X = Left + Width;
                if (!string.IsNullOrEmpty(Title))
                {
                    if (MyAlternative != null)
                    {
                        // A red dot marks a suggestion; page results get the highlight color.
                        HelpArt.DrawDot(Canvas, IconColors.RedBrush, Left, Left + Width, ref X, ref Y, (int)(8 * Scale), (int)FontNormal.Size);
                    }
                    else
                    {
                        HelpArt.DrawDot(Canvas, ArtColors.HighlightBrush, Left, Left + Width, ref X, ref Y, (int)(8 * Scale), (int)FontNormal.Size);
                    }
                    HelpArt.DrawText(Canvas, Title, FontTitle, B, Left, Left + Width, ref X, ref Y, Print, Search);

                    Y += (int)(FontTitle.Size * 1.3);
                    X = Left + Width;
                }
                if (!string.IsNullOrEmpty(T))
                {
                    HelpArt.DrawText(Canvas, T, FontNormal, B, Left, Left + Width, ref X, ref Y, Print, Search);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(Title))
                {
                    if (MyAlternative != null)
                    {
                        HelpArt.DrawDot(Canvas, IconColors.RedBrush, Left, Left + Width, ref X, ref Y, (int)(8 * Scale), (int)FontNormal.Size);
                    }
                    else
                    {
                        HelpArt.DrawDot(Canvas, ArtColors.HighlightBrush, Left, Left + Width, ref X, ref Y, (int)(8 * Scale), (int)FontNormal.Size);
                    }
                    HelpArt.DrawText(Canvas, Title, FontTitle, B, Left, Left + Width, ref X, ref Y, Print, Search);

                    Y += (int)(FontTitle.Size * 1.3);
                    X = Left;
                }
                if (!string.IsNullOrEmpty(T))
                {
                    HelpArt.DrawText(Canvas, T, FontNormal, B, Left, Left + Width, ref X, ref Y, Print, Search);
                }
            }
        }

        public void Refresh()
        {
        }

        #endregion

        #region IHelpPageItem Members


        public void GetSearchWords(Dictionary<string, int> NewWords)
        {

        }

        public bool Contains(List<string> Words)
        {
            return false;
        }

        public ClickableTypes Clickable
        {
            get
            {
                return ClickableTypes.Button;
            }
        }

        /// <summary>
        /// The entry passes itself, and the search page forwards it through OnClickPage; it returns
        /// false.
        /// </summary>
        public bool Click(HCControl Parent, HCPoint P)
        {
            if (OnClick != null)
            {
                OnClick(this);
            }
            return false;
        }

        #endregion
    }
}
