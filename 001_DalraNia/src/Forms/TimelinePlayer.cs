/*
 * Plays a TimelineData movie in a dialog. A TimelineMoviePlayer draws into a holder control, and a
 * MovieControl bar at the bottom talks to it through events in both directions. The static Show
 * method reuses one shared window, assigns the movie (which sizes the window), then shows it
 * modally. Playback starts when the window is first shown and stops when it closes. Disposal
 * clears the shared reference so the next Show builds a new window.
 */
using System;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;

using LordaNo.Controls;
using LordaNo.Animation;
using LordaNo.AudioVideo;

using DalraNia.Controls;

namespace DalraNia.Forms {

	internal class TimelinePlayer : HCForm {

		TimelineMoviePlayer MyMovie;

		TimelineMoviePlayerHolder MyHolder = new TimelineMoviePlayerHolder();

		static TimelinePlayer MyPlayer;

		public TimelinePlayer() : base(true, false) {
			Icon = ImageManager.GetIconFromImage("Play");
			CenterParent();
			Version MyVersion = Tools.Version;
			Text = PeldeLia.Languages.Lang.Get("Timeline");
			Controls.Add(MyHolder);
			MyMovie = new TimelineMoviePlayer(MyHolder);
			MyHolder.Control = MyMovie;
			// The constructor only sets the bar's initial visibility; the Movie setter and
			// OnResize read this setting again each time.
			bool ShowMovieControls = SoftwareSettings.GetBoolean("ShowMovieControls", true);
			MyControls = new MovieControl();
			MyControls.ShowControls(PlayerState.Playing);
			MyControls.ShowSeconds = true;
			Controls.Add(MyControls);
			MyControls.OnPause += MyControls_OnPause;
			MyControls.OnResume += MyControls_OnResume;
			MyControls.OnRestart += MyControls_OnRestart;
			MyControls.Visible = ShowMovieControls;
			MyControls.OnSelectFrame += MyControls_OnSelectFrame;
			MyControls.OnFullscreen += MyControls_OnFullscreen;
			MyMovie.OnPlayingChanged += MyMovie_OnPlayingChanged;
			MyMovie.OnPositionChanged += MyMovie_OnPositionChanged;
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
		}

		void HippoSettings_OnLanguageChanged() {
			Text = Lang.Get("Timeline");
		}

		void HideControls() {
			MyMovie.HideControls();
		}

		void MyControls_OnFullscreen() {
			Rendering = false;
			Fullscreen = !Fullscreen;
			Rendering = true;
		}

		/// <summary>
		/// Seeking keeps the current state: a playing movie continues from the chosen frame, and a
		/// paused one stays paused there.
		/// </summary>
		void MyControls_OnSelectFrame(double Value) {
			if (MyMovie.IsPlaying) {
				MyMovie.GotoAndPlay(Value);
			} else {
				MyMovie.GotoAndStop(Value);
			}
		}

		void MyMovie_OnPositionChanged(int Value1, int Value2) {
			MyControls.SetPosition(Value1, Value2);
		}

		void MyMovie_OnPlayingChanged(bool Value) {
			MyControls.SetPlaying(Value);
		}

		void MyControls_OnRestart() {
			MyMovie.GotoAndPlay(0);
		}

		void MyControls_OnResume() {
			MyMovie.Resume();
		}

		void MyControls_OnPause() {
			MyMovie.Pause();
		}

		/// <summary>
		/// Assigning a movie picks a window size from its Scale. For VerticalDocument, a width of
		/// 800 gives a height of 600. For HorizontalDocument, a height of 600 gives a width of 800.
		/// When the bar is shown, ControlsHeight is added to the height.
		/// </summary>
		public TimelineData Movie {
			get { return MyMovie.Movie; }
			set {
				MyMovie.Movie = value;
				HCSize MySize = new HCSize(600, 400);
				MyControls.ShowDebug = false;
				if (!SoftwareSettings.GetBoolean("ShowMovieControls", true)) {
					MyControls.Visible = false;
					switch (MyMovie.Movie.Scale) {
						case MovieScale.VerticalDocument:
							MySize = new HCSize(MyMovie.Movie.Width, (int)(MyMovie.Movie.Width * 0.75));
							break;
						case MovieScale.HorizontalDocument:
							MySize = new HCSize((int)(MyMovie.Movie.Height / 0.75), MyMovie.Movie.Height);
							break;
						default:
							MySize = new HCSize(MyMovie.Movie.Width, MyMovie.Movie.Height);
							break;
					}
				} else {
					MyControls.Visible = true;
					switch (MyMovie.Movie.Scale) {
						case MovieScale.VerticalDocument:
							MySize = new HCSize(MyMovie.Movie.Width, (int)(MyMovie.Movie.Width * 0.75) + ControlsHeight);
							break;
						case MovieScale.HorizontalDocument:
							MySize = new HCSize((int)(MyMovie.Movie.Height / 0.75), MyMovie.Movie.Height + ControlsHeight);
							break;
						default:
							MySize = new HCSize(MyMovie.Movie.Width, MyMovie.Movie.Height + ControlsHeight);
							break;
					}
				}
				// The window shrinks to fit the working area and keeps its aspect ratio. For
				// example, 1600x1228 in a 1280-wide area gives Div = 1255/1600, so the size
				// becomes 1255x963. The height is then checked the same way against a 50-pixel
				// margin.
				float Div = 1;
				// This uses the static MyPlayer, which Show assigns before setting Movie.
				HCRectangle MyArea = SystemInformation.GetWorkingArea(MyPlayer);
				if (MySize.Width > MyArea.Width - 25) {
					Div = (float)(MyArea.Width - 25) / MySize.Width;
					MySize = new HCSize((int)(MySize.Width * Div), (int)(MySize.Height * Div));
				}
				if (MySize.Height > MyArea.Height - 50) {
					Div = (float)(MyArea.Height - 50) / MySize.Height;
					MySize = new HCSize((int)(MySize.Width * Div), (int)(MySize.Height * Div));
				}
				SetInnerSize(new HCSize(MySize.Width, MySize.Height));
				MyHolder.Scale = MyMovie.Movie.Scale;
			}
		}

		protected override void OnShown(EventArgs e) {
			MyMovie.Start();
			base.OnShown(e);
		}

		public static void Show(HCForm Parent, TimelineData NewMovie) {
			// Audio is preloaded before the window appears, so it is ready when playback starts in
			// OnShown.
			if (NewMovie.Library.HasAudio) {
				AudioPlayer.PreloadAudio();
			}
			if (MyPlayer == null) {
				MyPlayer = new TimelinePlayer();
				MyPlayer.Disposed += MyPlayer_Disposed;
			}
			MyPlayer.Movie = NewMovie;

			MyPlayer.ShowDialog(Parent);
		}

		static void MyPlayer_Disposed(object sender, EventArgs e) {
			MyPlayer = null;
		}

		public override void OnBaseClosing(HCCancelEvent e) {
			// The playback loop is stopped and control items are cleared before the base closing
			// runs.
			MyMovie.StopLoop();
			MyMovie.ClearControlItems();
			base.OnBaseClosing(e);
		}

		MovieControl MyControls;

		/// <summary>
		/// Drawing is suspended during layout. The holder takes the whole inner area when the bar
		/// is hidden; otherwise the bar takes a strip ControlsHeight tall at the bottom.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			Rendering = false;
			if (!SoftwareSettings.GetBoolean("ShowMovieControls", true)) {
				MyHolder.Bounds = InnerBounds;
            } else {
				MyHolder.Bounds = new HCRectangle(InnerBounds.Left, InnerBounds.Top, InnerBounds.Width, InnerBounds.Height - ControlsHeight);
				MyControls.Bounds = new HCRectangle(InnerBounds.Left, InnerBounds.Bottom - ControlsHeight, InnerBounds.Width, ControlsHeight);
			}
			base.OnResize(e);
			Rendering = true;
		}

		/// <summary>
		/// This is the bar's height in pixels, used both for layout and for the window sizing in
		/// the Movie setter.
		/// </summary>
		int ControlsHeight = 28;
	}

}
