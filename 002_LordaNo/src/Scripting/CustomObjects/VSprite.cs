using LordaNo.Animation;

namespace LordaNo.Scripting.CustomObjects
{
	/// <summary>
	/// Called with a sprite that a script added or removed and the index of its scene.
	/// </summary>
	internal delegate void VSprite(Sprite NewSprite, int NewScene);
}
