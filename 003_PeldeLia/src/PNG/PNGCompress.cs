/*
 * Encodes an HCImage as PNG bytes and writes them to a stream, to a file, or into a base64 data
 * URI with a size limit. For 8-bit output it counts the image's colors, quantizes rarely used
 * colors when there are too many, and sorts colors by frequency. The first 256 sorted colors
 * become the palette, and every pixel is mapped to a palette index using position-dependent
 * rounding. The rows are then padded and passed to PngEncoder. Other bit depths copy pixels
 * straight into packed ARGB integers. Every pixel reader walks the native bitmap four bytes per
 * pixel, takes the first byte as alpha, and skips row padding using BytesPerRow.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

using PeldeLia.Languages;
using MonoMac.AppKit;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace PeldeLia.PNG
{
    /// <summary>
    /// A SharpZipLib pending-output buffer with a fixed 65536-byte capacity.
    /// </summary>
    class DeflaterPending : PendingBuffer
    {
        public DeflaterPending()
            : base(65536)
        {
        }
    }

    class PNGCompress
    {
        /// <summary>
        /// Fully transparent colour with alpha first. SortColorList moves it to palette slot 0 when
        /// it appears in the count list.
        /// </summary>
        static HCColor Transparent = new HCColor(0, 0, 0, 0);
        public PNGCompress()
        {
        }
        /// <summary>
        /// Builds the whole PNG in memory before converting it, so the size check applies to the
        /// final base64 text. The limit is MaxBase64Size thousand characters (default 48, so
        /// 48000). A value of zero or less disables the check.
        /// </summary>
        public static string SaveImageToBase64(HCImage C, int NewBits, bool MakeSafe)
        {
            System.IO.MemoryStream m = new System.IO.MemoryStream();
            SaveImage(C, m, NewBits, MakeSafe);
            string s = Convert.ToBase64String(m.ToArray());
            m.Close();
            int sz = SoftwareSettings.GetInteger("MaxBase64Size", 48);
            if (sz > 0 && s.Length > sz * 1000)
            {
                // The message reports the actual size and the limit, both in thousands of
                // characters.
                throw new HiddenException(Lang.Get("ErrorBase64TooLarge", s.Length / 1000, sz));
            }

            return "data:image/png;base64," + s;
        }

        public static void SaveImage(HCImage C, string Location, int NewBits, bool MakeSafe)
        {
            System.IO.FileStream f = HCIO.FileOpenWrite(Location);
            SaveImage(C, f, NewBits, MakeSafe);
            f.Close();
        }

        /// <summary>
        /// Candidate quantization step sizes, tried from smallest to largest by GetSteps.
        /// </summary>
        static int[] Steps = new int[] { 2, 3, 5, 9, 13, 19 };

        /// <summary>
        /// NewBits of 8 produces a paletted image. Any other value is passed unchanged to
        /// PngEncoder as the bit depth for full ARGB pixels.
        /// </summary>
        public static void SaveImage(HCImage C, Stream FS, int NewBits, bool MakeSafe)
        {
            if (NewBits == 8)
            {
                bool haveAlpha = false;
                int pad = 0;
                // Rows whose width leaves a remainder of 2 or 3 against 4 get one padding pixel on
                // the left. Rows with a remainder of 1 get padding only on the right.
                if (C.Width % 4 >= 2)
                    pad = 1;
                // Asks for a transparent entry only when rows will be padded, so the padding
                // pixels have a transparent palette slot to use.
                Dictionary<HCColor, int> colList = GetColorList(C, NewBits, MakeSafe, C.Width % 4 != 0, out haveAlpha);
                HCColor[] pal;
                int[,] im = Compress(C, colList, MakeSafe, out pal);

                // Padded row width. For example, width 10 gives wid 12 and pad 1, so pixels fill
                // slots 1..10 and slots 0 and 11 are padding. Width 5 gives wid 6, pad 0, and one
                // padding slot at 5.
                int wid = C.Width + C.Width % 4;
                int TNum = 0;
                // TNum becomes the last palette slot with zero alpha. If padding is not needed or
                // no such slot exists, it stays 0.
                if (C.Width % 4 != 0)
                {
                    for (int i = 0; i < pal.Length; i++)
                    {
                        if (pal[i].A == 0)
                        {
                            TNum = i;
                        }
                    }
                }
                int[] nIm = new int[C.Height * wid];
                for (int y = 0; y < C.Height; y++)
                {
                    for (int x = 0; x < C.Width; x++)
                    {
                        nIm[y * wid + x + pad] = im[x, y];
                    }
                    if (pad == 1)
                    {
                        nIm[y * wid] = TNum;
                    }
                    for (int x = C.Width; x < wid - pad; x++)
                    {
                        nIm[y * wid + x + pad] = TNum;
                    }
                }
                PngEncoder pe = new PngEncoder(nIm, wid, C.Height, 8, pal);
                byte[] b = pe.pngEncode();
                FS.Write(b, 0, b.Length);
            }
            else
            {
                
                // Non-paletted path: packs each pixel as alpha<<24 | R<<16 | G<<8 | B, in
                // row-major order with no padding.
                int[] px = new int[C.Height * C.Width];
                NSBitmapImageRep z = (NSBitmapImageRep)C.ToNative().Representations()[0];
                unsafe
                {
                    byte* scan0 = (byte*)C.CreatePointerToData();
                    for (int y = 0; y < C.Height; y++)
                    {
                        for (int x = 0; x < C.Width; x++)
                        {
                            int j = 0;

                            if (MakeSafe)
                            {
                                // With MakeSafe, alpha above 128 becomes fully opaque and anything
                                // else becomes fully transparent.
                                int a = *scan0;

                                if (a > 128)
                                {
                                    j |= unchecked((int)0xff000000);
                                }
                            }
                            else
                            {
                                j |= *scan0 << 24;
                            }
                            j |= scan0[1] << 16;
                            j |= scan0[2] << 8;
                            j |= scan0[3];
                            px[y * C.Width + x] = j;
                            scan0 += 4;
                        }
                        // Skips any bytes the native row holds beyond Width*4.
                        scan0 += z.BytesPerRow - C.Width * 4;
                    }
                    

                }
                C.ReleasePointerToData();
                PngEncoder pe = new PngEncoder(px, C.Width, C.Height, NewBits);
                byte[] b = pe.pngEncode();
                FS.Write(b, 0, b.Length);
            }
        }

        /// <summary>
        /// Returns a Width x Height array of palette indices and outputs the 256-entry palette.
        /// Quantization only happens when there are more than 384 distinct colors (1.5 x 256).
        /// </summary>
        static int[,] Compress(HCImage C, Dictionary<HCColor, int> ColorList, bool MakeSafe, out HCColor[] Pal)
        {
            int MaxCols = 256;
            
            int Step = 1;
            if (ColorList.Count > MaxCols * 1.5)
            {
                // For example, 5000 colors gives GetSteps 5 (5000/2 and 5000/3 are still at least
                // 1536, while 5000/5 = 1000 is below it).
                Step = GetSteps(ColorList.Count, MaxCols);
                Dictionary<HCColor, int> A = null;
                // The +2 cancels the first -2 inside the loop, so the first attempt uses GetSteps'
                // value. Later attempts shrink the step by 2 while fewer than 225 colors remain
                // and the step is above 3.
                Step += 2;
                do
                {
                    Step -= 2;
                    A = ReduceColorList(ColorList, C.Width, C.Height, Step, MakeSafe);
                }
                while (A.Count < MaxCols - 31 && Step > 3);
                // If the reduction still leaves over 1500 colors, coarser steps are tried one at a
                // time.
                while (A.Count > 1500)
                {
                    Step++;
                    A = ReduceColorList(ColorList, C.Width, C.Height, Step, MakeSafe);
                }
                ColorList = A;
            }

            List<HCColor> Sort = SortColorList(ColorList);
            int[,] NewIm = new int[C.Width, C.Height];
            Dictionary<HCColor, int> Index = new Dictionary<HCColor, int>();

            // Fills Index for every color in Sort. Pixels whose quantized color is missing from
            // Index are added later by DrawImage.
            Pal = GetPalette(Sort, Index, MaxCols, Step);

            DrawImage(C, NewIm, Index, Sort, MaxCols, Step, MakeSafe);

            return NewIm;
        }
        /// <summary>
        /// Quantizes each pixel with its coordinates, so pixels of the same source color can round
        /// up or down in a dither pattern. Those variants can be missing from Index, which is built
        /// with coordinates (0,0). In that case they are mapped to the nearest palette entry and
        /// cached in Index. Any exception stops the walk silently and leaves the remaining entries
        /// at 0.
        /// </summary>
        static unsafe void DrawImage(HCImage Source, int[,] NewImage, Dictionary<HCColor, int> Index, List<HCColor> Sort, int MaxCols, int Step, bool MakeSafe)
        {
            if (Source == null || Source.ToNative() == null)
            {
                return;
            }
            int wid = Source.Width;
            int hei = Source.Height;
            try
            {
                    byte* scan0 = (byte*)Source.CreatePointerToData();
                    NSBitmapImageRep z = (NSBitmapImageRep)Source.ToNative().Representations()[0];
                    for (int y = 0; y < hei; y++)
                    {
                    for (int x = 0; x < wid; x++)
                    {
                        // Byte 0 is passed as alpha, and the remaining three bytes are the color
                        // channels.
                        HCColor n = new HCColor(GetStep(scan0[0], Step, x, y, true, MakeSafe), GetStep(scan0[1], Step, x, y, false, MakeSafe), GetStep(scan0[2], Step, x, y, false, MakeSafe), GetStep(scan0[3], Step, x, y, false, MakeSafe));
                        if (!Index.ContainsKey(n))
                        {
                            AddColorToIndex(n, Index, Sort, MaxCols, Step);
                        }
                        NewImage[x, y] = Index[n];
                        scan0 += 4;
                    }
                    scan0 += z.BytesPerRow - Source.Width * 4;
                    }
                    Source.ReleasePointerToData();
            }
            catch
            {

            }
            
        }

        /// <summary>
        /// Only colors used by fewer than 0.5% of the pixels are quantized; for a 100x100 image
        /// that means counts below 50. Frequent colors stay exact. Colors that collapse to the same
        /// value have their counts summed.
        /// </summary>
        static Dictionary<HCColor, int> ReduceColorList(Dictionary<HCColor, int> CountList, int Width, int Height, int Step, bool MakeSafe)
        {
            Dictionary<HCColor, int> New = new Dictionary<HCColor, int>();
            var pxpera = Width * Height / 200;
            var enu = CountList.GetEnumerator();
            while (enu.MoveNext())
            {
                HCColor col = enu.Current.Key;
                if (enu.Current.Value < pxpera)
                {
                    // Coordinates (0,0) select plain rounding in GetStep, with no floor or ceiling
                    // dithering.
                    col = new HCColor(GetStep(col.A, Step, 0, 0, true, MakeSafe), GetStep(col.R, Step, 0, 0, false, MakeSafe), GetStep(col.G, Step, 0, 0, false, MakeSafe), GetStep(col.B, Step, 0, 0, false, MakeSafe));
                }
                if (!New.ContainsKey(col))
                {
                    New.Add(col, enu.Current.Value);
                }
                else
                {
                    New[col] = New[col] + enu.Current.Value;
                }
            }
            return New;
        }

        /// <summary>
        /// Quantizes one channel to a multiple of Step. The choice of rounding depends on pixel
        /// parity, which gives an ordered dither.
        /// </summary>
        static int GetStep(int Value, int Step, int X, int Y, bool Alpha, bool MakeSafe)
        {
            // Outside the MakeSafe alpha case, 0 and 255 and a step of 1 pass through unchanged,
            // so pure black, white and opaque values stay exact.
            if (!MakeSafe || !Alpha)
            {
                if (Value == 255 || Value == 0 || Step == 1)
                {
                    return Value;
                }
            }
            if (Alpha)
            {
                if (MakeSafe)
                {
                    // MakeSafe alpha always becomes 0 or 255. Mid-range values become a 2x2
                    // pattern: 40–117 is opaque on 1 pixel in 4, 118–161 is a checkerboard, and
                    // 162–235 is opaque on 3 in 4.
                    if (Value > 235)
                    {
                        return 255;
                    }
                    else if (Value < 40)
                    {
                        return 0;
                    }
                    else if (Value < 118)
                    {
                        if (X % 2 == 0 && Y % 2 == 0)
                        {
                            return 255;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else if (Value < 162)
                    {
                        if (X % 2 == Y % 2)
                        {
                            return 255;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        if (X % 2 == 0 && Y % 2 == 0)
                        {
                            return 0;
                        }
                        else
                        {
                            return 255;
                        }
                    }
                }
                else
                {
                    // Without MakeSafe, alpha is quantized twice as coarsely as the color
                    // channels.
                    Step *= 2;
                }
            }
            int xMod = X % 2;
            int yMod = Y % 2;
            // With matching x and y parity the value is rounded to the nearest step. For example,
            // value 100 with step 9 gives 99. Even x with odd y floors the value (also 99 here),
            // and odd x with even y takes the ceiling (108). Results are capped at 255.
            if (xMod == yMod)
            {
                int n = Step * (int)Math.Round(((float)Value / (float)Step));
                if (n > 255)
                {
                    n = 255;
                }
                return n;
            }
            else if (xMod == 0)
            {
                return Step * (int)Math.Floor(((float)Value / (float)Step));
            }
            else
            {
                int n = Step * (int)Math.Ceiling(((float)Value / (float)Step));
                if (n > 255)
                {
                    n = 255;
                }
                return n;
            }
        }

        /// <summary>
        /// Returns colors ordered by descending count, with Transparent first when present.
        /// Transparent is removed from the passed dictionary, and the sort starts after it, so its
        /// count is never looked up.
        /// </summary>
        static List<HCColor> SortColorList(Dictionary<HCColor, int> CountList)
        {
            List<HCColor> r = new List<HCColor>();
            int pos = 0;
            if (CountList.ContainsKey(Transparent))
            {
                r.Add(Transparent);
                CountList.Remove(Transparent);
                pos++;
            }
            var enu = CountList.GetEnumerator();
            while (enu.MoveNext())
            {
                r.Add(enu.Current.Key);
            }
            bool Finished = false;
            int cnt = 0;
            // Bubble sort. The flag is set whenever a swap happens, and passes repeat until a pass
            // makes no swaps.
            do
            {
                cnt++;
                Finished = false;
                for (int x = pos; x < r.Count - 1; x++)
                {
                    if (CountList[r[x]] < CountList[r[x + 1]])
                    {
                        HCColor tmp = r[x];
                        r[x] = r[x + 1];
                        r[x + 1] = tmp;
                        Finished = true;
                    }
                }
            }
            while (Finished);
            return r;
        }

        /// <summary>
        /// Returns the first step that brings Count/step below six times MaxCols (1536 for 256). If
        /// none does, it returns 19.
        /// </summary>
        static int GetSteps(int Count, int MaxCols)
        {
            int Step = 1;
            for (int i = 0; i < Steps.Length; i++)
            {
                Step = Steps[i];
                if (Count / Steps[i] < MaxCols * 6)
                {
                    break;
                }
            }
            return Step;
        }
        /// <summary>
        /// Slots 0..255 take the first sorted colors. Every later color maps in Index to the
        /// earlier slot with the smallest summed absolute ARGB difference. Slots beyond Sort.Count
        /// keep their default value.
        /// </summary>
        static HCColor[] GetPalette(List<HCColor> Sort, Dictionary<HCColor, int> Index, int MaxCols, int Step)
        {
            HCColor[] Pel = new HCColor[MaxCols];
            for (int i = 0; i < MaxCols && i < Sort.Count; i++)
            {
                Pel[i] = Sort[i];
                Index.Add(Sort[i], i);
            }
            if (Sort.Count > MaxCols)
            {
                int Dif = 0;
                int Least = int.MaxValue;
                int NearIndex = 0;
                for (int i = MaxCols; i < Sort.Count; i++)
                {
                    HCColor n = Sort[i];
                    NearIndex = 0;
                    Least = int.MaxValue;
                    for (int j = 0; j < MaxCols; j++)
                    {
                        HCColor j2 = Sort[j];
                        // Ties keep the lower slot because only a strictly smaller difference
                        // replaces the current best.
                        Dif = Math.Abs(n.A - j2.A) + Math.Abs(n.R - j2.R) + Math.Abs(n.G - j2.G) + Math.Abs(n.B - j2.B);
                        if (Dif < Least)
                        {
                            Least = Dif;
                            NearIndex = j;
                            if (Least == 0)
                            {
                                break;
                            }
                        }
                    }
                    Index.Add(Sort[i], NearIndex);
                }
            }
            return Pel;
        }
        /// <summary>
        /// Uses the same nearest-slot search as GetPalette for a color first seen while drawing,
        /// and caches the result so later pixels of that color skip the search.
        /// </summary>
        static void AddColorToIndex(HCColor Col, Dictionary<HCColor, int> Index, List<HCColor> Sort, int MaxCols, int Step)
        {
            int Dif = 0;
            int Least = int.MaxValue;
            int NearIndex = 0;
            Least = int.MaxValue;
            for (int i = 0; i < MaxCols && i < Sort.Count; i++)
            {
                HCColor n = Sort[i];
                Dif = Math.Abs(Col.A - n.A) + Math.Abs(Col.R - n.R) + Math.Abs(Col.G - n.G) + Math.Abs(Col.B - n.B);
                if (Dif < Least)
                {
                    Least = Dif;
                    NearIndex = i;
                    if (Least == 0)
                    {
                        break;
                    }
                }
            }
            Index.Add(Col, NearIndex);
        }

        /// <summary>
        /// Counts pixels per color. An opaque color is recorded as 2 when first seen and a
        /// non-opaque color as 0, and each later occurrence adds 1. For example, an opaque color
        /// seen three times counts 4, while a translucent one counts 2, so translucent colors rank
        /// lower. HasAlpha reports whether any non-opaque entry was added. Exceptions stop the
        /// count silently and return what was gathered.
        /// </summary>
        static unsafe Dictionary<HCColor, int> GetColorList(HCImage NewImage, int Bits, bool MakeSafe, bool IncludeTransparent, out bool HasAlpha)
        {
            Dictionary<HCColor, int> Result = new Dictionary<HCColor, int>();
            if (NewImage == null)
            {
                HasAlpha = false;
                return Result;
            }
            int wid = NewImage.Width;
            int hei = NewImage.Height;
            HasAlpha = false;
            try
            {
                HCColor hC;
                if (IncludeTransparent)
                {
                    // Seeds the padding color with a count of 1 so it exists even if no pixel uses
                    // it.
                    hC = HCColors.Transparent;
                    if (!Result.ContainsKey(hC))
                    {
                        HasAlpha = true;
                        Result.Add(hC, 1);
                    }
                }
                byte* scan0 = (byte*)NewImage.CreatePointerToData();
                NSBitmapImageRep z = (NSBitmapImageRep)NewImage.ToNative().Representations()[0];
                for (int y = 0; y < hei; y++)
                {
                    for (int x = 0; x < wid; x++)
                    {
                        var alpha = *scan0;
                        // With MakeSafe, a pixel that is not fully opaque also registers a
                        // zero-alpha version of its RGB, and is then counted as its opaque
                        // version.
                        if (MakeSafe)
                        {
                            if (alpha < 255)
                            {
                                hC = new HCColor(0, scan0[1], scan0[2], scan0[3]);
                                if (!Result.ContainsKey(hC))
                                {
                                    HasAlpha = true;
                                    Result.Add(hC, 0);
                                }
                            }
                            hC = new HCColor(255, scan0[1], scan0[2], scan0[3]);
                        }
                        else
                        {
                            hC = new HCColor(scan0[0], scan0[1], scan0[2], scan0[3]);
                        }

                        if (!Result.ContainsKey(hC))
                        {
                            if (hC.A < 255)
                            {
                                HasAlpha = true;
                                Result.Add(hC, 0);
                            }
                            else
                            {
                                Result.Add(hC, 2);
                            }
                        }
                        else
                        {
                            Result[hC] = Result[hC] + 1;
                        }
                        scan0 += 4;
                    }
                    scan0 += z.BytesPerRow - NewImage.Width * 4;
                }
                NewImage.ReleasePointerToData();
            }
            catch
            {

            }
            return Result;
        }
    }
}
