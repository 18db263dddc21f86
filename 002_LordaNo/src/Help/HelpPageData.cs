/*
 * Builds one help page from an XML node by turning each known child element into a page item, in
 * document order, and keeping only the items whose version range fits the running program. While
 * it reads the children it records whether any kept item is new for the current major.minor
 * release, and it takes the page icon from the title. Unless Keyboard.F5 is set, it then puts a
 * warning icon at the top when a title, subtitle or icon item is marked Pro. The finished item
 * list feeds text search through BasicText and ContainsAll, and Refresh passes the refresh on to
 * every item. NextPage and PreviousPage are set from outside to chain pages together.
 */
namespace LordaNo.Help
{
    using PeldeLia;
    using PeldeLia.Languages;
    using PeldeLia.Xml;
    using System;
    using System.Collections.Generic;

    internal class HelpPageData : IHelpItem, IHelpPage
    {
        /// <summary>
        /// Page title, read from the name attribute; it stays null when the node has no name
        /// attribute, unless a caller sets Text later.
        /// </summary>
        private LangText MyText;
        private HCForm MyParent;
        /// <summary>
        /// Set in the constructor when at least one kept item has a Version at or above the
        /// program's major.minor; AddItem does not change it.
        /// </summary>
        private bool MyContainsNew;
        /// <summary>
        /// Page items in display order: the parsed children in XML order, with an optional warning
        /// icon inserted at index 0 and with each icon note placed as a code item right after its
        /// icon.
        /// </summary>
        private List<IHelpPageItem> MyItems = new List<IHelpPageItem>();
        /// <summary>
        /// The page's own version from its version attribute, 1.0 if absent; the constructor does
        /// not use it to filter the page or its items.
        /// </summary>
        private Version MyVersion = new Version(1, 0);
        /// <summary>
        /// Links to the neighbouring pages; the constructor never sets them, so they stay null
        /// until another part of the program assigns them.
        /// </summary>
        private HelpPageData MyNext;
        private HelpPageData MyPrevious;
        /// <summary>
        /// Page icon name; a kept Title with an Icon replaces it, and when several titles have one
        /// the last of them wins.
        /// </summary>
        private string MyIcon = "HelpDocument";

        /// <summary>
        /// N must not be null; NewImages is passed unchanged to the item types that take an image
        /// folder, and NewParent goes to the link, image, sound and video items.
        /// </summary>
        public HelpPageData(HCForm NewParent, XmlNode N, string NewImages)
        {
            this.MyParent = NewParent;
            if (N["name"] != null)
            {
                this.MyText = new LangText(N["name"].Value);
            }
            if (N["version"] != null)
            {
                this.MyVersion = new Version(N["version"].Value);
            }
            // From here on N points at the current child, not at the page node, so the page
            // attributes must be read before this line.
            N = N.FirstChild;
            HelpTitleData title = null;
            HelpSubTitleData item = null;
            HelpTextData data = null;
            HelpImageData data2 = null;
            HelpSoundData data3 = null;
            HelpVideoData data4 = null;
            HelpVideoListData data5 = null;
            HelpIconData data6 = null;
            HelpCodeData data7 = null;
            HelpLibrary library = null;
            HelpProperties properties = null;
            HelpExport export = null;
            HelpDialog dialog = null;
            HelpEditor editor = null;
            HelpMenuData data8 = null;
            HelpLink link = null;
            HelpTimeline timeline = null;
            HelpPlayer player = null;
            HelpTimelinePlayer player2 = null;
            HelpAnimator animator = null;
            HelpAnimatorTimeline timeline2 = null;
            HelpAnimatorImage image = null;
            HelpAnimatorDrawing drawing = null;
            HelpToolBar bar = null;
            HelpMenuBar bar2 = null;
            HelpTestPage page = null;
            HelpSwap swap = null;
            HelpScenes scenes = null;
            // Only Major and Minor are kept, so build and revision do not affect the "new" check:
            // with Tools.Version 5.2.3 this is 5.2.
            Version version = new Version(Tools.Version.Major, Tools.Version.Minor);
            // Each child is handled on its own; only the Icon case adds more than one item, and
            // the Title case alone also changes the page icon.
            for (; N != null; N = N.NextSibling)
            {
                switch (N.Name)
                {
                    // Every case builds its item, drops it if IsVersionOK fails, and otherwise
                    // marks the page as new when needed and appends the item. A dropped item has
                    // no effect at all on the page.
                    case "Title":
                        title = new HelpTitleData(N);
                        if (this.IsVersionOK(title))
                        {
                            // With the program at 5.2.3, a title of version 5.2 or 6.0 marks the
                            // page as new, and one of version 5.1 does not.
                            if (title.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            if (title.Icon != null)
                            {
                                this.MyIcon = title.Icon;
                            }
                            this.MyItems.Add(title);
                        }
                        break;

                    // The cases below repeat the Title pattern without the icon step. They differ
                    // only in the arguments each item's constructor gets.
                    case "SubTitle":
                        item = new HelpSubTitleData(N);
                        if (this.IsVersionOK(item))
                        {
                            if (item.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(item);
                        }
                        break;

                    case "Scenes":
                        scenes = new HelpScenes(N);
                        if (this.IsVersionOK(scenes))
                        {
                            if (scenes.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(scenes);
                        }
                        break;

                    case "Swap":
                        swap = new HelpSwap(N);
                        if (this.IsVersionOK(swap))
                        {
                            if (swap.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(swap);
                        }
                        break;

                    case "ToolBar":
                        bar = new HelpToolBar(N);
                        if (this.IsVersionOK(bar))
                        {
                            if (bar.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(bar);
                        }
                        break;

                    case "MenuBar":
                        bar2 = new HelpMenuBar(N);
                        if (this.IsVersionOK(bar2))
                        {
                            if (bar2.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(bar2);
                        }
                        break;

                    case "Editor":
                        editor = new HelpEditor(N, NewImages);
                        if (this.IsVersionOK(editor))
                        {
                            if (editor.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(editor);
                        }
                        break;

                    case "TimelinePlayer":
                        player2 = new HelpTimelinePlayer(N, NewImages);
                        if (this.IsVersionOK(player2))
                        {
                            if (player2.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(player2);
                        }
                        break;

                    case "Player":
                        player = new HelpPlayer(N, NewImages);
                        if (this.IsVersionOK(player))
                        {
                            if (player.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(player);
                        }
                        break;

                    case "TestPage":
                        page = new HelpTestPage(N, NewImages);
                        if (this.IsVersionOK(page))
                        {
                            if (page.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(page);
                        }
                        break;

                    case "Animator":
                        animator = new HelpAnimator(N, NewImages);
                        if (this.IsVersionOK(animator))
                        {
                            if (animator.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(animator);
                        }
                        break;

                    case "AnimatorTimeline":
                        timeline2 = new HelpAnimatorTimeline(N, NewImages);
                        if (this.IsVersionOK(timeline2))
                        {
                            if (timeline2.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(timeline2);
                        }
                        break;

                    case "AnimatorImage":
                        image = new HelpAnimatorImage(N, NewImages);
                        if (this.IsVersionOK(image))
                        {
                            if (image.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(image);
                        }
                        break;

                    case "AnimatorDrawing":
                        drawing = new HelpAnimatorDrawing(N, NewImages);
                        if (this.IsVersionOK(drawing))
                        {
                            if (drawing.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(drawing);
                        }
                        break;

                    case "Timeline":
                        timeline = new HelpTimeline(N, NewImages);
                        if (this.IsVersionOK(timeline))
                        {
                            if (timeline.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(timeline);
                        }
                        break;

                    case "Library":
                        library = new HelpLibrary(N);
                        if (this.IsVersionOK(library))
                        {
                            if (library.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(library);
                        }
                        break;

                    case "Properties":
                        properties = new HelpProperties(N, NewImages);
                        if (this.IsVersionOK(properties))
                        {
                            if (properties.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(properties);
                        }
                        break;

                    case "Export":
                        export = new HelpExport(N, NewImages);
                        if (this.IsVersionOK(export))
                        {
                            if (export.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(export);
                        }
                        break;

                    case "Dialog":
                        dialog = new HelpDialog(N, NewImages);
                        if (this.IsVersionOK(dialog))
                        {
                            if (dialog.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(dialog);
                        }
                        break;

                    case "Text":
                        data = new HelpTextData(N);
                        if (this.IsVersionOK(data))
                        {
                            if (data.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(data);
                        }
                        break;

                    // NewParent here is the same object stored in MyParent, which the image,
                    // sound, video and video list cases pass instead.
                    case "Link":
                        link = new HelpLink(NewParent, N);
                        if (this.IsVersionOK(link))
                        {
                            if (link.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(link);
                        }
                        break;

                    case "Code":
                        data7 = new HelpCodeData(N);
                        if (this.IsVersionOK(data7))
                        {
                            if (data7.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(data7);
                        }
                        break;

                    case "Image":
                        data2 = new HelpImageData(this.MyParent, N, NewImages);
                        if (this.IsVersionOK(data2))
                        {
                            if (data2.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(data2);
                        }
                        break;

                    case "Sound":
                        data3 = new HelpSoundData(this.MyParent, N, NewImages);
                        if (this.IsVersionOK(data3))
                        {
                            if (data3.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(data3);
                        }
                        break;

                    case "Video":
                        data4 = new HelpVideoData(this.MyParent, N);
                        if (this.IsVersionOK(data4))
                        {
                            if (data4.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(data4);
                        }
                        break;

                    case "VideoList":
                        data5 = new HelpVideoListData(this.MyParent, N);
                        if (this.IsVersionOK(data5))
                        {
                            if (data5.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(data5);
                        }
                        break;

                    case "Menu":
                        data8 = new HelpMenuData(N);
                        if (this.IsVersionOK(data8))
                        {
                            if (data8.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(data8);
                        }
                        break;

                    // An icon with a note yields two items: the icon and, right after it, a code
                    // item built from the note text.
                    case "Icon":
                        data6 = new HelpIconData(N);
                        if (this.IsVersionOK(data6))
                        {
                            if (data6.Version >= version)
                            {
                                this.MyContainsNew = true;
                            }
                            this.MyItems.Add(data6);
                            // The new code item skips IsVersionOK and the "new" check. The note is
                            // then replaced by an empty LangText, so the text is kept only in the
                            // code item.
                            if (!string.IsNullOrEmpty(data6.Note))
                            {
                                this.MyItems.Add(new HelpCodeData(data6.Note));
                                data6.Note = new LangText();
                            }
                        }
                        break;

                    // Nodes named "#Comment" are skipped without a message.
                    case "#Comment":
                        break;

                    // Any other element is reported through Tools.WriteLine and then skipped, so
                    // the page still loads.
                    default:
                        Tools.WriteLine("Unknown " + N.Name);
                        break;
                }
            }
            // The warning step runs only when Keyboard.F5 is false.
            if (!Keyboard.F5)
            {
                bool flag = false;
                bool flag2 = false;
                // The scan stops at the first Pro item among titles, subtitles and icons. So which
                // flag is set depends on which kind comes first: a Pro subtitle before a Pro title
                // gives the feature warning, not the full one.
                for (int i = 0; i < this.MyItems.Count; i++)
                {
                    if (this.MyItems[i] is HelpTitleData)
                    {
                        if (((HelpTitleData) this.MyItems[i]).Pro)
                        {
                            flag = true;
                            break;
                        }
                    }
                    else if (this.MyItems[i] is HelpSubTitleData)
                    {
                        if (((HelpSubTitleData) this.MyItems[i]).Pro)
                        {
                            flag2 = true;
                            break;
                        }
                    }
                    else if (this.MyItems[i] is HelpIconData)
                    {
                        if (((HelpIconData) this.MyItems[i]).Pro)
                        {
                            flag2 = true;
                            break;
                        }
                    }
                }
                // A Pro title gives the "~FreeVersionWarning" text, and a Pro subtitle or icon
                // gives "~FreeVersionFeatureWarning". At most one warning is added.
                if (flag)
                {
                    // Index 0 puts the warning above the title. The warning skips IsVersionOK, and
                    // it is added after MyContainsNew was computed, so it never marks the page as
                    // new.
                    this.MyItems.Insert(0, new HelpIconData("BuyFull", new LangText("~FreeVersionWarning")));
                }
                else if (flag2)
                {
                    this.MyItems.Insert(0, new HelpIconData("BuyFull", new LangText("~FreeVersionFeatureWarning")));
                }
            }
        }

        /// <summary>
        /// Set from outside; null when there is no following page.
        /// </summary>
        public HelpPageData NextPage
        {
            get => 
                this.MyNext;
            set => 
                this.MyNext = value;
        }

        public HelpPageData PreviousPage
        {
            get => 
                this.MyPrevious;
            set => 
                this.MyPrevious = value;
        }

        /// <summary>
        /// Reports the value fixed at construction; items added later through AddItem are not taken
        /// into account.
        /// </summary>
        public bool ContainsNew =>
            this.MyContainsNew;

        public string Icon =>
            this.MyIcon;

        /// <summary>
        /// An item is shown when the program version lies in its inclusive range from Version to
        /// MaxVersion, or in every case when Tools.IsVersion5 and Tools.IsDebugPC are both true.
        /// For example, with an item range of 5.0 to 5.9, the item is kept on program 5.2 and
        /// dropped on 6.0 unless both flags are set.
        /// </summary>
        private bool IsVersionOK(IHelpPageItem V) => 
            ((V.Version <= Tools.Version) && (V.MaxVersion >= Tools.Version) || (Tools.IsVersion5 && Tools.IsDebugPC));

        /// <summary>
        /// This is the page's own version, not the program version used for filtering.
        /// </summary>
        public Version Version =>
            this.MyVersion;

        /// <summary>
        /// Appends after all parsed items, and after any warning icon, without the version filter
        /// and without updating ContainsNew.
        /// </summary>
        public void AddItem(IHelpPageItem NewItem)
        {
            this.MyItems.Add(NewItem);
        }

        /// <summary>
        /// Returns true only if every word occurs as a substring of the lowered page text. An empty
        /// list returns true. Words are not lowered here; only the page text is.
        /// </summary>
        public bool ContainsAll(List<string> Words)
        {
            // BasicText is rebuilt on every call, so each search goes through all items again.
            string str = Tools.StringToLower(this.BasicText);
            for (int i = 0; i < Words.Count; i++)
            {
                // This is a plain substring test, so "art" matches inside "start". The first word
                // that is not found ends the search.
                if (str.IndexOf(Words[i]) == -1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Joins the items' plain text, each preceded by "\r\n", so a non-empty result starts with
        /// a line break. An item whose BasicText is null, such as a player, adds only the line
        /// break.
        /// </summary>
        public string BasicText
        {
            get
            {
                HCStringBuilder builder = new HCStringBuilder();
                for (int i = 0; i < this.MyItems.Count; i++)
                {
                    builder.Append("\r\n" + this.MyItems[i].BasicText);
                }
                return builder.ToString();
            }
        }

        public bool Folder =>
            false;

        public int Count =>
            this.MyItems.Count;

        /// <summary>
        /// Index follows MyItems order, so after a warning was inserted, index 0 is that warning
        /// rather than the title.
        /// </summary>
        public IHelpPageItem this[int Index] =>
            this.MyItems[Index];

        public LangText Text
        {
            get => 
                this.MyText;
            set => 
                this.MyText = value;
        }

        /// <summary>
        /// Refreshes the title first and then each item in list order.
        /// </summary>
        public void Refresh()
        {
            // Requires Text to be set; it is null when the node had no name attribute and nothing
            // assigned it.
            this.MyText.Refresh();
            for (int i = 0; i < this.MyItems.Count; i++)
            {
                this.MyItems[i].Refresh();
            }
        }
    }
}
