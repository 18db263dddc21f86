/*
 * Parses a break statement with an optional label. Tokens after the keyword collect in Value until
 * a semicolon, close brace or close bracket arrives. At that point at most one element is allowed,
 * it must pass Evaluate.TestName, and it becomes Label. A semicolon ends the statement through
 * Parent.EndOfBlock(), while a close brace or bracket is passed on to the parent so the parent can
 * close too.
 */
using System.Collections.Generic;

using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Blocks
{
	public sealed class BreakBlock : BlockBase
	{
		public BlockBase Value;
		private Nest CurrentExpression = null;
		public BreakBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
			Value = new BlockBase(this, NewParent.engine, NewHelpfulName, NewLineNumber);
			CurrentExpression = Value;
		}

		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			// Terminators are only checked while tokens are still going straight into Value.
			if (CurrentExpression == Value)
			{
				// A line feed before the semicolon is reported and dropped.
				if (NewSE.ElementType == ElementTypes.LineFeed)
				{
                    ErrorText.Add((string)new LangText("~ErrorSemiColonNotFound") + " (" + Lang.Parse(NewSE.HelpfulName) + " : "
                        + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") ");
					return this;
				}
				else
				{
					if (NewSE.ElementType == ElementTypes.EndOfLine ||
						NewSE.ElementType == ElementTypes.CloseBlock ||
						NewSE.ElementType == ElementTypes.CloseBracket)
					{
						if (CurrentExpression.Count > 0)
						{
							// Two or more tokens, as in break a b;, cannot form a label.
							if (CurrentExpression.Count > 1)
							{
								throw new ErrorException(new ErrorObject(new LangText("~ErrorBadLabel"), NewSE.HelpfulName, NewSE.LineNumber, engine));
							}
							else
							{
								if (!Evaluate.TestName(CurrentExpression.Element(0)))
								{
									throw new ErrorException(new ErrorObject(new LangText("~ErrorBadLabel"), NewSE.HelpfulName, NewSE.LineNumber, engine));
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

		/// <summary>
		/// Writes break followed by the label text and a semicolon, indented by one tab per level.
		/// </summary>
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
				RetVal = Indenter + "break;\r\n";
			}
			else
			{
				RetVal = Indenter + "break " + Value.ToString() + ";\r\n";
			}
			return RetVal;
		}
	}
}
