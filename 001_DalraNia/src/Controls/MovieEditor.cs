/*
 * An editing canvas for a movie or timeline scene. It draws the scene inside a padded border and
 * accepts library items and guides dragged in from outside. It selects, moves, resizes, rotates
 * and flips the selected frames through the mouse, keyboard shortcuts and a context menu. Every
 * conversion from pixels to movie units subtracts half of MyBorder and scales by 100 / Zoom, so
 * the scene's (0, 0) sits at control point (Border / 2, Border / 2). Mouse handling is a small
 * state machine: OnMouseDown sets GrabbedGuide, Grabbed or GrabbedSelection, OnMouseMove acts on
 * the one that is set, OnMouseUp clears it, and CheckMove updates the hover target between
 * presses.
 */
using System;
using LordaNo;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.CustomValues;
using LordaNo.Controls;
using PeldeLia.Menus;
using Keys = System.Windows.Forms.Keys;

namespace DalraNia.Controls
{
	partial class MovieEditor : HCControl, IKeyControl
	{
		#region Variables

		//----------

		public event VString OnMoveSprite;
		/// <summary>
		/// Raised on drop with the library item's name and the drop point in movie units; after it
		/// returns, the editor reads the selection to find the new sprite.
		/// </summary>
		public event VStringIntInt OnDropSprite;
		/// <summary>
		/// Gets the pointer in screen coordinates, or (-1, -1) when the pointer leaves or a handle
		/// drag is under way.
		/// </summary>
		public event VIntInt OnMove;
		/// <summary>
		/// Gets the screen position of the scene origin and the zoom; see MovieEditor_Move.
		/// </summary>
		public event VIntIntInt OnMoveScroll;

		/// <summary>
		/// Command events with no arguments; each is raised only when it has a subscriber.
		/// </summary>
		public event VEmpty OnEdit;
		public event VEmpty OnEditMovie;
		public event VEmpty OnDelete;
		public event VEmpty OnDuplicate;
		public event VEmpty OnTransform;

		//----------

		private int MyBorder = 800;
		/// <summary>
		/// Sprite context menu. OnMouseUp reaches its items by index (2 to 5, 9 and 10), so those
		/// indexes depend on the AddItem order in the constructor.
		/// </summary>
		private PopupMenu MyMenu = new PopupMenu();
		/// <summary>
		/// Shown on right-click when there is no selected frame or the selected frame is a script.
		/// </summary>
		private PopupMenu MyMovieMenu = new PopupMenu();
		/// <summary>
		/// The scene holder being edited. Load replaces it, and it is the argument passed to
		/// LocalChange.Get for selection, time and undo.
		/// </summary>
		private ISceneHolder MyMovie = new Movie();
		/// <summary>
		/// Control-pixel position of the last applied drag step, after grid snapping; the next
		/// step's delta is measured from it.
		/// </summary>
		private HCPoint LastGrab = new HCPoint();
		/// <summary>
		/// Offset in movie units from the grabbed frame's X/Y to the grab point. ToGuideSnap
		/// removes it so the frame's origin, not the pointer, is matched against guides.
		/// </summary>
		private HCPoint LastOffset = new HCPoint();
		/// <summary>
		/// Last pointer position seen; OnDoubleClick re-runs hit testing there.
		/// </summary>
		private HCPoint LastMove = new HCPoint();
		/// <summary>
		/// Unzoomed size of the item being dragged in; used to draw its outline and to align it to
		/// the grid.
		/// </summary>
		private HCSize MyDropSize = new HCSize();
		/// <summary>
		/// Control-pixel centre of the drop outline, or the point where a guide being dragged in
		/// would land.
		/// </summary>
		private HCPoint MyDropPoint = new HCPoint(0, 0);
		/// <summary>
		/// Corners of the rubber band in control pixels; GetSelection reorders them so StartGrab is
		/// the top-left.
		/// </summary>
		private HCPoint StartGrab = new HCPoint();
		private HCPoint EndGrab = new HCPoint();
		/// <summary>
		/// Press state set by OnMouseDown and cleared by OnMouseUp: dragging a frame, dragging a
		/// guide, or drawing a selection band.
		/// </summary>
		private bool Grabbed = false;
		private bool GrabbedGuide = false;
		private bool GrabbedSelection = false;
		/// <summary>
		/// Hit-test result under the pointer (sprite and handle type); set by CheckMove and after a
		/// sprite drop.
		/// </summary>
		private GrabDetails CurrentOver = null;
		/// <summary>
		/// Time of the last press that selected or grabbed a frame; OnMouseMove ignores movement
		/// for 0.2 s after it.
		/// </summary>
		private DateTime InitalSelect = DateTime.Now;
		private bool MyShowDrop = false;
		private bool MyShowDropGuide = false;
		/// <summary>
		/// True when the guide being dragged in is vertical, so OnRender draws a vertical line at
		/// MyDropPoint.X.
		/// </summary>
		private bool MyDropGuideVertical = false;
		/// <summary>
		/// Guide under the pointer as found by CheckMove, and the guide being moved while
		/// GrabbedGuide is set.
		/// </summary>
		private Guide CurrentGuideOver = null;

		#endregion
		#region Initialize

		//----------

		public MovieEditor()
			: base()
		{
			IsSolid = true;
			Selectable = true;
			AllowDrop = true;

			// The document starts out saved; GlobalChange_OnValueChanged clears this flag on most
			// later changes.
			LocalChange.Saved = true;
			// Edits made elsewhere reach this view through these two global notifications.
			GlobalChange.OnValueChanged += GlobalChange_OnValueChanged;
			GlobalChange.OnItemChanged += GlobalChange_OnItemChanged;

			//--------------------------------------------------

			MyMovieMenu .AddItem(new HCMenuItem("~EditMovie",        "EditMovie",        ImageManager.Get("Movie"), OnMenuPress));

			// The second argument is the id that OnMenuPress switches on. Entries 2 to 5 are the
			// four reorder items, 9 is Visible and 10 is Transition; OnMouseUp refers to them by
			// those numbers.
			MyMenu .AddItem(new HCMenuItem("~Edit",          "Edit",           ImageManager.Get("Edit"), OnMenuPress));
			MyMenu .AddItem(new HCMenuItem("~EditMovie",     "EditMovie",      ImageManager.Get("Movie"), OnMenuPress));
			MyMenu .AddItem(new HCMenuItem("~MoveToFront",   "MoveToFront",    ImageManager.Get("Top"), OnMenuPress));
			MyMenu .AddItem(new HCMenuItem("~MoveForward",   "MoveForward",    ImageManager.Get("Up"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.Oemplus)));
			MyMenu .AddItem(new HCMenuItem("~MoveBackward",  "MoveBackward",   ImageManager.Get("Down"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.OemMinus)));
			MyMenu .AddItem(new HCMenuItem("~MoveToBack",    "MoveToBack",     ImageManager.Get("Bottom"), OnMenuPress));
			MyMenu .AddItem(new HCMenuItem("~Duplicate",     "Duplicate",      ImageManager.Get("Copy"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.D)));
			MyMenu .AddItem(new HCMenuItem("~FlipHorizontal","FlipHorizontal", ImageManager.Get("FlipH"), OnMenuPress));
			MyMenu .AddItem(new HCMenuItem("~FlipVertical",  "FlipVertical",   ImageManager.Get("FlipV"), OnMenuPress));
			MyMenu .AddItem(new HCMenuItem("~Visible",       "Visible",        ImageManager.Get("Visible"), OnMenuPress));
			MyMenu .AddItem(new HCMenuItem("~Transition",    "Transition",     ImageManager.Get("Transition"), OnMenuPress));
			MyMenu .AddItem(new HCMenuItem("~Transform",     "Transform",      ImageManager.Get("SizeAll"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.T)));
			MyMenu .AddItem(new HCMenuItem("~Reset",         "Reset",          ImageManager.Get("Undo"), OnMenuPress));
			// Labelled DeleteFrame but dispatched as Delete, with Ctrl+Delete and Ctrl+Backspace
			// as shortcuts.
			MyMenu.AddItem(new HCMenuItem("~DeleteFrame",     "Delete",         ImageManager.Get("Delete"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.Delete), new ShortcutKey(Keys.Control, Keys.Back))
          );

			// Each change of location reports the new scene origin through OnMoveScroll.
			LocationChanged += MovieEditor_Move;
		}

		//----------

		#endregion
		#region Event Handlers
		
		//----------

		public void UpdateRulers ()
		{
			// Passes a null sender, which MovieEditor_Move does not use.
			MovieEditor_Move (null);
		}
		
		//----------

		private void MovieEditor_Move (object sender)
		{
			if (OnMoveScroll != null)
			{
				// The scene origin in control pixels, (400, 400) with the default border, is
				// converted to screen coordinates and sent with the zoom.
				HCPoint offset = new HCPoint(MyBorder / 2, MyBorder / 2);
				offset = PointToScreen(offset);
				OnMoveScroll(offset.X, offset.Y, Zoom);
			}
		}
		
		//----------

		#endregion
		#region Properties

		public int Border
		{
			// Full padding added to the zoomed scene size; half of it lies on each side.
			get { return MyBorder; }
		}

		//----------

		private bool ShowDrop
		{
			get { return MyShowDrop; }
			set
			{
				// Repaints only on an actual change, so repeated drag events with the same value
				// do not redraw.
				if (MyShowDrop != value)
				{
					MyShowDrop = value;
					Invalidate();
				}
			}
		}

		//----------

		private bool ShowDropGuide
		{
			get { return MyShowDropGuide; }
			set
			{
				if (MyShowDropGuide != value)
				{
					MyShowDropGuide = value;
					Invalidate();
				}
			}
		}

		//----------

		#endregion
		#region Drop

		//----------

		public override void OnDragEnter(HCDragEvent drgevent)
		{
			// Only the first data format offered by the drag is inspected.
			string[] formats = drgevent.GetFormats();
			object data = drgevent.GetData(formats[0]);
			object insert = null;

			// Library items arrive wrapped in a NamedObject. Guides arrive as GuideDrag and are
			// accepted only while guides are shown and not locked.
			if (data is NamedObject)
			{
				insert = ((NamedObject)data).Object;
			}
			else if (!MyMovie.LockGuide &&
				MyMovie.ShowGuide &&
				data is GuideDrag)
			{
				ShowDropGuide = true;
				drgevent.Effect = DragDropEffects.Copy;
				MyDropGuideVertical = ((GuideDrag)data).Vertical;
				MyDropPoint = ScreenToPoint(new HCPoint(drgevent.X, drgevent.Y));
				Invalidate();
			}

			// Video, None and Button items are refused: no drag effect is set and no outline
			// appears.
			if (insert is ILibraryItem)
			{
				ILibraryItem item = (ILibraryItem)insert;

				if (item.Type != LibraryItemTypes.Video &&
					item.Type != LibraryItemTypes.None &&
					item.Type != LibraryItemTypes.None &&
					item.Type != LibraryItemTypes.None &&
					item.Type != LibraryItemTypes.Button)
				{
					ShowDrop = true;
					drgevent.Effect = DragDropEffects.Copy;

					// DefaultSize is in movie units; OnRender scales it by the zoom when drawing
					// the outline.
					MyDropSize = item.DefaultSize;
					MyDropPoint = ScreenToPoint(new HCPoint(drgevent.X, drgevent.Y));

					// A zero grab offset makes guide snapping during the drag match the outline's
					// centre itself against the guides.
					LastOffset = new HCPoint();
					Invalidate();
				}
			}

			base.OnDragEnter (drgevent);
		}
		
		//----------
		
		public override void OnDragLeave()
		{
			// Hides both drop previews; each setter repaints only if its preview was showing.
			ShowDrop = false;
			ShowDropGuide = false;
		}
		
		//----------
		
		public override void OnMouseLeave()
		{
			// (-1, -1) tells the OnMove listener there is no pointer position over the scene.
			if (OnMove != null) OnMove(-1, -1);
		}
		
		//----------
		
		public override void OnDragOver(HCDragEvent drgevent)
		{
			// The drag point is converted to control pixels, then grid and guide snapping are
			// applied in the same order as for a normal frame drag.
			HCPoint mpos = new HCPoint(drgevent.X, drgevent.Y);
			mpos = ScreenToPoint(mpos);

			if (MyMovie.SnapToGrid)
			{
				ToSnap(ref mpos);

				if (MyMovie.SnapToGrid)
				{
				// The outline is centred on the point, so adding half the item size modulo the
				// grid, scaled by the zoom, puts its top-left corner on a grid line. Example:
				// width 50, GridSize 20, Zoom 200 gives 25 % 20 = 5 units, so X moves 10 px right.
				int offx = MyDropSize.Width / 2 % MyMovie.GridSize;
				int offy = MyDropSize.Height / 2 % MyMovie.GridSize;

				mpos.X = mpos.X + (int)Math.Round(offx * (Zoom * 0.01));
				mpos.Y = mpos.Y + (int)Math.Round(offy * (Zoom * 0.01));
			}
			}

			// Guide snapping treats the point as a frame of no size, so only the point itself is
			// matched against guides.
			if (MyMovie.SnapToGuide)
				{
				ToGuide(ref mpos);
			}

			if (ShowDrop ||
				ShowDropGuide)
			{
				MyDropPoint = mpos;
				Invalidate();
			}
			
			// The snapped point is sent to OnMove in screen coordinates. While a guide is dragged
			// in, its Value is updated live in movie units instead and announced through
			// GlobalChange.ChangeValue.
			if (OnMove != null)
			{
				mpos = PointToScreen(mpos);

				if (ShowDropGuide)
				{
					string[] formats = drgevent.GetFormats();
					object data = drgevent.GetData(formats[0]);
					if (data is GuideDrag)
					{
						GuideDrag gd = (GuideDrag)data;
						HCPoint epos = new HCPoint(drgevent.X, drgevent.Y);
						epos = ScreenToPoint(epos);
						if (gd.Vertical)
						{
							// Uses the raw drag point, not the snapped one: (X - Border / 2) * 100
							// / Zoom. Example: X 500 at Zoom 50 gives (500 - 400) * 2 = 200.
							gd.Value = ((epos.X - MyBorder / 2) * (100.0 / Zoom));
						}
						else
						{
							gd.Value = ((epos.Y - MyBorder / 2) * (100.0 / Zoom));
						}
						GlobalChange.ChangeValue(data, "Value");
					}
				}
				else
				{
					OnMove (mpos.X, mpos.Y);
				}
			}
		}
		
		//----------
		
		public override void OnDragDrop(HCDragEvent drgevent)
		{
			// Clears both previews and takes focus before handling the data; Rendering is turned
			// back on at the end of the method.
			Rendering = false;
			ShowDrop = false;
			ShowDropGuide = false;
			Focus();

			string[] formats = drgevent.GetFormats();
			object data = drgevent.GetData(formats[0]);
			object insert = null;
			
			if (data is NamedObject)
			{
				insert = ((NamedObject)data).Object;
			}
			else if (!MyMovie.LockGuide &&
				MyMovie.ShowGuide &&
				data is GuideDrag)
			{
				GuideDrag gd = (GuideDrag)data;
				HCPoint pos = new HCPoint(drgevent.X, drgevent.Y);
				pos = ScreenToPoint(pos);

				// Maps the control point to movie units with the ratio of movie size to drawn
				// area. Refresh sets Size to the zoomed movie plus the border, so Size.Width -
				// Border is the zoomed width. Example: width 640 at Zoom 50 draws 320 px, so X 560
				// gives 640 * 160 / 320 = 320.
				double valx = MyMovie.Width * (((double)(pos.X - MyBorder / 2)) / (Size.Width - MyBorder));
				int posx = Tools.RoundDouble(valx);
				int posy = Tools.RoundDouble(MyMovie.Height * (((double)(pos.Y - MyBorder / 2)) / (Size.Height - MyBorder)));

				// A vertical guide takes the X value and a horizontal guide takes the Y value.
				if (gd.Vertical)
				{
					MyMovie.CurrentScene.AddGuide(true, posx);
				}
				else
				{
					MyMovie.CurrentScene.AddGuide(false, posy);
				}
			}


			if (insert is ILibraryItem && OnDropSprite != null)
			{
				ILibraryItem item = (ILibraryItem)insert;

				bool allow = true;
				// A timeline dropped into a timeline is checked by TimelineLoopChecker against the
				// parent movie; if refused, a message is shown and nothing is added.
				if (item.Type == LibraryItemTypes.Timeline && MyMovie.ChangeName == ISceneNames.Timeline)
				{
					if (!TimelineLoopChecker.AllowAddTimeline(((TimelineData)MyMovie).ParentMovie, (Timeline)item, (TimelineData)MyMovie))
					{
						MessageForm.Show(this, Lang.Get("ErrorTimelineInfinite", ((NamedObject)data).Name), Lang.Get("Timeline"), "Timeline", MessageBoxButtons.OK);
						allow = false;
					}
				}

				if (allow)
				{
					HCPoint pos = new HCPoint(drgevent.X, drgevent.Y);
					pos = ScreenToPoint(pos);
             
					// Calculate the value of where to drop the item 
					double valx = MyMovie.Width * (((double)(pos.X - MyBorder / 2)) / (Size.Width - MyBorder));
					int posx = Tools.RoundDouble(valx);
					int posy = Tools.RoundDouble(MyMovie.Height * (((double)(pos.Y - MyBorder / 2)) / (Size.Height - MyBorder)));

					// The listener creates the sprite and pending events are processed. The
					// selected frame's sprite then becomes the hover target with a Center grab, so
					// SelectedFrame must be set once the handler has run.
					OnDropSprite(((NamedObject)data).Name, posx, posy);
					SystemInformation.DoEvents();
					CurrentOver = new GrabDetails(LocalChange.Get(MyMovie).SelectedFrame.Parent, pos, GrabType.Center);
				}
			}

			Rendering = true;
			base.OnDragDrop (drgevent);
		}

		//----------

		private void GlobalChange_OnItemChanged(string Value1)
		{
			// Time and selected-frame notifications are handled only when the holder's kind
			// matches the name: Timeline names for a timeline, Movie names for a movie. A time
			// change also moves the holder to the LocalChange time before repainting.
			switch (Value1)
			{
				case "TimelineSelectedFrame":
				case "TimelineTime":
					if (MyMovie != null &&
						MyMovie.ChangeName == ISceneNames.Timeline)
					{
						if (Value1 == "TimelineTime")
						{
							MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
						}

						Invalidate();
					}
					break;

				case "MovieSelectedFrame":
				case "MovieTime":
					if (MyMovie != null &&
						MyMovie.ChangeName == ISceneNames.Movie)
					{
						if (Value1 == "MovieTime")
						{
							MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
						}

						Invalidate();
					}
					break;
			}
		}

		//----------
		
		private void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			// Library items and layers only need a repaint; a change to the holder or a scene
			// calls Refresh, which also recomputes the control size.
			if (Value1 is ILibraryItem ||
				Value1 is Layer)
			{
				Invalidate();
			}
			else if (Value1 is ITimelineFrame)
			{
				// When a frame's time changes and the selected frame is invisible and no longer at
				// the current time, the selection is dropped.
				if (Value2 == "Time" &&
					LocalChange.Get(MyMovie).SelectedFrame != null &&
					!LocalChange.Get(MyMovie).SelectedFrame.Visible &&
					LocalChange.Get(MyMovie).Time != LocalChange.Get(MyMovie).SelectedFrame.Time)
				{
					LocalChange.Get(MyMovie).SelectedFrame = null;
				}

				Invalidate();
			}
			else if (Value1 == MyMovie)
			{
				this.Refresh();
			}
			else if (Value1 is Scene)
			{
				Refresh();
			}
			else if (Value1 is Sprite)
			{
				switch (Value2)
				{
					// Adding or removing a sprite item re-evaluates the holder at the current time
					// before repainting.
					case "AddItem":
					case "RemoveItem":
						MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
						Invalidate();
						break;

					case "ItemName":
						Invalidate();
						break;
				}
			}

			// Marks the document unsaved in every case except a null Value1 whose name starts with
			// Check or ends with Interface. Example: (null, "CheckX") keeps the flag, while
			// (frame, "CheckX") clears it.
			if (Value1 != null ||
				(!Value2.StartsWith("Check") &&
				 !Value2.EndsWith("Interface")))
			{
				LocalChange.Saved = false;
			}
		}

		//----------
		
		#endregion
		#region Actions

		public void TurnLeft(int Distance)
		{
			// Subtracts Distance degrees from every selected frame's angle; nothing happens
			// without a primary selected frame.
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				// GetSelectedFrames(true) gives the batch to edit. The undo entry for the whole
				// batch is registered before any value changes; the other actions keep the same
				// order.
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "Angle");
				for (int i = 0; i < frames.Length; i++)
				{
					frames[i].Angle = frames[i].Angle - Distance;
				}
				Rendering = true;
			}
		}

		//----------

		public void TurnRight(int Distance)
		{
			// Counterpart of TurnLeft, adding Distance degrees instead.
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "Angle");
				for (int i = 0; i < frames.Length; i++)
				{
					frames[i].Angle = frames[i].Angle + Distance;
				}
				Rendering = true;
			}
		}

		//----------

		public void MoveSize(int X, int Y)
		{
			// X and Y are hundredths of the ZoomX/ZoomY scale: MoveSize(1, 0) adds 0.01 to ZoomX.
			// An axis passed as zero is left untouched.
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(frames, "ZoomX", "ZoomY");
				for (int i = 0; i < frames.Length; i++)
				{
					if (X != 0) frames[i].ZoomX = frames[i].ZoomX + (X / 100.0);
					if (Y != 0) frames[i].ZoomY = frames[i].ZoomY + (Y / 100.0);
				}
				Rendering = true;
			}
		}
		//----------
		
		public void FlipH()
		{
			// Negating ZoomX mirrors every selected frame horizontally; a second call restores
			// them.
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "ZoomX");
				for (int i = 0; i < frames.Length; i++)
				{
					frames[i].ZoomX = -frames[i].ZoomX;
				}
				Rendering = true;
			}
		}
		
		//----------
		
		public void FlipV()
		{
			// Same as FlipH, applied to ZoomY.
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "ZoomY");
				for (int i = 0; i < frames.Length; i++)
				{
					frames[i].ZoomY = -frames[i].ZoomY;
				}
				Rendering = true;
			}
		}
		
		//----------
		
		public void Reset()
		{
			// Restores the scale from the library item's DefaultSize (width 150 gives ZoomX 1.5),
			// then sets angle 0 and opacity 100. Two undo entries are recorded, one for each
			// property pair.
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(frames, "ZoomX", "ZoomY");
				for (int i = 0; i < frames.Length; i++)
				{
					// Each frame's library item is looked up by its sprite's ItemName.
					ILibraryItem item = MyMovie.Library[frames[i].Parent.ItemName];
               HCSize size = item.DefaultSize;
               frames[i].ZoomX = size.Width * 0.01;
               frames[i].ZoomY = size.Height  * 0.01;
				}
				LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(frames, "Angle", "Opacity");
				for (int i = 0; i < frames.Length; i++)
				{
					frames[i].Angle = new Degrees(0.0);
					frames[i].Opacity = new Percent(100);
				}
				Rendering = true;
			}
		}
		//----------
		
		public void MoveLeft(int Distance)
		{
			// Shifts X by Distance movie units; RunShortcut passes GridSize when grid snapping is
			// on.
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "X");
				for (int i = 0; i < frames.Length; i++)
				{
					frames[i].X = frames[i].X - Distance;
				}
				Rendering = true;
			}
		}

		//----------

		public void MoveRight(int Distance)
		{
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "X");
				for (int i = 0; i < frames.Length; i++)
				{
					frames[i].X = frames[i].X + Distance;
				}
				Rendering = true;
			}
		}

		//----------

		public void MoveUp(int Distance)
		{
			// Y grows downward, so moving up subtracts.
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "Y");
				for (int i = 0; i < frames.Length; i++)
				{
					frames[i].Y = frames[i].Y - Distance;
				}
				Rendering = true;
			}
		}

		//----------

		public void MoveDown(int Distance)
		{
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				Rendering = false;
				ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

				LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "Y");
				for (int i = 0; i < frames.Length; i++)
				{
					frames[i].Y = frames[i].Y + Distance;
				}
				Rendering = true;
			}
		}
		
		//----------
		
		public Layer AddLayer()
		{
			// Adds the layer to the current scene and returns it.
			return MyMovie.CurrentScene.AddLayer();
		}
		
		//----------
		
		public ITimelineFrame SelectNextFrame(Sprite NewSprite)
		{
		   // Keeps the selection if it already belongs to NewSprite. A sprite without a timeline
		   // always selects its StateFrame and returns here, so the lock and hidden checks below
		   // apply only to timeline sprites.
		   if (!NewSprite.UseTimeline)
		   {
		      if (NewSprite.StateFrame == LocalChange.Get(MyMovie).SelectedFrame)
		      {
		         return LocalChange.Get(MyMovie).SelectedFrame;
		      }
		      else
		      {
               LocalChange.Get(MyMovie).SelectedFrame = NewSprite.StateFrame;
		         return LocalChange.Get(MyMovie).SelectedFrame;
               }
	      }
	      else
	      {
		      for (int i = 0; i < NewSprite.Count; i++)
		      {
		         if (NewSprite[i] == LocalChange.Get(MyMovie).SelectedFrame)
		         {
                  return LocalChange.Get(MyMovie).SelectedFrame;
                  }
               }
         }

			// A locked or hidden sprite, or one whose layer is locked or hidden, clears the
			// selection.
			if (NewSprite == null ||
				NewSprite.Lock ||
				NewSprite.Hidden ||
				(NewSprite.Parent != null && NewSprite.Parent.Lock) ||
				(NewSprite.Parent != null && NewSprite.Parent.Hidden))
				{
               LocalChange.Get(MyMovie).SelectedFrame = null;
					return null;
				}
			else
			{
				// Picks the last frame whose Time is at or before the current time, falling back
				// to the first frame. Example: frames at 0, 10 and 20 with time 15 give the frame
				// at 10; frames at 5 and 10 with time 2 give the frame at 5. A sprite with no
				// frames leaves the selection null.
				Frame select = null;
            for (int i = 0; i < NewSprite.Count; i++)
				{
					if (select == null || (NewSprite[i].Time <= LocalChange.Get(MyMovie).Time))
					{
						select = NewSprite[i];
					}
				}
            LocalChange.Get(MyMovie).SelectedFrame = select;
            return select;
			}
		}
		
		//----------
		
		public ITimelineFrame SelectNextFrame(Layer NewLayer)
		{
			// Keeps the selection only if it is a frame or state frame of one of the layer's
			// sprites; otherwise it is cleared and nothing new is selected.
			for (int i = 0; i < NewLayer.Count; i++)
			{
				for (int x = 0; x < NewLayer[i].Count; x++)
				{
					Sprite csprite = NewLayer[i];
					if (csprite.UseTimeline)
					{
		         if (csprite[x] == LocalChange.Get(MyMovie).SelectedFrame)
		         {
					   return LocalChange.Get(MyMovie).SelectedFrame;
		         }
					}
					else
					{
						if (csprite.StateFrame == LocalChange.Get(MyMovie).SelectedFrame)
						{
							return LocalChange.Get(MyMovie).SelectedFrame;
						}
					}
				}
			}

         LocalChange.Get(MyMovie).SelectedFrame = null;
         return null;
		}
		
		//----------
		
		public ITimelineFrame SelectNextFrame(FrameScripts NewScripts)
		{
			// The same rule for script frames: the selection is kept if it is one of NewScripts
			// and cleared otherwise.
			ITimelineFrame cscript;
			for (int i = 0; i < NewScripts.Count; i++)
			{
				cscript = NewScripts[i];
				if (cscript == LocalChange.Get(MyMovie).SelectedFrame)
				{
					return LocalChange.Get(MyMovie).SelectedFrame;
				}
			}

			LocalChange.Get(MyMovie).SelectedFrame = null;	
			return null;
		}
		
		//----------
		
		#endregion
		#region Handle

		public ISceneHolder Movie
		{
			get {return MyMovie;}
		}
		
		//----------
		
		public void Clear()
		{
			// Empties the holder, then resizes and repaints.
			MyMovie.Clear();
			Refresh();
		}
		
		//----------
		
		public override void Refresh()
		{
			// The control is the zoomed scene plus the border, in integer arithmetic. Example: 640
			// x 480 at Zoom 50 gives 1120 x 1040.
			Size = new HCSize((MyMovie.Width * Zoom / 100) + MyBorder, 
							                 (MyMovie.Height  * Zoom / 100) + MyBorder);
			Invalidate();
		}
		
		//----------
		
		public void Load(ISceneHolder NewMovie)
		{
			// Later LocalChange.Get calls use the new holder, so selection and time follow it.
			MyMovie = NewMovie;
			Refresh();
		}
		
		//----------
		
		public void Load(string NewFilename)
		{
			// The holder loads the file itself, given this control; the view is resized
			// afterwards.
			MyMovie.Load(this, NewFilename);
		
			Refresh();
		}

		//----------
		
		public void LoadLibrary(string NewFilename)
		{
			MyMovie.LoadLibrary(this, NewFilename);
		
			Refresh();
		}
		
		//----------
		
		public int Zoom
		{
			// Zoom is a percentage stored on the holder, so each holder keeps its own zoom.
			get {return MyMovie.Zoom;}
			set
			{
				// Setting the same value does nothing; otherwise the control is resized for the
				// new zoom.
				if (MyMovie.Zoom != value)
				{
					MyMovie.Zoom = value;
					Rendering = false;
					Refresh();
					Rendering = true;
				}
			}
		}
		
		//----------
		
		#endregion
		#region Mouse Actions
		
		private double GetAng(double AX, double AY, double BX, double BY)
		{
			// http://support.microsoft.com/kb/181034
			if (AX == BX)
			{
				// The angle in degrees, 0 to 360, from A to B in screen coordinates where Y grows
				// downward. A vertical pair gets AX nudged by 0.1 so the divisor is not zero.
				AX += 0.1f;
			}
			// n is the acute angle to the X axis, and the branches below move it into its
			// quadrant. From A(0,0): B(10,10) gives 45, B(-10,10) 135, B(-10,-10) 225 and
			// B(10,-10) 315.
			double n = (double)Math.Atan(Math.Abs(AY - BY) / Math.Abs(AX - BX));
			n = Math.Abs(n);
			n *= 180.0 / Math.PI;
			if (BY >= AY && BX < AX)
			{
				n = 180.0 - n;
			}
			else
				if (BY < AY && BX < AX)
			{
				n = 180.0 + n;
			}
			else
				if (BY < AY && BX >= AX)
			{
				n = 360.0 - n;
			}

			return n;
		}

		//Constraints on mouse coordinates


		//  constrain mouse coordinates to gridlines
		private void ToSnap(ref int NewX, ref int NewY)
		{
			// Snaps relative to the scene origin, not the control edge: the border half is
			// removed, the point is rounded to a multiple of the zoomed grid, and the border is
			// added back. Example: GridSize 10 at Zoom 150 gives a 15 px grid; X 437 is 37 from
			// the origin, 37 / 15 = 2.47 rounds to 2, giving 430.
			int border = MyBorder / 2;
			NewX = NewX - border;
			NewY = NewY - border;
			int grid = Tools.RoundDouble(MyMovie.GridSize * Zoom * 0.01);
			NewX = border + (grid * Tools.RoundDouble((double)NewX / (double)grid));
			NewY = border + (grid * Tools.RoundDouble((double)NewY / (double)grid));
		}

		private void ToSnap(ref HCPoint NewPoint)
		{
			int X = NewPoint.X;
			int Y = NewPoint.Y;
			ToSnap(ref X, ref Y);
			NewPoint = new HCPoint(X, Y);
		}

		//	constrain a point to guidelines, as a frame of no size
		private void ToGuide(ref HCPoint NewPoint)
		{
			int X = NewPoint.X;
			int Y = NewPoint.Y;
			// With zero size and angle, the edge tests reduce to the centre test.
			ToGuideSnap(ref X, ref Y, 0, 0, 0, 0, 0);
			NewPoint = new HCPoint(X, Y);
		}

		//	constrain mouse coordinates to guidelines
		private void ToGuideSnap(ref int NewMouseX, ref int NewMouseY, Frame F)
		{
			// Passes the frame's scale as its width and height, along with its angle.
			ToGuideSnap(ref NewMouseX, ref NewMouseY, F.X, F.Y, F.ZoomX, F.ZoomY, (double)F.Angle);
		}
		
		private void ToGuideSnap(ref int NewMouseX, ref int NewMouseY, double FX, double FY, double FW, double FH, double FA)
		{
			// MINDIST is the snap distance in control pixels and does not change with zoom.
			int MINDIST = 8;
			Guide g;
			double pos = 0f;
			double zoom = Zoom / 100.0f;
			double dist = 0.0f;
			int offsetx = Tools.RoundDouble(LastOffset.X * zoom);
			int offsety = Tools.RoundDouble(LastOffset.Y * zoom);
			int ang = 0;
			// The grab offset is removed first so the frame's own X/Y, rather than the pointer, is
			// matched against guides; it is added back at the end.
			NewMouseX = NewMouseX - offsetx;
			NewMouseY = NewMouseY - offsety;
			// Guides are tried in order, and a later guide can move a coordinate already snapped
			// to an earlier one.
			for (int i = 0; i < MyMovie.CurrentScene.GuideCount; i++)
			{
				g = MyMovie.CurrentScene.GetGuide(i);
				if (g.Vertical)
				{
					// Guide position in control pixels; for example, value 200 at Zoom 100 lies at
					// X 600.
					pos = (MyBorder / 2) + (Zoom / 100.0f) * g.Value;
					if (NewMouseX > pos - MINDIST && NewMouseX < pos + MINDIST)
					{
						NewMouseX = Tools.RoundDouble(pos);
					}
					else
					{
						// If the origin is not near the guide, the frame's edges are tried, but
						// only for angles that are multiples of 90; at 90 and 270 degrees width
						// and height swap.
						ang = Tools.RoundDouble(FA);
						if (ang % 90 == 0)
						{
							if (ang == 0 ||
								ang == 180 ||
								ang == 360)
							{
								// Half the frame's width in control pixels. ZoomX is the size in
								// hundreds of units (Reset sets it to DefaultSize * 0.01), so
								// (Zoom / 2) * ZoomX is half the size at this zoom.
								dist = (Zoom / 2.0) * Math.Abs(FW);
							}
							else
							{
								dist = (Zoom / 2.0) * Math.Abs(FH);
							}
							// If the left edge is within MINDIST, the origin moves so that edge
							// sits on the guide; otherwise the right edge is tried. Example: guide
							// at 600, half width 50, origin at 655: 605 is close, so X becomes
							// 650.
							if (NewMouseX - dist > pos - MINDIST && NewMouseX - dist < pos + MINDIST)
							{
								NewMouseX = Tools.RoundDouble(pos + dist);
							}
							else
								if (NewMouseX + dist > pos - MINDIST && NewMouseX + dist < pos + MINDIST)
							{
								NewMouseX = Tools.RoundDouble(pos - dist);
							}
						}
					}
				}
				else
				{
					// The same tests against a horizontal guide, using the top and bottom edges.
					pos = (MyBorder / 2) + (Zoom / 100.0f) * g.Value;
					if (NewMouseY > pos - MINDIST && NewMouseY < pos + MINDIST)
					{
						NewMouseY = Tools.RoundDouble(pos);
					}
					else
					{
						ang = Tools.RoundDouble(FA);
						if (ang % 90 == 0)
						{
							if (ang == 0 ||
								ang == 180 ||
								ang == 360)
							{
								dist = (Zoom / 2.0) * Math.Abs(FH);
							}
							else
							{
								dist = (Zoom / 2.0) * Math.Abs(FW);
							}
							if (NewMouseY - dist > pos - MINDIST && NewMouseY - dist < pos + MINDIST)
							{
								NewMouseY = Tools.RoundDouble(pos + dist);
							}
							else
								if (NewMouseY + dist > pos - MINDIST && NewMouseY + dist < pos + MINDIST)
							{
								NewMouseY = Tools.RoundDouble(pos - dist);
							}
						}
					}
				}
			}
			NewMouseX = NewMouseX + offsetx;
			NewMouseY = NewMouseY + offsety;
		}
		
		//----------
		
		public override void OnMouseMove(HCMouseEvent e)
		{
			//--------------------------------------------------
			// Safeguard
			
			if ((DateTime.Now - InitalSelect).TotalSeconds < 0.2)
			{
				return;
			}
			
			//--------------------------------------------------
			
			string Section = string.Empty;
			
			// Section collects letters for the branches taken and is sent to Tools.TrackError with
			// the message if anything throws, so errors in this handler are logged rather than
			// passed on.
			try
			{
				LastMove = new HCPoint(e.X, e.Y);

				bool Moved = false;

				// Guide drag: the guide follows the pixel delta converted to movie units, changed
				// directly with no undo entry.
				if (!MyMovie.LockGuide &&
					GrabbedGuide)
				{
					Section += "A";
					
					int xa = LastGrab.X - e.X;
					int ya = LastGrab.Y - e.Y;
					
					if (CurrentGuideOver.Vertical)
					{
						CurrentGuideOver.Value -= xa * (100.0 / Zoom);
					}
					else
					{
						CurrentGuideOver.Value -= ya * (100.0 / Zoom);
					}

					LastGrab = new HCPoint(e.X, e.Y);
					Moved = true;
					Invalidate();
				}
				else if (GrabbedSelection)
				{
					Section += "B";
					
					// Rubber band: only the moving corner is updated; OnRender draws the band.
					EndGrab = new HCPoint(e.X, e.Y);
					Invalidate();
				}
				else if (Grabbed)
				{
					Section += "C";
					
					// cframe is the primary selection; its rotation drives the rotate cursor and
					// the grid alignment below.
					ITimelineFrame cframe = LocalChange.Get(MyMovie).SelectedFrame;
					int cx = e.X;
					int cy = e.Y;
					double snapx = 0f;
					double snapy = 0f;
					
					Section += "_Ca_(" + CurrentOver + "," + cframe + "," + MyMovie.CurrentScene + ")";

					// Grid snapping applies to every handle except Rotate, which uses the raw
					// pointer.
					if (MyMovie.SnapToGrid &&
						CurrentOver.Type != GrabType.Rotate)
					{
						ToSnap(ref cx, ref cy);

						// When moving an unrotated frame, snapx/snapy is the distance in movie
						// units from the frame's top-left to the nearest grid point. It is added
						// to the next step so the frame's corner lands on the grid, not only the
						// pointer. Example: GridSize 10 and left edge at 23 gives 10 * round(2.3)
						// = 20, so snapx is -3.
						if (CurrentOver.Type == GrabType.Over &&
							cframe != null && cframe.Angle == 0.0f)
						{
							CenterBound cb = cframe.CenterBounds;
							double cbx = cb.CenterX - (cb.Width / 2);
							double cby = cb.CenterY - (cb.Height / 2);
							double tlx = (double)MyMovie.GridSize * System.Math.Round(cbx / MyMovie.GridSize);
							double tly = (double)MyMovie.GridSize * System.Math.Round(cby / MyMovie.GridSize);
							snapx = tlx - cbx;
							snapy = tly - cby;
						}
					}

					// Guide snapping applies only when moving a frame of the hovered sprite.
					if (MyMovie.SnapToGuide &&
						MyMovie.CurrentScene.GuideCount > 0 &&
						CurrentOver.Type == GrabType.Over &&
						CurrentOver.Sprite != null &&
						CurrentOver.Sprite.CurrentFrame != null)
					{
						ToGuideSnap(ref cx, ref cy, CurrentOver.Sprite.CurrentFrame);
					}

					// Nothing is applied until the snapped pointer changes, so movement within one
					// grid cell makes no edit and no undo entry.
					if (cx != LastGrab.X || cy != LastGrab.Y)
					{
						Section += "D";
						
						// d and f are the step in movie units; for example, a 10 px step at Zoom
						// 200 is 5 units.
						double d = cx - LastGrab.X + snapx;
						double f = cy - LastGrab.Y + snapy;

						d = d * (100.0 / Zoom);
						f = f * (100.0 / Zoom);

						// For Rotate the angle runs from the sprite's centre grab point to the
						// pointer; for other handles it runs from the previous pointer to the
						// current one. Subtracting the frame's ActualAngle expresses it in the
						// frame's own axes.
						double angleadd = 0.0;
						if (CurrentOver.Type == GrabType.Rotate)
						{
							angleadd = GetAng(CurrentOver.Sprite.CenterGrab.X, CurrentOver.Sprite.CenterGrab.Y, cx, cy);
						}
						else
						{
							angleadd = GetAng(LastGrab.X, LastGrab.Y, cx, cy);
						}
						if (CurrentOver.Sprite.CurrentFrame != null)
						{
							angleadd -= CurrentOver.Sprite.CurrentFrame.ActualAngle;
						}

						angleadd *= Vars.RadianFactor;

						// moveX and moveY are the step resolved along the frame's width and height
						// axes. Example: a 10 unit step to the right on a frame rotated 90 degrees
						// gives moveX near 0 and moveY near -10.
						double distXY = Math.Sqrt(d * d + f * f);
						double moveX = distXY * Math.Cos(angleadd);
						double moveY = distXY * Math.Sin(angleadd);
						double brushadd = 0.0;
						// During a handle drag OnMove is sent (-1, -1) at the end of the method;
						// Center, Rotate and None still report the pointer.
						Moved = (CurrentOver.Type != GrabType.Center &&
								CurrentOver.Type != GrabType.Rotate &&
								CurrentOver.Type != GrabType.None);
						// Every frame below is edited as one batch, and each case registers its
						// undo entry before changing them.
						ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
						// movebrush turns a step into a ratio in the aspect-keeping cases: 1 unit
						// is 1 % of a scale of 1.0.
						double movebrush = 0.01;
						double moveragWidth = 0.0;
						double moveragHeight = 0.0;
						Rendering = false;
						
						Section += "E " + CurrentOver.Type + " ";
						
						switch (CurrentOver.Type)
						{
							// A move adds the raw step d, f, not the rotated moveX/moveY.
							case GrabType.Over:
								LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(frames, "X", "Y");
								for (int i = 0; i < frames.Length; i++)
								{
									frames[i].X += d;
									frames[i].Y += f;
								}
								break;
							// Rotation adds twice the sideways component of the step, in degrees,
							// and turns the cursor with the frame.
							case GrabType.Rotate:
								LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "Angle");
								for (int i = 0; i < frames.Length; i++)
								{
									frames[i].Angle += (moveY * 2.0);
								}
								Cursor = Tools.GetAngleCursor(cframe.ActualAngle + 90);
								break;
							// Resizes keep the opposite side fixed: the size changes by the step
							// along the frame's axes and the centre moves by half the step along
							// the same axes. Holding the Add key switches to keeping the aspect
							// ratio.
							case GrabType.TopLeft:
								LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "CenterBounds");
								if (KeyboardInfo.IsAddPressed)
								{
									// Change width/height to keep aspect
									for (int i = 0; i < frames.Length; i++)
									{
										// brushadd turns the averaged step into a scale ratio, and
										// both sides are divided by it. Example: an average step
										// of -10 at scale 1.0 gives 1 - 0.1 = 0.9, so a width of
										// 90 grows by 10 to 100.
										brushadd = 1 + (moveX + moveY) / 2.0 * movebrush / ((frames[i].ZoomX + frames[i].ZoomY) / 2.0);
										CenterBound cb = frames[i].CenterBounds;
										moveragWidth = (cb.Width / brushadd) - cb.Width;
										moveragHeight = (cb.Height / brushadd) - cb.Height;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										ang += (Math.PI / 2);
										double cos2 = Math.Cos(ang);
										double sin2 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX - (moveragWidth * cos1 * 0.5) - (moveragHeight * cos2 * 0.5), cb.CenterY - (moveragWidth * sin1 * 0.5) - (moveragHeight * sin2 * 0.5), cb.Width + moveragWidth, cb.Height + moveragHeight);
									}
								}
								else
								{
									// Change width/height independent
									for (int i = 0; i < frames.Length; i++)
									{
										CenterBound cb = frames[i].CenterBounds;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										ang += (Math.PI / 2);
										double cos2 = Math.Cos(ang);
										double sin2 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveX * cos1 * 0.5) + (moveY * cos2 * 0.5), cb.CenterY + (moveX * sin1 * 0.5) + (moveY * sin2 * 0.5), cb.Width - moveX, cb.Height - moveY);
									}
								}
								break;
							// Top moves along the frame's up direction (angle + 270). Dragging it
							// 10 units down at angle 0 cuts the height by 10 and moves the centre
							// 5 down, so the bottom edge stays put.
							case GrabType.Top:
								LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "CenterBounds");
								if (KeyboardInfo.IsAddPressed)
								{
									for (int i = 0; i < frames.Length; i++)
									{
										// Keeping aspect, the width changes by the same ratio as
										// the height.
										brushadd = 1 + -moveY * movebrush / (frames[i].ZoomY);
										CenterBound cb = frames[i].CenterBounds;
										moveragWidth = (cb.Width / brushadd) - cb.Width;
										double ang = Math.PI * ((double)(frames[i].ActualAngle + 270) / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX - (moveY * cos1 * 0.5), cb.CenterY - (moveY * sin1 * 0.5), cb.Width - moveragWidth, cb.Height - moveY);
									}
								}
								else
								{
									for (int i = 0; i < frames.Length; i++)
									{
										CenterBound cb = frames[i].CenterBounds;
										double ang = Math.PI * ((double)(frames[i].ActualAngle + 270) / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX - (moveY * cos1 * 0.5), cb.CenterY - (moveY * sin1 * 0.5), cb.Width, cb.Height - moveY);
									}
								}
								break;
							// Same pattern as TopLeft, with the bottom-left corner fixed.
							case GrabType.TopRight:
								LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "CenterBounds");
								if (KeyboardInfo.IsAddPressed)
								{
									// Change width/height to keep aspect
									for (int i = 0; i < frames.Length; i++)
									{
										brushadd = 1 + (-moveX + moveY) / 2.0 * movebrush / ((frames[i].ZoomX + frames[i].ZoomY) / 2.0);
										CenterBound cb = frames[i].CenterBounds;
										moveragWidth = (cb.Width / brushadd) - cb.Width;
										moveragHeight = (cb.Height / brushadd) - cb.Height;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										ang += (Math.PI / 2);
										double cos2 = Math.Cos(ang);
										double sin2 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveragWidth * cos1 * 0.5) - (moveragHeight * cos2 * 0.5), cb.CenterY + (moveragWidth * sin1 * 0.5) - (moveragHeight * sin2 * 0.5), cb.Width + moveragWidth, cb.Height + moveragHeight);
									}
								}
								else
								{
									for (int i = 0; i < frames.Length; i++)
									{
										CenterBound cb = frames[i].CenterBounds;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										ang += (Math.PI / 2);
										double cos2 = Math.Cos(ang);
										double sin2 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveX * cos1 * 0.5) + (moveY * cos2 * 0.5), cb.CenterY + (moveX * sin1 * 0.5) + (moveY * sin2 * 0.5), cb.Width + moveX, cb.Height - moveY);
									}
								}
								break;
							// Example at angle 0: centre 100, width 80 and moveX 10 give centre
							// 105 and width 90, so the left edge stays at 60.
							case GrabType.Right:
								LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "CenterBounds");
								if (KeyboardInfo.IsAddPressed)
								{
									for (int i = 0; i < frames.Length; i++)
									{
										brushadd = 1 + -moveX * movebrush / frames[i].ZoomX;
										CenterBound cb = frames[i].CenterBounds;
										moveragHeight = (cb.Height / brushadd) - cb.Height;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveX * cos1 * 0.5), cb.CenterY + (moveX * sin1 * 0.5), cb.Width + moveX, cb.Height + moveragHeight);
									}
								}
								else
								{
									for (int i = 0; i < frames.Length; i++)
									{
										CenterBound cb = frames[i].CenterBounds;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveX * cos1 * 0.5), cb.CenterY + (moveX * sin1 * 0.5), cb.Width + moveX, cb.Height);
									}
								}
								break;
							// Same pattern, with the top-left corner fixed.
							case GrabType.BottomRight:
								LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "CenterBounds");
								if (KeyboardInfo.IsAddPressed)
								{
									// Change width/height to keep aspect
									for (int i = 0; i < frames.Length; i++)
									{
										brushadd = 1 + (-moveX - moveY) / 2.0 * movebrush / ((frames[i].ZoomX + frames[i].ZoomY) / 2.0);
										CenterBound cb = frames[i].CenterBounds;
										moveragWidth = (cb.Width / brushadd) - cb.Width;
										moveragHeight = (cb.Height / brushadd) - cb.Height;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										ang += (Math.PI / 2);
										double cos2 = Math.Cos(ang);
										double sin2 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveragWidth * cos1 * 0.5) + (moveragHeight * cos2 * 0.5), cb.CenterY + (moveragWidth * sin1 * 0.5) + (moveragHeight * sin2 * 0.5), cb.Width + moveragWidth, cb.Height + moveragHeight);
									}
								}
								else
								{
									for (int i = 0; i < frames.Length; i++)
									{
										CenterBound cb = frames[i].CenterBounds;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										ang += (Math.PI / 2);
										double cos2 = Math.Cos(ang);
										double sin2 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveX * cos1 * 0.5) + (moveY * cos2 * 0.5), cb.CenterY + (moveX * sin1 * 0.5) + (moveY * sin2 * 0.5), cb.Width + moveX, cb.Height + moveY);
									}
								}
								break;
							// Bottom moves along the frame's down direction (angle + 90).
							case GrabType.Bottom:
								LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "CenterBounds");
								if (KeyboardInfo.IsAddPressed)
								{
									for (int i = 0; i < frames.Length; i++)
									{
										brushadd = 1 + (-moveY * movebrush) / frames[i].ZoomY;
										CenterBound cb = frames[i].CenterBounds;
										double ang = Math.PI * ((double)(frames[i].ActualAngle + 90) / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										moveragWidth = (cb.Width / brushadd) - cb.Width;
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveY * cos1 * 0.5), cb.CenterY + (moveY * sin1 * 0.5), cb.Width + moveragWidth, cb.Height + moveY);
									}
								}
								else
								{
									for (int i = 0; i < frames.Length; i++)
									{
										CenterBound cb = frames[i].CenterBounds;
										double ang = Math.PI * ((double)(frames[i].ActualAngle + 90) / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveY * cos1 * 0.5), cb.CenterY + (moveY * sin1 * 0.5), cb.Width, cb.Height + moveY);
									}
								}
								break;
							// Same pattern, with the top-right corner fixed.
							case GrabType.BottomLeft:
								LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "CenterBounds");
								if (KeyboardInfo.IsAddPressed)
								{
									for (int i = 0; i < frames.Length; i++)
									{
										brushadd = 1 + (moveX - moveY) / 2.0 * movebrush / ((frames[i].ZoomX + frames[i].ZoomY) / 2.0);
										CenterBound cb = frames[i].CenterBounds;
										moveragWidth = (cb.Width / brushadd) - cb.Width;
										moveragHeight = (cb.Height / brushadd) - cb.Height;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										ang += (Math.PI / 2);
										double cos2 = Math.Cos(ang);
										double sin2 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX - (moveragWidth * cos1 * 0.5) + (moveragHeight * cos2 * 0.5), cb.CenterY - (moveragWidth * sin1 * 0.5) + (moveragHeight * sin2 * 0.5), cb.Width + moveragWidth, cb.Height + moveragHeight);
									}
								}
								else
								{
									for (int i = 0; i < frames.Length; i++)
									{
										CenterBound cb = frames[i].CenterBounds;
										double ang = Math.PI * ((double)frames[i].ActualAngle / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										ang += (Math.PI / 2);
										double cos2 = Math.Cos(ang);
										double sin2 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX + (moveX * cos1 * 0.5) + (moveY * cos2 * 0.5), cb.CenterY + (moveX * sin1 * 0.5) + (moveY * sin2 * 0.5), cb.Width - moveX, cb.Height + moveY);
									}
								}
								break;
							// Left moves along the frame's left direction (angle + 180).
							case GrabType.Left:
								LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "CenterBounds");
								if (KeyboardInfo.IsAddPressed)
								{
									for (int i = 0; i < frames.Length; i++)
									{
										brushadd = 1 + -moveX * movebrush / frames[i].ZoomX;
										CenterBound cb = frames[i].CenterBounds;
										moveragHeight = (cb.Height / brushadd) - cb.Height;
										double ang = Math.PI * ((double)(frames[i].ActualAngle + 180) / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX - (moveX * cos1 * 0.5), cb.CenterY - (moveX * sin1 * 0.5), cb.Width - moveX, cb.Height - moveragHeight);
									}
								}
								else
								{
									for (int i = 0; i < frames.Length; i++)
									{
										CenterBound cb = frames[i].CenterBounds;
										double ang = Math.PI * ((double)(frames[i].ActualAngle + 180) / 180.0);
										double cos1 = Math.Cos(ang);
										double sin1 = Math.Sin(ang);
										frames[i].CenterBounds = new CenterBound(cb.CenterX - (moveX * cos1 * 0.5), cb.CenterY - (moveX * sin1 * 0.5), cb.Width - moveX, cb.Height);
									}
								}
								break;
							// Line handles treat the frame as a segment of length Width along its
							// angle. The grabbed start point moves by d, f while the far end
							// stays, and centre, length and angle are rebuilt from the two ends.
							case GrabType.StartLine:
								LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(frames, "CenterBounds", "Angle");
								double x = 0.0;
								double y = 0.0;
								double opposex = 0.0;
								double opposey = 0.0;
								double width = 0.0;
								for (int i = 0; i < frames.Length; i++)
								{
									double ang = frames[i].Angle * Vars.RadianFactor;
									CenterBound cb = frames[i].CenterBounds;
									x = cb.CenterX - (cb.Width * 0.5 * Math.Cos(ang)) + d;
									y = cb.CenterY - (cb.Width * 0.5 * Math.Sin(ang)) + f;
									opposex = cb.CenterX + (cb.Width * 0.5 * Math.Cos(ang));
									opposey = cb.CenterY + (cb.Width * 0.5 * Math.Sin(ang));
									width = Math.Sqrt(((x - opposex) * (x - opposex)) + ((y - opposey) * (y - opposey)));
									frames[i].CenterBounds = new CenterBound((x + opposex) * 0.5, (y + opposey) * 0.5, width, cb.Height);
									frames[i].Angle = new Degrees(Tools.GetAngle(x, y, opposex, opposey));
								}
								break;
							// Same as StartLine, with the far end moved instead.
							case GrabType.EndLine:
								LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(frames, "CenterBounds", "Angle");
								x = 0;
								y = 0;
								opposex = 0;
								opposey = 0;
								width = 0;
								for (int i = 0; i < frames.Length; i++)
								{
									double ang = frames[i].Angle * Vars.RadianFactor;
									CenterBound cb = frames[i].CenterBounds;
									x = cb.CenterX - (cb.Width * 0.5 * Math.Cos(ang));
									y = cb.CenterY - (cb.Width * 0.5 * Math.Sin(ang));
									opposex = cb.CenterX + (cb.Width * 0.5 * Math.Cos(ang)) + d;
									opposey = cb.CenterY + (cb.Width * 0.5 * Math.Sin(ang)) + f;
									width = Math.Sqrt(((x - opposex) * (x - opposex)) + ((y - opposey) * (y - opposey)));
									frames[i].CenterBounds = new CenterBound((x + opposex) * 0.5, (y + opposey) * 0.5, width, cb.Height);
									frames[i].Angle = new Degrees(Tools.GetAngle(x, y, opposex, opposey));
								}
								break;
							// CAngle and CRadius form a polar offset; it is converted to X/Y,
							// moved by the step in frame axes and converted back. When zx is 0 the
							// angle becomes 0.
							case GrabType.Center:
								LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(frames, "CAngle", "CRadius");

								for (int i = 0; i < frames.Length; i++)
								{
									double a = Vars.RadianFactor * frames[i].CAngle;
									double ux = frames[i].CRadius * Math.Cos(a);
									double uy = frames[i].CRadius * Math.Sin(a);
									double zx = ux + moveX;
									double zy = uy + moveY;
									double c = Math.Sqrt(zx * zx + zy * zy);
									double wa = 0.0;
									if (zx > 0)
									{
										wa = Math.Atan(zy / zx);
									}
									else
									{
										if (zx < 0)
										{
											wa = Math.PI - Math.Atan(zy / (-zx));
										}
									}
									frames[i].CRadius = c;
									frames[i].CAngle = wa * 180.0 / Math.PI;
								}
								break;

							default:
								break;
						}
						Rendering = true;
						// The snapped pointer becomes the base for the next step.
						LastGrab = new HCPoint(cx, cy);
					}
				}
				else
				{
					// With nothing pressed, only the hover target and the cursor are updated.
					CheckMove(CurrentOver, e.X, e.Y);
				}

				if (OnMove != null)
				{
					Section += "F";
					
					// OnMove gets (-1, -1) during a handle drag; otherwise it gets the
					// grid-snapped pointer in screen coordinates.
					if (Moved)
					{
						OnMove (-1, -1);
					}
					else
					{
						HCPoint pos = new HCPoint(e.X, e.Y);
						if (MyMovie.SnapToGrid)
						{
							ToSnap(ref pos);
						}
						pos = PointToScreen(pos);
						
						OnMove(pos.X, pos.Y);
					}
				}
			}
			catch (Exception ex)
			{
				Tools.TrackError("Editor Move " + Section + " " + ex.Message);
			}
		}
		
		//----------
		
		private Guide MouseOverGuide(int X, int Y)
		{
			// Returns the first guide within 2 movie units of the pointer (4 px at Zoom 200), or
			// null when guides are locked or the scene has none.
			if (!MyMovie.LockGuide && 
				MyMovie.CurrentScene != null &&
				MyMovie.CurrentScene.GuideCount > 0)
			{
				double xpos = (X - MyBorder / 2) * (100.0 / Zoom);
				double ypos = (Y - MyBorder / 2) * (100.0 / Zoom);
				Guide guide = null;
	
				for (int i = 0; i < MyMovie.CurrentScene.GuideCount; i++)
				{
					guide = MyMovie.CurrentScene.GetGuide(i);
	
					if (guide.Vertical)
					{
						if (xpos > guide.Value - 2.0 &&
						    xpos < guide.Value + 2.0)
						{
							return guide;
						}
					}
					else
					{
						if (ypos > guide.Value - 2.0 &&
						 	ypos < guide.Value + 2.0)
						{
							return guide;
						}
					}
				}
			}
			
			return null;
		}
		
		//----------
		
		private void CheckMove(GrabDetails CurrentGrab, int X, int Y)
		{
			// Guides come before sprites: when the pointer is on a guide, the split cursor is set
			// and CurrentOver is left as it was.
			if (!MyMovie.LockGuide)
			{
				CurrentGuideOver = MouseOverGuide(X, Y);
				if (CurrentGuideOver != null)
				{
					if (CurrentGuideOver.Vertical)
					{
						Cursor = HCCursor.VSplit;
					}
					else
					{
						Cursor = HCCursor.HSplit;
					}

					return;
				}
			}

			ITimelineFrame mSel = LocalChange.Get(MyMovie).SelectedFrame;
			// The holder does the sprite hit test against the current selection.
			GrabDetails pEnter = MyMovie.OnMouseMove(true, mSel, MyMovie.Library, X, Y);
			if (pEnter != CurrentOver)
			{
				CurrentOver = pEnter;
				if (pEnter != null)
				{
					// Handles belong only to the selected frame's sprite; any other sprite under
					// the pointer is treated as a plain Over.
					if (mSel == null || mSel.Parent != pEnter.Sprite)
					{
						pEnter.Type = GrabType.Over;
					}

					switch (pEnter.Type)
					{
						case GrabType.Over:
							if (mSel != null && mSel.Parent == pEnter.Sprite)
							{
								Cursor = HCCursor.SizeAll;
							}
							else
							{
								Cursor = HCCursor.Arrow;
							}
							break;
						case GrabType.TopLeft:
						case GrabType.BottomRight:
							// Resize cursors follow the frame's rotation: diagonals at +45 and
							// +135, edges at +90 and 0.
							Cursor = Tools.GetAngleCursor(mSel.ActualAngle + 45);
							break;
						case GrabType.Top:
						case GrabType.Bottom:
							Cursor = Tools.GetAngleCursor(mSel.ActualAngle + 90);
							break;
						case GrabType.TopRight:
						case GrabType.BottomLeft:
							Cursor = Tools.GetAngleCursor(mSel.ActualAngle + 135);
							break;
						case GrabType.Right:
						case GrabType.Left:
							Cursor = Tools.GetAngleCursor(mSel.ActualAngle);
							break;
						case GrabType.Rotate:
							Cursor = Tools.GetAngleCursor(mSel.ActualAngle + 90);
							break;
						case GrabType.StartLine:
						case GrabType.EndLine:
							Cursor = HCCursor.Arrow;
							break;
						case GrabType.Center:
							Cursor = HCCursor.Cross;
							break;
					}
				}
				else
				{
					Cursor = HCCursor.Arrow;
				}
			}
			else
			{
				// A hover target that is the same object as before resets the cursor to the arrow.
				Cursor = HCCursor.Arrow;
			}
		}
		
		//----------
		
		public override void OnMouseDown(HCMouseEvent e)
		{
			Focus();

			// A guide under the pointer takes the press: the guide drag starts and the guide is
			// announced through GlobalChange.
			if (!MyMovie.LockGuide && 
				CurrentGuideOver != null)
			{
				LastGrab = new HCPoint(e.X, e.Y);
				GrabbedGuide = true;
				GlobalChange.ChangeValue(CurrentGuideOver, "Value");
			}

			//--------------------------------------------------
			// Remove from selection
			
			else if (CurrentOver != null &&
					 CurrentOver.Sprite != null &&
			         KeyboardInfo.IsRemovePressed)
			{
				// With the remove key held, the frame under the pointer leaves the selection and
				// no drag starts.
				Rendering = false;
				LocalChange.Get(MyMovie).DeselectFrame(CurrentOver.Sprite.CurrentFrame);
				Rendering = true;
			}

			//--------------------------------------------------
			// If its already selected, move it
			
			else if (CurrentOver != null &&
					 CurrentOver.Sprite != null &&
					 CurrentOver.Sprite.CurrentFrame == LocalChange.Get(MyMovie).SelectedFrame)
			{
				// A press on the frame that is already selected starts a drag without changing the
				// selection.
				Rendering = false;
				
				// Restarts the 0.2 s window in which OnMouseMove ignores movement.
				InitalSelect = DateTime.Now;
				
				int cx = e.X;
				int cy = e.Y;
				
				if (CurrentOver.Sprite.CurrentFrame != null)
				{
					// LastOffset is the grab point relative to the frame's X/Y in movie units.
					// Example: pointer X 500 at Zoom 100 is 100 units, so a frame at X 80 gives
					// offset 20.
					double xpos = (cx - (MyBorder / 2)) * (100.0 / Zoom);
					double ypos = (cy - (MyBorder / 2)) * (100.0 / Zoom);
					LastOffset = new HCPoint(Tools.RoundDouble(xpos - CurrentOver.Sprite.CurrentFrame.X),
					                         Tools.RoundDouble(ypos - CurrentOver.Sprite.CurrentFrame.Y));
				}
				else
				{
					LastOffset = new HCPoint(0, 0);
				}
				
				if (MyMovie.SnapToGrid &&
					CurrentOver.Type != GrabType.Rotate)
				{
					// The first LastGrab is snapped too, so later deltas are whole grid steps.
					ToSnap(ref cx, ref cy);
				}
				LastGrab = new HCPoint(cx, cy);
				Grabbed = true;
				Invalidate();

				Rendering = true;
			}

			//--------------------------------------------------
			
			else
			{
				Rendering = false;
				
				InitalSelect = DateTime.Now;
				
				//------------------------------
				// If its not selected, select and move
				
				if (CurrentOver != null &&
					CurrentOver.Sprite != null &&
					CurrentOver.Type != GrabType.None)
				{
					// For another sprite, its frame is added with SelectFrame when the Add key is
					// held or it is already part of the selection; otherwise it replaces the
					// selection.
					if (LocalChange.Get(MyMovie).SelectedFrame != CurrentOver.Sprite.CurrentFrame)
					{
						if (KeyboardInfo.IsAddPressed ||
							LocalChange.Get(MyMovie).HasSelectedFrame(CurrentOver.Sprite.CurrentFrame))
						{
							LocalChange.Get(MyMovie).SelectFrame(CurrentOver.Sprite.CurrentFrame);
						}
						else
						{
							LocalChange.Get(MyMovie).SelectedFrame = CurrentOver.Sprite.CurrentFrame;
						}
					}
					
					// If that frame is now the primary selection, the drag starts the same way as
					// above.
					if (CurrentOver.Sprite.CurrentFrame == LocalChange.Get(MyMovie).SelectedFrame)
					{
						int cx = e.X;
						int cy = e.Y;
						
						if (CurrentOver.Sprite.CurrentFrame != null)
						{
							double xpos = (cx - (MyBorder / 2)) * (100.0 / Zoom);
							double ypos = (cy - (MyBorder / 2)) * (100.0 / Zoom);
							LastOffset = new HCPoint(Tools.RoundDouble(xpos - CurrentOver.Sprite.CurrentFrame.X), Tools.RoundDouble(ypos - CurrentOver.Sprite.CurrentFrame.Y));
						}
						else
						{
							LastOffset = new HCPoint(0, 0);
						}
						
			            if (MyMovie.SnapToGrid && CurrentOver.Type != GrabType.Rotate)
						{
							ToSnap(ref cx, ref cy);
						}
						LastGrab = new HCPoint(cx, cy);
					    Grabbed = true;
				    }
				}

				//------------------------------
				// Grab selection
				
				else
				{
					// Empty space starts a rubber band. Add takes priority over Remove, and a
					// plain press first clears any selection and repaints.
					bool addition = KeyboardInfo.IsAddPressed;
					var removal = !addition && KeyboardInfo.IsRemovePressed;
					var deselect = false;

					//--------------------
					// Don't do addition or removal's if nothing to add to or
					// to remove from

					if (!addition &&
						!removal)
					{
						if (LocalChange.Get(MyMovie).SelectedFrame != null)
						{
							deselect = true;
							LocalChange.Get(MyMovie).SelectedFrame = null;
						}
					}

					//--------------------

					EndGrab = new HCPoint(e.X, e.Y);
					StartGrab = new HCPoint(EndGrab.X, EndGrab.Y);
					GrabbedSelection = true;
					
					if (deselect)
					{
						Invalidate();
					}
				}

				Rendering = true;
			}

			base.OnMouseDown (e);
		}
		
		//----------
		
		public override void OnMouseUp(HCMouseEvent e)
		{
			// A guide released outside the part of the control visible in its parent is removed.
			// That rectangle is in this control's coordinates: with Left at -300 it starts at X
			// 300.
			if (GrabbedGuide)
			{
				GrabbedGuide = false;
				if (Parent != null)
				{
					HCRectangle visible = new HCRectangle(-Left, -Top, Parent.Bounds.Width, Parent.Bounds.Height);
					double pos = MyBorder / 2 + CurrentGuideOver.Value * (Zoom / 100.0);
					if (CurrentGuideOver.Vertical)
					{
						if (pos < visible.Left || pos > visible.Right)
						{
							MyMovie.CurrentScene.RemoveGuide(CurrentGuideOver);
							CurrentGuideOver = null;
						}
					}
					else
					{
						if (pos < visible.Top || pos > visible.Bottom)
						{
							MyMovie.CurrentScene.RemoveGuide(CurrentGuideOver);
							CurrentGuideOver = null;
						}
					}
				}
			}
			else if (GrabbedSelection)
			{
				// Sets the final corner and applies the band to the selection.
				GrabbedSelection = false;
				EndGrab = new HCPoint(e.X, e.Y);
				GetSelection();
				Invalidate();
			}
			// Whatever branch ran above, a frame drag always ends here.
			if (Grabbed)
			{
				Grabbed = false;
				Invalidate();
			}
			// Right-click with a selected non-script frame shows the sprite menu if its library
			// item is found, and nothing if it is not; otherwise the movie menu is shown.
			if (e.Button == MouseButtons.Right)
			{
				if (LocalChange.Get(MyMovie).SelectedFrame != null &&
					!LocalChange.Get(MyMovie).SelectedFrame.IsScript)
				{
					ILibraryItem item = MyMovie.Library[LocalChange.Get(MyMovie).SelectedFrame.Parent.ItemName];
					if (item != null)
					{
						Sprite sprite = LocalChange.Get(MyMovie).SelectedFrame.Parent;
						Layer layer = sprite.Parent;
						// The sprite's index in its layer decides which reorder entries are shown.
						int index = -1;
						for (int i = 0; i < layer.Count; i++)
						{
							if (sprite == layer[i])
							{
								index = i;
								break;
							}
						}
						// Entries 2 to 5 are MoveToFront, MoveForward, MoveBackward and MoveToBack
						// in constructor order. With 5 sprites and the sprite at index 1:
						// MoveToFront shown, MoveForward hidden (it needs an index above 1),
						// MoveBackward shown (it needs an index below 3), MoveToBack shown.
						MyMenu[2].Visible = (index != 0);
						MyMenu[3].Visible = (index > 1);
						MyMenu[4].Visible = (index < layer.Count - 2);
						MyMenu[5].Visible = (index != layer.Count - 1);

						// Entries 9 and 10 show the primary frame's Visible and Transition flags.
						MyMenu[ 9].Checked = LocalChange.Get(MyMovie).SelectedFrame.Visible;
						MyMenu[10].Checked = LocalChange.Get(MyMovie).SelectedFrame.Transition;

						Controls.HostControl.ShowPopup(MyMenu,
										 this,
										 new HCPoint(e.X, e.Y));
					}
				}
				else
				{
					Controls.HostControl.ShowPopup(MyMovieMenu,
										this,
										new HCPoint(e.X, e.Y));
				}
			}
			
			base.OnMouseUp (e);
		}		
		
		//----------

		private bool GetSelection()
		{
			// A band with zero width or zero height selects nothing and returns false.
			bool selected = false;

			if (StartGrab.X != EndGrab.X &&
				StartGrab.Y != EndGrab.Y)
			{
				bool addition = KeyboardInfo.IsAddPressed;
				var removal = !addition && KeyboardInfo.IsRemovePressed;

				int temppos;
				// Swaps corners into top-left and bottom-right order; this also changes the fields
				// OnRender reads.
				if (StartGrab.X > EndGrab.X)
				{
					temppos = StartGrab.X;
					StartGrab.X = EndGrab.X;
					EndGrab.X = temppos;
				}
				if (StartGrab.Y > EndGrab.Y)
				{
					temppos = StartGrab.Y;
					StartGrab.Y = EndGrab.Y;
					EndGrab.Y = temppos;
				}

				HCRectangle selectframe = new HCRectangle(StartGrab.X, StartGrab.Y,
											EndGrab.X - StartGrab.X,
											EndGrab.Y - StartGrab.Y);

				Layer clayer;
				Sprite csprite;
				Frame cframe;
				// Locked layers and locked or hidden sprites are skipped, and each remaining
				// sprite reports the frame inside the band, if any. With Remove held frames are
				// deselected; otherwise they are added to the selection.
				for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
				{
					clayer = MyMovie.CurrentScene[i];
					if (!clayer.Lock)
					{
						for (int x = 0; x < clayer.Count; x++)
						{
							csprite = clayer[x];
							if (!csprite.Lock &&
								!csprite.Hidden)
							{
								cframe = csprite.IsFrameInSelection(selectframe);
								if (cframe != null)
								{
									if (removal)
									{
										LocalChange.Get(MyMovie).DeselectFrame(cframe);
									}
									else
									{
										LocalChange.Get(MyMovie).SelectFrame(cframe);
									}

									selected = true;
								}
							}
						}
					}
				}
			}

			return selected;
		}

		//----------

		public override bool OnDoubleClick()
		{
			// Hit testing is redone at the last pointer position before deciding.
			CheckMove(null, LastMove.X, LastMove.Y);
			ITimelineFrame pSel = LocalChange.Get(MyMovie).SelectedFrame;

			if (CurrentOver != null && CurrentOver.Type != GrabType.None &&
				CurrentOver.Sprite != null)
			{
				// Double-clicking a sprite selects its frame. OnEdit is raised only if that frame
				// was already selected before this call and its library item exists.
				if (pSel != (ITimelineFrame)CurrentOver.Sprite.CurrentFrame)
				{
					LocalChange.Get(MyMovie).SelectedFrame = CurrentOver.Sprite.CurrentFrame;
				}

				ITimelineFrame cSel = LocalChange.Get(MyMovie).SelectedFrame;
				if (pSel == cSel &&
					cSel != null && cSel.Parent != null)
				{
					ILibraryItem cLib = MyMovie.Library[cSel.Parent.ItemName];
					if (cLib != null)
					{
						if (OnEdit != null)
						{
							OnEdit();
						}
					}
				}
			}
			else
			{
            // On empty space the selection is cleared and OnEdit is raised with nothing selected.
            LocalChange.Get(MyMovie).SelectedFrame = null;
				if (OnEdit != null)
				{
					OnEdit();
				}
			}

			return true;
		}
		
		//----------
		
		#endregion
		#region Menu Items

		private void OnMenuPress (object Sender, string NewId)
		{
			switch (NewId)
			{
				case "Visible":
					// The toggle value comes from the primary frame: every selected frame gets the
					// opposite of its Visible, so a mixed selection ends up uniform.
					if (LocalChange.Get(MyMovie).SelectedFrame != null)
					{
						ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
						bool visible = LocalChange.Get(MyMovie).SelectedFrame.Visible;

						LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "Visible");
						for (int i = 0; i < frames.Length; i++)
						{
							frames[i].Visible = !visible;
						}
						Refresh();
					}
					break;

				case "Transition":
					// Same toggle rule as Visible, applied to Transition.
					if (LocalChange.Get(MyMovie).SelectedFrame != null)
					{
						ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
						bool transition = LocalChange.Get(MyMovie).SelectedFrame.Transition;

						LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "Transition");
						for (int i = 0; i < frames.Length; i++)
						{
							frames[i].Transition = !transition;
						}
						Refresh();
					}
					break;

				case "Transform":
					if (OnTransform != null)
					{
						OnTransform();
					}
					break;

				case "Duplicate":
					if (OnDuplicate != null)
					{
						OnDuplicate();
					}
					break;

				case "Delete":
					if (OnDelete != null)
					{
						OnDelete();
					}
					break;

				case "Edit":
					if (OnEdit != null)
					{
						OnEdit();
					}
					break;

				case "EditMovie":
					if (OnEditMovie != null)
					{
						OnEditMovie();
					}
					break;

				// The four reorder ids are passed unchanged to OnMoveSprite.
				case "MoveForward":
				case "MoveBackward":
				case "MoveToFront":
				case "MoveToBack":
					if (OnMoveSprite != null)
					{
						OnMoveSprite(NewId);
					}
					break;

				case "FlipHorizontal":
					FlipH();
					break;

				case "FlipVertical":
					FlipV();
					break;

				case "Reset":
					Reset();
					break;

			}
		}
		
		//----------
		
		#endregion
		#region Render
		
		public override void OnRender(HCEvent e)
		{
         // drawrec is the scene area inside the border.
         HCRectangle drawrec = new HCRectangle(MyBorder / 2, MyBorder / 2,
		                                       Size.Width - MyBorder, Size.Height - MyBorder);

         // The workspace colour is painted over the whole control only when the clip reaches
         // outside the scene area.
         if (!drawrec.Contains(e.Clip))
         {
				e.Graphics.FillFlatRectangle(ArtColors.AppWorkspaceBrush, new HCRectangle(0, 0, Width, Height));
         }

			// The holder draws the scene at the current time; Grabbed is passed while a frame drag
			// is in progress.
			MyMovie.Render(e.Graphics, drawrec, LocalChange.Get(MyMovie).Time, null, Grabbed, false, true, true, null);

			// The drop outline is centred on MyDropPoint at the zoomed default size. Example: 100
			// x 50 at Zoom 200 is a 200 x 100 box starting 100 px left of and 50 px above the
			// point.
			if (ShowDrop)
			{
				float zoom = Zoom / 100.0f;
				e.Graphics.DrawRectangle(Art.DropPen, new HCRectangle(MyDropPoint.X - (int)(zoom * MyDropSize.Width * 0.50f), 
				                                                     MyDropPoint.Y - (int)(zoom * MyDropSize.Height * 0.50f), 
				                                                     (int)(zoom * MyDropSize.Width), (int)(zoom * MyDropSize.Height)));
			}
			else if (ShowDropGuide)
			{
				// A guide being dragged in is drawn across the whole control.
				if (MyDropGuideVertical)
				{
					e.Graphics.DrawLine(IconColors.DarkGreenPen, MyDropPoint.X, 0, MyDropPoint.X, Height);
				}
				else
				{
					e.Graphics.DrawLine(IconColors.DarkGreenPen, 0, MyDropPoint.Y, Width, MyDropPoint.Y);
				}
			}

			if (GrabbedSelection)
			{
				// Each band edge is drawn twice, first with the back pen and then with the front
				// pen.
				e.Graphics.DrawLine(ArtColors.GrabBackPen, StartGrab.X, StartGrab.Y, EndGrab.X, StartGrab.Y);
				e.Graphics.DrawLine(ArtColors.GrabPen, StartGrab.X, StartGrab.Y, EndGrab.X, StartGrab.Y);

				e.Graphics.DrawLine(ArtColors.GrabBackPen, StartGrab.X, StartGrab.Y, StartGrab.X, EndGrab.Y);
				e.Graphics.DrawLine(ArtColors.GrabPen, StartGrab.X, StartGrab.Y, StartGrab.X, EndGrab.Y);

				e.Graphics.DrawLine(ArtColors.GrabBackPen, EndGrab.X, StartGrab.Y, EndGrab.X, EndGrab.Y);
				e.Graphics.DrawLine(ArtColors.GrabPen, EndGrab.X, StartGrab.Y, EndGrab.X, EndGrab.Y);

				e.Graphics.DrawLine(ArtColors.GrabBackPen, StartGrab.X, EndGrab.Y, EndGrab.X, EndGrab.Y);
				e.Graphics.DrawLine(ArtColors.GrabPen, StartGrab.X, EndGrab.Y, EndGrab.X, EndGrab.Y);
			}
		}
		
		//----------
		
		public bool RunShortcut(string NewId)
		{
			// Without a primary selected frame, nothing happens and false is returned.
			if (LocalChange.Get(MyMovie).SelectedFrame != null)
			{
				if (NewId != null)
				{
					switch (NewId)
					{
						case "Duplicate":
							if (OnDuplicate != null)
							{
								OnDuplicate();
							}
							return true;

						// Arrow moves step one unit, or one grid cell when snapping; the fast
						// versions step 5 units, or 1 when snapping. These cases and Duplicate
						// return true.
						case "MoveLeft":
							if (MyMovie.SnapToGrid)
							{
								MoveLeft(MyMovie.GridSize);
							}
							else
							{
								MoveLeft(1);
							}
							return true;

						case "MoveRight":
							if (MyMovie.SnapToGrid)
							{
								MoveRight(MyMovie.GridSize);
							}
							else
							{
								MoveRight(1);
							}
							return true;

						case "MoveUp":
							if (MyMovie.SnapToGrid)
							{
								MoveUp(MyMovie.GridSize);
							}
							else
							{
								MoveUp(1);
							}
							return true;

						case "MoveDown":
							if (MyMovie.SnapToGrid)
							{
								MoveDown(MyMovie.GridSize);
							}
							else
							{
								MoveDown(1);
							}
							return true;

						case "MoveFastLeft":
							if (MyMovie.SnapToGrid)
							{
								MoveLeft(1);
							}
							else
							{
								MoveLeft(5);
							}
							return true;

						case "MoveFastRight":
							if (MyMovie.SnapToGrid)
							{
								MoveRight(1);
							}
							else
							{
								MoveRight(5);
							}
							return true;

						case "MoveFastUp":
							if (MyMovie.SnapToGrid)
							{
								MoveUp(1);
							}
							else
							{
								MoveUp(5);
							}
							return true;

						case "MoveFastDown":
							if (MyMovie.SnapToGrid)
							{
								MoveDown(1);
							}
							else
							{
								MoveDown(5);
							}
							return true;

						// Size, rotation and Delete act but fall through to return false.
						case "IncreaseWidth":
							MoveSize (1, 0);
							break;

						case "DecreaseWidth":
							MoveSize (-1, 0);
							break;

						case "IncreaseHeight":
							MoveSize (0, 1);
							break;

						case "DecreaseHeight":
							MoveSize (0, -1);
							break;

						case "RotateClockwise":
							TurnRight(1);
							break;

						case "RotateAnticlockwise":
							TurnLeft(1);
							break;

						case "Delete":
							if (OnDelete != null)
							{
								OnDelete();
							}
							break;
					}
				}
			}

			return false;
		}
		
		//----------
		
		public KeyControlTypes AllowedKeyTypes
		{
			get
			{
				// Without a selection the parent decides if it handles keys, else none are
				// allowed; with a selection, move, resize, rotate, duplicate and delete are
				// allowed.
				if (LocalChange.Get(MyMovie).SelectedFrame == null)
				{
					if (Parent != null &&
						Parent is IKeyControl)
					{
						return ((IKeyControl)Parent).AllowedKeyTypes;
					}
					else
					{
						return KeyControlTypes.None;
					}
				}
				else
				{
					return KeyControlTypes.Move | KeyControlTypes.Resize | KeyControlTypes.Rotate |
						   KeyControlTypes.Duplicate |
						   KeyControlTypes.Delete;
				}
			}
		}
		
		//----------
		
		#endregion
	}
}
