namespace DalraNia.Controls
{
	/// <summary>
	/// Limits shared by the timeline controls. Times are counted in frames, 12 to the second.
	/// </summary>
	static class CommonSettings
	{
		/// <summary>
		/// The last frame a timeline reaches: one hour at 12 frames a second.
		/// </summary>
		public const int TimeLineMaxFrame = 12 * 60 * 60;
	}
}
