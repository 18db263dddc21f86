/*
 * Defines a library item that plays a list of images as a frame sequence, with folder, scale,
 * autoplay, loop and speed settings that load from and save to XML. Each sprite that shows the
 * sequence gets its own playback state, created lazily by GetIdDetails(Sprite) with a private copy
 * of the image list, so sprites advance independently and URLs added for one sprite stay local to
 * it. States are also indexed by the sprite's script id, which the script-facing methods such as
 * Next, OpenImage and SetSpeed use to reach them. Update is called with elapsed time to step every
 * playing, visible sprite. Reset drops all states, so script ids resolve again only after sprites
 * register anew.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Utilities;

using PeldeLia.Languages;

using LordaNo.CustomValues;

namespace LordaNo.Animation
{
    public class ImageSequence : ILibraryItem, IEditableObject, IAnimatedObject
    {
        #region Variables
        private string MyFolder;
        private ImageViewScale MyImageScale;
        /// <summary>
        /// Template list that every new per-sprite state copies through Duplicate; changing it
        /// later does not touch states already created, except through ClearUrls.
        /// </summary>
        private LordaNo.CustomValues.ImageList MyImageList = new LordaNo.CustomValues.ImageList();
        private bool MyAutoPlay = true;
        private bool MyLoop = true;
        private double MySpeed = 1;
        #endregion Variables

        #region Constructor
        /// <summary>
        /// Per-sprite playback state, keyed by the sprite itself; guarded by lock(this) in
        /// GetIdDetails(Sprite), ClearUrls and Update.
        /// </summary>
        private Dictionary<Sprite, ImageViewerState> MyDetails = new Dictionary<Sprite, ImageViewerState>();
        /// <summary>
        /// The same state objects as MyDetails, keyed by script id so script calls can find them;
        /// sprites with a null or empty ScriptId are never entered here.
        /// </summary>
        private Dictionary<string, ImageViewerState> MyIdDetails = new Dictionary<string, ImageViewerState>();

        public ImageSequence()
        {
        }

        /// <summary>
        /// Reads settings from XML attributes; an attribute that is absent leaves the field
        /// initializer's default in place (autoplay and loop true, speed 1).
        /// </summary>
        public ImageSequence(PeldeLia.Xml.XmlNode N)
        {
            if (N["folder"] != null)
            {
                MyFolder = N["folder"].Value;
            }

            if (N["autoplay"] != null)
            {
                MyAutoPlay = Convert.ToBoolean(N["autoplay"].Value);
            }

            if (N["loop"] != null)
            {
                MyLoop = Convert.ToBoolean(N["loop"].Value);
            }

            if (N["speed"] != null)
            {
                MySpeed = Tools.ToDouble(N["speed"].Value);
            }

            if (N["imagescale"] != null)
            {
                // A scale name that does not parse, compared case-insensitively, is swallowed and
                // leaves MyImageScale at the enum's default value.
                try
                {
                    MyImageScale = (ImageViewScale)Enum.Parse(typeof(ImageViewScale), N["imagescale"].Value, true);
                }
                catch
                {
                }
            }

            // Each ImageList child replaces the current list, so when several appear the last one
            // wins.
            for (XmlNode XNode = N.FirstChild; XNode != null; XNode = XNode.NextSibling)
            {
                switch (XNode.Name)
                {
                    case "ImageList":

                        MyImageList = new ImageList(XNode);
                        break;
                }
            }
        }
        /// <summary>
        /// Copies settings and a duplicate of the image list; per-sprite playback state is not
        /// copied, so the new item starts with empty dictionaries.
        /// </summary>
        public ImageSequence(ImageSequence NewImageSequence)
        {
            MyFolder = NewImageSequence.Folder;

            MyImageScale = NewImageSequence.ImageScale;

            MyAutoPlay = NewImageSequence.AutoPlay;
            MyLoop = NewImageSequence.Loop;
            MySpeed = NewImageSequence.Speed;

            MyImageList = NewImageSequence.ImageList.Duplicate();
        }

        #endregion

        /// <summary>
        /// The constant capability flags below tell the editor and library which operations and
        /// features this item type supports.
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
                return true;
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
        /// Checks only the template list, not the per-sprite copies that AddUrl can extend.
        /// </summary>
        public bool ContainsImage(string Image)
        {
            if (MyImageList != null)
            {
                return MyImageList.Contains(Image);
            }
            return false;
        }



        public bool AllowFlip
        {
            get
            {
                return true;
            }
        }
        public bool AllowSkew
        {
            get
            {
                return true;
            }
        }
        public bool AllowEdit
        {
            get { return false; }
        }
        /// <summary>
        /// Registers a sprite by creating its state if needed; the returned state is discarded.
        /// </summary>
        public void AddState(Sprite NewSprite)
        {
            ImageViewerState Newst = GetIdDetails(NewSprite);
        }

        /// <summary>
        /// Creates the sprite's state on first request, starting it with AutoPlay and Speed and its
        /// own duplicate of the template list. If two sprites share a ScriptId, only the first one
        /// registered is reachable by that id, and later ones keep a state reachable only by
        /// sprite.
        /// </summary>
        public ImageViewerState GetIdDetails(Sprite NewSprite)
        {
            lock (this)
            {
                if (MyDetails.ContainsKey(NewSprite) == false)
                {
                    ImageViewerState NewST = new ImageViewerState();
                    NewST.CurrentPlaying = AutoPlay;
                    NewST.Speed = Speed;

                    NewST.List = MyImageList.Duplicate();

                    MyDetails.Add(NewSprite, NewST);

                    if (String.IsNullOrEmpty(NewSprite.ScriptId) == false)
                    {
                        if (MyIdDetails.ContainsKey(NewSprite.ScriptId) == false)
                        {
                            MyIdDetails.Add(NewSprite.ScriptId, NewST);
                        }
                    }
                }
            }
            return MyDetails[NewSprite];
        }

        public double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>
        /// Returns null when no sprite with this id is registered; because empty ids are never
        /// stored, a null or empty id always yields null.
        /// </summary>
        public ImageViewerState GetIdDetails(string NewId)
        {
            if (NewId == null)
            {
                NewId = String.Empty;
            }
            if (MyIdDetails.ContainsKey(NewId))
            {
                return MyIdDetails[NewId];
            }
            return null;
        }

        /// <summary>
        /// Steps forward one frame unless already on the last frame with Loop off. Example with 3
        /// images: frame 2 with Loop on goes to 3, which wraps to 0; with Loop off it stays at 2. A
        /// step resets the time accumulated toward the next frame.
        /// </summary>
        public void Next(string ScriptId)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);

            if (Newst.CurrentImage < Newst.List.Count - 1 || Loop)
            {
                Newst.CurrentImage++;

                if (Newst.CurrentImage >= Newst.List.Count)
                {
                    Newst.CurrentImage = 0;
                }
                Newst.CurrentStateTime = 0;
            }

        }

        /// <summary>
        /// Mirror of Next: frame 0 with Loop on wraps to the last index, Count - 1; with Loop off
        /// it stays at 0.
        /// </summary>
        public void Previous(string ScriptId)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);

            if (Newst.CurrentImage > 0 || Loop)
            {
                Newst.CurrentImage--;

                if (Newst.CurrentImage < 0)
                {
                    Newst.CurrentImage = Newst.List.Count - 1;
                }
                Newst.CurrentStateTime = 0;
            }
        }

        /// <summary>
        /// Resets the frame time only when the frame actually changes, so calling First while
        /// already on frame 0 keeps the timing in progress.
        /// </summary>
        public void First(string ScriptId)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);
            if (Newst.CurrentImage != 0)
            {
                Newst.CurrentImage = 0;
                Newst.CurrentStateTime = 0;
            }

        }

        public void Last(string ScriptId)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);
            if (Newst.CurrentImage != (Newst.List.Count - 1))
            {
                Newst.CurrentImage = Newst.List.Count - 1;
                Newst.CurrentStateTime = 0;
            }
        }

        /// <summary>
        /// Returns the name of the current frame from the sprite's own list, or null when that list
        /// is empty.
        /// </summary>
        public string GetImage(string ScriptId)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);

            if (Newst.List.Count == 0)
            {
                return null;
            }
            return Newst.List[Newst.CurrentImage].Name;
        }

        public int GetIndex(string ScriptId)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);

            return Newst.CurrentImage;
        }


        public void SetSpeed(string ScriptId, double Speed)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);

            Newst.Speed = Speed;
        }

        public double GetSpeed(string ScriptId)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);
            return Newst.Speed;
        }

        /// <summary>
        /// Ignores an index that is out of range or already current, so in those cases the frame
        /// timing is not reset.
        /// </summary>
        public void OpenIndex(string ScriptId, int Index)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);

            if (Newst.CurrentImage != Index && Index >= 0 && Index < Newst.List.Count)
            {
                Newst.CurrentImage = Index;
                Newst.CurrentStateTime = 0;
            }

        }

        /// <summary>
        /// Jumps to the first entry whose name matches exactly; if no entry matches, nothing
        /// changes.
        /// </summary>
        public void OpenImage(string ScriptId, string Name)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);
            for (int n = 0; n < Newst.List.Count; n++)
            {
                if (Newst.List[n].Name == Name)
                {
                    OpenIndex(ScriptId, n);
                    break;
                }
            }
        }

        /// <summary>
        /// Appends to this sprite's private list copy only; the template list and other sprites are
        /// unaffected.
        /// </summary>
        public void AddUrl(string ScriptId, string Name, string Url)
        {
            ImageViewerState Newst = GetIdDetails(ScriptId);
            Newst.List.Value.Add(new ImageListItem(Name, Url));
        }


        /// <summary>
        /// Clears URL entries from the template and from every sprite's copy, so entries added
        /// through AddUrl are removed everywhere.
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
        /// Advances every playing, visible sprite by accumulating TimeChange times its Speed; one
        /// unit of accumulated time equals one frame. The step direction follows the sign of Speed
        /// times MovieSpeed, and without Loop playback halts at the end it is heading toward.
        /// </summary>
        public void Update(double TimeChange, double MovieSpeed)
        {
            lock (this)
            {
                foreach (KeyValuePair<Sprite, ImageViewerState> KVP in MyDetails)
                {
                    // Returns the existing state for this key, since every key in MyDetails
                    // already has one; the lock is re-entrant for the same thread.
                    ImageViewerState Newst = GetIdDetails(KVP.Key);

                    if (Newst.CurrentPlaying == true)
                    {
                        if (KVP.Key.IsCurrentVisible)
                        {
                            if ((Newst.Speed * MovieSpeed > 0 && Newst.CurrentImage < Newst.List.Count - 1) || (Newst.Speed * MovieSpeed < 0 && Newst.CurrentImage > 0) || Loop)
                            {
                                // Example with Speed 1 and TimeChange 0.4: the time goes 0.4, 0.8,
                                // then 1.2, which moves one frame ahead and leaves 0.2. At most
                                // one frame moves per call, and any excess carries over.
                                Newst.CurrentStateTime += TimeChange * Newst.Speed;

                                if (Newst.Speed * MovieSpeed > 0 && Newst.CurrentStateTime >= 1)
                                {
                                    Newst.CurrentImage++;

                                    if (Newst.CurrentImage >= Newst.List.Count)
                                    {
                                        Newst.CurrentImage = 0;
                                    }
                                    Newst.CurrentStateTime -= 1;
                                }
                                else
                                {
                                    // Backward case: once the accumulated time reaches -1 the
                                    // frame moves back one, wrapping from 0 to the last index, and
                                    // 1 is added back.
                                    if (Newst.Speed * MovieSpeed < 0 && Newst.CurrentStateTime <= -1)
                                    {
                                        Newst.CurrentImage--;

                                        if (Newst.CurrentImage < 0)
                                        {
                                            Newst.CurrentImage = Newst.List.Count - 1;
                                        }

                                        Newst.CurrentStateTime += 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops every sprite's state, both maps, and clears URLs from the template list, so
        /// playback restarts from fresh states on next use.
        /// </summary>
        public void Reset()
        {
            MyDetails.Clear();
            MyIdDetails.Clear();
            MyImageList.ClearUrls();
        }

        #region Properties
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

        /// <summary>
        /// Size used for a new instance when no other size is given.
        /// </summary>
        public HCSize DefaultSize
        {
            get
            {
                return new HCSize(300, 200);
            }
        }

        public LibraryItemTypes Type
        {
            get { return LordaNo.Animation.LibraryItemTypes.ImageSequence; }
        }

        /// <summary>
        /// Returns a settings copy through the copy constructor, without any per-sprite state.
        /// </summary>
        public ILibraryItem Duplicate()
        {
            return new ImageSequence(this);
        }



        /// <summary>
        /// The setters below raise GlobalChange.ChangeValue with the property name only when the
        /// value actually changes.
        /// </summary>
        [Editable(Custom = true, Icon = "ImageSequence", Help = "~ImageListHelp")]
        public LordaNo.CustomValues.ImageList ImageList
        {
            get
            {
                return MyImageList;
            }
            set
            {
                if (MyImageList != value)
                {
                    MyImageList = value;
                    GlobalChange.ChangeValue(this, "ImageList");
                }
            }
        }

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

        [Editable(Help = "~ImageSequenceSpeedHelp")]
        public double Speed
        {
            get
            {
                return MySpeed;
            }
            set
            {
                if (MySpeed != value)
                {
                    MySpeed = value;
                    GlobalChange.ChangeValue(this, "Speed");
                }
            }
        }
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

        #endregion Properties

        #region Interfaces
        /// <summary>
        /// Has no single value; for this item it always returns null and ignores assignment.
        /// </summary>
        public object Value
        {
            get { return null; }
            set { }
        }


        public void Dispose()
        {
        }

        public PeldeLia.HCImage GetEditorImage()
        {
            return PeldeLia.Utilities.ImageManager.Get("ImageSequence");
        }

        /// <summary>
        /// Built from the runtime type name, so a derived type looks up its own name.
        /// </summary>
        public LangText GetEditorName()
        {
            return new PeldeLia.Languages.LangText("~" + this.GetType().Name);
        }

        /// <summary>
        /// Writes only attributes that differ from the defaults, matching what the XML constructor
        /// assumes when an attribute is missing: folder when non-empty, imagescale when not Center,
        /// autoplay and loop only when false, speed when not 1.
        /// </summary>
        public string ToXml(string Name)
        {
            PeldeLia.HCStringBuilder Data = new HCStringBuilder();
            Data.Append("\t\t<ImageSequence name=\"" + Tools.AttEncode(Name) + "\"");

            if (String.IsNullOrEmpty(MyFolder) == false)
            {
                Data.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }

            if (MyImageScale != ImageViewScale.Center)
            {
                Data.Append(" imagescale=\"" + MyImageScale.ToString() + "\"");
            }
           
            if (MyAutoPlay == false)
            {
                Data.Append(" autoplay=\"" + this.MyAutoPlay + "\"");
            }

            if (MyLoop == false)
            {
                Data.Append(" loop=\"" + this.MyLoop + "\"");
            }

            if (MySpeed != 1)
            {
                Data.Append(" speed=\"" + this.MySpeed + "\"");
            }

            Data.Append(" >\r\n");

            // An empty list writes no ImageList child, which the XML constructor reads back as a
            // new empty list.
            if (MyImageList.Count > 0)
            {
                Data.Append(MyImageList.ToXml());
            }

            Data.Append("\t\t</ImageSequence>\r\n");

            return Data.ToString();
        }

        #endregion Interfaces

        #region ISortableItem Members
        public string SortName
        {
            get
            {
                return null;
            }
        }
        #endregion ISortableItem Members

        #region ILibraryItem Members

        /// <summary>
        /// Draws a square thumbnail whose sides equal the box height minus 2, with a shadow offset
        /// by 2 pixels, then the name to its right. Example: Box (10, 20, 200, 40) gives shadow
        /// (13, 23, 38, 38), thumbnail (11, 21, 38, 38) and text area (54, 20, 156, 40).
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            Canvas.FillRectangle(ArtColors.ShadowBrush, new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
            HCRectangle ThumbNailBox = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            Canvas.FillRectangle(ArtColors.InputBrush, ThumbNailBox);

            if (ImageList.Count > 0)
            {
                // A preview image appears only when State is a Library and it holds an Image item
                // named after the first list entry; otherwise the thumbnail stays an empty filled
                // square.
                if (State is Library)
                {
                    ILibraryItem Item = (State as Library)[ImageList[0].Name];
                    if (Item != null)
                    {
                        if (Item.Type == LordaNo.Animation.LibraryItemTypes.Image)
                        {
                            HCImage Testimg = (HCImage)Item.Value;

                            if (Testimg != null)
                            {
                                // Insets the image 2 pixels inside the thumbnail so the border
                                // drawn afterwards does not cover it.
                                Art.DrawImageInCentre(Canvas, Testimg, new HCRectangle(ThumbNailBox.Left + 2, ThumbNailBox.Top + 2, ThumbNailBox.Width - 4, ThumbNailBox.Height - 4));
                            }
                        }
                    }
                }
            }
            Canvas.DrawRectangle(ArtColors.InputEdgePen, ThumbNailBox);

            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }

        #endregion
    }
}
