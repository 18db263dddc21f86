/*
 * Holds an identifier string with value equality and implicit conversion to string, and Parse
 * builds one from arbitrary text.
 */
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.CustomValues
{
	public struct ScriptId
	{
		private string MyValue;

		public ScriptId(string NewValue)
		{
			this.MyValue = NewValue;
		}

		public string Value
		{
			get
			{
				return MyValue;
			}
			set
			{
				MyValue = value;
			}
		}

		/// <summary>
		/// Keeps only letters, digits and underscores, in order, so "my-id 2" becomes "myid2".
		/// Null, empty or all-punctuation input gives an empty id, and IsLetterOrDigit also accepts
		/// non-ASCII letters.
		/// </summary>
		public static ScriptId Parse(string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return new ScriptId(string.Empty);
			}
			char Ch;
			HCStringBuilder SB = new HCStringBuilder();
			for (int I = 0; I < Value.Length; ++I)
			{
				Ch = Value[I];
				if (char.IsLetterOrDigit(Ch) || Ch == '_')
				{
					SB.Append(Ch);
				}
			}
			string Result = SB.ToString();
			return new ScriptId(Result);
		}

		public override int GetHashCode()
		{
			return MyValue.GetHashCode();
		}
		
		public override bool Equals(object obj)
		{
			if (obj is ScriptId)
			{
				return ((ScriptId)obj).Value == MyValue;
			}
			return false;
		}

		public static bool operator ==(ScriptId x, ScriptId y)
		{
			return (x.Value == y.Value);
		}

		public static bool operator !=(ScriptId x, ScriptId y)
		{
			return (x.Value != y.Value);
		}

		public static implicit operator string(ScriptId x)
		{
			return x.Value;
		}

		public override string ToString()
		{
			return MyValue;
		}
	}
}
