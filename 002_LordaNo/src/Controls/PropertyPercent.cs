/*
 * Edits a percentage through a label, a text box and a SlidePlus slider, which holds Min, Max and
 * the percent-format flag. Typing updates the slider at once. Moving the slider rewrites the text
 * only while the text box lacks focus, so typing is not overwritten. As in the integer row,
 * focused reads of Value clamp only from above and restart a timer; its tick clamps against both
 * bounds, moves the slider and raises OnChanged. MyValue caches the last number so repeated events
 * with the same value are ignored.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.CustomValues;

namespace LordaNo.Controls
{
    public class PropertyPercent : HCControl, IPropertyInput
    {
        #region " Constructor "
        public PropertyPercent()
            : base()
        {
            Controls.Add(MyName);
            Controls.Add(MyTextBox);
            Controls.Add(MySlider);

            // IsPercent is stored in the slider, so this makes ValueToString append "%", matching
            // the initial text.
            MySlider.IsPercent = true;
            MyTextBox.Text = "100%";
            MyTextBox.TextChanged += new VObject(MyTextBox_TextChanged);
            MyTextBox.LostFocus += new VObject(MyTextBox_LostFocus);
            MySlider.OnChanged += new VObject(MySlider_OnChanged);

            Height = Art.PropertyMediumHeight;
            DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        #endregion
        #region " Events "
        public event VObject OnChanged;
        private void MyTextBox_LostFocus(object sender)
        {
            // Each read of Value here may reformat the text or restart the clamp timer.
            if ((int)Value != MyValue)
            {
                MyValue = (int)Value;
                MySlider.Value = (int)Value;
                // OnChanged fires only for values within Min..Max. Typed
                // values update the slider immediately.
                if (OnChanged != null && MyValue >= Min && MyValue <= Max) OnChanged(this);
            }
        }
        private void MyTextBox_TextChanged(object sender)
        {
            if ((int)Value != MyValue)
            {
                MyValue = (int)Value;
                MySlider.Value = (int)Value;
                // Only changes made while the user is typing raise OnChanged here; unfocused
                // changes come from the slider handler, which raises OnChanged itself.
                if (OnChanged != null && MyTextBox.Focused && MyValue >= Min && MyValue <= Max) OnChanged(this);
            }
        }
        /// <summary>
        /// Releases the timer when the object is collected without Dispose having cleared it.
        /// </summary>
        ~PropertyPercent()
        {
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }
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
        /// <summary>
        /// Timer callback that may run off the UI thread, so the tick is marshalled through Invoke;
        /// any exception stops the timer.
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
            // Disposing first makes each timer act once, and nothing is done after the control is
            // disposed.
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
            if (IsDisposed) return;
            int NewValue = Tools.ToInt(MyTextBox.Text);
            if (NewValue > Max) NewValue = Max;
            else if (NewValue < Min) NewValue = Min;

            // With Max 200, a typed 250 stays in the box until this tick rewrites it, moves the
            // slider to 200 and raises OnChanged.
            if (ValueToString(NewValue) != MyTextBox.Text)
            {
                int MyStart = MyTextBox.SelectionStart, MyLength = MyTextBox.SelectionLength;
                MyTextBox.Text = ValueToString(NewValue);
                MyTextBox.SelectionStart = MyStart;
                MyTextBox.SelectionLength = MyLength;
                MySlider.Value = NewValue;
                if (OnChanged != null) OnChanged(this);
            }
        }
        private void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertyMediumHeight;
        }
        #endregion
        #region " Properties "
        /// <summary>
        /// NotifyOnRelease, IsPercent, Min and Max are all stored in the slider.
        /// </summary>
        public bool NotifyOnRelease { get { return MySlider.NotifyOnRelease; } set { MySlider.NotifyOnRelease = value; } }
        public bool IsPercent { get { return MySlider.IsPercent; } set { MySlider.IsPercent = value; } }
        public PeldeLia.Languages.LangText Help { get { return MyName.Help; } set { MyName.Help = value; } }
        public override void OnMouseDown(HCMouseEvent e)
        {
            MySlider.Focus();
            base.OnMouseDown(e);
        }
        public int Min { get { return MySlider.Min; } set { MySlider.Min = value; } }
        public int Max { get { return MySlider.Max; } set { MySlider.Max = value; } }
        /// <summary>
        /// The TextChanged that follows stays quiet because the box lacks focus, so OnChanged is
        /// raised once, here.
        /// </summary>
        private void MySlider_OnChanged(object Value)
        {
            if (!MyTextBox.Focused)
            {
                MyTextBox.Text = MySlider.Value.ToString();
                if (OnChanged != null) OnChanged(this);
            }
        }
        private void HippoSettings_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        public PeldeLia.Languages.LangText Name { get { return MyName.Text; } set { MyName.Text = value; } }
        #endregion
        #region " Private Methods & Variables "
        private HCSafeTimer MyTimer;
        /// <summary>
        /// Last number seen; an empty text box reads as it.
        /// </summary>
        private int MyValue;

        private PropertyName MyName = new PropertyName();
        private SlidePlus MySlider = new SlidePlus();
        private HCTextBox MyTextBox = new HCTextBox();
        #endregion

        public Percent Value
        {
            get
            {
                if (string.IsNullOrEmpty(MyTextBox.Text)) return new Percent(MyValue);
                // Unfocused reads clamp against both bounds, rewrite the text while keeping its
                // selection, and move the slider. Focused reads only cap at Max and restart the
                // timer.
                int NewValue = Tools.ToInt(MyTextBox.Text);
                if (!MyTextBox.Focused)
                {
                    if (NewValue > Max) NewValue = Max;
                    else if (NewValue < Min) NewValue = Min;
                }
                else
                {
                    if (NewValue > Max) NewValue = Max;
                    if (MyTimer != null)
                    {
                        MyTimer.Dispose();
                        MyTimer = null;
                    }
                    MyTimer = new HCSafeTimer(new VObject(OnTick), 1000, 1000);
                }
                if (!MyTextBox.Focused && ValueToString(NewValue) != MyTextBox.Text)
                {
                    int MyStart = MyTextBox.SelectionStart, MyLength = MyTextBox.SelectionLength;
                    MyTextBox.Text = ValueToString(NewValue);
                    MyTextBox.SelectionStart = MyStart;
                    MyTextBox.SelectionLength = MyLength;
                    MySlider.Value = NewValue;
                }
                return new Percent(NewValue);
            }
            set
            {
                // Updates the cache, then the slider, then the text, so for an in-range value the
                // TextChanged handler sees no difference.
                if (MyValue != (int)value)
                {
                    MyValue = (int)value;
                    MySlider.Value = value.Value;
                    MyTextBox.Text = ValueToString((int)value);
                }
            }
        }
        private string ValueToString(int NewValue)
        {
            if (IsPercent)
                return NewValue.ToString() + "%";
            else
                return NewValue.ToString();
        }
        protected override void OnResize()
        {
            MyName.Bounds = new HCRectangle(0, 0, 115, Height);
            // With a 24-pixel row, the text box is 42 pixels wide, starts at y 2 and is 19 pixels
            // high; the slider fills the remaining width after a gap.
            int NumberWidth = (int)(Height * 1.75);
            MyTextBox.Bounds = new HCRectangle(115, (int)(Height * 0.10), NumberWidth, (int)(Height * 0.80));
            MySlider.Bounds = new HCRectangle(115 + NumberWidth + Art.Gap, (Height - MySlider.Height) / 2, Width - 115 - NumberWidth - Art.Gap, Height);
        }
    }
}
