using System;
using System.Linq;
using DalraNia.Controls;
using DalraNia.Forms;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using LordaNo.VectorDrawing;
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using Xunit;
using static Tests.TestHelpers;

namespace Tests.Editing
{
    /// <summary>Editing jobs through the controls the editor's tabs build and wire (the tabs are controls, not forms).</summary>
    public class EditingTests
    {
        static EditingTests() { DrarevexSettings.Language = LanguageNames.USEnglish; }

        static HCImage Solid(int W, int H, HCColor C)
        {
            var I = new HCImage(W, H);
            var G = HCGraphics.FromImage(I);
            G.FillRectangle(new HCBrush(C), new HCRectangle(0, 0, W, H));
            G.Dispose();
            return I;
        }

        /// <summary>An animator tab on its movie, with a red image sprite (one keyframe at 0, at 100,80) on the first layer.</summary>
        static AnimatorTab Tab(out Frame F)
        {
            var Tab = new AnimatorTab();
            var M = Tab.Movie;
            M.Library.AddImage("Red", Solid(20, 20, HCColors.Red), null);
            var L = M.CurrentScene.LayerCount > 0 ? M.CurrentScene[0] : M.CurrentScene.AddLayer();
            var S = new Sprite(L) { ItemName = "Red" };
            F = new Frame(S) { Time = 0, X = 100, Y = 80, Visible = true };
            S.AddFrame(F);
            L.AddSprite(S);
            return Tab;
        }

        // Job: movie tab - the arrow key (menu id MoveRight/MoveDown sent to the focused stage) moves the selected item, and the tab's Undo puts it back.
        [Fact]
        public void ArrowKeysMoveSelectedItemAndUndoPutsItBack()
        {
            Frame F;
            var T = Tab(out F);
            var E = Find<MovieEditor>(T);
            LocalChange.Get(T.Movie).SelectedFrame = F;
            Assert.True(E.RunShortcut("MoveRight"));
            Assert.True(E.RunShortcut("MoveDown"));
            Assert.Equal(101, F.X);
            Assert.Equal(81, F.Y);
            T.OnToolBarSelect(null, "Undo");
            T.OnToolBarSelect(null, "Undo");
            Assert.Equal(100, F.X);
            Assert.Equal(80, F.Y);
        }

        // Job: timeline - a double click on an empty slot of a sprite's row adds a keyframe there, copying the one before it.
        [Fact]
        public void DoubleClickOnSpriteRowAddsKeyframe()
        {
            Frame F;
            var T = Tab(out F);
            var TL = Find<TimeLine>(T);
            TL.Bounds = new HCRectangle(0, 0, 600, 200);
            TL.Refresh();
            int X = 20 + 5 * TL.FrameWidth, Y = Art.TimelineItemHeight + Art.TimelineSmallItemHeight + Art.TimelineItemHeight / 2;
            Mouse(TL, X, Y, HitTests.MouseMove, HitTests.MouseDown, HitTests.MouseUp);
            TL.OnDoubleClick();
            var S = F.Parent;
            Assert.Equal(2, S.Count);
            Assert.Equal(5, S[1].Time);
            Assert.Equal(100, S[1].X);
        }

        // Job: drawing tab - dragging the DrawBox tool on an empty drawing adds a drawing layer holding the box.
        [Fact]
        public void DrawingABoxAddsADrawingLayer()
        {
            var M = new Movie();
            M.Clear();
            M.Width = 320; M.Height = 240;
            var D = M.Library.AddDrawing(new DrawingData(), "D");
            var T = new DrawingTab();
            T.SetDrawing(D, M);
            var V = Find<DrawShapeViewer>(T);
            V.Tool = DrawTools.DrawBox;
            int B = 400, Z = V.Zoom; // drawing 0,0 sits at half the viewer's 800 px border
            Mouse(V, B + 10 * Z / 100, B + 10 * Z / 100, HitTests.MouseMove, HitTests.MouseDown);
            Mouse(V, B + 60 * Z / 100, B + 40 * Z / 100, HitTests.MouseMove, HitTests.MouseUp);
            Assert.Equal(1, D.DrawingData.Count);
            Assert.Equal(1, D.DrawingData[0].Count);
            Assert.InRange(D.DrawingData[0].Bounds.Width, 49, 51);
        }

        // Job: image tab - the flood fill tool chosen on the tab's toolbar fills the clicked area; the tab's Undo restores it.
        [Fact]
        public void FloodFillChangesPixelsAndUndoRestoresThem()
        {
            var M = new Movie();
            M.Clear();
            var I = M.Library.AddImage("Red", Solid(40, 30, HCColors.Red), null);
            var T = new ImageTab();
            T.SetImage(M, I);
            var E = Find<ImageEditor>(T);
            var Old = E.ToolProperties.CurrentTool;
            try
            {
                T.OnToolBarSelect(null, "FloodFill");
                Assert.Equal(ImageTools.FloodFill, E.ToolProperties.CurrentTool);
                int Z = E.Zoom;
                Mouse(E, 10 * Z / 100, 10 * Z / 100, HitTests.MouseMove, HitTests.MouseDown, HitTests.MouseUp);
                var C = E.ToolProperties.Color;
                Assert.Equal(new[] { C.R, C.G, C.B }, new[] { I.Bitmap.GetColor(30, 20).R, I.Bitmap.GetColor(30, 20).G, I.Bitmap.GetColor(30, 20).B });
                T.OnToolBarSelect(null, "Undo");
                Assert.Equal(255, I.Bitmap.GetColor(30, 20).R);
                Assert.Equal(0, I.Bitmap.GetColor(30, 20).G);
            }
            finally { E.ToolProperties.CurrentTool = Old; }
        }
            // Job: drawing tab - drawing with no layer chosen in a drawing that already has a layer appends a new layer;
        // Undo then Redo puts it back on top, after the old layer.
        [Fact]
        public void DrawingInALoadedDrawingKeepsLayerOrderThroughUndoRedo()
        {
            var M = new Movie();
            M.Clear();
            M.Width = 320; M.Height = 240;
            var Data = new DrawingData();
            var Old = new DrawingLayer { Name = "Old" };
            Data.Add(Old);
            var D = M.Library.AddDrawing(Data, "D");
            var T = new DrawingTab();
            T.SetDrawing(D, M);
            var V = Find<DrawShapeViewer>(T);
            V.CurrentLayer = null; // no layer chosen, as the tab leaves it when its properties show nothing
            V.Tool = DrawTools.DrawBox;
            int B = 400, Z = V.Zoom;
            Mouse(V, B + 10 * Z / 100, B + 10 * Z / 100, HitTests.MouseMove, HitTests.MouseDown);
            Mouse(V, B + 60 * Z / 100, B + 40 * Z / 100, HitTests.MouseMove, HitTests.MouseUp);
            Assert.Equal(2, D.DrawingData.Count);
            var New = D.DrawingData[1];
            T.OnToolBarSelect(null, "Undo");
            T.OnToolBarSelect(null, "Undo");
            Assert.Equal(1, D.DrawingData.Count);
            T.OnToolBarSelect(null, "Redo");
            T.OnToolBarSelect(null, "Redo");
            Assert.Same(Old, D.DrawingData[0]);
            Assert.Same(New, D.DrawingData[1]);
        }

        // Job: timeline - Ctrl+Right moves every selected keyframe one frame later; one Undo moves them all back.
        [Fact]
        public void IncreaseTimeOfSelectedFramesIsUndoneForAll()
        {
            Frame F;
            var T = Tab(out F);
            var S2 = new Sprite(F.Parent.Parent) { ItemName = "Red" };
            var F2 = new Frame(S2) { Time = 0, X = 50, Y = 50, Visible = true };
            S2.AddFrame(F2);
            F.Parent.Parent.AddSprite(S2);
            var LC = LocalChange.Get(T.Movie);
            LC.SelectedFrame = F;
            LC.SelectFrame(F2);
            Assert.True(T.RunShortcut(ShortcutKey.ControlRight));
            Assert.Equal(1, F.Time);
            Assert.Equal(1, F2.Time);
            T.OnToolBarSelect(null, "Undo");
            Assert.Equal(0, F.Time);
            Assert.Equal(0, F2.Time);
        }

        // Job: image tab - at the 10 percent minimum zoom a movie grid of 5 still paints.
        [Fact]
        public void ImageEditorPaintsSmallGridAtMinimumZoom() => InTempHome(() =>
        {
            var M = new Movie();
            M.Clear();
            M.GridSize = 5;
            var I = M.Library.AddImage("Red", Solid(40, 30, HCColors.Red), null);
            var T = new ImageTab();
            T.SetImage(M, I);
            var E = Find<ImageEditor>(T);
            int Old = E.Zoom; // kept in the settings, so the image tab tests that follow start from it
            E.Zoom = 10;
            try
            {
                var Img = new HCImage(Math.Max(1, E.Width), Math.Max(1, E.Height));
                var G = HCGraphics.FromImage(Img);
                E.OnRender(new HCEvent(G, new HCRectangle(0, 0, Img.Width, Img.Height)));
                G.Dispose();
            }
            finally { E.Zoom = Old; }
        });
    }
}
