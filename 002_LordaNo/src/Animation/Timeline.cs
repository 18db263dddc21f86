/*
 * Holds a timeline library item whose TimelineData describes its scenes, and keeps a separate
 * playback state for each sprite that shows it. States are created lazily by GetIdDetails(Sprite)
 * and are indexed both by sprite and by script id. The controller methods reach states through the
 * script id and do nothing when the id is unknown. Update advances every visible playing state and
 * applies the clip, loop and end-of-scene rules, while PlaySounds fires the current scene's sounds
 * once per whole-frame change; both lock on the instance. Reset discards all states, so they are
 * rebuilt from the current AutoPlay and Speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using PeldeLia.Languages;
using LordaNo.CustomValues;
using LordaNo.AudioVideo;
using LordaNo.Controls;

namespace LordaNo.Animation
{
    [Editable(Icon = "Timeline", Help = "~TimelineDataHelp")]
    public class Timeline : ILibraryItem, IEditableObject, IAnimatedObject, IPropertyPreview
    {
        string MyFolder;
        TimelineData MyData;
        Movie MyMovieParent;
        /// <summary>
        /// Playback state per sprite; this is the set that Update and PlaySounds walk.
        /// </summary>
        Dictionary<Sprite, TimelineState> MyDetails = new Dictionary<Sprite,TimelineState>();
        /// <summary>
        /// Holds the same state objects keyed by script id, and sprites without an id share the
        /// empty-string key. Only the first sprite registered under a key can be reached by id.
        /// Later sprites with that id keep their own state in MyDetails, but the controller methods
        /// cannot address them.
        /// </summary>
        Dictionary<string, TimelineState> MyIdDetails = new Dictionary<string, TimelineState>();


        public Timeline(Movie NewParent)
        {
            MyMovieParent = NewParent;
            MyData = new TimelineData(this);
        }
        public Timeline(Movie NewParent, XmlNode N)
        {
            MyMovieParent = NewParent;

            if (N["folder"] != null)
                MyFolder = N["folder"].Value;

            // Only the first child named Data is loaded; the loop returns there, so any later Data
            // children are skipped.
            for (XmlNode O = N.FirstChild; O != null; O = O.NextSibling)
                if (O.Name == "Data")
                {
                    MyData = new TimelineData(this, O);
                    return;
                }
        }
        public Timeline(Timeline NewTimeline, bool Full)
        {
            MyMovieParent = NewTimeline.MovieParent;
            // The data is duplicated with the Full flag passed through, while the parent movie and
            // folder are taken from the source.
            MyData = NewTimeline.TimelineData.Duplicate(Full);
            MyFolder = NewTimeline.Folder;
        }

        #region Properties
        public Movie MovieParent { get { return MyMovieParent; } }
        public bool HasScriptId { get { return true; } }
        public bool HasVerticalText { get { return false; } }
        public bool HasWebPage { get { return false; } }
        public bool HasOuterBorder { get { return false; } }
        public int RotateDivision { get { return 0; } }
        public bool AllowInTimeline { get { return false; } }
        public bool AllowReload { get { return false; } }
        public bool AllowRename { get { return true; } }
        public bool AllowSave { get { return false; } }
        public bool AllowInMovie { get { return true; } }
        public bool AllowConvertToImage { get { return false; } }
        public bool ContainsImages { get { return false; } }
        public bool ContainsImage(string Image) { return false; }
        public bool AllowFlip { get { return true; } }
        public bool AllowSkew { get { return false; } }
        public bool AllowEdit { get { return true; } }
        #endregion

        #region State handling
        public void AddState(Sprite NewSprite)
        {
            GetIdDetails(NewSprite);
        }
        /// <summary>
        /// Returns the sprite's state and creates it on first request. A new state takes AutoPlay
        /// as its Playing flag and the timeline Speed, copied at that moment. Later edits to those
        /// settings therefore reach only states created after them, for example after Reset.
        /// </summary>
        public TimelineState GetIdDetails(Sprite S)
        {
            if (!MyDetails.ContainsKey(S))
            {
                TimelineState O = new TimelineState();
                O.Playing = TimelineData.AutoPlay;
                O.Speed = TimelineData.Speed;
                MyDetails.Add(S, O);


                if (!String.IsNullOrEmpty(S.ScriptId))
                {
                    if (!MyIdDetails.ContainsKey(S.ScriptId))
                        MyIdDetails.Add(S.ScriptId, O);
                }
                else
                {
                    if (!MyIdDetails.ContainsKey(String.Empty))
                        MyIdDetails.Add(String.Empty, O);
                }
                return O;
            }
            else
                return MyDetails[S];
        }
        /// <summary>
        /// Null is treated as the empty id, so scripts can address a sprite that has no script id.
        /// Returns null for an unregistered id, which makes every controller method below a no-op
        /// and makes the getters return 0.
        /// </summary>
        public TimelineState GetIdDetails(string NewId)
        {
            if (NewId == null)
                NewId = String.Empty;

            if (MyIdDetails.ContainsKey(NewId))
                return MyIdDetails[NewId];
            else
                return null;
        }
        #endregion

        #region TimelineController functions
        /// <summary>
        /// Leaves any clip or loop mode before jumping, so the whole-scene end rules in Update
        /// apply afterwards.
        /// </summary>
        public void GotoAndPlay(string ScriptID, double Value)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
            {
                O.InClip = false;
                O.InClipLoop = false;
                O.Frame = Value;
                O.Playing = true;
            }
        }
        public void GotoAndStop(string ScriptID, double Value)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
            {
                O.InClip = false;
                O.InClipLoop = false;
                O.Frame = Value;
                O.Playing = false;
            }
        }
        public double GetTime(string ScriptID)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
                return O.Frame;
            else
                return 0;
        }
        /// <summary>
        /// The cast truncates toward zero, so a frame of 12.9 reports 12.
        /// </summary>
        public int GetFrame(string ScriptID)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
                return (int)O.Frame;
            else
                return 0;
        }
        public void SetFrame(string ScriptID, int Value)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
                O.Frame = Value;
        }
        public double GetSpeed(string ScriptID)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
                return O.Speed;
            else
                return 0;
        }
        public void SetSpeed(string ScriptID, double Value)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
                O.Speed = Value;
        }
        public void SetTime(string ScriptID, double Value)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
                O.Frame = Value;
        }
        /// <summary>
        /// Plays from Start once; Update stops it at End and pins Frame there. When speed times
        /// movie speed is negative, the stop test is Frame &lt;= End, so a reverse clip uses an End
        /// below Start.
        /// </summary>
        public void PlayClip(string ScriptID, double Start, double End)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
            {
                O.InClip = true;
                O.InClipLoop = false;
                O.Frame = Start;
                O.StartFrame = Start;
                O.EndFrame = End;
                O.Playing = true;
            }
        }
        public void PlayLoop(string ScriptID, double Start, double End)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
            {
                O.InClip = false;
                O.InClipLoop = true;
                O.Frame = Start;
                O.StartFrame = Start;
                O.EndFrame = End;
                O.Playing = true;
            }
        }
        /// <summary>
        /// Starts at Start but loops back to StartLoop: with Start 0, StartLoop 30 and End 60, it
        /// plays 0 to 60 once and then repeats 30 to 60.
        /// </summary>
        public void PlayThenLoop(string ScriptID, double Start, double StartLoop, double End)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
            {
                O.InClip = false;
                O.InClipLoop = true;
                O.Frame = Start;
                O.StartFrame = StartLoop;
                O.EndFrame = End;
                O.Playing = true;
            }
        }
        /// <summary>
        /// Unlike GotoAndPlay, this keeps the current frame, but it still drops any clip or loop
        /// mode.
        /// </summary>
        public void Play(string ScriptID)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
            {
                O.InClip = false;
                O.InClipLoop = false;
                O.Playing = true;
            }
        }
        /// <summary>
        /// Pause and Resume touch only Playing, so a clip or loop in progress carries on after
        /// Resume; Stop also clears those modes.
        /// </summary>
        public void Pause(string ScriptID)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
                O.Playing = false;
        }
        public void Resume(string ScriptID)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
                O.Playing = true;
        }
        public void Stop(string ScriptID)
        {
            TimelineState O = GetIdDetails(ScriptID);
            if (O != null)
            {
                O.InClip = false;
                O.InClipLoop = false;
                O.Playing = false;
            }
        }
        /// <summary>
        /// Fires sounds for each sprite whose whole-frame number changed since the last call, using
        /// the current scene for every sprite. LastPlaySound is updated even when the sprite is not
        /// playing, so a paused sprite does not replay that frame's sounds on resume. The initial
        /// value of -1 lets frame 0 trigger. Returns the first non-null result from the scene, or
        /// null.
        /// </summary>
        public string PlaySounds(Dictionary<string, AudioPlayer> Sounds)
        {
            string Ret = null;

            lock (this)
            {
                int Frame = 0;
                foreach (Sprite O in MyDetails.Keys)
                {
                    TimelineState S = GetIdDetails(O);
                    Frame = (int)S.Frame;

                    if (Frame != S.LastPlaySound)
                    {
                        S.LastPlaySound = Frame;

                        if (S.Playing)
                        {
                            string Result = MyData.CurrentScene.PlaySounds(Frame, Sounds);
                            if (Ret == null)
                                Ret = Result;
                        }
                    }
                }
            }

            return Ret;
        }
        #endregion

        #region Control Update
        public void Update(double TimeChange, double MovieSpeed)
        {
            lock (this)
            {
                // GetIdDetails only reads here, because every key already exists in MyDetails, so
                // the dictionary is not changed while it is enumerated.
                foreach (KeyValuePair<Sprite, TimelineState> O in MyDetails)
                {
                    TimelineState S = GetIdDetails(O.Key);

                    if (S.Playing)
                    {
                        // Hidden sprites keep their frame frozen even while marked as playing.
                        if (O.Key.IsCurrentVisible)
                        {
                            // The step uses only the state's own speed. MovieSpeed below serves
                            // only to pick which boundary to test, by the sign of the product.
                            // When that product is zero, no boundary is tested.
                            S.Frame += TimeChange * S.Speed;

                            if (S.Playing)
                            {
                                // Clip mode: reaching EndFrame in the direction of travel stops
                                // playback and clamps Frame to EndFrame.
                                if (S.InClip)
                                {
                                    if (S.Speed * MovieSpeed > 0 && S.Frame >= S.EndFrame)
                                    {
                                        S.Playing = false;
                                        S.InClip = false;
                                        S.InClipLoop = false;
                                        S.Frame = S.EndFrame;
                                    }
                                    else if (S.Speed * MovieSpeed < 0 && S.Frame <= S.EndFrame)
                                    {
                                        S.Playing = false;
                                        S.InClip = false;
                                        S.InClipLoop = false;
                                        S.Frame = S.EndFrame;
                                    }
                                }
                                else if (S.InClipLoop)
                                {
                                    // Loop mode wraps to StartFrame without carrying the
                                    // overshoot. With StartFrame 30, EndFrame 60, Frame 58, speed
                                    // 1 and a step of 3, Frame reaches 61 and is then set to 30.
                                    if (S.Speed * MovieSpeed > 0 && S.Frame >= S.EndFrame)
                                        S.Frame = S.StartFrame;
                                    else if (S.Speed * MovieSpeed < 0 && S.Frame <= S.EndFrame)
                                        S.Frame = S.StartFrame;
                                }
                                else if (S.Speed * MovieSpeed > 0 && S.Frame >= TimelineData.CurrentScene.LastTime)
                                {
                                    // Going forward past the scene's LastTime wraps to 0 when Loop
                                    // is on; otherwise playback stops at LastTime and the clip
                                    // modes are cleared.
                                    if (TimelineData.Loop)
                                        S.Frame = 0;
                                    else
                                    {
                                        S.Playing = false;
                                        S.InClip = false;
                                        S.InClipLoop = false;
                                        S.Frame = TimelineData.CurrentScene.LastTime;
                                    }
                                }
                                else if (S.Speed * MovieSpeed < 0 && S.Frame <= 0)
                                {
                                    // Going backward past 0 wraps to LastTime when Loop is on;
                                    // otherwise playback stops at 0.
                                    if (TimelineData.Loop)
                                        S.Frame = TimelineData.CurrentScene.LastTime;
                                    else
                                    {
                                        S.Playing = false;
                                        S.InClip = false;
                                        S.InClipLoop = false;
                                        S.Frame = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Discards all per-sprite states; they are recreated lazily on the next
        /// GetIdDetails(Sprite) and take the current AutoPlay and Speed.
        /// </summary>
        public void Reset()
        {
            MyDetails.Clear();
            MyIdDetails.Clear();
        }
        #endregion

        #region ILibraryItem Interface
        public string Folder { get { return MyFolder; } set { MyFolder = value; } }
        public LibraryItemTypes Type { get { return LibraryItemTypes.Timeline; } }
        /// <summary>
        /// Duplicates with Full set to false.
        /// </summary>
        public ILibraryItem Duplicate()
        {
            return new Timeline(this, false);
        }
        public ILibraryItem Duplicate(bool Full)
        {
            return new Timeline(this, Full);
        }
        /// <summary>
        /// Renaming is forwarded to the current scene only; with no current scene it does nothing.
        /// </summary>
        public void Rename(string OldName, string NewName)
        {
            if (MyData.CurrentScene != null)
                MyData.CurrentScene.Rename(OldName, NewName);
        }
        public HCSize DefaultSize { get { return new HCSize(MyData.Width, MyData.Height); } }
        #endregion

        #region Properties
        public TimelineData TimelineData
        {
            get { return MyData; }
            set
            {
                // Assigning a different value raises change notices for both TimelineData and
                // Size, since DefaultSize, Width and Height derive from the data.
                if (MyData != value)
                {
                    MyData = value;
                    GlobalChange.ChangeValue(this, "TimelineData");
                    GlobalChange.ChangeValue(this, "Size");
                }
            }
        }

        /// <summary>
        /// The editable settings below all forward to the current TimelineData, so replacing the
        /// data also changes what they show. AutoPlay and Speed only seed newly created playback
        /// states.
        /// </summary>
        [Editable(Help = "~AutoPlayHelp")]
        public bool AutoPlay { get { return MyData.AutoPlay; } set { MyData.AutoPlay = value; } }
        [Editable(Help = "~LoopHelp")]
        public bool Loop { get { return MyData.Loop; } set { MyData.Loop = value; } }
        [Editable(Min = -100, Max = 100, Help = "~TimelineSpeedHelp")]
        public double Speed { get { return MyData.Speed; } set { MyData.Speed = value; } }
        [Editable(Help = "~WidthHelp")]
        public int Width { get { return MyData.Width; } set { MyData.Width = value; } }
        [Editable(Help = "~HeightHelp")]
        public int Height { get { return MyData.Height; } set { MyData.Height = value; } }

        #endregion

        #region IEditableObject Interface
        public object Value
        {
            get { return null; }
            set { }
        }
        public void Dispose()
        {
        }
        public string SortName { get { return null; } }
        public HCImage GetEditorImage()
        {
            return ImageManager.Get("Timeline");
        }
        public LangText GetEditorName()
        {
            return new LangText("~" + GetType().Name);
        }
        #endregion

        #region Xml Export
        /// <summary>
        /// Writes a Timeline element with the encoded name and, when non-empty, a folder attribute
        /// that matches the one the XmlNode constructor reads. The data's own XML is written inside
        /// the element.
        /// </summary>
        public string ToXml(string Name)
        {
            HCStringBuilder Ret = new HCStringBuilder();

            Ret.Append("\t\t<Timeline name=\"" + Tools.AttEncode(Name) + "\"");
            if (!String.IsNullOrEmpty(MyFolder))
                Ret.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            Ret.Append(" >\r\n");

            Ret.Append(MyData.ToXml());

            Ret.Append("\t\t</Timeline>\r\n");

            return Ret.ToString();
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Draws a square thumbnail inset by one pixel and places the caption to its right. For a
        /// 200 by 24 box at the origin, the picture fills (1,1,22,22) and the text starts at x 28
        /// with width 172. The canvas state is saved and restored so the clip does not spread to
        /// the caption.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            HCRectangle PicBox = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);

            Canvas.SaveState();
            Canvas.ClipRectangle(PicBox, GraphicsClipTypes.Intersect);
            MyData.Render(Canvas, PicBox, 0, null, false, true, false, false, null);
            Canvas.RestoreState();

            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }
        #endregion

        #region IPropertyPreview Interface
        public double GetEditorImageRatio() { return 1; }
        /// <summary>
        /// Scales the timeline to fit the box while keeping its aspect ratio, and centres it. A 400
        /// by 200 timeline in a 100 by 100 box gets a ratio of 0.25 and the rectangle (0,25,100,50)
        /// relative to the box origin.
        /// </summary>
        public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
        {
            float Ratio = (float)Box.Width / TimelineData.Width;
            if ((int)(Ratio * TimelineData.Height) > Box.Height)
                Ratio = (float)Box.Height / TimelineData.Height;

            Box = new HCRectangle(Box.Left + Box.Width / 2 - (int)(Ratio * TimelineData.Width * 0.5f), Box.Top + Box.Height / 2 - (int)(Ratio * TimelineData.Height * 0.5f), (int)(Ratio * TimelineData.Width), (int)(Ratio * TimelineData.Height));
            MyData.Render(Canvas, Box, 0, null, false, true, false, false, null);
        }
        #endregion
    }

    /// <summary>
    /// Mutable playback state for one sprite, read and written by Timeline's controller methods,
    /// Update and PlaySounds.
    /// </summary>
    public class TimelineState
    {
        double MyFrame = 0;
        double MyStartFrame = 0;
        double MyEndFrame = 0;

        bool MyPlaying = false;
        bool MyInClip = false;
        bool MyInClipLoop = false;
        /// <summary>
        /// Defaults to normal speed, though Timeline overwrites it with the timeline Speed on
        /// creation.
        /// </summary>
        double MySpeed = 1;
        /// <summary>
        /// Starts at -1 so that frame 0 counts as a change on the first PlaySounds call.
        /// </summary>
        int MyLastPlaySounds = -1;

        public TimelineState() { }
        public int LastPlaySound { get { return MyLastPlaySounds; } set { MyLastPlaySounds = value; } }
        public double Speed { get { return MySpeed; } set { MySpeed = value; } }
        public double StartFrame { get { return MyStartFrame; } set { MyStartFrame = value; } }
        public double EndFrame { get { return MyEndFrame; } set { MyEndFrame = value; } }
        public bool InClip { get { return MyInClip; } set { MyInClip = value; } }
        public bool InClipLoop { get { return MyInClipLoop; } set { MyInClipLoop = value; } }
        public bool Playing { get { return MyPlaying; } set { MyPlaying = value; } }
        public double Frame { get { return MyFrame; } set { MyFrame = value; } }
    }
}
