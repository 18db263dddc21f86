/*
 * Wraps a Script as a library item, keeping alongside it a folder, a source file path and a link
 * mode. The XML constructor reads folder, source and linkfile attributes from a node, but takes
 * the script text as a separate string. ToXml writes only those attributes and never the script
 * body. Most capability flags return fixed values, so the item can be renamed and saved but never
 * placed in a timeline or movie, and reload is offered only when the source path names an existing
 * file. Only the Script setter raises a GlobalChange notification; Value, LinkFile and Source
 * assign silently.
 */
using System;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
    public class ScriptFile : ILibraryItem, IEditableObject
    {
        private string MyFolder;
        private string MySource;
        private Script MyScriptFile = new Script();
        /// <summary>
        /// External is the default, and ToXml leaves out the linkfile attribute when it holds
        /// External, so a missing attribute reads back as External.
        /// </summary>
        private LinkFileTypes MyLinkFile = LinkFileTypes.External;

        /// <summary>
        /// N may be null, in which case only the script is set and folder and source stay null.
        /// </summary>
        public ScriptFile(XmlNode N, string NewScriptFile)
        {
            MyScriptFile = new Script(NewScriptFile);
            if (N != null)
            {
                if (N["folder"] != null)
                    MyFolder = N["folder"].Value;
                if (N["source"] != null)
                    MySource = N["source"].Value;
                if (N["linkfile"] != null)
                {
                    // Parsing ignores case, so "internal" and "Internal" both match a member. A
                    // name that matches no member throws, and the empty catch leaves the External
                    // default in place.
                    try { MyLinkFile = (LinkFileTypes)Enum.Parse(typeof(LinkFileTypes), N["linkfile"].Value, true); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Used by Duplicate. It takes the script through the other item's Value and copies its
        /// folder, source path and link mode.
        /// </summary>
        public ScriptFile(ScriptFile NewScriptFile)
        {
            MyScriptFile = (Script)NewScriptFile.Value;
            MyFolder = NewScriptFile.Folder;
            MySource = NewScriptFile.Source;
            MyLinkFile = NewScriptFile.LinkFile;
        }

        #region ILibraryItem Members

        public double GetEditorImageRatio() { return 0.15; }

        /// <summary>
        /// File.Exists returns false for null or empty paths, so this and SourceExists agree in
        /// practice despite their different guards.
        /// </summary>
        public bool AllowReload { get { return !string.IsNullOrEmpty(Source) && System.IO.File.Exists(Source); } }

        public bool HasScriptId { get { return false; } }
        public bool HasVerticalText { get { return false; } }
        public bool HasWebPage { get { return false; } }
        public bool HasOuterBorder { get { return false; } }
        public int RotateDivision { get { return 0; } }

        public bool AllowInTimeline { get { return false; } }
        public bool AllowRename { get { return true; } }
        public bool AllowSave { get { return true; } }
        public bool AllowInMovie { get { return false; } }
        public bool AllowConvertToImage { get { return false; } }

        public bool ContainsImages { get { return false; } }
        public bool ContainsImage(string Image) { return false; }

        public bool AllowFlip { get { return false; } }
        public bool AllowSkew { get { return false; } }
        public bool AllowEdit { get { return false; } }

        public string Folder { get { return MyFolder; } set { MyFolder = value; } }

        #endregion

        [Editable(Help="~EditScriptHelp")]
        public Script Script
        {
            get { return MyScriptFile; }
            set
            {
                // Assigning an equal script raises no change notification.
                if (MyScriptFile != value)
                {
                    MyScriptFile = value;
                    GlobalChange.ChangeValue(this, "Script");
                }
            }
        }

        /// <summary>
        /// Named as a string in the Requires list of Source's Editable attribute, so renaming it
        /// means updating that list too.
        /// </summary>
        public bool SourceExists { get { return MySource != null && System.IO.File.Exists(MySource); } }

        #region ILibraryItem Members

        [Editable]
        public LinkFileTypes LinkFile
        {
            get { return MyLinkFile; }
            set { MyLinkFile = value; }
        }

        [Editable(ReadOnly = true, Requires = new string[] { "SourceExists" })]
        public string Source
        {
            get { return MySource; }
            set { MySource = value; }
        }

        #endregion

        #region ILibraryItem Members

        public LibraryItemTypes Type { get { return LibraryItemTypes.ScriptFile; } }

        public ILibraryItem Duplicate() { return new ScriptFile(this); }

        public HCSize DefaultSize { get { return new HCSize(100, 100); } }

        public object Value
        {
            get { return MyScriptFile; }
            // Unlike the Script setter, this does no equality check and raises no GlobalChange. A
            // value of another type makes the cast throw.
            set { MyScriptFile = (Script)value; }
        }

        public void Dispose() { }

        #endregion

        #region ILibraryItem Members

        /// <summary>
        /// Example: with Name "a", folder "f", no source and External link, this produces a
        /// tab-indented `&lt;ScriptFile name="a" folder="f" /&gt;` ending in "\r\n". Attribute
        /// values go through AttEncode, and the enum name is written as-is for the case-insensitive
        /// parse in the constructor.
        /// </summary>
        public string ToXml(string Name)
        {
            HCStringBuilder Builder = new HCStringBuilder();
            Builder.Append("\t\t<ScriptFile name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(MyFolder)) Builder.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            if (!string.IsNullOrEmpty(MySource)) Builder.Append(" source=\"" + Tools.AttEncode(MySource) + "\"");
            if (LinkFile != LinkFileTypes.External) Builder.Append(" linkfile=\"" + MyLinkFile.ToString() + "\"");
            Builder.Append(" />\r\n");
            return Builder.ToString();
        }

        public HCImage GetEditorImage() { return ImageManager.Get("Script"); }
        public LangText GetEditorName() { return new LangText("~" + GetType().Name); }

        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            // Example: Name "Intro" with ScriptId "s1" becomes "Intro", a line break, then "s1" in
            // quotes. A null Name still yields a non-null string here, because concatenating null
            // with a string gives the string.
            if (!string.IsNullOrEmpty(ScriptId))
                Name += "\r\n\"" + ScriptId + "\"";
            if (Name != null)
                Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + 4, Box.Top, Box.Width - 4, Box.Height));
        }

        public string SortName { get { return null; } }

        #endregion
    }
}
