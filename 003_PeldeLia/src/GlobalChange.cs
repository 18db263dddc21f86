using System;
using System.Collections.Generic;

namespace PeldeLia
{
	///<summary>Manages global changes made to documents.</summary>
	public class GlobalChange
	{
		/// <summary>
		/// A shared store for the whole app; nothing here locks it, so callers should use it from
		/// one thread.
		/// </summary>
		static Dictionary<string, object> MyItems=new Dictionary<string, object>();

		///<summary>An event that happens whenever a global change is made.</summary>
		public static event VObjectString OnValueChanged;

		///<summary>An event that happens whenever a global change is made.</summary>
		public static event VObjectString OnThreadValueChanged;

		///<summary>An event that happens whenever a global change is made.</summary>
		public static event VString OnItemChanged;

		///<summary>Notifies that some dynamic value has changed.</summary>
		public static void ChangeValue(object NewObject, string Value)
		{
			if (OnValueChanged!=null)
			{
				OnValueChanged(NewObject, Value);
			}
		}
		///<summary>Notifies that some dynamic item has changed.</summary>
		public static void ChangeItem(string Value)
		{
			if (OnItemChanged!=null)
			{
				OnItemChanged(Value);
			}
		}

		///<summary>Notifies that some dynamic value has changed on a thread.</summary>
		public static void ChangeThreadValue(object NewObject, string Value)
		{
			if (OnThreadValueChanged!=null)
			{
				OnThreadValueChanged(NewObject, Value);
			}
		}
		
		
		///<summary>Gets a dynamic value from memory.</summary>
		public static object Get(string Name)
		{
			if (MyItems.ContainsKey(Name))
			{
				return MyItems[Name];
			}
			else
			{
				return null;
			}
		}
		///<summary>Sets a dynamic value in memory.</summary>
		public static void Set(string Name, object NewItem)
		{
			// Setting null removes the key and notifies only if the key was present.
			if (NewItem==null)
			{
				if (MyItems.ContainsKey(Name))
				{
					MyItems.Remove(Name);
					if (OnItemChanged!=null)
					{
						OnItemChanged(Name);
					}
				}
			}
			else
			{
				if (MyItems.ContainsKey(Name))
				{
					// Storing a value that is Equals to the current one raises no event.
					if (MyItems[Name].Equals(NewItem)==false)
					{
						MyItems[Name]=NewItem;
						if (OnItemChanged!=null)
						{
							OnItemChanged(Name);
						}
					}
				}
				else
				{
					MyItems.Add(Name, NewItem);
					if (OnItemChanged!=null)
					{
						OnItemChanged(Name);
					}
				}
			}
		}
	}
}
