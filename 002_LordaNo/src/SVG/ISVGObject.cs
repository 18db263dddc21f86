using PeldeLia;
using LordaNo.VectorDrawing;

namespace LordaNo.SVG
{
	internal enum SVGObjectTypes { Path, Group, Defs, Use, LinearGradient, RadialGradient }

	/// <summary>
	/// An object read from an SVG document: it draws itself, or converts itself into drawing layers.
	/// </summary>
	internal interface ISVGObject
	{
		string Id { get; }

		SVGStyle Style { get; }

		ISVGObject Parent { get; }

		SVGObjectTypes Type { get; }

		void Render(HCGraphics Canvas);

		void Convert(DrawingData Data, ConvertState State, int Quality);
	}
}
