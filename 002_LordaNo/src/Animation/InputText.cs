/*
 * Models a text input element (plain, password or multi-line) whose kind comes from two flags.
 * Password takes precedence over multi-line everywhere the kind is chosen: Type, the editor image
 * and name, and the XML tag. One constructor loads the state from an XML element and ToXml writes
 * it back, leaving out every attribute still at its field default, so the field initializers, the
 * fallbacks passed to ToColor and the comparisons in ToXml must stay in step. Most setters report
 * edits through GlobalChange.ChangeValue, many of them only when the value actually changes.
 * RenderPreview draws a small square icon with a label, and Render draws the field itself using
 * either fixed native colors or the stored custom colors, border and font.
 */
using System;
using System.Linq;

using PeldeLia;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
	[ Editable( ReadOnly = true ) ]
	public class InputText : ILibraryItem, IEditableObject, IPropertyPreview
	{
		/// <summary>
		/// Password and multi-line are independent flags; when both are set the element acts as a
		/// password input, as Type shows.
		/// </summary>
		private bool MyPassword;
		private bool MyMultiline;
		private string MyFolder;
		/// <summary>
		/// Single backing text shared by Content, MultilineContent, Value and GetContent, whatever
		/// the kind.
		/// </summary>
		private string MyText;
		private Script MyOnFocus;
		private Script MyOnBlur;
		private Script MyOnKeyPress;

		private string MyPlaceHolder;

		private bool MyReadOnly;
		/// <summary>
		/// These initial style values are the defaults that ToXml leaves out and that the XML
		/// constructor falls back to, so changing one here means changing the matching comparison
		/// and ToColor fallback too.
		/// </summary>
		private HCColor MyFontColor = HCColors.Black;
		/// <summary>
		/// The XML constructor replaces this font with one built from the element using
		/// FontBase.Normal, so only instances made by the first constructor keep this
		/// FontBase.Input font.
		/// </summary>
		private WebFont MyFont = new WebFont( String.Empty, FontBase.Input );
		private bool MyScaleFontSize = true;
		private bool MyUseNativeStyle = true;
		private HCColor MyBackColor = HCColors.White;
		private BorderTypes MyBorderType = BorderTypes.Solid;
		private HCColor MyBorderColor = HCColors.DarkGray;
		private int MyBorderWidth = 1;
		private bool MyUseMouseOver;
		private HCColor MyFontOverColor = HCColors.Black;
		private HCColor MyBackOverColor = HCColors.White;
		private HCColor MyBorderOverColor = HCColors.Black;
		private bool MyUseFocus;
		private HCColor MyFontFocusColor = HCColors.Black;
		private HCColor MyBackFocusColor = HCColors.White;
		private HCColor MyBorderFocusColor = IconColors.Blue;

		/// <summary>
		/// -1 means no limit is stored, and ToXml writes maxlength only when the value is above -1.
		/// </summary>
		private int MyMaxLength = -1;


		/// <summary>
		/// Builds an input from explicit text and kind flags; every style field keeps its
		/// initializer value and the folder, placeholder and scripts stay null.
		/// </summary>
		public InputText( String NewText, bool NewPassword, bool NewMultiline )
		{
			MyPassword = NewPassword;
			MyMultiline = NewMultiline;

			MyText = NewText;
		}

		/// <summary>
		/// Reads an element in the shape ToXml writes. The element name, compared in lower case,
		/// picks the kind: inputpassword sets the password flag, inputmultilinetext sets the
		/// multi-line flag, and any other name leaves both false.
		/// </summary>
		public InputText( XmlNode N )
		{
			if( N.Name.ToLower() == "inputpassword" )
			{
				MyPassword = true;
			}
			else if( N.Name.ToLower() == "inputmultilinetext" )
			{
				MyMultiline = true;
			}

			MyText = N.InnerText;

			// Every attribute is optional; when one is absent its field keeps its initializer
			// value.
			if( N["folder"] != null )
			{
				MyFolder = N["folder"].Value;
			}

			if( N["placeholder"] != null )
			{
				MyPlaceHolder = N["placeholder"].Value;
			}

			if( N["backcolor"] != null )
			{
				// The fallback given to ToColor is the same as the field's initializer, which is
				// also the default ToXml compares against before writing the attribute.
				MyBackColor = N["backcolor"].Value.ToColor( HCColors.White );
			}
			if( N["bordercolor"] != null )
			{
				MyBorderColor = N["bordercolor"].Value.ToColor( HCColors.DarkGray );
			}
			if( N["fontcolor"] != null )
			{
				MyFontColor = N["fontcolor"].Value.ToColor( HCColors.Black );
			}

			if( N["backovercolor"] != null )
			{
				MyBackOverColor = N["backovercolor"].Value.ToColor( HCColors.White );
			}
			if( N["borderovercolor"] != null )
			{
				MyBorderOverColor = N["borderovercolor"].Value.ToColor( HCColors.Black );
			}
			if( N["fontovercolor"] != null )
			{
				MyFontOverColor = N["fontovercolor"].Value.ToColor( HCColors.Black );
			}

			if( N["backfocuscolor"] != null )
			{
				MyBackFocusColor = N["backfocuscolor"].Value.ToColor( HCColors.White );
			}
			if( N["borderfocuscolor"] != null )
			{
				MyBorderFocusColor = N["borderfocuscolor"].Value.ToColor( IconColors.Blue );
			}
			if( N["fontfocuscolor"] != null )
			{
				MyFontFocusColor = N["fontfocuscolor"].Value.ToColor( HCColors.Black );
			}


			if( N["scalefontsize"] != null )
			{
				// Convert.ToBoolean accepts True or False in any letter case, which matches what
				// ToXml writes through bool.ToString; any other text throws a FormatException out
				// of this constructor.
				MyScaleFontSize = Convert.ToBoolean( N["scalefontsize"].Value );
			}
			if( N["readonly"] != null )
			{
				MyReadOnly = Convert.ToBoolean( N["readonly"].Value );
			}
			if( N["usenativestyle"] != null )
			{
				MyUseNativeStyle = Convert.ToBoolean( N["usenativestyle"].Value );
			}
			if( N["usemouseover"] != null )
			{
				MyUseMouseOver = Convert.ToBoolean( N["usemouseover"].Value );
			}
			if( N["usefocus"] != null )
			{
				MyUseFocus = Convert.ToBoolean( N["usefocus"].Value );
			}

			if( N["borderwidth"] != null )
			{
				MyBorderWidth = N["borderwidth"].Value.ToInt();
			}

			if( N["maxlength"] != null )
			{
				MyMaxLength = N["maxlength"].Value.ToInt();
			}

			if( N["bordertype"] != null )
			{
				// Enum.Parse is case-sensitive and throws on a name it does not know; the empty
				// catch swallows that and leaves the border type at Solid. ToXml writes the enum's
				// own name, so the values it writes parse back.
				try
				{
					MyBorderType = (BorderTypes) Enum.Parse( typeof( BorderTypes ), N["bordertype"].Value );
				}
				catch
				{

				}
			}

			// The font is always rebuilt from the element, whether or not the element carries font
			// attributes, and this replaces the initializer's font.
			MyFont = new WebFont( String.Empty, N, FontBase.Normal );

			// A script is created only for an attribute that exists, so an absent handler stays
			// null.
			if( N["onfocus"] != null )
			{
				MyOnFocus = new Script( N["onfocus"].Value );
			}
			if( N["onblur"] != null )
			{
				MyOnBlur = new Script( N["onblur"].Value );
			}
			if( N["onkeypress"] != null )
			{
				MyOnKeyPress = new Script( N["onkeypress"].Value );
			}
		}

		/// <summary>
		/// Copy constructor used by Duplicate. It reads the source through its public properties
		/// and takes the font through WebFont.Duplicate instead of assigning the same font object.
		/// </summary>
		public InputText( InputText NewInputText )
		{
			MyPlaceHolder = NewInputText.PlaceHolder;

			MyOnFocus = NewInputText.OnFocus;
			MyOnBlur = NewInputText.OnBlur;
			MyOnKeyPress = NewInputText.OnKeyPress;

			MyFontColor = NewInputText.FontColor;
			MyBackColor = NewInputText.BackColor;
			MyBorderColor = NewInputText.BorderColor;

			MyFontOverColor = NewInputText.FontOverColor;
			MyBackOverColor = NewInputText.BackOverColor;
			MyBorderOverColor = NewInputText.BorderOverColor;

			MyFontFocusColor = NewInputText.FontFocusColor;
			MyBackFocusColor = NewInputText.BackFocusColor;
			MyBorderFocusColor = NewInputText.BorderFocusColor;

			MyFont = NewInputText.Font.Duplicate();
			MyFolder = NewInputText.Folder;

			MyScaleFontSize = NewInputText.ScaleFontSize;
			MyReadOnly = NewInputText.ReadOnly;
			MyUseNativeStyle = NewInputText.UseNativeStyle;
			MyUseMouseOver = NewInputText.UseMouseOver;
			MyUseFocus = NewInputText.UseFocus;

			MyBorderColor = NewInputText.BorderColor;
			MyBorderType = NewInputText.BorderType;
			MyBorderWidth = NewInputText.BorderWidth;

			MyMaxLength = NewInputText.MaxLength;

			MyPassword = NewInputText.Password;
			MyMultiline = NewInputText.Multiline;
			// Both branches read the same MyText, because Content and MultilineContent share it,
			// so the copy gets the source's text either way.
			if( MyMultiline )
			{
				MyText = NewInputText.MultilineContent;
			}
			else
			{
				MyText = NewInputText.Content;
			}
		}



		/// <summary>
		/// The capability members that follow return fixed values: a script id, vertical text, an
		/// outer border, renaming and use in a movie are reported, while web page, timeline,
		/// reload, save, image conversion, images, flip, skew and edit are not.
		/// </summary>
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



		public bool HasOuterBorder
		{
			get
			{
				return true;
			}
		}



		public int RotateDivision
		{
			get
			{
				return 360;
			}
		}



		public bool AllowInTimeline
		{
			get
			{
				return false;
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



		public bool ContainsImages
		{
			get
			{
				return false;
			}
		}



		public bool ContainsImage( string Image )
		{
			return false;
		}



		public bool AllowFlip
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



		public bool AllowEdit
		{
			get
			{
				return false;
			}
		}


		public bool Password
		{
			get
			{
				return MyPassword; 
			}
			set
			{
				MyPassword = value; 
			}
		}
		public bool Multiline
		{
			get
			{
				return MyMultiline; 
			}
			set
			{
				MyMultiline = value; 
			}
		}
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
		/// Sized from Type, so only a non-password multi-line input gets the 150-high default; a
		/// password input that also has the multi-line flag gets 200 by 50.
		/// </summary>
		public HCSize DefaultSize
		{
			get
			{
				if( Type == LibraryItemTypes.InputMultilineText )
				{
					return new HCSize( 200, 150 );
				}
				else
				{
					return new HCSize( 200, 50 );
				}
			}
		}

		/// <summary>
		/// Password is tested first, so with both flags set this returns InputPassword.
		/// </summary>
		public LibraryItemTypes Type
		{
			get
			{
				if( MyPassword )
				{
					return LibraryItemTypes.InputPassword;
				}
				else if( MyMultiline )
				{
					return LibraryItemTypes.InputMultilineText;
				}
				else
				{
					return LibraryItemTypes.InputText;
				}
			}
		}
		
		
		/// <summary>
		/// Returns a new InputText made by the copy constructor and leaves this one unchanged.
		/// </summary>
		public ILibraryItem Duplicate()
		{
			return new InputText( this );
		}


		/// <summary>
		/// Content and MultilineContent read and write the same text, and their Editable Requires
		/// lists name Multiline and its negation. This setter notifies on every assignment, even
		/// when the text is unchanged.
		/// </summary>
		[ Editable( Requires = new string[] { "!Multiline" } ) ]
		public string Content
		{
			get
			{
				return MyText;
			}
			set
			{
				MyText = value;
				GlobalChange.ChangeValue( this, "Content" );
			}
		}


		[ Editable( Requires = new string[] { "Multiline" },
			MultiLine = true ) ]
		public string MultilineContent
		{
			get
			{
				return MyText;
			}
			set
			{
				MyText = value;
				// This change is reported under the name Value, the same name the Value setter
				// uses, not MultilineContent.
				GlobalChange.ChangeValue( this, "Value" );
			}
		}

		/// <summary>
		/// The script setters, like Content and PlaceHolder, notify on every assignment without
		/// comparing against the old value.
		/// </summary>
		[ Editable( Requires = new string[] { "UseFocus" }, Help = "~OnFocusHelp" ) ]
		public Script OnFocus
		{
			get
			{
				return MyOnFocus;
			}
			set
			{
				MyOnFocus = value;
				GlobalChange.ChangeValue( this, "OnFocus" );
			}
		}

		[ Editable( Requires = new string[] { "UseFocus" }, Help = "~OnBlurHelp" ) ]
		public Script OnBlur
		{
			get
			{
				return MyOnBlur;
			}
			set
			{
				MyOnBlur = value;
				GlobalChange.ChangeValue( this, "OnBlur" );
			}
		}

		[ Editable( Help = "~OnKeyPressHelp",
			Variables = new string[] { "Key:String" } ) ]
		public Script OnKeyPress
		{
			get
			{
				return MyOnKeyPress;
			}
			set
			{
				MyOnKeyPress = value;
				GlobalChange.ChangeValue( this, "OnKeyPress" );
			}
		}
		
		
		/// <summary>
		/// Returns the raw text for every kind, so a password input gives its real characters, not
		/// bullets.
		/// </summary>
		public string GetContent()
		{
			return MyText;
		}


		[ Editable( Help = "~MaxLengthHelp" ) ]
		public int MaxLength
		{
			get
			{
				return MyMaxLength;
			}
			set
			{
				// This setter and the style setters below notify only when the new value differs
				// from the current one, so assigning the same value again raises no change.
				if( MyMaxLength != value )
				{
					MyMaxLength = value;
					GlobalChange.ChangeValue( this, "MaxLength" );
				}
			}
		}

		[ Editable( Help = "~PlaceHolderHelp", Requires = new string[] { "!Multiline" } ) ]
		public string PlaceHolder
		{
			get
			{
				return MyPlaceHolder;
			}
			set
			{
				MyPlaceHolder = value;
				GlobalChange.ChangeValue( this, "PlaceHolder" );
			}
		}

		[ Editable( Help = "~UseNativeStyleHelp" ) ]
		public bool UseNativeStyle
		{
			get
			{
				return MyUseNativeStyle;
			}
			set
			{
				if( MyUseNativeStyle != value )
				{
					MyUseNativeStyle = value;
					GlobalChange.ChangeValue( this, "UseNativeStyle" );
				}
			}
		}


		[ Editable( Requires = new string[] { "!UseNativeStyle" }, Help = "~UseMouseOverInputHelp" ) ]
		public bool UseMouseOver
		{
			get
			{
				return MyUseMouseOver;
			}
			set
			{
				if( MyUseMouseOver != value )
				{
					MyUseMouseOver = value;
					GlobalChange.ChangeValue( this, "UseMouseOver" );
				}
			}
		}

		[ Editable( Requires = new string[] { "!UseNativeStyle" }, Help = "~UseFocusHelp" ) ]
		public bool UseFocus
		{
			get
			{
				return MyUseFocus;
			}
			set
			{
				if( MyUseFocus != value )
				{
					MyUseFocus = value;
					GlobalChange.ChangeValue( this, "UseFocus" );
				}
			}
		}



		[ Editable( Requires = new string[] { "!UseNativeStyle" }, Help = "~BackColorHelp" ) ]
		public HCColor BackColor
		{
			get
			{
				return MyBackColor;
			}
			set
			{
				if( MyBackColor != value )
				{
					MyBackColor = value;
					GlobalChange.ChangeValue( this, "BackColor" );
				}
			}
		}

		[ Editable( Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, Help = "~BackOverColorHelp" ) ]
		public HCColor BackOverColor
		{
			get
			{
				return MyBackOverColor;
			}
			set
			{
				if( MyBackOverColor != value )
				{
					MyBackOverColor = value;
					GlobalChange.ChangeValue( this, "BackOverColor" );
				}
			}
		}

		[ Editable( Requires = new string[] { "!UseNativeStyle", "UseFocus" }, Help = "~BackFocusColorHelp" ) ]
		public HCColor BackFocusColor
		{
			get
			{
				return MyBackFocusColor;
			}
			set
			{
				if( MyBackFocusColor != value )
				{
					MyBackFocusColor = value;
					GlobalChange.ChangeValue( this, "BackFocusColor" );
				}
			}
		}

		[ Editable( Requires = new string[] { "!UseNativeStyle" }, Help = "~BorderTypeHelp" ) ]
		public BorderTypes BorderType
		{
			get
			{
				return MyBorderType;
			}
			set
			{
				if( MyBorderType != value )
				{
					MyBorderType = value;
					GlobalChange.ChangeValue( this, "BorderType" );
				}
			}
		}

		[ Editable( Requires = new string[] { "!UseNativeStyle" }, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderColorHelp" ) ]
		public HCColor BorderColor
		{
			get
			{
				return MyBorderColor;
			}
			set
			{
				if( MyBorderColor != value )
				{
					MyBorderColor = value;
					GlobalChange.ChangeValue( this, "BorderColor" );
				}
			}
		}

		[ Editable( Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderOverColorHelp" ) ]
		public HCColor BorderOverColor
		{
			get
			{
				return MyBorderOverColor;
			}
			set
			{
				if( MyBorderOverColor != value )
				{
					MyBorderOverColor = value;
					GlobalChange.ChangeValue( this, "BorderOverColor" );
				}
			}
		}

		[ Editable( Requires = new string[] { "!UseNativeStyle", "UseFocus" }, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderFocusColorHelp" ) ]
		public HCColor BorderFocusColor
		{
			get
			{
				return MyBorderFocusColor;
			}
			set
			{
				if( MyBorderFocusColor != value )
				{
					MyBorderFocusColor = value;
					GlobalChange.ChangeValue( this, "BorderFocusColor" );
				}
			}
		}


		[ Editable( Requires = new string[] { "!UseNativeStyle" }, Min = 0, Max = 100,
			RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp" ) ]
		public int BorderWidth
		{
			get
			{
				return MyBorderWidth;
			}
			set
			{
				if( MyBorderWidth != value )
				{
					MyBorderWidth = value;
					GlobalChange.ChangeValue( this, "BorderWidth" );
				}
			}
		}


		[ Editable( Help = "~WebFontHelp" ) ]
		public WebFont Font
		{
			get
			{
				return MyFont;
			}
			set
			{
				// Change is detected with WebFont.Matches rather than reference equality, so
				// assigning a different but matching font keeps the existing object and raises
				// nothing.
				if( MyFont.Matches( value ) == false )
				{
					MyFont = value;
					GlobalChange.ChangeValue( this, "Font" );
				}
			}
		}


		[ Editable( Requires = new string[] { "!UseNativeStyle" }, Help = "~FontColorHelp" ) ]
		public HCColor FontColor
		{
			get
			{
				return MyFontColor;
			}
			set
			{
				if( MyFontColor != value )
				{
					MyFontColor = value;
					GlobalChange.ChangeValue( this, "FontColor" );
				}
			}
		}

		[ Editable( Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, Help = "~FontOverColorHelp" ) ]
		public HCColor FontOverColor
		{
			get
			{
				return MyFontOverColor;
			}
			set
			{
				if( MyFontOverColor != value )
				{
					MyFontOverColor = value;
					GlobalChange.ChangeValue( this, "FontOverColor" );
				}
			}
		}

		[ Editable( Requires = new string[] { "!UseNativeStyle", "UseFocus" }, Help = "~FontFocusColorHelp" ) ]
		public HCColor FontFocusColor
		{
			get
			{
				return MyFontFocusColor;
			}
			set
			{
				if( MyFontFocusColor != value )
				{
					MyFontFocusColor = value;
					GlobalChange.ChangeValue( this, "FontFocusColor" );
				}
			}
		}



		[ Editable( Help = "~ReadOnlyHelp" ) ]
		public bool ReadOnly
		{
			get
			{
				return MyReadOnly;
			}
			set
			{
				if( MyReadOnly != value )
				{
					MyReadOnly = value;
					GlobalChange.ChangeValue( this, "ReadOnly" );
				}
			}
		}

		[ Editable( Help = "~ScaleFontSizeHelp" ) ]
		public bool ScaleFontSize
		{
			get
			{
				return MyScaleFontSize;
			}
			set
			{
				if( MyScaleFontSize != value )
				{
					MyScaleFontSize = value;
					GlobalChange.ChangeValue( this, "ScaleFontSize" );
				}
			}
		}




		/// <summary>
		/// Untyped access to the shared text. The setter casts to string, so a non-string value
		/// throws an InvalidCastException, while null is stored as is.
		/// </summary>
		public object Value
		{
			get
			{
				return MyText; 
			}
			set
			{
				MyText = (string) value;
				GlobalChange.ChangeValue( this, "Value" );
			}
		}




		public void Dispose()
		{
		}


		/// <summary>
		/// True when the other input draws its normal state the same way. Both must agree on
		/// UseNativeStyle, and when both use the native style nothing else is compared. Otherwise
		/// the font, the normal font, border and back colors, font scaling, border type and border
		/// width must all match.
		/// </summary>
		public bool MatchesStyle( InputText NewInputText )
		{
			return
				NewInputText.UseNativeStyle == UseNativeStyle &&
				( UseNativeStyle || ( NewInputText.Font.Matches( Font ) &&
				NewInputText.FontColor == FontColor &&
				NewInputText.BorderColor == BorderColor &&
				NewInputText.BackColor == BackColor &&
				NewInputText.ScaleFontSize == ScaleFontSize &&
				NewInputText.BorderType == BorderType &&
				NewInputText.BorderWidth == BorderWidth ) );
		}

		/// <summary>
		/// Same rule as MatchesStyle with the mouse-over colors in place of the normal ones;
		/// UseMouseOver itself is not compared.
		/// </summary>
		public bool MatchesOverStyle( InputText NewInputText )
		{
			return
				NewInputText.UseNativeStyle == UseNativeStyle &&
				( UseNativeStyle || ( NewInputText.Font.Matches( Font ) &&
				NewInputText.FontOverColor == FontOverColor &&
				NewInputText.BorderOverColor == BorderOverColor &&
				NewInputText.BackOverColor == BackOverColor &&
				NewInputText.ScaleFontSize == ScaleFontSize &&
				NewInputText.BorderType == BorderType &&
				NewInputText.BorderWidth == BorderWidth ) );
		}

		/// <summary>
		/// Same rule with the focus colors; UseFocus itself is not compared.
		/// </summary>
		public bool MatchesFocusStyle( InputText NewInputText )
		{
			return
				NewInputText.UseNativeStyle == UseNativeStyle &&
				( UseNativeStyle || ( NewInputText.Font.Matches( Font ) &&
				NewInputText.FontFocusColor == FontFocusColor &&
				NewInputText.BorderFocusColor == BorderFocusColor &&
				NewInputText.BackFocusColor == BackFocusColor &&
				NewInputText.ScaleFontSize == ScaleFontSize &&
				NewInputText.BorderType == BorderType &&
				NewInputText.BorderWidth == BorderWidth ) );
		}

		/// <summary>
		/// The kind is chosen with the same precedence as Type: password first, then multi-line.
		/// </summary>
		public HCImage GetEditorImage()
		{
			if( MyPassword )
			{
				return PeldeLia.Utilities.ImageManager.Get( "InputPassword" );
			}
			else if( MyMultiline )
			{
				return PeldeLia.Utilities.ImageManager.Get( "InputMultilineText" );
			}
			else
			{
				return PeldeLia.Utilities.ImageManager.Get( "InputText" );
			}
		}
		public LangText GetEditorName()
		{
			if( MyPassword )
			{
				return new LangText( "~InputPassword" );
			}
			else if( MyMultiline )
			{
				return new LangText( "~InputMultilineText" );
			}
			else
			{
				return new LangText( "~InputText" );
			}
		}



		/// <summary>
		/// Writes one element whose tag follows the same precedence as Type, so the XML constructor
		/// restores the same kind. Attributes appear only when they differ from the field defaults,
		/// and the name, folder, scripts and placeholder go through AttEncode.
		/// </summary>
		public string ToXml( string Name )
		{
			HCStringBuilder Out = new HCStringBuilder();

			if( Password )
			{
				Out.Append( "\t\t<InputPassword name=\"" + Name.AttEncode() + "\"" );
			}
			else if( Multiline )
			{
				Out.Append( "\t\t<InputMultilineText name=\"" + Name.AttEncode() + "\"" );
			}
			else
			{
				Out.Append( "\t\t<InputText name=\"" + Name.AttEncode() + "\"" );
			}
			if( String.IsNullOrEmpty( Folder ) == false )
			{
				Out.Append( " folder=\"" + Folder.AttEncode() + "\"" );
			}
			// The -1 sentinel and any lower value are skipped, so a negative limit reads back as
			// -1.
			if( MyMaxLength > -1 )
			{
				Out.Append( " maxlength=\"" + MyMaxLength.ToString() + "\"" );
			}
			// Each script is cast to string to test it, and one whose string form is null or empty
			// is left out, so it reads back as null.
			if( String.IsNullOrEmpty( (string) OnFocus ) == false )
			{
				Out.Append( " onfocus=\"" + ( (string) OnFocus ).AttEncode() + "\"" );
			}
			if( String.IsNullOrEmpty( (string) OnBlur ) == false )
			{
				Out.Append( " onblur=\"" + ( (string) OnBlur ).AttEncode() + "\"" );
			}
			if( String.IsNullOrEmpty( (string) OnKeyPress ) == false )
			{
				Out.Append( " onkeypress=\"" + ( (string) OnKeyPress ).AttEncode() + "\"" );
			}
			if( MyFontColor != HCColors.Black )
			{
				Out.Append( " fontcolor=\"" + MyFontColor.FromColor() + "\"" );
			}
			if( MyBackColor != HCColors.White )
			{
				Out.Append( " backcolor=\"" + MyBackColor.FromColor() + "\"" );
			}
			if( MyBorderColor != HCColors.DarkGray )
			{
				Out.Append( " bordercolor=\"" + MyBorderColor.FromColor() + "\"" );
			}

			if( MyFontOverColor != HCColors.Black )
			{
				Out.Append( " fontovercolor=\"" + MyFontOverColor.FromColor() + "\"" );
			}
			if( MyBackOverColor != HCColors.White )
			{
				Out.Append( " backovercolor=\"" + MyBackOverColor.FromColor() + "\"" );
			}
			if( MyBorderOverColor != HCColors.Black )
			{
				Out.Append( " borderovercolor=\"" + MyBorderOverColor.FromColor() + "\"" );
			}

			if( MyFontFocusColor != HCColors.Black )
			{
				Out.Append( " fontfocuscolor=\"" + MyFontFocusColor.FromColor() + "\"" );
			}
			if( MyBackFocusColor != HCColors.White )
			{
				Out.Append( " backfocuscolor=\"" + MyBackFocusColor.FromColor() + "\"" );
			}
			if( MyBorderFocusColor != IconColors.Blue )
			{
				Out.Append( " borderfocuscolor=\"" + MyBorderFocusColor.FromColor() + "\"" );
			}

			if( MyBorderType != BorderTypes.Solid )
			{
				Out.Append( " bordertype=\"" + MyBorderType.ToString() + "\"" );
			}
			if( MyBorderWidth != 1 )
			{
				Out.Append( " borderwidth=\"" + MyBorderWidth.ToString() + "\"" );
			}

			// Booleans are written only when they differ from their defaults and appear as True or
			// False, the form Convert.ToBoolean reads back.
			if( ScaleFontSize == false )
			{
				Out.Append( " scalefontsize=\"" + MyScaleFontSize + "\"" );
			}
			if( ReadOnly )
			{
				Out.Append( " readonly=\"" + MyReadOnly + "\"" );
			}
			if( UseNativeStyle == false )
			{
				Out.Append( " usenativestyle=\"" + UseNativeStyle + "\"" );
			}
			if( UseMouseOver )
			{
				Out.Append( " usemouseover=\"" + UseMouseOver + "\"" );
			}
			if( UseFocus )
			{
				Out.Append( " usefocus=\"" + UseFocus + "\"" );
			}
			if( String.IsNullOrEmpty( PlaceHolder ) == false )
			{
				Out.Append( " placeholder=\"" + PlaceHolder.AttEncode() + "\"" );
			}

			// Font attributes are appended after the input's own attributes, inside the same
			// opening tag.
			Out.Append( MyFont.ToXml() );

			// The text becomes the XML-encoded element body, and the closing tag matches the
			// opening tag chosen above.
			if( MyPassword )
			{
				Out.Append( " >" + MyText.XmlEncode() + "</InputPassword>\r\n" );
			}
			else if( MyMultiline )
			{
				Out.Append( " >" + MyText.XmlEncode() + "</InputMultilineText>\r\n" );
			}
			else
			{
				Out.Append( " >" + MyText.XmlEncode() + "</InputText>\r\n" );
			}

			return Out.ToString();
		}

		public string SortName
		{
			get
			{
				return null;
			}
		}



		public double GetEditorImageRatio()
		{
			return 1;
		}

		/// <summary>
		/// Draws a square of side Box.Height - 2 at the left of the box over a shadow shifted 2
		/// further right and down, then the script id label to its right.
		/// </summary>
		public void RenderPreview( HCGraphics Canvas, HCRectangle Box, String Name, String ScriptId, HCBrush TextBrush, Object State )
		{
			Canvas.FillRectangle( ArtColors.ShadowBrush, new HCRectangle( Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2 ) );

			HCRectangle Rect = new HCRectangle( Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2 );

			// The preview shows a sample glyph, a letter or a bullet for password inputs, never
			// the real text.
			string Text = "A";
			if( Password )
			{
				Text = "•";
			}

			// Native style ignores the stored colors and border and uses the fixed ArtColors input
			// brush, edge pen and text brush.
			if( UseNativeStyle )
			{
				Canvas.FillRectangle( ArtColors.InputBrush, Rect );
				Canvas.DrawRectangle( ArtColors.InputEdgePen, Rect );

				Canvas.SaveState();
				Canvas.ClipRectangle( Box );
				// The font's vertical alignment is saved before Render and written back
				// afterwards, so the font leaves this method with the alignment it had on entry.
				VAligns OldFontAlign = MyFont.VerticalAlign;
				Font.Render( Canvas, Text, ArtColors.InputTextBrush, Rect, 1, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush( 0 ), -1, -1 );
				MyFont.VerticalAlign = OldFontAlign;
				Canvas.RestoreState();
			}
			else
			{
				HCBrush BackBrush = new HCBrush( BackColor );
				Canvas.FillRectangle( BackBrush, Rect );

				HCBrush FontBrush = new HCBrush( FontColor );

				Canvas.SaveState();
				Canvas.ClipRectangle( Box );
				VAligns OldFontAlign = MyFont.VerticalAlign;
				Font.Render( Canvas, Text, FontBrush, Rect, 1, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush( 0 ), -1, -1 );
				MyFont.VerticalAlign = OldFontAlign;
				Canvas.RestoreState();

				// The brushes made for the custom style are disposed once the text has been drawn.
				FontBrush.Dispose();
				BackBrush.Dispose();

				// No border is drawn when the type is None or the width is zero or less.
				if( BorderType != BorderTypes.None &&
					BorderWidth > 0 )
				{
					int BorderSize = 0;
					// BorderWidth maps to a pen width of 1, 2 or 3: widths 1 to 3 give 1, 4 to 7
					// give 2, and 8 or more give 3. For example, a width of 5 draws with a pen 2
					// wide.
					if( BorderWidth > 0 & BorderWidth < 4 )
					{
						BorderSize = 1;
					}
					else if( BorderWidth >= 4 & BorderWidth < 8 )
					{
						BorderSize = 2;
					}
					else
					{
						BorderSize = 3;
					}

					HCPen BorderPen = new HCPen( BorderColor, BorderSize );
					// The border type serves directly as the pen's dash style.
					BorderPen.DashStyle = BorderType;

					Canvas.DrawRectangle( BorderPen, Rect );
					BorderPen.Dispose();
				}
			}


			// The label area starts 4 to the right of the square, whose side is about Box.Height,
			// and takes the remaining width.
			Art.DrawScriptId( Canvas, Name, ScriptId, Art.TextHeight, TextBrush,
				new HCRectangle( Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height ) );
		}

		public void Render( HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State )
		{
			// A single-line field is 1.5 times the font size high, truncated, and six times that
			// wide, capped at Box.Width - 2. For example, FontSize 12 gives 18 by 108, or 18 by 98
			// in a 100-wide box.
			int AppHeight = (int) ( Font.FontSize * 1.5 );
			int AppWidth = AppHeight * 6;
			if( AppWidth > Box.Width - 2 )
			{
				AppWidth = Box.Width - 2;
			}

			HCRectangle Rect;
			// A multi-line field fills the box inset by 2 on each side; a single-line field is
			// centered in the box.
			if( Multiline )
			{
				Rect = new HCRectangle( Box.Left + 2, Box.Top + 2, Box.Width - 4, Box.Height - 4 );
			}
			else
			{
				Rect = new HCRectangle(
					Box.Left + ( Box.Width - AppWidth ) / 2,
					Box.Top + ( Box.Height - AppHeight ) / 2,
					AppWidth, AppHeight );
			}

			// Content is the shared text for every kind. A password shows one bullet per
			// character, and null or empty text falls back to the placeholder, which may itself be
			// null.
			string Text = Content;
			if( Password && Content != null )
			{
				Text = new String( '•', Content.Length );
			}
			if( String.IsNullOrEmpty( Text ) )
			{
				Text = PlaceHolder;
			}

			VAligns OldVAlign = MyFont.VerticalAlign;
			// Text is top-aligned for all of the drawing, and the alignment held on entry is
			// restored at the end of the method.
			MyFont.VerticalAlign = VAligns.Top;
			if( UseNativeStyle )
			{
				Canvas.FillRectangle( ArtColors.InputBrush, Rect );
				Canvas.DrawRectangle( ArtColors.InputEdgePen, Rect );

				Canvas.SaveState();
				Canvas.ClipRectangle( Rect );
				VAligns OldFontAlign = MyFont.VerticalAlign;
				// The text box starts 2 in and is 2000 wide, so a long line runs on to the right
				// and the clip to Rect cuts off whatever falls outside the field.
				Font.Render( Canvas, Text, ArtColors.InputTextBrush, new HCRectangle( Rect.Left + 2, Rect.Top, 2000, Rect.Height ), 1, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush( 0 ), -1, -1 );
				MyFont.VerticalAlign = OldFontAlign;
				Canvas.RestoreState();
			}
			else
			{
				// Custom style fills with BackColor and draws the text with FontColor; the
				// mouse-over and focus colors are not read here.
				HCBrush BackBrush = new HCBrush( BackColor );
				Canvas.FillRectangle( BackBrush, Rect );

				HCBrush FontBrush = new HCBrush( FontColor );

				Canvas.SaveState();
				Canvas.ClipRectangle( Rect );
				VAligns OldFontAlign = MyFont.VerticalAlign;
				Font.Render( Canvas, Text, FontBrush, new HCRectangle( Rect.Left + 2, Rect.Top, 2000, Rect.Height ), 1, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush( 0 ), -1, -1 );
				MyFont.VerticalAlign = OldFontAlign;
				Canvas.RestoreState();

				FontBrush.Dispose();
				BackBrush.Dispose();

				if( BorderType != BorderTypes.None &&
					BorderWidth > 0 )
				{
					int BorderSize = 0;
					// Same width-to-pen mapping as in RenderPreview.
					if( BorderWidth > 0 & BorderWidth < 4 )
					{
						BorderSize = 1;
					}
					else if( BorderWidth >= 4 & BorderWidth < 8 )
					{
						BorderSize = 2;
					}
					else
					{
						BorderSize = 3;
					}

					HCPen BorderPen = new HCPen( BorderColor, BorderSize );
					BorderPen.DashStyle = BorderType;

					Canvas.DrawRectangle( BorderPen, Rect );
					BorderPen.Dispose();
				}
			}
			MyFont.VerticalAlign = OldVAlign;
		}
	}
}
