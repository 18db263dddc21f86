/*
 * Wraps an AVAudioPlayer loaded from a file path and relays its FinishedPlaying notification as
 * the Ending event. If construction fails, the error is logged and MySound is left null. After
 * that, every member does nothing or returns zero. The static PreloadAudio runs on a background
 * thread: it copies the embedded Silent.mp3 into the temp folder if the file is absent, then plays
 * it once and disposes it.
 */
using System;
using System.IO;
using System.Reflection;
using PeldeLia;
using PeldeLia.Utilities;
using MonoMac.Foundation;
using MonoMac.AVFoundation;

namespace LordaNo.AudioVideo
{
	class Audio
	{
		public event VObject Ending { add { MyEnding += value; } remove { MyEnding -= value; } }
		VObject MyEnding;
		AVAudioPlayer MySound;

		public Audio(string NewFilename)
		{
			try
			{
				// The false argument marks the path as a file rather than a directory when the
				// file URL is built.
				MySound = AVAudioPlayer.FromUrl(new NSUrl(NewFilename, false));
				if (MySound != null)
				{
					MySound.FinishedPlaying += OnEnd;
				}
			}
			catch (Exception E)
			{
				Tools.WriteLine(E);
				MySound = null;
			}
		}

		private void OnEnd(object Sender, AVStatusEventArgs eventargs)
		{
			if (MyEnding != null) MyEnding(this);
		}

		static bool Loaded;
		static VEmpty MyPreload;
		public static void PreloadAudio()
		{
			// The delegate is created once and reused for every thread start.
			if (MyPreload == null) MyPreload = TPreloadAudio;
			HCSafeThread.Start(MyPreload);
		}

		static void TPreloadAudio()
		{
			if (!Loaded)
			{
				Tools.WriteLine("Preload Audio");
				// Loaded is set before any work is done, so after the first run, later runs do
				// nothing even if extraction failed.
				Loaded = true;
				string Path = System.IO.Path.GetTempPath() + "Silent.mp3";
				if (!File.Exists(Path))
				{
					try
					{
						Assembly A = typeof(Audio).Assembly;
						Stream S = A.GetManifestResourceStream(typeof(Audio), "Silent.mp3");
						// The whole resource is read with a single Read call into a buffer the
						// size of the stream. Any failure is swallowed, and the File.Exists check
						// below then skips playback.
						byte[] By = new byte[S.Length];
						S.Read(By, 0, By.Length);
						S.Dispose();
						HCIO.SaveBytes(Path, By);
					}
					catch { }
				}
				if (File.Exists(Path))
				{
					Audio A = new Audio(Path);
					A.Play();
					A.Dispose();
				}
			}
		}

		/// <summary>
		/// Volume maps the player's 0–1 float to a 0–100 integer. For example, 0.456 reads as 46,
		/// and setting 50 stores 0.5.
		/// </summary>
		public int Volume { get { if (MySound == null) return 0; return (int)System.Math.Round(MySound.Volume * 100); } set { if (MySound != null) MySound.Volume = value / 100f; } }
		public double Duration { get { if (MySound == null) return 0.0; return MySound.Duration; } }
		public double CurrentPosition { get { if (MySound == null) return 0.0; return MySound.CurrentTime; } set { if (MySound != null) MySound.CurrentTime = value; } }
		public bool Playing { get { return false; } }

		public bool Stopped { get { return false; } }

		public void Clear()
		{
			if (MySound != null)
			{
				MySound.Dispose();
				MySound = null;
			}
		}

		public void Dispose()
		{
			if (MySound != null)
			{
				MySound.Dispose();
				MySound = null;
			}
		}
		~Audio() { Dispose(); }

		public void Play()
		{
			if (MySound != null)
			{
				// Play always restarts from the beginning, whereas Resume continues from the
				// current time.
				if (MySound.CurrentTime != 0) MySound.CurrentTime = 0;
				MySound.Play();
			}
		}

		public void Play(double Value)
		{
			if (MySound != null)
			{
				MySound.CurrentTime = Value;
				MySound.Play();
			}
		}

		public void Stop()
		{
			if (MySound != null)
			{
				MySound.Stop();
			}
		}

		public void Pause()
		{
			if (MySound != null)
			{
				MySound.Pause();
			}
		}

		public void Resume()
		{
			if (MySound != null)
			{
				MySound.Play();
			}
		}
	}
}
