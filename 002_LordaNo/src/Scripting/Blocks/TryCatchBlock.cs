/*
 * Parses try, catch and finally as a state machine on Position and prints the statement back as
 * text. Stage 0 takes the try body and stage 1 looks for catch or finally. Stage 2 takes the catch
 * bracket through AddBlock, stage 3 the catch body, stage 4 looks for finally, stage 5 takes the
 * finally body, and stage 6 is done. Bodies may be braced blocks passed through AddBlock or single
 * statements built here. EndOfBlock hands control back to Parent only at stage 6.
 */
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Blocks
{
	public sealed class TryCatchBlock : BlockBase
	{
		public Block IfTry;
		public Block IfCatch;
		public Block IfFinally;
		public BracketBlock CatchBracket;

		public TryCatchBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber) : base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
		}

		public override bool CanEnd
		{
			get
			{
				// Always true, so this statement reports it can end at any stage.
				return true;
			}
		}


		public override void FixBrackets()
		{
			if (IfTry != null)
			{
				IfTry.FixBrackets();
			}
			if (IfCatch != null)
			{
				IfCatch.FixBrackets();
			}
			if (IfFinally != null)
			{
				IfFinally.FixBrackets();
			}
			if (CatchBracket != null)
			{
				CatchBracket.FixBrackets();
			}
			base.FixBrackets();
		}

		public override Nest AddElement(ScriptElement NewSE, System.Collections.Generic.List<string> ErrorText)
		{
			switch (Position)
			{
			case 0:
				// A braced try body goes through AddBlock and a line feed is skipped. Any other
				// element starts a single-statement body, which receives that element.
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
					IfTry = new Block(this, true, engine, HelpfulName, LineNumber);
					++Position;
					return IfTry.AddElement(NewSE, ErrorText);
				}
			case 1:
				// After the try body, catch moves to the catch bracket stage, finally jumps
				// straight to stage 5, and any other element goes to Parent. For
				// try{a;}finally{b;} the stages run 0, 1, 5, 6.
				if (NewSE.ElementType == ElementTypes.Catch)
				{
					++Position;
					return this;
				}
				else if (NewSE.ElementType == ElementTypes.Finally)
				{
					Position = 5;
					return this;
				}
				else if (NewSE.ElementType == ElementTypes.LineFeed)
				{
					return this;
				}
				else
				{
					return Parent.AddElement(NewSE, ErrorText);
				}
			// Stage 3 handles the catch body the same way stage 0 handles the try body.
			case 3:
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
					IfCatch = new Block(this, true, engine, HelpfulName, LineNumber);
					++Position;
					return IfCatch.AddElement(NewSE, ErrorText);
				}
			case 4:
				// After the catch body an optional finally may follow; any other element leaves
				// the statement and goes to Parent.
				if (NewSE.ElementType == ElementTypes.Finally)
				{
					++Position;
					return this;
				}
				else if (NewSE.ElementType == ElementTypes.LineFeed)
				{
					return this;
				}
				else
				{
					return Parent.AddElement(NewSE, ErrorText);
				}
			case 5:
				// Stage 5 handles the finally body the same way stage 0 handles the try body.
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
					IfFinally = new Block(this, true, engine, HelpfulName, LineNumber);
					++Position;
					return IfFinally.AddElement(NewSE, ErrorText);
				}
			case 6:
					// Stage 6: every part is parsed, so elements go up to Parent.
					return Parent.AddElement(NewSE, ErrorText);
			default:
				// Stage 2 and any stage outside 0 to 6 use the base element handling.
				return base.AddElement(NewSE, ErrorText);
			}
		}

		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
			case 0:
				if (NewNest is Block)
				{
					IfTry = (Block)NewNest;
					++Position;
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
				}
				break;
			case 2:
				if (NewNest is BracketBlock)
				{
					// The catch bracket is stored and marked with the Function bracket type.
					CatchBracket = (BracketBlock)NewNest;
					((BracketBlock)NewNest).BracketBlockType = BracketBlockTypes.Function;
					++Position;
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
				}
				break;
			case 3:
				if (NewNest is Block)
				{
					IfCatch = (Block)NewNest;
					++Position;
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
				}
				break;
			case 5:
				if (NewNest is Block)
				{
					IfFinally = (Block)NewNest;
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
			if (Position == 6)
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
			Result = sIndent + "try{\r\n";
			// IfTry is used here without a null check; it is dereferenced directly. The catch
			// section is written only when a catch body was parsed.
			Result = Result + IfTry.ToString(Indent);
			if (IfCatch != null) {
				Result = Result + sIndent + "catch" + CatchBracket + "{\r\n";
				Result = Result + IfCatch.ToString(Indent);
			}
			if (IfFinally != null) {
				Result = Result + sIndent + "}finally{\r\n";
				Result = Result + IfFinally.ToString(Indent);
			}
			Result = Result + sIndent + "}\r\n";
			return Result;
		}
	}
}
