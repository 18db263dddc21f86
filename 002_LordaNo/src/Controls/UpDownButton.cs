/*
 * A pair of stacked arrow buttons, up in the top half and down in the bottom half, that raise
 * Click with a signed step. A press fires one step at once with +1 or -1. A 150 ms timer then
 * repeats the click with a step that grows the longer the button is held, until release disposes
 * the timer. Hover is tracked separately for each half. ForceFocus lets an owner draw it as
 * focused even though it is not selectable.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class UpDownButton : HCControl
	{
		#region Events

		public event VObjectInt Click;

		#endregion

		public override void OnMouseLeave()
		{
			MyOverUp = false;
			MyOverDown = false;
			Invalidate();
		}

		public bool ForceFocus
		{
			get { return MyForceFocus; }
			set
			{
				if (MyForceFocus != value)
				{
					MyForceFocus = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// A tooltip is created only for non-empty text; assigning empty text keeps any earlier
		/// tooltip.
		/// </summary>
		public LangText Help
		{
			get { return MyHelp; }
			set
			{
				if (value == MyHelp) { return; }

				MyHelp = value;
				if (!MyHelp.IsEmpty)
				{
					Tip = new HCTooltip(MyHelp);
				}
			}
		}

		public string Id
		{
			get { return MyId; }
			set { MyId = value; }
		}

		public UpDownButton()
		{
			Selectable = false;
			Cursor = HCCursor.Hand;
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

		public override void OnMouseMove(HCMouseEvent e)
		{
			// Flags change only when the pointer crosses between halves, so moving within one half
			// does not repaint.
			if (e.Y < Height / 2)
			{
				if (!MyOverUp)
				{
					MyOverUp = true;
					MyOverDown = false;
					Invalidate();
				}
			}
			else if (!MyOverDown)
			{
				MyOverUp = false;
				MyOverDown = true;
				Invalidate();
			}
			base.OnMouseMove(e);
		}

		public override void OnMouseDown(HCMouseEvent e)
		{
			// Rendering is off while the first Click handler runs, and back on before the timer
			// starts.
			Rendering = false;
			if (e.Y < Height / 2)
			{
				PressedUp = true;
				Dir = 1;
			}
			else
			{
				PressedDown = true;
				Dir = -1;
			}
			Invalidate();

			// Disposes any timer left from an earlier press so that two never run at once.
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}

			MyStartClick = DateTime.Now;
			if (Click != null)
			{
				Click(this, Dir);
			}
			Rendering = true;

			MyTimer = new HCSafeTimer(new VObject(OnTick), 150, 150);
		}

		private void OnTick(object State)
		{
			if (InvokeRequired)
			{
				Invoke(new VEmpty(TSTick));
			}
			else
			{
				TSTick();
			}
		}

		/// <summary>
		/// Step by hold time: nothing below 0.5 s, since the press already sent one step. Then Dir
		/// until 3 s, Dir*5 until 6 s, Dir*10 until 10 s and Dir*20 after that. Holding the down
		/// half for 4 s sends -5 on each tick.
		/// </summary>
		private void TSTick()
		{
			if (Click != null)
			{
				double seconds = (DateTime.Now - MyStartClick).TotalSeconds;
				if (seconds >= 0.50 && seconds < 3.0)
				{
					Click(this, Dir);
				}
				else if (seconds >= 3.0 && seconds < 6.0)
				{
					Click(this, Dir * 5);
				}
				else if (seconds >= 6.0 && seconds < 10.0)
				{
					Click(this, Dir * 10);
				}
				else if (seconds >= 10.0)
				{
					Click(this, Dir * 20);
				}
			}
		}

		public override void OnMouseUp(HCMouseEvent e)
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
			PressedUp = false;
			PressedDown = false;
			Invalidate();
		}

		private bool PressedUp
		{
			get { return MyPressedUp; }
			set { MyPressedUp = value; }
		}
		private bool PressedDown
		{
			get { return MyPressedDown; }
			set { MyPressedDown = value; }
		}

		#endregion

		public override void OnRender(HCEvent e)
		{
			HCRectangle rect = new HCRectangle(0, 0, Width, Height / 2);
			// Each arrow is a square 4 pixels smaller than the half height; Height 24 gives 8,
			// placed at y 2 and y 14.
			int mysize = Height / 2 - 4;
			HCRectangle mysymbol = new HCRectangle((Width - mysize) / 2, 2, mysize, mysize);

			// State priority for each half: disabled, pressed, focused or forced focus, hovered,
			// normal.
			if (!Enabled)
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Disabled);
			}
			else if (PressedUp)
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Over);
			}
			else if (Focused || ForceFocus)
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Focus);
			}
			else if (MyOverUp)
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Over);
			}
			else
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Normal);
			}

			// Skips the arrow when the control is shorter than 10 pixels, where the size is zero
			// or negative.
			if (mysymbol.Width > 0)
			{
				e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOverUp, Focused || ForceFocus, PressedUp, !Enabled), ArtSymbols.Get(Symbols.UpDelta, mysymbol));
			}

			rect = new HCRectangle(0, Height / 2, Width, Height / 2);

			if (!Enabled)
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Disabled);
			}
			else if (PressedDown)
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Over);
			}
			else if (Focused || ForceFocus)
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Focus);
			}
			else if (MyOverDown)
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Over);
			}
			else
			{
				Art.DrawButton(e.Graphics, rect, PushButtonState.Normal);
			}

			mysymbol = new HCRectangle((Width - mysize) / 2, Height / 2 + 2, mysize, mysize);
			if (mysymbol.Width > 0)
			{
				e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOverDown, Focused || ForceFocus, PressedDown, !Enabled), ArtSymbols.Get(Symbols.DownDelta, mysymbol));
			}
		}

		#region Variables

		/// <summary>
		/// +1 for up, -1 for down; set on each press and multiplied in TSTick.
		/// </summary>
		private int Dir = 1;
		private bool MyPressedUp;
		private bool MyPressedDown;
		private bool MyOverUp;
		private bool MyOverDown;
		private bool MyForceFocus;
		private LangText MyHelp;
		private string MyId;

		private HCSafeTimer MyTimer;
		private DateTime MyStartClick;

		#endregion
	}
}
