/*
 * Models a hidden input item for a movie library: it holds a text value, an optional folder and a
 * font, and reports fixed capabilities such as script id, rename and flip allowed but timeline,
 * save, skew and edit not. Text comes from a string, an XML node or a copy of another item, and
 * ToXml writes it back as an InputHidden element. Content and Value read and write the same text
 * field, each reporting changes through GlobalChange under its own property name. RenderPreview
 * draws a small lettered square beside the script id, while Render draws a dotted box sized from
 * the font with the text clipped inside.
 */
using System;
using System.Drawing;

using PeldeLia;

using LordaNo;
using LordaNo.CustomValues;
using LordaNo.Controls;


using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
	/// <summary>
	/// The InputHidden class represents an invisible input value in a movie, reached through its script id.
	/// </summary>
	[Editable(ReadOnly = true)]
	public class InputHidden : ILibraryItem, IEditableObject, IPropertyPreview
	{
		private string MyText;
		/// <summary>
		/// The font starts as an empty-named input font, and neither the XML nor the copy
		/// constructor replaces it.
		/// </summary>
		private WebFont MyFont = new WebFont(String.Empty, FontBase.Input);
		private string MyFolder;

		public InputHidden(string NewText)
		{
			MyText = NewText;
		}

		public InputHidden(XmlNode N)
		{
			MyText = N.InnerText;
			// When the node has no folder child, MyFolder stays null and ToXml later omits the
			// folder attribute.
			if (N["folder"] != null)
				MyFolder = N["folder"].Value;
		}
		public InputHidden(InputHidden NewInputHidden)
		{
			// Only the text and folder are taken from the source, so the copy gets the default
			// font.
			MyText = NewInputHidden.Content;
			MyFolder = NewInputHidden.Folder;
		}

		public double GetEditorImageRatio()
		{
			return 1.0;
		}

		#region Properties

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
			get { return false; }
		}
		public int RotateDivision
		{
			get { return 360; }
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
		public string Folder
		{
			get { return MyFolder; }
			set { MyFolder = value; }
		}
		public WebFont Font
		{
			get { return MyFont; }
			set { MyFont = value; }
		}
		public HCSize DefaultSize
		{
			get { return new HCSize(200, 50); }
		}
		public LibraryItemTypes Type
		{
			get { return LibraryItemTypes.InputHidden; }
		}

		public ILibraryItem Duplicate()
		{
			return new InputHidden(this);
		}

		[Editable]
		public string Content
		{
			get { return MyText; }
			set
			{
				MyText = value;
				GlobalChange.ChangeValue(this, "Content");
			}
		}
		public object Value
		{
			get { return MyText; }
			set
			{
				// A null value is accepted, but any non-string value makes the cast throw before
				// the field changes.
				MyText = (string)value;
				GlobalChange.ChangeValue(this, "Value");
			}
		}
		#endregion

		public void Dispose()
		{

		}

		public HCImage GetEditorImage()
		{
			return ImageManager.Get("InputHidden");
		}
		public LangText GetEditorName()
		{
			return new LangText("~InputHidden");
		}

		public string ToXml(string Name)
		{
			HCStringBuilder SB = new HCStringBuilder();
			// For name "a", no folder and text "x", the result is a tab-indented <InputHidden
			// name="a" >x</InputHidden> followed by CRLF, with the name, folder and text encoded.
			SB.Append("\t\t<InputHidden name=\"" + Tools.AttEncode(Name) + "\"");
			if (!String.IsNullOrEmpty(MyFolder))
				SB.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			SB.Append(" >" + Tools.XmlEncode(MyText) + "</InputHidden>\r\n");
			return SB.ToString();
		}
		public string SortName { get { return null; } }

		public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, Object State)
		{
			// The shadow is the same square as the input box below, offset by 2 pixels so it shows
			// at the lower right.
			Canvas.FillRectangle(ArtColors.ShadowBrush, new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));

			// Draw Input box
			HCRectangle L1 = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			string R1 = "H";
			Canvas.FillRectangle(ArtColors.InputBrush, L1);
			Canvas.DrawRectangle(ArtColors.InputEdgePen, L1);
			Canvas.SaveState();
			// Clipping to the preview cell keeps the glyph from spilling outside when the cell is
			// small.
			Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
			MyFont.Render(Canvas, R1, ArtColors.InputTextBrush, L1, 1.0, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
			Canvas.RestoreState();

			// The script id fills the space to the right of the square, starting Box.Height + 4
			// from the left edge.
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}
		public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, Object State)
		{
			// W is the box height and H its width; for FontSize 12, W is 18 and H is 108, cut to
			// 98 if Box.Width is 100, and then centred in Box.
			int W = (int)(Font.FontSize * 1.5);
			int H = W * 6;
			if (H > Box.Width - 2)
				H = Box.Width - 2;
			HCRectangle HC = new HCRectangle(Box.Left + (Box.Width - H) / 2, Box.Top + (Box.Height - W) / 2, H, W);

			HCPen HP = new HCPen(IconColors.Purple, 2.0f);
			HP.DashStyle = BorderTypes.Dotted;
			Canvas.DrawRectangle(HP, HC);
			HP.Dispose();

			if (!String.IsNullOrEmpty(Content))
			{
				Canvas.SaveState();
				Canvas.ClipRectangle(HC, GraphicsClipTypes.Intersect);
				// The 2000-wide text area stops wrapping, and the clip above trims the text to the
				// dotted box.
				MyFont.Render(Canvas, Content, ArtColors.InputTextBrush, new HCRectangle(HC.Left + 2, HC.Top, 2000, HC.Height), 1.0, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
				Canvas.RestoreState();
			}
		}

	}
}
