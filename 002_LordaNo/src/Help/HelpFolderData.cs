using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using System;
using System.Collections.Generic;

namespace LordaNo.Help
{
	/// <summary>
	/// Folder inside the help browser
	/// </summary>
	internal class HelpFolderData : IHelpItem
	{
		/// <summary>
		/// A folder holds pages and subfolders in document order unless the sort attribute asks for
		/// names in alphabetical order.
		/// </summary>
		private System.Collections.Generic.List<IHelpItem> MyItems = new System.Collections.Generic.List<IHelpItem>();
		private LangText MyText;
		private HCForm MyParent;
		private bool MySort;
		private bool MyContainsNew;
		/// <summary>
		/// Initialization function
		/// </summary>
		/// <param name="NewControl">Parent form</param>
		public HelpFolderData(HCForm NewControl)
		{
			MyParent = NewControl;
		}
		/// <summary>
		/// Folder inside the help browser
		/// </summary>
		/// <param name="NewControl">Parent form</param>
		/// <param name="N">XML defining this item</param>
		/// <param name="NewImages">Image folder</param>
		public HelpFolderData(HCForm NewControl, XmlNode N, string NewImages)
		{
			MyParent = NewControl;
			
			if (N["name"] != null) {
				MyText = new LangText(N["name"].Value);
			}
			if (N["sort"] != null) {
				MySort = Convert.ToBoolean(N["sort"].Value);
			}
			
			N = N.FirstChild;
			while (N != null) {
				switch (N.Name) {
					case "Folder":
						var folder = new HelpFolderData(MyParent, N, NewImages);
						// ContainsNew bubbles up from every nested folder and from each kept page.
						if (folder.ContainsNew) {
							MyContainsNew = true;
						}
						MyItems.Add(folder);
						break;
					case "Page":
						var page = new HelpPageData(MyParent, N, NewImages);
						// This uses the same version filter as the top level in HelpData, so
						// nested pages are hidden under the same rule.
						if (page.Version <= Tools.Version || Tools.IsVersion5 && Tools.IsDebugPC) {
							if (page.ContainsNew) {
								MyContainsNew = true;
							}
							MyItems.Add(page);
						}
						break;
				}
				N = N.NextSibling;
			}
			
			// A bubble sort that compares display text without regard to case and repeats until a
			// pass makes no swap. It is stable, so items with equal names keep their order, and
			// every item must have non-null Text.
			if (MySort) {// Sort by name
				bool Sorted = false;
				IHelpItem Temp = null;
				do {
					Sorted = false;
					for (int i = 0; i < MyItems.Count - 1; i++) {
						LangText txt = MyItems[i].Text;
						if (string.Compare(txt.Text, MyItems[i + 1].Text.Text, true) > 0) {
							Temp = MyItems[i];
							MyItems[i] = MyItems[i + 1];
							MyItems[i + 1] = Temp;
							Sorted = true;
						}
					}
				} while (Sorted);
			}
		}
		/// <summary>
		/// Returns whether this item or sub items is new
		/// </summary>
		public bool ContainsNew {
			get {
				return MyContainsNew;
			}
		}
		/// <summary>
		/// Returns whether this item is a folder or not
		/// </summary>
		public bool Folder {
			get {
				return true;
			}
		}
		/// <summary>
		/// Returns the version requirement for this folder
		/// </summary>
		public Version Version {
			get {
				// Folders are never filtered by version; only the pages inside them are.
				return new Version(1, 0);
			}
		}
		/// <summary>
		/// Add a sub item to the collection
		/// </summary>
		/// <param name="NewItem">Help item to add</param>
		public void AddItem(IHelpItem NewItem)
		{
			MyItems.Add(NewItem);
		}
		/// <summary>
		/// Returns the number of sub items
		/// </summary>
		public int Count {
			get {
				return MyItems.Count;
			}
		}
		/// <summary>
		/// Returns a specified sub item
		/// </summary>
		public IHelpItem this[int Index] {
			get {
				return MyItems[Index];
			}
		}
		/// <summary>
		/// Returns the link icon
		/// </summary>
		public string Icon {
			get {
				return "Folder";
			}
		}
		/// <summary>
		/// Returns the link text
		/// </summary>
		public LangText Text {
			get {
				return MyText;
			}
			set {
				MyText = value;
			}
		}
		/// <summary>
		/// Keep the translation up to date
		/// </summary>
		public void Refresh()
		{
			// The root folder has no text, so only its children are refreshed.
			if (MyText != null) {
				MyText.Refresh();
			}
			for (int i = 0; i < MyItems.Count; i++) {
				MyItems[i].Refresh();
			}
		}
	}
}
