namespace LordaNo.Animation
{
	/// <summary>
	/// IconAligns. Aligns an icon between nine pre-defined points.
	/// </summary>
	public enum IconAligns
	{
		/// <summary>
		/// Icon will be at the top left.
		/// </summary>
		TopLeft,

		/// <summary>
		/// Icon will be at the top in the middle.
		/// </summary>
		Top,

		/// <summary>
		/// Icon will be at the top right.
		/// </summary>
		TopRight,

		/// <summary>
		/// Icon will be at the left.
		/// </summary>
		Left,

		/// <summary>
		/// Icon will be at the center.
		/// </summary>
		Center,

		/// <summary>
		/// Icon will be at the right.
		/// </summary>
		Right,

		/// <summary>
		/// Icon will be at the bottom left.
		/// </summary>
		BottomLeft,

		/// <summary>
		/// Icon will be at the bottom in the middle.
		/// </summary>
		Bottom,

		/// <summary>
		/// Icon will be at the bottom right.
		/// </summary>
		BottomRight
	}
}
