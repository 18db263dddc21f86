/*
 * Draws and drives a scroll bar whose layout is horizontal when Width exceeds Height and vertical
 * otherwise. On Mac (Tools.IsRunningOnMac) it is only a track with a rounded bar. Elsewhere a
 * square arrow button sits at each end and the bar moves in the space between. Mouse moves
 * hit-test the parts into MyOver, a mouse down turns that into MyPress, and paint reads both to
 * choose button states. Arrow presses start a timer whose ticks step Value by SmallChange, bar
 * presses drag it and track clicks centre the bar on the pointer, all through the clamping Value
 * setter.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using ControlStyles = System.Windows.Forms.ControlStyles;

namespace LordaNo.Controls
{
	public class ScrollPlusControl : BaseControl
	{
		/// <summary>
		/// Raised with this control as argument each time the Value setter stores a different
		/// value, including when Maximum or a timer tick causes the change.
		/// </summary>
		public event VObject? OnValueChanged;
		int MyMaximum = 100;
		int MySmallChange = 5;
		int MyValue;
		int MyMinimum;
		
		/// <summary>
		/// Part under the pointer: -1 none, 0 track, 1 left/up arrow, 2 bar, 3 right/down arrow.
		/// MyPress uses the same codes for the part held down, and a mouse down resets MyOver to
		/// -1.
		/// </summary>
		int MyOver = -1;
		int MyPress = -1;

		/// <summary>
		/// Exists only while an arrow is held; StartTimer creates it and StopTimer disposes and
		/// clears it.
		/// </summary>
		HCSafeTimer? MyTimer;
		
		/// <summary>
		/// Pointer offset from the bar's leading edge at the moment the bar is grabbed, used to
		/// re-place MyGrabPoint after each drag step.
		/// </summary>
		int MyDiffY = -1;
		int MyDiffX = -1;
		
		/// <summary>
		/// Pointer position the current drag is measured from; it moves only when the drag has
		/// actually changed Value.
		/// </summary>
		HCPoint MyGrabPoint = new HCPoint();
		
		/// <summary>
		/// Owner-drawn with double buffering; ResizeRedraw matters because every part's position is
		/// computed from Width and Height.
		/// </summary>
		public ScrollPlusControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.UserPaint, true);
		}
		
		public int SmallChange
		{
			get => MySmallChange;
			set { MySmallChange = value; }
		}
		
		/// <summary>
		/// Clamps to Minimum..Maximum, then stores, repaints and raises OnValueChanged only on an
		/// actual change, so ticks that push past an end do nothing.
		/// </summary>
		public int Value
		{
			get => MyValue;
			set
			{
				if (value < Minimum)
					value = Minimum;
				if (value > Maximum)
					value = Maximum;
				
				if (MyValue != value)
				{
					MyValue = value;
					Invalidate();
					
					OnValueChanged?.Invoke(this);
				}
			}
		}
		
		public int Minimum
		{
			get { return MyMinimum; }
			set
			{
				MyMinimum = value;
			}
		}
		
		/// <summary>
		/// Lowering Maximum below the current value pulls Value down through its setter, so
		/// listeners hear of the change.
		/// </summary>
		public int Maximum
		{
			get { return MyMaximum; }
			set
			{
				if (MyMaximum != value)
				{
					MyMaximum = value;
					if (MyValue > MyMaximum)
						Value = MyMaximum;
					
					Invalidate();
				}
			}
		}
		
		/// <summary>
		/// Bar size in pixels: the long side times Width/(Width+Maximum) or
		/// Height/(Height+Maximum), at least 20 and at most 90% of the track (off Mac the two arrow
		/// squares are taken off first). Example off Mac, Width 200, Height 20, Maximum 100:
		/// 200*200/300 = 133.3, cap (200-40)*0.9 = 144, so 133.
		/// </summary>
		int BarLength => 
			Tools.IsRunningOnMac 
			? Width > Height
				? (int)Math.Min(Width * 0.9, Math.Max(20f, Width * ((float)Width / (Width + Maximum))))
				: (int)Math.Min(Height * 0.9, Math.Max(20f, Height * ((float)Height / (Height + Maximum))))
			: Width > Height
				? (int)Math.Min((Width - Height - Height) * 0.9, Math.Max(20f, Width * ((float)Width / (Width + Maximum))))
				: (int)Math.Min((Height - Width - Width) * 0.9, Math.Max(20f, Height * ((float)Height / (Height + Maximum))));
		
		/// <summary>
		/// Leaving mid-press ends the press and stops the timer, so an arrow does not keep stepping
		/// after the pointer has gone.
		/// </summary>
		protected override void OnMouseLeave(System.EventArgs e)
		{
			if (MyOver != -1 || MyPress != -1)
			{
				MyOver = -1;
				MyPress = -1;
				StopTimer();
				Invalidate();
			}
		}
		
		/// <summary>
		/// Only acts on a part found by the last mouse move; MyPress takes it over and hover is
		/// cleared.
		/// </summary>
		protected override void OnBaseMouseDown(HCMouseEvent e)
		{
			if (MyOver > -1)
			{
				MyPress = MyOver;
				MyOver = -1;
				
				Invalidate();;
				// Arrows change Value only through timer ticks, not here.
				if (MyPress == 1 || MyPress == 3)
					StartTimer();
				
				// Bar grab: record the pointer and its offset from where the bar starts so later
				// moves are measured relative to it.
				if (MyPress == 2)
				{
					MyGrabPoint = new HCPoint(e.X, e.Y);
					
					if (Tools.IsRunningOnMac)
					{
						if (Width > Height)
						{
							var X1 = 1 + Tools.RoundDouble(Value / (float)(Maximum - Minimum) * (Width - BarLength - 3f));
							MyDiffX = e.X - X1;
						}
						else
						{
							var Y1 = 1 + Tools.RoundDouble(Value / (float)(Maximum - Minimum) * (Height - BarLength - 3f));
							MyDiffY = e.Y - Y1;
						}
					}
					else
					{
						if (Width > Height)
						{
							var X1 = Height + 1 + Tools.RoundDouble(Value / (float)(Maximum - Minimum) * (Width - Height - Height - BarLength - 1f));
							MyDiffX = e.X - X1;
						}
						else
						{
							var Y1 = Width + 1 + Tools.RoundDouble(Value / (float)(Maximum - Minimum) * (Height - Width - Width - BarLength - 1f));
							MyDiffY = e.Y - Y1;
						}
					}
				}
				
				// Track click centres the bar on the pointer. Example off Mac with Width 200,
				// Height 20, range 0..100, BarLength 133 and e.X 100: (100-20-66)/(200-40-133-1) =
				// 14/26 ≈ 0.54, so Value becomes about 54; the setter clamps clicks past either
				// end.
				if (MyPress == 0)
				{
					if (Tools.IsRunningOnMac)
					{
						if (Width > Height)
							Value = Minimum + Tools.RoundDouble((Maximum - Minimum) * ((e.X - 1 - BarLength / 2) / (Width - BarLength - 3f)));
						else
							Value = Minimum + Tools.RoundDouble((Maximum - Minimum) * ((e.Y - 1 - BarLength / 2) / (Height - BarLength - 3f)));
					}
					else
					{
						if (Width > Height)
							Value = Minimum + Tools.RoundDouble((Maximum - Minimum) * ((e.X - Height - BarLength / 2) / (Width - Height - Height - BarLength - 1f)));
						else
							Value = Minimum + Tools.RoundDouble((Maximum - Minimum) * ((e.Y - Width - BarLength / 2) / (Height - Width - Width - BarLength - 1f)));
					}
				}
			}
		}
		
		void StartTimer()
		{
            // ??= keeps a repeated start from creating a second timer while one is running.
            MyTimer ??= new HCSafeTimer(OnTick, 1, 50);
        }
		
		void StopTimer()
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
		}
		
		/// <summary>
		/// Timer callbacks may arrive off the control's thread; when InvokeRequired says so, the
		/// step is run through Invoke so Value and painting change on the control's thread.
		/// </summary>
		void OnTick(object? state)
		{
			if (InvokeRequired)
				Invoke(new VEmpty(TSTick));
			else
				TSTick();
		}
		
		void TSTick()
		{
			if (MyPress == 1)
				Value = Value - SmallChange;
			else if (MyPress == 3)
				Value = Value + SmallChange;
		}
		
		/// <summary>
		/// After releasing an arrow or the bar, the hover test is rerun at the release point so
		/// highlight and cursor match what is now under the pointer.
		/// </summary>
		protected override void OnBaseMouseUp(HCMouseEvent e)
		{
			if (MyPress > 0)
			{
				MyPress = -1;
				StopTimer();
				
				OnBaseMouseMove(e);
			}
		}
		
		/// <summary>
		/// With Maximum not above Minimum nothing is hit-tested or dragged, which also keeps the
		/// range divisions below from dividing by zero.
		/// </summary>
		protected override void OnBaseMouseMove(HCMouseEvent e)
		{
			if (Maximum > Minimum)
			{
				if (MyPress > 0)
				{
					// Drag: pixel movement since MyGrabPoint is scaled to value units and
					// truncated; while that gives zero MyGrabPoint stays put, so small moves add
					// up until they reach a whole unit.
					if (MyPress == 2)
					{
						if (Tools.IsRunningOnMac)
						{
							if (Width > Height)
							{
								var Diff = e.X - MyGrabPoint.X;
								Diff = (int)((Maximum - Minimum) * (Diff / (Width - BarLength - 3f)));
								if (Diff != 0)
								{
									var NewValue = Value + Diff;
									if (NewValue < Minimum)
										NewValue = Minimum;
									if (NewValue > Maximum)
										NewValue = Maximum;
									// The grab point is moved to where the bar now sits plus the
									// grab offset, so pixels not used up by the truncation still
									// count toward the next step.
									var NewX = 1 + Tools.RoundDouble(NewValue / (float)(Maximum - Minimum) * (Width - BarLength - 3f));
									MyGrabPoint = new HCPoint(NewX + MyDiffX, MyGrabPoint.Y);
									Value = NewValue;
								}
							}
							else
							{
								var Diff = e.Y - MyGrabPoint.Y;
								Diff = (int)((Maximum - Minimum) * (Diff / (Height - BarLength - 3f)));
								if (Diff != 0)
								{
									var NewValue = Value + Diff;
									if (NewValue < Minimum)
										NewValue = Minimum;
									if (NewValue > Maximum)
										NewValue = Maximum;
									var NewY = 1 + Tools.RoundDouble(NewValue / (float)(Maximum - Minimum) * (Height - BarLength - 3f));
									MyGrabPoint = new HCPoint(MyGrabPoint.X, NewY + MyDiffY);
									Value = NewValue;
								}
							}
						}
						else
						{
							if (Width > Height)
							{
								var Diff = e.X - MyGrabPoint.X;
								Diff = (int)((Maximum - Minimum) * (Diff / (Width - Height - Height - BarLength - 1f)));
								if (Diff != 0)
								{
									var NewValue = Value + Diff;
									if (NewValue < Minimum)
										NewValue = Minimum;
									if (NewValue > Maximum)
										NewValue = Maximum;
									var NewX = Height + 1 + Tools.RoundDouble(NewValue / (float)(Maximum - Minimum) * (Width - Height - Height - BarLength - 1f));
									MyGrabPoint = new HCPoint(NewX + MyDiffX, MyGrabPoint.Y);
									Value = NewValue;
								}
							}
							else
							{
								var Diff = e.Y - MyGrabPoint.Y;
								Diff = (int)((Maximum - Minimum) * (Diff / (Height - Width - Width - BarLength - 1f)));
								if (Diff != 0)
								{
									var NewValue = Value + Diff;
									if (NewValue < Minimum)
										NewValue = Minimum;
									if (NewValue > Maximum)
										NewValue = Maximum;
									var NewY = Width + 1 + Tools.RoundDouble(NewValue / (float)(Maximum - Minimum) * (Height - Width - Width - BarLength - 1f));
									MyGrabPoint = new HCPoint(MyGrabPoint.X, NewY + MyDiffY);
									Value = NewValue;
								}
							}
						}
					}
					// A held press skips the hover test, so MyOver stays -1 until release.
					return;
				}
				
				// Hover test; the old part is kept so the control repaints only when the part
				// under the pointer changes.
				var CurrentOver = MyOver;
				if (Tools.IsRunningOnMac)
				{
					if (Width > Height)
					{
						var Rect = new HCRectangle(1 + Tools.RoundDouble((float)(Value - Minimum) / (Maximum - Minimum) * (Width - BarLength - 3f)), 1, BarLength, Height - 3);
						if (Rect.Contains(e.X, e.Y))
							MyOver = 2;
						else
							MyOver = 0;
					}
					else
					{
						var Rect = new HCRectangle(1, 1 + Tools.RoundDouble((float)(Value - Minimum) / (Maximum - Minimum) * (Height - BarLength - 3f)), Width - 3, BarLength);
						if (Rect.Contains(e.X, e.Y))
							MyOver = 2;
						else
							MyOver = 0;
					}
				}
				else
				{
					// Off Mac the arrow squares are tested before the bar, so where they overlap
					// the arrow wins; anything else on the control counts as track.
					if (Width > Height)
					{
						var Rect = new HCRectangle(0, 0, Height + 2, Height + 2);
						if (Rect.Contains(e.X, e.Y))
							MyOver = 1;
						else
						{
							Rect = new HCRectangle(Width - Height - 1, 0, Height + 2, Height + 2);
							if (Rect.Contains(e.X, e.Y))
								MyOver = 3;
							else
							{
								Rect = new HCRectangle(Height + 1 + Tools.RoundDouble((float)(Value - Minimum) / (Maximum - Minimum) * (Width - Height - Height - BarLength - 1f)), 0, BarLength, Height + 2);
								if (Rect.Contains(e.X, e.Y))
									MyOver = 2;
								else
									MyOver = 0;
							}
						}
					}
					else
					{
						var Rect = new HCRectangle(0, 0, Width + 2, Width + 2);
						if (Rect.Contains(e.X, e.Y))
							MyOver = 1;
						else
						{
							Rect = new HCRectangle(0, Height - Width - 1, Width + 2, Width + 2);
							if (Rect.Contains(e.X, e.Y))
								MyOver = 3;
							else
							{
								Rect = new HCRectangle(0, Width + 1 + Tools.RoundDouble((float)(Value - Minimum) / (Maximum - Minimum) * (Height - Width - Width - BarLength - 1f)), Width + 2, BarLength);
								if (Rect.Contains(e.X, e.Y))
									MyOver = 2;
								else
									MyOver = 0;
							}
						}
					}
				}
				
				// Hand cursor over arrows and bar, arrow cursor over the track.
				if (MyOver > 0)
					Cursor = HCCursor.Hand;
				else
					Cursor = HCCursor.Arrow;
				
				if (CurrentOver != MyOver)
					Invalidate();
			}
		}
		
		/// <summary>
		/// Background is always filled; parts are drawn only when the range is non-empty. Hovering
		/// an arrow or the bar draws it pressed, the same as holding it.
		/// </summary>
		protected override void OnBasePaint(HCGraphics Canvas, HCRectangle ClipRectangle)
		{
			Canvas.FillFlatRectangle(ArtColors.ScrollBackBrush, new HCRectangle(0, 0, Width, Height));
			
			if (Maximum > Minimum)
			{
				if (Tools.IsRunningOnMac)
				{
					HCRectangle R;
					if (Width > Height)
						R = new HCRectangle(1 + Tools.RoundDouble(((float)(Value - Minimum) / (Maximum - Minimum)  * (Width - BarLength - 3f))), 1, BarLength, Height - 4);
					else
						R = new HCRectangle(1, 1 + Tools.RoundDouble(((float)(Value - Minimum) / (Maximum - Minimum)  * (Height - BarLength - 3f))), Width - 4, BarLength);
					
					// The Mac bar takes the GUI colour while hovered or dragged and the dark
					// control colour otherwise.
					if (MyOver == 2 || MyPress == 2)
						Art.FillRoundRectangle(Canvas, ArtColors.CurrentGUI.GetBrush(100), R, 0.5);
					else
						Art.FillRoundRectangle(Canvas, ArtColors.ControlDarkBrush, R, 0.5);
				}
				else
				{
					if (Width > Height)
					{
						// Left
						var R = new HCRectangle(0, 0, Height + 2, Height + 2);
						if (MyOver == 1)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else if (MyPress == 1)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else
							Art.DrawButton(Canvas, R, PushButtonState.Normal);
                        Canvas.FillPath(ArtColors.GetTextBrush(MyOver == 1, MyPress == 1, false), ArtSymbols.Get(Symbols.LeftDelta, new HCRectangle(R.Left + 1, R.Top + 1, R.Width - 4, R.Height - 4)));

                        // Right
						R = new HCRectangle(Width - Height - 1, 0, Height + 2, Height + 2);
                        if (MyOver == 3)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else if (MyPress == 3)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else
							Art.DrawButton(Canvas, R, PushButtonState.Normal);
						Canvas.FillPath(ArtColors.GetTextBrush(MyOver == 3, MyPress == 3, false), ArtSymbols.Get(Symbols.RightDelta, new HCRectangle(R.Left + 1, R.Top + 1, R.Width - 4, R.Height - 4)));
						
						// Bar
						R = new HCRectangle(Height + 1 + Tools.RoundDouble(((float)(Value - Minimum) / (Maximum - Minimum)  * (Width - Height - Height - BarLength - 1f))) + 1, 1, BarLength - 2, Height);
						
						if (MyOver == 2)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else if (MyPress == 2)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else
							Art.DrawButton(Canvas, R, PushButtonState.Normal);
					}
					else
					{
						// Left
						var R = new HCRectangle(0, 0, Width + 2, Width + 2);
                        if (MyOver == 1)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else if (MyPress == 1)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else
							Art.DrawButton(Canvas, R, PushButtonState.Normal);
						Canvas.FillPath(ArtColors.GetTextBrush(MyOver == 1, MyPress == 1, false), ArtSymbols.Get(Symbols.UpDelta, new HCRectangle(R.Left + 1, R.Top + 1, R.Width - 4, R.Height - 4)));

                        // Right
						R = new HCRectangle(0, Height - Width - 1, Width + 2, Width + 2);
						if (MyOver == 3)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else if (MyPress == 3)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else
							Art.DrawButton(Canvas, R, PushButtonState.Normal);
						Canvas.FillPath(ArtColors.GetTextBrush(MyOver == 3, MyPress == 3, false), ArtSymbols.Get(Symbols.DownDelta, new HCRectangle(R.Left + 1, R.Top + 1, R.Width - 4, R.Height - 4)));

                        // Bar
						R = new HCRectangle(1, Width + 1 + Tools.RoundDouble(((float)(Value - Minimum) / (Maximum - Minimum)  * (Height - Width - Width - BarLength - 1f))) + 1, Width, BarLength - 2);
						
						if (MyOver == 2)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else if (MyPress == 2)
							Art.DrawButton(Canvas, R, PushButtonState.Pressed);
						else
							Art.DrawButton(Canvas, R, PushButtonState.Normal);
                    }
                }
			}
		}
	}
}
