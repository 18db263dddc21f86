/*
 * Lists language phrase ids as NestItems, either all of them or only those matching a search
 * query. Entries whose current text differs from the original loaded by Lang.LoadOriginal for the
 * active language are flagged with Additions.New. Search stores the query and calls Refresh, which
 * runs Reload to rebuild the list and then Arrange. Reload uses MyLastQuery and MyLastLanguage as
 * a cache key and reloads MyOriginalWords only when the language changes. Change updates the
 * marker of one item after its text has been edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using PeldeLia;

namespace LordaNo.Controls
{
    public class PhraseViewer : Nest
    {
        public PhraseViewer()
        {
        }

        string MyQuery;
        public override void Refresh()
        {
            Reload();
            Arrange();
        }

        LanguageNames MyLastLanguage;
        LanguageWords MyOriginalWords;
        /// <summary>
        /// Starts as "?" rather than null, so a first Refresh with no query still rebuilds the list
        /// even when the language equals MyLastLanguage's default value.
        /// </summary>
        string MyLastQuery = "?";
        public void Search(string Query)
        {
            MyQuery = Query;
            Refresh();
        }

        /// <summary>
        /// Lowercases the query and splits it on every character that is not a letter or digit, and
        /// runs of separators yield no empty tokens. The appended space flushes the last token, so
        /// "Open file-2" gives open, file and 2. An empty query gives an empty list.
        /// </summary>
        public List<string> SplitSearch(string Query)
        {
            var Result = new List<string>();
            Query = Tools.StringToLower(Query) + " ";
            char ch;
            HCStringBuilder a = new HCStringBuilder();
            for (int c = 0; c < Query.Length; c++)
            {
                ch = Query[c];
                if (char.IsLetterOrDigit(ch))
                {
                    a.Append(ch);
                }
                else if (a.Length > 0)
                {
                    Result.Add(a.ToString());
                    a.Length = 0;
                }
            }
            return Result;
        }

        /// <summary>
        /// The marker becomes New when the original set has CurrentID and its text differs from
        /// Lang.Get, and None otherwise. Invalidate runs only when the marker actually changes, and
        /// nothing happens when no item is found.
        /// </summary>
        public void Change(string CurrentID)
        {
            int a = FindIndexFromText(CurrentID);
            var Found = FindNearest(a);
            if (Found != null)
            {
                if (MyOriginalWords != null && MyOriginalWords.Contains(CurrentID) && Lang.Get(CurrentID) != MyOriginalWords.Get(CurrentID))
                {
                    if (Found.Addition != Additions.New)
                    {
                        Found.Addition = Additions.New;
                        Found.Invalidate();
                    }
                }
                else
                {
                    if (Found.Addition != Additions.None)
                    {
                        Found.Addition = Additions.None;
                        Found.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Returns Default when no original set is loaded or when that set lacks Id.
        /// </summary>
        public string GetOriginal(string Id, string Default)
        {
            if (MyOriginalWords != null && MyOriginalWords.Contains(Id))
            {
                return MyOriginalWords.Get(Id);
            }
            return Default;
        }

        private void Reload()
        {
            // The list is rebuilt only when the query or the language changes, so Refresh with the
            // same query and language keeps the existing items and only re-arranges them.
            if (MyLastQuery == MyQuery && DrarevexSettings.Language == MyLastLanguage)
            {
                return;
            }
            MyLastQuery = MyQuery;
            Clear();

            if (MyOriginalWords == null || DrarevexSettings.Language != MyLastLanguage)
            {
                MyLastLanguage = DrarevexSettings.Language;
                MyOriginalWords = Lang.LoadOriginal(MyLastLanguage);
            }

            
            var Values = Lang.GetValues();
            if(string.IsNullOrEmpty(MyQuery))
            {
                // Without a query every value is listed and marked New when its current text
                // differs from the original.
                for(int i = 0; i < Values.Length; i++)
                {
                    LangText t = new LangText(Values[i]);
                    NestItem i1 = new NestItem("Swap", t);
                    if(MyOriginalWords != null && MyOriginalWords.Contains(t.Value) && Lang.Get(Values[i]) != MyOriginalWords.Get(Values[i]))
                    {
                        i1.Addition = Additions.New;
                    }

                    Add(i1);
                }
            }
            else
            {
                var Splitted = SplitSearch(MyQuery);
                string Value;
                bool Found = true;
                var All = true;
                // With a query, a value is kept only when every token occurs as a substring of its
                // lowercased id, its current-language text or its US English text, and the first
                // missing token ends the check. For example, the tokens save and file keep an
                // entry whose id contains "save" and whose text contains "File".
                for(int i = 0; i < Values.Length; i++)
                {
                    Value = Values[i];
                    All = true;
                    for(int y = 0; y < Splitted.Count; y++)
                    {
                        Found = false;

                        if (Tools.StringToLower(Value).IndexOf(Splitted[y]) > -1)
                        {
                            Found = true;
                        }
                        else if (Tools.StringToLower(Lang.GetWords(Value)).IndexOf(Splitted[y]) > -1)
                        {
                            Found = true;
                        }
                        else if (Tools.StringToLower(Lang.GetWords(Value, LanguageNames.USEnglish)).IndexOf(Splitted[y]) > -1)
                        {
                            Found = true;
                        }

                        if(!Found)
                        {
                            All = false;
                            break;
                        }
                        


                    }
                    if(All)
                    {
                        Add(new NestItem("Swap", new LangText (Values[i])));
                    }

                }

            }
        }
    }
}
