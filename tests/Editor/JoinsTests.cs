using System;
using System.IO;
using System.Linq;
using System.Text;
using LordaNo.Animation;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using Xunit;
using static Tests.TestHelpers;

namespace Tests.Editor
{
    public class JoinsTests
    {
        // Job: a click on a drop group's second button (AnimatorForm's Circle, Star, filters) runs it and saves it first among the favourites under the toolbar's key.
        [Fact]
        public void Toolbar_DropGroupClick_SavesFavourite() => InTempHome(() =>
        {
            var Bar = new HCToolbar { Width = 3000 };
            Bar.SetFavs("JoinsT", null);
            foreach (var Id in new[] { "AddA", "AddB" }) Bar.AddButton("~" + Id, Id, null, null).Optional = "Shapes";
            string Run = null;
            Bar.ButtonClick += B => Run = B.Id;
            Bar.Refresh();
            Bar["AddB"].OnMouseUp(new HCMouseEvent(1, 1, MouseButtons.Left, 0));
            Assert.Equal("AddB", Run);
            Assert.Equal("AddB", SoftwareSettings.GetString("TBFav_JoinsT"));
            SoftwareSettings.SetString("TBFav_JoinsT", null);
        });

        public class ScriptOwner { public LordaNo.CustomValues.Script OnLoad { get; set; } }

        // Job: in a Script tab, an item of a Script Options submenu (handed on with its menu item, as the menu bar hands a
        // click or shortcut on through AnimatorForm) is typed into the script; a command such as Select All, run while a
        // menu has the keys, is not.
        [Fact]
        public void ScriptTab_TypesScriptOptionsButNoCommandIds()
        {
            var Math = new HCMenuItem("Math", "ScriptOptionsMath", null, null);
            var Pi = new HCMenuItem("Math.PI", "Math.PI", null, null);
            Math.AddItem(Pi);
            var Tab = new DalraNia.Forms.ScriptTab();
            Tab.SetEvent(new ScriptOwner(), "Owner", "OnLoad");
            Tab.OnToolBarSelect(new HCMenuItem("~SelectAll", "SelectAll", null, null), "SelectAll");
            Tab.OnToolBarSelect(Pi, "Math.PI");
            Assert.Equal("Math.PI", Find<HCTextBox>(Tab).Text);
        }

        // Job: a .wav import is turned into MP3 by Lame (the lame stand-in beside the program), and the
        // library's sound decodes back through it for its waveform.
        [Fact]
        public void Sound_WavImportThroughLame_DecodesBack()
        {
            string Wav = Path.Combine(Path.GetTempPath(), "JoinsT.wav"), Mp3 = Path.ChangeExtension(Wav, ".mp3");
            int N = 22050;
            using (var W = new BinaryWriter(File.Create(Wav)))
            {
                W.Write(Encoding.ASCII.GetBytes("RIFF")); W.Write(36 + N * 2); W.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                W.Write(16); W.Write((short)1); W.Write((short)1); W.Write(N); W.Write(N * 2); W.Write((short)2); W.Write((short)16);
                W.Write(Encoding.ASCII.GetBytes("data")); W.Write(N * 2);
                for (int i = 0; i < N; i++) W.Write((short)(8000 * Math.Sin(i / 8.0)));
            }
            Lame.WavToMp3(Wav, Mp3);
            var Sound = new Movie().Library.AddSound("Beep", HCIO.LoadBytes(Mp3), Wav);
            Assert.True(Sound.GetImageData().Count > 1);
            File.Delete(Wav); File.Delete(Mp3);
        }

        // Job: the waveform the HTML export draws for a sound starts at the samples after the data chunk header.
        [Fact]
        public void WaveFile_SamplesReadAfterDataHeader()
        {
            string Wav = Path.Combine(Path.GetTempPath(), "JoinsT2.wav");
            int N = 1000;
            using (var W = new BinaryWriter(File.Create(Wav)))
            {
                W.Write(Encoding.ASCII.GetBytes("RIFF")); W.Write(36 + N * 2); W.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                W.Write(16); W.Write((short)1); W.Write((short)1); W.Write(44100); W.Write(88200); W.Write((short)2); W.Write((short)16);
                W.Write(Encoding.ASCII.GetBytes("data")); W.Write(N * 2);
                for (int i = 0; i < N; i++) W.Write((short)16000);
            }
            double Seconds = 0;
            var Data = new LordaNo.CustomValues.WaveFile(Wav).GetDrawData(ref Seconds);
            File.Delete(Wav);
            Assert.NotEmpty(Data);
            Assert.All(Data, Y => Assert.Equal((16000 + 32768) * 200 / 65536, Y));
        }

        // Job: the Properties panel names each [Editable] property, its help, its enum choices and the
        // object's type through Lang ("~" + name); each such key has a US English word.
        [Fact]
        public void Lang_EveryEditableKey_HasUSEnglishWord()
        {
            using (var R = new StreamReader(typeof(DalraNia.MainClass).Assembly.GetManifestResourceStream("DalraNia.Languages.USEnglish.xml")))
                Lang.Add(R.ReadToEnd());
            var Missing = new[] { typeof(Movie), typeof(DalraNia.MainClass) }.SelectMany(A => A.Assembly.GetTypes())
                .SelectMany(T => T.GetProperties().Where(P => P.IsDefined(typeof(LordaNo.CustomValues.EditableAttribute), true))
                    .SelectMany(P => new[] { T.Name, P.Name, P.GetCustomAttributes(typeof(LordaNo.CustomValues.EditableAttribute), true)
                        .Cast<LordaNo.CustomValues.EditableAttribute>().First().Help?.TrimStart('~') }
                        .Concat(P.PropertyType.IsEnum ? Enum.GetNames(P.PropertyType) : new string[0])))
                .Where(K => K != null && Lang.GetWords(K, LanguageNames.USEnglish) == "").Distinct();
            Assert.Empty(Missing);
        }
    }
}
