/*
 * Declares a frame on a sprite's timeline: its time, owning sprite and holder, position, zoom,
 * angle, skew, opacity and visibility flags, with a visibility test and XML export.
 */
using PeldeLia;
using PeldeLia.Utilities;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
	public interface ITimelineFrame
	{
		int Time {get; set;}

		Sprite Parent {get;}

		bool IsScript {get;}

		Degrees Angle {get;set;}
	
		Degrees ActualAngle {get;}

		bool Hidden {get;}

		bool Locked {get;}

		bool Transition {get; set;}

		bool Visible {get; set;}

		bool UseTimeline {get; set;}
	
		double X {get; set;}
	
		double Y {get; set;}

		double ZoomX {get; set;}

		double ZoomY {get; set;}

		double CAngle {get; set;}
		
		double CRadius {get; set;}

		Easing SkewX {get; set;}

		Easing SkewY {get; set;}

		Percent Opacity {get; set;}

		CenterBound CenterBounds {get; set;}

		ISceneHolder FindHolder {get;}

		/// <summary>
		/// Takes the movie time as a double, while Time is an int.
		/// </summary>
		bool IsVisibleAt(double MovieTime);

		string ToXml();
	}
}
