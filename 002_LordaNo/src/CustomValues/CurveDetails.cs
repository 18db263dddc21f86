using System;
using PeldeLia;

namespace LordaNo.CustomValues
{
	public class CurveDetails
	{
		/// <summary>
		/// The center of the bezier curve
		/// </summary>
		public HCPointD Center;
		/// <summary>
		/// The scaled center of the bezier curve, according to the current zoom. Only used for display, not intended to be set.
		/// </summary>
		public HCPointD CenterZoom;
		/// <summary>
		/// The start angle of the bezier curve, in degrees
		/// </summary>
		public double StartAngle;
		/// <summary>
		/// The amount of arc of the bezier curve, in degrees
		/// </summary>
		public double SweepAngle;
		/// <summary>
		/// The radius of the bezier curve
		/// </summary>
		public double Radius;
		/// <summary>
		/// The scaled radius of the bezier curve, according to the current zoom. Only used for display, not intended to be set.
		/// </summary>
		public double RadiusZoom;

		/// <summary>
		/// Create empty CurveDetails object
		/// </summary>
		public CurveDetails()
		{
		}

		/// <summary>
		/// Gets curve data for 2 vertices and "bulge" value
		/// </summary>
		/// <param name="AX">X position of point A</param>
		/// <param name="AY">Y position of point A</param>
		/// <param name="BX">X position of point B</param>
		/// <param name="BY">Y position of point B</param>
		/// <param name="Adjust">The amount of bulge - between -100 to 100</param>
		public static CurveDetails GetCurve(double AX, double AY, double BX, double BY, double Adjust)
		{
			// The chord AB has length LenAB; the arc through A and B subtends ang at the center,
			// so Radius = LenAB/2 / sin(ang/2). Example: Adjust 50 gives ang = 90°, and for LenAB
			// 10 the radius is about 7.07.
			CurveDetails Curve = new CurveDetails();
			double AngAB = Tools.GetAngleRad(AX, AY, BX, BY);
			double LenAB = Math.Sqrt(Math.Pow(BX - AX, 2) + Math.Pow(BY - AY, 2));

			double ang = System.Math.PI * (Math.Abs(Adjust) / 100);
			double tan = Math.Tan(ang / 2);
			double sine = Math.Sin(ang / 2);

			double toCenter = 0;
			// At Adjust 0 the tangent is zero, so toCenter stays 0 and the center is the midpoint
			// of AB.
			if (tan != 0)
				toCenter = LenAB / 2 / tan;

			Curve.Radius = 0;
			// At Adjust 0 the radius stays 0 instead of dividing by zero.
			if (sine != 0)
				Curve.Radius = LenAB / 2 / sine;

			HCPointD Center = new HCPointD((BX + AX) / 2, (BY + AY) / 2);

			// The center lies on the perpendicular to AB; the sign of Adjust picks which side.
			double adjust = Math.PI / 2;
			if (Adjust < 0)
				adjust = -adjust;

			Curve.Center.X = Center.X + toCenter * Math.Cos(AngAB + adjust);
			Curve.Center.Y = Center.Y + toCenter * Math.Sin(AngAB + adjust);

			double start = AngAB - adjust - ang / 2;

			Curve.StartAngle = start / Math.PI * 180;
			Curve.SweepAngle = ang / Math.PI * 180;

			// A negative bulge draws the same arc from the other end, so the start shifts by the
			// sweep and the sweep turns negative.
			if (Adjust < 0)
			{
				Curve.StartAngle += Curve.SweepAngle;
				Curve.SweepAngle = -Curve.SweepAngle;
			}
			return Curve;
		}
	}
}
