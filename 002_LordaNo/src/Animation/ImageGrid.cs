/*
 * Holds the settings of an image grid library item (folder, tile size and spacing, fill and border
 * styling, per-image hover and press borders, a click script and an ImageList) and moves them to
 * and from XML. The XmlNode constructor reads attributes with the same lowercase names that ToXml
 * writes, and ToXml leaves out attributes equal to the values it compares against, so the reader,
 * the writer and the copy constructor must change together. Each editable setter raises
 * GlobalChange.ChangeValue with the property name. RenderPreview draws a list thumbnail of the
 * first image, while Render fills and borders the box and hands the inner area to
 * Sprite.DrawGridImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using PeldeLia.Xml;
using LordaNo.CustomValues;
using LordaNo.Controls;

namespace LordaNo.Animation
{
    //=============================================================================
    [Editable(ReadOnly = true)]
    public class ImageGrid
        : ILibraryItem, IEditableObject, IPropertyPreview
    {
        //-------------------------------------------------------------------------
        public ImageGrid()
        {
        }

        //-------------------------------------------------------------------------
        public ImageGrid(XmlNode N)
        {
            // Every attribute is optional. When one is absent its field keeps the initializer
            // value, so a node with no attributes gives the same settings as the parameterless
            // constructor.
            if (N["folder"] != null)
            {
                MyFolder = N["folder"].Value;
            }

            if (N["imagescale"] != null)
            {
                // Only imagescale is parsed case-insensitively, through the true argument. A name
                // that matches no ImageViewScale member throws inside Enum.Parse, and the empty
                // catch then keeps the value the field already had.
                try
                {
                    MyImageScale = (ImageViewScale)Enum.Parse(typeof(ImageViewScale),
                        N["imagescale"].Value, true);
                }
                catch
                {
                }
            }

            if (N["usemouseover"] != null)
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case, which is what
                // ToXml writes through bool.ToString. Any other text throws a FormatException that
                // this constructor does not catch.
                MyUseMouseOver = Convert.ToBoolean(N["usemouseover"].Value);
            }

            if (N["imagewidth"] != null)
            {
                MyImageWidth = Tools.ToInt(N["imagewidth"].Value);
            }

            if (N["imageheight"] != null)
            {
                MyImageHeight = Tools.ToInt(N["imageheight"].Value);
            }

            if (N["imagespacing"] != null)
            {
                MyImageSpacing = Tools.ToInt(N["imagespacing"].Value);
            }

            if (N["color"] != null)
            {
                // Tools.ToColor is given LightGray as the fallback, the same colour as the field
                // initializer and the value ToXml compares against before writing color.
                MyColor = Tools.ToColor(N["color"].Value, HCColors.LightGray);
            }

            if (N["bordercolor"] != null)
            {
                MyBorderColor = Tools.ToColor(N["bordercolor"].Value, HCColors.DarkGray);
            }

            if (N["borderwidth"] != null)
            {
                MyBorderWidth = Tools.ToInt(N["borderwidth"].Value);
            }

            if (N["padding"] != null)
            {
                MyPadding = Tools.ToInt(N["padding"].Value);
            }

            if (N["scaleimagesize"] != null)
            {
                MyScaleImageSize = Convert.ToBoolean(N["scaleimagesize"].Value);
            }

            if (N["preload"] != null)
            {
                MyPreload = Convert.ToBoolean(N["preload"].Value);
            }

            if (N["onclick"] != null)
            {
                // The raw attribute text becomes the Script. ToXml attribute-encodes it again on
                // the way out, so quotes and other markup characters round-trip.
                MyOnClick = new Script(N["onclick"].Value);
            }

            if (N["filltype"] != null)
            {
                try
                {
                    // Unlike imagescale, this and the other enum attributes below are matched
                    // case-sensitively. They must use the exact member names that ToString
                    // produces in ToXml; unknown names fall into the empty catch and keep the
                    // default.
                    MyFillType = (BasicFillTypes)Enum.Parse(typeof(BasicFillTypes),
                        N["filltype"].Value);
                }
                catch
                {
                }
            }

            if (N["bordertype"] != null)
            {
                try
                {
                    MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes),
                        N["bordertype"].Value);
                }
                catch
                {
                }
            }

            if (N["borderimagepresstype"] != null)
            {
                try
                {
                    MyBorderImagePressType = (BorderTypes)Enum.Parse(typeof(BorderTypes),
                        N["borderimagepresstype"].Value);
                }
                catch
                {
                }
            }

            if (N["borderimagepresscolor"] != null)
            {
                MyBorderImagePressColor = Tools.ToColor(N["borderimagepresscolor"].Value, HCColors.DarkGray);
            }

            if (N["borderimagewidth"] != null)
            {
                MyBorderImageWidth = Tools.ToInt(N["borderimagewidth"].Value);
            }

            if (N["borderimageovertype"] != null)
            {
                try
                {
                    MyBorderImageOverType = (BorderTypes)Enum.Parse(typeof(BorderTypes),
                        N["borderimageovertype"].Value);
                }
                catch
                {
                }
            }

            if (N["borderimageovercolor"] != null)
            {
                MyBorderImageOverColor = Tools.ToColor(N["borderimageovercolor"].Value, HCColors.DarkGray);
            }

            if (N["arrangetype"] != null)
            {
                try
                {
                    MyArrangeType = (GridArrangeTypes)Enum.Parse(typeof(GridArrangeTypes),
                        N["arrangetype"].Value);
                }
                catch
                {
                }
            }

            // Child elements are scanned in document order. Only elements named ImageList are
            // used, and if several appear each one replaces the list built from the previous one,
            // so the last wins. All other children are ignored.
            for (XmlNode Child = N.FirstChild; Child != null; Child = Child.NextSibling)
            {
                switch (Child.Name)
                {
                    case "ImageList":
                        MyImageList = new ImageList(Child);
                        break;

                }

            }
        }

        //-------------------------------------------------------------------------
        public ImageGrid(ImageGrid NewImageGrid)
        {
            // Assigns every setting from the source grid. The image list alone goes through
            // Duplicate() instead of a direct assignment, and MyIdDetails is not taken over: the
            // new grid starts with its own empty dictionary from the field initializer.
            MyFolder = NewImageGrid.Folder;
            MyImageScale = NewImageGrid.ImageScale;
            MyImageWidth = NewImageGrid.ImageWidth;
            MyImageHeight = NewImageGrid.ImageHeight;
            MyImageSpacing = NewImageGrid.ImageSpacing;
            MyColor = NewImageGrid.Color;
            MyBorderColor = NewImageGrid.BorderColor;
            MyBorderWidth = NewImageGrid.BorderWidth;
            MyPadding = NewImageGrid.Padding;
            MyFillType = NewImageGrid.FillType;
            MyBorderType = NewImageGrid.BorderType;
            MyArrangeType = NewImageGrid.MyArrangeType;
            MyScaleImageSize = NewImageGrid.ScaleImageSize;

            MyPreload = NewImageGrid.Preload;

            // Reads the source's ImageList property directly, so the source must hold a list here.
            // The field initializer provides one unless the ImageList setter was given null.
            MyImageList = NewImageGrid.ImageList.Duplicate();
            MyOnClick = NewImageGrid.OnClick;

            MyBorderImagePressType = NewImageGrid.BorderImagePressType;
            MyBorderImagePressColor = NewImageGrid.BorderImagePressColor;
            MyBorderImageWidth = NewImageGrid.BorderImageWidth;

            MyUseMouseOver = NewImageGrid.UseMouseOver;
            MyBorderImageOverType = NewImageGrid.BorderImageOverType;
            MyBorderImageOverColor = NewImageGrid.BorderImageOverColor;
        }

        #region ILibraryItem methods

        //----------------------------------------------------------------------
        public bool HasScriptId
        {
            // This and the following capability flags are constants for every ImageGrid and do not
            // depend on any of its settings.
            get
            {
                return true;
            }
        }

        //----------------------------------------------------------------------
        public bool HasVerticalText
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------------------------------------
        public bool HasWebPage
        {
            get
            {
                return false;
            }
        }
        
        //----------------------------------------------------------------------
        public bool HasOuterBorder
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------------------------------------
        public int RotateDivision
        {
            get
            {
                return 360;
            }
        }

        //----------------------------------------------------------------------
        public bool AllowInTimeline
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------------------------------------
        public bool AllowReload
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------------------------------------
        public bool AllowRename
        {
            get
            {
                return true;
            }
        }

        //----------------------------------------------------------------------
        public bool AllowSave
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------------------------------------
        public bool AllowInMovie
        {
            get
            {
                return true;
            }
        }

        //----------------------------------------------------------------------
        public bool AllowConvertToImage
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------------------------------------
        public bool ContainsImages
        {
            get
            {
                return true;
            }
        }

        //----------------------------------------------------------------------
        public bool ContainsImage(string Image)
        {
            // The null check covers the ImageList setter having been given null. How an image name
            // is matched is left to ImageList.Contains.
            return MyImageList != null && MyImageList.Contains(Image);
        }

        //----------------------------------------------------------------------
        public bool AllowFlip
        {
            get
            {
                return true;
            }
        }

        //----------------------------------------------------------------------
        public bool AllowSkew
        {
            get
            {
                return true;
            }
        }

        //----------------------------------------------------------------------
        public bool AllowEdit
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------------------------------------
        public double GetEditorImageRatio()
        {
            return 1;
        }

        //----------------------------------------------------------------------
        public ImageViewerState GetIdDetails(string NewId)
        {
            // A null id is mapped to the empty string because Dictionary keys cannot be null;
            // ContainsKey would throw ArgumentNullException on a null key.
            if (NewId == null) NewId = string.Empty;

            // A missing id returns null rather than throwing, so callers must handle a null viewer
            // state.
            if (MyIdDetails.ContainsKey(NewId))
            {
                return MyIdDetails[NewId];
            }

            return null;
        }

        //----------------------------------------------------------------------
        public string Folder
        {
            get
            {
                return MyFolder;
            }

            // Unlike the editable properties, setting Folder raises no GlobalChange notification.
            set
            {
                MyFolder = value;
            }
        }

        //----------------------------------------------------------------------
        public HCSize DefaultSize
        {
            get
            {
                // A fixed 300 by 200 size that does not depend on ImageWidth, ImageHeight or the
                // number of images.
                return new HCSize(300, 200);
            }
        }

        //----------------------------------------------------------------------
        public LibraryItemTypes Type
        {
            get
            {
                return LibraryItemTypes.ImageGrid;
            }
        }

        //----------------------------------------------------------------------
        public ILibraryItem Duplicate()
        {
            // Duplication goes through the copy constructor, so any new setting must be added
            // there as well as to the XmlNode constructor and ToXml.
            return new ImageGrid(this);
        }

        #endregion ILibraryItem methods

        private string MyFolder;
        [Editable(Custom = true, Icon = "ImageSequence", Help = "~ImageListHelp")]
        public ImageList ImageList
        {
            get
            {
                return MyImageList;
            }

            set
            {
                // Reference comparison: assigning the same ImageList object again raises no
                // change. Edits made inside the existing list do not pass through this setter at
                // all.
                if (MyImageList != value)
                {
                    MyImageList = value;
                    GlobalChange.ChangeValue(this, "ImageList");
                }
            }
        }
        /// <summary>
        /// Starts as an empty list, so Count, Duplicate and ToXml can be used on a fresh grid
        /// without a null check.
        /// </summary>
        private ImageList MyImageList = new ImageList();

        [Editable(Help="~OnClickHelp", Variables=new string[] {"Index:Number", "Image:String"})]
        public Script OnClick
        {
            get
            {
                return MyOnClick;
            }

            set
            {
                // OnClick is the only editable property whose setter notifies even when the value
                // assigned is the same as the current one.
                MyOnClick = value;
                GlobalChange.ChangeValue(this, "OnClick");
            }
        }
        private Script MyOnClick;

        [Editable(Help = "~FillTypeHelp")]
        public BasicFillTypes FillType
        {
            get
            {
                return MyFillType;
            }

            set
            {
                if (MyFillType != value)
                {
                    MyFillType = value;
                    GlobalChange.ChangeValue(this, "FillType");
                }
            }
        }
        private BasicFillTypes MyFillType = BasicFillTypes.Solid; 

        [Editable(Help = "~ColorHelp")]
        public HCColor Color
        {
            get
            {
                return MyColor;
            }

            set
            {
                if (MyColor != value)
                {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                }
            }
        }
        private HCColor MyColor = HCColors.LightGray;

        [Editable(Help = "~BorderTypeHelp")]
        public BorderTypes BorderType
        {
            get
            {
                return MyBorderType;
            }

            set
            {
                if (MyBorderType != value)
                {
                    MyBorderType = value;
                    GlobalChange.ChangeValue(this, "BorderType");
                }
            }
        }
        private BorderTypes MyBorderType = BorderTypes.None;

        /// <summary>
        /// The "!None" condition on BorderType mirrors Render, which uses BorderColor and
        /// BorderWidth only when BorderType is not None.
        /// </summary>
        [Editable(RequiresValue=new string[] {"BorderType", "!None"}, Help = "~BorderColorHelp")]
        public HCColor BorderColor
        {
            get
            {
                return MyBorderColor;
            }

            set
            {
                if (MyBorderColor != value)
                {
                    MyBorderColor = value;
                    GlobalChange.ChangeValue(this, "BorderColor");
                }
            }
        }
        private HCColor MyBorderColor = HCColors.DarkGray;

        /// <summary>
        /// Min and Max are set on the editor attribute only. Neither this setter nor the XmlNode
        /// constructor checks the range of borderwidth.
        /// </summary>
        [Editable(Min = 0, Max = 100, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
        public int BorderWidth
        {
            get
            {
                return MyBorderWidth;
            }

            set
            {
                if (MyBorderWidth != value)
                {
                    MyBorderWidth = value;
                    GlobalChange.ChangeValue(this, "BorderWidth");
                }
            }
        }
        private int MyBorderWidth = 1;

        [Editable(Min=0, Max=100, Help = "~PaddingHelp")]
        public int Padding
        {
            get
            {
                return MyPadding;
            }

            set
            {
                if (MyPadding != value)
                {
                    MyPadding = value;
                    GlobalChange.ChangeValue(this, "Padding");
                }
            }
        }
        private int MyPadding = 1;

        [Editable(Help = "~ArrangeTypeHelp")]
        public GridArrangeTypes ArrangeType
        {
            get
            {
                return MyArrangeType;
            }

            set
            {
                if (MyArrangeType != value)
                {
                    MyArrangeType = value;
                    GlobalChange.ChangeValue(this, "ArrangeType");
                }
            }
        }
        private GridArrangeTypes MyArrangeType;

        [Editable(Help="~ImageScaleHelp")]
        public ImageViewScale ImageScale
        {
            get
            {
                return MyImageScale;
            }

            set
            {
                if (MyImageScale != value)
                {
                    MyImageScale = value;
                    GlobalChange.ChangeValue(this, "ImageScale");
                }
            }
        }
        private ImageViewScale MyImageScale;

        /// <summary>
        /// ImageWidth and ImageHeight carry a 10 to 1000 range on the editor attribute. ToXml skips
        /// them at 100, matching their initializers.
        /// </summary>
        [Editable(Min = 10, Max = 1000, Help = "~ImageWidthHelp")]
        public int ImageWidth
        {
            get
            {
                return MyImageWidth;
            }

            set
            {
                if (MyImageWidth != value)
                {
                    MyImageWidth = value;
                    GlobalChange.ChangeValue(this, "ImageWidth");
                }
            }
        }
        private int MyImageWidth = 100;

        [Editable(Min = 10, Max = 1000, Help = "~ImageHeightHelp")]
        public int ImageHeight
        {
            get
            {
                return MyImageHeight;
            }

            set
            {
                if (MyImageHeight != value)
                {
                    MyImageHeight = value;
                    GlobalChange.ChangeValue(this, "ImageHeight");
                }
            }
        }
        private int MyImageHeight = 100;

        [Editable(Min=0, Max=100, Help = "~ImageSpacingHelp")]
        public int ImageSpacing
        {
            get
            {
                return MyImageSpacing;
            }

            set
            {
                if (MyImageSpacing != value)
                {
                    MyImageSpacing = value;
                    GlobalChange.ChangeValue(this, "ImageSpacing");
                }
            }
        }
        private int MyImageSpacing = 4;

        [Editable(Help = "~ScaleImageSizeHelp")]
        public bool ScaleImageSize
        {
            get
            {
                return MyScaleImageSize;
            }

            set
            {
                if (MyScaleImageSize != value)
                {
                    MyScaleImageSize = value;
                    GlobalChange.ChangeValue(this, "ScaleImageSize");
                }
            }
        }
        private bool MyScaleImageSize = true;

        [Editable(Help="~BorderImagePressTypeHelp")]
        public BorderTypes BorderImagePressType
        {
            get
            {
                return MyBorderImagePressType;
            }

            set
            {
                if (MyBorderImagePressType != value)
                {
                    MyBorderImagePressType = value;
                    GlobalChange.ChangeValue(this, "BorderImagePressType");
                }
            }
        }
        private BorderTypes MyBorderImagePressType;

        [Editable(RequiresValue = new string[] { "BorderImagePressType", "!None" }, Help = "~BorderImagePressColorHelp")]
        public HCColor BorderImagePressColor
        {
            get
            {
                return MyBorderImagePressColor;
            }

            set
            {
                if (MyBorderImagePressColor != value)
                {
                    MyBorderImagePressColor = value;
                    GlobalChange.ChangeValue(this, "BorderImagePressColor");
                }
            }
        }
        private HCColor MyBorderImagePressColor = IconColors.Green;

        //---------------------------------------------------------------------
        public bool HasImageBorder
        {
            get
            {
                // True when either the hover border or the press border is enabled.
                // BorderImageWidth's Requires entry names this property because both kinds of
                // image border share that one width.
                return BorderImageOverType != BorderTypes.None || BorderImagePressType != BorderTypes.None;
            }
        }

        [Editable(Min = 0, Max = 100, Requires = new string[] { "HasImageBorder" }, Help = "~BorderImageWidthHelp")]
        public int BorderImageWidth
        {
            get
            {
                return MyBorderImageWidth;
            }

            set
            {
                if (MyBorderImageWidth != value)
                {
                    MyBorderImageWidth = value;
                    GlobalChange.ChangeValue(this, "BorderImageWidth");
                }
            }
        }
        private int MyBorderImageWidth = 1;

        [Editable(Help = "~UseMouseOverHelp")]
        public bool UseMouseOver
        {
            get
            {
                return MyUseMouseOver;
            }

            set
            {
                if (MyUseMouseOver != value)
                {
                    MyUseMouseOver = value;
                    GlobalChange.ChangeValue(this, "UseMouseOver");
                }
            }
        }
        private bool MyUseMouseOver = false;

        /// <summary>
        /// Hover border settings are tied to UseMouseOver through Requires. The colour below is
        /// also tied to this type not being None.
        /// </summary>
        [Editable(Help = "~BorderImageOverTypeHelp", Requires = new string[] { "UseMouseOver" })]
        public BorderTypes BorderImageOverType
        {
            get
            {
                return MyBorderImageOverType;
            }

            set
            {
                if (MyBorderImageOverType != value)
                {
                    MyBorderImageOverType = value;
                    GlobalChange.ChangeValue(this, "BorderImageOverType");
                }
            }
        }
        private BorderTypes MyBorderImageOverType;

        [Editable(RequiresValue = new string[] { "BorderImageOverType", "!None" }, Requires = new string[] { "UseMouseOver" }, Help = "~BorderImageOverColorHelp")]
        public HCColor BorderImageOverColor
        {
            get
            {
                return MyBorderImageOverColor;
            }

            set
            {
                if (MyBorderImageOverColor != value)
                {
                    MyBorderImageOverColor = value;
                    GlobalChange.ChangeValue(this, "BorderImageOverColor");
                }
            }
        }
        private HCColor MyBorderImageOverColor = IconColors.Red;

        [Editable(Help="~PreloadHelp")]
        public bool Preload
        {
            get
            {
                return MyPreload;
            }

            set
            {
                if (MyPreload != value)
                {
                    MyPreload = value;
                    GlobalChange.ChangeValue(this, "Preload");
                }
            }
        }
        private bool MyPreload;

        //---------------------------------------------------------------------
        public object Value
        {
            // The grid exposes no single value: the getter returns null and assignments are
            // discarded. RenderPreview reads Value from the image items it looks up in the library
            // instead.
            get
            {
                return null;
            }

            set
            {

            }
        }

        //---------------------------------------------------------------------
        public void Dispose()
        {

        }

        //---------------------------------------------------------------------
        public HCImage GetEditorImage()
        {
            return ImageManager.Get("ImageGrid"); 
        }

        //---------------------------------------------------------------------
        public LangText GetEditorName()
        {
            // Produces "~ImageGrid", using the same tilde-prefixed key form as the Help strings in
            // the Editable attributes.
            return new LangText("~" + GetType().Name);
        }

        //---------------------------------------------------------------------
        public string ToXml(string Name)
        {
            // Each optional attribute is appended only when its field differs from the value
            // compared against here. Each uses the attribute name the XmlNode constructor looks
            // for, in a fixed order.
            HCStringBuilder Result = new HCStringBuilder();

            // The name, folder and onclick text go through Tools.AttEncode because they are free
            // text inside double quotes. Enum and number values are written bare via ToString.
            Result.Append("\t\t<ImageGrid name=\"" +
                Tools.AttEncode(Name) +
                "\"");
            if (!string.IsNullOrEmpty(MyFolder))
            {
                Result.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }
            // Enum values are written with ToString, which gives member names. The reader parses
            // imagescale case-insensitively and the others case-sensitively, and both accept these
            // names.
            if (MyImageScale != ImageViewScale.Center)
            {
                Result.Append(" imagescale=\"" + MyImageScale.ToString() + "\"");
            }
            if (MyColor != HCColors.LightGray)
            {
                Result.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");
            }
            if (MyBorderColor != HCColors.DarkGray)
            {
                Result.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");
            }
            if (MyFillType != BasicFillTypes.Solid)
            {
                Result.Append(" filltype=\"" + MyFillType.ToString() + "\"");
            }
            if (MyBorderType != BorderTypes.None)
            {
                Result.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
            }
            if (MyBorderWidth != 1)
            {
                Result.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
            }

            if (MyBorderImagePressColor != HCColors.Green)
            {
                Result.Append(" borderimagepresscolor=\"" + Tools.FromColor(MyBorderImagePressColor) + "\"");
            }

            if (MyBorderImagePressType != BorderTypes.Solid)
            {
                Result.Append(" borderimagepresstype=\"" + MyBorderImagePressType.ToString() + "\"");
            }

            if (MyBorderImageWidth != 1)
            {
                Result.Append(" borderimagewidth=\"" + MyBorderImageWidth.ToString() + "\"");
            }

            if (MyBorderImageOverColor != HCColors.Red)
            {
                Result.Append(" borderimageovercolor=\"" + Tools.FromColor(MyBorderImageOverColor) + "\"");
            }

            if (MyBorderImageOverType != BorderTypes.Solid)
            {
                Result.Append(" borderimageovertype=\"" + MyBorderImageOverType.ToString() + "\"");
            }

            if (MyPadding != 1)
            {
                Result.Append(" padding=\"" + MyPadding.ToString() + "\"");
            }
            if (MyArrangeType != GridArrangeTypes.Vertical)
            {
                Result.Append(" arrangetype=\"" + MyArrangeType.ToString() + "\"");
            }

            if (MyImageWidth != 100)
            {
                Result.Append(" imagewidth=\"" + MyImageWidth +
                    "\"");
            }

            if (MyImageHeight != 100)
            {
                Result.Append(" imageheight=\"" + MyImageHeight +
                    "\"");
            }

            if (MyImageSpacing != 4)
            {
                Result.Append(" imagespacing=\"" + MyImageSpacing +
                    "\"");
            }

            // Booleans are written only in one direction: scaleimagesize when false, and preload
            // and usemouseover when true. When an attribute is absent, the reader keeps the
            // matching field initializer value.
            if (!MyScaleImageSize)
            {
                Result.Append(" scaleimagesize=\"" + MyScaleImageSize +
                    "\"");
            }

            if (MyPreload)
            {
                Result.Append(" preload=\"" + MyPreload +
                    "\"");
            }

            // The script is written only when it is non-empty, so a grid without a click handler
            // produces no onclick attribute and reads back with MyOnClick left unset.
            if (!string.IsNullOrEmpty(MyOnClick))
            {
                Result.Append(" onclick=\"" + Tools.AttEncode(MyOnClick) + "\"");
            }

            if (MyUseMouseOver)
            {
                Result.Append(" usemouseover=\"" + UseMouseOver + "\"");
            }

            // The opening tag is always closed as a full element. The ImageList XML becomes its
            // child only when the list has entries, and an empty list writes nothing; on reading
            // back, the constructor keeps its own new empty list.
            Result.Append(" >\r\n");

            if (MyImageList.Count > 0)
            {
                Result.Append(MyImageList.ToXml());
            }

            Result.Append("\t\t</ImageGrid>\r\n");
            return Result.ToString();
        }

        //---------------------------------------------------------------------
        public bool MatchesStyle(ImageGrid NewImageGrid)
        {
            // Compares only the grid-level fill and border settings. Image size, spacing, padding,
            // arrangement and the per-image hover and press borders are not part of this check.
            return 
                NewImageGrid.BorderColor == BorderColor &&
                NewImageGrid.BorderType == BorderType &&
                NewImageGrid.BorderWidth == BorderWidth &&
                NewImageGrid.Color == Color &&
                NewImageGrid.FillType == FillType;
        }

        //---------------------------------------------------------------------
        public bool MatchesImageOverStyle(ImageGrid NewImageGrid)
        {
            // Hover colour and type plus the shared BorderImageWidth. A change to that width makes
            // this check and MatchesImagePressStyle fail together.
            return 
                NewImageGrid.BorderImageOverColor == BorderImageOverColor &&
                NewImageGrid.BorderImageOverType == BorderImageOverType &&
                NewImageGrid.BorderImageWidth == BorderImageWidth;
        }

        //---------------------------------------------------------------------
        public bool MatchesImagePressStyle(ImageGrid NewImageGrid)
        {
            // The press-border counterpart of MatchesImageOverStyle, including the same shared
            // BorderImageWidth.
            return
                NewImageGrid.BorderImagePressColor == BorderImagePressColor &&
                NewImageGrid.BorderImagePressType == BorderImagePressType &&
                NewImageGrid.BorderImageWidth == BorderImageWidth;
        }

        //------------------------------------------------------------------------
        public string SortName
        {
            get
            {
                return null;
            }
        }

        //---------------------------------------------------------------------
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush,
            object State)
        {
            // Both squares use Box.Height - 2 for their sides. Example: for Box (10, 20, 200, 32)
            // the shadow is (13, 23, 30, 30) and the framed square is (11, 21, 30, 30), so the
            // shadow shows 2 units to the right and below.
            Canvas.FillRectangle(ArtColors.ShadowBrush,
                new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));

            HCRectangle ImageGridBox = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);

            Canvas.FillRectangle(ArtColors.InputBrush,
                 ImageGridBox);

            // The thumbnail needs a Library in State to resolve the first image by name. With any
            // other State, or when the entry is missing or not an image, only the empty framed
            // square is drawn.
            if (ImageList.Count > 0 && State is Library)
            {
                ILibraryItem Item = ((Library)State)[ImageList[0].Name];
                if (Item != null && Item.Type == LibraryItemTypes.Image)
                {
                    HCImage Image = (HCImage)Item.Value;
                    if (Image != null)
                    {
                        // Inset by 2 on every side, giving (13, 23, 26, 26) for the example box,
                        // so the image sits inside the edge drawn next.
                        Art.DrawImageInCentre(Canvas, Image,
                            new HCRectangle(ImageGridBox.Left + 2, ImageGridBox.Top + 2, ImageGridBox.Width - 4, ImageGridBox.Height - 4));
                    }
                }
            }
            // The edge is drawn after the image so it lies on top of the image's outer pixels.
            Canvas.DrawRectangle(ArtColors.InputEdgePen,
                    ImageGridBox);

            // The label area starts to the right of the square with a 4 gap. For the example box
            // it is (46, 20, 164, 32): 10 + 32 + 4 = 46 and 200 - 4 - 32 = 164.
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight,
                TextBrush,
                new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }

        //------------------------------------------------------------------------
        public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
        {
            HCRectangle NewBox = Box;
            // Half the border width is taken off each side before the outline is built. Math.Round
            // uses to-even rounding, so BorderWidth 5 gives 2.5 → 2, 3 gives 1.5 → 2, and 1 gives
            // 0.5 → 0, which means no inset.
            int BorderHalfWidth = 0;
            if (BorderType != BorderTypes.None)
            {
                BorderHalfWidth = (int)Math.Round(((double)BorderWidth) * 0.5);
                // Example: Box (0, 0, 100, 80) with BorderWidth 5 becomes (2, 2, 96, 76).
                NewBox = new HCRectangle(NewBox.Left + BorderHalfWidth,
                    NewBox.Top + BorderHalfWidth,
                    NewBox.Width - BorderHalfWidth - BorderHalfWidth,
                    NewBox.Height - BorderHalfWidth - BorderHalfWidth);
            }

            // The outline is the top edge, then the bottom edge drawn right to left, closed by
            // CloseAllFigures. The same path is filled and stroked, so fill and border share one
            // outline.
            HCPath Path = new HCPath();
            Path.AddLine(NewBox.Left, NewBox.Top, NewBox.Right, NewBox.Top);
            Path.AddLine(NewBox.Right, NewBox.Bottom, NewBox.Left, NewBox.Bottom);
            Path.CloseAllFigures();

            if (FillType != BasicFillTypes.None)
            {
                HCBrush Brush = null;
                // A Solid fill uses Color. The brush is disposed straight after FillPath because
                // it is created anew on every call.
                if (FillType == BasicFillTypes.Solid)
                {
                    Brush = new HCBrush(Color);
                }
                Canvas.FillPath(Brush, Path);
                Brush.Dispose();
            }

            if (BorderType != BorderTypes.None)
            {
                HCPen Pen = new HCPen(BorderColor, BorderWidth);
                // The BorderTypes value is handed straight to the pen as its dash style, so the
                // same enum controls both whether a border is drawn and its dash pattern.
                Pen.DashStyle = BorderType;
                Canvas.DrawPath(Pen, Path);
                Pen.Dispose();
                // After stroking, the box is inset by the same half width again so the grid images
                // start inside the border. In the example, (2, 2, 96, 76) becomes (4, 4, 92, 72).
                NewBox = new HCRectangle(NewBox.Left + BorderHalfWidth,
                    NewBox.Top + BorderHalfWidth,
                    NewBox.Width - BorderHalfWidth - BorderHalfWidth,
                    NewBox.Height - BorderHalfWidth - BorderHalfWidth);
            }

            if (ImageList.Count > 0)
            {
                // State is cast to Library without a type check, so Render expects a Library
                // whenever the image list has entries.
                Sprite.DrawGridImage(Canvas, this, (Library)State,
                    NewBox, 1, 100, true); 
            }
        }

        /// <summary>
        /// Keyed by id string, with null ids mapped to the empty key in GetIdDetails. It starts
        /// empty, and neither ToXml nor the copy constructor carries its entries.
        /// </summary>
        private Dictionary<string, ImageViewerState> MyIdDetails = new Dictionary<string, ImageViewerState>();
    }
}
