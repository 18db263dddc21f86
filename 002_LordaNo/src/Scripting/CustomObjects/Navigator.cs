/*
 * Supplies scripts with browser-style identification read from the core software settings and
 * version; each property is rebuilt on every read, and userAgent and appVersion both format the
 * version as major.minor.build.
 */
using Core = PeldeLia;
using System;
using LordaNo.Scripting.Objects;

namespace LordaNo.Scripting.CustomObjects
{
    internal class Navigator
    {
        #region Constructor

        public Navigator()
        {
        }

		#endregion
		#region Properties

        [Declared(Foreign = true)]
        public string userAgent
        {
            // Combines the software name and version, the operating system version and the .NET
            // runtime version into one semicolon-separated string.
            get { return @"Hippo (" + Core.SoftwareSettings.SoftwareName + @" " + Core.Tools.Version.Major + "." + Core.Tools.Version.Minor + "." + Core.Tools.Version.Build + ";" + Environment.OSVersion + @"; .NET CLR " + Environment.Version + @";)"; }
        }

        [Declared(Foreign = true)]
        public string appName
        {
            get { return Core.SoftwareSettings.FullSoftwareName; }
        }

        [Declared(Foreign = true)]
        public string appVersion
        {
            get { return Core.Tools.Version.Major.ToString() + "." + Core.Tools.Version.Minor.ToString() + "." + Core.Tools.Version.Build.ToString(); }
        }

		#endregion
    }
}
