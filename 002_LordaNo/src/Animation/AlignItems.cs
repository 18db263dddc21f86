/*
 * Static alignment and distribution commands for the frames selected in a scene's timeline. Each
 * method reads the selection through LocalChange.Get and does nothing unless more than one frame
 * is selected and the reference frame SelectedFrame is not a script. It registers the properties
 * it will change with Undo before writing, then rewrites X, Y, ZoomX or ZoomY in place. Frames are
 * treated as boxes centred on (X, Y) with half-width |ZoomX*50| and half-height |ZoomY*50|, so a
 * zoom of 1 spans 100 units.
 */
using System;
using System.Collections.Generic;

namespace LordaNo.Animation
{
	/// <summary>
	/// Holds no state; every method is static and reads everything from the scene it is given.
	/// </summary>
	public class AlignItems
	{
		public AlignItems()
		{
		}

		// Methods
		public static void AlignTops(ISceneHolder MyMovie)
		{
			// The same guard opens every method: one selected frame leaves nothing to align
			// against, and only SelectedFrame, not each member of the selection, is tested for
			// IsScript.
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(false);
				// Undo registration comes before the loop, while Y still holds the old values.
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "Y");
				// topy is the reference frame's top edge, and each frame's centre is set half its
				// own height below it; for example, reference Y 200 with ZoomY 2 gives a top of
				// 100, and a frame with ZoomY 0.5 then gets Y 125.
				double topy = LocalChange.Get(MyMovie).SelectedFrame.Y - Math.Abs((double)(LocalChange.Get(MyMovie).SelectedFrame.ZoomY * 50));
				for (int i = 0; i < sel.Length; i++)
				{
					sel[i].Y = topy + Math.Abs((double)(sel[i].ZoomY * 50));
				}
			}
		}

		public static void AlignBottoms(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(false);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "Y");
				// Mirror of AlignTops: the bottom edge is centre plus half-height, and each
				// frame's centre is placed half its own height above it.
				double boty = LocalChange.Get(MyMovie).SelectedFrame.Y + Math.Abs((double)(LocalChange.Get(MyMovie).SelectedFrame.ZoomY * 50));
				for (int i = 0; i < sel.Length; i++)
				{
					sel[i].Y = boty - Math.Abs((double)(sel[i].ZoomY * 50));
				}
			}
		}

		public static void AlignLefts(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(false);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "X");
				// Same scheme as AlignTops on the X axis, with the left edge at X - |ZoomX*50|.
				double leftx = LocalChange.Get(MyMovie).SelectedFrame.X - Math.Abs((double)(LocalChange.Get(MyMovie).SelectedFrame.ZoomX * 50));
				for (int i = 0; i < sel.Length; i++)
				{
					sel[i].X = leftx + Math.Abs((double)(sel[i].ZoomX * 50));
				}
			}
		}

		public static void AlignRights(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(false);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "X");
				// Right edge of the reference frame; each frame's centre ends up half its own
				// width to the left of it.
				double rightx = LocalChange.Get(MyMovie).SelectedFrame.X + Math.Abs((double)(LocalChange.Get(MyMovie).SelectedFrame.ZoomX * 50));
				for (int i = 0; i < sel.Length; i++)
				{
					sel[i].X = rightx - Math.Abs((double)(sel[i].ZoomX * 50));
				}
			}
		}

		public static void AlignVCenters(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(false);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "X");
				for (int i = 0; i < sel.Length; i++)
				{
					// Only centres are copied and sizes are untouched, so frames line up on the
					// reference frame's X.
					sel[i].X = LocalChange.Get(MyMovie).SelectedFrame.X;
				}
			}
		}

		public static void AlignHCenters(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(false);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "Y");
				for (int i = 0; i < sel.Length; i++)
				{
					// Only centres are copied, so frames line up on the reference frame's Y
					// whatever their heights.
					sel[i].Y = LocalChange.Get(MyMovie).SelectedFrame.Y;
				}
			}
		}

		public static void AlignWidths(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(false);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "ZoomX");
				for (int i = 0; i < sel.Length; i++)
				{
					// Copies the zoom factor itself, sign included, whereas the edge calculations
					// elsewhere use only its absolute value.
					sel[i].ZoomX = LocalChange.Get(MyMovie).SelectedFrame.ZoomX;
				}
			}
		}

		public static void AlignHeights(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(false);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "ZoomY");
				for (int i = 0; i < sel.Length; i++)
				{
					sel[i].ZoomY = LocalChange.Get(MyMovie).SelectedFrame.ZoomY;
				}
			}
		}

		public static void AlignSizes(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(false);
				// Both zoom properties are registered before either is written in the loop.
				LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(sel, "ZoomX", "ZoomY");
				for (int i = 0; i < sel.Length; i++)
				{
					sel[i].ZoomX = LocalChange.Get(MyMovie).SelectedFrame.ZoomX;
					sel[i].ZoomY = LocalChange.Get(MyMovie).SelectedFrame.ZoomY;
				}
			}
		}

		public static void AlignSpaceH(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(true);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "X");
				// The span starts as the reference frame's extent and is widened by every selected
				// frame, while widths adds up each full width (twice the half-width).
				double minx = LocalChange.Get(MyMovie).SelectedFrame.X - Math.Abs((double)(50 * LocalChange.Get(MyMovie).SelectedFrame.ZoomX));
				double maxx = LocalChange.Get(MyMovie).SelectedFrame.X + Math.Abs((double)(50 * LocalChange.Get(MyMovie).SelectedFrame.ZoomX));
				double a = 0;
				double b = 0;
				double widths = 0;
				List<ITimelineFrame> ord = new List<ITimelineFrame>();
				int j;
				for (j = 0; j < sel.Length; j++)
				{
					a = sel[j].X - Math.Abs((double)(50 * sel[j].ZoomX));
					b = sel[j].X + Math.Abs((double)(50 * sel[j].ZoomX));
					if (a < minx)
					{
						minx = a;
					}
					if (b > maxx)
					{
						maxx = b;
					}
					widths += Math.Abs((double)(100 * sel[j].ZoomX));
					ord.Add(sel[j]);
				}
				// spaceh is the equal gap left between neighbouring boxes once their widths are
				// taken out of the span, and it goes negative when the boxes together are wider
				// than the span, making them overlap evenly; for example, ZoomX 1 boxes at X 50,
				// 300, 200 span 0..350 with widths 300, giving a gap of 25.
				double spaceh = ((maxx - minx) - widths) / (sel.Length - 1);
				ITimelineFrame temp = null;
				bool cont = false;
				// Bubble sort of the copy in ord by X, repeating passes until none swaps; the
				// strict > keeps frames with equal X in selection order, and sel itself stays
				// unsorted.
				do
				{
					cont = false;
					for (int i = 0; i < ord.Count - 1; i++)
					{
						if (ord[i].X > ord[i + 1].X)
						{
							temp = ord[i];
							ord[i] = ord[i + 1];
							ord[i + 1] = temp;
							cont = true;
						}
					}
				} while (cont);
				// Lays boxes out left to right from minx, advancing by each width plus the gap; in
				// the example above X becomes 50, 175, 300, so the outer edges stay at 0 and 350.
				for (j = 0; j < ord.Count; j++)
				{
					ord[j].X = minx + Math.Abs((double)(ord[j].ZoomX * 50));
					minx += spaceh + Math.Abs((double)(ord[j].ZoomX * 100));
				}
			}
		}

		/// <summary>
		/// Vertical counterpart of AlignSpaceH, working on Y, ZoomY and heights.
		/// </summary>
		public static void AlignSpaceV(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(true);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "Y");
				double miny = LocalChange.Get(MyMovie).SelectedFrame.Y - Math.Abs((double)(50 * LocalChange.Get(MyMovie).SelectedFrame.ZoomY));
				double maxy = LocalChange.Get(MyMovie).SelectedFrame.Y + Math.Abs((double)(50 * LocalChange.Get(MyMovie).SelectedFrame.ZoomY));
				double a = 0;
				double b = 0;
				double heights = 0;
				List<ITimelineFrame> ord = new List<ITimelineFrame>();
				int j;
				for (j = 0; j < sel.Length; j++)
				{
					a = sel[j].Y - Math.Abs((double)(50 * sel[j].ZoomY));
					b = sel[j].Y + Math.Abs((double)(50 * sel[j].ZoomY));
					if (a < miny)
					{
						miny = a;
					}
					if (b > maxy)
					{
						maxy = b;
					}
					heights += Math.Abs((double)(100 * sel[j].ZoomY));
					ord.Add(sel[j]);
				}
				// Equal vertical gap between boxes, negative when their heights exceed the span.
				double spacev = ((maxy - miny) - heights) / (sel.Length - 1);
				ITimelineFrame temp = null;
				bool cont = false;
				do
				{
					cont = false;
					for (int i = 0; i < ord.Count - 1; i++)
					{
						if (ord[i].Y > ord[i + 1].Y)
						{
							temp = ord[i];
							ord[i] = ord[i + 1];
							ord[i + 1] = temp;
							cont = true;
						}
					}
				} while (cont);
				for (j = 0; j < ord.Count; j++)
				{
					// Places each box top-down from miny, advancing by its height plus the gap, so
					// the top and bottom outer edges stay where they were.
					ord[j].Y = miny + Math.Abs((double)(ord[j].ZoomY * 50));
					miny += spacev + Math.Abs((double)(ord[j].ZoomY * 100));
				}
			}
		}

		public static void AlignSpaceCentersH(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(true);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "X");
				// Works on centres only and ignores size: min and max are taken over centre X
				// values, starting from the reference frame's.
				double minx = LocalChange.Get(MyMovie).SelectedFrame.X;
				double maxx = LocalChange.Get(MyMovie).SelectedFrame.X;
				double a = 0;
				List<ITimelineFrame> ord = new List<ITimelineFrame>();
				int j;
				for (j = 0; j < sel.Length; j++)
				{
					a = sel[j].X;
					if (a < minx)
					{
						minx = a;
					}
					if (a > maxx)
					{
						maxx = a;
					}
					ord.Add(sel[j]);
				}
				// sep is the even step between centres; for example, centres 0, 90, 30 give sep 45
				// and, after sorting, new X values 0, 45, 90.
				double sep = (maxx - minx) / (sel.Length - 1);
				ITimelineFrame temp = null;
				bool cont = false;
				do
				{
					cont = false;
					for (int i = 0; i < ord.Count - 1; i++)
					{
						if (ord[i].X > ord[i + 1].X)
						{
							temp = ord[i];
							ord[i] = ord[i + 1];
							ord[i + 1] = temp;
							cont = true;
						}
					}
				} while (cont);
				for (j = 0; j < ord.Count; j++)
				{
					ord[j].X = minx;
					minx += sep;
				}
			}
		}

		/// <summary>
		/// Vertical counterpart of AlignSpaceCentersH, spreading centre Y values evenly between the
		/// outermost ones.
		/// </summary>
		public static void AlignSpaceCentersV(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(true);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "Y");
				double miny = LocalChange.Get(MyMovie).SelectedFrame.Y;
				double maxy = LocalChange.Get(MyMovie).SelectedFrame.Y;
				double a = 0;
				List<ITimelineFrame> ord = new List<ITimelineFrame>();
				int j;
				for (j = 0; j < sel.Length; j++)
				{
					a = sel[j].Y;
					if (a < miny)
					{
						miny = a;
					}
					if (a > maxy)
					{
						maxy = a;
					}
					ord.Add(sel[j]);
				}
				double sep = (maxy - miny) / (sel.Length - 1);
				ITimelineFrame temp = null;
				bool cont = false;
				do
				{
					cont = false;
					for (int i = 0; i < ord.Count - 1; i++)
					{
						if (ord[i].Y > ord[i + 1].Y)
						{
							temp = ord[i];
							ord[i] = ord[i + 1];
							ord[i + 1] = temp;
							cont = true;
						}
					}
				} while (cont);
				for (j = 0; j < ord.Count; j++)
				{
					ord[j].Y = miny;
					miny += sep;
				}
			}
		}

		public static void AlignCenterH(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(true);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "X");
				double minx = LocalChange.Get(MyMovie).SelectedFrame.X;
				double maxx = LocalChange.Get(MyMovie).SelectedFrame.X;
				double a = 0;
				List<ITimelineFrame> ord = new List<ITimelineFrame>();
				int j;
				for (j = 0; j < sel.Length; j++)
				{
					a = sel[j].X;
					if (a < minx)
					{
						minx = a;
					}
					if (a > maxx)
					{
						maxx = a;
					}
					ord.Add(sel[j]);
				}
				// Offset that moves the midpoint between the outermost centres onto half the scene
				// width; for example, Width 400 with centres from 100 to 200 gives an offset of
				// 50, and adding it to every frame keeps their relative layout.
				double centerx = (MyMovie.Width / 2) - ((minx + maxx) / 2);
				for (j = 0; j < ord.Count; j++)
				{
					ord[j].X += centerx;
				}
			}
		}

		public static void AlignCenterV(ISceneHolder MyMovie)
		{
			if ((LocalChange.Get(MyMovie).SelectedFrameCount > 1) && (!LocalChange.Get(MyMovie).SelectedFrame.IsScript))
			{
				ITimelineFrame[] sel = LocalChange.Get(MyMovie).GetSelectedFrames(true);
				LocalChange.Get(MyMovie).Undo.ChangeProperty(sel, "Y");
				double miny = LocalChange.Get(MyMovie).SelectedFrame.Y;
				double maxy = LocalChange.Get(MyMovie).SelectedFrame.Y;
				double a = 0;
				List<ITimelineFrame> ord = new List<ITimelineFrame>();
				int j;
				for (j = 0; j < sel.Length; j++)
				{
					a = sel[j].Y;
					if (a < miny)
					{
						miny = a;
					}
					if (a > maxy)
					{
						maxy = a;
					}
					ord.Add(sel[j]);
				}
				// Offset that moves the midpoint between the outermost centre Y values onto half
				// the scene height; every frame shifts by the same amount.
				double centery = (MyMovie.Height / 2) - ((miny + maxy) / 2);
				for (j = 0; j < ord.Count; j++)
				{
					ord[j].Y += centery;
				}
			}
		}
	}
}
