using PeldeLia.Languages;

namespace LordaNo.Animation
{
	/// <summary>
	/// MovieCursors. Differents cursors that can be placed on the screen.
	/// </summary>
	public enum MovieCursors
	{
		/// <summary>
		/// Standard arrow cursor
		/// </summary>
		CursorArrow,

		/// <summary>
		/// Crosshair cursor
		/// </summary>
		CursorCrosshair,

		/// <summary>
		/// Hand pointing cursor
		/// </summary>
		CursorPointer,

		/// <summary>
		/// Move cursor (four arrow cursor)
		/// </summary>
		CursorMove,

		/// <summary>
		/// Up and down resize cursor
		/// </summary>
		CursorNSResize,

		/// <summary>
		/// Left and right resize cursor
		/// </summary>
		CursorEWResize,

		/// <summary>
		/// Bottom left to top right resize cursor
		/// </summary>
		CursorNESWResize,

		/// <summary>
		/// Top left to bottom right resize cursor
		/// </summary>
		CursorNWSEResize,

		/// <summary>
		/// The text cursor
		/// </summary>
		CursorText,

		/// <summary>
		/// The wait (egg timer) cursor
		/// </summary>
		CursorWait,

		/// <summary>
		/// The help arrow cursor
		/// </summary>
		CursorHelping,

		/// <summary>
		/// The progress cursor (wait no longer)
		/// </summary>
		CursorProgress,

		/// <summary>
		/// No cursor. Invisible cursor
		/// </summary>
		CursorNone,

		/// <summary>
		/// Custom cursor.
		/// </summary>
		CursorCustom
	}
}
