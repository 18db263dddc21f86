/*
 * Generates JavaScript source text that assembles the page body at runtime: each emitted statement
 * appends an HTML fragment to a script variable B, with ER placed inside every string literal and
 * E after every statement. The method writes the body tag and its event handlers from the movie's
 * settings. It then adds sound holders, the background, the loader, the scene markup from
 * GetSceneHolderBody, any custom body HTML and the closing tags.
 */
using System.Collections.Generic;
using LordaNo.Utilities;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using System.Xml.Linq;

namespace DalraNia.Exporters {
    partial class HTMLExporter {

        private static string GetBody(Movie MyMovie, Dictionary<string, string> RepeatStyle, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, Dictionary<string, ExporterImageDetails> ImageDetails, string Name, string ImageFolderName, WebAppExport App, bool UsePlugins, bool ShowErrors, string E, string ER) {
            // Everything built here is script text, not markup, so quotes are escaped twice: \\\"
            // in C# becomes \" in the script and " in the final HTML.
            HCStringBuilder B = new HCStringBuilder();
            // Starts empty and is handed to GetSceneHolderBody as its only use in this method.
            Dictionary<ILibraryItem, string> DynamicTextNames = new Dictionary<ILibraryItem, string>();
            if (ShowErrors) {
                B.Append("B+=\"<body onload=\\\"window.setTimeout('" + GetFunctionName("ErrorCheck") + "();', 100);\\\"");
            }
            else {
                B.Append("B+=\"<body onload=\\\"window.setTimeout('" + GetFunctionName("Load") + "();', 100);\\\"");
            }
            // Resize and orientation changes share the OnResize handler, and dragging is cancelled
            // on the whole body.
            B.Append(" onresize=\\\"" + GetFunctionName("OnResize") + "();\\\"" + " onorientationchange=\\\"" + GetFunctionName("OnResize") + "();\\\"" + " ondragstart=\\\"return false;\\\" style=\\\"cursor:" + Library.GetCSSCursor(MyMovie.Cursor, MyMovie.CustomCursor) + ";\\\"");
            // A release handler is used only when UseRelease is set and OnRelease has text;
            // otherwise OnClick, if any, fires on mouse up unless UseRelease puts it on mouse down.
            if (string.IsNullOrEmpty(MyMovie.OnRelease) || !MyMovie.UseRelease) {
                if (!string.IsNullOrEmpty(MyMovie.OnClick) && !MyMovie.UseRelease) {
                    // The pattern "\"+MouseUp+\"" closes the literal, inserts the runtime variable
                    // MouseUp as the attribute name and reopens the literal, so the event name is
                    // chosen when the script runs.
                    B.Append(" \"+MouseUp+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnClick", MyMovie.OnClick) + "\\\"");
                }
            }
            else if (!string.IsNullOrEmpty(MyMovie.OnRelease) && MyMovie.UseRelease) {
                B.Append(" \"+MouseUp+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnRelease", MyMovie.OnRelease) + "\\\"");
            }
            // A stays null unless all gestures are blocked; when set, it makes the mouse down and
            // move handlers return StopBubble's result. It is never added to the mouse up
            // handlers.
            string A = null;
            if (MyMovie.AllowGestures == Gestures.GestureBlockAll) {
                A = "return " + GetFunctionName("StopBubble") + "(event);";
            }
            // When HasKeys is set, the mouse down handler calls focus() before reading the mouse;
            // the two branches below emit the same handlers without that call.
            if (HasKeys) {
                if (MyMovie.UseRelease && !string.IsNullOrEmpty(MyMovie.OnClick)) {
                    B.Append(" \"+MouseDown+\"=\\\"focus();var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnClick", MyMovie.OnClick) + A + "\\\"");
                }
                else {
                    B.Append(" \"+MouseDown+\"=\\\"focus();var m=" + GetFunctionName("GetMouse") + "(event);" + A + "\\\"");
                }
            }
            else if (MyMovie.UseRelease && !string.IsNullOrEmpty(MyMovie.OnClick)) {
                // With UseRelease, OnClick runs on mouse down, mirroring the mouse up choice
                // above.
                B.Append(" \"+MouseDown+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnClick", MyMovie.OnClick) + A + "\\\"");
            }
            else {
                B.Append(" \"+MouseDown+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);" + A + "\\\"");
            }
            // A mouse move handler is emitted for OnMove. Otherwise it only reads the mouse if
            // HasMouseButton is set, or only carries the gesture block if A is set. If neither
            // holds, no handler is emitted.
            if (!string.IsNullOrEmpty(MyMovie.OnMove)) {
                B.Append(" \"+MouseMove+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnMove", MyMovie.OnMove) + A + "\\\"");
            }
            else {
                if (HasMouseButton) {
                    B.Append(" \"+MouseMove+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);" + A + "\\\"");
                }
                else {
                    // With no OnMove, no HasMouseButton and no gesture block, the body gets no
                    // mouse move attribute at all.
                    if (A != null) {
                        B.Append(" \"+MouseMove+\"=\\\"" + A + "\\\"");
                    }
                }
            }
            if (!string.IsNullOrEmpty(MyMovie.OnOver)) {
                B.Append(" onmouseover=\\\"" + GetButtonFunction("Movie_OnOver", MyMovie.OnOver, true) + "\\\"");
            }
            if (!string.IsNullOrEmpty(MyMovie.OnOut)) {
                B.Append(" onmouseout=\\\"" + GetButtonFunction("Movie_OnOut", MyMovie.OnOut, true) + "\\\"");
            }
            if (!string.IsNullOrEmpty(MyMovie.OnKeyPress)) {
                B.Append(" onkeydown=\\\"var Key=GetKey(event);" + GetKeyButtonFunction("Movie_OnKeyPress", MyMovie.OnKeyPress, false) + "\\\"");
            }
            if (!string.IsNullOrEmpty(MyMovie.OnKeyRelease)) {
                B.Append(" onkeyup=\\\"var Key=GetKey(event);" + GetKeyButtonFunction("Movie_OnKeyRelease", MyMovie.OnKeyRelease, false) + "\\\"");
            }
            if (MyMovie.DisableMenu) {
                B.Append(" oncontextmenu=\\\"return false;\\\"");
            }
            B.Append(">" + ER + "\";" + E);
            if (ShowErrors) {
                // The closing script tag is split as "<"+"/script" so the literal never contains
                // it whole. An HTML parser would otherwise end the enclosing script element there.
                B.Append("B+=\"<script type=\\\"text/javascript\\\">function " + GetFunctionName("ErrorCheck") + "(){try{" + GetFunctionName("Load") + "();}catch(err){alert(\\\"" + Lang.Get("ErrorHTMLLoad") + "\\\");}}<\"+\"/script>" + ER + "\";" + E);
            }
            // For each key in SoundsUsed, the emitted script picks a holder at runtime. Web Audio
            // needs no element, HTML audio gets an audio element named Sound_ plus the key, and
            // otherwise a plugin object is written.
            if (SoundsUsed.Count > 0 && !UsePlugins) {
                using (Dictionary<string, bool>.Enumerator enumerator = SoundsUsed.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        B.Append("if(HasWebAudio){}else if(HasAudio){" + E);
                        B.Append("B+=\"<audio id=\\\"Sound_" + enumerator.Current.Key + "\\\" preload=\\\"auto\\\" autobuffer=\\\"true\\\" ></audio>" + ER + "\";" + E);
                        B.Append("}else{" + E);
                        B.Append("if(IE>-1){" + E);
                        B.Append("B+=\"<object classid=\\\"clsid:d27cdb6e-ae6d-11cf-96b8-444553540000\\\"" + ER + "\";" + E);
                        B.Append("}else{" + E);
                        B.Append("B+=\"<object type=\\\"application/x-shockwave-flash\\\" data=\\\"\"+MF+\"AV.swf\\\"" + ER + "\";" + E);
                        B.Append("}" + E);
                        // The object gets the same Sound_ id as the audio element. Its FlashVars
                        // pass GetVariableName of the key and the escaped page location.
                        B.Append("B+=\" id=\\\"Sound_" + enumerator.Current.Key + "\\\" style=\\\"display:block;width:1px;height:1px;top:-1px;\\\" ><param name=\\\"movie\\\" value=\\\"\"+MF+\"AV.swf\\\" /><param name=\\\"wmode\\\" value=\\\"window\\\" /><param name=\\\"allowScriptAccess\\\" value=\\\"always\\\" /><param name=\\\"FlashVars\\\" value=\\\"DetailsId=" + GetVariableName(enumerator.Current.Key) + "&BaseUrl=\"+escape(document.location)+\"\\\" />" + ER + "\";" + E);
                        B.Append("B+=\"</object>" + ER + "\";" + E);
                        B.Append("}" + E);
                    }
                }
            }
            // A background div is still emitted without an image when the movie has a click, move
            // or release handler.
            if (string.IsNullOrEmpty(MyMovie.BackgroundImage)) {
                if (!string.IsNullOrEmpty(MyMovie.OnClick) || !string.IsNullOrEmpty(MyMovie.OnMove) || !string.IsNullOrEmpty(MyMovie.OnRelease)) {
                    B.Append("B+=\"<div id=\\\"Background\\\" class=\\\"Background\\\"></div>" + ER + "\";" + E);
                }
            }
            if (!string.IsNullOrEmpty(MyMovie.BackgroundImage)) {
                B.Append("B+=\"<div id=\\\"Background\\\" class=\\\"Background\\\">" + ER + "\";" + E);
                // The three tile modes get a div as the BackgroundI element; every other scale
                // mode gets an img.
                switch (MyMovie.BackgroundImageScale) {
                    case BackImageScale.Tile:
                    case BackImageScale.TileHorizontal:
                    case BackImageScale.TileVertical:
                        B.Append("B+=\"<div id=\\\"BackgroundI\\\" ></div>" + ER + "\";" + E);
                        break;
                    default:
                        B.Append("B+=\"<img id=\\\"BackgroundI\\\" />" + ER + "\";" + E);
                        break;
                }
                B.Append("B+=\"</div>" + ER + "\";" + E);
            }
            // A loader is written only for types other than None and Blank, and the script shows
            // it only when ShowLoader is true at runtime.
            if (MyMovie.Loader.LoaderType != LoaderTypes.None && MyMovie.Loader.LoaderType != LoaderTypes.Blank) {
                B.Append("if(ShowLoader){" + E);
                B.Append("B+=\"" + HTMLExportItems.LoaderToHTML(MyMovie.Loader, MyMovie.Library, App) + "" + ER + "\";" + E);
                B.Append("}" + E);
            }
            // Passed by reference, so GetSceneHolderBody can advance it; this method reads it no
            // further.
            int CurrentPage = 0;
            B.Append(GetSceneHolderBody(MyMovie, null, RepeatStyle, RepeatButtons, RepeatCheckboxes, DynamicTextNames, ImageDetails, ref CurrentPage, App, E, ER));
            // Custom body HTML is added after the scene markup, so it follows the scenes in the
            // document.
            if (!string.IsNullOrEmpty(MyMovie.Body)) {
                AddHTMLToB(B, MyMovie.Body, E, ER);
            }
            if (Debug) {
                B.Append("B+=\"<div id=\\\"Debug\\\" style=\\\"display:block;color:#00FF00;\\\">Debug</div>" + ER + "\";" + E);
            }
            B.Append("B+=\"</\"+\"body></html>" + ER + "\";" + E);
            return B.ToString();
        }

    }
}
