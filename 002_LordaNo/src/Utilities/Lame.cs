/*
 * Runs an external LAME executable to re-encode, decode or encode audio files. The executable path
 * is worked out once and cached, and each public method builds a command line of quoted paths,
 * starts the process with a hidden window and blocks until it exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using PeldeLia;

namespace LordaNo.Utilities
{
	public class Lame
	{
		private static String MyFilename;

		private static String Filename
		{
			get {
				if (MyFilename == null)
				{
					// On Mac the binary sits in the bundle's Resources folder, found by swapping
					// MonoBundle for Resources in the executable's directory.
					if (Tools.IsRunningOnMac)
						MyFilename = Path.GetDirectoryName(SystemInformation.ExecutablePath).Replace("MonoBundle", "Resources") + Path.DirectorySeparatorChar + "lame";
					else
						MyFilename = Path.GetDirectoryName(SystemInformation.ExecutablePath) + Path.DirectorySeparatorChar + "Lame.exe";
				}
				return MyFilename;
			}
		}

		private static String Quote(String Value)
		{
			if (Value == null)
				return "\"\"";
			// Inner quotes are backslash-escaped so each path stays one argument; null becomes an
			// empty quoted argument.
			return "\"" + Value.Replace("\"", "\\\"") + "\"";
		}

		public static void CompressMP3(String MP3, String MP3Compress, String Settings)
		{
			// Settings needs at least two characters: the first two are dropped, so "ab16" passes
			// "16" to --resample.
			ProcessStartInfo psi= new ProcessStartInfo(Filename, "-V9 -a -q0 --mp3input --resample " + Quote(Settings.Substring(2)) + " -B32 --verbose " + " " + Quote(MP3) + " " + Quote(MP3Compress));
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			Process proc = new Process();
			proc.StartInfo = psi;
			proc.Start();
			proc.WaitForExit();
		}

		public static void CompressMP3(String MP3, String MP3Compress)
		{
			// Same as the overload above, with the resample value fixed at 16.
			ProcessStartInfo psi= new ProcessStartInfo(Filename, "-V9 -a -q0 --mp3input --resample 16 -B32 --verbose " + " " + Quote(MP3) + " " + Quote(MP3Compress));
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			Process proc = new Process();
			proc.StartInfo = psi;
			proc.Start();
			proc.WaitForExit();
		}

		public static void MP3ToWav(String MP3, String Wav)
		{
			ProcessStartInfo psi= new ProcessStartInfo(Filename, "--decode --mp3input " + Quote(MP3) + " " + Quote(Wav));
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			Process proc = new Process();
			proc.StartInfo = psi;
			proc.Start();
			proc.WaitForExit();
		}

		public static void WavToMp3(String Wav, String MP3)
		{
			ProcessStartInfo psi= new ProcessStartInfo(Filename, Quote(Wav) + " " + Quote(MP3));
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			Process proc = new Process();
			proc.StartInfo = psi;
			proc.Start();
			proc.WaitForExit();
		}
	}
}
