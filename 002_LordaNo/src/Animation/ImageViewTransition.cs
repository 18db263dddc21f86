namespace LordaNo.Animation
{
	/// <summary>
	/// The transition type used when changing images in an imageviewer
	/// </summary>
	public enum ImageViewTransition
	{
		/// <summary>
		/// No transition, just change the image.
		/// </summary>
		None,

		/// <summary>
		/// Slide one image out and another in.
		/// </summary>
		Slide,

		/// <summary>
		/// Slide one image over another.
		/// </summary>
		SlideOver,

		/// <summary>
		/// Fade one image out and another in.
		/// </summary>
		Fade,

		/// <summary>
		/// Flip horizontal. Before you see its side on and each line gets a little bigger.
		/// </summary>
		FlipHorizontal,

		/// <summary>
		/// Flip Vertical. Before you see its side on and each line gets a little bigger.
		/// </summary>
		FlipVertical,

		/// <summary>
		/// Turn Horizontal. A screen width changes to nothing.
		/// </summary>
		TurnHorizontal,

		/// <summary>
		/// Turn Vertical. A screen height changes to nothing.
		/// </summary>
		TurnVertical
	}
}
