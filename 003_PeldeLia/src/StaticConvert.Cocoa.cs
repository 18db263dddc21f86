/*
 * Static lookups for the Cocoa backend. Lazily built tables map characters to glyph ids of the
 * application font through an embedded list of glyph names, and map macOS key codes to Windows
 * Forms Keys. Modifier flags are tested for held keys, and further helpers convert modal results
 * and round rectangles. Each table is built on first use and reused afterwards. GetGlyph must run
 * before UsedGlyph, because UsedGlyph builds its set from the glyph table.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.CoreText;
using Keys = System.Windows.Forms.Keys;

namespace PeldeLia
{
	class HCConvert
	{
		private static Dictionary<Int32, Int32> MyGlyphs;
		private static Dictionary<Int32, Boolean> MyGlyphUseds;
		private static Dictionary<Int32, Keys> MyConverts;
		public HCConvert ()
		{
		}
		/// <summary>
		/// Answers whether G is a glyph id that some character maps to. The set is built once, so
		/// glyphs added to MyGlyphs later are not seen.
		/// </summary>
		public static Boolean UsedGlyph(Int32 G)
		{
			if (MyGlyphUseds == null)
			{
				MyGlyphUseds = new Dictionary<int, bool>();
				IEnumerator<KeyValuePair<int,int>> Enumer = MyGlyphs.GetEnumerator();
				while (Enumer.MoveNext())
				{
					if (!MyGlyphUseds.ContainsKey(Enumer.Current.Value))
					{
						MyGlyphUseds.Add(Enumer.Current.Value,true);
					}
				}
			}
			return MyGlyphUseds.ContainsKey(G);
		}
		/// <summary>
		/// Reads the resource "PeldeLia.Unicode.txt" from the assembly of the method that called
		/// GetGlyph. Each line holds a glyph name, a ';' and one or more hexadecimal code points
		/// separated by spaces, and every listed code point is mapped to the font's glyph of that
		/// name.
		/// </summary>
		public static Int32 GetGlyph(Char L)
		{
			if (MyGlyphs == null)
			{
				MyGlyphs = new Dictionary<Int32, Int32>();
				System.Reflection.Assembly _assembly = null;
            	Stream _stream = null;
            	StreamReader _reader = null;
	            string str = null;
    	        _assembly = System.Reflection.Assembly.GetCallingAssembly();
        	    _stream = _assembly.GetManifestResourceStream("PeldeLia.Unicode.txt");
            	if (_stream != null)
            	{
                	_reader = new StreamReader(_stream);
                	str = _reader.ReadToEnd();
                	_reader.Close();
            	}
				// Lines are split on '\r' alone, so with "\r\n" endings each line after the first
				// starts with '\n'.
				string[] lines = str.Split(new char[] {'\r'});
				Tools.WriteLine(lines.Length);
				Int32 CodePosition = 0;
				UInt16 G;
				CTFont Font = new CTFont(PeldeLia.Utilities.Art.FontName,10);
				for (Int32 I = 0; I < lines.Length; I++)
				{
					string[] A = lines[I].Split(new char[] {';'});
					if (A.Length > 1)
					{
						string[] Numbers = A[1].Split(new char[] {' '});
						foreach (string N in Numbers)
						{
							CodePosition = Int32.Parse(N, System.Globalization.NumberStyles.HexNumber);
							// The first line that names a code point wins, and later lines listing
							// it again are ignored.
							if (!MyGlyphs.ContainsKey(CodePosition))
							{
								// Trim strips the leading '\n' left by the split, and a glyph id
								// of 0 means the font has no glyph of that name, so nothing is
								// recorded.
								G = Font.GetGlyphWithName(A[0].Trim());
								if (G > 0)
								{
									MyGlyphs.Add(CodePosition,G);
								}
							}
						}
					}
				}
				Font.Dispose();
				Tools.WriteLine(MyGlyphs.Count);
			}
			// The char is looked up by its UTF-16 code unit, and characters without an entry
			// return 0.
			if (MyGlyphs.ContainsKey(L))
			{
				return MyGlyphs[L];
			}
			return 0;
		}
		
		/// <summary>
		/// Each key code is added once, since Dictionary.Add throws on a repeat. Some Keys values
		/// have two codes: 0x38 and 0x3C both give ShiftKey, and 0x24 and 0x4C both give Return.
		/// </summary>
		private static Dictionary<Int32, Keys> GetConverts()
		{
			if (MyConverts == null)
			{
				MyConverts = new Dictionary<Int32, Keys>();
				MyConverts.Add(0x00, Keys.A);
				MyConverts.Add(0x0b, Keys.B);
				MyConverts.Add(0x08, Keys.C);
				MyConverts.Add(0x02, Keys.D);
				MyConverts.Add(0x0e, Keys.E);
				MyConverts.Add(0x03, Keys.F);
				MyConverts.Add(0x05, Keys.G);
				MyConverts.Add(0x04, Keys.H);
				MyConverts.Add(0x22, Keys.I);
				MyConverts.Add(0x26, Keys.J);
				MyConverts.Add(0x28, Keys.K);
				MyConverts.Add(0x25, Keys.L);
				MyConverts.Add(0x2e, Keys.M);
				MyConverts.Add(0x2d, Keys.N);
				MyConverts.Add(0x1f, Keys.O);
				MyConverts.Add(0x23, Keys.P);
				MyConverts.Add(0x0c, Keys.Q);
				MyConverts.Add(0x0f, Keys.R);
				MyConverts.Add(0x01, Keys.S);
				MyConverts.Add(0x11, Keys.T);
				MyConverts.Add(0x20, Keys.U);
				MyConverts.Add(0x09, Keys.V);
				MyConverts.Add(0x0d, Keys.W);
				MyConverts.Add(0x07, Keys.X);
				MyConverts.Add(0x10, Keys.Y);
				MyConverts.Add(0x06, Keys.Z);
				MyConverts.Add(0x1d, Keys.D0);
				MyConverts.Add(0x12, Keys.D1);
				MyConverts.Add(0x13, Keys.D2);
				MyConverts.Add(0x14, Keys.D3);
				MyConverts.Add(0x15, Keys.D4);
				MyConverts.Add(0x17, Keys.D5);
				MyConverts.Add(0x16, Keys.D6);
				MyConverts.Add(0x1a, Keys.D7);
				MyConverts.Add(0x1c, Keys.D8);
				MyConverts.Add(0x19, Keys.D9);
				MyConverts.Add(0x7a, Keys.F1);
				MyConverts.Add(0x78, Keys.F2);
				MyConverts.Add(0x63, Keys.F3);
				MyConverts.Add(0x76, Keys.F4);
				MyConverts.Add(0x60, Keys.F5);
				MyConverts.Add(0x61, Keys.F6);
				MyConverts.Add(0x62, Keys.F7);
				MyConverts.Add(0x64, Keys.F8);
				MyConverts.Add(0x65, Keys.F9);
				MyConverts.Add(0x67, Keys.F11);
				MyConverts.Add(0x30, Keys.Tab);
				MyConverts.Add(0x38, Keys.ShiftKey);
				MyConverts.Add(0x3C, Keys.ShiftKey);
				MyConverts.Add(0x3B, Keys.ControlKey);
				MyConverts.Add(0x3A, Keys.Alt);
				MyConverts.Add(0x3D, Keys.Alt);
				MyConverts.Add(0x37, Keys.LWin);
				MyConverts.Add(0x36, Keys.LWin);
				MyConverts.Add(0x7B, Keys.Left);
				MyConverts.Add(0x7C, Keys.Right);
				MyConverts.Add(0x7E, Keys.Up);
				MyConverts.Add(0x7D, Keys.Down);
				MyConverts.Add(0x24, Keys.Return);
				MyConverts.Add(0x33, Keys.Back);
				MyConverts.Add(0x35, Keys.Escape);
				MyConverts.Add(0x2B, Keys.Oemcomma);
				MyConverts.Add(0x2F, Keys.OemPeriod);
				MyConverts.Add(0x2C, Keys.OemBackslash);
				MyConverts.Add(0x1b, Keys.OemMinus);
				MyConverts.Add(0x18, Keys.Oemplus);
				MyConverts.Add(0x31, Keys.Space);
				MyConverts.Add(0x3F, Keys.LaunchApplication1);
				MyConverts.Add(0x4C, Keys.Return);
				MyConverts.Add(0x73, Keys.Home);
				MyConverts.Add(0x77, Keys.End);
				MyConverts.Add(0x75, Keys.Delete);
				MyConverts.Add(0x74, Keys.PageUp);
				MyConverts.Add(0x79, Keys.PageDown);
				MyConverts.Add(0x72, Keys.Help);
			}
			return MyConverts;
		}
		/// <summary>
		/// A code such as 0x0b returns Keys.B. An unknown code is logged with its modifiers and
		/// returns Keys.None, and Modifier plays no other part.
		/// </summary>
		public static Keys FromEvent(Int32 KeyCode, NSEventModifierMask Modifier)
		{
			Dictionary<Int32, Keys> MyConverts = GetConverts();
			if (MyConverts.ContainsKey(KeyCode))
			{
				return MyConverts[KeyCode];
			}
			Tools.WriteLine("Unknown Key Code=" + KeyCode + " Mod=" + Modifier);
			return Keys.None;
		}
		/// <summary>
		/// Tests one bit of ModifierFlags per modifier key: flags 0x20100 masked with 0x20000 give
		/// 0x20000, so ShiftKey counts as pressed. Keys without a case always return false.
		/// </summary>
		public static Boolean IsPressing(Keys K, NSEventModifierMask ModifierFlags)
		{
			switch (K)
			{
				case Keys.LWin:
					if (((Int32)ModifierFlags & 0x100000) == 0x100000)
					{
						return true;
					}
					break;
				case Keys.ShiftKey:
					if (((Int32)ModifierFlags & 0x20000) == 0x20000)
					{
						return true;
					}
					break;
				case Keys.ControlKey:
					if (((Int32)ModifierFlags & 0x40000) == 0x40000)
					{
						return true;
					}
					break;
				case Keys.LaunchApplication1:
					if (((Int32)ModifierFlags & 0x800000) == 0x800000)
					{
						return true;
					}
					break;
				case Keys.Alt:
					if (((Int32)ModifierFlags & 0x80000) == 0x80000)
					{
						return true;
					}
					break;
			}
			return false;
		}
		public static DialogResult FromModalResult(Int32 Value)
		{
			if (Value == 1)
			{
				return DialogResult.OK;
			}
			return DialogResult.Cancel;
		}
		/// <summary>
		/// Each edge and extent is rounded on its own through Tools.RoundDouble.
		/// </summary>
		public static HCRectangle ToRectangle(HCRectangleD R)
		{
			return new HCRectangle(Tools.RoundDouble(R.Left), Tools.RoundDouble(R.Top), Tools.RoundDouble(R.Width), Tools.RoundDouble(R.Height));
		}
	}
}
