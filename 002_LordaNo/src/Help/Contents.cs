/*
 * Shows help entries as a tree. Assigning Data clears the tree and adds one item per entry,
 * recursing into non-empty folders, which start closed and open by clicking their text. Entries
 * whose version equals the running version are marked new, and other entries that report new
 * content get the contains-new mark. SelectPage logs the page title and selects it through
 * SelectObject.
 */
using LordaNo.Controls;
using PeldeLia;

namespace LordaNo.Help
{
    class Contents : Nest
    {
        private HelpData MyData;
        public Contents()
        {
        }
        public HelpData Data
        {
            get
            {
                return MyData;
            }
            set
            {
                // Assigning the same instance does nothing, so the tree is rebuilt only when the
                // reference changes; null leaves an empty tree.
                if (MyData != value)
                {
                    MyData = value;
                    Clear();
                    if (MyData != null)
                    {
                        for (int a = 0; a < MyData.Count; a++)
                        {
                            IHelpItem I = MyData[a];
                            NestItem Itm = new NestItem(I.Icon, I.Text);
                            Itm.Object = I;
                            // A version match takes precedence over ContainsNew, so an item never
                            // gets both marks.
                            if (I.Version == Tools.Version)
                            {
                                Itm.Addition = PeldeLia.Utilities.Additions.New;
                            }
                            else if (I.ContainsNew)
                            {
                                Itm.Addition = PeldeLia.Utilities.Additions.ContainsNew;
                            }
                            Add(Itm);
                            // Empty folders are still added, but without the closed state and
                            // click-to-open.
                            if (I.Folder)
                            {
                                if (((HelpFolderData)I).Count > 0)
                                {
                                    Itm.Open = false;
                                    Itm.AllowClickText = true;
                                    LoadFolder((HelpFolderData)I, Itm);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same per-entry logic as the Data setter but adds each item under Parent,
        /// recursing as deep as the folders are nested.
        /// </summary>
        private void LoadFolder(HelpFolderData F, NestItem Parent)
        {
            for (int a = 0; a < F.Count; a++)
            {
                IHelpItem I = F[a];
                NestItem Itm = new NestItem(I.Icon, I.Text);
                Itm.Object = I;
                if (I.Version == Tools.Version)
                {
                    Itm.Addition = PeldeLia.Utilities.Additions.New;
                }
                else if (I.ContainsNew)
                {
                    Itm.Addition = PeldeLia.Utilities.Additions.ContainsNew;
                }
                Add(Parent, Itm);
                if (I.Folder)
                {
                    if (((HelpFolderData)I).Count > 0)
                    {
                        Itm.Open = false;
                        Itm.AllowClickText = true;
                        LoadFolder((HelpFolderData)I, Itm);
                    }
                }
            }
        }
        /// <summary>
        /// Page must be non-null, since its Text is read for the log line.
        /// </summary>
        public void SelectPage(HelpPageData Page)
        {
            Tools.WriteLine("Select Page=" + Page.Text);
            SelectObject(Page);
        }
    }
}
