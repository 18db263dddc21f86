/*
 * Keeps a process-wide dictionary of string settings read from Settings.xml in a "Drarevex
 * Studios" folder under SystemInformation.AppFolder, with typed getters and setters over it. Load
 * starts a FileSystemWatcher on that folder and then reads the file. An outside edit only sets a
 * flag and raises OnChanged; the reload waits until a caller runs Refresh. Save writes the whole
 * dictionary back while watching is paused. The language comes lazily from the "Language" entry or
 * from the current culture, and changes fire OnStartRender, OnLanguageChanged and OnEndRender in
 * that order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PeldeLia.Languages;
using PeldeLia.Xml;

namespace PeldeLia
{
	public class DrarevexSettings
	{
		/// <summary>
		/// Watches the whole folder, not the file, so Changed fires for any file there; the handler
		/// filters by name.
		/// </summary>
		private static FileSystemWatcher MyWatcher = new FileSystemWatcher();
		private static Dictionary<String, String> MyValues = new Dictionary<String, String>();
		/// <summary>
		/// Set from the watcher's event thread and cleared by Refresh; while false, Refresh does
		/// nothing.
		/// </summary>
		private static bool RefreshRequired = false;
		/// <summary>
		/// Lets the save-error dialog appear at most once per process.
		/// </summary>
		private static bool SaveWarning = true;
		
		public static event VEmpty OnStartRender;
		public static event VEmpty OnLanguageChanged;
		public static event VEmpty OnEndRender;
		public static event VEmpty OnChanged;
		
		public static void Load()
		{
			string SettingsFolder = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Drarevex Studios" + System.IO.Path.DirectorySeparatorChar;
			// A failure creating the folder or starting the watcher is swallowed, so settings
			// still load but outside edits go unnoticed.
			try
			{
				if (!Directory.Exists(SettingsFolder))
				{
					Directory.CreateDirectory(SettingsFolder);
				}
				MyWatcher.Path = SettingsFolder;
				MyWatcher.IncludeSubdirectories = false;
				MyWatcher.Changed += MyWatcher_Changed;
				MyWatcher.EnableRaisingEvents = true;
			}
			catch
			{
			}
			LoadValues();
		}

		private static void LoadValues()
		{
			// Cleared first, so a missing or unreadable file leaves no settings rather than stale
			// ones.
			MyValues.Clear();
			string Location = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Drarevex Studios" + System.IO.Path.DirectorySeparatorChar + "Settings.xml";
			if (File.Exists(Location))
			{
				try
				{
					string Data = HCIO.Load(Location);
					XmlDocument Document = new XmlDocument();
			        Document.LoadXml(Data);
			        // Each child of the root element becomes one entry, with the element name as
			        // key and its inner text as value. A repeated name makes Add throw; the catch
			        // keeps the entries read before it and drops the rest.
			        for (PeldeLia.Xml.XmlNode N = Document.DocumentElement.FirstChild; N != null; N = N.NextSibling)
			        {
			        	MyValues.Add(N.Name, N.InnerText);
			        }
				}
				catch
				{
				}
			}
		}

		private static void MyWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			if (e.Name == "Settings.xml")
			{
				RefreshRequired = true;
				// OnChanged runs on the watcher's event thread, not the thread that called Load.
				if (OnChanged != null) OnChanged.Invoke();
			}
		}
		
		public static void Refresh()
		{
			if (RefreshRequired)
			{
				RefreshRequired = false;
				// Clearing the cached name makes the Language getter re-read the reloaded
				// "Language" entry.
				MyLanguage = null;
				LoadValues();
				Lang.Refresh();
				if (OnStartRender != null) OnStartRender.Invoke();
				if (OnLanguageChanged != null) OnLanguageChanged.Invoke();
				if (OnEndRender != null) OnEndRender.Invoke();
			}
		}
		
		/// <summary>
		/// Fires the same three events as Refresh, without reloading the file.
		/// </summary>
		public static void RefreshLanguage()
		{
			if (OnStartRender != null) OnStartRender.Invoke();
			if (OnLanguageChanged != null) OnLanguageChanged.Invoke();
			if (OnEndRender != null) OnEndRender.Invoke();
		}
		
		public static void StartRender()
		{
			if (OnStartRender != null) OnStartRender.Invoke();
		}
		
		public static void EndRender()
		{
			if (OnEndRender != null) OnEndRender.Invoke();
		}
		
		public static void Save()
		{
			// Paused so this method's own write does not set RefreshRequired and cause a reload of
			// what was just written.
			MyWatcher.EnableRaisingEvents = false;
			string Location = null;
			try
			{
				string SettingsFolder = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Drarevex Studios";
				if (!Directory.Exists(SettingsFolder))
				{
					Directory.CreateDirectory(SettingsFolder);
				}
				Location = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Drarevex Studios" + System.IO.Path.DirectorySeparatorChar + "Settings.xml";
				HCStringBuilder Data = new HCStringBuilder();
				Data.Append("<Settings>\r\n");
				foreach (KeyValuePair<string, string> Pair in MyValues)
				{
					// One child element per entry, with keys passed through AttEncode and values
					// through XmlEncode, which is the shape LoadValues reads back.
					Data.Append("\t<" + Tools.AttEncode(Pair.Key) + ">" + Tools.XmlEncode(Pair.Value) + "</" + Tools.AttEncode(Pair.Key) + ">\r\n");
				}
				Data.Append("</Settings>\r\n");
				HCIO.Save(Location, Data.ToString());
			}
			catch (Exception err)
			{
				// The dialog needs language strings, so a failure while Lang is empty is dropped
				// silently. After the first dialog, later failures are neither shown nor tracked.
				if (SaveWarning && (Lang.Count > 0))
				{
					SaveWarning = false;
					MessageForm.Show(Lang.Get("ErrorSettingsFile", SystemInformation.AppFolder, err.Message), Lang.Get("Preferences"), "Folder", MessageBoxButtons.OK);
					Tools.TrackError("Save Drarevex Settings " + err.Message);
				}
			}
			// Reached on success and on failure alike, since the catch takes every exception.
			MyWatcher.EnableRaisingEvents = true;
		}
		
		public static string GetString(string Name)
		{
			if (MyValues.ContainsKey(Name))
			{
				return MyValues[Name];
			}
			return null;
		}

		public static string GetString(string Name, string Default)
		{
			if (MyValues.ContainsKey(Name))
			{
				return MyValues[Name];
			}
			return Default;
		}
		
		public static void SetString(string Name, string Value)
		{
			// A null value deletes the key, so later reads return null or the default and Save
			// leaves it out.
			if (Value == null)
			{
				if (MyValues.ContainsKey(Name)) MyValues.Remove(Name);
			}
			else if (MyValues.ContainsKey(Name))
			{
				MyValues[Name] = Value;
			}
			else
			{
				MyValues.Add(Name, Value);
			}
		}
		
		public static double GetDouble(string Name)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Tools.ToDouble(MyValues[Name]);
			}
			return 0.0d;
		}

		public static double GetDouble(string Name, double Default)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Tools.ToDouble(MyValues[Name]);
			}
			return Default;
		}
		
		public static void SetDouble(string Name, double Value)
		{
			if (MyValues.ContainsKey(Name))
			{
				MyValues[Name] = Value.ToString();
			}
			else
			{
				MyValues.Add(Name, Value.ToString());
			}
		}

		public static int GetInteger(string Name)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Tools.ToInt(MyValues[Name]);
			}
			return 0;
		}

		public static int GetInteger(string Name, int Default)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Tools.ToInt(MyValues[Name]);
			}
			return Default;
		}
		
		public static void SetInteger(string Name, int Value)
		{
			if (MyValues.ContainsKey(Name))
			{
				MyValues[Name] = Value.ToString();
			}
			else
			{
				MyValues.Add(Name, Value.ToString());
			}
		}

		public static bool GetBoolean(string Name)
		{
			if (MyValues.ContainsKey(Name))
			{
				// Convert.ToBoolean accepts "True" or "False" in any case, which SetBoolean
				// writes; any other text throws FormatException to the caller.
				return Convert.ToBoolean(MyValues[Name]);
			}
			return false;
		}

		public static bool GetBoolean(string Name, bool Default)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Convert.ToBoolean(MyValues[Name]);
			}
			return Default;
		}
		
		public static void SetBoolean(string Name, bool Value)
		{
			if (MyValues.ContainsKey(Name))
			{
				MyValues[Name] = Value.ToString();
			}
			else
			{
				MyValues.Add(Name, Value.ToString());
			}
		}
		#region Language
		/// <summary>
		/// Cached language name, where null means not yet resolved. MyLanguageValue holds the
		/// parsed value and starts as USEnglish.
		/// </summary>
		private static string MyLanguage = null;
		private static LanguageNames MyLanguageValue = LanguageNames.USEnglish;
		
		public static LanguageNames Language
		{
			get
			{
				if (MyLanguage == null)
				{
					MyLanguage = GetString("Language");
					// With no stored entry the language is guessed from the culture. The guess is
					// cached but is not written into the settings until the setter runs.
					if (string.IsNullOrEmpty(MyLanguage))
					{
						MyLanguageValue = FindLanguage();
						MyLanguage = MyLanguageValue.ToString();
					}
					else
					{
						try
						{
							// The parse ignores case. If the text names no LanguageNames member,
							// the previous value stays (USEnglish on first read) and the text
							// stays cached, so the parse is not retried until Refresh.
							MyLanguageValue = (LanguageNames)Enum.Parse(typeof(LanguageNames), MyLanguage, true);
						}
						catch
						{
						}
					}
				}
				return MyLanguageValue;
			}
			set
			{
				// Compares names, so assigning the current language raises no events and does not
				// save.
				if (MyLanguage != value.ToString())
				{
					MyLanguage = value.ToString();
					MyLanguageValue = value;
					SetString("Language", MyLanguage);
					// Strings are refreshed before the events so handlers redraw in the new
					// language, and the settings are saved last.
					Lang.Refresh();
					if (OnStartRender != null) OnStartRender.Invoke();
					if (OnLanguageChanged != null) OnLanguageChanged.Invoke();
					if (OnEndRender != null) OnEndRender.Invoke();
					Save();
				}
			}
		}
		
		public static bool LanguageRTL
		{
			get
			{
				return (Language == LanguageNames.Arabic || Language == LanguageNames.Urdu || Language == LanguageNames.Persian || Language == LanguageNames.Hebrew);
			}
		}
		
		public static bool TestLanguageRTL(string Text)
		{
			if (string.IsNullOrEmpty(Text)) return false;
			// Scans to the first deciding character. A code point from 1425 to 1791 inclusive
			// returns true, any other letter returns false, and digits, spaces and punctuation are
			// skipped. For "12 abc", 'a' returns false.
			for (int i = 0; i < Text.Length; i++)
			{
				int Value = Text[i];
				if ((Value >= 1425) && (Value <= 1791)) return true;
				if (Char.IsLetter(Text[i])) return false;
			}
			return false;
		}
		
		private static LanguageNames FindLanguage()
		{
			// Full culture name in lower case, used only to split the Spanish cases.
			string R = System.Globalization.CultureInfo.CurrentCulture.Name.ToLower();
			switch (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
			{
				case "ar":
					return LanguageNames.Arabic;
				case "zh":
					return LanguageNames.ChineseSimplified;
				case "ja":
					return LanguageNames.Japanese;
				case "ko":
					return LanguageNames.Korean;
				case "fa":
					return LanguageNames.Persian;
				case "he":
					return LanguageNames.Hebrew;
				case "hi":
					return LanguageNames.Hindi;
				case "th":
					return LanguageNames.Thai;
				case "bg":
					return LanguageNames.Bulgarian;
				case "ca":
					return LanguageNames.Catalan;
				case "cs":
					return LanguageNames.Czech;
				case "da":
					return LanguageNames.Danish;
				case "nl":
					return LanguageNames.Dutch;
				case "en":
					return LanguageNames.USEnglish;
				case "et":
					return LanguageNames.Estonian;
				case "fi":
					return LanguageNames.Finnish;
				case "fr":
					return LanguageNames.French;
				case "de":
					return LanguageNames.German;
				case "el":
					return LanguageNames.Greek;
				case "ht":
					return LanguageNames.HaitianCreole;
				case "hu":
					return LanguageNames.Hungarian;
				case "id":
					return LanguageNames.Indonesian;
				case "it":
					return LanguageNames.Italian;
				case "lv":
					return LanguageNames.Latvian;
				case "lt":
					return LanguageNames.Lithuanian;
				case "no":
					return LanguageNames.Norwegian;
				case "pl":
					return LanguageNames.Polish;
				case "pt":
					return LanguageNames.Portuguese;
				case "ro":
					return LanguageNames.Romanian;
				case "ru":
					return LanguageNames.Russian;
				case "sk":
					return LanguageNames.Slovak;
				case "sl":
					return LanguageNames.Slovenian;
				case "es":
					// For "es" the region decides: "es-ES" gives Spanish, while "es-MX" becomes
					// "es-mx" and falls through to Latino.
					if (R == "es-es" || R == "es")
					{
						return LanguageNames.Spanish;
					}
					else if (R == "es-cat")
					{
						return LanguageNames.Catalan;
					}
					return LanguageNames.Latino;
				case "eu":
					return LanguageNames.Spanish;
				case "sv":
					return LanguageNames.Swedish;
				case "tr":
					return LanguageNames.Turkish;
				case "uk":
					return LanguageNames.Ukrainian;
				case "vi":
					return LanguageNames.Vietnamese;
				case "ur":
					return LanguageNames.Urdu;
				case "cy":
					return LanguageNames.Welsh;
				case "ms":
					return LanguageNames.Malay;
				case "mt":
					return LanguageNames.Maltese;
				case "sr":
				case "hr":
				case "bs":
					return LanguageNames.Bulgarian;
				case "nb":
				case "nn":
					return LanguageNames.Norwegian;
				case "be":
					return LanguageNames.Russian;
				case "ug":
					return LanguageNames.Persian;
				case "ab":
					return LanguageNames.Turkish;
				default:
					break;
			}
			// An unmatched culture is reported through Tools.TrackError and falls back to US
			// English.
			Tools.TrackError("Missing Language " + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
			return LanguageNames.USEnglish;
		}
		#endregion
	}
}
