/*
 * Starts the Cocoa application: sets the embedded PNG resource as the app icon, installs an
 * AppDelegate built from the command-line arguments, and runs the event loop inside an autorelease
 * pool. If the loop throws, the exception is passed to ShowError on the main thread. After the
 * loop ends or fails, Lang.SaveTempAndSend runs before the pool is released.
 */
using System;
using System.Reflection;
using System.IO;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;
using LordaNo.Forms;
using PeldeLia;
using PeldeLia.Languages;

namespace DalraNia
{
    class MainClass
    {
        static void Main(string[] args)
		{
			NSApplication.Init();

			// Set up the App Icon
			Assembly ThisAssembly = Assembly.GetExecutingAssembly();
			Stream Stream = ThisAssembly.GetManifestResourceStream("DalraNia.DalraNia4.png");
			NSImage AppImage = NSImage.FromStream(Stream);
			Stream.Close ();
			NSApplication.SharedApplication.ApplicationIconImage = AppImage;

			// Start the Application
			using (NSAutoreleasePool pool = new NSAutoreleasePool())
            {
                AppDelegate Delegate = new AppDelegate(args);
                NSApplication.SharedApplication.Delegate = Delegate;
                try
                {
                    // FinishLaunching must come before Run, and Run blocks until the application
                    // stops.
                    NSApplication.SharedApplication.FinishLaunching();
                    NSApplication.SharedApplication.Run();
                }
                catch(Exception err)
                {
                    PeldeLia.Tools.WriteLine("Crash!");

                    // Show the error on the main thread.
                    NSObject Invoker = new NSObject();
                    Invoker.InvokeOnMainThread(() => { ShowError(err); });
                }
                PeldeLia.Languages.Lang.SaveTempAndSend();
            }
        }
        /// <summary>
        /// Wraps a native NSError in an exception for ShowError and returns the same error
        /// unchanged.
        /// </summary>
        private static NSError NativeError(NSApplication App, NSError Err)
        {
            ShowError(new System.Exception(Err.Description));
            return Err;
        }
        public static void ShowError(System.Exception err)
        {
            Tools.WriteLine("Fatal Error:\r\n" + err.ToString());
            // The result from ErrorForm is passed straight to LastChance before the process exits.
            bool SendOff = ErrorForm.ShowError(err);
			ErrorForm.LastChance (SendOff);
            SystemInformation.Exit();
        }
    }
}
