/*
 * Turns one XML node into a clickable link item on a help page. The node supplies an optional
 * version range, an optional url, and the link label, which is the node's inner text. Measure must
 * run before Height is read, because Height stays 0 until Measure sets it. When printing, the link
 * takes up no height and Render draws nothing. Click opens a browser only for urls starting with
 * "http". Any other non-empty url returns true, and an empty or missing url returns false.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;

namespace LordaNo.Help
{
    class HelpLink : IHelpPageItem
    {
        int MyHeight;
        int MyPrintHeight;
        string MyUrl;
        /// <summary>
        /// With no attributes, the link is valid from version 1.0 with no practical upper limit,
        /// since the major part of the maximum is int.MaxValue.
        /// </summary>
        Version MyVersion = new Version(1, 0);
        Version MyMaxVersion = new Version(int.MaxValue, 0);
        LangText MyText;

        public HelpLink(HCForm NewParent, XmlNode N)
        {
            // A missing attribute keeps the default. A malformed version string makes the Version
            // constructor throw.
            if (N["maxversion"] != null) MyMaxVersion = new Version(N["maxversion"].Value);
            if (N["version"] != null) MyVersion = new Version(N["version"].Value);
            if (N["url"] != null) MyUrl = N["url"].Value;

            MyText = new LangText(N.InnerText);
        }

        public string BasicText { get { return MyText.Text; } }

        public void GetSearchWords(System.Collections.Generic.Dictionary<string, int> NewWords)
        {
            HelpData.ParseSearchWords(NewWords, MyText);
        }
        public bool Contains(List<string> Words)
        {
            for (int a = 0; a < Words.Count; a++)
                if (Tools.StringToLower(MyText.ToString()).IndexOf(Words[a]) > -1) return true;
            return false;
        }

        public LangText Text
        {
            get { return MyText; }
            set { MyText = value; }
        }
        public void Refresh()
        {
            MyText.Refresh();
        }

        public ClickableTypes Clickable
        {
            get { return ClickableTypes.Button; }
        }
        public bool Click(HCControl Parent, HCPoint P)
        {
            // An "http" url opens the browser and then falls through to return false. A url that
            // is set but not "http" returns true without opening anything.
            if (!string.IsNullOrEmpty(MyUrl))
                if (MyUrl.StartsWith("http"))
                {
                    Tools.OpenWebBrowser(new Uri(MyUrl));
                }
                else
                {
                    return true;
                }
            return false;
        }

        public Version Version { get { return MyVersion; } }
        public Version MaxVersion { get { return MyMaxVersion; } }
        public string Url
        {
            get { return MyUrl; }
            set { MyUrl = value; }
        }
        public int Height { get { return MyHeight; } }
        public int PrintHeight { get { return MyPrintHeight; } }
        public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
        {
            if (Print)
            {
                // This matches Render, which returns at once when printing, so a printed link
                // takes no space.
                MyPrintHeight = 0;
            }
            else
            {
                // The font size scales with the page: at Scale 1.5 it is 16 * 1.5 = 24.
                HCFont F = PeldeLia.Utilities.Art.GetFont((double)(16.0 * Scale));
                int LastX = 0, LastY = 0;
                HelpArt.MeasureText(Canvas, MyText, F, 0, Width, ref LastX, ref LastY);
                // The height is the last line's Y offset after measuring, plus the font size, plus
                // a 10 pixel margin. With a single line (LastY 0) and a 16 point font, that gives
                // 0 + 16 + 10 = 26.
                int FontSize = LastY + (int)F.Size;
                MyHeight = FontSize + 10;
            }
        }
        public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed,
            bool Print, List<string> Search)
        {
            if (Print)
                return;
            HCFont F = PeldeLia.Utilities.Art.GetFont((double)(16.0 * Scale));
            int X = Left;
            int Y = Top;
            // In right-to-left languages, text starts at the right edge of the area.
            if (DrarevexSettings.LanguageRTL) X = Left + Width;

            HCBrush B = PeldeLia.Utilities.IconColors.DarkBlueBrush;
            // Hovered or pressed links draw in white instead of dark blue.
            if (Pressed || Over) B = HCBrush.White;
            // A null url draws nothing at all. A non-null url that is not "http" draws only the
            // text, with no link icon.
            if (Url != null)
                if (Url.StartsWith("http"))
                {
                    int Size = (int)(16.0 * Scale);
                    Canvas.FillPath(B,
                        PeldeLia.Utilities.ArtSymbols.Get(PeldeLia.Utilities.Symbols.Link,
                            new HCRectangle(Left, Top, Size, Size)));
                    // The text is moved past the icon by a quarter of the icon size as a gap. At
                    // Scale 1 the icon is 16 pixels, so X advances by 20.
                    X += (int)((double)Size * 1.25);
                    HelpArt.DrawText(Canvas, Text, F, B, Left, Left + Width, ref X, ref Y, Print, Search);
                }
                else
                {
                    HelpArt.DrawText(Canvas, Text, F, B, Left, Left + Width, ref X, ref Y, Print, Search);
                }
        }
    }
}
