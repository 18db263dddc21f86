/*
 * A video player control that exposes playback events and drives them from a polling timer.
 * Setting FileName first clears the state. It then reads the file header to build a codec label
 * for error messages, raises OnRatioChanged and OnStarting, and sets Running. Running creates a
 * timer whose ticks are moved to the UI thread and handled by TSUpdate. TSUpdate raises
 * OnPositionChanged on each tenth-second change and OnEnding once the position reaches Duration.
 * Exceptions are mapped to localized messages through OnError.
 */
using System;
using System.IO;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace LordaNo.AudioVideo
{
	class VideoPlayer : BaseControl
	{
		public event VObject OnPositionChanged { add { MyPositionChanged += value; } remove { MyPositionChanged -= value; } }
		VObject MyPositionChanged;
		public event VObject OnStarting { add { MyStarting += value; } remove { MyStarting -= value; } }
		VObject MyStarting;
		public event VObject OnStopping { add { MyStopping += value; } remove { MyStopping -= value; } }
		VObject MyStopping;
		public event VObject OnEnding { add { MyEnding += value; } remove { MyEnding -= value; } }
		VObject MyEnding;
		public event VObject OnPause { add { MyPause += value; } remove { MyPause -= value; } }
		VObject MyPause;
		public event VObject OnResume { add { MyResume += value; } remove { MyResume -= value; } }
		VObject MyResume;
		public event VObject OnRatioChanged { add { MyRatioChanged += value; } remove { MyRatioChanged -= value; } }
		VObject MyRatioChanged;
		public event VObjectString OnError { add { MyError += value; } remove { MyError -= value; } }
		VObjectString MyError;

		public bool AutoPlay { get { return MyAutoPlay; } set { MyAutoPlay = value; } }
		bool MyAutoPlay = true;

		const int WM_APP = 0x8000;
		const int WM_GRAPHNOTIFY = WM_APP + 0x0001;
		const int EC_COMPLETE = 0x01; // Complete

		const int WS_CHILD = 0x40000000; // child window
		const int WS_CLIPCHILDREN = 0x02000000;

		public VideoPlayer() { }

		protected override void OnResize(EventArgs e)
		{
		}

		/// <summary>
		/// Setting Running to true creates the timer only if none exists, so repeated sets do not
		/// stack timers. Setting it to false disposes the timer and drops it.
		/// </summary>
		public bool Running { get { return MyRunning; } set { MyRunning = value; if (value) { if (MyTimer == null) MyTimer = new HCSafeTimer(OnTick, 200, 200); } else if (MyTimer != null) { MyTimer.Dispose(); MyTimer = null; } } }
		bool MyRunning;

		public int Volume { get { return 0; } set { } }

		/// <summary>
		/// The -1 start value differs from any position value of zero or more, so the first tick
		/// always raises OnPositionChanged.
		/// </summary>
		int MyLastPosition = -1;
		HCSafeTimer MyTimer;
		private bool IsDisposed;

		private string MyFileName;
		public string FileName
		{
			get { return MyFileName; }
			set
			{
				MyFileName = value;
				Clear();
				string Codec=null;
				try
				{
					if (!string.IsNullOrEmpty(value))
					{
						try
						{
							if (File.Exists(value))
							{
								FileStream F = File.Open(value, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
								// The label is only built when the file is longer than 30 bytes.
								// Bytes 0x10–0x13 and 0x14–0x17 are taken as characters, joined
								// with a space, uppercased, and used in the codec error message.
								if (F.Length > 30)
								{
									byte[] B = new byte[30];
									F.Read(B, 0, 30);
									string S = string.Empty;
									for (int I = 0x10; I < 0x14; I++)
										S += (char)B[I];
									S += " ";
									for (int I = 0x14; I < 0x18; I++)
										S += (char)B[I];
									Codec = Tools.StringToUpper(S);
									Console.WriteLine(Codec);
								}
								F.Close();
							}
						}
						catch (Exception E)
						{
							// A failure while reading the header is only logged, and loading
							// continues with Codec still null.
							Console.WriteLine(E);
						}

						// setting volume
						Volume = 100;

						// trigger it it!
						if (MyRatioChanged != null) MyRatioChanged(this);
						if (MyStarting != null) MyStarting(this);
						Running = true;
					}
				}
				catch(Exception E)
				{
					if (MyError != null)
					{
						// A message containing this code gets the codec error with the label.
						// Otherwise, a missing file gets the not-found message, and anything else
						// gets the generic message.
						if (E.Message.IndexOf("0x80040265") > -1)
						{
							MyError(this, Lang.Get("ErrorVideoFileCodec", Codec));
							return;
						}
						try { if (!File.Exists(value)) { MyError(this, Lang.Get("ErrorVideoFileNotFound")); return; } }
						catch { }
						MyError(this, Lang.Get("ErrorVideoFile"));
					}
				}
			}
		}

		private void OnTick(object Sender)
		{
			if (!IsDisposed)
			{
				try
				{
					// Invoke moves the update onto the control's thread when the tick arrives on
					// another thread.
					if (InvokeRequired) Invoke(new VEmpty(TSUpdate));
					else TSUpdate();
				}
				catch { }
			}
		}

		private void TSUpdate()
		{
			// Positions are compared in tenths of a second. For example, 12.34 and 12.38 both give
			// 123, so no event is raised between them.
			int P = (int)(10 * CurrentPosition);
			if (P != MyLastPosition)
			{
				if (MyPositionChanged != null) MyPositionChanged(this);
				MyLastPosition = P;
			}
			if (Running)
			{
				try
				{
					if (Duration > 0 && CurrentPosition >= Duration)
					{
						// Running is cleared before OnEnding is raised, so handlers see a stopped
						// player whose timer is already gone.
						Running = false;
						if (MyEnding != null) MyEnding(this);
					}
				}
				catch { }
			}

		}

		public void Clear()
		{
			Running = false;
			MyLastPosition = -1;
		}

		protected override void Dispose(bool disposing)
		{
			Clear();
			// Clear stops the timer first. IsDisposed then makes any tick that was already in
			// flight return without updating.
			IsDisposed = true;
			base.Dispose(disposing);
		}

		public double Duration { get { return 0; } }
		public double CurrentPosition { get { return 0; } set { } }

		public void Stop()
		{
			Running = false;
		}

		public void Play()
		{
		}

		public void Pause()
		{
		}

		public bool IsPaused { get { return false; } }

		public HCSize VideoSize {	get {	return new HCSize(); } }
		public float VideoRatio	{	get	{ return 1.33f; } }

		private enum MediaStatus
		{
			None = 0,
			Stopped = 1,
			Paused = 2,
			Running = 3,
		}
	}
}
