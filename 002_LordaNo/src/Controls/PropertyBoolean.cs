/*
 * A property row with a name label in a fixed 115-pixel column and a square checkbox beside it
 * whose side equals the row height. Checkbox changes are re-raised as OnChanged with the row as
 * sender, and the row's height follows Art.PropertySmallHeight. The constructor subscribes to the
 * shared language and interface size events, and Dispose removes both handlers, so the row has to
 * be disposed for those events to stop holding it.
 */
using LordaNo.Forms;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class PropertyBoolean : HCControl, IPropertyInput
    {
        #region Constructors (1)

        public PropertyBoolean()
        {
            Controls.Add(MyName);
            Controls.Add(MyCheckBox);
            this.Height = Art.PropertySmallHeight;
            MyCheckBox.OnChanged += MyCheckBox_OnChanged;
            DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public override void Dispose()
        {
            DrarevexSettings.OnLanguageChanged -= HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            base.Dispose();
        }

        void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertySmallHeight;
        }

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

        /// <summary>
        /// A click anywhere in the row, the label included, moves focus to the checkbox before the
        /// base handling runs.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            MyCheckBox.Focus();
            base.OnMouseDown(e);
        }

        #endregion Constructors

        #region Methods (1)

        /// <summary>
        /// Refreshes the label so that it shows its text in the new language.
        /// </summary>
        private void HippoSettings_OnLanguageChanged()
        {
            MyName.Refresh();
            this.Invalidate();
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

        #endregion Methods

        #region Fields (2)

        private PropertyName MyName = new PropertyName();
        private HCCheckBox MyCheckBox = new HCCheckBox();

        #endregion Fields

        // Properties (1)

        public bool Value
        {
            get
            {
                return MyCheckBox.Value;
            }
            set
            {
                if (MyCheckBox.Value != value)
                {
                    MyCheckBox.Value = value;
                }
            }
        }


        #region Methods (2) 

        private void MyCheckBox_OnChanged(object Value)
        {
            if (OnChanged != null)
            {
                OnChanged(this);
            }
        }


        /// <summary>
        /// The checkbox is placed at x 115 and is Height wide, so a 20-pixel row gives a 20 by 20
        /// box.
        /// </summary>
        protected override void OnResize()
        {
            MyName.Bounds = new HCRectangle(0, 0, 115, Height);
            MyCheckBox.Bounds = new HCRectangle(115, 0, Height, Height);
        }


        // Events (1)

        public event VObject OnChanged; 

        #endregion Methods 

      
    }
}
