/*
 * Measures and draws a keyboard shortcut as a row of key cells, right-aligned inside a box. Each
 * key gets a relative width in units. Most keys get 1, named keys get 2, Add gets 0.5, and
 * modifiers get 1 on a Mac and 2 or 2.5 elsewhere. One unit's pixel size is the box width divided
 * by the total units, capped at the box height, and that size is also the cell height. GetWidth
 * and Draw repeat the same width table, so GetWidth reports the width Draw will fill only while
 * the two tables match. Draw then picks a vector symbol, a labelled button or plain bold text for
 * each key.
 */
using System;
using PeldeLia.Menus;
using Keys = System.Windows.Forms.Keys;

namespace PeldeLia.Utilities
{
    public class ShortcutArt
    {
        public ShortcutArt()
        {
        }

        /// <summary>
        /// Example: on Windows, Ctrl+S is 2 + 1 = 3 units. In a 120x20 box the unit is (int)(120 /
        /// 3) = 40, capped to the height 20, so the result is 60. On a Mac it is 1 + 1 = 2 units,
        /// and the result is 40.
        /// </summary>
        public static int GetWidth(ShortcutKey Key, HCRectangle Box)
        {
            // Per-key widths in units, summed into FullWidth; the table must stay identical to the
            // one in Draw.
            float[] Width = new float[Key.Key.Length];
            float FullWidth = 0;
            for (int i = 0; i < Key.Key.Length; i++)
            {
                Keys K = Key.Key[i];

                switch (K)
                {
                    case Keys.None:
                        {
                            Width[i] = 1;
                            break;
                        }
                    case Keys.PageUp:
                        {
                            Width[i] = 2;
                            break;
                        }
                    case Keys.PageDown:
                        {
                            Width[i] = 2;
                            break;
                        }
                    case Keys.End:
                        {
                            Width[i] = 2;
                            break;
                        }
                    case Keys.Home:
                        {
                            Width[i] = 2;
                            break;
                        }
                    // On a Mac these keys are drawn as a one-cell symbol; elsewhere they are drawn
                    // as a text label such as "Alt+", which needs two units.
                    case Keys.LWin:
                    case Keys.Alt:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                Width[i] = 1;
                            }
                            else
                            {
                                Width[i] = 2;
                            }
                            break;
                        }
                    // The longer "Shift+" label off the Mac gets 2.5 units.
                    case Keys.ShiftKey:
                    case Keys.Shift:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                Width[i] = 1;
                            }
                            else
                            {
                                Width[i] = 2.5F;
                            }
                            break;
                        }
                    case Keys.ControlKey:
                    case Keys.Control:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                Width[i] = 1;
                            }
                            else
                            {
                                Width[i] = 2;
                            }
                            break;
                        }
                    case Keys.Escape:
                    case Keys.Delete:
                        {
                            Width[i] = 2;
                            break;
                        }
                    // Add occupies half a unit.
                    case Keys.Add:
                        {
                            Width[i] = 0.5F;
                            break;
                        }
                    // Letters, digits, arrows and punctuation take one square cell.
                    default:
                        {
                            Width[i] = 1;
                            break;
                        }
                }
                FullWidth += Width[i];
            }
            // The unit size is truncated to whole pixels, then capped at the box height, so that a
            // cell is never taller than the box.
            int W = (int)(Box.Width / FullWidth);
            if (W > Box.Height)
            {
                W = Box.Height;
            }
            // Total pixel width of the row, rounded with Tools.RoundDouble.
            return Tools.RoundDouble(W * FullWidth);
        }

        public static void Draw(HCGraphics Canvas, ShortcutKey Key, HCRectangle Box, HCBrush Foregound, HCBrush Background)
        {
            // Same width table as GetWidth; changing one without the other makes the measured and
            // drawn widths disagree.
            float[] Width = new float[Key.Key.Length];
            float FullWidth = 0;
            for (int i = 0; i < Key.Key.Length; i++)
            {
                Keys K = Key.Key[i];

                switch (K)
                {
                    case Keys.None:
                        {
                            Width[i] = 1;
                            break;
                        }
                    case Keys.PageUp:
                        {
                            Width[i] = 2;
                            break;
                        }
                    case Keys.PageDown:
                        {
                            Width[i] = 2;
                            break;
                        }
                    case Keys.End:
                        {
                            Width[i] = 2;
                            break;
                        }
                    case Keys.Home:
                        {
                            Width[i] = 2;
                            break;
                        }
                    case Keys.LWin:
                    case Keys.Alt:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                Width[i] = 1;
                            }
                            else
                            {
                                Width[i] = 2;
                            }
                            break;
                        }
                    case Keys.ShiftKey:
                    case Keys.Shift:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                Width[i] = 1;
                            }
                            else
                            {
                                Width[i] = 2.5F;
                            }
                            break;
                        }
                    case Keys.ControlKey:
                    case Keys.Control:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                Width[i] = 1;
                            }
                            else
                            {
                                Width[i] = 2;
                            }
                            break;
                        }
                    case Keys.Escape:
                    case Keys.Delete:
                        {
                            Width[i] = 2;
                            break;
                        }
                    case Keys.Add:
                        {
                            Width[i] = 0.5F;
                            break;
                        }
                    default:
                        {
                            Width[i] = 1;
                            break;
                        }
                }
                FullWidth += Width[i];
            }
            int W = (int)(Box.Width / FullWidth);
            if (W > Box.Height)
            {
                W = Box.Height;
            }
            // The row starts so that it ends at the box's right edge. The total is rounded up
            // here, whereas GetWidth uses Tools.RoundDouble.
            int X = Box.Right - (int)Math.Ceiling(W * FullWidth);
            // Centres the cells vertically, for example a box 30 high with a 20-pixel unit gives Y
            // = Top + 5.
            int Y = Box.Top + (Box.Height - W) / 2;

            for (int i = 0; i < Width.Length; i++)
            {
                // Each cell is W pixels tall and its unit count times W wide, rounded per cell.
                HCRectangle HB = new HCRectangle(X, Y, Tools.RoundDouble(W * Width[i]), W);

                Keys K = Key.Key[i];

                switch (K)
                {
                    // Only LWin is handled here; Alt has its own case below, although both share
                    // one width case above.
                    case Keys.LWin:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                DrawSymbol(Canvas, Symbols.MacCommand, HB, Foregound);
                            }
                            else
                            {
                                DrawButton(Canvas, "Win+", HB, Foregound, HCBrush.Transparent);
                            }
                            break;
                        }
                    case Keys.Shift:
                    case Keys.ShiftKey:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                DrawSymbol(Canvas, Symbols.MacShift, HB, Foregound);
                            }
                            else
                            {
                                DrawButton(Canvas, "Shift+", HB, Foregound, HCBrush.Transparent);
                            }
                            break;
                        }
                    case Keys.Alt:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                DrawSymbol(Canvas, Symbols.MacAlt, HB, Foregound);
                            }
                            else
                            {
                                DrawButton(Canvas, "Alt+", HB, Foregound, HCBrush.Transparent);
                            }
                            break;
                        }
                    // On a Mac, Control is shown as a "^" button filled with the background brush
                    // rather than as a symbol.
                    case Keys.Control:
                    case Keys.ControlKey:
                        {
                            if (Tools.IsRunningOnMac)
                            {
                                DrawButton(Canvas, "^", HB, Foregound, Background);
                            }
                            else
                            {
                                DrawButton(Canvas, "Ctrl+", HB, Foregound, HCBrush.Transparent);
                            }
                            break;
                        }
                    // Back is drawn with the Delete symbol, while the Delete key itself gets a
                    // "Del" button.
                    case Keys.Back:
                        {
                            DrawSymbol(Canvas, Symbols.Delete, HB, Foregound);
                            break;
                        }
                    case Keys.Delete:
                        {
                            DrawButton(Canvas, "Del", HB, Foregound, Background);
                            break;
                        }
                    case Keys.PageDown:
                        {
                            DrawButton(Canvas, "Pg Dn", HB, Foregound, Background);
                            break;
                        }
                    case Keys.PageUp:
                        {
                            DrawButton(Canvas, "Pg Up", HB, Foregound, Background);
                            break;
                        }
                    // These keys use their enum name as the button label, for example "Escape" or
                    // "Home".
                    case Keys.Escape:
                    case Keys.End:
                    case Keys.Home:
                        {
                            DrawButton(Canvas, Key.Key[i].ToString(), HB, Foregound, Background);
                            break;
                        }
                    case Keys.Up:
                        {
                            DrawSymbol(Canvas, Symbols.Up, HB, Foregound);
                            break;
                        }
                    case Keys.Down:
                        {
                            DrawSymbol(Canvas, Symbols.Down, HB, Foregound);
                            break;
                        }
                    case Keys.Left:
                        {
                            DrawSymbol(Canvas, Symbols.Previous, HB, Foregound);
                            break;
                        }
                    case Keys.Right:
                        {
                            DrawSymbol(Canvas, Symbols.Next, HB, Foregound);
                            break;
                        }
                    case Keys.OemPeriod:
                        {
                            DrawText(Canvas, ".", HB, Foregound);
                            break;
                        }
                    case Keys.Oemcomma:
                        {
                            DrawText(Canvas, ",", HB, Foregound);
                            break;
                        }
                    case Keys.OemBackslash:
                        {
                            DrawText(Canvas, "?", HB, Foregound);
                            break;
                        }
                    case Keys.Add:
                        {
                            DrawText(Canvas, ",", HB, Foregound);
                            break;
                        }
                    case Keys.Oemplus:
                        {
                            DrawSymbol(Canvas, Symbols.Plus, HB, Foregound);
                            break;
                        }
                    case Keys.OemMinus:
                        {
                            DrawSymbol(Canvas, Symbols.Minus, HB, Foregound);
                            break;
                        }
                    // Any other key is drawn as its enum name, for example Keys.S as "S" and
                    // Keys.D1 as "D1".
                    default:
                        {
                            DrawText(Canvas, Key.Key[i].ToString(), HB, Foregound);
                            break;
                        }
                }
                // Advancing by each cell's own rounded width lets rounding accumulate, so the last
                // cell may end a pixel or two away from Box.Right.
                X = X + HB.Width;
            }
        }

        /// <summary>
        /// Trims a right margin of 10% of the cell height to leave a gap before the next key; for
        /// example, a 20-pixel cell leaves 2 pixels. The symbol path is then fitted to the trimmed
        /// box and filled.
        /// </summary>
        private static void DrawSymbol(HCGraphics Canvas, Symbols Symbol, HCRectangle Box, HCBrush Foreground)
        {
            int XD = (int)(Box.Height * 0.1);
            HCRectangleD DrawBox = new HCRectangleD(Box.Left, Box.Top, Box.Width - XD, Box.Height);
            HCPath NewPath = ArtSymbols.Get(Symbol, DrawBox);
            Canvas.FillPath(Foreground, NewPath);
        }

        /// <summary>
        /// On a Mac, a 20% gap is trimmed, a rounded rectangle is filled with Background, and the
        /// label is drawn at 90% of the height. Elsewhere, no background is painted, and the label
        /// fills the whole cell at full height.
        /// </summary>
        private static void DrawButton(HCGraphics Canvas, string Text, HCRectangle Box, HCBrush Foreground, HCBrush Background)
        {
            if (Tools.IsRunningOnMac)
            {
                int XD = (int)(Box.Height * 0.2);
                HCRectangle DrawBox = new HCRectangle(Box.Left, Box.Top, Box.Width - XD, Box.Height);
                HCPath NewPath = Art.GetRoundRectanglePath(DrawBox, 0.1F);
                Canvas.FillPath(Background, NewPath);
                Art.DrawTextInCenter(Canvas, Text, DrawBox.Height * 0.9F, Foreground, DrawBox);
            }
            else
            {
                Art.DrawTextInCenter(Canvas, Text, Box.Height, Foreground, Box);
            }
        }

        /// <summary>
        /// Bold centred text; the 10% right gap is applied only on a Mac.
        /// </summary>
        private static void DrawText(HCGraphics Canvas, string Text, HCRectangle Box, HCBrush Foreground)
        {
            int XD = 0;
            if (Tools.IsRunningOnMac)
            {
                XD = (int)(Box.Height * 0.1);
            }
            HCRectangle DrawBox = new HCRectangle(Box.Left, Box.Top, Box.Width - XD, Box.Height);
            Art.DrawBoldTextInCenter(Canvas, Text, DrawBox.Height, Foreground, DrawBox);
        }
    }
}
