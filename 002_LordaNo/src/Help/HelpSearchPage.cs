/*
 * Builds the help page that lists search results from a list of HelpSearchResult hits. Video hits
 * are collected into one video list. A non-video hit on the same page as the previous one is
 * merged into that entry, which gains its weight and item; any other hit becomes a new entry.
 * Entries are then sorted by weight, highest first. The video list goes first, or second after a
 * "did you mean" entry, and a title is always put at index 0. A click on a listed entry is
 * forwarded through OnClickPage.
 */
using PeldeLia;
using PeldeLia.Languages;
using System.Collections.Generic;
using System.Threading;

namespace LordaNo.Help
{
    internal class HelpSearchPage : IHelpPage
    {
        /// <summary>
        /// Backing delegate for OnClickPage; the add and remove accessors swap it atomically.
        /// </summary>
        private VObject MyOnClickPage;

        private List<IHelpPageItem> MyItems = new List<IHelpPageItem>();
        private LangText MyText = new LangText("~Search");

        public HelpSearchPage(List<HelpSearchResult> SearchResults, List<string> Words)
        {
            HelpPageData CurrentPage = null;
            HelpSearchResult LastResult = null;
            HelpVideoListData Videos = new HelpVideoListData();
            bool HasVideos = false;

            // With no hits, the only item is a "not found" text. The sort below then never
            // compares, so its casts to HelpSearchResult are not reached.
            if (SearchResults.Count == 0)
            {
                MyItems.Add(new HelpTextData(new LangText("~SearchNotFound")));
            }
            for (int R = 0; R < SearchResults.Count; R++)
            {
                if (SearchResults[R].IsVideo)
                {
                    HasVideos = true;

                    // A video hit points at a video list, or at a single video, taken as a list of
                    // one. Only videos without a playlist are taken, and those matching all words
                    // come first. A looser any-word match is used only while nothing has been
                    // collected yet.
                    HelpVideoListData V = SearchResults[R].Page[SearchResults[R].Index] as HelpVideoListData;
                    if (V == null)
                    {
                        V = new HelpVideoListData();
                        V.Add((HelpVideoData)SearchResults[R].Page[SearchResults[R].Index]);
                    }
                    for (int I = 0; I < V.Count; I++)
                    {
                        if (string.IsNullOrEmpty(V[I].Playlist) && V[I].ContainsAll(Words))
                        {
                            Videos.Add(V[I]);
                        }
                    }
                    if (Videos.Count == 0)
                    {
                        for (int I = 0; I < V.Count; I++)
                        {
                            if (string.IsNullOrEmpty(V[I].Playlist) && V[I].Contains(Words))
                            {
                                Videos.Add(V[I]);
                            }
                        }
                    }
                }
                else if (CurrentPage != SearchResults[R].Page || SearchResults[R].Page == null)
                {
                    // Merging only joins hits that follow each other on the same page, so hits
                    // from one page that arrive apart become separate entries.
                    MyItems.Add(SearchResults[R]);
                    CurrentPage = SearchResults[R].Page;

                    LastResult = SearchResults[R];
                    // Only entries that are shown get the click handler, which forwards to
                    // OnClickPage.
                    LastResult.OnClick += new VObject(LastResult_OnClick);
                }
                else
                {
                    // Weights add up; a title hit (51) merged with a text hit (1) gives 52. Items
                    // past index 1 are attached as extra snippet lines, because the page's title
                    // (0) and first paragraph (1) already appear in the result's text.
                    LastResult.Weight += SearchResults[R].Weight;
                    if (SearchResults[R].Index > 1)
                    {
                        LastResult.AddItems(SearchResults[R].Page[SearchResults[R].Index]);
                    }
                }
            }

            // Bubble sort by weight, highest first. It swaps only on a strict less-than, so
            // entries with equal weight keep their page order.
            IHelpPageItem Temp = null;
            bool Swapped = false;
            do
            {
                Swapped = false;
                for (int I = 0; I < MyItems.Count - 1; I++)
                {
                    if (((HelpSearchResult)MyItems[I]).Weight < ((HelpSearchResult)MyItems[I + 1]).Weight)
                    {
                        Temp = MyItems[I];
                        MyItems[I] = MyItems[I + 1];
                        MyItems[I + 1] = Temp;
                        Swapped = true;
                    }
                }
            }
            while (Swapped);
            if (HasVideos)
            {
                // A suggestion entry has weight 1000000 and so sorts first; the video list then
                // goes just below it.
                if (MyItems.Count > 0 && ((HelpSearchResult)MyItems[0]).Alternative != null)
                {
                    MyItems.Insert(1, Videos);
                }
                else
                {
                    MyItems.Insert(0, Videos);
                }
            }
            // The title is inserted after sorting, so it always stays at index 0.
            MyItems.Insert(0, new HelpTitleData("Search", new LangText("~Search")));
        }


        public event VObject OnClickPage
        {
            // Lock-free subscribe: the combined delegate is written only if the field still holds
            // the value read, and otherwise the loop retries.
            add
            {
                VObject Temp;
                do
                {
                    Temp = MyOnClickPage;
                }
                while (Interlocked.CompareExchange(ref MyOnClickPage, Temp + value, Temp) != Temp);
            }
            remove
            {
                VObject Temp;
                do
                {
                    Temp = MyOnClickPage;
                }
                while (Interlocked.CompareExchange(ref MyOnClickPage, Temp - value, Temp) != Temp);
            }
        }
        /// <summary>
        /// Value is the clicked HelpSearchResult, because its Click passes itself.
        /// </summary>
        void LastResult_OnClick(object Value)
        {
            if (MyOnClickPage != null)
            {
                MyOnClickPage(Value);
            }
        }

        public LangText Text
        {
            get
            {
                return MyText;
            }
            set
            {
                MyText = value;
            }
        }

        #region IHelpPage Members

        public int Count
        {
            get
            {
                return MyItems.Count;
            }
        }

        public IHelpPageItem this[int Index]
        {
            get
            {
                return MyItems[Index];
            }
        }

        #endregion
    }
}
