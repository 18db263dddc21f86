/*
 * Builds an animation editor tab in which four edit panels (timeline, library, movie canvas and
 * properties) sit inside one panel manager and are wired to a single movie editor. Toolbar
 * buttons, drop menus and sort menu items arrive as string ids at OnToolBarSelect, which maps them
 * to actions through a static dictionary built on first use: adding library items, undo and redo,
 * zoom, alignment and timeline moves. The shared editing state lives in the movie and in its
 * LocalChange record (current time, selected layer and frame, undo history). GlobalChange
 * notifications such as "Library", "MovieTime" and "MovieSelectedFrame" bring the panels back in
 * step after a change. Many edits set Rendering to false, refresh the library, select the new
 * item, show it in the property editor and then set Rendering back to true.
 */
namespace DalraNia.Controls {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using LordaNo;
    using LordaNo.Animation;
    using LordaNo.CustomValues;
    using LordaNo.Controls;
    using PeldeLia;
    using PeldeLia.Languages;
    using PeldeLia.Menus;
    using PeldeLia.Utilities;
    

    /// <summary>
    /// A tab hosted by MultiTabControl. It overrides OnToolBarSelect, SelectLibrary, Refresh,
    /// RunShortcut, OnResize and CurrentFolderName, so the surrounding window can route menu ids,
    /// shortcuts and resizes into this animator.
    /// </summary>
    internal class AnimatorTab : MultiTabControl {
        /// <summary>
        /// Holds the four edit panels and is the one control this tab adds to its own Controls
        /// collection. OnResize gives it the tab's full size.
        /// </summary>
        private PanelManager        MyPanelManager;
        private EditPanel           MyPanelTimeLine;
        private EditPanel           MyPanelLibrary;
        private EditPanel           MyPanelProperties;
        private EditPanel           MyPanelMovie;
        /// <summary>
        /// Ruler and scroller around the movie editor. Its horizontal and vertical values are kept
        /// proportional to the movie's ZoomX and ZoomY as a percentage of HorizontalMax and
        /// VerticalMax, both in MyScrollMovie_OnUserChanged and in SetSceneName.
        /// </summary>
        private RulerControl        MyScrollMovie;
        private TimelineScroll      MyScrollTimeLine;
        private PropertyTitle       MyPropertyTitle;
        private ScrollControl       MyScrollProperties;
        private ScrollControl       MyScrollLibrary;
        private MovieEditor         MyMovie;
        private PopupMenu           SortMenu, ScenesMenu;
        private PropertyEditor      MyProperties;
        private LibraryViewer       MyLibrary;
        /// <summary>
        /// Last horizontal offset reported by the timeline scroller. It is reused whenever the
        /// timeline panel header is redrawn for a new movie time, so the header stays aligned with
        /// the scrolled frames.
        /// </summary>
        private int                 TimelineScrollOffsetX;
        private PanelLabel          ZoomLabel;
        /// <summary>
        /// Property editor scroll positions, keyed by the ToString() text of the edited object. Two
        /// objects whose ToString() returns the same text share one saved position.
        /// </summary>
        private Dictionary<string, HCPoint> MyPropertyScrollPositions;

        /// <summary>
        /// Maps toolbar and menu ids to case numbers in OnToolBarSelect. It is static, so every
        /// AnimatorTab shares the one table, which is filled the first time a non-null id arrives.
        /// </summary>
        private static Dictionary<string, int> ToolBarIndex;
        #region " Constructors "

        /// <summary>
        /// The order of construction matters here. MyMovie is created before ZoomLabel reads
        /// MyMovie.Zoom, ZoomLabel exists before SetSceneName writes to it at the end, and
        /// MyProperties and MyPropertyTitle exist before the first SetPropertyObject call.
        /// </summary>
        public AnimatorTab() {
            MyPanelManager                  = new PanelManager(null);
            this.MyPanelTimeLine               = new EditPanel();
            this.MyPanelLibrary                = new EditPanel();
            this.MyPanelProperties              = new EditPanel();
            this.MyPanelMovie                 = new EditPanel();
            this.MyScrollMovie                 = new RulerControl();
            this.MyPropertyTitle            = new PropertyTitle();
            this.MyScrollProperties              = new ScrollControl();
            this.MyScrollLibrary              = new ScrollControl();
            this.SortMenu                    = new PopupMenu();
            this.ScenesMenu                  = new PopupMenu();
            this.MyProperties               = new PropertyEditor();
            this.MyPropertyScrollPositions       = new Dictionary<string, HCPoint > ();
            this.MyMovie                    = new MovieEditor();
            this.MyScrollTimeLine               = new TimelineScroll();
            // Timeline scroll events update TimelineScrollOffsetX and redraw the panel header, so
            // the header follows the scroller.
            this.MyScrollTimeLine.OnScroll += new VInt(MyScrollTimeLine_OnScroll);
            this.MyLibrary                  = new LibraryViewer(false);
            this.Controls.Add(this.MyPanelManager);
            // Hands the four panels to the manager, which lays them out. The panels are filled in
            // afterwards, by the assignments below.
            MyPanelManager.SetControls(MyPanelTimeLine, MyPanelLibrary, MyPanelMovie, MyPanelProperties);


            // MyPanelTimeLine
            MyPanelTimeLine.Control            = this.MyScrollTimeLine;
            // The button id "AddLayer" is later matched against ToolBarIndex: a press raises
            // OnSelect, MyPanelSelect forwards it to OnToolBarSelect, and that adds a layer.
            MyPanelTimeLine.AddButton("AddLayer", "~LayerHelp", ImageManager.Get("AddFolder"));
            MyPanelTimeLine.AddDropMenu("SceneList", "~Scenes", this.ScenesMenu);
            MyPanelTimeLine.OnSelect += new VString(MyPanelSelect);
            MyPanelTimeLine.OnTime += new VObjectInt(MyPanelTimeLine_OnTime);
            // Starts the header at scroll offset 0 and time 0, before any scroll or time event has
            // arrived.
            MyPanelTimeLine.ShowTimeline(0, 0);

            // MyPanelMovie
            MyPanelMovie.Control              = this.MyScrollMovie;
            MyPanelMovie.AddRepeatButton("ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"));
            ZoomLabel = MyPanelMovie.AddLabel(50);
            // Seeded from the editor's Zoom. SetSceneName, called at the end of the constructor,
            // overwrites this label with the movie's Zoom.
            ZoomLabel.Text = new LangText(MyMovie.Zoom.ToString() + "%");
            MyPanelMovie.AddRepeatButton("ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"));
            MyPanelMovie.OnSelect += new VString(MyPanelMovie_OnSelect);
            // MyPanelProperties
            MyPanelProperties.OnSelect += new VString(MyPanelMovie_OnSelect);
            MyPanelProperties.Control         = this.MyScrollProperties;
            MyPanelProperties.TitleControl    = this.MyPropertyTitle;
            MyPanelProperties.Text            = new LangText("~Properties");
            MyPanelProperties.AddButton("EditMovie", "~EditMovie", ImageManager.Get("Movie"));

            // MyPanelLibrary
            MyPanelLibrary.Control            = this.MyScrollLibrary;
            MyPanelLibrary.Text               = new LangText("~Library");
            MyPanelLibrary.AddButton("AddFolder", "~Folder", "~FolderHelp", ImageManager.Get("AddFolder"));
            MyPanelLibrary.AddButton("Import", "~Import", "~ImportHelp", ImageManager.Get("Import"));
            // Each sort item's id doubles as the toolbar id. All three map to case 81, which
            // stores the choice under "LibarySort" and re-sorts the library.
            SortMenu.AddItem(new HCMenuItem("~SortAlphabetically", "SortAlphabetically", null, new VObjectString(OnToolBarSelect)));
            SortMenu.AddItem(new HCMenuItem("~SortType", "SortType", null, new VObjectString(OnToolBarSelect)));
            SortMenu.AddItem(new HCMenuItem("~SortNone", "SortNone", null, new VObjectString(OnToolBarSelect)));
            MyPanelLibrary.AddMenu("Sort", "~SortHelp", ImageManager.Get("Sort"), this.SortMenu);
            // Puts the check mark on the sort item that matches the stored setting, so the menu
            // shows the saved choice before anything is clicked.
            UpdateSort();

            MyPanelLibrary.OnSelect += new VString(MyPanelSelect);

            MyMovie.OnMove += new VIntInt(MyMovie_OnMove);
            MyMovie.OnMoveScroll += new VIntIntInt(MyMovie_OnMoveScroll);

            // The library list scrolls vertically only; the properties scroller below gets both
            // bars.
            MyScrollLibrary.Bars                      = ScrollControlBars.Vertical;
            MyScrollLibrary.Control                   = MyLibrary;
            MyLibrary.OnAddSprite += new VObjectString(MyLibrary_OnAddSprite);
            MyLibrary.OnEditProperties += new VObjectString(SetPropertyObject);
            MyLibrary.OnEdit += new VObjectString(MyLibrary_OnEdit);
            MyLibrary.OnDelete += new VObject(MyLibrary_OnDelete);
            MyLibrary.OnInUse += new BoolObject(MyLibrary_OnInUse);

            // Keeps the movie canvas centred inside the ruler control when it is smaller than the
            // visible area.
            MyScrollMovie.AutoCenter          = true;
            MyScrollMovie.Control             = MyMovie;
            MyScrollMovie.OnUserChanged += new VObject(MyScrollMovie_OnUserChanged);
            this.MyScrollProperties.Bars                 = ScrollControlBars.Both;
            this.MyScrollProperties.Control              = this.MyProperties;
            // The property editor raises OnSetScroll to have its current scroll saved under the
            // edited object's key, and OnGetScroll to have it restored. This lets each object
            // reopen at the position it was left at.
            this.MyProperties.OnSetScroll += new VEmpty(MyProperties_OnSetScroll);
            this.MyProperties.OnGetScroll += new VEmpty(MyProperties_OnGetScroll);
            this.MyProperties.OnScriptEdit += new VObjectStringStringParse(MyProperties_OnScriptEdit);

            // The timeline and the movie editor share one Movie instance, so frame edits in either
            // view act on the same data.
            this.MyScrollTimeLine.TimeLine.Movie              = MyMovie.Movie;
            this.MyScrollTimeLine.OnEditSprite += new VSprite(MyScrollTimeLine_OnEditSprite);
            this.MyScrollTimeLine.OnEditFrame += new VEmpty(MyScrollTimeLine_OnEditFrame);
            this.MyScrollTimeLine.OnDropLibraryItem += new VObjectObject(MyScrollTimeLine_OnDropLibraryItem);
            this.MyScrollTimeLine.TimeLine.Refresh();

            // The property editor records its edits in the same undo history that the Undo and
            // Redo cases replay.
            this.MyProperties.SetUndoHistory(LocalChange.Get(MyMovie.Movie).Undo);
            this.MyProperties.OnCustomChoice += new StringArrayString(MyProperties_OnCustomChoice);
            // Starts with the movie itself in the property editor, the same fallback used whenever
            // nothing more specific is selected.
            SetPropertyObject(MyMovie.Movie, null);
            this.MyProperties.OnCustomEdit += new ObjectObject(this.MyProperties_OnCustomEdit);

            // Binds the viewer to the movie's library and then raises "Library" so listeners
            // rebuild their view of it.
            MyLibrary.Library = MyMovie.Movie.Library;
            MyLibrary.OnShow += new VNestItem(MyLibrary_OnShow);
            GlobalChange.ChangeItem("Library");
            GlobalChange.OnItemChanged += new VString(GlobalChange_OnItemChanged);
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);

            // Delete, duplicate and move requests from the canvas are forwarded to the timeline,
            // which owns the frame and sprite operations.
            MyMovie.OnDelete += new VEmpty(MyMovie_OnDelete);
            MyMovie.OnDuplicate += new VEmpty(MyMovie_OnDuplicate);
            MyMovie.OnTransform += new VEmpty(MyMovie_OnTransform);
            MyMovie.OnEdit += new VEmpty(MyMovie_OnEdit);
            MyMovie.OnEditMovie += new VEmpty(MyMovie_OnEditMovie);
            MyMovie.OnMoveSprite += new VString(MyMovie_OnMoveSprite);
            MyMovie.OnDropSprite += new VStringIntInt(MyMovie_OnDropSprite);
            // Fills the scene drop menu, the scene caption, the zoom label and the ruler positions
            // from the freshly created movie.
            SetSceneName();

        }

        /// <summary>
        /// The item name in Value2 is not used; only the library object is passed to CustomEdit.
        /// </summary>
        private void MyLibrary_OnEdit(object Value1, string Value2) {
            CustomEdit(Value1);
        }

        /// <summary>
        /// Turns a user scroll into a movie zoom percentage. A HorizontalValue of 300 with a
        /// HorizontalMax of 600 gives ZoomX = 100 × 300 / 600 = 50. With a maximum of 0, the double
        /// division yields NaN or infinity instead of throwing.
        /// </summary>
        private void MyScrollMovie_OnUserChanged(object Value) {
            MyMovie.Movie.ZoomX = 100d * ((double)MyScrollMovie.HorizontalValue / (double)MyScrollMovie.HorizontalMax);
            MyMovie.Movie.ZoomY = 100d * ((double)MyScrollMovie.VerticalValue / (double)MyScrollMovie.VerticalMax);
        }

        /// <summary>
        /// Reports the library folder currently open in the viewer. New items from the Add
        /// functions are placed in this folder.
        /// </summary>
        public override string CurrentFolderName {
            get { return MyLibrary.CurrentFolderName; }
        }


        private void MyProperties_OnScriptEdit(object NewOwner, string NewOwnerName, string NewEvent, TextBoxParseTypes ParseType) {
            ScriptEdit(NewOwner, NewOwnerName, NewEvent, ParseType);
        }


        private object MyProperties_OnCustomEdit(object Value) {
            return CustomEdit(Value);
        }


        private string[] MyProperties_OnCustomChoice(string Value1) {
            return CustomChoice(Value1);
        }

        /// <summary>
        /// Casts the editor's movie to Movie, so a movie object of another type makes this getter
        /// throw InvalidCastException.
        /// </summary>
        public Movie Movie {
            get { return (Movie)MyMovie.Movie; }
        }

        /// <summary>
        /// Sets the shared time first, so that ScrollToTime scrolls the timeline to the new
        /// position.
        /// </summary>
        private void MyPanelTimeLine_OnTime(object Value1, int Value2) {
            LocalChange.Get(MyMovie.Movie).Time = Value2;
            MyScrollTimeLine.ScrollToTime();
        }

        /// <summary>
        /// Stores the offset before redrawing, because a later "MovieTime" change redraws the
        /// header with this stored value.
        /// </summary>
        private void MyScrollTimeLine_OnScroll(int Value) {
            TimelineScrollOffsetX = Value;
            MyPanelTimeLine.ShowTimeline(TimelineScrollOffsetX, LocalChange.Get(MyMovie.Movie).Time);
        }

        /// <summary>
        /// Shows the movie in the property editor; this does the same as the "EditMovie" toolbar
        /// id.
        /// </summary>
        public void EditMovie() {
            SetPropertyObject(MyMovie.Movie, null);
        }

        /// <summary>
        /// Reads the stored id, using "SortNone" when the setting is absent, and checks the
        /// matching item while unchecking the others. A stored "SortType" leaves only that item
        /// checked.
        /// </summary>
        private void UpdateSort() {
            string ID = SoftwareSettings.GetString("LibarySort", "SortNone");
            for (int I = 0; I < SortMenu.Count; I++) {
                SortMenu[I].Checked = (SortMenu[I].Id == ID);
            }
        }

        /// <summary>
        /// Pushes scene and zoom state from the movie into the user interface. It is called after
        /// construction, loading, a new movie, a scene switch and an undo or redo that returns a
        /// movie or frame.
        /// </summary>
        public void SetSceneName() {
            MyPanelTimeLine.SubText = new LangText(MyMovie.Movie.CurrentScene.Name);
            MyPanelTimeLine.SubIcon = "Scene";
            ZoomLabel.Text = new LangText(MyMovie.Movie.Zoom.ToString() + "%");
            // This is the inverse of MyScrollMovie_OnUserChanged: a ZoomX of 50 with a
            // HorizontalMax of 600 gives a HorizontalValue of 300. Math.Round uses banker's
            // rounding by default, so a value of 2.5 becomes 2.
            MyScrollMovie.HorizontalValue = (int)Math.Round((MyMovie.Movie.ZoomX / 100d) * MyScrollMovie.HorizontalMax);
            MyScrollMovie.VerticalValue = (int)Math.Round((MyMovie.Movie.ZoomY / 100d) * MyScrollMovie.VerticalMax);
            // The menu is rebuilt from scratch, so scenes that were renamed, added or removed
            // appear correctly. The item id and the text are both the scene name, and the item of
            // every scene marked Chosen is checked.
            this.ScenesMenu.Clear();
            HCMenuItem Item;
            for (int I = 0; I < MyMovie.Movie.SceneCount; I++) {
                Item = new HCMenuItem(MyMovie.Movie[I].Name, MyMovie.Movie[I].Name, ImageManager.Get("Scene"), new VObjectString(OnSceneMenuPress));
                this.ScenesMenu.AddItem(Item);
                if (MyMovie.Movie[I].Chosen) {
                    Item.Checked = true;
                }
            }
        }

        /// <summary>
        /// Switches scenes by name. A name that matches no scene leaves every scene unchosen.
        /// </summary>
        private void OnSceneMenuPress(object Sender, string Value) {
            Rendering = false;
            // Every scene with the pressed name is marked Chosen and moved to time 0, and all
            // other scenes are cleared. If two scenes share a name, both end up chosen.
            for (int I = 0; I < MyMovie.Movie.SceneCount; I++) {
                if (MyMovie.Movie[I].Name == Value) {
                    MyMovie.Movie[I].Chosen = true;
                    MyMovie.Movie.MoveToTime(0, MyMovie.Movie[I]);
                } else {
                    MyMovie.Movie[I].Chosen = false;
                }
            }

            // Clears the selected frame and layer so that neither stays selected across the scene
            // switch.
            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
            LocalChange.Get(MyMovie.Movie).SelectedLayer = null;
            // Announces the new current scene to GlobalChange listeners before this tab refreshes
            // its own caption and menu.
            GlobalChange.ChangeValue(MyMovie.Movie.CurrentScene, "CurrentScene");
            SetSceneName();
            Invalidate();
            Rendering = true;
        }

        private void MyMovie_OnEditMovie() {
            SetPropertyObject(MyMovie.Movie, null);
        }

        /// <summary>
        /// The drop position in Value1 is not used. The item is resolved to its library name and
        /// added through MyLibrary_OnAddSprite, which places it at the centre of the visible
        /// canvas.
        /// </summary>
        private void MyScrollTimeLine_OnDropLibraryItem(object Value1, object Value2) {
            string ItemName = MyMovie.Movie.Library.GetName((ILibraryItem)Value2);
            MyLibrary_OnAddSprite(null, ItemName);
        }

        /// <summary>
        /// Asks the movie whether any sprite refers to the item, passing false as the second
        /// argument to InUse. The library viewer uses the answer through its OnInUse callback.
        /// </summary>
        private bool MyLibrary_OnInUse(object Value) {
            ILibraryItem Item = (ILibraryItem)Value;
            return MyMovie.Movie.InUse(Item, false);
        }


        /// <summary>
        /// Restores the scroll position saved for the object now being edited. A null object, or
        /// one with no saved key, scrolls to 0,0.
        /// </summary>
        private void MyProperties_OnGetScroll() {
            if (MyProperties.GetObject() == null) {
                MyScrollProperties.HorizontalValue = 0;
                MyScrollProperties.VerticalValue = 0;
            } else {
                string Key = MyProperties.GetObject().ToString();
                if (MyPropertyScrollPositions.ContainsKey(Key)) {
                    HCPoint Value = MyPropertyScrollPositions[Key];
                    MyScrollProperties.HorizontalValue = Value.X;
                    MyScrollProperties.VerticalValue = Value.Y;
                } else {
                    MyScrollProperties.HorizontalValue = 0;
                    MyScrollProperties.VerticalValue = 0;
                }
            }
        }

        /// <summary>
        /// Saves the current scroll under the edited object's ToString() text, adding the key the
        /// first time and overwriting it afterwards. Nothing is stored when no object is being
        /// edited.
        /// </summary>
        private void MyProperties_OnSetScroll() {
            if (MyProperties.GetObject() != null) {
                string Key = MyProperties.GetObject().ToString();
                HCPoint Value = new HCPoint(MyScrollProperties.HorizontalValue, MyScrollProperties.VerticalValue);
                if (!MyPropertyScrollPositions.ContainsKey(Key)) {
                    MyPropertyScrollPositions.Add(Key, Value);
                } else {
                    MyPropertyScrollPositions[Key] = Value;
                }

            }
        }

        /// <summary>
        /// Shows the library item behind the sprite, keyed by its ItemName. If the name is no
        /// longer in the library, the movie is shown instead.
        /// </summary>
        private void MyScrollTimeLine_OnEditSprite(Sprite NewSprite) {
            ILibraryItem Value = MyMovie.Movie.Library[NewSprite.ItemName];
            if (Value != null) {
                SetPropertyObject(Value, NewSprite.ItemName);
            } else {
                SetPropertyObject(MyMovie.Movie, null);
            }
        }

        /// <summary>
        /// Shows the selected frame, using its Time as the title id, or the movie when no frame is
        /// selected.
        /// </summary>
        private void MyScrollTimeLine_OnEditFrame() {
            if (LocalChange.Get(MyMovie.Movie).SelectedFrame == null) {
                SetPropertyObject(MyMovie.Movie, null);
            } else {
                SetPropertyObject(LocalChange.Get(MyMovie.Movie).SelectedFrame, LocalChange.Get(MyMovie.Movie).SelectedFrame.Time.ToString());
            }
        }

        /// <summary>
        /// Passes canvas scroll requests straight to the ruler, which owns the scroll bars.
        /// </summary>
        private void MyMovie_OnMoveScroll(int Value1, int Value2, int Value3) {
            MyScrollMovie.MoveScroll(Value1, Value2, Value3);
        }

        private void MyMovie_OnMove(int Value1, int Value2) {
            MyScrollMovie.MovePointer(Value1, Value2);
        }

        /// <summary>
        /// Forwards the button id so that panel buttons and menu items share one dispatcher.
        /// </summary>
        private void MyPanelMovie_OnSelect(string Value1) {
            OnToolBarSelect(null, Value1);
        }

        /// <summary>
        /// A sprite dropped on the canvas is added at the drop coordinates reported by the editor,
        /// unlike a library add, which uses the view centre.
        /// </summary>
        private void MyMovie_OnDropSprite(string Value1, int Value2, int Value3) {
            AddToTimeline(Value1, Value2, Value3);
        }

        /// <summary>
        /// Scrolls the library list so the bounds of the given item are visible.
        /// </summary>
        private void MyLibrary_OnShow(NestItem Item) {
            MyScrollLibrary.ShowBox(Item.Bounds);
        }

        private void MyPanelSelect(string Value1) {
            OnToolBarSelect(null, Value1);
        }

        /// <summary>
        /// Acts as a two-step toggle. The first edit of a selected frame shows its library item;
        /// once that item is already in the property editor, the next edit shows the frame itself.
        /// If the item's name is not found in the library, the property editor is left unchanged.
        /// </summary>
        private void MyMovie_OnEdit() {
            if (LocalChange.Get(MyMovie.Movie).SelectedFrame == null) {
                SetPropertyObject(MyMovie.Movie, null);
            } else {
                ILibraryItem Item = MyMovie.Movie.Library[LocalChange.Get(MyMovie.Movie).SelectedFrame.Parent.ItemName];
                if (Item != null) {
                    // Compares by reference: the frame is shown only when the very same library
                    // object is already the one being edited.
                    if (MyProperties.GetObject() != Item) {
                        SetPropertyObject(Item, LocalChange.Get(MyMovie.Movie).SelectedFrame.Parent.ItemName);
                    } else {
                        SetPropertyObject(LocalChange.Get(MyMovie.Movie).SelectedFrame, LocalChange.Get(MyMovie.Movie).SelectedFrame.Time.ToString());
                    }
                }
            }
        }

        private void MyMovie_OnMoveSprite(string Value1) {
            MyScrollTimeLine.TimeLine.MoveSprite(Value1);
        }

        private void MyMovie_OnDelete() {
            MyScrollTimeLine.TimeLine.DeleteFrame();
        }

        private void MyMovie_OnTransform() {
            this.Transform();
        }

        private void MyMovie_OnDuplicate() {
            MyScrollTimeLine.TimeLine.Duplicate();
        }

        /// <summary>
        /// Points the property editor and its title bar at Value1, with NewId as the title id.
        /// SetObject runs only when Value1 is a different reference, but the title is rebuilt on
        /// every call. Callers that pass null first and then the movie use this to force a reload
        /// of the same movie object.
        /// </summary>
        public void SetPropertyObject(object Value1, string NewId) {
            Rendering = false;
            if (MyProperties.GetObject() != Value1) {
                MyProperties.SetObject(Value1, NewId, MyMovie.Movie.Library);
            }
            if (Value1 == null) {
                MyPropertyTitle.Name = new LangText();
                MyPropertyTitle.Id = null;
                MyPropertyTitle.Image = null;
            } else {
                MyPropertyTitle.Id = NewId;
                // Editable objects supply their own image and name.
                if (Value1 is IEditableObject) {
                    MyPropertyTitle.Image = ((IEditableObject)Value1).GetEditorImage();
                    MyPropertyTitle.Name = ((IEditableObject)Value1).GetEditorName();
                } else {
                    // Any other object is titled by the language key "~" plus its class name, so
                    // an object of class Layer gets "~Layer", and it has no image.
                    MyPropertyTitle.Name = new LangText("~" + Value1.GetType().Name);
                    MyPropertyTitle.Image = null;
                }
            }
            MyPropertyTitle.Invalidate();
            Rendering = true;
        }

        /// <summary>
        /// If the deleted library item is the one being edited, the movie takes its place, so the
        /// property editor does not go on showing a removed item.
        /// </summary>
        private void MyLibrary_OnDelete(object Value) {
            if (MyProperties.GetObject() == Value) {
                SetPropertyObject(MyMovie.Movie, null);
            }
        }

        /// <summary>
        /// Reacts to a change of a single object's value. A change to the selected frame redraws
        /// its selection box and title, and guide changes move the guide markers on the ruler.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, string Value2) {
            ITimelineFrame Value = LocalChange.Get(MyMovie.Movie).SelectedFrame;
            if ((Value1 != null) && (Value1 == Value)) {
                // Hidden frames and script frames get an empty selection box, so no handles are
                // shown for them.
                if (Value == null || Value.Hidden || Value.IsScript) {
                    MyScrollMovie.MoveSelected(new HCRectangleD(0, 0, 0, 0));
                } else {
                    // The frame's X and Y are used as its centre, and its zoom multiplied by 100
                    // as its size. X = 200 with ZoomX = 1.5 gives a left edge of 200 − 75 = 125
                    // and a width of 150.
                    MyScrollMovie.MoveSelected(new HCRectangleD((float)(Value.X - (Value.ZoomX * 50)), (float)(Value.Y - (Value.ZoomY * 50)), (float)Value.ZoomX * 100f, (float)Value.ZoomY * 100f));
                }
                // SetObject is skipped because the object is unchanged, but the title id is
                // refreshed with the frame's Time.
                if (MyProperties.GetObject() == Value1) {
                    SetPropertyObject(Value1, ((ITimelineFrame)Value1).Time.ToString());
                }
            } else if (Value1 is LordaNo.CustomValues.Guide) {
                Guide G = (LordaNo.CustomValues.Guide)Value1;
                MyScrollMovie.MoveGuide(G);
            } else if (Value1 is GuideDrag) {
                GuideDrag G = (GuideDrag)Value1;
                MyScrollMovie.MoveGuide(G);
            }
        }



        /// <summary>
        /// Handles three keys; any other item name is ignored here.
        /// </summary>
        private void GlobalChange_OnItemChanged(string Value1) {
            switch (Value1) {
                case "Library":
                    MyLibrary.Refresh();
                    break;
                // Redraws the header at the stored scroll offset, with the new current time.
                case "MovieTime":
                    MyPanelTimeLine.ShowTimeline(TimelineScrollOffsetX, LocalChange.Get(MyMovie.Movie).Time);
                    break;
                // A missing or hidden selected frame falls back to the movie and an empty
                // selection box. A visible frame is shown with its Time as id and boxed with the
                // same centre-and-size arithmetic as in GlobalChange_OnValueChanged.
                case "MovieSelectedFrame":
                    ITimelineFrame Value = LocalChange.Get(MyMovie.Movie).SelectedFrame;
                    if (Value == null || Value.Hidden) {
                        SetPropertyObject(MyMovie.Movie, null);
                        MyScrollMovie.MoveSelected(new HCRectangleD(0, 0, 0, 0));
                    } else {
                        SetPropertyObject(Value, Value.Time.ToString());
                        MyScrollMovie.MoveSelected(new HCRectangleD((float)(Value.X - (Value.ZoomX * 50)), (float)(Value.Y - (Value.ZoomY * 50)), (float)Value.ZoomX * 100f, (float)Value.ZoomY * 100f));
                    }
                    break;
            }
        }

        /// <summary>
        /// Converts the centre of the visible canvas into movie coordinates by removing half the
        /// border and undoing the zoom. A HorizontalCenter of 500 with a Border of 200 at 50% zoom
        /// gives (500 − 100) × 2 = 800. The int cast truncates toward zero.
        /// </summary>
        private void MyLibrary_OnAddSprite(object Value1, string Value2) {
            int X = (int)((MyScrollMovie.HorizontalCenter - (MyMovie.Border / 2)) * (100f / MyMovie.Zoom));
            int Y = (int)((MyScrollMovie.VerticalCenter - (MyMovie.Border / 2)) * (100f / MyMovie.Zoom));
            AddToTimeline(Value2, X, Y);
        }

        /// <summary>
        /// Places a library item on the timeline as a new sprite with a single visible frame at the
        /// current time. It picks or creates a layer, sizes the frame from the item's default size,
        /// snaps it to the grid when asked, and records the addition for undo.
        /// </summary>
        private void AddToTimeline(string NewName, int X, int Y) {
            Rendering = false;
            Scene S = MyMovie.Movie.CurrentScene;
            Layer L = LocalChange.Get(MyMovie.Movie).SelectedLayer;
            // With no selected layer, or a locked one, the loop keeps going after a match, so it
            // ends on the last unlocked layer. With layers 0 unlocked, 1 locked and 2 unlocked,
            // layer 2 is chosen and becomes the selected layer.
            if (L == null || L.Lock) {
                for (int I = 0; I < S.LayerCount; I++) {
                    if (!S[I].Lock) {
                        LocalChange.Get(MyMovie.Movie).SelectedLayer = S[I];
                        L = LocalChange.Get(MyMovie.Movie).SelectedLayer;
                    }
                }
                // When no layer was selected and none is unlocked, a layer is added and the layer
                // at index 0 of the scene is selected.
                if (L == null) {
                    MyMovie.AddLayer();
                    LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                    LocalChange.Get(MyMovie.Movie).SelectedLayer = S[0];
                    L = LocalChange.Get(MyMovie.Movie).SelectedLayer;
                }
            }
            // The sprite refers to its library item by name only; the sprite and its frame are
            // created before they are attached to the layer.
            Sprite T = new Sprite(L);
            T.ItemName = NewName;

            Frame F = new Frame(T);
            // The frame starts at the current timeline time, at X and Y, and visible.
            F.Time = LocalChange.Get(MyMovie.Movie).Time;
            F.X = X;
            F.Y = Y;
            F.Visible = true;
            ILibraryItem Value = MyMovie.Movie.Library[T.ItemName];
            // The unit that turns a pixel size into a zoom factor is 100. With snapping on, it
            // becomes the grid size times the rounded ratio of 100 to that grid size, so with a
            // grid of 25 it stays 25 × 4 = 100.
            double GridSize = 100f;
            if (MyMovie.Movie.SnapToGrid) {
              GridSize = MyMovie.Movie.GridSize * Tools.RoundDouble(GridSize / MyMovie.Movie.GridSize);
            }
            int NX = 0;
            int NY = 0;
            if (Value != null) {
                F.ZoomX = Value.DefaultSize.Width / GridSize;
                F.ZoomY = Value.DefaultSize.Height / GridSize;
                // NX and NY are half the item's default size, taken modulo the grid size. With a
                // grid of 30 and a width of 200, NX is 100 % 30 = 10.
                NX = (Value.DefaultSize.Width / 2) % MyMovie.Movie.GridSize;
                NY = (Value.DefaultSize.Height / 2) % MyMovie.Movie.GridSize;
            } else {
                // Without a library item, the frame is sized as a 100-unit square and offset by 50
                // modulo the grid.
                F.ZoomX = 100 / GridSize;
                F.ZoomY = 100 / GridSize;
                NX = (50) % MyMovie.Movie.GridSize;
                NY = (50) % MyMovie.Movie.GridSize;
            }
            // Snaps the centre to the grid and then shifts it by NX and NY. With a grid of 30, a
            // snapped X of 300 becomes 310, and 310 − 100, half the 200 width to the left, gives
            // 210, again a multiple of 30.
            if (MyMovie.Movie.SnapToGrid) {
              F.X = MyMovie.Movie.GridSize * Tools.RoundDouble(F.X / MyMovie.Movie.GridSize);
              F.Y = MyMovie.Movie.GridSize * Tools.RoundDouble(F.Y / MyMovie.Movie.GridSize);
              F.X += NX;
              F.Y += NY;
            }
            // The frame is added to the sprite, the sprite to the layer, and then the sprite is
            // sorted.
            T.AddFrame(F);
            L.AddSprite(T);
            T.Sort();
            // Records the sprite added to layer L in the undo history before it becomes the
            // selected frame, and marks the document unsaved.
            LocalChange.Get(MyMovie.Movie).Undo.AddItem(L, 0, T);
            LocalChange.Get(MyMovie.Movie).SelectedFrame = F;
            LocalChange.Saved = false;
            MyMovie.Focus();
            Rendering = true;
        }

        /// <summary>
        /// Resets the editor to an empty movie: one layer, time 0, that layer selected, the
        /// timeline at its start and the ruler centred. The undo history is cleared last, so the
        /// setup steps cannot be undone.
        /// </summary>
        public void NewMovie() {
            MyMovie.Clear();
            LocalChange.Saved = false;
            LocalChange.Get(MyMovie.Movie).Time = 0;
            MyMovie.AddLayer();
            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
            LocalChange.Get(MyMovie.Movie).SelectedLayer = MyMovie.Movie.CurrentScene[0];
            MyMovie.Movie.Reset();
            MyScrollTimeLine.GoToBeginning();
            MyScrollTimeLine.TimeLine.Refresh();
            // Centres the canvas scroll; integer division makes a HorizontalMax of 601 give 300.
            MyScrollMovie.HorizontalValue = MyScrollMovie.HorizontalMax / 2;
            MyScrollMovie.VerticalValue = MyScrollMovie.VerticalMax / 2;
            GlobalChange.ChangeItem("Library");
            // Passing null first makes the next call see a changed object, so SetObject reloads
            // the movie even if the same instance was already shown.
            SetPropertyObject(null, null);
            SetPropertyObject(MyMovie.Movie, null);
            // Cleared after AddLayer and Reset so the new movie starts with nothing to undo.
            LocalChange.Get(MyMovie.Movie).Undo.Clear();
            SetSceneName();
            Tools.Track(Tools.PlatformCode + "New");
        }

        /// <summary>
        /// Dispatches a toolbar or menu id. A null id, or one missing from ToolBarIndex, does
        /// nothing.
        /// </summary>
        public override void OnToolBarSelect(object Value1, string NewId) {
            // Any exception from a command is caught and reported through Tools.TrackError as
            // "MainMenu", the exception text and the id, so a failed command does not leave this
            // method.
            try {
            if (NewId != null) {
                    #region " Generated "
                    // Filled once and kept in a static field. Its capacity of 87 matches the
                    // number of keys: 85 case numbers, one of which is shared by three sort ids.
                    // Adding a duplicate key would throw, so each id appears exactly once.
                    if (ToolBarIndex == null) {
                        ToolBarIndex = new Dictionary<string, int>(87);
                        ToolBarIndex.Add("EditMovie", 0);
                        ToolBarIndex.Add("Import", 1);
                        ToolBarIndex.Add("Undo", 2);
                        ToolBarIndex.Add("Redo", 3);
                        ToolBarIndex.Add("AddRightTriangle", 4);
                        ToolBarIndex.Add("AddStar", 5);
                        ToolBarIndex.Add("AddSegment", 6);
                        ToolBarIndex.Add("AddDonut", 7);
                        ToolBarIndex.Add("AddDonutSegment", 8);
                        ToolBarIndex.Add("AddArrow", 9);
                        ToolBarIndex.Add("AddPlus", 10);
                        ToolBarIndex.Add("AddDiamond", 11);
                        ToolBarIndex.Add("AddRegularShape", 12);
                        ToolBarIndex.Add("AddRegularBorder", 13);
                        ToolBarIndex.Add("AddStamp", 14);
                        ToolBarIndex.Add("AddTear", 15);
                        ToolBarIndex.Add("ZoomPlus", 16);
                        ToolBarIndex.Add("ZoomMinus", 17);
                        ToolBarIndex.Add("TimelineZoomPlus", 18);
                        ToolBarIndex.Add("TimelineZoomMinus", 19);
                        ToolBarIndex.Add("Drawing", 20);
                        ToolBarIndex.Add("AddLayer", 21);
                        ToolBarIndex.Add("AddImage", 22);
                        ToolBarIndex.Add("AddGIF", 23);
                        ToolBarIndex.Add("AddCursor", 24);
                        ToolBarIndex.Add("AddSound", 25);
                        ToolBarIndex.Add("AddOgg", 26);
                        ToolBarIndex.Add("AddSoundLink", 27);
                        ToolBarIndex.Add("AddTriangle", 28);
                        ToolBarIndex.Add("AddText", 29);
                        ToolBarIndex.Add("AddTextBox", 30);
                        ToolBarIndex.Add("AddInputText", 31);
                        ToolBarIndex.Add("AddInputSelect", 32);
                        ToolBarIndex.Add("AddInputCheckbox", 33);
                        ToolBarIndex.Add("AddInputOption", 34);
                        ToolBarIndex.Add("AddInputMultilineText", 35);
                        ToolBarIndex.Add("AddTimeline", 36);
                        ToolBarIndex.Add("AddInputPassword", 37);
                        ToolBarIndex.Add("AddInputHidden", 38);
                        ToolBarIndex.Add("AddLink", 39);
                        ToolBarIndex.Add("AddRectangle", 40);
                        ToolBarIndex.Add("AddRoundRectangle", 41);
                        ToolBarIndex.Add("AddLine", 42);
                        ToolBarIndex.Add("AddCircle", 43);
                        ToolBarIndex.Add("AddHotSpot", 44);
                        ToolBarIndex.Add("AddButton", 45);
                        ToolBarIndex.Add("AddToggleButton", 46);
                        ToolBarIndex.Add("AddYouTube", 47);
                        ToolBarIndex.Add("AddVimeo", 48);
                        ToolBarIndex.Add("AddImageViewer", 49);
                        ToolBarIndex.Add("AddImageSequence", 50);
                        ToolBarIndex.Add("AddImageGrid", 51);
                        ToolBarIndex.Add("AddPage", 52);
                        ToolBarIndex.Add("AddHTML", 53);
                        ToolBarIndex.Add("AddVideo", 54);
                        ToolBarIndex.Add("AddFolder", 55);
                        ToolBarIndex.Add("Grid", 56);
                        ToolBarIndex.Add("Guides", 57);
                        ToolBarIndex.Add("ClearGuides", 58);
                        ToolBarIndex.Add("Transform", 59);
                        ToolBarIndex.Add("TimelineEnd", 60);
                        ToolBarIndex.Add("TimelineStart", 61);
                        ToolBarIndex.Add("TimelineForward", 62);
                        ToolBarIndex.Add("TimelineBackward", 63);
                        ToolBarIndex.Add("AlignTops", 64);
                        ToolBarIndex.Add("AlignLefts", 65);
                        ToolBarIndex.Add("AlignRights", 66);
                        ToolBarIndex.Add("AlignBottoms", 67);
                        ToolBarIndex.Add("AlignVCenters", 68);
                        ToolBarIndex.Add("AlignHCenters", 69);
                        ToolBarIndex.Add("AlignHeights", 70);
                        ToolBarIndex.Add("AlignWidths", 71);
                        ToolBarIndex.Add("AlignSize", 72);
                        ToolBarIndex.Add("AlignSpaceH", 73);
                        ToolBarIndex.Add("AlignSpaceV", 74);
                        ToolBarIndex.Add("AlignSpaceCentersH", 75);
                        ToolBarIndex.Add("AlignSpaceCentersV", 76);
                        ToolBarIndex.Add("AlignCenterH", 77);
                        ToolBarIndex.Add("AlignCenterV", 78);
                        ToolBarIndex.Add("SelectNone", 79);
                        ToolBarIndex.Add("SelectAll", 80);
                        ToolBarIndex.Add("SortNone", 81);
                        // All three sort ids share case 81, which reads the id itself to know
                        // which sort to store.
                        ToolBarIndex.Add("SortType", 81);
                        ToolBarIndex.Add("SortAlphabetically", 81);
                        ToolBarIndex.Add("CSSFile", 82);
                        ToolBarIndex.Add("XMLFile", 83);
                        ToolBarIndex.Add("ScriptFile", 84);
                    }
                    int Index;
                    // TryGetValue leaves unknown ids unhandled, without an exception.
                    if (ToolBarIndex.TryGetValue(NewId, out Index)) {
                        switch (Index) {
                            case 0 :
                                SetPropertyObject(MyMovie.Movie, null);
                                break;
                            case 1 :
                                Import();
                                break;
                            // Undo: RunUndo may return an object array, and its first element is
                            // then used as the result. An empty array stays an array and matches
                            // none of the branches below.
                            case 2 :
                              Rendering = false;
                              object R = LocalChange.Get(MyMovie.Movie).Undo.RunUndo();
                              if (R is object[]) {
                                if (((object[])R).Length > 0) {
                                  R = ((object[])R)[0];
                                }
                              }
                              // A Movie or frame result refreshes the scene user interface and the
                              // property editor. A frame is selected again only when it is neither
                              // locked nor hidden; otherwise the selection is cleared.
                              if (R is Movie || R is ITimelineFrame) {
                                SetSceneName();
                                SetPropertyObject(R, null);
                                if (R is ITimelineFrame) {
                                  if (!((ITimelineFrame)R).Locked && !((ITimelineFrame)R).Hidden) {
                                    LocalChange.Get(MyMovie.Movie).SelectedFrame = (ITimelineFrame)R;
                                  } else { LocalChange.Get(MyMovie.Movie).SelectedFrame = null; }
                                } else { LocalChange.Get(MyMovie.Movie).SelectedFrame = null; }
                              } else if (R is Layer) {
                                // For a Layer, Sprite or FrameScripts result, the editor picks the
                                // frame to select through SelectNextFrame.
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Layer)R);
                              } else if (R is Sprite) {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Sprite)R);
                              } else if (R is FrameScripts) {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((FrameScripts)R);
                              }
                              MyMovie.Refresh();
                              Invalidate();
                              Rendering = true;
                              break;
                            // Redo mirrors undo and reads RunRedo's result the same way. The
                            // branches checked are Movie or frame, Sprite and FrameScripts.
                            case 3 :
                              Rendering = false;
                              object Re = LocalChange.Get(MyMovie.Movie).Undo.RunRedo();
                              if (Re is object[]) {
                                if (((object[])Re).Length > 0) {
                                  Re = ((object[])Re)[0];
                                }
                              }
                              if (Re is Movie || Re is ITimelineFrame) {
                                SetSceneName();
                                SetPropertyObject(Re, null);
                                if (Re is ITimelineFrame) {
                                  if (!((ITimelineFrame)Re).Locked && !((ITimelineFrame)Re).Hidden) {
                                    LocalChange.Get(MyMovie.Movie).SelectedFrame = (ITimelineFrame)Re;
                                  } else { LocalChange.Get(MyMovie.Movie).SelectedFrame = null; }
                                } else { LocalChange.Get(MyMovie.Movie).SelectedFrame = null; }
                              } else if (Re is Sprite) {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Sprite)Re);
                              } else if (Re is FrameScripts) {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((FrameScripts)Re);
                              }
                              MyMovie.Refresh();
                              Invalidate();
                              Rendering = true;
                              break;
                            case 4 :
                              AddShape(new RightTriangle());
                              break;
                            case 5 :
                              AddShape(new Star());
                              break;
                            case 6 :
                              AddShape(new Segment());
                              break;
                            case 7 :
                              AddShape(new Donut());
                              break;
                            case 8 :
                              AddShape(new DonutSegment());
                              break;
                            case 9 :
                              AddShape(new Arrow());
                              break;
                            case 10 :
                              AddShape(new Plus());
                              break;
                            case 11 :
                              AddShape(new Diamond());
                              break;
                            case 12 :
                              AddShape(new RegularShape());
                              break;
                            case 13 :
                              AddShape(new RegularBorder());
                              break;
                            case 14 :
                              AddShape(new Stamp());
                              break;
                            case 15 :
                              AddShape(new Tear());
                              break;
                            // The canvas zooms in steps of 10 up to 400: at 390 one press gives
                            // 400, and further presses do nothing. Zoom out, the next case, stops
                            // once the zoom is no longer above 20.
                            case 16 :
                              if (MyMovie.Zoom < 400) {
                                Rendering = false;
                                MyMovie.Zoom = MyMovie.Zoom + 10;
                                MyScrollMovie.Invalidate();
                                Rendering = true;
                                ZoomLabel.Text = new LangText(MyMovie.Zoom.ToString() + "%");
                              }
                              break;
                            case 17 :
                              if (MyMovie.Zoom > 20) {
                                Rendering = false;
                                MyMovie.Zoom = MyMovie.Zoom - 10;
                                MyScrollMovie.Invalidate();
                                Rendering = true;
                                ZoomLabel.Text = new LangText(MyMovie.Zoom.ToString() + "%");
                              }
                              break;
                            // The timeline zooms in steps of 2 between 2 and 16, and the panel's
                            // FrameZoom is set to match so the header lines up with the frames.
                            case 18 :
                              if (MyScrollTimeLine.Zoom < 16) {
                                Rendering = false;
                                MyScrollTimeLine.Zoom = MyScrollTimeLine.Zoom + 2;
                                MyPanelTimeLine.FrameZoom = MyScrollTimeLine.Zoom;
                                Rendering = true;
                              }
                              break;
                            case 19 :
                              if (MyScrollTimeLine.Zoom > 2) {
                                Rendering = false;
                                MyScrollTimeLine.Zoom = MyScrollTimeLine.Zoom - 2;
                                MyPanelTimeLine.FrameZoom = MyScrollTimeLine.Zoom;
                                Rendering = true;
                              }
                              break;
                            // Creates a drawing holding one layer named with the localized "Shape"
                            // text plus "1", under a name the library supplies.
                            case 20 :
                              string NewName = MyMovie.Movie.Library.GetNewDrawingName();
                              LordaNo.VectorDrawing.DrawingData Data = new LordaNo.VectorDrawing.DrawingData(MyMovie.Movie);
                              LordaNo.VectorDrawing.DrawingLayer DL = new LordaNo.VectorDrawing.DrawingLayer();
                              DL.Name = Lang.Get("Shape") + "1";
                              DL.Refresh();
                              Data.Add(DL);
                              AddDrawing(Data, NewName);
                              break;
                            // The new layer becomes the selected layer, and the timeline selects
                            // it as well.
                            case 21 :
                              Layer NewLayer = MyMovie.AddLayer();
                              LocalChange.Get(MyMovie.Movie).SelectedLayer = NewLayer;
                              MyScrollTimeLine.SelectLayer(NewLayer, true);
                              break;
                            case 22 :
                              AddImage();
                              break;
                            case 23 :
                              AddGIF();
                              break;
                            case 24 :
                              AddCursor();
                              break;
                            case 25 :
                              AddSound();
                              break;
                            case 26 :
                              AddOgg();
                              break;
                            case 27 :
                              AddSoundLink();
                              break;
                            case 28 :
                              AddShape(new Triangle());
                              break;
                            case 29 :
                              AddText();
                              break;
                            case 30 :
                              AddTextBox();
                              break;
                            case 31 :
                              AddInputText();
                              break;
                            case 32 :
                              AddInputSelect();
                              break;
                            case 33 :
                              AddInputCheckbox();
                              break;
                            case 34 :
                              AddInputOption();
                              break;
                            case 35 :
                              AddInputMultilineText();
                              break;
                            case 36 :
                              AddTimeline();
                              break;
                            case 37 :
                              AddInputPassword();
                              break;
                            case 38 :
                              AddInputHidden();
                              break;
                            case 39 :
                              AddLink();
                              break;
                            case 40 :
                              AddBox();
                              break;
                            case 41 :
                              AddRoundBox();
                              break;
                            case 42 :
                              AddLine();
                              break;
                            case 43 :
                              AddShape(new Circle());
                              break;
                            case 44 :
                              AddHotSpot();
                              break;
                            case 45 :
                              AddButton();
                              break;
                            case 46 :
                              AddToggleButton();
                              break;
                            case 47 :
                              AddYouTube();
                              break;
                            case 48 :
                              AddVimeo();
                              break;
                            case 49 :
                              AddImageViewer();
                              break;
                            case 50 :
                              AddImageSequence();
                              break;
                            case 51 :
                              AddImageGrid();
                              break;
                            case 52 :
                              AddPage();
                              break;
                            case 53 :
                              AddHTML();
                              break;
                            case 54 :
                              AddVideo();
                              break;
                            // A new folder is selected with rename enabled once "Library" has
                            // refreshed the viewer, and the document is marked unsaved.
                            case 55 :
                              LibraryFolder NewFolder = MyMovie.Movie.Library.AddFolder();
                              Rendering = false;
                              GlobalChange.ChangeItem("Library");
                              MyLibrary.Select(NewFolder, true);
                              LocalChange.Saved = false;
                              Rendering = true;
                              break;
                            // The grid and guide dialogs are modal and owned by this tab's form.
                            case 56 :
                              Forms.MovieGridForm Z = DalraNia.Forms.MovieGridForm.Create(MyMovie.Movie);
                              Z.ShowDialog(FindForm());
                              break;
                            case 57 :
                              Forms.GuideForm D = DalraNia.Forms.GuideForm.Create(MyMovie.Movie);
                              D.ShowDialog(FindForm());
                              break;
                            case 58 :
                              MyMovie.Movie.CurrentScene.ClearGuides();
                              break;
                            case 59 :
                              Transform();
                              break;
                            case 60 :
                              MyScrollTimeLine.GoToEnd();
                              break;
                            case 61 :
                              MyScrollTimeLine.GoToStart();
                              break;
                            case 62 :
                              MyScrollTimeLine.GoForward();
                              break;
                            case 63 :
                              MyScrollTimeLine.GoBackward();
                              break;
                            case 64 :
                              AlignItems.AlignTops(MyMovie.Movie);
                              break;
                            case 65 :
                              AlignItems.AlignLefts(MyMovie.Movie);
                              break;
                            case 66 :
                              AlignItems.AlignRights(MyMovie.Movie);
                              break;
                            case 67 :
                              AlignItems.AlignBottoms(MyMovie.Movie);
                              break;
                            case 68 :
                              AlignItems.AlignVCenters(MyMovie.Movie);
                              break;
                            case 69 :
                              AlignItems.AlignHCenters(MyMovie.Movie);
                              break;
                            case 70 :
                              AlignItems.AlignHeights(MyMovie.Movie);
                              break;
                            case 71 :
                              AlignItems.AlignWidths(MyMovie.Movie);
                              break;
                            case 72 :
                              AlignItems.AlignSizes(MyMovie.Movie);
                              break;
                            case 73 :
                              AlignItems.AlignSpaceH(MyMovie.Movie);
                              break;
                            case 74 :
                              AlignItems.AlignSpaceV(MyMovie.Movie);
                              break;
                            case 75 :
                              AlignItems.AlignSpaceCentersH(MyMovie.Movie);
                              break;
                            case 76 :
                              AlignItems.AlignSpaceCentersV(MyMovie.Movie);
                              break;
                            case 77 :
                              AlignItems.AlignCenterH(MyMovie.Movie);
                              break;
                            case 78 :
                              AlignItems.AlignCenterV(MyMovie.Movie);
                              break;
                            case 79 :
                              LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                              break;
                            case 80 :
                              SelectAll();
                              break;
                            // Saves and saves to disk the sort id only when it changed, then
                            // re-checks the menu. The library is re-sorted either way, and
                            // "Library" is raised only when Sort returns true.
                            case 81 :
                              string SortState = SoftwareSettings.GetString("LibarySort", "SortNone");
                              if (SortState != NewId) {
                                SoftwareSettings.SetString("LibarySort", NewId);
                                SoftwareSettings.Save();
                                UpdateSort();
                              }
                              if (MyMovie.Movie.Library.Sort()) {
                                GlobalChange.ChangeItem("Library");
                              }
                              break;
                            case 82 :
                              AddCSSFile();
                              break;
                            case 83 :
                              AddXMLFile();
                              break;
                            case 84 :
                              AddScriptFile();
                              break;
                        }
                    }
                    #endregion
            }
            } catch(Exception Ex) {Tools.TrackError("MainMenu " + Ex.ToString() + "," + NewId);}
        }


        /// <summary>
        /// Selects, in each unlocked layer of the current scene, the frame of every sprite that is
        /// in effect at the current time.
        /// </summary>
        private void SelectAll() {
            Scene S = MyMovie.Movie.CurrentScene;
            Frame Frame;
            Frame PossibleFrame;
            int Time = LocalChange.Get(MyMovie.Movie).Time;
            for (int I = 0; I < S.LayerCount; I++) {
                if (!S[I].Lock) {
                    for (int J = 0; J < S[I].Count; J++) {
                        Frame = null;
                        // The scan relies on frames being in time order. A visible frame at or
                        // before the time becomes the candidate, an invisible one clears it, and
                        // the first later frame ends the scan. With frames at 0 (visible), 10
                        // (invisible) and 20 (visible), time 15 selects nothing, while time 25
                        // selects the frame at 20.
                        for (int K = 0; K < S[I][J].Count; K++) {
                            PossibleFrame = S[I][J][K];
                            if ((PossibleFrame.Visible) && (PossibleFrame.Time <= Time)) {
                                Frame = PossibleFrame;
                            } else if ((PossibleFrame.Visible == false) && (PossibleFrame.Time <= Time)) {
                                Frame = null;
                            } else if (PossibleFrame.Time > Time) {
                                break;
                            }
                        }
                        if (Frame != null) {
                            LocalChange.Get(MyMovie.Movie).SelectFrame(Frame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the transform dialog only when a frame is selected; otherwise the request is
        /// ignored.
        /// </summary>
        private void Transform() {
            if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null) {
                Forms.TransformForm F = DalraNia.Forms.TransformForm.Create(MyMovie.Movie);
                F.ShowDialog(FindForm());
            }
        }
        #region " Add Functions "

        private void AddImage() {
            Forms.NewImageForm F = DalraNia.Forms.NewImageForm.Create(MyMovie.Movie);
            DialogResult Result = F.ShowDialog(FindForm());
            // An Import result from the new-image dialog means the user chose to import a file
            // instead.
            if (Result == DialogResult.Import) {
                Import();
            } else if (Result == DialogResult.OK) {
                // Creates a blank image of the chosen size filled with the chosen colour. The
                // graphics object is disposed before the image is handed to the library.
                HCImage Item = new HCImage(F.NewWidth, F.NewHeight);
                HCGraphics G = HCGraphics.FromImage(Item);
                G.Rough();
                G.Clear(F.NewColor);
                G.Dispose();
                // The new bitmap goes into the folder open in the library viewer and is then
                // selected with rename enabled and shown in the property editor.
                BitmapItem B = MyMovie.Movie.Library.AddImage(Item, null);
                B.Folder = MyLibrary.CurrentFolderName;
                Rendering = false;
                GlobalChange.ChangeItem("Library");
                if (B != null) {
                    MyLibrary.Select(B, true);
                }
                SetPropertyObject(B, MyMovie.Movie.Library.GetName(B));
                LocalChange.Saved = false;
                Rendering = true;
            }
        }

        /// <summary>
        /// Selection requests from the surrounding window go straight to the library viewer.
        /// </summary>
        public override void SelectLibrary(object NewObject, bool Rename) {
            MyLibrary.Select(NewObject, Rename);
        }

        /// <summary>
        /// Refreshes the library listeners, the canvas and the property editor, then lays the
        /// panels out again.
        /// </summary>
        public override void Refresh() {
            GlobalChange.ChangeItem("Library");
            MyMovie.Refresh();
            MyProperties.Reload();
            OnResize();
        }

        /// <summary>
        /// Imports one or more GIF files. The file dialog starts in the last import directory when
        /// it still exists, and that directory is updated to the folder of the first chosen file.
        /// </summary>
        private void AddGIF() {
            OpenFileDialog F = new OpenFileDialog();
            string InitialDirectory = SoftwareSettings.GetString("LastImportDir");
            try {
                if (Directory.Exists(InitialDirectory)) {
                    F.InitialDirectory = InitialDirectory;
                }
            } catch {
            }
            F.Filter = Lang.Get("GIF") + "|*.gif;";
            F.Multiselect = true;
            if (F.ShowDialog(FindForm()) == DialogResult.OK) {
                if (F.FileNames.Length > 0) {
                    SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(F.FileNames[0]));
                    SoftwareSettings.Save();
                }
                bool Process = false;
                GIFItem R = null;
                string Name = null;
                // Each file is named after its base name. If the library already has that name,
                // the user is asked, and anything but Yes skips the file. An error on one file
                // shows a message and moves on to the next file.
                for (int I = 0; I < F.FileNames.Length; I++) {
                    try {
                        Process = true;
                        Name = Path.GetFileNameWithoutExtension(F.FileNames[I]);
                        if (MyMovie.Movie.Library.Contains(Name)) {
                            DialogResult DResult = MessageForm.Show(this, Lang.Get("ErrorFileExists", Name), Lang.Get("Import"), "Import", MessageBoxButtons.YesNo);
                            if (DResult != DialogResult.Yes) {
                                Process = false;
                            }
                        }
                        if (Process) {
                            R = MyMovie.Movie.Library.AddGIF(Name, HCIO.LoadBytes(F.FileNames[I]), F.FileNames[I]);
                            R.Folder = MyLibrary.CurrentFolderName;
                        }
                    } catch (Exception E) {
                        MessageForm.Show(this, Lang.Get("ErrorImage") + "\r\n\r\n" + E.Message, Lang.Get("GIF"), "GIF", MessageBoxButtons.YesNo);
                    }
                }
                // After the loop, R is the last item added, or null, and Name is the base name of
                // the last file handled. That pair is selected and shown in the property editor.
                Rendering = false;
                GlobalChange.ChangeItem("Library");
                if (R != null) {
                    MyLibrary.Select(R, true);
                }
                SetPropertyObject(R, Name);
                LocalChange.Saved = false;
                Rendering = true;
            }
        }

        /// <summary>
        /// Imports cursor files with the same steps as AddGIF, through AddCursor.
        /// </summary>
        private void AddCursor() {
            OpenFileDialog F = new OpenFileDialog();
            string InitialDirectory = SoftwareSettings.GetString("LastImportDir");
            try {
                if (Directory.Exists(InitialDirectory)) {
                    F.InitialDirectory = InitialDirectory;
                }
            } catch {
            }
            F.Filter = Lang.Get("Cursor") + "|*.cur;";
            F.Multiselect = true;
            if (F.ShowDialog(FindForm()) == DialogResult.OK) {
                if (F.FileNames.Length > 0) {
                    SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(F.FileNames[0]));
                    SoftwareSettings.Save();
                }
                bool Process = false;
                CursorItem R = null;
                string Name = null;
                for (int I = 0; I < F.FileNames.Length; I++) {
                    try {
                        Process = true;
                        Name = Path.GetFileNameWithoutExtension(F.FileNames[I]);
                        if (MyMovie.Movie.Library.Contains(Name)) {
                            DialogResult DResult = MessageForm.Show(this, Lang.Get("ErrorFileExists", Name), Lang.Get("Import"), "Import", MessageBoxButtons.YesNo);
                            if (DResult != DialogResult.Yes) {
                                Process = false;
                            }
                        }
                        if (Process) {
                            R = MyMovie.Movie.Library.AddCursor(Name, HCIO.LoadBytes(F.FileNames[I]), F.FileNames[I]);
                            R.Folder = MyLibrary.CurrentFolderName;
                        }
                    } catch (Exception E) {
                        MessageForm.Show(this, Lang.Get("ErrorImage") + "\r\n\r\n" + E.Message, Lang.Get("Cursor"), "Cursor", MessageBoxButtons.YesNo);
                    }
                }
                Rendering = false;
                GlobalChange.ChangeItem("Library");
                if (R != null) {
                    MyLibrary.Select(R, true);
                }
                SetPropertyObject(R, Name);
                LocalChange.Saved = false;
                Rendering = true;
            }
        }

        /// <summary>
        /// Imports MP3 and WAV files with the same per-file steps as AddGIF.
        /// </summary>
        private void AddSound() {
            OpenFileDialog F = new OpenFileDialog();
            string InitialDirectory = SoftwareSettings.GetString("LastImportDir");
            try {
                if (Directory.Exists(InitialDirectory)) {
                    F.InitialDirectory = InitialDirectory;
                }
            } catch {
            }
            F.Filter = Lang.Get("Sound") + "|*.mp3;*.wav;";
            F.Multiselect = true;
            if (F.ShowDialog(FindForm()) == DialogResult.OK) {
                if (F.FileNames.Length > 0) {
                    SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(F.FileNames[0]));
                    SoftwareSettings.Save();
                }
                bool Process = false;
                SoundItem R = null;
                string Name = null;
                for (int I = 0; I < F.FileNames.Length; I++) {
                    try {
                        Process = true;
                        Name = Path.GetFileNameWithoutExtension(F.FileNames[I]);
                        if (MyMovie.Movie.Library.Contains(Name)) {
                            DialogResult DResult = MessageForm.Show(this, Lang.Get("ErrorFileExists", Name), Lang.Get("Import"), "Import", MessageBoxButtons.YesNo);
                            if (DResult != DialogResult.Yes) {
                                Process = false;
                            }
                        }
                        if (Process) {
                            string NewFileName = F.FileNames[I];
                            // A WAV file, matched case-insensitively, is converted into Temp.mp3
                            // in the temp folder, and the bytes of that file are loaded instead.
                            // Every WAV in one batch reuses the same temp path, while the original
                            // path is still passed as the third argument.
                            if (Tools.StringToLower(NewFileName).EndsWith(".wav")) {
                                NewFileName = SystemInformation.TempFolder + Path.DirectorySeparatorChar + "Temp.mp3";
                                LordaNo.Utilities.Lame.WavToMp3(F.FileNames[I], NewFileName);
                            }
                            R = MyMovie.Movie.Library.AddSound(Name, HCIO.LoadBytes(NewFileName), F.FileNames[I]);
                            R.Folder = MyLibrary.CurrentFolderName;
                        }
                    } catch (Exception E) {
                        MessageForm.Show(this, Lang.Get("ErrorSound") + "\r\n\r\n" + E.Message, Lang.Get("Sound"), "Sound", MessageBoxButtons.YesNo);
                    }
                }
                Rendering = false;
                GlobalChange.ChangeItem("Library");
                if (R != null) {
                    MyLibrary.Select(R, true);
                }
                SetPropertyObject(R, Name);
                LocalChange.Saved = false;
                Rendering = true;
            }
        }

        /// <summary>
        /// Imports OGG files with the same steps as AddGIF, through AddOgg.
        /// </summary>
        private void AddOgg() {
            OpenFileDialog F = new OpenFileDialog();
            string InitialDirectory = SoftwareSettings.GetString("LastImportDir");
            try {
                if (Directory.Exists(InitialDirectory)) {
                    F.InitialDirectory = InitialDirectory;
                }
            } catch {
            }
            F.Filter = Lang.Get("Sound") + "|*.ogg;";
            F.Multiselect = true;
            if (F.ShowDialog(FindForm()) == DialogResult.OK) {
                if (F.FileNames.Length > 0) {
                    SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(F.FileNames[0]));
                    SoftwareSettings.Save();
                }
                bool Process = false;
                OggItem R = null;
                string Name = null;
                for (int I = 0; I < F.FileNames.Length; I++) {
                    try {
                        Process = true;
                        Name = Path.GetFileNameWithoutExtension(F.FileNames[I]);
                        if (MyMovie.Movie.Library.Contains(Name)) {
                            DialogResult DResult = MessageForm.Show(this, Lang.Get("ErrorFileExists", Name), Lang.Get("Import"), "Import", MessageBoxButtons.YesNo);
                            if (DResult != DialogResult.Yes) {
                                Process = false;
                            }
                        }
                        if (Process) {
                            R = MyMovie.Movie.Library.AddOgg(Name, HCIO.LoadBytes(F.FileNames[I]), F.FileNames[I]);
                            R.Folder = MyLibrary.CurrentFolderName;
                        }
                    } catch (Exception E) {
                        MessageForm.Show(this, Lang.Get("ErrorSound") + "\r\n\r\n" + E.Message, Lang.Get("Sound"), "Sound", MessageBoxButtons.YesNo);
                    }
                }
                Rendering = false;
                GlobalChange.ChangeItem("Library");
                if (R != null) {
                    MyLibrary.Select(R, true);
                }
                SetPropertyObject(R, Name);
                LocalChange.Saved = false;
                Rendering = true;
            }
        }

        /// <summary>
        /// The library chooses the new sound link's name and returns it through Name.
        /// </summary>
        private void AddSoundLink() {
            string Name = null;
            SoundItem R = null;
            R = MyMovie.Movie.Library.AddSoundLink(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            if (R != null) {
                MyLibrary.Select(R, true);
            }
            SetPropertyObject(R, Name);
            LocalChange.Saved = false;
            Rendering = true;
        }


        /// <summary>
        /// The script, CSS and XML adders all follow one sequence: create the item with a
        /// library-chosen name, file it in the current folder, select it with rename enabled, mark
        /// the document unsaved and show the item.
        /// </summary>
        private void AddScriptFile() {
            string Name = null;
            ScriptFile R = MyMovie.Movie.Library.AddScriptFile(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddCSSFile() {
            string Name = null;
            CSSFile R = MyMovie.Movie.Library.AddCSSFile(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }


        private void AddXMLFile() {
            string Name = null;
            XMLFile R = MyMovie.Movie.Library.AddXMLFile(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddText() {
            string Name = null;
            Text R = MyMovie.Movie.Library.AddText("Text", out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            // Text, input and link items are selected with rename set to false, while most other
            // additions pass true.
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddTextBox() {
            string Name = null;
            TextBox R = MyMovie.Movie.Library.AddTextBox("Text", out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddInputText() {
            string Name = null;
            InputText R = MyMovie.Movie.Library.AddInputText(String.Empty, out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddInputSelect() {
            string Name = null;
            InputSelect R = MyMovie.Movie.Library.AddInputSelect(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddInputCheckbox() {
            string Name = null;
            InputCheckbox R = MyMovie.Movie.Library.AddInputCheckbox(true, out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        /// <summary>
        /// An option item is created by AddInputOption but is held as an InputCheckbox.
        /// </summary>
        private void AddInputOption() {
            string Name = null;
            InputCheckbox R = MyMovie.Movie.Library.AddInputOption(true, out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddInputMultilineText() {
            string Name = null;
            InputText R = MyMovie.Movie.Library.AddInputMultilineText(String.Empty, out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddTimeline() {
            string Name = null;
            LordaNo.Animation.Timeline R = MyMovie.Movie.Library.AddTimeline((Movie)MyMovie.Movie, out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            // Gives the nested timeline's current scene a first layer, just as NewMovie does for
            // the main movie.
            R.TimelineData.CurrentScene.AddLayer();
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddInputPassword() {
            string Name = null;
            InputText R = MyMovie.Movie.Library.AddInputPassword(String.Empty, out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddInputHidden() {
            string Name = null;
            InputHidden R = MyMovie.Movie.Library.AddInputHidden(String.Empty, out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddLink() {
            string Name = null;
            Link R = MyMovie.Movie.Library.AddLink("Link", out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, false);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddBox() {
            string Name = null;
            Box R = MyMovie.Movie.Library.AddBox(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddRoundBox() {
            string Name = null;
            RoundBox R = MyMovie.Movie.Library.AddRoundBox(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddLine() {
            string Name = null;
            Line R = MyMovie.Movie.Library.AddLine(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        /// <summary>
        /// The shape instance is created by the caller in OnToolBarSelect; the library returns the
        /// item it stores and the name it chose for it.
        /// </summary>
        private void AddShape(Shape NewShape) {
            string Name = null;
            Shape R = MyMovie.Movie.Library.AddShape(NewShape, out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        /// <summary>
        /// Unlike the other adders, the name is chosen beforehand by GetNewDrawingName and passed
        /// in.
        /// </summary>
        private void AddDrawing(LordaNo.VectorDrawing.DrawingData NewData, string NewName) {
            Drawing R = MyMovie.Movie.Library.AddDrawing(NewData, NewName);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, NewName);
            Rendering = true;
        }


        private void AddHotSpot() {
            string Name = null;
            HotSpot R = MyMovie.Movie.Library.AddHotSpot(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddButton() {
            string Name = null;
            Button R = MyMovie.Movie.Library.AddButton("Text", out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddToggleButton() {
            string Name = null;
            Button R = MyMovie.Movie.Library.AddToggleButton("Text", out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddYouTube() {
            string Name = null;
            YouTube R = MyMovie.Movie.Library.AddYouTube(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddVimeo() {
            string Name = null;
            Vimeo R = MyMovie.Movie.Library.AddVimeo(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddImageViewer() {
            string Name = null;
            ImageViewer R = MyMovie.Movie.Library.AddImageViewer(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddImageSequence() {
            string Name = null;
            ImageSequence R = MyMovie.Movie.Library.AddImageSequence(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddImageGrid() {
            string Name = null;
            ImageGrid R = MyMovie.Movie.Library.AddImageGrid(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddPage() {
            string Name = null;
            Page R = MyMovie.Movie.Library.AddPage(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }
			
        private void AddHTML() {
            string Name = null;
            HTMLItem R = MyMovie.Movie.Library.AddHTML(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }

        private void AddVideo() {
            string Name = null;
            Video R = MyMovie.Movie.Library.AddVideo(out Name);
            R.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            GlobalChange.ChangeItem("Library");
            MyLibrary.Select(R, true);
            LocalChange.Saved = false;
            SetPropertyObject(R, Name);
            Rendering = true;
        }
			
        #endregion

        /// <summary>
        /// Returns true when the key was handled here and false so the caller can handle it.
        /// Control with the arrow keys steps the time, Control+V pastes an image and Control with
        /// plus or minus moves the selected sprite.
        /// </summary>
        public override bool RunShortcut(ShortcutKey keyData) {
            if (keyData == ShortcutKey.ControlRight) {
                MyScrollTimeLine.IncreaseTime();
                return true;
            } else if (keyData == ShortcutKey.ControlLeft) {
                MyScrollTimeLine.DecreaseTime();
                return true;
            } else if (keyData == ShortcutKey.ControlV) {
                // Pasting needs an image on the clipboard; otherwise the key falls through to
                // false.
                if (HCClipboard.ContainsImage()) {
                    try {
                        HCImage Item = HCClipboard.GetImage();
                        BitmapItem I = MyMovie.Movie.Library.AddImage(Item, null);
                        Item.Dispose();
                        GlobalChange.ChangeItem("Library");
                        MyLibrary.Select(I, true);
                        return true;
                    } catch {
                    }
                    // The key counts as handled even when adding the pasted image threw.
                    return true;
                }
            } else if (keyData == ShortcutKey.ControlPlus) {
                // Moving a sprite forward or backward needs a selected frame; without one the key
                // is not handled.
                if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null) {
                    MyScrollTimeLine.TimeLine.MoveSprite("MoveForward");
                    return true;
                }
            } else if (keyData == ShortcutKey.ControlMinus) {
                if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null) {
                    MyScrollTimeLine.TimeLine.MoveSprite("MoveBackward");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads a library file into the current movie and marks the document unsaved.
        /// </summary>
        public void LoadLibrary(string FileName) {
            Rendering = false;
            MyMovie.LoadLibrary(FileName);
            LocalChange.Saved = false;
            SetPropertyObject(null, null);
            SetPropertyObject(MyMovie.Movie, null);
            // The viewer is bound again after the load so it shows whatever library the movie now
            // holds.
            MyLibrary.Library = MyMovie.Movie.Library;
            GlobalChange.ChangeItem("Library");
            Rendering = true;
        }

        /// <summary>
        /// Clears the selected frame and empties the property editor.
        /// </summary>
        private void ClearSelected() {
            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
            SetPropertyObject(null, null);
        }

        /// <summary>
        /// Replaces the movie with the contents of FileName and resets time, selection, timeline
        /// and property editor to match. The file is recorded as the last and a recent file, and
        /// the undo history is cleared.
        /// </summary>
        public void Load(string FileName) {
            MyMovie.Clear();
            MyMovie.Load(FileName);

            ClearSelected();
            // A movie just read from disk starts out saved.
            LocalChange.Saved = true;
            LocalChange.Get(MyMovie.Movie).Time = 0;
            MyScrollTimeLine.GoToBeginning();
            MyScrollTimeLine.TimeLine.Refresh();

            // A layer is selected automatically only when the scene has exactly one. With more
            // layers, AddToTimeline later picks the last unlocked one when a sprite is added.
            if (MyMovie.Movie.CurrentScene.LayerCount == 1) {
                LocalChange.Get(MyMovie.Movie).SelectedLayer = MyMovie.Movie.CurrentScene[0];
            }
            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;

            // The null call makes the next call reload the movie even if the same instance is
            // already shown.
            SetPropertyObject(null, null);
            SetPropertyObject(MyMovie.Movie, null);
            MyLibrary.Library = MyMovie.Movie.Library;

            // Stored after a load that did not throw, so the last file and the recent list name a
            // file that opened.
            SoftwareSettings.SetString("LastFile", FileName);
            SoftwareSettings.AddRecent(FileName);
            SoftwareSettings.Save();
            LocalChange.Get(MyMovie.Movie).Undo.Clear();
            SetSceneName();
        }


        /// <summary>
        /// The panel manager fills the tab, so resizing the tab resizes all four panels.
        /// </summary>
        protected override void OnResize() {
            MyPanelManager.Size = this.Size;
        }

        #endregion
    }
}
