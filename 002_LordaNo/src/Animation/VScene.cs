namespace LordaNo.Animation
{
	/// <summary>
	/// VScene delegate.
	/// </summary>
	public delegate void VScene(Scene Value);
}
