/*
 * Wraps one HCImage as an image library item and holds its export, preload, embed and cursor
 * settings. It can be built bare, from an XmlNode whose attributes ToXml writes, or as a copy of
 * another item. ToXml writes only the settings that differ from the field defaults, so on reload
 * the constructor keeps those defaults for any attribute that is missing. Setters that change a
 * value report the property name to GlobalChange. Rendering draws the image centred in a given
 * box, and disposing releases the image and clears the field.
 */
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System;
using System.Drawing;
using System.IO;
namespace LordaNo.Animation
{
	[Editable(Icon = "Image", Help = "~EditImageHelp")]
	public class BitmapItem : ILibraryItem, IEditableObject, IDisposable, Controls.IPropertyPreview, ICursorItem
	{
		private HCImage MyHCImage;

		private string MyFolder;

		private string MySource;

		private ImageExport MyExport;

		private int MyExportWidth = 100;

		private int MyExportHeight = 100;

		private Percent MyJpegQuality = new Percent(100);

		private bool MyPreload = true;

		private bool MyEmbed = false;

		private MovieCursors MyCursor;

		private string MyCustomCursor;
		private ImageExportSizeTypes MyExportSize;

		public BitmapItem(HCImage NewHCImage)
		{
			this.MyHCImage = NewHCImage;
		}

		/// <summary>
		/// Each attribute is read only if present, so a missing one keeps the field's initial
		/// value. A bad enum name is swallowed and leaves the field unchanged. A preload or embed
		/// value other than a boolean string makes Convert.ToBoolean throw.
		/// </summary>
		public BitmapItem(HCImage NewHCImage, XmlNode M)
		{
			this.MyHCImage = NewHCImage;
			if (M["folder"] != null)
			{
				this.MyFolder = M["folder"].Value;
			}
			if (M["source"] != null)
			{
				this.MySource = M["source"].Value;
			}
			if (M["jpegquality"] != null)
			{
				this.MyJpegQuality = new Percent(Tools.ToInt(M["jpegquality"].Value));
			}
			if (M["export"] != null)
			{
				try
				{
					this.MyExport = (ImageExport)Enum.Parse(typeof(ImageExport), M["export"].Value);
				}
				catch
				{
				}
			}
			if (M["preload"] != null)
			{
				this.MyPreload = Convert.ToBoolean(M["preload"].Value);
			}
			if (M["embed"] != null)
			{
				this.MyEmbed = Convert.ToBoolean(M["embed"].Value);
			}
			if (M["cursor"] != null)
			{
				try
				{
					this.MyCursor = (MovieCursors)Enum.Parse(typeof(MovieCursors), M["cursor"].Value);
				}
				catch
				{
				}
			}
			if (M["customcursor"] != null)
			{
				this.MyCustomCursor = M["customcursor"].Value;
			}
			if (M["exportwidth"] != null)
			{
				this.MyExportWidth = Tools.ToInt(M["exportwidth"].Value);
			}
			if (M["exportheight"] != null)
			{
				this.MyExportHeight = Tools.ToInt(M["exportheight"].Value);
			}
			if (M["exportsize"] != null)
			{
				try
				{
					this.MyExportSize = (ImageExportSizeTypes)Enum.Parse(typeof(ImageExportSizeTypes), M["exportsize"].Value);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The source must hold a non-null image, because Duplicate is called on it. Every other
		/// setting is copied from the source's properties.
		/// </summary>
		public BitmapItem(BitmapItem NewImage)
		{
			this.MyExportWidth = NewImage.ExportWidth;
			this.MyExportHeight = NewImage.ExportHeight;
			this.MyExportSize = NewImage.ExportSize;
			this.MyHCImage = ((HCImage)NewImage.Value).Duplicate();
			this.MyFolder = NewImage.Folder;
			this.MySource = NewImage.Source;
			this.MyJpegQuality = NewImage.JpegQuality;
			this.MyPreload = NewImage.Preload;
			this.MyEmbed = NewImage.Embed;
			this.MyExport = NewImage.Export;
			this.MyCursor = NewImage.Cursor;
			this.MyCustomCursor = NewImage.CustomCursor;
		}

		public bool AllowReload
		{
			get
			{
				// Besides a non-empty path, the file must exist on disk when the property is read.
				return !string.IsNullOrEmpty(this.Source) && File.Exists(this.Source);
			}
		}

		public bool AllowSave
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

		public bool AllowFlip
		{
			get
			{
				return true;
			}
		}

		public bool AllowInTimeline
		{
			get
			{
				return true;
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

		public bool AllowRename
		{
			get
			{
				return true;
			}
		}

		public bool AllowEdit
		{
			get
			{
				return true;
			}
		}

		public HCImage Bitmap
		{
			get
			{
				return MyHCImage;
			}
			set
			{
				// Setting the same reference again raises nothing. A new image also raises "Size",
				// because Size is computed from the image.
				if (MyHCImage != value)
				{
					MyHCImage = value;
					GlobalChange.ChangeValue(this, "Bitmap");
					GlobalChange.ChangeValue(this, "Size");
				}
			}
		}

		public bool ContainsImages
		{
			get
			{
				return false;
			}
		}

		public bool ContainsImage(string Image)
		{
			return false;
		}

		[Editable(ReadOnly = true)]
		public PixelSize Size
		{
			get
			{
				// With no image the size is reported as 0 by 0, whereas DefaultSize falls back to
				// 100 by 100.
				if (MyHCImage == null)
				{
					return new PixelSize(0.0, 0.0);
				}
				return new PixelSize((double)MyHCImage.Width, (double)MyHCImage.Height);
			}
		}

		public bool SourceExists
		{
			get
			{
				return MySource != null && File.Exists(MySource);
			}
		}

		public bool HasScriptId
		{
			get
			{
				return false;
			}
		}

		public bool HasVerticalText
		{
			get
			{
				return false;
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
				return 0;
			}
		}

		/// <summary>
		/// This is read-only in the editor and listed only when SourceExists is true. Code can
		/// still assign it, and no change is raised.
		/// </summary>
		[Editable(ReadOnly = true, Requires = new string[]
		{
			"SourceExists"
		})]
		public string Source
		{
			get
			{
				return MySource;
			}
			set
			{
				MySource = value;
			}
		}

		[Editable(Version = 2, Help = "~ExportImageHelp")]
		public ImageExport Export
		{
			get
			{
				return MyExport;
			}
			set
			{
				if (MyExport != value)
				{
					MyExport = value;
					GlobalChange.ChangeValue(this, "Export");
				}
			}
		}

		public bool IsJpeg
		{
			get
			{
				return MyExport == ImageExport.ImageExportJPEG;
			}
		}

		/// <summary>
		/// The attribute shows this only when IsJpeg is true and limits it to 1–100. ToXml writes
		/// it only when below 100.
		/// </summary>
		[Editable(Version = 2, Requires = new string[]
		{
			"IsJpeg"
		}, Min = 1, Max = 100, Help = "~JpegQualityHelp")]
		public Percent JpegQuality
		{
			get
			{
				return MyJpegQuality;
			}
			set
			{
				if (MyJpegQuality != value)
				{
					MyJpegQuality = value;
					GlobalChange.ChangeValue(this, "JpegQuality");
				}
			}
		}

		[Editable(Requires = new string[]
		{
			"IsPro"
		}, Help = "~ExportSizeHelp")]
		public ImageExportSizeTypes ExportSize
		{
			get
			{
				return MyExportSize;
			}
			set
			{
				if (MyExportSize != value)
				{
					MyExportSize = value;
					GlobalChange.ChangeValue(this, "ExportSize");
				}
			}
		}

		/// <summary>
		/// The attribute requires IsPro and ExportSize set to Custom. The field defaults to 100,
		/// the same value ToXml treats as default, so 100 is never written.
		/// </summary>
		[Editable(Min = 1, Requires = new string[]
		{
			"IsPro"
		}, RequiresValue = new string[]
		{
			"ExportSize",
			"Custom"
		}, Help = "~ExportWidthHelp")]
		public int ExportWidth
		{
			get
			{
				return MyExportWidth;
			}
			set
			{
				if (MyExportWidth != value)
				{
					MyExportWidth = value;
					GlobalChange.ChangeValue(this, "ExportWidth");
				}
			}
		}

		[Editable(Min = 1, Requires = new string[]
		{
			"IsPro"
		}, RequiresValue = new string[]
		{
			"ExportSize",
			"Custom"
		}, Help = "~ExportHeightHelp")]
		public int ExportHeight
		{
			get
			{
				return MyExportHeight;
			}
			set
			{
				if (MyExportHeight != value)
				{
					MyExportHeight = value;
					GlobalChange.ChangeValue(this, "ExportHeight");
				}
			}
		}

		[Editable(Help = "~PreloadHelp")]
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

		public bool IsPro
		{
			get
			{
				return Keyboard.F5;
			}
		}

		[Editable(Requires = new string[]
		{
			"IsPro"
		}, Help = "~EmbedHelp")]
		public bool Embed
		{
			get
			{
				return MyEmbed;
			}
			set
			{
				if (MyEmbed != value)
				{
					MyEmbed = value;
					GlobalChange.ChangeValue(this, "Embed");
				}
			}
		}

		[Editable(Help = "~CursorHelpDetails", Requires = new string[]
		{
			"IsPro"
		})]
		public MovieCursors Cursor
		{
			get
			{
				return MyCursor;
			}
			set
			{
				if (MyCursor != value)
				{
					MyCursor = value;
					GlobalChange.ChangeValue(this, "Cursor");
				}
			}
		}

		/// <summary>
		/// Keeps a custom-cursor reference pointing at a library item after that item is renamed.
		/// The match is an exact, case-sensitive string comparison, and the update raises no change
		/// notification.
		/// </summary>
		public void Rename(string OldName, string NewName)
		{
			if (MyCustomCursor == OldName)
			{
				MyCustomCursor = NewName;
			}
		}

		[Editable(Choice = new string[]
		{
			"#LibraryCursor"
		}, Requires = new string[]
		{
			"IsPro"
		}, Help = "~CustomCursorHelp", RequiresValue = new string[]
		{
			"Cursor",
			"CursorCustom"
		})]
		public string CustomCursor
		{
			get
			{
				return MyCustomCursor;
			}
			set
			{
				if (MyCustomCursor != value)
				{
					MyCustomCursor = value;
					GlobalChange.ChangeValue(this, "CustomCursor");
				}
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

        public HCSize DefaultSize
        {
            get
            {
                // With an image this is the image's own pixel size, for example 640 by 480.
                // Without one it is a fixed 100 by 100.
                if (MyHCImage != null)
                {
                    return new HCSize(MyHCImage.Width, MyHCImage.Height);
                }
                return new HCSize(100, 100);
            }
        }

		public LibraryItemTypes Type
		{
			get
			{
				return LibraryItemTypes.Image;
			}
		}

		public ILibraryItem Duplicate()
		{
			return new BitmapItem(this);
		}

		public object Value
		{
			get
			{
				return MyHCImage;
			}
			// Unlike the Bitmap setter, this assignment raises no change. A value that is not an
			// HCImage throws InvalidCastException.
			set
			{
				MyHCImage = (HCImage)value;
			}
		}

		/// <summary>
		/// The field is nulled after disposing, so a second call does nothing. The explicit
		/// IDisposable.Dispose below does the same.
		/// </summary>
		public void Dispose()
		{
			if (MyHCImage != null)
			{
				MyHCImage.Dispose();
				MyHCImage = null;
			}
		}

		/// <summary>
		/// Builds one self-closing Image element indented by two tabs and ending in CRLF. Names,
		/// folder, source and custom cursor go through AttEncode, while enum and number values are
		/// written as they are.
		/// </summary>
		public string ToXml(string Name)
		{
			HCStringBuilder HCStringBuilder = new HCStringBuilder();
			HCStringBuilder.Append("\t\t<Image name=\"" + Tools.AttEncode(Name) + "\"");
			if (!string.IsNullOrEmpty(MyFolder))
			{
				HCStringBuilder.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			}
			if (!string.IsNullOrEmpty(MySource))
			{
				HCStringBuilder.Append(" source=\"" + Tools.AttEncode(MySource) + "\"");
			}
			if (Export != ImageExport.ImageExportAuto)
			{
				HCStringBuilder.Append(" export=\"" + Export + "\"");
			}
			if (MyExportSize != ImageExportSizeTypes.Automatic)
			{
				HCStringBuilder.Append(" exportsize=\"" + MyExportSize + "\"");
			}
			// Width and height are written only when not 100, matching the field initializers, so
			// a reload without them restores 100.
			if (MyExportWidth != 100)
			{
				HCStringBuilder.Append(" exportwidth=\"" + MyExportWidth + "\"");
			}
			if (MyExportHeight != 100)
			{
				HCStringBuilder.Append(" exportheight=\"" + MyExportHeight + "\"");
			}
			if ((int)MyJpegQuality < 100)
			{
				HCStringBuilder.Append(" jpegquality=\"" + JpegQuality + "\"");
			}
			// Preload defaults to true and embed to false, so each is written only in its
			// non-default state.
			if (!MyPreload)
			{
				HCStringBuilder.Append(" preload=\"" + MyPreload + "\"");
			}
			if (MyEmbed)
			{
				HCStringBuilder.Append(" embed=\"" + MyEmbed + "\"");
			}
			if (MyCursor != MovieCursors.CursorArrow)
			{
				HCStringBuilder.Append(" cursor=\"" + MyCursor + "\"");
			}
			// The test reads the CustomCursor property but the write uses the field; both hold the
			// same string.
			if (!string.IsNullOrEmpty(CustomCursor))
			{
				HCStringBuilder.Append(" customcursor=\"" + Tools.AttEncode(MyCustomCursor) + "\"");
			}
			HCStringBuilder.Append(" />\r\n");
			return HCStringBuilder.ToString();
		}

		public HCImage GetEditorImage()
		{
			return ImageManager.Get("Image");
		}

		public LangText GetEditorName()
		{
			return new LangText("~" + GetType().Name);
		}

		/// <summary>
		/// The image goes in a square as tall as the row at its left edge, and the name text fills
		/// the rest after a 4-pixel gap. For example, a 200×32 box at (0,0) gives an image square
		/// at (0,0,32,32) and text at x=36 with width 200−4−32=164.
		/// </summary>
		public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
		{
			if (MyHCImage != null)
			{
				Art.DrawImageInCentre(Canvas, MyHCImage, new HCRectangle(Box.Left, Box.Top, Box.Height, Box.Height));
			}
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}

		public string SortName
		{
			get
			{
				return null;
			}
		}

		void IDisposable.Dispose()
		{
			if (MyHCImage != null)
			{
				MyHCImage.Dispose();
				MyHCImage = null;
			}
		}

        public double GetEditorImageRatio()
        {
            return 1.0;
        }

        public override string ToString()
		{
			// With an image this returns, for example, "[HCImageItem 640,480]".
			if (MyHCImage == null)
			{
				return "[HCImageItem Empty]";
			}
			return "[HCImageItem " + MyHCImage.Width + "," + MyHCImage.Height + "]";
		}

        /// <summary>
        /// Draws nothing when there is no image; otherwise the image is centred in the whole box.
        /// </summary>
        public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
        {
            if (MyHCImage != null)
            {
                Art.DrawImageInCentre(Canvas, MyHCImage, Box);
            }
        }
    }
}
