/*
 * Holds every visual and behavioural setting of a push button or toggle button in the library,
 * loads them from an XML element, and writes them back out through ToXml. The settings are exposed
 * as editor properties, and most of their setters report each change through
 * GlobalChange.ChangeValue. FillType is the central switch. When it is HTML or Image, the Shape,
 * IconType and ExportSize getters return substitute values, and PressContent does the same for
 * HTML. Those substitutes flow into the copy constructor, the style comparisons, ToXml's shape
 * block and GetHCPath. Render and RenderPreview hand this object and a Library (passed as State)
 * to PNGRender, draw the resulting image and dispose it.
 */
using System;
using PeldeLia;
using LordaNo.CustomValues;
using PeldeLia.Xml;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.Utilities;
using LordaNo.Controls;

namespace LordaNo.Animation
{
    /// <summary>
    /// The class-level attribute marks the item read-only; each property below carries its own
    /// Editable settings. Requires lists name boolean members of this class such as HasBevel,
    /// IsGradient, NotImageOrNone and IsPro. RequiresValue lists pair a property name with a value,
    /// and some of those values are prefixed with an exclamation mark.
    /// </summary>
    [Editable(ReadOnly=true)]
	public class Button: ILibraryItem, IEditableObject, ICursorItem, IPropertyPreview
	{
        
        /// <summary>
        /// These initial values are also what an absent XML attribute leaves in place. ToXml
        /// compares most fields against the same values before writing an attribute; for example,
        /// MyShape equal to Box is never written and therefore loads back as Box.
        /// </summary>
        private ButtonShapes			MyShape = ButtonShapes.Box;
        private TextEffects				MyTextEffect = TextEffects.None;
        private IconTypes				MyIconType = IconTypes.None;
        private ExportSizeTypes   		MyExportSize = ExportSizeTypes.Automatic;
        
        /// <summary>
        /// Library item names and the caption texts stay null until they are set. ToXml tests them
        /// with String.IsNullOrEmpty, so a null string and an empty one are both omitted.
        /// </summary>
        private string          		MyTooltip;
        private string					MyText, MyPressText, MyImage, MyPressImage, MyOverImage, MyIconImage, MyPressIconImage;
        private Script					MyOnClick, MyOnOver, MyOnOut, MyOnRelease;
        /// <summary>
        /// MyToggle chooses the XML element name (ToggleButton or Button) and how the captions are
        /// stored. MyUseRelease starts as true here, but the text and XML constructors overwrite it
        /// with the toggle flag.
        /// </summary>
        private bool					MyUseMouseOver, MyShadows, MyToggle;
        private bool                    MyEmbed;
        
        private string                  MyCustomCursor, MyFolder;
        /// <summary>
        /// Editor attributes tie these values to ExportSize being Custom and require a minimum of
        /// 1. ToXml omits each one while it equals 100, matching this initializer.
        /// </summary>
        private int             		MyExportWidth = 100;
        private int             		MyExportHeight = 100;

        /// <summary>
        /// Colours come in normal, over and press sets of fill, border and gradient. The press set
        /// defaults to green shades and the others to red shades. The XML constructor passes the
        /// same colours as fallbacks and ToXml skips any colour equal to them, so an unchanged
        /// colour never appears in the XML.
        /// </summary>
        private HCColor					MyColor = IconColors.Red;
        private HCColor					MyBorderColor = IconColors.DarkRed;
        
        private HCColor 				MyOverColor = IconColors.Red;
        private HCColor					MyBorderOverColor = IconColors.DarkRed;
        
        private HCColor					MyPressColor = IconColors.Green;
        private HCColor					MyBorderPressColor = IconColors.DarkGreen;
        
        private HCColor					MyGradientColor = IconColors.DarkRed;
        private HCColor					MyOverGradientColor = IconColors.DarkRed;
        private HCColor					MyPressGradientColor = IconColors.DarkGreen;
        
        /// <summary>
        /// FillType is consulted by the Shape, IconType, ExportSize, PressContent and CanEmbed
        /// getters and by every Has/Is helper property. Changing it therefore changes what many
        /// other properties report, without touching their stored fields.
        /// </summary>
        private ButtonFillTypes			MyFillType = ButtonFillTypes.Solid;
        private MovieCursors			MyCursor = MovieCursors.CursorPointer;
        private BorderTypes				MyBorderType = BorderTypes.Solid;
        private IconAligns				MyIconAlign = IconAligns.Left;
        private Symbols					MyIconSymbol = Symbols.Star;
        private Symbols           		MyPressIconSymbol = Symbols.Up;
        
        private int             		MyBorderWidth = 1;
        
        /// <summary>
        /// GradientAngle is a Percent, but its editor range is 0 to 360 with IsPercent false. The
        /// XML constructor reads it as an int, and ToXml writes it whenever it is not 0.
        /// </summary>
        private Percent					MyGradientAngle = new Percent(0);
        private Percent					MyBevelWidth = new Percent(20);
        private Percent					MyIconSize = new Percent(30);
        private int						MyPoints = 5;
        /// <summary>
        /// The Easing fields hold signed offsets edited from -50 to 50. GetHCPath adds Size to 50
        /// when it places the side corners of a Diamond.
        /// </summary>
        private Easing					MySize = new Easing(0);
        private int					    MyShadowWidth = 4;
        private int					    MyShadowHeight = 4;
        
        /// <summary>
        /// The star radii are percentages of half the box. In a 100-pixel-wide box, LargeRadius 100
        /// gives an outer radius of 50 pixels and SmallRadius 50 gives an inner radius of 25
        /// pixels.
        /// </summary>
        private Percent					MyLargeRadius = new Percent(100);
        private Percent					MySmallRadius = new Percent(50);
        private bool					MyUseRelease = true;
        private bool					MyIndentOnPress = true;
        
        /// <summary>
        /// The XML constructor rebuilds the font from the element with an empty name and
        /// FontBase.Button. ToXml appends Font.ToXml into the same element.
        /// </summary>
        private WebFont                 MyFont = new WebFont(String.Empty, FontBase.Button);
        private HCColor					MyFontColor = HCColors.White;
        private HCColor					MyFontPressColor = HCColors.White;
        private HCColor					MyFontOverColor = HCColors.White;
        
        /// <summary>
        /// Corner sizes for the RoundBox shape, edited from 0 to 50. ToXml writes each corner only
        /// when it differs from 10 and only while the Shape getter reports RoundBox.
        /// </summary>
        private Percent          		MyTopLeftCorner = new Percent(10);
        private Percent					MyTopRightCorner = new Percent(10);
        private Percent					MyBottomLeftCorner = new Percent(10);
        private Percent					MyBottomRightCorner = new Percent(10);
        private Easing					MyGradientCenterX = new Easing(0);
        private Easing					MyGradientCenterY = new Easing(0);
        
        /// <summary>
        /// There is one CSS object for each state: normal, press and over. The editor links them to
        /// the HTML fill type. ToXml writes their Value text when it is non-empty, and the XML
        /// constructor replaces these empty instances.
        /// </summary>
        private CSS						MyCSS = new CSS();
        private CSS						MyPressCSS = new CSS();
        private CSS						MyOverCSS = new CSS();

        /// <summary>
        /// Creates a button from a caption. For a toggle, the given text is replaced by the
        /// localized Off caption, the press caption becomes the localized On, and the icon symbol
        /// becomes RoundClose.
        /// </summary>
        public Button(string NewText, bool NewToggle)
        {
            MyToggle = NewToggle;
            MyText = NewText;
            // UseRelease follows the toggle flag. A plain button therefore starts with release
            // handling off, even though the field initializer is true.
            MyUseRelease = NewToggle;
            if(NewToggle)
            {
                MyText       = Lang.Get("Off");
                MyPressText  = Lang.Get("On");
                MyIconSymbol = Symbols.RoundClose;
            }
        }
        
        /// <summary>
        /// Loads a button from an XML element; the caller supplies the toggle flag rather than
        /// reading it from the element. Each attribute lookup is guarded by a null check, so a
        /// missing attribute keeps its default. Colour parsing is given the matching default, and
        /// an unrecognised enum name is discarded by an empty catch.
        /// </summary>
        public Button(XmlNode N, bool NewToggle)
        {
            MyToggle = NewToggle;
            // The defaults that depend on the toggle flag are applied first so that later
            // attributes can override them. ToXml in turn omits iconsymbol only when it equals
            // this toggle-dependent default.
            MyUseRelease = NewToggle;
            if(NewToggle)
            {
                MyIconSymbol = Symbols.RoundClose;
            }
                
            if(N["folder"] != null) MyFolder = N["folder"].Value;

            // The second argument to ToColor is the same colour as the field initializer, so each
            // state keeps its red or green family as the fallback.
            if(N["color"] != null) MyColor = N["color"].Value.ToColor(IconColors.Red);
            if(N["gradientcolor"] != null) MyGradientColor = N["gradientcolor"].Value.ToColor(IconColors.DarkRed);
            if(N["bordercolor"] != null) MyBorderColor = N["bordercolor"].Value.ToColor(IconColors.DarkRed);

            if(N["overcolor"] != null) MyOverColor = N["overcolor"].Value.ToColor(IconColors.Red);
            if(N["overgradientcolor"] != null) MyOverGradientColor = N["overgradientcolor"].Value.ToColor(IconColors.DarkRed);
            if(N["borderovercolor"] != null) MyBorderOverColor = N["borderovercolor"].Value.ToColor(IconColors.DarkRed);

            if(N["presscolor"] != null) MyPressColor = N["presscolor"].Value.ToColor(IconColors.Green);
            if(N["pressgradientcolor"] != null) MyPressGradientColor = N["pressgradientcolor"].Value.ToColor(IconColors.DarkGreen);
            if(N["borderpresscolor"] != null) MyBorderPressColor = N["borderpresscolor"].Value.ToColor(IconColors.DarkGreen);

            // Plain integers are parsed with ToInt. Percent and Easing values are wrapped in new
            // instances: the gradient centres are parsed as doubles and the other values as ints.
            if(N["borderwidth"] != null) MyBorderWidth = N["borderwidth"].Value.ToInt();
            
            if(N["exportwidth"] != null) MyExportWidth = N["exportwidth"].Value.ToInt();
            if(N["exportheight"] != null) MyExportHeight = N["exportheight"].Value.ToInt();

            if(N["gradientangle"] != null) MyGradientAngle = new Percent(N["gradientangle"].Value.ToInt());
            if(N["gradientcenterx"] != null) MyGradientCenterX = new Easing(N["gradientcenterx"].Value.ToDouble());
            if(N["gradientcentery"] != null) MyGradientCenterY = new Easing(N["gradientcentery"].Value.ToDouble());
            
            if(N["bevelwidth"] != null) MyBevelWidth = new Percent(N["bevelwidth"].Value.ToInt());
            if(N["iconsize"] != null) MyIconSize = new Percent(N["iconsize"].Value.ToInt());

            // Enum.Parse is case-sensitive in this overload and throws on an unknown name. The
            // empty catch drops that exception, so the field keeps its initial value (here Solid).
            // Enum.Parse also accepts a numeric string.
            if(N["filltype"] != null)
            {
                try  { MyFillType = (ButtonFillTypes) Enum.Parse(typeof(ButtonFillTypes), N["filltype"].Value);  }
                catch {}
            }
            if(N["cursor"] != null)
            {
                try  { MyCursor = (MovieCursors) Enum.Parse(typeof(MovieCursors), N["cursor"].Value);  }
                catch {}
            }
            if(N["shape"] != null)
            {
                try  { MyShape = (ButtonShapes) Enum.Parse(typeof(ButtonShapes), N["shape"].Value);  }
                catch {}
            }
            if(N["bordertype"] != null)
            {
                try  { MyBorderType = (BorderTypes) Enum.Parse(typeof(BorderTypes), N["bordertype"].Value);  }
                catch {}
            }
            if(N["texteffect"] != null)
            {
                try  { MyTextEffect = (TextEffects) Enum.Parse(typeof(TextEffects), N["texteffect"].Value);  }
                catch {}
            }
            if(N["exportsize"] != null)
            {
                try  { MyExportSize = (ExportSizeTypes) Enum.Parse(typeof(ExportSizeTypes), N["exportsize"].Value);  }
                catch {}
            }
            if(N["icontype"] != null)
            {
                try  { MyIconType = (IconTypes) Enum.Parse(typeof(IconTypes), N["icontype"].Value);  }
                catch {}
            }
            if(N["iconalign"] != null)
            {
                try  { MyIconAlign = (IconAligns) Enum.Parse(typeof(IconAligns), N["iconalign"].Value);  }
                catch {}
            }
            if(N["iconsymbol"] != null)
            {
                try  { MyIconSymbol = (Symbols) Enum.Parse(typeof(Symbols), N["iconsymbol"].Value);  }
                catch {}
            }
            if(N["pressiconsymbol"] != null)
            {
                try  { MyPressIconSymbol = (Symbols) Enum.Parse(typeof(Symbols), N["pressiconsymbol"].Value);  }
                catch {}
            }

            // Toggle captions live in child elements named Text and PressText, compared after
            // StringToLower so their letter case does not matter; other children are ignored. A
            // plain button instead takes the element's whole inner text, which is the form ToXml
            // writes for it.
            if(MyToggle)
            {
                for (XmlNode C = N.FirstChild; C != null; C = C.NextSibling)
                {
                    switch(C.Name.StringToLower())
                    {
                        case "text": MyText = C.InnerText;  break;
                        case "presstext": MyPressText = C.InnerText;  break;
                    }
                }
            }
            else MyText = N.InnerText;

            if(N["fontcolor"] != null) MyFontColor = N["fontcolor"].Value.ToColor(HCColors.White);
            if(N["fontovercolor"] != null) MyFontOverColor = N["fontovercolor"].Value.ToColor(HCColors.White);
            if(N["fontpresscolor"] != null) MyFontPressColor = N["fontpresscolor"].Value.ToColor(HCColors.White);
            
            // The font is always rebuilt from this node, whether or not the element carries any
            // font attributes.
            MyFont = new WebFont(String.Empty, N, FontBase.Button);
            
            // Convert.ToBoolean accepts True or False in any letter case and throws a
            // FormatException on any other text. Nothing here catches it, so one malformed boolean
            // attribute stops the whole construction.
            if(N["shadows"] != null) MyShadows = Convert.ToBoolean(N["shadows"].Value);
            if(N["indentonpress"] != null) MyIndentOnPress = Convert.ToBoolean(N["indentonpress"].Value);
            if(N["usemouseover"] != null) MyUseMouseOver = Convert.ToBoolean(N["usemouseover"].Value);
            // The userelease attribute overrides the toggle-based default set at the top. ToXml
            // writes it for every button, so a saved button always restores its own value.
            if(N["userelease"] != null) MyUseRelease = Convert.ToBoolean(N["userelease"].Value);

            // onclick takes precedence. The script attribute is read only when onclick is absent,
            // and ToXml writes only onclick, so after a save and reload the script ends up under
            // onclick.
            if(N["onclick"] != null) MyOnClick = new Script(N["onclick"].Value);
            else if(N["script"] != null) MyOnClick = new Script(N["script"].Value);

            if(N["onrelease"] != null) MyOnRelease = new Script(N["onrelease"].Value);
            if(N["onover"] != null) MyOnOver = new Script(N["onover"].Value);
            if(N["onout"] != null) MyOnOut = new Script(N["onout"].Value);
            
            if(N["tooltip"] != null) MyTooltip = N["tooltip"].Value;
            
            if(N["image"] != null) MyImage = N["image"].Value;
            if(N["pressimage"] != null) MyPressImage = N["pressimage"].Value;
            if(N["overimage"] != null) MyOverImage = N["overimage"].Value;
            
            if (N["css"] != null) MyCSS = new CSS(N["css"].Value);
            if (N["presscss"] != null) MyPressCSS = new CSS(N["presscss"].Value);
            if (N["overcss"] != null) MyOverCSS = new CSS(N["overcss"].Value);
            
            if(N["iconimage"] != null) MyIconImage = N["iconimage"].Value;
            if(N["pressiconimage"] != null) MyPressIconImage = N["pressiconimage"].Value;
            
            if(N["topleftcorner"] != null) MyTopLeftCorner = new Percent(N["topleftcorner"].Value.ToInt());
            if(N["toprightcorner"] != null) MyTopRightCorner = new Percent(N["toprightcorner"].Value.ToInt());
            if(N["bottomleftcorner"] != null) MyBottomLeftCorner = new Percent(N["bottomleftcorner"].Value.ToInt());
            if(N["bottomrightcorner"] != null) MyBottomRightCorner = new Percent(N["bottomrightcorner"].Value.ToInt());
            
            // Points is read regardless of shape, but ToXml writes it only for the Star and
            // RegularShape shapes.
            if(N["points"] != null) MyPoints = N["points"].Value.ToInt();
            if(N["smallradius"] != null) MySmallRadius = new Percent(N["smallradius"].Value.ToInt());
            if(N["largeradius"] != null) MyLargeRadius = new Percent(N["largeradius"].Value.ToInt());
            if(N["size"] != null) MySize = new Easing(N["size"].Value.ToInt());

            if(N["shadowwidth"] != null) MyShadowWidth = N["shadowwidth"].Value.ToInt();
            if(N["shadowheight"] != null) MyShadowHeight = N["shadowheight"].Value.ToInt();

            if(N["customcursor"] != null) MyCustomCursor = N["customcursor"].Value;
            if(N["embed"] != null) MyEmbed = Convert.ToBoolean(N["embed"].Value);
        }

        /// <summary>
        /// Copies another button through its public getters rather than its fields. Getters that
        /// substitute values for HTML or Image fills pass those substitutes on. For example, a
        /// source with FillType HTML and a stored Star shape yields a copy whose MyShape is Box.
        /// Its IconType becomes None and its press caption equals its normal caption, because
        /// PressContent returns MyText for HTML. Fields are assigned directly, so no change
        /// notification is raised while copying.
        /// </summary>
        public Button(Button NewButton)
        {
            MyEmbed = NewButton.Embed;
            MyToggle = NewButton.Toggle;
            MyColor = NewButton.Color;
            MyGradientColor = NewButton.GradientColor;
            MyBorderColor = NewButton.BorderColor;

            MyOverColor = NewButton.OverColor;
            MyOverGradientColor = NewButton.OverGradientColor;
            MyBorderOverColor = NewButton.BorderOverColor;

            MyPressColor = NewButton.PressColor;
            MyPressGradientColor = NewButton.PressGradientColor;
            MyBorderPressColor = NewButton.BorderPressColor;

            MyBorderWidth = NewButton.BorderWidth;
            
            MyExportWidth = NewButton.ExportWidth;
            MyExportHeight = NewButton.ExportHeight;
            
            MyExportSize = NewButton.ExportSize;
            MyGradientAngle = NewButton.GradientAngle;
            MyGradientCenterX = NewButton.GradientCenterX;
            MyGradientCenterY = NewButton.GradientCenterY;
            
            MyBevelWidth = NewButton.BevelWidth;
            MyIconSize = NewButton.IconSize;
            
            MyFillType = NewButton.FillType;
            MyCursor = NewButton.Cursor;
            MyShape = NewButton.Shape;
            MyBorderType = NewButton.BorderType;
            MyTextEffect = NewButton.TextEffect;

            MyIconType = NewButton.IconType;
            MyIconAlign = NewButton.IconAlign;
            MyIconSymbol = NewButton.IconSymbol;
            MyPressIconSymbol = NewButton.PressIconSymbol;
            
            // Content returns MyText. PressContent returns MyText instead of MyPressText when the
            // source fill is HTML.
            MyText = NewButton.Content;
            MyPressText = NewButton.PressContent;
            
            MyFontColor = NewButton.FontColor;
            MyFontOverColor = NewButton.FontOverColor;
            MyFontPressColor = NewButton.FontPressColor;
            
            // Font is the only member copied through an explicit Duplicate call. Every other
            // value, including the Script and CSS members, is assigned exactly as the source
            // getter returns it.
            MyFont = NewButton.Font.Duplicate();
            
            MyShadows = NewButton.Shadows;
            MyIndentOnPress = NewButton.IndentOnPress;
            MyUseMouseOver = NewButton.UseMouseOver;
            MyUseRelease = NewButton.UseRelease;

            MyOnClick = NewButton.OnClick;
            MyOnRelease = NewButton.OnRelease;
            MyOnOver = NewButton.OnOver;
            MyOnOut = NewButton.OnOut;

            MyImage = NewButton.Image;
            MyPressImage = NewButton.PressImage;
            MyOverImage = NewButton.OverImage;
            
            MyCSS = NewButton.CSS;
            MyPressCSS = NewButton.PressCSS;
            MyOverCSS = NewButton.OverCSS;
            MyTooltip = NewButton.Tooltip;

            MyIconImage = NewButton.IconImage;
            MyPressIconImage = NewButton.PressIconImage;

            MyTopLeftCorner = NewButton.TopLeftCorner;
            MyTopRightCorner = NewButton.TopRightCorner;
            MyBottomLeftCorner = NewButton.BottomLeftCorner;
            MyBottomRightCorner = NewButton.BottomRightCorner;

            MyPoints = NewButton.Points;
            MyLargeRadius = NewButton.LargeRadius;
            MySmallRadius = NewButton.SmallRadius;
            MySize = NewButton.Size;
            
            MyShadowWidth = NewButton.ShadowWidth;
            MyShadowHeight = NewButton.ShadowHeight;

            MyFolder = NewButton.Folder;
            MyCustomCursor = NewButton.CustomCursor;
        }
        
        /// <summary>
        /// The editor image is treated as square, consistent with the fixed 100 by 100 DefaultSize.
        /// </summary>
        public double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>
        /// Only toggle buttons report a script id.
        /// </summary>
        public bool HasScriptId
        {
            get { return Toggle; }
        }
        /// <summary>
        /// Text counts as vertical only with the HTML fill type. RotateDivision returns 90 in that
        /// same case and 0 otherwise.
        /// </summary>
        public bool HasVerticalText
        {
            get
            {
                return MyFillType == ButtonFillTypes.HTML;
            }
        }
        public bool HasWebPage
        {
            get
            {
                return false;
            }
        }

        public bool HasOuterBorder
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
                if(MyFillType == ButtonFillTypes.HTML)
                {
                    return 90;
                }
                return 0;
            }
        }

        /// <summary>
        /// The Allow flags below are fixed answers for this item type. Among the flags and helpers
        /// in this block, only HasScriptId, HasVerticalText and RotateDivision vary between
        /// buttons, through Toggle or FillType.
        /// </summary>
        public bool AllowInTimeline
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
        public bool AllowRename
        {
            get
            {
                return true;
            }
        }
        public bool AllowSave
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
        public bool AllowConvertToImage
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Always reports that the item may refer to library images; ContainsImage performs the
        /// actual per-name test.
        /// </summary>
        public bool ContainsImages
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Exact string comparison against five image references: the icon, press icon, normal,
        /// press and over images. Because string equality treats two nulls as equal, a null
        /// argument matches whenever any of those fields is still null.
        /// </summary>
        public bool ContainsImage(string Image)
        {
            return Image == IconImage || Image == PressIconImage || Image == this.Image || Image == PressImage || Image == OverImage;
        }

        public bool AllowFlip
        {
            get
            {
                return true;
            }
        }
        public bool AllowSkew
        {
            get
            {
                return true;
            }
        }
        public  bool AllowEdit
        {
            get
            {
                return false;
            }
        }
        

        /// <summary>
        /// Setting Toggle changes Type, the element name in ToXml and the caption layout. It raises
        /// no GlobalChange notification. It also leaves the captions, icon symbol and UseRelease as
        /// they are, whereas the constructors derive those from the flag.
        /// </summary>
        public bool Toggle
        {
            get { return MyToggle;  }
            set { MyToggle = value;  }
        }
        /// <summary>
        /// Stored as given and written as the folder attribute when non-empty. Rename does not
        /// affect it.
        /// </summary>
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

        /// <summary>
        /// The default size is always 100 by 100, independent of ExportWidth and ExportHeight.
        /// </summary>
        public HCSize DefaultSize
        {
            get { return new HCSize(100, 100);  }
        }

        /// <summary>
        /// A toggle button is reported as its own library type, ToggleButton.
        /// </summary>
        public LibraryItemTypes Type
        {
            get
            {
                if(MyToggle) return LibraryItemTypes.ToggleButton;
                return LibraryItemTypes.Button;
            }
        }

        /// <summary>
        /// Duplicates through the copy constructor, so the duplicate inherits that constructor's
        /// FillType substitutions.
        /// </summary>
        public ILibraryItem Duplicate()
        {
            return new Button(this);
        }

        /// <summary>
        /// Replaces any reference whose text equals OldName exactly, across the normal, over and
        /// press images, the custom cursor and both icon images. Each field is tested
        /// independently, so a name used in several places is renamed in all of them. No change
        /// notification is raised.
        /// </summary>
        public void Rename(string OldName, string NewName)
        {
            if(MyImage == OldName) MyImage = NewName;
            if(MyOverImage == OldName) MyOverImage = NewName;
            if(MyPressImage == OldName) MyPressImage = NewName;
            if(MyCustomCursor == OldName) MyCustomCursor = NewName;
            if(MyIconImage == OldName) MyIconImage = NewName;
            if(MyPressIconImage == OldName) MyPressIconImage = NewName;

        }

        /// <summary>
        /// Content is the normal caption. Its setter reports a change even when the value is the
        /// same, unlike the comparing setters further down.
        /// </summary>
        [Editable(RequiresValue=new string[] {"FillType", "!Image"}, MultiLine=true)]
        public string Content
        {
            get
            {
                return MyText;
            }
            set
            {
                MyText = value;
                GlobalChange.ChangeValue(this, "Content");
            
            }
        }

        /// <summary>
        /// The Script setters store the new object and notify GlobalChange without comparing it
        /// with the old one.
        /// </summary>
        [Editable(Help=
            "~OnClickHelp")]
        public Script OnClick
        {
            get
            {
                return MyOnClick;
            }
            set
            {
                MyOnClick = value;
                GlobalChange.ChangeValue(this, "OnClick");
            }
        }

        /// <summary>
        /// The editor ties the over and out scripts to UseMouseOver.
        /// </summary>
        [Editable(Requires=new string[] {"UseMouseOver"}, Help=
            "~OnOverHelp")]
        public Script OnOver
        {
            get
            {
                return MyOnOver;
            }
            set
            {
                MyOnOver = value;
                GlobalChange.ChangeValue(this, "OnOver");
            }
        }

        [Editable(Requires=new string[] {"UseMouseOver"}, Help=
            "~UseMouseOverHelp")]
        public Script OnOut
        {
            get
            {
                return MyOnOut;
            }
            set
            {
                MyOnOut = value;
                GlobalChange.ChangeValue(this, "OnOut");
                
            }
        }

        /// <summary>
        /// From this property on, most setters compare first and notify only when the value
        /// actually differs, so assigning the current value raises nothing.
        /// </summary>
        [Editable(Help=
            "~UseReleaseHelp")]
        public bool UseRelease
        {
            get
            {
                return MyUseRelease;
            }
            set
            {
                if(MyUseRelease != value)
                {
                    MyUseRelease = value;
                    GlobalChange.ChangeValue(this, "UseRelease"); 
                }               
            }
        }

        [Editable(Help=
            "~OnReleaseHelp", Requires=new string[] {"UseRelease"})]
        public Script OnRelease
        {
            get
            {
                return MyOnRelease;

            }
            set
            {
                MyOnRelease = value;
                GlobalChange.ChangeValue(this, "OnRelease");
            }
        }

        /// <summary>
        /// For HTML fills the pressed caption equals the normal one: the getter returns MyText
        /// while MyPressText stays stored. The setter always writes MyPressText and reports the
        /// change under the name PressValue.
        /// </summary>
        [Editable(RequiresValue=new string[] {"FillType", "!Image", "FillType", "!HTML"}, Requires=new string[] {"Toggle"}, MultiLine=true)]
        public string PressContent
        {
            get
            {
                if(MyFillType == ButtonFillTypes.HTML)
                {
                    return MyText;
                }
                return MyPressText;
            }
            set
            {
                MyPressText = value;
                GlobalChange.ChangeValue(this, "PressValue"); 
            }
        }

        
       
        /// <summary>
        /// A new FillType changes what Shape, IconType, ExportSize, PressContent, CanEmbed and the
        /// helper flags report. Their stored fields are left untouched, so switching back restores
        /// the earlier settings.
        /// </summary>
        [Editable(Help=
            "~FillTypeHelp")]
        public ButtonFillTypes FillType
        {
            get
            {
                return MyFillType;
            }
            set
            {
                if(MyFillType != value)
                {
                    MyFillType = value;
                    GlobalChange.ChangeValue(this, "FillType"); 
                }               
            }
        }

        [Editable(Min=0, Max=360, IsPercent=false, Requires=new string[] {"HasGradientAngle"}, Help=
            "~GradientAngleHelp")]
        public Percent GradientAngle
        {
            get
            {
                return MyGradientAngle;
            }
            set
            {
                if(MyGradientAngle != value)
                {
                    MyGradientAngle = value;
                    GlobalChange.ChangeValue(this, "GradientAngle"); 
                }   
            }
        }

        [Editable(Min=-50, Max=50, RequiresValue=new string[] {"FillType", "RadialGradient"}, Help=
            "~GradientCenterXHelp")]
        public Easing GradientCenterX
        {
            get
            {
                return MyGradientCenterX;
            }
            set
            {
                if(MyGradientCenterX != value)
                {
                    MyGradientCenterX = value;
                    GlobalChange.ChangeValue(this, "GradientCenterX"); 
                }   
            }
        }

        [Editable(Min=-50, Max=50, RequiresValue=new string[] {"FillType", "RadialGradient"}, Help=
            "~GradientCenterYHelp")]
        public Easing GradientCenterY
        {
            get
            {
                return MyGradientCenterY;
            }
            set
            {
                if(MyGradientCenterY != value)
                {
                    MyGradientCenterY = value;
                    GlobalChange.ChangeValue(this, "GradientCenterY"); 
                }   
            }
        }

        /// <summary>
        /// True only for the Bevel and TextureBevel fills. BevelWidth names this property in its
        /// Requires list.
        /// </summary>
        public bool HasBevel
        {
            get
            {
                return FillType == ButtonFillTypes.Bevel || FillType == ButtonFillTypes.TextureBevel;
            }
        }

        [Editable(Min=0, Max=50, Requires=new string[] {"HasBevel"}, Help=
            "~BevelWidthHelp")]
        public Percent BevelWidth
        {
            get
            {
                return MyBevelWidth;
            }
            set
            {
                if(MyBevelWidth != value)
                {
                    MyBevelWidth = value;
                    GlobalChange.ChangeValue(this, "BevelWidth"); 
                }
            }
        }



        /// <summary>
        /// Reads as Box for HTML and Image fills regardless of what is stored, so GetHCPath,
        /// ToXml's shape block and the style comparisons treat those buttons as boxes. The setter
        /// still writes MyShape.
        /// </summary>
        [Editable(RequiresValue=new string[] {"FillType", "!Image", "FillType", "!HTML"}, Help=
            "~ShapeHelp")]
        public ButtonShapes Shape
        {
            get
            {
                if(FillType == ButtonFillTypes.HTML || FillType == ButtonFillTypes.Image)
                {
                    return ButtonShapes.Box;
                }
                return MyShape;
            }
            set
            {
                if(MyShape != value)
                {
                    MyShape = value;
                    GlobalChange.ChangeValue(this, "Shape"); 
                }               
            }
        }

        /// <summary>
        /// The four corner properties share one pattern: each is edited from 0 to 50 and is tied to
        /// the RoundBox shape. GetHCPath hands all four to Art.GetRoundRectanglePath.
        /// </summary>
        [Editable(Min=0, Max=50, RequiresValue=new string[] {"Shape", "RoundBox"}, Help=
            "~TopLeftCornerHelp")]
        public Percent TopLeftCorner
        {
            get
            {
                return MyTopLeftCorner;
            }
            set
            {
                if(MyTopLeftCorner != value)
                {
                    MyTopLeftCorner = value;
                    GlobalChange.ChangeValue(this, "TopLeftCorner"); 
                }   
            }
        }

        [Editable(Min=0, Max=50, RequiresValue=new string[] {"Shape", "RoundBox"}, Help=
            "~TopRightCornerHelp")]
        public Percent TopRightCorner
        {
            get
            {
                return MyTopRightCorner;
            }
            set
            {
                if(MyTopRightCorner != value)
                {
                    MyTopRightCorner = value;
                    GlobalChange.ChangeValue(this, "TopRightCorner"); 
                }   
            }
        }

        [Editable(Min=0, Max=50, RequiresValue=new string[] {"Shape", "RoundBox"}, Help=
            "~BottomLeftCornerHelp")]
        public Percent BottomLeftCorner
        {
            get
            {
                return MyBottomLeftCorner;
            }
            set
            {
                if(MyBottomLeftCorner != value)
                {
                    MyBottomLeftCorner = value;
                    GlobalChange.ChangeValue(this, "BottomLeftCorner"); 
                }   
            }
        }

        [Editable(Min=0, Max=50, RequiresValue=new string[] {"Shape", "RoundBox"}, Help=
            "~BottomRightCornerHelp")]
        public Percent BottomRightCorner
        {
            get
            {
                return MyBottomRightCorner;
            }
            set
            {
                if(MyBottomRightCorner != value)
                {
                    MyBottomRightCorner = value;
                    GlobalChange.ChangeValue(this, "BottomRightCorner"); 
                }   
            }
        }

        /// <summary>
        /// Uses the Shape getter, so it is false for HTML and Image fills even when a Star or
        /// RegularShape is stored.
        /// </summary>
        public bool HasPoints
        {
            get
            {
                return(Shape == ButtonShapes.Star || Shape == ButtonShapes.RegularShape);
            }
        }
        
        /// <summary>
        /// Edited from 3 to 40. GetHCPath divides a full turn by this count, so 5 points gives
        /// steps of 72 degrees.
        /// </summary>
        [Editable(Min=3, Max=40, Requires=new string[] {"HasPoints"}, Help=
            "~PointsHelp")]
        public int Points
        {
            get
            {
                return MyPoints;
            }
            set
            {
                if(MyPoints != value)
                {
                    MyPoints = value;
                    GlobalChange.ChangeValue(this, "Points");   
                }
            }
        }

        /// <summary>
        /// SmallRadius and LargeRadius are edited from 10 to 100 and linked to the Star shape.
        /// ToXml writes both whenever the shape is Star, with no default check.
        /// </summary>
        [Editable(Min=10, Max=100, RequiresValue=new string[] {"Shape", "Star"}, Help=
            "~SmallRadiusHelp")]
        public Percent SmallRadius
        {
            get
            {
                return MySmallRadius;
            }
            set
            {
                if(MySmallRadius != value)
                {
                    MySmallRadius = value;
                    GlobalChange.ChangeValue(this, "SmallRadius");  
                }
            }
        }

        [Editable(Min=10, Max=100, RequiresValue=new string[] {"Shape", "Star"}, Help=
            "~LargeRadiusHelp")]
        public Percent LargeRadius
        {
            get
            {
                return MyLargeRadius;
            }
            set
            {
                if(MyLargeRadius != value)
                {
                    MyLargeRadius = value;
                    GlobalChange.ChangeValue(this, "LargeRadius");  
                }
            }
        }

        /// <summary>
        /// Diamond offset from -50 to 50. GetHCPath adds it to 50 to get the height percentage at
        /// which the side corners sit.
        /// </summary>
        [Editable(Min=-50, Max=50, RequiresValue=new string[] {"Shape", "Diamond"}, Help=
            "~SizeHelp")]
        public Easing Size
        {
            get
            {
                return MySize;
            }
            set
            {
                if(MySize != value)
                {
                    MySize = value;
                    GlobalChange.ChangeValue(this, "Size");  
                }
            }
        }

        /// <summary>
        /// When this is false, Render draws the normal image even while the pointer is over the
        /// button. Several over-state properties name UseMouseOver in their Requires lists.
        /// </summary>
        [Editable(Help=
            "~UseMouseOverHelp")]
        public bool UseMouseOver
        {
            get
            {
                return MyUseMouseOver;
            }
            set
            {
                if(MyUseMouseOver != value)
                {
                    MyUseMouseOver = value;
                    GlobalChange.ChangeValue(this, "UseMouseOver");  
                }               
            }
        }

        [Editable(Requires=new string[] {"NotImageOrNone"}, Help=
            "~ColorHelp")]
        public HCColor Color
        {
            get
            {
                return MyColor;

                    
            }
            set
            {
                if(MyColor != value)
                {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color"); 
                }
            }
        }

        [Editable(Requires=new string[] {"IsGradient"}, Help=
            "~GradientColorHelp")]
        public HCColor GradientColor
        {
            get
            {
                return MyGradientColor;

                    
            }
            set
            {
                if(MyGradientColor != value)
                {
                    MyGradientColor = value;
                    GlobalChange.ChangeValue(this, "GradientColor"); 
                }
            }
        }

        /// <summary>
        /// True for the Image fill and the four Texture fills. For these fills the style
        /// comparisons also compare image names.
        /// </summary>
        public bool HasImages
        {
            get
            {
                return FillType == ButtonFillTypes.Image || FillType == ButtonFillTypes.Texture ||
                    FillType == ButtonFillTypes.TextureGlass || 
                    FillType == ButtonFillTypes.TextureBevel || 
                    FillType == ButtonFillTypes.TextureSmooth;
            }
        }

        [Editable(Requires=new string[] {"HasImages"}, Choice=new string[] {"#LibraryImage"}, Help=
            "~ImageHelp")]
        public string Image
        {
            get
            {
                return MyImage;
            }
            set
            {
                if(MyImage != value)
                {
                    MyImage = value;
                    GlobalChange.ChangeValue(this, "Image");    
                }
            }
        }

        [Editable(Requires=new string[] {"NotImageOrNone"}, Help=
            "~PressColorHelp")]
        public HCColor PressColor
        {
            get
            {
                return MyPressColor;
            }
            set
            {
                if(MyPressColor != value)
                {
                    MyPressColor = value;
                    GlobalChange.ChangeValue(this, "PressColor");   
                }
            }
        }

        /// <summary>
        /// Covers fills that use a second, gradient colour: RadialGradient, Gradient and Bevel.
        /// HasGradientAngle differs: it leaves out RadialGradient and adds TextureBevel, Smooth and
        /// TextureSmooth.
        /// </summary>
        public bool IsGradient
        {
            get
            {
                return FillType == ButtonFillTypes.RadialGradient || FillType == ButtonFillTypes.Gradient ||
                    FillType == ButtonFillTypes.Bevel;
            }
        }
        
        public bool HasGradientAngle
        {
            get
            {
                return FillType == ButtonFillTypes.Gradient || FillType == ButtonFillTypes.Bevel ||
                    FillType == ButtonFillTypes.TextureBevel || FillType == ButtonFillTypes.Smooth || FillType == ButtonFillTypes.TextureSmooth;
            }
        }

        [Editable(Requires=new string[] {"IsGradient"}, Help=
            "~PressGradientColorHelp")]
        public HCColor PressGradientColor
        {
            get
            {
                return MyPressGradientColor;
            }
            set
            {
                if(MyPressGradientColor != value)
                {
                    MyPressGradientColor = value;
                    GlobalChange.ChangeValue(this, "PressGradientColor");   
                }
            }
        }

        [Editable(Requires=new string[] {"HasImages"}, Choice=new string[] {"#LibraryImage"}, Help=
            "~PressImageHelp")]
        public string PressImage
        {
            get
            {
                return MyPressImage;
            }
            set
            {
                if(MyPressImage != value)
                {
                    MyPressImage = value;
                    GlobalChange.ChangeValue(this, "PressImage");    
                }
            }
        }

        /// <summary>
        /// False for Solid, Image and the four Texture fills. The main, press and over colour
        /// properties name it in their Requires lists.
        /// </summary>
        public bool NotImageOrNone
        {
            get
            {
                return (FillType != ButtonFillTypes.Image && FillType != ButtonFillTypes.Solid &&
                    FillType != ButtonFillTypes.Texture && FillType != ButtonFillTypes.TextureGlass &&
                    FillType != ButtonFillTypes.TextureBevel &&
                    FillType != ButtonFillTypes.TextureSmooth);
            }
        }

        [Editable(Requires=new string[] {"NotImageOrNone", "UseMouseOver"}, Help=
            "~OverColorHelp")]
        public HCColor OverColor
        {
            get
            {
                return MyOverColor;

                    
            }
            set
            {
                if(MyOverColor != value)
                {
                    MyOverColor = value;
                    GlobalChange.ChangeValue(this, "OverColor"); 
                }
            }
        }

        [Editable(Requires=new string[] {"UseMouseOver", "IsGradient"}, Help=
            "~OverGradientColorHelp")]
        public HCColor OverGradientColor
        {
            get
            {
                return MyOverGradientColor;

                    
            }
            set
            {
                if(MyOverGradientColor != value)
                {
                    MyOverGradientColor = value;
                    GlobalChange.ChangeValue(this, "OverGradientColor"); 
                }
            }
        }

        [Editable(Requires=new string[] {"HasImages", "UseMouseOver"}, Choice=new string[] {"#LibraryImage"}, Help=
            "~OverImageHelp")]
        public string OverImage
        {
            get
            {
                return MyOverImage;
            }
            set
            {
                if(MyOverImage != value)
                {
                    MyOverImage = value;
                    GlobalChange.ChangeValue(this, "OverImage");    
                }
            }
        }

        
        /// <summary>
        /// The three CSS properties are tied to the HTML fill type. OverCSS additionally requires
        /// UseMouseOver.
        /// </summary>
        [Editable(RequiresValue=new string[] {"FillType", "HTML"}, Help=
            "~ButtonCSSHelp")]
        public CSS CSS
        {
            get
            {
                return MyCSS;
            }
            set
            {
                if(MyCSS != value)
                {
                    MyCSS = value;
                    GlobalChange.ChangeValue(this, "CSS"); 
                }
            }
        }

        
        [Editable(RequiresValue=new string[] {"FillType", "HTML"}, Help=
            "~ButtonPressCSSHelp")]
        public CSS PressCSS
        {
            get
            {
                return MyPressCSS;
            }
            set
            {
                if(MyPressCSS != value)
                {
                    MyPressCSS = value;
                    GlobalChange.ChangeValue(this, "PressCSS"); 
                }
            }
        }

        
        [Editable(RequiresValue=new string[] {"FillType", "HTML"}, Requires=new string[] { "UseMouseOver"}, Help=
            "~ButtonOverCSSHelp")]
        public CSS OverCSS
        {
            get
            {
                return MyOverCSS;
            }
            set
            {
                if(MyOverCSS != value)
                {
                    MyOverCSS = value;
                    GlobalChange.ChangeValue(this, "OverCSS"); 
                }
            }
        }


        /// <summary>
        /// With a BorderType of None, the border colour and width settings are tied out of the
        /// editor. MatchesStyle then compares only the type.
        /// </summary>
        [Editable(RequiresValue=new string[] {"FillType", "!Image"}, Help=
            "~BorderTypeHelp")]
        public BorderTypes BorderType
        {
            get { return MyBorderType;  }
            set
            {
                if(MyBorderType != value)
                {
                    MyBorderType = value;
                    GlobalChange.ChangeValue(this, "BorderType"); 
                }
            }
        }

        [Editable(RequiresValue=new string[] {"FillType", "!Image", "BorderType", "!None"}, Help=
            "~BorderColorHelp")]
        public HCColor BorderColor
        {
            get
            {
                return MyBorderColor;
            }
            set
            {
                if(MyBorderColor != value)
                {
                    MyBorderColor = value;
                    GlobalChange.ChangeValue(this, "BorderColor"); 
                }
            }
        }

        [Editable(RequiresValue=new string[] {"FillType", "!Image", "BorderType", "!None"}, Help=
            "~BorderPressColorHelp")]
        public HCColor BorderPressColor
        {
            get
            {
                return MyBorderPressColor;
            }
            set
            {
                if(MyBorderPressColor != value)
                {
                    MyBorderPressColor = value;
                    GlobalChange.ChangeValue(this, "BorderPressColor"); 
                }
            }
        }

        [Editable(RequiresValue=new string[] {"FillType", "!Image", "BorderType", "!None"}, Requires=new string[] { "UseMouseOver"}, Help=
            "~BorderOverColorHelp")]
        public HCColor BorderOverColor
        {
            get
            {
                return MyBorderOverColor;
            }
            set
            {
                if(MyBorderOverColor != value)
                {
                    MyBorderOverColor = value;
                    GlobalChange.ChangeValue(this, "BorderOverColor"); 
                }
            }
        }


        /// <summary>
        /// Edited from 0 to 100. ToXml omits it while it is 1, the initial value.
        /// </summary>
        [Editable(Min=0, Max=100, RequiresValue=new string[] {"FillType", "!Image", "BorderType", "!None"}, Help=
            "~BorderWidthHelp")]
        public int BorderWidth
        {
            get
            {
                return MyBorderWidth;
            }
            set
            {
                if(MyBorderWidth != value)
                {
                    MyBorderWidth = value;
                    GlobalChange.ChangeValue(this, "BorderWidth"); 
                }
            }
        }

        

        [Editable(RequiresValue=new string[] {"FillType", "!Image", "FillType", "!HTML"}, Help=
            "~ShadowsHelp")]
        public bool Shadows
        {
            get
            {
                return MyShadows;
            }
            set
            {
                if(MyShadows != value)
                {
                    MyShadows = value;
                    GlobalChange.ChangeValue(this, "Shadows");  
                }
            }
        }

        [Editable(RequiresValue=new string[] {"FillType", "!Image", "FillType", "!HTML"}, Help=
            "~TextEffectHelp")]
        public TextEffects TextEffect
        {
            get { return MyTextEffect;  }
            set
            {
                if(MyTextEffect != value)
                {
                    MyTextEffect = value;
                    GlobalChange.ChangeValue(this, "TextEffect"); 
                }
            }
        }

        /// <summary>
        /// True when the Shadows flag is on or any text effect other than None is chosen. The
        /// shadow offsets below name it in Requires.
        /// </summary>
        public bool HasShadow
        {
            get { return Shadows || TextEffect != TextEffects.None;  }
        }
        
        /// <summary>
        /// The offsets range from -25 to 25 in each direction. ToXml writes each one unless it is
        /// 4, the initial value. MatchesConsistentStyle compares them only when Shadows is on.
        /// </summary>
        [Editable(Min=-25, Max=25, Requires=new string[] {"HasShadow"}, RequiresValue=new string[] {"FillType", "!Image", "FillType", "!HTML"}, Help=
            "~ShadowWidthHelp")]
        public int ShadowWidth
        {
            get
            {
                return MyShadowWidth;
            }
            set
            {
                if(MyShadowWidth != value)
                {
                    MyShadowWidth = value;
                    GlobalChange.ChangeValue(this, "ShadowWidth"); 
                }
            }
        }
        
        [Editable(Min=-25, Max=25, Requires=new string[] {"HasShadow"}, RequiresValue=new string[] {"FillType", "!Image", "FillType", "!HTML"}, Help=
            "~ShadowHeightHelp")]
        public int ShadowHeight
        {
            get
            {
                return MyShadowHeight;
            }
            set
            {
                if(MyShadowHeight != value)
                {
                    MyShadowHeight = value;
                    GlobalChange.ChangeValue(this, "ShadowHeight"); 
                }
            }
        }
        
        /// <summary>
        /// Tied to Shadows in the editor. ToXml writes it only when it is false, because true is
        /// the default.
        /// </summary>
        [Editable(Requires=new string[] {"Shadows"}, RequiresValue=new string[] {"FillType", "!Image", "FillType", "!HTML"}, Help=
            "~IndentOnPressHelp")]
        public bool IndentOnPress
        {
            get
            {
                return MyIndentOnPress;
            }
            set
            {
                if(MyIndentOnPress != value)
                {
                    MyIndentOnPress = value;
                    GlobalChange.ChangeValue(this, "IndentOnPress"); 
                }
            }
        }


        /// <summary>
        /// The three font colours default to white and are written only when they differ from
        /// white. Each state comparison checks its own font colour.
        /// </summary>
        [Editable(RequiresValue=new string[] {"FillType", "!Image"}, Help=
            "~FontColorHelp")]
        public HCColor FontColor
        {
            get
            {
                return MyFontColor;
            }
            set
            {
                if(MyFontColor != value)
                {
                    MyFontColor = value;
                    GlobalChange.ChangeValue(this, "FontColor");    
                }
            }
        }

       

        [Editable(RequiresValue=new string[] {"FillType", "!Image"}, Help=
            "~FontPressColorHelp")]
        public HCColor FontPressColor
        {
            get
            {
                return MyFontPressColor;
            }
            set
            {
                if(MyFontPressColor != value)
                {
                    MyFontPressColor = value;
                    GlobalChange.ChangeValue(this, "FontPressColor");   
                }
            }
        }

        [Editable(RequiresValue=new string[] {"FillType", "!Image"}, Requires=new string[] { "UseMouseOver"}, Help=
            "~FontOverColorHelp")]
        public HCColor FontOverColor
        {
            get
            {
                return MyFontOverColor;
            }
            set
            {
                if(MyFontOverColor != value)
                {
                    MyFontOverColor = value;
                    GlobalChange.ChangeValue(this, "FontOverColor");    
                }
            }
        }

        
        [Editable(RequiresValue=new string[] {"FillType", "!Image"}, Help=
            "~WebFontHelp")]
        public WebFont Font
        {
            get
            {
                return MyFont;
            }
            set
            {
                if(MyFont != value)
                {
                    MyFont = value;
                    GlobalChange.ChangeValue(this, "Font"); 
                }
            }
        }

        /// <summary>
        /// Exposes the normal caption as an object. The setter casts with (string), so a non-string
        /// value throws InvalidCastException while null is accepted. It always reports the change
        /// under the name Value.
        /// </summary>
        public object Value
        {
            get
            {
                return MyText;
            }
            set
            {
                MyText = (string)value;
                
                GlobalChange.ChangeValue(this, "Value");
            }
        }

        /// <summary>
        /// Reads None for HTML and Image fills regardless of MyIconType. As a result, an Image
        /// button skips the icon detail checks in MatchesConsistentStyle.
        /// </summary>
        [Editable(RequiresValue=new string[] {"FillType", "!Image", "FillType", "!HTML"}, Help=
            "~IconTypeHelp")]
        public IconTypes IconType
        {
            get {
                if(FillType == ButtonFillTypes.HTML || FillType == ButtonFillTypes.Image)
                {
                    return IconTypes.None;
                }
                return MyIconType;
            }
            set
            {
                if(MyIconType != value)
                {
                    MyIconType = value;
                    GlobalChange.ChangeValue(this, "IconType"); 
                }
            }
        }

        /// <summary>
        /// Tied to IconType Image in the editor. The press variant additionally requires Toggle.
        /// </summary>
        [Editable(RequiresValue=new string[] {"IconType", "Image", "FillType", "!Image", "FillType", "!HTML"}, Choice=new string[] {"#LibraryImage"}, Help=
            "~IconImageHelp")]
        public string IconImage
        {
            get
            {
                return MyIconImage;
            }
            set
            {
                if(MyIconImage != value)
                {
                    MyIconImage = value;
                    GlobalChange.ChangeValue(this, "IconImage");    
                }
            }
        }


        [Editable(Requires=new string[] {"Toggle"}, RequiresValue=new string[] {"IconType", "Image", "FillType", "!Image", "FillType", "!HTML"}, Choice=new string[] {"#LibraryImage"}, Help=
            "~PressIconImageHelp")]
        public string PressIconImage
        {
            get
            {
                return MyPressIconImage;
            }
            set
            {
                if(MyPressIconImage != value)
                {
                    MyPressIconImage = value;
                    GlobalChange.ChangeValue(this, "PressIconImage");   
                }
            }
        }


        /// <summary>
        /// Symbol icons are tied to IconType Symbol. ToXml compares IconSymbol against RoundClose
        /// for toggles and Star otherwise, and PressIconSymbol against Up.
        /// </summary>
        [Editable(RequiresValue=new string[] {"IconType", "Symbol", "FillType", "!Image", "FillType", "!HTML"}, Help=
            "~IconSymbolHelp")]
        public Symbols IconSymbol
        {
            get {  return MyIconSymbol; }
            set
            {
                if(MyIconSymbol != value)
                {
                    MyIconSymbol = value;
                    GlobalChange.ChangeValue(this, "IconSymbol");   
                }
            }
        }

        [Editable(Requires=new string[] {"Toggle"}, RequiresValue=new string[] {"IconType", "Symbol", "FillType", "!Image", "FillType", "!HTML"}, Help=
            "~PressIconSymbolHelp")]
        public Symbols PressIconSymbol
        {
            get { return MyPressIconSymbol;  }
            set
            {
                if(MyPressIconSymbol != value)
                {
                    MyPressIconSymbol = value;
                    GlobalChange.ChangeValue(this, "PressIconSymbol");  
                }
            }
        }

        [Editable(RequiresValue=new string[] {"IconType", "!None", "FillType", "!Image", "FillType", "!HTML"}, Help=
            "~IconAlignHelp")]
        public IconAligns IconAlign
        {
            get
            {
                return MyIconAlign;
            }
            set
            {
                if(MyIconAlign != value)
                {
                    MyIconAlign = value;
                    GlobalChange.ChangeValue(this, "IconAlign");    
                }
            }
        }
        
        [Editable(Min=0, Max=100, RequiresValue=new string[] {"IconType", "!None", "FillType", "!Image", "FillType", "!HTML"}, Help=
            "~IconSizeHelp")]
        public Percent IconSize
        {
            get
            {
                return MyIconSize;
            }
            set
            {
                if(MyIconSize != value)
                {
                    MyIconSize = value;
                    GlobalChange.ChangeValue(this, "IconSize"); 
                }
            }
        }

        [Editable(Help=
            "~TooltipHelp")]
        public string Tooltip
        {
            get
            {
                return MyTooltip;
            }
            set
            {
                if(MyTooltip != value)
                {
                    MyTooltip = value;
                    GlobalChange.ChangeValue(this, "Tooltip");
                }
            }
        }

        /// <summary>
        /// Reads Keyboard.F5 directly. Cursor, CustomCursor, ExportSize, ExportWidth, ExportHeight
        /// and Embed name IsPro in their Requires lists.
        /// </summary>
        public bool IsPro
        {
            get
            {
                return Keyboard.F5;
            }
        }
        
        [Editable(Help= "~CursorHelpDetails", Requires=new string[] {"IsPro"})]
        public MovieCursors Cursor
        {
            get
            {
                return MyCursor;

            }
            set
            {
                if(MyCursor != value)
                {
                    MyCursor = value;
                    GlobalChange.ChangeValue(this, "Cursor");
                }
            }
        }


        /// <summary>
        /// A custom cursor is a library item name tied to Cursor being CursorCustom. Rename keeps
        /// it in step when that item is renamed.
        /// </summary>
        [Editable(Requires=new string[] {"IsPro"}, Choice=new string[] {"#LibraryCursor"}, Help= "~CustomCursorHelp", RequiresValue= new string[] {"Cursor", "CursorCustom"})]
        public string CustomCursor
        {
            get 
            {
                return MyCustomCursor;

            }
            set
            {
                if(MyCustomCursor != value)
                {
                    MyCustomCursor = value;
                    GlobalChange.ChangeValue(this, "CustomCursor");
                }
            }
        }

        /// <summary>
        /// Reads Automatic for HTML and Image fills, the same fills for which CanEmbed is false.
        /// ToXml writes the stored field whenever it is not Automatic.
        /// </summary>
        [Editable(Requires=new string[] {"CanEmbed", "IsPro"}, Help=
            "~ExportSizeHelp")]
        public ExportSizeTypes ExportSize
        {
            get {
                if(FillType == ButtonFillTypes.HTML || FillType == ButtonFillTypes.Image)
                {
                    return ExportSizeTypes.Automatic;
                }
                return MyExportSize;
            }
            set
            {
                if(MyExportSize != value)               
                {
                    MyExportSize = value;
                    GlobalChange.ChangeValue(this, "ExportSize");
                }
            }
        }

        [Editable(Min=1, Requires=new string[] {"CanEmbed", "IsPro"}, RequiresValue=new string[] {"ExportSize", "Custom"}, Help=
            "~ExportWidthHelp")]
        public int ExportWidth
        {
            get
            {
                return MyExportWidth;
            }
            set
            {
                if(MyExportWidth != value)               
                {
                    MyExportWidth = value;
                    GlobalChange.ChangeValue(this, "ExportWidth");
                }
            }
        }

        [Editable(Min=1, Requires=new string[] {"CanEmbed", "IsPro"}, RequiresValue=new string[] {"ExportSize", "Custom"}, Help=
            "~ExportHeightHelp")]
        public int ExportHeight
        {
            get
            {
                return MyExportHeight;
            }
            set
            {
                if(MyExportHeight != value)               
                {
                    MyExportHeight = value;
                    GlobalChange.ChangeValue(this, "ExportHeight");
                }
            }
        }

        /// <summary>
        /// False for HTML and Image fills. Embed and the export settings name it in their Requires
        /// lists.
        /// </summary>
        public bool CanEmbed
        {
            get {
                return(FillType != ButtonFillTypes.HTML && FillType != ButtonFillTypes.Image);
            }
        }

        [Editable(Requires=new string[] {"CanEmbed", "IsPro"}, Help=
            "~EmbedHelp")]
        public bool Embed
        {
            get { return MyEmbed; }
            set
            {
                if(MyEmbed != value)
                {
                    MyEmbed = value;
                    GlobalChange.ChangeValue(this, "Embed");
                }
            }
        }

        /// <summary>
        /// Empty. The images created in Render and RenderPreview are disposed right after they are
        /// drawn.
        /// </summary>
        public void Dispose()
        {
           
        }


        /// <summary>
        /// Decides whether NewButton looks the same as this one in its normal state. After the
        /// shared checks, an Image fill compares only the image name. Texture fills also need equal
        /// images, then font, font colour, fill colour and border are compared. The fill colour is
        /// skipped when NewButton's fill is Solid, so two Solid buttons that differ only in Color
        /// still match.
        /// </summary>
        public bool MatchesStyle(Button NewButton)
        {
            // MatchesConsistentStyle already requires equal FillType, so each later test on
            // NewButton's fill type also describes this button.
            if(!MatchesConsistentStyle(NewButton)) return false;
                
            if(NewButton.FillType == ButtonFillTypes.Image)
                return NewButton.Image == Image;

            if(NewButton.FillType == ButtonFillTypes.Texture ||
                NewButton.FillType == ButtonFillTypes.TextureGlass ||
                NewButton.FillType == ButtonFillTypes.TextureBevel ||
                NewButton.FillType == ButtonFillTypes.TextureSmooth)
            {
                if(NewButton.Image != Image) return false;
            }

            if(!NewButton.Font.Matches(Font) || NewButton.FontColor != FontColor) return false;

            if(NewButton.Color != Color && NewButton.FillType != ButtonFillTypes.Solid) return false;
            // Border colour and width are compared only when both buttons draw a border. With
            // None, only the type is compared.
            if(NewButton.BorderType != BorderType || (NewButton.BorderType != BorderTypes.None &&
                (NewButton.BorderColor != BorderColor || NewButton.BorderWidth != BorderWidth)))
                return false;

            return true;
        }

        /// <summary>
        /// Compares the settings that look the same in every state. FillType and Cursor must always
        /// match. For non-HTML fills, shape, text effect and the Shadows flag must also match; the
        /// shadow offsets are compared only when shadows are on. Icon type must match, and when it
        /// is not None, both symbols, both icon images, the size and the alignment must match. For
        /// HTML fills only FillType and Cursor count.
        /// </summary>
        private bool MatchesConsistentStyle(Button NewButton)
        {
            
            if(NewButton.FillType != FillType || NewButton.Cursor != Cursor) return false;
            
            if(NewButton.FillType != ButtonFillTypes.HTML)
            {
                if(NewButton.Shape != Shape || NewButton.TextEffect != TextEffect) return false;

                if(NewButton.Shadows != Shadows || (NewButton.Shadows &&
                    (NewButton.ShadowWidth != ShadowWidth || NewButton.ShadowHeight != ShadowHeight)))
                    return false;

                // IconType reads None for Image fills, so two Image buttons pass this test without
                // any icon detail being compared.
                if(
                    (NewButton.IconType != IconType) || (NewButton.IconType != IconTypes.None &&
                    (NewButton.IconSymbol != IconSymbol || NewButton.PressIconSymbol != PressIconSymbol
                        || NewButton.IconSize != IconSize || NewButton.IconImage != IconImage
                        || NewButton.PressIconImage != PressIconImage || NewButton.IconAlign != IconAlign)))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Follows the same sequence as MatchesStyle but uses the over-state image, font colour,
        /// fill colour and border colour. Border type and width are shared by all states, so they
        /// are compared as in MatchesStyle.
        /// </summary>
        public bool MatchesOverStyle(Button NewButton)
        {
            if(!MatchesConsistentStyle(NewButton)) return false;
                
            if(NewButton.FillType == ButtonFillTypes.Image)
                return NewButton.OverImage == OverImage;

            if(NewButton.FillType == ButtonFillTypes.Texture ||
                NewButton.FillType == ButtonFillTypes.TextureGlass ||
                NewButton.FillType == ButtonFillTypes.TextureBevel ||
                NewButton.FillType == ButtonFillTypes.TextureSmooth)
            {
                if(NewButton.OverImage != OverImage) return false;
            }

            if(!NewButton.Font.Matches(Font) || NewButton.FontOverColor != FontOverColor) return false;

            if(NewButton.OverColor != OverColor && NewButton.FillType != ButtonFillTypes.Solid) return false;
            if(NewButton.BorderType != BorderType || (NewButton.BorderType != BorderTypes.None &&
                (NewButton.BorderOverColor != BorderOverColor || NewButton.BorderWidth != BorderWidth)))
                return false;

            return true;
        }
        /// <summary>
        /// Same sequence again with the press-state image, font colour, fill colour and border
        /// colour. A pressed Solid button ignores PressColor differences just as MatchesStyle
        /// ignores Color.
        /// </summary>
        public bool MatchesPressStyle(Button NewButton)
        {
            if(!MatchesConsistentStyle(NewButton)) return false;
                
            if(NewButton.FillType == ButtonFillTypes.Image)
                return NewButton.PressImage == PressImage;

            if(NewButton.FillType == ButtonFillTypes.Texture ||
                NewButton.FillType == ButtonFillTypes.TextureGlass ||
                NewButton.FillType == ButtonFillTypes.TextureBevel ||
                NewButton.FillType == ButtonFillTypes.TextureSmooth)
            {
                if(NewButton.PressImage != PressImage) return false;
            }

            if(!NewButton.Font.Matches(Font) || NewButton.FontPressColor != FontPressColor) return false;

            if(NewButton.PressColor != PressColor && NewButton.FillType != ButtonFillTypes.Solid) return false;
            if(NewButton.BorderType != BorderType || (NewButton.BorderType != BorderTypes.None &&
                (NewButton.BorderPressColor != BorderPressColor || NewButton.BorderWidth != BorderWidth)))
                return false;

            return true;
        }

        /// <summary>
        /// The editor icon and the localized name both follow the toggle flag.
        /// </summary>
        public HCImage GetEditorImage()
        {
            if(MyToggle)
            {
                return ImageManager.Get("ToggleButton");
            }
            return ImageManager.Get("Button");
        }

        public LangText GetEditorName()
        {
            if(MyToggle)
            {
                return new LangText("~ToggleButton");
            }
            return new LangText("~Button");
        }


        /// <summary>
        /// Builds one tab-indented element ending in CRLF. Most attributes are written only when
        /// they differ from the field initializer. userelease is always written, which matters
        /// because the XML constructor would otherwise derive it from the toggle flag. Star and
        /// RegularShape parameters are written whenever those shapes are active. Attribute text
        /// goes through AttEncode and the caption through XmlEncode.
        /// </summary>
        public string ToXml(string Name)
        {
            HCStringBuilder B = new HCStringBuilder();
            if(MyToggle)
            {
                B.Append("\t\t<ToggleButton name=\"" + Name.AttEncode() + "\"");
            }
            else
            {
                B.Append("\t\t<Button name=\"" + Name.AttEncode() + "\"");
            }

            if(!String.IsNullOrEmpty(MyFolder)) B.Append(" folder=\"" + MyFolder.AttEncode() + "\"");

            // Each script is cast to string both for the emptiness test and for encoding, so a
            // script whose text is empty produces no attribute.
            if(!String.IsNullOrEmpty((string)OnClick)) B.Append(" onclick=\"" + ((string)OnClick).AttEncode() + "\"");
            if(!String.IsNullOrEmpty((string)OnRelease)) B.Append(" onrelease=\"" + ((string)OnRelease).AttEncode() + "\"");
            if(!String.IsNullOrEmpty((string)OnOver)) B.Append(" onover=\"" + ((string)OnOver).AttEncode() + "\"");
            if(!String.IsNullOrEmpty((string)OnOut)) B.Append(" onout=\"" + ((string)OnOut).AttEncode() + "\"");
                       
            if(MyColor != IconColors.Red) B.Append(" color=\"" + MyColor.FromColor() + "\"");
            if(MyGradientColor != IconColors.DarkRed) B.Append(" gradientcolor=\"" + MyGradientColor.FromColor() + "\"");
            if(!String.IsNullOrEmpty(Image))B.Append(" image=\"" + MyImage.AttEncode() + "\""); 
            

            // The CSS objects are read through their properties. An empty Value writes nothing,
            // and the XML constructor then keeps its new empty CSS.
            CSS CSS = this.CSS;
            if(!String.IsNullOrEmpty(CSS.Value)) B.Append(" css=\"" + MyCSS.Value.AttEncode() + "\"");
            CSS PressCSS = this.PressCSS;
            if(!String.IsNullOrEmpty(PressCSS.Value)) B.Append(" presscss=\"" + MyPressCSS.Value.AttEncode() + "\"");

            if(!String.IsNullOrEmpty(OverCSS.Value)) B.Append(" overcss=\"" + MyOverCSS.Value.AttEncode() + "\"");


            if(MyBorderColor != IconColors.DarkRed) B.Append(" bordercolor=\"" + MyBorderColor.FromColor() + "\"");
            if(MyPressColor != IconColors.Green) B.Append(" presscolor=\"" + MyPressColor.FromColor() + "\"");
            if(MyPressGradientColor != IconColors.DarkGreen) B.Append(" pressgradientcolor=\"" + MyPressGradientColor.FromColor() + "\"");
            if(!String.IsNullOrEmpty(PressImage)) B.Append(" pressimage=\"" + MyPressImage.AttEncode() + "\"");    
            if(MyBorderPressColor != IconColors.DarkGreen) B.Append(" borderpresscolor=\"" + MyBorderPressColor.FromColor() + "\"");

            if(MyOverColor != IconColors.Red) B.Append(" overcolor=\"" + MyOverColor.FromColor() + "\"");
            if(MyOverGradientColor != IconColors.DarkRed) B.Append(" overgradientcolor=\"" + MyOverGradientColor.FromColor() + "\"");
            if(!String.IsNullOrEmpty(OverImage)) B.Append(" overimage=\"" + MyOverImage.AttEncode() + "\"");    
            if(MyBorderOverColor != IconColors.DarkRed) B.Append(" borderovercolor=\"" + MyBorderOverColor.FromColor() + "\"");
             
            
            // Enum values are written by name with ToString, which is the form Enum.Parse in the
            // XML constructor reads back.
            if(MyFillType != ButtonFillTypes.Solid) B.Append(" filltype=\"" + MyFillType.ToString() + "\"");
            if(MyCursor != MovieCursors.CursorPointer) B.Append(" cursor=\"" + MyCursor.ToString() + "\"");
            if(!String.IsNullOrEmpty(CustomCursor)) B.Append(" customcursor=\"" + MyCustomCursor.AttEncode() + "\"");
            if(MyShape != ButtonShapes.Box) B.Append(" shape=\"" + MyShape.ToString() + "\"");
            if(MyBorderType != BorderTypes.Solid) B.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
            if(MyBorderWidth != 1) B.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
            if(MyTextEffect != TextEffects.None) B.Append(" texteffect=\"" + MyTextEffect.ToString() + "\"");
            if(MyExportSize != ExportSizeTypes.Automatic) B.Append(" exportsize=\"" + MyExportSize.ToString() + "\"");
            if(MyExportWidth != 100) B.Append(" exportwidth=\"" + MyExportWidth + "\"");
            if(MyExportHeight != 100) B.Append(" exportheight=\"" + MyExportHeight + "\"");
            if(MyIconType != IconTypes.None) B.Append(" icontype=\"" + MyIconType.ToString() + "\"");
            if(MyIconAlign != IconAligns.Left) B.Append(" iconalign=\"" + MyIconAlign.ToString() + "\"");
            // The default icon symbol depends on the toggle flag, RoundClose for toggles and Star
            // otherwise, matching both constructors.
            if(MyIconSymbol != (MyToggle ? Symbols.RoundClose : Symbols.Star)) B.Append(" iconsymbol=\"" + MyIconSymbol.ToString() + "\"");
            if(MyPressIconSymbol != Symbols.Up) B.Append(" pressiconsymbol=\"" + MyPressIconSymbol.ToString() + "\"");
            if(!String.IsNullOrEmpty(IconImage)) B.Append(" iconimage=\"" + MyIconImage.AttEncode() + "\""); 
            if(!String.IsNullOrEmpty(PressIconImage)) B.Append(" pressiconimage=\"" + MyPressIconImage.AttEncode() + "\"");    
            // These four values are compared with 0 rather than with their initial values. The
            // initial IconSize of 30 and BevelWidth of 20 are therefore written out, and a
            // GradientAngle of 0 is omitted.
            if(MyIconSize != 0) B.Append(" iconsize=\"" + MyIconSize.ToString() + "\"");
            if(MyGradientAngle != 0) B.Append(" gradientangle=\"" + MyGradientAngle.ToString() + "\"");
            if(MyGradientCenterX != 0) B.Append(" gradientcenterx=\"" + MyGradientCenterX.Value.ToDoubleOrInt() + "\"");
            if(MyGradientCenterY != 0) B.Append(" gradientcentery=\"" + MyGradientCenterY.Value.ToDoubleOrInt() + "\"");
            if(MyBevelWidth != 0) B.Append(" bevelwidth=\"" + MyBevelWidth.ToString() + "\"");
            if(MyFontColor != HCColors.White) B.Append(" fontcolor=\"" + MyFontColor.FromColor() + "\"");
            if(MyFontPressColor != HCColors.White) B.Append(" fontpresscolor=\"" + MyFontPressColor.FromColor() + "\"");
            if(MyFontOverColor != HCColors.White) B.Append(" fontovercolor=\"" + MyFontOverColor.FromColor() + "\"");
            
            // The font's own attribute text is spliced into this element before the closing
            // bracket.
            B.Append(Font.ToXml());

            if(MyUseMouseOver) B.Append(" usemouseover=\"" + UseMouseOver.ToString() + "\"");
            
            B.Append(" userelease=\"" + UseRelease.ToString() + "\"");

            if(MyShadows) B.Append(" shadows=\"" + Shadows.ToString() + "\"");
            // Written only when false, because the initial value is true.
            if(!MyIndentOnPress) B.Append(" indentOnpress=\"" + IndentOnPress.ToString() + "\"");
            if(ShadowWidth != 4) B.Append(" shadowwidth=\"" + ShadowWidth + "\"");
            if(ShadowHeight != 4) B.Append(" shadowheight=\"" + ShadowHeight + "\"");
            
            // Corner, star and diamond parameters are chosen through the Shape getter. For HTML or
            // Image fills none of them is written, even if the stored shape would need them.
            if(Shape == ButtonShapes.RoundBox)
            {
                if(MyTopLeftCorner != 10) B.Append(" topleftcorner=\"" + MyTopLeftCorner.ToString() + "\"");
                if(MyTopRightCorner != 10) B.Append(" toprightcorner=\"" + MyTopRightCorner.ToString() + "\"");
                if(MyBottomLeftCorner != 10) B.Append(" bottomleftcorner=\"" + MyBottomLeftCorner.ToString() + "\"");
                if(MyBottomRightCorner != 10) B.Append(" bottomrightcorner=\"" + MyBottomRightCorner.ToString() + "\"");
            }
            
            if(Shape == ButtonShapes.Star)
            {
                B.Append(" points=\"" + Points + "\"");
                B.Append(" smallradius=\"" + SmallRadius + "\"");
                B.Append(" largeradius=\"" + LargeRadius + "\"");
            }
            
            if(Shape == ButtonShapes.RegularShape)
            {
                B.Append(" points=\"" + Points + "\"");
            }

            if(Shape == ButtonShapes.Diamond)
            {
                B.Append(" size=\"" + Size + "\"");
            }
            
            if(!String.IsNullOrEmpty(Tooltip)) B.Append(" tooltip=\"" + MyTooltip.AttEncode() + "\"");            
            if(MyEmbed) B.Append(" embed=\"" + MyEmbed + "\"");
            
            // Toggle captions go into Text and PressText child elements, which the XML constructor
            // reads back. A plain button puts Content directly inside the element. The press text
            // comes from MyPressText rather than the PressContent getter, so the stored press
            // caption of an HTML toggle is kept.
            if(MyToggle)
            {
                B.Append(" ><Text>" + Content.XmlEncode() + "</Text><PressText>" + MyPressText.XmlEncode() +"</PressText></ToggleButton>\r\n");
            }
            else
            {
                B.Append(" >" + Content.XmlEncode() + "</Button>\r\n");
            }

            return B.ToString();
        }



        /// <summary>
        /// Builds the outline for the current Shape inside NewBox. Because Shape reads Box for HTML
        /// and Image fills, those fills get the rectangle. Any shape value the switch does not list
        /// returns the empty path.
        /// </summary>
        public HCPath GetHCPath(HCRectangle NewBox)
        {
            HCPath Path = new HCPath();
            switch(Shape)
            {
                   // Adds the top edge left to right, then the bottom edge right to left. Closing
                   // the figure joins the ends into the rectangle outline.
                   case ButtonShapes.Box:
                        Path.AddLine(NewBox.Left, NewBox.Top, NewBox.Right, NewBox.Top);
                        Path.AddLine(NewBox.Right, NewBox.Bottom, NewBox.Left, NewBox.Bottom);
                        Path.CloseAllFigures();
                     
                        break;
                   case ButtonShapes.Circle:
                        Path.AddEllipse(NewBox);
                     
                        break;

                   case ButtonShapes.RoundBox:
                        Path = Art.GetRoundRectanglePath(NewBox, TopLeftCorner, TopRightCorner,
                            BottomLeftCorner, BottomRightCorner);
                        break;

                   // Alternates outer and inner points around the centre. Width and height are
                   // scaled separately, so a wide box gives a wide star. For a 100 by 100 box with
                   // LargeRadius 100 and SmallRadius 50, the outer radius is 50 and the inner
                   // radius is 25 on both axes.
                   case ButtonShapes.Star:
                           
                        int smalX, smalY, lrgX, lrgY, X1, Y1, SX1, SY1, X2, Y2;
                        smalX = (int)(NewBox.Width * SmallRadius * 0.01 * 0.5).RoundDouble();
                        lrgY = (int)(NewBox.Height * LargeRadius * 0.01 * 0.5).RoundDouble();
                        lrgX = (int)(NewBox.Width * LargeRadius * 0.01 * 0.5).RoundDouble();
                        smalY = (int)(NewBox.Height * SmallRadius * 0.01 * 0.5).RoundDouble();
                    
                        // Angle between neighbouring outer points. With 5 points it is 2π/5, or 72
                        // degrees, and each inner point lies half a step (36 degrees) past its
                        // outer point. With MyPoints 0 the double division gives infinity without
                        // throwing, and the loop adds no lines.
                        double qs = (2 * Math.PI) / MyPoints;
                        double r = 0;
                        int centerX = NewBox.Left + NewBox.Width / 2;
                        int centerY = NewBox.Top + NewBox.Height / 2;
                        for(int i = 0; i < MyPoints; i++)
                        {
                            // Starting at 3π/2 puts the first outer point straight above the
                            // centre, where the sine is -1: Y1 = centerY - 50 in the example. The
                            // next inner point, at 306 degrees, rounds to about 15 pixels right
                            // and 20 pixels up.
                            r = i * qs + 3 * Math.PI / 2;
                            X1 = centerX + (int)(lrgX * Math.Cos(r)).RoundDouble();
                            Y1 = centerY + (int)(lrgY * Math.Sin(r)).RoundDouble();                            
                            SX1 = centerX + (int)(smalX * Math.Cos(r + qs / 2)).RoundDouble();
                            SY1 = centerY + (int)(smalY * Math.Sin(r + qs / 2)).RoundDouble();                            
                            X2 = centerX + (int)(lrgX * Math.Cos(r + qs)).RoundDouble();
                            Y2 = centerY + (int)(lrgY * Math.Sin(r + qs)).RoundDouble();                            
                            
                            // Each pass adds an outer-to-inner segment and an inner-to-next-outer
                            // segment. The last pass's next outer point coincides with the first
                            // outer point, so the star closes.
                            Path.AddLine(X1, Y1, SX1, SY1);
                            Path.AddLine(SX1, SY1, X2, Y2);

                        }
                        Path.CloseAllFigures();

                        break;

                   case ButtonShapes.Diamond:
                        // hh is the vertical position of the left and right corners, 50 plus Size
                        // percent of the height, truncated by the int cast. On a 100-high box,
                        // Size 0 gives 50 and Size 20 gives 70.
                        int hh = (int)(NewBox.Height * 0.01 * (50.0 + Size));
                     
                        // The four lines run from the top middle to the right corner, to the
                        // bottom middle, to the left corner and back to the top.
                        Path.AddLine(NewBox.Left + NewBox.Width / 2, NewBox.Top, NewBox.Right, NewBox.Top + hh);
                        Path.AddLine(NewBox.Right, NewBox.Top + hh, NewBox.Left + NewBox.Width / 2, NewBox.Bottom);
                        Path.AddLine(NewBox.Left + NewBox.Width / 2, NewBox.Bottom, NewBox.Left, NewBox.Top + hh);
                        Path.AddLine(NewBox.Left, NewBox.Top + hh, NewBox.Left + NewBox.Width / 2, NewBox.Top);
                        Path.CloseAllFigures();
                        break;

                   // Uses the same angle stepping as the star but only the outer radius, joining
                   // neighbouring outer points directly. Points 4 gives corners at the top, right,
                   // bottom and left, because the steps fall at 270, 0, 90 and 180 degrees.
                   case ButtonShapes.RegularShape:
                        
                        smalX = (int)(NewBox.Width * SmallRadius * 0.01 * 0.5).RoundDouble();
                        lrgY = (int)(NewBox.Height * LargeRadius * 0.01 * 0.5).RoundDouble();
                        lrgX = (int)(NewBox.Width * LargeRadius * 0.01 * 0.5).RoundDouble();
                        smalY = (int)(NewBox.Height * SmallRadius * 0.01 * 0.5).RoundDouble();
                    
                        qs = (2 * Math.PI) / MyPoints;
                        r = 0;
                        centerX = NewBox.Left + NewBox.Width / 2;
                        centerY = NewBox.Top + NewBox.Height / 2;
                        for(int i = 0; i < MyPoints; i++)
                        {
                            r = i * qs + 3 * Math.PI / 2;
                            X1 = centerX + (int)(lrgX * Math.Cos(r)).RoundDouble();
                            Y1 = centerY + (int)(lrgY * Math.Sin(r)).RoundDouble();                            
                            X2 = centerX + (int)(lrgX * Math.Cos(r + qs)).RoundDouble();
                            Y2 = centerY + (int)(lrgY * Math.Sin(r + qs)).RoundDouble();                            
                            
                            Path.AddLine(X1, Y1, X2, Y2);

                        }
                        Path.CloseAllFigures();
                        break;
                    

            }
            return Path;
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public string SortName
        {
            get
            {
                return null;
            }
        }
       
        /// <summary>
        /// Draws a square thumbnail as tall as Box at its left edge. The name and script id go into
        /// the space from 4 pixels right of the thumbnail up to Box's right edge. State is cast
        /// directly to Library, so any other object throws InvalidCastException.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            
            HCRectangle R = new HCRectangle(Box.Left, Box.Top, Box.Height, Box.Height);
            
            HCImage Button = Utilities.PNGRender.ButtonImage((Library)State, this, new HCSize(R.Width, R.Height), 0.3, 0.3, true);
            Canvas.DrawImage(Button, R);
            // The rendered image is disposed immediately after drawing, because a new one is
            // produced on every call.
            Button.Dispose();
            
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush,
                new HCRectangle(R.Right + 4, Box.Top, Box.Right - 4 - R.Right, Box.Height));
        }

        /// <summary>
        /// Draws the button as a centred square sized against a 100-pixel reference, using the
        /// width ratio unless it would exceed the height. For a 300 by 120 Box, the ratio starts at
        /// 3.0. Since 300 exceeds 120, it drops to 1.2, and R is 120 by 120, starting 90 pixels
        /// from Box.Left and at Box.Top.
        /// </summary>
        public void Render(HCGraphics Canvas, HCRectangle Box, PeldeLia.PushButtonState Mouse, object State)
        {
            float buttonratio = (float)(Box.Width / 100.0);
            if((int)(buttonratio * 100.0f) > Box.Height)
                buttonratio = (float)(Box.Height / 100.0);

            HCRectangle R = new HCRectangle(Box.Left + Box.Width / 2 - (int)(buttonratio * 100.0f * 0.5f), 
                Box.Top + Box.Height / 2 - (int)(buttonratio * 100.0f * 0.5f), 
                (int)(buttonratio * 100), (int)(buttonratio * 100));
            
            HCImage Button = null;

            // Pressed takes priority. The over image is used only when UseMouseOver is on;
            // otherwise the normal image is drawn for both the Over state and the remaining
            // states.
            if(Mouse == PeldeLia.PushButtonState.Pressed)
                Button = Utilities.PNGRender.ButtonPressImage((Library)State, this, new HCSize(R.Width, R.Height), buttonratio, buttonratio, false);
            else if(Mouse == PeldeLia.PushButtonState.Over && UseMouseOver)
                Button = Utilities.PNGRender.ButtonOverImage((Library)State, this, new HCSize(R.Width, R.Height), buttonratio, buttonratio, false);
            else Button = Utilities.PNGRender.ButtonImage((Library)State, this, new HCSize(R.Width, R.Height), buttonratio, buttonratio, false);
            
            Canvas.DrawImage(Button, R);
            // The image is disposed after drawing, since PNGRender creates a new one on each call.
            Button.Dispose();
        }

    }
}
