/*
 * Holds the settings and the single current scene for one timeline: stage size, playback,
 * background, grid, guides and zoom. An instance is built empty, copied from another instance, or
 * read from an XML node. ToXml writes the same attribute names back, leaving out values equal to
 * the field defaults. The current time and the selected layer and frame are kept in the state
 * returned by LocalChange.Get(this), which CheckSceneExists, Clear, MoveToTime, OnMouseMove and
 * Render all read or write. Render asks GetZoom for the scale and origin, paints the editor
 * background and grid, draws the layers, hides or shows controls, and then draws grab handles and
 * guides.
 */
using System;
using System.Collections.Generic;
using LordaNo.CustomValues;
using PeldeLia.Xml;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
    public class TimelineData : IUndoItemList, IEditableObject, ISceneHolder
    {
        /// <summary>
        /// These initial values are the defaults the XML constructor keeps for absent attributes,
        /// and ToXml omits trace, lastframe, speed, zoom, zoomx and zoomy when they still equal
        /// them.
        /// </summary>
        private int MyWidth = 400, MyHeight = 300;
        /// <summary>
        /// BackColor never returns this field: it always reads as transparent and ignores writes.
        /// </summary>
        private PeldeLia.HCColor MyBackColor = HCColors.Transparent;
        private bool MyLoop;
        private double MySpeed = 1;
        private bool MyAutoPlay = true;
        /// <summary>
        /// Written and read only through the LastFrame property and the XML lastframe attribute;
        /// ToXml writes it only when it is above 0.
        /// </summary>
        private int MyLastFrame;
        private bool MyShowGrid;
        private bool MyTrace = true;
        private bool MySnapToGrid;
        private int MyGridSize = 10;
        private PeldeLia.HCColor MyGridColor = IconColors.LightBlue;
        private bool MyShowGuide = true;
        private bool MySnapToGuide = true;
        private bool MyLockGuide;
        private PeldeLia.HCColor MyGuideColor = IconColors.Green;
        private bool MyLockRatio = true;
        private int MyZoom = 100;
        /// <summary>
        /// Stay within 0 to 100 when read from XML; the public setters do not clamp them.
        /// </summary>
        private double MyZoomX = 50, MyZoomY = 50;
        /// <summary>
        /// Holds the only scene. After any constructor or the SceneList setter it is non-null,
        /// because CheckSceneExists supplies an empty scene when none was loaded.
        /// </summary>
        Scene MyCurrentScene;
        Timeline MyParentTimeline;
        /// <summary>
        /// Holds the scene seen by the last Render that had controls, so the controls of other
        /// scenes are hidden once per scene change rather than on every frame.
        /// </summary>
        private Scene OldScene;

        /// <summary>
        /// Starts with an empty scene and leaves the selection state untouched, since
        /// CheckSceneExists is not called here.
        /// </summary>
        public TimelineData(Timeline NewTimeline)
        {
            MyParentTimeline = NewTimeline;
            this.MyCurrentScene = new Scene(this);
        }

        /// <summary>
        /// Copies every setting except LastFrame and duplicates the current scene with
        /// Scene.Duplicate(Full); the parent timeline is shared with the source, not copied.
        /// </summary>
        public TimelineData(TimelineData OldTimeline, bool Full)
        {
            this.MyParentTimeline = OldTimeline.ParentTimeline;
            this.MyWidth = OldTimeline.Width;
            this.MyHeight = OldTimeline.Height;
            this.MyGridSize = OldTimeline.GridSize;
            this.MyZoom = OldTimeline.Zoom;
            this.MyZoomX = OldTimeline.ZoomX;
            this.MyZoomY = OldTimeline.ZoomY;

            this.MyAutoPlay = OldTimeline.AutoPlay;
            this.MyLoop = OldTimeline.Loop;
            this.MySpeed = OldTimeline.Speed;
            this.MyShowGrid = OldTimeline.ShowGrid;
            this.MyTrace = OldTimeline.Trace;
            this.MySnapToGrid = OldTimeline.SnapToGrid;
            this.MyShowGuide = OldTimeline.ShowGuide;
            this.MySnapToGuide = OldTimeline.SnapToGuide;
            this.MyLockGuide = OldTimeline.LockGuide;
            this.MyLockRatio = OldTimeline.LockRatio;

            this.MyBackColor = OldTimeline.BackColor;
            this.MyGridColor = OldTimeline.GridColor;
            this.MyGuideColor = OldTimeline.GuideColor;
            this.MyCurrentScene = OldTimeline.CurrentScene.Duplicate(Full);
        }

        /// <summary>
        /// Each attribute is applied only when present, so missing ones keep the field defaults.
        /// Grid size is clamped to 1..100, zoom to 1..1000, and zoomx and zoomy to 0..100; for
        /// example gridsize="0" loads as 1 and zoom="2500" as 1000.
        /// </summary>
        public TimelineData(Timeline NewTimeline, XmlNode Root)
        {
            MyParentTimeline = NewTimeline;

            if (Root["width"] != null) MyWidth = Tools.ToInt(Root["width"].Value);
            if (Root["height"] != null) MyHeight = Tools.ToInt(Root["height"].Value);
            // Convert.ToBoolean accepts "True" and "False" in any letter case, which matches the
            // text that ToXml produces by concatenating bool values.
            if (Root["loop"] != null) MyLoop = Convert.ToBoolean(Root["loop"].Value);
            if (Root["speed"] != null) MySpeed = Tools.ToDouble(Root["speed"].Value);
            if (Root["autoplay"] != null) MyAutoPlay = Convert.ToBoolean(Root["autoplay"].Value);
            if (Root["backcolor"] != null) MyBackColor = Tools.ToColor(Root["backcolor"].Value, HCColors.White);
            if (Root["showgrid"] != null) MyShowGrid = Convert.ToBoolean(Root["showgrid"].Value);
            if (Root["trace"] != null) MyTrace = Convert.ToBoolean(Root["trace"].Value);
            if (Root["snaptogrid"] != null) MySnapToGrid = Convert.ToBoolean(Root["snaptogrid"].Value);
            if (Root["gridcolor"] != null) MyGridColor = Tools.ToColor(Root["gridcolor"].Value, IconColors.LightBlue);
            if (Root["showguide"] != null) MyShowGuide = Convert.ToBoolean(Root["showguide"].Value);
            if (Root["snaptoguide"] != null) MySnapToGuide = Convert.ToBoolean(Root["snaptoguide"].Value);
            if (Root["lockguide"] != null) MyLockGuide = Convert.ToBoolean(Root["lockguide"].Value);
            if (Root["guidecolor"] != null) MyGuideColor = Tools.ToColor(Root["guidecolor"].Value, IconColors.Green);
            if (Root["lockratio"] != null) MyLockRatio = Convert.ToBoolean(Root["lockratio"].Value);
            if (Root["lastframe"] != null) MyLastFrame = Tools.ToInt(Root["lastframe"].Value);
            if (Root["gridsize"] != null)
            {
                MyGridSize = Tools.ToInt(Root["gridsize"].Value);
                if (MyGridSize < 1) MyGridSize = 1;
                else if (MyGridSize > 100) MyGridSize = 100;
            }
            if (Root["zoom"] != null)
            {
                MyZoom = Tools.ToInt(Root["zoom"].Value);
                if (MyZoom < 1) MyZoom = 1;
                else if (MyZoom > 1000) MyZoom = 1000;
            }
            if (Root["zoomx"] != null)
            {
                MyZoomX = Tools.ToDouble(Root["zoomx"].Value);
                if (MyZoomX < 0) MyZoomX = 0;
                else if (MyZoomX > 100) MyZoomX = 100;
            }
            if (Root["zoomy"] != null)
            {
                MyZoomY = Tools.ToDouble(Root["zoomy"].Value);
                if (MyZoomY < 0) MyZoomY = 0;
                else if (MyZoomY > 100) MyZoomY = 100;
            }

            // Walks the child elements in order. The first scene element becomes the current scene
            // and any later ones are ignored because MyCurrentScene is then non-null.
            XmlNode Found = Root.FirstChild;
            Scene TempScene = null;
            for (; Found != null; Found = Found.NextSibling)
            {
                switch (Tools.StringToLower(Found.Name))
                {
                    case "scene":
                        if (MyCurrentScene == null)
                        {
                            TempScene = new Scene(this, Found);
                            MyCurrentScene = TempScene;
                        }
                        break;
                    // When a guides element comes before any scene element, an empty scene is
                    // created to hold the guides, and a scene element after it is no longer
                    // loaded.
                    case "guides":
                        if (MyCurrentScene == null)
                        {
                            MyCurrentScene = new Scene(this);
                        }
                        MyCurrentScene.LoadGuides(Found);
                        break;
                }
            }
            // Ensures a scene exists and selects its first layer even when the XML had no scene or
            // guides element.
            CheckSceneExists();
        }

        public ISceneNames ChangeName
        {
            get { return ISceneNames.Timeline; }
        }

        public Movie ParentMovie
        {
            // Cookies and Library also reach the movie through this property, so all three need a
            // parent timeline that belongs to a movie.
            get { return MyParentTimeline.MovieParent; }
        }

        public int LastFrame
        {
            get { return MyLastFrame; }
            set { MyLastFrame = value; }
        }

        public TimelineData Duplicate(bool Full)
        {
            return new TimelineData(this, Full);
        }

        /// <summary>
        /// Compares every setting in turn and returns false at the first difference, then compares
        /// the scenes with Scene.Match. BackColor on the other side always reads as transparent, so
        /// it is compared against MyBackColor.
        /// </summary>
        public bool Match(TimelineData OldTimeline)
        {
            if (MyWidth != OldTimeline.Width) return false;
            else if (MyHeight != OldTimeline.Height) return false;
            else if (MyGridSize != OldTimeline.GridSize) return false;
            else if (MyLoop != OldTimeline.Loop) return false;
            else if (MySpeed != OldTimeline.Speed) return false;
            else if (MyAutoPlay != OldTimeline.AutoPlay) return false;
            else if (MyShowGrid != OldTimeline.ShowGrid) return false;
            else if (MyTrace != OldTimeline.Trace) return false;
            else if (MySnapToGrid != OldTimeline.SnapToGrid) return false;
            else if (MyShowGuide != OldTimeline.ShowGuide) return false;
            else if (MySnapToGuide != OldTimeline.SnapToGuide) return false;
            else if (MyLockGuide != OldTimeline.LockGuide) return false;
            else if (MyLockRatio != OldTimeline.LockRatio) return false;
            else if (MyBackColor != OldTimeline.BackColor) return false;
            else if (MyGridColor != OldTimeline.GridColor) return false;
            else if (MyGuideColor != OldTimeline.GuideColor) return false;
            else if (MyZoom != OldTimeline.Zoom) return false;
            else if (MyZoomX != OldTimeline.ZoomX) return false;
            else if (MyZoomY != OldTimeline.ZoomY) return false;
            else if (MyCurrentScene == null && OldTimeline.CurrentScene != null) return false;
            else if (!MyCurrentScene.Match(OldTimeline.CurrentScene))
                return false;
            return true;
        }

        public void LoadLibrary(HCControl NewParent, string NewFilename)
        {
        }

        public void Load(HCControl NewParent, string NewFilename)
        {
        }

        public CookieManager Cookies
        {
            get { return ParentMovie.Cookies; }
        }

        /// <summary>
        /// Counts frames as the scene's LastTime plus one, so a scene whose LastTime is 24 gives
        /// 25. With no scene the result is 0.
        /// </summary>
        public int TotalFrames
        {
            get
            {
                int Count = 0;
                if (MyCurrentScene != null)
                {
                    Count += MyCurrentScene.LastTime + 1;
                }
                return Count;
            }
        }
        
        /// <summary>
        /// Called after the scene is replaced, so that a scene always exists and the shared
        /// selection points at layer 0, or at nothing when the scene has no layers.
        /// </summary>
        private void CheckSceneExists()
        {
            if (MyCurrentScene == null)
            {
                MyCurrentScene = new Scene(this);
            }
            if (MyCurrentScene.LayerCount > 0)
            {
                LocalChange.Get(this).SelectedLayer = MyCurrentScene[0];
            }
            else
                LocalChange.Get(this).SelectedLayer = null;
        }

        /// <summary>
        /// Scans the layers in index order, and the sprites within each layer, returning the first
        /// sprite whose ScriptId equals NewId, or null when none matches.
        /// </summary>
        public Sprite FindScriptId(string NewId)
        {
            if (MyCurrentScene != null)
            {
                for (int S = 0; S < MyCurrentScene.LayerCount; S++)
                {
                    for (int I = 0; I < MyCurrentScene[S].Count; I++)
                    {
                        if (MyCurrentScene[S][I].ScriptId == NewId)
                        {
                            return MyCurrentScene[S][I];
                        }
                    }
                }
            }
            return null;
        }

        public Scene CurrentScene
        {
            get { return MyCurrentScene; }
        }

        public Timeline ParentTimeline
        {
            get { return MyParentTimeline; }
        }

        /// <summary>
        /// Reports the parent timeline; writes are ignored.
        /// </summary>
        public object ParentItem
        {
            get { return MyParentTimeline; }
            set { }
        }

        /// <summary>
        /// Restores the defaults and starts a new empty scene, clearing the selected frame but not
        /// the selected layer. Loop becomes true here, while a new instance starts with false.
        /// ZoomX, ZoomY and LastFrame keep their current values.
        /// </summary>
        public void Clear()
        {
            MyWidth = 400;
            MyHeight = 300;
            MyBackColor = HCColors.Transparent;
            MyLoop = true;
            MySpeed = 1;
            MyAutoPlay = true;
            MyShowGrid = false;
            MyTrace = true;
            MySnapToGrid = false;
            MyGridColor = IconColors.LightBlue;
            MyShowGuide = true;
            MySnapToGuide = true;
            MyLockGuide = false;
            MyGuideColor = IconColors.Green;
            MyLockRatio = true;
            MyGridSize = 10;
            MyZoom = 100;
            MyCurrentScene = new Scene(this);
            LocalChange.Get(this).SelectedFrame = null;
        }

        public void Reset()
        {
            MoveToTime(0);
        }

        /// <summary>
        /// Writes the shared time only when it differs, so setting the same time again causes no
        /// write to LocalChange.
        /// </summary>
        public void MoveToTime(int NewTime)
        {
            if (LocalChange.Get(this).Time != NewTime)
            {
                LocalChange.Get(this).Time = NewTime;
            }
        }

        /// <summary>
        /// Replaces the scene without calling GlobalChange and without reselecting a layer, unlike
        /// the SceneList setter.
        /// </summary>
        public void MoveToScene(Scene NewScene)
        {
            if (this.MyCurrentScene != NewScene)
            {
                this.MyCurrentScene = NewScene;
            }
        }

        public void MoveToTime(int NewTime, Scene NewScene)
        {
            if (this.MyCurrentScene != NewScene)
            {
                this.MyCurrentScene = NewScene;
            }
            if (LocalChange.Get(this).Time != NewTime)
            {
                LocalChange.Get(this).Time = NewTime;
            }
        }

        /// <summary>
        /// Gives the selected frame's sprite the first chance to report a grab, such as a handle
        /// under the pointer. Only when that sprite returns null or GrabType.None does the scene
        /// hit-test all its content. The result is null when there is no scene.
        /// </summary>
        public GrabDetails OnMouseMove(bool Edit, ITimelineFrame CurrentFrame, Library Lib, int X, int Y)
        {
            if (CurrentFrame != null)
            {
                GrabDetails Temp = CurrentFrame.Parent.OnMouseMove(this, Lib, Edit, X, Y);
                if (Temp != null && Temp.Type != GrabType.None)
                {
                    return Temp;
                }
            }

            if (MyCurrentScene != null)
            {
                return MyCurrentScene.OnMouseMove(this, Lib, Edit, CurrentFrame, X, Y);
            }
            return null;
        }

        /// <summary>
        /// This property and the ones after it up to Scale report fixed values for a timeline.
        /// Render takes the background from ParentMovie instead.
        /// </summary>
        public string Filename
        {
            get { return null; }
            set { }
        }

        public bool Clip
        {
            get { return false; }
        }

        public bool TransparentBackground
        {
            get { return true; }
        }

        public string BackgroundImage
        {
            get { return null; }
        }

        public BackImageScale BackgroundImageScale
        {
            get { return BackImageScale.Stretch; }
        }

        public MovieScale Scale
        {
            get { return MovieScale.Stretch; }
        }

        /// <summary>
        /// The setter raises GlobalChange with the property name only on an actual change. It does
        /// not apply the 1..1000 range that the XML loader enforces.
        /// </summary>
        public int Zoom
        {
            get { return MyZoom; }
            set
            {
                if (MyZoom != value)
                {
                    MyZoom = value;
                    GlobalChange.ChangeValue(this, "Zoom");
                }
            }
        }

        public double ZoomX
        {
            get { return MyZoomX; }
            set
            {
                if (MyZoomX != value)
                {
                    MyZoomX = value;
                    GlobalChange.ChangeValue(this, "ZoomX");
                }
            }
        }

        public double ZoomY
        {
            get { return MyZoomY; }
            set
            {
                if (MyZoomY != value)
                {
                    MyZoomY = value;
                    GlobalChange.ChangeValue(this, "ZoomY");
                }
            }
        }

        /// <summary>
        /// The grid and guide setters assign silently with no GlobalChange notification, unlike
        /// Zoom, Trace, Width, Height, AutoPlay, Loop and Speed.
        /// </summary>
        public int GridSize
        {
            get { return MyGridSize; }
            set
            {
                MyGridSize = value;
            }
        }

        public bool ShowGrid
        {
            get { return MyShowGrid; }
            set
            {
                MyShowGrid = value;
            }
        }

        public bool SnapToGrid
        {
            get { return MySnapToGrid; }
            set
            {
                MySnapToGrid = value;
            }
        }

        public HCColor GridColor
        {
            get { return MyGridColor; }
            set 
            {
                MyGridColor = value;
            }
        }

        public bool ShowGuide
        {
            get { return MyShowGuide; }
            set
            {
                MyShowGuide = value;
            }
        }
        
        public bool SnapToGuide
        {
            get { return MySnapToGuide; }
            set
            {
                MySnapToGuide = value;
            }
        }

        public bool LockGuide
        {
            get { return MyLockGuide; }
            set { MyLockGuide = value; }
        }

        public HCColor GuideColor
        {
            get { return MyGuideColor; }
            set
            {
                MyGuideColor = value;
            }
        }

        public bool LockRatio
        {
            get { return MyLockRatio; }
            set { MyLockRatio = value; }
        }

        public bool Trace
        {
            get { return MyTrace; }
            set
            {
                if (MyTrace != value)
                {
                    MyTrace = value;
                    GlobalChange.ChangeValue(this, "Trace");
                }
            }
        }

        public Library Library
        {
            get { return ParentMovie.Library; }
        }

        /// <summary>
        /// Always transparent, so ToXml writes the transparent colour for backcolor whatever was
        /// loaded.
        /// </summary>
        public HCColor BackColor
        {
            get { return HCColors.Transparent; }
            set { }
        }

        /// <summary>
        /// Render draws nothing while Width or Height is 0 or less, because GetZoom divides by
        /// both.
        /// </summary>
        public int Width
        {
            get { return MyWidth; }
            set
            {
                if (MyWidth != value)
                {
                    MyWidth = value;
                    GlobalChange.ChangeValue(this, "Width");
                }
            }
        }

        public int Height
        {
            get { return MyHeight; }
            set
            {
                if (MyHeight != value)
                {
                    MyHeight = value;
                    GlobalChange.ChangeValue(this, "Height");
                }
            }
        }

        public bool AutoPlay
        {
            get { return MyAutoPlay; }
            set
            {
                if (MyAutoPlay != value)
                {
                    MyAutoPlay = value;
                    GlobalChange.ChangeValue(this, "AutoPlay");
                }
            }
        }

        public bool Loop
        {
            get { return MyLoop; }
            set
            {
                if (MyLoop != value)
                {
                    MyLoop = value;
                    GlobalChange.ChangeValue(this, "Loop");
                }
            }
        }

        public double Speed
        {
            get { return MySpeed; }
            set
            {
                if (MySpeed != value)
                {
                    MySpeed = value;
                    GlobalChange.ChangeValue(this, "Speed");
                }
            }
        }

        public void AddScene(int Index, Scene NewScene)
        {
            //Not required -- just scene at the moment.
        }

        public void RemoveScene(Scene NewScene)
        {
            //Not required -- just scene at the moment.
        }

        /// <summary>
        /// The getter wraps this instance in a new SceneList on each call. The setter keeps only
        /// the first scene of the given list, or an empty one when the list is empty, reselects
        /// layer 0 and announces "CurrentScene".
        /// </summary>
        public SceneList SceneList
        {
            get
            {
                return new SceneList(this);
            }
            set
            {
                MyCurrentScene = null;
                if (value.Count > 0)
                {
                    MyCurrentScene = value[0];
                }
                CheckSceneExists();
                GlobalChange.ChangeValue(this, "CurrentScene");
            }
        }

        public int SceneCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Index is ignored: every index returns the one current scene, in line with SceneCount
        /// being 1.
        /// </summary>
        public Scene this[int Index]
        {
            get { return this.MyCurrentScene; }
        }

        /// <summary>
        /// Builds a Data element. The always-present attributes come first; bools appear as "True"
        /// or "False".
        /// </summary>
        public string ToXml()
        {
            HCStringBuilder Result = new HCStringBuilder();
            Result.Append("<Data width=\"" + Width +
                                    "\" height=\"" + Height +
                                    "\" autoplay=\"" + AutoPlay +
                                    "\" loop=\"" + Loop +
                                    "\" backcolor=\"" + Tools.FromColor(BackColor) +
                                    "\" showgrid=\"" + ShowGrid +
                                    "\" snaptogrid=\"" + SnapToGrid +
                                    "\" gridsize=\"" + GridSize +
                                    "\" gridcolor=\"" + Tools.FromColor(GridColor) +
                                    "\" showguide=\"" + ShowGuide +
                                    "\" snaptoguide=\"" + SnapToGuide +
                                    "\" lockguide=\"" + LockGuide +
                                    "\" guidecolor=\"" + Tools.FromColor(GuideColor) +
                                    "\" lockratio=\"" + LockRatio +
                                    "\"");

            // Each optional attribute is written only when it differs from the field default, so a
            // load that finds it absent restores the same value. For example, Trace true and Speed
            // 1 produce no trace or speed attribute.
            if (!Trace) Result.Append(" trace=\"" + Trace + "\"");
            if (LastFrame > 0) Result.Append(" lastframe=\"" + LastFrame + "\"");
            if (Speed != 1) Result.Append(" speed=\"" + Speed + "\"");
            if (Zoom != 100) Result.Append(" zoom=\"" + Zoom + "\"");
            if (ZoomX != 50) Result.Append(" zoomx=\"" + Tools.ToMoney(ZoomX) + "\"");
            if (ZoomY != 50) Result.Append(" zoomy=\"" + Tools.ToMoney(ZoomY) + "\"");
            Result.Append(" >\r\n");
            if (MyCurrentScene != null)
            {
                Result.Append(MyCurrentScene.ToXml());
            }
            Result.Append("</Data>\r\n");
            return Result.ToString();
        }

        /// <summary>
        /// In edit mode the stage keeps its aspect ratio and is centred. Bounds of 800x300 with a
        /// 400x300 stage give ratios 2 and 1, both become 1, BLeft is Left+200 and BTop is Top.
        /// Outside edit mode each axis is stretched on its own, and the origin is the top-left
        /// corner of Bounds.
        /// </summary>
        public void GetZoom(HCRectangle Bounds, bool Edit, ref int BLeft, ref int BTop, ref double ZoomX, ref double ZoomY)
        {
            ZoomX = 1;
            ZoomY = 1;
            BLeft = Bounds.Left;
            BTop = Bounds.Top;
            if (Edit)
            {
                ZoomX = (double)Bounds.Width / (double)Width;
                ZoomY = (double)Bounds.Height / (double)Height;
                if (ZoomX < ZoomY) ZoomY = ZoomX;
                else ZoomX = ZoomY;
                BLeft = Bounds.Left + (int)((Bounds.Width -
                                     ZoomX * Width) / 2);
                BTop = Bounds.Top + (int)((Bounds.Height -
                                    ZoomY * Height) / 2);
            }
            else
            {
                ZoomX = (double)Bounds.Width / (double)Width;
                ZoomY = (double)Bounds.Height /
                       (double)Height;
            }
        }

        public void Render(HCGraphics Canvas, HCRectangle Bounds, double Time, Dictionary<Sprite, PeldeLia.IControl> ControlItems, bool NewGrabbed, bool AllowTransparency, bool Edit, bool DrawBackground, SpriteBounds SBounds)
        {
            // Guards the divisions in GetZoom, so a stage with no area draws nothing at all.
            if (Width > 0 && Height > 0)
            {
                double ZoomX = 1, ZoomY = 1;
                int BLeft = Bounds.Left, BTop = Bounds.Top;
                GetZoom(Bounds, Edit, ref BLeft, ref BTop, ref ZoomX, ref ZoomY);
                // The stage rectangle in canvas pixels, used for the background fill and the drop
                // shadow.
                HCRectangle BorderBounds = new HCRectangle(BLeft, BTop, (int)(Width * ZoomX), (int)(Height * ZoomY));

                // The background, grid and shadow are painted only when both DrawBackground and
                // Edit are set.
                if (DrawBackground)
                {
                    if (Edit)
                    {
                        if (ParentMovie.TransparentBackground)
                        {
                            HCBrush TransBrush = new HCBrush(HatchStyle.LargeCheckerBoard, HCColors.White, HCColors.DarkGray);
                            Canvas.FillRectangle(TransBrush, BorderBounds);
                            TransBrush.Dispose();
                        }
                        else
                        {
                            HCBrush BackBrush = new HCBrush(ParentMovie.BackColor);
                            Canvas.FillRectangle(BackBrush, BorderBounds);
                            BackBrush.Dispose();
                        }
                        if (ShowGrid)
                        {
                            // Spacing is at least 10 stage units, so a GridSize of 4 still draws
                            // every 10 units. Lines are placed in stage units and then scaled by
                            // ZoomX and ZoomY.
                            int TempGridSize = Math.Max(10, GridSize);

                            HCPen p = new HCPen(GridColor);
                            HCPen p2 = new HCPen(Art.Adjust(GridColor, -80));

                            for (int I = 0; I <= Width; I += TempGridSize)
                            {
                                // Every tenth line, counted from 0, uses the darker pen. With a
                                // spacing of 10 that is the lines at 0, 100, 200 and so on.
                                if (((I / TempGridSize) % 10) == 0)
                                    Canvas.DrawLine(p2, BLeft + (int)(I * ZoomX), BTop,
                                                   BLeft + (int)(I * ZoomX), BTop + (int)(Height *
                                                   ZoomY));
                                else
                                    Canvas.DrawLine(p, BLeft + (int)(I * ZoomX), BTop,
                                                   BLeft + (int)(I * ZoomX), BTop + (int)(Height *
                                                   ZoomY));                                
                            }

                            for (int I = 0; I <= Height; I += TempGridSize)
                            {
                                if (((I / TempGridSize) % 10) == 0)
                                    Canvas.DrawLine(p2, BLeft, BTop + (int)(I * ZoomY),
                                                   BLeft + (int)(Width * ZoomX), BTop + (int)(I *
                                                   ZoomY));
                                else
                                    Canvas.DrawLine(p, BLeft, BTop + (int)(I * ZoomY),
                                                   BLeft + (int)(Width * ZoomX), BTop + (int)(I *
                                                   ZoomY));                                
                            }

                            p.Dispose();
                            p2.Dispose();
                        }

                        HCPath Path = new HCPath();
                        // Two 2-pixel strips along the bottom and right edges, each offset by 2
                        // from the corner, form the stage's drop shadow.
                        Path.AddRectangle(new HCRectangle(BorderBounds.Left + 2, BorderBounds.Bottom, BorderBounds.Width - 2, 2));
                        Path.AddRectangle(new HCRectangle(BorderBounds.Right, BorderBounds.Top + 2, 2, BorderBounds.Height));
                        Canvas.FillPath(ArtColors.ShadowBrush, Path);
                    }
                }

                // Saves the canvas state so that anything the layers change while drawing is
                // undone before the guides are drawn.
                Canvas.SaveState();
                    double Temp = ZoomY;
                    // A supplied SBounds replaces the computed bounds entirely, including the font
                    // zoom; otherwise the font scales with ZoomY.
                    if (SBounds != null) Temp = SBounds.FontZoom;
                    SpriteBounds MyBounds = new SpriteBounds(BLeft, BTop, 0, 100, ZoomX, ZoomY, Temp);
                    if (SBounds != null) MyBounds = SBounds;
                    bool Video = false;
                    // Layers are drawn from the last index down to 0, so layer 0 is painted last
                    // and appears on top.
                    for (int A = this.MyCurrentScene.LayerCount - 1; A >= 0; A--)
                    {
                        MyCurrentScene[A].Render(Canvas, Bounds, Time, Library, MyBounds, ref Video, Edit);
                    }
                    // A layer sets Video by reference; only then is the second pass made that
                    // places the hosted controls through RenderObjects.
                    if (Video)
                    {
                        for (int A = this.MyCurrentScene.LayerCount - 1; A >= 0; A--)
                        {
                            MyCurrentScene[A].RenderObjects(Canvas, Bounds, Time, Library, MyBounds, ControlItems, Edit);       
                        }
                    }

                    // On the first render after a scene change, hides every visible control whose
                    // sprite's Parent.Parent is another scene and records the scene in OldScene.
                    // OldScene moves only when ControlItems is non-empty.
                    if (ControlItems != null && ControlItems.Count > 0 && OldScene != MyCurrentScene)
                    {
                        OldScene = MyCurrentScene;
                        foreach (KeyValuePair<Sprite, IControl> Item in ControlItems)
                        {
                            if (Item.Key.Parent.Parent != MyCurrentScene)
                            {
                                if (Item.Value.Visible)
                                {
                                    Item.Value.Visible = false;
                                }
                            }
                        }
                    }
                    else if (!Video && ControlItems != null && ControlItems.Count > 0) {
                        foreach (KeyValuePair<Sprite, IControl> Item in ControlItems)
                        {
                            if (Item.Key.Parent.Parent == MyCurrentScene)
                            {
                                if (Item.Value.Visible)
                                {
                                    Item.Value.Visible = false;
                                }
                            }
                        }
                    }
                    ITimelineFrame CurrentFrame = LocalChange.Get(this).SelectedFrame;
                    
                    // Handles are drawn only in the editor's own render, where no SBounds is
                    // given. The primary frame's sprite gets full grab handles, and the other
                    // selected frames, script frames excluded, get the secondary marking, each
                    // only when visible at Time and not hidden.
                    if (Edit && SBounds == null && CurrentFrame != null)
                    {
                        if (CurrentFrame.IsVisibleAt(Time) && !CurrentFrame.Hidden)
                            CurrentFrame.Parent.RenderGrab(this, Canvas, NewGrabbed);

                        ITimelineFrame[] Frames = LocalChange.Get(this).GetSelectedFrames(false);
                        ITimelineFrame TempFrame = null;
                        for (int Z = 0; Z < Frames.Length; Z++)
                        {
                            if (!Frames[Z].IsScript)
                            {
                                TempFrame = Frames[Z];
                                if (TempFrame.IsVisibleAt(Time) && !TempFrame.Hidden)
                                {
                                    TempFrame.Parent.RenderOtherGrab(Canvas, NewGrabbed);
                                }
                            }
                        }
                    }
                Canvas.RestoreState();

                // Guides are drawn after RestoreState and after the layers, so they lie over the
                // content.
                if (Edit && ShowGuide)
                {
                    // These locals hide the Width and Height properties inside this block; each
                    // guide line runs from canvas coordinate 0 to these extents.
                    int Width = Bounds.Right + Bounds.Left;
                    int Height = Bounds.Bottom + Bounds.Top;

                    Guide Guide; 
                    HCPen Pen = new HCPen(GuideColor);
                    for (int I = 0; I < MyCurrentScene.GuideCount; I++)
                    {
                        Guide = MyCurrentScene.GetGuide(I);
                        // A guide's value is in stage units, scaled and rounded, then offset from
                        // the stage origin; vertical guides use ZoomX and horizontal ones use
                        // ZoomY.
                        if (Guide.Vertical) Canvas.DrawLine(Pen, BLeft + Tools.RoundDouble(ZoomX *
                                    Guide.Value), 0, BLeft + Tools.RoundDouble(ZoomX * Guide.Value),
                                     Height);
                        else Canvas.DrawLine(Pen, 0, BTop + Tools.RoundDouble(ZoomY * Guide.Value),
                                   Width, BTop + Tools.RoundDouble(ZoomY * Guide.Value));
                    }
                    Pen.Dispose();
                }
            }
        }        

        public double GetEditorImageRatio()
        {
            return 1;
        }

        public void AddItem(int Index, object NewItem)
        {
        }

        public void RemoveItem(object NewItem)
        {
        }        

        /// <summary>
        /// Resolves the item's name through the library and then scans the same way as the string
        /// overload.
        /// </summary>
        public bool InUse(ILibraryItem I, bool HasFrames)
        {
            string Name = Library.GetName(I);
            if (MyCurrentScene != null)
            {
                for (int S = 0; S < MyCurrentScene.LayerCount; S++)
                {
                    for (int A = 0; A < MyCurrentScene[S].Count; A++)
                    {
                        if (MyCurrentScene[S][A].ItemName == Name)
                        {
                            if (!HasFrames || MyCurrentScene[S][A].Count > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true at the first sprite with this ItemName in any layer. With HasFrames set,
        /// that sprite must also have a Count above 0, so a sprite with no frames does not count as
        /// a use.
        /// </summary>
        public bool InUse(string Name, bool HasFrames)
        {
            if (MyCurrentScene != null)
            {
                for (int S = 0; S < MyCurrentScene.LayerCount; S++)
                {
                    for (int A = 0; A < MyCurrentScene[S].Count; A++)
                    {
                        if (MyCurrentScene[S][A].ItemName == Name)
                        {
                            if (!HasFrames || MyCurrentScene[S][A].Count > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public PeldeLia.HCImage GetEditorImage()
        {
            return ImageManager.Get("Timeline");
        }

        public LangText GetEditorName()
        {
            // The key is "~" followed by the runtime type name, for example "~TimelineData" for
            // this class.
            return new LangText("~"+GetType().Name);
        }

        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
        }
    }
}
