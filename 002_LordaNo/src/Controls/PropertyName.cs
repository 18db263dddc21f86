/*
 * Draws a property row's caption and never takes focus itself. It passes mouse-down to its parent,
 * so a click on the caption acts like a click on the row. The help text becomes a tooltip, and
 * Refresh re-reads both texts when the owning row reacts to a language change.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    class PropertyName : HCControl
    {
        #region " Constructor "
        public PropertyName()
            : base()
        {
            Selectable = false;
        }
        #endregion
        #region " Properties "
        public PeldeLia.Languages.LangText Text { get { return MyText; } set { MyText = value; } }
        public PeldeLia.Languages.LangText Help
        {
            get { return MyHelp; }
            set
            {
                // A tooltip is created only for a help text that has changed and is not empty.
                if (value != MyHelp)
                {
                    MyHelp = value;
                    if (!MyHelp.IsEmpty)
                        Tip = new HCTooltip(value);
                }
            }
        }
        public override void Refresh()
        {
            MyText.Refresh();
            MyHelp.Refresh();
            Invalidate();
        }
        public override void OnMouseDown(HCMouseEvent e)
        {
            // Forwards the click to the owning row, which then focuses its own input.
            if (Parent != null) Parent.OnMouseDown(e);
        }
        public override void OnRender(HCEvent e)
        {
            Art.DrawPropertyName(e.Graphics, (string)Text, Enabled, new HCRectangle(0, 0, Width, Height));
        }
        #endregion
        #region " Private Methods & Variables "
        private PeldeLia.Languages.LangText MyText = new PeldeLia.Languages.LangText();
        private PeldeLia.Languages.LangText MyHelp = new PeldeLia.Languages.LangText();
        #endregion
    }
}
