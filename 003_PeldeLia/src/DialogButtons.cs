/*
 * A control that lays out a row of dialog buttons against its right edge and, optionally, two
 * color pots on the left. Buttons are created from DialogButtonTypes values and kept in MyButtons
 * in the order they were added. All buttons report clicks through OnClick with the button's Id,
 * while the old-color pot reports through OnOldColor. Each Add or AddDefault call lays the control
 * out again through OnResize.
 */
using System;
using System.Collections.Generic;
using PeldeLia.Utilities;
using PeldeLia.Languages;
namespace PeldeLia
{
	class DialogButtons : HCControl
	{
		List<HCButton> MyButtons=new List<HCButton> ();

		public event VObjectString OnClick;

		public event VObject OnOldColor;

		ColorPot OldPot;
		ColorPot NewPot;
		/// <summary>
		/// The pots are created only on the first call; later calls reuse them and only replace
		/// their colors and the help texts built from those colors.
		/// </summary>
		public void AddColors(HCColor OldColor, HCColor NewColor)
		{
			if (OldPot==null)
			{
				OldPot=new ColorPot();
				OldPot.Click+=new VObject(OldPot_Click);

				NewPot=new ColorPot();
				Controls.Add(NewPot);

				Controls.Add(OldPot);

				NewPot.AllowDrop=true;
			}
			OldPot.Color=OldColor;
			NewPot.Color=NewColor;

			OldPot.Help=new LangText(Tools.FromColor(OldPot.Color));
			NewPot.Help=new LangText(Tools.FromColor(NewPot.Color));
		}

		void OldPot_Click(object Value)
		{
			if (OnOldColor!=null)
			{
				OnOldColor(this);
			}
		}

		public void Add(DialogButtonTypes NewType)
		{
			HCButton B=new HCButton();
			// The label drops every "Auto" from the enum name, but the Id keeps the full name, so
			// OnClick receivers get the unchanged enum name.
			B.Text=new LangText("~"+NewType.ToString().Replace("Auto", string.Empty));

			B.Id=NewType.ToString();
			B.Click+=new VObject(B_Click);

			if (NewType==DialogButtonTypes.OpenOutputFolder)
			{
				B.Arrangement=ButtonArrangements.SymbolLeftText;
				B.Icon=ImageManager.Get("Folder");
			}
			else if (NewType==DialogButtonTypes.Import)
			{
				B.Arrangement=ButtonArrangements.SymbolLeftText;
				B.Icon=ImageManager.Get("Import");
			}

			Controls.Add(B);

			MyButtons.Add(B);

			OnResize();
		}
		/// <summary>
		/// Works like Add, except that Export gets an icon in place of OpenOutputFolder and the new
		/// button takes keyboard focus.
		/// </summary>
		public void AddDefault(DialogButtonTypes NewType)
		{
			HCButton B=new HCButton();
			B.Id=NewType.ToString();
			B.Text=new LangText("~"+NewType.ToString().Replace("Auto", string.Empty));

			B.Click+=new VObject(B_Click);

			if (NewType==DialogButtonTypes.Export)
			{
				B.Arrangement=ButtonArrangements.SymbolLeftText;
				B.Icon=ImageManager.Get("Export");
			}
			else if (NewType==DialogButtonTypes.Import)
			{
				B.Arrangement=ButtonArrangements.SymbolLeftText;
				B.Icon=ImageManager.Get("Import");
			}

			Controls.Add(B);

			MyButtons.Add(B);

			B.Focus();

			OnResize();
		}
		/// <summary>
		/// Buttons are found by the Id "Export", which is the name a DialogButtonTypes.Export
		/// button receives; while State is true the label and cursor show the busy state.
		/// </summary>
		public void Exporting(bool State)
		{
			HCButton B;
			for (int i=0;i<MyButtons.Count;i++)
			{
				B=MyButtons[i];
				if (B.Id=="Export")
				{
					if (State)
					{
						B.Text=new LangText("~Exporting");
						B.Cursor=HCCursor.WaitCursor;
					}
					else
					{
						B.Text=new LangText("~Export");
						B.Cursor=HCCursor.Hand;
					}
				}
			}
		}

		/// <summary>
		/// Each button is removed from the control, unsubscribed and disposed; the color pots stay
		/// in place.
		/// </summary>
		public void Clear()
		{
			HCButton B;
			for (int i=0;i<MyButtons.Count;i++)
			{
				B=MyButtons[i];
				Controls.Remove(B);
				B.Click-=new VObject(B_Click);
				B.Dispose();
			}
			MyButtons.Clear();
		}

		void B_Click(object Value)
		{
			if (OnClick!=null)
			{
				OnClick(this, ((HCButton) Value).Id);
			}
		}

		/// <summary>
		/// Counts only buttons, one button width plus one gap each; the color pots add nothing.
		/// </summary>
		public int GetMinWidth()
		{
			return (Art.DialogButtonWidth+Art.Gap)*MyButtons.Count;
		}
		protected override void OnResize()
		{
			if (Width>0 & Height>0)
			{
				// Off starts one gap past the right edge and moves left by one button width and
				// one gap per button, so the first button added sits rightmost. Example: Width
				// 300, Gap 5 and button width 80 place the buttons at x 220, then 135.
				int Off=Width+Art.Gap;
				for (int i=0;i<MyButtons.Count;i++)
				{
					Off=Off-Art.DialogButtonWidth-Art.Gap;

					MyButtons[i].Bounds=new HCRectangle(Off, Art.Gap,
						Art.DialogButtonWidth, Art.DialogButtonHeight);
				}
				if (OldPot!=null)
				{
					OldPot.Bounds=new HCRectangle(Art.Gap, Art.Gap,
						Art.DialogButtonHeight, Art.DialogButtonHeight);
					// The new pot fills the space from just after the old pot to one gap before
					// the leftmost button, whose left edge Off now holds.
					NewPot.Bounds=new HCRectangle(Art.Gap+Art.DialogButtonHeight+Art.Gap, Art.Gap,
						Off-Art.Gap-Art.Gap-Art.DialogButtonHeight-Art.Gap, Art.DialogButtonHeight);
				}
				base.OnResize();
			}
		}

	}
}
