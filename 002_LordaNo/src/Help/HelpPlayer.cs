/*
 * Describes one player item on a help page, read from an XML element. The item takes its version
 * range and background colour from attributes, a list of objects from its Object children, and an
 * optional menu. Measure sets a fixed height that grows with the scale. Render draws a "Play"
 * title bar and then the player, at most 600 scaled pixels wide.
 */
namespace LordaNo.Help
{
    using PeldeLia;
    using PeldeLia.Xml;
    using System;
    using System.Collections.Generic;

    internal class HelpPlayer : IHelpPageItem
    {
        private HCColor MyColor = HCColors.White;
        private int MyHeight;
        private int MyPrintHeight;
        private List<HelpObject> MyItems = new List<HelpObject>();
        private string MyImageFolder;
        private Version MyVersion = new Version(1, 0);
        /// <summary>
        /// With int.MaxValue as the major number, an item without a maxversion attribute has in
        /// practice no upper version limit.
        /// </summary>
        private Version MyMaxVersion = new Version(0x7fffffff, 0);
        private HelpMenuData MyMenu;

        public HelpPlayer(XmlNode N, string NewImages)
        {
            this.MyImageFolder = NewImages;
            if (N["maxversion"] != null)
            {
                this.MyMaxVersion = new Version(N["maxversion"].Value);
            }
            if (N["version"] != null)
            {
                this.MyVersion = new Version(N["version"].Value);
            }
            if (N["color"] != null)
            {
                // Tools.ToColor is given white as its fallback, so the colour falls back to white
                // when the attribute cannot be read.
                this.MyColor = Tools.ToColor(N["color"].Value, HCColors.White);
            }
            // Object children are collected in order. When there are several Menu children, the
            // last one replaces the earlier ones, and children with any other name are skipped.
            for (XmlNode node = N.FirstChild; node != null; node = node.NextSibling)
            {
                if (node.Name == "Object")
                {
                    this.MyItems.Add(new HelpObject(node));
                    continue;
                }
                if (node.Name == "Menu")
                {
                    this.MyMenu = new HelpMenuData(node);
                }
            }
        }

        public HelpMenuData Menu =>
            this.MyMenu;

        public string ImageFolder =>
            this.MyImageFolder;

        public HCColor Color =>
            this.MyColor;

        /// <summary>
        /// Null text and a Contains that always returns false keep the player out of page text
        /// search.
        /// </summary>
        public string BasicText =>
            null;

        public Version Version =>
            this.MyVersion;

        public Version MaxVersion =>
            this.MyMaxVersion;

        public ClickableTypes Clickable =>
            ClickableTypes.None;

        public bool Click(HCControl Parent, HCPoint P) => 
            false;

        public void GetSearchWords(Dictionary<string, int> NewWords)
        {
        }

        public bool Contains(List<string> Words) => 
            false;

        public void Refresh()
        {
        }

        public int Height =>
            this.MyHeight;

        public int PrintHeight =>
            this.MyPrintHeight;

        /// <summary>
        /// The height depends only on the scale: at Scale 1.5 it is 10 + 600 = 610. Print and
        /// screen heights are kept apart, so measuring for print leaves the screen height as it
        /// was.
        /// </summary>
        public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
        {
            if (Width > ((int) (Scale * 600f)))
            {
                Width = (int) (Scale * 600f);
            }
            if (Print)
            {
                this.MyPrintHeight = 10 + ((int) (Scale * 400f));
            }
            else
            {
                this.MyHeight = 10 + ((int) (Scale * 400f));
            }
        }

        public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            // The right edge is taken before the width is capped, so in right-to-left layouts the
            // block can be aligned to it.
            int num = Left + Width;
            if (Width > ((int) (Scale * 600f)))
            {
                Width = (int) (Scale * 600f);
            }
            if (DrarevexSettings.LanguageRTL)
            {
                // For example, Left 0, Width 1000 and Scale 1 cap the width at 600, and
                // right-to-left layout moves Left to 400.
                Left = num - Width;
            }
            // Top is passed by reference, so after the title bar it points below it, and the
            // player is drawn from there.
            HelpRender.RenderTitlebar(Canvas, "Play", "~Player", true, Left, ref Top, Width, Scale);
            HelpRender.RenderPlayer(Canvas, this, this.MyItems, Left, ref Top, Width, Scale);
        }
    }
}
