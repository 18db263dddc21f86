// Stand-in for MonoMac (Foundation): NSObject and kin, written on WinForms for Mono. Handles are
// plain numbers handed out per object, and an object can be found by its handle once the handle has
// been read; InvokeOnMainThread runs on the thread NSApplication.Init ran on.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MonoMac.Foundation
{
	public delegate void NSAction();

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute() {}
		public RegisterAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}

	public class NSObject : IDisposable
	{
		static long LastHandle;
		static readonly Dictionary<IntPtr, WeakReference> Live = new Dictionary<IntPtr, WeakReference>();
		internal static Control UiControl;
		internal static Thread UiThread;
		static int Registered;
		IntPtr MyHandle;
		bool Known;

		public NSObject()
		{
			MyHandle = new IntPtr(Interlocked.Increment(ref LastHandle));
		}

		/// <summary>Wraps the object that already has this handle.</summary>
		public NSObject(IntPtr handle)
		{
			MyHandle = handle;
			Known = true;
		}

		public virtual IntPtr Handle
		{
			get
			{
				if (!Known && MyHandle != IntPtr.Zero) Register();
				return MyHandle;
			}
		}

		void Register()
		{
			Known = true;
			lock (Live)
			{
				Live[MyHandle] = new WeakReference(this);
				if (++Registered % 1024 != 0) return;
				List<IntPtr> Dead = new List<IntPtr>();
				foreach (KeyValuePair<IntPtr, WeakReference> Pair in Live) if (!Pair.Value.IsAlive) Dead.Add(Pair.Key);
				foreach (IntPtr Key in Dead) Live.Remove(Key);
			}
		}

		internal static NSObject Lookup(IntPtr handle)
		{
			WeakReference W;
			lock (Live) if (Live.TryGetValue(handle, out W)) return W.Target as NSObject;
			return null;
		}

		public virtual NSObject Copy()
		{
			NSObject Clone = (NSObject)MemberwiseClone();
			Clone.MyHandle = new IntPtr(Interlocked.Increment(ref LastHandle));
			Clone.Known = false;
			return Clone;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (Known) lock (Live) if (Live.ContainsKey(MyHandle) && Live[MyHandle].Target == this) Live.Remove(MyHandle);
			MyHandle = IntPtr.Zero;
		}

		internal static bool IsUiThread
		{
			get { return UiControl == null || Thread.CurrentThread == UiThread; }
		}

		/// <summary>Runs the action on the UI thread and waits for it.</summary>
		public void InvokeOnMainThread(NSAction action)
		{
			if (IsUiThread) action();
			else UiControl.Invoke((MethodInvoker)delegate { action(); });
		}

		/// <summary>Queues the action on the UI thread and returns at once.</summary>
		public void BeginInvokeOnMainThread(NSAction action)
		{
			if (UiControl == null) action();
			else UiControl.BeginInvoke((MethodInvoker)delegate { action(); });
		}
	}

	/// <summary>Memory is managed by the CLR, so the pool only marks a scope.</summary>
	public class NSAutoreleasePool : NSObject
	{
	}

	public class NSError : NSObject
	{
		public NSError(string description) { Description = description; }
		public string Description { get; private set; }
	}
}
