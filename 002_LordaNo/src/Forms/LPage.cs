namespace LordaNo.Forms
{
	/// <summary>
	/// The page the licence form shows.
	/// </summary>
	internal enum LPage
	{
		Interface,
		TChoice,
		Warning,
		UpLK,
		LK,
		T,
		AOffline
	}
}
