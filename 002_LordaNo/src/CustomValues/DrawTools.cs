/*
 * Lists the drawing editor's tools, from adjusting and drawing to erasing and adding points.
 */
namespace LordaNo.CustomValues
{
	public enum DrawTools
	{
		Adjust,

		Draw,

		DrawLine,

		DrawCircle,

		DrawBox,

		MoveShape,

		RotateShape,

		ScaleShape,

		Erase,

		AddPoint
	}
}
