/*
 * Edits a fixed-format twelve-letter key drawn as three boxes of four cells, with a blinking
 * highlight on the cell being edited. Keystrokes arrive through ProcessCmdKey, which handles
 * clipboard shortcuts, letters and caret movement. It updates Value and Position and raises
 * OnTextChanged for edits; Return on key-up raises OnSubmit. Each letter, Back press or caret move
 * restarts a 700 ms timer that toggles ShowHighlight and repaints, and OnRender draws from these
 * fields. A right-click shows a Cut, Copy and Paste menu whose items are shown or hidden based on
 * the current text and the clipboard.
 */
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using System;
using System.Threading;
using Keys = System.Windows.Forms.Keys;
namespace LordaNo.Controls
{
	internal class KInput : HCControl
	{
		private VObject MyOnTextChanged;
		public event VObject OnTextChanged
		{
			add
			{
				VObject vObject = this.MyOnTextChanged;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = Interlocked.CompareExchange<VObject>(ref this.MyOnTextChanged, (VObject)System.Delegate.Combine(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
			remove
			{
				VObject vObject = this.MyOnTextChanged;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = Interlocked.CompareExchange<VObject>(ref this.MyOnTextChanged, (VObject)System.Delegate.Remove(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
		}
		private VObject MyOnSubmit;
		public event VObject OnSubmit
		{
			add
			{
				VObject vObject = this.MyOnSubmit;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = Interlocked.CompareExchange<VObject>(ref this.MyOnSubmit, (VObject)System.Delegate.Combine(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
			remove
			{
				VObject vObject = this.MyOnSubmit;
				VObject vObject2;
				do
				{
					vObject2 = vObject;
					vObject = Interlocked.CompareExchange<VObject>(ref this.MyOnSubmit, (VObject)System.Delegate.Remove(vObject2, value), vObject);
				}
				while ((object)vObject != (object)vObject2);
			}
		}
		/// <summary>
		/// Holds at most 12 uppercase letters with no dashes; the Text setter enforces this for
		/// pasted or assigned text.
		/// </summary>
		private string Value = string.Empty;
		/// <summary>
		/// Caret cell index, kept between 0 and 11, so the last cell is overwritten rather than
		/// passed.
		/// </summary>
		private int Position;
		/// <summary>
		/// Toggled by the blink timer and forced true after each edit, so the caret cell shows at
		/// once.
		/// </summary>
		private bool ShowHighlight = true;
		private HCSafeTimer MyTimer;
		private PopupMenu MyMenu = new PopupMenu();
		/// <summary>
		/// Ids are compared against the strings given to the menu items in the constructor; unknown
		/// or null ids do nothing.
		/// </summary>
		private void OnMenuPress(object Sender, string NewId)
		{
			if (NewId != null)
			{
				if (!(NewId == "Cut"))
				{
					if (!(NewId == "Copy"))
					{
						if (NewId == "Paste")
						{
							this.Paste();
						}
					}
					else
					{
						this.Copy();
					}
				}
				else
				{
					this.Cut();
				}
			}
		}
		protected override void OnGotFocus()
		{
			this.ResetTimer();
			this.ShowHighlight = true;
			base.Invalidate();
		}
		/// <summary>
		/// Disposing the old timer before creating a new one restarts the blink phase and leaves a
		/// single timer running.
		/// </summary>
		private void ResetTimer()
		{
			if (this.MyTimer != null)
			{
				this.MyTimer.Dispose();
				this.MyTimer = null;
			}
			this.MyTimer = new HCSafeTimer(new VObject(this.OnTick), 700, 700);
		}
		protected override void OnLostFocus()
		{
			if (this.MyTimer != null)
			{
				this.MyTimer.Dispose();
				this.MyTimer = null;
			}
			base.Invalidate();
		}
		public override void Dispose()
		{
			if (this.MyTimer != null)
			{
				this.MyTimer.Dispose();
				this.MyTimer = null;
			}
			base.Dispose();
		}
		/// <summary>
		/// Timer callbacks may run off the UI thread, so the toggle is marshalled with Invoke
		/// unless the control is disposed; any exception from the call is discarded.
		/// </summary>
		private void OnTick(object State)
		{
			try
			{
				if (base.InvokeRequired)
				{
					if (!base.IsDisposed)
					{
						base.Invoke(new VEmpty(this.TSTick));
					}
				}
				else
				{
					this.TSTick();
				}
			}
			catch
			{
			}
		}
		private void TSTick()
		{
			this.ShowHighlight = !this.ShowHighlight;
			base.Invalidate();
		}
		/// <summary>
		/// Replaces the whole key with the clipboard text, normalized by the Text setter, and then
		/// reports the change.
		/// </summary>
		private void Paste()
		{
			if (HCClipboard.ContainsText())
			{
				this.Text = HCClipboard.GetText();
				if ((object)this.MyOnTextChanged != null)
				{
					this.MyOnTextChanged(this);
				}
			}
		}
		/// <summary>
		/// Inserts a dash after every fourth character up to the eleventh. For example,
		/// ABCDEFGHIJKL becomes ABCD-EFGH-IJKL and ABCDE becomes ABCD-E; null or empty text is
		/// returned unchanged.
		/// </summary>
		private string GetKeyText()
		{
			if (string.IsNullOrEmpty(this.Text))
			{
				return this.Text;
			}
			string text = string.Empty;
			for (int i = 0; i < this.Text.Length; i++)
			{
				text = text + this.Text[i];
				if (i < 11 && (i + 1) % 4 == 0)
				{
					text += "-";
				}
			}
			return text;
		}
		private void Copy()
		{
			HCClipboard.SetText(this.GetKeyText());
		}
		/// <summary>
		/// Copies the dashed form, then empties the key through the setter, which also moves
		/// Position to 0.
		/// </summary>
		private void Cut()
		{
			HCClipboard.SetText(this.GetKeyText());
			this.Text = string.Empty;
		}
		public override bool ProcessCmdKey(ShortcutKey keyData)
		{
			// Works on a copy because Shift is removed from it further down.
			keyData = keyData.Duplicate();
			if (keyData == ShortcutKey.ControlV)
			{
				this.Paste();
			}
			else if (keyData == ShortcutKey.ControlC)
			{
				this.Copy();
			}
			else if (keyData == ShortcutKey.ControlX)
			{
				this.Cut();
			}
			// Any Control combination is consumed here, whether or not it matched a clipboard
			// shortcut, so it never reaches the letter switch.
			if (keyData.Contains(Keys.Control))
			{
				return true;
			}
			// Dropping Shift lets Shift plus a letter type that same letter; the Keys name
			// supplies an uppercase character.
			keyData.Remove(Keys.Shift);
			switch (keyData.GetFirstKey())
			{
			case Keys.A:
			case Keys.B:
			case Keys.C:
			case Keys.D:
			case Keys.E:
			case Keys.F:
			case Keys.G:
			case Keys.H:
			case Keys.I:
			case Keys.J:
			case Keys.K:
			case Keys.L:
			case Keys.M:
			case Keys.N:
			case Keys.O:
			case Keys.P:
			case Keys.Q:
			case Keys.R:
			case Keys.S:
			case Keys.T:
			case Keys.U:
			case Keys.V:
			case Keys.W:
			case Keys.X:
			case Keys.Y:
			case Keys.Z:
				this.AddLetter(keyData.GetFirstKey().ToString());
				if ((object)this.MyOnTextChanged != null)
				{
					this.MyOnTextChanged(this);
				}
				return true;
			case Keys.End:
				// End moves to the cell after the last letter, but not past cell 11; for example,
				// Value ABCDE puts Position at 5.
				if (this.Position < this.Value.Length && this.Position < 11)
				{
					this.Position = Math.Min(11, this.Value.Length);
					this.ShowHighlight = true;
					this.ResetTimer();
					base.Invalidate();
				}
				break;
			case Keys.Home:
				if (this.Position > 0)
				{
					this.Position = 0;
					this.ShowHighlight = true;
					this.ResetTimer();
					base.Invalidate();
				}
				break;
			case Keys.Left:
				if (this.Position > 0)
				{
					this.Position--;
					this.ShowHighlight = true;
					this.ResetTimer();
					base.Invalidate();
				}
				break;
			case Keys.Back:
				if (this.Position > 0)
				{
					// At the last cell of a full key, the caret sits on the twelfth letter, so
					// that letter is removed and the caret stays. Otherwise the letter before the
					// caret is removed and the caret moves left. Example: ABCDEFGHIJKL at 11
					// becomes ABCDEFGHIJK at 11, and a second Back gives ABCDEFGHIJ at 10.
					if (this.Position == 11 && this.Value.Length == 12)
					{
						this.Value = this.Value.Substring(0, this.Position);
					}
					else
					{
						this.Value = this.Value.Substring(0, this.Position - 1) + this.Value.Substring(this.Position);
						this.Position--;
					}
					this.ShowHighlight = true;
					this.ResetTimer();
					base.Invalidate();
					if ((object)this.MyOnTextChanged != null)
					{
						this.MyOnTextChanged(this);
					}
				}
				break;
			case Keys.Right:
				if (this.Position < this.Value.Length && this.Position < 11)
				{
					this.Position++;
					this.ShowHighlight = true;
					this.ResetTimer();
					base.Invalidate();
				}
				break;
			default:
				return false;
			}
			return true;
		}
		public override void OnKeyUp(HCKeyEvent e)
		{
			if (e.Key.IsReturn && (object)this.MyOnSubmit != null)
			{
				this.MyOnSubmit(this);
			}
			base.OnKeyUp(e);
		}
		public string Text
		{
			get
			{
				return this.Value;
			}
			set
			{
				if (value == null)
				{
					this.Value = string.Empty;
				}
				else
				{
					// Dashes are removed and surrounding spaces trimmed before truncating to 12,
					// so ABCD-EFGH-IJKL fits exactly.
					value = Tools.StringToUpper(value.Replace("-", string.Empty).Trim());
					if (value.Length > 12)
					{
						value = value.Substring(0, 12);
					}
					this.Value = value;
				}
				// Places the caret after the last letter, capped at 11 for a full key.
				this.Position = Math.Min(11, this.Value.Length);
				base.Invalidate();
			}
		}
		/// <summary>
		/// Overwrites the letter under the caret when a letter follows it; otherwise cuts the key
		/// at the caret and appends. Example with X: ABC at Position 1 becomes AXC, at Position 2
		/// becomes ABX, and at 3 becomes ABCX. At Position 11 the twelfth letter is replaced and
		/// the caret stays.
		/// </summary>
		private void AddLetter(string Letter)
		{
			if (this.Position < 12)
			{
				if (this.Position < this.Value.Length - 1)
				{
					this.Value = this.Value.Substring(0, this.Position) + Letter + this.Value.Substring(this.Position + 1);
				}
				else
				{
					this.Value = this.Value.Substring(0, this.Position) + Letter;
				}
				if (this.Position < 11)
				{
					this.Position++;
				}
				this.ShowHighlight = true;
				this.ResetTimer();
				base.Invalidate();
			}
		}
		public override void OnMouseDown(HCMouseEvent e)
		{
			Tools.WriteLine(e.Button);
			if (e.Button == MouseButtons.Right)
			{
				// Rendering is paused while focus changes and the popup opens, then resumed.
				base.Rendering = false;
				if (!base.Focused)
				{
					this.Focus();
					base.Invalidate();
				}
				this.UpdateMenu();
				base.Controls.HostControl.ShowPopup(this.MyMenu, this, new HCPoint(e.X, e.Y));
				base.Rendering = true;
			}
			else
			{
				this.Focus();
			}
		}
		/// <summary>
		/// Relies on the constructor's order, where index 0 is Cut, 1 is Copy and 2 is Paste. Cut
		/// and Copy show only when there is text, and Paste only when the clipboard holds text.
		/// </summary>
		private void UpdateMenu()
		{
			string text = this.Text;
			this.MyMenu[0].Visible = !string.IsNullOrEmpty(text);
			this.MyMenu[1].Visible = !string.IsNullOrEmpty(text);
			bool flag = HCClipboard.ContainsText();
			this.MyMenu[2].Visible = flag;
		}
		public override void OnRender(HCEvent e)
		{
			e.Graphics.RoughDrawing();
			// The gap between boxes is three quarters of the height, and each box gets a third of
			// the remaining width. Example: Width 300 and Height 40 give a gap of 30, boxes 80
			// wide, and cells of (80-11)/4 = 17 pixels.
			int num = (int)((double)base.Height * 0.75);
			int num2 = 0;
			int num3 = (base.Width - num - num) / 3;
			// Index of the box holding the caret, which gets a highlighted frame while focused.
			int num4 = this.Position / 4;
			int num5 = 0;
			for (int i = 0; i < 3; i++)
			{
				HCRectangle hCRectangle = new HCRectangle(i * (num3 + num), 0, num3, base.Height);
				if (base.Focused && i == num4)
				{
					e.Graphics.FillRectangle(ArtColors.HighlightBrush, hCRectangle);
					e.Graphics.FillRectangleD(ArtColors.InputBrush, hCRectangle.Left + 2.0, hCRectangle.Top + 2.0, hCRectangle.Width - 4.0, hCRectangle.Height - 4.0);
				}
				else
				{
					e.Graphics.FillRectangleD(ArtColors.InputBrush, hCRectangle.Left + 2.0, hCRectangle.Top + 2.0, hCRectangle.Width - 4.0, hCRectangle.Height - 4.0);
				}
				// A short bar in the gap after each of the first two boxes draws the dash between
				// groups.
				if (i < 2)
				{
					if (!base.Enabled)
					{
						e.Graphics.FillRectangleD(ArtColors.ShadowBrush, hCRectangle.Right + (double)(num / 4), hCRectangle.Top + hCRectangle.Height / 2.0 - 2.0, (double)(num / 2), 4.0);
					}
					else
					{
						e.Graphics.FillRectangleD(HCBrush.White, hCRectangle.Right + (double)(num / 4), hCRectangle.Top + hCRectangle.Height / 2.0 - 2.0, (double)(num / 2), 4.0);
					}
				}
				Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, new HCRectangle(hCRectangle.Left + 2, hCRectangle.Top + 2, hCRectangle.Width - 4, hCRectangle.Height - 4));
				HCRectangle hCRectangle2 = new HCRectangle(hCRectangle.Left + 5, hCRectangle.Top + 5, hCRectangle.Width - 11, hCRectangle.Height - 11);
				num2 = (int)(hCRectangle2.Width / 4.0);
				e.Graphics.Smooth();
				for (int j = 0; j < 4; j++)
				{
					// Cell index across the whole key, compared with Position and Value.Length.
					num5 = i * 4 + j;
					HCRectangle hCRectangle3 = new HCRectangle(hCRectangle2.X + j * num2, hCRectangle2.Y, num2, hCRectangle2.Height);
					// The caret cell is filled only in the blink phase where ShowHighlight is
					// true; cells past the end of Value draw no letter.
					if (base.Focused && num5 == this.Position && this.ShowHighlight)
					{
						e.Graphics.FillRectangle(ArtColors.HighlightBrush, hCRectangle3);
						if (num5 < this.Value.Length)
						{
							Art.DrawBoldTextInCenter(e.Graphics, this.Value[num5].ToString(), (double)(hCRectangle3.Height * 0.9f), ArtColors.HighlightTextBrush, hCRectangle3);
						}
					}
					else if (num5 < this.Value.Length)
					{
						if (base.Enabled)
						{
							Art.DrawBoldTextInCenter(e.Graphics, this.Value[num5].ToString(), (double)(hCRectangle3.Height * 0.9f), ArtColors.InputTextBrush, hCRectangle3);
						}
						else
						{
							Art.DrawBoldTextInCenter(e.Graphics, this.Value[num5].ToString(), (double)(hCRectangle3.Height * 0.9f), ArtColors.CurrentGUI.GetBrush(128), hCRectangle3);
						}
					}
				}
			}
			e.Graphics.Smooth();
		}
		public KInput()
		{
			base.Selectable = true;
			base.Cursor = HCCursor.IBeam;
			this.MyMenu.AddItem(new HCMenuItem("~Cut", "Cut", ImageManager.Get("Cut"), new VObjectString(this.OnMenuPress), new ShortcutKey(new Keys[]
			{
				Keys.Control,
				Keys.X
			})));
			this.MyMenu.AddItem(new HCMenuItem("~Copy", "Copy", ImageManager.Get("Copy"), new VObjectString(this.OnMenuPress), new ShortcutKey(new Keys[]
			{
				Keys.Control,
				Keys.C
			})));
			this.MyMenu.AddItem(new HCMenuItem("~Paste", "Paste", ImageManager.Get("Paste"), new VObjectString(this.OnMenuPress), new ShortcutKey(new Keys[]
			{
				Keys.Control,
				Keys.V
			})));
		}
	}
}
