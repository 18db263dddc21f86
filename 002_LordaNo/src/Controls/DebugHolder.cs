/*
 * Hosts one content control with an optional read-only debug text box below it, separated by a
 * draggable split bar. Add always collects messages in a buffer, but they reach the text box only
 * while the debug pane is shown, and showing the pane copies in the whole buffer. The split
 * position is kept as a fraction of the height; it is read from software settings at construction
 * and saved back when a drag completes.
 */
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class DebugHolder : HCControl
    {
        private HCControl MyControl;
        /// <summary>
        /// Fraction of the height above the split. Drag handling keeps it between 0.1 and 0.9, and
        /// it is read from settings with 0.75 passed as the default.
        /// </summary>
        private double MyTopHeight;
        private HCTextBox MyDebug = new HCTextBox();
        private HCStringBuilder MyDebugText = new HCStringBuilder();
        private bool MyShowDebug;
        /// <summary>
        /// Last message accepted by Add, used to drop an immediate repeat.
        /// </summary>
        private string MyLastDebugMessage;
        private Split HSplit = new Split();

        public DebugHolder()
        {
            MyTopHeight = SoftwareSettings.GetDouble("DebugSplit", 0.75);
            MyDebug.Multiline = true;
            MyDebug.ReadOnly = true;
            Controls.Add(HSplit);
            HSplit.Visible = false;
            Controls.Add(MyDebug);
            MyDebug.Visible = false;
            HSplit.OnMove += new VPoint(HSplit_OnMove);
            HSplit.OnComplete += new VEmpty(HSplit_OnComplete);
        }

        private void HSplit_OnComplete()
        {
            SoftwareSettings.SetDouble("DebugSplit", MyTopHeight);
            SoftwareSettings.Save();
        }

        /// <summary>
        /// Adds the drag offset to the split's centre and turns the result into a fraction.
        /// Example: with Height 400 and the split centred at 300, a drag of -50 gives 250 / 400 =
        /// 0.625, while a drag down to 20 would give 0.05, which is clamped to 0.1.
        /// </summary>
        private void HSplit_OnMove(HCPoint Value)
        {
            int position = HSplit.Top + HSplit.Height / 2 + Value.Y;
            MyTopHeight = (double)position / (double)Height;
            if (MyTopHeight < 0.1) MyTopHeight = 0.1;
            if (MyTopHeight > 0.9) MyTopHeight = 0.9;
            OnResize();
        }

        public void ShowDebug()
        {
            if (!MyShowDebug)
            {
                // Rendering is turned off while visibility and layout change, and turned back on
                // afterwards.
                Rendering = false;
                MyShowDebug = true;
                MyDebug.Text = MyDebugText.ToString();
                MyDebug.Visible = true;
                HSplit.Visible = true;
                OnResize();
                Rendering = true;
            }
        }

        public void HideDebug()
        {
            if (MyShowDebug)
            {
                Rendering = false;
                MyShowDebug = false;
                MyDebug.Visible = false;
                HSplit.Visible = false;
                OnResize();
                Rendering = true;
            }
        }

        public void Clear()
        {
            HideDebug();
            // Empties the buffer in place.
            MyDebugText.Length = 0;
            // Resetting the last message lets the next Add accept any text, even a repeat of the
            // last message before Clear.
            MyLastDebugMessage = null;
            MyDebug.Text = "";
            OnResize();
        }

        public HCControl Control
        {
            get
            {
                return MyControl;
            }
            set
            {
                // The previous content control is removed from the children before the new one is
                // added; null leaves the holder with no content.
                if (MyControl != null)
                    Controls.Remove(MyControl);
                MyControl = value;
                if (MyControl != null)
                {
                    Controls.Add(MyControl);
                }
                OnResize();
            }
        }

        public void Add(string Value1)
        {
            // Only consecutive duplicates are skipped; a repeat that follows a different message
            // is appended again.
            if (Value1 == MyLastDebugMessage)
                return;
            MyLastDebugMessage = Value1;
            DebugText.Append(Value1 + "\r\n");
            if (MyShowDebug)
            {
                // When InvokeRequired is true, the text box update is run through Invoke instead
                // of being called directly.
                if (InvokeRequired)
                    Invoke(new VEmpty(TSAddDebug));
                else
                    TSAddDebug();
            }
        }

        private HCStringBuilder DebugText
        {
            get
            {
                return MyDebugText;
            }
        }

        private void TSAddDebug()
        {
            MyDebug.Text = MyDebugText.ToString();
            // Places the caret at the end of the text.
            MyDebug.SelectionStart = MyDebug.Text.Length;
            MyDebug.SelectionLength = 0;
        }

        protected override void OnResize()
        {
            if (MyShowDebug)
            {
                // Centres the split bar on the stored fraction, sizes the content to the height
                // above it, and lets the debug box fill the rest. Example: at Height 400 and 0.75,
                // the bar's centre lands near 300.
                int splitTop = (int)(Height * MyTopHeight) - Art.SplitWidth / 2;
                if (Control != null)
                    Control.Size = new HCSize(Width, splitTop);
                HSplit.Bounds = new HCRectangle(0, splitTop, Width, Art.SplitWidth);
                MyDebug.Bounds = new HCRectangle(0, splitTop + Art.SplitWidth, Width, Height - splitTop - Art.SplitWidth);
            }
            else
            {
                if (Control != null)
                    Control.Size = new HCSize(Width, Height);
            }
            base.OnResize();
        }
    }
}
