using System;
using System.IO;
using PeldeLia.PNG;

namespace PeldeLia.ICON
{
    /// <summary>
    /// Writes a one-image .ico file whose image is stored as a 32-bit PNG.
    /// </summary>
    class IcoEncoder
    {
        public static void Save(HCImage Image, string Location)
        {
            MemoryStream Png = new MemoryStream();
            PNGCompress.SaveImage(Image, Png, 32, false);
            BinaryWriter W = new BinaryWriter(HCIO.FileOpenWrite(Location));
            W.Write((short)0);
            W.Write((short)1);
            W.Write((short)1);
            // A width or height of 256 is written as 0.
            W.Write((byte)(Image.Width >= 256 ? 0 : Image.Width));
            W.Write((byte)(Image.Height >= 256 ? 0 : Image.Height));
            W.Write((byte)0);
            W.Write((byte)0);
            W.Write((short)1);
            W.Write((short)32);
            W.Write((int)Png.Length);
            W.Write(22);
            W.Write(Png.ToArray());
            W.Close();
        }
    }
}
