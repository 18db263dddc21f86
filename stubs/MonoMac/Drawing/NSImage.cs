// Stand-in for MonoMac's NSImage, NSImageRep and NSBitmapImageRep on System.Drawing.Bitmap: real decoding and
// encoding of PNG, JPEG, GIF, BMP and TIFF; pixel data is 8-bit A, R, G, B per pixel, first row at the top.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public enum NSCompositingOperation { Clear, Copy, SourceOver }

	[Flags]
	public enum NSBitmapFormat { AlphaFirst = 1, AlphaNonpremultiplied = 2, FloatingPointSamples = 4, ThirtyTwoBitLittleEndian = 1 << 9 }

	public enum NSBitmapImageFileType { NSTIFFFileType, NSBMPFileType, NSGIFFileType, NSJPEGFileType, NSPNGFileType }

	public class NSImageRep : NSObject
	{
		public virtual int PixelsWide { get { return 0; } }

		public virtual int PixelsHigh { get { return 0; } }
	}

	/// <summary>
	/// A bitmap rep. Its pixels live in a Format32bppArgb Bitmap; once BitmapData has been handed out they live in
	/// that A, R, G, B buffer until the bitmap is next drawn, drawn into, read or encoded.
	/// </summary>
	public class NSBitmapImageRep : NSImageRep
	{
		Bitmap MyBitmap, MyPadded;
		IntPtr MyData;
		readonly long MySize;
		bool DataLive;

		internal NSBitmapImageRep(Bitmap B)
		{
			MyBitmap = B;
			MySize = B.Width * B.Height * 4L + 1;
			GC.AddMemoryPressure(MySize);
		}

		public NSBitmapImageRep(IntPtr planes, int width, int height, int bps, int spp, bool alpha, bool isPlanar, string colorSpaceName, NSBitmapFormat bitmapFormat, int rBytes, int pBits)
			: this(new Bitmap(Math.Max(width, 1), Math.Max(height, 1), PixelFormat.Format32bppArgb))
		{
		}

		public override int PixelsWide { get { return MyBitmap.Width; } }

		public override int PixelsHigh { get { return MyBitmap.Height; } }

		public int BytesPerRow { get { return MyBitmap.Width * 4; } }

		internal Bitmap Bitmap
		{
			get
			{
				SyncBitmap();
				return MyBitmap;
			}
		}

		// Copies between the bitmap (B, G, R, A in memory) and the data buffer (A, R, G, B).
		unsafe void Copy(bool ToData)
		{
			var Rect = new Rectangle(0, 0, MyBitmap.Width, MyBitmap.Height);
			var Locked = MyBitmap.LockBits(Rect, ToData ? ImageLockMode.ReadOnly : ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < Rect.Height; y++)
			{
				byte* Bgra = (byte*)Locked.Scan0 + y * Locked.Stride;
				byte* Argb = (byte*)MyData + y * BytesPerRow;
				for (int x = 0; x < Rect.Width; x++, Bgra += 4, Argb += 4)
				{
					if (ToData)
					{
						Argb[0] = Bgra[3]; Argb[1] = Bgra[2]; Argb[2] = Bgra[1]; Argb[3] = Bgra[0];
					}
					else
					{
						Bgra[3] = Argb[0]; Bgra[2] = Argb[1]; Bgra[1] = Argb[2]; Bgra[0] = Argb[3];
					}
				}
			}
			MyBitmap.UnlockBits(Locked);
		}

		internal void SyncBitmap()
		{
			if (DataLive)
			{
				DataLive = false;
				MyPadded = null;
				Copy(false);
			}
		}

		// Called before a context draws into the bitmap.
		internal void Changing()
		{
			SyncBitmap();
			MyPadded = null;
		}

		/// <summary>
		/// The bitmap with its edge pixels repeated one pixel outwards, so that scaled drawing doesn't fade the
		/// edges (libgdiplus samples outside the source rectangle).
		/// </summary>
		internal unsafe Bitmap Padded
		{
			get
			{
				var B = Bitmap;
				if (MyPadded != null)
					return MyPadded;
				int W = B.Width, H = B.Height;
				var P = new Bitmap(W + 2, H + 2, PixelFormat.Format32bppArgb);
				var S = B.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				var D = P.LockBits(new Rectangle(0, 0, W + 2, H + 2), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				for (int y = 0; y < H + 2; y++)
				{
					uint* From = (uint*)((byte*)S.Scan0 + Math.Min(Math.Max(y - 1, 0), H - 1) * S.Stride);
					uint* To = (uint*)((byte*)D.Scan0 + y * D.Stride);
					for (int x = 0; x < W + 2; x++)
						To[x] = From[Math.Min(Math.Max(x - 1, 0), W - 1)];
				}
				B.UnlockBits(S);
				P.UnlockBits(D);
				return MyPadded = P;
			}
		}

		public IntPtr BitmapData
		{
			get
			{
				if (!DataLive)
				{
					if (MyData == IntPtr.Zero)
						MyData = Marshal.AllocHGlobal(BytesPerRow * PixelsHigh);
					Copy(true);
					DataLive = true;
				}
				return MyData;
			}
		}

		public NSColor ColorAt(int x, int y)
		{
			var C = Bitmap.GetPixel(x, y);
			return NSColor.FromCalibratedRgba(C.R / 255f, C.G / 255f, C.B / 255f, C.A / 255f);
		}

		// JPEG takes its quality (0 to 1) from the NSImageCompressionFactor property.
		public NSData RepresentationUsingTypeProperties(NSBitmapImageFileType storageType, NSDictionary properties)
		{
			var Formats = new[] { ImageFormat.Tiff, ImageFormat.Bmp, ImageFormat.Gif, ImageFormat.Jpeg, ImageFormat.Png };
			var Format = Formats[(int)storageType];
			var Stream = new MemoryStream();
			var Factor = properties == null ? null : properties.Get(new NSString("NSImageCompressionFactor")) as NSNumber;
			try
			{
				if (Format == ImageFormat.Jpeg && Factor != null)
				{
					var Parameters = new EncoderParameters(1);
					Parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Round(Math.Max(0, Math.Min(1, Factor.FloatValue)) * 100));
					Bitmap.Save(Stream, Array.Find(ImageCodecInfo.GetImageEncoders(), C => C.FormatID == ImageFormat.Jpeg.Guid), Parameters);
				}
				else if (Format == ImageFormat.Gif)
					SaveGif(Stream);
				else
					Bitmap.Save(Stream, Format);
			}
			catch (Exception)
			{
				return null;
			}
			return new NSData(Stream.ToArray());
		}

		// A GIF as Cocoa writes one: GIF89a, 8 bits a pixel on one fixed 256-colour global table (a 6x6x6 colour
		// cube, 39 greys, index 255 for pixels under half opaque), each pixel the nearest colour; no extension blocks.
		unsafe void SaveGif(MemoryStream S)
		{
			var Source = Bitmap;
			int W = Source.Width, H = Source.Height;
			using (var Indexed = new Bitmap(W, H, PixelFormat.Format8bppIndexed))
			{
				var Palette = Indexed.Palette;
				for (int i = 0; i < 256; i++)
					Palette.Entries[i] = i < 216 ? Color.FromArgb(i / 36 * 51, i / 6 % 6 * 51, i % 6 * 51) : Color.FromArgb(i < 255 ? 255 : 0, (i - 215) * 255 / 40, (i - 215) * 255 / 40, (i - 215) * 255 / 40);
				Indexed.Palette = Palette;
				var From = Source.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				var To = Indexed.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
				for (int y = 0; y < H; y++)
				{
					byte* Bgra = (byte*)From.Scan0 + y * From.Stride, Index = (byte*)To.Scan0 + y * To.Stride;
					for (int x = 0; x < W; x++, Bgra += 4)
					{
						int R = Bgra[2], G = Bgra[1], B = Bgra[0], Cr = (R + 25) / 51 * 51, Cg = (G + 25) / 51 * 51, Cb = (B + 25) / 51 * 51;
						int Grey = Math.Min(Math.Max(((R + G + B) * 40 + 382) / 765, 1), 39), V = Grey * 255 / 40;
						bool UseGrey = (R - V) * (R - V) + (G - V) * (G - V) + (B - V) * (B - V) < (R - Cr) * (R - Cr) + (G - Cg) * (G - Cg) + (B - Cb) * (B - Cb);
						Index[x] = (byte)(Bgra[3] < 128 ? 255 : UseGrey ? 215 + Grey : Cr / 51 * 36 + Cg / 51 * 6 + Cb / 51);
					}
				}
				Source.UnlockBits(From);
				Indexed.UnlockBits(To);
				Indexed.Save(S, ImageFormat.Gif);
			}
			S.Position = 4;
			S.WriteByte((byte)'9');
		}

		internal NSBitmapImageRep Duplicate()
		{
			return new NSBitmapImageRep(Bitmap.Clone(new Rectangle(0, 0, PixelsWide, PixelsHigh), PixelFormat.Format32bppArgb));
		}

		~NSBitmapImageRep()
		{
			if (MyData != IntPtr.Zero)
				Marshal.FreeHGlobal(MyData);
			GC.RemoveMemoryPressure(MySize);
		}
	}

	public class NSImage : NSObject
	{
		readonly List<NSImageRep> MyReps = new List<NSImageRep>();

		public NSImage()
		{
		}

		// A file or data that holds no image gives no NSImage: the init returns nil, which the binding reports
		// by throwing, as its callers expect.
		public NSImage(string fileName)
		{
			try
			{
				using (var S = File.OpenRead(fileName))
					Decode(S);
			}
			catch (Exception e)
			{
				throw NoImage("initWithContentsOfFile:", e);
			}
		}

		public NSImage(NSData data)
		{
			try
			{
				Decode(data.AsStream());
			}
			catch (Exception e)
			{
				throw NoImage("initWithData:", e);
			}
		}

		static Exception NoImage(string Init, Exception Cause)
		{
			return new Exception("Could not initialize an instance of the type 'MonoMac.AppKit.NSImage': the native '" + Init + "' method returned nil.", Cause);
		}

		// The first frame, as a 32-bit ARGB bitmap of the same pixel size.
		void Decode(Stream S)
		{
			using (var Img = Image.FromStream(S))
			{
				var B = new Bitmap(Img.Width, Img.Height, PixelFormat.Format32bppArgb);
				using (var G = Graphics.FromImage(B))
				{
					G.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					G.DrawImage(Img, new Rectangle(0, 0, Img.Width, Img.Height));
				}
				AddRepresentation(new NSBitmapImageRep(B));
				Size = new SizeF(Img.Width, Img.Height);
			}
		}

		/// <summary>
		/// An image decoded from a stream, or null when the stream holds no image.
		/// </summary>
		public static NSImage FromStream(Stream stream)
		{
			var N = new NSImage();
			try
			{
				N.Decode(stream);
			}
			catch (Exception)
			{
				return null;
			}
			return N;
		}

		public SizeF Size { get; set; }

		public NSImageRep[] Representations()
		{
			return MyReps.ToArray();
		}

		public void AddRepresentation(NSImageRep imageRep)
		{
			MyReps.Add(imageRep);
		}

		public void RemoveRepresentation(NSImageRep imageRep)
		{
			MyReps.Remove(imageRep);
		}

		/// <summary>
		/// Draws part of the image (srcRect in the image's own coordinates: origin at the bottom left, in points
		/// of Size) into dstRect of the current context, unflipped, faded by delta.
		/// </summary>
		public void DrawInRect(RectangleF dstRect, RectangleF srcRect, NSCompositingOperation op, float delta)
		{
			var Context = NSGraphicsContext.CurrentContext;
			var Rep = MyReps.Count > 0 ? MyReps[0] as NSBitmapImageRep : null;
			if (Context == null || Rep == null)
				return;
			float W = Size.Width > 0 ? Size.Width : Rep.PixelsWide, H = Size.Height > 0 ? Size.Height : Rep.PixelsHigh;
			if (srcRect.Width == 0 || srcRect.Height == 0)
				srcRect = new RectangleF(0, 0, W, H);
			float Sx = Rep.PixelsWide / W, Sy = Rep.PixelsHigh / H;
			var Source = new RectangleF(srcRect.X * Sx, (H - srcRect.Bottom) * Sy, srcRect.Width * Sx, srcRect.Height * Sy);
			Context.GraphicsPort.DrawImage(Rep, dstRect, Source, delta);
		}

		public override NSObject Copy()
		{
			var N = new NSImage();
			foreach (var Rep in MyReps)
				N.AddRepresentation(Rep is NSBitmapImageRep ? ((NSBitmapImageRep)Rep).Duplicate() : Rep);
			N.Size = Size;
			return N;
		}
	}
}
