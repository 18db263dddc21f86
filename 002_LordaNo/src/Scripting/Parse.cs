/*
 * Turns script text into ScriptElements by walking it one character at a time through a small
 * state machine (InCode), feeding each finished token into a nesting tree that starts at the given
 * root block. AddElement stores the nest returned for each token, so later tokens go wherever the
 * previous one left off. The Keywords table maps operator and keyword strings to prototype
 * elements; those marked Single end the current token as soon as they are seen. Problems are
 * collected as localized messages, and Script returns that list, or null when there were none. The
 * static LastElement persists across calls and is used to drop a line feed that follows another
 * line feed.
 */
using PeldeLia;
using PeldeLia.Languages;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LordaNo.Scripting
{
    public sealed class Parse
    {
		private static ScriptElement LastElement;

		private Parse()
		{
		}

		#region "Parser"

		/// <summary>
		/// Convert Text to ScriptElements, ready to Process.
		/// </summary>
		public static List<String> Script(Blocks.Block Root, String ExpressionText, bool BreakOnParse, String HelpfulName)
		{
			// Line counting starts at 1 unless a caller supplies another start.
			return Script( Root,  ExpressionText,  BreakOnParse,  HelpfulName, 1);
		}
		public static List<String> Script(Blocks.Block Root, String ExpressionText, bool BreakOnParse, String HelpfulName, int LineNumber)
		{
			if (!String.IsNullOrEmpty(ExpressionText))
			{
				// The trailing "\r" lets a final word, number or operator finish, since those
				// states only emit when a following character arrives; it also ends a trailing
				// line comment. Empty text runs no loop and returns null. Null text throws on
				// Length inside the try and is reported as an unexpected-character error.
				ExpressionText += "\r";
			}

			// Create a character cursor, based on the type of character that we are 'In Code' ie. we are reading.
			InCode Reading = InCode.None;

			// Create a Text Buffer.	
			HCStringBuilder BufferValue = new HCStringBuilder();

			// Current Root for nesting.
			Blocks.Nest CurrentRoot = Root;
			List<String> ErrorText = new List<String>();

			// C is declared outside the loop so the catch can name the offending character. MaxT
			// is the highest index already counted for line breaks.
			char C = ' ';
			bool InSlashing = false;
			bool QuoteDouble = false;
			int MaxT = -1;
			try
			{
				for (int T = 0; T < ExpressionText.Length; T++)
				{
					C = ExpressionText[T];
					switch (Reading)
					{
						case InCode.None:
							if (Char.IsLetter(C) || C == '_' || (C == '.' && BufferValue.Length > 0))
							{
								BufferValue.Append(C);
								Reading = InCode.Word;
							}
							else if (Char.IsNumber(C) || (C == '.' && BufferValue.Length == 0))
							{
								// A '.' right after ')' or ']' is member access, as in "f().x", so
								// it is emitted as the Dot keyword rather than starting a number
								// such as ".5".
								if (T > 0)
								{
									Char LastChar = ExpressionText[T - 1];
									if (LastChar == ')' || LastChar == ']')
									{
										AddElement(ref  CurrentRoot, GetElement("."), ErrorText, HelpfulName, LineNumber);
										BufferValue.Length = 0;
										Reading = InCode.None;
										break;
									}
								}
								BufferValue.Append(C);
								Reading = InCode.Number;
							}
							else if (C == '/')
							{
								if (ExpressionText.Length > T + 1)
								{
									if (ExpressionText[T + 1] == '/')
									{
										Reading = InCode.Comment;
									}
									else if (ExpressionText[T + 1] == '*')
									{
										Reading = InCode.MultiComment;
									}
									else if (ExpressionText[T + 1] == '=')
									{
										BufferValue.Append(C);
										Reading = InCode.Unknown;
									}
									else
									{
										AddElement(ref CurrentRoot, (ScriptElement)Keywords[ C.ToString()], ErrorText, HelpfulName, LineNumber);
									}
								}
								else
								{
									AddElement(ref CurrentRoot, (ScriptElement)Keywords[ C.ToString()], ErrorText, HelpfulName, LineNumber);
								}
							}
							else if (Keywords.ContainsKey(C.ToString()) && ((ScriptElement)(Keywords[ C.ToString()])).Single)
							{
								AddElement(ref CurrentRoot, (ScriptElement)Keywords[C.ToString()], ErrorText, HelpfulName, LineNumber);
							}
							else if (C == '"')
							{
								QuoteDouble = true;
								Reading = InCode.Quote;
							}
							else if (C == '\'')
							{
								QuoteDouble = false;
								Reading = InCode.Quote;
							}
							else if (C == (char)19)
							{
								// Ignore this one.
							}
							else
							{
								// unknown, start parse as Unknown.
								BufferValue.Append(C);
								Reading = InCode.Unknown;
							}
							break;
						case InCode.Word:
							// Dots stay inside a word, so "a.b.c" becomes one Unknown element
							// unless the whole string is a keyword.
							if (Char.IsLetterOrDigit(C) || C == '_' || C == '.')
							{
								BufferValue.Append(C);
							}
							else
							{
								// GetElement clears the buffer itself. T-- makes the loop read the
								// ending character again in the None state, so it is not lost.
								AddElement(ref  CurrentRoot, GetElement(BufferValue), ErrorText, HelpfulName, LineNumber);
								T--;
								Reading = InCode.None;
							}
							break;
						case InCode.Number:
							// More than one dot is accepted, so "1.2.3" becomes a single Number
							// element.
							if (Char.IsDigit(C) || C == '.')
							{
								BufferValue.Append(C);
							}
							else
							{
								AddElement(ref  CurrentRoot, new ScriptElement(ElementTypes.Number, BufferValue.ToString()), ErrorText, HelpfulName, LineNumber);
								BufferValue.Length = 0;
								T--;
								Reading = InCode.None;
							}
							break;
						case InCode.Unknown:
							// An operator run ends at a letter, digit, '.', '_' or quote. For
							// "a=!b", the buffer "=!" is split into "=" and "!", since "=!" is not
							// a keyword.
							if (Char.IsLetterOrDigit(C) || C == '.' || C == '_' || C == '"' || C == '\'')
							{
								if (BufferValue.Length == 2 && BufferValue.ToString() == "=!")
								{
									AddElement(ref CurrentRoot, GetElement("="), ErrorText, HelpfulName, LineNumber);
									AddElement(ref CurrentRoot, GetElement("!"), ErrorText, HelpfulName, LineNumber);
								}
								else
								{
										//Minus check 1
										if (BufferValue.Length > 1 && BufferValue[BufferValue.Length - 1] == '-')
										{
											BufferValue.Length -= 1;
											AddElement(ref CurrentRoot, GetElement(BufferValue), ErrorText, HelpfulName, LineNumber);
											BufferValue.Length = 0;
											BufferValue.Append('-');
										}
										AddElement(ref CurrentRoot, GetElement(BufferValue), ErrorText, HelpfulName, LineNumber);
								}
								BufferValue.Length = 0;
								T--;
								Reading = InCode.None;
							}
							else if (Keywords.ContainsKey(C.ToString()) && ((ScriptElement)(Keywords[ C.ToString()])).Single)
							{
								AddElement(ref CurrentRoot, GetElement(BufferValue), ErrorText, HelpfulName, LineNumber);
								BufferValue.Length = 0;
								AddElement(ref CurrentRoot, (ScriptElement)Keywords[C.ToString()], ErrorText, HelpfulName, LineNumber);
								Reading = InCode.None;
							}
							else
							{
								BufferValue.Append(C);
							}
							break;
						case InCode.Quote:
							// Handles the character after a backslash: named escapes map to
							// control characters, and any other character, including either quote
							// kind and the backslash, is kept literally.
							if (InSlashing)
							{
								switch (C)
								{
									case 'r':
										BufferValue.Append((char)13);
										break;
									case 't':
										BufferValue.Append((char)9);
										break;
									case 'u':
										if (ExpressionText.Length > T + 4)
										{
											BufferValue.Append(GetUnicode(ExpressionText.Substring(T + 1, 4)));
											T += 4;
										}
										break;
									case 'v':
										BufferValue.Append((char)0xb);
										break;
									default:
										switch (C)
										{
											case 'b':
												BufferValue.Append('\b');
												break;
											case 'n':
												BufferValue.Append('\n');
												break;
											case 'f':
												BufferValue.Append('\f');
												break;
											case '\"':
												BufferValue.Append('"');
												break;
											case '\'':
												BufferValue.Append('\'');
												break;
											case '\\':
												BufferValue.Append('\\');
												break;
											default:
												BufferValue.Append(C);
												break;
										}
										break;
								}
								InSlashing = false;
							}
							else if (QuoteDouble && C == '"' || !QuoteDouble && C == '\'')
							{
								AddElement(ref CurrentRoot, new ScriptElement(ElementTypes.String, BufferValue.ToString()), ErrorText, HelpfulName, LineNumber);
								BufferValue.Length = 0;
								Reading = InCode.None;
							}
							else if (C == '\\')
							{
								InSlashing = true;
							}
							else
							{
								BufferValue.Append(C);
							}
							break;
						case InCode.Comment:
							// The newline that ends a line comment is consumed here and produces
							// no LineFeed element, though it is still counted as a line below.
							if (C == '\r' || C == '\n')
							{
								Reading = InCode.None;
							}
							break;
						case InCode.MultiComment:
							if (C == '*' && T + 1 < ExpressionText.Length && ExpressionText[T + 1] == '/')
							{
								T += 1;
								Reading = InCode.None;
							}
							break;
					}
					// Because T-- re-reads characters, MaxT makes sure each '\r' is counted only
					// once. Only '\r' advances LineNumber, so text using bare '\n' breaks keeps
					// reporting its starting line.
					if (T > MaxT)
					{
						MaxT = T;
						if (C == '\r')
						{
							LineNumber += 1;
						}
					}
				}
			}
			catch (Exception)
			{
				// AddElement records its own message before rethrowing, so this generic
				// "unexpected" message is added only when nothing was recorded. It names the
				// pending buffer, or the current character when the buffer is empty. Parsing stops
				// at the first exception.
				if (ErrorText.Count == 0)
				{
					String Name = BufferValue.ToString();
					if (Name.Length == 0)
					{
						ErrorText.Add((string)new LangText("~ErrorUnexpected," + C) + " (" + Lang.Parse(HelpfulName) + " : " + Lang.Get("LineNumber") + " " + LineNumber + ") ");
					}
					else
					{
						ErrorText.Add((string)new LangText("~ErrorUnexpected," + Name) + " (" + Lang.Parse(HelpfulName) + " : " + Lang.Get("LineNumber") + " " + LineNumber + ") ");
					}
				}
			}

			// If not try to intrepret, else compare new block statement to root to see if it is equal.
			if (ErrorText.Count == 0)
			{
				// When the final nest differs from the root, the text is accepted only if that
				// nest is a direct child of the root and reports CanEnd; otherwise a missing
				// closing bracket is reported.
				Root.FixBrackets();
				if ((Root != CurrentRoot))
				{
					if (CurrentRoot.Parent != Root || !CurrentRoot.CanEnd)
					{
						ErrorText.Add((string)new LangText("~ErrorClosingBracketNotFound") + " (" + Lang.Parse(HelpfulName) + " : " + Lang.Get("LineNumber") + " " + LineNumber + ") ");
					}
				}

			}

			if (ErrorText.Count > 0)
			{
				return ErrorText;
			}
			else
			{
				// Success is signalled by null, not by an empty list.
				return null;
			}
		}
		#endregion
		/// <summary>
		/// Stamps the line number and helpful name on the element, then replaces B with the nest
		/// that B.AddElement returns, so the caller's CurrentRoot moves as blocks open and close.
		/// </summary>
		private static void AddElement(ref Blocks.Nest B, ScriptElement E, List<String> ErrorText, String HelpfulName, int LineNumber)
		{
			E.LineNumber = LineNumber;
			E.HelpfulName = HelpfulName;
			// LastElement is a struct; until the first element is accepted in the process it is
			// Empty, so a leading line feed is accepted.
			if (E.ElementType != ElementTypes.Empty && (E.ElementType != ElementTypes.LineFeed || LastElement.ElementType != ElementTypes.LineFeed))
			{
				// A null nest is reported as an unexpected element without throwing, and parsing
				// continues.
				if (B == null)
				{
					ErrorText.Add((string)new LangText("~ErrorUnexpected," + E) + " (" + Lang.Parse(E.HelpfulName) + " : " + Lang.Get("LineNumber") + " " + E.LineNumber + ") ");
				}
				else
				{
					try
					{
						B = B.AddElement(E, ErrorText);
						LastElement = E;
					}
					catch (Exception E1)
					{
						ErrorText.Add(E1.Message + " (" + Lang.Parse(E.HelpfulName) + " : " + Lang.Get("LineNumber") + " " + E.LineNumber + ") ");
						// Rethrowing stops the character loop in Script, whose catch then adds no
						// second message because ErrorText is no longer empty.
						throw E1;
					}
				}
			}

		}
		/// <summary>
		/// Escapes backslash, double quote and the control characters \b \t \n \v \f \r so the
		/// result can sit inside a double-quoted script string, for example a"b becomes a\"b.
		/// Single quotes are left as they are.
		/// </summary>
		public static String Encode(String Value)
		{
			HCStringBuilder S = new HCStringBuilder();
			for (int X = 0; X < Value.Length; X++)
			{
				switch (Value[X])
				{
					case '\\':
						S.Append("\\\\");
						break;
					case '"':
						S.Append("\\\"");
						break;
					case '\b':
						S.Append("\\b");
						break;
					case '\t':
						S.Append("\\t");
						break;
					case '\n':
						S.Append("\\n");
						break;
					case '\v':
						S.Append("\\v");
						break;
					case '\f':
						S.Append("\\f");
						break;
					case '\r':
						S.Append("\\r");
						break;
					default:
						S.Append(Value[X]);
						break;
				}
			}
			return S.ToString();
		}
		/// <summary>
		/// Reads hex digits from the right, multiplying Base by 16 each step: "00e9" gives 9 +
		/// 14*16 = 233. Characters that are not hex digits count as 0.
		/// </summary>
		private static char GetUnicode(String Text)
		{
			int Answer = 0;
			int Base = 1;
			for (int X = 0; X < Text.Length; X++)
			{
				int C = Text[Text.Length - X - 1];
				int Value = 0;
				if (C > 47 && C < 58)
				{
					Value = C - 48;
				}
				if (C > 64 && C < 71)
				{
					Value = C - 55;
				}
				if (C > 96 && C < 103)
				{
					Value = (C - 97) + 10;
				}
				Answer += Base * Value;
				Base *= 16;
			}
            return (char)Answer;
		}
		/// <summary>
		/// Returns the keyword prototype for V, or a new Unknown element that carries the text.
		/// </summary>
		private static ScriptElement GetElement(String V){
			if (Keywords.ContainsKey(V))
			{
				return (ScriptElement)Keywords[V];
			}
			else
			{
				return new ScriptElement(ElementTypes.Unknown, V);
			}
		}
		/// <summary>
		/// Clears the buffer as a side effect, which is why several callers do not reset
		/// BufferValue themselves.
		/// </summary>
		private static ScriptElement GetElement(HCStringBuilder Value)
		{
			String V = Value.ToString();
			Value.Length = 0;
			if (Keywords.ContainsKey(V))
			{
				return (ScriptElement)Keywords[V];
			}
			else
			{
				return new ScriptElement(ElementTypes.Unknown, V);
			}
		}

		/// <summary>
		/// Characters that either cause it to end/start elements.
		/// </summary>
		private static Hashtable Keywords = GetKeywords();
		private static Hashtable GetKeywords(){
			 Hashtable ReturnValue = new Hashtable();

			// '\r' and '\n' both map to LineFeed, so "\r\n" yields two LineFeeds in a row and
			// AddElement drops the second.
			ReturnValue.Add(" ", new ScriptElement(ElementTypes.Empty, true));
			ReturnValue.Add("\r", new ScriptElement(ElementTypes.LineFeed, true));
			ReturnValue.Add("\n", new ScriptElement(ElementTypes.LineFeed, true));
			ReturnValue.Add("\t", new ScriptElement(ElementTypes.Empty, true));
			ReturnValue.Add("{", new ScriptElement(ElementTypes.OpenBlock, true));
			ReturnValue.Add("}", new ScriptElement(ElementTypes.CloseBlock, true));
			ReturnValue.Add("(", new ScriptElement(ElementTypes.OpenBracket, true));
			ReturnValue.Add(")", new ScriptElement(ElementTypes.CloseBracket, true));
			ReturnValue.Add("[", new ScriptElement(ElementTypes.OpenArray, true));
			ReturnValue.Add("]", new ScriptElement(ElementTypes.CloseArray, true));
			ReturnValue.Add("=", new ScriptElement(ElementTypes.SetVariable, "="));
			ReturnValue.Add("+=", new ScriptElement(ElementTypes.SetVariable, "+="));
			ReturnValue.Add("-=", new ScriptElement(ElementTypes.SetVariable, "-="));
			ReturnValue.Add("*=", new ScriptElement(ElementTypes.SetVariable, "*="));
			ReturnValue.Add("%=", new ScriptElement(ElementTypes.SetVariable, "%="));
			ReturnValue.Add("<<=", new ScriptElement(ElementTypes.SetVariable, "<<="));
			ReturnValue.Add(">>=", new ScriptElement(ElementTypes.SetVariable, ">>="));
			ReturnValue.Add(">>>=", new ScriptElement(ElementTypes.SetVariable, ">>>="));
			ReturnValue.Add("&=", new ScriptElement(ElementTypes.SetVariable, "&="));
			ReturnValue.Add("|=", new ScriptElement(ElementTypes.SetVariable, "|="));
			ReturnValue.Add("^=", new ScriptElement(ElementTypes.SetVariable, "^="));
			ReturnValue.Add("/=", new ScriptElement(ElementTypes.SetVariable, "/="));
			ReturnValue.Add(";", new ScriptElement(ElementTypes.EndOfLine, true));
			ReturnValue.Add(",", new ScriptElement(ElementTypes.Comma, true));
			ReturnValue.Add("+", new ScriptElement(ElementTypes.Plus));
			ReturnValue.Add("-", new ScriptElement(ElementTypes.Minus));
			ReturnValue.Add("*", new ScriptElement(ElementTypes.Times));
			ReturnValue.Add("/", new ScriptElement(ElementTypes.Divide));
			ReturnValue.Add(":", new ScriptElement(ElementTypes.Colon, true));
			ReturnValue.Add("switch", new ScriptElement(ElementTypes.Switch));
			ReturnValue.Add("default", new ScriptElement(ElementTypes.DefaultCase));
			ReturnValue.Add("break", new ScriptElement(ElementTypes.Break));
			ReturnValue.Add("return", new ScriptElement(ElementTypes.Return));
			ReturnValue.Add("function", new ScriptElement(ElementTypes.Function));
			ReturnValue.Add("==", new ScriptElement(ElementTypes.CompareEquals));
			ReturnValue.Add("if", new ScriptElement(ElementTypes.If));
			ReturnValue.Add("&", new ScriptElement(ElementTypes.CompareBitwiseAnd));
			ReturnValue.Add("?", new ScriptElement(ElementTypes.Conditional, true));
			ReturnValue.Add("var", new ScriptElement(ElementTypes.Variable));
			ReturnValue.Add("<", new ScriptElement(ElementTypes.CompareLessThan));
			ReturnValue.Add(">", new ScriptElement(ElementTypes.CompareMoreThan));
			ReturnValue.Add("else", new ScriptElement(ElementTypes.Else));
			ReturnValue.Add("!=", new ScriptElement(ElementTypes.CompareNotEquals));
			ReturnValue.Add("<=", new ScriptElement(ElementTypes.CompareLessThanEquals));
			ReturnValue.Add(">=", new ScriptElement(ElementTypes.CompareMoreThanEquals));
			ReturnValue.Add("!", new ScriptElement(ElementTypes.LogicalNot));
			ReturnValue.Add("for", new ScriptElement(ElementTypes.For));
			ReturnValue.Add("new", new ScriptElement(ElementTypes.New));
			ReturnValue.Add("|", new ScriptElement(ElementTypes.CompareBitwiseOr));
			ReturnValue.Add(".", new ScriptElement(ElementTypes.Dot, true));
			ReturnValue.Add("with", new ScriptElement(ElementTypes.With));
			ReturnValue.Add("%", new ScriptElement(ElementTypes.Modulus));
			ReturnValue.Add("&&", new ScriptElement(ElementTypes.CompareLogicalAnd));
			ReturnValue.Add("||", new ScriptElement(ElementTypes.CompareLogicalOr));
			ReturnValue.Add("~", new ScriptElement(ElementTypes.Not, true));
			ReturnValue.Add("^", new ScriptElement(ElementTypes.Xor));
			ReturnValue.Add("<<", new ScriptElement(ElementTypes.LeftShift));
			ReturnValue.Add(">>", new ScriptElement(ElementTypes.RightShift));
			ReturnValue.Add(">>>", new ScriptElement(ElementTypes.RightShiftUnsigned));
			ReturnValue.Add("typeof", new ScriptElement(ElementTypes.TypeOf));
			ReturnValue.Add("delete", new ScriptElement(ElementTypes.Delete));
			ReturnValue.Add("void", new ScriptElement(ElementTypes.Void));
			ReturnValue.Add("--", new ScriptElement(ElementTypes.Decrement));
			ReturnValue.Add("++", new ScriptElement(ElementTypes.Increment));
			ReturnValue.Add("===", new ScriptElement(ElementTypes.Identity));
			ReturnValue.Add("!==", new ScriptElement(ElementTypes.NonIdentity));
			ReturnValue.Add("continue", new ScriptElement(ElementTypes.Continue));
			ReturnValue.Add("do", new ScriptElement(ElementTypes.Do));
			ReturnValue.Add("while", new ScriptElement(ElementTypes.While));
			ReturnValue.Add("in", new ScriptElement(ElementTypes.In));
			ReturnValue.Add("throw", new ScriptElement(ElementTypes.Throw));
			ReturnValue.Add("undefined", new ScriptElement(ElementTypes.Undefined));
			ReturnValue.Add("try", new ScriptElement(ElementTypes.Try));
			ReturnValue.Add("catch", new ScriptElement(ElementTypes.Catch));
			ReturnValue.Add("finally", new ScriptElement(ElementTypes.Finally));
			ReturnValue.Add("case", new ScriptElement(ElementTypes.Case));

			// true and false become Boolean elements that carry their text.
			ReturnValue.Add("true", new ScriptElement(ElementTypes.Boolean, "true"));
			ReturnValue.Add("false", new ScriptElement(ElementTypes.Boolean, "false"));
			return ReturnValue;
		}
		public enum InCode
		{
			None,
			Word,
			Number,
			Quote,
			Unknown,
			Comment,
			MultiComment
		}
	}
}
