/*
 * Builds the loader part of the exported page as two layers of script. Unquoted lines run directly
 * in the page's outer script. Quoted B+= lines are appended to the string B and become the source
 * of the loader functions. The outer layer counts every waited sound and image load into Total.
 * Then the generated LoaderLoop starts those loads and schedules LoaderWaitLoop, while the
 * generated LoadImage bumps LoaderIndex when an image finishes. LoaderWaitLoop redraws progress
 * against the Total baked in when B was built, and once everything has arrived it hides the
 * loader, runs the start script and hands the timer to Loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LordaNo.Animation;
using LordaNo.CustomValues;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace DalraNia.Exporters
{
    internal partial class HTMLExporter
    {
        /// <summary>
        /// Tells the animation to load
        /// </summary>
        /// <returns>The string</returns>
        private static string LoaderLoop(Movie MyMovie, string Name, string ImageFolderName, WebAppExport App, bool ShowErrors, string E, string ER, Dictionary<string, ExporterImageDetails> ImageDetails, Dictionary<string, string> RepeatButtons)
        {
            // Because && binds before ||, a Basic loader always gets a bar, while a Custom one
            // needs the bar switched on and a size of at least 1 by 1; a Custom bar sized 0 by 20
            // yields no bar.
            bool HasProgressBar = MyMovie.Loader.ShowLoaderBar && MyMovie.Loader.LoaderType == LoaderTypes.Custom && MyMovie.Loader.LoaderBarSize.X >= 1 && MyMovie.Loader.LoaderBarSize.Y >= 1
                || MyMovie.Loader.LoaderType == LoaderTypes.Basic;
            // These flags only decide which progress and visibility lines the wait loop receives.
            bool HasPercentage = MyMovie.Loader.ShowLoaderPercentage && MyMovie.Loader.LoaderType == LoaderTypes.Custom;
            bool HasLoaderText = MyMovie.Loader.ShowLoaderText && MyMovie.Loader.LoaderType == LoaderTypes.Custom && !string.IsNullOrEmpty(MyMovie.Loader.LoaderText);
            // True whenever Loader.ShowHippo is set, whatever the loader type; otherwise it needs
            // a Custom loader whose image name is present in the library.
            bool HasImage = Loader.ShowHippo || MyMovie.Loader.ShowLoaderImage && MyMovie.Loader.LoaderType == LoaderTypes.Custom && !string.IsNullOrEmpty(MyMovie.Loader.LoaderImage) && MyMovie.Library.Contains(MyMovie.Loader.LoaderImage);

            HCStringBuilder Output = new HCStringBuilder();
            // A loader type of None emits nothing, so the caller gets an empty string and no
            // loader functions are defined.
            if (MyMovie.Loader.LoaderType != LoaderTypes.None)
            {
                // The whole loader depends on ShowLoader when the page runs.
                Output.Append("if(ShowLoader){" + E);
                Output.Append("B+=\"function " + GetFunctionName("LoaderLoop") + "(){" + ER + "\";" + E);
                if (ShowErrors)
                {
                    // With ShowErrors, each generated function records its name in the stack-trace
                    // variable on entry, so an error report can tell where it happened.
                    Output.Append("B+=\"" + GetVariableName("StackTrace") + "=\\\"LoaderLoop\\\";" + ER + "\";" + E);
                }

                // Only advanced in the image pass below; a fresh enumerator is taken for the
                // second pass because a consumed one cannot be rewound.
                var ImageIterator = ImageDetails.GetEnumerator();
                Output.Append("T=0;" + E);
                if (SoundsUsed.Count > 0)
                {
                    var SoundIterator = SoundsUsed.GetEnumerator();
                    while (SoundIterator.MoveNext())
                    {
                        // Sounds whose key is not in the library are skipped entirely, neither
                        // counted nor loaded.
                        if (MyMovie.Library.Contains(SoundIterator.Current.Key))
                        {
                            // The count runs in the outer script, so Total already holds every
                            // waited load before its value is written into the wait loop below.
                            Output.Append(string.Empty + GetVariableName("Total") + "++;" + E);
                            var MP3 = (SoundItem)MyMovie.Library[SoundIterator.Current.Key];
                            // A false value loads with null URLs and a timeout of ValueLength/20
                            // capped at 10000; ValueLength 60000 gives 3000, and 400000 gives
                            // 10000. The Ogg flag follows OggFile here.
                            if (!SoundIterator.Current.Value)
                            {
                                Output.Append("B+=\"" + GetFunctionName("LoadSound") + "(\\\"" + SoundIterator.Current.Key + "\\\"," + (!string.IsNullOrEmpty(MP3.OggFile)).ToString().ToLower() + ",null,null," + Math.Min(10000, MP3.ValueLength / 20) + ");" + ER + "\";" + E);
                            }
                            else
                            {
                                // A true value passes the MP3 and Ogg URLs with a fixed timeout of
                                // 10000, and the Ogg flag follows OggUrl instead.
                                Output.Append("B+=\"" + GetFunctionName("LoadSound") + "(\\\"" + SoundIterator.Current.Key + "\\\"," + (!string.IsNullOrEmpty(MP3.OggUrl)).ToString().ToLower() + ",\\\"" + MP3.MP3Url + "\\\",\\\"" + MP3.OggUrl + "\\\",10000);" + ER + "\";" + E);
                            }
                        }
                    }
                }

                bool InSVG = false;
                // First pass: each preloaded entry not skipped as a repeat button gets a LoadImage
                // call with Wait true and is counted in Total, so the loader waits for it.
                while (ImageIterator.MoveNext())
                {
                    if (ImageIterator.Current.Value.Preload)
                    {
                        // Reset for each entry so a shape's guard never carries over to the next
                        // item.
                        InSVG = false;
                        if (ImageIterator.Current.Value.IsShape)
                        {
                            InSVG = true;
                            // Shapes load only when the outer script sees no IE and no native SVG.
                            // The count sits inside the same guard, so Total matches the loads
                            // that will actually be issued.
                            Output.Append("if(IE==-1&&!HasSVG){" + E);
                        }
                        var Item = MyMovie.Library[ImageIterator.Current.Key];

                        // Button and toggle entries load their faces under the Button_ prefix,
                        // the name PNGRender.Button saves them with.
                        if ((ImageIterator.Current.Value.ItemType == LibraryItemTypes.Button || ImageIterator.Current.Value.ItemType == LibraryItemTypes.ToggleButton) && Item.Type != LibraryItemTypes.Video && Item.Type != LibraryItemTypes.GIF)
                        {
                            // Entries listed in RepeatButtons are neither counted nor loaded, in
                            // this pass or the next.
                            if (!RepeatButtons.ContainsKey(ImageIterator.Current.Key))
                            {
                                Output.Append(string.Empty + GetVariableName("Total") + "++;" + E);
                                Output.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"Button_" + GetImageFilename(ImageIterator.Current.Key, ImageIterator.Current.Value.ImageExport) + "\\\",true,false);" + ER + "\";" + E);
                            }
                        }
                        else
                        {
                            // Also reached by button entries whose library item is a Video or GIF;
                            // these are loaded without the Button_ prefix.
                            Output.Append(string.Empty + GetVariableName("Total") + "++;" + E);
                            if (InSVG || ImageIterator.Current.Value.ItemType == LibraryItemTypes.Text)
                            {
                                // Under the SVG guard, and for text drawn as images, the file name
                                // carries the item type as its prefix.
                                Output.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"" + ImageIterator.Current.Value.ItemType + "_" + GetImageFilename(ImageIterator.Current.Key, ImageIterator.Current.Value.ImageExport) + "\\\",true,false);" + ER + "\";" + E);
                            }
                            else
                            {
                                // GIFs take their name from GetGIFFilename rather than from the
                                // export settings.
                                if (ImageIterator.Current.Value.ItemType == LibraryItemTypes.GIF)
                                {
                                    Output.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"" + GetGIFFilename(ImageIterator.Current.Key) + "\\\",true,false);" + ER + "\";" + E);
                                }
                                else
                                {
                                    // The third argument marks the movie background. It is true
                                    // only when the loader shows the background and this entry is
                                    // flagged as it, and Tools.StringToLower turns True into the
                                    // script literal true.
                                    Output.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"" + GetImageFilename(ImageIterator.Current.Key, ImageIterator.Current.Value.ImageExport) + "\\\",true," + Tools.StringToLower((MyMovie.Loader.ShowBackgroundImage && ImageIterator.Current.Value.BackgroundImage).ToString()) + ");" + ER + "\";" + E);
                                }
                            }
                        }
                        // Closes the SVG guard opened above for shapes.
                        if (InSVG)
                        {
                            Output.Append("}" + E);
                        }
                    }
                }

                // Second pass, after all waited loads are queued: the over and press faces of
                // buttons load with Wait false, so they are not counted and never hold up the
                // loader.
                ImageIterator = ImageDetails.GetEnumerator();
                while (ImageIterator.MoveNext())
                {
                    if (ImageIterator.Current.Value.Preload)
                    {
                        var Item = MyMovie.Library[ImageIterator.Current.Key];
                        if ((ImageIterator.Current.Value.ItemType == LibraryItemTypes.Button || ImageIterator.Current.Value.ItemType == LibraryItemTypes.ToggleButton) && Item.Type != LibraryItemTypes.Video && Item.Type != LibraryItemTypes.GIF)
                        {
                            if (!RepeatButtons.ContainsKey(ImageIterator.Current.Key))
                            {
                                if (ImageIterator.Current.Value.HasMouseOver)
                                {
                                    Output.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"ButtonOver_" + GetImageFilename(ImageIterator.Current.Key, ImageIterator.Current.Value.ImageExport) + "\\\",false,false);" + ER + "\";" + E);
                                }
                                // The press face is always requested; the over face is requested
                                // only when the entry has a mouse-over.
                                Output.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"ButtonPress_" + GetImageFilename(ImageIterator.Current.Key, ImageIterator.Current.Value.ImageExport) + "\\\",false,false);" + ER + "\";" + E);
                            }
                        }
                    }
                }

                if (ShowErrors)
                {
                    Output.Append("B+=\"" + GetVariableName("StackTrace") + "=\\\"LoadingContent\\\";" + ER + "\";" + E);
                }
                // Polling starts once all loads have been issued, and the wait loop reschedules
                // itself every TimerGap milliseconds.
                Output.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("LoaderWaitLoop") + "();\\\"," + TimerGap + ");" + ER + "\";" + E);

                // Closes the generated LoaderLoop function.
                Output.Append("B+=\"}" + ER + "\";" + E);



                // In the generated LoadImage, Filename is the path, Wait decides whether
                // completion counts toward LoaderIndex, and BackgroundImage decides whether
                // completion also paints the background.
                Output.Append("B+=\"function " + GetFunctionName("LoadImage") + "(Filename,Wait,BackgroundImage){" + ER + "\";" + E);
                // Stays null without ShowErrors, which concatenation turns into nothing, so failed
                // loads are counted silently.
                string Alert = null;
                if (ShowErrors)
                {
                    Alert = "alert('" + Lang.Get("ErrorLoadImage") + " : '+this.src);";
                }
                // On IE above 8 the image is attached to the body as a 1-pixel absolute block;
                // otherwise it stays detached.
                Output.Append("B+=\"var I=document.createElement(\\\"img\\\");if(IE>8){I.style.cssText=\\\"position:absolute;width:1px;height:1px;display:block;\\\";document.getElementsByTagName(\\\"body\\\")[0].appendChild(I);}" + ER + "\";" + E);

                // LoadImage gets the background branch only when the loader shows a background the
                // movie actually has. The same test before the closing brace keeps the braces
                // balanced.
                if (MyMovie.Loader.ShowBackgroundImage && !string.IsNullOrEmpty(MyMovie.BackgroundImage))
                {
                    Output.Append("B+=\"if(BackgroundImage){" + ER + "\";" + E);
                    // The Tile modes paint the image as a CSS background repeating both ways,
                    // along x or along y. Any other scale sets the background element's src
                    // instead. Each mode then calls ResizedBackground and counts the load.
                    switch (MyMovie.BackgroundImageScale)
                    {
                        case BackImageScale.Tile:
                            Output.Append(
                                "B+=\"if(Wait){I.onload=function(){" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "');\\\";" + GetFunctionName("ResizedBackground") + "();" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;" + Alert + "};}" + ER + "\";" + E);
                            break;
                        case BackImageScale.TileHorizontal:
                            Output.Append(
                                "B+=\"if(Wait){I.onload=function(){" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "');background-repeat:repeat-x;\\\";" + GetFunctionName("ResizedBackground") + "();" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;" + Alert + "};}" + ER + "\";" + E);
                            break;
                        case BackImageScale.TileVertical:
                            Output.Append(
                                "B+=\"if(Wait){I.onload=function(){" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "');background-repeat:repeat-y;\\\";" + GetFunctionName("ResizedBackground") + "();" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;" + Alert + "};}" + ER + "\";" + E);
                            break;
                        default:
                            Output.Append(
                                "B+=\"if(Wait){I.onload=function(){" + GetVariableName("BackgroundImage") + ".src=MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "\\\";" + GetFunctionName("ResizedBackground") + "();" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;" + Alert + "};}" + ER + "\";" + E);
                            break;
                    }
                    Output.Append("B+=\"}else{" + ER + "\";" + E);
                }

                // Errors are counted as well as loads, so a missing file still lets LoaderIndex
                // reach Total.
                Output.Append("B+=\"if(Wait){I.onload=function(){" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;" + Alert + "};}" + ER + "\";" + E);


                if (MyMovie.Loader.ShowBackgroundImage && !string.IsNullOrEmpty(MyMovie.BackgroundImage))
                {
                    Output.Append("B+=\"}" + ER + "\";" + E);
                }

                // Set after the handlers are attached so a load that finishes at once is not
                // missed.
                Output.Append("B+=\"I.src=Filename;" + ER + "\";" + E);


                Output.Append("B+=\"}" + ER + "\";" + E);

                // Generated LoaderWaitLoop: called every TimerGap until all waited loads are
                // counted.
                Output.Append("B+=\"function " + GetFunctionName("LoaderWaitLoop") + "(){" + ER + "\";" + E);
                if (ShowErrors)
                {
                    Output.Append("B+=\"" + GetVariableName("StackTrace") + "=\\\"LoaderWaitLoop\\\";" + ER + "\";" + E);
                }
                // Outer-script test: with no waited loads, the progress and positioning code is
                // left out of B entirely.
                Output.Append("if(" + GetVariableName("Total") + ">0){" + E);
                if (HasProgressBar || HasPercentage)
                {
                    // Total is spliced into B as a literal here. LoaderIndex 3 of Total 8 gives
                    // round(37.5) = 38, and Math.min holds it at 100 if more completions arrive
                    // than were counted.
                    Output.Append("B+=\"var Percent=Math.round(Math.min(100,(" + GetVariableName("LoaderIndex") + "*100)/\"+" + GetVariableName("Total") + "+\"));" + ER + "\";" + E);
                }
                if (HasProgressBar)
                {
                    Output.Append("B+=\"" + GetVariableName("LoaderBar") + ".style.width=Percent+\\\"%\\\";" + ER + "\";" + E);
                }
                if (HasPercentage)
                {
                    Output.Append("B+=\"" + GetVariableName("LoaderPercent") + ".innerHTML=Percent+\\\"%\\\";" + ER + "\";" + E);
                }
                if (HasProgressBar || HasPercentage || HasLoaderText || HasImage)
                {
                    Output.Append("B+=\"" + GetVariableName("Loader") + ".style.display=" + GetVariableName("Visible") + ";" + ER + "\";" + E);
                    // Placed at CenterX percent of the free width, with CenterX taken as an
                    // integer: CenterX 50, PageWidth 800 and L.clientWidth 200 give round(600 *
                    // 0.5) = 300. Top follows the same rule with CenterY.
                    Output.Append("B+=\"" + GetVariableName("Loader") + ".style.left=Math.round((" + GetVariableName("PageWidth") + "-L.clientWidth)*" + ToDoubleString((int)MyMovie.Loader.CenterX * 0.01) + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    Output.Append("B+=\"" + GetVariableName("Loader") + ".style.top=Math.round((" + GetVariableName("PageHeight") + "-L.clientHeight)*" + ToDoubleString((int)MyMovie.Loader.CenterY * 0.01) + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                }
                Output.Append("}" + E);
                if (MyMovie.Loader.ShowBackgroundImage && !string.IsNullOrEmpty(MyMovie.BackgroundImage))
                {
                    // Re-fitting the background on every tick keeps it matched to the page while
                    // loading.
                    Output.Append("B+=\"" + GetFunctionName("ResizedBackground") + "();" + ER + "\";" + E);
                }
                // Compares against the baked-in Total; when Total is 0, the test passes on the
                // first tick and the movie starts at once.
                Output.Append("B+=\"if(" + GetVariableName("LoaderIndex") + ">=\"+" + GetVariableName("Total") + "+\"){" + ER + "\";" + E);
                if (HasProgressBar || HasLoaderText || HasPercentage || HasImage)
                {
                    Output.Append("B+=\"" + GetVariableName("Loader") + ".style.display=" + GetVariableName("Hidden") + ";" + ER + "\";" + E);
                }
                // On completion the loader is hidden, SetImages runs, LTime records the start
                // time, the movie's OnStart script is added if it has one, and Loop takes over the
                // timer.
                Output.Append("B+=\"" + GetFunctionName("SetImages") + "();" + ER + "\";" + E);
                Output.Append("B+=\"" + GetVariableName("LTime") + "=new Date();" + ER + "\";" + E);
                if (!string.IsNullOrEmpty((string)MyMovie.OnStart))
                {
                    AddScriptToB(Output, (string)MyMovie.OnStart, "~OnStart", ShowErrors, E, ER);
                }
                Output.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("Loop") + "();\\\"," + TimerGap + ");" + ER + "\";" + E);
                Output.Append("B+=\"}else{" + ER + "\";" + E);
                // Otherwise polling continues at the same interval.
                Output.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("LoaderWaitLoop") + "();\\\"," + TimerGap + ");" + ER + "\";" + E);
                // Closes both the else branch and the generated LoaderWaitLoop.
                Output.Append("B+=\"}}" + ER + "\";" + E);

                

                // Closes the ShowLoader test that wraps the whole loader.
                Output.Append("}" + E);
            }


            // Returns only the outer script text; B receives its content when that script runs in
            // the page.
            return Output.ToString();
        }
    }
}
