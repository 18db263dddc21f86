namespace DalraNia.Controls
{
	/// <summary>
	/// The shape the image editor's crop and cut-out tools select: a box, an ellipse in the box, a
	/// circle painted with the brush, or a freehand region.
	/// </summary>
	enum ImageCuts
	{
		Rectangle,
		Ellipse,
		Circle,
		Region
	}
}
