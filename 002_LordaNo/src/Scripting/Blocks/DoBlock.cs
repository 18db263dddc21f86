/*
 * Parses a do … while loop in order: body, while keyword, condition bracket, semicolon. Position
 * tracks the stage. AddElement handles the tokens, and AddBlock stores the nests made for each
 * stage in WhileTrue and WhileBracket rather than as plain children. Each token is also traced
 * through Tools.WriteLine.
 */
using System.Collections.Generic;

using LordaNo.Scripting.Objects.Errors;
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Blocks
{
	public sealed class DoBlock : BlockBase
	{
		public Block WhileTrue = null;
		public BracketBlock WhileBracket = null;

		public DoBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{ }

		/// <summary>
		/// Passes the call on to the body and the condition, then to the base.
		/// </summary>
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

		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
            Tools.WriteLine("Add " + NewSE.ElementType + " " + Position);
			switch (Position)
			{
				case 0:
					{
						// An open brace starts a braced body; AddBlock stores it and moves to
						// Position 1.
						if (NewSE.ElementType == ElementTypes.OpenBlock)
						{
							return AddBlock(new Block(this, engine, HelpfulName, NewSE.LineNumber));
						}
						else
						{
							if (NewSE.ElementType == ElementTypes.LineFeed)
							{
								return this;
							}
						}
						// Any other token starts a single-statement body, created with the extra
						// true flag, and is fed to it at once.
						WhileTrue = new Block(this, true, engine, HelpfulName, NewSE.LineNumber);
						Position++;
						return WhileTrue.AddElement(NewSE, ErrorText);
					}
				case 1:
					{
						if (NewSE.ElementType == ElementTypes.While)
						{
							Position++;
						}
						else
						{
							// Between the body and while, only line feeds are allowed.
							if (NewSE.ElementType != ElementTypes.LineFeed)
							{
								throw new ErrorException(new ErrorObject(new LangText("~ErrorWhileNotFound"), engine));
							}
						}
						return this;
					}
				case 3:
					// After the condition bracket, only a semicolon may end the loop; a line feed
					// records a missing-semicolon error.
					if (NewSE.ElementType == ElementTypes.EndOfLine)
					{
						return Parent.EndOfBlock();
					}
					else
					{
						if (NewSE.ElementType == ElementTypes.LineFeed)
						{
                            ErrorText.Add((string)new LangText("~ErrorSemiColonNotFound") + " (" + Lang.Parse(NewSE.HelpfulName) + " : "
                                + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") ");
							return this;
						}
						else
						{
							return base.AddElement(NewSE, ErrorText);
						}
					}
				default:
					return base.AddElement(NewSE, ErrorText);
			}
		}

		/// <summary>
		/// Returns NewNest so the caller keeps feeding tokens into the new body or bracket.
		/// Position 0 takes only a Block and Position 2 only a BracketBlock; anything else at those
		/// stages throws.
		/// </summary>
		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
				case 0:
					if (NewNest is Block)
					{
						WhileTrue = (Block)NewNest;
						Position++;
					}
					else
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					}
					break;
				case 2:
					if (NewNest is BracketBlock)
					{
						WhileBracket = (BracketBlock)NewNest;
						Position++;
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
			string RetVal = null;
			string Indenter = null;
			for (int loop = 0; loop < Indent; loop++)
			{
				Indenter = Indenter + "\t";
			}
			RetVal = Indenter + "do{\r\n"
				+ WhileTrue.ToString(Indent) + Indenter + "}while" + WhileBracket + "\r\n";
			return RetVal;
		}
	}
}
