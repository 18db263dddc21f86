using PeldeLia;
using PeldeLia.Xml;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace LordaNo.Help
{
	/// <summary>
	/// Holds the help tree under an unnamed root folder and the word list that spelling suggestions
	/// are drawn from.
	/// </summary>
	internal class HelpData
	{
		private HelpFolderData MyRoot;
		private HCForm MyParent;
		private System.Collections.Generic.Dictionary<string,int> MyWords;
		private LanguageNames MyWordsLanguage;
		/// <summary>
		/// Main initialization function for class.
		/// </summary>
		/// <param name="NewParent">Window Form containing help info</param>
		/// <param name="File">XML file to use as root window</param>
		public HelpData(HCForm NewParent, string File, string NewImages)
		{
			MyRoot = new HelpFolderData(NewParent);
			MyParent = NewParent;
			Assembly assembly = null;
			Stream fileStream = null;
			StreamReader reader = null;
			string xml = null;
			
			// Help content is read from the entry assembly's manifest resources; if the named
			// resource is absent the tree stays empty and no exception is raised.
			assembly = Assembly.GetEntryAssembly();
			fileStream = assembly.GetManifestResourceStream(File);
			if (fileStream != null) {
				reader = new StreamReader(fileStream);
				try {
					xml = reader.ReadToEnd();
				} finally {
					reader.Close();
				}
			}
			
			if (xml != null) {
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);
				
				// Only direct children of the document element are read here; nested folders and
				// pages are built by the HelpFolderData constructor.
				for (XmlNode H = doc.DocumentElement.FirstChild; H != null; H = H.NextSibling) {
					switch (H.Name) {
						case "Folder":
							MyRoot.AddItem(new HelpFolderData(MyParent, H, NewImages));
							break;
						case "Page":
							var page = new HelpPageData(MyParent, H, NewImages);
							// Pages newer than the running version are dropped, except on a debug
							// machine running version 5, where every page is kept.
							if (page.Version <= Tools.Version || Tools.IsVersion5 && Tools.IsDebugPC) {
								MyRoot.AddItem(page);
							}
							break;
					}
				}
			}
			
			HelpPageData lastPage = null;
			// Links run only after the whole tree is built, so next and previous follow
			// depth-first reading order across folder boundaries.
			SetNextPrevious(MyRoot, ref lastPage);
		}
		
		/// <summary>
		/// Walks folders depth first and chains every page to the one met before it; LastPage
		/// carries the most recent page between recursive calls.
		/// </summary>
		private void SetNextPrevious(HelpFolderData Folder, ref HelpPageData LastPage)
		{
			for (int i = 0; i < Folder.Count; i++) {
				IHelpItem item = Folder[i];
				if (item is HelpFolderData) {
					SetNextPrevious((HelpFolderData)item, ref LastPage);
				} else {
					HelpPageData page = (HelpPageData)item;
					if (LastPage != null) {
						LastPage.NextPage = page;
					}
					page.PreviousPage = LastPage;
					LastPage = page;
				}
			}
		}
		
		public void Refresh()
		{
			MyRoot.Refresh();
		}
		/// <summary>
		/// Search for all items semi-matching the query.
		/// </summary>
		/// <param name="Query">Raw string query from user</param>
		/// <returns>List of search results</returns>
		public List<HelpSearchResult> Search(string Query, List<string> ReturnedWords)
		{
			var res = new List<HelpSearchResult>();
			// ReturnedWords is filled with the parsed query words so the caller can use them, for
			// example to highlight matches.
			ReturnedWords.Clear();
			ParseQuery(Query, ReturnedWords);
			if (ReturnedWords.Count > 0) {
				// Pages that contain every word are added first; pages matching only some words
				// follow with their weight lowered by 1000, so they rank below.
				SearchItem(MyRoot, res, ReturnedWords);
				
				SearchOtherItem(MyRoot, res, ReturnedWords);
				
				bool found = false;
				// Found becomes true only when at least one query word is missing from the known
				// words, so the suggestion row appears only for unknown terms.
				var new_words = DidYouMean(ReturnedWords, ref found);
				if (found && new_words.Count > 0) {
					// The suggestion goes at index 0 so it is listed above every result.
					res.Insert(0, new HelpSearchResult(new_words));
				}
			}
			return res;
		}

		/// <summary>
		/// Fetches all searchable words, collecting them again when the language changes
		/// </summary>
		private Dictionary<string, int> GetWords()
		{
			// The word list is built lazily and rebuilt when the interface language changes,
			// because page text depends on the current translation.
			if (MyWords == null || MyWordsLanguage != DrarevexSettings.Language) {
				MyWords = new Dictionary<string,int>();
				MyWordsLanguage = DrarevexSettings.Language;
				GetSearchWords(MyRoot, MyWords);
			}
			return MyWords;
		}
		/// <summary>
		/// Does a fuzzy search through all possible (and valid) words and finds the best matches
		/// </summary>
		/// <param name="Words">Matches</param>
		private System.Collections.Generic.List<string> DidYouMean(System.Collections.Generic.List<string> Words, ref bool Found)
		{
			var new_words = new System.Collections.Generic.List<string>();
			int closest = 0;
			int closest_matches = 0;
			int weight = 0;
			string closest_string = null;
			
			var examine_words = GetWords();
			for (int W = 0; W < Words.Count; W++) {
				string old_word = Words[W];
				if (examine_words.ContainsKey(old_word)) {
					new_words.Add(old_word);
				} else {
					Found = true;
					// Unknown word: every known word is scored position by position and the
					// highest positive score wins; if no score is above zero, nothing is suggested
					// for this word.
					var words_enum = examine_words.GetEnumerator();
					closest_matches = 0;
					closest_string = null;
					while (words_enum.MoveNext()) {
						closest = 0;
						string new_word = words_enum.Current.Key;
						int len = Math.Max(new_word.Length, old_word.Length);
						for (int i = 0; i < len; i++) {
							// Early positions weigh more. For a 5-letter query, position 0 adds 15
							// on a match and subtracts 11 on a miss, while position 5 onward adds
							// 10 or subtracts 6.
							weight = old_word.Length - i;
							if (weight < 0) {
								weight = 0;
							}
							if (i < new_word.Length && i < old_word.Length && new_word[i] == old_word[i]) {
								closest += 10 + weight;
							} else if (i - 1 > 0 && i - 1 < new_word.Length && i < old_word.Length && new_word[i - 1] == old_word[i]) {
								closest += 3;
							} else if (i + 1 > 0 && i + 1 < new_word.Length && i < old_word.Length && new_word[i + 1] == old_word[i]) {
								closest += 3;
							} else {
								closest -= (6 + weight);
							}
						}
						// The length penalty applies only to candidates that already beat the best
						// score. Longer candidates lose 4 per extra letter and shorter ones lose 2
						// per missing letter.
						if (closest > closest_matches) {
							if (new_word.Length > old_word.Length) {
								closest -= 4 * Math.Abs(new_word.Length - old_word.Length);
							} else if (new_word.Length < old_word.Length) {
								closest -= 2 * Math.Abs(new_word.Length - old_word.Length);
							}
							if (closest > closest_matches) {
								closest_matches = closest;
								closest_string = new_word;
							}
						}
					}
					if (closest_string != null) {
						new_words.Add(closest_string);
					}
				}
			}
			return new_words;
		}
		/// <summary>
		/// Break a search query into primitives
		/// </summary>
		/// <param name="Text">Text to parse</param>
		/// <param name="W">Parsed results</param>
		private static void ParseQuery(string Text, System.Collections.Generic.List<string> W)
		{
			if (!string.IsNullOrEmpty(Text)) {
				// Only letters form query words; digits and punctuation split them. Index words in
				// ParseSearchWords keep digits, so a query like "mp3" cannot match exactly.
				Text = Text.ToLower();
				var str = new HCStringBuilder();
				for (int i = 0; i < Text.Length; i++) {
					if (char.IsLetter(Text[i])) {
						str.Append(Text[i]);
					} else if (str.Length > 0) {
						W.Add(str.ToString());
						str.Length = 0;
					}
				}
				if (str.Length > 0) {
					W.Add(str.ToString());
				}
			}
			// Removes duplicates and keeps the first occurrence; setting second to 0 ends the
			// inner loop after a removal.
			for (int first = W.Count - 1; first > 0; first--) {
				for (int second = first - 1; second >= 0; second--) {
					if (W[first] == W[second]) {
						W.RemoveAt(first);
						second = 0;
					}
				}
			}
			
			int mlen = 0;
			for (int i = W.Count - 1; i >= 0; i--) {
				if (W[i].Length > mlen) {
					mlen = W[i].Length;
				}
			}
			// The minimum word length grows with the number of words: 1 for one word, 2 for two, 3
			// for three or more. It is capped at one below the longest word, so the longest word
			// always survives.
			int min_len = 1;
			if (W.Count > 2) {
				min_len = 3;
			} else if (W.Count > 1) {
				min_len = 2;
			}
			if (min_len > mlen - 1) {
				min_len = mlen - 1;
			}
			for (int i = W.Count - 1; i >= 0; i--) {
				if (W[i].Length < min_len) {
					W.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// Function that recursively fetches all searchable words
		/// </summary>
		private void GetSearchWords(IHelpItem Item, System.Collections.Generic.Dictionary<string,int> NewWords)
		{
			if (Item is HelpFolderData) {
				HelpFolderData folder = (HelpFolderData)Item;
				for (int i = 0; i < folder.Count; i++) {
					GetSearchWords(folder[i], NewWords);
				}
			} else if (Item is HelpPageData) {
				HelpPageData page = (HelpPageData)Item;
				for (int i = 0; i < page.Count; i++) {
					// Only sections available in the running version add words, so suggestions
					// never point at hidden content.
					if (page[i].Version <= Tools.Version) {
						page[i].GetSearchWords(NewWords);
					}
				}
			}
		}
		/// <summary>
		/// Breaks a string into words and adds them to a collection
		/// </summary>
		public static void ParseSearchWords(System.Collections.Generic.Dictionary<string,int> NewWords, string NewText)
		{
			if (string.IsNullOrEmpty(NewText)) {
				return;
			}
			
			// Unlike ParseQuery, this lowercases through Tools.StringToLower and keeps digits as
			// part of words.
			NewText = Tools.StringToLower(NewText);
			
			var csb = new HCStringBuilder();
			for (int i = 0; i < NewText.Length; i++) {
				char c = NewText[i];
				
				if (char.IsLetterOrDigit(c)) {
					csb.Append(c);
				} else {
					// Two separators in a row produce an empty string, and that empty string is
					// counted as a word too.
					string str = csb.ToString();
					csb.Length = 0;
					// Found a whole word, so check if it exists
					if (NewWords.ContainsKey(str)) {
						NewWords[str]++;
					} else {
						// No exists, so add it
						NewWords.Add(str, 1);
					}
				}
			}
			// Flushes the last word when the text does not end with a separator.
			if (csb.Length > 0) {
				string str = csb.ToString();
				csb.Length = 0;
				if (NewWords.ContainsKey(str)) {
					NewWords[str]++;
				} else {
					NewWords.Add(str, 1);
				}
			}
		}
		/// <summary>
		/// Search for matches inside section names and content
		/// </summary>
		/// <param name="Item">Current item to search</param>
		/// <param name="Res">Collection of results</param>
		/// <param name="Words">Search terms</param>
		private void SearchItem(IHelpItem Item, System.Collections.Generic.List<HelpSearchResult> Res, System.Collections.Generic.List<string> Words)
		{
			if (Item is HelpFolderData) {
				HelpFolderData folder = (HelpFolderData)Item;
				for (int i = 0; i < folder.Count; i++) {
					SearchItem(folder[i], Res, Words);
				}
			} else if (Item is HelpPageData) {
				HelpPageData page = (HelpPageData)Item;
				// A page must contain every word as a whole, and then each section in it that
				// matches is listed as its own result.
				if (page.ContainsAll(Words)) {
					for (int i = 0; i < page.Count; i++) {
						if (page[i].Version <= Tools.Version && page[i].Contains(Words)) {
							Res.Add(new HelpSearchResult(page, i));
						}
					}
				}
			}
		}
		/// <summary>
		/// Finds items that doesn't match everything that the user searched for
		/// </summary>
		/// <param name="Item">Current item to search</param>
		/// <param name="Res">Collection of matching pages</param>
		/// <param name="Words">Words to search</param>
		private void SearchOtherItem(IHelpItem Item, System.Collections.Generic.List<HelpSearchResult> Res, System.Collections.Generic.List<string> Words)
		{
			if (Item is HelpFolderData) {
				HelpFolderData folder = (HelpFolderData)Item;
				for (int i = 0; i < folder.Count; i++) {
					SearchOtherItem(folder[i], Res, Words);
				}
			} else if (Item is HelpPageData) {
				HelpPageData page = (HelpPageData)Item;
				HelpSearchResult res = null;
				// This is the complement of SearchItem, so a page never appears in both passes.
				if (!page.ContainsAll(Words)) {
					for (int i = 0; i < page.Count; i++) {
						if (page[i].Version <= Tools.Version && page[i].Contains(Words)) {
							res = new HelpSearchResult(page, i);
							res.Weight -= 1000;
							Res.Add(res);
						}
					}
				}
			}
		}
		/// <summary>
		/// Return high level item count
		/// </summary>
		public int Count {
			get {
				return MyRoot.Count;
			}
		}
		
		/// <summary>
		/// Return the specified high level item
		/// </summary>
		public IHelpItem this[int Index] {
			get {
				return MyRoot[Index];
			}
		}
		/// <summary>
		/// Fetches the very first page in the help browser
		/// </summary>
		public HelpPageData GetFirstPage()
		{
			for (int i = 0; i < MyRoot.Count; i++) {
				// Only top-level pages are checked; if the root holds only folders, the result is
				// null.
				if (!MyRoot[i].Folder) {
					return (HelpPageData)MyRoot[i];
				}
			}
			return null;
		}
		/// <summary>
		/// Fetches a page by specified name
		/// </summary>
		public HelpPageData FindPage(string Name)
		{
			return FindPage(MyRoot, Name);
		}
		/// <summary>
		/// Fetches a page by specified name
		/// </summary>
		private HelpPageData FindPage(HelpFolderData Parent, string Name)
		{
			for (int i = 0; i < Parent.Count; i++) {
				if (Parent[i].Folder) {
					var res = FindPage((HelpFolderData)Parent[i], Name);
					if (res != null) {
						return res;
					}
				} else {
					var text = Parent[i].Text;
					// A match on the name with a leading "~" is also accepted, so keyed names can
					// be found by their plain form.
					if (text.Value == Name || Parent[i].Text.Value == "~" + Name) {
						return (HelpPageData)Parent[i];
					}
				}
			}
			return null;
		}
	}
}
