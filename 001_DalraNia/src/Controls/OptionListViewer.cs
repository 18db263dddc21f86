/*
 * Shows an OptionList as a list of nest items, with a context menu and shortcut keys for renaming,
 * reordering, reversing and deleting, plus drag-and-drop reordering. Edits go through the
 * OptionList, are announced with GlobalChange.ChangeValue, and are followed by Reload and Refresh,
 * which rebuild the nest items from the list. ShowMenu records the target item and its index in
 * CurrentNestItem and CurrentIndex, and the menu handler then acts on them. It also listens to
 * GlobalChange, so that selecting one option clears the selection and check mark of the other
 * options.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using Keys = System.Windows.Forms.Keys;

namespace DalraNia.Controls
{
    internal class OptionListViewer : Nest
    {
        /// <summary>
        /// Reload builds items only while this is non-null. With no library the view stays empty,
        /// even if the list holds options.
        /// </summary>
        Library MyLibrary = null;
        OptionList MyOptionList = new OptionList();
        PopupMenu MyMenu = new PopupMenu();
        NestItem CurrentNestItem = null;
        /// <summary>
        /// Index of the item last targeted by the menu or the Delete key, as returned by FindIndex.
        /// It is -1 until one is set.
        /// </summary>
        int CurrentIndex = -1;

        public OptionListViewer() : base()
        {
            // ShowMenu refers to the items by insertion order: 0 Rename, 1 MoveToStart, 2 MoveUp,
            // 3 MoveDown, 4 MoveToEnd, 5 Reverse, 6 Delete.
            MyMenu.AddItem(new HCMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), OnMenuPress,
                                                                new ShortcutKey(Keys.F2),
                                                                new ShortcutKey(Keys.Control, Keys.R)));
            MyMenu.AddItem(new HCMenuItem("~MoveToStart", "MoveToStart", ImageManager.Get("Top"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveUp", "MoveUp", ImageManager.Get("Up"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveDown", "MoveDown", ImageManager.Get("Down"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveToEnd", "MoveToEnd", ImageManager.Get("Bottom"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Reverse", "Reverse", ImageManager.Get("FlipV"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), OnMenuPress,
                                                                new ShortcutKey(Keys.Delete),
                                                                new ShortcutKey(Keys.Back)));

            this.OnRightClick += OptionListViewer_OnRightClick;
            this.OnMenu += OptionListViewer_OnMenu;

            // The handler is attached to a global notifier, so it runs for value changes raised
            // anywhere, not only in this view.
            GlobalChange.OnValueChanged += GlobalChange_OnValueChanged;
        }
        void GlobalChange_OnValueChanged(object Value1, string Value2)
        {// Called when Value has Changed.
            // Keeps the selection exclusive. When an option shown here becomes selected, it gets
            // the check mark, and every other option in the list is set unselected and loses its
            // check. Nothing changes if the option has no item in this view.
            if (Value1 is OptionListItem)
            {
                OptionListItem Item = (OptionListItem)Value1;
                if (Item.OptionSelected == true)
                {
                    NestItem NI = FindObject(Item);
                    if (NI != null)
                    {
                        NI.Addition = Additions.Check;

                        for (int i = 0; i < MyOptionList.Count; i++)
                        {
                            if (MyOptionList[i] != Item)
                            {
                                MyOptionList[i].OptionSelected = false;
                                NI = FindObject(MyOptionList[i]);
                                if (NI != null) { NI.Addition = Additions.None; }
                            }
                        }
                    }
                }
            }
        }

        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            if (keyData.IsRename == true)
            {
                // A focused nest item takes precedence. Otherwise the item last targeted by the
                // menu is used.
                if (Tools.ActiveControl is NestItem) { CurrentNestItem = (NestItem)Tools.ActiveControl; }
                if (CurrentNestItem != null)
                {
                    CurrentNestItem.StartRename();
                    return (true);
                }
            }

            if (keyData.IsDelete == true)
            {
                if (Tools.ActiveControl is NestItem) { CurrentNestItem = (NestItem)Tools.ActiveControl; }
                if (CurrentNestItem != null)
                {
                    // FindIndex returns -1 when the item is not in this view. In that case the key
                    // falls through to the base handling.
                    CurrentIndex = FindIndex(CurrentNestItem);
                    if (CurrentIndex > -1)
                    {
                        OptionList.Remove(CurrentIndex);
                        GlobalChange.ChangeValue(OptionList, "Delete");

                        this.Reload();
                        this.Refresh();
                        // Selection is restored around the removed index only after Reload has
                        // rebuilt the items.
                        this.SelectNearest(CurrentIndex);

                        return (true);
                    }
                }
            }

            return (base.ProcessCmdKey(keyData));
        }

        void OnMenuPress(object Sender, string NewId)
        {
            if (NewId != null)
            {
                switch (NewId)
                {
                    // Rename returns before the broadcast and the reload, because renaming edits
                    // the item in place.
                    case "Rename": if (CurrentNestItem != null) { CurrentNestItem.StartRename(); return; } break;
                    case "Reverse": OptionList.Reverse(); break;
                    case "Delete": OptionList.Remove(CurrentIndex); SelectNearest(CurrentIndex); break;
                    case "MoveToStart": OptionList.MoveToTop(CurrentIndex); break;
                    case "MoveToEnd": OptionList.MoveToEnd(CurrentIndex); break;
                    case "MoveUp": OptionList.MoveUp(CurrentIndex); break;
                    case "MoveDown": OptionList.MoveDown(CurrentIndex); break;
                }
            }

            // Every other command is broadcast with its id as the change name, including an id not
            // in the switch, and the view is rebuilt from the list.
            GlobalChange.ChangeValue(OptionList, NewId);
            this.Reload();
            this.Refresh();
        }

        void OptionListViewer_OnMenu(NestItem Item)
        {// Open a Menu for this item.
            // A menu opened from the keyboard appears at a fixed point inside the item.
            ShowMenu(Item, 14, 16);
        }
        void OptionListViewer_OnRightClick(NestItem Item, int X, int Y) { ShowMenu(Item, X, Y); }

        void ShowMenu(NestItem Item, int X, int Y)
        {
            CurrentNestItem = Item;
            CurrentIndex = FindIndex(Item);

            // Moves toward the start are hidden for the first item, and moves toward the end for
            // the last. With 3 options and index 2, MoveDown and MoveToEnd are hidden.
            MyMenu[1].Visible = CurrentIndex > 0;
            MyMenu[2].Visible = CurrentIndex > 0;
            MyMenu[3].Visible = CurrentIndex < OptionList.Count - 1;
            MyMenu[4].Visible = CurrentIndex < OptionList.Count - 1;

            this.Controls.HostControl.ShowPopup(MyMenu, Item, new HCPoint(X, Y));
        }

        public Library Library
        {
            get { return (MyLibrary); }
            // Only stores the library; the view is not rebuilt until the next Reload.
            set { if (MyLibrary != value) { MyLibrary = value; } }
        }
        public OptionList OptionList
        {
            get { return (MyOptionList); }
            // Replacing the list rebuilds the view at once.
            set { MyOptionList = value; this.Reload(); this.Refresh(); }
        }

        List<NestItem> DragItems = new List<NestItem>();

        public OptionListItem Add(string NewText)
        {
            // The new option is appended to the underlying Value list and shown after a reload. It
            // is returned so the caller can keep working with it.
            OptionListItem NewOL = new OptionListItem(NewText, null);
            MyOptionList.Value.Add(NewOL);
            this.Reload();
            this.Refresh();

            return (NewOL);
        }
        void ClearDrag()
        {// Clear the Drag Handlers from all current items.
            for (int i = 0; i < DragItems.Count; i++)
            {
                DragItems[i].DragEnter -= NI_DragEnter;
                DragItems[i].DragDrop -= NI_DragDrop;
                DragItems[i].DragLeave -= NI_DragLeave;
            }

            DragItems.Clear();
        }
        void Reload()
        {
            // Handlers are removed from the old items before they are discarded. DragItems then
            // tracks the new set so the next Reload can do the same.
            ClearDrag();

            this.Clear();

            if (MyLibrary != null)
            {
                NestItem NI;
                OptionListItem OLI;
                for (int i = 0; i < MyOptionList.Count; i++)
                {
                    OLI = MyOptionList[i];
                    // Item text comes from the option text and Id from the option id. Object keeps
                    // the option itself, so FindObject and drag payloads can map back to it.
                    NI = new NestItem(null, new LangText(OLI.OptionText));
                    NI.Id = OLI.OptionId;
                    NI.Object = OLI;
                    NI.AllowDrag = true;
                    NI.AllowDrop = true;
                    NI.AllowedKeyTypes = KeyControlTypes.None;
                    if (OLI.OptionSelected == true) { NI.Addition = Additions.Check; }

                    NI.DragEnter += NI_DragEnter;
                    NI.DragDrop += NI_DragDrop;
                    NI.DragLeave += NI_DragLeave;

                    NI.Menu = true;
                    // The rename editor offset is derived from the item height; with a height of
                    // 20 it is -38.
                    NI.RenameAdjust = -(Art.NestItemHeight * 2) + 2;

                    this.Add(NI);
                    DragItems.Add(NI);
                }
            }
        }
        void NI_DragLeave(object sender) { ((NestItem)sender).ShowDrop = false; }

        void NI_DragDrop(object sender, HCDragEvent drgevent)
        {// A control is dropping on an NestItem.
            ((NestItem)sender).ShowDrop = false;

            string[] FormatsAvailable = drgevent.GetFormats();
            // Only the first offered format is read. Payloads that are not a NamedObject wrapping
            // an OptionListItem are ignored.
            object o = drgevent.GetData(FormatsAvailable[0]);

            object O = null;

            if (o is NamedObject) { O = ((NamedObject)o).Object; }

            if (O is OptionListItem)
            {// This is a Move.
                int Index1 = this.FindIndex((NestItem)sender);
                // Spare holds the nest item being dragged, so Index2 is the source and Index1 the
                // drop target. The option moves from Index2 to Index1.
                int Index2 = this.FindIndex((NestItem)((NamedObject)o).Spare);

                OptionList.Move(Index2, Index1);

                GlobalChange.ChangeValue(OptionList, "Move");

                this.Reload();
                this.Refresh();
                // Reload creates new item objects, so the moved option is reselected by its
                // object.
                this.Select(O, false);
                this.OnResize();
            }
        }
        void NI_DragEnter(object sender, HCDragEvent drgevent)
        {// A control is Dragged into an NestItem.
            string[] FormatsAvailable = drgevent.GetFormats();
            object o = drgevent.GetData(FormatsAvailable[0]);

            object O = null;

            if (o is NamedObject) { O = ((NamedObject)o).Object; }

            if (O is OptionListItem)
            {
                // Only option payloads get the Move effect and the drop marker; for anything else
                // the effect is left unchanged.
                drgevent.Effect = DragDropEffects.Move;
                ((NestItem)sender).ShowDrop = true;
            }
        }
    }
}
