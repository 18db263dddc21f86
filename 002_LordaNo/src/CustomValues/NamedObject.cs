using System;

namespace LordaNo.CustomValues
{
	/// <summary>
	/// Holds a reference to an object, along with a name that references this specific instantiation of that object
	/// </summary>
	public class NamedObject
	{
		public string Name;
		public object Object;
		/// <summary>
		/// Spare is set neither by the constructor nor by ToString.
		/// </summary>
		public object Spare;

		public NamedObject(string NewName, object NewObject)
		{
			Name = NewName;
			Object = NewObject;
		}

		public override string ToString()
		{
			if (Object == null)
				return "[NamedObject " + Name + ",Empty]";
			return "[NamedObject " + Name + "," + Object.GetType().Name + "]";
		}
	}
}
