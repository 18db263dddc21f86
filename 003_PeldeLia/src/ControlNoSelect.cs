using PeldeLia;
using PeldeLia.Utilities;

namespace PeldeLia
{
    /// <summary>
    /// This control is used to show a window that can not be selected or keyed into.
    /// </summary>
    /// <remarks>
    /// This control is used to show a window that can not be selected or keyed into.
    /// </remarks>
    public class ControlNoSelect : HCControl
    {
        /// <summary>
        /// Builds a ControlNoSelect and sets IsSolid to true.
        /// </summary>
        /// <remarks>
        /// Builds a ControlNoSelect and sets IsSolid to true.
        /// </remarks>
        public ControlNoSelect()
        {
            IsSolid = true;
        }


        /// <summary>
        /// Passes the selection on to any other control when clicked.
        /// </summary>
        /// <param name="e">The mouse event.</param>
        public override void OnMouseDown(HCMouseEvent e)
        {
            // Clicking passes selection on instead of focusing this control, so it never holds the
            // keyboard.
            SelectAnyControl();
        }


        /// <summary>
        /// Overrides PeldeLia's OnRender event to paint the Windows color instead of transparency.
        /// </summary>
        /// <param name="e">Holds the graphics object to render on.</param>
        public override void OnRender(HCEvent e)
        {
            // The window colour is filled first so the base render draws over a solid background,
            // not transparency.
            e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, 0, 0, Width, Height);

            base.OnRender(e);
        }


        /// <summary>
        /// Gets the allowed key types of the parent, or Move when the parent does not tell.
        /// </summary>        
        public KeyControlTypes AllowedKeyTypes
        {
            get
            {
                // The parent's allowed key types are used when it is an IKeyControl, otherwise
                // Move.
                if (Parent != null && Parent is IKeyControl)
                {
                    return ((IKeyControl)Parent).AllowedKeyTypes;
                }

                return KeyControlTypes.Move;
            }
        }
    }
}
