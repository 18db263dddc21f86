/*
 * Builds the timeline editing tab from four edit panels (timeline, library, movie view and
 * properties) under one panel manager, and wires them to a MovieEditor, a TimelineScroll, a
 * LibraryViewer and a PropertyEditor. Events from those controls and from GlobalChange go through
 * a few shared routes: toolbar and menu ids go to OnToolBarSelect, and anything the property panel
 * should show goes to SetPropertyObject. The per-movie state returned by
 * LocalChange.Get(MyMovie.Movie) holds the current time, the selected layer and frame, and the
 * undo history. Many handlers read and write that state, so the views follow one another through
 * it. SetTimeline has to run before the editing handlers, because they use MyTimeline,
 * MyParentMovie and the movie it loads.
 */
using System;
using System.Collections.Generic;
using System.Text;

using DalraNia.Controls;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using LordaNo.Utilities;
using LordaNo.VectorDrawing;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;

namespace DalraNia.Forms
{
	/// <summary>
	/// The overrides of MultiTabControl (SelectLibrary, SetProperty, RunShortcut, OnToolBarSelect,
	/// CurrentFolderName and OnResize) are what the host calls. Every other method is a private
	/// handler wired up in the constructor, or a helper those handlers share.
	/// </summary>
	internal class TimelineTab : MultiTabControl
	{
		private PanelManager MyPanelManager = new PanelManager("Timeline");
		private EditPanel MyPanelTimeLine = new EditPanel();
		private EditPanel MyPanelLibrary = new EditPanel();
		private EditPanel MyPanelProperties = new EditPanel();
		private EditPanel MyPanelMovie = new EditPanel();
		/// <summary>
		/// The ruler that hosts the movie editor. Besides scrolling, its horizontal and vertical
		/// values hold the movie's ZoomX and ZoomY as fractions of HorizontalMax and VerticalMax.
		/// SetTimeline writes them and MyScrollMovie_OnUserChanged reads them back.
		/// </summary>
		private RulerControl MyScrollMovie = new RulerControl();
		private TimelineScroll MyScrollTimeLine;
		private PropertyTitle MyPropertyTitle = new PropertyTitle();
		private ScrollControl MyScrollProperties = new ScrollControl();
		private ScrollControl MyScrollLibrary = new ScrollControl();
		private MovieEditor MyMovie;
		private PopupMenu SortMenu = new PopupMenu();
		private PropertyEditor MyProperties = new PropertyEditor();
		private LibraryViewer MyLibrary;
		private Timeline MyTimeline;
		private PanelLabel ZoomLabel;
		private Movie MyParentMovie;
		/// <summary>
		/// The horizontal scroll offset last reported by the timeline scroller. It is kept so that
		/// the TimelineTime handler can redraw the panel header at the same offset, not at zero.
		/// </summary>
		private int TimelineScrollOffsetX;
		/// <summary>
		/// Property-panel scroll positions, keyed by the ToString() of the edited object. Two
		/// objects with the same string share one saved position. An object seen for the first time
		/// starts at 0,0.
		/// </summary>
		private Dictionary<string, HCPoint> MyPropertyScrollPositions = new Dictionary<string, HCPoint>();

		/// <summary>
		/// Creates the child controls, places them in the panel manager and subscribes every
		/// handler. Nothing is loaded here; the tab only has a movie after SetTimeline is called.
		/// </summary>
		public TimelineTab()
		{
			MyMovie = new MovieEditor();
			MyScrollTimeLine = new TimelineScroll();
			MyLibrary = new LibraryViewer(false);
			Controls.Add(MyPanelManager);
			// The four panels are handed over in one call, so the manager owns their layout.
			// OnResize then only has to size the manager to fill the tab.
			MyPanelManager.SetControls(MyPanelTimeLine, MyPanelLibrary, MyPanelMovie, MyPanelProperties);

			MyPanelTimeLine.Control = MyScrollTimeLine;
			MyPanelTimeLine.Text = new LangText("~Timeline");
			MyPanelTimeLine.AddButton("AddLayer", "~LayerHelp", ImageManager.Get("AddFolder"));
			MyPanelTimeLine.OnSelect += new VString(MyPanelSelect);
			MyPanelTimeLine.OnTime += new VObjectInt(MyPanelTimeLine_OnTime);
			// Starts the timeline header at scroll offset 0 and time 0, before any timeline is
			// loaded.
			MyPanelTimeLine.ShowTimeline(0, 0);

			MyPanelMovie.Control = MyScrollMovie;
			MyPanelMovie.AddRepeatButton("ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"));
			ZoomLabel = MyPanelMovie.AddLabel(50);
			// The label starts with the editor's zoom as a percentage, for example "100%". Cases
			// 20 and 21 of OnToolBarSelect and SetTimeline rewrite it whenever the zoom changes.
			ZoomLabel.Text = new LangText(MyMovie.Zoom + "%");
			MyPanelMovie.AddRepeatButton("ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"));
			MyPanelMovie.OnSelect += new VString(MyPanelMovie_OnSelect);

			MyPanelProperties.OnSelect += new VString(MyPanelMovie_OnSelect);
			MyPanelProperties.Control = MyScrollProperties;
			MyPanelProperties.TitleControl = MyPropertyTitle;
			MyPanelProperties.Text = new LangText("~Properties");
			MyPanelProperties.AddButton("EditMovie", "~EditMovie", ImageManager.Get("Movie"));
			MyPanelProperties.AddSpacer();
			MyPanelProperties.AddButton("EditTimeline", "~EditTimeline", ImageManager.Get("Timeline"));

			MyPanelLibrary.Control = MyScrollLibrary;
			MyPanelLibrary.Text = new LangText("~Library");
			MyPanelLibrary.AddButton("AddFolder", "~Folder", "~FolderHelp", ImageManager.Get("AddFolder"));
			MyPanelLibrary.AddButton("Import", "~Import", "~ImportHelp", ImageManager.Get("Import"));
			// The three sort items all call OnToolBarSelect with their own id. The index table
			// maps all three to case 74, which stores that id as the library sort setting.
			SortMenu.AddItem(new HCMenuItem("~SortAlphabetically", "SortAlphabetically", null, new VObjectString(OnToolBarSelect)));
			SortMenu.AddItem(new HCMenuItem("~SortType", "SortType", null, new VObjectString(OnToolBarSelect)));
			SortMenu.AddItem(new HCMenuItem("~SortNone", "SortNone", null, new VObjectString(OnToolBarSelect)));
			MyPanelLibrary.AddMenu("Sort", "~SortHelp", ImageManager.Get("Sort"), SortMenu);
			// Ticks the sort item that matches the saved setting, so the menu is right before the
			// user first opens it.
			UpdateSort();
			MyPanelLibrary.OnSelect += new VString(MyPanelSelect);

			// Pointer moves and scroll requests from the movie editor are passed on to the ruler,
			// which keeps its markers and scroll bars in step with the canvas.
			MyMovie.OnMove += new VIntInt(MyMovie_OnMove);
			MyMovie.OnMoveScroll += new VIntIntInt(MyMovie_OnMoveScroll);

			MyScrollLibrary.Bars = ScrollControlBars.Vertical;
			MyScrollLibrary.Control = MyLibrary;
			MyLibrary.OnAddSprite += new VObjectString(MyLibrary_OnAddSprite);
			MyLibrary.OnEditProperties += new VObjectString(SetPropertyObject);
			MyLibrary.OnEdit += new VObjectString(MyLibrary_OnEdit);
			MyLibrary.OnDelete += new VObject(MyLibrary_OnDelete);
			// The library asks this tab whether an item is used. The answer comes from the parent
			// movie, not from the timeline being edited.
			MyLibrary.OnInUse += new BoolObject(MyLibrary_OnInUse);

			MyScrollMovie.AutoCenter = true;
			MyScrollMovie.Control = MyMovie;
			MyScrollMovie.OnUserChanged += new VObject(MyScrollMovie_OnUserChanged);

			MyScrollProperties.Bars = ScrollControlBars.Both;
			MyScrollProperties.Control = MyProperties;

			// The property editor reports when to save and when to restore its scroll position.
			// The two handlers below keep one position per edited object in
			// MyPropertyScrollPositions.
			MyProperties.OnSetScroll += new VEmpty(MyProperties_OnSetScroll);
			MyProperties.OnGetScroll += new VEmpty(MyProperties_OnGetScroll);

			MyScrollTimeLine.OnEditSprite += new VSprite(MyScrollTimeLine_OnEditSprite);
			MyScrollTimeLine.OnEditFrame += new VEmpty(MyScrollTimeLine_OnEditFrame);
			MyScrollTimeLine.OnDropLibraryItem += new VObjectObject(MyScrollTimeLine_OnDropLibraryItem);
			// Refreshes the timeline view while it has no movie yet. SetTimeline assigns a movie
			// later and refreshes again.
			MyScrollTimeLine.TimeLine.Refresh();
			MyScrollTimeLine.OnScroll += new VInt(MyScrollTimeLine_OnScroll);

			MyProperties.OnCustomChoice += new StringArrayString(MyProperties_OnCustomChoice);
			MyProperties.OnCustomEdit += new ObjectObject(MyProperties_OnCustomEdit);
			MyProperties.OnScriptEdit += new VObjectStringStringParse(MyProperties_OnScriptEdit);
			MyLibrary.OnShow += new VNestItem(MyLibrary_OnShow);

			// GlobalChange events carry both named changes (such as "Library" or
			// "TimelineSelectedFrame") and changed objects. Methods of this class also raise them,
			// for example through GlobalChange.ChangeItem("Library"), so those calls come back to
			// these handlers.
			GlobalChange.OnItemChanged += new VString(GlobalChange_OnItemChanged);
			GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);

			MyMovie.OnDelete += new VEmpty(MyMovie_OnDelete);
			MyMovie.OnDuplicate += new VEmpty(MyMovie_OnDuplicate);
			MyMovie.OnTransform += new VEmpty(MyMovie_OnTransform);
			MyMovie.OnEdit += new VEmpty(MyMovie_OnEdit);
			MyMovie.OnEditMovie += new VEmpty(MyMovie_OnEditMovie);
			MyMovie.OnMoveSprite += new VString(MyMovie_OnMoveSprite);
			MyMovie.OnDropSprite += new VStringIntInt(MyMovie_OnDropSprite);
			Tools.Track(Tools.PlatformCode + "Timeline");
		}

		/// <summary>
		/// Switches the tab to another timeline. Calling it again with the same timeline does
		/// nothing, so the view, time and zoom are not reset by a repeated call.
		/// </summary>
		public void SetTimeline(Timeline NewTimeline, Movie NewMovie)
		{
			if (NewTimeline != MyTimeline)
			{
				// Undo history is taken from the new timeline's data, so undo and redo in the
				// property editor act on the timeline being shown and not on the previous one.
				MyProperties.SetUndoHistory(LocalChange.Get(NewTimeline.TimelineData).Undo);
				MyTimeline = NewTimeline;
				MyParentMovie = NewMovie;
				MyMovie.Load(NewTimeline.TimelineData);
				ZoomLabel.Text = new LangText(MyMovie.Movie.Zoom + "%");
				MyScrollTimeLine.TimeLine.Movie = MyMovie.Movie;
				MyScrollTimeLine.TimeLine.Refresh();
				// The property panel first shows the timeline itself, under its library name in
				// the parent movie.
				SetPropertyObject(NewTimeline, NewMovie.Library.GetName(NewTimeline));
				MyLibrary.Library = NewMovie.Library;
				// Raises the "Library" change. This tab's own handler refreshes the library view
				// with the library just assigned.
				GlobalChange.ChangeItem("Library");
				// LastFrame is written by the TimelineTime handler each time the time changes.
				// Moving to it here reopens a timeline at the time that was last shown for it, and
				// the scroller is then brought to that time.
				MyTimeline.TimelineData.MoveToTime(MyTimeline.TimelineData.LastFrame);
				MyScrollTimeLine.ScrollToTime();
				// Restores the saved zoom position as a scroll value. With ZoomX = 25 and
				// HorizontalMax = 400, the horizontal value becomes Math.Round(25 / 100 * 400) =
				// 100.
				MyScrollMovie.HorizontalValue = (int)Math.Round(MyMovie.Movie.ZoomX / 100 * MyScrollMovie.HorizontalMax);
				MyScrollMovie.VerticalValue = (int)Math.Round(MyMovie.Movie.ZoomY / 100 * MyScrollMovie.VerticalMax);
			}
		}

		private void MyScrollMovie_OnUserChanged(object Value)
		{
			// The inverse of the conversion in SetTimeline. A horizontal value of 100 with
			// HorizontalMax 400 gives ZoomX = 100 * (100 / 400.0) = 25. The cast to double keeps
			// the division from truncating to zero.
			MyMovie.Movie.ZoomX = 100 * ((double)MyScrollMovie.HorizontalValue / MyScrollMovie.HorizontalMax);
			MyMovie.Movie.ZoomY = 100 * ((double)MyScrollMovie.VerticalValue / MyScrollMovie.VerticalMax);
		}

		/// <summary>
		/// The loaded movie seen as TimelineData. The cast assumes SetTimeline has loaded timeline
		/// data into the editor.
		/// </summary>
		public TimelineData Movie
        {
            get { return (TimelineData)MyMovie.Movie; }
        }

		/// <summary>
		/// A library edit request goes to the shared CustomEdit of the base class. The item's name
		/// in Value2 is not used.
		/// </summary>
		private void MyLibrary_OnEdit(object Value1, string Value2)
		{
			CustomEdit(Value1);
		}

		public override void SelectLibrary(object NewObject, bool Rename)
		{
			MyLibrary.Select(NewObject, Rename);
		}

		public override void SetProperty(object NewObject, string NewName)
		{
			SetPropertyObject(NewObject, NewName);
		}

		private void MyProperties_OnScriptEdit(object NewOwner, string NewOwnerName, string NewEvent, TextBoxParseTypes ParseType)
		{
			ScriptEdit(NewOwner, NewOwnerName, NewEvent, ParseType);
		}

		/// <summary>
		/// The timeline panel picked a time. The shared time is updated first, so ScrollToTime then
		/// scrolls to the new time.
		/// </summary>
		private void MyPanelTimeLine_OnTime(object Value1, int Value2)
		{
			LocalChange.Get(MyMovie.Movie).Time = Value2;
			MyScrollTimeLine.ScrollToTime();
		}

		/// <summary>
		/// Keeps the offset for later redraws, then redraws the header at the new offset with the
		/// current time.
		/// </summary>
		private void MyScrollTimeLine_OnScroll(int Value)
		{
			TimelineScrollOffsetX = Value;
			MyPanelTimeLine.ShowTimeline(TimelineScrollOffsetX, LocalChange.Get(MyMovie.Movie).Time);
		}

		/// <summary>
		/// Ticks exactly the sort item whose Id equals the saved setting. If nothing has been
		/// saved, "SortNone" is used. An unknown saved value leaves all three items unticked.
		/// </summary>
		private void UpdateSort()
		{
			string CurrentSort = SoftwareSettings.GetString("LibarySort", "SortNone");
			for (int j = 0; j < SortMenu.Count; j++)
			{
				SortMenu[j].Checked = SortMenu[j].Id == CurrentSort;
			}
		}

		/// <summary>
		/// Shows the timeline being edited in the property panel, under the id that the movie's
		/// library reports for it.
		/// </summary>
		private void MyMovie_OnEditMovie()
		{
			SetPropertyObject(MyTimeline, MyMovie.Movie.Library.FindId(MyTimeline));
		}

		/// <summary>
		/// A library item dropped on the timeline is turned into its name and added as a sprite at
		/// the centre of the visible canvas, as for OnAddSprite. Value1 is not used.
		/// </summary>
		private void MyScrollTimeLine_OnDropLibraryItem(object Value1, object Value2)
		{
			string NewName = MyParentMovie.Library.GetName((ILibraryItem)Value2);
			MyLibrary_OnAddSprite(null, NewName);
		}

		/// <summary>
		/// Library items are checked against the whole parent movie, so an item used in any of its
		/// timelines counts as in use.
		/// </summary>
		private bool MyLibrary_OnInUse(object Value)
		{
			ILibraryItem Item = (ILibraryItem)Value;
			return MyParentMovie.InUse(Item, false);
		}

		/// <summary>
		/// Restores the property panel's scroll position for the edited object. With no object, or
		/// an object not seen before, both bars go to 0.
		/// </summary>
		private void MyProperties_OnGetScroll()
		{
			if (MyProperties.GetObject() == null)
			{
				MyScrollProperties.HorizontalValue = 0;
				MyScrollProperties.VerticalValue = 0;
			}
			else
			{
				string ObjectName = MyProperties.GetObject().ToString();
				if (MyPropertyScrollPositions.ContainsKey(ObjectName))
				{
					HCPoint p = MyPropertyScrollPositions[ObjectName];
					MyScrollProperties.HorizontalValue = p.X;
					MyScrollProperties.VerticalValue = p.Y;
				}
				else
				{
					MyScrollProperties.HorizontalValue = 0;
					MyScrollProperties.VerticalValue = 0;
				}
			}
		}

		/// <summary>
		/// Saves the current scroll position of the property panel under the edited object's string
		/// key. It adds the key if missing and overwrites it otherwise, so each key keeps only its
		/// latest position.
		/// </summary>
		private void MyProperties_OnSetScroll()
		{
			if (MyProperties.GetObject() != null)
			{
				string ObjectName = MyProperties.GetObject().ToString();
				HCPoint p = new HCPoint(MyScrollProperties.HorizontalValue,
						MyScrollProperties.VerticalValue);
				if (!MyPropertyScrollPositions.ContainsKey(ObjectName))
				{
					MyPropertyScrollPositions.Add(ObjectName, p);
				}
				else
				{
					MyPropertyScrollPositions[ObjectName] = p;
				}
			}
		}

		/// <summary>
		/// Shows the library item a sprite is built from. If the item name no longer resolves in
		/// the parent library, the timeline is shown instead.
		/// </summary>
		private void MyScrollTimeLine_OnEditSprite(Sprite NewSprite)
		{
			ILibraryItem Item = MyParentMovie.Library[NewSprite.ItemName];
			if (Item != null)
			{
				SetPropertyObject(Item, NewSprite.ItemName);
			}
			else
			{
				SetPropertyObject(MyTimeline, MyMovie.Movie.Library.FindId(MyTimeline));
			}
		}

		/// <summary>
		/// With no frame selected the timeline is shown. Otherwise the selected frame is shown,
		/// with its time as the id, for example "12" for a frame at time 12.
		/// </summary>
		private void MyScrollTimeLine_OnEditFrame()
		{
			if (LocalChange.Get(MyMovie.Movie).SelectedFrame == null)
			{
				SetPropertyObject(MyTimeline, MyMovie.Movie.Library.FindId(MyTimeline));
			}
			else
			{
				SetPropertyObject(LocalChange.Get(MyMovie.Movie).SelectedFrame, LocalChange.Get(MyMovie.Movie).SelectedFrame.Time.ToString());
			}
		}

		private void MyMovie_OnMoveScroll(int Value1, int Value2, int Value3)
		{
			MyScrollMovie.MoveScroll(Value1, Value2, Value3);
		}

		private void MyMovie_OnMove(int Value1, int Value2)
		{
			MyScrollMovie.MovePointer(Value1, Value2);
		}

		private void MyPanelMovie_OnSelect(string Value1)
		{
			OnToolBarSelect(null, Value1);
		}

		/// <summary>
		/// Coordinates from a drop on the canvas are passed to AddToTimeline as they come. Only
		/// library-button adds go through the centring in MyLibrary_OnAddSprite.
		/// </summary>
		private void MyMovie_OnDropSprite(string Value1, int Value2, int Value3)
		{
			AddToTimeline(Value1, Value2, Value3);
		}

		/// <summary>
		/// Scrolls the library so that the given item's bounds are in view.
		/// </summary>
		private void MyLibrary_OnShow(NestItem Item)
		{
			MyScrollLibrary.ShowBox(Item.Bounds);
		}

		private void MyPanelSelect(string Value1)
		{
			OnToolBarSelect(null, Value1);
		}

		private object MyProperties_OnCustomEdit(object Value)
		{
			return CustomEdit(Value);
		}

		private string[] MyProperties_OnCustomChoice(string Value1)
		{
			return CustomChoice(Value1);
		}

		/// <summary>
		/// A repeated edit on the canvas switches between two views. The first edit on a frame
		/// shows its sprite's library item. If that item is already in the property panel, the
		/// frame itself is shown. With no frame selected, the parent timeline is shown with a null
		/// id.
		/// </summary>
		private void MyMovie_OnEdit()
		{
			if (LocalChange.Get(MyMovie.Movie).SelectedFrame == null)
			{
				SetPropertyObject(((TimelineData)MyMovie.Movie).ParentTimeline, null);
			}
			else
			{
				ILibraryItem Item = MyParentMovie.Library[LocalChange.Get(MyMovie.Movie).SelectedFrame.Parent.ItemName];
				if (Item != null)
				{
					if (MyProperties.GetObject() != Item)
					{
						SetPropertyObject(Item, LocalChange.Get(MyMovie.Movie).SelectedFrame.Parent.ItemName);
					}
					else
					{
						SetPropertyObject(LocalChange.Get(MyMovie.Movie).SelectedFrame, LocalChange.Get(MyMovie.Movie).SelectedFrame.Time.ToString());
					}
				}
			}
		}

		private void MyMovie_OnMoveSprite(string Value1)
		{
			MyScrollTimeLine.TimeLine.MoveSprite(Value1);
		}

		private void MyMovie_OnDelete()
		{
			MyScrollTimeLine.TimeLine.DeleteFrame();
		}

		private void MyMovie_OnTransform()
		{
			Transform();
		}

		private void MyMovie_OnDuplicate()
		{
			MyScrollTimeLine.TimeLine.Duplicate();
		}

		/// <summary>
		/// The single route into the property panel: it loads the object and sets the title's id,
		/// image and name. Rendering is switched off for the whole update and back on at the end.
		/// </summary>
		private void SetPropertyObject(object Value1, string NewId)
		{
			Rendering = false;
			// The editor is reloaded only when the object changes. Calling this again with the
			// current object only refreshes the title, which is how frame values are kept current
			// after an edit.
			if (MyProperties.GetObject() != Value1)
			{
				MyProperties.SetObject(Value1, NewId, MyMovie.Movie.Library);
			}
			// A null object clears all three title fields, so the title shows nothing.
			if (Value1 == null)
			{
				MyPropertyTitle.Name = default(LangText);
				MyPropertyTitle.Id = null;
				MyPropertyTitle.Image = null;
			}
			else
			{
				MyPropertyTitle.Id = NewId;
				if (Value1 is LordaNo.CustomValues.IEditableObject)
				{
					MyPropertyTitle.Image = ((LordaNo.CustomValues.IEditableObject)Value1).GetEditorImage();
					MyPropertyTitle.Name = ((LordaNo.CustomValues.IEditableObject)Value1).GetEditorName();
				}
				else
				{
					// Objects that do not provide their own editor name get a language key built
					// from their type name with a "~" prefix, the same form as the other LangText
					// keys in this class. A Frame, for example, is titled "~Frame" and has no
					// image.
					MyPropertyTitle.Name = new LangText("~" + Value1.GetType().Name);
					MyPropertyTitle.Image = null;
				}
			}
			MyPropertyTitle.Invalidate();
			Rendering = true;
		}

		/// <summary>
		/// If the item being deleted is open in the property panel, the panel switches to the
		/// timeline, so it no longer shows the removed item.
		/// </summary>
		private void MyLibrary_OnDelete(object Value)
		{
			if (MyProperties.GetObject() == Value)
			{
				SetPropertyObject(MyTimeline, MyMovie.Movie.Library.FindId(MyTimeline));
			}
		}

		/// <summary>
		/// Reacts to objects whose values changed. For the selected frame, the ruler's selection
		/// box is moved and its properties are refreshed. Guides and guide drags are passed to the
		/// ruler. Other objects are ignored.
		/// </summary>
		private void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			if (Value1 != null && Value1 == LocalChange.Get(MyMovie.Movie).SelectedFrame)
			{
				ITimelineFrame Frame = LocalChange.Get(MyMovie.Movie).SelectedFrame;
				if (Frame == null || Frame.Hidden || Frame.IsScript)
				{
					MyScrollMovie.MoveSelected(new HCRectangleD(0, 0, 0, 0));
				}
				else
				{
					// The selection box is a 100 by 100 unit square scaled by the frame zoom and
					// centred on the frame. With X = 300 and ZoomX = 2, the box starts at 300 -
					// 100 = 200 and is 200 wide. Hidden frames and script frames get an empty box.
					MyScrollMovie.MoveSelected(new HCRectangleD((float)(Frame.X - Frame.ZoomX * 50),
							(float)(Frame.Y - Frame.ZoomY * 50),
							(float)Frame.ZoomX * 100f, (float)Frame.ZoomY * 100f));
				}
				// Refreshes the property panel only when it already shows this frame. Otherwise a
				// change to a value would pull the panel away from the object the user is editing.
				if (MyProperties.GetObject() == Value1)
				{
					SetPropertyObject(Value1, ((ITimelineFrame)Value1).Time.ToString());
				}
			}
			else if (Value1 is Guide)
			{
				// A guide being moved is redrawn on the ruler.
				Guide g = (Guide)Value1;
				MyScrollMovie.MoveGuide(g);
			}
			else if (Value1 is GuideDrag)
			{
				GuideDrag g = (GuideDrag)Value1;
				MyScrollMovie.MoveGuide(g);
			}
		}

		/// <summary>
		/// Handles named changes. "Library" refreshes the library view. "TimelineTime" stores the
		/// time and redraws the header. "TimelineSelectedFrame" updates the properties and the
		/// selection box. "Saved" and unknown names do nothing.
		/// </summary>
		private void GlobalChange_OnItemChanged(string Value1)
		{
			if (Value1 != null)
			{
				switch (Value1)
				{
					case "Library":
						MyLibrary.Refresh();
						break;
					case "TimelineTime":
						// Stores the current time as the timeline's LastFrame, which SetTimeline
						// reads to reopen the timeline at this time.
						MyTimeline.TimelineData.LastFrame = LocalChange.Get(MyMovie.Movie).Time;
						MyPanelTimeLine.ShowTimeline(TimelineScrollOffsetX, LocalChange.Get(MyMovie.Movie).Time);
						break;
					case "TimelineSelectedFrame":
						ITimelineFrame Frame = LocalChange.Get(MyMovie.Movie).SelectedFrame;
						// When the selection is cleared or the frame is hidden, the property panel
						// falls back to the timeline and the selection box is emptied. A visible
						// frame is shown with its time as the id and gets a box computed as in
						// GlobalChange_OnValueChanged.
						if (Frame == null || Frame.Hidden)
						{
							SetPropertyObject(MyTimeline, MyMovie.Movie.Library.FindId(MyTimeline));
							MyScrollMovie.MoveSelected(new HCRectangleD(0, 0, 0, 0));
						}
						else
						{
							SetPropertyObject(Frame, Frame.Time.ToString());
							MyScrollMovie.MoveSelected(new HCRectangleD((float)(Frame.X - Frame.ZoomX * 50),
									(float)(Frame.Y - Frame.ZoomY * 50),
									(float)Frame.ZoomX * 100f, (float)Frame.ZoomY * 100f));
						}
						break;
					case "Saved":
						break;
				}
			}
		}

		/// <summary>
		/// Adds a library item at the centre of the visible canvas. The scroll centre, in screen
		/// units, is converted into movie coordinates.
		/// </summary>
		private void MyLibrary_OnAddSprite(object Value1, string Value2)
		{
			int x, y;
			// Removes half the canvas border and then divides out the zoom. With HorizontalCenter
			// 500, Border 40 and Zoom 200, x = (500 - 20) * (100 / 200) = 240.
			x = (int)((MyScrollMovie.HorizontalCenter - MyMovie.Border / 2) * (100f / MyMovie.Zoom));
			y = (int)((MyScrollMovie.VerticalCenter - MyMovie.Border / 2) * (100f / MyMovie.Zoom));
			AddToTimeline(Value2, x, y);
		}

		/// <summary>
		/// Places a new sprite for the named library item at X, Y on the current time. It takes
		/// care of the target layer, the frame's size, grid snapping, undo and selection.
		/// </summary>
		private void AddToTimeline(string NewName, int X, int Y)
		{
			ILibraryItem Item = MyParentMovie.Library[NewName];

            // A timeline item is checked by TimelineLoopChecker against the movie being edited. If
            // it may not be added, the user gets an error message and nothing is changed.
            if (Item.Type == LibraryItemTypes.Timeline
                && !TimelineLoopChecker.AllowAddTimeline(((TimelineData)MyMovie.Movie).ParentMovie
                    , (Timeline)Item
                    , (TimelineData)MyMovie.Movie))
            {
                MessageForm.Show(this, Lang.Get("ErrorTimelineInfinite", NewName)
                    , Lang.Get("Timeline"), "Timeline", MessageBoxButtons.OK);
                return;
            }
            
            // Rendering stays off until the sprite, frame, undo entry and selection are all in
            // place.
            Rendering = false;

			Scene MyScene = MyMovie.Movie.CurrentScene;
			Layer MyLayer = LocalChange.Get(MyMovie.Movie).SelectedLayer;
			// A missing or locked selected layer is replaced. The loop has no break, so of several
			// unlocked layers the one with the highest index is selected.
			if (MyLayer == null || MyLayer.Lock)
			{
				for (int i = 0; i < MyScene.LayerCount; i++)
				{
					if (!MyScene[i].Lock)
					{
						LocalChange.Get(MyMovie.Movie).SelectedLayer = MyScene[i];
						MyLayer = LocalChange.Get(MyMovie.Movie).SelectedLayer;
					}
				}
				// When no layer was selected, a layer is added and index 0 of the scene is
				// selected as the target. The selected frame is cleared at the same time.
				if (MyLayer == null)
				{
					MyMovie.AddLayer();
					LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
					LocalChange.Get(MyMovie.Movie).SelectedLayer = MyScene[0];
					MyLayer = LocalChange.Get(MyMovie.Movie).SelectedLayer;
				}
			}
			// The sprite is created for the chosen layer and holds the item's name. Its single
			// frame holds the time, position and size.
			Sprite MySprite = new Sprite(MyLayer);
			MySprite.ItemName = NewName;
			Frame F = new Frame(MySprite);
			// The frame starts at the shared current time, so the sprite appears from the time
			// shown on the timeline.
			F.Time = LocalChange.Get(MyMovie.Movie).Time;
			F.X = X;
			F.Y = Y;
			F.Visible = true;

            // p is the divisor that turns the item's default size into frame zoom. It stays 100
            // without snapping. With snapping it becomes GridSize times Tools.RoundDouble(100 /
            // GridSize).
            double p = 100.0D;
            if (MyMovie.Movie.SnapToGrid)
            {
                p = MyMovie.Movie.GridSize * Tools.RoundDouble(p / MyMovie.Movie.GridSize);
            }
            
            int DeltaX = 0;
            int DeltaY = 0;

            if (Item != null)
            {
                // With p = 100, an item 200 wide gets ZoomX = 2. The selection box in
                // GlobalChange_OnValueChanged is then ZoomX * 100 = 200 units wide, which is the
                // item's own width.
                F.ZoomX = Item.DefaultSize.Width / p;
                F.ZoomY = Item.DefaultSize.Height / p;

                // The offset of the item's centre from the grid. With a width of 200 and GridSize
                // 30, DeltaX = 100 % 30 = 10.
                DeltaX = (int)((Item.DefaultSize.Width / 2) % MyMovie.Movie.GridSize);
                DeltaY = (int)((Item.DefaultSize.Height / 2) % MyMovie.Movie.GridSize);
            }
            else
            {
                F.ZoomX = 100.0D / p;
                F.ZoomY = 100.0D / p;

                DeltaX = 50 % MyMovie.Movie.GridSize;
                DeltaY = 50 % MyMovie.Movie.GridSize;
            }

            if (MyMovie.Movie.SnapToGrid)
            {
                // Snapping rounds the position to the grid through Tools.RoundDouble, then adds
                // the centre offset. In the example, X becomes a multiple of 30 plus 10, and the
                // left edge X - 100 then falls on a grid line.
                F.X = (int)(MyMovie.Movie.GridSize * Tools.RoundDouble(F.X / (double)MyMovie.Movie.GridSize));
                F.Y = (int)(MyMovie.Movie.GridSize * Tools.RoundDouble(F.Y / (double)MyMovie.Movie.GridSize));

                F.X += DeltaX;
                F.Y += DeltaY;
            }

			// The frame is added to the sprite before the sprite is added to its layer, and the
			// sprite sorts itself once everything is attached.
			MySprite.AddFrame(F);
			MyLayer.AddSprite(MySprite);
			MySprite.Sort();
			// An undo entry records the sprite added to the layer. The new frame then becomes the
			// selection and the document is marked unsaved. Focus returns to the canvas so that
			// keys act on the new sprite.
			LocalChange.Get(MyMovie.Movie).Undo.AddItem(MyLayer, 0, MySprite);
			LocalChange.Get(MyMovie.Movie).SelectedFrame = F;
			LocalChange.Saved = false;
			MyMovie.Focus();
			
            Rendering = true;

		}

		/// <summary>
		/// Returns true when this tab handled the key. Returning false, including for Ctrl+V
		/// without an image and Ctrl+Plus or Ctrl+Minus without a selection, reports the key as not
		/// handled.
		/// </summary>
		public override bool RunShortcut(ShortcutKey keyData)
		{
			switch (keyData)
			{
				case var k when k == ShortcutKey.ControlRight:
					MyScrollTimeLine.IncreaseTime();
					return true;

				case var k when k == ShortcutKey.ControlLeft:
					MyScrollTimeLine.DecreaseTime();
					return true;

				case var k when k == ShortcutKey.ControlV:
					// Pastes a clipboard image as a new bitmap in the library and selects it with
					// rename. The image object is disposed once the library has its copy. Any
					// exception during the paste is swallowed, and the key still counts as
					// handled.
					if (HCClipboard.ContainsImage())
					{
						try
						{
							HCImage i = (HCImage)HCClipboard.GetImage();

							BitmapItem Item = MyMovie.Movie.Library.AddImage(i, null);
							i.Dispose();
							GlobalChange.ChangeItem("Library");
							MyLibrary.Select(Item, true);
						}
						catch
						{
						}
						return true;
					}
					break;
                // Ctrl+Plus and Ctrl+Minus move the selected sprite one step forward or backward,
                // through the same MoveSprite ids that the canvas uses.
                case var k when k == ShortcutKey.ControlPlus:
                    if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null)
                    {
                        MyScrollTimeLine.TimeLine.MoveSprite("MoveForward");
                        return true;
                    }
                    break;
                 case var k when k == ShortcutKey.ControlMinus:
                    if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null)
                    {
                        MyScrollTimeLine.TimeLine.MoveSprite("MoveBackward");
                        return true;
                    }
                    break;
			}

			return false;
		}

		public override string CurrentFolderName
		{
			get { return MyLibrary.CurrentFolderName; }
		}

        /// <summary>
        /// Maps toolbar and menu ids to case numbers. It is static, so it is built once on first
        /// use and shared by every TimelineTab.
        /// </summary>
        private static Dictionary<string, int> ToolBarIndex;

		public override void OnToolBarSelect(object Value1, string NewId)
		{
			try
			{
				if (NewId != null)
				{
                    // The table is built lazily on the first selection that is not null. A
                    // duplicate key would make Add throw, and the catch at the end of this method
                    // would then log the error.
                    if (ToolBarIndex == null)
                    {
                        Dictionary<string, int> dict = new Dictionary<string, int>(80);
                        dict.Add("EditMovie", 0);
                        dict.Add("Import", 1);
                        dict.Add("Undo", 2);
                        dict.Add("Redo", 3);
                        dict.Add("AddTimeline", 4);
                        dict.Add("EditTimeline", 5);
                        dict.Add("AddRightTriangle", 6);
                        dict.Add("AddStar", 7);
                        dict.Add("AddSegment", 8);
                        dict.Add("AddDonut", 9);
                        dict.Add("AddDonutSegment", 10);
                        dict.Add("AddArrow", 11);
                        dict.Add("AddPlus", 12);
                        dict.Add("AddDiamond", 13);
                        dict.Add("AddRegularShape", 14);
                        dict.Add("AddRegularBorder", 15);
                        dict.Add("AddStamp", 16);
                        dict.Add("AddTear", 17);
                        dict.Add("TimelineZoomPlus", 18);
                        dict.Add("TimelineZoomMinus", 19);
                        dict.Add("ZoomPlus", 20);
                        dict.Add("ZoomMinus", 21);
                        dict.Add("Drawing", 22);
                        dict.Add("AddLayer", 23);
                        dict.Add("AddImage", 24);
                        dict.Add("AddGIF", 25);
                        dict.Add("AddCursor", 26);
                        dict.Add("AddSound", 27);
                        dict.Add("AddTriangle", 28);
                        dict.Add("AddText", 29);
                        dict.Add("AddTextBox", 30);
                        dict.Add("AddInputText", 31);
                        dict.Add("AddInputMultilineText", 32);
                        dict.Add("AddInputPassword", 33);
                        dict.Add("AddInputHidden", 34);
                        dict.Add("AddLink", 35);
                        dict.Add("AddRectangle", 36);
                        dict.Add("AddRoundRectangle", 37);
                        dict.Add("AddLine", 38);
                        dict.Add("AddCircle", 39);
                        dict.Add("AddHotSpot", 40);
                        dict.Add("AddButton", 41);
                        dict.Add("AddToggleButton", 42);
                        dict.Add("AddYouTube", 43);
                        dict.Add("AddVimeo", 44);
                        dict.Add("AddImageViewer", 45);
                        dict.Add("AddImageSequence", 46);
                        dict.Add("AddPage", 47);
                        dict.Add("AddFolder", 48);
                        dict.Add("Grid", 49);
                        dict.Add("Guides", 50);
                        dict.Add("ClearGuides", 51);
                        dict.Add("Transform", 52);
                        dict.Add("TimelineEnd", 53);
                        dict.Add("TimelineStart", 54);
                        dict.Add("TimelineForward", 55);
                        dict.Add("TimelineBackward", 56);
                        dict.Add("AlignTops", 57);
                        dict.Add("AlignLefts", 58);
                        dict.Add("AlignRights", 59);
                        dict.Add("AlignBottoms", 60);
                        dict.Add("AlignVCenters", 61);
                        dict.Add("AlignHCenters", 62);
                        dict.Add("AlignHeights", 63);
                        dict.Add("AlignWidths", 64);
                        dict.Add("AlignSize", 65);
                        dict.Add("AlignSpaceH", 66);
                        dict.Add("AlignSpaceV", 67);
                        dict.Add("AlignSpaceCentersH", 68);
                        dict.Add("AlignSpaceCentersV", 69);
                        dict.Add("AlignCenterH", 70);
                        dict.Add("AlignCenterV", 71);
                        dict.Add("SelectNone", 72);
                        dict.Add("SelectAll", 73);
                        // All three sort ids share case 74. The case tells them apart through
                        // NewId, which it stores as the new setting.
                        dict.Add("SortNone", 74);
                        dict.Add("SortType", 74);
                        dict.Add("SortAlphabetically", 74);
                        dict.Add("CSSFile", 75);
                        dict.Add("XMLFile", 76);
                        dict.Add("ScriptFile", 77);
                        ToolBarIndex = dict;
                    }

                    int i;
                    // Ids not in the table do nothing, so buttons handled elsewhere can reach this
                    // method without effect.
                    if (ToolBarIndex.TryGetValue(NewId, out i))
                    {
                        switch (i)
                        {
                            case 78:
                                break;
                            case 0:
                                Parent.Controls.HostControl.ShowTab("Movie", null);
                                break;
                            case 1:
                                Import();
                                break;
                            case 2:
                                Rendering = false;
                                // Undo may return a single object or an array. Only the first
                                // element of a non-empty array decides what gets selected
                                // afterwards.
                                object o = LocalChange.Get(MyMovie.Movie).Undo.RunUndo();
                                if (o is object[] && ((object[])o).Length > 0)
                                {
                                    o = ((object[])o)[0];
                                }

                                // After undo on a movie or a frame, the property panel shows that
                                // object. The frame is selected again only if it is neither locked
                                // nor hidden. A movie clears the selection.
                                if (o is Movie || o is ITimelineFrame)
                                {
                                    SetPropertyObject(o, null);
                                    if (o is ITimelineFrame)
                                    {
                                        if (!((ITimelineFrame)o).Locked && !((ITimelineFrame)o).Hidden)
                                        {
                                            LocalChange.Get(MyMovie.Movie).SelectedFrame = (ITimelineFrame)o;
                                        }
                                        else
                                        {
                                            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                                        }
                                    }
                                    else
                                    {
                                        LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                                    }
                                }
                                else if (o is Layer)
                                {
                                    // A layer, sprite or frame-script result lets the editor pick
                                    // the frame to select inside it through SelectNextFrame.
                                    LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Layer)o);
                                }
                                else if (o is Sprite)
                                {
                                    LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Sprite)o);
                                }
                                else if (o is FrameScripts)
                                {
                                    LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((FrameScripts)o);
                                }
                                MyMovie.Refresh();
                                Invalidate();
                                Rendering = true;
                                break;

                            case 3:
                                Rendering = false;
                                // Redo follows the same steps as undo. Only the layer branch is
                                // absent, so a redo that returns a layer keeps the current
                                // selection.
                                object obj = LocalChange.Get(MyMovie.Movie).Undo.RunRedo();
                                if (obj is object[] && ((object[])obj).Length > 0)
                                {
                                    obj = ((object[])obj)[0];
                                }
                                if (obj is Movie || obj is ITimelineFrame)
                                {
                                    SetPropertyObject(obj, null);
                                    if (obj is ITimelineFrame)
                                    {
                                        if (!((ITimelineFrame)obj).Locked && !((ITimelineFrame)obj).Hidden)
                                        {
                                            LocalChange.Get(MyMovie.Movie).SelectedFrame = (ITimelineFrame)obj;
                                        }
                                        else
                                        {
                                            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                                        }
                                    }
                                    else
                                    {
                                        LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                                    }
                                }
                                else if (obj is Sprite)
                                {
                                    LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Sprite)obj);
                                }
                                else if (obj is FrameScripts)
                                {
                                    LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((FrameScripts)obj);
                                }
                                MyMovie.Refresh();
                                Invalidate();
                                Rendering = true;
                                break;

                            case 4:
                                AddTimeline();
                                break;
                            case 5:
                                SetPropertyObject(MyTimeline, MyMovie.Movie.Library.FindId(MyTimeline));
                                break;

                            case 6:
                                AddShape(new RightTriangle());
                                break;
                            case 7:
                                AddShape(new Star());
                                break;
                            case 8:
                                AddShape(new Segment());
                                break;
                            case 9:
                                AddShape(new Donut());
                                break;
                            case 10:
                                AddShape(new DonutSegment());
                                break;
                            case 11:
                                AddShape(new Arrow());
                                break;
                            case 12:
                                AddShape(new Plus());
                                break;
                            case 13:
                                AddShape(new Diamond());
                                break;
                            case 14:
                                AddShape(new RegularShape());
                                break;
                            case 15:
                                AddShape(new RegularBorder());
                                break;
                            case 16:
                                AddShape(new Stamp());
                                break;
                            case 17:
                                AddShape(new Tear());
                                break;

                            case 18:
                                // Timeline zoom steps by 2. The check comes before the step, so
                                // from 14 one click reaches 16 and the next click is ignored. The
                                // lower bound works the same way at 2. The panel's FrameZoom is
                                // kept equal to it.
                                if (MyScrollTimeLine.Zoom < 16)
                                {
                                    Rendering = false;
                                    MyScrollTimeLine.Zoom += 2;
                                    MyPanelTimeLine.FrameZoom = MyScrollTimeLine.Zoom;
                                    Rendering = true;
                                }
                                break;

                            case 19:
                                if (MyScrollTimeLine.Zoom > 2)
                                {
                                    Rendering = false;
                                    MyScrollTimeLine.Zoom -= 2;
                                    MyPanelTimeLine.FrameZoom = MyScrollTimeLine.Zoom;
                                    Rendering = true;
                                }
                                break;

                            case 20:
                                // Canvas zoom steps by 10 inside 20 to 400. From 390, a click
                                // reaches 400 and further clicks are ignored. The label is updated
                                // after Rendering is turned back on.
                                if (MyMovie.Zoom < 400)
                                {
                                    Rendering = false;
                                    MyMovie.Zoom += 10;
                                    MyScrollMovie.Invalidate();
                                    Rendering = true;
                                    ZoomLabel.Text = new LangText(MyMovie.Zoom + "%");
                                }
                                break;

                            case 21:
                                if (MyMovie.Zoom > 20)
                                {
                                    Rendering = false;
                                    MyMovie.Zoom -= 10;
                                    MyScrollMovie.Invalidate();
                                    Rendering = true;
                                    ZoomLabel.Text = new LangText(MyMovie.Zoom + "%");
                                }
                                break;

                            case 22:
                                // A new drawing starts with one layer named by the language text
                                // for "Shape" followed by "1". It is then filed like the other new
                                // items through AddDrawing.
                                string s2 = MyParentMovie.Library.GetNewDrawingName();
                                DrawingData R = new DrawingData(MyMovie.Movie);
                                DrawingLayer L = new DrawingLayer();
                                L.Name = Lang.Get("Shape") + "1";
                                L.Refresh();
                                R.Add(L);

                                AddDrawing(R, s2);
                                break;

                            case 23:
                                // The new layer becomes both the shared selected layer and the
                                // selection in the timeline view, so the next sprite added goes
                                // onto it.
                                Layer MyNewLayer = MyMovie.AddLayer();
                                LocalChange.Get(MyMovie.Movie).SelectedLayer = MyNewLayer;
                                MyScrollTimeLine.SelectLayer(MyNewLayer, true);
                                break;

                            case 24:
                                AddImage();
                                break;
                            case 25:
                                AddGIF();
                                break;
                            case 26:
                                AddCursor();
                                break;
                            case 27:
                                AddSound();
                                break;
                            case 28:
                                AddShape(new Triangle());
                                break;
                            case 29:
                                AddText();
                                break;
                            case 30:
                                AddTextBox();
                                break;
                            case 31:
                                AddInputText();
                                break;
                            case 32:
                                AddInputMultilineText();
                                break;
                            case 33:
                                AddInputPassword();
                                break;
                            case 34:
                                AddInputHidden();
                                break;

                            case 35:
                                AddLink();
                                break;
                            case 36:
                                AddBox();
                                break;
                            case 37:
                                AddRoundBox();
                                break;
                            case 38:
                                AddLine();
                                break;
                            case 39:
                                AddShape(new Circle());
                                break;
                            case 40:
                                AddHotSpot();
                                break;
                            case 41:
                                AddButton();
                                break;
                            case 42:
                                AddToggleButton();
                                break;
                            case 43:
                                AddYouTube();
                                break;
                            case 44:
                                AddVimeo();
                                break;
                            case 45:
                                AddImageViewer();
                                break;
                            case 46:
                                AddImageSequence();
                                break;
                            case 47:
                                AddPage();
                                break;

                            case 48:
                                // A new library folder is selected with rename, so the user can
                                // name it at once. The document is marked unsaved.
                                LibraryFolder F = MyParentMovie.Library.AddFolder();
                                Rendering = false;
                                GlobalChange.ChangeItem("Library");
                                MyLibrary.Select(F, true);
                                LocalChange.Saved = false;
                                Rendering = true;
                                break;

                            case 49:
                                // The grid and guide dialogs are modal and owned by the form that
                                // holds this tab.
                                MovieGridForm AddMyForm = MovieGridForm.Create(MyMovie.Movie);
                                AddMyForm.ShowDialog(FindForm());
                                break;

                            case 50:
                                GuideForm g = GuideForm.Create(MyMovie.Movie);
                                g.ShowDialog(FindForm());
                                break;
                            case 51:
                                // Clears every guide of the current scene at once.
                                MyMovie.Movie.CurrentScene.ClearGuides();
                                break;

                            case 52:
                                Transform();
                                break;

                            case 53:
                                MyScrollTimeLine.GoToEnd();
                                break;
                            case 54:
                                MyScrollTimeLine.GoToStart();
                                break;
                            case 55:
                                MyScrollTimeLine.GoForward();
                                break;
                            case 56:
                                MyScrollTimeLine.GoBackward();
                                break;
                            case 57:
                                AlignItems.AlignTops(MyMovie.Movie);
                                break;
                            case 58:
                                AlignItems.AlignLefts(MyMovie.Movie);
                                break;
                            case 59:
                                AlignItems.AlignRights(MyMovie.Movie);
                                break;
                            case 60:
                                AlignItems.AlignBottoms(MyMovie.Movie);
                                break;
                            case 61:
                                AlignItems.AlignVCenters(MyMovie.Movie);
                                break;
                            case 62:
                                AlignItems.AlignHCenters(MyMovie.Movie);
                                break;
                            case 63:
                                AlignItems.AlignHeights(MyMovie.Movie);
                                break;
                            case 64:
                                AlignItems.AlignWidths(MyMovie.Movie);
                                break;
                            case 65:
                                AlignItems.AlignSizes(MyMovie.Movie);
                                break;
                            case 66:
                                AlignItems.AlignSpaceH(MyMovie.Movie);
                                break;
                            case 67:
                                AlignItems.AlignSpaceV(MyMovie.Movie);
                                break;
                            case 68:
                                AlignItems.AlignSpaceCentersH(MyMovie.Movie);
                                break;
                            case 69:
                                AlignItems.AlignSpaceCentersV(MyMovie.Movie);
                                break;
                            case 70:
                                AlignItems.AlignCenterH(MyMovie.Movie);
                                break;
                            case 71:
                                AlignItems.AlignCenterV(MyMovie.Movie);
                                break;
                            case 72:
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                                break;
                            case 73:
                                SelectAll();
                                break;

                            case 74:
                                // The setting is written and saved only when it changes. Sorting
                                // still runs on every choice, and the library view is refreshed
                                // only when Sort reports true.
                                string OldLibarySort = SoftwareSettings.GetString("LibarySort", "SortNone");
                                if (OldLibarySort != NewId)
                                {
                                    SoftwareSettings.SetString("LibarySort", NewId);
                                    SoftwareSettings.Save();
                                    UpdateSort();
                                }
                                if (MyParentMovie.Library.Sort())
                                {
                                    GlobalChange.ChangeItem("Library");
                                }
                                break;

                            case 75:
                                AddCSSFile();
                                break;

                            case 76:
                                AddXMLFile();
                                break;

                            case 77:
                                AddScriptFile();
                                break;
                        }
                    }
				}
			}
			catch (Exception ex)
			{
				// Any failure in a toolbar action is logged together with the id that caused it,
				// and is not passed on to the caller.
				Tools.TrackError("MainMenu " + ex.ToString() + "," + NewId);
			}
		}

		/// <summary>
		/// Selects every sprite of an unlocked layer whose state at the current time is visible.
		/// For each sprite, the last frame at or before that time decides.
		/// </summary>
		private void SelectAll()
		{
			Scene MyScene = MyMovie.Movie.CurrentScene;
			Frame MyTimelineFrame = null;
			Frame TimelineFrame;
			int NewTime = LocalChange.Get(MyMovie.Movie).Time;
			for (int i = 0; i < MyScene.LayerCount; i++)
			{
				if (!MyScene[i].Lock)
				{
					for (int j = 0; j < MyScene[i].Count; j++)
					{
						// Reset for each sprite, so a visible frame from one sprite does not carry
						// over to the next.
						MyTimelineFrame = null;
						for (int k = 0; k < MyScene[i][j].Count; k++)
						{
							TimelineFrame = MyScene[i][j][k];
							// The loop keeps the latest frame up to the current time, clears it
							// when an invisible frame comes later, and stops at the first frame
							// after the time. Frames at 0 visible, 10 invisible and 20 visible
							// select nothing at time 15, and select the frame at 20 at time 25.
							if (TimelineFrame.Visible && TimelineFrame.Time <= NewTime)
							{
								MyTimelineFrame = TimelineFrame;
							}
							else if (!TimelineFrame.Visible && TimelineFrame.Time <= NewTime)
							{
								MyTimelineFrame = null;
							}
							else if (TimelineFrame.Time > NewTime)
							{
								break;
							}
						}
						if (MyTimelineFrame != null)
						{
							LocalChange.Get(MyMovie.Movie).SelectFrame((ITimelineFrame)MyTimelineFrame);
						}
					}
				}
			}
		}

		/// <summary>
		/// The transform dialog opens only when a frame is selected, for the toolbar and the canvas
		/// alike.
		/// </summary>
		private void Transform()
		{
			if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null)
			{
				TransformForm P = TransformForm.Create(MyMovie.Movie);
				P.ShowDialog(FindForm());
			}
		}

		/// <summary>
		/// The new-image dialog can end in three ways: Import hands over to the normal import, OK
		/// creates a blank image, and any other result does nothing.
		/// </summary>
		private void AddImage()
		{
			NewImageForm NewImageDialog = NewImageForm.Create(MyMovie.Movie);
			DialogResult NewImageDialogResult = NewImageDialog.ShowDialog(FindForm());
			if (NewImageDialogResult == DialogResult.Import)
			{
				Import();
			}
			else if (NewImageDialogResult == DialogResult.OK)
			{
				// Creates an image of the chosen size, fills it with the chosen colour and
				// disposes the graphics before the library takes the image.
				HCImage MyImage = new HCImage(NewImageDialog.NewWidth, NewImageDialog.NewHeight);
				HCGraphics g = HCGraphics.FromImage(MyImage);
				g.VerySmooth();
				g.Clear(NewImageDialog.NewColor);
				g.Dispose();
				BitmapItem NewFile = MyMovie.Movie.Library.AddImage(MyImage, null);
                NewFile.Folder = MyLibrary.CurrentFolderName;
				Rendering = false;
				GlobalChange.ChangeItem("Library");
				if (NewFile != null)
				{
					MyLibrary.Select(NewFile, true);
				}
				SetPropertyObject(NewFile, MyMovie.Movie.Library.GetName(NewFile));
				LocalChange.Saved = false;
				Rendering = true;
			}
		}

		/// <summary>
		/// Imports one or more GIF files. Each file is added under its file name without extension.
		/// A failure in one file is reported and the loop goes on with the next.
		/// </summary>
		private void AddGIF()
		{
			OpenFileDialog MyOpenDialog = new OpenFileDialog();
			// The dialog opens in the folder last used for import when that folder still exists.
			// Any error from the check is ignored and the default folder is used.
			string LastDir = SoftwareSettings.GetString("LastImportDir");
			try
			{
				if (System.IO.Directory.Exists(LastDir))
				{
					MyOpenDialog.InitialDirectory = LastDir;
				}
			}
			catch { }
			MyOpenDialog.Filter = Lang.Get("GIF") + "|*.gif;";
			MyOpenDialog.Multiselect = true;
			if (MyOpenDialog.ShowDialog(FindForm()) == DialogResult.OK)
			{
				// The folder of the first selected file becomes the new default for every later
				// import dialog of this class.
				if (MyOpenDialog.FileNames.Length > 0)
				{
					SoftwareSettings.SetString("LastImportDir", System.IO.Path.GetDirectoryName(MyOpenDialog.FileNames[0]));
					SoftwareSettings.Save();
				}
				bool Allow;
				GIFItem NewFile = null;
				string FileName = null;
				for (int i = 0; i < MyOpenDialog.FileNames.Length; i++)
				{
					try
					{
						Allow = true;
						FileName = System.IO.Path.GetFileNameWithoutExtension(MyOpenDialog.FileNames[i]);
						if (MyParentMovie.Library.Contains(FileName))
						{
							DialogResult Result = MessageForm.Show(this, Lang.Get("ErrorFileExists", FileName), Lang.Get("Import"), "Import", MessageBoxButtons.OKCancel);
							// A name clash asks for confirmation. Any answer other than OK skips
							// only this file, and the rest of the batch continues.
							if (Result != DialogResult.OK)
							{
								Allow = false;
							}
						}
						if (Allow)
						{
							NewFile = MyParentMovie.Library.AddGIF(FileName, HCIO.LoadBytes(MyOpenDialog.FileNames[i]), MyOpenDialog.FileNames[i]);
							NewFile.Folder = MyLibrary.CurrentFolderName;
						}
					}
					catch (Exception ex)
					{
						// The error message names the file type. Its OK or Cancel answer is not
						// used, so the rest of the batch is tried either way.
						MessageForm.Show(this, Lang.Get("ErrorImage") + "\r\n\r\n" + ex.Message, Lang.Get("GIF"), "GIF", MessageBoxButtons.OKCancel);
					}
				}
				// After the batch, the library is refreshed once and the last file added is
				// selected with rename. The document is marked unsaved even when no file was
				// added.
				Rendering = false;
				GlobalChange.ChangeItem("Library");
				if (NewFile != null)
				{
					MyLibrary.Select(NewFile, true);
				}
				SetPropertyObject(NewFile, FileName);
				LocalChange.Saved = false;
				Rendering = true;
			}
		}

		/// <summary>
		/// Works like AddGIF, with .cur files added through AddCursor.
		/// </summary>
		private void AddCursor()
		{
			OpenFileDialog MyOpenDialog = new OpenFileDialog();
			string LastDir = SoftwareSettings.GetString("LastImportDir");
			try
			{
				if (System.IO.Directory.Exists(LastDir))
				{
					MyOpenDialog.InitialDirectory = LastDir;
				}
			}
			catch { }
			MyOpenDialog.Filter = Lang.Get("Cursor") + "|*.cur;";
			MyOpenDialog.Multiselect = true;
			if (MyOpenDialog.ShowDialog(FindForm()) == DialogResult.OK)
			{
				if (MyOpenDialog.FileNames.Length > 0)
				{
					SoftwareSettings.SetString("LastImportDir", System.IO.Path.GetDirectoryName(MyOpenDialog.FileNames[0]));
					SoftwareSettings.Save();
				}
				bool Allow;
				CursorItem NewFile = null;
				string FileName = null;
				for (int i = 0; i < MyOpenDialog.FileNames.Length; i++)
				{
					try
					{
						Allow = true;
						FileName = System.IO.Path.GetFileNameWithoutExtension(MyOpenDialog.FileNames[i]);
						if (MyParentMovie.Library.Contains(FileName))
						{
							DialogResult Result = MessageForm.Show(this, Lang.Get("ErrorFileExists", FileName), Lang.Get("Import"), "Import", MessageBoxButtons.OKCancel);
							if (Result != DialogResult.OK)
							{
								Allow = false;
							}
						}
						if (Allow)
						{
							NewFile = MyParentMovie.Library.AddCursor(FileName, HCIO.LoadBytes(MyOpenDialog.FileNames[i]), MyOpenDialog.FileNames[i]);
							NewFile.Folder = MyLibrary.CurrentFolderName;
						}
					}
					catch (Exception ex)
					{
						MessageForm.Show(this, Lang.Get("ErrorImage") + "\r\n\r\n" + ex.Message, Lang.Get("Cursor"), "Cursor", MessageBoxButtons.OKCancel);
					}
				}
				Rendering = false;
				GlobalChange.ChangeItem("Library");
				if (NewFile != null)
				{
					MyLibrary.Select(NewFile, true);
				}
				SetPropertyObject(NewFile, FileName);
				LocalChange.Saved = false;
				Rendering = true;
			}
		}

		/// <summary>
		/// Works like AddGIF for .mp3 and .wav files, except that WAV files are converted before
		/// they are stored.
		/// </summary>
		private void AddSound()
		{
			OpenFileDialog MyOpenDialog = new OpenFileDialog();
			string LastDir = SoftwareSettings.GetString("LastImportDir");
			try
			{
				if (System.IO.Directory.Exists(LastDir))
				{
					MyOpenDialog.InitialDirectory = LastDir;
				}
			}
			catch { }
			MyOpenDialog.Filter = Lang.Get("Sound") + "|*.mp3;*.wav;";
			MyOpenDialog.Multiselect = true;
			if (MyOpenDialog.ShowDialog(FindForm()) == DialogResult.OK)
			{
				if (MyOpenDialog.FileNames.Length > 0)
				{
					SoftwareSettings.SetString("LastImportDir", System.IO.Path.GetDirectoryName(MyOpenDialog.FileNames[0]));
					SoftwareSettings.Save();
				}
				bool Allow;
				SoundItem NewFile = null;
				string FileName = null;
				for (int i = 0; i < MyOpenDialog.FileNames.Length; i++)
				{
					try
					{
						Allow = true;
						FileName = System.IO.Path.GetFileNameWithoutExtension(MyOpenDialog.FileNames[i]);
						if (MyParentMovie.Library.Contains(FileName))
						{
							DialogResult Result = MessageForm.Show(this, Lang.Get("ErrorFileExists", FileName), Lang.Get("Import"), "Import", MessageBoxButtons.OKCancel);
							if (Result != DialogResult.OK)
							{
								Allow = false;
							}
						}
						if (Allow)
						{
							string SoundFileName = MyOpenDialog.FileNames[i];
							// A WAV file is converted with Lame to MP3 in a fixed temp file, and
							// the bytes of that MP3 are stored. The original path is still passed
							// as the source. Each later WAV in the batch overwrites the same temp
							// file.
							if (Tools.StringToLower(SoundFileName).EndsWith(".wav"))
							{
								SoundFileName = SystemInformation.TempFolder + System.IO.Path.DirectorySeparatorChar + "Temp.mp3";
								Lame.WavToMp3(MyOpenDialog.FileNames[i], SoundFileName);
							}
							NewFile = MyParentMovie.Library.AddSound(FileName, HCIO.LoadBytes(SoundFileName), MyOpenDialog.FileNames[i]);
							NewFile.Folder = MyLibrary.CurrentFolderName;
						}
					}
					catch (Exception ex)
					{
						MessageForm.Show(this, Lang.Get("ErrorSound") + "\r\n\r\n" + ex.Message, Lang.Get("Sound"), "Sound", MessageBoxButtons.OKCancel);
					}
				}
				Rendering = false;
				GlobalChange.ChangeItem("Library");
				if (NewFile != null)
				{
					MyLibrary.Select(NewFile, true);
				}
				SetPropertyObject(NewFile, FileName);
				LocalChange.Saved = false;
				Rendering = true;
			}
		}

		/// <summary>
		/// Every Add method below follows one pattern. The library creates the item and reports its
		/// name, the item goes into the library folder open now, the library view is refreshed and
		/// the item is selected, and the document is marked unsaved. Last, the property panel shows
		/// the new item.
		/// </summary>
		private void AddScriptFile()
		{
			string NewName = null;
			ScriptFile NewFile = MyParentMovie.Library.AddScriptFile(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;
			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddCSSFile()
		{
			string NewName = null;
            CSSFile NewFile = MyParentMovie.Library.AddCSSFile(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;
			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddXMLFile()
		{
			string NewName = null;
			XMLFile NewFile = MyParentMovie.Library.AddXMLFile(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;
			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		/// <summary>
		/// Text items are selected without rename, unlike files, shapes and buttons, which are
		/// selected with rename.
		/// </summary>
		private void AddText()
		{
			string NewName = null;
			Text NewFile = MyParentMovie.Library.AddText("Text", out NewName);
            NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, false);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddTextBox()
		{
			string NewName = null;
			TextBox NewFile = MyParentMovie.Library.AddTextBox("Text", out NewName);
            NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, false);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddInputText()
		{
			string NewName = null;
			InputText NewFile = MyParentMovie.Library.AddInputText("", out NewName);
            NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, false);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddInputMultilineText()
		{
			string NewName = null;
			InputText NewFile = MyParentMovie.Library.AddInputMultilineText("", out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, false);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddInputPassword()
		{
			string NewName = null;
			InputText NewFile = MyParentMovie.Library.AddInputPassword("", out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, false);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddInputHidden()
		{
			string NewName = null;
			InputHidden NewFile = MyParentMovie.Library.AddInputHidden("", out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, false);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddLink()
		{
			string NewName = null;
            Link NewFile = MyParentMovie.Library.AddLink("Link", out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, false);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddBox()
		{
			string NewName = null;
			Box NewFile = MyParentMovie.Library.AddBox(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddRoundBox()
		{
			string NewName = null;
			RoundBox NewFile = MyParentMovie.Library.AddRoundBox(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}
        
		private void AddLine()
		{
			string NewName = null;
			Line NewFile = MyParentMovie.Library.AddLine(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		/// <summary>
		/// One method serves every vector shape in the toolbar. The caller passes in a new instance
		/// of the shape type it wants.
		/// </summary>
		private void AddShape(Shape NewShape)
		{
			string NewName = null;
			Shape NewFile = MyParentMovie.Library.AddShape(NewShape, out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddDrawing(DrawingData NewData, string NewName)
		{
			Drawing NewFile = MyParentMovie.Library.AddDrawing(NewData, NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		/// <summary>
		/// A new timeline gets one layer at once, so sprites can be placed on it when it is opened.
		/// </summary>
		private void AddTimeline()
		{
			string NewName = null;
			Timeline NewFile = MyMovie.Movie.Library.AddTimeline(MyParentMovie, out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;
			NewFile.TimelineData.CurrentScene.AddLayer();

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddHotSpot()
		{
			string NewName = null;
			HotSpot NewFile = MyMovie.Movie.Library.AddHotSpot(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddButton()
		{
			string NewName = null;
            Button NewFile = MyParentMovie.Library.AddButton("Text", out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddToggleButton()
		{
			string NewName = null;
            Button NewFile = MyParentMovie.Library.AddToggleButton("Text", out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddYouTube()
		{
			string NewName = null;
			YouTube NewFile = MyParentMovie.Library.AddYouTube(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddVimeo()
		{
			string NewName = null;
			Vimeo NewFile = MyParentMovie.Library.AddVimeo(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddImageViewer()
		{
			string NewName = null;
			ImageViewer NewFile = MyParentMovie.Library.AddImageViewer(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddImageSequence()
		{
			string NewName = null;
			ImageSequence NewFile = MyParentMovie.Library.AddImageSequence(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		private void AddPage()
		{
			string NewName = null;
            Page NewFile = MyParentMovie.Library.AddPage(out NewName);
			NewFile.Folder = MyLibrary.CurrentFolderName;

			Rendering = false;
			GlobalChange.ChangeItem("Library");
			MyLibrary.Select(NewFile, true);
			LocalChange.Saved = false;
			SetPropertyObject(NewFile, NewName);
			Rendering = true;
		}

		/// <summary>
		/// Clears the shared selection and empties the property panel and its title.
		/// </summary>
		private void ClearSelected()
		{
			LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
			SetPropertyObject(null, null);
		}

		/// <summary>
		/// The panel manager always fills the whole tab. The panels inside are laid out by the
		/// manager.
		/// </summary>
		protected override void OnResize()
		{
			MyPanelManager.Size = Size;
		}
	}
}
