namespace LordaNo.SVG
{
	internal enum SVGElementTypes { Move, Line, HLine, VLine, Curve, QCurve, Arc, Close }

	/// <summary>
	/// One command of a path's data; Relative when it was given in lower case.
	/// </summary>
	internal interface ISVGElement
	{
		bool Relative { get; }

		SVGElementTypes Type { get; }
	}
}
