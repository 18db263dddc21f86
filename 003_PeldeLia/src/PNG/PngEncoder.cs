using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace PeldeLia.PNG
{
    /// <summary>
    /// Writes a PNG file. With a palette the pixels are palette indices (8 bits, colour type 3,
    /// alpha in a tRNS chunk); without one they are ARGB ints, written as RGB for 24 bits and
    /// RGBA otherwise.
    /// </summary>
    class PngEncoder
    {
        int[] Pixels;
        int Width;
        int Height;
        int Bits;
        HCColor[] Palette;

        public PngEncoder(int[] NewPixels, int NewWidth, int NewHeight, int NewBits)
            : this(NewPixels, NewWidth, NewHeight, NewBits, null)
        {
        }

        public PngEncoder(int[] NewPixels, int NewWidth, int NewHeight, int NewBits, HCColor[] NewPalette)
        {
            Pixels = NewPixels;
            Width = NewWidth;
            Height = NewHeight;
            Bits = NewBits;
            Palette = NewPalette;
        }

        public byte[] pngEncode()
        {
            MemoryStream Output = new MemoryStream();
            Output.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

            int Channels = Palette != null ? 1 : (Bits == 24 ? 3 : 4);
            byte[] Header = new byte[13];
            PutInt(Header, 0, Width);
            PutInt(Header, 4, Height);
            Header[8] = 8;
            Header[9] = (byte)(Palette != null ? 3 : (Channels == 3 ? 2 : 6));
            WriteChunk(Output, "IHDR", Header);

            if (Palette != null)
            {
                byte[] Colors = new byte[Palette.Length * 3];
                byte[] Alpha = new byte[Palette.Length];
                int LastAlpha = 0;
                for (int i = 0; i < Palette.Length; i++)
                {
                    Colors[i * 3] = Palette[i].R;
                    Colors[i * 3 + 1] = Palette[i].G;
                    Colors[i * 3 + 2] = Palette[i].B;
                    Alpha[i] = Palette[i].A;
                    if (Alpha[i] != 255)
                    {
                        LastAlpha = i + 1;
                    }
                }
                WriteChunk(Output, "PLTE", Colors);
                if (LastAlpha > 0)
                {
                    byte[] Trns = new byte[LastAlpha];
                    Array.Copy(Alpha, Trns, LastAlpha);
                    WriteChunk(Output, "tRNS", Trns);
                }
            }

            // Every row starts with filter type 0 (none).
            byte[] Raw = new byte[Height * (Width * Channels + 1)];
            int Pos = 0;
            for (int y = 0; y < Height; y++)
            {
                Raw[Pos++] = 0;
                for (int x = 0; x < Width; x++)
                {
                    int P = Pixels[y * Width + x];
                    if (Palette != null)
                    {
                        Raw[Pos++] = (byte)P;
                        continue;
                    }
                    Raw[Pos++] = (byte)(P >> 16);
                    Raw[Pos++] = (byte)(P >> 8);
                    Raw[Pos++] = (byte)P;
                    if (Channels == 4)
                    {
                        Raw[Pos++] = (byte)(P >> 24);
                    }
                }
            }
            MemoryStream Compressed = new MemoryStream();
            DeflaterOutputStream Zip = new DeflaterOutputStream(Compressed, new Deflater(Deflater.BEST_COMPRESSION));
            Zip.IsStreamOwner = false;
            Zip.Write(Raw, 0, Raw.Length);
            Zip.Close();
            WriteChunk(Output, "IDAT", Compressed.ToArray());
            WriteChunk(Output, "IEND", new byte[0]);
            return Output.ToArray();
        }

        static void PutInt(byte[] Buffer, int Offset, int Value)
        {
            Buffer[Offset] = (byte)(Value >> 24);
            Buffer[Offset + 1] = (byte)(Value >> 16);
            Buffer[Offset + 2] = (byte)(Value >> 8);
            Buffer[Offset + 3] = (byte)Value;
        }

        static void WriteChunk(Stream Output, string Type, byte[] Data)
        {
            byte[] Chunk = new byte[Data.Length + 12];
            PutInt(Chunk, 0, Data.Length);
            for (int i = 0; i < 4; i++)
            {
                Chunk[4 + i] = (byte)Type[i];
            }
            Array.Copy(Data, 0, Chunk, 8, Data.Length);
            ICSharpCode.SharpZipLib.Checksum.Crc32 Crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            Crc.Update(new ArraySegment<byte>(Chunk, 4, Data.Length + 4));
            PutInt(Chunk, Data.Length + 8, (int)Crc.Value);
            Output.Write(Chunk, 0, Chunk.Length);
        }
    }
}
