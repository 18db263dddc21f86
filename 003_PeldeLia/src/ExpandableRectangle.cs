/*
 * Collects rectangles and reports the smallest rectangle enclosing all of them. Every member locks
 * on the instance, so the list cannot change while another caller is adding to it, clearing it or
 * reading from it.
 */
using System.Collections.Generic;

namespace PeldeLia
{
	public class ExpandableRectangle
	{
		List<HCRectangle> MyRects=new List<HCRectangle> ();

		public ExpandableRectangle()
		{
		}

		public void Add(HCRectangle NewRect)
		{
			lock(this)
			{
				MyRects.Add(NewRect);
			}
		}
		public void Clear()
		{
			lock(this)
			{
				MyRects.Clear();
			}
		}
		public bool IsEmpty
		{
			get { 
				lock(this)
				{
					return MyRects.Count==0;
				}
			}
		}
		public int Count
		{
			get {
				lock(this)
				{
					return MyRects.Count;
				}
			}
		}

		public HCRectangle GetBounds()
		{
			lock(this)
			{
				if (MyRects.Count==0)
				{
					// With no rectangles the result is an all-zero rectangle at the origin.
					return new HCRectangle();
				}
				else
				{
					// Starts from the first rectangle's edges and widens them with each later one,
					// so the result covers every added rectangle.
					HCRectangle R=MyRects[0];
					int Left=R.Left;
					int Top=R.Top;
					int Right=R.Right;
					int Bottom=R.Bottom;
					for (int i=1;i<MyRects.Count;i++)
					{
						R=MyRects[i];
						if (R.Left<Left) Left=R.Left;
						if (R.Top<Top) Top=R.Top;
						if (R.Right>Right) Right=R.Right;
						if (R.Bottom>Bottom) Bottom=R.Bottom;
					}
					return new HCRectangle(Left, Top, Right-Left, Bottom-Top);
				}
			}
		}
	}
}
