/*
 * Represents one running scope: runtime variables in a hashtable, the parsed Block being run, and
 * a link to the enclosing RunBlock. Name lookup checks runtime values up the parent chain first
 * and then this block's parse-time definitions. Assignment walks outward to the first scope that
 * already knows the name. A flow value set on a scope is copied up to every ancestor, and a with
 * object is passed down to child scopes.
 */
using System;
using System.Collections;
using PeldeLia;

using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting
{
	public sealed class RunBlock : IDisposable
	{
		/// <summary>
		/// Values created while running; they take precedence over the BlockDef's parse-time
		/// variables of the same name.
		/// </summary>
		private Hashtable Variables;
		private ScriptObject MyWith;
		public ProgramFlow MyFlow = default(ProgramFlow);
		public Block BlockDef;
		public RunBlock Parent;
		/// <summary>
		/// BlockDef and Parent are recorded only when B is given; with a null B the scope has no
		/// parent link.
		/// </summary>
		public RunBlock(Block B, RunBlock NewParent)
		{
			if (B != null)
			{
				Variables = new Hashtable();
				BlockDef = B;
				Parent = NewParent;
			}
			else
				Variables = new Hashtable();

			// Inherit "with" statement of parent blocks
			if (NewParent != null)
			{
				// A child created this way sees the nearest enclosing with object.
				if (NewParent.With != null)
					this.MyWith = NewParent.With;
			}
		}

		public RunBlock(Block B, RunBlock NewParent, ScriptObject NewWith)
		{
			if (B != null)
			{
				Variables = new Hashtable();
				BlockDef = B;
				Parent = NewParent;
			}
			else
				Variables = new Hashtable();
			// The given with object replaces any inherited one, even when it is null.
			MyWith = NewWith;
		}

		public Engine engine { get { return BlockDef.engine; } }

        public bool remove(string Name)
        {
            if (Variables.ContainsKey(Name))
            {
                Variables.Remove(Name);
                return true;
            }
            return false;
        }

		public ProgramFlow Flow
		{
			get { return MyFlow; }
			set 
			{ 
				MyFlow = value; 
				// The value is copied to every ancestor up to the root, so enclosing scopes see
				// the same flow.
				if (Parent != null)
					Parent.Flow = value;
			}
		}


		public ScriptObject With { get { return MyWith; } }
		public int VariableCount { get { return Variables.Count; } }
		public HasVariableTypes HasVariableName(string VariableName, bool Local)
		{
			HasVariableTypes Result = this.HasRunVariableName(VariableName, Local);
			// Runtime values anywhere up the chain win; only when no scope holds the name is this
			// block's own definition consulted, with the same Local flag.
			if (Result == HasVariableTypes.None)
				Result = BlockDef.HasVariableName(VariableName, Local);
			return Result;
		}
		public HasVariableTypes HasRunVariableName(string VariableName, bool Local)
		{
			if (VariableName == null)
				throw new ErrorException(new ErrorObject(new PeldeLia.Languages.LangText("~ErrorVariableNameNotFound"), engine));
			if (Variables.ContainsKey(VariableName))
			{
				ScriptObject AVariable = (ScriptObject)Variables[VariableName];
				// A stored null counts as a plain variable; otherwise the className decides:
				// Function gives RunFunction, Property gives Property, and anything else gives
				// Variable.
				if (AVariable == null)
					return HasVariableTypes.Variable;
				switch(AVariable.className)
				{
					case "Function":
						return HasVariableTypes.RunFunction;
					case "Property":
						return HasVariableTypes.Property;
					default:
						return HasVariableTypes.Variable;
				}
			}
			else
			{
				// Next level
				if (Parent != null && Local == false)
					return Parent.HasRunVariableName(VariableName, false);
			}
			return HasVariableTypes.None;
		}
		public ScriptObject this[string VariableName]
		{
			get 
			{
				HasVariableTypes AType = this.HasVariableName(VariableName, false);
				switch(AType)
				{
					case HasVariableTypes.Variable:
						// Variable set here
						if (Variables.ContainsKey(VariableName))
							return (ScriptObject)Variables[VariableName];
						// Variable set at parse time
						else if (BlockDef.GetVariables().ContainsKey(VariableName))
							return (ScriptObject)BlockDef.GetVariables()[VariableName];
						else if (Parent != null)
							return Parent[VariableName];
						break;
					case HasVariableTypes.Function:
						return BlockDef.GetFunction(VariableName);
					case HasVariableTypes.RunFunction:
						if (Variables.ContainsKey(VariableName))
							return (ScriptObject)Variables[VariableName];
						if (Parent != null)
							return Parent[VariableName];
						break;
					case HasVariableTypes.Property:
						if (Variables.ContainsKey(VariableName))
							return (ScriptObject)Variables[VariableName];
						if (Parent != null && Parent.HasRunVariableName(VariableName, false) == HasVariableTypes.Property)
							return Parent[VariableName];
						return BlockDef.GetFunction(VariableName);
				    case HasVariableTypes.None:
				        Tools.WriteLine("Search failed to find variable '" + VariableName + "'.");
                        throw new ErrorException(new ErrorObject(new PeldeLia.Languages.LangText("~ErrorVariableNotFound," + VariableName + "."), engine));
				}
				// This is reached when the name was classed as a variable or run function but no
				// table holds a value for it; undefined is stored in this scope so later reads
				// find it directly.
				ScriptObject undefined = engine.global.undefined;
				Variables.Add(VariableName, undefined);
				return undefined;
			}
			set 
			{				
				RunBlock Holder = this;
				while (Holder != null)
				{
					// Each holder checks both its runtime values and its block definition, but not
					// its parents.
					if (Holder.HasVariableName(VariableName, true) == HasVariableTypes.None)
						Holder = Holder.Parent;
					else
						break;
				}

				// set in base
				if (Holder == null)
				{
					// No scope in the chain knows the name, so it is created in this scope.
					Variables.Add(VariableName, value);
				}
				else
				{
					Holder.Set(VariableName, value);
				}
			}
		}

		public void Set(string VariableName, ScriptObject Value)
		{
			// Removing first lets Add act as an overwrite, since Hashtable.Add throws on an
			// existing key.
			if (Variables.ContainsKey(VariableName))
				Variables.Remove(VariableName);
			Variables.Add(VariableName, Value);
		}

		public void Dispose()
		{
			// Only this scope's runtime values are cleared; parents and the block definition are
			// left as they are.
			Variables.Clear();
		}
	}
}
