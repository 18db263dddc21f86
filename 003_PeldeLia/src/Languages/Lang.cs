/*
 * Keeps one word list per language in a static cache and answers text lookups from the list that
 * matches the configured language. Lists come from XML: files in a versioned folder beside the
 * app, resources embedded in the entry assembly, downloads, or dictionaries passed in. Each list
 * is parsed, has its {~key} references resolved, and is merged so that the first value loaded for
 * a key wins. Lookups go through a lazily chosen current list, and Get fills {n} placeholders from
 * its arguments. LangText pairs a raw "~key" string with its looked-up text, which must be
 * refreshed after the language changes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using GdiPlus = System.Drawing;
using PeldeLia.Xml;


namespace PeldeLia.Languages
{
    #region Lang

    public class Lang
    {

        #region Properties

        /// <summary>
        /// Number of languages held in the cache, including a US English copy that Refresh may have
        /// added under the configured name.
        /// </summary>
        public static int Count
        {
            get
            {
                return MyLanguages.Count;
            }
        }

        #endregion


        #region Get and Set

        /// <summary>
        /// Lists the cached languages in enum declaration order, not load order, by testing every
        /// enum member against the cache.
        /// </summary>
        public static LanguageNames[] GetLoaded()
        {
            var Names = new LanguageNames[MyLanguages.Count];
            var Count = 0;
            var LS = (LanguageNames[])Enum.GetValues(typeof(LanguageNames));
            for (var i = 0; i < LS.Length; i++)
            {
                if (MyLanguages.ContainsKey(LS[i]))
                {
                    Names[Count] = LS[i];
                    Count++;
                }
            }
            return Names;
        }

        /// <summary>
        /// Same walk as GetLoaded, but each entry is a LangText built from "~" plus the member
        /// name, so the shown text is that name looked up as a word in the current language:
        /// "~USEnglish" gives the current list's "USEnglish" entry, or "!USEnglish" if that key is
        /// missing.
        /// </summary>
        public static LangText[] GetLoadedNames()
        {
            var Names = new LangText[MyLanguages.Count];
            var Count = 0;
            var LS = (LanguageNames[])Enum.GetValues(typeof(LanguageNames));
            for (var i = 0; i < LS.Length; i++)
            {
                if (MyLanguages.ContainsKey(LS[i]))
                {
                    Names[Count] = new LangText("~" + LS[i]);
                    Count++;
                }
            }
            return Names;
        }
        
        /// <summary>
        /// Rebuilds the current language from its embedded resource alone, dropping edits and
        /// disk-loaded words. The entry is removed first so that Add stores the reloaded list as
        /// new instead of merging into the old one. If nothing was reloaded, the old object is put
        /// back.
        /// </summary>
        public static void Reset()
        {
            if (CurrentWords == null)
            {
                return;
            }

            var Old = CurrentWords;
            var Removed = MyLanguages.Remove(Old.Name);
            Load(MyFolder, new LanguageNames[1] { Old.Name });
            if (Removed && !MyLanguages.ContainsKey(Old.Name))
            {
                MyLanguages.Add(Old.Name, Old);
            }

            // The cached object was removed above, so the cache must point at the reloaded one. If
            // there is no embedded resource, the previous object is kept.
            if (MyLanguages.ContainsKey(Old.Name))
            {
                MyCurrentWords = MyLanguages[Old.Name];
            }
        }

        /// <summary>
        /// Two passes: every unsaved list is written with SaveTemp before any SendTemp runs. Lists
        /// merged by Add already have SavedTemp set, so they are skipped.
        /// </summary>
        public static void SaveTempAndSend()
        {
            var List = new List<LanguageWords>();
            var LC = MyLanguages.GetEnumerator();
            while(LC.MoveNext())
            {
                if(!LC.Current.Value.SavedTemp)
                {
                    LC.Current.Value.SaveTemp();
                    List.Add(LC.Current.Value);
                }
            }
            for(var i = 0; i < List.Count; i++)
            {
                List[i].SendTemp();
            }
        }
        
        public static string[] GetValues()
        {
            if (CurrentWords == null)
            {
                return new string[0];
            }
            return CurrentWords.GetValues();
        }

        /// <summary>
        /// Unlike Get, a missing key yields an empty string instead of "!" plus the key, and {n}
        /// placeholders are returned unfilled.
        /// </summary>
        public static string GetWords(string ID)
        {
            if (CurrentWords == null)
            {
                return "";
            }
            else if (CurrentWords.Contains(ID))
            {
                return CurrentWords.Get(ID);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Changes only the in-memory current list. It persists only through SaveTempAndSend.
        /// </summary>
        public static void SetWords(string ID, string Text)
        {
            if (CurrentWords != null)
            {
                CurrentWords.Set(ID, Text);
            }
        }

        /// <summary>
        /// Reads from a named language without switching to it. An unloaded language and a missing
        /// key both give an empty string.
        /// </summary>
        public static string GetWords(string ID, LanguageNames LangName)
        {
            if (MyLanguages.ContainsKey(LangName))
            {
                var X = MyLanguages[LangName];
                if (X.Contains(ID))
                {
                    return X.Get(ID);
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

        #endregion


        #region Loading

        public static void Load(Uri Url)
        {
            // U+FEFF, the Unicode byte-order mark, is dropped when it is the first character so
            // that it does not come before the root element in the XML. The empty check guards the
            // index.
            var XmlText = Tools.DownloadText(Url.ToString());
            if (!string.IsNullOrEmpty(XmlText) && XmlText[0] == 65279)
            {
                XmlText = XmlText.Substring(1);
            }
            Add(XmlText);
        }

        /// <summary>
        /// Parses the embedded resource into a new list without touching the cache, so it returns
        /// the shipped words even after merges or edits. MyFolder must already be set by
        /// Load(string). The method returns null when the resource is absent or parsing fails, for
        /// example when a key is duplicated and Dictionary.Add throws.
        /// </summary>
        public static LanguageWords LoadOriginal(LanguageNames Name)
        {
            Assembly Assembly = null;
            Stream Stream = null;
            StreamReader StreamReader = null;
            string XmlString = null;

            Assembly = Assembly.GetEntryAssembly();

            try
            {
                Stream = Assembly.GetManifestResourceStream(MyFolder + "." + Name + ".xml");

                if (Stream != null)
                {
                    StreamReader = new StreamReader(Stream);
                    XmlString = StreamReader.ReadToEnd();
                    StreamReader.Close();

                    var XML = new XmlDocument();
                    XML.LoadXml(XmlString);

                    var Dic = new Dictionary<string, string>();
                    var Current = XML.DocumentElement.FirstChild;
                    while (Current != null)
                    {
                        // Each child of the root becomes one entry, keyed by its "name" value,
                        // with its inner text as the raw value.
                        Dic.Add(Current["name"].Value, Current.InnerText);
                        Current = Current.NextSibling;
                    }

                    // Move the data into the Lang
                    var DC = Dic.GetEnumerator();
                    var DC2 = new Dictionary<string, string>();
                    while (DC.MoveNext())
                    {
                        // Check for word references
                        DC2.Add(DC.Current.Key, FixText(DC.Current.Value, Dic));
                    }
                    return new LanguageWords(Name, DC2);
                }
            }
            catch (Exception e)
            {
                Tools.TrackError("Load Original Lang " + MyFolder + "." + Name + ".xml " + e.Message);
                MessageForm.Show("Unable to load language.\r\n\r\n" + e.Message, "Languages", null, MessageBoxButtons.OK);
            }
            return null;
        }

        public static void Load(string Folder)
        {
            // The folder is kept so that Reset and LoadOriginal can build resource names later.
            MyFolder = Folder;

            // Files in the Languages folder for this major version load first. Add keeps the first
            // value of each key, so words saved there override the embedded resources loaded
            // afterwards, which only fill in missing keys.
            var Files = SoftwareSettings.AppDirectory + "Languages" + Tools.Version.Major;
            if (Directory.Exists(Files))
            {
                var Fils = Directory.GetFiles(Files, "*.xml");
                for (var i = 0; i < Fils.Length; i++)
                {
                    // Any path containing "USEnglish" is skipped, so US English always comes from
                    // the embedded resource.
                    if (Fils[i].IndexOf("USEnglish") < 0)
                    {
                        Add(HCIO.Load(Fils[i]));
                    }
                }
            }

            // Every enum member is tried. Members with no embedded resource get a null stream and
            // are passed over.
            Load(Folder, (LanguageNames[])Enum.GetValues(typeof(LanguageNames)));
        }

        /// <summary>
        /// Loads without clearing any existing (for mini plugins)
        /// </summary>
        public static void Load(string Folder, LanguageNames[] Names)
        {
            Assembly Assembly = null;
            Stream Stream = null;
            StreamReader StreamReader = null;
            string XmlString = null;

            Assembly = Assembly.GetEntryAssembly();

            for (var i = 0; i < Names.Length; i++)
            {
                try
                {
                    // The resource name is the folder prefix, the member name and ".xml", for
                    // example Folder "App.Lang" with USEnglish gives "App.Lang.USEnglish.xml".
                    Stream = Assembly.GetManifestResourceStream(Folder + "." + Names[i] + ".xml");

                    if (Stream != null)
                    {
                        StreamReader = new StreamReader(Stream);
                        XmlString = StreamReader.ReadToEnd();
                        StreamReader.Close();

                        Add(XmlString);
                    }
                }
                catch (Exception e)
                {
                    // Only read failures reach here, and they are tracked without a message. Parse
                    // failures are handled and shown inside Add.
                    Tools.TrackError("Load Lang " + Folder + "." + Names[i] + ".xml " + e.Message);
                }
            }
        }

        public static void Add(string Source)
        {
            try
            {
                var XML = new XmlDocument();
                XML.LoadXml(Source);

                var Temp = new Dictionary<string, string>();

                // The root element's "name" value selects the language. Enum.Parse throws for a
                // name that is not a LanguageNames member, and that ends in the message below.
                var LangName = (LanguageNames)Enum.Parse(typeof(LanguageNames), XML.DocumentElement["name"].Value);

                var Current = XML.DocumentElement.FirstChild;
                while (Current != null)
                {
                    Temp.Add(Current["name"].Value, Current.InnerText);
                    Current = Current.NextSibling;
                }

                // Move the data into the Lang
                var DC = Temp.GetEnumerator();
                var DC2 = new Dictionary<string, string>();
                while (DC.MoveNext())
                {
                    // Check for word references
                    DC2.Add(DC.Current.Key, FixText(DC.Current.Value, Temp));
                }

                // A language seen for the first time is stored whole. Otherwise only keys the
                // existing list lacks are copied in, and the list is flagged as saved so that
                // SaveTempAndSend leaves it alone.
                if (!MyLanguages.ContainsKey(LangName))
                {
                    MyLanguages.Add(LangName, new LanguageWords(LangName, DC2));
                }
                else
                {
                    var C = MyLanguages[LangName];
                    var DC3 = DC2.GetEnumerator();
                    while (DC3.MoveNext())
                    {
                        if (!C.Contains(DC3.Current.Key))
                        {
                            C.Set(DC3.Current.Key, DC3.Current.Value);
                        }
                    }
                    C.SavedTemp = true;
                }
            }
            catch (Exception e)
            {
                MessageForm.Show("Unable to load language.\r\n\r\n" + e.Message, "Languages", null, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Walks the text once, copying plain characters and rewriting each braced section. "{}"
        /// and "{digits...}" stay as placeholders for Format. "{~key}" becomes that key's raw value
        /// in single quotes, or "~key" when the key is unknown. Any other contents are copied
        /// without braces. Spaces at the start and after each line break are dropped. For example "
        /// Press {~OK}\n   now {0}" with OK = "Yes" gives "Press 'Yes'\nnow {0}". Text after an
        /// unclosed "{" is dropped.
        /// </summary>
        private static string FixText(string Text, Dictionary<string, string> DefaultWords)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return Text;
            }
            var Data = new HCStringBuilder();
            var Values = new HCStringBuilder();
            char Letter;
            var InTemplate = false;
            var IsNewLine = true;
            for (var i = 0; i < Text.Length; i++)
            {
                Letter = Text[i];
                if (Letter == '{')
                {
                    InTemplate = true;
                }
                else if (Letter == '}')
                {
                    IsNewLine = false;
                    InTemplate = false;

                    if (Values.Length == 0 || char.IsNumber(Values[0]))
                    {
                        Data.Append("{" + Values.ToString() + "}");
                    }
                    else if (Values.ToString().StartsWith("~"))
                    {
                        if (DefaultWords.ContainsKey(Values.ToString().Substring(1)))
                        {
                            Data.Append("'" + DefaultWords[Values.ToString().Substring(1)] + "'");
                        }
                        else
                        {
                            Data.Append(Values.ToString());
                        }
                    }
                    else
                    {
                        Data.Append(Values.ToString());
                    }

                    Values.Length = 0;
                    IsNewLine = false;
                }
                else if (InTemplate)
                {
                    Values.Append((char)Letter);
                }
                else
                {
                    // IsNewLine starts true, so leading spaces are removed as well as indentation
                    // after each CR or LF.
                    if (IsNewLine && Letter == ' ')
                    {
                        continue;
                    }
                    IsNewLine = Letter == '\r' || Letter == '\n';

                    Data.Append((char)Letter);
                }
            }
            // Trailing whitespace, including a final line break, is trimmed.
            return Data.ToString().TrimEnd();
        }

        /// <summary>
        /// Stores the dictionary as given, without FixText processing. Dictionary.Add throws if the
        /// language is already cached.
        /// </summary>
        public static void Add(LanguageNames Language, Dictionary<string, string> DefaultWords)
        {
            MyLanguages.Add(Language, new LanguageWords(Language, DefaultWords));
        }

        #endregion


        #region Current

        /// <summary>
        /// Cache behind CurrentWords. Refresh sets it and Reset replaces it.
        /// </summary>
        private static LanguageWords MyCurrentWords = null;
        /// <summary>
        /// Resource name prefix set by Load(string). It stays null until then.
        /// </summary>
        private static string MyFolder = null;
        /// <summary>
        /// One list per language, filled by the Add methods and by CopyOfUSEnglish.
        /// </summary>
        private static Dictionary<LanguageNames, LanguageWords> MyLanguages = new Dictionary<LanguageNames, LanguageWords>();

        /// <summary>
        /// Chosen lazily and cached: the configured language, then a copy of US English under its
        /// name, then an empty list, so this never returns null. A later settings change needs Refresh.
        /// </summary>
        private static LanguageWords CurrentWords
        {
            get
            {
                if (MyCurrentWords == null)
                {
                    Refresh();
                }
                return MyCurrentWords;
            }
        }

        /// <summary>
        /// A chosen language that didn't ship starts as the US English words under its own name, so
        /// the Language Editor's edits stay that language's: SaveTempAndSend writes it out, and Load
        /// reads it from disk at the next start.
        /// </summary>
        private static LanguageWords CopyOfUSEnglish()
        {
            // Refresh calls this only after checking that US English is loaded, so the indexer
            // finds it.
            var English = MyLanguages[LanguageNames.USEnglish];
            var Words = new Dictionary<string, string>();
            foreach (var Key in English.GetValues())
            {
                Words.Add(Key, English.Get(Key));
            }
            var Copy = new LanguageWords(DrarevexSettings.Language, Words);
            // Caching the copy means later Refresh calls find the configured language directly and
            // reuse the same edited object.
            MyLanguages.Add(Copy.Name, Copy);
            return Copy;
        }

        /// <summary>
        /// Picks the current list again from DrarevexSettings.Language. Existing LangText values
        /// keep their old text until their own Refresh is called.
        /// </summary>
        public static void Refresh()
        {
            if (MyLanguages.ContainsKey(DrarevexSettings.Language))
            {
                MyCurrentWords = MyLanguages[DrarevexSettings.Language];
            }
            else if (MyLanguages.ContainsKey(LanguageNames.USEnglish))
            {
                MyCurrentWords = CopyOfUSEnglish();
            }
            else
            {
                // With no languages loaded, the empty list makes Get return "!" plus the key for
                // every lookup.
                MyCurrentWords = new LanguageWords();
            }
        }

        /// <summary>
        /// Parses a language staring with ~
        /// </summary>
        /// <param name="Text">The text to parse</param>
        public static string Parse(string Text)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return Text;
            }
            // Text not starting with "~" is returned unchanged. "~Key,a,b" becomes Get("Key", "a",
            // "b"). The text is split on every comma, so an argument cannot contain one, and an
            // argument that starts with "~" is itself looked up.
            if (Text.StartsWith("~"))
            {
                if (Text.IndexOf(',') > -1)
                {
                    var S = Text.Split(",".ToCharArray());
                    var V = new string[S.Length - 1];
                    for (var i2 = 0; i2 < V.Length; i2++)
                    {
                        V[i2] = S[i2 + 1];
                    }
                    return Get(S[0].Substring(1), V);
                }
                else
                {
                    return Get(Text.Substring(1));
                }
            }
            return Text;
        }

        /// <summary>
        /// A missing key returns "!" plus the name, so the gap shows in the interface.
        /// </summary>
        public static string Get(string Name)
        {
            if (CurrentWords.Contains(Name))
            {
                return CurrentWords.Get(Name);
            }
            return "!" + Name;
        }

        /// <summary>
        /// String arguments starting with "~" are replaced by their translations inside the
        /// caller's array before formatting. Any exception, such as a placeholder index past the
        /// end of Values, gives "!Bad Language Value " plus the name.
        /// </summary>
        public static string Get(string Name, params object[] Values)
        {
            try
            {
                if (CurrentWords.Contains(Name))
                {
                    string LookUpValue = null;
                    for (var i = 0; i < Values.Length; i++)
                    {

                        if (Values[i] is string)
                        {
                            LookUpValue = (string)Values[i];
                            if (!string.IsNullOrEmpty(LookUpValue))
                            {
                                if (LookUpValue[0] == '~')
                                {
                                    Values[i] = Get(LookUpValue.Substring(1));
                                }
                            }
                        }
                    }
                    return Format(CurrentWords.Get(Name), Values);
                }
                else
                {
                    return "!" + Name;
                }
            }
            catch
            {
                return "!Bad Language Value " + Name;
            }
        }

        #endregion


        #region Objects

        /// <summary>
        /// Replaces each "{n}" with Values[n] converted by Tools.ToInt, and copies all other
        /// characters. For example "Saved {0} of {1}" with 3 and 5 gives "Saved 3 of 5". A null
        /// value becomes empty through the string concatenation, and an index out of range throws
        /// to the caller.
        /// </summary>
        private static string Format(string Text, object[] Values)
        {
            var Data = new HCStringBuilder();
            var Numbers = new HCStringBuilder();
            char Letter;
            var InTemplate = false;
            for (var i = 0; i < Text.Length; i++)
            {
                Letter = Text[i];
                if (Letter == '{')
                {
                    InTemplate = true;
                }
                else if (Letter == '}')
                {
                    InTemplate = false;
                    Data.Append("" + Values[(Tools.ToInt(Numbers.ToString()))]);

                    Numbers.Length = 0;
                }
                else if (InTemplate)
                {
                    Numbers.Append(Letter);
                }
                else
                {
                    Data.Append(Letter);
                }
            }
            return Data.ToString();
        }

        #endregion

    }

    #endregion


    #region LangText

    /// <summary>
    /// Holds a raw value and the text Lang.Parse made from it when it was constructed or last
    /// refreshed. Equality and hashing use only the raw value, so two instances are equal even if
    /// they were parsed under different languages. A default instance has both fields null.
    /// </summary>
    public struct LangText
    {

        private string MyValue;
        private string MyText;

        public LangText(string NewValue)
        {
            MyValue = NewValue;
            if (MyValue != null)
            {
                MyText = Lang.Parse(MyValue);
            }
            else
            {
                MyText = null;
            }
        }


        /// <summary>
        /// Based on the parsed text, so "~Missing" is not empty because it parses to "!Missing".
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(MyText);
            }
        }


        public override int GetHashCode()
        {
            if (MyValue != null)
            {
                return MyValue.GetHashCode();
            }
            return 0;
        }

        public override bool Equals(object obj)
        {
            if (obj is LangText)
            {
                return ((LangText)obj).Value == MyValue;
            }
            return false;
        }

        /// <summary>
        /// Determines if two LangText values are equal
        /// </summary>
        /// <param name="x">The value on the left of the equation</param>
        /// <param name="y">The value on the right of the equation</param>
        /// <returns>True if the values are equal</returns>
        public static bool operator ==(LangText x, LangText y)
        {
            return x.Value == y.Value;
        }

        /// <summary>
        /// Determines if two LangText values are not equal
        /// </summary>
        /// <param name="x">The value on the left of the equation</param>
        /// <param name="y">The value on the right of the equation</param>
        /// <returns>True if the values are not equal</returns>
        public static bool operator !=(LangText x, LangText y)
        {
            return x.Value != y.Value;
        }

        /// <summary>
        /// Converting to string gives the parsed text, not the raw value.
        /// </summary>
        public static implicit operator string(LangText x)
        {
            return x.Text;
        }

        /// <summary>
        /// Re-parses under the current language after Lang.Refresh. Because this is a struct, only
        /// the instance it is called on is updated.
        /// </summary>
        public void Refresh()
        {
            if (MyValue != null)
            {
                MyText = Lang.Parse(MyValue);
            }
        }


        public string Value
        {
            get
            {
                return MyValue;
            }
        }

        public string Text
        {
            get
            {
                return MyText;
            }
        }


        public override string ToString()
        {
            return MyText;
        }

    }

    #endregion

}
