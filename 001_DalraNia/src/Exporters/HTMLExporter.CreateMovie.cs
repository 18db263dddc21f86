/*
 * Generates JavaScript source that, when run in the browser, builds the whole HTML page for a
 * movie into a runtime string variable B. The code works on two levels. C# appends lines of script
 * to an HCStringBuilder, and many of those lines are themselves `B+="..."` statements that add
 * page text at run time, which is why quotes are escaped twice. CreateMovie writes the feature
 * tests and the head, then the inline script: helper functions, user scripts and the Load
 * function. It pulls in text from the other builder methods in a fixed order and ends with the
 * body. GetElements emits the statements that bind element ids to variables, recursing into
 * timelines. GetFunctionName and GetVariableName swap readable names for short sequential tokens
 * through shared static dictionaries, so every caller must go through them to get matching names.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Languages;
using LordaNo;
using LordaNo.Utilities;
using LordaNo.CustomValues;
using LordaNo.Animation;

namespace DalraNia.Exporters
{
    internal partial class HTMLExporter
    {
        #region Create files
        
        /// <summary>
        /// Builds the script that writes the HTML5 page for the movie.
        /// </summary>
        private static string CreateMovie(Movie MyMovie, string Name, string Folder, string ImageFolderName, string ImageFolder, int Rate, Dictionary<string, ExporterImageDetails> ImageDetails, string ButtonScripts, Dictionary<string, bool> ScriptsUsed, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, Dictionary<string, bool> GoogleFonts, string EmbeddedImages, WebAppExport App, string Orientation, bool UsePlugins, bool ShowErrors)
        {
            // This C# builder collects the generated script; the `var B` emitted below is a
            // separate JavaScript string that the script fills at run time.
            HCStringBuilder B = new HCStringBuilder();
            // Mob is emitted outside the generated function. It is true when sessionStorage.mobile
            // is defined or the user agent matches one of the listed mobile tokens.
            B.Append("var Mob=((sessionStorage&&sessionStorage.mobile)!=undefined)||(navigator.userAgent.match(/iPad|iPhone|iPod|Android|Blackberry|Nokia|Mobi/i) != null);" + E);
            // The function name is shortened like every other name. Its ShowLoader argument is
            // tested at run time where the Load body is chosen.
            B.Append("function " + GetFunctionName("CreateMovie") + "(ShowLoader){" + E);
            B.Append("var UA=navigator.userAgent;" + E);
            // Version variables for Firefox, Safari and Chrome are declared only when SVG, sound
            // or video tests need them. The IE variable is always declared because the MSIE and
            // Trident checks below run unconditionally.
            if (HasSVG || SoundsUsed.Count > 0 || HasVideo)
            {
                B.Append("var IE=-1,Firefox=-1,Safari=-1,Chrome=-1;" + E);
                // substr takes the three characters after the 8-character "Firefox/" token. For
                // example, "Firefox/45.0" gives "45.", which parseFloat turns into 45. The Chrome
                // line skips 7 characters for "Chrome/".
                B.Append("if(UA.indexOf(\"Firefox/\")>-1){var FV=UA.indexOf(\"Firefox/\");if(FV>-1){Firefox=parseFloat(UA.substr(FV+8,3));}}" + E);
                // Chrome is tested only when Firefox was not found, and Safari only when neither
                // was found, because Chrome user agents also contain "Safari". Safari reads its
                // number from the "Version/" token.
                B.Append("if(Firefox==-1&&UA.indexOf(\"Chrome/\")>-1){var CV=UA.indexOf(\"Chrome/\");if(CV>-1){Chrome=parseFloat(UA.substr(CV+7,3));}}" + E);
                B.Append("if(Firefox==-1&&Chrome==-1&&UA.indexOf(\"Safari\")>-1){var V=UA.indexOf(\"Version/\");if(V>-1){Safari=parseFloat(UA.substr(V+8,3));}}" + E);
            }
            else
            {
                B.Append("var IE=-1;" + E);
            } 

            // RegExp.$1 holds the first capture group of the last match, so "MSIE 8.0" gives IE=8.
            B.Append("if(UA.indexOf(\"MSIE\")>-1){var RE=new RegExp(\"MSIE ([0-9]{1,}[\\.0-9]{0,})\");if(RE.exec(UA)!=null){IE=parseFloat(RegExp.$1);}}" + E);
            // Any user agent that contains "Trident" but had no MSIE match is treated as version
            // 10.
            B.Append("if(IE==-1&&UA.indexOf(\"Trident\")>-1){IE=10;}" + E);

            // The C# HasSVG flag decides whether the test is emitted at all. At run time, either a
            // browser-version threshold or the DOM feature query makes the result true.
            if (HasSVG)
                B.Append("var HasSVG=IE>=9||Firefox>=4||Safari>=5.1||Chrome>=16||document.implementation.hasFeature(\"http://www.w3.org/TR/SVG11/feature#BasicStructure\", \"1.1\");" + E);
            if (HasPlaceHolder)
            {
                // An input element reports placeholder support when its placeholder property is
                // defined.
                B.Append("var TestPH=document.createElement(\"input\");" + E);
                B.Append("var " + GetVariableName("HasPlaceHolders") + "=TestPH.placeholder!=undefined;" + E);
            }
            if (HasVideo)
            {
                B.Append("var TestVideo=document.createElement(\"video\");" + E);
                // Mob forces HasVideo to true. Otherwise the script ANDs canPlayType support with
                // an OR-chain over the formats the export uses. MediaSet puts "||" only between
                // terms: with mp4 and ogg, the chain is the mp4 test, then ||, then the ogg test.
                B.Append("var HasVideo=Mob||(((TestVideo.canPlayType)? true : false)&&(");
                bool MediaSet = false;
                if (HasMp4Url) { B.Append("TestVideo.canPlayType(\"video/mp4\")!=\"\""); MediaSet = true; }
                if (HasWebMUrl) { if (MediaSet) B.Append("||"); B.Append("TestVideo.canPlayType(\"video/webm\")!=\"\""); MediaSet = true; }
                if (HasOggUrl) { if (MediaSet) B.Append("||"); B.Append("TestVideo.canPlayType(\"video/ogg\")!=\"\""); MediaSet = true; }
                B.Append("));" + E);
            }
            // Audio detection is skipped for plugin builds.
            if (SoundsUsed.Count > 0 && !UsePlugins)
            {
                B.Append("var TestAudio=document.createElement(\"audio\");" + E);
                // HasWebAudio is true on mobile Safari above version 6, and in that case HasAudio
                // and HasOggAudio are forced to false.
                B.Append("var HasWebAudio=(Safari>6&&UA.indexOf(\"Mobile\")>-1);" + E);
                // MP3 support needs canPlayType to exist and to answer something other than "no"
                // or an empty string. Mob alone is enough to turn it on.
                B.Append("var HasAudio=(!HasWebAudio)&&(Mob||( ((TestAudio.canPlayType)? true : false)&&\"no\"!=TestAudio.canPlayType(\"audio/mpeg\")&&\"\"!=TestAudio.canPlayType(\"audio/mpeg\") ));" + E);
                if (HasOggAudio) B.Append("var HasOggAudio=(!HasWebAudio)&&((TestAudio.canPlayType)? true : false)&&\"no\"!=TestAudio.canPlayType(\"audio/ogg\")&&\"\"!=TestAudio.canPlayType(\"audio/ogg\");if(HasOggAudio){WebAudio=true;}" + E);
            }

            // Touch mode needs both a matching device (or a screen 480 pixels wide or less) and an
            // ontouchstart handler on the document element.
            B.Append("var HasTouch=(navigator.userAgent.match(/iPad|iPhone|iPod|Android/i) != null|| screen.width <= 480)&&('ontouchstart' in document.documentElement);" + E);
            // Event attribute names are kept as strings for use in generated markup. On touch
            // devices, MouseOver and MouseOut hold inline code that calls the element's own mouse
            // handlers; on desktop they stay empty.
            B.Append("var MouseDown,MouseUp,MouseMove,MouseOver=\"\",MouseOut=\"\";if(HasTouch){MouseDown=\"ontouchstart\";MouseUp=\"ontouchend\";MouseMove=\"ontouchmove\";MouseOver=\"if(this.onmouseover){this.onmouseover();}\";MouseOut=\"if(this.onmouseout){this.onmouseout();}\";}else{MouseDown=\"onmousedown\";MouseUp=\"onmouseup\";MouseMove=\"onmousemove\";}" + E);
 
            // BackgroundColor is a shared static field, assigned here before the styling and body
            // builders are called.
            if (MyMovie.TransparentBackground)
                BackgroundColor = "transparent";
            else
                BackgroundColor = Tools.FromColor(MyMovie.BackColor);

            // MF is the path prefix for linked assets. It is empty when no folder name is given;
            // otherwise "img" becomes "img/".
            if (string.IsNullOrEmpty(ImageFolderName))
                B.Append("var MF=\"\";" + E);
            else
                B.Append("var MF=\"" + ImageFolderName + "/\";" + E);

            B.Append("var B=\"\";" + E);

            if (UsePlugins)
            {
                // Plugin builds always get the HTML5 doctype. Other builds choose at run time:
                // HTML5 if the browser's audio element has canPlayType, otherwise XHTML 1.0
                // Transitional.
                B.Append("B+=\"<!DOC\"+\"TYPE html>" + ER + "\";" + E);
            }
            else
            {
                B.Append("if(document.createElement(\"audio\").canPlayType){" + E);
                B.Append("B+=\"<!DOC\"+\"TYPE html>" + ER + "\";" + E);
                B.Append("}else{" + E);
                B.Append("B+=\"<!DOC\"+\"TYPE html PUBLIC \\\"-//W3C//DTD XHTML 1.0 Transitional//EN\\\" \\\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\\\">" + ER + "\";" + E);
                B.Append("}" + E);
            }

            // IE below 9 gets an html tag with the VML namespace. Every other browser gets the SVG
            // namespace plus the optional manifest attribute.
            B.Append("if(IE>-1&&IE<9){" + E);
            B.Append("B+=\"<html xmlns=\\\"http://www.w3.org/1999/xhtml\\\" xmlns:v=\\\"VML\\\" >" + ER + "\";" + E);
            B.Append("}else{" + E);

            // ManifestUrl stays null unless the app allows offline caching. Concatenating null
            // adds nothing, so the tag is unchanged. Name "Demo" gives
            // manifest="Demo_Cache.appcache".
            String ManifestUrl = null;
            if (App != null && App.AllowCacheOffline)
            {
                ManifestUrl = " manifest=\\\"" + Name + "_Cache.appcache\\\"";
            }

            B.Append("B+=\"<html xmlns=\\\"http://www.w3.org/1999/xhtml\\\" xmlns:svg=\\\"http://www.w3.org/2000/svg\\\"" + ManifestUrl + " >" + ER + "\";" + E);
            B.Append("}" + E);

            //HEAD
            B.Append("B+=\"<head>" + ER + "\";" + E);
            // When the movie title is empty, the title falls back to the export Name. Both are
            // HTML-encoded.
            if (string.IsNullOrEmpty(MyMovie.Title))
                B.Append("B+=\"<title>" + Tools.HtmlEncode(Name) + "</title>" + ER + "\";" + E);
            else
                B.Append("B+=\"<title>" + Tools.HtmlEncode(MyMovie.Title) + "</title>" + ER + "\";" + E);

            //META
            B.Append("B+=\"<meta http-equiv=\\\"Content-Type\\\" content=\\\"text/html; charset=UTF-8\\\" />" + ER + "\";" + E);
            // Only IE below 9 receives the IE7 emulation meta tag.
            B.Append("if(IE>-1&&IE<9){" + E);
            B.Append("B+=\"<meta http-equiv=\\\"X-UA-Compatible\\\" content=\\\"IE=EmulateIE7\\\" />" + ER + "\";" + E);
            B.Append("}" + E);

            //STYLE
            Dictionary<string, string> Trans = new Dictionary<string, string>();
            string Anchor_Class = null;
            // The same Trans dictionary instance goes to BasicStyles here and later to Loop and
            // GetBody, so entries added by one are visible to the others. Anchor_Class starts as
            // null, is passed by ref and is then handed to BasicFunctions.
            B.Append(BasicStyles(MyMovie, Trans, ref Anchor_Class, ImageFolderName));

            B.Append("if(IE>-1&&IE<9){" + E);
            // This VML namespace declaration is written only for IE below 9. Its attribute name
            // goes through the variable shortener.
            B.Append("B+=\"<xml:namespace ns=\\\"urn:schemas-microsoft-com:vml\\\" " + GetVariableName("Prefix") + "=\\\"v\\\" />" + ER + "\";" + E);
            B.Append("}" + E);

            // Each key becomes one Google Fonts stylesheet link, and the bool values are ignored.
            // A page opened from file: swaps in http: so the font request still works.
            foreach (KeyValuePair<string, bool> Pair in GoogleFonts)
            {
                B.Append("B+=\"<link href=\\\"\"+document.location.protocol.replace('file:','http:')+\"//fonts.googleapis.com/css?family=" + Tools.AttEncode((string)Pair.Key) + "&v1\\\" rel=\\\"stylesheet\\\" type=\\\"text/css\\\" />" + ER + "\";" + E);
            }

            // Plugin builds load cordova.js before any other script.
            if (UsePlugins)
                B.Append("B+=\"<script src=\\\"cordova.js\\\" type=\\\"text/javascript\\\" charset=\\\"utf-8\\\" ><\"+\"/script>" + ER + "\";" + E);

            // Script files with External linking are linked here in the head. Embedded ones are
            // inlined later, after the General script. The closing tag is split into two string
            // pieces so the literal sequence never appears whole in the generated source.
            Dictionary<string, ScriptFile> ScriptFiles = MyMovie.Library.GetScriptFiles();
            IEnumerator<KeyValuePair<string, ScriptFile>> ScriptFilesEnumerator = ScriptFiles.GetEnumerator();
            ScriptFilesEnumerator = ScriptFiles.GetEnumerator();
            while (ScriptFilesEnumerator.MoveNext())
                if (ScriptFilesEnumerator.Current.Value.LinkFile == LinkFileTypes.External)
                    B.Append("B+=\"<script src=\\\"\"+MF+\"" + ScriptFilesEnumerator.Current.Key + ".js\\\" type=\\\"text/javascript\\\" ><\"+\"/script>" + ER + "\";" + E);

            // External CSS is written to ImageFolder as "<key>.css" and linked through MF.
            // Embedded CSS is inlined inside a style element. Any other LinkFile value produces no
            // output.
            Dictionary<string, CSSFile> CSSFiles = MyMovie.Library.GetCSSFiles();
            IEnumerator<KeyValuePair<string, CSSFile>> CSSFilesEnumerator = CSSFiles.GetEnumerator();
            while (CSSFilesEnumerator.MoveNext())
                if (CSSFilesEnumerator.Current.Value.LinkFile == LinkFileTypes.External)
                {
                    HCIO.Save(ImageFolder + CSSFilesEnumerator.Current.Key + ".css", (string)CSSFiles[CSSFilesEnumerator.Current.Key].CSS);
                    B.Append("B+=\"<link href=\\\"\"+MF+\"" + CSSFilesEnumerator.Current.Key + ".css\\\" rel=\\\"stylesheet\\\" type=\\\"text/css\\\" />" + ER + "\";" + E);
                }
                else if (CSSFilesEnumerator.Current.Value.LinkFile == LinkFileTypes.Embedded)
                {
                    B.Append("B+=\"<style type=\\\"text/css\\\">" + ER + "\";" + E);
                    AddScriptToB(B, (string)CSSFiles[CSSFilesEnumerator.Current.Key].CSS, CSSFilesEnumerator.Current.Key, ShowErrors, E, ER);
                    B.Append("B+=\"</style>" + ER + "\";" + E);
                }
            // Opens the inline script element. Everything appended up to the closing tag after
            // Loop runs inside it.
            B.Append("B+=\"<script type=\\\"text/javascript\\\">" + ER + "\";" + E);

            // With ShowErrors, the page keeps a phase label, first "Initialize" and later "Load".
            // window.onerror alerts that label with the message and line number, and returning
            // true suppresses the browser's default error report.
            if (ShowErrors)
                B.Append("B+=\"var " + GetVariableName("StackTrace") + "=\\\"Initialize\\\";try{window.onerror=function(message,url,lineNo){alert('" + Lang.Get("Error") + " ('+" + GetVariableName("StackTrace") + "+') : '+message+' '+lineNo);return true;}} catch (e) {}" + ER + "\";" + E);

            // Plugin builds always define both plugin callbacks. The error callback alerts only
            // when ShowErrors is set and is otherwise a no-op.
            if (UsePlugins)
            {
                B.Append("B+=\"function " + GetFunctionName("OnPluginSuccess") + "(){};" + ER + "\";" + E);
                if (ShowErrors)
                    B.Append("B+=\"function " + GetFunctionName("OnPluginError") + "(error){alert('" + Lang.Get("Error") + " (Plugin) : '+error);};" + ER + "\";" + E);
                else
                    B.Append("B+=\"function " + GetFunctionName("OnPluginError") + "(error){};" + ER + "\";" + E);

            }

            // Prebuilt embedded-image script text is inserted as given.
            B.Append(EmbeddedImages);

            // A bar is shown for any Basic loader, or for a Custom loader with the bar enabled and
            // both size components at least 1. Percentage and text apply only to Custom loaders,
            // and text also needs a non-empty string. An image is shown when Loader.ShowHippo is
            // set, or for a Custom loader whose image name exists in the library.
            bool MyBar = (MyMovie.Loader.ShowLoaderBar && MyMovie.Loader.LoaderType == LoaderTypes.Custom && MyMovie.Loader.LoaderBarSize.X >= 1 && MyMovie.Loader.LoaderBarSize.Y >= 1) || MyMovie.Loader.LoaderType == LoaderTypes.Basic;
            bool MyPercent = MyMovie.Loader.ShowLoaderPercentage && MyMovie.Loader.LoaderType == LoaderTypes.Custom;
            bool MyText = MyMovie.Loader.ShowLoaderText && MyMovie.Loader.LoaderType == LoaderTypes.Custom && !string.IsNullOrEmpty(MyMovie.Loader.LoaderText);
            bool MyImage = Loader.ShowHippo || (MyMovie.Loader.ShowLoaderImage && MyMovie.Loader.LoaderType == LoaderTypes.Custom && !string.IsNullOrEmpty(MyMovie.Loader.LoaderImage) && MyMovie.Library.Contains(MyMovie.Loader.LoaderImage));

            // Declares the loader variables in the page. They are bound to elements L, LB and LP
            // inside Load under the same condition.
            if (MyBar || MyPercent || MyText || MyImage)
            { 
                B.Append("B+=\"var " + GetVariableName("Loader") + ""); 
                if (MyBar) B.Append("," + GetVariableName("LoadeBar") + ""); 
                if (MyPercent) B.Append("," + GetVariableName("LoaderPercent") + ""); 
                B.Append(";" + ER + "\";" + E); 
            }

            // A Background variable is needed when there is a background image, or when any of
            // OnClick, OnMove or OnRelease has script. The same test is repeated inside Load to
            // bind it.
            if (string.IsNullOrEmpty(MyMovie.BackgroundImage))
            {
                if (!string.IsNullOrEmpty((string)MyMovie.OnClick) || !string.IsNullOrEmpty((string)MyMovie.OnMove) || !string.IsNullOrEmpty((string)MyMovie.OnRelease))
                    B.Append("B+=\"var " + GetVariableName("Background") + ";" + ER + "\";" + E);
            }
            else
                B.Append("B+=\"var " + GetVariableName("Background") + "," + GetVariableName("BackgroundImage") + ";" + ER + "\";" + E);

            if (HasFocus) B.Append("B+=\"var CurrentFocus;" + ER + "\";" + E);

            // Helper functions, audio variables, dynamic functions, image setup, used scripts,
            // button scripts, the General script and embedded script files are all emitted before
            // Load, so Load can call any of them.
            B.Append(BasicFunctions(MyMovie, Anchor_Class, ImageFolderName, Rate, UsePlugins, E, ER, (ScriptsUsed.Count > 0)));

            B.Append(AddAudioVarObjects(E, ER));

            Dictionary<string, bool> Images = new Dictionary<string, bool>();
            B.Append(DynamicFunctions(MyMovie, null, ImageFolderName, ImageDetails, Images, App, E, ER));

            B.Append(SetImages(MyMovie, ImageFolderName, RepeatButtons, RepeatCheckboxes, ImageDetails, App, ShowErrors, E, ER));

            B.Append(AddScripts(ScriptsUsed, MyMovie, ImageFolderName, UsePlugins, ShowErrors));

            B.Append(ButtonScripts);

            // "~General" is the label passed to AddScriptToB for the movie-wide script.
            AddScriptToB(B, (string)MyMovie.General, "~General", ShowErrors, E, ER);
 
            ScriptFilesEnumerator = ScriptFiles.GetEnumerator();
            while (ScriptFilesEnumerator.MoveNext())
                if (ScriptFilesEnumerator.Current.Value.LinkFile == LinkFileTypes.Embedded)
                    AddScriptToB(B, (string)ScriptFilesEnumerator.Current.Value.Script, ScriptFilesEnumerator.Current.Key, ShowErrors, E, ER);

            // For plugin builds, Load only registers a deviceready listener and is closed at once.
            // Everything that follows then forms the DeviceReady body, which the closing brace
            // after Loop scheduling ends.
            B.Append("B+=\"function " + GetFunctionName("Load") + "(){" + ER + "\";" + E);

            if (UsePlugins)
            {
                B.Append("B+=\"document.addEventListener(\\\"deviceready\\\"," + GetFunctionName("DeviceReady") + ", false);" + ER + "\";" + E);
                B.Append("B+=\"}" + ER + "\";" + E);
                B.Append("B+=\"function " + GetFunctionName("DeviceReady") + "(){" + ER + "\";" + E);
                // Only "landscape" and "portrait" lock orientation; any other value leaves it
                // free.
                if (Orientation == "landscape")
                    B.Append("B+=\"screen.lockOrientation('landscape');" + ER + "\";" + E);
                else if (Orientation == "portrait")
                    B.Append("B+=\"screen.lockOrientation('portrait');" + ER + "\";" + E);
            }

            if (ShowErrors)
                B.Append("B+=\"" + GetVariableName("StackTrace") + "=\\\"Load\\\";" + ER + "\";" + E);

            if (MyBar || MyPercent || MyText || MyImage)
            {
                // Binds the loader container and, when present, the bar and percentage elements by
                // the ids "L", "LB" and "LP".
                B.Append("B+=\"" + GetVariableName("Loader") + "=" + GetFunctionName("GetElement") + "(\\\"L\\\");");
                if (MyBar) B.Append("" + GetVariableName("LoaderBar") + "=" + GetFunctionName("GetElement") + "(\\\"LB\\\");");
                if (MyPercent) B.Append("" + GetVariableName("LoaderPercent") + "=" + GetFunctionName("GetElement") + "(\\\"LP\\\");");
                B.Append("" + ER + "\";" + E);
            }

            if (string.IsNullOrEmpty(MyMovie.BackgroundImage))
            {
                if (!string.IsNullOrEmpty((string)MyMovie.OnClick) || !string.IsNullOrEmpty((string)MyMovie.OnMove) || !string.IsNullOrEmpty((string)MyMovie.OnRelease))
                    B.Append("B+=\"" + GetVariableName("Background") + "=" + GetFunctionName("GetElement") + "(\\\"Background\\\");" + ER + "\";" + E);
            }
            else
            {
                B.Append("B+=\"" + GetVariableName("Background") + "=" + GetFunctionName("GetElement") + "(\\\"Background\\\");" + ER + "\";" + E);
                B.Append("B+=\"" + GetVariableName("BackgroundImage") + "=" + GetFunctionName("GetElement") + "(\\\"BackgroundI\\\");" + ER + "\";" + E);
            }

            // GetElements returns one run of statements that is placed inside a single B+= string.
            // Its quotes are already escaped for that layer.
            B.Append("B+=\"" + GetElements(MyMovie, null) + ER + "\";" + E);

            B.Append(AddAudioObjects(UsePlugins, E, ER));

            // Setting LastWidth and LastHeight to -1, a value no real size matches, before calling
            // OnResize makes the first call start from a state that cannot equal the window.
            B.Append("B+=\"" + GetVariableName("LastWidth") + "=-1;" + GetVariableName("LastHeight") + "=-1;" + GetFunctionName("OnResize") + "();" + ER + "\";" + E);

            // This if/else is emitted as plain script (not B+=), so the ShowLoader argument picks
            // which Load body goes into B when CreateMovie runs. With the loader on, Load only
            // starts LoaderLoop after 100 ms. With it off, Load falls through to image setup and
            // the main loop; the matching brace follows the Loop scheduling.
            if (MyMovie.Loader.LoaderType != LoaderTypes.None)
            {
                B.Append("if(ShowLoader){" + E);
                B.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("LoaderLoop") + "();\\\",100);" + ER + "\";" + E);
                B.Append("}else{" + E);
            }
            else if (SoundsUsed.Count > 0)
            {
                // Sounds are preloaded here only when there is no loader, and only for names found
                // in the library. A false value means a local file: the ogg flag comes from
                // OggFile and the wait is min(10000, ValueLength/20), so 60000 gives 3000 and
                // 400000 is capped at 10000. A true value means URL sounds, passed with fixed
                // 10000.
                IEnumerator<KeyValuePair<string, bool>> SoundsUsedEnumerator = SoundsUsed.GetEnumerator();
                while (SoundsUsedEnumerator.MoveNext())
                    if (MyMovie.Library.Contains(SoundsUsedEnumerator.Current.Key))
                    {
                        SoundItem MySound = (SoundItem)MyMovie.Library[SoundsUsedEnumerator.Current.Key];

                        if (!SoundsUsedEnumerator.Current.Value)
                        {
                            // ToString().ToLower() turns the C# bool into a JavaScript literal,
                            // true or false.
                            B.Append("B+=\"" + GetFunctionName("LoadSound") + "(\\\"" + SoundsUsedEnumerator.Current.Key + "\\\"," + (!string.IsNullOrEmpty(MySound.OggFile)).ToString().ToLower() + ",null,null," + Math.Min(10000, MySound.ValueLength / 20) + ");" + ER + "\";" + E);
                        }
                        else
                            B.Append("B+=\"" + GetFunctionName("LoadSound") + "(\\\"" + SoundsUsedEnumerator.Current.Key + "\\\"," + (!string.IsNullOrEmpty(MySound.OggUrl)).ToString().ToLower() + ",\\\"" + MySound.MP3Url + "\\\",\\\"" + MySound.OggUrl + "\\\",10000);" + ER + "\";" + E);
                    }
            }

            B.Append("B+=\"" + GetFunctionName("SetImages") + "();" + ER + "\";" + E);

            // LTime is stamped before OnStart runs and the loop starts.
            B.Append("B+=\"" + GetVariableName("LTime") + "=new Date();" + ER + "\";" + E);

            if (!string.IsNullOrEmpty((string)MyMovie.OnStart))
            {
                AddScriptToB(B, (string)MyMovie.OnStart, "~OnStart", ShowErrors, E, ER);
            }

            // The main Loop is first scheduled 5 ms after Load finishes its setup.
            B.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("Loop") + "();\\\",5);" + ER + "\";" + E);

            if (MyMovie.Loader.LoaderType != LoaderTypes.None)
                B.Append("}" + E);

            // Closes Load, or DeviceReady in plugin builds.
            B.Append("B+=\"}" + ER + "\";" + E);//END Load
 
            // Sprite show/hide, loader loop, resize and main loop functions follow Load inside the
            // same script element.
            B.Append(ShowHideSprite(MyMovie, E, ER, Name, ImageFolderName));

            B.Append(LoaderLoop(MyMovie, Name, ImageFolderName, App, ShowErrors, E, ER, ImageDetails, RepeatButtons));

            B.Append(Resized(MyMovie, Rate, E, ER));
            
            B.Append(Loop(MyMovie, Trans, ShowErrors, E, ER, (ScriptsUsed.Count > 0), Rate));
             
            B.Append("B+=\"<\"+\"/script>" + ER + "\";" + E);

            // Custom header HTML is placed after the inline script closes and before the head
            // ends.
            if (!string.IsNullOrEmpty((string)MyMovie.Header))
            {
                AddHTMLToB(B, (string)MyMovie.Header, E, ER);
            }

            B.Append("B+=\"</\"+\"head>" + ER + "\";" + E);//END Head

            // The body markup comes last and reuses Trans and the repeat button and checkbox maps.
            B.Append(GetBody(MyMovie, Trans, RepeatButtons, RepeatCheckboxes, ImageDetails, Name, ImageFolderName, App, UsePlugins, ShowErrors, E, ER));
              
            return (B.ToString());
        }
 
        #endregion

        #region Get Elements
        /// <summary>
        /// Emits statements that bind each element id to a same-named variable. For a holder whose
        /// ChangeName is Movie, it binds scene containers "C&lt;i&gt;" and makes C0 the
        /// CurrentScene. Layers and sprites are walked from the last index down. A sprite counts
        /// only if it has frames and a library item: timelines recurse with their own id as the new
        /// prefix, while videos and text boxes get no variable. Scene 0, layer 2, sprite 1 gives
        /// "C0L2S1", and a child at 0/0/0 gives "C0L2S1C0L0S0". A null ParentId adds nothing to the
        /// id.
        /// </summary>
        private static string GetElements(ISceneHolder MyMovie, string ParentId)
        {
	        HCStringBuilder B = new HCStringBuilder();
            //Connect elements
            for (int i = 0; i < MyMovie.SceneCount; i++)
            {
                Scene TheScene = MyMovie[i];
                if (MyMovie.ChangeName == ISceneNames.Movie)
                {
                    B.Append("C" + i + "=" + GetFunctionName("GetElement") + "(\\\"C" + i + "\\\");");
                    if (i == 0)
                        B.Append("" + GetVariableName("CurrentScene") + "=C" + i + ";");
                }
                for (int j = TheScene.LayerCount - 1; j >= 0; j--)
                    for (int k = TheScene[j].Count - 1; k >= 0; k--)
                    {
                        Sprite Spr = TheScene[j][k];
                        if (Spr.Count > 0 && !string.IsNullOrEmpty(Spr.ItemName) && MyMovie.Library.Contains(Spr.ItemName))
                        {
                            ILibraryItem Itm = MyMovie.Library[Spr.ItemName];
                            if (Itm.Type == LibraryItemTypes.Timeline)
                            {
                                B.Append(GetElements(((Timeline)Itm).TimelineData, ParentId + "C" + i + "L" + j + "S" + k));
                            }
                            else if (Itm.Type != LibraryItemTypes.Video && Itm.Type != LibraryItemTypes.TextBox)
                                B.Append(ParentId + "C" + i + "L" + j + "S" + k + "=" + GetFunctionName("GetElement") + "(\\\"" + ParentId + "C" + i + "L" + j + "S" + k + "\\\");");
                        }
                    }
            }
            return (B.ToString());
        }

        /// <summary>
        /// Only bitmap items carry an export setting. Every other item type reports ImageExport.ImageExportAuto.
        /// </summary>
        private static ImageExport FindExport(ISceneHolder MyMovie, string ItemName)
        {
            // Reads the item straight from the library by name; only BitmapItem carries its own
            // export mode.
            ILibraryItem Itm = MyMovie.Library[ItemName];
            if (Itm is BitmapItem)
                return ((BitmapItem)Itm).Export;
            else
                return ImageExport.ImageExportAuto;
        }
        #endregion

        #region Shorten names
        /// <summary>
        /// Returns a short page name for a readable one. When DebugNames is set on a debug PC, the
        /// safe readable name is returned instead. Otherwise the first new name becomes "F1", the
        /// next "F2", and a repeat returns the stored token, so every caller gets the same name.
        /// The mapping is logged to the console, and function and variable counters are separate,
        /// so "F1" and "V1" can coexist.
        /// </summary>
        private static string GetFunctionName(string FunctionName)
        {
            if (DebugNames && Tools.IsDebugPC) return GetSafeName(FunctionName, true);

            if (MyFuncNames.ContainsKey(FunctionName))
                return MyFuncNames[FunctionName];
            else
            {
                String NewName = "F" + (MyFuncNames.Count + 1);
                Console.WriteLine(FunctionName + " = " + NewName);
                MyFuncNames.Add(FunctionName, NewName);
                return NewName;
            }
        }

        /// <summary>
        /// Works the same way as GetFunctionName but uses MyVarNames and the "V" prefix.
        /// </summary>
        private static string GetVariableName(string VarName)
        {
            if (DebugNames && Tools.IsDebugPC) return GetSafeName(VarName, true);

            if (MyVarNames.ContainsKey(VarName))
                return MyVarNames[VarName];
            else
            {
                String NewName = "V" + (MyVarNames.Count + 1);
                Console.WriteLine(VarName + " = " + NewName);
                MyVarNames.Add(VarName, NewName);
                return NewName;
            }
        }

        private static string GetButtonFunction(string FunctionName, Script NewScript)
        {
            return GetButtonFunction(FunctionName, NewScript, false, false);
        }

        private static string GetButtonFunction(string FunctionName, Script NewScript, bool StopBubble)
        {
            return GetButtonFunction(FunctionName, NewScript, StopBubble, false);
        }

        /// <summary>
        /// Builds inline handler code that is spliced into a double-quoted script string. The
        /// MouseOut piece closes the string, concatenates the runtime MouseOut variable and reopens
        /// it. With a script, StopBubble and IncludeOnMouseOut, it gives the handler call, the
        /// MouseOut splice, then "return" plus the StopBubble call. Without a script or StopBubble,
        /// it returns the splice or an empty string. The handler name is shortened only when its
        /// script has text.
        /// </summary>
        private static string GetButtonFunction(string FunctionName, Script NewScript, bool StopBubble, bool IncludeOnMouseOut)
        {
            string MouseOut = string.Empty;
            if (IncludeOnMouseOut) MouseOut = "\"+MouseOut+\"";
            if (StopBubble)
            {
                if (string.IsNullOrEmpty(NewScript.Value))
                    return MouseOut + "return " + GetFunctionName("StopBubble") + "(event);";
                else
                    return GetFunctionName(FunctionName)+ "();" + MouseOut + "return " + GetFunctionName("StopBubble") + "(event);";
            }
            else if (string.IsNullOrEmpty(NewScript.Value))
                return MouseOut;
            else
                return GetFunctionName(FunctionName)+ "();" + MouseOut;
        }

        private static string GetKeyButtonFunction(string FunctionName, Script NewScript)
        {
            return GetKeyButtonFunction(FunctionName, NewScript, false);
        }

        /// <summary>
        /// Same scheme for key handlers, passing Key. It returns null when there is neither a
        /// script nor a StopBubble request.
        /// </summary>
        private static string GetKeyButtonFunction(string FunctionName, Script NewScript, bool StopBubble)
        {
            if (StopBubble)
            {
                if (string.IsNullOrEmpty(NewScript.Value))
                    return "return " + GetFunctionName("StopBubble") + "(event);";
                else
                    return GetFunctionName(FunctionName)+ "(Key);return " + GetFunctionName("StopBubble") + "(event);";
            }
            else if (string.IsNullOrEmpty(NewScript.Value))
                return null;
            else
                return GetFunctionName(FunctionName) + "(Key);";
        }

        /// <summary>
        /// Mouse handlers get X, Y and MouseButton. There is no StopBubble variant, and an empty
        /// script gives null.
        /// </summary>
        private static string GetMouseButtonFunction(string FunctionName, Script NewScript)
        {
            if (string.IsNullOrEmpty(NewScript.Value))
                return null;
            else
                return GetFunctionName(FunctionName) + "(X,Y,MouseButton);";
        }

        private static string GetIndexImageButtonFunction(string FunctionName, Script NewScript)
        {
            return GetIndexImageButtonFunction(FunctionName, NewScript, false);
        }

        /// <summary>
        /// Unlike the other helpers, the StopBubble forms here call StopBubble without "return", so
        /// the event's return value is not set from it.
        /// </summary>
        private static string GetIndexImageButtonFunction(string FunctionName, Script NewScript, bool StopBubble)
        {
            if (StopBubble)
            {
                if (string.IsNullOrEmpty(NewScript.Value))
                    return string.Empty + GetFunctionName("StopBubble") + "(event);";
                else
                    return GetFunctionName(FunctionName) + "(Index,Image);" + GetFunctionName("StopBubble") + "(event);";
            }
            else if (string.IsNullOrEmpty(NewScript.Value))
                return null;
            else
                return GetFunctionName(FunctionName) + "(Index,Image);";
        }
        #endregion
    }
}
