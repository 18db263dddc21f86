using DalraNia.Controls;
using DalraNia.Forms;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Utilities;
using Xunit;

namespace Tests.Editing
{
    /// <summary>Image and drawing tab jobs, through the tabs' own toolbar handlers and mouse.</summary>
    public class TabsTests
    {
        static TabsTests() { DrarevexSettings.Language = LanguageNames.USEnglish; }

        static T Find<T>(HCControl C) where T : HCControl
        {
            if (C is T) return (T)C;
            for (int i = 0; i < C.Controls.Count; i++) { var F = Find<T>(C.Controls[i]); if (F != null) return F; }
            if (C is EditPanel && ((EditPanel)C).Control != null) return Find<T>(((EditPanel)C).Control);
            if (C is ScrollControl && ((ScrollControl)C).Control != null) return Find<T>(((ScrollControl)C).Control);
            return null;
        }

        static void Mouse(HCControl C, int X, int Y, params HitTests[] Ts)
        {
            foreach (var T in Ts) C.HitTest(T, new HCMouseEvent(X, Y, MouseButtons.Left, 0));
        }

        // Job: image tab - the Crop tool dragged over the top left of a 40x30 image (red above, blue below) keeps that part.
        [Fact]
        public void CropKeepsTheChosenPart()
        {
            var M = new Movie();
            M.Clear();
            var Img = new HCImage(40, 30);
            var G = HCGraphics.FromImage(Img);
            G.FillRectangle(new HCBrush(HCColors.Red), new HCRectangle(0, 0, 40, 15));
            G.FillRectangle(new HCBrush(HCColors.Blue), new HCRectangle(0, 15, 40, 15));
            G.Dispose();
            var I = M.Library.AddImage("Pic", Img, null);
            var T = new ImageTab();
            T.SetImage(M, I);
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
            }
            finally { E.ToolProperties.CurrentTool = Old; }
        }
    }
}
