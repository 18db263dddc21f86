/*
 * A 100-pixel preview box that draws its Value through IPropertyPreview over a 20-pixel grid.
 * Unless built read-only, a mouse release or the Return key calls OnEdit, and its result is
 * ignored. When State and Value are both set, moving the pressed mouse more than 2 pixels from the
 * press point on both axes starts a link drag of a NamedObject. The drag uses State as an ILibrary
 * to look up the value's id. Read-only mode is fixed by the constructor: no tooltip, an arrow
 * cursor, no focus on press and no edit hint.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

using System;
using System.Threading;
using System.Drawing;

namespace LordaNo.Controls
{
	internal class PropertyCustomPreview : HCControl, IPropertyInput
	{
        private LangText MyName = new LangText();

		private BoolObject OnEditEvent;

		private object MyValue = null;

		private bool MyOver = false;
		private bool Pressed = false;
		private HCPoint GrabPoint = new HCPoint();
		private object MyState;
		private bool MyReadOnly = false;


		/// <summary>
		/// ReadOnly has no setter, so this argument decides the mode for the control's whole life.
		/// </summary>
		public PropertyCustomPreview(bool NewReadOnly)
		{
			MyReadOnly = NewReadOnly;
			Height = 100;

			if (!NewReadOnly)
			{
				Tip = new HCTooltip(new LangText("~Edit"));
				Cursor = HCCursor.Hand;
				Selectable = true;
			}
			else
				Cursor = HCCursor.Arrow;
			IsSolid = true;
		}





		public event BoolObject OnEdit
		{
			add
			{
				BoolObject Previous;
				BoolObject Current = this.OnEditEvent;

				do
				{
					Previous = Current;
					Current = Interlocked.CompareExchange<BoolObject>(ref OnEditEvent, (BoolObject)Delegate.Combine(Previous, value), Current);
				}
				while (Current != Previous);
			}

			remove
			{
				BoolObject Previous;
				BoolObject Current = this.OnEditEvent;

				do
				{
					Previous = Current;
					Current = Interlocked.CompareExchange<BoolObject>(ref OnEditEvent, (BoolObject)Delegate.Remove(Previous, value), Current);
				}
				while (Current != Previous);
			}
		}

		public bool ReadOnly
		{
			get
			{
				return MyReadOnly;
			}
		}

		public object State
		{
			get
			{
				return MyState;
			}
			set
			{
				MyState = value;
			}
		}

		public LangText Name
		{
			get
			{
				return MyName;
			}
			set
			{
				MyName = value;
			}
		}

		protected override void OnGotFocus()
		{
			Invalidate();
			base.OnGotFocus();
		}

		protected override void OnLostFocus()
		{
			Invalidate();
			base.OnLostFocus();
		}

		public override void OnMouseDown(HCMouseEvent e)
		{
			Pressed = true;
			GrabPoint = new HCPoint(e.X, e.Y);
			if (!ReadOnly)
				this.Focus();
			Invalidate();
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Pressed is cleared before the edit call so the redraw after it shows the normal state.
		/// The edit is raised wherever the release happens.
		/// </summary>
		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
			if (!ReadOnly)
                if (OnEditEvent != null)
				{
					OnEditEvent(this);
				}
			Invalidate();
			base.OnMouseUp(e);
		}

		public override void OnMouseMove(HCMouseEvent e)
		{
			if (Pressed && (State != null) && (Value != null))
			{
				// Both axes must leave the 5-pixel band. Pressing at (10,10) and moving to (13,11)
				// does nothing, while (13,13) starts a drag; a purely horizontal or vertical move
				// never does.
				if (e.X < GrabPoint.X - 2 || e.X > GrabPoint.X + 2)
					if (e.Y < GrabPoint.Y - 2 || e.Y > GrabPoint.Y + 2)
						StartDrag();
			}
		}

		/// <summary>
		/// Pressed is cleared first so later move events cannot start a second drag. State must be
		/// an ILibrary here; any other non-null object makes the cast throw.
		/// </summary>
		private void StartDrag()
		{
			if (Pressed)
			{
				Pressed = false;
				Invalidate();
			}

			CustomValues.NamedObject obj = new CustomValues.NamedObject(((ILibrary)State).FindId(Value), Value);
			// Spare carries this control along with the dragged object.
			obj.Spare = this;
			DoDragDrop(obj, DragDropEffects.Link, this.Parent);
		}

		public override void OnKeyUp(HCKeyEvent e)
		{
			if (!ReadOnly)
				if (e.Key.IsReturn)
					if (OnEditEvent != null)
					{
						OnEditEvent(this);
					}
			base.OnKeyUp(e);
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

		public object Value
		{
			get
			{
				return MyValue;
			}
			set
			{
				if (MyValue != value)
				{
					MyValue = value;
				}
			}
		}

		public override void OnRender(HCEvent e)
		{
			HCRectangle Bounds = new HCRectangle(0, 0, Width, Height);
			if (MyOver && !ReadOnly)
			{
				e.Graphics.FillFlatRectangle(ArtColors.OverBrush, Bounds);
				// Lines fall every 20 pixels from 0 up to and including the edge. With Height 100
				// there are horizontal lines at 0, 20, 40, 60, 80 and 100.
				for (int Loop = 0; Loop <= Height; Loop += 20)
					e.Graphics.DrawLine(ArtColors.LightGhostPen, 0, Loop, Width, Loop);
				for (int Loop = 0; Loop <= Width; Loop += 20)
					e.Graphics.DrawLine(ArtColors.LightGhostPen, Loop, 0, Loop, Height);
			}
			else
			{
				e.Graphics.FillFlatRectangle(ArtColors.InputBrush, Bounds);
				for (int Loop = 0; Loop <= Height; Loop += 20)
					e.Graphics.DrawLine(ArtColors.LightShadowPen, 0, Loop, Width, Loop);
				for (int Loop = 0; Loop <= Width; Loop += 20)
					e.Graphics.DrawLine(ArtColors.LightShadowPen, Loop, 0, Loop, Height);
			}

			// The preview is drawn only if Value implements IPropertyPreview and the box meets the
			// repaint clip. The saved graphics state and the intersect clip keep its drawing
			// inside Bounds, and it gets a 5-pixel inset.
			if ((MyValue is IPropertyPreview) && Bounds.IntersectsWith(e.Clip))
			{
				e.Graphics.SaveState();
				e.Graphics.ClipRectangle(Bounds, GraphicsClipTypes.Intersect);
				// This local State hides the State property. Pressed wins over hover, and the
				// stored state is passed as the last argument.
				PushButtonState State = PushButtonState.Normal;
				if (Pressed)
					State = PushButtonState.Pressed;
				else if (MyOver)
					State = PushButtonState.Over;
				((IPropertyPreview)Value).Render(e.Graphics, new HCRectangle(Bounds.Left + 5, Bounds.Top + 5, Bounds.Width - 10, Bounds.Height - 10), State, MyState);
				e.Graphics.RestoreState();
			}
			// The cutout is drawn after the preview so it lies on top of it.
			Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, Bounds);

			if (this.Focused)
				e.Graphics.DrawRectangle(ArtColors.InputFocusEdgePen, Bounds);

			if (!ReadOnly)
				Art.DrawTextLeft(e.Graphics, "[" + Lang.Get("ClickToEdit") + "]", Art.TextHeight, ArtColors.DarkShadowBrush, new HCRectangle(Bounds.Left + 4, Bounds.Top + 4, Bounds.Width - 8, Bounds.Height - 8));

			base.OnRender(e);
		}
	}
}
