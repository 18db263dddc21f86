using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
	/// <summary>
	/// RotationDirection defines which direction the Sprite rotates in.
	/// </summary>
	public enum RotationDirection
	{
		/// <summary>
		/// The sprite rotates in the shortest direction to reach its new angle.
		/// </summary>
		Shortest,
		/// <summary>
		/// The sprite rotates in the clockwise direction to reach its new angle.
		/// </summary>
		Clockwise,
		/// <summary>
		/// The sprite rotates in the anticlockwise to reach its new angle.
		/// </summary>
		AntiClockwise,
		/// <summary>
		/// The sprite rotates in the longest direction to reach its new angle.
		/// </summary>
		Longest
	}
}
