/*
 * Lists grid layouts: vertical or horizontal, each with a scrolling variant.
 */
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Animation
{
	public enum GridArrangeTypes
	{
		Vertical,

		Horizontal,

		VerticalScroll,

		HorizontalScroll
	}
}
