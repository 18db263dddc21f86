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
        // The runner's culture names no language, and finding one reads the entry assembly's version (null here).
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
        public static Movie MakeMovie(out string ButtonName)
        {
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

        [Fact]
        public void MoviePlayerPlaysFramesAndButtonChangesScene()
        {
            string Bn;
            var Holder = new MoviePlayerHolder();
            var P = new MoviePlayer(Holder);
            Holder.Control = P;
            var Bar = new MovieControl();
            var Positions = new List<int>();
            P.OnPositionChanged += (a, b) => { lock (Positions) Positions.Add(a); Bar.SetPosition(a, b); };
            P.OnPlayingChanged += Bar.SetPlaying;
            P.Movie = MakeMovie(out Bn);
            Holder.Bounds = new HCRectangle(0, 0, 320, 240);
            Holder.Scale = P.Movie.Scale;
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
            P.StopLoop();
            Thread.Sleep(100);
            Assert.False(P.IsPlaying);
            Assert.Equal(new[] { 0, 1, 2, 3, 7 }, Positions.GetRange(Positions.Count - 5, 5));
            Assert.Equal(new HCPoint(99, 50), RedAt(P));
            // the click through the holder's hit test runs the button's script
            P.GotoAndStop(2);
            RedAt(P);
            foreach (var T in new[] { HitTests.MouseMove, HitTests.MouseDown, HitTests.MouseUp })
                Holder.HitTest(T, new HCMouseEvent(250, 150, T == HitTests.MouseMove ? MouseButtons.None : MouseButtons.Left, 0));
            Assert.Equal("Second", P.Movie.CurrentScene.Name);
            Assert.Equal(new HCPoint(160, 120), RedAt(P));
            P.ClearControlItems();
        }
    
        [Fact]
        public void TimelinePlayerPlaysFrames()
        {
            string Tn, Bn;
            var M = MakeMovie(out Bn);
            var D = M.Library.AddTimeline(M, out Tn).TimelineData;
            AddSprite(D[0].AddLayer(), "Red", EasingTypes.EaseOutQuad, 0, 100, 100, 10, 200, 100);
            var Holder = new DalraNia.Controls.TimelineMoviePlayerHolder();
            var P = new DalraNia.Controls.TimelineMoviePlayer(Holder);
            Holder.Control = P;
            var Bar = new MovieControl();
            Bar.ShowControls(PlayerState.Playing);
            var Positions = new List<int>();
            P.OnPositionChanged += (a, b) => { lock (Positions) Positions.Add(a); Bar.SetPosition(a, b); };
            P.OnPlayingChanged += Bar.SetPlaying;
            P.Movie = D;
            Holder.Bounds = new HCRectangle(0, 0, D.Width, D.Height);
            Holder.Scale = D.Scale;
            Assert.Equal(10, Bar.Duration);
            P.GotoAndStop(5);
            Assert.Equal(new HCPoint(175, 100), RedAt(P));
            P.GotoAndStop(10);
            Assert.Equal(new HCPoint(200, 100), RedAt(P));
            D.Loop = true;
            P.Start();
            for (int i = 0; i < 200; i++) { lock (Positions) if (Positions.Contains(3)) break; Thread.Sleep(20); }
            Assert.True(P.IsPlaying);
            P.StopLoop();
            Thread.Sleep(100);
            Assert.Contains(3, Positions);
            P.ClearControlItems();
        }
    }
}
