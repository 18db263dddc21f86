using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    //A control that lets a symbol be selected
    internal class PropertySymbol : HCControl, IPropertyInput
    {
        /// <summary>
        /// Invoked after the dialog stores a new symbol; stays null until a handler is added, so
        /// the raise site checks it first.
        /// </summary>
        private VObject MyChanged;
        private Symbols MyValue;
        private bool MyOver;
        private HCButton MyMore = new HCButton();
        private PropertyName MyName = new PropertyName();
        //Constructor
        public PropertySymbol() : base()
        {
            this.Controls.Add(MyName);
            this.Controls.Add(MyMore);
            //Setup the more button
            MyMore.Symbol = Symbols.DownDelta;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += MyMore_Click;
            //Set height
            this.Height = Art.PropertyMediumHeight;
            //Listen for language change
            DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
            // Both handlers are static events that hold this control for as long as they stay
            // subscribed.
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public override void Dispose()
        {
            DrarevexSettings.OnLanguageChanged -= HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            base.Dispose();
        }

        public event VObject OnChanged
        {
            // Combine and Remove keep every subscriber in one multicast delegate, and removing the
            // last one leaves it null.
            add { MyChanged = (VObject)Delegate.Combine(MyChanged, value); }
            remove { MyChanged = (VObject)Delegate.Remove(MyChanged, value); }
        }
        void Art_OnInterfaceSizeChanged()
        {
            this.Height = Art.PropertyMediumHeight;
        }
        //Help
        public LangText Help
        {
            get { return MyName.Help; }
            set { MyName.Help = value; }
        }
        //Mouse down
        public override void OnMouseDown(HCMouseEvent e)
        {
            //Give the more button the keyboard focus so it works
            MyMore.Focus();
            //Call the base function
            base.OnMouseDown(e);
        }
        //Mouse up
        public override void OnMouseUp(HCMouseEvent e)
        {
            //If in the right part of the input box
            if (e.X > 115 && e.Y > 0 && e.Y < this.Height)
            {
                //Force the value to be shown
                MyMore_Click(null);
            }
            //Call the base function
            base.OnMouseUp(e);
        }
        //Mouse enter
        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }
        //Mouse leave
        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }
        //Language change
        private void HippoSettings_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        //Name
        public LangText Name
        {
            get { return MyName.Text; }
            set { MyName.Text = value; }
        }
        //More button
        private void MyMore_Click(object Value)
        {
            //Open the more form
            Forms.SymbolForm Form = Forms.SymbolForm.Create();
            //Show the form
            DialogResult Result = Form.ShowDialog(this.Controls.HostControl);
            //If okay
            if (Result == DialogResult.OK)
            {
                //Save the value
                MyValue = Form.Symbol;
                //Redraw
                Invalidate();
                //If there is a changed event
                if (MyChanged != null)
                {
                    //Pass it to the function
                    MyChanged(this);
                }
            }
        }
        //Value
        public Symbols Value
        {
            get { return MyValue; }
            set
            {
                // Only stores the value, with no redraw and no OnChanged, so a caller that sets it
                // must invalidate the control itself.
                if (MyValue != value)
                {
                    MyValue = value;
                }
            }
        }
        //Resize
        protected override void OnResize()
        {
            MyName.Bounds = new HCRectangle(0, 0, 115, this.Height);
            // Square button of side Height minus 4, set 2 in from the top and ending at Width
            // minus 4, so a 24 high, 200 wide control gets a 20 by 20 button at x 180.
            MyMore.Bounds = new HCRectangle(this.Width - this.Height + 4, 2, this.Height - 4, this.Height - 4);
        }
        //Render
        public override void OnRender(HCEvent e)
        {
            //Work out where the text will be drawn
            HCRectangle Bounds = new HCRectangle(115, 0, this.Width - 115 + 3 - this.Height, this.Height - 1);
            //Work out where the symbol is going to be drawn
            HCRectangleD SymbolBounds = new HCRectangleD((double)(115 + (Bounds.Width - (Bounds.Height - 2)) / 2), 1,
            (double)(Bounds.Height - 2), (double)(Bounds.Height - 2));
            //Draw the background
            if (MyOver)
            {
                e.Graphics.FillFlatRectangle(ArtColors.OverBrush, Bounds);
            }
            else
            {
                e.Graphics.FillFlatRectangle(ArtColors.InputBrush, Bounds);
            }
            //If there is a value
            if (MyValue != Symbols.None)
            {
                //Draw it
                e.Graphics.FillPath(ArtColors.InputTextBrush, ArtSymbols.Get(MyValue, SymbolBounds));
            }
            //Call the base function
            base.OnRender(e);
        }
    }
}
