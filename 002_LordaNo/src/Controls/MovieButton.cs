/*
 * A row of icon buttons that controls a player: it paints a symbol or an image and raises Click.
 * The mouse and Return-key handlers set the private pressed flag and call Invalidate. OnRender
 * then chooses the background from that flag, from focus and from hover. With Hold set, the button
 * works as a toggle: HoldValue flips on each mouse press, and Click fires on the press instead of
 * on the release.
 */
using System;
using PeldeLia;
using System.Drawing;
using PeldeLia.Utilities;
using LordaNo.Controls;
using PeldeLia.Languages;

namespace LordaNo.Controls
{
	public class MovieButton : HCControl
	{
		public event VObject Click;
		/// <summary>
		/// The same object is handed to the tooltip, so calling Refresh on it when the language
		/// changes updates the tooltip text as well.
		/// </summary>
		LangText MyHelp;

		public MovieButton()
		{
			Selectable = true;
			Cursor = HCCursor.Hand;
			// Tooltip text is re-resolved and the button repainted whenever the UI language
			// changes; Dispose removes the handler.
			DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
		}

		void DrarevexSettings_OnLanguageChanged() { MyHelp.Refresh(); Invalidate(); }

		public override void Dispose()
		{
			DrarevexSettings.OnLanguageChanged -= DrarevexSettings_OnLanguageChanged;
			base.Dispose();
		}

		public LangText Help
		{
			get
			{
				return MyHelp;
			}
			set
			{
				
				// A new tooltip is built only for a different, non-empty text. Assigning an empty
				// text keeps whatever tooltip was set earlier.
				if (value != MyHelp)
				{
					MyHelp = value;
                    if (!MyHelp.IsEmpty)
					    {Tip = new HCTooltip(value);
					    }
				}
			}
		}

		HCImage MyImage;
		public HCImage Image
		{
			get
			{
				return MyImage;
			}
			set
			{
				MyImage = value;
			}
		}


		String MyId;
		public String Id
		{
			get
			{
				return MyId;
			}
			set
			{
				MyId = value;
			}
		}


		bool MyHoldValue;
		public bool HoldValue
		{
			get
			{
				return MyHoldValue;
			}
			set
			{
				// Setting HoldValue from code also sets the pressed look, so a held toggle keeps
				// drawing as pressed until it is cleared.
				if (MyHoldValue != value)
				{
					MyHoldValue = value;
					if (value)
					{
						MyPressed = true;
					}
					else
					{
						MyPressed = false;
					}
					Invalidate();
				}
			}
		}

		bool MyHold;
		public bool Hold
		{
			get
			{
				return MyHold;
			}
			set
			{
				MyHold = value;
			}
		}



		protected override void OnGotFocus()
		{
			Invalidate();
		}
		protected override void OnLostFocus()
		{
			Invalidate();
		}

		Symbols MySymbol;
		public Symbols Symbol
		{
			get
			{
				return MySymbol;
			}
			set
			{
				if (MySymbol != value)
				{
					MySymbol = value;
				}
			}
		}

		bool MyOver;
		public override void OnMouseEnter()
		{
			MyOver = true;
			Invalidate();
		}

		public override void OnMouseLeave()
		{
			MyOver = false;
			Invalidate();
		}

		public override void OnMouseDown(HCMouseEvent e)
		{
			Focus();

			if (!Hold)
			{Pressed = true;}
			else
			{
				// This writes the field directly to flip the toggle. When the toggle turns off,
				// pressed stays set here; OnMouseUp clears it because HoldValue is false by then.
				MyHoldValue = HoldValue == true ? false : true;
				if (HoldValue)
				{
					Pressed = true;
				}
			}
			Invalidate();

			// A toggle reports its change on the press. A normal button waits for a release inside
			// its bounds.
			if(Hold && Click != null)
				{Click(this);}
		}

		public override void OnMouseUp(HCMouseEvent e)
		{
			if(!Hold || (Hold && HoldValue == false))
				{Pressed = false;}
			Invalidate();

			// A release outside the button cancels the click, but the pressed look has already
			// been cleared above.
			if (new HCRectangle(0, 0, Width, Height).Contains(e.Location))
			{
				if(!Hold && Click != null)
					{Click(this);}
			}
		}

		bool MyPressed;
		bool Pressed
		{
			get
			{
				return MyPressed;
			}
			set
			{
				MyPressed = value;
			}
		}

		public override void OnKeyDown(HCKeyEvent e)
		{
			if (e.Key.IsReturn)
			{
				Pressed = true;
				Invalidate();
			}

			base.OnKeyDown(e);
		}

		public override void OnKeyUp(HCKeyEvent e)
		{
			if (e.Key.IsReturn)
			{
				// A Return release fires Click whatever the value of Hold, and there is no bounds
				// check.
				Pressed = false;

				if (Click != null)
					{Click(this);}

				Invalidate();
			}

			base.OnKeyUp(e);
		}

		public override void OnRender(HCEvent e)
		{
			HCRectangle R = new HCRectangle(0, 0, Width, Height);
			HCRectangle IconRectangle = new HCRectangle();
			int border = 0;
			HCRectangle Content = new HCRectangle(border, border, R.Width - border - border, R.Height - border - border);
			// The border is 0, so Content equals R. The icon is three quarters of the height and
			// centred: for a 40x24 button it is 18 pixels square at (11, 3).
			int IconSize = Tools.RoundDouble(Content.Height * 0.75f);
			IconRectangle = new HCRectangle(Content.Left + (Content.Width - IconSize) / 2, Content.Top + (Content.Height - IconSize) / 2, IconSize, IconSize);

			// The background is chosen in this order: pressed, then focused, then hover. If none
			// of these holds, no background is drawn and the parent shows through.
			if (Pressed)
			{
				Art.DrawButton(e.Graphics, R, PushButtonState.Pressed);
			}
			else if (Focused)
			{
				Art.DrawButton(e.Graphics, R, PushButtonState.Focus);
			}
			else if (MyOver)
			{
				Art.DrawButton(e.Graphics, R, PushButtonState.Over);
			}

			// Icons of 3 pixels or less are skipped, and a symbol takes precedence over Image.
			if (IconRectangle.Width > 3 && IconRectangle.Height > 3)
			{
				if (Symbol != Symbols.None)
				{
					// The symbol is black over the hover or focus background and white otherwise,
					// so it shows against the black bar that MovieControl paints.
					if (MyOver || Focused)
					{
						e.Graphics.FillPath(HCBrush.Black, ArtSymbols.Get(Symbol, IconRectangle));
					}
					else
					{
						e.Graphics.FillPath(HCBrush.White, ArtSymbols.Get(Symbol, IconRectangle));
					}
				}
				else if (Image != null)
				{
					Art.DrawImageInCentre(e.Graphics, Image, IconRectangle);
				}
			}
		}
	}
}
