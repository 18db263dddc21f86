/*
 * Holds two export switches: whether a web app is allowed and whether offline caching is allowed.
 * Both are false until set, and nothing here acts on them.
 */
#region Using Directives


using PeldeLia;
using PeldeLia.Languages;

#endregion

namespace LordaNo.Utilities {
    public class WebAppExport {
        private bool MyAllowWebApp = false;
        private bool MyAllowCacheOffline = false;

        public WebAppExport() {
        }

        public bool AllowWebApp {
            get {
                return MyAllowWebApp;
            }
            set {
                MyAllowWebApp = value;
            }
        }

        public bool AllowCacheOffline {
            get {
                return MyAllowCacheOffline;
            }
            set {
                MyAllowCacheOffline = value;
            }
        }
    }
}
