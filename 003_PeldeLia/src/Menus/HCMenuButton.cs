/*
 * A menu-bar button that opens its PopupMenu just below itself, anchored at (0, Height-1). It
 * opens when a mouse click is released inside the button, when Return is released, or when
 * ShowMenu is called. The mouse and key handlers only set the hover and pressed flags and
 * invalidate. OnRender reads those flags to choose the button state and the text brush. The text
 * and help are LangText values that are refreshed and repainted on each language change.
 */
using System;
using PeldeLia.Utilities;

namespace PeldeLia.Menus
{
	/// <summary>Represents a button in a <see cref="HCMenuBar"/> control.</summary>
	public class HCMenuButton : HCControl{

		public HCMenuButton()
		{
			IsSolid = true;
			Cursor = HCCursor.Hand;
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
		}

		public override bool OnDoubleClick(){return true;}

		/// <summary>The submenu displayed when this button is clicked.</summary>
		public PopupMenu Menu {get{return MyMenu;}}
		PopupMenu MyMenu = new PopupMenu();

		void HippoSettings_OnLanguageChanged()
		{
			MyText.Refresh();
			MyHelp.Refresh();
			Invalidate();
		}

		/// <summary>The text displayed on the button.</summary>
		public PeldeLia.Languages.LangText Text{
			get{return MyText;}
			set{
				if(value != MyText){
					MyText = value;
				}
			}
		}
		PeldeLia.Languages.LangText MyText;

		/// <summary>The help text displayed as a <see cref="HCTooltip"/> on the button.</summary>
		public PeldeLia.Languages.LangText Help{
			get{return MyHelp;}
			set{
				if(value != MyHelp){
					MyHelp = value;
					// Only non-empty help creates a tooltip, which is built from the new value.
					if(!MyHelp.IsEmpty){
						Tip = new HCTooltip(value);
					}
				}
			}
		}
		PeldeLia.Languages.LangText MyHelp;

		/// <summary>The ID: The method id that is called in the host container when this button is pressed.</summary>
		public string Id{
			get{return MyId;}
			set{MyId = value;}
		}
		string MyId;

		public override void OnMouseEnter(){MyOver = true;Invalidate();}
		public override void OnMouseLeave(){MyOver = false;Invalidate();}
		bool MyOver;

		public override void OnMouseDown(HCMouseEvent e)
		{
			Pressed = true;
			Invalidate();
		}
		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
			Rendering = false;
			Invalidate();
			// The menu opens only if the release point is still inside the button, so moving off
			// the button before releasing does not open it. Rendering is switched off while the
			// popup is shown and switched back on afterwards.
			HCRectangle B = new HCRectangle(0, 0, Width, Height);
			if(B.Contains(e.Location))
			{
        Controls.HostControl.ShowPopup(MyMenu, this, new HCPoint(0, Height-1));
			}
			Rendering = true;
		}

		public void ShowMenu()
		{
			// Closes any open popups before opening this menu, whereas the mouse and key paths
			// open it directly.
			Controls.HostControl.HidePopups();
			Controls.HostControl.ShowPopup(MyMenu, this, new HCPoint(0, Height-1));
		}

		bool MyPressed;
		private bool Pressed{
			get{return MyPressed;}
			set{MyPressed = value;}
		}

		public override void OnKeyDown(HCKeyEvent e)
		{
			// Pressing Return only paints the pressed state; the menu opens on release in OnKeyUp.
			if(e.Key.IsReturn)
			{
				Pressed = true;
				Invalidate();
			}
			base.OnKeyDown(e);
		}

		public override void OnKeyUp(HCKeyEvent e)
		{
			if(e.Key.IsReturn)
			{
				Pressed = false;
				Invalidate();
        Controls.HostControl.ShowPopup(Menu, this, new HCPoint(0, Height-1));
			}
			base.OnKeyUp(e);
		}

		public override void OnRender(HCEvent e)
		{
			// The inset Left is 0, so the paint rectangle matches the client rectangle. The
			// background is drawn only when the button is enabled and either pressed or hovered;
			// otherwise only the text is drawn.
			HCRectangle ClientRectangle = new HCRectangle(0, 0, Width - 1, Height - 1);
			int ZeroPointOne = 0;
			HCRectangle PaintRectangle;
			PaintRectangle = new HCRectangle();
			int Left = ZeroPointOne;
			PaintRectangle = new HCRectangle(Left, Left, ClientRectangle.Width - (Left + Left), ClientRectangle.Height - (Left + Left));

			HCRectangle B = new HCRectangle(PaintRectangle.Left, PaintRectangle.Top, PaintRectangle.Width, PaintRectangle.Height);
			if(Enabled)
			{
				if(Pressed)
				{
					Art.DrawButton(e.Graphics, ClientRectangle, PushButtonState.Pressed);
				}
				else
					if(MyOver)
				{
					Art.DrawButton(e.Graphics, ClientRectangle, PushButtonState.ControlOver);
				}
			}
			if(!Text.IsEmpty)
			{
				// The text brush depends on the hover, focus, pressed and disabled flags.
				Art.DrawTextInCenter(e.Graphics, Text, Art.TextHeight * 0.9f, ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled), B);
			}
		}
	}
}
