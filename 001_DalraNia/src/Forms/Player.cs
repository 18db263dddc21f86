/*
 * Plays a movie in a modal window that can also switch to an embedded web page view or a debug
 * view. Show prepares audio if the library needs it, creates or reuses the single shared player,
 * assigns the movie and opens the dialog, and OnShown starts playback. Assigning Movie resets the
 * debug output, records the start scene, switches to the playing state and sizes the window to fit
 * the screen. Events from the control bar drive the movie, and movie events update the control
 * bar. SetState moves between the playing, debug and web page views, and closing stops the loop,
 * clears temporary library files and saves cookies.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using LordaNo.Controls;
using LordaNo.Animation;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace DalraNia.Forms
{
    class Player : HCForm
    {
        private MoviePlayer MyMovie;
        private MoviePlayerHolder MyHolder = new MoviePlayerHolder();
        /// <summary>
        /// Shared instance used by Show; the Disposed handler sets it back to null.
        /// </summary>
        private static Player MyPlayer;
        private MovieControl MyControls;
        /// <summary>
        /// Current view. SetState does nothing when asked for the state that is already set.
        /// </summary>
        private PlayerState State;
        /// <summary>
        /// Height in pixels of the control strip at the bottom of the window. It is added to the
        /// window height when sizing and removed from the movie area in OnResize.
        /// </summary>
        private int ControlsHeight = 28;
        private PageViewer MyPage;
        /// <summary>
        /// Scene that was current when the movie was assigned, used by a restart while playing.
        /// </summary>
        private Scene MyStartScene;
        private DebugHolder MyDebugH = new DebugHolder();

        public Player()
            : base(true, false)
        {
            Icon = ImageManager.GetIconFromImage("Play");
            CenterParent();
            Version AppVersion = PeldeLia.Tools.Version;
            Text = Lang.Get("Player");

            Controls.Add(MyDebugH);
            MyDebugH.Control = MyHolder;
            MyMovie = new MoviePlayer(MyHolder);
            MyHolder.Control = MyMovie;
            // The same setting is read again in the Movie setter and in OnResize, so the strip's
            // visibility and layout follow it.
            bool ShowControl = SoftwareSettings.GetBoolean("ShowMovieControls", true);

            MyControls = new MovieControl();
            MyControls.ShowSeconds = true;
            Controls.Add(MyControls);
            MyControls.OnPause += new VEmpty(MyControls_OnPause);
            MyControls.OnRefresh += new VEmpty(MyControls_OnRefresh);
            MyControls.OnResume += new VEmpty(MyControls_OnResume);
            MyControls.OnRestart += new VEmpty(MyControls_OnRestart);
            MyControls.Visible = ShowControl;
            MyControls.OnSelectFrame += new VDouble(MyControls_OnSelectFrame);
            MyControls.OnFullscreen += new VEmpty(MyControls_OnFullscreen);
            MyControls.OnScene += new VInt(MyControls_OnScene);

            MyControls.OnDebug += new VEmpty(MyControls_OnDebug);

            MyControls.OnClearCookies += new VEmpty(MyControls_OnClearCookies);

            // Movie events flow back to the control bar, the debug holder, the web page view and
            // the scroll holder.
            MyMovie.OnPlayingChanged += new VBoolean(MyMovie_OnPlayingChanged);
            MyMovie.OnPositionChanged += new VIntInt(MyMovie_OnPositionChanged);
            MyMovie.OnAddDebug += new VString(MyMovie_OnAddDebug);
            MyMovie.OnOpenWebPage += new VStringStringDic(MyMovie_OnOpenWebPage);
            MyMovie.OnScroll += new VBooleanIntInt(MyMovie_OnScroll);
        }

        void MyMovie_OnScroll(bool ScrollBy, int Value2, int Value3)
        {
            // ScrollBy picks a relative scroll; otherwise the two values are an absolute position.
            if (ScrollBy)
            {
                MyHolder.ScrollBy(Value2, Value3);
            }
            else
            {
                MyHolder.ScrollTo(Value2, Value3);
            }
        }

        void MyControls_OnClearCookies()
        {
            if (MyMovie.Movie != null)
            {
                MyMovie.Movie.Cookies.DeleteAll();
            }
        }

        void MyControls_OnRefresh()
        {
            // Reloads the embedded page created by the first switch to the web page view.
            MyPage.Reload();
        }

        void MyMovie_OnOpenWebPage(string Value1, string Value2, Dictionary<string, string> Dic)
        {
            // Rendering stays off while the view changes and the URL loads. The first string is
            // the address and the second is the frame name.
            Rendering = false;
            SetState(PlayerState.WebPage);
            MyPage.ForceUrl(Value1, Dic);
            MyPage.FrameName = Value2;
            MyControls.Address = Value1;
            Rendering = true;
        }

        void MyMovie_OnAddDebug(string Value1)
        {
            MyDebugH.Add(Value1);
        }

        void MyControls_OnDebug()
        {
            SetState(PlayerState.Debug);
        }

        private void SetState(PlayerState NewState)
        {
            Console.WriteLine("New State " + NewState);
            // Each branch sets the visibility of the debug holder, the page and the movie
            // controls, then Freeze. Playing and Debug unfreeze the movie and blank the page, and
            // WebPage freezes the movie and shows the page. Rendering is off during the switch and
            // is turned back on after a single invalidate.
            if (State != NewState)
            {
                State = NewState;
                Rendering = false;
                switch (NewState)
                {
                    case PlayerState.Playing:
                        MyDebugH.HideDebug();
                        MyDebugH.Visible = true;
                        MyControls.ShowControls(NewState);
                        // The assignment is repeated until the getter reports false, rather than
                        // relying on one assignment to clear it.
                        while (MyMovie.Freeze)
                        {
                            MyMovie.Freeze = false;
                        }
                        if (MyPage != null)
                        {
                            MyPage.Visible = false;
                            // Loading about:blank unloads the page that was shown, so it stops
                            // while hidden.
                            MyPage.ForceUrl("about:blank");
                        }
                        break;
                    case PlayerState.Debug:
                        MyDebugH.ShowDebug();
                        MyDebugH.Visible = true;
                        HideControls();
                        if (MyPage != null)
                        {
                            MyPage.Visible = false;
                            MyPage.ForceUrl("about:blank");
                        }
                        MyControls.ShowControls(NewState);
                        while (MyMovie.Freeze)
                        {
                            MyMovie.Freeze = false;
                        }
                        // The debug view is laid out again and pending events are processed so it
                        // appears straight away.
                        OnResize(null);
                        SystemInformation.DoEvents();
                        break;
                    case PlayerState.WebPage:
                        MyDebugH.Visible = false;
                        // The page viewer is created the first time it is needed. OnResize then
                        // gives it the same bounds as the movie area.
                        if (MyPage == null)
                        {
                            MyPage = new PageViewer(null);
                            MyPage.ShowScrollbars = true;
                            Controls.Add(MyPage);
                            OnResize(null);
                        }
                        MyPage.Visible = true;
                        // The movie is frozen while the page covers it and is unfrozen when the
                        // state returns to Playing or Debug.
                        if (!MyMovie.Freeze)
                        {
                            MyMovie.Freeze = true;
                        }
                        HideControls();
                        MyControls.ShowControls(NewState);
                        SystemInformation.DoEvents();
                        break;
                }
                AddInvalidate();
                Rendering = true;
            }
        }

        private void HideControls()
        {
            MyMovie.HideControls();
        }

        void MyControls_OnScene(int Index)
        {
            // The playing view is restored before the scene changes, so choosing a scene from the
            // web page or debug view returns to the movie.
            SetState(PlayerState.Playing);
            MyMovie.SetScene(Index);
        }

        void MyControls_OnFullscreen()
        {
            // Rendering is paused while fullscreen mode is toggled.
            Rendering = false;
            Fullscreen = !Fullscreen;
            Rendering = true;
        }

        protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            // Escape only leaves fullscreen. F11 toggles it in either direction, and both keys are
            // consumed.
            if (keyData.IsEscape && Fullscreen)
            {
                MyControls_OnFullscreen();
                return true;
            }
            if (keyData.IsF11)
            {
                MyControls_OnFullscreen();
                return true;
            }
            return base.OnBaseCmdKeyPressed(keyData);
        }

        void MyControls_OnSelectFrame(double Value)
        {
            // Jumping to a frame keeps the current mode: a playing movie goes on playing and a
            // stopped one stays stopped.
            if (MyMovie.IsPlaying)
            {
                MyMovie.GotoAndPlay(Value);
            }
            else
            {
                MyMovie.GotoAndStop(Value);
            }
        }

        void MyMovie_OnPositionChanged(int Value1, int Value2)
        {
            MyControls.SetPosition(Value1, Value2);
        }

        void MyMovie_OnPlayingChanged(bool Value)
        {
            MyControls.SetPlaying(Value);
        }

        void MyControls_OnRestart()
        {
            // From another view, a restart only returns to the playing state without rewinding.
            // While playing, it goes back to the recorded start scene and plays from position 0.
            if (State != PlayerState.Playing)
            {
                SetState(PlayerState.Playing);
            }
            else
            {
                MyMovie.Movie.MoveToScene(MyStartScene);
                MyMovie.GotoAndPlay(0);
            }
        }

        void MyControls_OnResume()
        {
            MyMovie.Resume();
        }

        void MyControls_OnPause()
        {
            MyMovie.Pause();
        }

        public Movie Movie
        {
            get { return MyMovie.Movie; }
            set
            {
                // Debug output from the previous movie is cleared before the new one is loaded.
                MyDebugH.Clear();
                MyMovie.Movie = value;
                // The start scene is taken before anything else changes the current scene.
                MyStartScene = MyMovie.Movie.CurrentScene;
                SetState(PlayerState.Playing);
                HCSize ns = new HCSize(600, 400);
                MyControls.ShowDebug = true;
                MyControls.ShowCookies = true;
                MyControls.ShowCache = true;
                MyControls.SetScenes(MyMovie.Movie.SceneList);
                // The window size comes from the movie size plus the control strip if it is shown.
                // Document scales use a 4:3 box: VerticalDocument with Width 800 gives 800 x 600,
                // plus 28 for the strip makes 628. HorizontalDocument with Height 600 gives width
                // 600 / 0.75 = 800.
                if (SoftwareSettings.GetBoolean("ShowMovieControls", true))
                {
                    MyControls.Visible = true;
                    switch (MyMovie.Movie.Scale)
                    {
                        case MovieScale.VerticalDocument:
                            ns = new HCSize(MyMovie.Movie.Width, (int)(MyMovie.Movie.Width * 0.75) + ControlsHeight);
                            break;
                        case MovieScale.HorizontalDocument:
                            ns = new HCSize((int)(MyMovie.Movie.Height / 0.75), MyMovie.Movie.Height + ControlsHeight);
                            break;
                        default:
                            ns = new HCSize(MyMovie.Movie.Width, MyMovie.Movie.Height + ControlsHeight);
                            break;
                    }
                }
                else
                {
                    MyControls.Visible = false;
                    switch (MyMovie.Movie.Scale)
                    {
                        case MovieScale.VerticalDocument:
                            ns = new HCSize(MyMovie.Movie.Width, (int)(MyMovie.Movie.Width * 0.75));
                            break;
                        case MovieScale.HorizontalDocument:
                            ns = new HCSize((int)(MyMovie.Movie.Height / 0.75), MyMovie.Movie.Height);
                            break;
                        default:
                            ns = new HCSize(MyMovie.Movie.Width, MyMovie.Movie.Height);
                            break;
                    }
                }
                // Each check scales both sides by one factor, so the aspect ratio is kept. A 2000
                // x 1200 size on a working area 1025 wide gives Percentage 1000 / 2000 = 0.5 and
                // 1000 x 600. The height check then runs on the already reduced size.
                float Percentage = 1f;
                HCRectangle WorkingArea = SystemInformation.GetWorkingArea(MyPlayer);
                if (ns.Width > WorkingArea.Width - 25)
                {
                    Percentage = (float)(WorkingArea.Width - 25) / (float)ns.Width;
                    ns = new HCSize((int)(ns.Width * Percentage), (int)(ns.Height * Percentage));
                }
                if (ns.Height > WorkingArea.Height - 50)
                {
                    Percentage = (float)(WorkingArea.Height - 50) / (float)ns.Height;
                    ns = new HCSize((int)(ns.Width * Percentage), (int)(ns.Height * Percentage));
                }

                SetInnerSize(new HCSize(ns.Width, ns.Height));
                // The holder gets the movie's scale mode to fit the movie into the area this size
                // produces.
                MyHolder.Scale = MyMovie.Movie.Scale;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            // Playback starts only once the window is shown, not when the movie is assigned.
            MyMovie.Start();
            base.OnShown(e);
        }

        public static void Show(HCForm Parent, Movie NewMovie)
        {
            // Audio is preloaded before the dialog opens if the movie's library has audio.
            if (NewMovie.Library.HasAudio)
            {
                LordaNo.AudioVideo.AudioPlayer.PreloadAudio();
            }
            if (MyPlayer == null)
            {
                MyPlayer = new Player();
                MyPlayer.Disposed += new EventHandler(MyPlayer_Disposed);
            }
            // Assigning the movie sets the window size and state before ShowDialog shows it.
            MyPlayer.Movie = NewMovie;
            MyPlayer.ShowDialog(Parent);
        }

        static void MyPlayer_Disposed(object sender, EventArgs e)
        {
            MyPlayer = null;
        }

        public override void OnBaseClosing(HCCancelEvent e)
        {
            // The loop is stopped before control items are cleared. Temporary library files are
            // then cleared and cookies saved.
            MyMovie.StopLoop();
            MyMovie.ClearControlItems();
            MyMovie.Movie.Library.ClearTemp();
            MyMovie.Movie.Cookies.Save();
            base.OnBaseClosing(e);
        }

        protected override void OnBaseKeyDown(HCKeyEvent e)
        {
            // The first key of the combination goes to the movie as an integer code before the
            // base handling runs; key release works the same way.
            MyMovie.RunOnKeyPress((int)e.Key.GetFirstKey());
            base.OnBaseKeyDown(e);
        }

        protected override void OnBaseKeyUp(HCKeyEvent e)
        {
            MyMovie.RunOnKeyRelease((int)e.Key.GetFirstKey());
            base.OnBaseKeyUp(e);
        }

        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            // With controls hidden, the movie area fills the window. Otherwise the strip takes the
            // bottom ControlsHeight pixels and the movie area gets the rest.
            if (!SoftwareSettings.GetBoolean("ShowMovieControls", true))
            {
                MyDebugH.Bounds = InnerBounds;
            }
            else
            {
                MyDebugH.Bounds = new HCRectangle(InnerBounds.Left, InnerBounds.Top, InnerBounds.Width, InnerBounds.Height - ControlsHeight);
                MyControls.Bounds = new HCRectangle(InnerBounds.Left, InnerBounds.Bottom - ControlsHeight, InnerBounds.Width, ControlsHeight);
            }
            if (MyPage != null)
            {
                // The page lies exactly over the movie area, so it stands in for the movie in the
                // web page view.
                MyPage.Bounds = MyDebugH.Bounds;
            }
            base.OnResize(e);
            Rendering = true;
        }
    }
}
