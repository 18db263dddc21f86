/*
 * A small clickable control that draws a symbol and follows hover and press state. Mouse enter,
 * leave, down and up set the Over and Press flags and invalidate the control, and OnClick fires
 * only when the button is released inside its bounds. On Mac, OnRender draws a circle that is red,
 * yellow or green for the close, plus and minus symbols of a form without an owner. Elsewhere it
 * clears the whole area with a color that depends on the state.
 */
using PeldeLia.Utilities;

namespace PeldeLia
{
	class FlatFormButton : HCControl
	{
		
		public event VEmpty OnClick;

		Symbols MySymbol = Symbols.RoundClose;
		public Symbols Symbol
		{
			get { return MySymbol; }
			set { MySymbol = value; }
		}

		bool Over;
		bool Press;

		public FlatFormButton()
		{
            // Only off Mac is the control marked solid; on Mac, OnRender paints a circle instead
            // of clearing the whole area.
            if (!Tools.IsRunningOnMac)
            {
                IsSolid = true;
            }
			ClipBounds = true;
			Cursor = HCCursor.Hand;
		}

		public override void OnMouseEnter()
		{
			Over=true;
			Invalidate();
		}
		public override void OnMouseLeave()
		{
			Over=false;
			Invalidate();
		}
		public override void OnMouseDown(HCMouseEvent e)
		{
			Press=true;
			Invalidate();

			base.OnMouseDown(e);
		}
		public override void OnMouseUp(HCMouseEvent e)
		{
			Press=false;
			Invalidate();
			// The click fires only if the pointer is still inside the button on release, so moving
			// off the button before releasing cancels the click.
			if (e.X>=0 && e.Y>=0 && e.X<Width && e.Y<Height)
			{
				if (OnClick!=null)
				{
					OnClick();
				}
			}
			base.OnMouseUp(e);
		}
		public override void OnRender(HCEvent e)
		{
            // Blur matters only for the non-Mac close button, which turns ControlDark while the
            // form is not focused.
            bool Blur = !FindForm().Focused;
			// The symbol box is 45% of the height, truncated: a height of 24 gives 10.
			int Dim=(int)(Height*0.45);
			HCForm F=FindForm();
			if (Tools.IsRunningOnMac)
			{
				// R is a square of side Height-2 at the top of the control, centered horizontally.
				// Example: Width 30 and Height 24 give (4,0,22,22).
				HCRectangle R = new HCRectangle((Width - (Height - 2)) / 2, 0, Height - 2, Height - 2);
				if (F.Owner == null && MySymbol == Symbols.RoundClose)
				{
					if (Press)
					{
						e.Graphics.FillEllipse(IconColors.DarkRedBrush, R);
					}
					else if (Over)
					{
						e.Graphics.FillEllipse(IconColors.LightRedBrush, R);
					}
					else
					{
						e.Graphics.FillEllipse(IconColors.RedBrush, R);
					}
					if (MySymbol != Symbols.RoundClose)
					{
						e.Graphics.RoughDrawing();
					}
					// The colored close, plus and minus circles on Mac show their white symbol
					// only while hovered or pressed.
					if (Over || Press)
					{
						e.Graphics.FillPath(HCBrush.White,
							ArtSymbols.Get(MySymbol, new HCRectangleD((Width - Dim - 1) / 2f, (Height - Dim - 1) / 2f, Dim, Dim)));
					}
				}
			else if (F.Owner == null && MySymbol == Symbols.Plus)
            {
                if (Press)
                {
                    e.Graphics.FillEllipse(IconColors.DarkYellowBrush, R);
                }
                else if (Over)
                {
                    e.Graphics.FillEllipse(IconColors.LightYellowBrush, R);
                }
                else
                {
                    e.Graphics.FillEllipse(IconColors.YellowBrush, R);
                }
                if (MySymbol != Symbols.RoundClose)
                {
                    e.Graphics.RoughDrawing();
                }
                if (Over || Press)
                {
                    e.Graphics.FillPath(HCBrush.White,
                        ArtSymbols.Get(MySymbol, new HCRectangleD((Width - Dim) / 2, (Height - Dim) / 2, Dim, Dim)));
                }
            }
            else if (F.Owner == null && MySymbol == Symbols.Minus)
            {
                if (Press)
                {
                    e.Graphics.FillEllipse(IconColors.DarkGreenBrush, R);
                }
                else if (Over)
                {
                    e.Graphics.FillEllipse(IconColors.LightGreenBrush, R);
                }
                else
                {
                    e.Graphics.FillEllipse(IconColors.GreenBrush, R);
                }
                if (MySymbol != Symbols.RoundClose)
                {
                    e.Graphics.RoughDrawing();
                }
                if (Over || Press)
                {
                    e.Graphics.FillPath(HCBrush.White,
                        ArtSymbols.Get(MySymbol, new HCRectangleD((Width - Dim) / 2, (Height - Dim) / 2, Dim, Dim)));
                }
            }
            else
            {
                // Any other symbol, or any symbol on an owned form, uses the theme colors; an
                // owned form that is neither hovered nor pressed gets no circle, only the white
                // symbol.
                if (Press)
                {
                    e.Graphics.FillEllipse(ArtColors.HighlightBrush, R);
                }
                else if (Over)
                {
                    e.Graphics.FillEllipse(ArtColors.OverBrush, R);
                }
                else if (F.Owner == null)
                {
                    e.Graphics.FillEllipse(ArtColors.ControlBrush, R);
                }
                if (MySymbol != Symbols.RoundClose)
                {
                    e.Graphics.RoughDrawing();
                }
                // Here the symbol is centered inside R rather than the whole control, and drawn
                // one pixel larger.
                e.Graphics.FillPath(HCBrush.White,
                        ArtSymbols.Get(MySymbol, new HCRectangleD(R.Left + (R.Width - Dim) / 2, R.Top + (R.Height - Dim) / 2, Dim + 1, Dim + 1)));
            }
            }
			else
			{
                // Off Mac the whole control area is cleared with a state color instead of a circle
                // being drawn.
                if (F.Owner == null && MySymbol == Symbols.RoundClose)
				{
					if (Press)
					{
				e.Graphics.Clear(MyClosePressColor);
					}
					else if (Over)
					{
				e.Graphics.Clear(MyCloseOverColor);
					}
					else if (Blur)
					{
                        e.Graphics.Clear(ArtColors.ControlDark);
					}
                    else
					{
                        e.Graphics.Clear(MyCloseColor);
                    }
					if (MySymbol!=Symbols.RoundClose)
					{
						e.Graphics.RoughDrawing();
					}
					e.Graphics.FillPath(HCBrush.White,
						ArtSymbols.Get(MySymbol, new HCRectangleD( (Width-Dim)/2, 1+(Height-Dim)/2, Dim, Dim)));
				}
				else
				{
					if (Press)
					{
						e.Graphics.Clear(ArtColors.Highlight);
					}
					else if (Over)
					{
						e.Graphics.Clear(ArtColors.Over);
					}
					else if (F.Owner==null)
					{
						e.Graphics.Clear(ArtColors.Control);
					}
					else
					{
						e.Graphics.Clear(ArtColors.CurrentGUI.GetColor(200));
					}
					// A one-pixel line along the top is drawn unless the form is maximized, using
					// shade 200 for a form without an owner and 170 for an owned one.
					if (!F.IsMaximized)
					{
						if (F.Owner==null)
						{
							e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(200), 0,0,Width,0);
						}
						else
						{
							e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(170), 0,0,Width,0);
						}
					}
					if (MySymbol!=Symbols.RoundClose)
					{
						e.Graphics.RoughDrawing();
					}
					e.Graphics.FillPath(ArtColors.GetTextBrush(Over, Press, false),
						ArtSymbols.Get(MySymbol, new HCRectangleD( (Width-Dim)/2, (Height-Dim)/2, Dim, Dim)));
				}
			}
			// Smooth runs after every branch, following any RoughDrawing call made for symbols
			// other than RoundClose.
			e.Graphics.Smooth();
		}


		/// <summary>
		/// Colors of the non-Mac close button on a form without an owner, for the normal, hovered
		/// and pressed states.
		/// </summary>
		HCColor MyCloseColor=IconColors.Red;
		HCColor MyCloseOverColor=IconColors.LightRed;
		HCColor MyClosePressColor=IconColors.DarkRed;

	}
}
