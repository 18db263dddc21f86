// Stand-in for MonoMac (WebKit): a WebView that keeps the page it was given and draws nothing, since
// no HTML renderer is rebuilt here.
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace MonoMac.WebKit
{
	public class WebFrame : NSObject
	{
		public string Html { get; private set; }
		public NSUrl BaseUrl { get; private set; }

		public void LoadHtmlString(string aString, NSUrl baseUrl)
		{
			Html = aString;
			BaseUrl = baseUrl;
		}
	}

	public class WebView : NSView
	{
		readonly WebFrame MyMainFrame = new WebFrame();

		public WebFrame MainFrame { get { return MyMainFrame; } }
		public string MainFrameUrl { get; set; }
	}
}
