/*
 * A horizontal slider that keeps an integer Value between Min and Max. It is set by clicking or
 * dragging the round thumb, or by arrow, Home and End keys. The Value setter clamps and repaints,
 * and unless NotifyOnRelease is set it raises OnChanged at once. In release mode the mouse-up
 * handler and each key handler raise it instead. OnMouseDown records the starting value so
 * OnMouseUp can skip the event when a drag ends where it began, and OnRender derives the thumb
 * position from the same Min, Max and Value.
 */
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class SlidePlus : HCControl, IKeyControl
	{
		public event VObject OnChanged;

		/// <summary>
		/// When true, dragging changes Value silently, and OnChanged fires once on release and
		/// after each keyboard step.
		/// </summary>
		public bool NotifyOnRelease
		{
			get { return MyNotifyOnRelease; }
			set { MyNotifyOnRelease = value; }
		}

		public bool IsPercent
		{
			get { return MyIsPercent; }
			set { MyIsPercent = value; }
		}

		public int Min
		{
			get { return MyMin; }
			set { MyMin = value; }
		}

		public int Max
		{
			get { return MyMax; }
			set { MyMax = value; }
		}

		public int Value
		{
			get { return MyValue; }
			set
			{
				// Out-of-range input is clamped rather than rejected: Value = 150 with Max 100
				// stores 100, and a result equal to the current value raises nothing.
				if (value < Min) { value = Min; }
				if (value > Max) { value = Max; }

				if (MyValue != value)
				{
					MyValue = value;
					Invalidate();

					if (!NotifyOnRelease && OnChanged != null)
					{
						OnChanged(this);
					}
				}
			}
		}

		public string Id
		{
			get { return MyId; }
			set { MyId = value; }
		}

		public SlidePlus()
		{
			Selectable = true;
			Cursor = HCCursor.Hand;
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
			MyStartChange = Value;

			// The thumb is a square three quarters of the height, and its centre travels from
			// swidth/2 to Width - swidth/2, so the click is measured from that inset.
			int swidth = (int)(Height * 0.75D);
			int eoffset = 0;

			// Example: Height 20 gives swidth 15 and an inset of 7, and Width 115 gives a span of
			// 100, so a click at X 57 maps to 0 + 100 * 50/100 = 50 for Min 0, Max 100. Clicks
			// left of the inset give a negative result that the setter clamps to Min.
			Value = Min + Tools.RoundDouble((Max - Min) * ((float)(e.X - eoffset - (swidth / 2)) / (float)(Width - swidth - eoffset)));

			Pressed = true;

			Focus();

			Invalidate();
		}

		public override void OnMouseMove(HCMouseEvent e)
		{
			if (Pressed)
			{
				int swidth = (int)(Height * 0.75D);
				int eoffset = 0;

				// Same mapping as in OnMouseDown, applied only while the button is held.
				Value = Min + Tools.RoundDouble((Max - Min) * ((float)(e.X - eoffset - (swidth / 2)) / (float)(Width - swidth - eoffset)));

				Invalidate();
			}
		}

		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
			Invalidate();

			// MyStartChange holds the value from OnMouseDown, so a press and release that end on
			// the start value raise nothing.
			if (NotifyOnRelease && MyStartChange != Value)
			{
				if (OnChanged != null)
				{
					OnChanged(this);
				}
			}
		}

		public KeyControlTypes AllowedKeyTypes
		{ get { return KeyControlTypes.Move; } }

		/// <summary>
		/// Shortcut ids step the value by 1 or 5, and the setter's clamping keeps it in range. The
		/// explicit OnChanged covers release mode, where the setter stays quiet. Returns false for
		/// ids it does not handle.
		/// </summary>
		public bool RunShortcut(string NewId)
		{
			switch (NewId)
			{
				case "MoveLeft":
					Value--;
					Invalidate();
					if (NotifyOnRelease && OnChanged != null) { OnChanged(this); }
					return true;
				case "MoveRight":
					Value++;
					Invalidate();
					if (NotifyOnRelease && OnChanged != null) { OnChanged(this); }
					return true;
				case "MoveFastLeft":
					Value -= 5;
					Invalidate();
					if (NotifyOnRelease && OnChanged != null) { OnChanged(this); }
					return true;
				case "MoveFastRight":
					Value += 5;
					Invalidate();
					if (NotifyOnRelease && OnChanged != null) { OnChanged(this); }
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Same steps as RunShortcut, driven by key state: arrows move by 1 and shifted arrows by
		/// 5. Returns true when the key was consumed.
		/// </summary>
		public override bool ProcessCmdKey(ShortcutKey keyData)
		{
			if (keyData.IsLeft)
			{
				Value--;
				Invalidate();

				if (NotifyOnRelease && OnChanged != null)
				{
					OnChanged(this);
				}
				return true;
			}
			if (keyData.IsRight)
			{
				Value++;
				Invalidate();

				if (NotifyOnRelease && OnChanged != null)
				{
					OnChanged(this);
				}
				return true;
			}
			if (keyData.IsShiftLeft)
			{
				Value -= 5;
				Invalidate();

				if (NotifyOnRelease && OnChanged != null)
				{
					OnChanged(this);
				}
				return true;
			}
			if (keyData.IsShiftRight)
			{
				Value += 5;
				Invalidate();

				if (NotifyOnRelease && OnChanged != null)
				{
					OnChanged(this);
				}
				return true;
			}
			if (keyData.IsHome)
			{
				// Home and End report through the setter, and in release mode here, like the
				// other keys.
				Value = Min;
				Invalidate();
				if (NotifyOnRelease && OnChanged != null) { OnChanged(this); }
				return true;
			}
			if (keyData.IsEnd)
			{
				Value = Max;
				Invalidate();
				if (NotifyOnRelease && OnChanged != null) { OnChanged(this); }
				return true;
			}
			return false;
		}

		private bool Pressed
		{
			get { return MyPressed; }
			set { MyPressed = value; }
		}

		public override void OnRender(HCEvent e)
		{
			int eoffset = 0;
			// The track is a band a third of the height in from top and bottom; for Height 20 that
			// is a 7 pixel band starting at y 6.
			int woffset = (int)(Height * 0.33D);
			HCRectangle rectLine = new HCRectangle(eoffset, woffset, Width - 1 - eoffset, Height - 1 - woffset - woffset);
			int swidth = (int)(Height * 0.75D);

			double percent = 0;
			// Guards the division; with Max equal to Min the thumb sits at the left end.
			if (Max > Min)
			{
				percent = ((float)MyValue - (float)Min) / ((float)Max - (float)Min);
			}
			// With Width 115 and Height 20 the track is 114 wide and the thumb 15. Value at Min
			// gives xpos 7 (thumb left edge 0), and Value at Max gives xpos 106 (thumb right edge
			// 114).
			int xpos = (swidth / 2) + Tools.RoundDouble((rectLine.Width - swidth) * percent);

			HCRectangle rectSlider = new HCRectangle(rectLine.Left + xpos - (swidth / 2), (Height - swidth) / 2, swidth, swidth);

			if (Enabled)
			{
				// Grey track first, then the green filled part from the track start to the thumb
				// centre drawn over it.
				e.Graphics.FillFlatRectangle(ArtColors.ControlBrush, new HCRectangle(rectLine.Left + (swidth / 2), rectLine.Top, rectLine.Width - swidth, rectLine.Height));
				e.Graphics.FillFlatRectangle(IconColors.GreenBrush, new HCRectangle(rectLine.Left + (swidth / 2), rectLine.Top, xpos - (swidth / 2), rectLine.Height));

				if (MyOver)
				{
					e.Graphics.DrawRectangle(ArtColors.InputOverEdgePen,
						new HCRectangle(rectLine.Left + (swidth / 2), rectLine.Top, rectLine.Width - swidth, rectLine.Height));
				}

				// Pressed wins over focus and hover, so the thumb keeps the Over look during a
				// drag.
				if (Pressed)
				{
					Art.DrawCircleButton(e.Graphics, rectSlider, PushButtonState.Over);
				}
				else if (Focused)
				{
					Art.DrawCircleButton(e.Graphics, rectSlider, PushButtonState.Focus);
				}
				else if (MyOver)
				{
					Art.DrawCircleButton(e.Graphics, rectSlider, PushButtonState.Over);
				}
				else
				{
					Art.DrawCircleButton(e.Graphics, rectSlider, PushButtonState.Normal);
				}
			}
		}

		#region Variables

		private bool MyPressed;
		private string MyId;
		private bool MyOver;
		private bool MyIsPercent;
		private bool MyNotifyOnRelease;
		private int MyValue;
		private int MyMin;
		private int MyMax = 100;
		/// <summary>
		/// Value at the last mouse press, compared on release; -1 before any press.
		/// </summary>
		private int MyStartChange = -1;

		#endregion
	}
}
