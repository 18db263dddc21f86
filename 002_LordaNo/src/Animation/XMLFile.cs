/*
 * Holds XML content in the library as an XMLSource, together with an optional source file path on
 * disk and a link mode. An item is built from a library XML node plus the XML text passed
 * separately, or as a copy; ToXml writes only folder, source and linkfile, not the content. Value
 * exposes the XMLSource. Reload is allowed only while the source file exists.
 */
using System;
using System.IO;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
	public class XMLFile : ILibraryItem, IEditableObject
	{
		string MyFolder, MySource;
		XMLSource MyXMLFile;
		/// <summary>
		/// The link mode defaults to External, and ToXml leaves out linkfile in that case.
		/// </summary>
		LinkOnlyFileTypes MyLinkFile = LinkOnlyFileTypes.External;

		public XMLFile(XmlNode N, string NewXMLFile)
		{
			// The content is wrapped before the null check, so an item built with a null node
			// still has its XML.
			MyXMLFile = new XMLSource(NewXMLFile);
			if (N != null)
			{
				if (N["folder"] != null) MyFolder = N["folder"].Value;
				if (N["source"] != null) MySource = N["source"].Value;
				if (N["linkfile"] != null)
				{
					try
					{
						// The name is parsed without regard to case, and a failed parse keeps
						// External.
						MyLinkFile = (LinkOnlyFileTypes)Enum.Parse(typeof(LinkOnlyFileTypes), N["linkfile"].Value, true);
					}
					catch
					{
					}
				}
			}
		}

		public XMLFile(XMLFile NewXMLFile)
		{
			// The content is read through Value, and no new XMLSource is constructed here.
			MyXMLFile = (XMLSource)NewXMLFile.Value;
			MyFolder = NewXMLFile.Folder;
			MySource = NewXMLFile.Source;
			MyLinkFile = NewXMLFile.LinkFile;
		}

		public double GetEditorImageRatio()
		{
			return 0.15d;
		}

		/// <summary>
		/// This is checked on every read: Source must be non-empty and name an existing file.
		/// </summary>
		public bool AllowReload { get { return (string.IsNullOrEmpty(Source) == false) && (File.Exists(Source)); } }
		public bool HasScriptId { get { return false; } }
		public bool HasVerticalText { get { return false; } }
		public bool HasWebPage { get { return false; } }
		public bool HasOuterBorder { get { return false; } }
		public int RotateDivision { get { return 0; } }

		public bool AllowInTimeline { get { return true; } }
		public bool AllowRename { get { return true; } }
		public bool AllowSave { get { return true; } }
		public bool AllowInMovie { get { return false; } }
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

		[Editable(Help="~EditXMLHelp")]
		public XMLSource XML
		{
			get { return MyXMLFile; }
			set
			{
				// A change notice is sent only when the comparison finds a different value.
				if (MyXMLFile != value)
				{
					MyXMLFile = value;
					GlobalChange.ChangeValue(this, "XML");
				}
			}
		}

		/// <summary>
		/// This gates the read-only Source field in the editor.
		/// </summary>
		public bool SourceExists { get { return MySource != null && File.Exists(MySource); } }

		[Editable]
		public LinkOnlyFileTypes LinkFile
		{
			get { return MyLinkFile; }
			set { MyLinkFile = value; }
		}

		[Editable(ReadOnly = true, Requires = new string[]{"SourceExists"})]
		public string Source
		{
			get { return MySource; }
			set { MySource = value; }
		}

		public LibraryItemTypes Type { get { return LibraryItemTypes.XMLFile; } }

		public ILibraryItem Duplicate() { return new XMLFile(this); }
		public HCSize DefaultSize { get { return new HCSize(100, 100); } }

		/// <summary>
		/// The setter casts its argument, so an object of another type throws InvalidCastException.
		/// </summary>
		public object Value
		{
			get { return MyXMLFile; }
			set { MyXMLFile = (XMLSource)value; }
		}

		public void Dispose() { }

		/// <summary>
		/// Writes one self-closing XMLFile element indented by two tabs, with text escaped by
		/// Tools.AttEncode.
		/// </summary>
		public string ToXml(string Name)
		{
			HCStringBuilder N = new HCStringBuilder ();

			N.Append("\t\t<XMLFile name=\"" + Tools.AttEncode(Name) + "\"");
			if (string.IsNullOrEmpty(MyFolder) == false) N.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			if (string.IsNullOrEmpty(MySource) == false) N.Append(" source=\"" + Tools.AttEncode(MySource) + "\"");
			if (LinkFile != LinkOnlyFileTypes.External) N.Append(" linkfile=\"" + MyLinkFile + "\"");
			N.Append(" />\r\n");
			return N.ToString();
		}

		public HCImage GetEditorImage()
		{
			return ImageManager.Get("XMLFile");
		}

		public LangText GetEditorName()
		{
			return new LangText("~" + this.GetType().Name);
		}

		/// <summary>
		/// When an id is given it is added in quotes on a second line. For example, Name "data" and
		/// id "cfg" draw as data followed by "cfg" below it, inset 4 px from the left.
		/// </summary>
		public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string XMLId, HCBrush TextBrush, object State)
		{
			if (string.IsNullOrEmpty(XMLId) == false) Name += "\r\n\"" + XMLId + "\"";
			if (Name != null) Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + 4, Box.Top, Box.Width - 4, Box.Height));
		}

		public string SortName { get { return null; } }
	}
}
