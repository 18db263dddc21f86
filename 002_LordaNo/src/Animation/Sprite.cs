using System;
using System.Collections.Generic;
using System.Threading;
using LordaNo.AudioVideo;
using LordaNo.Controls;
using LordaNo.CustomValues;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
    /// <summary>
    /// AddItem and RemoveItem implement IUndoItemList, inserting a frame at an index and removing
    /// one by reference; the UseTimeline setter registers this sprite with the undo list together
    /// with an index and the frame it inserted.
    /// </summary>
    public class Sprite : IUndoItemList
    {
        #region Constructors

        /// <summary>
        /// Name of the library item this sprite shows; every draw, sound and hit-test path resolves
        /// it through a Library indexer, and a name the library does not know makes Render fall
        /// back to the empty-image path.
        /// </summary>
        private string MyItem;
        /// <summary>
        /// Identifier other code looks this sprite up by (see FindScriptId); in player mode it also
        /// selects per-sprite overrides such as GetContent, GetFontSize, GetFillType and GetColor.
        /// ToXml writes it only when it is non-empty.
        /// </summary>
        private string MyScriptId;
        /// <summary>
        /// Owning layer. Code throughout treats Parent.Parent.Parent as the scene holder that owns
        /// the Library and the LocalChange selection state, so a sprite not attached to that chain
        /// gets default answers from the cached library queries.
        /// </summary>
        private Layer MyParent;
        /// <summary>
        /// Index into MyFrames of the frame found in effect by the last PlaySounds, Render or
        /// RenderObjects call, or -1 when no frame had started yet. The three methods share it as
        /// the starting guess for the next lookup, so steady forward playback needs no rescan.
        /// </summary>
        private int MyLastFrameIndex = -1;
        /// <summary>
        /// Frame chosen by the most recent render or sound pass, or by the UseTimeline setter;
        /// cleared when that frame is removed, and read by OnMouseMove, IsFrameInSelection and
        /// IsCurrentVisible.
        /// </summary>
        private Frame MyCurrentFrame;
        /// <summary>
        /// Screen positions of the nine handles indexed [x, y], where 0, 1 and 2 mean left, middle
        /// and right for x and top, middle and bottom for y. GetGrabs2 fills it already rotated;
        /// hit testing, selection tests and handle drawing read it.
        /// </summary>
        private HCPoint[,] MyGrabPoints = new HCPoint[3, 3];
        /// <summary>
        /// Screen position of the rotate handle, placed to the right of the box by GetGrabs2 and
        /// tested before any other handle in OnMouseMove.
        /// </summary>
        private HCPoint MyRotatePoint = new HCPoint();
        /// <summary>
        /// Screen position of the frame's X and Y before Pivot2 adds its offset, set by
        /// GetFrameDetails in edit mode. RenderGrab draws a cross here when it differs from the
        /// middle handle, as happens when a pivot offset moves the box away from it.
        /// </summary>
        private HCPoint MyCenterPoint = new HCPoint();
        /// <summary>
        /// Whether the rotate handle is drawn and hit-tested. It starts true; Draw methods for
        /// control-backed items set it false, and DrawTextBox sets it to the opposite of the text
        /// box's Scroll flag.
        /// </summary>
        private bool CanRotate = true;
        /// <summary>
        /// Set from outside; DrawButton and DrawLink check it before Over, so the pressed look wins
        /// over the hover look.
        /// </summary>
        private bool MyPressed = false;
        /// <summary>
        /// Set from outside; gives the hover look in DrawButton and DrawLink when the sprite is not
        /// pressed.
        /// </summary>
        private bool MyOver = false;
        /// <summary>
        /// True plays frames along the timeline; false shows only the time-zero frame (see
        /// StateFrame) or a runtime State. Stays true when the XML omits the attribute.
        /// </summary>
        private bool MyUseTimeline = true;
        private bool MyLock;
        private bool MyHidden;
        /// <summary>
        /// Cached answer of Library.IsSound for ItemName: 0 not yet asked, 1 yes, -1 no. The
        /// ItemName setter resets it to 0.
        /// </summary>
        private int MyIsSound;
        /// <summary>
        /// Cached answer of Library.IsTimeline, using the same 0, 1, -1 scheme and reset by the
        /// ItemName setter.
        /// </summary>
        private int MyIsTimeline;
        /// <summary>
        /// Cached answer of Library.AllowSkew with the same 0, 1, -1 scheme; the ItemName setter
        /// does not reset this one.
        /// </summary>
        private int MyAllowSkew;
        /// <summary>
        /// Half the side of the square hit area around each handle, in pixels. Handles are drawn 12
        /// pixels wide and, because the tests are strict, react over the 11 pixels within 5 of the
        /// handle point.
        /// </summary>
        private int GrabRadius = 6;
        /// <summary>
        /// Set by GetCurve on every frame computation, then read by GetTransition2 to move along an
        /// arc instead of a straight line, and by RenderGrab to draw that arc.
        /// </summary>
        private bool HasCurve;
        /// <summary>
        /// Screen position of the curve's end, where RenderGrab draws a plus-shaped marker.
        /// </summary>
        private HCPoint MyCurveEndPoint = new HCPoint();
        /// <summary>
        /// Set by DrawLine. Hit testing and handle drawing then use only the middle row, with start
        /// and end grabs instead of resize corners, and no rotate handle.
        /// </summary>
        private bool IsLine;
        /// <summary>
        /// Set by Draw methods for clickable item types. Outside edit mode OnMouseMove ignores the
        /// sprite unless it is set, so player hit testing works only after the item has been drawn
        /// once.
        /// </summary>
        private bool IsInteractive;
        private bool MyToggle;
        /// <summary>
        /// Runtime state that, when non-null, replaces frame values in GetFrameDetails and affects
        /// which frame Render and RenderObjects pick.
        /// </summary>
        private ItemState MyState;
        /// <summary>
        /// Arc geometry from GetCurve, in frame units for GetTransition2 and with a zoomed center
        /// and radius for RenderGrab.
        /// </summary>
        private CurveDetails MyCurveDetails;
        /// <summary>
        /// Keyframes. LastTime and the render and sound frame search assume ascending Time;
        /// AddFrame and AddItem insert without sorting, and Sort restores the order.
        /// </summary>
        private List<Frame> MyFrames = new List<Frame>();
        /// <summary>
        /// Cached 0, 1, -1 result for HasUseTimeline; stays 0 while the sprite has no holder, so
        /// the check is retried.
        /// </summary>
        private int MyHasUseTimeline;
        /// <summary>
        /// Cached 0, 1, -1 result for HasScriptId; stays 0 until the library knows the item, so the
        /// check is retried.
        /// </summary>
        private int MyHasScriptId;
        /// <summary>
        /// Order in which RenderGrab draws handles: the middle first, then the four edge midpoints,
        /// then the four corners, so corner handles paint over the others where they overlap on
        /// small boxes.
        /// </summary>
        private HCPoint[] RenderGrabOrder = new HCPoint[] { new HCPoint(1, 1), new HCPoint(1, 0), new HCPoint(2, 1), new HCPoint(1, 2), new HCPoint(0, 1), new HCPoint(0, 0), new HCPoint(2, 0), new HCPoint(2, 2), new HCPoint(0, 2) };

        /// <summary>
        /// Creates an empty sprite with no item name and no frames; rendering, sound playback,
        /// handle drawing and hit testing all return early until frames exist.
        /// </summary>
        public Sprite(Layer NewParent)
        {
            MyParent = NewParent;
        }

        /// <summary>
        /// Reads a sprite element. It reads the attributes item, scriptid, lock, hidden and
        /// usetimeline, then each child whose lower-cased name is frame as a Frame owned by this
        /// sprite; other children are skipped.
        /// </summary>
        public Sprite(Layer NewParent, XmlNode N)
        {
            MyParent = NewParent;

            // Each attribute is optional; a missing one leaves the field at its default, so
            // UseTimeline stays true and the rest stay null or false.
            if (N["item"] != null)
            {
                MyItem = N["item"].Value;
            }

            if (N["scriptid"] != null)
            {
                MyScriptId = N["scriptid"].Value;
            }

            if (N["lock"] != null)
            {
                // Convert.ToBoolean accepts only text that Boolean.Parse accepts, such as True or
                // false in any letter case; other text throws FormatException and the sprite fails
                // to load.
                MyLock = Convert.ToBoolean(N["lock"].Value);
            }

            if (N["hidden"] != null)
            {
                MyHidden = Convert.ToBoolean(N["hidden"].Value);
            }

            // Read before the frame loop, because the duplicate-time rule below depends on
            // UseTimeline.
            if (N["usetimeline"] != null)
            {
                MyUseTimeline = Convert.ToBoolean(N["usetimeline"].Value);
            }

            // Walks the children in document order, so MyFrames keeps file order; nothing is
            // sorted here.
            XmlNode N2 = N.FirstChild;
            Frame NewFrame;
            int LastTime = -1;
            while (N2 != null)
            {
                switch (Tools.StringToLower(N2.Name))
                {
                    case "frame":
                        NewFrame = new Frame(this, N2);
                        // A frame is dropped when its Time equals LastTime, the last remembered
                        // time. With the timeline on, times 0, 5, 5, 8 keep 0, 5 and 8.
                        if (NewFrame.Time != LastTime) {
                            if (MyFrames != null)
                            {
                                MyFrames.Add(NewFrame);
                            }

                            // With the timeline off, LastTime only ever moves to zero, so only
                            // repeated zero-time frames are dropped: times 0, 0, 5, 5 keep 0, 5
                            // and 5.
                            if (UseTimeline || NewFrame.Time == 0) {
                                LastTime = NewFrame.Time;
                            }
                        }
                        break;
                }

                N2 = N2.NextSibling;
            }
        }
        #endregion

        #region functions

        /// <summary>
        /// Clones this instance
        /// </summary>
        /// <param name="NewParent"></param>
        /// <returns></returns>
        public Sprite(Sprite Copy, Layer NewParent, bool Full)
        {
            // Copy constructor behind Duplicate. It copies the item name, UseTimeline and every
            // frame in both modes; Lock and Hidden are not copied, so the copy starts unlocked and
            // shown.
            MyParent = NewParent;
            MyItem = Copy.ItemName;
            MyUseTimeline = Copy.UseTimeline;

            // Each frame goes through Frame.Duplicate with this sprite as the new owner, in source
            // order.
            for (int i = 0; i < Copy.Count; i++)
            {
                MyFrames.Add(Copy[i].Duplicate(this));
            }

            // A full copy also takes the script id and, when the item is a timeline, points the
            // copy at a newly duplicated timeline entry in the library.
            if (Full)
            {
                MyScriptId = Copy.ScriptId;

                // IsTimeline is evaluated on the new sprite, whose Parent is NewParent and whose
                // MyItem already holds the copied name; this also fills its MyIsTimeline cache.
                if (IsTimeline && (NewParent != null && NewParent.Parent != null && NewParent.Parent.Parent != null && NewParent.Parent.Parent.Library != null))
                {
                    Library ParentLibrary = NewParent.Parent.Parent.Library;
					if (ParentLibrary != null) {
                        ILibraryItem FoundItem = ParentLibrary[Copy.ItemName];
	                    if (FoundItem != null && FoundItem.Type == LibraryItemTypes.Timeline) {
                            // AddTempTimeline stores the duplicated timeline in the same library
                            // and returns its name, which replaces MyItem directly; the ItemName
                            // setter is bypassed, so no change is raised and the caches keep their
                            // values.
                            string NewName = ParentLibrary.AddTempTimeline((Timeline)FoundItem.Duplicate());
	                        MyItem = NewName;
	                    }
					}
                }
            }
        }

        /// <summary>
        /// Returns true if this sprite is the same as sprite to compare
        /// </summary>
        /// <param name="OldSprite"></param>
        /// <returns></returns>
        public bool Match(Sprite OldSprite)
        {
            // Check if this sprite is the same as old sprite
            if (MyItem != OldSprite.ItemName)
            {
                // Fields are compared first and any difference returns false. Null item names or
                // script ids compare equal to each other under string !=.
                return false;
            }

            if (MyScriptId != OldSprite.ScriptId)
            {
                return false;
            }

            if (MyLock != OldSprite.Lock)
            {
                return false;
            }

            if (MyHidden != OldSprite.Hidden)
            {
                return false;
            }

            if (MyFrames.Count != OldSprite.Count)
            {
                return false;
            }

            if (MyUseTimeline != OldSprite.UseTimeline)
            {
                return false;
            }

            // Frames are compared index by index with Frame.Match, so the same frames in a
            // different order do not match.
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (!MyFrames[i].Match(OldSprite[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets or sets the state of the item
        /// </summary>
        public ItemState State
        {
            // When a State is set, GetFrameDetails takes position, size, angle, opacity,
            // visibility, skew and pivot from it instead of from frames, even when a state frame
            // is also present.
            get
            {
                return MyState;
            }

            set
            {
                MyState = value;
            }
        }

        public ISceneHolder FindHolder
        {
            get
            {
                // Returns the scene holder three levels up (layer, its parent, then the holder),
                // or null when a link is missing; the same result as FindMovie.
                if (Parent != null && Parent.Parent != null && Parent.Parent != null)
                {
                    return Parent.Parent.Parent;
                }

                return null;
            }
        }

        /// <summary>
        /// Built once for the type by LoadGrabTypes and shared by all sprites; maps a handle's [x,
        /// y] index to the GrabType that OnMouseMove reports.
        /// </summary>
        private static GrabType[,] MyGrabTypes = LoadGrabTypes();

        /// <summary>
        /// Indices follow MyGrabPoints: [2, 0] is the top-right corner, [1, 2] the bottom middle,
        /// and [1, 1] the body of the item.
        /// </summary>
        private static GrabType[,] LoadGrabTypes()
        {
            GrabType[,] NewArray = new GrabType[3,3];
            NewArray[0, 0] = GrabType.TopLeft;
            NewArray[1, 0] = GrabType.Top;
            NewArray[2, 0] = GrabType.TopRight;
            NewArray[0, 1] = GrabType.Left;
            NewArray[1, 1] = GrabType.Over;
            NewArray[2, 1] = GrabType.Right;
            NewArray[0, 2] = GrabType.BottomLeft;
            NewArray[1, 2] = GrabType.Bottom;
            NewArray[2, 2] = GrabType.BottomRight;
            return NewArray;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets wether the sprite is pressed
        /// </summary>
        public bool Pressed
        {
            get
            {
                return MyPressed;
            }
            set
            {
                MyPressed = value;
            }
        }

        /// <summary>
        /// Gets or sets wether the sprite is pressed
        /// </summary>
        public bool Toggle
        {
            get
            {
                return MyToggle;
            }
            set
            {
                MyToggle = value;
            }
        }

        /// <summary>
        /// Gets or sets wether the sprite is mouse over
        /// </summary>
        public bool Over
        {
            get
            {
                return MyOver;
            }
            set
            {
                MyOver = value;
            }
        }

        /// <summary>
        /// Gets the parent layer
        /// </summary>
        public Layer Parent
        {
            get
            {
                // The owning layer; DrawEmpyGrab skips its placeholder while this layer is locked.
                return MyParent;
            }
        }

        public object ParentItem
        {
            get
            {
                // Untyped access to the parent. The setter casts, so assigning an object that is
                // not a Layer throws InvalidCastException, while null is accepted.
                return MyParent;
            }
            set
            {
                MyParent = (Layer)value;
            }
        }

        /// <summary>
        /// Gets the current frame
        /// </summary>
        public Frame CurrentFrame
        {
            get
            {
                // The frame shown by the last render; null when no frame was in effect or after it
                // was removed.
                return MyCurrentFrame;
            }
        }

        /// <summary>
        /// Gets the state frame or returns null if useing timeline
        /// </summary>
        public Frame StateFrame
        {
            get
            {
                // With the timeline on there is no state frame. With it off, the first frame
                // counts only when its Time is 0; the UseTimeline setter inserts such a frame when
                // it switches off with frames present.
                if (UseTimeline)
                {
                    return null;
                }
                else
                {
                    if (MyFrames.Count > 0 && MyFrames[0].Time == 0)
                    {
                        return MyFrames[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets true if the current frame or is a state and is visible
        /// </summary>
        public bool IsCurrentVisible
        {
            get
            {
                // Timeline mode asks the current frame; state mode asks the runtime State, so a
                // sprite shown through its state frame with no State set reports false.
                if (UseTimeline)
                {
                    if (MyCurrentFrame == null)
                    {
                        return false;
                    }
                    else
                    {
                        return MyCurrentFrame.Visible;
                    }
                }
                else
                {
                    if (State != null)
                    {
                        return State.Visible;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the last time of the all the frames collection
        /// </summary>
        public int LastTime
        {
            get
            {
                // Returns the Time of the last entry, which relies on MyFrames being sorted; zero
                // when empty or when the timeline is off, since only time zero is shown then.
                if (MyFrames.Count == 0 || !UseTimeline)
                {
                    return 0;
                }
                else
                {
                    return MyFrames[MyFrames.Count - 1].Time;
                }
            }
        }

        /// <summary>
        /// Clones this instance
        /// </summary>
        /// <param name="NewParent"></param>
        /// <returns></returns>
        public Sprite Duplicate(Layer NewParent, bool Full)
        {
            // Full = false copies only the item, UseTimeline and the frames; Full = true also
            // copies the script id and may duplicate a timeline item into the library.
            return new Sprite(this, NewParent, Full);
        }

        /// <summary>
        /// Gets or sets the item name
        /// </summary>
        public string ItemName
        {
            get
            {
                return MyItem;
            }
            set
            {
                // Changing the item resets the sound and timeline caches so the next read asks the
                // library again; the skew and script-id caches keep their values.
                MyItem = value;
                MyIsSound = 0;
                MyIsTimeline = 0;
                GlobalChange.ChangeValue(this, "ItemName");
            }
        }

        public int RotateDivision
        {
            get
            {
                // Asks the library item for its rotation divider; 0 when the sprite is detached or
                // the item is missing. GetBox2 and GetGrabs2 treat 360 as no rotation and 90 as
                // quarter-turn snapping.
                if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null)
                {
                    ILibraryItem SearchItem = Parent.Parent.Parent.Library[ItemName];
                    if (SearchItem != null) {
                        return SearchItem.RotateDivision;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets wether the sprite is pointing to a sound item
        /// </summary>
        /// <remarks>
        /// This does not return true if the item is a soundlink item i.e. a soundobject
        /// </remarks>
        public bool IsSound
        {
            get
            {
                if (MyIsSound == 0)
                {
                    // The cache is set to -1 before asking, so an incomplete parent chain is
                    // cached as no and stays so until ItemName is set again.
                    MyIsSound = -1;
                    if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null && Parent.Parent.Parent.Library.IsSound(ItemName))
                    {
                        MyIsSound = 1;
                    }
                }

                return MyIsSound == 1;
            }
        }

        public bool AllowSkew
        {
            get
            {
                if (MyAllowSkew == 0)
                {
                    // Cached like IsSound, but only this getter assigns it, so the first answer
                    // lasts for the sprite's lifetime.
                    MyAllowSkew = -1;
                    if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null && Parent.Parent.Parent.Library.AllowSkew(ItemName))
                    {
                        MyAllowSkew = 1;
                    }
                }

                return MyAllowSkew == 1;
            }
        }

        /// <summary>
        /// Gets wether the sprite is pointing to a timeline item
        /// </summary>
        public bool IsTimeline
        {
            get
            {
                // Cached like IsSound; the copy constructor and OnMouseMove use it to decide
                // whether to treat the item as a nested timeline.
                if (MyIsTimeline == 0)
                {
                    MyIsTimeline = -1;
                    if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null && Parent.Parent.Parent.Library.IsTimeline(ItemName))
                    {
                        MyIsTimeline = 1;
                    }
                }

                return MyIsTimeline == 1;
            }
        }

        /// <summary>
        /// Finds the movie
        /// </summary>
        /// <returns></returns>
        private ISceneHolder FindMovie()
        {
            // Scene holder through the parent chain, or null. Its LocalChange state supplies the
            // selection and undo list used by the UseTimeline setter and AddItem.
            if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null)
            {
                return Parent.Parent.Parent;
            }

            return null;
        }

        /// <summary>
        /// Gets wether sprite has the UseTimeline property set to true
        /// </summary>
        public bool HasUseTimeline
        {
            get
            {
                // Stays 0 while detached, so false is returned and the check runs again next time.
                // Once attached, a holder whose ChangeName is ISceneNames.Timeline gives -1 (no);
                // any other holder gives 1.
                if (MyHasUseTimeline == 0)
                {
                    if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null)
                    {
                        if (Parent.Parent.Parent.ChangeName == ISceneNames.Timeline)
                        {
                            MyHasUseTimeline = -1;
                        }
                        else
                        {
                            MyHasUseTimeline = 1;
                        }
                    }
                }

                return MyHasUseTimeline == 1;
            }
        }

        /// <summary>
        /// Gets wether sprite has the ScriptId property, Legacy also assumes sprite has ScriptId if not using a timeline
        /// </summary>
        public bool HasScriptId
        {
            get
            {
                // With the timeline off the answer is true without asking the library. Otherwise
                // an item of type Sound or SoundLink gives no and any other type yes; a missing
                // item leaves the cache at 0 and returns false.
                if (!MyUseTimeline)
                {
                    return true;
                }

                if (MyHasScriptId == 0)
                {
                    if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null)
                    {
                        Library MyLibrary = Parent.Parent.Parent.Library;
                        if (MyLibrary.Contains(ItemName))
                        {
                            ILibraryItem LibraryItem = MyLibrary[ItemName];
                            if (LibraryItem.Type == LibraryItemTypes.Sound || LibraryItem.Type == LibraryItemTypes.SoundLink)
                            {
                                MyHasScriptId = -1;
                            }
                            else
                            {
                                MyHasScriptId = 1;
                            }
                        }
                    }
                }

                return MyHasScriptId == 1;
            }
        }

        /// <summary>
        /// Finds the sprite with the given script id.
        /// </summary>
        /// <param name="Value">The script id to find</param>
        /// <returns>Returns the sprite or null if not found</returns>
        public Sprite FindScriptId(string Value)
        {
            // Delegates the search to the scene holder; null when detached.
            if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null)
            {
                return Parent.Parent.Parent.FindScriptId(Value);
            }

            return null;
        }

        /// <summary>
        /// Sets the script id variable only without updating the project, required by player when changing variables at runtime
        /// </summary>
        /// <param name="NewValue"></param>
        public void PlayerSetScriptId(string NewValue)
        {
            // Unlike the ScriptId setter, this raises no GlobalChange notification.
            MyScriptId = NewValue;
        }

        /// <summary>
        /// Gets or sets the script id
        /// </summary>
        public string ScriptId
        {
            get
            {
                return MyScriptId;
            }
            set
            {
                MyScriptId = value;
                GlobalChange.ChangeValue(this, "ScriptId");
            }
        }

        /// <summary>
        /// Gets or sets wether the sprite is using the timeline
        /// </summary>
        public bool UseTimeline
        {
            get
            {
                return MyUseTimeline;
            }
            set
            {
                // Only a real change has any effect. Switching on just sets the flag. Switching
                // off makes sure a time-zero frame exists and is current, because StateFrame,
                // HasFrame and LastTime then look only at time zero.
                if (MyUseTimeline != value)
                {
                    MyUseTimeline = value;
                    if (!value)
                    {
                        ISceneHolder MyMovie = FindMovie();

                        Frame NewFrame;
                        bool FoundZero = false;
                        // Frames after time zero stay in the list but cannot be reached while the
                        // timeline is off, so any of them selected in the editor is deselected.
                        for (int i = 0; i < MyFrames.Count; i++)
                        {
                            NewFrame = MyFrames[i];
                            // If several frames have Time 0, the last of them becomes current.
                            if (NewFrame.Time == 0)
                            {
                                MyCurrentFrame = NewFrame;
                                FoundZero = true;
                            }

                            if (NewFrame.Time > 0 && LocalChange.Get(MyMovie).HasSelectedFrame(NewFrame))
                            {
                                LocalChange.Get(MyMovie).DeselectFrame(NewFrame);
                            }
                        }

                        // Example: frames at 10 and 20 get a copy of the first frame inserted at
                        // index 0 and retimed to 0, giving 0, 10, 20. The copy becomes current, is
                        // registered with the undo list at index 0, and becomes the selected frame
                        // on the selected layer.
                        if (!FoundZero)
                        {
                            if (MyFrames.Count > 0)
                            {
                                // Add a copy of first frame
                                Frame TempFirstFrame = MyFrames[0].Duplicate(this);
                                MyFrames.Insert(0, TempFirstFrame);
                                TempFirstFrame.Time = 0;
                                MyCurrentFrame = TempFirstFrame;
                                // Make undo aware
                                LocalChange.Get(MyMovie).Undo.AddItem(this, 0, TempFirstFrame);
                                LocalChange.Get(MyMovie).SelectedFrame = TempFirstFrame;
                                LocalChange.Get(MyMovie).SelectedLayer = Parent;
                            }
                            else
                            {
                                // No frames at all: nothing is shown.
                                MyCurrentFrame = null;
                            }
                        }
                    }

                    // Raised in both directions, after the frame adjustments above.
                    GlobalChange.ChangeValue(this, "UseTimeline");
                }
            }
        }

        /// <summary>
        /// Gets or sets wether the sprite is locked or unlocked
        /// </summary>
        public bool Lock
        {
            get
            {
                return MyLock;
            }
            set
            {
                // Raises a Lock change; in edit mode OnMouseMove skips a locked sprite.
                MyLock = value;
                GlobalChange.ChangeValue(this, "Lock");
            }
        }

        /// <summary>
        /// Gets or sets wether the sprite is hidden or shown
        /// </summary>
        public bool Hidden
        {
            get
            {
                return MyHidden;
            }
            set
            {
                // In edit mode, OnMouseMove and Render skip hidden sprites; in player mode Render
                // still draws them.
                MyHidden = value;
                GlobalChange.ChangeValue(this, "Hidded");
            }
        }

        #endregion

        #region Item methods
        /// <summary>
        /// Gets the frame at a given index
        /// </summary>
        public Frame this[int Index]
        {
            get
            {
                // Direct access by index; List<T> throws ArgumentOutOfRangeException outside 0 to
                // Count - 1.
                return MyFrames[Index];
            }
        }

        /// <summary>
        /// Adds a frame to the frame collection
        /// </summary>
        /// <param name="NewFrame"></param>
        public void AddFrame(Frame NewFrame)
        {
            // Appends without sorting, so a caller adding a frame earlier than the last one must
            // call Sort before time lookups run.
            MyFrames.Add(NewFrame);
            GlobalChange.ChangeValue(this, "AddItem");
        }

        /// <summary>
        /// Removes a frame from the frame collection
        /// </summary>
        /// <param name="NewFrame"></param>
        public void RemoveFrame(ITimelineFrame NewFrame)
        {
            // The argument is cast to Frame, so another ITimelineFrame implementation throws
            // InvalidCastException; removing a frame that is not in the list changes nothing but
            // still raises RemoveItem.
            MyFrames.Remove((Frame)NewFrame);
            GlobalChange.ChangeValue(this, "RemoveItem");

            // Set current frame to null
            if (NewFrame == MyCurrentFrame)
            {
                // A removed frame must not stay current, because hit testing and selection read
                // its visibility.
                MyCurrentFrame = null;
            }
        }

        /// <summary>
        /// Returns true if the frame collection has a frame with given time, if not using a timeline returns true only if time is zero
        /// </summary>
        /// <param name="Time"></param>
        /// <returns></returns>
        public bool HasFrame(int Time)
        {
            // Timeline on: linear search for an exact time. Timeline off: only time 0 can be
            // present, and only when the first frame holds it.
            if (UseTimeline)
            {
                for (int i = 0; i < MyFrames.Count; i++)
                {
                    if (MyFrames[i].Time == Time)
                    {
                        return true;
                    }
                }
            }
            else if (Time == 0)
            {
                if (MyFrames.Count > 0 && MyFrames[0].Time == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sorts the frame collection
        /// </summary>
        public void Sort()
        {
            // Bubble sort, repeated until a pass makes no swap. Only strictly greater times are
            // swapped, so frames with equal times keep their relative order.
            Frame TempHolder = null;
            bool HasChanged = false;
            bool HasOrderChanged = false;
            do
            {
                HasChanged = false;
                for (int i = 0; i < MyFrames.Count - 1; i++)
                {
                    // Example: times 10, 0, 5 become 0, 10, 5 and then 0, 5, 10 within the first
                    // pass; the second pass makes no swap and ends the loop.
                    if (MyFrames[i].Time > MyFrames[i + 1].Time)
                    {
                        TempHolder = MyFrames[i];
                        MyFrames[i] = MyFrames[i + 1];
                        MyFrames[i + 1] = TempHolder;
                        HasChanged = true;
                        HasOrderChanged = true;
                    }
                }
            }
            while (HasChanged);

            // LastTime is announced only when the order moved, since the last frame, and so
            // LastTime, can change only then.
            if (HasOrderChanged)
            {
                GlobalChange.ChangeValue(this, "LastTime");
            }
        }

        /// <summary>
        /// The frame collection count
        /// </summary>
        public int Count
        {
            get
            {
                return MyFrames.Count;
            }
        }

        /// <summary>
        /// Tests whether a point lies inside the quadrilateral of the four corner handles, which
        /// may be rotated. Returns false when the top-left and bottom-right handles compare equal,
        /// as for a box with no size.
        /// </summary>
        private bool PointInBox(int X, int Y)
        {
            if (MyGrabPoints[0, 0] == MyGrabPoints[2, 2])
            {
                return false;
            }

            int x1 = MyGrabPoints[0, 0].X;
            int y1 = MyGrabPoints[0, 0].Y;
            int x2 = MyGrabPoints[2, 0].X;
            int y2 = MyGrabPoints[2, 0].Y;

            int x3 = MyGrabPoints[2, 2].X;
            int y3 = MyGrabPoints[2, 2].Y;

            int x4 = MyGrabPoints[0, 2].X;
            int y4 = MyGrabPoints[0, 2].Y;

            int xx = X;
            int yy = Y;

            // Each d is the cross product of the vectors from the point to two consecutive
            // corners, and all four share a sign only when the point is on the same side of every
            // edge. For corners (0,0), (10,0), (10,10), (0,10), the point (5,5) gives 50 four
            // times (inside), while (15,5) gives d1 = 50 and d2 = -50 (outside). A point exactly
            // on an edge gives 0 there and counts as outside.
            int d1 = (x1 - xx) * (y2 - yy) - (x2 - xx) * (y1 - yy);
            int d2 = (x2 - xx) * (y3 - yy) - (x3 - xx) * (y2 - yy);
            int d3 = (x3 - xx) * (y4 - yy) - (x4 - xx) * (y3 - yy);
            int d4 = (x4 - xx) * (y1 - yy) - (x1 - xx) * (y4 - yy);

            return Math.Sign(d1) == Math.Sign(d2) && Math.Sign(d2) == Math.Sign(d3) && Math.Sign(d3) == Math.Sign(d4);
        }

        /// <summary>
        /// Gets the current grab point being hovered by the mouse or returns null
        /// </summary>
        public GrabDetails OnMouseMove(ISceneHolder MyMovie, Library Lib, bool Edit, int X, int Y)
        {
            // Because && binds tighter than ||, this returns null whenever there are no frames,
            // and in edit mode also when the sprite is locked or hidden.
            if (Edit && (Lock || Hidden) || MyFrames.Count == 0)
            {
                return null;
            }

            // Timeline mode hides by the current frame's Visible flag; a null current frame does
            // not block the test.
            if (UseTimeline)
            {
                if (MyCurrentFrame != null && !MyCurrentFrame.Visible)
                {
                    return null;
                }
            }
            else
            {
                // State mode prefers the runtime State's visibility and falls back to the current
                // frame.
                if (MyState != null)
                {
                    if (!MyState.Visible)
                    {
                        return null;
                    }
                }
                else if (MyCurrentFrame != null && !MyCurrentFrame.Visible)
                {
                    return null;
                }
            }

            // Handles react only in edit mode while some frame is selected. Every test uses strict
            // bounds of GrabRadius, so a handle at x = 100 reacts for X from 95 to 105.
            if (Edit && LocalChange.Get(MyMovie).SelectedFrame != null)
            {
                // The rotate handle is checked first, so it wins where it overlaps a resize
                // handle.
                if (CanRotate && !IsLine && X > MyRotatePoint.X - GrabRadius && X < MyRotatePoint.X + GrabRadius && Y > MyRotatePoint.Y - GrabRadius && Y < MyRotatePoint.Y + GrabRadius)
                {
                    return new GrabDetails(this, MyRotatePoint, GrabType.Rotate);
                }

                // The middle handle returns its own screen point with GrabType.Center, while the
                // loop below returns the [x, y] index as the point.
                if (X > MyGrabPoints[1, 1].X - GrabRadius && X < MyGrabPoints[1, 1].X + GrabRadius && Y > MyGrabPoints[1, 1].Y - GrabRadius && Y < MyGrabPoints[1, 1].Y + GrabRadius)
                {
                    return new GrabDetails(this, MyGrabPoints[1, 1], GrabType.Center);
                }

                // Scans column by column (x outer, y inner), so where handles overlap on a small
                // box the lower x wins, then the lower y.
                for (int x = 0; x < 3; x++)
                {
                    for (int y = 0; y < 3; y++)
                    {
                        if (!IsLine)
                        {
                            if (X > MyGrabPoints[x, y].X - GrabRadius && X < MyGrabPoints[x, y].X + GrabRadius && Y > MyGrabPoints[x, y].Y - GrabRadius && Y < MyGrabPoints[x, y].Y + GrabRadius)
                            {
                                return new GrabDetails(this, new HCPoint(x, y), MyGrabTypes[x, y]);
                            }
                        }
                        else if (IsLine && y == 1)
                        {
                            // A line uses only the middle row: x = 0 is the start and x = 2 the
                            // end, and the middle handle of a line has already been taken by the
                            // check above.
                            if (X > MyGrabPoints[x, y].X - GrabRadius && X < MyGrabPoints[x, y].X + GrabRadius && Y > MyGrabPoints[x, y].Y - GrabRadius && Y < MyGrabPoints[x, y].Y + GrabRadius)
                            {
                                if (x == 0)
                                {
                                    return new GrabDetails(this, new HCPoint(x, y), GrabType.StartLine);
                                }
                                else if (x == 2)
                                {
                                    return new GrabDetails(this, new HCPoint(x, y), GrabType.EndLine);
                                }
                            }
                        }
                    }
                }
            }

            // Body hit test: always in edit mode; otherwise only for interactive items, and then
            // only when the current frame or the State has opacity above zero.
            if (Edit || IsInteractive) {
                if (Edit || (MyCurrentFrame != null && MyCurrentFrame.Opacity > 0) || (MyState != null && MyState.Opacity > 0))
                {
                    // In player mode a nested timeline passes the test to that timeline's current
                    // scene, and its result, even null, is returned without testing this sprite's
                    // own box.
                    if (!Edit && IsTimeline)
                    {
                        ILibraryItem Item = Lib[ItemName];
                        if (Item != null && Item.Type == LibraryItemTypes.Timeline)
                        {
                            Timeline NextTimeline = (Timeline)Item;
                            if (NextTimeline.TimelineData != null && NextTimeline.TimelineData.CurrentScene != null)
                            {
                                GrabDetails Details = NextTimeline.TimelineData.CurrentScene.OnMouseMove(MyMovie, Lib, Edit, CurrentFrame, X, Y);
                                return Details;
                            }
                        }
                    }
                    else if (PointInBox(X, Y))
                    {
                        // Other items are hit anywhere inside the rotated box; the point in the
                        // result is a default HCPoint.
                        return new GrabDetails(this, new HCPoint(), GrabType.Over);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the frame that intersects the given box or returns null
        /// </summary>
        public Frame IsFrameInSelection(HCRectangle Box)
        {
            // Rubber-band selection. A hidden or missing current frame never matches; first, any
            // handle inside the selection box counts.
            if (MyCurrentFrame == null || !MyCurrentFrame.Visible)
            {
                return null;
            }

            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    if (Box.Contains(MyGrabPoints[x, y]))
                    {
                        return MyCurrentFrame;
                    }
                }
            }

            // Then the selection box is sampled every 20 pixels, which catches a selection drawn
            // wholly inside a large sprite. A box from Left 0 to Right 50 samples x = 0, 20 and
            // 40, and one narrower than 20 pixels tests a single column.
            for (int x = Box.Left; x <= Box.Right; x += 20)
            {
                for (int y = Box.Top; y <= Box.Bottom; y += 20)
                {
                    if (PointInBox(x, y))
                    {
                        return MyCurrentFrame;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the xml of the sprite
        /// </summary>
        public string ToXml()
        {
            // Builds the element with three tabs of indentation and CRLF line ends, then each
            // frame's own XML, then the closing tag.
            HCStringBuilder Response = new HCStringBuilder();
            Response.Append("\t\t\t<Sprite item=\"" + Tools.XmlEncode(ItemName) + "\"");
            // Optional attributes are written only when they differ from the reader's defaults:
            // usetimeline only when false, scriptid only when non-empty, lock and hidden only when
            // true.
            if (!UseTimeline)
            {
                // A bool concatenates as True or False, which Convert.ToBoolean in the XML
                // constructor reads back.
                Response.Append(" usetimeline=\"" + UseTimeline + "\"");
            }

            if (!string.IsNullOrEmpty(ScriptId))
            {
                Response.Append(" scriptid=\"" + Tools.XmlEncode(ScriptId) + "\"");
            }

            if (Lock)
            {
                Response.Append(" lock=\"" + Lock + "\"");
            }

            if (Hidden)
            {
                Response.Append(" hidden=\"" + Hidden + "\"");
            }

            Response.Append(">\r\n");

            for (int i = 0; i < MyFrames.Count; i++)
            {
                Response.Append(MyFrames[i].ToXml());
            }

            Response.Append("\t\t\t</Sprite>\r\n");
            return Response.ToString();
        }
        #endregion

        #region Draw Stuff

        /// <summary>
        /// True only when the render time equals the frame's start time exactly, so the placeholder
        /// rectangle for an invisible or empty item appears on its keyframe and not while the
        /// playhead sits between keyframes.
        /// </summary>
        public bool DrawHiddenVisible(Frame M, double Time)
        {
            return Time == M.Time;
        }

        /// <summary>
        /// Render the grab points
        /// </summary>
        public void RenderGrab(ISceneHolder MyMovie, HCGraphics Canvas, bool NewGrabbed)
        {
            // Draws the selection decorations of the selected sprite from the handle points of the
            // last edit render. NewGrabbed draws a lighter version, with no outline or rotate line
            // and smaller handles.
            if (MyFrames.Count > 0)
            {
                // When NewGrabbed, Offset shrinks each handle by 3 pixels per side (12 to 6
                // pixels). GrabOffset is the width of the colored rim around the white center: 2
                // normally and 1 when grabbed.
                int Offset = 0;
                int GrabOffset = 2;
                if (NewGrabbed)
                {
                    Offset = 3;
                    GrabOffset = 1;
                }

                // BoxDistance below is the squared diagonal, so the 1400 limit means a diagonal
                // under about 37.4 pixels: a 20 by 20 box gives 800 and is tiny, a 30 by 30 box
                // gives 1800 and is not. Tiny boxes skip the handle icons only when NewGrabbed.
                HCPoint Location00 = MyGrabPoints[0, 0];
                HCPoint Location22 = MyGrabPoints[2, 2];
                // Distance between diagonal points
                int BoxDistance = (Location00.X - Location22.X) * (Location00.X - Location22.X) + (Location00.Y - Location22.Y) * (Location00.Y - Location22.Y);
                // True if is too small to draw grab icons
                bool IsTinyBox = NewGrabbed && BoxDistance < 1400;
                // Handles become circles instead of squares when the editor's selected frame is a
                // transition.
                ITimelineFrame MyFrame = LocalChange.Get(MyMovie).SelectedFrame;
                bool TransitionFrame = MyFrame != null && MyFrame.Transition;

                // Draw outer box
                if (!IsLine && !NewGrabbed)
                {
                    // Each edge is stroked twice, first with the back pen and then with the
                    // foreground pen on top, giving a two-tone line.
                    Canvas.DrawLine(ArtColors.GrabBackPen, MyGrabPoints[0, 0].X, MyGrabPoints[0, 0].Y, MyGrabPoints[2, 0].X, MyGrabPoints[2, 0].Y);
                    Canvas.DrawLine(ArtColors.GrabPen, MyGrabPoints[0, 0].X, MyGrabPoints[0, 0].Y, MyGrabPoints[2, 0].X, MyGrabPoints[2, 0].Y);

                    Canvas.DrawLine(ArtColors.GrabBackPen, MyGrabPoints[0, 0].X, MyGrabPoints[0, 0].Y, MyGrabPoints[0, 2].X, MyGrabPoints[0, 2].Y);
                    Canvas.DrawLine(ArtColors.GrabPen, MyGrabPoints[0, 0].X, MyGrabPoints[0, 0].Y, MyGrabPoints[0, 2].X, MyGrabPoints[0, 2].Y);

                    Canvas.DrawLine(ArtColors.GrabBackPen, MyGrabPoints[2, 0].X, MyGrabPoints[2, 0].Y, MyGrabPoints[2, 2].X, MyGrabPoints[2, 2].Y);
                    Canvas.DrawLine(ArtColors.GrabPen, MyGrabPoints[2, 0].X, MyGrabPoints[2, 0].Y, MyGrabPoints[2, 2].X, MyGrabPoints[2, 2].Y);

                    Canvas.DrawLine(ArtColors.GrabBackPen, MyGrabPoints[0, 2].X, MyGrabPoints[0, 2].Y, MyGrabPoints[2, 2].X, MyGrabPoints[2, 2].Y);
                    Canvas.DrawLine(ArtColors.GrabPen, MyGrabPoints[0, 2].X, MyGrabPoints[0, 2].Y, MyGrabPoints[2, 2].X, MyGrabPoints[2, 2].Y);
                }

                HCRectangle BoxRect;
                // The rotate handle exists only for rotatable items that are not lines; its
                // connecting line from the middle-right handle is drawn only in the full (not
                // NewGrabbed) view.
                if (CanRotate && !IsLine)
                {
                    if (!NewGrabbed)
                    {
                        Canvas.DrawLine(ArtColors.GrabBackPen, MyGrabPoints[2, 1].X, MyGrabPoints[2, 1].Y, MyRotatePoint.X, MyRotatePoint.Y);
                        Canvas.DrawLine(ArtColors.GrabPen, MyGrabPoints[2, 1].X, MyGrabPoints[2, 1].Y, MyRotatePoint.X, MyRotatePoint.Y);
                    }

                    // Draw rotate top middle
                    if (!IsTinyBox)
                    {
                        // The diamond path runs top-middle to right-middle, then bottom-middle to
                        // left-middle of the handle square, and FillPath fills that four-point
                        // figure.
                        BoxRect = new HCRectangle(MyRotatePoint.X - GrabRadius + Offset, MyRotatePoint.Y - GrabRadius + Offset, GrabRadius + GrabRadius - Offset - Offset, GrabRadius + GrabRadius - Offset - Offset);
                        HCPath BackPath = new HCPath();
                        BackPath.AddLine(BoxRect.Left + BoxRect.Width / 2, BoxRect.Top, BoxRect.Right, BoxRect.Top + BoxRect.Height / 2);
                        BackPath.AddLine(BoxRect.Left + BoxRect.Width / 2, BoxRect.Bottom, BoxRect.Left, BoxRect.Top + BoxRect.Height / 2);
                        Canvas.FillPath(ArtColors.GrabBrush, BackPath);

                        // A white diamond inset by GrabOffset is laid over it, leaving a colored
                        // rim.
                        HCPath TopPath = new HCPath();
                        TopPath.AddLine(BoxRect.Left + BoxRect.Width / 2, BoxRect.Top + GrabOffset, BoxRect.Right - GrabOffset, BoxRect.Top + BoxRect.Height / 2);
                        TopPath.AddLine(BoxRect.Left + BoxRect.Width / 2, BoxRect.Bottom - GrabOffset, BoxRect.Left + GrabOffset, BoxRect.Top + BoxRect.Height / 2);
                        Canvas.FillPath(HCBrush.White, TopPath);
                    }
                }

                // Draw grab icons
                if (!IsTinyBox)
                {
                    // Lines draw only the middle row (start, middle, end); other items draw all
                    // nine handles.
                    foreach (HCPoint NextGrab in RenderGrabOrder)
                    {
                        if (!IsLine || NextGrab.Y == 1)
                        {
                            BoxRect = new HCRectangle(MyGrabPoints[NextGrab.X, NextGrab.Y].X - GrabRadius + Offset, MyGrabPoints[NextGrab.X, NextGrab.Y].Y - GrabRadius + Offset, GrabRadius + GrabRadius - Offset - Offset, GrabRadius + GrabRadius - Offset - Offset);
                            // The eight outer handles are squares, or circles on transition
                            // frames, each a colored shape with a white inset.
                            if (NextGrab.X != 1 || NextGrab.Y != 1)
                            {
                                if (TransitionFrame)
                                {
                                    Canvas.FillEllipse(ArtColors.GrabBrush, BoxRect.Left, BoxRect.Top, BoxRect.Width, BoxRect.Height);
                                    Canvas.FillEllipse(HCBrush.White, BoxRect.Left + GrabOffset, BoxRect.Top + GrabOffset, BoxRect.Width - GrabOffset * 2, BoxRect.Height - GrabOffset * 2);
                                }
                                else
                                {
                                    Canvas.FillRectangle(ArtColors.GrabBrush, BoxRect.Left, BoxRect.Top, BoxRect.Width, BoxRect.Height);
                                    Canvas.FillRectangle(HCBrush.White, BoxRect.Left + GrabOffset, BoxRect.Top + GrabOffset, BoxRect.Width - GrabOffset * 2, BoxRect.Height - GrabOffset * 2);
                                }
                            }
                            else
                            {
                                // The middle handle is a plus sign made of a horizontal and a
                                // vertical bar, each narrowed by half a GrabRadius. The bars are
                                // drawn first in the highlight color and then in the highlight
                                // text color, inset by GrabOffset.
                                Canvas.FillRectangle(ArtColors.HighlightBrush, BoxRect.Left + GrabRadius / 2 + Offset, BoxRect.Top + Offset, BoxRect.Width - GrabRadius - Offset - Offset, BoxRect.Height - Offset - Offset);
                                Canvas.FillRectangle(ArtColors.HighlightBrush, BoxRect.Left + Offset, BoxRect.Top + GrabRadius / 2 + Offset, BoxRect.Width - Offset - Offset, BoxRect.Height - GrabRadius - Offset - Offset);
                                Canvas.FillRectangle(ArtColors.HighlightTextBrush, BoxRect.Left + GrabRadius / 2 + Offset + GrabOffset, BoxRect.Top + Offset + GrabOffset, BoxRect.Width - GrabRadius - Offset - GrabOffset - GrabOffset - Offset, BoxRect.Height - Offset - Offset - GrabOffset - GrabOffset);
                                Canvas.FillRectangle(ArtColors.HighlightTextBrush, BoxRect.Left + Offset + GrabOffset, BoxRect.Top + GrabRadius / 2 + Offset + GrabOffset, BoxRect.Width - Offset - GrabOffset - GrabOffset - Offset, BoxRect.Height - GrabRadius - Offset - Offset - GrabOffset - GrabOffset);
                            }
                        }
                    }
                }

                // Draw curve
                if (HasCurve)
                {
                    // The curve end gets a plus-shaped marker, and the arc itself is drawn from
                    // the zoomed center and radius that GetCurve stored.
                    BoxRect = new HCRectangle(MyCurveEndPoint.X - GrabRadius + Offset, MyCurveEndPoint.Y - GrabRadius + Offset, GrabRadius + GrabRadius - Offset - Offset, GrabRadius + GrabRadius - Offset - Offset);
                    Canvas.DrawLine(ArtColors.GrabBackPen, BoxRect.Left + BoxRect.Width / 2, BoxRect.Top, BoxRect.Left + BoxRect.Width / 2, BoxRect.Bottom);
                    Canvas.DrawLine(ArtColors.GrabPen, BoxRect.Left + BoxRect.Width / 2, BoxRect.Top, BoxRect.Left + BoxRect.Width / 2, BoxRect.Bottom);

                    Canvas.DrawLine(ArtColors.GrabBackPen, BoxRect.Left, BoxRect.Top + BoxRect.Height / 2, BoxRect.Right, BoxRect.Top + BoxRect.Height / 2);
                    Canvas.DrawLine(ArtColors.GrabPen, BoxRect.Left, BoxRect.Top + BoxRect.Height / 2, BoxRect.Right, BoxRect.Top + BoxRect.Height / 2);

                    // The arc's bounding square is centered on CenterZoom with side 2 ×
                    // RadiusZoom; the start and sweep angles come straight from CurveDetails.
                    HCRectangle CurveBox = new HCRectangle((int)(MyCurveDetails.CenterZoom.X - MyCurveDetails.RadiusZoom), (int)(MyCurveDetails.CenterZoom.Y - MyCurveDetails.RadiusZoom), (int)(MyCurveDetails.RadiusZoom * 2), (int)(MyCurveDetails.RadiusZoom * 2));
                    Canvas.DrawArc(ArtColors.GrabBackPen, CurveBox, (float)MyCurveDetails.StartAngle, (float)MyCurveDetails.SweepAngle);
                    Canvas.DrawArc(ArtColors.GrabPen2, CurveBox, (float)MyCurveDetails.StartAngle, (float)MyCurveDetails.SweepAngle);
                }

                // Draw center point
                if (!IsTinyBox && !(MyCenterPoint.X == MyGrabPoints[1, 1].X && MyCenterPoint.Y == MyGrabPoints[1, 1].Y))
                {
                    // This cross is drawn at full size (no Offset), and only when the center point
                    // and the middle handle differ.
                    BoxRect = new HCRectangle(MyCenterPoint.X - GrabRadius, MyCenterPoint.Y - GrabRadius, GrabRadius + GrabRadius, GrabRadius + GrabRadius);
                    Canvas.DrawLine(ArtColors.GrabBackPen, BoxRect.Left + BoxRect.Width / 2, BoxRect.Top, BoxRect.Left + BoxRect.Width / 2, BoxRect.Bottom);
                    Canvas.DrawLine(ArtColors.GrabPen, BoxRect.Left + BoxRect.Width / 2, BoxRect.Top, BoxRect.Left + BoxRect.Width / 2, BoxRect.Bottom);

                    Canvas.DrawLine(ArtColors.GrabBackPen, BoxRect.Left, BoxRect.Top + BoxRect.Height / 2, BoxRect.Right, BoxRect.Top + BoxRect.Height / 2);
                    Canvas.DrawLine(ArtColors.GrabPen, BoxRect.Left, BoxRect.Top + BoxRect.Height / 2, BoxRect.Right, BoxRect.Top + BoxRect.Height / 2);
                }
            }
        }

        /// <summary>
        /// Render the grab points for a non selected item
        /// </summary>
        public void RenderOtherGrab(HCGraphics Canvas, bool NewGrabbed)
        {
            // Outline only, for sprites that are not the selected one; nothing is drawn while
            // NewGrabbed or for a sprite without frames.
            if (MyFrames.Count > 0 && !NewGrabbed)
            {
                Canvas.DrawLine(ArtColors.GrabBackPen, MyGrabPoints[0, 0].X, MyGrabPoints[0, 0].Y, MyGrabPoints[2, 0].X, MyGrabPoints[2, 0].Y);
                Canvas.DrawLine(ArtColors.GrabPen, MyGrabPoints[0, 0].X, MyGrabPoints[0, 0].Y, MyGrabPoints[2, 0].X, MyGrabPoints[2, 0].Y);

                Canvas.DrawLine(ArtColors.GrabBackPen, MyGrabPoints[0, 0].X, MyGrabPoints[0, 0].Y, MyGrabPoints[0, 2].X, MyGrabPoints[0, 2].Y);
                Canvas.DrawLine(ArtColors.GrabPen, MyGrabPoints[0, 0].X, MyGrabPoints[0, 0].Y, MyGrabPoints[0, 2].X, MyGrabPoints[0, 2].Y);

                Canvas.DrawLine(ArtColors.GrabBackPen, MyGrabPoints[2, 0].X, MyGrabPoints[2, 0].Y, MyGrabPoints[2, 2].X, MyGrabPoints[2, 2].Y);
                Canvas.DrawLine(ArtColors.GrabPen, MyGrabPoints[2, 0].X, MyGrabPoints[2, 0].Y, MyGrabPoints[2, 2].X, MyGrabPoints[2, 2].Y);

                Canvas.DrawLine(ArtColors.GrabBackPen, MyGrabPoints[0, 2].X, MyGrabPoints[0, 2].Y, MyGrabPoints[2, 2].X, MyGrabPoints[2, 2].Y);
                Canvas.DrawLine(ArtColors.GrabPen, MyGrabPoints[0, 2].X, MyGrabPoints[0, 2].Y, MyGrabPoints[2, 2].X, MyGrabPoints[2, 2].Y);
            }
        }

        /// <summary>
        /// Play sounds
        /// </summary>
        public string PlaySounds(int Time, Library Lib, Dictionary<string, AudioPlayer> Sounds)
        {
            // Drives sound items at playback time Time. It finds the frame in effect with the same
            // cached search as Render, and when Time is exactly that frame's start it plays, loops
            // or stops a player for the item. Returns an error message, or null when nothing
            // failed.
            if (MyFrames.Count > 0 && IsSound)
            {
                ILibraryItem Item = Lib[ItemName];
                if (Item != null)
                {
                    Frame NextFrame = null;
                    // The search starts from the cache: Index is the frame after the cached one,
                    // or the cached one itself when that is the last frame.
                    int Index = MyLastFrameIndex + 1;
                    if (Index >= MyFrames.Count)
                    {
                        Index = MyLastFrameIndex;
                    }

                    Frame LastFrame = null;
                    // LastFrame is the frame last in effect and NewFrame the one expected next;
                    // both are null only when the cached index points past the end, for example
                    // after frames were removed.
                    if (MyLastFrameIndex > -1 && MyLastFrameIndex < MyFrames.Count)
                    {
                        LastFrame = MyFrames[MyLastFrameIndex];
                    }

                    Frame NewFrame = null;
                    if (Index > -1 && Index < MyFrames.Count)
                    {
                        NewFrame = MyFrames[Index];
                    }

                    // Update index if we have gone back in time
                    if ((LastFrame != null && Time < LastFrame.Time) || (NewFrame != null && Time >= NewFrame.Time) || (LastFrame == null && NewFrame == null))
                    {
                        // Rescans when time moved before the last frame, reached the next frame,
                        // or the cache is unusable. The scan keeps the last frame whose Time is at
                        // most Time, stops at the first later one and relies on ascending order;
                        // it ends at -1 if Time precedes every frame. Example: frames at 0, 10, 20
                        // with cache 0 and Time 12 reach frame 10 and rescan to index 1; Time 15
                        // then neither goes back nor reaches 20, so index 1 is kept without a
                        // scan.
                        MyLastFrameIndex = -1;
                        for (int i = 0; i < MyFrames.Count; i++)
                        {
                            if (MyFrames[i].Time <= Time)
                            {
                                MyLastFrameIndex = i;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    if (MyLastFrameIndex > -1)
                    {
                        NextFrame = MyFrames[MyLastFrameIndex];
                    }

                    // The frame in effect becomes CurrentFrame even when no sound command fires.
                    if (NextFrame != null)
                    {
                        MyCurrentFrame = NextFrame;
                        // Sound commands fire only on the exact start time of a frame; the times
                        // in between just keep the current frame.
                        if (NextFrame.Time == Time)
                        {
                            AudioPlayer NewPlayer = null;
                            // Players are cached in Sounds by item name, so sprites sharing one
                            // sound item share one player.
                            if (Sounds.ContainsKey(ItemName))
                            {
                                NewPlayer = Sounds[ItemName];
                            }
                            else
                            {
                                // An embedded sound is built from the item's byte array. A player
                                // that reports an error returns its message and is not cached, so
                                // the next trigger tries again.
                                if (Item.Type == LibraryItemTypes.Sound)
                                {
                                    SoundItem NewSoundItem = (SoundItem)Item;
                                    byte[] TempMP3 = (byte[])NewSoundItem.Value;
                                    NewPlayer = new AudioPlayer(TempMP3);
                                    if (NewPlayer.HasError)
                                    {
                                        return NewPlayer.Error;
                                    }

                                    Sounds.Add(ItemName, NewPlayer);
                                }
                                else if (Item.Type == LibraryItemTypes.SoundLink)
                                {
                                    SoundItem NewSoundItem = (SoundItem)Item;
                                    // When MP3Url fails Tools.CheckStr, a player created without
                                    // data is cached, so later triggers reuse it instead of
                                    // looking again.
                                    if (!Tools.CheckStr(NewSoundItem.MP3Url))
                                    {
                                        NewPlayer = new AudioPlayer();
                                        Sounds.Add(ItemName, NewPlayer);
                                    }
                                    else
                                    {
                                        string Error = null;
                                        // HCCache.Get fetches the URL as an mp3 file and can
                                        // report a problem through Error even when it returns a
                                        // file.
                                        string TempFile = HCCache.Get(NewSoundItem.MP3Url, "mp3", ref Error);
                                        if (TempFile != null)
                                        {
                                            NewPlayer = new AudioPlayer(TempFile);
                                            if (NewPlayer.HasError)
                                            {
                                                return NewPlayer.Error;
                                            }

                                            // An Error with a file present is returned and the
                                            // player is not cached, so the next trigger loads it
                                            // again.
                                            if (Error != null)
                                            {
                                                return Error;
                                            }
                                            else
                                            {
                                                Sounds.Add(ItemName, NewPlayer);
                                            }
                                        }
                                        else
                                        {
                                            // No file at all: a localized download error message
                                            // is returned.
                                            return Lang.Get("ErrorSoundDownloading");
                                        }
                                    }
                                }
                            }

                            // The frame's flags choose the command: Play with Loop loops, Play
                            // alone plays once, and otherwise the player is stopped.
                            if (NextFrame.Play)
                            {
                                if (NextFrame.Loop)
                                {
                                    NewPlayer.PlayLoop();
                                }
                                else
                                {
                                    NewPlayer.Play();
                                }
                            }
                            else
                            {
                                NewPlayer.Stop();
                            }
                        }
                    }
                }
            }

            // Null when the sprite is not a sound, its item is missing, or nothing failed.
            return null;
        }

        /// <summary>
        /// Render the sprite
        /// </summary>
        public void Render(HCGraphics Canvas, HCRectangle Bounds, double Time, Library Lib, SpriteBounds SBounds, out bool HasObject, bool Edit)
        {
            // In edit mode a hidden sprite draws nothing and reports no control.
            if (Edit && Hidden)
            {
                HasObject = false;
                return;
            }

            // HasObject tells the caller that this item is shown by a platform control, which
            // RenderObjects positions, instead of being painted here.
            HasObject = false;
            if (MyFrames.Count > 0)
            {
                // The item is null for a name the library does not know; drawing then falls back
                // to the empty-image path.
                ILibraryItem Item = Lib[ItemName];
                Frame NextFrame = null;
                int Index = MyLastFrameIndex + 1;
                // Frame choice in priority order: the time-zero state frame when the timeline is
                // off; otherwise, when no runtime State is set, the frame in effect at Time
                // through the cached index. With a State but no state frame, NextFrame stays null
                // and the Draw methods read the State.
                Frame StateFrame = this.StateFrame;
                if (StateFrame != null)
                {
                    NextFrame = StateFrame;
                }
                else if (State == null)
                {
                    // Same cached search as PlaySounds, sharing MyLastFrameIndex; see there for a
                    // worked example.
                    if (Index >= MyFrames.Count)
                    {
                        Index = MyLastFrameIndex;
                    }

                    Frame LastFrame = null;
                    if (MyLastFrameIndex > -1 && MyLastFrameIndex < MyFrames.Count)
                    {
                        LastFrame = MyFrames[MyLastFrameIndex];
                    }

                    Frame NewFrame = null;
                    if (Index > -1 && Index < MyFrames.Count)
                    {
                        NewFrame = MyFrames[Index];
                    }

                    // Update index if we have gone back in time
                    if ((LastFrame != null && Time < LastFrame.Time) || (NewFrame != null && Time >= NewFrame.Time) || (LastFrame == null && NewFrame == null))
                    {
                        MyLastFrameIndex = -1;
                        for (int i = 0; i < MyFrames.Count; i++)
                        {
                            if (MyFrames[i].Time <= Time)
                            {
                                MyLastFrameIndex = i;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    if (MyLastFrameIndex > -1)
                    {
                        NextFrame = MyFrames[MyLastFrameIndex];
                    }
                }
                
                // Nothing in effect and no State: the sprite is not drawn and CurrentFrame is
                // cleared.
                if (NextFrame != null || State != null)
                {
                    Frame EndFrame = null;
                    // EndFrame is the frame being moved toward. A state frame and a plain frame
                    // end at themselves, which gives a zero span and no motion.
                    if (StateFrame != null)
                    {
                        MyCurrentFrame = StateFrame;
                        EndFrame = StateFrame;
                    }
                    else if (State == null)
                    {
                        MyCurrentFrame = NextFrame;
                        EndFrame = NextFrame;
                        // A transition frame moves toward the following frame; when it is the last
                        // frame, EndFrame stays itself and nothing animates.
                        if (NextFrame.Transition)
                        {
                            Index = MyLastFrameIndex + 1;
                            if (Index < MyFrames.Count)
                            {
                                EndFrame = MyFrames[Index];
                            }
                        }
                    }

                    // Dispatch by item type; Shape is tested by class before the Type comparisons.
                    if (Item == null)
                    {
                        // A missing item goes to DrawHCImage with no bitmap, which draws only the
                        // placeholder, and only in edit mode.
                        DrawHCImage(Canvas, null, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item is Shape)
                    {
                        DrawShape(Canvas, (Shape)Item, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.Image)
                    {
                        DrawHCImage(Canvas, (BitmapItem)Item, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.Timeline)
                    {
                        DrawTimeline(Canvas, (Timeline)Item, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.GIF)
                    {
                        DrawGIFImage(Canvas, (GIFItem)Item, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.Text)
                    {
                        DrawText(Canvas, (Text)Item, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.TextBox)
                    {
                        // Scrolling text boxes in player mode are left to a control; all other
                        // text boxes are drawn here.
                        if (Edit || !((TextBox)Item).Scroll)
                        {
                            DrawTextBox(Canvas, (TextBox)Item, NextFrame, EndFrame, Time, SBounds, null, Edit);
                        }
                        else
                        {
                            HasObject = true;
                        }
                    }
                    else if (Item.Type == LibraryItemTypes.InputMultilineText || Item.Type == LibraryItemTypes.InputText || Item.Type == LibraryItemTypes.InputPassword)
                    {
                        if (Edit)
                        {
                            DrawInputText(Canvas, (InputText)Item, NextFrame, EndFrame, Time, SBounds, null, Edit);
                        }
                        else
                        {
                            HasObject = true;
                        }
                    }
                    else if (Item.Type == LibraryItemTypes.InputSelect)
                    {
                        if (Edit)
                        {
                            DrawInputSelect(Canvas, (InputSelect)Item, NextFrame, EndFrame, Time, SBounds, null, Edit);
                        }
                        else
                        {
                            HasObject = true;
                        }
                    }
                    else if (Item.Type == LibraryItemTypes.InputCheckbox || Item.Type == LibraryItemTypes.InputOption)
                    {
                        if (Edit)
                        {
                            DrawInputCheckbox(Canvas, (InputCheckbox)Item, NextFrame, EndFrame, Time, SBounds, null, Edit);
                        }
                        else
                        {
                            HasObject = true;
                        }
                    }
                    else if (Item.Type == LibraryItemTypes.InputHidden)
                    {
                        if (Edit)
                        {
                            DrawInputHidden(Canvas, (InputHidden)Item, NextFrame, EndFrame, Time, SBounds, null, Edit);
                        }
                        else
                        {
                            HasObject = true;
                        }
                    }
                    else if (Item.Type == LibraryItemTypes.Link)
                    {
                        DrawLink(Canvas, (Link)Item, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.Line)
                    {
                        DrawLine(Canvas, (Line)Item, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.ImageViewer)
                    {
                        DrawImageViewer(Canvas, (ImageViewer)Item, Lib, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.HTML)
                    {
                        DrawHTML(Canvas, (HTMLItem)Item, Lib, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.ImageSequence)
                    {
                        DrawImageSequence(Canvas, (ImageSequence)Item, Lib, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.ImageGrid)
                    {
                        if (Edit)
                        {
                            DrawImageGrid(Canvas, (ImageGrid)Item, Lib, NextFrame, EndFrame, Time, SBounds, null, Edit);
                        }
                        else
                        {
                            HasObject = true;
                        }
                    }
                    else if (Item.Type == LibraryItemTypes.Video || Item.Type == LibraryItemTypes.YouTube || Item.Type == LibraryItemTypes.Page || Item.Type == LibraryItemTypes.Vimeo)
                    {
                        // Render never paints these types, in either mode; they are always
                        // reported through HasObject.
                        HasObject = true;
                    }
                    else if (Item.Type == LibraryItemTypes.Button || Item.Type == LibraryItemTypes.ToggleButton)
                    {
                        DrawButton(Canvas, (Button)Item, Lib, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.HotSpot)
                    {
                        DrawHotSpot(Canvas, (HotSpot)Item, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.Drawing)
                    {
                        DrawDrawing(Canvas, (Drawing)Item, Lib, NextFrame, EndFrame, Time, SBounds, Edit);
                    }
                }
                else
                {
                    // Nothing in effect: CurrentFrame is cleared, so IsFrameInSelection ignores
                    // the sprite.
                    MyCurrentFrame = null;
                }
            }
        }

        /// <summary>
        /// Render a sprite with youtube, video, page, image grid or button
        /// </summary>
        /// <param name="Canvas"></param>
        /// <param name="Bounds"></param>
        /// <param name="Time"></param>
        /// <param name="Lib"></param>
        /// <param name="SBounds"></param>
        /// <param name="ControlItems"></param>
        /// <param name="Edit"></param>
        public void RenderObjects(HCGraphics Canvas, HCRectangle Bounds, double Time, Library Lib, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            // Companion to Render for items shown by platform controls: video, YouTube, Vimeo,
            // pages, text boxes, input fields and image grids. It finds the frame the same way and
            // passes ControlItems, so each Draw method can place or hide this sprite's control.
            if (MyFrames.Count > 0)
            {
                ILibraryItem Item = Lib[ItemName];
                Frame NextFrame = null;
                int Index = MyLastFrameIndex + 1;
                if (Index >= MyFrames.Count)
                {
                    Index = MyLastFrameIndex;
                }

                Frame LastFrame = null;
                if (MyLastFrameIndex > -1 && MyLastFrameIndex < MyFrames.Count)
                {
                    LastFrame = MyFrames[MyLastFrameIndex];
                }

                Frame NewFrame = null;
                if (Index > -1 && Index < MyFrames.Count)
                {
                    NewFrame = MyFrames[Index];
                }

                // Update index if we have gone back in time
                if ((LastFrame != null && Time < LastFrame.Time) || (NewFrame != null && Time >= NewFrame.Time) || (LastFrame == null && NewFrame == null))
                {
                    // Unlike Render, the timed search runs even when a state frame or a State
                    // exists; a state frame then overrides its result.
                    MyLastFrameIndex = -1;
                    for (int i = 0; i < MyFrames.Count; i++)
                    {
                        if (MyFrames[i].Time <= Time)
                        {
                            MyLastFrameIndex = i;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (MyLastFrameIndex > -1)
                {
                    NextFrame = MyFrames[MyLastFrameIndex];
                }

                // The state frame wins over the timed frame found above.
                Frame StateFrame = this.StateFrame;
                if (StateFrame != null)
                {
                    NextFrame = StateFrame;
                }

                // CurrentFrame takes NextFrame here even under a State, where it may be null.
                if (NextFrame != null || State != null)
                {
                    MyCurrentFrame = NextFrame;
                    Frame EndFrame = NextFrame;
                    // Only a plain timeline frame that is a transition moves toward the following
                    // frame.
                    if (StateFrame == null && State == null && NextFrame.Transition)
                    {
                        Index = MyLastFrameIndex + 1;
                        if (Index < MyFrames.Count)
                        {
                            EndFrame = MyFrames[Index];
                        }
                    }

                    // An unknown item name leaves any control as it was.
                    if (Item == null)
                    {
                    }
                    else if (Item.Type == LibraryItemTypes.YouTube)
                    {
                        DrawYouTube(Canvas, (YouTube)Item, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.Video)
                    {
                        DrawVideo(Canvas, (Video)Item, Lib, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.Page)
                    {
                        DrawPage(Canvas, (Page)Item, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.Vimeo)
                    {
                        DrawVimeo(Canvas, (Vimeo)Item, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.TextBox)
                    {
                        DrawTextBox(Canvas, (TextBox)Item, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.InputMultilineText || Item.Type == LibraryItemTypes.InputText || Item.Type == LibraryItemTypes.InputPassword)
                    {
                        DrawInputText(Canvas, (InputText)Item, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.InputSelect)
                    {
                        DrawInputSelect(Canvas, (InputSelect)Item, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.InputCheckbox || Item.Type == LibraryItemTypes.InputOption)
                    {
                        DrawInputCheckbox(Canvas, (InputCheckbox)Item, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.InputHidden)
                    {
                        DrawInputHidden(Canvas, (InputHidden)Item, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                    else if (Item.Type == LibraryItemTypes.ImageGrid)
                    {
                        DrawImageGrid(Canvas, (ImageGrid)Item, Lib, NextFrame, EndFrame, Time, SBounds, ControlItems, Edit);
                    }
                }
                else
                {
                    // IF we have any controls change there visiblitity to false
                    if (ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        // With no frame in effect, this sprite's control is hidden so it does not
                        // stay on screen.
                        ControlItems[this].Visible = false;
                    }

                    MyCurrentFrame = null;
                }
            }
        }

        /// <summary>
        /// Decides whether the motion from M to End follows an arc. That needs a transition with a
        /// non-zero Curve, a following frame, timeline mode and a real change of position;
        /// otherwise HasCurve is cleared and GetTransition2 moves in a straight line.
        /// </summary>
        private void GetCurve(Frame M, Frame End, int BLeft, int BTop, double ZoomX, double ZoomY, bool Edit)
        {
            if ((M.Transition && (double)M.Curve != 0) && End != null && UseTimeline)
            {
                if (M.X != End.X || M.Y != End.Y)
                {
                    // The end point is converted to screen pixels with the same origin and zoom as
                    // the box, for RenderGrab's marker.
                    float EndX = (float)(BLeft + ZoomX * End.X);
                    float EndY = (float)(BTop + ZoomY * End.Y);
                    MyCurveEndPoint = new HCPoint((int)EndX, (int)EndY);
                    // CurveDetails works in frame units, because GetTransition2 replaces X and Y
                    // with points on this arc before GetBox2 applies the zoom.
                    MyCurveDetails = CurveDetails.GetCurve(M.X, M.Y, End.X, End.Y, (double)M.Curve);
                    MyCurveDetails.CenterZoom = new HCPointD(BLeft + ZoomX * MyCurveDetails.Center.X, BTop + ZoomY * MyCurveDetails.Center.Y);
                    // The drawing radius is scaled by ZoomY alone.
                    MyCurveDetails.RadiusZoom = MyCurveDetails.Radius * ZoomY;
                    HasCurve = true;
                    return;
                }
            }

            HasCurve = false;
        }

        /// <summary>
        /// Draws the placeholder rectangle for an item that is invisible, empty or nearly
        /// transparent, so it can still be seen in the editor; skipped while the parent layer is
        /// locked.
        /// </summary>
        private void DrawEmpyGrab(HCGraphics Canvas, HCRectangle Box)
        {
            if (!Parent.Lock)
            {
                Canvas.DrawRectangle(ArtColors.GrabBackPen, Box);
                Canvas.DrawRectangle(ArtColors.GrabHiddenPen, Box);
            }
        }

        #region Timeline Drawing
        /// <summary>
        /// Returns the location of the centre grab point
        /// </summary>
        public HCPoint CenterGrab
        {
            get
            {
                // Middle handle position from the last edit render.
                return MyGrabPoints[1, 1];
            }
        }

        /// <summary>
        /// Returns the angle at fraction SpanPos of a turn from StartAngle to EndAngle, plus
        /// RotationCount full turns. GO = true means increasing angles and false decreasing ones.
        /// </summary>
        public static double GetTransitionAngle(double StartAngle, double EndAngle, int RotationCount, RotationDirection RotateDir, double SpanPos)
        {
            double HANGLE = 0;
            double HANGLE2 = 0;
            bool GO = false;
            // Full turns are added in the chosen direction: 2 turns add 720 degrees of travel.
            int RotationInDeg = RotationCount * 360;
            double NewAngle = StartAngle;
            switch (RotateDir)
            {
                // Clockwise always increases; a direction value not listed in this switch leaves
                // GO false, so the angle decreases.
                case RotationDirection.Clockwise:
                    GO = true;
                    break;
                // Shortest picks the direction with less travel. From 350 to 10 the direct travel
                // is 340 and the wrapped one 20, so it increases: EndAngle becomes 370 and the
                // result is 350 + 20 × SpanPos, which is 360 halfway.
                case RotationDirection.Shortest:
                    // Here HANGLE is the increasing travel and HANGLE2 the decreasing one, 360
                    // minus the difference; a tie, such as 0 to 180, goes the decreasing way.
                    if (EndAngle > StartAngle)
                    {
                        HANGLE = EndAngle - StartAngle;
                        HANGLE2 = StartAngle - (EndAngle - 360);
                        GO = HANGLE < HANGLE2;
                    }
                    else
                    {
                        // With EndAngle at or below StartAngle, HANGLE is the decreasing travel
                        // and HANGLE2 the increasing one. Equal angles give 0 against 360 and stay
                        // put unless turns are added.
                        HANGLE = StartAngle - EndAngle;
                        HANGLE2 = EndAngle - (StartAngle - 360);
                        GO = HANGLE > HANGLE2;
                    }

                    break;
                // Longest chooses the opposite direction to Shortest; ties again go the decreasing
                // way.
                case RotationDirection.Longest:
                    if (EndAngle > StartAngle)
                    {
                        HANGLE = EndAngle - StartAngle;
                        HANGLE2 = StartAngle - (EndAngle - 360);
                        GO = HANGLE > HANGLE2;
                    }
                    else
                    {
                        HANGLE = StartAngle - EndAngle;
                        HANGLE2 = EndAngle - (StartAngle - 360);
                        GO = HANGLE < HANGLE2;
                    }

                    break;
            }

            // Increasing: EndAngle is raised by 360 when below StartAngle, so the travel is
            // positive. Decreasing: it is lowered by 360 when above, so the travel is negative.
            if (GO)
            {
                if (EndAngle < StartAngle)
                {
                    EndAngle = EndAngle + 360;
                }

                // Example: 0 to 90 clockwise with one turn gives 0 + 450 × SpanPos, ending at 450.
                NewAngle = NewAngle + (EndAngle + RotationInDeg - StartAngle) * SpanPos;
            }
            else
            {
                if (EndAngle > StartAngle)
                {
                    EndAngle = EndAngle - 360;
                }

                // Example: 0 to 90 decreasing with no turns lowers EndAngle to -270, so the result
                // runs from 0 down to -270.
                NewAngle = NewAngle + (EndAngle - RotationInDeg - StartAngle) * SpanPos;
            }

            return NewAngle;
        }

        /// <summary>
        /// Undo entry point: inserts a frame at Index and selects it in the editor. Index may equal
        /// Count to append; any other out-of-range index is ignored silently, and the list is not
        /// re-sorted.
        /// </summary>
        public void AddItem(int Index, object NewItem)
        {
            if (Index <= MyFrames.Count && Index >= 0)
            {
                ISceneHolder MyMovie = FindMovie();
                MyFrames.Insert(Index, (Frame)NewItem);
                LocalChange.Get(MyMovie).SelectedFrame = (Frame)NewItem;
                GlobalChange.ChangeValue(this, "AddItem");
            }
        }

        /// <summary>
        /// Removes the first entry that is the same object (reference comparison), raises
        /// RemoveItem and clears CurrentFrame if it was that frame; does nothing when the frame is
        /// not found.
        /// </summary>
        public void RemoveItem(object NewItem)
        {
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (MyFrames[i] == NewItem)
                {
                    MyFrames.RemoveAt(i);
                    GlobalChange.ChangeValue(this, "RemoveItem");
                    if (NewItem == MyCurrentFrame)
                    {
                        MyCurrentFrame = null;
                    }

                    break;
                }
            }
        }

        #endregion

        #region ImageGrid
        /// <summary>
        /// Image grid: a non-rotatable box with fill, border and a grid of images. In edit mode, or
        /// without a control map, it is painted here; in player mode with controls its
        /// ImageGridViewer is placed and shown instead.
        /// </summary>
        private void DrawImageGrid(HCGraphics Canvas, ImageGrid NewImageGrid, Library Lib, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            // Every Draw method computes its values this way. GetFrameDetails overwrites position,
            // size, angle, opacity and visibility; the zero skew and SpanPos defaults survive only
            // when skew is not allowed or there is no span.
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewImageGrid.AllowSkew, ref SpanPos, Edit);
            // Saved before GetBox2, which pushes skew and rotation onto the canvas; the matching
            // RestoreState at the end removes them before the next sprite draws.
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewImageGrid.RotateDivision, SkewX, SkewY);

            // Invisible, fully transparent or missing items are not painted. In edit mode the
            // placeholder shows on the keyframe; in player mode the control, if any, is hidden.
            if (!Visible || Opacity <= 0 || NewImageGrid == null || Box.Width + 2 == 0 || Box.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ControlItems[this].Visible = false;
                    }
                }
            }
            else
            {
                // Painting path: in the editor, or whenever no control map is given.
                if (Edit || ControlItems == null)
                {
                    HCRectangle InnerBox = Box;
                    int HalfPen = 0;
                    if (NewImageGrid.BorderType != BorderTypes.None)
                    {
                        // The border is stroked on a box inset by half its zoomed width so the
                        // stroke stays inside the sprite; with BorderWidth 4 at ZoomY 1, a 100 by
                        // 50 box becomes 96 by 46.
                        HalfPen = (int)Math.Round(SBounds.ZoomY * NewImageGrid.BorderWidth * 0.5);
                        InnerBox = new HCRectangle(InnerBox.Left + HalfPen, InnerBox.Top + HalfPen, InnerBox.Width - HalfPen - HalfPen, InnerBox.Height - HalfPen - HalfPen);
                    }

                    // The top edge and the reversed bottom edge, closed by CloseAllFigures, form
                    // the rectangle; any rotation comes from the canvas transform.
                    HCPath OuterPath = new HCPath();
                    OuterPath.AddLine(InnerBox.Left, InnerBox.Top, InnerBox.Right, InnerBox.Top);
                    OuterPath.AddLine(InnerBox.Right, InnerBox.Bottom, InnerBox.Left, InnerBox.Bottom);
                    OuterPath.CloseAllFigures();

                    if (NewImageGrid.FillType != BasicFillTypes.None)
                    {
                        HCBrush NewBrush = null;
                        if (NewImageGrid.FillType == BasicFillTypes.Solid)
                        {
                            NewBrush = new HCBrush(NewImageGrid.Color);
                        }

                        Canvas.FillPath(NewBrush, OuterPath);
                        NewBrush.Dispose();
                    }

                    if (NewImageGrid.BorderType != BorderTypes.None)
                    {
                        HCPen BoxPen = new HCPen(NewImageGrid.BorderColor, (float)SBounds.ZoomY * NewImageGrid.BorderWidth);
                        BoxPen.DashStyle = NewImageGrid.BorderType;
                        Canvas.DrawPath(BoxPen, OuterPath);
                        BoxPen.Dispose();
                        // After stroking, the box shrinks by the same half width again, so images
                        // start inside the border: 92 by 42 in the example above.
                        InnerBox = new HCRectangle(InnerBox.Left + HalfPen, InnerBox.Top + HalfPen, InnerBox.Width - HalfPen - HalfPen, InnerBox.Height - HalfPen - HalfPen);
                    }

                    if (NewImageGrid.ImageList.Count > 0)
                    {
                        // Image sizes, spacing and padding all scale with ZoomY.
                        DrawGridImage(Canvas, NewImageGrid, Lib, InnerBox, SBounds.ZoomY, Opacity, Edit);
                    }

                    if (Edit)
                    {
                        // Edit-mode placeholder when the grid would be hard to see: under 10
                        // percent opacity, or with neither fill nor border.
                        if (Opacity < 10 || (NewImageGrid.FillType == BasicFillTypes.None && NewImageGrid.BorderType == BorderTypes.None))
                        {
                            if (DrawHiddenVisible(M, Time))
                            {
                                DrawEmpyGrab(Canvas, Box);
                            }
                        }
                    }
                }
                else
                {
                    // Player mode: the control receives the zoom and the unrotated box, and is
                    // switched visible on each render.
                    if (ControlItems.ContainsKey(this))
                    {
                        ImageGridViewer NewControl = (ImageGridViewer)ControlItems[this];
                        NewControl.ZoomY = SBounds.ZoomY;
                        NewControl.Bounds = Box;
                        NewControl.Visible = true;
                    }
                }
            }

            // The flag passed is true, so handles are computed in both modes.
            GetGrabs2(Canvas, M, Angle, NewImageGrid.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Lays out image grid entries inside Box. It shrinks the box by 1 plus the zoomed padding,
        /// reserves a strip for the scroll bar of scrolling layouts, clips, then places the items
        /// in order.
        /// </summary>
        public static void DrawGridImage(HCGraphics Canvas, ImageGrid NewImageGrid, Library Lib, HCRectangle Box, double ZoomY, double Opacity, bool Edit)
        {
            // Padding scales with ZoomY and is rounded: 5 at zoom 1.5 gives 8.
            int Padding = (int)Math.Round(NewImageGrid.Padding * ZoomY);

            HCRectangle OuterBox = Box;
            Box = new HCRectangle(Box.Left + 1 + Padding, Box.Top + 1 + Padding, Box.Width - 1 - Padding - Padding, Box.Height - 1 - Padding - Padding);

            // Vertical scroll reserves a strip Tools.VScrollWidth wide on the right, horizontal
            // scroll one of the same size at the bottom; the strip is painted and removed from the
            // layout area.
            if (NewImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
            {
                int ScrollWidth = Tools.VScrollWidth;
                Canvas.FillFlatRectangle(HCBrush.DarkerGray, Box.Right - ScrollWidth, Box.Top, ScrollWidth, Box.Height);
                Box = new HCRectangle(Box.Left, Box.Top, Box.Width - ScrollWidth, Box.Height);
            }
            else if (NewImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll)
            {
                int ScrollHeight = Tools.VScrollWidth;
                Canvas.FillFlatRectangle(HCBrush.DarkerGray, Box.Left, Box.Bottom - ScrollHeight, Box.Width, ScrollHeight);
                Box = new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height - ScrollHeight);
            }

            // Make sure width and height are above 0
            if (Box.Width < 0)
            {
                Box.Width = 0;
            }

            if (Box.Height < 0)
            {
                Box.Height = 0;
            }


            ImageList NewList = NewImageGrid.ImageList;

            Canvas.SaveState();
            Canvas.ClipRectangle(Box);

            if (NewList.Count > 0)
            {
                int CurrentX = Box.Left;
                int CurrentY = Box.Top;
                HCRectangle ImageBox;
                int ItemWidth = (int)Math.Round(NewImageGrid.ImageWidth * ZoomY);
                int ItemHeight = (int)Math.Round(NewImageGrid.ImageHeight * ZoomY);
                int Spacing = (int)Math.Round(NewImageGrid.ImageSpacing * ZoomY);
                HCImage NextImage;
                // Every entry advances the position, but only entries whose cell intersects the
                // visible area are loaded and drawn.
                for (int Index = 0; Index < NewList.Count; Index++)
                {
                    ImageBox = new HCRectangle(CurrentX, CurrentY, ItemWidth, ItemHeight);
                    if (ImageBox.IntersectsWith(Box))
                    {
                        NextImage = GetImage(NewImageGrid, Lib, Index);

                        Canvas.SaveState();
                        Canvas.ClipRectangle(OuterBox, GraphicsClipTypes.Intersect);
                        DrawImage(Canvas, NextImage, ImageBox, NewImageGrid.ImageScale, 1f);
                        Canvas.RestoreState();
                    }

                    // Row layouts (Horizontal, VerticalScroll) move right and wrap when the next
                    // cell would pass the right edge. With a 100-pixel area, 30-pixel items and
                    // spacing 5, cells start at 0, 35 and 70, and the fourth starts a new row.
                    if (NewImageGrid.ArrangeType == GridArrangeTypes.Horizontal || NewImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
                    {
                        CurrentX = CurrentX + ItemWidth + Spacing;
                        if (CurrentX > Box.Right - ItemWidth)
                        {
                            CurrentX = Box.Left;
                            CurrentY = CurrentY + ItemHeight + Spacing;
                        }
                    }
                    else
                    {
                        // All other layouts fill columns top to bottom and wrap to the next column
                        // the same way.
                        CurrentY = CurrentY + ItemHeight + Spacing;
                        if (CurrentY > Box.Bottom - ItemHeight)
                        {
                            CurrentY = Box.Top;
                            CurrentX = CurrentX + ItemWidth + Spacing;
                        }
                    }
                }
            }

            Canvas.RestoreState();
        }

        /// <summary>
        /// Resolves grid entry Index to an image. A URL that passes Tools.CheckStr goes through
        /// ImageCache with CacheTypes.Forever; otherwise the entry's Name must be a library Image
        /// item with a value. Anything else gives null, which DrawImage skips.
        /// </summary>
        public static HCImage GetImage(ImageGrid NewImageGrid, Library Lib, int Index)
        {
            ImageListItem CacheItem = NewImageGrid.ImageList[Index];
            string Url = CacheItem.Url;
            if (Tools.CheckStr(Url))
            {
                return ImageCache.GetImage(Url, CacheTypes.Forever);
            }
            else
            {
                ImageListItem ItemCacheItem = NewImageGrid.ImageList[Index];
                string ItemName = ItemCacheItem.Name;
                ILibraryItem FoundItem = Lib[ItemName];
                if (FoundItem != null && FoundItem.Type == LibraryItemTypes.Image)
                {
                    BitmapItem SelectedItem = (BitmapItem)FoundItem;
                    if (SelectedItem.Value != null)
                    {
                        return (HCImage)SelectedItem.Value;
                    }
                }

                return null;
            }
        }
        #endregion

        #region ImageSequence Functions
        /// <summary>
        /// Image sequence: shows one image of the list, chosen by this sprite's view state, with no
        /// fill or border; marked interactive so player hit testing reaches it.
        /// </summary>
        private void DrawImageSequence(HCGraphics Canvas, ImageSequence NewImageSequence, Library Lib, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            IsInteractive = true;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewImageSequence.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewImageSequence.RotateDivision, SkewX, SkewY);

            // Opacity is not part of this test and the image is drawn at full strength; opacity
            // only decides the edit placeholder below.
            if (!Visible || NewImageSequence == null || Box.Width + 2 == 0 || Box.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                if (NewImageSequence.ImageList.Count > 0)
                {
                    DrawSequenceImage(Canvas, NewImageSequence, Lib, Box, Edit);
                }

                if (Edit)
                {
                    // Edit placeholder when nearly transparent or when the list is empty.
                    if (Opacity < 10 || NewImageSequence.ImageList.Count == 0)
                    {
                        if (DrawHiddenVisible(M, Time))
                        {
                            DrawEmpyGrab(Canvas, Box);
                        }
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, NewImageSequence.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Draws the sequence's current image inside a box inset by one pixel, clipped to the
        /// original box.
        /// </summary>
        private void DrawSequenceImage(HCGraphics Canvas, ImageSequence NewImageSequence, Library Lib, HCRectangle Box, bool Edit)
        {
            HCRectangle OriginalBox = Box;
            Box = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Width - 1, Box.Height - 1);

            // Make sure width and height are above 0
            if (Box.Width < 0)
            {
                Box.Width = 0;
            }

            if (Box.Height < 0)
            {
                Box.Height = 0;
            }

            ImageList NewList = NewImageSequence.ImageList;

            if (NewList.Count > 0)
            {
                // The item keeps separate view state per sprite, looked up by this sprite.
                ImageViewerState ViewState = NewImageSequence.GetIdDetails(this);
                // An index past the end, for example after the list shrank, is reset to the first
                // image and stored back.
                if (ViewState.CurrentImage >= NewList.Count)
                {
                    ViewState.CurrentImage = 0;
                }

                HCImage CurrentImage = GetImage(NewImageSequence, Lib, ViewState.CurrentImage);

                Canvas.SaveState();
                Canvas.ClipRectangle(OriginalBox);
                DrawImage(Canvas, CurrentImage, Box, NewImageSequence.ImageScale, 1f);
                Canvas.RestoreState();
            }
        }

        /// <summary>
        /// Same resolution as the ImageGrid overload, for ImageSequence entries.
        /// </summary>
        private static HCImage GetImage(ImageSequence NewImageSequence, Library Lib, int Index)
        {
            ImageListItem CacheItem = NewImageSequence.ImageList[Index];
            string Url = CacheItem.Url;
            if (Tools.CheckStr(Url))
            {
                return ImageCache.GetImage(Url, CacheTypes.Forever);
            }
            else
            {
                ImageListItem ItemCacheItem = NewImageSequence.ImageList[Index];
                string ItemName = ItemCacheItem.Name;
                ILibraryItem FoundItem = Lib[ItemName];
                if (FoundItem != null && FoundItem.Type == LibraryItemTypes.Image)
                {
                    BitmapItem SelectedItem = (BitmapItem)FoundItem;
                    if (SelectedItem.Value != null)
                    {
                        return (HCImage)SelectedItem.Value;
                    }
                }

                return null;
            }
        }
        #endregion

        #region ImageViewer Functions
        /// <summary>
        /// Image viewer: fill and border like a shape, then the current image, with transitions
        /// between images.
        /// </summary>
        private void DrawImageViewer(HCGraphics Canvas, ImageViewer NewImageViewer, Library Lib, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            IsInteractive = true;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewImageViewer.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewImageViewer.RotateDivision, SkewX, SkewY);

            if (!Visible || NewImageViewer == null || Box.Width + 2 == 0 || Box.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                HCPath OuterPath = new HCPath();
                OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                OuterPath.CloseAllFigures();

                if (NewImageViewer.FillType != BasicFillTypes.None)
                {
                    HCBrush NewBrush = null;
                    if (NewImageViewer.FillType == BasicFillTypes.Solid)
                    {
                        // Tools.GetArgbPart receives the opacity percentage and the factor 2.55,
                        // and 100 × 2.55 = 255.
                        NewBrush = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), NewImageViewer.Color));
                    }

                    Canvas.FillPath(NewBrush, OuterPath);
                    NewBrush.Dispose();
                }

                if (NewImageViewer.BorderType != BorderTypes.None)
                {
                    HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity, 2.55), NewImageViewer.BorderColor), (float)SBounds.ZoomY * NewImageViewer.BorderWidth);
                    BoxPen.DashStyle = NewImageViewer.BorderType;
                    Canvas.DrawPath(BoxPen, OuterPath);
                    BoxPen.Dispose();
                }

                if (NewImageViewer.ImageList.Count > 0)
                {
                    // The viewer image itself ignores sprite opacity; only the fill and border
                    // fade.
                    DrawViewerImage(Canvas, this, NewImageViewer, Lib, Box, Edit);
                }

                if (Edit)
                {
                    if (Opacity < 10 || (NewImageViewer.FillType == BasicFillTypes.None && NewImageViewer.BorderType == BorderTypes.None))
                    {
                        if (DrawHiddenVisible(M, Time))
                        {
                            DrawEmpyGrab(Canvas, Box);
                        }
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, NewImageViewer.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Draws the viewer's current image, or both the old and the new one during a transition,
        /// inside Box less padding. Padding is in unzoomed units and grows by half the border width
        /// when a border is shown: padding 4 with a 3-pixel border gives 5.
        /// </summary>
        public static void DrawViewerImage(HCGraphics Canvas, Sprite OwnerSprite, ImageViewer NewImageViewer, Library Lib, HCRectangle Box, bool Edit)
        {
            int Padding = NewImageViewer.Padding;
            if (NewImageViewer.BorderWidth > 0 && NewImageViewer.BorderType != BorderTypes.None)
            {
                Padding = Padding + NewImageViewer.BorderWidth / 2;
            }

            HCRectangle OuterBox = Box;
            // The inner box starts one pixel in and loses the padding on both sides: 100 wide with
            // padding 5 gives 89.
            Box = new HCRectangle(Box.Left + 1 + Padding, Box.Top + 1 + Padding, Box.Width - Padding - Padding - 1, Box.Height - Padding - Padding - 1);

            // Make sure width and height are above 0
            if (Box.Width < 0)
            {
                Box.Width = 0;
            }

            if (Box.Height < 0)
            {
                Box.Height = 0;
            }

            ImageList NewList = NewImageViewer.ImageList;

            if (NewList.Count > 0)
            {
                // View state is kept per owner sprite; it holds the current and last image index,
                // the transition phase and its elapsed time.
                ImageViewerState ViewState = NewImageViewer.GetIdDetails(OwnerSprite);

                if (ViewState.CurrentImage >= NewList.Count)
                {
                    ViewState.CurrentImage = 0;
                }

                HCImage CurrentImage = GetImage(NewImageViewer, Lib, ViewState.CurrentImage);
                HCImage OldImage = null;
                // The old image is needed only during a transition. An out-of-range last index
                // becomes -1, which leaves OldImage null, and DrawImage then skips it.
                if (ViewState.CurrentState == ImageViewState.Transition)
                {
                    if (ViewState.LastImage >= NewList.Count)
                    {
                        ViewState.LastImage = -1;
                    }

                    if (ViewState.LastImage >= 0)
                    {
                        OldImage = GetImage(NewImageViewer, Lib, ViewState.LastImage);
                    }
                }

                Canvas.SaveState();
                Canvas.ClipRectangle(OuterBox);

                // Edit mode shows the current image alone, even in the middle of a transition.
                if (ViewState.CurrentState == ImageViewState.Transition && !Edit)
                {
                    // Multi is the completed fraction of the transition, from 0 to 1, passed
                    // through the easing function unless the easing is linear; halfway through the
                    // transition it is 0.5 before easing.
                    float Multi = (float)(ViewState.CurrentStateTime / NewImageViewer.TransitionLength);
                    if (NewImageViewer.EasingType != EasingTypes.EaseLinear)
                    {
                        Multi = (float)EasingFunctions.Calculate(NewImageViewer.EasingType, Multi, (int)NewImageViewer.EasingStrength);
                    }

                    switch (NewImageViewer.ImageTransition)
                    {
                        // Fade draws the new image at Multi strength and the old one over it at 1
                        // - Multi.
                        case ImageViewTransition.Fade:
                            DrawImage(Canvas, CurrentImage, Box, NewImageViewer.ImageScale, Multi);
                            float StopFade = 1f - Multi;
                            DrawImage(Canvas, OldImage, Box, NewImageViewer.ImageScale, StopFade);
                            break;
                        // SlideOver keeps the old image still and slides the new one over it.
                        // GetSlideBox places the box one outer size away at 0, in place at 1 and
                        // one size beyond at 2, so moving next enters from the start side (0 to 1)
                        // and moving back from the far side (2 down to 1).
                        case ImageViewTransition.SlideOver:
                            if (ViewState.MoveNext)
                            {
                                DrawImage(Canvas, OldImage, Box, NewImageViewer.ImageScale, 1f);
                                DrawImage(Canvas, CurrentImage, GetSlideBox(Box, OuterBox, NewImageViewer.TransitionDirection, Multi), NewImageViewer.ImageScale, 1f);
                            }
                            else
                            {
                                DrawImage(Canvas, OldImage, Box, NewImageViewer.ImageScale, 1f);
                                DrawImage(Canvas, CurrentImage, GetSlideBox(Box, OuterBox, NewImageViewer.TransitionDirection, 2f - Multi), NewImageViewer.ImageScale, 1f);
                            }

                            break;
                        // Slide moves both images. Moving next, the old one goes from place (1) to
                        // beyond (2) while the new one comes from 0 to 1; moving back, the old one
                        // goes from 1 to 0 and the new one comes from 2 to 1.
                        case ImageViewTransition.Slide:
                            if (ViewState.MoveNext)
                            {
                                DrawImage(Canvas, OldImage, GetSlideBox(Box, OuterBox, NewImageViewer.TransitionDirection, Multi + 1f), NewImageViewer.ImageScale, 1f);
                                DrawImage(Canvas, CurrentImage, GetSlideBox(Box, OuterBox, NewImageViewer.TransitionDirection, Multi), NewImageViewer.ImageScale, 1f);
                            }
                            else
                            {
                                DrawImage(Canvas, OldImage, GetSlideBox(Box, OuterBox, NewImageViewer.TransitionDirection, 1f - Multi), NewImageViewer.ImageScale, 1f);
                                DrawImage(Canvas, CurrentImage, GetSlideBox(Box, OuterBox, NewImageViewer.TransitionDirection, 2f - Multi), NewImageViewer.ImageScale, 1f);
                            }

                            break;
                        // TurnHorizontal splits the box. Moving next, the old image narrows on the
                        // left while the new one fills the rest on the right; moving back, the
                        // sides swap. At Multi 0.25 in a 200-wide box, moving next gives 150
                        // pixels of old and 50 of new.
                        case ImageViewTransition.TurnHorizontal:
                            if (ViewState.MoveNext)
                            {
                                DrawImage(Canvas, OldImage, new HCRectangle(Box.Left, Box.Top, (int)(Box.Width * (1f - Multi)), Box.Height), NewImageViewer.ImageScale, 1f);
                                DrawImage(Canvas, CurrentImage, new HCRectangle(Box.Left + (int)(Box.Width * (1f - Multi)), Box.Top, (int)(Box.Width * Multi), Box.Height), NewImageViewer.ImageScale, 1f);
                            }
                            else
                            {
                                DrawImage(Canvas, CurrentImage, new HCRectangle(Box.Left, Box.Top, (int)(Box.Width * Multi), Box.Height), NewImageViewer.ImageScale, 1f);
                                DrawImage(Canvas, OldImage, new HCRectangle(Box.Left + (int)(Box.Width * Multi), Box.Top, (int)(Box.Width * (1f - Multi)), Box.Height), NewImageViewer.ImageScale, 1f);
                            }

                            break;
                        // Same split along the height.
                        case ImageViewTransition.TurnVertical:
                            if (ViewState.MoveNext)
                            {
                                DrawImage(Canvas, OldImage, new HCRectangle(Box.Left, Box.Top, Box.Width, (int)(Box.Height * (1f - Multi))), NewImageViewer.ImageScale, 1f);
                                DrawImage(Canvas, CurrentImage, new HCRectangle(Box.Left, Box.Top + (int)(Box.Height * (1f - Multi)), Box.Width, (int)(Box.Height * Multi)), NewImageViewer.ImageScale, 1f);
                            }
                            else
                            {
                                DrawImage(Canvas, CurrentImage, new HCRectangle(Box.Left, Box.Top, Box.Width, (int)(Box.Height * Multi)), NewImageViewer.ImageScale, 1f);
                                DrawImage(Canvas, OldImage, new HCRectangle(Box.Left, Box.Top + (int)(Box.Height * Multi), Box.Width, (int)(Box.Height * (1f - Multi))), NewImageViewer.ImageScale, 1f);
                            }

                            break;
                        // FlipHorizontal squeezes the old image toward the center in the first
                        // half and grows the new one from the center in the second. At Multi 0.25
                        // the old image is half width starting a quarter in; at 0.75 the new image
                        // gets that same box.
                        case ImageViewTransition.FlipHorizontal:
                            if (Multi < 0.5)
                            {
                                DrawImage(Canvas, OldImage, new HCRectangle(Box.Left + (int)(Box.Width * Multi), Box.Top, (int)(Box.Width * (1f - (Multi * 2f))), Box.Height), NewImageViewer.ImageScale, 1f);
                            }
                            else
                            {
                                DrawImage(Canvas, CurrentImage, new HCRectangle(Box.Left + (int)(Box.Width * (1f - Multi)), Box.Top, (int)(Box.Width * ((Multi * 2f) - 1f)), Box.Height), NewImageViewer.ImageScale, 1f);
                            }

                            break;
                        // Same flip along the height.
                        case ImageViewTransition.FlipVertical:
                            if (Multi < 0.5)
                            {
                                DrawImage(Canvas, OldImage, new HCRectangle(Box.Left, Box.Top + (int)(Box.Height * Multi), Box.Width, (int)(Box.Height * (1f - (Multi * 2f)))), NewImageViewer.ImageScale, 1f);
                            }
                            else
                            {
                                DrawImage(Canvas, CurrentImage, new HCRectangle(Box.Left, Box.Top + (int)(Box.Height * (1f - Multi)), Box.Width, (int)(Box.Height * ((Multi * 2f) - 1f))), NewImageViewer.ImageScale, 1f);
                            }

                            break;
                        // Any other transition value just shows the current image.
                        default:
                            DrawImage(Canvas, CurrentImage, Box, NewImageViewer.ImageScale, 1f);
                            break;
                    }
                }
                else
                {
                    DrawImage(Canvas, CurrentImage, Box, NewImageViewer.ImageScale, 1f);
                }

                Canvas.RestoreState();
            }
        }

        /// <summary>
        /// Offsets Box along the transition direction by the outer width or height times Tran: Tran
        /// 0 is one full size before the box, 1 in place, 2 one full size past it. LeftToRight with
        /// a 200-wide outer box and Tran 0.25 gives Left - 150.
        /// </summary>
        private static HCRectangle GetSlideBox(HCRectangle Box, HCRectangle OuterBox, ImageViewTransitionDirection Dir, float Tran)
        {
            switch (Dir)
            {
                case ImageViewTransitionDirection.LeftToRight:
                    return new HCRectangle(Box.Left - OuterBox.Width + Tools.RoundDouble(OuterBox.Width * Tran), Box.Top, Box.Width, Box.Height);
                case ImageViewTransitionDirection.RightToLeft:
                    return new HCRectangle(Box.Left + OuterBox.Width - Tools.RoundDouble(OuterBox.Width * Tran), Box.Top, Box.Width, Box.Height);
                case ImageViewTransitionDirection.TopToBottom:
                    return new HCRectangle(Box.Left, Box.Top - OuterBox.Height + Tools.RoundDouble(OuterBox.Height * Tran), Box.Width, Box.Height);
                case ImageViewTransitionDirection.BottomToTop:
                    return new HCRectangle(Box.Left, Box.Top + OuterBox.Height - Tools.RoundDouble(OuterBox.Height * Tran), Box.Width, Box.Height);
                // Unknown directions leave the box in place.
                default:
                    return Box;
            }
        }

        /// <summary>
        /// Draws image B into Box by the scale mode, faded by Fade from 0 to 1. Nothing is drawn
        /// for a null image or Fade 0, and the box clip keeps oversized modes inside the box.
        /// </summary>
        public static void DrawImage(HCGraphics Canvas, HCImage B, HCRectangle Box, ImageViewScale Scale, float Fade)
        {
            if (Fade == 0f || B == null)
            {
                return;
            }

            double ImageScale = 1f;

            // Save the current graphics states
            Canvas.SaveState();

            // Make sure that nothing outside the bounds of the image are drawn (GDI+ can bleed)
            Canvas.ClipRectangle(Box);

            HCRectangle BitmapBox = Box;

            switch (Scale)
            {
                case ImageViewScale.Center:
                    // Center works like Fit but never enlarges, so a small image keeps its size. A
                    // 400 by 100 image in a 200 by 100 box scales by 0.5 to 200 by 50, 25 pixels
                    // from the top.
                    ImageScale = Math.Min((double)Box.Width / (double)B.Width, (double)Box.Height / (double)B.Height);
                    if (ImageScale > 1)
                    {
                        ImageScale = 1;
                    }

                    BitmapBox = new HCRectangle(Box.Left + Tools.RoundDouble((Box.Width - (ImageScale * B.Width)) / 2), Box.Top + Tools.RoundDouble((Box.Height - (ImageScale * B.Height)) / 2), Tools.RoundDouble(B.Width * ImageScale), Tools.RoundDouble(B.Height * ImageScale));
                    break;
                case ImageViewScale.Fit:
                    // Fit uses the largest scale that keeps the whole image inside, centered, and
                    // may enlarge.
                    ImageScale = Math.Min((double)Box.Width / (double)B.Width, (double)Box.Height / (double)B.Height);
                    BitmapBox = new HCRectangle(Box.Left + Tools.RoundDouble((Box.Width - (ImageScale * B.Width)) / 2), Box.Top + Tools.RoundDouble((Box.Height - (ImageScale * B.Height)) / 2), Tools.RoundDouble(B.Width * ImageScale), Tools.RoundDouble(B.Height * ImageScale));
                    break;
                case ImageViewScale.Fill:
                    // Fill uses the smallest scale that covers the box, centered, with the
                    // overflow clipped. The 400 by 100 image in a 200 by 100 box stays 400 by 100
                    // and starts 100 pixels left of the box.
                    ImageScale = Math.Max((double)Box.Width / (double)B.Width, (double)Box.Height / (double)B.Height);
                    BitmapBox = new HCRectangle(Box.Left + Tools.RoundDouble((Box.Width - (ImageScale * B.Width)) / 2), Box.Top + Tools.RoundDouble((Box.Height - (ImageScale * B.Height)) / 2), Tools.RoundDouble(B.Width * ImageScale), Tools.RoundDouble(B.Height * ImageScale));
                    break;
                case ImageViewScale.Stretch:
                    // Stretch ignores the aspect ratio; scale values not listed here also keep the
                    // full box.
                    BitmapBox = Box;
                    break;
            }

            Canvas.Rough();
            // Full strength uses the plain draw; any other fade uses the overload that takes an
            // opacity.
            if (Fade == 1f)
            {
                Canvas.DrawImage(B, BitmapBox);
            }
            else
            {
                Canvas.DrawImage(B, BitmapBox, 0, 0, B.Width, B.Height, Fade);
            }

            Canvas.Smooth();

            // Restore the graphic states.
            Canvas.RestoreState();
        }

        /// <summary>
        /// Same resolution as the other GetImage overloads, for image viewer entries.
        /// </summary>
        private static HCImage GetImage(ImageViewer NewImageViewer, Library Lib, int Index)
        {
            ImageListItem CacheItem = NewImageViewer.ImageList[Index];
            string Url = CacheItem.Url;
            if (Tools.CheckStr(Url))
            {
                return ImageCache.GetImage(Url, CacheTypes.Forever);
            }
            else
            {
                ImageListItem ItemCacheItem = NewImageViewer.ImageList[Index];
                string ItemName = ItemCacheItem.Name;
                ILibraryItem FoundItem = Lib[ItemName];
                if (FoundItem != null && FoundItem.Type == LibraryItemTypes.Image)
                {
                    BitmapItem SelectedItem = (BitmapItem)FoundItem;
                    if (SelectedItem.Value != null)
                    {
                        return (HCImage)SelectedItem.Value;
                    }
                }

                return null;
            }
        }
        #endregion

        // Line, Shape, Hcimage, Link etc...
        #region Other Draw
        private void DrawLine(HCGraphics Canvas, Line NewLine, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            // Line: drawn as a horizontal segment of the frame's width centered on its position
            // and turned by the frame angle. IsLine switches hit testing and handles to line mode.
            IsLine = true;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewLine.AllowSkew, ref SpanPos, Edit);
            // Height is forced to 0 so the box collapses to the segment itself.
            Height = 0;
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewLine.RotateDivision, SkewX, SkewY);

            if (!Visible || NewLine == null)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                // The line is drawn only when it has a border style, using the border color, the
                // zoomed width, the dash style and the opacity as alpha.
                if (NewLine.BorderType != BorderTypes.None)
                {
                    HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity, 2.55), NewLine.BorderColor), (float)SBounds.ZoomY * NewLine.BorderWidth);
                    BoxPen.DashStyle = NewLine.BorderType;
                    // A failing DrawLine call is reported through Tools.TrackError with the pen
                    // and box text and is otherwise ignored; the pen is disposed either way.
                    try
                    {
                        Canvas.DrawLine(BoxPen, Box.Left, Box.Top, Box.Right, Box.Top);
                    }
                    catch
                    {
                        Tools.TrackError("DrawLine," + BoxPen + "," + Box);
                    }

                    BoxPen.Dispose();
                }

                if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }

            // Handles use a 6-pixel-tall box around the segment and are computed only in edit
            // mode.
            GetGrabs2(Canvas, M, Angle, NewLine.RotateDivision, new HCRectangle(Box.Left, Box.Top - 3, Box.Width, 6), Edit);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Video: in edit mode, a black box with an optional preview image and a play symbol; in
        /// player mode, its VideoViewer control is placed, shown and kept playing. Videos cannot be
        /// rotated.
        /// </summary>
        private void DrawVideo(HCGraphics Canvas, Video NewVideo, Library Lib, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewVideo.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewVideo.RotateDivision, SkewX, SkewY);

            if (!Visible || NewVideo == null || Box.Width + 2 == 0 || Box.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    // In player mode a video that becomes invisible is stopped before it is
                    // hidden.
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ((VideoViewer)ControlItems[this]).Stop();
                        ControlItems[this].Visible = false;
                    }
                }
            }
            else
            {
                // Without a control map the video is drawn as a static preview, in either mode.
                if (Edit || ControlItems == null)
                {
                    HCPath OuterPath = new HCPath();
                    OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                    OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                    OuterPath.CloseAllFigures();
                    Canvas.FillPath(HCBrush.Black, OuterPath);

                    bool Overlay = false;

                    // A preview image is used only when its name passes Tools.CheckStr and
                    // resolves to a bitmap item. It is clipped to the box and scaled by
                    // PreviewImageScale, and its presence switches the play symbol to overlay
                    // style.
                    if (Tools.CheckStr(NewVideo.PreviewImage))
                    {
                        ILibraryItem FoundItem = Lib[NewVideo.PreviewImage];
                        if (FoundItem is BitmapItem)
                        {
                            HCImage SelectedItem = (HCImage)FoundItem.Value;
                            Canvas.SaveState();
                            Canvas.ClipPath(OuterPath);
                            Art.DrawBackImageScale(Canvas, SelectedItem, Box, Box.Width, Box.Height, Box, NewVideo.PreviewImageScale, false);
                            Canvas.RestoreState();
                            Overlay = true;
                        }
                    }

                    Art.DrawVideoPlay(Canvas, Box, Overlay);
                }
                else
                {
                    if (ControlItems.ContainsKey(this))
                    {
                        VideoViewer NewControl = (VideoViewer)ControlItems[this];
                        NewControl.Bounds = Box;
                        NewControl.Visible = true;
                        // Play and UpdateDownload run on every render while the video is visible.
                        NewControl.Play();
                        NewControl.UpdateDownload();
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, NewVideo.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Vimeo: in edit mode, a black box with the service logo and a play symbol; in player
        /// mode, its VimeoPlayer control is placed through AdjustedBounds, shown and told to play.
        /// </summary>
        private void DrawVimeo(HCGraphics Canvas, Vimeo NewVimeo, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewVimeo.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewVimeo.RotateDivision, SkewX, SkewY);

            // Unlike the video branch, zero opacity also stops and hides the player.
            if (!Visible || Opacity <= 0 || NewVimeo == null || Box.Width + 2 == 0 || Box.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ((VimeoPlayer)ControlItems[this]).Stop();
                        ControlItems[this].Visible = false;
                    }
                }
            }
            else
            {
                if (Edit || ControlItems == null)
                {
                    HCPath OuterPath = new HCPath();
                    OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                    OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                    OuterPath.CloseAllFigures();
                    Canvas.FillPath(HCBrush.Black, OuterPath);

                    // Icon size Small starts at 64, is reduced to fit 4 pixels inside the box, and
                    // never goes below 4. A 40 by 30 box gives 26: the logo and the play symbol
                    // are each drawn 13 by 13, side by side, centered as a pair and shifted down a
                    // quarter of Small.
                    int Small = 64;
                    if (Small > Box.Width - 4)
                    {
                        Small = Box.Width - 4;
                    }

                    if (Small > Box.Height - 4)
                    {
                        Small = Box.Height - 4;
                    }

                    if (Small < 4)
                    {
                        Small = 4;
                    }

                    Canvas.DrawImage(ImageManager.Get("Vimeo"), Box.Left + ((Box.Width - Small) / 2), Box.Top + ((Box.Height - Small) / 2) + (Small / 4), Small / 2, Small / 2);
                    Canvas.FillPath(HCBrush.White, ArtSymbols.Get(PeldeLia.Utilities.Symbols.Play, new HCRectangle(Box.Left + ((Box.Width - Small) / 2) + (Small / 2), Box.Top + ((Box.Height - Small) / 2) + (Small / 4), Small / 2, Small / 2)));
                }
                else
                {
                    if (ControlItems.ContainsKey(this))
                    {
                        VimeoPlayer NewControl = (VimeoPlayer)ControlItems[this];
                        NewControl.AdjustedBounds = Box;
                        NewControl.Visible = Visible && Opacity > 0;
                        NewControl.Play();
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, NewVimeo.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Web page: in edit mode, a white box with an optional scroll strip and a drawn preview of
        /// the URL's content; in player mode, the page control is placed and shown.
        /// </summary>
        private void DrawPage(HCGraphics Canvas, Page NewPage, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewPage.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewPage.RotateDivision, SkewX, SkewY);

            if (!Visible || Opacity <= 0 || NewPage == null || Box.Width + 2 == 0 || Box.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ControlItems[this].Visible = false;
                    }
                }
            }
            else
            {
                if (Edit || ControlItems == null)
                {
                    HCPath OuterPath = new HCPath();
                    OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                    OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                    OuterPath.CloseAllFigures();
                    Canvas.FillPath(HCBrush.White, OuterPath);

                    int Extra = 0;
                    if (NewPage.ShowScrollbars)
                    {
                        int ScrollWidth = Tools.VScrollWidth;
                        // The strip needs the box to be wider than the scroll width in either
                        // direction. Extra is the signed change to the content width: -ScrollWidth
                        // for a normal box, and +ScrollWidth for a negative-width box with the
                        // strip past Right, which shrinks it in both cases.
                        if (Box.Width > ScrollWidth || Box.Width < -ScrollWidth)
                        {
                            HCPath ScrollPath = new HCPath();
                            ScrollPath.AddLine(Box.Right, Box.Top, Box.Right, Box.Bottom);
                            if (Box.Width > ScrollWidth)
                            {
                                ScrollPath.AddLine(Box.Right - ScrollWidth, Box.Bottom, Box.Right - ScrollWidth, Box.Top);
                                Extra = -ScrollWidth;
                            }
                            else
                            {
                                ScrollPath.AddLine(Box.Right + ScrollWidth, Box.Bottom, Box.Right + ScrollWidth, Box.Top);
                                Extra = ScrollWidth;
                            }

                            ScrollPath.CloseAllFigures();
                            Canvas.FillPath(HCBrush.DarkGray, ScrollPath);
                        }
                    }

                    Canvas.DrawPath(HCPen.Gray, OuterPath);
                    // WebViewer.DrawContent renders the page preview into the box minus the strip.
                    WebViewer.DrawContent(Canvas, NewPage.Url, null, new HCRectangle(Box.Left, Box.Top, Box.Width + Extra, Box.Height));
                }
                else
                {
                    if (ControlItems.ContainsKey(this))
                    {
                        // Pages use AdjustedBounds, as Vimeo does, rather than Bounds.
                        ControlItems[this].AdjustedBounds = Box;
                        ControlItems[this].Visible = Visible && Opacity > 0;
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, NewPage.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// YouTube: same layout as Vimeo but with the YouTube logo; the player control receives
        /// Bounds and is told to play.
        /// </summary>
        private void DrawYouTube(HCGraphics Canvas, YouTube NewYouTube, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewYouTube.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewYouTube.RotateDivision, SkewX, SkewY);

            if (!Visible || Opacity <= 0 || NewYouTube == null || Box.Width + 2 == 0 || Box.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    // In player mode a hidden or fully transparent player is stopped and hidden.
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ((YouTubePlayer)ControlItems[this]).Stop();
                        ControlItems[this].Visible = false;
                    }
                }
            }
            else
            {
                if (Edit || ControlItems == null)
                {
                    HCPath OuterPath = new HCPath();
                    OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                    OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                    OuterPath.CloseAllFigures();
                    Canvas.FillPath(HCBrush.Black, OuterPath);

                    int Small = 64;
                    if (Small > Box.Width - 4)
                    {
                        Small = Box.Width - 4;
                    }

                    if (Small > Box.Height - 4)
                    {
                        Small = Box.Height - 4;
                    }

                    if (Small < 4)
                    {
                        Small = 4;
                    }

                    Canvas.DrawImage(ImageManager.Get("YouTube"), Box.Left + ((Box.Width - Small) / 2), Box.Top + ((Box.Height - Small) / 2) + (Small / 4), Small / 2, Small / 2);
                    Canvas.FillPath(HCBrush.White, ArtSymbols.Get(PeldeLia.Utilities.Symbols.Play, new HCRectangle(Box.Left + ((Box.Width - Small) / 2) + (Small / 2), Box.Top + ((Box.Height - Small) / 2) + (Small / 4), Small / 2, Small / 2)));
                }
                else
                {
                    if (ControlItems.ContainsKey(this))
                    {
                        YouTubePlayer NewControl = (YouTubePlayer)ControlItems[this];
                        NewControl.Bounds = Box;
                        NewControl.Visible = Visible && Opacity > 0;
                        NewControl.Play();
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, NewYouTube.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// HTML item: fill and border like a shape; in edit mode the HTML source is printed inside
        /// as a hint, while the HTML itself is not rendered here.
        /// </summary>
        private void DrawHTML(HCGraphics Canvas, HTMLItem NewHTMLItem, Library Lib, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewHTMLItem.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewHTMLItem.RotateDivision, SkewX, SkewY);

            if (!Visible || NewHTMLItem == null || Box.Width + 2 == 0 || Box.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                HCPath OuterPath = new HCPath();
                OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                OuterPath.CloseAllFigures();

                BasicFillTypes FillType = NewHTMLItem.FillType;
                HCColor SelectedColor = NewHTMLItem.Color;
                // In player mode the fill type and color come from the per-script-id overrides;
                // the editor shows the item's own settings.
                if (!Edit)
                {
                    FillType = NewHTMLItem.GetFillType(ScriptId);
                    SelectedColor = NewHTMLItem.GetColor(ScriptId);
                }

                if (FillType != BasicFillTypes.None)
                {
                    HCBrush NewBrush = null;
                    if (FillType == BasicFillTypes.Solid)
                    {
                        NewBrush = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), SelectedColor));
                    }

                    Canvas.FillPath(NewBrush, OuterPath);
                    NewBrush.Dispose();
                }

                if (NewHTMLItem.BorderType != BorderTypes.None)
                {
                    HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity, 2.55), NewHTMLItem.BorderColor), (float)SBounds.ZoomY * NewHTMLItem.BorderWidth);
                    BoxPen.DashStyle = NewHTMLItem.BorderType;
                    Canvas.DrawPath(BoxPen, OuterPath);
                    BoxPen.Dispose();
                }

                // The hint text appears only when the box exceeds 32 pixels plus the padding on
                // both sides in each dimension; with padding 10 that means more than 52 by 52.
                if (Edit && Box.Width > 32 + NewHTMLItem.Padding + NewHTMLItem.Padding && Box.Height > 32 + NewHTMLItem.Padding + NewHTMLItem.Padding)
                {
                    HCColor TempColor = NewHTMLItem.Color;

                    // The text color contrasts with the fill: black when the average of the
                    // color's red, green and blue exceeds 128, white otherwise. A fill of (200,
                    // 200, 200) averages 200 and gets black text.
                    if (((TempColor.R + NewHTMLItem.Color.G + NewHTMLItem.Color.B) / 3) > 128)
                    {
                        Art.DrawEllipseText(Canvas, (string)NewHTMLItem.HTML, Art.TextHeight, HCBrush.Black, new HCRectangle(Box.Left + NewHTMLItem.Padding, Box.Top + NewHTMLItem.Padding, Box.Width - NewHTMLItem.Padding - NewHTMLItem.Padding, Box.Height - NewHTMLItem.Padding - NewHTMLItem.Padding));
                    }
                    else
                    {
                        Art.DrawEllipseText(Canvas, (string)NewHTMLItem.HTML, Art.TextHeight, HCBrush.White, new HCRectangle(Box.Left + NewHTMLItem.Padding, Box.Top + NewHTMLItem.Padding, Box.Width - NewHTMLItem.Padding - NewHTMLItem.Padding, Box.Height - NewHTMLItem.Padding - NewHTMLItem.Padding));
                    }
                }

                if (Edit)
                {
                    if (Opacity < 10 || (NewHTMLItem.FillType == BasicFillTypes.None && NewHTMLItem.BorderType == BorderTypes.None))
                    {
                        if (DrawHiddenVisible(M, Time))
                        {
                            DrawEmpyGrab(Canvas, Box);
                        }
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, NewHTMLItem.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Drawing: PNGRender renders it to a bitmap of the box size on every call, which is
        /// disposed after drawing; opacity becomes the image fade.
        /// </summary>
        private void DrawDrawing(HCGraphics Canvas, Drawing NewDrawing, Library Lib, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewDrawing.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewDrawing.RotateDivision, SkewX, SkewY);

            if (!Visible || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                // When PNGRender returns null nothing is drawn, not even the placeholder.
                HCImage NewBitmap = PNGRender.Drawing(Lib, NewDrawing, Box.Size);
                if (NewBitmap != null)
                {
                    if (Opacity < 100)
                    {
                        // Opacity 40 gives fade 0.4; 100 or more takes the plain draw.
                        float Fade = (float)Opacity / 100f;
                        Canvas.DrawImage(NewBitmap, Box, 0, 0, NewBitmap.Width, NewBitmap.Height, Fade);
                        if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                        {
                            DrawEmpyGrab(Canvas, Box);
                        }
                    }
                    else
                    {
                        Canvas.DrawImage(NewBitmap, Box);
                    }

                    NewBitmap.Dispose();
                }
            }

            // Handles are computed only in edit mode for drawings.
            GetGrabs2(Canvas, M, Angle, NewDrawing.RotateDivision, Box, Edit);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Link: text in the normal, hover or pressed color, clipped to the box; in player mode the
        /// handle box shrinks to the rendered text.
        /// </summary>
        private void DrawLink(HCGraphics Canvas, Link LinkItem, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            IsInteractive = true;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, LinkItem.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, LinkItem.RotateDivision, SkewX, SkewY);

            string Response = (string)LinkItem.Value;
            // Nothing is drawn when the link's Value fails Tools.CheckStr; in edit mode the
            // placeholder shows instead, on the keyframe.
            if (!Visible || !Tools.CheckStr(Response) || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                HCBrush FontColor = null;
                if (Pressed)
                {
                    FontColor = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), LinkItem.PressColor));
                }
                else if (Over)
                {
                    FontColor = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), LinkItem.OverColor));
                }
                else
                {
                    FontColor = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), LinkItem.Color));
                }

                Canvas.SaveState();
                Canvas.ClipRectangle(Box);

                HCRectangle VirtualBox = new HCRectangle();
                if (Edit)
                {
                    VirtualBox = LinkItem.Font.Render(Canvas, LinkItem.Content, FontColor, Box, SBounds.ZoomY, false, false, false, ArtColors.ShadowBrush, 1, 1);
                }
                else
                {
                    // The font object belongs to the library item, so the per-script size is set
                    // only for this render and restored afterwards; the restore casts to int,
                    // dropping any fraction.
                    double TempFontSize = LinkItem.Font.FontSize;
                    LinkItem.Font.FontSize = (int)Math.Round(LinkItem.GetFontSize(ScriptId));
                    VirtualBox = LinkItem.Font.Render(Canvas, LinkItem.GetContent(ScriptId), FontColor, Box, SBounds.ZoomY, false, false, false, ArtColors.ShadowBrush, 1, 1);
                    LinkItem.Font.FontSize = (int)TempFontSize;
                }

                // In player mode the box returned by Font.Render, the area the text took, replaces
                // the sprite box, so the handles computed below enclose the text.
                if (!Edit)
                {
                    Box = VirtualBox;
                }

                // This releases only the inner clip; the outer state saved before GetBox2 is
                // restored at the end of the method.
                Canvas.RestoreState();
                FontColor.Dispose();

                if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }

            GetGrabs2(Canvas, M, Angle, LinkItem.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Hot spot: an invisible clickable area that cannot be rotated. Only the editor draws it,
        /// as a red dashed outline of zoomed 2-pixel width.
        /// </summary>
        private void DrawHotSpot(HCGraphics Canvas, HotSpot HotSpotItem, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            IsInteractive = true;
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, HotSpotItem.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, HotSpotItem.RotateDivision, SkewX, SkewY);

            string Response = (string)HotSpotItem.Value;
            if (!Visible || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                if (Edit)
                {
                    HCPath OuterPath = new HCPath();
                    OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                    OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                    OuterPath.CloseAllFigures();
                    HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity, 2.55), IconColors.Red), (float)SBounds.ZoomY * 2f);
                    BoxPen.DashStyle = BorderTypes.Dashed;
                    Canvas.DrawPath(BoxPen, OuterPath);
                    BoxPen.Dispose();
                    if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                    {
                        DrawEmpyGrab(Canvas, Box);
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, HotSpotItem.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Button: one of three bitmaps rendered by PNGRender at the box size, pressed before hover
        /// before normal, disposed after drawing.
        /// </summary>
        private void DrawButton(HCGraphics Canvas, Button NewButton, Library Lib, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            IsInteractive = true;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewButton.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, NewButton.RotateDivision, SkewX, SkewY);

            if (!Visible || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                HCImage NewBitmap = null;
                if (Pressed)
                {
                    NewBitmap = PNGRender.ButtonPressImage(Lib, NewButton, Box.Size, SBounds.ZoomX, SBounds.ZoomY, false);
                }
                else if (Over)
                {
                    NewBitmap = PNGRender.ButtonOverImage(Lib, NewButton, Box.Size, SBounds.ZoomX, SBounds.ZoomY, false);
                }
                else
                {
                    NewBitmap = PNGRender.ButtonImage(Lib, NewButton, Box.Size, SBounds.ZoomX, SBounds.ZoomY, false);
                }

                if (NewBitmap != null)
                {
                    if (Opacity < 100)
                    {
                        float Fade = (float)Opacity / 100f;
                        Canvas.DrawImage(NewBitmap, Box, 0, 0, NewBitmap.Width, NewBitmap.Height, Fade);
                        if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                        {
                            DrawEmpyGrab(Canvas, Box);
                        }
                    }
                    else
                    {
                        Canvas.DrawImage(NewBitmap, Box);
                    }

                    NewBitmap.Dispose();
                }
            }

            GetGrabs2(Canvas, M, Angle, NewButton.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Hidden input: invisible at run time. The editor shows a purple dashed outline with the
        /// content text; in player mode with controls nothing is drawn, and the control is only
        /// touched when the item becomes invisible.
        /// </summary>
        private void DrawInputHidden(HCGraphics Canvas, InputHidden InputHiddenItem, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, InputHiddenItem.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, InputHiddenItem.RotateDivision, SkewX, SkewY);

            string Response = (string)InputHiddenItem.Value;
            if (!Visible || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ControlItems[this].Visible = false;
                    }
                }
            }
            else
            {
                if (Edit || ControlItems == null)
                {
                    HCPath OuterPath = new HCPath();
                    OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                    OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                    OuterPath.CloseAllFigures();
                    HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity, 2.55), IconColors.Purple), (float)SBounds.ZoomY * 2f);
                    BoxPen.DashStyle = BorderTypes.Dashed;
                    Canvas.DrawPath(BoxPen, OuterPath);
                    BoxPen.Dispose();

                    // Text is printed only when Value passes Tools.CheckStr, but the text printed
                    // is Content.
                    if (Tools.CheckStr(Response))
                    {
                        Canvas.SaveState();
                        Canvas.ClipRectangle(Box);
                        if (Edit)
                        {
                            string TempText = InputHiddenItem.Content;
                            InputHiddenItem.Font.Render(Canvas, TempText, ArtColors.InputTextBrush, new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Width - 2, Box.Height - 2), SBounds.ZoomY, false, false, false, false, ArtColors.ShadowBrush, 1, 1);
                        }

                        Canvas.RestoreState();
                    }

                    if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                    {
                        DrawEmpyGrab(Canvas, Box);
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, InputHiddenItem.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Checkbox or option: painted by PNGRender.DrawCheckbox with the item's Checked value in
        /// the editor, or shown through its InputCheckboxViewer control in the player.
        /// </summary>
        private void DrawInputCheckbox(HCGraphics Canvas, InputCheckbox InputCheckboxItem, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, InputCheckboxItem.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, InputCheckboxItem.RotateDivision, SkewX, SkewY);

            if (!Visible || InputCheckboxItem == null || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ControlItems[this].Visible = false;
                    }
                }
            }
            else
            {
                if (Edit || ControlItems == null)
                {
                    PNGRender.DrawCheckbox(Canvas, InputCheckboxItem, Box, SBounds.ZoomX, SBounds.ZoomY, InputCheckboxItem.Checked, false, false, false);
                    if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                    {
                        DrawEmpyGrab(Canvas, Box);
                    }
                }
                else
                {
                    if (ControlItems.ContainsKey(this))
                    {
                        InputCheckboxViewer NewControl = (InputCheckboxViewer)ControlItems[this];
                        NewControl.ZoomY = SBounds.ZoomY;
                        NewControl.Bounds = Box;
                        NewControl.Visible = true;
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, InputCheckboxItem.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Drop-down select: background, border, a down arrow at the right and, in edit mode, the
        /// value text; in the player its InputSelectViewer is placed instead.
        /// </summary>
        private void DrawInputSelect(HCGraphics Canvas, InputSelect InputSelectItem, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, InputSelectItem.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, InputSelectItem.RotateDivision, SkewX, SkewY);

            string Response = (string)InputSelectItem.Value;
            if (!Visible || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ControlItems[this].Visible = false;
                    }
                }
            }
            else
            {
                if (Edit || ControlItems == null)
                {
                    HCPath OuterPath = new HCPath();
                    OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                    OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                    OuterPath.CloseAllFigures();
                    HCBrush NewBrush = null;

                    HCColor BackColor = InputSelectItem.BackColor;
                    HCColor FontColor = InputSelectItem.FontColor;

                    // Native style swaps in the standard input colors, a one-pixel edge pen and no
                    // border inset.
                    if (InputSelectItem.UseNativeStyle)
                    {
                        BackColor = ArtColors.Input;
                        FontColor = ArtColors.InputText;
                    }

                    NewBrush = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), BackColor));

                    Canvas.FillPath(NewBrush, OuterPath);
                    NewBrush.Dispose();

                    // HalfPen is half the unzoomed border width using integer division, so 3 gives
                    // 1; it keeps the arrow and text inside the border.
                    int HalfPen = InputSelectItem.BorderWidth / 2;

                    if (InputSelectItem.UseNativeStyle || InputSelectItem.BorderType == BorderTypes.None)
                    {
                        HalfPen = 0;
                    }

                    if (InputSelectItem.UseNativeStyle)
                    {
                        HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity, 2.55), ArtColors.InputEdge));
                        Canvas.DrawPath(BoxPen, OuterPath);
                        BoxPen.Dispose();
                    }
                    else if (InputSelectItem.BorderType != BorderTypes.None)
                    {
                        HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity, 2.55), InputSelectItem.BorderColor), (float)SBounds.ZoomY * InputSelectItem.BorderWidth);
                        BoxPen.DashStyle = InputSelectItem.BorderType;
                        Canvas.DrawPath(BoxPen, OuterPath);
                        BoxPen.Dispose();
                    }

                    HCBrush NewFontColor = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), FontColor));

                    Canvas.SaveState();
                    Canvas.ClipRectangle(Box);
                    // The arrow is a square 70 percent of the box height, centered in a slot at
                    // the right end that is as wide as the box is tall. For height 20 and no
                    // border: size 14, drawn 17 pixels left of Right and 3 below Top.
                    int ArrowWidth = (int)(Box.Height * 0.7);

                    Canvas.FillPath(NewFontColor, ArtSymbols.Get(PeldeLia.Utilities.Symbols.Down, new HCRectangleD(Box.Right - HalfPen - Box.Height + ((Box.Height - HalfPen - HalfPen - ArrowWidth) / 2), Box.Top + HalfPen + ((Box.Height - HalfPen - HalfPen - ArrowWidth) / 2), ArrowWidth, ArrowWidth)));

                    if (Tools.CheckStr(Response))
                    {
                        if (Edit)
                        {
                            // The text area is inset one more pixel and stops short of the arrow
                            // slot.
                            HalfPen = HalfPen + 1;
                            Canvas.SaveState();
                            Canvas.ClipRectangle(new HCRectangle(Box.Left + HalfPen, Box.Top + HalfPen, Box.Width - HalfPen - HalfPen - Box.Height + ((Box.Height - HalfPen - HalfPen - ArrowWidth) / 2), Box.Height - HalfPen - HalfPen));
                            InputSelectItem.Font.Render(Canvas, Response, NewFontColor, new HCRectangle(Box.Left + HalfPen, Box.Top + HalfPen, Box.Width - HalfPen - HalfPen - Box.Height + ((Box.Height - HalfPen - HalfPen - ArrowWidth) / 2), Box.Height - HalfPen - HalfPen), SBounds.ZoomY, false, false, false, false, ArtColors.ShadowBrush, 1, 1);
                            Canvas.RestoreState();
                        }
                    }
                    Canvas.RestoreState();

                    NewFontColor.Dispose();
                    if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                    {
                        DrawEmpyGrab(Canvas, Box);
                    }
                }
                else
                {
                    if (ControlItems.ContainsKey(this))
                    {
                        InputSelectViewer NewControl = (InputSelectViewer)ControlItems[this];
                        NewControl.Bounds = Box;
                        NewControl.Visible = true;
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, InputSelectItem.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Text input: in the editor, background, an inner shadow, border and the value or
        /// placeholder text; in the player its InputTextViewer is placed instead.
        /// </summary>
        private void DrawInputText(HCGraphics Canvas, InputText InputTextItem, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = false;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, InputTextItem.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, InputTextItem.RotateDivision, SkewX, SkewY);

            // An empty value falls back to the placeholder, so the editor shows placeholder text
            // in the field.
            string Response = (string)InputTextItem.Value;
            if (!Tools.CheckStr(Response))
            {
                Response = InputTextItem.PlaceHolder;
            }

            if (!Visible || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ControlItems[this].Visible = false;
                    }
                }
            }
            else
            {
                if (Edit || ControlItems == null)
                {
                    HCPath OuterPath = new HCPath();
                    OuterPath.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
                    OuterPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                    OuterPath.CloseAllFigures();
                    HCBrush NewBrush = null;

                    HCColor BackColor = InputTextItem.BackColor;
                    HCColor FontColor = InputTextItem.FontColor;

                    if (InputTextItem.UseNativeStyle)
                    {
                        BackColor = ArtColors.Input;
                        FontColor = ArtColors.InputText;
                    }

                    NewBrush = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), BackColor));

                    Canvas.FillPath(NewBrush, OuterPath);
                    NewBrush.Dispose();

                    int HalfPen = InputTextItem.BorderWidth / 2;

                    if (InputTextItem.UseNativeStyle || InputTextItem.BorderType == BorderTypes.None)
                    {
                        HalfPen = 0;
                    }

                    // The shadow is an L-shaped band, Art.ShadowOffset thick, along the inside of
                    // the top and left edges.
                    HCPath ShadowPath = new HCPath();
                    ShadowPath.AddLine(Box.Left + HalfPen, Box.Top + HalfPen, Box.Right - HalfPen, Box.Top + HalfPen);
                    ShadowPath.AddLine(Box.Right - HalfPen, Box.Top + Art.ShadowOffset + HalfPen, Box.Left + Art.ShadowOffset + HalfPen, Box.Top + Art.ShadowOffset + HalfPen);
                    ShadowPath.AddLine(Box.Left + Art.ShadowOffset + HalfPen, Box.Bottom - HalfPen, Box.Left + HalfPen, Box.Bottom - HalfPen);
                    ShadowPath.CloseAllFigures();
                    Canvas.FillPath(ArtColors.ShadowBrush, ShadowPath);

                    if (InputTextItem.UseNativeStyle)
                    {
                        HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity, 2.55), ArtColors.InputEdge));
                        Canvas.DrawPath(BoxPen, OuterPath);
                        BoxPen.Dispose();
                    }
                    else if (InputTextItem.BorderType != BorderTypes.None)
                    {
                        HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity, 2.55), InputTextItem.BorderColor), (float)SBounds.ZoomY * InputTextItem.BorderWidth);
                        BoxPen.DashStyle = InputTextItem.BorderType;
                        Canvas.DrawPath(BoxPen, OuterPath);
                        BoxPen.Dispose();
                    }

                    if (Tools.CheckStr(Response))
                    {
                        HCBrush NewFontColor = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), FontColor));

                        Canvas.SaveState();
                        Canvas.ClipRectangle(Box);
                        if (Edit)
                        {
                            HalfPen = HalfPen + 1;
                            // The shared font's vertical alignment is set to top for multi-line
                            // fields and restored right after rendering.
                            VAligns OldVerticalAlign = InputTextItem.Font.VerticalAlign;
                            if (InputTextItem.Multiline)
                            {
                                InputTextItem.Font.VerticalAlign = VAligns.Top;
                            }

                            string TempText = Response;
                            // Passwords show one bullet per character of Content, not of the text
                            // chosen above.
                            if (InputTextItem.Password && InputTextItem.Content.Length > 0)
                            {
                                TempText = new string('•', InputTextItem.Content.Length);
                            }

                            InputTextItem.Font.Render(Canvas, TempText, NewFontColor, new HCRectangle(Box.Left + HalfPen, Box.Top + HalfPen, Box.Width - HalfPen - HalfPen, Box.Height - HalfPen - HalfPen), SBounds.ZoomY, false, false, false, false, ArtColors.ShadowBrush, 1, 1);
                            InputTextItem.Font.VerticalAlign = OldVerticalAlign;
                        }

                        Canvas.RestoreState();
                        NewFontColor.Dispose();
                    }

                    if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                    {
                        DrawEmpyGrab(Canvas, Box);
                    }
                }
                else
                {
                    if (ControlItems.ContainsKey(this))
                    {
                        InputTextViewer NewControl = (InputTextViewer)ControlItems[this];
                        NewControl.ZoomY = SBounds.ZoomY;
                        NewControl.Bounds = Box;
                        NewControl.Visible = true;
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, InputTextItem.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Text box: a box that does not scroll is rotatable and painted; a scrolling box is
        /// interactive, shows a scroll strip in the editor and is handed to its TextBoxViewer
        /// control in the player.
        /// </summary>
        private void DrawTextBox(HCGraphics Canvas, TextBox TextBoxItem, Frame M, Frame End, double Time, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            CanRotate = !TextBoxItem.Scroll;
            IsInteractive = TextBoxItem.Scroll;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, TextBoxItem.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, TextBoxItem.RotateDivision, SkewX, SkewY);

            string Response = (string)TextBoxItem.Value;
            // In the player an empty box still takes the drawing path; in the editor empty text
            // leads to the placeholder path.
            if (Visible && (!Edit || Tools.CheckStr(Response)) && Box.Width != 0 && Box.Height != 0)
            {
                if (Edit || ControlItems == null)
                {
                    HCBrush NewBrush = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), TextBoxItem.Color));
                    Canvas.SaveState();
                    Canvas.ClipRectangle(Box);

                    // ScrollExtra narrows the text area by the scroll strip the same way DrawPage
                    // uses Extra.
                    int ScrollExtra = 0;
                    int ScrollWidth;
                    if (TextBoxItem.Scroll)
                    {
                        ScrollWidth = Tools.VScrollWidth;
                        if (Box.Width > ScrollWidth || Box.Width < -ScrollWidth)
                        {
                            HCPath ScrollPath = new HCPath();
                            ScrollPath.AddLine(Box.Right, Box.Top, Box.Right, Box.Bottom);
                            if (Box.Width > ScrollWidth)
                            {
                                ScrollPath.AddLine(Box.Right - ScrollWidth, Box.Bottom, Box.Right - ScrollWidth, Box.Top);
                                ScrollExtra = -ScrollWidth;
                            }
                            else
                            {
                                ScrollPath.AddLine(Box.Right + ScrollWidth, Box.Bottom, Box.Right + ScrollWidth, Box.Top);
                                ScrollExtra = ScrollWidth;
                            }

                            ScrollPath.CloseAllFigures();
                            Canvas.FillPath(HCBrush.DarkGray, ScrollPath);
                        }
                    }

                    // The font object belongs to the library item, so its alignment and size are
                    // saved here and restored after rendering.
                    VAligns TempVerticalAlign = TextBoxItem.Font.VerticalAlign;
                    double BeforeFontSize = TextBoxItem.Font.FontSize;
                    // Player mode for non-scrolling boxes: the per-script content and size are
                    // used, scaled by the resolved font zoom.
                    if (!Edit && !TextBoxItem.Scroll)
                    {
                        if (TextBoxItem.Scroll)
                        {
                            TextBoxItem.Font.VerticalAlign = VAligns.Top;
                        }

                        // Resolve Font Scale
                        double UsedFontZoom = SBounds.FontZoom;
                        // Font zoom: TextScaleNone keeps 1; TextScaleFrame fits a 200 by 50
                        // reference to the box, so 400 by 75 gives min(2, 1.5) = 1.5; anything
                        // else follows the parent's FontZoom.
                        if (TextBoxItem.TextScale == TextScaleTypes.TextScaleNone)
                        {
                            UsedFontZoom = 1;
                        }
                        else if (TextBoxItem.TextScale == TextScaleTypes.TextScaleFrame)
                        {
                            UsedFontZoom = Math.Min((double)Box.Width / 200, (double)Box.Height / 50);
                        }

                        TextBoxItem.Font.FontSize = (int)Math.Round(UsedFontZoom * TextBoxItem.GetFontSize(ScriptId));
                        TextBoxItem.Font.Render(Canvas, TextBoxItem.GetContent(ScriptId), NewBrush, new HCRectangle(Box.Left, Box.Top, Box.Width + ScrollExtra, Box.Height), UsedFontZoom, false, false, false, TextBoxItem.AllowWrap, ArtColors.ShadowBrush, 1, 1);
                    }
                    else if (Edit)
                    {
                        if (TextBoxItem.Scroll)
                        {
                            TextBoxItem.Font.VerticalAlign = VAligns.Top;
                        }

                        // Resolve Font Scale
                        double UsedFontZoom = SBounds.FontZoom;
                        if (TextBoxItem.TextScale == TextScaleTypes.TextScaleNone)
                        {
                            UsedFontZoom = 1;
                        }
                        else if (TextBoxItem.TextScale == TextScaleTypes.TextScaleFrame)
                        {
                            UsedFontZoom = Math.Min((double)Box.Width / 200, (double)Box.Height / 50);
                        }

                        // The editor scales the font's own size and shows Content.
                        TextBoxItem.Font.FontSize = (int)Math.Round(UsedFontZoom * TextBoxItem.Font.FontSize);
                        TextBoxItem.Font.Render(Canvas, TextBoxItem.Content, NewBrush, new HCRectangle(Box.Left, Box.Top, Box.Width + ScrollExtra, Box.Height), UsedFontZoom, false, false, false, TextBoxItem.AllowWrap, ArtColors.ShadowBrush, 1, 1);
                    }

                    TextBoxItem.Font.VerticalAlign = TempVerticalAlign;
                    TextBoxItem.Font.FontSize = (int)BeforeFontSize;

                    Canvas.RestoreState();
                    NewBrush.Dispose();
                    // Edit placeholder when nearly transparent or empty.
                    if (Edit && (Opacity < 10 || !Tools.CheckStr((string)TextBoxItem.Value)))
                    {
                        if (DrawHiddenVisible(M, Time))
                        {
                            DrawEmpyGrab(Canvas, Box);
                        }
                    }
                }
                else
                {
                    // Control path: the viewer receives the resolved zoom, the box, the opacity
                    // and the angle, and is shown.
                    if (ControlItems.ContainsKey(this))
                    {
                        TextBoxViewer NewControl = (TextBoxViewer)ControlItems[this];

                        // Resolve Font Scale
                        double UsedFontZoom = SBounds.FontZoom;
                        if (TextBoxItem.TextScale == TextScaleTypes.TextScaleNone)
                        {
                            UsedFontZoom = 1;
                        }
                        else if (TextBoxItem.TextScale == TextScaleTypes.TextScaleFrame)
                        {
                            UsedFontZoom = Math.Min((double)Box.Width / 200, (double)Box.Height / 50);
                        }

                        NewControl.ZoomY = UsedFontZoom;
                        NewControl.Bounds = Box;
                        NewControl.Opacity = Opacity;
                        NewControl.Angle = Angle;
                        NewControl.Visible = true;
                    }
                }
            }
            else
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
                else
                {
                    if (!Edit && ControlItems != null && ControlItems.ContainsKey(this))
                    {
                        ControlItems[this].Visible = false;
                    }
                }
            }

            GetGrabs2(Canvas, M, Angle, TextBoxItem.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Nested timeline: computes this sprite's box and handles, then renders the nested
        /// timeline's current scene with its own SpriteBounds instead of through the canvas
        /// transform.
        /// </summary>
        private void DrawTimeline(HCGraphics Canvas, Timeline NewTimeline, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            IsInteractive = true;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewTimeline.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, 0, SkewX, SkewY);
            // Handles are computed first, and only in edit mode.
            GetGrabs2(Canvas, M, Angle, NewTimeline.RotateDivision, Box, Edit);

            if (!Visible || NewTimeline == null || Box.Width + 2 == 0 || Box.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }

                // Invisible case: the canvas transform from GetBox2 is dropped here, since this
                // method has no shared RestoreState at its end.
                Canvas.RestoreState();
            }
            else
            {
                if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }

                // Restored before the nested render, so the child scene is not drawn under this
                // sprite's skew or rotation; the rotation is passed through SpriteBounds instead.
                Canvas.RestoreState();

                if (NewTimeline.TimelineData != null && NewTimeline.TimelineData.CurrentScene != null)
                {
                    HCMatrix MyMatrix = new HCMatrix();

                    // The box's top-left corner is rotated about the box center to find where the
                    // child scene's origin lands on screen.
                    MyMatrix.RotateAt((float)Angle, new HCPointD(Box.Left + (Box.Width / 2), Box.Top + (Box.Height / 2)));

                    HCPoint SpriteLocation = new HCPoint(Box.Left, Box.Top);
                    HCPoint[] Points = new HCPoint[] { SpriteLocation };
                    MyMatrix.TransformPoints(Points);

                    SpriteLocation = Points[0];

                    // Each sprite keeps its own playhead for the nested timeline, looked up by
                    // this sprite.
                    TimelineState State = NewTimeline.GetIdDetails(this);
                    // Child zoom is the parent zoom times this sprite's size over the timeline's
                    // own size: a sprite 200 wide (ZoomX 2) showing a 100-wide timeline at parent
                    // ZoomX 1 gets ZoomX 2. Angle and opacity carry over.
                    NewTimeline.TimelineData.Render(Canvas, new HCRectangle(), State.Frame, null, false, true, Edit, false, new SpriteBounds(SpriteLocation.X, SpriteLocation.Y, Angle, Opacity, SBounds.ZoomX * (Width / (double)NewTimeline.TimelineData.Width), SBounds.ZoomY * (Height / (double)NewTimeline.TimelineData.Height), SBounds.FontZoom));
                }
            }
        }

        /// <summary>
        /// Static text: either a pre-rendered bitmap (ConvertToImage, which also makes the sprite
        /// interactive) or text drawn with the item's font in the item color, clipped to the box.
        /// </summary>
        private void DrawText(HCGraphics Canvas, Text TextItem, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            IsInteractive = TextItem.ConvertToImage;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, TextItem.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, 0, SkewX, SkewY);

            // Text that fails Tools.CheckStr draws nothing and shows the edit placeholder on the
            // keyframe.
            if (Visible && Tools.CheckStr((string)TextItem.Value) && Box.Width != 0 && Box.Height != 0)
            {
                if (TextItem.ConvertToImage)
                {
                    HCImage NewBitmap = PNGRender.TextImage(TextItem, Box.Size, SBounds.ZoomX, SBounds.ZoomY);
                    if (NewBitmap != null)
                    {
                        if (Opacity < 100)
                        {
                            float Fade = (float)Opacity / 100f;
                            Canvas.DrawImage(NewBitmap, Box, 0, 0, NewBitmap.Width, NewBitmap.Height, Fade);
                        }
                        else
                        {
                            Canvas.DrawImage(NewBitmap, Box);
                        }

                        NewBitmap.Dispose();
                    }
                }
                else
                {
                    HCBrush NewBrush = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), TextItem.Color));

                    Canvas.SaveState();
                    Canvas.ClipRectangle(Box);

                    // Resolve Font Scale
                    double UsedFontZoom = SBounds.FontZoom;
                    if (TextItem.TextScale == TextScaleTypes.TextScaleNone)
                    {
                        UsedFontZoom = 1;
                    }
                    else if (TextItem.TextScale == TextScaleTypes.TextScaleFrame)
                    {
                        UsedFontZoom = Math.Min((double)Box.Width / 200, (double)Box.Height / 50);
                    }

                    TextItem.Font.Render(Canvas, TextItem.Content, NewBrush, Box, UsedFontZoom, false, false, false, TextItem.AllowWrap, ArtColors.ShadowBrush, 1, 1);
                    Canvas.RestoreState();

                   NewBrush.Dispose();
                }

                if (Edit)
                {
                    // Inside this branch the text is present, so only low opacity brings up the
                    // placeholder.
                    if (Opacity < 10 || !Tools.CheckStr((string)TextItem.Value))
                    {
                        if (DrawHiddenVisible(M, Time))
                        {
                            DrawEmpyGrab(Canvas, Box);
                        }
                    }
                }
            }
            else
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }

            GetGrabs2(Canvas, M, Angle, TextItem.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Shape: fill and border along the path the Shape builds for the box, inset by half the
        /// border so the stroke stays within the sprite.
        /// </summary>
        private void DrawShape(HCGraphics Canvas, Shape NewShape, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, NewShape.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, 0, SkewX, SkewY);

            // HalfPen comes from the zoomed border width, truncated: width 4 at zoom 1 gives 2,
            // which moves the path box 2 pixels in and makes it 4 smaller, so a 100-wide box draws
            // a 96-wide path.
            int HalfPen = (int)(SBounds.ZoomY * 0.5 * NewShape.BorderWidth);
            HCRectangle ShapeBox = new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height);

            // For a negative width (a mirrored box) the inset moves the other way.
            if (ShapeBox.Width > 0)
            {
                ShapeBox.X = ShapeBox.X + HalfPen;
            }
            else
            {
                ShapeBox.X = ShapeBox.X - HalfPen;
            }

            ShapeBox.Width = ShapeBox.Width - (HalfPen + HalfPen);

            if (ShapeBox.Height > 0)
            {
                ShapeBox.Y = ShapeBox.Y + HalfPen;
            }
            else
            {
                ShapeBox.Y = ShapeBox.Y - HalfPen;
            }

            ShapeBox.Height = ShapeBox.Height - (HalfPen + HalfPen);

            HCPath OuterPath = NewShape.GetPath(ShapeBox);

            if (!Visible || NewShape == null || ShapeBox.Width + 2 == 0 || ShapeBox.Height + 2 == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                // Only closed paths are filled.
                if (NewShape.FillType != FillTypes.None && NewShape.IsClosed)
                {
                    HCBrush NewBrush = null;
                    if (NewShape.FillType == FillTypes.Solid)
                    {
                        // Alpha combines sprite opacity with the color's own alpha: opacity 50 and
                        // color alpha 255 give 50 × 1 × 2.55 = 127.5 before GetArgbPart.
                        NewBrush = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity * (NewShape.Color.A / 255d), 2.55), NewShape.Color));
                    }
                    else if (NewShape.FillType == FillTypes.RadialGradient)
                    {
                        // Gradients span a rectangle one pixel larger than the path box on each
                        // side; the second color's alpha is computed the same way but cast to int
                        // directly.
                        NewBrush = Art.CreateRadialGradient(new HCRectangle(ShapeBox.Left - 1, ShapeBox.Top - 1, ShapeBox.Width + 2, ShapeBox.Height + 2), new HCColor(Tools.GetArgbPart(Opacity * (NewShape.Color.A / 255d), 2.55), NewShape.Color), new HCColor((int)(Opacity * (NewShape.GradientColor.A / 255d) * 2.55), NewShape.GradientColor), NewShape.GradientCenterX.Value, NewShape.GradientCenterY.Value);
                    }
                    else
                    {
                        // Linear gradients use the shape's GradientAngle plus 90 degrees.
                        NewBrush = new HCBrush(new HCRectangle(ShapeBox.Left - 1, ShapeBox.Top - 1, ShapeBox.Width + 2, ShapeBox.Height + 2), new HCColor(Tools.GetArgbPart(Opacity * (NewShape.Color.A / 255d), 2.55), NewShape.Color), new HCColor((int)(Opacity * (NewShape.GradientColor.A / 255d) * 2.55), NewShape.GradientColor), 90f + (float)(double)NewShape.GradientAngle);
                    }

                    Canvas.FillPath(NewBrush, OuterPath);
                    NewBrush.Dispose();
                }

                if (NewShape.BorderType != BorderTypes.None)
                {
                    HCPen BoxPen = new HCPen(new HCColor(Tools.GetArgbPart(Opacity * (NewShape.BorderColor.A / 255d), 2.55), NewShape.BorderColor), (float)SBounds.ZoomY * NewShape.BorderWidth);
                    BoxPen.LineJoin = LineJoin.Miter;
                    BoxPen.MiterLimit = 1f;
                    BoxPen.DashStyle = NewShape.BorderType;
                    Canvas.DrawPath(BoxPen, OuterPath);
                    BoxPen.Dispose();
                }

                if (Edit)
                {
                    if (Opacity < 10 || (NewShape.FillType == FillTypes.None && NewShape.BorderType == BorderTypes.None))
                    {
                        if (DrawHiddenVisible(M, Time))
                        {
                            DrawEmpyGrab(Canvas, Box);
                        }
                    }
                }
            }

            // Handles are computed only in edit mode for shapes.
            GetGrabs2(Canvas, M, Angle, NewShape.RotateDivision, Box, Edit);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Animated GIF: shows the first frame in the editor or for single-frame images; otherwise
        /// a frame chosen from wall-clock time since the item's StartTime, independent of the
        /// timeline.
        /// </summary>
        private void DrawGIFImage(HCGraphics Canvas, GIFItem Item, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            HCImage NewBitmap = (HCImage)Item.Value;
            IsInteractive = true;

            // ComputeTransition
            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, Item.AllowSkew, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, 0, SkewX, SkewY);

            // A GIF item without a loaded image is treated like an invisible one.
            if (!Visible || NewBitmap == null || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                int MaximumFrames = NewBitmap.FrameCount;
                if (Edit || MaximumFrames < 2)
                {
                    NewBitmap.SetFrame(0);
                }
                else
                {
                    // TimeSpan ticks are 100 nanoseconds, so dividing by 1,200,000 advances one
                    // frame every 120 ms. After 1 second with 5 frames: 10,000,000 / 1,200,000 =
                    // 8, and 8 mod 5 = 3.
                    int SelectedFrame = (int)((DateTime.Now - Item.StartTime).Ticks / 1200000 % MaximumFrames);
                    NewBitmap.SetFrame(SelectedFrame);
                }

                if (Opacity < 100)
                {
                    float Fade = (float)Opacity / 100f;
                    Canvas.DrawImage(NewBitmap, Box, 0, 0, NewBitmap.Width, NewBitmap.Height, Fade);
                    if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                    {
                        DrawEmpyGrab(Canvas, Box);
                    }
                }
                else
                {
                    Canvas.DrawImage(NewBitmap, Box);
                }
            }

            GetGrabs2(Canvas, M, Angle, Item.RotateDivision, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Bitmap image, also used with no bitmap for missing items. Skew is always allowed and the
        /// rotation divider is 0, so images rotate freely.
        /// </summary>
        private void DrawHCImage(HCGraphics Canvas, BitmapItem NewBitmap, Frame M, Frame End, double Time, SpriteBounds SBounds, bool Edit)
        {
            IsInteractive = true;

            // ComputeTransition
            HCImage BitmapImage = null;
            // A null item or value leaves BitmapImage null, so only the edit placeholder can
            // appear.
            if (NewBitmap != null && NewBitmap.Value != null)
            {
                BitmapImage = (HCImage)NewBitmap.Value;
            }

            double SkewX = 0.0;
            double SkewY = 0.0;

            double X = 0.0;
            double Y = 0.0;
            double Width = 0.0;
            double Height = 0.0;
            double Opacity = 100.0;
            double Angle = 0.0;
            double CRadius = 0.0;
            double CAngle = 0.0;
            double SpanPos = 0.0;
            bool Visible = true;
            GetFrameDetails(SBounds, M, End, Time, ref X, ref Y, ref Width, ref Height, ref Opacity, ref SkewX, ref SkewY, ref Angle, ref CAngle, ref CRadius, ref Visible, true, ref SpanPos, Edit);
            Canvas.SaveState();

            // Get the box
            HCRectangle Box = GetBox2(Canvas, SBounds, X, Y, Width, Height, Angle, 0, SkewX, SkewY);

            if (!Visible || BitmapImage == null || Box.Width == 0 || Box.Height == 0)
            {
                if (Edit && DrawHiddenVisible(M, Time))
                {
                    DrawEmpyGrab(Canvas, Box);
                }
            }
            else
            {
                Canvas.Rough();
                if (Opacity < 100)
                {
                    float Fade = (float)Opacity / 100f;
                    try
                    {
                        Canvas.DrawImage(BitmapImage, Box, 0, 0, BitmapImage.Width, BitmapImage.Height, Fade);
                    }
                    catch (Exception NewException)
                    {
                        // If the faded draw throws, the state saved at the top of the method is
                        // restored before the exception leaves, so the canvas transform does not
                        // carry over to later sprites.
                        Canvas.RestoreState();
                        throw NewException;
                    }

                    if (Edit && Opacity < 10 && DrawHiddenVisible(M, Time))
                    {
                        DrawEmpyGrab(Canvas, Box);
                    }
                }
                else
                {
                    Canvas.DrawImage(BitmapImage, Box);
                }

                Canvas.Smooth();
            }

            // Handles use divider 0, matching the unsnapped box above.
            GetGrabs2(Canvas, M, Angle, 0, Box, true);
            Canvas.RestoreState();
        }

        /// <summary>
        /// Offsets X and Y by CRadius in the direction of CAngle degrees, moving the position
        /// around its pivot. CRadius 10 at 90 degrees adds about 10 to Y; nothing moves when
        /// CRadius is 0 or negative.
        /// </summary>
        private void Pivot2(Frame M, ref double X, ref double Y, double CAngle, double CRadius)
        {
            if (CRadius > 0)
            {
                double HANGLE = (CAngle * Math.PI) / 180;
                X = X + CRadius * Math.Cos(HANGLE);
                Y = Y + CRadius * Math.Sin(HANGLE);
            }
        }

        /// <summary>
        /// When Edit is true, stores the nine handles and the rotate handle in screen coordinates.
        /// The box is in the canvas's untransformed space, so the points are rotated by hand about
        /// the box center by the same snapped angle GetBox2 gave the canvas.
        /// </summary>
        private void GetGrabs2(HCGraphics Canvas, Frame M, double Angle, int AngleDiv, HCRectangle Box, bool Edit)
        {
            if (Edit)
            {
                HCMatrix MyMatrix = new HCMatrix();
                float UseAngle = (float)Angle;
                // A divider of 360 forbids rotation and 90 snaps it to the nearest quarter turn.
                // For example, 150 gives (195/90) floored to 2, so 180.
                if (AngleDiv == 360)
                {
                    UseAngle = 0;
                }
                else if (AngleDiv == 90)
                {
                    UseAngle = 90 * (int)Math.Floor((UseAngle + 45) / 90);
                }

                MyMatrix.RotateAt((float)UseAngle, new HCPointD(Box.Left + (Box.Width / 2), Box.Top + (Box.Height / 2)));

                HCRectangle GrabRect;
                HCPoint GrabLocation;
                HCPoint[] Points;
                for (int x = 0; x < 3; x++)
                {
                    for (int y = 0; y < 3; y++)
                    {
                        // The plus and minus 10 of the 20-pixel rectangle cancel out: handle (x,
                        // y) sits at Left + x × (Width / 2), Top + y × (Height / 2) with integer
                        // halves, so a 101-wide box puts the middle column 50 pixels in.
                        GrabRect = new HCRectangle(Box.Left - 10 + ((Box.Width / 2) * x), Box.Top - 10 + ((Box.Height / 2) * y), 20, 20);
                        GrabLocation = new HCPoint(GrabRect.Left + 10, GrabRect.Top + 10);
                        Points = new HCPoint[] { GrabLocation };
                        MyMatrix.TransformPoints(Points);
                        MyGrabPoints[x, y] = Points[0];
                    }
                }

                // The rotate handle sits right of the box at mid-height, 10 plus 10 percent of the
                // width out, with the percentage part clamped to 6 to 20 pixels: width 100 gives
                // 20 pixels out, width 300 gives 30 and width 30 gives 16.
                int Data = (int)(Box.Width * 0.1);
                if (Data > 20)
                {
                    Data = 20;
                }

                if (Data < 6)
                {
                    Data = 6;
                }

                GrabRect = new HCRectangle(Box.Right + Data, Box.Top - 10 + (Box.Height / 2), 20, 20);
                GrabLocation = new HCPoint(GrabRect.Left + 10, GrabRect.Top + 10);
                Points = new HCPoint[] { GrabLocation };
                MyMatrix.TransformPoints(Points);
                MyRotatePoint = Points[0];
            }
        }

        /// <summary>
        /// Turns frame values into the pixel box the Draw methods paint into, and applies skew and
        /// rotation to the canvas around the box center. X and Y are the center in the parent's
        /// units; the parent's zoom, rotation and origin come from SBounds.
        /// </summary>
        private HCRectangle GetBox2(HCGraphics Canvas, SpriteBounds SBounds, double X, double Y, double Width, double Height, double Angle, int AngleDiv, double SkewX, double SkewY)
        {
            float UseAngle = (float)Angle;
            // Same snapping as GetGrabs2: with divider 90, 44 becomes 0 and -50 becomes -90.
            if (AngleDiv == 360)
            {
                UseAngle = 0;
            }
            else if (AngleDiv == 90)
            {
                UseAngle = 90 * (int)Math.Floor((UseAngle + 45) / 90);
            }
            
            // The center is scaled by the zoom, turned by the parent angle, then shifted to the
            // parent origin.
            float TempX = (float)(SBounds.ZoomX * X);
            float TempY = (float)(SBounds.ZoomY * Y);

            if (SBounds.Angle != 0)
            {
                Tools.RotatePoint(ref TempX, ref TempY, SBounds.Angle);
            }

            TempX = TempX + SBounds.X;
            TempY = TempY + SBounds.Y;

            float Twidth = (float)(SBounds.ZoomX * Width);
            float THeight = (float)(SBounds.ZoomY * Height);
            // The box extends half its size in each direction from the center.
            float TempLeft = TempX - (Twidth * 0.5f);
            float TempTop = TempY - (THeight * 0.5f);

            // Skew is applied before rotation, both about the center; these change the canvas, and
            // callers undo them with RestoreState.
            if (SkewX != 0 || SkewY != 0)
            {
                Canvas.SkewTransformAt((float)SkewX, (float)SkewY, TempX, TempY);
            }

            if (UseAngle != 0)
            {
                Canvas.RotateTransformAt(UseAngle, TempX, TempY);
            }

            Angle = UseAngle;

            // Right and bottom are rounded separately and the size taken as the difference, so
            // adjacent boxes meet without gaps: left 10.4 and width 20.3 give left 10 and width 21
            // (31 - 10) when rounding to nearest.
            return new HCRectangle(Tools.RoundDouble(TempLeft), Tools.RoundDouble(TempTop), Tools.RoundDouble(TempLeft + Twidth) - Tools.RoundDouble(TempLeft), Tools.RoundDouble(TempTop + THeight) - Tools.RoundDouble(TempTop));
        }

        /// <summary>
        /// Moves the values from frame M toward End by the eased fraction of Span elapsed at Time.
        /// On entry they hold M's own values, as set by GetFrameDetails; a Span of 0 or less leaves
        /// them unchanged.
        /// </summary>
        public void GetTransition2(SpriteBounds SBounds, Frame M, Frame End, double Span, ref double SpanPos, double Time, ref double X, ref double Y, ref double Width, ref double Height, ref double Angle, ref double Opacity, ref double SkewX, ref double SkewY, ref double CAngle, ref double CRadius)
        {
            if (Span > 0)
            {
                // SpanPos is the eased fraction: Time 15 within a frame spanning 10 to 20 gives
                // 0.5 before easing.
                SpanPos = EasingFunctions.Calculate(M.EasingType, ((Time - M.Time) / Span), (int)M.EasingStrength);
                // Follows the arc GetCurve just stored, replacing X and Y with the point at
                // StartAngle plus SweepAngle × SpanPos.
                if (HasCurve)
                {
                    double HANGLE = ((MyCurveDetails.StartAngle + (MyCurveDetails.SweepAngle * SpanPos)) * Math.PI) / 180;
                    X = MyCurveDetails.Center.X + MyCurveDetails.Radius * Math.Cos(HANGLE);
                    Y = MyCurveDetails.Center.Y + MyCurveDetails.Radius * Math.Sin(HANGLE);
                }
                else
                {
                    // Otherwise a straight line: halfway from X 0 to X 100 gives 50.
                    X = X + ((End.X - M.X) * SpanPos);
                    Y = Y + ((End.Y - M.Y) * SpanPos);
                }

                // Size interpolates relative to the start zoom, so a start zoom of 0 would divide
                // by zero; the size is then held at 0 for the whole transition.
                if (M.ZoomX == 0)
                {
                    Width = 0;
                }
                else
                {
                    // This equals 100 × (M.ZoomX × (1 - SpanPos) + End.ZoomX × SpanPos): from zoom
                    // 1 to 2, halfway gives 150.
                    Width = Width * (1 + (SpanPos * End.ZoomX / M.ZoomX) - SpanPos);
                }

                if (M.ZoomY == 0)
                {
                    Height = 0;
                }
                else
                {
                    Height = Height * (1 + (SpanPos * End.ZoomY / M.ZoomY) - SpanPos);
                }

                // The end angle gets the parent angle added, matching the start angle that
                // GetFrameDetails built.
                Angle = GetTransitionAngle(Angle, SBounds.Angle + (double)End.Angle, M.Rotations, M.RotateDir, SpanPos);
                // Opacity moves by the frame difference scaled by the parent opacity: with parent
                // 100, from 0 to 100, halfway gives 50.
                Opacity = Opacity + SBounds.Opacity * ((int)End.Opacity - (int)M.Opacity) * 0.01 * SpanPos;
                // Skew, pivot angle and pivot radius move linearly with the eased fraction.
                SkewX = SkewX + ((double)End.SkewX - (double)M.SkewX) * SpanPos;
                SkewY = SkewY + ((double)End.SkewY - (double)M.SkewY) * SpanPos;
                CAngle = CAngle + (End.CAngle - M.CAngle) * SpanPos;
                CRadius = CRadius + (End.CRadius - M.CRadius) * SpanPos;
            }
        }

        /// <summary>
        /// Fills every ref value for one render, from the runtime State when set, else from frame M
        /// moved toward End for Time. Then, in edit mode, it records the pre-pivot center, and last
        /// it applies the pivot offset.
        /// </summary>
        private void GetFrameDetails(SpriteBounds SBounds, Frame M, Frame End, double Time, ref double X, ref double Y, ref double Width, ref double Height, ref double Opacity, ref double SkewX, ref double SkewY, ref double Angle, ref double CAngle, ref double CRadius, ref bool Visible, bool AllowSkew, ref double SpanPos, bool Edit)
        {
            double Span = 0;

            if (State != null)
            {
                X = State.X;
                Y = State.Y;
                Width = State.Width;
                Height = State.Height;
                // State angle and opacity are combined with the parent's, as frame values are;
                // skew is taken only for items that allow it, and otherwise stays 0.
                Angle = SBounds.Angle + State.Angle;
                Opacity = SBounds.Opacity * State.Opacity * 0.01;
                Visible = State.Visible;
                if (AllowSkew)
                {
                    SkewX = State.SkewX;
                    SkewY = State.SkewY;
                }

                CAngle = State.CAngle;
                CRadius = State.CRadius;
            }
            else
            {
                X = M.X;
                Y = M.Y;
                // A frame zoom of 1 means 100 units, so ZoomX 1.5 gives Width 150.
                Width = 100 * M.ZoomX;
                Height = 100 * M.ZoomY;
                Angle = SBounds.Angle + (double)M.Angle;
                // End is dereferenced here, which is why Render and RenderObjects pass the frame
                // itself when it has no successor, giving Span 0.
                Span = End.Time - M.Time;
                Opacity = SBounds.Opacity * ((int)M.Opacity) * 0.01;
                Visible = M.Visible;
                if (AllowSkew)
                {
                    SkewX = (double)M.SkewX;
                    SkewY = (double)M.SkewY;
                }

                CAngle = M.CAngle;
                CRadius = M.CRadius;
                // GetCurve must run before GetTransition2, which reads the HasCurve and
                // MyCurveDetails it sets.
                GetCurve(M, End, SBounds.X, SBounds.Y, SBounds.ZoomX, SBounds.ZoomY, Edit);
                GetTransition2(SBounds, M, End, Span, ref SpanPos, Time, ref X, ref Y, ref Width, ref Height, ref Angle, ref Opacity, ref SkewX, ref SkewY, ref CAngle, ref CRadius);
            }

            if (Edit)
            {
                // The edit center truncates the zoomed position, before the pivot offset is added.
                MyCenterPoint = new HCPoint((int)(SBounds.X + (SBounds.ZoomX * X)), (int)(SBounds.Y + (SBounds.ZoomY * Y)));
            }

            // The parent angle is taken back out, so the pivot direction is the sprite's own angle
            // plus CAngle: frame angle 30 with CAngle 60 gives 90 degrees.
            Pivot2(M, ref X, ref Y, Angle + CAngle - SBounds.Angle, CRadius);
        }
        #endregion
        #endregion
    }
}
