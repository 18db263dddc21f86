using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
	/// <summary>
	/// The FillTypes enumeration to specify what fill to use in a Sprite
	/// </summary>
	public enum FillTypes
	{
		/// <summary>
		/// A solid fill colour
		/// </summary>
		Solid,
		/// <summary>
		/// No fill, only outlines
		/// </summary>
		None,
		/// <summary>
		/// A gradient as used by googleplus
		/// </summary>
		Gradient,
		/// <summary>
		/// A radial gradient, centered in the middle
		/// </summary>
		RadialGradient
	}
}
