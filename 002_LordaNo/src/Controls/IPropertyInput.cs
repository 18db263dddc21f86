using PeldeLia.Languages;

namespace LordaNo.Controls
{
	/// <summary>
	/// IPropertyInput. A property input with a name.
	/// </summary>
	internal interface IPropertyInput
	{
		/// <summary>
		/// Name of the property.
		/// </summary>
		LangText Name {get; set;}
	}
}
