/*
 * Holds one id's override of HTML content, colour and fill type. FontSize keeps its 12.0
 * initializer because the constructor never sets it.
 */
namespace LordaNo.Animation
{
    using PeldeLia;

    internal class HTMLStateDetails
    {
        public string Content;
        public HCColor Color = HCColors.Black;
        public BasicFillTypes FillType = BasicFillTypes.Solid;
        public double FontSize = 12.0;

        public HTMLStateDetails(string NewContent, HCColor NewColor, BasicFillTypes NewFillType)
        {
            this.Content = NewContent;
            this.Color = NewColor;
            this.FillType = NewFillType;
        }
    }
}
