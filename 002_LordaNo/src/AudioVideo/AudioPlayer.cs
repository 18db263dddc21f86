/*
 * A control that owns one Audio object and turns its exceptions into a localized Error string.
 * Once an error is set, playback calls do nothing. The byte-array constructor saves the data to a
 * temp path that Dispose deletes. Play and Play(double) clear the loop flag, and PlayLoop sets it.
 * When the sound ends, the loop flag decides whether playback restarts before OnEnded is raised.
 */
using System;
using System.IO;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.AVFoundation;

namespace LordaNo.AudioVideo
{
	public class AudioPlayer : BaseControl
	{
		public event VObject OnEnded { add { MyEnded += value; } remove { MyEnded -= value; } }
		VObject MyEnded;
		bool IsDead;

		bool Loop;
		string MyTempFile;
		string MyError;
		Audio MySound;
		public AudioPlayer() { }

		public AudioPlayer(byte[] Data)
		{
			try
			{
				MyTempFile = Path.GetTempFileName();
				// The data is saved under the temp name with ".mp3" in place of ".tmp". That
				// renamed path is what Load opens and what Dispose deletes.
				MyTempFile = MyTempFile.Replace(".tmp", ".mp3");
				HCIO.SaveBytes(MyTempFile, Data);
				Load(MyTempFile);
			}
			catch (Exception E)
			{
				MyError = Lang.Get("ErrorOpenSound", E.Message);
				Tools.TrackError("Sound " + E.Message);
			}
		}

		public AudioPlayer(string NewFilename)	{ Load(NewFilename); }

		public void Load(string NewFilename)
		{
			// The handler is detached before the old sound is disposed, so the old sound cannot
			// raise endings into this player after a reload.
			if (MySound != null)
			{
				MySound.Ending -= MySound_Ending;
				MySound.Dispose();
				MySound = null;
			}
			try
			{
				// The Audio constructor logs its own failures instead of throwing, so in that case
				// this catch is not reached and the player simply has a silent sound.
				MySound = new Audio(NewFilename);
				MySound.Ending += MySound_Ending;
			}
			catch (Exception E)
			{
				MyError = Lang.Get("ErrorOpenSound", E.Message);
				Tools.TrackError("Sound B " + E.Message);
			}
		}

		public double Duration { get { if (MySound == null) return 0; return MySound.Duration; } }
		public double CurrentPosition { get { if (MySound == null) return 0; return MySound.CurrentPosition; } set { if (MySound != null) MySound.CurrentPosition = value; } }
		/// <summary>
		/// With no sound loaded, Volume reports 100, whereas Audio reports 0 when it has no player.
		/// </summary>
		public int Volume { get { if (MySound == null) return 100; return MySound.Volume; } set { if (MySound != null) MySound.Volume = value; } }		

		void MySound_Ending(object sender)
		{
			// When looping, playback restarts first, and OnEnded is still raised after every pass.
			if (Loop) PlayLoop();
			if (MyEnded != null) MyEnded(this);
		}

		public string Error { get { return MyError; } }
		public bool HasError { get { return MyError != null; } }

		public void Play()
		{
			Loop = false;
			if (MyError == null && MySound != null)
			{
				try { MySound.Play(); }
				catch (Exception E)
				{
					MyError = Lang.Get("ErrorPlaySound", E.Message);
					Tools.TrackError("Play Sound " + E.Message);
				}
			}
		}

		public void Play(double Value)
		{
			Loop = false;
			if (MyError == null && MySound != null)
			{
				try { MySound.Play(Value); }
				catch (Exception E)
				{
					MyError = Lang.Get("ErrorPlaySound", E.Message);
					Tools.TrackError("PLay Sound " + E.Message);
				}
			}
		}

		public void PlayLoop()
		{
			Loop = true;
			if (MyError == null && MySound != null)
			{
				try { MySound.Play(); }
				catch (Exception E)
				{
					MyError = Lang.Get("ErrorPlaySound", E.Message);
					Tools.TrackError("PLay Loop Sound " + E.Message);
				}
			}
		}

		public static void PreloadAudio() { Audio.PreloadAudio(); }

		public void Stop()
		{
			if (MyError == null && MySound != null)
			{
				try { MySound.Stop(); }
				catch (Exception E)
				{
					MyError = Lang.Get("ErrorStopSound", E.Message);
					Tools.TrackError("Stop Sound " + E.Message);
				}
			}
		}

		public void Pause()
		{
			if (MyError == null && MySound != null)
			{
				try { MySound.Pause(); }
				catch (Exception E)
				{
					MyError = Lang.Get("ErrorPauseSound", E.Message);
					Tools.TrackError("Pause Sound " + E.Message);
				}
			}
		}

		public void Resume()
		{
			if (MyError == null && MySound != null)
			{
				try { MySound.Resume(); }
				catch (Exception E)
				{
					MyError = Lang.Get("ErrorResumeSound", E.Message);
					Tools.TrackError("Resume Sound " + E.Message);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// IsDead ensures the sound is detached and disposed at most once, however often
			// Dispose runs.
			if (!IsDead)
			{
				if (MyError == null && MySound != null)
				{
					Loop = false;
					try { MySound.Ending -= MySound_Ending; MySound.Dispose(); }
					catch (Exception E)
					{
						MyError = Lang.Get("ErrorDisposeSound", E.Message);
						Tools.TrackError("Dispose Sound " + E.Message);
					}
				}
				IsDead = true;
			}
			// The temp-file cleanup runs on every call. When no temp file was made, MyTempFile is
			// null and File.Exists returns false.
			if (File.Exists(MyTempFile)) try { File.Delete(MyTempFile); } catch { }
			base.Dispose(disposing);
		}
	}
}
