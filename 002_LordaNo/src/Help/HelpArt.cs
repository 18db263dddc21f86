/*
 * Lays out help-page content along a flowing line: words, keyboard shortcuts, bullet dots, and
 * code characters coloured by the parser. Each element has a Measure method and a Draw method. The
 * Measure method only advances the caller's X,Y cursor. The Draw method paints and advances the
 * cursor the same way, so a caller can measure a block to get its height and then draw it with the
 * same wrapping. The cursor is passed by ref, so successive calls chain along one line and wrap to
 * Left, or to Right in right-to-left languages, once an element would cross the margin. Draw
 * methods also highlight search matches unless printing.
 */
namespace LordaNo.Help
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using PeldeLia;
    using PeldeLia.Languages;
    using PeldeLia.Menus;
    using PeldeLia.Utilities;

    internal class HelpArt
    {
        /// <summary>
        /// Advances the cursor past a shortcut without drawing it. The shortcut is one line of "A"
        /// in F high, and its width comes from ShortcutArt, matching what DrawShortcut paints.
        /// </summary>
        public static void MeasureShortcut(HCGraphics Canvas, ShortcutKey Key, HCFont F, int Left, int Right, ref int X, ref int Y)
        {
            if (Key.IsEmpty)
            {
                return;
            }
            HCSizeD size = Canvas.MeasureString("A", F, Right - Left, Art.SFormat);
            int height = (int) size.Height;
            int width = ShortcutArt.GetWidth(Key, new HCRectangle(0, 0, Right - Left, height));
            size = new HCSizeD((double) width, (double) height);
            // Wraps only when the cursor is not already at the line start, so an element wider
            // than the whole line is placed once at Left instead of leaving empty lines. Example:
            // Left 0, Right 100, X 90 and width 20 give 110 > 100, so X becomes 0 and Y moves down
            // 1.2 line heights.
            if (((X + size.Width) > Right) && (X != Left))
            {
                X = Left;
                Y += (int) (size.Height * 1.2);
            }
            // The gap after each element is a quarter of the font size. With a 12-point font and a
            // width of 20, the cursor ends at 20 + 3 = 23.
            X += ((int) size.Width) + ((int) (F.Size * 0.25));
        }

        /// <summary>
        /// Uses the same layout as MeasureShortcut. In right-to-left mode, X is the right edge of
        /// the next element and moves leftward. A yellow box marks the key when it contains any
        /// search word.
        /// </summary>
        public static void DrawShortcut(HCGraphics Canvas, ShortcutKey Key, HCFont F, HCBrush B, int Left, int Right, ref int X, ref int Y, bool Print, List<string> SearchWords)
        {
            if (Key.IsEmpty)
            {
                return;
            }
            bool found = false;
            bool languageRTL = DrarevexSettings.LanguageRTL;
            HCSizeD size = Canvas.MeasureString("A", F, Right - Left, Art.SFormat);
            int height = (int) size.Height;
            int shortcutWidth = ShortcutArt.GetWidth(Key, new HCRectangle(0, 0, Right - Left, height));
            size = new HCSizeD((double) shortcutWidth, (double) height);
            // The right-to-left wrap mirrors the left-to-right test: it wraps when the element's
            // left edge would pass Left, unless X already sits at Right.
            if (languageRTL)
            {
                if (((X - size.Width) < Left) && (X != Right))
                {
                    X = Right;
                    Y += (int) (size.Height * 1.2);
                }
            }
            else if (((X + size.Width) > Right) && (X != Left))
            {
                X = Left;
                Y += (int) (size.Height * 1.2);
            }
            // Highlighting is skipped while printing. The search stops at the first search word
            // the key contains.
            if ((SearchWords.Count > 0) && !Print)
            {
                int i;
                found = false;
                for (i = 0; i < SearchWords.Count; i++)
                {
                    if (Key.Contains(SearchWords[i]))
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    if (languageRTL)
                    {
                        Canvas.FillRectangleD(IconColors.YellowBrush, X - size.Width, (double) Y, size.Width, size.Height);
                    }
                    else
                    {
                        Canvas.FillRectangleD(IconColors.YellowBrush, (double) X, (double) Y, size.Width, size.Height);
                    }
                }
            }
            // The key is drawn in a box of the measured width and one text line high, to the left
            // of X in right-to-left mode and to the right of X otherwise. X then moves by the
            // width plus the quarter-font gap.
            if (languageRTL)
            {
                ShortcutArt.Draw(Canvas, Key, new HCRectangle(X - ((int) size.Width), Y, shortcutWidth, height), B, ArtColors.LightShadowBrush);
                X -= ((int) size.Width) + ((int) (F.Size * 0.25));
            }
            else
            {
                ShortcutArt.Draw(Canvas, Key, new HCRectangle(X, Y, shortcutWidth, height), B, ArtColors.LightShadowBrush);
                X += ((int) size.Width) + ((int) (F.Size * 0.25));
            }
        }

        /// <summary>
        /// Measures words the way DrawText draws them, always in left-to-right terms, so the final
        /// Y gives the block height.
        /// </summary>
        public static void MeasureText(HCGraphics Canvas, string Text, HCFont F, int Left, int Right, ref int X, ref int Y)
        {
            HCSizeD size;
            bool isSymbolLanguage = IsSymbolLanguage;
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            // MeasureText and DrawText both trim the whole text before splitting, so leading or
            // trailing spaces do not produce empty words that move the cursor by the gap.
            Text = Text.Trim();
            // Tokens come from SplitText. On the splitting path, runs of spaces yield empty
            // tokens, and these still move X by the gap.
            string[] words = SplitText(Text);
            int index = 0;
            while (index < words.Length)
            {
                // A token that is exactly "\n" starts a new paragraph: X returns to Left and Y
                // drops two line heights of "A".
                if (words[index] == "\n")
                {
                    X = Left;
                    size = Canvas.MeasureString("A", F, Right - Left, Art.SFormat);
                    Y += (int) (size.Height * 2.0);
                }
                else if (!isSymbolLanguage || (words[index] != " "))
                {
                    // Each word is trimmed again and measured on its own, so the wrap test works
                    // per word rather than per character.
                    words[index] = words[index].Trim();
                    size = Canvas.MeasureString(words[index], F, Right - Left, Art.SFormat);
                    if (((X + size.Width) > Right) && (X != Left))
                    {
                        X = Left;
                        Y += (int) (size.Height * 1.2);
                    }
                    if (!isSymbolLanguage)
                    {
                        X += ((int) size.Width) + ((int) (F.Size * 0.25));
                    }
                    else
                    {
                        X += (int) size.Width;
                    }
                }
                else
                {
                    // In symbol mode a lone space is not measured; it only moves X by the
                    // quarter-font gap.
                    X += (int) (F.Size * 0.25);
                }
                index++;
            }
        }

        /// <summary>
        /// Size decides whether the dot still fits, but the cursor always advances by TextHeight,
        /// the width of the cell the dot is centred in.
        /// </summary>
        public static void MeasureDot(int Left, int Right, ref int X, ref int Y, int Size, int TextHeight)
        {
            if (((X + Size) > Right) && (X != Left))
            {
                X = Left;
                Y += TextHeight;
            }
            X += TextHeight;
        }

        public static void DrawDot(HCGraphics Canvas, HCBrush B, int Left, int Right, ref int X, ref int Y, int Size, int TextHeight)
        {
            bool languageRTL = DrarevexSettings.LanguageRTL;
            if (languageRTL)
            {
                if (((X - Size) < Left) && (X != Right))
                {
                    X = Right;
                    Y += TextHeight;
                }
                // Centres the dot in the TextHeight-wide cell to the left of X. With TextHeight 16
                // and Size 6, the dot's left edge is X - 11, which equals X - 16 + 5 and matches
                // the 5-pixel inset of the left-to-right case.
                Canvas.FillEllipse(B, new HCRectangle(X - ((TextHeight + Size) / 2), Y + ((TextHeight - Size) / 2), Size, Size));
                X -= TextHeight;
            }
            else
            {
                if (((X + Size) > Right) && (X != Left))
                {
                    X = Left;
                    Y += TextHeight;
                }
                // Insets the dot by (TextHeight - Size) / 2 on both axes, for example 5 pixels for
                // 16 and 6.
                Canvas.FillEllipse(B, new HCRectangle(X + ((TextHeight - Size) / 2), Y + ((TextHeight - Size) / 2), Size, Size));
                X += TextHeight;
            }
        }

        /// <summary>
        /// In symbol mode every character except CR and tab becomes its own token, so line breaks
        /// survive as "\n" tokens and text can wrap between any two characters. Otherwise text
        /// splits on space, CR and tab, which leaves a '\n' inside a token unless it stands alone.
        /// </summary>
        private static string[] SplitText(string Text)
        {
            if (IsSymbolLanguage)
            {
                List<string> list = new List<string>();
                int index = 0;
                while (index < Text.Length)
                {
                    switch (Text[index])
                    {
                        case '\r':
                        case '\t':
                            break;

                        default:
                            list.Add(Text[index].ToString());
                            break;
                    }
                    index++;
                }
                string[] array = new string[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    array[i] = list[i];
                }
                return array;
            }
            return Text.Split(new char[] { ' ', '\r', '\t' });
        }

        /// <summary>
        /// Returns false, so MeasureText, DrawText and SplitText take their word-splitting paths.
        /// </summary>
        private static bool IsSymbolLanguage =>
            false;

        /// <summary>
        /// Draws the trimmed text word by word with the same wrapping as MeasureText, mirrored for
        /// right-to-left languages. SearchWords may be null here, and a null list disables
        /// highlighting.
        /// </summary>
        public static void DrawText(HCGraphics Canvas, string Text, HCFont F, HCBrush B, int Left, int Right, ref int X, ref int Y, bool Print, List<string> SearchWords)
        {
            HCSizeD size;
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            bool isSymbolLanguage = IsSymbolLanguage;
            Text = Text.Trim();
            string[] words = SplitText(Text);
            bool languageRTL = DrarevexSettings.LanguageRTL;
            bool found = false;
            int index = 0;
            while (index < words.Length)
            {
                char ch;
                if (words[index] == "\n")
                {
                    // In right-to-left mode a paragraph break resets X to Right, because X tracks
                    // the right edge of the next word.
                    X = languageRTL ? Right : Left;
                    size = Canvas.MeasureString("A", F, Right - Left, Art.SFormat);
                    Y += (int) (size.Height * 2.0);
                }
                else if (isSymbolLanguage && (words[index] == " "))
                {
                    X += languageRTL ? -((int) (F.Size * 0.25)) : ((int) (F.Size * 0.25));
                }
                else
                {
                    string str;
                    words[index] = words[index].Trim();
                    size = Canvas.MeasureString(words[index], F, Right - Left, Art.SFormat);
                    if (languageRTL)
                    {
                        if (((X - size.Width) < Left) && (X != Right))
                        {
                            X = Right;
                            Y += (int) (size.Height * 1.2);
                        }
                    }
                    else if (((X + size.Width) > Right) && (X != Left))
                    {
                        X = Left;
                        Y += (int) (size.Height * 1.2);
                    }
                    // The lowercased word is matched by substring, so a search word found anywhere
                    // inside it highlights the whole word. The found flag is reset for every word
                    // and forced false when searching is off.
                    str = Tools.StringToLower(words[index]);
                    if ((SearchWords != null) && ((SearchWords.Count > 0) && !Print))
                    {
                        int i;
                        found = false;
                        for (i = 0; i < SearchWords.Count; i++)
                        {
                            if (str.IndexOf(SearchWords[i]) > -1)
                            {
                                found = true;
                                break;
                            }
                        }
                        // A matched word gets a yellow background at its measured size and is
                        // drawn with InputTextBrush instead of B.
                        if (found)
                        {
                            if (languageRTL)
                            {
                                Canvas.FillRectangleD(IconColors.YellowBrush, X - size.Width, (double) Y, size.Width, size.Height);
                            }
                            else
                            {
                                Canvas.FillRectangleD(IconColors.YellowBrush, (double) X, (double) Y, size.Width, size.Height);
                            }
                        }
                    }
                    else
                    {
                        found = false;
                    }
                    if (languageRTL)
                    {
                        // In right-to-left mode, a trailing character that is not a letter, a
                        // digit or '+' is moved to the front, so "end." is drawn as ".end". The
                        // width was measured before this move and stays the same.
                        if (words[index].Length > 0)
                        {
                            ch = words[index][words[index].Length - 1];
                            if (!char.IsLetterOrDigit(ch) && (ch != '+'))
                            {
                                words[index] = ch + words[index].Substring(0, words[index].Length - 1);
                            }
                        }
                        if (found)
                        {
                            Canvas.DrawString(words[index], F, ArtColors.InputTextBrush, (float) (X - size.Width), (float) Y, Art.SFormat);
                        }
                        else
                        {
                            Canvas.DrawString(words[index], F, B, (float) (X - size.Width), (float) Y, Art.SFormat);
                        }
                        if (!isSymbolLanguage)
                        {
                            X -= ((int) size.Width) + ((int) (F.Size * 0.25));
                        }
                        else
                        {
                            X -= (int) size.Width;
                        }
                    }
                    else
                    {
                        if (found)
                        {
                            Canvas.DrawString(words[index], F, ArtColors.InputTextBrush, (double) X, (double) Y, Art.SFormat);
                        }
                        else
                        {
                            Canvas.DrawString(words[index], F, B, (double) X, (double) Y, Art.SFormat);
                        }
                        if (!isSymbolLanguage)
                        {
                            X += ((int) size.Width) + ((int) (F.Size * 0.25));
                        }
                        else
                        {
                            X += (int) size.Width;
                        }
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Maps each parser character type to a fixed colour. None and any unlisted type fall back
        /// to Default.
        /// </summary>
        private static HCBrush GetParseColor(CharTypes Type, HCBrush Default)
        {
            switch (Type)
            {
                case CharTypes.None:
                    return Default;

                case CharTypes.DoubleQuote:
                    return IconColors.VeryDarkPurpleBrush;

                case CharTypes.SimpleNote:
                    return IconColors.VeryDarkGreenBrush;

                case CharTypes.Symbol:
                    return IconColors.VeryDarkRedBrush;

                case CharTypes.Word:
                    return IconColors.VeryDarkBlueBrush;

                case CharTypes.CustomWord:
                    return IconColors.LightishBlueBrush;
            }
            return Default;
        }

        /// <summary>
        /// Measures code character by character with no gap between characters, so wrapping can
        /// split a word anywhere. A '\n' character resets X and drops Y by 1.5 line heights, less
        /// than the 2.0 used for plain text.
        /// </summary>
        public static void MeasureTextPlus(HCGraphics Canvas, StringPlus Text, HCFont F, int Left, int Right, ref int X, ref int Y)
        {
            HCSizeD size = new HCSizeD();
            if (Text.Length != 0)
            {
                for (int i = 0; i < Text.Length; i++)
                {
                    if (Text[i].Value == '\n')
                    {
                        X = Left;
                        size = Canvas.MeasureString("A", F, Right - Left, Art.SFormat);
                        Y += (int) (size.Height * 1.5);
                    }
                    else
                    {
                        size = Canvas.MeasureString(Text[i].Value.ToString(), F, Right - Left, Art.SFormat);
                        if (((X + size.Width) > Right) && (X != Left))
                        {
                            X = Left;
                            Y += (int) (size.Height * 1.2);
                        }
                        X += (int) size.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors MeasureTextPlus step for step, keeping measured and drawn heights equal. It
        /// ignores right-to-left mode, Print and SearchWords.
        /// </summary>
        public static void DrawTextPlus(HCGraphics Canvas, StringPlus Text, HCFont F, HCBrush B, int Left, int Right, ref int X, ref int Y, bool Print, List<string> SearchWords)
        {
            HCSizeD size = new HCSizeD();
            if (Text.Length != 0)
            {
                int i;
                for (i = 0; i < Text.Length; i++)
                {
                    if (Text[i].Value == '\n')
                    {
                        X = Left;
                        size = Canvas.MeasureString("A", F, Right - Left, Art.SFormat);
                        Y += (int) (size.Height * 1.5);
                    }
                    else
                    {
                        size = Canvas.MeasureString(Text[i].Value.ToString(), F, Right - Left, Art.SFormat);
                        if (((X + size.Width) > Right) && (X != Left))
                        {
                            X = Left;
                            Y += (int) (size.Height * 1.2);
                        }
                        // Each character's colour comes from the type the code parser assigned to
                        // it.
                        Canvas.DrawString(Text[i].Value.ToString(), F, GetParseColor(Text[i].Type, B), (double) X, (double) Y, Art.SFormat);
                        X += (int) size.Width;
                    }
                }
            }
        }
    }
}
