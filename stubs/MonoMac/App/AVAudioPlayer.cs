// Stand-in for MonoMac (AVFoundation): an AVAudioPlayer that plays no sound. It reads the length of
// WAV and MP3 files, runs a clock for CurrentTime while "playing", and raises FinishedPlaying on the
// UI thread when the end is reached.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using MonoMac.Foundation;

namespace MonoMac.AVFoundation
{
	public class AVStatusEventArgs : EventArgs
	{
		public AVStatusEventArgs(bool status) { Status = status; }
		public bool Status { get; private set; }
	}

	public class AVAudioPlayer : NSObject
	{
		readonly Stopwatch Clock = new Stopwatch();
		double StartAt;
		bool Playing;
		Timer EndTimer;
		int Generation;

		AVAudioPlayer(double NewDuration) { Duration = NewDuration; Volume = 1; }

		/// <summary>A player for a local sound file, or null when the file cannot be read.</summary>
		public static AVAudioPlayer FromUrl(NSUrl url)
		{
			try { return new AVAudioPlayer(ReadDuration(File.ReadAllBytes(url.Path))); }
			catch (IOException) { return null; }
			catch (UnauthorizedAccessException) { return null; }
		}

		public event EventHandler<AVStatusEventArgs> FinishedPlaying;
		public float Volume { get; set; }
		public double Duration { get; private set; }

		public double CurrentTime
		{
			get { return Playing ? Math.Min(Duration, StartAt + Clock.Elapsed.TotalSeconds) : StartAt; }
			set
			{
				StartAt = Math.Max(0, Math.Min(Duration, value));
				if (Playing) { Clock.Restart(); Schedule(); }
			}
		}

		public bool Play()
		{
			if (!Playing)
			{
				Playing = true;
				Clock.Restart();
				Schedule();
			}
			return true;
		}

		public void Pause()
		{
			if (!Playing) return;
			StartAt = CurrentTime;
			Playing = false;
			Cancel();
		}

		/// <summary>Stops playing; as in Cocoa, CurrentTime stays where it was.</summary>
		public void Stop() { Pause(); }

		void Schedule()
		{
			Cancel();
			int Mine = Generation;
			EndTimer = new Timer(State => BeginInvokeOnMainThread(delegate
			{
				if (Mine != Generation || !Playing) return;
				Playing = false;
				StartAt = 0;
				if (FinishedPlaying != null) FinishedPlaying(this, new AVStatusEventArgs(true));
			}), null, (long)Math.Max(0, (Duration - StartAt) * 1000), Timeout.Infinite);
		}

		void Cancel()
		{
			Generation++;
			if (EndTimer != null) EndTimer.Dispose();
			EndTimer = null;
		}

		protected override void Dispose(bool disposing)
		{
			Playing = false;
			Cancel();
			base.Dispose(disposing);
		}

		static readonly int[][] Kbps =
		{
			new int[] { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 },
			new int[] { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },
			new int[] { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },
			new int[] { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },
			new int[] { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 }
		};

		/// <summary>Seconds of sound in a WAV file (data size / byte rate) or an MP3 file (sum of its frames).</summary>
		static double ReadDuration(byte[] B)
		{
			if (B.Length > 12 && Encoding.ASCII.GetString(B, 0, 4) == "RIFF" && Encoding.ASCII.GetString(B, 8, 4) == "WAVE")
			{
				int ByteRate = 0;
				for (int Pos = 12; Pos + 8 <= B.Length; )
				{
					string Id = Encoding.ASCII.GetString(B, Pos, 4);
					int Size = BitConverter.ToInt32(B, Pos + 4);
					if (Id == "fmt " && Pos + 20 <= B.Length) ByteRate = BitConverter.ToInt32(B, Pos + 16);
					else if (Id == "data") return ByteRate > 0 ? Math.Min(Size, B.Length - Pos - 8) / (double)ByteRate : 0;
					if (Size < 0) break;
					Pos += 8 + Size + (Size & 1);
				}
				return 0;
			}
			int P = 0;
			if (B.Length > 10 && Encoding.ASCII.GetString(B, 0, 3) == "ID3") P = 10 + ((B[6] & 0x7F) << 21 | (B[7] & 0x7F) << 14 | (B[8] & 0x7F) << 7 | (B[9] & 0x7F));
			double Seconds = 0;
			while (P + 4 <= B.Length)
			{
				int Version = (B[P + 1] >> 3) & 3, Layer = (B[P + 1] >> 1) & 3, Rate = B[P + 2] >> 4, RateIndex = (B[P + 2] >> 2) & 3;
				if (B[P] == 0xFF && (B[P + 1] & 0xE0) == 0xE0 && Version != 1 && Layer != 0 && Rate != 0 && Rate != 15 && RateIndex != 3)
				{
					int SampleRate = new int[] { 44100, 48000, 32000 }[RateIndex] >> (Version == 3 ? 0 : Version == 2 ? 1 : 2);
					int Bitrate = 1000 * Kbps[Version == 3 ? 3 - Layer : Layer == 3 ? 3 : 4][Rate];
					int Samples = Layer == 3 ? 384 : (Layer == 2 || Version == 3) ? 1152 : 576;
					int Padding = (B[P + 2] >> 1) & 1;
					P += Layer == 3 ? (12 * Bitrate / SampleRate + Padding) * 4 : Samples / 8 * Bitrate / SampleRate + Padding;
					Seconds += Samples / (double)SampleRate;
				}
				else P++;
			}
			return Seconds;
		}
	}
}
