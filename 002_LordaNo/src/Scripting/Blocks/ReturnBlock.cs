/*
 * Parses a return statement by feeding its elements into the Value expression until a semicolon,
 * then prints it as an indented return line.
 */
using PeldeLia.Languages;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;

namespace LordaNo.Scripting.Blocks
{
	public sealed class ReturnBlock : BlockBase
	{
		public Nest Value;
		/// <summary>
		/// The nest now receiving elements. It starts as Value and is replaced by whatever nest
		/// each AddElement returns.
		/// </summary>
		private Nest CurrentExpression;

		public ReturnBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber) : base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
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
			// Terminators are checked only while Value itself is receiving elements. Once a nested
			// nest has taken over, every element goes to it.
			if (CurrentExpression == Value)
			{
				if (NewSE.ElementType == ElementTypes.EndOfLine)
				{
					// A semicolon ends the statement and lets Parent pick the next nest.
					return Parent.EndOfBlock();
				}
				else if (NewSE.ElementType == ElementTypes.LineFeed)
				{
					// A line break before the semicolon is recorded in ErrorText, and parsing
					// continues.
					ErrorText.Add(
						new LangText("~ErrorSemiColonNotFound") +
						" (" + Lang.Parse(NewSE.HelpfulName) + " : " + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") "
					);
					return this;
				}
				else if ((NewSE.ElementType == ElementTypes.CloseBlock) || (NewSE.ElementType == ElementTypes.CloseBracket))
				{
					// A closing brace or bracket belongs to an enclosing construct, so it goes up
					// to Parent.
					return Parent.AddElement(NewSE, ErrorText);
				}
			}
			CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
			return this;
		}

		public override string ToString(int Indent)
		{
			string Result = null;
			string sIndent = null;
			for (int pos = 0; pos < Indent; ++pos) {
				sIndent += "\t";
			}
			if (Value == null) {
				Result = sIndent + "return;\r\n";
			} else {
				Result = sIndent + "return " + Value.ToString () + ";\r\n";
			}
			return Result;
		}
	}
}
