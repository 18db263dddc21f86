/*
 * Says how a file is linked: not at all, embedded, or external.
 */
using PeldeLia.Languages;

namespace LordaNo.Animation
{
	/// <summary>
	/// LinkFileTypes
	/// </summary>
	public enum LinkFileTypes
	{
		None,

		Embedded,

		External
	}
}
