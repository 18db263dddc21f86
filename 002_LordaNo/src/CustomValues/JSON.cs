/*
 * Parses JSON-like text in one forward pass into a tree of JElement objects. The JSON constructor
 * drops one pair of outer square brackets and hands the rest to a root JElement. Each JElement
 * scans characters and recurses for every unquoted bracket or brace, all sharing one
 * JSONParseStatus. Scalars become string properties, named objects or arrays become element
 * properties, and unnamed ones become children.
 */
using System.Collections.Generic;

namespace LordaNo.CustomValues
{
	public class JSON
	{
		public JElement Root;

		public JSON(string Source)
		{
			if (Source.StartsWith("[") && Source.EndsWith("]"))
				Source = Source.Substring(1, Source.Length - 2);
			JSONParseStatus Status = new JSONParseStatus();
			Root = new JElement(Source, Status, false);
		}
	}

	/// <summary>
	/// One instance is shared by every nested JElement: Pos is the cursor, and InQuote and InName
	/// say whether text is quoted and whether it belongs to a name or a value.
	/// </summary>
	public class JSONParseStatus
	{
		public int Pos = 0;
		public int Level = 0;
		public bool InQuote = false;
		public bool InName = true;
	}

	public class JElement
	{
		public JElement(string Source, JSONParseStatus Status, bool NewIsArray)
		{
			IsArray = NewIsArray;
			char cur;
			PeldeLia.HCStringBuilder CurName = new PeldeLia.HCStringBuilder();
			PeldeLia.HCStringBuilder CurValue = new PeldeLia.HCStringBuilder();
			for (; Status.Pos < Source.Length; Status.Pos++)
			{
				cur = Source[Status.Pos];
				switch (cur)
				{
					// An opening bracket after a name and colon becomes a named element;
					// otherwise, as at the start or inside an array, it becomes an unnamed child.
					// Pos is stepped back after the call because the child already moved past its
					// closing bracket, and the loop's own Pos++ would otherwise skip a character.
					case '[':
					case '{':
						if (Status.InQuote)
						{
							if (Status.InName)
								CurName.Append(cur);
							else
								CurValue.Append(cur);
						}
						else
						{
							if (Status.InName == false)
							{
								Status.Pos++;
								Status.Level++;
								Status.InName = true;
								AddProperty(CurName, new JElement(Source, Status, cur == '['), Status);
								Status.Pos--;
							}
							else
							{
								Status.Pos++;
								Status.Level++;
								MySubElements.Add(new JElement(Source, Status, cur == '['));
								Status.Pos--;
							}
						}
						break;
					case ']':
					case '}':
						if (Status.InQuote)
						{
							if (Status.InName)
								CurName.Append(cur);
							else
								CurValue.Append(cur);
						}
						else
						{
							// An unquoted closing bracket stores any pending unquoted value, such
							// as the 5 in {"n":5}, and ends this element.
							if (CurName.Length > 0)
								AddProperty(CurName, CurValue, Status);
							Status.Pos++;
							Status.Level--;
							return;
						}
						break;
					// Inside quotes, the backslash is dropped and the next character is copied as
					// is, so a backslash before a quote keeps the quote in the text.
					case '\\': // CNTL - CHARACTER LITERAL
						if (Status.InQuote)
						{
							Status.Pos++;
							cur = Source[Status.Pos];
							if (Status.InName)
								CurName.Append(cur);
							else
								CurValue.Append(cur);
						}
						break;
					case '"':
						if (Status.InQuote)
						{
							AddProperty(CurName, CurValue, Status);
							Status.InQuote = false;
						}
						else
							Status.InQuote = true;
						break;
					case ',':
						if (Status.InQuote)
						{
							if (Status.InName)
								CurName.Append(cur);
							else
								CurValue.Append(cur);
						}
						else if (CurName.Length > 0)
						{
							AddProperty(CurName, CurValue, Status);
						}
						break;
					case ':':
						if (Status.InQuote)
						{
							if (Status.InName)
								CurName.Append(cur);
							else
								CurValue.Append(cur);
						}
						else
							Status.InName = false;
						break;
					default:
						if (Status.InName)
							CurName.Append(cur);
						else
							CurValue.Append(cur);
						break;
				}
			}
		}

		/// <summary>
		/// In an object, a finished name only switches to value mode, while a value, or any quoted
		/// string in an array, is stored under the current name text. So ["x","y"] gives string
		/// properties x and y with empty values. A repeated name takes the first free suffix, so a
		/// second a is stored as a (1) and a third as a (2).
		/// </summary>
		private void AddProperty(PeldeLia.HCStringBuilder Name, PeldeLia.HCStringBuilder Value, JSONParseStatus Status)
		{
			if (Status.InName && !IsArray)
				Status.InName = false;
			else
			{
				Status.InName = true;
				if (MyStringProperties.ContainsKey(Name.ToString()))
				{
					int NameID = 0;
					do
						NameID++;
					while (MyStringProperties.ContainsKey(Name + " (" + NameID + ")"));
					MyStringProperties.Add(Name + " (" + NameID + ")", Value.ToString());
					MyStringNames.Add(Name + " (" + NameID + ")");
				}
				else
				{
					MyStringProperties.Add(Name.ToString(), Value.ToString());
					MyStringNames.Add(Name.ToString());
				}
				Name.Length = 0;
				Value.Length = 0;
			}
		}

		/// <summary>
		/// Stores a nested element under its name with the same suffix rule, returns to name mode
		/// and clears the name buffer.
		/// </summary>
		private void AddProperty(PeldeLia.HCStringBuilder Name, JElement Value, JSONParseStatus Status)
		{
			Status.InName = true;
			if (MyElementProperties.ContainsKey(Name.ToString()))
			{
				int NameID = 0;
				do
					NameID++;
				while (MyElementProperties.ContainsKey(Name + " (" + NameID + ")"));
				MyElementProperties.Add(Name + " (" + NameID + ")", Value);
				MyElementNames.Add(Name + " (" + NameID + ")");
			}
			else
			{
				MyElementProperties.Add(Name.ToString(), Value);
				MyElementNames.Add(Name.ToString());
			}
			Name.Length = 0;
		}

		private bool IsArray;
		private List<JElement> MySubElements = new List<JElement>();
		private Dictionary<string, string> MyStringProperties = new Dictionary<string, string>();
		private Dictionary<string, JElement> MyElementProperties = new Dictionary<string, JElement>();
		/// <summary>
		/// These name lists keep parse order for the index-based getters, which the dictionaries do
		/// not guarantee.
		/// </summary>
		private List<string> MyStringNames = new List<string>();
		private List<string> MyElementNames = new List<string>();
		public int CountChildren { get { return MySubElements.Count; } }
		public int CountStrings { get { return MyStringProperties.Count; } }
		public int CountElements { get { return MyElementProperties.Count; } }
		public JElement GetChild(int Index) { return MySubElements[Index]; }
		public string GetStringName(int Index) { return MyStringNames[Index]; }
		public string GetElementName(int Index) { return MyElementNames[Index]; }
		public string GetString(int Index) { return MyStringProperties[MyStringNames[Index]]; }
		public JElement GetElement(int Index) { return MyElementProperties[MyElementNames[Index]]; }
		public string GetString(string Name) { return MyStringProperties[Name]; }
		public JElement GetElement(string Name) { return MyElementProperties[Name]; }

		public override string ToString()
		{
			PeldeLia.HCStringBuilder ret = new PeldeLia.HCStringBuilder();
			ret.Append("[ JElement Elements=" + CountElements + " Strings=" + CountStrings + " Children=" + CountChildren + " ]\r\n");
			return ret.ToString();
		}

		public string ToDetailedString()
		{
			PeldeLia.HCStringBuilder ret = new PeldeLia.HCStringBuilder();
			ret.Append("[ JElement Elements=" + CountElements + " Strings=" + CountStrings + " Children=" + CountChildren + " ]\r\n");

			for (int a = 0; a < CountElements; a++)
				ret.Append("Element. " + GetElementName(a) + "\r\n");
			for (int a = 0; a < CountStrings; a++)
				ret.Append("String. " + GetStringName(a) + "=" + GetString(a) + "\r\n");
			if (CountChildren > 0)
			{
				System.Console.WriteLine("Children:");
				for (int a = 0; a < CountChildren; a++)
					ret.Append(GetChild(a));
			}
			return ret.ToString();
		}
	}
}
