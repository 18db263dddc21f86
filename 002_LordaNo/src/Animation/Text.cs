using System;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
    /// <summary>Text that doesn't scroll.</summary>
    [Editable(ReadOnly = true)]
    public class Text : ILibraryItem, IEditableObject, IPropertyPreview
    {
        #region Static

        #endregion

        #region Members

        /// <summary>The text to display.</summary>
        string MyText;

        /// <summary>The text options.</summary>
        WebFont MyFont = new WebFont(string.Empty, FontBase.Normal);

        /// <summary>Color to draw the text.</summary>
        HCColor MyColor = HCColors.Black;

        /// <summary>The folder the text is on.</summary>
        string MyFolder;

        /// <summary>Indicates whether to convert text to a PNG when loaded.</summary>
        bool MyConvertToImage;

        /// <summary>Indicates whether the text will have a shadow.</summary>
        TextEffects MyTextEffect;

        /// <summary>Indicates whether the text will be scaled when the movie is scaled.</summary>
        TextScaleTypes MyTextScale;

        /// <summary>Indicates whether text will wrap.</summary>
        bool MyAllowWrap = true;

        /// <summary>Number of pixels the shadow moves.</summary>
        Easing MyShadowWidth = new Easing(4);

        /// <summary>Number of pixels the shadow moves.</summary>
        Easing MyShadowHeight = new Easing(4);

        /// <summary>Embed the font instead of referencing it.</summary>
        bool MyEmbed;

        #endregion

        #region Initialize

        /// <summary>Make a Text with default settings and the given text.</summary>
        /// <param name="NewText">The text to display.</param>
        public Text(string NewText)
        {
            MyText = NewText;
        }

        /// <summary>Load a text from XML.</summary>
        /// <param name="N">The node to read.</param>
        public Text(XmlNode N)
        {
            // Body text becomes the content; attributes are read one by one and any that are
            // missing keep the field defaults.
            MyText = N.InnerText;
            if (N["folder"] != null)
                MyFolder = N["folder"].Value;
            if (N["color"] != null) MyColor = Tools.ToColor(N["color"].Value, HCColors.Black);
            // Unlike TextBox, the font is read before the remaining attributes.
            MyFont = new WebFont(string.Empty, N, FontBase.Normal);
            if (N["converttoimage"] != null) MyConvertToImage = Convert.ToBoolean(N["converttoimage"].Value);
            if (N["allowwrap"] != null)
                MyAllowWrap = Convert.ToBoolean(N["allowwrap"].Value);
            if (N["texteffect"] != null)
            {
                try
                {
                    // An unknown effect name keeps the default effect and loading carries on.
                    MyTextEffect = (TextEffects)Enum.Parse(typeof(TextEffects), N["texteffect"].Value);
                }
                catch { }
            }
            if (N["textscale"] != null)
            {
                try
                {
                    // An unknown scale name keeps the default scale and loading carries on.
                    MyTextScale = (TextScaleTypes)Enum.Parse(typeof(TextScaleTypes), N["textscale"].Value);
                }
                catch { }
            }
            // Shadow offsets default to 4 and are written only when they differ, so a missing
            // attribute restores 4.
            if (N["shadowwidth"] != null)
                MyShadowWidth = new Easing(Tools.ToInt(N["shadowwidth"].Value));
            if (N["shadowheight"] != null)
                MyShadowHeight = new Easing(Tools.ToInt(N["shadowheight"].Value));
            if (N["embed"] != null) MyEmbed = Convert.ToBoolean(N["embed"].Value);
        }

        /// <summary>Clone a Text.</summary>
        /// <param name="NewText">The Text to clone.</param>
        public Text(Text NewText)
        {
            MyText = NewText.Content;
            MyEmbed = NewText.Embed;
            MyColor = NewText.Color;
            MyFont = NewText.Font.Duplicate();
            MyConvertToImage = NewText.ConvertToImage;
            MyAllowWrap = NewText.AllowWrap;
            MyTextEffect = NewText.TextEffect;
            MyTextScale = NewText.TextScale;
            // The shadow values are assigned, not duplicated, so the clone holds the same Easing
            // references.
            MyShadowWidth = NewText.ShadowWidth;
            MyShadowHeight = NewText.ShadowHeight;
            MyFolder = NewText.Folder;
        }

        #endregion

        #region ILibraryItem

        public bool HasScriptId { get { return false; } }
        /// <summary>
        /// Text drawn as an image reports no vertical text.
        /// </summary>
        public bool HasVerticalText { get { return !ConvertToImage; } }
        public bool HasWebPage { get { return false; } }
        public bool HasOuterBorder { get { return false; } }
        public int RotateDivision { get { return 0; } }
        public bool AllowInTimeline { get { return true; } }
        public bool AllowReload { get { return false; } }
        public bool AllowRename { get { return false; } }
        public bool AllowSave { get { return false; } }
        public bool AllowInMovie { get { return true; } }
        public bool AllowConvertToImage { get { return false; } }
        public bool ContainsImages { get { return false; } }
        public bool ContainsImage(string Image) { return false; }
        public bool AllowFlip { get { return true; } }
        public bool AllowSkew { get { return true; } }
        public bool AllowEdit { get { return false; } }
        public string Folder
        {
            get
            {
                return MyFolder;
            }
            set
            {
                MyFolder = value;
            }
        }
        public HCSize DefaultSize { get { return new HCSize(200, 50); } }
        public LibraryItemTypes Type { get { return LibraryItemTypes.Text; } }
        public ILibraryItem Duplicate()
        {
            return new Text(this);
        }

        #endregion

        #region IEditableObject

        /// <summary>The text to display.</summary>
        [Editable(MultiLine = true)]
        public string Content
        {
            get { return MyText; }
            set { MyText = value; GlobalChange.ChangeValue(this, "Content"); }
        }

        /// <summary>Whether to wrap the text</summary>
        [Editable(Requires = new string[] { "!ConvertToImage" }, Help = "~AllowWrapHelp")]
        public bool AllowWrap
        {
            get { return MyAllowWrap; }
            set
            {
                if (MyAllowWrap != value)
                {
                    MyAllowWrap = value;
                    GlobalChange.ChangeValue(this, "AllowWrap");
                }
            }
        }
        /// <summary>Render the text as an image.</summary>
        [Editable(Help = "~ConvertToImageHelp")]
        public bool ConvertToImage
        {
            get { return MyConvertToImage; }
            set
            {
                if (MyConvertToImage != value)
                {
                    MyConvertToImage = value;
                    GlobalChange.ChangeValue(this, "ConvertToImage");
                }
            }
        }
        /// <summary>Color to draw the text.</summary>
        [Editable(Help = "~ColorHelp")]
        public HCColor Color
        {
            get { return MyColor; }
            set
            {
                if (MyColor != value)
                {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                }
            }
        }
        /// <summary>The font options for the text.</summary>
        [Editable(Help = "~WebFontHelp")]
        public WebFont Font
        {
            get { return MyFont; }
            set
            {
                if (!MyFont.Matches(value))
                {
                    MyFont = value;
                    GlobalChange.ChangeValue(this, "Font");
                }
            }
        }
        /// <summary>Indicates whether the text will be scaled when the movie is resized.</summary>
        [Editable(Requires = new string[] { "!ConvertToImage" }, Help = "~TextScaleHelp")]
        public TextScaleTypes TextScale
        {
            get { return MyTextScale; }
            set
            {
                if (MyTextScale != value)
                {
                    MyTextScale = value;
                    GlobalChange.ChangeValue(this, "TextScale");
                }
            }
        }
        /// <summary>Indicates the kind of effect applied to text.</summary>
        [Editable(Requires = new string[] { "ConvertToImage" }, Help = "~TextEffectHelp")]
        public TextEffects TextEffect
        {
            get { return MyTextEffect; }
            set
            {
                if (MyTextEffect != value)
                {
                    MyTextEffect = value;
                    GlobalChange.ChangeValue(this, "TextEffect");
                }
            }
        }

        /// <summary>Whether or not the shadow setting should be visible.</summary>
        public bool HasShadow
        {
            // Shadow sizes are shown only for image text with some effect chosen.
            get { return ConvertToImage && MyTextEffect != TextEffects.None; }
        }
        /// <summary>Horizontal size of shadow.</summary>
        [Editable(Min = -25, Max = 25, Requires = new string[] { "HasShadow" }, Help = "~ShadowWidthHelp")]
        public Easing ShadowWidth
        {
            get { return MyShadowWidth; }
            set
            {
                if (MyShadowWidth != value)
                {
                    MyShadowWidth = value;
                    GlobalChange.ChangeValue(this, "ShadowWidth");
                }
            }
        }
        /// <summary>Vertical size of shadow.</summary>
        [Editable(Min = -25, Max = 25, Requires = new string[] { "HasShadow" }, Help = "~ShadowHeightHelp")]
        public Easing ShadowHeight
        {
            get { return MyShadowHeight; }
            set
            {
                if (MyShadowHeight != value)
                {
                    MyShadowHeight = value;
                    GlobalChange.ChangeValue(this, "ShadowHeight");
                }
            }
        }

        /// <summary>Whether the pro-only settings are shown.</summary>
        public bool IsPro
        {
            // The pro-only settings show only while F5 is reported as held.
            get { return Keyboard.F5; }
        }
        /// <summary>Storess the font as an Id.</summary>
        [Editable(Requires = new string[] { "ConvertToImage", "IsPro" }, Help = "~EmbedHelp")]
        public bool Embed
        {
            get { return MyEmbed; }
            set
            {
                if (MyEmbed != value)
                {
                    MyEmbed = value;
                    GlobalChange.ChangeValue(this, "Embed");
                }
            }
        }


        /// <summary>The text as a value to implement IEditableObject.</summary>
        public object Value
        {
            get { return MyText; }
            set { MyText = (string)value; GlobalChange.ChangeValue(this, "Value"); }
        }

        #endregion

        #region Members

        /// <summary>Free resources.</summary>
        public void Dispose()
        {
        }

        /// <summary>Determines the objects match the same way-independent settings</summary>
        public bool MatchesStyle(Text NewText)
        {
            // Only font and color are compared; wrapping, effect, scale, shadows and embedding are
            // ignored.
            return NewText.Font.Matches(Font) && 
                NewText.Color == Color;
        }

        /// <summary>Retrieves an image for display in a list.</summary>
        public HCImage GetEditorImage() { return ImageManager.Get("Text"); }

        /// <summary>Retrieves a name for display in a list.</summary>
        public LangText GetEditorName()
        {
            return new LangText("~" + this.GetType().Name);
        }

        /// <summary>Writes the current instance as an XML node.</summary>
        /// <param name="Name">The name to give the item.</param>
        /// <returns>XML representation of the current value.</returns>
        public string ToXml(string Name)
        {
            HCStringBuilder SubXml = new HCStringBuilder();

            // Initialize
            SubXml.Append("\t\t<Text name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(MyFolder))
                SubXml.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            if (MyColor != HCColors.Black) SubXml.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");
            SubXml.Append(MyFont.ToXml());
            if (!MyAllowWrap) SubXml.Append(" allowwrap=\"" + AllowWrap.ToString() + "\"");
            if (MyConvertToImage) SubXml.Append(" converttoimage=\"" + ConvertToImage.ToString() + "\"");
            if (MyTextEffect != TextEffects.None) SubXml.Append(" texteffect=\"" + MyTextEffect.ToString() + "\"");
            if (MyTextScale != TextScaleTypes.TextScaleNone) SubXml.Append(" textscale=\"" + MyTextScale.ToString() + "\"");
            // An offset is written only when it differs from 4, matching the default that loading
            // uses.
            if (ShadowWidth.Value != 4) SubXml.Append(" shadowwidth=\"" + ShadowWidth + "\"");
            if (ShadowHeight.Value != 4) SubXml.Append(" shadowheight=\"" + ShadowHeight + "\"");
            if (MyEmbed) SubXml.Append(" embed=\"" + MyEmbed.ToString() + "\"");
            SubXml.Append(" >" + Tools.XmlEncode(MyText) + "</Text>\r\n");
            return SubXml.ToString();
        }

        /// <summary>The sortable version of the library item's name.</summary>
        public string SortName
        {
            get
            {
                if (string.IsNullOrEmpty(MyText)) return null;
                return MyText;
            }
        }

        /// <summary>Provides the width/height that the image should be drawn inside.</summary>
        public double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>Draws the library item in a preview.</summary>
        /// <param name="Canvas">The HCGraphics used for drawing.</param>
        /// <param name="Box">Where to draw the item.</param>
        /// <param name="Name">Name of the shape being rendered.</param>
        /// <param name="ScriptId">ScriptId of the shape being rendered.</param>
        /// <param name="TextBrush">Color for the text.</param>
        /// <param name="State">Millisecond timer for the state.</param>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            Box = Art.DrawScriptId(Canvas, null, ScriptId, Art.TextHeight, TextBrush, Box);
            HCBrush FontBrush = new HCBrush(Color);
            Canvas.SaveState();
            Canvas.ClipRectangle(Box);
            // Image text is drawn into a bitmap the size of the box, then released after drawing;
            // otherwise the font draws it directly.
            if (ConvertToImage)
            {
                HCImage I = Utilities.PNGRender.TextImage(this, new HCSize(Box.Width, Box.Height),
                               0.5, 0.5);
                Canvas.DrawImage(I, Box);
                I.Dispose();
            } 
            else 
            {
                // Previews pass true where Render passes false for the same argument; otherwise
                // both draw alike.
                MyFont.Render(Canvas, Content, FontBrush, Box, 1.0, true, false, true, AllowWrap, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
            }
            Canvas.RestoreState();
            FontBrush.Dispose();
        }

        /// <summary>Displays mouse editable item in a box.</summary>
        /// <param name="Canvas">The HCGraphics that can be drawn on.</param>
        /// <param name="Box">Where to draw the item.</param>
        /// <param name="Mouse">Where the mouse is.</param>
        /// <param name="State">Millisecond timer for the state.</param>
        public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
        {
            HCBrush FontBrush = new HCBrush(Color);
            // The clip keeps the image or wrapped text from painting outside the box, and the
            // saved state is restored after.
            Canvas.SaveState();
            Canvas.ClipRectangle(Box);
            if (ConvertToImage)
            {
                HCImage I = Utilities.PNGRender.TextImage(this, new HCSize(Box.Width, Box.Height),
                    0.5, 0.5);
                Canvas.DrawImage(I, Box);
                I.Dispose();
            }
            else
            {
                MyFont.Render(Canvas, Content, FontBrush, Box, 1.0, false, false, true, AllowWrap, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
            }
            Canvas.RestoreState();
            FontBrush.Dispose();
        }
        #endregion
    }
}
