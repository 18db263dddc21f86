/*
 * Parses function name(params){body}, and also accepts an unnamed form that starts at the open
 * bracket. Position steps from 0 to 1 on the name or the bracket, from 1 to 2 when AddBlock takes
 * the parameter BracketBlock and sets it to Function mode, and from 2 to 3 when it takes the body
 * Block. With a name, the finished function is stored as a FunctionObject variable in ParentBlock
 * at that moment.
 */
using System.Collections.Generic;

using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Blocks
{
	public sealed class FunctionDeclaration : BlockBase
	{
		public string FunctionName;
		public BracketBlock FunctionVariableList = null;
		public Block FunctionBlock = null;

        public FunctionDeclaration(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{ }

		public override string ToString()
		{
			return "function " + FunctionName + FunctionVariableList + "{" + FunctionBlock + "}";
		}

		public override void FixBrackets()
		{
			if (FunctionVariableList != null)
			{
				FunctionVariableList.FixBrackets();
			}
			if (FunctionBlock != null)
			{
				FunctionBlock.FixBrackets();
			}
			base.FixBrackets();
		}

		/// <summary>
		/// Until the body arrives this returns itself, so the close of the parameter bracket brings
		/// tokens back here.
		/// </summary>
		public override Nest EndOfBlock()
		{
			if (Position == 3)
			{
				return Parent;
			}
			else
			{
				return this;
			}
		}

		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			switch (Position)
			{
				case 0:
					if (NewSE.ElementType == ElementTypes.Unknown)
					{
						FunctionName = NewSE.Value;
						Position++;
					}
					else
					{
						// An unnamed function: the bracket goes through base processing at once,
						// and FunctionName stays null, so nothing is registered.
						if (NewSE.ElementType == ElementTypes.OpenBracket)
						{
							Position++;
							return base.AddElement(NewSE, ErrorText);
						}
						else
						{
							throw new ErrorException(new ErrorObject(new LangText("~ErrorBadFunction"), engine));
						}
					}
					break;
				// A complete declaration accepts no further tokens.
				case 3:
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBadFunction"), engine));
				default:
					return base.AddElement(NewSE, ErrorText);
			}
			return this;
		}

		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
				case 1:
					if (NewNest is BracketBlock)
					{
						FunctionVariableList = (BracketBlock)NewNest;
						FunctionVariableList.BracketBlockType = BracketBlockTypes.Function;
						Position++;
					}
					else
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					}
					break;
				case 2:
					if (NewNest is Block)
					{
						FunctionBlock = (Block)NewNest;
						Position++;
						if (FunctionName != null)
						{
							// For function f(a){…} this stores f in ParentBlock, together with its
							// parameter list and body, at the declaration's line.
							FunctionObject FunctionVariable = new FunctionObject(FunctionName, FunctionVariableList, FunctionBlock, engine);
							ParentBlock.AddVariable(FunctionName, FunctionVariable, LineNumber);
						}
					}
					else
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					}
					break;
			}
			return NewNest;
		}
	}
}
