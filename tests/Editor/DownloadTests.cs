using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using DalraNia.Forms;
using LordaNo.Controls;
using LordaNo.Forms;
using PeldeLia;
using Xunit;

namespace Tests.Editor
{
    /// <summary>The ClipArt and Demos tabs ask the stand-in server (stubs/WebStandIn) through the program's proxy settings.</summary>
    public class DownloadTests : IDisposable
    {
        static DownloadTests() { DrarevexSettings.Language = LanguageNames.USEnglish; }

        readonly Process Server;
        readonly string[] Saved = new string[3];
        static readonly string[] Keys = { "OverrideProxy", "ProxyAddress", "ProxyPort" };

        static string StandIn([CallerFilePath] string Here = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Here), "..", "..", "stubs", "WebStandIn", "bin", "Debug", "WebStandIn.exe"));

        public DownloadTests()
        {
            var L = new TcpListener(IPAddress.Loopback, 0);
            L.Start();
            int Port = ((IPEndPoint)L.LocalEndpoint).Port;
            L.Stop();
            Server = Process.Start(new ProcessStartInfo("mono", "\"" + StandIn() + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            Server.OutputDataReceived += (s, e) => { };
            Server.BeginOutputReadLine();
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) break; } catch (SocketException) { Thread.Sleep(100); }
            }
            for (int i = 0; i < 3; i++) Saved[i] = SoftwareSettings.GetString(Keys[i], null);
            SoftwareSettings.SetBoolean("OverrideProxy", true);
            SoftwareSettings.SetString("ProxyAddress", "http://127.0.0.1");
            SoftwareSettings.SetInteger("ProxyPort", Port);
        }

        public void Dispose()
        {
            for (int i = 0; i < 3; i++) SoftwareSettings.SetString(Keys[i], Saved[i]);
            // SIGTERM lets the stand-in take its certificate out of the trust store
            Process.Start("kill", "-TERM " + Server.Id).WaitForExit();
            if (!Server.WaitForExit(5000)) Server.Kill();
        }

        /// <summary>Waits for the tab's worker thread to fill its grid (the tab's only child is its scroll control).</summary>
        static GridViewer Wait(MultiTabControl Tab)
        {
            var Grid = (GridViewer)((ScrollControl)Tab.Controls[0]).Control;
            for (int i = 0; i < 300 && Grid.Count == 0 && Grid.Error == null; i++) Thread.Sleep(50);
            Thread.Sleep(200);
            Assert.Null(Grid.Error);
            return Grid;
        }

        static string Click(MultiTabControl Tab, HCControl Button)
        {
            var Grid = (GridViewer)((ScrollControl)Tab.Controls[0]).Control;
            string Got = null;
            var X = Tab.Controls[0].Left + Grid.Left + Button.Left + Button.Width / 2;
            var Y = Tab.Controls[0].Top + Grid.Top + Button.Top + Button.Height / 2;
            if (Tab is ClipArtTab C) C.OnDownload += (s, u) => Got = u; else ((DemosTab)Tab).OnDownload += (s, u) => Got = u;
            Tab.HitTest(HitTests.MouseDown, new HCMouseEvent(X, Y, MouseButtons.Left, 0));
            Tab.HitTest(HitTests.MouseUp, new HCMouseEvent(X, Y, MouseButtons.Left, 0));
            return Got;
        }

        // Job: ClipArt - a search lists the matching art; clicking one hands its file address on for download.
        [Fact]
        public void ClipArtSearchListsArtAndClickGivesItsAddress()
        {
            var Tab = new ClipArtTab();
            Tab.Bounds = new HCRectangle(0, 0, 800, 600);
            Assert.Equal(0, Tab.Search("  STAR "));
            var Grid = Wait(Tab);
            Assert.Equal(2, Grid.Count);
            var B = (DalraNia.Controls.ClipArtButton)Grid[0];
            Assert.Contains("star", B.Title, StringComparison.OrdinalIgnoreCase);
            Assert.Equal(B.Url, Click(Tab, B));
            Assert.StartsWith("http", B.Url);
            Assert.Contains("star.", B.Url);
        }

        // Job: Demos - the gallery lists its demos (title, address, pro flag); clicking one hands its address on.
        [Fact]
        public void DemosListsGalleryAndClickGivesItsAddress()
        {
            var Tab = new DemosTab();
            Tab.Bounds = new HCRectangle(0, 0, 800, 600);
            var Grid = Wait(Tab);
            Assert.Equal(2, Grid.Count);
            DemoButton Free = null, Pro = null;
            for (int i = 0; i < 2; i++) if (((DemoButton)Grid[i]).Pro) Pro = (DemoButton)Grid[i]; else Free = (DemoButton)Grid[i];
            Assert.Contains("Empty", Free.Title);
            Assert.Contains("Night", Pro.Title);
            Assert.EndsWith(".hani", Pro.Reference);
            Assert.Equal(Free.Reference, Click(Tab, Free));
        }
    }
}
