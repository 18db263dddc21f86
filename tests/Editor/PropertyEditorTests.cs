using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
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

        // Job: the property panel, rebuilt for another object, leaves none of its old rows on the language and size events.
        [Fact]
        public void RebuiltPanelLeavesNoDisposedRowOnStaticEvents()
        {
            var M = PlayerTests.MakeMovie();
            var Ed = new PropertyEditor { Bounds = new HCRectangle(0, 0, 300, 2000) };
            var Old = new System.Collections.Generic.List<HCControl>();
            foreach (var O in new object[] { M, M.Library["Red"], M[0][0][0][0], M[0][0][0] }) { Ed.SetObject(O, "Id"); TestHelpers.Find<HCControl>(Ed, X => { Old.Add(X); return false; }); }
            Ed.SetObject(null, null);
            Assert.Empty(TestHelpers.DisposedStillCalled(Old));
        }

        // Rule: a tab strip (as in the colour dialog), a button, a flat button, a player button, a text box and a timeline layer row, once disposed, are off the language and size events.
        [Fact]
        public void DisposedTabButtonAndTextBoxLeaveStaticEvents()
        {
            var Cs = new HCControl[] { new HCTab(), new HCButton(), new FlatButton(), new MovieButton(), new HCTextBox(), new DalraNia.Controls.TimelineLayer(PlayerTests.MakeMovie()) };
            var All = new System.Collections.Generic.List<HCControl>();
            foreach (var C in Cs) { TestHelpers.Find<HCControl>(C, X => { All.Add(X); return false; }); C.Dispose(); }
            Assert.Empty(TestHelpers.DisposedStillCalled(All));
        }

        // Job: a key typed in the box of an empty script (one emptied before) writes a script back onto the object.
        [Fact]
        public void TypingInEmptyScriptBoxWritesScript()
        {
            var M = PlayerTests.MakeMovie();
            M.General = new Script("");
            var Ed = new PropertyEditor { Bounds = new HCRectangle(0, 0, 300, 2000) };
            Ed.SetObject(M, "Movie");
            var Row = TestHelpers.Find<PropertyScript>(Ed, R => R.Name.Value == "~General");
            TestHelpers.Find<HCTextBox>(Row).OnKeyPress(new HCKeyEvent('x'));
            Assert.Equal("x", M.General.Value);
        }

        // Rule: stepping back from a choice row with nothing selected wraps to the last choice.
        [Fact]
        public void ChoicePreviousWithNothingSelectedWrapsToLast()
        {
            var C = new PropertyChoice { Choice = new[] { new LangText("a"), new LangText("b"), new LangText("c") } };
            C.Previous();
            Assert.Equal("c", C.Value);
        }

        // Rule: a new, shorter choice list keeps the value only where the list still has it.
        [Fact]
        public void ChoiceListReplacedKeepsValueOnlyIfListed()
        {
            var C = new PropertyChoice { Choice = new[] { new LangText("a"), new LangText("b"), new LangText("c") } };
            C.Value = "c";
            C.Choice = new[] { new LangText("c"), new LangText("a") };
            Assert.Equal("c", C.Value);
            C.Choice = new[] { new LangText("a") };
            Assert.Null(C.Value);
        }
    }
}
