using System;
using System.IO;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia;

namespace PeldeLia
{

	/// <summary>Retreives information about system resources and is also able to retrieve and set certain 
	/// data about them.</summary>
	public class SystemInformation{

		public static int BoobySeconds
		{
			get
			{
				// Debug machines get an hour instead of a minute.
				if(Tools.IsDebugPC){return 3600;}
				return 60;
			}
		}

		/// <summary>Exits the application without confirmation.</summary>
		public static void Exit() {MonoMac.AppKit.NSApplication.SharedApplication.Terminate(HCBaseForm.CurrentAppDelegate);}
		/// <summary>Gets or sets the position of the cursor.</summary>
		public static HCPoint CursorPosition{
			get {return MyCursorPosition;}
			set {MyCursorPosition = value;}
		}
		static HCPoint MyCursorPosition = new HCPoint();
		/// <summary>Gets the width, in pixels, of a sizable border around the perimeter of a window.
		///</summary>
		public static int FormBorder{
			get{return 0;}
		}
		/// <summary>Gets the height, in pixels, of a sizable border around the perimeter of a window.
		///</summary>
		public static int TitleHeight{
			get{return 0;}
		}
		/// <summary>Gets the width, in pixels, of a vertical scroll bar.</summary>
		public static int VerticalScrollBarWidth{get{return 15+(int)(Art.InterfaceSize*0.6);}}
		/// <summary>Gets the height, in pixels, of a horizontal scroll bar.</summary>
		public static int HorizontalScrollBarHeight{get{return 15+(int)(Art.InterfaceSize*0.6);}}
		
		/// <summary>
		/// Returns the full frame of the screen holding the form's center, not an area reduced by
		/// menu bar or dock.
		/// </summary>
		public static HCRectangle GetWorkingArea(HCForm Control)
		{
			return new HCRectangle(FindScreen(Control).Frame);
		}

		public static HCRectangle[] GetAllWorkingAreas()
		{
			HCRectangle[] Areas = new HCRectangle[MonoMac.AppKit.NSScreen.Screens.Length];
			for(int i = 0; i < MonoMac.AppKit.NSScreen.Screens.Length; i++)
			{
				Areas[i] = new HCRectangle(MonoMac.AppKit.NSScreen.Screens[i].Frame);
			}
			return Areas;
		}

		/// <summary>
		/// Picks the screen whose frame contains the form's center point; if none does, as when the
		/// form straddles a gap between screens, the main screen is used.
		/// </summary>
		static MonoMac.AppKit.NSScreen FindScreen(HCForm F)
		{
			System.Drawing.PointF Center = new System.Drawing.PointF(F.Frame.Left + F.Frame.Width/2,
				                               F.Frame.Top + F.Frame.Height/2);
			for(int i = 0; i < MonoMac.AppKit.NSScreen.Screens.Length; i++)
			{
				if(MonoMac.AppKit.NSScreen.Screens[i].Frame.Contains(Center))
				{
					return MonoMac.AppKit.NSScreen.Screens[i];
				}
			}
			return MonoMac.AppKit.NSScreen.MainScreen;
		}

		public static void DoEvents() {}

		public static string ExecutablePath{
			get{
				string Sandbox = System.Reflection.Assembly.GetEntryAssembly().Location;
				return Sandbox;
			}
		}

		public static string Sandbox{
			get{
				return MySandbox;
			}
			set{
				MySandbox = value;
			}
		}
		static string MySandbox = null;

		public static string DownloadFolder
		{
			get
			{
				// Removes every "Desktop" in the desktop path, not only the last folder, then
				// appends "Downloads/" with a trailing separator.
				return Environment.GetFolderPath(Environment.SpecialFolder.Desktop).Replace("Desktop", string.Empty) + "Downloads/";
			}
		}

		public static string MyDocumentsFolder
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			}
		}

		public static string AppFolder
		{
			get{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			}
		}

		public static string GlobalAppFolder
		{
			get
			{
				// Off the Mac the shared application-data folder is used; on the Mac the per-user
				// folder stands in for it.
				if(!Tools.IsRunningOnMac) return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				return AppFolder;
			}
		}

		public static string TempFolder
		{
			get{
				string Folder = Path.GetTempPath();
				// Strips one trailing separator so callers can join names with their own
				// separator. Throws on an empty temp path.
				if(Folder[Folder.Length - 1] == Path.DirectorySeparatorChar) Folder = Folder.Substring(0, Folder.Length - 1);
				return Folder;
			}
		}
	}
}
