/*
 * Lists image export formats: automatic, three PNG depths, a safe PNG8 variant, or JPEG.
 */
namespace LordaNo.Animation
{
	public enum ImageExport
	{
		ImageExportAuto,

		ImageExportPNG32,

		ImageExportPNG24,

		ImageExportPNG8,

		ImageExportSafePNG8,

		ImageExportJPEG
	}
}
