/*
 * Gathers an XML node's attributes for scripts in two parallel stores: a list in node order for
 * item and a dictionary by name for lookups.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;

namespace LordaNo.Scripting.CustomObjects
{
	class ScriptAttributes:IDeclaredName
	{
		private List<ScriptAttribute> MyValues=new List<ScriptAttribute>();
		private Dictionary<string,ScriptAttribute> MyDValues=new Dictionary<string, ScriptAttribute>();


		public ScriptAttributes()
		{
		}


		public ScriptAttributes(XmlNode N)
		{
			List<XmlAttribute> Attributes=N.GetAttributes();
			foreach(XmlAttribute Attribute in Attributes)
			{
				ScriptAttribute SA=new ScriptAttribute(Attribute.Name,Attribute.Value);
				// Dictionary.Add throws on a repeated name, and this happens before the list is
				// updated.
				MyDValues.Add(Attribute.Name, SA);
				MyValues.Add(SA);
			}
		}


		[Declared(Foreign=true)]
		public int length
		{
			get{return MyDValues.Count;}
		}

		public bool Contains(string Name)
		{
			return MyDValues.ContainsKey(Name);
		}

		public ScriptAttribute this[string Name]
		{
			// Unlike getNamedItem, this indexer throws for an unknown name instead of returning
			// null.
			get{return MyDValues[Name];}
		}

		[Declared(Foreign =true)]
		public ScriptAttribute getNamedItem(string Name)
		{
			if(MyDValues.ContainsKey(Name))
			{
				return MyDValues[Name];
			}
			return null;
		}

		[Declared(Foreign =true)]
		public ScriptAttribute item(int Index)
		{
			// With three attributes, item(3) and item(-1) both return null.
			if((Index>=0)&&(Index<MyValues.Count))
			{
				return MyValues[Index];
			}
			return null;
		}

		public String Name
		{	get{return "Attr";}
		}
	}
}
