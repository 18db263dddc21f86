/*
 * Holds a read-only name and value pair for scripts, while Name gives the fixed type label
 * "XMLAttribute" instead of the attribute's own name.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;

namespace LordaNo.Scripting.CustomObjects
{
	class ScriptAttribute:IDeclaredName
	{
		string	MyName;
		string	MyValue;


		public ScriptAttribute()
		{
		}

		public ScriptAttribute(string NewName,string NewValue)
		{
			MyName=NewName;
			MyValue=NewValue;
		}


		[Declared(Foreign =true)]
		public String name
		{
			get{return MyName;}
		}

		[Declared(Foreign =true)]
		public String value
		{
			get{return MyValue;}
		}

		public String Name
		{	get{return "XMLAttribute";}
		}
	}
}
