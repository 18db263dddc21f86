/*
 * Represents a video entry in help: text, duration, keywords and an optional YouTube id, read from
 * XML or set directly. It takes part in search. When a YouTube id is set it acts as a button that
 * opens a modal player for the video and any playlist built with AddToPlaylist. AddToPlaylist
 * keeps Duration as the running total of every added video. Measure and Render do nothing, so both
 * heights stay 0.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using LordaNo.Forms;
using PeldeLia.Xml;
using PeldeLia.Languages;

namespace LordaNo.Help
{
	internal class HelpVideoData : IHelpPageItem
	{
		private int MyHeight = 0;
		private int MyPrintHeight = 0;
		private string MyText;
		private string MyDuration;
		private string MyKeywords;
		private string MyYouTube;
		private string MyPlaylist;
		private HCForm MyParent;
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(Int32.MaxValue, 0);
		private HCRectangle MyBounds = new HCRectangle();
		private int MySeconds = 0;

		public HelpVideoData(HCForm NewParent, XmlNode N)
		{
			MyParent = NewParent;

			if (N["maxversion"] != null)
			{
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (N["version"] != null)
			{
				MyVersion = new Version(N["version"].Value);
			}

			if (N["youtube"] != null)
			{
				MyYouTube = N["youtube"].Value;
			}

			if (N["duration"] != null)
			{
				MyDuration = N["duration"].Value;
			}

			if (N["keywords"] != null)
			{
				MyKeywords = N["keywords"].Value;
			}

			MyText = N.InnerText;
		}

		public HelpVideoData(HCForm NewParent, string NewText)
		{
			MyParent = NewParent;
			MyText = NewText;
		}

		public void AddToPlaylist(string VideoId, string NewDuration)
		{
			// On the first addition the entry's own duration is counted before the new one, so the
			// total covers this video too. Duration 3:20 plus 1:45 gives 200 + 105 = 305 seconds,
			// shown as 5:05.
			if (MySeconds == 0 && !String.IsNullOrEmpty(Duration))
			{
				AddDuration(Duration);
			}

			AddDuration(NewDuration);

			// Ids are joined with commas, with no comma before the first one.
			if (MyPlaylist != null) MyPlaylist += ",";
			MyPlaylist += VideoId;
		}

		private void AddDuration(string NewDuration)
		{
			string[] D = NewDuration.Split(':');

			// Only text with exactly one colon, read as minutes and seconds, is added. Anything
			// else adds nothing, though Duration is still rewritten from the current total.
			if (D.Length == 2)
			{
				MySeconds += Tools.ToInt(D[1]);
				MySeconds += Tools.ToInt(D[0]) * 60;
			}

			int Minutes = MySeconds / 60;
			MyDuration = Minutes.ToString() + ":" + String.Format("{0:00}", MySeconds - Minutes * 60);
		}

		public string BasicText { get { return Lang.Parse(MyText); } }

		public void GetSearchWords(Dictionary<string, int> NewWords)
		{
			// The raw text and keywords are parsed here, whereas Contains matches against the
			// result of Lang.Parse.
			HelpData.ParseSearchWords(NewWords, MyText);
			if (!String.IsNullOrEmpty(MyKeywords)) HelpData.ParseSearchWords(NewWords, MyKeywords);
		}

		public bool Contains(List<string> Words)
		{
			string T = Lang.Parse(MyText);

			if (T != null)
			{
				// The parsed text is lower-cased, but the keywords appended after it are not.
				T = Tools.StringToLower(T);

				if (!String.IsNullOrEmpty(MyKeywords))
				{
					T += " " + MyKeywords;
				}

				// A single word found as a substring is enough.
				for (int n = 0; n < Words.Count; n++)
				{
					if (T.IndexOf(Words[n]) > -1)
					{
						return true;
					}
				}
			}

			return false;
		}

		public bool ContainsAll(List<string> Words)
		{
			string T = Lang.Parse(MyText);

			// If the parsed text is null or Words is empty, the method returns true.
			if (T != null)
			{
				T = Tools.StringToLower(T);

				if (!String.IsNullOrEmpty(MyKeywords))
				{
					T += " " + MyKeywords;
				}

				for (int n = 0; n < Words.Count; n++)
				{
					if (T.IndexOf(Words[n]) == -1)
					{
						return false;
					}
				}
			}

			return true;
		}

		public Version Version { get { return MyVersion; } }
		public Version MaxVersion { get { return MyMaxVersion; } }

		public ClickableTypes Clickable
		{
			get
			{
				if (!String.IsNullOrEmpty(MyYouTube)) return ClickableTypes.Button;
				return ClickableTypes.None;
			}
		}

		/// <summary>
		/// Opens the player modally over the form given at construction, and always returns false.
		/// </summary>
		public bool Click(HCControl Parent, HCPoint P)
		{
			if (!String.IsNullOrEmpty(MyYouTube))
			{
				YouTubePlayer P2 = YouTubePlayer.Create(Text, YouTube, MyPlaylist);
				P2.ShowDialog(MyParent);
			}

			return false;
		}

		public HCRectangle Bounds { get { return MyBounds; } set { MyBounds = value; } }
		public string YouTube { get { return MyYouTube; } set { MyYouTube = value; } }
		public string Playlist { get { return MyPlaylist; } set { MyPlaylist = value; } }
		public string Text { get { return MyText; } set { MyText = value; } }
		public string Duration { get { return MyDuration; } set { MyDuration = value; } }
		public void Refresh() { }
		public int Height { get { return MyHeight; } }
		public int PrintHeight { get { return MyPrintHeight; } }
		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print) { }
		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search) { }
	}
}
