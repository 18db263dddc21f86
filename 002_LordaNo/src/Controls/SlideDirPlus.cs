/*
 * A horizontal slider for a signed value in Min..Max (default -100..100) whose fill runs from the
 * zero point to the knob, yellow below zero and green above. Mouse down jumps the knob to the
 * pointer and moves follow it until mouse up. Arrow keys, shifted arrows, Home/End and the Move
 * shortcut ids step the value by 1 or 5 or send it to an end. Every change goes through the Value
 * setter, which clamps and raises OnChanged only when the value differs.
 */
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Menus;

namespace LordaNo.Controls
{
	public class SlideDirPlus : HCControl, IKeyControl
	{
		/// <summary>
		/// Raised with this control after the Value setter stores a new value.
		/// </summary>
		public event VObject? OnChanged;
		
		int MyMin = -100;
		int MyMax = 100;
		
		bool MyPressed;
		string MyId;
		
		bool MyOver;
		
		bool MyIsPercent;

		double MyValue;
		public SlideDirPlus()
		{
			Selectable = true;
			Cursor = HCCursor.Hand;
		}
		
		public bool IsPercent
		{
			get { return MyIsPercent; }
			set
			{
				MyIsPercent = value;
			}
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
		
		/// <summary>
		/// Clamps to Min..Max, so a key step past an end leaves Value unchanged and raises no
		/// event.
		/// </summary>
		public double Value
		{
			get => MyValue;
			set
			{
				if (value < Min)
					value = Min;
				if (value > Max)
					value = Max;
				
				if (MyValue != value)
				{
					MyValue = value;
					Invalidate();
					
					OnChanged?.Invoke(this);
				}
			}
		}
		
		public string Id
		{
			get { return MyId; }
			set { MyId = value; }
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
		
		/// <summary>
		/// Knob is 75% of Height and its centre follows the pointer. Example with Height 20 (knob
		/// 15), Width 215, range -100..100, e.X 100: (100-7)/(215-15) = 0.465, 200*0.465 = 93, so
		/// Value is -7. Focus is taken so keys then reach the slider.
		/// </summary>
		public override void OnMouseDown(HCMouseEvent e)
		{
			var KnobSize = (int)(Height * 0.75);
			var EdgeSize = 0;
			Value = Min + Tools.RoundDouble((Max - Min) * ((float)(e.X - EdgeSize - KnobSize / 2) / (Width - KnobSize - EdgeSize)));
			Pressed = true;
			Focus();
			Invalidate();
		}
		
		/// <summary>
		/// Only while pressed, with the same mapping as OnMouseDown.
		/// </summary>
		public override void OnMouseMove(HCMouseEvent e)
		{
			if (Pressed)
			{
				var KnobSize = (int)(Height * 0.75);
				var EdgeSize = 0;
				Value = Min + Tools.RoundDouble((Max - Min) * ((float)(e.X - EdgeSize - KnobSize / 2) / (Width - KnobSize - EdgeSize)));
				Invalidate();
			}
		}
		
		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
			Invalidate();
		}
		
		/// <summary>
		/// Returns true for keys it handled so they go no further; shifted arrows step by 5.
		/// </summary>
		public override bool ProcessCmdKey(ShortcutKey keyData)
		{
			if (keyData.IsLeft)
			{
				Value -= 1;
				Invalidate();
				return true;
			}
			else if (keyData.IsRight)
			{
				Value += 1;
				Invalidate();
				return true;
			}
			else if (keyData.IsShiftLeft)
			{
				Value -= 5;
				Invalidate();
				return true;
			}
			else if (keyData.IsShiftRight)
			{
				Value += 5;
				Invalidate();
				return true;
			}
			else if (keyData.IsHome)
			{
				Value = Min;
				Invalidate();
				return true;
			}
			else if (keyData.IsEnd)
			{
				Value = Max;
				Invalidate();
				return true;
			}
			else return false;
		}
		
		public KeyControlTypes AllowedKeyTypes => KeyControlTypes.Move;

		/// <summary>
		/// Shortcut ids mirror the arrow keys; unknown ids return false.
		/// </summary>
		public bool RunShortcut(string NewId)
		{
			switch (NewId)
			{
				case "MoveLeft":
					Value -= 1;
					Invalidate();
					return true;
				case "MoveRight":
					Value += 1;
					Invalidate();
					return true;
				case "MoveFastLeft":
					Value -= 5;
					Invalidate();
					return true;
				case "MoveFastRight":
					Value += 5;
					Invalidate();
					return true;
			}
			
			return false;
		}
		
		bool Pressed
		{
			get { return MyPressed; }
			set { MyPressed = value; }
		}

        /// <summary>
        /// The track is the middle third of Height, inset by half a knob at each end. PercentValue
        /// and ZeroValue are the value's and zero's fractions of the range; when Max is not above
        /// Min both stay 0. Example range -100..100: zero sits at fraction 0.5, the track centre.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            var EdgeSize = 0;
			var Top = (int)(Height * 0.33);
			var ClientRect = new HCRectangle(EdgeSize, Top, Width - 1 - EdgeSize, Height - 1 - Top - Top);
			var KnobSize = (int)(Height * 0.75);
			double PercentValue = 0;
			double ZeroValue = 0;
			if (Max > Min)
			{
				PercentValue = ((float)MyValue - Min) / ((float)Max - (float)Min);
				ZeroValue = -(float)Min / ((float)Max - (float)Min);
			}
			// Pixel offsets of the knob centre and of zero from the track's left edge.
			var KnobEdge = KnobSize / 2 + Tools.RoundDouble((ClientRect.Width - KnobSize) * PercentValue);
			var ZeroEdge = KnobSize / 2 + Tools.RoundDouble((ClientRect.Width - KnobSize) * ZeroValue);
			var KnobRect = new HCRectangle(ClientRect.Left + KnobEdge - KnobSize / 2, (Height - KnobSize) / 2, KnobSize, KnobSize);
			Top = (int)(KnobSize * 0.2);
			
			// A disabled slider draws nothing.
			if (Enabled)
			{
				e.Graphics.FillFlatRectangle(ArtColors.ControlBrush,
				                             new HCRectangle(ClientRect.Left + KnobSize / 2,
				                                             ClientRect.Top,
				                                             ClientRect.Width - KnobSize,
				                                             ClientRect.Height));
				// Negative values fill from knob to zero and others from zero to knob, so the
				// rectangle width stays non-negative when zero lies inside the range.
				if (Value < 0)
				{
					e.Graphics.FillFlatRectangle(IconColors.YellowBrush,
					                             new HCRectangle(ClientRect.Left + KnobEdge,
					                                             ClientRect.Top,
					                                             ZeroEdge - KnobEdge,
					                                             ClientRect.Height));
				}
				else
				{
					e.Graphics.FillFlatRectangle(IconColors.GreenBrush,
					                             new HCRectangle(ClientRect.Left + ZeroEdge,
					                                             ClientRect.Top,
					                                             KnobEdge - ZeroEdge,
					                                             ClientRect.Height));
				}
				e.Graphics.DrawLine(ArtColors.ControlDarkPen,
				                    ClientRect.Left + ZeroEdge, ClientRect.Top,
				                    ClientRect.Left + ZeroEdge, ClientRect.Bottom);

				if (MyOver)
				{
					e.Graphics.DrawRectangle(ArtColors.InputOverEdgePen,
					                         new HCRectangle(ClientRect.Left + KnobSize / 2,
					                                         ClientRect.Top,
					                                         ClientRect.Width - KnobSize,
					                                         ClientRect.Height));
				}

	            // Pressed and focused look the same; the hover look shows only when neither
	            // applies.
	            if (Pressed)
					Art.DrawCircleButton(e.Graphics, KnobRect, PushButtonState.Pressed);
				else if (Focused)
					Art.DrawCircleButton(e.Graphics, KnobRect, PushButtonState.Pressed);
				else if (MyOver)
					Art.DrawCircleButton(e.Graphics, KnobRect, PushButtonState.Over);
				else
					Art.DrawCircleButton(e.Graphics, KnobRect, PushButtonState.Normal);
			}
		}
	}
}
