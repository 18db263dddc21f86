/*
 * Like LinkFileTypes but without the embedded option.
 */
using PeldeLia.Languages;

namespace LordaNo.Animation
{
	/// <summary>
	/// LinkOnlyFileTypes
	/// </summary>
	public enum LinkOnlyFileTypes
	{
		None,

		External
	}
}
