namespace LordaNo.Controls
{
	/// <summary>
	/// VItemXY delegate.
	/// </summary>
	public delegate void VNestItemXY(NestItem Item, int X, int Y);
}
