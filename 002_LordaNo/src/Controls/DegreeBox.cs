/*
 * A circular dial for picking an angle in degrees. Dragging, arrow keys and named shortcuts all
 * replace Value, whose setter repaints and raises OnChanged. The dial is drawn in a square of side
 * Height at the left edge. Pressed links OnMouseDown, OnMouseMove and OnMouseUp, so only a drag
 * that starts on the control changes the angle. Angles follow screen coordinates: 0 points right
 * and 90 points down.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using LordaNo.CustomValues;
namespace LordaNo.Controls
{
	public class DegreeBox : HCControl, IKeyControl
	{
		/// <summary>
		/// Every input path assigns a new Degrees here through Value rather than changing the
		/// existing one.
		/// </summary>
		private Degrees MyValue = new Degrees(0);
		public event VObject OnChanged;
		public DegreeBox()
		{
			Selectable = true;
			Cursor = HCCursor.IBeam;
		}
		public Degrees Value
		{
			get
			{
				return MyValue;
			}
			set
			{
				// Repaints and raises OnChanged only when != reports a difference, so assigning an
				// equal value does nothing.
				if (MyValue != value)
				{
					MyValue = value;
					Invalidate();
					// Raise OnChanged
					if (OnChanged != null) OnChanged.Invoke(this);
				}
			}
		}
		private string MyId;
		public string Id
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
		protected override void OnGotFocus()
		{
			Invalidate();
		}
		protected override void OnLostFocus()
		{
			Invalidate();
		}
		private bool MyOver;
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
			// Takes focus on press so the keyboard steps below act on this dial straight after a
			// drag.
			Focus();
			Pressed = true;
			Invalidate();
		}
		public override void OnMouseMove(HCMouseEvent e)
		{
			if (Pressed)
			{
				// Both centre coordinates come from Height because the dial occupies the
				// Height-sized square at the left edge.
				int MidX = (Height - 1) / 2;
				int MidY = (Height - 1) / 2;
				// Work out the distance from the centre to ensure we're not too close
				double Dist = Math.Sqrt((MidX - e.X) * (MidX - e.X) + (MidY - e.Y) * (MidY - e.Y));
				// Points within 30% of the radius are ignored, because there a tiny movement
				// swings the angle wildly. Example: Height 41 gives MidX 20, so the pointer must
				// be more than 6 pixels from the centre.
				if (Dist > MidX * 0.3)
				{
					// Do the angle thing
					double Ang = GetAng(MidX, MidY, e.X, e.Y);
					Value = new Degrees(Tools.RoundDouble(Ang));
				}
			}
		}
		public override bool ProcessCmdKey(ShortcutKey keyData)
		{
			// Shift steps by a tenth of a degree, and the int cast truncates toward zero to keep
			// one decimal place. Example: 12.37 + 0.1 = 12.47, times 10 gives 124.7, truncated to
			// 124, result 12.4.
			if (keyData.IsShiftLeft || keyData.IsShiftUp)
			{
				Value = new Degrees(0.1 * (int)(10 * (Value.Value - 0.1)));
				Invalidate();
				return true;
			}
			else if (keyData.IsShiftRight || keyData.IsShiftDown)
			{
				Value = new Degrees(0.1 * (int)(10 * (Value.Value + 0.1)));
				Invalidate();
				return true;
			}
			else if (keyData.IsLeft || keyData.IsUp)
			{
				Value = new Degrees(Tools.RoundDouble(Value.Value - 1));
				Invalidate();
				return true;
			}
			else if (keyData.IsRight || keyData.IsDown)
			{
				Value = new Degrees(Tools.RoundDouble(Value.Value + 1));
				Invalidate();
				return true;
			}
			else if (keyData.IsHome)
			{
				Value = new Degrees(0);
				Invalidate();
				return true;
			}
			else if (keyData.IsEnd)
			{
				Value = new Degrees(180);
				Invalidate();
				return true;
			}
			// Returns false for any other key so the caller treats it as unhandled.
			return false;
		}
		/// <summary>
		/// Radians per degree, so dividing an angle in radians by it gives degrees. OnRender
		/// declares a local of the same name for the radius, which hides this field there.
		/// </summary>
		private double Rad = (Math.PI / 180);
		/// <summary>
		/// Returns the angle, from 0 to 360, of point B around centre A. It takes the
		/// first-quadrant angle from the absolute differences and then maps it by quadrant.
		/// </summary>
		private double GetAng(double AX, double AY, double BX, double BY)
		{
			double Diff, Ang;
			Diff = Math.Abs(AX - BX);
			// A vertical line would divide by zero, so it is answered directly: pointer above
			// gives 270, below gives 90.
			if (Diff == 0)
			{
				if (AY > BY) return 270; else return 90;
			}
			Ang = Math.Atan(Math.Abs(AY - BY) / Diff);
			Ang = Math.Abs(Ang);
			Ang /= Rad;
			// Y grows downward, so lower right keeps the angle, upper left adds 180, upper right
			// becomes 360 minus it, and lower left becomes 180 minus it. Example: pointer 10 right
			// and 10 up gives 315.
			if (BX >= AX && BY >= AY) Ang = Ang;
			else if (BX <= AX && BY <= AY) Ang = 180 + Ang;
			else if (BX >= AX && BY <= AY) Ang = 360 - Ang;
			else Ang = 180 - Ang;
			return Ang;
		}
		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
			Invalidate();
		}
		private bool MyPressed;
		private bool Pressed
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
		public override void OnRender(HCEvent e)
		{
			// Work out the maths
			HCRectangle R = new HCRectangle(0, 0, Height - 1, Height - 1);
			double MidX = (R.Width - 1) / 2d;
			double MidY = (R.Height - 1) / 2d;
			double Rad = MidX;
			// Calc the circle
			if (Enabled)
			{
				if (Pressed) Art.DrawCircleButton(e.Graphics, R, PushButtonState.Pressed);
				else if (Focused) Art.DrawCircleButton(e.Graphics, R, PushButtonState.Normal);
				else if (MyOver) Art.DrawCircleButton(e.Graphics, R, PushButtonState.Over);
				else Art.DrawCircleButton(e.Graphics, R, PushButtonState.Normal);
			}
			else Art.DrawCircleButton(e.Graphics, R, PushButtonState.Disabled);
			// Draw out dots
			double Ang;
			double PI2 = Math.PI / 4;
			float X1, Y1, X2, Y2;
			// Eight tick marks every 45 degrees, each running from 75% to 95% of the radius.
			for (int i = 0; i < 8; i++)
			{
				Ang = i * PI2;
				X1 = (float)(MidX + Rad * 0.95 * Math.Cos(Ang));
				Y1 = (float)(MidY + Rad * 0.95 * Math.Sin(Ang));
				X2 = (float)(MidX + Rad * 0.75 * Math.Cos(Ang));
				Y2 = (float)(MidY + Rad * 0.75 * Math.Sin(Ang));
				e.Graphics.DrawLineD(ArtColors.CurrentGUI.GetAdjustPen(0), X1, Y1, X2, Y2);
			}
			// Now do the degree line
			bool InGroup = MyOver || Focused;
			HCColor C = ArtColors.GetText(InGroup, Pressed, !Enabled);
			HCPen P = new HCPen(C, 2);
			// The pointer line runs from 30% of the radius out to the rim, matching the dead zone
			// used while dragging. The pen is created per paint and disposed here.
			Ang = Math.PI * Value.Value / 180d;
			X1 = (float)(MidX + Rad * Math.Cos(Ang));
			Y1 = (float)(MidY + Rad * Math.Sin(Ang));
			X2 = (float)(MidX + Rad * 0.3 * Math.Cos(Ang));
			Y2 = (float)(MidY + Rad * 0.3 * Math.Sin(Ang));
			e.Graphics.DrawLineD(P, X1, Y1, X2, Y2);
			P.Dispose();
			// A control wider than tall gets a red dot in the strip to the right of the dial, its
			// diameter being the leftover width minus 2.
			if (Width > Height)
			{
				int Size = Width - R.Right - 2;
				e.Graphics.FillEllipse(IconColors.RedBrush, R.Right + 1, R.Top + (R.Height / 2) - (Size / 2), Size, Size);
			}
		}
		/// <summary>
		/// Reports Move as the key type this control accepts, which is what routes the Move
		/// shortcut ids to RunShortcut.
		/// </summary>
		public KeyControlTypes AllowedKeyTypes
		{
			get
			{
				return KeyControlTypes.Move;
			}
		}
		/// <summary>
		/// Handles the same steps as ProcessCmdKey by name: the Move ids step by one degree, and
		/// the MoveFast ids step by a tenth of a degree, truncated to one decimal place.
		/// </summary>
		public bool RunShortcut(string NewId)
		{
			switch (NewId)
			{
				case "MoveLeft":
				case "MoveUp":
					Value = new Degrees(Tools.RoundDouble(Value.Value - 1));
					Invalidate();
					return true;
				case "MoveRight":
				case "MoveDown":
					Value = new Degrees(Tools.RoundDouble(Value.Value + 1));
					Invalidate();
					return true;
				case "MoveFastLeft":
				case "MoveFastUp":
					Value = new Degrees(0.1 * (int)(10 * (Value.Value - 0.1)));
					Invalidate();
					return true;
				case "MoveFastRight":
				case "MoveFastDown":
					Value = new Degrees(0.1 * (int)(10 * (Value.Value + 0.1)));
					Invalidate();
					return true;
			}
			return false;
		}
	}
}
