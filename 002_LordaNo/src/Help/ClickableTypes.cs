namespace LordaNo.Help
{
	/// <summary>
	/// How a help page item answers the mouse.
	/// </summary>
	internal enum ClickableTypes
	{
		None,
		Text,
		Button,
		Grid
	}
}
