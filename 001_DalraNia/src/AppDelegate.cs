/*
 * Starts a MonoMac app and opens its main form. The constructor stores the command-line arguments
 * that do not start with "-". FinishedLaunching loads settings, colors, languages and icons,
 * starts a background update check, then runs Tools.FindNextTime against a temporary sprite cache.
 * If that returns true, it shows AnimatorForm with the first stored argument; otherwise it exits.
 * Files the system opens before the form exists replace the stored arguments, so launch picks them
 * up.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Forms;
using LordaNo;
using DalraNia.Forms;

namespace DalraNia
{
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
        /// <summary>
        /// Static, so the constructor, OpenFiles and FinishedLaunching all share this one array of
        /// file paths.
        /// </summary>
        private static string[] Args;
        private AnimatorForm MyForm = null;

        public AppDelegate(string[] NewArgs)
        {
            // The first pass counts the kept arguments so the array is sized exactly; for example
            // {"-x","a","b"} gives Count 2 and Args {"a","b"}.
            int Count = 0;
            for (int i = 0; i < NewArgs.Length; ++i) if (!NewArgs[i].StartsWith("-")) ++Count;
            Args = new string[Count];
            int J = 0;
            for (int i = 0; i < NewArgs.Length; ++i)
            {
                if (!NewArgs[i].StartsWith("-"))
                {
                    Args[J] = NewArgs[i];
                    ++J;
                }
            }
        }

        public override void OpenFiles(NSApplication sender, string[] filenames)
        {
            // While the form is not yet created, these names become the launch file list. Once the
            // form exists but is hidden, the names are ignored.
            if (MyForm == null) Args = filenames;
            else if (MyForm.Visible) MyForm.OpenFiles(filenames);
        }

        public override void FinishedLaunching(NSObject notification)
        {
            try
            {
                // Core
                HCBaseForm.CurrentAppDelegate = this;
                // Errors raised on worker threads are shown through the same handler as launch
                // errors.
                HCSafeThread.OnThreadError += OnThreadError;
                SystemInformation.Sandbox = "Animator";
                DrarevexSettings.Load();
                SoftwareSettings.Load("Animator", "AN");
                ArtColors.Load();
                SoftwareSettings.Logo = new HCImage(typeof(MainClass), "DalraNia4.png");
                Art.OnDrawDialogBack += Forms.DrawDialog.Render;
                Art.OnMeasureDialogMenu += Forms.DrawDialog.MenuBounds;
                if (Tools.IsDebugPC) SoftwareSettings.UpdateUrl = "https://updates.example/Content/Files/Downloads/Animator" + Tools.Version.Major + "MacPAD.xml";
                else SoftwareSettings.UpdateUrl = "https://updates.example/Download.aspx?Name=Downloads/Animator" + Tools.Version.Major + "MacPAD.xml";

                // Languages
                Lang.Load("DalraNia.Languages");

                // Icons
                Icons.Load();

                // Sprites
                Update.BackgroundCheck();
                // The cache is only needed for the check and is disposed right after it.
                SpriteCache TempCache = new SpriteCache(false);
                bool CheckRes = Tools.FindNextTime(TempCache, MouseCache.E14);
                TempCache.Dispose();
                if (CheckRes)
                {
                    string FileName = null;
                    // Only the first path is opened; a null name is passed when no path was given.
                    if (Args.Length > 0) FileName = Args[0];
                    MyForm = new AnimatorForm(FileName);
                    MyForm.OnClosed += OnMainClose;
                    MyForm.Show();
                    Update.StopBackground();
                }
                else
                {
                    Tools.Track("MacCancel");
                    SystemInformation.Exit();
                }
            }
            catch (Exception err)
            {
                MainClass.ShowError(err);
            }
        }

        private void OnThreadError(Exception err)
        {
            MainClass.ShowError(err);
        }

        private void OnMainClose(object Sender)
        {
            SystemInformation.Exit();
        }

        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            // Returning false keeps the app running after its last window closes; OnMainClose
            // exits instead.
            return false;
        }
    }
}
