using PeldeLia.Languages;
using PeldeLia;

namespace LordaNo.Animation
{
	/// <summary>
	/// Defines how an image in an ImageViewer is scaled.
	/// </summary>
	public enum ImageViewScale
	{
		/// <summary>
		/// The image is displayed its regular size, in the center. Might be cut off.
		/// </summary>
		Center,

		/// <summary>
		/// So that it fills the whole viewer but no more. Might be cut off.
		/// </summary>
		Fill,

		/// <summary>
		/// So that the image is bigger than the viewer but no more.
		/// </summary>
		Fit,

		/// <summary>
		/// Stretch the image in both the x and y direction so that it fills the frame. Might be stretched.
		/// </summary>
		Stretch
	}
}
