/*
 * Keeps a linear list of undo steps with a cursor on the last applied step. Record methods build
 * an UndoItem and pass it to Add, which first cuts off any redo tail. RunUndo runs the item at the
 * cursor and then steps back; RunRedo steps forward and then runs that item. Run applies the
 * stored state and rewrites the item into its reverse, so one item serves both undo and redo.
 * Update reports undo and redo availability to LocalChange after every cursor change. Properties
 * are read and written by reflection or through IUndoIndexedProperties, while list and rename
 * steps go through IUndoItemList, IUndoNamedItem and IUndoNamedFolder.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PeldeLia;

namespace LordaNo
{
    public class UndoHistory
    {
        /// <summary>
        /// Key under which Update reports undo and redo availability to LocalChange.
        /// </summary>
        private string MyName;
        private List<UndoItem> MyItems = new List<UndoItem>();
        /// <summary>
        /// Index of the last applied step. -1 means nothing is left to undo, and the entries above
        /// the cursor form the redo tail.
        /// </summary>
        private int CurrentPosition = -1;

        public UndoHistory(string NewName)
        {
            MyName = NewName;
        }

        /// <summary>
        /// Disposes every IDisposable found in any item's OldValue, whatever the item type, before
        /// emptying the list. Objects held only by the history must not be used after Clear.
        /// </summary>
        public void Clear()
        {
            CurrentPosition = -1;
            UndoItem UI = null;
            for (int i = 0; i < MyItems.Count; i++)
            {
                UI = MyItems[i];
                for (int j = 0; j < UI.OldValue.Length; j++)
                {
                    if (UI.OldValue[j] is IDisposable)
                    {
                        ((IDisposable)UI.OldValue[j]).Dispose();
                    }
                }
            }
            MyItems.Clear();
            Update();
        }

        /// <summary>
        /// Example: with 3 items, CurrentPosition 1 enables both undo and redo, CurrentPosition 2
        /// enables undo only, and an empty list disables both.
        /// </summary>
        private void Update()
        {
            LocalChange.SetCanUndo(MyName, (CurrentPosition > -1) && (MyItems.Count > 0));
            LocalChange.SetCanRedo(MyName, (CurrentPosition < MyItems.Count - 1) && (MyItems.Count > 0));
        }

        /// <summary>
        /// Drops any redo tail beyond CurrentPosition first, disposing its IDisposable OldValue
        /// entries that are not back in a list, because a new step makes those items unreachable. Example: with 3 items and
        /// CurrentPosition 0 after two undos, items 1 and 2 are removed, the new item goes in at
        /// index 1, and CurrentPosition becomes 1.
        /// </summary>
        private void Add(UndoItem NewUI)
        {
            UndoItem UI = null;
            while (MyItems.Count > CurrentPosition + 1)
            {
                // Always removes the entry just past the cursor, so later entries shift down into
                // that slot. The loop ends when the cursor is the last index.
                UI = MyItems[CurrentPosition + 1];
                Tools.WriteLine("Remove " + UI.ToString());
                for (int i = 0; i < UI.OldValue.Length; i++)
                {
                    if (UI.OldValue[i] is IDisposable && UI.Type != UndoType.AddItem && UI.Type != UndoType.MoveItem && UI.Type != UndoType.MoveFolderItem)
                    {
                        ((IDisposable)UI.OldValue[i]).Dispose();
                        Tools.WriteLine("Dispose " + UI.OldValue[i]);
                    }
                }
                MyItems.RemoveAt(CurrentPosition + 1);
            }
            MyItems.Add(NewUI);
            CurrentPosition++;
            Update();
        }

        /// <summary>
        /// Records an insertion of NewOldValue at NewIndex. Undoing removes it from the owner, and
        /// redoing puts it back at NewIndex.
        /// </summary>
        public void AddItem(object NewOwner, int NewIndex, object NewOldValue)
        {
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.AddItem;
            UI.Owner = new object[] { NewOwner };
            UI.Index = NewIndex;
            UI.OldValue = new object[] { NewOldValue };
            Add(UI);
        }

        /// <summary>
        /// OldName and NewName are stored as given, and Run uses them to rename back and forth.
        /// </summary>
        public void RenameItem(object NewOwner, string OldName, string NewName)
        {
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.RenameItem;
            UI.Owner = new object[] { NewOwner };
            UI.OldValue = new object[] { OldName };
            UI.OldValue2 = new object[] { NewName };
            Add(UI);
        }

        public void RenameFolder(object NewOwner, string OldName, string NewName)
        {
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.RenameFolder;
            UI.Owner = new object[] { NewOwner };
            UI.OldValue = new object[] { OldName };
            UI.OldValue2 = new object[] { NewName };
            Add(UI);
        }

        /// <summary>
        /// Undoing puts the item back at OldIndex and redoing puts it at NewIndex. The item is not
        /// disposed when this step is dropped from the redo tail.
        /// </summary>
        public void MoveItem(object NewOwner, int OldIndex, int NewIndex, object NewOldValue)
        {
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.MoveItem;
            UI.Owner = new object[] { NewOwner };
            UI.Index = NewIndex;
            UI.OldIndex = OldIndex;
            UI.OldValue = new object[] { NewOldValue };
            Add(UI);
        }

        /// <summary>
        /// Works like MoveItem, but the item also changes owner. Undo takes it out of NewOwner and
        /// inserts it into NewOldOwner at OldIndex. If the item is itself an item list, its
        /// ParentItem is also reset.
        /// </summary>
        public void MoveFolderItem(object NewOldOwner, object NewOwner, int OldIndex, int NewIndex, object NewOldValue)
        {
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.MoveFolderItem;
            UI.OldOwner = new object[] { NewOldOwner };
            UI.Owner = new object[] { NewOwner };
            UI.Index = NewIndex;
            UI.OldIndex = OldIndex;
            UI.OldValue = new object[] { NewOldValue };
            Add(UI);
        }

        /// <summary>
        /// Records a removal. Undoing inserts NewOldValue again at NewIndex in the owner.
        /// </summary>
        public void RemoveItem(object NewOwner, int NewIndex, object NewOldValue)
        {
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.RemoveItem;
            UI.Owner = new object[] { NewOwner };
            UI.Index = NewIndex;
            UI.OldValue = new object[] { NewOldValue };
            Add(UI);
        }

        /// <summary>
        /// Reads the current value now, so it must be called before the property is set. If the
        /// step at the cursor already covers this owner and property, nothing is recorded. Repeated
        /// edits to one property therefore undo as a single step, back to the value before the
        /// first edit.
        /// </summary>
        public void ChangeProperty(object NewOwner, string NewProperty)
        {
            if (CurrentPosition > -1)
            {
                UndoItem NewUI = MyItems[CurrentPosition];
                if (MatchObjects(NewUI.Owner, new object[] { NewOwner }) && NewUI.Property == NewProperty)
                {
                    return;
                }
            }
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.ChangeProperty;
            UI.Owner = new object[] { NewOwner };
            UI.Property = NewProperty;
            UI.OldValue = GetValues(UI.Owner, NewProperty);
            Add(UI);
        }

        /// <summary>
        /// Same as ChangeProperty but for one slot of an indexed property. The index is kept in
        /// OldIndex and must also match for edits to merge.
        /// </summary>
        public void ChangeIndexProperty(object NewOwner, int Index, string NewProperty)
        {
            if (CurrentPosition > -1)
            {
                UndoItem NewUI = MyItems[CurrentPosition];
                if ((NewUI.OldIndex == Index) && MatchObjects(NewUI.Owner, new object[] { NewOwner }) && NewUI.Property == NewProperty)
                {
                    return;
                }
            }
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.ChangeIndexProperty;
            UI.OldIndex = Index;
            UI.Owner = new object[] { NewOwner };
            UI.Property = NewProperty;
            UI.OldValue = GetIndexValues(UI.Owner, Index, NewProperty);
            Add(UI);
        }

        /// <summary>
        /// True when both arrays are null, or when they have the same length and the same object
        /// references at each position. One null array and one non-null array gives false.
        /// </summary>
        private bool MatchObjects(object[] A, object[] B)
        {
            if ((A == null) || (B == null))
            {
                return A == B;
            }
            if (A.Length != B.Length)
            {
                return false;
            }
            for (int i = 0; i < A.Length ; i++)
            {
                if (A[i] != B[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Multi-owner form: a single step covers one property changed on several objects, with one
        /// old value per owner in matching order.
        /// </summary>
        public void ChangeProperty(object[] NewOwner, string NewProperty)
        {
            if (CurrentPosition > -1)
            {
                UndoItem NewUI = MyItems[CurrentPosition];
                if (MatchObjects(NewUI.Owner, NewOwner) && NewUI.Property == NewProperty)
                {
                    return;
                }
            }
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.ChangeProperty;
            UI.Owner = NewOwner;
            UI.Property = NewProperty;
            UI.OldValue = GetValues(NewOwner, NewProperty);
            Add(UI);
        }

        /// <summary>
        /// Records two properties of the same owner as one step. Merging requires both property
        /// names to match the step at the cursor.
        /// </summary>
        public void ChangeTwoProperties(object NewOwner, string NewProperty, string NewProperty2)
        {
            if (CurrentPosition > -1)
            {
                UndoItem NewUI = MyItems[CurrentPosition];
                if (MatchObjects(NewUI.Owner, new object[] { NewOwner }) && NewUI.Property == NewProperty && NewUI.Property2 == NewProperty2)
                {
                    return;
                }
            }
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.ChangeTwoProperties;
            UI.Owner = new object[] { NewOwner };
            UI.Property = NewProperty;
            UI.OldValue = GetValues(UI.Owner, NewProperty);
            UI.Property2 = NewProperty2;
            UI.OldValue2 = GetValues(UI.Owner, NewProperty2);
            Add(UI);
        }

        public void ChangeTwoProperties(object[] NewOwner, string NewProperty, string NewProperty2)
        {
            if (CurrentPosition > -1)
            {
                UndoItem NewUI = MyItems[CurrentPosition];
                if (MatchObjects(NewUI.Owner, NewOwner) && NewUI.Property == NewProperty && NewUI.Property2 == NewProperty2)
                {
                    return;
                }
            }
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.ChangeTwoProperties;
            UI.Owner = NewOwner;
            UI.Property = NewProperty;
            UI.OldValue = GetValues(UI.Owner, NewProperty);
            UI.Property2 = NewProperty2;
            UI.OldValue2 = GetValues(UI.Owner, NewProperty2);
            Add(UI);
        }

        /// <summary>
        /// Takes the before values from the caller instead of reading them, as one array per
        /// property aligned with NewOwner.
        /// </summary>
        public void ChangeTwoProperties(object[] NewOwner, string NewProperty, object[] NewOldValue, string NewProperty2, object[] NewOldValue2)
        {
            if (CurrentPosition > -1)
            {
                UndoItem NewUI = MyItems[CurrentPosition];
                if (MatchObjects(NewUI.Owner, NewOwner) && NewUI.Property == NewProperty && NewUI.Property2 == NewProperty2)
                {
                    return;
                }
            }
            UndoItem UI = new UndoItem();
            UI.Type = UndoType.ChangeTwoProperties;
            UI.Owner = NewOwner;
            UI.Property = NewProperty;
            UI.OldValue = NewOldValue;
            UI.Property2 = NewProperty2;
            UI.OldValue2 = NewOldValue2;
            Add(UI);
        }

        /// <summary>
        /// Runs the step at the cursor and then moves the cursor back. Returns Run's owner array,
        /// or null when there is nothing to undo. For example, with the cursor at 2 of 3 items,
        /// item 2 runs and the cursor ends at 1.
        /// </summary>
        public object RunUndo()
        {
            if (CurrentPosition > -1)
            {
                object NewO = Run(MyItems[CurrentPosition]);
                CurrentPosition--;
                Update();
                return NewO;
            }
            return null;
        }

        /// <summary>
        /// Moves the cursor forward before running, the mirror of RunUndo. The same item runs again
        /// because Run swapped its stored state on undo.
        /// </summary>
        public object RunRedo()
        {
            if (CurrentPosition < MyItems.Count - 1)
            {
                CurrentPosition++;
                object NewO = Run(MyItems[CurrentPosition]);
                Update();
                return NewO;
            }
            return null;
        }

        /// <summary>
        /// Returns one value per owner. A null owner, or a type with no public property of that
        /// name, leaves null in that slot.
        /// </summary>
        private object[] GetValues(object[] Owners, string Property)
        {
            object[] Values = new object[Owners.Length];
            PropertyInfo PI=null;
            for (int i = 0; i<Values.Length; i++)
            {
                if (Owners[i] != null)
                {
                    PI=Owners[i].GetType().GetProperty(Property);
                    if (PI != null)
                    {
                        Values[i] = PI.GetValue(Owners[i], null);
                    }
                }
            }
            return Values;
        }

        /// <summary>
        /// Values must hold at least as many entries as Owners. Owners that are null or lack the
        /// property are skipped.
        /// </summary>
        private void SetValues(object[] Owners, string Property, object[] Values)
        {
            for (int i = 0; i < Owners.Length; i++)
            {
                if (Owners[i] != null)
                {
                    PropertyInfo PI = Owners[i].GetType().GetProperty(Property);
                    if (PI != null)
                    {
                        PI.SetValue(Owners[i], Values[i], null);
                    }
                }
            }
        }

        /// <summary>
        /// Every non-null owner must implement IUndoIndexedProperties, or the cast throws.
        /// </summary>
        private object[] GetIndexValues(object[] Owners, int Index, string Property)
        {
            object[] Values = new object[Owners.Length];
            for (int i = 0; i < Values.Length; i++)
            {
                if (Owners[i] != null)
                {
                    Values[i] = ((IUndoIndexedProperties)Owners[i]).GetProperty(Property, Index);
                }
            }
            return Values;
        }

        private void SetIndexValues(object[] Owners, int Index, string Property, object[] Values)
        {
            for (int i = 0; i < Owners.Length; i++)
            {
                ((IUndoIndexedProperties)Owners[i]).SetProperty(Property, Index, Values[i]);
            }
        }

        /// <summary>
        /// Applies the stored state and rewrites the item into its reverse, so running the same
        /// item twice undoes and then redoes it. Returns the item's Owner array after any swap.
        /// </summary>
        private object Run(UndoItem UI)
        {
            object[] O, O2, temp;
            int temp2;
            switch (UI.Type)
            {
                case UndoType.ChangeTwoProperties:
                    // Current values are read before writing so they can be stored as the state a
                    // later run restores.
                    O = GetValues(UI.Owner, UI.Property);
                    O2 = GetValues(UI.Owner, UI.Property2);
                    SetValues(UI.Owner, UI.Property, UI.OldValue);
                    SetValues(UI.Owner, UI.Property2, UI.OldValue2);
                    UI.OldValue = O;
                    UI.OldValue2 = O2;
                    break;
                case UndoType.ChangeProperty:
                    O = GetValues(UI.Owner, UI.Property);
                    SetValues(UI.Owner, UI.Property, UI.OldValue);
                    UI.OldValue = O;
                    break;
                case UndoType.ChangeIndexProperty:
                    O = GetIndexValues(UI.Owner, UI.OldIndex, UI.Property);
                    SetIndexValues(UI.Owner, UI.OldIndex, UI.Property, UI.OldValue);
                    UI.OldValue = O;
                    break;
                case UndoType.AddItem:
                    for (int i = 0; i < UI.Owner.Length; i++)
                    {
                        ((IUndoItemList)UI.Owner[i]).RemoveItem(UI.OldValue[i]);
                    }
                    // The type flips so that the next run of this item adds the item back.
                    UI.Type = UndoType.RemoveItem;
                    break;
                case UndoType.RemoveItem:
                    for (int i = 0; i < UI.Owner.Length; i++)
                    {
                        ((IUndoItemList)UI.Owner[i]).AddItem(UI.Index, UI.OldValue[i]);
                    }
                    // Flips back so that the next run removes the item again.
                    UI.Type = UndoType.AddItem;
                    break;
                case UndoType.MoveItem:
                    for (int i = 0; i < UI.Owner.Length; i++)
                    {
                        ((IUndoItemList)UI.Owner[i]).RemoveItem(UI.OldValue[i]);
                        ((IUndoItemList)UI.Owner[i]).AddItem(UI.OldIndex, UI.OldValue[i]);
                    }
                    // Example: a move from index 2 to 5 is put back at 2 here. After the swap,
                    // Index is 2 and OldIndex is 5, so redo moves the item to 5.
                    temp2 = UI.OldIndex;
                    UI.OldIndex = UI.Index;
                    UI.Index = temp2;
                    break;
                case UndoType.MoveFolderItem:
                    for (int i = 0; i < UI.Owner.Length; i++)
                    {
                        ((IUndoItemList)UI.Owner[i]).RemoveItem(UI.OldValue[i]);
                        ((IUndoItemList)UI.OldOwner[i]).AddItem(UI.OldIndex, UI.OldValue[i]);
                        if (UI.OldValue[i] is IUndoItemList)
                        {
                            ((IUndoItemList)UI.OldValue[i]).ParentItem = UI.OldOwner[i];
                        }
                    }
                    temp2 = UI.OldIndex;
                    UI.OldIndex = UI.Index;
                    UI.Index = temp2;
                    // The owners swap as well, so the returned Owner is the list the item now sits
                    // in.
                    temp = UI.OldOwner;
                    UI.OldOwner = UI.Owner;
                    UI.Owner = temp;
                    break;
                case UndoType.RenameItem:
                    // Passes the current name first and the name to restore second, then swaps the
                    // two so the next run renames in the other direction.
                    for (int i = 0; i < UI.Owner.Length; i++)
                    {
                        ((IUndoNamedItem)UI.Owner[i]).RenameItem((string)UI.OldValue2[i], (string)UI.OldValue[i]);
                    }
                    temp = UI.OldValue;
                    UI.OldValue = UI.OldValue2;
                    UI.OldValue2 = temp;
                    break;
                // Same exchange as the item rename, done through IUndoNamedFolder.
                case UndoType.RenameFolder:
                    for (int i = 0; i < UI.Owner.Length; i++)
                    {
                        ((IUndoNamedFolder)UI.Owner[i]).RenameFolder((string)UI.OldValue2[i], (string)UI.OldValue[i]);
                    }
                    temp = UI.OldValue;
                    UI.OldValue = UI.OldValue2;
                    UI.OldValue2 = temp;
                    break;
            }
            return UI.Owner;
        }
    }
}
