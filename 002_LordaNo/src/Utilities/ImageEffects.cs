using System;
using PeldeLia;
using RotateFlipType = System.Drawing.RotateFlipType;
#if MAC
using MonoMac.AppKit;
#endif

namespace LordaNo.Utilities
{
	public class ImageEffects
	{
		public ImageEffects ()
		{
		}

		public static HCImage Sharpen(HCImage img)
		{
			return Apply(img, new int[,] {{0, -1, 0},
				{-1, 5, -1},
				{0, -1, 0}});
		}

		public static HCImage Blur(HCImage img)
		{
			return Apply(img, new int[,] {{1, 3, 1},
				{3, 9, 3},
				{1, 3, 1}});
		}

		private unsafe static HCImage Apply(HCImage rimg, int[,] kernel)
		{
			// if image is empty exit now
			if (rimg.ToNative() == null)
				return rimg;

			// check algorithm support
			int order = kernel.GetLength(0);
			if ((order != kernel.GetLength(1)) || (order < 3) || (order > 25) || (order % 2 == 0))
				throw new ArgumentException();

			int size = order;
			int pixelMargin = size >> 1;

			int width = rimg.Width;
			int height = rimg.Height;
			HCImage result = new HCImage(width, height);
			byte* dst;
			byte* src;
			byte* p;

			int stride = width * 4;

			try {
				src = (byte*)rimg.CreatePointerToData().ToPointer() ;
				dst = (byte*)result.CreatePointerToData().ToPointer();
				int filterOffset = pixelMargin;

				// do the filter
				for (int offsetY = 0; offsetY < height; offsetY++)
				{
					for (int offsetX = 0; offsetX < width; offsetX++)
					{
						int newAlpha = 0, totalAlpha = 0, newRed = 0, newGreen = 0, newBlue = 0;

						// browse kernel

						for (int filterY = 0; filterY < size; ++filterY)
						{
							// calculate corresponding y
							int k = offsetY + (filterY - filterOffset);
							if (k < 0) continue;
							if (k >= height) break;

							for (int filterX = 0; filterX < size; ++filterX)
							{
								// calculate corresponding x
								int m = offsetX + (filterX - filterOffset);
								if (m < 0) continue;
								if (m >= width) break;

								int kernelVal = kernel[filterY, filterX];

								// get pixel to process
								p = src + (k * stride) + m * 4;

								totalAlpha += kernelVal;
								newAlpha += kernelVal * p[0];
								newRed += kernelVal * p[1];
								newGreen += kernelVal * p[2];
								newBlue += kernelVal * p[3];

							}
						}

						if (totalAlpha != 0)
						{
							newAlpha /= totalAlpha;
							newRed /= totalAlpha;
							newGreen /= totalAlpha;
							newBlue /= totalAlpha;
						}

						// make sure that RGB values are in [0, 255] range
						*dst =
							newAlpha <= 255 ? (newAlpha >= 0 ? ((byte) newAlpha) : ((byte) 0)) : ((byte) 255);
						dst[1] =
							newRed <= 255 ? (newRed >= 0 ? ((byte) newRed) : ((byte) 0)) : ((byte) 255);
						dst[2] =
							newGreen <= 255 ? (newGreen >= 0 ? ((byte) newGreen) : ((byte) 0)) : ((byte) 255);
						dst[3] =
							newBlue <= 255 ? (newBlue >= 0 ? ((byte) newBlue) : ((byte) 0)) : ((byte) 255);

						dst += 4;
						// new pixel done
					}
				}
			} catch {
			}

			result.ReleasePointerToData();
			rimg.ReleasePointerToData();

			return result;
		}

		public unsafe static HCImage Grayscale(HCImage NewImage)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			int W = NewImage.Width;
			int H = NewImage.Height;
			HCImage output = new HCImage(W, H);
			byte* srcPix;
			byte* outputPix;
			byte grayRes;
			try {
				srcPix = (byte*)NewImage.CreatePointerToData().ToPointer() ;
				outputPix = (byte*)output.CreatePointerToData().ToPointer();
				// loop and convert each pixel.
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						grayRes = (byte)((srcPix[1] + srcPix[2] + srcPix[3]) / 3);
						*outputPix = *srcPix; // A
						outputPix[1] = grayRes; // R
						outputPix[2] = grayRes; // G
						outputPix[3] = grayRes; // B 
						srcPix += 4;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();
			NewImage.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage Negative(HCImage NewImage)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			int W = NewImage.Width;
			int H = NewImage.Height;
			HCImage output = new HCImage(W, H);
		
			byte* srcPix;
			byte* outputPix;
			try {
				srcPix = (byte*)NewImage.CreatePointerToData().ToPointer() ;
				outputPix = (byte*)output.CreatePointerToData().ToPointer();
				// loop and convert each pixel.
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						*outputPix = *srcPix; // A 
						outputPix[1] = (byte)(255 - srcPix[1]); // R 
						outputPix[2] = (byte)(255 - srcPix[2]); // G
						outputPix[3] = (byte)(255 - srcPix[3]); // B 
						srcPix += 4;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();
			NewImage.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage Noise(HCImage NewImage, Int32 Strength)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			int W = NewImage.Width;
			int H = NewImage.Height;
			HCImage output = new HCImage(W, H);

			byte* srcPix;
			byte* outputPix;

			try {
				Int32 Res = 0;
				srcPix = (byte*)NewImage.CreatePointerToData().ToPointer() ;
				outputPix = (byte*)output.CreatePointerToData().ToPointer();
				int sr2 = Strength + Strength + 1;
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						*outputPix = *srcPix; // A
						if (*srcPix > 0)
						{
							Res = srcPix[1] - Strength + PeldeLia.Tools.Rnd.Next(sr2);
							if (Res < 0) Res = 0;
							if (Res > 255) Res = 255;
							outputPix[1] = (byte)Res; // R
							Res = srcPix[3] - Strength + PeldeLia.Tools.Rnd.Next(sr2);
							if (Res < 0) Res = 0;
							if (Res > 255) Res = 255;
							outputPix[3] = (byte)Res; // B
							Res = srcPix[2] - Strength + PeldeLia.Tools.Rnd.Next(sr2);
							if (Res < 0) Res = 0;
							if (Res > 255) Res = 255;
							outputPix[2] = (byte)Res; // G
						}

						srcPix += 4;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();
			NewImage.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage Tint(HCImage NewImage, HCColor Col, Int32 Strength)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			int W = NewImage.Width;
			int H = NewImage.Height;
			Int32 rt = (int)Math.Round((Col.R * (Strength / 100f)));
			Int32 gt = (int)Math.Round((Col.G * (Strength / 100f)));
			Int32 bt = (int)Math.Round((Col.B * (Strength / 100f)));
			HCImage output = new HCImage(W, H);

			byte* srcPix;
			byte* outputPix;

			try {
				Int32 Res = 0;
				srcPix = (byte*)NewImage.CreatePointerToData().ToPointer() ;
				outputPix = (byte*)output.CreatePointerToData().ToPointer();
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						*outputPix = *srcPix; // A
						if (*srcPix > 0)
						{
							Res = srcPix[1] + rt;
							if (Res < 0) Res = 0;
							if (Res > 255) Res = 255;
							outputPix[1] = (byte)Res; // R
							Res = srcPix[3] + bt;
							if (Res < 0) Res = 0;
							if (Res > 255) Res = 255;
							outputPix[3] = (byte)Res; // B
							Res = srcPix[2] + gt;
							if (Res < 0) Res = 0;
							if (Res > 255) Res = 255;
							outputPix[2] = (byte)Res; // G
						}

						srcPix += 4;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();
			NewImage.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage Erase(HCImage NewImage, HCImage Mask)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			int W = NewImage.Width;
			int H = NewImage.Height;
			HCImage output = new HCImage(W, H);
			byte* srcPix;
			byte* maskPix;
			byte* outputPix;
			byte res = 0;
			try {
				Int32 Res = 0;
				srcPix = (byte*)NewImage.CreatePointerToData().ToPointer();
				maskPix = (byte*)Mask.CreatePointerToData().ToPointer();
				outputPix = (byte*)output.CreatePointerToData().ToPointer();
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						res = *maskPix;
						Res = *srcPix - res;
						if (Res < 0) Res = 0;
						if (Res > 255) Res = 255;

						*outputPix = (byte)Res; // A
						if (Res > 0)
						{
							outputPix[1] = srcPix[1]; // R 
							outputPix[2] = srcPix[2]; // G
							outputPix[3] = srcPix[3]; // B
						}
						srcPix += 4;
						maskPix += 4;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();
			NewImage.ReleasePointerToData();
			Mask.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage Brighten(HCImage NewImage, Int32 Value)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			Int32 W = NewImage.Width;
			Int32 H = NewImage.Height;
			HCImage output = new HCImage(W, H);
			byte* srcPix;
			byte* outputPix;
			try {
				Int32 p;
				srcPix = (byte*)NewImage.CreatePointerToData().ToPointer();
				outputPix = (byte*)output.CreatePointerToData().ToPointer();
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						*outputPix = *srcPix; // A
						p = srcPix[1]; p += Value; if (p < 0) p = 0; if (p > 255) p = 255;
						outputPix[1] = (byte)p; // R 
						p = srcPix[2]; p += Value; if (p < 0) p = 0; if (p > 255) p = 255;
						outputPix[2] = (byte)p; // G
						p = srcPix[3]; p += Value; if (p < 0) p = 0; if (p > 255) p = 255;
						outputPix[3] = (byte)p; // B 
						srcPix += 4;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();
			NewImage.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage Contrast(HCImage NewImage, Int32 Value)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			Int32 W = NewImage.Width;
			Int32 H = NewImage.Height;
			HCImage output = new HCImage(W, H);
			byte* srcPix;
			byte* outputPix;
			try {
				Int32 p;
				srcPix = (byte*)NewImage.CreatePointerToData().ToPointer();
				outputPix = (byte*)output.CreatePointerToData().ToPointer();
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						*outputPix = *srcPix; // A
						p = srcPix[1]; p = 128 + Tools.RoundDouble((p - 128) * ((100 - Value) / 100.0)); if (p < 0) p = 0; if (p > 255) p = 255;
						outputPix[1] = (byte)p; // R 
						p = srcPix[2]; p = 128 + Tools.RoundDouble((p - 128) * ((100 - Value) / 100.0));  if (p < 0) p = 0; if (p > 255) p = 255;
						outputPix[2] = (byte)p; // G
						p = srcPix[3]; p = 128 + Tools.RoundDouble((p - 128) * ((100 - Value) / 100.0));  if (p < 0) p = 0; if (p > 255) p = 255;
						outputPix[3] = (byte)p; // B 
						srcPix += 4;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();
			NewImage.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage Shadow(HCImage NewImage)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			int W = NewImage.Width;
			int H = NewImage.Height;
			HCImage output = new HCImage(W, H);

			byte* srcPix;
			byte* outputPix;
			try {
				byte S;
				srcPix = (byte*)NewImage.CreatePointerToData().ToPointer() ;
				outputPix = (byte*)output.CreatePointerToData().ToPointer();

				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						S = (byte)((*srcPix * 6) / 10);
						*outputPix = S; // A
						outputPix[1] = 0;
						outputPix[2] = 0;
						outputPix[3] = 0;
						srcPix += 4;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();
			NewImage.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage Sepia(HCImage NewImage)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			int W = NewImage.Width;
			int H = NewImage.Height;
			HCImage output = new HCImage(W, H);

			byte* srcPix;
			byte* outputPix;
			try {
				byte S;
				srcPix = (byte*)NewImage.CreatePointerToData().ToPointer() ;
				outputPix = (byte*)output.CreatePointerToData().ToPointer();
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						*outputPix = *srcPix; // A
						S = (byte)(0.299 * srcPix[1] + 0.587 * srcPix[2] + 0.114 * srcPix[3]);
						outputPix[1] = (byte)((S <= 206) ? S + 49 : 255); // R 
						outputPix[2] = (byte)((S >= 14) ? S - 14 : 0); // G
						outputPix[3] = (byte)((S >= 56) ? S - 56 : 0); // B 
						srcPix += 4;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();
			NewImage.ReleasePointerToData();

			return output;
		}

		public static HCImage FlipHorizontal(HCImage NewImage)
		{
			HCImage res = NewImage.Duplicate();
			res.RotateFlip(RotateFlipType.RotateNoneFlipX);
			return res;
		}

		public static HCImage FlipVertical(HCImage NewImage)
		{
			HCImage res = NewImage.Duplicate();
			res.RotateFlip(RotateFlipType.RotateNoneFlipY);
			return res;
		}

		public static HCImage RotateClockwise(HCImage NewImage)
		{
			HCImage res = NewImage.Duplicate();
			res.RotateFlip(RotateFlipType.Rotate90FlipNone);
			return res;
		}

		public static HCImage RotateAnticlockwise(HCImage NewImage)
		{
			HCImage res = NewImage.Duplicate();
			res.RotateFlip(RotateFlipType.Rotate270FlipNone);
			return res;
		}

		public unsafe static HCImage TiltX(HCImage NewImage, Int32 Amount)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			Int32 W = NewImage.Width;
			Int32 H = NewImage.Height;
			Single PixelNumberHeight = 0, LineHeight = 0;
			Int32 xx = 0;
			HCColor cl, cn;

			var rad = Math.Abs(Amount) / 180d * Math.PI;
			Int32 NPWidth = (Int32)Math.Ceiling(W * Math.Cos(rad));
			HCImage output = new HCImage(NPWidth, H);

			HCColor[,] src = new HCColor[NewImage.Width, NewImage.Height];
			HCColor[,] rs = new HCColor[NewImage.Width, NewImage.Height];

			byte* pixel;
			IntPtr pixels;

			try {
#if MAC
				NSBitmapImageRep rep = (NSBitmapImageRep) NewImage.ToNative().Representations()[0];
#endif
				pixels = NewImage.CreatePointerToData();
				pixel = (byte*) pixels.ToPointer() ;
				for (Int32 y = 0; y < H; y++)
				{
					for (Int32 x = 0; x < W; x++)
					{
						src[x, y] = new HCColor(*pixel, pixel[1], pixel[2], pixel[3]);
						pixel += 4;
					}
#if MAC
					//If incomplete row (ie: RGB)...
					pixel += rep.BytesPerRow - (NewImage.Width * 4);
#endif
				}
			} catch {
			}
			NewImage.ReleasePointerToData();

			Int32 h = 0;

			Int32 HHW = 0;
			for (Int32 xs = 0; xs < W; xs++)
			{
				if (Amount < 0)
				{
					HHW = xs;
					xx = (Int32)Math.Round(NPWidth - 1 - HHW * Math.Cos(rad));
				}
				else
				{
					HHW = (W - 1 - xs);
					xx = (Int32)Math.Round(HHW * Math.Cos(rad));
				}
				if (xx < 0) xx = 0;
				PixelNumberHeight = (Single)(1 - 0.5 * HHW * Math.Sin(rad) / W);
				LineHeight = ((H - PixelNumberHeight * H) / 2F);
				for (Int32 ys = 0; ys < H; ys++)
				{
					h = (Int32)Math.Round(LineHeight + ys * PixelNumberHeight);
					if (rs[xx, h].A == 0)
					{
						rs[xx, h] = src[W - 1 - xs, ys];
					}
					else
					{
						cl = src[W - 1 - xs, ys];
						cn = rs[xx, h];
						rs[xx, h] = new HCColor((cl.A+ cn.A)/2, (cl.R+ cn.R)/2, (cl.G+ cn.G)/2, (cl.B+ cn.B)/2);
					}
				}
			}

			try {
#if MAC
				NSBitmapImageRep outRep = (NSBitmapImageRep) output.ToNative().Representations()[0];
#endif
				byte* outpixel = (byte*) output.CreatePointerToData().ToPointer();
				for (Int32 ys = 0; ys < H; ys++)
				{
					for (Int32 xs = 0; xs < NPWidth; xs++)
					{
						*outpixel = rs[xs, ys].A;
						outpixel[1] = rs[xs, ys].R;
						outpixel[2] = rs[xs, ys].G;
						outpixel[3] = rs[xs, ys].B;
						outpixel += 4;
					}
#if MAC
					outpixel += (outRep.BytesPerRow - NPWidth*4);
#endif
				}
			} catch {
			}
			output.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage TiltY(HCImage NewImage, Int32 Amount)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			Int32 W = NewImage.Width;
			Int32 H = NewImage.Height;

			Single PixelNumberWidth = 0;
			Single LineWidth = 0;

			Int32 yy = 0;

			HCColor cl, cn;

			var rad = Math.Abs(Amount) / 180d * Math.PI;
			Int32 NPHeight = (Int32)Math.Ceiling(H * Math.Cos(rad));
			HCImage output = new HCImage(W, NPHeight);

			HCColor[,] src = new HCColor[NewImage.Width, NewImage.Height];
			HCColor[,] rs = new HCColor[NewImage.Width, NewImage.Height];
			byte* pixel;
			IntPtr pixels;

			try {
#if MAC
				NSBitmapImageRep rep = (NSBitmapImageRep) NewImage.ToNative().Representations()[0];
#endif
				pixels = NewImage.CreatePointerToData();
				pixel = (byte*) pixels.ToPointer() ;
				for (Int32 y = 0; y < H; y++)
				{
					for (Int32 x = 0; x < W; x++)
					{
						src[x, y] = new HCColor(*pixel, pixel[1], pixel[2], pixel[3]);
						pixel += 4;
					}
#if MAC
					// If incomplete row (ie: RGB)...
					pixel += rep.BytesPerRow - (NewImage.Width * 4);
#endif
				}
			} catch {
			}
			NewImage.ReleasePointerToData();

			Int32 w = 0;

			Int32 HHW = 0;
			for (Int32 ys = 0; ys < H; ys++)
			{
				if (Amount < 0)
				{
					HHW = ys;
					w = (Int32)Math.Round(NPHeight - 1 - HHW * Math.Cos(rad));
				}
				else
				{
					HHW = (H - 1 - ys);
					w = (Int32)Math.Round(HHW * Math.Cos(rad));
				}
				if (w < 0) w = 0;
				PixelNumberWidth = (Single)(1 - 0.5 * HHW * Math.Sin(rad) / H);
				LineWidth = ((W - PixelNumberWidth * W) / 2F);

				for (Int32 xs = 0; xs < W; xs++)
				{
					yy = (Int32)Math.Round(LineWidth + xs * PixelNumberWidth);
					if (rs[yy, w].A == 0)
					{
						rs[yy, w] = src[xs, H - 1 - ys];
					}
					else
					{
						cl = src[xs, H - 1 - ys];
						cn = rs[yy, w];
						rs[yy, w] = new HCColor((cl.A+ cn.A)/2, (cl.R+ cn.R)/2, (cl.G+ cn.G)/2, (cl.B+ cn.B)/2);
					}
				}
			}

			try {
#if MAC
				NSBitmapImageRep outRep = (NSBitmapImageRep) output.ToNative().Representations()[0];
#endif
				byte* outpixel = (byte*) output.CreatePointerToData().ToPointer();
				for (Int32 ys = 0; ys < NPHeight; ys++)
				{
					for (Int32 xs = 0; xs < W; xs++)
					{
						*outpixel = rs[xs, ys].A;
						outpixel[1] = rs[xs, ys].R;
						outpixel[2] = rs[xs, ys].G;
						outpixel[3] = rs[xs, ys].B;
						outpixel += 4;
					}
#if MAC
					outpixel += (outRep.BytesPerRow - W*4);
#endif
				}
			} catch {
			}

			output.ReleasePointerToData();

			return output;
		}

		public unsafe static HCImage FloodFill(HCImage NewImage, Int32 X, Int32 Y, HCColor C, int Tolerance)
		{
			// if image is empty exit now
			if (NewImage.ToNative() == null)
				return NewImage;

			int W = NewImage.Width;
			int H = NewImage.Height;
			HCImage output = new HCImage(W, H);

			HCColor[,] CB = new HCColor[NewImage.Width, NewImage.Height];
			HCColor CurCol;
			byte* srcPix;
			IntPtr pixels;

			try {
				pixels = NewImage.CreatePointerToData();
				srcPix = (byte*) pixels.ToPointer();
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						CB[x, y] = new HCColor(*srcPix, srcPix[1], srcPix[2], srcPix[3]);
						srcPix += 4;	
					}
				}
			} catch {
			}
			NewImage.ReleasePointerToData();

			CurCol = NewImage.GetColor(X, Y);

			var PointQueue = new System.Collections.Generic.Queue<HCPoint>();

			var AddedPoints = new bool[CB.GetUpperBound(0) + 1, CB.GetUpperBound(1) + 1];
			HCPoint Start = new HCPoint(X, Y);
			PointQueue.Enqueue(Start);
			AddedPoints[Start.X, Start.Y] = true;

			while (PointQueue.Count > 0)
				ProcessFillQueue(CB, C, CurCol, Tolerance, PointQueue, AddedPoints);
		
			try {
				byte* outputPix = (byte*) output.CreatePointerToData().ToPointer();
				for (int y = 0; y < H; y++)
				{
					for (int x = 0; x < W; x++)
					{
						*outputPix = CB[x, y].A; 
						outputPix[1] = CB[x, y].R;
						outputPix[2] = CB[x, y].G;
						outputPix[3] = CB[x, y].B;
						outputPix += 4;
					}
				}
			} catch {
			}

			output.ReleasePointerToData();

			return output;
		}

		private static void ProcessFillQueue(HCColor[,] CB, HCColor ForeColor, HCColor BackColor, int Tolerance, System.Collections.Generic.Queue<HCPoint> PointQueue, bool[,] AddedPoints)
		{
			HCPoint Point = PointQueue.Dequeue();
			HCColor c = CB[Point.X, Point.Y];
			if (c == BackColor || (Tolerance > 0 && c.A >= BackColor.A - Tolerance && c.A <= BackColor.A + Tolerance && c.R >= BackColor.R - Tolerance && c.R <= BackColor.R + Tolerance && c.G >= BackColor.G - Tolerance && c.G <= BackColor.G + Tolerance && c.B >= BackColor.B - Tolerance && c.B <= BackColor.B + Tolerance))
			{
				CB[Point.X, Point.Y] = ForeColor;
				HCPoint[] PointArray = new [] {
					new HCPoint(Point.X, Point.Y - 1), new HCPoint(Point.X, Point.Y + 1), new HCPoint(Point.X - 1, Point.Y), 
					new HCPoint(Point.X + 1, Point.Y)
				};
				foreach (var TestPoint in PointArray)
				{
					if (TestPoint.X >= 0 && TestPoint.Y >= 0 && TestPoint.X <= CB.GetUpperBound(0) && TestPoint.Y <= CB.GetUpperBound(1))
					{
						if (!AddedPoints[TestPoint.X, TestPoint.Y])
						{
							AddedPoints[TestPoint.X, TestPoint.Y] = true;
							PointQueue.Enqueue(TestPoint);
						}
					}
				}
			}
		}
	}
}
