/*
 * Parses one var declaration: the name, an optional = and initial value, and a comma that starts
 * the next declaration as a sibling. The name is registered on ParentBlock, with the engine's
 * undefined value, as soon as it is read. Stage 1 means a name without a value and stage 3 a name
 * with one; only these two may end at a semicolon. ToString prints a compact form inside a for
 * header and an indented line elsewhere.
 */
using PeldeLia.Languages;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Blocks
{
	public sealed class VariableDeclaration : BlockBase
	{
		public string VariableName;
		public Nest InitialValue;
		/// <summary>
		/// The nest now receiving value elements; it starts as InitialValue.
		/// </summary>
		private Nest CurrentExpression;

		public VariableDeclaration(Nest NewParent, string NewHelpfulName, int NewLineNumber) : base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
			InitialValue = new BlockBase(this, NewParent.engine, NewHelpfulName, NewLineNumber);
			CurrentExpression = InitialValue;
		}

		public override void FixBrackets()
		{
			if (InitialValue != null)
			{
				InitialValue.FixBrackets();
			}
		}

		public override Nest AddElement(ScriptElement NewSE, System.Collections.Generic.List<string> ErrorText)
		{
			Nest Result = this;
			if (NewSE.ElementType == ElementTypes.Comma)
			{
				// A comma outside any nested expression ends this declaration. A new
				// VariableDeclaration is added to Parent and returned, so the next element names
				// it. For var a = 1, b; the comma after 1 creates the declaration for b.
				if (CurrentExpression == InitialValue)
				{
					VariableDeclaration NewVariable = new VariableDeclaration(Parent, HelpfulName, LineNumber);
					Parent.AddBlock(NewVariable);
					return NewVariable;
				}
			}
			else if (NewSE.ElementType == ElementTypes.LineFeed)
			{
				ErrorText.Add(
					new LangText("~ErrorSemiColonNotFound") +
					" (" + Lang.Parse(NewSE.HelpfulName) + " : " + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") "
				);
				return this;
			}
			else if (NewSE.ElementType == ElementTypes.EndOfLine)
			{
				if ((CurrentExpression is BracketBlock) && (((BracketBlock)CurrentExpression).BracketBlockType != BracketBlockTypes.For))
				{
					ErrorText.Add(
						new LangText("~ErrorUnexpectedInBracket,;") +
						" (" + Lang.Parse(NewSE.HelpfulName) + " : " + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") "
					);
				}
				// Only stage 1 (name only) or stage 3 (name and value) may end. Both var; and var
				// x =; throw with the element's location.
				if ((Position == 1) || (Position == 3))
				{
					return Parent.EndOfBlock();
				}
				throw new ErrorException(new ErrorObject(new LangText("~ErrorBadVariable"), NewSE.HelpfulName, NewSE.LineNumber, engine));
			}
			switch (Position)
			{
			case 0:
				if (NewSE.ElementType == ElementTypes.Unknown)
				{
					VariableName = NewSE.Value;
					// The variable is declared in the enclosing block before its value is parsed,
					// starting as undefined.
					ParentBlock.AddVariable(VariableName, this.engine.global.undefined, NewSE.LineNumber);
					++Position;
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBadVariable"), engine));
				}
				break;
			// Stage 1: = starts the value, a bracket throws, and other elements are ignored.
			case 1:
				if (NewSE.ElementType == ElementTypes.SetVariable)
				{
					++Position;
				}
				else if (NewSE.ElementType == ElementTypes.OpenBracket)
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorUnexpected,("), engine));
				}
				else if (NewSE.ElementType == ElementTypes.CloseBracket)
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorUnexpected,)"), engine));
				}
				break;
			case 2:
				CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
				++Position;
				break;
			case 3:
				CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
				break;
			}
			return Result;
		}

		public override Nest AddBlock(Nest NewBlock)
		{
			// A block at position 2 first starts the value and moves to position 3, and later
			// blocks go to the current expression.
			if (Position == 2)
			{
				CurrentExpression = CurrentExpression.AddBlock(NewBlock);
				++Position;
			}
			else if (Position == 3)
			{
				CurrentExpression = CurrentExpression.AddBlock(NewBlock);
			}
			// Returns this rather than the block, so later elements still come here and are routed
			// into CurrentExpression. Blocks arriving at stages 0 and 1 are dropped.
			return this;
		}

		public override string ToString()
		{
			// Without an argument the declaration prints with no indent.
			return ToString(0);
		}

		public override string ToString(int Indent)
		{
			string Value = InitialValue.ToString();
			// Inside a for header, directly or one bracket deeper, the form has no indent and no
			// semicolon. A null value text is treated as no initialiser.
			if ((Parent is BracketBlock) && (Parent.Parent is ForBlock) || (Parent.Parent is BracketBlock) && (Parent.Parent.Parent is ForBlock))
			{
				if (Value == null)
				{
					return "var " + VariableName;
				}
				else
				{
					return "var " + VariableName + "=" + Value;
				}
			}
			else
			{
				string Result = null;
				string sIndent = null;
				for (int pos = 0; pos < Indent; ++pos)
				{
					sIndent += "\t";
				}
				if (Value == null)
				{
					Result = sIndent + "var " + VariableName + ";\r\n";
				}
				else
				{
					Result = sIndent + "var " + VariableName + "=" + Value + ";\r\n";
				}
				return Result;
			}
		}
	}
}
