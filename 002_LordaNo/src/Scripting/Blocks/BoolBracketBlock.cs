/*
 * Holds the right-hand operand after a logical or bitwise operator; any further such operator goes
 * up to the parent, so chained operators stay side by side in one list.
 */
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Blocks
{
	public sealed class BoolBracketBlock : BlockBase
	{
		public BoolBracketBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
		}

		public override Nest AddElement(ScriptElement NewSE, System.Collections.Generic.List<string> ErrorText)
		{
			switch (NewSE.ElementType)
			{
				case ElementTypes.CompareBitwiseAnd:
				case ElementTypes.CompareBitwiseOr:
				case ElementTypes.CompareLogicalAnd:
				case ElementTypes.CompareLogicalOr:
					// So a && b || c gives the parent a, &&, [b], ||, [c], not a nested chain.
					return Parent.AddElement(NewSE, ErrorText);
				default:
					Nest n = base.AddElement(NewSE, ErrorText);
					return n;
			}
		}

		/// <summary>
		/// Whatever ends a child here also ends this operand, and the parent decides where parsing
		/// resumes.
		/// </summary>
		public override Nest EndOfBlock()
		{
			return Parent.EndOfBlock();
		}
	}
}
