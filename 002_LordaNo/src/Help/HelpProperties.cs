/*
 * Describes a properties panel on a help page, read from an XML element. The element gives the
 * version range, an optional object type with its text and index, and a list of Property children.
 * Measure adds the panel bar, the object row and the property rows to get the height. Render draws
 * the panel bar, then the object row when a type is given, then the properties, at most 300 scaled
 * pixels wide.
 */
namespace LordaNo.Help
{
    using PeldeLia;
    using PeldeLia.Xml;
    using System;
    using System.Collections.Generic;

    internal class HelpProperties : IHelpPageItem
    {
        private string MyText = null;
        /// <summary>
        /// Defaults to 1; the index attribute, when present, is converted with Tools.ToInt.
        /// </summary>
        private int MyIndex = 1;
        private List<HelpProperty> MyItems = new List<HelpProperty>();
        private Version MyVersion = new Version(1, 0);
        private Version MyMaxVersion = new Version(0x7fffffff, 0);
        /// <summary>
        /// Null when there is no type attribute; Render then draws a bar without an icon and leaves
        /// out the object row.
        /// </summary>
        private string MyType;
        private int MyHeight;
        private int MyPrintHeight;

        public HelpProperties(XmlNode N, string NewImageFolder)
        {
            if (N["maxversion"] != null)
            {
                this.MyMaxVersion = new Version(N["maxversion"].Value);
            }
            if (N["version"] != null)
            {
                this.MyVersion = new Version(N["version"].Value);
            }
            if (N["index"] != null)
            {
                this.MyIndex = Tools.ToInt(N["index"].Value);
            }
            if (N["type"] != null)
            {
                this.MyType = N["type"].Value;
            }
            if (N["text"] != null)
            {
                this.MyText = N["text"].Value;
            }
            // Only Property children are read, in order. Each one gets the same image folder.
            for (XmlNode node = N.FirstChild; node != null; node = node.NextSibling)
            {
                if (node.Name == "Property")
                {
                    this.MyItems.Add(new HelpProperty(node, NewImageFolder));
                }
            }
        }

        public string Text =>
            this.MyText;

        public int Index =>
            this.MyIndex;

        public string Type =>
            this.MyType;

        /// <summary>
        /// This item gives no text to search.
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
        /// The height is 10, plus the scaled panel bar and object row heights, plus whatever
        /// HelpRender.MeasurePropertiesAndBorders returns for the property list. The object row is
        /// counted whether or not a type is set. The result goes to the print or screen slot
        /// according to Print.
        /// </summary>
        public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
        {
            if (Width > ((int) (Scale * 300f)))
            {
                Width = (int) (Scale * 300f);
            }
            if (Print)
            {
                this.MyPrintHeight = 10 + ((int) (Scale * (HelpRender.PanelbarHeight + HelpRender.PropertyObjectHeight))) + HelpRender.MeasurePropertiesAndBorders(this.MyItems, Scale);
            }
            else
            {
                this.MyHeight = 10 + ((int) (Scale * (HelpRender.PanelbarHeight + HelpRender.PropertyObjectHeight))) + HelpRender.MeasurePropertiesAndBorders(this.MyItems, Scale);
            }
        }

        public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            // The right edge is taken before the width is capped at 300 scaled pixels, so
            // right-to-left layouts can align the panel to it.
            int num = Left + Width;
            if (Width > ((int) (Scale * 300f)))
            {
                Width = (int) (Scale * 300f);
            }
            if (DrarevexSettings.LanguageRTL)
            {
                Left = num - Width;
            }
            // Top is passed by reference through each render call, so the bar, the object row and
            // the properties stack downward in that order.
            if (this.MyType == null)
            {
                HelpRender.RenderPanelbar(Canvas, null, "~Properties", Left, ref Top, Width, Scale);
            }
            else
            {
                HelpRender.RenderPanelbar(Canvas, "Movie", "~Properties", Left, ref Top, Width, Scale);
                // The type is passed twice, once in the first argument and again after the text,
                // followed by the index.
                HelpRender.RenderPropertyObject(Canvas, this.Type, this.Text, this.Type, this.Index, Left, ref Top, Width, Scale);
            }
            HelpRender.RenderProperties(Canvas, this.MyItems, Left, ref Top, Width, Scale);
        }
    }
}
