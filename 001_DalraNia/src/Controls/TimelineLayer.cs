/*
 * Draws and drives one timeline row for a Layer of the current scene: fold arrow, lock/eye/folder
 * icon, name, and drag-and-drop indicators. It turns mouse, keyboard, drag and popup-menu input
 * into edits of that layer. Each edit reads selection, current time and the undo stack from
 * LocalChange.Get(MyMovie), records an undo entry first, and then changes MyMovie.CurrentScene.
 * Host.Rendering is usually switched off around an edit. Layer moves are done as RemoveLayer
 * followed by AddLayer at the new index. The owner must assign Layer before the row is rendered or
 * renamed, and must keep Index equal to the layer's position in the scene, because menu
 * visibility, moves, deletes and drops all compute from it.
 */
#region

using System;
using System.Collections.Generic;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using Keys = System.Windows.Forms.Keys;

#endregion

namespace DalraNia.Controls
{
    /// <summary>
    /// As an IKeyControl, the row reports through AllowedKeyTypes which shortcut kinds apply, and
    /// carries them out in RunShortcut.
    /// </summary>
    internal class TimelineLayer : HCControl, IKeyControl
    {
        /// <summary>
        /// Child sprite rows, filled through Add and read through Count and the indexer; this class
        /// never draws or reorders them itself.
        /// </summary>
        private List<TimelineSprite> MySprites;

        #region PMembers

        /// <summary>
        /// Set and read only through the Id property; nothing else in the row uses it.
        /// </summary>
        private string MyId = null;
        /// <summary>
        /// True when a drop should land below this row, false for above; set during drag enter/over
        /// and read by OnDragDrop and OnRender.
        /// </summary>
        private bool MyDropBelow;
        /// <summary>
        /// Fold state of the row; changes to it are copied into Layer.Open by the code that toggles
        /// it.
        /// </summary>
        private bool MyOpen;
        private bool MyPressed;
        private bool MyOver;
        /// <summary>
        /// The row's own lock flag, separate from Layer.Lock. It gates sprite and library drops and
        /// hides the fold arrow.
        /// </summary>
        private bool MyLock;
        private bool MyShowDrop;
        /// <summary>
        /// Requests an insertion line (above or below, per MyDropBelow) rather than the full
        /// outline drawn for ShowDrop.
        /// </summary>
        private bool MyShowInsertDrop;
        private Layer MyLayer;
        /// <summary>
        /// Position of this layer in CurrentScene's layer list, as assigned by the owner.
        /// </summary>
        private int MyIndex;
        private FlatButton MyMenuButton;
        private HCTextBox MyTextBox;
        private PopupMenu MyMenu;
        private ISceneHolder MyMovie;

        #endregion

        #region Events

        /// <summary>
        /// Raised with this row whenever the fold state is toggled by mouse or Return, and when the
        /// Lock command unlocks the layer.
        /// </summary>
        public event VObject OnOpenChanged;
        /// <summary>
        /// Raised with (this, dropped item) after a library item is dropped; the subscriber does
        /// the insertion.
        /// </summary>
        public event VObjectObject OnDropLibraryItem;
        /// <summary>
        /// Only announces that the clipboard holds frames; the subscriber performs the paste.
        /// </summary>
        public event VEmpty OnPasteFrames;

        #endregion

        public TimelineLayer(ISceneHolder NewMovie)
        {
            MyMovie = NewMovie;
            MySprites = new List<TimelineSprite>();
            Selectable = true;
            AllowDrop = true;
            MyMenuButton = new FlatButton();
            MyMenuButton.Symbol = Symbols.More;
            // Dragging the menu button starts a drag of the whole layer, the same as moving the
            // pressed row.
            MyMenuButton.Click += MyMenuButton_Click;
            MyMenuButton.Drag += MyMenuButton_Drag;
            Controls.Add(MyMenuButton);
            // The order is the one ShowLayerMenu addresses by index: the four moves, then the
            // commands on the layer, with Lock at 10 and Hidden at 11.
            MyMenu = new PopupMenu();
            MyMenu.AddItem(new HCMenuItem("~MoveToFront", "MoveToFront", ImageManager.Get("Top"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveForward", "MoveForward", ImageManager.Get("Up"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveBackward", "MoveBackward", ImageManager.Get("Down"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveToBack", "MoveToBack", ImageManager.Get("Bottom"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~InsertTime", "InsertTime", ImageManager.Get("AddTime"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~RemoveTime", "RemoveTime", ImageManager.Get("RemoveTime"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Lock", "Lock", ImageManager.Get("Lock"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Hidden", "Hidden", ImageManager.Get("Eye"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Delete", "DeleteLayer", ImageManager.Get("Delete"), OnMenuPress));
            // These two global subscriptions are removed again in Dispose.
            GlobalChange.OnValueChanged += GlobalChange_OnValueChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        /// <summary>
        /// Keeps the rename box's font at 0.7 of the small item height, the same factor StartRename
        /// uses; it does nothing until the box has been created.
        /// </summary>
        private void Art_OnInterfaceSizeChanged()
        {
            if (MyTextBox != null)
            {
                MyTextBox.FontSize = (double)(Art.TimelineSmallItemHeight * 0.7f);
            }
        }

        /// <summary>
        /// Ctrl+Alt+Right and Ctrl+Alt+Left shift frames in time. Other keys are compared with
        /// modifiers stripped, so the Control/Command state is read directly from the keyboard
        /// instead.
        /// </summary>
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            if (keyData == ShortcutKey.ControlAltRight)
            {
                InsertTime();
                return true;
            }
            if (keyData == ShortcutKey.ControlAltLeft)
            {
                RemoveTime();
                return true;
            }

            // The modifiers are removed from the duplicate and not from keyData as passed in.
            keyData = keyData.Duplicate();
            keyData.RemoveModifiers();
            Keys key = keyData.GetFirstKey();

            // Either Control or the left Windows key counts as the command modifier.
            bool CommandDown = KeyboardInfo.IsPressed(Keys.Control) || KeyboardInfo.IsPressed(Keys.LWin);
            if (key == Keys.V)
            {
                // The paste path does not return true, so control falls through to return false
                // even after the event is raised.
                if (CommandDown && HCClipboard.ContainsData("Hippo.Frames") && OnPasteFrames != null)
                {
                    OnPasteFrames();
                }
            }
            else if (key == Keys.C)
            {
                if (CommandDown)
                {
                    try
                    {
                        // Serialises the current frame selection to XML and stores it under the
                        // frames clipboard format; any failure is shown in a message box and the
                        // key is still consumed.
                        HCClipboard.SetData("Hippo.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                    }
                    catch (Exception ex)
                    {
                        MessageForm.Show(this, ex.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                    }
                    return true;
                }
            }
            return false;
        }

        #region Properties

        /// <summary>
        /// The setter only stores the value and does not repaint; the value must match the scene
        /// order for the menu and drop arithmetic to be correct.
        /// </summary>
        public int Index
        {
            get { return MyIndex; }
            set
            {
                MyIndex = value;
            }
        }

        /// <summary>
        /// Repaints only on an actual change, so repeated assignments during drag events cost
        /// nothing.
        /// </summary>
        public bool ShowDrop
        {
            get { return MyShowDrop; }
            set
            {
                if (MyShowDrop != value)
                {
                    MyShowDrop = value;
                    Invalidate();
                }
            }
        }

        public bool ShowInsertDrop
        {
            get { return MyShowInsertDrop; }
            set
            {
                if (MyShowInsertDrop != value)
                {
                    MyShowInsertDrop = value;
                    Invalidate();
                }
            }
        }

        #endregion

        #region Menu

        /// <summary>
        /// Menu items are reached by position, so this must stay in step with the AddItem order in
        /// the constructor. With 5 layers and Index 1: MoveToFront shows, MoveForward hides (1 &gt;
        /// 1 is false), MoveBackward shows (1 &lt; 3), and MoveToBack shows. With Index 3,
        /// MoveBackward hides (3 &lt; 3 is false) and only MoveToBack remains below.
        /// </summary>
        private void ShowLayerMenu(int X, int Y)
        {
            MyMenu[0].Visible = !(Index == 0);
            MyMenu[1].Visible = Index > 1;
            MyMenu[2].Visible = Index < MyMovie.CurrentScene.LayerCount - 2;
            MyMenu[3].Visible = !(Index == MyMovie.CurrentScene.LayerCount - 1);

            // Items 4 to 12 follow the selected layer, not MyLayer. The click and mouse-up paths
            // select this row's layer before calling here, but the Apps-key path does not.
            if (LocalChange.Get(MyMovie).SelectedLayer != null)
            {
                MyMenu[4].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[5].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock && LocalChange.Get(MyMovie).SelectedFrame != null;
                // Clipboard access is wrapped so that a failing query just hides Paste instead of
                // aborting the menu.
                try
                {
                    MyMenu[6].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock && HCClipboard.ContainsData("Hippo.Frames");
                }
                catch
                {
                    MyMenu[6].Visible = false;
                }
                MyMenu[7].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[8].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[9].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                // Lock is never hidden, so a locked layer can still be unlocked; its check mark
                // mirrors the current state.
                MyMenu[10].Checked = LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[11].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[11].Checked = LocalChange.Get(MyMovie).SelectedLayer.Hidden;
                MyMenu[12].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
            }
            else
            {
                MyMenu[4].Visible = false;
                MyMenu[5].Visible = false;
                MyMenu[6].Visible = false;
                MyMenu[7].Visible = false;
                MyMenu[8].Visible = false;
                MyMenu[9].Visible = false;
            }

            // X and Y are in this row's coordinates; the callers pass either the pointer position
            // or the menu button's centre.
            Controls.HostControl.ShowPopup(MyMenu, this, new HCPoint(X, Y));
        }

        #endregion

        #region PAccess

        /// <summary>
        /// Only the row's flag; Layer.Lock is set separately by the Lock menu command.
        /// </summary>
        public bool Lock
        {
            get { return MyLock; }
            set
            {
                if (MyLock != value)
                {
                    MyLock = value;
                    Invalidate();
                }
            }
        }

        public void Add(TimelineSprite NewItem)
        {
            MySprites.Add(NewItem);
        }

        public int Count
        {
            get { return MySprites.Count; }
        }

        public TimelineSprite this[int Index]
        {
            get { return MySprites[Index]; }
        }

        #endregion

        #region Changes

        /// <summary>
        /// Repaints when a global change names this row's layer, compared by reference; the string
        /// argument is ignored.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, String Value2)
        {
            if (Value1 == MyLayer)
            {
                Invalidate();
            }
        }

        public Layer Layer
        {
            get { return MyLayer; }
            set
            {
                MyLayer = value;
            }
        }

        public String Id
        {
            get { return MyId; }
            set { MyId = value; }
        }

        #endregion

        #region Renaming

        /// <summary>
        /// The text box is created once and reused. It starts two row-heights in, past the fold
        /// arrow and icon, and stops short of the menu button. Its bounds are computed only at
        /// creation, so a later resize leaves it where it was.
        /// </summary>
        public void StartRename()
        {
            if (MyTextBox == null)
            {
                // Create TextBox
                MyTextBox = new HCTextBox();
                Controls.Add(MyTextBox);

                MyTextBox.Bounds = new HCRectangle(Height + Height, 0, Width - Height - Height - MyMenuButton.Width - 2,
                    Height - 1);
                MyTextBox.LostFocus += MyTextBox_LostFocus;
                MyTextBox.OnEnterPressed += MyTextBox_OnEnter;
                MyTextBox.OnEscapePressed += MyTextBox_OnEscapePressed;
                MyTextBox.FontSize = (double)(Art.TimelineSmallItemHeight * 0.7f);
                MyTextBox.AllowClear = true;
            }

            MyTextBox.Visible = true;
            // Layer must already be set here.
            MyTextBox.Text = Layer.Name;
            MyTextBox.Focus();
        }

        /// <summary>
        /// Unhooks LostFocus while hiding the box and refocusing the row, so that cancelling does
        /// not trigger EndRename and commit the text. The handler is re-hooked for the next rename.
        /// </summary>
        private void MyTextBox_OnEscapePressed(object Value)
        {
            MyTextBox.LostFocus -= MyTextBox_LostFocus;

            MyTextBox.Visible = false;
            this.Focus();

            MyTextBox.LostFocus += MyTextBox_LostFocus;
        }

        /// <summary>
        /// Commits first, then hands focus back to the row so keyboard shortcuts reach it again.
        /// </summary>
        private void MyTextBox_OnEnter(object Value)
        {
            EndRename();
            Focus();
        }

        private void MyTextBox_LostFocus(object sender)
        {
            EndRename();
            Invalidate();
        }

        /// <summary>
        /// The undo entry is recorded before Name is assigned, so it captures the old name. Nothing
        /// is recorded when the text is unchanged. The new text is passed through LangText and cast
        /// back to string before it is stored.
        /// </summary>
        public void EndRename()
        {
            if (MyTextBox.Text != Layer.Name)
            {
                LocalChange.Get(MyMovie).Undo.ChangeProperty(Layer, "Name");
                Layer.Name = (string)new LangText(MyTextBox.Text);
            }
            MyTextBox.Visible = false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Detaches from the global events subscribed in the constructor so that a disposed row no
        /// longer receives them.
        /// </summary>
        public override void Dispose()
        {
            GlobalChange.OnValueChanged -= GlobalChange_OnValueChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            MyMenuButton.Click -= MyMenuButton_Click;

            base.Dispose();
        }

        /// <summary>
        /// Selecting this layer first makes the menu's visibility checks and the command handlers
        /// act on this row's layer; the menu opens at the button's centre.
        /// </summary>
        private void MyMenuButton_Click(object Value)
        {
            LocalChange.Get(MyMovie).SelectedLayer = Layer;
            ShowLayerMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
        }

        /// <summary>
        /// Shifts frames at or after the current time one step later, counting only script or
        /// timeline frames. The guard looks only at the last collected frame, which is the last
        /// qualifying frame of the last unlocked sprite. Example: at time 10, frames at 10 and 12
        /// become 11 and 13. The undo entry covers every collected frame's Time, including frames
        /// that are not shifted.
        /// </summary>
        private void InsertTime()
        {
            Rendering = false;
            Frame[] AllFrames = GetFramesAfterTime();
            if (AllFrames.Length > 0 && AllFrames[AllFrames.Length - 1].Time < CommonSettings.TimeLineMaxFrame)
            {
                LocalChange.Get(MyMovie).Undo.ChangeProperty(AllFrames, "Time");
                for (int i = 0; i < AllFrames.Length; i++)
                {
                    if (AllFrames[i].IsScript || AllFrames[i].UseTimeline)
                    {
                        AllFrames[i].Time += 1;
                    }
                }
            }
            Rendering = true;
        }

        /// <summary>
        /// Shifts frames one step earlier, but only when the first collected frame lies strictly
        /// after the current time. Example: at time 10, frames at 11 and 15 become 10 and 14, while
        /// a first frame sitting at 10 blocks the whole operation.
        /// </summary>
        private void RemoveTime()
        {
            Rendering = false;
            Frame[] AllFrames = GetFramesAfterTime();
            if (AllFrames.Length > 0 && AllFrames[0].Time > LocalChange.Get(MyMovie).Time)
            {
                LocalChange.Get(MyMovie).Undo.ChangeProperty(AllFrames, "Time");
                for (int i = 0; i < AllFrames.Length; i++)
                {
                    if (AllFrames[i].IsScript || AllFrames[i].UseTimeline)
                    {
                        AllFrames[i].Time -= 1;
                    }
                }
            }
            Rendering = true;
        }

        /// <summary>
        /// Returns an empty array when there is no layer, the layer is empty, or it is locked.
        /// Otherwise it collects frames with Time &gt;= current time from unlocked sprites, in
        /// sprite order and then frame order within each sprite.
        /// </summary>
        private Frame[] GetFramesAfterTime()
        {
            if (Layer == null || Layer.Count == 0 || Layer.Lock)
                return new Frame[0];

            List<Frame> AllFrames = new List<Frame>();
            for (int i = 0; i < Layer.Count; i++)
            {
                Sprite Sprite = Layer[i];
                if (!Sprite.Lock)
                {
                    for (int t = 0; t < Sprite.Count; t++)
                    {
                        if (Sprite[t].Time >= LocalChange.Get(MyMovie).Time)
                        {
                            AllFrames.Add(Sprite[t]);
                        }
                    }
                }
            }
            Frame[] arr = new Frame[AllFrames.Count];
            for (int i = 0; i < AllFrames.Count; i++)
                arr[i] = AllFrames[i];
            return arr;
        }

        /// <summary>
        /// Handles the popup items by id. The four move commands record MoveItem undo, then remove
        /// the selected layer and re-add it at the target index, with rendering paused around the
        /// change. They act on SelectedLayer, which the code that opens the menu normally sets to
        /// this row's layer.
        /// </summary>
        private void OnMenuPress(object Sender, String NewId)
        {
            HCForm Host = Controls.HostControl;

            if (NewId == null)
                return;

            switch (NewId)
            {
                case "InsertTime":
                    InsertTime();
                    break;
                case "RemoveTime":
                    RemoveTime();
                    break;
                case "CopyFrames":
                    try
                    {
                        HCClipboard.SetData("Hippo.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                    }
                    catch (Exception ex)
                    {
                        MessageForm.Show(this, ex.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                    }
                    break;
                case "PasteFrames":
                    try
                    {
                        if (HCClipboard.ContainsData("Hippo.Frames") && OnPasteFrames != null)
                        {
                            OnPasteFrames();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageForm.Show(this, ex.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                    }
                    break;
                // Moves one step toward index 0, which is the front (MoveToFront targets 0); for
                // example, Index 3 becomes 2.
                case "MoveForward":
                    if (Index > 0)
                    {
                        Host.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, Index, Index - 1, LocalChange.Get(MyMovie).SelectedLayer);
                        MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                        MyMovie.CurrentScene.AddLayer(Index - 1, LocalChange.Get(MyMovie).SelectedLayer);
                        Host.Rendering = true;
                    }
                    break;
                // Moves one step toward the back; the last layer stays where it is.
                case "MoveBackward":
                    if (Index < MyMovie.CurrentScene.LayerCount - 1)
                    {
                        Host.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, Index, Index + 1, LocalChange.Get(MyMovie).SelectedLayer);
                        MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                        MyMovie.CurrentScene.AddLayer(Index + 1, LocalChange.Get(MyMovie).SelectedLayer);
                        Host.Rendering = true;
                    }
                    break;
                case "MoveToFront":
                    if (Index > 0)
                    {
                        Host.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, Index, 0, LocalChange.Get(MyMovie).SelectedLayer);
                        MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                        MyMovie.CurrentScene.AddLayer(0, LocalChange.Get(MyMovie).SelectedLayer);
                        Host.Rendering = true;
                    }
                    break;
                // There is no guard here. The undo target is computed before removal (count - 1),
                // and after removal the old count - 1 equals the new count, so both point at the
                // last slot. Example: with 5 layers and Index 2, the undo records 2 to 4, and the
                // layer is re-added at index 4 of 4 remaining.
                case "MoveToBack":
                    Host.Rendering = false;
                    LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, Index, MyMovie.CurrentScene.LayerCount - 1, LocalChange.Get(MyMovie).SelectedLayer);
                    MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                    MyMovie.CurrentScene.AddLayer(MyMovie.CurrentScene.LayerCount, LocalChange.Get(MyMovie).SelectedLayer);
                    Host.Rendering = true;
                    break;
                // Locking clears the frame and layer selection, so nothing on the locked layer
                // stays selected. Unlocking opens the row and the layer, marks the document
                // unsaved, and raises OnOpenChanged. The new state is read from SelectedLayer but
                // written to this row's Layer, which still works after the selection was nulled.
                case "Lock":
                    Host.Rendering = false;
                    bool NewLock = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                    if (NewLock)
                    {
                        LocalChange.Get(MyMovie).SelectedFrame = null;
                        LocalChange.Get(MyMovie).SelectedLayer = null;
                    }
                    else
                    {
                        Open = true;
                        Layer.Open = true;
                        LocalChange.Saved = false;
                        if (OnOpenChanged != null)
                            OnOpenChanged(this);
                    }
                    Layer.Lock = NewLock;
                    Host.Rendering = true;
                    break;
                // Hiding a layer also drops the selection, so no frame of an invisible layer
                // remains selected.
                case "Hidden":
                    Host.Rendering = false;
                    LocalChange.Get(MyMovie).SelectedLayer.Hidden = !LocalChange.Get(MyMovie).SelectedLayer.Hidden;
                    if (LocalChange.Get(MyMovie).SelectedLayer.Hidden)
                    {
                        LocalChange.Get(MyMovie).SelectedFrame = null;
                        LocalChange.Get(MyMovie).SelectedLayer = null;
                    }
                    Host.Rendering = true;
                    break;
                // The copy is inserted at index 0 and selected, then the movie is moved to the
                // current time again so the scene reflects the new layer.
                case "Duplicate":
                    Host.Rendering = false;
                    Layer Duplicate = LocalChange.Get(MyMovie).SelectedLayer.Duplicate(false);
                    LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene, 0, Duplicate);
                    MyMovie.CurrentScene.AddLayer(0, Duplicate);
                    LocalChange.Get(MyMovie).SelectedLayer = Duplicate;

                    MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
                    Host.Rendering = true;
                    break;
                case "Rename":
                    StartRename();
                    break;
                // After removal the selection moves to a neighbour. With 5 layers, deleting index
                // 1 leaves 4 > 2, so the layer that followed (now [1]) is selected. Deleting index
                // 3 leaves 4 > 4 false, so [2] is selected. Deleting the only layer selects
                // nothing.
                case "DeleteLayer":
                    Host.Rendering = false;
                    LocalChange.Get(MyMovie).Undo.RemoveItem(MyMovie.CurrentScene, Index, LocalChange.Get(MyMovie).SelectedLayer);
                    MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);

                    if (MyMovie.CurrentScene.LayerCount > Index + 1)
                    {
                        LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index];
                    }
                    else if (MyMovie.CurrentScene.LayerCount > 0)
                    {
                        if (Index == 0)
                        {
                            LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[0];
                        }
                        else
                        {
                            LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index - 1];
                        }
                    }
                    else
                    {
                        LocalChange.Get(MyMovie).SelectedLayer = null;
                    }
                    Host.Rendering = true;
                    break;
            }
        }

        /// <summary>
        /// Only the first offered format is read, and only NamedObject payloads are unwrapped. A
        /// sprite, a layer or a library item is then handled, in that order of checks.
        /// </summary>
        public override void OnDragDrop(HCDragEvent drgevent)
        {
            HCForm Host = Controls.HostControl;

            Host.Rendering = false;
            ShowDrop = false;

            String[] formats = drgevent.GetFormats();
            Object Data = drgevent.GetData(formats[0]);
            Object Dropped = null;
            if (Data is NamedObject)
                Dropped = ((NamedObject)Data).Object;

            if (!Lock && Dropped is Sprite)
            {
                // The local Index below is the sprite's position in its source layer and hides the
                // row's Index property within this branch.
                Sprite Sprite = (Sprite)Dropped;
                Layer Layer = Sprite.Parent;

                int Index = -1;
                for (int i = 0; i < Layer.Count; i++)
                {
                    if (Layer[i] == Sprite)
                    {
                        Index = i;
                        break;
                    }
                }
                // Skips a drop that would change nothing, that is, a sprite that is already first
                // in this layer; otherwise the sprite moves to position 0 of this layer.
                if (Layer != this.Layer || Index > 0)
                {
                    // The undo entry is recorded before the sprite leaves its old layer, and
                    // ParentItem is updated before it is added to the new one.
                    LocalChange.Get(MyMovie).Undo.MoveFolderItem(Layer, this.Layer, Index, 0, Sprite);
                    Layer.RemoveSprite(Sprite);
                    Sprite.ParentItem = this.Layer;
                    this.Layer.AddSprite(0, Sprite);
                }
            }
            else if (Dropped is Layer)
            {
                // Move Folder
                Layer Layer = (Layer)Dropped;
                // Layer drops are not gated by the row's Lock. Because removal shifts later layers
                // up, the target is decremented when the dragged layer sat above it. Example: the
                // layer at 1 dropped below the row at 3 gives 4, then 3; after removal this row's
                // layer is at 2, so the dragged layer lands just below it.
                int OldIndex = -1;
                int NewIndex = -1;
                for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
                {
                    if (MyMovie.CurrentScene[i] == Layer)
                    {
                        OldIndex = i;
                        break;
                    }
                }

                if (MyDropBelow)
                {
                    NewIndex = Index + 1;
                    if (OldIndex < NewIndex)
                        NewIndex--;
                    LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, OldIndex, NewIndex, Layer);

                }
                else
                {
                    NewIndex = Index;
                    if (OldIndex < NewIndex)
                        NewIndex--;
                    LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, OldIndex, NewIndex, Layer);
                }
                MyMovie.CurrentScene.RemoveLayer(Layer);
                MyMovie.CurrentScene.AddLayer(NewIndex, Layer);

            }
            else if (!Lock && Dropped is ILibraryItem)
            {
                // Selects this row's layer so the OnDropLibraryItem subscriber inserts into it.
                ShowInsertDrop = false;
                LocalChange.Get(MyMovie).SelectedLayer = Layer;
                if (OnDropLibraryItem != null)
                    OnDropLibraryItem(this, Dropped);
            }
            Host.Rendering = true;

            // Base handling runs after rendering has been switched back on.
            base.OnDragDrop(drgevent);
        }

        /// <summary>
        /// Clears both indicators; each setter repaints only if it changes.
        /// </summary>
        public override void OnDragLeave()
        {
            ShowDrop = false;
            ShowInsertDrop = false;
        }

        /// <summary>
        /// A sprite asks for the outline indicator. A layer other than this one asks for an
        /// insertion line, placed above when the pointer is in the top third of the row; with
        /// Height 30, Y below 10 means above and Y from 10 on means below. A library item asks for
        /// an insertion line below.
        /// </summary>
        public override void OnDragEnter(HCDragEvent drgevent)
        {
            String[] formats = drgevent.GetFormats();
            Object Data = drgevent.GetData(formats[0]);
            Object Dropped = null;
            if (Data is NamedObject)
                Dropped = ((NamedObject)Data).Object;

            if (!Lock && Dropped is Sprite)
            {
                drgevent.Effect = DragDropEffects.Move;

                ShowDrop = true;
                MyDropBelow = true;
            }
            else if (Dropped is Layer && Layer != Dropped)
            {
                drgevent.Effect = DragDropEffects.Move;

                HCPoint P = ScreenToPoint(new HCPoint(drgevent.X, drgevent.Y));
                MyDropBelow = P.Y >= Height / 3;
                ShowInsertDrop = true;
            }
            else if (!Lock && Dropped is ILibraryItem)
            {
                ILibraryItem Item = (ILibraryItem)Dropped;
                if (Item.Type != LibraryItemTypes.None && Item.Type != LibraryItemTypes.None &&
                    Item.Type != LibraryItemTypes.None && Item.Type != LibraryItemTypes.None)
                {
                    drgevent.Effect = DragDropEffects.Move;

                    ShowInsertDrop = true;
                    MyDropBelow = true;
                }
            }
        }

        /// <summary>
        /// Only layer drags are tracked while moving. The row is repainted only when the pointer
        /// crosses the one-third line, and the ShowInsertDrop setter repaints on its own the first
        /// time.
        /// </summary>
        public override void OnDragOver(HCDragEvent drgevent)
        {
            String[] formats = drgevent.GetFormats();
            Object Data = drgevent.GetData(formats[0]);
            Object Dropped = null;
            if (Data is NamedObject)
                Dropped = ((NamedObject)Data).Object;

            if (Dropped is Layer && Layer != Dropped)
            {
                drgevent.Effect = DragDropEffects.Move;

                ShowInsertDrop = true;

                HCPoint P = ScreenToPoint(new HCPoint(drgevent.X, drgevent.Y));
                bool NewDropBelow = P.Y >= Height / 3;

                if (NewDropBelow != MyDropBelow)
                {
                    MyDropBelow = NewDropBelow;
                    Invalidate();
                }
            }
        }

        protected override void OnGotFocus()
        {
            Invalidate();
        }

        protected override void OnLostFocus()
        {
            Invalidate();
        }

        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }

        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }

        /// <summary>
        /// GrabPoint is the origin for the drag threshold in OnMouseMove. The first press on an
        /// unfocused row selects the layer and focuses it. Later presses mark the row pressed,
        /// except for a right press, which only updates the grab point.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            if (e != null)
                GrabPoint = new HCPoint(e.X, e.Y);
            if (!Focused)
            {
                LocalChange.Get(MyMovie).SelectedLayer = Layer;
                Pressed = true;
                Focus();
                Invalidate();
            }
            else if (e == null || e.Button != MouseButtons.Right)
            {
                Pressed = true;
                Invalidate();
            }
            else
            {
                GrabPoint = new HCPoint(e.X, e.Y);
            }
        }

        private HCPoint GrabPoint = new HCPoint();

        /// <summary>
        /// A drag starts only when the pointer is more than 2 pixels away on both axes. From a grab
        /// at (10,10), a move to (13,13) starts a drag, while (20,10) does not.
        /// </summary>
        public override void OnMouseMove(HCMouseEvent e)
        {
            if (Pressed)
            {
                if (e.X < GrabPoint.X - 2 || e.X > GrabPoint.X + 2)
                {
                    if (e.Y < GrabPoint.Y - 2 || e.Y > GrabPoint.Y + 2)
                    {
                        MyMenuButton_Drag(null);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing Pressed first keeps the mouse-up that ends the drag from toggling the fold
        /// state. The NamedObject payload is what OnDragEnter, OnDragOver and OnDragDrop unwrap on
        /// the receiving row.
        /// </summary>
        private void MyMenuButton_Drag(object Value)
        {
            if (Pressed)
            {
                Pressed = false;
                Invalidate();
            }

            if (Layer != null)
            {
                Tools.WriteLine("Start Drag");
                DoDragDrop(new NamedObject(Layer.Name, Layer), DragDropEffects.Copy | DragDropEffects.Move, Parent);
            }
        }

        /// <summary>
        /// Every mouse-up selects this row's layer. A right button opens the menu at the pointer.
        /// Otherwise, a pressed row (or a call with null, as Return sends) toggles the fold state
        /// when the click falls in the left strip X &lt; 16 + Height, which is X &lt; 36 for a
        /// 20-pixel row, or whenever e is null.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {
            LocalChange.Get(MyMovie).SelectedLayer = Layer;

            HCForm Host = Controls.HostControl;

            if (e != null && e.Button == MouseButtons.Right)
            {
                Pressed = false;
                if (Host != null)
                    Host.Rendering = false;
                Invalidate();

                ShowLayerMenu(e.X, e.Y);

                if (Host != null)
                    Host.Rendering = true;
            }
            else if (Pressed || e == null)
            {
                Pressed = false;
                if (Host != null)
                    Host.Rendering = false;

                Invalidate();
                if ((e != null && e.X < 16 + Height) || e == null)
                {

                    Open = !Open;
                    Layer.Open = Open;

                    LocalChange.Saved = false;
                    if (OnOpenChanged != null)
                        OnOpenChanged(this);
                }

                if (Host != null)
                    Host.Rendering = true;
            }
        }

        /// <summary>
        /// Return only shows the pressed look here; the matching key-up finishes the action.
        /// </summary>
        public override void OnKeyDown(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = true;
                Invalidate();
            }
            base.OnKeyDown(e);
        }

        public override void OnKeyUp(HCKeyEvent e)
        {
            // Passing null makes OnMouseUp take its keyboard path, which always toggles the fold
            // state.
            if (e.Key.IsReturn)
            {
                OnMouseUp(null);
            }
            else if (e.Key.IsApps)
            {
                // Opens the menu at the button's centre without changing the selection first.
                ShowLayerMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
            }
            base.OnKeyUp(e);
        }

        #endregion

        #region Paint Editor

        private bool Pressed
        {
            get { return MyPressed; }
            set { MyPressed = value; }
        }

        /// <summary>
        /// Stores the fold state only; it does not update Layer.Open or repaint.
        /// </summary>
        public bool Open
        {
            get { return MyOpen; }
            set { MyOpen = value; }
        }

        /// <summary>
        /// The menu button is a square based on the timeline item height, right-aligned with a
        /// 2-pixel margin and 1 pixel clear at the top and bottom.
        /// </summary>
        protected override void OnResize()
        {
            int Size = Art.TimelineItemHeight - 4;
            MyMenuButton.Bounds = new HCRectangle(Width - Size - 2, 1, Size, Height - 2);
        }

        /// <summary>
        /// Draws the background, then the borders, the fold arrow, the icon, the name and finally
        /// the drop indicators on top. Start tracks the next free x position. Layer.Lock selects
        /// the darker background and the locked text, while the row's own Lock decides whether the
        /// fold arrow is drawn and whether the icon is greyed.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            int Start = 0;

            if (Layer.Lock)
            {
                e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(210),
                    new HCRectangle(0, 0, Width, Height));
                if (Focused)
                {
                    Art.DrawRecButton(e.Graphics,
                        new HCRectangle(0, 0, Width, Height - 1), PushButtonState.Pressed);
                }
            }
            else
            {
                e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(170),
                    new HCRectangle(0, 0, Width, Height));
                if (Pressed)
                {
                    Art.DrawRecButton(e.Graphics,
                        new HCRectangle(0, 0, Width, Height - 1), PushButtonState.Pressed);

                }
                else if (Focused)
                {
                    Art.DrawRecButton(e.Graphics,
                        new HCRectangle(0, 0, Width, Height - 1), PushButtonState.Pressed);
                }
                else if (MyOver)
                {
                    Art.DrawRecButton(e.Graphics,
                        new HCRectangle(0, 0, Width, Height - 1), PushButtonState.Over);
                }
            }

            e.Graphics.DrawLine(ArtColors.BorderPen,
                0, Height - 1, Width, Height - 1);
            e.Graphics.DrawLine(ArtColors.BorderPen,
                Width - 1, 0, Width - 1, Height);

            HCImage Image = null;
            // Icon priority is lock, then hidden, then folder, so a locked and hidden layer shows
            // the lock.
            if (Layer.Lock)
            {
                Image = ImageManager.Get("Lock");
            }
            else if (Layer.Hidden)
            {
                Image = ImageManager.Get("Eye");
            }
            else
            {
                Image = ImageManager.Get("Folder");

            }


            // The fold arrow fills 90% of the row height: a solid down arrow when open and an
            // outlined right arrow when closed.
            if (!Lock)
            {
                HCRectangle FoldArrow = new HCRectangle(Start + 2,
                    (int)(Height * 0.05), (int)(Height * 0.9), (int)(Height * 0.9));

                if (Open)
                {
                    e.Graphics.FillPath(ArtColors.GetTextBrush(MyOver, MyPressed, false),
                        ArtSymbols.Get(Symbols.Down, FoldArrow));
                }
                else
                {
                    // The pen is created for each paint and disposed right after the path is
                    // drawn.
                    HCPen Pen = new HCPen(ArtColors.GetTextBrush(MyOver, MyPressed, false).Color, 1f);
                    e.Graphics.DrawPath(Pen, ArtSymbols.Get(Symbols.Right, FoldArrow));
                    Pen.Dispose();
                }
                Start += 4 + (int)(Height * 0.9);
            }

            if (Lock)
            {
                Art.DrawImageDisabled(e.Graphics, Image,
                new HCRectangle(Start, 1, Height - 3, Height - 3), .7f);
            }
            else
            {
                Art.DrawImageInCentre(e.Graphics, Image,
               new HCRectangle(Start, 1, Height - 3, Height - 3));
            }
            // Moves Start past the icon box so the name begins after it.
            Start += Height - 1;


            // Whether anything is drawn depends on the control's Text, but the string drawn is
            // Layer.Name; it is skipped while the rename box is showing.
            if (!String.IsNullOrEmpty(Text))
            {
                if (MyTextBox == null || !MyTextBox.Visible)
                {
                    HCRectangle TextBounds = new HCRectangle(Start, 0, Width - Start - Height, Height - 2);
                    if (Layer.Lock)
                    {
                        Art.DrawBoldTextInCenterLeft(e.Graphics, Layer.Name, Art.TextHeight * 0.9f,
                            ArtColors.GetTextBrush(false, false, true), TextBounds);
                    }
                    else
                    {
                        Art.DrawBoldTextInCenterLeft(e.Graphics, Layer.Name, Art.TextHeight * 0.9f,
                            ArtColors.GetTextBrush(MyOver || Focused, MyPressed, false), TextBounds);
                    }
                }
            }

            // The outline for sprite drops takes precedence over the insertion line.
            if (ShowDrop)
                e.Graphics.DrawRectangle(Art.DropPen, new HCRectangle(1, 1, Width - 4, Height - 4));
            else if (ShowInsertDrop)
            {
                if (MyDropBelow)
                    e.Graphics.DrawLine(Art.DropPen, 1, Height - 2, Width - 1, Height - 2);
                else
                    e.Graphics.DrawLine(Art.DropPen, 1, 0, Width - 1, 0);
            }


            base.OnRender(e);
        }

        /// <summary>
        /// Duplicate is offered only while a frame is selected; Delete and Rename are always
        /// offered.
        /// </summary>
        public KeyControlTypes AllowedKeyTypes
        {
            get
            {
                if (LocalChange.Get(MyMovie).SelectedFrame != null)
                    return KeyControlTypes.Delete | KeyControlTypes.Rename | KeyControlTypes.Duplicate;
                else
                    return KeyControlTypes.Delete | KeyControlTypes.Rename;
            }
        }

        public override bool OnDoubleClick()
        {
            RunShortcut("Rename");
            return true;
        }

        /// <summary>
        /// Runs the keyboard shortcuts with the same steps as the matching menu commands, except
        /// that delete arrives here as "Delete" rather than "DeleteLayer". It returns true only for
        /// ids it handled.
        /// </summary>
        public bool RunShortcut(string NewId)
        {
            HCForm Host = Controls.HostControl;
            Tools.WriteLine("Host " + Host + " " + NewId);

            if (NewId == null)
                return false;

            switch (NewId)
            {
                case "Duplicate":
                    Host.Rendering = false;
                    Layer Duplicate = LocalChange.Get(MyMovie).SelectedLayer.Duplicate(false);
                    LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene, 0, Duplicate);
                    MyMovie.CurrentScene.AddLayer(0, Duplicate);
                    LocalChange.Get(MyMovie).SelectedLayer = Duplicate;

                    MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
                    Host.Rendering = true;
                    return true;
                case "Rename":
                    StartRename();
                    return true;
                // Deletes the selected layer with an undo entry and picks the neighbouring layer
                // as the new selection, using the same index rules as the DeleteLayer menu
                // command.
                case "Delete":
                    Host.Rendering = false;
                    LocalChange.Get(MyMovie).Undo.RemoveItem(MyMovie.CurrentScene, Index, LocalChange.Get(MyMovie).SelectedLayer);
                    MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);

                    if (MyMovie.CurrentScene.LayerCount > Index + 1)
                    {
                        LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index];
                    }
                    else if (MyMovie.CurrentScene.LayerCount > 0)
                    {
                        if (Index == 0)
                        {
                            LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[0];
                        }
                        else
                        {
                            LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index - 1];
                        }
                    }
                    else
                    {
                        LocalChange.Get(MyMovie).SelectedLayer = null;
                    }
                    Host.Rendering = true;
                    return true;
            }
            return false;
        }
        #endregion
    }

}
