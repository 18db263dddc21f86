/*
 * Lists loader choices: none, blank, basic, or custom.
 */
using PeldeLia.Languages;

namespace LordaNo.Animation
{
	public enum LoaderTypes
	{
		None,

		Blank,

		Basic,

		Custom
	}
}
