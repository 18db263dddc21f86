/*
 * A black player bar that holds restart, pause/play, refresh, scene-menu, volume and fullscreen
 * buttons, along with a progress bar, a volume slider and a read-only address box. Button clicks
 * and slider selections are turned into the public events, and the host drives the bar back
 * through SetPosition, SetPlaying, ShowControls, Volume and SetScenes. SetScenes rebuilds the
 * popup menu, and OnMenuPress maps the chosen item id back to an action or a scene number.
 * OnResize lays buttons out from the left and the volume and fullscreen cluster from the right,
 * and gives the progress bar and address box the width left between them.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using LordaNo.Animation;
using PeldeLia.Menus;
using Languages = PeldeLia.Languages;

namespace LordaNo.Controls
{
	public class MovieControl : HCControl
	{
		MovieButton MyPause = new MovieButton();
		MovieButton MyRefresh = new MovieButton();
		MovieButton MyRestart = new MovieButton();
		MovieButton MyAudio = new MovieButton();
		MovieProgress MyProgress = new MovieProgress();
		/// <summary>
		/// The volume slider starts at 100, so Volume reads 100 until it is changed.
		/// </summary>
		MovieProgress MyAudioProgress = new MovieProgress();
		MovieButton MyFullscreen = new MovieButton();
		MovieButton MyScenes = new MovieButton();
		PopupMenu MyMenu = new PopupMenu();
		HCTextBox MyAddress = new HCTextBox();
		SceneList MySceneList = new SceneList();
		public event VEmpty OnDebug;
		public event VEmpty OnClearCookies;
		public event VEmpty OnPause;
		public event VEmpty OnRefresh;
		public event VEmpty OnRestart;
		public event VEmpty OnResume;
		public event VEmpty OnFullscreen;
		public event VInt OnScene;
		public event VEmpty OnVolumeChanged;
		public event VDouble OnSelectFrame;

		public MovieControl()
		{
			IsSolid = true;
			ClipBounds = true;


			Controls.Add(MyRestart);
			MyRestart.Help = new Languages.LangText("~Restart");
			MyRestart.Symbol = Symbols.Refresh;

			Controls.Add(MyPause);
			MyPause.Help = new Languages.LangText("~Pause");
			MyPause.Symbol = Symbols.Pause;
			MyPause.Click += new VObject(MyPause_Click);

			Controls.Add(MyRefresh);
			MyRefresh.Help = new Languages.LangText("~Refresh");
			MyRefresh.Symbol = Symbols.Refresh;
			MyRefresh.Click += new VObject(MyRefresh_Click);
			MyRefresh.Visible = false;

			MyRestart.Click += new VObject(MyRestart_Click);

			Controls.Add(MyScenes);
			MyScenes.Visible = false;
			MyScenes.Help = new Languages.LangText("~Edit");
			MyScenes.Symbol = Symbols.List;
			MyScenes.Click += new VObject(MyScenes_Click);

			Controls.Add(MyProgress);
			MyProgress.ShowTime = true;
			MyProgress.OnSelect += new VDouble(MyProgress_OnSelect);

			Controls.Add(MyAddress);
			((HCControl)MyAddress).Visible = false;
			MyAddress.ReadOnly = true;

			Controls.Add(MyAudio);
			MyAudio.Help = new Languages.LangText("~Volume");
			MyAudio.Symbol = Symbols.Sound;
			MyAudio.Click += new VObject(MyAudio_Click);
			MyAudio.Visible = false;

			Controls.Add(MyAudioProgress);
			MyAudioProgress.OnSelect += new VDouble(MyAudioProgress_OnSelect);
			MyAudioProgress.Visible = false;
			MyAudioProgress.ShowText = false;
			// The value starts at 100 while MyAudio keeps the Sound symbol it got above, so the
			// two agree from the start.
			MyAudioProgress.Value = 100d;

			Controls.Add(MyFullscreen);
			MyFullscreen.Help = new Languages.LangText("~Fullscreen");
			MyFullscreen.Symbol = Symbols.Maximize;
			MyFullscreen.Click += new VObject(MyFullscreen_Click);
		}

		void MyAudio_Click(object Value)
		{
			// The button is a mute toggle: any level above 0 drops to 0, and 0 jumps back to 100.
			// It does not restore an earlier level such as 40.
			if (MyAudioProgress.Value > 0)
			{MyAudioProgress.Value = 0;}
			else
			{
				MyAudioProgress.Value = 100;
			}
			if (OnVolumeChanged != null)
			{OnVolumeChanged();}

			if (MyAudioProgress.Value == 0)
			{MyAudio.Symbol = Symbols.Mute;}
			else
			{
				MyAudio.Symbol = Symbols.Sound;
			}
		}

		public bool ShowSeconds
		{
			get
			{
				return MyProgress.ShowSeconds;
			}
			set
			{
				MyProgress.ShowSeconds = value;
			}
		}

		/// <summary>
		/// ShowCookies, ShowDebug and ShowCache only decide which extra items the next SetScenes
		/// call adds to the menu; changing them later has no effect until then.
		/// </summary>
		bool MyShowCookies;
		public bool ShowCookies
		{
			get
			{
				return MyShowCookies;
			}
			set
			{
				MyShowCookies = value;
			}
		}

		bool MyShowDebug;
		public bool ShowDebug
		{
			get
			{
				return MyShowDebug;
			}
			set
			{
				MyShowDebug = value;
			}
		}

		bool MyShowCache;
		public bool ShowCache
		{
			get
			{
				return MyShowCache;
			}
			set
			{
				MyShowCache = value;
			}
		}

		public bool ShowTime
		{
			get
			{
				return MyProgress.ShowTime;
			}
			set
			{
				MyProgress.ShowTime = value;
			}
		}

		public int Volume
		{
			get
			{
				// The slider holds a double, so the getter rounds it: 49.6 reads as 50.
				return (int)Math.Round(MyAudioProgress.Value);
			}
			set
			{
				MyAudioProgress.Value = value;
				if (MyAudioProgress.Value == 0d)
				{MyAudio.Symbol = Symbols.Mute;}
				else
				{
					MyAudio.Symbol = Symbols.Sound;
				}
			}
		}

		/// <summary>
		/// Pause and Refresh share the same slot in OnResize, so each state shows exactly one of
		/// them. The address box appears only for WebPage. A state without a case leaves visibility
		/// unchanged.
		/// </summary>
		public void ShowControls(PlayerState State)
		{
			switch (State)
			{
				case PlayerState.Playing:
					MyPause.Visible = true;
					MyRefresh.Visible = false;
					MyRestart.Visible = true;
					MyProgress.Visible = true;
					((HCControl)MyAddress).Visible = false;
					MyScenes.Visible = true;
					break;
				case PlayerState.PlayingTimeline:
					MyPause.Visible = true;
					MyRefresh.Visible = false;
					MyRestart.Visible = true;
					MyProgress.Visible = true;
					((HCControl)MyAddress).Visible = false;
					MyScenes.Visible = false;
					break;
				case PlayerState.Debug:
					MyPause.Visible = true;
					MyRestart.Visible = true;
					MyProgress.Visible = false;
					((HCControl)MyAddress).Visible = false;
					MyScenes.Visible = true;
					MyRefresh.Visible = false;
					break;
				case PlayerState.WebPage:
					MyPause.Visible = false;
					MyRestart.Visible = true;
					MyProgress.Visible = false;
					((HCControl)MyAddress).Visible = true;
					MyScenes.Visible = false;
					MyRefresh.Visible = true;
					break;
			}

		}

		void MyScenes_Click(object Value)
		{
			// The popup opens at the centre of the scene button.
			Controls.HostControl.ShowPopup(MyMenu, MyScenes, new HCPoint(MyScenes.Width / 2, MyScenes.Height / 2));
		}

		void MyFullscreen_Click(object Value)
		{
			if (OnFullscreen != null)
				{OnFullscreen();}
		}

		void MyProgress_OnSelect(double Value)
		{
			if (OnSelectFrame != null)
				{OnSelectFrame(Value);}
		}

		void MyAudioProgress_OnSelect(double Value)
		{
			if (OnVolumeChanged != null)
			{OnVolumeChanged();}

			if (MyAudioProgress.Value == 0)
			{MyAudio.Symbol = Symbols.Mute;}
			else
			{
				MyAudio.Symbol = Symbols.Sound;
			}
		}

		void MyRestart_Click(object Value)
		{
			if (OnRestart != null)
			{OnRestart();}
		}

		double MyPosition;

		double MyDuration;
		public double Duration
		{
			get
			{
				return MyDuration;
			}
		}

		public void SetPosition(double NewPosition, double NewDuration)
		{
			// The position is clamped to the duration: (130, 120) stores 120. The progress bar's
			// Max is reassigned only when the duration actually changes.
			if(NewPosition>NewDuration)
				{ NewPosition = NewDuration; }
			MyPosition = NewPosition;
			if (MyDuration != NewDuration)
			{
				MyDuration = NewDuration;
				
				MyProgress.Max = MyDuration;
				
			}
			MyProgress.Value = MyPosition;
			if (Visible)
			{
				// Position updates may come from another thread, so the repaint is marshalled
				// through Invoke when one is needed; while the bar is hidden no repaint is
				// requested.
				if (Controls.HostControl != null && InvokeRequired)
				{
					Invoke(new VEmpty(Invalidate));
				}
				else
				{
					Invalidate();
				}
			}
		}

		public void SetPlaying(bool IsPlaying)
		{
			// Only the icon changes here. MyPause_Click treats the icon as the play state, so this
			// call keeps the next click consistent.
			if (IsPlaying)
			{MyPause.Symbol = Symbols.Pause;}
			else
			{
				MyPause.Symbol = Symbols.Play;
			}
		}

		void MyPause_Click(object Value)
		{
			// The Pause icon means playing, so a click pauses and then shows Play; the Play icon
			// means paused, so a click resumes.
			if (MyPause.Symbol == Symbols.Pause)
			{
				MyPause.Symbol = Symbols.Play;

				if (OnPause != null)
				{OnPause();}
			}
			else
			{
				MyPause.Symbol = Symbols.Pause;

				if (OnResume != null)
				{OnResume();}
			}
		}

		void MyRefresh_Click(object Value)
		{
			if (OnRefresh != null)
				{OnRefresh();}
		}

		bool MyShowScenes;
		public bool ShowScenes
		{
			get
			{
				return MyShowScenes;
			}
			set
			{
				MyShowScenes = value;
				MyScenes.Visible = value;
			}
		}

		bool MyShowVolume;
		public bool ShowVolume
		{
			get
			{
				return MyShowVolume;
			}
			set
			{
				MyShowVolume = value;
				// The volume button and slider are shown together. OnResize reads MyShowVolume,
				// not their Visible flags, to reserve space for them.
				MyAudio.Visible = value;
				MyAudioProgress.Visible = value;
			}
		}

		public void SetScenes(SceneList NewScenes)
		{
			MyShowScenes = true;
			// The list is stored so OnMenuPress can map a chosen name back to its position.
			MySceneList = NewScenes;
			MyMenu.Clear();
			if (NewScenes != null)
			{
				for (int i = 0; i < NewScenes.Count; i++)
				{
					// Each scene name serves as both the caption and the id. The extra items are
					// appended after all scenes.
					MyMenu.AddItem(new HCMenuItem(NewScenes[i].Name, NewScenes[i].Name, ImageManager.Get("Scene"), new VObjectString(OnMenuPress)));
				}
			}

			if (ShowCookies)
			{
				MyMenu.AddItem(new HCMenuItem("~ClearCookies", "ClearCookies", ImageManager.Get("Delete"), new VObjectString(OnMenuPress)));
			}

			if (ShowCache)
			{
				MyMenu.AddItem(new HCMenuItem("~ClearCache", "ClearCache", ImageManager.Get("Delete"), new VObjectString(OnMenuPress)));
			}

			if (ShowDebug)
			{
				MyMenu.AddItem(new HCMenuItem("~Debug", "Debug", ImageManager.Get("Script"), new VObjectString(OnMenuPress)));
			}

			// The menu button appears only with debug enabled or with at least two scenes. With
			// one scene and no debug it is hidden, and OnResize gives its slot to the progress
			// bar.
			MyScenes.Visible = ShowDebug || (NewScenes != null && NewScenes.Count > 1);
			OnResize();

		}

		public bool ShowFullscreen
		{
			get
			{
				return MyFullscreen.Visible;
			}
			set
			{
				MyFullscreen.Visible = value;
			}
		}

		void OnMenuPress(object Sender, string MenuId)
		{
			// The fixed ids are tested before scene names, so a scene whose name matches one of
			// them triggers that action instead.
			if (MenuId == "Debug")
			{
				if (OnDebug != null)
				{OnDebug();}
			}

			else if (MenuId == "ClearCookies")
			{
				if (OnClearCookies != null)
				{OnClearCookies();}
			}

			else if (MenuId == "ClearCache")
			{
				HCCache.Clear();
			}

			else if (OnScene != null)

			{
				for (int i = 0; i < MySceneList.Count; i++)
				{
					if (MySceneList[i].Name == MenuId)
					{
						// Scene numbers passed out are 1-based: the third menu scene raises
						// OnScene(3).
						OnScene(i + 1);
						break;
					}
				}
			}
		}

		protected override void OnResize()
		{
			int Gap = 2;

			// Worked example for a 400x30 bar with every part visible: BS is 27. Restart sits at x
			// 2, Pause/Refresh at 31 and Scenes at 60, which leaves Pos at 89.
			int BS = Height - Gap - Gap + 1;
			int Pos = Gap;

			MyRestart.Bounds = new HCRectangle(Pos, Gap, BS, BS);
			Pos += Gap;
			Pos += BS;

			MyPause.Bounds = new HCRectangle(Pos, Gap, BS, BS);
			MyRefresh.Bounds = new HCRectangle(Pos, Gap, BS, BS);
			Pos += Gap;
			Pos += BS;

			if (MyScenes.Visible)
			{
				MyScenes.Bounds = new HCRectangle(Pos, Gap, BS, BS);
				Pos += Gap;
				Pos += BS;
			}

			int RightEdge = Gap;

			if (MyFullscreen.Visible)
			{
				RightEdge += BS + BS;
				// For a width of 400 the fullscreen button sits at x 352, and RightEdge becomes
				// 56. The button is shifted 6 pixels to the right within the two slots it
				// reserves.
				MyFullscreen.Bounds = new HCRectangle(Size.Width - BS - BS + 6, Gap, BS, BS);
			}



			if (MyShowVolume)
			{
				// The volume cluster takes 22% of the width but at least two buttons: at a width
				// of 400 that is 88, so the button sits at 256 and the slider at 283 with a width
				// of 61. RightEdge becomes 144.
				int AudioWidth = (int)(Width * 0.22);
				if (AudioWidth < BS + BS)
				{AudioWidth = BS + BS;}

				MyAudio.Bounds = new HCRectangle(Size.Width - RightEdge - AudioWidth, Gap, BS, BS);

				MyAudioProgress.Bounds = new HCRectangle(Size.Width - RightEdge - AudioWidth + BS, Gap, AudioWidth - BS, BS);
				RightEdge += AudioWidth;
			}

			// The progress bar fills the space that is left, inset by Gap vertically: in the
			// example it is 167 wide starting at 89. The address box uses the same span, minus one
			// more Gap.
			MyProgress.Bounds = new HCRectangle(Pos, Gap + Gap, Width - Pos - RightEdge, BS - Gap - Gap);

			((HCControl)MyAddress).Bounds = new HCRectangle(Pos, Gap, Width - Gap - Pos - RightEdge, BS);
		}

		public string Address
		{
			get
			{
				return ((HCControl)MyAddress).Text;
			}
			set
			{
				((HCControl)MyAddress).Text = value;
			}
		}

		public override void OnRender(HCEvent e)
		{
			// The black fill is painted first so the white symbols on the child buttons stand out;
			// the base call then renders the children.
			e.Graphics.FillFlatRectangle(HCBrush.Black, new HCRectangle(0, 0, Width, Height));

			base.OnRender(e);
		}

		string ToTime(int Frame)
		{

			// Integer division truncates: frame 750 gives 62 seconds, which is formatted as
			// "1:02".
			int Seconds = (int)(Frame / 12);
			int Minutes = 0;
			if (Seconds > 59)
			{Minutes = Seconds / 60; Seconds = Seconds - Minutes * 60;}

			return Minutes + ":" + String.Format("{0:00}", Seconds);
		}
	}
}
