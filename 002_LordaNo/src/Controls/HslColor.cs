namespace LordaNo.Controls
{
    // Summary:
    //     Represents a color structure with hue, saturation and luminance
    public struct HslColor
    {
        private byte h;
        private byte s;
        private byte l;

        // Summary:
        //     Initializes a new instance of the HslColor class
        //
        // Parameters:
        //   h:
        //     Hue
        //
        //   s:
        //     Saturation
        //
        //   l:
        //     Luminance
        public HslColor(byte h, byte s, byte l)
        {
            this.h = h;
            this.s = s;
            this.l = l;
        }

        // Summary:
        //     Gets or sets the hue of the HslColor
        public byte H { get { return h; } set { h = value; } }

        // Summary:
        //     Gets or sets the saturation of the HslColor
        public byte S { get { return s; } set { s = value; } }

        // Summary:
        //     Gets or sets the luminance of the HslColor
        public byte L { get { return l; } set { l = value; } }
    }
}
