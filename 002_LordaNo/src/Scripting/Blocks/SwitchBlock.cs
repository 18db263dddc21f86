/*
 * Collects a switch statement's bracketed value and braced body through AddBlock and prints them
 * back as text. Element handling and ending are left to the base class.
 */
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Blocks
{
	public sealed class SwitchBlock : BlockBase
	{
		public BracketBlock SwitchBracket;
		public Block MainBlock;

		public SwitchBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber) : base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
		}

		public override void FixBrackets()
		{
			if (SwitchBracket != null)
			{
				SwitchBracket.FixBrackets();
			}
			if (MainBlock != null)
			{
				MainBlock.FixBrackets();
			}
		}

		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
			// Stage 0 accepts only the bracket and stage 1 only the braced body. Blocks at later
			// stages are returned without being stored.
			case 0:
				if (NewNest is BracketBlock)
				{
					SwitchBracket = (BracketBlock)NewNest;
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
					MainBlock = (Block)NewNest;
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

		public override string ToString(int Indent)
		{
			string Result = null;
			string sIndent = null;
			for (int pos = 0; pos < Indent; ++pos) {
				sIndent += "\t";
			}
			// MainBlock must be set before this runs, since its ToString is called directly.
			Result = sIndent + "switch" + SwitchBracket + "{\r\n";
			Result = Result + MainBlock.ToString(Indent);
			Result = Result + sIndent + "}\r\n" ;
			return Result;
		}
	}
}
