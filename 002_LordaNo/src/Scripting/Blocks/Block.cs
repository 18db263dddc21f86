/*
 * A curly-brace scope in the script tree: besides the child elements kept by BlockBase, it owns a
 * table of the variables and functions declared in it. Most name lookups start here and climb the
 * ParentBlock chain to enclosing scopes, ending at the engine's undefined value. During parsing,
 * AddElement decides which nest receives the next token, and a closing brace hands control back up
 * through the parent's EndOfBlock.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

using HC = PeldeLia;

namespace LordaNo.Scripting.Blocks
{
	public sealed class Block : BlockBase
	{
		#region Members
		/// <summary>
		/// A single-line block has no closing brace of its own, so it ends as soon as its one child
		/// ends.
		/// </summary>
		private bool MySingleLine;

		/// <summary>
		/// Maps names to the ScriptObject values declared in this scope only.
		/// </summary>
		private Hashtable MyVariables = new Hashtable();
		#endregion

		#region Constructor
		public Block(Nest NewParent, bool NewSingleLine, Engine NewEngine, string HelpfulName, int NewLineNumber)
			: base(NewParent, NewEngine, HelpfulName, NewLineNumber)
		{
			MySingleLine = NewSingleLine;
		}

		public Block(Nest NewParent, Engine NewEngine, string HelpfulName, int NewLineNumber)
			: base(NewParent, NewEngine, HelpfulName, NewLineNumber)
		{
		}
		#endregion

		#region Methods
		public override void Dispose()
		{
			// Dispose of all the variables in this scope first
			IDictionaryEnumerator e = MyVariables.GetEnumerator();
			while (e.MoveNext())
			{
				if (e.Value is IDisposable)
				{
					((IDisposable)e.Value).Dispose();
				}
			}
			MyVariables.Clear();

			base.Dispose();
		}

		public override void FixBrackets()
		{
			// Run this through all the variables just in case there's a brackets that need sorting out
			IDictionaryEnumerator e = MyVariables.GetEnumerator();
			while (e.MoveNext())
			{
				if (e.Value is ObjectBase)
				{
					((ObjectBase)e.Value).FixBrackets();
				}
			}
			base.FixBrackets();
		}
		#endregion

		#region Properties

		public bool SingleLine
		{
			get
			{
				return MySingleLine;
			}
		}

		/// <summary>
		/// Called when a child ends: a single-line block returns its parent so it closes along with
		/// the child, while a braced block stays open until its own '}'.
		/// </summary>
		public override Nest EndOfBlock()
		{
			if (SingleLine)
			{
				return base.Parent;
			}
			return this;
		}

		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			switch (NewSE.ElementType)
			{
				case ElementTypes.Unknown:
				case ElementTypes.OpenBracket:
				case ElementTypes.Delete:
				case ElementTypes.Increment:
				case ElementTypes.Decrement:
					// These tokens begin an expression statement, so a new UnknownBlock is opened
					// and given the token itself as its first element.
					return AddBlock(new UnknownBlock(this, HelpfulName, NewSE.LineNumber)).AddElement(NewSE, ErrorText);
				case ElementTypes.CloseBlock:
					if (Parent == null)
					{
						ErrorText.Add((string)new HC.Languages.LangText("~ErrorUnexpected,}") + " (" + HC.Languages.Lang.Parse(NewSE.HelpfulName) + " : " + HC.Languages.Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") ");
						return this;
					}
					// Parsing resumes wherever the parent says it should, which can be further out
					// when the parent is itself single-line.
					return Parent.EndOfBlock();
				default:
					return base.AddElement(NewSE, ErrorText);
			}
		}

		public void AddVariable(string Name, ScriptObject NewVariable, int LineNumber)
		{
			if (!Evaluate.TestName(Name))
			{
				throw new ErrorException(new ErrorObject(new HC.Languages.LangText("~ErrorBadVariable," + Name), engine));
			}
			if (!Evaluate.TestReservedNames(Name))
			{
				throw new ErrorException(new ErrorObject(new HC.Languages.LangText("~ErrorReservedVariable," + Name), engine));
			}
			// Only this scope is checked, so a name from an enclosing block can be declared again
			// here and shadows it.
			if (MyVariables.ContainsKey(Name))
			{
				if (NewVariable is FunctionObject)
				{
					throw new ErrorException(new ErrorObject(new HC.Languages.LangText("~ErrorFunctionExists," + Name), engine));
				}
				throw new ErrorException(new ErrorObject(new HC.Languages.LangText("~ErrorVariableExists," + Name), engine));
			}
			MyVariables.Add(Name, NewVariable);
		}

		public HasVariableTypes HasVariableName(string NewName, bool Local)
		{
			HasVariableTypes R = HasVariableTypes.None;

			if (MyVariables.ContainsKey(NewName))
			{
				// First check to see if we already have it
				ScriptObject SO = (ScriptObject)MyVariables[NewName];
				if (SO is FunctionObject)
				{
					R = HasVariableTypes.Function;
				}
				else if (SO is PropertyObject)
				{
					R = HasVariableTypes.Property;
				}
				else if (SO is LinkPropertyObject)
				{
					R = HasVariableTypes.Property;
				}
				else
				{
					R = HasVariableTypes.Variable;
				}
			}
			// If the name is not found here and Local is false, the enclosing scopes are searched,
			// and the nearest match decides the kind.
			if (ParentBlock != null && R == HasVariableTypes.None && !Local)
			{
				R = ParentBlock.HasVariableName(NewName, Local);
			}
			return R;
		}

		public Hashtable GetVariables()
		{
			// A shallow copy: callers can change the table without touching this scope, but the
			// objects in it are shared.
			Hashtable NewVariables = new Hashtable();
			IDictionaryEnumerator e = MyVariables.GetEnumerator();
			while (e.MoveNext())
			{
				NewVariables.Add(e.Key, e.Value);
			}
			return NewVariables;
		}

		public ScriptObject GetFunction(string VariableName)
		{
			if (MyVariables.ContainsKey(VariableName))
			{
				return (ScriptObject)MyVariables[VariableName];
			}
			// Unlike GetVariable, this walks every enclosing block before falling back to
			// undefined.
			if (ParentBlock != null)
			{
				return ParentBlock.GetFunction(VariableName);
			}
			return engine.@global.undefined;
		}

		public ScriptObject GetVariable(string VariableName)
		{
			if (MyVariables.ContainsKey(VariableName))
			{
				return (ScriptObject)MyVariables[VariableName];
			}
			// Only this scope is searched here.
			return engine.@global.undefined;
		}

		public override string ToString()
		{
			return ToString(0);
		}

		public override string ToString(int Indent)
		{
			string Tabs = null;
			for (int i = 0; i < Indent; i++)
			{
				Tabs += "\t";
			}
			string B = base.ToString(Indent);
			IDictionaryEnumerator e = MyVariables.GetEnumerator();
			while (e.MoveNext())
			{
				// Script-defined functions are indented to the block's depth; built-ins and other
				// values are written as they are.
				if (e.Value is FunctionObject && !((FunctionObject)e.Value).InBuilt)
				{
					B += Tabs + e.Value.ToString() + "\r\n";
				}
				else
				{
					B += e.Value + "\r\n";
				}
			}
			return B;
		}
		#endregion
	}
}
