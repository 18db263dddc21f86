/*
 * Shows a clickable box that flips a boolean Value when the mouse is released or the Return key is
 * let go, and draws a check mark while Value is true. Pressed only changes how the box looks: it
 * is set on mouse or key down and cleared on release. The Value setter invalidates and raises
 * OnChanged only when the value really changes. When the control is disabled, nothing is drawn.
 */
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	/// <summary>
	/// A custom control showing a check box.
	/// </summary>
	public class HCCheckBox : HCControl
	{
		public HCCheckBox()
		{
			// Lets the control take focus, which keyboard toggling with Return needs.
			Selectable = true;
			Cursor = HCCursor.Hand;
		}
		
		public event VObject OnChanged;
		
		public bool Value
		{
			get { return MyValue; }
			set
			{
				// Setting the current value again raises no OnChanged.
				if (MyValue != value)
				{
					MyValue = value;
					Invalidate();
					if (OnChanged!=null) OnChanged(this);
				}
			}
		}
		
		public string Id
		{
			get { return MyId; }
			set { MyId = value; }
		}
		
		public bool HoldValue
		{
			get { return MyHoldValue; }
			set
			{
				MyHoldValue = value;
				// Turning HoldValue off also clears any shown press.
				if (!value) Pressed = false;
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
			// Focusing on press lets a later Return key toggle the box and shows the focused look.
			Focus();
			Pressed = true;
			Invalidate();
		}

		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
			Invalidate();
			// Goes through the setter, so OnChanged fires.
			Value = !Value;
		}
		
		private bool Pressed
		{
			get { return MyPressed; }
			set { MyPressed = value; }
		}
		
		public override void OnKeyDown(HCKeyEvent e)
		{
			// Return down only shows the press; the toggle waits for key up.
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
				Value = !Value;
				Invalidate();
			}
			base.OnKeyUp(e);
		}
		
		public override void OnRender(HCEvent e)
		{
			// For a 25x25 box, w is 3, ButtonRectangle is (3,3,18,18) and CheckRectangle is
			// (6,6,11,11).
			int w = (int)(Height * 0.12);
			HCRectangle ButtonRectangle = new HCRectangle(w,w,Width - 1 - w - w, Height - 1 - w - w);
			HCRectangle CheckRectangle = new HCRectangle(ButtonRectangle.Left + w,ButtonRectangle.Top + w,ButtonRectangle.Width - w - w - 1, ButtonRectangle.Height - w - w - 1);
			// -> Draw button.
			if (Enabled)
			{
				// Pressed wins over focused, and focused wins over hover.
				if (Pressed)
					Art.DrawButton(e.Graphics, ButtonRectangle, PushButtonState.Pressed);  // ** Pressed.
				else if (Focused)
					Art.DrawButton(e.Graphics, ButtonRectangle, PushButtonState.Focus);  // ** Focused.
				else if (MyOver)
					Art.DrawButton(e.Graphics, ButtonRectangle, PushButtonState.Over);  // ** Over.
				else
					Art.DrawButton(e.Graphics, ButtonRectangle, PushButtonState.Normal);  // ** Idle.
				if (Value)
					Art.DrawCheck(e.Graphics, Value, CheckRectangle, ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled));
			}
		}
		
		private bool MyPressed;
		private string MyId;
		private bool MyHoldValue;
		private bool MyOver;
		private bool MyValue;
	}
}
