namespace LordaNo.Animation
{
	/// <summary>
	/// Where the image goes in or out.
	/// </summary>
	public enum ImageViewTransitionDirection
	{
		/// <summary>
		/// An image goes in from the left side.
		/// </summary>
		LeftToRight,

		/// <summary>
		/// An image goes in from the right side.
		/// </summary>
		RightToLeft,

		/// <summary>
		/// An image goes in from the top side.
		/// </summary>
		TopToBottom,

		/// <summary>
		/// An image goes in from the bottom side.
		/// </summary>
		BottomToTop
	}
}
