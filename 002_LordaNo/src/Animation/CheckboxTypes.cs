using PeldeLia.Languages;
using PeldeLia;

namespace LordaNo.Animation
{
	/// <summary>
	/// CheckboxTypes defines checkbox types for use in checkboxes and toggle buttons
	/// </summary>
	public enum CheckboxTypes
	{
		/// <summary>
		/// A tick when onward
		/// </summary>
		Tick,
		/// <summary>
		/// A tick when onward and a cross when offward
		/// </summary>
		TickAndCross,
		/// <summary>
		/// A cross when onward
		/// </summary>
		Cross,
		/// <summary>
		/// A filled circle when onward
		/// </summary>
		Circle,
		/// <summary>
		/// A filled square when onward
		/// </summary>
		Square,
		/// <summary>
		/// A circle at the end when onward
		/// </summary>
		CircleSlide,
		/// <summary>
		/// A square at the end when onward
		/// </summary>
		SquareSlide
	}
}
