/*
 * Parses an if statement, with any else-if chain and final else, as a small state machine on
 * Position, then prints it back as script text. AddBlock stores the bracketed condition at stage 0
 * and a braced body at stage 1 or 3. AddElement handles bare statement bodies, the else keyword,
 * and an if after else, which resets to stage 0 so the next condition and body are appended.
 * IfBracket and IfTrue are parallel lists: entry i of each holds one condition and its body.
 * EndOfBlock returns Parent only at stage 4, once the else body is set.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Blocks
{
	public sealed class IfElseBlock : BlockBase
	{
		public Nest IfFalse;
		/// <summary>
		/// Bodies of the if and of each else-if, in source order; entry i belongs to the condition
		/// IfBracket[i].
		/// </summary>
		public System.Collections.Generic.List<Nest> IfTrue;
		public System.Collections.Generic.List<BracketBlock> IfBracket;

		private Nest CurrentIfTrue;
		private BracketBlock CurrentIfBracket;

		public IfElseBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber) : base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
		}

		public override void FixBrackets()
		{
			if (IfTrue != null)
			{
				int i = 0;
				while (i < IfTrue.Count)
				{
					IfTrue[i].FixBrackets();
					++i;
				}
			}
			if (IfFalse != null)
			{
				IfFalse.FixBrackets();
			}
			if (IfBracket != null)
			{
				int i = 0;
				while (i < IfBracket.Count)
				{
					IfBracket[i].FixBrackets();
					++i;
				}
			}
			base.FixBrackets();
		}

		public override bool CanEnd
		{
			get
			{
				// True only when a body has just been completed and no else has been seen, so an
				// if with no else can end here.
				return (Position == 2);
			}
		}

		public override Nest AddElement(ScriptElement NewSE, System.Collections.Generic.List<string> ErrorText)
		{
			switch (Position)
			{
			// Stage 1 waits for the body after a condition, skipping line feeds between the
			// condition and the body.
			case 1:
				if (NewSE.ElementType == ElementTypes.OpenBlock)
				{
					return AddBlock(new Block(this, this.engine, this.HelpfulName, NewSE.LineNumber));
				}
				else if (NewSE.ElementType == ElementTypes.LineFeed)
				{
					return this;
				}
				else
				{
					// A statement without braces becomes the body on its own. A Block built with
					// the true flag is added to IfTrue and receives the element, and the nest it
					// returns gets whatever follows.
					CurrentIfTrue = new Block(this, true, this.engine, this.HelpfulName, NewSE.LineNumber);
					if (IfTrue == null)
					{
						IfTrue = new System.Collections.Generic.List<Nest>();
					}
					IfTrue.Add(CurrentIfTrue);
					++Position;
					return CurrentIfTrue.AddElement(NewSE, ErrorText);
				}
			case 2:
				// Stage 2: an else moves to stage 3, and any other element is not part of this
				// statement, so it is handed to Parent.
				if (NewSE.ElementType == ElementTypes.Else)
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
			case 3:
				if (NewSE.ElementType == ElementTypes.OpenBlock)
				{
					return AddBlock(new Block(this, engine, HelpfulName, NewSE.LineNumber));
				}
				else if (NewSE.ElementType == ElementTypes.LineFeed)
				{
					return this;
				}
				else if (NewSE.ElementType == ElementTypes.If)
				{
					// An if after else returns to stage 0. AddBlock then stores the next condition
					// and body as further entries of IfBracket and IfTrue, not as IfFalse.
					Position = 0;
					return this;
				}
				else
				{
					IfFalse = new Block(this, true, this.engine, this.HelpfulName, NewSE.LineNumber);
					++Position;
					return IfFalse.AddElement(NewSE, ErrorText);
				}
			case 4:
				// Stage 4: the else body is set, so every further element goes up to Parent.
				return Parent.AddElement(NewSE, ErrorText);
			default:
				return base.AddElement(NewSE, ErrorText);
			}
		}

		public override Nest AddBlock(Nest NewNest)
		{
			// The new child is returned so the caller fills it. At stages 2 and 4 the nest is
			// returned without being stored.
			switch (Position)
			{
			case 0:
				if (NewNest is BracketBlock)
				{
					CurrentIfBracket = (BracketBlock)NewNest;
					if (IfBracket == null)
					{
						IfBracket = new System.Collections.Generic.List<BracketBlock>();
					}
					IfBracket.Add(CurrentIfBracket);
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
					CurrentIfTrue = NewNest;
					if (IfTrue == null)
					{
						IfTrue = new System.Collections.Generic.List<Nest>();
					}
					IfTrue.Add(NewNest);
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
					IfFalse = NewNest;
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
			if (Position == 4)
			{
				return Parent;
			}
			return this;
		}

		public override string ToString(int Indent)
		{
			string Result = null;
			// Returns null until at least one condition and one body exist. For if(a) x else if(b)
			// y else z, the loop writes "if", a and x, then "}else" on its own line before "if", b
			// and y. The tail then adds "}else{", z and the closing brace.
			if ((IfBracket != null) && (IfTrue != null))
			{
				// Indent tabs are prepended to each line. At Indent 0, sIndent stays null, which
				// string concatenation treats as empty.
				string sIndent = null;
				for (int pos = 0; pos < Indent; ++pos)
				{
					sIndent += "\t";
				}
				for (int pos = 0; (pos < IfBracket.Count) && (pos < IfTrue.Count); ++pos)
				{
					if (pos > 0) 
					{
						Result += sIndent + "}else\r\n";
					}
					Result += sIndent + "if" + IfBracket[pos] + "{\r\n";
					Result += IfTrue[pos].ToString(Indent);
				}
				if (IfFalse != null)
				{
					Result = Result + sIndent + "}else{\r\n" ;
					Result += IfFalse.ToString(Indent);
				}
				Result = Result + sIndent + "}\r\n" ;
			}
			return Result;
		}
	}
}
