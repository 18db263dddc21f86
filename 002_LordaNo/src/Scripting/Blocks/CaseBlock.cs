/*
 * Parses the parts of a switch statement: case labels, default labels, and continue statements. A
 * CaseBlock collects its value until the colon, then feeds statements into IfBlock. A following
 * case or default token is handed to the parent, and a close brace returns the nest three levels
 * up. DefaultBlock works the same way but needs the colon as its very next token and rejects any
 * later case. ContinueBlock mirrors the break parser: an optional single-name label, ended by a
 * semicolon, close brace or close bracket.
 */
using System.Collections.Generic;

using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Blocks
{
	public sealed class CaseBlock : BlockBase
	{
		/// <summary>
		/// Tokens of the case value, gathered before the colon.
		/// </summary>
		public Nest Value;
		private Nest CurrentExpression = null;
		/// <summary>
		/// Holds the statements after the colon; ToString prints it under the case line.
		/// </summary>
		public Nest IfBlock = null;
		public CaseBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
			Value = new BlockBase(this, NewParent.engine, NewHelpfulName, NewLineNumber);
			CurrentExpression = Value;
			IfBlock = new Block(this, engine, NewHelpfulName, NewLineNumber);
		}

		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			switch (Position)
			{
				case 0:
					{
						// The first colon ends the value, and later tokens go into IfBlock.
						if (NewSE.ElementType == ElementTypes.Colon)
						{
							Position++;
							CurrentExpression = IfBlock;
						}
						else
						{
							CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
						}
						break;
					}
				case 1:
					{
						// Label tokens are only intercepted while tokens go straight into IfBlock;
						// once IfBlock returns a nested nest, tokens go there untouched.
						if (CurrentExpression == IfBlock)
						{
							switch (NewSE.ElementType)
							{
								// A new case or default label ends this case; the parent receives
								// the token and returns the nest for the next label.
								case ElementTypes.Case:
									return Parent.AddElement(NewSE, ErrorText);
								case ElementTypes.DefaultCase:
									return Parent.AddElement(NewSE, ErrorText);
								// The close brace of the switch is consumed here, and parsing
								// resumes three levels up.
								case ElementTypes.CloseBlock:
									return Parent.Parent.Parent;
								default:
                                    {
                                        CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
                                        break;
                                    }
							}
						}
						else
						{
                            CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);

						}
						break;
					}
			}
			return this;
		}

		public override string ToString(int Indent)
		{
			string RetVal = null;
			string Indenter = null;
			for (int loop = 0; loop < Indent; loop++)
			{
				Indenter = Indenter + "\t";
			}
			RetVal = Indenter + "case " + Value + ":\r\n" + IfBlock.ToString(Indent);
			return RetVal;
		}
	}

	public sealed class ContinueBlock : BlockBase
	{
		/// <summary>
		/// Optional label tokens; at the terminator this must hold zero or one element.
		/// </summary>
		public Nest Value;
		private Nest CurrentExpression = null;
		public ContinueBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
			Value = new BlockBase(this, NewParent.engine, NewHelpfulName, NewLineNumber);
			CurrentExpression = Value;
		}

		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			if (CurrentExpression == Value)
			{
				if (NewSE.ElementType == ElementTypes.LineFeed)
				{
                    ErrorText.Add((string)new LangText("~ErrorSemiColonNotFound") + " (" + Lang.Parse(NewSE.HelpfulName) + " : "
                        + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") ");
					return this;
				}
				else
				{
					// As for break, a semicolon finishes through Parent.EndOfBlock(), while a
					// close brace or bracket is forwarded so the enclosing block also sees it.
					// Errors here carry no line number.
					if (NewSE.ElementType == ElementTypes.EndOfLine ||
						NewSE.ElementType == ElementTypes.CloseBlock ||
						NewSE.ElementType == ElementTypes.CloseBracket)
					{
						if (CurrentExpression.Count > 0)
						{
							if (CurrentExpression.Count > 1)
							{
								throw new ErrorException(new ErrorObject(new LangText("~ErrorBadLabel"), engine));
							}
							else
							{
								if (!Evaluate.TestName(CurrentExpression.Element(0)))
								{
									throw new ErrorException(new ErrorObject(new LangText("~ErrorBadLabel"), engine));
								}
								else
								{
									Label = ((ScriptElement)CurrentExpression.Element(0)).Value;
								}
							}
						}
						if (NewSE.ElementType == ElementTypes.EndOfLine)
						{
							return Parent.EndOfBlock();
						}
						else
						{
							return Parent.AddElement(NewSE, ErrorText);
						}
					}
				}
			}
			CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
			return this;
		}

		public override string ToString(int Indent)
		{
			string RetVal = null;
			string Indenter = null;
			for (int loop = 0; loop < Indent; loop++)
			{
				Indenter = Indenter + "\t";
			}
			if (Value == null)
			{
				RetVal = Indenter + "continue;\r\n";
			}
			else
			{
				RetVal = Indenter + "continue " + Value + ";\r\n";
			}
			return RetVal;
		}
	}

	public sealed class DefaultBlock : BlockBase
	{
		private Nest CurrentExpression = null;
		public Nest IfBlock = null;

		public DefaultBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
			IfBlock = new Block(this, engine, NewHelpfulName, NewLineNumber);
			CurrentExpression = IfBlock;
		}

		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			switch (Position)
			{
				// default must be followed directly by a colon, so default x: throws.
				case 0:
					{
						if (NewSE.ElementType == ElementTypes.Colon)
						{
							Position++;
						}
						else
						{
							throw new ErrorException(new ErrorObject(new LangText("~ErrorColonNotFound"), engine));
						}
						break;
					}
				case 1:
					{
						if (CurrentExpression == IfBlock)
						{
							switch (NewSE.ElementType)
							{
								// A case label reaching this block after default throws.
								case ElementTypes.Case:
									throw new ErrorException(new ErrorObject(new LangText("~ErrorBadSwitch"), engine));
								case ElementTypes.CloseBlock:
									return Parent.Parent.Parent;
								default:
									CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
									break;
							}
						}
						else
						{
							CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
						}
						break;
					}
			}
			return this;
		}

		/// <summary>
		/// Prints default: and then the statement block at the same indent.
		/// </summary>
		public override string ToString(int Indent)
		{
			string RetVal = null;
			string Indenter = null;
			for (int loop = 0; loop < Indent; loop++)
			{
				Indenter = Indenter + "\t";
			}
			RetVal = Indenter + "default:\r\n" + IfBlock.ToString(Indent);
			return RetVal;
		}
	}
}
