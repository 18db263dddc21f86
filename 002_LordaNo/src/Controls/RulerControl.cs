/*
 * Draws horizontal and vertical rulers along the top and left edges of a scrolling view and lays
 * out a ScrollControl child in the remaining area. Callers push state in through MoveScroll
 * (origin and zoom), MovePointer, MoveSelected and MoveGuide; each stores values and invalidates,
 * and OnRender turns them into ticks, numeric labels and coloured markers. Whether rulers appear
 * comes from SoftwareSettings and is reloaded when GlobalChange reports "ShowRulers". Pressing on
 * the control and moving more than a pixel on both axes starts a drag that carries a GuideDrag.
 */
using System;
using PeldeLia;
using LordaNo.CustomValues;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class RulerControl : HCControl
	{
		/// <summary>
		/// Raised with this control as the argument whenever the inner scroll control reports a
		/// user change, so listeners see the ruler rather than the scroll child.
		/// </summary>
		public event VObject OnUserChanged;
		private void MyScroll_OnUserChanged(object Value)
		{
			if (OnUserChanged != null) OnUserChanged(this);
		}

		ScrollControl MyScroll = new ScrollControl();
		/// <summary>
		/// Pointer position in this control's coordinates, as converted by MovePointer; marked in
		/// red only when greater than Art.RulerWidth.
		/// </summary>
		int MyX = -1;
		int MyY = -1;
		/// <summary>
		/// Control coordinates of the document origin, starting at the ruler corner; every ruler
		/// position is measured from here.
		/// </summary>
		int MyStartX;
		int MyStartY;
		/// <summary>
		/// Zoom as a percentage; the code scales document units to pixels by MyZoom * .01.
		/// </summary>
		int MyZoom = 100;
		/// <summary>
		/// Guide position in document units; -1 means no guide on that axis, and MoveGuide keeps at
		/// most one of the two set.
		/// </summary>
		double MyGuideX = -1;
		double MyGuideY = -1;
		/// <summary>
		/// Selection in document units; a zero width or height hides its markers on that axis.
		/// </summary>
		HCRectangleD MySelectedBox = new HCRectangleD(0, 0, 0, 0);
		bool ShowRulers = false;
		bool Pressed = false;
		bool MyShowGuide = false;
		HCPen RedPen = new HCPen(IconColors.Red, 2);
		HCPen GreenPen = new HCPen(IconColors.DarkGreen, 2);
		HCPen BluePen = new HCPen(IconColors.Blue, 2);
		HCPoint GrabPoint = new HCPoint();

		public RulerControl()
		{
			MyStartX = Art.RulerWidth;
			MyStartY = Art.RulerWidth;
			IsSolid = true;
			ClipBounds = true;
			// Delegate removal matches by target and method, so the fresh delegates created in
			// Dispose and the finalizer still remove this subscription.
			GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);

			ShowRulers = SoftwareSettings.GetBoolean("ShowRulers", false);

			this.Controls.Add(MyScroll);
			MyScroll.OnUserChanged += new VObject(MyScroll_OnUserChanged);
			MyScroll.HasRulers = true;
		}

		~RulerControl()
		{
			GlobalChange.OnValueChanged -= new VObjectString(GlobalChange_OnValueChanged);
		}

		public override void Dispose()
		{
			GlobalChange.OnValueChanged -= new VObjectString(GlobalChange_OnValueChanged);
			base.Dispose();
		}

		/// <summary>
		/// While true, OnRender draws the green guide marker instead of the pointer and selection
		/// markers; MoveGuide sets it and the other Move methods clear it.
		/// </summary>
		private bool ShowGuide
		{
			get
			{
				return MyShowGuide;
			}
			set
			{
				if (MyShowGuide != value)
				{
					MyShowGuide = value;
				}
			}
		}

		public override void OnMouseDown(HCMouseEvent e)
		{
			Pressed = true;
			// Remembered so OnMouseMove can tell a drag from a click.
			GrabPoint = new HCPoint(e.X, e.Y);
		}

		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
		}

		public override void OnMouseMove(HCMouseEvent e)
		{
			if (Pressed == true)
			{
				// A drag starts only when the pointer has moved more than one pixel from the press
				// point on both axes; movement on a single axis does not start it.
				if (e.X < GrabPoint.X - 1 || e.X > GrabPoint.X + 1)
				{
					if (e.Y < GrabPoint.Y - 1 || e.Y > GrabPoint.Y + 1)
					{
						// Cleared before the drag starts so later move events do not start a
						// second drag.
						Pressed = false;
						Invalidate();

						// A press left of Art.RulerWidth, in the left ruler, yields a vertical
						// guide; any other press yields a horizontal one.
						DoDragDrop(new GuideDrag(GrabPoint.X < Art.RulerWidth), DragDropEffects.Move);
					}
				}
			}
		}

		private void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			// Only setting-change notifications with no object attached are handled here, and only
			// the "ShowRulers" key.
			if (Value1 == null)
			{
				if (Value2 == "ShowRulers")
				{
					ShowRulers = SoftwareSettings.GetBoolean("ShowRulers", false);
					Rendering = false;
					// OnResize recomputes the child bounds so the ruler strips appear or disappear
					// with the new setting.
					OnResize();
					Rendering = true;
				}
			}
		}

		public bool AutoCenter
		{
			get
			{
				return MyScroll.AutoCenter;
			}
			set
			{
				MyScroll.AutoCenter = value;
			}
		}
		public HCControl Control
		{
			get
			{
				return MyScroll.Control;
			}
			set
			{
				MyScroll.Control = value;
			}
		}
		public int HorizontalCenter
		{
			get
			{
				return MyScroll.HorizontalCenter;
			}
		}
		public int VerticalCenter
		{
			get
			{
				return MyScroll.VerticalCenter;
			}
		}
		public int HorizontalMax
		{
			get
			{
				return MyScroll.HorizontalMax;
			}
		}
		public int VerticalMax
		{
			get
			{
				return MyScroll.VerticalMax;
			}
		}
		public int VerticalValue
		{
			get
			{
				return MyScroll.VerticalValue;
			}
			set
			{
				MyScroll.VerticalValue = value;
			}
		}
		public int HorizontalValue
		{
			get
			{
				return MyScroll.HorizontalValue;
			}
			set
			{
				MyScroll.HorizontalValue = value;
			}
		}
		public void MovePointer(int NewX, int NewY)
		{
			// The guide is hidden unless both coordinates are -1, so a call with (-1, -1) leaves a
			// shown guide in place.
			if (NewX != -1 || NewY != -1)
				ShowGuide = false;

			if (ShowRulers == true)
			{
				// Screen coordinates are converted to control coordinates so MyX and MyY compare
				// directly with ruler positions in OnRender.
				HCPoint P = ScreenToPoint(new HCPoint(NewX, NewY));
				NewX = P.X;
				NewY = P.Y;
				// Invalidating only on a real change avoids repainting for every unchanged mouse
				// event.
				if (MyX != NewX || MyY != NewY)
				{
					MyX = NewX;
					MyY = NewY;
					Invalidate();
				}
			}
		}
		public void MoveSelected(HCRectangleD NewBox)
		{
			ShowGuide = false;
			if (ShowRulers == true)
			{
				// The box is stored and redrawn only when it differs from the current one.
				if (MySelectedBox != NewBox)
				{
					MySelectedBox = NewBox;
					Invalidate();
				}
			}
		}

		public void MoveScroll(int NewX, int NewY, int NewZoom)
		{
			ShowGuide = false;
			if (ShowRulers == true)
			{
				// The new origin arrives in screen coordinates and is stored in control
				// coordinates, like the pointer.
				HCPoint P = ScreenToPoint(new HCPoint(NewX, NewY));
				NewX = P.X;
				NewY = P.Y;
				if (MyStartX != NewX || MyStartY != NewY || MyZoom != NewZoom)
				{
					MyStartX = NewX;
					MyStartY = NewY;
					MyZoom = NewZoom;
					Invalidate();
				}
			}
		}
		public void MoveGuide(Guide NewGuide)
		{
			ShowGuide = true;
			// Vertical guides are stored on the X axis and horizontal ones on Y, and the other
			// axis is reset to -1 so only one guide marker is drawn.
			if (NewGuide.Vertical == true)
			{
				MyGuideX = NewGuide.Value;
				MyGuideY = -1;
			}
			else
			{
				MyGuideX = -1;
				MyGuideY = NewGuide.Value;
			}
			Invalidate();
		}
		/// <summary>
		/// Same as the Guide overload, for a guide that is still being dragged.
		/// </summary>
		public void MoveGuide(GuideDrag NewGuide)
		{
			ShowGuide = true;
			if (NewGuide.Vertical == true)
			{
				MyGuideX = NewGuide.Value;
				MyGuideY = -1;
			}
			else
			{
				MyGuideX = -1;
				MyGuideY = NewGuide.Value;
			}
			Invalidate();
		}
		protected override void OnResize()
		{
			// With rulers on and room for them, the child is inset by Art.RulerWidth on the top
			// and left; otherwise it fills the whole control.
			if (ShowRulers == true && Width >= Art.RulerWidth && Height >= Art.RulerWidth)
			{
				MyScroll.Bounds = new HCRectangle(Art.RulerWidth, Art.RulerWidth, Width - Art.RulerWidth, Height - Art.RulerWidth);
			}
			else
			{
				MyScroll.Bounds = new HCRectangle(0, 0, Width, Height);
			}
		}
        public override void OnRender (HCEvent e)
        {
			if (ShowRulers == true)
			{
				e.Graphics.RoughDrawing();
				e.Graphics.FillRectangle(ArtColors.ControlBrush, Art.RulerWidth, 0, Width - Art.RulerWidth, Art.RulerWidth);
				e.Graphics.FillRectangle(ArtColors.ControlBrush, 0, Art.RulerWidth, Art.RulerWidth, Height - Art.RulerWidth);

				HCPen LinePen = ArtColors.CurrentGUI.GetPen(100);
				HCPen TextPen = ArtColors.CurrentGUI.GetPen(160);

				e.Graphics.DrawLine(LinePen, Art.RulerWidth - 1, 0, Art.RulerWidth - 1, Height);
				e.Graphics.DrawLine(LinePen, 0, Art.RulerWidth - 1, Width, Art.RulerWidth - 1);


				// The tick spacing in document units is 1000 / MyZoom rounded up to a multiple of
				// 5; for zoom 100 that is 10 units (Step 10 px), for zoom 30 it is 33, rounded to
				// 35, so Step is 10.5 px.
				int Inch = 1000 / MyZoom;
				Inch = 5 * (int)Math.Ceiling(Inch/5.0);
				double Step = Inch * MyZoom * .01;

				int TopAboveSmallLinePosition = (int)Math.Round(Art.RulerWidth * .08);
				int TopBelowSmallLinePosition = (int)(Art.RulerWidth * .17);
				int TopAboveBigLinePosition = (int)(Art.RulerWidth * .25);
				int TopBelowBigLinePosition = (int)(Art.RulerWidth * .41);

				// The modulus places the first visible tick and the floor gives that tick's index
				// relative to the origin; for origin RulerWidth + 23 and Step 10, the modulus is 3
				// and the floor is -2, so the first tick sits 3 px into the ruler and is labelled
				// 20.
				int WidthModulus = Tools.RoundDouble((MyStartX - Art.RulerWidth) % Step);
				int WidthFloor = - (int)Math.Floor((MyStartX - Art.RulerWidth) / Step);
				int WidthRange = (int)((base.Width - Art.RulerWidth) / Step);

				// C# remainders keep the sign of the dividend, so an origin left of the ruler
				// gives a negative modulus; for origin RulerWidth - 23 the modulus -3 becomes 7
				// and the floor is 3, so the first tick is labelled 30.
				if (WidthModulus < 0)
				{
					WidthModulus += (int)Step;
				}

				int Start;
				int HeightModulus = Tools.RoundDouble((MyStartY - Art.RulerWidth) % Step);
				int HeightFloor = -(int)Math.Floor((MyStartY - Art.RulerWidth) / Step);
				int HeightRange = (int)((base.Height - Art.RulerWidth) / Step);

				if (HeightModulus < 0)
				{
					HeightModulus += (int)Step;
				}

				e.Graphics.Smooth();
				HCRectangle TextBox;
				int i, j;
				// Every fifth tick index, counted from the origin, draws a full-height tick; the
				// rest start at half the ruler height.
				for (i = 0; i < WidthRange; i ++)
				{
					Start = Art.RulerWidth + WidthModulus + Tools.RoundDouble(Step * i);

					if ((i + WidthFloor) % 5 == 0)
					{
						e.Graphics.DrawLine(TextPen, Start, 0, Start, Art.RulerWidth - 2);
					}
					else
					{
						e.Graphics.DrawLine(TextPen, Start, Art.RulerWidth / 2, Start, Art.RulerWidth - 2);
					}
				}
				for (j = 0; j < HeightRange; j ++)
				{
					Start = Art.RulerWidth + HeightModulus + Tools.RoundDouble(Step * j);

					if ((j + HeightFloor) % 5 == 0)
					{
						e.Graphics.DrawLine(TextPen, 0, Start, Art.RulerWidth - 2, Start);
					}
					else
					{
						e.Graphics.DrawLine(TextPen, Art.RulerWidth / 2, Start, Art.RulerWidth - 2, Start);
					}
				}

				// Labels go on every fifth tick; multiples of ten use larger text (.7 of the box
				// height) set lower, and the others use .5 set higher. Math.Abs means positions
				// left of the origin show positive numbers.
				for (i = 0; i < WidthRange; i ++)
				{
					Start = Art.RulerWidth + WidthModulus + Tools.RoundDouble(Step * i);

					if ((i + WidthFloor) % 5 == 0)
					{
						if ((i + WidthFloor) % 10 == 0)
						{
							TextBox = new HCRectangle(Start - 20, TopBelowSmallLinePosition, 40, Art.RulerWidth - TopBelowSmallLinePosition);
							Art.DrawTextInCenter(e.Graphics, Math.Abs((i + WidthFloor) * Inch).ToString(), TextBox.Height * .7f, ArtColors.TextBrush, TextBox);
						}
						else
						{
							TextBox = new HCRectangle(Start - 20, TopAboveBigLinePosition, 40, Art.RulerWidth - TopBelowSmallLinePosition);
							Art.DrawTextInCenter(e.Graphics, Math.Abs((i + WidthFloor) * Inch).ToString(), TextBox.Height * .5f, ArtColors.TextBrush, TextBox);
						}
					}
				}
				e.Graphics.SaveState();
				// Vertical labels are drawn in a frame rotated by -90 degrees, so each box is
				// placed at -Start to land at that height on the left ruler; the saved state is
				// restored afterwards.
				e.Graphics.RotateTransform(-90);
				for (i = 0; i < HeightRange; i ++)
				{
					Start = Art.RulerWidth + HeightModulus + Tools.RoundDouble(Step * i);

					if ((i + HeightFloor) % 5 == 0)
					{
						if ((i + HeightFloor) % 10 == 0)
						{
							TextBox = new HCRectangle(-Start - 20, TopBelowSmallLinePosition, 40, Art.RulerWidth - TopBelowSmallLinePosition);
							Art.DrawTextInCenter(e.Graphics, Math.Abs((i + HeightFloor) * Inch).ToString(), TextBox.Height * .7f, ArtColors.TextBrush, TextBox);
						}
						else
						{
							TextBox = new HCRectangle(-Start - 20, TopAboveBigLinePosition, 40, Art.RulerWidth - TopBelowSmallLinePosition);
							Art.DrawTextInCenter(e.Graphics, Math.Abs((i + HeightFloor) * Inch).ToString(), TextBox.Height * .5f, ArtColors.TextBrush, TextBox);
						}
					}
				}
				e.Graphics.RestoreState();

				string Value;
				if (ShowGuide == true)
				{
					if (MyGuideX > -1)
					{
						// The guide is mapped to pixels from the origin and then converted back to
						// document units for its label; for zoom 200 and a guide at 50, Start is
						// MyStartX + 100 and the label reads 50.
						Start = MyStartX + Tools.RoundDouble(MyGuideX * MyZoom * .01);
						if (Start > Art.RulerWidth)
						{
							e.Graphics.DrawLine(GreenPen, Start, 0, Start, Art.RulerWidth);
							TextBox = new HCRectangle(Start - 15, TopAboveSmallLinePosition, 30, Art.RulerWidth - TopBelowBigLinePosition);
							e.Graphics.FillRectangle(IconColors.DarkGreenBrush, TextBox);
							Value = Tools.ToMoney((Start - MyStartX) / (MyZoom * .01));

							// At zoom 100 or less the last three characters of the formatted
							// number are dropped, otherwise only the last one, so closer zoom
							// shows more trailing characters.
							if (MyZoom <= 100)
							{
								Value = Value.Substring(0, Value.Length - 3);
							}
							else
							{
								Value = Value.Substring(0, Value.Length - 1);
							}
							Art.DrawTextInCenter(e.Graphics, Value, TextBox.Height * .8f, HCBrush.White, TextBox);
						}
					}
					if (MyGuideY > -1)
					{
						Start = MyStartY + Tools.RoundDouble(MyGuideY * MyZoom * .01);
						if (Start > Art.RulerWidth)
						{
							e.Graphics.DrawLine(GreenPen, 0, Start, Art.RulerWidth, Start);
							TextBox = new HCRectangle(TopAboveSmallLinePosition, Start - 15, Art.RulerWidth - TopBelowBigLinePosition, 30);
							e.Graphics.FillRectangle(IconColors.DarkGreenBrush, TextBox);
							Value = Tools.ToMoney((Start - MyStartY) / (MyZoom * .01));
							if (MyZoom <= 100)
							{
								Value = Value.Substring(0, Value.Length - 3);
							}
							else
							{
								Value = Value.Substring(0, Value.Length - 1);
							}
							e.Graphics.SaveState();
							e.Graphics.RotateTransform(-90);
							// The box is swapped into the rotated frame: width and height trade
							// places and the top becomes a negated X, so the label reads along the
							// left ruler.
							TextBox = new HCRectangle(-TextBox.Top - 30, -TextBox.Left + TopBelowSmallLinePosition, TextBox.Height, TextBox.Width);
							Art.DrawTextInCenter(e.Graphics, Value, TextBox.Height * .8f, HCBrush.White, TextBox);
							e.Graphics.RestoreState();
						}
					}
				}
				else
				{
					// Selection markers use the box edges directly for their labels, so no
					// screen-to-document conversion is involved; markers that would fall inside
					// the ruler band are skipped.
					if (MySelectedBox.Width != 0)
					{
						Start = MyStartX + Tools.RoundDouble(MySelectedBox.X * MyZoom * .01);
						if (Start > Art.RulerWidth)
						{
							e.Graphics.DrawLine(BluePen, Start, 0, Start, Art.RulerWidth);
							TextBox = new HCRectangle(Start - 15, TopAboveSmallLinePosition, 30, Art.RulerWidth - TopBelowBigLinePosition);
							e.Graphics.FillRectangle(IconColors.BlueBrush, TextBox);
							Value = Tools.ToMoney(MySelectedBox.X);
							if (MyZoom <= 100)
							{
								Value = Value.Substring(0, Value.Length - 3);
							}
							else
							{
								Value = Value.Substring(0, Value.Length - 1);
							}
							Art.DrawTextInCenter(e.Graphics, Value, TextBox.Height * .8f, HCBrush.White, TextBox);
						}
						Start = MyStartX + Tools.RoundDouble(MySelectedBox.Right * MyZoom * .01);
						if (Start > Art.RulerWidth)
						{
							e.Graphics.DrawLine(BluePen, Start, 0, Start, Art.RulerWidth);
							TextBox = new HCRectangle(Start - 15, TopAboveSmallLinePosition, 30, Art.RulerWidth - TopBelowBigLinePosition);
							e.Graphics.FillRectangle(IconColors.BlueBrush, TextBox);
							Value = Tools.ToMoney(MySelectedBox.Right);
							if (MyZoom <= 100)
							{
								Value = Value.Substring(0, Value.Length - 3);
							}
							else
							{
								Value = Value.Substring(0, Value.Length - 1);
							}
							Art.DrawTextInCenter(e.Graphics, Value, TextBox.Height * .8f, HCBrush.White, TextBox);
						}
					}
					if (MySelectedBox.Height != 0)
					{
						Start = MyStartY + Tools.RoundDouble(MySelectedBox.Y * MyZoom * .01);
						if (Start > Art.RulerWidth)
						{
							e.Graphics.DrawLine(BluePen, 0, Start, Art.RulerWidth, Start);
							TextBox = new HCRectangle(TopAboveSmallLinePosition, Start - 15, Art.RulerWidth - TopBelowBigLinePosition, 30);
							e.Graphics.FillRectangle(IconColors.BlueBrush, TextBox);
							Value = Tools.ToMoney(MySelectedBox.Y);
							if (MyZoom <= 100)
							{
								Value = Value.Substring(0, Value.Length - 3);
							}
							else
							{
								Value = Value.Substring(0, Value.Length - 1);
							}
							e.Graphics.SaveState();
							e.Graphics.RotateTransform(-90);
							TextBox = new HCRectangle(-TextBox.Top - 30, -TextBox.Left + TopBelowSmallLinePosition, TextBox.Height, TextBox.Width);
							Art.DrawTextInCenter(e.Graphics, Value, TextBox.Height * .8f, HCBrush.White, TextBox);
							e.Graphics.RestoreState();
						}
						Start = MyStartY + Tools.RoundDouble(MySelectedBox.Bottom * MyZoom * .01);
						if (Start > Art.RulerWidth)
						{
							e.Graphics.DrawLine(BluePen, 0, Start, Art.RulerWidth, Start);
							TextBox = new HCRectangle(TopAboveSmallLinePosition, Start - 15, Art.RulerWidth - TopBelowBigLinePosition, 30);
							e.Graphics.FillRectangle(IconColors.BlueBrush, TextBox);
							Value = Tools.ToMoney(MySelectedBox.Bottom);
							if (MyZoom <= 100)
							{
								Value = Value.Substring(0, Value.Length - 3);
							}
							else
							{
								Value = Value.Substring(0, Value.Length - 1);
							}
							e.Graphics.SaveState();
							e.Graphics.RotateTransform(-90);
							TextBox = new HCRectangle(-TextBox.Top - 30, -TextBox.Left + TopBelowSmallLinePosition, TextBox.Height, TextBox.Width);
							Art.DrawTextInCenter(e.Graphics, Value, TextBox.Height * .8f, HCBrush.White, TextBox);
							e.Graphics.RestoreState();
						}
					}

					// The pointer label converts the pixel offset from the origin back into
					// document units by dividing by the zoom fraction.
					if (MyX > Art.RulerWidth)
					{
						e.Graphics.DrawLine(RedPen, MyX, 0, MyX, Art.RulerWidth);
						TextBox = new HCRectangle(MyX - 15, TopAboveSmallLinePosition, 30, Art.RulerWidth - TopBelowBigLinePosition);
						e.Graphics.FillRectangle(IconColors.RedBrush, TextBox);
						Value = Tools.ToMoney((MyX - MyStartX) / (MyZoom * .01));
						if (MyZoom <= 100)
						{
							Value = Value.Substring(0, Value.Length - 3);
						}
						else
						{
							Value = Value.Substring(0, Value.Length - 1);
						}
						Art.DrawTextInCenter(e.Graphics, Value, TextBox.Height * .8f, HCBrush.White, TextBox);
					}
					if (MyY > Art.RulerWidth)
					{
						e.Graphics.DrawLine(RedPen, 0, MyY, Art.RulerWidth, MyY);
						TextBox = new HCRectangle(TopAboveSmallLinePosition, MyY - 15, Art.RulerWidth - TopBelowBigLinePosition, 30);
						e.Graphics.FillRectangle(IconColors.RedBrush, TextBox);
						Value = Tools.ToMoney((MyY - MyStartY) / (MyZoom * .01));

						if (MyZoom <= 100)
						{
							Value = Value.Substring(0, Value.Length - 3);
						}
						else
						{
							Value = Value.Substring(0, Value.Length - 1);
						}

						e.Graphics.SaveState();
						e.Graphics.RotateTransform(-90);
						TextBox = new HCRectangle(-TextBox.Top - 30, -TextBox.Left + TopBelowSmallLinePosition, TextBox.Height, TextBox.Width);
						Art.DrawTextInCenter(e.Graphics, Value, TextBox.Height * .8f, HCBrush.White, TextBox);
						e.Graphics.RestoreState();
					}
				}

				// The top-left square where both rulers meet is painted last, covering any ticks
				// or labels that spilled into it.
				e.Graphics.FillRectangle(ArtColors.ControlBrush, 0, 0, Art.RulerWidth - 1, Art.RulerWidth - 1);
				e.Graphics.FillRectangle(ArtColors.ShadowBrush, 0, 0, Art.RulerWidth - 1, Art.RulerWidth - 1);
			}

            // The base render runs after the rulers so the scroll child draws over the area left
            // for it.
            base.OnRender(e);

        }
 
	}

	/// <summary>
	/// Carried as drag data from OnMouseDown and OnMouseMove; Vertical is fixed at creation from
	/// where the press began, and Value starts at zero and is read by MoveGuide.
	/// </summary>
	public class GuideDrag
	{
		public double Value;
		public bool Vertical;
		public GuideDrag(bool NewVertical)
		{
			Vertical = NewVertical;
		}
	}

}
