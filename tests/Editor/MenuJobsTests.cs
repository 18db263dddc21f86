using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using DalraNia.Controls;
using DalraNia.Forms;
using LordaNo.Controls;
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using Xunit;
using static Tests.TestHelpers;
using Keys = System.Windows.Forms.Keys;

namespace Tests.Editor
{
    /// <summary>Jobs reached through the File and Help menus, the Scenes list and the Preferences tab.</summary>
    public class MenuJobsTests
    {
        static MenuJobsTests() { DrarevexSettings.Language = LanguageNames.USEnglish; }

        // Job: Preferences - in a window as wide as the main one every row takes its click: Override Proxy turns on.
        [Fact]
        public void WidePreferencesTakeClicksOnEveryRow() => InTempHome(() =>
        {
            var Tab = new PreferencesTab();
            Tab.Bounds = new HCRectangle(0, 0, 1591, 860);
            var Ed = (PropertyEditor)((ScrollControl)Tab.Controls[0]).Control;
            PropertyBoolean Box = null;
            for (int i = 0; i < Ed.Controls.Count; i++)
                if (Ed.Controls[i] is PropertyBoolean B && B.Name.Value == "~OverrideProxy") Box = B;
            var At = new HCPoint(Ed.Left + Box.Left + 115 + Box.Height / 2, Ed.Top + Box.Top + Box.Height / 2);
            try
            {
                Tab.HitTest(HitTests.MouseDown, new HCMouseEvent(At.X, At.Y, MouseButtons.Left, 0));
                Tab.HitTest(HitTests.MouseUp, new HCMouseEvent(At.X, At.Y, MouseButtons.Left, 0));
                Assert.True(SoftwareSettings.GetBoolean("OverrideProxy", false));
            }
            finally { SoftwareSettings.SetString("OverrideProxy", null); }
        });

        // Job: Start - the title screen (trial form) paints its film strip inside the strip's box (white at its left edge), not above it.
        [Fact]
        public void TitleScreenPaintsTheFilmStripInItsBox()
        {
            var I = new HCImage(400, 300);
            var G = HCGraphics.FromImage(I);
            DalraNia.Forms.DrawDialog.Render(new HCEvent(G, new HCRectangle(0, 0, 400, 300)), new HCRectangle(0, 50, 400, 200));
            G.Dispose();
            Assert.Equal(255, I.GetColor(15, 150).G);
            Assert.NotEqual(255, I.GetColor(15, 40).G);
        }

        // Job: File > Open - a filter whose last extension has no ';' after it allows that extension too, as the save dialog does.
        [Fact]
        public void OpenDialogFilterKeepsItsLastExtension()
        {
            var D = new OpenFileDialog();
            D.Filter = "*.jpg;*.jpeg;*.png;*.bmp;*.tif;*.tiff";
            var Panel = (MonoMac.AppKit.NSOpenPanel)typeof(OpenFileDialog).GetField("MyDialog", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(D);
            Assert.Equal(new[] { "jpg", "jpeg", "png", "bmp", "tif", "tiff" }, Panel.AllowedFileTypes);
        }

        // Job: Preferences' Interface - Dark is saved, and the start (AppDelegate's ArtColors.Load) brings it back.
        [Fact]
        public void DarkInterfaceIsSavedAndLoadedAgainAtStart() => InTempHome(() =>
        {
            try
            {
                new PreferencesTab.Preferences().Interface = Interfaces.Dark;
                Assert.Contains("<Interface>Dark</Interface>", File.ReadAllText(SoftwareSettings.AppDirectory + "Settings.xml"));
                // a new start begins with the light interface
                ArtColors.Interface = Interfaces.Light;
                ArtColors.Load();
                Assert.Equal(Interfaces.Dark, ArtColors.Interface);
            }
            finally
            {
                SoftwareSettings.SetString("Interface", null);
                ArtColors.Interface = Interfaces.Light;
            }
        });

        // Job: a Properties dropdown - the movie's Scale moved on from Fit (arrow key on the dropdown) applies Stretch to the movie.
        [Fact]
        public void ScaleDropdownAppliesItsValue()
        {
            var M = PlayerTests.MakeMovie();
            var Ed = new PropertyEditor();
            new ScrollControl { Control = Ed, Bounds = new HCRectangle(0, 0, 300, 2000) };
            Ed.SetUndoHistory(LordaNo.LocalChange.Get(M).Undo);
            Ed.SetObject(M, "Movie");
            PropertyChoice Scale = null;
            for (int i = 0; i < Ed.Controls.Count; i++)
                if (Ed.Controls[i] is PropertyChoice C && C.Name.Value == "~Scale") Scale = C;
            Assert.Equal(LordaNo.Animation.MovieScale.Fit, M.Scale);
            Assert.True(Scale.RunShortcut("MoveDown"));
            Assert.Equal(LordaNo.Animation.MovieScale.Stretch, M.Scale);
        }

        // Job: Scenes - the current scene deleted in the scene list, then the list applied as AnimatorForm applies it on OK.
        [Fact]
        public void DeletingTheCurrentSceneLeavesTheOther()
        {
            var M = PlayerTests.MakeMovie();
            var V = new SceneListViewer { SceneList = M.SceneList };
            V.Bounds = new HCRectangle(0, 0, 300, 300);
            V.Controls[0].Focus();
            Assert.True(V.ProcessCmdKey(new ShortcutKey(Keys.Delete)));
            var L = V.SceneList;
            L.ApplyTempNames();
            M.SceneList = L;
            Assert.Equal(1, M.SceneCount);
            Assert.Equal("Second", M.CurrentScene.Name);
        }

        static string StandIn([CallerFilePath] string Here = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Here), "..", "..", "stubs", "WebStandIn", "bin", "Debug", "WebStandIn.exe"));

        // Job: Update - the update file, asked of the server stand-in through the proxy settings, names a newer version, which is reported.
        [Fact]
        public void UpdateCheckReportsTheNewerVersion()
        {
            string Dir = Path.Combine(Path.GetTempPath(), "MenuTWeb" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(Dir, "Downloads"));
            File.WriteAllText(Path.Combine(Dir, "Downloads", "Animator-99.1.0.zip"), "zip");
            var L = new TcpListener(IPAddress.Loopback, 0);
            L.Start();
            int Port = ((IPEndPoint)L.LocalEndpoint).Port;
            L.Stop();
            var Server = Process.Start(new ProcessStartInfo("mono", "\"" + StandIn() + "\" " + Port + " \"" + Dir + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            Server.OutputDataReceived += (s, e) => { };
            Server.BeginOutputReadLine();
            string[] Keys = { "OverrideProxy", "ProxyAddress", "ProxyPort" }, Saved = new string[3];
            for (int i = 0; i < 3; i++) Saved[i] = SoftwareSettings.GetString(Keys[i], null);
            string OldUrl = SoftwareSettings.UpdateUrl, Found = null;
            VString Report = V => Found = V;
            try
            {
                for (int i = 0; i < 100; i++)
                {
                    try { using (new TcpClient("127.0.0.1", Port)) break; } catch (SocketException) { Thread.Sleep(100); }
                }
                SoftwareSettings.SetBoolean("OverrideProxy", true);
                SoftwareSettings.SetString("ProxyAddress", "http://127.0.0.1");
                SoftwareSettings.SetInteger("ProxyPort", Port);
                // as AppDelegate sets it for version 4
                SoftwareSettings.UpdateUrl = "https://updates.example/Download.aspx?Name=Downloads/Animator4MacPAD.xml";
                Update.OnUpdateFound += Report;
                Update.BackgroundCheck();
                Update.StopBackground();
                for (int i = 0; i < 200 && Found == null; i++) Thread.Sleep(50);
                Assert.Equal("99.1.0", Found);
            }
            finally
            {
                Update.OnUpdateFound -= Report;
                SoftwareSettings.UpdateUrl = OldUrl;
                for (int i = 0; i < 3; i++) SoftwareSettings.SetString(Keys[i], Saved[i]);
                // SIGTERM lets the stand-in take its certificate out of the trust store
                Process.Start("kill", "-TERM " + Server.Id).WaitForExit();
                if (!Server.WaitForExit(5000)) Server.Kill();
                Directory.Delete(Dir, true);
            }
        }
    }
}
