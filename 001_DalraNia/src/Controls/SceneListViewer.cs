/*
 * Shows a SceneList as nest items under each scene's temporary name, with a context menu and keys
 * for reordering, duplicating, renaming and deleting, plus drag-and-drop reordering. The OnRenamed
 * handler validates renames: it cleans the typed name, rejects clashes and stores the result as
 * the scene's temporary name. Other edits change the SceneList and announce it through
 * GlobalChange.ChangeValue. They then rebuild the items with Reload and Refresh, and reselect
 * either the new duplicate or the first scene marked Chosen. ShowMenu records the target item and
 * index that the menu handler acts on.
 */
using System.Collections.Generic;
using LordaNo;
using LordaNo.Animation;
using LordaNo.CustomValues;
using LordaNo.Controls;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using Keys = System.Windows.Forms.Keys;

namespace DalraNia.Controls
{
    internal class SceneListViewer : Nest
    {
        SceneList MySceneList = new SceneList();

        /// <summary>
        /// ShowMenu refers to the items by insertion order: 0 MoveToStart, 1 MoveUp, 2 MoveDown, 3
        /// MoveToEnd, 4 Duplicate, 5 Rename, 6 Delete.
        /// </summary>
        PopupMenu MyMenu = new PopupMenu();

        NestItem CurrentNestItem = null;
        int CurrentIndex = -1;

        public SceneListViewer() : base()
        {
            MyMenu.AddItem(new HCMenuItem("~MoveToStart", "MoveToStart", ImageManager.Get("Top"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveUp", "MoveUp", ImageManager.Get("Up"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveDown", "MoveDown", ImageManager.Get("Down"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveToEnd", "MoveToEnd", ImageManager.Get("Bottom"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.D)));
            MyMenu.AddItem(new HCMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), OnMenuPress,
                                                                new ShortcutKey(Keys.F2),
                                                                new ShortcutKey(Keys.Control, Keys.R)));
            MyMenu.AddItem(new HCMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), OnMenuPress));

            this.OnRightClick += SceneListViewer_OnRightClick;
            this.OnMenu += SceneListViewer_OnMenu;
            this.OnRenamed += SceneListViewer_OnRenamed;
        }

        string SceneListViewer_OnRenamed(NestItem Item, string Value)
        {// An item has been renamed and returns a string to allow validation and rejection.
            // Returning the item's current text keeps the old name.
            if (string.IsNullOrEmpty(Value) == true) { return ((string)Item.Text); }

            string NewName = string.Empty;
            // These characters are dropped from the name rather than causing the whole name to be
            // rejected.
            char[] BadChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
            char c;

            bool BadChar = false;
            // Only the first 50 characters are examined, so the result is at most 50 long. For
            // example, "a/b:c" becomes "abc".
            for (int i = 0; i < Value.Length && i < 50; i++)
            {
                c = Value[i];
                BadChar = false;
                for (int i2 = 0; i2 < BadChars.Length; i2++)
                {
                    if (Value[i] == BadChars[i2])
                    {
                        BadChar = true;
                        break;
                    }
                }

                if (BadChar == false) { NewName += c; }
            }

            // A name made only of dropped characters, such as "//", leaves the old name.
            if (string.IsNullOrEmpty(NewName) == true) { return ((string)Item.Text); }

            BadChar = false;
            // Rejects a name equal to any scene's shown (temporary) name, including the renamed
            // scene's own current name.
            for (int n = 0; n < MySceneList.Count; n++)
            {
                if (MySceneList.GetTempName(MySceneList[n]) == NewName)
                {
                    BadChar = true;
                    break;
                }
            }

            if (BadChar == false)
            {
                // The accepted name becomes both the scene's temporary name and the item Id, and
                // the document is marked unsaved.
                MySceneList.SetTempName((Scene)Item.Object, NewName);

                Item.Id = NewName;
                LocalChange.Saved = false;

                return (NewName);
            }

            return ((string)Item.Text);
        }
        void OnMenuPress(object Sender, string NewId)
        {
            Scene NewScene = null;

            if (NewId != null)
            {
                switch (NewId)
                {
                    // Rendering is switched off while duplicating. The copy is marked Chosen and
                    // passed to NewChoice.
                    case "Duplicate": Rendering = false; NewScene = SceneList.Duplicate(CurrentIndex); NewScene.Chosen = true; this.NewChoice(NewScene); Rendering = true; break;
                    case "Delete": SceneList.Remove(CurrentIndex); break;
                    case "MoveToStart": SceneList.MoveToTop(CurrentIndex); break;
                    case "MoveToEnd": SceneList.MoveToEnd(CurrentIndex); break;
                    case "MoveUp": SceneList.MoveUp(CurrentIndex); break;
                    case "MoveDown": SceneList.MoveDown(CurrentIndex); break;
                    // If no item is targeted, nothing happens. Either way, Rename skips the
                    // rebuild below.
                    case "Rename": if (CurrentNestItem != null) { CurrentNestItem.StartRename(); } break;
                }
            }

            // Every other id, including null or an id not in the switch, is broadcast. The view is
            // then rebuilt with rendering off until the selection is restored.
            if (NewId != "Rename")
            {
                Rendering = false;

                GlobalChange.ChangeValue(SceneList, NewId);
                this.Reload();
                this.Refresh();

                // A duplicate is selected directly. Otherwise the first scene with Chosen set is
                // selected, if there is one.
                if (NewScene != null) { this.Select(NewScene, true); }
                else
                {
                    for (int s = 0; s < MySceneList.Count; s++)
                    {
                        if (MySceneList[s].Chosen == true)
                        {
                            this.SelectObject(MySceneList[s]);
                            break;
                        }
                    }
                }

                Rendering = true;
            }
        }

        void SceneListViewer_OnMenu(NestItem Item)
        {// Open a Menu for this item.
            // A menu opened from the keyboard appears at a fixed point inside the item.
            ShowMenu(Item, 14, 16);
        }
        void SceneListViewer_OnRightClick(NestItem Item, int X, int Y) { ShowMenu(Item, X, Y); }

        void ShowMenu(NestItem Item, int X, int Y)
        {
            CurrentNestItem = Item;
            CurrentIndex = FindIndex(Item);

            // Moves toward the start are hidden for the first scene, and moves toward the end for
            // the last. With 4 scenes and index 3, MoveDown and MoveToEnd are hidden.
            MyMenu[0].Visible = CurrentIndex > 0;
            MyMenu[1].Visible = CurrentIndex > 0;
            MyMenu[2].Visible = CurrentIndex < SceneList.Count - 1;
            MyMenu[3].Visible = CurrentIndex < SceneList.Count - 1;

            this.Controls.HostControl.ShowPopup(MyMenu, Item, new HCPoint(X, Y));
        }

        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            // Keys are handled here only while a nest item has the focus; otherwise they go
            // straight to the base handling.
            if (Tools.ActiveControl is NestItem)
            {
                if (keyData.IsRename == true)
                {
                    ((NestItem)Tools.ActiveControl).StartRename();

                    return (true);
                }

                if (keyData.IsDelete == true)
                {
                    // Delete acts on the focused item, not on the one last targeted by the menu.
                    CurrentIndex = FindIndex((NestItem)Tools.ActiveControl);
                    if (CurrentIndex > -1)
                    {
                        SceneList.Remove(CurrentIndex);
                        GlobalChange.ChangeValue(SceneList, "Delete");
                        this.Reload();
                        this.Refresh();

                        for (int s = 0; s < MySceneList.Count; s++)
                        {
                            if (MySceneList[s].Chosen == true)
                            {
                                this.SelectObject(MySceneList[s]);
                                break;
                            }
                        }
                    }

                    // The key is consumed even when the item was not found and nothing was
                    // deleted.
                    return (true);
                }

                // Ctrl+D repeats the Duplicate menu steps but does not switch Rendering off.
                if (keyData == ShortcutKey.ControlD)
                {
                    CurrentIndex = FindIndex((NestItem)Tools.ActiveControl);
                    if (CurrentIndex > -1)
                    {
                        Scene NewScene = SceneList.Duplicate(CurrentIndex);
                        NewScene.Chosen = true;
                        this.NewChoice(NewScene);
                        GlobalChange.ChangeValue(SceneList, "Duplicate");

                        this.Reload();
                        this.Refresh();
                        this.Select(NewScene, true);
                    }

                    return (true);
                }
            }

            return (base.ProcessCmdKey(keyData));
        }

        public SceneList SceneList
        {
            get { return (MySceneList); }
            // Replacing the list rebuilds the view at once.
            set { MySceneList = value; this.Reload(); this.Refresh(); }
        }

        public void Add(Scene NewScene)
        {
            // Appends to the underlying list, rebuilds the items and selects the new scene.
            MySceneList.Value.Add(NewScene);
            this.Reload();
            this.Refresh();
            this.Select(NewScene, true);
        }

        List<NestItem> DragItems = new List<NestItem>();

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
            // tracks the new set for the next Reload.
            ClearDrag();

            this.Clear();

            NestItem NI;
            string NewId = null;

            for (int i = 0; i < MySceneList.Count; i++)
            {
                // The temporary name serves as both the displayed text and the Id, which is why a
                // rename updates Item.Id as well.
                NewId = MySceneList.GetTempName(MySceneList[i]);

                NI = new NestItem(null, new LangText(NewId));
                NI.Id = NewId;
                NI.Object = MySceneList[i];
                NI.AllowDrag = true;
                NI.AllowDrop = true;
                NI.Menu = true;

                NI.DragEnter += NI_DragEnter;
                NI.DragDrop += NI_DragDrop;
                NI.DragLeave += NI_DragLeave;

                NI.RenameAdjust = 12;

                this.Add(NI);
                DragItems.Add(NI);
            }
        }
        void NI_DragLeave(object sender) { ((NestItem)sender).ShowDrop = false; }

        void NI_DragDrop(object sender, HCDragEvent drgevent)
        {// A control is dropping on an NestItem.
            ((NestItem)sender).ShowDrop = false;

            string[] FormatsAvailable = drgevent.GetFormats();
            // Only the first offered format is read. Anything other than a NamedObject wrapping a
            // Scene is ignored.
            object o = drgevent.GetData(FormatsAvailable[0]);

            object O = null;

            if (o is NamedObject) { O = ((NamedObject)o).Object; }

            if (O is Scene)
            {// This is a Move.
                int Index1 = this.FindIndex((NestItem)sender);
                // Spare holds the dragged nest item, so the scene moves from its index (Index2) to
                // the drop target's index (Index1).
                int Index2 = this.FindIndex((NestItem)((NamedObject)o).Spare);

                SceneList.Move(Index2, Index1);

                GlobalChange.ChangeValue(SceneList, "Move");

                this.Reload();
                this.Refresh();
                // Reload creates new items, so the moved scene is reselected by its object.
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

            if (O is Scene)
            {
                // Only scene payloads get the Move effect and the drop marker.
                drgevent.Effect = DragDropEffects.Move;
                ((NestItem)sender).ShowDrop = true;
            }
        }
    }
}
