/*
 * Reads a menu bar from XML and draws it as a picture on a help page. The bar keeps a list of
 * buttons built from "MenuButton" child elements, plus an optional version range. The bar has no
 * text and no search content, and clicking it does nothing. Measure sets the screen or print
 * height from the scaled HelpRender.MenuBarHeight plus a 10 pixel margin. Render limits the bar
 * width and passes the button list to HelpRender.RenderMenuBar.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Help
{
    class HelpMenuBar : IHelpPageItem
    {
        int MyHeight;
        int MyPrintHeight;
        List<HelpMenuButton> MyItems = new List<HelpMenuButton>();
        Version MyVersion = new Version(1, 0);
        Version MyMaxVersion = new Version(int.MaxValue, 0);
        public HelpMenuBar(XmlNode N)
        {
            if (N["maxversion"] != null) MyMaxVersion = new Version(N["maxversion"].Value);
            if (N["version"] != null) MyVersion = new Version(N["version"].Value);

            // Child elements with other names are skipped. Buttons keep their document order.
            for (XmlNode I = N.FirstChild; I != null; I = I.NextSibling)
                if (I.Name == "MenuButton")
                    MyItems.Add(new HelpMenuButton(I));
        }
        /// <summary>
        /// Returns null, unlike HelpMenuData, which returns an empty string.
        /// </summary>
        public string BasicText { get { return null; } }
        public Version Version { get { return MyVersion; } }
        public Version MaxVersion { get { return MyMaxVersion; } }
        public List<HelpMenuButton> Items { get { return MyItems; } }
        public ClickableTypes Clickable
        {
            get { return ClickableTypes.None; }
        }
        public bool Click(HCControl Parent, HCPoint P)
        {
            return false;
        }
        public void GetSearchWords(System.Collections.Generic.Dictionary<string, int> NewWords)
        {
        }
        public bool Contains(List<string> Words)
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
            if (Width > (int)(Scale * 300f))
                Width = (int)(Scale * 300f);
            if (Print)
            {
                // The height is 10 plus Scale times MenuBarHeight, truncated to an int.
                MyPrintHeight = 10 + (int)((float)Scale * (float)HelpRender.MenuBarHeight);
            }
            else
            {
                MyHeight = 10 + (int)((float)Scale * (float)HelpRender.MenuBarHeight);
            }
        }

        public void Render(HCGraphics Canvas, int Left, int Top, int Width,
            float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            // The right edge is saved before the width is clamped, so right-to-left bars line up
            // with the full area's right edge. For example, with Left 0, Width 1200 and Scale 1,
            // Width becomes 900 and the right-to-left Left becomes 1200 - 900 = 300.
            int AreaRight = Left + Width;
            if (Width > (int)(Scale * 900.0f))
                Width = (int)(Scale * 900.0f);
            if (DrarevexSettings.LanguageRTL)
                Left = AreaRight - Width;
            // Top is passed by ref, but the updated value stays inside this method.
            HelpRender.RenderMenuBar(Canvas, MyItems, Left, ref Top, Width, Scale);
        }
    }
}
