/*
 * Wraps a CSS stylesheet as a library item, together with its folder, source path and link mode.
 * The XML constructor takes the CSS text separately from the node's folder, source and linkfile
 * attributes. ToXml writes back only those attributes plus the name, so the stylesheet body is not
 * part of its output. Most capability flags are fixed constants. Only the CSS property raises a
 * GlobalChange notification; Value, LinkFile and Source assign without one.
 */
using System;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using PeldeLia.Languages;

using LordaNo.CustomValues;

namespace LordaNo.Animation
{
    public class CSSFile : ILibraryItem, IEditableObject
    {
        private string MyFolder;
        private string MySource;
        private CSS MyCSSFile = new CSS();

        /// <summary>
        /// Defaults to External. ToXml leaves out the linkfile attribute for this value, so an item
        /// saved with the default reads back as External.
        /// </summary>
        private LinkFileTypes MyLinkFile = LinkFileTypes.External;

        /// <summary>
        /// N may be null, in which case only the CSS text is set and folder, source and link mode
        /// keep their defaults.
        /// </summary>
        public CSSFile(XmlNode N, string NewCSSFile)
        {
            MyCSSFile = new CSS(NewCSSFile);
            if (N != null)
            {
                if (N["folder"] != null) MyFolder = N["folder"].Value;
                if (N["source"] != null) MySource = N["source"].Value;
                if (N["linkfile"] != null)
                {
                    // Parsing ignores case, so "external" and "EXTERNAL" both match External. An
                    // unknown or empty value throws, the exception is swallowed, and the External
                    // default stays.
                    try
                    {
                        MyLinkFile = (LinkFileTypes) Enum.Parse(typeof(LinkFileTypes), N["linkfile"].Value, true);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Copies the four settings from another item; the stylesheet is taken through its Value
        /// property.
        /// </summary>
        public CSSFile(CSSFile NewCSSFile)
        {
            MyCSSFile = (CSS) NewCSSFile.Value;
            MyFolder = NewCSSFile.Folder;
            MySource = NewCSSFile.Source;
            MyLinkFile = NewCSSFile.LinkFile;
        }

        public double GetEditorImageRatio() { return 0.15; }

        /// <summary>
        /// True only for a non-empty path naming an existing file. SourceExists rejects only null,
        /// but an empty path still gives false there because File.Exists returns false for it.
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
            get { return true; }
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

        public string Folder
        {
            get { return MyFolder; }
            set { MyFolder = value; }
        }

        [Editable(Help = "~EditCSSHelp")]
        public CSS CSS
        {
            get { return MyCSSFile; }
            // When the new value compares equal by != nothing happens. A different value is stored
            // and then reported through GlobalChange under the name "CSS".
            set
            {
                if (MyCSSFile != value)
                {
                    MyCSSFile = value;
                    GlobalChange.ChangeValue(this, "CSS");
                }
            }
        }

        public bool SourceExists
        {
            get { return MySource != null && System.IO.File.Exists(MySource); }
        }

        [Editable]
        public LinkFileTypes LinkFile
        {
            get { return MyLinkFile; }
            set { MyLinkFile = value; }
        }

        /// <summary>
        /// Offered to the editor as read-only, with SourceExists named in Requires.
        /// </summary>
        [Editable(ReadOnly = true, Requires = new string[] { "SourceExists" })]
        public string Source
        {
            get { return MySource; }
            set { MySource = value; }
        }

        public LibraryItemTypes Type
        {
            get { return LibraryItemTypes.CSSFile; }
        }

        public ILibraryItem Duplicate()
        {
            return new CSSFile(this);
        }

        public HCSize DefaultSize
        {
            get { return new HCSize(100, 100); }
        }

        /// <summary>
        /// Reads and writes the same field as CSS, but the setter casts and stores without a change
        /// notification; an object that is not a CSS throws InvalidCastException.
        /// </summary>
        public object Value
        {
            get { return MyCSSFile; }
            set { MyCSSFile = (CSS) value; }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Emits one self-closing CSSFile element indented by two tabs. Folder and source appear
        /// only when non-empty, and linkfile only when it is not External. For example, name "site"
        /// with folder "styles" gives a CSSFile element with name="site" folder="styles".
        /// </summary>
        public string ToXml(string Name)
        {
            HCStringBuilder Out = new HCStringBuilder();
            Out.Append("\t\t<CSSFile name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(MyFolder)) Out.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            if (!string.IsNullOrEmpty(MySource)) Out.Append(" source=\"" + Tools.AttEncode(MySource) + "\"");
            if (LinkFile != LinkFileTypes.External) Out.Append(" linkfile=\"" + MyLinkFile.ToString() + "\"");
            Out.Append(" />\r\n");
            return Out.ToString();
        }

        public HCImage GetEditorImage()
        {
            return ImageManager.Get("CSSFile");
        }

        public LangText GetEditorName()
        {
            return new LangText("~" + GetType().Name);
        }

        /// <summary>
        /// With CSSId "main" the label becomes Name, a line break, then main in double quotes. The
        /// text is drawn inset 4 units from the box's left edge. A null Name with a non-empty CSSId
        /// still yields a label, because string concatenation treats null as empty.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string CSSId, HCBrush TextBrush, object State)
        {
            if (!string.IsNullOrEmpty(CSSId)) Name = Name + "\r\n\"" + CSSId + "\"";
            if (Name != null)
            {
                Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + 4, Box.Top, Box.Width - 4, Box.Height));
            }
        }

        public string SortName
        {
            get { return null; }
        }
    }
}
