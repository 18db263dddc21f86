/*
 * Models a drop-down select input for a library of animation items: its font, its normal,
 * mouse-over and focus colors, its border settings, an option list and three event scripts. An
 * instance is built empty, read from an XML node's attributes and child OptionList, or copied from
 * another instance for Duplicate. ToXml writes it back, leaving out every attribute whose value
 * equals the default the fields and the XML constructor start from, so those defaults must stay in
 * step. Property setters report each change to GlobalChange by property name, the Editable
 * attributes drive the property editor, and RenderPreview draws a small icon of the control plus
 * its script id.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using PeldeLia.Languages;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
	public class InputSelect : ILibraryItem, IEditableObject
	{
		/// <summary>
		/// Library folder; read from the "folder" attribute and written back only when non-empty.
		/// </summary>
		private string MyFolder;

		/// <summary>
		/// These initial colors are also the fallbacks passed to Tools.ToColor in the XML
		/// constructor and the values ToXml compares against to skip an attribute; changing one
		/// here means changing it in both places.
		/// </summary>
		private HCColor MyFontColor = HCColors.Black;
		private HCColor MyBackColor = HCColors.White;
		private HCColor MyBorderColor = HCColors.DarkGray;
		private HCColor MyFontOverColor = HCColors.Black;
		private HCColor MyBackOverColor = HCColors.White;
		private HCColor MyBorderOverColor = HCColors.Black;
		private HCColor MyFontFocusColor = HCColors.Black;
		private HCColor MyBackFocusColor = HCColors.White;
		private HCColor MyBorderFocusColor = IconColors.Blue;
		private WebFont MyFont = new WebFont(string.Empty, FontBase.Input);
		private bool MyScaleFontSize = true;
		private bool MyReadOnly;
		private bool MyUseNativeStyle = true;
		private bool MyUseMouseOver;
		private bool MyUseFocus;
		private BorderTypes MyBorderType;
		private int MyBorderWidth = 1;
		/// <summary>
		/// Starts as an empty list, so Value and ToXml work even when the XML has no OptionList
		/// child.
		/// </summary>
		private OptionList MyOptionList = new OptionList();
		private Script MyOnFocus;
		private Script MyOnBlur;
		private Script MyOnKeyPress;

		public InputSelect() { }

		/// <summary>
		/// Every attribute is optional; one that is absent leaves the field at its initializer
		/// value.
		/// </summary>
		public InputSelect(XmlNode N)
		{
			if (N["folder"] != null)
			{ MyFolder = N["folder"].Value; }
			if (N["backcolor"] != null)
			{ MyBackColor = Tools.ToColor(N["backcolor"].Value, HCColors.White); }
			if (N["bordercolor"] != null)
			{ MyBorderColor = Tools.ToColor(N["bordercolor"].Value, HCColors.DarkGray); }
			if (N["fontcolor"] != null)
			{ MyFontColor = Tools.ToColor(N["fontcolor"].Value, HCColors.Black); }
			if (N["backovercolor"] != null)
			{ MyBackOverColor = Tools.ToColor(N["backovercolor"].Value, HCColors.White); }
			if (N["borderovercolor"] != null)
			{ MyBorderOverColor = Tools.ToColor(N["borderovercolor"].Value, HCColors.Black); }
			if (N["fontovercolor"] != null)
			{ MyFontOverColor = Tools.ToColor(N["fontovercolor"].Value, HCColors.Black); }
			if (N["backfocuscolor"] != null)
			{ MyBackFocusColor = Tools.ToColor(N["backfocuscolor"].Value, HCColors.White); }
			if (N["borderfocuscolor"] != null)
			{ MyBorderFocusColor = Tools.ToColor(N["borderfocuscolor"].Value, IconColors.Blue); }
			if (N["fontfocuscolor"] != null)
			{ MyFontFocusColor = Tools.ToColor(N["fontfocuscolor"].Value, HCColors.Black); }
			// Convert.ToBoolean accepts only "True" or "False" (any case, surrounding whitespace
			// allowed) and throws on anything else; ToXml writes booleans by string concatenation,
			// which yields exactly those words.
			if (N["scalefontsize"] != null)
			{ MyScaleFontSize = Convert.ToBoolean(N["scalefontsize"].Value); }
			if (N["readonly"] != null)
			{ MyReadOnly = Convert.ToBoolean(N["readonly"].Value); }
			if (N["usenativestyle"] != null)
			{ MyUseNativeStyle = Convert.ToBoolean(N["usenativestyle"].Value); }
			if (N["usemouseover"] != null)
			{ MyUseMouseOver = Convert.ToBoolean(N["usemouseover"].Value); }
			if (N["usefocus"] != null)
			{ MyUseFocus = Convert.ToBoolean(N["usefocus"].Value); }
			if (N["borderwidth"] != null)
			{ MyBorderWidth = Tools.ToInt(N["borderwidth"].Value); }
			if (N["bordertype"] != null)
			{
				// Enum.Parse is case-sensitive here; an unknown name is swallowed by the empty
				// catch and BorderType keeps its default.
				try { MyBorderType = (BorderTypes)(Enum.Parse(typeof(BorderTypes), N["bordertype"].Value)); }
				catch { }
			}

			// The font is always rebuilt from the same node, replacing the initializer value
			// whether or not any font attributes are present.
			MyFont = new WebFont(string.Empty, N, FontBase.Normal);
			if (N["onfocus"] != null)
			{ MyOnFocus = new Script(N["onfocus"].Value); }
			if (N["onblur"] != null)
			{ MyOnBlur = new Script(N["onblur"].Value); }
			if (N["onkeypress"] != null)
			{ MyOnKeyPress = new Script(N["onkeypress"].Value); }

			// Only a child named "OptionList" is read and other children are ignored; if several
			// are present, the last one wins.
			for (XmlNode Current = N.FirstChild; Current != null; Current = Current.NextSibling)
			{
				switch (Current.Name)
				{
					case "OptionList":
						MyOptionList = new OptionList(Current);
						break;
				}
			}
		}

		/// <summary>
		/// Copy constructor behind Duplicate; it copies through the public properties of the
		/// source.
		/// </summary>
		public InputSelect(InputSelect NewInputSelect)
		{
			MyOnFocus = NewInputSelect.OnFocus;
			MyOnBlur = NewInputSelect.OnBlur;
			MyOnKeyPress = NewInputSelect.OnKeyPress;
			MyFontColor = NewInputSelect.FontColor;
			MyBackColor = NewInputSelect.BackColor;
			MyBorderColor = NewInputSelect.BorderColor;
			MyFontOverColor = NewInputSelect.FontOverColor;
			MyBackOverColor = NewInputSelect.BackOverColor;
			MyBorderOverColor = NewInputSelect.BorderOverColor;
			MyFontFocusColor = NewInputSelect.FontFocusColor;
			MyBackFocusColor = NewInputSelect.BackFocusColor;
			MyBorderFocusColor = NewInputSelect.BorderFocusColor;
			// Font and OptionList are taken through their own Duplicate calls, while scripts and
			// colors are assigned directly.
			MyFont = NewInputSelect.Font.Duplicate();
			MyFolder = NewInputSelect.Folder;
			MyScaleFontSize = NewInputSelect.ScaleFontSize;
			MyReadOnly = NewInputSelect.ReadOnly;
			MyUseNativeStyle = NewInputSelect.UseNativeStyle;
			MyUseMouseOver = NewInputSelect.UseMouseOver;
			MyUseFocus = NewInputSelect.UseFocus;
			MyBorderColor = NewInputSelect.BorderColor;
			MyBorderType = NewInputSelect.BorderType;
			MyBorderWidth = NewInputSelect.BorderWidth;
			MyOptionList = NewInputSelect.OptionList.Duplicate();
		}

		#region ILibraryItem members
		/// <summary>
		/// Fixed capability flags for ILibraryItem: this item can be renamed and placed in a movie,
		/// but not edited, saved, reloaded, flipped, skewed, converted to an image or placed on a
		/// timeline.
		/// </summary>
		public bool HasScriptId { get { return true; } }
		public bool HasVerticalText { get { return true; } }
		public bool HasWebPage { get { return false; } }
		public bool HasOuterBorder { get { return true; } }
		public int RotateDivision { get { return 360; } }
		public bool AllowInTimeline { get { return false; } }
		public bool AllowReload { get { return false; } }
		public bool AllowRename { get { return true; } }
		public bool AllowSave { get { return false; } }
		public bool AllowInMovie { get { return true; } }
		public bool AllowConvertToImage { get { return false; } }
		public bool ContainsImages { get { return false; } }
		public bool ContainsImage(string Image) { return false; }
		public bool AllowFlip { get { return false; } }
		public bool AllowSkew { get { return false; } }
		public bool AllowEdit { get { return false; } }

		public string Folder
		{
			get { return MyFolder; }
			set { MyFolder = value; }
		}

		public HCSize DefaultSize
		{
			// A new HCSize of 200 by 50 is returned on every call.
			get { return new HCSize(200, 50); }
		}

		public LibraryItemTypes Type { get { return LibraryItemTypes.InputSelect; } }

		public ILibraryItem Duplicate()
		{
			return new InputSelect(this);
		}
		#endregion

		#region IEditableObject members
		/// <summary>
		/// The setter compares by reference, so assigning the same list object raises no change
		/// notification.
		/// </summary>
		[Editable(Custom = true, Icon = "OptionList", Help = "~OptionListHelp")]
		public OptionList OptionList
		{
			get { return MyOptionList; }
			set
			{
				if (MyOptionList != value)
				{
					MyOptionList = value;
					GlobalChange.ChangeValue(this, "OptionList");
				}
			}
		}

		/// <summary>
		/// Unlike most setters in this class, the three script setters notify GlobalChange even
		/// when the new value equals the old one.
		/// </summary>
		[Editable(Help = "~OnFocusHelp", Requires = new string[] { "UseFocus" })]
		public Script OnFocus
		{
			get { return MyOnFocus; }
			set
			{
				MyOnFocus = value;
				GlobalChange.ChangeValue(this, "OnFocus");
			}
		}

		[Editable(Help = "~OnBlurHelp", Requires = new string[] { "UseFocus" })]
		public Script OnBlur
		{
			get { return MyOnBlur; }
			set
			{
				MyOnBlur = value;
				GlobalChange.ChangeValue(this, "OnBlur");
			}
		}

		/// <summary>
		/// Declares a String variable named Key for the key-press script.
		/// </summary>
		[Editable(Help = "~OnKeyPressHelp", Variables = new string[] { "Key:String" })]
		public Script OnKeyPress
		{
			get { return MyOnKeyPress; }
			set
			{
				MyOnKeyPress = value;
				GlobalChange.ChangeValue(this, "OnKeyPress");
			}
		}

		[Editable(Help = "~UseNativeStyleHelp")]
		public bool UseNativeStyle
		{
			get { return MyUseNativeStyle; }
			set
			{
				if (MyUseNativeStyle != value)
				{
					MyUseNativeStyle = value;
					GlobalChange.ChangeValue(this, "UseNativeStyle");
				}
			}
		}

		/// <summary>
		/// Gated on !UseNativeStyle like the other styling properties; RenderPreview likewise uses
		/// the custom colors and border only when native style is off.
		/// </summary>
		[Editable(Help = "~UseMouseOverInputHelp", Requires = new string[] { "!UseNativeStyle" })]
		public bool UseMouseOver
		{
			get { return MyUseMouseOver; }
			set
			{
				if (MyUseMouseOver != value)
				{
					MyUseMouseOver = value;
					GlobalChange.ChangeValue(this, "UseMouseOver");
				}
			}
		}

		[Editable(Help = "~UseFocusHelp", Requires = new string[] { "!UseNativeStyle" })]
		public bool UseFocus
		{
			get { return MyUseFocus; }
			set
			{
				if (MyUseFocus != value)
				{
					MyUseFocus = value;
					GlobalChange.ChangeValue(this, "UseFocus");
				}
			}
		}

		[Editable(Help = "~BackColorHelp", Requires = new string[] { "!UseNativeStyle" })]
		public HCColor BackColor
		{
			get { return MyBackColor; }
			set
			{
				if (MyBackColor != value)
				{
					MyBackColor = value;
					GlobalChange.ChangeValue(this, "BackColor");
				}
			}
		}

		[Editable(Help = "~BackOverColorHelp", Requires = new string[] { "!UseNativeStyle", "UseMouseOver" })]
		public HCColor BackOverColor
		{
			get { return MyBackOverColor; }
			set
			{
				if (MyBackOverColor != value)
				{
					MyBackOverColor = value;
					GlobalChange.ChangeValue(this, "BackOverColor");
				}
			}
		}

		[Editable(Help = "~BackFocusColorHelp", Requires = new string[] { "!UseNativeStyle", "UseFocus" })]
		public HCColor BackFocusColor
		{
			get { return MyBackFocusColor; }
			set
			{
				if (MyBackFocusColor != value)
				{
					MyBackFocusColor = value;
					GlobalChange.ChangeValue(this, "BackFocusColor");
				}
			}
		}

		[Editable(Help = "~BorderTypeHelp", Requires = new string[] { "!UseNativeStyle" })]
		public BorderTypes BorderType
		{
			get { return MyBorderType; }
			set
			{
				if (MyBorderType != value)
				{
					MyBorderType = value;
					GlobalChange.ChangeValue(this, "BorderType");
				}
			}
		}

		/// <summary>
		/// Also gated on BorderType not being None, which matches RenderPreview skipping the border
		/// in that case.
		/// </summary>
		[Editable(Help = "~BorderColorHelp", Requires = new string[] { "!UseNativeStyle" }, RequiresValue = new string[] { "BorderType", "!None" })]
		public HCColor BorderColor
		{
			get { return MyBorderColor; }
			set
			{
				if (MyBorderColor != value)
				{
					MyBorderColor = value;
					GlobalChange.ChangeValue(this, "BorderColor");
				}
			}
		}

		[Editable(Help = "~BorderOverColorHelp", Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, RequiresValue = new string[] { "BorderType", "!None" })]
		public HCColor BorderOverColor
		{
			get { return MyBorderOverColor; }
			set
			{
				if (MyBorderOverColor != value)
				{
					MyBorderOverColor = value;
					GlobalChange.ChangeValue(this, "BorderOverColor");
				}
			}
		}

		[Editable(Help = "~BorderFocusColorHelp", Requires = new string[] { "!UseNativeStyle", "UseFocus" }, RequiresValue = new string[] { "BorderType", "!None" })]
		public HCColor BorderFocusColor
		{
			get { return MyBorderFocusColor; }
			set
			{
				if (MyBorderFocusColor != value)
				{
					MyBorderFocusColor = value;
					GlobalChange.ChangeValue(this, "BorderFocusColor");
				}
			}
		}

		/// <summary>
		/// The 0–100 range is declared only on the attribute; neither this setter nor the XML
		/// constructor checks it.
		/// </summary>
		[Editable(Min = 0, Max = 100, Help = "~BorderWidthHelp", Requires = new string[] { "!UseNativeStyle" }, RequiresValue = new string[] { "BorderType", "!None" })]
		public int BorderWidth
		{
			get { return MyBorderWidth; }
			set
			{
				if (MyBorderWidth != value)
				{
					MyBorderWidth = value;
					GlobalChange.ChangeValue(this, "BorderWidth");
				}
			}
		}

		[Editable(Help = "~WebFontHelp")]
		public WebFont Font
		{
			get { return MyFont; }
			set
			{
				// Uses WebFont.Matches instead of reference comparison, so a different font object
				// with matching settings is not stored and raises no notification.
				if (!MyFont.Matches(value))
				{
					MyFont = value;
					GlobalChange.ChangeValue(this, "Font");
				}
			}
		}

		[Editable(Help = "~FontColorHelp", Requires = new string[] { "!UseNativeStyle" })]
		public HCColor FontColor
		{
			get { return MyFontColor; }
			set
			{
				if (MyFontColor != value)
				{
					MyFontColor = value;
					GlobalChange.ChangeValue(this, "FontColor");
				}
			}
		}

		[Editable(Help = "~FontOverColorHelp", Requires = new string[] { "!UseNativeStyle", "UseMouseOver" })]
		public HCColor FontOverColor
		{
			get { return MyFontOverColor; }
			set
			{
				if (MyFontOverColor != value)
				{
					MyFontOverColor = value;
					GlobalChange.ChangeValue(this, "FontOverColor");
				}
			}
		}

		[Editable(Help = "~FontFocusColorHelp", Requires = new string[] { "!UseNativeStyle", "UseFocus" })]
		public HCColor FontFocusColor
		{
			get { return MyFontFocusColor; }
			set
			{
				if (MyFontFocusColor != value)
				{
					MyFontFocusColor = value;
					GlobalChange.ChangeValue(this, "FontFocusColor");
				}
			}
		}

		[Editable(Help = "~ReadOnlyHelp")]
		public bool ReadOnly
		{
			get { return MyReadOnly; }
			set
			{
				if (MyReadOnly != value)
				{
					MyReadOnly = value;
					GlobalChange.ChangeValue(this, "ReadOnly");
				}
			}
		}

		[Editable(Help = "~ScaleFontSizeHelp")]
		public bool ScaleFontSize
		{
			get { return MyScaleFontSize; }
			set
			{
				if (MyScaleFontSize != value)
				{
					MyScaleFontSize = value;
					GlobalChange.ChangeValue(this, "ScaleFontSize");
				}
			}
		}

		/// <summary>
		/// Returns the OptionText of the first option flagged OptionSelected, scanning in list
		/// order; returns null for an empty list or when nothing is selected. Assignments are
		/// ignored.
		/// </summary>
		public object Value
		{
			get
			{
				for (int ix = 0; ix < MyOptionList.Count; ix++)
				{
					if (MyOptionList[ix].OptionSelected)
					{ return MyOptionList[ix].OptionText; }
				}
				return null;

			}
			set { ; }
		}

		public void Dispose() { }
		#endregion

		/// <summary>
		/// Returns false at once if UseNativeStyle differs. Otherwise it compares font,
		/// normal-state colors, ScaleFontSize and border type and width. Folder, ReadOnly, scripts
		/// and options play no part.
		/// </summary>
		public bool MatchesStyle(InputSelect NewInputSelect)
		{
			if (NewInputSelect.UseNativeStyle != UseNativeStyle)
			{ return false; }

			return
				NewInputSelect.Font.Matches(Font) &&
				(NewInputSelect.FontColor == FontColor) &&
				(NewInputSelect.BorderColor == BorderColor) &&
				(NewInputSelect.BackColor == BackColor) &&
				(NewInputSelect.ScaleFontSize == ScaleFontSize) &&
				(NewInputSelect.BorderType == BorderType) &&
				(NewInputSelect.BorderWidth == BorderWidth);
		}

		/// <summary>
		/// Same check as MatchesStyle, except that the mouse-over colors take the place of the
		/// normal ones.
		/// </summary>
		public bool MatchesOverStyle(InputSelect NewInputSelect)
		{
			if (NewInputSelect.UseNativeStyle != UseNativeStyle)
			{ return false; }

			return
				NewInputSelect.Font.Matches(Font) &&
				(NewInputSelect.FontOverColor == FontOverColor) &&
				(NewInputSelect.BorderOverColor == BorderOverColor) &&
				(NewInputSelect.BackOverColor == BackOverColor) &&
				(NewInputSelect.ScaleFontSize == ScaleFontSize) &&
				(NewInputSelect.BorderType == BorderType) &&
				(NewInputSelect.BorderWidth == BorderWidth);
		}

		/// <summary>
		/// Same check as MatchesStyle, except that the focus colors take the place of the normal
		/// ones.
		/// </summary>
		public bool MatchesFocusStyle(InputSelect NewInputSelect)
		{
			if (NewInputSelect.UseNativeStyle != UseNativeStyle)
			{ return false; }

			return
				NewInputSelect.Font.Matches(Font) &&
				(NewInputSelect.FontFocusColor == FontFocusColor) &&
				(NewInputSelect.BorderFocusColor == BorderFocusColor) &&
				(NewInputSelect.BackFocusColor == BackFocusColor) &&
				(NewInputSelect.ScaleFontSize == ScaleFontSize) &&
				(NewInputSelect.BorderType == BorderType) &&
				(NewInputSelect.BorderWidth == BorderWidth);
		}

		public HCImage GetEditorImage()
		{
			return ImageManager.Get("InputSelect");
		}

		public LangText GetEditorName()
		{
			return new LangText("~InputSelect");
		}

		/// <summary>
		/// Builds one InputSelect element: the name is always written, every other attribute only
		/// when it differs from its default, then the font's own attributes, then the option list
		/// as child content.
		/// </summary>
		public string ToXml(string Name)
		{
			HCStringBuilder Sb = new HCStringBuilder();
			Sb.Append("\t\t<InputSelect name=\"" + Tools.AttEncode(Name) + "\"");
			if (!string.IsNullOrEmpty(MyFolder))
			{ Sb.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\""); }
			// The script is cast to string both for the emptiness test and for the attribute
			// value; name, folder and scripts go through Tools.AttEncode, while colors and numbers
			// are written as they are produced.
			if (!string.IsNullOrEmpty((string)MyOnFocus))
			{ Sb.Append(" onfocus=\"" + Tools.AttEncode((string)MyOnFocus) + "\""); }
			if (!string.IsNullOrEmpty((string)MyOnBlur))
			{ Sb.Append(" onblur=\"" + Tools.AttEncode((string)MyOnBlur) + "\""); }
			if (!string.IsNullOrEmpty((string)MyOnKeyPress))
			{ Sb.Append(" onkeypress=\"" + Tools.AttEncode((string)MyOnKeyPress) + "\""); }
			if (MyFontColor != HCColors.Black)
			{ Sb.Append(" fontcolor=\"" + Tools.FromColor(MyFontColor) + "\""); }
			if (MyBackColor != HCColors.White)
			{ Sb.Append(" backcolor=\"" + Tools.FromColor(MyBackColor) + "\""); }
			if (MyBorderColor != HCColors.DarkGray)
			{ Sb.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\""); }
			if (MyFontOverColor != HCColors.Black)
			{ Sb.Append(" fontovercolor=\"" + Tools.FromColor(MyFontOverColor) + "\""); }
			if (MyBackOverColor != HCColors.White)
			{ Sb.Append(" backovercolor=\"" + Tools.FromColor(MyBackOverColor) + "\""); }
			if (MyBorderOverColor != HCColors.Black)
			{ Sb.Append(" borderovercolor=\"" + Tools.FromColor(MyBorderOverColor) + "\""); }
			if (MyFontFocusColor != HCColors.Black)
			{ Sb.Append(" fontfocuscolor=\"" + Tools.FromColor(MyFontFocusColor) + "\""); }
			if (MyBackFocusColor != HCColors.White)
			{ Sb.Append(" backfocuscolor=\"" + Tools.FromColor(MyBackFocusColor) + "\""); }
			if (MyBorderFocusColor != IconColors.Blue)
			{ Sb.Append(" borderfocuscolor=\"" + Tools.FromColor(MyBorderFocusColor) + "\""); }
			if (MyBorderType != BorderTypes.Solid)
			{ Sb.Append(" bordertype=\"" + MyBorderType.ToString() + "\""); }
			if (MyBorderWidth != 1)
			{ Sb.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\""); }
			// Booleans are written only when they differ from their defaults (ScaleFontSize and
			// UseNativeStyle default to true, the others to false), and concatenation produces
			// "True" or "False".
			if (!ScaleFontSize)
			{ Sb.Append(" scalefontsize=\"" + MyScaleFontSize + "\""); }
			if (ReadOnly)
			{ Sb.Append(" readonly=\"" + MyReadOnly + "\""); }
			if (!UseNativeStyle)
			{ Sb.Append(" usenativestyle=\"" + UseNativeStyle + "\""); }
			if (UseMouseOver)
			{ Sb.Append(" usemouseover=\"" + UseMouseOver + "\""); }
			if (UseFocus)
			{ Sb.Append(" usefocus=\"" + UseFocus + "\""); }

			// The font's XML is appended before the start tag is closed, so it has to produce
			// attribute text for this element.
			Sb.Append(MyFont.ToXml());
			Sb.Append(" >\r\n");

			// An empty option list writes no child, and reading the XML back then keeps the empty
			// list from the initializer.
			if (MyOptionList.Count > 0)
			{ Sb.Append(MyOptionList.ToXml()); }

			Sb.Append("</InputSelect>\r\n");
			return Sb.ToString();
		}

		public string SortName
		{
			get { return null; }
		}

		public double GetEditorImageRatio()
		{
			return 1;
		}

		/// <summary>
		/// Draws a square icon whose side is Box.Height - 2, with a shadow offset by 2 pixels, then
		/// the name and script id to its right. With Box at (10,20) size 300×40, the shadow fills
		/// (13,23,38,38), the icon R is (11,21,38,38) and the label area is (54,20,256,40).
		/// </summary>
		public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
		{
			Canvas.FillRectangle(ArtColors.ShadowBrush,
				new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));

			HCRectangle R = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			string str = "S";

			// In native style the shared ArtColors input brush and pen are used and the item's own
			// colors and border are ignored.
			if (UseNativeStyle)
			{
				Canvas.FillRectangle(ArtColors.InputBrush, R);
				Canvas.DrawRectangle(ArtColors.InputEdgePen, R);
				Canvas.SaveState();
				// Clipping is saved and restored around the text and arrow, so any drawing that
				// runs past Box is cut off there and later drawing is not clipped.
				Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
				// VerticalAlign is saved before Render and written back afterwards, so the font's
				// vertical alignment is the same after the preview as before it.
				VAligns v = MyFont.VerticalAlign;
				MyFont.Render(Canvas, str, ArtColors.InputTextBrush, R, 1, true, false, true,
					ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
				MyFont.VerticalAlign = v;
				// The down arrow fills the right half of R, drawn with the same brush as the
				// sample text.
				Canvas.FillPath(ArtColors.InputTextBrush, ArtSymbols.Get(Symbols.Down,
					new HCRectangleD(R.Left + R.Width / 2, R.Top, R.Width / 2, R.Height)));
				Canvas.RestoreState();
			}
			else
			{
				// These brushes are created for this call and disposed below, unlike the shared
				// ArtColors brushes in the native branch.
				HCBrush BgBrush = new HCBrush(BackColor);
				Canvas.FillRectangle(BgBrush, R);
				HCBrush Tb = new HCBrush(FontColor);
				Canvas.SaveState();
				Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
				VAligns v = MyFont.VerticalAlign;
				MyFont.Render(Canvas, str, Tb, R, 1, true, false, true,
					ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
				MyFont.VerticalAlign = v;
				Canvas.FillPath(Tb, ArtSymbols.Get(Symbols.Down,
					new HCRectangleD(R.Left + R.Width / 2, R.Top, R.Width / 2, R.Height)));
				Canvas.RestoreState();
				Tb.Dispose();
				BgBrush.Dispose();
				// No border is drawn for BorderType None or a zero or negative width.
				if ((BorderType != BorderTypes.None) && (BorderWidth > 0))
				{
					// Border width is mapped onto a thin preview pen: 1–3 gives 1, 4–7 gives 2, 8
					// and above gives 3; BorderWidth 5, for example, draws with a 2-pixel pen.
					int i = 0;
					if ((BorderWidth > 0) && (BorderWidth < 4))
					{ i = 1; }
					else if ((BorderWidth >= 4) && (BorderWidth < 8))
					{ i = 2; }
					else
					{ i = 3; }

					HCPen BorderPen = new HCPen(BorderColor, i);
					// BorderType is assigned as the pen's dash style, so the preview outline
					// follows the chosen border style.
					BorderPen.DashStyle = BorderType;
					Canvas.DrawRectangle(BorderPen, R);
					BorderPen.Dispose();
				}
			}
			// The label is drawn in both styles, in the area to the right of the icon that starts
			// Box.Height + 4 pixels from the left edge.
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush,
				new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}
	}
}
