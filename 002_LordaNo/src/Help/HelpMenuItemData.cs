/*
 * Holds one entry of a help menu. It is built either from XML or directly from an icon name and a
 * LangText. From XML it reads an index, a selected flag, a version range and a label from the
 * "text" attribute, and it takes the icon from the node's inner text. Search words, Contains and
 * BasicText all work from the label. Measure and Render do nothing, so Height and PrintHeight stay
 * 0. The entry is never clickable.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Help
{
    class HelpMenuItemData : IHelpPageItem
    {
        int MyHeight;
        int MyPrintHeight;
        int MyIndex;
        string MyImage;
        LangText MyText;
        bool MySelected;
        Version MyVersion = new Version(1, 0);
        Version MyMaxVersion = new Version(int.MaxValue, 0);

        /// <summary>
        /// This leaves the label null. Text must be set before Refresh, GetSearchWords or Contains
        /// is called.
        /// </summary>
        public HelpMenuItemData()
        {
        }
        public HelpMenuItemData(string NewIcon, LangText NewText)
        {
            MyText = NewText;
            MyImage = NewIcon;
        }
        /// <summary>
        /// A node without a "text" attribute also leaves the label null. Contains guards only the
        /// label's inner Text, not the label itself.
        /// </summary>
        public HelpMenuItemData(XmlNode N)
        {
            if (N["index"] != null) MyIndex = Tools.ToInt(N["index"].Value);
            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws for any
            // other string.
            if (N["selected"] != null) MySelected = Convert.ToBoolean(N["selected"].Value);
            if (N["maxversion"] != null) MyMaxVersion = new Version(N["maxversion"].Value);
            if (N["version"] != null) MyVersion = new Version(N["version"].Value);
            if (N["text"] != null) MyText = new LangText(N["text"].Value);
            // The icon name is the node's whole inner text, not an attribute.
            MyImage = N.InnerText;
        }

        public bool Selected { get { return MySelected; } }
        public int Index { get { return MyIndex; } }

        public void GetSearchWords(System.Collections.Generic.Dictionary<string, int> NewWords)
        {
            HelpData.ParseSearchWords(NewWords, MyText);
        }
        public bool Contains(List<string> Words)
        {
            for (int a = 0; a < Words.Count; a++)
                if (MyText.Text != null && Tools.StringToLower(MyText.Text).IndexOf(Words[a]) > -1) return true;
            return false;
        }

        public ClickableTypes Clickable
        {
            get { return ClickableTypes.None; }
        }
        public bool Click(HCControl Parent, HCPoint P)
        {
            return false;
        }

        public Version Version { get { return MyVersion; } }
        public Version MaxVersion { get { return MyMaxVersion; } }
        public LangText Text
        {
            get { return MyText; }
            set { MyText = value; }
        }
        public string Icon
        {
            get { return MyImage; }
            set { MyImage = value; }
        }
        public void Refresh()
        {
            MyText.Refresh();
        }

        public string BasicText
        {
            get
            {
                HCStringBuilder B = new HCStringBuilder();
                // The label is joined to a leading line break through LangText's string
                // conversion. The result starts on its own line when several items' text is
                // concatenated.
                B.Append("\r\n" + MyText);
                return B.ToString();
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
        }
        public void Render(HCGraphics Canvas, int Left, int Top, int Width,
            float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
        }
    }
}
