namespace LordaNo.Controls
{
	/// <summary>
	/// BoolNestItemString delegate.
	/// </summary>
	public delegate bool BoolNestItemString(NestItem Item, string NewId);
}
