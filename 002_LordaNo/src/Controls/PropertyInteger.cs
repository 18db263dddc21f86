/*
 * Edits a whole number in a row made of a label, a text box and an up/down button, keeping it
 * within the public Min and Max fields. Steps from the button, or from the text box's up/down
 * event, are added to the cached MyValue and clamped at once. Typed text is clamped only from
 * above while the box has focus. Each focused read of Value then restarts a timer whose tick
 * clamps the text against both bounds on the UI thread. OnChanged is raised for in-range changes
 * made by stepping, by typing while focused, or by leaving the box.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class PropertyInteger : HCControl, IPropertyInput
    {
        #region " Constructor "
        public PropertyInteger()
            : base()
        {
            Controls.Add(MyName);
            Controls.Add(MyTextBox);
            Controls.Add(MyMore);

            // The text box's up/down event reuses the button path, so its second argument is the
            // step to add.
            MyTextBox.OnUpDown += new VObjectInt(MyTextBox_OnUpDown);
            MyMore.Click += new VObjectInt(MyMore_Click);

            MyTextBox.Text = "0";
            Height = Art.PropertyMediumHeight;
            MyTextBox.Height = Height - 2;

            MyTextBox.TextChanged += new VObject(MyTextBox_TextChanged);
            MyTextBox.LostFocus += new VObject(MyTextBox_LostFocus);
            MyTextBox.GotFocus += new VObject(MyTextBox_GotFocus);
            DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        #endregion
        #region " Events "
        public event VObject OnChanged;
        private void MyTextBox_OnUpDown(object Value1, int Value2)
        {
            MyMore_Click(Value1, Value2);
        }
        /// <summary>
        /// The button's ForceFocus flag stays set while the text box has focus; LostFocus clears
        /// it.
        /// </summary>
        private void MyTextBox_GotFocus(object Value)
        {
            MyMore.ForceFocus = true;
        }
        /// <summary>
        /// Steps from MyValue, not from the text, then clamps: with MyValue 98, step 5 and Max 100,
        /// the result is 100. When the formatted result already equals the text, as on repeated
        /// clicks at a bound, nothing is stored and OnChanged is not raised. Otherwise the whole
        /// text is selected so typing replaces it.
        /// </summary>
        private void MyMore_Click(object Value1, int Value2)
        {
            MyTextBox.Focus();

            int NewValue = MyValue + Value2;
            if (NewValue > Max) NewValue = Max;
            else if (NewValue < Min) NewValue = Min;

            if (ValueToString(NewValue) != MyTextBox.Text)
            {
                MyValue = NewValue;
                MyTextBox.Text = ValueToString(NewValue);
                MyTextBox.SelectionStart = 0;
                MyTextBox.SelectionLength = MyTextBox.Text.Length;

                if (OnChanged != null) OnChanged(this);
            }
        }
        /// <summary>
        /// With IsPercent set, 50 is shown as "50%"; otherwise it is shown as "50".
        /// </summary>
        private string ValueToString(int NewValue)
        {
            if (IsPercent)
                return NewValue.ToString() + "%";
            else
                return NewValue.ToString();
        }
        private void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertyMediumHeight;
            MyTextBox.Height = Height - 2;
        }
        #endregion
        #region " Properties "
        protected override void OnEnabledChanged()
        {
            MyTextBox.Enabled = Enabled;
        }
        public PeldeLia.Languages.LangText Help { get { return MyName.Help; } set { MyName.Help = value; } }
        public override void OnMouseDown(HCMouseEvent e)
        {
            MyTextBox.Focus();
            base.OnMouseDown(e);
        }
        private void HippoSettings_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        public PeldeLia.Languages.LangText Name { get { return MyName.Text; } set { MyName.Text = value; } }
        /// <summary>
        /// Releases the timer when the object is collected without Dispose having cleared it.
        /// </summary>
        ~PropertyInteger()
        {
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }
        /// <summary>
        /// Stops any pending clamp tick, then unsubscribes with fresh delegates, which match the
        /// constructor's by target and method.
        /// </summary>
        public override void Dispose()
        {
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
            DrarevexSettings.OnLanguageChanged -= new VEmpty(HippoSettings_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }
        #endregion
        #region " Event Method "
        /// <summary>
        /// Commits the typed number: Value re-reads the text, and a difference from the cached
        /// value raises OnChanged when it is in range.
        /// </summary>
        private void MyTextBox_LostFocus(object sender)
        {
            MyMore.ForceFocus = false;
            int OldValue = MyValue;
            MyValue = Value;
            if (MyValue != OldValue)
            {
                // OnChanged fires only for values within Min..Max.
                if (OnChanged != null && MyValue >= Min && MyValue <= Max) OnChanged(this);
            }
        }
        private void MyTextBox_TextChanged(object sender)
        {
            // OnChanged is raised here only while the box is focused, so text written while it is
            // unfocused updates MyValue silently.
            if (Value != MyValue)
            {
                MyValue = Value;
                if (OnChanged != null && MyTextBox.Focused && MyValue >= Min && MyValue <= Max) OnChanged(this);
            }
        }
        #endregion
        #region " Private Methods & Variables "

        /// <summary>
        /// Last known number; stepping adds to it, and an empty text box reads as it.
        /// </summary>
        private int MyValue;
        /// <summary>
        /// Deferred clamp timer, created by the Value getter while focused and disposed by its own
        /// tick, by Dispose or by the finalizer.
        /// </summary>
        private HCSafeTimer MyTimer;
        /// <summary>
        /// Public fields with defaults 0 to int.MaxValue; NameWidth sets the label column used by
        /// OnResize.
        /// </summary>
        public int Max = int.MaxValue, Min = 0, NameWidth = 115;
        private bool MyIsPercent = false;
        private PropertyName MyName = new PropertyName();
        private HCTextBox MyTextBox = new HCTextBox();
        private UpDownButton MyMore = new UpDownButton();
        #endregion

        public bool IsPercent
        {
            get
            {
                return MyIsPercent;
            }
            set
            {
                MyIsPercent = value;
            }
        }
        public int Value
        {
            get
            {
                // An empty text box, as while the user clears it, reads as the last cached value.
                if (string.IsNullOrEmpty(MyTextBox.Text)) return MyValue;
                int NewValue = Tools.ToInt(MyTextBox.Text);
                // Unfocused reads clamp in both directions and rewrite the text. Focused reads
                // clamp only from above, so a partial entry is not forced up mid-typing: with Min
                // 10, typing "15" passes through "1", which would otherwise jump to "10".
                if (!MyTextBox.Focused)
                {
                    if (NewValue > Max) NewValue = Max;
                    else if (NewValue < Min) NewValue = Min;
                }
                else
                {
                    if (NewValue > Max) NewValue = Max;
                    // Every focused read replaces the timer, so its tick comes only after reads
                    // stop for the timer's delay; the tick then clamps from below as well.
                    if (MyTimer != null)
                    {
                        MyTimer.Dispose();
                        MyTimer = null;
                    }
                    MyTimer = new HCSafeTimer(new VObject(OnTick), 1000, 1000);
                }
                if (!MyTextBox.Focused && ValueToString(NewValue) != MyTextBox.Text)
                {
                    if (string.IsNullOrEmpty(MyTextBox.Text))
                    {
                        MyTextBox.Text = ValueToString(NewValue);
                        MyTextBox.SelectAll();
                    }
                    else
                    {
                        // The selection is saved and restored so that rewriting the text does not
                        // move the caret.
                        int MyStart = MyTextBox.SelectionStart, MyLength = MyTextBox.SelectionLength;
                        MyTextBox.Text = ValueToString(NewValue);
                        MyTextBox.SelectionStart = MyStart;
                        MyTextBox.SelectionLength = MyLength;
                    }
                }
                return NewValue;
            }
            set
            {
                // MyValue is stored first, so for an in-range value the TextChanged handler finds
                // it equal and raises no OnChanged. The value is not clamped here; a later
                // unfocused read of Value clamps it.
                if (MyValue != value)
                {
                    MyValue = value;
                    MyTextBox.Text = ValueToString(value);
                }
            }
        }
        /// <summary>
        /// Timer callback that may run off the UI thread, so the work is marshalled through Invoke;
        /// any exception just stops the timer.
        /// </summary>
        private void OnTick(object State)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new VEmpty(TSOnTick));
                }
                else
                {
                    TSOnTick();
                }
            }
            catch
            {
                if (MyTimer != null)
                {
                    MyTimer.Dispose();
                    MyTimer = null;
                }
            }
        }
        private void TSOnTick()
        {
            // Disposing first makes each timer act once, and a disposed control is left alone.
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
            if (IsDisposed) return;
            int NewValue = Tools.ToInt(MyTextBox.Text);
            // Clamps against both bounds: with Min 10, a text of "3" becomes "10" and keeps its
            // selection. The rewrite raises TextChanged, which updates MyValue.
            if (NewValue > Max) NewValue = Max;
            else if (NewValue < Min) NewValue = Min;

            if (ValueToString(NewValue) != MyTextBox.Text)
            {
                int MyStart = MyTextBox.SelectionStart, MyLength = MyTextBox.SelectionLength;
                MyTextBox.Text = ValueToString(NewValue);
                MyTextBox.SelectionStart = MyStart;
                MyTextBox.SelectionLength = MyLength;
            }
        }
        protected override void OnResize()
        {
            MyName.Bounds = new HCRectangle(0, 0, NameWidth, Height);
            // The number field is 1.75 row heights wide, truncated: a 24-pixel row gives a
            // 42-pixel field, vertically centred, with the 20-pixel-wide up/down button right
            // after it.
            int NumberWidth = (int)(Height * 1.75);
            MyTextBox.Bounds = new HCRectangle(NameWidth, (Height - MyTextBox.Height) / 2, NumberWidth, MyTextBox.Height);
            MyMore.Bounds = new HCRectangle(NameWidth + NumberWidth, 1, Height - 4, Height - 2);
        }
    }
}
