using System;
using PeldeLia.Languages;

namespace LordaNo.Help
{
	/// <summary>
	/// An entry of the help contents tree: a folder or a page.
	/// </summary>
	internal interface IHelpItem
	{
		bool Folder { get; }
		bool ContainsNew { get; }
		string Icon { get; }
		LangText Text { get; set; }
		Version Version { get; }
		void Refresh();
	}
}
