/*
 * Base node of the script parse tree: holds an ordered list of elements, each either a raw
 * ScriptElement token or a nested Nest. The parser feeds tokens one at a time through AddElement,
 * which either stores the token or opens a child block and returns the nest that should get the
 * next token, so the return value acts as the parser's cursor. After parsing, FixBrackets regroups
 * each block's flat token list by operator precedence. Each node tracks its Parent and caches the
 * nearest enclosing Block as ParentBlock for variable lookup, and Dispose passes down to
 * disposable children.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LordaNo.Scripting.Objects;

using HC = PeldeLia;

namespace LordaNo.Scripting.Blocks
{
	// Code in a '{}' is a block, it creates a new variable space for scripting
	// Blocks are also used for other things.
	public class BlockBase : Nest, IDisposable
	{
		/// <summary>
		/// Tokens and nested nests in source order; FixBrackets may replace the list with one of
		/// groups and operators.
		/// </summary>
		private ArrayList Elements;
		private Nest MyParent;
		private Block MyParentBlock;
		private int MyPosition;
		private string MyLabel;
		/// <summary>
		/// The most recently added child nest, which AddBlock checks for a pending label.
		/// </summary>
		private Nest LastBlock;

		private string MyHelpfulName;
		private Engine MyEngine;
		private int MyLineNumber;

		public BlockBase(Nest NewParent, Engine NewEngine, string NewHelpfulName, int NewLineNumber)
		{
			LineNumber = NewLineNumber;
			MyEngine = NewEngine;
			MyHelpfulName = NewHelpfulName;
			Elements = new ArrayList();
			MyParent = NewParent;
			// The walk starts at the parent, so even a Block gets the enclosing Block, not itself,
			// as its ParentBlock; null at the root.
			Nest n = this;
			do
			{
				n = n.Parent;
			} while (n != null && !(n is Block));
			MyParentBlock = (Block)n;
		}

		#region Properties
		public string HelpfulName
		{
			get
			{
				return MyHelpfulName;
			}
		}

		public int LineNumber
		{
			get
			{
				return MyLineNumber;
			}
			set
			{
				MyLineNumber = value;
			}
		}

		public int Position
		{
			get
			{
				return MyPosition;
			}
			set
			{
				MyPosition = value;
			}
		}

		public virtual bool CanEnd
		{
			get
			{
				return false;
			}
		}

		public string Label
		{
			get
			{
				return MyLabel;
			}
			set
			{
				MyLabel = value;
			}
		}

		public int Count
		{
			get
			{
				return Elements.Count;
			}
		}
		#endregion

		#region Methods
		public virtual Nest EndOfBlock()
		{
			return this;
		}

		public object Element(int Index)
		{
			return Elements[Index];
		}

		/// <summary>
		/// Level 0 means logical and bitwise operators, level 1 relational ones, and level 2 plus
		/// and minus.
		/// </summary>
		private static bool IsCompare(ElementTypes ET, int Level)
		{
			if (Level == 2)
			{
				return (ET == ElementTypes.Plus || ET == ElementTypes.Minus);
			}
			if (Level == 1)
			{
				return (ET == ElementTypes.CompareEquals || ET == ElementTypes.CompareLessThan || ET == ElementTypes.CompareLessThanEquals || ET == ElementTypes.CompareMoreThan || ET == ElementTypes.CompareMoreThanEquals || ET == ElementTypes.CompareNotEquals);
			}
			return (ET == ElementTypes.CompareLogicalAnd || ET == ElementTypes.CompareLogicalOr || ET == ElementTypes.CompareBitwiseAnd || ET == ElementTypes.CompareBitwiseOr);
		}

		/// <summary>
		/// A binary + or - follows an operand: a name, value, bracket, block or postfix ++/--. At
		/// the start of the group or after any other operator it is unary and splits nothing.
		/// </summary>
		private bool IsSplit(int Index, int Level)
		{
			if (!(Elements[Index] is ScriptElement) || !IsCompare(((ScriptElement)Elements[Index]).ElementType, Level))
			{
				return false;
			}
			// Relational and logical operators are always binary, so any such token splits; only
			// plus and minus need the check on the token before them.
			if (Level < 2)
			{
				return true;
			}
			if (Index == 0)
			{
				return false;
			}
			// A nested nest such as a bracket group counts as an operand, so an operator after it
			// is binary.
			if (!(Elements[Index - 1] is ScriptElement))
			{
				return true;
			}
			ScriptElement Before = (ScriptElement)Elements[Index - 1];
			return Before.ElementType == ElementTypes.Unknown || Before.ElementType == ElementTypes.Number || Before.ElementType == ElementTypes.String || Before.ElementType == ElementTypes.Boolean || Before.ElementType == ElementTypes.Undefined || Before.ElementType == ElementTypes.Increment || Before.ElementType == ElementTypes.Decrement;
		}

		/// <summary>
		/// The elements are split into child blocks by operator level: first on the logical and
		/// bitwise operators (&amp;&amp;, ||, &amp;, |), then each group on the relational ones, then
		/// each of those on binary + and -. So each level binds tighter than the one before, and
		/// * / % and the rest stay together in the innermost groups, which are evaluated left to
		/// right.
		/// </summary>
		public virtual void FixBrackets()
		{
			FixBrackets(0);
		}

		/// <summary>
		/// Example: [a, +, b, &lt;, c] has no logical operator at level 0, so it goes to level 1,
		/// which forms [[a,+,b], &lt;, [c]]; level 2 then splits the first group into [[a], +,
		/// [b]]. A list made only of operators has no operands and is not regrouped.
		/// </summary>
		private void FixBrackets(int Level)
		{
			object O;
			ScriptElement SE;
			bool HasCompare = false;
			bool HasNonCompare = false;
			// Children are fixed once, before the first level is regrouped.
			for (int i = 0; i < Elements.Count; i++)
			{
				O = Elements[i];
				if (O is ScriptElement)
				{
					SE = (ScriptElement)O;
					if (IsSplit(i, Level))
					{
						HasCompare = true;
					}
					else
					{
						HasNonCompare = true;
					}
				}
				else if (O is Nest && Level == 0)
				{
					((Nest)O).FixBrackets();
				}
			}
			// The list is regrouped only when operators and operands are mixed at this level;
			// otherwise the next level is tried on the same list.
			if (HasCompare)
			{
				if (HasNonCompare)
				{
					ArrayList NewArrayList = new ArrayList();
					// The list alternates group, operator, group, starting with a group, which may
					// be empty if an operator comes first.
					BlockBase TBB = new BlockBase(this, engine, HelpfulName, LineNumber);
					NewArrayList.Add(TBB);
					LastBlock = TBB;
					for (int j = 0; j < Elements.Count; j++)
					{
						O = Elements[j];
						if (O is ScriptElement)
						{
							SE = (ScriptElement)O;
							if (IsSplit(j, Level))
							{
								NewArrayList.Add(SE);
								TBB = new BlockBase(this, engine, HelpfulName, LineNumber);
								NewArrayList.Add(TBB);
								LastBlock = TBB;
							}
							else
							{
								TBB.Add(SE);
							}
						}
						else
						{
							((Nest)O).Parent = TBB;
							TBB.Add(O);
						}
					}
					Elements = NewArrayList;
					// Each new group, at the even places, is split on the next levels.
					for (int k = 0; k < Elements.Count && Level < 2; k += 2)
					{
						((BlockBase)Elements[k]).FixBrackets(Level + 1);
					}
					// The new groups have already handled the deeper levels, so this list is done.
					return;
				}
			}
			if (Level < 2)
			{
				FixBrackets(Level + 1);
			}
		}
		public Engine engine
		{
			get
			{
				return MyEngine;
			}
		}
		public Nest Parent
		{
			get
			{
				return MyParent;
			}
			set
			{
				// ParentBlock is refreshed only when the parent really changes, using the same
				// walk as the constructor.
				if (MyParent != value)
				{
					MyParent = value;
					Nest n = this;
					do
					{
						n = n.Parent;
					} while (n != null && !(n is Block));
					MyParentBlock = (Block)n;
				}
			}
		}

		public Block ParentBlock
		{
			get
			{
				return MyParentBlock;
			}
		}

		public void Remove(int Index)
		{
			// An index out of range is ignored and nothing is removed.
			if (Index >= 0 && Index < Elements.Count)
			{
				Elements.RemoveAt(Index);
			}
		}

		public virtual Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			switch (NewSE.ElementType)
			{
				case ElementTypes.Switch:
					return AddBlock(new SwitchBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.Case:
					return AddBlock(new CaseBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.DefaultCase:
					return AddBlock(new DefaultBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.LineFeed:
					return this;
				case ElementTypes.Variable:
					return AddBlock(new VariableDeclaration(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.Function:
					// The declaration becomes the cursor but is not put in this block's element
					// list here.
					return new FunctionDeclaration(this, NewSE.HelpfulName, NewSE.LineNumber);
				case ElementTypes.New:
					return AddBlock(new NewDeclaration(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.Return:
					return AddBlock(new ReturnBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.Continue:
					return AddBlock(new ContinueBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.Break:
					// Walks outward for an enclosing while, do, switch or for; without one an
					// error is logged, but the BreakBlock is still added so parsing can go on.
					Nest n = this;
					bool HasLoop = false;
					while (n != null)
					{
						if (n is WhileBlock || n is DoBlock || n is SwitchBlock || n is ForBlock)
						{
							HasLoop = true;
							break;
						}
						n = n.Parent;
					}
					if (!HasLoop)
					{
						ErrorText.Add((string)new HC.Languages.LangText("~ErrorBreakNotInLoop") + " (" + HC.Languages.Lang.Parse(NewSE.HelpfulName) + " : " + HC.Languages.Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") ");
					}
					return AddBlock(new BreakBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.Throw:
					return AddBlock(new ThrowBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.If:
					return AddBlock(new IfElseBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.While:
					return AddBlock(new WhileBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.Do:
					return AddBlock(new DoBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.With:
					return AddBlock(new WithBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.For:
					return AddBlock(new ForBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.Try:
					return AddBlock(new TryCatchBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.OpenBlock:
					return AddBlock(new Block(this, engine, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.OpenBracket:
					return AddBlock(new BracketBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.OpenArray:
					return AddBlock(new ArrayBlock(this, NewSE.HelpfulName, NewSE.LineNumber));

				case ElementTypes.CloseArray:
					if (Parent == null)
					{
						ErrorText.Add((string)new HC.Languages.LangText("~ErrorUnexpected,]") + " (" + HC.Languages.Lang.Parse(NewSE.HelpfulName) + " : " + HC.Languages.Lang.Get("LineNumber") + " " + LineNumber + ") ");
						return this;
					}
					// Closing an array asks the parent where parsing continues, so the array block
					// ends.
					return Parent.EndOfBlock();

				case ElementTypes.CloseBlock:
					// A '}' or ')' reaching this base version has no matching opener at this
					// level, so an error is logged and the cursor stays put.
					ErrorText.Add((string)new HC.Languages.LangText("~ErrorUnexpected,}") + " (" + HC.Languages.Lang.Parse(NewSE.HelpfulName) + " : " + HC.Languages.Lang.Get("LineNumber") + " " + LineNumber + ") ");
					return this;

				case ElementTypes.CloseBracket:
					ErrorText.Add((string)new HC.Languages.LangText("~ErrorUnexpected,)") + " (" + HC.Languages.Lang.Parse(NewSE.HelpfulName) + " : " + HC.Languages.Lang.Get("LineNumber") + " " + LineNumber + ") ");
					return this;

				case ElementTypes.Conditional:
				case ElementTypes.Else:
					Elements.Add(NewSE);
					return this;
				case ElementTypes.CompareEquals:
				case ElementTypes.CompareLessThan:
				case ElementTypes.CompareLessThanEquals:
				case ElementTypes.CompareMoreThan:
				case ElementTypes.CompareMoreThanEquals:
				case ElementTypes.CompareNotEquals:
					// The operator stays in this block and its right operand goes in a new child,
					// which then becomes the cursor.
					Elements.Add(NewSE);
					return AddBlock(new EBracketBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				case ElementTypes.CompareBitwiseAnd:
				case ElementTypes.CompareBitwiseOr:
				case ElementTypes.CompareLogicalAnd:
				case ElementTypes.CompareLogicalOr:
					Elements.Add(NewSE);
					return AddBlock(new BoolBracketBlock(this, NewSE.HelpfulName, NewSE.LineNumber));
				default:
					Elements.Add(NewSE);
					return this;
			}
		}

		public virtual Nest AddBlock(Nest NewNest)
		{
			// A label UnknownBlock that comes just before a block moves its label onto that block;
			// the label element is assumed to be the last one in the list.
			if (LastBlock is UnknownBlock && ((UnknownBlock)LastBlock).UnknownType == UnknownBlockTypes.Label)
			{
				NewNest.Label = ((UnknownBlock)LastBlock).Label;

				// Remove the last object, which is the label; it's now in the 'Label'
				Elements.RemoveAt(Elements.Count - 1);
			}
			Elements.Add(NewNest);
			LastBlock = NewNest;
			return NewNest;
		}

		/// <summary>
		/// Used when regrouping; unlike AddBlock it applies no label.
		/// </summary>
		public virtual void Add(object NewValue)
		{
			Elements.Add(NewValue);
			if (NewValue is Nest)
			{
				LastBlock = (Nest)NewValue;
			}
		}
		#endregion

		#region IDisposable Members
		public virtual void Dispose()
		{
			for (int i = 0; i < Elements.Count; i++)
			{
				if (Elements[i] is IDisposable)
				{
					((IDisposable)Elements[i]).Dispose();
				}
			}
			Elements.Clear();
		}
		#endregion

		#region Overridden methods
		public override string ToString()
		{
			return ToString(0);
		}

		public virtual string ToString(int Indent)
		{
			string R = null;
			string Tabs = null;
			for (int i = 0; i < Indent; i++)
			{
				Tabs += "\t";
			}
			for (int i = 0; i < Elements.Count; i++)
			{
				if (Elements[i] is BlockBase)
				{
					R += ((BlockBase)Elements[i]).ToString(Indent + 1);
					// In a for header each child statement is followed by ';', giving the three
					// clauses.
					if (Parent is BracketBlock && Parent.Parent is ForBlock)
					{
						R += ";";
					}
				}
				else
				{
					R += Elements[i].ToString();
				}
			}
			return R;
		}
		#endregion
	}

}
