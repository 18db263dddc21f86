using System;
using System.Collections.Generic;
using System.Threading;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using Xunit;

namespace Tests.Editor
{
    /// <summary>Players set up as the Player and TimelinePlayer forms do, without the form.</summary>
    public class PlayerTests
    {
        // The runner's invariant culture names no language; finding one goes through Tools.TrackError (entry assembly version, a tracking request).
        static PlayerTests() { DrarevexSettings.Language = LanguageNames.USEnglish; }

        public static Sprite AddSprite(Layer L, string Item, EasingTypes Ease, params int[] TXY)
        {
            var S = new Sprite(L) { ItemName = Item };
            for (int i = 0; i + 2 < TXY.Length; i += 3)
            {
                var F = new Frame(S) { Time = TXY[i], X = TXY[i + 1], Y = TXY[i + 2], Visible = true };
                F.EasingType = Ease;
                S.AddFrame(F);
            }
            L.AddSprite(S);
            return S;
        }

        public static HCImage Solid(int W, int H, HCColor C)
        {
            var I = new HCImage(W, H);
            var G = HCGraphics.FromImage(I);
            G.FillRectangle(new HCBrush(C), new HCRectangle(0, 0, W, H));
            G.Dispose();
            return I;
        }

        /// <summary>Two scenes: a red square moving 50 to 150 over frames 0-10 (ease in), a button at 250,150 going to "Second".</summary>
        public static Movie MakeMovie()
        {
            string ButtonName;
            var M = new Movie();
            M.Clear();
            M.Width = 320; M.Height = 240;
            M[0].Name = "First";
            M.Library.AddImage("Red", Solid(20, 20, HCColors.Red), null);
            var B = M.Library.AddButton("Go", out ButtonName);
            B.OnClick = new Script("GotoSceneName('Second');");
            var L = M[0].AddLayer();
            AddSprite(L, "Red", EasingTypes.EaseInQuad, 0, 50, 50, 10, 150, 50);
            AddSprite(L, ButtonName, EasingTypes.EaseLinear, 0, 250, 150, 10, 250, 150);
            M[0].Scripts.AddFrame(new ScriptFrame(M[0].Scripts) { Time = 3, Script = new Script("GotoAndStop(7);") });
            var S2 = new Scene(M) { Name = "Second" };
            M.AddScene(1, S2);
            AddSprite(S2.AddLayer(), "Red", EasingTypes.EaseLinear, 0, 160, 120, 10, 160, 120);
            return M;
        }

        /// <summary>Renders the control as its host would and returns the centre of the red pixels.</summary>
        public static HCPoint RedAt(HCControl C)
        {
            var I = new HCImage(C.Width, C.Height);
            var G = HCGraphics.FromImage(I);
            C.OnRender(new HCEvent(G, new HCRectangle(0, 0, C.Width, C.Height)));
            G.Dispose();
            int X0 = 9999, Y0 = 9999, X1 = -1, Y1 = -1;
            for (int y = 0; y < I.Height; y++)
                for (int x = 0; x < I.Width; x++)
                {
                    var P = I.GetColor(x, y);
                    if (P.R > 200 && P.G < 60 && P.B < 60) { X0 = Math.Min(X0, x); Y0 = Math.Min(Y0, y); X1 = x; Y1 = Math.Max(Y1, y); }
                }
            return X1 < 0 ? new HCPoint(-1, -1) : new HCPoint((X0 + X1 + 1) / 2, (Y0 + Y1 + 1) / 2);
        }

        // Job: Play - frames show the keyframes and easing, the timer plays on (running frame scripts), a button click changes scene.
        [Fact]
        public void MoviePlayerPlaysFramesAndButtonChangesScene()
        {
            var Positions = new List<int>();
            var Bar = new MovieControl();
            var P = Make(MakeMovie(), 320, 240, Positions, Bar);
            Assert.Equal(10, Bar.Duration);
            P.GotoAndStop(0);
            Assert.Equal(new HCPoint(50, 50), RedAt(P));
            P.GotoAndStop(5);
            Assert.Equal(new HCPoint(75, 50), RedAt(P));
            P.GotoAndStop(10);
            Assert.Equal(new HCPoint(150, 50), RedAt(P));
            // the timer thread moves the play head on until the frame 3 script stops it at 7
            P.GotoAndPlay(0);
            P.Start();
            for (int i = 0; i < 150 && P.IsPlaying; i++) Thread.Sleep(20);
            Stop(P.StopLoop);
            Thread.Sleep(100);
            Assert.False(P.IsPlaying);
            Assert.Equal(7, Positions[Positions.Count - 1]);
            Assert.Equal(new HCPoint(99, 50), RedAt(P));
            // a click through the holder's hit test runs the button's script
            P.GotoAndStop(2);
            RedAt(P);
            Click(P.Parent, 250, 150);
            Assert.Equal("Second", P.Movie.CurrentScene.Name);
            Assert.Equal(new HCPoint(160, 120), RedAt(P));
            P.ClearControlItems();
        }

        static void Click(HCControl C, int X, int Y)
        {
            foreach (var T in new[] { HitTests.MouseMove, HitTests.MouseDown, HitTests.MouseUp })
                C.HitTest(T, new HCMouseEvent(X, Y, MouseButtons.Left, 0));
        }

        /// <summary>The player in its holder, and the control bar, wired as the Player form wires them.</summary>
        // A loop thread that starts after the first stop clears it, so the stop is repeated for a while.
        static void Stop(Action StopLoop)
        {
            for (int s = 0; s < 25; s++) { StopLoop(); Thread.Sleep(20); }
        }

        static MoviePlayer Make(Movie M, int W, int H, List<int> Positions, MovieControl Bar = null)
        {
            var Holder = new MoviePlayerHolder();
            var P = new MoviePlayer(Holder);
            Holder.Control = P;
            P.OnPositionChanged += (a, b) => { lock (Positions) Positions.Add(a); };
            if (Bar != null)
            {
                Bar.OnPause += P.Pause;
                Bar.OnResume += P.Resume;
                Bar.OnSelectFrame += V => { if (P.IsPlaying) P.GotoAndPlay(V); else P.GotoAndStop(V); };
                P.OnPositionChanged += (a, b) => Bar.SetPosition(a, b);
                P.OnPlayingChanged += Bar.SetPlaying;
            }
            P.Movie = M;
            Bar?.SetScenes(P.Movie.SceneList);
            Holder.Bounds = new HCRectangle(0, 0, W, H);
            Holder.Scale = P.Movie.Scale;
            return P;
        }

        // Rule: in a Fit-scaled player, the movie's click script gets movie coordinates, the key script its key,
        // and a button is hit where it is drawn.
        [Fact]
        public void ScaledPlayerMapsClicksAndKeysToScripts()
        {
            var M = MakeMovie();
            M.Scale = MovieScale.Fit;
            M.OnClick = new Script("GotoAndStop((X / 10) + (Y / 100));");
            M.OnKeyPress = new Script("GotoAndStop(Key);");
            var Positions = new List<int>();
            var P = Make(M, 640, 600, Positions);
            P.GotoAndStop(0);
            RedAt(P);
            // zoom 2, stage 60 px down: control 200,260 is movie 100,100
            Click(P.Parent, 200, 260);
            Assert.Equal(11, Positions[Positions.Count - 1]);
            P.RunOnKeyPress(7);
            Assert.Equal(7, Positions[Positions.Count - 1]);
            RedAt(P);
            Click(P.Parent, 500, 360);
            Assert.Equal("Second", P.Movie.CurrentScene.Name);
            P.ClearControlItems();
        }

        // Rule: with UseRelease, a release over empty stage runs the movie's release script with its coordinates.
        [Fact]
        public void ReleaseOverEmptyStageRunsMovieReleaseScript()
        {
            var M = MakeMovie();
            M.UseRelease = true;
            M.OnRelease = new Script("GotoAndStop((X / 10) + (Y / 100));");
            var Positions = new List<int>();
            var P = Make(M, 320, 240, Positions);
            P.GotoAndStop(0);
            RedAt(P);
            Click(P.Parent, 20, 200);
            Assert.Equal(4, Positions[Positions.Count - 1]);
            P.ClearControlItems();
        }

        // Rule: playing past a scene's last frame goes on to the next scene; past the last scene (no Loop) it stops and runs OnEnd.
        [Fact]
        public void PlayingOnPassesScenesThenStopsAndRunsOnEnd()
        {
            var M = MakeMovie();
            M.OnEnd = new Script("GotoAndStop(4);");
            M.Loop = false;
            var Positions = new List<int>();
            var P = Make(M, 320, 240, Positions);
            P.Start();
            P.GotoAndPlay(5);
            bool Second = false;
            for (int i = 0; i < 200 && (P.IsPlaying || !Second); i++) { RedAt(P); Second |= P.Movie.CurrentScene.Name == "Second"; Thread.Sleep(20); }
            Stop(P.StopLoop);
            Thread.Sleep(100);
            Assert.True(Second);
            Assert.False(P.IsPlaying);
            Assert.Equal("Second", P.Movie.CurrentScene.Name);
            Assert.Equal(4, Positions[Positions.Count - 1]);
            Assert.Contains(10, Positions);
            P.ClearControlItems();
        }

        // Job: PlayFromFrame/PlayScene - AnimatorForm leaves the editor at the chosen scene and time and opens the
        // player, whose Start (at OnShown) begins there.
        [Fact]
        public void PlayStartsAtTheEditorsSceneAndTime()
        {
            var M = MakeMovie();
            M.MoveToTime(6, M[1]);
            var Positions = new List<int>();
            var P = Make(M, 320, 240, Positions);
            P.Start();
            Thread.Sleep(100);
            Stop(P.StopLoop);
            Assert.Equal("Second", P.Movie.CurrentScene.Name);
            Assert.Equal(6, Positions[1]);
            P.ClearControlItems();
        }

        // Rule: the control bar, wired as the Player form wires it, pauses and resumes (a resume at the end of a
        // non-looping movie starts again at 0) and its progress bar seeks, keeping play or pause.
        [Fact]
        public void ControlBarPausesResumesAndSeeks()
        {
            var M = MakeMovie();
            M.Loop = false;
            var Positions = new List<int>();
            var Bar = new MovieControl();
            var P = Make(M, 320, 240, Positions, Bar);
            Bar.Bounds = new HCRectangle(0, 0, 320, 28);
            // buttons are 25 px from x=2 with 2 px gaps: restart, pause, scenes; then the progress bar to the fullscreen button
            P.GotoAndPlay(0);
            Click(Bar, 41, 14);
            Assert.False(P.IsPlaying);
            Click(Bar, 267, 14);
            Assert.Equal(10, Positions[Positions.Count - 1]);
            Assert.False(P.IsPlaying);
            Click(Bar, 41, 14);
            Assert.True(P.IsPlaying);
            Assert.Equal(0, Positions[Positions.Count - 1]);
            Click(Bar, 267, 14);
            Assert.True(P.IsPlaying);
            Assert.Equal(10, Positions[Positions.Count - 1]);
            P.ClearControlItems();
        }

        /// <summary>A movie player, or a timeline player for a timeline of the movie, playing one layer that Fill fills; Lib is the library it plays from.</summary>
        static HCControl PlayerWith(bool InTimeline, Action<Library, Layer> Fill, out Library Lib)
        {
            var M = new Movie();
            M.Clear();
            M.Width = 320; M.Height = 240;
            M.Library.AddImage("Red", Solid(20, 20, HCColors.Red), null);
            string Tn;
            var D = M.Library.AddTimeline(M, out Tn).TimelineData;
            Fill(M.Library, InTimeline ? D[0].AddLayer() : M[0].AddLayer());
            HCControl Holder;
            if (InTimeline)
            {
                var H = new DalraNia.Controls.TimelineMoviePlayerHolder();
                var T = new DalraNia.Controls.TimelineMoviePlayer(H);
                H.Control = T;
                T.Movie = D;
                H.Bounds = new HCRectangle(0, 0, D.Width, D.Height);
                H.Scale = D.Scale;
                Lib = M.Library;
                Holder = H;
            }
            else
            {
                var P = Make(M, 320, 240, new List<int>());
                Lib = P.Movie.Library;
                Holder = P.Parent;
            }
            var Player = Holder.Controls[Holder.Controls.Count - 1];
            RedAt(Player);
            return Player;
        }

        // Rule: every text, check box and option (radio) input placed in a movie or a timeline gets its input control.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InputsGetTheirControls(bool InTimeline)
        {
            Library Lib;
            var P = PlayerWith(InTimeline, (L, Ly) =>
            {
                string A, B, C;
                L.AddInputText("t", out A); L.AddInputCheckbox(true, out B); L.AddInputOption(false, out C);
                AddSprite(Ly, A, EasingTypes.EaseLinear, 0, 60, 60);
                AddSprite(Ly, B, EasingTypes.EaseLinear, 0, 160, 60);
                AddSprite(Ly, C, EasingTypes.EaseLinear, 0, 260, 60);
            }, out Lib);
            Assert.Equal(3, P.Controls.Count);
        }

        // Rule: a swipe on an image viewer goes to the next image when it moves the way the slide comes in
        // (left for RightToLeft, up for BottomToTop, down for TopToBottom), in both players.
        [Theory]
        [InlineData(false, ImageViewTransitionDirection.RightToLeft, -40, 0)]
        [InlineData(false, ImageViewTransitionDirection.BottomToTop, 0, -40)]
        [InlineData(false, ImageViewTransitionDirection.TopToBottom, 0, 40)]
        [InlineData(true, ImageViewTransitionDirection.RightToLeft, -40, 0)]
        public void SwipeOnImageViewerGoesToNextImage(bool InTimeline, ImageViewTransitionDirection Way, int DX, int DY)
        {
            Library Lib;
            string Name = null;
            var P = PlayerWith(InTimeline, (L, Ly) =>
            {
                var V = L.AddImageViewer(out Name);
                for (int i = 0; i < 3; i++) V.ImageList.Value.Add(new ImageListItem("Red", null));
                V.ImageTransition = ImageViewTransition.Slide;
                V.TransitionDirection = Way;
                V.AllowSwipe = true;
                AddSprite(Ly, Name, EasingTypes.EaseLinear, 0, 160, 120);
            }, out Lib);
            P.Parent.HitTest(HitTests.MouseMove, new HCMouseEvent(160, 120, MouseButtons.None, 0));
            P.Parent.HitTest(HitTests.MouseDown, new HCMouseEvent(160, 120, MouseButtons.Left, 0));
            P.Parent.HitTest(HitTests.MouseUp, new HCMouseEvent(160 + DX, 120 + DY, MouseButtons.Left, 0));
            Assert.Equal(1, ((ImageViewer)Lib[Name]).GetIdDetails("").CurrentImage);
        }

        // Job: Play on a timeline tab - the timeline player shows frames as keyframes and easing say, and its timer plays on.
        [Fact]
        public void TimelinePlayerPlaysFrames()
        {
            Library Lib;
            var P = (DalraNia.Controls.TimelineMoviePlayer)PlayerWith(true, (L, Ly) => AddSprite(Ly, "Red", EasingTypes.EaseOutQuad, 0, 100, 100, 10, 200, 100), out Lib);
            var Positions = new List<int>();
            P.OnPositionChanged += (a, b) => { lock (Positions) Positions.Add(a); };
            P.GotoAndStop(5);
            Assert.Equal(new HCPoint(175, 100), RedAt(P));
            P.GotoAndStop(10);
            Assert.Equal(new HCPoint(200, 100), RedAt(P));
            P.Movie.Loop = true;
            P.Start();
            for (int i = 0; i < 200; i++) { lock (Positions) if (Positions.Exists(F => F >= 3)) break; Thread.Sleep(20); }
            Assert.True(P.IsPlaying);
            Stop(P.StopLoop);
            Thread.Sleep(100);
            Assert.Contains(Positions, F => F >= 3);
            P.ClearControlItems();
        }

        // Rule: a video Played while embedded players are off opens once they are turned on and it is Played again.
        [Fact]
        public void VideoPlayedWhilePlayersOffOpensOnceTurnedOn()
        {
            var V = new VimeoPlayer();
            var Y = new YouTubePlayer();
            var W = new VideoViewer();
            V.Open("76979871", false, false);
            Y.Open("dQw4w9WgXcQ", false, false, true);
            W.Open("file:///tmp/none.mp4", false, false, true);
            try
            {
                SoftwareSettings.SetBoolean("ShowVideoPlayer", false);
                V.Play(); Y.Play(); W.Play();
                SoftwareSettings.SetBoolean("ShowVideoPlayer", true);
                V.Play(); Y.Play(); W.Play();
            }
            finally { SoftwareSettings.SetString("ShowVideoPlayer", null); }
            var Flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            Assert.NotNull(typeof(VimeoPlayer).GetField("MyBrowser", Flags).GetValue(V));
            Assert.NotNull(typeof(YouTubePlayer).GetField("MyBrowser", Flags).GetValue(Y));
            Assert.NotNull(typeof(VideoViewer).GetField("MyVideo", Flags).GetValue(W));
        }
    }
}
