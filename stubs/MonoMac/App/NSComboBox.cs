// Stand-in for MonoMac (AppKit): NSComboBox as a view that keeps its items and selection. It is only
// hosted in a save panel's accessory view, which the WinForms dialog does not show, so it draws nothing.
using System.Collections.Generic;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSComboBox : NSView
	{
		readonly List<NSObject> Items = new List<NSObject>();
		int Selected = -1;

		public bool Editable { get; set; }
		public float ItemHeight { get; set; } = 17;
		public NSObject SelectedValue { get { return Selected >= 0 && Selected < Items.Count ? Items[Selected] : null; } }

		public void Add(NSObject aObject) { Items.Add(aObject); }

		public void RemoveAll()
		{
			Items.Clear();
			Selected = -1;
		}

		/// <summary>Selects the first item equal to the object (compared by text, as NSString does).</summary>
		public void Select(NSObject aObject)
		{
			Selected = Items.FindIndex(I => I.ToString() == aObject.ToString());
		}
	}
}
