/*
 * Parses a throw statement by feeding its elements into Value until a semicolon, and prints it as
 * one line.
 */
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;

namespace LordaNo.Scripting.Blocks
{
	public sealed class ThrowBlock : BlockBase
	{
		public Nest Value;
		private Nest CurrentExpression;

		public ThrowBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber) : base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
			Value = new BlockBase(this, NewParent.engine, NewHelpfulName, NewLineNumber);
			CurrentExpression = Value;
		}

		public override void FixBrackets()
		{
			if (Value != null)
			{
				Value.FixBrackets();
			}
		}

		public override Nest AddElement(ScriptElement NewSE, System.Collections.Generic.List<string> ErrorText)
		{
			// Unlike a return, any semicolon ends the statement, even one reached inside a nested
			// expression.
			if (NewSE.ElementType == ElementTypes.EndOfLine)
			{
				return Parent.EndOfBlock();
			}
			CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
			return this;
		}

		public override string ToString(int Indent)
		{
			// Indent is not applied, and the thrown value is printed through its own ToString.
			return "throw " + Value + ";\r\n";
		}
	}
}
