/*
 * Lays out a help page's video links as a grid of thumbnail tiles, each with a caption, and routes
 * clicks to the tile under the pointer. The constructor reads the list from an XML node and, when
 * asked, puts a combined "watch all" entry first whose playlist gathers every video. Measure and
 * Render work out the same column count from the same Width and Scale, so both must get equal
 * values for the heights to match the drawing. Render stores each tile's bounds on its
 * HelpVideoData only when not printing, and Click hit-tests those stored bounds, so clicks only
 * resolve after an on-screen Render.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	internal class HelpVideoListData : IHelpPageItem
	{
		private int MyHeight;
		private int MyPrintHeight;
		/// <summary>
		/// Lowest version the list reports; the constructor raises it to the "version" attribute
		/// and then to the highest version among its videos.
		/// </summary>
		private Version MyVersion = new Version(1, 0);
		/// <summary>
		/// With no "maxversion" attribute the upper limit is effectively unbounded.
		/// </summary>
		private Version MyMaxVersion = new Version(int.MaxValue, 0);

		private List<HelpVideoData> MyVideos = new List<HelpVideoData>();

		/// <summary>
		/// Unscaled size of one grid cell, including the 20-unit gap that Render trims off the
		/// right and bottom of each tile.
		/// </summary>
		HCSize VSize = new HCSize(230, 190);

		public HelpVideoListData()
		{
		}

		public HelpVideoListData(HCForm NewParent, XmlNode N)
		{
			if (N["maxversion"] != null)
			{
				MyMaxVersion = new Version(N["maxversion"].Value);
			}
			if (N["version"] != null)
			{
				MyVersion = new Version(N["version"].Value);
			}
			HelpVideoData WatchAll = null;
			HelpVideoData c = null;
			bool HasWatchAll = false;
			// The watch-all entry is added before any real video, so it always sits at index 0
			// while it exists.
			if (N["allowwatchall"] != null && Convert.ToBoolean(N["allowwatchall"].Value))
			{
				WatchAll = new HelpVideoData(NewParent, "~WatchAllVideos");
				MyVideos.Add(WatchAll);
				HasWatchAll = true;
			}
			for (XmlNode XN = N.FirstChild; XN != null; XN = XN.NextSibling)
			{
				if (XN.Name == "Video")
				{
					c = new HelpVideoData(NewParent, XN);
					if (c.Version > MyVersion)
					{
						// Make sure we put the highest version on the shown links
						MyVersion = c.Version;
					}
					MyVideos.Add(c);
					if (WatchAll != null)
					{
						// The first video's id becomes the watch-all entry's own id, so that tile
						// shows the first video's thumbnail.
						if (WatchAll.YouTube == null)
						{
							WatchAll.YouTube = c.YouTube;
						}
						WatchAll.AddToPlaylist(c.YouTube, c.Duration);
					}
				}
			}

			// Count includes the watch-all entry, so fewer than 3 means at most one real video;
			// index 0 is removed because that is where the entry was put.
			if (HasWatchAll && MyVideos.Count < 3)
			{
				// Need at least 2 videos to make it worthwhile
				MyVideos.RemoveAt(0);
			}
		}

		public int Count
		{
			get
			{
				return MyVideos.Count;
			}
		}

		public HelpVideoData this[int Index]
		{
			get
			{
				return MyVideos[Index];
			}
		}

		public void Add(HelpVideoData NewVideo)
		{
			MyVideos.Add(NewVideo);
		}

		#region IHelpPageItem Members

		public string BasicText
		{
			get
			{
				HCStringBuilder SB = new HCStringBuilder();
				for (int i = 0; i < MyVideos.Count; i++)
				{
					// Each video's text is preceded by a line break, so a non-empty result starts
					// with one.
					SB.Append("\r\n" + MyVideos[i].BasicText);
				}
				return SB.ToString();
			}
		}

		public void GetSearchWords(Dictionary<string, int> NewWords)
		{
			for (int i = 0; i < MyVideos.Count; i++)
			{
				MyVideos[i].GetSearchWords(NewWords);
			}
		}

		public bool Contains(List<string> Words)
		{
			for (int i = 0; i < MyVideos.Count; i++)
			{
				if (MyVideos[i].Contains(Words))
				{
					return true;
				}
			}
			return false;
		}

		public Version Version
		{
			get
			{
				return MyVersion;
			}
		}

		public Version MaxVersion
		{
			get
			{
				return MyMaxVersion;
			}
		}

		public ClickableTypes Clickable
		{
			get
			{
				return ClickableTypes.Grid;
			}
		}

		public bool Click(HCControl Parent, HCPoint P)
		{
			// Every tile whose stored bounds contain the point gets the click; the method reports
			// false whether or not one was hit.
			for (int i = 0; i < MyVideos.Count; i++)
			{
				if (MyVideos[i].Bounds.Contains(P))
				{
					MyVideos[i].Click(Parent, P);
				}
			}
			return false;
		}

		public void Refresh()
		{
		}

		public int Height
		{
			get
			{
				return MyHeight;
			}
		}

		public int PrintHeight
		{
			get
			{
				return MyPrintHeight;
			}
		}

		/// <summary>
		/// Example at Scale 1 and Width 700 with 7 videos: VSpace 20, cell 230x190, columns
		/// floor(720/230)=3, rows ceil(7/3)=3, so the height is 10+3*190-20=560. An empty list
		/// still takes 10.
		/// </summary>
		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
		{
			if (MyVideos.Count > 0)
			{
				int VSpace = (int)(20 * Scale);

				int VideoWidth = (int)(VSize.Width * Scale);
				int VideoHeight = (int)(VSize.Height * Scale);

				// The gap is added to the width because the last column needs no gap on its right;
				// at least one column is kept even when the width is narrower than a cell.
				int C = (int)Math.Floor((float)(Width + VSpace) / (float)VideoWidth);
				if (C == 0)
				{
					C = 1;
				}
				int HeightNeeded = (int)Math.Ceiling((float)MyVideos.Count / (float)C);
				if (Print)
				{
					// Subtracting VSpace drops the gap below the last row; the print and screen
					// heights are kept apart so measuring one leaves the other intact.
					MyPrintHeight = 10 + (HeightNeeded * VideoHeight) - VSpace;
				}
				else
				{
					MyHeight = 10 + (HeightNeeded * VideoHeight) - VSpace;
				}
			}
			else
			{
				if (Print)
				{
					MyPrintHeight = 10;
				}
				else
				{
					MyHeight = 10;
				}
			}
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
		{
			if (MyVideos.Count > 0)
			{
				int VSpace = (int)(20 * Scale);
				int VideoWidth = (int)(VSize.Width * Scale);
				int VideoHeight = (int)(VSize.Height * Scale);

				float ImageScale;
				int ImageWidth;
				int ImageHeight;

				// Same column count as Measure, so tiles wrap into the rows that Measure allowed
				// for.
				int C = (int)Math.Floor((float)(Width + VSpace) / (float)VideoWidth);
				if (C == 0)
				{
					C = 1;
				}
				int x = 0;
				int y = 0;
				HCRectangle Bounds;
				HCRectangle ImageBounds;
				HCRectangle TextBounds;
				HCImage Image;
				HelpVideoData CurrentVideo;
				HCFont LabelFont = Art.GetFont((double)(14f * Scale));
				string Text;
				for (int i = 0; i < MyVideos.Count; i++)
				{
					CurrentVideo = MyVideos[i];
					// Cells are VideoWidth by VideoHeight, and the drawn tile is smaller by VSpace
					// on both axes, which leaves the gap between tiles.
					Bounds = new HCRectangle(Left + (VideoWidth * x), Top + (VideoHeight * y), VideoWidth - VSpace, VideoHeight - VSpace);
					if (!Print)
					{
						// Print layout uses other coordinates, so only screen bounds are kept for
						// Click.
						CurrentVideo.Bounds = Bounds;
					}

					// The top three quarters of the tile hold the thumbnail and the bottom quarter
					// holds the caption.
					ImageBounds = new HCRectangle(Bounds.Left, Bounds.Top, Bounds.Width, (int)(Bounds.Height * 0.75));
					if (!string.IsNullOrEmpty(CurrentVideo.Playlist))
					{
						// Draw a second box behind it to represent a playlist
						Canvas.FillRectangle(HCBrush.DarkGray, new HCRectangle(ImageBounds.Left + 10, ImageBounds.Top + 10, ImageBounds.Width - 10, ImageBounds.Height - 11));
						Canvas.DrawRectangle(HCPen.Black, new HCRectangle(ImageBounds.Left + 10, ImageBounds.Top + 10, ImageBounds.Width - 10, ImageBounds.Height - 11));
						Canvas.FillRectangle(HCBrush.DarkGray, new HCRectangle(ImageBounds.Left + 5, ImageBounds.Top + 5, ImageBounds.Width - 10, ImageBounds.Height - 11));
						Canvas.DrawRectangle(HCPen.Black, new HCRectangle(ImageBounds.Left + 5, ImageBounds.Top + 5, ImageBounds.Width - 10, ImageBounds.Height - 11));
						// The thumbnail area shrinks by 10 so that the two offset boxes drawn
						// first stay visible behind it as a stack.
						ImageBounds = new HCRectangle(ImageBounds.Left, ImageBounds.Top, ImageBounds.Width - 10, ImageBounds.Height - 10);
					}

					TextBounds = new HCRectangle(Bounds.Left, Bounds.Top + (int)(Bounds.Height * 0.75), Bounds.Width, (int)(Bounds.Height * 0.25));

					Canvas.FillRectangle(HCBrush.Black, ImageBounds);
					Canvas.FillRectangle(HCBrush.LightGray, TextBounds);

					Image = GetYouTubeImage(CurrentVideo.YouTube);
					if (Image != null)
					{
						// The thumbnail is scaled to fill the width and centred vertically, with
						// clipping trimming any overflow. Example: a 480x360 image in a 210x127
						// area scales by 0.4375 to 210x157 and is offset by (127-157)/2=-15, so 15
						// pixels are clipped off both top and bottom.
						ImageScale = (float)ImageBounds.Width / (float)Image.Width;
						ImageWidth = (int)(ImageScale * Image.Width);
						ImageHeight = (int)(ImageScale * Image.Height);
						Canvas.SaveState();
						Canvas.ClipRectangle(ImageBounds, GraphicsClipTypes.Intersect);
						Canvas.DrawImage(Image, new HCRectangle(ImageBounds.Left + (ImageBounds.Width - ImageWidth) / 2, ImageBounds.Top + (ImageBounds.Height - ImageHeight) / 2, ImageWidth, ImageHeight));
						Canvas.RestoreState();
					}
					Art.DrawVideoPlay(Canvas, ImageBounds, true);

					int OutX = TextBounds.Left + 2;
					int OutY = TextBounds.Top + 2;

					Text = Lang.Parse(CurrentVideo.Text);
					if (!string.IsNullOrEmpty(CurrentVideo.Duration))
					{
						Text += " [" + CurrentVideo.Duration + "]";
					}

					HelpArt.DrawText(Canvas, Text, LabelFont, HCBrush.Black, TextBounds.Left + 2, TextBounds.Right - 2, ref OutX, ref OutY, Print, Search);
					// A video is marked as new when its version is at least the running program's
					// major.minor version; the badge straddles the tile's top-left corner.
					if (CurrentVideo.Version >= new Version(PeldeLia.Tools.Version.Major, PeldeLia.Tools.Version.Minor))
					{
						Art.DrawAddition(Canvas, Additions.New, new HCRectangle(Bounds.Left - (int)(10 * Scale), Bounds.Top - (int)(10 * Scale), (int)(20 * Scale), (int)(20 * Scale)));
					}
					// Tiles fill row by row: x counts columns and wraps to the next row once it
					// reaches C.
					x++;
					if (x == C)
					{
						x = 0;
						y++;
					}
				}
			}
		}
		#endregion

		private static HCImage GetYouTubeImage(string VideoId)
		{
			// Gets the video's thumbnail from YouTube's public image host by id and keeps it in
			// the image cache with no expiry.
			return ImageCache.GetImage("http://img.youtube.com/vi/" + VideoId + "/0.jpg", CacheTypes.Forever);
		}
	}
}
