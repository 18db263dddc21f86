using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
	/// <summary>
	/// GrabType contains all grab point types. (listed clockwise)
	/// </summary>
	public enum GrabType
	{
		/// <summary>
		/// Mouse isn't over any grab points
		/// </summary>
		None,
		/// <summary>
		/// Mouse is over the shape, but not over any grab points
		/// </summary>
		Over,
		/// <summary>
		/// Mouse is over the top left of the shape
		/// </summary>
		TopLeft,
		/// <summary>
		/// Mouse is over the top centre of the shape
		/// </summary>
		Top,
		/// <summary>
		/// Mouse is over the top right of the shape
		/// </summary>
		TopRight,
		/// <summary>
		/// Mouse is over the right centre of the shape
		/// </summary>
		Right,
		/// <summary>
		/// Mouse is over the bottom right of the shape
		/// </summary>
		BottomRight,
		/// <summary>
		/// Mouse is over the bottom centre of the shape
		/// </summary>
		Bottom,
		/// <summary>
		/// Mouse is over the bottom left of the shape
		/// </summary>
		BottomLeft,
		/// <summary>
		/// Mouse is over the left centre of the shape
		/// </summary>
		Left,
		/// <summary>
		/// Mouse is over the rotation grab point
		/// </summary>
		Rotate,
		/// <summary>
		/// Mouse is over the start line grab point
		/// </summary>
		StartLine,
		/// <summary>
		/// Mouse is over the end line grab point
		/// </summary>
		EndLine,

		/// <summary>
		/// Center follows EndLine, outside the clockwise run of edge points listed above.
		/// </summary>
		Center
	}
}
