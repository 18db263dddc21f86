/*
 * Draws and edits a frame timeline for the current scene of an ISceneHolder: an optional script
 * row on top when the holder's ChangeName is Movie, then a header row per layer and, under open
 * unlocked layers, one row per sprite showing its frames as dots or play markers. OnResize
 * rebuilds MyFrameR, the map of frame hit rectangles that OnMouseMove uses to set OverFrame.
 * OnMouseDown then picks one of three drag modes (frame move, playhead move, selection box);
 * OnMouseMove carries the drag out, and OnMouseUp, OnMouseLeave or OnLostFocus end it. Time,
 * selection and undo live in the object returned by LocalChange.Get(MyMovie), and GlobalChange
 * events drive repaints, resizes and width changes. Pixel x and frame time convert through a
 * 20-pixel left margin and FrameWidth pixels per frame.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using LordaNo;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.Animation;
using LordaNo.CustomValues;
using DalraNia.Exporters;
using Keys = System.Windows.Forms.Keys;

namespace DalraNia.Controls
{
	/// <summary>
	/// Hit-testing reads MyFrameR, so it only matches the drawn frames after OnResize has run;
	/// Refresh, the Zoom setter and the Time and UseTimeline change handlers all call it.
	/// </summary>
	internal class TimeLine : HCControl
	{
		/// <summary>
		/// Raised by the Paste menu items only when the clipboard holds the frames format; the
		/// subscriber does the actual paste.
		/// </summary>
		public event VEmpty OnPasteFrames;
		/// <summary>
		/// Raised during a playhead drag each time the time moves to another slot.
		/// </summary>
		public event VEmpty OnScrollToTime;
		/// <summary>
		/// Raised when a plain left or right press lands on the frame that is already the primary
		/// selection.
		/// </summary>
		public event VEmpty OnEditFrame;
		/// <summary>
		/// Holder whose current scene is shown; it is also the key passed to LocalChange.Get, which
		/// holds time, selection and undo for it.
		/// </summary>
		private ISceneHolder MyMovie;
		/// <summary>
		/// A rectangle that is already present is not added again, so when two frames share a slot
		/// the first one added keeps the hit.
		/// </summary>
		private Dictionary<HCRectangle, ITimelineFrame> MyFrameR = new Dictionary<HCRectangle, ITimelineFrame>(); //Keeps track of frame hit ares
		/// <summary>
		/// Frame under the pointer as of the last hover pass of OnMouseMove; frames of locked
		/// sprites are never stored here.
		/// </summary>
		private ITimelineFrame OverFrame;
		/// <summary>
		/// Pixels per frame slot, read back as Zoom and FrameWidth; it holds -1 only until the
		/// constructor loads the saved setting.
		/// </summary>
		private int MyFrameWidth = -1;
		private PopupMenu MySpriteMenu = new PopupMenu();
		private PopupMenu MyLayerMenu = new PopupMenu();
		private PopupMenu MyScriptMenu = new PopupMenu();
		/// <summary>
		/// Drag modes are set in OnMouseDown and cleared on mouse up, mouse leave, lost focus and
		/// the sprite and layer menus: FrameGrabbed moves selected frames, GrabbedSelection draws a
		/// box, TimeLineGrab moves only the playhead.
		/// </summary>
		private bool FrameGrabbed = false;
		private bool GrabbedSelection = false;
		/// <summary>
		/// Half-transparent red (alpha 128) used for the playhead on locked layers and locked
		/// sprites.
		/// </summary>
		private HCBrush GhostRed = new HCBrush(new HCColor(128, IconColors.Red));
		private bool TimeLineGrab = false;
		/// <summary>
		/// Per-frame offsets captured from GetSelectedTimeOffsets when a frame is grabbed; while
		/// dragging, each selected frame moves to the pointer time plus its own offset.
		/// </summary>
		private Dictionary<ITimelineFrame, int> MyFrameTimeOffsets;
        /// <summary>
        /// Position of the last mouse down; AddFrame, AddScript, OnDoubleClick and ShowSpriteMenu
        /// read these instead of an event position.
        /// </summary>
        private double CurrentX = 0, CurrentY = 0;
        /// <summary>
        /// Corners of the selection box; GetSelection swaps coordinates so that StartGrab ends up
        /// as the top-left corner.
        /// </summary>
        private HCPoint StartGrab = new HCPoint();
		private HCPoint EndGrab = new HCPoint();
        /// <summary>
        /// Lazily built lookups that turn menu ids and changed property names into small case
        /// numbers; they are static, so every instance shares them.
        /// </summary>
        private static Dictionary<string, int> MouseActions;
        private static Dictionary<string, int> FrameProperties;
		public TimeLine()
			: base()
		{
			IsSolid = true;
			// FrameWidth comes from the saved TimelineZoom setting, 8 if none is stored, and must
			// be set before SetWidth uses it.
			MyFrameWidth = DrarevexSettings.GetInteger("TimelineZoom", 8);
			SetWidth();
			// Model change notifications; each handler drops objects that belong to a different
			// holder.
			GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
			GlobalChange.OnItemChanged += new VString(GlobalChange_OnItemChanged);
			// Items go in a fixed order because ShowSpriteMenu toggles them by index: 0 AddFrame,
			// 1 Copy, 2 Paste, 3 Increase, 4 Decrease, 5 Visible, 6 Transition, 7 Delete.
			MySpriteMenu.AddItem(new HCMenuItem("~AddFrame", "AddFrame", ImageManager.Get("Frame"), new VObjectString(OnSpriteMenuPress)));
            MySpriteMenu.AddItem(new HCMenuItem("~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), new VObjectString(OnSpriteMenuPress)));
			MySpriteMenu.AddItem(new HCMenuItem("~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), new VObjectString(OnSpriteMenuPress)));
			MySpriteMenu.AddItem(new HCMenuItem("~IncreaseTime", "IncreaseTime", ImageManager.Get("AddTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.Right)));
			MySpriteMenu.AddItem(new HCMenuItem("~DecreaseTime", "DecreaseTime", ImageManager.Get("RemoveTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.Left)));
			MySpriteMenu.AddItem(new HCMenuItem("~Visible", "Visible", ImageManager.Get("Visible"), new VObjectString(OnSpriteMenuPress)));
			MySpriteMenu.AddItem(new HCMenuItem("~Transition", "Transition", ImageManager.Get("Transition"), new VObjectString(OnSpriteMenuPress)));
			MySpriteMenu.AddItem(new HCMenuItem("~Delete", "DeleteFrame", ImageManager.Get("Delete"), new VObjectString(OnSpriteMenuPress)));

			// Layer menu indexes used by ShowLayerMenu: 0 Copy, 1 Paste, 2 Delete.
			MyLayerMenu.AddItem(new HCMenuItem("~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), new VObjectString(OnLayerMenuPress)));
			MyLayerMenu.AddItem(new HCMenuItem("~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), new VObjectString(OnLayerMenuPress)));
			MyLayerMenu.AddItem(new HCMenuItem("~Delete", "DeleteLayer", ImageManager.Get("Delete"), new VObjectString(OnLayerMenuPress)));

			// Script menu indexes used by ShowScriptMenu: 0 AddScript, 1 Copy, 2 Paste, 3
			// Increase, 4 Decrease, 5 Delete.
			MyScriptMenu.AddItem(new HCMenuItem("~AddScript", "AddScript", ImageManager.Get("Script"), new VObjectString(OnScriptMenuPress)));
			MyScriptMenu.AddItem(new HCMenuItem("~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), new VObjectString(OnScriptMenuPress)));
			MyScriptMenu.AddItem(new HCMenuItem("~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), new VObjectString(OnScriptMenuPress)));
			MyScriptMenu.AddItem(new HCMenuItem("~IncreaseTime", "IncreaseTime", ImageManager.Get("AddTime"), new VObjectString(OnScriptMenuPress), new ShortcutKey(Keys.Control, Keys.Right)));
			MyScriptMenu.AddItem(new HCMenuItem("~DecreaseTime", "DecreaseTime", ImageManager.Get("RemoveTime"), new VObjectString(OnScriptMenuPress), new ShortcutKey(Keys.Control, Keys.Left)));
			MyScriptMenu.AddItem(new HCMenuItem("~Delete", "DeleteScript", ImageManager.Get("Delete"), new VObjectString(OnScriptMenuPress)));
			// This event can arrive on another thread; its handler routes the repaint through
			// Invoke when needed.
			GlobalChange.OnThreadValueChanged += new VObjectString(GlobalChange_OnThreadValueChanged);
		}

		public int Zoom
		{
			get { return MyFrameWidth; }
			set
			{
				// Only a real change does anything. Width scales with FrameWidth, and OnResize
				// rebuilds the hit rectangles because every frame's x depends on it. The new value
				// is written to settings and saved straight away.
				if (MyFrameWidth != value)
				{
					MyFrameWidth = value;
					SetWidth();
					OnResize();
					Invalidate();
					DrarevexSettings.SetInteger("TimelineZoom", value);
					DrarevexSettings.Save();
				}
			}
		}
		/// <summary>
		/// MyWidth counts blocks of 12 frame slots: LastTime/12 plus 34 spare blocks, capped at
		/// TimeLineMaxFrame/12. Width is then 40 plus 12*FrameWidth pixels per block. Example:
		/// LastTime 100 and FrameWidth 8 give 100/12 = 8 and 8 + 34 = 42 blocks, so the width is 40
		/// + 8*42*12 = 4072. Without a scene, 34 blocks give 3304 at the same zoom.
		/// </summary>
		private void SetWidth()
		{
			int MyWidth = 34;
			if (MyMovie != null && MyMovie.CurrentScene != null)
			{
				MyWidth = MyMovie.CurrentScene.LastTime / 12 + 34;
				if (MyWidth > CommonSettings.TimeLineMaxFrame / 12) { MyWidth = CommonSettings.TimeLineMaxFrame / 12; }
			}
			int NewWidth = 40 + FrameWidth * MyWidth * 12;
			if (Width != NewWidth)
			{
				Width = NewWidth;
			}
		}
		/// <summary>
		/// Only SoundItem changes repaint. When InvokeRequired reports another thread, Invalidate
		/// is sent through Invoke instead of being called directly.
		/// </summary>
		private void GlobalChange_OnThreadValueChanged(object Value1, string Value2)
		{
            if (Value1 is SoundItem)
			{
				if (InvokeRequired)
				{
					Invoke(new VEmpty(Invalidate));
				}
				else
				{
					Invalidate();
				}
			}
		}
		public int FrameWidth { get { return MyFrameWidth; } }
		/// <summary>
		/// Handles layer menu ids. The grab flags are cleared first so that a drag in progress when
		/// the menu opened does not resume on the next mouse move.
		/// </summary>
		private void OnLayerMenuPress(object Sender, string NewId)
		{
			FrameGrabbed = false;
			TimeLineGrab = false;
			if (NewId == "CopyFrames")
			{
				// Copies the selection as XML under the frames clipboard format; ShowLayerMenu
				// only shows this item while a frame is selected.
				HCClipboard.SetData("Hippo.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
			}
			else if (NewId == "PasteFrames")
			{
				// Clipboard access can throw; the message is shown in an error box instead of
				// propagating.
				try
				{
					if (HCClipboard.ContainsData("Hippo.Frames") && OnPasteFrames != null) { OnPasteFrames(); }
				}
				catch (Exception ex) { MessageForm.Show(this, ex.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK); }
			}
			else if (NewId == "DeleteLayer")
			{
				// Finds the selected layer's position so undo can reinsert it there; the index
				// stays -1 if the selected layer is not in the scene.
				int index = -1;
				for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
				{
					if (MyMovie.CurrentScene[i] == LocalChange.Get(MyMovie).SelectedLayer)
					{
						index = i;
						break;
					}
				}
				// The undo record is made before removal, while the index still points at the
				// layer.
				LocalChange.Get(MyMovie).Undo.RemoveItem(MyMovie.CurrentScene, index, LocalChange.Get(MyMovie).SelectedLayer);
				MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
				// Selection after removal, traced on the new count: deleting index 1 of 4 leaves 3
				// layers, and 3 > 2, so the layer now at index 1 is picked. Deleting index 2 of 4
				// leaves 3, 3 > 3 fails, so index 1 is picked. Deleting the only layer clears the
				// selection.
				if (MyMovie.CurrentScene.LayerCount > index + 1)
				{
					LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[index];
				}
				else if (MyMovie.CurrentScene.LayerCount > 0)
				{
					if (index == 0)
					{
						LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[0];
					}
					else
					{
						LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[index - 1];
					}
				}
				else
				{
					LocalChange.Get(MyMovie).SelectedLayer = null;
				}
			}
		}
        /// <summary>
        /// Script menu actions. This handler leaves the grab flags as they are, and it takes the
        /// selected frame whether or not it is a script.
        /// </summary>
        private void OnScriptMenuPress(object Sender, string NewId)
        {
            ITimelineFrame MyFrame = LocalChange.Get(MyMovie).SelectedFrame;
            switch (NewId)
            {
                case "AddScript":
                    AddScript();
                    break;
                case "CopyFrames":
                    HCClipboard.SetData("Hippo.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                    break;
                case "PasteFrames":
                    if (HCClipboard.ContainsData("Hippo.Frames") && OnPasteFrames != null) { OnPasteFrames(); }
                    break;
                case "IncreaseTime":
                    // Time moves by one, with the old value recorded for undo first. Whether a
                    // neighbour blocks the move is decided in ShowScriptMenu, which controls the
                    // item's visibility.
                    if (MyFrame != null)
                    {
                        LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrame, "Time");
                        MyFrame.Time += 1;
                        Refresh();
                    }
                    break;
                case "DecreaseTime":
                    if (MyFrame != null)
                    {
                        LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrame, "Time");
                        MyFrame.Time -= 1;
                        Refresh();
                    }
                    break;
                case "DeleteScript":
                    RemoveFrame();
                    break;
            }
        }
        /// <summary>
        /// Deletes every frame returned by GetSelectedFrames(true). Each removal is recorded with
        /// the item's index before it is removed, so undo can put it back in place.
        /// </summary>
        private void RemoveFrame()
        {
            foreach (ITimelineFrame MyFrame in LocalChange.Get(MyMovie).GetSelectedFrames(true))
            {
                if (MyFrame.IsScript)
                {
                    // Script frames live in the scene's Scripts list, not in a sprite.
                    FrameScripts MyScripts = MyMovie.CurrentScene.Scripts;
                    int index = -1;
                    for (int i = 0; i < MyScripts.Count; i++)
                    {
                        if (MyScripts[i] == MyFrame)
                        {
                            index = i;
                            break;
                        }
                    }
                    LocalChange.Get(MyMovie).Undo.RemoveItem(MyScripts, index, MyFrame);
                    MyScripts.RemoveFrame((ScriptFrame)MyFrame);
                }
                else
                {
                    Sprite MySprite = MyFrame.Parent;
                    // For a sprite without its own timeline, all of its frames are removed.
                    // Walking from the last index down keeps each recorded index valid: with 3
                    // frames, indexes 2, 1 and 0 are recorded and removed in that order.
                    if (!MySprite.UseTimeline)
                    { //Delete Everything
                        for (int i = MySprite.Count - 1; i >= 0; i--)
                        {
                            LocalChange.Get(MyMovie).Undo.RemoveItem(MySprite, i, MySprite[i]);
                            MySprite.RemoveFrame(MySprite[i]);
                        }
                    }
                    else
                    {
                        int index = -1;
                        for (int i = 0; i < MySprite.Count; i++)
                        {
                            if (MySprite[i] == MyFrame)
                            {
                                index = i;
                                break;
                            }
                        }
                        LocalChange.Get(MyMovie).Undo.RemoveItem(MySprite, index, MyFrame);
                        MySprite.RemoveFrame(MyFrame);
                    }
                }
            }
        }
		/// <summary>
		/// Maps the id through MouseActions to a case number; ids missing from the table do
		/// nothing. MyFrame is set only when the selected frame is not a script, so the time,
		/// visibility and transition actions do nothing while a script frame is selected.
		/// </summary>
		private void OnSpriteMenuPress(object Sender, string NewId)
		{
			FrameGrabbed = false;
			TimeLineGrab = false;
			ITimelineFrame MyFrame = null;
			if (LocalChange.Get(MyMovie).SelectedFrame != null && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
			{
				MyFrame = LocalChange.Get(MyMovie).SelectedFrame;
			}
            // A null id returns before the table is touched.
            if (NewId == null) return;
            // The table is built on first use and kept in a static field.
            if (MouseActions == null) InitMouseActions();
            int MouseAction;
            if (MouseActions.TryGetValue(NewId, out MouseAction))
            {
                switch (MouseAction)
                {
                    case 0: // "CopyFrames":
                        HCClipboard.SetData("Hippo.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                        break;
                    case 1: // "PasteFrames":
                        if (HCClipboard.ContainsData("Hippo.Frames") && OnPasteFrames != null) { OnPasteFrames(); }
                        break;
                    case 2: // "IncreaseTime":
                        // Each property change records the old value for undo before writing it.
                        // Refresh then recomputes the height and the hit rectangles.
                        if (MyFrame != null)
                        {
                            LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrame, "Time");
                            MyFrame.Time += 1;
                            Refresh();
                        }
                        break;
                    case 3: // "DecreaseTime":
                        if (MyFrame != null)
                        {
                            LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrame, "Time");
                            MyFrame.Time -= 1;
                            Refresh();
                        }
                        break;
                    case 4: // "Visible":
                        if (MyFrame != null)
                        {
                            LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrame, "Visible");
                            // Visible and Transition are toggles; ShowSpriteMenu shows their
                            // current state as the check mark.
                            MyFrame.Visible = !MyFrame.Visible;
                            Refresh();
                        }
                        break;
                    case 5: // "Transition":
                        if (MyFrame != null)
                        {
                            LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrame, "Transition");
                            MyFrame.Transition = !MyFrame.Transition;
                            Refresh();
                        }
                        break;
                    case 6: // "DeleteFrame":
                        RemoveFrame();
                        break;
                    case 7: // "AddFrame":
                        AddFrame();
                        break;
                }
            }
        }
        /// <summary>
        /// Item names carry a Movie or Timeline prefix, and a repaint happens only when the prefix
        /// matches this holder's ChangeName. A Movie timeline therefore ignores Timeline time
        /// changes, and the reverse.
        /// </summary>
        private void GlobalChange_OnItemChanged(string Value1)
        {
            switch (Value1)
            {
                case "MovieSelectedFrame":
                case "MovieTime":
                    if (MyMovie != null && MyMovie.ChangeName == ISceneNames.Movie) { Invalidate(); }
                    break;
                case "TimelineSelectedFrame":
                case "TimelineTime":
                    if (MyMovie != null && MyMovie.ChangeName == ISceneNames.Timeline) { Invalidate(); }
                    break;
            }
        }
		/// <summary>
		/// Dispatches on the type of the changed object and ignores any object whose holder is not
		/// MyMovie. Structural changes (items added or removed, lock) go through Refresh so the
		/// height and hit rectangles follow. Frame property changes go through the FrameProperties
		/// table, and a scene LastTime change only resets the width.
		/// </summary>
		private void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
            if (Value1 is Sprite)
            {
                if (((Sprite)Value1).FindHolder != MyMovie) { return; }
                switch (Value2)
                {
                    case "UseTimeline":
                        // UseTimeline decides which of a sprite's frames get hit rectangles and
                        // are drawn, so both are redone.
                        OnResize();
                        Invalidate();
                        break;
                    case "Lock":
                    case "AddItem":
                    case "RemoveItem":
                        Refresh();
                        break;
                }
            }
            else if (Value1 is FrameScripts)
            {
                if (((FrameScripts)Value1).FindHolder != MyMovie) { return; }
                switch (Value2)
                {
                    case "AddItem":
                    case "RemoveItem":
                        Refresh();
                        break;
                }
            }
            else if (Value1 is ITimelineFrame)
            {
                if (((ITimelineFrame)Value1).FindHolder != MyMovie) { return; }
                if (Value2 != null)
                {
                    // FrameProperties sends Time to OnResize, because a moved frame needs a new
                    // hit rectangle, and the other listed names to a plain repaint; names not in
                    // the table are ignored.
                    if (FrameProperties == null) InitFrameProperties();
                    int FrameAction;
                    if (FrameProperties.TryGetValue(Value2, out FrameAction))
                    {
                        switch (FrameAction)
                        {
                            case 0: Invalidate(); break;
                            case 1: OnResize(); break;
                        }
                    }
                }
            }
            else if (Value1 is ISceneHolder)
            {
                // Only the holder this timeline shows; a change of current scene replaces every
                // row.
                if ((ISceneHolder)Value1 != MyMovie) { return; }
                switch (Value2)
                {
                    case "CurrentScene":
                        Refresh();
                        break;
                }
            }
            else if (Value1 is Scene)
            {
                // A scene reports its holder through Parent rather than FindHolder.
                if (((Scene)Value1).Parent != MyMovie) { return; }
                switch (Value2)
                {
                    case "LastTime":
                        SetWidth();
                        break;
                }
            }
		}

		/// <summary>
		/// Setting the holder runs Refresh, which resizes, rebuilds hit rectangles and repaints. A
		/// null holder leaves SetWidth's default width.
		/// </summary>
		public ISceneHolder Movie
		{
			get { return MyMovie; }
			set
			{
				MyMovie = value;
				Refresh();
			}
		}
		/// <summary>
		/// Recomputes width and height, rebuilds the hit rectangles and repaints; rendering is
		/// paused during the update only when the control is hosted. Height example: a Movie holder
		/// with item height 20, small item height 12 and two layers, one open with 3 sprites and
		/// one closed, gives 20 + 12 + 60 + 12 = 104.
		/// </summary>
		public override void Refresh()
		{
			if (Controls.HostControl != null) { Rendering = false; }
			SetWidth();
			if (MyMovie != null && MyMovie.CurrentScene != null)
			{
				int NewHeight = 0;
				if (MyMovie.ChangeName == ISceneNames.Movie)
				{
					NewHeight += Art.TimelineItemHeight; //Script Time Line
				}

				for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
				{
					Layer MyLayer = MyMovie.CurrentScene[i];
					NewHeight += Art.TimelineSmallItemHeight;
					// Sprite rows exist only under open, unlocked layers; every other layer takes
					// just its header row. AddFrame, OnMouseDown, OnResize and OnRender repeat
					// this rule and must stay in step with it.
					if (MyLayer.Open && !MyLayer.Lock)
					{
						NewHeight += MyLayer.Count * Art.TimelineItemHeight;
					}
				} 

				Height = NewHeight;
				OnResize();
				Invalidate();
			}
			if (Controls.HostControl != null) { Rendering = true; }
		}
		/// <summary>
		/// Runs one of four modes: frame drag, selection box, playhead drag, or plain hover that
		/// updates OverFrame and the cursor. Each branch pauses form rendering around its work.
		/// </summary>
		public override void OnMouseMove(HCMouseEvent e)
		{
			if (Controls == null) return;
			HCForm MyForm = Controls.HostControl;
			if (FrameGrabbed)
			{ //move ghost frames
				if (MyForm != null) { MyForm.Rendering = false; }
				// Pointer x becomes a frame time as (x - 20) / FrameWidth passed through
				// Tools.RoundDouble, then clamped to 0..TimeLineMaxFrame. With FrameWidth 8, x 60
				// gives time 5.
				int MyTime = Tools.RoundDouble((double)(e.X - 20) / FrameWidth);
				if (MyTime < 0)
				{
					MyTime = 0;
				}
				else if (MyTime > CommonSettings.TimeLineMaxFrame)
				{
					MyTime = CommonSettings.TimeLineMaxFrame;
				} 

				// Frames move only when the pointer enters another slot, and the current time
				// follows the pointer.
				if (LocalChange.Get(MyMovie).Time != MyTime)
				{
					LocalChange.Get(MyMovie).Time = MyTime;
					int ct = 0;
					if (OverFrame != null)
					{
						ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
						// The old Time of all selected frames is recorded for undo on each slot
						// change during the drag.
						LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "Time");
						int diffsince = 0;
						for (int i = 0; i < MyFrames.Length; i++)
						{
							if (MyFrames[i] != null)
							{
								// A frame without a captured offset moves to the pointer time
								// itself. With offsets 0 and 4 and the pointer at 12, the two
								// frames target 12 and 16; each target is clamped to
								// 0..TimeLineMaxFrame.
								if (MyFrameTimeOffsets != null && MyFrameTimeOffsets.ContainsKey(MyFrames[i]))
								{
									diffsince = MyFrameTimeOffsets[MyFrames[i]];
								}
								else
								{
									diffsince = 0;
								}

								ct = MyTime + diffsince;
								if (ct < 0)
								{
									ct = 0;
								}
								if (ct > CommonSettings.TimeLineMaxFrame)
								{
									ct = CommonSettings.TimeLineMaxFrame;
								}

								if (MyFrames[i].IsScript)
								{
									// A frame moves only into a free slot of its own list; an
									// occupied target leaves it at its old time for this step.
									// After a move the list is re-sorted, and LastTime is
									// announced when the old time differs from the new LastTime.
									if (!MyMovie.CurrentScene.Scripts.HasFrame(ct))
									{
										int oldt = MyFrames[i].Time;
										MyFrames[i].Time = ct;
										MyMovie.CurrentScene.Scripts.Sort();
										if (oldt != MyMovie.CurrentScene.Scripts.LastTime)
										{
											GlobalChange.ChangeValue(MyFrames[i].Parent, "LastTime");
										}
										Refresh();
									}
								}
								else
								{
									// A sprite frame also needs its sprite to use its own
									// timeline; otherwise it stays where it is.
									if (!MyFrames[i].Parent.HasFrame(ct) && MyFrames[i].Parent.UseTimeline)
									{
										int oldt = MyFrames[i].Time;
										MyFrames[i].Time = ct;
										MyFrames[i].Parent.Sort();
										if (oldt != MyFrames[i].Parent.LastTime)
											GlobalChange.ChangeValue(MyFrames[i].Parent, "LastTime");
										Refresh();
									}
								}
							}
						}
					}
				}

				if (MyForm != null) { MyForm.Rendering = true; }
			}
			else if (GrabbedSelection)
			{
				if (MyForm != null) { MyForm.Rendering = false; }
				// The box end follows the pointer; OnRender draws the box from StartGrab to
				// EndGrab.
				EndGrab = new HCPoint(e.X, e.Y);
				Invalidate();
				if (MyForm != null) { MyForm.Rendering = true; }
			}
			else if (TimeLineGrab)
			{ //move Time without regard to frames
				if (MyForm != null) { MyForm.Rendering = false; }
				int MyTime = Tools.RoundDouble((double)(e.X - 20) / FrameWidth);
				if (MyTime < 0)
				{
					MyTime = 0;
				}
				else if (MyTime > CommonSettings.TimeLineMaxFrame)
				{
					MyTime = CommonSettings.TimeLineMaxFrame;
				} 

				// Only a slot change updates the time, repaints and raises OnScrollToTime.
				if (LocalChange.Get(MyMovie).Time != MyTime)
				{
					LocalChange.Get(MyMovie).Time = MyTime;
					Invalidate();
					if (OnScrollToTime != null) { OnScrollToTime(); }
				}
				if (MyForm != null) { MyForm.Rendering = true; }
			}
			else
			{ //mouse over
				if (MyForm != null) { MyForm.Rendering = false; }
				ITimelineFrame MOverFrame = null;
				// Takes the first hit rectangle under the pointer. Frames whose Parent is locked
				// are skipped so they cannot be grabbed, and a frame with a null Parent is never
				// skipped.
				foreach (KeyValuePair<HCRectangle, ITimelineFrame> MyKeyValue in MyFrameR)
				{
					if (MyKeyValue.Key.Contains(e.X, e.Y))
					{ //Over Frame
						if (MyKeyValue.Value.Parent != null)
						{
							if (MyKeyValue.Value.Parent.Lock) { continue; }
						}
						MOverFrame = MyKeyValue.Value;
						break;
					}
				}
				if (MOverFrame != null)
				{
					Cursor = HCCursor.Arrow;
				}
				else
				{
					// Away from frames, the north-south sizing cursor marks the playhead slot,
					// where a left press in OnMouseDown starts a playhead drag.
					int NewTime = Tools.RoundDouble((double)(e.X - 20) / FrameWidth);
					if (NewTime == LocalChange.Get(MyMovie).Time)
					{
						Cursor = HCCursor.SizeNS;
					}
					else
					{
						Cursor = HCCursor.Arrow;
					}
				}
				OverFrame = MOverFrame;
				if (MyForm != null) { MyForm.Rendering = true; }
			}
		}
		/// <summary>
		/// A double-click on a frame deletes it. On empty space it adds a script in the script row
		/// or a frame in a sprite row, at the point saved by the preceding mouse down. Every path
		/// returns true.
		/// </summary>
		public override bool OnDoubleClick()
		{
			Rendering = false;
            if (OverFrame != null)
            {
                // Locked frames are not deleted.
                if (OverFrame.Locked) { return true; }
                // Index used for undo; it stays 0 if the frame is not found in its list.
                int MyIndex = 0;
                if (OverFrame.IsScript)
                {
                    FrameScripts MyScripts = MyMovie.CurrentScene.Scripts;
                    for (int i = 0; i < MyScripts.Count; i++)
                    {
                        if (MyScripts[i] == OverFrame)
                        {
                            MyIndex = i;
                            break;
                        }
                    }
                    LocalChange.Get(MyMovie).Undo.RemoveItem(MyScripts, MyIndex, OverFrame);
                    MyScripts.RemoveFrame((ScriptFrame)OverFrame);
                }
                else
                {
                    for (int i = 0; i < OverFrame.Parent.Count; i++)
                    {
                        if (OverFrame.Parent[i] == OverFrame)
                        {
                            MyIndex = i;
                            break;
                        }
                    }
                    LocalChange.Get(MyMovie).Undo.RemoveItem(OverFrame.Parent, MyIndex, OverFrame);
                    OverFrame.Parent.RemoveFrame(OverFrame);
                }
                // Selects the neighbour before the deleted frame: removing index 3 selects the
                // frame now at index 2, and removing index 0 selects the frame now at index 0,
                // which was index 1. An empty list clears the selection.
                MyIndex -= 1;
                if (MyIndex < 0)
                {
                    MyIndex = 0;
                }

                if (OverFrame.IsScript)
                {
                    if (MyMovie.CurrentScene.Scripts.Count > 0)
                    {
                        LocalChange.Get(MyMovie).SelectedFrame = MyMovie.CurrentScene.Scripts[MyIndex];
                    }
                    else
                    {
                        LocalChange.Get(MyMovie).SelectedFrame = null;
                    }
                }
                else
                {
                    if (OverFrame.Parent.Count > 0)
                    {
                        LocalChange.Get(MyMovie).SelectedFrame = OverFrame.Parent[MyIndex];
                    }
                    else
                    {
                        LocalChange.Get(MyMovie).SelectedFrame = null;
                    }
                }
            }
            else
            {
                // Empty space: in a Movie holder the top row is the script row, tested with the y
                // saved in OnMouseDown.
                if (MyMovie.ChangeName == ISceneNames.Movie)
                {
                    if (CurrentY < Art.TimelineItemHeight)
                    {
                        AddScript();
                    }
                    else
                    {
                        AddFrame();
                    }
                }
                else
                {
                    AddFrame();
                }
            }
			Rendering = true;
			return true;
		}
		/// <summary>
		/// Adds a frame to the sprite row under the last mouse-down point, in the slot under its x.
		/// A sprite accepts a frame only when it uses its own timeline or the slot is time 0, and
		/// locked sprites are skipped. The new frame's properties are copied or interpolated from
		/// its neighbours.
		/// </summary>
		private void AddFrame()
		{
			int MyTime = Tools.RoundDouble((CurrentX - 20) / FrameWidth);
			// With FrameWidth 8, x 10 gives -1.25, which rounds below zero.
			if (MyTime < 0) { return; } //No Frame here
			Rendering = false;
			int ct = 0;
			Layer MyLayer;
			Sprite MySprite = null;
			if (MyMovie.ChangeName == ISceneNames.Movie)
			{
				ct += Art.TimelineItemHeight;
			}
			// Walks the rows in the layout OnRender uses. The bounds are strict, so a pixel on a
			// row border matches no sprite.
			for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
			{
				MyLayer = MyMovie.CurrentScene[i];
				ct += Art.TimelineSmallItemHeight;
				if (MyLayer.Open && !MyLayer.Lock)
				{
					for (int j = 0; j < MyLayer.Count; j++)
					{
						if (CurrentY > ct && CurrentY < ct + Art.TimelineItemHeight)
						{ //found sprite
							MySprite = MyLayer[j];
							break;
						}
						ct += Art.TimelineItemHeight;
					}
					if (MySprite != null) { break; }
				}
			}
			if (MySprite != null)
			{
				if (MySprite.UseTimeline || MyTime == 0)
				{
					if (!MySprite.Lock)
					{
						Frame F1 = null;
						Frame F2 = null;
						int index;
						// F1 becomes the last frame earlier than MyTime and F2 the first frame at
						// or after it. The scan relies on the sprite's frames being sorted by
						// Time, which the Sort calls keep.
						for (index = 0; index < MySprite.Count; index++)
						{
							if (MySprite[index].Time < MyTime)
							{
								F1 = MySprite[index];
							}
							else
							{
								F2 = MySprite[index];
								break;
							}
						}
						Frame MyFrame = new Frame(MySprite);
						MyFrame.Time = MyTime;
						// With no earlier frame, the new frame is visible and centred on the
						// holder's width and height.
						if (F1 == null)
						{
							MyFrame.Visible = true;
							MyFrame.X = MyMovie.Width / 2;
							MyFrame.Y = MyMovie.Height / 2;
						}
						else
						{
							// When there is no later frame, or F1 has no transition, F1's state is
							// copied.
							if (F1 != null && (F2 == null || !F1.Transition)) {
								MyFrame.Visible = F1.Visible;
								MyFrame.X = F1.X;
								MyFrame.Y = F1.Y;
								MyFrame.ZoomX = F1.ZoomX;
								MyFrame.ZoomY = F1.ZoomY;
								MyFrame.SkewX = F1.SkewX;
								MyFrame.SkewY = F1.SkewY;
								MyFrame.Opacity = F1.Opacity;
								MyFrame.Angle = F1.Angle;
								MyFrame.RotateDir = F1.RotateDir;
								MyFrame.Rotations = F1.Rotations;
								MyFrame.Transition = F1.Transition;
								MyFrame.CAngle = F1.CAngle;
								MyFrame.CRadius = F1.CRadius;
							}
							else
							{
								// Otherwise the values are interpolated. The raw fraction (MyTime
								// - F1.Time) / (F2.Time - F1.Time) goes through F1's easing type
								// and strength. With F1 at 10, F2 at 20 and the new frame at 15,
								// the fraction is 0.5; if the easing returns 0.5, an X between 100
								// and 200 becomes 150.
								double time = EasingFunctions.Calculate(F1.EasingType, (double)(MyFrame.Time - F1.Time) / (double)(F2.Time - F1.Time), (double)(int)F1.EasingStrength);
								MyFrame.Visible = F1.Visible;
								// On a curved transition between two different points, the
								// position is placed on the arc from CurveDetails instead of the
								// straight line. The angle runs from StartAngle by SweepAngle
								// times the eased fraction, and the constant converts degrees to
								// radians.
								if (F1.Transition && (double)F1.Curve != 0 && F1.UseTimeline)
								{
									if (F1.X != F2.X || F1.Y != F2.Y)
									{
										CurveDetails Curves = CurveDetails.GetCurve(F1.X, F1.Y, F2.X, F2.Y, (double)F1.Curve);
										double radangle = (Curves.StartAngle + Curves.SweepAngle * time) * 0.017453292519943295;
										MyFrame.X = Curves.Center.X + Curves.Radius * Math.Cos(radangle);
										MyFrame.Y = Curves.Center.Y + Curves.Radius * Math.Sin(radangle);
										// Both the new frame and F1 get the curve value times (1 -
										// eased fraction), with F1's old curve recorded for undo
										// first. A curve of 40 with an eased fraction of 0.25
										// gives 30 for both.
										MyFrame.Curve = new Easing(F1.Curve.Value * (1d - time));
										LocalChange.Get(MyMovie).Undo.ChangeProperty(F1, "Curve");
										F1.Curve = new Easing(F1.Curve.Value * (1d - time));
									}
									else
									{
										MyFrame.X = F1.X + time * (F2.X - F1.X);
										MyFrame.Y = F1.Y + time * (F2.Y - F1.Y);
									}
								}
								else
								{
									MyFrame.X = F1.X + time * (F2.X - F1.X);
									MyFrame.Y = F1.Y + time * (F2.Y - F1.Y);
								}
								MyFrame.CRadius = F1.CRadius + (F2.CRadius - F1.CRadius) * time;
								MyFrame.CAngle = F1.CAngle + (F2.CAngle - F1.CAngle) * time;
								MyFrame.ZoomX = F1.ZoomX + time * (F2.ZoomX - F1.ZoomX);
								MyFrame.ZoomY = F1.ZoomY + time * (F2.ZoomY - F1.ZoomY);
								// Skew and opacity are rounded to whole values; the angle goes
								// through Sprite.GetTransitionAngle with F1's rotation count and
								// direction.
								MyFrame.SkewX = new Easing((int)Math.Round((double)F1.SkewX + time * ((double)F2.SkewX - (double)F1.SkewX)));
								MyFrame.SkewY = new Easing((int)Math.Round((double)F1.SkewY + time * ((double)F2.SkewY - (double)F1.SkewY)));
								MyFrame.Opacity = new Percent((int)F1.Opacity + Tools.RoundDouble(time * ((int)F2.Opacity - (int)F1.Opacity)));
								MyFrame.Angle = new Degrees(Sprite.GetTransitionAngle((double)F1.Angle, (double)F2.Angle, F1.Rotations, F1.RotateDir, time));
								MyFrame.RotateDir = F1.RotateDir;
								MyFrame.Rotations = F1.Rotations;
								MyFrame.Transition = F1.Transition;
							}
						}
						// The undo index is read after Sort, so it is the frame's final position.
						MySprite.AddFrame(MyFrame);
						MySprite.Sort();
						int index2 = 0;
						for (int i = 0; i < MySprite.Count; i++)
						{
							if (MySprite[i] == MyFrame)
							{
								index2 = i;
								break;
							}
						}
						LocalChange.Get(MyMovie).Undo.AddItem(MySprite, index2, MyFrame);
						// The new frame becomes the selection, and its layer the selected layer.
						LocalChange.Get(MyMovie).SelectedFrame = MyFrame;
						LocalChange.Get(MyMovie).SelectedLayer = MySprite.Parent;
					}
				}
			}
			Rendering = true;
		}
		/// <summary>
		/// Adds a script frame in the slot under the saved mouse-down x. The undo index is read
		/// after Sort, and OnResize adds the new hit rectangle.
		/// </summary>
		private void AddScript()
		{
			int MyTime = Tools.RoundDouble((CurrentX - 20) / FrameWidth);
			if (MyTime < 0) { return; } //No Frame here
			Rendering = false;
			ScriptFrame MyFrame = new ScriptFrame(MyMovie.CurrentScene.Scripts);
			MyFrame.Time = MyTime;
			MyMovie.CurrentScene.Scripts.AddFrame(MyFrame);
			MyMovie.CurrentScene.Scripts.Sort();
			int index = 0;
			for (int i = 0; i < MyMovie.CurrentScene.Scripts.Count; i++)
			{
				if (MyMovie.CurrentScene.Scripts[i] == MyFrame)
				{
					index = i;
					break;
				}
			}
			LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene.Scripts, index, MyFrame);
			LocalChange.Get(MyMovie).SelectedFrame = MyFrame;
			OnResize();
			Rendering = true;
		}
		/// <summary>
		/// Ends any drag. A selection box with zero width or height counts as a click and moves the
		/// time to the release slot; GetSelection then does nothing, because it needs both sides to
		/// be non-zero.
		/// </summary>
		public override void OnMouseUp(HCMouseEvent e)
		{
			if (GrabbedSelection)
			{
				Rendering = false;
				GrabbedSelection = false;
				EndGrab = new HCPoint(e.X, e.Y);
				if (StartGrab.X == EndGrab.X || StartGrab.Y == EndGrab.Y)
				{ 
					LocalChange.Get(MyMovie).Time = Tools.RoundDouble((double)(e.X - 20) / FrameWidth);
				} 
				GetSelection();
				Invalidate();
				Rendering = true;
			}
			FrameGrabbed = false;
			TimeLineGrab = false;
			base.OnMouseUp(e);
		}
		/// <summary>
		/// Selects or deselects every frame whose hit rectangle touches the box. With the remove
		/// modifier held, and the add modifier not held, frames are deselected; otherwise they are
		/// added. A plain drag has already cleared the selection in OnMouseDown, so it ends with
		/// just the boxed frames.
		/// </summary>
		private void GetSelection()
		{
			if (StartGrab.X != EndGrab.X && StartGrab.Y != EndGrab.Y)
			{
				bool f1 = KeyboardInfo.IsAddPressed;
				bool f2 = KeyboardInfo.IsRemovePressed && !f1;
				int tt;
				// Normalizes the corners so the rectangle has a positive size: a drag from (100,
				// 50) to (40, 80) gives a box at (40, 50) that is 60 by 30.
				if (StartGrab.X > EndGrab.X)
				{
					tt = StartGrab.X;
					StartGrab.X = EndGrab.X;
					EndGrab.X = tt;
				}
				if (StartGrab.Y > EndGrab.Y)
				{
					tt = StartGrab.Y;
					StartGrab.Y = EndGrab.Y;
					EndGrab.Y = tt;
				}
				HCRectangle MyArea = new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y);
				lock (MyFrameR)
				{
					var MyEnumerate = MyFrameR.GetEnumerator();
					ITimelineFrame CFrame = null;
					while (MyEnumerate.MoveNext())
					{
						if (MyEnumerate.Current.Key.IntersectsWith(MyArea))
						{
							if (!MyEnumerate.Current.Value.IsScript)
							{
								// Frames of locked sprites cannot be box-selected, matching the
								// hover test.
								if (MyEnumerate.Current.Value.Parent.Lock) { continue; }
							}
							CFrame = MyEnumerate.Current.Value;
							if (f2)
							{ //Remove
								LocalChange.Get(MyMovie).DeselectFrame(CFrame);
							}
							else
							{ //Add
								LocalChange.Get(MyMovie).SelectFrame(CFrame);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Leaving the control drops frame and playhead drags; a selection box stays active until
		/// the mouse up.
		/// </summary>
		public override void OnMouseLeave()
		{
			FrameGrabbed = false;
			TimeLineGrab = false;
		}
		protected override void OnLostFocus()
		{
			FrameGrabbed = false;
			TimeLineGrab = false;
		}
		/// <summary>
		/// Hit-tests the press to pick a row and a drag mode, updates time and selection, and opens
		/// a context menu on a right press. OnMouseMove runs first so OverFrame reflects the
		/// pointer at the press. The point is saved for AddFrame, AddScript and the double-click.
		/// </summary>
		public override void OnMouseDown(HCMouseEvent e)
		{ //grab
			OnMouseMove(e);
			Rendering = false;
			CurrentX = e.X;
			CurrentY = e.Y;
			int ct = 0;
			int j = -1;
			Layer MyLayer;
			Layer MyChosenLayer = null;
			Sprite MyChosenSprite = null;
            bool inspriteStuff = false;
            bool Script = false;
			// In a Movie holder the top row is the script row. A press there skips the layer scan,
			// so no layer or sprite is chosen.
			if (MyMovie.ChangeName == ISceneNames.Movie)
			{
				if (e.Y < Art.TimelineItemHeight) { Script = true; }
				ct += Art.TimelineItemHeight;
			}
            if (!Script)
            {
                for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
                {
                    MyLayer = MyMovie.CurrentScene[i];
                    // A layer's header row picks that layer unless it is locked. A sprite row
                    // picks both its layer and the sprite, and keeps the sprite's index in j for
                    // the menu.
                    if (e.Y > ct && e.Y < ct + Art.TimelineSmallItemHeight && !MyLayer.Lock)
                    {
                        MyChosenLayer = MyLayer;
                    }
                    ct += Art.TimelineSmallItemHeight;
                    if (MyLayer.Open && !MyLayer.Lock)
                    {
                        for (int k = 0; k < MyLayer.Count; k++)
                        {
                            if (e.Y > ct && e.Y < ct + Art.TimelineItemHeight)
                            {
                                inspriteStuff = true;
                                MyChosenLayer = MyLayer;
                                MyChosenSprite = MyLayer[k];
                                j = k;
                            }
                            ct += Art.TimelineItemHeight;
                        }
                    }
                }
            }
			if (OverFrame == null)
			{ //Not Over frames
				// On empty space, a layer row changes the selected layer only when neither the add
				// nor the remove modifier is held.
				if (MyChosenLayer != null
					&& LocalChange.Get(MyMovie).SelectedLayer != MyChosenLayer
					&& !KeyboardInfo.IsAddPressed && !KeyboardInfo.IsRemovePressed)
				{
					LocalChange.Get(MyMovie).SelectedLayer = MyChosenLayer;
				}

				// A right press on empty space just moves the time to the pressed slot.
				if (e.Button == MouseButtons.Right)
				{
					LocalChange.Get(MyMovie).Time = Tools.RoundDouble((double)(e.X - 20) / FrameWidth);
				}
				else
				{ //left-click
					int NewTime = Tools.RoundDouble((double)(e.X - 20) / FrameWidth);
					// A left press on the slot of the current time starts a playhead drag.
					// Anywhere else it starts a selection box, clearing the selection first unless
					// a modifier is held.
					if (NewTime == LocalChange.Get(MyMovie).Time)
					{ //move time
						TimeLineGrab = true;
					}
					else
					{
						bool f1 = KeyboardInfo.IsAddPressed;
						bool f2 = KeyboardInfo.IsRemovePressed && !f1;
						if (!f1 && !f2)
						{
							LocalChange.Get(MyMovie).SelectedFrame = null;
						}
						EndGrab = new HCPoint(e.X, e.Y);
						StartGrab = new HCPoint(EndGrab.X, EndGrab.Y);
						//dragging box
						GrabbedSelection = true;
						Invalidate();
					}
				}
			}
			else
			{ //Act on Frame
				// Script frames and frames of timeline sprites are dragged; a frame of a sprite
				// without its own timeline only drags the playhead.
				if (OverFrame.IsScript || ((Frame)OverFrame).UseTimeline)
				{
					FrameGrabbed = true;
				}
				else
				{
					TimeLineGrab = true;
				}
				bool Grabbed = false;
				// The time jumps to the pressed frame.
				LocalChange.Get(MyMovie).Time = OverFrame.Time;
				if (KeyboardInfo.IsAddPressed)
				{
					LocalChange.Get(MyMovie).SelectFrame(OverFrame);
					Grabbed = true;
				}
				else if (KeyboardInfo.IsRemovePressed)
				{
					LocalChange.Get(MyMovie).DeselectFrame(OverFrame);
					Invalidate();
				}
				else
				{
					// Plain press: on the primary selected frame it raises OnEditFrame; on another
					// frame that is already selected it calls SelectFrame; on an unselected frame
					// it replaces the selection.
					if (LocalChange.Get(MyMovie).HasSelectedFrame(OverFrame))
					{
						if (LocalChange.Get(MyMovie).SelectedFrame == OverFrame)
						{
							if (OnEditFrame != null) { OnEditFrame(); }
						}
						else
						{
							LocalChange.Get(MyMovie).SelectFrame(OverFrame);
						}
					}
					else
					{
						//remove any selected frames and add this one
						LocalChange.Get(MyMovie).SelectedFrame = OverFrame;

					}
					Grabbed = true;
				}

				// Offsets are captured after a select or add press but not after a remove press,
				// so the drag uses the selection as it now stands.
				if (Grabbed) { MyFrameTimeOffsets = LocalChange.Get(MyMovie).GetSelectedTimeOffsets(); }
			}
			// The menu follows the row: the sprite row if the sprite is unlocked, then the script
			// row, then an unlocked layer header.
			if (e.Button == MouseButtons.Right)
			{
				if (inspriteStuff)
				{
					if (!MyChosenSprite.Lock) { ShowSpriteMenu(MyChosenSprite, OverFrame != null, j, e.X, e.Y); }
				}
                else if (Script)
                {
                    ShowScriptMenu(OverFrame != null, j, e.X, e.Y);
                }
                else if (MyChosenLayer != null && !MyChosenLayer.Lock)
				{
					LocalChange.Get(MyMovie).SelectedLayer = MyChosenLayer;
					ShowLayerMenu(MyChosenLayer, e.X, e.Y);
				}
			}
			Rendering = true;
			base.OnMouseDown(e);
		}
		/// <summary>
		/// Shows Copy only while a frame is selected, and Paste only when the clipboard has the
		/// frames format; a clipboard error hides Paste.
		/// </summary>
		private void ShowLayerMenu(Layer L, int X, int Y)
		{
			MyLayerMenu[0].Visible = LocalChange.Get(MyMovie).SelectedFrame != null;

			try
			{
				MyLayerMenu[1].Visible = HCClipboard.ContainsData("Hippo.Frames");
			}
			catch { MyLayerMenu[1].Visible = false; }

			// The menu opens at the press point, in this control's coordinates.
			Controls.HostControl.ShowPopup(MyLayerMenu, this, new HCPoint(X, Y));
		
		}
		/// <summary>
		/// Sets item visibility by index before showing the menu. Add is offered for empty slots
		/// the sprite accepts (its own timeline, or time 0), and Delete only over a frame. The
		/// time, Visible and Transition items need a press on a frame while the selected frame
		/// belongs to this sprite.
		/// </summary>
		private void ShowSpriteMenu(Sprite S, bool IsOver, int Index, int X, int Y)
		{
            int MyTime = Tools.RoundDouble((CurrentX - 20) / FrameWidth);
            MySpriteMenu[0].Visible = !IsOver && (S.UseTimeline || MyTime == 0);
			MySpriteMenu[7].Visible = IsOver;
			MySpriteMenu[1].Visible = LocalChange.Get(MyMovie).SelectedFrame != null;
			MySpriteMenu[2].Visible = HCClipboard.ContainsData("Hippo.Frames");
			if (IsOver && LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == S)
			{ //can edit advanced frame properties
				ITimelineFrame F1 = null;
				ITimelineFrame F2 = null;
				ITimelineFrame MyFrame = LocalChange.Get(MyMovie).SelectedFrame;
				if (S.UseTimeline)
				{
					// Finds the nearest earlier (F1) and later (F2) neighbours of the selected
					// frame, skipping the frame itself. With neighbours at 9 and 12 around a frame
					// at 10, Increase shows (12 > 11) and Decrease hides (9 < 9 fails).
					for (int i = 0; i < MyFrame.Parent.Count; i++)
					{
						if (MyFrame != MyFrame.Parent[i] && MyFrame.Parent[i].Time < MyFrame.Time)
						{
							F1 = MyFrame.Parent[i];
						}
						else if (MyFrame != MyFrame.Parent[i] && MyFrame.Parent[i].Time > MyFrame.Time)
						{
							F2 = MyFrame.Parent[i];
							break;
						}
					}
					// Time shifts are hidden when a neighbour is one frame away. The increase
					// limit compares Time with TimeLineMaxFrame.
					MySpriteMenu[3].Visible = MyFrame.Time < CommonSettings.TimeLineMaxFrame && (F2 == null || F2.Time > MyFrame.Time + 1);
					// Time is an int, so Time > 0.001 means Time is at least 1.
					MySpriteMenu[4].Visible = MyFrame.Time > 0.001 && (F1 == null || F1.Time < MyFrame.Time - 1);
					MySpriteMenu[5].Visible = true;
					MySpriteMenu[6].Visible = true;
					MySpriteMenu[6].Checked = MyFrame.Transition;
				}
				else
				{
					// Without its own timeline, only the Visible toggle is offered.
					MySpriteMenu[3].Visible = false;
					MySpriteMenu[4].Visible = false;
					MySpriteMenu[5].Visible = true; //Visible
					MySpriteMenu[6].Visible = false;
				}
				MySpriteMenu[5].Checked = MyFrame.Visible;
			}
			else
			{
				MySpriteMenu[3].Visible = false;
				MySpriteMenu[4].Visible = false;
				MySpriteMenu[5].Visible = false;
				MySpriteMenu[6].Visible = false;
			}

			Controls.HostControl.ShowPopup(MySpriteMenu, this, new HCPoint(X, Y));
		
		}
        /// <summary>
        /// Applies the sprite menu's rules to script frames: AddScript on empty space, Delete over
        /// a frame, and the one-step time moves only when the selected frame has a null Parent and
        /// no neighbour is adjacent. The neighbours come from the scene's Scripts list.
        /// </summary>
        private void ShowScriptMenu(bool IsOver, int Index, int X, int Y)
        {
            MyScriptMenu[0].Visible = !IsOver;
            MyScriptMenu[5].Visible = IsOver;
            MyScriptMenu[1].Visible = LocalChange.Get(MyMovie).SelectedFrame != null;
            MyScriptMenu[2].Visible = HCClipboard.ContainsData("Hippo.Frames");
            if (IsOver && LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == null)
            { //can edit advanced frame properties
                ITimelineFrame F1 = null;
                ITimelineFrame F2 = null;
                ITimelineFrame MyFrame = LocalChange.Get(MyMovie).SelectedFrame;
				FrameScripts MyScripts = MyMovie.CurrentScene.Scripts;
				for (int i = 0; i < MyScripts.Count; i++)
				{
					if (MyFrame != MyScripts[i] && MyScripts[i].Time < MyFrame.Time)
					{
						F1 = MyScripts[i];
					}
					else if (MyFrame != MyScripts[i] && MyScripts[i].Time > MyFrame.Time)
					{
						F2 = MyScripts[i];
						break;
					}
				}
				MyScriptMenu[3].Visible = MyFrame.Time < CommonSettings.TimeLineMaxFrame && (F2 == null || F2.Time > MyFrame.Time + 1);
				MyScriptMenu[4].Visible = MyFrame.Time > 0.001 && (F1 == null || F1.Time < MyFrame.Time - 1);
            }
            else
            {
                MyScriptMenu[3].Visible = false;
                MyScriptMenu[4].Visible = false;
            }
            Controls.HostControl.ShowPopup(MyScriptMenu, this, new HCPoint(X, Y));
        }
		/// <summary>
		/// Rebuilds the rectangle-to-frame map used for hover, double-click and box selection,
		/// walking the rows in the order and sizes OnRender uses. Each rectangle is FrameWidth wide
		/// and centred on the frame's x: with FrameWidth 8, a frame at time 5 spans x 56 to 64.
		/// </summary>
		protected override void OnResize()
		{
			MyFrameR.Clear();
			if (MyMovie != null)
			{
				int ct = 0;
				if (MyMovie.ChangeName == ISceneNames.Movie)
				{ //Script Time Line
                    for (int i = 0; i < MyMovie.CurrentScene.Scripts.Count; i++)
					{
						ITimelineFrame MyFrame = MyMovie.CurrentScene.Scripts[i];
						// Script rectangles start at y 0 and are one pixel shorter than the row,
						// so they stop above the border line.
						HCRectangle MyFrameRange = new HCRectangle(20 + FrameWidth * MyFrame.Time - FrameWidth / 2, 0, FrameWidth, Art.TimelineItemHeight - 1);
						if (!MyFrameR.ContainsKey(MyFrameRange))
						{
							MyFrameR.Add(MyFrameRange, MyFrame);
						}
					}
					ct += Art.TimelineItemHeight;
				}

				HCRectangle MyTimeLine;
				for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
				{
					Layer MyLayer = MyMovie.CurrentScene[i];
					ct += Art.TimelineSmallItemHeight;
					if (MyLayer.Open && !MyLayer.Lock)
					{
						for (int j = 0; j < MyLayer.Count; j++)
						{
							MyTimeLine = new HCRectangle(0, ct, Width, Art.TimelineItemHeight - 1);
							Sprite MySprite = MyLayer[j];
							for (int k = 0; k < MySprite.Count; k++)
							{
								ITimelineFrame MyFrame = MySprite[k];
								// A sprite without its own timeline gets a rectangle only for a
								// frame at time 0, the only frame drawn for it.
								if (MySprite.UseTimeline || MyFrame.Time == 0)
								{
									HCRectangle MyFrameRange = new HCRectangle(20 + FrameWidth * MyFrame.Time - FrameWidth / 2, MyTimeLine.Top, FrameWidth, MyTimeLine.Height);
									if (!MyFrameR.ContainsKey(MyFrameRange))
									{
										MyFrameR.Add(MyFrameRange, MyFrame);
									}
								} 
							}
							ct += Art.TimelineItemHeight;
						}
					}
				} 
			}
		}
		/// <summary>
		/// Paints only the rows that meet the clip: the script row, each layer header, each sprite
		/// row under open unlocked layers, and then the selection box on top. Each row draws its
		/// shading and ticks, then the red playhead, then its frames, so frames appear over the
		/// playhead.
		/// </summary>
		public override void OnRender(HCEvent e)
		{
			e.Graphics.Clear(ArtColors.Window);
			if (MyMovie != null)
			{
				int MyHeight = 0;
				// Inset of the playhead bar on each side. Zoom 8 gives floor(2) = 2, so the red
				// bar is 8 - 2 - 2 + 1 = 5 pixels wide within the current slot.
				int LastPointerWidth = (int)Math.Floor(Zoom * 0.25);
				if (MyMovie.ChangeName == ISceneNames.Movie)
				{
					HCRectangle ScriptLine = new HCRectangle(0, MyHeight, Width, Art.TimelineItemHeight - 1);
					if (ScriptLine.IntersectsWith(e.Clip))
					{

						// Shades every fifth slot, starting at frame 0. x starts at the left edge
						// of slot 0 (20 - FrameWidth/2), and slots left of the clip are skipped.
						for (int x = 20 - FrameWidth / 2; x < Width && x < e.Clip.Right; x += FrameWidth * 5)
						{
							if (x > e.Clip.Left - FrameWidth)
								e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(210), x, ScriptLine.Top, FrameWidth, ScriptLine.Height);
						}


						// Per-slot divider lines are drawn only when slots are wider than 4
						// pixels.
						if (MyFrameWidth > 4)
						{
							for (int x = 20 - FrameWidth / 2; x < Width && x < e.Clip.Right; x += FrameWidth)
							{
								if (x > e.Clip.Left - FrameWidth)
									e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(180), x, ScriptLine.Top, x, ScriptLine.Bottom);
							}
						}

						e.Graphics.DrawLine(ArtColors.BorderPen, ScriptLine.Left, ScriptLine.Bottom, Width, ScriptLine.Bottom);

						HCRectangle ActionNow = new HCRectangle(20 + FrameWidth * LocalChange.Get(MyMovie).Time - FrameWidth / 2, 
							ScriptLine.Top + (ScriptLine.Height - FrameWidth) / 2, FrameWidth, FrameWidth);
						e.Graphics.FillFlatRectangle(IconColors.RedBrush, ActionNow.Left + LastPointerWidth, ScriptLine.Top, 
							ActionNow.Width - LastPointerWidth - LastPointerWidth + 1, ScriptLine.Height + 1);

						if (MyMovie.CurrentScene != null)
						{
							for (int i = 0; i < MyMovie.CurrentScene.Scripts.Count; i++)
							{
								ScriptFrame MyFrame = MyMovie.CurrentScene.Scripts[i];
								HCRectangle MyTimeRectangle = new HCRectangle(20 + FrameWidth * MyFrame.Time - FrameWidth / 2, 
									ScriptLine.Top + (ScriptLine.Height - FrameWidth) / 2, FrameWidth, FrameWidth);
								if (MyTimeRectangle.Right > e.Clip.Left && MyTimeRectangle.Left < e.Clip.Right)
								{
									bool MyIsSelected = MyFrame == LocalChange.Get(MyMovie).SelectedFrame;
									if(!String.IsNullOrEmpty(MyFrame.Label))
									{
										// Labels are drawn twice, one pixel apart: a shadow first,
										// then the text.
										Art.DrawTextInCenterLeft(e.Graphics, MyFrame.Label, ScriptLine.Height * 0.6f, ArtColors.ShadowBrush, new HCRectangle(MyTimeRectangle.Right + 7, ScriptLine.Top + 3, 200, ScriptLine.Height - 4));
										Art.DrawTextInCenterLeft(e.Graphics, MyFrame.Label, ScriptLine.Height * 0.6f, ArtColors.CurrentGUI.GetBrush(50), new HCRectangle(MyTimeRectangle.Right + 6, ScriptLine.Top + 2, 200, ScriptLine.Height - 4));
									}
									// The primary selected frame gets the strong highlight and
									// other selected frames the lighter one. Script dots are drawn
									// as visible, non-transition squares.
									DrawDot(e.Graphics, MyTimeRectangle, false, MyIsSelected, !MyIsSelected && LocalChange.Get(MyMovie).HasSelectedFrame(MyFrame), true);
								}
							}
						}
					}
					MyHeight += Art.TimelineItemHeight;
				}
				if (MyMovie.CurrentScene != null)
				{
					for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
					{
						Layer MyLayer = MyMovie.CurrentScene[i];
						HCRectangle LayerLine = new HCRectangle(0, MyHeight, Width, Art.TimelineSmallItemHeight - 1);
						if (LayerLine.IntersectsWith(e.Clip))
						{
							if (MyLayer.Lock)
							{
								e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(210), 
									0, MyHeight, Width, Art.TimelineSmallItemHeight);
								e.Graphics.DrawLine(ArtColors.BorderPen, LayerLine.Left, LayerLine.Bottom, Width, LayerLine.Bottom);
							}
							else
							{
								e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(170), 
									0, MyHeight, Width, Art.TimelineSmallItemHeight);
								e.Graphics.DrawLine(ArtColors.BorderPen, LayerLine.Left, LayerLine.Bottom, Width, LayerLine.Bottom);
							
								// Shaded blocks every 10 slots, with y counting the frame number;
								// frames 0, 50 and 100 use the darker shade, and 10 through 40 the
								// lighter one.
								for (int x = 20 - FrameWidth / 2, y = 0; x < Width && x < e.Clip.Right; x += FrameWidth * 10, y += 10)
								{
									if (x > e.Clip.Left - FrameWidth)
									{
										if (x < e.Clip.Right)
										{
											if (y % 50 == 0)
												e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(120), x, LayerLine.Top, FrameWidth + 1, LayerLine.Height + 1);
											else
												e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(160), x, LayerLine.Top, FrameWidth + 1, LayerLine.Height + 1);
										}
									}
								}

								// Short ticks mark each slot, a fifth of the row high at the
								// bottom and a tenth at the top.
								if (MyFrameWidth > 4)
								{
									for (int x = 20 - FrameWidth / 2; x < Width && x < e.Clip.Right; x += FrameWidth)
									{
										if (x > e.Clip.Left - FrameWidth)
										{
											if (x < e.Clip.Right)
											{
												e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(140), x,
													LayerLine.Bottom - (int)(LayerLine.Height * 0.2), x, LayerLine.Bottom);
												e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(140), x, 
													LayerLine.Top + (int)(LayerLine.Height * 0.1), x, LayerLine.Top);
											}
										}
									}
								}
							}

							HCRectangle ActionNow = new HCRectangle(20 + FrameWidth * LocalChange.Get(MyMovie).Time - FrameWidth / 2, 
								LayerLine.Top + (LayerLine.Height - FrameWidth) / 2, FrameWidth, FrameWidth);
							// Locked layers show the playhead in the half-transparent red.
							if (MyLayer.Lock)
							{
								e.Graphics.FillFlatRectangle(GhostRed, ActionNow.Left + LastPointerWidth, 
									LayerLine.Top, ActionNow.Width - LastPointerWidth - LastPointerWidth + 1, LayerLine.Height + 1);
							}
							else
							{
								e.Graphics.FillFlatRectangle(IconColors.RedBrush, ActionNow.Left + LastPointerWidth, 
									LayerLine.Top, ActionNow.Width - LastPointerWidth - LastPointerWidth + 1, LayerLine.Height + 1);
							}
						}
						MyHeight += Art.TimelineSmallItemHeight;
						if (MyLayer.Open && !MyLayer.Lock)
						{
							for (int j = 0; j < MyLayer.Count; j++)
							{
								HCRectangle TimeLine = new HCRectangle(0, MyHeight, Width, Art.TimelineItemHeight - 1);
								if (TimeLine.IntersectsWith(e.Clip))
								{
									Sprite MySprite = MyLayer[j];
									if (MySprite.Lock)
									{
										// A sprite without its own timeline shades only slot 0,
										// because the loop breaks after its first pass.
										for (int x = 20 - FrameWidth / 2; x < Width && x < e.Clip.Right; x += FrameWidth * 5)
										{
											if (x > e.Clip.Left - FrameWidth)
												e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(230), x, TimeLine.Top, FrameWidth, TimeLine.Height);
											if (!MySprite.UseTimeline) { break; }
										}

										if (MyFrameWidth > 4)
										{
											for (int x = 20 - FrameWidth / 2; x < Width && x < e.Clip.Right; x += FrameWidth)
											{
												if (x > e.Clip.Left - FrameWidth)
													e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(200), x, TimeLine.Top, x, TimeLine.Bottom);
												// The break comes once x passes 20: with FrameWidth
												// 8, x 16 and x 24 are drawn, the two lines around
												// slot 0.
												if (!MySprite.UseTimeline && x > 20) { break; }
											}
										}
									}
									else
									{
										for (int x = 20 - FrameWidth / 2; x < Width && x < e.Clip.Right; x += FrameWidth * 5)
										{
											if (x > e.Clip.Left - FrameWidth)
												e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(210), x, TimeLine.Top, FrameWidth, TimeLine.Height);
											if (!MySprite.UseTimeline) { break; }
										}

										if (MyFrameWidth > 4)
										{
											for (int x = 20 - FrameWidth / 2; x < Width && x < e.Clip.Right; x += FrameWidth)
											{

												if (x > e.Clip.Left - FrameWidth)
													e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(180), x, TimeLine.Top, x, TimeLine.Bottom);
												if (!MySprite.UseTimeline && x > 20) { break; }
											}
										}
									}

									e.Graphics.DrawLine(ArtColors.BorderPen, TimeLine.Left, TimeLine.Bottom, Width, TimeLine.Bottom);

									HCRectangle ActionNow = new HCRectangle(20 + FrameWidth * LocalChange.Get(MyMovie).Time - FrameWidth / 2, 
										TimeLine.Top + (TimeLine.Height - FrameWidth) / 2, FrameWidth, FrameWidth);
									if (MySprite.Lock)
									{
										e.Graphics.FillFlatRectangle(GhostRed, ActionNow.Left + LastPointerWidth, TimeLine.Top, 
											ActionNow.Width - LastPointerWidth - LastPointerWidth + 1, TimeLine.Height + 1);
									}
									else
									{
										e.Graphics.FillFlatRectangle(IconColors.RedBrush, ActionNow.Left + LastPointerWidth, TimeLine.Top, 
											ActionNow.Width - LastPointerWidth - LastPointerWidth + 1, TimeLine.Height + 1);
									}

									// Sound sprites show each frame as a play or stop marker, and
									// a playing frame draws its waveform toward the next frame.
									bool IsSound = MyMovie.Library.IsSound(MySprite.ItemName);
									if(IsSound)
									{
										SoundItem Sound = (SoundItem)MyMovie.Library[MySprite.ItemName];
										HCRectangle TimeRectangle;
										List<int> SoundWave = HTMLExportItems.GetWaveData(Sound);
										// Wave length in pixels is Seconds * 12 * FrameWidth; 2
										// seconds at FrameWidth 8 gives 192 pixels.
										int SoundPixels = (int)Math.Round(Sound.Seconds * (12 * MyFrameWidth));
										for (int k = 0; k < MySprite.Count; k++)
										{
											Frame MyFrame = MySprite[k];
											TimeRectangle = new HCRectangle(20 + FrameWidth * MyFrame.Time - FrameWidth / 2,
												TimeLine.Top + (TimeLine.Height - FrameWidth) / 2, FrameWidth, FrameWidth);
											// The clip test reaches SoundPixels past the marker,
											// so a wave that starts left of the clip is still
											// drawn.
											if (TimeRectangle.Right + SoundPixels > e.Clip.Left)
											{
												if (TimeRectangle.Left < e.Clip.Right)
												{
													if (MyFrame.Play)
													{
														bool MyIsSelected = MyFrame == LocalChange.Get(MyMovie).SelectedFrame;
														DrawPlay(e.Graphics, TimeRectangle, true, MyIsSelected, !MyIsSelected && LocalChange.Get(MyMovie).HasSelectedFrame(MyFrame), true);

														if(SoundWave != null && SoundWave.Count > 1)
														{
															HCRectangle Parea;
															// The wave area runs from the marker's right edge to
															// 2 pixels before the next frame's slot, or to 2
															// pixels before the control's right end for the last
															// frame. Drawing is clipped to it, so a wave stops
															// before the next frame.
															if(k < MySprite.Count - 1)
															{
																Frame NextFrame = MySprite[k + 1];
																Parea = new HCRectangle(TimeRectangle.Right, TimeLine.Top, 20 + FrameWidth * NextFrame.Time - FrameWidth / 2 - TimeRectangle.Right - 2, TimeLine.Height);
															}
															else
															{
																Parea = new HCRectangle(TimeRectangle.Right, TimeLine.Top, Width - TimeRectangle.Right - 2, TimeLine.Height);
															}
															try
															{
																// Graphics state is saved and restored around the
																// clip so later rows draw unclipped; a drawing error
																// is logged through Tools.TrackError.
																e.Graphics.SaveState();
																e.Graphics.ClipRectangle(Parea, GraphicsClipTypes.Intersect);
																// Looping frames repeat the wave every SoundPixels
																// from the marker across the area; other frames draw
																// it once.
																if(MyFrame.Loop)
																{
																	for (int i2 = Parea.Left; i2 < Parea.Right; i2 += SoundPixels)
																	{
																		HCRectangle WaveArea = new HCRectangle(i2, TimeLine.Top + 2, SoundPixels, Art.TimelineItemHeight - 4);
																		HCRectangle DrawArea = e.Clip;
																		if (DrawArea.IntersectsWith(WaveArea))
																		{
																			HCPen MyPen;
																			// Selected frames, primary or not, use the highlight
																			// wave pen.
																			if (MyFrame == LocalChange.Get(MyMovie).SelectedFrame || LocalChange.Get(MyMovie).HasSelectedFrame(MyFrame))
																			{
																				MyPen = ArtColors.CurrentGUI.HighlightSoundWavePen;
																			}
																			else
																			{
																				MyPen = ArtColors.CurrentGUI.SoundWavePen;
																			}
																			DrawWaveImage(e.Graphics, SoundWave, MyPen, WaveArea, e.Clip);
																		}
																	}
																}
																else
																{
																	HCRectangle WaveArea = new HCRectangle(TimeRectangle.Right, TimeLine.Top + 2, SoundPixels, Art.TimelineItemHeight - 4);
																	HCRectangle DrawArea = e.Clip;
																	if (DrawArea.IntersectsWith(WaveArea))
																	{
																		HCPen MyPen;
																		if (MyFrame == LocalChange.Get(MyMovie).SelectedFrame || LocalChange.Get(MyMovie).HasSelectedFrame(MyFrame))
																		{
																			MyPen = ArtColors.CurrentGUI.HighlightSoundWavePen;
																		}
																		else
																		{
																			MyPen = ArtColors.CurrentGUI.SoundWavePen;
																		}
																		DrawWaveImage(e.Graphics, SoundWave, MyPen, WaveArea, e.Clip);
																	}
																}
																e.Graphics.RestoreState();
															}
															catch
															{
																Tools.TrackError("Timeline DI " + SoundWave);
															}
														}

														// Looping frames also get a line across the area at
														// mid-height.
														if (MyFrame.Loop)
														{ //Add the loop Line
															HCRectangle Parea;
															if(k < MySprite.Count - 1)
															{
																Frame NextFrame = MySprite[k + 1];
																Parea = new HCRectangle(TimeRectangle.Right, TimeRectangle.Top, 20 + FrameWidth * NextFrame.Time - FrameWidth / 2 - TimeRectangle.Right - 2, TimeRectangle.Height);
															}
															else
															{
																Parea = new HCRectangle(TimeRectangle.Right, TimeRectangle.Top, Width - TimeRectangle.Right - 2, TimeRectangle.Height);
															}
															e.Graphics.DrawLine(GetPen(TimelineLineTypes.Loop, MyFrame == LocalChange.Get(MyMovie).SelectedFrame || LocalChange.Get(MyMovie).HasSelectedFrame(MyFrame)), Parea.Left, Parea.Top + Parea.Height / 2, Parea.Right, Parea.Top + Parea.Height / 2);
														}
													}
													else
													{
														bool MyIsSelected = MyFrame == LocalChange.Get(MyMovie).SelectedFrame;
														DrawPlay(e.Graphics, TimeRectangle, false, MyIsSelected, !MyIsSelected && LocalChange.Get(MyMovie).HasSelectedFrame(MyFrame), false);
													}
												}
											}
										}
									}
									else
									{
										// Non-sound sprites show a dot per frame, with a
										// connecting line to the next frame.
										for (int k = 0; k < MySprite.Count; k++)
										{
											Frame MyFrame = MySprite[k];
											if (MySprite.UseTimeline || MyFrame.Time == 0)
											{
												HCRectangle TimeRectangle = new HCRectangle(20 + FrameWidth * MyFrame.Time - FrameWidth / 2, 
													TimeLine.Top + (TimeLine.Height - FrameWidth) / 2, FrameWidth, FrameWidth);
												HCRectangle TLine;
												if (k < MySprite.Count - 1)
												{
													Frame NextFrame = MySprite[k + 1];
													// TLine spans from this dot's right edge to the left
													// edge of the next frame's slot. The last frame gets
													// an empty TLine and no connector.
													TLine = new HCRectangle(TimeRectangle.Right, TimeRectangle.Top, 20 + FrameWidth * NextFrame.Time - FrameWidth / 2 - TimeRectangle.Right, TimeRectangle.Height);
												}
												else
												{
													TLine = new HCRectangle(0, 0, 0, 0);
												}
												// Draws when either the dot or its connector meets
												// the clip, so a connector crossing the clip is
												// drawn even when both dots lie outside it.
												if ((TimeRectangle.Right > e.Clip.Left && TimeRectangle.Left < e.Clip.Right)
													|| ((k < MySprite.Count - 1 && TLine.Right > e.Clip.Left && TLine.Left < e.Clip.Right)))
												{
													if (!String.IsNullOrEmpty(MyFrame.Label))
													{
														Art.DrawTextInCenterLeft(e.Graphics, MyFrame.Label, TimeLine.Height * 0.6f, ArtColors.ShadowBrush, new HCRectangle(TimeRectangle.Right + 7, TimeLine.Top + 3, 200, TimeLine.Height - 4));
														Art.DrawTextInCenterLeft(e.Graphics, MyFrame.Label, TimeLine.Height * 0.6f, ArtColors.CurrentGUI.GetBrush(50), new HCRectangle(TimeRectangle.Right + 6, TimeLine.Top + 2, 200, TimeLine.Height - 4));
													}
													bool MyIsSelected = MyFrame == LocalChange.Get(MyMovie).SelectedFrame;
													DrawDot(e.Graphics, TimeRectangle, MyFrame.Transition, MyIsSelected, !MyIsSelected && LocalChange.Get(MyMovie).HasSelectedFrame(MyFrame), MyFrame.Visible);
													
													if (k < MySprite.Count - 1 && MySprite.UseTimeline)
													{
														// A visible frame with a transition gets the
														// transition pen, highlighted when selected; other
														// connectors use the plain play pen.
														if (MyFrame.Transition && MyFrame.Visible)
														{
															e.Graphics.DrawLine(GetPen(TimelineLineTypes.Transition, MyFrame == LocalChange.Get(MyMovie).SelectedFrame || LocalChange.Get(MyMovie).HasSelectedFrame(MyFrame)), TLine.Left, TLine.Top + TLine.Height / 2, TLine.Right, TLine.Top + TLine.Height / 2);
														}
														else
														{
															e.Graphics.DrawLine(GetPen(TimelineLineTypes.Play, false), TLine.Left, TLine.Top + TLine.Height / 2, TLine.Right, TLine.Top + TLine.Height / 2);
														}
													}
												}
											}
											// A sprite without its own timeline shows only its
											// first frame, and only if that frame is at time 0.
											if (!MySprite.UseTimeline) { break; }
										}
									}
								}
								MyHeight += Art.TimelineItemHeight;
							}
						}
					} 
				}

				// Each edge is drawn twice, with the back pen first and the front pen over it.
				if (GrabbedSelection)
				{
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
		}
        /// <summary>
        /// Zoom above 6 uses the normal pens, and 6 or below the narrow variants. Loop and
        /// transition pens have highlighted versions; any other type gets the play pen with no
        /// highlight.
        /// </summary>
        private HCPen GetPen(TimelineLineTypes PenType, bool Highlight)
        {
            if (Zoom > 6)
            {
                switch (PenType)
                {
                    case TimelineLineTypes.Loop: return Highlight ? ArtColors.CurrentGUI.HighlightLoopPen : ArtColors.CurrentGUI.LoopPen;
                    case TimelineLineTypes.Transition: return Highlight ? ArtColors.CurrentGUI.HighlightTransitionPen : ArtColors.CurrentGUI.TransitionPen;
                    default: return  ArtColors.CurrentGUI.NormalPlayPen;
                }
            }
            else
            {
                switch (PenType)
                {
                    case TimelineLineTypes.Loop: return Highlight ? ArtColors.CurrentGUI.NarrowHighlightLoopPen : ArtColors.CurrentGUI.NarrowLoopPen;
                    case TimelineLineTypes.Transition: return Highlight ? ArtColors.CurrentGUI.NarrowHighlightTransitionPen : ArtColors.CurrentGUI.NarrowTransitionPen;
                    default: return ArtColors.CurrentGUI.NarrowNormalPlayPen;
                }
            }
        }
		/// <summary>
		/// Draws a frame marker in layers, each one a DotPath grown by a negative Adjust or shrunk
		/// by a positive one. A primary selection adds a highlight 5 pixels out and a light ring 2
		/// pixels out; another selected frame gets a highlight 2 pixels out. Then comes the solid
		/// marker, and for hidden frames a light fill 1 pixel in that leaves an outline. An 8-pixel
		/// box with Adjust -5 gives an 18-pixel highlight.
		/// </summary>
		private void DrawDot(HCGraphics Canvas, HCRectangle Box, bool Transition, bool MainSelected, bool Selected, bool Visible)
		{
			
			// A 2-pixel box is widened to 4 pixels about the same centre so that the layers stay
			// visible.
			if(Box.Width==2)
			{
				Box = new HCRectangle(Box.Left-1, Box.Top-1, Box.Width+2, Box.Height+2);
			}
			HCPath MyPath;
			if (MainSelected)
			{
				MyPath = DotPath(new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height), -5, Transition);
				Canvas.FillPath(ArtColors.HighlightBrush, MyPath);
				MyPath = DotPath(new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height), -2, Transition);
				Canvas.FillPath(ArtColors.ControlLightLightBrush, MyPath);
			}
			else if (Selected)
			{
				MyPath = DotPath(new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height), -2, Transition);
				Canvas.FillPath(ArtColors.HighlightBrush, MyPath);
			}
			MyPath = DotPath(new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height), 0, Transition);
			Canvas.FillPath(ArtColors.TextBrush, MyPath);
			if (!Visible)
			{
				MyPath = DotPath(new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height), 1, Transition);
				Canvas.FillPath(ArtColors.ControlLightLightBrush, MyPath);
			}
		}
		/// <summary>
		/// Uses the same layering as DrawDot but with DotPlayPath shapes and no hidden-state layer.
		/// </summary>
		private void DrawPlay(HCGraphics Canvas, HCRectangle Box, bool Playing, bool MainSelected, bool Selected, bool Visible)
		{
			if(Box.Width==2)
			{
				Box = new HCRectangle(Box.Left-1, Box.Top-1, Box.Width+2, Box.Height+2);
			}
			HCPath MyPath;
			if (MainSelected)
			{
				MyPath = DotPlayPath(new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height), -5, Playing);
				Canvas.FillPath(ArtColors.HighlightBrush, MyPath);
				MyPath = DotPlayPath(new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height), -2, Playing);
				Canvas.FillPath(ArtColors.ControlLightLightBrush, MyPath);
			}
			else if (Selected)
			{
				MyPath = DotPlayPath(new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height), -2, Playing);
				Canvas.FillPath(ArtColors.HighlightBrush, MyPath);
			}
			MyPath = DotPlayPath(new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height), 0, Playing);
			Canvas.FillPath(ArtColors.TextBrush, MyPath);

		}
		/// <summary>
		/// A circle for transition frames and a square otherwise, moved in by Adjust on every side:
		/// Adjust -2 on an 8 by 8 box at (10, 10) gives a 12 by 12 box at (8, 8).
		/// </summary>
		private HCPath DotPath(HCRectangle Box, int Adjust, bool Transition)
		{
			HCPath MyPath = new HCPath();
			if (Transition)
			{
				MyPath.AddEllipse(new HCRectangle(Box.Left + Adjust, Box.Top + Adjust, Box.Width - Adjust - Adjust, Box.Height - Adjust - Adjust));
			}
			else
			{
				MyPath.AddRectangle(new HCRectangle(Box.Left + Adjust, Box.Top + Adjust, Box.Width - Adjust - Adjust, Box.Height - Adjust - Adjust));
			} 

			return MyPath;
		}
		/// <summary>
		/// Play markers are a right-pointing triangle made of two lines, from top-left to the
		/// middle of the right edge and back to bottom-left; stopped markers are squares. The left
		/// side uses 0.7 of Adjust truncated toward zero, so Adjust -5 gives -3 and -2 gives -1.
		/// </summary>
		private HCPath DotPlayPath(HCRectangle Box, int Adjust, bool Playing)
		{
			HCPath MyPath = new HCPath();
			if (Playing)
			{
				int LastAdjust = (int)(Adjust * 0.7);
				MyPath.AddLine(Box.Left + LastAdjust, Box.Top + Adjust, Box.Right - Adjust, Box.Top + Box.Height / 2);
				MyPath.AddLine(Box.Right - Adjust, Box.Top + Box.Height / 2, Box.Left + LastAdjust, Box.Bottom - Adjust);
			}
			else
			{
				MyPath.AddRectangle(new HCRectangle(Box.Left + Adjust, Box.Top + Adjust, Box.Width - Adjust - Adjust, Box.Height - Adjust - Adjust));
			} 

			return MyPath;
		}
		/// <summary>
		/// Draws the wave as line segments. Samples are spread evenly across the box width, and
		/// each value is scaled by Height/200, so 0 maps to the top and 200 to the bottom. The
		/// first segment starts from 100, at mid-height. 50 samples in 100 pixels give 2 pixels per
		/// sample.
		/// </summary>
		private void DrawWaveImage(HCGraphics Canvas, List<int> Wave, HCPen Pen, HCRectangle Box, HCRectangle Clip)
		{
			if (Wave != null && Wave.Count > 1)
			{
				int Last = 100;
				double MultiplyWidth = (double)Box.Width / (double)Wave.Count;
				double MultiplyHeight = Box.Height / 200D;
				int CX = 0;
				for (int i = 0; i < Wave.Count; i++)
				{
					// Segment i runs from sample i-1's x to sample i's x, so for i 0 the start
					// lies one step left of the box. Segments whose start falls outside the clip
					// are skipped, and the loop stops once past the clip's right side.
					CX = Box.Left + (int)Math.Round((i - 1) * MultiplyWidth);
					if (CX > Clip.Left && CX < Clip.Right)
						Canvas.DrawLine(Pen, CX, Box.Top + (int)Math.Round(Last * MultiplyHeight), Box.Left + (int)Math.Round(i * MultiplyWidth), Box.Top + (int)Math.Round(Wave[i] * MultiplyHeight));
					else if (CX > Clip.Right) { break; }
					Last = Wave[i];
				}
			}
		}
        /// <summary>
        /// The numbers are the case labels in OnSpriteMenuPress and must match them.
        /// </summary>
        private static void InitMouseActions()
        {
            MouseActions = new Dictionary<string, int>(8)
            {
                { "CopyFrames", 0 }, { "PasteFrames", 1 }, { "IncreaseTime", 2 }, { "DecreaseTime", 3 },
                { "Visible", 4 }, { "Transition", 5 }, { "DeleteFrame", 6 }, { "AddFrame", 7 }
            };
        }
        /// <summary>
        /// 0 means repaint and 1 (Time only) means rebuild the hit rectangles, as handled in
        /// GlobalChange_OnValueChanged.
        /// </summary>
        private static void InitFrameProperties()
        {
            FrameProperties = new Dictionary<string, int>(7)
            {
                { "Visible", 0 }, { "Transition", 0 }, { "Loop", 0 }, { "Play", 0 }, { "Label", 0 },
                { "Action", 0 }, { "Time", 1 }
            };
        }
	}
}
