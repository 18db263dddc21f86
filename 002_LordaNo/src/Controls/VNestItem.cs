namespace LordaNo.Controls
{
	/// <summary>
	/// VNestItem delegate.
	/// </summary>
	public delegate void VNestItem(NestItem Item);
}
