/*
 * Parses a new expression: the type name, then a bracketed argument list. If the base parser
 * produces a FunctionDeclaration instead, that declaration is kept and printed in its place. Stage
 * 0 expects the name and stage 1 the bracket, and EndOfBlock hands control back to Parent once
 * stage 2 is reached.
 */
using System;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Blocks
{
	public sealed class NewDeclaration : BlockBase
	{
		public string NewObjectName;
		public BracketBlock NewObjectVariableList;
		public FunctionDeclaration NewFunction;

		public NewDeclaration(Nest NewParent, string NewHelpfulName, int NewLineNumber) : base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
		}

		public override Nest EndOfBlock()
		{
			if (Position == 2)
			{
				return Parent;
			}
			return this;
		}

		public override void FixBrackets()
		{
			if (NewObjectVariableList != null)
			{
				NewObjectVariableList.FixBrackets();
			}
		}

		public override Nest AddElement(ScriptElement NewSE, System.Collections.Generic.List<string> ErrorText)
		{
			// The base class sees each element first. This class's own rules run only when the
			// base keeps control by returning this.
			Nest Result = base.AddElement(NewSE, ErrorText);
			if (Result == this)
			{
				switch (Position)
				{
				case 0:
					// Stage 0: a plain word is the type name, a comma is passed to Parent, and
					// anything else throws.
					if (NewSE.ElementType == ElementTypes.Unknown)
					{
						NewObjectName = NewSE.Value;
						++Position;
					}
				else if (NewSE.ElementType == ElementTypes.Comma)
				{
					System.Console.WriteLine(", comma **** " + this.Parent.GetType().ToString());
						return Parent.AddElement(NewSE, ErrorText);
					}
					else
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorObjectTypeNotFound"), engine));
					}
					break;
				}
			}
			else if (Result is FunctionDeclaration)
			{
				NewFunction = (FunctionDeclaration)Result;
			}
			return Result;
		}

		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
			case 1:
				if (NewNest is BracketBlock)
				{
					NewObjectVariableList = (BracketBlock)NewNest;
					// The arguments are marked as a function call list.
					NewObjectVariableList.BracketBlockType = BracketBlockTypes.FunctionCall;
					++Position;
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
				}
				break;
			default:
				// A block at any stage other than 1 is an error.
				throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
			}
			return NewNest;
		}

		public override string ToString(int Indent)
		{
			// Ignores Indent and adds no line ending, so the result can sit inside a larger
			// expression. For a name Point it yields "new Point" followed by the argument list
			// text.
			if (NewFunction != null)
			{
				return "new " + NewFunction.ToString();
			}
			else
			{
				return "new " + NewObjectName + NewObjectVariableList;
			}
		}
	}
}
