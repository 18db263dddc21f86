/*
 * Gives three levels of gesture handling: allow all, block zoom only, or block all.
 */
namespace LordaNo.Animation
{
	public enum Gestures
	{
		GestureAllowAll,

		GestureBlockZoom,

		GestureBlockAll
	}
}
