/*
 * Shows an animation library as a tree of folder nodes and item nodes, and turns menu commands,
 * inline renames and drag-and-drop into changes on that library. Reload rebuilds the whole tree
 * from the library, and Refresh runs it and then lays the tree out. Most edits go through the
 * library first, then call Refresh, then mark the document unsaved. ShowMenu records which node
 * was right-clicked in CurrentNestItem, CurrentId and CurrentItem, and the two press handlers read
 * those fields, so ShowMenu must run before either handler. Events pass the selection, edits,
 * deletions and in-use checks on to the owning form.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using DalraNia.Forms;
using LordaNo.CustomValues;
using Keys = System.Windows.Forms.Keys;

namespace DalraNia.Controls {
	/// <summary>
	/// Tree control over a Library. Item nodes carry their ILibraryItem in Object and their library
	/// id in Id. Folder nodes use the "Folder" icon, carry their LibraryFolder, and use the folder
	/// name as Id.
	/// </summary>
	internal class LibraryViewer : Nest {
        
        /// <summary>
        /// Raised from the AddToTimeline command with this viewer and the current item's id.
        /// </summary>
        public event VObjectString OnAddSprite;

        /// <summary>
        /// Raised with an item and its id whenever a node is selected, created or renamed. It is
        /// raised with (null, null) after a deletion so listeners can clear what they show.
        /// </summary>
        public event VObjectString OnEditProperties;

        /// <summary>
        /// Raised from the Edit command with the current item and its id.
        /// </summary>
        public event VObjectString OnEdit;

        /// <summary>
        /// Raised just before an item or folder is removed from the library, so handlers still see
        /// it in place.
        /// </summary>
        public event VObject OnDelete;

        /// <summary>
        /// Decides whether a delete needs confirmation. A true result, or no handler at all, shows
        /// the warning dialog. A false result deletes without asking.
        /// </summary>
        public event BoolObject OnInUse;

	    /// <summary>
	    /// Popup for item nodes. ShowMenu toggles entries by index (0 AddToTimeline through 8
	    /// Delete), so the AddItem order in the constructor must not change.
	    /// </summary>
	    private readonly PopupMenu MyMenu = new PopupMenu();
	    /// <summary>
	    /// Popup for folder nodes, with only Rename and Delete.
	    /// </summary>
	    private readonly PopupMenu MyFolderMenu = new PopupMenu();
	    /// <summary>
	    /// Folder nodes whose drag handlers are hooked. ClearDrag unhooks them before each rebuild.
	    /// </summary>
	    private readonly List<NestItem> DragItems = new List<NestItem>();
	    private LordaNo.Animation.Library MyLibrary;
	    /// <summary>
	    /// Set by ShowMenu for item nodes and read by both press handlers. Folder popups leave it
	    /// holding the last item.
	    /// </summary>
	    private ILibraryItem CurrentItem;
	    private NestItem CurrentNestItem;
	    private string CurrentId;
	    /// <summary>
	    /// "Move to folder" submenu inside MyMenu. Reload refills it with NewFolder,
	    /// RemoveFromFolder and one entry per folder.
	    /// </summary>
	    private HCMenuItem MyFolderMenuItem = null;
	    /// <summary>
	    /// When true, Allow hides items whose AllowInTimeline is false.
	    /// </summary>
	    private readonly bool MyIsTimeline;
	    /// <summary>
	    /// Folder name of the last selected or toggled node. Reload resets it to null.
	    /// </summary>
	    private string MyLastFolderName;

		/// <summary>
		/// Subscribes to the base tree's events and builds both popup menus. Focusing and clicking
		/// a node share one handler, so keyboard moves and mouse clicks update the properties view
		/// in the same way.
		/// </summary>
		public LibraryViewer(bool NewIsTimeline) {
		    MyIsTimeline = NewIsTimeline;
            OnFocusItem += LibraryViewer_OnSelect;
            OnClickItem += LibraryViewer_OnSelect;
            OnMenu += LibraryViewer_OnMenu;
            OnRightClick += LibraryViewer_OnRightClick;
            OnRenamed += LibraryViewer_OnRenamed;
            OnOpenChanged += LibraryViewerOnOpenChanged;

            // Each entry passes its id string (second argument) to OnMenuPress, which switches on
            // that id.
            MyMenu.AddItem(new HCMenuItem("~AddToTimeline", "AddToTimeline", ImageManager.Get("Frame"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Edit", "Edit", ImageManager.Get("Edit"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.D)));
            MyMenu.AddItem(new HCMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), OnMenuPress, new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R)));
            MyMenu.AddItem(new HCMenuItem("~Reload", "Reload", ImageManager.Get("Redo"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Save", "Save", ImageManager.Get("Save"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~ConvertToImage", "ConvertToImage", ImageManager.Get("Image"), OnMenuPress));
            // Kept in a field so Reload can refill its children with the current folder list.
            MyFolderMenuItem = new HCMenuItem("~MoveToFolder", "MoveToFolder", ImageManager.Get("AddFolder"), OnMenuPress);
            MyMenu.AddItem(MyFolderMenuItem);
            MyMenu.AddItem(new HCMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), OnMenuPress, new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back)));

            // Folder entries route to OnFolderMenuPress, which also handles the folder-move
            // submenu ids.
            MyFolderMenu.AddItem(new HCMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), OnFolderMenuPress, new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R)));
            MyFolderMenu.AddItem(new HCMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), OnFolderMenuPress, new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back)));
		}

        /// <summary>
        /// Folder the user last worked in. It is null after a rebuild, and also after selecting an
        /// item that has no folder.
        /// </summary>
        public string CurrentFolderName {
            get { return MyLastFolderName; }
        }

        /// <summary>
        /// Copies the node's open state onto its LibraryFolder so that the next Reload, which reads
        /// Folder.Open, keeps it. It marks the document unsaved because that state is stored with
        /// the library. Rendering is switched off around the update.
        /// </summary>
        private void LibraryViewerOnOpenChanged(NestItem Item) {
            Rendering = false;
            MyLastFolderName = (string)Item.Text;
            ((LibraryFolder)Item.Object).Open = Item.Open;
            LocalChange.Saved = false;
            Rendering = true;
        }

        /// <summary>
        /// Returns the text the node should show. This is the new name on success, or the unchanged
        /// Item.Text when the input is empty, cleans down to nothing, or the library refuses the
        /// rename.
        /// </summary>
        private string LibraryViewer_OnRenamed(NestItem Item, string Value) {
            if (String.IsNullOrEmpty(Value)) return (string)Item.Text;

            string text = string.Empty;
            // These characters are dropped from the typed name.
            char[] KeyChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
            char ch;
            bool KeyFound = false;

            // Only the first 50 typed characters are examined, and dropped characters still count
            // toward that limit. For example, "a/b:c" becomes "abc", and a name made only of "/"
            // and "*" cleans to empty and the old name is kept.
            for (int i = 0; i < Value.Length && i < 50; i++) {
                ch = Value[i];
                KeyFound = false;
                for (int j = 0; j < KeyChars.Length; j++) {
                    if (Value[i] == KeyChars[j]) {
                        KeyFound = true;
                        break;
                    }
                }
                if (!KeyFound) {
                    text += ch;
                }
            }

            if (String.IsNullOrEmpty(text)) return (string)Item.Text;

            // Folders are renamed through the library's folder table, and items through its item
            // table.
            if (Item.Icon == "Folder") {
                // Item.Text still holds the old name here, because only Id has been changed so
                // far. The undo entry therefore records the old and new names correctly.
                if (MyLibrary.RenameFolder((string)Item.Text, text)) {
                    Item.Id = text;
                    LocalChange.Get(MyLibrary.Movie).Undo.RenameFolder(MyLibrary, (string)Item.Text, text);
                    LocalChange.Saved = false;
                    // The tree is rebuilt and the renamed node reselected only when Sort reports
                    // that the order changed.
                    if (MyLibrary.Sort()) {
                        Refresh();
                        Select(Item.Object, false);
                    }
                    return text;
                }
                else {
                    return (string)Item.Text;
                }
            }
            else {
                // On success the node's Id follows the new name, because node ids are library ids.
                // OnEditProperties is raised so the properties view shows the new id.
                if (MyLibrary.RenameItem((string)Item.Text, text)) {
                    Item.Id = text;
                    LocalChange.Get(MyLibrary.Movie).Undo.RenameItem(MyLibrary, (string)Item.Text, text);
                    LocalChange.Saved = false;
                    if (OnEditProperties != null) OnEditProperties(Item.Object, text);
                    if (MyLibrary.Sort()) {
                        Refresh();
                        Select(Item.Object, false);
                    }
                    return text;
                }
                else {
                    return (string)Item.Text;
                }
            }
        }

	    /// <summary>
	    /// Mouse route into ShowMenu, which opens the menu at the click position.
	    /// </summary>
	    private void LibraryViewer_OnRightClick(NestItem Item, int X, int Y)
	    {
	        ShowMenu(Item, X, Y);
        }

	    /// <summary>
	    /// Keyboard route into ShowMenu. It opens the menu at a fixed offset (14, 16) inside the
	    /// node, because there is no pointer position.
	    /// </summary>
	    private void LibraryViewer_OnMenu(NestItem Item) {
            ShowMenu(Item, 14, 16);
		}

        /// <summary>
        /// Records the target node for the press handlers, then opens the folder or item popup. For
        /// items, each optional entry is shown only if the item allows that action. Duplicate,
        /// MoveToFolder and Delete (indices 2, 7, 8) are never toggled here.
        /// </summary>
        private void ShowMenu(NestItem Item, int X, int Y) {
            CurrentNestItem = Item;
            CurrentId = Item.Id;
            if (Item.Icon == "Folder") {
                Controls.HostControl.ShowPopup(MyFolderMenu, Item, new HCPoint(X, Y));
            } else {
                // Item nodes always carry an ILibraryItem, which Reload sets in Object.
                CurrentItem = (ILibraryItem)Item.Object;
                MyMenu[0].Visible = CurrentItem.AllowInMovie;
                MyMenu[1].Visible = CurrentItem.AllowEdit;
                //Rename
                MyMenu[3].Visible = CurrentItem.AllowRename;
                MyMenu[4].Visible = CurrentItem.AllowReload;
                MyMenu[5].Visible = CurrentItem.AllowSave;
                MyMenu[6].Visible = CurrentItem.AllowConvertToImage;
                Controls.HostControl.ShowPopup(MyMenu, Item, new HCPoint(X, Y));
            }
        }

        /// <summary>
        /// Handles both the folder popup (Delete, Rename) and the MoveToFolder submenu inside the
        /// item popup (NewFolder, RemoveFromFolder, or a folder index as text). The submenu cases
        /// act on CurrentItem, which ShowMenu set when the item popup opened.
        /// </summary>
        private void OnFolderMenuPress(object Sender, string NewId) {
            DialogResult Result;
            LibraryFolder Folder;
            switch (NewId) {
                case "Delete":
                    Result = DialogResult.OK;
                    // Empty folders are removed without asking.
                    if (CurrentNestItem.Count > 0) {
                        Result = MessageForm.Show(this, Lang.Get("LibraryDeleteWarning", CurrentId), Lang.Get("Delete"), "Delete", MessageBoxButtons.OKCancel);
                    }
                    if (Result == DialogResult.OK) {
                        if (OnDelete != null) OnDelete(CurrentNestItem.Object);
                        MyLibrary.RemoveFolder(CurrentId);
                        Refresh();
                        GlobalChange.ChangeValue(MyLibrary, "Remove");
                        LocalChange.Saved = false;
                    }
                    break;
                case "Rename":
                    if (CurrentNestItem != null) CurrentNestItem.StartRename();
                    break;
                // Creates a folder, puts the current item in it, and selects the new folder node.
                case "NewFolder":
                    Folder = MyLibrary.AddFolder();
                    CurrentItem.Folder = Folder.Name;
                    LocalChange.Saved = false;
                    Refresh();
                    Select(Folder, true);
                    break;
                case "RemoveFromFolder":
                    CurrentItem.Folder = null;
                    LocalChange.Saved = false;
                    Refresh();
                    break;
                // The id is the folder's index as text, as Reload assigns it. For example, "2"
                // moves the item into the third folder and opens that folder. If no folder has
                // that index, the item stays put, but the tree is still refreshed and marked
                // unsaved.
                default:
                    int Id = Tools.ToInt(NewId);
                    Folder = MyLibrary.GetFolder(Id);
                    if (Folder != null) {
                        CurrentItem.Folder = Folder.Name;
                        Folder.Open = true;
                    }
                    LocalChange.Saved = false;
                    Refresh();
                    // The item is reselected only after a real move, once Refresh has rebuilt it
                    // under the opened folder.
                    if (Folder != null) {
                        Select(CurrentItem, false);
                    }
                    break;
            }
        }

	    /// <summary>
	    /// Runs an item-popup command on CurrentItem and CurrentId. Handlers that change several
	    /// things turn off the host form's Rendering and turn it back on afterwards, so the rebuild
	    /// is drawn only once.
	    /// </summary>
	    private void OnMenuPress(object Sender, string NewId) {
	        HCForm MyForm = Controls.HostControl;
	        switch (NewId) {
	            // Rasterises the item into a new bitmap item in the same folder. The original is
	            // kept. Shapes use the width and height chosen in a dialog, while drawings use the
	            // size of their AllBounds.
	            case "ConvertToImage":
	                if (CurrentItem is Shape) {
	                    ConvertToImageForm ctiForm = ConvertToImageForm.Create();
	                    if (ctiForm.ShowDialog(FindForm()) == DialogResult.OK) {
	                        MyForm.Rendering = false;
	                        HCImage NewImage = PNGRender.ShapeImage((Shape) CurrentItem, ctiForm.NewWidth, ctiForm.NewHeight);
	                        BitmapItem Item = new BitmapItem(NewImage);
	                        if (Item != null) Item.Folder = CurrentItem.Folder;
	                        // AddItem returns the id the library gave the new item. That id is
	                        // passed on to the properties view.
	                        string Id = MyLibrary.AddItem(Item);
	                        Refresh();
	                        LocalChange.Saved = false;
	                        if (OnEditProperties != null) OnEditProperties(Item, Id);
	                        Select(Item, false);
	                        MyForm.Rendering = true;
	                    }
	                }
	                else if (CurrentItem.Type == LibraryItemTypes.Drawing) {
	                    MyForm.Rendering = false;
	                    HCImage NewImage = PNGRender.Drawing(Library, (Drawing)CurrentItem, ((Drawing)CurrentItem).AllBounds.Size);
	                    BitmapItem Item = new BitmapItem(NewImage);
	                    if (Item != null) Item.Folder = CurrentItem.Folder;
	                    string Id = MyLibrary.AddItem(Item);
	                    Refresh();
	                    LocalChange.Saved = false;
	                    if (OnEditProperties != null) OnEditProperties(Item, Id);
	                    Select(Item, false);
	                    MyForm.Rendering = true;
	                }
	                break;
	            // Rebuilds the item from its Source file and stores the result under the item's
	            // current name, using GetName. Each type branch saves the folder first and puts it
	            // back on the returned item.
	            case "Reload":
	                if (CurrentItem.Type == LibraryItemTypes.Image)
	                {
	                    BitmapItem OldItem = (BitmapItem)CurrentItem;
	                    try {
	                        string Folder = OldItem.Folder;
	                        // Any failure to read the file jumps to the catch. OldItem then still
	                        // refers to the original item, and that item is reselected after
	                        // Refresh.
	                        HCImage NewImage = new HCImage(OldItem.Source);
	                        OldItem = MyLibrary.AddImage(MyLibrary.GetName(OldItem), NewImage, OldItem.Source);
	                        if (OldItem != null) OldItem.Folder = Folder;
	                    }
	                    catch (Exception Ex) {
	                        MessageForm.Show(this, Lang.Get("ErrorImage") + "\r\n\r\n" + Ex.Message, Lang.Get("Image"), "Image", MessageBoxButtons.OKCancel);
	                    }

	                    MyForm.Rendering = false;
	                    Refresh();
	                    if (OldItem != null) Select(OldItem, false);
	                    LocalChange.Saved = false;
	                    Invalidate();
	                    MyForm.Rendering = true;
	                } else if (CurrentItem.Type == LibraryItemTypes.GIF) {
	                    GIFItem Item = (GIFItem)CurrentItem;
	                    try {
	                        string Folder = Item.Folder;
	                        byte[] Data = HCIO.LoadBytes(Item.Source);
	                        Item = MyLibrary.AddGIF(MyLibrary.GetName(Item), Data, Item.Source);
	                        if (Item != null) Item.Folder = Folder;
	                    }
	                    catch (Exception Ex) {
	                        MessageForm.Show(this, Lang.Get("ErrorImage") + "\r\n\r\n" + Ex.Message, Lang.Get("Image"), "Image", MessageBoxButtons.OKCancel);
	                    }

	                    MyForm.Rendering = false;
	                    Refresh();
	                    if (Item != null) Select(Item, false);
	                    LocalChange.Saved = false;
	                    Invalidate();
	                    MyForm.Rendering = true;
                    } else if (CurrentItem.Type == LibraryItemTypes.Cursor) {
                        CursorItem Item = (CursorItem)CurrentItem;
                        try {
                            string Folder = Item.Folder;
                            byte[] Data = HCIO.LoadBytes(Item.Source);
                            Item = MyLibrary.AddCursor(MyLibrary.GetName(Item), Data, Item.Source);
                            if (Item != null) Item.Folder = Folder;
                        }
                        catch (Exception Ex) {
                            MessageForm.Show(this, Lang.Get("ErrorImage") + "\r\n\r\n" + Ex.Message, Lang.Get("Image"), "Image", MessageBoxButtons.OKCancel);
                        }

                        MyForm.Rendering = false;
                        Refresh();
                        if (Item != null) Select(Item, false);
                        LocalChange.Saved = false;
                        Invalidate();
                        MyForm.Rendering = true;
                    }
	                else if (CurrentItem.Type == LibraryItemTypes.ScriptFile) {
	                    ScriptFile Item = (ScriptFile)CurrentItem;
	                    try {
	                        string Folder = Item.Folder;
	                        Item = MyLibrary.AddScriptFile(MyLibrary.GetName(Item), HCIO.Load(Item.Source), Item.LinkFile, Item.Source);
	                        if (Item != null) Item.Folder = Folder;
	                    }
	                    catch (Exception Ex) {
	                        MessageForm.Show(this, Lang.Get("ErrorFile") + "\r\n\r\n" + Ex.Message, Lang.Get("Script"), "Script", MessageBoxButtons.OKCancel);
	                    }
	                    MyForm.Rendering = false;
	                    Refresh();
	                    if (Item != null) Select(Item, false);
	                    LocalChange.Saved = false;
	                    Invalidate();
	                    MyForm.Rendering = true;
	                }
	                else if (CurrentItem.Type == LibraryItemTypes.CSSFile) {
	                    CSSFile Item = (CSSFile)CurrentItem;
	                    try {
	                        string Folder = Item.Folder;
	                        Item = MyLibrary.AddCSSFile(MyLibrary.GetName(Item), HCIO.Load(Item.Source), Item.LinkFile, Item.Source);
	                        if (Item != null) Item.Folder = Folder;
	                    }
	                    catch (Exception Ex) {
	                        MessageForm.Show(this, Lang.Get("ErrorFile") + "\r\n\r\n" + Ex.Message, Lang.Get("CSS"), "CSSFile", MessageBoxButtons.OKCancel);
	                    }
	                    MyForm.Rendering = false;
	                    Refresh();
	                    if (Item != null) Select(Item, false);
	                    LocalChange.Saved = false;
	                    Invalidate();
	                    MyForm.Rendering = true;
	                }
	                else if (CurrentItem.Type == LibraryItemTypes.XMLFile) {
	                    XMLFile Item = (XMLFile)CurrentItem;
	                    try {
	                        string Folder = Item.Folder;
	                        Item = MyLibrary.AddXMLFile(MyLibrary.GetName(Item), HCIO.Load(Item.Source), Item.LinkFile, Item.Source);
	                        if (Item != null) Item.Folder = Folder;
	                    }
	                    catch (Exception Ex) {
	                        MessageForm.Show(this, Lang.Get("ErrorFile") + "\r\n\r\n" + Ex.Message, Lang.Get("XML"), "XMLFile", MessageBoxButtons.OKCancel);
	                    }
	                    MyForm.Rendering = false;
	                    Refresh();
	                    if (Item != null) Select(Item, false);
	                    LocalChange.Saved = false;
	                    Invalidate();
	                    MyForm.Rendering = true;
	                }
                    else if (CurrentItem.Type == LibraryItemTypes.Sound) {
                        SoundItem Item = (SoundItem)CurrentItem;
                        try {
                            string Folder = Item.Source;
                            if (Tools.StringToLower(Folder).EndsWith(".wav")) {
                                Folder = SystemInformation.TempFolder + Path.DirectorySeparatorChar + "Temp.mp3";
                                Lame.WavToMp3(Item.Source, Folder);
                            }
                            Item = MyLibrary.AddSound(MyLibrary.GetName(Item), HCIO.LoadBytes(Folder), Item.Source);
                        }
						catch (Exception Ex) {
                            MessageForm.Show(this, Lang.Get("ErrorSound") + "\r\n\r\n" + Ex.Message, Lang.Get("Sound"), "Sound", MessageBoxButtons.OKCancel);
                        }
                        MyForm.Rendering = false;
                        Refresh();
						if (Item != null) Select(Item, true);
                        LocalChange.Saved = false;
                        MyForm.Rendering = true;
                    }
					else if (CurrentItem.Type == LibraryItemTypes.Ogg) {
                        OggItem Item = (OggItem)CurrentItem;
                        try {
                            Item = MyLibrary.AddOgg(MyLibrary.GetName(Item), HCIO.LoadBytes(Item.Source), Item.Source);
                        }
						catch (Exception Ex) {
                            MessageForm.Show(this, Lang.Get("ErrorSound") + "\r\n\r\n" + Ex.Message, Lang.Get("Sound"), "Sound", MessageBoxButtons.OKCancel);
                        }
                        MyForm.Rendering = false;
                        Refresh();
						if (Item != null) Select(Item, true);
                        LocalChange.Saved = false;
                        MyForm.Rendering = true;
                    }
	                break;
	            // Writes the item out through a save dialog chosen by item type. Every branch
	            // starts in the last save directory, if it still exists, and stores the chosen
	            // directory back into LastSaveDir.
	            case "Save":
	                string LastSaveDir = SoftwareSettings.GetString("LastSaveDir");
	                if (CurrentItem.Type == LibraryItemTypes.Image) {
	                    HCImage Value = (HCImage)CurrentItem.Value;
	                    if (Value != null) {
	                        SaveFileDialog SF = new SaveFileDialog();
	                        SF.Filter = "Image (*.png)|*.png;";
	                        SF.FilterIndex = 1;
	                        try
	                        {
	                            // Errors from a bad stored path are swallowed, so the dialog
	                            // simply opens in its default directory.
	                            if (Directory.Exists(LastSaveDir)) SF.InitialDirectory = LastSaveDir;
	                        }
	                        catch { }
	                        SF.FileName = CurrentId + ".png";

	                        DialogResult result = SF.ShowDialog(Controls.HostControl);

	                        if (result == DialogResult.OK) {
	                            SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SF.FileName));
	                            SoftwareSettings.Save();
	                            Value.Save(SF.FileName);
	                        }
	                    }
	                } else if (CurrentItem.Type == LibraryItemTypes.GIF) {
	                    if (CurrentItem.Value != null) {
	                        SaveFileDialog SF = new SaveFileDialog();
	                        SF.Filter = "GIF (*.gif)|*.gif;";
	                        SF.FilterIndex = 1;
	                        try
	                        {
	                            if (Directory.Exists(LastSaveDir)) SF.InitialDirectory = LastSaveDir;
	                        }
	                        catch { }
	                        SF.FileName = CurrentId + ".gif";
	                        DialogResult result = SF.ShowDialog(Controls.HostControl);
	                        if (result == DialogResult.OK) {
	                            SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SF.FileName));
	                            SoftwareSettings.Save();
	                            GIFItem Item = (GIFItem)CurrentItem;
	                            int read = 0;
	                            // The item's Data stream is rewound and copied in 1024-byte
	                            // blocks. The loop ends after a read returns 0, and writing those
	                            // 0 bytes has no effect.
	                            Stream stream = HCIO.FileOpenWrite(SF.FileName);
	                            byte[] buffer = new byte[1024];
	                            Item.Data.Position = 0;
	                            do {
	                                read = Item.Data.Read(buffer, 0, 1024);
	                                stream.Write(buffer, 0, read);
	                            } while (read > 0);
	                            stream.Close();
	                        }
	                    }
	                } else if (CurrentItem.Type == LibraryItemTypes.Cursor) {
                        SaveFileDialog SF = new SaveFileDialog();
                        SF.Filter = "Cursor (*.cur)|*.cur;";
                        SF.FilterIndex = 1;
                        try
                        {
                            if (Directory.Exists(LastSaveDir)) SF.InitialDirectory = LastSaveDir;
                        }
                        catch { }
                        SF.FileName = CurrentId + ".cur";
                        DialogResult result = SF.ShowDialog(Controls.HostControl);
                        if (result == DialogResult.OK) {
                            SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SF.FileName));
                            SoftwareSettings.Save();
                            CursorItem Item = (CursorItem)CurrentItem;
                            int read = 0;
                            Stream stream = HCIO.FileOpenWrite(SF.FileName);
                            byte[] buffer = new byte[1024];
                            Item.Data.Position = 0;
                            do {
                                read = Item.Data.Read(buffer, 0, 1024);
                                stream.Write(buffer, 0, read);
                            } while (read > 0);
                            stream.Close();
                        }
                    }
	                else if (CurrentItem.Type == LibraryItemTypes.ScriptFile) {
	                    Script Value = (Script)CurrentItem.Value;
	                    SaveFileDialog SF = new SaveFileDialog();
	                    SF.Filter = "JavaScript (*.js)|*.js;";
	                    SF.FilterIndex = 1;
	                    try
	                    {
	                        if (Directory.Exists(LastSaveDir)) SF.InitialDirectory = LastSaveDir;
	                    }
	                    catch { }
	                    SF.FileName = CurrentId + ".js";
	                    DialogResult result = SF.ShowDialog(Controls.HostControl);
	                    if (result == DialogResult.OK) {
	                        SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SF.FileName));
	                        SoftwareSettings.Save();
	                        HCIO.Save(SF.FileName, Value.Value);	                        
	                    }
	                }
	                else if (CurrentItem.Type == LibraryItemTypes.CSSFile) {
	                    CSS Value = (CSS)CurrentItem.Value;
	                    SaveFileDialog SF = new SaveFileDialog();
	                    SF.Filter = "CSS (*.css)|*.css;";
	                    SF.FilterIndex = 1;
	                    try
	                    {
	                        if (Directory.Exists(LastSaveDir)) SF.InitialDirectory = LastSaveDir;
	                    }
	                    catch { }
	                    SF.FileName = CurrentId + ".css";
	                    DialogResult result = SF.ShowDialog(Controls.HostControl);
	                    if (result == DialogResult.OK) {
	                        SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SF.FileName));
	                        SoftwareSettings.Save();
	                        HCIO.Save(SF.FileName, Value.Value);	                        
	                    }
	                }
	                else if (CurrentItem.Type == LibraryItemTypes.XMLFile) {
	                    XMLSource Value = (XMLSource)CurrentItem.Value;
	                    SaveFileDialog SF = new SaveFileDialog();
	                    SF.Filter = "XML (*.xml)|*.xml;";
	                    SF.FilterIndex = 1;
	                    try
	                    {
	                        if (Directory.Exists(LastSaveDir)) SF.InitialDirectory = LastSaveDir;
	                    }
	                    catch { }
	                    SF.FileName = CurrentId + ".xml";
	                    DialogResult result = SF.ShowDialog(Controls.HostControl);
	                    if (result == DialogResult.OK) {
	                        SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SF.FileName));
	                        SoftwareSettings.Save();
	                        HCIO.Save(SF.FileName, Value.Value);	                        
	                    }
	                }
	                else if (CurrentItem.Type == LibraryItemTypes.Drawing) {
	                    Drawing Value = (Drawing)CurrentItem;
	                    if (Value != null) {
	                        SaveFileDialog SF = new SaveFileDialog();
	                        // Filter 1 is .hdrw and filter 2 is .svg. The starting filter comes
	                        // from DefaultDrawingExt, which defaults to 1.
	                        SF.Filter = "Drawing (*.hdrw)|*.hdrw;|SVG (*.svg)|*.svg;";
	                        SF.FilterIndex = SoftwareSettings.GetInteger("DefaultDrawingExt", 1);
	                        try
	                        {
	                            if (Directory.Exists(LastSaveDir)) SF.InitialDirectory = LastSaveDir;
	                        }
	                        catch { }
	                        SF.FileName = CurrentId + SF.DefaultExt;

	                        DialogResult result = SF.ShowDialog(Controls.HostControl);

	                        if (result == DialogResult.OK) {
	                            // The extension of the file actually chosen decides which filter
	                            // is remembered. For example, "x.svg" stores 2.
	                            if (Tools.StringToLower(SF.FileName).EndsWith("hdrw")) {
	                                SoftwareSettings.SetInteger("DefaultDrawingExt", 1);
	                            } else {
	                                SoftwareSettings.SetInteger("DefaultDrawingExt", 2);
	                            }

	                            SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SF.FileName));
	                            SoftwareSettings.Save();
	                            Value.Save(SF.FileName);
	                        }
	                    }
	                }
	                else if (CurrentItem.Type == LibraryItemTypes.Ogg) {
	                    byte[] Value = (byte[])CurrentItem.Value;
	                    if (Value != null) {
	                        SaveFileDialog SF = new SaveFileDialog();
	                        SF.Filter = "Ogg Files (*.ogg)|*.ogg;";
	                        try
	                        {
	                            if (Directory.Exists(LastSaveDir)) SF.InitialDirectory = LastSaveDir;
	                        }
	                        catch { }
	                        SF.FileName = CurrentId + SF.DefaultExt;

	                        DialogResult result = SF.ShowDialog(Controls.HostControl);

	                        if (result == DialogResult.OK) {
	                            HCIO.SaveBytes(SF.FileName, Value);
	                            SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SF.FileName));
	                            SoftwareSettings.Save();
	                        }
	                    }
	                } else {
	                    byte[] Value = (byte[])CurrentItem.Value;
	                    if (Value != null)
	                    {
	                        SaveFileDialog SF = new SaveFileDialog();
	                        SF.Filter = "Mp3 Files (*.mp3)|*.mp3;|Wav Files (*.wav)|*.wav;";
	                        SF.FilterIndex = SoftwareSettings.GetInteger("DefaultSoundExt", 1);
	                        try
	                        {
	                            if (Directory.Exists(LastSaveDir)) SF.InitialDirectory = LastSaveDir;
	                        }
	                        catch { }
	                        SF.FileName = CurrentId + SF.DefaultExt;

	                        DialogResult result = SF.ShowDialog(Controls.HostControl);

	                        if (result == DialogResult.OK) {
	                            // Choosing a ".wav" name writes the bytes to Temp.mp3 and converts
	                            // that file into the chosen file. It also makes WAV (filter 2) the
	                            // remembered default.
	                            if (Tools.StringToLower(SF.FileName).EndsWith(".wav")) {
	                                SoftwareSettings.SetInteger("DefaultSoundExt", 2);
									string Temp = SystemInformation.TempFolder + Path.DirectorySeparatorChar + "Temp.mp3";
                                    HCIO.SaveBytes(Temp, Value);
                                    Lame.MP3ToWav(Temp, SF.FileName);
	                            } else {
	                                SoftwareSettings.SetInteger("DefaultSoundExt", 1);
	                                HCIO.SaveBytes(SF.FileName, Value);
	                            }

	                            SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SF.FileName));
	                            SoftwareSettings.Save();
	                        }
	                    }
	                }
	                break;
	            // Item deletion. OnInUse decides whether the warning dialog appears. OnDelete runs
	            // before Remove, and the properties view is cleared before the tree is rebuilt.
	            case "Delete":
	                DialogResult result2;
	                if (OnInUse == null || OnInUse(CurrentItem))
	                {
	                    result2 = MessageForm.Show(this, Lang.Get("LibraryDeleteWarning", CurrentId), Lang.Get("Delete"), "Delete", MessageBoxButtons.OKCancel);
	                }
	                else
	                {
	                    result2 = DialogResult.OK;
	                }
	                if (result2 == DialogResult.OK) {
	                    MyForm.Rendering = false;
	                    if (OnDelete != null) OnDelete(CurrentItem);
	                    MyLibrary.Remove(CurrentId);
	                    if (OnEditProperties != null) OnEditProperties(null, null);
	                    Refresh();
	                    GlobalChange.ChangeValue(MyLibrary, "Remove");
	                    LocalChange.Saved = false;
	                    MyForm.Rendering = true;
	                }
	                break;
	            case "AddToTimeline":
	                if (OnAddSprite != null) OnAddSprite(this, CurrentId);
	                break;
	            case "Rename":
	                if (CurrentNestItem != null) CurrentNestItem.StartRename();
	                break;
	            // Adds a copy under the id the library assigns and selects it. AllowRename is
	            // passed as Select's second argument.
	            case "Duplicate": {
	                    MyForm.Rendering = false;
	                    ILibraryItem NewItem = CurrentItem.Duplicate();
	                    string Id = MyLibrary.AddItem(NewItem);
	                    Refresh();
	                    LocalChange.Saved = false;
	                    if (OnEditProperties != null) OnEditProperties(NewItem, Id);
	                    Select(NewItem, NewItem.AllowRename);
	                    MyForm.Rendering = true;
	                    break;
	                }
                case "Edit":
                    if (OnEdit != null) OnEdit(CurrentItem, CurrentId);
                    break;
	        }
	    }

        /// <summary>
        /// Rebuilds every node from the library, then lets the base control lay them out.
        /// </summary>
        public override void Refresh() {
            Reload();
            base.Arrange();
        }

        /// <summary>
        /// Only acts when something listens on OnEditProperties. Folder nodes update
        /// MyLastFolderName but raise nothing. Item nodes record the item's folder and then raise
        /// the event.
        /// </summary>
        private void LibraryViewer_OnSelect(NestItem Item) {
            if (OnEditProperties != null) {
                if (Item.Icon == "Folder") {
                    MyLastFolderName = (string)Item.Text;
                }
                else {
                    ILibraryItem LI = (ILibraryItem)Item.Object;
                    if (LI == null) {
                        MyLastFolderName = null;
                    }
                    else {
                        MyLastFolderName = LI.Folder;
                    }
                    OnEditProperties(Item.Object, Item.Id);
                }
            }
		}

        /// <summary>
        /// Unhooks the drag handlers from the folder nodes before they are discarded. Without this,
        /// a rebuild would leave handlers attached to old nodes.
        /// </summary>
        private void ClearDrag() {
            for (int i = 0; i < DragItems.Count; i++) {
                DragItems[i].DragEnter -= NI_DragEnter;
                DragItems[i].DragDrop -= NI_DragDrop;
                DragItems[i].DragLeave -= NI_DragLeave;
            }
            DragItems.Clear();
        }

        /// <summary>
        /// Outside timeline mode every item is listed.
        /// </summary>
        private bool Allow(ILibraryItem Item) {
            if (MyIsTimeline == false) return true;
            return Item.AllowInTimeline;
        }

        /// <summary>
        /// Two passes over the library. The first pass adds each folder node and, under it, the
        /// items whose Folder matches its name. The second pass adds at the root every item whose
        /// Folder is empty or names no existing folder. The Items dictionary maps folder names to
        /// nodes, so two folders with the same name would make Dictionary.Add throw.
        /// </summary>
        private void Reload() {
            MyLastFolderName = null;
            ClearDrag();
            base.Clear();
            if (MyLibrary != null) {
				NestItem New;
				LibraryFolder Folder = null;
	            // The submenu is rebuilt here so its folder indices always match GetFolder(i).
	            MyFolderMenuItem.Clear();
                MyFolderMenuItem.AddItem(new HCMenuItem("~NewFolder", "NewFolder", ImageManager.Get("AddFolder"), OnFolderMenuPress));
                MyFolderMenuItem.AddItem(new HCMenuItem("~RemoveFromFolder", "RemoveFromFolder", ImageManager.Get("RemoveFolder"), OnFolderMenuPress));
                Dictionary<string, NestItem> Items = new Dictionary<string, NestItem>();
                ILibraryItem Item;
                string Id = null;

                for (int i = 0; i < MyLibrary.FolderCount; i++) {
					Folder = MyLibrary.GetFolder(i);
					// Folder nodes accept drops but never drags. They take no rename or delete
					// keys, and the Rename and Delete keys reach them through the folder popup's
					// shortcuts instead.
					New = new NestItem("Folder", new LangText(Folder.Name));
					New.Menu = true;
					New.Open = Folder.Open;
                    New.Id = Folder.Name;
					New.Object = Folder;
					New.AllowedKeyTypes = KeyControlTypes.None;
					New.AllowDrop = true;
					New.DragEnter += NI_DragEnter;
					New.DragDrop += NI_DragDrop;
					New.DragLeave += NI_DragLeave;
					DragItems.Add(New);
					Add(New);
                    Items.Add(Folder.Name, New);
					// The submenu id is the folder index, which the default case of
					// OnFolderMenuPress reads.
					MyFolderMenuItem.AddItem(new HCMenuItem(Folder.Name, i.ToString(), ImageManager.Get("Folder"), OnFolderMenuPress));
					// Scans all items once per folder, so building the tree costs folders × items
					// comparisons.
					for (int j = 0; j < MyLibrary.Count; j++) {
                        Id = MyLibrary[j];
						Item = MyLibrary[Id];
						if (Item.Folder == Folder.Name && Allow(Item)) {
                            // Items that cannot be renamed get a node with no label text.
                            if (Item.AllowRename == false) {
                                New = new NestItem(null, default(LangText));
                            } else {
                                New = new NestItem(null, new LangText(Id));
                                if (Item is IEditableObject) {
                                    // Editable items with a non-square editor image shift the
                                    // rename box by the extra height. For example, with a ratio of
                                    // 1.5 and a row height of 20, RenameAdjust is (int)(20 × 0.5)
                                    // = 10.
                                    double Ratio = ((IEditableObject)Item).GetEditorImageRatio();
                                    if (Ratio != 1) {
                                        New.RenameAdjust = (int)(Art.NestItemHeight * (Ratio - 1));
                                    }
                                }
                            }
                            New.Id = Id;
							New.AllowedKeyTypes = KeyControlTypes.Rename | KeyControlTypes.Delete;
							New.Menu = true;
							New.AllowDrag = true;
							// Items containing images give their node the library through State.
							if (Item.ContainsImages) New.State = MyLibrary;
							New.Object = Item;
							Add(Items[Item.Folder], New);
						}
					}
				}

				for (int i = 0; i < MyLibrary.Count; i++) {
                    Id = MyLibrary[i];
                    Item = MyLibrary[Id];
                    // Catches the items the first pass skipped, including those pointing at a
                    // folder that no longer exists. These appear at the root.
                    if (String.IsNullOrEmpty(Item.Folder) || Items.ContainsKey(Item.Folder) == false) {
                        if (Allow(Item)) {
                            if(Item.AllowRename == false) {
                                New = new NestItem(null, default(LangText));
                            } else {
                                New = new NestItem(null, new LangText(Id));
                                if (Item is IEditableObject) {
                                    double Ratio = ((IEditableObject)Item).GetEditorImageRatio();
                                    if (Ratio != 1) {
                                        New.RenameAdjust = (int)(Art.NestItemHeight * (Ratio - 1));
                                    }
                                }
                            }
                            New.Id = Id;
                            New.Menu = true;
                            New.AllowedKeyTypes = KeyControlTypes.Rename | KeyControlTypes.Delete;
                            New.AllowDrag = true;
                            if (Item.ContainsImages) New.State = MyLibrary;
                            New.Object = Item;
                            if (!String.IsNullOrEmpty(Item.Folder) && Items.ContainsKey(Item.Folder)) {
								Add(Items[Item.Folder], New);
							} else {
                                Add(New);
                            }
                        }
					}
				}
			}
		}

        /// <summary>
        /// Removes the drop highlight when the pointer leaves a folder node.
        /// </summary>
        private void NI_DragLeave(object sender) {
            ((NestItem)sender).ShowDrop = false;
        }

        /// <summary>
        /// Only library items wrapped in a NamedObject, in the first data format, are accepted. The
        /// item's Folder is set to the target node's Id, which is the folder name.
        /// </summary>
        private void NI_DragDrop(object sender, HCDragEvent drgevent) {
            ((NestItem)sender).ShowDrop = false;

            string[] formats = drgevent.GetFormats();
            object result = drgevent.GetData(formats[0]);
            object ResultObject = null;
            NamedObject OD = result as NamedObject;
            if (OD != null) ResultObject = OD.Object;

            if (ResultObject is ILibraryItem) {
                Rendering = false;
                ((ILibraryItem)ResultObject).Folder = ((NestItem)sender).Id;
                Reload();
                Refresh();
                // The moved item is selected only if its target folder is open, because otherwise
                // its node is hidden.
                for (int i = 0; i < MyLibrary.FolderCount; i++) {
                    if (MyLibrary.GetFolder(i).Open && MyLibrary.GetFolder(i).Name == ((NestItem)sender).Id) {
                        Select((ILibraryItem)ResultObject, false);
                    }
                }
                Rendering = true;
            }
        }

        /// <summary>
        /// Accepts the drag as a Move and highlights the folder, but only when the first data
        /// format holds a NamedObject wrapping a library item.
        /// </summary>
        private void NI_DragEnter(object sender, HCDragEvent drgevent) {
            string[] formats = drgevent.GetFormats();
            object result = drgevent.GetData(formats[0]);
            object ResultObject = null;
            NamedObject OD = result as NamedObject;
            if (OD != null) ResultObject = OD.Object;

            if (ResultObject is ILibraryItem) {
                drgevent.Effect = DragDropEffects.Move;
                ((NestItem)sender).ShowDrop = true;
            }
        }

        /// <summary>
        /// Assigning a different library rebuilds the tree. Assigning the same reference again does
        /// nothing.
        /// </summary>
        public LordaNo.Animation.Library Library {
            get { return MyLibrary; }
            set {
                if (MyLibrary != value) {
                    MyLibrary = value;
                    Reload();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Handles commands the base tree issues for a node, such as its rename and delete keys. It
        /// returns true when the command was consumed. Duplicate ends at the final return false.
        /// </summary>
        public override bool RunMenuId(NestItem Item, string Value)
        {
            switch (Value)
            {
                case "Duplicate":
                    {
                        ILibraryItem CopyOBJ = ((ILibraryItem)Item.Object).Duplicate();
                        string Id = MyLibrary.AddItem(CopyOBJ);
                        Refresh();
                        Select(CopyOBJ, false);
                        LocalChange.Saved = false;
                        if (OnEditProperties != null) OnEditProperties(CopyOBJ, Id);
                        break;
                    }
                case "Rename":
                    // Text, TextBox and Link items are not renamed inline from here, and false
                    // tells the caller the command was not handled.
                    if (Item.Object is Text || Item.Object is TextBox || Item.Object is Link)
                    {
                        return false;
                    }
                    else
                    {
                        Item.StartRename();
                        return true;
                    }
                // Same rules as the popup Delete handlers, but keyed on the node passed in rather
                // than CurrentId. Folders ask for confirmation only when they have children. Items
                // ask only when OnInUse is missing or returns true.
                case "Delete":
                    DialogResult Result = DialogResult.OK;
                    if (Item.Icon == "Folder")
                    {
                        if (Item.Count > 0)
                        {
                            Result = MessageForm.Show(this, Lang.Get("LibraryDeleteWarning", Item.Id), Lang.Get("Delete"), "Delete", MessageBoxButtons.OKCancel);
                        }
                        if (Result == DialogResult.OK)
                        {
                            if (OnDelete != null) OnDelete(Item.Object);
                            MyLibrary.RemoveFolder(Item.Id);
                            Refresh();
                            GlobalChange.ChangeValue(MyLibrary, "Remove");
                            LocalChange.Saved = false;
                        }
                    }
                    else
                    {
                        if (OnInUse == null || OnInUse(Item.Object))
                        {
                            Result = MessageForm.Show(this, Lang.Get("LibraryDeleteWarning", Item.Id), Lang.Get("Delete"), "Delete", MessageBoxButtons.OKCancel);
                        }
                        else
                        {
                            Result = DialogResult.OK;
                        }
                        if (Result == DialogResult.OK)
                        {
                            if (OnDelete != null) OnDelete(Item.Object);
                            MyLibrary.Remove(Item.Id);
                            if (OnEditProperties != null) OnEditProperties(null, null);
                            Refresh();
                            GlobalChange.ChangeValue(MyLibrary, "Remove");
                            LocalChange.Saved = false;
                        }
                    }

                    return true;

            }
            return false;
        }
    }
}
