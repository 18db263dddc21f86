/*
 * Exports a movie as a web page: an HTML file that builds the movie inside an iframe, plus a
 * folder of media and linked files. ToJavaScript and ToHtml both delegate to GetContent, and
 * ToHtml then writes a test page. GetContent works out the frame interval, prepares the output and
 * media folders, and gathers scripts into a shared dictionary. It then saves media, optionally
 * writes an offline cache manifest, and assembles the page around the script text from
 * CreateMovie. Static state set during an export, such as SoundsUsed, HasVideo, HasFullscreen and
 * AllowFullscreen, is read after the call, so GetContent must run before anything that reads it.
 */
using LordaNo.Animation;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Languages;
using System;
using System.Collections.Generic;
using System.IO;
namespace DalraNia.Exporters
{
	internal partial class HTMLExporter
	{
		private static Dictionary<string, int> bv;
		private static Dictionary<string, int> bw;
		private static Dictionary<string, int> bx;
		public HTMLExporter()
		{
		}
		/// <summary>
		/// Runs the same export as ToHtml but writes no test page, leaves NewTestPage untouched and
		/// discards the media flag; Orientation is passed as null and plugins as off.
		/// </summary>
		public static bool ToJavaScript(HCForm NewParent, Movie MyMovie, string Name, string Folder, string ImageFolderName, string FrameRate, string ExportType, bool ShowErrors, WebAppExport App, ref string NewTestPage)
		{
			bool hasMedia = false;
			return HTMLExporter.GetContent(NewParent, MyMovie, Name, Folder, ImageFolderName, FrameRate, ExportType, null, false, out hasMedia, ShowErrors, App);
		}
		public static bool ToHtml(HCForm NewParent, Movie MyMovie, string Name, string Folder, string ImageFolderName, string FrameRate, string ExportType, bool ShowErrors, WebAppExport App, ref string NewTestPage)
		{
			bool hasMedia = false;
			// On failure GetContent has already shown a message, so only the success path goes on
			// to write the test page.
			bool exported = HTMLExporter.GetContent(NewParent, MyMovie, Name, Folder, ImageFolderName, FrameRate, ExportType, null, false, out hasMedia, ShowErrors, App);
			if (exported)
			{
				// GetContent's folder normalisation changes only its own copy of the string, so
				// the trailing separator is added again here before building the test page path.
				if (!Folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					Folder = string.Concat(Folder, Path.DirectorySeparatorChar);
				}
				NewTestPage = Folder + "Test Page.html";
				// The folder name gets the same {Name} replacement as in GetContent, so the test
				// page points at the media folder that was written. The media flag is read from
				// static state left by the export, and counts video as well as sounds.
				HTMLExporter.TestPage(MyMovie, Folder, HTMLExporter.GetSafeName(Name, false), ImageFolderName.Replace("{Name}", HTMLExporter.GetSafeName(Name, false)), HTMLExporter.SoundsUsed.Count > 0 || HTMLExporter.HasVideo, App);
			}
			return exported;
		}
		public static bool GetContent(HCForm NewParent, Movie MyMovie, string Name, string Folder, string ImageFolderName, string FrameRate, string ExportType, string Orientation, bool UsePlugins, out bool HasMedia, bool ShowErrors, WebAppExport App)
		{
			HasMedia = false;
			// Interval in milliseconds between frames: -1 for a dynamic rate, 1 for the maximum
			// rate, otherwise 1000 divided by the rate using integer division, so "25" gives 40
			// and "30" gives 33. A rate that parses to zero throws here, before any try block, so
			// the exception reaches the caller.
			int frameInterval = 1;
			if (FrameRate == "DynamicFrameRate")
			{
				frameInterval = -1;
			}
			else
			{
				if (FrameRate != "MaxFrameRate")
				{
					frameInterval = 1000 / Tools.ToInt(FrameRate);
				}
			}
			// Debug stays on only when Debug or CountFrames was already set and Tools.IsDebugPC
			// holds.
			HTMLExporter.Debug = (HTMLExporter.Debug || HTMLExporter.CountFrames) && Tools.IsDebugPC;
			if (!HTMLExporter.Debug)
			{
				HTMLExporter.E = null;
				HTMLExporter.ER = null;
			}
			else
			{
				// The debug alert is modal, so the export waits until it is dismissed.
				MessageForm.Show(NewParent, "Debug Mode!", "Debug", "Alert", MessageBoxButtons.OK);
			}
			// Clearing the name map keeps function names from a previous export out of this one.
			HTMLExporter.MyFuncNames.Clear();
			// From here on the safe name is used for every output file name and for the page title
			// when the movie has none.
			Name = HTMLExporter.GetSafeName(Name, false);
			ImageFolderName = ImageFolderName.Replace("{Name}", Name);
			if (!Folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				Folder = string.Concat(Folder, Path.DirectorySeparatorChar);
			}
			try
			{
				if (!Directory.Exists(Folder))
				{
					Directory.CreateDirectory(Folder);
				}
			}
			catch (Exception ex)
			{
				MessageForm.Show(NewParent, Lang.Get("ErrorOutputFolder") + "\r\n\r\n" + Folder + "\r\n\r\n" + ex.Message, Lang.Get("Export"), "Export", MessageBoxButtons.OK);
				return false;
			}
			try
			{
				string mediaFolder = null;
				// With no image folder name, media is written straight into the output folder. A
				// clean export empties the media folder only in the named-folder case, so the
				// output folder itself is never emptied.
				if (!string.IsNullOrEmpty(ImageFolderName))
				{
					mediaFolder = string.Concat(Folder, ImageFolderName, Path.DirectorySeparatorChar);
					if (ExportType == "ExportClean" && Directory.Exists(mediaFolder))
					{
						// Delete failures are ignored, so a locked file is left in place and the
						// export carries on.
						try
						{
							foreach (string directory in Directory.GetDirectories(mediaFolder))
							{
								Directory.Delete(directory, true);
							}
							foreach (string file in Directory.GetFiles(mediaFolder))
							{
								File.Delete(file);
							}
						}
						catch
						{
						}
					}
				}
				else
				{
					mediaFolder = Folder;
				}
				try
				{
					if (!Directory.Exists(mediaFolder))
					{
						Directory.CreateDirectory(mediaFolder);
					}
				}
				catch (Exception ex)
				{
					MessageForm.Show(NewParent, Lang.Get("ErrorOutputFolder") + "\r\n\r\n" + mediaFolder + "\r\n\r\n" + ex.Message, Lang.Get("Export"), "Export", MessageBoxButtons.OK);
					return false;
				}
				HCStringBuilder html = new HCStringBuilder();
				// Static export state is reset before any script or media is collected, since the
				// steps below add to it.
				HTMLExporter.Clear();
				// These dictionaries are filled by SaveMedia and SaveMediaFiles and then passed on
				// to CreateMovie, so all three calls must see the same instances.
				Dictionary<string, bool> usedMedia = new Dictionary<string, bool>();
				Dictionary<string, bool> dc = new Dictionary<string, bool>();
				Dictionary<string, string> mediaNames = new Dictionary<string, string>();
				Dictionary<string, string> mediaFiles = new Dictionary<string, string>();
				// Scripts are added in a fixed order: the general script, then each library script
				// file, then the update and start handlers. The end handler is added only when the
				// movie does not loop.
				HTMLExporter.AddScript(MyMovie, MyMovie.General, dc);
				foreach (KeyValuePair<string, ScriptFile> scriptFile in MyMovie.Library.GetScriptFiles())
				{
					HTMLExporter.AddScript(MyMovie, scriptFile.Value.Script, dc);
					if (scriptFile.Value.LinkFile == LinkFileTypes.External)
					{
						// A script file linked as external is also saved in the media folder as
						// its library key plus ".js"; XML files linked this way are saved as
						// ".xml".
						HCIO.Save(mediaFolder + scriptFile.Key + ".js", scriptFile.Value.Script);
					}
				}
				foreach (KeyValuePair<string, XMLFile> xmlFile in MyMovie.Library.GetXMLFiles())
				{
					if (xmlFile.Value.LinkFile == LinkOnlyFileTypes.External)
					{
						HCIO.Save(mediaFolder + xmlFile.Key + ".xml", xmlFile.Value.XML);
					}
				}
				HTMLExporter.AddScript(MyMovie, MyMovie.OnUpdate, dc);
				HTMLExporter.AddScript(MyMovie, MyMovie.OnStart, dc);
				if (!MyMovie.Loop)
				{
					HTMLExporter.AddScript(MyMovie, MyMovie.OnEnd, dc);
				}
				HCStringBuilder buttonScripts = new HCStringBuilder();
				HTMLExporter.AddButtonScripts(MyMovie, buttonScripts, dc, ShowErrors, HTMLExporter.E, HTMLExporter.ER);
				List<string> cacheFiles = new List<string>();
				string mediaData = null;
				Dictionary<string, ExporterImageDetails> images = new Dictionary<string, ExporterImageDetails>();
				// SaveMedia always runs. SaveMediaFiles is skipped for an HTML-only export, in
				// which case mediaData stays null when passed to CreateMovie.
				HTMLExporter.SaveMedia(MyMovie, mediaFolder, images, usedMedia, dc, mediaNames, cacheFiles, App);
				if (ExportType != "ExportHTMLOnly")
				{
					HTMLExporter.SaveMediaFiles(MyMovie, mediaFolder, images, usedMedia, dc, mediaNames, mediaFiles, cacheFiles, App, ref mediaData);
				}
				// The manifest lists only cache files that exist in the media folder. Each entry
				// is prefixed with the image folder name and has its spaces encoded, so "my
				// pic.png" under "Images" becomes "Images/my%20pic.png".
				if (App != null && App.AllowCacheOffline)
				{
					HCStringBuilder manifest = new HCStringBuilder();
					string newLine = "\r\n";
					manifest.Append("CACHE MANIFEST" + newLine);
					manifest.Append("CACHE:" + newLine);
					if (!string.IsNullOrEmpty(MyMovie.Icon))
					{
						// Icon file names are added only when the movie has an icon, and the
						// existence check below drops any that were not written.
						cacheFiles.Add("Icon16.ico");
						cacheFiles.Add("Icon144.png");
					}
					for (int i = 0; i < cacheFiles.Count; i++)
					{
						if (File.Exists(mediaFolder + cacheFiles[i]))
						{
							if (!string.IsNullOrEmpty(ImageFolderName))
							{
								manifest.Append((ImageFolderName + "/" + cacheFiles[i]).Replace(" ", "%20") + newLine);
							}
							else
							{
								manifest.Append(cacheFiles[i].Replace(" ", "%20") + newLine);
							}
						}
					}
					// The manifest file name must match the manifest attribute built below; both
					// use the safe name plus "_Cache.appcache".
					HCIO.Save(Folder + Name + "_Cache.appcache", manifest.ToString());
				}
				// The fullscreen attributes are stored in static state and appended to whichever
				// iframe tag is written below.
				if (HTMLExporter.HasFullscreen || HTMLExporter.HasVideo)
				{
					HTMLExporter.AllowFullscreen = " allowfullscreen webkitallowfullscreen mozallowfullscreen oallowfullscreen msallowfullscreen";
				}
				else
				{
					HTMLExporter.AllowFullscreen = null;
				}
				Version version = Tools.Version;
				string manifestAttribute = null;
				if (App != null && App.AllowCacheOffline)
				{
					manifestAttribute = " manifest=\"" + Name + "_Cache.appcache\"";
				}
				html.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
				html.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\"" + manifestAttribute + ">" + HTMLExporter.E);
				html.Append("<head>" + HTMLExporter.E);
				if (string.IsNullOrEmpty(MyMovie.Title))
				{
					html.Append("<title>" + Tools.HtmlEncode(Name) + "</title>" + HTMLExporter.E);
				}
				else
				{
					html.Append("<title>" + Tools.HtmlEncode(MyMovie.Title) + "</title>" + HTMLExporter.E);
				}
				html.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />" + HTMLExporter.E);
				// The generator tag carries only the major and minor parts of the version.
				html.Append(string.Concat(new object[]
				{
					"<meta name=\"Generator\" content=\"",
					SoftwareSettings.FullSoftwareName,
					" ",
					version.Major,
					".",
					version.Minor,
					"\" />",
					HTMLExporter.E
				}));
				if (!string.IsNullOrEmpty(MyMovie.Icon))
				{
					html.Append(HTMLExporter.SaveIcon(MyMovie, mediaFolder, ImageFolderName, HTMLExporter.E));
				}
				// When ShowDrarevex is set, the fixed description and author link replace the
				// movie's own author and description.
				if (Loader.ShowHippo)
				{
					html.Append("<meta name=\"Description\" content=\"" + Tools.AttEncode(Lang.Get("FreeVersionMovieDescription")) + "\" />" + HTMLExporter.E);
					html.Append("<link rel=\"author\" href=\"http://www.animstudio.example?Link=FV\" />" + HTMLExporter.E);
				}
				else
				{
					if (!string.IsNullOrEmpty(MyMovie.Author))
					{
						html.Append("<meta name=\"Author\" content=\"" + Tools.AttEncode(MyMovie.Author) + "\" />" + HTMLExporter.E);
					}
					if (!string.IsNullOrEmpty(MyMovie.Description))
					{
						html.Append("<meta name=\"Description\" content=\"" + Tools.AttEncode(MyMovie.Description) + "\" />" + HTMLExporter.E);
					}
				}
				if (MyMovie.DoNotCache)
				{
					html.Append("<meta http-equiv=\"cache-control\" content=\"no-cache\">" + HTMLExporter.E);
					html.Append("<meta http-equiv=\"expires\" content=\"0\">" + HTMLExporter.E);
					html.Append("<meta http-equiv=\"pragma\" content=\"no-cache\">" + HTMLExporter.E);
				}
				// This suffix is appended to every viewport tag written below.
				string viewportExtra = ",minimal-ui";
				// The document scales pin the viewport to the movie's own size. Other modes add
				// a fixed-scale viewport only for GestureBlockAll and GestureBlockZoom, and no
				// viewport tag otherwise.
				if (MyMovie.Scale == MovieScale.HorizontalDocument || MyMovie.Scale == MovieScale.VerticalDocument)
				{
					html.Append(string.Concat(new object[]
					{
						"<meta id=\"viewport\" name=\"viewport\" content=\"width=",
						MyMovie.Width,
						",height=",
						MyMovie.Height,
						viewportExtra,
						"\">",
						HTMLExporter.E
					}));
				}
				else
				{
					if (MyMovie.AllowGestures == Gestures.GestureBlockAll)
					{
						html.Append("<meta id=\"viewport\" name=\"viewport\" content=\"minimum-scale=1.0, maximum-scale=1.0,initial-scale=1.0,user-scalable=no" + viewportExtra + "\">" + HTMLExporter.E);
					}
					else
					{
						if (MyMovie.AllowGestures == Gestures.GestureBlockZoom)
						{
							html.Append("<meta id=\"viewport\" name=\"viewport\" content=\"minimum-scale=1.0,maximum-scale=1.0,initial-scale=1.0,user-scalable=no" + viewportExtra + "\">" + HTMLExporter.E);
						}
					}
				}
				if (App != null && App.AllowWebApp)
				{
					html.Append("<meta name=\"apple-mobile-web-app-capable\" content=\"yes\" />" + HTMLExporter.E);
					html.Append("<meta name=\"apple-mobile-web-app-status-bar-style\" content=\"black\" />" + HTMLExporter.E);
					html.Append("<meta name=\"HandheldFriendly\" content=\"true\" />" + HTMLExporter.E);
				}
				html.Append("<style type=\"text/css\">html,body{height:100%;overflow:hidden;border:0;margin:0;padding:0;}</style>" + HTMLExporter.E);
				html.Append("<script type=\"text/javascript\">" + HTMLExporter.E);
				html.Append("//<![CDATA[\r\n");
				// The lines appended after this output write a variable named B into the iframe
				// and then close with a lone brace, so the script parses only if this output opens
				// that block and defines B.
				html.Append(HTMLExporter.CreateMovie(MyMovie, Name, Folder, ImageFolderName, mediaFolder, frameInterval, images, buttonScripts.ToString(), dc, mediaNames, mediaFiles, usedMedia, mediaData, App, Orientation, UsePlugins, ShowErrors));
				// Only the document modes let the iframe scroll. The other modes use scrolling="no".
				if (MyMovie.Scale == MovieScale.HorizontalDocument || MyMovie.Scale == MovieScale.VerticalDocument)
				{
					if (MyMovie.TransparentBackground)
					{
						html.Append("document.body.innerHTML = \"<iframe id=\\\"Movie\\\" style=\\\"width:100%;height:100%;background-color:transparent;\\\" scrolling=\\\"auto\\\" frameborder=\\\"0\\\" allowtransparency=\\\"true\\\"" + HTMLExporter.AllowFullscreen + "></iframe>\";" + HTMLExporter.E);
					}
					else
					{
						html.Append("document.body.innerHTML = \"<iframe id=\\\"Movie\\\" style=\\\"width:100%;height:100%;\\\" scrolling=\\\"auto\\\" frameborder=\\\"0\\\"" + HTMLExporter.AllowFullscreen + "></iframe>\";" + HTMLExporter.E);
					}
				}
				else
				{
					if (MyMovie.TransparentBackground)
					{
						html.Append("document.body.innerHTML = \"<iframe id=\\\"Movie\\\" style=\\\"width:100%;height:100%;background-color:transparent;\\\" scrolling=\\\"no\\\" frameborder=\\\"0\\\" allowtransparency=\\\"true\\\"" + HTMLExporter.AllowFullscreen + "></iframe>\";" + HTMLExporter.E);
					}
					else
					{
						html.Append("document.body.innerHTML = \"<iframe id=\\\"Movie\\\" style=\\\"width:100%;height:100%;\\\" scrolling=\\\"no\\\" frameborder=\\\"0\\\"" + HTMLExporter.AllowFullscreen + "></iframe>\";" + HTMLExporter.E);
					}
				}
				// Just after innerHTML is set, the iframe is the body's only child, so firstChild
				// finds it. contentWindow.document is used when contentDocument is not available.
				html.Append("var IFrame = document.body.firstChild;" + HTMLExporter.E);
				html.Append("var Doc = IFrame.contentDocument || IFrame.contentWindow.document;" + HTMLExporter.E);
				html.Append("Doc.open();" + HTMLExporter.E);
				html.Append("Doc.write(B);" + HTMLExporter.E);
				html.Append("Doc.close();" + HTMLExporter.E);
				html.Append("}" + HTMLExporter.E);
				// In the resize handler, when Mob is true a top-level window is scrolled back to
				// the origin. Otherwise the iframe is resized to the window's inner size in
				// pixels, falling back to the document element's client size.
				html.Append("window.onresize=function(){if(Mob){if(window==window.top){window.scrollTo(0,0);}}else{document.getElementById('Movie').style.cssText='width:'+(window.innerWidth||document.documentElement.clientWidth)+'px;height:'+(window.innerHeight||document.documentElement.clientHeight)+'px;';}}" + HTMLExporter.E);
				html.Append("\r\n//]]>" + HTMLExporter.E);
				html.Append("</script>" + HTMLExporter.E);
				html.Append("</head>" + HTMLExporter.E);
				// The function called on load is looked up through GetFunctionName, so it uses the
				// same name as the one emitted into the script above. The body colour comes from
				// the static BackgroundColor.
				html.Append("<body onload=\"" + HTMLExporter.GetFunctionName("CreateMovie") + "(true);\" style=\"width:100%;height:100%;background-color:" + HTMLExporter.BackgroundColor + ";\" >" + HTMLExporter.E);
				html.Append("<div id=\"Frame\"></div>" + HTMLExporter.E);
				if (!string.IsNullOrEmpty(MyMovie.NoScript))
				{
					html.Append("<noscript>" + HTMLExporter.E);
					// The no-script text is inserted as markup without encoding, so it may contain
					// HTML, unlike the encoded title and meta values.
					html.Append(MyMovie.NoScript);
					html.Append("</noscript>" + HTMLExporter.E);
				}
				// The analytics snippet is written only when an account is set, and the account
				// text is placed into the script string as given.
				if (!string.IsNullOrEmpty(MyMovie.GoogleAnalytics))
				{
					html.Append("<script type=\"text/javascript\">" + HTMLExporter.E);
					html.Append("var _gaq = _gaq || [];" + HTMLExporter.E);
					html.Append("_gaq.push(['_setAccount', '" + MyMovie.GoogleAnalytics + "']);" + HTMLExporter.E);
					html.Append("_gaq.push(['_trackPageview']);" + HTMLExporter.E);
					html.Append("(function() {" + HTMLExporter.E);
					html.Append("var ga = document.createElement('script'); ga.type = 'text/javascript'; ga.async = true;" + HTMLExporter.E);
					html.Append("ga.src = ('https:' == document.location.protocol ? 'https://ssl' : 'http://www') + '.google-analytics.com/ga.js';" + HTMLExporter.E);
					html.Append("var s = document.getElementsByTagName('script')[0]; s.parentNode.insertBefore(ga, s);" + HTMLExporter.E);
					html.Append("})();" + HTMLExporter.E);
					html.Append("</script>" + HTMLExporter.E);
				}
				html.Append("</body>" + HTMLExporter.E);
				html.Append("</html>" + HTMLExporter.E);
				// The page is saved as the safe name plus ".html" in the output folder.
				HCIO.Save(Folder + Name + ".html", html.ToString());
				// HasMedia is set only after a successful save and counts sounds only; video is
				// not included here.
				HasMedia = HTMLExporter.SoundsUsed.Count > 0;
			}
			catch (IOException ex)
			{
				// IO and HiddenException failures only show a message, while any other exception
				// is also reported through Tools.TrackError. Every failure path returns false.
				MessageForm.Show(NewParent, Lang.Get("ErrorExport") + "\r\n\r\n" + Folder + Name + ".html\r\n\r\n" + ex.Message, Lang.Get("Export"), "Export", MessageBoxButtons.OK);
				return false;
			}
			catch (HiddenException ex)
			{
				MessageForm.Show(NewParent, Lang.Get("ErrorExport") + "\r\n\r\n" + Folder + Name + ".html\r\n\r\n" + ex.Message, Lang.Get("Export"), "Export", MessageBoxButtons.OK);
				return false;
			}
			catch (Exception ex)
			{
				Tools.TrackError("HTML Export " + ex.ToString());
				MessageForm.Show(NewParent, Lang.Get("ErrorExport") + "\r\n\r\n" + Folder + Name + ".html\r\n\r\n" + ex.Message, Lang.Get("Export"), "Export", MessageBoxButtons.OK);
				return false;
			}
			return true;
		}
	}
}
