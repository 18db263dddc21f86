using System;
using System.IO;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Utilities;
using LordaNo.VectorDrawing;
using PeldeLia;
using Xunit;

namespace Tests.Model
{
    /// <summary>SVG reading, undo/redo, image effects and frame rendering.</summary>
    public class DrawingEditTests
    {
        static readonly string Temp = Path.GetTempPath();

        // Job: an SVG read into drawing layers (AnimatorForm.Import's .svg case): shapes, gradient, path, group transform.
        [Fact]
        public void Svg_ReadIntoLayers()
        {
            string F = Path.Combine(Temp, Guid.NewGuid().ToString("N") + ".svg");
            File.WriteAllText(F, @"<svg xmlns=""http://www.w3.org/2000/svg""><defs><linearGradient id=""g"">
<stop offset=""0"" stop-color=""#ff0000""/><stop offset=""1"" style=""stop-color:#0000ff""/></linearGradient></defs>
<rect x=""10"" y=""10"" width=""50"" height=""30"" fill=""#ff0000""/>
<circle cx=""100"" cy=""100"" r=""20"" fill=""url(#g)""/>
<g transform=""translate(100,0)""><path d=""M10,10 C20,0 30,0 40,10 L40,40 H10 z"" fill=""#0000ff"" fill-opacity=""0.5""/></g>
<polyline points=""0,150 50,180 100,150"" fill=""none"" stroke=""#000000"" stroke-width=""4"" stroke-dasharray=""8 4""/></svg>");
            var D = new DrawingData(F, 100);
            File.Delete(F);
            Assert.Equal(4, D.Count);
            DrawingLayer R = D[0], C = D[1], P = D[2], L = D[3];
            Assert.True(R.IsClosed);
            Assert.Equal(FillTypes.Solid, R.FillType);
            Assert.Equal("#FF0000", Tools.FromColor(R.Color));
            Assert.Equal(new[] { 10.0, 10, 50, 30 }, new[] { R.Bounds.Left, R.Bounds.Top, R.Bounds.Width, R.Bounds.Height });
            Assert.Equal(FillTypes.Gradient, C.FillType);
            Assert.Equal("#FF0000", Tools.FromColor(C.Color));
            Assert.Equal("#0000FF", Tools.FromColor(C.GradientColor));
            Assert.InRange(C.Bounds.Left, 79, 81);
            Assert.InRange(C.Bounds.Width, 39, 41);
            Assert.InRange(P.Bounds.Left, 109.5, 110.5);
            Assert.InRange(P.Bounds.Width, 29.5, 30.5);
            Assert.InRange(P.Color.A, 127, 128);
            Assert.False(L.IsClosed);
            Assert.Equal(BorderTypes.Dashed, L.BorderType);
            Assert.Equal(4, L.BorderWidth);
        }

        // Job: transform arguments written with a comma and a space ("translate(100, 50)") move the shape by both offsets.
        [Fact]
        public void Svg_TransformArgsWithCommaSpace()
        {
            string F = Path.Combine(Temp, Guid.NewGuid().ToString("N") + ".svg");
            File.WriteAllText(F, @"<svg xmlns=""http://www.w3.org/2000/svg""><g transform=""translate(100, 50)"">
<rect x=""10"" y=""10"" width=""20"" height=""20"" fill=""#ff0000""/></g></svg>");
            var D = new DrawingData(F, 100);
            File.Delete(F);
            Assert.InRange(D[0].Bounds.Left, 109.5, 110.5);
            Assert.InRange(D[0].Bounds.Top, 59.5, 60.5);
        }

        // Job: a gradient with its own stops that also links to another gradient keeps its own colours.
        [Fact]
        public void Svg_LinkedGradientKeepsOwnStops()
        {
            string F = Path.Combine(Temp, Guid.NewGuid().ToString("N") + ".svg");
            File.WriteAllText(F, @"<svg xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink""><defs>
<linearGradient id=""base""><stop offset=""0"" stop-color=""#ff0000""/><stop offset=""1"" stop-color=""#0000ff""/></linearGradient>
<linearGradient id=""g"" xlink:href=""#base""><stop offset=""0"" stop-color=""#00ff00""/><stop offset=""1"" stop-color=""#ffff00""/></linearGradient></defs>
<circle cx=""100"" cy=""100"" r=""20"" fill=""url(#g)""/></svg>");
            var D = new DrawingData(F, 100);
            File.Delete(F);
            Assert.Equal(FillTypes.Gradient, D[0].FillType);
            Assert.Equal("#00FF00", Tools.FromColor(D[0].Color));
            Assert.Equal("#FFFF00", Tools.FromColor(D[0].GradientColor));
        }

        static Frame NewFrame(out Movie M, out Layer L, out UndoHistory U)
        {
            M = new Movie();
            M.Clear();
            string Box;
            M.Library.AddBox(out Box);
            L = M[0].AddLayer();
            U = LocalChange.Get(M).Undo;
            U.Clear();
            return MovieFileTests.AddSprite(L, Box, 0, 10, 20)[0];
        }

        // Job: undo and redo step a change back and forth; a new step drops the redo tail.
        [Fact]
        public void UndoRedo_StepBackAndForth_NewStepDropsRedo()
        {
            Frame F = NewFrame(out Movie M, out Layer L, out UndoHistory U);
            U.ChangeProperty(F, "X"); F.X = 300;
            U.ChangeProperty(F, "Y"); F.Y = 400;
            U.RunUndo();
            Assert.Equal((300.0, 20.0), (F.X, F.Y));
            U.RunUndo();
            Assert.Equal((10.0, 20.0), (F.X, F.Y));
            Assert.Null(U.RunUndo());
            U.RunRedo();
            Assert.Equal((300.0, 20.0), (F.X, F.Y));
            U.ChangeProperty(F, "ZoomX"); F.ZoomX = 2;
            Assert.False(LocalChange.GetCanRedo("Movie"));
            Assert.Null(U.RunRedo());
            Assert.Equal(20.0, F.Y);
            U.RunUndo(); U.RunUndo();
            Assert.Equal((10.0, 1.0), (F.X, F.ZoomX));
        }

        // Rules: repeated edits of one property are one step; two properties in one step; added and removed items.
        [Fact]
        public void Undo_CoalescesEdits_AndRestoresItems()
        {
            Frame F = NewFrame(out Movie M, out Layer L, out UndoHistory U);
            Assert.False(LocalChange.GetCanUndo("Movie"));
            U.ChangeProperty(F, "X"); F.X = 30;
            U.ChangeProperty(F, "X"); F.X = 40;
            Assert.True(LocalChange.GetCanUndo("Movie"));
            U.RunUndo();
            Assert.Equal(10.0, F.X);
            Assert.False(LocalChange.GetCanUndo("Movie"));
            Assert.True(LocalChange.GetCanRedo("Movie"));
            U.ChangeTwoProperties(F, "ZoomX", "ZoomY"); F.ZoomX = 2; F.ZoomY = 3;
            U.RunUndo();
            Assert.Equal((1.0, 1.0), (F.ZoomX, F.ZoomY));
            Sprite Old = L[0], New = new Sprite(L) { ItemName = Old.ItemName };
            U.AddItem(L, 0, New); L.AddSprite(0, New);
            U.RunUndo();
            Assert.Same(Old, L[0]);
            Assert.Equal(1, L.Count);
            U.RunRedo();
            Assert.Same(New, L[0]);
            U.RemoveItem(L, 1, Old); L.RemoveSprite(Old);
            U.RunUndo();
            Assert.Same(Old, L[1]);
        }

        // Job: a removed library picture brought back by undo stays usable after a new step drops the redo tail.
        [Fact]
        public void Undo_RestoredItemSurvivesANewStep()
        {
            Frame F = NewFrame(out Movie M, out Layer L, out UndoHistory U);
            BitmapItem B = M.Library.AddImage("Pic", MovieFileTests.Picture(4, 4, HCColors.Red, HCColors.Blue), null);
            var Entry = new UndoNameObject("Pic", B);
            U.RemoveItem(M.Library, 0, Entry); M.Library.RemoveItem(Entry);
            U.RunUndo();
            U.ChangeProperty(F, "X"); F.X = 5;
            Assert.Same(B, M.Library["Pic"]);
            Assert.NotNull(B.Bitmap);
        }

        // Each filter on a 20x10 image (rotated: 10x20), red left half and blue right half: "X,Y=expected" pixels.
        [Theory]
        [InlineData("Grayscale", "2,2=#555555")]
        [InlineData("Negative", "2,2=#00FFFF", "15,2=#FFFF00")]
        [InlineData("Brighten", "2,2=#FF3232")]
        [InlineData("DecreaseContrast", "2,2=#C04040")]
        [InlineData("Sepia", "2,2=#7D3E14")]
        [InlineData("Tint", "15,2=#8000FF")]
        [InlineData("Shadow", "2,2=#99000000")]
        [InlineData("Blur", "2,2=#FF0000", "9,2=#CC0033")]
        [InlineData("FlipHorizontal", "2,2=#0000FF", "17,2=#FF0000")]
        [InlineData("RotateClockwise", "5,2=#FF0000", "5,17=#0000FF")]
        [InlineData("FloodFill", "2,2=#00FF00", "15,2=#0000FF")]
        public void ImageEffects_ChangePixelsAsNamed(string Effect, params string[] Expected)
        {
            HCImage I = MovieFileTests.Picture(20, 10, HCColors.Red, HCColors.Blue);
            HCImage O = Effect == "Grayscale" ? ImageEffects.Grayscale(I) : Effect == "Negative" ? ImageEffects.Negative(I)
                : Effect == "Brighten" ? ImageEffects.Brighten(I, 50)
                : Effect == "DecreaseContrast" ? ImageEffects.Contrast(I, 50) : Effect == "Sepia" ? ImageEffects.Sepia(I)
                : Effect == "Tint" ? ImageEffects.Tint(I, HCColors.Red, 50) : Effect == "Shadow" ? ImageEffects.Shadow(I)
                : Effect == "Blur" ? ImageEffects.Blur(I) : Effect == "FlipHorizontal" ? ImageEffects.FlipHorizontal(I)
                : Effect == "RotateClockwise" ? ImageEffects.RotateClockwise(I) : ImageEffects.FloodFill(I, 2, 2, HCColors.Lime, 10);
            foreach (string E in Expected)
            {
                var P = E.Split(',', '=');
                Assert.Equal(P[2], Tools.FromColor(O.GetColor(int.Parse(P[0]), int.Parse(P[1]))));
            }
        }

        // Job: a frame rendered to PNG as ImageExporter does; the 40x30 picture (centred on its frame's X, Y) lies where
        // the key frames put it, and half-way between them in between.
        [Theory]
        [InlineData(0, 100, 80)]
        [InlineData(5, 150, 100)]
        public void Render_FrameToPng_ItemInPlace(int Time, int X, int Y)
        {
            var M = new Movie();
            M.Clear();
            M.Width = 320; M.Height = 240;
            M.Library.AddImage("Pic", MovieFileTests.Picture(40, 30, HCColors.Red, HCColors.Blue), null);
            var S = MovieFileTests.AddSprite(M[0].AddLayer(), "Pic", 0, 100, 80, 10, 200, 120);
            foreach (var K in new[] { S[0], S[1] }) { K.ZoomX = 0.4; K.ZoomY = 0.3; } // zoom 1 is 100 pixels
            var Img = new HCImage(M.Width, M.Height);
            var G = HCGraphics.FromImage(Img);
            G.Clear(M.BackColor);
            M.MoveToScene(M[0]);
            M.Render(G, new HCRectangle(0, 0, M.Width, M.Height), Time, null, false, true, false, true, null);
            G.Dispose();
            string F = Path.Combine(Temp, Guid.NewGuid().ToString("N") + ".png");
            Img.Save(F, HCImageFormats.Png);
            var Back = new HCImage(F);
            File.Delete(F);
            Assert.Equal("#FF0000", Tools.FromColor(Back.GetColor(X - 10, Y)));
            Assert.Equal("#0000FF", Tools.FromColor(Back.GetColor(X + 10, Y)));
            Assert.Equal("#FFFFFF", Tools.FromColor(Back.GetColor(X - 25, Y)));
            Assert.Equal("#FFFFFF", Tools.FromColor(Back.GetColor(X, Y - 20)));
        }

        // Job: an input hidden item's property preview (InputHidden.Render): its content shows inside the dotted box
        // (x 10-190 here) and long content does not run on past the box.
        [Fact]
        public void InputHidden_RenderKeepsContentInsideTheBox()
        {
            var I = new HCImage(200, 60);
            var G = HCGraphics.FromImage(I);
            G.Clear(HCColors.White);
            new InputHidden("WWWWWWWWWWWWWWWW").Render(G, new HCRectangle(0, 0, 200, 60), PushButtonState.Normal, null);
            G.Dispose();
            int Inside = 0, Outside = 0;
            for (int X = 0; X < 200; X++)
                for (int Y = 24; Y < 36; Y++)
                    if (I.GetColor(X, Y).R < 100) { if (X > 12 && X < 188) Inside++; else if (X > 193) Outside++; }
            Assert.True(Inside > 20, "inside: " + Inside);
            Assert.Equal(0, Outside);
        }

        // Job: Drawing tab resize (DrawShapeViewer.Scale): a layer's border width follows the scale, 1 by 1 leaves it.
        [Theory]
        [InlineData(1, 1, 10)]
        [InlineData(0.5, 0.5, 5)]
        public void DrawingLayer_ScaleKeepsBorderWidthInProportion(double X, double Y, int Width)
        {
            var L = new DrawingLayer { BorderWidth = 10 };
            L.Scale(X, Y);
            Assert.Equal(Width, L.BorderWidth);
        }

        // Job: a path of two open strokes with StartFigure between them (as an open drawing layer is built) is
        // stroked without closing the first stroke back to its start.
        [Fact]
        public void Path_StartFigure_LeavesEarlierStrokeOpen()
        {
            var I = new HCImage(40, 40);
            var G = HCGraphics.FromImage(I);
            G.Clear(HCColors.White);
            var P = new HCPath();
            P.AddLine(5, 5, 35, 5);
            P.AddLine(35, 5, 35, 35);
            P.StartFigure();
            P.AddLine(5, 35, 10, 35);
            G.DrawPath(new HCPen(HCColors.Black, 2), P);
            G.Dispose();
            Assert.True(I.GetColor(35, 20).R < 128);
            Assert.True(I.GetColor(20, 20).R > 128);
        }

        // Job: text cut into the clip (HCGraphics.ClipString, as Art.ClipRenderTextPath uses it for text items and
        // buttons): Intersect paints only inside the letter, Exclude only outside it.
        [Theory]
        [InlineData(GraphicsClipTypes.Intersect, 255)]
        [InlineData(GraphicsClipTypes.Exclude, 0)]
        public void ClipString_PaintsInsideOrOutsideTheText(GraphicsClipTypes Clip, int Corner)
        {
            var I = new HCImage(100, 100);
            var G = HCGraphics.FromImage(I);
            G.Clear(HCColors.White);
            G.ClipString("H", new HCFont("DejaVu Sans", 60), 10, 10, Clip);
            G.FillRectangle(new HCBrush(HCColors.Black), 0, 0, 100, 100);
            G.Dispose();
            int Dark = 0;
            for (int X = 0; X < 100; X++)
                for (int Y = 0; Y < 100; Y++)
                    if (I.GetColor(X, Y).R < 128) Dark++;
            Assert.Equal(Corner, I.GetColor(2, 97).R);
            Assert.InRange(Dark, 200, 9800);
        }
    }
}
