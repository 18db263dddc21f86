/*
 * Paints a dark red start panel with a film-strip graphic at the left, an icon, two bold title
 * lines and a version line in a text column. It returns the area left free for a menu below the
 * text. MenuBounds works out that area on its own, so callers can get it without painting.
 * DrawFilm2 builds the strip as one path of rectangles, fills it, then fills the frame cells again
 * with a second brush.
 */
using System;
using PeldeLia;
using LordaNo;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace DalraNia.Forms
{
	internal class DrawDialog 
	{
		public DrawDialog()
		{
		}
		public static HCRectangle Render(HCEvent e, HCRectangle Bounds)
		{
			e.Graphics.Clear(IconColors.VeryDarkRed);
			HCBrush br = new HCBrush(new HCColor(60, HCColors.White));
			// With Bounds 1000 wide at Left 0, the strip sits at x 30 and is 240 wide, and the
			// text column starts at x 300 and is 680 wide.
			DrawFilm2(e.Graphics, new HCRectangle(
				Bounds.Left + (int)(Bounds.Width * 0.03),
				Bounds.Top,
				(int)(Bounds.Width * 0.24),
				Bounds.Height), HCBrush.White, br);
			// Only br is made here, so it is the one brush disposed, once DrawFilm2 has used it.
			br.Dispose();
			Art.DrawImageInCentreLeft(e.Graphics, ImageManager.Get("Hippo"),
				new HCRectangle(Bounds.Left + (int)(Bounds.Width * 0.30), Bounds.Top + 10, 32, 32));
			Art.DrawBoldTextInCenterLeft(e.Graphics, "Hippo", 30, HCBrush.White,
				new HCRectangle(Bounds.Left + (int)(Bounds.Width * 0.30) + 35, Bounds.Top + 10, (int)(Bounds.Width * 0.68) - 35, 30));
			Art.DrawBoldTextInCenterLeft(e.Graphics, "Animator", 90, HCBrush.White,
				new HCRectangle(Bounds.Left + (int)(Bounds.Width * 0.30), Bounds.Top + 30, (int)(Bounds.Width * 0.68), 80));
			Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("Version") + " " + Tools.Version.Major + "." + Tools.Version.Minor + "." + Tools.Version.Build, 16, HCBrush.White,
				new HCRectangle(Bounds.Left + (int)(Bounds.Width * 0.30), Bounds.Top + 100, (int)(Bounds.Width * 0.68), 16));

			return MenuBounds(Bounds);
		}
		public static HCRectangle MenuBounds(HCRectangle Bounds)
		{
			// Uses the same 0.3 and 0.68 fractions as the text, so the menu lines up under it. It
			// starts at Top + 120, just below the version line that ends at Top + 116, and stops
			// 60 px above the bottom.
			return new HCRectangle(Bounds.Left + (int)(Bounds.Width * 0.3), Bounds.Top + 120, (int)(Bounds.Width * 0.68), Bounds.Height - 180);
		}
		static void DrawFilm2(HCGraphics Canvas, HCRectangle Box, HCBrush Fill, HCBrush CellFill)
		{
			int bs = (int)(Box.Width * 0.5);
			int ss = (int)(Box.Width * 0.075);

			// For a 100 px box: bs = 50, ss = 7, cs = (int)(57 / 3f - 7) = 12. That makes cs + ss
			// a third of bs + ss, so three sprocket squares pass for each frame cell.
			int cs = (int)((bs + ss) / 3f - ss);

			Canvas.SaveState();
			// Clipping by Intersect limits painting to inside Box, with the state saved so
			// RestoreState can undo it.
			Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);

			HCPath GP = new HCPath();

			// Starts half a cell above Box and is bs taller, so with the clip the strip runs off
			// both edges.
			GP.AddRectangle(new HCRectangleD(Box.Left, Box.Top - (int)(bs * 0.5f), Box.Width, Box.Height + bs));
			for (int Y = Box.Top - 10; Y < Box.Height + 20 + cs; Y += cs + ss)
			{
				GP.AddRectangle(new HCRectangle(Box.Left + ss, Y, cs, cs));
				GP.AddRectangle(new HCRectangle(Box.Right - ss - cs, Y, cs, cs));
			}
			for (int Y = Box.Top - (int)(bs * 0.5); Y < Box.Height + 20; Y += bs + ss)
			{
				GP.AddRectangle(new HCRectangle(Box.Left + ss + cs + ss, Y, Box.Width - cs - cs - ss * 4, bs));
			}

			Canvas.FillPath(Fill, GP);

			// A fresh path repeats only the frame cells, so CellFill paints them over the Fill
			// pass.
			GP = new HCPath();
			for (int Y = Box.Top - (int)(bs * 0.5f); Y < Box.Height + 20; Y += bs + ss)
			{
				GP.AddRectangle(new HCRectangle(Box.Left + ss + cs + ss, Y, Box.Width - cs - cs - ss * 4, bs));
			}
			Canvas.FillPath(CellFill, GP);

			Canvas.RestoreState();

		}
		static void GetRoundRectanglePath(HCPath GP, HCRectangle Box, float CornerFit)
		{
			// A zero-width or zero-height box adds nothing to GP.
			if (Box.Width == 0 || Box.Height == 0)
			{
				return;
			}
			int ps = 3;

			int p = ps * 2;
			int m = System.Math.Min(Box.Width, Box.Height);
			// The corner size p starts at 6 and is capped at twice CornerFit times the shorter
			// side. For example, a 20 x 4 box with CornerFit 0.5 gets p = 4.
			if (p > m * CornerFit * 2)
			{
				p = (int)(m * CornerFit * 2);
			}
			if (p < 1)
			{
				p = 1;
			}


			GP.AddArc(Box.Left, Box.Top, p, p, 180, 90);
			GP.AddArc(Box.Right - p, Box.Top, p, p, 270, 90);
			GP.AddArc(Box.Right - p, Box.Bottom - p, p, p, 0, 90);
			GP.AddArc(Box.Left, Box.Bottom - p, p, p, 90, 90);
			GP.CloseAllFigures();
		}
	}
}
