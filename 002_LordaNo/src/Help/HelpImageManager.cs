#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PeldeLia;

#endregion

namespace LordaNo.Help
{
	/// <summary>
	/// Helps manage images displayed in the tutorial
	/// </summary>
	internal class HelpImageManager
	{
		/// <summary>
		/// Contains all the images
		/// </summary>
		private static Dictionary<String, HCImage> MyImages = new Dictionary<String, HCImage>();

		/// <summary>
		/// Contains all the sounds
		/// </summary>
		private static Dictionary<String, MemoryStream> MySounds = new Dictionary<String, MemoryStream>();

		/// <summary>
		/// Default constructor
		/// </summary>
		public HelpImageManager()
		{
		}

		/// <summary>
		/// Clears all the images
		/// </summary>
		public static void Clear()
		{
			// Cached images are disposed here, so any image handed out earlier must not be used
			// after Clear.
			foreach (KeyValuePair<String, HCImage> Def in MyImages) {
				if (null != Def.Value) {
					Def.Value.Dispose();
				}
			}
			MyImages.Clear();
		} // End of method Clear

		/// <summary>
		/// Retreives an image
		/// </summary>
		public static HCImage Get(String Filename)
		{
			// Failed lookups are cached as null too, so a missing resource is only searched once
			// and later calls return null.
			if (MyImages.ContainsKey(Filename)) {
				return MyImages[Filename];
			}

			try {
				Assembly MyAssembly = null;
				Stream MyStream = null;
				MyAssembly = Assembly.GetEntryAssembly();
				MyStream = MyAssembly.GetManifestResourceStream(Filename);
                HCImage I = null;
				if (null != MyStream) {
					I = new HCImage(MyStream);
				}
				MyImages.Add(Filename, I);
				return I;
			} catch {
				MyImages.Add(Filename, null);
			}

			return null;
		}

		/// <summary>
		/// Retreives an sound
		/// </summary>
		public static MemoryStream GetSound(String Filename)
		{
			if (MySounds.ContainsKey(Filename)) {
				return MySounds[Filename];
			}

			try {
				Assembly MyAssembly = null;
				Stream MyStream = null;
				MyAssembly = Assembly.GetEntryAssembly();
				MyStream = MyAssembly.GetManifestResourceStream(Filename);
				// The sound is copied whole into memory; a missing resource makes Read throw and
				// null is cached instead.
				MemoryStream Memory = new MemoryStream();
				Byte[] buffer = new Byte[1024]; // 1K at a time
				Int32 read = 0;
				do {
					read = MyStream.Read(buffer, 0, 1024);
					Memory.Write(buffer, 0, read);
				} while (read > 0);
				// The same MemoryStream is returned to every caller, so its position is shared
				// between them.
				MySounds.Add(Filename, Memory);
				return Memory;
			} catch {
				MySounds.Add(Filename, null);
			}

			return null;
		}
	} // End of class HelpImageManager
}
