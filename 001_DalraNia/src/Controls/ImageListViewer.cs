/*
 * Shows the entries of an image list as draggable rows, one per entry, and lets the user reorder
 * or delete them. Rows are built only while a library is assigned, and each row's object is looked
 * up in that library by the entry's name. Three paths edit the list: the popup menu, the Delete
 * key, and dropping one row onto another. Each path changes the list, calls
 * GlobalChange.ChangeValue with an action name, then rebuilds through Reload and Refresh. ShowMenu
 * stores the row's position in CurrentIndex, and OnMenuPress later acts on that stored index.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using LordaNo.Controls;
using LordaNo.Animation;
using LordaNo.CustomValues;

namespace DalraNia.Controls
{
    internal class ImageListViewer : Nest
    {
        /// <summary>
        /// Resolves each list entry name into the object attached to its row; while it is null,
        /// Reload leaves the viewer empty.
        /// </summary>
        private Library MyLibrary;
        /// <summary>
        /// Starts as an empty list, so Add and the menu handlers have a list to work on before
        /// ImageList is assigned.
        /// </summary>
        private ImageList MyImageList = new ImageList();
        /// <summary>
        /// Item order matters: ShowMenu changes visibility by position 0 to 3, so inserting an item
        /// ahead of the four move entries would change which entries it hides.
        /// </summary>
        private PopupMenu MyMenu = new PopupMenu();

        public ImageListViewer()
        {
            // The second argument of each item is the id that OnMenuPress switches on, so it must
            // match a case label there.
            MyMenu.AddItem(new HCMenuItem("~MoveToStart", "MoveToStart", ImageManager.Get("Top"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveUp", "MoveUp", ImageManager.Get("Up"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveDown", "MoveDown", ImageManager.Get("Down"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveToEnd", "MoveToEnd", ImageManager.Get("Bottom"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Reverse", "Reverse", ImageManager.Get("FlipV"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), OnMenuPress));
            // The right-click and menu events both lead to ShowMenu, which records the row's index
            // before the popup opens.
            OnRightClick += ImageListViewer_OnRightClick;
            OnMenu += ImageListViewer_OnMenu;
        }

        /// <summary>
        /// Works on the CurrentIndex stored by the last ShowMenu; an id with no case label still
        /// reaches the notify and rebuild steps below.
        /// </summary>
        private void OnMenuPress(object Sender, string NewId)
        {
            switch (NewId)
            {
                case "Reverse":
                    ImageList.Reverse();
                    break;
                case "Delete":
                    ImageList.Remove(CurrentIndex);
                    break;
                case "MoveToStart":
                    ImageList.MoveToTop(CurrentIndex);
                    break;
                case "MoveToEnd":
                    ImageList.MoveToEnd(CurrentIndex);
                    break;
                case "MoveUp":
                    ImageList.MoveUp(CurrentIndex);
                    break;
                case "MoveDown":
                    ImageList.MoveDown(CurrentIndex);
                    break;
            }
            // The menu id doubles as the change name, so listeners see the same word that chose
            // the action.
            GlobalChange.ChangeValue(ImageList, NewId);
            Reload();
            Refresh();
        }

        private void ImageListViewer_OnMenu(NestItem Item)
        {
            // OnMenu supplies no coordinates, so the popup is placed at a fixed offset of 14, 16
            // from the item.
            ShowMenu(Item, 14, 16);
        }

        private void ImageListViewer_OnRightClick(NestItem Item, int X, int Y)
        {
            ShowMenu(Item, X, Y);
        }

        private void ShowMenu(NestItem Item, int X, int Y)
        {
            // With three rows, row 0 hides MoveToStart and MoveUp, row 2 hides MoveDown and
            // MoveToEnd, and row 1 shows all four; this method never changes Reverse and Delete.
            CurrentIndex = FindIndex(Item);
            MyMenu[0].Visible = CurrentIndex > 0;
            MyMenu[1].Visible = CurrentIndex > 0;
            MyMenu[2].Visible = CurrentIndex < ImageList.Count - 1;
            MyMenu[3].Visible = CurrentIndex < ImageList.Count - 1;
            Controls.HostControl.ShowPopup(MyMenu, Item, new HCPoint(X, Y));
        }

        /// <summary>
        /// Stays -1 until a menu is opened or the Delete key is handled.
        /// </summary>
        private int CurrentIndex = -1;

        /// <summary>
        /// The setter stores the given list itself and rebuilds the rows from it.
        /// </summary>
        public ImageList ImageList
        {
            get { return MyImageList; }
            set
            {
                MyImageList = value;
                Reload();
                Refresh();
            }
        }

        /// <summary>
        /// Appends an entry with a null second value; a row for it appears only if a library is
        /// set.
        /// </summary>
        public void Add(string NewImage)
        {
            MyImageList.Value.Add(new ImageListItem(NewImage, null));
            Reload();
            Refresh();
        }

        /// <summary>
        /// Appends the names in their given order and rebuilds once, after the loop.
        /// </summary>
        public void Add(List<string> NewImage)
        {
            for (int I = 0; I < NewImage.Count; I++)
            {
                MyImageList.Value.Add(new ImageListItem(NewImage[I], null));
            }
            Reload();
            Refresh();
        }

        /// <summary>
        /// Rows that currently have the three drag handlers attached.
        /// </summary>
        List<NestItem> DragItems = new List<NestItem>();

        /// <summary>
        /// Detaches the handlers from every tracked row so that rows discarded by a rebuild no
        /// longer call into this viewer.
        /// </summary>
        private void ClearDrag()
        {
            for (int I = 0; I < DragItems.Count; I++)
            {
                DragItems[I].DragEnter -= NI_DragEnter;
                DragItems[I].DragDrop -= NI_DragDrop;
                DragItems[I].DragLeave -= NI_DragLeave;
            }
            DragItems.Clear();
        }

        /// <summary>
        /// Handlers are removed before Clear, while DragItems still names the old rows. Rows are
        /// added in list order, so a row's position equals its list index, which the index-based
        /// list calls in this class depend on.
        /// </summary>
        private void Reload()
        {
            ClearDrag();
            Clear();
            if (MyLibrary != null)
            {
                NestItem I;
                ILibraryItem O;
                string Id = null;
                for (int T = 0; T < MyImageList.Count; T++)
                {
                    Id = MyImageList[T].Name;
                    O = MyLibrary[Id];
                    I = new NestItem(null, new LangText(Id));
                    I.Id = Id;
                    I.Object = O;
                    I.AllowDrag = true;
                    I.AllowDrop = true;
                    I.DragEnter += NI_DragEnter;
                    I.DragDrop += NI_DragDrop;
                    I.DragLeave += NI_DragLeave;
                    I.Menu = true;
                    Add(I);
                    DragItems.Add(I);
                }
            }
        }

        /// <summary>
        /// On Delete with a row focused, removes that row's entry and returns true so the key
        /// counts as handled; every other key goes to the base control.
        /// </summary>
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            if (Tools.ActiveControl is NestItem && keyData.IsDelete)
            {
                CurrentIndex = FindIndex((NestItem)Tools.ActiveControl);
                ImageList.Remove(CurrentIndex);
                GlobalChange.ChangeValue(ImageList, "Delete");
                Reload();
                Refresh();
                return true;
            }
            return base.ProcessCmdKey(keyData);
        }

        /// <summary>
        /// Assigning the library it already has does nothing.
        /// </summary>
        public Library Library
        {
            get { return MyLibrary; }
            set
            {
                // Changing the library rebuilds the rows from the current list.
                if (MyLibrary != value)
                {
                    MyLibrary = value;
                    Reload();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Removes the drop highlight set by NI_DragEnter.
        /// </summary>
        void NI_DragLeave(object sender)
        {
            ((NestItem)sender).ShowDrop = false;
        }

        /// <summary>
        /// Accepts only a payload in the first format that is a NamedObject wrapping an
        /// ILibraryItem. Its Spare holds the dragged row.
        /// </summary>
        void NI_DragDrop(object sender, HCDragEvent drgevent)
        {
            ((NestItem)sender).ShowDrop = false;
            string[] A = drgevent.GetFormats();
            object B = drgevent.GetData(A[0]);
            object C = null;
            if (B is NamedObject)
            {
                C = ((NamedObject)B).Object;
            }
            if (C is ILibraryItem)
            {
                // NI is the target row's index and RI the dragged row's; dragging row 4 onto row 1
                // calls Move(4, 1).
                int NI = FindIndex((NestItem)sender);
                int RI = FindIndex((NestItem)((NamedObject)B).Spare);
                ImageList.Move(RI, NI);
                GlobalChange.ChangeValue(ImageList, "Move");
                Reload();
                Refresh();
                // The rebuild made new rows, so the moved entry is selected again by its library
                // object, not by the old row.
                Select(C, false);
                OnResize();
            }
        }

        /// <summary>
        /// Runs the same payload test as the drop handler; only a match sets the Move effect and
        /// the highlight, otherwise the effect is left unchanged.
        /// </summary>
        void NI_DragEnter(object sender, HCDragEvent drgevent)
        {
            string[] A = drgevent.GetFormats();
            object B = drgevent.GetData(A[0]);
            object C = null;
            if (B is NamedObject)
            {
                C = ((NamedObject)B).Object;
            }
            if (C is ILibraryItem)
            {
                drgevent.Effect = DragDropEffects.Move;
                ((NestItem)sender).ShowDrop = true;
            }
        }
    }
}
