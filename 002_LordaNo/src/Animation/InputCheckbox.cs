/*
 * Models a checkbox, or a radio-style option item when built with the option flag, as a library
 * item with editable looks, scripts and a checked state. An item is built from two flags, from an
 * XML node whose attributes override the field defaults, or by copying another item, which is how
 * Duplicate works. Property setters store the value and report the change to GlobalChange by name.
 * ToXml writes back only the attributes that differ from the defaults, using the names the XML
 * constructor reads, so a missing attribute falls back to the same default on reload. The
 * Matches*Style methods compare two items' normal, mouse-over and focus looks, and RenderPreview
 * draws a small checkbox with the name beside it.
 */
using System;
using PeldeLia;
using System.Xml;
using PeldeLia.Languages;
using LordaNo.Utilities;
using LordaNo.CustomValues;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
    public class InputCheckbox : ILibraryItem, IEditableObject
    {
        #region Loading
        /// <summary>
        /// Fixed at construction, since there is no setter and the copy constructor carries it
        /// over. It picks the element name in ToXml, the library item Type, and the editor image
        /// and name. It also decides whether the first two constructors apply the Circle type and a
        /// padding of 25.
        /// </summary>
        private bool MyOption = false;

        public bool Option
        {
            get { return MyOption; }
        }

        /// <summary>
        /// Builds an item without XML. For an option item, Circle and a padding of 25 replace the
        /// field initializers TickAndCross and 10; a plain checkbox keeps those initializers.
        /// Fields are set directly, so nothing is reported to GlobalChange.
        /// </summary>
        public InputCheckbox(bool NewValue, bool NewOption)
        {
            MyOption = NewOption;
            MyChecked = NewValue;
            if (MyOption) 
            { 
                MyCheckboxType = CheckboxTypes.Circle;
                MyPadding = 25; 
            }
        }

        /// <summary>
        /// Loads an item from an XML node. The element text gives the checked state, and each
        /// attribute that is present overrides one field. An absent attribute leaves the field
        /// initializer, or the option default, in place.
        /// </summary>
        public InputCheckbox(PeldeLia.Xml.XmlNode N, bool NewOption)
        {
            MyOption = NewOption;
            // The option defaults are applied before any attribute is read, so a saved
            // checkboxtype or padding attribute overrides them. For example, for an option saved
            // with padding 10, the field is first set to 25 and then to 10.
            if (MyOption) 
            { 
                MyCheckboxType = CheckboxTypes.Circle;
                MyPadding = 25; 
            }
            // Convert.ToBoolean accepts True or False in any letter case, which is what ToXml
            // writes as element text. Any other text, including empty text, throws FormatException
            // and the constructor fails.
            MyChecked = System.Convert.ToBoolean(N.InnerText);
            if (N["folder"] != null) { MyFolder = N["folder"].Value; }
            // Each color attribute is passed to Tools.ToColor together with the same color the
            // matching field is initialized to.
            if (N["backcolor"] != null) { MyBackColor = Tools.ToColor(N["backcolor"].Value, HCColors.White); }
            if (N["bordercolor"] != null) { MyBorderColor = Tools.ToColor(N["bordercolor"].Value, HCColors.DarkGray); }
            if (N["forecolor"] != null) { MyForeColor = Tools.ToColor(N["forecolor"].Value, HCColors.Black); }
            if (N["checkedcolor"] != null) { MyCheckedColor = Tools.ToColor(N["checkedcolor"].Value, IconColors.Green); }
            if (N["tooltip"] != null) { MyTooltip = N["tooltip"].Value; }
            if (N["backovercolor"] != null) { MyBackOverColor = Tools.ToColor(N["backovercolor"].Value, HCColors.White); }
            if (N["borderovercolor"] != null) { MyBorderOverColor = Tools.ToColor(N["borderovercolor"].Value, HCColors.Black); }
            if (N["foreovercolor"] != null) { MyForeOverColor = Tools.ToColor(N["foreovercolor"].Value, HCColors.Black); }
            if (N["checkedovercolor"] != null) { MyCheckedOverColor = Tools.ToColor(N["checkedovercolor"].Value, IconColors.Green); }
            if (N["backfocuscolor"] != null) { MyBackFocusColor = Tools.ToColor(N["backfocuscolor"].Value, HCColors.White); }
            if (N["borderfocuscolor"] != null) { MyBorderFocusColor = Tools.ToColor(N["borderfocuscolor"].Value, IconColors.Blue); }
            if (N["forefocuscolor"] != null) { MyForeFocusColor = Tools.ToColor(N["forefocuscolor"].Value, HCColors.Black); }
            if (N["checkedfocuscolor"] != null) { MyCheckedFocusColor = Tools.ToColor(N["checkedfocuscolor"].Value, IconColors.Green); }
            // Boolean attributes also go through Convert.ToBoolean, so text other than True or
            // False throws instead of keeping the default.
            if (N["readonly"] != null) { MyReadOnly = System.Convert.ToBoolean(N["readonly"].Value); }
            if (N["usenativestyle"] != null) { MyUseNativeStyle = System.Convert.ToBoolean(N["usenativestyle"].Value); }
            if (N["usemouseover"] != null) { MyUseMouseOver = System.Convert.ToBoolean(N["usemouseover"].Value); }
            if (N["usefocus"] != null) { MyUseFocus = System.Convert.ToBoolean(N["usefocus"].Value); }
            // Integer attributes take whatever Tools.ToInt returns; the Min and Max limits of the
            // Editable attributes are not applied here.
            if (N["borderwidth"] != null) { MyBorderWidth = Tools.ToInt(N["borderwidth"].Value); }
            if (N["content"] != null) { MyContent = N["content"].Value; }
            if (N["group"] != null) { MyGroup = new ScriptId(N["group"].Value); }
            // Enum.Parse is case-sensitive in this overload and throws on an unknown name. The
            // empty catch then leaves the field at its earlier value, which for checkboxtype on an
            // option item is Circle.
            if (N["bordertype"] != null) { try { MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N["bordertype"].Value); } catch { } }
            if (N["checkboxtype"] != null) { try { MyCheckboxType = (CheckboxTypes)Enum.Parse(typeof(CheckboxTypes), N["checkboxtype"].Value); } catch { } }
            // Script and ScriptId values are built straight from the attribute text.
            if (N["onfocus"] != null) { MyOnFocus = new Script(N["onfocus"].Value); }
            if (N["onblur"] != null) { MyOnBlur = new Script(N["onblur"].Value); }
            if (N["onkeypress"] != null) { MyOnKeyPress = new Script(N["onkeypress"].Value); }
            if (N["onchange"] != null) { MyOnChange = new Script(N["onchange"].Value); }
            if (N["shadows"] != null) { MyShadows = System.Convert.ToBoolean(N["shadows"].Value); }
            if (N["shadowwidth"] != null) { MyShadowWidth = Tools.ToInt(N["shadowwidth"].Value); }
            if (N["shadowheight"] != null) { MyShadowHeight = Tools.ToInt(N["shadowheight"].Value); }
            if (N["padding"] != null) { MyPadding = Tools.ToInt(N["padding"].Value); }
            if (N["embed"] != null) { MyEmbed = System.Convert.ToBoolean(N["embed"].Value); }
        }
        #endregion

        /// <summary>
        /// Copies every setting from another item by reading its public properties and writing the
        /// fields directly, so the new item raises no GlobalChange notifications.
        /// </summary>
        public InputCheckbox(InputCheckbox NewInputCheckbox)
        {
            MyEmbed = NewInputCheckbox.Embed;
            MyOption = NewInputCheckbox.Option;
            MyPadding = NewInputCheckbox.Padding;
            MyTooltip = NewInputCheckbox.Tooltip;
            MyCheckboxType = NewInputCheckbox.CheckboxType;
            MyOnFocus = NewInputCheckbox.OnFocus;
            MyOnBlur = NewInputCheckbox.OnBlur;
            MyOnKeyPress = NewInputCheckbox.OnKeyPress;
            MyOnChange = NewInputCheckbox.OnChange;
            MyCheckedColor = NewInputCheckbox.CheckedColor;
            MyForeColor = NewInputCheckbox.ForeColor;
            MyBackColor = NewInputCheckbox.BackColor;
            MyBorderColor = NewInputCheckbox.BorderColor;
            MyCheckedOverColor = NewInputCheckbox.CheckedOverColor;
            MyForeOverColor = NewInputCheckbox.ForeOverColor;
            MyBackOverColor = NewInputCheckbox.BackOverColor;
            MyBorderOverColor = NewInputCheckbox.BorderOverColor;
            MyCheckedFocusColor = NewInputCheckbox.CheckedFocusColor;
            MyForeFocusColor = NewInputCheckbox.ForeFocusColor;
            MyBackFocusColor = NewInputCheckbox.BackFocusColor;
            MyBorderFocusColor = NewInputCheckbox.BorderFocusColor;
            MyFolder = NewInputCheckbox.Folder;
            MyReadOnly = NewInputCheckbox.ReadOnly;
            MyUseNativeStyle = NewInputCheckbox.UseNativeStyle;
            MyUseMouseOver = NewInputCheckbox.UseMouseOver;
            MyUseFocus = NewInputCheckbox.UseFocus;
            MyBorderColor = NewInputCheckbox.BorderColor;
            MyBorderType = NewInputCheckbox.BorderType;
            MyBorderWidth = NewInputCheckbox.BorderWidth;
            MyContent = NewInputCheckbox.Content;
            MyGroup = NewInputCheckbox.OptionGroup;
            MyChecked = NewInputCheckbox.Checked;
            MyShadows = NewInputCheckbox.Shadows;
            MyShadowWidth = NewInputCheckbox.ShadowWidth;
            MyShadowHeight = NewInputCheckbox.ShadowHeight;
        }

        #region Support
        /// <summary>
        /// The members from here through AllowEdit answer capability questions with constants.
        /// Every InputCheckbox reports the same answers whatever its settings, and ContainsImage
        /// ignores its argument.
        /// </summary>
        public bool HasScriptId
        {
            get { return true; }
        }

        public bool HasVerticalText
        {
            get { return false; }
        }

        public bool HasWebPage
        {
            get { return false; }
        }

        public bool HasOuterBorder
        {
            get { return true; }
        }

        public int RotateDivision
        {
            get { return 0; }
        }

        public bool AllowInTimeline
        {
            get { return false; }
        }

        public bool AllowReload
        {
            get { return false; }
        }

        public bool AllowRename
        {
            get { return true; }
        }

        public bool AllowSave
        {
            get { return false; }
        }

        public bool AllowInMovie
        {
            get { return true; }
        }

        public bool AllowConvertToImage
        {
            get { return false; }
        }

        public bool ContainsImages
        {
            get { return false; }
        }

        public bool ContainsImage(string Image)
        {
            return false;
        }

        public bool AllowFlip
        {
            get { return false; }
        }

        public bool AllowSkew
        {
            get { return false; }
        }

        public bool AllowEdit
        {
            get { return false; }
        }

        /// <summary>
        /// Null by default. ToXml writes it only when it is neither null nor empty, and its setter,
        /// unlike the editable properties, reports nothing to GlobalChange.
        /// </summary>
        private string MyFolder = null;
        public string Folder
        {
            get { return MyFolder; }
            set { MyFolder = value; }
        }

        /// <summary>
        /// Returns a new 50 by 50 size on each read.
        /// </summary>
        public HCSize DefaultSize
        {
            get { return new HCSize(50, 50); }
        }

        /// <summary>
        /// Reports InputOption for option items and InputCheckbox otherwise, the same split that
        /// picks the element name in ToXml.
        /// </summary>
        public LibraryItemTypes Type
        {
            get { if (Option) { return LibraryItemTypes.InputOption; } else { return LibraryItemTypes.InputCheckbox; } }
        }

        /// <summary>
        /// Returns a new item through the copy constructor, so the duplicate starts with the same
        /// settings and checked state.
        /// </summary>
        public ILibraryItem Duplicate()
        {
            return new InputCheckbox(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The four script setters notify GlobalChange on every assignment, even when the value is
        /// unchanged, as do Content, OptionGroup, Checked and Value. Most setters further down
        /// notify only when the value differs.
        /// </summary>
        [Editable(Help = "~OnChangeHelp")]
        public Script OnChange
        {
            get { return MyOnChange; }
            set { MyOnChange = value; GlobalChange.ChangeValue(this, "OnChange"); }
        }

        [Editable(Requires = new string[] { "UseFocus" }, Help = "~OnFocusHelp")]
        public Script OnFocus
        {
            get { return MyOnFocus; }
            set { MyOnFocus = value; GlobalChange.ChangeValue(this, "OnFocus"); }
        }

        [Editable(Requires = new string[] { "UseFocus" }, Help = "~OnBlurHelp")]
        public Script OnBlur
        {
            get { return MyOnBlur; }
            set { MyOnBlur = value; GlobalChange.ChangeValue(this, "OnBlur"); }
        }

        [Editable(Help = "~OnKeyPressHelp", Variables=new string[] {"Key:String"})]
        public Script OnKeyPress
        {
            get { return MyOnKeyPress; }
            set { MyOnKeyPress = value; GlobalChange.ChangeValue(this, "OnKeyPress"); }
        }

        private Script MyOnFocus;
        private Script MyOnBlur;
        private Script MyOnKeyPress;
        private Script MyOnChange;

        /// <summary>
        /// Returns the checked state, not the Content string, which is a separate setting.
        /// </summary>
        public bool GetContent()
        {
            return MyChecked;
        }

        /// <summary>
        /// Defaults to the text "true". ToXml leaves out the content attribute only when it still
        /// equals that exact text.
        /// </summary>
        private string MyContent = "true";
        [Editable(Help = "~CheckboxContentHelp")]
        public string Content
        {
            get { return MyContent; }
            set { MyContent = value; GlobalChange.ChangeValue(this, "Content"); }
        }

        /// <summary>
        /// Starts as a new ScriptId rather than null. ToXml tests it with String.IsNullOrEmpty and
        /// writes a group attribute only when it is neither null nor empty.
        /// </summary>
        private ScriptId MyGroup = new ScriptId();
        [Editable(Requires = new string[] {"Option"}, Help = "~OptionGroupHelp")]
        public ScriptId OptionGroup
        {
            get { return MyGroup; }
            set { MyGroup = value; GlobalChange.ChangeValue(this, "Group"); }
        }

        /// <summary>
        /// Every constructor sets this explicitly, so the true initializer never survives
        /// construction. ToXml writes it as the element text.
        /// </summary>
        private bool MyChecked = true;
        [Editable(Help = "~CheckedHelp")]
        public bool Checked
        {
            get { return MyChecked; }
            set { MyChecked = value; GlobalChange.ChangeValue(this, "Checked"); }
        }

        /// <summary>
        /// Defaults to true, and ToXml writes the attribute only when it is false. Most appearance
        /// properties below list !UseNativeStyle in Requires. Once both items have it on, the
        /// Matches*Style methods stop comparing colors.
        /// </summary>
        private bool MyUseNativeStyle = true;
        [Editable(Help = "~UseNativeStyleHelp")]
        public bool UseNativeStyle
        {
            get { return MyUseNativeStyle; }
            set { if (MyUseNativeStyle != value) { MyUseNativeStyle = value; GlobalChange.ChangeValue(this, "UseNativeStyle"); } }
        }

        /// <summary>
        /// TickAndCross is the plain-checkbox default; the first two constructors switch option
        /// items to Circle. HasChecked depends on this value.
        /// </summary>
        private CheckboxTypes MyCheckboxType = CheckboxTypes.TickAndCross;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~CheckboxTypeHelp")]
        public CheckboxTypes CheckboxType
        {
            get { return MyCheckboxType; }
            set { if (MyCheckboxType != value) { MyCheckboxType = value; GlobalChange.ChangeValue(this, "CheckboxType"); } }
        }

        private bool MyUseMouseOver = false;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~UseMouseOverInputHelp")]
        public bool UseMouseOver
        {
            get { return MyUseMouseOver; }
            set { if (MyUseMouseOver != value) { MyUseMouseOver = value; GlobalChange.ChangeValue(this, "UseMouseOver"); } }
        }

        private bool MyUseFocus = false;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~UseFocusHelp")]
        public bool UseFocus
        {
            get { return MyUseFocus; }
            set { if (MyUseFocus != value) { MyUseFocus = value; GlobalChange.ChangeValue(this, "UseFocus"); } }
        }

        private HCColor MyBackColor = HCColors.White;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~BackColorHelp")]
        public HCColor BackColor
        {
            get { return MyBackColor; }
            set { if (MyBackColor != value) { MyBackColor = value; GlobalChange.ChangeValue(this, "BackColor"); } }
        }

        private HCColor MyBackOverColor = HCColors.White;
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, Help = "~BackOverColorHelp")]
        public HCColor BackOverColor
        {
            get { return MyBackOverColor; }
            set { if (MyBackOverColor != value) { MyBackOverColor = value; GlobalChange.ChangeValue(this, "BackOverColor"); } }
        }

        private HCColor MyBackFocusColor = HCColors.White;
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus" }, Help = "~BackFocusColorHelp")]
        public HCColor BackFocusColor
        {
            get { return MyBackFocusColor; }
            set { if (MyBackFocusColor != value) { MyBackFocusColor = value; GlobalChange.ChangeValue(this, "BackFocusColor"); } }
        }

        /// <summary>
        /// None is the default. The border color, border width and their mouse-over and focus
        /// variants list a RequiresValue on BorderType not being None.
        /// </summary>
        private BorderTypes MyBorderType = BorderTypes.None;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~BorderTypeHelp")]
        public BorderTypes BorderType
        {
            get { return MyBorderType; }
            set { if (MyBorderType != value) { MyBorderType = value; GlobalChange.ChangeValue(this, "BorderType"); } }
        }

        private HCColor MyBorderColor = HCColors.DarkGray;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderColorHelp")]
        public HCColor BorderColor
        {
            get { return MyBorderColor; }
            set { if (MyBorderColor != value) { MyBorderColor = value; GlobalChange.ChangeValue(this, "BorderColor"); } }
        }

        private HCColor MyBorderOverColor = HCColors.Black;
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderOverColorHelp")]
        public HCColor BorderOverColor
        {
            get { return MyBorderOverColor; }
            set { if (MyBorderOverColor != value) { MyBorderOverColor = value; GlobalChange.ChangeValue(this, "BorderOverColor"); } }
        }

        private HCColor MyBorderFocusColor = IconColors.Blue;
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus" }, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderFocusColorHelp")]
        public HCColor BorderFocusColor
        {
            get { return MyBorderFocusColor; }
            set { if (MyBorderFocusColor != value) { MyBorderFocusColor = value; GlobalChange.ChangeValue(this, "BorderFocusColor"); } }
        }

        /// <summary>
        /// The editor limits this to 0 to 100, but the setter does no range check of its own.
        /// </summary>
        private int MyBorderWidth = 1;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Min = 0, Max = 100, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
        public int BorderWidth
        {
            get { return MyBorderWidth; }
            set { if (MyBorderWidth != value) { MyBorderWidth = value; GlobalChange.ChangeValue(this, "BorderWidth"); } }
        }

        /// <summary>
        /// The initializer gives 10, and the first two constructors set 25 for option items. The
        /// editor range is 0 to 50, and the setter does not check it.
        /// </summary>
        private int MyPadding = 10;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Min = 0, Max = 50, Help = "~PaddingHelp")]
        public int Padding
        {
            get { return MyPadding; }
            set { if (MyPadding != value) { MyPadding = value; GlobalChange.ChangeValue(this, "Padding"); } }
        }

        private HCColor MyForeColor = HCColors.Black;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~ForeColorHelp")]
        public HCColor ForeColor
        {
            get { return MyForeColor; }
            set { if (MyForeColor != value) { MyForeColor = value; GlobalChange.ChangeValue(this, "ForeColor"); } }
        }

        private HCColor MyForeOverColor = HCColors.Black;
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, Help = "~ForeOverColorHelp")]
        public HCColor ForeOverColor
        {
            get { return MyForeOverColor; }
            set { if (MyForeOverColor != value) { MyForeOverColor = value; GlobalChange.ChangeValue(this, "ForeOverColor"); } }
        }

        private HCColor MyForeFocusColor = HCColors.Black;
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus" }, Help = "~ForeFocusColorHelp")]
        public HCColor ForeFocusColor
        {
            get { return MyForeFocusColor; }
            set { if (MyForeFocusColor != value) { MyForeFocusColor = value; GlobalChange.ChangeValue(this, "ForeFocusColor"); } }
        }

        /// <summary>
        /// True only for TickAndCross. The three checked-color properties name it in Requires,
        /// which ties their editing to the checkbox type.
        /// </summary>
        public bool HasChecked
        {
            get { return (MyCheckboxType == CheckboxTypes.TickAndCross); }
        }

        private HCColor MyCheckedColor = IconColors.Green;
        [Editable(Requires = new string[] { "!UseNativeStyle", "HasChecked" }, Help = "~CheckedColorHelp")]
        public HCColor CheckedColor
        {
            get { return MyCheckedColor; }
            set { if (MyCheckedColor != value) { MyCheckedColor = value; GlobalChange.ChangeValue(this, "CheckedColor"); } }
        }

        private HCColor MyCheckedOverColor = IconColors.Green;
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver", "HasChecked" }, Help = "~CheckedOverColorHelp")]
        public HCColor CheckedOverColor
        {
            get { return MyCheckedOverColor; }
            set { if (MyCheckedOverColor != value) { MyCheckedOverColor = value; GlobalChange.ChangeValue(this, "CheckedOverColor"); } }
        }

        private HCColor MyCheckedFocusColor = IconColors.Green;
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus", "HasChecked" }, Help = "~CheckedFocusColorHelp")]
        public HCColor CheckedFocusColor
        {
            get { return MyCheckedFocusColor; }
            set { if (MyCheckedFocusColor != value) { MyCheckedFocusColor = value; GlobalChange.ChangeValue(this, "CheckedFocusColor"); } }
        }

        private bool MyShadows = false;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~ShadowsHelp")]
        public bool Shadows
        {
            get { return MyShadows; }
            set { if (MyShadows != value) { MyShadows = value; GlobalChange.ChangeValue(this, "Shadows"); } }
        }

        /// <summary>
        /// The shadow offsets default to 2, and the editor allows -25 to 25. ToXml writes each one
        /// whenever it differs from 2, even while Shadows is off.
        /// </summary>
        private int MyShadowWidth = 2;
        [Editable(Min = -25, Max = 25, Requires = new string[] { "Shadows", "!UseNativeStyle" }, Help = "~ShadowWidthHelp")]
        public int ShadowWidth
        {
            get { return MyShadowWidth; }
            set { if (MyShadowWidth != value) { MyShadowWidth = value; GlobalChange.ChangeValue(this, "ShadowWidth"); } }
        }

        private int MyShadowHeight = 2;
        [Editable(Min = -25, Max = 25, Requires = new string[] { "Shadows", "!UseNativeStyle" }, Help = "~ShadowHeightHelp")]
        public int ShadowHeight
        {
            get { return MyShadowHeight; }
            set { if (MyShadowHeight != value) { MyShadowHeight = value; GlobalChange.ChangeValue(this, "ShadowHeight"); } }
        }

        private bool MyReadOnly = false;
        [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~ReadOnlyHelp")]
        public bool ReadOnly
        {
            get { return MyReadOnly; }
            set { if (MyReadOnly != value) { MyReadOnly = value; GlobalChange.ChangeValue(this, "ReadOnly"); } }
        }

        private string MyTooltip = null;
        [Editable(Help = "~TooltipHelp")]
        public string Tooltip
        {
            get { return MyTooltip; }
            set { if (MyTooltip != value) { MyTooltip = value; GlobalChange.ChangeValue(this, "Tooltip"); } }
        }

        /// <summary>
        /// Read from Keyboard.F5 on every access rather than stored. Embed names it in its Requires
        /// list.
        /// </summary>
        public bool IsPro
        {
            get { return Keyboard.F5; }
        }

        private bool MyEmbed = false;
        [Editable(Requires = new string[] { "!UseNativeStyle", "IsPro" }, Help = "~EmbedHelp")]
        public bool Embed
        {
            get { return MyEmbed; }
            set { if (MyEmbed != value) { MyEmbed = value; GlobalChange.ChangeValue(this, "Embed"); } }
        }
        #endregion

        /// <summary>
        /// The checked state boxed as an object. The setter unboxes with a cast, so null throws
        /// NullReferenceException and a non-bool value throws InvalidCastException; it notifies
        /// under the name Value on every assignment.
        /// </summary>
        public object Value
        {
            get { return MyChecked; }
            set { MyChecked = (bool)value; GlobalChange.ChangeValue(this, "Value"); }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns true when the other item matches this one's normal-state look. The checks return
        /// false at the first difference, in this order: padding, checkbox type, shadows, native
        /// style. Shadow sizes count only when both have shadows on, because the Shadows flags are
        /// already known to be equal.
        /// </summary>
        public bool MatchesStyle(InputCheckbox NewInputCheckbox)
        {
            if (NewInputCheckbox.Padding != Padding) { return false; }
            if (NewInputCheckbox.CheckboxType != CheckboxType) { return false; }
            if ((NewInputCheckbox.Shadows != Shadows) || (NewInputCheckbox.Shadows && ((NewInputCheckbox.ShadowWidth != ShadowWidth) || (NewInputCheckbox.ShadowHeight != ShadowHeight)))) { return false; }
			if (NewInputCheckbox.UseNativeStyle != UseNativeStyle) { return false; }
			// With the native style on for both items, colors and border are not compared. For
			// example, two items with padding 10, TickAndCross, shadows off and the native style
			// on match even if their back colors differ.
			if (UseNativeStyle) { return true; }
			// Compares the normal-state colors, together with the border type and width.
			if ((NewInputCheckbox.CheckedColor == CheckedColor) && (NewInputCheckbox.ForeColor == ForeColor) && (NewInputCheckbox.BorderColor == BorderColor) && (NewInputCheckbox.BackColor == BackColor) && (NewInputCheckbox.BorderType == BorderType) && (NewInputCheckbox.BorderWidth == BorderWidth)) 
			{
				return true;
			} 
			return false;
        }

        /// <summary>
        /// Uses the same opening checks as MatchesStyle, then compares the mouse-over colors with
        /// the border type and width, which all three states share.
        /// </summary>
        public bool MatchesOverStyle(InputCheckbox NewInputCheckbox)
        {
            if (NewInputCheckbox.Padding != Padding) { return false; }
            if (NewInputCheckbox.CheckboxType != CheckboxType) { return false; }
            if ((NewInputCheckbox.Shadows != Shadows) || (NewInputCheckbox.Shadows && ((NewInputCheckbox.ShadowWidth != ShadowWidth) || (NewInputCheckbox.ShadowHeight != ShadowHeight)))) { return false; }
            if (NewInputCheckbox.UseNativeStyle != UseNativeStyle) { return false; }
            if (UseNativeStyle) { return true; }
            if ((NewInputCheckbox.CheckedOverColor == CheckedOverColor) && (NewInputCheckbox.ForeOverColor == ForeOverColor) && (NewInputCheckbox.BorderOverColor == BorderOverColor) && (NewInputCheckbox.BackOverColor == BackOverColor) && (NewInputCheckbox.BorderType == BorderType) && (NewInputCheckbox.BorderWidth == BorderWidth))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same opening checks as MatchesStyle, then compares the focus colors with the
        /// shared border type and width.
        /// </summary>
        public bool MatchesFocusStyle(InputCheckbox NewInputCheckbox)
        {
            if (NewInputCheckbox.Padding != Padding) { return false; }
            if (NewInputCheckbox.CheckboxType != CheckboxType) { return false; }
            if ((NewInputCheckbox.Shadows != Shadows) || (NewInputCheckbox.Shadows && ((NewInputCheckbox.ShadowWidth != ShadowWidth) || (NewInputCheckbox.ShadowHeight != ShadowHeight)))) { return false; }
            if (NewInputCheckbox.UseNativeStyle != UseNativeStyle) { return false; }
            if (UseNativeStyle) { return true; }
            if ((NewInputCheckbox.CheckedFocusColor == CheckedFocusColor) && (NewInputCheckbox.ForeFocusColor == ForeFocusColor) && (NewInputCheckbox.BorderFocusColor == BorderFocusColor) && (NewInputCheckbox.BackFocusColor == BackFocusColor) && (NewInputCheckbox.BorderType == BorderType) && (NewInputCheckbox.BorderWidth == BorderWidth))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The image key here and the name key in GetEditorName both follow the option flag.
        /// </summary>
        public HCImage GetEditorImage()
        {
            if (this.MyOption)
            {
                return ImageManager.Get("InputOption");
            }
            return ImageManager.Get("InputCheckbox");
        }

        public LangText GetEditorName()
        {
            if (this.MyOption)
            {
                return new LangText("~InputOption");
            }
            return new LangText("~InputCheckbox");
        }

        /// <summary>
        /// Writes the item as one tab-indented element ending in CRLF, named InputOption or
        /// InputCheckbox by the option flag. Most attributes are written only when they differ from
        /// the field initializers. The loader leaves a field alone when its attribute is missing,
        /// so the initializer comes back on reload.
        /// </summary>
        public string ToXml(string Name)
        {
            HCStringBuilder Tmp = new HCStringBuilder();
            // The name and other free-text values go through Tools.AttEncode. Colors go through
            // Tools.FromColor, and numbers and enums are written with ToString.
            if (MyOption) { Tmp.Append("\t\t<InputOption name=\"" + Tools.AttEncode(Name) + "\""); } else { Tmp.Append("\t\t<InputCheckbox name=\"" + Tools.AttEncode(Name) + "\""); }
            if (!String.IsNullOrEmpty(MyFolder)) { Tmp.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\""); }
            if (MyContent != "true") { Tmp.Append(" content=\"" + Tools.AttEncode(MyContent) + "\""); }
            if (!String.IsNullOrEmpty(MyGroup)) { Tmp.Append(" group=\"" + Tools.AttEncode(MyGroup) + "\""); }
            if (!String.IsNullOrEmpty(MyOnFocus)) { Tmp.Append(" onfocus=\"" + Tools.AttEncode(MyOnFocus) + "\""); }
            if (!String.IsNullOrEmpty(MyOnBlur)) { Tmp.Append(" onblur=\"" + Tools.AttEncode(MyOnBlur) + "\""); }
            if (!String.IsNullOrEmpty(MyOnKeyPress)) { Tmp.Append(" onkeypress=\"" + Tools.AttEncode(MyOnKeyPress) + "\""); }
            if (!String.IsNullOrEmpty(MyOnChange)) { Tmp.Append(" onchange=\"" + Tools.AttEncode(MyOnChange) + "\""); }            
            // Each color is compared with the initializer of its field, which is also the color
            // the loader passes to Tools.ToColor.
            if (MyForeColor != HCColors.Black) { Tmp.Append(" forecolor=\"" + Tools.FromColor(MyForeColor) + "\""); }
            if (MyCheckedColor != IconColors.Green) { Tmp.Append(" checkedcolor=\"" + Tools.FromColor(MyCheckedColor) + "\""); }            
            if (MyBackColor != HCColors.White) { Tmp.Append(" backcolor=\"" + Tools.FromColor(MyBackColor) + "\""); }
            if (MyBorderColor != HCColors.DarkGray) { Tmp.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\""); }
            if (MyCheckedOverColor != IconColors.Green) { Tmp.Append(" checkedovercolor=\"" + Tools.FromColor(MyCheckedOverColor) + "\""); }
            if (MyForeOverColor != HCColors.Black) { Tmp.Append(" foreovercolor=\"" + Tools.FromColor(MyForeOverColor) + "\""); }
            if (MyBackOverColor != HCColors.White) { Tmp.Append(" backovercolor=\"" + Tools.FromColor(MyBackOverColor) + "\""); }
            if (MyBorderOverColor != HCColors.Black) { Tmp.Append(" borderovercolor=\"" + Tools.FromColor(MyBorderOverColor) + "\""); }
            if (MyCheckedFocusColor != IconColors.Green) { Tmp.Append(" checkedfocuscolor=\"" + Tools.FromColor(MyCheckedFocusColor) + "\""); }
            if (MyForeFocusColor != HCColors.Black) { Tmp.Append(" forefocuscolor=\"" + Tools.FromColor(MyForeFocusColor) + "\""); }
            if (MyBackFocusColor != HCColors.White) { Tmp.Append(" backfocuscolor=\"" + Tools.FromColor(MyBackFocusColor) + "\""); }
            if (MyBorderFocusColor != IconColors.Blue) { Tmp.Append(" borderfocuscolor=\"" + Tools.FromColor(MyBorderFocusColor) + "\""); }
            // Always written, so the Circle default the loader sets for option items cannot
            // replace a different saved type. For example, an option item changed to TickAndCross
            // saves checkboxtype TickAndCross. On reload the loader sets Circle first, and then
            // this attribute restores TickAndCross.
            Tmp.Append(" checkboxtype=\"" + MyCheckboxType.ToString() + "\"");
            if (MyBorderType != BorderTypes.None) { Tmp.Append(" bordertype=\"" + MyBorderType.ToString() + "\""); }
            if (MyBorderWidth != 1) { Tmp.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\""); }
            // Padding is always written for an option item, whose loader default is 25. For a plain
            // checkbox it is left out when it is 10, the loader's default.
            if (MyOption || MyPadding != 10) { Tmp.Append(" padding=\"" + MyPadding.ToString() + "\""); }            
            // bool.ToString gives True or False, which the loader's Convert.ToBoolean reads back.
            if (ReadOnly) { Tmp.Append(" readonly=\"" + MyReadOnly.ToString() + "\""); }
            // Written only when false, because the field initializer is true.
            if (UseNativeStyle == false) { Tmp.Append(" usenativestyle=\"" + UseNativeStyle.ToString() + "\""); }
            if (UseMouseOver == true) { Tmp.Append(" usemouseover=\"" + UseMouseOver.ToString() + "\""); }
            if (UseFocus == true) { Tmp.Append(" usefocus=\"" + UseFocus.ToString() + "\""); }
            if (!String.IsNullOrEmpty(Tooltip)) { Tmp.Append(" tooltip=\"" + Tools.AttEncode(MyTooltip) + "\""); }
            if (MyShadows) { Tmp.Append(" shadows=\"" + Shadows.ToString() + "\""); }
            // The offsets are written as plain integers, which the loader reads back with
            // Tools.ToInt.
            if (ShadowWidth != 2) { Tmp.Append(" shadowwidth=\"" + ShadowWidth + "\""); }
            if (ShadowHeight != 2) { Tmp.Append(" shadowheight=\"" + ShadowHeight + "\""); }
            if (MyEmbed) { Tmp.Append(" embed=\"" + MyEmbed + "\""); }
            // The element text is the checked state as True or False, read back by the loader from
            // InnerText.
            if (MyOption) { Tmp.Append(" >" + MyChecked + "</InputOption>\r\n"); } else { Tmp.Append(" >" + MyChecked + "</InputCheckbox>\r\n"); }
            return Tmp.ToString();
        }

        /// <summary>
        /// Always null for this item type.
        /// </summary>
        public string SortName
        {
            get { return null; }
        }

        /// <summary>
        /// A ratio of 1, matching the square editor image.
        /// </summary>
        public double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>
        /// Draws one row inside Box: a square of side Box.Height - 2 with a shadow on the left,
        /// then the name and script id text. For example, with Box at left 0, top 0, width 100 and
        /// height 20, the shadow square is at 3,3 and the checkbox at 1,1, both 18 wide. The shadow
        /// then shows 2 pixels to the right of and below the box, and the text area starts at 24
        /// and is 76 wide.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            HCRectangle ShadowBox = new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2);
            // The shadow is filled first so that the checkbox drawn next covers all of it except
            // the offset edge.
            Canvas.FillRectangle(ArtColors.ShadowBrush, ShadowBox);
            HCRectangle CheckBox = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);

            LordaNo.Utilities.PNGRender.DrawCheckbox(Canvas, this, CheckBox, 1, 1, Checked, false, false, true);
            // The text rectangle starts 4 pixels past a full Box.Height from the left and gives up
            // the same width, leaving a gap after the square.
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }

    }
}
