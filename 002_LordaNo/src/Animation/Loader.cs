/*
 * Holds the settings of a loading indicator made of a bar, a text line, an image and a percentage
 * label, and draws a preview of it. Settings come from an XML node's attributes, from another
 * Loader through the copy constructor, or through the editable properties. Each setter stores a
 * new value only when it differs from the old one, and then raises OnChanged; most setters also
 * report the change to GlobalChange. Render first adds up the heights of the parts it will draw so
 * that CenterX and CenterY can place the whole stack, then draws text, image, bar and percentage
 * from top to bottom. ToXml writes the settings back under the attribute names the XML constructor
 * reads, and leaves out default values.
 */
using System;
using System.Linq;
using System.Threading;
using PeldeLia;
using PeldeLia.Xml;
using LordaNo.CustomValues;
using PeldeLia.Utilities;
using Utilities = PeldeLia.Utilities;

namespace LordaNo.Animation {
    public class Loader {
        /// <summary>
        /// Backing delegate for OnChanged; it stays null while no handler is attached, which is why
        /// every raise site checks it first.
        /// </summary>
        private VObject MyOnChanged = null;
        public event VObject OnChanged {
            // Lock-free add. The loop reads the current delegate, builds the combined one and
            // stores it only if the field still holds what was read. If another thread changed the
            // field in between, it retries, so neither handler is lost.
            add {
                VObject Current;
                do {
                    Current = this.MyOnChanged;
                } while (Current != Interlocked.CompareExchange(ref this.MyOnChanged, Current + value, Current));
            }
            // Same compare-and-swap retry loop as add, but it removes the handler with delegate
            // subtraction; removing a handler that was never added leaves the field unchanged.
            remove {
                VObject Current;
                do {
                    Current = this.MyOnChanged;
                } while (Current != Interlocked.CompareExchange(ref this.MyOnChanged, Current - value, Current));
            }
        }

        #region "Values"
        /// <summary>
        /// Stored values. Several getters below replace them while ShowHippo is true, so read these
        /// fields directly when the real configured value is needed.
        /// </summary>
        private LoaderTypes MyLoader = LoaderTypes.Basic;
        private string MyLoaderText;
        private string MyLoaderImage;
        private HCColor MyLoaderBarColor = HCColors.LightGray;
        private HCColor MyLoaderBarBackColor = HCColors.DarkGray;
        private HCColor MyLoaderBarBorderColor = HCColors.Gray;
        private HCColor MyLoaderTextColor = HCColors.Gray;
        private HCColor MyLoaderPercentageColor = HCColors.Gray;
        private WebFont MyLoaderTextFont = new WebFont("loadertext", FontBase.Normal);
        private WebFont MyLoaderPercentageFont = new WebFont("loaderpercentage", FontBase.Normal);
        /// <summary>
        /// Default bar size 120x18 and border widths of 2; ToXml omits these exact values, so
        /// changing a default here also changes what gets saved.
        /// </summary>
        private int MyLoaderBarWidth = 120;
        private int MyLoaderBarHeight = 18;
        private int MyLoaderBarBorderWidth = 2;
        private int MyLoaderImageBorderWidth = 2;
        private bool MyShowLoaderText = false;
        private bool MyShowLoaderImage = false;
        private bool MyShowLoaderPercentage = false;
        private bool MyShowLoaderBar = true;
        private bool MyShowBackgroundImage = false;
        /// <summary>
        /// LoaderImageSize is a percentage of the bar width, not of the image's own size; Render
        /// scales the image from it.
        /// </summary>
        private Percent MyLoaderImageSize = new Percent(100);
        private Percent MyCenterX = new Percent(50);
        private Percent MyCenterY = new Percent(50);
        #endregion
        #region "Contructors"
        public Loader() { }
        /// <summary>
        /// Reads each setting from an attribute of N with the same lower-case name, and keeps the
        /// field default when the attribute is missing (the indexer gives null).
        /// </summary>
        public Loader(XmlNode N) {
            if (N["loaderimagesize"] != null) { this.MyLoaderImageSize = new Percent(Tools.ToInt(N["loaderimagesize"].Value)); }
            if (N["centerx"] != null) { this.MyCenterX = new Percent(Tools.ToInt(N["centerx"].Value)); }
            if (N["centery"] != null) { this.MyCenterY = new Percent(Tools.ToInt(N["centery"].Value)); }
            if (N["loaderbarbordercolor"] != null) { this.MyLoaderBarBorderColor = Tools.ToColor(N["loaderbarbordercolor"].Value, HCColors.Gray); }
            if (N["loaderbarcolor"] != null) { this.MyLoaderBarColor = Tools.ToColor(N["loaderbarcolor"].Value, HCColors.LightGray); }
            if (N["loaderbarbackcolor"] != null) { this.MyLoaderBarBackColor = Tools.ToColor(N["loaderbarbackcolor"].Value, HCColors.DarkGray); }
            if (N["loadertextcolor"] != null) { this.MyLoaderTextColor = Tools.ToColor(N["loadertextcolor"].Value, HCColors.Gray); }
            if (N["loaderpercentagecolor"] != null) { this.MyLoaderPercentageColor = Tools.ToColor(N["loaderpercentagecolor"].Value, HCColors.Gray); }
            // Both fonts are always rebuilt from N, whether or not any font attributes are
            // present.
            this.MyLoaderTextFont = new WebFont("loadertext", N, FontBase.Normal);
            this.MyLoaderPercentageFont = new WebFont("loaderpercentage", N, FontBase.Normal);

            if (N["loadertext"] != null) { this.MyLoaderText = N["loadertext"].Value; }
            if (N["loaderimage"] != null) { this.MyLoaderImage = N["loaderimage"].Value; }
            // Parsing ignores case. An unknown type name throws inside Enum.Parse; the empty catch
            // swallows it and the type stays Basic.
            if (N["loadertype"] != null) {
                try {
                    this.MyLoader = (LoaderTypes)Enum.Parse(typeof(LoaderTypes), N["loadertype"].Value, true);
                } catch { }
            }
            // Convert.ToBoolean accepts only "True" or "False" in any case, which is what
            // bool.ToString writes in ToXml; any other text throws out of the constructor.
            if (N["showbackgroundimage"] != null) { this.MyShowBackgroundImage = Convert.ToBoolean(N["showbackgroundimage"].Value); }
            if (N["showloaderbar"] != null) { this.MyShowLoaderBar = Convert.ToBoolean(N["showloaderbar"].Value); }
            if (N["showloadertext"] != null) { this.MyShowLoaderText = Convert.ToBoolean(N["showloadertext"].Value); }
            if (N["showloaderpercentage"] != null) { this.MyShowLoaderPercentage = Convert.ToBoolean(N["showloaderpercentage"].Value); }
            if (N["showloaderimage"] != null) { this.MyShowLoaderImage = Convert.ToBoolean(N["showloaderimage"].Value); }
            if (N["loaderbarwidth"] != null) { this.MyLoaderBarWidth = Tools.ToInt(N["loaderbarwidth"].Value); }
            if (N["loaderbarheight"] != null) { this.MyLoaderBarHeight = Tools.ToInt(N["loaderbarheight"].Value); }
            if (N["loaderbarborderwidth"] != null) { this.MyLoaderBarBorderWidth = Tools.ToInt(N["loaderbarborderwidth"].Value); }
            if (N["loaderimageborderwidth"] != null) { this.MyLoaderImageBorderWidth = Tools.ToInt(N["loaderimageborderwidth"].Value); }
        }
        /// <summary>
        /// Copies through the public getters, so while ShowHippo is true the copy stores the fixed
        /// override values, for example LoaderType Custom and a 120x10 bar, rather than the
        /// source's stored ones.
        /// </summary>
        public Loader(Loader NewLoader) {
            this.MyLoader = NewLoader.LoaderType;
            this.MyLoaderBarColor = NewLoader.LoaderBarColor;
            this.MyLoaderBarBackColor = NewLoader.LoaderBarBackColor;
            this.MyLoaderBarBorderColor = NewLoader.LoaderBarBorderColor;
            this.MyLoaderTextColor = NewLoader.LoaderTextColor;
            this.MyLoaderImage = NewLoader.LoaderImage;
            this.MyLoaderPercentageColor = NewLoader.LoaderPercentageColor;
            // Fonts are duplicated so that the two loaders do not share one WebFont object.
            this.MyLoaderTextFont = NewLoader.LoaderTextFont.Duplicate();
            this.MyLoaderPercentageFont = NewLoader.LoaderPercentageFont.Duplicate();
            this.MyLoaderText = NewLoader.LoaderText;
            this.MyShowBackgroundImage = NewLoader.ShowBackgroundImage;
            this.MyShowLoaderBar = NewLoader.ShowLoaderBar;
            this.MyShowLoaderText = NewLoader.ShowLoaderText;
            this.MyShowLoaderPercentage = NewLoader.ShowLoaderPercentage;
            this.MyShowLoaderImage = NewLoader.ShowLoaderImage;
            // LoaderBarSize gives the size as a PixelSize; its coordinates are rounded back to
            // whole pixels for the int fields.
            this.MyLoaderBarWidth = Tools.RoundDouble(NewLoader.LoaderBarSize.X);
            this.MyLoaderBarHeight = Tools.RoundDouble(NewLoader.LoaderBarSize.Y);
            this.MyLoaderBarBorderWidth = NewLoader.LoaderBarBorderWidth;
            this.MyLoaderImageBorderWidth = NewLoader.LoaderImageBorderWidth;
            this.MyLoaderImageSize = NewLoader.LoaderImageSize;
            this.MyCenterX = NewLoader.CenterX;
            this.MyCenterY = NewLoader.CenterY;
        }
        /// <summary>
        /// Deep-enough copy built from the copy constructor; the fonts are separate objects and
        /// everything else is copied by assignment.
        /// </summary>
        public Loader Duplicate() { return new Loader(this); }
        #endregion
        #region "Properties"

        #region "Loading"
        /// <summary>
        /// Negation of Keyboard.F5, read each time it is called. While it is true, the getters that
        /// check it return fixed values instead of the stored ones.
        /// </summary>
        public static bool ShowHippo { get { return !(Keyboard.F5); } }
        [CustomValues.Editable(Help = "~LoaderTypeHelp")]
        public LoaderTypes LoaderType {
            get {
                // While ShowHippo is true the type reads as Custom whatever is stored, so Render,
                // ShowXY and the copy constructor all see Custom.
                if (ShowHippo) { return LoaderTypes.Custom; }
                return this.MyLoader;
            }
            set {
                // Setters of this shape do nothing when the value is unchanged, so assigning the
                // same value fires no GlobalChange report and no OnChanged event.
                if (this.MyLoader != value) {
                    this.MyLoader = value;
                    GlobalChange.ChangeValue(this, "Loader");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }

        [CustomValues.Editable(Help = "~ShowBackgroundImageHelp")]
        public bool ShowBackgroundImage {
            get { if (ShowHippo) { return false; } return this.MyShowBackgroundImage; }
            set {
                if (this.MyShowBackgroundImage != value) {
                    this.MyShowBackgroundImage = value;
                    GlobalChange.ChangeValue(this, "ShowBackgroundImage");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        #endregion

        #region "Loader Bar"
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Help = "~ShowLoaderBarHelp")]
        public bool ShowLoaderBar {
            // Under ShowHippo the bar always reads as shown.
            get { if (ShowHippo) { return true; } return this.MyShowLoaderBar; }
            set {
                if (this.MyShowLoaderBar != value) {
                    this.MyShowLoaderBar = value;
                    GlobalChange.ChangeValue(this, "ShowLoaderBar");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderBar" }, Help = "~LoaderBarColorHelp")]
        public HCColor LoaderBarColor {
            // Under ShowHippo the bar colour reads as IconColors.Green; the stored colour is kept
            // and returns once ShowHippo is false.
            get { if (ShowHippo) { return IconColors.Green; } return this.MyLoaderBarColor; }
            set {
                if (this.MyLoaderBarColor != value) {
                    this.MyLoaderBarColor = value;
                    GlobalChange.ChangeValue(this, "LoaderBarColor");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderBar" }, Help = "~LoaderBarBackColorHelp")]
        public HCColor LoaderBarBackColor {
            get { return this.MyLoaderBarBackColor; }
            set {
                if (this.MyLoaderBarBackColor != value) {
                    this.MyLoaderBarBackColor = value;
                    GlobalChange.ChangeValue(this, "LoaderBarColor");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderBar" }, Help = "~LoaderBarBorderColorHelp")]
        public HCColor LoaderBarBorderColor {
            get { return this.MyLoaderBarBorderColor; }
            set {
                if (this.MyLoaderBarBorderColor != value) {
                    this.MyLoaderBarBorderColor = value;
                    GlobalChange.ChangeValue(this, "LoaderBarBorderColor");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        /// <summary>
        /// The Min and Max attribute bounds are not checked in the setter, so code can store any
        /// int here.
        /// </summary>
        [CustomValues.Editable(Min = 0, Max = 100, RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderBar" }, Help = "~LoaderBarBorderWidthHelp")]
        public int LoaderBarBorderWidth {
            get { return this.MyLoaderBarBorderWidth; }
            set {
                if (this.MyLoaderBarBorderWidth != value) {
                    this.MyLoaderBarBorderWidth = value;
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(Min = 0, Max = 500, RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderBar" }, Help = "~LoaderBarSizeHelp")]
        public PixelSize LoaderBarSize {
            get {
                // Override size 120x10 under ShowHippo. Render does not use it, because it reads
                // MyLoaderBarWidth and MyLoaderBarHeight directly.
                if (ShowHippo) { return new PixelSize(120, 10); }
                return new PixelSize(this.MyLoaderBarWidth, this.MyLoaderBarHeight);
            }
            set {
                // Compares the rounded size with the stored one, so a change smaller than half a
                // pixel, such as 120.3 against 120, is treated as no change.
                int BarWidth = Tools.RoundDouble(value.X);
                int BarHeight = Tools.RoundDouble(value.Y);
                if (BarWidth != this.MyLoaderBarWidth || BarHeight != this.MyLoaderBarHeight) {
                    this.MyLoaderBarWidth = Tools.RoundDouble(value.X);
                    this.MyLoaderBarHeight = Tools.RoundDouble(value.Y);
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        #endregion

        #region "Loader Text"
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Help = "~ShowLoaderTextHelp")]
        public bool ShowLoaderText {
            get { if (ShowHippo) { return true; } return this.MyShowLoaderText; }
            set {
                if (this.MyShowLoaderText != value) {
                    this.MyShowLoaderText = value;
                    GlobalChange.ChangeValue(this, "ShowLoaderText");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderText" }, Help = "~LoaderTextColorHelp")]
        public HCColor LoaderTextColor {
            get { return this.MyLoaderTextColor; }
            set {
                if (this.MyLoaderTextColor != value) {
                    this.MyLoaderTextColor = value;
                    GlobalChange.ChangeValue(this, "LoaderTextColor");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderText" }, Help = "~LoaderTextFontHelp")]
        public WebFont LoaderTextFont {
            get { return this.MyLoaderTextFont; }
            set {
                if (this.MyLoaderTextFont != value) {
                    this.MyLoaderTextFont = value;
                    GlobalChange.ChangeValue(this, "LoaderTextFont");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderText" }, Help = "~LoaderTextHelp")]
        public String LoaderText {
            get {
                // Under ShowHippo this fixed string replaces the stored text; Render draws this
                // string and measures the text through the same getter.
                if (ShowHippo) { return "Example Works"; }
                return this.MyLoaderText;
            }
            set {
                if (this.MyLoaderText != value) {
                    this.MyLoaderText = value;
                    GlobalChange.ChangeValue(this, "LoaderText");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        #endregion

        #region "Loader Image"
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Help = "~ShowLoaderImageHelp")]
        public bool ShowLoaderImage {
            get { if (ShowHippo) { return true; } return this.MyShowLoaderImage; }
            set {
                if (this.MyShowLoaderImage != value) {
                    this.MyShowLoaderImage = value;
                    GlobalChange.ChangeValue(this, "ShowLoaderImage");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderImage" }, Choice = new string[] { "#LibraryImage" }, Help = "~LoaderImageHelp")]
        public String LoaderImage {
            get { return this.MyLoaderImage; }
            set {
                if (this.MyLoaderImage != value) {
                    this.MyLoaderImage = value;
                    GlobalChange.ChangeValue(this, "LoaderImage");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(Min = 1, Max = 100, IsPercent = true, RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderImage" }, Help = "~LoaderImageSizeHelp")]
        public Percent LoaderImageSize {
            get { return this.MyLoaderImageSize; }
            set {
                if (this.MyLoaderImageSize != value) {
                    this.MyLoaderImageSize = value;
                    GlobalChange.ChangeValue(this, "LoaderImageSize");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(Min = 0, Max = 100, RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderImage" }, Help = "~LoaderImageBorderWidthHelp")]
        public int LoaderImageBorderWidth {
            // Under ShowHippo the border below the image reads as 10, and Render uses this getter
            // when spacing the image.
            get { if (ShowHippo) { return 10; } return this.MyLoaderImageBorderWidth; }
            set {
                if (this.MyLoaderImageBorderWidth != value) {
                    this.MyLoaderImageBorderWidth = value;
                    GlobalChange.ChangeValue(this, "LoaderImageBorderWidth");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        #endregion

        #region "Percentage Loader"
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Help = "~ShowLoaderPercentageHelp")]
        public bool ShowLoaderPercentage {
            get { if (ShowHippo) { return false; } return this.MyShowLoaderPercentage; }
            set {
                if (this.MyShowLoaderPercentage != value) {
                    this.MyShowLoaderPercentage = value;
                    GlobalChange.ChangeValue(this, "ShowLoaderPercentage");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderPercentage" }, Help = "~LoaderPercentageColorHelp")]
        public HCColor LoaderPercentageColor {
            get { return this.MyLoaderPercentageColor; }
            set {
                if (this.MyLoaderPercentageColor != value) {
                    this.MyLoaderPercentageColor = value;
                    GlobalChange.ChangeValue(this, "LoaderPercentageColor");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(RequiresValue = new String[] { "LoaderType", "Custom" }, Requires = new String[] { "ShowLoaderPercentage" }, Help = "~LoaderPercentageFontHelp")]
        public WebFont LoaderPercentageFont {
            get { return this.MyLoaderPercentageFont; }
            set {
                if (this.MyLoaderPercentageFont != value) {
                    this.MyLoaderPercentageFont = value;
                    GlobalChange.ChangeValue(this, "LoaderPercentageFont");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        #endregion

        #region "Center Point"
        /// <summary>
        /// True only when ShowHippo is false and the type is neither Blank nor None; CenterX and
        /// CenterY name it in Requires.
        /// </summary>
        public Boolean ShowXY { get { return !(ShowHippo) && LoaderType != LoaderTypes.Blank && LoaderType != LoaderTypes.None; } }
        [CustomValues.Editable(Min = 0, Max = 100, IsPercent = true, Requires = new String[] { "ShowXY" }, Help = "~LoaderCenterXHelp")]
        public Percent CenterX {
            get { return this.MyCenterX; }
            set {
                if (this.MyCenterX != value) {
                    this.MyCenterX = value;
                    GlobalChange.ChangeValue(this, "CenterX");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        [CustomValues.Editable(Min = 0, Max = 100, IsPercent = true, Requires = new String[] { "ShowXY" }, Help = "~LoaderCenterYHelp")]
        public Percent CenterY {
            get { return this.MyCenterY; }
            set {
                if (this.MyCenterY != value) {
                    this.MyCenterY = value;
                    GlobalChange.ChangeValue(this, "CenterY");
                    if (this.MyOnChanged != null) { this.MyOnChanged(this); }
                }
            }
        }
        #endregion
        #endregion

        #region "Functions"
        /// <summary>
        /// Compares type, the bar, text and percentage colours, the two fonts and the text. Show
        /// flags, sizes, image, border widths and the centre are not compared. The other loader is
        /// read through its getters, so ShowHippo overrides apply to that side only.
        /// </summary>
        public Boolean Matches(Loader NewLoader) {
            return this.MyLoader == NewLoader.LoaderType &&
              this.MyLoaderBarBorderColor == NewLoader.LoaderBarBorderColor &&
              this.MyLoaderBarColor == NewLoader.LoaderBarColor &&
              this.MyLoaderBarBackColor == NewLoader.LoaderBarBackColor &&
              this.MyLoaderPercentageColor == NewLoader.LoaderPercentageColor &&
              this.MyLoaderPercentageFont == NewLoader.LoaderPercentageFont &&
              this.MyLoaderText == NewLoader.LoaderText &&
              this.MyLoaderTextColor == NewLoader.LoaderTextColor &&
              this.MyLoaderTextFont == NewLoader.LoaderTextFont;
        }
        /// <summary>
        /// Draws a static preview: the bar is always filled to 75% and the label always reads
        /// "75%". BackColor is used only for the Basic type, to derive the bar colours.
        /// </summary>
        public void Render(HCGraphics Canvas, HCRectangle Box, HCColor BackColor, Library Lib) {
            // A Custom bar is drawn only when it is shown and at least 5x5 pixels. A Basic bar is
            // always drawn, and Blank or None types draw no bar. Text, image and percentage are
            // drawn for Custom only.
            Boolean DoBar = ((this.ShowLoaderBar && this.LoaderType == LoaderTypes.Custom && this.MyLoaderBarWidth >= 5 && this.MyLoaderBarHeight >= 5) || this.LoaderType == LoaderTypes.Basic);
            Boolean DoPercent = (this.ShowLoaderPercentage && this.LoaderType == LoaderTypes.Custom);
            Boolean DoText = (this.ShowLoaderText && this.LoaderType == LoaderTypes.Custom && !(String.IsNullOrEmpty(this.LoaderText)));
            // The image must be named, present in Lib and, further down, be an image item with a
            // bitmap; otherwise it takes no space.
            Boolean DoImage = (this.ShowLoaderImage && this.LoaderType == LoaderTypes.Custom && !(String.IsNullOrEmpty(this.LoaderImage)) && Lib.Contains(this.LoaderImage));

            int TotalHeight = 0;
            // Width and height used for the Basic bar. BarWidth is also the width of the text,
            // image and percentage areas.
            int BarWidth = 120;
            int BarHeight = 18;
            if (DoBar) { // Pixels of Loader Bar
                if (this.LoaderType == LoaderTypes.Custom) {
                    BarWidth = this.MyLoaderBarWidth;
                    TotalHeight = TotalHeight + this.MyLoaderBarHeight;
                    BarHeight = this.MyLoaderBarHeight;
                } else {
                    // The Basic bar reserves 20 pixels of height but is drawn 18 high, so a
                    // 2-pixel gap sits under it in the stack.
                    TotalHeight = TotalHeight + 20;
                }
            }

            HCImage MyImage = null;
            Single ImageScale = 1.0f;
            if (DoImage) {
                ILibraryItem I = Lib[this.LoaderImage];
                if (I.Type == LibraryItemTypes.Image) {
                    BitmapItem MyPic = (BitmapItem)I;
                    if (MyPic.Bitmap != null) {
                        MyImage = MyPic.Bitmap;
                        // Scales the image to a percentage of the bar width. With BarWidth 120,
                        // size 50 and a 240x180 bitmap, the target width is 60, the scale 0.25,
                        // and the added height 45 plus LoaderImageBorderWidth.
                        Single AdjustedWidth = BarWidth * this.LoaderImageSize.Value * 0.01f;
                        ImageScale = (float)AdjustedWidth / MyImage.Width;
                        TotalHeight = TotalHeight + (int)(ImageScale * MyImage.Height) + this.LoaderImageBorderWidth;
                    }
                }
            }


            int LoaderTextHeight = 0;
            HCSFormat LoaderTextFormat = Art.SCFormat;
            HCFont LoaderTextFont = null;
            if (DoText) {
                // A GDI-style font is built from the WebFont's name, size and style. The
                // horizontal Align picks the string format, centred by default.
                LoaderTextFont = new HCFont(this.MyLoaderTextFont.GetFontName(), this.MyLoaderTextFont.FontSize, this.MyLoaderTextFont.GetFontStyle());
                if (this.MyLoaderTextFont.Align == HAligns.Left) {
                    LoaderTextFormat = Art.SFormat;
                } else if (this.MyLoaderTextFont.Align == HAligns.Right) {
                    LoaderTextFormat = Art.SRFormat;
                }
                // Measures with wrapping at BarWidth, so a long text adds the height of all its
                // wrapped lines.
                HCSizeD TextSize = Canvas.MeasureString(LoaderText, LoaderTextFont, BarWidth, LoaderTextFormat);
                // The reserved text height depends on vertical alignment: Top reserves three times
                // the measured height, Middle twice and Bottom once.
                if (this.MyLoaderTextFont.VerticalAlign == VAligns.Top) {
                    LoaderTextHeight = (int)(TextSize.Height * 3);
                } else if (this.MyLoaderTextFont.VerticalAlign == VAligns.Middle) {
                    LoaderTextHeight = (int)(TextSize.Height * 2);
                } else {
                    LoaderTextHeight = (int)TextSize.Height;
                }
                TotalHeight = TotalHeight + LoaderTextHeight;
            }

            int PercentHeight = 0;
            HCSFormat PercentFormat = Art.SCFormat;
            HCFont PercentFont = null;
            if (DoPercent) {
                PercentFont = new HCFont(this.MyLoaderPercentageFont.GetFontName(), this.MyLoaderPercentageFont.FontSize, this.MyLoaderPercentageFont.GetFontStyle());
                if (this.MyLoaderPercentageFont.Align == HAligns.Left) {
                    PercentFormat = Art.SFormat;
                } else if (this.MyLoaderPercentageFont.Align == HAligns.Right) {
                    PercentFormat = Art.SRFormat;
                }
                // Measures the fixed label "75%", the same string drawn later.
                HCSizeD TextSize = Canvas.MeasureString("75%", PercentFont, BarWidth, PercentFormat);
                // Reverse of the text rule: Top reserves one measured height, Middle two and
                // Bottom three. The label is then pushed down by PercentPos inside that space.
                if (this.MyLoaderPercentageFont.VerticalAlign == VAligns.Top) {
                    PercentHeight = (int)TextSize.Height;
                } else if (this.MyLoaderPercentageFont.VerticalAlign == VAligns.Middle) {
                    PercentHeight = (int)(TextSize.Height * 2);
                } else {
                    PercentHeight = (int)(TextSize.Height * 3);
                }
                TotalHeight = TotalHeight + PercentHeight;
            }

            // Top of the stack: the free vertical space times CenterY/100. With Box.Top 0,
            // Box.Height 300, TotalHeight 100 and CenterY 50, it starts at 100. TempX tracks the
            // vertical position despite its name.
            int TempX = Box.Top + (int)(((float)this.CenterY / 100) * (Box.Height - TotalHeight));
            if (DoText) {
                HCBrush MyBrush = new HCBrush(this.MyLoaderTextColor);
                // Every part is left-aligned on the bar's x: Box.Left plus CenterX/100 of
                // (Box.Width - BarWidth), which puts the bar-wide column at the chosen horizontal
                // point.
                Canvas.DrawString(this.LoaderText, LoaderTextFont, MyBrush, new HCRectangle(Box.Left + (int)(((float)this.CenterX / 100) * (Box.Width - BarWidth)), TempX, BarWidth, LoaderTextHeight), LoaderTextFormat);
                MyBrush.Dispose();
                TempX = TempX + LoaderTextHeight;
            }

            if (DoImage && MyImage != null) {
                int AdjustedWidth = (int)(MyImage.Width * ImageScale);
                int AdjustedHeight = (int)(MyImage.Height * ImageScale);
                // The scaled image is centred in the bar-wide column by adding half the difference
                // between BarWidth and its own width.
                Canvas.DrawImage(MyImage, new HCRectangle(Box.Left + (int)(((float)this.CenterX / 100) * (Box.Width - BarWidth)) + (BarWidth - AdjustedWidth) / 2, TempX, AdjustedWidth, AdjustedHeight));
                TempX = TempX + AdjustedHeight + this.LoaderImageBorderWidth;
            }

            if (DoBar) {
                HCColor BorderColor = this.LoaderBarBorderColor;
                HCColor BarColor = this.LoaderBarColor;
                HCColor BackColor1 = this.LoaderBarBackColor;
                if (this.LoaderType == LoaderTypes.Basic) {
                    // For Basic, the three bar colours are derived from the canvas BackColor by
                    // its average channel value. Below 128 the Art.Adjust offsets are +60 for the
                    // border and +30 for the fill, and -20 for the bar background. Otherwise all
                    // three signs are reversed, so the bar contrasts with the canvas.
                    if (((BackColor.R + BackColor.G + BackColor.B) / 3) < 128) {
                        BackColor1 = Art.Adjust(BackColor, -20);
                    } else {
                        BackColor1 = Art.Adjust(BackColor, 20);
                    }
                    if (((BackColor.R + BackColor.G + BackColor.B) / 3) < 128) {
                        BorderColor = Art.Adjust(BackColor, +60);
                    } else {
                        BorderColor = Art.Adjust(BackColor, -60);
                    }
                    if (((BackColor.R + BackColor.G + BackColor.B) / 3) < 128) {
                        BarColor = Art.Adjust(BackColor, +30);
                    } else {
                        BarColor = Art.Adjust(BackColor, -30);
                    }
                }

                HCRectangle Bar = new HCRectangle(Box.Left + (int)(((float)this.CenterX / 100) * (Box.Width - BarWidth)), TempX, BarWidth, BarHeight);

                HCBrush brush1 = new HCBrush(BackColor1);
                Canvas.FillRectangle(brush1, Bar);
                brush1.Dispose();
                
                HCBrush brush3 = new HCBrush(BarColor);
                // The fill covers 75% of the bar width, truncated; for a 120-pixel bar that is 90
                // pixels.
                Canvas.FillRectangle(brush3, new HCRectangle(Bar.Left, Bar.Top, (int)((double)Bar.Width * 0.75), Bar.Height));
                brush3.Dispose();

                // Non-Custom bars always get a 2-pixel border. A Custom bar uses its own border
                // width and gets no border when that width is 0.
                if (this.LoaderType != LoaderTypes.Custom || this.MyLoaderBarBorderWidth > 0) {
                    int BorderSize = 2;
                    if (this.LoaderType == LoaderTypes.Custom) {
                        BorderSize = this.LoaderBarBorderWidth;
                    }

                    HCPen brush2 = new HCPen(BorderColor, BorderSize);
                    Canvas.DrawRectangle(brush2, Bar);
                    brush2.Dispose();
                }
                TempX = TempX + Bar.Height;
            }

            if (DoPercent) {
                HCBrush MyBrush = new HCBrush(this.MyLoaderPercentageColor);
                int PercentPos = 0;
                // Places the label inside its reserved space: at the top for Top, one third down
                // for Middle, two thirds for Bottom. With a measured height of 12 and Bottom, the
                // space is 36 and the offset 24.
                if (this.MyLoaderPercentageFont.VerticalAlign == VAligns.Middle) {
                    PercentPos = PercentHeight / 3;
                } else if (this.MyLoaderPercentageFont.VerticalAlign == VAligns.Bottom) {
                    PercentPos = (2 * (PercentHeight / 3));
                }
                Canvas.DrawString("75%", PercentFont, MyBrush, new HCRectangle(Box.Left + (int)(((float)this.CenterX / 100) * (Box.Width - BarWidth)), TempX + PercentPos, BarWidth, PercentHeight), PercentFormat);
                MyBrush.Dispose();
                TempX = TempX + PercentHeight;
            }

        }

        /// <summary>
        /// Builds a string of attributes, each starting with a space, meant to be placed inside an
        /// XML element; it carries no element name.
        /// </summary>
        public String ToXml() {
            HCStringBuilder Val = new HCStringBuilder();
            // Basic is the default and is omitted. The check uses the stored type, but the value
            // written comes from the getter.
            if (this.MyLoader != LoaderTypes.Basic) { Val.Append(" loadertype=\"" + this.LoaderType.ToString() + "\""); }
            Val.Append(" showbackgroundimage=\"" + this.ShowBackgroundImage.ToString() + "\"");
            // Every setting other than the type and the background-image flag is written only for
            // the Custom type; loading a non-Custom loader restores the defaults for everything
            // else.
            if (this.MyLoader == LoaderTypes.Custom) {
                // A hidden bar writes only the flag and drops its colours and sizes. A shown bar
                // writes its colours always, and writes its sizes only when they differ from 2,
                // 120 and 18.
                if (this.MyShowLoaderBar == false) {
                    Val.Append(" showloaderbar=\"" + this.ShowLoaderBar.ToString() + "\"");
                } else {
                    Val.Append(" loaderbarcolor=\"" + Tools.FromColor(this.LoaderBarColor) + "\"");
                    Val.Append(" loaderbarbackcolor=\"" + Tools.FromColor(this.LoaderBarBackColor) + "\"");
                    Val.Append(" loaderbarbordercolor=\"" + Tools.FromColor(this.LoaderBarBorderColor) + "\"");
                    if (this.MyLoaderBarBorderWidth != 2) { Val.Append(" loaderbarborderwidth=\"" + this.LoaderBarBorderWidth + "\""); }
                    if (this.MyLoaderBarWidth != 120) { Val.Append(" loaderbarwidth=\"" + this.MyLoaderBarWidth + "\""); }
                    if (this.MyLoaderBarHeight != 18) { Val.Append(" loaderbarheight=\"" + this.MyLoaderBarHeight + "\""); }
                }
                // Text and percentage settings are written only when shown; the default for both
                // is hidden, so their flags are written as "True".
                if (this.MyShowLoaderText == true) {
                    Val.Append(" showloadertext=\"" + this.ShowLoaderText.ToString() + "\"");
                    Val.Append(" loadertextcolor=\"" + Tools.FromColor(this.LoaderTextColor) + "\"");
                    Val.Append(this.MyLoaderTextFont.ToXml());
                    if (!(String.IsNullOrEmpty(this.LoaderText))) { Val.Append(" loadertext=\"" + Tools.AttEncode(this.LoaderText) + "\""); }
                }
                if (this.MyShowLoaderPercentage == true) {
                    Val.Append(" showloaderpercentage=\"" + this.ShowLoaderPercentage.ToString() + "\"");
                    Val.Append(" loaderpercentagecolor=\"" + Tools.FromColor(this.LoaderPercentageColor) + "\"");
                    Val.Append(this.MyLoaderPercentageFont.ToXml());
                }
                if (this.MyShowLoaderImage == true) {
                    Val.Append(" showloaderimage=\"" + this.ShowLoaderImage.ToString() + "\"");
                    if (!(String.IsNullOrEmpty(this.LoaderImage))) { Val.Append(" loaderimage=\"" + Tools.AttEncode(this.LoaderImage) + "\""); }
                    if (this.LoaderImageSize != 100) { Val.Append(" loaderimagesize=\"" + this.LoaderImageSize.ToString() + "\""); }
                    if (this.MyLoaderImageBorderWidth != 2) { Val.Append(" loaderimageborderwidth=\"" + this.LoaderImageBorderWidth + "\""); }
                }
                // The centre is written only when it differs from 50, matching the constructor's
                // default.
                if (this.CenterX != 50) { Val.Append(" centerx=\"" + this.CenterX.ToString() + "\""); }
                if (this.CenterY != 50) { Val.Append(" centery=\"" + this.CenterY.ToString() + "\""); }
            }
            return Val.ToString();
        }
        #endregion
    }
}
