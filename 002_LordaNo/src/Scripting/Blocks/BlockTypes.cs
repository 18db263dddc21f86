namespace LordaNo.Scripting.Blocks
{
	/// <summary>
	/// How a BracketBlock reads its tokens: one expression, a parameter list, call arguments or a
	/// for header.
	/// </summary>
	public enum BracketBlockTypes
	{
		Normal,
		Function,
		FunctionCall,
		For
	}

	/// <summary>
	/// What an UnknownBlock turned out to be.
	/// </summary>
	public enum UnknownBlockTypes
	{
		Expression,
		SetVariable,
		Label
	}
}
