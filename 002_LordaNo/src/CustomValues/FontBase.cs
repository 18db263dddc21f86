using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.CustomValues
{
	/// <summary>
	/// Defines what a font type. 
	/// </summary>
	public enum FontBase
	{
		/// <summary>
		/// Normal font
		/// </summary>
		Normal,
		/// <summary>
		/// Font is used as a link/button
		/// </summary>
		Link,
		/// <summary>
		/// Font is used as a button (quite like a link but with different inherit properties)
		/// </summary>
		Button,
		/// <summary>
		/// Font is used as a text input
		/// </summary>
		Input
	}
}
