/*
 * Bracketed array literal in the script tree; its contents print wrapped in square brackets, and
 * it takes its engine from the parent.
 */
using LordaNo.Scripting.Objects;

namespace LordaNo.Scripting.Blocks
{
	public sealed class ArrayBlock : BlockBase
	{
		public ArrayBlock(Nest NewParent, string NewHelpfulName, int NewLineNumber)
			: base(NewParent, NewParent.engine, NewHelpfulName, NewLineNumber)
		{
		}

		public override string ToString(int Indent)
		{
			return "[" + base.ToString(Indent) + "]";
		}
	}
}
