// Stand-in for MonoMac (AppKit): NSOpenPanel and NSSavePanel on the WinForms file dialogs, NSAlert on
// MessageBox. RunModal returns 1 (NSOKButton) when the user confirms.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSSavePanel : NSObject
	{
		readonly NSView MyContentView = new NSView(new RectangleF(0, 0, 480, 320));
		protected NSUrl[] Chosen = new NSUrl[0];

		public NSUrl DirectoryUrl { get; set; }
		public string[] AllowedFileTypes { get; set; }
		public bool CanCreateDirectories { get; set; }
		public bool ExtensionHidden { get; set; }
		public string NameFieldStringValue { get; set; }
		public string Prompt { get; set; }
		/// <summary>Kept, not shown: the WinForms dialog has its own type chooser.</summary>
		public NSView AccessoryView { get; set; }
		public NSView ContentView { get { return MyContentView; } }
		public NSUrl Url { get { return Chosen.Length > 0 ? Chosen[0] : null; } }

		/// <summary>The WinForms dialog is centred by the system.</summary>
		public void Center() {}

		/// <summary>"Type|*.png" for each allowed type, in their order, so the first is the default.</summary>
		protected virtual string Filter()
		{
			if (AllowedFileTypes == null || AllowedFileTypes.Length == 0) return string.Empty;
			return string.Join("|", Array.ConvertAll(AllowedFileTypes, T => T.ToUpperInvariant() + "|*." + T));
		}

		protected int Run(FileDialog Dialog)
		{
			using (Dialog)
			{
				Dialog.Filter = Filter();
				if (DirectoryUrl != null) Dialog.InitialDirectory = DirectoryUrl.Path;
				if (!string.IsNullOrEmpty(NameFieldStringValue)) Dialog.FileName = NameFieldStringValue;
				if (NSApplication.SharedApplication.RunDialog(Dialog.ShowDialog) != DialogResult.OK) return 0;
				Chosen = Array.ConvertAll(Dialog.FileNames, F => new NSUrl(F, false));
				NameFieldStringValue = Path.GetFileName(Dialog.FileName);
				DirectoryUrl = new NSUrl(Path.GetDirectoryName(Dialog.FileName), true);
				return 1;
			}
		}

		public virtual int RunModal()
		{
			SaveFileDialog Dialog = new SaveFileDialog();
			Dialog.AddExtension = AllowedFileTypes != null && AllowedFileTypes.Length > 0;
			if (Dialog.AddExtension) Dialog.DefaultExt = AllowedFileTypes[0];
			return Run(Dialog);
		}
	}

	public class NSOpenPanel : NSSavePanel
	{
		public NSOpenPanel() { CanChooseFiles = true; }

		public bool AllowsMultipleSelection { get; set; }
		public bool CanChooseFiles { get; set; }
		public bool CanChooseDirectories { get; set; }
		public NSUrl[] Urls { get { return Chosen; } }

		/// <summary>One entry showing every allowed type at once.</summary>
		protected override string Filter()
		{
			if (AllowedFileTypes == null || AllowedFileTypes.Length == 0) return string.Empty;
			string Patterns = string.Join(";", Array.ConvertAll(AllowedFileTypes, T => "*." + T));
			return Patterns + "|" + Patterns;
		}

		public override int RunModal()
		{
			if (CanChooseDirectories && !CanChooseFiles)
			{
				using (FolderBrowserDialog Dialog = new FolderBrowserDialog())
				{
					Dialog.ShowNewFolderButton = CanCreateDirectories;
					if (DirectoryUrl != null) Dialog.SelectedPath = DirectoryUrl.Path;
					if (NSApplication.SharedApplication.RunDialog(Dialog.ShowDialog) != DialogResult.OK) return 0;
					Chosen = new NSUrl[] { new NSUrl(Dialog.SelectedPath, true) };
					return 1;
				}
			}
			OpenFileDialog Open = new OpenFileDialog();
			Open.Multiselect = AllowsMultipleSelection;
			return Run(Open);
		}
	}

	public class NSAlert : NSObject
	{
		public string MessageText { get; set; }

		/// <summary>Returns NSAlertFirstButtonReturn (1000).</summary>
		public int RunModal()
		{
			NSApplication.SharedApplication.RunDialog(() => MessageBox.Show(MessageText ?? string.Empty));
			return 1000;
		}
	}
}
