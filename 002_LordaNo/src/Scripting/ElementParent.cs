/*
 * Records where a script value is stored so that it can later be removed or reassigned. With no
 * parent it is a variable named in the RunBlock's scope, otherwise a named member of a
 * ScriptObject or an index into an array object. Remove and Set branch on the same fields in the
 * same order.
 */
using LordaNo.Scripting.Objects;
using PeldeLia;
namespace LordaNo.Scripting
{
	public struct ElementParent
	{
		bool IsArray;
		ScriptObject Parent;
		int Index;
		string Name;
		public ElementParent(ScriptObject NewParent,string NewName)
		{
			Parent=NewParent;
			Name=NewName;
			IsArray=false;
			Index=-1;
		}
		public ElementParent(ScriptObject NewParent,int NewIndex)
		{
			Parent=NewParent;
			Index=NewIndex;
			IsArray=true;
			Name=null;
		}
		public bool Remove(RunBlock RB)
		{
			// A null or empty name with no parent matches no case, so Remove returns false.
			if(Parent==null&&Name!=null&&Name.Length!=0)
			{
				Tools.WriteLine("Remove "+Name);
				return RB.remove(Name);
			}
			else if(Parent!=null)
			{
				Tools.WriteLine("Remove "+Name+" from "+Parent.className);
				// An array element is not taken out but set to the engine's undefined value, and
				// true is returned.
				if(IsArray)
				{
					((ArrayObject)Parent).SetValue(Index,RB.engine.global.undefined);
					return true;
				}
				else
				{
					return Parent.remove(Name);
				}
			}
			return false;
		}
		public void Set(ScriptObject Val,RunBlock RB)
		{
			// A null or empty name with no parent matches no case, so Set does nothing.
			if(Parent==null&&Name!=null&&Name.Length!=0)
			{
				ScriptObject Possible=RB[Name];
				if(Possible is LinkPropertyObject)
				{
					((LinkPropertyObject)Possible).setPropertyValue(Val);
				}
				else
				{
					RB[Name]=Val;
				}
			}
			else if(Parent!=null)
			{
				if(!Parent.native)
				{
					if(IsArray)
					{
						Parent.SetValue(Index,Val);
					}
					else
					{
						Parent.setSubValue(Name,RB,Val);
					}
				}
				else
				{
					if(IsArray)
					{
						Parent.SetValue(Index,Val);
					}
					else if(Val.className!="Function"&&Parent.getSubValue(Name,RB)!=RB.engine.global.undefined&&Parent.getSubValue(Name,RB).className==Val.className)
					{
						// A native parent keeps its existing member when the new value has the
						// same class, and only the value is copied into it. Functions, and members
						// that are still undefined, are replaced instead.
						Parent.getSubValue(Name,RB).SetValue(Val.GetValue());
					}
					else
					{
						Parent.setSubValue(Name,RB,Val);
					}
				}
			}
		}
		public override string ToString()
		{
			string t=null;
			if(Parent!=null)
			{
				t+=Parent.className+string.Empty;
			}
			if(IsArray)
			{
				t+="["+Index.ToString()+"]";
			}
			else
			{
				if(Name==null||Name.Length==0)
				{
					t+="null";
				}
				else
				{
					t+="."+Name;
				}
			}
			return t;
		}
	}
}
