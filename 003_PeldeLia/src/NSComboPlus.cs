/*
 * Detects selection changes on redraw. After drawing, it compares the selected value's text (null
 * counts as empty) with the last value seen, and raises OnSelectionChanged when they differ.
 */
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace PeldeLia
{
	internal class NSComboPlus : NSComboBox
	{
		public NSComboPlus(){}
		string MyLastValue = string.Empty;
		public override void DrawRect(RectangleF dirtyRect)
		{
			base.DrawRect(dirtyRect);
			string Value = SelectedValue + string.Empty;
			if(Value != MyLastValue)
			{
				MyLastValue = Value;
				if(OnSelectionChanged != null)
				{
					OnSelectionChanged(this, Value);
				}
			}
		}
		public event VObjectString OnSelectionChanged;
	}
}
