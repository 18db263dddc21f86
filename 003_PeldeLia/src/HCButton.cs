/*
 * A push button control that draws its own face and reacts to the mouse and the Return key,
 * raising Click through the custom event. Its state lives in three flags: MyOver for hover,
 * MyPressed for the pressed look, and, in Hold mode, MyHoldValue for an on/off toggle. The input
 * handlers set these flags and call Invalidate, and OnRender reads them to choose a background and
 * a text brush. In normal mode a mouse click is raised on release inside the button, while in Hold
 * mode a mouse press flips HoldValue and raises Click at once. The text, the symbol or icon, and
 * the sub-text are placed by the chosen Arrangement, and the text is refreshed when the language
 * setting changes.
 */
using System; 
using Sys = System; 
using CG = System.CodeDom.Compiler; 
using Drawing = System.Drawing; 
using Drawing2D = System.Drawing.Drawing2D; 
using Text = System.Text; 
using Diagnostics = System.Diagnostics; 
using Threading = System.Threading; 
using IO = System.IO; 
using Net = System.Net; 
using Linq = System.Linq; 
using MonoMac.AppKit; 
using MonoMac.CoreGraphics; 
using MonoMac.CoreText; 
using MonoMac.Foundation; 
using System.Security.Cryptography.X509Certificates; 
using PeldeLia.Languages; 
using PeldeLia.Utilities; 
namespace PeldeLia
{
    public class HCButton : HCControl
    {
        private VObject MyClick; 
        
        private string MyTextValue; 
        
        private bool MyPressed; 
        
        private ButtonArrangements MyArrangement; 
        
        private Utilities.Symbols MySymbol; 
        
        private string MySubText; 
        
        private string MyId; 
        
        private bool MyHold; 
        
        private bool MyHoldValue; 
        
        private bool MyOver; 
        
        private Languages.LangText MyText; 
        
        private Languages.LangText MyHelp; 
        
        private HCImage MyIcon;
         public HCButton()
        {
            Selectable = true;
            Cursor = HCCursor.Hand;
            IsSolid = true;
            // The handler is attached to a static event and removed in Dispose; until then the
            // settings event keeps the button alive.
            DrarevexSettings.OnLanguageChanged += new VEmpty(DrarevexSettings_OnLanguageChanged);
        }

        /// <summary>
        /// Removes the handler added in the constructor before the base dispose, so later language
        /// changes no longer reach this button.
        /// </summary>
        public override void Dispose()
        {
            DrarevexSettings.OnLanguageChanged -= new VEmpty(DrarevexSettings_OnLanguageChanged);
            base.Dispose();
        }
        
        /// <summary>
        /// Handlers are combined into MyClick, which the input handlers invoke with this button as
        /// the argument.
        /// </summary>
        public event VObject Click
        {
            add
            {
                MyClick += value;
            }
            remove
            {
                MyClick -= value;
            }
        }
         
         public override bool OnDoubleClick()
        {
            return true;
        }
        
        public HCImage Icon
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
         
         /// <summary>
         /// MyOver feeds both the background choice and the text brush in OnRender, so each change
         /// is followed by a redraw.
         /// </summary>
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
         
         /// <summary>
         /// Refreshes the localized text and redraws; it runs on every language change until
         /// Dispose removes it.
         /// </summary>
         private void DrarevexSettings_OnLanguageChanged()
        {
            MyText.Refresh();
            Invalidate();
        }

        /// <summary>
        /// A new non-empty value replaces Tip with a tooltip for that text; an empty value, or the
        /// same value again, leaves any existing Tip unchanged.
        /// </summary>
        public Languages.LangText Help
        {
            get
            {
                return MyHelp;
            }
            set
            {
                if (value != MyHelp)
                {
                    MyHelp = value;
                    if (!MyHelp.IsEmpty)
                    {
                        Tip = new HCTooltip(MyHelp);
                    }
                }
            }
        }
        
        /// <summary>
        /// The stored value changes only when its string form differs from the cached MyTextValue,
        /// which is updated at the same time.
        /// </summary>
        public Languages.LangText Text
        {
            get
            {
                return MyText;
            }
            set
            {
                if ((string)value != MyTextValue)
                {
                    MyText = value;
                    MyTextValue = value;
                }
            }
        }

        public string Id
        {
            get
            {
                return MyId;
            }
            set
            {
                MyId = value;
            }
        }
        
        /// <summary>
        /// Clearing the value also drops the pressed look; setting it to true does not press the
        /// button.
        /// </summary>
        public bool HoldValue
        {
            get
            {
                return MyHoldValue;
            }
            set
            {
                MyHoldValue = value;
                if (!value)
                {
                    MyPressed = false;
                }
            }
        }
        
        /// <summary>
        /// Switches the mouse and key handlers between push behaviour and toggle behaviour.
        /// </summary>
        public bool Hold
        {
            get
            {
                return MyHold;
            }
            set
            {
                MyHold = value;
            }
        }
         
         protected override void OnGotFocus()
        {
            Invalidate();
        }

         protected override void OnLostFocus()
        {
            Invalidate();
        }
         
         /// <summary>
         /// Return only shows the pressed look; the click itself waits for the key release in
         /// OnKeyUp. Other keys go to the base control.
         /// </summary>
         public override void OnKeyDown(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = true;
                Invalidate();
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
         
         /// <summary>
         /// On Return release a push button loses its pressed look. In Hold mode the value is
         /// flipped through the field, bypassing the HoldValue setter, so the pressed look set on
         /// key down stays. Keyboard clicks fire here in both modes.
         /// </summary>
         public override void OnKeyUp(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                if (!Hold)
                {
                    Pressed = false;
                }
                else
                {
                    MyHoldValue = !HoldValue;
                }
                if (MyClick != null)
                {
                    MyClick(this);
                }
                Invalidate();
            }
        }
        
        public string SubText
        {
            get
            {
                return MySubText;
            }
            set
            {
                MySubText = value;
            }
        }
        
        public Utilities.Symbols Symbol
        {
            get
            {
                return MySymbol;
            }
            set
            {
                MySymbol = value;
            }
        }
        
        public ButtonArrangements Arrangement
        {
            get
            {
                return MyArrangement;
            }
            set
            {
                MyArrangement = value;
            }
        }
         
         /// <summary>
         /// In Hold mode each press toggles HoldValue, and switching it on shows the pressed look;
         /// switching it off is undone on screen in OnMouseUp. The button takes focus, and in Hold
         /// mode Click fires here rather than on release.
         /// </summary>
         public override void OnMouseDown(HCMouseEvent e)
        {
            if (!Hold)
            {
                Pressed = true;
            }
            else
            {
                MyHoldValue = !HoldValue;
                if (HoldValue)
                {
                    Pressed = true;
                }
            }
            Focus();
            Invalidate();
            if (Hold && MyClick != null)
            {
                MyClick(this);
            }
        }

         /// <summary>
         /// The pressed look stays only for a Hold button that is switched on. For a push button
         /// Click fires only if the pointer is still inside the client rectangle, so releasing
         /// outside cancels the click.
         /// </summary>
         public override void OnMouseUp(HCMouseEvent e)
        {
            if (!Hold || !HoldValue)
            {
                Pressed = false;
            }
            Invalidate();
            HCRectangle R = new HCRectangle(0, 0, Width, Height);
            if (R.Contains(e.Location) && (!Hold) && MyClick != null)
            {
                MyClick(this);
            }
        }
        
        /// <summary>
        /// Private wrapper that changes only the flag, unlike the HoldValue setter, which can also
        /// clear it.
        /// </summary>
        private bool Pressed
        {
            get
            {
                return MyPressed;
            }
            set
            {
                MyPressed = value;
            }
        }
         
         /// <summary>
         /// Computes the text, symbol and sub-text rectangles from Arrangement, then draws the
         /// background, the text, the icon or symbol, and the sub-text, in that order.
         /// </summary>
         public override void OnRender(HCEvent e)
        {
            HCRectangle R = new HCRectangle(0, 0, Width, Height);
            HCRectangle TextBounds = new HCRectangle();
            HCRectangle SymbolBounds = new HCRectangle();
            HCRectangle SubBounds = new HCRectangle();
            int S = 0;
            int Space = 2;
            // D is inset 2 pixels at the top and left and 4 at the right and bottom, so a 100 by
            // 30 button gives D = (2, 2, 94, 24).
            HCRectangle D = new HCRectangle(Space, Space, R.Width - Space - Space - 2, R.Height - Space - Space - 2);
            // For that 94 by 24 area, mixed layouts get a symbol side of min(37.6, 24) * 0.8 =
            // 19.2, so 19. A symbol on its own gets min(94, 19.2), which is also 19.
            if (Arrangement != ButtonArrangements.Symbol)
            {
                S = (int)(Math.Min(D.Width * 0.4, (double)D.Height) * 0.8);
            }
            else
            {
                S = (int)Math.Min(D.Width, D.Height * 0.8);
            }
            switch (Arrangement)
            {
                case ButtonArrangements.Text:
                    // Text alone takes the middle 80% of the height.
                    TextBounds = new HCRectangle(D.Left, D.Top + Tools.RoundDouble(D.Height * 0.1f), D.Width, Tools.RoundDouble(D.Height * 0.8f));
                    break;
                case ButtonArrangements.SymbolLeftText:
                    // A square of side S sits at the left, centered vertically, and the text takes
                    // the width to its right.
                    SymbolBounds = new HCRectangle(D.Left + Space, D.Top + Tools.RoundDouble(D.Height * 0.5f) - S / 2, S, S);
                    TextBounds = new HCRectangle(D.Left + S + 2, D.Top, D.Width - S - 4, D.Height);
                    break;
                case ButtonArrangements.Symbol:
                    SymbolBounds = new HCRectangle(D.Left + Tools.RoundDouble(D.Width * 0.5) - S / 2, D.Top + Tools.RoundDouble(D.Height * 0.5f) - S / 2, S, S);
                    break;
                case ButtonArrangements.SubText:
                    // The main text takes the upper 60% of the height, and the sub-text takes a
                    // band from 65% to 95%.
                    TextBounds = new HCRectangle(D.Left, D.Top + Tools.RoundDouble(D.Height * 0.05f), D.Width, Tools.RoundDouble(D.Height * 0.6f));
                    SubBounds = new HCRectangle(D.Left, D.Top + Tools.RoundDouble(D.Height * 0.65f), D.Width, Tools.RoundDouble(D.Height * 0.3f));
                    break;
                case ButtonArrangements.SubTextTopLeft:
                    TextBounds = new HCRectangle(D.Left, D.Top + Tools.RoundDouble(D.Height * 0.35f), D.Width, Tools.RoundDouble(D.Height * 0.6f));
                    // The sub-text goes in a square at the top left whose sides are 30% of the
                    // height, and the symbol rectangle is that square grown by one pixel on every
                    // side. The main text sits lower, starting at 35%.
                    SubBounds = new HCRectangle(D.Left + Tools.RoundDouble(D.Width * 0.05f), D.Top + Tools.RoundDouble(D.Height * 0.05f), Tools.RoundDouble(D.Height * 0.3f), Tools.RoundDouble(D.Height * 0.3f));
                    SymbolBounds = new HCRectangle(SubBounds.Left - 1, SubBounds.Top - 1, SubBounds.Width + 2, SubBounds.Height + 2);
                    break;
                case ButtonArrangements.SymbolBottom:
                    TextBounds = new HCRectangle(D.Left, D.Top + Tools.RoundDouble(D.Height * 0.05f), D.Width, Tools.RoundDouble(D.Height * 0.25f));
                    // S is recomputed here as 65% of the height, replacing the earlier value, and
                    // the symbol is centered horizontally below a text band in the top 25%.
                    S = Tools.RoundDouble(D.Height * 0.65f);
                    SymbolBounds = new HCRectangle(D.Left + (D.Width - S) / 2, D.Top + Tools.RoundDouble(D.Height * 0.3f), S, S);
                    break;
            }
            // The first matching state wins: disabled, then pressed, then focused, then hover,
            // then normal.
            if (!Enabled)
            {
                Utilities.Art.DrawButton(e.Graphics, R, PushButtonState.Disabled);
            }
            else if (Pressed)
            {
                Utilities.Art.DrawButton(e.Graphics, R, PushButtonState.Pressed);
            }
            else if (Focused)
            {
                Utilities.Art.DrawButton(e.Graphics, R, PushButtonState.ControlFocus);
            }
            else if (MyOver)
            {
                Utilities.Art.DrawButton(e.Graphics, R, PushButtonState.ControlOver);
            }
            else
            {
                Utilities.Art.DrawButton(e.Graphics, R, PushButtonState.Normal);
            }
            if (!string.IsNullOrEmpty((string)Text))
            {
                Utilities.Art.DrawBoldTextInCenter(e.Graphics, (string)Text, Utilities.Art.TextHeight, Utilities.ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled), TextBounds);
            }
            // Only the Symbol, SymbolLeftText, SubTextTopLeft and SymbolBottom layouts give the
            // symbol rectangle a width. An Icon takes precedence over Symbol, and either one is
            // drawn in the central 80% of that rectangle.
            if (SymbolBounds.Width > 0)
            {
                if (Icon != null)
                {
                    Utilities.Art.DrawImageInCentre(e.Graphics, Icon, new HCRectangle(SymbolBounds.Left + (int)(SymbolBounds.Width * 0.1f), SymbolBounds.Top + (int)(SymbolBounds.Height * 0.1f), (int)(SymbolBounds.Width * 0.8f), (int)(SymbolBounds.Height * 0.8f)));
                }
                else if (Symbol != Utilities.Symbols.None)
                {
                    e.Graphics.FillPath(Utilities.ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled), Utilities.ArtSymbols.Get(Symbol, new HCRectangleD(SymbolBounds.Left + SymbolBounds.Width * 0.1f, SymbolBounds.Top + SymbolBounds.Height * 0.1f, SymbolBounds.Width * 0.8f, SymbolBounds.Height * 0.8f)));
                }
            }
            // Sub-text is drawn at three quarters of the normal text height, and only in the two
            // sub-text layouts, which are the ones that size SubBounds.
            if (!string.IsNullOrEmpty(SubText) && SubBounds.Width > 0 && SubBounds.Height > 0)
            {
                Utilities.Art.DrawBoldTextInCenter(e.Graphics, SubText, Utilities.Art.TextHeight * 0.75, Utilities.ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled), SubBounds);
            }
        }
    }
}
