/*
 * A number editor with a name label, a text box and an UpDownButton, bounded by the public Min and
 * Max fields. By default these allow 0 through Int32.MaxValue. The Value getter uses the same
 * text-driven clamping and one-second delayed clamp as the degree editor, but here the timer
 * raises no OnChanged. Stepping by button or by up/down input from the text box adds the step to
 * MyValue and clamps it. If the text changes, it is rewritten fully selected and OnChanged is
 * raised.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

using System;
using System.Threading;

using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class PropertyDouble : HCControl, IPropertyInput
	{
		private VObject OnChangedEvent;

		private double MyValue = 0;
		/// <summary>
		/// These are plain fields, so changing them does not re-clamp existing text until Value is
		/// next read.
		/// </summary>
		public int Min = 0;
		public int Max = Int32.MaxValue;

		private HCSafeTimer MyTimer = null;

		private PropertyName MyName = new PropertyName();
		private HCTextBox MyTextBox = new HCTextBox();
		private UpDownButton MyMore = new UpDownButton();

		public PropertyDouble()
		{

			Controls.Add(MyName);
			Controls.Add(MyTextBox);
			Controls.Add(MyMore);


			MyTextBox.OnUpDown += MyTextBox_OnUpDown;

			MyMore.Click += MyMore_Click;

			MyTextBox.Text = "0";
			Height = Art.PropertyMediumHeight;
			MyTextBox.Height = Height - 2;

			MyTextBox.TextChanged += MyTextBox_TextChanged;
			MyTextBox.LostFocus += MyTextBox_LostFocus;
			MyTextBox.GotFocus += MyTextBox_GotFocus;

			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
			Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
		}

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
		/// <summary>
		/// Up/down input from the text box goes through the same step code as the button.
		/// </summary>
		private void MyTextBox_OnUpDown(object Value1, int Value2)
		{
			MyMore_Click(Value1, Value2);
		}

		private void MyTextBox_GotFocus(object Value)
		{
			MyMore.ForceFocus = true;
		}

		/// <summary>
		/// The step applies to the stored value. For example, MyValue 3 with a step of -5 gives -2,
		/// which is clamped to 0. If the text already reads "0", nothing changes and no event is
		/// raised.
		/// </summary>
		private void MyMore_Click(object Value1, int Value2)
		{
			MyTextBox.Focus();
			double MyNewValue = MyValue + Value2;
			if (MyNewValue > Max)
				MyNewValue = Max;
			else if (MyNewValue < Min)
				MyNewValue = Min;

			// The whole text is selected after a step, so typing replaces it.
			if (DoubleToString(MyNewValue, MyTextBox.Text) != MyTextBox.Text)
			{
				MyValue = MyNewValue;
				MyTextBox.Text = DoubleToString(MyNewValue, MyTextBox.Text);
				MyTextBox.SelectionStart = 0;
				MyTextBox.SelectionLength = MyTextBox.Text.Length;
				if (OnChangedEvent != null)
					OnChangedEvent(this);
			}
        }

        public static string DoubleToString(double Value)
        {
            return Value.ToString();
        }

        /// <summary>
        /// If the text "3." reads as 3, this returns "3." instead of "3", so a decimal point the
        /// user just typed is not removed by a rewrite.
        /// </summary>
        public static string DoubleToString(double Value, string TextValue)
        {
			string Result = Value.ToString();
            if ((!string.IsNullOrEmpty(TextValue)) && (Result.IndexOf('.') == -1) && TextValue.EndsWith("."))
                Result += ".";
            return Result;
        }





        void Art_OnInterfaceSizeChanged()
		{
			Height = Art.PropertyMediumHeight;
			MyTextBox.Height = Height - 2;
		}

		protected override void OnEnabledChanged()
		{
			MyTextBox.Enabled = Enabled;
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
			MyTextBox.Focus();
			base.OnMouseDown(e);
		}

		private void HippoSettings_OnLanguageChanged()
		{
			MyName.Refresh();
			Invalidate();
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

		~PropertyDouble()
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
		}

		public override void Dispose()
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
			DrarevexSettings.OnLanguageChanged -= HippoSettings_OnLanguageChanged;
			Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
			base.Dispose();
		}

		/// <summary>
		/// ForceFocus is set while the text box has focus and cleared here.
		/// </summary>
		private void MyTextBox_LostFocus(object sender)
		{
			MyMore.ForceFocus = false;

			double OldValue = MyValue;
			// Value is read after focus is gone, so it clamps both bounds and may rewrite the text
			// before the comparison.
			MyValue = Value;
			if (MyValue != OldValue)
			{
				if (OnChangedEvent != null && (MyValue >= Min) && (MyValue <= Max))
					OnChangedEvent(this);
			}
		}

		private void MyTextBox_TextChanged(object sender)
		{
			if (Value != MyValue)
			{
				MyValue = Value;
				// The event is raised only while the text box is focused and the value is within
				// Min and Max. A value below Min waits for the timer or for loss of focus to clamp
				// it.
				if (OnChangedEvent != null && MyTextBox.Focused && (MyValue >= Min) && (MyValue <= Max))
					OnChangedEvent(this);
			}
		}

		public double Value
		{
			get
			{
				// Empty text returns the last stored value instead of parsing.
				if (string.IsNullOrEmpty(MyTextBox.Text))
					return MyValue;
				// Store
				double MyLocalValue = MyTextBox.Text.ToDouble();

				if (!MyTextBox.Focused)
				{
					if (MyLocalValue > Max)
						MyLocalValue = Max;
					else if (MyLocalValue < Min)
						MyLocalValue = Min;
				}
				else
				{
					if (MyLocalValue > Max)
						MyLocalValue = Max;
					if (MyTimer != null)
					{
						MyTimer.Dispose();
						MyTimer = null;
					}
					// Each focused read replaces the pending timer, so clamping happens one second
					// after the latest read.
					MyTimer = new HCSafeTimer(OnTick, 1000, 1000);
				}
				if (!MyTextBox.Focused)
				{
					if (DoubleToString(MyLocalValue, MyTextBox.Text) != MyTextBox.Text)
					{
						int Selected = MyTextBox.SelectionStart;
						int SelectionLength = MyTextBox.SelectionLength;
						MyTextBox.Text = DoubleToString(MyLocalValue, MyTextBox.Text);
						MyTextBox.SelectionStart = Selected;
						MyTextBox.SelectionLength = SelectionLength;
					}
				}
				return MyLocalValue;
			}
			set
			{
				if (MyValue != value)
				{
					MyValue = value;
					// Load
					MyTextBox.Text = DoubleToString(value, MyTextBox.Text);
				}
			}
		}


		private void OnTick(object State)
		{
			try
			{
				if (this.InvokeRequired)
					this.Invoke(new VEmpty(TSOnTick));
				else
					TSOnTick();
			}
			catch
			{
				if (MyTimer != null)
				{
					MyTimer.Dispose();
					MyTimer = null;
				}
			}
		}

		/// <summary>
		/// Unlike the degree editor, this tick only clamps and rewrites the text, keeping the
		/// selection, and raises no OnChanged itself.
		/// </summary>
		private void TSOnTick()
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
			if (this.IsDisposed)
				return;

			// Store
			double MyLocalValue = MyTextBox.Text.ToDouble();
			if (MyLocalValue > Max)
				MyLocalValue = Max;
			else if (MyLocalValue < Min)
				MyLocalValue = Min;
			if (DoubleToString(MyLocalValue, MyTextBox.Text) != MyTextBox.Text)
			{
				int Selected = MyTextBox.SelectionStart;
				int SelectionLength = MyTextBox.SelectionLength;
				MyTextBox.Text = DoubleToString(MyLocalValue, MyTextBox.Text);
				MyTextBox.SelectionStart = Selected;
				MyTextBox.SelectionLength = SelectionLength;
			}
		}

		protected override void OnResize()
		{
            MyName.Bounds = new HCRectangle(0, 0, 115, Height);
			// With Width 300 and Height 30, the text box spans x 115 to 273 and the step button
			// starts at x 274, 26 wide and 28 high.
			MyTextBox.Bounds = new HCRectangle(115, (Height - MyTextBox.Height) / 2, Width - 115 - Height + 3, MyTextBox.Height);
            MyMore.Bounds = new HCRectangle(Width - Height + 4, 1, Height - 4, Height - 2);
		}
	}
}
