using System;
using System.IO;
using System.Collections.Generic;

#if XAMMAC
using PeldeLia;
#else
using System.Windows.Forms;
using Hippo;
using Hippo.Models;
#endif

namespace PeldeLia.Languages
{
	public class LanguageWords
	{
		private Dictionary<string, string> MyWords;

		private Dictionary<string, string> MyLanguageNames;

		private LanguageNames MyName;

		private Dictionary<string, bool> MyMissing = new Dictionary<string, bool>();

		private bool MySavedTemp = true;

		public LanguageWords()
		{
			MyWords = new Dictionary<string, string>();
			LoadLanguageNames();
		}


		public LanguageWords(LanguageNames NewName, Dictionary<string, string> NewDefault)
		{
			MyName = NewName;
			MyWords = NewDefault;

			LoadLanguageNames();
		}
		
		private void LoadLanguageNames()
		{
			//Loads the names of each language that is supported so it can be included in the languages list
			MyLanguageNames = new Dictionary<string, string>();
			MyLanguageNames.Add(LanguageNames.Urdu.ToString(), "اردو");
			MyLanguageNames.Add(LanguageNames.Malay.ToString(), "Melayu");
			MyLanguageNames.Add(LanguageNames.Maltese.ToString(), "Malti");
			MyLanguageNames.Add(LanguageNames.Welsh.ToString(), "Cymraeg");
			MyLanguageNames.Add(LanguageNames.Dutch.ToString(), "Nederlands");
			MyLanguageNames.Add(LanguageNames.Estonian.ToString(), "Eesti");
			MyLanguageNames.Add(LanguageNames.Finnish.ToString(), "suomi");
			MyLanguageNames.Add(LanguageNames.Catalan.ToString(), "Català");
			MyLanguageNames.Add(LanguageNames.Bulgarian.ToString(), "Български");
			MyLanguageNames.Add(LanguageNames.Arabic.ToString(), "العربية");
			MyLanguageNames.Add(LanguageNames.ChineseSimplified.ToString(), "中文 (简体)");
			MyLanguageNames.Add(LanguageNames.Czech.ToString(), "Čeština");
			MyLanguageNames.Add(LanguageNames.Danish.ToString(), "dansk");
			MyLanguageNames.Add(LanguageNames.French.ToString(), "Français");
			MyLanguageNames.Add(LanguageNames.German.ToString(), "Deutsch");
			MyLanguageNames.Add(LanguageNames.Greek.ToString(), "Ελληνικά");
			MyLanguageNames.Add(LanguageNames.HaitianCreole.ToString(), "Kreyòl ayisyen pou dòktè je");
			MyLanguageNames.Add(LanguageNames.Hebrew.ToString(), "עברית");
			MyLanguageNames.Add(LanguageNames.Hindi.ToString(), "हिंदी");
			MyLanguageNames.Add(LanguageNames.HmongDaw.ToString(), "Hmoob Daw");
			MyLanguageNames.Add(LanguageNames.Hungarian.ToString(), "magyar");
			MyLanguageNames.Add(LanguageNames.Indonesian.ToString(), "Indonesia");
			MyLanguageNames.Add(LanguageNames.Italian.ToString(), "Italiano");
			MyLanguageNames.Add(LanguageNames.Japanese.ToString(), "日本語");
			MyLanguageNames.Add(LanguageNames.Korean.ToString(), "한국어");
			MyLanguageNames.Add(LanguageNames.Latvian.ToString(), "Latviešu");
			MyLanguageNames.Add(LanguageNames.Lithuanian.ToString(), "Lietuvių");
			MyLanguageNames.Add(LanguageNames.Norwegian.ToString(), "Norsk");
			MyLanguageNames.Add(LanguageNames.Persian.ToString(), "فارسی");
			MyLanguageNames.Add(LanguageNames.Polish.ToString(), "Polski");
			MyLanguageNames.Add(LanguageNames.Portuguese.ToString(), "Português");
			MyLanguageNames.Add(LanguageNames.Romanian.ToString(), "Română");
			MyLanguageNames.Add(LanguageNames.Russian.ToString(), "русский");
			MyLanguageNames.Add(LanguageNames.Slovak.ToString(), "slovenčina");
			MyLanguageNames.Add(LanguageNames.Slovenian.ToString(), "slovenščina");
			MyLanguageNames.Add(LanguageNames.Spanish.ToString(), "Español");
			MyLanguageNames.Add(LanguageNames.Latino.ToString(), "Latino");
			MyLanguageNames.Add(LanguageNames.Swedish.ToString(), "Svenska");
			MyLanguageNames.Add(LanguageNames.Thai.ToString(), "ไทย");
			MyLanguageNames.Add(LanguageNames.Turkish.ToString(), "Türkçe");
			MyLanguageNames.Add(LanguageNames.Ukrainian.ToString(), "українська");
			MyLanguageNames.Add(LanguageNames.USEnglish.ToString(), "English");
			MyLanguageNames.Add(LanguageNames.Vietnamese.ToString(), "Tiếng Việt");

		}

		public LanguageNames Name
		{
			get
			{
				return MyName;
			}
			set
			{
				MyName = value;
			}
		}

		public string[] GetValues()
		{
			string[] MyList = new string[MyWords.Count];
			int Count = 0;
			Dictionary<string, string>.Enumerator WordsEnumerated = MyWords.GetEnumerator();
			while (WordsEnumerated.MoveNext())
			{
				MyList[Count] = WordsEnumerated.Current.Key;
				Count++;
			}

			string[] List1 = new string[Count];
			for (int i = 0; i < Count; i++)
			{
				List1[i] = MyList[i];
			}
			MyList = List1;

			string TempStr = null;
			bool Flag = false;
			do
			{
				Flag = false;
				for (int i = 0; i < MyList.Length - 1; i++)
				{
					if (string.Compare(MyList[i], MyList[i + 1], true) > 0)
					{
						TempStr = MyList[i];
						MyList[i] = MyList[i + 1];
						MyList[i + 1] = TempStr;
						Flag = true;
					}
				}
			} while (Flag);

			return MyList;
		}



		public bool Contains(string Name)
		{
			bool MyResult = MyWords.ContainsKey(Name) || MyLanguageNames.ContainsKey(Name);
			if (!MyResult)
			{
				if (!MyMissing.ContainsKey(Name))
				{
					Console.WriteLine("<Word name=\"" + Name + "\"></Word>");
					MyMissing.Add(Name, true);
				}
			}
			return MyResult;
		}

		public string Get(string Name)
		{
			if (MyWords.ContainsKey(Name))
			{
				return MyWords[Name];
			}
			return MyLanguageNames[Name];
		}

		public bool SavedTemp
		{
			get
			{
				return MySavedTemp;
			}
			set
			{
				MySavedTemp = true;
			}
		}

		public void Set(string ID, string Text)
		{
			MySavedTemp = false;
			if (MyWords.ContainsKey(ID))
			{
				MyWords[ID] = Text;
			}
			else
			{
				MyWords.Add(ID, Text);
			}
		}

		public void SendTemp()
		{
			HCSafeThread.Start(new VEmpty(TSendTemp));
		}

		private void TSendTemp()
		{
			if (MyName != LanguageNames.USEnglish)
			{
				Console.WriteLine("Send " + MyName);
				try
				{
					string FN = SoftwareSettings.AppDirectory + "Languages" + Tools.Version.Major + Path.DirectorySeparatorChar + DrarevexSettings.Language.ToString() + ".xml";
					Console.WriteLine("send " + FN);
					if (File.Exists(FN))
					{
						Tools.Feedback(null, "Auto Send!\r\nWeb Language " + DrarevexSettings.Language.ToString() + "\r\nMachine " + Environment.MachineName + "\r\n" + SoftwareSettings.FullSoftwareName + " " + Tools.Version, HCIO.Load(FN));
					}
				}
				catch (Exception E)
				{
					Tools.TrackError("PostLanguageFailed," + E.Message);
				}
			}
		}

		public void SaveTemp()
		{
			if (MyName != LanguageNames.USEnglish)
			{
				Console.WriteLine("Save " + MyName);
				if (!SavedTemp)
				{
					SavedTemp = true;
					string Path = SoftwareSettings.AppDirectory + "Languages" + Tools.Version.Major + System.IO.Path.DirectorySeparatorChar;
					if (!Directory.Exists(Path))
					{
						Directory.CreateDirectory(Path);
					}
					HCStringBuilder Builder = new HCStringBuilder();
					Dictionary<string, string>.Enumerator WordsEnumerated = MyWords.GetEnumerator();
					Builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
					Builder.Append("<Language name=\"" + MyName + "\">\r\n");
					while (WordsEnumerated.MoveNext())
					{
						Builder.Append("\t<Word name=\"" + WordsEnumerated.Current.Key + "\">" + Tools.XmlEncode(WordsEnumerated.Current.Value) + "</Word>\r\n");
					}
					Builder.Append("</Language>\r\n");
					HCIO.Save(Path + MyName + ".xml", Builder.ToString());
				}
			}
		}

		public void Save(string FN)
		{
			HCStringBuilder Builder = new HCStringBuilder();
			Dictionary<string, string>.Enumerator WordsEnumerated = MyWords.GetEnumerator();
			Builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
			Builder.Append("<Language name=\"" + MyName + "\">\r\n");
			while (WordsEnumerated.MoveNext())
			{
				Builder.Append("\t<Word name=\"" + WordsEnumerated.Current.Key + "\">" + Tools.XmlEncode(WordsEnumerated.Current.Value) + "</Word>\r\n");
			}
			Builder.Append("</Language>\r\n");
			HCIO.Save(FN, Builder.ToString());
		}

		public void SaveTXT(string FN)
		{
			HCStringBuilder Builder = new HCStringBuilder();
			Dictionary<string, string>.Enumerator WordsEnumerated = MyWords.GetEnumerator();
			while (WordsEnumerated.MoveNext())
			{
				Builder.Append(WordsEnumerated.Current.Key.ToUpper() + "\r\n" + WordsEnumerated.Current.Value + "\r\n");
			}
			HCIO.Save(FN, Builder.ToString());
		}
	}
}
