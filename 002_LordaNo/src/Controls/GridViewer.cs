using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	/// <summary>
	/// A custom control showing subcontrols in an adjustable matrix.
	/// </summary>
	public class GridViewer : HCControl, IScrollControl
	{
		// ** Constructor
		public GridViewer()
		{
			Selectable = false;
			IsSolid = true;
			// We want to be informed about interface size changes as we are constructing ourselves from these sizes.
			Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
		}

		/// <summary>
		/// Gets or sets wether an error should be shown in this control.
		/// </summary>
		public string Error
		{
			get { return MyError; }
			set
			{
				if (MyError != value)
				{
					// -> Set property.
					MyError = value;
					// -> Invalidate if possible.
					try {
						// Invalidation is marshalled to the UI thread when set from elsewhere;
						// failures, for example before a handle exists, are swallowed.
						if (InvokeRequired)
							Invoke((VEmpty)Invalidate);
						else
							Invalidate();
					} catch
					{}
				}
			}
		}
		
		/// <summary>
		/// Gets or sets wether an Info text should be shown in this control.
		/// </summary>
		public string Info
		{
			get { return MyInfo; }
			set
			{
				if (MyInfo != value)
				{
					// -> Set property.
					MyInfo = value;
					// -> Invalidate if possible.
					try {
						// Info only invalidates once the control has a parent; Error has no such
						// check.
						if (Parent != null)
						{
							if (InvokeRequired)
								Invoke((VEmpty)Invalidate);
							else
								Invalidate();
						}
					} catch
					{}
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the grid size for the subcontrols in this grid.
		/// </summary>
		public GridSizes GridSize
		{
			get { return MyGridSize; }
			set { MyGridSize = value; }
		}

		private void Art_OnInterfaceSizeChanged()
		{
			Refresh();
		}
		
		
		/// <summary>
		/// Adds a new element.
		/// </summary>
		public void Add(HCControl NewControl)
		{
			// MyList and Controls must stay in step; the indexer and RemoveAt use MyList positions
			// only.
			MyList.Add(NewControl);
			Controls.Add(NewControl);
		}

		/// <summary>
		/// Removes an existing element.
		/// </summary>
		public void RemoveAt(int Index)
		{
			HCControl Control = MyList[Index];
			MyList.RemoveAt(Index);
			Controls.Remove(Control);
		}

		/// <summary>
		/// Fetches a specified element.
		/// </summary>
		public HCControl this[int Index]
		{
			get	{ return MyList[Index]; }
		}

		/// <summary>
		/// Gets the count of elements.
		/// </summary>
		public int Count
		{
			get { return MyList.Count; }
		}
		
		// -> Clears content from this control.
		public void Clear()
		{
			Controls.Clear();
			MyList.Clear();
		}

		// -> Refresh position and size of content.
		public override void Refresh()
		{
			if (Parent!=null && Parent.Width > Art.Gap * 2) Refresh(Parent.Width, Parent.Height);
		}

		/// <summary>
		/// Refreshes the dimensions and positions of this grid.
		/// </summary>
		public void Refresh(int NewParentWidth, int NewParentHeight)
		{
			int Gap = Art.Gap;
			if (Parent!=null && NewParentWidth > Gap + Gap)
			{
				int s = NewParentWidth - Gap - Gap;
				// Width is never below 200 even when the parent is narrower, so the grid may
				// overflow its parent.
				if (s < 200) s = 200;
				Rendering = false;
				int ItemSize = Art.ToolButtonL;
				if (MyGridSize == GridSizes.Demo)
					ItemSize = (int)(ItemSize * 4.5);
				else if (MyGridSize == GridSizes.EasingType)
					ItemSize = (int)(ItemSize * 3.25);
				int x = Art.Gap;
				int y = Art.Gap;
				for (int i = 0; i < MyList.Count; i++)
				{
					// Wrap before an item would pass the right edge, but never for the first item
					// in a row, so one oversized item still gets placed.
					if (x > Art.Gap && x > s - Art.Gap - ItemSize)
					{
						x = Art.Gap;
						y += Art.Gap + ItemSize;
					}
					MyList[i].Bounds = new HCRectangle(x, y, ItemSize, ItemSize);
					x += Art.Gap + ItemSize;
				}
				// Height covers the last row plus a trailing gap; with no items it is one item
				// height plus two gaps.
				Size = new HCSize(s, y + ItemSize + Art.Gap);
				Rendering = true;
			}
		}
		
		// -> Render content for this control.
		public override void OnRender(HCEvent e)
		{
			e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, new HCRectangle(0,0,Width, Height));
			base.OnRender(e);
			// Error text takes priority; Info is shown only when no error is set.
			if (!String.IsNullOrEmpty(MyError))
				Art.DrawError(e.Graphics, MyError, 0, 0, Width);
			else if (!String.IsNullOrEmpty(MyInfo))
				Art.DrawInfo(e.Graphics, MyInfo, Width);
		}
		
		// ** Private
		private GridSizes MyGridSize;
		private string MyError;
		private string MyInfo;
		private List<HCControl> MyList = new List<HCControl>();
	}

}
