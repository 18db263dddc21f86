/*
 * Holds an icon either as a wrapped HCImage or as raw bytes read whole from an embedded resource,
 * a stream or a file. Only the wrapped image is exposed, so Image is null after the byte-based
 * constructors, and Dispose clears both references without disposing the image.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using System.Drawing;
using System.IO;

namespace PeldeLia
{
	public class HCIcon : IDisposable
	{
		private HCImage MyImage;
		private byte[] MyData;
		// ----
		public HCIcon(HCImage NewImage)
		{
			MyImage = NewImage;
		}
		public HCIcon(Type NewType, string Location)
		{
			System.Reflection.Assembly _assembly;
			Stream _stream;
			_assembly = System.Reflection.Assembly.GetAssembly(NewType);
			// The resource name is looked up in NewType's namespace.
			_stream = _assembly.GetManifestResourceStream(NewType,Location);
			MyData = new byte[_stream.Length];
			_stream.Read(MyData,0,MyData.Length);
			_stream.Dispose();
		}
		public HCIcon(Stream Source)
		{
			MyData = new byte[Source.Length];
			// Reads from the stream's current position and leaves the stream open for the caller.
			Source.Read(MyData,0,MyData.Length);
		}
		public HCIcon(String Location)
		{
			// A null or empty path leaves MyData null.
			if (!String.IsNullOrEmpty(Location))
			{
				Stream s = File.OpenRead(Location);
				MyData = new byte[s.Length];
				s.Read(MyData,0,MyData.Length);
				s.Dispose();
			}
		}
		public HCIcon(IntPtr H)
		{
		}
		public HCImage Image
		{
			get	{
				return MyImage;
			}
		}
		public void Dispose()
		{
			MyImage = null;
			MyData = null;
		}
	}
}
