/*
 * Lists player modes: playing, playing a timeline, debug, or web page.
 */
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Controls
{
	/// <summary>
	/// PlayerState
	/// </summary>
	public enum PlayerState
	{
		Playing,

		PlayingTimeline,

		Debug,

		WebPage
	}
}
