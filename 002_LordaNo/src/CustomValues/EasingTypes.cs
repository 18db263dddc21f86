using PeldeLia.Languages;

namespace LordaNo.CustomValues
{
	/// <summary>
	/// EasingType. The different types of easing
	/// 
	/// Easing is used to control a movement to make it more realistic and smooth.
	/// 
	/// E.G. When something hits a wall and bounces off its speed increases all the way
	/// and then slows down just before it bounces. A linear movement would just go from
	/// one point to another at the same speed and then just snap to another speed back
	/// again. Using ease out only ould bounce it back at speed and then ease it to
	/// its new speed avoiding the abrupt change. And using ease in would speed it up
	/// after a small amout of time to match the bounce back speed.
	/// </summary>
	public enum EasingTypes
	{
		/// <summary>
		/// Linear. A perfectly linear ease.
		/// </summary>
		EaseLinear,
		
		/// <summary>
		/// EaseInQuad. Ease in, Slow speed up.
		/// </summary>
		EaseInQuad,

		/// <summary>
		/// EaseOutQuad. Ease Out. The speed starts fast and slows down.
		/// </summary>
		EaseOutQuad,

		/// <summary>
		/// EaseInOutQuad.
		/// </summary>
		EaseInOutQuad,

		/// <summary>
		/// EaseInCubic.
		/// </summary>
		EaseInCubic,

		/// <summary>
		/// EaseOutCubic.
		/// </summary>
		EaseOutCubic,

		/// <summary>
		/// EaseInOutCubic.
		/// </summary>
		EaseInOutCubic,

		/// <summary>
		/// EaseInQuart.
		/// </summary>
		EaseInQuart,

		/// <summary>
		/// EaseOutQuart.
		/// </summary>
		EaseOutQuart,

		/// <summary>
		/// EaseInOutQuart.
		/// </summary>
		EaseInOutQuart,

		/// <summary>
		/// EaseInQuint.
		/// </summary>
		EaseInQuint,

		/// <summary>
		/// EaseOutQuint.
		/// </summary>
		EaseOutQuint,

		/// <summary>
		/// EaseInOutQuint.
		/// </summary>
		EaseInOutQuint,

		/// <summary>
		/// EaseInSine.
		/// </summary>
		EaseInSine,

		/// <summary>
		/// EaseOutSine.
		/// </summary>
		EaseOutSine,

		/// <summary>
		/// EaseInOutSine.
		/// </summary>
		EaseInOutSine,

		/// <summary>
		/// EaseInExpo.
		/// </summary>
		EaseInExpo,

		/// <summary>
		/// EaseOutExpo.
		/// </summary>
		EaseOutExpo,

		/// <summary>
		/// EaseInOutExpo.
		/// </summary>
		EaseInOutExpo,

		/// <summary>
		/// EaseInCirc.
		/// </summary>
		EaseInCirc,

		/// <summary>
		/// EaseOutCirc.
		/// </summary>
		EaseOutCirc,

		/// <summary>
		/// EaseInOutCirc.
		/// </summary>
		EaseInOutCirc,

		/// <summary>
		/// EaseInElastic.
		/// </summary>
		EaseInElastic,

		/// <summary>
		/// EaseOutElastic.
		/// </summary>
		EaseOutElastic,

		/// <summary>
		/// EaseInOutElastic.
		/// </summary>
		EaseInOutElastic,

		/// <summary>
		/// EaseInBack.
		/// </summary>
		EaseInBack,

		/// <summary>
		/// EaseOutBack.
		/// </summary>
		EaseOutBack,

		/// <summary>
		/// EaseInOutBack.
		/// </summary>
		EaseInOutBack,

		/// <summary>
		/// EaseInBounce.
		/// </summary>
		EaseInBounce,

		/// <summary>
		/// EaseOutBounce.
		/// </summary>
		EaseOutBounce,

		/// <summary>
		/// EaseInOutBounce.
		/// </summary>
		EaseInOutBounce
	}
}
