namespace LordaNo.Animation
{
	/// <summary>
	/// TextEffects. Text sprites with effects.
	/// </summary>
	public enum TextEffects
	{
		/// <summary>
		/// No text effect.
		/// </summary>
		None,

		/// <summary>
		/// Shadow, a second dark version of the text in the back.
		/// </summary>
		Shadow,

		/// <summary>
		/// Cutout, rectangles of text are broken out making adjacent colors appear.
		/// </summary>
		Cutout
	}
}
