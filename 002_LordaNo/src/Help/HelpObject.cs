/*
 * Describes one positioned, colored object read from an XML node. The object has a type name,
 * position and size, rotation, start and sweep values, opacity, flags, text, a source, border
 * settings and an ordered list of HelpLine children built from "Line" elements. Missing attributes
 * keep defaults: a blue "Circle" at 50,50, sized 100 by 100, with opacity 100 and no border. The
 * type is read first so it can choose a default fill color before any explicit "color" attribute
 * is applied. After construction, everything is read only.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;

using PeldeLia.Utilities;

namespace LordaNo.Help
{
    class HelpObject
    {
        string MyText;
        string MySrc;
        string MyType = "Circle";

        int MyRotate;
        int MyStart;
        int MySweep;

        bool MySelected;
        bool MyFlipVertical;
        bool MyFlash;
        bool MyAlsoSelected;
        List<HelpLine> MyItems = new List<HelpLine>();

        /// <summary>
        /// ForeColor stays white, because no attribute sets it.
        /// </summary>
        HCColor MyColor = IconColors.Blue;
        HCColor MyBorderColor = IconColors.DarkBlue;
        HCColor MyForeColor = HCColors.White;
        /// <summary>
        /// Border types are stored lowercased, so "Dashed" in the XML is kept as "dashed".
        /// </summary>
        string MyBorderType = "none";
        double MyX = 50;
        double MyY = 50;
        double MyWidth = 100;
        double MyHeight = 100;
        double MyOpacity = 100;

        public HelpObject(XmlNode N)
        {
            if (N["type"] != null)
            {
                MyType = N["type"].Value;
                // Type names are compared case-sensitively. For example, "button" keeps the blue
                // default, while "Button" turns red.
                if (MyType == "Button")
                {
                    MyColor = IconColors.Red;
                }
                else if (MyType == "YouTube" || MyType == "YouTubePlayer")
                {
                    MyColor = HCColors.Black;
                }
            }
            // Rotate, Start and Sweep stay 0 when their attributes are absent.
            if (N["rotate"] != null) MyRotate = Tools.ToInt(N["rotate"].Value);
            if (N["start"] != null) MyStart = Tools.ToInt(N["start"].Value);
            if (N["sweep"] != null) MySweep = Tools.ToInt(N["sweep"].Value);
            if (N["opacity"] != null) MyOpacity = Tools.ToDouble(N["opacity"].Value);

            if (N["x"] != null) MyX = Tools.ToDouble(N["x"].Value);
            if (N["y"] != null) MyY = Tools.ToDouble(N["y"].Value);
            if (N["width"] != null) MyWidth = Tools.ToDouble(N["width"].Value);
            if (N["height"] != null) MyHeight = Tools.ToDouble(N["height"].Value);

            // Each flag stays false when absent. Convert.ToBoolean throws for any value other than
            // "true" or "false", in any letter case.
            if (N["flash"] != null) MyFlash = Convert.ToBoolean(N["flash"].Value);
            if (N["selected"] != null) MySelected = Convert.ToBoolean(N["selected"].Value);
            if (N["alsoselected"] != null) MyAlsoSelected = Convert.ToBoolean(N["alsoselected"].Value);
            if (N["flipvertical"] != null) MyFlipVertical = Convert.ToBoolean(N["flipvertical"].Value);
            
            if (N["text"] != null) MyText = N["text"].Value;
            if (N["src"] != null) MySrc = N["src"].Value;
            if (N["bordertype"] != null) MyBorderType = N["bordertype"].Value.ToLower();
            // The color that the type already chose is passed to Tools.ToColor together with the
            // attribute value.
            if (N["color"] != null) MyColor = Tools.ToColor(N["color"].Value, MyColor);
            if (N["bordercolor"] != null) MyBorderColor = Tools.ToColor(N["bordercolor"].Value, MyBorderColor);
            
            // Only "Line" children are kept, in document order. Other child elements are ignored.
            for (XmlNode I = N.FirstChild; I != null; I = I.NextSibling)
                if (I.Name == "Line")
                    MyItems.Add(new HelpLine(I));
        }

        public int Count { get { return MyItems.Count; } }
        /// <summary>
        /// List indexing throws ArgumentOutOfRangeException when Index is outside 0 to Count - 1.
        /// </summary>
        public HelpLine this[int Index]
        {
            get { return MyItems[Index]; }
        }

        public string Src { get { return MySrc; } }
        public int Rotate
        {
            get { return MyRotate; }
        }
        public int Start { get { return MyStart; } }
        public int Sweep { get { return MySweep; } }
        public double Opacity { get { return MyOpacity; } }

        public double X { get { return MyX; } }
        public double Y { get { return MyY; } }
        public double Width { get { return MyWidth; } }
        public double Height { get { return MyHeight; } }

        public bool Selected { get { return MySelected; } }
        public bool AlsoSelected { get { return MyAlsoSelected; } }
        public bool Flash { get { return MyFlash; } }
        public bool FlipVertical { get { return MyFlipVertical; } }
        public string Text { get { return MyText; } }
        public string Type { get { return MyType; } }
        public string BorderType { get { return MyBorderType; } }
        public HCColor Color { get { return MyColor; } }
        public HCColor BorderColor { get { return MyBorderColor; } }
        public HCColor ForeColor { get { return MyForeColor; } }
    }
}
