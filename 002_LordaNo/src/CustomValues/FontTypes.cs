using PeldeLia.Languages;

namespace LordaNo.CustomValues
{
	/// <summary>
	/// Defines what type of font is used, when embedding a font into a flash file.
	/// </summary>
	public enum FontTypes
	{
		/// <summary>
		/// Standard PC fonts found on most Windows and Mac PCs.
		/// </summary>
		Standard,
		/// <summary>
		/// Websafe fonts found on nearly all PCs.
		/// </summary>
		WebSafe,
		/// <summary>
		/// A font that's automatically downloaded from Google Fonts and embedded into the Flash file.
		/// </summary>
		GoogleFont,
		/// <summary>
		/// A font not on a PC which needs to be embedded with the Flash file.
		/// </summary>
		Custom
	}
}
