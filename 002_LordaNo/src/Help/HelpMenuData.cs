/*
 * Describes a menu shown in help content, read from XML. The node supplies an optional version
 * range, an optional x/y position and "MenuItem" children, which become HelpMenuItemData entries
 * reached through Count and the indexer. Search words and Contains pass the work to each entry in
 * turn. The menu measures and renders nothing itself, so both heights stay 0. It is never
 * clickable.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;

namespace LordaNo.Help
{
    class HelpMenuData : IHelpPageItem
    {
        int MyHeight;
        int MyPrintHeight;
        Version MyVersion = new Version(1, 0);
        Version MyMaxVersion = new Version(int.MaxValue, 0);
        /// <summary>
        /// -1 marks a coordinate that the XML did not give. The parameterless constructor also
        /// keeps -1.
        /// </summary>
        int MyX = -1;
        int MyY = -1;

        List<HelpMenuItemData> MyItems = new List<HelpMenuItemData>();

        /// <summary>
        /// Builds an empty menu with the default versions and no position.
        /// </summary>
        public HelpMenuData()
        {
        }
        public HelpMenuData(XmlNode N)
        {
            if (N["maxversion"] != null) MyMaxVersion = new Version(N["maxversion"].Value);
            if (N["version"] != null) MyVersion = new Version(N["version"].Value);
            if (N["x"] != null) MyX = Tools.ToInt(N["x"].Value);
            if (N["y"] != null) MyY = Tools.ToInt(N["y"].Value);
            // Only elements named "MenuItem" become entries, in document order.
            for (XmlNode I = N.FirstChild; I != null; I = I.NextSibling)
                if (I.Name == "MenuItem")
                {
                    HelpMenuItemData NewData = new HelpMenuItemData(I);
                    // The menu's own version attribute is read before the children, so any entry
                    // with a newer version raises it. For example, a menu at 1.0 holding an entry
                    // at 2.1 ends up at 2.1. MaxVersion is not changed by the entries.
                    if (NewData.Version > MyVersion)
                        MyVersion = NewData.Version;
                    MyItems.Add(NewData);
                }
        }

        public int Count { get { return MyItems.Count; } }
        public HelpMenuItemData this[int Index]
        {
            get { return MyItems[Index]; }
        }
        public void GetSearchWords(System.Collections.Generic.Dictionary<string, int> NewWords)
        {
            for (int a = 0; a < MyItems.Count; a++)
                MyItems[a].GetSearchWords(NewWords);
        }
        public bool Contains(List<string> Words)
        {
            // Stops at the first entry whose text contains any of the words.
            for (int a = 0; a < MyItems.Count; a++)
                if (MyItems[a].Contains(Words))
                    return true;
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
        public int X
        {
            get { return MyX; }
            set { MyX = value; }
        }
        public int Y
        {
            get { return MyY; }
            set { MyY = value; }
        }
        public void Refresh()
        {
        }
        public string BasicText
        {
            get
            {
                // Returns an empty string, so the menu adds no plain text of its own.
                return string.Empty;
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
