namespace LordaNo.Controls
{
	/// <summary>
	/// StringNestItemString delegate.
	/// </summary>
	public delegate string StringNestItemString(NestItem Item, string NewString);
}
