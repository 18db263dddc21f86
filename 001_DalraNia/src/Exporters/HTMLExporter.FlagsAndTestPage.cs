/*
 * Holds the exporter-wide constants, flags and name maps shared as statics across the partial
 * HTMLExporter class, and writes a test page next to an export. TestPage builds an XHTML page that
 * frames Name.html at the movie's frame size. It adds a link, localized instructions and an
 * entity-escaped copy of the iframe code, then saves the result as "Test Page.html" in Folder.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Animation;
using LordaNo.Utilities;
using LordaNo.CustomValues;

namespace DalraNia.Exporters
{
	internal partial class HTMLExporter
	{
		//Constants
		private static bool Debug = false;
		private static bool DebugNames = false;
		private static string E = "\r\n";
		/// <summary>
		/// Holds backslash, r, backslash, n as four literal characters, unlike E, which is a real
		/// line break.
		/// </summary>
		private static string ER = "\\r\\n";

		//Globals
		private static string BackgroundColor = null;

		/// <summary>
		/// These Has flags are static and so are shared by every part of the partial class.
		/// </summary>
		private static bool HasTimeline = false;
		private static bool HasStates = false;
		private static bool HasFullscreen = false;
		private static bool HasImageGrid = false;
		private static bool HasImageSequence = false;
		private static bool HasImageViewer = false;
		private static bool HasPage = false;
		private static bool HasVideo = false;
		private static bool HasVimeo = false;
		private static bool HasYouTube = false;
		private static bool HasOpacity = false;
		private static bool HasRotate = false;
		private static bool HasSkew = false;
		private static bool HasCheckbox = false;
		private static bool HasSVG = false;
		private static bool HasButton = false;
		private static bool HasText = false;
		private static bool HasFlipH = false;
		private static bool HasFlipV = false;
		private static bool HasTimelineSounds = false;
		private static bool HasFrameScripts = false;
		private static bool HasMovieTimelineSounds = false;
		private static bool HasToggle = false;
		private static bool HasFocus = false;
		private static bool HasOuterBorder = false;
		private static bool HasKeys = false;
		private static bool HasPlaceHolder = false;
		private static bool HasMouseButton = false;
		private static bool HasCustomStyles = false;
		private static bool HasCursorNone = false;
		private static bool HasPivot = false;
		private static bool HasMp4Url = false;
		private static bool HasWebMUrl = false;
		private static bool HasOggUrl = false;
		private static bool HasOggAudio = false;
		private static bool CountFrames = false;
		private static int TimerGap = 15;
		/// <summary>
		/// A null value concatenates as an empty string, so the iframes then get no extra
		/// attribute.
		/// </summary>
		private static string AllowFullscreen = null;

		private static Dictionary<string, bool> SoundsUsed = new Dictionary<string, bool>();

		private static Dictionary<string, string> MyFuncNames = new Dictionary<string, string>();
		private static Dictionary<string, string> MyVarNames = new Dictionary<string, string>();
		private static Dictionary<string, string> MyChangeExtension = new Dictionary<string, string>();

		private static void TestPage(Movie MyMovie, string Folder, string Name, string ImageFolderName, bool HasFlash, WebAppExport App)
		{
			//Version number
			Version V = Tools.Version;

			//Generate HTML
			HCStringBuilder Sb = new HCStringBuilder();
			Sb.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
			Sb.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\r\n");
			Sb.Append("\t<head>\r\n");

			// An empty movie title falls back to the export name.
			if(String.IsNullOrEmpty(MyMovie.Title))
				Sb.Append("\t\t<title>Test Page : " + Tools.HtmlEncode(Name) + "</title>\r\n");
			else
				Sb.Append("\t\t<title>Test Page : " + Tools.HtmlEncode(MyMovie.Title) + "</title>\r\n");

			Sb.Append("\t\t<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />\r\n");
			// The meta tag shows major.minor, while the footer also adds the build number.
			Sb.Append("\t\t<meta name=\"Generator\" content=\"" + SoftwareSettings.FullSoftwareName + " " + V.Major + "." + V.Minor + "\">\r\n");

			if(!String.IsNullOrEmpty(MyMovie.Author))
				Sb.Append("\t\t<meta name=\"Author\" content=\"" + Tools.AttEncode(MyMovie.Author) + "\">\r\n");

			if(!String.IsNullOrEmpty(MyMovie.Description))
				Sb.Append("\t\t<meta name=\"Description\" content=\"" + Tools.AttEncode(MyMovie.Description) + "\">\r\n");

			Sb.Append("\t</head>\r\n");
			Sb.Append("\t<body>\r\n");

			//Get dimensions
			int W = MyMovie.Width;
			int H = MyMovie.Height;

			// The frame size follows the movie's aspect setting. With VerticalDocument and
			// W = 640, H becomes 480; with HorizontalDocument and H = 480, W becomes 640. Any other
			// scale keeps the stored width and height.
			switch(MyMovie.Scale)
			{
				case MovieScale.VerticalDocument: H = (int)(W * 0.75); break;
				// The casts truncate. With VerticalDocument and W = 641, H is (int)480.75 = 480.
				case MovieScale.HorizontalDocument: W = (int)(H / 0.75); break;
			}

			if(MyMovie.TransparentBackground)
			{
				// A transparent movie adds allowtransparency and a transparent background so the
				// host page shows through.
				Sb.Append("\t\t<iframe src=\"" + Tools.AttEncode(Name) + ".html\" frameborder=\"0\" scrolling=\"no\" allowtransparency=\"true\" style=\"width:" + W + "px;height:" + H + "px !important;background-color:transparent;\"" + AllowFullscreen + "></iframe>\r\n");
			}
			else
			{
				Sb.Append("\t\t<iframe src=\"" + Tools.AttEncode(Name) + ".html\" frameborder=\"0\" scrolling=\"no\" style=\"width:" + W + "px;height:" + H + "px !important;\"" + AllowFullscreen + "></iframe>\r\n");
			}

			Sb.Append("\t\t<br />\r\n");
			Sb.Append("\t\t<a href=\"" + Tools.AttEncode(Name) + ".html\">" + Tools.AttEncode(Name) + ".html</a><br /><br />\r\n");

			//Title
			Sb.Append("\t\t<b>" + Tools.HtmlEncode(Lang.Get("TestPageTitle")) + "</b><br />\r\n");

			//Instructions
			if(HasFlash)
			{
				Sb.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageFlashInstructions")) + "<br />\r\n");
			}

			//Write out instructions based on whether exporting to a webapp or not
			if(App != null && App.AllowCacheOffline)
			{
				// When offline caching is on, the appcache file named from Name is listed with the
				// image folder as a file to upload.
				Sb.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageInstructions", Name, ImageFolderName + " & " + Name + "_Cache.appcache")) + "<br />\r\n");
				Sb.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageCache", Name + "_Cache.appcache")) + "<br />\r\n");
			}
			else
			{
				Sb.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageInstructions", Name, ImageFolderName)) + "<br />\r\n");
			}

			//The code
			Sb.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageCode")) + "<br /><br />\r\n");

			// The embed code sits in an input value, fully entity-escaped (&lt; and &quot;), so it
			// is shown as copyable text instead of being rendered. It must stay in step with the
			// iframe markup above.
			if(MyMovie.TransparentBackground)
				Sb.Append("\t\t" + "<input style=\"width:600px;\" value=\"&lt;iframe src=&quot;" + Tools.AttEncode(Name) + ".html&quot; style=&quot;width:" + W + "px;height:" + H + "px !important;background-color:transparent;&quot; frameborder=&quot;0&quot; scrolling=&quot;no&quot; allowtransparency=&quot;true&quot;" + AllowFullscreen + "&gt;&lt;/iframe&gt;\" />\r\n");
			else
				Sb.Append("\t\t" + "<input style=\"width:600px;\" value=\"&lt;iframe src=&quot;" + Tools.AttEncode(Name) + ".html&quot; style=&quot;width:" + W + "px;height:" + H + "px !important;&quot; frameborder=&quot;0&quot; scrolling=&quot;no&quot;" + AllowFullscreen + "&gt;&lt;/iframe&gt;\" />\r\n");

			Sb.Append("\t\t<br /><br />\r\n");
			// The footer repeats the version, this time with the build number.
			Sb.Append("\t\t<b>" + Tools.HtmlEncode(Lang.Get("TestPageGenerated", SoftwareSettings.FullSoftwareName + " " + V.Major + "." + V.Minor + "." + V.Build)) + "</b><br />\r\n");
			Sb.Append("\t\t<a href=\"http://www.vendor-site.example\" target=\"_new\">www.vendor-site.example</a>\r\n");
			Sb.Append("\t</body>\r\n");
			Sb.Append("</html>\r\n");

			//Save file
			HCIO.Save(Folder + "Test Page.html", Sb.ToString());
		}
	}
}
