/*
 * Represents a text link library item with a font, normal, mouse-over and pressed colors, a
 * tooltip and an onclick script. It is loaded from an XML node's attributes and inner text, and
 * ToXml writes it back with default-valued attributes left out. Alongside the stored text, a
 * dictionary keyed by id holds per-id content and font size overrides. GetContent and GetFontSize
 * fall back to the stored text and font when an id has no entry, the setters create an entry on
 * first use, and Reset clears them all. Render picks the brush color from the mouse state, while
 * RenderPreview draws the text clipped to the box left after the script id.
 */
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using System;
using System.Collections.Generic;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
    [ Editable( ReadOnly = true ) ]
    public class Link : ILibraryItem, IEditableObject, Controls.IPropertyPreview, IAnimatedObject
	{
		#region Private Properties ===========================================

		private string MyText;
		private HCColor MyColor = IconColors.Blue;
		private HCColor MyOverColor = IconColors.Blue;
		private HCColor MyPressColor = IconColors.Red;
		private WebFont MyFont = new WebFont( String.Empty, FontBase.Link );
		private string MyTooltip;
		private bool MyUseMouseOver; // Very obvious not to be true by default.
		private Script MyOnClick;
		private string MyFolder;
		/// <summary>
		/// Per-id overrides; every accessor turns a null id into the empty string first, since
		/// Dictionary does not accept null keys, so null and "" share one entry.
		/// </summary>
		private Dictionary<string, HTMLStateDetails> MyIdDetails = new Dictionary<string, HTMLStateDetails>();
		#endregion

		#region Constructors =================================================

		public Link( string NewLink )
		{
			MyText = NewLink;
		}

		/// <summary>
		/// The link text comes from the element's inner text, and the font reads its own settings
		/// from the same node.
		/// </summary>
		public Link( XmlNode N )
		{
			MyText = N.InnerText;
			if ( N["folder"] != null )
			{
				MyFolder = N["folder"].Value;
			}
			if ( N["tooltip"] != null )
			{
				MyTooltip = N["tooltip"].Value;
			}
			if ( N["color"] != null )
			{
				MyColor = N["color"].Value.ToColor( IconColors.Blue );
			}
			if ( N["overcolor"] != null )
			{
				MyOverColor = N["overcolor"].Value.ToColor( IconColors.Blue );
			}
			if ( N["presscolor"] != null )
			{
				MyPressColor = N["presscolor"].Value.ToColor( IconColors.Red );
			}
			MyFont = new WebFont( String.Empty, N, FontBase.Link );
			if ( N["usemouseover"] != null )
			{
				MyUseMouseOver = Convert.ToBoolean( N["usemouseover"].Value );
			}
			if ( N["onclick"] != null )
			{
				MyOnClick = new Script( N["onclick"].Value );
			}
		}

		/// <summary>
		/// Per-id overrides are not copied, so the new link starts with none; the font goes through
		/// Duplicate while the other members are assigned directly.
		/// </summary>
		public Link( Link NewLink )
		{
			MyText = NewLink.Content;
			MyTooltip = NewLink.Tooltip;
			MyColor = NewLink.Color;
			MyPressColor = NewLink.PressColor;
			MyOverColor = NewLink.OverColor;
			MyFont = NewLink.Font.Duplicate();
			MyFolder = NewLink.Folder;
			MyOnClick = NewLink.OnClick;
			MyUseMouseOver = NewLink.UseMouseOver;
		}

		#endregion

		#region Public Methods ===============================================

		public double GetEditorImageRatio()
		{
			return 1;
		}

		public bool HasScriptId
		{
			get { return false; }
		}

		public bool HasVerticalText
		{
			get { return true; }
		}

		public bool HasWebPage
		{
			get { return false; }
		}

		public bool HasOuterBorder
		{
			get { return false; }
		}

		public int RotateDivision
		{
			get { return 0; }
		}

		public bool AllowInTimeline
		{
			get { return true; }
		}

		public bool AllowReload
		{
			get { return false; }
		}

		public bool AllowRename
		{
			get { return false; }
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

		public bool ContainsImage( string Image )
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

		[ Editable( Help = "~WebFontHelp" ) ]
		public WebFont Font
		{
			get { return MyFont; }
			set
			{
				// Compares references, not contents, so assigning a different WebFont with equal
				// settings still raises a change.
				if ( ( object ) MyFont != ( object ) value )
				{
					MyFont = value;
					GlobalChange.ChangeValue( this, "Font" );
				}
			}
		}

		public string Folder
		{
			get { return MyFolder; }
			set { MyFolder = value; }
		}

		public HCSize DefaultSize
		{
			get { return new HCSize( 100, 25 ); }
		}

		public LibraryItemTypes Type
		{
			get { return LibraryItemTypes.Link; }
		}

		public void Update( double TimeChange, double MovieSpeed )
		{
		}

		/// <summary>
		/// Drops every per-id override, so afterwards GetContent and GetFontSize return the stored
		/// text and font size for any id.
		/// </summary>
		public void Reset()
		{
			MyIdDetails.Clear();
		}

		public void AddState( Sprite S )
		{
		}

		public string GetContent( string NewId )
		{
			if ( NewId == null )
			{
				NewId = String.Empty;
			}

			if ( MyIdDetails.ContainsKey( NewId ) )
			{
				return MyIdDetails[ NewId ].Content;
			}

			return MyText;
		}

		public void SetContent( string NewId, string NewContent )
		{
			if ( NewId == null )
			{
				NewId = String.Empty;
			}

			if ( MyIdDetails.ContainsKey( NewId ) )
			{
				MyIdDetails[ NewId ].Content = NewContent;
			}
			else
			{
				// A new entry takes the current Color and font size as they are now; later edits
				// to Color or Font do not reach it.
				HTMLStateDetails D = new HTMLStateDetails( NewContent, Color, BasicFillTypes.None );
				D.FontSize = MyFont.FontSize;
				MyIdDetails.Add( NewId, D );
			}
		}

		public double GetFontSize( string NewId )
		{
			if ( NewId == null )
			{
				NewId = String.Empty;
			}

			if ( MyIdDetails.ContainsKey( NewId ) )
			{
				return MyIdDetails[ NewId ].FontSize;
			}

			return MyFont.FontSize;
		}

		public void SetFontSize( string NewId, double NewFontSize )
		{
			if ( NewId == null )
			{
				NewId = String.Empty;
			}

			if ( MyIdDetails.ContainsKey( NewId ) )
			{
				MyIdDetails[ NewId ].FontSize = NewFontSize;
			}
			else
			{
				// A new entry copies the stored text as it is now; for example, after
				// SetFontSize("a", 14) and then setting Content to new text, GetContent("a") still
				// returns the earlier text.
				HTMLStateDetails D = new HTMLStateDetails( MyText, Color, BasicFillTypes.None );
				D.FontSize = NewFontSize;
				MyIdDetails.Add( NewId, D );
			}
		}

		public void Dispose()
		{
		}

		public bool MatchesStyle( Link NewLink )
		{
			// Compares the font and the three colors but not text, tooltip or onclick.
			return NewLink.Font.MatchesFontOnly( Font )
				&& NewLink.Color == Color
				&& NewLink.PressColor == PressColor
				&& NewLink.OverColor == OverColor;
		}

		/// <summary>
		/// Only the font's alignment is compared here.
		/// </summary>
		public bool MatchesTableStyle( Link NewLink )
		{
			return NewLink.Font.MatchesAlign( Font );
		}

		public ILibraryItem Duplicate()
		{
			return new Link( this );
		}

		public HCImage GetEditorImage()
		{
			return ImageManager.Get( "Link" );
		}

		public LangText GetEditorName()
		{
			return new LangText( "~" + GetType().Name );
		}

		public string ToXml( string Name )
		{
			HCStringBuilder RetVal = new HCStringBuilder();
			RetVal.Append( "\t\t<Link name=\"" + Name.AttEncode() + "\"" );
			if ( !String.IsNullOrEmpty( MyFolder ) )
			{
				RetVal.Append( " folder=\"" + MyFolder.AttEncode() + "\"" );
			}
			if ( !String.IsNullOrEmpty( MyTooltip ) )
			{
				RetVal.Append( " tooltip=\"" + MyTooltip.AttEncode() + "\"" );
			}
			// OnClick is written through its string conversion, and only when that conversion
			// gives a non-empty result.
			if ( !String.IsNullOrEmpty( ( string ) MyOnClick ) )
			{
				RetVal.Append( " onclick=\"" + ( ( string ) MyOnClick ).AttEncode() + "\"" );
			}
			if ( MyColor != IconColors.Blue )
			{
				RetVal.Append( " color=\"" + MyColor.FromColor() + "\"" );
			}
			if ( MyOverColor != IconColors.Blue )
			{
				RetVal.Append( " overcolor=\"" + MyOverColor.FromColor() + "\"" );
			}
			if ( MyPressColor != IconColors.Red )
			{
				RetVal.Append( " presscolor=\"" + MyPressColor.FromColor() + "\"" );
			}
			// usemouseover appears only when true, so its absence reads back as false through the
			// field's default.
			if ( MyUseMouseOver )
			{
				RetVal.Append( " usemouseover=\"" + UseMouseOver + "\"" );
			}
			// Font attributes are appended inside the opening tag before it closes; the text then
			// becomes the XML-encoded element body.
			RetVal.Append( MyFont.ToXml() );
			RetVal.Append( " >" + MyText.XmlEncode() + "</Link>\r\n" );
			return RetVal.ToString();
		}

		public string SortName
		{
			get
			{
				// An empty or null text gives null instead of an empty sort name.
				if ( String.IsNullOrEmpty( MyText ) )
				{
					return null;
				}
				return MyText;
			}
		}

		public void RenderPreview( HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State )
		{
			// DrawScriptId is given no name and returns the remaining box that the link text is
			// drawn into.
			Box = Art.DrawScriptId( Canvas, null, ScriptId, Art.TextHeight, TextBrush, Box );
			HCBrush LinkBrush = new HCBrush( Color );
			// The clip is wrapped in SaveState and RestoreState so it does not outlast this
			// preview.
			Canvas.SaveState();
			Canvas.ClipRectangle( Box, GraphicsClipTypes.Intersect );
			Font.Render( Canvas, Content, LinkBrush, Box, 1, true, false, true, ArtColors.ShadowBrush, 1, 1 );
			Canvas.RestoreState();
			LinkBrush.Dispose();
		}

		public void Render( HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State )
		{
			HCBrush LinkBrush;
			// Pressed takes priority over hover, and the over color is used only when UseMouseOver
			// is set; otherwise hovering shows the normal color.
			if ( Mouse == PushButtonState.Pressed )
			{
				LinkBrush = new HCBrush( PressColor );
			}
			else if ( Mouse == PushButtonState.Over && MyUseMouseOver )
			{
				LinkBrush = new HCBrush( OverColor );
			}
			else
			{
				LinkBrush = new HCBrush( Color );
			}
			Font.Render( Canvas, Content, LinkBrush, Box, 1, true, false, true, ArtColors.ShadowBrush, 1, 1 );
			LinkBrush.Dispose();
		}

		#endregion

		#region Properties ===================================================

		[ Editable( MultiLine = true ) ]
		public string Content
		{
			get { return MyText; }
			// Content, OnClick, Value and Tooltip raise a change on every assignment, even of the
			// same value, unlike the color and UseMouseOver setters.
			set
			{
				MyText = value;
				GlobalChange.ChangeValue( this, "Content" );
			}
		}

		[ Editable( Help = "~OnClickHelp" ) ]
		public Script OnClick
		{
			get { return MyOnClick; }
			set
			{
				MyOnClick = value;
				GlobalChange.ChangeValue( this, "OnClick" );
			}
		}

		[ Editable( Help = "~UseMouseOverLinkHelp" ) ]
		public bool UseMouseOver
		{
			get { return MyUseMouseOver; }
			set
			{
				if ( MyUseMouseOver != value )
				{
					MyUseMouseOver = value;
					GlobalChange.ChangeValue( this, "UseMouseOver" );
				}
			}
		}

		[ Editable( Help = "~ColorHelp" ) ]
		public HCColor Color
		{
			get { return MyColor; }
			set
			{
				if ( MyColor != value )
				{
					MyColor = value;
					GlobalChange.ChangeValue( this, "Color" );
				}
			}
		}

		[ Editable( Help = "~PressColorHelp" ) ]
		public HCColor PressColor
		{
			get { return MyPressColor; }
			set
			{
				if ( MyPressColor != value )
				{
					MyPressColor = value;
					GlobalChange.ChangeValue( this, "PressColor" );
				}
			}
		}

		[ Editable( Help = "~OverColorHelp", Requires = new string[] { "UseMouseOver" } ) ]
		public HCColor OverColor
		{
			get { return MyOverColor; }
			set
			{
				if ( MyOverColor != value )
				{
					MyOverColor = value;
					GlobalChange.ChangeValue( this, "OverColor" );
				}
			}
		}

		public object Value
		{
			get { return MyText; }
			set
			{
				// Value is the same text as Content; the cast throws for a non-string value, while
				// null passes through.
				MyText = ( string ) value;
				GlobalChange.ChangeValue( this, "Value" );
			}
		}

		[ Editable( Help = "~TooltipHelp" ) ]
		public string Tooltip
		{
			get { return MyTooltip; }
			set
			{
				MyTooltip = value;
				GlobalChange.ChangeValue( this, "Tooltip" );
			}
		}

		#endregion
	}
}
