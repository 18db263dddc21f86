/*
 * Describes a line library item by its border color, width and dash type, built empty, from an XML
 * node, or as a copy of another line. ToXml writes only attributes that differ from the field
 * defaults, and the XML constructor falls back to those same defaults when an attribute is absent,
 * so a save and reload keeps the style. The Editable style setters report each real change through
 * GlobalChange, and RenderPreview draws a small sample of the line beside its name.
 */
using System;
using PeldeLia.Xml;
using PeldeLia;
using PeldeLia.Utilities;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
	public class Line : ILibraryItem, IEditableObject
	{
		#region Private Properties ===========================================

		private HCColor MyBorderColor = IconColors.DarkBlue;
		private int MyBorderWidth = 1;
		private BorderTypes MyBorderType;
		private string MyFolder;

		#endregion
		#region Constructors =================================================

		public Line()
		{
		}

		/// <summary>
		/// Every attribute is optional; a missing one leaves that field at its initial value.
		/// </summary>
		public Line( XmlNode N )
		{
			if ( N["folder"] != null )
			{
				MyFolder = N["folder"].Value;
			}
			if ( N["bordercolor"] != null )
			{
				MyBorderColor = N["bordercolor"].Value.ToColor( IconColors.DarkBlue );
			}
			if ( N["borderwidth"] != null )
			{
				MyBorderWidth = N["borderwidth"].Value.ToInt();
			}
			if ( N["bordertype"] != null )
			{
				// A bordertype value that is not a BorderTypes name is ignored, so the border type
				// stays unchanged and loading continues.
				try
				{
					MyBorderType = ( BorderTypes ) System.Enum.Parse( typeof( BorderTypes ), N["bordertype"].Value );
				}
				catch {}
			}
		}

		/// <summary>
		/// Copies the style and the folder; Duplicate uses this to give a separate item with the
		/// same look.
		/// </summary>
		public Line( Line NewLine )
		{
			MyBorderColor = NewLine.BorderColor;
			MyBorderWidth = NewLine.BorderWidth;
			MyBorderType = NewLine.BorderType;
			MyFolder = NewLine.Folder;
		}

		#endregion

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
			get { return false; }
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

		public bool ContainsImage( string Image )
		{
			return false;
		}

		public bool AllowFlip
		{
			get { return true; }
		}

		public bool AllowSkew
		{
			get { return false; }
		}

		public bool AllowEdit
		{
			get { return false; }
		}

		public HCSize DefaultSize
		{
			get { return new HCSize( 200, 4 ); }
		}

		public string Folder
		{
			get { return MyFolder; }
			set { MyFolder = value; }
		}

		public LibraryItemTypes Type
		{
			get { return LibraryItemTypes.Line; }
		}

		public ILibraryItem Duplicate()
		{
			return new Line( this );
		}

		#region Properties ===================================================

		[Editable( Help = "~BorderTypeHelp" )]
		public BorderTypes BorderType
		{
			get { return MyBorderType; }
			set
			{
				// The notification goes out only when the value actually changes, so assigning the
				// same value again is silent.
				if ( MyBorderType != value )
				{
					MyBorderType = value;
					GlobalChange.ChangeValue( this, "BorderType" );
				}
			}
		}

		[Editable( Help = "~BorderColorHelp" )]
		public HCColor BorderColor
		{
			get { return MyBorderColor; }
			set
			{
				if ( MyBorderColor != value )
				{
					MyBorderColor = value;
					GlobalChange.ChangeValue( this, "BorderColor" );
				}
			}
		}

		[Editable( Min = 0, Max = 100, Help = "~BorderWidthHelp" )]
		public int BorderWidth
		{
			get { return MyBorderWidth; }
			set
			{
				if ( MyBorderWidth != value )
				{
					MyBorderWidth = value;
					GlobalChange.ChangeValue( this, "BorderWidth" );
				}
			}
		}

		#endregion

		public object Value
		{
			get { return null; }
			set { }
		}

		public string SortName
		{
			get { return null; }
		}

		public void Dispose()
		{
		}

		public HCImage GetEditorImage()
		{
			return ImageManager.Get( "Line" );
		}

		public PeldeLia.Languages.LangText GetEditorName()
		{
			return new PeldeLia.Languages.LangText( "~" + GetType().Name );
		}

		public string ToXml( string Name )
		{
			HCStringBuilder Write = new HCStringBuilder();
			Write.Append( "\t\t<Line name=\"" + Name.AttEncode() + "\"" );
			// Values equal to their defaults are skipped: folder when empty, color when DarkBlue,
			// type when None, width when 1.
			if ( !String.IsNullOrEmpty( MyFolder ) )
			{
				Write.Append( " folder=\"" + MyFolder.AttEncode() + "\"" );
			}
			if ( MyBorderColor != IconColors.DarkBlue )
			{
				Write.Append( " bordercolor=\"" + MyBorderColor.FromColor() + "\"" );
			}
			if ( MyBorderType != BorderTypes.None )
			{
				Write.Append( " bordertype=\"" + MyBorderType.ToString() + "\"" );
			}
			if ( MyBorderWidth != 1 )
			{
				Write.Append( " borderwidth=\"" + MyBorderWidth.ToString() + "\"" );
			}
			Write.Append( " />\r\n" );
			return Write.ToString();
		}

		/// <summary>
		/// Folder is left out, so lines in different folders still match when their color, type and
		/// width agree.
		/// </summary>
		public bool MatchesStyle( Line NewLine )
		{
			return NewLine.BorderColor == BorderColor
				&& NewLine.BorderType == BorderType
				&& NewLine.BorderWidth == BorderWidth;
		}

		public void RenderPreview( HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State )
		{
			// The shadow bar sits 2 pixels in and is centred vertically on its own thickness; with
			// Box.Height 20 and BorderWidth 4 its top is Box.Top + 2 + 8, and it is 18 wide and 4
			// high.
			Canvas.FillRectangle( ArtColors.ShadowBrush, new HCRectangle( Box.Left + 2, Box.Top + 2 + ( Box.Height - BorderWidth ) / 2, Box.Height - 2, BorderWidth ) );

			// The sample occupies a square of side Box.Height - 2 at the left of the box, with the
			// name drawn to its right.
			HCRectangle LineSpace = new HCRectangle( Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2 );
			if ( BorderType != BorderTypes.None )
			{
				// Maps the stored width to a pen of 1 to 3 pixels: 1–3 gives 1, 4–7 gives 2, and
				// every other value, including 0 and anything from 8 up, gives 3.
				int LWidth = 0;
				if ( BorderWidth > 0 && BorderWidth < 4 )
				{
					LWidth = 1;
				}
				else if ( BorderWidth >= 4 && BorderWidth < 8 )
				{
					LWidth = 2;
				}
				else
				{
					LWidth = 3;
				}

				// The pen takes the border type as its dash style and is disposed right after the
				// single horizontal line through the square's middle is drawn.
				HCPen LinePen = new HCPen( BorderColor, LWidth );
				LinePen.DashStyle = BorderType;
				Canvas.DrawLine( LinePen, LineSpace.Left, LineSpace.Top + LineSpace.Height / 2, LineSpace.Right, LineSpace.Top + LineSpace.Height / 2 );
				LinePen.Dispose();
			}
			// The text area starts 4 pixels past the square and takes the rest of the box width.
			Art.DrawScriptId( Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle( Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height ) );
		}
	}
}
