/*
 * Parses a while loop as stages on Position and prints it back as text. Stage 0 takes the
 * condition bracket through AddBlock. Stage 1 takes the body, either a braced block or a single
 * statement built in AddElement. Stage 2 passes every further element up to Parent, and EndOfBlock
 * returns Parent only at that stage.
 */
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Blocks
{
	public sealed class WhileBlock : BlockBase
	{
		public Block WhileTrue;
		public BracketBlock WhileBracket;

		public WhileBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber) : base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
		}

		public override void FixBrackets()
		{
			if (WhileTrue != null)
			{
				WhileTrue.FixBrackets();
			}
			if (WhileBracket != null)
			{
				WhileBracket.FixBrackets();
			}
			base.FixBrackets();
		}

		public override Nest AddElement(ScriptElement NewSE, System.Collections.Generic.List<string> ErrorText)
		{
			switch (Position)
			{
			case 1:
				// Line feeds between the condition and the body are skipped. A bare statement
				// becomes the body and receives the element.
				if (NewSE.ElementType == ElementTypes.OpenBlock)
				{
					return AddBlock(new Block(this, engine, HelpfulName, LineNumber));
				}
				else if (NewSE.ElementType == ElementTypes.LineFeed)
				{
					return this;
				}
				else
				{
					WhileTrue = new Block(this, true, engine, HelpfulName, LineNumber);
					++Position;
					return WhileTrue.AddElement(NewSE, ErrorText);
				}
			case 2:
				return Parent.AddElement(NewSE, ErrorText);
			default:
				// Elements at stage 0 go to the base handling.
				return base.AddElement(NewSE, ErrorText);
			}
		}

		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
			case 0:
				if (NewNest is BracketBlock)
				{
					WhileBracket = (BracketBlock)NewNest;
					// The condition is marked as a Normal bracket.
					WhileBracket.BracketBlockType = BracketBlockTypes.Normal;
					++Position;
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
				}
				break;
			case 1:
				if (NewNest is Block)
				{
					WhileTrue = (Block)NewNest;
					++Position;
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
				}
				break;
			}
			return NewNest;
		}

		public override Nest EndOfBlock()
		{
			if (Position == 2)
			{
				return Parent;
			}
			return this;
		}

		public override string ToString(int Indent)
		{
			string Result = null;
			string sIndent = null;
			for (int pos = 0; pos < Indent; ++pos) {
				sIndent += "\t";
			}
			Result = sIndent + "while" + WhileBracket + "{\r\n";
			// WhileTrue must be set before this runs, as it is dereferenced directly.
			Result = Result + WhileTrue.ToString(Indent) + sIndent + "}\r\n" ;
			return Result;
		}
	}
}
