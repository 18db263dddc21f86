using PeldeLia.Languages;

namespace LordaNo.Animation
{
	/// <summary>
	/// TextScaleTypes. How to scale text.
	/// </summary>
	public enum TextScaleTypes
	{
		/// <summary>
		/// Scale text in the same way that the movie is scaled. So it changes with movie width.
		/// </summary>
		TextScaleMovie,

		/// <summary>
		/// The text is the same size in every frame.
		/// </summary>
		TextScaleFrame,

		/// <summary>
		/// Text is not scaled.
		/// </summary>
		TextScaleNone
	}
}
