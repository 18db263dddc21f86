/*
 * A property row that shows a name label, a value area and a "more" button, and asks a handler to
 * edit the value. Clicking the button, or releasing the mouse to the right of the 115-pixel label,
 * calls the OnEdit handler. OnChanged is raised only when OnEdit returns true. The stored Value is
 * never drawn; the value area shows only the image named by Icon, if set, over a hover or input
 * fill. The constructor subscribes to the language and interface-size notifications, and Dispose
 * must run to unsubscribe them.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

using System;
using System.Threading;
using System.Drawing;

using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	internal class PropertyCustom : HCControl, IPropertyInput
	{
		private VObject OnChangedEvent;
		private BoolObject OnEditEvent;

		private object MyValue = null;

		private bool MyOver = false;
		private string MyIcon;
		private HCButton MyMore = new HCButton();
		private PropertyName MyName = new PropertyName();


		public PropertyCustom()
		{
			Controls.Add(MyName);
			Controls.Add(MyMore);
			MyMore.Symbol = Symbols.More;
			MyMore.Arrangement = ButtonArrangements.Symbol;
			MyMore.Click += MyMore_Click;
			Height = Art.PropertyMediumHeight;

			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
			Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
		}

		public override void Dispose()
		{
			DrarevexSettings.OnLanguageChanged -= HippoSettings_OnLanguageChanged;
			Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
			base.Dispose();
		}






		/// <summary>
		/// The accessors combine the delegate inside a compare-exchange loop. If another thread
		/// replaced the field after it was read, CompareExchange returns that newer delegate, which
		/// differs from Previous, so the combine is retried on it.
		/// </summary>
		public event VObject OnChanged
		{
			add
			{
				VObject Previous;
				VObject Current = this.OnChangedEvent;

				do
				{
					Previous = Current;
					Current = Interlocked.CompareExchange<VObject>(ref OnChangedEvent, (VObject)Delegate.Combine(Previous, value), Current);
				}
				while (Current != Previous);
			}

			remove
			{
				VObject Previous;
				VObject Current = this.OnChangedEvent;

				do
				{
					Previous = Current;
					Current = Interlocked.CompareExchange<VObject>(ref OnChangedEvent, (VObject)Delegate.Remove(Previous, value), Current);
				}
				while (Current != Previous);
			}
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



		void Art_OnInterfaceSizeChanged()
		{
			Height = Art.PropertySmallHeight;
		}

		public LangText Help
		{
			get
            {
                return MyName.Help;
            }
			set
            {
                MyName.Help = value;
            }
		}

		public override void OnMouseDown(HCMouseEvent e)
		{
			MyMore.Focus();
			base.OnMouseDown(e);
		}

		public override void OnMouseUp(HCMouseEvent e)
		{
			// 115 is the label width set in OnResize, so a release anywhere over the value area or
			// the button counts. The Y test ignores releases dragged above or below the control.
			if (e.X > 115  && e.Y > 0 && e.Y < this.Height)
			{
				MyMore_Click(null);
			}
			base.OnMouseUp(e);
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

		private void HippoSettings_OnLanguageChanged()
		{
			MyName.Refresh();
			Invalidate();
		}

		public string Icon
		{
			get
			{
				return MyIcon;
			}
			set
			{
				MyIcon = value;
			}
		}
		public LangText Name
		{
			get
            {
                return MyName.Text;
            }
			set
            {
                MyName.Text = value;
            }
		}

		/// <summary>
		/// The argument is ignored, which is why OnMouseUp can pass null. With several OnEdit
		/// handlers attached, the delegate call returns only the last handler's result.
		/// </summary>
		private void MyMore_Click(object Value)
		{
			if (OnEditEvent != null)
			{
				bool IsChanged = OnEditEvent(this);

				if (IsChanged && (OnChangedEvent != null))
				{
					OnChangedEvent(this);
				}
			}
		}

		public object Value
		{
			get
            {
                return MyValue;
			}
			set
			{
				// Only the reference is compared and stored; setting Value neither redraws nor
				// raises OnChanged.
				if (MyValue != value)
				{
					MyValue = value;
				}
			}
		}

		protected override void OnResize()
		{
			MyName.Bounds = new HCRectangle(0, 0, 115, Height);
			MyMore.Bounds = new HCRectangle(Width - Height + 2, 1, Height - 2, Height - 2);
		}

		public override void OnRender(HCEvent e)
		{
			// The value area starts after the label and stops short of the button. With Width 300
			// and Height 30, it spans x 115 to 261 and the button starts at 272.
			HCRectangle Bounds = new HCRectangle(115, 0, Width - 124 - Height, Height - 1);
			if (MyOver)
				e.Graphics.FillFlatRectangle(ArtColors.OverBrush, Bounds);
			else
				e.Graphics.FillFlatRectangle(ArtColors.InputBrush, Bounds);

			if (!string.IsNullOrEmpty(Icon))
				Art.DrawImageInCentre(e.Graphics, ImageManager.Get(Icon), Bounds, 1);

			base.OnRender(e);
		}
	}
}
