/*
 * Models a slide-show library item that cycles through a list of images. It keeps one shared
 * ImageList, plus separate playback state for each Sprite that shows the viewer. Settings are read
 * from XML attributes by the XmlNode constructor and written back by ToXml, which only writes
 * values that differ from the field defaults. GetIdDetails(Sprite) registers a sprite the first
 * time it is seen, copying the list into a new ImageViewerState that is also indexed by the
 * sprite's ScriptId. The navigation methods such as Next and OpenIndex find that state by id,
 * while Update moves each visible sprite between Waiting and Transition as time passes and raises
 * OnIndexChanged when the shown image changes. Render and RenderPreview draw the framed viewer and
 * its editor thumbnail.
 */
using LordaNo.CustomValues;
using LordaNo.Controls;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System;
using System.Collections.Generic;
using System.IO;

namespace LordaNo.Animation
{
    /// <summary>
    /// Allow images to be shown in a slide-show type fashion.
    /// </summary>
    [Editable(ReadOnly = true)]
    public class ImageViewer : ILibraryItem, IEditableObject, IAnimatedObject, IPropertyPreview
    {
        public string BodyId;
        /// <summary>
        /// Leaves every setting at its field initializer, which are the same defaults ToXml leaves
        /// out, so a new viewer serialises to a bare element.
        /// </summary>
        public ImageViewer()
        {
        }
        /// <summary>
        /// Reads each setting only when its attribute is present, so a missing attribute keeps the
        /// field default. Only the enum attributes are wrapped in try/catch: unreadable enum text
        /// is ignored. A bad autoplay, loop or allowswipe value goes to Convert.ToBoolean unguarded
        /// and throws.
        /// </summary>
        public ImageViewer(XmlNode N)
        {
            if (N["folder"] != null)
            {
                this.MyFolder = N["folder"].Value;
            }
            if (N["color"] != null)
            {
                // Passes LightGray as the fallback for text that does not convert, which is the
                // same value as the field default.
                MyColor = Tools.ToColor(N["color"].Value, HCColors.LightGray);
            }
            if (N["bordercolor"] != null)
            {
                MyBorderColor = Tools.ToColor(N["bordercolor"].Value, HCColors.DarkGray);
            }
            if (N["borderwidth"] != null)
            {
                MyBorderWidth = Tools.ToInt(N["borderwidth"].Value);
            }
            if (N["transitionlength"] != null)
            {
                MyTransitionLength = Tools.ToDouble(N["transitionlength"].Value);
            }
            if (N["waitlength"] != null)
            {
                MyWaitLength = Tools.ToDouble(N["waitlength"].Value);
            }
            if (N["padding"] != null)
            {
                MyPadding = Tools.ToInt(N["padding"].Value);
            }
            if (N["autoplay"] != null)
            {
                MyAutoPlay = Convert.ToBoolean(N["autoplay"].Value);
            }
            if (N["loop"] != null)
            {
                MyLoop = Convert.ToBoolean(N["loop"].Value);
            }
            if (N["allowswipe"] != null)
            {
                MyAllowSwipe = Convert.ToBoolean(N["allowswipe"].Value);
            }
            if (N["filltype"] != null)
            {
                try
                {
                    // Unlike the later enum attributes, filltype and bordertype are parsed
                    // case-sensitively, so "solid" does not match Solid and the default is kept.
                    MyFillType = (BasicFillTypes)Enum.Parse(typeof(BasicFillTypes), N["filltype"].Value);
                }
                catch { }
            }
            if (N["bordertype"] != null)
            {
                try
                {
                    MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N["bordertype"].Value);
                }
                catch { }
            }
            if (N["imagescale"] != null)
            {
                try
                {
                    // The final true argument makes this parse ignore case, so "center" and
                    // "Center" both select the same member.
                    MyImageScale = (ImageViewScale)Enum.Parse(typeof(ImageViewScale), N["imagescale"].Value, true);
                }
                catch { }
            }
            if (N["transitiondirection"] != null)
            {
                try
                {
                    MyTransitionDirection = (ImageViewTransitionDirection)Enum.Parse(typeof(ImageViewTransitionDirection), N["transitiondirection"].Value, true);
                }
                catch { }
            }
            if (N["imagetransition"] != null)
            {
                try
                {
                    MyImageTransition = (ImageViewTransition)Enum.Parse(typeof(ImageViewTransition), N["imagetransition"].Value, true);
                }
                catch { }
            }
            if (N["onclick"] != null)
            {
                MyOnClick = new Script(N["onclick"].Value);
            }
            if (N["onchange"] != null)
            {
                MyOnChange = new Script(N["onchange"].Value);
            }
            if (N["easingtype"] != null)
            {
                try
                {
                    MyEasingType = (EasingTypes)Enum.Parse(typeof(EasingTypes), N["easingtype"].Value, true);
                }
                catch { }
            }
            if (N["easingstrength"] != null)
            {
                // The number is used as a whole percentage; ToXml writes EasingStrength back out
                // unless it is 100.
                MyEasingStrength = new Percent(Tools.ToInt(N["easingstrength"].Value));
            }
            // Scans the direct children and keeps only ImageList elements. If there are several,
            // each one replaces the previous, so the last one wins.
            for (XmlNode X = N.FirstChild; X != null; X = X.NextSibling)
            {
                switch (X.Name)
                {
                    case "ImageList":
                        MyImageList = new ImageList(X);
                        break;
                }
            }
        }
        /// <summary>
        /// Copies every setting and gives the copy its own ImageList through Duplicate, so editing
        /// one viewer's images does not change the other. Per-sprite playback state is not copied:
        /// the new viewer starts with empty MyDetails and MyIdDetails.
        /// </summary>
        public ImageViewer(ImageViewer NewImageViewer)
        {
            MyEasingStrength = NewImageViewer.EasingStrength;
            MyEasingType = NewImageViewer.EasingType;
            MyColor = NewImageViewer.Color;
            MyBorderColor = NewImageViewer.BorderColor;
            MyBorderWidth = NewImageViewer.BorderWidth;
            MyPadding = NewImageViewer.Padding;
            MyFillType = NewImageViewer.FillType;
            MyBorderType = NewImageViewer.BorderType;
            MyFolder = NewImageViewer.Folder;
            MyImageScale = NewImageViewer.ImageScale;
            MyTransitionDirection = NewImageViewer.TransitionDirection;
            MyImageTransition = NewImageViewer.ImageTransition;
            MyTransitionLength = NewImageViewer.TransitionLength;
            MyWaitLength = NewImageViewer.WaitLength;
            this.MyAutoPlay = NewImageViewer.AutoPlay;
            this.MyLoop = NewImageViewer.Loop;
            this.MyAllowSwipe = NewImageViewer.AllowSwipe;
            MyOnClick = NewImageViewer.OnClick;
            MyOnChange = NewImageViewer.OnChange;
            MyImageList = NewImageViewer.ImageList.Duplicate();
        }
        /// <summary>
        /// Backing delegate for OnIndexChanged. Next, Previous, First, Last, OpenIndex and Update
        /// invoke it with the ScriptId of the state that moved.
        /// </summary>
        private VObjectString IndexChangedHandler;
        /// <summary>
        /// Subscriptions use a compare-and-swap loop rather than a lock, so handlers can be added
        /// or removed from several threads without losing one another's changes.
        /// </summary>
        public event VObjectString OnIndexChanged
        {
            add
            {
                VObjectString TempEvent;
                VObjectString InitialEvent;
                do
                {
                    InitialEvent = IndexChangedHandler;
                    // Combines into a new delegate, because delegates are immutable. If
                    // CompareExchange finds the field changed since it was read, the loop repeats
                    // with the fresh value.
                    TempEvent = (VObjectString)Delegate.Combine(InitialEvent, value);
                }
                while (InitialEvent != System.Threading.Interlocked.CompareExchange<VObjectString>(ref IndexChangedHandler, TempEvent, InitialEvent));
            }
            remove
            {
                VObjectString TempEvent;
                VObjectString InitialEvent;
                do
                {
                    InitialEvent = IndexChangedHandler;
                    // Removing a handler that was never added gives back the same delegate, so the
                    // swap succeeds without changing anything.
                    TempEvent = (VObjectString)Delegate.Remove(InitialEvent, value);
                }
                while (InitialEvent != System.Threading.Interlocked.CompareExchange<VObjectString>(ref IndexChangedHandler, TempEvent, InitialEvent));
            }
        }
        /// <summary>
        /// The capability properties from here through AllowEdit return constants. No instance
        /// setting changes what the host is told about an image viewer.
        /// </summary>
        public bool HasScriptId
        {
            get
            {
                return true;
            }
        }
        public bool HasVerticalText
        {
            get
            {
                return false;
            }
        }
        public bool HasWebPage
        {
            get
            {
                return false;
            }
        }
        public bool HasOuterBorder
        {
            get
            {
                return false;
            }
        }
        public int RotateDivision
        {
            get
            {
                return 90;
            }
        }
        public bool AllowInTimeline
        {
            get
            {
                return false;
            }
        }
        public bool AllowReload
        {
            get
            {
                return false;
            }
        }
        public bool AllowRename
        {
            get
            {
                return true;
            }
        }
        public bool AllowSave
        {
            get
            {
                return false;
            }
        }
        public bool AllowInMovie
        {
            get
            {
                return true;
            }
        }
        public bool AllowConvertToImage
        {
            get
            {
                return false;
            }
        }
        public bool ContainsImages
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Checks only the shared list. Names added to a sprite's own copy through AddUrl are not
        /// seen here.
        /// </summary>
        public bool ContainsImage(string Image)
        {
            return MyImageList != null && MyImageList.Contains(Image);
        }
        public bool AllowFlip
        {
            get
            {
                return false;
            }
        }
        public bool AllowSkew
        {
            get
            {
                return false;
            }
        }
        public bool AllowEdit
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Called for its side effect: it makes sure the sprite has a registered playback state
        /// before any id-based call needs one.
        /// </summary>
        public void AddState(Sprite NewSprite)
        {
            GetIdDetails(NewSprite);
        }
        /// <summary>
        /// Creates state lazily under the instance lock. A new state copies AutoPlay into
        /// CurrentPlaying and takes its own duplicate of the image list, so AddUrl on one sprite
        /// does not touch the others. A null sprite gets a throwaway state that is never stored.
        /// </summary>
        public ImageViewerState GetIdDetails(Sprite NewSprite)
        {
            lock (this)
            {
                if (NewSprite == null)
                {
                    return new ImageViewerState();
                }
                if (!MyDetails.ContainsKey(NewSprite))
                {
                    ImageViewerState D = new ImageViewerState();
                    D.CurrentPlaying = AutoPlay;
                    D.List = MyImageList.Duplicate();
                    MyDetails.Add(NewSprite, D);
                    // The id index keeps the first sprite registered for each ScriptId. A later
                    // sprite with the same id still gets its own state in MyDetails, but id-based
                    // calls keep reaching the first one.
                    if (!string.IsNullOrEmpty(NewSprite.ScriptId))
                    {
                        if (!MyIdDetails.ContainsKey(NewSprite.ScriptId))
                        {
                            MyIdDetails.Add(NewSprite.ScriptId, D);
                        }
                    }
                    else if (!MyIdDetails.ContainsKey(""))
                    {
                        // Sprites without a ScriptId share the empty-string key. The first of them
                        // owns it, which is the entry GetIdDetails(string) finds for a null or
                        // empty id.
                        MyIdDetails.Add("", D);
                    }
                }
            }
            // By this point the sprite is known to be in MyDetails, either from before or from the
            // add just above.
            return MyDetails[NewSprite];
        }
        public double GetEditorImageRatio()
        {
            return 1;
        }
        /// <summary>
        /// Maps null to "" so unnamed sprites are found through the shared empty key. It returns
        /// null for an id no sprite has registered, and the callers in this class use the result
        /// directly, so a sprite with that id must have gone through GetIdDetails(Sprite) first.
        /// </summary>
        public ImageViewerState GetIdDetails(string NewId)
        {
            if (NewId == null)
            {
                NewId = "";
            }
            if (MyIdDetails.ContainsKey(NewId))
            {
                return MyIdDetails[NewId];
            }
            return null;
        }
        /// <summary>
        /// Appends to that sprite's own list copy only. The shared ImageList and other sprites'
        /// lists are unchanged.
        /// </summary>
        public void AddUrl(string ScriptId, string Name, string Url)
        {
            ImageViewerState D = GetIdDetails(ScriptId);
            D.List.Value.Add(new ImageListItem(Name, Url));
        }
        /// <summary>
        /// Clears URLs from the shared list and from every per-sprite copy. MyIdDetails holds the
        /// same state objects, so it needs no separate pass.
        /// </summary>
        public void ClearUrls()
        {
            MyImageList.ClearUrls();
            lock (this)
            {
                foreach (ImageViewerState D in MyDetails.Values)
                {
                    D.List.ClearUrls();
                }
            }
        }
        /// <summary>
        /// Only acts while Waiting, so a Next that arrives mid-transition is dropped rather than
        /// queued. Without Loop it stops at the last image. With Loop it wraps around: with 3
        /// images and CurrentImage 2, it moves to 0.
        /// </summary>
        public void Next(string ScriptId)
        {
            ImageViewerState D = GetIdDetails(ScriptId);
            if (D.CurrentState == ImageViewState.Waiting)
            {
                if (!this.Loop)
                {
                    if (D.CurrentImage >= D.List.Count - 1)
                    {
                        return;
                    }
                }
                // Resetting the clock makes Update time the new Transition from zero. LastImage
                // keeps the outgoing index for drawing the change between images.
                D.CurrentStateTime = 0;
                D.LastImage = D.CurrentImage;
                D.CurrentImage++;
                if (D.CurrentImage >= D.List.Count)
                {
                    D.CurrentImage = 0;
                }
                D.CurrentState = ImageViewState.Transition;
                if (IndexChangedHandler != null)
                {
                    IndexChangedHandler.Invoke(this, ScriptId);
                }
            }
        }
        /// <summary>
        /// Mirrors Next but moves backwards. With Loop and CurrentImage 0 on a 4-image list it
        /// wraps to 3; without Loop it does nothing at index 0.
        /// </summary>
        public void Previous(string ScriptId)
        {
            ImageViewerState D = GetIdDetails(ScriptId);
            if (D.CurrentState == ImageViewState.Waiting)
            {
                if (!this.Loop)
                {
                    if (D.CurrentImage <= 0)
                    {
                        return;
                    }
                }
                // Previous and First set MoveNext false, while Last and Update set it true.
                D.MoveNext = false;
                D.CurrentStateTime = 0;
                D.LastImage = D.CurrentImage;
                D.CurrentImage--;
                if (D.CurrentImage < 0)
                {
                    D.CurrentImage = D.List.Count - 1;
                }
                D.CurrentState = ImageViewState.Transition;
                if (IndexChangedHandler != null)
                {
                    IndexChangedHandler.Invoke(this, ScriptId);
                }
            }
        }
        /// <summary>
        /// Jumps straight to index 0 from any other image, regardless of Loop. It is skipped when
        /// already there or when a transition is under way.
        /// </summary>
        public void First(string ScriptId)
        {
            ImageViewerState D = GetIdDetails(ScriptId);
            if (D.CurrentState == ImageViewState.Waiting && D.CurrentImage != 0)
            {
                D.MoveNext = false;
                D.CurrentStateTime = 0;
                D.LastImage = D.CurrentImage;
                D.CurrentImage = 0;
                D.CurrentState = ImageViewState.Transition;
                if (IndexChangedHandler != null)
                {
                    IndexChangedHandler.Invoke(this, ScriptId);
                }
            }
        }
        /// <summary>
        /// Jumps to the last index and sets MoveNext true. It is skipped during a transition or
        /// when already on the last image.
        /// </summary>
        public void Last(string ScriptId)
        {
            ImageViewerState D = GetIdDetails(ScriptId);
            if (D.CurrentState == ImageViewState.Waiting && D.CurrentImage != D.List.Count - 1)
            {
                D.MoveNext = true;
                D.CurrentStateTime = 0;
                D.LastImage = D.CurrentImage;
                D.CurrentImage = D.List.Count - 1;
                D.CurrentState = ImageViewState.Transition;
                if (IndexChangedHandler != null)
                {
                    IndexChangedHandler.Invoke(this, ScriptId);
                }
            }
        }
        /// <summary>
        /// Unlike the step methods, this does not wait for Waiting, so it can replace a transition
        /// that is in progress and restart its clock. An index outside 0 to Count-1 is ignored and
        /// raises no event.
        /// </summary>
        public void OpenIndex(string ScriptId, int Index)
        {
            ImageViewerState D = GetIdDetails(ScriptId);
            if (D.CurrentImage == Index)
            {
                return;
            }
            if (Index >= 0 && Index < D.List.Count)
            {
                D.LastImage = D.CurrentImage;
                D.CurrentImage = Index;
                D.CurrentState = ImageViewState.Transition;
                D.CurrentStateTime = 0;
                if (IndexChangedHandler != null)
                {
                    IndexChangedHandler.Invoke(this, ScriptId);
                }
            }
        }
        /// <summary>
        /// Opens the first entry whose Name matches exactly. If no entry matches, nothing happens.
        /// </summary>
        public void OpenImage(string ScriptId, string Name)
        {
            ImageViewerState D = GetIdDetails(ScriptId);
            for (int i = 0; i < D.List.Count; i++)
            {
                if (D.List[i].Name == Name)
                {
                    OpenIndex(ScriptId, i);
                    break;
                }
            }
        }
        /// <summary>
        /// Returns the name of the current entry, or null when the sprite's list is empty.
        /// </summary>
        public string GetImage(string ScriptId)
        {
            ImageViewerState D = GetIdDetails(ScriptId);
            if (D.List.Count == 0)
            {
                return null;
            }
            else
            {
                return D.List[D.CurrentImage].Name;
            }
        }
        public int GetIndex(string ScriptId)
        {
            ImageViewerState D = GetIdDetails(ScriptId);
            return D.CurrentImage;
        }
        /// <summary>
        /// Advances each registered sprite by TimeChange. Sprites that are not playing are only
        /// moved while a transition started by a navigation call finishes, and sprites that are not
        /// visible do not advance at all. The event is raised inside the lock, once per sprite
        /// whose index changed during this pass.
        /// </summary>
        public void Update(double TimeChange, double MovieSpeed)
        {

            lock (this)
            {
                // This is the live MyDetails dictionary. The lookup below finds existing keys and
                // adds nothing, so the dictionary is not modified while it is enumerated.
                var DictClone = MyDetails;
                foreach (var D in DictClone)
                {
                    // Re-enters the same lock on this thread, which Monitor allows, and returns
                    // the existing state for the key.
                    ImageViewerState State = GetIdDetails(D.Key);
                    int OldImage = State.CurrentImage;
                    if (State.CurrentPlaying || State.CurrentState == ImageViewState.Transition)
                    {
                        if (D.Key.IsCurrentVisible)
                        {
                            State.CurrentStateTime += TimeChange;
                            switch (State.CurrentState)
                            {
                                // A non-looping sprite on its last image breaks out early and
                                // stays Waiting; its time keeps growing, but it never advances.
                                case ImageViewState.Waiting:
                                    State.MoveNext = true;
                                    if (!this.Loop)
                                    {
                                        if (State.CurrentImage >= State.List.Count - 1)
                                        {
                                            break;
                                        }
                                    }
                                    // Uses a strict comparison. With WaitLength 60 and TimeChange
                                    // 1, the time reaches 61 on the 61st call, and that call
                                    // starts the transition.
                                    if (State.CurrentStateTime > WaitLength)
                                    {
                                        State.CurrentStateTime = 0;
                                        State.LastImage = State.CurrentImage;
                                        State.CurrentImage++;
                                        if (State.CurrentImage >= State.List.Count)
                                        {
                                            State.CurrentImage = 0;
                                        }
                                        State.CurrentState = ImageViewState.Transition;
                                    }
                                    break;
                                case ImageViewState.Transition:
                                    // When ImageTransition is None, TransitionLength reads as 0,
                                    // so any positive TimeChange ends the transition on the next
                                    // call.
                                    if (State.CurrentStateTime > TransitionLength)
                                    {
                                        State.CurrentStateTime = 0;
                                        State.CurrentState = ImageViewState.Waiting;
                                        State.MoveNext = true;
                                    }
                                    break;
                            }
                        }
                    }
                    // Only the Waiting branch changes CurrentImage in this method, so the event
                    // here marks an automatic advance. Manual moves already raised their own
                    // event.
                    if (OldImage != State.CurrentImage)
                    {
                        if (IndexChangedHandler != null)
                        {
                            IndexChangedHandler.Invoke(this, D.Key.ScriptId);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Drops all per-sprite state, so each sprite is registered again, with a fresh copy of the
        /// list, the next time GetIdDetails(Sprite) sees it. URLs are also cleared from the shared
        /// list.
        /// </summary>
        public void Reset()
        {
            MyDetails.Clear();
            MyIdDetails.Clear();
            MyImageList.ClearUrls();
        }
        /// <summary>
        /// Saved and copied with the other settings. Unlike most setters, Folder's setter raises no
        /// GlobalChange notification.
        /// </summary>
        string MyFolder;
        public string Folder
        {
            get
            {
                return MyFolder;
            }
            set
            {
                MyFolder = value;
            }
        }
        public HCSize DefaultSize
        {
            get { return new HCSize(300, 200); }
        }
        public LibraryItemTypes Type
        {
            get
            {
                return LibraryItemTypes.ImageViewer;
            }
        }
        public ILibraryItem Duplicate()
        {
            return new ImageViewer(this);
        }
        /// <summary>
        /// Starts empty, so a viewer built without an ImageList child still has a list to count and
        /// duplicate.
        /// </summary>
        ImageList MyImageList = new ImageList();
        /// <summary> List of images in this image viewer.</summary>
        [Editable(Custom = true, Icon = "ImageSequence", Help = "~ImageListHelp")]
        public ImageList ImageList
        {
            get
            {
                return MyImageList;
            }
            // Replacing the list does not reach sprites that are already registered: they keep the
            // copy taken when they were first seen until Reset clears them.
            set
            {
                if (MyImageList != value)
                {
                    MyImageList = value;
                    GlobalChange.ChangeValue(this, "ImageList");
                }
            }
        }
        Script MyOnClick;
        [Editable(Help = "~OnClickHelp", Variables = new string[] { "Index:Number", "Image:String" })]
        public Script OnClick
        {
            get
            {
                return MyOnClick;
            }
            // Notifies on every assignment, even when the value is the same, because there is no
            // equality check here.
            set
            {
                MyOnClick = value;
                GlobalChange.ChangeValue(this, "OnClick");
            }
        }
        Script MyOnChange;
        [Editable(Help = "~OnChangeHelp", Variables = new string[] { "Index:Number", "Image:String" })]
        public Script OnChange
        {
            get
            {
                return MyOnChange;
            }
            set
            {
                MyOnChange = value;
                GlobalChange.ChangeValue(this, "OnChange");
            }
        }
        BasicFillTypes MyFillType = BasicFillTypes.Solid;
        [Editable(Help = "~FillTypeHelp")]
        public BasicFillTypes FillType
        {
            get
            {
                return MyFillType;
            }
            set
            {
                if (MyFillType != value)
                {
                    MyFillType = value;
                    GlobalChange.ChangeValue(this, "FillType");
                }
            }
        }
        HCColor MyColor = HCColors.LightGray;
        [Editable(Help = "~ColorHelp")]
        public HCColor Color
        {
            get
            {
                return MyColor;
            }
            set
            {
                if (MyColor != value)
                {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                }
            }
        }
        BorderTypes MyBorderType = BorderTypes.None;
        [Editable(Help = "~BorderTypeHelp")]
        public BorderTypes BorderType
        {
            get
            {
                return MyBorderType;
            }
            set
            {
                if (MyBorderType != value)
                {
                    MyBorderType = value;
                    GlobalChange.ChangeValue(this, "BorderType");
                }
            }
        }
        HCColor MyBorderColor = HCColors.DarkGray;
        /// <summary>
        /// RequiresValue ties this setting to BorderType not being None.
        /// </summary>
        [Editable(RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderColorHelp")]
        public HCColor BorderColor
        {
            get
            {
                return MyBorderColor;
            }
            set
            {
                if (MyBorderColor != value)
                {
                    MyBorderColor = value;
                    GlobalChange.ChangeValue(this, "BorderColor");
                }
            }
        }
        int MyBorderWidth = 1;
        [Editable(Min = 0, Max = 100, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
        public int BorderWidth
        {
            get
            {
                return MyBorderWidth;
            }
            set
            {
                if (MyBorderWidth != value)
                {
                    MyBorderWidth = value;
                    GlobalChange.ChangeValue(this, "BorderWidth");
                }
            }
        }
        int MyPadding = 1;
        [Editable(Min = 0, Max = 100, Help = "~PaddingHelp")]
        public int Padding
        {
            get
            {
                return MyPadding;
            }
            set
            {
                if (MyPadding != value)
                {
                    MyPadding = value;
                    GlobalChange.ChangeValue(this, "Padding");
                }
            }
        }
        bool MyAutoPlay = true;
        [Editable(Help = "~ImageViewerAutoPlayHelp")]
        public bool AutoPlay
        {
            get
            {
                return MyAutoPlay;
            }
            set
            {
                if (MyAutoPlay != value)
                {
                    MyAutoPlay = value;
                    GlobalChange.ChangeValue(this, "AutoPlay");
                }
            }
        }
        bool MyLoop = true;
        [Editable(Help = "~ImageViewerLoopHelp")]
        public bool Loop
        {
            get
            {
                return MyLoop;
            }
            set
            {
                if (MyLoop != value)
                {
                    MyLoop = value;
                    GlobalChange.ChangeValue(this, "Loop");
                }
            }
        }
        bool MyAllowSwipe = false;
        [Editable(Help = "~AllowSwipeHelp", Version = 2)]
        public bool AllowSwipe
        {
            get
            {
                return MyAllowSwipe;
            }
            set
            {
                if (MyAllowSwipe != value)
                {
                    MyAllowSwipe = value;
                    GlobalChange.ChangeValue(this, "AllowSwipe");
                }
            }
        }
        ImageViewScale MyImageScale = ImageViewScale.Center;
        [Editable(Help = "~ImageScaleHelp")]
        public ImageViewScale ImageScale
        {
            get
            {
                return MyImageScale;
            }
            set
            {
                if (MyImageScale != value)
                {
                    MyImageScale = value;
                    GlobalChange.ChangeValue(this, "ImageScale");
                }
            }
        }
        ImageViewTransition MyImageTransition = ImageViewTransition.Slide;
        [Editable(Help = "~ImageTransitionHelp")]
        public ImageViewTransition ImageTransition
        {
            get
            {
                return MyImageTransition;
            }
            set
            {
                if (MyImageTransition != value)
                {
                    MyImageTransition = value;
                    GlobalChange.ChangeValue(this, "ImageTransition");
                }
            }
        }
        /// <summary>
        /// Named as a string in the Requires list on TransitionDirection, so renaming this property
        /// breaks that link without a compile error.
        /// </summary>
        public bool HasDirection
        {
            get
            {
                return (MyImageTransition == ImageViewTransition.Slide || MyImageTransition == ImageViewTransition.SlideOver);
            }
        }
        ImageViewTransitionDirection MyTransitionDirection = ImageViewTransitionDirection.RightToLeft;
        [Editable(Requires = new string[] { "HasDirection" }, Help = "~TransitionDirectionHelp")]
        public ImageViewTransitionDirection TransitionDirection
        {
            get
            {
                return MyTransitionDirection;
            }
            set
            {
                if (MyTransitionDirection != value)
                {
                    MyTransitionDirection = value;
                    GlobalChange.ChangeValue(this, "TransitionDirection");
                }
            }
        }
        double MyTransitionLength = 12;
        [Editable(Min = 0, RequiresValue = new string[] { "ImageTransition", "!None" }, Help = "~TransitionLengthHelp")]
        public double TransitionLength
        {
            // Returns 0 when there is no transition effect, but keeps the stored length. ToXml
            // still writes that stored length whenever it is not 12.
            get
            {
                if (MyImageTransition == ImageViewTransition.None)
                {
                    return 0;
                }
                return MyTransitionLength;
            }
            set
            {
                if (MyTransitionLength != value)
                {
                    MyTransitionLength = value;
                    GlobalChange.ChangeValue(this, "TransitionLength");
                }
            }
        }
        double MyWaitLength = 60;
        [Editable(Min = 1, Help = "~WaitLengthHelp")]
        public double WaitLength
        {
            get
            {
                return MyWaitLength;
            }
            set
            {
                if (MyWaitLength != value)
                {
                    MyWaitLength = value;
                    GlobalChange.ChangeValue(this, "WaitLength");
                }
            }
        }
        EasingTypes MyEasingType = EasingTypes.EaseLinear;
        [Editable(Help = "~ImageViewerEasingTypeHelp")]
        public EasingTypes EasingType
        {
            get
            {
                return MyEasingType;
            }
            set
            {
                if (MyEasingType != value)
                {
                    MyEasingType = value;
                    GlobalChange.ChangeValue(this, "EasingType");
                }
            }
        }
        /// <summary>
        /// Referenced as "!Linear" by EasingStrength's Requires, which ties that setting to a
        /// non-linear easing type.
        /// </summary>
        public bool Linear
        {
            get
            {
                return MyEasingType == EasingTypes.EaseLinear;
            }
        }
        Percent MyEasingStrength = new Percent(100);
        [Editable(Min = 0, Max = 100, Requires = new string[] { "!Linear" }, Help = "~EasingStrengthHelp")]
        public Percent EasingStrength
        {
            get
            {
                return MyEasingStrength;
            }
            set
            {
                if (MyEasingStrength != value)
                {
                    MyEasingStrength = value;
                    GlobalChange.ChangeValue(this, "EasingStrength");
                }
            }
        }
        /// <summary>
        /// This item has no single value: the getter always gives null and assignments are ignored.
        /// </summary>
        public object Value
        {
            get
            {
                return null;
            }
            set { }
        }
        /// <summary>
        /// Holds one playback state per sprite. It is read and written under lock(this), except for
        /// the final lookup in GetIdDetails(Sprite).
        /// </summary>
        Dictionary<Sprite, ImageViewerState> MyDetails = new Dictionary<Sprite, ImageViewerState>();
        /// <summary>
        /// Holds the same state objects, keyed by ScriptId, with "" for unnamed sprites. Only the
        /// first sprite per key is kept.
        /// </summary>
        Dictionary<string, ImageViewerState> MyIdDetails = new Dictionary<string, ImageViewerState>();
        public void Dispose()
        {
        }
        public HCImage GetEditorImage()
        {
            return ImageManager.Get("ImageViewer");
        }
        /// <summary>
        /// Builds the "~"-prefixed text key from the runtime type name, the same key style used by
        /// the Help strings.
        /// </summary>
        public LangText GetEditorName()
        {
            return new LangText("~" + GetType().Name);
        }
        /// <summary>
        /// Writes only attributes that differ from the field defaults. Those defaults match the
        /// constructor's fallbacks, so an omitted attribute reads back as the same value. The bool
        /// flags are written with ToString as True or False, which Convert.ToBoolean reads back.
        /// </summary>
        public string ToXml(string Name)
        {
            // Add properties
            HCStringBuilder tstr = new HCStringBuilder();
            tstr.Append("\t\t<ImageViewer name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(MyFolder))
            {
                tstr.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }
            if (MyColor != HCColors.LightGray)
            {
                tstr.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");
            }
            if (MyBorderColor != HCColors.DarkGray)
            {
                tstr.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");
            }
            if (MyFillType != BasicFillTypes.Solid)
            {
                tstr.Append(" filltype=\"" + MyFillType.ToString() + "\"");
            }
            if (MyBorderType != BorderTypes.None)
            {
                tstr.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
            }
            if (MyBorderWidth != 1)
            {
                tstr.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
            }
            if (MyPadding != 1)
            {
                tstr.Append(" padding=\"" + MyPadding.ToString() + "\"");
            }
            if (MyImageScale != ImageViewScale.Center)
            {
                tstr.Append(" imagescale=\"" + MyImageScale.ToString() + "\"");
            }
            if (MyImageTransition != ImageViewTransition.Slide)
            {
                tstr.Append(" imagetransition=\"" + MyImageTransition.ToString() + "\"");
            }
            if (MyTransitionDirection != ImageViewTransitionDirection.RightToLeft)
            {
                tstr.Append(" transitiondirection=\"" + MyTransitionDirection.ToString() + "\"");
            }
            if (MyTransitionLength != 12)
            {
                tstr.Append(" transitionlength=\"" + MyTransitionLength.ToString() + "\"");
            }
            if (MyWaitLength != 60)
            {
                tstr.Append(" waitlength=\"" + MyWaitLength.ToString() + "\"");
            }
            if (this.MyAutoPlay == false)
            {
                tstr.Append(" autoplay=\"" + this.MyAutoPlay + "\"");
            }
            if (this.MyLoop == false)
            {
                tstr.Append(" loop=\"" + this.MyLoop + "\"");
            }
            if (this.MyAllowSwipe == true)
            {
                tstr.Append(" allowswipe=\"" + this.MyAllowSwipe + "\"");
            }
            // Compares the Percent directly with the default of 100, the same value the field
            // starts with.
            if (EasingStrength != 100)
            {
                tstr.Append(" easingstrength=\"" + EasingStrength + "\"");
            }
            if (MyEasingType != EasingTypes.EaseLinear)
            {
                tstr.Append(" easingtype=\"" + EasingType + "\"");
            }
            // Empty scripts are left out, so reading the XML back leaves OnClick and OnChange at
            // their initial value.
            if (!string.IsNullOrEmpty(MyOnClick))
            {
                tstr.Append(" onclick=\"" + Tools.AttEncode(MyOnClick) + "\"");
            }
            if (!string.IsNullOrEmpty(MyOnChange))
            {
                tstr.Append(" onchange=\"" + Tools.AttEncode(MyOnChange) + "\"");
            }
            // Closes the opening tag. The image list follows as child XML only when it has
            // entries, which the constructor reads back as its ImageList child.
            tstr.Append(" >\r\n");
            if (MyImageList.Count > 0)
            {
                tstr.Append(MyImageList.ToXml());
            }
            tstr.Append("\t\t</ImageViewer>\r\n");
            return tstr.ToString();
        }
        /// <summary>
        /// Compares only the five fill and border settings. Padding, images, timing and scripts do
        /// not affect whether two viewers share a style.
        /// </summary>
        public bool MatchesStyle(ImageViewer NewImageViewer)
        {
            if (NewImageViewer.BorderColor != this.BorderColor)
            {
                return false;
            }
            if (NewImageViewer.BorderType != this.BorderType)
            {
                return false;
            }
            if (NewImageViewer.BorderWidth != this.BorderWidth)
            {
                return false;
            }
            if (NewImageViewer.Color != this.Color)
            {
                return false;
            }
            if (NewImageViewer.FillType != this.FillType)
            {
                return false;
            }
            return true;
        }
        public string SortName
        {
            get { return null; }
        }
        /// <summary>
        /// Draws a square thumbnail of side Box.Height - 2 at the left of the row, with its label
        /// to the right. For a 20-pixel-high box, the square is 18 by 18 at (Left+1, Top+1), and
        /// the shadow is the same size offset by 2 more pixels.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            // Shadow
            Canvas.FillRectangle(ArtColors.ShadowBrush, new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
            // These bounds are reused by the fill, the centred first image and the border, so all
            // three line up.
            HCRectangle Bounds = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            if (FillType != BasicFillTypes.None)
            {
                HCBrush Brush = null;

                if (FillType == BasicFillTypes.Solid) Brush = new HCBrush(Color);
                Canvas.FillRectangle(Brush, Bounds);
                Brush.Dispose();
            }
            // Only the first image is shown, and only when State is a Library containing an entry
            // of type Image with that name.
            if (ImageList.Count > 0 && State is Library)
            {
                ILibraryItem LIBI = ((Library)State)[ImageList[0].Name];
                if (LIBI != null)
                {
                    if (LIBI.Type == LibraryItemTypes.Image)
                    {
                        HCImage img = (HCImage)LIBI.Value;
                        if (img != null)
                        {
                            Art.DrawImageInCentre(Canvas, img, new HCRectangle(Bounds.Left + 2, Bounds.Top + 2, Bounds.Width - 4, Bounds.Height - 4));
                        }
                    }
                }
            }
            if (BorderType != BorderTypes.None)
            {
                // Scales the border down for the small thumbnail: widths 1 to 3 draw with 1 pixel,
                // 4 to 7 with 2, and 8 and above with 3.
                int PenWidth = 0;
                if ((BorderWidth > 0) && (BorderWidth < 4))
                {
                    PenWidth = 1;
                }
                else if ((BorderWidth >= 4) && (BorderWidth < 8))
                {
                    PenWidth = 2;
                }
                else
                {
                    PenWidth = 3;
                }
                HCPen Pen = new HCPen(BorderColor, PenWidth);
                Pen.DashStyle = BorderType;
                Canvas.DrawRectangle(Pen, Bounds);
                Pen.Dispose();
            }
            // The label starts 4 pixels past the thumbnail square and takes the rest of the row's
            // width.
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }
        /// <summary>
        /// Draws at full size with the real BorderWidth. Unlike RenderPreview, it passes State on
        /// as a Library without checking the type, so State must be a Library whenever the list has
        /// images.
        /// </summary>
        public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
        {
            HCPath Path = new HCPath();
            Path.AddLine(Box.Left, Box.Top, Box.Right, Box.Top);
            Path.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
            // Two edge lines, the top going right and the bottom going left; CloseAllFigures joins
            // their ends into the full rectangle used for both fill and border.
            Path.CloseAllFigures();
            if (FillType != BasicFillTypes.None)
            {
                HCBrush Brush = null;

                if (FillType == BasicFillTypes.Solid) Brush = new HCBrush(Color);
                Canvas.FillPath(Brush, Path);

                Brush.Dispose();
            }
            if (BorderType != BorderTypes.None)
            {
                HCPen Pen = new HCPen(BorderColor, BorderWidth);
                Pen.DashStyle = BorderType;
                Canvas.DrawPath(Pen, Path);
                Pen.Dispose();
            }
            if (ImageList.Count > 0)
            {
                // Passes a null sprite and true, handing the image drawing for the whole box to
                // Sprite.DrawViewerImage.
                Sprite.DrawViewerImage(Canvas, null, this, (Library)State, Box, true);
            }
        }
    }
}
