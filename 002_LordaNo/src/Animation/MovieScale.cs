using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Animation
{
	/// <summary>
	/// MovieScale defines how the movie is scaled when the movie isn't exactly the right size.
	/// </summary>
	public enum MovieScale
	{
		/// <summary>
		/// The movie is displayed its regular size, in the center. Might be cut off.
		/// </summary>
		None,

		/// <summary>
		/// The movie is displayed its regular size, in the center. Might be cut off.
		/// </summary>
		Center,

		/// <summary>
		/// The movie is scaled so that it fills the whole screen but no more. Might be cut off.
		/// </summary>
		Fill,

		/// <summary>
		/// The movie is scaled so that it is bigger than half the screen but no more
		/// </summary>
		Fit,

		/// <summary>
		/// The movie is stretched in both the x and y direction so that it fills the screen in both directions. Might be stretched.
		/// </summary>
		Stretch,

		/// <summary>
		/// The movie is full width and its height can change. Its top aligns with the top and scrolling is allowed.
		/// </summary>
		HorizontalDocument,

		/// <summary>
		/// The movie is full height and its width can change. Its left aligns with the left and scrolling is allowed.
		/// </summary>
		VerticalDocument,

		/// <summary>
		/// The remaining values pair an alignment with the base modes: plain alignment, then Fill
		/// and Fit each with the same eight anchors, listed clockwise from the top left.
		/// </summary>
		TopLeft,

		Top,

		TopRight,

		Right,

		BottomRight,

		Bottom,

		BottomLeft,

		Left,

		FillTopLeft,

		FillTop,

		FillTopRight,

		FillRight,

		FillBottomRight,

		FillBottom,

		FillBottomLeft,

		FillLeft,

		FitTopLeft,

		FitTop,

		FitTopRight,

		FitRight,

		FitBottomRight,

		FitBottom,

		FitBottomLeft,

		FitLeft
	}
}
