/*
 * Holds one text style (font family choice, size, line height, decorations, direction and
 * alignment), reads it from and writes it to prefixed XML attributes, draws or measures text with
 * it, and emits it as CSS. The constructors set defaults by FontBase and then, for the XML form,
 * override them from attributes named MyBaseName plus a key; ToXml writes the same keys back and
 * leaves out values equal to the field defaults. Property setters raise OnChanged only when a
 * value really changes. Render, HCPath, ClipPath and Measure share one sizing rule (shrink, scale
 * or zoom) and one alignment rule, and handle boxes with negative width or height by mirroring the
 * canvas.
 */
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System;

namespace LordaNo.CustomValues
{
    public class WebFont
    {
        #region Declarations

        /// <summary>
        /// Point size before any shrink, scale or zoom is applied; the Input base raises it to 20.
        /// </summary>
        int MyFontSize = 12;

        /// <summary>
        /// These initial values are the defaults ToXml compares against, so changing one here also
        /// changes which attributes get written out.
        /// </summary>
        bool MyBold = false;         /* True / False */
        bool MyUnderline = false;    /* True / False */
        bool MyItalic = false;       /* True / False */
        bool MyStrikeout = false;    /* True / False */
        bool MyRightToLeft = false;
        /// <summary>
        /// Center and Middle are the defaults that ToXml leaves out, which is why the XML
        /// constructor must start from the same values.
        /// </summary>
        HAligns MyHAlign = HAligns.Center;
        VAligns MyVAlign = VAligns.Middle;
        /// <summary>
        /// Picks which of the four font name fields below GetFontName and GetFontValue read; the
        /// other three are kept but unused until the type changes.
        /// </summary>
        FontTypes MyFontType = FontTypes.WebSafe;

        /// <summary>
        /// Each family field keeps its own value, so switching FontType back restores the earlier
        /// choice; ToXml writes each one only when it differs from the literal initial value here.
        /// </summary>
        string MyStandardFont = "Arial";
        string MyWebSafeFont = "Arial";
        string MyGoogleFont = "Open Sans";
        string MyCustomFont = "Arial";
        double MyLineHeight = 1.0;
        /// <summary>
        /// Prefix put before every XML attribute name, so several fonts can live side by side on
        /// one node; for example a prefix of "title" gives "titlebold".
        /// </summary>
        string MyBaseName;
        /// <summary>
        /// Chooses the constructor defaults and, through HasFontType, whether the font type may be
        /// edited at all.
        /// </summary>
        FontBase MyBase;

        #endregion

        /// <summary>
        /// Starts from the field initializers and applies per-base defaults: links get underline
        /// on, buttons are forced to the Standard type, inputs become left aligned at size 20.
        /// </summary>
        public WebFont(string NewBaseName, FontBase NewBase)
        {
            MyBase = NewBase;
            MyBaseName = NewBaseName;
            if (NewBase == FontBase.Link) /* Links are underlined by default */
            {
                MyUnderline = true;
            }
            else if (NewBase == FontBase.Button)
            {
                MyFontType = FontTypes.Standard;
            }
            else if (NewBase == FontBase.Input)
            {
                MyHAlign = HAligns.Left;
                MyFontSize = 20;
            }
        }

        /// <summary>
        /// Applies the Link and Button defaults first so that any attribute present then overrides
        /// them; a missing attribute leaves the default alone. Input needs no special case here
        /// because ToXml always writes fontsize and writes halign whenever it is not Center.
        /// </summary>
        public WebFont(string NewBaseName, XmlNode N, FontBase NewBase)
        {
            MyBase = NewBase;
            MyBaseName = NewBaseName;
            if (NewBase == FontBase.Link) /* Links are underlined by default */
            {
                MyUnderline = true;
            }
            else if (NewBase == FontBase.Button)
            {
                MyFontType = FontTypes.Standard;
            }
            // Convert.ToBoolean accepts "True" and "False" in any case, which matches what
            // bool.ToString writes in ToXml; other text makes it throw.
            if (N[MyBaseName + "bold"] != null)
            {
                MyBold = Convert.ToBoolean(N[MyBaseName + "bold"].Value);
            }
            if (N[MyBaseName + "underline"] != null)
            {
                MyUnderline = Convert.ToBoolean(N[MyBaseName + "underline"].Value);
            }
            if (N[MyBaseName + "italic"] != null)
            {
                MyItalic = Convert.ToBoolean(N[MyBaseName + "italic"].Value);
            }
            if (N[MyBaseName + "strikeout"] != null)
            {
                MyStrikeout = Convert.ToBoolean(N[MyBaseName + "strikeout"].Value);
            }
            if (N[MyBaseName + "righttoleft"] != null)
            {
                MyRightToLeft = Convert.ToBoolean(N[MyBaseName + "righttoleft"].Value);
            }
            if (N[MyBaseName + "fontsize"] != null)
            {
                MyFontSize = Tools.ToInt(N[MyBaseName + "fontsize"].Value);
            }
            if (N[MyBaseName + "lineheight"] != null)
            {
                MyLineHeight = Tools.ToDouble(N[MyBaseName + "lineheight"].Value);
            }
            if (N[MyBaseName + "standardfont"] != null)
            {
                MyStandardFont = N[MyBaseName + "standardfont"].Value;
            }
            if (N[MyBaseName + "googlefont"] != null)
            {
                MyGoogleFont = N[MyBaseName + "googlefont"].Value;
            }
            if (N[MyBaseName + "websafefont"] != null)
            {
                MyWebSafeFont = N[MyBaseName + "websafefont"].Value;
            }
            if (N[MyBaseName + "customfont"] != null)
            {
                MyCustomFont = N[MyBaseName + "customfont"].Value;
            }
            // An alignment name that Enum.Parse cannot read is swallowed by the empty catch, so
            // the field keeps its default rather than failing the whole load.
            if (N[MyBaseName + "halign"] != null)
            {
                try { MyHAlign = (HAligns)Enum.Parse(typeof(HAligns), N[MyBaseName + "halign"].Value); }
                catch { }
            }
            if (N[MyBaseName + "valign"] != null)
            {
                try { MyVAlign = (VAligns)Enum.Parse(typeof(VAligns), N[MyBaseName + "valign"].Value); }
                catch { }
            }
            // Buttons ignore any stored fonttype and stay Standard, matching HasFontType hiding
            // the font type editor for that base.
            if (NewBase != FontBase.Button && N[MyBaseName + "fonttype"] != null)
            {
                try { MyFontType = (FontTypes)Enum.Parse(typeof(FontTypes), N[MyBaseName + "fonttype"].Value); }
                catch { }
            }
        }

        /// <summary>
        /// Raised by every property setter after its field is updated, and only when the new value
        /// differs from the old one.
        /// </summary>
        public event PeldeLia.VObject OnChanged;

        /// <summary>
        /// Setting Base only swaps the stored value: it raises no OnChanged and does not reapply
        /// the constructor's per-base defaults.
        /// </summary>
        public FontBase Base
        {
            get { return MyBase; }
            set { MyBase = value; }
        }

        #region Accessors

        /// <summary>
        /// Copies every style value and the prefix; OnChanged subscribers are not copied, so the
        /// new instance starts with no listeners.
        /// </summary>
        public WebFont(WebFont NewFont)
        {
            MyBaseName = NewFont.BaseName;
            MyBase = NewFont.Base;
            MyBold = NewFont.Bold;
            MyUnderline = NewFont.Underline;
            MyItalic = NewFont.Italic;
            MyStrikeout = NewFont.Strikeout;
            MyRightToLeft = NewFont.RightToLeft;
            MyFontSize = NewFont.FontSize;
            MyLineHeight = NewFont.LineHeight;
            MyStandardFont = NewFont.StandardFont;
            MyGoogleFont = NewFont.GoogleFont;
            MyWebSafeFont = NewFont.WebSafeFont;
            MyCustomFont = NewFont.CustomFont;
            MyHAlign = NewFont.Align;
            MyVAlign = NewFont.VerticalAlign;
            MyFontType = NewFont.FontType;
        }

        /// <summary>
        /// Gives an independent copy whose later edits do not touch this instance or raise this
        /// instance's OnChanged.
        /// </summary>
        public WebFont Duplicate()
        {
            return new WebFont(this);
        }

        /// <summary>
        /// Compares every style and alignment value but not Base or BaseName, so two fonts under
        /// different prefixes can still match.
        /// </summary>
        public bool Matches(WebFont NewFont)
        {
            if (MyBold == NewFont.Bold &&
                MyUnderline == NewFont.Underline &&
                MyItalic == NewFont.Italic &&
                MyStrikeout == NewFont.Strikeout &&
                MyRightToLeft == NewFont.RightToLeft &&
                MyFontSize == NewFont.FontSize &&
                MyLineHeight == NewFont.LineHeight &&
                MyStandardFont == NewFont.StandardFont &&
                MyWebSafeFont == NewFont.WebSafeFont &&
                MyCustomFont == NewFont.CustomFont &&
                MyHAlign == NewFont.Align &&
                MyVAlign == NewFont.VerticalAlign &&
                MyFontType == NewFont.FontType &&
                GetFontName() == NewFont.GetFontName())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as Matches minus the two alignment values, for callers that only care whether
        /// the text would look the same.
        /// </summary>
        public bool MatchesFontOnly(WebFont NewFont)
        {
            if (MyBold == NewFont.Bold &&
                MyUnderline == NewFont.Underline &&
                MyItalic == NewFont.Italic &&
                MyStrikeout == NewFont.Strikeout &&
                MyRightToLeft == NewFont.RightToLeft &&
                MyFontSize == NewFont.FontSize &&
                MyLineHeight == NewFont.LineHeight &&
                MyStandardFont == NewFont.StandardFont &&
                MyWebSafeFont == NewFont.WebSafeFont &&
                MyCustomFont == NewFont.CustomFont &&
                MyFontType == NewFont.FontType &&
                GetFontName() == NewFont.GetFontName())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares only horizontal and vertical alignment, ignoring every font value.
        /// </summary>
        public bool MatchesAlign(WebFont NewFont)
        {
            if (MyHAlign == NewFont.Align && MyVAlign == NewFont.VerticalAlign)
            {
                return true;
            }
            return false;
        }

        public string BaseName
        {
            get { return MyBaseName; }
        }

        /// <summary>
        /// Gives the family name used for drawing: web-safe keys such as "ArialBlack" map to
        /// display names like "Arial Black", a key not in that table comes back unchanged, and a
        /// custom value is cut at its first comma, so "Roboto, sans-serif" gives "Roboto".
        /// </summary>
        public string GetFontName()
        {
            FontTypes FontType = this.FontType;
            switch (FontType)
            {
                case FontTypes.Standard:
                    return StandardFont;
                case FontTypes.GoogleFont:
                    return GoogleFont;
                case FontTypes.WebSafe:
                    /* Return Proper Font Name eg: Times New Roman instead of TimesNewRoman */
                    string WebSafeFont = this.WebSafeFont;
                    if (WebSafeFont != null)
                    {
                        switch (WebSafeFont)
                        {
                            case "Arial": return "Arial";
                            case "ArialBlack": return "Arial Black";
                            case "ComicSans": return "Comic Sans MS";
                            case "CourierNew": return "Courier New";
                            case "Impact": return "Impact";
                            case "LucidaConsole": return "Lucida Console";
                            case "LucidaSans": return "Lucida Sans Unicode";
                            case "Palatino": return "Palatino Linotype";
                            case "Tahoma": return "Tahoma";
                            case "Verdana": return "Verdana";
                            case "SansSerif": return "MS Sans";
                            case "Serif": return "MS Serif";
                        }
                    }
                    return WebSafeFont;
                case FontTypes.Custom:
                    string CustomFont = this.CustomFont;
                    // An empty custom value falls back to Arial rather than handing an empty
                    // family name to the renderer.
                    if (CustomFont.Length > 0)
                    {
                        int P = CustomFont.IndexOf(',');
                        if (P > -1)
                        {
                            return CustomFont.Substring(0, P);
                        }
                        return CustomFont;
                    }
                    return "Arial";
            }
            // Reached only for a FontType value outside the four cases above.
            return "Arial";
        }

        /// <summary>
        /// Unlike GetFontName this returns the stored value unchanged, so it keeps web-safe keys
        /// and full comma-separated custom lists.
        /// </summary>
        public string GetFontValue()
        {
            switch (FontType)
            {
                case FontTypes.Standard:
                    return StandardFont;
                case FontTypes.GoogleFont:
                    return GoogleFont;
                case FontTypes.WebSafe:
                    return WebSafeFont;
                case FontTypes.Custom:
                    return CustomFont;
            }
            return "Arial";
        }

        /// <summary>
        /// Bold is assigned rather than OR-ed because the value still holds Regular at that point;
        /// italic and the decoration are OR-ed on.
        /// </summary>
        public FontStyle GetFontStyle()
        { 
            FontStyle FontStyle = FontStyle.Regular;
            if (Bold)
            {
                FontStyle = FontStyle.Bold;
            }
            if (Italic)
            {
                FontStyle |= FontStyle.Italic;
            }
            // Underline wins over strikeout, so a font with both set draws only the underline;
            // ToFontCSS uses the same order.
            if (Underline)
            {
                FontStyle |= FontStyle.Underline;
            }
            else if (Strikeout)
            {
                FontStyle |= FontStyle.Strikeout;
            }
            return FontStyle;
        }

        /// <summary>
        /// False only for the Button base; the FontType editor lists this name in Requires, so
        /// buttons get no font type choice.
        /// </summary>
        public bool HasFontType
        {
            get { return (!(this.MyBase == FontBase.Button)); }
        }

        /// <summary>
        /// Each family property below names FontType and one value in RequiresValue, so only the
        /// family matching the current type is offered for editing.
        /// </summary>
        [Editable(Requires = new string[] { "HasFontType" }, Help = "~FontTypeHelp")]
        public FontTypes FontType
        {
            get { return MyFontType; }
            set
            {
                if (MyFontType != value)
                {
                    MyFontType = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(RequiresValue = new string[] { "FontType", "Standard" }, Choice = new string[] { "#StandardFontList" }, Help = "~FontHelp")]
        public string StandardFont
        {
            get { return MyStandardFont; }
            set
            {
                if (MyStandardFont != value)
                {
                    MyStandardFont = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(RequiresValue = new string[] { "FontType", "GoogleFont" }, Help = "~FontHelp")]
        public string GoogleFont
        {
            get { return MyGoogleFont; }
            set
            {
                if (MyGoogleFont != value)
                {
                    // Unlike the other setters, this one also reports the change through
                    // GlobalChange before raising OnChanged.
                    MyGoogleFont = value;
                    // This setter also reports the change through GlobalChange.
                    GlobalChange.ChangeValue(this, "GoogleFont");
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(RequiresValue = new string[] { "FontType", "WebSafe" }, Choice = new string[] { "#WebSafeFontList" }, Help = "~FontHelp")]
        public string WebSafeFont
        {
            get { return MyWebSafeFont; }
            set
            {
                if (MyWebSafeFont != value)
                {
                    MyWebSafeFont = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(RequiresValue = new string[] { "FontType", "Custom" }, Help = "~FontHelp")]
        public string CustomFont
        {
            get { return MyCustomFont; }
            set
            {
                if (MyCustomFont != value)
                {
                    MyCustomFont = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        /// <summary>
        /// The Min and Max here are editor limits only; the setter itself accepts any integer.
        /// </summary>
        [Editable(Min = 1, Max = 200, Help = "~FontSizeHelp")]
        public int FontSize
        {
            get { return MyFontSize; }
            set
            {
                if (MyFontSize != value)
                {
                    MyFontSize = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        /// <summary>
        /// Used as a multiplier: 1.0 is the neutral value that ToFontCSS and ToXml leave out, and
        /// 1.5 becomes "line-height:150%" in CSS.
        /// </summary>
        [Editable(Min = 0, Max = 200, Help = "~LineHeightHelp")]
        public double LineHeight
        {
            get { return MyLineHeight; }
            set
            {
                if (MyLineHeight != value)
                {
                    MyLineHeight = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(Help = "~AlignHelp")]
        public HAligns Align
        {
            get { return MyHAlign; }
            set
            {
                if (MyHAlign != value)
                {
                    MyHAlign = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(Help = "~VerticalAlignHelp")]
        public VAligns VerticalAlign
        {
            get { return MyVAlign; }
            set
            {
                if (MyVAlign != value)
                {
                    MyVAlign = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(Help = "~BoldHelp")]
        public bool Bold
        {
            get { return MyBold; }
            set
            {
                if (MyBold != value)
                {
                    MyBold = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(Help = "~ItalicHelp")]
        public bool Italic
        {
            get { return MyItalic; }
            set
            {
                if (MyItalic != value)
                {
                    MyItalic = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(Help = "~UnderlineHelp")]
        public bool Underline
        {
            get { return MyUnderline; }
            set
            {
                if (MyUnderline != value)
                {
                    MyUnderline = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(Help = "~StrikeoutHelp")]
        public bool Strikeout
        {
            get { return MyStrikeout; }
            set
            {
                if (MyStrikeout != value)
                {
                    MyStrikeout = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }

        [Editable(Help = "~RightToLeftHelp")]
        public bool RightToLeft
        {
            get { return MyRightToLeft; }
            set
            {
                if (MyRightToLeft != value)
                {
                    MyRightToLeft = value;
                    if (OnChanged != null) { OnChanged(this); }
                }
            }
        }
        #endregion

        #region Rendering

        /* Clips the text path in the graphics context */
        public void ClipPath(HCGraphics Canvas, string NewText, HCRectangle Box,
            GraphicsClipTypes Clip, double ZoomY, bool Shrink, bool Scale, out HCRectangle BoundingBox)
        {
            // Builds a text path, clips the canvas to it with the given clip type and reports
            // where the text fell; its sizing, alignment and mirroring match Render.
            HCFont NewFont = null;
            double NewSize = 10;

            // Shrink caps the size at 0.6 of the box height: a 30 high box with FontSize 12 gives
            // min(18, 12) = 12, while a 10 high box gives 6. Shrink and Scale both ignore ZoomY.
            if (Shrink)
            {
                NewSize = Math.Min(Math.Abs(Box.Height) * ShrinkScale, FontSize);
                NewFont = new HCFont(GetFontName(), NewSize, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }
            else if (Scale)
            {
                // Scale ties the size to the smaller box side over 50, floored at 0.1: a 200 by
                // 100 box gives a ratio of 2, so size 12 becomes 24; a 3 by 100 box gives 0.06,
                // raised to 0.1, so 1.2.
                double Ratio = 1;
                Ratio = (float)Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height)) / 50.0;
                if (Ratio < 0.1)
                {
                    Ratio = 0.1;
                }
                NewSize = FontSize * Ratio;
                NewFont = new HCFont(GetFontName(), NewSize, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }
            else
            {
                NewSize = FontSize * (float)ZoomY;
                NewFont = new HCFont(GetFontName(), NewSize, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }

            // Measures with the box width as the wrap width so the height counts any wrapped
            // lines.
            HCSizeD Size = Art.MeasureRenderText(Canvas, NewText, NewFont, Math.Abs(Box.Width));
            // Offsets within the box: box height 100 and text height 20 give Y = 40 centered, 0
            // for Top, 80 for Bottom. X works the same way across the width, and both go negative
            // when the text is larger than the box.
            double Y = (Math.Abs(Box.Height) - Size.Height) / 2;
            if (this.VerticalAlign == VAligns.Top)
            {
                Y = 0;
            }
            else if (this.VerticalAlign == VAligns.Bottom)
            {
                Y = Math.Abs(Box.Height) - Size.Height;
            }
            double X = (Math.Abs(Box.Width) - Size.Width) / 2;
            if (this.Align == HAligns.Left)
            {
                X = 0;
            }
            else if (this.Align == HAligns.Right)
            {
                X = Math.Abs(Box.Width) - Size.Width;
            }

            // Left stays at Box.X, not Box.X + X, because the Align passed to the text path does
            // the horizontal placement inside the given width.
            double Left = Box.X;
            double Top = Box.Y + Y;
            
            // A negative height means the box extends the other way from its origin, so the canvas
            // is mirrored vertically and Top is recomputed in the mirrored coordinates.
            if (Box.Height < 0)
            {
                /* Flip Y */
                Canvas.MultiplyTransform(new HCMatrix(1, 0, 0, -1, 0, 0));
                Top = -Box.Top + Y;
            }
            // With a negative width the canvas is mirrored horizontally and the text is laid out
            // from Left + Box.Width over the positive width -Box.Width.
            if (Box.Width < 0)
            {
                /* Flip X */
                Canvas.MultiplyTransform(new HCMatrix(-1, 0, 0, 1, 0, 0));
                Left = -Box.Right;
                // Unlike HCPath and Render, no SaveState and RestoreState pair brackets this
                // method, so any mirror transform set above is still applied to Canvas when it
                // returns, along with the clip.
                Art.ClipRenderTextPath(Canvas, NewText, NewFont, Left + Box.Width, Top, -Box.Width, this.Align, Clip);
            }
            else
            {
                Art.ClipRenderTextPath(Canvas, NewText, NewFont, Left, Top, Box.Width, this.Align, Clip);
            }

            // Reports the text bounds in unmirrored box coordinates. For a negative width the
            // rectangle starts X + Size.Width to the left of Box.X: Box.X 100, width -200, text 80
            // wide centered gives X = 60 and a rectangle from -40 to 40, centered in the span from
            // -100 to 100. The int casts drop fractions.
            HCRectangle Rect = new HCRectangle();
            if (Box.Width >= 0 && Box.Height >= 0)
            {
                Rect = new HCRectangle(Box.X + (int)X, Box.Y + (int)Y, (int)Size.Width, (int)Size.Height);
            }
            else if (Box.Width < 0 && Box.Height >= 0)
            {
                Rect = new HCRectangle(Box.X - (int)X - (int)Size.Width, Box.Y + (int)Y, (int)Size.Width, (int)Size.Height);
            }
            else if (Box.Width >= 0 && Box.Height < 0)
            {
                Rect = new HCRectangle(Box.X + (int)X, Box.Y - (int)Y - (int)Size.Height, (int)Size.Width, (int)Size.Height);
            }
            else
            {
                Rect = new HCRectangle(Box.X - (int)X - (int)Size.Width, Box.Y - (int)Y - (int)Size.Height, (int)Size.Width, (int)Size.Height);
            }
            BoundingBox = Rect;
        }

        /// <summary>
        /// Draws the text as a filled path with brush B rather than as plain text, using the same
        /// sizing, alignment and bounds as Render.
        /// </summary>
        public void HCPath(HCGraphics Canvas, string NewText, HCBrush B, HCRectangle Box, double ZoomY, bool Shrink, bool Scale, out HCRectangle BoundingBox)
        {
            HCFont NewFont = null;
            double NewSize = 10;
            if (Shrink)
            {
                NewSize = Math.Min(Math.Abs(Box.Height) * ShrinkScale, FontSize);
                NewFont = new HCFont(GetFontName(), NewSize, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }
            else if (Scale)
            {
                double Ratio = 1;
                Ratio = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height)) / 50.0;
                if (Ratio < 0.1)
                {
                    Ratio = 0.1f;
                }
                NewSize = FontSize * Ratio;
                NewFont = new HCFont(GetFontName(), NewSize, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }
            else
            {
                NewSize = FontSize * ZoomY;
                NewFont = new HCFont(GetFontName(), NewSize, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }

            HCSizeD Size = Art.MeasureRenderText(Canvas, NewText, NewFont, Math.Abs(Box.Width));
            double Y = (Math.Abs(Box.Height) - Size.Height) / 2;
            if (this.VerticalAlign == VAligns.Top)
            {
                Y = 0;
            }
            else if (this.VerticalAlign == VAligns.Bottom)
            {
                Y = Math.Abs(Box.Height) - Size.Height;
            }
            double X = (Math.Abs(Box.Width) - Size.Width) / 2;
            if (this.Align == HAligns.Left)
            {
                X = 0;
            }
            else if (this.Align == HAligns.Right)
            {
                X = Math.Abs(Box.Width) - Size.Width;
            }

            // SaveState and RestoreState keep the mirroring below from leaking into the caller's
            // later drawing.
            Canvas.SaveState();

            double Left = Box.X;
            double Top = Box.Y + Y;
            
            if (Box.Height < 0)
            {
                /* Flip Y */
                Canvas.MultiplyTransform(new HCMatrix(1, 0, 0, -1, 0, 0));
                Top = -Box.Top + Y;
            }
            if (Box.Width < 0)
            {
                /* Flip X */
                Canvas.MultiplyTransform(new HCMatrix(-1, 0, 0, 1, 0, 0));
                Left = -Box.Right;
                Art.RenderTextPath(Canvas, NewText, NewFont, B, Left + Box.Width, Top, -Box.Width, this.Align);
            }
            else
            {
                Art.RenderTextPath(Canvas, NewText, NewFont, B, Left, Top, Box.Width, this.Align);
            }
            

            Canvas.RestoreState();

            HCRectangle Rect = new HCRectangle();
            if (Box.Width >= 0 && Box.Height >= 0)
            {
                Rect = new HCRectangle(Box.X + (int)X, Box.Y + (int)Y, (int)Size.Width, (int)Size.Height);
            }
            else if (Box.Width < 0 && Box.Height >= 0)
            {
                Rect = new HCRectangle(Box.X - (int)X - (int)Size.Width, Box.Y + (int)Y, (int)Size.Width, (int)Size.Height);
            }
            else if (Box.Width >= 0 && Box.Height < 0)
            {
                Rect = new HCRectangle(Box.X + (int)X, Box.Y - (int)Y - (int)Size.Height, (int)Size.Width, (int)Size.Height);
            }
            else
            {
                Rect = new HCRectangle(Box.X - (int)X - (int)Size.Width, Box.Y - (int)Y - (int)Size.Height, (int)Size.Width, (int)Size.Height);
            }
            BoundingBox = Rect;
        }

        float ShrinkScale = 0.6f;

        /// <summary>
        /// Shorthand that always allows wrapping.
        /// </summary>
        public HCRectangle Render(HCGraphics Canvas, string NewText, HCBrush NewBrush,
            HCRectangle Box, double ZoomY, bool Shrink, bool Scale, bool Shadow, HCBrush NewShadowBrush,
            int ShadowX, int ShadowY)
        {
            return Render(Canvas, NewText, NewBrush, Box, ZoomY, Shrink, Scale, Shadow, true,
                NewShadowBrush, ShadowX, ShadowY);
        }
        /// <summary>
        /// Draws the text, with an optional shadow, into Box and returns the rectangle it covers;
        /// with AllowWrap false the text is not wrapped to the box width.
        /// </summary>
        public HCRectangle Render(HCGraphics Canvas, string NewText, HCBrush NewBrush,
            HCRectangle Box, double ZoomY, bool Shrink, bool Scale, bool Shadow, bool AllowWrap,
            HCBrush NewShadowBrush,
            int ShadowX, int ShadowY)
        {
            HCFont NewFont = null;

            if (Shrink)
            {
                NewFont = new HCFont(GetFontName(), Math.Min(Math.Abs(Box.Height) * ShrinkScale, FontSize), GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }
            else if (Scale)
            {
                double Ratio = 1;
                Ratio = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height)) / 50.0;
                if (Ratio < 0.1)
                {
                    Ratio = 0.1f;
                }

                NewFont = new HCFont(GetFontName(), FontSize * Ratio, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }
            else
            {
                NewFont = new HCFont(GetFontName(), FontSize * ZoomY, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }

            HCSizeD Size;
            if (AllowWrap)
            {
                Size = Art.MeasureRenderText(Canvas, NewText, NewFont, Math.Abs(Box.Width));
            }
            else
            {
                /* Not wrapped, must observe all carriage returns, and arrange automatically */
                Size = Art.MeasureRenderText(Canvas, NewText, NewFont, 10000);
            }
            double Y = (Math.Abs(Box.Height) - Size.Height) / 2;
            if (this.VerticalAlign == VAligns.Top)
            {
                Y = 0;
            }
            else if (this.VerticalAlign == VAligns.Bottom)
            {
                Y = Math.Abs(Box.Height) - Size.Height;
            }
            double X = (Math.Abs(Box.Width) - Size.Width) / 2;
            if (this.Align == HAligns.Left)
            {
                X = 0;
            }
            else if (this.Align == HAligns.Right)
            {
                X = Math.Abs(Box.Width) - Size.Width;
            }

            Canvas.SaveState();

            double Left = Box.X;
            double Top = Box.Y + Y;
            if (Box.Height < 0)
            {
                /* Flip Y */
                Canvas.MultiplyTransform(new HCMatrix(1, 0, 0, -1, 0, 0));
                Top = -Box.Top + Y;
            }
            if (Box.Width < 0)
            {
                /* Flip X */
                Canvas.MultiplyTransform(new HCMatrix(-1, 0, 0, 1, 0, 0));
                Left = -Box.Right;
                // The shadow is drawn first, shifted by ShadowX and ShadowY, so the main text
                // lands on top of it.
                if (Shadow)
                {
                    Art.RenderText(Canvas, NewText, NewFont, NewShadowBrush,
                        Left + Box.Width + ShadowX, Top + ShadowY, -Box.Width, this.Align, AllowWrap, RightToLeft);
                }
                Art.RenderText(Canvas, NewText, NewFont, NewBrush, Left + Box.Width, Top, -Box.Width, this.Align, AllowWrap,
                    RightToLeft);
            }
            else
            {
                if (Shadow)
                {
                    Art.RenderText(Canvas, NewText, NewFont, NewShadowBrush,
                        Left + ShadowX, Top + ShadowY, Box.Width, this.Align, AllowWrap, RightToLeft);
                }
                Art.RenderText(Canvas, NewText, NewFont, NewBrush, Left, Top, Box.Width, this.Align, AllowWrap,
                    RightToLeft);
            }

            Canvas.RestoreState();

            HCRectangle Rect = new HCRectangle();
            if (Box.Width >= 0 && Box.Height >= 0)
            {
                Rect = new HCRectangle(Box.X + (int)X, Box.Y + (int)Y, (int)Size.Width, (int)Size.Height);
            }
            else if (Box.Width < 0 && Box.Height >= 0)
            {
                Rect = new HCRectangle(Box.X - (int)X - (int)Size.Width, Box.Y + (int)Y, (int)Size.Width, (int)Size.Height);
            }
            else if (Box.Width >= 0 && Box.Height < 0)
            {
                Rect = new HCRectangle(Box.X + (int)X, Box.Y - (int)Y - (int)Size.Height, (int)Size.Width, (int)Size.Height);
            }
            else
            {
                Rect = new HCRectangle(Box.X - (int)X - (int)Size.Width, Box.Y - (int)Y - (int)Size.Height, (int)Size.Width, (int)Size.Height);
            }
            return Rect;
        }

        /// <summary>
        /// Gives the size Render would use for this text when AllowWrap is true, applying the same
        /// shrink, scale or zoom rule to NewBounds instead of a box.
        /// </summary>
        public HCSizeD Measure(HCGraphics Canvas, string NewText, HCSize NewBounds, double ZoomY, bool Shrink, bool Scale)
        { 
            HCFont NewFont = null;

            if (Shrink)
            {
                NewFont = new HCFont(GetFontName(), Math.Min(Math.Abs(NewBounds.Height) * ShrinkScale, FontSize), GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }
            else if (Scale)
            {
                double Ratio = 1;
                Ratio = Math.Min(Math.Abs(NewBounds.Width), Math.Abs(NewBounds.Height)) / 50.0;
                if (Ratio < 0.1)
                {
                    Ratio = 0.1f;
                }

                NewFont = new HCFont(GetFontName(), FontSize * Ratio, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }
            else
            {
                NewFont = new HCFont(GetFontName(), FontSize * ZoomY, GetFontStyle());
                NewFont.LineHeight = LineHeight;
            }
            // Always wraps at the absolute bounds width; no unwrapped measurement is offered here.
            return Art.MeasureRenderText(Canvas, NewText, NewFont, Math.Abs(NewBounds.Width));
        }

        #endregion

        #region XML

        /// <summary>
        /// The font part comes first and the alignment part second; each piece ends in its own
        /// semicolon, so they join directly.
        /// </summary>
        public string ToCSS()
        {
            return ToFontCSS() + ToAlignCSS();
        }

        /// <summary>
        /// Matching lower-cases the drawing name from GetFontName, so "Times New Roman" and "times
        /// new roman" both get the stack "'Times New Roman',Times"; names not in the table pass
        /// through unchanged.
        /// </summary>
        public string GetCSSFontName()
        {
            /* Get CSS font name that is best able to match the font, not necessarily the exact same name */
            string FontName = GetFontName();
            switch (PeldeLia.Tools.StringToLower(FontName))
            {
                case "gill sans":
                    return "'Gill Sans', Calibri, 'Trebuchet MS', sans-serif ";
                case "helvetica":
                case "helvetica neue":
                case "helveticaneue":
                    return "'HelveticaNeue','Helvetica Neue',Helvetica,Arial,sans-serif";
                case "lucida console":
                    return "'Lucida Console',Monaco";
                case "lucida sans unicode":
                    return "'Lucida Sans Unicode','Lucida Sans','Lucida Grande'";
                case "palatino":
                case "palatino linotype":
                    return "'Palatino Linotype','Book Antiqua'";
                case "tahoma":
                    return "Tahoma,Geneva";
                case "times new roman":
                    return "'Times New Roman',Times";
                case "trebuchet":
                case "trebuchet ms":
                    return "'Trebuchet MS',Helvetic";
                case "ms sans":
                case "ms sans serif":
                    return "'MS Sans Serif',Verdana,Geneva";
                case "ms serif":
                    return "'MS Serif','New York'";
                case "impact":
                    return "Impact,'HelveticaNeue-CondensedBlack'";
            }
            return FontName;
        }

        public string ToFontCSS()
        {
            HCStringBuilder Sb = new HCStringBuilder();
            // The family list is attribute-encoded, which suggests the result is placed inside a
            // quoted attribute such as a style attribute.
            Sb.Append("font-family:" + Tools.AttEncode(GetCSSFontName()) + ";");
            if (Bold)
            {
                Sb.Append("font-weight:bold;");
            }
            if (Italic)
            {
                Sb.Append("font-style:italic;");
            }
            if (Underline)
            {
                Sb.Append("text-decoration:underline;");
            }
            else if (Strikeout)
            {
                Sb.Append("text-decoration:line-through;");
            }
            if (RightToLeft)
            {
                Sb.Append("direction:rtl;");
            }
            if (LineHeight != 1.0)
            {
                // Written as a rounded percentage: 1.25 becomes 125%, and 1.0 is left out as the
                // normal spacing.
                Sb.Append("line-height:" + (int)Math.Round((LineHeight * 100)) + "%;");
            }
            return Sb.ToString();
        }

        public string ToAlignCSS()
        {
            HCStringBuilder Sb = new HCStringBuilder();
            // Under direction:rtl the browser's default alignment is no longer left, so every
            // alignment, Left included, is written; in left-to-right text Left is the default and
            // is skipped.
            if (RightToLeft)
            {
                Sb.Append("text-align:" + Tools.StringToLower(this.Align.ToString()) + ";");
            }
            else if (this.Align != HAligns.Left)
            {
                Sb.Append("text-align:" + Tools.StringToLower(this.Align.ToString()) + ";");
            }
            // Vertical alignment is always written, even for the Middle default.
            Sb.Append("vertical-align:" + Tools.StringToLower(this.VerticalAlign.ToString()) + ";text-wrap:unrestricted;");
            return Sb.ToString();
        }

        /// <summary>
        /// Produces attributes, each with a leading space and the prefix: with prefix "title" and
        /// default values it gives ' titlefontsize="12" titlefonttype="WebSafe"
        /// titleunderline="False"'. Fields equal to their initializers are left out, since the XML
        /// constructor restores those defaults on load.
        /// </summary>
        public string ToXml()
        {
            HCStringBuilder Sb = new HCStringBuilder();
            // Font size and font type are always written, whatever their value.
            Sb.Append(" " + MyBaseName + "fontsize=\"" + FontSize.ToString() + "\"");
            Sb.Append(" " + MyBaseName + "fonttype=\"" + MyFontType.ToString() + "\"");
            if (MyStandardFont != "Arial")
            {
                Sb.Append(" " + MyBaseName + "standardfont=\"" + Tools.AttEncode(MyStandardFont) + "\"");
            }
            if (MyGoogleFont != "Open Sans")
            {
                Sb.Append(" " + MyBaseName + "googlefont=\"" + Tools.AttEncode(MyGoogleFont) + "\"");
            }
            if (MyWebSafeFont != "Arial")
            {
                Sb.Append(" " + MyBaseName + "websafefont=\"" + Tools.AttEncode(MyWebSafeFont) + "\"");
            }
            if (MyCustomFont != "Arial")
            {
                Sb.Append(" " + MyBaseName + "customfont=\"" + Tools.AttEncode(MyCustomFont) + "\"");
            }
            if (MyHAlign != HAligns.Center)
            {
                Sb.Append(" " + MyBaseName + "halign=\"" + Align.ToString() + "\"");
            }
            if (MyVAlign != VAligns.Middle)
            {
                Sb.Append(" " + MyBaseName + "valign=\"" + VerticalAlign.ToString() + "\"");
            }
            if (MyBold)
            {
                Sb.Append(" " + MyBaseName + "bold=\"" + Bold.ToString() + "\"");
            }
            if (MyStrikeout)
            {
                Sb.Append(" " + MyBaseName + "strikeout=\"" + Strikeout.ToString() + "\"");
            }
            if (MyRightToLeft)
            {
                Sb.Append(" " + MyBaseName + "righttoleft=\"" + RightToLeft.ToString() + "\"");
            }
            if (MyItalic)
            {
                Sb.Append(" " + MyBaseName + "italic=\"" + Italic.ToString() + "\"");
            }
            if (MyLineHeight != 1.0)
            {
                Sb.Append(" " + MyBaseName + "lineheight=\"" + LineHeight.ToString() + "\"");
            }
            // Underline is always written because links default it to true, so a stored False must
            // be present for it to survive a reload.
            Sb.Append(" " + MyBaseName + "underline=\"" + Underline.ToString() + "\"");
            return Sb.ToString();
        }

        #endregion
    }
}
