/*
 * Wraps an NSImage for drawing code. Constructors load it from a resource, a stream, a file or an
 * existing NSImage, or build a blank 32-bit RGBA bitmap. FindNSImageSize then caches the pixel
 * size of the first representation and sets the image's point size to match, so Width and Height
 * are pixels. Pixel access, saving and the data pointer all cast Representations()[0] to
 * NSBitmapImageRep, so the first representation has to be a bitmap, and the blank-bitmap
 * constructors arrange this. Saving goes through AppKit file types or through the JPEG, PNG and
 * ICO encoders, and a null NSImage counts as an empty image throughout.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing.Imaging;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using System.Drawing;
using PeldeLia.Utilities;
using PeldeLia.JPEG;
using PeldeLia.ICON;
using PeldeLia.PNG;

namespace PeldeLia
{
	public class HCImage : IDisposable
	{
		private int MyWidth;
		private int MyHeight;
		/// <summary>
		/// Holds the AppKit string constant after the first read of NSImageCompressionFactor.
		/// </summary>
		private static NSString _NSImageCompressionFactor;
		
		private int MyCurrentFrame;
		private NSImage MyNSImage;
		// ----
		public HCImage(Type NewType, String Location)
		{
			Assembly _assembly;
			Stream _stream;
			_assembly = Assembly.GetAssembly(NewType);
			// The resource name is resolved in NewType's namespace, and the stream is handed to
			// NSImage.FromStream without being disposed here.
			_stream = _assembly.GetManifestResourceStream(NewType,Location);
			MyNSImage = NSImage.FromStream(_stream);
			FindNSImageSize();
		}
		public HCImage(Stream Source)
		{
			MyNSImage = NSImage.FromStream(Source);
			FindNSImageSize();
		}
		public HCImage(String Location)
		{
			if (!String.IsNullOrEmpty(Location))
			{
				// An empty or null path leaves MyNSImage null, so Width and Height report 0.
				MyNSImage = new NSImage(Location);
				FindNSImageSize();
			}
		}
		public HCImage(NSImage NewImage)
		{
			MyNSImage = NewImage;
			if (MyNSImage != null)
			{
				FindNSImageSize();
			}
		}
		public HCImage(Int32 NewWidth, Int32 NewHeight)
		{
			// Passing IntPtr.Zero for the planes lets AppKit allocate the pixel buffer. The
			// arguments ask for 8 bits per sample, 4 samples with alpha, not planar, and 0 for row
			// bytes and bits per pixel so AppKit computes them.
			NSBitmapImageRep __rep = new NSBitmapImageRep(IntPtr.Zero, NewWidth, NewHeight, 8, 4, true, false, "NSDeviceRGBColorSpace", NSBitmapFormat.ThirtyTwoBitLittleEndian, 0, 0);
			// The bitmap is encoded to BMP only to obtain an NSImage with one representation to
			// start from.
			NSData rep = __rep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSBMPFileType, new NSDictionary());
			// If encoding fails, MyNSImage stays null and both size fields stay 0.
			if (rep != null)
			{
				MyNSImage = new NSImage(rep);
				MyNSImage.AddRepresentation(__rep);
				// After AddRepresentation the list is [decoded BMP, __rep]. Removing index 0
				// leaves the editable bitmap first, which is where CreatePointerToData, GetColor
				// and Save look.
				MyNSImage.RemoveRepresentation(MyNSImage.Representations()[0]);
				// The point size equals the pixel size, so drawing maps one point to one pixel.
				MyNSImage.Size = new SizeF(NewWidth,NewHeight);
				MyWidth = NewWidth;
				MyHeight = NewHeight;
			}
		}
		/// <summary>
		/// Builds the same 32-bit RGBA bitmap as the two-argument constructor, whatever Format is.
		/// </summary>
		public HCImage(Int32 NewWidth, Int32 NewHeight, PixelFormat Format)
		{
			NSBitmapImageRep NewRep = null;
			NewRep = new NSBitmapImageRep(IntPtr.Zero, NewWidth, NewHeight, 8, 4, true, false, "NSDeviceRGBColorSpace", NSBitmapFormat.ThirtyTwoBitLittleEndian, 0, 0);
			MyNSImage = new NSImage(NewRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSBMPFileType, new NSDictionary()));
			MyNSImage.AddRepresentation(NewRep);
			MyNSImage.RemoveRepresentation(MyNSImage.Representations()[0]);
			MyNSImage.Size = new SizeF(NewWidth,NewHeight);
			MyWidth = NewWidth;
			MyHeight = NewHeight;
		}
		
		/// <summary>
		/// Returns the raw pixel buffer of the first bitmap representation. The memory belongs to
		/// that representation and is not a copy, so writes change the image.
		/// </summary>
		public IntPtr CreatePointerToData()
		{
			if (MyNSImage == null)
			{
				return IntPtr.Zero;
			}
			
			NSBitmapImageRep bitmapImageRep = (NSBitmapImageRep) MyNSImage.Representations()[0];
			return bitmapImageRep.BitmapData;
		}
		public void ReleasePointerToData()
		{
		}
		/// <summary>
		/// Draws the current image into a new blank bitmap through a translate, scale and rotate
		/// transform, then adopts that bitmap's NSImage. The seven cases cover every non-identity
		/// value, because each RotateFlipType value has two names; for example, Rotate180FlipY
		/// equals RotateNoneFlipX.
		/// </summary>
		public void RotateFlip(RotateFlipType RF)
		{
			if (RF == RotateFlipType.RotateNoneFlipNone)
			{
				return;
			}
			if (MyNSImage != null)
			{
				// Half turns and flips keep the size. The quarter-turn cases swap it, so a 40 by
				// 30 image becomes 30 by 40.
				HCSize S = new HCSize(Width,Height);
				int Angle = 0;
				int xscale = 1;
				int yscale = 1;
				int X = 0;
				int Y = 0;
				
				switch (RF)
				{
					// Mirrors both axes with an offset of (Width, Height) so the drawing falls
					// back inside the canvas.
					case RotateFlipType.Rotate180FlipNone:
						xscale = -1;
						yscale = -1;
						X = Width;
						Y = Height;
						break;
					case RotateFlipType.RotateNoneFlipY:
						yscale = -1;
						Y = Height;
						break;
					case RotateFlipType.Rotate180FlipY:
						xscale = -1;
						X = Width;
						break;
					case RotateFlipType.Rotate90FlipX:
						S = new HCSize(Height,Width);
						Angle = 90;
						xscale = -1;
						break;
					case RotateFlipType.Rotate90FlipY:
						S = new HCSize(Height,Width);
						Angle = 270;
						xscale = -1;
						X = Height;
						Y = Width;
						break;
					case RotateFlipType.Rotate270FlipNone:
						S = new HCSize(Height,Width);
						Angle = 270;
						Y = Width;
						break;
					case RotateFlipType.Rotate270FlipXY:
						S = new HCSize(Height,Width);
						Angle = 90;
						X = Height;
						break;
				}
				HCImage NewImage = new HCImage(S.Width, S.Height);
				HCGraphics G = HCGraphics.FromImage(NewImage);
				G.TranslateTransform(X,Y);
				G.ScaleTransform(xscale,yscale);
				G.RotateTransform(Angle);
				// Draws at the old Width and Height, which still hold the pre-rotation size
				// because FindNSImageSize runs only afterwards.
				G.DrawImage(this, 0, 0, Width, Height);
				G.Dispose();
				// NewImage is not disposed, since its NSImage now belongs to this object and
				// disposing the wrapper would dispose it too.
				MyNSImage.Dispose();
				MyNSImage = null;
				MyNSImage = NewImage.ToNative();
				FindNSImageSize();
			}
		}
		/// <summary>
		/// No native handle is produced, and both handle getters return IntPtr.Zero.
		/// </summary>
		public IntPtr GetHicon()
		{
			return IntPtr.Zero;
		}
		public IntPtr GetHbitmap()
		{
			return IntPtr.Zero;
		}
		public int Width
		{
			get
			{
				if (MyNSImage == null)
				{
					return 0;
				}
				return MyWidth;
			}
		}
		public int Height
		{
			get
			{
				if (MyNSImage == null)
				{
					return 0;
				}
				return MyHeight;
			}
		}
		/// <summary>
		/// Any format other than Jpeg, Gif, Bmp or Tiff is written as PNG. The empty dictionary
		/// requests the encoder's default properties.
		/// </summary>
		public void Save(Stream Source, HCImageFormats Format)
		{
			if (MyNSImage != null)
			{
				NSBitmapImageRep bitmapImageRep = (NSBitmapImageRep) MyNSImage.Representations()[0];
				NSData Data = null;
				
				if (Format == HCImageFormats.Jpeg)
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSJPEGFileType, new NSDictionary());
				}
				else if (Format == HCImageFormats.Gif)
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSGIFFileType, new NSDictionary());
				}
				else if (Format == HCImageFormats.Bmp)
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSBMPFileType, new NSDictionary());
				}
				else if (Format == HCImageFormats.Tiff)
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSTIFFFileType, new NSDictionary());
				}
				else
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSPNGFileType, new NSDictionary());
				}
				
				Stream stream = Data.AsStream();
    			byte[] Buffer = new byte[1024];
    			int Count = 0;

    			// Copies the encoded bytes in 1024-byte chunks until Read returns 0. The target
    			// stream is left open and positioned after the data.
    			do
    			{
        			Count = stream.Read(Buffer, 0, 1024);
        			if (Count > 0)
        			{
            				Source.Write(Buffer, 0, Count);
        			}
    			} while (Count > 0);

				Data.Dispose();
			}
		}
		public void Save(string Location, HCImageFormats Format)
		{
			if (MyNSImage != null)
			{
				NSBitmapImageRep bitmapImageRep = (NSBitmapImageRep) MyNSImage.Representations()[0];
				NSData Data = null;
				
				if (Format == HCImageFormats.Jpeg)
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSJPEGFileType, new NSDictionary());
				}
				else if (Format == HCImageFormats.Gif)
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSGIFFileType, new NSDictionary());
				}
				else if (Format == HCImageFormats.Bmp)
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSBMPFileType, new NSDictionary());
				}
				else if (Format == HCImageFormats.Tiff)
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSTIFFFileType, new NSDictionary());
				}
				else
				{
				    Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSPNGFileType, new NSDictionary());
				}
				
				Stream stream = Data.AsStream();
				// HCIO.SaveStream writes the encoded bytes to Location.
				HCIO.SaveStream(Location,stream);
				stream.Dispose();
				Data.Dispose();
			}
		}
		public void SaveJPEG(string Location, Single Quality)
		{
			if (MyNSImage != null)
			{
				// Quality is scaled by 100, so 0.85 reaches JPEGCompress as 85.
				JPEGCompress.Save(this, Location, Quality * 100);
			}
		}
		public void SavePNG(string Location, Int32 NewBits)
		{
			if (MyNSImage != null)
			{
				PNGCompress.SaveImage(this,Location,NewBits,false);
			}
		}
		public void SaveICO(string Location)
		{
			if (MyNSImage != null)
			{
				IcoEncoder.Save(this, Location);
			}
		}
		public void SavePNG(string Location, Int32 NewBits, Boolean Safe)
		{
			if (MyNSImage != null)
			{
				PNGCompress.SaveImage(this, Location, NewBits, Safe);
			}
		}
		public string SavePNGToBase64(Int32 NewBits)
		{
			if (MyNSImage != null)
			{
				return PNGCompress.SaveImageToBase64(this, NewBits, false);
			}
			return null;
		}
		public string SavePNGToBase64(Int32 NewBits, Boolean Safe)
		{
			if (MyNSImage != null)
			{
				return PNGCompress.SaveImageToBase64(this, NewBits, Safe);
			}
			return null;
		}
		public string SaveJPEGToBase64(Single Quality)
		{
			if (MyNSImage != null)
			{
				return JPEGCompress.SaveToBase64(this, Quality * 100);
			}
			return null;
		}
		public static NSString NSImageCompressionFactor
		{
			get	{
				// Looks the constant up once through the AppKit library handle opened by the
				// static field below.
				if (_NSImageCompressionFactor == (NSString) null)
				{
					_NSImageCompressionFactor = Dlfcn.GetStringConstant(AppKit_libraryHandle, "NSImageCompressionFactor");
				}
				return _NSImageCompressionFactor;
			}
		}
		private static readonly IntPtr AppKit_libraryHandle = Dlfcn.dlopen("/System/Library/Frameworks/AppKit.framework/AppKit", 0);
		/// <summary>
		/// ColorAt gives components from 0 to 1. Each is multiplied by 255 and truncated, so 0.5
		/// becomes 127, and the result is passed in alpha, red, green, blue order.
		/// </summary>
		public HCColor GetColor(HCPoint P)
		{
			if (MyNSImage == null)
			{
				return HCColors.Transparent;
			}
    		NSBitmapImageRep bitmapImageRep = (NSBitmapImageRep) MyNSImage.Representations()[0];
			NSColor PixelColor = bitmapImageRep.ColorAt(P.X,P.Y);
			return new HCColor((int)(PixelColor.AlphaComponent*255),(int)(PixelColor.RedComponent*255),(int)(PixelColor.GreenComponent*255),(int)(PixelColor.BlueComponent*255));
		}
		public HCColor GetColor(Int32 X, Int32 Y)
		{
			if (MyNSImage == null)
			{
				return HCColors.Transparent;
			}
    		NSBitmapImageRep bitmapImageRep = (NSBitmapImageRep) MyNSImage.Representations()[0];
			NSColor PixelColor = bitmapImageRep.ColorAt(X,Y);
			return new HCColor((int)(PixelColor.AlphaComponent*255),(int)(PixelColor.RedComponent*255),(int)(PixelColor.GreenComponent*255),(int)(PixelColor.BlueComponent*255));
		}
		/// <summary>
		/// Always writes PNG, whatever extension Location carries.
		/// </summary>
		public void Save(string Location)
		{
			if (MyNSImage != null)
			{
				NSBitmapImageRep bitmapImageRep = (NSBitmapImageRep) MyNSImage.Representations()[0];
				NSData Data = bitmapImageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.NSPNGFileType, new NSDictionary());
				
				Stream stream = Data.AsStream();
				HCIO.SaveStream(Location,stream);
				stream.Close();
				Data.Dispose();
			}
		}
		/// <summary>
		/// The copied NSImage is wrapped anew, so its size is measured again by FindNSImageSize.
		/// </summary>
		public HCImage Duplicate()
		{
			if (MyNSImage == null)
			{
				return null;
			}
			return new HCImage((NSImage) MyNSImage.Copy());
		}
		public void Dispose()
		{
			if (MyNSImage != null)
			{
				MyNSImage.Dispose();
				MyNSImage = null;
			}
		}
		/// <summary>
		/// Resets both sizes to 0 first, so a missing image or an empty representation list leaves
		/// Width and Height at 0. Otherwise the point size is forced to the pixel size: a
		/// representation 400 by 200 pixels becomes 400 by 200 points even if its own size was 200
		/// by 100.
		/// </summary>
		private void FindNSImageSize()
		{
			MyWidth = 0;
			MyHeight = 0;
			if (MyNSImage != null)
			{
				NSImageRep[] Reps = MyNSImage.Representations();
				
				if (Reps != null)
				{
					if (Reps.Length > 0)
					{
						MyWidth = Reps[0].PixelsWide;
						MyHeight = Reps[0].PixelsHigh;
						MyNSImage.Size = new SizeF(MyWidth, MyHeight);
					}
				}
			}
		}
		/// <summary>
		/// A fixed rate of 12, independent of the image.
		/// </summary>
		public Int32 FrameRate
		{
			get {
				return 12;
			}
		}
		/// <summary>
		/// Counts the NSImage representations as frames, giving 0 when there is no image or no
		/// representation.
		/// </summary>
		public Int32 FrameCount
		{
			get {
				if (MyNSImage == null)
				{
					return 0;
				}
				NSImageRep[] Reps = MyNSImage.Representations();
				if ((Reps != null)&&(Reps.Length > 0))
				{
					return Reps.Length;
				}
				return 0;
			}
		}
		public void SetFrame(Int32 Index)
		{
			if (MyNSImage != null)
			{
				if (Index != MyCurrentFrame)
				{
					MyCurrentFrame = Index;
				}
			}
		}
		/// <summary>
		/// Returns the wrapped instance itself, so disposing it affects this object.
		/// </summary>
		public NSImage ToNative()
		{
			return MyNSImage;
		}
	}
}
