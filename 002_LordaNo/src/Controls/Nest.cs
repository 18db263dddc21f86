/*
 * Hosts a tree of NestItem rows: top-level items live in MyItems and folder children inside each
 * item, while every item, nested or not, is also added to this control's Controls. Add wires each
 * item's events to private handlers that re-raise them as the Nest's own events. Most operations
 * walk the tree depth-first with a recursive helper per method. Refresh and MeasureFolder stack
 * the rows top to bottom, indenting each folder level and hiding the children of closed folders.
 * Opening a folder or changing the interface size re-runs the layout.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class Nest : HCControl, IScrollControl
	{
		private void Art_OnInterfaceSizeChanged()
		{
			// Re-lays out the rows so that they take the new item heights and gaps.
			Refresh();
		}
		
		/// <summary>
		/// Instantiate a Nest which is the HippoHub's default list to display applications and websites
		/// </summary>
		public Nest()
		{
			IsSolid = true;
			// The handlers subscribe to events on other types and are not removed anywhere in this
			// control.
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		}

		/// <summary>
		/// Holds only the top-level items; folder children are reached through each item's indexer
		/// and Count.
		/// </summary>
		List<NestItem> MyItems = new List<NestItem>();

		/// <summary>
		/// Toggle the chosen for every HippoItem in between these two strings in the Hippo list
		/// </summary>
		public void ToggleChosen(string Start, string End, bool Choose)
		{
			// Inside flips on every item whose text equals Start or End, and the walk stops when
			// it flips back to false. For example, with leaves A, B, C and D, Start B and End D: B
			// turns Inside on and is set, C is set, and D turns it off and ends the loop. B and C
			// change, but D does not.
			bool Inside = false;
			for (int I = 0; I < MyItems.Count; I++)
			{
				if ((string)MyItems[I].Text == Start || (string)MyItems[I].Text == End)
				{
					Inside = !Inside;
					if (!Inside)
						break;
				}
				
				// Folders are never set themselves; only their leaves are. Inside is passed by ref
				// so that a range can begin or end inside a folder.
				if (MyItems[I].Count > 0)
				{
					ToggleChosenFolder(MyItems[I], Start, End, Choose, ref Inside);
				}
				else if (Inside)
				{
					MyItems[I].Chosen = Choose;
				}
			}
		}
		
		/// <summary>
		/// A break here only leaves this folder's loop, so the caller's loop goes on with Inside
		/// already false.
		/// </summary>
		private void ToggleChosenFolder(NestItem I, string Start, string End, bool Choose, ref bool Inside)
		{
			for (int J = 0; J < I.Count; J++)
			{
				if ((string)I[J].Text == Start || (string)I[J].Text == End)
				{
					Inside = !Inside;
					if (!Inside)
						break;
				}
				
				if (I[J].Count > 0)
				{
					ToggleChosenFolder(I[J], Start, End, Choose, ref Inside);
				}
				else if (Inside)
				{
					I[J].Chosen = Choose;
				}
			}
		}

		/// <summary>
		/// These are raised by the forwarding handlers wired in Add, and only when a subscriber is
		/// attached.
		/// </summary>
		public event VNestItem OnShow;
		public event VNestItem OnFocusItem;
		public event VNestItem OnClickItem;
		public event VNestItem OnMenu;
		public event VNestItem OnOpenChanged;
		public event VNestItemXY OnRightClick;
		public event StringNestItemString OnRenamed;

		public override void OnMouseDown(HCMouseEvent e)
		{
			// A click on the empty area of the list gives it focus if it does not already have it.
			if (!Focused)
				SelectAnyControl();
		}
		
		private void HippoSettings_OnLanguageChanged()
		{
			// Walks the whole tree so that each item, at any depth, rebuilds its text for the new
			// language before the single Invalidate.
			for (int I = 0; I < MyItems.Count; I++)
			{
				MyItems[I].Refresh();
				if (MyItems[I].Count > 0)
				{
					RefreshFolderItems(MyItems[I]);
				}
			}
			Invalidate();
		}
		private void RefreshFolderItems(NestItem Folder)
		{
			for (int K = 0; K < Folder.Count; K++)
			{
				Folder[K].Refresh();
				
				if (Folder[K].Count > 0)
				{
					RefreshFolderItems(Folder[K]);
				}
			}
		}

		/// <summary>
		/// Focus the first NestItem in the Nest
		/// </summary>
		public NestItem SelectFirst()
		{
			if (MyItems.Count > 0)
			{
				MyItems[0].Focus();
				return MyItems[0];
			}
			return null;
		}
		
		/// <summary>
		/// Focus the nearest item by index
		/// </summary>
		public NestItem SelectNearest(int Index)
		{
			if (MyItems.Count > 0)
			{
				// An index past the end falls back to the last item. An empty list raises OnShow
				// with null so that listeners can clear what they show.
				if (Index >= MyItems.Count)
					Index = MyItems.Count - 1;
				MyItems[Index].Focus();
				return MyItems[Index];
			}
			else if (OnShow != null)
				OnShow(null);
			return null;
		}
		
		public NestItem FindNearest(int Index)
		{
			// Behaves like SelectNearest but does not focus, and returns null for a negative
			// index.
			if (Index >= 0 && MyItems.Count > 0)
			{
				if (Index >= MyItems.Count)
					Index = MyItems.Count - 1;
				return MyItems[Index];
			}
			return null;
		}

		/// <summary>
		/// Remove all other chosen parents
		/// </summary>
		public void NewChoice(NestItem Choice)
		{
			// Clears the first chosen item other than Choice that the depth-first walk meets, then
			// returns; any later chosen items are left unchanged.
			for (int I = 0; I < MyItems.Count; I++)
			{
				if (MyItems[I] != Choice && MyItems[I].Chosen)
				{
					MyItems[I].Chosen = false;
					return;
				}
				if (MyItems[I].Count > 0)
				{
					if (NewChoice(MyItems[I], Choice))
						return;
				}
			}
		}
		
		/// <summary>
		/// Remove all other chosen parents
		/// </summary>
		public void NewChoice(object Choice)
		{
			// Matches on each item's Object by reference instead of on the item itself.
			for (int I = 0; I < MyItems.Count; I++)
			{
				if (MyItems[I].Object != Choice && MyItems[I].Chosen)
				{
					MyItems[I].Chosen = false;
					return;
				}
				if (MyItems[I].Count > 0)
				{
					if (NewChoice(MyItems[I], Choice))
						return;
				}
			}
		}

		/// <summary>
		/// Remove all other chosen parents in a Folder
		/// </summary>
		public bool NewChoice(NestItem Parent, NestItem Choice)
		{
			// Returns true once an item is cleared, so that every level of the recursion stops as
			// well.
			for (int I = 0; I < Parent.Count; I++)
			{
				if (Parent[I] != Choice && Parent[I].Chosen)
				{
					Parent[I].Chosen = false;
					return true;
				}
				if (Parent[I].Count > 0)
				{
					if (NewChoice(Parent[I], Choice))
						return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Remove all other chosen parents in a Folder
		/// </summary>
		public bool NewChoice(NestItem Parent, object Choice)
		{
			for (int I = 0; I < Parent.Count; I++)
			{
				if (Parent[I].Object != Choice && Parent[I].Chosen)
				{
					Parent[I].Chosen = false;
					return true;
				}
				if (Parent[I].Count > 0)
				{
					if (NewChoice(Parent[I], Choice))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Focus the first NestItem with object.
		/// </summary>
		public NestItem SelectObject(object NewObject)
		{
			for (int I = 0; I < MyItems.Count; I++)
			{
				if (MyItems[I].Object == NewObject)
				{
					MyItems[I].Focus();
					return MyItems[I];
				}
				if (MyItems[I].Count > 0)
				{
					NestItem Item = SelectObject(MyItems[I], NewObject);
					if (Item != null)
						return Item;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Focus the first NestItem with object.
		/// </summary>
		private NestItem SelectObject(NestItem Parent, object NewObject)
		{
			// When the match is found, only its direct Parent is opened. Nest_OnOpenChanged
			// already calls Arrange and raises OnOpenChanged, and the item is focused after the
			// layout.
			for (int I = 0; I < Parent.Count; I++)
			{
				if (Parent[I].Object == NewObject)
				{
					if (!Parent.Open)
					{
						Parent.Open = true;
						Nest_OnOpenChanged(Parent);
						Arrange();
					}
					Parent[I].Focus();
					return Parent[I];
				}
				if (Parent[I].Count > 0)
				{
					NestItem Item = SelectObject(Parent[I], NewObject);
					if (Item != null)
						return Item;
				}
			}
			return null;
		}

		/// <summary>
		/// Get all NestItem's that are in a chosen state.
		/// </summary>
		public List<NestItem> GetChosen()
		{
			// Results are in depth-first order, with a folder before its children, and include
			// items hidden inside closed folders.
			List<NestItem> ChosenItems = new List<NestItem>();

			for (int I = 0; I < MyItems.Count; I++)
			{
				if (MyItems[I].Chosen)
				{
					ChosenItems.Add(MyItems[I]);
				}
				if (MyItems[I].Count > 0)
				{
					GetChosen(MyItems[I], ChosenItems);
				}
			}
			
			return ChosenItems;
		}
		
		private void GetChosen(NestItem Parent, List<NestItem> ChosenItems)
		{
			for (int I = 0; I < Parent.Count; I++)
			{
				if (Parent[I].Chosen)
				{
					ChosenItems.Add(Parent[I]);
				}
				if (Parent[I].Count > 0)
				{
					GetChosen(Parent[I], ChosenItems);
				}
			}
		}

		/// <summary>
		/// Clear the contents of the Nest
		/// </summary>
		public void Clear()
		{
			// Handlers are detached and items disposed only for the top-level list. Controls.Clear
			// then drops the nested items as well, because Add also placed them there.
			for (int I = 0; I < MyItems.Count; I++)
			{
				MyItems[I].OnFocus -= NewItem_OnFocus;
				MyItems[I].OnClick -= NewItem_OnClick;
				MyItems[I].OnOpenChanged -= Nest_OnOpenChanged;
				MyItems[I].OnMenu -= NewItem_OnMenu;
				MyItems[I].OnRightClick -= NewItem_OnRightClick;
				MyItems[I].OnRenamed -= NewItem_OnRenamed;
				MyItems[I].GotFocus -= NewItem_GotFocus;
				MyItems[I].OnMenuId -= NewItem_OnMenuId;
				MyItems[I].Dispose();
			}
			MyItems.Clear();
			Controls.Clear();
		}

		/// <summary>
		/// Add an item to the Nest
		/// </summary>
		public void Add(NestItem NewItem)
		{
			MyItems.Add(NewItem);
			// Registers the item both in the tree and as a child control, so that it is drawn and
			// positioned by this Nest.
			Controls.Add(NewItem);
			NewItem.OnFocus += NewItem_OnFocus;
			NewItem.OnClick += NewItem_OnClick;
			NewItem.OnOpenChanged += Nest_OnOpenChanged;
			NewItem.OnMenu += NewItem_OnMenu;
			NewItem.OnRightClick += NewItem_OnRightClick;
			NewItem.OnRenamed += NewItem_OnRenamed;
			NewItem.GotFocus += NewItem_GotFocus;
			NewItem.OnMenuId += NewItem_OnMenuId;
		}
		
		/// <summary>
		/// Add an item to the Nest within a Folder
		/// </summary>
		public void Add(NestItem Parent, NestItem NewItem)
		{
			Parent.Add(NewItem);
			// A nested item is also a direct child control of the Nest rather than of its folder.
			// Its position comes from MeasureFolder.
			Controls.Add(NewItem);
			NewItem.OnFocus += NewItem_OnFocus;
			NewItem.OnClick += NewItem_OnClick;
			NewItem.OnOpenChanged += Nest_OnOpenChanged;
			NewItem.OnMenu += NewItem_OnMenu;
			NewItem.OnRightClick += NewItem_OnRightClick;
			NewItem.OnRenamed += NewItem_OnRenamed;
			NewItem.GotFocus += NewItem_GotFocus;
			NewItem.OnMenuId += NewItem_OnMenuId;
		}
		
		bool NewItem_OnMenuId(NestItem Item, string Value)
		{
			// Lets a subclass handle a menu command by overriding RunMenuId, with no event
			// subscriber needed.
			return RunMenuId(Item, Value);
		}
		/// <summary>
		/// True if the item was handled by the inheriting class
		/// </summary>
		public virtual bool RunMenuId(NestItem Item, string Value)
		{
			return false;
		}
		
		void NewItem_GotFocus(object sender)
		{
			if (OnShow != null)
				OnShow((NestItem)sender);
		}
		
		string NewItem_OnRenamed(NestItem Item, string Value)
		{
			// The subscriber's return value becomes the item's name, so it can change or reject
			// the new text. Without a subscriber, the typed value is kept.
			if (OnRenamed != null)
				return OnRenamed(Item, Value);
			return Value;
		}
		void NewItem_OnRightClick(NestItem Item, int X, int Y)
		{
			if (OnRightClick != null)
				OnRightClick(Item, X, Y);
		}
		void NewItem_OnMenu(NestItem Item)
		{
			if (OnMenu != null)
				OnMenu(Item);
		}
		void Nest_OnOpenChanged(NestItem Item)
		{
			// Layout runs before listeners are told, so they see the rows already moved for the
			// opened or closed folder.
			Arrange();
			if (OnOpenChanged != null)
				OnOpenChanged(Item);
		}
		void NewItem_OnFocus(NestItem Value)
		{
			if (OnFocusItem != null)
				OnFocusItem(Value);
		}
		void NewItem_OnClick(NestItem Value)
		{
			if (OnClickItem != null)
				OnClickItem(Value);
		}

		/// <summary>
		/// Select an object in the Nest
		/// </summary>
		public void Select(object Value, bool Rename)
		{
			// Rendering is turned off while the lookup may open a folder and re-arrange, then
			// turned back on. Both steps happen only when the control collection has a host.
			if (Controls.HostControl != null)
				Rendering = false;
			NestItem Item = SelectObject(Value);
			if (Item != null)
			{
				Item.Chosen = true;
				if (Rename)
					Item.StartRename();
				if (OnShow != null)
					OnShow(Item);
			}
			if (Controls.HostControl != null)
				Rendering = true;
		}
		
		public int FindIndex(NestItem Value)
		{
			// Looks only at the top level, so an item inside a folder gives -1.
			for (int I = 0; I < MyItems.Count; I++)
			{
				if (MyItems[I] == Value)
					return I;
			}
			return -1;
		}

		public int FindIndexFromText(string Value)
		{
			for (int I = 0; I < MyItems.Count; I++)
			{
				if (MyItems[I].Text.Value == Value)
					return I;
			}
			return -1;
		}
		
		/// <summary>
		/// Find an item based on object
		/// </summary>
		public NestItem FindObject(object Value)
		{
			// Uses reference equality on Object and returns the first match in depth-first order,
			// or null.
			NestItem Item = null;
			for (int I = 0; I < MyItems.Count; I++)
			{
				if (MyItems[I].Object == Value)
					return MyItems[I];
				if (MyItems[I].Count > 0)
				{
					Item = FindObject(Value, MyItems[I]);
					if (Item != null)
						return Item;
				}
			}
			return Item;
		}
		
		private NestItem FindObject(object Value, NestItem Parent)
		{
			NestItem Item = null;
			for (int I = 0; I < Parent.Count; I++)
			{
				if (Parent[I].Object == Value)
					return Parent[I];
				if (Parent[I].Count > 0)
				{
					Item = FindObject(Value, Parent[I]);
					if (Item != null)
						return Item;
				}
			}
			return Item;
		}

		public override void OnRender(HCEvent e)
		{
			// Paints the full background first, so that the item controls drawn by the base render
			// sit on top of it.
			e.Graphics.FillFlatRectangle(ArtColors.WindowBrush,
				new HCRectangle(0, 0, Width, Height));
			
			base.OnRender(e);
		}

		public void Arrange()
		{
			// Layout is skipped when there is no parent or the parent is no wider than two gaps.
			if (Parent != null && Parent.Width > Art.Gap + Art.Gap)
			{
				Refresh(Parent.Width, Parent.Height);
			}
		}

		public override void Refresh()
		{
			if (Parent != null && Parent.Width > Art.Gap + Art.Gap)
			{
				Refresh(Parent.Width, Parent.Height);
			}
		}

		public void Refresh(int NewParentWidth, int NewParentHeight)
		{
			if (Parent != null && NewParentWidth > Art.Gap + Art.Gap)
			{
				// Pos is the running top edge. Each row adds its height, and the final Size adds
				// one more gap at the bottom.
				int Pos = Art.Gap;
				
				// With a parent 150 wide, the width becomes 200, so with a gap of 4 each top-level
				// row is 192 wide at x 4.
				if (NewParentWidth < 200) // Minimum width
					NewParentWidth = 200;
				
				for (int I = 0; I < MyItems.Count; I++)
				{
					NestItem Item = MyItems[I];

					// Items with children take the folder height and leaf items the item height. A
					// folder's children are then laid out directly below it.
					if (MyItems[I].Count > 0)
					{
						MyItems[I].Bounds = new HCRectangle(Art.Gap, Pos, NewParentWidth
							- Art.Gap - Art.Gap, Art.NestFolderHeight);
						Pos += Art.NestFolderHeight;
					}
					else
					{
						MyItems[I].Bounds = new HCRectangle(Art.Gap, Pos, NewParentWidth
							- Art.Gap - Art.Gap, Art.NestItemHeight);
						Pos += Art.NestItemHeight;
					}
					
					if (Item.Count > 0)
					{
						MeasureFolder(Item, Item.Open, ref Pos, 1, NewParentWidth);
					}
				}
				
				Size = new HCSize(NewParentWidth, Pos + Art.Gap);
			}
		}
		
		private void MeasureFolder(NestItem Parent, bool ParentOpen, ref int Pos, int Tab, int NewParentWidth)
		{
			for (int K = 0; K < Parent.Count; K++)
			{
				NestItem Item = Parent[K];
				// Visibility follows the parent's open state, and hidden rows do not advance Pos,
				// so they take no space.
				Item.Visible = ParentOpen;
				
				if (ParentOpen)
				{
					// Each level shifts the row right by two gaps and narrows it by the same
					// amount. With a gap of 4, width 200 and Tab 1, x is 12 and the width is 184.
					Item.Bounds = new HCRectangle(Art.Gap + ((Art.Gap + Art.Gap) * Tab), Pos, NewParentWidth
						- (Art.Gap + Art.Gap) - ((Art.Gap + Art.Gap) * Tab), Art.NestItemHeight);
					Pos += Art.NestItemHeight;
				}

				if (Item.Count > 0)
				{
					// A child folder shows its rows only if every folder above it is also open,
					// since ParentOpen is carried down the recursion.
					MeasureFolder(Item, ParentOpen && Item.Open, ref Pos, Tab + 1, NewParentWidth);
				}
			}
		}
	}
}
