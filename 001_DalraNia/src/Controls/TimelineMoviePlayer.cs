/*
 * Plays a TimelineData movie inside a control. Setting Movie disposes the previous child controls
 * and builds a new native viewer for each sprite whose library item needs one, mapped by sprite.
 * It also collects the animated library items. Start runs a background loop that repaints,
 * advances Frame at 12 frames per wall-clock second while Playing, and updates the animated items
 * until ExitLoop is set. OnRender wraps or stops at the scene end, paints, and plays sounds once
 * per whole frame. The mouse handlers hit-test through the movie to drive hover, press, toggle,
 * tooltip and swipe state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using LordaNo;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Controls;
using LordaNo.AudioVideo;

namespace DalraNia.Controls
{
	/// <summary>
	/// Timeline display of TimelineMovies
	/// </summary>
	public class TimelineMoviePlayer:HCControl
	{
		#region Private member variables
		/// <summary>
		/// Timeline movie data
		/// </summary>
		private TimelineData MyMovie;
		/// <summary>
		/// Audio players shared with the current scene's PlaySounds, keyed by string; ClearSounds
		/// stops and disposes each one before emptying the map.
		/// </summary>
		private Dictionary<string,AudioPlayer> MySounds = new Dictionary<string, AudioPlayer>();
		/// <summary>
		/// Current frame
		/// </summary>
		private double Frame = 0;
		/// <summary>
		/// True if the player is playing
		/// </summary>
		private bool Playing = false;
		/// <summary>
		/// Last time animating
		/// </summary>
		private DateTime LastTime = DateTime.Now;
		/// <summary>
		/// True if want to stop animating
		/// </summary>
		private bool MyExitLoop = true;
		/// <summary>
		/// Last frame SFX were played for
		/// </summary>
		private int MyLastPlaySounds = -1;
		/// <summary>
		/// List of Control - Sprite combinations
		/// </summary>
		private Dictionary<Sprite,IControl> MyControlItems = new Dictionary<Sprite, IControl>();
		/// <summary>
		/// Hold mouse down start point
		/// </summary>
		private HCPoint MyStartGrab = new HCPoint();
		/// <summary>
		/// List of animated items
		/// </summary>
		private List<IAnimatedObject> MyAnimatedItems = new List<IAnimatedObject>();
		/// <summary>
		/// Last frame position reported
		/// </summary>
		private int MyLastFrame = -1;
		/// <summary>
		/// Created on hover over an item with a tooltip, fires once after 300 ms and is disposed on
		/// that first tick.
		/// </summary>
		private HCSafeTimer MyTipTimer = null;
		/// <summary>
		/// Text shown when the tooltip timer fires; it is read on the UI thread by TSOnTimerTick.
		/// </summary>
		private string MyTooltip = "";
		/// <summary>
		/// Set by OnMouseDown on a button, toggle button, hotspot, link or swipeable image viewer,
		/// and cleared by OnMouseUp; while set, moves skip hit-testing and OnMouseLeave keeps the
		/// hover state.
		/// </summary>
		private bool Grabbed = false;
		/// <summary>
		/// Hit result from the last ungrabbed mouse move, compared by reference; OnMouseDown and
		/// OnMouseUp act on its sprite.
		/// </summary>
		private GrabDetails CurrentOver = null;
		#endregion
		/// <summary>
		/// Create a new instance of the Player
		/// </summary>
		/// <param name="NewHolder">The control that owns this Player</param>
		public TimelineMoviePlayer(HCControl NewHolder):base()
		{
			IsSolid = true;
			ClipBounds = true;
		}
		#region Properties
		/// <summary>
		/// Event on Playing Changed
		/// </summary>
		public event VBoolean OnPlayingChanged;
		/// <summary>
		/// Event on Frame Changed
		/// </summary>
		public event VIntInt OnPositionChanged;
		/// <summary>
		/// Load a saved Movie
		/// </summary>
		/// <param name="NewFilename">Filename</param>
		public void Load(string NewFilename)
		{
			// MyMovie must already be non-null here because Load is called on it; reassigning
			// through Movie then rebuilds the controls and animated items for the loaded content.
			MyMovie.Load(this, NewFilename);
			Movie = MyMovie;
		}
		/// <summary>
		/// Set current scene to Specific Scene
		/// </summary>
		/// <param name="NewScene">Scene to show</param>
		public void SetScene(Scene NewScene)
		{
			// Only moves the movie to time 0 of the given scene; Frame, the control map and the
			// sounds are left as they are.
			MyMovie.MoveToTime(0,NewScene);
		}
		/// <summary>
		/// True if the player is playing
		/// </summary>
		public bool IsPlaying
		{
			get
			{
				return Playing;
			}
		}
		/// <summary>
		/// TimelineData this player is holding
		/// </summary>
		public TimelineData Movie
		{
			set
			{
				// Reports position 0 out of the scene's LastTime, or 0 of 0 with no movie, before
				// anything is rebuilt.
				MyMovie = value;
				Cursor = HCCursor.Arrow;
				if (OnPositionChanged != null)
				{
					if (MyMovie == null)
						OnPositionChanged(0,0);
					else
						OnPositionChanged(0,MyMovie.CurrentScene.LastTime);
				}
				// This order matters: AddControlItems calls ClearControlItems, which resets the
				// previous movie's animated items, before AddAnimatedItems replaces that list.
				AddControlItems();
				AddAnimatedItems();
			}
			get
			{
				return MyMovie;
			}
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Works in two passes over every sprite in every scene and layer. The first pass lists and
		/// resets each distinct IAnimatedObject library item once. The second calls AddState once
		/// per sprite using such an item, so an item used by three sprites is listed once and gets
		/// three AddState calls, all after its Reset.
		/// </summary>
		private void AddAnimatedItems()
		{
			MyAnimatedItems.Clear();
			if (MyMovie != null)
			{
				Sprite MySprite;
				ILibraryItem MyLibraryItem;
				// Keyed by library item, so an item shared across scenes or layers enters
				// MyAnimatedItems only once.
				Dictionary<ILibraryItem,bool> Found=new Dictionary<ILibraryItem, bool>();
				for(int t=0 ; t<MyMovie.SceneCount ; t++)
				{
					for(int l=0 ; l<MyMovie[t].LayerCount ; l++)
					{
						for(int s=0 ; s<MyMovie[t][l].Count ; s++)
						{
							MySprite = MyMovie[t][l][s];
							if (MyMovie.Library.Contains(MySprite.ItemName))
							{
								MyLibraryItem = MyMovie.Library[MySprite.ItemName];
								if (!Found.ContainsKey(MyLibraryItem))
								{
									if (MyLibraryItem is IAnimatedObject)
									{
										MyAnimatedItems.Add((IAnimatedObject)MyLibraryItem);
										((IAnimatedObject)MyLibraryItem).Reset();
										Found.Add(MyLibraryItem,true);
									}
								}
							}
						}
					}
				}
				for(int t=0 ; t<MyMovie.SceneCount ; t++)
				{
					for(int l=0 ; l<MyMovie[t].LayerCount ; l++)
					{
						for(int s=0 ; s<MyMovie[t][l].Count ; s++)
						{
							MySprite = MyMovie[t][l][s];
							if (MyMovie.Library.Contains(MySprite.ItemName))
							{
								MyLibraryItem = MyMovie.Library[MySprite.ItemName];
								if (MyLibraryItem is IAnimatedObject)
								{
									((IAnimatedObject)MyLibraryItem).AddState(MySprite);
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// TimeChange is measured in frames (seconds times 12), and each item is updated with a
		/// constant 1 as the second argument; it is called from the loop thread.
		/// </summary>
		private void UpdateAnimatedObjects(double TimeChange)
		{
			for(int t=0 ; t<MyAnimatedItems.Count ; t++)
			{
				MyAnimatedItems[t].Update(TimeChange,1);
			}

		}
		/// <summary>
		/// Add Controls that match movie items
		/// </summary>
		private void AddControlItems()
		{
			ClearControlItems();
			if (MyMovie != null)
			{
				Sprite MySprite;
				ILibraryItem MyLibraryItem;
				YouTubePlayer MyYouTubePlayer = null;
				VimeoPlayer MyVimeoPlayer = null;
				PageViewer MyPageViewer = null;
				TextBoxViewer MyTextBoxViewer = null;
				InputTextViewer MyInputTextViewer = null;
				InputCheckboxViewer MyInputCheckboxViewer = null;
				InputHiddenViewer MyInputHiddenViewer = null;
				VideoViewer MyVideoViewer = null;
				for (int t=0 ; t<MyMovie.SceneCount ; t++)
				{
					for (int l=0 ; l<MyMovie[t].LayerCount ; l++)
					{
						// Walks each layer from its last sprite to its first, so within a layer
						// the last sprite's control is added to Controls first.
						for (int s=MyMovie[t][l].Count-1 ; s>=0  ; s--)
						{
							MySprite = MyMovie[t][l][s];
							if (!string.IsNullOrEmpty((string)MySprite.ItemName))
							{
								// A sprite gets a control only if its item is in the library,
								// InUse reports it with true, and the sprite has at least one
								// entry.
								if (MyMovie.Library.Contains(MySprite.ItemName) && MyMovie.InUse(MySprite.ItemName,true) && MySprite.Count>0)
								{
									MyLibraryItem = MyMovie.Library[MySprite.ItemName];
									// GIF items get their StartTime reset to now on every rebuild,
									// whether or not the switch below makes a control for them.
									if (MyLibraryItem.Type == LibraryItemTypes.GIF)
									{
										((GIFItem)MyLibraryItem).StartTime = DateTime.Now;
									}
									// Each case copies the sprite's ScriptId onto a new viewer,
									// adds it to Controls hidden, and maps sprite to viewer;
									// MyControlItems is handed to MyMovie.Render on every paint.
									switch (MyLibraryItem.Type)
									{
										case LibraryItemTypes.TextBox:
											TextBox MyTextBox = (TextBox)MyLibraryItem;
											// Only scrolling text boxes get a native viewer; other
											// text boxes fall to the default path and get no
											// control.
											if (MyTextBox.Scroll)
											{
												MyTextBoxViewer = new TextBoxViewer((string)MyTextBox.Value, MyTextBox.Scroll, true, MyTextBox.AllowWrap);
												MyTextBoxViewer.ScriptId = MySprite.ScriptId;
												MyTextBoxViewer.WebFont = ((TextBox)MyLibraryItem).Font;
												MyTextBoxViewer.ForeColor = ((TextBox)MyLibraryItem).Color;
												Controls.Add(MyTextBoxViewer);
												MyTextBoxViewer.Visible = false;
												// Dictionary.Add throws on a duplicate key; the map
												// is emptied by ClearControlItems first, and each
												// sprite is visited once per rebuild.
												MyControlItems.Add(MySprite, MyTextBoxViewer);
											}
											break;
										case LibraryItemTypes.InputText:
										case LibraryItemTypes.InputPassword:
											InputText MyInputText=(InputText)MyLibraryItem;
											MyInputTextViewer = new InputTextViewer(MyInputText);
											MyInputTextViewer.ScriptId = MySprite.ScriptId;
											Controls.Add(MyInputTextViewer);
											MyInputTextViewer.Visible = false;
											MyControlItems.Add(MySprite, MyInputTextViewer);
											break;
										case LibraryItemTypes.InputCheckbox:
										case LibraryItemTypes.InputOption:
											InputCheckbox MyInputCheckbox=(InputCheckbox)MyLibraryItem;
											// The checkbox viewer also receives the scene index t.
											MyInputCheckboxViewer = new InputCheckboxViewer(MyInputCheckbox,t);
											MyInputCheckboxViewer.ScriptId = MySprite.ScriptId;
											Controls.Add(MyInputCheckboxViewer);
											MyInputCheckboxViewer.Visible = false;
											MyControlItems.Add(MySprite, MyInputCheckboxViewer);
											break;
										// Hidden inputs are mapped but never added to Controls, so
										// only the dispose loop in ClearControlItems reaches them.
										case LibraryItemTypes.InputHidden:
											InputHidden MyInputHidden = (InputHidden)MyLibraryItem;
											MyInputHiddenViewer = new InputHiddenViewer(MyInputHidden);
											MyInputHiddenViewer.ScriptId = MySprite.ScriptId;
											MyControlItems.Add(MySprite, MyInputHiddenViewer);
											break;
										case LibraryItemTypes.YouTube:
											YouTube MyYouTube = (YouTube)MyLibraryItem;
											MyYouTubePlayer = new YouTubePlayer();
											// The player gets fixed initial bounds, and it is
											// opened only when a video id is set.
											MyYouTubePlayer.Bounds = new HCRectangle(10,10,200,200);
											MyYouTubePlayer.ScriptId = MySprite.ScriptId;
											if (!string.IsNullOrEmpty(MyYouTube.VideoId))
												MyYouTubePlayer.Open(MyYouTube.VideoId,MyYouTube.Loop,MyYouTube.AutoPlay,MyYouTube.ShowControls);
											Controls.Add(MyYouTubePlayer);
											MyYouTubePlayer.Visible = false;
											MyControlItems.Add(MySprite, MyYouTubePlayer);
											break;
										case LibraryItemTypes.Video:
											Video MyVideo = (Video)MyLibraryItem;
											MyVideoViewer = new VideoViewer();
											MyVideoViewer.Bounds = new HCRectangle(10,10,200,200);
											MyVideoViewer.ScriptId = MySprite.ScriptId;
											MyVideoViewer.PreviewImageScale = MyVideo.PreviewImageScale;
											// The preview image is used only when the named
											// library item is a BitmapItem, and its Value is cast
											// to HCImage.
											if (!string.IsNullOrEmpty(MyVideo.PreviewImage) && MyMovie.Library[MyVideo.PreviewImage] is BitmapItem)
												MyVideoViewer.PreviewImage = (HCImage)MyMovie.Library[MyVideo.PreviewImage].Value;
											if (!string.IsNullOrEmpty(MyVideo.MP4Url))
												MyVideoViewer.Open(MyVideo.MP4Url,MyVideo.Loop,MyVideo.AutoPlay,false);
											Controls.Add(MyVideoViewer);
											MyVideoViewer.Visible = false;
											MyControlItems.Add(MySprite, MyVideoViewer);
											break;
										case LibraryItemTypes.Vimeo:
											Vimeo MyVimeo = (Vimeo)MyLibraryItem;
											MyVimeoPlayer = new VimeoPlayer();
											MyVimeoPlayer.Bounds = new HCRectangle(10,10,200,200);
											MyVimeoPlayer.ScriptId = MySprite.ScriptId;
											if (!string.IsNullOrEmpty(MyVimeo.VideoId))
												MyVimeoPlayer.Open(MyVimeo.VideoId,MyVimeo.Loop,MyVimeo.AutoPlay);
											Controls.Add(MyVimeoPlayer);
											MyVimeoPlayer.Visible = false;
											MyControlItems.Add(MySprite, MyVimeoPlayer);
											break;
										case LibraryItemTypes.Page:
											Page MyPage = (Page)MyLibraryItem;
											// The page viewer is given the movie's Filename, and
											// it opens its Url only when one is set.
											MyPageViewer = new PageViewer(MyMovie.Filename);
											MyPageViewer.Bounds = new HCRectangle(10,10,200,200);
											MyPageViewer.ScriptId = MySprite.ScriptId;
											MyPageViewer.ShowScrollbars = MyPage.ShowScrollbars;
											if (!string.IsNullOrEmpty(MyPage.Url))
												MyPageViewer.Open(MyPage.Url, MyPage.ShowScrollbars);
											Controls.Add(MyPageViewer);
											MyPageViewer.Visible = false;
											MyControlItems.Add(MySprite, MyPageViewer);
											break;
										default:
											break;
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Stops each player before disposing it, then empties the map so the next PlaySounds call
		/// starts with no players.
		/// </summary>
		public void  ClearSounds()
		{
			Dictionary<string,AudioPlayer>.Enumerator MyEnum = MySounds.GetEnumerator();
			while (MyEnum.MoveNext())
			{
				MyEnum.Current.Value.Stop();
				MyEnum.Current.Value.Dispose();
			}
			MySounds.Clear();
		}
		/// <summary>
		/// Clear all control items - dispose any existing ones 
		/// </summary>
		public void ClearControlItems()
		{
			// Disposes every mapped control, including hidden input viewers that are not in
			// Controls. It nulls every sprite's State in all scenes and resets MyLastPlaySounds so
			// the next paint replays the current frame's sounds. It also resets the animated items
			// and clears the temporary image cache.
			Controls.Clear();
			Dictionary<Sprite,IControl>.Enumerator MyEnum = MyControlItems.GetEnumerator();
			while (MyEnum.MoveNext())
			{
				MyEnum.Current.Value.Dispose();
			}
			MyControlItems.Clear();
			ClearSounds();
			if (MyMovie != null)
			{
				for (int t=0 ; t<MyMovie.SceneCount ; t++)
				{
					for (int l=0 ; l<MyMovie[t].LayerCount ; l++)
					{
						for (int s=0 ; s<MyMovie[t][l].Count ; s++)
						{
							Sprite MySprite = MyMovie[t][l][s];
							MySprite.State = null;
						}
					}
				}
			}
			MyLastPlaySounds = -1;
			for(int t=0 ; t<MyAnimatedItems.Count ; t++)
			{
				MyAnimatedItems[t].Reset();
			}
			PeldeLia.Utilities.ImageCache.ClearTemp();
		}
		/// <summary>
		/// Backs the loop thread's run flag: false while TStart is looping.
		/// </summary>
		private bool ExitLoop
		{
			get
			{
				return MyExitLoop;
			}
			set
			{
				// Raises OnPlayingChanged with the inverse only on a real change, so starting the
				// loop reports true and StopLoop reports false.
				if (MyExitLoop != value)
				{
					MyExitLoop = value;
					if (OnPlayingChanged != null)
						OnPlayingChanged(!value);
				}
			}
		}
		#endregion
		#region Public Actions
		/// <summary>
		/// Start Animation loop
		/// </summary>
		public void Start()
		{
			// Does nothing while a loop is already running.
			if (ExitLoop)
			{
				// Frame is taken from LocalChange for the movie, so MyMovie must be set.
				Frame = LocalChange.Get(MyMovie).Time;
				if (OnPositionChanged != null)
					OnPositionChanged((int)Frame,(int)MyMovie.CurrentScene.LastTime);
				Playing = true;
				if (OnPlayingChanged != null)
					OnPlayingChanged(Playing);
				SystemInformation.DoEvents();
				// The loop runs on its own thread; listeners may get OnPlayingChanged(true) here
				// and again when TStart clears ExitLoop.
				HCSafeThread.Start(new VEmpty(TStart));
			}
		}
		/// <summary>
		/// Thread start loop
		/// </summary>
		private void TStart()
		{
			// The check is repeated on the new thread because Start's check ran on the caller's
			// thread.
			if (ExitLoop)
			{
				LastTime = DateTime.Now;
				ExitLoop = false;
				do
				{
					// Invalidate is marshalled to the UI thread when needed; the scene-end check
					// in OnRender runs on each resulting paint.
					if (InvokeRequired)
						Invoke(new VEmpty(Invalidate));
					else
						Invalidate();
					SystemInformation.DoEvents();
					DateTime NewTime = DateTime.Now;
					// Wall time converts to frames at 12 per second: 0.25 s elapsed gives 3
					// frames, so Frame holds a fractional value.
					double MyTimeChange = (NewTime-LastTime).TotalSeconds * 12;
					if (Playing)
					{
						Frame += MyTimeChange;
						// Position is reported only when the whole frame changes: going from 4.9
						// to 5.2 reports 5, going from 5.2 to 5.8 reports nothing.
						if (MyLastFrame != (int)Frame)
						{
							MyLastFrame = (int)Frame;
							if (OnPositionChanged != null)
								OnPositionChanged((int)Frame,(int)MyMovie.CurrentScene.LastTime);
						}
					}
					// Time keeps being measured while paused, so Frame does not jump on resume,
					// and animated items keep updating.
					LastTime = NewTime;
					UpdateAnimatedObjects(MyTimeChange);
				}
				while (!ExitLoop);
			}
		}
		/// <summary>
		/// Only hides the mapped controls; they stay mapped and undisposed.
		/// </summary>
		public void HideControls()
		{
			Dictionary<Sprite,IControl>.Enumerator MyEnum = MyControlItems.GetEnumerator();
			while (MyEnum.MoveNext())
			{
				MyEnum.Current.Value.Visible = false;
			}
		}
		/// <summary>
		/// Set current player position and play
		/// </summary>
		/// <param name="Value">Frame position</param>
		public void GotoAndPlay(double Value)
		{
			// Truncates to a whole frame, so 3.7 becomes 3; this does not start the loop thread,
			// which only Start does.
			Frame = (int)Value;
			if (OnPositionChanged != null)
				OnPositionChanged((int)Frame,(int)MyMovie.CurrentScene.LastTime);
			Playing = true;
			if (OnPlayingChanged != null)
				OnPlayingChanged(Playing);
		}
		/// <summary>
		/// Set position and don't play
		/// </summary>
		/// <param name="Value"></param>
		public void GotoAndStop(double Value)
		{
			// Truncates like GotoAndPlay and clears Playing, while any running loop keeps
			// repainting.
			Frame = (int)Value;
			if (OnPositionChanged != null)
				OnPositionChanged((int)Frame,(int)MyMovie.CurrentScene.LastTime);
			Playing = false;
			if (OnPlayingChanged != null)
				OnPlayingChanged(Playing);
		}
		/// <summary>
		/// Stop Playing
		/// </summary>
		public void Stop()
		{
			// Clears Playing only; the loop thread keeps running and repainting until StopLoop.
			Playing = false;
			if (OnPlayingChanged != null)
				OnPlayingChanged(Playing);
		}
		/// <summary>
		/// Cause the animation loop to exit
		/// </summary>
		public void StopLoop()
		{
			// The loop thread sees this at the end of its current iteration and exits.
			ExitLoop = true;
		}
		public override void Dispose()
		{
			PeldeLia.Tools.WriteLine("Dispose Timeline Movie Player");
			base.Dispose();
		}
		/// <summary>
		/// Pause without affecting position
		/// </summary>
		public void Pause()
		{
			// Behaves the same as Stop: Frame stays where it is and the loop keeps running.
			Playing = false;
			if (OnPlayingChanged != null)
				OnPlayingChanged(Playing);
		}
		/// <summary>
		/// Continue playing
		/// </summary>
		public void Resume()
		{
			if (!Playing)
			{
				// A non-looping movie at or past its end restarts from 0: with LastTime 100 and
				// Frame 100.4, Frame becomes 0.
				if (!MyMovie.Loop && Frame >= MyMovie.CurrentScene.LastTime)
				{
					Frame = 0;
				}
			}
			Playing = true;
			if (OnPlayingChanged != null)
				OnPlayingChanged(Playing);
		}
		#endregion
		#region Touches
		/// <summary>
		/// The first call creates a timer due in 300 ms; later calls while the timer exists restart
		/// its countdown instead.
		/// </summary>
		private void StartTooltip(string Tooltip)
		{
			MyTooltip = Tooltip;
			if (MyTipTimer == null)
			{
				MyTipTimer = new HCSafeTimer(new VObject(OnTimerTick),300,300);
			}
			else
				ResetTooltip();
		}
		private void ResetTooltip()
		{
			if (MyTipTimer != null)
			{
				try
				{
					// Change can throw if the timer was disposed; dropping the reference lets the
					// next StartTooltip create a fresh one.
					MyTipTimer.Change(300,300);
				}
				catch
				{
					MyTipTimer = null;
				}
			}
		}
		/// <summary>
		/// Disposes any pending timer and hides whatever tip the owning form shows.
		/// </summary>
		private void StopTooltip()
		{
			if (MyTipTimer != null)
			{
				MyTipTimer.Dispose();
				MyTipTimer = null;
			}
			HCForm MyForm = FindForm();
			if (MyForm != null)
			{
				MyForm.HideTip();
			}
		}
		private void OnTimerTick(object State)
		{
			// The timer is disposed on its first tick, so each hover shows the tip at most once.
			if (MyTipTimer != null)
			{
				MyTipTimer.Dispose();
				MyTipTimer = null;
			}
			HCForm MyForm = FindForm();
			// The tip is shown only on a form that exists, is not disposed, is visible and is the
			// active form.
			if (MyForm != null && !MyForm.IsDisposed && MyForm.Visible && HCBaseForm.ActiveForm == MyForm)
			{
				if (InvokeRequired)
				{
					try
					{
						// Failures from marshalling to the UI thread are swallowed, so the tip is
						// then not shown.
						Invoke(new VEmpty(TSOnTimerTick));
					}
					catch
					{
					}
				}
				else
					TSOnTimerTick();
			}
		}
		private void TSOnTimerTick()
		{
			// The stored text is wrapped in a LangText before the form shows it.
			if (!string.IsNullOrEmpty(MyTooltip))
			{
				HCForm MyForm = FindForm();
				if (MyForm != null)
				{
					MyForm.ShowTip(new LangText(MyTooltip));
				}
			}
		}
		public override void OnMouseLeave()
		{
			// A move to (-1,-1) makes the hover state be recomputed for a point outside the
			// control, unless a press is in progress.
			if (!Grabbed)
				OnMouseMove(new HCMouseEvent(-1,-1,MouseButtons.None,0));
			base.OnMouseLeave();
		}
		public override void OnMouseMove(HCMouseEvent e)
		{
			if (!Grabbed)
			{
					// Hit-tests the pointer through the movie itself, using its library.
					GrabDetails NewOver = MyMovie.OnMouseMove(false,null,MyMovie.Library,e.X,e.Y);
					// Work happens only when the hit result is a different object from
					// CurrentOver; the same object leads to the tooltip being stopped.
					if (NewOver!=CurrentOver)
					{
						Sprite OldSprite = null;
						if (CurrentOver != null)
						{
							OldSprite = CurrentOver.Sprite;
						}
						ILibraryItem MyItem = null;
						if (NewOver == null)
							StopTooltip();
						// Over and tooltip handling run only when the pointer reaches a different
						// sprite. Buttons, toggle buttons, hotspots and links set Over when
						// UseMouseOver is on, and start their tooltip if they have one; other
						// items stop it.
						if (NewOver!=null && NewOver.Sprite != OldSprite)
						{
							if (NewOver.Sprite == null)
								MyItem = null;
							else
								MyItem = MyMovie.Library[NewOver.Sprite.ItemName];
							if (MyItem != null)
							{
								if (MyItem.Type == LibraryItemTypes.Button || MyItem.Type == LibraryItemTypes.ToggleButton)
								{
									Button MyButton = (Button)MyItem;
									if (MyButton.UseMouseOver)
										NewOver.Sprite.Over = true;
									if (!string.IsNullOrEmpty(MyButton.Tooltip))
										StartTooltip(MyButton.Tooltip);
									else
										StopTooltip();
								}
								else if (MyItem.Type == LibraryItemTypes.HotSpot)
								{
									HotSpot MyHotSpot = (HotSpot)MyItem;
									if (MyHotSpot.UseMouseOver)
										NewOver.Sprite.Over = true;
									if (!string.IsNullOrEmpty(MyHotSpot.Tooltip))
										StartTooltip(MyHotSpot.Tooltip);
									else
										StopTooltip();
								}
								else if (MyItem.Type == LibraryItemTypes.Link)
								{
									Link MyLink = (Link)MyItem;
									if (MyLink.UseMouseOver)
										NewOver.Sprite.Over = true;
									if (!string.IsNullOrEmpty(MyLink.Tooltip))
										StartTooltip(MyLink.Tooltip);
									else
										StopTooltip();
								}
								else
									StopTooltip();
							}
						}
						if (NewOver == null)
						{
							Cursor = HCCursor.Arrow;
						}
						else
						{
							if (NewOver.Sprite == null)
								MyItem = null;
							else
								MyItem = MyMovie.Library[NewOver.Sprite.ItemName];
							if (MyItem != null)
							{
								// An item's own cursor takes precedence. Otherwise interactive
								// types and image viewers with an OnClick or swipe get the hand
								// cursor, and everything else gets the arrow.
								if (MyItem is ICursorItem)
								{
									Cursor = Library.GetHCCursor(((ICursorItem)MyItem).Cursor);
								}
								else if (MyItem.Type == LibraryItemTypes.HotSpot ||
								    MyItem.Type == LibraryItemTypes.Button || 
								    MyItem.Type == LibraryItemTypes.ToggleButton ||
								    MyItem.Type == LibraryItemTypes.Link ||
								    (MyItem.Type == LibraryItemTypes.ImageViewer && !string.IsNullOrEmpty((string)((ImageViewer)MyItem).OnClick)) ||
								    (MyItem.Type == LibraryItemTypes.ImageViewer && ((ImageViewer)MyItem).AllowSwipe))
								{
									Cursor = HCCursor.Hand;
								}
								else
								{
									Cursor = HCCursor.Arrow;
								}
							}
							else
								Cursor = HCCursor.Arrow;
						}
						// The previous sprite loses Over once the pointer leaves it, whether for
						// another sprite or for nothing.
						if (OldSprite != null)
						{
							if (NewOver == null || NewOver.Sprite != OldSprite)
							{
								MyItem = MyMovie.Library[OldSprite.ItemName];
								if (OldSprite.Over)
									OldSprite.Over = false;
							}
						}
						CurrentOver = NewOver;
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
		public override void OnMouseDown(HCMouseEvent e)
		{
			if (CurrentOver != null)
			{
				ILibraryItem MyItem = MyMovie.Library[CurrentOver.Sprite.ItemName];
				// The start point is kept for the swipe distance computed in OnMouseUp.
				MyStartGrab = new HCPoint(e.X,e.Y);
				if (MyItem!=null)
				{
					// Buttons, toggle buttons, hotspots and links are grabbed and marked Pressed.
					// A swipeable image viewer is grabbed without Pressed, and any other item is
					// not grabbed.
					if (MyItem.Type == LibraryItemTypes.Button || MyItem.Type == LibraryItemTypes.ToggleButton)
					{
						Grabbed = true;
						CurrentOver.Sprite.Pressed = true;
					}
					else if (MyItem.Type == LibraryItemTypes.HotSpot)
					{
						Grabbed = true;
						CurrentOver.Sprite.Pressed = true;
					}
					else if (MyItem.Type == LibraryItemTypes.Link)
					{
						Grabbed = true;
						CurrentOver.Sprite.Pressed = true;
					}
					else if (MyItem.Type == LibraryItemTypes.ImageViewer)
					{
						ImageViewer MyViewer = (ImageViewer)MyItem;
						if (MyViewer.AllowSwipe)
						{
							Grabbed = true;
						}
					}
				}
			}
			base.OnMouseDown(e);
		}
		/// <summary>
		/// Acts on CurrentOver whether or not Grabbed is set, and clears Grabbed only for the item
		/// types handled below.
		/// </summary>
		public override void OnMouseUp(HCMouseEvent e)
		{
				if (CurrentOver != null)
				{
					ILibraryItem MyItem = MyMovie.Library[CurrentOver.Sprite.ItemName];
					if (MyItem!=null)
					{
						if (MyItem.Type == LibraryItemTypes.Button || MyItem.Type == LibraryItemTypes.ToggleButton)
						{
							Button MyButton = (Button)MyItem;
							// Toggle buttons alternate. An untoggled sprite becomes toggled and
							// stays Pressed. A toggled sprite is released, with Toggle and Pressed
							// both cleared, only when UseRelease is set.
							if (MyButton.Toggle)
							{
								if (CurrentOver.Sprite.Toggle)
								{
									if (MyButton.UseRelease)
									{
										CurrentOver.Sprite.Toggle = false;
										CurrentOver.Sprite.Pressed = false;
									}
								}
								else
									CurrentOver.Sprite.Toggle = true;
							}
							else
							{
								CurrentOver.Sprite.Pressed = false;
								if (MyButton.UseRelease)
								{
									CurrentOver.Sprite.Toggle = false;
									CurrentOver.Sprite.Pressed = false;
								}
									
							}
							
							Grabbed = false;
						}
						else if (MyItem.Type == LibraryItemTypes.HotSpot)
						{
							HotSpot MyHotSpot = (HotSpot)MyItem;
							CurrentOver.Sprite.Pressed = false;
							if (MyHotSpot.UseRelease)
							{
								CurrentOver.Sprite.Toggle = false;
								CurrentOver.Sprite.Pressed = false;
							}
							Grabbed = false;
						}
						else if (MyItem.Type == LibraryItemTypes.Link)
						{
							CurrentOver.Sprite.Pressed = false;
							Grabbed = false;
						}
						else if (MyItem.Type == LibraryItemTypes.ImageViewer)
						{
							Grabbed = false;
							ImageViewer MyViewer = (ImageViewer)MyItem;
							if (MyViewer.AllowSwipe)
							{
								// Swipe distance is the pointer travel since OnMouseDown, and the
								// threshold is 20 pixels: a press at x 100 released at x 70 gives
								// -30, which in RightToLeft calls Next.
								int X = e.X-MyStartGrab.X;
								int Y = e.Y-MyStartGrab.Y;
								int MyAmount = 20;
								if (MyViewer.HasDirection)
								{
									switch (MyViewer.TransitionDirection)
									{
										case ImageViewTransitionDirection.RightToLeft:
											if (X<-MyAmount)
												MyViewer.Next(CurrentOver.Sprite.ScriptId);
											if (X>MyAmount)
												MyViewer.Previous(CurrentOver.Sprite.ScriptId);
											break;
										case ImageViewTransitionDirection.LeftToRight:
											if (X<-MyAmount)
												MyViewer.Previous(CurrentOver.Sprite.ScriptId);
											if (X>MyAmount)
												MyViewer.Next(CurrentOver.Sprite.ScriptId);
											break;
										case ImageViewTransitionDirection.TopToBottom:
											if (Y<-MyAmount)
												MyViewer.Next(CurrentOver.Sprite.ScriptId);
											if (Y>MyAmount)
												MyViewer.Previous(CurrentOver.Sprite.ScriptId);
											break;
										case ImageViewTransitionDirection.BottomToTop:
											if (Y<-MyAmount)
												MyViewer.Previous(CurrentOver.Sprite.ScriptId);
											if (Y>MyAmount)
												MyViewer.Next(CurrentOver.Sprite.ScriptId);
											break;
									}
								}
								else
								{
									// Without a direction, the horizontal rule matches
									// RightToLeft: leftward travel calls Next and rightward travel
									// calls Previous.
									if (X<-MyAmount)
										MyViewer.Next(CurrentOver.Sprite.ScriptId);
									if (X>MyAmount)
										MyViewer.Previous(CurrentOver.Sprite.ScriptId);
								}
							}
						}
					}
				}
			
			base.OnMouseUp(e);
		}
		#endregion
		#region Events
		public override void OnRender(HCEvent e)
		{
			if (MyMovie == null)
			{
				base.OnRender(e);
				return;
			}
			#region Step
			// The end-of-scene check runs at paint time and only while the loop runs and Playing
			// is set. It triggers strictly past LastTime and then either wraps to 0 with a
			// position report or stops.
			if (!ExitLoop && Playing)
			{
				if (Frame > MyMovie.CurrentScene.LastTime)
				{
					if (MyMovie.Loop)
					{
						Frame = 0;
						if (OnPositionChanged != null)
							OnPositionChanged((int)Frame,(int)MyMovie.CurrentScene.LastTime);
					}
					else
						Stop();
				}
			}
			#endregion
			// A transparent background is shown as a white and dark gray hatch; otherwise the
			// movie's BackColor fills the bounds.
			if (MyMovie.ParentMovie.TransparentBackground)
			{
				HCBrush MyTransparentBrush = new HCBrush(HatchStyle.LightDownwardDiagonal,HCColors.White,HCColors.DarkGray);
				e.Graphics.FillRectangle(MyTransparentBrush,Bounds);
				MyTransparentBrush.Dispose();
			}
			else
			{
				HCBrush MyBrush = new HCBrush(MyMovie.ParentMovie.BackColor);
				e.Graphics.FillRectangle(MyBrush,Bounds);
				MyBrush.Dispose();
			}
				// The fractional Frame and the sprite-to-control map go to the movie's renderer
				// for the whole control area.
				MyMovie.Render(e.Graphics,new HCRectangle(0,0,Size.Width,Size.Height),Frame,MyControlItems,false,false,false,true,null);
				#region Play Sounds
				int MyVal = (int)Frame;
				// Sounds play once per whole frame: paints at 7.2 and 7.9 both give 7 and make one
				// call. Only the frame current at paint time is passed, so a frame skipped between
				// two paints gets no call here.
				if (MyVal!=MyLastPlaySounds)
				{
					MyLastPlaySounds = MyVal;
					PlayFrameSounds(MyVal);
				}
			#endregion
						base.OnRender(e);
		}
		public void PlayFrameSounds(int NewPlaySounds)
		{

			// Delegates to the current scene, sharing MySounds so players persist across frames
			// until ClearSounds.
			MyMovie.CurrentScene.PlaySounds(NewPlaySounds,MySounds);
		}
		#endregion
	}
}
