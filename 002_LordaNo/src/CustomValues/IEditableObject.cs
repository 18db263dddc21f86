using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.CustomValues
{
	/// <summary>
	/// An object the property editor can show: its icon, its name and a preview of it.
	/// </summary>
	public interface IEditableObject
	{
		HCImage GetEditorImage();

		LangText GetEditorName();

		/// <summary>
		/// Width to height ratio of the editor image.
		/// </summary>
		double GetEditorImageRatio();

		/// <summary>
		/// Draws a preview of the object into Box, with its name (and script id) beside it.
		/// </summary>
		void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State);
	}
}
