namespace LordaNo.Animation
{
	/// <summary>
	/// ICursorItem is used to set a the mouse cursor when its on the screen.
	/// </summary>
	public interface ICursorItem
	{
		/// <summary>
		/// Cursor that should be displayed.
		/// </summary>
		MovieCursors Cursor {get; set;}
	}
}
