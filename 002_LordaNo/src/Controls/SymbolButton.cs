/*
 * A push button that shows a vector symbol and raises Click when a mouse press is released inside
 * it, or when Return is released while it has focus. Press, hover, focus and the Highlight flag
 * only change how it draws.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class SymbolButton : HCControl
	{
		#region Events

		public event VObject Click;

		#endregion

		public SymbolButton(Symbols NewSymbol)
		{
			Selectable = true;
			Cursor = HCCursor.Hand;

			MySymbol = NewSymbol;
		}

		/// <summary>
		/// Draws the button as if pressed while set, and repaints only when the value actually
		/// changes.
		/// </summary>
		public bool Highlight
		{
			get { return MyHighlight; }
			set
			{
				if (MyHighlight != value)
				{
					MyHighlight = value;
					Invalidate();
				}
			}
		}

		public Symbols Symbol
		{
			get { return MySymbol; }
			set
			{
				if (value == MySymbol) { return; }

				MySymbol = value;
			}
		}

		#region Input

		protected override void OnGotFocus()
		{
			Invalidate();
		}

		protected override void OnLostFocus()
		{
			Invalidate();
		}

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
			Pressed = true;
			Invalidate();
		}

		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
			Invalidate();

			HCRectangle rect = new HCRectangle(0, 0, Width, Height);
			// Releasing outside the bounds cancels the click, so dragging off the button aborts
			// it.
			if (rect.Contains(e.Location))
			{
				if (Click != null)
				{
					Click(this);
				}
			}
		}

		private bool Pressed
		{
			get { return MyPressed; }
			set { MyPressed = value; }
		}

		public override void OnKeyDown(HCKeyEvent e)
		{
			// Return draws the pressed state on key down, and Click fires on key up.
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
				Pressed = false;

				if (Click != null)
				{
					Click(this);
				}

				Invalidate();
			}
		}

		#endregion

		public override void OnRender(HCEvent e)
		{
			HCRectangle rect = new HCRectangle(0, 0, Width, Height);
			// The symbol area is inset 2 pixels on each side, and loses a further Art.ShadowOffset
			// on the right and bottom.
			HCRectangleD rect2 = new HCRectangleD(2, 2, Width - 4 - Art.ShadowOffset, Height - 4 - Art.ShadowOffset);

			if (Enabled)
			{
				// When none of these states holds, no button frame is drawn and only the symbol
				// appears on the parent's background.
				if (Pressed || Highlight)
				{
					Art.DrawButton(e.Graphics, rect, PushButtonState.Over);
				}
				else if (Focused)
				{
					Art.DrawButton(e.Graphics, rect, PushButtonState.Focus);
				}
				else if (MyOver)
				{
					Art.DrawButton(e.Graphics, rect, PushButtonState.Normal);
				}
			}

			if (MySymbol != Symbols.None)
			{
				e.Graphics.FillPath(ArtColors.GetTextBrush(MyOver || Focused, Pressed || Highlight, !Enabled), ArtSymbols.Get(MySymbol, rect2));
			}
		}

		#region Variables

		private Symbols MySymbol;
		private bool MyPressed;
		private bool MyOver;
		private bool MyHighlight;

		#endregion
	}
}
