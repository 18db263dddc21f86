/*
 * Wraps a .NET Regex built from a script pattern and flag string, and gives script code exec,
 * test, source, the flag properties and the $1 to $9 group readers. The g flag only changes how
 * exec chooses where to start, while i and m map to the matching RegexOptions. Every exec result,
 * or undefined on a miss, is stored in the static LastSearch, which all instances share. The $n
 * properties read their groups from it, so they reflect whichever exec or test ran last on any
 * RegExp object.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Objects
{
	/// <summary>
	/// Represents a regular expression object. Used when a Regular expression is declared in the script as /\s/
	/// exec and test is supported.
	/// </summary>
	public sealed class RegExpObject : ObjectBase
	{
		private bool MyGlobal;
		private bool MyIgnoreCase;
		private bool MyMultiline;
		/// <summary>
		/// Start position for the next global exec; each successful match sets it to the end of
		/// that match.
		/// </summary>
		private int MyLastIndex;
		/// <summary>
		/// Shared by every instance: the result array of the last exec, or undefined after a miss.
		/// </summary>
		public static ScriptObject LastSearch;
		public RegExpObject(string Pattern, string Flags, Engine NewEngine):base("RegExp", NewEngine)
		{
			char C;
			RegexOptions Options = new RegexOptions();
			// Flags are read one character at a time; letters other than g, i and m are ignored,
			// and a repeated letter changes nothing.
			for (int i = 0; i < Flags.Length; i++)
			{
				C = Flags[i];
				switch(C)
				{
					case 'g':
						MyGlobal = true;
						break;
					case 'i':
						MyIgnoreCase = true;
						if (Options == RegexOptions.None)
							Options = RegexOptions.IgnoreCase;
						else
							Options |= RegexOptions.IgnoreCase;
						break;

					case 'm':
						MyMultiline = true;
						if (Options == RegexOptions.None)
							Options = RegexOptions.Multiline;
						else
							Options |= RegexOptions.Multiline;
						break;
				}
			}

			Regex NewExp;
			if (Options == RegexOptions.None)
				NewExp = new Regex(Pattern);
			else
				NewExp = new Regex(Pattern, Options);
			
			// The compiled Regex is stored as this object's value; source, toString and exec read
			// it back with a cast.
			SetValue(NewExp);
		}

		[Declared (DeclaredTypes.Constructor)] public static ScriptObject RegExp(RunBlock RB, ScriptObject pattern, ScriptObject flags)
		{
			// Both arguments go through Evaluate.GetString, so script values of any type are taken
			// as text.
			return new RegExpObject(Evaluate.GetString(pattern), Evaluate.GetString(flags), RB.engine);
		}

		[Declared] public ScriptObject source { get { return new StringObject(((Regex)GetValue()).ToString(), engine); } }

		[Declared] public override ScriptObject toString()
		{
			// Flags are appended in the fixed order g, i, m, so pattern a with flags "mi" prints
			// as /a/im.
			string Flags = "/" + ((Regex)GetValue()).ToString() + "/";
			if (MyGlobal)
				Flags += "g";
			if (MyIgnoreCase)
				Flags += "i";
			if (MyMultiline)
				Flags += "m";
			return new StringObject(Flags, engine);
		}

		/// <summary>
		/// Host-side access to the g flag; unlike the script property global it can be changed,
		/// which alters how later exec calls choose where to start.
		/// </summary>
		public bool GlobalValue { get { return MyGlobal; } set { MyGlobal = value; } }
		[Declared] public ScriptObject global { get { return new BooleanObject(MyGlobal, engine); } }
		[Declared] public ScriptObject ignoreCase { get { return new BooleanObject(MyIgnoreCase, engine); } }
		[Declared] public ScriptObject multiline { get { return new BooleanObject(MyMultiline, engine); } }
		/// <summary>
		/// Script assignment goes through Evaluate.GetInt; a negative value or one past the text
		/// length makes the next global exec reset it to 0 and return undefined.
		/// </summary>
		[Declared] public ScriptObject lastIndex { get { return new NumberObject(MyLastIndex, engine); } set { MyLastIndex = Evaluate.GetInt(value); } }
		/// <summary>
		/// Returns undefined if no match, or an Array whose element 0 is the match
		/// </summary>
		/// <param name="text">String to search</param>
		/// <returns></returns>
		[Declared] public ScriptObject exec(ScriptObject text)
		{
			string SearchString = Evaluate.GetString(text);
			Regex RegEx = (Regex)GetValue();
			ArrayObject Results = new ArrayObject(engine);

			if (MyGlobal)
			{
				// A start position outside the text resets lastIndex to 0 and returns undefined
				// without searching.
				if (MyLastIndex < 0 || MyLastIndex > SearchString.Length)
				{
					MyLastIndex = 0;
					LastSearch = engine.global.undefined;
					return LastSearch;
				}
			}
			else
			{
				// Without g, every search starts at the beginning of the text.
				MyLastIndex = 0;
			}

			Match M = RegEx.Match(SearchString, MyLastIndex);

			if (M.Success)
			{
				Results.displayContents = true;
				// Example with /a/g on "banana": successive calls match at 1, 3 and 5 and leave
				// lastIndex at 2, 4 and 6. The fourth call starts at 6, finds nothing and returns
				// undefined, and lastIndex stays 6.
				MyLastIndex = M.Index + M.Length;

				// Group 0 is the whole match, followed by each capture group; a group that took no
				// part in the match adds an empty string.
				for (int i = 0; i < M.Groups.Count; i++)
					Results.push(new StringObject(M.Groups[i].Value, engine));

				Results.setSubValue("index", null, new NumberObject(M.Index, engine));
				Results.setSubValue("input", null, text);
				// This reads lastIndex after the update above, so it records where this match
				// ended.
				Results.setSubValue("lastIndex", null, this.lastIndex);
				LastSearch = Results;
				return Results;
			}
			LastSearch = engine.global.undefined;
			return LastSearch;
		}

		/// <summary>
		/// Test if object is found
		/// </summary>
		/// <param name="text">String to search</param>
		/// <returns></returns>
		[Declared] public ScriptObject test(ScriptObject text)
		{
			// This runs a full exec, so test also advances lastIndex in global mode and replaces
			// LastSearch.
			return new BooleanObject((this.exec(text).className == "Array") ? true : false, engine);
		}

        /// <summary>
        /// $n reads element n of LastSearch, the nth group; element 0 is the whole match. Before
        /// any exec, LastSearch is null, and reading its engine throws.
        /// </summary>
        [Declared("$1")] public static ScriptObject String1
        {
        	get 
        	{
        		// $n needs more than n elements. For example, /(\d+)-(\d+)/ on "12-34" gives
        		// ["12-34","12","34"], whose length is 3, so $1 is 12, $2 is 34 and $3 is empty.
        		if (LastSearch is ArrayObject && ((int)((ArrayObject)LastSearch).length.GetValue() > 1))
        			return new StringObject(((ArrayObject)LastSearch).GetValue(1).ToString(), LastSearch.engine);
        		return new StringObject(string.Empty, LastSearch.engine);
        	}
        }
        
        [Declared("$2")] public static ScriptObject String2
        {
        	get 
        	{
        		if (LastSearch is ArrayObject && ((int)((ArrayObject)LastSearch).length.GetValue() > 2))
        			return new StringObject(((ArrayObject)LastSearch).GetValue(2).ToString(), LastSearch.engine);
        		return new StringObject(string.Empty, LastSearch.engine);
        	}
        }
        [Declared("$3")] public static ScriptObject String3
        {
        	get 
        	{
        		if (LastSearch is ArrayObject && ((int)((ArrayObject)LastSearch).length.GetValue() > 3))
        			return new StringObject(((ArrayObject)LastSearch).GetValue(3).ToString(), LastSearch.engine);
        		return new StringObject(string.Empty, LastSearch.engine);
        	}
        }
		[Declared("$4")] public static ScriptObject String4
		{
			get
			{
				if (LastSearch is ArrayObject && ((int)((ArrayObject)LastSearch).length.GetValue() > 4))
					return new StringObject(((ArrayObject)LastSearch).GetValue(4).ToString(), LastSearch.engine);
				return new StringObject(string.Empty, LastSearch.engine);
			}
		}
		[Declared("$5")] public static ScriptObject String5
		{
			get
			{
				if (LastSearch is ArrayObject && ((int)((ArrayObject)LastSearch).length.GetValue() > 5))
					return new StringObject(((ArrayObject)LastSearch).GetValue(5).ToString(), LastSearch.engine);
				return new StringObject(string.Empty, LastSearch.engine);
			}
		}
		[Declared("$6")] public static ScriptObject String6
		{
			get
			{
				if (LastSearch is ArrayObject && ((int)((ArrayObject)LastSearch).length.GetValue() > 6))
					return new StringObject(((ArrayObject)LastSearch).GetValue(6).ToString(), LastSearch.engine);
				return new StringObject(string.Empty, LastSearch.engine);
			}
		}
		[Declared("$7")] public static ScriptObject String7
		{
			get
			{
				if (LastSearch is ArrayObject && ((int)((ArrayObject)LastSearch).length.GetValue() > 7))
					return new StringObject(((ArrayObject)LastSearch).GetValue(7).ToString(), LastSearch.engine);
				return new StringObject(string.Empty, LastSearch.engine);
			}
		}
		[Declared("$8")] public static ScriptObject String8
		{
			get
			{
				if (LastSearch is ArrayObject && ((int)((ArrayObject)LastSearch).length.GetValue() > 8))
					return new StringObject(((ArrayObject)LastSearch).GetValue(8).ToString(), LastSearch.engine);
				return new StringObject(string.Empty, LastSearch.engine);
			}
		}
		[Declared("$9")] public static ScriptObject String9
		{
			get
			{
				if (LastSearch is ArrayObject && ((int)((ArrayObject)LastSearch).length.GetValue() > 9))
					return new StringObject(((ArrayObject)LastSearch).GetValue(9).ToString(), LastSearch.engine);
				return new StringObject(string.Empty, LastSearch.engine);
			}
		}
    }
}
