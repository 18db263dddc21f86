namespace LordaNo.Scripting
{
	/// <summary>
	/// How a statement hands control on: None runs on, the others leave the block.
	/// </summary>
	public enum FlowTypes
	{
		None,
		Break,
		Continue,
		Return
	}
}
