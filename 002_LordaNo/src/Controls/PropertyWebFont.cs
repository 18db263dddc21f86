using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.CustomValues;

namespace LordaNo.Controls
{
    //A control that lets a web font be selected
    internal class PropertyWebFont : HCControl, IPropertyInput
    {
        private VObject MyChanged;
        /// <summary>
        /// Starts with an empty font name rather than null, because render and the dialog call
        /// members on MyValue with no null check.
        /// </summary>
        private WebFont MyValue = new WebFont(string.Empty, FontBase.Normal);
        private bool MyOver;
        private HCButton MyMore = new HCButton();
        private PropertyName MyName = new PropertyName();
        //Constructor
        public PropertyWebFont() : base()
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
            Forms.FontForm Form = Forms.FontForm.Create(MyValue);
            //Show the form
            DialogResult Result = Form.ShowDialog(this.Controls.HostControl);
            //If okay
            if (Result == DialogResult.OK)
            {
                //If the value has changed
                if (!MyValue.Matches(Form.WebFont))
                {
                    //Save the value
                    MyValue = Form.WebFont;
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
        }
        //Value
        public WebFont Value
        {
            get { return MyValue; }
            set
            {
                // Tests reference identity rather than Matches, so assigning an equal but separate
                // WebFont still replaces it and redraws, and no OnChanged is raised here.
                if (!ReferenceEquals(MyValue, value))
                {
                    MyValue = value;
                    //Redraw
                    Invalidate();
                }
            }
        }
        //Resize
        protected override void OnResize()
        {
            MyName.Bounds = new HCRectangle(0, 0, 115, this.Height);
            MyMore.Bounds = new HCRectangle(this.Width - this.Height + 4, 2, this.Height - 4, this.Height - 4);
        }
        //Render
        public override void OnRender(HCEvent e)
        {
            //Work out the text bounds
            HCRectangle Bounds = new HCRectangle(115, 2, this.Width - 115 + 3 - this.Height, this.Height - 4);
            //If over
            if (MyOver)
            {
                //Fill with the over brush
                e.Graphics.FillFlatRectangle(ArtColors.OverBrush, Bounds);
            }
            else
            {
                //Fill with the input brush
                e.Graphics.FillFlatRectangle(ArtColors.InputBrush, Bounds);
            }
            //Start clipping
            e.Graphics.SaveState();
            // Clipping keeps long font names from spilling into the button or the name column, and
            // SaveState and RestoreState keep the clip from affecting the base render.
            e.Graphics.ClipRectangle(Bounds, GraphicsClipTypes.Intersect);
            //Draw the value
            if (MyOver)
            {
                //Draw over
                MyValue.Render(e.Graphics, MyValue.GetFontValue(), ArtColors.OverTextBrush, Bounds, 1, true, false, true, ArtColors.ShadowBrush, 1, 1);
            }
            else
            {
                //Draw normal
                MyValue.Render(e.Graphics, MyValue.GetFontValue(), ArtColors.InputTextBrush, Bounds, 1, true, false, true, ArtColors.ShadowBrush, 1, 1);
            }
            //Stop clipping
            e.Graphics.RestoreState();
            //If over
            if (MyOver)
            {
                // This pen is created and disposed on each over render.
                HCPen Pen = new HCPen(ArtColors.Over);
                //Draw the border
                Art.DrawRoundRectangle(e.Graphics, Pen, Bounds, .1f);
                //Destroy pen
                Pen.Dispose();
            }
            //Call the base function
            base.OnRender(e);
        }
    }
}
