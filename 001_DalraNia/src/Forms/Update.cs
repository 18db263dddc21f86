using System;
using System.Collections.Generic;
using System.Threading;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using LordaNo.Forms;

namespace DalraNia.Forms
{
	/// <summary>
	/// Looks for a newer version in the program's update file (SoftwareSettings.UpdateUrl, a PAD
	/// file naming Program_Version and Primary_Download_URL), through the program's own web
	/// requests and so its proxy settings. The dialog checks when shown and downloads the new
	/// version on OK; the background check reports a newer version through OnUpdateFound.
	/// </summary>
	internal class Update : HCForm
	{
		/// <summary>
		/// Raised with the new version number, on the checking thread.
		/// </summary>
		public static event VString OnUpdateFound;

		private static Update MyForm;
		private static readonly object MyLock = new object();
		private static bool MyBackground;
		private static bool MyReported;
		private static string MyFoundVersion;
		private static string MyFoundUrl;

		private Thread MyThread;
		private bool MyCheckNow;
		private string MyMessage;

		public Update(bool CheckNow) : base(false, false)
		{
			Text = Lang.Get("Update");
			Icon = ImageManager.GetIconFromImage("Update");
			MyCheckNow = CheckNow;
			AddDefaultDialogButton(DialogButtonTypes.AutoCancel);
			SetInnerSize(new HCSize(400, (int)(Art.TextHeight * 6)));
			CenterParent();
		}

		public static Update Create(bool CheckNow)
		{
			if (MyForm == null)
			{
				MyForm = new Update(CheckNow);
				MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.MyCheckNow = CheckNow;
			}
			return MyForm;
		}

		private static void MyForm_Disposed(object sender, EventArgs e)
		{
			MyForm = null;
		}

		/// <summary>
		/// Starts a check on its own thread. A newer version found before StopBackground is held
		/// back until then.
		/// </summary>
		public static void BackgroundCheck()
		{
			MyBackground = true;
			HCSafeThread.Start(new VEmpty(TBackgroundCheck));
		}

		/// <summary>
		/// Ends the background wait, reporting a newer version the check has already found.
		/// </summary>
		public static void StopBackground()
		{
			lock (MyLock)
			{
				MyBackground = false;
			}
			Report();
		}

		private static void TBackgroundCheck()
		{
			try
			{
				Check();
				Report();
			}
			catch (Exception E)
			{
				Tools.TrackError("Update " + E.Message);
			}
		}

		private static void Report()
		{
			lock (MyLock)
			{
				if (MyBackground || MyReported || MyFoundVersion == null)
				{
					return;
				}
				MyReported = true;
			}
			if (OnUpdateFound != null)
			{
				OnUpdateFound(MyFoundVersion);
			}
		}

		/// <summary>
		/// Reads the update file and returns true when it names a version above this one.
		/// </summary>
		private static bool Check()
		{
			XmlDocument X = new XmlDocument();
			X.LoadXml(Tools.DownloadText(SoftwareSettings.UpdateUrl));
			List<XmlNode> Versions = X.GetElementsByTagName("Program_Version");
			List<XmlNode> Urls = X.GetElementsByTagName("Primary_Download_URL");
			string NewVersion = Versions[0].InnerText.Trim();
			if (new Version(NewVersion) > Tools.Version)
			{
				MyFoundUrl = Urls.Count > 0 ? Urls[0].InnerText.Trim() : null;
				MyFoundVersion = NewVersion;
				return true;
			}
			return false;
		}

		protected override void OnShown(EventArgs e)
		{
			if (MyCheckNow)
			{
				MyMessage = Lang.Get("UpdateChecking");
				MyThread = HCSafeThread.Start(new VEmpty(TCheck));
			}
			base.OnShown(e);
		}

		private void TCheck()
		{
			bool Found = false;
			string Message;
			try
			{
				Found = Check();
				Message = Found ? Lang.Get("Update") + " " + MyFoundVersion + "\r\n\r\n" + Lang.Get("UpdateAvailable") : Lang.Get("UpdateNone");
				Tools.Track(Tools.PlatformCode + "Update");
			}
			catch (Exception E)
			{
				Message = Lang.Get("ErrorUpdate") + "\r\n" + E.Message;
			}
			MyThread = null;
			try
			{
				Invoke(new VEmpty(() => ShowResult(Message, Found)));
			}
			catch
			{
			}
		}

		private void ShowResult(string Message, bool Found)
		{
			Rendering = false;
			MyMessage = Message;
			ClearDialogButtons();
			if (Found && MyFoundUrl != null)
			{
				AddDefaultDialogButton(DialogButtonTypes.OK);
				AddDialogButton(DialogButtonTypes.AutoCancel);
			}
			else
			{
				AddDefaultDialogButton(DialogButtonTypes.AutoOK);
			}
			OnResize(null);
			Invalidate();
			Rendering = true;
		}

		/// <summary>
		/// OK downloads the new version and opens what was downloaded.
		/// </summary>
		public override void OnDialogButton(string Id)
		{
			Download F = Download.Create(MyFoundUrl);
			if (F.ShowDialog(this) == DialogResult.OK)
			{
				Tools.OpenWebBrowser(new Uri(F.Filename));
				DialogResult = DialogResult.OK;
			}
			Close();
		}

		public override void OnBaseClosing(HCCancelEvent e)
		{
			if (MyThread != null)
			{
				MyThread.Abort();
				MyThread = null;
			}
			base.OnBaseClosing(e);
		}

		protected override void OnRender(HCEvent e)
		{
			base.OnRender(e);
			if (MyMessage != null)
			{
				Art.DrawTextInCenterLeft(e.Graphics, MyMessage, Art.TextHeight, ArtColors.TextBrush, InnerBounds);
			}
		}
	}
}
