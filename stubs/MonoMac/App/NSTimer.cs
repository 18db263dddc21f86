// Stand-in for MonoMac (Foundation): NSTimer on a WinForms timer that fires on the UI thread, and
// NSRunLoop, whose pass runs the pending WinForms messages.
using System;
using System.Windows.Forms;

namespace MonoMac.Foundation
{
	public enum NSRunLoopMode
	{
		Default
	}

	public class NSRunLoop : NSObject
	{
		static readonly NSRunLoop MyCurrent = new NSRunLoop();

		public static NSRunLoop Current { get { return MyCurrent; } }

		/// <summary>Handles the input and timers that are due, then returns.</summary>
		public void LimitDateForMode(NSRunLoopMode mode)
		{
			if (IsUiThread) Application.DoEvents();
		}
	}

	public class NSTimer : NSObject
	{
		Timer MyTimer;
		NSAction MyAction;

		NSTimer(double seconds, NSAction action)
		{
			MyAction = action;
			InvokeOnMainThread(delegate
			{
				MyTimer = new Timer();
				MyTimer.Interval = Math.Max(1, (int)Math.Round(seconds * 1000));
				MyTimer.Tick += OnTick;
				MyTimer.Start();
			});
		}

		public static NSTimer CreateRepeatingScheduledTimer(double seconds, NSAction action)
		{
			return new NSTimer(seconds, action);
		}

		void OnTick(object Sender, EventArgs e)
		{
			if (MyAction != null) MyAction();
		}

		/// <summary>
		/// Stops the timer. From another thread (a finalizer, say) the stop is queued, not waited for, as
		/// Cocoa's invalidate does not block; once the UI thread is gone there is no timer left to stop.
		/// </summary>
		public void Invalidate()
		{
			Timer T = MyTimer;
			MyTimer = null;
			if (T == null) return;
			if (IsUiThread) { T.Stop(); T.Dispose(); }
			else if (UiThread.IsAlive && UiControl.IsHandleCreated) BeginInvokeOnMainThread(delegate { T.Stop(); T.Dispose(); });
		}

		protected override void Dispose(bool disposing)
		{
			Invalidate();
			base.Dispose(disposing);
		}
	}
}
