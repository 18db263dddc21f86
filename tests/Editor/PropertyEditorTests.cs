using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using Xunit;

namespace Tests.Editor
{
    public class PropertyEditorTests
    {
        static PropertyEditorTests() { DrarevexSettings.Language = LanguageNames.USEnglish; }

        // Job: the property panel as AnimatorTab sets it up shows the selected frame; a click on its Visible box changes the frame, with undo.
        [Fact]
        public void ClickOnBooleanEditsSelectedFrameWithUndo()
        {
            var M = PlayerTests.MakeMovie();
            var F = M[0][0][0][0];
            var Scroll = new ScrollControl { Bars = ScrollControlBars.Both };
            var Ed = new PropertyEditor();
            Scroll.Control = Ed;
            Scroll.Bounds = new HCRectangle(0, 0, 300, 2000);
            var Undo = LocalChange.Get(M).Undo;
            Ed.SetUndoHistory(Undo);
            Ed.SetObject(F, "Frame");
            PropertyBoolean Box = null, Tween = null;
            for (int i = 0; i < Ed.Controls.Count; i++)
            {
                if (Ed.Controls[i] is PropertyBoolean B && B.Name.Value == "~Visible") Box = B;
                if (Ed.Controls[i] is PropertyBoolean T && T.Name.Value == "~Transition") Tween = T;
            }
            Assert.NotNull(Box);
            Assert.True(Box.Value && Tween.Visible);
            var At = new HCPoint(Ed.Left + Box.Left + 115 + Box.Height / 2, Ed.Top + Box.Top + Box.Height / 2);
            Scroll.HitTest(HitTests.MouseDown, new HCMouseEvent(At.X, At.Y, MouseButtons.Left, 0));
            Scroll.HitTest(HitTests.MouseUp, new HCMouseEvent(At.X, At.Y, MouseButtons.Left, 0));
            Assert.False(F.Visible);
            // inputs that require Visible (Editable Requires) are hidden with it
            Assert.False(Tween.Visible);
            Undo.RunUndo();
            Assert.True(F.Visible);
            Assert.True(Box.Value);
        }
    }
}
