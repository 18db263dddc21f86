namespace LordaNo.Animation
{
	/// <summary>
	/// ShapeElementTypes
	/// </summary>
	public enum ShapeElementTypes
	{
		/// <summary>
		/// A line.
		/// </summary>
		Line,

		/// <summary>
		/// An arc.
		/// </summary>
		Arc,

		/// <summary>
		/// Close ends a shape's path; Start begins one.
		/// </summary>
		Close,

		Start
	}
}
