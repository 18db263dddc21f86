/*
 * Declares the interfaces undoable edits work through: getting and setting indexed properties,
 * adding and removing list items with a parent, and renaming folders and items. UndoType names
 * each kind of change.
 */
using System;
using PeldeLia;

namespace LordaNo
{
	public interface IUndoIndexedProperties
	{
		void SetProperty(string Property, int Index, object NewItem);
		object GetProperty(string Property, int Index);
	}

	public interface IUndoItemList
	{
		void AddItem(int Index, object NewItem);
		void RemoveItem(object NewItem);
		object ParentItem {get; set;}
	}
	
	public interface IUndoNamedFolder
	{
		/// <summary>
		/// Both rename methods return a bool rather than void.
		/// </summary>
		bool RenameFolder(string OldName, string NewName);
	}
	
	public interface IUndoNamedItem
	{
		bool RenameItem(string OldName, string NewName);
	}
	
	public enum UndoType
	{
		ChangeProperty,
		ChangeTwoProperties,
		ChangeIndexProperty,
		AddItem,
		RemoveItem,
		MoveItem,
		RenameItem,
		RenameFolder,
		MoveFolderItem
	}
}
