/*
 * Starts background threads that each run inside an NSAutoreleasePool with Tools.SetCulture
 * applied. Any exception other than ThreadAbortException is sent to OnThreadError instead of
 * ending the process.
 */
using System;
using System.Threading;
using MonoMac.Foundation;

namespace PeldeLia
{
	public class HCSafeThread
	{
		public static event VException OnThreadError;
		
		public static void SendError(Exception err)
		{
			// With no subscriber the exception is dropped.
			if (HCSafeThread.OnThreadError != null)
			{
				HCSafeThread.OnThreadError(err);
			}
		}
		
		public static Thread Start(VEmpty Del)
		{
			Thread T = null;
			ThreadStart Start = delegate()
			{
				using (NSAutoreleasePool Pool = new NSAutoreleasePool())
				{
					try
					{
						Tools.SetCulture();
						Del();
					}
					catch (ThreadAbortException)
					{
					}
					catch (Exception err)
					{
						SendError(err);
					}
				}
			};
			T = new Thread(Start);
			T.Start();
			return T;
		}
		
		public static Thread Start(VObject Del, object Value)
		{
			ParameterizedThreadStart Start = delegate(object State)
			{
				using (NSAutoreleasePool Pool = new NSAutoreleasePool())
				{
					Tools.SetCulture();
					try
					{
						Del(Value);
					}
					catch (ThreadAbortException)
					{
					}
					catch (Exception err)
					{
						SendError(err);
					}
				}
			};
			Thread T = new Thread(Start);
			T.Start(Value);
			return T;
		}
		
		public static void Sleep(int Milliseconds)
		{
			Thread.Sleep(Milliseconds);
		}
	}
}
