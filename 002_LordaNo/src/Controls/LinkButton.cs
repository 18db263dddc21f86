/*
 * Draws a bold white text label that is underlined on hover and opens its Url in the web browser
 * when the mouse button is released. The label text is refreshed when the language setting
 * changes, and Help becomes a tooltip when it is not empty.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using System;
namespace LordaNo.Controls
{
	public class LinkButton : HCControl
	{
		private string MyTextValue;
		private bool MyPressed;
		private bool MyOver;
		private LangText MyText;
		private LangText MyHelp;
		private string MyUrl;
		public string Url
		{
			get
			{
				return this.MyUrl;
			}
			set
			{
				this.MyUrl = value;
			}
		}
		public LangText Help
		{
			get
			{
				return this.MyHelp;
			}
			set
			{
				// An empty help text leaves any existing tooltip in place.
				if (value != this.MyHelp)
				{
					this.MyHelp = value;
					if (!this.MyHelp.IsEmpty)
					{
						base.Tip = new HCTooltip(value);
					}
				}
			}
		}
		public LangText Text
		{
			get
			{
				return this.MyText;
			}
			set
			{
				if ((string)value != this.MyTextValue)
				{
					this.MyText = value;
				}
			}
		}
		public override void OnMouseEnter()
		{
			this.MyOver = true;
			base.Invalidate();
		}
		public override void OnMouseLeave()
		{
			this.MyOver = false;
			base.Invalidate();
		}
		private void HippoSettings_OnLanguageChanged()
		{
			this.MyText.Refresh();
			base.Invalidate();
		}
		public override void OnMouseDown(HCMouseEvent e)
		{
			this.Pressed = true;
			base.Invalidate();
		}
		public override void OnMouseUp(HCMouseEvent e)
		{
			// Host rendering is suspended while the button repaints unpressed and the browser
			// opens, then resumed.
			HCForm hCForm = base.Controls.HostControl;
			if (hCForm != null)
			{
				hCForm.Rendering = false;
			}
			this.Pressed = false;
			base.Invalidate();
			// The Url string is parsed into a Uri at click time, so it needs to be an absolute
			// address then.
			Tools.OpenWebBrowser(new Uri(this.Url));
			if (hCForm != null)
			{
				hCForm.Rendering = true;
			}
		}
		private bool Pressed
		{
			get
			{
				return this.MyPressed;
			}
			set
			{
				this.MyPressed = value;
			}
		}
		public override void OnRender(HCEvent e)
		{
			if (!string.IsNullOrEmpty((string)this.Text))
			{
				Art.DrawBoldTextInCenterLeft(e.Graphics, (string)this.Text, Art.TextHeight, HCBrush.White, new HCRectangle(0, 0, base.Width, base.Height));
				if (this.MyOver)
				{
					// The underline sits on the last row of the measured text, which is vertically
					// centred like the label. For example, Height 30 and a text height of 16 give
					// y = 7 + 16 - 1 = 22.
					HCSize hCSize = Art.MeasureBoldTextBox(e.Graphics, (string)this.Text, Art.TextHeight, 2000);
					e.Graphics.DrawLineD(HCPen.White, 0.0, (double)((base.Height - hCSize.Height) / 2 + hCSize.Height - 1), (double)hCSize.Width, (double)((base.Height - hCSize.Height) / 2 + hCSize.Height - 1));
				}
			}
		}
		public LinkButton()
		{
			base.Selectable = false;
			base.Cursor = HCCursor.Hand;
			// Subscribed here so the label text is refreshed and repainted on each language
			// change.
			DrarevexSettings.OnLanguageChanged += new VEmpty(this.HippoSettings_OnLanguageChanged);
		}
	}
}
