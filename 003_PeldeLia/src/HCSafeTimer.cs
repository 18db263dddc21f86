/*
 * Runs a delegate on a repeating NSTimer, calling Tools.SetCulture before each call and passing
 * null as the argument. Period is in milliseconds and is converted to seconds; for example, 500
 * becomes 0.5. Change replaces the timer with a new one at the new period, and Dispose invalidates
 * it.
 */
using System;
using MonoMac.Foundation;

namespace PeldeLia
{
    public class HCSafeTimer : IDisposable
    {
        NSTimer MyTimer;
        VObject MyDel;

        public HCSafeTimer(VObject Del, int Due, int Period)
        {
            MyDel=Del;
            MyTimer=NSTimer.CreateRepeatingScheduledTimer(Period / 1000d, () =>
                                       {
                Tools.SetCulture();
                Del(null);
            });
        }

        public void Change(int Due, int Period)
        {
            // The old timer is invalidated first, so only one timer fires MyDel at a time.
            if (MyTimer!=null)
            {
                MyTimer.Invalidate();
                MyTimer.Dispose();
            }
            MyTimer=NSTimer.CreateRepeatingScheduledTimer(Period / 1000d,()=>{
                                           Tools.SetCulture();
                                           MyDel(null);
            });
        }

        public void Dispose()
        {
            if (MyTimer!=null)
            {
                MyTimer.Invalidate();
                MyTimer.Dispose();
                MyTimer=null;
            }
        }

    }

}
