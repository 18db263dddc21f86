/*
 * A degree editor with a name label, a text box and a DegreeBox dial, limited to 0 through 360.
 * The text box holds the live value, and the Value getter parses it on every read. When the box is
 * unfocused, the getter clamps both bounds and rewrites the text. While it is focused, the getter
 * caps only the upper bound and restarts a one-second timer. On the UI thread, that timer clamps
 * the text, updates the dial and raises OnChanged. Dial changes are copied into the text only
 * while the text box is not focused. MyValue keeps the last value seen, so handlers can tell
 * whether anything changed.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

using System;
using System.Threading;

using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.CustomValues;

namespace LordaNo.Controls
{
	public class PropertyDegrees : HCControl, IPropertyInput
	{
		private VObject OnChangedEvent;

		private HCSafeTimer MyTimer = null;

		private double MyValue = 0.0;

		private PropertyName MyName = new PropertyName();
		private DegreeBox MyDial = new DegreeBox();
		private HCTextBox MyTextBox = new HCTextBox();

		public PropertyDegrees()
		{

			Controls.Add(MyName);
			Controls.Add(MyTextBox);
			Controls.Add(MyDial);

			MyTextBox.Text = "0°";
			MyTextBox.TextChanged += MyTextBox_TextChanged;
			MyTextBox.LostFocus += MyTextBox_LostFocus;

			MyDial.OnChanged += MySlider_OnChanged;
			Height = Art.PropertyMediumHeight;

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
		/// Once focus has gone, reading Value clamps both bounds and may rewrite the text. Each
		/// cast reads the getter again.
		/// </summary>
		private void MyTextBox_LostFocus(object sender)
		{
			if ((double)Value != MyValue)
			{
				MyValue = (double)Value;
				MyDial.Value = new Degrees((double)Value);
				// The event is raised when the value is in range, including a value clamped on
				// loss of focus.
				if (OnChangedEvent != null && (MyValue >= Min) && (MyValue <= Max))
					OnChangedEvent(this);
			}
		}

		/// <summary>
		/// The setter stores MyValue before setting the text, so the TextChanged it causes finds no
		/// difference and raises nothing. While typing, each change reads Value, which restarts the
		/// one-second timer. A value below 0 is therefore held back until the timer clamps it.
		/// </summary>
		private void MyTextBox_TextChanged(object sender)
		{
			if ((double)Value != MyValue)
			{
				MyValue = (double)Value;
				MyDial.Value = new Degrees((double)Value);
				if (OnChangedEvent != null && MyTextBox.Focused && (MyValue >= Min) && (MyValue <= Max))
					OnChangedEvent(this);
			}
		}

		~PropertyDegrees()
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
		/// The timer calls this off the UI thread, so the work is marshalled with Invoke. Any
		/// exception, such as one raised after the control is gone, disposes the timer so it stops
		/// firing.
		/// </summary>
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
		/// The timer is disposed at once, which makes each timer fire once even though it was built
		/// with a repeat interval.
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
			// Comparing the formatted text with the current text avoids rewriting text that is
			// already in its canonical form. A rewrite could move the caret, so the selection is
			// saved and restored around it.
			if (DoubleToString(MyLocalValue, MyTextBox.Text) != MyTextBox.Text)
			{
				int Selected = MyTextBox.SelectionStart;
				int SelectionLength = MyTextBox.SelectionLength;
				MyTextBox.Text = DoubleToString(MyLocalValue, MyTextBox.Text);
				MyTextBox.SelectionStart = Selected;
				MyTextBox.SelectionLength = SelectionLength;
				MyDial.Value = new Degrees(MyLocalValue);
				if (OnChangedEvent != null)
					OnChangedEvent(this);
			}
		}


		void Art_OnInterfaceSizeChanged()
		{
			Height = Art.PropertyMediumHeight;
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
			MyDial.Focus();
			base.OnMouseDown(e);
		}


		public int Min
		{
			get
            {
                return 0;
            }
		}
		public int Max
		{
			get
            {
                return 360;
            }
		}

		/// <summary>
		/// While the user is typing, the dial must not overwrite the text box, so its change is
		/// dropped here.
		/// </summary>
		private void MySlider_OnChanged(object Value)
		{
			if (!MyTextBox.Focused)
			{
				MyTextBox.Text = MyDial.Value.ToString();
				if (OnChangedEvent != null)
					OnChangedEvent(this);
			}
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

		public Degrees Value
		{
			get
			{
				// Empty text returns the last stored value instead of parsing.
				if (string.IsNullOrEmpty(MyTextBox.Text))
					return new Degrees(MyValue);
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
					// A new timer replaces any pending one, so the delayed clamp counts from the
					// latest read.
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
						MyDial.Value = new Degrees(MyLocalValue);
					}
				}
				return new Degrees(MyLocalValue);
			}
			set
			{
				// Setting the value updates the dial and the text but raises no OnChanged.
				if (MyValue != (double)value)
				{
					MyValue = (double)value;
					MyDial.Value = value;
					// Load
					MyTextBox.Text = DoubleToString((double)value, MyTextBox.Text);
				}
			}
		}

		/// <summary>
		/// With a period as decimal separator, 45 formats as "45.00", then "45°", and 12.5 formats
		/// as "12.50°".
		/// </summary>
		public static string DoubleToString(double Value)
		{
			string Result = string.Format("{0:0.00}", Value);
			if (Result.EndsWith(".00"))
				Result = Result.Substring(0, Result.Length - 3);
			return Result + "°";
		}

		/// <summary>
		/// A '.' is appended only when the formatted number contains no period and the existing
		/// text ends with one. Otherwise a ".00" ending is trimmed as in the single-argument form.
		/// </summary>
		public static string DoubleToString(double Value, string TextValue)
		{
			string Result = string.Format("{0:0.00}", Value);
			if ((!string.IsNullOrEmpty(TextValue)) && (Result.IndexOf('.') == -1) && TextValue.EndsWith("."))
				Result += ".";
			else if (Result.EndsWith(".00"))
				Result = Result.Substring(0, Result.Length - 3);
			return Result + "°";
		}

		protected override void OnResize()
		{
			MyName.Bounds = new HCRectangle(0, 0, 115, Height);
			// With Width 300 and Height 30, the text box sits at x 115 and is 87 wide. The dial
			// starts at x 212 (115 + 87 + 10) and is 30 square.
			int TextWidth = (Width - 115) / 2 - 5;
			MyTextBox.Bounds = new HCRectangle(115, (int)(Height * 0.1), TextWidth, (int)(Height * 0.8));
			TextWidth += (int)(Height * 0.35);
			MyDial.Bounds = new HCRectangle(115 + TextWidth, (Height - MyDial.Height) / 2, Height, Height);
		}
	}
}
