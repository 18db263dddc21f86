using System.Collections.Generic;

namespace LordaNo.Scripting.Blocks
{
	/// <summary>
	/// A node of the parsed block tree: it takes the parser's tokens in AddElement, which answers
	/// the nest that takes the next token, and holds the elements and child nests that Evaluate
	/// runs.
	/// </summary>
	public interface Nest
	{
		Engine engine { get; }
		Nest Parent { get; set; }
		string Label { get; set; }
		string HelpfulName { get; }
		int LineNumber { get; }
		bool CanEnd { get; }
		int Count { get; }
		object Element(int Index);
		Nest AddElement(ScriptElement NewSE, List<string> ErrorText);
		Nest AddBlock(Nest NewNest);
		Nest EndOfBlock();
		void FixBrackets();
		string ToString(int Indent);
	}
}
