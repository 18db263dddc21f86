using System;
using System.IO;
using LordaNo.Controls;
using PeldeLia;
using Xunit;

namespace Tests
{
    /// <summary>What several test classes share: a fresh settings folder, finding a tab's controls, mouse clicks.</summary>
    static class TestHelpers
    {
        /// <summary>Runs the body with the per-user settings folder pointed at a fresh temp folder, then restores it.</summary>
        public static void InTempHome(Action Body)
        {
            string Old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string Dir = Path.Combine(Path.GetTempPath(), "TestsHome" + Guid.NewGuid());
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
            try
            {
                Assert.StartsWith(Dir, SystemInformation.AppFolder);
                Body();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Old);
                Directory.Delete(Dir, true);
            }
        }

        /// <summary>The first control of type T under C (the tabs nest theirs in panels and scroll controls) that passes Ok.</summary>
        public static T Find<T>(HCControl C, Func<T, bool> Ok = null) where T : HCControl
        {
            if (C is T && (Ok == null || Ok((T)C))) return (T)C;
            for (int i = 0; i < C.Controls.Count; i++) { var F = Find(C.Controls[i], Ok); if (F != null) return F; }
            if (C is EditPanel && ((EditPanel)C).Control != null) return Find(((EditPanel)C).Control, Ok);
            if (C is ScrollControl && ((ScrollControl)C).Control != null) return Find(((ScrollControl)C).Control, Ok);
            return null;
        }

        /// <summary>The type names of those of Cs that are disposed and still called by the static language or interface-size event.</summary>
        public static System.Collections.Generic.List<string> DisposedStillCalled(System.Collections.Generic.List<HCControl> Cs)
        {
            var Found = new System.Collections.Generic.List<string>();
            var Flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            foreach (var D in new[] { (Delegate)typeof(DrarevexSettings).GetField("OnLanguageChanged", Flags).GetValue(null), (Delegate)typeof(PeldeLia.Utilities.Art).GetField("OnInterfaceSizeChanged", Flags).GetValue(null) })
                if (D != null)
                    foreach (var H in D.GetInvocationList())
                        if (H.Target is HCControl C && C.IsDisposed && Cs.Contains(C)) Found.Add(C.GetType().Name);
            return Found;
        }

        /// <summary>Sends the hit tests (mouse down, move, up …) at X, Y with the left button.</summary>
        public static void Mouse(HCControl C, int X, int Y, params HitTests[] Ts)
        {
            foreach (var T in Ts) C.HitTest(T, new HCMouseEvent(X, Y, MouseButtons.Left, 0));
        }
    }
}
