using System;
using System.IO;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace PeldeLia.JPEG
{
    /// <summary>
    /// Encodes an image as JPEG; Quality runs from 0 to 100.
    /// </summary>
    class JPEGCompress
    {
        static byte[] Encode(HCImage Image, float Quality)
        {
            NSBitmapImageRep Rep = (NSBitmapImageRep)Image.ToNative().Representations()[0];
            NSDictionary Properties = NSDictionary.FromObjectAndKey(NSNumber.FromFloat(Quality / 100), HCImage.NSImageCompressionFactor);
            NSData Data = Rep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSJPEGFileType, Properties);
            MemoryStream Output = new MemoryStream();
            Data.AsStream().CopyTo(Output);
            Data.Dispose();
            return Output.ToArray();
        }

        public static void Save(HCImage Image, string Location, float Quality)
        {
            HCIO.SaveBytes(Location, Encode(Image, Quality));
        }

        public static string SaveToBase64(HCImage Image, float Quality)
        {
            return "data:image/jpeg;base64," + Convert.ToBase64String(Encode(Image, Quality));
        }
    }
}
