/*
 * Builds JavaScript source that assembles a CSS style block by appending string literals to the
 * script variable B. The body overflow rule depends on the movie's scale mode. Fullscreen,
 * checkbox and image viewer rules are emitted only when the matching class-level flags are set.
 * Loader CSS and old-IE VML rules are wrapped in script conditions (ShowLoader, IE) that are
 * evaluated when the page runs. Movie-specific rules come from GetStyles.
 */
using PeldeLia;
using LordaNo.Animation;
using System.Drawing.Imaging;
using System.Collections.Generic;

namespace DalraNia.Exporters {
	/// <summary>
	/// Export to HTML
	/// </summary>
	internal partial class HTMLExporter {
		/// <summary>
		/// Basic style that come with all the animations
		/// </summary>
		/// <param name="MyMovie">The movie</param>
		/// <param name="RepeatStyle">The repeat style data</param>
		/// <param name="ObjectList">A list of movie elements</param>
		/// <param name="ImageFolderName">The image folder name</param>
		/// <returns>Returns the basic styles</returns>
		private static string BasicStyles(Movie MyMovie, Dictionary<string, string> RepeatStyle, ref string ObjectList, string ImageFolderName) {
			HCStringBuilder StyleHTML = new HCStringBuilder();
			// The literal opened on the next line has no closing quote, so the body rule appended
			// in the scale branch below lands in the same script string and closes it.
			StyleHTML.Append("B+=\"<style type=\\\"text/css\\\">" + ER + "\";" + E);
			StyleHTML.Append("B+=\"div,input,textarea,video,object{display:none;position:absolute;padding:0;margin:0;}table,svg,img,iframe{border-collapse:collapse;table-layout:fixed;display:none;position:absolute;background-color:transparent;padding:0;margin:0;border-style:none;-webkit-user-select: none;-webkit-touch-callout: none;}td,tr,form{padding:0;margin:0;border-style:none;}video,object{z-index:1;}img,image,v:image,svg:image{background-repeat:no-repeat;}html{-webkit-backface-visibility: hidden;}.Background{position:relative;display:block;}table{pointer-events:none;}");

			// When fullscreen is off this stays null, and C# concatenates null as an empty string,
			// so nothing is added to the body rule.
			string FullscreenStyles = null;
			if (HasFullscreen) {
				// Standard, Mozilla and WebKit fullscreen pseudo-classes all get the same
				// background colour.
				FullscreenStyles = "html:fullscreen{background-color:" + BackgroundColor + ";}html:-moz-full-screen{background-color:" + BackgroundColor + ";}html:-webkit-full-screen{background-color:" + BackgroundColor + ";}";
			}
			
			// VerticalDocument hides only horizontal overflow so the page can scroll vertically;
			// HorizontalDocument does the reverse, and every other scale mode hides both.
			if (MyMovie.Scale == MovieScale.VerticalDocument) {
				StyleHTML.Append("body{margin:0;overflow-x:hidden;background-color:" + BackgroundColor + ";}" + FullscreenStyles + ER + "\";" + E);
			}
			else if (MyMovie.Scale == MovieScale.HorizontalDocument) {
				StyleHTML.Append("body{margin:0;overflow-y:hidden;background-color:" + BackgroundColor + ";}" + FullscreenStyles + ER + "\";" + E);
			}
			else {
				StyleHTML.Append("body{margin:0;overflow:hidden;background-color:" + BackgroundColor + ";}" + FullscreenStyles + ER + "\";" + E);
			}

			// Loader CSS is emitted only for loader types other than Blank and None.
			if (MyMovie.Loader.LoaderType != LoaderTypes.Blank && MyMovie.Loader.LoaderType != LoaderTypes.None) {
				StyleHTML.Append("if(ShowLoader){" + E);
				// A transparent movie has no back colour to use, so the loader gets light gray
				// instead.
				if (MyMovie.TransparentBackground) {
					StyleHTML.Append("B+=\"" + HTMLExportItems.LoaderToCSS(MyMovie.Loader, MyMovie.Library, HCColors.LightGray, new HCSize(MyMovie.Width, MyMovie.Height)) + ER + "\";" + E);
				}
				else {
					StyleHTML.Append("B+=\"" + HTMLExportItems.LoaderToCSS(MyMovie.Loader, MyMovie.Library, MyMovie.BackColor, new HCSize(MyMovie.Width, MyMovie.Height)) + ER + "\";" + E);
				}
				StyleHTML.Append("}" + E);
			}

			if (HasCheckbox) {
				StyleHTML.Append("B+=\".Button{cursor:pointer;}" + ER + "\";" + E);
			}
			if (HasImageViewer || HasImageSequence) {
				StyleHTML.Append("B+=\".ViewImg{position:absolute;display:none;overflow:hidden;}.ViewInner{display:block;overflow:hidden;}" + ER + "\";" + E);
			}
			
			Dictionary<string, bool> StyleList = new Dictionary<string, bool>();
			// ObjectList is passed by ref, so any change GetStyles makes to it reaches the caller.
			StyleHTML.Append(GetStyles(MyMovie, null, StyleList, RepeatStyle, ref ObjectList, ImageFolderName, E, ER));

			//IE specific
			StyleHTML.Append("if(IE>-1&&IE<9){" + E);
			// C# turns "\\\\" into two backslashes, and the script string turns those into one, so
			// the CSS selector becomes v\:*.
			StyleHTML.Append("B+=\"v\\\\:*{behavior:url(#default#VML);position:absolute;display:none;}" + ER + "\";" + E);
			StyleHTML.Append("}" + E);

			// Appended last so that every rule above sits inside the style element.
			StyleHTML.Append("B+=\"</style>" + ER + "\";" + E);

			return StyleHTML.ToString();
		}
	}
}
