/*
 * Selects whether the export size is chosen automatically or given as custom values.
 */
namespace LordaNo.Animation
{
	public enum ExportSizeTypes
	{
		Automatic,

		Custom
	}
}
