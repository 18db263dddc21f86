namespace LordaNo.CustomValues
{
	/// <summary>
	/// Tools available in the image editor; each name is its toolbar id less "Image".
	/// </summary>
	public enum ImageTools
	{
		Draw,

		DrawLine,

		DrawCircle,

		DrawBox,

		Erase,

		Smudge,

		FloodFill,

		ColorDropper,

		Crop,

		Cutout
	}
}
