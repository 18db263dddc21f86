/*
 * Parses a `with` statement into a bracketed expression followed by a body, with Position tracking
 * progress: 0 expects the bracket, 1 expects the body, and 2 means the statement is complete. The
 * body is either an explicit block opened by OpenBlock or an implicit Block started by the first
 * element that is not a line feed. AddBlock attaches the parsed nests and advances Position, and
 * EndOfBlock hands control back to Parent only once the body is in place. ToString rebuilds the
 * source text from both parts.
 */
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Xml;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Scripting;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Blocks
{
	public sealed class WithBlock:BlockBase
	{
		public Block WhileTrue;
		public BracketBlock WhileBracket;

		public WithBlock(Nest NewParent,string NewHelpfulName,int NewLineNumber):base(NewParent,NewParent.engine,NewHelpfulName,NewLineNumber)
		{
		}

		public override void FixBrackets()
		{
			if(WhileTrue!=null)
			{
				WhileTrue.FixBrackets();
			}
			if(WhileBracket!=null)
			{
				WhileBracket.FixBrackets();
			}
			base.FixBrackets();
		}

		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			switch(Position)
			{
			case 1:
				if(NewSE.ElementType==ElementTypes.OpenBlock)
				{
					// AddBlock stores this new block as WhileTrue and moves Position to 2, and
					// returning it sends the following elements into the braces.
					return AddBlock(new Block(this,engine,HelpfulName,LineNumber));
				}
				if(NewSE.ElementType==ElementTypes.LineFeed)
				{
					return this;
				}
				// With no opening brace, the first element itself starts the body, so the element
				// is passed straight into the new block.
				WhileTrue=new Block(this,true,engine,HelpfulName,LineNumber);
				Position++;
				return WhileTrue.AddElement(NewSE,ErrorText);
			case 2:
				// Once the body is attached, further elements belong to the enclosing nest.
				return Parent.AddElement(NewSE,ErrorText);
			default:	break;
			}
			return base.AddElement(NewSE, ErrorText);
		}

		public override Nest AddBlock(Nest NewNest)
		{
			Nest ReturnNest=NewNest;
			switch(Position)
			{
			case 0:
				if(NewNest is BracketBlock)
				{
					WhileBracket=(BracketBlock)NewNest;
					WhileBracket.BracketBlockType=BracketBlockTypes.Normal;
					Position++;
				}
				else
				{
					// At position 0 only a bracket block is accepted, so anything else is an
					// error.
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"),engine));
				}
				break;
			case 1:
				if(NewNest is Block)
				{
					WhileTrue=(Block)NewNest;
					Position++;
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"),engine));
				}
				break;
			default:
				break;
			}
			return ReturnNest;
		}

		public override Nest EndOfBlock()
		{
			if(Position==2)
			{
				return Parent;
			}
			return this;
		}

		public override string ToString(int Indent)
		{
			string Result=null;
			string IndentText=null;
			for(int Loop=0;Loop<Indent;Loop++)
			{
				IndentText+="\t";
			}
			Result=IndentText+"with"+WhileBracket+"{\r\n";
			Result+=WhileTrue.ToString(Indent)+IndentText+"}\r\n";

			return Result;
		}
	}
}
