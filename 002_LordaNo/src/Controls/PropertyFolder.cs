/*
 * Lets the user pick a folder path through a label, an editable text box and a drop-down button
 * that opens a folder browser. Value reads straight from the text box. MyValue caches the last
 * text seen, so OnChanged is raised only when the text really differs from it, whether the user
 * typed it or the dialog set it. Setting Value stores the cache before the text, so changes made
 * from code stay silent. The constructor subscribes to the language and interface-size events and
 * Dispose unsubscribes from both, so the two must change together.
 */
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class PropertyFolder : HCControl, IPropertyInput
    {
        #region " Constructor "
        public PropertyFolder()
            : base()
        {
            Controls.Add(MyName);
            Controls.Add(MyTextBox);
            Controls.Add(MyMore);

            MyMore.Symbol = Symbols.DownDelta;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += new VObject(MyMore_Click);

            Height = Art.PropertyMediumHeight;
            // The text box is two pixels shorter than the row, matching the one-pixel top offset
            // used in OnResize.
            MyTextBox.Height = Height - 2;

            MyTextBox.TextChanged += new VObject(MyTextBox_TextChanged);
            DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            Height = Art.PropertyMediumHeight;
        }

        public override void Dispose()
        {
            // A fresh delegate removes the one added in the constructor, because delegates compare
            // by target and method.
            DrarevexSettings.OnLanguageChanged -= new VEmpty(HippoSettings_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }
        #endregion
        #region " Events "
        public event VObject OnChanged;
        /// <summary>
        /// Keeps the text box two pixels shorter than the row after an interface-size change, as
        /// the constructor does.
        /// </summary>
        private void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertyMediumHeight;
            MyTextBox.Height = Height - 2;
        }
        #endregion
        #region " Properties "
        public PeldeLia.Languages.LangText Help { get { return MyName.Help; } set { MyName.Help = value; } }
        /// <summary>
        /// Clicks on the row move focus to the browse button, including clicks on the label, which
        /// forwards its mouse-down here.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            MyMore.Focus();
            base.OnMouseDown(e);
        }
        private void HippoSettings_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        public PeldeLia.Languages.LangText Name { get { return MyName.Text; } set { MyName.Text = value; } }
        #endregion
        #region " Event Method "
        private void MyMore_Click(object State)
        {
            PeldeLia.FolderBrowserDialog MyDialog = new PeldeLia.FolderBrowserDialog();

            try
            {
                // An empty or invalid path makes Directory.Exists return false and CreateDirectory
                // throw, so the catch starts the dialog at My Documents instead. A valid path that
                // is missing is created on disk before the dialog opens.
                if (!System.IO.Directory.Exists(MyValue)) System.IO.Directory.CreateDirectory(MyValue);
                MyDialog.SelectedPath = MyValue;
            }
            catch { MyDialog.SelectedPath = SystemInformation.MyDocumentsFolder; }

            MyDialog.Description = (string)Name;
            DialogResult Result = MyDialog.ShowDialog(Controls.HostControl);
            if (Result == DialogResult.OK)
            {
                // Setting the text raises TextChanged, which updates MyValue and raises OnChanged;
                // Cancel leaves the value untouched.
                MyTextBox.Text = MyDialog.SelectedPath;
            }

        }
        private void MyTextBox_TextChanged(object sender)
        {
            // Value reads the text box, so this compares the new text with the cached one; an
            // unchanged text raises nothing.
            if (Value != MyValue)
            {
                MyValue = Value;
                if (OnChanged != null) OnChanged(this);
            }
        }
        #endregion
        #region " Private Methods & Variables "

        /// <summary>
        /// Cache of the last text reported through OnChanged or set through Value; it starts empty.
        /// </summary>
        private string MyValue = string.Empty;
        private HCButton MyMore = new HCButton();
        private PropertyName MyName = new PropertyName();
        private HCTextBox MyTextBox = new HCTextBox();

        #endregion

        public string Value
        {
            get
            {
                return MyTextBox.Text;
            }
            set
            {
                // MyValue is stored before the text, so the TextChanged handler finds them equal
                // and raises no OnChanged for a set made from code. A null value becomes an empty
                // string.
                if (MyValue != value)
                {
                    if (value == null) value = string.Empty;
                    MyValue = value;
                    MyTextBox.Text = value;
                }
            }
        }
        protected override void OnResize()
        {
            // The label column is a fixed 115 pixels. With Width 300 and Height 24, the text box
            // spans x 115 to 277 (width 162) and the square 22-pixel button starts at x 278.
            MyName.Bounds = new HCRectangle(0, 0, 115, Height);
            MyTextBox.Bounds = new HCRectangle(115, 1, Width - 115 + 3 - Height - 2, Height - 2);
            MyMore.Bounds = new HCRectangle(Width - Height + 2, 1, Height - 2, Height - 2);
        }
    }
}
