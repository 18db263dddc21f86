using PeldeLia.Languages;

namespace LordaNo.Animation
{
	/// <summary>
	/// LibraryItemTypes. The types of library types.
	/// </summary>
	public enum LibraryItemTypes
	{
		/// <summary>
		/// A image library item.
		/// </summary>
		Image,

		/// <summary>
		/// A text library item.
		/// </summary>
		Text,

		/// <summary>
		/// A line library item.
		/// </summary>
		Line,

		/// <summary>
		/// A box library item.
		/// </summary>
		Box,

		/// <summary>
		/// A round box library item.
		/// </summary>
		RoundBox,

		/// <summary>
		/// A circle library item.
		/// </summary>
		Circle,

		/// <summary>
		/// A triangle library item.
		/// </summary>
		Triangle,

		/// <summary>
		/// A button library item
		/// </summary>
		Button,

		/// <summary>
		/// A toggle button library item
		/// </summary>
		ToggleButton,

		/// <summary>
		/// A round angled triangle library item.
		/// </summary>
		RightTriangle,

		/// <summary>
		/// A star library item.
		/// </summary>
		Star,

		/// <summary>
		/// A segment library item.
		/// </summary>
		Segment,

		/// <summary>
		/// A donut library item.
		/// </summary>
		Donut,

		/// <summary>
		/// A donut segment library item.
		/// </summary>
		DonutSegment,

		/// <summary>
		/// An arrow library item.
		/// </summary>
		Arrow,
	
		/// <summary>
		/// A plus library item.
		/// </summary>
		Plus,

		/// <summary>
		/// A diamond library item.
		/// </summary>
		Diamond,

		/// <summary>
		/// A regular shape library item.
		/// </summary>
		RegularShape,

		/// <summary>
		/// A Tear library item.
		/// </summary>
		Tear,

		/// <summary>
		/// A Regular border used to create a regular stroketype shape.
		/// </summary>
		RegularBorder,

		/// <summary>
		/// A drawing box comprised of lines.
		/// </summary>
		Drawing,

		/// <summary>
		/// A YouTube video library item.
		/// </summary>
		YouTube,

		/// <summary>
		/// A link to something else.
		/// </summary>
		Link,

		/// <summary>
		/// A sound library item.
		/// </summary>
		Sound,

		/// <summary>
		/// An HTML library item.
		/// </summary>
		HTML,

		/// <summary>
		/// A link to a web page hosted somewhere else.
		/// </summary>
		Page,

		/// <summary>
		/// A Vimeo library item.
		/// </summary>
		Vimeo,
		
		/// <summary>
		/// An image slider.
		/// </summary>
		ImageViewer,

		/// <summary>
		/// A grid of images.
		/// </summary>
		ImageGrid,

        /// <summary>
        /// An slider of images, goes in reverse.
        /// </summary>
        ImageSequence,

		/// <summary>
		/// A text box library item, comprised of a text and a shape to go behind the text.
		/// </summary>
		Stamp,

		/// <summary>
		/// Has no description of its own; the one above belongs to Stamp.
		/// </summary>
		TextBox,

        /// <summary>
        /// A checkbox library item.
        /// </summary>
        InputCheckbox,

        /// <summary>
        /// An option (radio button) library item.
        /// </summary>
        InputOption,

		/// <summary>
		/// A text input library item.
		/// </summary>
		InputText,

        /// <summary>
        /// A list library item.
        /// </summary>
        InputSelect,

        /// <summary>
        /// A text input library item.
        /// </summary>
		InputPassword,

        /// <summary>
        /// A text input library item.
        /// </summary>
		InputHidden,

        /// <summary>
        /// A multi-line text input library item.
        /// </summary>
		InputMultilineText,

        /// <summary>
        /// A CSS file.
        /// </summary>
        CSSFile,

        /// <summary>
        /// A Javascript file.
        /// </summary>
        ScriptFile,

		/// <summary>
		/// A XML file.
		/// </summary>
		XMLFile,

		/// <summary>
		/// A timeline
		/// </summary>
		Timeline,

		/// <summary>
		/// A flash video item
		/// </summary>
		Video,

		/// <summary>
		/// A sound link. This will play a sound when the sprite is clicked.
		/// </summary>
		SoundLink,

		/// <summary>
		/// A hot spot, a clickable area with no visual appearance.
		/// </summary>
		HotSpot,

		/// <summary>
		/// A GIF file
		/// </summary>
		GIF,

		/// <summary>
		/// A Cursor file
		/// </summary>
		Cursor,

		/// <summary>
		/// An ogg video file - not flash (incomplete)
		/// </summary>
		Ogg,

		/// <summary>
		/// No type: no library item reports it
		/// </summary>
		None
	}
}
