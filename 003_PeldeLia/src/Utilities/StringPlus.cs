using System;

namespace PeldeLia.Utilities
{
	/// <summary>
	/// A Character with type
	/// </summary>
	public struct CharPlus
	{
		public char Value;
		public CharTypes Type;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="NewValue"></param>
		public CharPlus(char NewValue)
		{
			this.Value = NewValue;
			// New characters start as Unknown until a parser tags them.
			Type = CharTypes.Unknown;
		}

		/// <summary>
		/// Constructor 2
		/// </summary>
		/// <param name="NewValue"></param>
		/// <param name="NewType"></param>
		public CharPlus(char NewValue, CharTypes NewType)
		{
			this.Value = NewValue;
			this.Type = NewType;
		}


	}

	/// <summary>
	/// A String made up of CharPlus
	/// </summary>
	public struct StringPlus
	{
		/// <summary>
		/// An array of CharPlus
		/// </summary>
		public CharPlus[] Value;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="C"></param>
		/// <param name="Length"></param>
		public StringPlus(char C, int Length)
		{
			this.Value = new CharPlus[Length];
			for (int i = 0; i < Length; i++)
			{
				Value[i] = new CharPlus(C);
			}
		}

		/// <summary>
		/// Constructor 2
		/// </summary>
		/// <param name="NewValue"></param>
		public StringPlus(string NewValue)
		{
			// A null string gives an empty array rather than a null one, so Length and the other
			// members behave as for "".
			if (NewValue == null)
			{
				Value = new CharPlus[0];
			}
			else
			{
				Value = new CharPlus[NewValue.Length];
				for (int i = 0; i < NewValue.Length; i++)
				{
					Value[i] = new CharPlus(NewValue[i]);
				}
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="NewValue"></param>
		public StringPlus(char NewValue)
		{
			Value = new CharPlus[1];
			Value[0] = new CharPlus(NewValue);
		}

		/// <summary>
		/// Set the type of a Character
		/// </summary>
		/// <param name="Index"></param>
		/// <param name="NewType"></param>
		public void SetType(int Index, CharTypes NewType)
		{
			// This writes through to the shared array. Because the struct copies only the
			// reference, tagging a copy such as Line in the parsers updates the list's element.
			this.Value[Index].Type = NewType;
		}

		/// <summary>
		/// Get the length of the string
		/// </summary>
		public int Length
		{
			get
			{
				if (Value == null)
				{
					return 0;
				}
				else
				{
					return Value.Length;
				}
			}
		}

		/// <summary>
		/// Determines if the string is Starts With
		/// </summary>
		/// <param name="Word"></param>
		/// <returns></returns>
		public bool StartsWith(string Word)
		{
			if (String.IsNullOrEmpty(Word) || (Word.Length > Value.Length))
			{
				return false;
			}

			for (int i = 0; i < Word.Length; i++)
			{
				if (Word[i] != Value[i].Value)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns a Sub string
		/// </summary>
		/// <param name="Start"></param>
		/// <param name="Length"></param>
		/// <returns></returns>
		public StringPlus Substring(int Start, int Length )
		{
			StringPlus Result = new StringPlus();
			Result.Value = new CharPlus[Length];
			// Start and Length are not checked, so a range past the end throws
			// IndexOutOfRangeException. The copied characters keep their types.
			for (int i = Start; i < Start+Length; i++)
			{
				Result.Value[i-Start] = Value[i];
			}
			return Result;
		}

		/// <summary>
		/// Determines if a string is equal to another object
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Only the characters are compared, not their types.
			if (obj is StringPlus)
			{
				StringPlus Text = (StringPlus)obj;
				if (Text.Length != Value.Length)
				{
					return false;
				}
				for (int i = 0; i < Text.Length; i++)
				{
					if (Text[i].Value != Value[i].Value)
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the hash code
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
 			// The hash code is not derived from the characters, so two equal strings may hash
 			// differently. Do not use this type as a dictionary key.
 			return base.GetHashCode();
		}


		/// <summary>
		/// Returns a sub string
		/// </summary>
		/// <param name="Start"></param>
		/// <returns></returns>
		public StringPlus Substring( int Start)
		{
			return Substring(Start, Value.Length - Start);
		}

		/// <summary>
		/// An indexer
		/// </summary>
		/// <param name="Index"></param>
		/// <returns></returns>
		public CharPlus this[int Index]
		{
			get
			{
				return Value[Index];
			}
		}

		/// <summary>
		/// Returns the first occurrence of a sub string
		/// </summary>
		/// <param name="Word"></param>
		/// <param name="Start"></param>
		/// <returns></returns>
		public int IndexOf(String Word, int Start)
		{
			// The length check ignores Start, so a word that fits the whole string but not the
			// rest after Start simply finds no match.
			if (String.IsNullOrEmpty(Word) || (Word.Length > Value.Length))
			{
				return -1;
			}

			int Index = 0;
			int Where = 0;
			for (int i = Start; i < Value.Length; i++)
			{
				if (Word[Index] == Value[i].Value)
				{
					if (Index == 0)
					{
						Where = i;
					}
					Index++;
					if (Index == Word.Length)
					{
						return Where;
					}
				}
				else
				{
					if (Index > 0)
					{
						// After a partial match fails, i is reset to the match start, and the
						// loop's i++ resumes one past it. For example, searching "aab" for "ab"
						// retries from index 1 and finds it.
						i = Where;
					}
					Index = 0;
				}
			}
			return -1;
		}

		/// <summary>
		/// Adds two strings
		/// </summary>
		/// <param name="c1"></param>
		/// <param name="c2"></param>
		/// <returns></returns>
		public static StringPlus operator +(StringPlus c1, StringPlus c2)
		{
			StringPlus Result = new StringPlus();
			// The result gets a new array, but the CharPlus elements are copied by value, so the
			// types travel with the characters.
			Result.Value = new CharPlus[c1.Length + c2.Length];
			for (int i = 0; i < c1.Length; i++)
			{
				Result.Value[i] = c1[i];
			}
			for (int i = 0; i < c2.Length; i++)
			{
				Result.Value[i + c1.Length] = c2[i];
			}
			return Result;
		}

		/// <summary>
		/// Converts a StringPlus to a String
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Only the characters are written out, so the types are dropped.
			HCStringBuilder Builder = new HCStringBuilder();
			if (Value != null)
			{
				for (int i = 0; i < Value.Length; i++)
				{
					Builder.Append(Value[i].Value);
				}
			}
			return Builder.ToString();
		}
	}
}
