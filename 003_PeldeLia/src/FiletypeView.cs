/*
 * Wraps a non-editable combo box that lists file types. When the combo reports a new non-empty
 * selection, it raises OnSelect with the selected entry minus its first character.
 */
using System.Drawing;
using PeldeLia;

namespace PeldeLia
{
	class FiletypeView : MonoMac.AppKit.NSView
	{
		NSComboPlus MyCombo = new NSComboPlus();

			public FiletypeView()
			{
				AddSubview(MyCombo);
				MyCombo.Editable = false;
				MyCombo.OnSelectionChanged += OnChange;
			}

			public event VObjectString OnSelect;
			void OnChange(object Sender, string Value)
			{
				if(OnSelect != null && !string.IsNullOrEmpty(Value))
				{
					OnSelect(this, MyCombo.SelectedValue.ToString().Substring(1));
				}
			}
			public string [] AllowedFileTypes
			{
				get{return MyAllowedFileTypes;}
				set{
					MyAllowedFileTypes = value;
					MyCombo.RemoveAll();
					if(value != null && value.Length > 0)
					{
						for(int i = 0; i < value.Length; i++)
						{
							MyCombo.Add(new MonoMac.Foundation.NSString(value[i]));
						}
						MyCombo.Select(new MonoMac.Foundation.NSString(value[0]));
					}
				}
			}
			string [] MyAllowedFileTypes;

			/// <summary>
			/// The view is the combo's item height plus 10 tall, and the combo is inset 1 pixel on
			/// each side. With ItemHeight 16, H is 24, the view is 26 tall and the combo is 22 tall
			/// at (1,1).
			/// </summary>
			public void SetWidth(float newWidth)
			{
				float H = MyCombo.ItemHeight + 8;
				SetFrameSize(new SizeF(newWidth, H+2));
				MyCombo.SetFrameOrigin(new PointF(1, 1));
				MyCombo.SetFrameSize(new SizeF(newWidth-2, H-2));
			}
		}
}
