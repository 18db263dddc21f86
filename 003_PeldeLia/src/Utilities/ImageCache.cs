/*
 * Keeps a process-wide cache of images keyed by URL and fetches missing ones on a background
 * thread. GetImage returns null on a first request, registers an empty entry and starts
 * DownloadImage. When the download completes, the image is stored in that entry and OnImageLoaded
 * fires with the URL so callers can ask again. ClearTemp drops and disposes the entries marked
 * Temp.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.IO;

namespace PeldeLia.Utilities
{
	public class ImageCache
	{
		static Dictionary<string,ImageCacheItem> MyImages = new Dictionary<string, ImageCacheItem>();
		public static HCForm UIForm;

		public static event VString OnImageLoaded;

		static VObject MyDownloadHandler;
		public static HCImage GetImage(string Url, CacheTypes NewType)
		{
			lock(MyImages)
			{
				if(MyImages.ContainsKey(Url))
				{
					return MyImages[Url].Image;
				}
				else
				{
					// This placeholder makes later calls for the same URL return null without
					// starting another download.
					MyImages.Add(Url,new ImageCacheItem(null, NewType));
				}
			}
			if(MyDownloadHandler == null)
			{
				MyDownloadHandler = new VObject(DownloadImage);
			}
			HCSafeThread.Start(MyDownloadHandler, Url);
			return null;
		}

		private static void DownloadImage(object OUrl)
		{
			string Url = (string)OUrl;
			try
			{

				HttpWebRequest Req = (HttpWebRequest)Tools.CreateWebRequest(Url);
				Req.AllowAutoRedirect = true;
				Req.UseDefaultCredentials = true;
			    Req.Timeout = 30000;
			    WebResponse Res = Req.GetResponse();
				HCImage R = null;
			    // When UIForm is set and this thread is not its own, the image is built through
			    // InvokeOnMainThread.
			    if(UIForm != null && UIForm.InvokeRequired)
				{
					UIForm.InvokeOnMainThread(delegate
					{
						R = TSFromStream(Res.GetResponseStream());
					});
				}
				else
				{
					R = TSFromStream(Res.GetResponseStream());
				}
				Res.Close();
				ImageCacheItem Item;
				lock(MyImages)
				{
					// ClearTemp may have removed the entry during the download; TryGetValue then
					// leaves Item null, and the new image is disposed below.
					if(MyImages.TryGetValue(Url, out Item))
					{
						Item.Image = R;
					}
				}
				if(Item == null && R != null)
				{
					R.Dispose();
				}
				VString handler = OnImageLoaded;
				if(handler != null)
				{
					handler.Invoke(Url);
				}
			}
			catch(Exception ex)
			{
				// On failure the entry keeps a null image, so the URL is not fetched again unless
				// ClearTemp removes it as a Temp entry.
				System.Console.WriteLine(ex);
			}
		}

		private static HCImage TSFromStream(object Stream)
		{
			return new HCImage((System.IO.Stream)Stream);
		}

		public static void ClearTemp()
		{
			lock(MyImages)
			{
				Dictionary<string,ImageCacheItem>.Enumerator Keys = MyImages.GetEnumerator();
				// Keys are gathered first and removed after the loop, because a Dictionary can't
				// be modified while it is being enumerated.
				List<string> ToRemove = new List<string>();
				while(Keys.MoveNext())
				{
					if(Keys.Current.Value.Type == CacheTypes.Temp)
					{
						ToRemove.Add(Keys.Current.Key);
						if(Keys.Current.Value.Image != null)
						{
							Keys.Current.Value.Image.Dispose();
							Keys.Current.Value.Image = null;
						}
					}
				}
				for(int x = 0; x < ToRemove.Count; x++)
				{
					MyImages.Remove(ToRemove[x]);
				}
			}
		}
	}

	class ImageCacheItem
	{

		public HCImage Image;
		public CacheTypes Type;
		public ImageCacheItem(HCImage NewImage, CacheTypes NewType)
		{
			Image = NewImage;
			Type = NewType;
		}
	}
}
