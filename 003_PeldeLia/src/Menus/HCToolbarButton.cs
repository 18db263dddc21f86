using System;

using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace PeldeLia.Menus
{
	/// <summary>Used in the toolbar</summary>
	public class HCToolbarButton : HCControl
	{
		/// <summary>Creates a new instance of the object</summary>
		public HCToolbarButton()
		{
			// Selectable so the button can take focus and be pressed with Enter.
			Selectable = true;
			IsSolid = true;
			Cursor = HCCursor.Hand;
			// Language and icon style events run for the button's whole life; the text and tooltip
			// title follow them.
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
			ArtColors.OnToolbarIconsChanged += new VEmpty(ArtColors_OnToolbarIconsChanged);
		}

		VObject an;
		/// <summary>Called when the button is clicked</summary>
		public event VObject Click { add { an += value; } remove { an -= value; } }

		/// <summary>Shows or hides the toolbar button</summary>
		public bool Show
		{
			get { return MyShow; }
			set { MyShow = value; }
		}

		bool MyPro;
		/// <summary>True for pro editions toolbar buttons</summary>
		public bool Pro
		{
			get { return MyPro; }
			set { MyPro = value; }
		}

		/// <summary>Called when the toolbar icons have changed</summary>
		void ArtColors_OnToolbarIconsChanged()
		{
			if (Tip != null)
			{
				// In big text mode the label is drawn, so the tooltip drops its title to avoid
				// showing the name twice.
				if (ArtColors.ToolbarIcons == ToolbarIcons.IconsBigText)
				{ Tip.Title = default(LangText); }
				else
				{ Tip.Title = Text; }
			}
		}

		/// <summary>
		/// Null means a fixed button; layout tests for null, so an empty string hides the button
		/// without ever adding it to the options.
		/// </summary>
		string MyOptional;
		/// <summary>Gets or sets a value for the optional string</summary>
		public string Optional { get { return MyOptional; } set { MyOptional = value; } }

		bool MyShow = true;

		bool MyPressed;

		/// <summary>
		/// The latched state of a Hold button; setting it also sets the pressed look so it matches.
		/// </summary>
		bool MyHoldValue;
		/// <summary>True if pressed, should not be used to get the value for latching</summary>
		public bool HoldValue
		{
			get { return MyHoldValue; }
			set
			{
				if (MyHoldValue != value)
				{
					MyHoldValue = value;
					if (value == true)
					{
						MyPressed = true;
					}
					else
					{
						MyPressed = false;
					}
					Invalidate();
				}
			}
		}

		/// <summary>Called when the language changes</summary>
		void HippoSettings_OnLanguageChanged()
		{
			// Throws if Text or Help was never set, since both are refreshed without a check.
			MyText.Refresh();
			MyHelp.Refresh();
			Invalidate();
		}

		bool MyDrop;
		/// <summary>True if this is a drop down item</summary>
		public bool Drop { get { return MyDrop; } set { MyDrop = value; } }

		bool MyHighlight;
		/// <summary>Forces this to be highlighted</summary>
		public bool Highlight
		{
			get { return MyHighlight; }
			set
			{
				if (MyHighlight != value)
				{
					MyHighlight = value;
					Invalidate();
				}
			}
		}

		LangText MyText;
		/// <summary>Gets or sets a text value, it will be used as tooltip when only an image is shown</summary>
		public LangText Text
		{
			get { return MyText; }
			set
			{
				if (value != MyText)
				{
					MyText = value;
				}
			}
		}

		LangText MyHelp;
		/// <summary>Gets or sets help for the button, it will be shown as a tooltip</summary>
		public LangText Help
		{
			get { return MyHelp; }
			set
			{
				if (value != MyHelp)
				{
					MyHelp = value;
					// Tooltip is built only for non-empty help; with an empty Help the earlier
					// tooltip stays.
					if (!MyHelp.IsEmpty)
					{
						// Text is read now, so Text must be set before Help for the tooltip title
						// to show.
						if (ArtColors.ToolbarIcons == ToolbarIcons.IconsBigText)
						{ Tip = new HCTooltip(value); }
						else { Tip = new HCTooltip(Text, value); }
					}
				}
			}
		}

		string MyId;
		/// <summary>Gets or sets an Id for the control, so it easier to find it while coding</summary>
		public string Id { get { return MyId; } set { MyId = value; } }

		bool MyHold;
		/// <summary>Makes true the button stays in a down position, used for switches</summary>
		public bool Hold { get { return MyHold; } set { MyHold = value; } }

		HCImage MyImage;
		/// <summary>Gets or sets the optional image for the button</summary>
		public HCImage Image { get { return MyImage; } set { MyImage = value; } }

		bool MyOver;
		/// <summary>Called when the mouse moves over the control</summary>
		public override void OnMouseEnter()
		{
			if (Enabled)
			{ MyOver = true; Invalidate(); }
		}

		/// <summary>Called when the mouse moves away from the control</summary>
		public override void OnMouseLeave()
		{
			if (Enabled)
			{ MyOver = false; Invalidate(); }
		}

		protected override void OnGotFocus() { Invalidate(); }
		protected override void OnLostFocus() { Invalidate(); }

		/// <summary>Taken from Control</summary>
		public override void OnMouseDown(HCMouseEvent e)
		{
			if (Enabled && e.Button != MouseButtons.Right)
			{
				if (!Hold)
				{ Pressed = true; }
				else
				{
					// Toggles the backing field directly, so the HoldValue setter's redraw and
					// pressed update are skipped; Pressed is cleared on mouse up when released.
					MyHoldValue = !HoldValue;
					if (HoldValue) { Pressed = true; }
				}
				Invalidate();

				// Hold buttons fire on mouse down; other buttons fire on mouse up and only when it
				// lands inside the button.
				if (Hold && an != null) { an(this); }
			}
		}

		/// <summary>Taken from Control</summary>
		public override void OnMouseUp(HCMouseEvent e)
		{
			if (Enabled)
			{
				// A latched Hold button stays drawn pressed after the mouse is released.
				if (!Hold || !HoldValue)
				{ Pressed = false; }
				Invalidate();
				HCRectangle rClient = new HCRectangle(0, 0, Width, Height);
				if (rClient.Contains(e.Location))
				{
					if (e.Button == MouseButtons.Right)
					{
						if (Parent is HCToolbar)
						{ ((HCToolbar)Parent).ShowMenu(Bounds.Left + e.X, Bounds.Top + e.Y); }
					}
					else if (!Hold)
					{ if (an != null) { an(this); } }
				}
			}
		}

		/// <summary>Returns a value indicating if the button is Pressed</summary>
		bool Pressed { get { return MyPressed; } set { MyPressed = value; } }

		/// <summary>ENTER button behaves like a mouse down</summary>
		public override void OnKeyDown(HCKeyEvent e)
		{
			if (Enabled)
			{
				if (e.Key.IsReturn)
				{
					Pressed = true;
					Invalidate();
				}
			}
		}

		/// <summary>ENTER button behaves like a mouse up</summary>
		public override void OnKeyUp(HCKeyEvent e)
		{
			if (Enabled)
			{
				if (e.Key.IsReturn)
				{
					if (Hold) { HoldValue = !HoldValue; }
					Pressed = Hold && HoldValue;
					if (an != null) { an(this); }
					Invalidate();
				}
			}
		}

		/// <summary>Gets or sets a value indicating whether the control can respond to user interaction</summary>
		public bool Enabled
		{
			// Pro buttons read as disabled unless Keyboard.F5 is true, whatever the base value is.
			get { return base.Enabled && (!Pro || Keyboard.F5); }
			set { base.Enabled = value; }
		}

		/// <summary>Draws the button, its text, icon and the latch circle</summary>
		public override void OnRender(HCEvent e)
		{
			HCRectangle rClient = new HCRectangle(0, 0, Width, Height);
			HCRectangle rTextArea = new HCRectangle();
			HCRectangle rIconArea = new HCRectangle();

			if (ArtColors.ToolbarIcons == ToolbarIcons.IconsBigText)
			{
				rTextArea = new HCRectangle(rClient.Left, rClient.Bottom - (int)Art.TextHeight - 2,
					rClient.Width, (int)Art.TextHeight + 2);
				// Icon area is square, the height left above the text; for example height 60 with
				// TextHeight 14 gives a 44 pixel icon, centred across.
				int IconDimension = Tools.RoundDouble(rClient.Height - (int)Art.TextHeight - 2);
				rIconArea = new HCRectangle(rClient.Left + (rClient.Width - IconDimension) / 2,
					rClient.Top, IconDimension, IconDimension);
			}
			else { rIconArea = rClient; }

			if (Enabled)
			{
				if (Pressed || Highlight)
				{
					Art.DrawButton(e.Graphics, rClient, PushButtonState.Pressed);
				}
				else if (Focused)
				{
					Art.DrawButton(e.Graphics, rClient, PushButtonState.Focus);
				}
				else if (MyOver)
				{
					Art.DrawButton(e.Graphics, rClient, PushButtonState.ControlOver);
				}
			}

			if (ArtColors.ToolbarIcons == ToolbarIcons.IconsBigText)
			{
				if (!Text.IsEmpty)
				{
					Art.DrawEllipseTextInCenter(e.Graphics, (string)Text, Art.TextHeight * 0.8,
						ArtColors.GetControlTextBrush(MyOver, Focused, Pressed || Highlight,
							!Enabled), rTextArea);
				}
			}

			if (rIconArea.Width > 0)
			{
				if (Image != null)
				{
					// Image fills 80% of the icon area width plus one pixel, offset 10% from its
					// edges; for example 40 wide gives 33.
					int ImageSize = (int)System.Math.Round(rIconArea.Width * .8f + 1);
					if (Enabled)
					{
						e.Graphics.DrawImage(Image, new HCRectangle(
							(int)System.Math.Round(rIconArea.Left + .1f * rIconArea.Width),
							(int)System.Math.Round(rIconArea.Top + .1f * rIconArea.Height),
							ImageSize, ImageSize));
					}
					else
					{
						Art.DrawImageDisabled(e.Graphics, Image, new HCRectangle(
							(int)System.Math.Round(rIconArea.Left + .1f * rIconArea.Width),
							(int)System.Math.Round(rIconArea.Top + .1f * rIconArea.Height),
							ImageSize, ImageSize));
					}
				}
				else if (Drop)
				{
					int W = System.Math.Min(rClient.Width, rClient.Height);
					HCRectangle rArrow = new HCRectangle(
						rClient.Left + (rClient.Width - W) / 2,
						rClient.Top + (rClient.Height - W) / 2,
						W, W);
					// The arrow points away from the toolbar edge: Right on a left toolbar, Left
					// on a right one, down on top and up on bottom.
					Symbols Simb = Symbols.Right;
						switch (Art.ToolbarPosition)
						{
							case "Right": Simb = Symbols.Left; break;
							case "Top": Simb = Symbols.Bottom; break;
							case "Bottom": Simb = Symbols.Top; break;
						}
					e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver, Focused, Pressed || Highlight,
						!Enabled),
						ArtSymbols.Get(Simb, rArrow));
				}
			}

			if (Hold && MyPressed)
			{
				// Tick badge is 35% of the shorter side, with its shadow drawn two pixels lower
				// and to the right.
				int IDim = (int)System.Math.Min(Width * 0.35f, Height * 0.35f);
				HCRectangle rCircle = new HCRectangle(2, 2, IDim, IDim);
				HCRectangle rShadow = new HCRectangle(4, 4, IDim, IDim);
				e.Graphics.FillEllipse(ArtColors.ShadowBrush, rShadow);
				e.Graphics.FillEllipse(IconColors.GreenBrush, rCircle);

				int tHalf = (int)((float)IDim * 0.21f);
				HCPath flTick = ArtSymbols.Get(Symbols.RoundTick,
					new HCRectangleD(rCircle.Left + tHalf, rCircle.Top + tHalf + tHalf / 2,
						rCircle.Width - tHalf - tHalf, rCircle.Height - tHalf - tHalf)); e.Graphics.FillPath(HCBrush.White, flTick);
			}
		}

		public override string ToString()
		{
			return "[HCToolbarButton " + (string)Help + "]";
		}
	}
}
