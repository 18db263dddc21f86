using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using LordaNo.Animation;
using PeldeLia;
using Xunit;

namespace Tests.Exporters
{
    // Runs each exporter the way the Export dialog (Exporters/Export.cs) does, on a small movie:
    // a red box moving from x 50 to 250 over frames 0-9, a text, and a 40x30 blue bitmap moving down.
    public class ExporterTests : IDisposable
    {
        readonly string Dir = Path.Combine(Path.GetTempPath(), "ExpT" + Guid.NewGuid().ToString("N"));
        readonly CultureInfo Culture = CultureInfo.CurrentCulture;
        // Lang picks the language from the culture; a bare test machine's invariant culture names none.
        public ExporterTests() { CultureInfo.CurrentCulture = new CultureInfo("en-US"); }
        public void Dispose() { CultureInfo.CurrentCulture = Culture; if (Directory.Exists(Dir)) Directory.Delete(Dir, true); }

        // The exporters are internal classes of DalraNia.exe; their entry points are public static methods.
        static object Run(string Type, string Method, params object[] Args)
        {
            MethodInfo M = typeof(DalraNia.AppDelegate).Assembly.GetType("DalraNia.Exporters." + Type, true).GetMethod(Method);
            try { return M.Invoke(null, Args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
        static bool Gif(Movie M, string Dir, int Start, int End) => (bool)Run("GIFExporter", "ToGIF", null, M, "Test", Dir, Start, End, null, false);
        static bool Avi(Movie M, string Dir, int Rate, int Start, int End) => (bool)Run("AVIExporter", "ToAVI", null, M, "Test", Dir, Rate, Start, End, null, false);
        static bool Img(Movie M, string Dir, int Start, int End) => (bool)Run("ImageExporter", "ToImage", null, M, "Test", Dir, Start, End, null, false);
        static bool Widget(Movie M, string Dir) => (bool)Run("WidgetExporter", "ToWidget", null, M, "Test", Dir, "12", "ExportClean", ".zip", "DefaultOrientation", false, false);

        static Movie MakeMovie(int Width = 640, int Height = 360, bool TwoScenes = false)
        {
            Movie M = new Movie();
            M.Width = Width; M.Height = Height;
            Scene S = M.CurrentScene;
            if (M.SceneCount == 0) M.AddScene(0, S);
            Layer L = S.AddLayer();
            string BoxName; Box B = M.Library.AddBox(out BoxName); B.Color = new HCColor(255, 0, 0);
            Sprite SB = AddSprite(L, BoxName); AddFrame(SB, 0, 50, 50, true); AddFrame(SB, 9, 250, 50, false);
            AddFrame(AddSprite(L, M.Library.AddItem(new Text("Hello export"))), 0, 200, 150, false);
            HCImage Img = new HCImage(40, 30);
            HCGraphics G = HCGraphics.FromImage(Img); G.Clear(new HCColor(0, 0, 255)); G.Dispose();
            M.Library.AddImage("Blue", Img, null);
            Sprite SI = AddSprite(L, "Blue"); AddFrame(SI, 0, 100, 100, true); AddFrame(SI, 9, 100, 200, false);
            if (TwoScenes)
            {   // scene 2: the box moving from x 300 to 500 over frames 10-14
                Scene S2 = new Scene(M); M.AddScene(1, S2);
                Sprite SC = AddSprite(S2.AddLayer(), BoxName); AddFrame(SC, 0, 300, 300, true); AddFrame(SC, 4, 500, 300, false);
            }
            M.Icon = "Blue";
            M.AppId = "com.example.test";
            return M;
        }
        static Sprite AddSprite(Layer L, string Item) { Sprite S = new Sprite(L); S.ItemName = Item; L.AddSprite(S); return S; }
        static void AddFrame(Sprite S, int Time, double X, double Y, bool Transition)
        {
            Frame F = new Frame(S);
            F.Time = Time; F.X = X; F.Y = Y; F.Transition = Transition; F.Visible = true;
            S.AddFrame(F);
        }

        // HTML and widget export write Tools.Version, read from Assembly.GetEntryAssembly(), which is null
        // inside xunit's test AppDomain: run xunit.console with -appdomains denied.
        static void NeedEntryAssembly() => Assert.True(Assembly.GetEntryAssembly() != null, "no entry assembly: run xunit with -appdomains denied");
        // A refused export shows a MessageForm, which (as every form here) stops in the licence check.
        static void Refused(Func<bool> Export)
        {
            Exception E = Record.Exception(() => Export());
            Assert.True(E != null && E.StackTrace.Contains("MessageForm"), "not refused: " + E);
        }

        static bool IsRed(int R, int G, int B) => R > 200 && G < 60 && B < 60;
        // Leftmost x of the red box in a bitmap (-1 if none).
        static int RedLeft(Bitmap B)
        {
            for (int x = 0; x < B.Width; x++)
                for (int y = 0; y < B.Height; y += 2) { Color C = B.GetPixel(x, y); if (IsRed(C.R, C.G, C.B)) return x; }
            return -1;
        }

        [Fact]
        public void Html_PageAndScriptNameTheItemsAndTheirMotion()
        {
            NeedEntryAssembly();
            Directory.CreateDirectory(Path.Combine(Dir, "Test"));
            File.WriteAllText(Path.Combine(Dir, "Test", "stale.txt"), "x"); // "ExportClean" empties the media folder
            object[] Args = { null, MakeMovie(), "Test", Dir, "{Name}", "12", "ExportClean", false, null, null };
            Assert.True((bool)Run("HTMLExporter", "ToHtml", Args));
            Assert.Equal(Path.Combine(Dir, "Test Page.html"), Args[9]);
            string Page = File.ReadAllText(Path.Combine(Dir, "Test.html"));
            Assert.Contains("Hello export", Page);
            Assert.Contains("\"Test/\"", Page);                      // media folder from "{Name}"
            Assert.Contains("Blue.png", Page);
            Assert.Contains("NX=50+(Pos*200)", Page);             // box tweens 50 -> 250 ...
            Assert.Contains("250,50,", Page);                     // ... and rests at 250 from frame 9
            Assert.Contains("NY=100+(Pos*100)", Page);            // bitmap tweens down 100 -> 200
            Assert.Contains("Math.min(83,", Page);                // 12 fps -> 83 ms a frame
            Assert.False(File.Exists(Path.Combine(Dir, "Test", "stale.txt")));
            using (Bitmap B = new Bitmap(Path.Combine(Dir, "Test", "Blue.png")))
            {
                Assert.Equal(new Size(40, 30), B.Size);
                Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), B.GetPixel(20, 15).ToArgb());
            }
            string BoxPng = Assert.Single(Directory.GetFiles(Path.Combine(Dir, "Test"), "Box_*.png"));  // drawn by PNGRender.Shape
            Assert.Contains(Path.GetFileName(BoxPng), Page);
            using (Bitmap B = new Bitmap(BoxPng)) Assert.True(RedLeft(B) >= 0);
            string Test = File.ReadAllText((string)Args[9]);
            Assert.Contains("src=\"Test.html\"", Test);
            Assert.Contains("width:640px;height:360px", Test);
        }

        [Fact]
        public void Gif_OneFramePerMovieFrameAtMovieSize()
        {
            Movie M = MakeMovie();
            Assert.True(Gif(M, Dir, 0, M.TotalFrames - 1));
            using (Bitmap B = new Bitmap(Path.Combine(Dir, "Test.gif")))
            {
                Assert.Equal(10, B.GetFrameCount(FrameDimension.Time));
                Assert.Equal(new Size(640, 360), B.Size);
                int[] Left = Enumerable.Range(0, 10).Select(i => { B.SelectActiveFrame(FrameDimension.Time, i); return RedLeft(B); }).ToArray();
                Assert.InRange(Left[9] - Left[0], 190, 210);
            }
        }

        // Rule: an end frame past the movie's last frame still gives a complete GIF, ending in the trailer byte.
        [Fact]
        public void Gif_EndPastLastFrameStillEndsWithTrailer()
        {
            Movie M = MakeMovie();
            Assert.True(Gif(M, Dir, 0, M.TotalFrames + 5));
            byte[] D = File.ReadAllBytes(Path.Combine(Dir, "Test.gif"));
            Assert.Equal(0x3B, D[D.Length - 1]);
            using (Bitmap B = new Bitmap(Path.Combine(Dir, "Test.gif"))) Assert.Equal(10, B.GetFrameCount(FrameDimension.Time));
        }

        // Rule: numbers in the exported script use a decimal point whatever the culture.
        [Fact]
        public void Html_PartialEasingInTimelineWrittenWithPointsUnderCommaCulture()
        {
            NeedEntryAssembly();
            Movie M = MakeMovie();
            string TName; Timeline T = M.Library.AddTimeline(M, out TName);
            Sprite In = AddSprite(T.TimelineData.CurrentScene.AddLayer(), "Blue");
            AddFrame(In, 0, 0, 0, true); AddFrame(In, 9, 0, 50, false);
            In[0].EasingType = LordaNo.CustomValues.EasingTypes.EaseInQuad;
            In[0].EasingStrength = new LordaNo.CustomValues.Percent(30);
            AddFrame(AddSprite(M.CurrentScene[0], TName), 0, 300, 200, false);
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            object[] Args = { null, M, "Test", Dir, "{Name}", "12", "ExportClean", false, null, null };
            Assert.True((bool)Run("HTMLExporter", "ToHtml", Args));
            Assert.Contains("Pos=(0.70*Pos)+(0.30*", File.ReadAllText(Path.Combine(Dir, "Test.html")));
        }

        // Reads the AVI headers back from the bytes: RIFF size, avih (us/frame, frames, width, height), 00db chunks.
        static int[] AviHeader(string File, out byte[] D)
        {
            D = System.IO.File.ReadAllBytes(File);
            Assert.Equal("RIFF", Encoding.ASCII.GetString(D, 0, 4));
            Assert.Equal("AVI ", Encoding.ASCII.GetString(D, 8, 4));
            Assert.Equal(D.Length - 8, BitConverter.ToInt32(D, 4));
            int A = IndexOf(D, "avih", 0) + 8;
            return new[] { BitConverter.ToInt32(D, A), BitConverter.ToInt32(D, A + 16), BitConverter.ToInt32(D, A + 32), BitConverter.ToInt32(D, A + 36) };
        }
        static int IndexOf(byte[] D, string Tag, int From)
        {
            byte[] T = Encoding.ASCII.GetBytes(Tag);
            for (int i = From; i <= D.Length - 4; i++) if (D[i] == T[0] && D[i + 1] == T[1] && D[i + 2] == T[2] && D[i + 3] == T[3]) return i;
            return -1;
        }
        // Leftmost red x in the n-th 24-bit BGR frame of the movi list.
        static int AviRedLeft(byte[] D, int N, int W, int H)
        {
            int Off = IndexOf(D, "movi", 0) + 4 + N * (W * H * 3 + 8);
            Assert.Equal("00db", Encoding.ASCII.GetString(D, Off, 4));
            int Left = -1;
            for (int i = 0; i < W * H * 3; i += 3)
                if (IsRed(D[Off + 8 + i + 2], D[Off + 8 + i + 1], D[Off + 8 + i]) && (Left < 0 || (i / 3) % W < Left)) Left = (i / 3) % W;
            return Left;
        }

        [Fact]
        public void Avi_ValidRiffWithOneFramePerMovieFrame()
        {
            Movie M = MakeMovie();
            Assert.True(Avi(M, Dir, 12, 0, M.TotalFrames - 1));
            int[] H = AviHeader(Path.Combine(Dir, "Test.avi"), out byte[] D);
            Assert.Equal(new[] { 1000000 / 12, 10, 640, 360 }, H);
            Assert.InRange(AviRedLeft(D, 9, 640, 360) - AviRedLeft(D, 0, 640, 360), 190, 210);
        }

        [Fact]
        public void Images_OnePngPerFrameShowingTheBoxMove()
        {
            Movie M = MakeMovie();
            Assert.True(Img(M, Dir, 0, M.TotalFrames - 1));
            string Sub = Path.Combine(Dir, "Test_ImageExport");
            Assert.Equal(10, Directory.GetFiles(Sub, "*.png").Length);
            int[] Left = new int[10];
            for (int i = 0; i < 10; i++)
                using (Bitmap B = new Bitmap(Path.Combine(Sub, "Test" + i + ".png")))
                {
                    Assert.Equal(new Size(640, 360), B.Size);
                    Left[i] = RedLeft(B);
                }
            Assert.True(Left.Zip(Left.Skip(1), (a, b) => b > a).All(x => x), string.Join(",", Left));
            Assert.InRange(Left[9] - Left[0], 190, 210);
        }

        [Fact]
        public void Widget_ZipHoldsExportedPageIconAndConfig()
        {
            NeedEntryAssembly();
            Assert.True(Widget(MakeMovie(), Dir));
            Assert.False(Directory.Exists(Path.Combine(Dir, "Test")));  // staging folder removed after zipping
            using (ZipFile Z = new ZipFile(Path.Combine(Dir, "Test.zip")))
            {
                string Read(string Name) { using (var R = new StreamReader(Z.GetInputStream(Z.GetEntry(Name)))) return R.ReadToEnd(); }
                Assert.Contains("Hello export", Read("index.html"));
                Assert.Contains("img/", Read("index.html"));
                Assert.NotNull(Z.GetEntry("img/Blue.png"));
                using (Bitmap B = new Bitmap(Z.GetInputStream(Z.GetEntry("icon.png"))))   // the movie's icon, "Blue", at 144x144
                    Assert.Equal(new[] { 144, 144, Color.Blue.ToArgb() }, new[] { B.Width, B.Height, B.GetPixel(72, 72).ToArgb() });
                string Config = Read("config.xml");
                Assert.Contains("id=\"com.example.test\"", Config);
                Assert.Contains("width=\"640\" height=\"360\"", Config);
                Assert.Contains("<content src=\"index.html\"/>", Config);
            }
        }
    

        // Rule: the start/end range counts frames across all scenes; a single frame image goes straight into the folder.
        [Fact]
        public void FrameRange_SelectsFramesAcrossScenes()
        {
            Movie M = MakeMovie(TwoScenes: true);
            Assert.True(Gif(M, Dir, 8, 11));
            using (Bitmap B = new Bitmap(Path.Combine(Dir, "Test.gif"))) Assert.Equal(4, B.GetFrameCount(FrameDimension.Time));
            Assert.True(Avi(M, Dir, 12, 8, 11));
            Assert.Equal(4, AviHeader(Path.Combine(Dir, "Test.avi"), out byte[] D)[1]);
            Assert.True(Img(M, Dir, 8, 11));
            Assert.Equal(new[] { "Test10.png", "Test11.png", "Test8.png", "Test9.png" },
                Directory.GetFiles(Path.Combine(Dir, "Test_ImageExport")).Select(Path.GetFileName).OrderBy(x => x));
            Assert.True(Img(M, Dir, 10, 10));
            using (Bitmap B = new Bitmap(Path.Combine(Dir, "Test10.png"))) Assert.InRange(RedLeft(B), 240, 300); // scene 2's box at x 300
            string Other = Path.Combine(Dir, "rev");
            Refused(() => Gif(M, Other, 5, 2));
            Refused(() => Avi(M, Other, 12, 5, 2));
            Refused(() => Img(M, Other, 5, 2));
            Assert.False(Directory.Exists(Other));
        }

        // Rule: AVI frames are cut to a width divisible by 4 and an even height; the frame rate sets
        // both the time step through the movie and the header's microseconds a frame.
        [Fact]
        public void Avi_SizeRoundedDownAndRateSetsFrameCount()
        {
            Assert.True(Avi(MakeMovie(603, 401), Dir, 6, 0, 9));
            Assert.Equal(new[] { 1000000 / 6, 5, 600, 400 }, AviHeader(Path.Combine(Dir, "Test.avi"), out byte[] D));
        }

        // Job: HTML export of two HTML-filled buttons whose line borders differ in colour: each gets its own border rule.
        [Fact]
        public void Html_ButtonsWithDifferentBorderColoursKeepTheirOwnStyle()
        {
            NeedEntryAssembly();
            Movie M = MakeMovie();
            Layer L = M.CurrentScene.AddLayer();
            foreach (var C in new[] { new HCColor(0, 255, 0), new HCColor(255, 0, 255) })
                AddFrame(AddSprite(L, M.Library.AddItem(new Button("Go", false) { FillType = ButtonFillTypes.HTML, BorderColor = C })), 0, 300, 200, false);
            Assert.True((bool)Run("HTMLExporter", "ToHtml", null, M, "Test", Dir, "{Name}", "12", "ExportClean", false, null, null));
            string Page = File.ReadAllText(Path.Combine(Dir, "Test.html"));
            Assert.Contains("border-color:#00FF00", Page);
            Assert.Contains("border-color:#FF00FF", Page);
        }

        // Job: HTML export's video posters (PNGRender.Video, called without and with the play icon, as HTMLExporter
        // does for a video with a preview image), for a video whose name has a dot: two files, named as the page names them.
        [Fact]
        public void VideoPosters_DotInName_PlainAndPlayAreTwoFiles()
        {
            Directory.CreateDirectory(Dir);
            foreach (bool Play in new[] { false, true })
                LordaNo.Utilities.PNGRender.Video(MakeMovie(), new Video { PreviewImage = "Blue" }, "intro.final", 1, 1, 1, Dir + "/", null, Play);
            Assert.True(File.Exists(Path.Combine(Dir, "Video_intro.final.png")));
            Assert.True(File.Exists(Path.Combine(Dir, "Video_intro.final_Play.png")));
        }

        // Job: an image saved through the image saver in JPEG mode is written as a JPEG file, and the saver says "jpg".
        [Fact]
        public void ImageSaver_JpegMode_WritesJpeg()
        {
            Directory.CreateDirectory(Dir);
            Assert.Equal("jpg", LordaNo.Utilities.ImageCompress.SaveHCImage(new HCImage(8, 8), Dir + "/pic.jpg", ImageExport.ImageExportJPEG, false));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(Dir, "pic.jpg")).Take(2).ToArray());
        }

        // Rule: the widget needs an app id of letters, digits, '.' and '-' with at least one dot.
        [Theory]
        [InlineData("")]
        [InlineData("myapp")]
        [InlineData("com.my app")]
        public void Widget_RefusesBadAppId(string AppId)
        {
            Movie M = MakeMovie();
            M.AppId = AppId;
            Refused(() => Widget(M, Dir));
            Assert.False(Directory.Exists(Dir));
        }
    }
}
