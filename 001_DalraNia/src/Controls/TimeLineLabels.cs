/*
 * Shows the label column of a timeline editor: an optional script row, one header row per layer of
 * the current scene and, under each open and unlocked layer, one row per sprite. The frame grid
 * sits in a clipping scroll area to the right of that column. Refresh rebuilds every row when
 * global change notifications report structural edits, while smaller edits only repaint. Events
 * from the grid and the rows are passed on to this control's own subscribers. Copy, paste,
 * duplicate, delete and time-nudge commands edit the selection held by LocalChange for the current
 * holder and record each edit with its undo stack, so the Movie property must be set before any of
 * them runs.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using LordaNo;
using LordaNo.Animation;
using PeldeLia.Menus;
using PeldeLia.Languages;
using PeldeLia.Xml;
using Keys = System.Windows.Forms.Keys;

namespace DalraNia.Controls
{
    internal class TimeLineLabels : HCControl
    {
        /// <summary>
        /// Backing delegates for the public events declared after the constructor. Each stays null
        /// while nothing subscribes, so every place that raises one checks for null first.
        /// </summary>
        private VEmpty scrollToTimeHandlers;
        private VEmpty scrollWidthChangedHandlers;
        private VInt scrollHandlers;
        private VControl showHandlers;
        private VSprite editSpriteHandlers;
        private VEmpty editFrameHandlers;
        private VObjectObject dropLibraryItemHandlers;

        /// <summary>
        /// Stays null until the Movie setter runs. Refresh does nothing while it is null, but the
        /// editing commands pass it to LocalChange.Get and dereference it without checking.
        /// </summary>
        private ISceneHolder MyMovie = null;
        /// <summary>
        /// Exists only while the holder's ChangeName is Movie. Refresh disposes it and creates it
        /// again, and OnResize gives it the first row when it is present.
        /// </summary>
        private TimelineScript MyScript = null;

        /// <summary>
        /// Fixed pixel width of the label column. OnResize starts MyScroll at this x offset and
        /// gives every row this width, and the constructor also uses it as the initial control
        /// width.
        /// </summary>
        private int LabelWidth = 225;

        /// <summary>
        /// Holds one row per layer, in the same order as CurrentScene's layers, so position i
        /// matches CurrentScene[i]. Only Refresh fills or empties it.
        /// </summary>
        private List<TimelineLayer> MyLayers = new List<TimelineLayer>();
        /// <summary>
        /// Clips the grid, which scrolls by having its Left and Top moved to negative offsets
        /// inside this control.
        /// </summary>
        ControlNoSelect MyScroll = new ControlNoSelect();

        private TimeLine MyLine = new TimeLine();

        public TimeLineLabels()
        {
            IsSolid = true;
            Width = LabelWidth;

            BackColor = ArtColors.Control;

            Selectable = true;

            // The grid is added to the clipping control rather than to this one, so only the part
            // under the viewport is drawn.
            Controls.Add(MyScroll);
            MyScroll.ClipBounds = true;
            MyScroll.Controls.Add(MyLine);

            // Global change notifications decide whether the rows must be rebuilt or only
            // repainted. See the two GlobalChange handlers.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
            GlobalChange.OnItemChanged += new VString(GlobalChange_OnItemChanged);

            MyLine.OnPasteFrames += new VEmpty(MyLine_OnPasteFrames);
            MyLine.OnScrollToTime += new VEmpty(MyLine_OnScrollToTime);
            MyLine.OnEditFrame += new VEmpty(MyLine_OnEditFrame);
            MyLine.MouseDrag += new VObjectMouse(MyLine_MouseDrag);

            // if interface size changes
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);

            // When the grid's size changes, OnScrollWidthChanged is raised so subscribers can
            // react to the new scrollable width.
            MyLine.SizeChanged += new VObject(MyLine_OnSizeChanged);
        }
        public event VEmpty OnScrollToTime { add { scrollToTimeHandlers = (VEmpty)Delegate.Combine(scrollToTimeHandlers, value); } remove { scrollToTimeHandlers = (VEmpty)Delegate.Remove(scrollToTimeHandlers, value); } }
        public event VEmpty OnScrollWidthChanged { add { scrollWidthChangedHandlers = (VEmpty)Delegate.Combine(scrollWidthChangedHandlers, value); } remove { scrollWidthChangedHandlers = (VEmpty)Delegate.Remove(scrollWidthChangedHandlers, value); } }
        public event VInt OnScroll { add { scrollHandlers = (VInt)Delegate.Combine(scrollHandlers, value); } remove { scrollHandlers = (VInt)Delegate.Remove(scrollHandlers, value); } }
        public event VControl OnShow { add { showHandlers = (VControl)Delegate.Combine(showHandlers, value); } remove { showHandlers = (VControl)Delegate.Remove(showHandlers, value); } }
        public event VSprite OnEditSprite { add { editSpriteHandlers = (VSprite)Delegate.Combine(editSpriteHandlers, value); } remove { editSpriteHandlers = (VSprite)Delegate.Remove(editSpriteHandlers, value); } }
        public event VEmpty OnEditFrame { add { editFrameHandlers = (VEmpty)Delegate.Combine(editFrameHandlers, value); } remove { editFrameHandlers = (VEmpty)Delegate.Remove(editFrameHandlers, value); } }
        public event VObjectObject OnDropLibraryItem { add { dropLibraryItemHandlers = (VObjectObject)Delegate.Combine(dropLibraryItemHandlers, value); } remove { dropLibraryItemHandlers = (VObjectObject)Delegate.Remove(dropLibraryItemHandlers, value); } }

        /// <summary>
        /// Horizontal pixels per time step, read from and written straight to the grid.
        /// ScrollToTime places time t at x = 20 + Zoom * t.
        /// </summary>
        public int Zoom
        {
            set { MyLine.Zoom = value; }
            get { return MyLine.Zoom; }
        }

        private void MyLine_OnSizeChanged(object Sender)
        {
            if (scrollWidthChangedHandlers != null)
            {
                scrollWidthChangedHandlers();
            }
        }
        private void Art_OnInterfaceSizeChanged()
        {
            OnResize();
        }
        /// <summary>
        /// Auto-scrolls while a drag inside the grid moves past the visible area. It only acts when
        /// something is subscribed to OnScrollToTime. Past the left or right edge, within a
        /// 20-pixel band, it raises OnScroll with half the distance, negative to the left. Moving
        /// past the top or bottom, or more than 20 pixels out, raises nothing.
        /// </summary>
        private void MyLine_MouseDrag(object Value, HCMouseEvent e)
        {
            if (scrollToTimeHandlers != null)
            {
                // Gives the visible window in grid coordinates. The grid is offset by negative
                // Left and Top inside MyScroll, so with MyLine.Left at -300 the viewport starts at
                // grid x 300.
                HCRectangle ScrollBounds = new HCRectangle(-MyLine.Left, -MyLine.Top, MyScroll.Width, MyScroll.Height);
                if (e.X < ScrollBounds.Left || e.Y < ScrollBounds.Top || e.X > ScrollBounds.Right || e.Y > ScrollBounds.Bottom)
                {
                    // Prevent flicker
                    Rendering = false;

                    if (scrollHandlers != null && e.X < ScrollBounds.Left && e.X > ScrollBounds.Left - 20)
                    {
                        // scrollHandlers is only called when something is subscribed to OnScroll.
                        scrollHandlers(-(ScrollBounds.Left - e.X) / 2);
                    }
                    if (scrollHandlers != null && e.X > ScrollBounds.Right && e.X < ScrollBounds.Right + 20)
                    {
                        scrollHandlers((e.X - ScrollBounds.Right) / 2);
                    }

                    Rendering = true;
                }
            }
        }

        private void MyLine_OnEditFrame()
        {
            if (editFrameHandlers != null)
            {
                editFrameHandlers();
            }
        }
        private void MyLine_OnScrollToTime()
        {
            if (scrollToTimeHandlers != null)
            {
                scrollToTimeHandlers();
            }
        }
        /// <summary>
        /// Handles only Ctrl+V and Ctrl+C. Modifiers are stripped from keyData and the Control
        /// state is read from the live keyboard instead, where either the Control key or the left
        /// Windows key counts. Paste reports false even when it pastes, so the key still counts as
        /// unhandled. Copy reports true even when it fails, after showing the error.
        /// </summary>
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            keyData = keyData.Duplicate();
            keyData.RemoveModifiers();
            Keys KeyCode = keyData.GetFirstKey();
            bool Control = (KeyboardInfo.IsPressed(Keys.ControlKey) || KeyboardInfo.IsPressed(Keys.LWin));
            switch (KeyCode)
            {
                case Keys.V:
                    if (Control)
                    {
                        // Pastes only when the clipboard holds data in the frames format.
                        if (HCClipboard.ContainsData("Hippo.Frames"))
                        {
                            MyLine_OnPasteFrames();
                        }
                    }
                    break;
                case Keys.C:
                    if (Control)
                    {
                        try
                        {
                            // Stores the XML of the current selection under the same clipboard
                            // format that paste reads.
                            HCClipboard.SetData("Hippo.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                        }
                        catch (Exception ex)
                        {
                            MessageForm.Show(this, ex.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                        }
                        return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Pastes clipboard frames at the current time into the selected layer. If no layer is
        /// selected, or the selected one is locked, a new layer is made through AddLayer and
        /// selected instead. The selected frame is cleared first, and each pasted frame is then
        /// selected through SelectFrame. An exception while parsing or inserting is swallowed by
        /// the outer catch and ends the paste, and frames already inserted keep their undo entries.
        /// </summary>
        void MyLine_OnPasteFrames()
        {
            Rendering = false;
            Tools.WriteLine("Paste Frames!");
            try
            {
                Layer activeLayer = LocalChange.Get(MyMovie).SelectedLayer;
                if (activeLayer == null || activeLayer.Lock)
                {
                    activeLayer = AddLayer();
                    LocalChange.Get(MyMovie).SelectedLayer = activeLayer;
                }
                LocalChange.Get(MyMovie).SelectedFrame = null;
                string text = null;
                try
                {
                    text = (string)HCClipboard.GetData("Hippo.Frames");
                }
                catch
                {
                    return;
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(text);
                int timeOffset = 0;
                if (doc.DocumentElement["time"] != null)
                {
                    timeOffset = Tools.ToInt(doc.DocumentElement["time"].Value);
                }
                // Frames are shifted by the current time minus the root's time entry. With a
                // stored time of 10 and a current time of 25, the shift is 15, so a copied frame
                // at 12 lands at 27. Without a time entry the offset is 0.
                int moveToTime = LocalChange.Get(MyMovie).Time - timeOffset;

                XmlNode node = doc.DocumentElement.FirstChild;
                XmlNode frameNode = null;
                Sprite sprite;
                string currentChild = null;
                string lastChild = null;

                int currentIndex = 0;

                // Each child of the root is either a scripts group or a sprite group that names a
                // library item. Groups without an item entry are skipped.
                while (node != null)
                {
                    if (Tools.StringToLower(node.Name) == "scripts")
                    {
                        frameNode = node.FirstChild;
                        while (frameNode != null)
                        {
                            ScriptFrame frame = new ScriptFrame(frameNode, MyMovie.CurrentScene.Scripts);
                            frame.Time += moveToTime;
                            // A script frame is dropped if shifting makes its time negative or if
                            // its time slot is already taken.
                            if (frame.Time >= 0 && !MyMovie.CurrentScene.Scripts.HasFrame(frame.Time))
                            {
                                MyMovie.CurrentScene.Scripts.AddFrame(frame);
                                MyMovie.CurrentScene.Scripts.Sort();
                                int index = 0;
                                // Finds the frame's position after sorting, which the undo entry
                                // records. The index stays 0 if the frame is not found.
                                for (int i = 0; i < MyMovie.CurrentScene.Scripts.Count; i++)
                                {
                                    if (MyMovie.CurrentScene.Scripts[i] == frame)
                                    {
                                        index = i;
                                        break;
                                    }
                                }
                                LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene.Scripts, index, frame);
                                LocalChange.Get(MyMovie).SelectFrame(frame);
                            }
                            frameNode = frameNode.NextSibling;
                        }
                    }
                    else
                    {
                        if (node["item"] != null)
                        {
                            currentChild = node["item"].Value;
                            ILibraryItem libItem = MyMovie.Library[currentChild];
                            // In Timeline mode only known library items that allow the timeline
                            // are accepted. In any other mode every item is accepted, even one the
                            // library does not know.
                            if (MyMovie.ChangeName != ISceneNames.Timeline || (libItem != null && libItem.AllowInTimeline))
                            {
                                // Consecutive groups naming the same item go to successive
                                // sprites. Take groups A, A, B on an empty layer. The first A
                                // creates a sprite at 0. The second moves to index 1 and creates a
                                // sprite there. B stays at 1, sees that layer[1] holds A, moves to
                                // 2 and creates a sprite at 2.
                                if (lastChild == currentChild)
                                {
                                    ++currentIndex;
                                }
                                lastChild = currentChild;
                                sprite = null;
                                // Scans forward from currentIndex for the first sprite showing
                                // this item and reuses it. Reaching the end of the layer appends a
                                // new sprite instead, which ends the loop. currentIndex never
                                // moves back, so a later group never lands above an earlier one.
                                do
                                {
                                    if (currentIndex >= activeLayer.Count)
                                    {
                                        sprite = new Sprite(activeLayer);
                                        sprite.ItemName = currentChild;
                                        // The undo entry for a new sprite is recorded before the
                                        // sprite is inserted, unlike frames, which record their
                                        // entry after being added and sorted.
                                        LocalChange.Get(MyMovie).Undo.AddItem(activeLayer, currentIndex, sprite);
                                        activeLayer.AddSprite(currentIndex, sprite);
                                    }
                                    else
                                    {
                                        if (activeLayer[currentIndex].ItemName == currentChild)
                                        {
                                            sprite = activeLayer[currentIndex];
                                        }
                                        else
                                        {
                                            ++currentIndex;
                                        }
                                    }
                                }
                                while (sprite == null);

                                frameNode = node.FirstChild;
                                while (frameNode != null)
                                {
                                    Frame frame = new Frame(sprite, frameNode);
                                    frame.Time += moveToTime;
                                    // Sprite frames follow the same rules as script frames: a
                                    // negative time or an occupied slot is skipped, and the frame
                                    // is sorted and then located for undo.
                                    if (frame.Time >= 0 && !sprite.HasFrame(frame.Time))
                                    {
                                        sprite.AddFrame(frame);
                                        sprite.Sort();
                                        int index = 0;
                                        for (int i = 0; i < sprite.Count; i++)
                                        {
                                            if (sprite[i] == frame)
                                            {
                                                index = i;
                                                break;
                                            }
                                        }
                                        LocalChange.Get(MyMovie).Undo.AddItem(sprite, index, frame);
                                        LocalChange.Get(MyMovie).SelectFrame(frame);
                                    }
                                    frameNode = frameNode.NextSibling;
                                }
                            }
                        }
                    }
                    node = node.NextSibling;
                }
            }
            catch
            {
            }
            // Drawing is switched back on once the paste loop finishes or once the catch swallows
            // an exception.
            Rendering = true;
        }
        /// <summary>
        /// Picks the smallest positive number i for which the localized layer name followed by i is
        /// unused, scanning every layer on each try. With Layer2 and Layer3 present the result is
        /// Layer1, and with Layer1 and Layer2 it is Layer3. The new layer goes in at index 0, its
        /// undo entry is recorded first and the document is marked unsaved.
        /// </summary>
        public Layer AddLayer()
        {
            int i = 0;
            bool isNewName = false;
            string LayerName = Lang.Get("Layer");
            do
            {
                isNewName = false;
                ++i;
                for (int j = 0; j < MyMovie.CurrentScene.LayerCount; j++)
                {
                    if (MyMovie.CurrentScene[j].Name == LayerName + i)
                    {
                        isNewName = true;   // oops name exists try again.
                        break;
                    }
                }
            }
            while (isNewName);

            Layer layer = new Layer(MyMovie.CurrentScene);
            layer.Name = LayerName + i;
            LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene, 0, layer);
            MyMovie.CurrentScene.AddLayer(0, layer);
            LocalChange.Saved = false;
            return layer;
        }

        /// <summary>
        /// Adjusts the horizontal scroll value so the cell for NewTime sits at least one cell
        /// inside the viewport. It changes nothing if the cell is already inside. Example: with
        /// Zoom 10, NewTime 50, a viewport 300 wide and a value of 0, the cell runs from 520 to
        /// 530. Since 520 &gt; 300 - 10 - 10, the value becomes 530 - 300 + 10 = 240. A cell that
        /// has scrolled off the left edge gets value = left - Zoom.
        /// </summary>
        public void ScrollToTime(ScrollPlus HScroll, int NewTime)
        {
            HCRectangle b = new HCRectangle(20 + Zoom * NewTime, 0, Zoom, 20);

            if (b.Left - HScroll.Value > MyScroll.Width - b.Width - Zoom)
            {
                HScroll.Value = b.Right - MyScroll.Width + Zoom;
            }
            else if (b.Right - HScroll.Value < Zoom)
            {
                HScroll.Value = b.Left - Zoom;
            }
        }
        /// <summary>
        /// Focuses the row showing L and, if asked, starts renaming it. The method does nothing
        /// when no row shows L, as before Refresh has built the rows.
        /// </summary>
        public void SelectLayer(Layer L, bool Rename)
        {
            for (int i = 0; i < MyLayers.Count; ++i)
            {
                if (MyLayers[i].Layer == L)
                {
                    MyLayers[i].Focus();
                    if (Rename)
                    {
                        MyLayers[i].StartRename();
                    }
                    break;
                }
            }
        }
        public int TimeLineWidth
        {
            get
            {
                return MyLine.Width;
            }
        }
        /// <summary>
        /// Horizontal offset of the grid inside the clipping area. Negative values scroll toward
        /// later times, matching the visible window worked out in MyLine_MouseDrag.
        /// </summary>
        public int TimeLineLeft
        {
            get
            {
                return MyLine.Left;
            }
            set
            {
                MyLine.Left = value;
            }
        }

        /// <summary>
        /// A change of selected layer only repaints when it matches the holder's current mode,
        /// Timeline or Movie.
        /// </summary>
        private void GlobalChange_OnItemChanged(string Value1)
        {
            switch (Value1)
            {
                case "TimelineSelectedLayer":
                    if (MyMovie != null)
                    {
                        if (MyMovie.ChangeName == ISceneNames.Timeline)
                        {
                            Invalidate();
                        }
                    }
                    break;
                case "MovieSelectedLayer":
                    if (MyMovie != null)
                    {
                        if (MyMovie.ChangeName == ISceneNames.Movie)
                        {
                            Invalidate();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Structural edits, such as adding or removing items, locking a layer or switching the
        /// current scene, call Refresh to rebuild every row. Any library item change, a frame time
        /// change or a sprite's item change only repaints.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            if (Value1 is Layer)
            {
                switch (Value2)
                {
                    case "AddItem":
                    case "RemoveItem":
                    case "Lock":
                        Refresh();
                        break;
                }
            }
            else if (Value1 is Movie || Value1 is Scene)
            {
                switch (Value2)
                {
                    case "AddItem":
                    case "RemoveItem":
                    case "CurrentScene":
                        Refresh();
                        break;
                }
            }
            else if (Value1 is ILibraryItem)
            {
                Invalidate();
            }
            else if (Value1 is ITimelineFrame)
            {
                switch (Value2)
                {
                    case "Time":
                        Invalidate();
                        break;
                }
            }
            else if (Value1 is Sprite)
            {
                switch (Value2)
                {
                    case "ItemName":
                        Invalidate();
                        break;
                }
            }
        }
        /// <summary>
        /// Runs only while a frame is selected. Each selected sprite is copied and inserted at the
        /// top of its own layer, with the undo entry recorded before insertion. In each copy, the
        /// frame at the time of the previously selected frame is then selected.
        /// </summary>
        public void Duplicate()
        {
            if (LocalChange.Get(MyMovie).SelectedFrame != null)
            {
                Sprite[] selectedSprite = LocalChange.Get(MyMovie).GetSelectedSprites(true);

                int selectedTime = 0;

                if (LocalChange.Get(MyMovie).SelectedFrame != null)
                {
                    selectedTime = LocalChange.Get(MyMovie).SelectedFrame.Time;
                }
                else
                {
                    selectedTime = LocalChange.Get(MyMovie).Time;
                }
                // The selection is cleared only after its time has been read, so the SelectFrame
                // calls below pick the matching frames from the copies.
                LocalChange.Get(MyMovie).SelectedFrame = null;

                for (int i = 0; i < selectedSprite.Length; ++i)
                {
                    Sprite original = selectedSprite[i];

                    Sprite sprite = original.Duplicate(original.Parent, false);

                    LocalChange.Get(MyMovie).Undo.AddItem(original.Parent, 0, sprite);
                    original.Parent.AddSprite(0, sprite);

                    for (int j = 0; j < sprite.Count; ++j)
                    {
                        if (sprite[j].Time == selectedTime)
                        {
                            LocalChange.Get(MyMovie).SelectFrame(sprite[j]);
                            break;
                        }
                    }
                }

                // Moves the holder to its current time again once the copies are in place.
                MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
            }
        }
        /// <summary>
        /// Removes every selected frame from its script list or sprite. Each frame's index is found
        /// before removal because the undo entry stores that position, and the index stays -1 when
        /// the frame is not found. The selection is cleared at the end.
        /// </summary>
        public void DeleteFrame()
        {
            ITimelineFrame[] Frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
            for (int i = 0; i < Frames.Length; i++)
            {
                ITimelineFrame frame = Frames[i];
                if (frame.IsScript)
                {
                    // Script frame
                    FrameScripts scripts = MyMovie.CurrentScene.Scripts;
                    int index = -1;
                    for (int i2 = 0; i2 < scripts.Count; i2++)
                    {
                        if (scripts[i2] == frame)
                        {
                            index = i2;
                            break;
                        }
                    }
                    LocalChange.Get(MyMovie).Undo.RemoveItem(scripts, index, frame);
                    scripts.RemoveFrame((ScriptFrame)frame);
                }
                else
                {
                    Sprite sprite = frame.Parent;
                    int index = -1;
                    for (int i2 = 0; i2 < sprite.Count; i2++)
                    {
                        if (sprite[i2] == frame)
                        {
                            index = i2;
                            break;
                        }
                    }
                    LocalChange.Get(MyMovie).Undo.RemoveItem(sprite, index, frame);
                    sprite.RemoveFrame(frame);
                }
            }

            LocalChange.Get(MyMovie).SelectedFrame = null;
        }
        /// <summary>
        /// Finds the layer row and then the sprite row that show the selected frame's sprite, and
        /// passes Direction to that row's SpriteMover. A frame must be selected, since
        /// SelectedFrame is dereferenced without a check.
        /// </summary>
        public void MoveSprite(string Direction)
        {
            Layer active = LocalChange.Get(MyMovie).SelectedFrame.Parent?.Parent;
            for (int i = 0; i < MyLayers.Count; i++)
            {
                if (MyLayers[i].Layer == active)
                {
                    for (int j = 0; j < MyLayers[i].Count; j++)
                    {
                        if (MyLayers[i][j].Sprite == LocalChange.Get(MyMovie).SelectedFrame.Parent)
                        {
                            MyLayers[i][j].SpriteMover(Direction);
                            break;
                        }
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Moves all selected frames one step later, or none of them. A first pass stops the move
        /// if any frame is already at the last allowed time, or if the next later frame in its
        /// container sits exactly one step after it. With selected frames at 5 and 6 in one sprite,
        /// frame 5's neighbour is 6, so neither moves, even though 6 would also move.
        /// </summary>
        public void IncreaseTime(ScrollPlus MyHScroll)
        {
            if (LocalChange.Get(MyMovie).SelectedFrame != null)
            {
                ITimelineFrame nextFrame = null;
                ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
                for (int i = 0; i < frames.Length; i++)
                {
                    ITimelineFrame frame = frames[i];
                    if (frame.Time >= CommonSettings.TimeLineMaxFrame - 1) return;

                    nextFrame = null;
                    if (frame.IsScript)
                    {
                        for (int i2 = 0; i2 < MyMovie.CurrentScene.Scripts.Count; i2++)
                        {
                            if (frame != MyMovie.CurrentScene.Scripts[i2] && MyMovie.CurrentScene.Scripts[i2].Time > frame.Time)
                            {
                                nextFrame = MyMovie.CurrentScene.Scripts[i2];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Takes the first later frame in container order as the neighbour, which
                        // is the nearest one as long as the container is kept sorted by time.
                        for (int i2 = 0; i2 < frame.Parent.Count; i2++)
                        {
                            if (frame != frame.Parent[i2] && frame.Parent[i2].Time > frame.Time)
                            {
                                nextFrame = frame.Parent[i2];
                                break;
                            }
                        }
                    }
                    if (nextFrame != null && nextFrame.Time == frame.Time + 1) return;
                }

                // The times of all selected frames are recorded as one undo step before they
                // are moved.
                LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "Time");
                // The primary selected frame is kept and selected again after the times change,
                // and the viewport then scrolls to its new time.
                ITimelineFrame frameHandle = LocalChange.Get(MyMovie).SelectedFrame;
                for (int i = 0; i < frames.Length; i++)
                {
                    // Frames whose UseTimeline is false are in the undo entry but keep their time.
                    if (frames[i].UseTimeline)
                    {
                        frames[i].Time += 1;
                    }
                }
                LocalChange.Get(MyMovie).SelectFrame(frameHandle);
                MyLine.Refresh();
                ScrollToTime(MyHScroll, LocalChange.Get(MyMovie).SelectedFrame.Time);
            }
        }
        /// <summary>
        /// Mirror of IncreaseTime, moving everything one step earlier. It stops at time 0 or when a
        /// neighbour sits one step earlier.
        /// </summary>
        public void DecreaseTime(ScrollPlus MyHScroll)
        {
            if (LocalChange.Get(MyMovie).SelectedFrame != null)
            {
                ITimelineFrame nextFrame = null;
                ITimelineFrame[] frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
                for (int i = 0; i < frames.Length; i++)
                {
                    ITimelineFrame frame = frames[i];
                    if (frame.Time == 0) return;

                    nextFrame = null;
                    if (frame.IsScript)
                    {
                        // Keeps the last earlier frame seen before reaching this frame, which is
                        // the nearest earlier one. With frames at 3 and 5, moving 5 finds 3, not
                        // 4, so 5 moves to 4.
                        for (int i2 = 0; i2 < MyMovie.CurrentScene.Scripts.Count; i2++)
                        {
                            if (frame != MyMovie.CurrentScene.Scripts[i2] && MyMovie.CurrentScene.Scripts[i2].Time < frame.Time)
                            {
                                nextFrame = MyMovie.CurrentScene.Scripts[i2];
                            }
                            else if (frame == MyMovie.CurrentScene.Scripts[i2])
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i2 = 0; i2 < frame.Parent.Count; i2++)
                        {
                            // For sprite frames, an earlier frame counts as a neighbour only when
                            // the parent sprite has UseTimeline set.
                            if (frame != frame.Parent[i2] && frame.Parent[i2].Time < frame.Time && frame.Parent.UseTimeline)
                            {
                                nextFrame = frame.Parent[i2];
                            }
                            else if (frame == frame.Parent[i2])
                            {
                                break;
                            }
                        }
                    }
                    if (nextFrame != null && nextFrame.Time == frame.Time - 1) return;
                }

                LocalChange.Get(MyMovie).Undo.ChangeProperty(frames, "Time");
                ITimelineFrame frameHandle = LocalChange.Get(MyMovie).SelectedFrame;
                for (int i = 0; i < frames.Length; i++)
                {
                    if (frames[i].UseTimeline)
                    {
                        frames[i].Time -= 1;
                    }
                }
                LocalChange.Get(MyMovie).SelectFrame(frameHandle);
                MyLine.Refresh();
                ScrollToTime(MyHScroll, LocalChange.Get(MyMovie).SelectedFrame.Time);
            }
        }
        /// <summary>
        /// Binds the control and its grid to a holder and selects the current scene's first
        /// unlocked layer. The selection becomes null if there are no scenes or every layer is
        /// locked. The value must be non-null, since SceneCount is read from it. The setter only
        /// repaints, so the rows are rebuilt only when Refresh runs.
        /// </summary>
        public ISceneHolder Movie
        {
            set
            {
                MyMovie = value;
                MyLine.Movie = value;
                if (MyMovie.SceneCount == 0)
                {
                    LocalChange.Get(MyMovie).SelectedLayer = null;
                }
                else
                {
                    bool found = false;
                    for (int j = 0; j < MyMovie.CurrentScene.LayerCount; j++)
                    {
                        if (!MyMovie.CurrentScene[j].Lock)
                        {
                            LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[j];
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        LocalChange.Get(MyMovie).SelectedLayer = null;
                    }
                }
                Invalidate();
            }
            get
            {
                return MyMovie;
            }
        }

        /// <summary>
        /// Subscribes to every new parent's size changes so the width can follow the parent.
        /// </summary>
        protected override void OnParentChanged()
        {
            if (Parent != null)
            {
                Parent.SizeChanged += new VObject(Parent_SizeChanged);
            }
        }
        /// <summary>
        /// The width follows the parent but never drops below 400, so a parent 300 wide gives a
        /// width of 400.
        /// </summary>
        private void Parent_SizeChanged(object sender)
        {
            if (Parent != null)
            {
                int i = Parent.Width;
                if (i < 400) i = 400;
                Width = i;
            }
        }

        /// <summary>
        /// Rebuilds every row only once both a holder and a parent are set. Old rows are
        /// unsubscribed from every handler, removed and disposed, so they raise no further events.
        /// New rows are then created from the current scene, and layout and the grid are refreshed
        /// at the end.
        /// </summary>
        public override void Refresh()
        {
            if (MyMovie != null && Parent != null)
            {
                if (MyScript != null)
                {
                    MyScript.OnPasteFrames -= new VEmpty(MyLine_OnPasteFrames);
                    Controls.Remove(MyScript);
                    MyScript.Dispose();
                    MyScript = null;
                }
                // Each pass takes and removes the last row, so the list empties from the end. The
                // loop variable only counts the passes.
                for (int i = MyLayers.Count - 1; i >= 0; i--)
                {
                    TimelineLayer l = MyLayers[MyLayers.Count - 1];
                    l.OnOpenChanged -= new VObject(L_OnOpenChanged);
                    l.OnPasteFrames -= new VEmpty(MyLine_OnPasteFrames);
                    l.OnDropLibraryItem -= new VObjectObject(L_OnDropLibraryItem);
                    l.GotFocus -= new VObject(Item_GotFocus);
                    for (int j = 0; j < l.Count; j++)
                    {
                        TimelineSprite s = l[j];
                        s.Index = j;
                        s.OnFramesChanged -= new VEmpty(S_OnFramesChanged);
                        s.OnPasteFrames -= new VEmpty(MyLine_OnPasteFrames);
                        s.OnEditSprite -= new VSprite(S_OnEditSprite);
                        s.GotFocus -= new VObject(Item_GotFocus);
                        Controls.Remove(s);
                        s.Dispose();
                    }
                    MyLayers.Remove(l);
                    Controls.Remove(l);
                    l.Dispose();
                }
                MyLayers.Clear();
                if (MyMovie.CurrentScene != null)
                {
                    // The script row is added only in Movie mode, and only when there is a current
                    // scene.
                    if (MyMovie.ChangeName == ISceneNames.Movie)
                    {
                        MyScript = new TimelineScript(MyMovie);
                        Controls.Add(MyScript);
                        MyScript.OnPasteFrames += new VEmpty(MyLine_OnPasteFrames);
                    }
                    for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
                    {
                        TimelineLayer l = new TimelineLayer(MyMovie);
                        l.Layer = MyMovie.CurrentScene[i];
                        l.Text = l.Layer.Name;
                        l.Lock = l.Layer.Lock;
                        l.Open = l.Layer.Open;
                        l.OnOpenChanged += new VObject(L_OnOpenChanged);
                        l.OnPasteFrames += new VEmpty(MyLine_OnPasteFrames);
                        l.OnDropLibraryItem += new VObjectObject(L_OnDropLibraryItem);
                        l.GotFocus += new VObject(Item_GotFocus);
                        // Row indexes match the positions of the layer in the scene and of the
                        // sprite in its layer.
                        l.Index = i;
                        MyLayers.Add(l);
                        Controls.Add(l);
                        for (int j = 0; j < MyMovie.CurrentScene[i].Count; j++)
                        {
                            TimelineSprite s = new TimelineSprite(MyMovie, MyMovie.CurrentScene[i][j]);
                            s.Text = s.Sprite.ItemName;
                            s.Icon = s.Icon;
                            s.Index = j;
                            s.OnFramesChanged += new VEmpty(S_OnFramesChanged);
                            s.OnPasteFrames += new VEmpty(MyLine_OnPasteFrames);
                            s.OnEditSprite += new VSprite(S_OnEditSprite);
                            s.GotFocus += new VObject(Item_GotFocus);
                            l.Add(s);
                            Controls.Add(s);
                        }
                    }
                }
                OnResize();
                MyLine.Refresh();
            }
        }
        private void L_OnDropLibraryItem(object Value1, object Value2)
        {
            if (dropLibraryItemHandlers != null)
            {
                dropLibraryItemHandlers(Value1, Value2);
            }
        }
        private void S_OnEditSprite(Sprite NewSprite)
        {
            if (editSpriteHandlers != null)
            {
                editSpriteHandlers(NewSprite);
            }
        }
        private void Item_GotFocus(object sender)
        {
            if (showHandlers != null)
            {
                showHandlers((HCControl)sender);
            }
        }
        private void L_OnOpenChanged(object Value)
        {
            OnResize();
            MyLine.Refresh();
        }
        private void S_OnFramesChanged()
        {
            MyLine.Refresh();
        }
        /// <summary>
        /// Lays the rows out from top to bottom in the label column and gives MyScroll the rest of
        /// the width. A script row and sprite rows take the full item height, and layer headers
        /// take the small height. Sprites of closed or locked layers are hidden and take no space.
        /// With a script row, one open layer of 3 sprites and one closed layer of 2, the height is
        /// 4 full heights plus 2 small ones.
        /// </summary>
        protected override void OnResize()
        {
            MyScroll.Bounds = new HCRectangle(LabelWidth, 0, Width - LabelWidth, Height);
            int Top = 0;
            if (MyScript != null)
            {
                MyScript.Bounds = new HCRectangle(0, Top, LabelWidth, Art.TimelineItemHeight);
                Top += Art.TimelineItemHeight;
            }
            for (int i = 0; i < MyLayers.Count; ++i)
            {
                MyLayers[i].Bounds = new HCRectangle(0, Top, LabelWidth, Art.TimelineSmallItemHeight);
                Top += Art.TimelineSmallItemHeight;
                for (int j = 0; j < MyLayers[i].Count; ++j)
                {
                    if (MyLayers[i].Open && !MyLayers[i].Lock)
                    {
                        MyLayers[i][j].Bounds = new HCRectangle(0, Top, LabelWidth, Art.TimelineItemHeight);
                        MyLayers[i][j].Visible = true;
                        Top += Art.TimelineItemHeight;
                    }
                    else
                    {
                        MyLayers[i][j].Visible = false;
                    }
                }
            }
            // The height is assigned only when it differs from the laid-out total, so no needless
            // resize is triggered.
            if (Height != Top) Height = Top;
        }
    }
}
