/*
 * Lists library entries as rows and raises OnSelectItem with the clicked row's id. The IsSound,
 * IsImage, IsTimeline and AllowMulti flags are read only by Reload, which runs when Library is
 * assigned, so they must be set before assigning it. Reload picks one filter: sound mode keeps
 * Sound and SoundLink items, and image mode keeps Image items. Otherwise it keeps everything
 * except sounds, and in timeline mode only items whose AllowInTimeline is true.
 */
using System;

using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Controls;
using LordaNo.Animation;
using LordaNo.CustomValues;

namespace DalraNia.Controls
{
    internal class LibraryChooser : Nest
    {
        /// <summary>
        /// Receives the row's Id, which Reload sets to the item's name in the library.
        /// </summary>
        public event VString OnSelectItem;

        private bool MyIsTimeline;

        public bool IsTimeline
        {
            get { return MyIsTimeline; }
            set { MyIsTimeline = value; }
        }

        /// <summary>
        /// Outside timeline mode every item passes; inside it, the item's own AllowInTimeline
        /// decides.
        /// </summary>
        private bool Allow(ILibraryItem Item)
        {
            if (!MyIsTimeline) { return true; }
            return Item.AllowInTimeline;
        }

        private bool MyAllowMulti;

        public bool AllowMulti
        {
            get { return MyAllowMulti; }
            set { MyAllowMulti = value; }
        }

        private bool MyIsSound;

        public bool IsSound
        {
            get { return MyIsSound; }
            set { MyIsSound = value; }
        }

        private bool MyIsImage;

        public bool IsImage
        {
            get { return MyIsImage; }
            set { MyIsImage = value; }
        }

        /// <summary>
        /// Attached to OnClickItem; raises OnSelectItem only when something has subscribed.
        /// </summary>
        void LibraryChooser_OnSelect(NestItem Item)
        {
            if (OnSelectItem != null) { OnSelectItem(Item.Id); }
        }

        public LibraryChooser()
        {
            OnClickItem += LibraryChooser_OnSelect;
        }

        protected override void OnGotFocus()
        {
            base.OnGotFocus();
        }

        private Library MyLibrary;
        /// <summary>
        /// The setter reloads on every assignment, including the library already held.
        /// </summary>
        public Library Library
        {
            get { return MyLibrary; }
            set
            {
                MyLibrary = value;
                Reload();
            }
        }

        private void Reload()
        {
            Clear();
            if (MyLibrary != null)
            {
                NestItem I;
                ILibraryItem O;
                string Id = null;
                // Indexing the library by position gives a name, and indexing by that name gives
                // the item.
                for (int T = 0; T < MyLibrary.Count; T++)
                {
                    Id = MyLibrary[T];
                    O = MyLibrary[Id];
                    // If both IsSound and IsImage are set, IsSound wins; IsTimeline is applied
                    // only in the last branch.
                    if(IsSound)
                    {
                        if (O.Type == LibraryItemTypes.Sound || O.Type == LibraryItemTypes.SoundLink)
                        {
                            I = new NestItem(null, new LangText(Id));
                            I.Id = Id;
                            I.Object = O;
                            // With AllowMulti, each row gets the manual choose flags, including
                            // multiple choice.
                            if (AllowMulti)
                            {
                                I.ManualChoose = true;
                                I.ManualAllowMultiChoose = true;
                            }
                            Add(I);
                        }
                    }
                    else if(IsImage)
                    {
                        if (O.Type == LibraryItemTypes.Image)
                        {
                            I = new NestItem(null, new LangText(Id));
                            I.Id = Id;
                            I.Object = O;
                            if (AllowMulti)
                            {
                                I.ManualChoose = true;
                                I.ManualAllowMultiChoose = true;
                            }
                            Add(I);
                        }

                    }
                    else if (O.Type != LibraryItemTypes.Sound && O.Type != LibraryItemTypes.SoundLink && Allow(O))
                    {
                        // Items that can't be renamed get a default LangText instead of their
                        // name.
                        if (!O.AllowRename)
                        {
                            I = new NestItem(null, default(LangText));
                        }
                        else
                        {
                            I = new NestItem(null, new LangText(Id));
                        }
                        // Rows for items that contain images get the library itself as their
                        // State.
                        if (O.ContainsImages)
                        {
                            I.State = MyLibrary;
                        }
                        if (O is IEditableObject)
                        {
                            // RenameAdjust = NestItemHeight × (R − 1), truncated to an int. For
                            // instance, if NestItemHeight were 20, R = 1.5 gives 10 and R = 0.5
                            // gives -10. A ratio of exactly 1 leaves RenameAdjust unset.
                            double R = ((IEditableObject)O).GetEditorImageRatio();
                            if (R != 1)
                            {
                                I.RenameAdjust = (int)(Art.NestItemHeight * (R - 1));
                            }
                        }
                        I.Id = Id;
                        I.Object = O;
                        if (AllowMulti)
                        {
                            I.ManualChoose = true;
                            I.ManualAllowMultiChoose = true;
                        }
                        Add(I);
                    }
                }
            }
        }
    }
}
