/*
 * Holds one token of parsed script: its element type, an optional text value, a Single flag, a
 * source line and a name. ToString turns the token back into script text.
 */
using System;
using PeldeLia;
namespace LordaNo.Scripting
{
	public struct ScriptElement
	{
		public ElementTypes ElementType;
		public string Value;
		public string HelpfulName;
		public bool Single;
		public int LineNumber;
		public ScriptElement(ElementTypes NewType)
		{
			// Every constructor sets LineNumber to 0 and HelpfulName to null. Both are public
			// fields that can be set afterwards.
			Single=false;
			Value=null;
			ElementType=NewType;
			LineNumber=0;
			HelpfulName=null;
		}
		public ScriptElement(ElementTypes NewType, bool NewSingle)
		{
			Single=NewSingle;
			Value=null;
			ElementType=NewType;
			LineNumber=0;
			HelpfulName=null;
		}
		public ScriptElement(ElementTypes NewType, string NewValue)
		{
			Single=false;
			Value= NewValue;
			ElementType=NewType;
			LineNumber=0;
			HelpfulName=null;
		}
		public ScriptElement(ElementTypes NewType, string NewValue, bool NewSingle)
		{
			Single=NewSingle;
			Value= NewValue;
			ElementType=NewType;
			LineNumber=0;
			HelpfulName=null;
		}
		public override string ToString()
		{
			switch(ElementType)
			{
				case ElementTypes.CompareNotEquals:return "!=";
				case ElementTypes.CompareMoreThanEquals:return ">=";
				case ElementTypes.CompareMoreThan:return ">";
				case ElementTypes.CompareLogicalOr:return "||";
				case ElementTypes.CompareLogicalAnd:return "&&";
				case ElementTypes.CompareLessThanEquals:return "<=";
				case ElementTypes.CompareLessThan:return "<";
				case ElementTypes.CompareEquals:return "==";
				case ElementTypes.CompareBitwiseOr:return "|";
				case ElementTypes.CompareBitwiseAnd:return "&";
				case ElementTypes.Plus:return "+";
				case ElementTypes.Minus:return "-";
				case ElementTypes.Divide:return "/";
				case ElementTypes.Times:return "*";
				// An end of line gives a semicolon and a line break, so the rebuilt script has one
				// statement per line.
				case ElementTypes.EndOfLine:return ";\r\n";
				case ElementTypes.Increment:return "++";
				case ElementTypes.Decrement:return "--";
				case ElementTypes.LogicalNot:return "!";
				case ElementTypes.LeftShift:return "<<";
				case ElementTypes.RightShift:return ">>";
				case ElementTypes.RightShiftUnsigned:return ">>>";
				// void and typeof carry a trailing space so they stay apart from the operand that
				// follows.
				case ElementTypes.Void:return "void ";
				case ElementTypes.TypeOf:return "typeof ";
				case ElementTypes.Comma:return ",";
				case ElementTypes.Xor:return "^";
				case ElementTypes.Conditional:return "?";
				case ElementTypes.Colon:return ":";
				case ElementTypes.Modulus:return "%";
				
				case ElementTypes.OpenBracket:return "(";
				case ElementTypes.CloseBracket:return ")";
				case ElementTypes.OpenBlock:return "{";
				case ElementTypes.CloseBlock:return "}";
				case ElementTypes.LineFeed:return string.Empty;
				case ElementTypes.Dot:return ".";
				// A string token is put back in double quotes with its text passed through
				// Parse.Encode. Value must not be null here, since it is read with ToString.
				case ElementTypes.String:return "\""+Parse.Encode(Value.ToString())+"\"";
				
				default:
					// Any other token prints its own text when it has one, such as a name or
					// number. Without a value it prints the enum member's name.
					if(Value==null)
					{
						return ElementType.ToString();
					}
					else
					{
						return Value;
					}
			}
		}
	}
}
