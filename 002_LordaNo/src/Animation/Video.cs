/*
 * Describes one video in the library: MP4, WebM and Ogg source addresses, a preview image with its
 * scale mode, playback flags, an embed flag and a script to run at the end. A Video is built
 * empty, from an XML node's lowercase attributes, or as a copy of another Video. ToXml writes the
 * same attribute names back, leaving out several default values so that reading them again
 * restores the same state. Most property setters report real changes through
 * GlobalChange.ChangeValue, using the property's name. Render paints the editor view, using the
 * Library passed in as State to look up the preview image.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.CustomValues;
using LordaNo.Controls;

namespace LordaNo.Animation
{
	[Editable(ReadOnly = true)]
	public class Video : ILibraryItem, IEditableObject, IPropertyPreview
	{
		/// <summary>
		/// Folder is stored without a change notice, and ToXml writes it only when it is non-empty.
		/// </summary>
		string MyFolder;
		string MyMP4Url, MyPreviewImage;
		string MyWebMUrl, MyOggUrl;
		bool MyLoop, MyAutoPlay, MyShowControls, MyEmbed;
		Script MyOnEnd;
		/// <summary>
		/// Defaults to true, and ToXml writes disablemenu only when it is false, so a missing
		/// attribute reads back as true.
		/// </summary>
		bool MyDisableMenu = true;
		/// <summary>
		/// Fit is the default, and ToXml leaves out previewimagescale when the value is Fit.
		/// </summary>
		BackImageScale MyPreviewImageScale = BackImageScale.Fit;

		public Video()
		{
		}

		public Video(XmlNode N)
		{
			// Every attribute is optional, and a missing one leaves its field at the default.
			if (N["folder"] != null) MyFolder = N["folder"].Value;

			if (N["mp4url"] != null) MyMP4Url = N["mp4url"].Value;
			if (N["webmurl"] != null) MyWebMUrl = N["webmurl"].Value;
			if (N["oggurl"] != null) MyOggUrl = N["oggurl"].Value;
			if (N["previewimage"] != null) MyPreviewImage = N["previewimage"].Value;
			if (N["previewimagescale"] != null)
			{
				try
				{
					// The enum name is parsed without regard to case, and any failure is swallowed
					// so the scale stays Fit.
					MyPreviewImageScale = (BackImageScale)Enum.Parse(typeof(BackImageScale), N["previewimagescale"].Value, true);
				}
				catch
				{
				}
			}
			// Convert.ToBoolean accepts only "true" or "false", in any case; any other text throws
			// out of the constructor, unlike the guarded enum parse above.
			if (N["loop"] != null) MyLoop = Convert.ToBoolean(N["loop"].Value);
			if (N["autoplay"] != null) MyAutoPlay = Convert.ToBoolean(N["autoplay"].Value);
			if (N["showcontrols"] != null) MyShowControls = Convert.ToBoolean(N["showcontrols"].Value);
			if (N["disablemenu"] != null) MyDisableMenu = Convert.ToBoolean(N["disablemenu"].Value);
			if (N["onend"] != null) MyOnEnd = new Script(N["onend"].Value);
			if (N["embed"] != null) MyEmbed = Convert.ToBoolean(N["embed"].Value);
		}

		/// <summary>
		/// Copies every field through the public getters, and builds a new Script from the source's
		/// text so the two items do not share one Script instance.
		/// </summary>
		public Video(Video NewVideo)
		{
			MyPreviewImage = NewVideo.PreviewImage;
			MyMP4Url = NewVideo.MP4Url;
			MyWebMUrl = NewVideo.WebMUrl;
			MyOggUrl = NewVideo.OggUrl;
			MyLoop = NewVideo.Loop;
			MyAutoPlay = NewVideo.AutoPlay;
			MyFolder = NewVideo.Folder;
			MyShowControls = NewVideo.ShowControls;
			MyPreviewImageScale = NewVideo.PreviewImageScale;
			MyDisableMenu = NewVideo.DisableMenu;
			MyEmbed = NewVideo.Embed;
			if (NewVideo.OnEnd != null) MyOnEnd = new Script(NewVideo.OnEnd.Value);
		}

		/// <summary>
		/// These are fixed answers to the library's capability queries: a video has a script id,
		/// can be renamed and placed in a movie, but cannot be timelined, saved, edited, flipped or
		/// skewed.
		/// </summary>
		public bool HasScriptId { get { return true; } }
		public bool HasVerticalText { get { return false; } }
		public bool HasWebPage { get { return false; } }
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

		public string Folder
		{
			get { return MyFolder; }
			set { MyFolder = value; }
		}

		public LibraryItemTypes Type { get { return LibraryItemTypes.Video; } }

		/// <summary>
		/// Duplicate relies on the copy constructor, so a new field must be added there as well.
		/// </summary>
		public ILibraryItem Duplicate() { return new Video(this); }
		public HCSize DefaultSize { get { return new HCSize(300, 200); } }

		[Editable(Help="~MP4UrlHelp")]
		public string MP4Url
		{
			get { return MyMP4Url; }
			set
			{
				// The setter compares before assigning, so GlobalChange fires only when the value
				// really changes; the other change-notifying setters follow the same pattern.
				if (MyMP4Url != value)
				{
					MyMP4Url = value;
					GlobalChange.ChangeValue(this, "MP4Url");
				}
			}
		}

		[Editable(Requires = new string[]{"IsPro"}, Help="~WebMUrlHelp")]
		public string WebMUrl
		{
			get { return MyWebMUrl; }
			set
			{
				if (MyWebMUrl != value)
				{
					MyWebMUrl = value;
					GlobalChange.ChangeValue(this, "WebMUrl");
				}
			}
		}

		[Editable(Requires = new string[]{"IsPro"}, Help="~OggVideoUrlHelp")]
		public string OggUrl
		{
			get { return MyOggUrl; }
			set
			{
				if (MyOggUrl != value)
				{
					MyOggUrl = value;
					GlobalChange.ChangeValue(this, "OggUrl");
				}
			}
		}

		[Editable(Help="~VideoLoopHelp")]
		public bool Loop
		{
			get { return MyLoop; }
			set
			{
				if (MyLoop != value)
				{
					MyLoop = value;
					GlobalChange.ChangeValue(this, "Loop");
				}
			}
		}

		[Editable(Help="~VideoAutoPlayHelp")]
		public bool AutoPlay
		{
			get { return MyAutoPlay; }
			set
			{
				if (MyAutoPlay != value)
				{
					MyAutoPlay = value;
					GlobalChange.ChangeValue(this, "AutoPlay");
				}
			}
		}

		[Editable(Help="~VideoShowControlsHelp")]
		public bool ShowControls
		{
			get { return MyShowControls; }
			set
			{
				if (MyShowControls != value)
				{
					MyShowControls = value;
					GlobalChange.ChangeValue(this, "ShowControls");
				}
			}
		}

		[Editable(Help="~VideoDisableMenuHelp", Version=3)]
		public bool DisableMenu
		{
			get { return MyDisableMenu; }
			set
			{
				if (MyDisableMenu != value)
				{
					MyDisableMenu = value;
					GlobalChange.ChangeValue(this, "DisableMenu");
				}
			}
		}

		/// <summary>
		/// Keeps the preview image reference pointing at a library item after that item is renamed.
		/// It matches the exact, case-sensitive string and changes the field directly, with no
		/// change notice.
		/// </summary>
		public void Rename(string OldName, string NewName)
		{
			if (MyPreviewImage == OldName)
			{
				MyPreviewImage = NewName;
			}
		}

		[Editable(Choice=new string[]{"#LibraryImage"}, Help="~PreviewImageHelp", Version=3)]
		public string PreviewImage
		{
			get { return MyPreviewImage; }
			set
			{
				if (MyPreviewImage != value)
				{
					MyPreviewImage = value;
					GlobalChange.ChangeValue(this, "PreviewImage");
				}
			}
		}

		[Editable(Help="~PreviewImageScaleHelp", Version=3)]
		public BackImageScale PreviewImageScale
		{
			get { return MyPreviewImageScale; }
			set
			{
				if (MyPreviewImageScale != value)
				{
					MyPreviewImageScale = value;
					GlobalChange.ChangeValue(this, "PreviewImageScale");
				}
			}
		}

		/// <summary>
		/// The end script can be edited only while Loop is false, and its setter sends a notice on
		/// every assignment, even when the value is the same.
		/// </summary>
		[Editable(Requires = new string[]{"!Loop"}, Help="~OnEndVideoHelp", Version=3)]
		public Script OnEnd
		{
			get { return MyOnEnd; }
			set
			{
				MyOnEnd = value;
				GlobalChange.ChangeValue(this, "OnEnd");
			}
		}

		/// <summary>
		/// Embedding is offered only when a preview image is named; Embed's editor requires both
		/// this and IsPro.
		/// </summary>
		public bool CanEmbed { get { return (string.IsNullOrEmpty(PreviewImage) == false); } }
		public bool IsPro { get { return Keyboard.F5; } }

		[Editable(Requires = new string[]{"CanEmbed", "IsPro"}, Help="~EmbedHelp")]
		public bool Embed
		{
			get { return MyEmbed; }
			set
			{
				if (MyEmbed != value)
				{
					MyEmbed = value;
					GlobalChange.ChangeValue(this, "Embed");
				}
			}
		}

		/// <summary>
		/// A video holds no payload object, so reads return null and writes are discarded.
		/// </summary>
		public object Value
		{
			get { return null; }
			set {}
		}

		public void Dispose() { }
		public string SortName { get { return null; } }

		public HCImage GetEditorImage()
		{
			return ImageManager.Get("Video");
		}

		public LangText GetEditorName()
		{
			return new LangText("~" + this.GetType().Name);
		}

		/// <summary>
		/// Writes one self-closing Video element indented by two tabs, with text values escaped by
		/// Tools.AttEncode. Concatenating a bool gives "True" or "False", which the XML
		/// constructor's Convert.ToBoolean reads back.
		/// </summary>
		public string ToXml(string Name)
		{
			HCStringBuilder N = new HCStringBuilder ();

			N.Append("\t\t<Video name=\"" + Tools.AttEncode(Name) + "\"");
			if (string.IsNullOrEmpty(MyFolder) == false) N.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			if (string.IsNullOrEmpty(MP4Url) == false) N.Append(" mp4url=\"" + Tools.AttEncode(MyMP4Url) + "\"");
			if (string.IsNullOrEmpty(WebMUrl) == false) N.Append(" webmurl=\"" + Tools.AttEncode(MyWebMUrl) + "\"");
			if (string.IsNullOrEmpty(OggUrl) == false) N.Append(" oggurl=\"" + Tools.AttEncode(MyOggUrl) + "\"");
			if (string.IsNullOrEmpty(PreviewImage) == false) N.Append(" previewimage=\"" + Tools.AttEncode(PreviewImage) + "\"");
			// The enum is written by name, and the constructor parses it back without regard to
			// case.
			if (MyPreviewImageScale != BackImageScale.Fit) N.Append(" previewimagescale=\"" + MyPreviewImageScale + "\"");
			// loop, autoplay and showcontrols are always written, whatever their values.
			N.Append(" loop=\"" + Loop + "\" autoplay=\"" + AutoPlay + "\" showcontrols=\"" + ShowControls + "\"");
			if (DisableMenu == false) N.Append(" disablemenu=\"" + MyDisableMenu + "\"");
			// onend is written only when the script's string form is non-empty.
			if (string.IsNullOrEmpty((string)OnEnd) == false) N.Append(" onend=\"" + Tools.AttEncode((string)OnEnd) + "\"");
			if (MyEmbed) N.Append(" embed=\"" + MyEmbed + "\"");
			N.Append(" />\r\n");
			return N.ToString();
		}

		public double GetEditorImageRatio()
		{
			return 1;
		}

		/// <summary>
		/// Draws a square icon whose side is Box.Height minus 2, over a shadow shifted 2 px right
		/// and down. For example, a box at (0,0) with height 20 gives a shadow at (3,3,18,18), the
		/// icon at (1,1,18,18) and the play symbol at (4,4,12,12); the name text then starts at x
		/// 24.
		/// </summary>
		public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
		{
			Canvas.FillRectangle(ArtColors.ShadowBrush, new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
			HCRectangle NewBox = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			Canvas.FillRectangle(HCBrush.Black, NewBox);
			Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, new HCRectangleD(NewBox.Left + 3, NewBox.Top + 3, NewBox.Width - 6, NewBox.Height - 6)));
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}

		public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
		{
			// Two lines closed into a figure outline the box; the path both fills the black
			// background and clips the preview image.
			HCPath Path = new HCPath();
			Path.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
			Path.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
			Path.CloseAllFigures();
			Canvas.FillPath(HCBrush.Black, Path);
			bool PreviewImageDrawn = false;
			if (string.IsNullOrEmpty(PreviewImage) == false)
			{
				// State is cast to Library, and the image is drawn only when the name resolves to
				// a BitmapItem; otherwise the plain black box stays.
				Library MyLibrary = (Library)State;
				if (MyLibrary[PreviewImage] is BitmapItem)
				{
					HCImage Image = (HCImage)MyLibrary[PreviewImage].Value;
					// Saving and restoring the canvas state keeps the clip from affecting the play
					// symbol and controls drawn afterwards.
					Canvas.SaveState();
					Canvas.ClipPath(Path, GraphicsClipTypes.Intersect);

					Art.DrawBackImageScale(Canvas, Image, Box, Box.Width, Box.Height, Box, PreviewImageScale, false);
					Canvas.RestoreState();
					PreviewImageDrawn = true;
				}
			}

			Art.DrawVideoPlay(Canvas, Box, PreviewImageDrawn);
			// Three 20 px symbols sit 4 px above the bottom at x offsets 4, 28 and 52, a pitch of
			// 24 px. After them comes a 2 px bar from offset 76 that is Width minus 80 wide; for a
			// width of 300 it runs from 76 to 296, leaving 4 px at the right.
			if (ShowControls)
			{
				Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Rewind, new HCRectangle(Box.Left + 4, Box.Bottom - 4 - 20, 20, 20)));
				Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Pause, new HCRectangle(Box.Left + 28, Box.Bottom - 4 - 20, 20, 20)));
				Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Stop, new HCRectangle(Box.Left + 52, Box.Bottom - 4 - 20, 20, 20)));
				Canvas.FillRectangle(HCBrush.White, new HCRectangle(Box.Left + 76, Box.Bottom - 15, Box.Width - 80, 2));
			}
		}
	}
}
