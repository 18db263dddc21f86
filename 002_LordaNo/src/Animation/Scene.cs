/*
 * Models one scene of an animation: an ordered stack of layers, a list of editor guides, a set of
 * frame scripts, and the editor zoom and pan settings. A scene is built empty, parsed from an Xml
 * element, or copied from another scene, and ToXml writes the form that the Xml constructor reads
 * back. LastTime is the latest time of any layer or of the scripts, and it is kept current by a
 * GlobalChange listener. Most mutators announce themselves through GlobalChange, so that this
 * listener and others can react. The scene also draws a small thumbnail of its content for list
 * previews, and it passes sound and mouse queries on to its layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using LordaNo;
using LordaNo.Controls;
using LordaNo.AudioVideo;
using LordaNo.CustomValues;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
    public class Scene : IUndoItemList, IEditableObject, INestChoose
    {
        #region Constructors ==========================

        /// <summary>
        /// Creates an empty scene named with the localized word for scene followed by 1, with zoom
        /// 100, pan 50/50, no layers or guides, and empty scripts.
        /// </summary>
        public Scene(ISceneHolder NewParent)
        {
            MyName = Lang.Get("Scene") + "1";
            MyParent = NewParent;
            MyScripts = new FrameScripts(this);

            // Each constructor subscribes to GlobalChange so that LastTime follows later edits to
            // layers and scripts.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        /// <summary>
        /// Reads a scene from its Xml element. An attribute missing from the element leaves the
        /// same default the first constructor uses, which fits ToXml leaving out attributes that
        /// hold their defaults.
        /// </summary>
        public Scene(ISceneHolder NewParent, XmlNode Root)
        {
            MyParent = NewParent;

            if (Root["name"] != null) { MyName = Root["name"].Value; }
            else { MyName = Lang.Get("Scene") + "1"; }

            // Convert.ToBoolean accepts the True text that ToXml writes for a chosen scene.
            if (Root["chosen"] != null) { MyChosen = System.Convert.ToBoolean(Root["chosen"].Value); }

            if (Root["zoom"] != null)
            {
                MyZoom = Tools.ToInt(Root["zoom"].Value);
                // Zoom is clamped into 1..1000, so a stored 0 loads as 1 and a stored 2500 loads
                // as 1000.
                if (MyZoom < 1) { MyZoom = 1; }
                else if (MyZoom > 1000) { MyZoom = 1000; }
            }

            if (Root["zoomx"] != null)
            {
                MyZoomX = Tools.ToDouble(Root["zoomx"].Value);
                // Pan values are clamped into 0..100, so a stored -5 loads as 0.
                if (MyZoomX < 0) { MyZoomX = 0; }
                else if (MyZoomX > 100) { MyZoomX = 100; }
            }

            if (Root["zoomy"] != null)
            {
                MyZoomY = Tools.ToDouble(Root["zoomy"].Value);
                if (MyZoomY < 0) { MyZoomY = 0; }
                else if (MyZoomY > 100) { MyZoomY = 100; }
            }

            // Children are read in document order, so layer order in the file becomes index order
            // in MyLayers. LastTime is kept as the running maximum over the layers and scripts
            // read so far. Names are compared after lowering their case, and any other child
            // element is skipped.
            XmlNode N = Root.FirstChild;
            while (N != null)
            {
                switch (Tools.StringToLower(N.Name))
                {
                    case "layer":
                        Layer nLayer = new Layer(this, N);
                        MyLayers.Add(nLayer);
                        if (nLayer.LastTime > MyLastTime) { MyLastTime = nLayer.LastTime; }
                        break;
                    case "guides":
                        LoadGuides(N);
                        break;
                    case "scripts":
                        // When the element has more than one scripts child, the later one replaces
                        // the earlier one.
                        MyScripts = new FrameScripts(this, N);
                        if (MyScripts.LastTime > MyLastTime) { MyLastTime = MyScripts.LastTime; }
                        break;
                }
                N = N.NextSibling;
            }

            // Makes sure MyScripts is set even when the element has no scripts child, because
            // Match and the LastTime handler use it without a null check.
            if (MyScripts == null) { MyScripts = new FrameScripts(this); }

            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        /// <summary>
        /// Copies another scene. Each layer is duplicated with this scene as its owner and with the
        /// Full flag passed on, and the guides and scripts are duplicated as well. Chosen is not
        /// copied, so the copy starts unchosen.
        /// </summary>
        public Scene(Scene OldScene, bool Full)
        {
            // LastTime is taken from the source directly rather than recomputed from the copies.
            MyLastTime = OldScene.LastTime;

            MyParent = OldScene.Parent;
            MyZoom = OldScene.Zoom;
            MyZoomX = OldScene.ZoomX;
            MyZoomY = OldScene.ZoomY;
            MyName = OldScene.Name;
            for (int I = 0; I < OldScene.LayerCount; I++) { MyLayers.Add(OldScene[I].Duplicate(this, Full)); }
            for (int I = 0; I < OldScene.GuideCount; I++) { MyGuides.Add(OldScene.GetGuide(I).Duplicate()); }
            MyScripts = OldScene.Scripts.Duplicate(this);

            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        #endregion

        #region Specialty

        public Scene Duplicate(bool Full) { return new Scene(this, Full); }

        /// <summary>
        /// Compares structure: LastTime, name, layer and guide counts, each layer and guide paired
        /// by index, and then the scripts. Zoom, pan and Chosen are not compared, so two scenes
        /// that differ only in view settings still match.
        /// </summary>
        public bool Match(Scene OldScene)
        {
            if (OldScene == null) { return false; }
            if (MyLastTime != OldScene.LastTime) { return false; }
            if (MyName != OldScene.Name) { return false; }

            if (MyLayers.Count != OldScene.LayerCount) { return false; }
            if (MyGuides.Count != OldScene.GuideCount) { return false; }

            for (int I = 0; I < OldScene.LayerCount; I++)
            {
                if (!MyLayers[I].Match(OldScene[I])) { return false; }
            }

            for (int I = 0; I < OldScene.GuideCount; I++)
            {
                if (!MyGuides[I].Match(OldScene.GetGuide(I))) { return false; }
            }

            if (!MyScripts.Match(OldScene.Scripts)) { return false; }

            return true;
        }

        public double GetEditorImageRatio() { return 1.0; }

        /// <summary>
        /// Scans every sprite of every layer. It returns true as soon as a sprite with Count above
        /// zero names a library item of one of the seven input types and also has a non-empty
        /// ScriptId. Sprites whose ItemName is not found in the library are skipped.
        /// </summary>
        public bool HasInputValues()
        {
            ILibraryItem T;
            Sprite S;
            Library Lib = Parent.Library;
            for (int I = 0; I < MyLayers.Count; I++)
            {
                for (int I2 = 0; I2 < MyLayers[I].Count; I2++)
                {
                    S = MyLayers[I][I2];
                    if (S.Count > 0)
                    {
                        T = Lib[S.ItemName];
                        if (T != null)
                        {
                            if (T.Type == LibraryItemTypes.InputMultilineText ||
                                T.Type == LibraryItemTypes.InputText ||
                                T.Type == LibraryItemTypes.InputSelect ||
                                T.Type == LibraryItemTypes.InputPassword ||
                                T.Type == LibraryItemTypes.InputHidden ||
                                T.Type == LibraryItemTypes.InputCheckbox ||
                                T.Type == LibraryItemTypes.InputOption)
                            {
                                if (!String.IsNullOrEmpty(S.ScriptId)) { return true; }
                            }
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region LastTime

            private int MyLastTime;

            /// <summary>
            /// Recomputes LastTime when an AddItem, RemoveItem, LastTime or Time change comes from
            /// this scene or from any Layer, FrameScripts or ScriptFrame. The new value is the
            /// maximum of all layer LastTimes and the scripts' LastTime. A change is announced only
            /// when the value really differs. That announcement has this scene as sender and
            /// LastTime as name, so it re-enters this handler once; the second pass finds the same
            /// value and stops.
            /// </summary>
            private void GlobalChange_OnValueChanged(Object Value1, string Value2)
            {
                if (Value1 == this ||
                    Value1 is FrameScripts ||
                    Value1 is ScriptFrame ||
                    Value1 is Layer)
                {
                    switch (Value2)
                    {
                        case "AddItem":
                        case "RemoveItem":
                        case "LastTime":
                        case "Time":
                            int OldTime = MyLastTime;
                            // Starting at 0 means that a scene with no layers and empty scripts
                            // ends with LastTime 0.
                            MyLastTime = 0;
                            for (int I = 0; I < MyLayers.Count; I++)
                            {
                                if (MyLastTime < MyLayers[I].LastTime) { MyLastTime = MyLayers[I].LastTime; }
                            }
                            if (MyScripts.LastTime > MyLastTime) { MyLastTime = MyScripts.LastTime; }
                            if (MyLastTime != OldTime) { GlobalChange.ChangeValue(this, "LastTime"); }
                            break;
                    }
                }
            }

            public string Name
            {
                get { return MyName; }
                set
                {
                    // The comparison means that assigning the current name sends no notification.
                    // Zoom, ZoomX and ZoomY below follow the same pattern.
                    if (MyName != value)
                    {
                        MyName = value;
                        GlobalChange.ChangeValue(this, "Name");
                    }
                }
            }
            private string MyName;

            public FrameScripts Scripts { get { return MyScripts; } }
            private FrameScripts MyScripts;

            public ISceneHolder Parent { get { return MyParent; } }
            private ISceneHolder MyParent;

            public object ParentItem
            {
                get { return MyParent; }
                // ParentItem exposes the same holder as Parent, and its setter casts the given
                // value to Movie.
                set { MyParent = (Movie)value; }
            }

            public int LastTime { get { return MyLastTime; } }

            /// <summary>
            /// The defaults 100, 50 and 50 are the values ToXml leaves out.
            /// </summary>
            private int MyZoom = 100;
            public int Zoom
            {
                get { return MyZoom; }
                // This setter takes any value as given; the 1..1000 range is applied only when
                // loading from Xml.
                set
                {
                    if (MyZoom != value)
                    {
                        MyZoom = value;
                        GlobalChange.ChangeValue(this, "Zoom");
                    }
                }
            }

            private double MyZoomX = 50;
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

            private double MyZoomY = 50;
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

            #region Events

            /// <summary>
            /// Asks the layers in index order, starting at index 0, and returns the first grab that
            /// is not null. It returns null when no layer reports one.
            /// </summary>
            public GrabDetails OnMouseMove(ISceneHolder MyMovie, Library Lib, bool Edit,
                ITimelineFrame CurrentFrame, int X, int Y)
            {
                GrabDetails G = null;
                for (int I = 0; I < MyLayers.Count; I++)
                {
                    G = MyLayers[I].OnMouseMove(MyMovie, Lib, Edit, X, Y);
                    if (G != null) { return G; }
                }
                return null;
            }

            #endregion

        #endregion

        #region Guides

            /// <summary>
            /// A list of parent guides available to this scene
            /// </summary>
            private List<Guide> MyGuides = new List<Guide>();

            /// <summary>
            /// Parse Xml data to load parent Guides
            /// </summary>
            public void LoadGuides(XmlNode N)
            {
                // Replaces any existing guides. Only children named guide, in any letter case, are
                // read, and no notification is raised here, unlike AddGuide.
                MyGuides.Clear();

                for (XmlNode N2 = N.FirstChild; N2 != null; N2 = N2.NextSibling)
                {
                    if (Tools.StringToLower(N2.Name) == "guide") { MyGuides.Add(new Guide(N2)); }
                }                
            }

            /// <summary>
            /// Add a new Guide to the editor
            /// </summary>
            public void AddGuide(bool NewVertical, double NewValue)
            {
                MyGuides.Add(new Guide(NewVertical, NewValue));
                GlobalChange.ChangeValue(this, "AddGuide");
            }

            /// <summary>
            /// Remove a particular Guide from the editor
            /// </summary>
            public void RemoveGuide(Guide NewGuide)
            {
                // Removes only the first entry that is the same instance. If nothing matches, the
                // list stays as it was, but LockGuide is still cleared on the parent and
                // RemoveGuide is still announced.
                for (int I = 0; I < MyGuides.Count; I++)
                {
                    if (MyGuides[I] == NewGuide)
                    {
                        MyGuides.RemoveAt(I);
                        break;
                    }
                }
                Parent.LockGuide = false;
                GlobalChange.ChangeValue(this, "RemoveGuide");
            }

            /// <summary>
            /// Clear all Guides from the editor
            /// </summary>
            public void ClearGuides()
            {
                MyGuides.Clear();
                // Clearing reuses the RemoveGuide notification name, so listeners see it the same
                // way as a single removal.
                GlobalChange.ChangeValue(this, "RemoveGuide");
            }

            /// <summary>
            /// The number of Guides held in memory
            /// </summary>
            public int GuideCount { get { return MyGuides.Count; } }

            /// <summary>
            /// Return the Guide at a specified Index
            /// </summary>
            public Guide GetGuide(int Index) { return MyGuides[Index]; }

        #endregion

        #region Layers

            /// <summary>
            /// QuickRender draws these layers from the last index down to 0, so index 0 is painted
            /// last. AddLayer() also inserts new layers at index 0.
            /// </summary>
            List<Layer> MyLayers = new List<Layer>();

            /// <summary>
            /// Add a new Layer at a specified index
            /// </summary>
            public void AddLayer(int Index, Layer NewLayer)
            {                
                MyLayers.Insert(Index, NewLayer);
                // The AddItem notification runs the LastTime handler, which raises LastTime if the
                // new layer ends later than the others.
                GlobalChange.ChangeValue(this, "AddItem");
            }

            /// <summary>
            /// Remove a Layer from memory
            /// </summary>
            public void RemoveLayer(Layer NewLayer)
            {
                MyLayers.Remove(NewLayer);
                // Removal is by reference. The RemoveItem notification lets the handler lower
                // LastTime if the removed layer held the maximum.
                GlobalChange.ChangeValue(this, "RemoveItem");
            }

            /// <summary>
            /// Add a new Layer at the end
            /// </summary>
            public void AddLayer(Layer NewLayer)
            {
                // Appends with no notification. LastTime can only be raised here, never lowered,
                // and no listener hears of the change.
                MyLayers.Add(NewLayer);
                if (NewLayer.LastTime > MyLastTime) { MyLastTime = NewLayer.LastTime; }
            }

            /// <summary>
            /// Rename the library item referenced by sprites in every layer
            /// </summary>
            public void Rename(string Value1, string Value2)
            {
                // Uses an exact, case-sensitive string match: every sprite whose ItemName equals
                // Value1 is pointed at Value2. No notification is raised.
                Layer L;
                for (int I = 0; I < MyLayers.Count; I++)
                {
                    L = MyLayers[I];
                    for (int I2 = 0; I2 < L.Count; I2++)
                    {
                        if (L[I2].ItemName == Value1) { L[I2].ItemName = Value2; }
                    }
                }
            }

            public string PlaySounds(int Time, Dictionary<string, AudioPlayer> Sounds)
            {
                string R = null;
                // Walks the layers from the last index down to 0, passing each one the parent's
                // library. It returns the first non-null string a layer gives back, or null if
                // none does.
                for (int I = MyLayers.Count - 1; I >= 0; I--)
                {
                    R = MyLayers[I].PlaySounds(Time, Parent.Library, Sounds);
                    if (R != null) { return R; }
                }
                return null;
            }

            #region Properties

            public int LayerCount { get { return MyLayers.Count; } }

            public Layer this[int Index] { get { return MyLayers[Index]; } }

            public void AddItem(int Index, object NewItem)
            {
                // Undo entry point: an object that is not a Layer is ignored, with no
                // notification.
                if (NewItem is Layer)
                {
                    MyLayers.Insert(Index, (Layer)NewItem);
                    GlobalChange.ChangeValue(this, "AddItem");
                }
            }

            public void RemoveItem(object NewItem)
            {
                if (NewItem is Layer)
                {
                    MyLayers.Remove((Layer)NewItem);
                    GlobalChange.ChangeValue(this, "RemoveItem");
                }
            }

            #endregion

        #endregion

        #region Content

            /// <summary>
            /// Add a new Layer
            /// </summary>
            public Layer AddLayer()
            {
                // Looks for the lowest free numeric suffix starting at 1. With Layer1 and Layer3
                // present the new layer becomes Layer2; with no layers it becomes Layer1.
                int I = 0;
                bool Re = false;
                string Name = Lang.Get("Layer");
                do
                {
                    Re = false;
                    I++;
                    for (int I2 = 0; I2 < MyLayers.Count; I2++)
                    {
                        if (MyLayers[I2].Name == Name + I) { Re = true; break; }
                    }
                } while (Re);
                Layer NewLayer = new Layer(this);
                NewLayer.Name = Name + I;
                // The undo entry is recorded with index 0, the same position the layer is inserted
                // at next. The insert then raises AddItem, and the document is marked unsaved.
                LocalChange.Get(Parent).Undo.AddItem(this, 0, NewLayer);
                AddLayer(0, NewLayer);
                LocalChange.Saved = false;
                return NewLayer;
            }

        #endregion

        #region Xml

            /// <summary>
            /// Writes one tab-indented Scene element with CRLF line endings. Attributes are written
            /// only when they differ from their defaults. Layers follow in index order, then a
            /// Guides block only if there is at least one guide, then the scripts only when they
            /// exist and are not empty. The name goes through AttEncode before it is placed inside
            /// the quoted attribute.
            /// </summary>
            public string ToXml()
            {
                HCStringBuilder G = new HCStringBuilder();
                G.Append("\t<Scene name=\"" + Tools.AttEncode(Name) + "\"");
                if (Chosen) { G.Append(" chosen=\"" + Chosen + "\""); }
                if (Zoom != 100) { G.Append(" zoom=\"" + Zoom + "\""); }
                if (ZoomX != 50) { G.Append(" zoomx=\"" + Tools.ToMoney(ZoomX) + "\""); }
                if (ZoomY != 50) { G.Append(" zoomy=\"" + Tools.ToMoney(ZoomY) + "\""); }
                G.Append(">\r\n");

                for (int I = 0; I < MyLayers.Count; I++) { G.Append(MyLayers[I].ToXml()); }

                if (GuideCount > 0)
                {
                    G.Append("\t\t<Guides>\r\n");
                    for (int I = 0; I < MyGuides.Count; I++) { G.Append(MyGuides[I].ToXml()); }
                    G.Append("\t\t</Guides>\r\n");
                }

                if (MyScripts != null && MyScripts.Count > 0) { G.Append(MyScripts.ToXML()); }
                G.Append("\t</Scene>\r\n");
                return G.ToString();
            }

        #endregion

        #region Rendering

            public HCImage GetEditorImage() { return PeldeLia.Utilities.ImageManager.Get("Scene"); }

            public LangText GetEditorName() { return new LangText("~" + this.GetType().Name); }

            public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId,
                HCBrush TextBrush, object State)
            {
                // When a ScriptId is given, it is shown in quotes on a second line under the name.
                if (!string.IsNullOrEmpty(ScriptId)) { Name = Name + "\r\n\"" + ScriptId + "\""; }
                // The thumbnail is 1.5 times as wide as the box is tall. For a box 20 high, the
                // thumbnail is 29x19 at an offset of 2,2, and the text area starts 34 pixels from
                // the left edge and is Width minus 24 wide.
                HCRectangle RBox = new HCRectangle(Box.Left + 2, Box.Top + 2, (int)(Box.Height * 1.5) - 1, Box.Height - 1);
                QuickRender(Canvas, RBox);
                if (Name != null)
                {
                    Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush,
                        new HCRectangle(Box.Left + (int)(Box.Height * 1.5) + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
                }
            }

            /// <summary>
            /// Draws a small picture of the scene into Bounds. It places the movie area according
            /// to the parent's scale mode, fills the background colour and image, and then renders
            /// every layer, with all drawing clipped to Bounds. Nothing is drawn without a parent,
            /// or when the movie width or height is not positive; that check also keeps the
            /// divisions below from dividing by zero.
            /// </summary>
            void QuickRender(HCGraphics Canvas, HCRectangle Bounds)
            {
                Canvas.Rough();
                double Alpha = 0;

                if (Parent != null)
                {
                    int Width = Parent.Width;
                    int Height = Parent.Height;
                    MovieScale Scale = Parent.Scale;
                    BackImageScale BS = Parent.BackgroundImageScale;
                    if (Width > 0 && Height > 0)
                    {
                        double SizeX = 1, SizeY = 1;
                        int X = Bounds.Left;
                        int Y = Bounds.Top;
                        switch (Scale)
                        {
                            case MovieScale.Center:
                            case MovieScale.Top:
                            case MovieScale.TopRight:
                            case MovieScale.Right:
                            case MovieScale.BottomRight:
                            case MovieScale.Bottom:
                            case MovieScale.BottomLeft:
                            case MovieScale.Left:
                            case MovieScale.TopLeft:
                                // Fixed-size modes keep scale 1 and centre the movie. Integer
                                // division truncates, so a box 100 wide with a movie 401 wide
                                // gives X = Left - 150.
                                X = (int)(Bounds.Left + (Bounds.Width - Width) / 2);
                                Y = (int)(Bounds.Top + (Bounds.Height - Height) / 2);
                                break;
                            case MovieScale.Fill:
                            case MovieScale.FillTop:
                            case MovieScale.FillTopRight:
                            case MovieScale.FillRight:
                            case MovieScale.FillBottomRight:
                            case MovieScale.FillBottom:
                            case MovieScale.FillBottomLeft:
                            case MovieScale.FillLeft:
                            case MovieScale.FillTopLeft:
                                // Fill uses the larger ratio so the movie covers the box. For a
                                // 60x40 box and a 600x300 movie the ratios are 0.1 and 0.133; both
                                // become 0.133, the movie spans 80x40, X = Left - 10 and Y = Top.
                                SizeX = (double)Bounds.Width / (double)Width;
                                SizeY = (double)Bounds.Height / (double)Height;
                                if (SizeX > SizeY)
                                {
                                    SizeY = SizeX;
                                }
                                else
                                {
                                    SizeX = SizeY;
                                }
                                X = Bounds.Left + (int)((Bounds.Width - (SizeX * Width)) / 2);
                                Y = Bounds.Top + (int)((Bounds.Height - (SizeY * Height)) / 2);
                                break;
                            case MovieScale.Fit:
                            case MovieScale.FitTop:
                            case MovieScale.FitTopRight:
                            case MovieScale.FitRight:
                            case MovieScale.FitBottomRight:
                            case MovieScale.FitBottom:
                            case MovieScale.FitBottomLeft:
                            case MovieScale.FitLeft:
                            case MovieScale.FitTopLeft:
                                // Fit uses the smaller ratio so the whole movie shows. With the
                                // same box and movie both ratios become 0.1, the movie spans
                                // 60x30, X = Left and Y = Top + 5.
                                SizeX = (double)Bounds.Width / (double)Width;
                                SizeY = (double)Bounds.Height / (double)Height;
                                if (SizeX < SizeY)
                                {
                                    SizeY = SizeX;
                                }
                                else
                                {
                                    SizeX = SizeY;
                                }
                                X = Bounds.Left + (int)((Bounds.Width - (SizeX * Width)) / 2);
                                Y = Bounds.Top + (int)((Bounds.Height - (SizeY * Height)) / 2);
                                break;
                            case MovieScale.Stretch:
                            case MovieScale.HorizontalDocument:
                            case MovieScale.VerticalDocument:
                                // Stretch and the document modes scale each axis on its own, so
                                // the movie fills the box exactly with X and Y left at the box
                                // corner. Any mode not listed keeps scale 1 at the box corner.
                                SizeX = (double)Bounds.Width / (double)Width;
                                SizeY = (double)Bounds.Height / (double)Height;
                                break;
                        }

                        // BgBounds is the scaled movie rectangle. Only the tile modes below use
                        // it; the other image modes lay out against Bounds.
                        HCRectangle BgBounds = new HCRectangle(X, Y, (int)(Width * SizeX), (int)(Height * SizeY));
                        // State is saved before clipping so that RestoreState at the end removes
                        // the clip again.
                        Canvas.SaveState();
                        Canvas.ClipRectangle(Bounds, GraphicsClipTypes.Replace);
                        HCBrush BGB;
                        // The background colour fills all of Bounds, not just the movie rectangle,
                        // unless the parent's background is transparent.
                        if (!Parent.TransparentBackground)
                        {
                            BGB = new HCBrush(Parent.BackColor);
                            Canvas.FillRectangle(BGB, Bounds);
                            BGB.Dispose();
                        }
                        HCImage BGI;
                        // An image is drawn only when the named library item is a BitmapItem and
                        // its value is not null.
                        if (!String.IsNullOrEmpty(Parent.BackgroundImage) &&
                            Parent.Library[Parent.BackgroundImage] is BitmapItem)
                        {
                            BGI = (HCImage)Parent.Library[Parent.BackgroundImage].Value;
                            if (BGI != null)
                            {
                                float Sz;
                                switch (BS)
                                {
                                    case BackImageScale.None:
                                        // Scales the image by the same box-to-movie width ratio
                                        // and anchors it at the box's top-left corner. For a box
                                        // 60 wide and a movie 600 wide, a 300x200 image is drawn
                                        // at 30x20.
                                        Sz = (float)Bounds.Width / (float)Width;
                                        Canvas.DrawImage(BGI, Bounds.Left, Bounds.Top, (int)(Sz * BGI.Width), (int)(Sz * BGI.Height));
                                        break;
                                    case BackImageScale.Center:
                                    case BackImageScale.Bottom:
                                    case BackImageScale.BottomLeft:
                                    case BackImageScale.BottomRight:
                                    case BackImageScale.Left:
                                    case BackImageScale.Right:
                                    case BackImageScale.Top:
                                    case BackImageScale.TopLeft:
                                    case BackImageScale.TopRight:
                                        // Uses the same width ratio but centres the image in
                                        // Bounds; every anchored variant in this group centres.
                                        Sz = (float)Bounds.Width / (float)Width;
                                        Canvas.DrawImage(BGI, Bounds.Left + (float)(Bounds.Width - (Sz * BGI.Width)) / 2,
                                            Bounds.Top + (float)(Bounds.Height - (Sz * BGI.Height)) / 2,
                                            (float)(int)(Sz * BGI.Width), (float)(int)(Sz * BGI.Height));
                                        break;
                                    case BackImageScale.Fill:
                                    case BackImageScale.FillBottom:
                                    case BackImageScale.FillBottomLeft:
                                    case BackImageScale.FillBottomRight:
                                    case BackImageScale.FillLeft:
                                    case BackImageScale.FillRight:
                                    case BackImageScale.FillTop:
                                    case BackImageScale.FillTopLeft:
                                    case BackImageScale.FillTopRight:
                                        // Takes the larger box-to-image ratio so the image covers
                                        // the box, then centres it. For a 60x40 box and a 300x100
                                        // image the ratios are 0.2 and 0.4, so the image is drawn
                                        // 120x40 starting 30 pixels left of the box.
                                        Sz = (float)Math.Max((float)Bounds.Width / (float)BGI.Width, (float)Bounds.Height / (float)BGI.Height);
                                        Canvas.DrawImage(BGI, Bounds.Left + (float)(Bounds.Width - (Sz * BGI.Width)) / 2,
                                            Bounds.Top + (float)(Bounds.Height - (Sz * BGI.Height)) / 2,
                                            (float)(int)(Sz * BGI.Width), (float)(int)(Sz * BGI.Height));
                                        break;
                                    case BackImageScale.Fit:
                                    case BackImageScale.FitBottom:
                                    case BackImageScale.FitBottomLeft:
                                    case BackImageScale.FitBottomRight:
                                    case BackImageScale.FitLeft:
                                    case BackImageScale.FitRight:
                                    case BackImageScale.FitTop:
                                    case BackImageScale.FitTopLeft:
                                    case BackImageScale.FitTopRight:
                                        // Takes the smaller ratio so the whole image fits. The
                                        // same numbers give 0.2, so the image is drawn 60x20, 10
                                        // pixels below the box top.
                                        Sz = (float)Math.Min((float)Bounds.Width / (float)BGI.Width, (float)Bounds.Height / (float)BGI.Height);
                                        Canvas.DrawImage(BGI, Bounds.Left + (float)(Bounds.Width - (Sz * BGI.Width)) / 2,
                                            Bounds.Top + (float)(Bounds.Height - (Sz * BGI.Height)) / 2,
                                            (float)(int)(Sz * BGI.Width), (float)(int)(Sz * BGI.Height));
                                        break;
                                    case BackImageScale.Stretch:
                                        Canvas.DrawImage(BGI, Bounds);
                                        break;
                                    case BackImageScale.Tile:
                                        BGB = new HCBrush(BGI);
                                        Canvas.FillRectangle(BGB, BgBounds);
                                        BGB.Dispose();
                                        break;
                                    // Tiles across the full width of the movie rectangle, but only
                                    // one image height tall, or less if the rectangle is shorter.
                                    case BackImageScale.TileHorizontal:
                                        BGB = new HCBrush(BGI);
                                        Canvas.FillRectangle(BGB,
                                            new HCRectangle(BgBounds.Left, BgBounds.Top, BgBounds.Width,
                                                Math.Min(BgBounds.Height, BGI.Height)));
                                        BGB.Dispose();
                                        break;
                                    // Tiles down the full height of the movie rectangle, but only
                                    // one image width wide, or less if the rectangle is narrower.
                                    case BackImageScale.TileVertical:
                                        BGB = new HCBrush(BGI);
                                        Canvas.FillRectangle(BGB,
                                            new HCRectangle(BgBounds.Left, BgBounds.Top,
                                                Math.Min(BgBounds.Width, BGI.Width), BgBounds.Height));
                                        BGB.Dispose();
                                        break;
                                }
                            }
                        }

                        bool OnTop = false;
                        SpriteBounds SB = new SpriteBounds(X, Y, 0, 100, SizeX, SizeY, SizeY);
                        // Layers are rendered from the last index down to 0. OnTop is passed by
                        // reference and shared by every layer call in this pass.
                        for (int I = LayerCount - 1; I >= 0; I--)
                        {
                            MyLayers[I].Render(Canvas, Bounds, Alpha, Parent.Library, SB, ref OnTop, false);
                        }
                        Canvas.RestoreState();
                        Canvas.Smooth();
                    }
                }
            }

        #endregion

        #region INestChoose Members

        /// <summary>
        /// Reports that only a single choice is allowed; SceneList.ChooseAny keeps at least one
        /// scene chosen.
        /// </summary>
        public bool AllowMultiChoose { get { return false; } }

        private bool MyChosen;
        /// <summary>
        /// Chosen is plain state: setting it raises no notification, and ToXml saves it only when
        /// it is true.
        /// </summary>
        public bool Chosen { get { return MyChosen; } set { MyChosen = value; } }

        #endregion
    }
}
