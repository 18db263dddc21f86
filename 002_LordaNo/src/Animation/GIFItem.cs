/*
 * Wraps GIF bytes as a library item: the bytes sit in a MemoryStream, and an HCImage is built from
 * that stream after it is set to position 0. The XML constructor restores the folder, source,
 * preload and cursor settings that ToXml writes. The copy constructor duplicates the bytes into a
 * new stream, and the editable setters report real changes to GlobalChange. Most capability
 * properties return fixed answers. Size, frame count, drawing and ToString fall back to defaults
 * once the image has been disposed and set to null.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using System.IO;
using LordaNo.CustomValues;
using LordaNo.Controls;

namespace LordaNo.Animation
{
    [Editable(ReadOnly = true)]
    public class GIFItem : ILibraryItem, IEditableObject, IDisposable, ICursorItem, IPropertyPreview
    {
        private HCImage MyHCImage;
        public DateTime StartTime = new DateTime();
        private string MyFolder;
        private string MySource;
        private System.IO.MemoryStream MyGIF;
        private bool MyPreload;
        private MovieCursors MyCursor;
        private string MyCustomCursor;

        public GIFItem(byte[] NewGIF)
        {
            MyGIF = new System.IO.MemoryStream(NewGIF);
            MyGIF.Position = 0;
            MyHCImage = new HCImage(MyGIF);
        }
        public GIFItem(byte[] NewGIF, XmlNode M)
        {
            MyGIF = new System.IO.MemoryStream(NewGIF);
            MyGIF.Position = 0;
            MyHCImage = new HCImage(MyGIF);

            // Each attribute is optional, and a missing one leaves its field at the default: null,
            // false or the zero cursor value.
            if (M["folder"] != null)
            {
                MyFolder = M["folder"].Value;
            }
            if (M["source"] != null)
            {
                MySource = M["source"].Value;
            }
            if (M["preload"] != null)
            {
                // Convert.ToBoolean accepts "True" or "False" in any case, which matches what
                // ToXml writes, and throws on other text. Unlike the cursor below, that error is
                // not caught.
                MyPreload = Convert.ToBoolean(M["preload"].Value);
            }
            if (M["cursor"] != null)
            {
                try
                {
                    // An unknown cursor name is swallowed by the empty catch, and the cursor stays
                    // at its zero value.
                    MyCursor = (MovieCursors)(Enum.Parse(typeof(MovieCursors), M["cursor"].Value));
                }
                catch { }
            }
            if (M["customcursor"] != null)
            {
                MyCustomCursor = M["customcursor"].Value;
            }
        }
        /// <summary>
        /// The bytes are read in 1024-byte chunks until Read returns 0; the last zero-length Write
        /// adds nothing. Folder, preload and both cursor settings are then taken from the original.
        /// </summary>
        public GIFItem(GIFItem NewImage)
        {
            MyGIF = new System.IO.MemoryStream();

            int Bytes = 0;
            byte[] Buffer = new byte[1024];

            // The source stream is rewound so the copy starts at its first byte whatever its
            // position; the loop leaves that stream at its end.
            NewImage.Data.Position = 0;
            //copy data from NewImage.Data
            do
            {
                Bytes = NewImage.Data.Read(Buffer, 0, 1024);
                MyGIF.Write(Buffer, 0, Bytes);
            }
            while (Bytes > 0);
            // The new stream is rewound so HCImage reads from the first byte.
            MyGIF.Position = 0;
            MyHCImage = new HCImage(MyGIF);

            MyFolder = NewImage.Folder;
            MyPreload = NewImage.Preload;
            MyCursor = NewImage.Cursor;
            MyCustomCursor = NewImage.CustomCursor;
        }

        /// <summary>
        /// This is true only when Source names an existing file; a null, empty or missing path
        /// gives false.
        /// </summary>
        public bool AllowReload
        {
            get
            {
                return (!string.IsNullOrEmpty(Source) && System.IO.File.Exists(Source));
            }
        }
        public bool HasScriptId
        {
            get { return (false); }
        }
        public bool HasVerticalText
        {
            get { return (false); }
        }
        public bool HasWebPage
        {
            get { return (false); }
        }
        public bool HasOuterBorder
        {
            get { return (false); }
        }
        public int RotateDivision
        {
            get { return (0); }
        }
        public bool AllowInTimeline
        {
            get { return (true); }
        }
        public bool AllowRename
        {
            get { return (true); }
        }
        public bool AllowSave
        {
            get { return (true); }
        }
        public bool AllowInMovie
        {
            get { return (true); }
        }
        public bool AllowConvertToImage
        {
            get { return (false); }
        }
        public bool ContainsImages
        {
            get { return (false); }
        }
        public bool ContainsImage(string Image)
        {
            return (false);
        }
        public bool AllowFlip
        {
            get { return (true); }
        }
        public bool AllowSkew
        {
            get { return (true); }
        }
        public bool AllowEdit
        {
            get { return (false); }
        }
        public HCImage Bitmap
        {
            get { return (MyHCImage); }
        }
        [Editable(ReadOnly = true)]
        public PixelSize Size
        {
            get
            {
                if ((MyHCImage == null))
                {
                    return new PixelSize(0, 0);
                }
                return new PixelSize(MyHCImage.Width, MyHCImage.Height);
            }
        }
        public bool SourceExists
        {
            get { return (MySource != null) && File.Exists(MySource); }
        }
        [Editable(ReadOnly = true, Requires = new string[] { "SourceExists" })]
        public string Source
        {
            get { return (MySource); }
            set { MySource = value; }
        }
        [Editable(ReadOnly = true)]
        public string Frames
        {
            // The image's frame count is returned as text, or "0" once the image is gone.
            get
            {
                if ((MyHCImage != null))
                {
                    return (MyHCImage.FrameCount.ToString());
                }
                return "0";
            }
        }
        public string Folder
        {
            get { return (MyFolder); }
            set { MyFolder = value; }
        }
        [Editable(Help = "~PreloadHelp")]
        public bool Preload
        {
            get { return (MyPreload); }
            // Setting the same value does nothing; only a real change is stored and reported.
            // Cursor and CustomCursor follow the same rule.
            set
            {
                if ((MyPreload != value))
                {
                    MyPreload = value;
                    GlobalChange.ChangeValue(this, "Preload");
                }
            }
        }
        /// <summary>
        /// This returns Keyboard.F5 as it is. Cursor and CustomCursor list it under Requires.
        /// </summary>
        public bool IsPro
        {
            get { return (Keyboard.F5); }
        }
        [Editable(Help = "~CursorHelpDetails", Requires = new string[] { "IsPro" })]
        public MovieCursors Cursor
        {
            get { return (MyCursor); }
            set
            {
                if ((MyCursor != value))
                {
                    MyCursor = value;
                    GlobalChange.ChangeValue(this, "Cursor");
                }
            }
        }
        /// <summary>
        /// Only a custom cursor equal to OldName is switched to NewName; any other name leaves the
        /// item unchanged.
        /// </summary>
        public void Rename(string OldName, string NewName)
        {
            if ((MyCustomCursor == OldName))
            {
                MyCustomCursor = NewName;
            }
        }
        [Editable(Choice = new string[] { "#LibraryCursor" }, Requires = new string[] {
            "IsPro"}, Help = "~CustomCursorHelp", RequiresValue = new string[] {
            "Cursor",
            "CursorCustom"})]
        public string CustomCursor
        {
            get { return (MyCustomCursor); }
            set
            {
                if ((MyCustomCursor != value))
                {
                    MyCustomCursor = value;
                    GlobalChange.ChangeValue(this, "CustomCursor");
                }
            }
        }
        /// <summary>
        /// This is the image's own size, or 100 by 100 when there is none; Size gives 0 by 0 in
        /// that case.
        /// </summary>
        public HCSize DefaultSize
        {
            get
            {
                if ((MyHCImage != null))
                {
                    return new HCSize(MyHCImage.Width, MyHCImage.Height);
                }
                return new HCSize(100, 100);
            }
        }
        public LibraryItemTypes Type
        {
            get { return (LibraryItemTypes.GIF); }
        }
        public ILibraryItem Duplicate()
        {
            return new GIFItem(this);
        }
        /// <summary>
        /// This works on the same image as Bitmap. Setting it replaces the image without touching
        /// the stream or disposing the old image.
        /// </summary>
        public object Value
        {
            get { return (MyHCImage); }
            set { MyHCImage = ((HCImage)(value)); }
        }
        public System.IO.MemoryStream Data
        {
            get { return (MyGIF); }
        }
        /// <summary>
        /// Both the image and the stream are disposed and nulled. Afterwards Data returns null, so
        /// Duplicate throws at Data.Position.
        /// </summary>
        public void Dispose()
        {
            if ((MyHCImage != null))
            {
                MyHCImage.Dispose();
                MyHCImage = null;
            }
            if ((MyGIF != null))
            {
                MyGIF.Dispose();
                MyGIF = null;
            }
        }
        /// <summary>
        /// Only non-default settings are written. Folder, source and custom cursor appear when
        /// non-empty, preload only when true (as "True"), and cursor only when it is not the zero
        /// value. For example, an item with just preload on carries name and preload="True". Text
        /// values go through AttEncode, and the GIF bytes are not part of this element.
        /// </summary>
        public string ToXml(string Name)
        {
            HCStringBuilder MyXml = new HCStringBuilder();
            MyXml.Append("\t\t");
            MyXml.Append(string.Concat("<GIF name=\"", Tools.AttEncode(Name) + "\""));
            if (!string.IsNullOrEmpty(MyFolder))
            {
                MyXml.Append(string.Concat(" folder=\"", Tools.AttEncode(MyFolder) + "\""));
            }
            if (!string.IsNullOrEmpty(MySource))
            {
                MyXml.Append(string.Concat(" source=\"", Tools.AttEncode(MySource) + "\""));
            }
            if (MyPreload)
            {
                MyXml.Append(string.Concat(" preload=\"", MyPreload + "\""));
            }
            if (MyCursor != 0)
            {
                MyXml.Append(" cursor=\"" + MyCursor.ToString() + "\"");
            }
            if (!string.IsNullOrEmpty(CustomCursor))
            {
                MyXml.Append(string.Concat(" customcursor=\"", Tools.AttEncode(MyCustomCursor) + "\""));
            }
            MyXml.Append(" />\r\n");

            return (MyXml.ToString());
        }

        public HCImage GetEditorImage()
        {
            return (PeldeLia.Utilities.ImageManager.Get("GIF"));
        }
        public LangText GetEditorName()
        {
            // This is "~" plus the runtime type name, so this class gives "~GIFItem".
            return new LangText("~" + this.GetType().Name);
        }
        /// <summary>
        /// The image goes in a square of side Box.Height at the left, and the text goes to its
        /// right after a 4-pixel gap. For a 200 by 30 box at 0,0, the image is placed in 0,0,30,30
        /// and the text in 34,0,166,30. The text is drawn even without an image.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            if ((MyHCImage != null))
            {
                PeldeLia.Utilities.Art.DrawImageInCentre(Canvas, MyHCImage, new HCRectangle(Box.Left, Box.Top, Box.Height, Box.Height));
            }

            PeldeLia.Utilities.Art.DrawScriptId(Canvas, Name, ScriptId, PeldeLia.Utilities.Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }
        public string SortName
        {
            get { return (null); }
        }

        /// <summary>
        /// A call through IDisposable, such as a using block, reaches this method. It disposes only
        /// the image and leaves the stream open, while the public Dispose frees both.
        /// </summary>
        void IDisposable.Dispose()
        {
            if ((MyHCImage != null))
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
            if ((MyHCImage == null))
            {
                return "[RenderGIFItem Empty]";
            }
            return "[RenderGIFItem " + MyHCImage.Width + "," + MyHCImage.Height + "]";
        }

        /// <summary>
        /// The image is centred over the whole box, and nothing is drawn without one.
        /// </summary>
        public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
        {
            if ((MyHCImage != null))
            {
                PeldeLia.Utilities.Art.DrawImageInCentre(Canvas, MyHCImage, Box);
            }
        }
    }
}
