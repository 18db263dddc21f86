/*
 * Parses a for loop: the header bracket, then a braced or single-statement body. AddBlock takes
 * the bracket at Position 0, switches it to For mode and stores it in ForBracket, then takes the
 * body block at Position 1. EndOfBlock keeps returning this block until the body is stored, so the
 * header's close bracket hands tokens back here for the body.
 */
using LordaNo.Scripting.Objects.Errors;
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Blocks
{
	public sealed class ForBlock : BlockBase
	{
		public Block WhileTrue = null;
		public BracketBlock ForBracket = null;

		public ForBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{ }

		public override void FixBrackets()
		{
			if (WhileTrue != null)
			{
				WhileTrue.FixBrackets();
			}
			if (ForBracket != null)
			{
				ForBracket.FixBrackets();
			}
			base.FixBrackets();
		}

		public override Nest AddElement(ScriptElement NewSE, System.Collections.Generic.List<string> ErrorText)
		{
			switch (Position)
			{
				case 1:
					{
						if (NewSE.ElementType == ElementTypes.OpenBlock)
						{
							return AddBlock(new Block(this, engine, HelpfulName, LineNumber));
						}
						else
						{
							if (NewSE.ElementType == ElementTypes.LineFeed)
							{
								return this;
							}
						}
						// A token other than a brace or line feed starts a one-statement body.
						WhileTrue = new Block(this, true, engine, HelpfulName, LineNumber);
						Position++;
						return WhileTrue.AddElement(NewSE, ErrorText);
					}
				// Once the body is stored, tokens belong to the enclosing nest.
				case 2:
					return Parent.AddElement(NewSE, ErrorText);
				default:
					return base.AddElement(NewSE, ErrorText);
			}
		}

		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
				case 0:
					if (NewNest is BracketBlock)
					{
						ForBracket = (BracketBlock)NewNest;
						ForBracket.BracketBlockType = BracketBlockTypes.For;
						Position++;
					}
					else
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					}
					break;
				case 1:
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
			}
			return NewNest;
		}

		/// <summary>
		/// At Position 2 the loop is complete and control goes to the parent; before that, parsing
		/// stays here, as after the ) of the header at Position 1.
		/// </summary>
		public override Nest EndOfBlock()
		{
			if (Position == 2)
			{
				return Parent;
			}
			else
			{
				return this;
			}
		}
		
		/// <summary>
		/// Returns null while no body exists.
		/// </summary>
		public override string ToString(int Indent)
		{
			if (WhileTrue != null)
			{
				string Indenter = null;
				for (int loop = 0; loop < Indent; loop++)
				{
					Indenter = Indenter + "\t";
				}
				string RetVal = Indenter + "for " + ForBracket + "{\r\n";
				RetVal += WhileTrue.ToString(Indent);
				RetVal += Indenter + "}\r\n";
				return RetVal;
			}
			else
			{
				return null;
			}
		}
	}
}
