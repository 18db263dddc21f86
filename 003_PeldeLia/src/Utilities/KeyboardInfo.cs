/*
 * Tracks the set of keys currently marked as held, in a static dictionary used as a set. Callers
 * add and remove keys as they change, and GetKeys copies the current set into a ShortcutKey.
 * Keys.None is never stored.
 */
using System.Collections.Generic;
using PeldeLia.Menus;
using Keys = System.Windows.Forms.Keys;

namespace PeldeLia.Utilities
{
    public class KeyboardInfo
    {
        /// <summary>
        /// Only the keys matter; every stored value is true.
        /// </summary>
        private static Dictionary<Keys, bool> MyKeys = new Dictionary<Keys, bool>();

        public KeyboardInfo()
        {
        }

        public static PeldeLia.Menus.ShortcutKey GetKeys()
        {
            // The copied keys follow the dictionary's enumeration order, not necessarily the order
            // in which they were pressed.
            Dictionary<Keys, bool>.Enumerator E = MyKeys.GetEnumerator();
            Keys[] T = new Keys[MyKeys.Count];
            int i = 0;
            while (E.MoveNext())
            {
                T[i] = E.Current.Key;
                i++;
            }
            return new PeldeLia.Menus.ShortcutKey(T);
        }

        public static void AddKey(Keys K)
        {
            if ((K != Keys.None) && (!MyKeys.ContainsKey(K)))
            {
                MyKeys.Add(K, true);
            }
        }

        public static void RemoveKey(Keys K)
        {
            if ((K != Keys.None) && (MyKeys.ContainsKey(K)))
            {
                MyKeys.Remove(K);
            }
        }

        public static void ClearKeys()
        {
            MyKeys.Clear();
        }

        public static bool IsPressed(Keys K)
        {
            return MyKeys.ContainsKey(K);
        }

        /// <summary>
        /// Tests Keys.ShiftKey, the key code, not the Keys.Shift modifier flag.
        /// </summary>
        public static bool IsAddPressed
        {
            get { return MyKeys.ContainsKey(Keys.ShiftKey); }
        }

        public static bool IsRemovePressed
        {
            // True while Keys.LWin is held.
            get { return MyKeys.ContainsKey(Keys.LWin); }
        }
    }
}
