using DalraNia.Controls;
using DalraNia.Forms;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Utilities;
using Xunit;
using static Tests.TestHelpers;

namespace Tests.Editing
{
    /// <summary>Image and drawing tab jobs, through the tabs' own toolbar handlers and mouse.</summary>
    public class TabsTests
    {
        static TabsTests() { DrarevexSettings.Language = LanguageNames.USEnglish; }

        /// <summary>An image tab on a movie's 40x30 library image, Top colour above and Bottom below.</summary>
        static ImageTab ImageTabOn(HCColor Top, HCColor Bottom, out BitmapItem I)
        {
            var M = new Movie();
            M.Clear();
            var Img = new HCImage(40, 30);
            var G = HCGraphics.FromImage(Img);
            G.FillRectangle(new HCBrush(Top), new HCRectangle(0, 0, 40, 15));
            G.FillRectangle(new HCBrush(Bottom), new HCRectangle(0, 15, 40, 15));
            G.Dispose();
            I = M.Library.AddImage("Pic", Img, null);
            var T = new ImageTab();
            T.SetImage(M, I);
            return T;
        }

        // Job: image tab - the Crop tool dragged over the top left of a 40x30 image (red above, blue below) keeps that
        // part; Edit > Rotate > Rotate Clockwise (id RotateClockwise, handed on to the tab) turns it.
        [Fact]
        public void CropKeepsTheChosenPartAndRotateTurnsIt()
        {
            BitmapItem I;
            var T = ImageTabOn(HCColors.Red, HCColors.Blue, out I);
            var E = Find<ImageEditor>(T);
            var Old = E.ToolProperties.CurrentTool;
            try
            {
                T.OnToolBarSelect(null, "Crop");
                E.ToolProperties.Shape = ImageCuts.Rectangle;
                int Z = E.Zoom, X = E.Left, Y = E.Top; // the editor's place in its scroll area
                Mouse(E, X, Y, HitTests.MouseMove, HitTests.MouseDown);
                Mouse(E, X + 20 * Z / 100, Y + 10 * Z / 100, HitTests.MouseMove, HitTests.MouseUp);
                Assert.Equal(new[] { 20, 10 }, new[] { I.Bitmap.Width, I.Bitmap.Height });
                Assert.Equal("#FF0000", Tools.FromColor(I.Bitmap.GetColor(10, 8)));
                T.OnToolBarSelect(null, "RotateClockwise");
                Assert.Equal(new[] { 10, 20 }, new[] { I.Bitmap.Width, I.Bitmap.Height });
            }
            finally { E.ToolProperties.CurrentTool = Old; }
        }

        // Job: image tab - the Line tool (toolbar id ImageDrawLine) dragged right to left draws from the press to the
        // release in the tool's border colour, not along the sorted box's other diagonal; Undo takes it away.
        [Fact]
        public void LineRunsFromPressToReleaseAndIsUndone()
        {
            BitmapItem I;
            var T = ImageTabOn(HCColors.White, HCColors.White, out I);
            var E = Find<ImageEditor>(T);
            var P = E.ToolProperties;
            var Old = new object[] { P.CurrentTool, P.BorderColor, P.BorderWidth };
            try
            {
                T.OnToolBarSelect(null, "ImageDrawLine");
                P.BorderColor = HCColors.Red;
                P.BorderWidth = 3;
                int Z = E.Zoom;
                // Each hit is placed from the editor's current place: pressing focuses it, which scrolls it.
                Mouse(E, E.Left + 35 * Z / 100, E.Top + 5 * Z / 100, HitTests.MouseMove);
                Mouse(E, E.Left + 35 * Z / 100, E.Top + 5 * Z / 100, HitTests.MouseDown);
                Mouse(E, E.Left + 5 * Z / 100, E.Top + 25 * Z / 100, HitTests.MouseMove);
                Mouse(E, E.Left + 5 * Z / 100, E.Top + 25 * Z / 100, HitTests.MouseUp);
                Assert.Equal("#FF0000", Tools.FromColor(I.Bitmap.GetColor(20, 15)));
                Assert.Equal("#FF0000", Tools.FromColor(I.Bitmap.GetColor(8, 23)));
                Assert.Equal("#FFFFFF", Tools.FromColor(I.Bitmap.GetColor(8, 7)));
                T.OnToolBarSelect(null, "Undo");
                Assert.Equal("#FFFFFF", Tools.FromColor(I.Bitmap.GetColor(20, 15)));
            }
            finally
            {
                P.CurrentTool = (ImageTools)Old[0];
                P.BorderColor = (HCColor)Old[1];
                P.BorderWidth = (int)Old[2];
            }
        }

        // Job: drawing tab - the toolbar's Drawing adds a drawing, its DrawCircle tool draws a circle, the layer's colour
        // turns it red, and the movie renders it on the stage.
        [Fact]
        public void DrawnCircleShowsOnTheStage()
        {
            var A = new AnimatorTab();
            var M = A.Movie;
            M.Width = 320; M.Height = 240;
            A.OnToolBarSelect(null, "Drawing");
            var D = (Drawing)M.Library["Drawing1"];
            var T = new DrawingTab();
            T.SetDrawing(D, M);
            var V = Find<DrawShapeViewer>(T);
            T.OnToolBarSelect(null, "DrawCircle");
            int B = 400, Z = V.Zoom; // drawing 0,0 sits at half the viewer's 800 px border
            Mouse(V, B + 10 * Z / 100, B + 10 * Z / 100, HitTests.MouseMove, HitTests.MouseDown);
            Mouse(V, B + 70 * Z / 100, B + 50 * Z / 100, HitTests.MouseMove, HitTests.MouseUp);
            D.DrawingData[0].Color = HCColors.Red;
            var L = M.CurrentScene.AddLayer();
            var S = new Sprite(L) { ItemName = "Drawing1" };
            S.AddFrame(new Frame(S) { X = 100, Y = 80, Visible = true, ZoomX = D.DefaultSize.Width / 100.0, ZoomY = D.DefaultSize.Height / 100.0 });
            L.AddSprite(S);
            var Img = new HCImage(320, 240);
            var G = HCGraphics.FromImage(Img);
            M.Render(G, new HCRectangle(0, 0, 320, 240), 0, null, false, true, false, true, null);
            G.Dispose();
            Assert.Equal("#FF0000", Tools.FromColor(Img.GetColor(100, 80)));
            Assert.Equal(0, Img.GetColor(100, 105).A); // below the 40 px high circle nothing is drawn
        }
    }
}
