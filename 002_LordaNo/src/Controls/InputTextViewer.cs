/*
 * Hosts an HCTextBox configured from an InputText model and adds placeholder behaviour, font
 * zooming and re-raised focus, blur and key events. The constructor copies the model's options
 * into the box, shows either the stored content or the placeholder, and hooks the box's focus and
 * key events to private handlers. Those handlers swap placeholder text in and out, then forward
 * the event with this viewer as sender. Size and font zoom are pushed to the box as they change.
 */
using LordaNo.Animation;
using LordaNo.CustomValues;
using PeldeLia;
using System;
namespace LordaNo.Controls
{
	public class InputTextViewer : HCControl
	{
		private VObject MyOnFocus;
		public event VObject OnFocus
		{
			// Each of the three events uses the same compare-and-swap loop, retrying until no
			// other thread replaced the delegate between the read and the write.
			add
			{
				VObject vObject = this.MyOnFocus;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = System.Threading.Interlocked.CompareExchange<VObject>(ref this.MyOnFocus, (VObject)System.Delegate.Combine(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
			remove
			{
				VObject vObject = this.MyOnFocus;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = System.Threading.Interlocked.CompareExchange<VObject>(ref this.MyOnFocus, (VObject)System.Delegate.Remove(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
		}
		private VObject MyOnBlur;
		public event VObject OnBlur
		{
			add
			{
				VObject vObject = this.MyOnBlur;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = System.Threading.Interlocked.CompareExchange<VObject>(ref this.MyOnBlur, (VObject)System.Delegate.Combine(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
			remove
			{
				VObject vObject = this.MyOnBlur;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = System.Threading.Interlocked.CompareExchange<VObject>(ref this.MyOnBlur, (VObject)System.Delegate.Remove(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
		}
		private VObjectInt MyOnKeyPressed;
		public event VObjectInt OnKeyPressed
		{
			add
			{
				VObjectInt vObjectInt = this.MyOnKeyPressed;
				VObjectInt vObjectInt2;
				do
				{
					vObjectInt2 = vObjectInt;
					vObjectInt = System.Threading.Interlocked.CompareExchange<VObjectInt>(ref this.MyOnKeyPressed, (VObjectInt)System.Delegate.Combine(vObjectInt2, value), vObjectInt);
				}
				while ((object)vObjectInt != (object)vObjectInt2);
			}
			remove
			{
				VObjectInt vObjectInt = this.MyOnKeyPressed;
				VObjectInt vObjectInt2;
				do
				{
					vObjectInt2 = vObjectInt;
					vObjectInt = System.Threading.Interlocked.CompareExchange<VObjectInt>(ref this.MyOnKeyPressed, (VObjectInt)System.Delegate.Remove(vObjectInt2, value), vObjectInt);
				}
				while ((object)vObjectInt != (object)vObjectInt2);
			}
		}
		/// <summary>
		/// Set only when the model had no initial content; otherwise focus changes never show a
		/// placeholder.
		/// </summary>
		private string MyPlaceHolder;
		private InputText MyInputText;
		/// <summary>
		/// Unzoomed font size taken from the model; ZoomY multiplies it.
		/// </summary>
		private double FontSize = 12.0;
		/// <summary>
		/// Copied from the model's ScaleFontSize; when false, ZoomY is held at 1.0.
		/// </summary>
		private bool CanScale = true;
		private HCTextBox MyTextBox = new HCTextBox();
		public InputText InputText
		{
			get
			{
				return this.MyInputText;
			}
		}
		private void MyTextBox_OnKeyPressed(object Sender, int KeyValue)
		{
			if ((object)this.MyOnKeyPressed != null)
			{
				this.MyOnKeyPressed(this, KeyValue);
			}
		}
		/// <summary>
		/// If the user left the box empty, the placeholder comes back with password masking off so
		/// it stays readable, and then OnBlur fires.
		/// </summary>
		private void MyTextBox_LostFocus(object Sender)
		{
			if (!string.IsNullOrEmpty(this.MyPlaceHolder) && this.MyTextBox.Text == string.Empty)
			{
				this.MyTextBox.Password = false;
				this.MyTextBox.Text = this.MyPlaceHolder;
			}
			if ((object)this.MyOnBlur != null)
			{
				this.MyOnBlur(this);
			}
		}
		private void MyTextBox_GotFocus(object Sender)
		{
			// When the box shows the placeholder, the text is cleared and the model's Password
			// masking is restored before typing starts. Only the text is compared, so user text
			// that equals the placeholder is also cleared.
			if (!string.IsNullOrEmpty(this.MyPlaceHolder) && this.MyTextBox.Text == this.MyPlaceHolder)
			{
				this.MyTextBox.Text = string.Empty;
				this.MyTextBox.Password = this.MyInputText.Password;
			}
			if ((object)this.MyOnFocus != null)
			{
				this.MyOnFocus(this);
			}
		}
		public void InputFocus()
		{
			this.MyTextBox.Focus();
		}
		private WebFont MyFont = new WebFont(string.Empty, FontBase.Normal);
		public WebFont WebFont
		{
			get
			{
				return this.MyFont;
			}
			set
			{
				this.MyFont = value;
			}
		}
		private HCColor MyBorderColor = HCColors.DarkGray;
		public HCColor BorderColor
		{
			get
			{
				return this.MyBorderColor;
			}
			set
			{
				this.MyBorderColor = value;
			}
		}
		private double MyZoomY = 1.0;
		public double ZoomY
		{
			get
			{
				return this.MyZoomY;
			}
			set
			{
				if (this.CanScale)
				{
					this.MyZoomY = value;
				}
				else
				{
					this.MyZoomY = 1.0;
				}
				// Example: FontSize 12 with a zoom of 1.5 gives the box a font size of 18; with
				// scaling off, the box stays at 12.
				this.MyTextBox.FontSize = (double)((float)(this.FontSize * this.MyZoomY));
			}
		}
		private string MyScriptId;
		public string ScriptId
		{
			get
			{
				return this.MyScriptId;
			}
			set
			{
				this.MyScriptId = value;
			}
		}
		public string Content
		{
			get
			{
				// This reads the box directly, so while the placeholder is displayed it returns
				// the placeholder text.
				return this.MyTextBox.Text;
			}
			set
			{
				if (this.MyTextBox.Text != value)
				{
					this.MyTextBox.Text = value;
				}
			}
		}
		protected override void OnResize()
		{
			// Zero or negative sizes during layout are not passed on to the box.
			if (this.Width > 0 && this.Height > 0)
			{
				this.MyTextBox.Size = this.Size;
			}
		}
		public InputTextViewer(InputText NewInputText)
		{
			this.MyInputText = NewInputText;
			this.CanScale = NewInputText.ScaleFontSize;
			this.MyTextBox.AllowClear = true;
			this.MyTextBox.Multiline = NewInputText.Multiline;
			this.MyTextBox.ReadOnly = NewInputText.ReadOnly;
			this.MyTextBox.Password = NewInputText.Password;
			// Empty content shows the placeholder instead. Masking stays on only when there is no
			// placeholder, so placeholder text is never shown as dots.
			if (string.IsNullOrEmpty(NewInputText.GetContent()))
			{
				this.MyPlaceHolder = NewInputText.PlaceHolder;
				this.MyTextBox.Password = NewInputText.Password && string.IsNullOrEmpty(NewInputText.PlaceHolder);
				this.MyTextBox.Text = NewInputText.PlaceHolder;
			}
			else
			{
				this.MyTextBox.Password = NewInputText.Password;
				this.MyTextBox.Text = NewInputText.GetContent();
			}
			base.Controls.Add(this.MyTextBox);
			// Custom colours and the hover and focus styles apply only when native styling is off;
			// otherwise the box keeps its own look.
			if (!NewInputText.UseNativeStyle)
			{
				this.MyTextBox.Customize(NewInputText.BackColor, NewInputText.FontColor, NewInputText.BorderType, NewInputText.BorderColor, NewInputText.BorderWidth);
				if (NewInputText.UseMouseOver)
				{
					this.MyTextBox.CustomizeOver(NewInputText.BackOverColor, NewInputText.FontOverColor, NewInputText.BorderOverColor);
				}
				if (NewInputText.UseFocus)
				{
					this.MyTextBox.CustomizeFocus(NewInputText.BackFocusColor, NewInputText.FontFocusColor, NewInputText.BorderFocusColor);
				}
			}
			this.MyTextBox.FontName = NewInputText.Font.GetFontName();
			this.MyTextBox.FontSize = (double)NewInputText.Font.FontSize;
			this.FontSize = NewInputText.Font.FontSize;
			this.MyTextBox.GotFocus += new VObject(this.MyTextBox_GotFocus);
			this.MyTextBox.LostFocus += new VObject(this.MyTextBox_LostFocus);
			this.MyTextBox.OnKeyPressed += new VObjectInt(this.MyTextBox_OnKeyPressed);
			// A MaxLength of zero or less leaves the box's own limit unchanged.
			if (NewInputText.MaxLength > 0)
			{
				this.MyTextBox.MaxLength = NewInputText.MaxLength;
			}
		}
	}
}
