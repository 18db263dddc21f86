using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Controls
{
	/// <summary>
	/// IPropertyPreview. Used to build previews for property items. (The red and blue device in movie properties.)
	/// </summary>
	public interface IPropertyPreview
	{
		/// <summary>
		/// Render. Render the preview onto the given Canvas.
		/// </summary>
		/// <param name="Canvas">Canvas to draw onto.</param>
		/// <param name="Box">Box to fill with the render.</param>
		/// <param name="Mouse">The mouse state.</param>
		/// <param name="State">The state of the object.</param>
		void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State);
	}
}
