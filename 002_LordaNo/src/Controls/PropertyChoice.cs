/*
 * A property row that shows the current choice as a button with a down arrow and opens a
 * PopupCombo listing the choices, either on a mouse release over the button or on release of
 * Return. It keeps three views of the selection in step: MyValue (the last string assigned),
 * SelectedIndex into MyChoice, and the popup's CurrentSelected. Value maps a string to an index,
 * Choice replaces the list and then re-applies the previous value, and each change made by the
 * user raises OnChanged. Next and Previous cycle with wrap-around, while the Up and Down keys step
 * through RunShortcut without wrapping.
 */
using System;
using LordaNo.Forms;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class PropertyChoice : HCControl, IPropertyInput, IKeyControl
    {
        #region Constructors (1)

        public PropertyChoice()
        {
            this.Selectable = true;
            Controls.Add(MyName);
            this.Height = Art.PropertyMediumHeight;
            MyComboBox.OnSelect += MyComboBox_OnSelect;
            DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertyMediumHeight;
        }

       

        #endregion Constructors

        #region Methods (18)

        /// <summary>
        /// Each LangText is refreshed for the new language, and the array is handed to the popup
        /// again so that it shows the new texts. Because it goes straight to the popup, Sort is not
        /// re-applied.
        /// </summary>
        private void HippoSettings_OnLanguageChanged()
        {
            MyName.Refresh();
            if (Choice != null && Choice.Length > 0)
            {
                for (int i = 0; i < Choice.Length; i++)
                {
                    Choice[i].Refresh();
                }
                
                MyComboBox.Choice = Choice;
            }
            this.Invalidate();
        }

        /// <summary>
        /// Steps forward with wrap-around, so with three entries index 2 goes to 0. The entry's raw
        /// Value is compared with the Value getter, which still reports the previously selected
        /// entry with any leading "~" removed. Only when they differ is Value assigned, which
        /// re-selects the index, and OnChanged raised.
        /// </summary>
        public void Next()
        {
            if (MyChoice.Length > 0)
            {
                if (MyComboBox.CurrentSelected == MyChoice.Length - 1)
                {
                    MyComboBox.CurrentSelected = 0;
                }
                else
                {
                    MyComboBox.CurrentSelected++;
                }
                var newvalue = MyChoice[MyComboBox.CurrentSelected].Value;
                if (Value != newvalue)
                {
                    Value = newvalue;
                    this.Invalidate();
                    if (OnChanged != null)
                    {
                        OnChanged(this);
                    }
                }
            }
        }

        public void Previous()
        {
            if (MyChoice.Length > 0)
            {
                // Both "nothing selected" (-1) and the first entry wrap to the last entry.
                if (MyComboBox.CurrentSelected <= 0)
                {
                    MyComboBox.CurrentSelected = MyChoice.Length - 1;
                }
                else
                {
                    MyComboBox.CurrentSelected--;
                }
                var newvalue = MyChoice[MyComboBox.CurrentSelected].Value;
                if (Value != newvalue)
                {
                    Value = newvalue;
                    this.Invalidate();
                    if (OnChanged != null)
                    {
                        OnChanged(this);
                    }
                }
            }
        }

        protected override void OnResize()
        {
            MyName.Bounds = new HCRectangle(0, 0, 115, Height);
           
        }

        /// <summary>
        /// The button area leaves out the 115-pixel name column when ShowName is set. States are
        /// checked in the order disabled, pressed, focused, hover, normal, and focus and hover draw
        /// the same look.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            HCRectangle bounds = new HCRectangle(0, 1, Width, Height - 4);
            if (ShowName)
            {
                bounds = new HCRectangle(115, 1, Width - 115, Height - 4);
            }

            if (!Enabled)
            {
                Art.DrawButton(e.Graphics, bounds, PushButtonState.Disabled);
            }
            else if (Pressed)
            {
                Art.DrawButton(e.Graphics, bounds, PushButtonState.Pressed);
            }
            else if (Focused)
            {
                Art.DrawButton(e.Graphics, bounds, PushButtonState.Over);
            }
            else if (MyOver)
            {
                Art.DrawButton(e.Graphics, bounds, PushButtonState.Over);
            }
            else
            {
                Art.DrawButton(e.Graphics, bounds, PushButtonState.Normal);
            }




            if (SelectedIndex > -1)
            {
                // The text area stops before the square arrow area at the right of the button.
                Art.DrawTextInCenterLeft(e.Graphics, (string)MyChoice[SelectedIndex], Art.TextHeight, ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled), new HCRectangle(bounds.Left + 2, bounds.Top + 2, bounds.Width+2 - bounds.Height, bounds.Height - 4));
            }

            // The arrow is inset by a tenth of the row height above and below and shrunk by the
            // shadow offset.
            var Height2 = Height / 10;
            var arrowbounds = new HCRectangleD(bounds.Right - bounds.Height + 2, bounds.Top + 2 + Height2, bounds.Height - 4 - Art.ShadowOffset, bounds.Height - 4 - Height2 - Height2 - Art.ShadowOffset);

            e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled), ArtSymbols.Get(Symbols.Down, arrowbounds));

            base.OnRender(e);
        }

       
        protected override void OnGotFocus()
        {
            this.Invalidate();
        }

        protected override void OnLostFocus()
        {
            this.Invalidate();
        }

      

        /// <summary>
        /// Return shows the pressed look on key down and opens the popup on key up, the same as a
        /// mouse click.
        /// </summary>
        public override void OnKeyDown(HCKeyEvent e)
        {
            if(e.Key.IsReturn)
            {
                Pressed = true;
                Invalidate();
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        public override void OnKeyUp(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = false;
                Pop();
                Invalidate();
            }
            else if (e.Key.IsUp)
            {
                RunShortcut("MoveUp");
            }
            else if (e.Key.IsDown)
            {
                RunShortcut("MoveDown");
            }
        }

        /// <summary>
        /// Popups are hidden first so the list closes even when the same entry is picked again.
        /// Value2 is assigned through Value, which finds its index, and OnChanged is raised only
        /// when it differs from the current value.
        /// </summary>
        void MyComboBox_OnSelect(object Value1, string Value2)
        {
            if (Controls.HostControl != null)
            {
                Controls.HostControl.HidePopups();
            }
            if (Value != Value2)
            {
                Value = Value2;
                if (OnChanged != null)
                {
                    OnChanged(this);
                }
            }
        }

        /// <summary>
        /// Places the popup so its right side lines up near the control's right edge and its top
        /// sits just above the control's bottom; for example, Width 300 and a popup width of 200
        /// give x 114. Expects Controls.HostControl to be set.
        /// </summary>
        void Pop()
        {
            Controls.HostControl.ShowPopup(MyComboBox, this, new HCPoint(this.Width - MyComboBox.PreferredWidth + 12 + 2, this.Height - 3));

        }

        public override void Dispose()
        {
            DrarevexSettings.OnLanguageChanged -= HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            MyComboBox.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Focus is taken on any press, but the pressed look appears only when the press is over
        /// the button area.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            if (IsOverButton(e))
            {
                Pressed = true;
            }
            this.Focus();
            this.Invalidate();
        }

        /// <summary>
        /// All bounds are strict, so x 115 or y 0 count as outside. With ShowName the area is to
        /// the right of the name column, and otherwise it is the whole control.
        /// </summary>
        private bool IsOverButton(HCMouseEvent e)
        {
            if (ShowName && e.X > 115 && e.Y > 0 && e.Y < this.Height && e.X < this.Width)
            {
                return true;
            }
            if (!ShowName && e.X > 0 && e.Y > 0 && e.Y < this.Height && e.X < this.Width)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The pressed look is always cleared, but the popup opens only when the release is still
        /// over the button, so dragging off cancels it.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {

            Pressed = false;
            this.Invalidate();
            if (IsOverButton(e))
            {
                Pop();
            }
           
        }

        public override void OnMouseMove(HCMouseEvent e)
        {
            if (IsOverButton(e))
            {
                Cursor = HCCursor.Hand;
            }
            else
            {
                Cursor = HCCursor.Arrow;
            }
            base.OnMouseMove(e);
        }

        public override void OnMouseEnter()
        {
            MyOver = true;
            this.Invalidate();
        }

        public override void OnMouseLeave()
        {
            MyOver = false;
            this.Invalidate();
        }

        #endregion Methods
        public string CustomChoice
        {
            get
            {
                return MyCustomChoice;
            }
            set
            {
                MyCustomChoice = value;
            }
        }

        /// <summary>
        /// Hides or shows the label and re-runs OnResize. Rendering and hit-testing read the flag
        /// to decide whether to skip the 115-pixel column.
        /// </summary>
        public bool ShowName
        {
            get
            {
                return MyShowName;
            }
            set
            {
                MyShowName = value;
                MyName.Visible = value;
                OnResize();
            }
        }

        // Properties (7)

        public LangText Help
        {
            get
            {
                return MyName.Help;
            }
            set
            {
                MyName.Help = value;
            }
        }

        public bool Sort
        {
            get
            {
                return MySort;
            }
            set
            {
                MySort = value;
            }

        }

        public bool IsFont
        {
            get
            {
                return MyComboBox.IsFont;
            }
            set
            {
                MyComboBox.IsFont = value;
            }
        }

        public bool IsEnum
        {
            get
            {
                return MyIsEnum;
            }
            set
            {
                MyIsEnum = value;
            }

        }

        public LangText Name
        {
            get
            {
                return MyName.Text;
            }
            set
            {
                MyName.Text = value;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected, and otherwise the selected entry's Value with one
        /// leading "~" removed.
        /// </summary>
        public String Value
        {
            get
            {
                if (SelectedIndex == -1)
                {
                    return null;
                }
                else
                {
                    var result = MyChoice[SelectedIndex].Value;
                    if (result != null)
                    {
                        if (result.StartsWith("~"))
                        {
                            result = result.Substring(1);
                        }
                    }
                    return result;

                }
            }
            // Compares with MyValue, the last string assigned, not with the getter, and stores the
            // string even when no entry matches, so a later Choice can still select it. An entry
            // matches when its Value equals the string or "~" followed by it, and the first match
            // wins; for example, "Arial" selects index 1 of Times, ~Arial.
            set
            {
                if (MyValue != value)
                {
                    MyValue = value;
                    if (value == null)
                    {
                        SelectedIndex = -1;
                        MyComboBox.CurrentSelected = -1;
                    }
                    else
                    {
                        if (MyChoice != null)
                        {
                            for (int i = 0; i < MyChoice.Length; i++)
                            {
                                if (MyChoice[i].Value == value || MyChoice[i].Value == "~" + value)
                                {
                                    SelectedIndex = i;
                                    MyComboBox.CurrentSelected = i;
                                    Invalidate();
                                    return;
                                }
                            }
                        }

                        SelectedIndex = -1;
                        MyComboBox.CurrentSelected = -1;

                    }

                    Invalidate();
                }
            }
        }

        public LangText[] Choice
        {
            get
            {
                return MyChoice;
            }
            // With Sort set, the array is bubble-sorted in place by Text, ignoring case, with
            // passes repeated until one makes no swap, so the caller's array is reordered too.
            set
            {
                if (Sort && value != null)
                {
                    bool ao = false;
                    do
                    {
                        ao = false;
                        for (int e = 0; e < value.Length - 1; e++)
                        {
                            if (String.Compare(value[e].Text, value[e + 1].Text, true) > 0)
                            {
                                LangText v = value[e];
                                value[e] = value[e + 1];
                                value[e + 1] = v;
                                ao = true;
                            }
                        }
                    }
                    while (ao);
                }
                MyChoice = value;
                MyComboBox.Choice = value;
                // MyValue is cleared so the Value setter does not skip the old string.
                // Re-assigning it moves the selection to that string's index in the new list, so
                // "b" with [c, b, a] sorted to [a, b, c] ends at index 1.
                string current = MyValue;
                MyValue = null;
                SelectedIndex = -1;
                MyComboBox.CurrentSelected = -1;
                Value = current;
            }
        }

        // Fields (7)

        private string MyValue;
        private string MyCustomChoice;
        private PropertyName MyName = new PropertyName();
        private LangText[] MyChoice;
        private bool MyShowName = true;
        /// <summary>
        /// Index into MyChoice of the shown entry, or -1 for none.
        /// </summary>
        int SelectedIndex = -1;
        private bool MyPressed;

        /// <summary>
        /// Steps one entry down or up without wrapping and returns true for both ids even at the
        /// ends of the list, so the key counts as handled; any other id returns false. It sets
        /// SelectedIndex and MyValue directly rather than through the Value setter, storing the
        /// entry's string conversion.
        /// </summary>
        public bool RunShortcut(string NewId)
        {

            switch (NewId)
            {
                case "MoveDown":
                    {
                        if (SelectedIndex < MyChoice.Length - 1)
                        {
                            SelectedIndex++;
                            MyValue = (string)MyChoice[SelectedIndex];

                            Invalidate();
                            if (OnChanged != null)
                            {
                                OnChanged(this);
                            }

                        }
                        return true;
                    }
                case "MoveUp":
                    {
                        if (SelectedIndex > 0)
                        {
                            SelectedIndex--;
                            MyValue = (string)MyChoice[SelectedIndex];

                            Invalidate();
                            if (OnChanged != null)
                            {
                                OnChanged(this);
                            }
                        }
                        return true;
                    }
            }
            return false;
        }

        public KeyControlTypes AllowedKeyTypes
        {
            get
            {
                return KeyControlTypes.Move;
            }
        }

        private bool Pressed
        {
            get
            {
                return MyPressed;
            }
            set
            {
                MyPressed = value;
            }
        }

        private bool MySort;
        private bool MyIsEnum;
        private bool MyOver;
      

        private PopupCombo MyComboBox = new PopupCombo();
        public event VObject OnChanged; 
    }
}
