/*
 * Edits a numeric easing amount through a label, a text box and a slider whose range starts at
 * -10..10, keeping the three in step. Typing updates the slider and raises OnChanged only while
 * the number is in range. Reading Value while the text box has focus also restarts a timer. When
 * that timer fires it moves to the UI thread, clamps the text into range and rewrites it. Slider
 * moves write the text back and raise OnChanged. Dispose must run to detach the handlers from the
 * static language and size events.
 */
using System;

using PeldeLia;

namespace LordaNo.Controls {
    public class PropertyEasing : PeldeLia.HCControl, IPropertyInput {
        private PropertyName MyName = new PropertyName();
        private SlideDirPlus MySlider = new SlideDirPlus();
        private PeldeLia.HCTextBox MyTextBox = new PeldeLia.HCTextBox();
        public PropertyEasing() {
            Controls.Add(MyName);
            Controls.Add(MyTextBox);
            Controls.Add(MySlider);

            MyTextBox.Text = "0";
            // Both text handlers call the Value getter, so they clamp or restart the edit timer as
            // a side effect before comparing with the cached number.
            MyTextBox.TextChanged += new PeldeLia.VObject(MyTextBox_TextChanged);
            MyTextBox.LostFocus += new PeldeLia.VObject(MyTextBox_LostFocus);

            MySlider.Min = -10;
            MySlider.Max = 10;
            MySlider.OnChanged += new PeldeLia.VObject(MySlider_OnChanged);

            Height = PeldeLia.Utilities.Art.PropertyMediumHeight;

            PeldeLia.DrarevexSettings.OnLanguageChanged += new PeldeLia.VEmpty(HippoSettings_OnLanguageChanged);
            PeldeLia.Utilities.Art.OnInterfaceSizeChanged += new PeldeLia.VEmpty(Art_OnInterfaceSizeChanged);
        }
        public event PeldeLia.VObject OnChanged;


        /// <summary>
        /// OnChanged fires only while the text box is focused and the cached number lies in
        /// Min..Max, so out-of-range typing updates the slider but stays silent until the timer
        /// clamps it.
        /// </summary>
        private void MyTextBox_LostFocus(object sender) {
            if (Value != MyValue) {
                MyValue = Value;

                MySlider.Value = Value;

                if (OnChanged != null && MyTextBox.Focused && MyValue >= Min && MyValue <= Max) {
                    OnChanged(this);
                }
            }
        }
        private void MyTextBox_TextChanged(object sender) {
            if (Value != MyValue) {
                MyValue = Value;

                MySlider.Value = Value;

                if (OnChanged != null && MyTextBox.Focused && MyValue >= Min && MyValue <= Max) {
                    OnChanged(this);
                }
            }
        }
        /// <summary>
        /// Created afresh by each Value read while the text box is focused, and disposed when it
        /// fires, so it only fires once typing has paused.
        /// </summary>
        PeldeLia.HCSafeTimer MyTimer;
        ~PropertyEasing() {
            if (MyTimer != null) {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }
        /// <summary>
        /// Static events hold delegates to this instance, so skipping these removals would keep the
        /// control reachable and still receive language and size callbacks.
        /// </summary>
        public override void Dispose() {
            if (MyTimer != null) {
                MyTimer.Dispose();
                MyTimer = null;
            }
            PeldeLia.DrarevexSettings.OnLanguageChanged -= new PeldeLia.VEmpty(HippoSettings_OnLanguageChanged);
            PeldeLia.Utilities.Art.OnInterfaceSizeChanged -= new PeldeLia.VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }
        /// <summary>
        /// Runs on the timer's callback. Any exception, for example from Invoke on a handle that is
        /// gone, only drops the timer.
        /// </summary>
        void OnTick(Object State) {
            try {
                if (InvokeRequired) {
                    Invoke(new PeldeLia.VEmpty(TSOnTick));
                }
                else {
                    TSOnTick();
                }
            }
            catch {
                if (MyTimer != null) {
                    MyTimer.Dispose();
                    MyTimer = null;
                }
            }
        }
        /// <summary>
        /// Disposes the timer first so it acts once per pause. Example: focused text "-15" with Min
        /// -10 parses, clamps to -10, becomes "-10", moves the slider and raises OnChanged.
        /// </summary>
        void TSOnTick() {
            if (MyTimer != null) {
                MyTimer.Dispose();
                MyTimer = null;
            }

            if (IsDisposed) return;

            double MyNum = PeldeLia.Tools.ToDouble(MyTextBox.Text);
            if (MyNum > Max) {
                MyNum = Max;
            }
            else if (MyNum < Min) {
                MyNum = Min;
            }
            // The caret and selection are saved and restored around the rewrite so the user's
            // editing position survives the correction.
            if (DoubleToString(MyNum, MyTextBox.Text) != MyTextBox.Text) {
                int Index = MyTextBox.SelectionStart;
                int Length = MyTextBox.SelectionLength;
                MyTextBox.Text = DoubleToString(MyNum, MyTextBox.Text);
                MyTextBox.SelectionStart = Index;
                MyTextBox.SelectionLength = Length;

                MySlider.Value = MyNum;

                if (OnChanged != null) {
                    OnChanged(this);
                }
            }
        }
        #region general

        void Art_OnInterfaceSizeChanged() {
            Height = PeldeLia.Utilities.Art.PropertyMediumHeight;
        }
        #endregion

        #region IProperty
        public PeldeLia.Languages.LangText Help {
            get {
                return MyName.Help;
            }
            set {
                MyName.Help = value;
            }
        }

        /// <summary>
        /// A click anywhere on the row moves focus to the slider, which also takes it out of the
        /// text box.
        /// </summary>
        public override void OnMouseDown(PeldeLia.HCMouseEvent e) {
            MySlider.Focus();
            base.OnMouseDown(e);
        }
        #endregion

        #region Unit

        /// <summary>
        /// The slider stores the range. Setting these alone does not re-clamp the text.
        /// </summary>
        public Int32 Min {
            get {
                return MySlider.Min;
            }
            set {
                MySlider.Min = value;
            }
        }
        public Int32 Max {
            get {
                return MySlider.Max;
            }
            set {
                MySlider.Max = value;
            }
        }

        /// <summary>
        /// Skipped while the text box is focused so dragging cannot overwrite text being typed. The
        /// text write fires TextChanged, but that handler stays silent when unfocused, so OnChanged
        /// is raised once here.
        /// </summary>
        private void MySlider_OnChanged(object Value) {
            if (!MyTextBox.Focused) {
                MyTextBox.Text = MySlider.Value.ToString();

                if (OnChanged != null) {
                    OnChanged(this);
                }
            }
        }
        #endregion

        #region general

        void HippoSettings_OnLanguageChanged() {
            MyName.Refresh();


            Invalidate();
        }
        #endregion

        #region general

        public PeldeLia.Languages.LangText Name {
            get {
                return MyName.Text;
            }
            set {
                MyName.Text = value;
            }
        }
        Double MyValue;
        /// <summary>
        /// Empty text returns the cached number. Unfocused text is clamped to both bounds and
        /// normalised in place. Focused text is clamped only above Max, so a partial entry such as
        /// "-" or "-1" can still be typed toward negative values. Each focused read restarts the
        /// one-shot timer instead.
        /// </summary>
        public CustomValues.Easing Value {
            get {
                if (String.IsNullOrEmpty(MyTextBox.Text)) {
                    return new CustomValues.Easing(MyValue);
                }
                Double Temp = PeldeLia.Tools.ToDouble(MyTextBox.Text);

                if (!MyTextBox.Focused) {
                    if (Temp > Max) {
                        Temp = Max;
                    }
                    else if (Temp < Min) {
                        Temp = Min;
                    }
                }
                else {
                    if (Temp > Max) {
                        Temp = Max;
                    }
                    if (MyTimer != null) {
                        MyTimer.Dispose();
                        MyTimer = null;
                    }
                    MyTimer = new PeldeLia.HCSafeTimer(OnTick, 1000, 1000);
                }
                if (!MyTextBox.Focused && DoubleToString(Temp, MyTextBox.Text) != MyTextBox.Text) {
                    int Index = MyTextBox.SelectionStart;
                    int Length = MyTextBox.SelectionLength;
                    MyTextBox.Text = DoubleToString(Temp, MyTextBox.Text);
                    MyTextBox.SelectionStart = Index;
                    MyTextBox.SelectionLength = Length;

                    MySlider.Value = Temp;
                }
                return new CustomValues.Easing(Temp);
            }
            set {
                // Assigning Easing to the Double cache relies on a conversion defined by Easing.
                // Writing the text fires TextChanged, which sees no difference and so raises
                // nothing.
                if (MyValue != value) {
                    MyValue = value;
                    MySlider.Value = value.Value;
                    MyTextBox.Text = DoubleToString(value, MyTextBox.Text);
                }
            }
        }


        public static string DoubleToString(Double Value) {
            return Value.ToString();
        }
        /// <summary>
        /// Keeps a trailing dot the user has typed. With text "3." the number 3 formats as "3",
        /// becomes "3.", matches the text, and so is not rewritten mid-entry.
        /// </summary>
        public static string DoubleToString(Double Value, string TextValue) {
            String i = Value.ToString();
            if (!String.IsNullOrEmpty(TextValue) && i.IndexOf('.') == -1 && TextValue.EndsWith(".")) {
                i += ".";
            }

            return i;
        }
        #endregion

        #region Rendering
        /// <summary>
        /// With Height 20 the name takes 115 pixels, the text box is 35 wide, 2 down and 16 tall,
        /// and the slider starts at 150 plus Gap and fills the rest.
        /// </summary>
        protected override void OnResize() {
            MyName.Bounds = new PeldeLia.HCRectangle(0, 0, 115, Height);

            int i = (int)(Height * 1.75);
            MyTextBox.Bounds = new PeldeLia.HCRectangle(115, (int)(Height * 0.1), i, (int)(Height * 0.8));
            MySlider.Bounds = new PeldeLia.HCRectangle(115 + i + PeldeLia.Utilities.Art.Gap, (Height - MySlider.Height) / 2, Width - 115 - i - PeldeLia.Utilities.Art.Gap, Height);
        }
        #endregion
    }
}
