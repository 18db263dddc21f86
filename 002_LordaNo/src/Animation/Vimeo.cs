/*
 * Describes a Vimeo video in the library as a video id plus loop and autoplay flags. An item is
 * built empty, from an XML node's folder, videoid, loop and autoplay attributes, or as a copy made
 * by Duplicate, and ToXml writes those attributes back. Setters other than Folder report real
 * changes through GlobalChange.ChangeValue. Render draws a black placeholder with a scaled logo, a
 * play symbol and a fixed row of controls.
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
	public class Vimeo : ILibraryItem, IEditableObject, IPropertyPreview
	{
		/// <summary>
		/// Folder is stored without a change notice, and ToXml writes it only when it is non-empty.
		/// </summary>
		string MyFolder;
		string MyVideoId;
		bool MyLoop, MyAutoPlay;

		public Vimeo()
		{
		}

		public Vimeo(XmlNode N)
		{
			// A missing attribute leaves its default (null or false); loop or autoplay text other
			// than true or false makes Convert.ToBoolean throw.
			if (N["folder"] != null) MyFolder = N["folder"].Value;

			if (N["videoid"] != null) MyVideoId = N["videoid"].Value;
			if (N["loop"] != null) MyLoop = Convert.ToBoolean(N["loop"].Value);
			if (N["autoplay"] != null) MyAutoPlay = Convert.ToBoolean(N["autoplay"].Value);
		}

		public Vimeo(Vimeo NewVimeo)
		{
			// Every field is copied through its getter, so Duplicate gives an item that stands
			// alone.
			MyVideoId = NewVimeo.VideoId;
			MyLoop = NewVimeo.Loop;
			MyAutoPlay = NewVimeo.AutoPlay;
			MyFolder = NewVimeo.Folder;
		}

		/// <summary>
		/// These capability answers match Video's except HasWebPage, which is true here.
		/// </summary>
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

		public string Folder
		{
			get { return MyFolder; }
			set { MyFolder = value; }
		}

		public LibraryItemTypes Type { get { return LibraryItemTypes.Vimeo; } }

		public ILibraryItem Duplicate() { return new Vimeo(this); }
		public HCSize DefaultSize { get { return new HCSize(300, 200); } }

		[Editable(Help="~VideoIdHelp")]
		public string VideoId
		{
			get { return MyVideoId; }
			set
			{
				// The value is compared first, so the notice fires only on a real change.
				if (MyVideoId != value)
				{
					MyVideoId = value;
					// The change notice uses the property name "VideoId".
					GlobalChange.ChangeValue(this, "VideoId");
				}
			}
		}

		[Editable(Help="~VimeoLoopHelp")]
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

		[Editable(Help="~VimeoAutoPlayHelp")]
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

		/// <summary>
		/// No payload object is held: reads return null and writes are ignored.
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
			return ImageManager.Get("Vimeo");
		}

		public LangText GetEditorName()
		{
			return new LangText("~" + this.GetType().Name);
		}

		/// <summary>
		/// folder and videoid are written only when non-empty, while loop and autoplay are always
		/// written as "True" or "False".
		/// </summary>
		public string ToXml(string Name)
		{
			HCStringBuilder N = new HCStringBuilder ();

			N.Append("\t\t<Vimeo name=\"" + Tools.AttEncode(Name) + "\"");
			if (string.IsNullOrEmpty(MyFolder) == false) N.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			if (string.IsNullOrEmpty(VideoId) == false) N.Append(" videoid=\"" + Tools.AttEncode(MyVideoId) + "\"");
			N.Append(" loop=\"" + Loop + "\" autoplay=\"" + AutoPlay + "\"");
			N.Append(" />\r\n");
			return N.ToString();
		}

		public double GetEditorImageRatio()
		{
			return 1;
		}

		/// <summary>
		/// Uses the same icon, shadow and name layout as Video's preview.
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
			HCPath Path = new HCPath();
			Path.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
			Path.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
			Path.CloseAllFigures();
			Canvas.FillPath(HCBrush.Black, Path);

			// The logo block starts at 64 px and shrinks to fit the box with a 4 px margin, but
			// never below 4. For example, a 300x200 box keeps 64, a 300x40 box gives 36, and a 6x6
			// box gives 2, raised to 4.
			int YTSize = 64;
			if (YTSize > Box.Width - 4) YTSize = Box.Width - 4;
			if (YTSize > Box.Height - 4) YTSize = Box.Height - 4;
			if (YTSize < 4) YTSize = 4;

			// The logo and play symbol are each half of the block, placed side by side and lowered
			// by a quarter block so the pair sits centred. For a 300x200 box at the origin, the
			// block starts at (118,68), so the logo is at (118,84,32,32) and the play symbol at
			// (150,84,32,32).
			Canvas.DrawImage(ImageManager.Get("Vimeo"), Box.Left + (Box.Width - YTSize) / 2, Box.Top + (Box.Height - YTSize) / 2 + YTSize / 4, YTSize / 2, YTSize / 2);
			Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, new HCRectangle(Box.Left + (Box.Width - YTSize) / 2 + YTSize / 2, Box.Top + (Box.Height - YTSize) / 2 + YTSize / 4, YTSize / 2, YTSize / 2)));
			// The controls row is drawn whatever the flags are, at the same offsets that Video
			// uses when ShowControls is set.
			Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Rewind, new HCRectangle(Box.Left + 4, Box.Bottom - 4 - 20, 20, 20)));
			Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Pause, new HCRectangle(Box.Left + 28, Box.Bottom - 4 - 20, 20, 20)));
			Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Stop, new HCRectangle(Box.Left + 52, Box.Bottom - 4 - 20, 20, 20)));
			Canvas.FillRectangle(HCBrush.White, new HCRectangle(Box.Left + 76, Box.Bottom - 15, Box.Width - 80, 2));
		}
	}
}
