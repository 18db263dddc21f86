using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using PeldeLia;
using Xunit;
using static Tests.TestHelpers;

namespace Tests.Base
{
    public class SettingsPngTests
    {
        const string Tricky = "a<b & \"c\" 'd'\r\n\tline2";

        // Job: DrarevexSettings saved to Settings.xml and loaded again as the program starts up.
        [Fact]
        public void DrarevexSettings_SaveThenLoad_RestoresValues() => InTempHome(() =>
        {
            DrarevexSettings.Load();
            DrarevexSettings.SetString("BaseT.Text", Tricky);
            DrarevexSettings.SetInteger("BaseTInt", -42);
            DrarevexSettings.SetBoolean("BaseTBool", true);
            DrarevexSettings.Save();
            DrarevexSettings.SetString("BaseT.Text", "changed");
            DrarevexSettings.Load();
            Assert.Equal(Tricky, DrarevexSettings.GetString("BaseT.Text"));
            Assert.Equal(-42, DrarevexSettings.GetInteger("BaseTInt"));
            Assert.True(DrarevexSettings.GetBoolean("BaseTBool"));
            Assert.Equal(7, DrarevexSettings.GetInteger("BaseTNone", 7));
            foreach (var Key in new[] { "BaseT.Text", "BaseTInt", "BaseTBool" }) DrarevexSettings.SetString(Key, null);
        });

        // Job: SoftwareSettings saved and read back by Load, plus the recent-file list rule.
        [Fact]
        public void SoftwareSettings_SaveThenLoad_RestoresValues() => InTempHome(() =>
        {
            SoftwareSettings.Load("BaseTest", "AN");
            var Color = new HCColor(128, 255, 16, 0);
            SoftwareSettings.SetString("BaseTText", Tricky);
            SoftwareSettings.SetColor("BaseTColor", Color);
            SoftwareSettings.SetDouble("BaseTDouble", 1.5);
            SoftwareSettings.Save();
            // Load adds each saved key, and a key still held in memory (other tests set some) stops it.
            var Keys = System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(SoftwareSettings.AppDirectory + "Settings.xml"), "(?m)^\t<([^>/]+)>")
                .Cast<System.Text.RegularExpressions.Match>().Select(M => M.Groups[1].Value).Concat(new[] { "Recent1", "Recent2" }).ToArray();
            foreach (var Key in Keys) SoftwareSettings.SetString(Key, null);
            SoftwareSettings.Load("BaseTest", "AN");
            Assert.Equal(Tricky, SoftwareSettings.GetString("BaseTText"));
            Assert.Equal(Color, SoftwareSettings.GetColor("BaseTColor", HCColors.Transparent));
            Assert.Equal(1.5, SoftwareSettings.GetDouble("BaseTDouble"));

            // A file added again moves to the top, without a duplicate.
            SoftwareSettings.AddRecent("/x/a.anim");
            SoftwareSettings.AddRecent("/y/b.anim");
            SoftwareSettings.AddRecent("/x/a.anim");
            Assert.Equal("/x/a.anim", SoftwareSettings.GetString("Recent1"));
            Assert.Equal("/y/b.anim", SoftwareSettings.GetString("Recent2"));
            Assert.Null(SoftwareSettings.GetString("Recent3"));
            Assert.Equal("/x", SoftwareSettings.GetRecentDirectory());
            foreach (var Key in Keys) SoftwareSettings.SetString(Key, null);
        });

        static readonly byte[] Argb = {
            255, 255, 0, 0,   255, 0, 255, 0,   255, 0, 0, 255,   0, 0, 0, 0,
            255, 10, 20, 30,  200, 40, 50, 60,  255, 255, 255, 255, 255, 0, 0, 0 };

        // Read back with a plain PNG decoder, as A, R, G, B bytes.
        static byte[] Pixels(Stream Png)
        {
            using (var Image = new System.Drawing.Bitmap(Png))
            {
                var Data = new byte[Image.Width * Image.Height * 4];
                for (int i = 0; i < Data.Length; i += 4)
                {
                    var C = Image.GetPixel(i / 4 % Image.Width, i / 4 / Image.Width);
                    Data[i] = C.A; Data[i + 1] = C.R; Data[i + 2] = C.G; Data[i + 3] = C.B;
                }
                return Data;
            }
        }

        static HCImage Make()
        {
            var Image = new HCImage(4, 2);
            Marshal.Copy(Argb, 0, Image.CreatePointerToData(), Argb.Length);
            return Image;
        }

        // Job: an image saved as a 32-bit PNG reads back with the same pixels.
        [Fact]
        public void Png_SaveThenLoad_SamePixels()
        {
            var File = Path.Combine(Path.GetTempPath(), "BaseT" + Guid.NewGuid() + ".png");
            try
            {
                Make().SavePNG(File, 32);
                using (var Png = System.IO.File.OpenRead(File))
                    Assert.Equal(Argb, Pixels(Png));
            }
            finally
            {
                System.IO.File.Delete(File);
            }
        }

        // Bit depths and MakeSafe: 24 bits drops alpha, 8 bits goes through the palette, Safe makes alpha hard-edged.
        [Theory]
        [InlineData(24, false)]
        [InlineData(8, false)]
        [InlineData(32, true)]
        public void Png_DepthRules(int Bits, bool Safe)
        {
            var Expected = (byte[])Argb.Clone();
            for (int i = 0; i < Expected.Length; i += 4)
            {
                if (Bits == 24) Expected[i] = 255;
                if (Safe) Expected[i] = (byte)(Expected[i] > 128 ? 255 : 0);
            }
            string Data = Make().SavePNGToBase64(Bits, Safe);
            Assert.StartsWith("data:image/png;base64,", Data);
            Assert.Equal(Expected, Pixels(new MemoryStream(Convert.FromBase64String(Data.Substring(22)))));
        }

        // The base64 form has a size limit taken from the settings.
        [Fact]
        public void Png_Base64OverLimit_Throws()
        {
            var Image = new HCImage(40, 40);
            var Noise = new byte[40 * 40 * 4];
            new Random(1).NextBytes(Noise);
            Marshal.Copy(Noise, 0, Image.CreatePointerToData(), Noise.Length);
            SoftwareSettings.SetInteger("MaxBase64Size", 1);
            try
            {
                Assert.Throws<HiddenException>(() => Image.SavePNGToBase64(32));
            }
            finally
            {
                SoftwareSettings.SetString("MaxBase64Size", null);
            }
        }
    }
}
