using PeldeLia.Languages;

namespace LordaNo.Help
{
	/// <summary>
	/// A page shown by the document viewer: a title and its items in order.
	/// </summary>
	internal interface IHelpPage
	{
		LangText Text { get; set; }
		int Count { get; }
		IHelpPageItem this[int Index] { get; }
	}
}
