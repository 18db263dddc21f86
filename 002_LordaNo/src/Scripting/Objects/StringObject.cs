/*
 * Gives scripts a String type that wraps a .NET string and offers JavaScript-like methods, marked
 * Declared, some as Constructor or Static. Most methods build and return new objects, but replace
 * returns this object itself when nothing matches. match, replace and split run the same loop over
 * a RegExpObject. The loop sets lastIndex to 0, calls exec until it stops returning an Array, and
 * collects match arrays whose index and lastIndex members mark each match. It steps lastIndex past
 * empty matches, and the string is then cut between those positions.
 */
using System;
using LordaNo.Scripting;
using PeldeLia;
namespace LordaNo.Scripting.Objects
{
	public sealed class StringObject:ObjectBase
	{
		public StringObject(Engine NewEngine):base("String",NewEngine)
		{
			SetValue(string.Empty);
		}
		
		public StringObject(string NewValue,Engine NewEngine):base("String",NewEngine)
		{
			SetValue(NewValue);
		}
		[Declared]
		public override ScriptObject toString()
		{
			StringObject O=new StringObject(engine);
			// An undefined string gives back a new empty string, since the one-argument
			// constructor sets an empty value.
			if(defined)
			{
				O.SetValue(GetValue());
			}
			return O;
		}
		[Declared(DeclaredTypes.Constructor)]
		public static ScriptObject String(RunBlock RB,ScriptObject NewValue)
		{
			// Only a String argument is taken over; any other argument, such as a number, is not
			// converted and null is passed to the new object.
			string t=null;
			if(NewValue is StringObject)
			{
				t=(string)NewValue.GetValue();
			}
			return new StringObject(t,RB.engine);
		}
		[Declared(DeclaredTypes.Static)]
		public static ScriptObject fromCharCode(params ScriptObject[] Characters)
		{
			// At least one argument is needed, because the engine is taken from the first one.
			// Each number is cast to a char and appended in order.
			string o=null;
			for(int i=0;i<Characters.Length;i++)
			{
				o+=((char)Evaluate.GetInt(Characters[i])).ToString();
			}
			StringObject Ret=new StringObject(o,Characters[0].engine);
			return Ret;
		}
		[Declared]
		public ScriptObject charAt(ScriptObject pos)
		{
			int p=Evaluate.GetInt(pos);
			// A position outside the string gives an empty string rather than failing.
			if(p<0||p>=((string)GetValue()).Length)
			{
				return new StringObject(string.Empty,engine);
			}
			else
			{
				return new StringObject(((string)GetValue())[p].ToString(),engine);
			}
		}
		[Declared]
		public ScriptObject charCodeAt(ScriptObject pos)
		{
			int p=Evaluate.GetInt(pos);
			// A position outside the string gives 0.
			if(p<0||p>=((string)GetValue()).Length)
			{
				return new NumberObject(0,engine);
			}
			else
			{
				return new NumberObject((int)((string)GetValue())[p],engine);
			}
		}
		[Declared]
		public static ScriptObject concat(params ScriptObject[] strings)
		{
			// This is static and joins every argument's string form in order. The engine comes
			// from the first argument, so at least one is needed.
			string o=null;
			for(int i=0;i<strings.Length;i++)
			{
				o+=Evaluate.GetString(strings[i]);
			}
			return new StringObject(o,strings[0].engine);
		}
		[Declared]
		public ScriptObject indexOf(ScriptObject searchString,ScriptObject position)
		{
			return new NumberObject(((string)GetValue()).IndexOf(Evaluate.GetString(searchString),Evaluate.GetInt(position)),engine);
		}
		[Declared]
		public ScriptObject lastIndexOf(ScriptObject searchString,ScriptObject position)
		{
			string match=Evaluate.GetString(searchString);
			// The search starts from the end unless a Number position is given. .NET LastIndexOf
			// then looks backward from that position.
			int pos=((string)GetValue()).Length;
			if(position.className=="Number")
			{
				pos=Evaluate.GetInt(position);
			}
			return new NumberObject(((string)GetValue()).LastIndexOf(match,pos),engine);
		}
		[Declared]
		public ScriptObject localeCompare(ScriptObject that)
		{
			// The text from toLocaleString is compared with the other string through
			// string.CompareTo. The sign of the result gives the order.
			return new NumberObject(toLocaleString().ToString().CompareTo(Evaluate.GetString(that)),engine);
		}
		[Declared]
		public ScriptObject trim()
		{
			return new StringObject(toLocaleString().ToString().Trim(),engine);
		}
		[Declared]
		public ScriptObject match(ScriptObject SO)
		{
			// Any argument that is not a RegExp becomes a pattern from its ToString, with no
			// flags.
			if(SO.className!="RegExp")
			{
				SO=new RegExpObject(SO.ToString(),string.Empty,engine);
			}
			RegExpObject RO=(RegExpObject)(SO);
			// In global mode every match array is collected into a new array, which is empty when
			// nothing matches. Otherwise exec's single result is returned as it is.
			if(Evaluate.GetBoolean(RO.global))
			{
				ArrayObject aO=new ArrayObject(engine);
				RO.lastIndex=new NumberObject(0,engine);
				ScriptObject o;
				do
				{
					o=RO.exec(this);
					if(o.className=="Array")
					{
						aO.push(o);
						// exec leaves lastIndex on an empty match, so it is moved on by one.
						if(Evaluate.GetInt(o.getSubValue("index",null))==Evaluate.GetInt(RO.lastIndex))
						{
							RO.lastIndex=new NumberObject(Evaluate.GetInt(RO.lastIndex)+1,engine);
						}
					}
				}while(o.className=="Array");
				return aO;
			}
			else
			{
				return RO.exec(this);
			}
		}
		[Declared]
		public ScriptObject replace(ScriptObject searchValue,ScriptObject ReplaceValue)
		{
			string o=null;
			string t=(string)GetValue();
			if(searchValue.className=="RegExp")
			{
				RegExpObject RO=(RegExpObject)(searchValue);
				if(Evaluate.GetBoolean(RO.global))
				{
					ArrayObject aO=new ArrayObject(engine);
					RO.lastIndex=new NumberObject(0,engine);
					ScriptObject match;
					do
					{
						match=RO.exec(this);
						if(match.className=="Array")
						{
							aO.push(match);
							// exec leaves lastIndex on an empty match, so it is moved on by one.
							if(Evaluate.GetInt(match.getSubValue("index",null))==Evaluate.GetInt(RO.lastIndex))
							{
								RO.lastIndex=new NumberObject(Evaluate.GetInt(RO.lastIndex)+1,engine);
							}
						}
					}while(match.className=="Array");
					// With no match at all the original object is returned, not a copy.
					int m=Evaluate.GetInt(aO.length);
					if(m==0)
					{
						return this;
					}
					else
					{
						int last=0;
						int l;
						// The output is built from the text between the previous match's end and
						// this match's index, then the replacement, and last then moves to this
						// match's lastIndex. For example, "a-b-c" with /-/g and "+" matches at 1
						// and 3, giving "a", "+", "b", "+" and then the tail "c".
						for(l=Evaluate.GetInt(aO.length),m=0;m<l;m++)
						{
							o+=t.Substring(last,Evaluate.GetInt(((ArrayObject)aO.GetValue(m)).getSubValue("index",null))-last);
							if(ReplaceValue.className=="Function")
							{
								// Function arguments are this match and its groups, then the match
								// index, then the whole string.
								ArrayObject mA=(ArrayObject)aO.GetValue(m);
								int g=Evaluate.GetInt(mA.length);
								ScriptObject[] sO=new ScriptObject[2+g];
								for(int p=0;p<g;p++)
								{
									sO[p]=mA.GetValue(p);
								}
								sO[g]=mA.getSubValue("index",null);
								sO[g+1]=this;
								// The function is applied with a null this, and its result goes in
								// through ToString.
								o+=((FunctionObject)ReplaceValue).apply(null,sO).ToString();
							}
							else
							{
								o+=Replacement((ArrayObject)aO.GetValue(m),ReplaceValue);
							}
							last=Evaluate.GetInt(((ArrayObject)aO.GetValue(m)).getSubValue("lastIndex",null));
						}
						o+=t.Substring(last);
						return new StringObject(o,engine);
					}
				}
				else
				{
					// Without the global flag only the first match is replaced. A function then
					// gets just the matched text, its index and the whole string, with no groups.
					ScriptObject aO=RO.exec(this);
					if(aO.className!="Array")
					{
						return this;
					}
					else
					{
						o=t.Substring(0,Evaluate.GetInt(aO.getSubValue("index",null)));
						if(ReplaceValue.className=="Function")
						{
							ScriptObject[] sO=new ScriptObject[3];
							sO[0]=new StringObject(t.Substring(Evaluate.GetInt(aO.getSubValue("index",null)),Evaluate.GetInt(aO.getSubValue("lastIndex",null))-Evaluate.GetInt(aO.getSubValue("index",null))),engine);
							sO[1]=aO.getSubValue("index",null);
							sO[2]=this;
							o+=((FunctionObject)ReplaceValue).apply(null,sO).ToString();
						}
						else
						{
							o+=Replacement(aO,ReplaceValue);
						}
						o+=t.Substring(Evaluate.GetInt(aO.getSubValue("lastIndex",null)));
						return new StringObject(o,engine);
					}
				}
			}
			else
			{
				// Every occurrence of a plain search string is replaced. For example, "aXbX" with
				// "X" and "-" finds 1, giving "a-" with last 2, then finds 3, giving "b-" with
				// last 4, which ends the loop: "a-b-".
				int last=0;
				int next=0;
				string match=searchValue.ToString();
				do
				{
					next=t.IndexOf(match,last);
					// With no further occurrence the rest of the string is copied, and last moves
					// to the end so the loop stops.
					if(next<0)
					{
						next=t.Length;
						if(next-last>0)
						{
							o+=t.Substring(last,next-last);
						}
						last=next;
					}
					else
					{
						if(next-last>0)
						{
							o+=t.Substring(last,next-last);
						}
						if(ReplaceValue.className=="Function")
						{
							ScriptObject[] sO=new ScriptObject[3];
							sO[0]=new StringObject(match,engine);
							sO[1]=new NumberObject(next,engine);
							sO[2]=this;
							o+=((FunctionObject)ReplaceValue).apply(null,sO).ToString();
						}
						else
						{
							o+=ReplaceValue.ToString();
						}
						last=next+match.Length;
						// An empty search value is replaced once, at the start, as in JavaScript;
						// the position would never move on from it.
						if(match.Length==0)
						{
							o+=t.Substring(last);
							break;
						}
					}
				}while(last<t.Length);
				return new StringObject(o,engine);
			}
		}
		private string Replacement(ScriptObject AO,ScriptObject ReplaceValue)
		{
			// Expands replacement patterns. "$$" gives "$", and "$&" gives the whole match. "$`"
			// gives the input before index, and "$'" gives the input from lastIndex on. A digit
			// picks a group, and a second digit makes a two-digit group number. Any other "$", or
			// one at the end, is kept as a literal "$". For example, "x$1y" with match ["ab","b"]
			// gives "xby".
			string o=null;
			string r=Evaluate.GetString(ReplaceValue);
			int i=-1;
			int last=0;
			do
			{
				i=r.IndexOf('$',last);
				if(i<0)
				{
					o+=r.Substring(last);
					return o;
				}
				else
				{
					if(i-last>0)
					{
						o+=r.Substring(last,i-last);
					}
					if(i<r.Length-1)
					{
						char p=r[i+1];
						if(p=='$')
						{
							i++;
							o+="$";
						}
						else if(p=='&')
						{
							i++;
							o+=(string)AO.GetValue(0).GetValue();
						}
						else if(p=='`')
						{
							i++;
							o+=Evaluate.GetString(AO.getSubValue("input",null)).Substring(0,Evaluate.GetInt(AO.getSubValue("index",null)));
						}
						else if(p=='\'')
						{
							i++;
							o+=Evaluate.GetString(AO.getSubValue("input",null)).Substring(Evaluate.GetInt(AO.getSubValue("lastIndex",null)));
						}
						else if(char.IsNumber(p))
						{
							// A single digit such as "$1" picks group 1. If the next character is
							// also a digit, both are read as one number, as in "$12" for group 12.
							int toget=(int)p-48;
							if(i<r.Length-2)
							{
								char m=r[i+2];
								if(char.IsNumber(m))
								{
									toget=Convert.ToInt32(r.Substring(i+1,2));
									i++;
								}
							}
							i++;
							// A group number beyond the match array's length adds nothing.
							if(Evaluate.GetInt(((ArrayObject)AO).length)>toget)
							{
								o+=AO.GetValue(toget);
							}
						}
						else
						{
							o+="$";
						}
					}
					else
					{
						o+="$";
					}
				}
				// The characters after "$" that were used by the i++ steps are skipped, so copying
				// goes on after the pattern. A character that did not form a pattern is copied in
				// the next round.
				last=i+1;
			}while(last<r.Length);
			return o;
		}
		[Declared]
		public ScriptObject search(ScriptObject SO)
		{
			if(SO.className!="RegExp")
			{
				SO=new RegExpObject(SO.ToString(),string.Empty,engine);
			}
			RegExpObject RO=(RegExpObject)(SO);
			// The regexp's lastIndex is saved and put back, so searching does not change its
			// state. lastIndex must hold a NumberObject for the cast.
			NumberObject last=(NumberObject)(RO.lastIndex);
			RO.lastIndex=new NumberObject(0,engine);
			ScriptObject SO2=RO.exec(this);
			RO.lastIndex=last;
			if(SO2.className=="Array")
			{
				return SO2.getSubValue("index",null);
			}
			else
			{
				return new NumberObject(-1,engine);
			}
		}
		[Declared]
		public ScriptObject slice(ScriptObject start,ScriptObject end)
		{
			// This gives the same result as substring, so negative and reversed positions are
			// handled as substring handles them.
			return substring(start,end);
		}
		[Declared]
		public ScriptObject split(ScriptObject separator,ScriptObject limit)
		{
			ArrayObject o=new ArrayObject(engine);
			string t=(string)GetValue();
			// m of -1 means no limit. A non-Number limit keeps it, and limits below -1 are raised
			// to -1.
			int m=-1;
			int i=0;
			if(limit.className=="Number")
			{
				m=Evaluate.GetInt(limit);
				if(m<-1)
				{
					m=-1;
				}
			}
			if(separator.className=="RegExp")
			{
				RegExpObject RO=(RegExpObject)(separator);
				// The regexp is made global for the loop and given back its own setting
				// afterwards.
				bool end=RO.GlobalValue;
				RO.GlobalValue=true;
				ArrayObject aO=new ArrayObject(engine);
				RO.lastIndex=new NumberObject(0,engine);
				ScriptObject match;
				int start=0;
				do
				{
					match=RO.exec(this);
					if(match.className=="Array")
					{
						int index=Evaluate.GetInt(match.getSubValue("index",null));
						// exec leaves lastIndex on an empty match, so it is moved on by one. As in
						// JavaScript, an empty match at the start of a piece or at the end of the
						// string does not split.
						if(index==Evaluate.GetInt(RO.lastIndex))
						{
							RO.lastIndex=new NumberObject(index+1,engine);
							if(index==start||index==t.Length)
							{
								continue;
							}
						}
						aO.push(match);
						start=Evaluate.GetInt(match.getSubValue("lastIndex",null));
					}
				}while(match.className=="Array");
				RO.GlobalValue=end;
				int l=Evaluate.GetInt(aO.length);
				// With no separator match the whole string is the one item, unless the limit is 0.
				if(l==0)
				{
					// With no separator match the whole string is the one item.
					if(m!=0)
					{
						o.push(new StringObject(t,engine));
					}
				}
				else
				{
					int last=0;
					int k;
					for(k=Evaluate.GetInt(aO.length),l=0;l<k;l++)
					{
						// A piece is added only while fewer than m have been added or there is no
						// limit, but last still moves past every match. For example, "a,b,c" with
						// /,/ and limit 2 gives "a" and "b".
						if(i<m&&m>=0||m==-1)
						{
							o.push(new StringObject(t.Substring(last,Evaluate.GetInt(((ArrayObject)aO.GetValue(l)).getSubValue("index",null))-last),engine));
							i++;
						}
						last=Evaluate.GetInt(((ArrayObject)aO.GetValue(l)).getSubValue("lastIndex",null));
					}
					if(i<m&&m>=0||m==-1)
					{
						o.push(new StringObject(t.Substring(last),engine));
						i++;
					}
				}
			}
			else
			{
				int last=0;
				int next=0;
				// A plain separator is used through its ToString. Empty pieces are not added, so
				// "a,,b" split on "," gives "a" and "b".
				string match=separator.ToString();
				do
				{
					next=t.IndexOf(match,last);
					// An empty separator is taken one character on, so the string splits into
					// its characters.
					if(match.Length==0&&next<t.Length)
					{
						next++;
					}
					if(next<0)
					{
						next=t.Length;
						if(next-last>0)
						{
							if(i<m&m>=0||m==-1)
							{
								o.push(new StringObject(t.Substring(last,next-last),engine));
								i++;
							}
						}
						last=next;
					}
					else
					{
						if(next-last>0)
						{
							if(i<m&m>=0||m==-1)
							{
								o.push(new StringObject(t.Substring(last,next-last),engine));
								i++;
							}
						}
						last=next+match.Length;
					}
				}while(last<t.Length);
			}
			return o;
		}
		[Declared]
		public ScriptObject substring(ScriptObject start,ScriptObject end)
		{
			// Negative positions count from the end and are then clamped to 0 through len, and
			// swapped if end is before start. len is passed to GetInt for the end. For example,
			// "hello" with -3 gives s=2 and e=5, so "llo". With 4 and 1 the positions are swapped,
			// giving "ell".
			int len=((string)GetValue()).Length;
			int s=Evaluate.GetInt(start);
			int e=Evaluate.GetInt(end,len);
			if(s<0)
			{
				s=len+s;
			}
			if(e<0)
			{
				e=len+e;
			}
			if(s<0)
			{
				s=0;
			}
			if(e<0)
			{
				e=0;
			}
			if(s>len)
			{
				s=len;
			}
			if(e>len)
			{
				e=len;
			}
			if(e<s)
			{
				int i=e;
				e=s;
				s=i;
			}
			return new StringObject(((string)GetValue()).Substring(s,e-s),engine);
		}
		[Declared]
		public ScriptObject toLowerCase()
		{
			return new StringObject(Tools.StringToLower((string)GetValue()),engine);
		}
		[Declared]
		public ScriptObject toLocaleLowerCase()
		{
			return new StringObject(Tools.StringToLower(toLocaleString().ToString()),engine);
		}
		[Declared]
		public ScriptObject toUpperCase()
		{
			return new StringObject(Tools.StringToUpper((string)GetValue()),engine);
		}
		[Declared]
		public ScriptObject toLocaleUpperCase()
		{
			return new StringObject(Tools.StringToUpper(toLocaleString().ToString()),engine);
		}
		[Declared]
		public ScriptObject length
		{
			get
			{
				// A new Number is built on each read from the current string's length.
				return new NumberObject(((string)GetValue()).Length,engine);
			}
		}
		public override ScriptObject Operate(ElementTypes E, ScriptObject A)
		{
			if(E==ElementTypes.Plus)
			{
				// Whatever type A is, its ToString is appended to this string.
				StringObject NewString=new StringObject(ToString()+A.ToString(),engine);
				return NewString;
			}
			else if(E==ElementTypes.CompareNotEquals)
			{
				// Any value that is not a .NET string counts as not equal.
				if(A.GetValue() is string)
				{
					return new BooleanObject(((string)(GetValue()))!=((string)(A.GetValue())),engine);
				}
				else
				{
					return new BooleanObject(true,engine);
				}
			}
			else if(E==ElementTypes.CompareEquals)
			{
				if(A.GetValue() is string)
				{
					return new BooleanObject(((string)(GetValue()))==((string)(A.GetValue())),engine);
				}
				else
				{
					// Equality with a non-string value reports false.
					return new BooleanObject(false,engine);
				}
			}
			else
			{
				return base.Operate (E, A);
			}
		}
	}
}
