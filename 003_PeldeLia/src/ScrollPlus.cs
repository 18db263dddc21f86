/*
 * Draws a scroll bar, horizontal when Width exceeds Height and vertical otherwise, and turns mouse
 * input into an integer Value clamped between Minimum and Maximum. On Mac (Tools.IsRunningOnMac)
 * it is only a track with a rounded thumb; elsewhere square arrow buttons sit at both ends and the
 * thumb travels between them. OnMouseMove hit-tests the pointer into MyOver, and OnMouseDown
 * copies that part into MyPress. Depending on the part, OnMouseDown then starts a repeat timer,
 * records a drag offset or jumps the thumb, and later moves and OnMouseUp act on MyPress. OnRender
 * reads the same part codes to pick drawing states, so the pixel formulas in the hit test, drag
 * and paint code must stay in step.
 */
using System;
using System.Threading;
using PeldeLia.Utilities;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;

namespace PeldeLia
{

	public class ScrollPlus : ControlNoSelect
	{

		#region Private Fields (8) 

		/// <summary>
		/// Backing delegate for OnUserChanged; OnMouseUp raises it when a press on a button or the
		/// thumb ends.
		/// </summary>
		VObject cz;
		/// <summary>
		/// Backing delegate for OnValueChanged; the Value setter raises it after each effective
		/// change.
		/// </summary>
		VObject da;
		int MyValue;
		int MyMinimum;
		int MyMaximum = 100;
		int MySmallChange = 5;
		/// <summary>
		/// Part under the pointer: -1 none, 0 the bare track, 1 the start button, 2 the thumb, 3
		/// the end button. On Mac the hit test only ever sets 0 or 2.
		/// </summary>
		int MyOver = -1;
		/// <summary>
		/// Part held since OnMouseDown, using the same codes as MyOver; -1 means nothing is
		/// pressed.
		/// </summary>
		int MyPress = -1;
		/// <summary>
		/// Offset between the pointer and the thumb's leading edge when a thumb drag starts, with
		/// one field per orientation.
		/// </summary>
		int MyDiffY = -1;
		int MyDiffX = -1;

		/// <summary>
		/// Pointer position that drag movement is measured from; it is moved after each value step
		/// so the movement below one step carries over.
		/// </summary>
		HCPoint MyGrabPoint = new HCPoint();
		/// <summary>
		/// Auto-repeat timer for a held arrow button; it is non-null only between StartTimer and
		/// StopTimer.
		/// </summary>
		HCSafeTimer MyTimer;

		#endregion Private Fields 

		#region Public Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="ScrollPlus"/> class.
		/// </summary>
		public ScrollPlus()
		{
			IsSolid = true;
			ClipBounds = true;
		}

		#endregion Public Constructors 

		#region Public Events (2) 

		/// <summary>
		/// Occurs when [on user changed].
		/// </summary>
		public event VObject OnUserChanged
		{
			// Lock-free add: read the current delegate, build the combined list, and store it only
			// if no other thread replaced the field meanwhile; otherwise retry with the fresh
			// value.
			add
			{
				VObject initial;
				VObject value2;
				do
				{
					initial = cz;
					value2 = (VObject)Delegate.Combine(initial, value);
				} while (Interlocked.CompareExchange(ref cz, value2, initial) != initial);
			}
			// Same compare-and-swap retry as add, using Delegate.Remove.
			remove
			{
				VObject initial;
				VObject value2;
				do
				{
					initial = cz;
					value2 = (VObject)Delegate.Remove(initial, value);
				} while (Interlocked.CompareExchange(ref cz, value2, initial) != initial);
			}
		}

		/// <summary>
		/// Occurs when [on value changed].
		/// </summary>
		public event VObject OnValueChanged
		{
			add
			{
				VObject initial;
				VObject value2;
				do
				{
					initial = da;
					value2 = (VObject)Delegate.Combine(initial, value);
				} while (Interlocked.CompareExchange(ref da, value2, initial) != initial);
			}
			remove
			{
				VObject initial;
				VObject value2;
				do
				{
					initial = da;
					value2 = (VObject)Delegate.Remove(initial, value);
				} while (Interlocked.CompareExchange(ref da, value2, initial) != initial);
			}
		}

		#endregion Public Events 

		#region Public Properties (5) 

		/// <summary>
		/// Gets or sets the small change.
		/// </summary>
		/// <value>The small change.</value>
		public int SmallChange 
		{ 
			get 
			{
				return MySmallChange;
			}
			set
			{
				MySmallChange = value;
			}
		}


		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public int Value 
		{
			get
			{
				return MyValue;
			}
			set
			{
				// The outer check compares the unclamped value, so the inner check is what stops a
				// clamped result equal to the current value from firing. For example, with Value
				// at 100 and Maximum 100, setting 150 clamps to 100 and raises nothing.
				if(value != MyValue)
				{
					if(value < Minimum)
					{
						value = Minimum;
					}
					if(value > Maximum)
					{
						value = Maximum;
					}
					if (MyValue != value)
					{
						// Only a real change repaints and raises OnValueChanged.
						MyValue = value;
						Invalidate();
						if(da != null)
						{
							da(this);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum.
		/// </summary>
		/// <value>The minimum.</value>
		public int Minimum
		{
			get
			{
				return MyMinimum;
			}
			set
			{
				MyMinimum = value;
				
			}
		}

		/// <summary>
		/// Gets or sets the maximum.
		/// </summary>
		/// <value>The maximum.</value>
		public int Maximum
		{
			get
			{
				return MyMaximum;
			}
			set
			{
				// A changed Maximum alters both the thumb length and its position, hence the
				// repaint.
				if (MyMaximum != value)
				{
					MyMaximum = value;
					Invalidate();
				}
			}
		}

		#endregion Public Properties 

		#region Main Properties (1) 

		/// <summary>
		/// Thumb length in pixels along the long side: the side length scaled by side/(side +
		/// Maximum), at least 20, and at most 90% of the space available. On Mac with Width 200,
		/// Height 16 and Maximum 100: 200 × 200/300 = 133.3, above 20 and below 180, so 133. The
		/// non-Mac cap subtracts the two end buttons, each as long as the short side: (200 − 32) ×
		/// 0.9 = 151.2, so the result is again 133.
		/// </summary>
		int BarLength 
		{
			get
			{
				if (Tools.IsRunningOnMac)
				{
					if (Width > Height)
					{
						return (int)Math.Min(Width * 0.9, Math.Max(20, Width * ((float)Width / (float)(Width + Maximum))));
					}
					else
					{
						return (int)Math.Min(Height * 0.9, Math.Max(20, Height * ((float)Height / (float)(Height + Maximum))));
					}
				}
				else
				{
					if (Width > Height)
					{
						return (int)Math.Min((Width - Height - Height) * 0.9, Math.Max(20, Width * ((float)Width / (float)(Width + Maximum))));
					}
					else
					{
						return (int)Math.Min((Height - Width - Width) * 0.9, Math.Max(20, Height * ((float)Height / (float)(Height + Maximum))));

					}
				}

			}
		}

		#endregion Main Properties 

		#region Public Methods (5) 

		/// <summary>
		/// Raises the <see cref="E:MouseLeave" /> event.
		/// </summary>
		public override void OnMouseLeave()
		{
			// Leaving the control drops hover and press and stops auto-repeat, so a held arrow
			// button stops stepping once the pointer is outside.
			if ((MyOver != -1) || (MyPress != -1))
			{
				MyOver = -1;
				MyPress = -1;
				StopTimer();
				Invalidate();
			}
		}


		/// <summary>
		/// Raises the <see cref="E:MouseDown" /> event.
		/// </summary>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		public override void OnMouseDown(HCMouseEvent e)
		{
			// Acts only when the last OnMouseMove found a part; the press then takes over from
			// hover.
			if (MyOver > -1)
			{
				MyPress = MyOver;
				MyOver = -1;
				Invalidate();
				// Arrow buttons keep stepping through the timer until release or leave.
				if ((MyPress == 1) || (MyPress == 3))
				{
					StartTimer();
				}
				if (MyPress == 2)
				{
					// Thumb press: remember the pointer and how far it sits from the thumb's
					// leading edge, using the same position formula as the hit test. Mac example:
					// Value 50 in 0..100, Width 200 and BarLength 133 give travel 200 − 133 − 3 =
					// 64 and thumb X = 1 + 32 = 33, so a press at X 40 stores MyDiffX 7.
					MyGrabPoint = new HCPoint(e.X, e.Y);
					if (Tools.IsRunningOnMac)
					{
						if (Width > Height)
						{
							int X = 1 + Tools.RoundDouble(((float)(Value - Minimum) / (float)(Maximum - Minimum)) * (Width - BarLength - 3));
							this.MyDiffX = e.X - X;
						}
						else
						{
							int Y = 1 + Tools.RoundDouble(((float)(Value - Minimum) / (float)(Maximum - Minimum)) * (Height - BarLength - 3));
							this.MyDiffY = e.Y - Y;
						}
					}
					else
					{
						if (Width > Height)
						{
							int X = Height + 1 + Tools.RoundDouble(((float)(Value - Minimum) / (float)(Maximum - Minimum)) * (Width - Height - Height - BarLength - 1));
							this.MyDiffX = e.X - X;
						}
						else
						{
							int Y = Width + 1 + Tools.RoundDouble(((float)(Value - Minimum) / (float)(Maximum - Minimum)) * (Height - Width - Width - BarLength - 1));
							this.MyDiffY = e.Y - Y;
						}
					}
				}
				// Track press: jump so the thumb's centre lands on the pointer, by inverting the
				// position formula. Mac example with travel 64 and BarLength 133: a press at X 100
				// gives (100 − 1 − 66)/64 = 0.516, and times the range of 100 that is 51.6 before
				// Tools.RoundDouble; the Value setter then clamps the result.
				if (MyPress == 0)
				{
					if (Tools.IsRunningOnMac)
					{
						if (Width > Height)
						{

							Value = Minimum + Tools.RoundDouble(((Maximum - Minimum)) * ((float)(e.X - 1 - BarLength / 2) / (float)(Width - BarLength - 3)));
						}
						else
						{

							Value = Minimum + Tools.RoundDouble(((Maximum - Minimum)) * ((float)(e.Y - 1 - BarLength / 2) / (float)(Height - BarLength - 3)));
						}
					}
					else
					{
						if (Width > Height)
						{

							Value = Minimum + Tools.RoundDouble(((Maximum - Minimum)) * ((float)(e.X - Height - BarLength / 2) / (float)(Width - Height - Height - BarLength - 1)));
						}
						else
						{

							Value = Minimum + Tools.RoundDouble(((Maximum - Minimum)) * ((float)(e.Y - Width - BarLength / 2) / (float)(Height - Width - Width - BarLength - 1)));
						}
					}
				}
				
			}
		}

		/// <summary>
		/// Creates the timer once; a second call while it runs does nothing.
		/// </summary>
		private void StartTimer() 
		{
			if (MyTimer == null)
			{
				MyTimer = new HCSafeTimer(OnTick, 1, 50);
			}
		}

		/// <summary>
		/// Disposes and clears the timer so the next press builds a fresh one.
		/// </summary>
		private void StopTimer()
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
		}

		/// <summary>
		/// The timer callback is marshalled through Invoke when InvokeRequired, so Value is only
		/// changed on the control's thread.
		/// </summary>
		private void OnTick(object state)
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
		/// Each tick steps by SmallChange toward the pressed button: down for 1, up for 3. The
		/// Value setter clamps at the ends, so holding past a limit raises no further changes.
		/// </summary>
		private void TSTick()
		{
			if (MyPress == 1)
			{
				Value -= SmallChange;
			}
			else if (MyPress == 3)
			{
				Value = Value + SmallChange;
			}

		}

		/// <summary>
		/// Raises the <see cref="E:MouseUp" /> event.
		/// </summary>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		public override void OnMouseUp(HCMouseEvent e)
		{
			// Only button and thumb presses (codes 1 to 3) are finished here and reported through
			// OnUserChanged. Replaying the move afterwards recomputes hover for the released
			// pointer.
			if (MyPress > 0)
			{
				MyPress = -1;
				StopTimer();
				OnMouseMove(e);
				if (cz !=  null)
				{
					cz(this);
				}
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Raises the <see cref="E:MouseMove" /> event.
		/// </summary>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		public override void OnMouseMove(HCMouseEvent e)
		{
			// Every position formula divides by Maximum − Minimum, so an empty or inverted range
			// disables hover and dragging.
			if (Maximum > Minimum)
			{
				if (MyPress > 0)
				{
					// Dragging converts pixel movement since MyGrabPoint into value units,
					// truncating toward zero, and acts only once it reaches a whole unit. Mac
					// example with range 100 and travel 64: a 3-pixel move gives 100 × 3/64 =
					// 4.69, truncated to 4.
					if (MyPress == 2)
					{

						if (Tools.IsRunningOnMac)
						{
							if (Width > Height)
							{
								int Diff = e.X - MyGrabPoint.X;
								Diff = (int)((Maximum - Minimum) * ((float)Diff / (float)(Width - BarLength - 3)));
								if (Diff != 0)
								{
									int NewValue = Value + Diff;
									if (NewValue < Minimum)
									{
										NewValue = Minimum;
									}
									if (NewValue > Maximum)
									{
										NewValue = Maximum;
									}
									// Re-anchor the grab point where the pointer would sit over
									// the thumb at NewValue, so the next move is measured from the
									// thumb and the truncated fraction is not lost.
									int X = 1 + Tools.RoundDouble(((float)(NewValue - Minimum) / (float)(Maximum - Minimum)) * (Width - BarLength - 3));
									this.MyGrabPoint = new HCPoint(X + MyDiffX, MyGrabPoint.Y);
									this.Value = NewValue;
								}
							}
							else
							{
								int Diff = e.Y - MyGrabPoint.Y;
								Diff = (int)((Maximum - Minimum) * ((float)Diff / (float)(Height - BarLength - 3)));
								if (Diff != 0)
								{
									int NewValue = Value + Diff;
									if (NewValue < Minimum)
									{
										NewValue = Minimum;
									}
									if (NewValue > Maximum)
									{
										NewValue = Maximum;
									}
									int Y = 1 + Tools.RoundDouble(((float)(NewValue - Minimum) / (float)(Maximum - Minimum)) * (Height - BarLength - 3));
									this.MyGrabPoint = new HCPoint(MyGrabPoint.X, Y + MyDiffY);
									this.Value = NewValue;
								}
							}
						}
						else
						{
							if (Width > Height)
							{
								int Diff = e.X - MyGrabPoint.X;
								Diff = (int)((Maximum - Minimum) * ((float)Diff / (float)(Width - Height - Height - BarLength - 1)));
								if (Diff != 0)
								{
									int NewValue = Value + Diff;
									if (NewValue < Minimum)
									{
										NewValue = Minimum;
									}
									if (NewValue > Maximum)
									{
										NewValue = Maximum;
									}
									int X = Height + 1 + Tools.RoundDouble(((float)(NewValue - Minimum) / (float)(Maximum - Minimum)) * (Width - Height - Height - BarLength - 1));
									this.MyGrabPoint = new HCPoint(X + MyDiffX, MyGrabPoint.Y);
									this.Value = NewValue;
								}
							}
							else
							{
								int Diff = e.Y - MyGrabPoint.Y;
								Diff = (int)((Maximum - Minimum) * ((float)Diff / (float)(Height - Width - Width - BarLength - 1)));
								if (Diff != 0)
								{
									int NewValue = Value + Diff;
									if (NewValue < Minimum)
									{
										NewValue = Minimum;
									}
									if (NewValue > Maximum)
									{
										NewValue = Maximum;
									}
									int Y = Width + 1 + Tools.RoundDouble(((float)(NewValue - Minimum) / (float)(Maximum - Minimum)) * (Height - Width - Width - BarLength-1));
									this.MyGrabPoint = new HCPoint(MyGrabPoint.X, Y + MyDiffY);
									this.Value = NewValue;
								}
							}
						}
					}
				}
				else
				{
					// Hover hit test; OldOver lets a repaint happen only when the part under the
					// pointer changes.
					int OldOver = MyOver;
					if (Tools.IsRunningOnMac)
					{
						if (Width > Height)
						{
							HCRectangle R = new HCRectangle(1 + Tools.RoundDouble(((float)(Value - Minimum) / (float)(Maximum - Minimum)) * (Width - BarLength - 3)), 1, BarLength, Height - 3);

							if (R.Contains(e.X, e.Y))
							{
								MyOver = 2;
							}
							else
							{
								MyOver = 0;
							}
						}
						else
						{
							HCRectangle R = new HCRectangle(1, 1 + Tools.RoundDouble(((float)(Value - Minimum) / (float)(Maximum - Minimum)) * (Height - BarLength - 3)), Width - 3, BarLength);
							if (R.Contains(e.X, e.Y))
							{
								MyOver = 2;
							}
							else
							{
								MyOver = 0;
							}
						}

					}
					else
					{
						// Non-Mac order: start button, then end button, then thumb, and anything
						// else counts as track. The button hit boxes are two pixels larger than
						// the drawn squares.
						if (Width > Height)
						{
							HCRectangle R = new HCRectangle(0, 0, Height + 2, Height + 2);
							if (R.Contains(e.X, e.Y))
							{
								MyOver = 1;
							}
							else
							{
								R = new HCRectangle(Width - Height - 1, 0, Height + 2, Height + 2);
								if (R.Contains(e.X, e.Y))
								{
									MyOver = 3;
								}
								else
								{
									R = new HCRectangle(Height + 1 + Tools.RoundDouble(((float)(Value - Minimum) / (float)(Maximum - Minimum)) * (Width - Height - Height - BarLength - 1)), 0, BarLength, Height + 2);
									if (R.Contains(e.X, e.Y))
									{
										MyOver = 2;
									}
									else
									{
										MyOver = 0;
									}
								}
							}
						}
						else
						{
							HCRectangle R = new HCRectangle(0, 0, Width + 2, Width + 2);
							if (R.Contains(e.X, e.Y))
							{
								MyOver = 1;
							}
							else
							{
								R = new HCRectangle(0, Height - Width - 1, Width + 2, Width + 2);
								if (R.Contains(e.X, e.Y))
								{
									MyOver = 3;
								}
								else
								{
									R = new HCRectangle(0, Width + 1 + Tools.RoundDouble(((float)(Value - Minimum) / (float)(Maximum - Minimum)) * (Height - Width - Width - BarLength - 1)), Width + 2, BarLength);
									if (R.Contains(e.X, e.Y))
									{
										MyOver = 2;
									}
									else
									{
										MyOver = 0;
									}
								}
							}
						}
					}
					// Hand cursor over the buttons and thumb, arrow cursor over the bare track.
					if (MyOver > 0)
					{
						Cursor = HCCursor.Hand;
					}
					else
					{
						Cursor = HCCursor.Arrow;
					}
					if (OldOver != MyOver)
					{
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:Paint" /> event.
		/// </summary>
		/// <param name="e">The <see cref="PaintEventArgs"/> instance containing the event data.</param>
		public override void OnRender(HCEvent e)
		{
			// With no valid range nothing is painted at all, matching the guard in OnMouseMove.
			if (Maximum > Minimum)
			{
				if (Tools.IsRunningOnMac)
				{
					e.Graphics.FillFlatRectangle(ArtColors.ScrollBackBrush, new HCRectangle(0, 0, Width, Height));

					HCRectangle R;
					if (Width > Height)
					{
						R = new HCRectangle(1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (float)(Width - BarLength - 3)), 1, BarLength, Height - 4);
					}
					else
					{
						R = new HCRectangle(1, 1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (float)(Height - BarLength - 3)), Width - 4, BarLength);
					}
					// The thumb is highlighted while hovered or dragged.
					if ((MyOver == 2) || (MyPress == 2))
					{
						Art.FillRoundRectangle(e.Graphics, ArtColors.CurrentGUI.GetBrush(100), R, 0.5);
					}
					else
					{
						Art.FillRoundRectangle(e.Graphics, ArtColors.ControlDarkBrush, R, 0.5);
					}

				}
				else
				{
					e.Graphics.FillFlatRectangle(ArtColors.ScrollBackBrush, new HCRectangle(0, 0, Width, Height));
					if (Width > Height)
					{
						// Hover is checked before press when choosing the button state;
						// OnMouseDown resets MyOver to -1, so a held button shows Pressed.
						HCRectangle R1 = new HCRectangle(0, 0, Height, Height);
						if (MyOver == 1)
						{
							Art.DrawButton(e.Graphics, R1, PushButtonState.Focus);
						}
						else if (MyPress == 1)
						{
							Art.DrawButton(e.Graphics, R1, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, R1, PushButtonState.Normal);
						}

						// The arrow glyph is inset from the button, and its brush follows the same
						// hover and press flags.
						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 1, false, MyPress == 1, false), ArtSymbols.Get(Symbols.LeftDelta, new HCRectangle(R1.Left + 1, R1.Top + 1, R1.Width - 4, R1.Height - 4)));


						HCRectangle R2 = new HCRectangle(Width - Height, 0, Height, Height);
						if (MyOver == 3)
						{
							Art.DrawButton(e.Graphics, R2, PushButtonState.Focus);
						}
						else if (MyPress == 3)
						{
							Art.DrawButton(e.Graphics, R2, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, R2, PushButtonState.Normal);
						}

						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 3, false, MyPress == 3, false), ArtSymbols.Get(Symbols.RightDelta, new HCRectangle(R2.Left + 1, R2.Top + 1, R2.Width - 4, R2.Height - 4)));


						// The thumb sits after the start button, offset along the travel left
						// between the two buttons, and is drawn two pixels shorter than BarLength.
						HCRectangle R = new HCRectangle(Height + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (float)(Width - Height - Height - BarLength)) + 1, 1, BarLength - 2, Height - 2);
						if (MyOver == 2)
						{
							Art.DrawButton(e.Graphics, R, PushButtonState.Focus);
						}
						else if (MyPress == 2)
						{
							Art.DrawButton(e.Graphics, R, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, R, PushButtonState.Normal);
						}

					}
					else
					{
						// The vertical layout mirrors the horizontal one, using Width as the
						// button size and up/down glyphs.
						HCRectangle R1 = new HCRectangle(0, 0, Width, Width);
						if (MyOver == 1)
						{
							Art.DrawButton(e.Graphics, R1, PushButtonState.Focus);
						}
						else if (MyPress == 1)
						{
							Art.DrawButton(e.Graphics, R1, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, R1, PushButtonState.Normal);
						}

						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 1, false, MyPress == 1, false), ArtSymbols.Get(Symbols.UpDelta, new HCRectangle(R1.Left + 1, R1.Top + 1, R1.Width - 4, R1.Height - 4)));


						HCRectangle R2 = new HCRectangle(0, Height - Width, Width, Width);
						if (MyOver == 3)
						{
							Art.DrawButton(e.Graphics, R2, PushButtonState.Focus);
						}
						else if (MyPress == 3)
						{
							Art.DrawButton(e.Graphics, R2, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, R2, PushButtonState.Normal);
						}

						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 3, false, MyPress == 3, false), ArtSymbols.Get(Symbols.DownDelta, new HCRectangle(R2.Left + 1, R2.Top + 1, R2.Width - 4, R2.Height - 4)));


						HCRectangle R = new HCRectangle(1, Width + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (float)(Height - Width - Width - BarLength)) + 1, Width - 2, BarLength - 2);
						if (MyOver == 2)
						{
							Art.DrawButton(e.Graphics, R, PushButtonState.Focus);
						}
						else if (MyPress == 2)
						{
							Art.DrawButton(e.Graphics, R, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, R, PushButtonState.Normal);
						}
					}
				}
			}
		}

		#endregion Public Methods 
	}
}
