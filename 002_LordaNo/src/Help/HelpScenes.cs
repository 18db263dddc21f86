/*
 * Draws a help illustration of a "Scenes" dialog, stacked as a titlebar, a library of items and
 * "Add"/"OK" buttons. The data comes from an XML node: optional version attributes set the version
 * range, and each direct LibraryItem child becomes a HelpLibraryItem. Measure must run before the
 * height is read, and it stores screen and print heights separately. Render passes one Y position
 * by reference through the three HelpRender calls. The item is neither clickable nor searchable.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System;
using System.Collections.Generic;

namespace LordaNo.Help
{
    internal class HelpScenes : IHelpPageItem
    {
        private int MyHeight;
        private int MyPrintHeight;
        private List<HelpLibraryItem> MyItems = new List<HelpLibraryItem>();
        private System.Version MyVersion = new System.Version(1, 0);
        /// <summary>
        /// With an Int32.MaxValue major version as the default, there is no upper version limit
        /// unless a "maxversion" attribute is given.
        /// </summary>
        private System.Version MyMaxVersion = new System.Version(Int32.MaxValue, 0);
        public HelpScenes(XmlNode N)
        {
            // System.Version parses strings such as "2.1"; a malformed attribute value makes the
            // constructor throw.
            if (N["maxversion"] != null)
            {
                MyMaxVersion = new System.Version(N["maxversion"].Value);
            }
            if (N["version"] != null)
            {
                MyVersion = new System.Version(N["version"].Value);
            }
            // Only direct children named LibraryItem are read, in document order; any other child
            // node is ignored.
            for (XmlNode C = N.FirstChild; C != null; C = C.NextSibling)
            {
                if (C.Name == "LibraryItem")
                {
                    MyItems.Add(new HelpLibraryItem(C));
                }
            }
        }

        public string BasicText
        {
            get
            {
                return null;
            }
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
                return ClickableTypes.None;
            }
        }
        
        public bool Click(HCControl Parent, HCPoint P)
        {
            return false;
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
            if (Width > 300 * Scale)
            {
                Width = (int)(300 * Scale);
            }

            if (Print)
            {
                // The height is a 10 px margin, plus the titlebar and button heights times the
                // scale, plus the measured library. Screen and print results go to separate
                // fields, so measuring for one does not overwrite the other.
                MyPrintHeight = 10 + (int)(Scale * (HelpRender.TitlebarHeight + HelpRender.DialogButtonsHeight)) + HelpRender.MeasureLibraryAndBorders(MyItems, Scale);
            }
            else
            {
                MyHeight = 10 + (int)(Scale * (HelpRender.TitlebarHeight + HelpRender.DialogButtonsHeight)) + HelpRender.MeasureLibraryAndBorders(MyItems, Scale);
            }
        }

        public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            // Right is taken before the width is clamped, so in right-to-left layout the narrowed
            // dialog stays against the original right edge. For example, Left 0, Width 500 and
            // Scale 1 give Width 300 and Left 200.
            int Right = Left + Width;
            if (Width > 300 * Scale)
            {
                Width = (int)(300 * Scale);
            }

            if (DrarevexSettings.LanguageRTL)
            {
                Left = Right - Width;
            }

            // Each render call advances Y by the height it drew, so this call order sets the
            // vertical stacking.
            int Y = Top;

            // Titlebar
            HelpRender.RenderTitlebar(Canvas, "Scene", "~Scenes", true, Left, ref Y, Width, Scale);

            // Library.
            HelpRender.RenderLibrary(Canvas, MyItems, Left, ref Y, Width, Scale);

            // "Add" and "OK" buttons.
            HelpRender.RenderDialogButtons(Canvas, "~Add", "~OK", Left, ref Y, Width, Scale);
        }

        #endregion
    }
}
