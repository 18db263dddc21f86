using PeldeLia;

namespace LordaNo.VectorDrawing
{
	/// <summary>
	/// Which part of a drawing line the mouse is over: an end point, the line itself, or nothing.
	/// </summary>
	public enum LineGrabs { None, A, B, Line }

	/// <summary>
	/// A chain of drawing lines in a drawing layer: closed (DrawingShape) or open (DrawingLines).
	/// </summary>
	public interface IDrawingShape
	{
		bool IsClosed { get; }
		void Close();
		HCRectangleD GetBounds();
		void Scale(double ScaleX, double ScaleY);
		bool Match(IDrawingShape NewShape);
		IDrawingShape Duplicate();
		DrawingLine this[int Index] { get; }
		void Add(DrawingLine NewLine);
		void Add(HCPointD NewA, HCPointD NewB);
		void Add(HCPoint NewA, HCPoint NewB);
		void Remove(int Index);
		void AddPointToLine(int Index);
		int Count { get; }
		void SetA(int Index, HCPointD NewPoint);
		void SetB(int Index, HCPointD NewPoint);
		HCPoint Move { get; set; }
		HCSize ScalePoints { get; set; }
		bool FlipV { get; set; }
		bool FlipH { get; set; }
		float Rotate { get; set; }
		void Clean();
		void LightClean(int Quality);
		int Contains(int X, int Y, bool IncludeFills, out LineGrabs Grab);
		string ToXml();
	}
}
