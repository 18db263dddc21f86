/*
 * A draggable splitter bar. While the mouse is held on it, it polls the cursor every 100 ms,
 * reports the movement through OnMove, and raises OnComplete on release. A bar wider than tall
 * reports only vertical movement; otherwise it reports only horizontal movement.
 */
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class Split : HCControl
	{
		public event VPoint OnMove;
		public event VEmpty OnComplete;

		HCPoint LastPoint = new HCPoint();

		/// <summary>
		/// Timer callback that hands the work to the control's thread when needed; any exception
		/// from the move handlers is swallowed here.
		/// </summary>
		private void OnTick(object State)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new VEmpty(TSOnTick));
				}
				else
				{
					TSOnTick();
				}
			}
			catch { }
		}

		public bool Busy
		{
			get { return MyBusy; }
			set { MyBusy = value; }
		}

		private void TSOnTick()
		{
			if( Grabbed )
			{
				// Skips a tick while the previous one is still inside OnMove.
				if (Busy)
				{
					return;
				}
				Busy = true;
				try
				{
				// relx and rely are last minus current, so the negated values sent to OnMove are
				// the movement since the previous tick; last Y 200 and current Y 212 give (0, 12).
				int relx = LastPoint.X - HCBaseForm.MousePosition.X;
				int rely = LastPoint.Y - HCBaseForm.MousePosition.Y;

				Rendering = false;

				if (Width > Height)
				{
					if (rely != 0 && OnMove != null)
					{
						OnMove(new HCPoint(0, -rely));
					}
				}
				else if (relx != 0 && OnMove != null)
				{
					OnMove(new HCPoint(-relx, 0));
				}

				}
				finally
				{
				Rendering = true;
				// Updated even when a handler throws, so the next tick measures only new movement.
				LastPoint = HCBaseForm.MousePosition;
				Busy = false;
				}
			}
		}

		public Split()
		{
			IsSolid = true;
		}

		public override void OnMouseDown(HCMouseEvent e)
		{
			Grabbed = true;
			Invalidate(new HCRectangle(0, 0, Width, Height));
			LastPoint = HCBaseForm.MousePosition;

			// Created on press and disposed on release, so ticks run only while dragging.
			if (MyTimer == null)
			{
				MyTimer = new HCSafeTimer(new VObject(OnTick), 100, 100);
			}

			base.OnMouseDown(e);
		}

		public override void OnMouseUp(HCMouseEvent e)
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}

			Grabbed = false;
			Invalidate(new HCRectangle(0, 0, Width, Height));
			if (OnComplete != null)
			{
				OnComplete();
			}
			base.OnMouseUp(e);
		}

		protected override void OnResize()
		{
			if (Width > Height)
			{
				Cursor = HCCursor.SizeNS;
			}
			else
			{
				Cursor = HCCursor.SizeWE;
			}
		}

		public override void OnRender(HCEvent e)
		{
			if (Grabbed)
			{
				e.Graphics.FillFlatRectangle(ArtColors.HighlightBrush, new HCRectangle(0, 0, Width - 1, Height - 1));
			}
		}

		#region Variables

		private bool Grabbed;

		private HCSafeTimer MyTimer;
		private bool MyBusy;

		#endregion
	}
}
