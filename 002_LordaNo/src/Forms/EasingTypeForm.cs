/*
 * Lets the user pick an easing type from a scrollable grid with one button per EasingTypes value.
 * Clicking a button stores its value, sets OK and closes the form. The EasingType property can
 * preset a value, and the matching button gets focus when the form is shown. Create reuses one
 * live instance until it is disposed.
 */
using System;
using System.Drawing;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.CustomValues;
using LordaNo.Controls;

namespace LordaNo.Forms
{
    public class EasingTypeForm : HCForm
    {
        private GridViewer MyGrid = new GridViewer();
        private ScrollControl MyScroll = new ScrollControl();
        private EasingTypes MyEasingType;
        public EasingTypeForm() : base(true, false)
        {
            Icon = ImageManager.GetIconFromImage("Transition");
            Text = Lang.Get("EasingType");
            EasingTypes[] EasingTypes = (EasingTypes[])Enum.GetValues(typeof(EasingTypes));
            EasingTypeButton V = null;
            MyGrid.GridSize = GridSizes.EasingType;
            // One button per value returned by Enum.GetValues, in that order, each wired to the
            // same click handler.
            for (int i = 0; i < EasingTypes.Length; i++)
            {
                V = new EasingTypeButton(EasingTypes[i]);
                MyGrid.Add(V);
                V.Click += new VObject(SB_Click);
            }
            MyScroll.Bars = ScrollControlBars.Vertical;
            Controls.Add(MyScroll);
            MyScroll.Control = MyGrid;
            MinimumSize = new HCSize(300, 300);
            SetInnerSize(new HCSize(600, 400));
            CenterParent();
            LoadMax(true);
        }
        private static EasingTypeForm MyForm;
        public static EasingTypeForm Create()
        {
            // A new form is built only when none is alive; otherwise the existing one is reused
            // after LoadMax.
            if (MyForm == null)
            {
                MyForm = new EasingTypeForm();
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else MyForm.LoadMax();
            return MyForm;
        }
        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }
        /// <summary>
        /// Fires when the transition has been clicked.
        /// </summary>
        private void SB_Click(object Value)
        {
            // The sender is the clicked button; its value becomes the result, read back through
            // EasingType.
            MyEasingType = ((EasingTypeButton)Value).EasingType;
            DialogResult = DialogResult.OK;
            Close();
        }
        /// <summary>
        /// Gets or sets the selected easingtype.
        /// </summary>
        public EasingTypes EasingType
        {
            get { return MyEasingType; }
            set { MyEasingType = value; }
        }
        /// <summary>
        /// Fires when the form has just been loaded.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            // Every grid child is an EasingTypeButton, so the cast holds. Only the first match
            // gets focus, and an unmatched value leaves focus unchanged.
            for (int i = 0; i < MyGrid.Controls.Count; i++)
            {
                if (((EasingTypeButton)MyGrid.Controls[i]).EasingType == MyEasingType)
                {
                    MyGrid.Controls[i].Focus();
                    break;
                }
            }
            base.OnShown(e);
        }
        /// <summary>
        /// Fires when the language has changed.
        /// </summary>
        private void DrarevexSettings_OnLanguageChanged()
        {
            Text = Lang.Get("EasingType");
        }
        /// <summary>
        /// Fires when the form is being resized.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            // The scroll area fills the inner bounds, and the grid scrolls inside it vertically
            // only.
            MyScroll.Bounds = InnerBounds;
            base.OnResize(e);
            Rendering = true;
        }
    }
}
