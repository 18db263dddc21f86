namespace LordaNo.Forms
{
	/// <summary>
	/// The page the licence form shows. A new form starts on the first, Warning.
	/// </summary>
	internal enum LPage
	{
		Warning,
		Interface,
		TChoice,
		UpLK,
		LK,
		T,
		AOffline
	}
}
