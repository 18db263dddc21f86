/*
 * Records undo steps, wraps named objects, and routes per-name undo, redo and saved flags through
 * GlobalChange, keeping one ChangeManager per scene holder. Flags are stored under the name plus a
 * fixed suffix.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using LordaNo.Animation;

namespace LordaNo
{
	internal class UndoItem
	{
		public UndoType Type;
		public object[] Owner;
		public object[] OldValue;
		public object[] OldValue2;
		public object[] OldOwner;
		public string Property;
		public string Property2;
		public int Index;
		public int OldIndex;
	}
	
	public class UndoNameObject: IDisposable
	{
		public string Name;
		public object Object;
		
		public UndoNameObject(string NewName, object NewObject)
		{
			Name = NewName;
			Object = NewObject;
		}
		
		public void Dispose()
		{
			// Only a wrapped object that implements IDisposable is disposed; a null or other
			// object is left untouched.
			if (Object != null && Object is System.IDisposable)
			{
				(Object as System.IDisposable).Dispose();
			}
		}
	}
	
	public class LocalChange
	{
		public static UndoHistory Undo = new UndoHistory(null);
		private static bool MyLastSaved = false;
		private static Dictionary<ISceneHolder, ChangeManager> MyChanges = new Dictionary<ISceneHolder, ChangeManager>();
		
		public static bool GetCanUndo(string Name)
		{
			// A name such as "Scene" reads the key "SceneCanUndo"; a missing value counts as
			// false.
			if (GlobalChange.Get(Name + "CanUndo") == null) { return false; }
			return (bool)GlobalChange.Get(Name + "CanUndo");
		}
		
		public static void SetCanUndo(string Name, bool NewValue)
		{
			GlobalChange.Set(Name + "CanUndo", NewValue);
		}
		
		public static bool GetCanRedo(string Name)
		{
			if (GlobalChange.Get(Name + "CanRedo") == null) { return false; }
			return (bool)GlobalChange.Get(Name + "CanRedo");
		}
		
		public static void SetCanRedo(string Name, bool NewValue)
		{
			GlobalChange.Set(Name + "CanRedo", NewValue);
		}
		
		public static bool Saved
		{
			get
			{
				if (GlobalChange.Get("Saved") == null) { return false; }
				return (bool)GlobalChange.Get("Saved");
			}
			set
			{
				// The check is against MyLastSaved, not the stored value, and MyLastSaved starts
				// false, so setting false before any true sends nothing.
				if (MyLastSaved != value)
				{
					MyLastSaved = value;
					GlobalChange.Set("Saved", value);
				}
			}
		}
		
		public static ChangeManager Get(ISceneHolder Item)
		{
			// Each holder gets one manager, created on first request with its ChangeName and
			// reused after that.
			if (!MyChanges.ContainsKey(Item))
			{
				MyChanges.Add(Item, new ChangeManager(Item.ChangeName));
			}
			return MyChanges[Item];
		}
	} // LocalChange
	
} // LordaNo
