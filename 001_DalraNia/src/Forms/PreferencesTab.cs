using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo;
using LordaNo.Controls;
using LordaNo.CustomValues;

namespace DalraNia.Forms
{
	/// <summary>
	/// Preferences tab: the settings the program reads, shown in a property editor. Each change is
	/// written to the settings and saved at once, and a value change is raised under the setting's
	/// name so open controls pick it up.
	/// </summary>
	internal class PreferencesTab : MultiTabControl
	{
		private ScrollControl MyScroll = new ScrollControl();
		private PropertyEditor MyProperties = new PropertyEditor();

		public PreferencesTab()
		{
			Controls.Add(MyScroll);
			MyScroll.Bars = ScrollControlBars.Vertical;
			MyScroll.Control = MyProperties;
			// Changes here are settings, not movie edits, so they get a history of their own.
			MyProperties.SetUndoHistory(new UndoHistory(null));
			MyProperties.SetObject(new Preferences(), null);
		}

		protected override void OnResize()
		{
			MyScroll.Size = Size;
		}

		/// <summary>
		/// The settings as properties, read from and written to the software settings.
		/// </summary>
		public class Preferences
		{
			private static void Changed(string Name)
			{
				SoftwareSettings.Save();
				GlobalChange.ChangeValue(null, Name);
			}

			[Editable(Help = "~LanguageHelp")]
			public LanguageNames Language
			{
				get { return DrarevexSettings.Language; }
				set { DrarevexSettings.Language = value; }
			}

			[Editable(Help = "~InterfaceHelp")]
			public Interfaces Interface
			{
				get { return ArtColors.Interface; }
				set { ArtColors.Interface = value; SoftwareSettings.SetString("Interface", value.ToString()); Changed("Interface"); }
			}

			[Editable(Min = 1, Max = 10, Help = "~InterfaceSizeHelp")]
			public int InterfaceSize
			{
				get { return Art.InterfaceSize; }
				set { Art.InterfaceSize = value; Changed("InterfaceSize"); }
			}

			[Editable(Choice = new string[] { "~Top", "~Left", "~Right", "~Bottom" }, Help = "~ToolbarPositionHelp")]
			public string ToolbarPosition
			{
				get { return Art.ToolbarPosition; }
				set { Art.ToolbarPosition = value; Art.ResizeInterface(); }
			}

			[Editable(Help = "~ToolbarIconsHelp")]
			public ToolbarIcons ToolbarIcons
			{
				get { return ArtColors.ToolbarIcons; }
				set { ArtColors.ToolbarIcons = value; SoftwareSettings.SetString("ToolbarIcons", value.ToString()); Changed("ToolbarIcons"); }
			}

			[Editable(Help = "~AllowTabHelp")]
			public bool AllowTab
			{
				get { return SoftwareSettings.GetBoolean("AllowTab", true); }
				set { SoftwareSettings.SetBoolean("AllowTab", value); Changed("AllowTab"); }
			}

			[Editable(Help = "~AutoSaveHelp")]
			public bool AutoSave
			{
				get { return SoftwareSettings.GetBoolean("AutoSave", false); }
				set { SoftwareSettings.SetBoolean("AutoSave", value); Changed("AutoSave"); }
			}

			[Editable(Min = 1, Max = 120, Requires = new string[] { "AutoSave" }, Help = "~AutoSaveMinutesHelp")]
			public int AutoSaveMinutes
			{
				get { return SoftwareSettings.GetInteger("AutoSaveMinutes", 5); }
				set { SoftwareSettings.SetInteger("AutoSaveMinutes", value); Changed("AutoSaveMinutes"); }
			}

			[Editable(Help = "~AutoBackupHelp")]
			public bool AutoBackup
			{
				get { return SoftwareSettings.GetBoolean("AutoBackup", false); }
				set { SoftwareSettings.SetBoolean("AutoBackup", value); Changed("AutoBackup"); }
			}

			[Editable(Min = 2, Max = 100, Requires = new string[] { "AutoBackup" }, Help = "~AutoBackupRevisionsHelp")]
			public int AutoBackupRevisions
			{
				get { return SoftwareSettings.GetInteger("AutoBackupRevisions", 3); }
				set { SoftwareSettings.SetInteger("AutoBackupRevisions", value); Changed("AutoBackupRevisions"); }
			}

			[Editable(Requires = new string[] { "AutoBackup" }, Help = "~AutoBackupMovieFolderHelp")]
			public bool AutoBackupMovieFolder
			{
				get { return SoftwareSettings.GetBoolean("AutoBackupMovieFolder", false); }
				set { SoftwareSettings.SetBoolean("AutoBackupMovieFolder", value); Changed("AutoBackupMovieFolder"); }
			}

			[Editable(Requires = new string[] { "AutoBackup", "!AutoBackupMovieFolder" }, Help = "~AutoBackupFolderHelp")]
			public string AutoBackupFolder
			{
				get { return SoftwareSettings.GetString("AutoBackupFolder", SystemInformation.MyDocumentsFolder + System.IO.Path.DirectorySeparatorChar + SoftwareSettings.FullSoftwareName + " Backup" + System.IO.Path.DirectorySeparatorChar); }
				set { SoftwareSettings.SetString("AutoBackupFolder", value); Changed("AutoBackupFolder"); }
			}

			[Editable(Min = 1, Max = 600, Help = "~ScriptTimeoutHelp")]
			public int ScriptTimeout
			{
				get { return SoftwareSettings.GetInteger("ScriptTimeout", 10); }
				set { SoftwareSettings.SetInteger("ScriptTimeout", value); Changed("ScriptTimeout"); }
			}

			[Editable(Help = "~ShowMovieControlsHelp")]
			public bool ShowMovieControls
			{
				get { return SoftwareSettings.GetBoolean("ShowMovieControls", true); }
				set { SoftwareSettings.SetBoolean("ShowMovieControls", value); Changed("ShowMovieControls"); }
			}

			[Editable(Help = "~ShowVideoPlayerHelp")]
			public bool ShowVideoPlayer
			{
				get { return SoftwareSettings.GetBoolean("ShowVideoPlayer", false); }
				set { SoftwareSettings.SetBoolean("ShowVideoPlayer", value); Changed("ShowVideoPlayer"); }
			}

			[Editable(Help = "~ShowWebBrowserHelp")]
			public bool ShowWebBrowser
			{
				get { return SoftwareSettings.GetBoolean("ShowWebBrowser", false); }
				set { SoftwareSettings.SetBoolean("ShowWebBrowser", value); Changed("ShowWebBrowser"); }
			}

			[Editable(Min = 0, Max = 1000, Help = "~MaxBase64SizeHelp")]
			public int MaxBase64Size
			{
				get { return SoftwareSettings.GetInteger("MaxBase64Size", 48); }
				set { SoftwareSettings.SetInteger("MaxBase64Size", value); Changed("MaxBase64Size"); }
			}

			[Editable(Min = 1, Max = 365, Help = "~CacheDaysHelp")]
			public int CacheDays
			{
				get { return SoftwareSettings.GetInteger("CacheDays", 30); }
				set { SoftwareSettings.SetInteger("CacheDays", value); Changed("CacheDays"); }
			}

			[Editable(Help = "~OverrideProxyHelp")]
			public bool OverrideProxy
			{
				get { return SoftwareSettings.GetBoolean("OverrideProxy", false); }
				set { SoftwareSettings.SetBoolean("OverrideProxy", value); Changed("OverrideProxy"); }
			}

			[Editable(Requires = new string[] { "OverrideProxy" }, Help = "~ProxyAddressHelp")]
			public string ProxyAddress
			{
				get { return SoftwareSettings.GetString("ProxyAddress", null); }
				set { SoftwareSettings.SetString("ProxyAddress", value); Changed("ProxyAddress"); }
			}

			[Editable(Min = 1, Max = 65535, Requires = new string[] { "OverrideProxy" }, Help = "~ProxyPortHelp")]
			public int ProxyPort
			{
				get { return SoftwareSettings.GetInteger("ProxyPort", 80); }
				set { SoftwareSettings.SetInteger("ProxyPort", value); Changed("ProxyPort"); }
			}

			[Editable(Help = "~OverrideAuthHelp")]
			public bool OverrideAuth
			{
				get { return SoftwareSettings.GetBoolean("OverrideAuth", false); }
				set { SoftwareSettings.SetBoolean("OverrideAuth", value); Changed("OverrideAuth"); }
			}

			[Editable(Requires = new string[] { "OverrideAuth" }, Help = "~AuthUsernameHelp")]
			public string AuthUsername
			{
				get { return SoftwareSettings.GetString("AuthUsername", null); }
				set { SoftwareSettings.SetString("AuthUsername", value); Changed("AuthUsername"); }
			}

			[Editable(Requires = new string[] { "OverrideAuth" }, Help = "~AuthPasswordHelp")]
			public string AuthPassword
			{
				get { return SoftwareSettings.GetString("AuthPassword", null); }
				set { SoftwareSettings.SetString("AuthPassword", value); Changed("AuthPassword"); }
			}
		}
	}
}
