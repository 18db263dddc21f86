/*
 * Draws a star centred in the control as a separator that cannot be selected and has a transparent
 * background. Its brush depends on whether the parent holds focus.
 */
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    /// <summary>
    /// This control is used to spacer other controls in a HorizinotalPanel.
    /// </summary>
    public class PanelSpacer : HCControl
    {
        public PanelSpacer()
        {
            Selectable = false;
            BackColor = HCColors.Transparent;
        }

        public override void OnRender(HCEvent e)
        {
            HCRectangle HCR = new HCRectangle(0, 0, Width, Height);
            HCRectangle Center = default (HCRectangle);
            // The star's side is 75% of the height, rounded. For example, Height 20 gives S = 15
            // and a 14-pixel square centred in the control.
            int S = PeldeLia.Tools.RoundDouble(HCR.Height * 0.75f);
            Center = new HCRectangle(HCR.Left + (HCR.Width - S) / 2, HCR.Top + (HCR.Height - S) / 2, S - 1, S - 1);
            e.Graphics.FillPath(ArtColors.GetTextBrush(false, Parent.ContainsFocus(), false), ArtSymbols.Get(Symbols.Star, Center));
        }
    }
}
