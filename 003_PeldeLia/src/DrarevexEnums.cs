using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PeldeLia
{
    /// <summary>
    /// The different aligns of things that have a width
    /// </summary>
    public enum HAligns
    {
        /// <summary>
        /// Align everything to the left side of the bounds
        /// </summary>
        Left,
        /// <summary>
        /// Align everything to the center of the bounds
        /// </summary>
        Center,
        /// <summary>
        /// Align everything to the right side of the bounds
        /// </summary>
        Right,
    }

    /// <summary>
    /// The different aligns of things that have a height
    /// </summary>
    public enum VAligns
    {
        /// <summary>
        /// Align everything to the top of the bounds
        /// </summary>
        Top,
        /// <summary>
        /// Align everything to the center of the bounds
        /// </summary>
        Middle,
        /// <summary>
        /// Align everything to the bottom of the bounds
        /// </summary>
        Bottom,
    }

    public enum ButtonArrangements
    {
        Text,
        Symbol,
        SymbolLeftText,
        SubText,
        SubTextTopLeft,
        SymbolBottom
    }

    /// <summary>
    /// The answer a dialog closes with; Import is set by a dialog whose Import button was used.
    /// </summary>
    public enum DialogResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Import
    }

    public enum DialogButtonTypes
    {
        AutoOK,
        AutoCancel,
        AutoYes,
        AutoNo,

        OK,
        Cancel,
        Yes,
        No,

        Add,
        OpenOutputFolder,
        Export,
        Import
    }

    /// <summary>
    /// None is 8 rather than 0, so testing for None needs a bit check, and None can be combined
    /// with the other flags.
    /// </summary>
    [Flags()]
    public enum DragDropEffects
    {
        Copy = 1,
        Move = 2,
        Link = 4,
        None = 8,
    }

    /// <summary>
    /// Regular is 0, so it cannot be tested with a bitwise AND. Compare the whole value instead.
    /// </summary>
    [Flags()]
    public enum FontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8,
    }

    /// <summary>
    /// The different shapes that can be cut using the Clip methods
    /// </summary>
    public enum GraphicsClipTypes
    {
        /// <summary>
        /// These say how a new clip shape merges with the existing clip: replacement, intersection,
        /// or subtraction.
        /// </summary>
        Replace,
        Intersect,
        Exclude,
    }

    public enum HCBrushTypes
    {
        Solid,
        Linear,
        Radial,
        Texture,
        Hatch
    }

    public enum HCCursor
    {
        Arrow,
        Cross,
        Hand,
        Help,
        HSplit,
        IBeam,
        SizeAll,
        SizeNESW,
        SizeNS,
        SizeNWSE,
        SizeWE,
        VSplit,
        WaitCursor,
        DragCopy,
        DragNone,
        None
    }

    /// <summary>
    /// The different image formats that can be saved in the HCImage.Save method
    /// </summary>
    public enum HCImageFormats
    {
        /// <summary>
        /// A two dimensional Portable Network Graphics Image
        /// </summary>
        Png,
        Jpeg,
        Gif,
        Bmp,
        Tiff,
    }

    /// <summary>
    /// The part of a self-drawn form's frame under the mouse, for moving and sizing the form.
    /// </summary>
    public enum FormGrab
    {
        None,
        Title,
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft,
        Top,
        Bottom,
        Left,
        Right
    }

    public enum HitTests
    {
        MouseDown,
        MouseUp,
        MouseMove,
        MouseWheel,
    }

    /// <summary>
    /// The different ways to adding to a HCGraphicsPath object
    /// </summary>
    internal enum HCPathPartTypes
    {
        Line,
        Rectangle,
        Ellipse,
        Arc,
        Start,
        Close
    }

    [Flags()]
    public enum KeyControlTypes
    {
        /// <summary>
        /// None is the bit value 1, not 0, so a value can hold None together with other
        /// permissions.
        /// </summary>
        None = 1,
        Move = 2,
        Resize = 4,
        Rotate = 8,
        Delete = 16,
        Rename = 32,
        Duplicate = 64,
    }

    public enum KeyboardTypes
    {
        Full,
        Text,
        Name,
        EMail,
        Url,
        Number,
        Decimal,
        NumberPM,
        DecimalPM,
        Password,
        PhoneNumber,
        Postcode,
        Username,
        None,
        Variable
    }

    public enum LanguageNames
    {
        USEnglish,
        Arabic,
        Bulgarian,
        Catalan,
        ChineseSimplified,
        Czech,
        Danish,
        Dutch,
        Estonian,
        Finnish,
        French,
        German,
        Greek,
        HaitianCreole,
        Hebrew,
        Hindi,
        HmongDaw,
        Hungarian,
        Indonesian,
        Italian,
        Japanese,
        Korean,
        Latino,
        Latvian,
        Lithuanian,
        Malay,
        Maltese,
        Norwegian,
        Persian,
        Polish,
        Portuguese,
        Romanian,
        Russian,
        Slovak,
        Slovenian,
        Spanish,
        Swedish,
        Thai,
        Turkish,
        Ukrainian,
        Urdu,
        Vietnamese,
        Welsh,
        /// <summary>
        /// USEnglishBack comes after all real languages, so code that loops over languages must
        /// allow for this entry.
        /// </summary>
        USEnglishBack,
    }

    public enum BorderTypes
    {
        Solid,
        None,
        Dotted,
        Dashed
    }

    public enum LineJoin
    {
        Miter,
        Bevel,
        Round,
        MiterClipped
    }

    public enum MessageBoxButtons
    {
        OK,
        YesNo,
        YesNoCancel,
        OKCancel,
        None,
        OKCancelText
    }

    /// <summary>
    /// These values sit in the high bits, so they can be combined with other bit fields without
    /// overlap.
    /// </summary>
    public enum MouseButtons
    {
        None = 0,
        Left = 0x00100000,
        Right = 0x00200000,
        Middle = 0x00400000,
        XButton1 = 0x00800000,
        XButton2 = 0x01000000
    }

    public enum PushButtonState
    {
        Over,
        ControlOver,
        Normal,
        Pressed,
        ControlFocus,
        Focus,
        Disabled,
    }

    public enum RenderSFormatTypes
    {
        Near,
        Center,
        Far,
    }

    public enum ScrollControlBars
    {
        None,
        Vertical,
        Horizontal,
        Both,
    }

    public enum TextBoxParseTypes
    {
        /// <summary>
        /// No parsing of the text,  default for all HCTextBoxes, if no type is set
        /// </summary>
        None = 0,
        /// <summary>
        /// The numbers are set explicitly, so stored or serialized values stay stable if members
        /// are reordered.
        /// </summary>
        Script = 1,
        CSS = 2,
        HTML = 3,
        XML = 4,
    }

    public enum HatchStyle
    {
        /// <summary>
        /// The values are System.Drawing's; every style is drawn with the same diagonal pattern.
        /// </summary>
        DiagonalCross=5,
        LightDownwardDiagonal=18,
        Plaid=41,
        LargeCheckerBoard=50
    }
}

#pragma warning disable 1591
namespace PeldeLia.Utilities
{
    /// <summary>
    /// The Fill, Fit and plain direction groups share the same eight anchor positions and differ
    /// only in how the image is scaled before anchoring.
    /// </summary>
    public enum BackImageScale
    {
        None,
        Center,
        Fill,
        Fit,
        Stretch,
        Tile,
        TileHorizontal,
        TileVertical,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft,
        Left,
        FillTopLeft,
        FillTop,
        FillTopRight,
        FillRight,
        FillBottomRight,
        FillBottom,
        FillBottomLeft,
        FillLeft,
        FitTopLeft,
        FitTop,
        FitTopRight,
        FitRight,
        FitBottomRight,
        FitBottom,
        FitBottomLeft,
        FitLeft
    }

    public enum CacheTypes
    {
        Forever,
        Temp,
    }

    public enum CharTypes
    {
        Unknown,
        None,
        DoubleQuote,
        SingleQuote,
        SimpleNote,
        ComplexNote,
        Symbol,
        Word,
        CustomWord,
        HTMLNote
    }

    public enum ToolbarIcons
    {
        IconsBigText,
        IconsBigNoText,
        IconsSmallNoText
    }

    public enum Symbols
    {
        None,
        BarChart,
        Basket,
        Bottom,
        BottomLeft,
        BottomRight,
        Boy,
        Card,
        CD,
        Children,
        Close,
        Cog,
        Cursor,
        CutHorizontal,
        CutVertical,
        Delete,
        Divide,
        Down,
        Download,
        Enter,
        Eye,
        Family,
        FastForward,
        File,
        FirstChapter,
        Folder,
        Girl,
        Help,
        Home,
        Info,
        Left,
        Lock,
        Key,
        Keyboard,
        LastChapter,
        LeftRight,
        List,
        Loop,
        MacAlt,
        MacCommand,
        MacShift,
        Mail,
        Man,
        Maximize,
        Minus,
        Moon,
        More,
        Mountain,
        Movie,
        Music,
        Mute,
        Next,
        NextChapter,
        Padlock,
        Parent,
        ParentFolder,
        Pause,
        Play,
        Plus,
        Previous,
        PreviousChapter,
        Print,
        Record,
        Refresh,
        Rewind,
        Right,
        RotateCW,
        RotateACW,
        RoundTick,
        RoundClose,
        RSS,
        Search,
        Shutdown,
        Size,
        Sound,
        SpaceShip,
        Speech,
        Spike,
        Staff,
        Star,
        Star8,
        Star16,
        Stop,
        Sun,
        Tick,
        Time,
        Top,
        TopLeft,
        TopRight,
        Up,
        UpDown,
        Woman,
        ZoomIn,
        ZoomOut,
        UpDelta,
        DownDelta,
        LeftDelta,
        RightDelta,
        Link
    }

    public enum Interfaces
    {
        Dark,
        Light
    }

    public enum Additions
    {
        None,
        New,
        ContainsNew,
        Check,
        Pro
    }
}

namespace PeldeLia.PNG
{
    /// <summary>
    /// The values are set explicitly, so they can be passed on as plain numbers.
    /// </summary>
    public enum DeflateStrategy {
	    Default = 0,
	    Filtered = 1,
	    HuffmanOnly = 2
    }
}

namespace PeldeLia.Menus
{
    public enum CommonMenus
    {
        Quit,
        New,
        Open,
        Save,
        SaveAs,
        Undo,
        Redo,
        Duplicate,
        SelectAll,
        SelectNone,
        Rename,
        Delete,
        Move,
        Resize,
        Rotate,
        Align,
        Transform,
        Preferences,
        BuyFull
    }
}
