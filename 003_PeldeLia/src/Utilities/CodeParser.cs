/*
 * Tags each character of source text with a CharTypes value so a caller can colour it by kind:
 * string, comment, keyword, symbol or plain. Each public string entry point follows the same path:
 * GetLines splits the text, one of four scanners (script, CSS, HTML, XML) sets types in place
 * through StringPlus.SetType, and JoinLines rebuilds one StringPlus. Every scanner walks the
 * characters with a single state variable, so an open string or block comment carries over into
 * the next line. The keyword tables are static dictionaries, filled on first use and shared by all
 * calls. Words added through AddExtraWords stay for all later script scans.
 */
using System;
using System.Collections.Generic;

namespace PeldeLia.Utilities
{
	/// <summary>
	/// Syntax highlighter
	/// </summary>
	public class CodeParser
	{
		/// <summary>
		/// Built on first use by LoadScriptWords and read by both ParseScript and ParseHTML. Only
		/// the keys are looked up, with ContainsKey; the bool values are never read. Lookups are
		/// case-sensitive, so "Var" is not a keyword.
		/// </summary>
		private static Dictionary<string, bool> MyScriptWords;
		/// <summary>
		/// Filled inside ParseCSS itself on its first call. Its keys may contain '-', because the
		/// CSS scanner keeps hyphens inside a word.
		/// </summary>
		private static Dictionary<string, bool> MyCSSWords;
		/// <summary>
		/// Holds built-in object names plus any words from AddExtraWords. ParseScript reads this
		/// table, but the CSS and HTML scanners never consult it.
		/// </summary>
		private static Dictionary<string, bool> MyCustomWords;


		/// <summary>
		///  Constructor
		/// </summary>
		public CodeParser()
		{
			
		}

		/// <summary>
		/// Load the Extended Words Table
		/// </summary>
		private static void LoadCustomWords()
		{
			// The null check makes this run once per process. A later call therefore keeps every
			// word that AddExtraWords has already added, rather than rebuilding the table.
			if (MyCustomWords == null)
			{
				MyCustomWords = new Dictionary<string, bool>();
				MyCustomWords.Add("Array", true);
				MyCustomWords.Add("Date", true);
				MyCustomWords.Add("RegExp", true);
				MyCustomWords.Add("Object", true);
				MyCustomWords.Add("Number", true);
				MyCustomWords.Add("String", true);
				MyCustomWords.Add("Boolean", true);
				MyCustomWords.Add("document", true);
				MyCustomWords.Add("navigator", true);
				MyCustomWords.Add("Math", true);
			}
		}


		/// <summary>
		/// Addition Custom Words
		/// </summary>
		/// <param name="W"></param>
		public static void AddExtraWords(string[] W)
		{
			// The built-in table must exist before extra words are added. If AddExtraWords created
			// an empty dictionary itself, LoadCustomWords would later skip it as non-null, and the
			// built-in names would never be added.
			LoadCustomWords();
			for (int i = 0; i < W.Length; i++)
			{
				// Setting by key keeps a duplicate as a single entry, so passing a built-in word
				// such as "Math", or calling twice with the same word, is accepted. A null array
				// throws before any word is added.
				MyCustomWords[W[i]] = true;
			}
		}

		/// <summary>
		/// Load the Script Words Table
		/// </summary>
		private static void LoadScriptWords()
		{
			// Lazy and idempotent: once the table exists, later calls return at once. That lets
			// ParseScript and ParseHTML each call it without checking whether the other already
			// has.
			if (MyScriptWords == null)
			{
				MyScriptWords = new Dictionary<string, bool>();
				MyScriptWords.Add("var", true);
				MyScriptWords.Add("new", true);
				MyScriptWords.Add("for", true);
				MyScriptWords.Add("if", true);
				MyScriptWords.Add("do", true);
				MyScriptWords.Add("while", true);
				MyScriptWords.Add("switch", true);
				MyScriptWords.Add("case", true);
				MyScriptWords.Add("break", true);
				MyScriptWords.Add("default", true);
				MyScriptWords.Add("try", true);
				MyScriptWords.Add("catch", true);
				MyScriptWords.Add("else", true);
				MyScriptWords.Add("function", true);
				MyScriptWords.Add("continue", true);
				MyScriptWords.Add("label", true);
				MyScriptWords.Add("return", true);
				MyScriptWords.Add("this", true);
				MyScriptWords.Add("throw", true);

				MyScriptWords.Add("null", true);
				MyScriptWords.Add("undefined", true);
				MyScriptWords.Add("alert", true);
				MyScriptWords.Add("confirm", true);

				MyScriptWords.Add("NaN", true);
				MyScriptWords.Add("Infinity", true);
				MyScriptWords.Add("parseFloat", true);
				MyScriptWords.Add("parseInt", true);
				MyScriptWords.Add("prompt", true);
				MyScriptWords.Add("escape", true);
				MyScriptWords.Add("unescape", true);
				MyScriptWords.Add("isFinite", true);
				MyScriptWords.Add("isNaN", true);
				MyScriptWords.Add("encodeURI", true);
				MyScriptWords.Add("decodeURI", true);
				MyScriptWords.Add("encodeURIComponent", true);
				MyScriptWords.Add("decodeURIComponent", true);

				MyScriptWords.Add("typeof", true);
				MyScriptWords.Add("delete", true);
				MyScriptWords.Add("void", true);
				MyScriptWords.Add("finally", true);

				MyScriptWords.Add("true", true);
				MyScriptWords.Add("false", true);

				MyScriptWords.Add("with", true);
				MyScriptWords.Add("in", true);
			}

		}

		/// <summary>
		/// Parse Javascript code 
		/// </summary>
		/// <param name="Text"></param>
		/// <returns></returns>
		public static StringPlus ParseScript(String Text)
		{
			// The string and List<StringPlus> overloads share a name, so overload resolution picks
			// the in-place scanner here. The lines are typed in place, so the same list objects
			// are then joined.
			List<StringPlus> MyLines = GetLines(Text);
			ParseScript(MyLines);
			return JoinLines(MyLines);
		}

		/// <summary>
		/// Parse XML
		/// </summary>
		/// <param name="Text"></param>
		/// <returns></returns>
		public static StringPlus ParseXML(String Text)
		{
			// The XML scanner uses no word table, so nothing needs loading before the in-place
			// pass.
			List<StringPlus> MyLines = GetLines(Text);
			ParseXML(MyLines);

			return JoinLines(MyLines);
		}

		/// <summary>
		/// Parse CSS
		/// </summary>
		/// <param name="Text"></param>
		/// <returns></returns>
		public static StringPlus ParseCSS(String Text)
		{
			List<StringPlus> MyLines = GetLines(Text);
			ParseCSS(MyLines);

			return JoinLines(MyLines);
		}

		/// <summary>
		/// Parse HTML
		/// </summary>
		/// <param name="Text"></param>
		/// <returns></returns>
		public static StringPlus ParseHTML(String Text)
		{
			List<StringPlus> MyLines = GetLines(Text);
			ParseHTML(MyLines);

			return JoinLines(MyLines);
		}

		/// <summary>
		/// Join the lines into a result string
		/// </summary>
		/// <param name="MyLines"></param>
		/// <returns></returns>
		private static StringPlus JoinLines(List<StringPlus> MyLines)
		{
			// A default StringPlus has a null array. Its Length reports 0 and operator + handles
			// that, so the first += works. An empty list would return this empty value.
			StringPlus Result = new StringPlus();
			for (int i = 0; i < MyLines.Count; i++)
			{
				if (i > 0)
				{
					// The separator characters are built from a plain string, so their Type is
					// Unknown. Only characters from the input lines carry parser-assigned types.
					Result += new StringPlus("\r\n");
				}
				// Operator + copies each CharPlus, including its Type, into a new array. The types
				// set by the scanners therefore survive into the joined result.
				Result += MyLines[i];
			}
			return Result;
		}
		
	
		/// <summary>
		/// Break up the string into lines
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static List<StringPlus> GetLines(string value)
		{
			List<StringPlus> LineList = new List<StringPlus>();
			int offset = 0, position = 0;
			// This is the length of the separator to step past: 2 for "\r\n" and 1 for "\n". It is
			// reset on every pass to match the separator actually found.
			int shortage = 2;

			do
			{
				// A "\r\n" pair is searched for first. A bare "\n" is used only when no "\r\n"
				// remains after offset. For "a\r\nb", position is 1, the line is "a", and offset
				// becomes 3.
				position = value.IndexOf("\r\n", offset);

				if (position == -1)
				{
					shortage = 1;
					position = value.IndexOf("\n", offset);
				}
				else
				{
					shortage = 2;
				}

				if (position == -1)
				{
					// With no separator left, the rest of the text becomes the last line. Setting
					// offset to the full length ends the loop.
					LineList.Add( new StringPlus( value.Substring(offset, value.Length-offset)));
					offset = value.Length;
				}
				else
				{
					LineList.Add(new StringPlus( value.Substring(offset, position-offset)));
					offset = position + shortage;
				}
			} while (offset < value.Length);

			return LineList;
		}

		/// <summary>
		/// Parse Java Script
		/// </summary>
		/// <param name="MyLines"></param>
		public static void ParseScript(List<StringPlus> MyLines)
		{
			// Both tables are loaded here because the loop reads both. This public overload can be
			// called directly, without going through the string overload.
			LoadScriptWords();
			LoadCustomWords();

			CharTypes MyCharType = CharTypes.None;
			// Collects the current run of letters seen outside strings and comments. When the run
			// ends, it is looked up as a keyword.
			HCStringBuilder Builder = new HCStringBuilder();

			for (int i = 0; i < MyLines.Count; i++)
			{
				// StringPlus is a struct, so Line is a copy. It still shares the same CharPlus
				// array, however, so SetType through it changes the entry in MyLines.
				StringPlus Line = MyLines[i];
				//Reset the simple comment
				if (MyCharType == CharTypes.SimpleNote)
				{
					MyCharType = CharTypes.None;
				}

				for (int j = 0; j < Line.Length; j++)
				{
					CharPlus C = Line[j];
					char CurrentChar = C.Value;

					// Any non-letter ends the pending word. The word check runs before the switch,
					// so the terminating character is still classified normally afterwards.
					// Example: in "document.write", the '.' at j=8 flushes "document".
					if ( Builder.Length > 0 && !Char.IsLetter( CurrentChar) )
					{
						String Text = Builder.ToString();
						// Script keywords win over custom words when a word is in both tables. A
						// word found in neither keeps the types already set.
						if ( MyScriptWords.ContainsKey( Text ) )
						{
							// The word occupies the Text.Length positions just before j. For
							// "return;" with j=6, k runs from 0 to 5.
							for (int k = j - Text.Length; k < j; k++)
							{
								Line.SetType(k, CharTypes.Word);
							}
						}
						else if (MyCustomWords.ContainsKey(Text))
						{
							for (int k = j - Text.Length; k < j; k++)
							{
								Line.SetType(k, CharTypes.CustomWord);
							}
						}
						Builder.Length = 0;
					}
					
					switch( CurrentChar)
					{
						case '"':
							// Inside a single-quoted string or any comment, a double quote is
							// ordinary content and takes the current type.
							if (MyCharType == CharTypes.SingleQuote || MyCharType==CharTypes.SimpleNote || MyCharType==CharTypes.ComplexNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (MyCharType != CharTypes.DoubleQuote)
								{
									// Outside those states a double quote toggles the string. The
									// opening and closing quotes are both typed DoubleQuote, so
									// the delimiters match the string's colour.
									MyCharType = CharTypes.DoubleQuote;
								}
								else
								{
									MyCharType = CharTypes.None;
								}
								Line.SetType(j, CharTypes.DoubleQuote);
							}
							break;
						case '\'':
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (MyCharType != CharTypes.SingleQuote)
								{
									MyCharType = CharTypes.SingleQuote;
								}
								else
								{
									MyCharType = CharTypes.None;
								}
								Line.SetType(j, CharTypes.SingleQuote);
							}
							break;
						case '\\':
							if (MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								// Outside comments, the backslash itself takes the current state's
								// type, even when it is not inside a string.
								Line.SetType(j, MyCharType);
								if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote)
								{
									// Inside a string, the next character is typed as string and
									// skipped, so \" or \' does not close the string. A backslash
									// at the end of a line escapes nothing on the next line.
									if (j + 1 < Line.Length)
									{
										Line.SetType(j + 1, MyCharType);
										j++;
									}
								}
							}
							break;
						case '/':
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (j + 1 < Line.Length)
								{
									CharPlus NextChar = Line[j + 1];
									if (NextChar.Value == '/')
									{
										// The two slashes are typed together and j skips the
										// second one. Every later character on the line falls into
										// the SimpleNote branches.
										MyCharType = CharTypes.SimpleNote;
										Line.SetType(j, MyCharType);
										Line.SetType(j + 1, MyCharType);
										j++;
										break;
									}
								}

								if (j + 1 < Line.Length)
								{
									CharPlus NextChar = Line[j + 1];
									if (NextChar.Value == '*')
									{
										MyCharType = CharTypes.ComplexNote;
										Line.SetType(j, MyCharType);
										Line.SetType(j + 1, MyCharType);
										j++;
										break;
									}
								}

								// A slash not followed by '/' or '*', such as division in "a / b",
								// is an operator symbol.
								Line.SetType(j, CharTypes.Symbol);
							}
							break;
						case '*':
							if (MyCharType == CharTypes.ComplexNote)
							{
								if (j + 1 < Line.Length)
								{
									if (Line[j + 1].Value == '/' )
									{
										Line.SetType(j, MyCharType);
										Line.SetType(j + 1, MyCharType);
										j++;
										MyCharType = CharTypes.Unknown;
										break;
									}
								}
								Line.SetType(j, MyCharType);
							}
							else
							{
								Line.SetType(j, CharTypes.Symbol);
							}
							break;
						case '(':
						case ')':
						case ':':
						case ';':
						case '^':
						case '&':
						case '|':
						case '~':
						case '<':
						case '>':
						case '%':
						case '[':
						case ']':
						case '{':
						case '}':
						case '?':
						case '=':
						case '-':
						case '+':
						case ',':
						case '!':
						// These punctuation marks are symbols in code but plain content inside
						// strings and comments.
						if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote  || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
						{
							Line.SetType(j, MyCharType);
						}
						else
						{
							Line.SetType(j, CharTypes.Symbol);
						}
						break;
						default:
						if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType==CharTypes.SimpleNote || MyCharType==CharTypes.ComplexNote)
						{
							// Letters inside strings and comments are never collected, so keywords
							// there are not highlighted.
							Builder.Length = 0;
						}
						else if (Char.IsLetter(CurrentChar))
						{
							// Only letters are collected. Digits, '_', '$' and '.' end a run
							// instead: in "x.length", "x" is flushed at the '.'.
							Builder.Append(CurrentChar);							
						}
						// Plain characters take the current state's type: None or Unknown in code,
						// or the string or comment type.
						Line.SetType( j, MyCharType);
						break;
					}// switch( CurrentChar)
				}

				// A word that reaches the end of the line has no following non-letter to flush it,
				// so it is checked here. Words never span two lines.
				if (Builder.Length > 0 )
				{
					String Text = Builder.ToString();
					if (MyScriptWords.ContainsKey(Text ))
					{
						// The word is the last Text.Length characters of the line. For "return" as
						// a 6-character line, k runs from 0 to 5.
						for (int k = Line.Length - Text.Length; k < Line.Length; k++)
						{
							Line.SetType(k, CharTypes.Word);
						}
					}
					else if (MyCustomWords.ContainsKey(Text ))
					{
						for (int k = Line.Length - Text.Length; k < Line.Length; k++)
						{
							Line.SetType(k, CharTypes.CustomWord);
						}
					}
					Builder.Length = 0;
				}
			}
		}

		/// <summary>
		/// Parse CSS
		/// </summary>
		/// <param name="MyLines"></param>
		public static void ParseCSS(List<StringPlus> MyLines)
		{
			if (MyCSSWords == null)
			{
				MyCSSWords = new Dictionary<string, bool>();
				String[] MyWords = { "background", "background-color", "font", "color", "opacity", "cursor", "direction", "unicode-bidi", "page-break-before", "page-break-after", "page-break-inside", "orphans", "widows", "content", "counter-increment", "counter-reset", "quotes", "table-layout", "border-collapse", "border-spacing", "empty-cells", "caption-side", "list-style", "list-style-type", "list-style-image", "list-style-position", "position", "top", "right", "bottom", "left", "clip", "overflow", "z-index", "float", "clear", "display", "visibility", "padding", "padding-top", "padding-right", "padding-bottom", "padding-left", "border", "border-top", "border-right", "border-bottom", "border-left", "border-style", "border-top-style", "border-right-style", "border-bottom-style", "border-left-style", "border-color", "border-top-color", "border-right-color", "border-bottom-color", "border-left-color", "border-width", "border-top-width", "border-right-width", "border-bottom-width", "border-left-width", "outline", "outline-style", "outline-color", "outline-width", "margin, margin-top, margin-right, margin-bottom, margin-left", "width", "height", "min-width", "max-width", "min-height", "max-height", "background-image", "background-repeat", "background-position", "background-attachment", "font-family", "font-size", "font-weight", "font-style", "font-variant", "line-height", "letter-spacing", "word-spacing", "text-align", "text-decoration", "text-indent", "text-transform", "vertical-align", "white-space", "margin", "margin-top", "margin-bottom", "margin-left", "margin-right" };
				for (int i = 0; i < MyWords.Length; i++)
				{
					// Add throws on a duplicate key, so every entry in the list above must be
					// distinct.
					MyCSSWords.Add(MyWords[i], true);
				}
			}

			CharTypes MyCharType = CharTypes.None;
			HCStringBuilder Builder = new HCStringBuilder();

			for (int i = 0; i < MyLines.Count; i++)
			{
				StringPlus Line = MyLines[i];
				//Reset the simple comment
				if (MyCharType == CharTypes.SimpleNote)
				{
					MyCharType = CharTypes.None;
				}

				for (int j = 0; j < Line.Length; j++)
				{
					CharPlus C = Line[j];
					char CurrentChar = C.Value;

					// A hyphen does not end a word here, so a compound name matches whole. In
					// "border-top:", the ':' flushes "border-top" rather than "border".
					if ( Builder.Length > 0 && !Char.IsLetter(CurrentChar) && CurrentChar != '-')
					{
						String Text = Builder.ToString();
						// Any matching run is marked, whether it sits in a property name, a value
						// or a selector.
						if (MyCSSWords.ContainsKey(Text ))
						{
							for (int k = j - Text.Length; k < j; k++)
							{
								Line.SetType(k, CharTypes.Word);
							}
						}
						Builder.Length = 0;
					}
					
					switch( CurrentChar)
					{
						case '\'':
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (MyCharType != CharTypes.SingleQuote)
								{
									MyCharType = CharTypes.SingleQuote;
								}
								else
								{
									MyCharType = CharTypes.None;
								}
								Line.SetType(j, CharTypes.SingleQuote);
							}
							break;
						case '/':
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (j + 1 < Line.Length)
								{
									CharPlus NextChar = Line[j + 1];
									if (NextChar.Value == '/')
									{
										MyCharType = CharTypes.SimpleNote;
										Line.SetType(j, MyCharType);
										Line.SetType(j + 1, MyCharType);
										j++;
										break;
									}
								}

								if (j + 1 < Line.Length)
								{
									CharPlus NextChar = Line[j + 1];
									if (NextChar.Value == '*')
									{
										MyCharType = CharTypes.ComplexNote;
										Line.SetType(j, MyCharType);
										Line.SetType(j + 1, MyCharType);
										j++;
										break;
									}
								}

								// Unlike the script scanner, a lone '/' here takes the current
								// state's type instead of Symbol.
								Line.SetType(j, MyCharType);
							}
							break;
						case '*':
							if (MyCharType == CharTypes.ComplexNote)
							{
								if (j + 1 < Line.Length)
								{
									if (Line[j + 1].Value == '/' )
									{
										Line.SetType(j, MyCharType);
										Line.SetType(j + 1, MyCharType);
										j++;
										MyCharType = CharTypes.Unknown;
										break;
									}
								}
								Line.SetType(j, MyCharType);
							}
							else
							{
								// Outside a comment, '*' takes the current type rather than
								// Symbol.
								Line.SetType(j, MyCharType);
							}
							break;
						case '(':
						case ')':
						case ':':
						case ';':
						case '=':
						case ',':
						case '{':
						case '}':
							// Only these eight marks become Symbol in CSS. Characters such as '#',
							// '.', '!' and '%' fall through to the default branch.
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								Line.SetType(j, CharTypes.Symbol);
							}
							break;
						case '"':
							if (MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (MyCharType != CharTypes.DoubleQuote)
								{
									MyCharType = CharTypes.DoubleQuote;
								}
								else
								{
									MyCharType = CharTypes.None;
								}
								Line.SetType(j, CharTypes.DoubleQuote);
							}
							break;
						case '\\':
							if (MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								Line.SetType(j, MyCharType);
								if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote)
								{
									if (j + 1 < Line.Length)
									{
										Line.SetType(j + 1, MyCharType);
										j++;
									}
								}
							}
							break;
						default:
						if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
						{
							Builder.Length = 0;
						}
						else if (Char.IsLetter(CurrentChar) || CurrentChar=='-')
						{
							// A hyphen is appended along with letters so that hyphenated property
							// names build up as one word.
							Builder.Append(CurrentChar);							
						}
						Line.SetType( j, MyCharType);
						break;
					}// switch( CurrentChar)
				}

				// Flushes a word that ends the line, the same way as in the script scanner.
				if (Builder.Length > 0 )
				{
					String Text = Builder.ToString();
					if (MyCSSWords.ContainsKey(Text ))
					{
						for (int k = Line.Length - Text.Length; k < Line.Length; k++)
						{
							Line.SetType(k, CharTypes.Word);
						}
					}
					Builder.Length = 0;
				}
			}
		}

		/// <summary>
		/// Parse HTML
		/// </summary>
		/// <param name="MyLines"></param>
		public static void ParseHTML(List<StringPlus> MyLines)
		{
			// Only the script keyword table is used. Custom words from AddExtraWords are not
			// highlighted in HTML.
			LoadScriptWords();

			CharTypes MyCharType = CharTypes.None;
			HCStringBuilder Builder = new HCStringBuilder();
			// Set when a '<' opens a tag and cleared by a space or '>'. While it is set, letters
			// are typed Word, so the tag name is highlighted. Line breaks are not characters in
			// any line, so the flag carries over into the next line.
			bool AddedTagChar = false;
			for (int i = 0; i < MyLines.Count; i++)
			{
				StringPlus Line = MyLines[i];
				//Reset the simple comment
				if (MyCharType == CharTypes.SimpleNote)
				{
					MyCharType = CharTypes.None;
				}

				for (int j = 0; j < Line.Length; j++)
				{
					CharPlus C = Line[j];
					char CurrentChar = C.Value;

					// Script keywords are matched anywhere outside strings and comments, including
					// in page text. Each match overrides the per-letter types set earlier.
					if ( Builder.Length > 0 && !Char.IsLetter( CurrentChar) )
					{
						String Text = Builder.ToString();
						if ( MyScriptWords.ContainsKey( Text ) )
						{
							for (int k = j - Text.Length; k < j; k++)
							{
								Line.SetType(k, CharTypes.Word);
							}
						}
						Builder.Length = 0;
					}
					
					switch( CurrentChar)
					{
						case '"':
							// HTMLNote joins the states in which a quote is only content.
							if (MyCharType == CharTypes.SingleQuote || MyCharType==CharTypes.SimpleNote || MyCharType==CharTypes.ComplexNote || MyCharType==CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (MyCharType != CharTypes.DoubleQuote)
								{
									MyCharType = CharTypes.DoubleQuote;
								}
								else
								{
									MyCharType = CharTypes.None;
								}
								Line.SetType(j, CharTypes.DoubleQuote);
							}
							break;
						case '\'':
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote || MyCharType == CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (MyCharType != CharTypes.SingleQuote)
								{
									MyCharType = CharTypes.SingleQuote;
								}
								else
								{
									MyCharType = CharTypes.None;
								}
								Line.SetType(j, CharTypes.SingleQuote);
							}
							break;
						case '\\':
							if (MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote || MyCharType == CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								Line.SetType(j, MyCharType);
								if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote)
								{
									if (j + 1 < Line.Length)
									{
										Line.SetType(j + 1, MyCharType);
										j++;
									}
								}
							}
							break;
						case '/':
							// In "</div>", the '/' becomes a Symbol but AddedTagChar stays set
							// from the '<', so "div" is still typed Word.
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote || MyCharType == CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (j + 1 < Line.Length)
								{
									CharPlus NextChar = Line[j + 1];
									if (NextChar.Value == '/')
									{
										MyCharType = CharTypes.SimpleNote;
										Line.SetType(j, MyCharType);
										Line.SetType(j + 1, MyCharType);
										j++;
										break;
									}
								}

								if (j + 1 < Line.Length)
								{
									CharPlus NextChar = Line[j + 1];
									if (NextChar.Value == '*')
									{
										MyCharType = CharTypes.ComplexNote;
										Line.SetType(j, MyCharType);
										Line.SetType(j + 1, MyCharType);
										j++;
										break;
									}
								}

								Line.SetType(j, CharTypes.Symbol);
							}
							break;
						case '*':
							if (MyCharType == CharTypes.ComplexNote || MyCharType == CharTypes.HTMLNote)
							{
								if (j + 1 < Line.Length)
								{
									CharPlus NextChar = Line[j + 1];
									if (NextChar.Value == '/' )
									{
										Line.SetType(j, MyCharType);
										Line.SetType(j + 1, MyCharType);
										j++;
										MyCharType = CharTypes.Unknown;
										break;
									}
								}
								Line.SetType(j, MyCharType);
							}
							else
							{
								Line.SetType(j, CharTypes.Symbol);
							}
							break;
						case '!':
						case '%':
						case '&':
						case '(':
						case ')':
						case '+':
						case ',':
						case ':':
						case ';':
						case '=':
						case '?':
						case '[':
						case ']':
						case '^':
						case '{':
						case '|':
						case '}':
						case '~':
						// '<', '>', space, '-', '*' and '/' have their own cases. Any other
						// character, such as '.' or '#', takes the default branch.
						if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote || MyCharType==CharTypes.HTMLNote)
						{
							Line.SetType(j, MyCharType);
						}
						else
						{
							Line.SetType(j, CharTypes.Symbol);
						}
						break;
						case '<':
						if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote || MyCharType==CharTypes.HTMLNote)
						{
							Line.SetType(j, MyCharType);
						}
						else
						{
							//Check for an HTML comment
							if (j + 3 < Line.Length)
							{
								CharPlus NextChar = Line[j + 1];
								if (NextChar.Value == '!')
								{
									CharPlus NextChar2 = Line[j + 2];
									if (NextChar2.Value == '-')
									{
										CharPlus NextChar3 = Line[j + 3];
										if (NextChar3.Value == '-')
										{
											MyCharType = CharTypes.HTMLNote;
											Line.SetType(j, MyCharType);
											Line.SetType(j + 1, MyCharType);
											Line.SetType(j + 2, MyCharType);
											Line.SetType(j + 3, MyCharType);
											j += 3;
											break;
										}
									}
								}
							}
							// A '<' that does not open a comment starts a tag. The following
							// letters are typed Word until a space or '>'.
							Line.SetType(j, CharTypes.Symbol);
							AddedTagChar = true;
						}
						break;
						case ' ':
						case '>':
						if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote || MyCharType==CharTypes.HTMLNote)
						{
							Line.SetType(j, MyCharType);
						}
						else
						{
							// A space or '>' ends the tag name. For "<div id", "div" is typed Word
							// but "id" is not.
							Line.SetType(j, CharTypes.Symbol);
							AddedTagChar=false;
						}
						break;
						case '-':
						if ( MyCharType == CharTypes.HTMLNote)
						{
							//Check for an HTML comment end
							if (j + 2 < Line.Length)
							{
								CharPlus NextChar = Line[j + 1];
								if (NextChar.Value == '-')
								{
									// "-->" closes the comment. All three characters are typed as
									// comment before the state moves to Unknown.
									if ( Line[j+2].Value=='>')
									{
											Line.SetType(j, MyCharType);
											Line.SetType(j + 1, MyCharType);
											Line.SetType(j + 2, MyCharType);
											j += 2;
											MyCharType=CharTypes.Unknown;
											break;
									}
								}
							}
							Line.SetType(j, MyCharType);
						}
						else if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.SimpleNote || MyCharType == CharTypes.ComplexNote)
						{
							Line.SetType(j, MyCharType);
						}
						else
						{
							// Outside comments and strings, a '-' is a Symbol. A hyphenated
							// attribute name is therefore split into separately typed parts.
							Line.SetType(j, CharTypes.Symbol);
						}
						break;
						default:
						if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType==CharTypes.SimpleNote || MyCharType==CharTypes.ComplexNote || MyCharType==CharTypes.HTMLNote)
						{
							Builder.Length = 0;
							// Inside strings and comments, letters are not collected and simply
							// take the comment or string type.
							Line.SetType( j, MyCharType);
						}
						else if (Char.IsLetter(CurrentChar))
						{
							Builder.Append(CurrentChar);							
							if (AddedTagChar)
							{
								// Letters are collected into Builder whether or not they are in a
								// tag. A tag name that is also a keyword is then retyped Word when
								// the flush runs.
								Line.SetType(j, CharTypes.Word);
							}
							else
							{
								Line.SetType(j, MyCharType);
							}
						}
						else
						{
							// A non-letter, such as a digit, is not collected and keeps the
							// current type, even inside a tag name.
							Line.SetType( j, MyCharType);
						}
						break;
					}// switch( CurrentChar)
				}

				// Flushes a word that ends the line, against script keywords only.
				if (Builder.Length > 0)
				{
					String Text = Builder.ToString();
					if (MyScriptWords.ContainsKey(Text ))
					{
						for (int k = Line.Length - Text.Length; k < Line.Length; k++)
						{
							Line.SetType(k, CharTypes.Word);
						}
					}
					Builder.Length = 0;
				}
			}
		}// function

		/// <summary>
		/// Parse XML
		/// </summary>
		/// <param name="MyLines"></param>
		public static void ParseXML(List<StringPlus> MyLines)
		{
			CharTypes MyCharType = CharTypes.None;
			bool AddedTagChar = false;
			for (int i = 0; i < MyLines.Count; i++)
			{
				StringPlus Line = MyLines[i];
				for (int j = 0; j < Line.Length; j++)
				{
					CharPlus C = Line[j];
					char CurrentChar = C.Value;

					switch (CurrentChar)
					{
						case '"':
							if (MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (MyCharType != CharTypes.DoubleQuote)
								{
									MyCharType = CharTypes.DoubleQuote;
								}
								else
								{
									MyCharType = CharTypes.None;
								}
								Line.SetType(j, CharTypes.DoubleQuote);
							}
							break;
						case '\'':
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								if (MyCharType != CharTypes.SingleQuote)
								{
									MyCharType = CharTypes.SingleQuote;
								}
								else
								{
									MyCharType = CharTypes.None;
								}
								Line.SetType(j, CharTypes.SingleQuote);
							}
							break;
						case '\\':
							if (MyCharType == CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								Line.SetType(j, MyCharType);
								if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote)
								{
									if (j + 1 < Line.Length)
									{
										Line.SetType(j + 1, MyCharType);
										j++;
									}
								}
							}
							break;
						case '!':
						case '%':
						case '&':
						case '(':
						case ')':
						case '*':
						case '+':
						case ',':
						case '/':
						case ':':
						case ';':
						case '=':
						case '?':
						case '[':
						case ']':
						case '^':
						case '{':
						case '|':
						case '}':
						case '~':
							// '/' and '*' are plain symbols in XML, so "</a>" and "*" never open a
							// comment.
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								Line.SetType(j, CharTypes.Symbol);
							}
							break;
						case '<':
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								//Check for an HTML comment
								if (j + 3 < Line.Length)
								{
									CharPlus NextChar = Line[j + 1];
									if (NextChar.Value == '!')
									{
										CharPlus NextChar2 = Line[j + 2];
										if (NextChar2.Value == '-')
										{
											CharPlus NextChar3 = Line[j + 3];
											if (NextChar3.Value == '-')
											{
												// This opens a comment the same way the HTML scanner
												// does; it is closed by "-->" in the '-' case below.
												MyCharType = CharTypes.HTMLNote;
												Line.SetType(j, MyCharType);
												Line.SetType(j + 1, MyCharType);
												Line.SetType(j + 2, MyCharType);
												Line.SetType(j + 3, MyCharType);
												j += 3;
												break;
											}
										}
									}
								}
								Line.SetType(j, CharTypes.Symbol);
								AddedTagChar = true;
							}
							break;
						case ' ':
						case '>':
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote || MyCharType == CharTypes.HTMLNote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								Line.SetType(j, CharTypes.Symbol);
								// A space or '>' ends the tag name, just as in ParseHTML.
								AddedTagChar = false;
							}
							break;
						case '-':
							if (MyCharType == CharTypes.HTMLNote)
							{
								//Check for an HTML comment end
								if (j + 2 < Line.Length)
								{
									CharPlus NextChar = Line[j + 1];
									if (NextChar.Value == '-')
									{
										if (Line[j + 2].Value == '>')
										{
											Line.SetType(j, MyCharType);
											Line.SetType(j + 1, MyCharType);
											Line.SetType(j + 2, MyCharType);
											j += 2;
											MyCharType = CharTypes.Unknown;
											break;
										}
									}
								}
								Line.SetType(j, MyCharType);
							}
							else if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote)
							{
								Line.SetType(j, MyCharType);
							}
							else
							{
								Line.SetType(j, CharTypes.Symbol);
							}
							break;
						default:
							// Inside quotes, every other character takes the string type.
							if (MyCharType == CharTypes.DoubleQuote || MyCharType == CharTypes.SingleQuote)
							{
								Line.SetType(j, MyCharType);
							}
							else if (AddedTagChar)
							{
								// While a tag is open, every character that reaches this branch is
								// typed Word, not only letters. In "<h1", both 'h' and '1' become
								// Word.
								Line.SetType(j, CharTypes.Word);
							}
							else
							{
								// Outside quotes and tags, a character takes the current state,
								// such as HTMLNote inside a comment or None in text.
								Line.SetType(j, MyCharType);
							}
							break;
					}// switch( CurrentChar)
				}
			}
		}// function
	}// class
}// namespace
