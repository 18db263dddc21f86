// Stand-in for MonoMac (AppKit): NSApplication runs the WinForms message loop; a modal session shows
// its window, disables the other windows and is pumped by RunModalSession.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Flags]
	public enum NSApplicationPresentationOptions
	{
		Default = 0,
		AutoHideDock = 1,
		AutoHideMenuBar = 4
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void FinishedLaunching(NSObject notification) {}
		public virtual void OpenFiles(NSApplication sender, string[] filenames) {}
		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) { return false; }
	}

	public class NSApplication : NSResponder
	{
		static NSApplication MyShared;
		internal readonly List<NSWindow> Windows = new List<NSWindow>();
		internal readonly List<NSWindow> KeyOrder = new List<NSWindow>();
		readonly Dictionary<IntPtr, List<Form>> Sessions = new Dictionary<IntPtr, List<Form>>();
		int LastSession;
		bool Terminated;

		/// <summary>Makes the calling thread the UI thread; errors in handlers leave Run, as in Cocoa.</summary>
		public static void Init()
		{
			if (UiControl != null) return;
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
			UiThread = Thread.CurrentThread;
			Control C = new Control();
			IntPtr Created = C.Handle;
			UiControl = C;
		}

		public static NSApplication SharedApplication
		{
			get
			{
				if (MyShared == null) MyShared = new NSApplication();
				return MyShared;
			}
		}

		public NSApplicationDelegate Delegate { get; set; }
		public NSImage ApplicationIconImage { get; set; }
		public NSApplicationPresentationOptions PresentationOptions { get; set; }
		public NSWindow KeyWindow { get; internal set; }

		public void FinishLaunching()
		{
			if (Delegate != null) Delegate.FinishedLaunching(this);
		}

		/// <summary>
		/// The message loop, until Terminate. It returns to its caller, and the process ends once the
		/// UI thread is done, as after Cocoa's terminate, so no thread still running keeps it alive.
		/// </summary>
		public void Run()
		{
			if (!Terminated) Application.Run();
			if (!Terminated) return;
			Thread Ender = new Thread(() => { UiThread.Join(); Environment.Exit(0); });
			Ender.IsBackground = true;
			Ender.Start();
		}

		/// <summary>Closes the windows and ends Run.</summary>
		public void Terminate(NSObject sender)
		{
			InvokeOnMainThread(delegate
			{
				Terminated = true;
				Application.Exit();
			});
		}

		internal void WindowClosed()
		{
			if (Delegate == null || !Delegate.ApplicationShouldTerminateAfterLastWindowClosed(this)) return;
			foreach (NSWindow W in Windows) if (W.IsVisible) return;
			Terminate(this);
		}

		public IntPtr BeginModalSession(NSWindow window)
		{
			List<Form> Disabled = new List<Form>();
			foreach (NSWindow W in Windows)
			{
				if (W != window && W.HostForm.Visible && W.HostForm.Enabled)
				{
					W.HostForm.Enabled = false;
					Disabled.Add(W.HostForm);
				}
			}
			ReleaseCapture();
			IntPtr Session = new IntPtr(++LastSession);
			Sessions[Session] = Disabled;
			window.OrderFront(this);
			window.MakeKeyWindow();
			return Session;
		}

		/// <summary>Handles the pending events once; returns NSRunContinuesResponse.</summary>
		public int RunModalSession(IntPtr session)
		{
			Application.DoEvents();
			Thread.Sleep(5);
			return Terminated ? -1000 : -1002;
		}

		/// <summary>Runs a WinForms dialog as a Cocoa modal panel: the key window resigns, and is key again after it.</summary>
		internal T RunDialog<T>(Func<T> Show)
		{
			NSWindow Key = KeyWindow;
			if (Key != null) Key.ResignKey();
			ReleaseCapture();
			try { return Show(); }
			finally { if (Key != null && Key.IsVisible) Key.MakeKeyWindow(); }
		}

		// A modal window takes the mouse at once, as in Cocoa: WinForms holds the capture of a window whose
		// click is still being handled, and all clicks would go to that window while the modal one runs.
		void ReleaseCapture()
		{
			foreach (NSWindow W in Windows) if (W.HostForm.Capture) W.HostForm.Capture = false;
		}

		public void EndModalSession(IntPtr session)
		{
			List<Form> Disabled;
			if (!Sessions.TryGetValue(session, out Disabled)) return;
			Sessions.Remove(session);
			foreach (Form F in Disabled) if (!F.IsDisposed) F.Enabled = true;
		}
	}
}
