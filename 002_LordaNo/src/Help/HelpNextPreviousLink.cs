/*
 * Help page item that shows the previous page's title on the left half and the next page's title
 * on the right half, both taken from the attached page. Measure sizes both texts and stores the
 * right text's width, which Render uses to right-align the next link, so Measure must run before
 * Render. OverRight, which is not assigned in this class, picks the half that Click tests and that
 * Render highlights. The item adds no searchable text and takes no space when printed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.Help
{
    class HelpNextPreviousLink : IHelpPageItem
    {
        private int MyHeight;
        private int MyPrintHeight;
        private int RightWidth;
        /// <summary>
        /// The defaults are a lowest version of 1.0 and a highest of int.MaxValue.0, so without XML
        /// attributes the item applies to every version from 1.0 up.
        /// </summary>
        private Version MyVersion = new System.Version(1, 0);
        private Version MyMaxVersion = new System.Version(int.MaxValue, 0);
        public bool OverRight;
        private HelpPageData MyPage;

        public HelpNextPreviousLink(HCForm NewParent, XmlNode N)
        {
            // A null node keeps both defaults. An attribute value that System.Version cannot parse
            // throws here.
            if (N != null)
            {
                if (N["maxversion"] != null)
                {
                   MyMaxVersion = new System.Version(N["maxversion"].Value);
                }
                if (N["version"] != null)
                {
                    MyVersion = new System.Version(N["version"].Value);
                }
            }
        }

        public HelpPageData Page
        {
            get
            {
                return MyPage;
            }
            set
            {
                MyPage = value;
            }
        }

        /// <summary>
        /// No text, words or matches are reported, so a search never finds or highlights this item.
        /// </summary>
        public string BasicText
        {
            get
            {
                return null;
            }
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
        #region IHelpPageItem Members

        public ClickableTypes Clickable
        {
            get 
            {
                return ClickableTypes.Button;
            }
        }

        /// <summary>
        /// Only reports whether a link exists on the half chosen by OverRight and does not navigate
        /// itself. For example, OverRight true with no NextPage returns false even when a previous
        /// page exists.
        /// </summary>
        public bool Click(HCControl Parent, HCPoint P)
        {
            if ((Page != null) && (Page.NextPage != null) && (OverRight))
            {
                return true;
            }
            if ((Page != null) && (Page.PreviousPage != null) && (!OverRight))
            {
                return true;
            }
            return false;
        }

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
            // When printing, the print height is zero, so the links are left out of printed pages.
            if (Print)
            {
                MyPrintHeight = 0;
                return;
            }

            if (MyPage == null)
            {
                MyHeight = 0;
                return;
            }

            HCFont F = PeldeLia.Utilities.Art.GetFont(16 * Scale);
            int PH = 0;
            int PWidth = 0;
            if (MyPage.PreviousPage != null)
            {
                // Each text is measured within half the width, which matches the half it is drawn
                // into.
                HelpArt.MeasureText(Canvas, "◄ " + MyPage.PreviousPage.Text, F, 0, Width / 2, ref PWidth, ref PH);
            }
            int NH = 0;
            int NWidth = 0;
            if (MyPage.NextPage != null)
            {
                HelpArt.MeasureText(Canvas, MyPage.NextPage.Text + " ►", F, 0, Width / 2, ref NWidth, ref NH);
                // Only updated when a next page exists, which is also the only case in which
                // Render reads it.
                RightWidth = NWidth;
            }

            // Height is the taller text, plus one font size, plus 10. Text heights 20 and 18 at
            // font size 16 give 20 + 16 + 10 = 46.
            int MyHeight2 = Math.Max(PH, NH) + (int)F.Size;
            MyHeight = MyHeight2 + 10;
        }

        public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            HCFont F = PeldeLia.Utilities.Art.GetFont(16 * Scale);
            int TextLeft = Left;
            int TextTop = Top;
            // In right-to-left layout the previous link starts from the right edge instead of from
            // Left.
            if (DrarevexSettings.LanguageRTL)
            {
                TextLeft = Left + Width;
            }

            if (MyPage == null)
            {
                return;
            }

            HCBrush Brush = null;
            if (MyPage.PreviousPage != null)
            {
                Brush = PeldeLia.Utilities.IconColors.DarkBlueBrush;
                // Hover or press turns only the link on the side chosen by OverRight white; the
                // other link stays dark blue.
                if (Pressed || Over)
                {
                    if (!OverRight)
                    {
                        Brush = HCBrush.White;
                    }
                }
                HelpArt.DrawText(Canvas, "◄ " + MyPage.PreviousPage.Text, F, Brush, Left, Left + Width / 2, ref TextLeft, ref TextTop, Print, Search);
            }

            if (MyPage.NextPage != null)
            {
                Brush = PeldeLia.Utilities.IconColors.DarkBlueBrush;
                if (Pressed || Over)
                {
                    if (OverRight)
                    {
                        Brush = HCBrush.White;
                    }
                }
                // Right-aligns the next link using the width stored by Measure, one pixel in from
                // the right edge.
                TextLeft = Left + Width - 1 - RightWidth;
                HelpArt.DrawText(Canvas, MyPage.NextPage.Text + " ►", F, Brush, Left + Width / 2, Left + Width, ref TextLeft, ref TextTop, Print, Search);
            }
        }

        #endregion
    }
}
