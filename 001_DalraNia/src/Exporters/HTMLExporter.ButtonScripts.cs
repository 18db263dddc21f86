/*
 * Turns the event scripts stored on a movie, on its scenes' frames and on the library items placed
 * on its sprites into named JavaScript functions appended to the HTML body being built.
 * AddButtonScripts writes the movie-level mouse and key handlers first. It then takes each scene
 * in turn: it writes that scene's frame scripts and hands the scene to AddButtonSceneScripts,
 * which walks layers and sprites, looks each sprite's item up in the movie library and writes the
 * handlers that the item's type and flags enable. Each script is first passed to AddScript with
 * the shared ScriptsUsed dictionary and then written by AddScriptToB with a readable label, the
 * ShowErrors switch and the E and ER strings, which are passed along unchanged. Timeline items
 * recurse into their current scene with the same dictionaries, and the static flags HasMouseButton
 * and HasFrameScripts are raised when movie mouse handlers or frame scripts are written.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Languages;

namespace DalraNia.Exporters
{
    internal partial class HTMLExporter
    {
        /// <summary>
        /// Emits the movie's own handlers in a fixed order (click, move, out, over, release, key
        /// press, key release), then each scene's frame and sprite scripts, scene by scene. A
        /// handler is written only when its text is non-null and non-empty. The handler text is
        /// placed verbatim between the braces of the generated function, so the parameter list
        /// chosen here is all the script can rely on.
        /// </summary>
        private static void AddButtonScripts(Movie MyMovie, HCStringBuilder Body, Dictionary<string, bool> ScriptsUsed, bool ShowErrors, string E, string ER)
        {
            // Click, move and release handlers get (X,Y,MouseButton), while out and over get no
            // parameters. Each of these five sets HasMouseButton, which the key handlers below
            // never do.
            if (!string.IsNullOrEmpty(MyMovie.OnClick))
            {
                AddScript(MyMovie, MyMovie.OnClick, ScriptsUsed);
                // The third argument is the label passed along with the code. Movie-level handlers
                // use a tilde plus the event name, such as ~OnClick, unlike the scene/frame labels
                // and item.event labels used further down.
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnClick") + "(X,Y,MouseButton){" + MyMovie.OnClick + "}", "~OnClick", ShowErrors, E, ER);
                // This flag is only ever set to true in this file and never cleared, so it stays
                // true once any movie mouse handler has been written.
                HasMouseButton = true;
            }
            if (!string.IsNullOrEmpty(MyMovie.OnMove))
            {
                AddScript(MyMovie, MyMovie.OnMove, ScriptsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnMove") + "(X,Y,MouseButton){" + MyMovie.OnMove + "}", "~OnMove", ShowErrors, E, ER);
                HasMouseButton = true;
            }
            if (!string.IsNullOrEmpty(MyMovie.OnOut))
            {
                AddScript(MyMovie, MyMovie.OnOut, ScriptsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnOut") + "(){" + MyMovie.OnOut + "}", "~OnOut", ShowErrors, E, ER);
                HasMouseButton = true;
            }
            if (!string.IsNullOrEmpty(MyMovie.OnOver))
            {
                AddScript(MyMovie, MyMovie.OnOver, ScriptsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnOver") + "(){" + MyMovie.OnOver + "}", "~OnOver", ShowErrors, E, ER);
                HasMouseButton = true;
            }
            if (!string.IsNullOrEmpty(MyMovie.OnRelease))
            {
                AddScript(MyMovie, MyMovie.OnRelease, ScriptsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnRelease") + "(X,Y,MouseButton){" + MyMovie.OnRelease + "}", "~OnRelease", ShowErrors, E, ER);
                HasMouseButton = true;
            }
            // Key handlers receive a single Key parameter and leave HasMouseButton untouched.
            if (!string.IsNullOrEmpty(MyMovie.OnKeyPress))
            {
                AddScript(MyMovie, MyMovie.OnKeyPress, ScriptsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnKeyPress") + "(Key){" + MyMovie.OnKeyPress + "}", "~OnKeyPress", ShowErrors, E, ER);
            }

            if (!string.IsNullOrEmpty(MyMovie.OnKeyRelease))
            {
                AddScript(MyMovie, MyMovie.OnKeyRelease, ScriptsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnKeyRelease") + "(Key){" + MyMovie.OnKeyRelease + "}", "~OnKeyRelease", ShowErrors, E, ER);
            }

            Scene CS;
            // FunctionAdded is created once per call and shared by every scene and every nested
            // timeline visited below. Sprites whose item name is already a key in it are skipped
            // in AddButtonSceneScripts.
            Dictionary<string, bool> FunctionAdded = new Dictionary<string, bool>();
            // Scenes are indexed from 0. The index i is used as-is in the function name and plus
            // one in the human-readable label.
            for (int i = 0; i < MyMovie.SceneCount; i++)
            {
                CS = MyMovie[i];
                for (int j = 0; j < CS.Scripts.Count; j++)
                {
                    ScriptFrame S = CS.Scripts[j];
                    if (!string.IsNullOrEmpty(S.Script))
                    {
                        AddScript(MyMovie, S.Script, ScriptsUsed);
                        // Example: the third script (j = 2) of the first scene (i = 0) yields a
                        // function built from Frame_0_2 and a label made of the localized Scene
                        // word, 1, the localized Frame word and 2. The \r\n before the closing
                        // brace puts the brace on its own line, so a script ending in a // line
                        // comment does not comment the brace out.
                        AddScriptToB(Body, "function " + GetFunctionName("Frame_" + i + "_" + j) + "(){" + S.Script + "\r\n}", Lang.Get("Scene") + " " + (i + 1) + " " + Lang.Get("Frame") + " " + j, ShowErrors, E, ER);
                        // Raised as soon as one non-empty frame script is written, in any scene.
                        HasFrameScripts = true;
                    }
                }
                // Sprite handlers for a scene are emitted right after that scene's frame scripts,
                // so the output alternates scene by scene.
                AddButtonSceneScripts(MyMovie, CS, Body, FunctionAdded, ScriptsUsed, ShowErrors, E, ER);
               
            }
        }

        /// <summary>
        /// Emits handler functions for the library items used by sprites in one scene, and calls
        /// itself for timeline items so their inner scenes are covered with the same FunctionAdded
        /// and ScriptsUsed dictionaries. Function names combine the sprite's ItemName with the
        /// event. For example, an item named Btn1 with a click script gives a name built from
        /// Btn1_OnClick and a label of Btn1, a dot and the localized OnClick word.
        /// </summary>
        private static void AddButtonSceneScripts(Movie MyMovie, Scene CS, HCStringBuilder Body, Dictionary<string, bool> FunctionAdded, Dictionary<string, bool> ScriptsUsed, bool ShowErrors, string E, string ER)
        {
            // Layers, and the sprites inside them, are visited from the highest index down to 0,
            // which fixes the order in which the functions appear in the body.
            for (int k = CS.LayerCount - 1; k >= 0; k--)
            {
                // Layers for which HasVisibleSprites returns false are skipped whole, so none of
                // their sprites contribute scripts.
                if (CS[k].HasVisibleSprites())
                {
                    for (int l = CS[k].Count - 1; l >= 0; l--)
                    {
                        Sprite S = CS[k][l];

                        // All four conditions must hold: a non-empty item name, a name not already
                        // present in FunctionAdded, a sprite Count above zero, and a library that
                        // contains the name. The library check comes last, so the indexer below is
                        // only reached for names the library holds.
                        if (!string.IsNullOrEmpty(S.ItemName) && !FunctionAdded.ContainsKey(S.ItemName) && S.Count > 0 &&
                            MyMovie.Library.Contains(S.ItemName))
                        {
                            ILibraryItem MyLibraryItem = MyMovie.Library[S.ItemName];

                            // Item types without a case here fall out of the switch and produce
                            // nothing. Each case casts the library item to the class whose
                            // handlers it reads.
                            switch (MyLibraryItem.Type)
                            {

                                case LibraryItemTypes.Button:
                                // ToggleButton items are cast to Button, so the shared handler code
                                // relies on ToggleButton being a Button.
                                case LibraryItemTypes.ToggleButton:
                                    {
                                        Button B = ((Button)MyLibraryItem);
                                        // OnClick is emitted whenever it has text. The remaining
                                        // button handlers also depend on the item's UseRelease and
                                        // UseMouseOver switches.
                                        if (!string.IsNullOrEmpty(B.OnClick))
                                        {
                                            AddScript(MyMovie, B.OnClick, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnClick") + "(){" + B.OnClick + "}", S.ItemName + "." + Lang.Get("OnClick"), ShowErrors, E, ER);
                                        }
                                        // A release script that is filled in is not written at all
                                        // while UseRelease is off.
                                        if (B.UseRelease && !string.IsNullOrEmpty(B.OnRelease))
                                        {
                                            AddScript(MyMovie, B.OnRelease, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnRelease") + "(){" + B.OnRelease + "}", S.ItemName + "." + Lang.Get("OnRelease"), ShowErrors, E, ER);
                                        }
                                        // Over and out are gated together by UseMouseOver, then
                                        // each by whether it has its own text.
                                        if (B.UseMouseOver)
                                        {
                                            if (!string.IsNullOrEmpty(B.OnOver))
                                            {
                                                AddScript(MyMovie, B.OnOver, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnOver") + "(){" + B.OnOver + "}", S.ItemName + "." + Lang.Get("OnOver"), ShowErrors, E, ER);
                                            }
                                            if (!string.IsNullOrEmpty(B.OnOut))
                                            {
                                                AddScript(MyMovie, B.OnOut, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnOut") + "(){" + B.OnOut + "}", S.ItemName + "." + Lang.Get("OnOut"), ShowErrors, E, ER);
                                            }
                                        }
                                    }
                                    break;
                                // Links carry only a click handler, written with no parameters.
                                case LibraryItemTypes.Link:
                                    {
                                        Link B = ((Link)MyLibraryItem);
                                        if (!string.IsNullOrEmpty(B.OnClick))
                                        {
                                            AddScript(MyMovie, B.OnClick, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnClick") + "(){" + B.OnClick + "}", S.ItemName + "." + Lang.Get("OnClick"), ShowErrors, E, ER);
                                        }
                                    }
                                    break;
                                // Timelines emit nothing themselves; their current scene is walked
                                // like a top-level scene.
                                case LibraryItemTypes.Timeline:
                                    {
                                        Timeline TW = ((Timeline)MyLibraryItem);
                                        // Both TimelineData and its CurrentScene must be non-null;
                                        // otherwise the timeline's sprites are not visited.
                                        if (TW.TimelineData != null && TW.TimelineData.CurrentScene != null)
                                        {
                                            AddButtonSceneScripts(MyMovie, TW.TimelineData.CurrentScene, Body, FunctionAdded, ScriptsUsed, ShowErrors, E, ER);
                                        }
                                    }
                                    break;
                                // Hot spots follow the same rules as buttons: click whenever
                                // present, release only with UseRelease, over and out only with
                                // UseMouseOver.
                                case LibraryItemTypes.HotSpot:
                                    {
                                        HotSpot B = ((HotSpot)MyLibraryItem);
                                        if (!string.IsNullOrEmpty(B.OnClick))
                                        {
                                            AddScript(MyMovie, B.OnClick, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnClick") + "(){" + B.OnClick + "}", S.ItemName + "." + Lang.Get("OnClick"), ShowErrors, E, ER);
                                        }
                                        if (B.UseRelease && !string.IsNullOrEmpty(B.OnRelease))
                                        {
                                            AddScript(MyMovie, B.OnRelease, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnRelease") + "(){" + B.OnRelease + "}", S.ItemName + "." + Lang.Get("OnRelease"), ShowErrors, E, ER);
                                        }
                                        if (B.UseMouseOver)
                                        {
                                            if (!string.IsNullOrEmpty(B.OnOver))
                                            {
                                                AddScript(MyMovie, B.OnOver, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnOver") + "(){" + B.OnOver + "}", S.ItemName + "." + Lang.Get("OnOver"), ShowErrors, E, ER);
                                            }
                                            if (!string.IsNullOrEmpty(B.OnOut))
                                            {
                                                AddScript(MyMovie, B.OnOut, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnOut") + "(){" + B.OnOut + "}", S.ItemName + "." + Lang.Get("OnOut"), ShowErrors, E, ER);
                                            }
                                        }
                                    }
                                    break;
                                // Option items are cast to InputCheckbox and share its handler
                                // set.
                                case LibraryItemTypes.InputCheckbox:
                                case LibraryItemTypes.InputOption:
                                    {
                                        InputCheckbox B = ((InputCheckbox)MyLibraryItem);
                                        if (!string.IsNullOrEmpty(B.OnChange))
                                        {
                                            AddScript(MyMovie, B.OnChange, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnChange") + "(){" + B.OnChange + "}", S.ItemName + "." + Lang.Get("OnChange"), ShowErrors, E, ER);
                                        }
                                        // Focus and blur are written only for items that use a
                                        // non-native style and have UseFocus on. With
                                        // UseNativeStyle set, they are dropped even if filled in.
                                        if (!B.UseNativeStyle && B.UseFocus)
                                        {
                                            if (!string.IsNullOrEmpty(B.OnFocus))
                                            {
                                                AddScript(MyMovie, B.OnFocus, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnFocus") + "(){" + B.OnFocus + "}", S.ItemName + "." + Lang.Get("OnFocus"), ShowErrors, E, ER);
                                            }
                                            if (!string.IsNullOrEmpty(B.OnBlur))
                                            {
                                                AddScript(MyMovie, B.OnBlur, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnBlur") + "(){" + B.OnBlur + "}", S.ItemName + "." + Lang.Get("OnBlur"), ShowErrors, E, ER);
                                            }
                                        }
                                        // The key press handler does not depend on the focus
                                        // settings and receives a Key parameter.
                                        if (!string.IsNullOrEmpty(B.OnKeyPress))
                                        {
                                            AddScript(MyMovie, B.OnKeyPress, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnKeyPress") + "(Key){" + B.OnKeyPress + "}", S.ItemName + "." + Lang.Get("OnKeyPress"), ShowErrors, E, ER);
                                        }
                                    }
                                    break;
                                case LibraryItemTypes.InputText:
                                // InputMultilineText and InputPassword are cast to InputText and share its
                                // handler set.
                                case LibraryItemTypes.InputMultilineText:
                                case LibraryItemTypes.InputPassword:
                                    {
                                        // Text inputs get no change handler here. Focus and blur
                                        // depend only on UseFocus, with no native-style check.
                                        InputText B = ((InputText)MyLibraryItem);
                                        if (B.UseFocus)
                                        {
                                            if (!string.IsNullOrEmpty(B.OnFocus))
                                            {
                                                AddScript(MyMovie, B.OnFocus, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnFocus") + "(){" + B.OnFocus + "}", S.ItemName + "." + Lang.Get("OnFocus"), ShowErrors, E, ER);
                                            }
                                            if (!string.IsNullOrEmpty(B.OnBlur))
                                            {
                                                AddScript(MyMovie, B.OnBlur, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnBlur") + "(){" + B.OnBlur + "}", S.ItemName + "." + Lang.Get("OnBlur"), ShowErrors, E, ER);
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(B.OnKeyPress))
                                        {
                                            AddScript(MyMovie, B.OnKeyPress, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnKeyPress") + "(Key){" + B.OnKeyPress + "}", S.ItemName + "." + Lang.Get("OnKeyPress"), ShowErrors, E, ER);
                                        }
                                    }
                                    break;
                                // Select inputs use the same focus, blur and key press rules as
                                // text inputs.
                                case LibraryItemTypes.InputSelect:
                                    {
                                        InputSelect B = ((InputSelect)MyLibraryItem);
                                        if (B.UseFocus)
                                        {
                                            if (!string.IsNullOrEmpty(B.OnFocus))
                                            {
                                                AddScript(MyMovie, B.OnFocus, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnFocus") + "(){" + B.OnFocus + "}", S.ItemName + "." + Lang.Get("OnFocus"), ShowErrors, E, ER);
                                            }
                                            if (!string.IsNullOrEmpty(B.OnBlur))
                                            {
                                                AddScript(MyMovie, B.OnBlur, ScriptsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnBlur") + "(){" + B.OnBlur + "}", S.ItemName + "." + Lang.Get("OnBlur"), ShowErrors, E, ER);
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(B.OnKeyPress))
                                        {
                                            AddScript(MyMovie, B.OnKeyPress, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnKeyPress") + "(Key){" + B.OnKeyPress + "}", S.ItemName + "." + Lang.Get("OnKeyPress"), ShowErrors, E, ER);
                                        }
                                    }
                                    break;
                                // Image viewer click and change functions take (Index,Image),
                                // unlike the parameterless handlers of buttons and links.
                                case LibraryItemTypes.ImageViewer:
                                    {
                                        ImageViewer B = ((ImageViewer)MyLibraryItem);
                                        if (!string.IsNullOrEmpty(B.OnClick))
                                        {
                                            AddScript(MyMovie, B.OnClick, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnClick") + "(Index,Image){" + B.OnClick + "}", S.ItemName + "." + Lang.Get("OnClick"), ShowErrors, E, ER);
                                        }
                                        if (!string.IsNullOrEmpty(B.OnChange))
                                        {
                                            AddScript(MyMovie, B.OnChange, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnChange") + "(Index,Image){" + B.OnChange + "}", S.ItemName + "." + Lang.Get("OnChange"), ShowErrors, E, ER);
                                        }
                                    }
                                    break;
                                // Image grids expose only a click handler, also taking
                                // (Index,Image).
                                case LibraryItemTypes.ImageGrid:
                                    {
                                        ImageGrid B = ((ImageGrid)MyLibraryItem);
                                        if (!string.IsNullOrEmpty(B.OnClick))
                                        {
                                            AddScript(MyMovie, B.OnClick, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnClick") + "(Index,Image){" + B.OnClick + "}", S.ItemName + "." + Lang.Get("OnClick"), ShowErrors, E, ER);
                                        }
                                    }
                                    break;
                                case LibraryItemTypes.Video:
                                    {
                                        Video B = ((Video)MyLibraryItem);
                                        // End scripts are ignored for looping videos. Otherwise
                                        // AddScript runs once, yet two functions are written.
                                        if (!string.IsNullOrEmpty(B.OnEnd) && !B.Loop)
                                        {
                                            AddScript(MyMovie, B.OnEnd, ScriptsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnEnd") + "(){" + B.OnEnd + "}", S.ItemName + "." + Lang.Get("OnEnd"), ShowErrors, E, ER);
                                            // The second function, built from ItemName_OnEndUrl,
                                            // opens MP4Url with window.open and then runs the same
                                            // end script. Its label uses the localized OnEndUrl
                                            // word.
                                            AddScriptToB(Body, "function " + GetFunctionName(S.ItemName + "_OnEndUrl") + "(){window.open('" + B.MP4Url + "');" + B.OnEnd + "}", S.ItemName + "." + Lang.Get("OnEndUrl"), ShowErrors, E, ER);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
