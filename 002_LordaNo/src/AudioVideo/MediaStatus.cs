/*
 * Internal playback states for media: none, stopped, paused, or running.
 */
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.AudioVideo
{
	/// <summary>
	/// MediaStatus
	/// </summary>
	enum MediaStatus
	{
		None,

		Stopped,

		Paused,

		Running
	}
}
