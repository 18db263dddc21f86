using System;
using System.Diagnostics;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using LordaNo.Animation;
using LordaNo.CustomValues;
using LordaNo.Utilities;
using LordaNo.VectorDrawing;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using Xunit;

namespace Tests.Model
{
    /// <summary>Movie files as AnimatorForm joins the model: Save, Open (Movie.Load), Import, ImportLibrary, backups.</summary>
    public class MovieFileTests : IDisposable
    {
        internal readonly string Dir = Path.Combine(Path.GetTempPath(), "ModelT" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public MovieFileTests() { Directory.CreateDirectory(Dir); }

        public void Dispose() { Directory.Delete(Dir, true); }

        internal static HCImage Picture(int W, int H, HCColor Left, HCColor Right)
        {
            var I = new HCImage(W, H);
            var G = HCGraphics.FromImage(I);
            G.FillRectangle(new HCBrush(Left), new HCRectangle(0, 0, W / 2, H));
            G.FillRectangle(new HCBrush(Right), new HCRectangle(W / 2, 0, W - W / 2, H));
            G.Dispose();
            return I;
        }

        /// <summary>A sprite of Item with one frame per (time, x, y).</summary>
        internal static Sprite AddSprite(Layer L, string Item, params int[] TXY)
        {
            var S = new Sprite(L) { ItemName = Item };
            for (int i = 0; i + 2 < TXY.Length; i += 3)
                S.AddFrame(new Frame(S) { Time = TXY[i], X = TXY[i + 1], Y = TXY[i + 2], Visible = true });
            L.AddSprite(S);
            return S;
        }

        const string Svg = "<svg><rect x=\"10\" y=\"10\" width=\"20\" height=\"20\" fill=\"#00ff00\"/></svg>";

        Movie Build()
        {
            var M = new Movie();
            M.Clear();
            M.Width = 320; M.Height = 240; M.Title = "Two scenes";
            M.Library.AddImage("Pic", Picture(40, 30, HCColors.Red, HCColors.Blue), null);
            string TextName, BoxName, ButtonName;
            M.Library.AddText("Hello", out TextName);
            M.Library.AddBox(out BoxName);
            M.Library.AddButton("Go", out ButtonName);
            File.WriteAllText(Dir + "logo.svg", Svg);
            M.Library.AddDrawing(new DrawingData(Dir + "logo.svg", 100), "Logo");
            M.Library.AddScriptFile("Code", "var a = 1;", LinkFileTypes.Embedded, null);
            M.Library.AddSound("Beep", new byte[] { 0xFF, 0xFB, 1, 2, 3 }, null);
            M[0].Name = "First";
            Layer L1 = M[0].AddLayer(), L2 = M[0].AddLayer();
            AddSprite(L1, "Pic", 0, 100, 80, 10, 200, 120);
            AddSprite(L1, TextName, 0, 160, 200);
            AddSprite(L2, BoxName, 0, 260, 180);
            AddSprite(L2, ButtonName, 5, 60, 200);
            var S2 = new Scene(M) { Name = "Second" };
            M.AddScene(1, S2);
            AddSprite(S2.AddLayer(), "Logo", 0, 160, 120);
            return M;
        }

        /// <summary>The steps of AnimatorForm.Save: Animation.xml and the media in a folder, zipped to the .hani.</summary>
        string Save(Movie M, string Name)
        {
            string SaveDir = Dir + Guid.NewGuid().ToString("N") + Path.DirectorySeparatorChar, File1 = Dir + Name;
            Directory.CreateDirectory(SaveDir);
            HCIO.Save(SaveDir + "Animation.xml", M.ToXml());
            M.Library.SaveMedia(SaveDir + "Images" + Path.DirectorySeparatorChar);
            new FastZip().CreateZip(File1, SaveDir, true, null);
            return File1;
        }

        /// <summary>Movie.Load's tamper check, read (not changed): the running exe and both DLLs beside it written close together.</summary>
        static bool LoadCheckPasses()
        {
            string Exe = SystemInformation.ExecutablePath, Folder = Path.GetDirectoryName(Exe);
            Func<string, bool> Close = N => Math.Abs((File.GetLastWriteTime(Exe) - File.GetLastWriteTime(Path.Combine(Folder, N))).TotalSeconds) < SystemInformation.BoobySeconds;
            return Tools.IsDebugPC || (Close("PeldeLia.dll") && Close("LordaNo.dll"));
        }

        // Job: Save then Open. Under the test runner the exe is xunit.console.exe, whose date is not the DLLs',
        // so Movie.Load stops at its tamper check without a change; the file is then read through the
        // pieces Load is made of (the archive, Scene(Movie, XmlNode), the library reader).
        [Fact]
        public void SaveThenOpen_ReadsTheSameMovieBack()
        {
            Movie M = Build();
            string File1 = Save(M, "movie.hani");
            var M2 = new Movie();
            M2.Clear();
            M2.Load(null, File1);
            if (LoadCheckPasses())
            {
                Assert.Equal(File1, M2.Filename);
                Assert.Equal(M.ToXml(), M2.ToXml());
            }
            else
            {
                Assert.Null(M2.Filename);
                Assert.Equal(0, M2.Library.Count);
                M2.LoadLibrary(null, File1);
                new FastZip().ExtractZip(File1, Dir + "x", null);
                var Doc = new PeldeLia.Xml.XmlDocument();
                Doc.Load(Dir + "x/Animation.xml");
                M2.RemoveScene(M2[0]);
                for (var X = Doc.DocumentElement.FirstChild; X != null; X = X.NextSibling)
                    if (X.Name == "Scene") M2.AddScene(M2.SceneCount, new Scene(M2, X));
                Assert.Equal(M.Library.ToXml(), M2.Library.ToXml());
                Assert.Equal(2, M2.SceneCount);
                for (int i = 0; i < 2; i++) Assert.Equal(M[i].ToXml(), M2[i].ToXml());
            }
            Assert.Equal("Second", M2[1].Name);
            Assert.Equal(200, M2[0][1][1][1].X); // layers and sprites stack newest first: Pic's second frame
            var Pic = ((BitmapItem)M2.Library["Pic"]).Bitmap;
            Assert.Equal("#FF0000", Tools.FromColor(Pic.GetColor(5, 5)));
            Assert.Equal("#0000FF", Tools.FromColor(Pic.GetColor(35, 5)));
            Assert.Equal(new byte[] { 0xFF, 0xFB, 1, 2, 3 }, (byte[])M2.Library["Beep"].Value);
        }

        // Error path: a file that is not a movie archive reaches the code's own refusal, MessageForm.Show
        // (whose form the licence check stops here with an exception), and the movie stays as it was.
        [Fact]
        public void Open_FileThatIsNotAMovie_IsRefused()
        {
            File.WriteAllText(Dir + "notes.hani", "plain text");
            Movie M = Build();
            string Before = M.ToXml();
            Assert.Contains("MessageForm.Show", Record.Exception(() => M.LoadLibrary(null, Dir + "notes.hani")).StackTrace);
            if (LoadCheckPasses())
                Assert.Contains("MessageForm.Show", Record.Exception(() => M.Load(null, Dir + "notes.hani")).StackTrace);
            else
                M.Load(null, Dir + "notes.hani");
            Assert.Equal(Before, M.ToXml());
            Assert.Null(M.Filename);
        }

        // Job: Import of each kind AnimatorForm.Import accepts, through the calls it makes.
        [Fact]
        public void Import_EachKind_AddsItsLibraryItem()
        {
            Picture(8, 8, HCColors.Red, HCColors.Blue).Save(Dir + "pic.png", HCImageFormats.Png);
            File.WriteAllText(Dir + "logo.svg", Svg);
            File.WriteAllBytes(Dir + "beep.mp3", new byte[] { 0xFF, 0xFB, 9 });
            File.WriteAllText(Dir + "code.js", "var a = 1;");
            File.WriteAllText(Dir + "look.css", "p { color: red }");
            File.WriteAllText(Dir + "data.xml", "<a>1</a>");
            var M = new Movie();
            M.Clear();
            Library L = M.Library;
            L.AddImage("pic", new HCImage(Dir + "pic.png"), Dir + "pic.png");
            L.AddDrawing(new DrawingData(Dir + "logo.svg", 100), "logo");
            L.AddSound("beep", HCIO.LoadBytes(Dir + "beep.mp3"), Dir + "beep.mp3");
            L.AddScriptFile("code", HCIO.Load(Dir + "code.js"), LinkFileTypes.Embedded, Dir + "code.js");
            L.AddCSSFile("look", HCIO.Load(Dir + "look.css"), LinkFileTypes.Embedded, Dir + "look.css");
            L.AddXMLFile("data", HCIO.Load(Dir + "data.xml"), LinkOnlyFileTypes.External, Dir + "data.xml");
            Assert.Equal(6, L.Count);
            Assert.Equal("#0000FF", Tools.FromColor(((BitmapItem)L["pic"]).Bitmap.GetColor(6, 2)));
            Assert.Equal(1, ((Drawing)L["logo"]).DrawingData.Count);
            Assert.Equal(new byte[] { 0xFF, 0xFB, 9 }, (byte[])L["beep"].Value);
            Assert.Equal("var a = 1;", (string)(Script)L["code"].Value);
            Assert.Equal("p { color: red }", (string)(CSS)L["look"].Value);
            Assert.Equal("<a>1</a>", (string)(XMLSource)L["data"].Value);
            Assert.Equal(LibraryItemTypes.ScriptFile, L["code"].Type);
            // Importing under a name already there replaces that item.
            L.AddScriptFile("code", "var b = 2;", LinkFileTypes.Embedded, null);
            Assert.Equal(6, L.Count);
            Assert.Equal("var b = 2;", (string)(Script)L["code"].Value);
        }

        // Job: ImportLibrary takes another movie's library items and leaves this movie's scenes and items alone.
        [Fact]
        public void ImportLibrary_AddsTheOtherMoviesItems()
        {
            string Other = Save(Build(), "other.hani");
            var M = new Movie();
            M.Clear();
            M.Title = "Mine";
            string Own;
            M.Library.AddRoundBox(out Own);
            AddSprite(M[0].AddLayer(), Own, 0, 10, 10);
            M.LoadLibrary(null, Other);
            Assert.Equal(8, M.Library.Count);
            Assert.IsType<RoundBox>(M.Library[Own]);
            Assert.Equal("#0000FF", Tools.FromColor(((BitmapItem)M.Library["Pic"]).Bitmap.GetColor(35, 5)));
            Assert.StartsWith("var a = 1;", (string)(Script)M.Library["Code"].Value); // exact: see the skipped test below
            Assert.IsType<Drawing>(M.Library["Logo"]);
            Assert.Equal(1, M.SceneCount);
            Assert.Equal(1, M[0].LayerCount);
            Assert.Equal("Mine", M.Title);
            Assert.False(Directory.Exists(SystemInformation.TempFolder + "/DrarevexAnimationLoadLibrary"));
        }

        // Job: File > Import Library in the editor (AnimatorTab.LoadLibrary) marks the movie unsaved, so Quit, New and Open ask first.
        [Fact]
        public void ImportLibraryInTheEditor_MarksTheMovieUnsaved()
        {
            string Other = Save(Build(), "other.hani");
            var Tab = new DalraNia.Controls.AnimatorTab();
            LordaNo.LocalChange.Saved = true;
            Tab.LoadLibrary(Other);
            Assert.IsType<Drawing>(Tab.Movie.Library["Logo"]);
            Assert.False(LordaNo.LocalChange.Saved);
        }

        [Fact]
        public void SaveThenOpen_KeepsEmbeddedFilesAsTheyWere()
        {
            var M = new Movie();
            M.Clear();
            M.LoadLibrary(null, Save(Build(), "m.hani"));
            Assert.Equal("var a = 1;", (string)(Script)M.Library["Code"].Value);
        }

        // Save then Open: an option item set to padding 10 (the plain checkbox default) comes back with 10, not the option default 25.
        [Fact]
        public void SaveThenOpen_OptionWithPadding10_KeepsIt()
        {
            var M = new Movie();
            M.Clear();
            string Name;
            M.Library.AddInputOption(false, out Name).Padding = 10;
            var M2 = new Movie();
            M2.Clear();
            M2.LoadLibrary(null, Save(M, "option.hani"));
            Assert.Equal(10, ((InputCheckbox)M2.Library[Name]).Padding);
        }

        // Save then Open: a toggle button whose icon symbol is set to the star (the plain button default) comes back with the star, not the toggle default.
        [Fact]
        public void SaveThenOpen_ToggleWithStarSymbol_KeepsIt()
        {
            var M = new Movie();
            M.Clear();
            string Name;
            M.Library.AddToggleButton("Go", out Name).IconSymbol = Symbols.Star;
            var M2 = new Movie();
            M2.Clear();
            M2.LoadLibrary(null, Save(M, "toggle.hani"));
            Assert.Equal(Symbols.Star, ((Button)M2.Library[Name]).IconSymbol);
        }

        // Library > Duplicate of an imported image, then Save and Open: the copy keeps its source file, so it can still be reloaded.
        [Fact]
        public void DuplicateImportedImage_SaveThenOpen_KeepsItsSource()
        {
            Picture(8, 8, HCColors.Red, HCColors.Blue).Save(Dir + "pic.png", HCImageFormats.Png);
            var M = new Movie();
            M.Clear();
            var Pic = M.Library.AddImage("pic", new HCImage(Dir + "pic.png"), Dir + "pic.png");
            string Id = M.Library.AddItem(Pic.Duplicate());
            var M2 = new Movie();
            M2.Clear();
            M2.LoadLibrary(null, Save(M, "dup.hani"));
            Assert.Equal(Dir + "pic.png", ((BitmapItem)M2.Library[Id]).Source);
        }

        // A sound placed only inside a timeline that a scene sprite shows counts as in use.
        [Fact]
        public void InUse_ItemOnlyInsideAPlacedTimeline()
        {
            var M = new Movie();
            M.Clear();
            M.Library.AddSound("Beep", new byte[] { 0xFF, 0xFB, 1, 2, 3 }, null);
            string TName;
            Timeline T = M.Library.AddTimeline(M, out TName);
            AddSprite(T.TimelineData.CurrentScene.AddLayer(), "Beep", 0, 10, 10);
            AddSprite(M[0].AddLayer(), TName, 0, 50, 50);
            Assert.True(M.InUse("Beep", true));
        }

        static readonly string[] BackupKeys = { "AutoBackup", "AutoBackupRevisions", "AutoBackupMovieFolder", "AutoBackupFolder", "AutoSave", "AutoSaveMinutes" };

        void WithSettings(Action A)
        {
            var Old = Array.ConvertAll(BackupKeys, K => SoftwareSettings.GetString(K));
            try { A(); }
            finally { for (int i = 0; i < BackupKeys.Length; i++) SoftwareSettings.SetString(BackupKeys[i], Old[i]); }
        }

        // Rule behind Save: SaveBackups keeps Revisions-1 rolling copies, newest in (1), none when disabled.
        [Fact]
        public void SaveBackups_RollsCopies() => WithSettings(() =>
        {
            string F = Dir + "m.hani", C = " " + Lang.Get("Copy") + "(";
            var SM = new SaveManager(null);
            File.WriteAllText(F, "1");
            SoftwareSettings.SetBoolean("AutoBackup", false);
            SM.SaveBackups(F);
            Assert.Single(Directory.GetFiles(Dir));
            SoftwareSettings.SetBoolean("AutoBackup", true);
            SoftwareSettings.SetInteger("AutoBackupRevisions", 3);
            SoftwareSettings.SetBoolean("AutoBackupMovieFolder", true);
            foreach (var V in new[] { "2", "3", "4" }) { SM.SaveBackups(F); File.WriteAllText(F, V); }
            Assert.Equal("3", File.ReadAllText(Dir + "m" + C + "1).hani"));
            Assert.Equal("2", File.ReadAllText(Dir + "m" + C + "2).hani"));
            Assert.False(File.Exists(Dir + "m" + C + "3).hani"));
            // A backup of a backup keeps the plain name; a set backup folder is made and used.
            SM.SaveBackups(Dir + "m" + C + "1).hani");
            Assert.Equal("3", File.ReadAllText(Dir + "m" + C + "2).hani"));
            SoftwareSettings.SetBoolean("AutoBackupMovieFolder", false);
            SoftwareSettings.SetString("AutoBackupFolder", Dir + "b/");
            SM.SaveBackups(F);
            Assert.Equal("4", File.ReadAllText(Dir + "b/m" + C + "1).hani"));
            SM.Dispose();
        });

        // Rule: autosave fires OnSave on the timer once the interval has passed and the user has paused (Move).
        [Fact]
        public void AutoSave_FiresWhenIdle_NotWhileMoving() => WithSettings(() =>
        {
            SoftwareSettings.SetBoolean("AutoSave", true);
            SoftwareSettings.SetInteger("AutoSaveMinutes", 0);
            SaveManager Idle = new SaveManager(null), Busy = new SaveManager(null);
            int IdleSaves = 0, BusySaves = 0;
            Idle.OnSave += () => IdleSaves++;
            Busy.OnSave += () => BusySaves++;
            var Watch = Stopwatch.StartNew();
            while (IdleSaves == 0 && Watch.ElapsedMilliseconds < 15000)
            {
                Busy.Move();
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Idle.Dispose();
            Busy.Dispose();
            Assert.Equal(1, IdleSaves);
            Assert.Equal(0, BusySaves);
        });
    }
}
