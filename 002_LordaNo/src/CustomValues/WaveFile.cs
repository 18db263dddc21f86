/*
 * Loads a RIFF wave file and turns its samples into waveform data, either a small drawn image or
 * lists of scaled heights for plotting. The constructor runs the RIFF, fmt and data chunk readers
 * in that order over one FileStream, each starting where the previous one stopped, and it swallows
 * any failure. After a failed load the drawing methods see no samples and return null, or an empty
 * list with Seconds set to 0.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.CustomValues
{
	public class WaveFile
	{
		private class Riff
		{
			private byte[] m_RiffID;
			private uint m_RiffSize;
			private byte[] m_RiffFormat;

			public Riff()
			{
				m_RiffID = new byte[4];
				m_RiffFormat = new byte[4];
			}

			/// <summary>
			/// Reads the 12-byte file header and checks only the first ID byte. The BinaryReader
			/// stays undisposed, because disposing it would close inFS, which the next readers
			/// still need.
			/// </summary>
			public void ReadRiff(FileStream inFS)
			{
				inFS.Read(m_RiffID, 0, 4);
				if (m_RiffID[0] != 'R')
				{
					throw new System.Exception("Riff ID Not Valid");
				}

				BinaryReader br = new BinaryReader(inFS);
				m_RiffSize = br.ReadUInt32();
				inFS.Read(m_RiffFormat, 0, 4);
			}

			public byte[] RiffID
			{
				get { return m_RiffID; }
			}

			public uint RiffSize
			{
				get { return m_RiffSize; }
			}

			public byte[] RiffFormat
			{
				get { return m_RiffFormat; }
			}
		}

		private class Fmt
		{
			private byte[] m_FmtID;
			private uint m_FmtSize;
			private ushort m_FmtTag;
			private ushort m_Channels;
			private uint m_SamplesPerSec;
			private uint m_AverageBytesPerSec;
			private ushort m_BlockAlign;
			private ushort m_BitsPerSample;

			public Fmt()
			{
				m_FmtID = new byte[4];
			}

			public void ReadFmt(FileStream inFS)
			{
				inFS.Read(m_FmtID, 0, 4);
				if (m_FmtID[0] != 'f')
				{
					throw new System.Exception("Format ID Not Valid");
				}

				BinaryReader br = new BinaryReader(inFS);
				m_FmtSize = br.ReadUInt32(); ;
				m_FmtTag = br.ReadUInt16();
				m_Channels = br.ReadUInt16();
				m_SamplesPerSec = br.ReadUInt32();
				m_AverageBytesPerSec = br.ReadUInt32();
				m_BlockAlign = br.ReadUInt16();
				m_BitsPerSample = br.ReadUInt16();
				// The 12 header bytes plus the 8-byte chunk header put the fmt body at 20, so this
				// seek skips any extra fmt bytes. With FmtSize 16 the stream lands on 36, where
				// the data chunk ID must start or ReadData throws.
				inFS.Seek(m_FmtSize + 20, SeekOrigin.Begin);
			}

			public byte[] FmtID
			{
				get { return m_FmtID; }
			}

			public uint FmtSize
			{
				get { return m_FmtSize; }
			}

			public ushort FmtTag
			{
				get { return m_FmtTag; }
			}

			public ushort Channels
			{
				get { return m_Channels; }
			}

			public uint SamplesPerSec
			{
				get { return m_SamplesPerSec; }
			}

			public uint AverageBytesPerSec
			{
				get { return m_AverageBytesPerSec; }
			}

			public ushort BlockAlign
			{
				get { return m_BlockAlign; }
			}

			public ushort BitsPerSample
			{
				get { return m_BitsPerSample; }
			}
		}

		private class Data
		{
			private byte[] m_DataID;
			private uint m_DataSize;
			private short[] m_Data;
			private int m_NumSamples;

			public Data()
			{
				m_DataID = new byte[4];
			}

			public void ReadData(FileStream inFS)
			{
				inFS.Read(m_DataID, 0, 4);
				if (m_DataID[0] != 'd')
				{
					throw new System.Exception("Data ID Not Valid");
				}
				BinaryReader br = new BinaryReader(inFS);
				m_DataSize = br.ReadUInt32();

				long dataStart = inFS.Position;
				long available = Math.Max(0L, inFS.Length - dataStart);
				// The sample count is capped by the bytes actually present after the data header. For
				// example, a DataSize of 88200 in a long enough file gives 44100 samples.
				m_NumSamples = (int)(Math.Min((long)m_DataSize, available) / 2);
				m_Data = new short[m_NumSamples];

				// Read Raw Data
				for (int i = 0; i < m_NumSamples; i++)
				{
					// Each sample is read as a signed 16-bit value whatever BitsPerSample says,
					// and the channels stay interleaved in one array.
					m_Data[i] = br.ReadInt16();
				}
			}

			public byte[] DataID
			{
				get { return m_DataID; }
			}

			public uint DataSize
			{
				get { return m_DataSize; }
			}

			public short this[int pos]
			{
				get { return (m_Data[pos]); }
			}

			public int NumSamples
			{
				get { return m_NumSamples; }
			}
		}

		private Riff m_Riff;
		private Fmt m_Fmt;
		private Data m_Data;

		/// <summary>
		/// All three readers exist before any read, so a header failure leaves m_Data non-null with
		/// zero samples, while failing to open the file leaves it null. The stream is closed in
		/// either case.
		/// </summary>
		public WaveFile(string inFilepath)
		{
			FileStream fs = null;
			try
			{
				FileInfo fi = new FileInfo(inFilepath);
				fs = fi.OpenRead();
				m_Riff = new Riff();
				m_Fmt = new Fmt();
				m_Data = new Data();
				m_Riff.ReadRiff(fs);
				m_Fmt.ReadFmt(fs);
				m_Data.ReadData(fs);
			}
			catch
			{
			}

			if (fs != null)
				fs.Close();
		}

		public HCImage Draw()
		{
			if (m_Data != null && m_Data.NumSamples > 0)
			{
				int bitrate = m_Fmt.BitsPerSample / 16;
				int samp_per_pixel = 30;

				short sample = m_Data[0];
				int image_height = 26;
				float x1 = 0;
				// Maps -32768..32767 onto 0..image_height-1 with integer division, so silence
				// lands at row 13 of 26.
				float y1 = (sample + 32768) * image_height / 65536;
				// BitsPerSample / 16 is 1 for 16-bit audio. For example, 88200 samples at 44100 Hz
				// stereo give 1 second and an image 96 pixels wide (12 × 8 per second).
				double length_sec = (double)m_Data.NumSamples / (m_Fmt.SamplesPerSec * m_Fmt.Channels * bitrate);
				const int samp_per_sec = 8;
				int img_width = (int)Math.Ceiling(length_sec * 12 * samp_per_sec);

				HCImage I = new HCImage(img_width, image_height);
				HCGraphics ig = HCGraphics.FromImage(I);

				// Init Graphics Settings
				ig.Smooth();

				// Draw middle-line
				// Dark line at middle where y is 0
				ig.DrawLine(IconColors.BluePen, 0, image_height / 2, img_width, image_height / 2);
				// The step is recomputed so the samples spread across the whole image width; it is
				// at least 2, so half of it still advances the loop.
				samp_per_pixel = Math.Max(2, m_Data.NumSamples / img_width);

				// x is i / samp_per_pixel, so the last sample lands near img_width; in the
				// 1-second example samp_per_pixel is 918 and each segment spans 459 samples.
				for (int i = 0; i < m_Data.NumSamples; i += samp_per_pixel / 2)
				{
					sample = m_Data[i];
					int y2 = (sample + 32768) * image_height / 65536;
					ig.DrawLineD(IconColors.BluePen, x1, y1, (float)i / samp_per_pixel, y2);
					x1 = (float)i / samp_per_pixel;
					y1 = y2;
				}

				ig.Dispose();
				return I;
			}
			else
			{
				return null;
			}
		}

		public List<int> GetDrawData600(ref double Seconds)
		{
			List<int> Data = new List<int>();
			if (m_Data != null && m_Data.NumSamples > 0)
			{
				int bitrate = m_Fmt.BitsPerSample / 16;
				int samp_per_pixel = 30;

				short sample = m_Data[0];
				int image_height = 200;
				Seconds = (double)m_Data.NumSamples / (m_Fmt.SamplesPerSec * m_Fmt.Channels * bitrate);

				int resolution = 300;
				// A fixed 300 divisions with the half-step loop give about 600 heights whatever
				// the length. For example, 88200 samples give a step of 147 and exactly 600 values
				// in 0..199.
				samp_per_pixel = m_Data.NumSamples / resolution;
				if (samp_per_pixel < 2)
					samp_per_pixel = 2;

				for (int i = 0; i < m_Data.NumSamples; i += samp_per_pixel / 2)
				{
					sample = m_Data[i];
					int y2 = (sample + 32768) * image_height / 65536;
					Data.Add(y2);
				}
			}
			else
			{
				Seconds = 0;
			}
			return Data;
		}

		public List<int> GetDrawData(ref double Seconds)
		{
			List<int> Data = new List<int>();
			if (m_Data != null && m_Data.NumSamples > 0)
			{
				int bitrate = m_Fmt.BitsPerSample / 16;
				int samp_per_pixel = 30;

				short sample = m_Data[0];
				int image_height = 200;
				Seconds = (double)m_Data.NumSamples / (m_Fmt.SamplesPerSec * m_Fmt.Channels * bitrate);
				// Resolution grows at 100 per second, so the half-step loop gives about 200
				// heights per second; 1 second of 88200 samples gives a step of 441 and 200
				// values. Max(1, …) keeps the division defined for clips shorter than 5 ms.
				int resolution = Math.Max(1, (int)Math.Round(Seconds * 100));
				samp_per_pixel = Math.Max(2, m_Data.NumSamples / resolution);

				for (int i = 0; i < m_Data.NumSamples; i += samp_per_pixel / 2)
				{
					sample = m_Data[i];
					int y2 = (sample + 32768) * image_height / 65536;
					Data.Add(y2);
				}
			}
			else
			{
				Seconds = 0;
			}
			return Data;
		}
	}
}
