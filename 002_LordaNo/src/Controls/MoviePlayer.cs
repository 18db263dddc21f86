/*
 * Plays a loaded movie inside a control. The Movie setter copies the movie, builds live child
 * controls for sprites that need them, gathers animated library items, and compiles movie, frame
 * and event scripts into a new script engine wired to a ScriptMovie. Start runs the start scripts
 * and launches TStart, a timing loop that advances the frame, fires frame sounds and frame
 * scripts, updates animated items and runs the update script, while OnRender handles scene ends
 * and draws. Mouse, keyboard and child-control events are mapped to script snippets through
 * RunScript, which compiles each snippet once and caches it by id. Engine alert, confirm and
 * prompt requests go to modal dialogs through shared fields, with playback frozen while they show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Animation;
using LordaNo.Scripting;
using LordaNo.Scripting.CustomObjects;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Controls
{
    public class MoviePlayer : HCControl
    {
        /// <summary>
        /// Maps each sprite to the child control CreateObject made for it. ClearControlItems
        /// disposes these controls, DeleteObject removes single entries, and the map is passed to
        /// MyMovie.Render on every paint.
        /// </summary>
        private Dictionary<Sprite, IControl> MyControlItems = new Dictionary<Sprite, IControl>();
        /// <summary>
        /// Distinct animated library items collected by AddAnimatedItems. UpdateAnimatedObjects
        /// advances each one per tick, and RunFrame plays sounds for those that are timelines.
        /// </summary>
        private List<IAnimatedObject> MyAnimatedItems = new List<IAnimatedObject>();
        private Movie MyMovie = new Movie();
        /// <summary>
        /// Nesting count behind the Freeze property; any value above zero means frozen.
        /// </summary>
        private int MyFreeze = 0;
        /// <summary>
        /// Time of the previous TStart tick, used to measure the seconds elapsed between ticks.
        /// </summary>
        private DateTime LastTime = DateTime.Now;
        /// <summary>
        /// True while the TStart loop is not running. It starts true so the first Start launches
        /// the loop. Change it only through ExitLoop so that OnPlayingChanged fires.
        /// </summary>
        private bool MyExitLoop = true;
        /// <summary>
        /// Last whole frame whose sounds and frame scripts RunFrame ran. -1 means none yet, so
        /// after a reset frame 0 is not treated as already handled.
        /// </summary>
        private int MyLastPlaySounds = -1;
        private ScriptMovie MyMovieScript;
        private Document MyDocument;
        private Navigator MyNavigator;
        private Engine MyEngine;
        /// <summary>
        /// Compiled frame scripts keyed by scene index, underscore and frame time, for example
        /// "0_12" for frame 12 of the first scene. RunFrame builds keys in the same format to look
        /// them up.
        /// </summary>
        private Dictionary<string, FunctionObject> MyFrameFunctions = new Dictionary<string, FunctionObject>();
        /// <summary>
        /// Cache of compiled event snippets keyed by the id passed to RunScript, so each snippet is
        /// compiled once; ClearControlItems empties it.
        /// </summary>
        private Dictionary<string, FunctionObject> MyFunctions = new Dictionary<string, FunctionObject>();
        /// <summary>
        /// Compiled OnUpdate, OnStart and OnEnd scripts of the movie, or null when the movie has
        /// none; all three are set by the Movie setter.
        /// </summary>
        private FunctionObject MyUpdateFunction = null;
        private FunctionObject MyStartFunction = null;
        private FunctionObject MyEndFunction = null;
        /// <summary>
        /// Holder control handed to each new ScriptMovie.
        /// </summary>
        private HCControl MyHolder = null;
        /// <summary>
        /// One-shot delay timer for tooltips; null when no tooltip is pending.
        /// </summary>
        private HCSafeTimer MyTipTimer;
        /// <summary>
        /// Message, default or entered value, and yes/no result shared between the engine callbacks
        /// and TSAlert, TSConfirm and TSPrompt, which run through Invoke.
        /// </summary>
        private string MyAlertMessage;
        private string MyAlertValue;
        private bool MyAlertResult;
        private string MyTooltip;
        /// <summary>
        /// Last mouse position that fell inside the control; -1 until the first such move.
        /// OnMouseMove hit-tests and reports this position even while the pointer is outside.
        /// </summary>
        private int LastMoveX = -1;
        private int LastMoveY = -1;

        /// <summary>
        /// Only stores the holder and sets base flags. Nothing plays until a movie is assigned
        /// through Load or the Movie property and Start is called.
        /// </summary>
        public MoviePlayer(HCControl NewHolder)
            : base()
        {
            MyHolder = NewHolder;

            this.IsSolid = true;
            this.ClipBounds = true;
        }

        /// <summary>
        /// Loads the file into the current movie object, then assigns that object through the Movie
        /// property. The setter plays a duplicate of it and rebuilds controls, animated items and
        /// scripts.
        /// </summary>
        public void Load(string NewFilename)
        {
            MyMovie.Load(this, NewFilename);
            Movie = MyMovie;
        }

        /// <summary>
        /// Jumps the script to the given scene index and sets it playing. It needs a movie to have
        /// been assigned, because MyMovieScript is created by the Movie setter.
        /// </summary>
        public void SetScene(int Index)
        {
            MyMovieScript.GotoSceneIndex(Index);
            MyMovieScript.Play();
        }

        /// <summary>
        /// Reports the ScriptMovie's playing flag, which Stop and Pause clear. This is separate
        /// from whether the TStart loop is running.
        /// </summary>
        public bool IsPlaying
        {
            get { return MyMovieScript.Playing; }
        }

        /// <summary>
        /// Freeze is counted so freezes can nest. Evaluate.StartFreeze runs only when the count
        /// goes from 0 to 1, and EndFreeze only when it goes from 1 to 0. Example: true, true,
        /// false, false calls StartFreeze on the first set and EndFreeze on the last.
        /// </summary>
        public bool Freeze
        {
            get { return MyFreeze != 0; }
            set
            {
                if (value)
                {
                    if (MyFreeze == 0)
                    {
                        Evaluate.StartFreeze();
                    }

                    MyFreeze++;
                }
                else
                {
                    if (MyFreeze == 1)
                    {
                        Evaluate.EndFreeze();
                    }

                    MyFreeze--;
                }
            }
        }

        /// <summary>
        /// Drops the hovered sprite when the scene changes, so the next mouse move hit-tests
        /// afresh. The sprite that was hovered gets no OnOut script from OnMouseMove.
        /// </summary>
        void MyMovieScript_OnSceneChanged(int Value)
        {
            CurrentOver = null;
        }

        //==============================================
        //Added Events
        //==============================================
        #region OnPlayingChangedEvent
        public event VBoolean OnPlayingChanged;
        /// <summary>
        /// Forwards the script's scroll notification unchanged to OnScroll subscribers.
        /// </summary>
        void MyMovieScript_OnScroll(bool Value, int Value2, int Value3)
        {
            if (OnScroll != null)
            {
                OnScroll(Value, Value2, Value3);
            }
        }
        #endregion
        #region OnPositionChangedEvent
        public event VIntInt OnPositionChanged;

        /// <summary>
        /// Forwards the script's playing state to OnPlayingChanged subscribers. ExitLoop raises the
        /// same event when the loop starts or stops.
        /// </summary>
        void MyMovieScript_OnPlayingChanged(bool Value)
        {
            if (OnPlayingChanged != null)
            {
                OnPlayingChanged(Value);
            }
        }


        #endregion
        #region OnAddDebugEvent
        public event VString OnAddDebug;
        public event VStringStringDic OnOpenWebPage;
        public event VBooleanIntInt OnScroll;
        #endregion

        /// <summary>
        /// Runs the callback of a finished XML request. The value is cast to ScriptXML and its
        /// Function is run with the XML, wrapped as a ForeignObject, as the only argument. When
        /// there is no function, an error is added to the script instead.
        /// </summary>
        void MyMovieScript_OnXMLComplete(object Value)
        {
            Console.WriteLine(Value);
            ScriptXML XML = (ScriptXML)Value;

            if (XML.Function == null)
            {
                MyMovieScript.AddError(@"~ErrorXMLFunctionNotFound");
            }
            else
            {
                MyEngine.RunFunction(XML.Function,
                    null,
                    new ScriptObject[] {
                        new ForeignObject(XML, MyEngine)
                    });
            }
        }


        /// <summary>
        /// Forwards a page-open request, with its two strings and dictionary, to OnOpenWebPage
        /// subscribers.
        /// </summary>
        void MyMovieScript_OnOpenWebPage(string Value1, string Value2, Dictionary<string, string> Dic)
        {
            if (OnOpenWebPage != null)
            {
                OnOpenWebPage(Value1, Value2, Dic);
            }

        }

        /// <summary>
        /// Runs a snippet with no arguments; this overload is also the handler for the script's
        /// OnRunScript event. It does nothing without an engine or with empty text. The first call
        /// for an id compiles the text and caches the function under that id; later calls reuse the
        /// cached function and ignore the text they pass.
        /// </summary>
        private void RunScript(string TempId, string ScriptText)
        {
            if (MyEngine != null && !string.IsNullOrEmpty(ScriptText))
            {
                FunctionObject FO = null;
                if (MyFunctions.ContainsKey(TempId))
                {
                    FO = MyFunctions[TempId];
                }
                else
                {
                    // Builds the function name from the id. Before the first underscore only
                    // letters and digits are kept; from the underscore on, every character is
                    // kept. Example: "My Button_OnClick" becomes "MyButton_OnClick".
                    HCStringBuilder SB = new HCStringBuilder();
                    bool Id = false;
                    foreach (char C in TempId)
                    {
                        if (C == '_')
                        {
                            Id = true;
                        }

                        if (Id || char.IsLetterOrDigit(C))
                        {
                            SB.Append(C);
                        }
                    }

                    // A null result is cached as well, so a snippet that fails to compile is not
                    // retried until MyFunctions is cleared.
                    FO = MyEngine.AddFunction(ScriptText, SB.ToString(), 1);
                    MyFunctions.Add(TempId, FO);
                }

                if (FO != null && MyEngine != null)
                {
                    MyEngine.RunFunction(FO, null, null);
                }
            }
        }

        /// <summary>
        /// Keyboard variant: the key code is passed as arguments[0].
        /// </summary>
        private void RunScript(string TempId,
            string ScriptText,
            int KeyValue)
        {
            if (MyEngine != null && !string.IsNullOrEmpty(ScriptText))
            {
                // The prepended line makes the first argument readable as Key inside the snippet;
                // RunFunction below supplies it as a NumberObject.
                ScriptText = @"var Key=arguments[0];
" + ScriptText;

                FunctionObject FO = null;
                if (MyFunctions.ContainsKey(TempId))
                {
                    FO = MyFunctions[TempId];
                }
                else
                {
                    HCStringBuilder SB = new HCStringBuilder();
                    bool Id = false;
                    foreach (char C in TempId)
                    {
                        if (C == '_')
                        {
                            Id = true;
                        }

                        if (Id || char.IsLetterOrDigit(C))
                        {
                            SB.Append(C);
                        }
                    }

                    FO = MyEngine.AddFunction(ScriptText, SB.ToString(), 1);
                    MyFunctions.Add(TempId, FO);
                }

                if (FO != null && MyEngine != null)
                {
                    MyEngine.RunFunction(FO, null,
                        new ScriptObject[] {
                            new NumberObject(KeyValue, MyEngine)
                        });
                }
            }
        }

        /// <summary>
        /// Mouse variant: converts a control-space point into movie coordinates and passes X, Y and
        /// a button number as the three arguments.
        /// </summary>
        private void RunScript(string TempId,
            string ScriptText,
            double XValue,
            double YValue,
            MouseButtons MouseButton)
        {
            if (MyEngine != null && !string.IsNullOrEmpty(ScriptText))
            {
                int CanvasX = 0;
                int CanvasY = 0;
                double CanvasZoomX = 0;
                double CanvasZoomY = 0;
                // GetZoom fills in the offset and scale at which the movie is drawn within the
                // control's full rectangle, the same rectangle OnRender draws into.
                MyMovie.GetZoom(
                    new HCRectangle(0, 0, Size.Width, Size.Height), false,
                    ref CanvasX, ref CanvasY, ref CanvasZoomX, ref CanvasZoomY);

                // Undoes that offset and scale. Example: CanvasX 50 and CanvasZoomX 2 turn a
                // control X of 250 into (250 - 50) / 2 = 100 in movie units.
                XValue = (XValue - CanvasX) / CanvasZoomX;
                YValue = (YValue - CanvasY) / CanvasZoomY;

                ScriptText = @"var X=arguments[0],Y=arguments[1],MouseButton=arguments[2];
" + ScriptText;

                FunctionObject FO = null;
                if (MyFunctions.ContainsKey(TempId))
                {
                    FO = MyFunctions[TempId];
                }
                else
                {
                    HCStringBuilder SB = new HCStringBuilder();
                    bool Id = false;
                    foreach (char C in TempId)
                    {
                        if (C == '_')
                        {
                            Id = true;
                        }

                        if (Id || char.IsLetterOrDigit(C))
                        {
                            SB.Append(C);
                        }
                    }

                    FO = MyEngine.AddFunction(ScriptText, SB.ToString(), 1);
                    MyFunctions.Add(TempId, FO);
                }

                if (FO != null && MyEngine != null)
                {
                    // The middle button is reported as 2; left, right and any other button are all
                    // reported as 1.
                    int Button = 1;
                    if (MouseButton == MouseButtons.Middle)
                    {
                        Button = 2;
                    }

                    MyEngine.RunFunction(FO, null,
                        new ScriptObject[] {
                            new NumberObject(XValue, MyEngine),
                            new NumberObject(YValue, MyEngine),
                            new NumberObject(Button, MyEngine)
                        });
                }
            }
        }

        /// <summary>
        /// Image variant, used for image grids and viewers: passes an index and an image name,
        /// exposed to the snippet as Index and Image.
        /// </summary>
        private void RunScript(string TempId,
            string ScriptText,
            int IndexValue,
            string ImageValue)
        {
            if (MyEngine != null && !string.IsNullOrEmpty(ScriptText))
            {
                ScriptText = @"var Index=arguments[0],Image=arguments[1];
" + ScriptText;

                FunctionObject FO = null;
                if (MyFunctions.ContainsKey(TempId))
                {
                    FO = MyFunctions[TempId];
                }
                else
                {
                    HCStringBuilder SB = new HCStringBuilder();
                    bool Id = false;
                    foreach (char C in TempId)
                    {
                        if (C == '_')
                        {
                            Id = true;
                        }

                        if (Id || char.IsLetterOrDigit(C))
                        {
                            SB.Append(C);
                        }
                    }

                    FO = MyEngine.AddFunction(ScriptText, SB.ToString(), 1);
                    MyFunctions.Add(TempId, FO);
                }

                if (FO != null && MyEngine != null)
                {
                    MyEngine.RunFunction(FO, null,
                        new ScriptObject[] {
                            new NumberObject(IndexValue, MyEngine),
                            new StringObject(ImageValue, MyEngine)
                        });
                }
            }
        }

        /// <summary>
        /// Forwards a debug line from the script to OnAddDebug subscribers.
        /// </summary>
        void MyMovieScript_OnAddDebug(string Value1)
        {
            if (OnAddDebug != null)
            {
                OnAddDebug(Value1);
            }
        }



        /// <summary>
        /// Engine errors are collected in the ScriptMovie, where DrawError picks up the latest one.
        /// </summary>
        void MyEngine_ScriptError(object Sender, LordaNo.Scripting.Objects.Errors.ScriptErrorEventArgs Error)
        {
            MyMovieScript.AddError(Error.Message);
        }

        /// <summary>
        /// Engine prompt callback. The message and default go into shared fields, and TSPrompt runs
        /// on the control's thread. The method then returns whatever TSPrompt left in MyAlertValue:
        /// the entered text, or null when cancelled. That return relies on Invoke having finished
        /// TSPrompt first.
        /// </summary>
        string MyEngine_ScriptPrompt(string Message, string DefaultValue)
        {
            MyAlertMessage = Message;
            MyAlertValue = DefaultValue;

            if (InvokeRequired)
            {
                Invoke(new VEmpty(TSPrompt));
            }
            else
            {
                TSPrompt();
            }

            return MyAlertValue;
        }


        /// <summary>
        /// Engine confirm callback, using the same handoff as the prompt. It returns MyAlertResult
        /// as set by TSConfirm, which is true only when Yes was chosen.
        /// </summary>
        bool MyEngine_ScriptConfirm(string Message)
        {
            MyAlertMessage = Message;

            if (InvokeRequired)
            {
                Invoke(new VEmpty(TSConfirm));
            }
            else
            {
                TSConfirm();
            }

            return MyAlertResult;
        }

        /// <summary>
        /// Engine alert callback; shows the message through TSAlert on the control's thread and
        /// returns nothing.
        /// </summary>
        void MyEngine_ScriptAlert(string Message)
        {
            MyAlertMessage = Message;

            if (InvokeRequired)
            {
                Invoke(new VEmpty(TSAlert));
            }
            else
            {
                TSAlert();
            }
        }

        /// <summary>
        /// Shows an OK box. Playback is frozen around the modal box, and pending events are
        /// processed before it opens. The caption is the movie title when one is set, otherwise the
        /// form's text.
        /// </summary>
        private void TSAlert()
        {
            Freeze = true;

            PeldeLia.SystemInformation.DoEvents();

            string T = FindForm().Text;
            if (!string.IsNullOrEmpty(MyMovie.Title))
            {
                T = MyMovie.Title;
            }

            PeldeLia.MessageForm.Show(FindForm(), MyAlertMessage, T,
                @"Info", MessageBoxButtons.OK);

            Freeze = false;
        }

        /// <summary>
        /// Yes/No box with the same freeze and caption rules as TSAlert; stores whether Yes was
        /// picked.
        /// </summary>
        private void TSConfirm()
        {
            Freeze = true;
            PeldeLia.SystemInformation.DoEvents();

            string T = FindForm().Text;
            if (!string.IsNullOrEmpty(MyMovie.Title))
            {
                T = MyMovie.Title;
            }

            DialogResult R = PeldeLia.MessageForm.Show(FindForm(), MyAlertMessage, T,
                @"Info", MessageBoxButtons.YesNo);

            MyAlertResult = R == DialogResult.Yes;

            Freeze = false;
        }

        private void TSPrompt()
        {
            Freeze = true;
            PeldeLia.SystemInformation.DoEvents();

            string T = FindForm().Text;
            if (!string.IsNullOrEmpty(MyMovie.Title))
            {
                T = MyMovie.Title;
            }

            // The default value reaches the dialog through the static MessageForm.PromptValue, and
            // the entered text is read back from it after OK.
            MessageForm.PromptValue = MyAlertValue;

            DialogResult R = PeldeLia.MessageForm.Show(FindForm(), MyAlertMessage, T,
                @"Info", MessageBoxButtons.OKCancelText);

            MyAlertResult = R == DialogResult.OK;

            if (MyAlertResult)
            {
                MyAlertValue = MessageForm.PromptValue;
            }
            else
            {
                MyAlertValue = null;
            }

            Freeze = false;
        }



        /// <summary>
        /// Forwards the script's position changes (two ints) to OnPositionChanged. The Movie setter
        /// also raises this event, with 0 and the scene's last time.
        /// </summary>
        void MyScript_OnPositionChanged(int Value1, int Value2)
        {
            if (OnPositionChanged != null)
            {
                OnPositionChanged(Value1, Value2);
            }
        }



        //==============================================
        //Methods
        //==============================================
        #region AddAnimatedItems
        private void AddTimelineAnimatedItems(Timeline MyTL)
        {
            // Adds the distinct animated items used inside one timeline's own scenes, resetting
            // each. The in-use set is local to this call, so it only removes repeats within this
            // timeline. It does not call itself for timelines found inside, and it adds no sprite
            // states.
            ISceneHolder SH = MyTL.TimelineData;
            if (SH != null)
            {
                Sprite S;
                ILibraryItem LI;
                Dictionary<ILibraryItem, bool> LIInUse = new Dictionary<ILibraryItem, bool>();

                for (int i = 0; i < SH.SceneCount; i++)
                {
                    for (int j = 0; j < SH[i].LayerCount; j++)
                    {
                        for (int k = 0; k < SH[i][j].Count; k++)
                        {
                            S = SH[i][j][k];


                            if (SH.Library.Contains(S.ItemName))
                            {
                                LI = SH.Library[S.ItemName];
                                if (!LIInUse.ContainsKey(LI))
                                {
                                    if (LI is IAnimatedObject)
                                    {
                                        MyAnimatedItems.Add((IAnimatedObject)LI);
                                        ((IAnimatedObject)LI).Reset();

                                        LIInUse.Add(LI, true);

                                        Console.WriteLine(@"Add " + LI);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds MyAnimatedItems from scratch. The first pass walks every sprite of every scene
        /// and layer and adds each animated library item once, however many sprites use it. It
        /// resets each item and, for a timeline, also collects the items inside it. The second pass
        /// registers every sprite that uses an animated item as a state of that item, so an item
        /// shown by three sprites gets three AddState calls.
        /// </summary>
        private void AddAnimatedItems()
        {
            MyAnimatedItems.Clear();
            if (MyMovie != null)
            {
                Sprite S;
                ILibraryItem LI;
                Dictionary<ILibraryItem, bool> LIInUse = new Dictionary<ILibraryItem, bool>();

                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    for (int j = 0; j < MyMovie[i].LayerCount; j++)
                    {
                        for (int k = 0; k < MyMovie[i][j].Count; k++)
                        {
                            S = MyMovie[i][j][k];

                            if (MyMovie.Library.Contains(S.ItemName))
                            {
                                LI = MyMovie.Library[S.ItemName];

                                if (!LIInUse.ContainsKey(LI))
                                {
                                    if (LI is IAnimatedObject)
                                    {
                                        MyAnimatedItems.Add((IAnimatedObject)LI);
                                        ((IAnimatedObject)LI).Reset();

                                        LIInUse.Add(LI, true);

                                        if (LI.Type == LibraryItemTypes.Timeline)
                                        {
                                            AddTimelineAnimatedItems((Timeline)LI);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                // This pass starts only after the first pass has reset every item, so within this
                // method no Reset follows an AddState.
                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    for (int j = 0; j < MyMovie[i].LayerCount; j++)
                    {
                        for (int k = 0; k < MyMovie[i][j].Count; k++)
                        {
                            S = MyMovie[i][j][k];

                            if (MyMovie.Library.Contains(S.ItemName))
                            {
                                LI = MyMovie.Library[S.ItemName];

                                if (LI is IAnimatedObject)
                                {
                                    ((IAnimatedObject)LI).AddState(S);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region UpdateAnimatedObjects
        /// <summary>
        /// Advances every animated item by the tick's frame change at the script's current speed.
        /// TStart calls this every tick, whether or not the movie is playing.
        /// </summary>
        private void UpdateAnimatedObjects(double TimeChange)
        {
            for (int i = 0; i < MyAnimatedItems.Count; i++)
            {
                MyAnimatedItems[i].Update(TimeChange, MyMovieScript.Speed);
            }
        }
        #endregion
        #region UnToggle
        /// <summary>
        /// Clears the toggle and pressed flags of every sprite in every scene, releasing all toggle
        /// buttons at once.
        /// </summary>
        public void UnToggle()
        {
            if (MyMovie != null)
            {
                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    for (int j = 0; j < MyMovie[i].LayerCount; j++)
                    {
                        for (int k = 0; k < MyMovie[i][j].Count; k++)
                        {
                            MyMovie[i][j][k].Toggle = false;
                            MyMovie[i][j][k].Pressed = false;
                        }
                    }
                }
            }
        }
        #endregion
        #region AddControlItems
        /// <summary>
        /// Recreates child controls for the current movie after ClearControlItems has removed the
        /// old ones and stopped the engine. A sprite is passed to CreateObject only if its item
        /// name is in the library, InUse reports it, and its Count is above zero. Within each
        /// layer, sprites are visited from last to first, so controls are created in that order.
        /// </summary>
        private void AddControlItems()
        {
            ClearControlItems();
            if (MyMovie != null)
            {
                Sprite S;
                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    for (int j = 0; j < MyMovie[i].LayerCount; j++)
                    {
                        for (int k = MyMovie[i][j].Count - 1; k >= 0; k--)
                        {
                            S = MyMovie[i][j][k];

                            if (!string.IsNullOrEmpty(S.ItemName) && MyMovie.Library.Contains(S.ItemName) && MyMovie.InUse(S.ItemName, true) && S.Count > 0)
                            {
                                // A sprite gets a fresh ItemState only when it does not follow a
                                // timeline and has a script id not yet registered. CreateObject
                                // registers the id, so a later sprite with the same id gets a null
                                // state and is not registered again.
                                if (!S.UseTimeline)
                                {
                                    if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                                    {
                                        S.State = new ItemState(S, i);
                                    }
                                    else
                                    {
                                        S.State = null;
                                    }
                                }
                                else
                                {
                                    S.State = null;
                                }

                                CreateObject(S, i);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region DeleteObject
        /// <summary>
        /// Handler for the script's OnRemoveSprite. Removes the object registered under the
        /// sprite's id from the child controls if it is a BaseControl, drops its state, and
        /// unregisters both the id and the sprite's entry in MyControlItems.
        /// </summary>
        private void DeleteObject(Sprite S, int Scene)
        {
            object BO = MyMovieScript.GetScriptId(S.ScriptId);
            if (BO is BaseControl)
            {
                RemoveControl((BaseControl)BO);
            }

            ILibraryItem LI = MyMovie.Library[S.ItemName];
            if (S.State != null)
            {
                MyMovieScript.RemoveState(S.ScriptId);
            }

            if (S.ScriptId != null && MyMovieScript.ContainsScriptId(S.ScriptId))
            {
                MyMovieScript.RemoveScriptId(S);
                MyControlItems.Remove(S);
            }
        }
        #endregion
        #region RemoveControl
        /// <summary>
        /// Takes a control off this control and detaches the handlers CreateObject attached for its
        /// type. Keep the two lists in step, or handlers stay attached to removed viewers. YouTube,
        /// Vimeo, page and hidden-input viewers have no handlers, so for them only the removal
        /// applies.
        /// </summary>
        private void RemoveControl(IControl D)
        {
            if (D is BaseControl)
            {
                base.Controls.Remove((BaseControl)D);
            }
            else if (D is HCControl)
            {
                base.Controls.Remove((HCControl)D);
            }

            if (D is LordaNo.Animation.ImageViewer)
            {
                LordaNo.Animation.ImageViewer V = (LordaNo.Animation.ImageViewer)D;
                V.OnIndexChanged -= new VObjectString(IV_OnIndexChanged);
            }
            else if (D is InputTextViewer)
            {
                InputTextViewer I = (InputTextViewer)D;

                I.OnFocus -= new VObject(ITViewer_OnFocus);
                I.OnBlur -= new VObject(ITViewer_OnBlur);
                I.OnKeyPressed -= new VObjectInt(ITViewer_OnKeyPressed);
            }
            else if (D is ImageGridViewer)
            {
                ImageGridViewer I = (ImageGridViewer)D;
                I.OnClick -= new VObjectInt(IGViewer_OnClick);
            }
            else if (D is InputSelectViewer)
            {
                InputSelectViewer I = (InputSelectViewer)D;

                I.OnFocus -= new VObject(ISViewer_OnFocus);
                I.OnBlur -= new VObject(ISViewer_OnBlur);
                I.OnKeyPressed -= new VObjectInt(ISViewer_OnKeyPressed);
            }
            else if (D is InputCheckboxViewer)
            {
                InputCheckboxViewer I = (InputCheckboxViewer)D;

                I.OnFocus -= new VObject(ICViewer_OnFocus);
                I.OnBlur -= new VObject(ICViewer_OnBlur);
                I.OnChange -= new VObject(ICViewer_OnChange);
                I.OnKeyPressed -= new VObjectInt(ICViewer_OnKeyPressed);
            }
            else if (D is VideoViewer)
            {
                VideoViewer I = (VideoViewer)D;

                I.OnError -= new VObjectString(VPlayer_OnError);
                I.OnEnding -= new VObject(VPlayer_OnEnding);
            }
        }
        #endregion
        #region CreateObject
        /// <summary>
        /// Handler for OnAddSprite and the worker of AddControlItems; builds whatever the sprite's
        /// library item needs. Directly drawn items (image viewers, toggle buttons, non-scrolling
        /// text, any other type) are only registered with the script under the sprite's id. Items
        /// that need a live control get a new viewer: it is given the id, registered, wired to
        /// handlers, added hidden to the child controls and recorded in MyControlItems. An id that
        /// is already registered is never replaced.
        /// </summary>
        private void CreateObject(Sprite S, int Scene)
        {
            YouTubePlayer Y = null;
            YouTube YTL;
            VimeoPlayer VP = null;
            Vimeo V;
            PageViewer P = null;
            global::LordaNo.Animation.TextBox TB;
            TextBoxViewer TRTBox;
            ImageGridViewer IGridViewer = null;
            InputTextViewer ITextViewer = null;
            InputCheckboxViewer ICViewer = null;
            InputHiddenViewer IHViewer = null;
            InputSelectViewer ISViewer = null;
            VideoViewer VPlayer = null;
            Video VTL;
            Page PTL;

            ILibraryItem LI = MyMovie.Library[S.ItemName];

            // GIF timing restarts from the moment the sprite is created.
            if (LI.Type == LibraryItemTypes.GIF)
            {
                ((GIFItem)LI).StartTime = DateTime.Now;
            }

            // States are registered under the sprite's id; the Movie setter later exposes every
            // registered state to the engine as a named object.
            if (S.State != null)
            {
                MyMovieScript.AddState(S.ScriptId, S.State);
            }

            if (LI.Type == LibraryItemTypes.ImageViewer)
            {
                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, LI);
                }

                LordaNo.Animation.ImageViewer I = (LordaNo.Animation.ImageViewer)LI;
                // The handler is removed before it is added because the ImageViewer is a shared
                // library item. Several sprites showing it would otherwise attach the same handler
                // several times, and OnChange would run once per sprite.
                if (!string.IsNullOrEmpty(I.OnChange))
                {
                    I.OnIndexChanged -= new VObjectString(IV_OnIndexChanged);
                    I.OnIndexChanged += new VObjectString(IV_OnIndexChanged);
                }
            }
            else if (LI.Type == LibraryItemTypes.ToggleButton)
            {
                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, S);
                }
            }
            else if (LI.Type == LibraryItemTypes.TextBox)
            {
                TB = (global::LordaNo.Animation.TextBox)LI;

                // Only scrolling text boxes get a TextBoxViewer control; other text boxes are
                // registered as the library item itself.
                if (TB.Scroll)
                {
                    TRTBox = new TextBoxViewer(TB.Content, TB.Scroll, true, TB.AllowWrap);
                    TRTBox.ScriptId = S.ScriptId;

                    if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                    {
                        MyMovieScript.AddScriptId(S, TRTBox);
                    }

                    TRTBox.WebFont = ((global::LordaNo.Animation.TextBox)LI).Font;
                    TRTBox.ForeColor = ((global::LordaNo.Animation.TextBox)LI).Color;

                    base.Controls.Add(TRTBox);
                    // New controls start hidden; MyControlItems is passed to MyMovie.Render on
                    // each paint.
                    TRTBox.Visible = false;

                    MyControlItems.Add(S, TRTBox);
                }
                else
                {
                    if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                    {
                        MyMovieScript.AddScriptId(S, LI);
                    }
                }
            }
            else if (LI.Type == LibraryItemTypes.InputText || LI.Type == LibraryItemTypes.InputMultilineText || LI.Type == LibraryItemTypes.InputPassword)
            {
                InputText IText = (InputText)LI;

                ITextViewer = new InputTextViewer(IText);
                ITextViewer.ScriptId = S.ScriptId;

                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, ITextViewer);
                }

                ITextViewer.OnFocus += new VObject(ITViewer_OnFocus);
                ITextViewer.OnBlur += new VObject(ITViewer_OnBlur);
                ITextViewer.OnKeyPressed += new VObjectInt(ITViewer_OnKeyPressed);

                base.Controls.Add(ITextViewer);
                ITextViewer.Visible = false;

                MyControlItems.Add(S, ITextViewer);
            }
            else if (LI.Type == LibraryItemTypes.ImageGrid)
            {
                LordaNo.Animation.ImageGrid IG = (LordaNo.Animation.ImageGrid)LI;

                IGridViewer = new ImageGridViewer(IG, MyMovie.Library);
                IGridViewer.ScriptId = S.ScriptId;

                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, IGridViewer);
                }

                IGridViewer.OnClick += new VObjectInt(IGViewer_OnClick);

                base.Controls.Add(IGridViewer);
                IGridViewer.Visible = false;

                MyControlItems.Add(S, IGridViewer);
            }
            else if (LI.Type == LibraryItemTypes.InputSelect)
            {
                InputSelect IS = (InputSelect)LI;

                ISViewer = new InputSelectViewer(IS);
                ISViewer.ScriptId = S.ScriptId;

                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, ISViewer);
                }

                ISViewer.OnFocus += new VObject(ISViewer_OnFocus);
                ISViewer.OnBlur += new VObject(ISViewer_OnBlur);
                ISViewer.OnKeyPressed += new VObjectInt(ISViewer_OnKeyPressed);

                base.Controls.Add(ISViewer);
                ISViewer.Visible = false;

                MyControlItems.Add(S, ISViewer);
            }
            else if (LI.Type == LibraryItemTypes.InputCheckbox || LI.Type == LibraryItemTypes.InputOption)
            {
                InputCheckbox IC = (InputCheckbox)LI;

                // Checkbox and option viewers are also given the index of the scene the sprite
                // belongs to.
                ICViewer = new InputCheckboxViewer(IC, Scene);
                ICViewer.ScriptId = S.ScriptId;

                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, ICViewer);
                }

                // Option buttons with a group name are registered as a group, which
                // ICViewer_OnChange later updates through SetOption.
                if (IC.Option && !string.IsNullOrEmpty(IC.OptionGroup))
                {
                    MyMovieScript.AddGroupId(ICViewer);
                }

                ICViewer.OnFocus += new VObject(ICViewer_OnFocus);
                ICViewer.OnBlur += new VObject(ICViewer_OnBlur);
                ICViewer.OnChange += new VObject(ICViewer_OnChange);
                ICViewer.OnKeyPressed += new VObjectInt(ICViewer_OnKeyPressed);

                base.Controls.Add(ICViewer);
                ICViewer.Visible = false;

                MyControlItems.Add(S, ICViewer);

            }
            else if (LI.Type == LibraryItemTypes.InputHidden)
            {
                InputHidden IH = (InputHidden)LI;

                IHViewer = new InputHiddenViewer(IH);
                IHViewer.ScriptId = S.ScriptId;


                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, IHViewer);
                }

                // The hidden input gets no handlers and is not added as a child control; it is
                // only registered and tracked.
                MyControlItems.Add(S, IHViewer);
            }

            else if (LI.Type == LibraryItemTypes.YouTube)
            {
                YTL = (YouTube)LI;

                Y = new YouTubePlayer();
                // YouTube, video, Vimeo and page viewers all start with fixed bounds of 10, 10,
                // 200, 200.
                Y.Bounds = new HCRectangle(10, 10, 200, 200);
                Y.ScriptId = S.ScriptId;
                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, Y);
                }

                if (!string.IsNullOrEmpty(YTL.VideoId))
                {
                    Y.Open(YTL.VideoId, YTL.Loop, YTL.AutoPlay, YTL.ShowControls);
                }

                base.Controls.Add(Y);
                Y.Visible = false;

                MyControlItems.Add(S, Y);
            }
            else if (LI.Type == LibraryItemTypes.Video)
            {
                VTL = (Video)LI;

                VPlayer = new VideoViewer();
                VPlayer.Bounds = new HCRectangle(10, 10, 200, 200);
                VPlayer.ScriptId = S.ScriptId;
                VPlayer.VideoItem = VTL;
                VPlayer.OnError += new VObjectString(VPlayer_OnError);
                VPlayer.OnEnding += new VObject(VPlayer_OnEnding);

                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, VPlayer);
                }

                VPlayer.PreviewImageScale = VTL.PreviewImageScale;

                // A preview image is used only when the named library item is a BitmapItem; its
                // Value is cast to an image.
                if (!string.IsNullOrEmpty(VTL.PreviewImage) && MyMovie.Library[VTL.PreviewImage] is BitmapItem)
                {
                    VPlayer.PreviewImage = (HCImage)MyMovie.Library[VTL.PreviewImage].Value;
                }

                if (!string.IsNullOrEmpty(VTL.MP4Url))
                {
                    VPlayer.Open(VTL.MP4Url, VTL.Loop, VTL.AutoPlay, VTL.ShowControls);
                }

                base.Controls.Add(VPlayer);
                VPlayer.Visible = false;

                MyControlItems.Add(S, VPlayer);
            }
            else if (LI.Type == LibraryItemTypes.Vimeo)
            {
                V = (Vimeo)LI;

                VP = new VimeoPlayer();
                VP.Bounds = new HCRectangle(10, 10, 200, 200);
                VP.ScriptId = S.ScriptId;
                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, VP);
                }

                if (!string.IsNullOrEmpty(V.VideoId))
                {
                    VP.Open(V.VideoId, V.Loop, V.AutoPlay);
                }

                base.Controls.Add(VP);
                VP.Visible = false;

                MyControlItems.Add(S, VP);
            }
            else if (LI.Type == LibraryItemTypes.Page)
            {
                PTL = (Page)LI;

                P = new PageViewer(MyMovie.Filename);
                P.Bounds = new HCRectangle(10, 10, 200, 200);
                P.ScriptId = S.ScriptId;
                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, P);
                }

                P.ShowScrollbars = PTL.ShowScrollbars;
                if (!string.IsNullOrEmpty(PTL.Url))
                {
                    P.Open(PTL.Url, PTL.ShowScrollbars);
                }

                base.Controls.Add(P);
                P.Visible = false;

                MyControlItems.Add(S, P);
            }
            else
            {
                // Any other item type is registered as the library item itself.
                if (S.ScriptId != null && !MyMovieScript.ContainsScriptId(S.ScriptId))
                {
                    MyMovieScript.AddScriptId(S, LI);
                }
            }
        }

        /// <summary>
        /// Video errors go to the script error list and, when anyone is listening, to the debug
        /// output with a localized "Error" prefix.
        /// </summary>
        void VPlayer_OnError(object Value1, string Value2)
        {
            MyMovieScript.AddError(Value2);

            if (OnAddDebug != null)
            {
                OnAddDebug(Lang.Get(@"Error") + @": " + Value2);
            }
        }

        /// <summary>
        /// When a video ends, runs its OnEnd snippet, cached under the library name plus "_OnEnd".
        /// </summary>
        void VPlayer_OnEnding(object Value1)
        {
            VideoViewer VT = (VideoViewer)Value1;

            Video VTL = VT.VideoItem;
            if (!string.IsNullOrEmpty(VTL.OnEnd))
            {
                RunScript(MyMovie.Library.GetName(VTL) + @"_OnEnd", VTL.OnEnd);
            }
        }


        /// <summary>
        /// Passes the clicked cell to OnClick as a one-based index with that image's name; a
        /// zero-based index of 0 reaches the script as 1.
        /// </summary>
        void IGViewer_OnClick(object Value1, int Value2)
        {
            ImageGridViewer IG = (ImageGridViewer)Value1;
            if (!string.IsNullOrEmpty(IG.Grid.OnClick))
            {
                RunScript(MyMovie.Library.GetName(IG.Grid) + @"_OnClick", IG.Grid.OnClick, Value2 + 1, IG.ImageList[Value2].Name);
            }
        }

        /// <summary>
        /// Runs OnChange with the one-based current image of the given sprite id and that image's
        /// name. When the current index is past the end of the image list, the script gets 0 and a
        /// null name.
        /// </summary>
        void IV_OnIndexChanged(object Sender, string ScriptId)
        {
            LordaNo.Animation.ImageViewer IV = (LordaNo.Animation.ImageViewer)Sender;
            if (!string.IsNullOrEmpty(IV.OnChange))
            {
                ImageViewerState IVS = IV.GetIdDetails(ScriptId);
                if (IVS.CurrentImage < IV.ImageList.Count)
                {
                    RunScript(MyMovie.Library.GetName(IV) + @"_OnChange", IV.OnChange, IVS.CurrentImage + 1, IV.ImageList[IVS.CurrentImage].Name);
                }
                else
                {
                    RunScript(MyMovie.Library.GetName(IV) + @"_OnChange", IV.OnChange, 0, null);
                }
            }
        }

        /// <summary>
        /// Each input handler checks the sender's type, then runs the input's snippet cached under
        /// its library name plus the event name, so all sprites of one input share one compiled
        /// function.
        /// </summary>
        void ITViewer_OnBlur(object Value)
        {
            if (Value is InputTextViewer)
            {
                InputTextViewer T = (InputTextViewer)Value;
                InputText I = T.InputText;

                if (!string.IsNullOrEmpty(I.OnBlur))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnBlur", I.OnBlur);
                }
            }
        }

        void ITViewer_OnKeyPressed(object Value, int Key)
        {
            if (Value is InputTextViewer)
            {
                InputTextViewer T = (InputTextViewer)Value;
                InputText I = T.InputText;

                if (!string.IsNullOrEmpty(I.OnKeyPress))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnKeyPress", I.OnKeyPress, Key);
                }
            }
        }

        void ITViewer_OnFocus(object Value)
        {
            if (Value is InputTextViewer)
            {
                InputTextViewer T = (InputTextViewer)Value;
                InputText I = T.InputText;

                if (!string.IsNullOrEmpty(I.OnFocus))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnFocus", I.OnFocus);
                }
            }
        }

        void ISViewer_OnBlur(object Value)
        {
            if (Value is InputSelectViewer)
            {
                InputSelectViewer T = (InputSelectViewer)Value;
                InputSelect I = T.InputSelect;

                if (!string.IsNullOrEmpty(I.OnBlur))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnBlur", I.OnBlur);
                }
            }
        }

        void ISViewer_OnKeyPressed(object Value, int Key)
        {
            if (Value is InputSelectViewer)
            {
                InputSelectViewer T = (InputSelectViewer)Value;
                InputSelect I = T.InputSelect;

                if (!string.IsNullOrEmpty(I.OnKeyPress))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnKeyPress", I.OnKeyPress, Key);
                }
            }
        }

        void ISViewer_OnFocus(object Value)
        {
            if (Value is InputSelectViewer)
            {
                InputSelectViewer T = (InputSelectViewer)Value;
                InputSelect I = T.InputSelect;

                if (!string.IsNullOrEmpty(I.OnFocus))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnFocus", I.OnFocus);
                }
            }
        }

        void ICViewer_OnBlur(object Value)
        {
            if (Value is InputCheckboxViewer)
            {
                InputCheckboxViewer T = (InputCheckboxViewer)Value;
                InputCheckbox I = T.InputCheckbox;

                if (!string.IsNullOrEmpty(I.OnBlur))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnBlur", I.OnBlur);
                }
            }
        }

        /// <summary>
        /// For option buttons in a group, SetOption is called before OnChange runs.
        /// </summary>
        void ICViewer_OnChange(object Value)
        {
            if (Value is InputCheckboxViewer)
            {
                InputCheckboxViewer T = (InputCheckboxViewer)Value;

                if (T.Option && !string.IsNullOrEmpty(T.OptionGroup) && MyMovieScript != null)
                {
                    MyMovieScript.SetOption(T);
                }

                InputCheckbox I = T.InputCheckbox;

                if (!string.IsNullOrEmpty(I.OnChange))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnChange", I.OnChange);
                }
            }
        }

        void ICViewer_OnKeyPressed(object Value, int Key)
        {
            if (Value is InputCheckboxViewer)
            {
                InputCheckboxViewer T = (InputCheckboxViewer)Value;
                InputCheckbox I = T.InputCheckbox;

                if (!string.IsNullOrEmpty(I.OnKeyPress))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnKeyPress", I.OnKeyPress, Key);
                }
            }
        }

        void ICViewer_OnFocus(object Value)
        {
            if (Value is InputCheckboxViewer)
            {
                InputCheckboxViewer T = (InputCheckboxViewer)Value;
                InputCheckbox I = T.InputCheckbox;

                if (!string.IsNullOrEmpty(I.OnFocus))
                {
                    RunScript(MyMovie.Library.GetName(I) + @"_OnFocus", I.OnFocus);
                }
            }
        }
        #endregion
        #region ClearControlItems
        /// <summary>
        /// Tears down everything the Movie setter built, in this order: child controls, cached
        /// functions, tracked viewers (handlers removed, then disposed), script ids and sounds,
        /// sprite states, and engine handlers; then the engine is stopped and dropped. Afterwards
        /// MyEngine is null, so RunScript and frame scripts do nothing until the setter builds a
        /// new engine.
        /// </summary>
        public void ClearControlItems()
        {
            base.Controls.Clear();
            MyFunctions.Clear();
            MyFrameFunctions.Clear();


            foreach (KeyValuePair<Sprite, IControl> KVP in MyControlItems)
            {
                RemoveControl(KVP.Value);
                KVP.Value.Dispose();
            }
            MyControlItems.Clear();

            if (MyMovieScript != null)
            {
                MyMovieScript.ClearScriptIds();
                MyMovieScript.ClearSounds();
            }

            Sprite S;
            for (int i = 0; i < MyMovie.SceneCount; i++)
            {
                for (int j = 0; j < MyMovie[i].LayerCount; j++)
                {
                    for (int k = 0; k < MyMovie[i][j].Count; k++)
                    {
                        S = MyMovie[i][j][k];
                        S.State = null;
                    }
                }
            }

            if (MyEngine != null)
            {
                MyEngine.ScriptAlert -= new ScriptAlertEventHandler(MyEngine_ScriptAlert);
                MyEngine.ScriptConfirm -= new ScriptConfirmEventHandler(MyEngine_ScriptConfirm);
                MyEngine.ScriptPrompt -= new ScriptPromptEventHandler(MyEngine_ScriptPrompt);
                MyEngine.ScriptError -= new ScriptErrorEventHandler(MyEngine_ScriptError);

                MyEngine.Stop();
                MyEngine = null;
            }
            // With -1, the next RunFrame treats no frame as already handled.
            MyLastPlaySounds = -1;

            // Animated items are reset but stay in MyAnimatedItems; only AddAnimatedItems clears
            // the list.
            for (int i = 0; i < MyAnimatedItems.Count; i++)
            {
                MyAnimatedItems[i].Reset();
            }

            ImageCache.ClearTemp();
        }
        #endregion
        #region ExitLoop
        /// <summary>
        /// The inverse of "loop running". Setting it raises OnPlayingChanged with the opposite
        /// value, and only on an actual change. TStart setting it false raises true; StopLoop
        /// setting it true raises false.
        /// </summary>
        private bool ExitLoop
        {
            get { return MyExitLoop; }
            set
            {
                if (MyExitLoop != value)
                {
                    MyExitLoop = value;

                    if (OnPlayingChanged != null)
                    {
                        OnPlayingChanged(!value);
                    }
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Assigning a movie rebuilds the player around value.Duplicate(), not around the object
        /// passed in.
        /// </summary>
        public Movie Movie
        {
            get { return MyMovie; }
            set
            {
                MyMovie = value.Duplicate();
                // Start plays from the editor's time, which is kept per movie object.
                LocalChange.Get(MyMovie).Time = LocalChange.Get(value).Time;
                Cursor = Library.GetHCCursor(MyMovie.Cursor);

                // Listeners are given the range 0 to the current scene's last time.
                if (OnPositionChanged != null)
                {
                    if (MyMovie == null)
                    {
                        OnPositionChanged(0, 0);
                    }
                    else
                    {
                        OnPositionChanged(0, MyMovie.CurrentScene.LastTime);
                    }
                }

                // Handlers on the old ScriptMovie are removed first, so it stops calling into this
                // player once it is replaced.
                if (MyMovieScript != null)
                {
                    MyMovieScript.OnPositionChanged -= new VIntInt(MyScript_OnPositionChanged);
                    MyMovieScript.OnAddDebug -= new VString(MyMovieScript_OnAddDebug);
                    MyMovieScript.OnRunScript -= new VStringString(RunScript);
                    MyMovieScript.OnXMLComplete -= new VObject(MyMovieScript_OnXMLComplete);
                    MyMovieScript.OnOpenWebPage -= new VStringStringDic(MyMovieScript_OnOpenWebPage);
                    MyMovieScript.OnPlayingChanged -= new VBoolean(MyMovieScript_OnPlayingChanged);
                    MyMovieScript.OnScroll -= new VBooleanIntInt(MyMovieScript_OnScroll);
                    MyMovieScript.OnAddSprite -= CreateObject;
                    MyMovieScript.OnRemoveSprite -= DeleteObject;
                    MyMovieScript.OnSceneChanged -= new VInt(MyMovieScript_OnSceneChanged);
                }

                MyMovieScript = new ScriptMovie(FindForm(), MyHolder, MyMovie);



                MyMovieScript.OnPositionChanged += new VIntInt(MyScript_OnPositionChanged);
                MyMovieScript.OnAddDebug += new VString(MyMovieScript_OnAddDebug);
                MyMovieScript.OnRunScript += new VStringString(RunScript);
                MyMovieScript.OnXMLComplete += new VObject(MyMovieScript_OnXMLComplete);
                MyMovieScript.OnOpenWebPage += new VStringStringDic(MyMovieScript_OnOpenWebPage);
                MyMovieScript.OnPlayingChanged += new VBoolean(MyMovieScript_OnPlayingChanged);
                MyMovieScript.OnScroll += new VBooleanIntInt(MyMovieScript_OnScroll);
                MyMovieScript.OnAddSprite += CreateObject;
                MyMovieScript.OnRemoveSprite += DeleteObject;
                MyMovieScript.OnSceneChanged += new VInt(MyMovieScript_OnSceneChanged);

                // AddControlItems calls ClearControlItems, which stops MyEngine and sets it to
                // null. The new engine is therefore created only after this call, or it would be
                // torn down at once. AddControlItems also registers the sprite states that are
                // read further down.
                AddControlItems();
                AddAnimatedItems();

                MyEngine=new Engine(null);
                MyEngine.Initialise();
                MyEngine.ScriptError += new ScriptErrorEventHandler(MyEngine_ScriptError);

                
                // Library script files are added first, then the movie's general script under
                // "~General", and only then the event and frame functions.
                Dictionary<string, ScriptFile> ScriptFiles = MyMovie.Library.GetScriptFiles();
                foreach (KeyValuePair<string, ScriptFile> KVP in ScriptFiles)
                {
                    MyEngine.AddScript(KVP.Value.Script, KVP.Key);
                }

                MyEngine.AddScript(MyMovie.General, "~General");
                

                if (!string.IsNullOrEmpty(MyMovie.OnUpdate))
                {
                    // The update script receives the frame change and its seconds equivalent as
                    // TimeChange and SecondsChange; RunUpdateScript supplies both.
                    MyUpdateFunction = MyEngine.AddFunction(@"var TimeChange=arguments[0],SecondsChange=arguments[1];
" + MyMovie.OnUpdate, @"~OnUpdate", 1);
                }
                else
                {
                    MyUpdateFunction = null;
                }

                if (!string.IsNullOrEmpty(MyMovie.OnStart))
                {
                    MyStartFunction = MyEngine.AddFunction(MyMovie.OnStart, @"~OnStart", 1);
                }
                else
                {
                    MyStartFunction = null;
                }

                if (!string.IsNullOrEmpty(MyMovie.OnEnd))
                {
                    // OnEnd is compiled under a localized name, unlike the fixed "~OnUpdate" and
                    // "~OnStart".
                    MyEndFunction = MyEngine.AddFunction(MyMovie.OnEnd, Lang.Get(@"OnEnd"), 1);
                }
                else
                {
                    MyEndFunction = null;
                }

                FrameScripts Scripts;
                FunctionObject FO;
                // One pass finds the current scene's index for the script and compiles each frame
                // script under the key scene index, "_", frame time. A frame script that fails to
                // compile gives null and is left out of the map.
                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    if (MyMovie[i] == MyMovie.CurrentScene)
                    {
                        MyMovieScript.CurrentSceneIndex = i;
                    }

                    Scripts = MyMovie[i].Scripts;

                    for (int j = 0; j < Scripts.Count; j++)
                    {
                        FO = MyEngine.AddFunction(Scripts[j].Script, Lang.Get(@"Frame") + @" " + Scripts[j].Time, 1);

                        if (FO != null)
                        {
                            MyFrameFunctions.Add(i + "_" + Scripts[j].Time, FO);
                        }
                    }
                }

                // The engine sees the ScriptMovie as its global object, plus document, navigator
                // and every registered item state under its script id.
                MyEngine.AddGlobal(MyMovieScript);

                MyDocument = new LordaNo.Scripting.CustomObjects.Document();
                MyDocument.Movie = MyMovie;
                MyEngine.AddObject(MyDocument, @"document");

                MyNavigator = new Navigator();
                MyEngine.AddObject(MyNavigator, @"navigator");

                Dictionary<string, ItemState> States = MyMovieScript.GetStates();

                foreach (KeyValuePair<string, ItemState> KVP in States)
                {
                    MyEngine.AddObject(KVP.Value, KVP.Key);
                }

                // Dialog handlers are attached last and are detached in ClearControlItems.
                MyEngine.ScriptAlert += new ScriptAlertEventHandler(MyEngine_ScriptAlert);
                MyEngine.ScriptConfirm += new ScriptConfirmEventHandler(MyEngine_ScriptConfirm);
                MyEngine.ScriptPrompt += new ScriptPromptEventHandler(MyEngine_ScriptPrompt);
            }
        }

        #endregion
        #region Start
        /// <summary>
        /// Starts timeline playing
        /// </summary>
        public void Start()
        {
            // Clip modes are cleared and speed is reset from the movie on every call; everything
            // else runs only when the loop is not already running. In that case the frame is set
            // from LocalChange, playing follows AutoPlay, and the engine's top-level scripts run
            // with AllowScriptId off. OnStart then runs, and TStart is handed to HCSafeThread.
            if (MyMovieScript != null)
            {
                MyMovieScript.InClip = false;
                MyMovieScript.InClipLoop = false;
                MyMovieScript.Speed = MyMovie.Speed;
            }

            if (ExitLoop)
            {
                if (MyMovieScript != null)
                {
                    MyMovieScript.Frame = LocalChange.Get(MyMovie).Time;
                    MyMovieScript.Playing = MyMovie.AutoPlay;
                }

                if (MyEngine != null)
                {
                    MyEngine.AllowScriptId = false;
                    MyEngine.Run(false);
                    MyEngine.AllowScriptId = true;

                    if (MyStartFunction != null)
                    {
                        MyEngine.RunFunction(MyStartFunction, null, null);
                    }
                }

                PeldeLia.SystemInformation.DoEvents();
                HCSafeThread.Start(new VEmpty(TStart));
            }
        }

        #endregion
        #region Play
        /// <summary>
        /// Plays timeline
        /// </summary>
        private void Play()
        {
            // Clearing clip and clip-loop modes makes OnRender play the whole timeline instead of
            // stopping or looping at a clip end.
            MyMovieScript.InClip = false;
            MyMovieScript.InClipLoop = false;
            MyMovieScript.Playing = true;
        }

        #endregion
        #region Resume
        /// <summary>
        /// Continues playing timeline from the last frame
        /// </summary>
        public void Resume()
        {
            // When stopped at or past the end of a non-looping scene, rewinds to frame 0 first;
            // otherwise playback resumes where it was.
            if (!MyMovieScript.Playing && !MyMovie.Loop && MyMovieScript.Frame >= MyMovie.CurrentScene.LastTime)
            {
                MyMovieScript.Frame = 0;
            }

            MyMovieScript.Playing = true;
        }

        #endregion
        #region TStart
        /// <summary>
        /// The player's main loop. Each tick repaints, processes events, waits until at least 1/30
        /// s has passed since the last tick, and turns elapsed time into frames at 12 per second
        /// times the script speed. The frame advances only while playing, but the per-tick work
        /// runs every tick, through Invoke when off the control's thread. The loop ends once
        /// ExitLoop becomes true.
        /// </summary>
        private void TStart()
        {
            double Change;
            double TargetTime = 1.0 / 30.0;

            if (ExitLoop)
            {
                LastTime = DateTime.Now;
                ExitLoop = false;

                do
                {
                    if (InvokeRequired)
                    {
                        Invoke(new VEmpty(Invalidate));
                    }
                    else
                    {
                        Invalidate();
                    }

                    PeldeLia.SystemInformation.DoEvents();

                    DateTime NowTime = DateTime.Now;
                    Change = (NowTime - LastTime).TotalSeconds;

                    // Caps the tick rate near 30 per second. Example: 0.010 s elapsed gives a
                    // sleep of (int)(1000 × 0.0233) = 23 ms, after which Change is measured again.
                    if (Change < TargetTime)
                    {
                        System.Threading.Thread.Sleep((int)(1000 * (TargetTime - Change)));
                        NowTime = DateTime.Now;

                        Change = (NowTime - LastTime).TotalSeconds;
                    }

                    // Example: a 1/30 s tick at speed 1 gives 0.4 frames; at speed -1 it gives
                    // -0.4, which makes RunFrame walk backward.
                    double FrameChange = Change * 12.0 * MyMovieScript.Speed;

                    if (MyMovieScript.Playing)
                    {
                        MyMovieScript.Frame = MyMovieScript.Frame + FrameChange;
                    }

                    LastTime = NowTime;

                    // Per-tick order: frame sounds and scripts, then animated items, then the
                    // update script, all with the same frame change.
                    if (InvokeRequired)
                    {
                        Invoke(new VDouble(RunFrame), FrameChange);
                        Invoke(new VDouble(UpdateAnimatedObjects), FrameChange);
                        Invoke(new VDouble(RunUpdateScript), FrameChange);
                    }
                    else
                    {
                        RunFrame(FrameChange);
                        UpdateAnimatedObjects(FrameChange);
                        RunUpdateScript(FrameChange);
                    }

                } while (!ExitLoop);
            }
        }

        #endregion
        #region RunFrame
        /// <summary>
        /// Fires sounds and frame scripts for every whole frame crossed since the last tick. It
        /// returns at once when the whole frame equals the last one handled, so a frame fires only
        /// once however many ticks it spans. The walk goes up for a positive change, down for a
        /// negative one, and nowhere for zero.
        /// </summary>
        private void RunFrame(double Change)
        {
            int PlayLoop = (int)MyMovieScript.Frame;

            if (PlayLoop == MyLastPlaySounds)
            {
                return;
            }

            // Example: Frame 10.3 after a change of 0.4 gives the range 9 to 10; 9 is skipped if
            // it was the last frame handled, and 10 fires.
            int LastTime = (int)(MyMovieScript.Frame - Change);

            if (Change > 0)
            {
                for (int i = LastTime; i <= PlayLoop; i++)
                {
                    if (i != MyLastPlaySounds)
                    {
                        MyLastPlaySounds = i;
                        MyMovieScript.PlayFrameSounds(i);

                        if (MyEngine != null)
                        {
                            // Key in the same scene-underscore-time format the Movie setter uses
                            // when compiling frame scripts.
                            string FunctionId = MyMovieScript.CurrentSceneIndex + @"_" + i;

                            if (MyFrameFunctions.ContainsKey(FunctionId) && MyFrameFunctions[FunctionId] != null)
                            {
                                MyEngine.RunFunction(MyFrameFunctions[FunctionId], null, null);
                            }
                        }
                    }
                }
            }
            else if (Change < 0)
            {
                for (int i = LastTime; i >= PlayLoop; i--)
                {
                    if (i != MyLastPlaySounds)
                    {
                        MyLastPlaySounds = i;
                        MyMovieScript.PlayFrameSounds(i);

                        if (MyEngine != null)
                        {
                            string FunctionId = MyMovieScript.CurrentSceneIndex + @"_" + i;

                            if (MyFrameFunctions.ContainsKey(FunctionId) && MyFrameFunctions[FunctionId] != null)
                            {
                                MyEngine.RunFunction(MyFrameFunctions[FunctionId], null, null);
                            }
                        }
                    }
                }
            }

            //Timelines - Timer
            for (int i = 0; i < MyAnimatedItems.Count; i++)
            {
                // Timeline sounds are checked only on ticks that reach a new whole frame, because
                // the early return above skips this loop as well.
                if (MyAnimatedItems[i] is Timeline)
                {
                    MyMovieScript.PlayTimelineSounds((Timeline)MyAnimatedItems[i]);
                }
            }
        }
        #endregion
        #region GotoAndPlay
        /// <summary>
        /// Forwarded to the script; ignored when no movie has been assigned.
        /// </summary>
        public void GotoAndPlay(double Time)
        {
            if (MyMovieScript != null)
            {
                MyMovieScript.GotoAndPlay(Time);
            }
        }
        #endregion
        #region GotoAndStop
        public void GotoAndStop(double Time)
        {
            if (MyMovieScript != null)
            {
                MyMovieScript.GotoAndStop(Time);
            }
        }
        #endregion
        #region RunUpdateScript
        /// <summary>
        /// Passes the tick's frame change and its value in seconds. 0.08333333 is 1/12, the inverse
        /// of TStart's 12 frames per second. Example: 0.4 frames gives about 0.0333 s.
        /// </summary>
        private void RunUpdateScript(double FrameChange)
        {
            if (MyUpdateFunction != null && MyEngine != null)
            {
                MyEngine.RunFunction(MyUpdateFunction, null,
                    new ScriptObject[] {
                        new NumberObject(FrameChange, MyEngine),
                        new NumberObject(FrameChange * 0.08333333, MyEngine)
                    });
            }
        }
        #endregion
        #region HideControls
        /// <summary>
        /// Hides every tracked viewer but leaves them registered.
        /// </summary>
        public void HideControls()
        {
            foreach (KeyValuePair<Sprite, IControl> KVP in MyControlItems)
            {
                KVP.Value.Visible = false;
            }
        }
        #endregion
        #region Stop
        /// <summary>
        /// Stops Playing
        /// </summary>
        public void Stop()
        {
            // Clears clip modes and stops the frame advancing. The loop keeps running, so animated
            // items, the update script and event scripts continue.
            MyMovieScript.InClip = false;
            MyMovieScript.InClipLoop = false;
            MyMovieScript.Playing = false;
        }

        #endregion
        #region StopLoop
        /// <summary>
        /// Stops from running the animation thread
        /// </summary>
        public void StopLoop()
        {
            // Ends the TStart loop after its current tick and raises OnPlayingChanged(false); the
            // script's Playing flag is left unchanged. A later Start launches a new loop.
            MyMovieScript.InClip = false;
            MyMovieScript.InClipLoop = false;
            ExitLoop = true;
        }

        #endregion
        #region Dispose
        /// <summary>
        /// Only logs and calls the base Dispose; viewers and the engine are released by
        /// ClearControlItems, not here.
        /// </summary>
        public override void Dispose()
        {
            Tools.WriteLine(@"Dispose Movie Player");

            base.Dispose();
        }
        #endregion
        #region Pause
        /// <summary>
        /// Only clears Playing. Unlike Stop, it keeps clip and clip-loop modes, so after Resume
        /// OnRender still honours the clip.
        /// </summary>
        public void Pause()
        {
            MyMovieScript.Playing = false;
        }
        #endregion

        #region ToolTip
        /// <summary>
        /// Remembers the text and starts, or restarts, a 300 ms wait. StopTooltip cancels the wait
        /// if the pointer moves off before the timer fires.
        /// </summary>
        private void StartTooltip(string Tooltip)
        {
            MyTooltip = Tooltip;

            if (MyTipTimer == null)
            {
                MyTipTimer = new HCSafeTimer(OnTimerTick, 300, 300);
            }
            else
            {
                ResetTooltip();
            }
        }

        /// <summary>
        /// Restarts the delay. If Change throws, the timer is dropped, and no tip appears until
        /// StartTooltip creates a new one.
        /// </summary>
        private void ResetTooltip()
        {
            if (MyTipTimer != null)
            {
                try
                {
                    MyTipTimer.Change(300, 300);
                }
                catch
                {
                    MyTipTimer = null;
                }
            }
        }

        /// <summary>
        /// Cancels any pending tip and hides one already shown.
        /// </summary>
        private void StopTooltip()
        {
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }

            HCForm MF = FindForm();
            if(MF != null)
            {
                MF.HideTip();
            }
        }

        /// <summary>
        /// Timer callback, effectively one-shot because the timer is disposed on the first tick.
        /// The tip is shown only when the form is alive, visible and active; exceptions from Invoke
        /// are ignored.
        /// </summary>
        private void OnTimerTick(object State)
        {
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }

            HCForm MyForm = FindForm();
            if (MyForm != null && !MyForm.IsDisposed && MyForm.Visible && HCForm.ActiveForm == MyForm)
            {
                if (InvokeRequired)
                {
                    try
                    {
                        Invoke(new VEmpty(TSOnTimerTick));
                    }
                    catch
                    {
                    }
                }
                else
                {
                    TSOnTimerTick();
                }
            }
        }

        /// <summary>
        /// Runs on the control's thread and shows the stored tooltip text as a LangText.
        /// </summary>
        private void TSOnTimerTick()
        {
            if (!string.IsNullOrEmpty(MyTooltip))
            {
                HCForm MF = FindForm();
                if (MF != null)
                {
                    MF.ShowTip(new LangText(MyTooltip));
                }
            }
        }
        #endregion

        /// <summary>
        /// Movie-level hover scripts, cached as "Movie_OnOver" and "Movie_OnOut".
        /// </summary>
        public override void OnMouseEnter()
        {
            if (!string.IsNullOrEmpty(MyMovie.OnOver))
            {
                RunScript(@"Movie_OnOver", MyMovie.OnOver);
            }
            base.OnMouseEnter();
        }

        public override void OnMouseLeave()
        {
            if (!string.IsNullOrEmpty(MyMovie.OnOut))
            {
                RunScript(@"Movie_OnOut", MyMovie.OnOut);
            }
            base.OnMouseLeave();
        }

        /// <summary>
        /// Grabbed is set by OnMouseDown on a pressable sprite or swipeable viewer, and cleared by
        /// OnMouseUp. While it is set, OnMouseMove skips hit-testing, so hover stays on the grabbed
        /// sprite. CurrentOver holds the last hit-test result; MyStartGrab is the press point used
        /// to measure swipes.
        /// </summary>
        bool Grabbed = false;
        GrabDetails CurrentOver = null;

        HCPoint MyStartGrab = new HCPoint();

        /// <summary>
        /// Tracks hover. While nothing is grabbed, it hit-tests at the last in-bounds point. When
        /// the result differs, it runs OnOver and tooltips for the new sprite, sets the cursor, and
        /// runs OnOut for the old sprite. OnMove runs on every move with the last in-bounds
        /// position, not the raw one.
        /// </summary>
        public override void OnMouseMove(HCMouseEvent e)
        {
            // Only positions inside the control are stored, so the hit test and OnMove keep the
            // last inside point once the pointer leaves.
            if (e.X >= 0 && e.Y >= 0 && e.X < Width && e.Y < Height)
            {
                LastMoveX = e.X;
                LastMoveY = e.Y;
            }

            if (!Grabbed)
            {
                GrabDetails GD = MyMovie.OnMouseMove(false, null, MyMovie.Library, LastMoveX, LastMoveY);

                // Compared by reference, so this block may run even for the same sprite; the
                // sprite checks inside keep OnOver and OnOut from repeating for it.
                if (GD != CurrentOver)
                {
                    Sprite CO = null;
                    if (CurrentOver != null)
                    {
                        CO = CurrentOver.Sprite;
                    }

                    ILibraryItem LI = null;

                    if (GD == null)
                    {
                        StopTooltip();
                    }

                    if (GD != null)
                    {
                        if (GD.Sprite != CO)
                        {
                            if (GD.Sprite == null)
                            {
                                LI = null;
                            }
                            else
                            {
                                LI = MyMovie.Library[GD.Sprite.ItemName];
                            }

                            if (LI != null)
                            {
                                // Buttons and hot spots set Over and run OnOver only when
                                // UseMouseOver is on; the tooltip is started or stopped either
                                // way.
                                if (LI.Type == LibraryItemTypes.Button || LI.Type == LibraryItemTypes.ToggleButton)
                                {
                                    Button B = (Button)LI;
                                    if (B.UseMouseOver)
                                    {
                                        GD.Sprite.Over = true;
                                        if (!string.IsNullOrEmpty(B.OnOver))
                                        {
                                            RunScript(MyMovie.Library.GetName(B) + @"_OnOver", B.OnOver);
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(B.Tooltip))
                                    {
                                        StartTooltip(B.Tooltip);
                                    }
                                    else
                                    {
                                        StopTooltip();
                                    }
                                }
                                else if (LI.Type == LibraryItemTypes.HotSpot)
                                {
                                    HotSpot H = (HotSpot)LI;
                                    if (H.UseMouseOver)
                                    {
                                        GD.Sprite.Over = true;

                                        if (!string.IsNullOrEmpty(H.OnOver))
                                        {
                                            RunScript(MyMovie.Library.GetName(H) + @"_OnOver", H.OnOver);
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(H.Tooltip))
                                    {
                                        StartTooltip(H.Tooltip);
                                    }
                                    else
                                    {
                                        StopTooltip();
                                    }
                                }
                                else if (LI.Type == LibraryItemTypes.Link)
                                {
                                    // Links set Over but have no OnOver script here.
                                    Link L = (Link)LI;

                                    if (L.UseMouseOver)
                                    {
                                        GD.Sprite.Over = true;
                                    }

                                    if (!string.IsNullOrEmpty(L.Tooltip))
                                    {
                                        StartTooltip(L.Tooltip);
                                    }
                                    else
                                    {
                                        StopTooltip();
                                    }
                                }
                                else
                                {
                                    StopTooltip();
                                }

                            }
                        }
                    }

                    // Cursor choice: an item with its own cursor wins. Clickable types, and image
                    // viewers with OnClick or swiping, get the hand. Anything else, or empty
                    // space, gets the movie's cursor.
                    if (GD == null)
                    {
                        this.Cursor = Library.GetHCCursor(MyMovie.Cursor);
                    }
                    else
                    {
                        if (GD.Sprite == null)
                        {
                            LI = null;
                        }
                        else
                        {
                            LI = MyMovie.Library[GD.Sprite.ItemName];
                        }

                        if (LI != null)
                        {
                            if (LI is ICursorItem)
                            {
                                this.Cursor = Library.GetHCCursor(((ICursorItem)LI).Cursor);
                            }
                            else if ((LI.Type == LibraryItemTypes.HotSpot ||
                                LI.Type == LibraryItemTypes.Button ||
                                LI.Type == LibraryItemTypes.ToggleButton ||
                                LI.Type == LibraryItemTypes.Link ||
                                (LI.Type == LibraryItemTypes.ImageViewer &&
                                (!string.IsNullOrEmpty(((LordaNo.Animation.ImageViewer)(LI)).OnClick) ||
                                ((LordaNo.Animation.ImageViewer)(LI)).AllowSwipe)
                                )
                                )
                                )
                            {
                                this.Cursor = HCCursor.Hand;
                            }
                            else
                            {
                                this.Cursor = Library.GetHCCursor(MyMovie.Cursor);
                            }
                        }
                        else
                        {
                            this.Cursor = Library.GetHCCursor(MyMovie.Cursor);
                        }
                    }

                    // The previous sprite loses Over, and buttons or hot spots with UseMouseOver
                    // run their OnOut.
                    if (CO != null)
                    {
                        if (GD == null || GD.Sprite != CO)
                        {
                            LI = MyMovie.Library[CO.ItemName];
                            if (CO.Over)
                            {
                                CO.Over = false;
                            }

                            if (LI != null)
                            {
                                if (LI.Type == LibraryItemTypes.Button || LI.Type == LibraryItemTypes.ToggleButton)
                                {
                                    Button B = (Button)LI;
                                    if (B.UseMouseOver)
                                    {
                                        if (!string.IsNullOrEmpty(B.OnOut))
                                        {
                                            RunScript(MyMovie.Library.GetName(B) + @"_OnOut", B.OnOut);
                                        }
                                    }
                                }
                                else if (LI.Type == LibraryItemTypes.HotSpot)
                                {
                                    HotSpot H = (HotSpot)LI;
                                    if (H.UseMouseOver)
                                    {
                                        if (!string.IsNullOrEmpty(H.OnOut))
                                        {
                                            RunScript(MyMovie.Library.GetName(H) + @"_OnOut", H.OnOut);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    CurrentOver = GD;
                }
                else
                {
                    // Same hit result, or a grab in progress: any pending tooltip is cancelled.
                    StopTooltip();
                }
            }
            else
            {
                StopTooltip();
            }

            if (!string.IsNullOrEmpty(MyMovie.OnMove))
            {
                RunScript(@"Movie_OnMove", MyMovie.OnMove, LastMoveX, LastMoveY, e.Button);
            }
        }

        /// <summary>
        /// Public entry points for key events from the host; they run the movie-level key scripts
        /// with the key code.
        /// </summary>
        public void RunOnKeyPress(int Key)
        {
            if (!string.IsNullOrEmpty(MyMovie.OnKeyPress))
            {
                RunScript(@"Movie_OnKeyPress", MyMovie.OnKeyPress, Key);
            }
        }

        public void RunOnKeyRelease(int Key)
        {
            if (!string.IsNullOrEmpty(MyMovie.OnKeyRelease))
            {
                RunScript(@"Movie_OnKeyRelease", MyMovie.OnKeyRelease, Key);
            }
        }

        /// <summary>
        /// Press handling. Buttons, hot spots and links are marked pressed and grabbed; a swipeable
        /// image viewer is only grabbed. With UseRelease, a non-toggle button's or a hot spot's
        /// OnClick runs here on press, leaving OnRelease for mouse up. Pressing empty space, or an
        /// item of type None, runs the movie's OnClick on press when the movie uses release.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            bool RunClick = false;

            if (CurrentOver != null && CurrentOver.Sprite != null)
            {
                ILibraryItem LI = MyMovie.Library[CurrentOver.Sprite.ItemName];
                MyStartGrab = new HCPoint(e.X, e.Y);
                if (LI != null)
                {
                    if (LI.Type == LibraryItemTypes.Button || LI.Type == LibraryItemTypes.ToggleButton)
                    {
                        Grabbed = true;
                        CurrentOver.Sprite.Pressed = true;

                        Button B = (Button)LI;

                        if (B.UseRelease && !B.Toggle && !string.IsNullOrEmpty(B.OnClick))
                        {
                            RunScript(MyMovie.Library.GetName(B) + @"_OnClick", B.OnClick);
                        }
                    }
                    else if (LI.Type == LibraryItemTypes.HotSpot)
                    {
                        Grabbed = true;
                        CurrentOver.Sprite.Pressed = true;

                        HotSpot H = (HotSpot)LI;
                        if (H.UseRelease && !string.IsNullOrEmpty(H.OnClick))
                        {
                            RunScript(MyMovie.Library.GetName(H) + @"_OnClick", H.OnClick);
                        }
                    }
                    else if (LI.Type == LibraryItemTypes.Link)
                    {
                        Grabbed = true;
                        CurrentOver.Sprite.Pressed = true;
                    }
                    else if (LI.Type == LibraryItemTypes.ImageViewer)
                    {
                        LordaNo.Animation.ImageViewer IV = (LordaNo.Animation.ImageViewer)LI;
                        if (IV.AllowSwipe)
                        {
                            Grabbed = true;
                        }
                    }
                    else if (LI.Type == LibraryItemTypes.None)
                    {
                        RunClick = true;
                    }
                }
            }
            else
            {
                RunClick = true;
            }

            if (RunClick)
            {
                if (MyMovie.UseRelease)
                {
                    if (!string.IsNullOrEmpty(MyMovie.OnClick))
                    {
                        RunScript(@"Movie_OnClick", MyMovie.OnClick, e.X, e.Y, e.Button);
                    }
                }
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Release handling. Each item type clears its pressed state and Grabbed, then runs OnClick
        /// or OnRelease according to its UseRelease setting; image viewers may swipe instead. Empty
        /// space runs the movie's own release or click script. Exceptions are logged through
        /// Tools.Track and not rethrown.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {
            // Releases outside the control reach only the base handler; no item or movie script
            // runs.
            if ((e.X < 0) || (e.Y < 0) | (e.X >= Width) || (e.Y >= Height))
            {
                base.OnMouseUp(e);
                return;
            }

            try
            {
                bool RunClick = false;

                if (CurrentOver != null && CurrentOver.Sprite != null)
                {
                    ILibraryItem LI = MyMovie.Library[CurrentOver.Sprite.ItemName];

                    if (LI != null)
                    {
                        if (LI.Type == LibraryItemTypes.Button || LI.Type == LibraryItemTypes.ToggleButton)
                        {
                            Button B = (Button)LI;
                            // Toggle button: a click while off turns it on and runs OnClick. A
                            // click while on turns it off and runs OnRelease only with UseRelease;
                            // without UseRelease it stays on.
                            if (B.Toggle)
                            {
                                if (CurrentOver.Sprite.Toggle)
                                {
                                    if (B.UseRelease)
                                    {
                                        CurrentOver.Sprite.Toggle = false;
                                        CurrentOver.Sprite.Pressed = false;

                                        if (B.UseRelease && 
                                            CurrentOver.Sprite.IsCurrentVisible && 
                                            !string.IsNullOrEmpty(B.OnRelease))
                                        {
                                            RunScript(MyMovie.Library.GetName(B) + @"_OnRelease", B.OnRelease);
                                        }
                                    }
                                }
                                else
                                {
                                    CurrentOver.Sprite.Toggle = true;

                                    if (!string.IsNullOrEmpty(B.OnClick))
                                    {
                                        RunScript(MyMovie.Library.GetName(B) + @"_OnClick", B.OnClick);
                                    }
                                }
                            }
                            else
                            {
                                // Plain button: with UseRelease the release script runs here,
                                // since OnClick already ran on press; otherwise OnClick runs here.
                                // OnRelease also requires the sprite to be currently visible.
                                CurrentOver.Sprite.Pressed = false;

                                if (B.UseRelease)
                                {
                                    CurrentOver.Sprite.Toggle = false;
                                    CurrentOver.Sprite.Pressed = false;

                                    if (CurrentOver.Sprite.IsCurrentVisible && 
                                        !string.IsNullOrEmpty(B.OnRelease))
                                    {
                                        RunScript(MyMovie.Library.GetName(B) + @"_OnRelease", B.OnRelease);
                                    }
                                }
                                else if (!string.IsNullOrEmpty(B.OnClick))
                                {
                                    RunScript(MyMovie.Library.GetName(B) + @"_OnClick", B.OnClick);
                                }
                            }

                            Grabbed = false;
                        }
                        else if (LI.Type == LibraryItemTypes.HotSpot)
                        {
                            HotSpot H = (HotSpot)LI;

                            CurrentOver.Sprite.Pressed = false;

                            if (H.UseRelease)
                            {
                                CurrentOver.Sprite.Toggle = false;
                                CurrentOver.Sprite.Pressed = false;

                                if (CurrentOver.Sprite.IsCurrentVisible && 
                                    !string.IsNullOrEmpty(H.OnRelease))
                                {
                                    RunScript(MyMovie.Library.GetName(H) + @"_OnRelease", H.OnRelease);
                                }
                            }
                            else if (!string.IsNullOrEmpty(H.OnClick))
                            {
                                RunScript(MyMovie.Library.GetName(H) + @"_OnClick", H.OnClick);
                            }

                            Grabbed = false;
                        }
                        else if (LI.Type == LibraryItemTypes.Link)
                        {
                            CurrentOver.Sprite.Pressed = false;

                            Link L = (Link)LI;

                            if (!string.IsNullOrEmpty(L.OnClick))
                            {
                                RunScript(MyMovie.Library.GetName(L) + @"_OnClick", L.OnClick);
                            }

                            Grabbed = false;
                        }
                        else if (LI.Type == LibraryItemTypes.ImageViewer)
                        {
                            Grabbed = false;

                            LordaNo.Animation.ImageViewer IV = (LordaNo.Animation.ImageViewer)LI;

                            bool Swiped = false;

                            // A swipe needs more than 20 pixels between press and release along
                            // the viewer's axis. Example: with RightToLeft, an XDif of -35 calls
                            // Next and +35 calls Previous; -15 is not a swipe and falls through to
                            // OnClick.
                            if (IV.AllowSwipe)
                            {
                                int XDif = e.X - MyStartGrab.X;
                                int YDif = e.Y - MyStartGrab.Y;
                                int Diff = 20;

                                if (IV.HasDirection)
                                {
                                    switch (IV.TransitionDirection)
                                    {
                                        case ImageViewTransitionDirection.RightToLeft:
                                            if (XDif < -Diff)
                                            {
                                                IV.Next(CurrentOver.Sprite.ScriptId);
                                                Swiped = true;
                                            }
                                            if (XDif > Diff)
                                            {
                                                IV.Previous(CurrentOver.Sprite.ScriptId);
                                                Swiped = true;
                                            }
                                            break;
                                        case ImageViewTransitionDirection.LeftToRight:
                                            if (XDif < -Diff)
                                            {
                                                IV.Previous(CurrentOver.Sprite.ScriptId);
                                                Swiped = true;
                                            }
                                            if (XDif > Diff)
                                            {
                                                IV.Next(CurrentOver.Sprite.ScriptId);
                                                Swiped = true;
                                            }
                                            break;
                                        case ImageViewTransitionDirection.BottomToTop:
                                            if (YDif < -Diff)
                                            {
                                                IV.Next(CurrentOver.Sprite.ScriptId);
                                                Swiped = true;
                                            }
                                            if (YDif > Diff)
                                            {
                                                IV.Previous(CurrentOver.Sprite.ScriptId);
                                                Swiped = true;
                                            }
                                            break;
                                        case ImageViewTransitionDirection.TopToBottom:
                                            if (YDif < -Diff)
                                            {
                                                IV.Previous(CurrentOver.Sprite.ScriptId);
                                                Swiped = true;
                                            }
                                            if (YDif > Diff)
                                            {
                                                IV.Next(CurrentOver.Sprite.ScriptId);
                                                Swiped = true;
                                            }
                                            break;
                                    }
                                }
                                else
                                {
                                    // Without a direction, horizontal swipes behave as they do for
                                    // RightToLeft.
                                    if (XDif < -Diff)
                                    {
                                        IV.Next(CurrentOver.Sprite.ScriptId);
                                        Swiped = true;
                                    }
                                    if (XDif > Diff)
                                    {
                                        IV.Previous(CurrentOver.Sprite.ScriptId);
                                        Swiped = true;
                                    }
                                }
                            }

                            // A release that did not swipe counts as a click. The script gets the
                            // one-based current image and its name, or 0 and null when the index
                            // is past the list.
                            if (!Swiped)
                            {
                                if (!string.IsNullOrEmpty(IV.OnClick))
                                {
                                    ImageViewerState IVS = IV.GetIdDetails(CurrentOver.Sprite);
                                    if (IVS.CurrentImage < IV.ImageList.Count)
                                    {
                                        RunScript(MyMovie.Library.GetName(IV) + @"_OnClick",
                                            IV.OnClick, IVS.CurrentImage + 1, IV.ImageList[IVS.CurrentImage].Name);
                                    }
                                    else
                                    {
                                        RunScript(MyMovie.Library.GetName(IV) + @"_OnClick",
                                            IV.OnClick, 0, null);
                                    }
                                }
                            }
                        }
                        else if (LI.Type == LibraryItemTypes.None)
                        {
                            RunClick = true;
                        }
                    }
                }
                else
                {
                    RunClick = true;
                }

                // Movie level: with UseRelease, OnRelease runs, unless a hovered sprite is not
                // currently visible; otherwise OnClick runs. Both get the release coordinates.
                if (RunClick)
                {
                    if (MyMovie.UseRelease)
                    {
                        if (CurrentOver == null || CurrentOver.Sprite == null || CurrentOver.Sprite.IsCurrentVisible)
                        {
                            if (!string.IsNullOrEmpty(MyMovie.OnRelease))
                            {
                                RunScript(@"Movie_OnRelease", MyMovie.OnRelease, e.X, e.Y, e.Button);
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(MyMovie.OnClick))
                        {
                            RunScript(@"Movie_OnClick", MyMovie.OnClick, e.X, e.Y, e.Button);
                        }
                    }
                }
            }
            catch (System.Exception E)
            {
                Tools.Track("MoviePlayer.OnMouseUp " + E + " " + e + " " + CurrentOver);
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Draws the latest script error, with its line and column, over the control, clipped to
        /// the control's bounds.
        /// </summary>
        private void DrawError(HCGraphics Canvas)
        {
            if (MyMovieScript != null && MyMovieScript.HasError)
            {
                Canvas.ClipRectangle(
                    new HCRectangle(0, 0, Width, Height), GraphicsClipTypes.Intersect);
                int ErrorLine = 0;
                int ErrorColumn = 0;
                string Error = MyMovieScript.GetLatestError(out ErrorLine, out ErrorColumn);
                Art.DrawError(Canvas, Error, ErrorLine, ErrorColumn, Width);
            }
        }

        /// <summary>
        /// Before drawing, while the loop runs and the movie plays, applies end-of-range rules. A
        /// clip stops at its end frame, and a clip loop restarts through PlayLoop. Past a scene's
        /// end, the movie moves to the next or previous scene, continues when looping, or stops.
        /// Render exceptions become script errors instead of propagating, and errors are drawn
        /// last.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            if (MyMovieScript != null)
            {
                if (!ExitLoop && MyMovieScript.Playing)
                {
                    if (MyMovieScript.InClip)
                    {
                        // Negative speed plays backward, so the end frame is reached from above.
                        if (MyMovieScript.Speed < 0)
                        {
                            if (MyMovieScript.Frame <= MyMovieScript.EndFrame)
                            {
                                Stop();
                            }
                        }
                        else
                        {
                            if (MyMovieScript.Frame >= MyMovieScript.EndFrame)
                            {
                                Stop();
                            }
                        }
                    }
                    else if (MyMovieScript.InClipLoop)
                    {
                        if (MyMovieScript.Speed < 0)
                        {
                            if (MyMovieScript.Frame <= MyMovieScript.EndFrame)
                            {
                                MyMovieScript.PlayLoop(MyMovieScript.StartFrame, MyMovieScript.EndFrame);
                            }
                        }
                        else
                        {
                            if (MyMovieScript.Frame >= MyMovieScript.EndFrame)
                            {
                                MyMovieScript.PlayLoop(MyMovieScript.StartFrame, MyMovieScript.EndFrame);
                            }
                        }
                    }
                    else if (MyMovieScript.Speed > 0 && MyMovieScript.Frame > MyMovie.CurrentScene.LastTime)
                    {
                        // Not the last scene, or looping: go to the next scene from frame 0. On
                        // the last scene without Loop, playback stops and the compiled OnEnd
                        // function runs if there is one.
                        if (MyMovie.CurrentScene != MyMovie[MyMovie.SceneCount - 1])
                        {
                            TestSceneLengthError();

                            MyMovieScript.Frame = 0;
                            MyMovieScript.SceneNext();
                        }
                        else if (MyMovie.Loop)
                        {
                            TestSceneLengthError();

                            MyMovieScript.Frame = 0;
                            MyMovieScript.SceneNext();
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(MyMovie.OnEnd))
                            {
                                Stop();

                                if (MyEndFunction != null)
                                {
                                    MyEngine.RunFunction(MyEndFunction, null, null);
                                }
                            }
                            else
                            {
                                Stop();
                            }
                        }
                    }
                    else if (MyMovieScript.Speed < 0 && MyMovieScript.Frame < 0)
                    {
                        if (MyMovie.CurrentScene != MyMovie[0])
                        {
                            TestSceneLengthError();

                            MyMovieScript.ScenePrevious();
                            // The frame is set after ScenePrevious so that LastTime is read from
                            // the scene just entered.
                            MyMovieScript.Frame = MyMovie.CurrentScene.LastTime;
                        }
                        else if (MyMovie.Loop)
                        {
                            TestSceneLengthError();

                            MyMovieScript.ScenePrevious();
                            MyMovieScript.Frame = MyMovie.CurrentScene.LastTime;
                        }
                        else
                        {
                            MyMovieScript.Frame = 0;
                            Stop();
                        }
                    }
                }

                try
                {

                    MyMovie.Render(e.Graphics, 
                        new HCRectangle(0, 0, Size.Width, Size.Height), MyMovieScript.Frame, 
                        MyControlItems, false, false, false, true, null);
                }
                catch(System.Exception E)
                {
                    MyMovieScript.AddError(E.Message);
                }
            }
            else
            {
                // No movie assigned: the control is cleared to the window colour.
                e.Graphics.Clear(ArtColors.Window);
            }

            DrawError(e.Graphics);

            base.OnRender(e);
        }

        /// <summary>
        /// Flags a zero-length scene in a multi-scene movie when it is left within half a second of
        /// starting, because such a scene is passed through almost at once; the error names the
        /// scene.
        /// </summary>
        private void TestSceneLengthError()
        {
            if (MyMovie.SceneCount > 1 && MyMovie.CurrentScene.LastTime == 0)
            {
                if ((DateTime.Now - MyMovieScript.StartScene).TotalSeconds < 0.5)
                {
                    MyMovieScript.AddError(Lang.Get(@"ErrorSceneLength", MyMovie.CurrentScene.Name));
                }
            }
        }
    }
}
