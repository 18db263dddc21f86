/*
 * Draws a thin horizontal separator between property rows, with a height that grows with the
 * interface size.
 */
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class PropertyGap : HCControl, IPropertyInput
    {
        #region " Constructor "
        public PropertyGap()
            : base()
        {
            // Integer division: an interface size of 15 gives 5 + 7 = 12 pixels.
            Height = 5 + Art.InterfaceSize / 2;
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        public override void Dispose()
        {
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }
        #endregion
        #region " Events "
        private void Art_OnInterfaceSizeChanged()
        {
            Height = 5 + Art.InterfaceSize / 2;
        }
        #endregion
        #region " Properties "
        /// <summary>
        /// Returns a new empty text on every read and discards assignments, since a gap shows no
        /// label.
        /// </summary>
        public PeldeLia.Languages.LangText Name { get { return new PeldeLia.Languages.LangText(); } set { } }
        #endregion
        #region " Event Method "
        public override void OnRender(HCEvent e)
        {
            // Draws a line across the full width at half height, using the current GUI colours
            // adjusted by 50.
            e.Graphics.DrawLine(ArtColors.CurrentGUI.GetAdjustPen(50), 0, Height / 2, Width, Height / 2);
        }
        #endregion
    }
}
