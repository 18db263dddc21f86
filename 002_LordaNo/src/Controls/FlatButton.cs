using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	/// <summary>
	/// A custom control showing a flat looking button.
	/// </summary>
	public class FlatButton : HCControl
	{
		// ** Constructor
		public FlatButton()
		{
			// The cursor is "hand".
			Cursor = HCCursor.Hand;
			// We want to be informed about language changes, so we can update the text.
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
		}

		public override void Dispose()
		{
			DrarevexSettings.OnLanguageChanged -= HippoSettings_OnLanguageChanged;
			base.Dispose();
		}
		
		// ** Events

		// -> Button has been clicked.
		public event VObject Click;
		// -> Button has been dragged.
		public event VObject Drag;
		
		// -> Mouse has entered the control area.
		public override void OnMouseEnter()
		{
			MyOver = true;
			Invalidate();
		}
		
		// -> Mouse has left the control area.
		public override void OnMouseLeave()
		{
			MyOver = false;
			Invalidate();
		}

		// ** Private
		
		// -> Language settings have been changed.
		private void HippoSettings_OnLanguageChanged()
		{
			// Refresh the text and queue a new rendering of this control.
			MyText.Refresh();
			Invalidate();
		}
		
		// ** Public

		/// <summary>
		/// Gets or sets the help text for this button.
		/// </summary>
		public LangText Help
		{
			get { return MyHelp; }
			set
			{
				// -> Set help if it was changed.
				if (value != MyHelp)
				{
					MyHelp = value;
					// Clearing help to an empty text keeps any tooltip set before.
					if (!MyHelp.IsEmpty) Tip = new HCTooltip(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the text of this button control.
		/// </summary>
		public LangText Text
		{
			get	{ return MyText; }
			set
			{
				// -> Check if we have to update anything.
				if ((String)value != MyTextValue) MyText = value;
			}
		}

		/// <summary>
		/// Gets or sets the identifier for this control. This has no special meaning.
		/// </summary>
		public string Id
		{
			get { return MyId; }
			set { MyId = value; }
		}

		/// <summary>
		/// Gets or sets the sub text for this control.
		/// </summary>
		public string SubText
		{
			get { return MySubText; }
			set { MySubText = value; }
		}

		/// <summary>
		/// Gets or sets a symbol that can be displayed in this button.
		/// </summary>
		public Symbols Symbol
		{
			get { return MySymbol; }
			set { MySymbol = value; }
		}
		
		/// <summary>
		/// Gets or sets the arrangement of this control. This is usually a property set from custom code.
		/// </summary>
		public ButtonArrangements Arrangement
		{
			get { return MyArrangement; }
			set { MyArrangement = value; }
		}
		
		// -> Mouse has been pressed down.
		public override void OnMouseDown(HCMouseEvent e)
		{
			// Rendering is switched off while press state changes and switched back on at the end,
			// so focusing the parent and invalidating do not draw partway.
			Rendering = false;
			// -> Focus on parent first.
			if (Parent!=null) Parent.Focus();
			Pressed = true;
			GrabPoint = new HCPoint(e.X,e.Y);
			Invalidate();
			Rendering = true;
		}
		
		// -> Mouse has been moved.
		public override void OnMouseMove(HCMouseEvent e)
		{
			// Drag only starts once the pointer has moved more than 4 pixels on both axes; a move
			// along just one axis never starts a drag.
			if (Pressed)
			{
				// -> We are allowed to drag according to the specified rules.
				if (e.X < GrabPoint.X - 4 || e.X > GrabPoint.X + 4)
					if (e.Y < GrabPoint.Y - 4 || e.Y > GrabPoint.Y + 4)
					{
						// Pressed is cleared only when a handler exists, so without one the button
						// still clicks on release.
						if (Drag!=null)
						{
							Pressed = false;
							Drag(this);
						}
					}
			}
		}
		
		// -> Mouse has been pressed up.
		public override void OnMouseUp(HCMouseEvent e)
		{
			// Rendering on the host form is turned off before the click handler runs and turned
			// back on at the end.
			HCForm f = Controls.HostControl;
			if (f != null) f.Rendering = false;
			bool wasPressed = Pressed;
			Pressed = false;
			Invalidate();
			// The click fires on mouse up only while still pressed, so not after a drag; a release
			// outside the button still clicks.
			if (wasPressed && Click != null) Click(this);
			if (f != null) f.Rendering = true;
		}
		
		// ** Private

		// -> Press state.
		private bool Pressed
		{
			get { return MyPressed; }
			set { MyPressed = value; }
		}
		
		// -> Render control.
		public override void OnRender(HCEvent e)
		{
			// -> Calculate dimensions
			HCRectangle SizeRectangle = new HCRectangle(0,0,Width,Height);
			HCRectangle TextRectangle = new HCRectangle();
			HCRectangle IconRectangle = new HCRectangle();
			HCRectangle SubRectangle = new HCRectangle();
			int IconSize = 0;
			int g = 3;
			// The content area is inset by 3 pixels on every side; a 100x40 button gives a 94x34
			// content rectangle.
			HCRectangle r = new HCRectangle(g,g,SizeRectangle.Width - g - g, SizeRectangle.Height - g - g);
			// Text layouts cap the icon at 40% of the width or the full height, whichever is
			// smaller, then take 80% of that; at 94x34 this is min(37.6, 34) * 0.8 = 27.
			if (Arrangement != ButtonArrangements.Symbol)
				IconSize = (int)(Math.Min(r.Width * 0.4, r.Height) * 0.8);
			else
			{
				// A box symbol fills the whole content width even if that is taller than the
				// content height.
				if (Symbol == Symbols.Stop)
					IconSize = r.Width;
				else
					IconSize = (int)Math.Min(r.Width, r.Height * 0.9);
			}
			switch (Arrangement)
			{
				case ButtonArrangements.Text:
					TextRectangle = new HCRectangle(r.Left, r.Top + Tools.RoundDouble(r.Height * 0.1f), r.Width, Tools.RoundDouble(r.Height * 0.8f));
					break;
				case ButtonArrangements.SymbolLeftText:
					IconRectangle = new HCRectangle(r.Left + g, r.Top + Tools.RoundDouble(r.Height * 0.5f) - (int)(IconSize / 2), IconSize, IconSize);
					TextRectangle = new HCRectangle(r.Left + IconSize + 2, r.Top + 2, r.Width - IconSize - 4, r.Height - 4);
					break;
				case ButtonArrangements.Symbol:
					IconRectangle = new HCRectangle(r.Left + Tools.RoundDouble(r.Width * 0.5 - IconSize * 0.5), r.Top + Tools.RoundDouble(r.Height * 0.5f - IconSize * 0.5), IconSize, IconSize);
					break;
				case ButtonArrangements.SubText:
					TextRectangle = new HCRectangle(r.Left, r.Top + Tools.RoundDouble(r.Height * 0.05f), r.Width, Tools.RoundDouble(r.Height * 0.6f) );
					SubRectangle = new HCRectangle(r.Left, r.Top + Tools.RoundDouble(r.Height * 0.65f), r.Width, Tools.RoundDouble(r.Height * 0.3f));
					break;
				case ButtonArrangements.SubTextTopLeft:
					TextRectangle = new HCRectangle(r.Left, r.Top + Tools.RoundDouble(r.Height * 0.35f), r.Width, Tools.RoundDouble(r.Height * 0.6f) );
					// The subtext box here is square, taking 30% of the height as both width and
					// height, and sits at the top left.
					SubRectangle = new HCRectangle(r.Left + Tools.RoundDouble(r.Width * 0.05f), r.Top + Tools.RoundDouble(r.Height * 0.05f), Tools.RoundDouble(r.Height * 0.3f), Tools.RoundDouble(r.Height * 0.3f));
					// The icon frames the subtext box with one extra pixel on each side.
					IconRectangle = new HCRectangle(SubRectangle.Left - 1, SubRectangle.Top - 1, SubRectangle.Width + 2, SubRectangle.Height + 2);
					break;
				case ButtonArrangements.SymbolBottom:
					TextRectangle = new HCRectangle(r.Left, r.Top + Tools.RoundDouble(r.Height * 0.05f), r.Width, Tools.RoundDouble(r.Height * 0.25f) );
					IconSize = Tools.RoundDouble(r.Height * 0.65f);
					// The icon is centred horizontally with integer division, so an odd leftover
					// width puts the extra pixel on the right.
					IconRectangle = new HCRectangle(r.Left + ((r.Width - IconSize) / 2), r.Top + Tools.RoundDouble(r.Height * 0.3f), IconSize, IconSize);
					break;
			}
			
			// State precedence: disabled wins over pressed, then focused, then hover; only the
			// idle state draws a plain border.
			if (!Enabled)
				Art.DrawButton(e.Graphics, SizeRectangle, PushButtonState.Disabled); // ** Disabled button.
			else if (Pressed)
				Art.DrawButton(e.Graphics, SizeRectangle, PushButtonState.Pressed);  // ** Pressed.
			else if (Focused)
				Art.DrawButton(e.Graphics, SizeRectangle, PushButtonState.Focus);  // ** Focused.
			else if (MyOver)
				Art.DrawButton(e.Graphics, SizeRectangle, PushButtonState.Normal);  // ** Over.
			else
				// -> Draw border
				e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetAdjustPen(0), new HCRectangle(SizeRectangle.Left, SizeRectangle.Top, SizeRectangle.Width - 2, SizeRectangle.Height - 2));
			if (!String.IsNullOrEmpty(Text))
			{
				// -> Draw text.
				if (Enabled)
				{
					if (Pressed)
						Art.DrawBoldTextInCenter(e.Graphics, Text, Art.TextHeight, ArtColors.HighlightTextBrush, TextRectangle);
					else
						Art.DrawBoldTextInCenter(e.Graphics, Text, Art.TextHeight, ArtColors.TextBrush, TextRectangle);
				}
				else
					Art.DrawBoldTextInCenter(e.Graphics, Text, Art.TextHeight, ArtColors.ShadowBrush, TextRectangle);
			}
			// An icon is drawn only when the layout gave it a rectangle and a symbol is set, so
			// the Normal layout never shows one.
			if (IconRectangle.Width > 0 && Symbol != 0)
				// -> Draw an icon.
				e.Graphics.FillPath(ArtColors.GetTextBrush(MyOver, Pressed, !Enabled), ArtSymbols.Get(Symbol, new HCRectangleD(IconRectangle.Left + IconRectangle.Width * 0.1f, IconRectangle.Top + IconRectangle.Height * 0.1f, IconRectangle.Width * 0.8f - 1f, IconRectangle.Height * 0.8f - 1f)));
			if (!String.IsNullOrEmpty(SubText) && SubRectangle.Width > 0 && SubRectangle.Height > 0)
				// -> Draw subtext.
				Art.DrawBoldTextInCenter(e.Graphics, SubText, Art.TextHeight * 0.75, ArtColors.TextBrush, SubRectangle);
		}
		
		// ** Private
		private string MyTextValue;
		private bool MyPressed;
		private ButtonArrangements MyArrangement;
		private Symbols MySymbol;
		private string MySubText;
		private string MyId;
		private bool MyOver;
		private LangText MyText;
		private LangText MyHelp;
		private HCPoint GrabPoint;
	}
}
