/*
 * Writes an HCImage out as JPEG or PNG, either to a file or as a Base64 string, with the PNG bit
 * depth fixed by the caller's ImageExport mode or chosen automatically. In automatic mode,
 * GetColorList walks the raw 4-byte pixels once, counting distinct colors and noting translucency.
 * The save methods then pick 8-, 24- or 32-bit PNG from those two results, or JPEG when the file
 * saver is allowed to use it. JPEG quality is clamped to between 0.01 and 1 before the image's own
 * encoder is called.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;
using PeldeLia;

namespace LordaNo.Utilities
{
    public class ImageCompress
    {
        public static string SaveBase64Jpeg(HCImage B,float Quality)
        {
            // The requested quality is logged before clamping, so out-of-range values appear in
            // the log as passed; for example 1.5 is logged and then saved at 1.
            Tools.WriteLine(Quality);
            if (Quality < 0.01)
                Quality = 0.01f;
            if (Quality > 1)
                Quality = 1;
            return B.SaveJPEGToBase64(Quality);
        }
        public static void SaveJpeg(HCImage B, string Filename, float Quality)
        {
            Tools.WriteLine(Quality);
            if (Quality < 0.01)
                Quality = 0.01f;
            if (Quality > 1)
                Quality = 1;
            B.SaveJPEG(Filename, Quality);
        }

        public static string SaveBase64Image(HCImage C, string Filename)
        {
            return SaveBase64Image(C, ImageExport.ImageExportAuto);
        }
        public static string SaveBase64Image(HCImage C, ImageExport Export)
        {
            bool HasAlpha = false;
            Dictionary<HCColor, int> Colors = null;
            switch (Export)
            {
                    case ImageExport.ImageExportPNG32:
                    return C.SavePNGToBase64(32);
                    case ImageExport.ImageExportPNG24:
                    return C.SavePNGToBase64(24);
                    case ImageExport.ImageExportPNG8:
                    return C.SavePNGToBase64(8);
                    case ImageExport.ImageExportSafePNG8:
                    return C.SavePNGToBase64(8,true);
                    case ImageExport.ImageExportAuto:
                    HasAlpha = false;
                    // Palette PNG is used for translucent images under 1000 colors and opaque ones
                    // under 10000; for example 4000 opaque colors gives PNG8, 4000 with alpha
                    // gives PNG32, and 20000 opaque gives PNG24.
                    Colors = GetColorList(C,Export,out HasAlpha);
                    if (Colors.Count<1000)
                    {
                        if (HasAlpha)
                                 return C.SavePNGToBase64(8);
                    }
                    if (Colors.Count < 10000 && !HasAlpha)
                        return C.SavePNGToBase64(8);
                    if (HasAlpha)
                        return C.SavePNGToBase64(32);
                    return C.SavePNGToBase64(24);
            }
            // Modes without a case above, such as ImageExportJPEG, produce null rather than a
            // string.
            return null;
        }
        public static string SaveHCImage(HCImage C, string Filename)
        {
            return SaveHCImage(C, Filename, ImageExport.ImageExportAuto, false);
        }

        /// <summary>
        /// Saves the HCImage in C to file name in the set file format
        /// </summary>
        /// <param name="AllowJpg">Allow to save image as JPG, ignored if export is JPG</param>
        /// <returns>Returns the file format used</returns>
        public static string SaveHCImage(HCImage C, string Filename,ImageExport Export,bool AllowJpg)
        {
            string NewFileFormat = "png";
            bool HasAlpha = false;
            Dictionary<HCColor, int> Colors = null;
            switch (Export)
            {
                    case ImageExport.ImageExportPNG32:
                    C.SavePNG(Filename, 32);
                    break;
                    case ImageExport.ImageExportPNG24:
                    C.SavePNG(Filename, 24);
                    break;
                    case ImageExport.ImageExportPNG8:
                    C.SavePNG(Filename, 8);
                    break;
                    case ImageExport.ImageExportSafePNG8:
                    C.SavePNG(Filename, 8, true);
                    break;
                    case ImageExport.ImageExportAuto:
                    HasAlpha = false;
                    Colors = GetColorList(C, Export, out HasAlpha);

                    // The choice matches the Base64 path except that the opaque palette limit is
                    // 5000, and opaque images past it are saved as JPEG at quality 0.85 when
                    // AllowJpg is set, otherwise as PNG24.
                    if (Colors.Count<1000 && HasAlpha!=false)
                    {
                        C.SavePNG(Filename, 8);
                    }
                    else if (Colors.Count < 5000 && HasAlpha==false)
                        C.SavePNG(Filename, 8);
                    else if (HasAlpha)
                        C.SavePNG(Filename, 32);
                    else if (AllowJpg)
                    {
                        // Replace changes every ".png" substring in the name, and a name without
                        // one is kept as given.
                        Filename = Filename.Replace(".png", ".jpg");
                        NewFileFormat="jpg";
                        C.SaveJPEG(Filename, .85f);
                    }
                    else C.SavePNG(Filename, 24);
                    
                    break;
                    case ImageExport.ImageExportJPEG:
                    Filename = Filename.Replace(".png", ".jpg");
                    NewFileFormat = "jpg";
                    C.SaveJPEG(Filename, .85f);
                    break;
            }
            // Returns "jpg" for the JPEG mode and when JPEG was chosen in automatic mode; every
            // other path reports "png".
            return NewFileFormat;
        }
        /// <summary>
        /// Returns each distinct pixel color with a counter, though callers use only the number of
        /// keys; opaque colors start at 2 and translucent ones at 0, and each repeat adds 1.
        /// </summary>
        unsafe static Dictionary <HCColor,int> GetColorList(HCImage NewImage, ImageExport Export,out bool HasAlpha)
        {
            Dictionary<HCColor, int> Colors = new Dictionary<HCColor, int>();
            // A null or zero-sized image yields no colors and no alpha, so for a zero-sized image
            // automatic mode picks PNG8, since 0 is below every limit.
            if (NewImage == null || NewImage.Width == 0 || NewImage.Height == 0)
            {
                HasAlpha = false;
                return Colors;
            }
            int Width = NewImage.Width;
            int Height = NewImage.Height;
            HasAlpha = false;

            try
            {

                HCColor COL;
                // The walk advances 4 bytes per pixel with no row padding, reading Width*Height*4
                // contiguous bytes from the image data.
                byte* ptr = (byte*)NewImage.CreatePointerToData().ToPointer();

                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++, ptr += 4)
                    {
                        COL = new HCColor(*ptr, *(ptr + 1), *(ptr + 2), *(ptr + 3));
                        if (!Colors.ContainsKey(COL))
                         {
                            if (COL.A < 255)
                            {
                                // For PNG8 exports, a translucent color first met on the outer
                                // border sets HasAlpha only when its alpha is below 100; for
                                // example alpha 200 at x=0 is ignored, while the same color at an
                                // interior pixel counts. Only the first occurrence of each color
                                // is tested.
                                if (Export!=ImageExport.ImageExportPNG8 || (x > 0 && y > 0 && x < Width - 1 && y < Height - 1 || COL.A<100))
                                    HasAlpha = true;
                                Colors.Add(COL, 0);
                            }
                            else Colors.Add(COL, 2);
                        }
                        else Colors[COL]++;
                    }
                }

                NewImage.ReleasePointerToData();
            }
            catch
            {
            }
            // If the scan throws, the empty catch ends it and the colors counted up to that point
            // are returned.
            return Colors;
        }
    }
}
