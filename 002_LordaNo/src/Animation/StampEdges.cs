namespace LordaNo.Animation
{
	/// <summary>
	/// Specifies what edge to use in a text box library item.
	/// </summary>
	public enum StampEdges
	{
		/// <summary>
		/// No edge shape
		/// </summary>
		None,

		/// <summary>
		/// Jagged triangles
		/// </summary>
		Triangle,

		/// <summary>
		/// Jagged squares
		/// </summary>
		Box,

		/// <summary>
		/// Jagged circles inside the shape
		/// </summary>
		InsideCircle,

		/// <summary>
		/// Jagged circles outside the shape
		/// </summary>
		OutsideCircle,

		/// <summary>
		/// A wave shape.
		/// </summary>
		Wave
	}
}
