/*
 * Lists the shapes a button can take: box, circle, round box, star, diamond or regular shape.
 */
using PeldeLia.Languages;

namespace LordaNo.Animation
{
	public enum ButtonShapes
	{
		Box,

		Circle,

		RoundBox,

		Star,

		Diamond,

		RegularShape
	}
}
