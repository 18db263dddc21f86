/*
 * Hosts a WebKit WebView inside a BaseControl and loads pages into it. Pages load either by URL
 * or, for form posts, by downloading the response itself and giving the HTML to the view.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;
using MonoMac.AppKit;
using MonoMac.WebKit;

namespace PeldeLia
{
	/// <summary>
	/// This is the class to use instead of popular Webbrowser
	/// </summary>
	public class BaseWebBrowser : BaseControl
	{
		private WebView MyBrowser = new WebView();

		/// <summary>
		/// Creates a new instance of BaseWebBrowser
		/// </summary>
		public BaseWebBrowser()
		{
			Controls.Add(MyBrowser);
		}

		/// <summary>
		/// Only the WebView's size follows the control; its origin stays where it is.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			MyBrowser.SetFrameSize(new SizeF(ClientSize.Width, ClientSize.Height));
		}

		public void Navigate(string NewUrl)
		{
			Navigate(NewUrl, null);
		}

		/// <summary>
		/// With post fields, the body is key=value pairs joined by &amp; in dictionary order, each
		/// side passed through Tools.UrlEncode; for example {a:1, b:2} gives a=1&amp;b=2. The POST
		/// runs through Tools.DownloadText on the calling thread, and the HTML is loaded with
		/// NewUrl as its base so relative links resolve against it.
		/// </summary>
		public void Navigate(string NewUrl, Dictionary<string, string> Post)
		{
            Tools.WriteLine(NewUrl);
			if (Post == null || Post.Count == 0)
			{
				MyBrowser.MainFrameUrl = NewUrl;
			}
			else
			{
				string MyData = string.Empty;
				if (Post != null)
				{
					Dictionary<string, string>.Enumerator PostFieldsEnumerator = Post.GetEnumerator();
					while (PostFieldsEnumerator.MoveNext())
					{
						if (MyData.Length > 0)
						{
							MyData += "&";
						}
						MyData += Tools.UrlEncode(PostFieldsEnumerator.Current.Key) + "=" + Tools.UrlEncode(PostFieldsEnumerator.Current.Value);
					}
				}

				string Temp = Tools.DownloadText(NewUrl, "POST", MyData);
				MyBrowser.MainFrame.LoadHtmlString(Temp, new NSUrl(NewUrl));
			}
		}

		public object Document
		{
			get
			{
				return null;
			}
		}

		public bool ScrollBarsEnabled
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public string DocumentText
		{
			get
			{
				return null;
			}
			set
			{
				MyBrowser.MainFrame.LoadHtmlString(value, null);
			}
		}
	}
}
