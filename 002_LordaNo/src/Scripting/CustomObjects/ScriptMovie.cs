/*
 * Exposes the movie player to the scripts a movie runs. The members marked [Declared(Foreign =
 * true)] are the calls a script can make; most look up a script id in two registries and hand the
 * work to the object found there. The first registry maps script ids to a sprite and its object,
 * the second maps state ids to an ItemState, and both must be filled through AddScriptId and
 * AddState before id-based calls can succeed. Bad ids and wrong types add localized messages to a
 * paced error queue instead of throwing. Playback position, play state, clip and loop flags and
 * scene index live here and are reported to the host through events, and players for library
 * sounds are cached by sound name.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.Scripting.Objects;
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.AudioVideo;
using MonoMac.Foundation;

namespace LordaNo.Scripting.CustomObjects
{
	internal class ScriptMovie
	{
		/// <summary>
		/// Set only by the play and scene methods of this class and read by whatever advances
		/// frames. Play, Stop, GotoAndPlay, GotoAndStop and every scene move clear both flags;
		/// Pause and Resume leave them as they are. Speed starts at 1 and is changed only through
		/// SetSpeed.
		/// </summary>
		public bool InClip = false;
		public bool InClipLoop = false;
		public double Speed = 1;

		/// <summary>
		/// Backing field for Playing. Assign through the property so that OnPlayingChanged is
		/// raised.
		/// </summary>
		private bool MyPlaying = false;
		private double MyFrame = 0;
		private double MyEndFrame = 0;
		private double MyStartFrame = 0;
		/// <summary>
		/// -1 means no scene has been assigned yet, so the first assignment raises OnSceneChanged
		/// even when the index is 0.
		/// </summary>
		private int MyCurrentSceneIndex = -1;
		private VIntInt OnPositionChangedInternal = null;
		private VString OnAddDebugInternal = null;
		private VStringString OnRunScriptInternal = null;
		private VObject OnXMLCompleteInternal = null;
		private VStringStringDic OnOpenWebPageInternal = null;
		private VBoolean OnPlayingChangedInternal = null;
		private VBooleanIntInt OnScrollInternal = null;
		private VSprite OnAddSpriteInternal = null;
		private VSprite OnRemoveSpriteInternal = null;
		private VInt OnSceneChangedInternal = null;
		private Movie MyMovie = null;
		/// <summary>
		/// Integer part of the frame last reported through OnPositionChanged. Starting at -1 makes
		/// the first assignment of Frame = 0 still raise the event.
		/// </summary>
		private int MyLastPosition = -1;
		private HCForm MyForm = null;
		private HCControl MyControl = null;

		/// <summary>
		/// MyErrors, LastError, ErrorIndex and MyLastAddError together form the error queue.
		/// Messages are appended in order, and ErrorIndex points at the one currently shown, moving
		/// forward at most once every three seconds.
		/// </summary>
		private List<string> MyErrors = new List<string>();
		private string LastError = null;
		/// <summary>
		/// Zero-based position in MyErrors of the message being shown, or -1 while the list is
		/// empty. It is public, so a caller can also move it directly.
		/// </summary>
		public int ErrorIndex = -1;
		private DateTime MyLastAddError = new DateTime();
		/// <summary>
		/// One player per library sound name, created on first use by GetSoundPlayer and shared
		/// with the scene and timeline sound playback. ClearSounds stops and disposes them all.
		/// </summary>
		private Dictionary<string, AudioPlayer> MySounds = new Dictionary<string, AudioPlayer>();
		/// <summary>
		/// Script id to a ScriptIdDetails pairing the sprite with its script-facing object. Empty
		/// ids are never stored, and the first registration of an id wins.
		/// </summary>
		private Dictionary<string, ScriptIdDetails> MyScriptIds = new Dictionary<string, ScriptIdDetails>();
		/// <summary>
		/// State id to ItemState. Lookups treat these ids as script ids too, and ItemDelete and
		/// ItemDuplicate accept only ids found here.
		/// </summary>
		private Dictionary<string, ItemState> MyStateIds = new Dictionary<string, ItemState>();
		/// <summary>
		/// Objects registered with AddGroupId. Only the InputCheckboxViewer entries are read here,
		/// to enforce option groups and to collect group values for form submission.
		/// </summary>
		private List<object> MyGroupIds = new List<object>();

		/// <summary>
		/// Time at which CurrentSceneIndex last changed value, exposed through StartScene.
		/// </summary>
		private DateTime MyStartScene = DateTime.Now;

		/// <summary>
		/// Stores the host form, the control whose size bounds the view, and the movie. Of the
		/// three, only the form is checked for null, and only in the fullscreen calls.
		/// </summary>
		public ScriptMovie(HCForm NewForm, HCControl NewControl, Movie NewMovie)
		{
			MyForm = NewForm;
			MyControl = NewControl;
			MyMovie = NewMovie;
		}

		/// <summary>
		/// Each event keeps an explicit backing delegate so that add and remove can lock this
		/// instance. The class raises an event by calling that field only after checking it for
		/// null, so an event with no subscribers is silently skipped.
		/// </summary>
		public event VIntInt OnPositionChanged
		{
			add { lock (this) { OnPositionChangedInternal += value; } }
			remove { lock (this) { OnPositionChangedInternal -= value; } }
		}

		public event VString OnAddDebug
		{
			add { lock (this) { OnAddDebugInternal += value; } }
			remove { lock (this) { OnAddDebugInternal -= value; } }
		}

		public event VStringString OnRunScript
		{
			add { lock (this) { OnRunScriptInternal += value; } }
			remove { lock (this) { OnRunScriptInternal -= value; } }
		}

		public event VObject OnXMLComplete
		{
			add { lock (this) { OnXMLCompleteInternal += value; } }
			remove { lock (this) { OnXMLCompleteInternal -= value; } }
		}

		public event VStringStringDic OnOpenWebPage
		{
			add { lock (this) { OnOpenWebPageInternal += value; } }
			remove { lock (this) { OnOpenWebPageInternal -= value; } }
		}

		public event VBoolean OnPlayingChanged
		{
			add { lock (this) { OnPlayingChangedInternal += value; } }
			remove { lock (this) { OnPlayingChangedInternal -= value; } }
		}

		public event VBooleanIntInt OnScroll
		{
			add { lock (this) { OnScrollInternal += value; } }
			remove { lock (this) { OnScrollInternal -= value; } }
		}

		public event VSprite OnAddSprite
		{
			add { lock (this) { OnAddSpriteInternal += value; } }
			remove { lock (this) { OnAddSpriteInternal -= value; } }
		}

		public event VSprite OnRemoveSprite
		{
			add { lock (this) { OnRemoveSpriteInternal += value; } }
			remove { lock (this) { OnRemoveSpriteInternal -= value; } }
		}

		public event VInt OnSceneChanged
		{
			add { lock (this) { OnSceneChangedInternal += value; } }
			remove { lock (this) { OnSceneChangedInternal -= value; } }
		}

		/// <summary>
		/// Raises OnPlayingChanged only on a real change. Setting true when already playing does
		/// nothing, so a handler sees each transition exactly once.
		/// </summary>
		public bool Playing
		{
			get { return MyPlaying; }
			set
			{
				if (MyPlaying != value)
				{
					MyPlaying = value;
					if (OnPlayingChangedInternal != null)
						OnPlayingChangedInternal(value);
				}
			}
		}

		public DateTime StartScene
		{
			get { return MyStartScene; }
		}

		/// <summary>
		/// Changing the value also resets StartScene to now before OnSceneChanged runs, so a
		/// handler that reads StartScene sees the new scene's start time. Assigning the same index
		/// again changes nothing.
		/// </summary>
		public int CurrentSceneIndex
		{
			get { return MyCurrentSceneIndex; }
			set
			{
				if (MyCurrentSceneIndex != value)
				{
					MyCurrentSceneIndex = value;
					MyStartScene = DateTime.Now;
					if (OnSceneChangedInternal != null)
						OnSceneChangedInternal(value);
				}
			}
		}

		/// <summary>
		/// Hands a script to the host through OnRunScript, keyed by an id such as "Btn1_OnClick".
		/// With no subscriber the script is dropped.
		/// </summary>
		private void RunScript(string TempID, string Script)
		{
			if (OnRunScriptInternal != null)
				OnRunScriptInternal(TempID, Script);
		}

		public int ErrorCount
		{
			get { return MyErrors.Count; }
		}

		/// <summary>
		/// Returns the message at ErrorIndex, together with its one-based position and the total
		/// count. If newer messages are waiting and more than three seconds have passed since the
		/// last advance, it first steps forward once. For example, with three messages, ErrorIndex
		/// 1 and the last advance 5 s ago, ErrorIndex becomes 2 and the third message is returned
		/// with Index 3 and Total 3. An empty list gives null, 0 and 0.
		/// </summary>
		public string GetLatestError(out int Index, out int Total)
		{
			if (MyErrors.Count > 0)
			{
				if (ErrorIndex < MyErrors.Count - 1)
				{
					if ((DateTime.Now - MyLastAddError).TotalSeconds > 3)
					{
						ErrorIndex++;
						MyLastAddError = DateTime.Now;
					}
				}
				Index = ErrorIndex + 1;
				Total = MyErrors.Count;
				return MyErrors[ErrorIndex];
			}
			Index = 0;
			Total = 0;
			return null;
		}

		public bool HasError
		{
			get { return MyErrors.Count > 0; }
		}

		/// <summary>
		/// Skips a message equal to the one just added, so a failure repeated every frame is stored
		/// once. Otherwise the message is appended and ErrorIndex moves only when three seconds
		/// have passed since the last move. For example, A at t=0 sets index 0, B at t=1 stays at
		/// index 0, and C at t=5 moves to index 1. Every stored message is also sent to OnAddDebug.
		/// </summary>
		public void AddError(string Error)
		{
			if (LastError != Error)
			{
				MyErrors.Add(Error);
				if (ErrorIndex == -1)
				{
					ErrorIndex = 0;
					MyLastAddError = DateTime.Now;
				}
				else if ((DateTime.Now - MyLastAddError).TotalSeconds > 3)
				{
					ErrorIndex++;
					MyLastAddError = DateTime.Now;
				}
				LastError = Error;
				Debug(Error);
			}
		}

		/// <summary>
		/// Ignores an id that is already registered, so the first state keeps the id.
		/// </summary>
		public void AddState(string NewId, ItemState State)
		{
			if (!MyStateIds.ContainsKey(NewId))
				MyStateIds.Add(NewId, State);
		}

		public void RemoveState(string NewId)
		{
			if (MyStateIds.ContainsKey(NewId))
				MyStateIds.Remove(NewId);
		}

		/// <summary>
		/// Returns the live dictionary, not a copy, so a caller's changes affect every id lookup
		/// here.
		/// </summary>
		public Dictionary<string, ItemState> GetStates()
		{
			return MyStateIds;
		}

		public void AddGroupId(object Value)
		{
			MyGroupIds.Add(Value);
		}

		/// <summary>
		/// Registration is keyed by the sprite's ScriptId. Sprites with a null or empty id are not
		/// registered, and an id already present keeps its first entry.
		/// </summary>
		public void AddScriptId(Sprite NewSprite, object Value)
		{
			string NewId = NewSprite.ScriptId;
			if (!string.IsNullOrEmpty(NewId) && !MyScriptIds.ContainsKey(NewId))
				MyScriptIds.Add(NewId, new ScriptIdDetails(NewSprite, Value));
		}

		public void RemoveScriptId(Sprite NewSprite)
		{
			string NewId = NewSprite.ScriptId;
			if (!string.IsNullOrEmpty(NewId) && MyScriptIds.ContainsKey(NewId))
				MyScriptIds.Remove(NewId);
		}

		/// <summary>
		/// Uses the dictionary indexer, so an unknown id throws KeyNotFoundException. It returns
		/// the ScriptIdDetails entry, not the object inside it; call ContainsScriptId first.
		/// </summary>
		public object GetScriptId(string NewId)
		{
			return MyScriptIds[NewId];
		}

		public bool ContainsScriptId(string NewId)
		{
			return MyScriptIds.ContainsKey(NewId);
		}

		/// <summary>
		/// Clears the script id, state id and group registries together. The sound cache is kept;
		/// ClearSounds releases that separately.
		/// </summary>
		public void ClearScriptIds()
		{
			MyScriptIds.Clear();
			MyStateIds.Clear();
			MyGroupIds.Clear();
		}

		/// <summary>
		/// Each player is stopped before it is disposed, and the dictionary is emptied only after
		/// the loop, so it is never changed while being enumerated.
		/// </summary>
		public void ClearSounds()
		{
			foreach (var CurrentSound in MySounds)
			{
				CurrentSound.Value.Stop();
				MySounds[CurrentSound.Key].Dispose();
			}
			MySounds.Clear();
		}

		/// <summary>
		/// Accepts an id found in either registry. Id-based script calls use this as their first
		/// gate, so an unknown id adds an error and the call does nothing.
		/// </summary>
		public bool TestScriptId(string NewId)
		{
			if (MyScriptIds.ContainsKey(NewId) || MyStateIds.ContainsKey(NewId))
				return true;
			// Appending string.Empty turns a null id into "" before it is placed in the message.
			AddError(Lang.Get("ErrorScriptIdNotFound", NewId + string.Empty));
			return false;
		}

		/// <summary>
		/// Stricter than TestScriptId: only a state id passes. A null or empty id, or an id that is
		/// a plain script id, reports a missing state id. An id in neither registry reports a
		/// missing script id.
		/// </summary>
		public bool TestStateId(string NewId)
		{
			if (string.IsNullOrEmpty(NewId))
			{
				AddError(Lang.Get("ErrorStateIdNotFound", NewId + string.Empty));
				return false;
			}
			if (MyStateIds.ContainsKey(NewId))
				return true;
			else if (MyScriptIds.ContainsKey(NewId))
			{
				AddError(Lang.Get("ErrorStateIdNotFound", NewId + string.Empty));
				return false;
			}
			AddError(Lang.Get("ErrorScriptIdNotFound", NewId + string.Empty));
			return false;
		}

		/// <summary>
		/// Script ids resolve to the stored object and state ids to the ItemState itself, so
		/// TestType on a state id sees the type name ItemState. An unknown id gives null.
		/// </summary>
		private object GetScriptObject(string ScriptId)
		{
			if (MyScriptIds.ContainsKey(ScriptId))
				return MyScriptIds[ScriptId].Object;
			else if (MyStateIds.ContainsKey(ScriptId))
				return MyStateIds[ScriptId];
			else
				return null;
		}

		private Sprite GetScriptSprite(string ScriptId)
		{
			if (MyScriptIds.ContainsKey(ScriptId))
				return MyScriptIds[ScriptId].Sprite;
			else if (MyStateIds.ContainsKey(ScriptId))
				return MyStateIds[ScriptId].Sprite;
			else
				return null;
		}

		/// <summary>
		/// Compares the exact runtime type name, so an instance of a subclass of ExpectedType fails
		/// the test. A null object fails as well, and the message names "null" as the actual type.
		/// </summary>
		public bool TestType(string FunctionName, object NewObject, string ExpectedType)
		{
			if ((NewObject != null) && (NewObject.GetType().Name == ExpectedType))
				return true;
			else
			{
				if (NewObject == null)
					AddError(Lang.Get("ErrorWrongType", FunctionName, ExpectedType, "null"));
				else
					AddError(Lang.Get("ErrorWrongType", FunctionName, ExpectedType, NewObject.GetType().Name));
				return false;
			}
		}

		/// <summary>
		/// Same test, but the message shows ErrorTypeName in place of the internal type name, for
		/// example "ToggleButton" while the check is for "Sprite".
		/// </summary>
		public bool TestType(string FunctionName, object NewObject, string ExpectedType, string ErrorTypeName)
		{
			if ((NewObject != null) && (NewObject.GetType().Name == ExpectedType))
				return true;
			else
			{
				if (NewObject == null)
					AddError(Lang.Get("ErrorWrongType", FunctionName, ErrorTypeName, "null"));
				else
					AddError(Lang.Get("ErrorWrongType", FunctionName, ErrorTypeName, NewObject.GetType().Name));
				return false;
			}
		}

		/// <summary>
		/// Fractional frames are kept, but OnPositionChanged fires only when the integer part
		/// changes. Going from 4.2 to 4.9 raises nothing, and 5.0 then raises the event with 5. The
		/// handler also receives MyMovie.CurrentScene.LastTime, so a current scene must exist when
		/// the integer position changes.
		/// </summary>
		public double Frame
		{
			get { return MyFrame; }
			set
			{
				MyFrame = value;
				// The cast truncates toward zero, so both 0.7 and -0.7 give position 0.
				int NewPosition = (int)MyFrame;
				if (NewPosition != MyLastPosition)
				{
					MyLastPosition = NewPosition;
					if (OnPositionChangedInternal != null)
						OnPositionChangedInternal(NewPosition, MyMovie.CurrentScene.LastTime);
				}
			}
		}

		public double StartFrame
		{
			get { return MyStartFrame; }
			set { MyStartFrame = value; }
		}

		public double EndFrame
		{
			get { return MyEndFrame; }
			set { MyEndFrame = value; }
		}

		/// <summary>
		/// Before any work starts, Name must be a String, Function a FunctionObject, and the
		/// library item must be an XMLFile whose LinkFile is not None; otherwise an error is added.
		/// Parsing runs in TOpenXML, started through HCSafeThread.Start with the name and function
		/// packed into an object array.
		/// </summary>
		[Declared(Foreign = true)]
		public void OpenXML(string Name, object Function)
		{
			if (TestType("OpenXML", Name, "String") && TestType("OpenXML", Function, "FunctionObject", "function(XML){...}"))
			{
				ILibraryItem XMLValue = MyMovie.Library[Name];
				if ((XMLValue != null) && (XMLValue.Type == LibraryItemTypes.XMLFile) && (((XMLFile)XMLValue).LinkFile != LinkOnlyFileTypes.None))
					HCSafeThread.Start(new VObject(TOpenXML), new object[2] { Name, Function });
				else
					AddError(Lang.Get("ErrorXMLNotFound", Name));
			}
		}

		[Declared(Foreign = true)]
		public void OpenXMLUrl(string Url, object Function)
		{
			if (TestType("OpenXMLUrl", Url, "String", "http://") && TestType("OpenXMLUrl", Function, "FunctionObject", "function(XML){...}"))
				HCSafeThread.Start(new VObject(TOpenXMLUrl), new object[2] { Url, Function });
		}

		/// <summary>
		/// Unpacks the array built by OpenXMLUrl in the same order, url first and function second.
		/// A load error is recorded, and OnXMLComplete is still raised with the ScriptXML, so the
		/// handler runs whether or not loading succeeded.
		/// </summary>
		private void TOpenXMLUrl(object OValues)
		{
			object[] Values = (object[])OValues;
			string Url = (string)Values[0];
			FunctionObject Function = (FunctionObject)Values[1];
			ScriptXML NewXML = new ScriptXML();
			NewXML.Function = Function;
			string Error = NewXML.Open(Url);
			if (!string.IsNullOrEmpty(Error))
				AddError(Error);
			if (OnXMLCompleteInternal != null)
				OnXMLCompleteInternal(NewXML);
		}

		/// <summary>
		/// Looks the library item up again by name and parses its XML text. As with the URL form, a
		/// parse error is recorded and OnXMLComplete is raised either way.
		/// </summary>
		private void TOpenXML(object OValues)
		{
			object[] Values = (object[])OValues;
			string Name = (string)Values[0];
			FunctionObject Function = (FunctionObject)Values[1];
			ScriptXML NewXML = new ScriptXML();
			NewXML.Function = Function;
			ILibraryItem XMLValue = MyMovie.Library[Name];
			XMLFile Value = (XMLFile)XMLValue;
			string Error = NewXML.Parse(Value.XML.ToString());
			if (!string.IsNullOrEmpty(Error))
				AddError(Error);
			if (OnXMLCompleteInternal != null)
				OnXMLCompleteInternal(NewXML);
		}

		/// <summary>
		/// Play and Stop also leave clip and loop mode. Pause and Resume only toggle Playing, so an
		/// active clip or loop continues after Resume.
		/// </summary>
		[Declared(Foreign = true)]
		public void Play()
		{
			InClip = false;
			InClipLoop = false;
			Playing = true;
		}

		[Declared(Foreign = true)]
		public void Stop()
		{
			InClip = false;
			InClipLoop = false;
			Playing = false;
		}

		[Declared(Foreign = true)]
		public void Pause()
		{
			Playing = false;
		}

		[Declared(Foreign = true)]
		public void Resume()
		{
			Playing = true;
		}

		/// <summary>
		/// Every Timeline call has the same shape: the id must be registered and must resolve to a
		/// Timeline, and then the call is forwarded with the id. The timeline object keeps its
		/// per-id state under that id. On failure the getters return 0.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelineSetTime(string ScriptID, double Value)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineSetTime", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.SetTime(ScriptID, Value);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelineSetFrame(string ScriptID, int Value)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineSetFrame", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.SetFrame(ScriptID, Value);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelineSetSpeed(string ScriptID, double Value)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineSetSpeed", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.SetSpeed(ScriptID, Value);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public double TimelineGetTime(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineGetTime", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				return NewTimeline.GetTime(ScriptID);
			}
			else
				return 0;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public int TimelineGetFrame(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineGetframe", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				return NewTimeline.GetFrame(ScriptID);
			}
			else
				return 0;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public double TimelineGetSpeed(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineGetSpeed", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				return NewTimeline.GetSpeed(ScriptID);
			}
			else
				return 0;
		}

		/// <summary>
		/// Changes Speed only when Keyboard.F5 is true; otherwise it adds the
		/// ErrorProVersionRequired message naming this call.
		/// </summary>
		[Declared(Foreign = true)]
		public void SetSpeed(double Value)
		{
			if (Keyboard.F5)
				Speed = Value;
			else
				AddError(Lang.Get("ErrorProVersionRequired", "SetSpeed"));
		}

		/// <summary>
		/// Under the same Keyboard.F5 condition. When it is false, the call adds an error and
		/// returns the default speed of 1.
		/// </summary>
		[Declared(Foreign = true)]
		public double GetSpeed()
		{
			if (Keyboard.F5)
				return Speed;
			else
			{
				AddError(Lang.Get("ErrorProVersionRequired", "GetSpeed"));
				return 1;
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelineGotoAndPlay(string ScriptID, double Value)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineGotoAndPlay", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.GotoAndPlay(ScriptID, Value);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelineGotoAndStop(string ScriptID, double Value)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineGotoAndStop", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.GotoAndStop(ScriptID, Value);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelinePlay(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("TimelinePlay", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.Play(ScriptID);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelinePause(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("TimelinePause", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.Pause(ScriptID);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelineResume(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineResume", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.Resume(ScriptID);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelineStop(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("TimelineStop", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.Stop(ScriptID);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelinePlayClip(string ScriptID, double Start, double End)
		{
			if (TestScriptId(ScriptID) && TestType("TimelinePlayClip", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.PlayClip(ScriptID, Start, End);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelinePlayLoop(string ScriptID, double Start, double End)
		{
			if (TestScriptId(ScriptID) && TestType("TimelinePlayLoop", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.PlayLoop(ScriptID, Start, End);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void TimelinePlayThenLoop(string ScriptID, double Start, double StartLoop, double End)
		{
			if (TestScriptId(ScriptID) && TestType("TimelinePlayThenLoop", GetScriptObject(ScriptID), "Timeline"))
			{
				Timeline NewTimeline = (Timeline)GetScriptObject(ScriptID);
				NewTimeline.PlayThenLoop(ScriptID, Start, StartLoop, End);
			}
		}

		/// <summary>
		/// The frame is set before Playing, so OnPositionChanged reaches handlers before
		/// OnPlayingChanged.
		/// </summary>
		[Declared(Foreign = true)]
		public void GotoAndPlay(double Value)
		{
			InClip = false;
			InClipLoop = false;
			Frame = Value;
			Playing = true;
		}

		/// <summary>
		/// The reverse order of GotoAndPlay: OnPlayingChanged(false) fires before the new position
		/// is reported.
		/// </summary>
		[Declared(Foreign = true)]
		public void GotoAndStop(double Value)
		{
			InClip = false;
			InClipLoop = false;
			Playing = false;
			Frame = Value;
		}

		/// <summary>
		/// Plays from Start to End in clip mode. StartFrame is left unchanged, since a clip has no
		/// loop start.
		/// </summary>
		[Declared(Foreign = true)]
		public void PlayClip(double Start, double End)
		{
			Frame = Start;
			MyEndFrame = End;
			InClip = true;
			InClipLoop = false;
			Playing = true;
		}

		/// <summary>
		/// StartFrame and EndFrame both become the loop bounds, and play begins at the loop start.
		/// </summary>
		[Declared(Foreign = true)]
		public void PlayLoop(double Start, double End)
		{
			MyStartFrame = Start;
			Frame = MyStartFrame;
			MyEndFrame = End;
			InClip = false;
			InClipLoop = true;
			Playing = true;
		}

		/// <summary>
		/// Frame is set from Start, and then StartFrame is overwritten with StartLoop. For example,
		/// PlayThenLoop(0, 20, 40) begins at frame 0 while StartFrame reports 20 and EndFrame 40.
		/// </summary>
		[Declared(Foreign = true)]
		public void PlayThenLoop(double Start, double StartLoop, double End)
		{
			MyStartFrame = Start;
			Frame = MyStartFrame;
			MyStartFrame = StartLoop;
			MyEndFrame = End;
			InClip = false;
			InClipLoop = true;
			Playing = true;
		}

		/// <summary>
		/// Forwards the text to OnAddDebug. AddError also routes every stored error through here.
		/// </summary>
		[Declared(Foreign = true)]
		public void Debug(string Message)
		{
			if (OnAddDebugInternal != null)
				OnAddDebugInternal(Message);
		}

		#region Input

		/// <summary>
		/// Builds a GET URL from the current scene's input values. Any existing query string is
		/// removed, then key=value pairs encoded with Tools.UrlEncode are joined with "&amp;". For
		/// example, "form.htm?x=1" with inputs name and age gives "form.htm?name=…&amp;age=…".
		/// Nothing happens without an OnOpenWebPage subscriber. If the scene has no inputs, the
		/// method throws an exception whose message is the key "~ErrorInputsNotFound".
		/// </summary>
		[Declared(Foreign = true)]
		public void SubmitGetUrl(string Url)
		{
			if (OnOpenWebPageInternal != null)
			{
				Dictionary<string, string> NewValues = GetSceneInputValues();
				if (NewValues.Count == 0)
					throw new Exception("~" + "ErrorInputsNotFound");
				if (Url == null)
					Url = string.Empty;
				// Substring cuts at the first '?', so a URL with no '?' is kept whole. A null URL
				// becomes "", which results in "?" followed by the pairs.
				int Index = Url.IndexOf('?');
				if (Index > -1)
					Url = Url.Substring(0, Index);
				Url += "?";
				foreach (var Value in NewValues)
				{
					// The last character is '?' only before the first pair, so '&' goes only
					// between pairs.
					if (Url[Url.Length - 1] != '?')
						Url += "&";
					Url += Tools.UrlEncode(Value.Key) + "=" + Tools.UrlEncode(Value.Value);
				}
				OnOpenWebPageInternal(Url, null, null);
			}
		}

		/// <summary>
		/// Same input collection and empty check as SubmitGetUrl, but the values are handed to the
		/// handler as a dictionary with the URL left unchanged.
		/// </summary>
		[Declared(Foreign = true)]
		public void SubmitPostUrl(string Url)
		{
			if (OnOpenWebPageInternal != null)
			{
				Dictionary<string, string> NewValues = GetSceneInputValues();
				if (NewValues.Count == 0)
					throw new Exception("~" + "ErrorInputsNotFound");
				OnOpenWebPageInternal(Url, null, NewValues);
			}
		}

		/// <summary>
		/// Unchecks every other option viewer in the current scene that shares the given viewer's
		/// OptionGroup, leaving only Option checked in its group. Only viewers registered with
		/// AddGroupId are considered.
		/// </summary>
		public void SetOption(InputCheckboxViewer Option)
		{
			if (MyMovie.CurrentScene != null)
			{
				InputCheckboxViewer NewCheckbox;
				for (int CurrentGroupId = 0; CurrentGroupId < MyGroupIds.Count; CurrentGroupId++)
				{
					if (MyGroupIds[CurrentGroupId] is InputCheckboxViewer)
					{
						NewCheckbox = (InputCheckboxViewer)MyGroupIds[CurrentGroupId];
						if ((CurrentSceneIndex == NewCheckbox.Scene) && NewCheckbox.Option && (NewCheckbox.OptionGroup == Option.OptionGroup) && (Option != NewCheckbox))
							NewCheckbox.UnCheck();
					}
				}
			}
		}

		/// <summary>
		/// Collects form values in two passes. The first pass walks every layer item of the current
		/// scene and adds text, select, hidden and password inputs, plus checked ungrouped
		/// checkboxes and options, keyed by their script id. The second pass adds one entry per
		/// option group, using the group name as the key and the content of the checked option as
		/// the value. A key already present is never overwritten, so the first item found for a key
		/// wins. Without a current scene, an empty dictionary is returned.
		/// </summary>
		private Dictionary<string, string> GetSceneInputValues()
		{
			Dictionary<string, string> Result = new Dictionary<string, string>();
			if (MyMovie.CurrentScene != null)
			{
				ILibraryItem NewValue;
				Sprite CurrentItem;
				InputCheckbox NewOption;
				//Get individual items first
				for (int CurrentLayerIndex = 0; CurrentLayerIndex < MyMovie.CurrentScene.LayerCount; CurrentLayerIndex++)
					for (int ItemIndex = 0; ItemIndex < MyMovie.CurrentScene[CurrentLayerIndex].Count; ItemIndex++)
					{
						CurrentItem = MyMovie.CurrentScene[CurrentLayerIndex][ItemIndex];
						// Items with a Count of 0 are skipped and never reach the library lookup.
						if (CurrentItem.Count > 0)
						{
							NewValue = MyMovie.Library[CurrentItem.ItemName];
							if (NewValue != null)
							{
								if ((NewValue.Type == LibraryItemTypes.InputSelect) || (NewValue.Type == LibraryItemTypes.InputText) || (NewValue.Type == LibraryItemTypes.InputMultilineText) || (NewValue.Type == LibraryItemTypes.InputPassword) || (NewValue.Type == LibraryItemTypes.InputHidden))
								{
									if (!string.IsNullOrEmpty(CurrentItem.ScriptId) && !Result.ContainsKey(CurrentItem.ScriptId))
										Result.Add(CurrentItem.ScriptId, InputGet(CurrentItem.ScriptId));
								}
								else if ((NewValue.Type == LibraryItemTypes.InputCheckbox) || (NewValue.Type == LibraryItemTypes.InputOption))
								{
									NewOption = (InputCheckbox)NewValue;
									// Grouped options are left to the second pass. InputGetChecked
									// and InputGet both go through TestScriptId, so an item whose
									// id was never registered adds an error here.
									if (string.IsNullOrEmpty((string)NewOption.OptionGroup) && !string.IsNullOrEmpty(CurrentItem.ScriptId) && !Result.ContainsKey(CurrentItem.ScriptId) && InputGetChecked(CurrentItem.ScriptId))
										Result.Add(CurrentItem.ScriptId, InputGet(CurrentItem.ScriptId));
								}
							}
						}
					}
				//Get option groups next
				InputCheckboxViewer NewCheckbox;
				// A group can appear only once, so if several options in a group are checked, the
				// first registered one supplies the value.
				for (int CurrentGroupId = 0; CurrentGroupId < MyGroupIds.Count; CurrentGroupId++)
				{
					if (MyGroupIds[CurrentGroupId] is InputCheckboxViewer)
					{
						NewCheckbox = (InputCheckboxViewer)MyGroupIds[CurrentGroupId];
						if ((CurrentSceneIndex == NewCheckbox.Scene) && NewCheckbox.Option && NewCheckbox.Checked && !string.IsNullOrEmpty(NewCheckbox.OptionGroup) && !Result.ContainsKey(NewCheckbox.OptionGroup))
							Result.Add(NewCheckbox.OptionGroup, NewCheckbox.InputCheckbox.Content);
					}
				}

			}
			return Result;
		}

		/// <summary>
		/// The URL navigation calls differ only in the target passed to OnOpenWebPage: none for
		/// GetUrl, "Top", "New", or a named frame. Without a subscriber they do nothing.
		/// </summary>
		[Declared(Foreign = true)]
		public void GetUrl(string Url)
		{
			if (OnOpenWebPageInternal != null)
				OnOpenWebPageInternal(Url, null, null);
		}

		[Declared(Foreign = true)]
		public string GetQueryString(string Name)
		{
			return null;
		}

		/// <summary>
		/// Opens the system handler for a mailto: URI built from the address.
		/// </summary>
		[Declared(Foreign = true)]
		public void GetEMail(string EMail)
		{
			Tools.OpenWebBrowser(new Uri("mailto:" + EMail));
		}

		[Declared(Foreign = true)]
		public void GetTopUrl(string Url)
		{
			if (OnOpenWebPageInternal != null)
				OnOpenWebPageInternal(Url, "Top", null);
		}

		[Declared(Foreign = true)]
		public void GetNewUrl(string Url)
		{
			if (OnOpenWebPageInternal != null)
				OnOpenWebPageInternal(Url, "New", null);
		}

		[Declared(Foreign = true)]
		public void GetFrameUrl(string Url, string Frame)
		{
			if (OnOpenWebPageInternal != null)
				OnOpenWebPageInternal(Url, Frame, null);
		}

		#endregion

		#region Window

		/// <summary>
		/// The movie's own size, from MyMovie. GetAvailableWidth and GetAvailableHeight instead
		/// return the host control's size.
		/// </summary>
		[Declared(Foreign = true)]
		public int GetMovieWidth()
		{
			return MyMovie.Width;
		}

		[Declared(Foreign = true)]
		public int GetMovieHeight()
		{
			return MyMovie.Height;
		}

		[Declared(Foreign = true)]
		public int GetAvailableWidth()
		{
			return MyControl.Width;
		}

		[Declared(Foreign = true)]
		public int GetAvailableHeight()
		{
			return MyControl.Height;
		}

		/// <summary>
		/// Returns the left edge of the visible area in movie units. GetZoom fills in the drawing
		/// offset x and the scale zx for the control's rectangle, so the left edge is -x/zx,
		/// rounded. For example, x = -50 and zx = 2 gives 25. With Clip set, the view is the movie
		/// itself and 0 is returned.
		/// </summary>
		[Declared(Foreign = true)]
		public int GetLeft()
		{
			if (MyMovie.Clip)
				return 0;
			double zx = 1, zy = 1;
			int x = 0, y = 0;
			MyMovie.GetZoom(new HCRectangle(0, 0, MyControl.Width, MyControl.Height), false, ref x, ref y, ref zx, ref zy);
			return (int)Math.Round(-x / zx);
		}

		[Declared(Foreign = true)]
		public int GetTop()
		{
			if (MyMovie.Clip)
				return 0;
			double zx = 1, zy = 1;
			int x = 0, y = 0;
			MyMovie.GetZoom(new HCRectangle(0, 0, MyControl.Width, MyControl.Height), false, ref x, ref y, ref zx, ref zy);
			return (int)Math.Round(-y / zx);
		}

		/// <summary>
		/// The control's width in movie units. An 800-pixel control at zoom 2 shows 400 units. With
		/// Clip set, the movie width is returned instead.
		/// </summary>
		[Declared(Foreign = true)]
		public int GetWidth()
		{
			if (MyMovie.Clip)
				return MyMovie.Width;
			double zx = 1, zy = 1;
			int x = 0, y = 0;
			MyMovie.GetZoom(new HCRectangle(0, 0, MyControl.Width, MyControl.Height), false, ref x, ref y, ref zx, ref zy);
			return (int)Math.Round(MyControl.Width / zx);
		}

		[Declared(Foreign = true)]
		public int GetHeight()
		{
			if (MyMovie.Clip)
				return MyMovie.Height;
			double zx = 1, zy = 1;
			int x = 0, y = 0;
			MyMovie.GetZoom(new HCRectangle(0, 0, MyControl.Width, MyControl.Height), false, ref x, ref y, ref zx, ref zy);
			return (int)Math.Round(MyControl.Height / zx);
		}

		/// <summary>
		/// These four queries return fixed values regardless of any state.
		/// </summary>
		[Declared(Foreign = true)]
		public bool IsMovieTop()
		{
			return true;
		}

		[Declared(Foreign = true)]
		public bool IsHippo()
		{
			return true;
		}

		[Declared(Foreign = true)]
		public bool IsMobile()
		{
			return false;
		}

		[Declared(Foreign = true)]
		public bool CanAutoPlay()
		{
			return true;
		}

		#endregion

		#region Button

		/// <summary>
		/// Sets the toggle and pressed flags, then runs the button's OnClick script, found through
		/// the sprite's library item, if one is set. The type check expects a Sprite, and the
		/// library item is then cast to Button.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ToggleButtonPress(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ToggleButtonPress", GetScriptObject(ScriptId), "Sprite", "ToggleButton"))
			{
				Sprite NewSprite = (Sprite)GetScriptObject(ScriptId);
				NewSprite.Toggle = true;
				NewSprite.Pressed = true;
				ILibraryItem NewValue = MyMovie.Library[NewSprite.ItemName];
				Button NewButton = (Button)NewValue;
				if (!string.IsNullOrEmpty(NewButton.OnClick))
					RunScript(ScriptId + "_OnClick", (string)NewButton.OnClick);
			}
		}

		/// <summary>
		/// Acts only on a pressed button. The OnRelease script runs only when the button has
		/// UseRelease set and a non-empty script.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ToggleButtonRelease(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ToggleButtonRelease", GetScriptObject(ScriptId), "Sprite", "ToggleButton"))
			{
				Sprite NewSprite = (Sprite)GetScriptObject(ScriptId);
				if (NewSprite.Pressed)
				{
					NewSprite.Toggle = false;
					NewSprite.Pressed = false;
					ILibraryItem NewValue = MyMovie.Library[NewSprite.ItemName];
					Button NewButton = (Button)NewValue;
					if (NewButton.UseRelease && !string.IsNullOrEmpty(NewButton.OnRelease))
						RunScript(ScriptId + "_OnRelease", (string)NewButton.OnRelease);
				}
			}
		}

		/// <summary>
		/// Flips the toggle based on its current value. Going off follows the release rules and
		/// going on follows the press rules, so each direction runs the matching script.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ToggleButtonToggle(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ToggleButtonToggle", GetScriptObject(ScriptId), "Sprite", "ToggleButton"))
			{
				Sprite NewSprite = (Sprite)GetScriptObject(ScriptId);
				ILibraryItem NewValue = MyMovie.Library[NewSprite.ItemName];
				Button NewButton = (Button)NewValue;
				if (NewSprite.Toggle)
				{
					NewSprite.Toggle = false;
					NewSprite.Pressed = false;
					if (((Button)NewValue).UseRelease && !string.IsNullOrEmpty(NewButton.OnRelease))
						RunScript(ScriptId + "_OnRelease", (string)NewButton.OnRelease);
				}
				else
				{
					NewSprite.Toggle = true;
					NewSprite.Pressed = true;
					if (!string.IsNullOrEmpty(NewButton.OnClick))
						RunScript(ScriptId + "_OnClick", (string)NewButton.OnClick);
				}
			}
		}

		/// <summary>
		/// Reports the Toggle flag rather than Pressed; the toggle calls in this class set both
		/// flags together.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public bool ToggleButtonPressed(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ToggleButtonPressed", GetScriptObject(ScriptId), "Sprite", "ToggleButton"))
			{
				Sprite NewSprite = (Sprite)GetScriptObject(ScriptId);
				ILibraryItem NewValue = MyMovie.Library[NewSprite.ItemName];
				return NewSprite.Toggle;
			}
			else
				return false;
		}

		/// <summary>
		/// Applies only when Keyboard.F5 is true, otherwise it adds the ErrorProVersionRequired
		/// message. When there is no form, the call is silently ignored.
		/// </summary>
		[Declared(Foreign = true)]
		public void Fullscreen(bool Show)
		{
			if (Keyboard.F5)
			{
				if (MyForm != null)
					MyForm.Fullscreen = Show;
			}
			else
				AddError(Lang.Get("ErrorProVersionRequired", "Fullscreen"));
		}

		[Declared(Foreign = true)]
		public void FullscreenToggle()
		{
			if (Keyboard.F5)
			{
				if (MyForm != null)
					MyForm.Fullscreen = !MyForm.Fullscreen;
			}
			else
				AddError(Lang.Get("ErrorProVersionRequired", "FullscreenToggle"));
		}

		#endregion

		#region YouTube

		/// <summary>
		/// The YouTube and Vimeo calls resolve the id to the matching player type and forward to
		/// it; closing just stops the player.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void CloseYouTube(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("CloseYouTube", GetScriptObject(ScriptId), "YouTubePlayer"))
			{
				YouTubePlayer NewPlayer = (YouTubePlayer)GetScriptObject(ScriptId);
				NewPlayer.Stop();
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void OpenYouTube(string ScriptId, string VideoId, bool Loop, bool AutoPlay, bool ShowControls)
		{
			if (TestScriptId(ScriptId) && TestType("OpenYouTube", GetScriptObject(ScriptId), "YouTubePlayer"))
			{
				YouTubePlayer NewPlayer = (YouTubePlayer)GetScriptObject(ScriptId);
				NewPlayer.Open(VideoId, Loop, AutoPlay, ShowControls);
			}
		}

		#endregion

		#region Vimeo

		[Declared(Foreign = true, HasScriptId = true)]
		public void CloseVimeo(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("CloseVimeo", GetScriptObject(ScriptId), "VimeoPlayer"))
			{
				VimeoPlayer NewPlayer = (VimeoPlayer)GetScriptObject(ScriptId);
				NewPlayer.Stop();
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void OpenVimeo(string ScriptId, string VideoId, bool Loop, bool AutoPlay)
		{
			if (TestScriptId(ScriptId) && TestType("OpenVimeo", GetScriptObject(ScriptId), "VimeoPlayer"))
			{
				VimeoPlayer NewPlayer = (VimeoPlayer)GetScriptObject(ScriptId);
				NewPlayer.Open(VideoId, Loop, AutoPlay);
			}
		}

		#endregion

		#region Pages

		/// <summary>
		/// ForceUrl loads the given address into the page viewer; ClosePage uses it with
		/// "about:blank".
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void OpenPage(string ScriptID, string Url)
		{
			if (TestScriptId(ScriptID) && TestType("OpenPage", GetScriptObject(ScriptID), "PageViewer"))
			{
				PageViewer NewPageViewer = (PageViewer)GetScriptObject(ScriptID);
				NewPageViewer.ForceUrl(Url);
			}
		}

		/// <summary>
		/// Runs the script by navigating the page viewer to a javascript: URL made from the text.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void PageExecute(string ScriptID, string Script)
		{
			if (TestScriptId(ScriptID) && TestType("PageExecute", GetScriptObject(ScriptID), "PageViewer"))
			{
				PageViewer NewPageViewer = (PageViewer)GetScriptObject(ScriptID);
				NewPageViewer.Navigate("javascript:" + Script, null);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ClosePage(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("ClosePage", GetScriptObject(ScriptID), "PageViewer"))
			{
				PageViewer NewPageViewer = (PageViewer)GetScriptObject(ScriptID);
				NewPageViewer.ForceUrl("about:blank");
			}
		}

		#endregion

		#region Text Boxes

		/// <summary>
		/// Two kinds of object are accepted. A TextBox library object keeps content per script id
		/// and gets the id passed along; a TextBoxViewer holds its content directly. Anything else
		/// fails the TextBoxViewer check and adds an error naming the localized "TextBox".
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void TextBoxSet(string ScriptID, string Text)
		{
			if (TestScriptId(ScriptID))
			{
				object NewSprite = GetScriptObject(ScriptID);
				if (NewSprite is TextBox)
				{
					TextBox Value = (TextBox)GetScriptObject(ScriptID);
					Value.SetContent(ScriptID, Text);
				}
				else if (TestType("TextBoxSet", NewSprite, "TextBoxViewer", Lang.Get("TextBox")))
				{
					TextBoxViewer Value = (TextBoxViewer)GetScriptObject(ScriptID);
					Value.Content = Text;
				}
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public string TextBoxGet(string ScriptID)
		{
			if (TestScriptId(ScriptID))
			{
				object NewSprite = GetScriptObject(ScriptID);
				if (NewSprite is TextBox)
				{
					TextBox Value = (TextBox)GetScriptObject(ScriptID);
					return Value.GetContent(ScriptID);
				}
				else if (TestType("TextBoxGet", NewSprite, "TextBoxViewer", Lang.Get("TextBox")))
				{
					TextBoxViewer Value = (TextBoxViewer)GetScriptObject(ScriptID);
					return Value.Content;
				}
			}
			return null;
		}

		/// <summary>
		/// A TextBox keeps a fractional size per id. A TextBoxViewer takes an int, rounded with
		/// Math.Round's default half-to-even rule, so 12.5 becomes 12 and 13.5 becomes 14.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void TextBoxSetFontSize(string ScriptID, double Value)
		{
			if (TestScriptId(ScriptID))
			{
				object NewSprite = GetScriptObject(ScriptID);
				if (NewSprite is TextBox)
				{
					TextBox NewValue = (TextBox)GetScriptObject(ScriptID);
					NewValue.SetFontSize(ScriptID, Value);
				}
				else if (TestType("TextBoxSetFontSize", NewSprite, "TextBoxViewer", Lang.Get("TextBox")))
				{
					TextBoxViewer NewValue = (TextBoxViewer)GetScriptObject(ScriptID);
					NewValue.FontSize = (int)Math.Round(Value);
				}
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public double TextBoxGetFontSize(string ScriptID)
		{
			if (TestScriptId(ScriptID))
			{
				object NewSprite = GetScriptObject(ScriptID);
				if (NewSprite is TextBox)
				{
					TextBox NewValue = (TextBox)GetScriptObject(ScriptID);
					return NewValue.GetFontSize(ScriptID);
				}
				else if (TestType("TextBoxGetFontSize", NewSprite, "TextBoxViewer", Lang.Get("TextBox")))
				{
					TextBoxViewer NewValue = (TextBoxViewer)GetScriptObject(ScriptID);
					return NewValue.FontSize;
				}
			}
			return 0;
		}

		#endregion

		#region Links

		/// <summary>
		/// Link calls accept only objects whose runtime type is named exactly Link, and they pass
		/// the script id on for per-id content and font size. The getters return null or 0 on
		/// failure.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void LinkSet(string ScriptID, string Text)
		{
			if (TestScriptId(ScriptID))
			{
				object NewSprite = GetScriptObject(ScriptID);
				if (TestType("LinkSet", NewSprite, "Link", Lang.Get("Link")))
				{
					Link NewValue = (Link)GetScriptObject(ScriptID);
					NewValue.SetContent(ScriptID, Text);
				}
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public string LinkGet(string ScriptID)
		{
			if (TestScriptId(ScriptID))
			{
				object NewSprite = GetScriptObject(ScriptID);
				if (TestType("LinkGet", NewSprite, "Link", Lang.Get("Link")))
				{
					Link NewValue = (Link)GetScriptObject(ScriptID);
					return NewValue.GetContent(ScriptID);
				}
			}
			return null;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void LinkSetFontSize(string ScriptID, double Value)
		{
			if (TestScriptId(ScriptID))
			{
				object NewSprite = GetScriptObject(ScriptID);
				if (TestType("LinkSetFontSize", NewSprite, "Link", Lang.Get("Link")))
				{
					Link NewValue = (Link)GetScriptObject(ScriptID);
					NewValue.SetFontSize(ScriptID, Value);
				}
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public double LinkGetFontSize(string ScriptID)
		{
			if (TestScriptId(ScriptID))
			{
				object NewSprite = GetScriptObject(ScriptID);
				if (TestType("LinkGetFontSize", NewSprite, "Link", Lang.Get("Link")))
				{
					Link NewValue = (Link)GetScriptObject(ScriptID);
					return NewValue.GetFontSize(ScriptID);
				}
			}
			return 0;
		}

		#endregion

		#region HTML

		/// <summary>
		/// HTMLItem calls follow the same pattern, forwarding with the id.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void HTMLSet(string ScriptID, string Text)
		{
			if (TestScriptId(ScriptID) && TestType("HTMLSet", GetScriptObject(ScriptID), "HTMLItem", Lang.Get("HTMLItem")))
			{
				HTMLItem NewValue = (HTMLItem)GetScriptObject(ScriptID);
				NewValue.SetContent(ScriptID, Text);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public string HTMLGet(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("HTMLGet", GetScriptObject(ScriptID), "HTMLItem", Lang.Get("HTMLItem")))
			{
				HTMLItem NewValue = (HTMLItem)GetScriptObject(ScriptID);
				return NewValue.GetContent(ScriptID);
			}
			return null;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void HTMLSetColor(string ScriptID, string Color)
		{
			if (TestScriptId(ScriptID) && TestType("HTMLSetColor", GetScriptObject(ScriptID), "HTMLItem", Lang.Get("HTMLItem")))
			{
				HTMLItem NewValue = (HTMLItem)GetScriptObject(ScriptID);
				// Color text is converted by Tools.ToColor with black as the fallback;
				// HTMLGetColor converts back through Tools.FromColor.
				NewValue.SetColor(ScriptID, Tools.ToColor(Color, HCColors.Black));
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public string HTMLGetColor(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("HTMLGetColor", GetScriptObject(ScriptID), "HTMLItem", Lang.Get("HTMLItem")))
			{
				HTMLItem NewValue = (HTMLItem)GetScriptObject(ScriptID);
				return Tools.FromColor(NewValue.GetColor(ScriptID));
			}
			return null;
		}

		#endregion

		#region Input

		/// <summary>
		/// Hidden, select and checkbox viewers take the text as content. Any other type must be an
		/// InputTextViewer, or the call adds an error.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void InputSet(string ScriptID, string Text)
		{
			// Fetched before the id is tested. For an unknown id this is null, and TestScriptId
			// then stops the call.
			object oNewValue = GetScriptObject(ScriptID);
			if (TestScriptId(ScriptID))
			{
				if (oNewValue is InputHiddenViewer)
				{
					InputHiddenViewer NewValue = (InputHiddenViewer)GetScriptObject(ScriptID);
					NewValue.Content = Text;
				}
				else if (oNewValue is InputSelectViewer)
				{
					InputSelectViewer NewValue = (InputSelectViewer)GetScriptObject(ScriptID);
					NewValue.Content = Text;
				}
				else if (oNewValue is InputCheckboxViewer)
				{
					InputCheckboxViewer NewValue = (InputCheckboxViewer)GetScriptObject(ScriptID);
					NewValue.Content = Text;
				}
				else if (TestType("InputGet", GetScriptObject(ScriptID), "InputTextViewer", "Input"))
				{
					InputTextViewer NewValue = (InputTextViewer)GetScriptObject(ScriptID);
					NewValue.Content = Text;
				}
			}
		}

		/// <summary>
		/// Reads content the same way as InputSet. A text input still showing its placeholder
		/// returns an empty string, so a hint text is never submitted as a value. Failure returns
		/// null.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public string InputGet(string ScriptID)
		{
			object oNewValue = GetScriptObject(ScriptID);
			if (TestScriptId(ScriptID))
			{
				if (oNewValue is InputHiddenViewer)
				{
					InputHiddenViewer NewValue = (InputHiddenViewer)GetScriptObject(ScriptID);
					return NewValue.Content;
				}
				else if (oNewValue is InputSelectViewer)
				{
					InputSelectViewer NewValue = (InputSelectViewer)GetScriptObject(ScriptID);
					return NewValue.Content;
				}
				else if (oNewValue is InputCheckboxViewer)
				{
					InputCheckboxViewer NewValue = (InputCheckboxViewer)GetScriptObject(ScriptID);
					return NewValue.Content;
				}
				else if (TestType("InputGet", GetScriptObject(ScriptID), "InputTextViewer", "Input"))
				{
					InputTextViewer NewValue = (InputTextViewer)GetScriptObject(ScriptID);
					if (NewValue.Content == NewValue.InputText.PlaceHolder)
						return string.Empty;
					else
						return NewValue.Content;
				}
			}
			return null;
		}

		/// <summary>
		/// Only an InputCheckboxViewer passes; any other type adds an error and returns false.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public bool InputGetChecked(string ScriptID)
		{
			if (TestScriptId(ScriptID) && TestType("InputGetChecked", GetScriptObject(ScriptID), "InputCheckboxViewer", "Input"))
			{
				InputCheckboxViewer NewValue = (InputCheckboxViewer)GetScriptObject(ScriptID);
				return NewValue.Checked;
			}
			return false;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void InputSetChecked(string ScriptID, bool Value)
		{
			if (TestScriptId(ScriptID) && TestType("InputGetChecked", GetScriptObject(ScriptID), "InputCheckboxViewer", "Input"))
			{
				InputCheckboxViewer NewValue = (InputCheckboxViewer)GetScriptObject(ScriptID);
				NewValue.Checked = Value;
			}
		}

		/// <summary>
		/// Checkbox and select viewers use Focus and text viewers use InputFocus. A hidden input is
		/// not handled here and fails the text viewer check with an error.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void InputFocus(string ScriptID)
		{
			object oNewValue = GetScriptObject(ScriptID);
			if (TestScriptId(ScriptID))
			{
				if (oNewValue is InputCheckboxViewer)
				{
					InputCheckboxViewer NewValue = (InputCheckboxViewer)GetScriptObject(ScriptID);
					NewValue.Focus();
				}
				else if (oNewValue is InputSelectViewer)
				{
					InputSelectViewer NewValue = (InputSelectViewer)GetScriptObject(ScriptID);
					NewValue.Focus();
				}
				else if (TestType("InputGet", GetScriptObject(ScriptID), "InputTextViewer", "Input"))
				{
					InputTextViewer NewValue = (InputTextViewer)GetScriptObject(ScriptID);
					NewValue.InputFocus();
				}
			}
		}

		#endregion

		#region Cookies

		/// <summary>
		/// Cookie calls go straight to the movie's cookie store, with no checks here.
		/// </summary>
		[Declared(Foreign = true)]
		public void SetCookie(string Name, string Text, int Days)
		{
			MyMovie.Cookies.SetCookie(Name, Text, Days);
		}

		[Declared(Foreign = true)]
		public string GetCookie(string Name)
		{
			return MyMovie.Cookies.GetCookie(Name);
		}

		[Declared(Foreign = true)]
		public void RemoveCookie(string Name)
		{
			MyMovie.Cookies.RemoveCookie(Name);
		}

		#endregion

		#region Scenes

		/// <summary>
		/// Script scene indexes are one-based. With 5 scenes, Index 3 moves to MyMovie[2]. Values
		/// outside 1 to SceneCount add an error that includes the valid range.
		/// </summary>
		[Declared(Foreign = true)]
		public void GotoSceneIndex(int Index)
		{
			if ((Index > 0) && (Index <= MyMovie.SceneCount))
				SetSceneIndex(Index);
			else
				AddError(Lang.Get("ErrorIndexOutOfRange", Index, 1, MyMovie.SceneCount));
		}

		/// <summary>
		/// The order matters. The movie moves first, then CurrentSceneIndex raises OnSceneChanged
		/// with a fresh StartScene, and finally Frame = 0 reports the new position. Clip and loop
		/// flags are cleared first so they do not carry into the new scene.
		/// </summary>
		private void SetSceneIndex(int Index)
		{
			InClip = false;
			InClipLoop = false;
			MyMovie.MoveToScene(MyMovie[Index - 1]);
			CurrentSceneIndex = (Index - 1);
			Frame = 0;
		}

		/// <summary>
		/// Takes the first scene whose Name matches exactly, with the same step order as
		/// SetSceneIndex. When nothing matches, an error is added, but clip and loop flags have
		/// already been cleared.
		/// </summary>
		[Declared(Foreign = true)]
		public void GotoSceneName(string Name)
		{
			InClip = false;
			InClipLoop = false;
			for (int CurrentIndex = 0; CurrentIndex < MyMovie.SceneCount; CurrentIndex++)
				if (MyMovie[CurrentIndex].Name == Name)
				{
					MyMovie.MoveToScene(MyMovie[CurrentIndex]);
					CurrentSceneIndex = CurrentIndex;
					Frame = 0;
					return;
				}
			AddError(Lang.Get("ErrorNameNotFound", Name));
		}

		[Declared(Foreign = true)]
		public void SceneFirst()
		{
			InClip = false;
			InClipLoop = false;
			MyMovie.MoveToScene(MyMovie[0]);
			CurrentSceneIndex = 0;
			Frame = 0;
		}

		/// <summary>
		/// Takes the scene at SceneCount - 1 as the last scene.
		/// </summary>
		[Declared(Foreign = true)]
		public void SceneLast()
		{
			InClip = false;
			InClipLoop = false;
			MyMovie.MoveToScene(MyMovie[MyMovie.SceneCount - 1]);
			CurrentSceneIndex = (MyMovie.SceneCount - 1);
			Frame = 0;
		}

		/// <summary>
		/// Finds the current scene's position by reference and moves one forward, wrapping from the
		/// last scene to the first. With 4 scenes, index 3 goes to 0. If the current scene is not
		/// in the list, only the clip flags change.
		/// </summary>
		[Declared(Foreign = true)]
		public void SceneNext()
		{
			InClip = false;
			InClipLoop = false;
			for (int CurrentIndex = 0; CurrentIndex < MyMovie.SceneCount; CurrentIndex++)
				if (MyMovie[CurrentIndex] == MyMovie.CurrentScene)
				{
					int SearchIndex = CurrentIndex + 1;
					if (SearchIndex >= MyMovie.SceneCount)
						SearchIndex = 0;
					MyMovie.MoveToScene(MyMovie[SearchIndex]);
					CurrentSceneIndex = SearchIndex;
					Frame = 0;
					break;
				}
		}

		/// <summary>
		/// Mirror of SceneNext: index 0 wraps to SceneCount - 1.
		/// </summary>
		[Declared(Foreign = true)]
		public void ScenePrevious()
		{
			InClip = false;
			InClipLoop = false;
			for (int CurrentIndex = 0; CurrentIndex < MyMovie.SceneCount; CurrentIndex++)
				if (MyMovie[CurrentIndex] == MyMovie.CurrentScene)
				{
					int SearchIndex = CurrentIndex - 1;
					if (SearchIndex < 0)
						SearchIndex = MyMovie.SceneCount - 1;
					MyMovie.MoveToScene(MyMovie[SearchIndex]);
					CurrentSceneIndex = SearchIndex;
					Frame = 0;
					break;
				}
		}

		/// <summary>
		/// The scene plays its sounds through the shared player cache, so later SoundStop or
		/// SoundPause calls by name reach those players. A non-null string result is recorded as an
		/// error.
		/// </summary>
		public void PlayFrameSounds(int NewPlaySounds)
		{
			string Error = MyMovie.CurrentScene.PlaySounds(NewPlaySounds, MySounds);
			if (Error != null)
				AddError(Error);
		}

		/// <summary>
		/// Like PlayFrameSounds, but for a timeline's sounds.
		/// </summary>
		public void PlayTimelineSounds(Timeline NewTimeline)
		{
			string Error = NewTimeline.PlaySounds(MySounds);
			if (Error != null)
				AddError(Error);
		}
		#endregion

		#region Sounds

		/// <summary>
		/// Stop and Pause act only on players already cached; an unknown sound name is silently
		/// ignored and no player is created.
		/// </summary>
		[Declared(Foreign = true)]
		public void SoundStop(string Sound)
		{
			if (MySounds.ContainsKey(Sound))
				MySounds[Sound].Stop();
		}

		[Declared(Foreign = true)]
		public void SoundPause(string Sound)
		{
			if (MySounds.ContainsKey(Sound))
				MySounds[Sound].Pause();
		}

		/// <summary>
		/// A sound with no cached player is started from the beginning without looping, which also
		/// creates and caches its player.
		/// </summary>
		[Declared(Foreign = true)]
		public void SoundResume(string Sound)
		{
			if (MySounds.ContainsKey(Sound))
				MySounds[Sound].Resume();
			else
				SoundPlay(Sound, false);
		}

		/// <summary>
		/// Starts the sound whether or not its player is already cached; GetSoundPlayer reports any
		/// failure, and the call then does nothing.
		/// </summary>
		[Declared(Foreign = true)]
		public void SoundPlay(string Sound, bool Loop)
		{
			AudioPlayer Player = GetSoundPlayer(Sound);
			if (Player != null)
			{
				if (Loop)
					Player.PlayLoop();
				else
					Player.Play();
			}
		}

		/// <summary>
		/// Returns the cached player for a sound name, or builds one. Embedded sounds are built
		/// from the library item's bytes. Linked sounds are fetched through HCCache as "mp3" data
		/// from MP3Url. A new player is cached even if it reports an error, so the error is
		/// recorded once and later calls reuse that player. Names that are missing from the library
		/// or are not sound items add ErrorSoundNotFound and return null.
		/// </summary>
		AudioPlayer GetSoundPlayer(string Sound)
		{
			AudioPlayer Player = null;
			if (MyMovie.Library.Contains(Sound))
			{
				ILibraryItem LibraryValue = MyMovie.Library.Items[Sound];
				if (LibraryValue.Type == LibraryItemTypes.Sound)
				{
					if (MySounds.ContainsKey(Sound))
						Player = MySounds[Sound];
					else
					{
						byte[] Value = (byte[])((SoundItem)LibraryValue).Value;
						Player = new AudioPlayer(Value);
						if (Player.HasError)
							AddError(Player.Error);
						// The key cannot already be present here, because ContainsKey was checked
						// above, so Add does not throw.
						MySounds.Add(Sound, Player);
					}
				}
				else if (LibraryValue.Type == LibraryItemTypes.SoundLink)
				{
					SoundItem Value = (SoundItem)LibraryValue;
					if (!string.IsNullOrEmpty(Value.MP3Url))
					{
						if (MySounds.ContainsKey(Sound))
							Player = MySounds[Sound];
						else
						{
							if (string.IsNullOrEmpty(Value.MP3Url))
							{
								Player = new AudioPlayer();
								MySounds.Add(Sound, Player);
							}
							else
							{
								string Error = null;
								string Data = HCCache.Get(Value.MP3Url, "mp3", ref Error);
								// A null result from the download adds an error and caches
								// nothing, so the next call for this sound tries the download
								// again.
								if (Data != null)
								{
									Player = new AudioPlayer(Data);
									if (Player.HasError)
										AddError(Player.Error);
									else if (Error != null)
										AddError(Error);
									MySounds.Add(Sound, Player);
								}
								else
									AddError(Lang.Get("ErrorSoundDownloading"));
							}
						}
					}
				}
				else
					AddError(Lang.Get("ErrorSoundNotFound", Sound));
			}
			else
				AddError(Lang.Get("ErrorSoundNotFound", Sound));
			return Player;
		}

		/// <summary>
		/// The sound getters return -1 when no player can be obtained. They create and cache a
		/// player on first use without starting playback.
		/// </summary>
		[Declared(Foreign = true)]
		public double SoundGetDuration(string Sound)
		{
			AudioPlayer Player = GetSoundPlayer(Sound);
			if (Player != null)
				return Player.Duration;
			else
				return -1;
		}

		[Declared(Foreign = true)]
		public double SoundGetPosition(string Sound)
		{
			AudioPlayer Player = GetSoundPlayer(Sound);
			if (Player != null)
				return Player.CurrentPosition;
			else
				return -1;
		}

		[Declared(Foreign = true)]
		public void SoundSetPosition(string Sound, double Seconds)
		{
			AudioPlayer Player = GetSoundPlayer(Sound);
			if (Player != null)
				Player.CurrentPosition = Seconds;
		}

		[Declared(Foreign = true)]
		public double SoundGetVolume(string Sound)
		{
			AudioPlayer Player = GetSoundPlayer(Sound);
			if (Player != null)
				return Player.Volume;
			else
				return -1;
		}

		/// <summary>
		/// The sound setters do nothing when no player can be obtained.
		/// </summary>
		[Declared(Foreign = true)]
		public void SoundSetVolume(string Sound, int Volume)
		{
			AudioPlayer Player = GetSoundPlayer(Sound);
			if (Player != null)
				Player.Volume = Volume;
		}

		#endregion

		#region Time, Scene and Movie

		/// <summary>
		/// GetTime and SetTime read and write the frame field directly. Unlike the Frame property,
		/// they never raise OnPositionChanged.
		/// </summary>
		[Declared(Foreign = true)]
		public double GetTime()
		{
			return MyFrame;
		}

		[Declared(Foreign = true)]
		public void SetTime(double value)
		{
			MyFrame = value;
		}
		/// <summary>
		/// Truncates toward zero: frame 7.9 gives 7.
		/// </summary>
		[Declared(Foreign = true)]
		public int GetFrame()
		{
			return (int)MyFrame;
		}

		[Declared(Foreign = true)]
		public void SetFrame(int value)
		{
			MyFrame = value;
		}

		/// <summary>
		/// One-based index of the current scene, found by reference. If the current scene is not in
		/// the list, an exception with a localized message is thrown.
		/// </summary>
		[Declared(Foreign = true)]
		public int GetSceneIndex()
		{
			for (int i = 0; i < MyMovie.SceneCount; i++)
				if (MyMovie[i] == MyMovie.CurrentScene)
					return (int)(i + 1);
			throw new Exception((string)new LangText("~" + "ErrorVariableGet"));
		}

		[Declared(Foreign = true)]
		public string GetSceneName()
		{
			for (int i = 0; i < MyMovie.SceneCount; i++)
				if (MyMovie[i] == MyMovie.CurrentScene)
					return MyMovie[i].Name;
			throw new Exception((string)new LangText("~" + "ErrorVariableGet"));
		}

		#endregion

		#region Video

		/// <summary>
		/// Stop followed by rewinding to 0. VideoPause also calls Stop but keeps the position, and
		/// VideoPlay rewinds and then resumes.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void VideoStop(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("VideoStop", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				NewPlayer.Stop();
				NewPlayer.Position = 0;
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void VideoPlay(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("VideoPlay", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				NewPlayer.Position = 0;
				NewPlayer.Resume();
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void VideoResume(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("VideoResume", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				NewPlayer.Resume();
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void VideoPause(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("VideoPause", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				NewPlayer.Stop();
			}
		}

		/// <summary>
		/// Returns "maybe" whatever the extension.
		/// </summary>
		[Declared(Foreign = true)]
		public string VideoCanPlay(string Extension)
		{
			return "maybe";
		}

		/// <summary>
		/// The video getters return -1 when the id or type check fails.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public double VideoGetDuration(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("VideoGetDuration", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				return NewPlayer.Duration;
			}
			else
				return -1;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public double VideoGetPosition(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("VideoGetPosition", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				return NewPlayer.Position;
			}
			else
				return -1;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void VideoSetPosition(string ScriptId, double Seconds)
		{
			if (TestScriptId(ScriptId) && TestType("VideoSetPosition", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				NewPlayer.Position = Seconds;
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public double VideoGetVolume(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("VideoGetVolume", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				return NewPlayer.Volume;
			}
			else
				return -1;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void VideoSetVolume(string ScriptId, int Volume)
		{
			if (TestScriptId(ScriptId) && TestType("VideoSetVolume", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				NewPlayer.Volume = Volume;
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void OpenVideo(string ScriptId, string MP4Url, bool Loop, bool AutoPlay, bool ShowControls)
		{
			if (TestScriptId(ScriptId) && TestType("OpenVideo", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				NewPlayer.Open(MP4Url, Loop, AutoPlay, ShowControls);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void CloseVideo(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("CloseVideo", GetScriptObject(ScriptId), "VideoViewer"))
			{
				VideoViewer NewPlayer = (VideoViewer)GetScriptObject(ScriptId);
				NewPlayer.Close();
			}
		}

		#endregion

		#region Image Grid Viewer

		/// <summary>
		/// ScrollBy adds to the current offsets, while ScrollTo replaces them.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageGridScrollBy(string ScriptId, int X, int Y)
		{
			if (TestScriptId(ScriptId) && TestType("OpenImageGridIndex", GetScriptObject(ScriptId), "ImageGridViewer"))
			{
				ImageGridViewer NewViewer = (ImageGridViewer)GetScriptObject(ScriptId);
				NewViewer.ScrollX += X;
				NewViewer.ScrollY += Y;
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageGridScrollTo(string ScriptId, int X, int Y)
		{
			if (TestScriptId(ScriptId) && TestType("OpenImageGridIndex", GetScriptObject(ScriptId), "ImageGridViewer"))
			{
				ImageGridViewer NewViewer = (ImageGridViewer)GetScriptObject(ScriptId);
				NewViewer.ScrollX = X;
				NewViewer.ScrollY = Y;
			}
		}

		#endregion

		#region Scrolling

		/// <summary>
		/// The boolean tells the OnScroll handler how to read X and Y: true for a relative move
		/// (ScrollBy), false for an absolute position (ScrollTo).
		/// </summary>
		[Declared(Foreign = true)]
		public void ScrollBy(int X, int Y)
		{
			if (OnScrollInternal != null)
				OnScrollInternal(true, X, Y);
		}

		[Declared(Foreign = true)]
		public void ScrollTo(int X, int Y)
		{
			if (OnScrollInternal != null)
				OnScrollInternal(false, X, Y);
		}

		#endregion

		#region Image Viewers

		/// <summary>
		/// Script image indexes are one-based and the viewers' are zero-based. Index 1 opens viewer
		/// index 0, and ImageViewerGetIndex adds the 1 back.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void OpenImageViewerIndex(string ScriptId, int Index)
		{
			if (TestScriptId(ScriptId) && TestType("OpenImageViewerIndex", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				NewViewer.OpenIndex(ScriptId, (Index - 1));
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void OpenImageViewerImage(string ScriptId, string Image)
		{
			if (TestScriptId(ScriptId) && TestType("OpenImageViewerImage", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				NewViewer.OpenImage(ScriptId, Image);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageViewerSetIndex(string ScriptId, int Index)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerSetIndex", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				NewViewer.OpenIndex(ScriptId, (Index - 1));
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageViewerSetImage(string ScriptId, string Image)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerSetImage", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				NewViewer.OpenImage(ScriptId, Image);
			}
		}

		/// <summary>
		/// A viewer index of 0 is reported to the script as 1. A failed check returns 0, which
		/// therefore never matches a valid one-based index.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public int ImageViewerGetIndex(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerGetIndex", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				return NewViewer.GetIndex(ScriptId) + 1;
			}
			else
				return 0;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public string ImageViewerGetImage(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerGetImage", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				return NewViewer.GetImage(ScriptId);
			}
			else
				return null;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public int ImageSequenceGetIndex(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceGetIndex", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				return NewSequence.GetIndex(ScriptId) + 1;
			}
			else
				return 0;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public double ImageSequenceGetSpeed(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceGetSpeed", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				return NewSequence.GetSpeed(ScriptId);
			}
			else
				return 0;
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public string ImageSequenceGetImage(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceGetImage", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				return NewSequence.GetImage(ScriptId);
			}
			else
				return null;
		}

		/// <summary>
		/// Marks this id's viewer state as playing. If the state is waiting, its state time is set
		/// to the viewer's WaitLength.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageViewerPlay(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerPlay", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				ImageViewerState NewValue = NewViewer.GetIdDetails(ScriptId);
				NewValue.CurrentPlaying = true;
				if (NewValue.CurrentState == ImageViewState.Waiting)
					NewValue.CurrentStateTime = NewViewer.WaitLength;
			}
		}

		/// <summary>
		/// Only clears the playing flag on this id's state; the shown image stays as it is.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageViewerStop(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerStop", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				ImageViewerState NewValue = NewViewer.GetIdDetails(ScriptId);
				NewValue.CurrentPlaying = false;
			}
		}

		/// <summary>
		/// The AddUrl calls forward the display name and address to the viewer or sequence, under
		/// this script id.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageViewerAddUrl(string ScriptId, string Name, string Url)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerAddUrl", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				NewViewer.AddUrl(ScriptId, Name, Url);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequenceAddUrl(string ScriptId, string Name, string Url)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceAddUrl", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewImage = (ImageSequence)GetScriptObject(ScriptId);
				NewImage.AddUrl(ScriptId, Name, Url);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageViewerFirst(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerFirst", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				NewViewer.First(ScriptId);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageViewerLast(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerLast", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				NewViewer.Last(ScriptId);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageViewerNext(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerNext", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				NewViewer.Next(ScriptId);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageViewerPrevious(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageViewerPrevious", GetScriptObject(ScriptId), "ImageViewer"))
			{
				ImageViewer NewViewer = (ImageViewer)GetScriptObject(ScriptId);
				NewViewer.Previous(ScriptId);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequenceSetIndex(string ScriptId, int Index)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceSetIndex", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				NewSequence.OpenIndex(ScriptId, (Index - 1));
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequenceSetSpeed(string ScriptId, double Speed)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceSetSpeed", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				NewSequence.SetSpeed(ScriptId, Speed);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequenceSetImage(string ScriptId, string Image)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceSetImage", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				NewSequence.OpenImage(ScriptId, Image);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void OpenImageSequenceIndex(string ScriptId, int Index)
		{
			if (TestScriptId(ScriptId) && TestType("OpenImageSequenceIndex", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				NewSequence.OpenIndex(ScriptId, (Index - 1));
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void OpenImageSequenceImage(string ScriptId, string Image)
		{
			if (TestScriptId(ScriptId) && TestType("OpenImageSequenceImage", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				NewSequence.OpenImage(ScriptId, Image);
			}
		}

		/// <summary>
		/// Unlike ImageViewerPlay, this only sets the playing flag and does not touch the state
		/// time.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequencePlay(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequencePlay", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				ImageViewerState NewValue = NewSequence.GetIdDetails(ScriptId);
				NewValue.CurrentPlaying = true;
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequenceStop(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceStop", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				ImageViewerState NewValue = NewSequence.GetIdDetails(ScriptId);
				NewValue.CurrentPlaying = false;
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequenceFirst(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceFirst", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				NewSequence.First(ScriptId);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequenceLast(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceLast", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				NewSequence.Last(ScriptId);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequenceNext(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequenceNext", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				NewSequence.Next(ScriptId);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ImageSequencePrevious(string ScriptId)
		{
			if (TestScriptId(ScriptId) && TestType("ImageSequencePrevious", GetScriptObject(ScriptId), "ImageSequence"))
			{
				ImageSequence NewSequence = (ImageSequence)GetScriptObject(ScriptId);
				NewSequence.Previous(ScriptId);
			}
		}

		#endregion

		#region Player Level

		/// <summary>
		/// The four item ordering calls reorder the sprite within its parent's player-level order:
		/// to the bottom, to the top, or one step up or down.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ItemMoveToBack(string ScriptId)
		{
			if (TestScriptId(ScriptId))
			{
				// GetScriptSprite returns the sprite for a script id, or else the sprite of the
				// state registered under that id.
				Sprite Sprite = GetScriptSprite(ScriptId);
				Sprite.Parent.PlayerMoveToBottom(Sprite);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ItemMoveToFront(string ScriptId)
		{
			if (TestScriptId(ScriptId))
			{
				Sprite Sprite = GetScriptSprite(ScriptId);
				Sprite.Parent.PlayerMoveToTop(Sprite);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ItemMoveForward(string ScriptId)
		{
			if (TestScriptId(ScriptId))
			{
				Sprite Sprite = GetScriptSprite(ScriptId);
				Sprite.Parent.PlayerMoveUp(Sprite);
			}
		}

		[Declared(Foreign = true, HasScriptId = true)]
		public void ItemMoveBackward(string ScriptId)
		{
			if (TestScriptId(ScriptId))
			{
				Sprite Sprite = GetScriptSprite(ScriptId);
				Sprite.Parent.PlayerMoveDown(Sprite);
			}
		}

		/// <summary>
		/// Only state ids pass TestStateId. The sprite is deleted through its parent, and
		/// OnRemoveSprite then receives the sprite and the state's scene. The entry in MyStateIds
		/// is left in place by this method.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public void ItemDelete(string ScriptId)
		{
			if (TestStateId(ScriptId))
			{
				ItemState State = MyStateIds[ScriptId];
				State.Sprite.Parent.PlayerDelete(State.Sprite);
				if (OnRemoveSpriteInternal != null)
					OnRemoveSpriteInternal(State.Sprite, State.Scene);
			}
		}

		/// <summary>
		/// Copies a state item under a new id and returns the new ItemState, or null on failure.
		/// </summary>
		[Declared(Foreign = true, HasScriptId = true)]
		public ItemState ItemDuplicate(string ScriptId, string NewScriptId)
		{
			if (TestStateId(ScriptId))
			{
				// An empty new id returns null without an error; an id already used in either
				// registry adds ErrorScriptIdExists.
				if (string.IsNullOrEmpty(NewScriptId))
					return null;
				else if (MyScriptIds.ContainsKey(NewScriptId) || MyStateIds.ContainsKey(NewScriptId))
				{
					AddError(Lang.Get("ErrorScriptIdExists"));
					return null;
				}
				else
				{
					ItemState OldState = MyStateIds[ScriptId];
					// The sprite is duplicated and given the new script id before the state is
					// duplicated and linked to it, so OnAddSprite receives a sprite whose id and
					// state are already set.
					Sprite NewSprite = OldState.Sprite.Parent.PlayerDuplicate(OldState.Sprite);
					NewSprite.PlayerSetScriptId(NewScriptId);
					ItemState NewState = MyStateIds[ScriptId].Duplicate(NewSprite);
					NewSprite.State = NewState;
					if (OnAddSpriteInternal != null)
						OnAddSpriteInternal(NewSprite, NewState.Scene);
					// When the original item comes from a Timeline library item, the new sprite is
					// added to that timeline's states as well.
					ILibraryItem LibraryValue = MyMovie.Library[OldState.Sprite.ItemName];
					if (LibraryValue.Type == LibraryItemTypes.Timeline)
						((Timeline)LibraryValue).AddState(NewSprite);
					return NewState;
				}
			}
			else
				return null;
		}
		#endregion
	}
}
