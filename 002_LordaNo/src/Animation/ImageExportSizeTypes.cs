/*
 * Selects an image export size: automatic, original, or custom.
 */
using PeldeLia.Languages;
using PeldeLia;

namespace LordaNo.Animation
{
	public enum ImageExportSizeTypes
	{
		Automatic,

		Original,

		Custom
	}
}
