using System;
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using Xunit;
using Keys = System.Windows.Forms.Keys;

namespace Tests.Base
{
    public class KeyTests
    {
        // Delivers one key as HCBaseForm/HCForm do: held keys in KeyboardInfo, ProcessCmdKey first, else KeyDown and KeyPress.
        static void Press(HCTextBox Box, char Char, Keys Key, params Keys[] Held)
        {
            foreach (var K in Held) KeyboardInfo.AddKey(K);
            KeyboardInfo.AddKey(Key);
            try
            {
                var E = new HCKeyEvent(Char, KeyboardInfo.GetKeys());
                if (!Box.ProcessCmdKey(E.Key))
                {
                    Box.OnKeyDown(E);
                    Box.OnKeyPress(E);
                }
                Box.OnKeyUp(E);
            }
            finally
            {
                KeyboardInfo.ClearKeys();
            }
        }

        static void Type(HCTextBox Box, string Text)
        {
            foreach (char C in Text) Press(Box, C, Keys.A + (char.ToUpper(C) - 'A'));
        }

        // Job: typing, backspace, a Shift selection replaced by a key, then Command+Z / Command+Y.
        [Fact]
        public void TextBox_TypeSelectUndo()
        {
            var Box = new HCTextBox();
            Type(Box, "abc");
            Press(Box, '\u007f', Keys.Back);
            Assert.Equal("ab", Box.Text);
            Press(Box, '\uf702', Keys.Left, Keys.ShiftKey);
            Assert.Equal("b", Box.SelectedText);
            Type(Box, "X");
            Assert.Equal("aX", Box.Text);
            Press(Box, 'z', Keys.Z, Keys.LWin);
            Assert.Equal("ab", Box.Text);
            Press(Box, 'y', Keys.Y, Keys.LWin);
            Assert.Equal("aX", Box.Text);
        }

        // Editing rules: Enter and backspace in multiline, MaxLength, key filters, read-only, select all.
        [Fact]
        public void TextBox_EditingRules()
        {
            var Box = new HCTextBox { Multiline = true };
            Type(Box, "ab");
            Press(Box, '\r', Keys.Return);
            Type(Box, "c");
            Assert.Equal("ab\r\nc", Box.Text);
            Press(Box, '\uf702', Keys.Left);
            Press(Box, '\u007f', Keys.Back);
            Assert.Equal("abc", Box.Text);

            var Single = new HCTextBox { MaxLength = 3 };
            int Entered = 0;
            Single.OnEnterPressed += S => Entered++;
            Type(Single, "abcd");
            Press(Single, '\r', Keys.Return);
            Assert.Equal("abc", Single.Text);
            Assert.Equal(1, Entered);
            Press(Single, 'a', Keys.A, Keys.LWin);
            Type(Single, "z");
            Assert.Equal("z", Single.Text);

            var Number = new HCTextBox { KeyboardType = KeyboardTypes.Number };
            Type(Number, "a");
            Press(Number, '5', Keys.D5);
            Assert.Equal("5", Number.Text);

            var Locked = new HCTextBox { Text = "keep", ReadOnly = true };
            Type(Locked, "x");
            Press(Locked, '\u007f', Keys.Back);
            Assert.Equal("keep", Locked.Text);
        }

        // Job: Command+C in one box and Command+V in another go through HCClipboard; Command+X cuts.
        [Fact]
        public void TextBox_CutCopyPaste()
        {
            var From = new HCTextBox { Text = "hello" };
            var To = new HCTextBox();
            Press(From, 'a', Keys.A, Keys.LWin);
            Press(From, 'c', Keys.C, Keys.LWin);
            Assert.Equal("hello", HCClipboard.GetText());
            Press(To, 'v', Keys.V, Keys.LWin);
            Press(To, 'v', Keys.V, Keys.LWin);
            Assert.Equal("hellohello", To.Text);
            Press(From, 'x', Keys.X, Keys.LWin);
            Assert.Equal("", From.Text);
            Assert.True(HCClipboard.ContainsText());
        }

        // ShortcutKey rules: parsing, order-free equality, modifier aliases, removal and the Is* helpers.
        [Fact]
        public void ShortcutKey_Rules()
        {
            var Save = new ShortcutKey(" control + Shift+s");
            Assert.Equal(new ShortcutKey(Keys.S, Keys.ShiftKey, Keys.LWin), Save);
            Assert.Equal(Save.GetHashCode(), new ShortcutKey(Keys.Shift, Keys.Control, Keys.S).GetHashCode());
            Assert.True(ShortcutKey.ControlC == new ShortcutKey(Keys.ControlKey, Keys.C));
            Assert.True(ShortcutKey.ControlC != new ShortcutKey(Keys.Control, Keys.Shift, Keys.C));
            Assert.True(ShortcutKey.ControlC != ShortcutKey.ControlV);
            Assert.True(Save.Contains(Keys.ControlKey) && Save.Contains("shift") && !Save.Contains(Keys.Alt));
            var Bare = Save.Duplicate();
            Bare.RemoveModifiers();
            Assert.Equal(Keys.S, Bare.GetFirstKey());
            Assert.Equal(3, Save.Key.Length);
            Save.Remove(Keys.Shift);
            Assert.Equal("Control+S", Save.ToString());
            Assert.True(new ShortcutKey(Keys.Back).IsDelete && new ShortcutKey(Keys.ShiftKey, Keys.Tab).IsShiftTab);
            Assert.False(new ShortcutKey(Keys.Shift, Keys.Tab).IsTab);
            Assert.True(new ShortcutKey().IsEmpty && new ShortcutKey() == new ShortcutKey(new Keys[0]));
            Assert.Equal(Keys.None, new ShortcutKey().GetFirstKey());
            Assert.Throws<ArgumentException>(() => new ShortcutKey("Control+Nope"));
        }

        // Job: a menu list emptied and refilled with fewer items while its last item was selected, then the Up key.
        [Fact]
        public void MenuList_RefilledWithFewerItems_UpKeySelectsLastItem()
        {
            var L = new HCMenuList();
            for (int i = 0; i < 5; i++) L.AddItem(new HCMenuItem("Item" + i, "Id" + i, null, null));
            L.CurrentSelected = 4;
            L.Clear();
            for (int i = 0; i < 2; i++) L.AddItem(new HCMenuItem("Item" + i, "Id" + i, null, null));
            Assert.True(L.ProcessCmdKey(new ShortcutKey(Keys.Up)));
            Assert.Equal(1, L.CurrentSelected);
        }

        /// <summary>A list that wraps: 200 high at 100 or more wide, 300 high when narrower.</summary>
        class WrappingList : HCControl, IPopupControlList
        {
            public int GetPreferredHeight(int NewWidth) { return NewWidth >= 100 ? 200 : 300; }
            public HCRectangle GetSelectionBox() { return new HCRectangle(0, 0, 10, 10); }
            public event VObject OnSelectionChanged { add { } remove { } }
            public event VString OnSelect { add { } remove { } }
        }

        // Job: a popup list taller than its holder, which wraps taller beside the scroll bar, scrolled to the end shows its bottom.
        [Fact]
        public void PopupHolder_ListWrappingBesideScrollBar_ScrollsToItsBottom()
        {
            var H = new HCPopupControlHolder();
            H.Bounds = new HCRectangle(0, 0, 100, 100);
            var L = new WrappingList();
            H.Control = L;
            var S = (ScrollPlus)H.Controls[0];
            S.Value = 1000;
            Assert.Equal(300, L.Height);
            Assert.Equal(H.Height - L.Height, L.Top);
        }

        // Rule: a form made resizable through AllowResize can be maximized.
        [Fact]
        public void BaseForm_AllowResizeOn_CanMaximize()
        {
            var F = new HCBaseForm(false, false);
            F.AllowResize = true;
            F.SetMaximize(true);
            Assert.True(F.IsMaximized);
        }

        // Rule: SetMaximize(true) on a maximized form leaves it maximized.
        [Fact]
        public void BaseForm_MaximizedTwice_StaysMaximized()
        {
            var F = new HCBaseForm(true, false);
            F.SetMaximize(true);
            F.SetMaximize(true);
            Assert.True(F.IsMaximized);
        }
    }
}
