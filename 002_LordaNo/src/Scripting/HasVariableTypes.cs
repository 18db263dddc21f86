namespace LordaNo.Scripting
{
	/// <summary>
	/// What a name stands for in a block: a parse-time Function or Property, a Variable, or a
	/// RunFunction set while running.
	/// </summary>
	public enum HasVariableTypes
	{
		None,
		Variable,
		Function,
		RunFunction,
		Property
	}
}
