/*
 * Describes a web page item for the animation library: a URL, whether it shows scrollbars and
 * whether it preloads, filed under an optional folder. An instance is built empty, from a parsed
 * XML node, or by copying another Page. ToXml writes the same attribute names back and skips empty
 * or false values, so a saved node reloads into equal settings. The editable setters raise
 * GlobalChange notices only on a real change, while the constructors set fields directly without
 * notices. RenderPreview draws a small page icon, with a scrollbar strip when scrollbars are on,
 * and the name beside it.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
   public class Page : ILibraryItem, IEditableObject
   {
       private string MyFolder;
       private string MyUrl;
       private bool MyShowScrollbars;
       private bool MyPreload;

       public Page()
		{			
		}
		public Page(XmlNode N)
		{
			if(N["folder"]!=null) {MyFolder=N["folder"].Value;}
			if(N["url"]!=null) {MyUrl=N["url"].Value;}
			// Convert.ToBoolean accepts "True" or "False" in any letter case, which matches what
			// ToXml writes. Any other text throws FormatException.
			if(N["showscrollbars"]!=null) {MyShowScrollbars=Convert.ToBoolean(N["showscrollbars"].Value);}
			if(N["preload"]!=null) {MyPreload=Convert.ToBoolean(N["preload"].Value);}
		}
		public Page(Page NewPage)
		{
			MyUrl=NewPage.Url;
			MyShowScrollbars=NewPage.ShowScrollbars;
			MyPreload=NewPage.Preload;
			MyFolder=NewPage.Folder;
		}
        public double GetEditorImageRatio() { return 1; }
        public bool HasScriptId { get { return true; } }
        public bool HasVerticalText { get { return false; } }
        public bool HasWebPage { get { return true; } }
        public bool HasOuterBorder { get { return false; } }
        public int RotateDivision { get { return 360; } }
        public bool AllowInTimeline { get { return false; } }
        public bool AllowReload { get { return false; } }
        public bool AllowRename { get { return true; } }
        public bool AllowSave { get { return false; } }
        public bool AllowInMovie { get { return true; } }
        public bool AllowConvertToImage { get { return false; } }
        public bool ContainsImages { get { return false; } }
        public bool ContainsImage(string Image) { return false; }
        public bool AllowFlip { get { return false; } }
        public bool AllowSkew { get { return false; } }
        public bool AllowEdit { get { return false; } }
		public string Folder { get { return MyFolder; } set { MyFolder=value; } }
		public LibraryItemTypes Type { get { return LibraryItemTypes.Page; } }
        public ILibraryItem Duplicate() { return new Page(this); }
        public HCSize DefaultSize { get { return new HCSize(250, 250); } }
        [Editable(Help = "~UrlHelp")]
        public string Url { get { return MyUrl; } set { if (MyUrl != value) { MyUrl = value; GlobalChange.ChangeValue(this, "Url"); } } }
        [Editable(Help = "~ShowScrollbarsHelp")]
        public bool ShowScrollbars { get { return MyShowScrollbars; } set { if (MyShowScrollbars != value) { MyShowScrollbars = value; GlobalChange.ChangeValue(this, "ShowScrollbars"); } } }
        [Editable(Help = "~PreloadHelp")]
        public bool Preload { get { return MyPreload; } set { if (MyPreload != value) { MyPreload = value; GlobalChange.ChangeValue(this, "Preload"); } } }
		/// <summary>
		/// A Page carries no payload value: reads return null and writes are ignored.
		/// </summary>
		public object Value { get { return null; } set { } }
		public void Dispose()
		{
			//currently there is nothing to do in dispose
		}
		public HCImage GetEditorImage()
		{
            return ImageManager.Get("Page");
		}
		public LangText GetEditorName()
		{
            // The key comes from the runtime type name, so this gives "~Page" here and a subclass
            // would get its own key.
            return new LangText("~" + GetType().Name);
		}
		public string ToXml(string Name)
		{
			HCStringBuilder MyXml=new HCStringBuilder();
			MyXml.Append("\t\t<Page name=\""+Tools.AttEncode(Name)+"\"");
			if(!string.IsNullOrEmpty(MyFolder))
			{
				MyXml.Append(" folder=\""+Tools.AttEncode(MyFolder)+"\"");
			}
            if (!string.IsNullOrEmpty(Url)) { MyXml.Append(" url=\""+Tools.AttEncode(MyUrl)+"\"");}
            // Only true is written, and a missing attribute loads as false. A bool formats as
            // "True", which the XML constructor parses back.
            if (ShowScrollbars) { MyXml.Append(" showscrollbars=\"" + ShowScrollbars + "\""); }
            if (Preload) { MyXml.Append(" preload=\"" + Preload + "\""); }
			MyXml.Append(" />\r\n");
			return MyXml.ToString();
		}
        public string SortName { get { return null; } }
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            // The preview square is Box.Height-2 on each side, and the shadow sits 2 pixels right
            // of and below the white face. For example, a box 20 high gives an 18-pixel square at
            // Left+1 with its shadow at Left+3.
            Canvas.FillRectangle(ArtColors.ShadowBrush, new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
            HCRectangle Rec = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            Canvas.FillRectangle(HCBrush.White, Rec);
            if (ShowScrollbars) { Canvas.FillRectangle(HCBrush.DarkGray, new HCRectangle(Rec.Right - 4, Rec.Top, 4, Rec.Height)); }
            // With scrollbars on, the globe area is 4 pixels narrower so it stays clear of the
            // 4-pixel dark strip at the right edge.
            if (ShowScrollbars) { Art.DrawImageInCentre(Canvas, ImageManager.Get("Earth"), new HCRectangle(Rec.Left + 3, Rec.Top + 3, Rec.Width - 10, Rec.Height - 6)); }
            else { Art.DrawImageInCentre(Canvas, ImageManager.Get("Earth"), new HCRectangle(Rec.Left + 3, Rec.Top + 3, Rec.Width - 6, Rec.Height - 6)); }
            // The text starts to the right of the square, Box.Height+4 pixels from the box's left
            // edge, and its width shrinks by the same amount.
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }
    }
}
