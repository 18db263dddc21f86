/*
 * A selectable tile that previews an easing curve, with its localized name drawn underneath. It
 * raises Click on a mouse release inside its bounds or on releasing Return. Highlight keeps the
 * tile drawn pressed, marking it as the current choice. OnRender samples EasingFunctions.Calculate
 * across 0 to 1 and plots it into a band that leaves room above and below for values outside that
 * range.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.CustomValues;
namespace LordaNo.Controls
{
	public class EasingTypeButton : HCControl
	{
		public EasingTypeButton(EasingTypes NewEasingType)
		{
			Selectable = true;
			Cursor = HCCursor.IBeam;
			MyEasingType = NewEasingType;
		}
		public event VObject Click;
		/// <summary>
		/// When set, the tile is drawn in the pressed state whatever the mouse or focus is doing.
		/// The setter repaints only on an actual change.
		/// </summary>
		private bool MyHighlight;
		public bool Highlight
		{
			get
			{
				return MyHighlight;
			}
			set
			{
				if (MyHighlight != value)
				{
					MyHighlight = value;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// Changing the type does not call Invalidate, so the new curve appears at the next
		/// repaint.
		/// </summary>
		private EasingTypes MyEasingType;
		public EasingTypes EasingType
		{
			get
			{
				return MyEasingType;
			}
			set
			{
				if (value != MyEasingType)
				{
					MyEasingType = value;
				}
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
			Pressed = true;
			Invalidate();
		}
		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
			Invalidate();
			// Now check if the mouse is within bounds
			HCRectangle R = new HCRectangle(0, 0, Width, Height);
			// Click fires only when the release is inside the tile, so dragging away before
			// release cancels it.
			if (R.Contains(e.Location) && Click != null) Click.Invoke(this);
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
		public override void OnKeyDown(HCKeyEvent e)
		{
			// Raise for all keys, even if we don't use it
			if (e.Key.IsReturn) {
				Pressed = true;
				Invalidate();
			}
			base.OnKeyDown(e);
		}
		public override void OnKeyUp(HCKeyEvent e)
		{
			// Raise for all keys, even if we don't use it
			if (e.Key.IsReturn)
			{
				Pressed = false;
				// Invoke the click event
				if (Click != null) Click.Invoke(this);
				Invalidate();
			}
		}
		public override void OnRender(HCEvent e)
		{
			HCRectangle R = new HCRectangle(0, 0, Width, Height);
			if (Enabled)
			{
				if (Pressed || Highlight) Art.DrawButton(e.Graphics, R, PushButtonState.Pressed);
				else if (Focused) Art.DrawButton(e.Graphics, R, PushButtonState.Normal);
				else if (MyOver) Art.DrawButton(e.Graphics, R, PushButtonState.Over);
			}
			// The preview frame fills the tile inside Art.Gap margins, less a text line and one
			// more gap at the bottom for the name.
			HCRectangle Border = new HCRectangle(Art.Gap, Art.Gap, Width - Art.Gap - Art.Gap, Height - Art.Gap - Art.Gap - (int)Art.TextHeight - Art.Gap);
			// Draw the remainder of the section
			HCRectangle Inner = new HCRectangle(Border.Left, Border.Top + (int)(Border.Height * 0.24), Border.Width, (int)(Border.Height * 0.52));
			e.Graphics.FillRectangle(ArtColors.InputBrush, Border);
			// Draw shadows
			e.Graphics.FillRectangle(ArtColors.LightShadowBrush, Border.Left, Border.Top, Border.Width, Inner.Top - Border.Top);
			e.Graphics.FillRectangle(ArtColors.LightShadowBrush, Border.Left, Inner.Bottom, Border.Width, Border.Bottom - Inner.Bottom);
			e.Graphics.DrawRectangle(ArtColors.InputEdgePen, Border);
			// Do the applying
			double MoveStep = 0.01;
			// Draws the curve as about a hundred short segments, stepping x by 0.01. Each segment
			// joins the previous sample to the current one.
			double PrevY = EasingFunctions.Calculate(EasingType, 0);
			double CurrY = 0;
			double MoveX = MoveStep;
			while (MoveX <= 1)
			{
				CurrY = EasingFunctions.Calculate(EasingType, MoveX);
				// A y of 0 maps to the band's bottom and a y of 1 to its top, so overshoot draws
				// into the shaded strips.
				e.Graphics.DrawLineD(IconColors.RedPen, Inner.Left + (float)((MoveX - MoveStep) * Inner.Width), Inner.Bottom - (float)(PrevY * Inner.Height), Inner.Left + (float)(MoveX * Inner.Width), Inner.Bottom - (float)(CurrY * Inner.Height));
				PrevY = CurrY;
				MoveX += MoveStep;
			}
			// Apply the text
			HCRectangle TextRect = new HCRectangle(Art.Gap, Height - Art.Gap - (int)Art.TextHeight, Width - Art.Gap - Art.Gap, (int)Art.TextHeight + 1);
			// The easing type's name is used as the language key for the label.
			Art.DrawTextInCenter(e.Graphics, Lang.Get(EasingType.ToString()), Art.TextHeight, ArtColors.GetTextBrush((MyOver || Focused), Pressed, !Enabled), TextRect);
		}
	}
}
