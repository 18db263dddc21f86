/*
 * Holds the settings for an embedded video library item: a video id, loop, autoplay and
 * show-controls flags, and a folder. The XML constructor and ToXml use the same keys, so ToXml
 * output can be read back by that constructor, except for the name. Setters that change a value
 * report the property name through GlobalChange.ChangeValue. Duplicate copies the item through the
 * copy constructor. RenderPreview draws a small list entry, Render draws a placeholder player, and
 * the fixed capability properties tell the editor which operations this item allows.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.CustomValues;
using LordaNo.Controls;

namespace LordaNo.Animation
{
	[Editable(ReadOnly=true)]
	public class YouTube : ILibraryItem, IEditableObject, IPropertyPreview
	{
		public string Folder { get { return MyFolder; } set { MyFolder = value; } }
		private string MyFolder;

		public LibraryItemTypes Type { get { return LibraryItemTypes.YouTube; } }
		public ILibraryItem Duplicate() { return new YouTube(this); }
		public HCSize DefaultSize { get { return new HCSize(300, 200); } }

		[Editable(Help="~VideoIdHelp")]
		public string VideoId { get { return MyVideoId; } set { if (MyVideoId != value) { MyVideoId = value; GlobalChange.ChangeValue(this, "VideoId"); } } }
		private string MyVideoId;

		[Editable(Help="~YouTubeLoopHelp")]
		public bool Loop { get { return MyLoop; } set { if (MyLoop != value) { MyLoop = value; GlobalChange.ChangeValue(this, "Loop"); } } }
		private bool MyLoop;

		[Editable(Help="~YouTubeAutoPlayHelp")]
		public bool AutoPlay { get { return MyAutoPlay; } set { if (MyAutoPlay != value) { MyAutoPlay = value; GlobalChange.ChangeValue(this, "AutoPlay"); } } }
		private bool MyAutoPlay;

		[Editable(Help="~ShowControlsHelp")]
		public bool ShowControls { get { return MyShowControls; } set { if (MyShowControls != value) { MyShowControls = value; GlobalChange.ChangeValue(this, "ShowControls"); } } }
		/// <summary>
		/// Defaults to true, so an XML node without a showcontrols key still shows the controls.
		/// </summary>
		private bool MyShowControls = true;

		public object Value { get { return null; } set { } }

		public YouTube() { }

		public void Dispose() { }

		public string SortName { get { return null; } }

		public HCImage GetEditorImage()
		{
			return ImageManager.Get("YouTube");
		}

		public LangText GetEditorName() { return new LangText("~" + this.GetType().Name); }

		public YouTube(XmlNode N)
		{
			if (N["folder"] != null) MyFolder = N["folder"].Value;
			if (N["videoid"] != null) MyVideoId = N["videoid"].Value;
			// Convert.ToBoolean accepts "True" or "False" in any case, which matches what ToXml
			// writes. Any other text throws a FormatException out of this constructor.
			if (N["loop"] != null) MyLoop = Convert.ToBoolean(N["loop"].Value);
			if (N["autoplay"] != null) MyAutoPlay = Convert.ToBoolean(N["autoplay"].Value);
			if (N["showcontrols"] != null) MyShowControls = Convert.ToBoolean(N["showcontrols"].Value);
		}

		public YouTube(YouTube NewYouTube)
		{
			MyVideoId = NewYouTube.VideoId;
			MyLoop = NewYouTube.Loop;
			MyAutoPlay = NewYouTube.AutoPlay;
			MyShowControls = NewYouTube.ShowControls;
			MyFolder = NewYouTube.Folder;
		}

		public string ToXml(string Name)
		{
			HCStringBuilder S = new HCStringBuilder();
			S.Append("\t\t<YouTube name=\"" + Tools.AttEncode(Name) + "\"");
			if (!string.IsNullOrEmpty(MyFolder)) S.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			// The emptiness test uses the untrimmed id, so a whitespace-only id such as "  " is
			// still written, as videoid="".
			if (!string.IsNullOrEmpty(VideoId)) S.Append(" videoid=\"" + Tools.AttEncode(MyVideoId.Trim()) + "\"");
			// The flags are always written because concatenating a bool gives "True" or "False".
			S.Append(" loop=\"" + Loop + "\" autoplay=\"" + AutoPlay + "\" showcontrols=\"" + ShowControls + "\"");
			S.Append(" />\r\n");
			return S.ToString();
		}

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
		public double GetEditorImageRatio() { return 1; }

		public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
		{
			// The icon is a square of side Box.Height-2, and its shadow sits two pixels lower and
			// to the right. Example: for a Box of 0,0,200,20 the shadow is at (3,3), the black
			// square is at (1,1), both are 18 px, the play symbol is 12 px at (4,4), and the text
			// starts at x=24 with width 176.
			Canvas.FillRectangle(ArtColors.ShadowBrush, new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
			HCRectangle B = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			Canvas.FillRectangle(HCBrush.Black, B);
			Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, new HCRectangleD(B.Left + 3, B.Top + 3, B.Width - 6, B.Height - 6)));
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}

		public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
		{
			// The two lines join into a figure through the four corners of Box, so closing it and
			// filling it paints the whole box black.
			HCPath P = new HCPath();
			P.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
			P.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
			P.CloseAllFigures();
			Canvas.FillPath(HCBrush.Black, P);
			// S is the size of the centred logo-and-play group: at most 64, at least 4 px inside
			// the width and height, and never below 4. Example: for a 100x50 box, S=46 and each
			// half-size symbol is 23 px. The logo is at left+27, the play symbol at left+50, and
			// both are at top+13, which centres them vertically.
			int S = 64;
			if (S > Box.Width - 4) S = Box.Width - 4;
			if (S > Box.Height - 4) S = Box.Height - 4;
			if (S < 4) S = 4;
			Canvas.DrawImage(ImageManager.Get("YouTube"), Box.Left + (Box.Width - S) / 2, Box.Top + (Box.Height - S) / 2 + S / 4, S / 2, S / 2);
			Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, new HCRectangle(Box.Left + (Box.Width - S) / 2 + S / 2, Box.Top + (Box.Height - S) / 2 + S / 4, S / 2, S / 2)));
			if (ShowControls)
			{
				// The three 20 px symbols sit 4 px above the bottom, 24 px apart. The 2 px bar
				// starts at left+76 and is Box.Width-80 wide, which leaves a 4 px right margin.
				Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Rewind, new HCRectangle(Box.Left + 4, Box.Bottom - 4 - 20, 20, 20)));
				Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.FastForward, new HCRectangle(Box.Left + 28, Box.Bottom - 4 - 20, 20, 20)));
				Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Loop, new HCRectangle(Box.Left + 52, Box.Bottom - 4 - 20, 20, 20)));
				Canvas.FillRectangle(HCBrush.White, new HCRectangle(Box.Left + 76, Box.Bottom - 15, Box.Width - 80, 2));
			}
		}
	}
}
