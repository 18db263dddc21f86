using System;
using System.IO;
using PeldeLia;
using PeldeLia.Menus;
using Xunit;

namespace Tests.Editor
{
    public class JoinsTests
    {
        // Runs the body with the settings folder in a fresh temp folder, then restores it.
        static void InTempHome(Action Body)
        {
            string Old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string Dir = Path.Combine(Path.GetTempPath(), "JoinsT" + Guid.NewGuid());
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
            try { Body(); }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Old);
                Directory.Delete(Dir, true);
            }
        }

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
    }
}
