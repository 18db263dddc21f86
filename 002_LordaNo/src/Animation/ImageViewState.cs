namespace LordaNo.Animation
{
	/// <summary>
	/// Defines the state of an ImageViewer - changing images with transition or waiting for changes.
	/// </summary>
	public enum ImageViewState
	{
		/// <summary>
		/// Waiting for User Events
		/// </summary>
		Waiting,

		/// <summary>
		/// Transition between screens.
		/// </summary>
		Transition
	}
}
