/*
 * Lets the user edit a vector drawing on a zoomable canvas and draws it. Mouse input becomes shape
 * and layer edits according to the active tool, and each edit goes to the undo history. The
 * control then paints the layers, the hover and selection highlights, and any drag preview that is
 * still in progress. Pointer positions are mapped from control pixels into drawing units by
 * FromZoom and, when the grid is on, snapped by ToSnap. OnMouseMove works out the hover state
 * (OverS, OverL, Over, GrabIndex), and OnMouseDown, OnMouseUp and OnRender then use it, so a move
 * must come before a press. SetDrawing must run before any input or paint, because nearly every
 * member reads MyDrawing.DrawingData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using PeldeLia.Languages;

using LordaNo;
using LordaNo.Animation;
using LordaNo.VectorDrawing;
using LordaNo.CustomValues;

using DalraNia.Forms;

namespace DalraNia.Controls
{
	// this is viewer that manages and displays the drawing
	// animation frame
	internal partial class DrawShapeViewer : HCControl
	{
		// EVENTS-------------------------------------
		private VIntInt MyOnMove;
		/// <summary>
		/// Raised from OnMouseMove with the pointer's screen position, moved onto the zoomed grid
		/// when snapping is on, and raised with (-1, -1) from OnMouseLeave.
		/// </summary>
		public event VIntInt OnMove { add { MyOnMove += value; } remove { MyOnMove -= value; } }

		private VIntIntInt MyOnMoveScroll;
		/// <summary>
		/// Raised with the screen position of the drawing origin (the canvas top-left) and the
		/// current zoom, both when the control moves and when UpdateRulers is called.
		/// </summary>
		public event VIntIntInt OnMoveScroll { add { MyOnMoveScroll += value; } remove { MyOnMoveScroll -= value; } }

        private VObject MyOnRefreshLayers;
        /// <summary>
        /// Raised with the affected layer after a menu command reorders layers, and when GetLayer
        /// creates a layer.
        /// </summary>
        public event VObject OnRefreshLayers { add { MyOnRefreshLayers += value; } remove { MyOnRefreshLayers -= value; } }

        private VObject MyOnSelectLayer;
        /// <summary>
        /// Raised from OnDoubleClick with the newly picked layer after CurrentLayer has been
        /// switched to it.
        /// </summary>
        public event VObject OnSelectLayer { add { MyOnSelectLayer += value; } remove { MyOnSelectLayer -= value; } }
        // --------------------------------------------
        
        // DATA---------------------------------------
        private HCPen SelectPen = new HCPen(ArtColors.Highlight, 3);
        /// <summary>
        /// Both pens use the highlight colour at width 3; the constructor makes DrawPen dashed, and
        /// OnRender uses it only for drag previews, while SelectPen stays solid for hovered or
        /// active shapes.
        /// </summary>
        private HCPen DrawPen = new HCPen(ArtColors.Highlight, 3);

        /// <summary>
        /// Every handler and OnRender dereference this, so it must be set through SetDrawing first.
        /// </summary>
        private Drawing MyDrawing = null;
                
        /// <summary>
        /// Supplies the canvas width and height, which Refresh uses to size the control and
        /// OnRender uses to set how far the grid extends.
        /// </summary>
        private ISceneHolder MyMovie = null;
        /// <summary>
        /// The layer that receives new shapes and is searched for hovering; when null, the GetLayer
        /// property creates one on first use.
        /// </summary>
        private DrawingLayer MyCurrentLayer = null;        
        /// <summary>
        /// Line and shape found by the last hover test. In the Draw and DrawLine tools, OverS also
        /// holds the shape currently being built, and OnRender skips that shape in its normal pass.
        /// </summary>
        private DrawingLine OverL = null;
        private IDrawingShape OverS = null;
        /// <summary>
        /// Over is the part under the pointer (line, endpoint A or endpoint B). Grab copies it on
        /// press and keeps it until release, so dragging keeps working after the pointer leaves the
        /// hit area.
        /// </summary>
        private LineGrabs Grab = LineGrabs.None;
        private LineGrabs Over = LineGrabs.None;

        /// <summary>
        /// Distance from the pointer to the grabbed line at the last applied Adjust step; each drag
        /// applies the rounded change from this value.
        /// </summary>
        private double LastDist = 0;

        /// <summary>
        /// Both in drawing units. GrabPoint is the start of the pending segment or the previous
        /// drag position; CurrentPoint is the far end of the dashed preview segment.
        /// </summary>
        private HCPoint GrabPoint;
        private HCPoint CurrentPoint;
        
        /// <summary>
        /// Only an initial value: the constructor replaces it with the tool stored in the settings.
        /// </summary>
        private DrawTools MyTool = DrawTools.Adjust;
        
        /// <summary>
        /// True while a click-by-click polyline (Draw) or a freehand stroke (DrawLine) is in
        /// progress.
        /// </summary>
        private bool DrawingLine = false;
		/// <summary>
		/// Zoom as a percentage; the Zoom property keeps it within 20 to 400.
		/// </summary>
		private int MyZoom = 100;
        /// <summary>
        /// Total padding in pixels around the canvas, split evenly, so the drawing origin sits
        /// MyBorder / 2 = 400 pixels in from the top-left of the control.
        /// </summary>
        private int MyBorder = 800;
        /// <summary>
        /// True between a left press and the release while the Erase tool is active; OnMouseMove
        /// deletes lines under the pointer only while it is set.
        /// </summary>
        private bool Erasing = false;

		/// <summary>
		/// Optional image drawn faintly under the canvas; ShowTracing switches it on and off.
		/// </summary>
		private HCImage MyTrace = null;
		private bool MyShowTrace = true;

        /// <summary>
        /// True during a box or circle drag, whose corners are StartGrab and EndGrab in drawing
        /// units.
        /// </summary>
        private bool Grabbed = false;
        /// <summary>
        /// Set when a right press in the Draw tool ends the polyline, so that the matching release
        /// does not also open the context menu.
        /// </summary>
        private bool SkipRightClick = false;
        private HCPoint StartGrab = new HCPoint();
        private HCPoint EndGrab = new HCPoint();

        /// <summary>
        /// Index within the hovered shape of the line hit by the last Contains test, or -1 when
        /// nothing was hit; several tools check it before editing.
        /// </summary>
        private int GrabIndex = -1;
        // --------------------------------------------

        private IDrawingShape MyMenuShape = null;
        /// <summary>
        /// Captured when the menu opens, so the command acts on the shape and layer under the
        /// pointer at that moment even if the hover state changes meanwhile.
        /// </summary>
        private DrawingLayer MyMenuLayer = null;
        /// <summary>
        /// The order of the items matters, because ShowMenu shows and hides them by index 0 to 3.
        /// </summary>
        private PopupMenu MyMenu = new PopupMenu();
        /// <summary>
        /// Every editing path calls into this history, so it must be assigned before the user edits
        /// anything.
        /// </summary>
        private UndoHistory MyUndoHistory = null;
        // DATA---------------------------------------
        public DrawShapeViewer()
        {
            IsSolid = true;

            // The second argument is the id that OnMenuPress switches on. Indices 0 to 3 are
            // front, forward, backward and back, which ShowMenu relies on.
            MyMenu.AddItem(new HCMenuItem("~MoveToFront", "MoveToFront", ImageManager.Get("Top"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveForward", "MoveForward", ImageManager.Get("Up"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveBackward", "MoveBackward", ImageManager.Get("Down"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~MoveToBack", "MoveToBack", ImageManager.Get("Bottom"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Optimize", "Optimize", ImageManager.Get("AddPoint"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~FlipHorizontal", "FlipHorizontal", ImageManager.Get("FlipH"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~FlipVertical", "FlipVertical", ImageManager.Get("FlipV"), OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~RotateClockwise", "RotateClockwise", null, OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~RotateAnticlockwise", "RotateAnticlockwise", null, OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), OnMenuPress));
                
            // Dashed so that drag previews look different from committed shapes.
            DrawPen.DashStyle = BorderTypes.Dashed;

            // Restores the last tool from the "DrawTool" setting, defaulting to Draw. Enum.Parse
            // throws if the stored text is not a DrawTools name.
            DrawTools D = (DrawTools)Enum.Parse(typeof(DrawTools), SoftwareSettings.GetString("DrawTool", DrawTools.Draw.ToString()));
            SetTool(D);

            // Re-raises OnMoveScroll whenever the control moves, so listeners always get the
            // current screen position of the origin.
            LocationChanged += new VObject(DrawShapeViewer_LocationChanged);
            // Repaints when something outside this control changes the current layer or the grid
            // settings.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }
		// --------------------------------------------        

       // --------------------------------------------
        public UndoHistory UndoHistory { get { return MyUndoHistory; } set { MyUndoHistory = value; } }        
        
        /// <summary>
        /// Works out which reorder commands apply to the current layer and shows the menu at P,
        /// given in control pixels. Reading GetLayer creates a layer if none is current.
        /// </summary>
        private void ShowMenu(IDrawingShape Shape, HCPoint P)
        {
            MyMenuShape = Shape;
            DrawingLayer Lay = GetLayer;
            MyMenuLayer = Lay;
            
            // The layer is found by reference; if it is not in the list, LayerIndex stays 0 and
            // the layer is treated as the back-most one.
            int LayerIndex = 0;
            for (int i = 0; i < MyDrawing.DrawingData.Count; i++)
                if (MyDrawing.DrawingData[i] == Lay)
                {
                    LayerIndex = i;
                    break;
                }

            // OnRender paints layers in list order, so index 0 is at the back. Example with three
            // layers: index 0 hides the two back commands, index 2 hides the two front commands,
            // and index 1 shows all four.
            MyMenu[2].Visible = (LayerIndex > 0);
            MyMenu[3].Visible = (LayerIndex > 0);

            MyMenu[0].Visible = (LayerIndex < MyDrawing.DrawingData.Count - 1);
            MyMenu[1].Visible = (LayerIndex < MyDrawing.DrawingData.Count - 1);

            Controls.HostControl.ShowPopup(MyMenu, this, P);
        }

        /// <summary>
        /// Runs a context-menu command on MyMenuLayer or MyMenuShape. Reorder commands act on the
        /// whole layer; flip, rotate, duplicate, optimize and delete act on the single shape.
        /// </summary>
        private void OnMenuPress(object Sender, string NewId)
        {            
            // The index is looked up again here because the layer list may have changed since the
            // menu was opened.
            int LayerIndex = 0;
            for (int i = 0; i < MyDrawing.DrawingData.Count; i++)
                if (MyDrawing.DrawingData[i] == MyMenuLayer)
                {
                    LayerIndex = i;
                    break;
                }
            switch (NewId)
            {
                // VIEW ---------------------------------------------
                case "MoveBackward":
                    // Records the move before changing the list, then takes the layer out and
                    // reinserts it one place lower. Example: [A, B, C] with B at 1 becomes [B, A,
                    // C].
                    if (LayerIndex > 0)
                    {
                        UndoHistory.MoveItem(MyDrawing.DrawingData, LayerIndex, LayerIndex - 1, MyMenuLayer);
                        MyDrawing.DrawingData.Remove(LayerIndex);
                        MyDrawing.DrawingData.Add(LayerIndex - 1, MyMenuLayer);
                        MyDrawing.DrawingData.Refresh();
                        
                        if (MyOnRefreshLayers != null)
                            MyOnRefreshLayers.Invoke(MyMenuLayer);
                    }
                    break;
                case "MoveForward":
                    if (LayerIndex < MyDrawing.DrawingData.Count - 1)
                    {
                        // After removal the list is one shorter, so inserting at LayerIndex + 1
                        // swaps with the next layer. Example: [A, B, C] with B at 1 goes to [A,
                        // C], then to [A, C, B].
                        UndoHistory.MoveItem(MyDrawing.DrawingData, LayerIndex, LayerIndex + 1, MyMenuLayer);
                        MyDrawing.DrawingData.Remove(LayerIndex);
                        MyDrawing.DrawingData.Add(LayerIndex + 1, MyMenuLayer);
                        MyDrawing.DrawingData.Refresh();
                        
                        if (MyOnRefreshLayers != null)
                            MyOnRefreshLayers.Invoke(MyMenuLayer);
                    }
                    break;
                case "MoveToBack":
                    if (LayerIndex > 0)
                    {
                        // Inserting at 0 puts the layer behind all the others.
                        UndoHistory.MoveItem(MyDrawing.DrawingData, LayerIndex, 0, MyMenuLayer);
                        MyDrawing.DrawingData.Remove(LayerIndex);
                        MyDrawing.DrawingData.Add(0, MyMenuLayer);
                        MyDrawing.DrawingData.Refresh();
                        
                        if (MyOnRefreshLayers != null)
                            MyOnRefreshLayers.Invoke(MyMenuLayer);
                    }
                    break;
                case "MoveToFront":
                    if (LayerIndex < MyDrawing.DrawingData.Count - 1)
                    {
                        // The target recorded in the undo history is the old Count - 1. After
                        // removal, Add at the new Count appends to the end, which is that same
                        // index.
                        UndoHistory.MoveItem(MyDrawing.DrawingData, LayerIndex, MyDrawing.DrawingData.Count - 1, MyMenuLayer);
                        MyDrawing.DrawingData.Remove(LayerIndex);
						MyDrawing.DrawingData.Add(MyDrawing.DrawingData.Count, MyMenuLayer);
						MyDrawing.DrawingData.Refresh();
                        
                        if (MyOnRefreshLayers != null)
                            MyOnRefreshLayers.Invoke(MyMenuLayer);
                    }
                    break;
                // FLIP ------------------------------------------
                case "FlipVertical":
                    // ChangeProperty is called with the property name before the value is toggled,
                    // so the history sees the value from before the flip.
                    UndoHistory.ChangeProperty(MyMenuShape, "FlipV");
                    MyMenuShape.FlipV = !MyMenuShape.FlipV;                    
                    MyDrawing.DrawingData.Refresh();
                    Invalidate();
                    break;
                case "FlipHorizontal":
                    UndoHistory.ChangeProperty(MyMenuShape, "FlipH");
                    MyMenuShape.FlipH = !MyMenuShape.FlipH;
                    MyDrawing.DrawingData.Refresh();
                    Invalidate();
                    break;                
                // ---------------------------------------------                
                // DUPLICATE+DELETE-----------------------------
                case "Duplicate":
                    // The copy's Move is set to (10, 10), and the copy is appended to the end of
                    // the layer, which the undo entry records as Count - 1.
                    IDrawingShape NewShape = MyMenuShape.Duplicate();
                    NewShape.Move = new HCPoint(10, 10);
                    MyMenuLayer.Add(NewShape);

                    UndoHistory.AddItem(MyMenuLayer, MyMenuLayer.Count - 1, NewShape);

                    MyDrawing.DrawingData.Refresh();
                    Invalidate();
                    break;
                case "Optimize":
                    // The quality dialog is built from the movie, and the shape is only optimized
                    // if the user confirms with OK.
                    ImportQualityForm F = ImportQualityForm.Create(MyMovie);
                    if (F.ShowDialog(FindForm()) == DialogResult.OK)
                    {
                        Optimize(MyMenuShape, F.NewQuality);
                        MyDrawing.DrawingData.Refresh();
                        Invalidate();
                    }
                    break;
                // ---------------------------------------------

                case "Delete":
                    // The shape is found by reference. If it is no longer in the layer, nothing is
                    // removed and nothing is recorded.
                    int OverIndex = -1;
                    for (int ShapeIndex = 0; ShapeIndex < MyMenuLayer.Count; ShapeIndex++)
                        if (MyMenuLayer[ShapeIndex] == MyMenuShape)
                        {
                            OverIndex = ShapeIndex;
                            break;
                        }
                    if (OverIndex > -1)
                    {
                        // The removal is recorded before Remove while OverIndex still points at
                        // the shape.
                        UndoHistory.RemoveItem(MyMenuLayer, OverIndex, MyMenuShape);

                        MyMenuLayer.Remove(OverIndex);
                        MyDrawing.DrawingData.Refresh();
                        Invalidate();
                    }
                    break;
                // ROTATE----------------------------------------
                case "RotateClockwise":
                    // Adds or subtracts 90 with no wrapping, so repeated turns build up values
                    // past 360 or below 0.
                    UndoHistory.ChangeProperty(MyMenuShape, "Rotate");
                    MyMenuShape.Rotate += 90;
                    MyDrawing.DrawingData.Refresh();
                    Invalidate();
                    break;
                case "RotateAnticlockwise":
                    UndoHistory.ChangeProperty(MyMenuShape, "Rotate");
                    MyMenuShape.Rotate -= 90;
                    MyDrawing.DrawingData.Refresh();
                    Invalidate();
                    break;
                // --------------------------------------------
            }
        }
        // --------------------------------------------                
        public void SetDrawing(Drawing NewDrawing, ISceneHolder NewMovie, HCImage NewTrace)
        {            
            // Replaces the drawing and clears every piece of drag, hover and drawing state, so
            // nothing from the previous drawing carries over. Refresh then resizes the control to
            // the new movie.
            MyMovie = NewMovie;
            MyDrawing = NewDrawing;            
            MyTrace = NewTrace;

            DrawingLine = false;
            Erasing = false;

            // The current layer is cleared instead of being picked from the new drawing, so the
            // first edit makes GetLayer create a layer.
            MyCurrentLayer = null;            
            Grabbed = false;
            
            OverL = null;
            OverS = null;
            LastDist = 0;
            Grab = LineGrabs.None;
            Over = LineGrabs.None;

            Refresh();
        }

        private void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            // Value1 is the changed object and Value2 the name of the changed property; only
            // changes to the current layer or to grid settings cause a repaint.
            if (Value1 == MyCurrentLayer)
                Invalidate();
            else if (Value1 is DrawingData && Value2 == "Grid")
                Invalidate();
        }

        public DrawingLayer CurrentLayer { 
            get { return MyCurrentLayer; }
            set 
            { 
                MyCurrentLayer = value;
                // Setting the layer also sets every layer's Chosen flag, so a drawing must already
                // be loaded.
                ChooseLayer(MyCurrentLayer);
            } 
        }
        
        /// <summary>
        /// Repaints only when the value actually changes.
        /// </summary>
        public bool ShowTracing { get { return MyShowTrace; } set { if (MyShowTrace != value) { MyShowTrace = value; Invalidate(); } } }
        
        /// <summary>
        /// (-1, -1) is the "no position" value passed to OnMove listeners once the pointer has
        /// left.
        /// </summary>
        public override void OnMouseLeave() { if (MyOnMove != null) MyOnMove.Invoke(-1, -1); }
        
        public void UpdateRulers() { DrawShapeViewer_LocationChanged(null); }
        /// <summary>
        /// The point (MyBorder / 2, MyBorder / 2) is the canvas top-left in control pixels; it is
        /// converted to the screen and sent together with the zoom.
        /// </summary>
        private void DrawShapeViewer_LocationChanged(object Value)
        {
            if (MyOnMoveScroll != null)
            {
                HCPoint P = new HCPoint(MyBorder / 2, MyBorder / 2);
                P = PointToScreen(P);
                MyOnMoveScroll(P.X, P.Y, Zoom);
            }
        }

        /// <summary>
        /// Setting the tool also picks the cursor: a cross for the four drawing tools and an arrow
        /// for every other tool.
        /// </summary>
        public DrawTools Tool { get { return MyTool; }
            set
            {
                MyTool = value;

                if (MyTool == DrawTools.Draw || MyTool == DrawTools.DrawLine ||
                    MyTool == DrawTools.DrawBox || MyTool == DrawTools.DrawCircle)
                    Cursor = HCCursor.Cross;
                else
                    Cursor = HCCursor.Arrow;
            }
        }
        
        /// <summary>
        /// The constructor's way of choosing the tool, with the same cursor rule as the Tool
        /// setter.
        /// </summary>
        private void SetTool(DrawTools NewTool)
        {
            MyTool = NewTool;

            if (MyTool == DrawTools.Draw || MyTool == DrawTools.DrawLine ||
                MyTool == DrawTools.DrawBox || MyTool == DrawTools.DrawCircle)
                Cursor = HCCursor.Cross;
            else
                Cursor = HCCursor.Arrow;
        }

        /// <summary>
        /// Values are clamped before they are compared, so 500 becomes 400 and 10 becomes 20. The
        /// control is resized and repainted only if the clamped value differs from the current one.
        /// </summary>
        public int Zoom { get { return MyZoom; } 
            set
            {
                if (value < 20) value = 20;
                if (value > 400) value = 400;
                if (MyZoom != value)
                {
                    MyZoom = value;
                    Refresh();
                    Invalidate();
                }
            } 
        }
        // --------------------------------------------
        private void Clean(bool AddToHistory)
        {
            // Runs DrawingData.Clean. When AddToHistory is true, a copy taken beforehand is
            // briefly put back in place so that ChangeProperty records the pre-clean data, and
            // this happens only if the number of lines changed.
            DrawingData D = null;
            int OrigCount = 0;

            if (AddToHistory)
            {
                D = MyDrawing.DrawingData.Duplicate();
                OrigCount = D.CountLines;
            }

            // The cleanup runs whether or not an undo entry is wanted.
            MyDrawing.DrawingData.Clean();

            // Comparing line counts is the only test for a change; a cleanup that alters lines but
            // keeps their number records nothing.
            if (AddToHistory && OrigCount != MyDrawing.DrawingData.CountLines)
            {
                DrawingData Current = MyDrawing.DrawingData;
                MyDrawing.DrawingData = D;

                UndoHistory.ChangeProperty(MyDrawing, "DrawingData");
                
                MyDrawing.DrawingData = Current;
            }
            // GrabIndex is cleared because cleaning may remove or shift lines, which would make
            // the stored index point at the wrong line.
            GrabIndex = -1;
        }
       // --------------------------------------------
        private void Optimize(IDrawingShape NewShape, int Quality)
        {
            // Runs LightClean on one shape at the chosen quality. The whole DrawingData is copied
            // first, and that copy goes into the undo history only if the shape's line count
            // changed.
            DrawingData D = null;
            int OrigCount = 0;

            D = MyDrawing.DrawingData.Duplicate();
            OrigCount = NewShape.Count;

            NewShape.LightClean(Quality);
            MyDrawing.DrawingData.Refresh();

            // The swap puts the copy in place only while ChangeProperty runs, then restores the
            // live data, so the history holds the state from before the optimization.
            if (OrigCount != NewShape.Count)
            {
                DrawingData Current = MyDrawing.DrawingData;
                MyDrawing.DrawingData = D;

                UndoHistory.ChangeProperty(MyDrawing, "DrawingData");

                MyDrawing.DrawingData = Current;
            }
            GrabIndex = -1;
        }
        // --------------------------------------------
        private void ChooseLayer(DrawingLayer L)
        {
           // Sets Chosen to true only for L. Passing null, or a layer that is not in the list,
           // clears the flag on every layer.
           for (int I = 0; I < MyDrawing.DrawingData.Count; I++)
               MyDrawing.DrawingData[I].Chosen = (MyDrawing.DrawingData[I] == L);
        }

        /// <summary>
        /// Reading this property has side effects. When no layer is current, it creates a layer,
        /// appends it, makes it current, records the addition and raises OnRefreshLayers.
        /// </summary>
        private DrawingLayer GetLayer
        {
            get
            {
                if (MyCurrentLayer == null)
                {
                    DrawingLayer L = new DrawingLayer();
                    
                    // ChooseLayer runs before L is appended, so it clears Chosen on every existing
                    // layer.
                    ChooseLayer(L);

                    L.Refresh();
                    MyDrawing.DrawingData.Add(L);                    
                    MyCurrentLayer = L;

                    // Names the new layer with the localized "Shape" text followed by "1".
                    L.Name = Lang.Get("Shape") + "1";

                    // Undo records the layer at the last index, where Add appended it.
                    UndoHistory.AddItem(MyDrawing.DrawingData, MyDrawing.DrawingData.Count - 1, L);
                    if (MyOnRefreshLayers != null)
                        MyOnRefreshLayers.Invoke(L);

                    return L;
                }
                else
                    return MyCurrentLayer;
            }            
        }

        /// <summary>
        /// Scales the whole drawing in place by ScaleX and ScaleY after recording a copy of it as
        /// the undo value.
        /// </summary>
        public void Scale(double ScaleX, double ScaleY)
        {
            // The copy is put in place only while ChangeProperty runs, so the history keeps the
            // unscaled data and Current is scaled afterwards.
            DrawingData D = MyDrawing.DrawingData.Duplicate();
            
            DrawingData Current = MyDrawing.DrawingData;
            MyDrawing.DrawingData = D;
            UndoHistory.ChangeProperty(MyDrawing, "DrawingData");
            MyDrawing.DrawingData = Current;

            Current.Scale(ScaleX, ScaleY);
            Invalidate();
        }
        // MOUSE--------------------------------------
        public override void OnMouseDown(HCMouseEvent e)
        {
            // Takes focus and clears SkipRightClick, so a flag left from an earlier press cannot
            // suppress this press's release.
            Focus();
            SkipRightClick = false;
            
            // Converts to drawing units; snapping applies to every tool's press position.
            HCPoint P = FromZoom(new HCPoint(e.X, e.Y));

            if (MyDrawing.DrawingData.SnapToGrid)
                ToSnap(ref P);

            switch (MyTool)
            {
                // Starts a zero-size box or circle drag at the press point; OnMouseMove then moves
                // EndGrab.
                case DrawTools.DrawBox:
                case DrawTools.DrawCircle:
                    EndGrab = P;
                    StartGrab = P;
                    Grabbed = true;
                    break;
                // Starts a freehand stroke; OnMouseMove adds the segments. A right press does
                // nothing.
                case DrawTools.DrawLine:
                    if (e.Button == MouseButtons.Right)
                    {
                    }
                    else
                    {
                        DrawingLine = true;
                        CurrentPoint = P;
                        GrabPoint = P;
                    }
                    break;
                // Click-by-click polyline. The first left press only sets the anchor, and each
                // later press adds a segment from GrabPoint to the press point. A right press
                // closes the shape and ends drawing.
                case DrawTools.Draw:
                    if (e.Button == MouseButtons.Right)
                    {
                        SkipRightClick = true;
                        DrawingLine = false;

                        // Closes the shape being built and runs Clean without an undo entry,
                        // because the shape's addition was already recorded.
                        if (OverS != null)
                        {                            
                            OverS.Close();
                            OverS = null;
                            Clean(false);
                            Invalidate();
                        }
                    }
                    else
                    {
                        if (DrawingLine)
                        {
                            // The shape is created on the first real segment, not on the anchor
                            // press, so a press that starts no segment adds nothing to the layer.
                            if (OverS == null)
                            {
                                OverS = GetNewShape();
                                DrawingLayer L = GetLayer;

                                L.Add(OverS);

                                UndoHistory.AddItem(L, L.Count - 1, OverS);
                            }

                            // With the add key held, the segment is forced to horizontal, vertical
                            // or 45 degrees, measured from the previous point.
                            P = EqualLine(GrabPoint, P);

                            OverS.Add(GrabPoint, P);
                            GrabPoint = P;
                        }
                        else
                        {
                            DrawingLine = true;
                            GrabPoint = P;
                            CurrentPoint = P;
                        }
                        Invalidate();
                    }
                    break;
                // These tools only take over the part hovered at the last move; if nothing is
                // hovered, the press does nothing.
                case DrawTools.MoveShape:
                case DrawTools.ScaleShape:
                case DrawTools.RotateShape:
                    if (e.Button == MouseButtons.Right)
                    {
                     }
                    else
                    {
                        if (Over != LineGrabs.None)
                        {
                            Grab = Over;
                            GrabPoint = P;
                            Invalidate();
                        }
                    }
                    break;
                case DrawTools.Erase:
                    if (e.Button == MouseButtons.Right)
                    {
                    }
                    else
                    {
                            // Starts erasing and runs the move handler at once, so the line under
                            // the press point is erased without waiting for the pointer to move.
                            Erasing = true;
                            OnMouseMove(e);                            
                    }
                    break;
                // Needs a hovered line from the last move. The whole drawing is recorded as the
                // undo value, then AddPointToLine is called with that line's index.
                case DrawTools.AddPoint:
                    if (OverL != null && OverS != null && GrabIndex > -1)
                    {
                        DrawingData D = MyDrawing.DrawingData.Duplicate();
                        DrawingData Current = MyDrawing.DrawingData;
                        MyDrawing.DrawingData = D;
                        UndoHistory.ChangeProperty(MyDrawing, "DrawingData");
                        MyDrawing.DrawingData = Current;
                        OverS.AddPointToLine(GrabIndex);

                        Invalidate();
                    }
                    break;
                // Stores the pointer's distance to the hovered line at the press, which later drag
                // steps measure against; Grab takes whichever part was hovered.
                case DrawTools.Adjust:
                    if (OverL != null)
                    {
                        GrabPoint = P;
                        LastDist = Tools.GetDistToLine(P.X, P.Y, OverL.A, OverL.B);
                        Grab = Over;
                        Invalidate();
                    }
                    break;
            }            
        }
     
        /// <summary>
        /// A right release opens the menu for the first shape in the current layer that contains
        /// the point, unless the press ended a polyline. Otherwise the tool finishes its action.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {            
            HCPoint P = FromZoom(new HCPoint(e.X, e.Y));
           
            if (!SkipRightClick)
            {
                if (e.Button == MouseButtons.Right)
                {
                    // Hit testing uses the raw point, before snapping, and reading GetLayer here
                    // creates a layer if none exists.
                    DrawingLayer Lay = GetLayer;
                    LineGrabs DrawingGrab;

                    for (int i = 0; i < Lay.Count; i++)
                        if (Lay[i].Contains(P.X, P.Y, true, out DrawingGrab) > -1)
                        {
                            // Returning here skips both the tool handling and base.OnMouseUp for
                            // this release.
                            Grabbed = false;

                            ShowMenu(Lay[i], new HCPoint(e.X, e.Y));
                            return;
                        }


                }
            }

           // Snapping happens after the menu test, so the menu picks the shape under the real
           // pointer position.
           if (MyDrawing.DrawingData.SnapToGrid)
               ToSnap(ref P);            
           
           switch (MyTool)
            {
                case DrawTools.DrawCircle:
                    if (Grabbed)
                    {
                        // The same square rule as during the drag is applied again to the release
                        // point.
                        P = EqualPoint(StartGrab, P);
                        EndGrab = P;
                        Grabbed = false;

                        // Drags with zero width or zero height create no shape but still clear the
                        // preview.
                        if (StartGrab.X != EndGrab.X && StartGrab.Y != EndGrab.Y)
                        {
                            int Orig = 0;
                            // Swaps coordinates so StartGrab is the top-left and EndGrab the
                            // bottom-right. Example: a drag from (100, 80) to (40, 20) gives Start
                            // (40, 20) and End (100, 80).
                            if (EndGrab.X < StartGrab.X)
                            {
                                Orig = StartGrab.X;
                                StartGrab.X = EndGrab.X;
                                EndGrab.X = Orig;
                            }
                            if (EndGrab.Y < StartGrab.Y)
                            {
                                Orig = StartGrab.Y;
                                StartGrab.Y = EndGrab.Y;
                                EndGrab.Y = Orig;
                            }
                            IDrawingShape NewShape = GetNewShape();

                            // Height is nonzero here because of the check above, so the ratio can
                            // be computed safely.
                            int Width = Math.Abs(EndGrab.X - StartGrab.X);
                            int Height = Math.Abs(EndGrab.Y - StartGrab.Y);

                            double Ratio = (double)Width / (double)Height;

                            int MidX = (StartGrab.X + EndGrab.X) / 2;
                            int MidY = (StartGrab.Y + EndGrab.Y) / 2;
                            
                            // Quality is 50 times the ratio or its inverse, whichever is at most
                            // 1, so it lies between 0 and 50. Example: 100×50 gives ratio 2, so
                            // Quality = 0.5 × 50 = 25; 50×100 gives ratio 0.5, also 25; 80×80
                            // gives 50.
                            int Quality = (int)(Ratio * 50.0);
                            if (Ratio >= 1)
                                Quality = (int)((1 / Ratio) * 50.0);
                            
                            // Four lines join the side midpoints clockwise, each given Quality as
                            // its third argument. Example: Start (0,0) and End (100,60) give
                            // (50,0), (100,30), (50,60), (0,30) and back to (50,0).
                            NewShape.Add(new DrawingLine(new HCPoint(MidX, StartGrab.Y), new HCPoint(EndGrab.X, MidY), Quality));
                            NewShape.Add(new DrawingLine(new HCPoint(EndGrab.X, MidY), new HCPoint(MidX, EndGrab.Y), Quality));
                            NewShape.Add(new DrawingLine(new HCPoint(MidX, EndGrab.Y), new HCPoint(StartGrab.X, MidY), Quality));
                            NewShape.Add(new DrawingLine(new HCPoint(StartGrab.X, MidY), new HCPoint(MidX, StartGrab.Y), Quality));
                            
                            // The shape is appended to the current layer, or to a newly created
                            // one, and its addition is recorded at the last index.
                            DrawingLayer Lay = GetLayer;
                            Lay.Add(NewShape);
                            Lay.Refresh();

                            UndoHistory.AddItem(Lay, Lay.Count - 1, NewShape);
                        }
                        Invalidate();
                    }
                    break;
                case DrawTools.DrawBox:
                    if (Grabbed)
                    {
                        P = EqualPoint(StartGrab, P);
                        EndGrab = P;
                        Grabbed = false;

                        if (StartGrab.X != EndGrab.X && StartGrab.Y != EndGrab.Y)
                        {
                            IDrawingShape NewShape = GetNewShape();
                            // Four edges go clockwise from the top-left corner, each with 0 as the
                            // third argument, which is what the circle uses for curvature.
                            NewShape.Add(new DrawingLine(new HCPoint(StartGrab.X, StartGrab.Y), new HCPoint(EndGrab.X, StartGrab.Y), 0));
                            NewShape.Add(new DrawingLine(new HCPoint(EndGrab.X, StartGrab.Y), new HCPoint(EndGrab.X, EndGrab.Y), 0));
                            NewShape.Add(new DrawingLine(new HCPoint(EndGrab.X, EndGrab.Y), new HCPoint(StartGrab.X, EndGrab.Y), 0));
                            NewShape.Add(new DrawingLine(new HCPoint(StartGrab.X, EndGrab.Y), new HCPoint(StartGrab.X, StartGrab.Y), 0));                            
                            
                            DrawingLayer Lay = GetLayer;
                            Lay.Add(NewShape);
                            Lay.Refresh();

                            UndoHistory.AddItem(Lay, Lay.Count - 1, NewShape);
                        }
                        Invalidate();
                    }
                    break;
                // Releasing the button ends a freehand stroke: the shape is closed, cleaned
                // without an undo entry and left, and the layer is refreshed.
                case DrawTools.DrawLine:
                    if (DrawingLine)
                    {
                        DrawingLine = false;
                        if (OverS != null)
                        {                           
                            OverS.Close();
                            Clean(false);

                            OverS = null;
                            GetLayer.Refresh();
                            Invalidate();
                        }
                    }
                    break;
                // Releasing the button does not end a Draw polyline; that needs a right click or a
                // double click.
                case DrawTools.Draw:
                    GetLayer.Refresh();
                    break;
                // OverS is cleared on release, so the next move tests for hover again before
                // another drag can start.
                case DrawTools.MoveShape:
                case DrawTools.ScaleShape:
                case DrawTools.RotateShape:
                    if (Grab != LineGrabs.None)
                    {
                        Grab = LineGrabs.None;
                        
                        OverS = null;
                        Invalidate();
                    }
                    break;
                // GrabIndex is reset because the erased lines have changed the indices inside the
                // shape.
                case DrawTools.Erase:
                    Erasing = false;
                    GrabIndex = -1;
                    GetLayer.Refresh();
                    Invalidate();
                    break;
                // Ends an endpoint or curvature drag and refreshes the current layer so its cached
                // geometry matches.
                case DrawTools.Adjust:
                    if (Grab != LineGrabs.None)
                    {
                        Grab = LineGrabs.None;
                        
                        GetLayer.Refresh();
                        Invalidate();
                    }
                    break;
            }
            // Reached on every path except when the context menu opens.
            base.OnMouseUp(e);
        }

        /// <summary>
        /// A closed layer, or no current layer, gets a DrawingShape; an open layer gets a
        /// DrawingLines.
        /// </summary>
        private IDrawingShape GetNewShape()
        {
            if (MyCurrentLayer == null || MyCurrentLayer.IsClosed)
                return new DrawingShape();
            else
                return new DrawingLines();
        }
        

        /// <summary>
        /// With the add key held, turns the box or circle drag into a square. The larger offset is
        /// copied to the smaller one, keeping the pointer's direction, and a tie uses the vertical
        /// offset.
        /// </summary>
        private HCPoint EqualPoint(HCPoint From, HCPoint To)
        {
            if (KeyboardInfo.IsAddPressed)
            {
                int W = To.X - From.X;
                int H = To.Y - From.Y;

                // Example: From (0,0) and To (30,-10) give W = 30 and H = -10. Then H becomes 30
                // and is flipped to -30 because the pointer is above, giving (30,-30).
                if (Math.Abs(W) > Math.Abs(H))
                {
                    H = W;
                    if ((To.Y < From.Y && H > 0) || 
                        (To.Y > From.Y && H < 0))
                        H = -H;
                }
                else
                {                    
                    W = H;
                    if ((To.X < From.X && W > 0) ||
                         (To.X > From.X && W < 0))
                        W = -W;
                }

                return new HCPoint(From.X + W, From.Y + H);
            }
            else
                return To;
        }

        /// <summary>
        /// With the add key held, limits the segment to horizontal, vertical or 45 degrees. If one
        /// offset is more than twice the other, the smaller one becomes zero; otherwise both take
        /// the larger size, each keeping the pointer's sign.
        /// </summary>
        private HCPoint EqualLine(HCPoint From, HCPoint To)
        {
            if (KeyboardInfo.IsAddPressed)
            {
                // Examples from (0,0): to (50,20), 50 is more than 40, so the result is (50,0); to
                // (30,20), 30 is at most 40, so it is (30,30); to (-30,20), it is (-30,30).
                int W = To.X - From.X;
                int H = To.Y - From.Y;

                // x is bigger.....
                if (Math.Abs(W) > Math.Abs(H))
                {
                    // really big, zero H
                    if (Math.Abs(W) > Math.Abs(H) * 2)
                    {
                        H = 0;
                    }
                    else
                    {
                        H = W;
                        if ((To.Y < From.Y && H > 0) ||
                            (To.Y > From.Y && H < 0))
                            H = -H;
                    }
                }
                else
                {
                    // really big, zero W
                    if (Math.Abs(H) > Math.Abs(W) * 2)
                    {
                        W = 0;
                    }
                    else
                    {
                        W = H;
                        if ((To.X < From.X && W > 0) ||
                             (To.X > From.X && W < 0))
                            W = -W;
                    }
                }

                return new HCPoint(From.X + W, From.Y + H);
            }
            else
                return To;
        }

        /// <summary>
        /// The most recent pointer position in drawing units, before snapping; OnDoubleClick uses
        /// it to pick a layer.
        /// </summary>
        private HCPoint LastPoint = new HCPoint();
        /// <summary>
        /// Updates the hover state or applies the active drag, then reports the pointer position.
        /// Any exception is logged through TrackError with the tool, grab and shape, and is not
        /// thrown again.
        /// </summary>
        public override void OnMouseMove(HCMouseEvent e)
        {
            try
            { 
            HCPoint P = FromZoom(new HCPoint(e.X, e.Y));
            LastPoint = P;
            
            // Snapping is applied to a copy, so hover tests can use the raw point P while edits
            // use the snapped NewP.
            HCPoint NewP = new HCPoint(P.X, P.Y);

            if (MyDrawing.DrawingData.SnapToGrid)
                ToSnap(ref NewP);            

            switch (MyTool)
            {
                case DrawTools.DrawBox:                    
                case DrawTools.DrawCircle:
                    // Only moves the preview corner; the shape itself is built on release.
                    if (Grabbed)
                    {
                        NewP = EqualPoint(StartGrab, NewP);

                        EndGrab = NewP;
                        Invalidate();
                    }
                    break;
                case DrawTools.DrawLine:                    
                    // A new freehand segment is added only after the pointer has moved far enough
                    // from the last point: 0.75 of a grid cell when snapping (15 units on a grid
                    // of 20), otherwise 3 units.
                    if (DrawingLine)
                    {                        
                        double Dist = Math.Sqrt((P.X - CurrentPoint.X) * (P.X - CurrentPoint.X) +
                                                  (P.Y - CurrentPoint.Y) * (P.Y - CurrentPoint.Y));
                        if (MyDrawing.DrawingData.SnapToGrid)
                        {
                            if (Dist < MyDrawing.DrawingData.GridSize * 0.75)
                                break;
                        }
                        else
                        {
                            if (Dist < 3)
                                break;
                        }
                        // The stroke's shape is created and recorded on its first segment, so a
                        // press without movement adds nothing.
                        if (OverS == null)
                        {
                            OverS = GetNewShape();
                            DrawingLayer L = GetLayer;

                            L.Add(OverS);                            
                            UndoHistory.AddItem(L, L.Count - 1, OverS);
                        }

                        // Each segment starts where the previous one ended, and the snapped end
                        // point becomes the next start.
                        OverS.Add(GrabPoint, NewP);

                        CurrentPoint = NewP;
                        GrabPoint = CurrentPoint;
                        Invalidate();
                    }
                    break;
                case DrawTools.Draw:
                    if (DrawingLine)
                    {
                        // Only moves the preview end; segments are committed by presses in
                        // OnMouseDown.
                        NewP = EqualLine(GrabPoint, NewP);

                        CurrentPoint = NewP;
                        Invalidate();
                    }
                    break;
                case DrawTools.Erase:
                    // While erasing, the first shape in the current layer with a line under the
                    // pointer loses that line. At most one line is removed per move event, and
                    // each removal records its own undo entry.
                    if (Erasing)
                    {
                        LineGrabs NewGrab = LineGrabs.None;
                        IDrawingShape Shape;
                        bool Remove = false;
                        GrabIndex = -1;

                        for (int i = 0; i < GetLayer.Count; i++)
                        {
                            Shape = GetLayer[i];
                            GrabIndex = Shape.Contains(NewP.X, NewP.Y, false, out NewGrab);
                            if (GrabIndex != -1)
                            {
                                Remove = true;
                                // The copy is put in place only while ChangeProperty runs, so the
                                // history holds the drawing from before this line was erased.
                                DrawingData D = MyDrawing.DrawingData.Duplicate();
                                DrawingData Current = MyDrawing.DrawingData;
                                MyDrawing.DrawingData = D;
                                UndoHistory.ChangeProperty(MyDrawing, "DrawingData");
                                MyDrawing.DrawingData = Current;
                                Shape.Remove(GrabIndex);
                                break;
                            }
                        }
                        if (Remove)
                            Invalidate();                        
                                                    
                        
                    }
                    else
                    {
                        // When not erasing, finds the line under the pointer for highlighting and
                        // repaints only if a different line is now hovered.
                        LineGrabs NewGrab = LineGrabs.None;
                        DrawingLine OldOverL = OverL;

                        OverS = null;

                        IDrawingShape Shape;
                        bool Found = false;
                        for (int i = 0; i < GetLayer.Count; i++)
                        {
                            Shape = GetLayer[i];
                            GrabIndex = Shape.Contains(P.X, P.Y, false, out NewGrab);
                            if (GrabIndex != -1)
                            {
                                OverS = Shape;
                                OverL = Shape[GrabIndex];
                                Over = LineGrabs.Line;
                                Found = true;
                                break;
                            }
                        }
                        if (!Found)
                        {
                            OverL = null;
                            Over = LineGrabs.None;
                            Cursor = HCCursor.Arrow;
                        }
                        else
                            Cursor = HCCursor.Arrow;

                        if (OldOverL != OverL)
                            Invalidate();
                    }
                    break;
                case DrawTools.MoveShape:
                    // Each move event records Move and then shifts the shape by the pointer's
                    // travel since the last event. Example: Move (5,5), GrabPoint (10,10) and NewP
                    // (13,8) give Move (8,3).
                    if (Grab != LineGrabs.None && OverS != null)
                    {
                        UndoHistory.ChangeProperty(OverS, "Move");
                        OverS.Move = new HCPoint(OverS.Move.X + NewP.X - GrabPoint.X, OverS.Move.Y + NewP.Y - GrabPoint.Y);
                        MyDrawing.DrawingData.Refresh();

                        GrabPoint = NewP;
                        Invalidate();
                    }
                    else
                    {
                        // The hover test for shape tools passes true as the third Contains
                        // argument, unlike the erase and adjust tests, which pass false.
                        LineGrabs OldOver = Over;
                        IDrawingShape OldS = OverS;

                        LineGrabs NewGrab = LineGrabs.None;
                        IDrawingShape Shape;
                        bool Found = false;

                        for (int i = 0; i < GetLayer.Count; i++)
                        {
                            Shape = GetLayer[i];
                            // The first shape in layer order that reports a hit wins, and Over
                            // takes whichever part Contains returned.
                            GrabIndex = Shape.Contains(P.X, P.Y, true, out NewGrab);
                            if (GrabIndex != -1)
                            {
                                Cursor = HCCursor.SizeAll;
                                Over = NewGrab;
                                Found = true;
                                OverS = Shape;
                                break;
                            }
                        }
                        if (!Found)
                        {
                            Cursor = HCCursor.Arrow;
                            OverL = null;
                            Over = LineGrabs.None;
                            OverS = null;                            
                        }

                        if (OldOver != Over || OldS != OverS)
                            Invalidate();
                    }
                    break;
                case DrawTools.ScaleShape:
                    if (Grab != LineGrabs.None && OverS != null)
                    {
                        UndoHistory.ChangeProperty(OverS, "ScalePoints");
                        // Adds the pointer's travel since the last event to ScalePoints, the
                        // horizontal move to Width and the vertical move to Height.
                        OverS.ScalePoints = new HCSize(OverS.ScalePoints.Width + NewP.X - GrabPoint.X, OverS.ScalePoints.Height + NewP.Y - GrabPoint.Y);
                        MyDrawing.DrawingData.Refresh();

                        GrabPoint = NewP;
                        Invalidate();
                    }
                    else
                    {
                        LineGrabs OldOver = Over;
                        IDrawingShape OldS = OverS;

                        LineGrabs NewGrab = LineGrabs.None;
                        IDrawingShape Shape;
                        bool Found = false;
                        for (int i = 0; i < GetLayer.Count; i++)
                        {
                            Shape = GetLayer[i];
                            GrabIndex = Shape.Contains(P.X, P.Y, true, out NewGrab);
                            if (GrabIndex != -1)
                            {
                                Cursor = HCCursor.SizeNWSE;
                                Over = NewGrab;
                                Found = true;
                                OverS = Shape;
                                break;
                            }
                        }
                        if (!Found)
                        {
                            Cursor = HCCursor.Arrow;
                            OverL = null;
                            Over = LineGrabs.None;
                            OverS = null;                            
                        }

                        if (OldOver != Over || OldS != OverS)
                            Invalidate();
                    }
                    break;
                case DrawTools.RotateShape:
                    // Turns the shape by the change in the pointer's angle around the centre of
                    // the shape's bounds. Example: an angle of 10 at the last event and 40 now
                    // adds 30 to Rotate.
                    if (Grab != LineGrabs.None)
                    {
                        if (OverS != null)
                        {
                            UndoHistory.ChangeProperty(OverS, "Rotate");
                            // The centre is taken from the current bounds on each event, so it
                            // follows the shape as it turns.
                            HCRectangleD B = OverS.GetBounds();
                            HCPointD Mid = new HCPointD(B.Left + B.Width / 2, B.Top + B.Height / 2);
                            double LastAngle = Tools.GetAngle(Mid.X, Mid.Y, GrabPoint.X, GrabPoint.Y);
                            double NewAngle = Tools.GetAngle(Mid.X, Mid.Y, P.X, P.Y);
                            Cursor = Tools.GetAngleCursor(NewAngle + 90);

                            // Rotation uses the raw pointer P, not the snapped NewP, so grid
                            // snapping does not make the turn jump.
                            OverS.Rotate += (float)(NewAngle - LastAngle);
                            MyDrawing.DrawingData.Refresh();

                            GrabPoint = P;
                            Invalidate();
                        }
                    }
                    else
                    {
                        LineGrabs OldOver = Over;
                        IDrawingShape OldS = OverS;

                        LineGrabs NewGrab = LineGrabs.None;
                        IDrawingShape Shape;
                        bool Found = false;
                        for (int i = 0; i < GetLayer.Count; i++)
                        {
                            Shape = GetLayer[i];
                            GrabIndex = Shape.Contains(P.X, P.Y, true, out NewGrab);
                            if (GrabIndex != -1)
                            {
                                HCRectangleD B = Shape.GetBounds();
                                HCPointD Mid = new HCPointD(B.Left + B.Width / 2, B.Top + B.Height / 2);
                                double NewAngle = Tools.GetAngle(Mid.X, Mid.Y, P.X, P.Y);
                                Cursor = Tools.GetAngleCursor(NewAngle + 90);

                                Over = NewGrab;
                                Found = true;
                                OverS = Shape;
                                break;
                            }
                        }
                        if (!Found)
                        {
                            Cursor = HCCursor.Arrow;
                            OverL = null;
                            Over = LineGrabs.None;
                            OverS = null;
                        }

                        if (OldOver != Over || OldS != OverS)
                            Invalidate();
                    }
                    break;
                case DrawTools.Adjust:
                    // Curvature drag. The rounded change in distance from the line is added to
                    // Adjust, and LastDist moves only when something was applied, so slow drags
                    // still add up. Example: LastDist 10 and NewDist 13 add 3.
                    if (Grab == LineGrabs.Line)
                    {
                        if (GrabIndex != -1)
                        {
                            double NewDist = Tools.GetDistToLine(P.X, P.Y, OverL.A, OverL.B);
                            int Adjust = Tools.RoundDouble(NewDist - LastDist);
                            if (Adjust != 0)
                            {
                                UndoHistory.ChangeIndexProperty(OverS, GrabIndex, "Adjust");
                                OverL.Adjust += Adjust;
                                OverL.Refresh();

                                LastDist = NewDist;
                            }
                            Invalidate();
                        }
                    }
                    else if (Grab == LineGrabs.A)
                    {
                        // Endpoint drag. A is moved by the snapped pointer travel since the last
                        // event, reading the line's current A; B below works the same way.
                        if (GrabIndex != -1)
                        {
                            UndoHistory.ChangeIndexProperty(OverS, GrabIndex, "A");
                            int IncX = NewP.X - GrabPoint.X;
                            int IncY = NewP.Y - GrabPoint.Y;
                            OverS.SetA(GrabIndex, new HCPointD(OverL.A.X + IncX, OverL.A.Y + IncY));

                            GrabPoint = NewP;
                            Invalidate();
                        }
                    }
                    else if (Grab == LineGrabs.B)
                    {
                        if (GrabIndex != -1)
                        {
                            UndoHistory.ChangeIndexProperty(OverS, GrabIndex, "B");
                            int IncX = NewP.X - GrabPoint.X;
                            int IncY = NewP.Y - GrabPoint.Y;
                            OverS.SetB(GrabIndex, new HCPointD(OverL.B.X + IncX, OverL.B.Y + IncY));

                            GrabPoint = NewP;
                            Invalidate();
                        }
                    }
                    else
                    {
                        // Adjust hover: any part Contains reports (line, A or B) becomes Over, so
                        // OnRender shows either a highlighted line or an endpoint dot.
                        LineGrabs OldOver = Over;
                        DrawingLine OOverL = OverL;
                        IDrawingShape OOverS = OverS;

                        LineGrabs NewGrab = LineGrabs.None;
                        IDrawingShape Shape;
                        bool Found = false;
                        for (int i = 0; i < GetLayer.Count; i++)
                        {
                            Shape = GetLayer[i];
                            GrabIndex = Shape.Contains(P.X, P.Y, false, out NewGrab);
                            if (GrabIndex != -1)
                            {
                                Cursor = HCCursor.Arrow;
                                OverL = Shape[GrabIndex];
                                Over = NewGrab;
                                Found = true;
                                OverS = Shape;
                                break;
                            }
                        }
                        if (!Found)
                        {
                            Cursor = HCCursor.Arrow;
                            OverL = null;
                            Over = LineGrabs.None;
                            OverS = null;
                        }

                        if (OldOver != Over || OOverL != OverL || OverS != OOverS)
                            Invalidate();
                    }
                    break;
                // AddPoint hover accepts only hits on a line body. A hit on an endpoint still ends
                // the search without a match, which clears the hover.
                case DrawTools.AddPoint:
                    {
                        LineGrabs OldOver = Over;
                        DrawingLine OOverL = OverL;
                        IDrawingShape OOverS = OverS;

                        LineGrabs NewGrab = LineGrabs.None;
                        IDrawingShape Shape;
                        bool Found = false;
                        for (int i = 0; i < GetLayer.Count; i++)
                        {
                            Shape = GetLayer[i];
                            GrabIndex = Shape.Contains(P.X, P.Y, false, out NewGrab);
                            if (GrabIndex != -1)
                            {
                                if (NewGrab == LineGrabs.Line)
                                {
                                    Cursor = HCCursor.Arrow;
                                    OverL = Shape[GrabIndex];
                                    Over = NewGrab;
                                    Found = true;
                                    OverS = Shape;
                                }
                                break;
                            }
                        }
                        if (!Found)
                        {
                            Cursor = HCCursor.Arrow;
                            OverL = null;
                            Over = LineGrabs.None;
                            OverS = null;
                        }

                        if (OldOver != Over || OOverL != OverL || OverS != OOverS)
                            Invalidate();
                    }
                    break;
            }

            // When snapping is on, the reported point is moved onto the zoomed grid in control
            // pixels around the origin. Example: origin 400, grid 10 at zoom 200 gives 20 pixels,
            // so e.X 437 becomes 400 + 20 × 2 = 440.
            if (MyOnMove != null)
            {
                int NewX = e.X;
                int NewY = e.Y;
                if (MyDrawing.DrawingData.SnapToGrid)
                {
                    int MidPoint = MyBorder / 2;
                    NewX -= MidPoint;
                    NewY -= MidPoint;

                    int GridSize = Tools.RoundDouble(MyDrawing.DrawingData.GridSize * MyZoom * 0.01);

                    NewX = MidPoint + GridSize * Tools.RoundDouble((double)NewX / GridSize);
                    NewY = MidPoint + GridSize * Tools.RoundDouble((double)NewY / GridSize);
                }
                HCPoint Screen = PointToScreen(new HCPoint(NewX, NewY));
                
                MyOnMove(Screen.X, Screen.Y);
            }
            }
            catch (Exception ECat)
            {
                // The log line holds the tool, the grab state, the hovered shape's text and the
                // exception.
                Tools.TrackError("DrawShapeViewer " + 
                MyTool.ToString() + " " + 
                Grab.ToString() + " " +
                OverS + " " + 
                ECat.ToString());
            }
        }
        // --------------------------------------------
        // OPEN SHAPE --------------------------
        public void OpenData(DrawingData NewD)
        {
            // Records the current DrawingData before replacing it. The new current layer is the
            // last (front-most) layer, or null for an empty drawing.
            UndoHistory.ChangeProperty(MyDrawing, "DrawingData");

            MyDrawing.DrawingData = NewD;
            if (MyDrawing.DrawingData.Count == 0)
                MyCurrentLayer = null;
            else
            {
                MyCurrentLayer = MyDrawing.DrawingData[MyDrawing.DrawingData.Count - 1];
                ChooseLayer(MyCurrentLayer);
            }
            Invalidate();
        }
        // --------------------------------------------
        private HCPoint FromZoom(HCPoint P)
        {
            // Reverses OnRender's mapping: the half border is subtracted, the result divided by
            // zoom and cut to an int toward zero. Example: zoom 200 and x 450 give 25; x 399 gives
            // -0.5, which becomes 0.
            int MidPoint = MyBorder / 2;
            double CurrentZoom = (double)Zoom / 100.0;

            return new HCPoint(((int)((double)(P.X - MidPoint) / CurrentZoom)),
                               ((int)((double)(P.Y - MidPoint) / CurrentZoom)));
        }     

        public override bool OnDoubleClick()
        {
            // Finishes a polyline that has a shape by closing it. If a polyline has no shape yet,
            // it is dropped and the code picks a layer under the last pointer position instead.
            if (DrawingLine && OverS != null)
            {
                if (OverS != null) OverS.Close();
                DrawingLine = false;
                OverS = null;
                GetLayer.Refresh();
                Invalidate();
            }
            else
            {
                if (DrawingLine)
                {
                    DrawingLine = false;
                    OverS = null;
                    GetLayer.Refresh();
                    Invalidate();
                }
                // FindNewLayer receives the current layer; events are raised only when it returns
                // a different, non-null layer.
                DrawingLayer L = MyDrawing.DrawingData.FindNewLayer(LastPoint.X, LastPoint.Y, CurrentLayer);
                if (L != null && CurrentLayer != L)
                {
                    CurrentLayer = L;
                    if (MyOnSelectLayer != null)
                        MyOnSelectLayer.Invoke(CurrentLayer);

                }
            }

            return true;
        }
        // --------------------------------------------
        public DrawingLayer AddShapeLayer()
        {
            // Appends a closed layer with a generated name and records the addition; it does not
            // become the current layer.
            DrawingLayer D = new DrawingLayer();
            D.IsClosed = true;
            D.Name = MyDrawing.DrawingData.FindName(true);
            MyDrawing.DrawingData.Add(D);
            D.Refresh();

            UndoHistory.AddItem(MyDrawing.DrawingData, MyDrawing.DrawingData.Count - 1, D);

            return D;
        }
        // --------------------------------------------
        public DrawingLayer AddLinesLayer()
        {
            // Appends an open layer with a solid border and a generated name, records the
            // addition, and leaves the current layer unchanged.
            DrawingLayer D = new DrawingLayer();
            D.IsClosed = false;            
            D.Name = MyDrawing.DrawingData.FindName(false);
            D.BorderType = BorderTypes.Solid;
            MyDrawing.DrawingData.Add(D);
            D.Refresh();

            UndoHistory.AddItem(MyDrawing.DrawingData, MyDrawing.DrawingData.Count - 1, D);

            return D;
        }
        // --------------------------------------------
        public override void Refresh()
        {
            // Sizes the control to the zoomed canvas plus the border. Example: 640×480 at 150%
            // gives 960 + 800 by 720 + 800 = 1760×1520. Does nothing before a movie is set.
            if (MyMovie != null)
            {
                Size = new HCSize((int)((float)MyMovie.Width * Zoom / 100) + MyBorder,
                                    (int)((float)MyMovie.Height * Zoom / 100) + MyBorder);
                Invalidate();
            }
        }
        /// <summary>
        /// Rounds each coordinate to a multiple of GridSize. Example: with a grid of 20, 37 (1.85
        /// cells) becomes 40.
        /// </summary>
        private void ToSnap(ref int NewX, ref int NewY)
        {
            int GridSize = MyDrawing.DrawingData.GridSize;

            NewX = GridSize * Tools.RoundDouble((double)NewX / (double)GridSize);
            NewY = GridSize * Tools.RoundDouble((double)NewY / (double)GridSize);
        }
        /// <summary>
        /// HCPoint is rebuilt instead of changed in place, and the ref parameter passes the new
        /// point back.
        /// </summary>
        private void ToSnap(ref HCPoint NewPoint)
        {
            int X = NewPoint.X;
            int Y = NewPoint.Y;
            ToSnap(ref X, ref Y);
            NewPoint = new HCPoint(X, Y);
        }
        // RENDER -------------------------------------
        public override void OnRender(HCEvent e)
        {
            // Paint order: workspace, white canvas, tracing, grid, shadow, every layer's fill and
            // border, then the current layer's markers and highlights, then drag previews.
            e.Graphics.FillRectangle(ArtColors.AppWorkspaceBrush, new HCRectangle(0, 0, Width, Height));

            int MidPoint = MyBorder / 2;
            // The canvas rectangle starts at the half border and has the zoomed movie size, since
            // Refresh added MyBorder to each side length.
            HCRectangle Origin = new HCRectangle(MidPoint, MidPoint, Width - MyBorder, Height - MyBorder);
            e.Graphics.FillRectangle(HCBrush.White, Origin);
             
            if (MyTrace != null && ShowTracing)
                Art.DrawImageDisabled(e.Graphics, MyTrace, Origin, 0.25f);

            double CurrentZoom = (double)Zoom / 100.0;
            if (MyDrawing.DrawingData.ShowGrid)
            {
                // Grid lines are at least 10 drawing units apart when drawn, even if GridSize is
                // smaller, and every tenth line uses a darker pen. Example: with a grid of 20,
                // lines at 0, 200 and 400 are dark.
                int GridSize = Math.Max(10, MyDrawing.DrawingData.GridSize);

                HCPen LightPen = new HCPen(MyDrawing.DrawingData.GridColor);
                HCPen DarkPen = new HCPen(Art.Adjust(MyDrawing.DrawingData.GridColor, -80));
                for (int X = 0; X <= MyMovie.Width; X += GridSize)
                {
                    // Lines run from 0 up to and including the movie width in drawing units,
                    // scaled by zoom; rows are handled the same way below.
                    if ((X / GridSize) % 10 == 0)
				    {
					    e.Graphics.DrawLine(DarkPen, MidPoint + (int)(X * CurrentZoom), MidPoint,
                                MidPoint + (int)(X * CurrentZoom), Origin.Bottom);
				    }
				    else
				    {
					    e.Graphics.DrawLine(LightPen, MidPoint + (int)(X * CurrentZoom), MidPoint,
                                MidPoint + (int)(X * CurrentZoom), Origin.Bottom);
				    }
                }
                for (int Y = 0; Y <= MyMovie.Height; Y += GridSize)
                {
                    if ((Y / GridSize) % 10 == 0)
				    {
					    e.Graphics.DrawLine(DarkPen, MidPoint, MidPoint + (int)(Y * CurrentZoom), 
                            Origin.Right, MidPoint + (int)(Y * CurrentZoom));
				    }
				    else
				    {
                        e.Graphics.DrawLine(LightPen, MidPoint, MidPoint + (int)(Y * CurrentZoom), 
                            Origin.Right, MidPoint + (int)(Y * CurrentZoom));
				    }
                }
                LightPen.Dispose();
                DarkPen.Dispose();
            }

            // A 2-pixel shadow strip along the bottom and right edges of the canvas.
            HCPath Shadow = new HCPath();
            Shadow.AddRectangle(new HCRectangle(Origin.Left + 2, Origin.Bottom, Origin.Width - 2, 2));
            Shadow.AddRectangle(new HCRectangle(Origin.Right, Origin.Top + 2, 2, Origin.Height));
            e.Graphics.FillPath(ArtColors.ShadowBrush, Shadow);

            
            HCPen Pen = null;
            DrawingLine L;
            IDrawingShape Shape;
			DrawingLayer Layer;
            HCPen P;
            HCPointD StartPoint, EndPoint;
            HCPath MyPath = null;

            for (int i = 0; i < MyDrawing.DrawingData.Count; i++)
            {
                Layer = MyDrawing.DrawingData[i];
                // All shapes of a layer go into one path, so the layer's fill and border are each
                // applied once to the combined outline.
                MyPath = new HCPath();
                for (int j = 0; j < Layer.Count; j++)
                {
                    Shape = Layer[j];

                    // The shape being drawn is left out here; the overlay pass and the dashed
                    // preview show it instead.
                    if (DrawingLine && Shape == OverS)
                        continue;

                    // In open layers, each shape after the first starts a new figure, so separate
                    // strokes are not joined; closed layers close every figure instead.
                    if (!Layer.IsClosed && j > 0)
                        MyPath.StartFigure();

                    for (int k = 0; k < Shape.Count; k++)
                    {
                        L = Shape[k];
                        // Lines with Adjust 0 are straight. Others are drawn as arcs from their
                        // arc bounds, and arcs whose bounds have zero width and height are
                        // skipped.
                        if (L.Adjust == 0)
                        {
                            StartPoint = new HCPointD(MidPoint + (float)(CurrentZoom * L.A.X), MidPoint + (float)(CurrentZoom * L.A.Y));
                            EndPoint = new HCPointD(MidPoint + (float)(CurrentZoom * L.B.X), MidPoint + (float)(CurrentZoom * L.B.Y));
                            MyPath.AddLine(StartPoint.X, StartPoint.Y, EndPoint.X, EndPoint.Y);
                        }
                        else
                        {
                            HCRectangleD Bounds = L.GetArcBounds();
                            if (Bounds.Width > 0 || Bounds.Height > 0)
                            {
                                HCRectangleD NewBounds =
                                    new HCRectangleD(MidPoint + (float)(CurrentZoom * Bounds.X), MidPoint + (float)(CurrentZoom * Bounds.Y),
                                                    (float)(CurrentZoom * Bounds.Width), (float)(CurrentZoom * Bounds.Height));
                                MyPath.AddArc(NewBounds, L.GetStartAngle(), L.GetSweepAngle());
                            }
                        }
                    }

                    if (Layer.IsClosed)
                        MyPath.CloseFigure();
                }
                // Only closed layers are filled: solid colour, a radial gradient over the path
                // bounds, or otherwise a linear gradient at GradientAngle plus 90.
                if (Layer.IsClosed && Layer.FillType != FillTypes.None)
                {
                    HCBrush B = null;
                    if (Layer.FillType == FillTypes.Solid)
                    {
                        B = new HCBrush(Layer.Color);
                    }
                    else if (Layer.FillType == FillTypes.RadialGradient)
                    {
                        HCRectangleD Bounds = MyPath.GetBounds();

                        B = Art.CreateRadialGradient(new HCRectangle((int)Bounds.Left, (int)(Bounds.Top),
                                                  (int)Bounds.Width + 1, (int)Bounds.Height + 1), Layer.Color, Layer.GradientColor,
                                                  Layer.GradientCenterX.Value, Layer.GradientCenterY.Value);
                    }
                    else
                    {
                        HCRectangleD Bounds = MyPath.GetBounds();

                        B = new HCBrush(new HCRectangle((int)Bounds.Left, (int)(Bounds.Top),
                                                  (int)Bounds.Width + 1, (int)Bounds.Height + 1), Layer.Color,
                                                  Layer.GradientColor, 90 + (float)((double)Layer.GradientAngle));
                    }

                    if (B != null)
                    {
                        e.Graphics.FillPath(B, MyPath);
                        B.Dispose();
                    }
                 }
                if (Layer.BorderType != BorderTypes.None && Layer.BorderWidth > 0)
                {
                    // The border width scales with zoom. Example: width 2 at 150% draws 3 pixels
                    // wide.
                    P = new HCPen(Layer.BorderColor, (MyZoom * 0.01f * Layer.BorderWidth));
                    
                    P.LineJoin = LineJoin.Round;
                    P.MiterLimit = 1;
                    
                    P.DashStyle = Layer.BorderType;
                    e.Graphics.DrawPath(P, MyPath);                        
                    P.Dispose();
                }
            }

            // Overlay for the current layer only: a dot at each line's start point, plus
            // highlights for the hovered or active shape, line or endpoint.
            if (CurrentLayer != null)
            {
                Layer = CurrentLayer;
                for (int j = 0; j < Layer.Count; j++)
                {
                    Shape = Layer[j];
                    for (int k = 0; k < Shape.Count; k++)
                    {
                        L = Shape[k];

                        Pen = null;

                        StartPoint = new HCPointD(MidPoint + CurrentZoom * L.A.X, MidPoint + CurrentZoom * L.A.Y);
                        EndPoint = new HCPointD(MidPoint + CurrentZoom * L.B.X, MidPoint + CurrentZoom * L.B.Y);


                        // In the move and rotate tools the whole hovered shape is outlined; in the
                        // other tools only the hovered line, or a dot on the hovered endpoint, is
                        // highlighted.
                        if ((MyTool == DrawTools.MoveShape || MyTool == DrawTools.RotateShape) && Shape == OverS)
                            Pen = SelectPen;
                        else if (DrawingLine && Shape == OverS)
                            Pen = SelectPen;
                        else if (L == OverL)
                        {
                            switch (Over)
                            {
                                case LineGrabs.Line:
                                    Pen = SelectPen;
                                    break;
                                case LineGrabs.A:
                                    e.Graphics.FillEllipseD(ArtColors.HighlightBrush, new HCRectangleD(StartPoint.X - 4, StartPoint.Y - 4, 8, 8));
                                    break;
                                case LineGrabs.B:
                                    e.Graphics.FillEllipseD(ArtColors.HighlightBrush, new HCRectangleD(EndPoint.X - 4, EndPoint.Y - 4, 8, 8));
                                    break;
                            }                            
                        }

                        // No dots are drawn on the shape being built. The last line's end point
                        // gets its own dot only in open layers, because closed shapes end at their
                        // first point.
                        if (!DrawingLine || Shape != OverS)
                        {
                            e.Graphics.FillEllipseD(HCBrush.Black,new HCRectangleD(StartPoint.X - 2, StartPoint.Y - 2, 4, 4));
                            e.Graphics.FillEllipseD(HCBrush.White, new HCRectangleD(StartPoint.X - 1, StartPoint.Y - 1, 2, 2));

                            if (k == Shape.Count - 1 && !Layer.IsClosed)
                            {
                                e.Graphics.FillEllipseD(HCBrush.Black, new HCRectangleD(EndPoint.X - 2, EndPoint.Y - 2, 4, 4));
                                e.Graphics.FillEllipseD(HCBrush.White, new HCRectangleD(EndPoint.X - 1, EndPoint.Y - 1, 2, 2));
                            }
                        }

                        // The highlighted line or arc is drawn again with the select pen; arc
                        // bounds are cut to whole pixels here.
                        if (Pen != null)
                        {
                            if (L.Adjust == 0)
                                e.Graphics.DrawLineD(Pen, StartPoint, EndPoint);
                            else
                            {
                                HCRectangleD Bounds = L.GetArcBounds();
                                if (Bounds.Width > 0 || Bounds.Height > 0)
                                {							
                                    HCRectangle NewBounds = new HCRectangle(MidPoint + (int)(CurrentZoom * Bounds.X), MidPoint + (int)(CurrentZoom * Bounds.Y),
                                                        (int)(CurrentZoom * Bounds.Width), (int)(CurrentZoom * Bounds.Height));
                                    e.Graphics.DrawArc(Pen, NewBounds, L.GetStartAngle(), L.GetSweepAngle());
                                }
                            }
                        }

                    }                   
                }
            }

            // The dashed segment from the last committed point to the constrained pointer
            // position, in the Draw tool.
            if (DrawingLine)
            {
                StartPoint = new HCPointD(MidPoint + CurrentZoom * GrabPoint.X, MidPoint + CurrentZoom * GrabPoint.Y);
                EndPoint = new HCPointD(MidPoint + CurrentZoom * CurrentPoint.X, MidPoint + CurrentZoom * CurrentPoint.Y);                         
                
                e.Graphics.DrawLineD(DrawPen, StartPoint,EndPoint);
            }
            // Box and circle previews use the raw drag corners, so a drag up or to the left gives
            // negative ellipse sizes until release puts the corners in order.
            if (Grabbed)
            {
                StartPoint = new HCPointD(MidPoint + CurrentZoom * StartGrab.X, MidPoint + CurrentZoom * StartGrab.Y);
                EndPoint = new HCPointD(MidPoint + CurrentZoom * EndGrab.X, MidPoint + CurrentZoom * EndGrab.Y);

                switch (MyTool)
                {
                    case DrawTools.DrawBox:                            
                        e.Graphics.DrawLineD(DrawPen, StartPoint.X, StartPoint.Y, EndPoint.X, StartPoint.Y);
                        e.Graphics.DrawLineD(DrawPen, StartPoint.X, StartPoint.Y, StartPoint.X, EndPoint.Y);
                        e.Graphics.DrawLineD(DrawPen, EndPoint.X, StartPoint.Y, EndPoint.X, EndPoint.Y);
                        e.Graphics.DrawLineD(DrawPen, StartPoint.X, EndPoint.Y, EndPoint.X, EndPoint.Y);
                        break;
                    case DrawTools.DrawCircle:
                        e.Graphics.DrawEllipse(DrawPen, StartPoint.X, StartPoint.Y, 
                            EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);
                        break;
                }
            }
           }
        // --------------------------------------------
    }
}
