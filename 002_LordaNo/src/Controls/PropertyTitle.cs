using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    //A control for the title of a page of properties
    public class PropertyTitle : HCControl
    {
        HCImage MyImage;
        string MyId;
        LangText MyName = new LangText();
        //Constructor
        public PropertyTitle() : base()
        {
            //Work out the height
            this.Height = Art.PropertyTitleHeight;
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
        void Art_OnInterfaceSizeChanged()
        {
            this.Height = Art.PropertyTitleHeight;
        }
        //Language change
        void HippoSettings_OnLanguageChanged()
        {
            // LangText re-resolves its text for the new language before the redraw.
            MyName.Refresh();
            Invalidate();
        }
        //Name
        public LangText Name
        {
            get { return MyName; }
            // The setter does not redraw, so a change shows on the next render.
            set { MyName = value; }
        }
        //Id
        public string Id
        {
            get { return MyId; }
            set { MyId = value; }
        }
        //Image
        public HCImage Image
        {
            get { return MyImage; }
            set { MyImage = value; }
        }
        //Render
        public override void OnRender(HCEvent e)
        {
            //Draw a white field
            e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, new HCRectangle(0, 0, this.Width, this.Height));
            //Work out the size of the text
            int TextHeight = (int)Art.TextHeight;
            // The name gets what is left after one line of Id text, capped at 32 pixels; with
            // Height 48 and TextHeight 14 that is 32, and with Height 40 it is 26.
            int Height = this.Height - TextHeight;
            // Keeps the image square from growing past 32 pixels on tall titles.
            if (Height > 32)
            {
                Height = 32;
            }
            //If there is an image
            if (MyImage != null)
            {
                //Draw it nicely
                Art.DrawImageInCentre(e.Graphics, MyImage, new HCRectangle(Art.Gap, 2, Height, Height));
                //Draw the name
                Art.DrawBoldTextInCenterLeft(e.Graphics, (string)Name, this.Height - TextHeight, ArtColors.TextBrush, new HCRectangle(Height + 2 + Art.Gap, 0, this.Width - Height - 4 - Art.Gap, this.Height - TextHeight));
                //If there is an Id
                if (!string.IsNullOrEmpty(Id))
                {
                    //Draw it
                    Art.DrawTextInCenterLeft(e.Graphics, Id, TextHeight, ArtColors.CurrentGUI.GetBrush(100), new HCRectangle(Height + 2, this.Height - TextHeight, this.Width - Height - 4 - Art.Gap, TextHeight));
                }
            }
            else
            {
                //Draw the name
                Art.DrawBoldTextInCenterLeft(e.Graphics, (string)Name, this.Height - TextHeight, ArtColors.TextBrush, new HCRectangle(2 + Art.Gap, 0, this.Width - 4 - Art.Gap, this.Height - TextHeight));
                //If there is an Id
                if (!string.IsNullOrEmpty(Id))
                {
                    //Draw it
                    Art.DrawTextInCenterLeft(e.Graphics, Id, TextHeight, ArtColors.CurrentGUI.GetBrush(100), new HCRectangle(2 + Art.Gap, this.Height - TextHeight, this.Width - 4 - Art.Gap, TextHeight));
                }
            }
        }
    }
}
