/*
 * Parses the contents of one pair of round brackets in one of four modes chosen by
 * BracketBlockType: a plain grouped expression, a function's parameter-name list, a function
 * call's arguments, or a for header. AddElement receives the bracket's tokens one at a time and
 * returns the nest that should receive the next token. Each argument or header section gets its
 * own child nest, and later tokens go to CurrentExpression, the nest returned by the last
 * AddElement call. A close bracket at this bracket's own level hands control back through
 * Parent.EndOfBlock(). ForBlock and FunctionDeclaration switch BracketBlockType to For or Function
 * when their AddBlock takes the block.
 */
using System.Collections.Generic;

using LordaNo.Scripting.Objects.Errors;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Blocks
{
	public sealed class BracketBlock : BlockBase
	{
		/// <summary>
		/// Set once an in keyword is seen at the top of a for header; it stops an empty third
		/// section from being added when the bracket closes.
		/// </summary>
		public bool ForIn = false;
		private Nest CurrentExpression = null; // Currently being added to
		/// <summary>
		/// Current and CurrentParent compare against this to tell whether a comma, semicolon or
		/// close bracket sits at this bracket's own level.
		/// </summary>
		private Nest BaseExpression = null; // Start of expression
		/// <summary>
		/// True while the current for-header section already has a child nest. When a section ends
		/// with this false, an empty BlockBase is added so each section keeps its slot.
		/// </summary>
		private bool AddedToFor = false;

		public BracketBlockTypes BracketBlockType = BracketBlockTypes.FunctionCall;

		public BracketBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{ }

		/// <summary>
		/// Every argument or part of a for header is fixed, not only the last one read.
		/// </summary>
		public override void FixBrackets()
		{
			base.FixBrackets();
		}

		/// <summary>
		/// True when the nest being filled, after skipping bracket wrappers, is BaseExpression
		/// itself, so a separator belongs to this bracket and not to a nested one. Before any
		/// element, both fields are null and this is true, which lets () close at once.
		/// </summary>
		private bool Current
		{
			get
			{
				if (FindCurrent() == BaseExpression)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Walks up from CurrentExpression past EBracketBlock and BoolBracketBlock parents and
		/// returns the first other nest, or null if CurrentExpression is null.
		/// </summary>
		private Nest FindCurrent()
		{
			Nest Parent = CurrentExpression;
			while (Parent is EBracketBlock ||
				Parent is BoolBracketBlock)
			{
				Parent = Parent.Parent;
			}
			return Parent;
		}
		/// <summary>
		/// True when the nest found by FindCurrent is a direct child of BaseExpression; used in the
		/// for header, where the first token's nest may sit one level under the UnknownBlock.
		/// </summary>
		private bool CurrentParent
		{
			get
			{
				if (FindCurrent().Parent == BaseExpression)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Returns the nest that should receive the next token: this block while it is still open,
		/// or the result of Parent.EndOfBlock() once the close bracket is read at its own level.
		/// </summary>
		public override Nest AddElement(ScriptElement NewSE, List<string> ErrorText)
		{
			Nest RetVal = this;
			switch (BracketBlockType)
			{
				case BracketBlockTypes.Normal:
					{
						if (Current && NewSE.ElementType == ElementTypes.CloseBracket)
						{
							RetVal = Parent.EndOfBlock();
						}
						else
						{
							// Position 0 means no expression yet: the first element creates the
							// child nest, and later ones go to whatever nest that call returned.
							if (Position == 0)
							{
								BaseExpression = new BlockBase(this, engine, HelpfulName, NewSE.LineNumber);
								CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
								AddBlock(BaseExpression);
								Position++;
							}
							else
							{
								CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
							}
						}
						break;
					}
				case BracketBlockTypes.Function:// The function declaration, only
					{
						if (Current && NewSE.ElementType == ElementTypes.CloseBracket)
						{
							RetVal = Parent.EndOfBlock();
						}
						else
						{
							// Names and commas must alternate. A name (Unknown) moves Position
							// from 0 to 1 and is stored directly in this block, and a comma moves
							// it back; for (a, b): a gives 1, the comma gives 0, b gives 1, then )
							// closes.
							if (Position == 0)
							{
								if (NewSE.ElementType == ElementTypes.Unknown)
								{
									Position = 1;
									base.AddElement(NewSE, ErrorText);
								}
								else
								{
									throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableNameNotFound"), engine));
								}
							}
							else
							{
								if (NewSE.ElementType == ElementTypes.Comma)
								{
									Position = 0;
								}
								else
								{
									throw new ErrorException(new ErrorObject(new LangText("~ErrorCommaNotFound"), engine));
								}
							}
						}
						break;
					}
				case BracketBlockTypes.FunctionCall: // The function call, including parameters
					{
						if (Current && NewSE.ElementType == ElementTypes.CloseBracket)
						{
							// Position 0 with arguments already stored means the last token was a
							// top-level comma, as in (x,); the error is recorded but the bracket
							// still closes.
							if (Position == 0 && Count > 0)
							{
                                ErrorText.Add((string)new LangText("~ErrorUnexpected,)") + " (" + Lang.Parse(NewSE.HelpfulName) + " : "
                                    + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") ");
							}
							RetVal = Parent.EndOfBlock();
						}
						else
						{
							// A line feed or semicolon inside call brackets is reported and
							// dropped, and parsing stays in this bracket.
							if (NewSE.ElementType == ElementTypes.LineFeed)
							{
								ErrorText.Add((string)new LangText("~ErrorUnexpectedEndOfLine") + " (" + Lang.Parse(NewSE.HelpfulName) + " : "
                                    + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") ");
								return this;
							}
							if (NewSE.ElementType == ElementTypes.EndOfLine)
							{
								ErrorText.Add((string)new LangText("~ErrorUnexpectedInBracket,;") + " (" + Lang.Parse(NewSE.HelpfulName) + " : "
                                    + Lang.Get("LineNumber") + " " + NewSE.LineNumber + ") ");
								return this;
							}
							// Each argument gets its own BlockBase child, and a top-level comma
							// resets Position so the next token starts a new one. (x, y+1) gives
							// two children, which ToString joins with a comma.
							if (Position == 0)
							{
								BaseExpression = new BlockBase(this, engine, HelpfulName, NewSE.LineNumber);
								CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
								AddBlock(BaseExpression);
								Position++;
							}
							else
							{
								if (NewSE.ElementType == ElementTypes.Comma && Current)
								{
									Position = 0;
								}
								else
								{
									CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
								}
							}
						}
						break;
					}
				// Positions in a for header: 0–1 the first section, 2–3 the condition, 4–5 the
				// comma-separated steps, 6–7 the collection after in.
				case BracketBlockTypes.For:
					{
						if (Current && NewSE.ElementType == ElementTypes.CloseBracket)
						{
							// Adds an empty last section when none was started, so for(;;) ends
							// with three children, one empty block per section.
							if (!AddedToFor && !ForIn)
							{
								AddBlock(new BlockBase(this, engine, HelpfulName, NewSE.LineNumber));
							}
							RetVal = Parent.EndOfBlock();
						}
						else
						{
							switch (Position)
							{
								case 0:
									{
										if (NewSE.ElementType == ElementTypes.EndOfLine)
										{
											Position = 2;
											if (!AddedToFor)
											{
												AddBlock(new BlockBase(this, engine, HelpfulName, NewSE.LineNumber));
											}
											AddedToFor = false;
										}
										else
										{
											// A first token that is a name or an open bracket
											// starts an UnknownBlock; any other token starts a
											// plain BlockBase.
											if (NewSE.ElementType == ElementTypes.Unknown ||
												NewSE.ElementType == ElementTypes.OpenBracket)
											{
												BaseExpression = new UnknownBlock(this, HelpfulName, NewSE.LineNumber);
												CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
												AddBlock(BaseExpression);
												Position = 1;
												AddedToFor = true;
											}
											else
											{
												BaseExpression = new BlockBase(this, engine, HelpfulName, NewSE.LineNumber);
												CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
												AddBlock(BaseExpression);
												Position = 1;
												AddedToFor = true;
											}
										}
										break;
									}
								case 1:
									{
										// The separator counts only when it is at this header's
										// own level or one level below the UnknownBlock; otherwise
										// it belongs to a nested expression.
										if (NewSE.ElementType == ElementTypes.EndOfLine &&
											(Current || CurrentParent))
										{
											Position = 2;
											AddedToFor = false;
										}
										else
										{
											// An in keyword turns the header into a for-in: the
											// name part stays as the first child, and the rest
											// becomes the collection expression.
											if (NewSE.ElementType == ElementTypes.In &&
												(Current || CurrentParent))
											{
												Position = 6;
												AddedToFor = false;
												ForIn = true;
											}
											else
											{
												CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
											}
										}
										break;
									}
								case 2:
									{
										// An immediate semicolon means an empty condition,
										// recorded as an empty BlockBase.
										if (NewSE.ElementType == ElementTypes.EndOfLine)
										{
											Position = 4;
											if (!AddedToFor)
											{
												AddBlock(new BlockBase(this, engine, HelpfulName, NewSE.LineNumber));
											}
											AddedToFor = false;
										}
										else
										{
											{
												BaseExpression = new BlockBase(this, engine, HelpfulName, NewSE.LineNumber);
												CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
												AddBlock(BaseExpression);
												AddedToFor = false;
											}
											Position = 3;
										}
										break;
									}
								case 3:
									{
										if (NewSE.ElementType == ElementTypes.EndOfLine && Current)
										{
											Position = 4;
										}
										else
										{
											CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
										}
										break;
									}
								case 4:
									{
										{
											if (NewSE.ElementType == ElementTypes.Unknown ||
												NewSE.ElementType == ElementTypes.OpenBracket)
											{
												BaseExpression = new UnknownBlock(this, HelpfulName, NewSE.LineNumber);
												CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
												// BaseExpression is reassigned to the nest returned
												// for the first token, so Current measures commas
												// against that nest; a header ending i++, j++ gives
												// one child per step.
												BaseExpression = CurrentExpression;
												AddBlock(BaseExpression);
												Position = 5;
												AddedToFor = true;
											}
											else
											{
												BaseExpression = new BlockBase(this, engine, HelpfulName, NewSE.LineNumber);
												CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
												BaseExpression = CurrentExpression;
												AddBlock(BaseExpression);
												Position = 5;
												AddedToFor = true;
											}
										}
										break;
									}
								case 5:
									{
										// A top-level comma goes back to Position 4 so the next
										// token starts another step expression.
										if (NewSE.ElementType == ElementTypes.Comma && Current)
										{
											Position = 4;
										}
										else
										{
											CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
										}
										break;
									}
								case 6:
									{
										{
											// Everything after in goes into one BlockBase, so the
											// collection expression forms the last child.
											BaseExpression = new BlockBase(this, engine, HelpfulName, NewSE.LineNumber);
											CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
											AddBlock(BaseExpression);
											Position = 7;
										}
										break;
									}
								case 7:
									{
										CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
										break;
									}
							}
						}
						break;
					}
			}
			return RetVal;
		}

		/// <summary>
		/// Writes the bracket back out as source text; the for form drops one trailing comma from
		/// the base text.
		/// </summary>
		public override string ToString(int Indent)
		{
			switch (BracketBlockType)
			{
				case BracketBlockTypes.For:
					{
						string ReturnValue = base.ToString(Indent);
						if (ReturnValue.Length > 0 && ReturnValue[ReturnValue.Length -1] == ',')
						{
							ReturnValue = ReturnValue.Substring(0, ReturnValue.Length - 1);
						}
						return "(" + ReturnValue + ")";
					}
				case BracketBlockTypes.FunctionCall:
					{
						// Functions take individual parameters
						string RetVal = string.Empty;
						// Joins the stored arguments with commas: two children x and y give (x,y).
						for (int loop = 0; loop < Count; loop++)
						{
							RetVal += Element(loop);
							if (loop < Count - 1)
							{
								RetVal += ",";
							}
						}
						return "(" + RetVal + ")";
					}
				default:
					{
						return "(" + base.ToString(Indent) + ")";
					}
			}
		}
	}
}
