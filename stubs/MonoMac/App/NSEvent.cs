// Stand-in for MonoMac (AppKit): NSEvent, built by NSWindow from WinForms mouse and key events.
// Key codes are the Mac virtual key codes and function keys carry Cocoa's private-use characters.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public enum NSEventType
	{
		LeftMouseDown = 1,
		LeftMouseUp = 2,
		RightMouseDown = 3,
		RightMouseUp = 4,
		MouseMoved = 5,
		LeftMouseDragged = 6,
		RightMouseDragged = 7,
		KeyDown = 10,
		KeyUp = 11,
		FlagsChanged = 12
	}

	[Flags]
	public enum NSEventModifierMask : uint
	{
		ShiftKeyMask = 0x20000,
		ControlKeyMask = 0x40000,
		AlternateKeyMask = 0x80000,
		CommandKeyMask = 0x100000
	}

	public class NSEvent : NSObject
	{
		internal NSEvent(NSEventType type, NSWindow window, PointF location, NSEventModifierMask flags)
		{
			Type = type;
			Window = window;
			LocationInWindow = location;
			ModifierFlags = flags;
			Characters = CharactersIgnoringModifiers = string.Empty;
		}

		public NSEventType Type { get; private set; }
		public NSWindow Window { get; private set; }
		/// <summary>In the window's base coordinates: origin at the bottom left.</summary>
		public PointF LocationInWindow { get; private set; }
		public NSEventModifierMask ModifierFlags { get; private set; }
		public int ClickCount { get; internal set; }
		public ushort KeyCode { get; internal set; }
		public string Characters { get; internal set; }
		public string CharactersIgnoringModifiers { get; internal set; }

		static Dictionary<Keys, ushort> MyCodes;
		static Dictionary<Keys, char> MyFixedChars;

		/// <summary>The Mac virtual key code of a WinForms key, 0xFFFF when it has none.</summary>
		internal static ushort MacKeyCode(Keys Key)
		{
			if (MyCodes == null)
			{
				Dictionary<Keys, ushort> D = new Dictionary<Keys, ushort>();
				ushort[] Letters = { 0x00, 0x0b, 0x08, 0x02, 0x0e, 0x03, 0x05, 0x04, 0x22, 0x26, 0x28, 0x25, 0x2e, 0x2d, 0x1f, 0x23, 0x0c, 0x0f, 0x01, 0x11, 0x20, 0x09, 0x0d, 0x07, 0x10, 0x06 };
				for (int I = 0; I < 26; I++) D[Keys.A + I] = Letters[I];
				ushort[] Digits = { 0x1d, 0x12, 0x13, 0x14, 0x15, 0x17, 0x16, 0x1a, 0x1c, 0x19 };
				for (int I = 0; I < 10; I++) { D[Keys.D0 + I] = Digits[I]; D[Keys.NumPad0 + I] = (ushort)(I < 8 ? 0x52 + I : 0x5B + I - 8); }
				ushort[] Functions = { 0x7a, 0x78, 0x63, 0x76, 0x60, 0x61, 0x62, 0x64, 0x65, 0x6d, 0x67, 0x6f };
				for (int I = 0; I < 12; I++) D[Keys.F1 + I] = Functions[I];
				Keys[] Others = { Keys.Tab, Keys.ShiftKey, Keys.LShiftKey, Keys.RShiftKey, Keys.ControlKey, Keys.LControlKey, Keys.RControlKey, Keys.Menu, Keys.LMenu, Keys.RMenu, Keys.LWin, Keys.RWin, Keys.Capital,
					Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.Return, Keys.Back, Keys.Escape, Keys.Space, Keys.Home, Keys.End, Keys.Delete, Keys.PageUp, Keys.PageDown, Keys.Insert,
					Keys.Oemcomma, Keys.OemPeriod, Keys.OemQuestion, Keys.OemMinus, Keys.Oemplus, Keys.Oem1, Keys.Oem7, Keys.OemOpenBrackets, Keys.Oem6, Keys.Oem5, Keys.Oemtilde, Keys.OemBackslash,
					Keys.Multiply, Keys.Add, Keys.Subtract, Keys.Decimal, Keys.Divide };
				ushort[] OtherCodes = { 0x30, 0x38, 0x38, 0x3C, 0x3B, 0x3B, 0x3E, 0x3A, 0x3A, 0x3D, 0x37, 0x36, 0x39,
					0x7B, 0x7C, 0x7E, 0x7D, 0x24, 0x33, 0x35, 0x31, 0x73, 0x77, 0x75, 0x74, 0x79, 0x72,
					0x2B, 0x2F, 0x2C, 0x1b, 0x18, 0x29, 0x27, 0x21, 0x1E, 0x2A, 0x32, 0x0A,
					0x43, 0x45, 0x4E, 0x41, 0x4B };
				for (int I = 0; I < Others.Length; I++) D[Others[I]] = OtherCodes[I];
				MyCodes = D;
			}
			ushort Code;
			return MyCodes.TryGetValue(Key, out Code) ? Code : (ushort)0xFFFF;
		}

		/// <summary>The character Cocoa gives a key that types no text (arrows, function keys...), or 0.</summary>
		internal static char FixedChar(Keys Key)
		{
			if (MyFixedChars == null)
			{
				Dictionary<Keys, char> D = new Dictionary<Keys, char>();
				D[Keys.Up] = '\uF700'; D[Keys.Down] = '\uF701'; D[Keys.Left] = '\uF702'; D[Keys.Right] = '\uF703';
				for (int I = 0; I < 12; I++) D[Keys.F1 + I] = (char)(0xF704 + I);
				D[Keys.Insert] = '\uF727'; D[Keys.Delete] = '\uF728'; D[Keys.Home] = '\uF729'; D[Keys.End] = '\uF72B';
				D[Keys.PageUp] = '\uF72C'; D[Keys.PageDown] = '\uF72D';
				D[Keys.Back] = '\u007F'; D[Keys.Return] = '\r'; D[Keys.Tab] = '\t'; D[Keys.Escape] = '\u001B';
				MyFixedChars = D;
			}
			char C;
			return MyFixedChars.TryGetValue(Key, out C) ? C : '\0';
		}

		/// <summary>The character of a key as typed with Shift only, for keys pressed with Control, Option or Command.</summary>
		internal static char PlainChar(Keys Key, bool Shift)
		{
			if (Key >= Keys.A && Key <= Keys.Z) return (char)((Shift ? 'A' : 'a') + (Key - Keys.A));
			if (Key >= Keys.D0 && Key <= Keys.D9) return (char)('0' + (Key - Keys.D0));
			int I = Array.IndexOf(new Keys[] { Keys.Oemcomma, Keys.OemPeriod, Keys.OemQuestion, Keys.OemMinus, Keys.Oemplus, Keys.Oem1, Keys.Oem7, Keys.OemOpenBrackets, Keys.Oem6, Keys.Oem5, Keys.Oemtilde, Keys.Space }, Key);
			return I < 0 ? '\0' : ",./-=;'[]\\` "[I];
		}
	}
}
