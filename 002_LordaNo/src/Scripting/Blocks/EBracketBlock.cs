/*
 * Holds a bracketed sub-expression that gives way at comparison and logical operators. Those
 * operator tokens go to the parent instead of this block, so the operator joins the enclosing
 * expression, and EndOfBlock is also passed up. BracketBlock skips over these blocks when it
 * checks whether a separator is at its own level.
 */
using System.Collections.Generic;

namespace LordaNo.Scripting.Blocks
{
	public sealed class EBracketBlock : BlockBase
	{
		public EBracketBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{ }

		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			switch (NewSE.ElementType)
			{
				// Each comparison or logical operator is passed to the parent, and the parent's
				// result is returned as the next nest.
				case ElementTypes.CompareEquals:
					return Parent.AddElement(NewSE, ErrorText);
				case ElementTypes.CompareLessThan:
					return Parent.AddElement(NewSE, ErrorText);
				case ElementTypes.CompareLessThanEquals:
					return Parent.AddElement(NewSE, ErrorText);
				case ElementTypes.CompareMoreThan:
					return Parent.AddElement(NewSE, ErrorText);
				case ElementTypes.CompareMoreThanEquals:
					return Parent.AddElement(NewSE, ErrorText);
				case ElementTypes.CompareNotEquals:
					return Parent.AddElement(NewSE, ErrorText);
				case ElementTypes.CompareBitwiseAnd:
					return Parent.AddElement(NewSE, ErrorText);
				case ElementTypes.CompareLogicalAnd:
					return Parent.AddElement(NewSE, ErrorText);
				case ElementTypes.CompareLogicalOr:
					return Parent.AddElement(NewSE, ErrorText);
				case ElementTypes.CompareBitwiseOr:
					return Parent.AddElement(NewSE, ErrorText);
				default:
                    {
                        Nest RetVal = base.AddElement(NewSE, ErrorText);
                        return RetVal;
                    }
			}
		}

		public override Nest EndOfBlock()
		{
			return Parent.EndOfBlock();
		}
		
		/// <summary>
		/// Wraps the base text in parentheses.
		/// </summary>
		public override string ToString()
		{
			return "(" + base.ToString() + ")";
		}
	}
}
