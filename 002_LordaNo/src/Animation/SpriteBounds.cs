/*
 * Holds a sprite's position, rotation angle, opacity and horizontal, vertical and font zoom as
 * public fields that the constructor sets together.
 */
namespace LordaNo.Animation
{
	public class SpriteBounds
	{

		public double Angle;
		public int X;
		public int Y;
		public double Opacity = 100;
		public double ZoomX = 1;
		public double ZoomY = 1;
		public double FontZoom = 1;

		public SpriteBounds(int NewX, int NewY, double NewAngle, double NewOpacity, double NewZoomX, double NewZoomY, double NewFontZoom)
		{
			X = NewX;
			Y = NewY;
			Angle = NewAngle;
			Opacity = NewOpacity;
			ZoomX = NewZoomX;
			ZoomY = NewZoomY;
			FontZoom = NewFontZoom;
		}

		public override string ToString()
		{
			// FontZoom is left out of this text form.
			return "SB (" + X + "," + Y + "," + ZoomX + "," + ZoomY + ") Angle=" + Angle + " Opacity=" + Opacity;
		}

	}

}
