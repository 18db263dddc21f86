/*
 * Parses a statement that begins with an unrecognised element: a plain expression, an assignment
 * or a label. Elements before an assignment operator collect in LeftHandSide. A SetVariable
 * element switches input to the Value expression, and a colon turns the statement into a label.
 * ToString prints a compact form inside a for header and an indented line elsewhere.
 */
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Blocks
{
	public sealed class UnknownBlock : BlockBase
	{
		public Nest LeftHandSide;
		public Nest Value;
		/// <summary>
		/// Stays Expression unless stage 1 sees an assignment element or a colon.
		/// </summary>
		public UnknownBlockTypes UnknownType = UnknownBlockTypes.Expression;
		private Nest CurrentExpression;
		/// <summary>
		/// The assignment element itself, kept so ToString can print it between the two sides.
		/// </summary>
		public ScriptElement SetVariable;
		private Nest CurrentLeftHandSide;

		public UnknownBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber) : base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
			Value = new BlockBase(this, engine, NewHelpfulName, NewLineNumber);
			CurrentExpression = Value;
			LeftHandSide = new BlockBase(this, engine, NewHelpfulName, NewLineNumber);
			CurrentLeftHandSide = LeftHandSide;
		}

		public override Nest AddElement(ScriptElement NewSE, System.Collections.Generic.List<string> ErrorText)
		{
			if (NewSE.ElementType == ElementTypes.EndOfLine)
			{
				// At a semicolon, a bracket still open on the left side is reported, unless it is
				// a for header's bracket. The statement still ends through Parent.EndOfBlock.
				if ((CurrentLeftHandSide is BracketBlock) && (((BracketBlock)CurrentLeftHandSide).BracketBlockType != BracketBlockTypes.For))
				{
					ErrorText.Add(
						new LangText("~ErrorUnexpectedInBracket,;") +
						" (" + Lang.Parse(NewSE.HelpfulName) + " : " + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") "
					);

				}
				return Parent.EndOfBlock();
			}
			else if (NewSE.ElementType == ElementTypes.LineFeed)
			{
				ErrorText.Add(
					new LangText("~ErrorSemiColonNotFound") +
					" (" + Lang.Parse(NewSE.HelpfulName) + " : " + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") "
				);
				return this;
			}
			// For x = y + 1; the x goes to the left side and moves to stage 1, = moves to stage 2,
			// and y, + and 1 go to Value until the semicolon.
			switch (Position)
			{
			case 0:
				CurrentLeftHandSide = CurrentLeftHandSide.AddElement(NewSE, ErrorText);
				Position += 1;
				break;
			case 1:
				if (NewSE.ElementType == ElementTypes.SetVariable)
				{
					SetVariable = NewSE;
					++Position;
					UnknownType = UnknownBlockTypes.SetVariable;
				}
				else if (NewSE.ElementType == ElementTypes.Colon)
				{
					++Position;
					UnknownType = UnknownBlockTypes.Label;
					Tools.WriteLine("Found Label:");
					// A label must be exactly one element that passes Evaluate.TestName. For
					// start: Label becomes start and the statement ends at once.
					if (LeftHandSide.Count != 1)
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorUnexpectedColon"), engine));
					}
					if (!Evaluate.TestName(LeftHandSide.Element(0)))
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBadLabel"), engine));
					}
					Label = ((ScriptElement)LeftHandSide.Element(0)).Value;
					return Parent.EndOfBlock();
				}
				else
				{
					CurrentLeftHandSide = CurrentLeftHandSide.AddElement(NewSE, ErrorText);
				}
				break;
			case 2:
				CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
				break;
			}
			return this;
		}

		public override void FixBrackets()
		{
			if (LeftHandSide != null)
			{
				LeftHandSide.FixBrackets();
			}
			
			if (Value != null)
			{
				Value.FixBrackets();
			}
		}

		public override string ToString(int Indent)
		{
			string Result = null;
			// Inside a for header (a BracketBlock under a ForBlock), no indent or line break is
			// written. An expression ends with a comma and an assignment with a semicolon.
			if ((Parent is BracketBlock) && (Parent.Parent is ForBlock))
			{
				switch (UnknownType)
				{
				case UnknownBlockTypes.Expression:
					Result = LeftHandSide.ToString() + ",";
					break;
				case UnknownBlockTypes.Label:
					Result = LeftHandSide.ToString() + ":";
					break;
				case UnknownBlockTypes.SetVariable:
					Result = LeftHandSide.ToString() + SetVariable + Value + ";";
					break;
				}
			}
			else
			{
				string sIndent = null;
				for (int pos = 0; pos < Indent; ++pos)
				{
					sIndent += "\t";
				}
				switch (UnknownType)
				{
				case UnknownBlockTypes.Expression:
					Result = sIndent + LeftHandSide + ";\r\n";
					break;
				case UnknownBlockTypes.Label:
					Result = sIndent + LeftHandSide + ":\r\n";
					break;
				case UnknownBlockTypes.SetVariable:
					Result = sIndent + LeftHandSide.ToString() + SetVariable.ToString() + Value.ToString() + ";\r\n";
					break;
				}
			}
			return Result;
		}
	}
}
