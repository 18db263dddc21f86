/*
 * Implements a text box control that draws itself. It stores the text as a list of lines, a caret
 * given as a line and column, and a selection anchor stored as a flat offset in which every line
 * break counts as two characters, matching the "\r\n" joins produced by Text. Keyboard, mouse and
 * menu handlers either move the caret or edit through AddChar, AddText, AddEnter and GoDelete;
 * some edits rebuild all lines with SetText (which also reruns the optional syntax parse) and
 * others change MyLines in place. OnRender and FindPosition use the same scrolling arithmetic, so
 * whichever runs updates StartLine and StartLeft to keep the caret line visible. Edits set
 * AddedText, and the next navigation, mouse or menu action calls AddHistory, so a run of typing is
 * recorded as one undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLia.Utilities;
using PeldeLia.Menus;
using Keys = System.Windows.Forms.Keys;

namespace PeldeLia
{
    /// <summary>
    /// Implements IKeyControl through AllowedKeyTypes and RunShortcut, and gets focus, mouse, key
    /// and render callbacks from HCControl overrides. The blink timer, the cached character widths
    /// and the popup menu are per-instance state; the two lookup tables from menu or shortcut id to
    /// switch index are static and built lazily.
    /// </summary>
    public class HCTextBox : HCControl, IKeyControl
    {
        /// <summary>
        /// Raised after edits made by AddChar, AddText, AddEnter and GoDelete, and after the clear
        /// button empties the box. It is not raised by the Text setter or by Undo and Redo.
        /// </summary>
        public event VObject TextChanged;
        /// <summary>
        /// Raised from OnKeyUp when Return is released, whatever ReadOnly or Multiline are set to.
        /// </summary>
        public event VObject OnEnterPressed;
        /// <summary>
        /// Raised from OnKeyUp when Escape is released, whatever ReadOnly is set to.
        /// </summary>
        public event VObject OnEscapePressed;
        /// <summary>
        /// Called with 1 when GoUp is asked to move above the first line and with -1 when GoDown is
        /// asked to move below the last line, so the owner can react to movement past either edge.
        /// </summary>
        public event VObjectInt OnUpDown;
        /// <summary>
        /// Receives the character code of every OnKeyPress, including presses refused by ReadOnly
        /// or AllowKey. ProcessCmdKey also sends it (int)Keys.Return and (int)Keys.Escape.
        /// </summary>
        public event VObjectInt OnKeyPressed;

        /// <summary>
        /// Text split at line breaks, with the break characters removed. SetText always leaves at
        /// least one entry (an empty string gives one empty line), and the constructor calls it
        /// through Text, so code that indexes MyLines[SelectLine] or MyLines[Count - 1] relies on
        /// this.
        /// </summary>
        List<StringPlus> MyLines = new List<StringPlus>();
        KeyboardTypes MyKeyboardType = KeyboardTypes.Text;
        /// <summary>
        /// -1 means no limit. Otherwise SetText truncates the whole text to this length, and
        /// AddChar and AddEnter refuse to add once the length is reached.
        /// </summary>
        int MyMaxLength = -1;
        bool MyShowNumbers = false;
        /// <summary>
        /// Base left inset for text. PaddingLeft adds the line-number gutter to it, and Customize
        /// sets it to the border width plus 2.
        /// </summary>
        int MyPaddingLeft = 2;
        /// <summary>
        /// Top inset for multiline text and right-hand margin for horizontal scrolling. Customize
        /// sets it to the border width plus 2.
        /// </summary>
        int Padding = 2;
        /// <summary>
        /// True from a mouse-down on the scrollbar strip until mouse-up. While set, OnMouseMove
        /// scrolls instead of selecting.
        /// </summary>
        bool ScrollGrabbed;

        bool MyMultiline = false;
        bool MyPassword = false;
        /// <summary>
        /// True from a mouse-down in the text until mouse-up. While set, OnMouseMove drags the
        /// caret end of the selection.
        /// </summary>
        bool Grabbed = false;
        bool MyReadOnly = false;
        /// <summary>
        /// MyOverClear tracks the pointer over the clear button and MyPressedClear a press that
        /// started on it. The text is cleared only when both are still set at mouse-up.
        /// </summary>
        bool MyOverClear = false;
        bool MyPressedClear = false;

        HCFont MyFont;
        char MyPasswordChar = '•';
        /// <summary>
        /// Caret column within MyLines[SelectLine]. It is written through SelectPos, which clamps
        /// at zero; GoLeft writes it directly so that it can briefly reach -1.
        /// </summary>
        int MySelectPos = 0;
        /// <summary>
        /// Index into MyLines of the caret line. It doubles as the line where the selection ends.
        /// </summary>
        int SelectLine = 0;
        /// <summary>
        /// Index of the first line shown when multiline content is taller than the control.
        /// OnRender and FindPosition recompute it to keep SelectLine on screen.
        /// </summary>
        int StartLine = 0;
        /// <summary>
        /// X coordinate where every line starts. It becomes negative when the caret line is wider
        /// than the control, so text scrolls left.
        /// </summary>
        int StartLeft = 0;
        /// <summary>
        /// Selection anchor as a flat offset (see GetPos). The selection runs between this and the
        /// caret offset, in either order; when both are equal nothing is selected.
        /// </summary>
        int MySelectionStart = 0;
        /// <summary>
        /// Exists only while focused. Its ticks advance MyCarotTime and repaint CarotBox to make
        /// the caret blink.
        /// </summary>
        HCSafeTimer MyTimer;
        /// <summary>
        /// Caret rectangle saved during rendering. VTick repaints only this area, and the Apps and
        /// Menu keys open the popup menu at it.
        /// </summary>
        HCRectangle CarotBox;
        
        /// <summary>
        /// Width of the left margin. When line numbers are shown it widens in steps with the number
        /// of digits in the line count. Example: with MyPaddingLeft 2, Art.TextHeight 20 and 50
        /// lines the result is 2 + 10 + (int)(20 * 1.2) = 36.
        /// </summary>
        int PaddingLeft
        {
            get
            {
                if (this.ShowNumbers)
                {

                    if ((this.MyLines.Count < 10))
                    {
                        return (this.MyPaddingLeft + 10 + (int)(Art.TextHeight * 0.6f));
                    }
                    else if ((this.MyLines.Count < 100))
                    {
                        return (this.MyPaddingLeft + 10 + (int)(Art.TextHeight * 1.2f));
                    }
                    else if ((this.MyLines.Count < 1000))
                    {
                        return (this.MyPaddingLeft + 10 + (int)(Art.TextHeight * 1.8f));
                    }
                    else
                    {
                        return (this.MyPaddingLeft + 10 + (int)(Art.TextHeight * 2.4f));
                    }
                }
                else
                {
                    return this.MyPaddingLeft;
                }
            }
        }

        /// <summary>
        /// True while the pointer is over the control. It selects the hover brushes and border and,
        /// with AllowClear, shows the clear button.
        /// </summary>
        bool MyOver = false;
        bool MyAllowTab = false;

        bool MyAllowClear = false;
        /// <summary>
        /// Set by Customize, CustomizeOver and CustomizeFocus. OnRender uses the matching custom
        /// brushes and pens only when the flag is set, and otherwise draws with ArtColors.
        /// </summary>
        bool MyCustom = false;
        bool MyCustomOver = false;
        bool MyCustomFocus = false;

        HCBrush CBackBrush;
        HCBrush CFontBrush;
        BorderTypes CBorderType;
        int CBorderWidth = 1;
        HCPen CBorderPen;

        HCFont MyCustomFont;

        HCBrush COverBackBrush;
        HCBrush COverFontBrush;
        HCPen COverBorderPen;

        HCBrush CFocusBackBrush;
        HCBrush CFocusFontBrush;
        HCPen CFocusBorderPen;

        /// <summary>
        /// Undo list. HistoryIndex counts the entries in use, so the entry at HistoryIndex - 1 is
        /// the current state and any entries after it can be redone.
        /// </summary>
        TextHistory MyHistory = new TextHistory();

        /// <summary>
        /// Turns on clipping and the I-beam cursor, sizes the font and height from Art, and sets
        /// Text to empty so that MyLines gets its first line and the history its first entry.
        /// </summary>
        public HCTextBox()
            : base()
        {
            this.ClipBounds = true;

            MyFont = Art.GetFont(Art.TextItemHeight * .5f);

            this.Selectable = true;
            this.Cursor = HCCursor.IBeam;
            this.Text = string.Empty;
            this.Height = Art.TextItemHeight + 4;
            // The order of these seven items matters: UpdateMenu refers to them by position 0 to
            // 6, and OnMenuPress maps their ids to the same numbers through ChoiceKeys.
            MyMenu.AddItem(new HCMenuItem("~Cut", "Cut", ImageManager.Get("Cut"),
                new VObjectString(this.OnMenuPress), new ShortcutKey(Keys.Control, Keys.X)));
            MyMenu.AddItem(new HCMenuItem("~Copy", "Copy", ImageManager.Get("Copy"),
                new VObjectString(this.OnMenuPress), new ShortcutKey(Keys.Control, Keys.C)));
            MyMenu.AddItem(new HCMenuItem("~Paste", "Paste", ImageManager.Get("Paste"),
                new VObjectString(this.OnMenuPress), new ShortcutKey(Keys.Control, Keys.V)));
            MyMenu.AddItem(new HCMenuItem("~Undo", "Undo", ImageManager.Get("Undo"),
                new VObjectString(this.OnMenuPress), new ShortcutKey(Keys.Control, Keys.Z)));
            MyMenu.AddItem(new HCMenuItem("~Redo", "Redo", ImageManager.Get("Redo"),
                new VObjectString(this.OnMenuPress), new ShortcutKey(Keys.Control, Keys.Y), new ShortcutKey(Keys.LWin, Keys.Shift, Keys.Z)));
            MyMenu.AddItem(new HCMenuItem("~SelectAll", "SelectAll", null,
                new VObjectString(this.OnMenuPress), new ShortcutKey(Keys.Control, Keys.A)));
            MyMenu.AddItem(new HCMenuItem("~SelectNone", "SelectNone", null,
                new VObjectString(this.OnMenuPress), new ShortcutKey(Keys.Control, Keys.B)));


            // Keeps MyFont in step with interface scaling. Dispose removes the handler; a newly
            // built delegate for the same method and target removes the existing one.
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        public bool ShowNumbers
        {
            get
            {
                return this.MyShowNumbers;
            }
            set
            {
                this.MyShowNumbers = value;
            }
        }

        /// <summary>
        /// Replacing the history first records the current state in the old one. If the new history
        /// is empty, it is given the current state as its first entry, so Undo has a baseline.
        /// </summary>
        public TextHistory History
        {
            get
            {
                return this.MyHistory;
            }
            set
            {
                if (this.MyHistory != value)
                {
                    AddHistory();
                    MyHistory = value;

                    // On an empty history AddHistory always records, because its early return
                    // needs Count > 1.
                    if (this.MyHistory.Count == 0)
                    {
                        AddHistory();
                    }
                }
            }
        }


        /// <summary>
        /// Clamps negatives to zero. Code that must see -1 to detect stepping past a line start has
        /// to use MySelectPos instead.
        /// </summary>
        int SelectPos
        {
            get
            {
                return this.MySelectPos;
            }
            set
            {
                this.MySelectPos = value;
                if (this.MySelectPos < 0)
                {
                    this.MySelectPos = 0;
                }
            }
        }

        /// <summary>
        /// The custom font wins once FontName or FontSize has created it; MyFont is the
        /// size-derived default.
        /// </summary>
        private HCFont GetFont()
        {
            if (this.MyCustomFont == null)
            {
                return this.MyFont;
            }
            else
            {
                return this.MyCustomFont;
            }
        }

        /// <summary>
        /// Line pitch is 1.3 times the font size, truncated. Example: size 10 gives 13 pixels.
        /// Scrolling, hit-testing and the scrollbar all use this value.
        /// </summary>
        private int GetLineHeight()
        {
            if (this.MyCustomFont == null)
            {
                return (int)(this.MyFont.Size * 1.3);
            }
            else
            {
                return (int)(this.MyCustomFont.Size * 1.3);
            }
        }

        public string FontName
        {
            get
            {
                return this.MyFont.Name;
            }
            // The first change copies MyFont into MyCustomFont, so from then on the custom font is
            // used. The getter still reports MyFont.
            set
            {
                if (MyCustomFont == null)
                {
                    this.MyCustomFont = MyFont.Duplicate();
                }

                if (this.MyCustomFont.Name != value)
                {
                    this.MyCustomFont.Name = value;
                    // Cached widths belong to the old font, so they are dropped whenever the face
                    // or size really changes.
                    MyCharWidths.Clear();
                }
            }
        }

        public double FontSize
        {
            get
            {
                return this.MyFont.Size;
            }
            set
            {
                if (MyCustomFont == null)
                {
                    this.MyCustomFont = MyFont.Duplicate();
                }

                if (this.MyCustomFont.Size != value)
                {
                    this.MyCustomFont.Size = value;
                    MyCharWidths.Clear();
                }
            }
        }

        /// <summary>
        /// Chooses the CodeParser routine that Parse runs after each edit. DrawString colours
        /// characters by the CharPlus.Type it sets; None leaves all text in the normal brush.
        /// </summary>
        TextBoxParseTypes MyParseType = TextBoxParseTypes.None;

        public TextBoxParseTypes ParseType
        {
            get
            {
                return MyParseType;
            }
            set
            {
                this.MyParseType = value;
            }

        }

        /// <summary>
        /// Switches to custom colours and a custom border. The padding grows with the border width
        /// so text clears the border. Example: width 3 gives Padding and MyPaddingLeft of 5.
        /// </summary>
        public void Customize( HCColor NewBackColor, HCColor NewFontColor, 
                                BorderTypes NewBorderType, HCColor NewBorderColor, int NewBorderWidth)
        {
            this.MyCustom = true;
            this.CBackBrush = new HCBrush(NewBackColor);
            this.CFontBrush = new HCBrush(NewFontColor);
            this.CBorderType = NewBorderType;
            this.CBorderWidth = NewBorderWidth;
            Padding = NewBorderWidth + 2;
            MyPaddingLeft = NewBorderWidth + 2;

            this.CBorderPen = new HCPen(NewBorderColor, NewBorderWidth);
            this.CBorderPen.DashStyle = NewBorderType;
        }

        /// <summary>
        /// Hover look. The pen takes CBorderWidth and CBorderType from the last Customize call, or
        /// the defaults if Customize has not run, so Customize is normally called first.
        /// </summary>
        public void CustomizeOver( HCColor NewBackColor, HCColor NewFontColor, HCColor NewBorderColor)
        {
            this.MyCustomOver = true;
            this.COverBackBrush = new HCBrush(NewBackColor);
            this.COverFontBrush = new HCBrush(NewFontColor);
            this.COverBorderPen = new HCPen(NewBorderColor, this.CBorderWidth);
            this.COverBorderPen.DashStyle = this.CBorderType;
        }

        /// <summary>
        /// Focused look. Like CustomizeOver, it borrows width and dash style from Customize.
        /// OnRender draws it only while both MyCustom and MyCustomFocus are set.
        /// </summary>
        public void CustomizeFocus( HCColor NewBackColor, HCColor NewFontColor, HCColor NewBorderColor)
        {
            this.MyCustomFocus = true;
            this.CFocusBackBrush = new HCBrush(NewBackColor);
            this.CFocusFontBrush = new HCBrush(NewFontColor);
            this.CFocusBorderPen = new HCPen(NewBorderColor, this.CBorderWidth);
            this.CFocusBorderPen.DashStyle = this.CBorderType;
        }

        /// <summary>
        /// Recomputed by CheckShowScrollbar. OnMouseDown reads it to decide whether a click on the
        /// right edge scrolls, and OnRender reads it to draw the thumb.
        /// </summary>
        bool ShowScrollbar = false;

        /// <summary>
        /// Shows the scrollbar only for an enabled, visible multiline box that is focused or has
        /// the point (X, Y) inside it, and picks the cursor. Callers pass -1,-1 to mean no pointer
        /// position.
        /// </summary>
        void CheckShowScrollbar( int X, int Y)
        {
            ShowScrollbar = false;
            if (MyMultiline && this.Enabled && this.Visible)
            {
                if (this.Focused || (X >= 0 && Y >= 0 && X < Width && Y < Height))
                {
                    ShowScrollbar = true;
                }
            }


            if (ShowScrollbar)
            {
                // The scrollbar strip is half the system scrollbar width plus 3 pixels at the
                // right edge. Example: a system width of 17 gives 8 by integer division, so the
                // strip starts at Width - 11.
                if (X >= this.Width - 3 - (SystemInformation.VerticalScrollBarWidth / 2))
                {
                    int LineHeight = GetLineHeight();
                    // Over the strip, the bar stays only if the lines overflow the inner height;
                    // otherwise it is hidden and the I-beam cursor returns.
                    if (LineHeight * MyLines.Count > this.Height - 4)
                    {
                        this.Cursor = HCCursor.Hand;
                    }
                    else
                    {
                        ShowScrollbar = false;
                        this.Cursor = HCCursor.IBeam;
                    }
                }
                else
                {
                    this.Cursor = HCCursor.IBeam;
                }
            }
            else
            {
                this.Cursor = HCCursor.IBeam;
            }
        }

        public bool AllowClear
        {
            get
            {
                return this.MyAllowClear;
            }
            set
            {
                this.MyAllowClear = value;
            }
        }

        /// <summary>
        /// Rebuilds the default font for the new interface size and drops the width cache. A custom
        /// font set through FontName or FontSize is kept as it is.
        /// </summary>
        void Art_OnInterfaceSizeChanged()
        {
            MyFont = Art.GetFont(Art.TextItemHeight * .5f);
            MyCharWidths.Clear();
        }

        /// <summary>
        /// Context menu shared by right-click, the Apps and Menu keys and OnMenuPress. Its items
        /// are addressed by index.
        /// </summary>
        PopupMenu MyMenu = new PopupMenu();

        /// <summary>
        /// Refreshes item visibility just before the menu opens. Indices follow the constructor
        /// order: Cut, Copy, Paste, Undo, Redo, Select All, Select None.
        /// </summary>
        void UpdateMenu()
        {
            // Records pending typing first, so the Undo and Redo checks below see the current
            // state as a history entry.
            AddHistory();

            var SelectedText = this.SelectedText;

            MyMenu[0].Visible = (!ReadOnly) && (!string.IsNullOrEmpty(SelectedText));
            MyMenu[1].Visible = !string.IsNullOrEmpty(SelectedText);

            bool ContainsText = false;

            ContainsText = HCClipboard.ContainsText();

            MyMenu[2].Visible = (!ReadOnly) && ContainsText;
            // Undo needs an entry before the current one (HistoryIndex > 1). Redo needs entries
            // after it (HistoryIndex < Count).
            MyMenu[3].Visible = (!ReadOnly) && (MyHistory.HistoryIndex > 1);
            MyMenu[4].Visible = (!ReadOnly) && (MyHistory.HistoryIndex < MyHistory.Count);
            MyMenu[5].Visible = (this.MyLines.Count > 1) || !string.IsNullOrEmpty(this.Text);
            MyMenu[6].Visible = !string.IsNullOrEmpty(SelectedText);
        }

        /// <summary>
        /// Lazily filled, static map from menu id to switch index, shared by all text boxes.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, int> ChoiceKeys;

        /// <summary>
        /// Runs the chosen menu command. Cut in a read-only box still copies but leaves the text,
        /// and Paste, Undo and Redo do nothing when ReadOnly.
        /// </summary>
        void OnMenuPress(object Sender, string NewId)
        {
            string SelectedText = null;

            if (NewId != null)
            {
                // Built on first use; later calls reuse the same static table.
                if (ChoiceKeys == null)
                {
                    ChoiceKeys = new Dictionary<string, int>(7);
                    ChoiceKeys.Add("Cut", 0);
                    ChoiceKeys.Add("Copy", 1);
                    ChoiceKeys.Add("Paste", 2);
                    ChoiceKeys.Add("Undo", 3);
                    ChoiceKeys.Add("Redo", 4);
                    ChoiceKeys.Add("SelectAll", 5);
                    ChoiceKeys.Add("SelectNone", 6);
                }

                int Index;
                if (ChoiceKeys.TryGetValue(NewId, out Index))
                {
                    //Cut, Copy, Paste, Undo, Redo, Select All, Select None)
                    switch (Index)
                    {
                        case 0:		//Cut
                            SelectedText = this.SelectedText;

                            if (!string.IsNullOrEmpty(SelectedText))
                            {
                                HCClipboard.SetText(SelectedText);
                                // AddText with an empty string replaces the selection with
                                // nothing, which removes the cut text and moves the caret to where
                                // it began.
                                if (!this.ReadOnly)
                                {
                                    this.AddText(string.Empty);
                                    this.Invalidate();
                                }
                            }
                            break;
                        case 1:		//Copy
                            SelectedText = this.SelectedText;

                            if (!string.IsNullOrEmpty(SelectedText))
                            {
                                HCClipboard.SetText(SelectedText);
                            }
                            break;
                        case 2:		//Paste
                            if ((!this.ReadOnly) && HCClipboard.ContainsText())
                            {
                                AddText(HCClipboard.GetText());
                                this.Invalidate();
                            }
                            break;
                        case 3:		//Undo
                            if (!this.ReadOnly)
                            {
                                this.Undo();
                                this.Invalidate();
                            }
                            break;
                        case 4:		//Redo
                            if (!this.ReadOnly)
                            {
                                this.Redo();
                                this.Invalidate();
                            }
                            break;
                        case 5:		//SelectAll
                            this.SelectAll();
                            break;
                        case 6:
                            this.SelectNone();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the anchor at offset 0 and the caret at the end of the last line, so the selection
        /// covers all text.
        /// </summary>
        public void SelectAll()
        {
            this.MySelectionStart = 0;
            this.SelectLine = MyLines.Count - 1;
            this.SelectPos = MyLines[SelectLine].Length;
            this.Invalidate();
        }

        /// <summary>
        /// Collapses the selection by moving the anchor onto the caret; the caret does not move.
        /// </summary>
        public void SelectNone()
        {
            this.MySelectionStart = GetPos(SelectPos, SelectLine);
            this.Invalidate();
        }

        /// <summary>
        /// The finalizer disposes only the blink timer; brushes, pens and the event handler are
        /// released by Dispose.
        /// </summary>
        ~HCTextBox()
        {
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }

        /// <summary>
        /// Stops the blink timer, disposes any custom brushes and pens created by the Customize
        /// methods, and removes the interface-size handler before base disposal.
        /// </summary>
        public override void Dispose()
        {
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }

            if (CBackBrush != null) CBackBrush.Dispose();
            if (CFontBrush != null) CFontBrush.Dispose();
            if (CBorderPen != null) CBorderPen.Dispose();

            if (COverBackBrush != null) COverBackBrush.Dispose();
            if (COverFontBrush != null) COverFontBrush.Dispose();
            if (COverBorderPen != null) COverBorderPen.Dispose();

            if (CFocusBackBrush != null) CFocusBackBrush.Dispose();
            if (CFocusFontBrush != null) CFocusFontBrush.Dispose();
            if (CFocusBorderPen != null) CFocusBorderPen.Dispose();

            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }

		public bool AllowTab
		{
			get
			{
				return MyAllowTab;
			}
			set
			{
				this.MyAllowTab = value;
			}
		}

		/// <summary>
		/// The getter returns the anchor offset. The setter clamps the anchor to 0 up to
		/// Text.Length, where each line break counts as two characters, and leaves the caret where
		/// it is.
		/// </summary>
		public int SelectionStart
		{
            get
            {
                return this.MySelectionStart;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                else
                {
                    // Text is rebuilt from all lines on every read, so the clamp costs one full
                    // join of the text.
                    string Temp = this.Text;

                    if (value > Temp.Length)
                    {
                        value = Temp.Length;
                    }
                }

                this.MySelectionStart = value;
                this.Invalidate();
            }
		}

        /// <summary>
        /// Makes the caret line the first visible line. Rendering keeps it unless the caret would
        /// then be off screen.
        /// </summary>
        public void MoveSelectionToTop()
        {
            this.StartLine = this.SelectLine;

            this.Invalidate();
        }

		/// <summary>
		/// Caret offset minus anchor offset, so the value is negative when the caret is before the
		/// anchor. Setting it moves the caret to anchor plus value, clamped to the text, and keeps
		/// the anchor.
		/// </summary>
		public int SelectionLength
		{
			get
			{
                return GetPos(this.SelectPos, this.SelectLine) - this.MySelectionStart;
			}
			set
			{
                int End = MySelectionStart + value;
                if (End < 0)
                {
                    End = 0;
                }
                else
                {
                    string Temp = this.Text;

                    if (End > Temp.Length)
                    {
                        End = Temp.Length;
                    }
                }

                // SetPos turns the flat offset back into SelectLine and SelectPos.
                SetPos(End);
			}
		}

        /// <summary>
        /// Caches the measured size of each grapheme cluster for the current font. It is cleared on
        /// any font change, because sizes depend on the font.
        /// </summary>
        Dictionary<string, HCSizeD> MyCharWidths = new Dictionary<string, HCSizeD>();

        /// <summary>
        /// Measures one grapheme cluster and caches it. A cluster that measures zero wide gets 35%
        /// of the width of "A" so the caret still moves, and a tab is given a fixed width of
        /// Art.TextItemHeight.
        /// </summary>
        private HCSizeD MeasureChar(HCGraphics Canvas, string C)
        {
            if (string.IsNullOrEmpty(C))
            {
                return new HCSizeD(0, 0);
            }

            if (MyCharWidths.ContainsKey(C))
            {
                return MyCharWidths[C];
            }
            else
            {
                HCSizeD Size = Canvas.MeasureString(C, GetFont(), 1000, Art.SFormat);
                if (Size.Width == 0)
                {
                    Size = Canvas.MeasureString("A", GetFont(), 1000, Art.SFormat);
                    Size.Width = Size.Width * 0.35f;
                }

                // The tab rule runs after the zero-width fallback and overrides it, so every tab
                // has the same width however the font measures it.
                if (C[0] == '\t')
                {
                    Size = new HCSizeD(Art.TextItemHeight, Size.Height);
                }
                MyCharWidths.Add(C, Size);
                return Size;
            }
        }

        /// <summary>
        /// Width is the sum of the cached cluster widths and height is the tallest cluster. Summing
        /// the same values DrawString advances by keeps the caret and hit-testing aligned with the
        /// drawn glyphs.
        /// </summary>
        private HCSizeD MeasureString(HCGraphics Canvas, StringPlus Text)
        {
            if (Text.Length == 0)
            {
                return new HCSizeD(0, 0);
            }

            double X = 0;
            double Y = 0;
            HCSizeD CharSize;

            string S = Text.ToString();

            // ParseCombiningCharacters gives the start index of each text element. Each piece runs
            // to the next start, or to the string end for the last one, so combining marks are
            // measured with their base character.
            int[] Indexes = System.Globalization.StringInfo.ParseCombiningCharacters(S);
            int NextLength = 0;
            string SubString;
            for (int I = 0; I < Indexes.Length; I++)
            {
                NextLength = 1;
                if (I == Indexes.Length - 1)
                {
                    NextLength = S.Length - Indexes[I];
                }
                else
                {
                    NextLength = Indexes[I + 1] - Indexes[I];
                }
                SubString = S.Substring(Indexes[I], NextLength);

                CharSize = MeasureChar(Canvas, SubString);

                X += CharSize.Width;
                if (CharSize.Height > Y)
                {
                    Y = CharSize.Height;
                }
            }


            return new HCSizeD(X, Y);
        }

        public bool ReadOnly
		{
			get
			{
				return MyReadOnly;
			}
			set
			{
                this.MyReadOnly = value;
            }
		}

        /// <summary>
        /// Draws one piece of a line cluster by cluster. Pos is the flat offset where the piece
        /// starts and SelectionEnd the caret offset; clusters between the anchor and SelectionEnd
        /// get the highlight when the control has focus, and the rest are coloured by ParseType.
        /// </summary>
        private void DrawString( HCGraphics Canvas, StringPlus Text, HCBrush B, double X, double Y, 
            int Pos, int SelectionEnd)
        {
            if (Text.Length == 0)
            {
                return;
            }

            HCSizeD SubPosition;

            bool IsInSelection = false;
            string S = Text.ToString();

            int[] Indexes = System.Globalization.StringInfo.ParseCombiningCharacters(S);
            int NextLength = 0;
            string SubString;
            for (int I = 0; I < Indexes.Length; I++)
            {
                NextLength = 1;
                if (I == Indexes.Length - 1)
                {
                    NextLength = S.Length - Indexes[I];
                }
                else
                {
                    NextLength = Indexes[I + 1] - Indexes[I];
                }
                SubString = S.Substring(Indexes[I], NextLength);

                SubPosition = MeasureChar(Canvas, SubString);

                if (MySelectionStart < SelectionEnd)
                {
                    IsInSelection = (Pos + I >= MySelectionStart) &&
                        (Pos + I < SelectionEnd);
                }
                else if (MySelectionStart > SelectionEnd)
                {
                    IsInSelection = (Pos + I >= SelectionEnd) &&
                    (Pos + I < MySelectionStart);
                }

                // The highlight is drawn only while focused, so an unfocused box shows no
                // selection even though the anchor and caret are kept.
                if (IsInSelection && Focused)
                {
                    Canvas.FillFlatRectangle(ArtColors.HighlightBrush,
                        new HCRectangle(System.Convert.ToInt32(Math.Round(X)),
                                    System.Convert.ToInt32(Math.Round(Y)), System.Convert.ToInt32(Math.Ceiling(SubPosition.Width)),
                                    System.Convert.ToInt32(Math.Round(SubPosition.Height))));

                    Canvas.DrawString(SubString, GetFont(), ArtColors.HighlightTextBrush, X, Y, Art.SFormat);
                }
                else if (ParseType == TextBoxParseTypes.None)
                {
                    Canvas.DrawString(SubString, GetFont(), B, X, Y, Art.SFormat);
                }
                else
                {
                    // The colour comes from the CharPlus at the cluster's first code unit, as
                    // tagged by the last Parse. Types without a case use the normal brush B.
                    CharPlus Character = Text[Indexes[I]];

                    switch (Character.Type)
                    {
                        case CharTypes.DoubleQuote:
                        case CharTypes.SingleQuote:
                            Canvas.DrawString(SubString, GetFont(), IconColors.VeryDarkPurpleBrush, X, Y, Art.SFormat);
                            break;
                        case CharTypes.SimpleNote:
                        case CharTypes.ComplexNote:
                        case CharTypes.HTMLNote:
                            Canvas.DrawString(SubString, GetFont(), IconColors.VeryDarkGreenBrush, X, Y, Art.SFormat);
                            break;
                        case CharTypes.Symbol:
                            Canvas.DrawString(SubString, GetFont(), IconColors.VeryDarkRedBrush, X, Y, Art.SFormat);
                            break;
                        case CharTypes.Word:
                            Canvas.DrawString(SubString, GetFont(), IconColors.VeryDarkBlueBrush, X, Y, Art.SFormat);
                            break;
                        case CharTypes.CustomWord:
                            Canvas.DrawString(SubString, GetFont(), IconColors.LightishBlueBrush, X, Y, Art.SFormat);
                            break;
                        default:
                            Canvas.DrawString(SubString, GetFont(), B, X, Y, Art.SFormat);
                            break;
                    }
                }

                X += SubPosition.Width;
            }
        }

		/// <summary>
		/// Setting a limit at or below the current length truncates the text through the Text
		/// setter, which also resets the caret and clears undo history. -1 removes the limit.
		/// </summary>
		public int MaxLength
		{
			get
			{
				return MyMaxLength;
			}
			set
			{
				this.MyMaxLength = value;

				if (Text != null)
				{
					if ((this.MyMaxLength > -1))
					{
						if (Text.Length > this.MyMaxLength)
						{
							Text = Text.Substring(0, this.MyMaxLength);
						}
					}
				}
			}
		}

		public char PasswordChar
		{
			get
			{
                return this.MyPasswordChar;
			}
			set
			{
                this.MyPasswordChar = value;
			}
		}

        public bool Password
        {
            get
            {
                return this.MyPassword;
            }
            set
            {
                this.MyPassword = value;
            }
        }

		public KeyboardTypes KeyboardType
		{
			get
			{
				return MyKeyboardType;
			}
			set
			{
				this.MyKeyboardType = value;
			}
		}

		/// <summary>
		/// Adds a blank last line in multiline mode unless the last line is already empty. It
		/// changes MyLines directly, so no TextChanged is raised and no history is recorded.
		/// </summary>
		public void ForceEmptyLine()
		{
			if (this.Multiline)
			{
                if (MyLines[MyLines.Count - 1].Length != 0)
                {
                    MyLines.Add(new StringPlus(string.Empty));
                    this.Invalidate();
                }
			}
		}

        public bool Multiline
        {
            get
            {
                return this.MyMultiline;
            }
            set
            {
                this.MyMultiline = value;
            }
        }

        /// <summary>
        /// Restarts the blink so the caret shows at once. The timer is created only if none exists,
        /// which avoids a second timer when ResetTimer has already made one.
        /// </summary>
        protected override void OnGotFocus()
        {
            CheckShowScrollbar(-1, -1);
            this.ResetCarot();
            this.Invalidate();

            if (MyTimer == null)
            {
                // Created with 500 for both timing arguments, matching OnRender, which shows the
                // caret while MyCarotTime's millisecond part is under 500.
                MyTimer = new HCSafeTimer(new VObject(OnTick), 500, 500);
            }
        }

        DateTime MyLastTime = DateTime.Now;

        /// <summary>
        /// Called on key and mouse input so the caret is visible right after an action. It replaces
        /// the timer to restart its schedule, and creates one only while focused.
        /// </summary>
        void ResetTimer()
        {
            MyLastTime = DateTime.Now;
            this.MyCarotTime = new TimeSpan(0);

            if (this.MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }

            if (this.Focused)
            {
                this.MyTimer = new HCSafeTimer(new VObject(OnTick), 500, 500);
            }
        }

        TimeSpan MyCarotTime = new TimeSpan(0);

        /// <summary>
        /// Restarts the blink phase without touching the timer; navigation methods call it so the
        /// caret stays visible while it moves.
        /// </summary>
        void ResetCarot()
        {
            this.MyLastTime = DateTime.Now;
            this.MyCarotTime = new TimeSpan(0);
        }

        /// <summary>
        /// Timer callback. With no host control the timer disposes itself. When the call is on
        /// another thread, VTick is marshalled with Invoke and any exception from that call is
        /// discarded.
        /// </summary>
        void OnTick(object State)
        {
            if (Controls.HostControl == null)
            {
                if (this.MyTimer != null)
                {
                    this.MyTimer.Dispose();
                    this.MyTimer = null;
                }
            }
            else if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new VEmpty(this.VTick));
                }
                catch
                {
                }
            }
            else
            {
                this.VTick();
            }
        }

        /// <summary>
        /// Adds the time since the last tick to MyCarotTime and repaints only the caret rectangle.
        /// Repainting is skipped while the host shows popups.
        /// </summary>
        private void VTick()
        {
            DateTime Now = DateTime.Now;

            // The blink uses elapsed wall-clock time rather than a tick count, so late or missed
            // ticks do not put the phase out of step.
            this.MyCarotTime = this.MyCarotTime.Add(Now - MyLastTime);
            this.MyLastTime = Now;

            if ((Controls.HostControl != null) && !Controls.HostControl.HasPopups)
            {
                this.Invalidate(this.CarotBox);
            }
        }

        /// <summary>
        /// Stops the blink and clears any hover or pressed state of the clear button. The repaint
        /// removes the caret and, through DrawString's focus test, the selection highlight.
        /// </summary>
        protected override void OnLostFocus()
        {
            CheckShowScrollbar(-1, -1);
            if (this.MyTimer != null)
            {
                this.MyTimer.Dispose();
                this.MyTimer = null;
            }

            this.MyOverClear = false;
            this.MyPressedClear = false;

            this.Invalidate();
        }

        /// <summary>
        /// Selects the word around the caret. One scan moves back until the character before it is
        /// not a letter or digit and sets the anchor there; a second scan, starting from the saved
        /// caret, moves forward to the first such character on the same line.
        /// </summary>
        public override bool OnDoubleClick()
        {
            this.ResetTimer();

            StringPlus LineText = this.MyLines[this.SelectLine];

            if (LineText.Length > 0)
            {
                CharPlus C;

                //Find start of double click selection
                int OldSelectPos = this.SelectPos;
                int OldSelectLine = this.SelectLine;
                // The backward scan may cross to earlier lines while both SelectPos and SelectLine
                // allow it, and stops at column 0 or at a non-word character.
                while ((SelectPos > 0) || (SelectLine > 0))
                {
                    this.SelectPos = this.SelectPos - 1;

                    //We got to the end of the current line?
                    if (this.SelectPos < 0)
                    {
                        //Move up 1 line
                        this.SelectLine = this.SelectLine - 1;
                        this.SelectPos = this.MyLines[SelectLine].Length;
                    }
                    else
                    {
                        if (this.SelectPos == 0)
                            break;

                        C = this.MyLines[SelectLine][this.SelectPos - 1];

                        if (!char.IsLetterOrDigit(C.Value))
                            break;
                    }
                }

                // The anchor is fixed before the caret is restored, so the forward scan moves only
                // the caret end.
                this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);

                //Find end of double click selection
                this.SelectPos = OldSelectPos;
                this.SelectLine = OldSelectLine;

                // The forward scan stays on the caret line and stops at its end, so a word is
                // never extended onto the next line.
                while (this.SelectPos < this.MyLines[SelectLine].Length)
                {
                    this.SelectPos = this.SelectPos + 1;

                    if (this.SelectPos >= this.MyLines[SelectLine].Length)
                        break;

                    C = this.MyLines[SelectLine][this.SelectPos];

                    if (!char.IsLetterOrDigit(C.Value))
                        break;
                }

                this.Invalidate();
            }

            return true;
        }

        /// <summary>
        /// A right-click focuses the box and opens the menu at the pointer. A left-click either
        /// presses the clear button, scrolls from the scrollbar strip, or places the caret and
        /// anchor at the clicked character and starts a drag. Rendering is switched off during each
        /// branch and back on before it returns.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            this.ResetTimer();
            if (e.Button == MouseButtons.Right)
            {
                Rendering = false;
                if (!this.Focused)
                {
                    this.Focus();
                    this.Invalidate();
                }

                this.UpdateMenu();
                this.Controls.HostControl.ShowPopup(this.MyMenu, this, new HCPoint(e.X, e.Y));

                Rendering = true;
                return;
            }

            Rendering = false;

            // The clear button takes priority over scrolling and caret placement; the text is
            // cleared only at mouse-up if the pointer is still on the button.
            if (this.MyOverClear)
            {
                this.MyPressedClear = true;
                this.Invalidate();
                Rendering = true;
                return;
            }

            if (ShowScrollbar)
            {
                if (e.X >= this.Width - 3 - (SystemInformation.VerticalScrollBarWidth / 2))
                {
                    int LineHeight = this.GetLineHeight();
                    // Maps the click height inside the 3-pixel margins to a fraction from 0 to 1,
                    // clamped. Example: Height 106, click at Y 53 gives 50 / 100 = 0.5.
                    double Percent = ((e.Y - 3) / (this.Height - 6.0f));

                    if (Percent < 0)
                    {
                        Percent = 0;
                    }
                    else if (Percent > 1)
                    {
                        Percent = 1;
                    }

                    // Lines that fit in view, then the first line for that fraction. Example:
                    // LineHeight 20, Height 106 gives 100 / 20 = 5 visible; with 25 lines, 0.5
                    // gives StartLine (25 - 5) * 0.5 = 10.
                    int HidingLines = (this.Height - 6) / LineHeight;
                    int NewStartLine = (int)((this.MyLines.Count - HidingLines) * Percent);


                    int Dif = Math.Abs(NewStartLine - this.StartLine);
                    // The view moves only through the caret: GoDown or GoUp is repeated by the
                    // difference, and rendering then recomputes StartLine to keep the caret
                    // visible. Each step also resets the blink and may call AddHistory.
                    if (NewStartLine > this.StartLine)
                    {
                        for (int I = 0; I < Dif; I++)
                        {
                            this.GoDown();
                        }
                    }
                    else if (NewStartLine < this.StartLine)
                    {
                        for (int I = 0; I < Dif; I++)
                        {
                            this.GoUp();
                        }
                    }
                    ScrollGrabbed = true;
                    this.Focus();
                    this.Invalidate();

                    Rendering = true;
                    return;
                }
            }

            // FindPosition also updates StartLeft and StartLine, so it must see the current caret
            // before the caret is moved here.
            HCPoint pos = this.FindPosition(e.X, e.Y);
            this.SelectPos = pos.X;
            this.SelectLine = pos.Y;

            this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);

            this.Focus();
            this.Invalidate();

            Grabbed = true;

            // Records the state before the new selection, so typing that happened before the click
            // becomes its own undo step.
            AddHistory();
            Rendering = true;
        }

        /// <summary>
        /// Converts a line and column to a flat offset by adding the length plus 2 of every earlier
        /// line, the 2 standing for "\r\n". Example: lines "ab" and "cde", GetPos(1, 1) = 2 + 2 + 1
        /// = 5. A Line beyond the last gives the length of the whole text plus 2 per line.
        /// </summary>
        private int GetPos(int Pos, int Line)
        {
            int Result = 0;

            for (int I = 0; I < this.MyLines.Count; I++)
            {
                if (I == Line)
                {
                    Result += Pos;
                    break;
                }

                Result += this.MyLines[I].Length + 2;
            }

            return Result;
        }

        private void SetPos(int Pos)
        {
            for (int I = 0; I < this.MyLines.Count; I++)
            {
                if (Pos > this.MyLines[I].Length)
                {
                    Pos -= this.MyLines[I].Length + 2;
                }
                else
                {
                    SelectLine = I;
                    SelectPos = Pos;
                    break;
                }
            }
        }

        /// <summary>
        /// Scrolls one line per wheel event by moving the caret, in multiline boxes only. A
        /// negative Delta moves down.
        /// </summary>
        public override void OnMouseWheel(HCMouseEvent e)
        {
            if (this.Multiline)
            {
                if ( e.Delta < 0 )
                {
                    this.GoDown();
                }
                else
                {
                    this.GoUp();
                }
            }
        }

        /// <summary>
        /// Three modes. A scrollbar drag repeats the OnMouseDown scroll arithmetic, a text drag
        /// moves the caret end of the selection, and otherwise hover over the clear button is
        /// tracked.
        /// </summary>
        public override void OnMouseMove(HCMouseEvent e)
        {
            if (ScrollGrabbed)
            {
                Rendering = false;
                int LineHeight = this.GetLineHeight();
                double Percent = ((e.Y - 3) / (this.Height - 6.0f));

                if (Percent < 0)
                {
                    Percent = 0;
                }
                else if (Percent > 1)
                {
                    Percent = 1;
                }

                int HidingLines = (this.Height - 6) / LineHeight;
                int NewStartLine = (int)((this.MyLines.Count - HidingLines) * Percent);


                int Dif = Math.Abs(NewStartLine - this.StartLine);
                if (NewStartLine > this.StartLine)
                {
                    for (int I = 0; I < Dif; I++)
                    {
                        this.GoDown();
                    }
                }
                else if (NewStartLine < this.StartLine)
                {
                    for (int I = 0; I < Dif; I++)
                    {
                        this.GoUp();
                    }
                }

                this.Invalidate();
                Rendering = true;
                return;
            }

            // The scrollbar state is refreshed on every ordinary move, so moving onto the
            // right-hand strip switches the cursor to a hand.
            CheckShowScrollbar(e.X, e.Y);

            // During a drag the anchor stays where the mouse went down and only the caret follows,
            // which extends or shrinks the selection. The blink is reset so the caret stays
            // visible.
            if (Grabbed)
            {
                this.ResetTimer();
                HCPoint Pos = this.FindPosition(e.X, e.Y);

                if ((this.SelectPos != Pos.X) ||
                    (this.SelectLine != Pos.Y))
                {
                    this.SelectPos = Pos.X;
                    this.SelectLine = Pos.Y;
                    this.Invalidate();
                }
            }
            else if (AllowClear)
            {
                if ((!ReadOnly) && this.Enabled)
                {
                    if (this.Focused || MyOver)
                    {
                        if (Text.Length > 0)
                        {
                            // Clear-button hit box: a square half of Art.PropertySmallHeight wide,
                            // inset from the right by half its size, and centred vertically when
                            // the control is shorter than Art.PropertyMediumHeight.
                            int Size = (int)(Art.PropertySmallHeight * 0.5f);
                            HCRectangle Block = new HCRectangle(this.Width - Size - (Size / 2),
                            Size / 2, Size, Size);

                            if (this.Height < Art.PropertyMediumHeight)
                            {
                                Block = new HCRectangle(this.Width - Size - (Size / 2),
                                (this.Height - Size) / 2, Size, Size);
                            }

                            if (Block.Contains(e.X, e.Y))
                            {
                                if (!this.MyOverClear)
                                {
                                    this.MyOverClear = true;
                                    this.Cursor = HCCursor.Hand;
                                    this.Invalidate();
                                }
                            }
                            else
                            {
                                if (this.MyOverClear)
                                {
                                    this.MyOverClear = false;
                                    this.Cursor = HCCursor.IBeam;
                                    this.Invalidate();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends any text or scrollbar drag and records the resulting selection. A press that began
        /// on the clear button empties the text only if the pointer is still over it.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {
            // With no pending edit and more than one history entry this returns at once, so a
            // plain click does not add an entry.
            AddHistory();
            this.Grabbed = false;
            ScrollGrabbed = false;

            if (this.MyPressedClear)
            {
                this.MyPressedClear = false;
                if (this.MyOverClear)
                {
                    // The Text setter clears the history and records the empty text. Setting
                    // AddedText and calling AddHistory again then make sure that state is
                    // recorded.
                    this.Text = string.Empty;
                    MyOverClear = false;
                    this.Cursor = HCCursor.IBeam;

                    this.AddedText = true;
                    AddHistory();

                    if (this.TextChanged != null)
                    {
                        this.TextChanged(this);
                    }
                }
                this.Invalidate();
            }
        }

        /// <summary>
        /// Entering with a drag still active restarts the blink; in every case hover is set for the
        /// hover look and clear button.
        /// </summary>
        public override void OnMouseEnter()
        {
            CheckShowScrollbar(0, 0);
            if (this.Grabbed)
            {
                this.ResetTimer();
            }

            MyOver = true;
			this.Invalidate();
        }

        /// <summary>
        /// Leaving cancels any clear-button hover or press, so releasing outside the box cannot
        /// clear the text.
        /// </summary>
        public override void OnMouseLeave()
        {
            CheckShowScrollbar(-1, -1);
            if (this.Grabbed)
            {
                this.ResetTimer();
            }

            MyOver = false;
            this.MyOverClear = false;
            this.MyPressedClear = false;
            this.Invalidate();
        }

        /// <summary>
        /// Hit-tests a control point to a (column, line) pair. It first repeats OnRender's
        /// horizontal and vertical scroll adjustment so that StartLeft and StartLine match what is
        /// drawn, then picks the line by height and the nearest character boundary by width. On an
        /// exception it logs the state and returns (0, 0).
        /// </summary>
        private HCPoint FindPosition(int X, int Y)
        {
            // CurrentText records how far the method got and is included in the error report from
            // the catch block.
            string CurrentText = "A";


            try
            {
                if (this.StartLine > this.MyLines.Count)
                {
                    this.StartLine = this.MyLines.Count;
                }

                StringPlus BeforeText = new StringPlus(string.Empty);
                StringPlus AfterText = new StringPlus(string.Empty);
                StringPlus LineText = new StringPlus(string.Empty);

                // Password boxes are measured with the mask character so hit positions match the
                // drawn bullets, not the hidden text.
                if (Password)
                {
                    BeforeText = new StringPlus(PasswordChar, this.SelectPos);
                    AfterText = new StringPlus(PasswordChar, this.MyLines[SelectLine].Length - SelectPos);
                }
                else
                {
                    BeforeText = this.MyLines[SelectLine].Substring(0, this.SelectPos);
                    AfterText = this.MyLines[SelectLine].Substring(this.SelectPos);
                }


                HCSizeD BeforeSize;
                HCSizeD AfterSize;

                HCGraphics Canvas = this.CreateGraphics();
                BeforeSize = MeasureString(Canvas, BeforeText);
                AfterSize = MeasureString(Canvas, AfterText);

                double TotalWidth = BeforeSize.Width + AfterSize.Width;

                int CalcY = this.Padding;
                int LineHeight = this.GetLineHeight();
                int TotalHeight = this.MyLines.Count * LineHeight;
                int SelectLinePos = this.SelectLine * LineHeight;
                // Horizontal scroll, using Width - 10 as the available width. If the caret line is
                // too wide, StartLeft moves so the caret stays between the left margin and half a
                // line height from the right edge; otherwise text starts at PaddingLeft.
                if (TotalWidth > (this.Width - 10))
                {
                    if ((this.StartLeft + BeforeSize.Width) > ((this.Width - this.Padding) - (LineHeight / 2.0f)))
                    {
                        this.StartLeft = (this.Width - this.Padding) - (int)(LineHeight / 2.0f) - (int)BeforeSize.Width;
                    }
                    else if ((this.StartLeft + BeforeSize.Width) < this.PaddingLeft)
                    {
                        this.StartLeft = this.PaddingLeft - (int)(BeforeSize.Width);
                    }
                }
                else
                {
                    this.StartLeft = this.PaddingLeft;
                }

                // Vertical scroll. When the lines overflow, StartLine moves so the caret line
                // stays between the top padding and the last full row. A single-line box centres
                // its one line instead.
                if (this.Multiline)
                {
                    if (TotalHeight > this.Height - 2)
                    {
                        CalcY = this.Padding - (this.StartLine * LineHeight);
                        if (CalcY + SelectLinePos < this.Padding)
                        {
                            this.StartLine = this.SelectLine;
                            CalcY = this.Padding - (this.StartLine * LineHeight);
                        }
                        else if (CalcY + SelectLinePos > (this.Height - this.Padding) - LineHeight)
                        {
                            this.StartLine = this.SelectLine - ((this.Height - this.Padding - this.Padding) / LineHeight) + 1;
                            CalcY = this.Padding - (this.StartLine * LineHeight);
                        }
                    }
                    else
                    {
                        StartLine = 0;
                    }
                }
                else
                {
                    CalcY = (Height - LineHeight) / 2;
                }

                CurrentText = "F";
                double CurrentX = 0;
                int FindPos = 0;
                // Row under the pointer, measured from the scrolled origin and clamped to existing
                // lines. Example: CalcY 2, LineHeight 13, Y 30 gives (30 - 2) / 13 = 2.
                int FindLine = (int)((-1 * CalcY) + Y) / LineHeight;

                if (FindLine >= this.MyLines.Count)
                {
                    FindLine = this.MyLines.Count - 1;
                }

                if (FindLine < 0)
                {
                    FindLine = 0;
                }

                // FindX is the pointer's distance from the start of the text, which already
                // includes horizontal scrolling through StartLeft.
                int FindX = X - this.StartLeft;

                CurrentText = "G(" + FindLine + ")";

                LineText = MyLines[FindLine];

                bool Found = false;

                string SubString = LineText.ToString();
                CurrentText = "H(" + SubString.Length + ")";
                int[] Indexes = System.Globalization.StringInfo.ParseCombiningCharacters(SubString);
                CurrentText = "I(" + Indexes.Length + ")";
                int NextLength = 0;
                // Walks the clusters of the hit line and stops at the first one whose right edge
                // is past the pointer.
                for (int I = 0; I < Indexes.Length; I++)
                {
                    NextLength = 1;
                    if (I == Indexes.Length - 1)
                    {
                        NextLength = SubString.Length - Indexes[I];
                    }
                    else
                    {
                        NextLength = Indexes[I + 1] - Indexes[I];
                    }

                    var PieceSize = this.MeasureChar(Canvas, SubString.Substring(Indexes[I], NextLength));
                    CurrentX = CurrentX + PieceSize.Width;
                    if (FindX < CurrentX)
                    {
                        // Half-width rule: the left half of a cluster puts the caret before it and
                        // the right half after it. Example: clusters 8 pixels wide, FindX 11 is in
                        // the second one (8 to 16), and 11 < 12 gives column 1.
                        if ((FindX) < CurrentX - (PieceSize.Width / 2))
                        {
                            FindPos = I;
                        }
                        else
                        {
                            FindPos = I + 1;
                        }
                        Found = true;
                        break;
                    }
                }

                Canvas.Dispose();

                // A point right of all text puts the caret at the end of the line. FindPos is a
                // cluster count here while the other methods use code units, and the two are the
                // same only for text without combining sequences.
                if (!Found)
                {
                    FindPos = LineText.Length;
                }

                return new HCPoint(FindPos, FindLine);
            }
            catch (System.Exception e)
            {
                // Line contents are added to the error report only for non-password boxes.
                HCStringBuilder DebugText = new HCStringBuilder();
                if ((this.MyLines != null) && !this.Password)
                {
                    for (int U = 0; U < MyLines.Count; U++)
                    {
                        DebugText.Append(" Line " + (U + 1) + " " + this.MyLines[U]);
                    }
                }

                Tools.TrackError("TEMP Textbox FindPosition " + e.Message + " " + X + "," + Y + " " +
                    CurrentText + " " + DebugText.ToString());
            }
            return new HCPoint(0, 0);
        }
		
		/// <summary>
		/// Empties the undo list and clears the pending-edit flag. The Text setter calls AddHistory
		/// right afterwards to record a baseline.
		/// </summary>
		private void ClearHistory()
		{
            this.MyHistory.Clear();
            this.MyHistory.HistoryIndex = 0;
            this.AddedText = false;
		}
		
		/// <summary>
		/// Set by every edit and cleared by AddHistory. While false, AddHistory ignores calls once
		/// the history has more than one entry, which lets a run of edits become one undo step.
		/// </summary>
		private bool AddedText = false;
		
		/// <summary>
		/// Records the current text, anchor and caret offset. It discards the redo tail past
		/// HistoryIndex, skips an entry equal to the current one, updates the current entry in
		/// place when only the selection changed, and otherwise appends and advances HistoryIndex.
		/// </summary>
		private void AddHistory()
		{
            // Without a pending edit, only an empty or one-entry history is recorded; that is how
            // the baseline gets in.
            if (!AddedText)
            {
                if (MyHistory.Count > 1)
                {
                    AddedText = false;
                    return;
                }
            }

            AddedText = false;

            // A new state after an undo removes the entries that Redo could have restored.
            while (MyHistory.Count > this.MyHistory.HistoryIndex)
            {
                this.MyHistory.RemoveAt(this.MyHistory.HistoryIndex);
            }

            var NewText = this.Text;

            int TextEnd = this.GetPos(this.SelectPos, this.SelectLine);
            TextHistoryItem Entry = new TextHistoryItem(
                NewText, this.MySelectionStart, TextEnd);

            // Uses TextHistoryItem's == operator; when it reports equality with the current entry,
            // nothing changes.
            if (MyHistory.HistoryIndex > 0)
            {
                if (this.MyHistory[MyHistory.HistoryIndex - 1] == Entry)
                {
                    return;
                }
            }

            // When the text matches the current entry, only the stored selection is refreshed, so
            // caret moves do not create undo steps.
            if (this.MyHistory.HistoryIndex > 0)
            {
                if (this.MyHistory[MyHistory.HistoryIndex - 1].Text == Entry.Text)
                {
                    //No need to add 2 entries that are identical
                    //just reset
                    MyHistory[MyHistory.HistoryIndex - 1] = new TextHistoryItem(
                    NewText, this.MySelectionStart, TextEnd);
                }
                else
                {
                    MyHistory.Add(new TextHistoryItem(
                    NewText, this.MySelectionStart, TextEnd));
                    MyHistory.HistoryIndex += 1;
                }
            }
            else
            {
                MyHistory.Add(new TextHistoryItem(
                    NewText, this.MySelectionStart, TextEnd));
                MyHistory.HistoryIndex += 1;
            }
		}
		
		/// <summary>
		/// Commits pending typing first so it can be undone as a step. Then it steps HistoryIndex
		/// back and restores that entry's text and selection. Example: entries A, B, C at index 3;
		/// Undo moves to index 2 and restores B. It returns false at the baseline (index 1).
		/// </summary>
		public bool Undo()
		{
            if (this.AddedText)
			{
				AddHistory();
			}

			if (this.MyHistory.HistoryIndex > 1)
			{
                Tools.WriteLine("Undo " + MyHistory.HistoryIndex);
				this.MyHistory.HistoryIndex -= 1;
				TextHistoryItem Item = this.MyHistory[this.MyHistory.HistoryIndex - 1];
                // SetText with false keeps the history and does not move the caret; the anchor and
                // caret offsets are then restored from the entry. TextChanged is not raised.
                SetText(new StringPlus(Item.Text), false);
				this.MySelectionStart = Item.Start;
				SetPos(Item.End);
				
				return true;
			}

            return false;
		}
		
		/// <summary>
		/// Steps forward one entry and restores it, the reverse of Undo. It returns false when
		/// HistoryIndex already equals Count. Pending typing is committed first, which discards the
		/// redo tail, so Redo after typing finds nothing.
		/// </summary>
		public bool Redo()
		{
            if (this.AddedText)
            {
                AddHistory();
            }

            if (this.MyHistory.HistoryIndex < this.MyHistory.Count)
			{
                Tools.WriteLine("Redo " + MyHistory.HistoryIndex);
				this.MyHistory.HistoryIndex += 1;
				TextHistoryItem Item = this.MyHistory[this.MyHistory.HistoryIndex-1];
                SetText(new StringPlus(Item.Text), false);
                this.MySelectionStart = Item.Start;
                
                SetPos(Item.End);
				
				
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// The getter joins the lines with "\r\n" on every read. The setter replaces the text,
		/// moves the caret with GoToEnd, resets undo to one entry holding the new text and
		/// repaints, but raises no TextChanged.
		/// </summary>
		public override string Text
		{
			get
			{
				HCStringBuilder TextValue = new HCStringBuilder();
                for (int I = 0; I < this.MyLines.Count; I++)
				{
					if (I > 0)
					{
						TextValue.Append("\r\n");
					}
					TextValue.Append(this.MyLines[I].ToString());
				}
				return TextValue.ToString();
				
			}
			set
			{
                SetText(new StringPlus(value), true);
                this.ClearHistory();
				AddHistory();
                this.Invalidate();
			}
		}

        /// <summary>
        /// Flat offset of the start of the caret line, counting 2 for each earlier line break.
        /// </summary>
        public int LineStart
        {
            get
            {
                int TempCount = 0;
                for (int I = 0; I < this.SelectLine; I++)
                {
                    TempCount += MyLines[I].Length + 2;
                }
                return TempCount;
            }
        }

        public int[] CurrentPosition
        {
            get
            {
                int TempLine = SelectPos;
                int TempPos = SelectLine;
                int Length = SelectionLength;

                // When the caret is before the anchor it is already the start, so only the sign of
                // the length changes.
                if (Length < 0)
                {
                    Length = -Length;
                }
                else
                {
                    int Tries = Length;

                    while (Tries > 0)
                    {
                        //move back starting point
                        TempLine = TempLine - 1;
                        Tries = Tries - 1;

                        if (TempLine < 0)
                        {
                            if (TempPos > 0)
                            {
                                TempPos = TempPos - 1;
                                Tries = Tries - 1;
                                TempLine = MyLines[TempPos].Length;
                            }
                            else
                            {
                                TempLine = 0;
                                break;
                            }
                        }
                    }
                }

                return new int[] { TempLine, TempPos, Length };
            }
            // Places the anchor at the given column and line, with the line clamped to the last
            // line, then extends the caret by the length, so a value read from the getter restores
            // the same selection.
            set
            {
                SelectPos = value[0];
                SelectLine = value[1];
                if (SelectLine >= MyLines.Count)
                {
                    SelectLine = MyLines.Count - 1;
                }

                this.MySelectionStart = GetPos(SelectPos, SelectLine);
                SelectionLength = value[2];
            }
        }

        /// <summary>
        /// Replaces MyLines by splitting value at "\r\n", or at "\n" when no "\r\n" remains. A
        /// single-line box keeps only the first piece, so "ab\ncd" becomes "ab". Errors are logged
        /// without password text, and Parse runs in every case.
        /// </summary>
        private void SetText( StringPlus value, bool GoToEnd)
        {
            try
            {
                // MaxLength truncation happens before splitting. Example: MaxLength 5 and
                // "abcdefg" give "abcde".
                if (MaxLength > -1)
                {
                    if (value.Length > MaxLength)
                    {
                        value = value.Substring(0, MaxLength);
                    }
                }

                MyLines.Clear();

                int Start = 0;
                int End = 0;
                int EndLength = 2;

                // Runs at least once, so an empty value still gives one empty line. Text ending in
                // a break gets a trailing empty line, so "a\r\n" becomes "a" and "". The loop
                // continues only in multiline mode.
                do
                {
                    End = value.IndexOf("\r\n", Start);

                    {
                        if (End == -1)
                        {
                            EndLength = 1;
                            End = value.IndexOf("\n", Start);
                        }
                        else
                        {
                            EndLength = 2;
                        }
                    }

                    if (End == -1)
                    {
                        MyLines.Add(value.Substring(Start, value.Length - Start));
                        Start = value.Length;
                    }
                    else
                    {
                        MyLines.Add(value.Substring(Start, End - Start));
                        Start = End + EndLength;

                        //extra line?
                        if (Start == value.Length)
                        {
                            MyLines.Add(new StringPlus(string.Empty));
                        }
                    }
                } while ((Start < value.Length) && Multiline);

                // Multiline boxes put the caret and anchor at the very start. Single-line boxes
                // place the caret at the end of the last line and then move the anchor to that
                // line's start.
                if (GoToEnd)
                {
                    if (Multiline)
                    {
                        this.SelectLine = 0;
                        this.SelectPos = 0;
                        this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);
                        
                    }
                    else
                    {
                        this.SelectLine = MyLines.Count - 1;
                        this.SelectPos = MyLines[this.SelectLine].Length;
                        SelectionLength = MyLines[this.SelectLine].Length;
                        this.MySelectionStart = GetPos(0, this.SelectLine);
                    }
                }
            }
            catch ( System.Exception e)
            {
                Tools.TrackError("Set Text - " + e.Message + " - " + (Password ? string.Empty : string.Concat(value, " - ", Text))
                    + " " + SelectionStart + " to " + SelectionLength);
            }
            // Runs outside the try block, so colour tags are refreshed even when splitting fails.
            Parse();
        }
		
		/// <summary>
		/// Re-tags MyLines for syntax colouring according to ParseType. None and unknown values
		/// leave lines untagged.
		/// </summary>
		private void Parse()
		{
			switch (MyParseType)
			{
				case TextBoxParseTypes.None:
				default:
					break;
				case TextBoxParseTypes.Script:
					CodeParser.ParseScript(this.MyLines);
					break;
				case TextBoxParseTypes.CSS:
					CodeParser.ParseCSS(this.MyLines);
					break;
				case TextBoxParseTypes.HTML:
					CodeParser.ParseHTML(this.MyLines);
					break;
				case TextBoxParseTypes.XML:
					CodeParser.ParseXML(this.MyLines);
					break;
			}
		}

        /// <summary>
        /// Moves the caret up one line and clamps the column to the shorter line. Without Shift
        /// held the anchor follows, which collapses the selection. At the first line it only calls
        /// OnUpDown with 1.
        /// </summary>
        private void GoUp()
        {
            this.ResetCarot();
            if (this.SelectLine > 0)
            {
                this.SelectLine = this.SelectLine - 1;
                if (this.SelectPos > MyLines[SelectLine].Length)
                {
                    this.SelectPos = MyLines[SelectLine].Length;
                }

                if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
                {
                    this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);
                }

                this.Invalidate();
                // Commits any pending typing as an undo step before the caret moves on.
                this.AddHistory();
            }
            else
            {
                if (this.OnUpDown != null)
                {
                    this.OnUpDown(this, 1);
                }
            }
        }

        /// <summary>
        /// Mirror of GoUp. At the last line it calls OnUpDown with -1 and leaves the caret where it
        /// is.
        /// </summary>
        private void GoDown()
        {
            this.ResetCarot();
            if (this.SelectLine < this.MyLines.Count - 1)
            {
                this.SelectLine = this.SelectLine + 1;
                if (this.SelectPos > MyLines[SelectLine].Length)
                {
                    this.SelectPos = MyLines[SelectLine].Length;
                }

                if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
                {
                    this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);
                }

                this.Invalidate();
                this.AddHistory();
            }
            else
            {
                if (this.OnUpDown != null)
                {
                    this.OnUpDown(this, -1);
                }
            }
        }

        /// <summary>
        /// Moves the caret left one position, or with Ctrl held to just after the previous space or
        /// tab, crossing to the end of the previous line when it reaches column 0. Shift keeps the
        /// anchor so the selection grows.
        /// </summary>
        private void GoLeft()
        {
            this.ResetCarot();
            if (KeyboardInfo.IsPressed(Keys.ControlKey))
            {
                while ((this.MySelectPos > 0) ||
                    (this.SelectLine > 0))
                {
                    // Writes MySelectPos directly so it can become -1 and signal a move to the
                    // previous line; the SelectPos setter would clamp it to 0.
                    this.MySelectPos = this.MySelectPos - 1;

                    if (this.MySelectPos < 0)
                    {
                        //Move up 1 line
                        this.SelectLine = this.SelectLine - 1;
                        this.MySelectPos = this.MyLines[SelectLine].Length;
                    }
                    else
                    {
                        if (this.MySelectPos == 0)
                        {
                            break;
                        }

                        var Letter = this.MyLines[SelectLine][this.MySelectPos - 1];
                        if ((Letter.Value == ' ') || (Letter.Value == '	'))
                        {
                            break;
                        }
                    }
                }

                if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
                {
                    this.MySelectionStart = GetPos(this.MySelectPos, this.SelectLine);
                }

                this.Invalidate();
            }
            else
            {
                // At the very start of the text the caret cannot move. Without Shift,
                // SelectionStart is still set to the caret offset so that any selection collapses.
                if ((this.MySelectPos > 0) || (SelectLine > 0))
                {
                    this.MySelectPos = this.MySelectPos - 1;
                    if (this.MySelectPos < 0)
                    {
                        //Move up 1 line
                        this.SelectLine = this.SelectLine - 1;
                        this.MySelectPos = this.MyLines[SelectLine].Length;
                    }

                    if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
                    {
                        this.MySelectionStart = GetPos(this.MySelectPos, this.SelectLine);
                    }

                    this.Invalidate();
                }
                else
                {
                    if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
                    {
                        int NewStartX = this.GetPos(this.MySelectPos, this.SelectLine);
                        if (this.MySelectionStart != NewStartX)
                        {
                            this.SelectionStart = NewStartX;
                            this.Invalidate();
                        }
                    }
                }
            }

            // Called on every path, including when the caret did not move.
            AddHistory();
        }

		/// <summary>
		/// Moves the caret right one position, or with Ctrl held to just past the next space or
		/// tab. Going beyond a line's end wraps to column 0 of the next line, and a word jump stops
		/// there.
		/// </summary>
		private void GoRight()
		{
            this.ResetCarot();
            if (KeyboardInfo.IsPressed(Keys.ControlKey))
            {
                // The Ctrl loop continues while there is text to the right or a later line, and
                // checks the character just passed over.
                while ((this.SelectPos < this.MyLines[SelectLine].Length) ||
                    (this.SelectLine < this.MyLines.Count - 1))
                {
                    this.SelectPos = this.SelectPos + 1;

                    if (this.SelectPos > this.MyLines[SelectLine].Length)
                    {
                        //Move down 1 line
                        this.SelectPos = 0;
                        this.SelectLine = this.SelectLine + 1;
                        break;
                    }
                    else
                    {
                        var Letter = this.MyLines[SelectLine][this.SelectPos - 1];
                        if ((Letter.Value == ' ') || (Letter.Value == '	'))
                        {
                            break;
                        }
                    }
                }

                if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
                {
                    this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);
                }
                this.Invalidate();
            }
            else
            {

                // At the very end of the text nothing moves; without Shift the selection is still
                // collapsed onto the caret.
                if ((this.SelectPos < this.MyLines[SelectLine].Length) ||
                    (this.SelectLine < this.MyLines.Count - 1))
                {
                    this.SelectPos = this.SelectPos + 1;

                    if (this.SelectPos > this.MyLines[SelectLine].Length)
                    {
                        this.SelectPos = 0;
                        this.SelectLine = this.SelectLine + 1;
                    }

                    if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
                    {
                        this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);
                    }
                    this.Invalidate();
                }
                else
                {
                    if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
                    {
                        int NewStartX = this.GetPos(this.SelectPos, this.SelectLine);
                        if (this.MySelectionStart != NewStartX)
                        {
                            this.SelectionStart = NewStartX;
                            this.Invalidate();
                        }
                    }
                }
            }

            AddHistory();
		}

        /// <summary>
        /// Goes to column 0 of the caret line, or with Ctrl held of the first line. Without Shift
        /// the anchor follows.
        /// </summary>
        private void GoHome()
        {
            this.ResetCarot();
            this.SelectPos = 0;

            if (KeyboardInfo.IsPressed(Keys.ControlKey))
            {
                this.SelectLine = 0;
            }

            if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
            {
                this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);
            }
            this.Invalidate();
            AddHistory();
        }

        /// <summary>
        /// Goes to the end of the caret line, or with Ctrl held of the last line. The line is
        /// chosen before the column so the column uses the new line's length.
        /// </summary>
        private void GoEnd()
        {

            this.ResetCarot();

            if (KeyboardInfo.IsPressed(Keys.ControlKey))
            {
                this.SelectLine = this.MyLines.Count - 1;
            }

            this.SelectPos = this.MyLines[SelectLine].Length;

            if (!KeyboardInfo.IsPressed(Keys.ShiftKey))
            {
                this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);
            }

            this.Invalidate();
            AddHistory();
        }
		
		/// <summary>
		/// Splits the caret line at the caret: the text after it becomes a new next line and the
		/// caret moves to that line's column 0. Nothing happens once MaxLength is reached.
		/// </summary>
		private void AddEnter()
		{
            this.ResetCarot();
            if ((this.MaxLength == -1) ||
                (this.Text.Length < this.MaxLength))
            {
                AddedText = true;

                StringPlus BeforeText = new StringPlus(string.Empty);
                StringPlus AfterText = new StringPlus(string.Empty);
                StringPlus LineText = new StringPlus(string.Empty);

                LineText = MyLines[SelectLine];
                BeforeText = LineText.Substring(0, SelectPos);
                AfterText = MyLines[SelectLine].Substring(this.SelectPos);

                this.MyLines[this.SelectLine] = BeforeText;
                SelectLine++;
                SelectPos = 0;
                // Inserting at SelectLine after the increment places the remainder directly below
                // the shortened line.
                this.MyLines.Insert(SelectLine, AfterText);


                this.MySelectionStart = GetPos(SelectPos, SelectLine);

                this.Invalidate();

                if (this.TextChanged != null)
                {
                    this.TextChanged(this);
                }

                AddHistory();
            }
		}
		
		/// <summary>
		/// Forward delete. A selection is removed by rebuilding the text without it. Otherwise the
		/// character after the caret is removed, or at a line end in multiline mode the next line
		/// is joined onto this one.
		/// </summary>
		private void GoDelete()
		{
            this.ResetCarot();
			AddedText = true;

            StringPlus BeforeText = new StringPlus(string.Empty);
            StringPlus AfterText = new StringPlus(string.Empty);

            int End = this.GetPos(this.SelectPos, this.SelectLine);

            // When a selection exists, the caret ends at its lower offset and the anchor collapses
            // onto it.
            if (this.MySelectionStart != End)
            {

                int NewStartX = this.SplitText(this.MySelectionStart, End,
                    ref BeforeText, ref AfterText);
                this.SetText(BeforeText + AfterText, false);

                this.SetPos(NewStartX);
                this.MySelectionStart = this.GetPos(this.SelectPos, this.SelectLine);
            }
            else
            {
                BeforeText = this.MyLines[SelectLine].Substring(0, this.SelectPos);
                AfterText = this.MyLines[SelectLine].Substring(this.SelectPos);

                if (this.SelectPos < this.MyLines[SelectLine].Length)
                {
                    this.MyLines[SelectLine] = BeforeText + AfterText.Substring(1);
                }
                else
                {
                    // At the end of the last line, or of a single-line box, nothing is deleted,
                    // but TextChanged is still raised below.
                    if (Multiline && (SelectLine < MyLines.Count - 1))
                    {
                        MyLines[SelectLine] =
                            MyLines[SelectLine] + MyLines[SelectLine + 1];
                        MyLines.RemoveAt(SelectLine + 1);
                    }
                }
            }

			this.Invalidate();

            if (this.TextChanged != null)
            {
                this.TextChanged(this);
            }
		}

        /// <summary>
        /// Handles navigation, clipboard, undo and special keys and returns true when the key was
        /// consumed. Keys it leaves alone return false and reach OnKeyPress as characters.
        /// </summary>
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            // Home and End are checked on the original key data, before modifiers are stripped.
            if (keyData.IsHome)
            {
                this.GoHome();
                return true;
            }

            if (keyData.IsEnd)
            {
                this.GoEnd();
                return true;
            }

            // The key is copied before RemoveModifiers so the caller's ShortcutKey is not changed;
            // the modifier state is read from KeyboardInfo instead.
            keyData = keyData.Duplicate();
            keyData.RemoveModifiers();

            Keys ShortcutKey = keyData.GetFirstKey();

            // Ctrl or the left Windows key acts as the command modifier. For keys other than C, V
            // and X, Alt (Keys.Menu) must also be up.
            bool IsCommandDown;
            if ((ShortcutKey == Keys.C) || (ShortcutKey == Keys.V) || (ShortcutKey == Keys.X))
            {
                IsCommandDown = ((KeyboardInfo.IsPressed(Keys.ControlKey))
                    || (KeyboardInfo.IsPressed(Keys.LWin)));
            }
            else
            {
                IsCommandDown = (!KeyboardInfo.IsPressed(Keys.Menu)) &&
                    ((KeyboardInfo.IsPressed(Keys.ControlKey))
                    || (KeyboardInfo.IsPressed(Keys.LWin)));
            }

            switch (ShortcutKey)
            {
                // Opens the context menu at the caret rather than at the pointer.
                case Keys.Apps:
                    {
                        this.UpdateMenu();
                        this.Controls.HostControl.ShowPopup(this.MyMenu, this,
                            new HCPoint(this.CarotBox.Left, this.CarotBox.Top + (this.CarotBox.Height / 2)));
                        break;
                    }

                case Keys.Z:
                    {
                        if (!this.ReadOnly)
                        {
                            if (IsCommandDown)
                            {
                                this.Undo();
                                this.Invalidate();
                                return true;
                            }
                        }
                    }
                    break;

                case Keys.Y:
                    {
                        if (!this.ReadOnly)
                        {
                            if (IsCommandDown)
                            {
                                this.Redo();
                                this.Invalidate();
                                return true;
                            }
                        }
                    }
                    break;

                case Keys.V:
                    {
                        if (!this.ReadOnly)
                        {
                            if (IsCommandDown)
                            {
                                this.Paste();
                                return true;
                            }
                        }
                    }
                    break;

                // Ctrl+Insert copies and Shift+Insert pastes. Insert is reported as handled even
                // when neither applies.
                case Keys.Insert:
                    {
                        if (IsCommandDown)
                        {
                            var Text = this.SelectedText;

                            if (!string.IsNullOrEmpty(Text))
                            {
                                HCClipboard.SetText(Text);
                            }
                        }
                        else if (!this.ReadOnly)
                        {
                            if (KeyboardInfo.IsPressed(Keys.ShiftKey))
                            {
                                this.Paste();
                            }
                        }

                        return true;
                    }

                case Keys.X:
                    {
                        if (IsCommandDown)
                        {
                            var Text = this.SelectedText;

                            if (!string.IsNullOrEmpty(Text))
                            {
                                HCClipboard.SetText(Text);
                                if (!this.ReadOnly)
                                {
                                    this.AddText(string.Empty);
                                    this.Invalidate();
                                }
                            }
                            return true;
                        }
                    }
                    break;

                case Keys.Left:
                    {
                        this.GoLeft();
                        return true;
                    }

                case Keys.Right:
                    {
                        this.GoRight();
                        return true;
                    }
                case Keys.Home:
                    {
                        this.GoHome();
                        return true;
                    }
                case Keys.End:
                    {
                        this.GoEnd();
                        return true;
                    }
                case Keys.Up:
                    {
                        this.GoUp();
                        return true;
                    }
                case Keys.Down:
                    {
                        this.GoDown();
                        return true;
                    }

                // Page Up and Page Down are five single-line moves, so each also resets the blink,
                // applies the Shift selection rule and may call AddHistory.
                case Keys.PageUp:
                    {
                        for (int I = 0; I < 5; I++)
                        {
                            this.GoUp();
                        }
                        return true;
                    }
                case Keys.PageDown:
                    {
                        for (int I = 0; I < 5; I++)
                        {
                            this.GoDown();
                        }
                        return true;
                    }
                // Shift+Delete cuts. A read-only box still copies. A plain Delete deletes forward
                // unless ReadOnly.
                case Keys.Delete:
                    {
                        if (KeyboardInfo.IsPressed(Keys.ShiftKey))
                        {
                            var Text = this.SelectedText;

                            if (!string.IsNullOrEmpty(Text))
                            {
                                HCClipboard.SetText(Text);
                                if (!this.ReadOnly)
                                {
                                    this.AddText(string.Empty);
                                    this.Invalidate();
                                }
                            }
                        }
                        else if (!this.ReadOnly)
                        {
                            this.GoDelete();
                        }
                        return true;
                    }
                default:
                    switch (ShortcutKey)
                    {
                        // Keys.Tab's value, 9, is the tab character code, so AddChar inserts a
                        // tab. When tabs are not allowed the method returns false and leaves Tab
                        // to the caller.
                        case Keys.Tab:
                            {
                                if ((!this.ReadOnly) && this.AllowTab)
                                {
                                    this.AddChar((int)keyData.GetFirstKey());
                                    this.Invalidate();
                                    return true;
                                }
                            }
                            break;
                        // Only multiline boxes insert a line break and consume Return. A
                        // single-line box reports the key and returns false, and OnKeyUp later
                        // raises OnEnterPressed.
                        case Keys.Return:
                            {
                                if (!this.ReadOnly)
                                {
                                    if (this.Multiline)
                                    {
                                        this.AddEnter();
                                        if (this.OnKeyPressed != null)
                                        {
                                            this.OnKeyPressed(this, (int)Keys.Return);
                                        }
                                        return true;
                                    }
                                    else
                                    {
                                        if (this.OnKeyPressed != null)
                                        {
                                            this.OnKeyPressed(this, (int)Keys.Return);
                                        }
                                    }
                                }
                            }
                            break;
                        case Keys.Menu:
                            {
                                this.UpdateMenu();
                                this.Controls.HostControl.ShowPopup(this.MyMenu, this,
                                    new HCPoint(this.CarotBox.Left, this.CarotBox.Top + (this.CarotBox.Height / 2)));
                                break;
                            }

                        // Escape is reported to OnKeyPressed only when editable and is never
                        // consumed here.
                        case Keys.Escape:
                            {
                                if ((!this.ReadOnly) && (this.OnKeyPressed != null))
                                {
                                    this.OnKeyPressed(this, (int)Keys.Escape);
                                }
                            }
                            break;
                        case Keys.A:
                            {
                                if (IsCommandDown)
                                {
                                    this.SelectAll();
                                    return true;
                                }
                            }
                            break;
                        case Keys.B:
                            {
                                if (IsCommandDown)
                                {
                                    this.SelectNone();
                                    return true;
                                }
                            }
                            break;
                        case Keys.C:
                            {
                                if (IsCommandDown)
                                {
                                    if (IsCommandDown)
                                    {
                                        var Text = this.SelectedText;

                                        if (!string.IsNullOrEmpty(Text))
                                        {
                                            HCClipboard.SetText(Text);
                                        }
                                    }

                                    return true;
                                }
                            }
                            break;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Inserts clipboard text in place of the selection through AddText. Callers check ReadOnly
        /// before calling.
        /// </summary>
        void Paste()
        {
            if (HCClipboard.ContainsText())
            {
                this.AddText(HCClipboard.GetText());
                this.Invalidate();
            }
        }

		/// <summary>
		/// Restarts the blink and raises OnEnterPressed or OnEscapePressed on release of those
		/// keys, before the base handling.
		/// </summary>
		public override void OnKeyUp(HCKeyEvent e)
        {
            this.ResetTimer();
            if (e.Key.IsReturn)
            {
                if (this.OnEnterPressed != null)
                {
                    this.OnEnterPressed(this);
                }
            }
            else if (e.Key.IsEscape)
            {
                if (this.OnEscapePressed != null)
                {
                    this.OnEscapePressed(this);
                }
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Character filter for KeyboardType. Code 8 (backspace) always passes so restricted boxes
        /// can still delete. Text and unlisted types accept everything.
        /// </summary>
        private bool AllowKey(char NewKey)
        {
            if (NewKey == 8)
            {
                return true;
            }

            switch (KeyboardType)
            {
                // Name allows letters, character code 39 (apostrophe), hyphen and space.
                case KeyboardTypes.Name:
                    {
                        if (!char.IsLetter(NewKey) &&
                            (NewKey != 39) &&
                            (NewKey != '-') &&
                            (NewKey != ' '))
                        {
                            return false;
                        }
                        break;
                    }
                case KeyboardTypes.EMail:
                    {
                        if (!char.IsLetterOrDigit(NewKey) &&
                            (NewKey != '@') && (NewKey != '.') &&
                            (NewKey != '-') && (NewKey != '_'))
                        {
                            return false;
                        }

                        break;
                    }
                case KeyboardTypes.Url:
                    {
                        if (!char.IsLetterOrDigit(NewKey) &&
                            (NewKey != ':') &&
                            (NewKey != '-') && (NewKey != '_') &&
                            (NewKey != '+') && (NewKey != '=') &&
                            (NewKey != '?') && (NewKey != '/') &&
                            (NewKey != '.'))
                        {
                            return false;
                        }
                        break;
                    }
                case KeyboardTypes.Number:
                    {
                        if (!char.IsDigit(NewKey))
                        {
                            return false;
                        }
                        break;
                    }
                case KeyboardTypes.Decimal:
                    {
                        if (!char.IsDigit(NewKey) &&
                            (NewKey != '.'))
                        {
                            return false;
                        }
                        break;
                    }
                case KeyboardTypes.NumberPM:
                    {
                        if (!char.IsDigit(NewKey) &&
                            (NewKey != '+') &&
                            (NewKey != '-'))
                        {
                            return false;
                        }
                        break;
                    }
                case KeyboardTypes.DecimalPM:
                    {
                        if (!char.IsDigit(NewKey) &&
                            (NewKey != '.') &&
                            (NewKey != '+') &&
                            (NewKey != '-'))
                        {
                            return false;
                        }
                        break;
                    }
                case KeyboardTypes.PhoneNumber:
                    {
                        if (!char.IsDigit(NewKey) &&
                            (NewKey != '(') && 
                            (NewKey != '+') &&
                            (NewKey != ')') &&
                            (NewKey != ' '))
                        {
                            return false;
                        }
                        break;
                    }
                case KeyboardTypes.Postcode:
                    {
                        if (!char.IsLetterOrDigit(NewKey) &&
                            (NewKey != ' '))
                        {
                            return false;
                        }
                        break;
                    }
                // This filter belongs to the KeyboardTypes.Password input type and allows only
                // letters and digits; masking is controlled separately by the Password property.
                case KeyboardTypes.Password:
                    {
                        if (!char.IsLetterOrDigit(NewKey))
                        {
                            return false;
                        }
                        break;
                    }
                case KeyboardTypes.Username:
                    {
                        if (!char.IsLetterOrDigit(NewKey) &&
                            (NewKey != ' ') &&
                            (NewKey != '-') && (NewKey != '_'))
                        {
                            return false;
                        }
                        break;
                    }
                case KeyboardTypes.Text:
                default:
                    {
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// Inserts typed characters when editable and allowed by AllowKey, then reports the key to
        /// OnKeyPressed in every case.
        /// </summary>
        public override void OnKeyPress(HCKeyEvent e)
        {
            this.ResetTimer();
            if (!this.ReadOnly)
            {
                if (AllowKey(e.KeyChar))
                {
                    // Drops whitespace other than space, such as tab and line feed, which
                    // ProcessCmdKey handles. Backspace is not whitespace, so it reaches AddChar
                    // and deletes.
                    if ((e.KeyChar == ' ') ||
                        !string.IsNullOrEmpty(e.KeyChar.ToString().Trim()))
                    {
                        int TempAsk = (int)e.KeyChar;
                        this.AddChar(TempAsk);
                        this.Invalidate();
                    }
                }
            }

            if (this.OnKeyPressed != null)
            {
                this.OnKeyPressed(this, (int)e.KeyChar);
            }
        }

        //This is from keypressed
        private void AddChar(int L)
        {
            // Applies one character code: 8 (Back) and 127 delete, other codes insert. With a
            // selection the selection is replaced by rebuilding the text; without one only the
            // caret line changes in place. Codes equal to Keys.Enter or Keys.Cancel are ignored.
            AddedText = true;

            if ((L == (int)Keys.Enter) ||
                (L == (int)Keys.Cancel))
            {
                return;
            }
            {
                int End = this.GetPos(this.SelectPos, this.SelectLine);
                StringPlus BeforeText = new StringPlus(string.Empty);
                StringPlus AfterText = new StringPlus(string.Empty);

                // Replacing a selection goes through SplitText and SetText. SetText runs Parse, so
                // the Parse call below is needed only for the in-place branch.
                if (this.MySelectionStart != End)
                {

                    int NewStartX = this.SplitText(this.MySelectionStart, End,
                        ref BeforeText, ref AfterText);

                    // Deleting a selection leaves the caret at its lower offset; typing over it
                    // leaves the caret one past the new character.
                    if ((L == (int)Keys.Back) ||
                        (L == 127))
                    {
                        this.SetText(BeforeText + AfterText, false);
                        this.SetPos(NewStartX);
                    }
                    else
                    {
                        this.SetText(BeforeText + new StringPlus((char)L) + AfterText, false);
                        this.SetPos(NewStartX + (1));
                    }
                    this.MySelectionStart = this.GetPos(this.SelectPos, this.SelectLine);
                }
                else
                {
                    // Without a selection, 127 is handled the same way as backspace: the character
                    // before the caret is removed.
                    BeforeText = MyLines[SelectLine].Substring(0, SelectPos);
                    AfterText = MyLines[SelectLine].Substring(this.SelectPos);

                    if ((L == (int)Keys.Back) ||
                        (L == 127))
                    {
                        if (this.SelectPos > 0)
                        {
                            MyLines[SelectLine] = BeforeText.Substring(0, BeforeText.Length - 1) + AfterText;
                            this.SelectPos = this.SelectPos - 1;
                        }
                        else
                        {
                            // At column 0 in multiline mode the line is joined onto the previous
                            // one and the caret lands at the join point. On the first line, or in
                            // a single-line box, nothing changes.
                            if (this.Multiline)
                            {
                                if (SelectLine > 0)
                                {
                                    SelectLine = SelectLine - 1;
                                    SelectPos = MyLines[SelectLine].Length;
                                    MyLines[SelectLine] =
                                        MyLines[SelectLine] + AfterText;
                                    MyLines.RemoveAt(SelectLine + 1);
                                }
                            }
                        }
                        this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);
                    }
                    else
                    {
                        // Insertions stop at MaxLength and, separately, when the caret line
                        // already holds 5000 characters.
                        if ((this.MaxLength == -1) ||
                            (this.Text.Length < this.MaxLength))
                        {
                            if (this.MyLines[SelectLine].Length < 5000)
                            {
                                MyLines[SelectLine] = BeforeText + new StringPlus((char)L) + AfterText;
                                this.SelectPos = this.SelectPos + 1;
                                this.MySelectionStart = GetPos(this.SelectPos, this.SelectLine);
                            }
                        }
                    }

                    // Recolours after the in-place edit, since MyLines changed without SetText.
                    Parse();
                }

                if (this.TextChanged != null)
                {
                    this.TextChanged(this);
                }
            }
        }

		/// <summary>
		/// Adds a tab at the start of every line from the anchor line to the caret line and shifts
		/// both selection ends so they stay on the same characters.
		/// </summary>
		public void Indent()
		{
			// Records pending changes before this one so the indent can be undone as its own step.
			AddHistory();
			AddedText = true;
			
            int SelectedStart = GetSelStartLine();
            int SelectedEnd = GetSelEndLine();
            // The direction is decided by line, so a selection inside one line counts as forward.
            bool NewSelectedStart = SelectedStart <= SelectedEnd;
            if (!NewSelectedStart)
            {
                int TempLine = SelectedStart;
                SelectedStart = SelectedEnd;
                SelectedEnd = TempLine;
            }
            
            int Count;
            for (Count = SelectedStart; Count <= SelectedEnd; Count++)
            {
                this.MyLines[Count] = new StringPlus("	") + this.MyLines[Count];
            } 
            int TotalChanged = SelectedEnd - SelectedStart + 1;
            
            // Forward: the anchor's line gained one tab, so anchor and caret each move 1.
            // Backward: the anchor is on the last changed line, so it moves by the number of lines
            // changed. Example: 3 lines changed gives +3.
            if (NewSelectedStart)
            {
                this.MySelectionStart++;
                this.SelectPos += 1;
            }
            else
            {
                this.MySelectionStart += TotalChanged;
                this.SelectPos += 1;	//This is different
            }
            
            Parse();
			
			this.Invalidate();
		}

        /// <summary>
        /// Removes one leading tab or space from each selected line and moves the selection ends
        /// back when any line changed. When nothing changed, nothing moves and there is no repaint.
        /// </summary>
        public void Unindent()
        {
            AddHistory();
            AddedText = true;

            int StartLine = GetSelStartLine();
            int EndLine = GetSelEndLine();
            int StartPos = GetSelStartLinePos();
            bool NewSelectedStart = StartLine <= EndLine;
            if (!NewSelectedStart)
            {
                int TempLine = StartLine;
                StartLine = EndLine;
                EndLine = TempLine;
            }

            int Count;
            int Changed = 0;
            for (Count = StartLine; Count <= EndLine; Count++)
            {
                // Only one character is removed per line, whether it is a tab or a space.
                if (this.MyLines[Count].StartsWith("	")
                    || this.MyLines[Count].StartsWith(" "))
                {
                    Changed++;
                    this.MyLines[Count] = this.MyLines[Count].Substring(1);
                }
            }

            
            if (Changed > 0)
            {
                if (NewSelectedStart)
                {
                    this.MySelectionStart--;
                    if (SelectPos > 0)
                    {
                        this.SelectPos -= 1;
                    }
                }
                else
                {
                    this.MySelectionStart -= Changed;
                    if (SelectPos > 0)
                    {
                        this.SelectPos -= 1;
                    }
                }

                // StartPos is the anchor's column before the change, and the anchor is not allowed
                // to drop below that value.
                if (this.MySelectionStart < StartPos)
                {
                    this.MySelectionStart = StartPos;
                }

                Parse();

                this.Invalidate();
            }
        }

        /// <summary>
        /// Prefixes "//" to every line from anchor line to caret line, shifting the selection by 2
        /// per affected line on the anchor side, the same way as Indent.
        /// </summary>
        public void Comment()
        {
            AddHistory();
            AddedText = true;

            int SelectedStart = GetSelStartLine();
            int SelectedEnd = GetSelEndLine();
            bool NewSelectedStart = SelectedStart <= SelectedEnd;
            if (!NewSelectedStart)
            {
                int TempLine = SelectedStart;
                SelectedStart = SelectedEnd;
                SelectedEnd = TempLine;
            }

            int Count;
            for (Count = SelectedStart; Count <= SelectedEnd; Count++)
            {
                this.MyLines[Count] = new StringPlus("//") + this.MyLines[Count];
            }
            int TotalChanged = SelectedEnd - SelectedStart + 1;

            if (NewSelectedStart)
            {
                // Forward selections shift both ends by the 2 characters added to the anchor line.
                this.MySelectionStart += 2;
                this.SelectPos += 2;
            }
            else
            {
                this.MySelectionStart += TotalChanged * 2;
                this.SelectPos += 2;	//This is different
            }

            Parse();

            this.Invalidate();
        }

        /// <summary>
        /// Removes a leading "//" from each selected line that has one, and adjusts the selection
        /// as Unindent does but in steps of 2. The caret column moves back only when it is above 1.
        /// </summary>
        public void Uncomment()
        {
            AddHistory();
            AddedText = true;

            int StartLine = GetSelStartLine();
            int EndLine = GetSelEndLine();
            int StartPos = GetSelStartLinePos();
            bool NewSelectedStart = StartLine <= EndLine;
            if (!NewSelectedStart)
            {
                int TempLine = StartLine;
                StartLine = EndLine;
                EndLine = TempLine;
            }

            int Count;
            int Changed = 0;
            for (Count = StartLine; Count <= EndLine; Count++)
            {
                if (MyLines[Count].StartsWith("//"))
                {
                    Changed++;
                    this.MyLines[Count] = this.MyLines[Count].Substring(2);
                }
            }


            if (Changed > 0)
            {
                if (NewSelectedStart)
                {
                    this.MySelectionStart -= 2;
                    if (SelectPos > 1)
                    {
                        this.SelectPos -= 2;
                    }
                }
                else
                {
                    this.MySelectionStart -= Changed * 2;
                    if (SelectPos > 1)
                    {
                        this.SelectPos -= 2;
                    }
                }

                if (this.MySelectionStart < StartPos)
                {
                    this.MySelectionStart = StartPos;
                }

                Parse();

                this.Invalidate();
            }
        }

        /// <summary>
        /// Finds the line holding the anchor offset. An offset equal to a line's length (its end)
        /// belongs to that line, and an offset past every line returns 0.
        /// </summary>
        private int GetSelStartLine()
        {
            int Pos = 0;
            int NewSelection = this.MySelectionStart;

            for (int I = 0; I < MyLines.Count; I++)
            {
                if (NewSelection <= Pos + MyLines[I].Length)
                {
                    return I;
                }
                Pos += MyLines[I].Length + 2;
            }

            return 0;
        }

        /// <summary>
        /// Gives the anchor's column within its line, using the same scan as GetSelStartLine, or 0
        /// when the offset is past the end.
        /// </summary>
        private int GetSelStartLinePos()
        {
            int Pos = 0;
            int NewSelection = this.MySelectionStart;

            for (int I = 0; I < MyLines.Count; I++)
            {
                if (NewSelection <= Pos + MyLines[I].Length)
                {
                    return NewSelection - Pos;
                }
                Pos += MyLines[I].Length + 2;
            }

            return 0;
        }

        /// <summary>
        /// Line holding the caret's flat offset. It matches SelectLine for any valid caret and is
        /// used so the indent and comment tools compute both ends the same way.
        /// </summary>
        private int GetSelEndLine()
        {
            int Pos = 0;
            int NewSelection = this.GetPos(this.SelectPos, this.SelectLine);

            for (int I = 0; I < MyLines.Count; I++)
            {
                if (NewSelection <= Pos + MyLines[I].Length)
                {
                    return I;
                }
                Pos += MyLines[I].Length + 2;
            }

            return 0;
        }

		/// <summary>
		/// Replaces the selection, or inserts at the caret when nothing is selected, with L. The
		/// caret lands after the new text, the anchor collapses onto it, and TextChanged is raised.
		/// </summary>
		public void AddText(string L)
        {
			AddedText = true;

            int End = this.GetPos(this.SelectPos, this.SelectLine);

            StringPlus BeforeText = new StringPlus(string.Empty);
            StringPlus AfterText = new StringPlus(string.Empty);

            // SplitText orders the anchor and caret itself, so the selection direction does not
            // matter.
            int NewStartX = this.SplitText(this.MySelectionStart, End,
                ref BeforeText, ref AfterText);

            // The full rebuild means MaxLength truncation, the single-line first-line rule and
            // reparsing all apply to inserted text.
            this.SetText(BeforeText + new StringPlus(L) + AfterText, false);
            
            if (L == null)
            {
                this.SetPos(NewStartX);
            }
            else
            {
                this.SetPos(NewStartX + L.Length);
            }

            this.MySelectionStart = this.GetPos(this.SelectPos, this.SelectLine);

            if (this.TextChanged != null)
            {
                this.TextChanged(this);
            }
        }

        /// <summary>
        /// Text between the anchor and caret offsets, taken from the "\r\n"-joined Text so that
        /// line breaks come out as two characters. It is empty when nothing is selected or the
        /// upper offset is past the text.
        /// </summary>
        public string SelectedText
        {
            get
            {
                int End1 = this.MySelectionStart;
                int End2 = this.GetPos(this.SelectPos, this.SelectLine);

                if (End1 == End2)
                {
                    return string.Empty;
                }

                int End3;
                if (End1 > End2)
                {
                    End3 = End1;
                    End1 = End2;
                    End2 = End3;
                }

                string Temp = this.Text;

                // The second test is End2 <= Temp.Length written another way, so Substring stays
                // in range.
                if ((End1 >= 0) &&
                    ((End2 - End1) <= (Temp.Length - End1)))
                {
                    return Temp.Substring(End1, End2 - End1);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Builds the text before the lower offset and after the higher one, with "\r\n" between
        /// lines, and returns the lower offset. Example: lines "ab", "cd", Start 1 and End 5 give
        /// Left "a" and Right "d", so removing the selection leaves "ad".
        /// </summary>
        private int SplitText(int Start, int End, ref StringPlus LeftText, ref StringPlus RightText)
        {
            int TempEnd;
            if (Start > End)
            {
                TempEnd = Start;
                Start = End;
                End = TempEnd;
            }

            int Count = 0;
            // Copies whole lines with their breaks until it reaches the line holding Start, then
            // takes that line up to Start.
            for (int I = 0; I < this.MyLines.Count; I++)
            {
                if (Start <= Count + this.MyLines[I].Length)
                {
                    LeftText = LeftText + this.MyLines[I].Substring(0, Start - Count);
                    break;
                }

                LeftText = LeftText + this.MyLines[I] + new StringPlus("\r\n");
                Count += this.MyLines[I].Length + 2;
            }

            Count = 0;
            // Takes the tail of the line holding End, then each later line prefixed with a break.
            for (int I = 0; I < this.MyLines.Count; I++)
            {
                if (End - Count >= 0)
                {
                    if (End - Count < this.MyLines[I].Length)
                    {
                        RightText = RightText + this.MyLines[I].Substring(End - Count);
                    }
                }
                else if (End < Count)
                {
                    RightText = RightText + new StringPlus("\r\n") + this.MyLines[I];
                }
                Count += this.MyLines[I].Length + 2;
            }

            return Start;
        }

        /// <summary>
        /// Paints the background for the current state, works out horizontal and vertical scrolling
        /// around the caret line, then draws the gutter, striped lines with selection and caret,
        /// the scrollbar thumb, the clear button and the border. Errors are logged with the text
        /// left out for password boxes.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            e.Graphics.Smooth();
            try
            {
                // The block is one pixel smaller than the control so borders drawn on it stay
                // inside.
                HCRectangle Block = new HCRectangle(0, 0, this.Width - 1, this.Height - 1);

                // BackColor is passed on to the clear button's gradient so it fades into whichever
                // background was painted.
                HCColor BackColor = ArtColors.Input;
                if (this.Enabled)
                {
                    if (this.MyCustom)
                    {
                        if (this.Focused && this.MyCustomFocus)
                        {
                            e.Graphics.FillFlatRectangle(this.CFocusBackBrush, Block);
                            BackColor = this.CFocusBackBrush.Color;
                        }
                        else if (this.MyOver && this.MyCustomOver)
                        {
                            e.Graphics.FillFlatRectangle(this.COverBackBrush, Block);
                            BackColor = this.COverBackBrush.Color;
                        }
                        else
                        {
                            e.Graphics.FillFlatRectangle(this.CBackBrush, Block);
                            BackColor = this.CBackBrush.Color;
                        }

                        if (CBorderPen == null)
                        {
                            Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, Block);
                        }
                        else
                        {
                            // With a custom border the inner shadow is inset by the pen width
                            // minus one so the border does not cover it.
                            var Inset = (int)CBorderPen.Width - 1;
                            Art.FillCutout(e.Graphics, ArtColors.ShadowBrush,
                                new HCRectangle(Block.Left + Inset, Block.Top + Inset,
                                Block.Width - Inset - Inset, Block.Height - Inset - Inset));
                        }
                    }
                    else
                    {
                        e.Graphics.FillFlatRectangle(ArtColors.InputBrush, Block);
                        Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, Block);
                    }
                }

                // Reserves room for the clear button on the right whenever it can appear, so the
                // caret scrolls into view left of it.
                int TempEndX = this.Width;
                if (this.AllowClear)
                {
                    if ((!this.ReadOnly) && this.Enabled)
                    {
                        if (this.Focused || this.MyOver)
                        {
                            TempEndX = TempEndX - (int)(Art.PropertySmallHeight * 0.6);
                        }
                    }
                }



                if (this.StartLine > this.MyLines.Count)
                {
                    this.StartLine = this.MyLines.Count;
                }

                StringPlus BeforeText = new StringPlus(string.Empty);
                StringPlus AfterText = new StringPlus(string.Empty);
                StringPlus LineText = new StringPlus(string.Empty);

                // Caret offset, passed to DrawString as the other end of the selection.
                int SelectEnd = GetPos(SelectPos, SelectLine);

                HCBrush SubFontBrush = null;
                if (this.Enabled)
                {
                    if (MyCustom)
                    {
                        if (this.Focused && MyCustomFocus)
                        {
                            SubFontBrush = this.CFocusFontBrush;
                        }
                        else if (this.MyOver && MyCustomOver)
                        {
                            SubFontBrush = this.COverFontBrush;
                        }
                        else
                        {
                            SubFontBrush = this.CFontBrush;
                        }
                    }
                    else
                    {
                        SubFontBrush = ArtColors.InputTextBrush;
                    }
                }
                else
                {
                    // A disabled box draws text in a fixed grey brush and skips the background and
                    // border.
                    SubFontBrush = ArtColors.CurrentGUI.GetBrush(128);
                }

                // Only the caret line is split here; it is drawn in two pieces so the caret can go
                // between them.
                if (this.Password)
                {
                    BeforeText = new StringPlus(PasswordChar, this.SelectPos);
                    AfterText = new StringPlus(PasswordChar, this.MyLines[this.SelectLine].Length - this.SelectPos);
                }
                else
                {
                    LineText = MyLines[this.SelectLine];
                    BeforeText = LineText.Substring(0, this.SelectPos);
                    LineText = this.MyLines[this.SelectLine];
                    AfterText = LineText.Substring(this.SelectPos);
                }


                HCSizeD BeforeSize;
                HCSizeD AfterSize;

                BeforeSize = MeasureString(e.Graphics, BeforeText);
                AfterSize = MeasureString(e.Graphics, AfterText);

                double TotalWidth = BeforeSize.Width + AfterSize.Width;

                int CalcX = this.PaddingLeft;
                int CalcY = this.Padding;
                int SubY = 0;
                int LineHeight = this.GetLineHeight();
                int TotalHeight = this.MyLines.Count * LineHeight;
                int SelectLinePos = this.SelectLine * LineHeight;
                // Same scroll rule as FindPosition, but against TempEndX so the clear button's
                // space counts. Example: TempEndX 200, Padding 2, LineHeight 14 and text before
                // the caret 300 wide give StartLeft 200 - 2 - 7 - 300 = -109, putting the caret at
                // 191.
                if (TotalWidth > (TempEndX - 10))
                {
                    if ((this.StartLeft + BeforeSize.Width) > (TempEndX - this.Padding - (LineHeight / 2.0f)))
                    {
                        this.StartLeft = TempEndX - this.Padding - (int)(LineHeight / 2.0f) - (int)BeforeSize.Width;
                    }
                    else if ((this.StartLeft + BeforeSize.Width) < this.PaddingLeft)
                    {
                        this.StartLeft = this.PaddingLeft - (int)(BeforeSize.Width);
                    }
                }
                else
                {
                    this.StartLeft = this.PaddingLeft;
                }
                // Every line is drawn from this X, so all lines scroll together, following the
                // caret line.
                CalcX = this.StartLeft;

                if (this.Multiline)
                {
                    if (TotalHeight > Height - 2)
                    {
                        CalcY = this.Padding - (this.StartLine * LineHeight);
                        if (CalcY + SelectLinePos < this.Padding)
                        {
                            this.StartLine = this.SelectLine;
                            CalcY = this.Padding - (this.StartLine * LineHeight);
                        }
                        else if (CalcY + SelectLinePos > (this.Height - this.Padding) - LineHeight)
                        {
                            this.StartLine = this.SelectLine - ((this.Height - this.Padding - this.Padding) / LineHeight) + 1;
                            CalcY = this.Padding - (this.StartLine * LineHeight);
                        }
                    }
                    else
                    {
                        StartLine = 0;
                    }
                }
                else
                {
                    // A single-line box centres its line vertically and does not scroll
                    // vertically.
                    CalcY = (Height - LineHeight) / 2;
                }

                // The gutter moves with StartLeft, so when horizontally scrolled it scrolls out of
                // view along with the text.
                if (ShowNumbers)
                {
                    e.Graphics.FillFlatRectangle(ArtColors.LightShadowBrush,
                        this.StartLeft - this.PaddingLeft, 0, 
                        this.PaddingLeft - 2, Height);
                    e.Graphics.DrawLine(ArtColors.ShadowPen,
                        this.StartLeft - MyPaddingLeft - 2, 0,
                        this.StartLeft - MyPaddingLeft - 2, Height);
                }


                // SubX is the flat offset where the current line starts. It passes every line,
                // drawn or not, so the selection tests in DrawString use the same offsets as
                // GetPos.
                int SubX = 0;
                int Count = 0;

                for (Count = 0; Count < MyLines.Count; Count++)
                {
                    SubY = CalcY + (Count * LineHeight);


                    // Lines outside the clip rectangle are skipped but still advance SubX.
                    if (SubY < (e.Clip.Bottom))
                    {
                        if (SubY > (e.Clip.Top - LineHeight))
                        {
                            if (Multiline)
                            {
                                // Odd-numbered lines get a light stripe in multiline mode.
                                if ((Count % 2) == 1)
                                {
                                    e.Graphics.FillFlatRectangle(ArtColors.LightShadowBrush,
                                        0, SubY, Width, LineHeight);
                                }
                            }

                            if (ShowNumbers)
                            {
                                e.Graphics.DrawString((Count + 1).ToString(), this.GetFont(), ArtColors.DarkShadowBrush,
                                    new HCRectangle(this.StartLeft - this.PaddingLeft + 4, SubY, this.PaddingLeft - 10, LineHeight),
                                    Art.SRFormat);
                            }

                            if (Count == SelectLine)
                            {
                                this.DrawString(e.Graphics, BeforeText, SubFontBrush, CalcX,
                                    SubY + ((LineHeight - BeforeSize.Height) / 2.0f), SubX, SelectEnd);

                                // The text after the caret starts at the line's offset plus the
                                // length of the text before it.
                                SubX += BeforeText.Length;

                                //Focus Carot before text
                                if (this.Focused)
                                {
                                    // Saved on each focused paint so VTick and the menu keys use
                                    // the latest caret position.
                                    CarotBox = new HCRectangle(CalcX + (int)BeforeSize.Width, SubY + 2, 2, LineHeight - 3);
                                    // Milliseconds is the 0 to 999 part of the elapsed time, so
                                    // the caret shows for the first half of every second since the
                                    // last reset.
                                    if (this.MyCarotTime.Milliseconds < 500)
                                    {
                                        e.Graphics.FillFlatRectangle(ArtColors.ShadowBrush, new HCRectangle(CarotBox.Left + 1, CarotBox.Top + 1,
                                        1, CarotBox.Height - 1));
                                        e.Graphics.FillFlatRectangle(ArtColors.CarotBrush, new HCRectangle(CarotBox.Left, CarotBox.Top,
                                        1, CarotBox.Height - 1));
                                    }
                                }

                                this.DrawString(e.Graphics, AfterText, SubFontBrush, CalcX + BeforeSize.Width,
                                    SubY + ((LineHeight - AfterSize.Height) / 2.0f), SubX, SelectEnd);
                                // Adding 2 accounts for the line break, keeping SubX in step with
                                // GetPos.
                                SubX += AfterText.Length + 2;
                            }
                            else
                            {
                                // Other lines in password mode are drawn as a row of mask
                                // characters of the same length.
                                if (this.Password)
                                {
                                    LineText = new StringPlus(this.PasswordChar, this.MyLines[Count].Length);
                                }
                                else
                                {
                                    LineText = this.MyLines[Count];
                                }

                                var Middle = this.MeasureString(e.Graphics, LineText);
                                this.DrawString(e.Graphics, LineText, SubFontBrush, CalcX,
                                    SubY + ((LineHeight - Middle.Height) / 2.0f), SubX, SelectEnd);
                                SubX += LineText.Length + 2;
                            }
                        }
                        else
                        {
                            SubX += MyLines[Count].Length + 2;
                        }
                    }
                    else
                    {
                        SubX += MyLines[Count].Length + 2;
                    }
                }


                //Fill remaining space
                if (Multiline)
                {
                    // Continues the stripe pattern below the last line down to the bottom of the
                    // control, using a lighter stripe when read-only.
                    while (SubY < Height - LineHeight)
                    {
                        SubY = CalcY + (Count * LineHeight);
                        if (SubY < Height)
                        {
                            if (SubY > -LineHeight)
                            {
                                if ((Count % 2) == 1)
                                {
                                    if (this.ReadOnly)
                                    {
                                        e.Graphics.FillFlatRectangle(ArtColors.VeryLightShadowBrush,
                                            0, SubY, Width, LineHeight);
                                    }
                                    else
                                    {
                                        e.Graphics.FillFlatRectangle(ArtColors.LightShadowBrush,
                                            0, SubY, Width, LineHeight);
                                    }
                                }
                            }
                        }

                        Count++;
                    }
                }

                if (ShowScrollbar)
                {
                    if (Block.Height > 6)
                    {
                        // The thumb's share of the track is the visible height over the full
                        // content height. Example: a track of 93 and 20 lines of 13 give 93 / 260
                        // = 0.36, a thumb about 33 high; at 1 or more no thumb is drawn.
                        double BarPercent = (double)(Block.Height - 6) / ((double)(this.MyLines.Count * LineHeight));

                        if (BarPercent < 1)
                        {
                            // The thumb's top is proportional to StartLine over the line count.
                            // Example: track 93, StartLine 5 of 20 give 23, drawn at Y 26 after
                            // the 3-pixel margin.
                            double BarTop = (Block.Height - 6) * ((double)(this.StartLine) / (double)(this.MyLines.Count));
                            
                            int BarWidth = SystemInformation.VerticalScrollBarWidth / 2;

                            HCRectangle BarBlock = new HCRectangle(Block.Right - 3 - BarWidth,
                                3 + (int)BarTop, BarWidth, (int)((Block.Height - 6) * BarPercent));
                            
                            Art.FillRoundRectangle(e.Graphics, ArtColors.ShadowBrush, BarBlock);
                        }
                    }
                }

                if (AllowClear)
                {
                    if ((!this.ReadOnly) && this.Enabled)
                    {
                        if (this.Focused || this.MyOver)
                        {
                            if (Text.Length > 0)
                            {
                                //Draw the gradient
                                HCRectangle GradientBox = new HCRectangle(Width - Art.PropertySmallHeight - 6, 1,
                                    Art.PropertySmallHeight + 5, Height - 2);
                                // The gradient goes from transparent to a semi-opaque background
                                // colour, fading the text under the clear button.
                                HCBrush TempBrush =
                                    new HCBrush(GradientBox, HCColors.Transparent, BackColor, 0);
                                HCColor TempBlendColor = new HCColor(180, BackColor);
                                TempBrush.LinearBlend = new HCLinearBlend(new HCColor[] {HCColors.Transparent,
								TempBlendColor, TempBlendColor},
                                    new double[] { 0f, 0.3, 1f });
                                e.Graphics.FillRectangle(TempBrush, GradientBox);
                                TempBrush.Dispose();

                                // The drawn circle uses Art.PropertyMediumHeight for its size,
                                // while OnMouseMove hit-tests a square based on
                                // Art.PropertySmallHeight; both are placed with the same inset and
                                // centring rule.
                                int Size = (int)(Art.PropertyMediumHeight * 0.5f);
                                HCRectangle CircleBox = new HCRectangle(Width - Size - (Size / 2),
                                Size / 2, Size, Size);

                                if (this.Height < Art.PropertyMediumHeight)
                                {
                                    CircleBox = new HCRectangle(Width - Size - (Size / 2),
                                    (this.Height - Size) / 2, Size, Size);
                                }

                                if (MyPressedClear)
                                {
                                    Art.DrawCircleButton(e.Graphics, CircleBox, PushButtonState.Pressed);

                                    e.Graphics.FillPath(ArtColors.GetTextBrush(false, true, false),
                                        ArtSymbols.Get(Symbols.RoundClose,
                                        new HCRectangleD(CircleBox.Left + 3, CircleBox.Top + 3,
                                        CircleBox.Width - 7, CircleBox.Height - 7)));
                                }
                                else if (MyOverClear)
                                {
                                    Art.DrawCircleButton(e.Graphics, CircleBox, PushButtonState.Over);

                                    e.Graphics.FillPath(ArtColors.GetTextBrush(true, false, false),
                                        ArtSymbols.Get(Symbols.RoundClose,
                                        new HCRectangleD(CircleBox.Left + 3, CircleBox.Top + 3,
                                        CircleBox.Width - 7, CircleBox.Height - 7)));
                                }
                                else
                                {
                                    Art.DrawCircleButton(e.Graphics, CircleBox, PushButtonState.Normal);
                                    e.Graphics.FillPath(ArtColors.GetTextBrush(false, false, false),
                                        ArtSymbols.Get(Symbols.RoundClose,
                                        new HCRectangleD(CircleBox.Left + 3, CircleBox.Top + 3,
                                        CircleBox.Width - 7, CircleBox.Height - 7)));
                                }
                            }
                        }
                    }
                }

                if (Enabled)
                {
                    // The border is drawn between Rough and Smooth; Smooth is restored afterwards,
                    // and the method began with Smooth too.
                    e.Graphics.Rough();

                    if (MyCustom)
                    {
                        if (CBorderPen != null)
                        {
                            // The custom border is inset by half the pen width, because a pen
                            // strokes both sides of the rectangle edge.
                            int Inset = (int)(CBorderPen.Width / 2f);

                            if (this.Focused && this.MyCustomFocus)
                            {
                                e.Graphics.DrawRectangle(CFocusBorderPen, new HCRectangle(Block.Left + Inset, Block.Top + Inset,
                                Block.Width - Inset - Inset, Block.Height - Inset - Inset));
                            }
                            else if (this.MyOver && this.MyCustomOver)
                            {
                                e.Graphics.DrawRectangle(COverBorderPen, new HCRectangle(Block.Left + Inset, Block.Top + Inset,
                                Block.Width - Inset - Inset, Block.Height - Inset - Inset));
                            }
                            else
                            {
                                e.Graphics.DrawRectangle(CBorderPen, new HCRectangle(Block.Left + Inset, Block.Top + Inset,
                                    Block.Width - Inset - Inset, Block.Height - Inset - Inset));
                            }
                        }
                    }
                    else
                    {
                        if (Focused)
                        {
                            e.Graphics.DrawRectangle(ArtColors.InputFocusEdgePen, new HCRectangle(
                                Block.Left + 1, Block.Top + 1, Block.Width - 2, Block.Height - 2));
                        }
                        else if (MyOver)
                        {
                            e.Graphics.DrawRectangle(ArtColors.InputOverEdgePen, new HCRectangle(
                                Block.Left + 1, Block.Top + 1, Block.Width - 2, Block.Height - 2));
                        }
                        else
                        {
                            e.Graphics.DrawRectangle(ArtColors.InputEdgePen, Block);
                        }
                    }

                    e.Graphics.Smooth();
                }

            }
            catch (System.Exception ex)
            {
                // Password text is left out of the error log; the caret, line count and anchor are
                // included.
                Tools.TrackError("TextBox " + ex.Message + " " + (this.Password ? string.Empty : this.Text) + " "
                    + this.SelectPos + "," + this.SelectLine + "," + this.MyLines.Count + ","
                    + this.MySelectionStart);
            }
        }

        /// <summary>
        /// Delete is the only key type reported to IKeyControl.
        /// </summary>
        public KeyControlTypes AllowedKeyTypes
        {
            get
            {
                return KeyControlTypes.Delete;
            }
        }

        /// <summary>
        /// Runs a named shortcut from IKeyControl and returns true when the id is known. Delete
        /// goes through AddChar(127), which with no selection removes the character before the
        /// caret, the same as backspace.
        /// </summary>
        public bool RunShortcut(string NewId)
        {
            if ((NewId != null))
            {
                // Built on first use and shared by all instances, like ChoiceKeys.
                if (ChoiceKeys2 == null)
                {
                    ChoiceKeys2 = new Dictionary<string, int>(9);
                    ChoiceKeys2.Add("Delete", 0);
                    ChoiceKeys2.Add("MoveLeft", 1);
                    ChoiceKeys2.Add("MoveRight", 2);
                    ChoiceKeys2.Add("MoveUp", 3);
                    ChoiceKeys2.Add("MoveDown", 4);
                    ChoiceKeys2.Add("SelectAll", 5);
                    ChoiceKeys2.Add("SelectNone", 6);
                    ChoiceKeys2.Add("Undo", 7);
                    ChoiceKeys2.Add("Redo", 8);
                }

                int Index;
                if (ChoiceKeys2.TryGetValue(NewId, out Index))
                {
                    switch (Index)
                    {
                        case 0:		//'Delete
                            // Unlike ProcessCmdKey, these shortcuts do not check ReadOnly.
                            this.AddChar(127);
                            this.Invalidate();

                            return true;
                        case 1:		//'Move Left
                            this.GoLeft();
                            return true;
                        case 2:		//'Move Right
                            this.GoRight();
                            return true;
                        case 3:		//'Move Up
                            this.GoUp();
                            return true;
                        case 4:		//'Move Down
                            this.GoDown();
                            return true;
                        case 5:		//'Select All
                            this.SelectAll();

                            return true;
                        case 6:		//'Select None
                            this.SelectNone();

                            return true;
                        case 7:		//'Undo
                            if (this.Undo())
                            {
                                this.Invalidate();
                            }

                            return true;
                        case 8:		//'Redo
                            if (this.Redo())
                            {
                                this.Invalidate();
                            }

                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Static lookup from RunShortcut id to switch index, filled on the first call.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, int> ChoiceKeys2;
    }
}
