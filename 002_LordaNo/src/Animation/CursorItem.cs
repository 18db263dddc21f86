/*
 * Holds a cursor's raw bytes in a MemoryStream as a library item, together with its folder and
 * source path. The bytes arrive through the constructors and are exposed through Data. ToXml
 * records only the name, folder and source, never the bytes. Value always reads null and ignores
 * writes, and Dispose releases the stream.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using PeldeLia.Languages;

using LordaNo.CustomValues;

namespace LordaNo.Animation
{
    public class CursorItem : ILibraryItem, IEditableObject, IDisposable
    {
        private string MyFolder;
        private string MySource;
        private MemoryStream MyCursor;

        public CursorItem(byte[] NewCursor)
        {
            MyCursor = new MemoryStream(NewCursor);
            MyCursor.Position = 0;
        }

        /// <summary>
        /// M must not be null, since its attributes are read without a check. The stream is rewound
        /// so readers start at the first byte.
        /// </summary>
        public CursorItem(byte[] NewCursor, XmlNode M)
        {
            MyCursor = new MemoryStream(NewCursor);
            MyCursor.Position = 0;
            if (M["folder"] != null) MyFolder = M["folder"].Value;
            if (M["source"] != null) MySource = M["source"].Value;
        }

        /// <summary>
        /// Copies the other item's bytes in 1024-byte chunks. The loop ends when Read returns 0,
        /// and the last Write of zero bytes adds nothing. The source stream is rewound first and is
        /// left at its end. Folder is carried over along with the bytes.
        /// </summary>
        public CursorItem(CursorItem NewImage)
        {
            MyCursor = new MemoryStream();
            int NumRead = 0;
            byte[] Buffer = new byte[1024];
            NewImage.Data.Position = 0;
            do
            {
                NumRead = NewImage.Data.Read(Buffer, 0, 1024);
                MyCursor.Write(Buffer, 0, NumRead);
            } while (NumRead > 0);
            MyCursor.Position = 0;
            MyFolder = NewImage.Folder;
        }

        /// <summary>
        /// Also rejects an empty path, whereas SourceExists only checks for null before calling
        /// File.Exists.
        /// </summary>
        public bool AllowReload
        {
            get { return !string.IsNullOrEmpty(Source) && System.IO.File.Exists(Source); }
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
            get { return false; }
        }

        public bool AllowRename
        {
            get { return true; }
        }

        public bool AllowSave
        {
            get { return true; }
        }

        public bool AllowInMovie
        {
            get { return false; }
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
            get { return true; }
        }

        public bool AllowEdit
        {
            get { return false; }
        }

        public bool SourceExists
        {
            get { return MySource != null && System.IO.File.Exists(MySource); }
        }

        [Editable(ReadOnly=true, Requires = new string[] {"SourceExists"})]
        public string Source
        {
            get { return MySource; }
            set { MySource = value; }
        }

        public string Folder
        {
            get { return MyFolder; }
            set { MyFolder = value; }
        }

        /// <summary>
        /// Always null; assignments are discarded.
        /// </summary>
        public object Value
        {
            get { return null; }
            set { }
        }

        public HCSize DefaultSize
        {
            get { return new HCSize(100, 100); }
        }

        public LibraryItemTypes Type
        {
            get { return LibraryItemTypes.Cursor; }
        }

        public ILibraryItem Duplicate()
        {
            return new CursorItem(this);
        }

        /// <summary>
        /// Returns the stream itself, so reading through it moves the same position that the copy
        /// constructor resets. It is null after Dispose.
        /// </summary>
        public MemoryStream Data
        {
            get { return MyCursor; }
        }

        /// <summary>
        /// After the first call the field is null, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (MyCursor != null)
            {
                MyCursor.Dispose();
                MyCursor = null;
            }
        }

        /// <summary>
        /// Produces a self-closing Cursor element indented by two tabs, with folder and source only
        /// when non-empty. The cursor bytes are not included.
        /// </summary>
        public string ToXml(string Name)
        {
            HCStringBuilder Out = new HCStringBuilder();
            Out.Append("\t\t<Cursor name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(MyFolder)) Out.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            if (!string.IsNullOrEmpty(MySource)) Out.Append(" source=\"" + Tools.AttEncode(MySource) + "\"");
            Out.Append(" />\r\n");
            return Out.ToString();
        }

        public HCImage GetEditorImage()
        {
            return ImageManager.Get("Cursor");
        }

        public LangText GetEditorName()
        {
            return new LangText("~" + GetType().Name);
        }

        /// <summary>
        /// Draws the name and script id through Art.DrawScriptId, inset 4 units from the box's left
        /// edge.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + 4, Box.Top, Box.Width - 4, Box.Height));
        }

        public string SortName
        {
            get { return null; }
        }

        public double GetEditorImageRatio() { return 0; }

        public override string ToString()
        {
            return "[CursorItem]";
        }
    }
}
