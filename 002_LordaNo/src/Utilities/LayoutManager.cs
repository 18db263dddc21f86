/*
 * Stacks the registered controls into side-by-side columns. Each control goes into the column
 * whose bottom is highest, meaning the least filled. A new column opens to the right when every
 * column already holds something and another column still fits in the full width. A gap spans all
 * columns and levels them below itself. GetFormHeight runs this placement only to measure it, and
 * Arrange runs it again and sets each control's Bounds, so the two must change together.
 */
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Utilities;
using LordaNo.Controls;

namespace LordaNo.Utilities
{
	public class LayoutManager
	{
		/// <summary>
		/// Controls in the order they were added, which is the order both layout passes place them;
		/// hidden ones are skipped at layout time.
		/// </summary>
		List<HCControl> MyInputs = new List<HCControl>();

		public LayoutManager()
		{}

		//Gap
		public PropertyGap CreateGap()
		{
			PropertyGap MyGap = new PropertyGap();
			// The gap's position in the list is where it splits the columns.
			MyInputs.Add(MyGap);
			return MyGap;
		}

		public void AddInput(HCControl NewInput)
		{
			MyInputs.Add(NewInput);
		}

		/// <summary>
		/// Visible heights plus one Art.Gap between neighbours and none before the first, so
		/// visible heights 20 and 30 give 50 + Art.Gap, and no visible input gives 0.
		/// </summary>
		public int GetHeight(int Width)
		{
			int Height = 0;

			for(int I = 0; I < MyInputs.Count; I++)
			{
				if(MyInputs[I].Visible == true)
				{
					if(Height > 0)
					{
						Height += Art.Gap;
					}

					Height += MyInputs[I].Height;
				}
			}

			return Height;
		}

		public int GetFormHeight(int Width)
		{
			// The full width decides how many columns fit, while the capped Width only sets each
			// column's width.
			int OriginalWidth = Width;

			if(Width > 400)
			{
				Width = 400;
			}

			int X = 0;
			int Y = 0;
			int Height = Y;

			// If Art.Gap were 10 and Width 1000, the cap gives 400 and NewWidth 380.
			int NewWidth = Width - Art.Gap - Art.Gap;

			// Index i in both lists is the same column: its current bottom and its left edge.
			List<int> VerticalOffsets = new List<int>();
			List<int> HorizontalOffsets = new List<int>();
			int Lowest = Height;

			VerticalOffsets.Add(Y);
			HorizontalOffsets.Add(X);

			int LowestValue = 0;
			int LowestColumn = 0;
			int MaxColumnHeight = 0;

			for(int I = 0; I < MyInputs.Count; I++)
			{
				if(MyInputs[I].Visible == true)
				{
					if(MyInputs[I] is PropertyGap)
					{
						// A gap always goes into column 0, once that column is raised to the
						// lowest bottom of all columns.
						LowestValue = -1;
						LowestColumn = 0;

						MaxColumnHeight = 0;

						for(int Do = 0; Do < VerticalOffsets.Count; Do++)
						{
							if(VerticalOffsets[Do] > MaxColumnHeight)
							{
								MaxColumnHeight = VerticalOffsets[Do];
							}
						}

						VerticalOffsets[0] = MaxColumnHeight;
					}

					else
					{
						LowestValue = -1;
						LowestColumn = -1;

						// Runs one step past the last column so that the final pass can open a new
						// one.
						for(int Do = 0; Do <= HorizontalOffsets.Count; Do++)
						{
							if(Do == HorizontalOffsets.Count)
							{
								// A column opens only when even the emptiest column already holds
								// content.
								if(LowestValue > Y)
								{
									// In the example, a second column starts at 390 because
									// 0+380+10+380 = 770 < 1000, but a third would need 1160, so
									// only two columns open.
									if(HorizontalOffsets[Do - 1] + NewWidth + Art.Gap + NewWidth < OriginalWidth)
									{
										VerticalOffsets.Add(Y);
										HorizontalOffsets.Add(HorizontalOffsets[Do - 1] + NewWidth + Art.Gap);

										LowestValue = Y;
										LowestColumn = Do;
									}
								}
							}

							else
							{
								// The strict < keeps the earlier column on ties.
								if(LowestColumn == -1 || VerticalOffsets[Do] < LowestValue)
								{
									LowestValue = VerticalOffsets[Do];
									LowestColumn = Do;
								}
							}
						}
					}

					// Spacing goes between items only, never above the first item in a column.
					if(VerticalOffsets[LowestColumn] > Y)
					{
						VerticalOffsets[LowestColumn] += Art.Gap;
					}

					if(MyInputs[I] is PropertyGap)
					{
						VerticalOffsets[LowestColumn] += MyInputs[I].Height;

						// Levels every column to just below the gap, so the controls that follow
						// start under it.
						for(int Do = 0; Do < VerticalOffsets.Count; Do++)
						{
							VerticalOffsets[Do] = VerticalOffsets[LowestColumn];
						}
					}

					else
					{
						VerticalOffsets[LowestColumn] += MyInputs[I].Height;
					}
				}
			}

			Lowest = 0;

			for(int Count = 0; Count < VerticalOffsets.Count; Count++)
			{
				if(VerticalOffsets[Count] > Lowest)
				{
					Lowest = VerticalOffsets[Count];
				}
			}

			Height = Lowest;
			// One Art.Gap margin above and one below the content.
			Height += Art.Gap + Art.Gap;

			return Height;
		}

		public void Arrange(HCRectangle InnerBounds)
		{
			// Insets the start by Art.Gap on the left and top; the width loses a single Art.Gap.
			Arrange(InnerBounds.X + Art.Gap, InnerBounds.Y + Art.Gap, InnerBounds.Width - Art.Gap);
		}

		public void Arrange(int X, int Y, int Width)
		{
			int OriginalWidth = Width;

			if(Width > 400)
			{
				Width = 400;
			}

			int NewWidth = Width - Art.Gap - Art.Gap;

			List<int> VerticalOffsets = new List<int>();
			List<int> HorizontalOffsets = new List<int>();

			VerticalOffsets.Add(Y);
			HorizontalOffsets.Add(X);

			int LowestValue = 0;
			int LowestColumn = 0;
			int MaxColumnHeight = 0;

			for(int I = 0; I < MyInputs.Count; I++)
			{
				if(MyInputs[I].Visible == true)
				{
					if(MyInputs[I] is PropertyGap)
					{
						LowestValue = -1;
						LowestColumn = 0;

						MaxColumnHeight = 0;

						for(int Do = 0; Do < VerticalOffsets.Count; Do++)
						{
							if(VerticalOffsets[Do] > MaxColumnHeight)
							{
								MaxColumnHeight = VerticalOffsets[Do];
							}
						}

						VerticalOffsets[0] = MaxColumnHeight;
					}

					else
					{
						LowestValue = -1;
						LowestColumn = -1;

						for(int Count = 0; Count <= HorizontalOffsets.Count; Count++)
						{
							if(Count == HorizontalOffsets.Count)
							{
								if(LowestValue > Y)
								{
									// The offsets start at X, so X is taken off to open the same columns as
									// GetFormHeight, which measures from 0.
									if(HorizontalOffsets[Count - 1] - X + NewWidth + Art.Gap + NewWidth < OriginalWidth)
									{
										VerticalOffsets.Add(Y);
										HorizontalOffsets.Add(HorizontalOffsets[Count - 1] + NewWidth + Art.Gap);

										LowestValue = Y;
										LowestColumn = Count;
									}
								}
							}

							else
							{
								if(LowestColumn == -1 || VerticalOffsets[Count] < LowestValue)
								{
									LowestValue = VerticalOffsets[Count];
									LowestColumn = Count;
								}
							}
						}
					}

					if(VerticalOffsets[LowestColumn] > Y)
					{
						VerticalOffsets[LowestColumn] += Art.Gap;
					}

					if(MyInputs[I] is PropertyGap)
					{
						// A gap is given the full OriginalWidth so that it spans every column.
						MyInputs[I].Bounds = new HCRectangle(HorizontalOffsets[LowestColumn], VerticalOffsets[LowestColumn], OriginalWidth, MyInputs[I].Height);

						VerticalOffsets[LowestColumn] += MyInputs[I].Height;

						for(int Do = 0; Do < VerticalOffsets.Count; Do++)
						{
							VerticalOffsets[Do] = VerticalOffsets[LowestColumn];
						}
					}

					else
					{
						MyInputs[I].Bounds = new HCRectangle(HorizontalOffsets[LowestColumn], VerticalOffsets[LowestColumn], NewWidth, MyInputs[I].Height);

						VerticalOffsets[LowestColumn] += MyInputs[I].Height;
					}
				}
			}
		}
	}
}
