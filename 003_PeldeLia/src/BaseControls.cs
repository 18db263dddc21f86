/*
 * Keeps an ordered list of child views alongside the parent view's subviews. Add attaches a view
 * to the parent and appends it. Remove detaches the view from whatever superview it has and drops
 * it from the list.
 */
using System;
using System.Collections.Generic;
using MonoMac.AppKit;

namespace PeldeLia
{
	public class BaseControls
	{
		private NSView MyParent;
		private List<NSView> MyControls = new List<NSView>();

		public BaseControls(BaseControl NewParent)
		{
			MyParent = NewParent;
		}

		public BaseControls(NSView NewParent)
		{
			MyParent = NewParent;
		}

		public void Add(BaseControl NewControl)
		{
			MyParent.AddSubview(NewControl);
			MyControls.Add(NewControl);
		}

		public void Remove(BaseControl NewControl)
		{
			NewControl.RemoveFromSuperview();
			MyControls.Remove(NewControl);
		}

		public void Add(NSView NewControl)
		{
			MyParent.AddSubview(NewControl);
			MyControls.Add(NewControl);
		}

		public void Remove(NSView NewControl)
		{
			NewControl.RemoveFromSuperview();
			MyControls.Remove(NewControl);
		}

		public int Count
		{
			get
			{
				return MyControls.Count;
			}
		}

		/// <summary>
		/// Indexes follow the order in which views were added.
		/// </summary>
		public NSView this[int Index]
		{
			get
			{
				return MyControls[Index];
			}
		}
	}
}
