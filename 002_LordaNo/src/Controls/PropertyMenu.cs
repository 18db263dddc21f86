/*
 * Shows a label and a drop-down button that opens the assigned PopupMenu just below the row,
 * aligned near the button's right edge. Releasing the mouse anywhere right of the 115-pixel label
 * column inside the row opens the menu too. The Menu property replaces the menu that is shown.
 */
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class PropertyMenu : HCControl, IPropertyInput
    {
        #region " Constructor "
        public PropertyMenu()
            : base()
        {
            Controls.Add(MyName);
            Controls.Add(MyMore);

            MyMore.Symbol = Symbols.DownDelta;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += new VObject(MyMore_Click);

            Height = Art.PropertyMediumHeight;

            DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        #endregion
        #region " Events "

        private void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertyMediumHeight;
        }
        #endregion
        #region " Properties "
        public PeldeLia.Languages.LangText Help { get { return MyName.Help; } set { MyName.Help = value; } }
        public override void OnMouseDown(HCMouseEvent e)
        {
            MyMore.Focus();
            base.OnMouseDown(e);
        }
        public override void OnMouseUp(HCMouseEvent e)
        {
            // Only releases to the right of the label column and within the row's height open the
            // menu.
            if (e.X > 115 && e.Y > 0 && e.Y < Height)
                MyMore_Click(null);
            base.OnMouseUp(e);
        }
        private void HippoSettings_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        public PopupMenu Menu { get { return MyMenu; } set { MyMenu = value; } }
        public PeldeLia.Languages.LangText Name { get { return MyName.Text; } set { MyName.Text = value; } }
        #endregion
        #region " Event Method "
        private void MyMore_Click(object Value)
        {
            // With the button's right edge at 135 and a preferred menu width of 120, the menu
            // opens at x 29 (135 - 120 + 14), three pixels above the row's bottom.
            Controls.HostControl.ShowPopup(MyMenu, this, new HCPoint(MyMore.Right - MyMenu.PreferredWidth + 12 + 2, Height - 3));
        }
        #endregion
        #region " Private Methods & Variables "

        private HCButton MyMore = new HCButton();
        private PropertyName MyName = new PropertyName();
        private PopupMenu MyMenu = new PopupMenu();
        #endregion

        protected override void OnResize()
        {
            MyName.Bounds = new HCRectangle(0, 0, 115, Height);
            // The square button is four pixels smaller than the row and sits directly after the
            // label column.
            MyMore.Bounds = new HCRectangle(115, 1, Height - 4, Height - 4);
        }
    }
}
