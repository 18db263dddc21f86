/*
 * Wraps an AppKit open panel that each ShowDialog sets to choose and create directories only. The
 * modal result is converted with HCConvert.FromModalResult, and SelectedPath then reads the chosen
 * URL's path.
 */
using System.IO;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace PeldeLia
{
	public class FolderBrowserDialog
	{
		private NSOpenPanel MyDialog = new NSOpenPanel();

		public FolderBrowserDialog()
		{
		}

		public DialogResult ShowDialog(HCForm NewForm)
		{
			MyDialog.CanChooseDirectories = true;
			MyDialog.CanChooseFiles = false;
			MyDialog.CanCreateDirectories = true;
			MyDialog.Center();
			Tools.WriteLine("Open Dir");
			return HCConvert.FromModalResult(MyDialog.RunModal());
		}

		public string Description
		{
			get
			{
				return MyDialog.Prompt;
			}
			set
			{

			}
		}

		public string SelectedPath
		{
			get
			{
				return MyDialog.Url.Path;
			}
			set
			{

			}
		}
	}
}
