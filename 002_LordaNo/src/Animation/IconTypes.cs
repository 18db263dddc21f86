using PeldeLia.Languages;

namespace LordaNo.Animation
{
	/// <summary>
	/// IconTypes. This defines the different icon types supported.
	/// </summary>
	public enum IconTypes
	{
		/// <summary>
		/// An icon of type none.
		/// </summary>
		None,

		/// <summary>
		/// An icon which is an image.
		/// </summary>
		Image,

		/// <summary>
		/// An icon which is a hippo defined symbol.
		/// </summary>
		Symbol
	}
}
