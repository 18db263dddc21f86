/*
 * Holds one code sample on a help page. Its text comes from a plain string or from an XML node
 * whose attributes set the type, object, event, index and version range. Leading indentation is
 * stripped from each line, and the result is split into coloured characters by the parser that
 * matches the type. Measure must run before Height or PrintHeight are read. Measure and Render
 * make the same "Edit" layout decision, which caps the width at 600 scaled pixels and puts a tab
 * and an event header above the code. Clicking opens a popup whose Copy item puts the plain text
 * on the clipboard.
 */
namespace LordaNo.Help
{
    using PeldeLia;
    using PeldeLia.Languages;
    using PeldeLia.Menus;
    using PeldeLia.Utilities;
    using PeldeLia.Xml;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class HelpCodeData : IHelpPageItem
    {
        /// <summary>
        /// Heights from the last screen and print Measure calls; both stay 0 until Measure runs.
        /// </summary>
        private int MyHeight;
        private int MyPrintHeight;
        private LangText MyText = new LangText();
        private StringPlus MyTextPlus = new StringPlus();
        private LangText MyObject = new LangText();
        private LangText MyEvent = new LangText();
        private Version MyVersion = new Version(1, 0);
        /// <summary>
        /// The default upper bound uses the largest int as its major number, so a node without
        /// maxversion has no effective limit.
        /// </summary>
        private Version MyMaxVersion = new Version(0x7fffffff, 0);
        /// <summary>
        /// The default type when the node has no type attribute; it selects the script parser.
        /// </summary>
        private string MyType = "Script";
        private int MyIndex;
        private PopupMenu MyMenu;

        /// <summary>
        /// Text built this way is always parsed as script.
        /// </summary>
        public HelpCodeData(string NewText)
        {
            this.MyText = new LangText(this.Parse(NewText));
            this.MyTextPlus = CodeParser.ParseScript((string) this.MyText);
        }

        public HelpCodeData(XmlNode N)
        {
            if (N["maxversion"] != null)
            {
                this.MyMaxVersion = new Version(N["maxversion"].Value);
            }
            if (N["version"] != null)
            {
                this.MyVersion = new Version(N["version"].Value);
            }
            if (N["type"] != null)
            {
                this.MyType = N["type"].Value;
            }
            if (N["object"] != null)
            {
                this.MyObject = new LangText(N["object"].Value);
            }
            if (N["event"] != null)
            {
                this.MyEvent = new LangText(N["event"].Value);
            }
            if (N["index"] != null)
            {
                this.MyIndex = Tools.ToInt(N["index"].Value);
            }
            this.MyText = new LangText(this.Parse(N.InnerText));
            // "XML", "CSS" and "HTML" each get their own parser, and "None" keeps the text
            // uncoloured. Any other value, including the default "Script", uses the script parser.
            switch (this.MyType)
            {
                case "XML":
                    this.MyTextPlus = CodeParser.ParseXML((string) this.MyText);
                    break;

                case "CSS":
                    this.MyTextPlus = CodeParser.ParseCSS((string) this.MyText);
                    break;

                case "HTML":
                    this.MyTextPlus = CodeParser.ParseHTML((string) this.MyText);
                    break;

                case "None":
                    this.MyTextPlus = new StringPlus((string) this.MyText);
                    break;

                default:
                    this.MyTextPlus = CodeParser.ParseScript((string) this.MyText);
                    break;
            }
        }

        public string BasicText =>
            this.MyText.Text;

        /// <summary>
        /// Trims the whole value, then drops whitespace at the start of each line while keeping CR
        /// and LF, so "  a\n    b" becomes "a\nb". Lines holding only whitespace become empty. Null
        /// or empty input is returned as is.
        /// </summary>
        private string Parse(string Value)
        {
            if (string.IsNullOrEmpty(Value))
            {
                return Value;
            }
            Value = Value.Trim();
            HCStringBuilder builder = new HCStringBuilder();
            bool lineStart = true;
            int index = 0;
            while (index < Value.Length)
            {
                char ch = Value[index];
                if ((ch != '\r') && (ch != '\n'))
                {
                    if (!lineStart)
                    {
                        builder.Append(ch);
                    }
                    else if (!char.IsWhiteSpace(ch))
                    {
                        lineStart = false;
                        builder.Append(ch);
                    }
                }
                else
                {
                    builder.Append(ch);
                    lineStart = true;
                }
                index++;
            }
            return builder.ToString();
        }

        public Version Version =>
            this.MyVersion;

        public Version MaxVersion =>
            this.MyMaxVersion;

        public int Index =>
            this.MyIndex;

        public string Text =>
            (string) this.MyText;

        public LangText Object =>
            this.MyObject;

        public LangText Event =>
            this.MyEvent;

        public ClickableTypes Clickable =>
            ClickableTypes.Text;

        /// <summary>
        /// The menu is created on the first click and reused afterwards. The method returns false
        /// after showing it.
        /// </summary>
        public bool Click(HCControl Parent, HCPoint P)
        {
            if (this.MyMenu == null)
            {
                this.MyMenu = new PopupMenu();
                this.MyMenu.AddItem(new HCMenuItem("~Copy", "Copy", ImageManager.Get("Copy"), new VObjectString(this.OnMenuPress), default(ShortcutKey)));
            }
            Parent.Controls.HostControl.ShowPopup(this.MyMenu, Parent, P);
            return false;
        }

        private void OnMenuPress(object Sender, string NewId)
        {
            // Copies the raw text, not the parsed characters, and does nothing when that text is
            // null or empty.
            if (NewId == "Copy")
            {
                string text = this.MyText.Text;
                if (!string.IsNullOrEmpty(text))
                {
                    HCClipboard.SetText(text);
                }
            }
        }

        public void GetSearchWords(Dictionary<string, int> NewWords)
        {
            HelpData.ParseSearchWords(NewWords, (string) this.MyText);
        }

        /// <summary>
        /// Returns true when any search word occurs in the lowercased ToString() or Value form of
        /// the text. The search words themselves are compared as given, without lowercasing.
        /// </summary>
        public bool Contains(List<string> Words)
        {
            int index = 0;
            while (index < Words.Count)
            {
                if ((Tools.StringToLower(this.MyText.ToString()).IndexOf(Words[index]) > -1) || (Tools.StringToLower(this.MyText.Value).IndexOf(Words[index]) > -1))
                {
                    return true;
                }
                index++;
            }
            return false;
        }

        public void Refresh()
        {
            this.MyText.Refresh();
            this.MyObject.Refresh();
            this.MyEvent.Refresh();
        }

        public int Height =>
            this.MyHeight;

        public int PrintHeight =>
            this.MyPrintHeight;

        public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
        {
            // Edit layout applies to HTML samples and to any sample with an object or an event.
            // Render repeats this test, so both places must change together.
            bool Edit = ((this.MyType == "HTML") || !string.IsNullOrEmpty(this.MyObject.Value)) || !string.IsNullOrEmpty(this.MyEvent.Value);
            if (Edit && (Width > ((int) (Scale * 600f))))
            {
                Width = (int) (Scale * 600f);
            }
            if (Print)
            {
                if (Edit)
                {
                    // The height is 10 pixels of padding plus the code height, plus the scaled tab
                    // and event header heights in Edit layout. Example: Scale 1, header heights
                    // summing to 40 and code 200 give 250.
                    this.MyPrintHeight = (10 + ((int) (Scale * (HelpRender.TabHeight + HelpRender.CodeEventHeight)))) + HelpRender.MeasureCode(Canvas, this.MyTextPlus, Edit, Width, Scale);
                }
                else
                {
                    this.MyPrintHeight = 10 + HelpRender.MeasureCode(Canvas, this.MyTextPlus, Edit, Width, Scale);
                }
            }
            else if (Edit)
            {
                this.MyHeight = (10 + ((int) (Scale * (HelpRender.TabHeight + HelpRender.CodeEventHeight)))) + HelpRender.MeasureCode(Canvas, this.MyTextPlus, Edit, Width, Scale);
            }
            else
            {
                this.MyHeight = 10 + HelpRender.MeasureCode(Canvas, this.MyTextPlus, Edit, Width, Scale);
            }
        }

        public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            int x;
            int y = Top;
            bool Edit = ((this.MyType == "HTML") || !string.IsNullOrEmpty(this.MyObject.Value)) || !string.IsNullOrEmpty(this.MyEvent.Value);
            if (Edit && (Width > ((int) (Scale * 600f))))
            {
                Width = (int) (Scale * 600f);
            }
            int right = Left + Width;
            if (!DrarevexSettings.LanguageRTL)
            {
                x = Left;
            }
            else
            {
                x = right - Width;
            }
            // The header text joins the object, the index, " : " when both object and event exist,
            // the event, and "()" for script. For example, object "Button", index 2 and event
            // "Click" give "Button2 : Click()".
            if (Edit)
            {
                HelpRender.RenderTab(Canvas, this.MyType, this.Object.ToString(), false, x, ref y, Width, Scale);
                string text = null;
                if (!string.IsNullOrEmpty(this.Object.Value))
                {
                    text = text + this.Object.ToString();
                }
                if (this.Index > 0)
                {
                    text = text + this.Index.ToString();
                }
                if ((!string.IsNullOrEmpty(this.Object.Value) && !string.IsNullOrEmpty(this.Event.Value)))
                {
                    text = text + " : ";
                }
                if (!string.IsNullOrEmpty(this.Event.Value))
                {
                    text = text + this.Event.ToString();
                }
                if (this.MyType == "Script")
                {
                    text = text + "()";
                }
                HelpRender.RenderCodeEvent(Canvas, text, x, ref y, Width, Scale);
            }
            // The code is drawn below the headers, because RenderTab and RenderCodeEvent advance y
            // by ref.
            HelpRender.RenderCode(Canvas, this.MyTextPlus, Edit, x, ref y, Width, Scale);
        }
    }
}
