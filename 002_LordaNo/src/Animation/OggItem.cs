/*
 * Holds an Ogg sound as a raw byte array in the animation library, along with an optional folder
 * and the path of the file it came from. The capability properties mark it as saveable and
 * renamable but keep it out of timelines, movies, editing and image conversion. ToXml writes only
 * the name, folder and source attributes, never the bytes. Dispose drops the byte array and raises
 * OnDisposed, and Duplicate gives the copy its own clone of the bytes.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.IO;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
   public class OggItem : ILibraryItem, IEditableObject, IDisposable
   {
       private byte[] MySound;
       private string MyFolder;
       private string MySource;

       public OggItem(byte[] NewSound)
		{
			MySound=NewSound;
		}
		public OggItem(OggItem NewSound)
		{
			// The array is cloned so the copy and the source never share bytes. A source whose
			// Value is null, as after Dispose, makes this line throw.
			MySound=(byte[])((byte[])NewSound.Value).Clone();
			MyFolder=NewSound.Folder;
			MySource=NewSound.Source;
		}
		public event VObject OnDisposed;
        /// <summary>
        /// Reload is offered only while Source names a file that still exists on disk. A null or
        /// empty path short-circuits before File.Exists is called.
        /// </summary>
        public bool AllowReload { get { return !string.IsNullOrEmpty(Source) && File.Exists(Source); } }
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
		/// <summary>
		/// The comparison is by array reference. Assigning a different array with identical bytes
		/// still raises the change notice, while reassigning the same array does not.
		/// </summary>
		public byte[] Sound { get { return MySound; } set { if (MySound != value) { MySound = value; GlobalChange.ChangeValue(this, "Sound"); } } }
		public bool SourceExists { get { return MySource != null && File.Exists(MySource); } }
		[Editable(ReadOnly = true, Requires = new[] { "SourceExists", "!IsLink" })]
		public string Source { get { return MySource; } set { MySource = value; } }
		public LibraryItemTypes Type { get { return LibraryItemTypes.Ogg; } }
		public ILibraryItem Duplicate() { return new OggItem(this); }
		public HCSize DefaultSize { get { return new HCSize(100,100); } }
		/// <summary>
		/// Unlike Sound, this setter raises no GlobalChange notice, and a non-null value that is
		/// not a byte array throws on the cast.
		/// </summary>
		public object Value { get { return MySound; } set { MySound = (byte[])value; } }
		public void Dispose()
		{
			if(MySound!=null)
			{
				MySound=null;
			}
			if(OnDisposed!=null)
			{
				OnDisposed(this);
			}
		}
        public string ToXml(string Name)
		{
			HCStringBuilder MyXml=new HCStringBuilder();
			MyXml.Append("\t\t<Ogg name=\""+Tools.AttEncode(Name)+"\"");
			if(!string.IsNullOrEmpty(MyFolder))
			{
				MyXml.Append(" folder=\""+Tools.AttEncode(MyFolder)+"\"");
			}
			if(!string.IsNullOrEmpty(MySource))
			{
				MyXml.Append(" source=\""+Tools.AttEncode(MySource)+"\"");
			}
			MyXml.Append(" />\r\n");
			return MyXml.ToString();
		}
		public HCImage GetEditorImage()
		{
			return ImageManager.Get("Ogg");
		}
        public LangText GetEditorName() { return new LangText("~Ogg"); }
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            // For example, Name "Beep" with ScriptId "s1" becomes Beep, a line break, then "s1" in
            // quotes. A null Name with a ScriptId also becomes a non-null string here, so it is
            // still drawn.
            if (!string.IsNullOrEmpty(ScriptId)) { Name += "\r\n\"" + ScriptId + "\""; }
            if (Name != null) { Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + 4, Box.Top, Box.Width - 4, Box.Height)); }
        }
        /// <summary>
        /// This is reached only through an IDisposable reference. It clears the sound like the
        /// public Dispose but does not raise OnDisposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (MySound != null)
            {
                MySound = null;
            }
        }
        public string SortName { get { return null; } }
        public double GetEditorImageRatio()
        {
            return 0.2;
        }
    }
}
