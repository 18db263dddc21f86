/*
 * Represents an HTML content block as a library item that is loaded from XML, edited through
 * change-notifying properties, previewed as a coloured swatch and written back to XML. Item-wide
 * style lives in private fields, while a dictionary keyed by id holds per-id overrides of content,
 * colour and fill type. The Get methods read an override when one exists and otherwise fall back
 * to the item-wide value. SetColor and SetContent create overrides on first use, and Reset
 * discards them all. ToXml omits settings equal to their field initializers, so the XML
 * constructor restores the same values.
 */
namespace LordaNo.Animation
{
    using LordaNo.CustomValues;
    using PeldeLia;
    using PeldeLia.Languages;
    using PeldeLia.Utilities;
    using PeldeLia.Xml;
    using System;
    using System.Collections.Generic;

    public class HTMLItem : ILibraryItem, IAnimatedObject, IEditableObject
    {
        private string MyFolder;
        private bool MyShowScrollbars;
        private HTMLSource MyHTML;
        /// <summary>
        /// These initializers double as the defaults that ToXml leaves out and that the XML
        /// constructor keeps when an entry is absent. A change here must be mirrored in ToXml's
        /// comparisons, or a value equal to the old comparison constant would be omitted on save
        /// and reload as the new default.
        /// </summary>
        private HCColor MyColor = HCColors.LightGray;
        private HCColor MyBorderColor = HCColors.DarkGray;
        private BasicFillTypes MyFillType = BasicFillTypes.Solid;
        private BorderTypes MyBorderType = BorderTypes.None;
        private int MyBorderWidth = 1;
        private int MyPadding = 1;
        /// <summary>
        /// Per-id overrides. A null id is stored under the empty string, so null and "" share one
        /// entry. Entries exist only after SetColor or SetContent and last until Reset.
        /// </summary>
        private Dictionary<string, HTMLStateDetails> MyIdDetails = new Dictionary<string, HTMLStateDetails>();

        public HTMLItem()
        {
        }

        /// <summary>
        /// Reads settings from an XML node, applying each entry only when it is present, so missing
        /// ones keep the field initializers. If N is null, nothing is read and the HTML source
        /// stays null.
        /// </summary>
        public HTMLItem(XmlNode N)
        {
            if (N != null)
            {
                if (N["folder"] != null)
                {
                    this.MyFolder = N["folder"].Value;
                }
                if (N["showscrollbars"] != null)
                {
                    this.MyShowScrollbars = Convert.ToBoolean(N["showscrollbars"].Value);
                }
                if (N["color"] != null)
                {
                    this.MyColor = Tools.ToColor(N["color"].Value, HCColors.LightGray);
                }
                if (N["bordercolor"] != null)
                {
                    this.MyBorderColor = Tools.ToColor(N["bordercolor"].Value, HCColors.DarkGray);
                }
                if (N["borderwidth"] != null)
                {
                    this.MyBorderWidth = Tools.ToInt(N["borderwidth"].Value);
                }
                if (N["padding"] != null)
                {
                    this.MyPadding = Tools.ToInt(N["padding"].Value);
                }
                if (N["filltype"] != null)
                {
                    // An unrecognised fill type name is swallowed by the empty catch, and the
                    // Solid default stays.
                    try
                    {
                        this.MyFillType = (BasicFillTypes) Enum.Parse(typeof(BasicFillTypes), N["filltype"].Value);
                    }
                    catch
                    {
                    }
                }
                if (N["bordertype"] != null)
                {
                    // An unrecognised border type name is ignored the same way, leaving the None
                    // default.
                    try
                    {
                        this.MyBorderType = (BorderTypes) Enum.Parse(typeof(BorderTypes), N["bordertype"].Value);
                    }
                    catch
                    {
                    }
                }
                // The node's inner text becomes the HTML source, which matches ToXml writing the
                // encoded content as the element's text.
                this.MyHTML = new HTMLSource(N.InnerText);
            }
        }

        /// <summary>
        /// Copies style, folder and HTML from another item. The per-id overrides are not carried
        /// over, so the copy starts with none. The HTML source object is assigned as is and is not
        /// cloned here.
        /// </summary>
        public HTMLItem(HTMLItem NewHTMLItem)
        {
            this.MyHTML = (HTMLSource) NewHTMLItem.Value;
            this.MyFolder = NewHTMLItem.Folder;
            this.MyColor = NewHTMLItem.Color;
            this.MyBorderColor = NewHTMLItem.BorderColor;
            this.MyBorderWidth = NewHTMLItem.BorderWidth;
            this.MyPadding = NewHTMLItem.Padding;
            this.MyFillType = NewHTMLItem.FillType;
            this.MyBorderType = NewHTMLItem.BorderType;
            this.MyFolder = NewHTMLItem.Folder;
            this.MyShowScrollbars = NewHTMLItem.ShowScrollbars;
        }

        public void AddState(Sprite S)
        {
        }

        public double GetEditorImageRatio()
        {
            return 1.0;
        }

        public bool ContainsImage(string Image)
        {
            return false;
        }

        /// <summary>
        /// Goes through the copy constructor, so the duplicate has no per-id overrides even when
        /// this item has some.
        /// </summary>
        public ILibraryItem Duplicate()
        {
            return new HTMLItem(this);
        }

        public void Dispose()
        {
        }

        public HCImage GetEditorImage()
        {
            return ImageManager.Get("HTML");
        }

        public LangText GetEditorName()
        {
            // The key is "~" followed by the runtime type name, for example "~HTMLItem". A
            // subclass would get its own name instead.
            return new LangText("~" + base.GetType().Name);
        }

        /// <summary>
        /// Returns the override's fill type for the id if one exists, otherwise the item-wide fill
        /// type. A null id is looked up as the empty string.
        /// </summary>
        public BasicFillTypes GetFillType(string NewId)
        {
            if (NewId == null)
            {
                NewId = string.Empty;
            }
            if (this.MyIdDetails.ContainsKey(NewId))
            {
                return this.MyIdDetails[NewId].FillType;
            }
            return this.MyFillType;
        }

        /// <summary>
        /// Uses the same lookup as GetFillType. With no override, the raw text of the item-wide
        /// HTML source is returned.
        /// </summary>
        public string GetContent(string NewId)
        {
            if (NewId == null)
            {
                NewId = string.Empty;
            }
            if (this.MyIdDetails.ContainsKey(NewId))
            {
                return this.MyIdDetails[NewId].Content;
            }
            return this.MyHTML.Value;
        }

        /// <summary>
        /// Uses the same lookup, falling back to the item-wide fill colour.
        /// </summary>
        public HCColor GetColor(string NewId)
        {
            if (NewId == null)
            {
                NewId = string.Empty;
            }
            if (this.MyIdDetails.ContainsKey(NewId))
            {
                return this.MyIdDetails[NewId].Color;
            }
            return this.MyColor;
        }

        /// <summary>
        /// Compares only the visual settings: scrollbars, border colour, border type, border width,
        /// fill colour and fill type. Padding, folder and HTML content are ignored, so two items
        /// with different text can still match.
        /// </summary>
        public bool MatchesStyle(HTMLItem NewHTMLItem)
        {
            return ((((NewHTMLItem.ShowScrollbars == this.ShowScrollbars) && (NewHTMLItem.BorderColor == this.BorderColor)) && ((NewHTMLItem.BorderType == this.BorderType) && (NewHTMLItem.BorderWidth == this.BorderWidth))) && ((NewHTMLItem.Color == this.Color) && (NewHTMLItem.FillType == this.FillType)));
        }

        /// <summary>
        /// Draws a square swatch as tall as the box at its left edge, then the name and script id
        /// to its right. For example, with Box left 10, top 20, width 200 and height 30, the shadow
        /// is at (13,23) with size 28, the swatch is at (11,21) with size 28, and the text area
        /// starts at x 44 with width 166.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            // The shadow is drawn first and sits 2 pixels further right and down than the swatch.
            // The swatch then covers all of it except a strip along its right and bottom edges.
            Canvas.FillRectangle(ArtColors.ShadowBrush, new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
            HCRectangle Rectangle = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            if (this.FillType != BasicFillTypes.None)
            {
                HCBrush Brush = null;
                if (this.FillType == BasicFillTypes.Solid)
                {
                    Brush = new HCBrush(this.Color);
                }
                Canvas.FillRectangle(Brush, Rectangle);
                Brush.Dispose();
            }
            // The border width is mapped to a preview pen of 1 to 3 pixels. Widths 1–3 give 1 and
            // 4–7 give 2, while 8 or more, and also 0 or below, give 3. For example, width 5 gives
            // a 2-pixel pen.
            if (this.BorderType != BorderTypes.None)
            {
                int Thickness = 0;
                if ((this.BorderWidth > 0) && (this.BorderWidth < 4))
                {
                    Thickness = 1;
                }
                else if ((this.BorderWidth >= 4) && (this.BorderWidth < 8))
                {
                    Thickness = 2;
                }
                else
                {
                    Thickness = 3;
                }
                HCPen Pen = new HCPen(this.BorderColor, (float) Thickness);
                // The border type value is used directly as the pen's dash style.
                Pen.DashStyle = this.BorderType;
                Canvas.DrawRectangle(Pen, Rectangle);
                Pen.Dispose();
            }
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, (Box.Width - 4) - Box.Height, Box.Height));
        }

        /// <summary>
        /// Dropping all overrides makes every Get method fall back to the item-wide values again.
        /// </summary>
        public void Reset()
        {
            this.MyIdDetails.Clear();
        }

        /// <summary>
        /// Updates an existing override's colour. Otherwise it creates an override holding the
        /// current HTML text and a Solid fill, not the item's own fill type.
        /// </summary>
        public void SetColor(string NewId, HCColor NewColor)
        {
            if (NewId == null)
            {
                NewId = string.Empty;
            }
            if (this.MyIdDetails.ContainsKey(NewId))
            {
                this.MyIdDetails[NewId].Color = NewColor;
            }
            else
            {
                this.MyIdDetails.Add(NewId, new HTMLStateDetails(this.MyHTML.Value, NewColor, BasicFillTypes.Solid));
            }
        }

        /// <summary>
        /// A new override takes the item-wide colour and fill type, so only its content differs. An
        /// existing override keeps its colour and fill and changes only its content.
        /// </summary>
        public void SetContent(string NewId, string NewContent)
        {
            if (NewId == null)
            {
                NewId = string.Empty;
            }
            if (this.MyIdDetails.ContainsKey(NewId))
            {
                this.MyIdDetails[NewId].Content = NewContent;
            }
            else
            {
                this.MyIdDetails.Add(NewId, new HTMLStateDetails(NewContent, this.Color, this.MyFillType));
            }
        }

        /// <summary>
        /// Emits one tab-indented HTML element ending in CRLF. The name is always written, while
        /// the other attributes are written only when they differ from the initializer defaults.
        /// The content is written as encoded element text.
        /// </summary>
        public string ToXml(string Name)
        {
            HCStringBuilder Builder = new HCStringBuilder();
            Builder.Append("\t\t<HTML name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(this.MyFolder))
            {
                Builder.Append(" folder=\"" + Tools.AttEncode(this.MyFolder) + "\"");
            }
            if (this.MyColor != HCColors.LightGray)
            {
                Builder.Append(" color=\"" + Tools.FromColor(this.MyColor) + "\"");
            }
            if (this.MyBorderColor != HCColors.DarkGray)
            {
                Builder.Append(" bordercolor=\"" + Tools.FromColor(this.MyBorderColor) + "\"");
            }
            if (this.MyFillType != BasicFillTypes.Solid)
            {
                Builder.Append(" filltype=\"" + this.MyFillType.ToString() + "\"");
            }
            if (this.MyBorderType != BorderTypes.None)
            {
                Builder.Append(" bordertype=\"" + this.MyBorderType.ToString() + "\"");
            }
            if (this.MyBorderWidth != 1)
            {
                Builder.Append(" borderwidth=\"" + this.MyBorderWidth.ToString() + "\"");
            }
            if (this.MyPadding != 1)
            {
                Builder.Append(" padding=\"" + this.MyPadding.ToString() + "\"");
            }
            // Only true is ever written. The bool formats as "True", which Convert.ToBoolean in
            // the XML constructor parses back.
            if (this.ShowScrollbars)
            {
                Builder.Append(" showscrollbars=\"" + this.ShowScrollbars + "\"");
            }
            Builder.Append(" >" + Tools.XmlEncode((string) this.HTML) + "</HTML>\r\n");
            return Builder.ToString();
        }

        public void Update(double TimeChange, double MovieSpeed)
        {
        }

        /// <summary>
        /// Each editable property setter stores the value and calls GlobalChange.ChangeValue with
        /// the property's name only when the value actually changes. Assigning the same value
        /// raises nothing.
        /// </summary>
        [Editable(Help="~EditHTMLHelp")]
        public HTMLSource HTML
        {
            get
            {
                return this.MyHTML;
            }
            set
            {
                if (this.MyHTML != value)
                {
                    this.MyHTML = value;
                    GlobalChange.ChangeValue(this, "HTML");
                }
            }
        }

        [Editable(Help="~FillTypeHelp")]
        public BasicFillTypes FillType
        {
            get
            {
                return this.MyFillType;
            }
            set
            {
                if (this.MyFillType != value)
                {
                    this.MyFillType = value;
                    GlobalChange.ChangeValue(this, "FillType");
                }
            }
        }

        [Editable(Help="~ColorHelp")]
        public HCColor Color
        {
            get
            {
                return this.MyColor;
            }
            set
            {
                if (this.MyColor != value)
                {
                    this.MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                }
            }
        }

        [Editable(Help="~BorderTypeHelp")]
        public BorderTypes BorderType
        {
            get
            {
                return this.MyBorderType;
            }
            set
            {
                if (this.MyBorderType != value)
                {
                    this.MyBorderType = value;
                    GlobalChange.ChangeValue(this, "BorderType");
                }
            }
        }

        [Editable(RequiresValue=new string[] { "BorderType", "!None" }, Help="~BorderColorHelp")]
        public HCColor BorderColor
        {
            get
            {
                return this.MyBorderColor;
            }
            set
            {
                if (this.MyBorderColor != value)
                {
                    this.MyBorderColor = value;
                    GlobalChange.ChangeValue(this, "BorderColor");
                }
            }
        }

        [Editable(RequiresValue=new string[] { "BorderType", "!None" }, Min=0, Max=100, Help="~BorderWidthHelp")]
        public int BorderWidth
        {
            get
            {
                return this.MyBorderWidth;
            }
            set
            {
                if (this.MyBorderWidth != value)
                {
                    this.MyBorderWidth = value;
                    GlobalChange.ChangeValue(this, "BorderWidth");
                }
            }
        }

        [Editable(Min=0, Max=100, Help="~PaddingHelp")]
        public int Padding
        {
            get
            {
                return this.MyPadding;
            }
            set
            {
                if (this.MyPadding != value)
                {
                    this.MyPadding = value;
                    GlobalChange.ChangeValue(this, "Padding");
                }
            }
        }

        [Editable(Help="~ShowScrollbarsHelp")]
        public bool ShowScrollbars
        {
            get
            {
                return this.MyShowScrollbars;
            }
            set
            {
                if (this.MyShowScrollbars != value)
                {
                    this.MyShowScrollbars = value;
                    GlobalChange.ChangeValue(this, "ShowScrollbars");
                }
            }
        }

        /// <summary>
        /// These Allow and Has flags are fixed constants. Of them, only AllowInMovie, AllowRename,
        /// HasScriptId and HasVerticalText return true.
        /// </summary>
        public bool AllowConvertToImage
        {
            get
            {
                return false;
            }
        }

        public bool AllowEdit
        {
            get
            {
                return false;
            }
        }

        public bool AllowFlip
        {
            get
            {
                return false;
            }
        }

        public bool AllowInMovie
        {
            get
            {
                return true;
            }
        }

        public bool AllowInTimeline
        {
            get
            {
                return false;
            }
        }

        public bool AllowRename
        {
            get
            {
                return true;
            }
        }

        public bool AllowReload
        {
            get
            {
                return false;
            }
        }

        public bool AllowSave
        {
            get
            {
                return false;
            }
        }

        public bool AllowSkew
        {
            get
            {
                return false;
            }
        }

        public bool ContainsImages
        {
            get
            {
                return false;
            }
        }

        public HCSize DefaultSize
        {
            get
            {
                return new HCSize(100, 100);
            }
        }

        /// <summary>
        /// Unlike the editable properties, Folder and Value assign without any change notification.
        /// </summary>
        public string Folder
        {
            get
            {
                return this.MyFolder;
            }
            set
            {
                this.MyFolder = value;
            }
        }

        public bool HasOuterBorder
        {
            get
            {
                return false;
            }
        }

        public bool HasScriptId
        {
            get
            {
                return true;
            }
        }

        public bool HasVerticalText
        {
            get
            {
                return true;
            }
        }

        public bool HasWebPage
        {
            get
            {
                return false;
            }
        }

        public int RotateDivision
        {
            get
            {
                return 90;
            }
        }

        public string SortName
        {
            get
            {
                return null;
            }
        }

        public LibraryItemTypes Type
        {
            get
            {
                return LibraryItemTypes.HTML;
            }
        }

        /// <summary>
        /// Value exposes the same HTML source as the HTML property. The setter casts, so a non-null
        /// value that is not an HTMLSource throws InvalidCastException.
        /// </summary>
        public object Value
        {
            get
            {
                return this.MyHTML;
            }
            set
            {
                this.MyHTML = (HTMLSource) value;
            }
        }
    }
}
