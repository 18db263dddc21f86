/*
 * Draws a clipped header strip with a square list-symbol button on the left and the control's Text
 * to its right. Requests to show the button's menu are passed to OnShowOtherEventsMenu, so the
 * owner decides what happens. The background shade depends on whether the containing form has an
 * owner.
 */
using PeldeLia;
using LordaNo.Controls;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace LordaNo.Forms
{
	internal class TXTVariableList : HCControl
	{
		public event BoolObjectObject OnShowOtherEventsMenu;

		private PopupMenu MyOtherMenu = new PopupMenu();
		private PanelButton MyOtherEvents = new PanelButton();

		public TXTVariableList ()
		{
			ClipBounds = true;

			Controls.Add(MyOtherEvents);
		
			MyOtherEvents.Menu = MyOtherMenu;
			MyOtherEvents.OnShowMenu += new BoolObjectObject(MyOtherEvents_OnShowMenu);
			MyOtherEvents.Help = new LangText("~OtherProperties");
			MyOtherEvents.Symbol = Symbols.List;
		}

		private bool MyOtherEvents_OnShowMenu(object Value1, object Value2)
		{
			// With no subscriber the request returns false. When one exists, this control, not the
			// button, is passed as the first argument.
			if (OnShowOtherEventsMenu != null)
				return OnShowOtherEventsMenu(this, Value2);

			return false;
		}

		protected override void OnResize()
		{
			// Keeps the button square at the control's height inside a one-pixel margin. OnRender
			// starts the text rectangle just past it, at 1 + Height.
			MyOtherEvents.Bounds = new HCRectangle(1, 1, Height - 2, Height - 2);
		}

		public override void OnRender(HCEvent e)
		{
			// Uses shade 220 when the form has no owner and shade 200 otherwise.
			if (((HCBaseForm) FindForm()).Owner == null)
			{
				e.Graphics.Clear(ArtColors.CurrentGUI.GetColor(220));
			}
			else
			{
				e.Graphics.Clear(ArtColors.CurrentGUI.GetColor(200));
			}

			Art.DrawTextInCenterLeft(e.Graphics, Text, Art.TextHeight * 0.9f, ArtColors.TextBrush, new HCRectangle(1 + Height, 1, Width - 2 - Height, Height - 2));
	
			base.OnRender(e);
		}
	}
}
