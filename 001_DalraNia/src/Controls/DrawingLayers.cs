/*
 * A layer list for a vector drawing that shows its layers in reverse order, so the frontmost layer
 * (the last in DrawingData) is on top of the list. Menu commands, shortcut keys, renaming and
 * drag-and-drop each change DrawingData directly, record the change in UndoHistory, rebuild the
 * list with Refresh and raise OnStyle with the affected layer and its name. List rows are mapped
 * to data indexes as Count - 1 - row, and that data index is kept in Index for the popup menu.
 * Drawing and UndoHistory must be assigned before any edit.
 */
using System;
using System.Collections.Generic;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using LordaNo.VectorDrawing;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using Keys = System.Windows.Forms.Keys;

namespace DalraNia.Controls
{
	internal class DrawingLayers : Nest
	{
		private Drawing MyDrawing;
		public Drawing Drawing
		{
			get
			{
				return MyDrawing;
			}
			// Assigning a drawing does not rebuild the list; Refresh must be called afterwards,
			// and it needs a non-null drawing.
			set
			{
				if (MyDrawing != value)
				{
					MyDrawing = value;
				}
			}
		}
		public DrawingLayers()
		{
			OnFocusItem += new VNestItem(DrawingLayers_OnSelect);
			OnClickItem += new VNestItem(DrawingLayers_OnSelect);
			OnMenu += new VNestItem(DrawingLayers_OnMenu);
			OnRightClick += new VNestItemXY(DrawingLayers_OnRightClick);
			OnRenamed += new StringNestItemString(DrawingLayers_OnRenamed);
			MyMenu.AddItem(new HCMenuItem("~MoveToFront", "MoveToFront", ImageManager.Get("Top"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new HCMenuItem("~MoveForward", "MoveForward", ImageManager.Get("Up"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.Oemplus)));
			MyMenu.AddItem(new HCMenuItem("~MoveBackward", "MoveBackward", ImageManager.Get("Down"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.OemMinus)));
			MyMenu.AddItem(new HCMenuItem("~MoveToBack", "MoveToBack", ImageManager.Get("Bottom"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new HCMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.D)));
			MyMenu.AddItem(new HCMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R)));
			MyMenu.AddItem(new HCMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back)));
		}
		/// <summary>
		/// Raised with the selected layer and its name, or with two nulls once the last layer is
		/// deleted.
		/// </summary>
		public event VObjectString OnStyle;
		private UndoHistory MyUndoHistory;
		public UndoHistory UndoHistory
		{
			get
			{
				return MyUndoHistory;
			}
			set
			{
				MyUndoHistory = value;
			}
		}
		/// <summary>
		/// Removes the characters \ / : * ? " &lt; &gt; | and scans at most the first 50 input
		/// characters, so "a/b" becomes "ab". Returns the old text when the cleaned name is empty
		/// or the drawing refuses the rename.
		/// </summary>
		private string DrawingLayers_OnRenamed(NestItem Item, string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return (string)Item.Text;
			}
			string Ret = string.Empty;
			char[] cs = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
			char c;
			bool found = false;
			for (int i = 0; i < Value.Length && i < 50; i++)
			{
				c = Value[i];
				found = false;
				for (int j = 0; j < cs.Length; j++)
				{
					if (Value[i] == cs[j])
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					Ret += c;
				}
			}
			if (string.IsNullOrEmpty(Ret))
			{
				return (string)Item.Text;
			}
			if (MyDrawing.DrawingData.RenameItem((string)Item.Text, Ret))
			{
				Item.Id = Ret;
				// The undo entry takes the old name from Item.Text and the new name from Ret.
				UndoHistory.RenameItem(MyDrawing.DrawingData, (string)Item.Text, Ret);
				LocalChange.Saved = false;
				if (OnStyle != null)
				{
					OnStyle(Item.Object, Ret);
				}
				return Ret;
			}
			return (string)Item.Text;
		}
		private void DrawingLayers_OnRightClick(NestItem Item, int X, int Y)
		{
			ShowMenu(Item, X, Y);
		}
		private void DrawingLayers_OnMenu(NestItem Item)
		{
			ShowMenu(Item, 14, 16);
		}
		private void ShowMenu(NestItem Item, int X, int Y)
		{
			// Converts the list row to a data index: with 5 layers, row 0 is data index 4, the
			// front layer.
			Index = FindIndexFromText(Item.Text.Value);
			Index = MyDrawing.DrawingData.Count - 1 - Index;
			CurrentNestItem = Item;
			// Menu positions 0 to 3 match the order items are added in the constructor: the two
			// forward moves are hidden for the front layer and the two backward moves for the back
			// layer.
			MyMenu[0].Visible = Index < MyDrawing.DrawingData.Count - 1;
			MyMenu[1].Visible = Index < MyDrawing.DrawingData.Count - 1;
			MyMenu[2].Visible = Index > 0;
			MyMenu[3].Visible = Index > 0;
			Controls.HostControl.ShowPopup(MyMenu, Item, new HCPoint(X, Y));
		}
		private void OnMenuPress(object Sender, string NewId)
		{
			// An out-of-range index is only reported; the switch still runs, and any exception
			// inside it is rethrown with the index, count and command.
			if (Index < 0 || Index >= MyDrawing.DrawingData.Count)
			{
				Tools.TrackError("Drawing Layers " + NewId + " " + MyDrawing.DrawingData.Count + " " + Index);
			}
			try
			{
				switch (NewId)
				{
					case "Delete":
						if (Index < MyDrawing.DrawingData.Count)
						{
							// The undo entry is recorded before removal, while the layer is still
							// at Index.
							UndoHistory.RemoveItem(MyDrawing.DrawingData, Index, MyDrawing.DrawingData[Index]);
							MyDrawing.DrawingData.Remove(Index);
							Refresh();
							if (OnStyle != null)
							{
								if (MyDrawing.DrawingData.Count == 0)
								{
									OnStyle(null, null);
								}
								else
								{
									// After deletion the layer just behind the removed one is
									// selected, clamped to 0; deleting data index 3 selects index
									// 2.
									Index--;
									if (Index < 0)
									{
										Index = 0;
									}
									OnStyle(MyDrawing.DrawingData[Index], MyDrawing.DrawingData[Index].Name);
								}
							}
						}
						break;
					case "Duplicate":
						DrawingLayer NDL = MyDrawing.DrawingData[Index].Duplicate();
						NDL.Name = MyDrawing.DrawingData.FindName(NDL.IsClosed);
						NDL.Refresh();
						// The copy is appended at the end, making it the frontmost layer, and its
						// undo entry uses that last index.
						MyDrawing.DrawingData.Add(NDL);
						UndoHistory.AddItem(MyDrawing.DrawingData, MyDrawing.DrawingData.Count - 1, NDL);
						Refresh();
						if (OnStyle != null)
						{
							OnStyle(NDL, NDL.Name);
						}
						break;
					case "Rename":
						if (CurrentNestItem != null)
						{
							CurrentNestItem.StartRename();
						}
						break;
					case "MoveBackward":
						if (Index > 0)
						{
							DrawingLayer DL = MyDrawing.DrawingData[Index];
							UndoHistory.MoveItem(MyDrawing.DrawingData, Index, Index - 1, DL);
							MyDrawing.DrawingData.Remove(Index);
							MyDrawing.DrawingData.Add(Index - 1, DL);
							Refresh();
							if (OnStyle != null)
							{
								OnStyle(DL, DL.Name);
							}
						}
						break;
					case "MoveForward":
						if (Index < MyDrawing.DrawingData.Count - 1)
						{
							DrawingLayer DL = MyDrawing.DrawingData[Index];
							UndoHistory.MoveItem(MyDrawing.DrawingData, Index, Index + 1, DL);
							MyDrawing.DrawingData.Remove(Index);
							MyDrawing.DrawingData.Add(Index + 1, DL);
							Refresh();
							if (OnStyle != null)
							{
								OnStyle(DL, DL.Name);
							}
						}
						break;
					case "MoveToBack":
						if (Index > 0)
						{
							DrawingLayer DL = MyDrawing.DrawingData[Index];
							UndoHistory.MoveItem(MyDrawing.DrawingData, Index, 0, DL);
							MyDrawing.DrawingData.Remove(Index);
							MyDrawing.DrawingData.Add(0, DL);
							Refresh();
							if (OnStyle != null)
							{
								OnStyle(DL, DL.Name);
							}
						}
						break;
					case "MoveToFront":
						if (Index < MyDrawing.DrawingData.Count - 1)
						{
							DrawingLayer DL = MyDrawing.DrawingData[Index];
							UndoHistory.MoveItem(MyDrawing.DrawingData, Index, MyDrawing.DrawingData.Count - 1, DL);
							MyDrawing.DrawingData.Remove(Index);
							// After Remove the count is one smaller, so adding at Count places the
							// layer last, which is the front.
							MyDrawing.DrawingData.Add(MyDrawing.DrawingData.Count, DL);
							Refresh();
							if (OnStyle != null)
							{
								OnStyle(DL, DL.Name);
							}
						}
						break;
				}
			}
			catch
			{
				throw new Exception("Drawing Layers error? " + Index + " " + MyDrawing.DrawingData.Count + " " + NewId);
			}
		}
		private void DrawingLayers_OnSelect(NestItem Item)
		{
			if (OnStyle != null)
			{
				OnStyle(Item.Object, (string)Item.Text);
			}
		}
		public override void Refresh()
		{
			Reload();
			Arrange();
		}
		private void ClearDrag()
		{
			for (int i = 0; i < DragItems.Count; i++)
			{
				DragItems[i].DragEnter -= new VObjectDrag(NI_DragEnter);
				DragItems[i].DragDrop -= new VObjectDrag(NI_DragDrop);
				DragItems[i].DragLeave -= new VObject(NI_DragLeave);
			}
			DragItems.Clear();
		}
		private void Reload()
		{
			ClearDrag();
			Clear();
			if (MyDrawing.DrawingData != null)
			{
				NestItem NI;
				// Iterates from the last layer down so the front layer becomes the first row.
				for (int i = MyDrawing.DrawingData.Count - 1; i >= 0; i--)
				{
					DrawingLayer DL = MyDrawing.DrawingData[i];
					NI = new NestItem(null, new LangText(DL.Name));
					NI.Menu = true;
					NI.RenameAdjust = -32;
					NI.AllowedKeyTypes = KeyControlTypes.Delete | KeyControlTypes.Duplicate | KeyControlTypes.Rename;
					NI.AllowDrop = true;
					NI.AllowDrag = true;
					NI.DragEnter += new VObjectDrag(NI_DragEnter);
					NI.DragDrop += new VObjectDrag(NI_DragDrop);
					NI.DragLeave += new VObject(NI_DragLeave);
					NI.Object = DL;
					Add(NI);
				}
			}
		}
		private void NI_DragLeave(object sender)
		{
			((NestItem)sender).ShowDrop = false;
		}
		private void NI_DragDrop(object sender, HCDragEvent drgevent)
		{
			((NestItem)sender).ShowDrop = false;
			string[] formats = drgevent.GetFormats();
			// Only the first offered format is read; anything but a NamedObject wrapping a
			// DrawingLayer is ignored.
			object W = drgevent.GetData(formats[0]);
			object D = null;
			if (W is NamedObject)
			{
				D = ((NamedObject)W).Object;
			}
			if (D is DrawingLayer)
			{
				DrawingLayer DL = (DrawingLayer)D;
				// Index1 stays -1 if the dragged layer is not in this drawing.
				int Index1 = -1;
				int i;
				for (i = 0; i < MyDrawing.DrawingData.Count; i++)
				{
					if (MyDrawing.DrawingData[i] == DL)
					{
						Index1 = i;
						break;
					}
				}
				// Index2 is the data index of the row the layer was dropped on.
				int Index2 = MyDrawing.DrawingData.Count - 1 - FindIndexFromText(((NestItem)sender).Text.Value);
				if (Index1 >= 0 && Index1 != Index2)
				{
					// Either way the dragged layer ends directly behind the target. With 5 layers,
					// dropping index 4 onto index 1 gives Index2 2 and places it at 1, the target
					// moving to 2. Dropping index 1 onto index 3 places it at 2 after removal, the
					// target now at 3.
					if (Index2 < Index1)
					{
						Index2++;
					}
					UndoHistory.MoveItem(MyDrawing.DrawingData, Index1, Index2 - 1, DL);
					MyDrawing.DrawingData.Remove(Index1);
					MyDrawing.DrawingData.Add(Index2 - 1, DL);
					Refresh();
					Select(D, false);
					if (OnStyle != null)
					{
						OnStyle(DL, DL.Name);
					}
				}
				// The layout is recalculated even when nothing moved, for example when the layer
				// was dropped onto its own row.
				OnResize();
			}
		}
		private void NI_DragEnter(object sender, HCDragEvent drgevent)
		{
			string[] formats = drgevent.GetFormats();
			object W = drgevent.GetData(formats[0]);
			object D = null;
			if (W is NamedObject)
			{
				D = ((NamedObject)W).Object;
			}
			if (D is DrawingLayer)
			{
				// A move effect and a drop highlight are shown only for a dragged drawing layer.
				drgevent.Effect = DragDropEffects.Move;
				((NestItem)sender).ShowDrop = true;
			}
		}
		/// <summary>
		/// Repeats the Delete, Duplicate and Rename actions for the row of Item, setting Index from
		/// that row first, then passes the command to the base class.
		/// </summary>
		public override bool RunMenuId(NestItem Item, string Value)
		{
			Index = FindIndexFromText(Item.Text.Value);
			Index = MyDrawing.DrawingData.Count - 1 - Index;
			switch (Value)
			{
				case "Delete":
					if (Index < MyDrawing.DrawingData.Count)
					{
						UndoHistory.RemoveItem(MyDrawing.DrawingData, Index, MyDrawing.DrawingData[Index]);
						MyDrawing.DrawingData.Remove(Index);
						Refresh();
						if (OnStyle != null)
						{
							if (MyDrawing.DrawingData.Count == 0)
							{
								OnStyle(null, null);
							}
							else
							{
								Index--;
								if (Index < 0)
								{
									Index = 0;
								}
								OnStyle(MyDrawing.DrawingData[Index], MyDrawing.DrawingData[Index].Name);
							}
						}
					}
					break;
				case "Duplicate":
					DrawingLayer NDL = MyDrawing.DrawingData[Index].Duplicate();
					NDL.Name = MyDrawing.DrawingData.FindName(NDL.IsClosed);
					NDL.Refresh();
					MyDrawing.DrawingData.Add(NDL);
					UndoHistory.AddItem(MyDrawing.DrawingData, MyDrawing.DrawingData.Count - 1, NDL);
					Refresh();
					if (OnStyle != null)
					{
						OnStyle(NDL, NDL.Name);
					}
					break;
				case "Rename":
					if (Item != null)
					{
						Item.StartRename();
					}
					break;
			}
			return base.RunMenuId(Item, Value);
		}
		/// <summary>
		/// Data index of the layer the popup menu acts on; it is -1 until a menu is shown or a menu
		/// command is run.
		/// </summary>
		private int Index = -1;
		private PopupMenu MyMenu = new PopupMenu();
		private List<NestItem> DragItems = new List<NestItem>();
		private NestItem CurrentNestItem;
	}
}
