using System.Linq;
using DalraNia.Controls;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using Xunit;
using static Tests.TestHelpers;
using Keys = System.Windows.Forms.Keys;

namespace Tests.Editing
{
    /// <summary>
    /// Edit, View and Library menu jobs on stage items, through the ids the menus hand on: first to the
    /// focused stage (MovieEditor.RunShortcut, as MenuBar.RunStandardId does), else to the movie tab's OnToolBarSelect.
    /// </summary>
    public class StageMenuTests
    {
        static StageMenuTests() { DrarevexSettings.Language = LanguageNames.USEnglish; }

        static MovieEditor Stage(AnimatorTab T) { return Find<MovieEditor>(T); }

        /// <summary>A movie tab whose first layer holds three image sprites of growing size, left to right.</summary>
        static AnimatorTab Tab(out Frame[] Fs)
        {
            var T = new AnimatorTab();
            T.NewMovie();
            T.Movie.Library.AddImage("Red", new HCImage(20, 20), null);
            var L = T.Movie.CurrentScene[0];
            Fs = new Frame[3];
            for (int i = 0; i < 3; i++)
            {
                var S = new Sprite(L) { ItemName = "Red" };
                Fs[i] = new Frame(S) { Time = 0, X = 100 + 100 * i, Y = 80 + 30 * i, ZoomX = 1 + i * 0.5, ZoomY = 1, Visible = true };
                S.AddFrame(Fs[i]);
                L.AddSprite(S);
            }
            return T;
        }

        // Job: Edit > Duplicate copies the selected item on top and selects the copy; Undo takes it away, Redo brings it back.
        [Fact]
        public void DuplicateIsUndoneAndRedone()
        {
            Frame[] Fs;
            var T = Tab(out Fs);
            var LC = LocalChange.Get(T.Movie);
            var L = T.Movie.CurrentScene[0];
            LC.SelectedFrame = Fs[1];
            Assert.True(Stage(T).RunShortcut("Duplicate"));
            Assert.Equal(4, L.Count);
            Assert.NotSame(Fs[1], LC.SelectedFrame);
            Assert.Equal(200, LC.SelectedFrame.X);
            T.OnToolBarSelect(null, "Undo");
            Assert.Equal(3, L.Count);
            T.OnToolBarSelect(null, "Redo");
            Assert.Equal(4, L.Count);
        }

        // Job: Edit > Delete removes the selected item's frame from the stage; Undo puts it back.
        [Fact]
        public void DeleteIsUndone()
        {
            Frame[] Fs;
            var T = Tab(out Fs);
            LocalChange.Get(T.Movie).SelectedFrame = Fs[2];
            Stage(T).RunShortcut("Delete");
            Assert.Equal(0, Fs[2].Parent.Count);
            Assert.Null(LocalChange.Get(T.Movie).SelectedFrame);
            T.OnToolBarSelect(null, "Undo");
            Assert.Same(Fs[2], Fs[2].Parent[0]);
        }

        // Job: Edit > Rename on the focused library item opens its name box; the typed name renames the item and the
        // sprites using it; Undo brings the old name back.
        [Fact]
        public void RenameLibraryItemIsUndone()
        {
            Frame[] Fs;
            var T = Tab(out Fs);
            GlobalChange.ChangeItem("Library");
            var N = Find<NestItem>(Find<LibraryViewer>(T), I => I.Object == T.Movie.Library["Red"]);
            Assert.True(N.RunShortcut("Rename"));
            Find<HCTextBox>(N).Text = "Square";
            N.EndRename();
            Assert.Equal("Square", Fs[0].Parent.ItemName);
            T.OnToolBarSelect(null, "Undo");
            Assert.Equal("Red", Fs[0].Parent.ItemName);
        }

        // Job: Edit > Select All selects every item shown at the current time; Select None clears the selection.
        [Fact]
        public void SelectAllAndSelectNone()
        {
            Frame[] Fs;
            var T = Tab(out Fs);
            T.OnToolBarSelect(null, "SelectAll");
            Assert.Equal(3, LocalChange.Get(T.Movie).SelectedFrameCount);
            T.OnToolBarSelect(null, "SelectNone");
            Assert.Null(LocalChange.Get(T.Movie).SelectedFrame);
        }

        // Job: Edit > Resize and Rotate step the selected item by one pixel and one degree.
        [Fact]
        public void ResizeAndRotateStepTheSelectedItem()
        {
            Frame[] Fs;
            var T = Tab(out Fs);
            var E = Stage(T);
            LocalChange.Get(T.Movie).SelectedFrame = Fs[0];
            E.RunShortcut("IncreaseWidth");
            E.RunShortcut("DecreaseHeight");
            E.RunShortcut("RotateAnticlockwise");
            Assert.Equal(1.01, Fs[0].ZoomX, 6);
            Assert.Equal(0.99, Fs[0].ZoomY, 6);
            Assert.Equal(359, Fs[0].Angle, 6);
        }

        // Job: Edit > Align > Align Lefts lines the other selected items up with the main one's left edge; Undo puts them back.
        [Fact]
        public void AlignLeftsIsUndone()
        {
            Frame[] Fs;
            var T = Tab(out Fs);
            var LC = LocalChange.Get(T.Movie);
            LC.SelectedFrame = Fs[2];
            LC.SelectFrame(Fs[1]);
            LC.SelectFrame(Fs[0]);
            T.OnToolBarSelect(null, "AlignLefts");
            Assert.Equal(new double[] { 100, 125, 150 }, Fs.Select(F => F.X));
            T.OnToolBarSelect(null, "Undo");
            Assert.Equal(new double[] { 100, 200, 300 }, Fs.Select(F => F.X));
        }

        // Job: View menu - Zoom In / Zoom Out step the stage by 10%; Timeline Forward / Backward / End / Start move the playhead.
        [Fact]
        public void ViewMenuZoomsStageAndMovesPlayhead()
        {
            Frame[] Fs;
            var T = Tab(out Fs);
            Fs[0].Parent.AddFrame(new Frame(Fs[0].Parent) { Time = 7, X = 1, Y = 1, Visible = true });
            var E = Stage(T);
            int Z = E.Zoom;
            T.OnToolBarSelect(null, "ZoomPlus");
            Assert.Equal(Z + 10, E.Zoom);
            T.OnToolBarSelect(null, "ZoomMinus");
            Assert.Equal(Z, E.Zoom);
            var LC = LocalChange.Get(T.Movie);
            T.OnToolBarSelect(null, "TimelineForward");
            T.OnToolBarSelect(null, "TimelineForward");
            T.OnToolBarSelect(null, "TimelineBackward");
            Assert.Equal(1, LC.Time);
            T.OnToolBarSelect(null, "TimelineEnd");
            Assert.Equal(7, LC.Time);
            T.OnToolBarSelect(null, "TimelineStart");
            Assert.Equal(0, LC.Time);
        }

        // Job: Library menu - every item that needs no file or dialog adds one library item (Add Layer adds a layer).
        [Fact]
        public void LibraryMenuItemsEachAddOneItem()
        {
            var T = new AnimatorTab();
            var Lib = T.Movie.Library;
            foreach (var Id in new[] { "Drawing", "AddText", "AddRectangle", "AddRoundRectangle", "AddLine", "AddCircle", "AddTriangle", "AddRightTriangle", "AddStar", "AddSegment", "AddDonut", "AddDonutSegment", "AddArrow", "AddPlus", "AddDiamond", "AddRegularShape", "AddRegularBorder", "AddStamp", "AddTear", "AddTimeline", "AddButton", "AddToggleButton", "AddHotSpot", "AddLink", "AddTextBox", "AddInputText", "AddInputMultilineText", "AddInputPassword", "AddInputSelect", "AddInputCheckbox", "AddInputOption", "AddInputHidden", "AddImageSequence", "AddImageViewer", "AddImageGrid", "AddSoundLink", "AddYouTube", "AddVimeo", "AddVideo", "AddPage", "AddHTML", "ScriptFile", "CSSFile", "XMLFile" })
            {
                int N = Lib.Count;
                T.OnToolBarSelect(null, Id);
                Assert.True(N + 1 == Lib.Count, Id);
            }
            int Layers = T.Movie.CurrentScene.LayerCount;
            T.OnToolBarSelect(null, "AddLayer");
            Assert.Equal(Layers + 1, T.Movie.CurrentScene.LayerCount);
        }

        // Job: a library item (a downloaded clip-art image) dragged onto the stage becomes a selected sprite there.
        [Fact]
        public void LibraryItemDroppedOnStageBecomesSprite()
        {
            var T = new AnimatorTab();
            var E = Stage(T);
            var Item = T.Movie.Library.AddImage("star", new HCImage(48, 48), null);
            SystemInformation.CursorPosition = E.PointToScreen(new HCPoint(E.Width / 2, E.Height / 2));
            var D = new HCDragEvent(new NamedObject("star", Item), DragDropEffects.Copy);
            E.OnDragEnter(D);
            E.OnDragDrop(D);
            var F = LocalChange.Get(T.Movie).SelectedFrame;
            Assert.Equal("star", F.Parent.ItemName);
            Assert.InRange(F.X, T.Movie.Width / 2 - 1, T.Movie.Width / 2 + 1);
        }

        // Edit > Move and Resize show the Left arrow key as a left-pointing mark and the Right key as a right-pointing one.
        [Fact]
        public void LeftAndRightKeysPointTheirWay()
        {
            foreach (var K in new[] { Keys.Left, Keys.Right })
            {
                var I = new HCImage(20, 20);
                var G = HCGraphics.FromImage(I);
                G.Clear(HCColors.White);
                ShortcutArt.Draw(G, new ShortcutKey(K), new HCRectangle(0, 0, 20, 20), new HCBrush(HCColors.Black), new HCBrush(HCColors.White));
                G.Dispose();
                int Left = 0, Right = 0;
                for (int y = 0; y < 20; y++) { Left += 255 - I.GetColor(1, y).R; Right += 255 - I.GetColor(18, y).R; }
                Assert.True(K == Keys.Left ? Left > Right : Right > Left, K.ToString());
            }
        }
    }
}
