/*
 * Names three grid size presets: Symbol, Demo and EasingType.
 */
namespace LordaNo.Controls
{
	public enum GridSizes
	{
		Symbol,

		Demo,

        EasingType
	}
}
