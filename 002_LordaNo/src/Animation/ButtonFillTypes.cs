using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
	/// <summary>
	/// The FillTypes enumeration to specify what fill to use in a Sprite
	/// </summary>
	public enum BasicFillTypes
	{
		/// <summary>
		/// No fill, only outlines
		/// </summary>
		None,
		/// <summary>
		/// A solid fill colour
		/// </summary>
		Solid
	}

	/// <summary>
	/// The FillTypes enumeration to specify what fill to use in a Sprite
	/// </summary>
	public enum ButtonFillTypes
	{
		/// <summary>
		/// No fill, only outlines
		/// </summary>
		None,
		/// <summary>
		/// A solid fill colour
		/// </summary>
		Solid,
		/// <summary>
		/// A HTML/CSS colour, converted to a sprie. No Stamp Editor support
		/// </summary>
		HTML,
		/// <summary>
		/// An image fill, loaded from the library. No Stamp Editor support
		/// </summary>
		Image,
		/// <summary>
		/// A gradient as used by googleplus
		/// </summary>
		Gradient,
		/// <summary>
		/// A radial gradient, centered in the middle
		/// </summary>
		RadialGradient,
		/// <summary>
		/// Values from Smooth onward have no shown description.
		/// </summary>
		Smooth,
		Bevel,
		Glass,
		Texture,
		TextureSmooth,
		TextureBevel,
		TextureGlass
	}
}
