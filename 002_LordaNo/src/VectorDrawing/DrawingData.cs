/*
 * Holds a vector drawing as an ordered list of layers plus view settings: zoom, zoom center and
 * grid. It is filled from a native drawing file, an SVG file, an XML node or another instance; the
 * XML loaders read grid settings through LoadGrid, and every loader ends with Refresh. Editing
 * goes through the layer list methods and the IUndoItemList members. Output goes through ToXml,
 * wrapped by SaveHippo, and ToSVG, wrapped by SaveSVG using GetBounds. Layer order matters: it
 * sets SVG numbering, hit-test priority in FindNewLayer and the pairing in Match.
 */
using System;
using System.Collections.Generic;

using LordaNo.Animation;
using LordaNo.SVG;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.VectorDrawing {
    public class DrawingData : IUndoItemList, IUndoNamedItem {
        /// <summary>
        /// Shared by all instances. It is the fallback color in LoadGrid and the value ToXml leaves
        /// out, and the ISceneHolder constructor overwrites it for every instance.
        /// </summary>
        private static HCColor MyDefaultGridColor = IconColors.LightBlue;
        private List<DrawingLayer> MyLayers = new List<DrawingLayer>();

        private int MyGridSize = 10;
        private int MyZoom = 100;
        /// <summary>
        /// Zoom center on a 0 to 100 scale, as LoadGrid clamps it; 50 is the value ToXml omits.
        /// </summary>
        private double MyZoomX = 50;
        private double MyZoomY = 50;

        private bool MyShowGrid = true;
        private bool MySnapToGrid = false;

        private HCColor MyGridColor = MyDefaultGridColor;

        /// <summary>
        /// Takes the grid size and the shared default grid color from the scene holder; a null
        /// holder leaves the field defaults.
        /// </summary>
        public DrawingData(ISceneHolder NewMovie) {
            if (NewMovie != null) {
                MyGridSize = NewMovie.GridSize;
                MyDefaultGridColor = NewMovie.GridColor;
            }
        }

        public DrawingData() {
        }

        /// <summary>
        /// Picks the loader by the lowercased ending "hdrw" or "svg", with no dot checked. Any
        /// other name gives an empty drawing with default settings.
        /// </summary>
        public DrawingData(string Filename, int Quality) {
            if (Tools.StringToLower(Filename).EndsWith("hdrw")) {
                LoadHippoDrawing(Filename);
            } else if (Tools.StringToLower(Filename).EndsWith("svg")) {
                LoadSVG(Filename, Quality);
            }
        }

        /// <summary>
        /// Shape or Lines items before the first Layer child go into an implicit layer styled from
        /// N's parent. Items after a Layer child go into that most recent layer. Unnamed layers get
        /// a generated name, and other child names are ignored.
        /// </summary>
        public DrawingData(XmlNode N) {
            LoadGrid(N);
            XmlNode s = N.FirstChild;
            DrawingLayer l = null;
            while (s != null) {
                if (s.Name == "Layer") {
                    l = new DrawingLayer(s);
                    if (l.Name == null) {
                        l.Name = FindName(l.IsClosed);
                    }
                    MyLayers.Add(l);
                } else if (s.Name == "Shape") {
                    if (l == null) {
                        l = new DrawingLayer();
                        l.Name = FindName(true);
                        l.LoadStyle(N.ParentNode);
                        l.IsClosed = true;
                        MyLayers.Add(l);
                    }
                    l.Add(new DrawingShape(s));
                } else if (s.Name == "Lines") {
                    if (l == null) {
                        l = new DrawingLayer();
                        l.Name = FindName(false);
                        l.LoadStyle(N.ParentNode);
                        l.IsClosed = false;
                        MyLayers.Add(l);
                    }
                    l.Add(new DrawingLines(s));
                }
                s = s.NextSibling;
            }
            Refresh();
        }

        /// <summary>
        /// Copies the settings into the fields directly, so no GlobalChange notices are sent. It
        /// stores each layer's Duplicate result rather than the source layer.
        /// </summary>
        public DrawingData(DrawingData NewData) {
            MyZoom = NewData.Zoom;
            MyZoomX = NewData.ZoomX;
            MyZoomY = NewData.ZoomY;
            MyGridColor = NewData.GridColor;
            MyGridSize = NewData.GridSize;
            MyShowGrid = NewData.ShowGrid;
            MySnapToGrid = NewData.SnapToGrid;
            for (int i = 0; i < NewData.Count; i++) {
                Add(NewData[i].Duplicate());
            }
            Refresh();
        }

        private void LoadSVG(string Filename, int Quality) {
            string Text = HCIO.Load(Filename);
            SVGGroup k = new SVGGroup();
            k.LoadFromXml(Text);
            // Convert is given this instance and fills its layers; the quality value is passed
            // through unchanged.
            k.Convert(this, Quality);
            Refresh();
        }

        /// <summary>
        /// Expects a root element "Drawing" whose first child holds the grid settings and the
        /// layers, which is the layout SaveHippo writes. Any other root leaves the drawing empty.
        /// </summary>
        private void LoadHippoDrawing(string Filename) {
            string Text = HCIO.Load(Filename);
            XmlDocument Xml = new XmlDocument();
            Xml.LoadXml(Text);
            if (Xml.DocumentElement.Name == "Drawing") {
                XmlNode m = Xml.DocumentElement.FirstChild;
                DrawingLayer l = null;
                if (m != null) {
                    LoadGrid(m);
                    XmlNode s = m.FirstChild;
                    while (s != null) {
                        if (s.Name == "Layer") {
                            l = new DrawingLayer(s);
                            if (l.Name == null) {
                                l.Name = FindName(l.IsClosed);
                            }
                            MyLayers.Add(l);
                        } else if (s.Name == "Shape") {
                            if (l == null) {
                                l = new DrawingLayer();
                                l.Name = FindName(true);
                                // Here the implicit layer takes its style from the data element
                                // itself rather than from its parent.
                                l.LoadStyle(m);
                                l.IsClosed = true;
                                MyLayers.Add(l);
                            }
                            l.Add(new DrawingShape(s));
                        } else if (s.Name == "Lines") {
                            if (l == null) {
                                l = new DrawingLayer();
                                l.Name = FindName(false);
                                l.LoadStyle(m);
                                l.IsClosed = false;
                                MyLayers.Add(l);
                            }
                            l.Add(new DrawingLines(s));
                        }
                        s = s.NextSibling;
                    }
                }
            }
            Refresh();
        }

        /// <summary>
        /// Only values that are present are applied; absent ones keep their current values. Zoom is
        /// clamped to 1..1000 and ZoomX/ZoomY to 0..100, so zoom "0" becomes 1 and zoomx "150"
        /// becomes 100. Grid size is taken as given.
        /// </summary>
        private void LoadGrid(XmlNode Root) {
            if (Root["showgrid"] != null) {
                MyShowGrid = Convert.ToBoolean(Root["showgrid"].Value);
            }
            if (Root["snaptogrid"] != null) {
                MySnapToGrid = Convert.ToBoolean(Root["snaptogrid"].Value);
            }
            if (Root["gridcolor"] != null) {
                MyGridColor = Tools.ToColor(Root["gridcolor"].Value, MyDefaultGridColor);
            }
            if (Root["gridsize"] != null) {
                MyGridSize = Tools.ToInt(Root["gridsize"].Value);
            }
            if (Root["zoom"] != null) {
                MyZoom = Tools.ToInt(Root["zoom"].Value);
                if (MyZoom < 1) {
                    MyZoom = 1;
                } else if (MyZoom > 1000) {
                    MyZoom = 1000;
                }
            }
            if (Root["zoomx"] != null) {
                MyZoomX = Tools.ToDouble(Root["zoomx"].Value);
                if (MyZoomX < 0) {
                    MyZoomX = 0;
                } else if (MyZoomX > 100) {
                    MyZoomX = 100;
                }
            }
            if (Root["zoomy"] != null) {
                MyZoomY = Tools.ToDouble(Root["zoomy"].Value);
                if (MyZoomY < 0) {
                    MyZoomY = 0;
                } else if (MyZoomY > 100) {
                    MyZoomY = 100;
                }
            }
        }

        /// <summary>
        /// Returns the localized base word followed by the first number not used by any layer name.
        /// The scan restarts whenever a match bumps the number, so layer order does not matter.
        /// Example with layers Shape2 and Shape1: the first pass matches Shape1 and moves to 2, the
        /// second matches Shape2 and moves to 3, and the third finds nothing and returns Shape3.
        /// </summary>
        public string FindName(bool IsClosed) {
            int i = 1;
            DrawingLayer l = null;
            bool Repeat = false;
            string Name = null;
            if (IsClosed) {
                Name = Lang.Get("Shape");
            } else {
                Name = Lang.Get("Line");
            }
            do {
                Repeat = false;
                for (int N = 0; N < MyLayers.Count; N++) {
                    l = MyLayers[N];
                    if (l.Name == Name + i) {
                        i++;
                        Repeat = true;
                    }
                }
            } while (Repeat);
            return Name + i;
        }

        /// <summary>
        /// Total item count over all layers, not the number of layers.
        /// </summary>
        public int CountLines {
            get {
                int c = 0;
                for (int i = 0; i < MyLayers.Count; i++) {
                    c += MyLayers[i].Count;
                }
                return c;
            }
        }

        public void Clear() {
            MyLayers.Clear();
        }

        /// <summary>
        /// Each layer is refreshed right after it is scaled; no separate Refresh call is needed.
        /// </summary>
        public void Scale(double ScaleX, double ScaleY) {
            DrawingLayer l;
            for (int i = 0; i < MyLayers.Count; i++) {
                l = MyLayers[i];
                l.Scale(ScaleX, ScaleY);
                l.Refresh();
            }
        }

        public void Refresh() {
            DrawingLayer l;
            for (int i = 0; i < MyLayers.Count; i++) {
                l = MyLayers[i];
                l.Refresh();
            }
        }

        /// <summary>
        /// Takes the union of the layer bounds, widens it to at least the widest border among
        /// non-empty bordered layers and to at least 1 by 1, then truncates it to integers.
        /// </summary>
        public HCRectangle GetBounds() {
            HCRectangleD R = new HCRectangleD();
            if (MyLayers.Count > 0) {
                // The first layer seeds the rectangle even when it is empty; later layers count
                // only when they have items.
                R = MyLayers[0].Bounds;
            }
            DrawingLayer l;
            HCRectangleD B;
            int MaxBorderWidth = 0;
            int CurrentBorderWidth = 0;
            // Example: seed (10,10,20,20) and a layer at (5,15,30,10). Right edge 35 beats 30, so
            // width becomes 25; left edge 5 beats 10, so width becomes 30 and X becomes 5, giving
            // (5,10,30,20).
            for (int i = 1; i < MyLayers.Count; i++) {
                l = MyLayers[i];
                if (l.Count > 0) {
                    B = l.Bounds;
                    if (B.Right > R.Right) {
                        R.Width += B.Right - R.Right;
                    }
                    if (B.Bottom > R.Bottom) {
                        R.Height += B.Bottom - R.Bottom;
                    }
                    if (B.Left < R.Left) {
                        R.Width += R.Left - B.Left;
                        R.X = B.Left;
                    }
                    if (B.Top < R.Top) {
                        R.Height += R.Top - B.Top;
                        R.Y = B.Top;
                    }
                }
            }
            for (int i = 0; i < Count; i++) {
                if (MyLayers[i].Count > 0 && MyLayers[i].BorderType != BorderTypes.None) {
                    CurrentBorderWidth = MyLayers[i].BorderWidth;
                    if (CurrentBorderWidth > MaxBorderWidth) {
                        MaxBorderWidth = CurrentBorderWidth;
                    }
                }
            }
            // A drawing whose items lie on a single line still gets room for its border.
            if (R.Width < MaxBorderWidth) {
                R.Width = MaxBorderWidth;
            }
            if (R.Height < MaxBorderWidth) {
                R.Height = MaxBorderWidth;
            }
            // Keeps each side non-zero before the integer conversion.
            if (R.Width == 0) {
                R.Width = 1;
            }
            if (R.Height == 0) {
                R.Height = 1;
            }
            return new HCRectangle((int)R.Left, (int)R.Top, (int)R.Width, (int)R.Height);
        }

        /// <summary>
        /// Goes through the copy constructor, which duplicates each layer and copies all view and
        /// grid settings.
        /// </summary>
        public DrawingData Duplicate() {
            return new DrawingData(this);
        }

        /// <summary>
        /// True only when all view and grid settings are equal and the layers match pairwise in the
        /// same order.
        /// </summary>
        public bool Match(DrawingData NewData) {
            if (MyZoom != NewData.Zoom ||
               MyZoomX != NewData.ZoomX ||
               MyZoomY != NewData.ZoomY ||
               MyGridSize != NewData.GridSize ||
               MyGridColor != NewData.GridColor ||
               MyShowGrid != NewData.ShowGrid ||
               MySnapToGrid != NewData.SnapToGrid) {
                return false;
            }
            if (MyLayers.Count != NewData.Count) {
                return false;
            }
            for (int i = 0; i < MyLayers.Count; i++) {
                if (!MyLayers[i].Match(NewData[i])) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hit test that returns the first layer in list order, other than CurrentLayer, with an
        /// item containing the point, or null. Lower indexes win when layers overlap. The grab
        /// result is not used.
        /// </summary>
        public DrawingLayer FindNewLayer(int X, int Y, DrawingLayer CurrentLayer) {
            DrawingLayer l;
            LineGrabs g = LineGrabs.None;
            for (int n = 0; n < MyLayers.Count; n++) {
                l = MyLayers[n];
                if (l != CurrentLayer) {
                    for (int i = 0; i < l.Count; i++) {
                        if (l[i].Contains(X, Y, true, out g) > -1) {
                            return l;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The zoom and center setters notify GlobalChange only when the value actually changes;
        /// the grid setters below send no notice.
        /// </summary>
        public int Zoom {
            get {
                return MyZoom;
            }
            set {
                if (MyZoom != value) {
                    MyZoom = value;
                    GlobalChange.ChangeValue(this, "Zoom");
                }
            }
        }

        public double ZoomX {
            get {
                return MyZoomX;
            }
            set {
                if (MyZoomX != value) {
                    MyZoomX = value;
                    GlobalChange.ChangeValue(this, "ZoomX");
                }
            }
        }

        public double ZoomY {
            get {
                return MyZoomY;
            }
            set {
                if (MyZoomY != value) {
                    MyZoomY = value;
                    GlobalChange.ChangeValue(this, "ZoomY");
                }
            }
        }

        public int GridSize {
            get {
                return MyGridSize;
            }
            set {
                MyGridSize = value;
            }
        }

        public bool ShowGrid {
            get {
                return MyShowGrid;
            }
            set {
                MyShowGrid = value;
            }
        }

        public bool SnapToGrid {
            get {
                return MySnapToGrid;
            }
            set {
                MySnapToGrid = value;
            }
        }

        public HCColor GridColor {
            get {
                return MyGridColor;
            }
            set {
                MyGridColor = value;
            }
        }

        public void Add(DrawingLayer NewLayer) {
            MyLayers.Add(NewLayer);
        }

        /// <summary>
        /// Inserts before Index; Index may equal Count to append.
        /// </summary>
        public void Add(int Index, DrawingLayer NewLayer) {
            MyLayers.Insert(Index, NewLayer);
        }

        public void Remove(int Index) {
            MyLayers.RemoveAt(Index);
        }

        public int Count {
            get {
                return MyLayers.Count;
            }
        }

        /// <summary>
        /// Fails when any layer already has NewName, including when NewName equals OldName.
        /// Otherwise it renames every layer named OldName and returns true even if none matched.
        /// </summary>
        public bool RenameItem(string OldName, string NewName) {
            DrawingLayer l = null;
            for (int i = 0; i < MyLayers.Count; i++) {
                l = MyLayers[i];
                if (l.Name == NewName) {
                    return false;
                }
            }
            for (int i = 0; i < MyLayers.Count; i++) {
                l = MyLayers[i];
                if (l.Name == OldName) {
                    l.Name = NewName;
                }
            }
            return true;
        }

        public DrawingLayer this[int Index] {
            get {
                return MyLayers[Index];
            }
        }

        /// <summary>
        /// Calls Clean on each layer from last to first.
        /// </summary>
        public void Clean() {
            DrawingLayer l = null;
            for (int i = MyLayers.Count - 1; i >= 0; i--) {
                l = MyLayers[i];
                l.Clean();
            }
        }

        /// <summary>
        /// Writes the root element that LoadHippoDrawing checks for, around the Data element from
        /// ToXml.
        /// </summary>
        public void SaveHippo(string Filename) {
            HCStringBuilder s = new HCStringBuilder();
            s.Append("<Drawing>\r\n");
            s.Append(ToXml());
            s.Append("</Drawing>\r\n");
            HCIO.Save(Filename, s.ToString());
        }

        /// <summary>
        /// Sizes the SVG to GetBounds and shifts everything by its left and top so the drawing
        /// starts at the SVG origin.
        /// </summary>
        public void SaveSVG(string Filename) {
            HCStringBuilder s = new HCStringBuilder();
            HCRectangle R = GetBounds();
            s.Append("<?xml version=\"1.0\"?>\r\n");
            s.Append("<!DOCTYPE svg PUBLIC \"-//W3C//DTD SVG 1.1//EN\" \"http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd\">\r\n");
            s.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"" + R.Width + "\" height=\"" + R.Height + "\">\r\n");
            s.Append(ToSVG(R.Left, R.Top));
            s.Append("</svg>\r\n");
            HCIO.Save(Filename, s.ToString());
        }

        public string ToSVG(int Left, int Top) {
            HCStringBuilder s = new HCStringBuilder();
            for (int i = 0; i < MyLayers.Count; i++) {
                // Layers are numbered from 1 in list order.
                s.Append(MyLayers[i].ToSVG(Left, Top, i + 1));
            }
            return s.ToString();
        }

        /// <summary>
        /// Zoom, center, grid visibility and snapping are written only when they differ from their
        /// field initial values. A reload into a fresh instance therefore keeps the initial values
        /// for the omitted ones.
        /// </summary>
        public string ToXml() {
            HCStringBuilder s = new HCStringBuilder();
            s.Append("\t<Data");
            if (Zoom != 100) {
                s.Append(" zoom=\"" + Zoom + "\"");
            }
            if (ZoomX != 50) {
                s.Append(" zoomx=\"" + Tools.ToMoney(ZoomX) + "\"");
            }
            if (ZoomY != 50) {
                s.Append(" zoomy=\"" + Tools.ToMoney(ZoomY) + "\"");
            }
            if (ShowGrid != true) {
                s.Append(" showgrid=\"" + ShowGrid + "\"");
            }
            if (GridSize != 100) {
                s.Append(" gridsize=\"" + GridSize + "\"");
            }
            if (SnapToGrid != false) {
                s.Append(" snaptogrid=\"" + SnapToGrid + "\"");
            }
            if (GridColor != MyDefaultGridColor) {
                s.Append(" gridcolor=\"" + Tools.FromColor(GridColor) + "\"");
            }
            s.Append(">\r\n");
            for (int i = 0; i < MyLayers.Count; i++) {
                s.Append(MyLayers[i].ToXml());
            }
            s.Append("\t</Data>\r\n");
            return s.ToString();
        }

        public override string ToString() {
            return "DrawingData[" + MyLayers.Count + " layers]";
        }

        #region IUndoItemList Members

        /// <summary>
        /// Undo support: inserts at the given index, and the item must be a DrawingLayer or the
        /// cast throws.
        /// </summary>
        public void AddItem(int Index, object NewItem) {
            MyLayers.Insert(Index, (DrawingLayer)NewItem);
        }

        /// <summary>
        /// Removes the first matching layer; a layer not in the list is ignored.
        /// </summary>
        public void RemoveItem(object NewItem) {
            MyLayers.Remove((DrawingLayer)NewItem);
        }

        /// <summary>
        /// Always null; assigned values are discarded.
        /// </summary>
        public object ParentItem { get { return null; } set { } }

        #endregion
    }
}
