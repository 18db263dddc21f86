using System;
using Keys = System.Windows.Forms.Keys;

namespace PeldeLia.Menus
{
	/// <summary>
	/// A key combination: the keys in the order given (held keys come from KeyboardInfo). Two
	/// shortcuts are equal when they hold the same keys in any order; Control, ControlKey and LWin
	/// (Command) count as one modifier, as do Shift and ShiftKey, and Alt and Menu.
	/// </summary>
	public struct ShortcutKey
	{
		public Keys[] Key;

		public ShortcutKey(params Keys[] NewKeys)
		{
			Key = NewKeys;
		}

		/// <summary>
		/// Reads a shortcut written as key names joined by '+', such as "Control+Shift+S".
		/// </summary>
		public ShortcutKey(string Text)
		{
			string[] Parts = Text.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
			Key = new Keys[Parts.Length];
			for (int i = 0; i < Parts.Length; i++)
			{
				Key[i] = (Keys)Enum.Parse(typeof(Keys), Parts[i].Trim(), true);
			}
		}

		public static readonly ShortcutKey ControlC = new ShortcutKey(Keys.Control, Keys.C);
		public static readonly ShortcutKey ControlD = new ShortcutKey(Keys.Control, Keys.D);
		public static readonly ShortcutKey ControlH = new ShortcutKey(Keys.Control, Keys.H);
		public static readonly ShortcutKey ControlV = new ShortcutKey(Keys.Control, Keys.V);
		public static readonly ShortcutKey ControlX = new ShortcutKey(Keys.Control, Keys.X);
		public static readonly ShortcutKey ControlLeft = new ShortcutKey(Keys.Control, Keys.Left);
		public static readonly ShortcutKey ControlRight = new ShortcutKey(Keys.Control, Keys.Right);
		public static readonly ShortcutKey ControlPlus = new ShortcutKey(Keys.Control, Keys.Oemplus);
		public static readonly ShortcutKey ControlMinus = new ShortcutKey(Keys.Control, Keys.OemMinus);
		public static readonly ShortcutKey ControlAltLeft = new ShortcutKey(Keys.Control, Keys.Alt, Keys.Left);
		public static readonly ShortcutKey ControlAltRight = new ShortcutKey(Keys.Control, Keys.Alt, Keys.Right);

		public bool IsEmpty
		{
			get { return Key == null || Key.Length == 0; }
		}

		public Keys GetFirstKey()
		{
			return IsEmpty ? Keys.None : Key[0];
		}

		public ShortcutKey Duplicate()
		{
			return new ShortcutKey(Key == null ? null : (Keys[])Key.Clone());
		}

		/// <summary>
		/// Leaves only the keys that are not modifiers.
		/// </summary>
		public void RemoveModifiers()
		{
			if (!IsEmpty)
			{
				Key = Array.FindAll(Key, K => Modifier(K) == Keys.None);
			}
		}

		/// <summary>
		/// True when the shortcut holds the key; a modifier matches its other names (Control,
		/// ControlKey, LWin; Shift, ShiftKey; Alt, Menu).
		/// </summary>
		public bool Contains(Keys K)
		{
			return Key != null && Array.Exists(Key, Held => Held == K || (Modifier(K) != Keys.None && Modifier(Held) == Modifier(K)));
		}

		/// <summary>
		/// Takes the key out of the shortcut, a modifier under any of its names.
		/// </summary>
		public void Remove(Keys K)
		{
			if (!IsEmpty)
			{
				Key = Array.FindAll(Key, Held => !(Held == K || (Modifier(K) != Keys.None && Modifier(Held) == Modifier(K))));
			}
		}

		/// <summary>
		/// True when a key name of the shortcut holds the word, ignoring case.
		/// </summary>
		public bool Contains(string Word)
		{
			return ToString().IndexOf(Word, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// True when the shortcut is the given key alone.
		/// </summary>
		public bool Is(Keys K)
		{
			return Key != null && Key.Length == 1 && Key[0] == K;
		}

		public bool IsUp { get { return Is(Keys.Up); } }
		public bool IsDown { get { return Is(Keys.Down); } }
		public bool IsLeft { get { return Is(Keys.Left); } }
		public bool IsRight { get { return Is(Keys.Right); } }
		public bool IsHome { get { return Is(Keys.Home); } }
		public bool IsEnd { get { return Is(Keys.End); } }
		public bool IsEscape { get { return Is(Keys.Escape); } }
		public bool IsReturn { get { return Is(Keys.Return); } }
		public bool IsApps { get { return Is(Keys.Apps); } }
		public bool IsF11 { get { return Is(Keys.F11); } }
		public bool IsTab { get { return Is(Keys.Tab); } }
		public bool IsShiftUp { get { return this == new ShortcutKey(Keys.Shift, Keys.Up); } }
		public bool IsShiftDown { get { return this == new ShortcutKey(Keys.Shift, Keys.Down); } }
		public bool IsShiftLeft { get { return this == new ShortcutKey(Keys.Shift, Keys.Left); } }
		public bool IsShiftRight { get { return this == new ShortcutKey(Keys.Shift, Keys.Right); } }
		public bool IsShiftTab { get { return this == new ShortcutKey(Keys.Shift, Keys.Tab); } }
		public bool IsDelete { get { return Is(Keys.Delete) || Is(Keys.Back); } }
		public bool IsRename { get { return Is(Keys.F2) || this == new ShortcutKey(Keys.Control, Keys.R); } }

		private static Keys Modifier(Keys K)
		{
			switch (K)
			{
				case Keys.Control:
				case Keys.ControlKey:
				case Keys.LWin:
					return Keys.Control;
				case Keys.Shift:
				case Keys.ShiftKey:
					return Keys.Shift;
				case Keys.Alt:
				case Keys.Menu:
					return Keys.Alt;
			}
			return Keys.None;
		}

		private Keys Modifiers
		{
			get
			{
				Keys M = Keys.None;
				if (Key != null)
				{
					foreach (Keys K in Key)
					{
						M |= Modifier(K);
					}
				}
				return M;
			}
		}

		private bool HasKey(Keys K)
		{
			return Key != null && Array.IndexOf(Key, K) >= 0;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is ShortcutKey))
			{
				return false;
			}
			ShortcutKey S = (ShortcutKey)obj;
			if (Modifiers != S.Modifiers)
			{
				return false;
			}
			foreach (Keys K in Key ?? new Keys[0])
			{
				if (Modifier(K) == Keys.None && !S.HasKey(K)) return false;
			}
			foreach (Keys K in S.Key ?? new Keys[0])
			{
				if (Modifier(K) == Keys.None && !HasKey(K)) return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			int Hash = (int)Modifiers;
			foreach (Keys K in Key ?? new Keys[0])
			{
				if (Modifier(K) == Keys.None) Hash ^= (int)K * 397;
			}
			return Hash;
		}

		public static bool operator ==(ShortcutKey A, ShortcutKey B)
		{
			return A.Equals(B);
		}

		public static bool operator !=(ShortcutKey A, ShortcutKey B)
		{
			return !A.Equals(B);
		}

		public override string ToString()
		{
			return IsEmpty ? string.Empty : string.Join("+", Key);
		}
	}
}
