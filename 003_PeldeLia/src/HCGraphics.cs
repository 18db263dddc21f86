using System;
using System.Collections.Generic;
using PeldeLia.Utilities;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.CoreText;
using MonoMac.Foundation;

namespace PeldeLia
{
	/// <summary>
	/// A high-level wrapper for a graphics object.
	/// </summary>
	public class HCGraphics
	{
		// Platform abstraction.
		private CGContext MyCanvas;

		private NSGraphicsContext MyContext;
		private static Dictionary<string, bool> MyFontsInstalled;

		/// <summary>
		/// Create a new HCGraphics (from an NS graphics context).
		/// </summary>
		/// <param name="NewContext">
		/// The NSGraphicsContext.
		/// </param>
		public HCGraphics(NSGraphicsContext NewContext)
		{
			MyContext = NewContext;
			MyCanvas = NewContext.GraphicsPort;
			// The text matrix is reset so that text drawn later does not inherit a leftover
			// transform from the context.
			MyCanvas.TextMatrix = CGAffineTransform.MakeIdentity();
		}

		/// <summary>
		/// Create an HCGraphics from an image.
		/// </summary>
		/// <param name="Img">
		/// The image to make a graphics wrapper around.
		/// </param>
		/// <returns>
		/// An HCGraphics.
		/// </returns>
		public static HCGraphics FromImage(HCImage Img)
		{
			// The image's first representation must be an NSBitmapImageRep. Any other type makes
			// this cast throw.
			var BitRep = (NSBitmapImageRep)Img.ToNative().Representations()[0];
			var Context = NSGraphicsContext.FromBitmap(BitRep);
			// Flips the bitmap context so that y=0 is the top edge, matching the top-down
			// coordinates used by the draw methods.
			var Flip = new HCMatrix();
			Flip.Scale(1, -1);
			Flip.Translate(0, Img.Height);
			Context.GraphicsPort.ConcatCTM(Flip.GetNative());

			return new HCGraphics(Context);
		}

		/// <summary>
		/// Get the native handle of the graphics context.
		/// </summary>
		/// <returns>
		/// The handle.
		/// </returns>
		public IntPtr GetHdc()
		{
			return (MyCanvas.Handle);
		}

		/// <summary>
		/// Release the hdc from the hdc context.
		/// </summary>
		/// <param name="Hdc">
		/// The HDC to release.
		/// </param>
		public void ReleaseHdc(IntPtr Hdc)
		{
		}

		/// <summary>
		/// Dispose of the graphics wrapper (and it's associated graphics device).
		/// </summary>
		public void Dispose()
		{
			// Calling Dispose twice is allowed. Any further drawing call after Dispose fails
			// because MyCanvas is null.
			if (MyCanvas != null)
			{
				MyCanvas.Dispose();
				MyCanvas = null;
			}
		}

		/// <summary>
		/// Turn on high-quality drawing.
		/// </summary>
		public void Smooth()
		{
			MyCanvas.SetShouldSmoothFonts(true);
			MyCanvas.SetAllowsFontSmoothing(true);
			MyCanvas.SetAllowsAntialiasing(true);
			MyCanvas.SetShouldAntialias(true);
		}

		/// <summary>
		/// Turn on super-high-quality text drawing, for big texts.
		/// </summary>
		public void VerySmooth()
		{
			MyCanvas.SetShouldSmoothFonts(true);
			MyCanvas.SetAllowsFontSmoothing(true);
			MyCanvas.SetAllowsAntialiasing(true);
			MyCanvas.SetShouldAntialias(true);
		}

		/// <summary>
		/// Turn on rough drawing mode.
		/// </summary>
		public void Rough()
		{
			MyCanvas.SetShouldSmoothFonts(false);
			MyCanvas.SetAllowsFontSmoothing(false);
			MyCanvas.SetAllowsAntialiasing(false);
			MyCanvas.SetShouldAntialias(false);
		}

		/// <summary>
		/// Turn off antialiasing, but leave font smoothing as it is.
		/// </summary>
		public void RoughDrawing()
		{
			MyCanvas.SetAllowsAntialiasing(false);
			MyCanvas.SetShouldAntialias(false);
		}

		#region Transformations

		/// <summary>
		/// Get the bounds of the graphics canvas.
		/// </summary>
		/// <value>
		/// The bounds.
		/// </value>
		public HCRectangleD ClipBounds
		{
			get
			{
				return new HCRectangleD(MyCanvas.GetClipBoundingBox());
			}
		}

		/// <summary>
		/// Clear the entire canvas.
		/// </summary>
		/// <param name="C">
		/// The background color.
		/// </param>
		public void Clear(HCColor C)
		{
			// Channels from 0 to 255 are scaled to 0 to 1. Only the current clip bounds are
			// filled, not pixels outside the clip.
			MyCanvas.SetFillColor((float)C.R / 255, (float)C.G / 255, (float)C.B / 255, (float)C.A / 255);
			MyCanvas.FillRect(ClipBounds.ToWinRectangleF());
		}

		/// <summary>
		/// Save the graphics transformations.
		/// </summary>
		public void SaveState()
		{
			MyCanvas.SaveState();
		}

		/// <summary>
		/// Restore the original graphics transformations.
		/// </summary>
		public void RestoreState()
		{
			MyCanvas.RestoreState();
		}

		/// <summary>
		/// Skew the transform of the canvas at a point
		/// </summary>
		/// <param name="SkewX">
		/// Skew on the X axis.
		/// </param>
		/// <param name="SkewY">
		/// Skew on the Y axis.
		/// </param>
		/// <param name="X">
		/// Where to work from.
		/// </param>
		/// <param name="Y">
		/// Where to work from.
		/// </param>
		public void SkewTransformAt(float SkewX, float SkewY, float X, float Y)
		{
			if (SkewX != 0 || SkewY != 0)
			{
				// Skew is given in percent, so 100 means a factor of 1. The offsets keep (X, Y)
				// fixed: for example x' = x + 0.01*SkewX*(y - Y).
				var Id = new HCMatrix(1, SkewY * .01f, SkewX * .01f, 1, -Y * SkewX * .01f, -X * SkewY * .01f);
				var Native = Id.GetNative();
				MyCanvas.ConcatCTM(Native);
			}
		}

		/// <summary>
		/// Rotate the transformation matrix.
		/// </summary>
		/// <param name="Angle">
		/// The angle to rotate.
		/// </param>
		public void RotateTransform(float Angle)
		{
			// Degrees are turned into radians.
			MyCanvas.RotateCTM((float)Math.PI * (Angle / 180.0f));
		}

		/// <summary>
		/// Rotate the transformation matrix around an arbitrary point.
		/// </summary>
		/// <param name="Angle">
		/// The angle to rotate.
		/// </param>
		/// <param name="X">
		/// The x to work from.
		/// </param>
		/// <param name="Y">
		/// The y to work from.
		/// </param>
		public void RotateTransformAt(float Angle, float X, float Y)
		{
			var Id = new HCMatrix();

			Id.RotateAt(Angle, new HCPointD(X, Y));
			var Native = Id.GetNative();
			MyCanvas.ConcatCTM(Native);
		}

		/// <summary>
		/// Translate the graphics transformation accordingly.
		/// </summary>
		/// <param name="X">
		/// The x to translate to.
		/// </param>
		/// <param name="Y">
		/// The y to translate to.
		/// </param>
		public void TranslateTransform(int X, int Y)
		{
			MyCanvas.TranslateCTM(X, Y);
		}

		/// <summary>
		/// Scale the transformation matrix.
		/// </summary>
		/// <param name="X">
		/// The x stretch factor.
		/// </param>
		/// <param name="Y">
		/// The y stretch factor.
		/// </param>
		public void ScaleTransform(int X, int Y)
		{
			MyCanvas.ScaleCTM(X, Y);
		}

		/// <summary>
		/// Multiply the graphics transformation by a matrix.
		/// </summary>
		/// <param name="M">
		/// The matrix.
		/// </param>
		public void MultiplyTransform(HCMatrix M)
		{
			var Native = M.GetNative();
			MyCanvas.ConcatCTM(Native);
		}

		/// <summary>
		/// Get the details of the transformations.
		/// </summary>
		/// <value>
		/// The transform details.
		/// </value>
		public string TransformDetails
		{
			get
			{
				return (null);
			}
		}

		#endregion Transformations

		#region Images

		/// <summary>
		/// Draw an image.
		/// </summary>
		/// <param name="B">
		/// The image to draw.
		/// </param>
		/// <param name="Left">
		/// The left.
		/// </param>
		/// <param name="Top">
		/// The top.
		/// </param>
		/// <param name="Width">
		/// The width.
		/// </param>
		/// <param name="Height">
		/// The height.
		/// </param>
		
		public void DrawImage(HCImage B, int Left, int Top, int Width, int Height)
		{
			DrawImage(B, new HCRectangleD(Left, Top, Width, Height));
		}

		/// <summary>
		/// Draw an image.
		/// </summary>
		/// <param name="B">
		/// The image to draw.
		/// </param>
		/// <param name="Left">
		/// The left.
		/// </param>
		/// <param name="Top">
		/// The top.
		/// </param>
		/// <param name="Width">
		/// The width.
		/// </param>
		/// <param name="Height">
		/// The height.
		/// </param>
		public void DrawImage(HCImage B, float Left, float Top, float Width, float Height)
		{
			DrawImage(B, new HCRectangleD(Left, Top, Width, Height));
		}

		/// <summary>
		/// Draw an image.
		/// </summary>
		/// <param name="B">
		/// The image to draw.
		/// </param>
		/// <param name="Left">
		/// The left.
		/// </param>
		/// <param name="Top">
		/// The top.
		/// </param>
		/// <param name="Width">
		/// The width.
		/// </param>
		/// <param name="Height">
		/// The height.
		/// </param>
		public void DrawImage(HCImage B, double Left, double Top, double Width, double Height)
		{
			DrawImage(B, new HCRectangleD(Left, Top, Width, Height));
		}

		/// <summary>
		/// Draw an icon.
		/// </summary>
		/// <param name="B">
		/// The icon to draw.
		/// </param>
		/// <param name="Box">
		/// The image bounds.
		/// </param>
		public void DrawIcon(HCIcon B, HCRectangle Box)
		{
			DrawImage(B.Image, new HCRectangleD(Box.Left, Box.Top, Box.Width, Box.Height));
		}

		/// <summary>
		/// Draw an image.
		/// </summary>
		/// <param name="B">
		/// The image to draw.
		/// </param>
		/// <param name="Box">
		/// The image bounds.
		/// </param>
		public void DrawImage(HCImage B, HCRectangle Box)
		{
			DrawImage(B, new HCRectangleD(Box.Left, Box.Top, Box.Width, Box.Height));
		}

		/// <summary>
		/// Draw an image.
		/// </summary>
		/// <param name="B">
		/// The image to draw.
		/// </param>
		/// <param name="Box">
		/// The image dimensions.
		/// </param>
		public void DrawImage(HCImage B, HCRectangleD Box)
		{
			if (B != null && B.ToNative() != null)
			{
				MyCanvas.SaveState();
				if (Box.Height > 0)
				{
					// Flip the Y axis around the box so the image comes out upright: y maps to
					// 2*Top+Height-y, which swaps Top and Bottom. For Top=10, Height=20, a point
					// at y=10 lands at 30 and y=30 lands at 10. This only runs for a positive
					// height.
					MyCanvas.ScaleCTM(1, -1);
					MyCanvas.TranslateCTM(0, (float)(-Box.Top - Box.Top - Box.Height));
				}
				// A negative width mirrors the image horizontally. The box is first turned into a
				// positive-width box that starts at the old Right edge. Then the X axis is flipped
				// around that box in the same way as Y was flipped above.
				if (Box.Width < 0)
				{
					Box = new HCRectangleD(Box.Right, Box.Top, -Box.Width, Box.Height);
					MyCanvas.ScaleCTM(-1, 1);
					MyCanvas.TranslateCTM((float)(-Box.Left - Box.Left - Box.Width), 0);
				}
				NSGraphicsContext OldContext = null;
				bool Switched = false;
				// NSImage.DrawInRect draws into the current AppKit context and not into MyCanvas.
				// So this context is made current for the call, and the previous one is put back
				// afterwards. The flips above are still in force because MyCanvas is this
				// context's CGContext.
				if (NSGraphicsContext.CurrentContext != MyContext)
				{
					OldContext = NSGraphicsContext.CurrentContext;
					Switched = true;
					NSGraphicsContext.CurrentContext = MyContext;
				}
				// The source rectangle covers the whole image (0,0,Width,Height), so the full
				// image is scaled into the box at full opacity.
				B.ToNative().DrawInRect(new System.Drawing.RectangleF((float)Box.Left, (float)Box.Top, (float)Box.Width, (float)Box.Height), new System.Drawing.RectangleF(0, 0, B.Width, B.Height), NSCompositingOperation.SourceOver, 1);
				if (Switched)
				{
					NSGraphicsContext.CurrentContext = OldContext;
				}
				// Undoes the flips and translations made above. It must pair with the SaveState at
				// the start of the method.
				MyCanvas.RestoreState();
			}
		}

		/// <summary>
		/// Draw an image.
		/// </summary>
		/// <param name="B">
		/// The image to draw.
		/// </param>
		/// <param name="DestBox">
		/// The destination rectangle.
		/// </param>
		/// <param name="Left">
		/// The left.
		/// </param>
		/// <param name="Top">
		/// The top.
		/// </param>
		/// <param name="Width">
		/// The width.
		/// </param>
		/// <param name="Height">
		/// The height.
		/// </param>
		/// <param name="Alpha">
		/// The alpha blend factor.
		/// </param>
		public void DrawImage(HCImage B, HCRectangle DestBox, int Left, int Top, int Width, int Height, float Alpha)
		{
			if (B != null && B.ToNative() != null)
			{
				MyCanvas.SaveState();
				
				// Uses the same flip as the HCRectangleD overload. Here the translation is worked
				// out in integer HCRectangle units.
				if (DestBox.Height > 0)
				{
					MyCanvas.ScaleCTM(1, -1);
					MyCanvas.TranslateCTM(0, -DestBox.Top - DestBox.Top - DestBox.Height);
				}
				if (DestBox.Width < 0)
				{
					DestBox = new HCRectangle(DestBox.Right, DestBox.Top, -DestBox.Width, DestBox.Height);
					MyCanvas.ScaleCTM(-1, 1);
					MyCanvas.TranslateCTM(-DestBox.Left - DestBox.Left - DestBox.Width, 0);
				}
				NSGraphicsContext OldContext = null;
				bool Switched = false;
				if (NSGraphicsContext.CurrentContext != MyContext)
				{
					OldContext = NSGraphicsContext.CurrentContext;
					Switched = true;
					NSGraphicsContext.CurrentContext = MyContext;
				}
				// Only the source rectangle (Left, Top, Width, Height) of the image is drawn, and
				// Alpha is passed straight through as the fraction used by SourceOver.
				B.ToNative().DrawInRect(new System.Drawing.RectangleF((float)DestBox.Left, (float)DestBox.Top, (float)DestBox.Width, (float)DestBox.Height), new System.Drawing.RectangleF(Left, Top, Width, Height), NSCompositingOperation.SourceOver, Alpha);
				if (Switched)
				{
					NSGraphicsContext.CurrentContext = OldContext;
				}
				MyCanvas.RestoreState();
			}
		}

		/// <summary>
		/// Draw an image.
		/// </summary>
		/// <param name="B">
		/// The image to draw.
		/// </param>
		/// <param name="DestBox">
		/// The destination rectangle.
		/// </param>
		/// <param name="SourceBox">
		/// The source rectangle.
		/// </param>
		public void DrawImageWithClip(HCImage B, HCRectangle DestBox, HCRectangle SourceBox)
		{
			if (B != null && B.ToNative() != null)
			{
				MyCanvas.SaveState();
				if (DestBox.Height > 0)
				{
					MyCanvas.ScaleCTM(1, -1);
					MyCanvas.TranslateCTM(0, -DestBox.Top - DestBox.Top - DestBox.Height);
				}
				if (DestBox.Width < 0)
				{
					DestBox = new HCRectangle(DestBox.Right, DestBox.Top, -DestBox.Width, DestBox.Height);
					MyCanvas.ScaleCTM(-1, 1);
					MyCanvas.TranslateCTM(-DestBox.Left - DestBox.Left - DestBox.Width, 0);
				}
				NSGraphicsContext OldContext = null;
				bool Switched = false;
				if (NSGraphicsContext.CurrentContext != MyContext)
				{
					OldContext = NSGraphicsContext.CurrentContext;
					Switched = true;
					NSGraphicsContext.CurrentContext = MyContext;
				}
				// SourceBox picks the part of the image to draw. Only that part is scaled into
				// DestBox.
				B.ToNative().DrawInRect(new System.Drawing.RectangleF((float)DestBox.Left, (float)DestBox.Top, (float)DestBox.Width, (float)DestBox.Height), new System.Drawing.RectangleF((float)SourceBox.Left, (float)SourceBox.Top, (float)SourceBox.Width, (float)SourceBox.Height), NSCompositingOperation.SourceOver, 1);
				if (Switched)
				{
					NSGraphicsContext.CurrentContext = OldContext;
				}
				MyCanvas.RestoreState();
			}
		}

		#endregion Images

		#region Drawing

		#region Lines

		/// <summary>
		/// Draws a line.
		/// </summary>
		/// <param name="P">
		/// The pen to use.
		/// </param>
		/// <param name="X1">
		/// Start X.
		/// </param>
		/// <param name="Y1">
		/// Start Y.
		/// </param>
		/// <param name="X2">
		/// End X.
		/// </param>
		/// <param name="Y2">
		/// End Y.
		/// </param>
		public void DrawLine(HCPen P, int X1, int Y1, int X2, int Y2)
		{
			SetPen(P);
			MyCanvas.MoveTo(X1, Y1);
			MyCanvas.AddLineToPoint(X2, Y2);
			MyCanvas.StrokePath();
		}

		/// <summary>
		/// Draw a line.
		/// </summary>
		/// <param name="P">
		/// The pen to use.
		/// </param>
		/// <param name="A">
		/// The starting point.
		/// </param>
		/// <param name="B">
		/// The ending point.
		/// </param>
		public void DrawLine(HCPen P, HCPoint A, HCPoint B)
		{
			SetPen(P);
			MyCanvas.MoveTo(A.X, A.Y);
			MyCanvas.AddLineToPoint(B.X, B.Y);
			MyCanvas.StrokePath();
		}

		/// <summary>
		/// Draw a line given two 2D points.
		/// </summary>
		/// <param name="P">
		/// The pen to draw with.
		/// </param>
		/// <param name="A">
		/// The first point.
		/// </param>
		/// <param name="B">
		/// The second point.
		/// </param>
		public void DrawLineD(HCPen P, HCPointD A, HCPointD B)
		{
			SetPen(P);
			MyCanvas.MoveTo((float)A.X, (float)A.Y);
			MyCanvas.AddLineToPoint((float)B.X, (float)B.Y);
			MyCanvas.StrokePath();
		}

		/// <summary>
		/// Draw a line.
		/// </summary>
		/// <param name="P">
		/// The pen to use.
		/// </param>
		/// <param name="X1">
		/// Start X.
		/// </param>
		/// <param name="Y1">
		/// Start Y.
		/// </param>
		/// <param name="X2">
		/// End X.
		/// </param>
		/// <param name="Y2">
		/// End Y.
		/// </param>
		public void DrawLine(HCPen P, float X1, float Y1, float X2, float Y2)
		{
			SetPen(P);
			MyCanvas.MoveTo(X1, Y1);
			MyCanvas.AddLineToPoint(X2, Y2);
			MyCanvas.StrokePath();
		}

		/// <summary>
		/// Draw a line given four doubles.
		/// </summary>
		/// <param name="P">
		/// The pen to draw with.
		/// </param>
		/// <param name="X1">
		/// The first X.
		/// </param>
		/// <param name="Y1">
		/// The first Y.
		/// </param>
		/// <param name="X2">
		/// The second X.
		/// </param>
		/// <param name="Y2">
		/// The second Y.
		/// </param>
		public void DrawLineD(HCPen P, double X1, double Y1, double X2, double Y2)
		{
			SetPen(P);
			MyCanvas.MoveTo((float)X1, (float)Y1);
			MyCanvas.AddLineToPoint((float)X2, (float)Y2);
			MyCanvas.StrokePath();
		}
		#endregion // Lines

		#region Rectangles

		/// <summary>
		/// Draw a rectangle outline.
		/// </summary>
		/// <param name="P">
		/// The pen.
		/// </param>
		/// <param name="Left">
		/// The left.
		/// </param>
		/// <param name="Top">
		/// The top.
		/// </param>
		/// <param name="Width">
		/// The width.
		/// </param>
		/// <param name="Height">
		/// The height.
		/// </param>
		public void DrawRectangle(HCPen P, int Left, int Top, int Width, int Height)
		{
			SetPen(P);
			MyCanvas.AddRect(new System.Drawing.RectangleF(Left, Top, Width, Height));
			MyCanvas.StrokePath();
		}

		/// <summary>
		/// Draw a rectangle outline.
		/// </summary>
		/// <param name="P">
		/// The pen.
		/// </param>
		/// <param name="Box">
		/// The rectangle.
		/// </param>
		public void DrawRectangle(HCPen P, HCRectangle Box)
		{
			SetPen(P);
			MyCanvas.AddRect(new System.Drawing.RectangleF(Box.Left, Box.Top, Box.Width, Box.Height));
			MyCanvas.StrokePath();
		}

		/// <summary>
		/// Draw the outline of a path.
		/// </summary>
		/// <param name="P">
		/// The pen.
		/// </param>
		/// <param name="Path">
		/// The path.
		/// </param>
		public void DrawPath(HCPen P, HCPath Path)
		{
			SetPen(P);
			MyCanvas.AddPath(Path.GetCGPath());
			MyCanvas.StrokePath();
		}

		/// <summary>
		/// Fill a rectangle.
		/// </summary>
		/// <param name="B">
		/// The brush.
		/// </param>
		/// <param name="Left">
		/// The left.
		/// </param>
		/// <param name="Top">
		/// The top.
		/// </param>
		/// <param name="Width">
		/// The width.
		/// </param>
		/// <param name="Height">
		/// The height.
		/// </param>
		public void FillRectangle(HCBrush B, int Left, int Top, int Width, int Height)
		{
			if (B.Type == HCBrushTypes.Solid)
			{
				SetBrush(B);
				MyCanvas.FillRect(new System.Drawing.RectangleF(Left, Top, Width, Height));
			}
			else
			{
				var P = new HCPath();
				P.AddRectangle(new HCRectangleD(Left, Top, Width, Height));
				FillPath(B, P);
			}
		}

		/// <summary>
		/// Fill a rectangle.
		/// </summary>
		/// <param name="B">
		/// The brush.
		/// </param>
		/// <param name="Left">
		/// The left.
		/// </param>
		/// <param name="Top">
		/// The top.
		/// </param>
		/// <param name="Width">
		/// The width.
		/// </param>
		/// <param name="Height">
		/// The height.
		/// </param>
		public void FillRectangle(HCBrush B, float Left, float Top, float Width, float Height)
		{
			if (B.Type == HCBrushTypes.Solid)
			{
				SetBrush(B);
				MyCanvas.FillRect(new System.Drawing.RectangleF(Left, Top, Width, Height));
			}
			else
			{
				var P = new HCPath();
				P.AddRectangle(new HCRectangleD(Left, Top, Width, Height));
				FillPath(B, P);
			}
		}

		/// <summary>
		/// Fill a rectangle given double size coordinates.
		/// </summary>
		/// <param name="B">
		/// The brush to draw with.
		/// </param>
		/// <param name="Left">
		/// The left of the rectangle.
		/// </param>
		/// <param name="Top">
		/// The top of the rectangle.
		/// </param>
		/// <param name="Width">
		/// The width of the rectangle.
		/// </param>
		/// <param name="Height">
		/// The height of the rectangle.
		/// </param>
		public void FillRectangleD(HCBrush B, double Left, double Top, double Width, double Height)
		{
			if (B.Type == HCBrushTypes.Solid)
			{
				SetBrush(B);
				MyCanvas.FillRect(new System.Drawing.RectangleF((float)Left, (float)Top, (float)Width, (float)Height));
			}
			else
			{
				var P = new HCPath();
				P.AddRectangle(new HCRectangleD(Left, Top, Width, Height));
				FillPath(B, P);
			}
		}

		/// <summary>
		/// Fill a rectangle.
		/// </summary>
		/// <param name="B">
		/// The brush.
		/// </param>
		/// <param name="Box">
		/// The rectangle.
		/// </param>
		public void FillRectangle(HCBrush B, HCRectangle Box)
		{
			if (B.Type == HCBrushTypes.Solid)
			{
				SetBrush(B);
				MyCanvas.FillRect(new System.Drawing.RectangleF(Box.Left, Box.Top, Box.Width, Box.Height));
			}
			else
			{
				var P = new HCPath();
				P.AddRectangle(Box);
				FillPath(B, P);
			}
		}

		/// <summary>
		/// Fill a rectangle.
		/// </summary>
		/// <param name="B">
		/// The brush.
		/// </param>
		/// <param name="Box">
		/// The rectangle.
		/// </param>
		public void FillRectangleD(HCBrush B, HCRectangleD Box)
		{
			if (B.Type == HCBrushTypes.Solid)
			{
				SetBrush(B);
				MyCanvas.FillRect(new System.Drawing.RectangleF((float)Box.Left, (float)Box.Top, (float)Box.Width, (float)Box.Height));
			}
			else
			{
				var P = new HCPath();
				P.AddRectangle(Box);
				FillPath(B, P);
			}
		}

		#endregion // Rectangles

		#region Texts

		/// <summary>
		/// Draw a string to the screen.
		/// </summary>
		/// <param name="Text">
		/// The text to draw.
		/// </param>
		/// <param name="F">
		/// The font to draw with.
		/// </param>
		/// <param name="B">
		/// The brush to draw with.
		/// </param>
		/// <param name="Box">
		/// The rectangle to draw in.
		/// </param>
		/// <param name="SF">
		/// The string format to use.
		/// </param>
		public void DrawString(string Text, HCFont F, HCBrush B, HCRectangle Box, HCSFormat SF)
		{
			if (SF.Type == RenderSFormatTypes.Near)
			{
				Art.RenderText(this, Text, F, B, Box.Left, Box.Top, Box.Width, HAligns.Left, true, false);
			}
			else if (SF.Type == RenderSFormatTypes.Far)
			{
				Art.RenderText(this, Text, F, B, Box.Left, Box.Top, Box.Width, HAligns.Right, true, false);
			}
			else if (SF.Type == RenderSFormatTypes.Center)
			{
				Art.RenderText(this, Text, F, B, Box.Left, Box.Top, Box.Width, HAligns.Center, true, false);
			}
		}

		/// <summary>
		/// Draw a string of text.
		/// </summary>
		/// <param name="Text">
		/// The text string to draw.
		/// </param>
		/// <param name="F">
		/// The font to use.
		/// </param>
		/// <param name="B">
		/// The brush to use.
		/// </param>
		/// <param name="X">
		/// The x location to draw at.
		/// </param>
		/// <param name="Y">
		/// The y location to draw at.
		/// </param>
		/// <param name="SF">
		/// The string format.
		/// </param>
		public void DrawString(string Text, HCFont F, HCBrush B, double X, double Y, HCSFormat SF)
		{
			var Fo = F.GetNative();
			if (Fo != null && Fo.Handle != IntPtr.Zero)
			{
				MyCanvas.SetTextDrawingMode(CGTextDrawingMode.Fill);

				int UD = 0, SD = 0;

				if ((F.Style & FontStyle.Underline) == FontStyle.Underline)
					UD = 1;

				if ((F.Style & FontStyle.Strikeout) == FontStyle.Strikeout)
					SD = 1;

				// The values must stay in the same order as Keys below, because FromObjectsAndKeys
				// pairs them by index. A ligature value of 0 turns ligatures off, and a value of 1
				// turns on a single underline or strikethrough line.
				NSObject[] Values = new NSObject[] { Fo, NSNumber.FromInt32(0), NSColor.FromCalibratedRgba((float)B.Color.R/255, (float)B.Color.G/255, (float)B.Color.B/255, (float)B.Color.A/255), NSNumber.FromInt32(UD), NSNumber.FromInt32(SD) };
				NSObject[] Keys = new NSObject[] { NSAttributedString.FontAttributeName, NSAttributedString.LigatureAttributeName, NSAttributedString.ForegroundColorAttributeName, NSAttributedString.UnderlineStyleAttributeName, NSAttributedString.StrikethroughStyleAttributeName };
				
				var Dict = NSDictionary.FromObjectsAndKeys(Values, Keys);
				
				var AStr = new NSAttributedString(Text, Dict);
				var Height = AStr.Size.Height;
				
				NSGraphicsContext OldContext = null;
				bool Switched = false;
				if (NSGraphicsContext.CurrentContext != MyContext)
				{
					OldContext = NSGraphicsContext.CurrentContext;
					Switched = true;
					NSGraphicsContext.CurrentContext = MyContext;

					// AppKit lays text out top-down only in a flipped context. For an unflipped
					// context the Y axis is mirrored around the text line so the glyphs are not
					// drawn upside down. The 0.95 factor matches the 0.05 lift applied at the draw
					// call below.
					if (!MyContext.IsFlipped)
					{
						MyCanvas.SaveState();
						MyCanvas.ScaleCTM(1, -1);
						// Mirror axis: y maps to 2*Y+0.95*Height-y. A line of height 20 drawn at
						// Y=100 ends up spanning roughly 99..119 instead of being inverted.
						MyCanvas.TranslateCTM(0, (float)(-Y - Y - (float)Height * .95f));
					}
				}

				// The text is moved up by 5% of its line height. This is the counterpart of the
				// 0.95 factor in the flip above.
				AStr.DrawString(new System.Drawing.PointF((float)X, (float)Y - (float)Height * .05f));
				// Undo the flip only when it was applied. Both the flip and the context switch
				// happen only when another context was current, and Switched records that case.
				if (Switched)
				{
					if (!MyContext.IsFlipped)
					{
						MyCanvas.RestoreState();
					}
					NSGraphicsContext.CurrentContext = OldContext;
				}
	
				AStr.Dispose();
			}
		}

		/// <summary>
		/// Measures text as DrawString draws it: with a wrapping format through the word layout of
		/// Art.RenderText within Width, otherwise as one line.
		/// </summary>
		public HCSizeD MeasureString(string Text, HCFont F, double Width, HCSFormat SF)
		{
			if (!SF.NoWrap)
			{
				return Art.MeasureRenderText(this, Text, F, Width);
			}
			var Dict = NSDictionary.FromObjectsAndKeys(new NSObject[] { F.GetNative(), NSNumber.FromInt32(0) }, new NSObject[] { NSAttributedString.FontAttributeName, NSAttributedString.LigatureAttributeName });
			var AStr = new NSAttributedString(Text, Dict);
			var Size = AStr.Size;
			AStr.Dispose();
			return new HCSizeD(Size.Width, Size.Height);
		}

		public void ClipStringB(string Text, HCFont F, float X, float Y, GraphicsClipTypes ClipType)
		{
			// FillClip fills the glyphs and also adds their outlines to the clip of MyCanvas.
			MyCanvas.SetTextDrawingMode(CGTextDrawingMode.FillClip);

			int UD = 0, SD = 0;

			if ((F.Style & FontStyle.Underline) == FontStyle.Underline)
				UD = 1;

			if ((F.Style & FontStyle.Strikeout) == FontStyle.Strikeout)
				SD = 1;

			// This list has no colour entry, so four values line up with four keys. Keep both
			// arrays the same length and order.
			NSObject[] Values = new NSObject[] { F.GetNative(), NSNumber.FromInt32(0), NSNumber.FromInt32(UD), NSNumber.FromInt32(SD) };
			NSObject[] Keys = new NSObject[] { NSAttributedString.FontAttributeName, NSAttributedString.LigatureAttributeName, NSAttributedString.UnderlineStyleAttributeName, NSAttributedString.StrikethroughStyleAttributeName };

			var Dict = NSDictionary.FromObjectsAndKeys(Values, Keys);
			var AStr = new NSAttributedString(Text, Dict);

			NSGraphicsContext OldContext = null;
			bool Switched = false;
			if (NSGraphicsContext.CurrentContext != MyContext)
			{
				OldContext = NSGraphicsContext.CurrentContext;
				Switched = true;
				NSGraphicsContext.CurrentContext = MyContext;

				if (!MyContext.IsFlipped)
				{
					MyCanvas.SaveState();
					MyCanvas.ScaleCTM(1, -1);
					MyCanvas.TranslateCTM(0, (float)(-Y - Y) - AStr.Size.Height);
				}
			}

            // The scratch image is sized from the measured text, with the width and height
            // truncated to whole points.
            var Image = new HCImage((int)AStr.Size.Width, (int)AStr.Size.Height);
            var Gfx = HCGraphics.FromImage(Image);
			AStr.DrawString(new System.Drawing.PointF(X, Y));
            Gfx.Dispose();
            Image.Dispose();

			if (Switched)
			{
				if (!MyContext.IsFlipped)
				{
					MyCanvas.RestoreState();
				}
				NSGraphicsContext.CurrentContext = OldContext;
			}

			AStr.Dispose();
		}

		/// <summary>
		/// Clip out text from the image.
		/// </summary>
		/// <param name="Text">
		/// The text to draw.
		/// </param>
		/// <param name="F">
		/// The font to use.
		/// </param>
		/// <param name="X">
		/// The X coordinate.
		/// </param>
		/// <param name="Y">
		/// The Y coordinate.
		/// </param>
		/// <param name="ClipType">
		/// The type of clip to use.
		/// </param>
		public void ClipString(string Text, HCFont F, float X, float Y, GraphicsClipTypes ClipType)
		{
			// Text space is flipped so glyphs read upright on this top-down canvas. The CTM is
			// moved down by the font size because ShowGlyphsAtPoint places the baseline, not the
			// top, at (X, Y).
			MyCanvas.TextMatrix = CGAffineTransform.MakeScale(1, -1);
			MyCanvas.TranslateCTM(0, (float)F.Size);
			SetFont(F);
			// Clip mode paints nothing. It adds the glyph outlines to the current clip, so later
			// drawing shows only inside the text (for Intersect and Replace).
			MyCanvas.SetTextDrawingMode(CGTextDrawingMode.Clip);
			
			ushort[] Glyphs = new ushort[Text.Length];
			for (int i = 0; i < Text.Length; i++)
			{
				// Each character is mapped to one glyph, so the glyph count always equals
				// Text.Length.
				Glyphs[i] = (ushort)HCConvert.GetGlyph(Text[i]);
			}
			if (ClipType == GraphicsClipTypes.Exclude)
			{
				// A text clip mode can only narrow the clip, so the glyph outlines are laid out
				// one after another and cut from the clip bounds with even-odd, as ClipPath does.
				var Font = new CTFont(F.Name, (float)F.Size);
				var Advances = new System.Drawing.SizeF[Glyphs.Length];
				Font.GetAdvancesForGlyphs(CTFontOrientation.Default, Glyphs, Advances, Glyphs.Length);
				MyCanvas.AddRect(ClipBounds.ToWinRectangleF());
				for (int i = 0; i < Glyphs.Length; i++)
				{
					var Place = new CGAffineTransform(1, 0, 0, -1, X, Y);
					var Outline = Font.GetPathForGlyph(Glyphs[i], ref Place);
					if (Outline != null)
						MyCanvas.AddPath(Outline);
					X += Advances[i].Width;
				}
				MyCanvas.EOClip();
				Font.Dispose();
			}
			else
			{
				MyCanvas.ShowGlyphsAtPoint(X, Y, Glyphs, Glyphs.Length);
			}
			// Reverses the baseline shift above. The clip that the glyphs set stays in place.
			MyCanvas.TranslateCTM(0, -(float)F.Size);
			MyCanvas.TextMatrix = CGAffineTransform.MakeScale(1, -1);
		}

		#endregion Texts

		#region Ellipse

		/// <summary>
		/// Fill an ellipse.
		/// </summary>
		/// <param name="B">
		/// The brush to draw with.
		/// </param>
		/// <param name="Left">
		/// The left.
		/// </param>
		/// <param name="Top">
		/// The top.
		/// </param>
		/// <param name="Width">
		/// The width.
		/// </param>
		/// <param name="Height">
		/// The height.
		/// </param>
		public void FillEllipse(HCBrush B, int Left, int Top, int Width, int Height)
		{
			SetBrush(B);
			MyCanvas.AddEllipseInRect(new System.Drawing.RectangleF(Left, Top, Width, Height));
			MyCanvas.FillPath();
		}

		/// <summary>
		/// Fill an ellipse with double values.
		/// </summary>
		/// <param name="B">
		/// The brush to draw with.
		/// </param>
		/// <param name="Left">
		/// The left of the ellipse.
		/// </param>
		/// <param name="Top">
		/// The top of the ellipse.
		/// </param>
		/// <param name="Width">
		/// The width of the ellipse.
		/// </param>
		/// <param name="Height">
		/// The height of the ellipse.
		/// </param>
		public void FillEllipseD(HCBrush B, double Left, double Top, double Width, double Height)
		{
			SetBrush(B);
			MyCanvas.AddEllipseInRect(new System.Drawing.RectangleF((float)Left, (float)Top, (float)Width, (float)Height));
			MyCanvas.FillPath();
		}

		/// <summary>
		/// Fill an ellipse.
		/// </summary>
		/// <param name="B">
		/// The brush to draw with.
		/// </param>
		/// <param name="Box">
		/// The rectange to contain the ellipse.
		/// </param>
		public void FillEllipse(HCBrush B, HCRectangle Box)
		{
			double X, Y;
			// The box is rounded to whole units before filling, so the ellipse edges fall on
			// integer coordinates.
			X = Math.Round((double)Box.Left);
			Y = Math.Round((double)Box.Top);
			double Width, Height;
			Width = Math.Round((double)Box.Width);
			Height = Math.Round((double)Box.Height);

			FillEllipseD(B, new HCRectangleD((int)X, (int)Y, (int)Width, (int)Height));
		}

		/// <summary>
		/// Fill an ellipse.
		/// </summary>
		/// <param name="B">
		/// The brush to draw with.
		/// </param>
		/// <param name="Box">
		/// The rectange to contain the ellipse.
		/// </param>
		public void FillEllipseD(HCBrush B, HCRectangleD Box)
		{
			if (B.Type == HCBrushTypes.Solid)
			{
				SetBrush(B);
				MyCanvas.AddEllipseInRect(Box.ToWinRectangleF());
				MyCanvas.FillPath();
			}
			else
			{
				var P = new HCPath();
				P.AddEllipse(Box);
				FillPath(B, P);
			}
		}

		/// <summary>
		/// Draw an ellipse.
		/// </summary>
		/// <param name="P">
		/// The pen to draw with.
		/// </param>
		/// <param name="Left">
		/// The left of the ellipse.
		/// </param>
		/// <param name="Top">
		/// The top of the ellipse.
		/// </param>
		/// <param name="Width">
		/// The width of the ellipse.
		/// </param>
		/// <param name="Height">
		/// The height of the ellipse.
		/// </param>
		public void DrawEllipse(HCPen P, double Left, double Top, double Width, double Height)
		{
			DrawEllipse(P, new HCRectangleD(Left, Top, Width, Height));
		}

		/// <summary>
		/// Draw an ellipse.
		/// </summary>
		/// <param name="P">
		/// The pen to draw with.
		/// </param>
		/// <param name="Left">
		/// The left of the ellipse.
		/// </param>
		/// <param name="Top">
		/// The top of the ellipse.
		/// </param>
		/// <param name="Width">
		/// The width of the ellipse.
		/// </param>
		/// <param name="Height">
		/// The height of the ellipse.
		/// </param>
		public void DrawEllipse(HCPen P, int Left, int Top, int Width, int Height)
		{
			DrawEllipse(P, new HCRectangleD(Left, Top, Width, Height));
		}

		/// <summary>
		/// Draw an ellipse.
		/// </summary>
		/// <param name="P">
		/// The pen to draw with.
		/// </param>
		/// <param name="Box">
		/// The rectange to contain the ellipse.
		/// </param>
		public void DrawEllipse(HCPen P, HCRectangle Box)
		{
			DrawEllipse(P, new HCRectangleD(Box.Left, Box.Top, Box.Width, Box.Height));
		}

		/// <summary>
		/// Draw an ellipse.
		/// </summary>
		/// <param name="P">
		/// The pen to draw with.
		/// </param>
		/// <param name="Box">
		/// The rectange to contain the ellipse.
		/// </param>
		public void DrawEllipse(HCPen P, HCRectangleD Box)
		{
			SetPen(P);
			MyCanvas.AddEllipseInRect(Box.ToWinRectangleF());
			MyCanvas.StrokePath();
		}
		/// <summary>
		/// Draws one 6x6 diagonal stroke with a width of 2 starting at (X, Y). The hatch fill
		/// repeats it every 6 units.
		/// </summary>
		void DrawPattern(CGColor Fore, int X, int Y)
		{
			MyCanvas.SetStrokeColor(Fore);
			MyCanvas.SetLineWidth(2);
			MyCanvas.MoveTo(X, Y);
			MyCanvas.AddLineToPoint(X + 6, Y + 6);
			MyCanvas.StrokePath();
		}
		#endregion Ellipse

		#region Paths

		/// <summary>
		/// Fills a path.
		/// </summary>
		/// <param name="B">
		/// The brush.
		/// </param>
		/// <param name="Path">
		/// The path.
		/// </param>
		public void FillPath(HCBrush B, HCPath Path)
		{
			CGPath N = null;
			HCRectangleD Box;
			switch (B.Type)
			{
			case HCBrushTypes.Hatch:
				MyCanvas.SaveState();
				
				N = Path.GetCGPath();
				MyCanvas.AddPath(N);
				// The box is taken from the path bounds in user space, after the path has been
				// added to the context.
				Box = new HCRectangleD(MyCanvas.GetPathBoundingBox());

					
				CGColor Fore = new CGColor((float)B.Color2.R / 255, (float)B.Color2.G / 255, (float)B.Color2.B / 255);
				// The background colour (Color) fills the whole bounding box, and Color2 draws the
				// stripes. Both are opaque because their alpha is not passed.
				MyCanvas.SetFillColor(new CGColor((float)B.Color.R / 255, (float)B.Color.G / 255, (float)B.Color.B / 255));
				MyCanvas.FillRect(Box.ToWinRectangleF());
				
				// The strokes are laid on a 6-unit grid over the bounding box. No clip is set
				// here, so the pattern covers the box rather than only the path.
				for (int X = (int)Box.Left; X < Box.Right; X += 6)
					for (int Y = (int)Box.Top; Y < Box.Bottom; Y += 6)
						DrawPattern(Fore, X, Y);
				// Restores the stroke colour and line width that DrawPattern changed.
				MyCanvas.RestoreState();
				break;
			case HCBrushTypes.Texture:
				// A missing image or a zero-size image draws nothing. This also stops the tiling
				// loops from stepping by zero.
				if (B.Image != null && B.Image.Width > 0 && B.Image.Height > 0)
				{
					MyCanvas.SaveState();

					N = Path.GetCGPath();
					MyCanvas.AddPath(N);
					Box = new HCRectangleD(MyCanvas.GetPathBoundingBox());
					// Clip to the path so the tiles show only inside the shape.
					MyCanvas.Clip();

					// Tile size is the image size times Scale, rounded down. An image 40 wide at
					// scale 0.5 tiles every 20 units.
					int W = (int)Math.Floor(B.Image.Width * (float)B.Scale.Width);
					int H = (int)Math.Floor(B.Image.Height * (float)B.Scale.Height);
					if (W > 0 && H > 0)
						for (int X = (int)Box.Left; X < Box.Right; X += W)
							for (int Y = (int)Box.Top; Y < Box.Bottom; Y += H)
								DrawImage(B.Image, X, Y, W, H);
						
					MyCanvas.RestoreState();
				}
				break;
			case HCBrushTypes.Linear:
				MyCanvas.SaveState();

				N = Path.GetCGPath();
				MyCanvas.AddPath(N);
				Box = new HCRectangleD(MyCanvas.GetPathBoundingBox());
				
				// Boxes 2 units or smaller are filled with the plain brush colour instead of a
				// gradient.
				if (Box.Width > 2 && Box.Height > 2)
				{
					// Even-odd clip to the path, so holes in the path stay unpainted.
					MyCanvas.EOClip();

					var space = CGColorSpace.CreateDeviceRGB ();

					double X = Box.Left + Box.Width / 2;
					double Y = Box.Top + Box.Height / 2;
					double Width = Box.Width / 2;
					double Height = Box.Height / 2;
					
					// The gradient axis runs through the box centre at angle B.Angle, and its end
					// points lie on the ellipse inscribed in the box. For a 100x50 box at 0
					// degrees, the axis goes from Left to Right along the middle line.
					double Angle = (float)Math.PI * (B.Angle / 180f);
					HCPointD A = new HCPointD(X + Width * Math.Cos(Angle + Math.PI), Y + Height * Math.Sin(Angle + Math.PI));
					HCPointD Bx = new HCPointD(X + Width * Math.Cos(Angle), Y + Height * Math.Sin(Angle));
					
					CGGradient gradient = null;

                    if (B.LinearBlend == null)
                    {
						gradient = new CGGradient(space, new CGColor[]{
							new CGColor(B.Color.R / 255f, B.Color.G / 255f, B.Color.B / 255f, B.Color.A / 255f),
							new CGColor(B.Color2.R / 255f, B.Color2.G / 255f, B.Color2.B / 255f, B.Color2.A / 255f),
						}, new float[]{ 0, 1 });
						// DrawsBeforeStartLocation extends the first colour over the area before
						// A, and DrawsAfterEndLocation extends the last colour past Bx.
						MyCanvas.DrawLinearGradient(gradient, A.ToWinPointF(), Bx.ToWinPointF(), CGGradientDrawingOptions.DrawsBeforeStartLocation | CGGradientDrawingOptions.DrawsAfterEndLocation);
						gradient.Dispose();
                    }
                    else
                    {
						// All blend stops are drawn as a single gradient over the same axis.
						CGColor[] Cs = new CGColor[B.LinearBlend.Colors.Length];
						float[] Ps = new float[B.LinearBlend.Colors.Length];
						for (int i = 0; i < B.LinearBlend.Colors.Length; i++)
						{
							HCColor C1 = B.LinearBlend.Colors[i];
							Cs[i] = new CGColor((float)C1.R / 255, (float)C1.G / 255, (float)C1.B / 255, (float)C1.A / 255);
							Ps[i] = (float)B.LinearBlend.Positions[i];
						}
						gradient = new CGGradient(space, Cs, Ps);
						MyCanvas.DrawLinearGradient(gradient, A.ToWinPointF(), Bx.ToWinPointF(), CGGradientDrawingOptions.DrawsBeforeStartLocation | CGGradientDrawingOptions.DrawsAfterEndLocation);
						gradient.Dispose();
                    }
				}
				else
				{
					SetBrush(B); 
					MyCanvas.EOFillPath();
				}
				MyCanvas.RestoreState();
				break;
			case HCBrushTypes.Radial:
				MyCanvas.SaveState();

				N = Path.GetCGPath();
				MyCanvas.AddPath(N);
				Box = new HCRectangleD(MyCanvas.GetPathBoundingBox());

				if (Box.Width > 2 && Box.Height > 2)
				{
					MyCanvas.EOClip();

					var space = CGColorSpace.CreateDeviceRGB ();

					CGGradient gradient = null;

					float Width;
					// The default radius is half the diagonal of B.Bounds, so the gradient reaches
					// the corners. For Bounds of 60x80 this gives sqrt(30²+40²)=50. A positive
					// Radius.Width wins, otherwise a positive Radius.Height is used.
					Width = (float)Math.Sqrt(B.Bounds.Width / 2 * (B.Bounds.Width / 2) + B.Bounds.Height / 2 * (B.Bounds.Height / 2));
					if (B.Radius.Width > 0)
						Width = B.Radius.Width;
					else if (B.Radius.Height > 0)
						Width = B.Radius.Height;

                    if (B.RadialBlend == null)
                    {
						gradient = new CGGradient(space, new CGColor[]{
							new CGColor(B.Color.R / 255f, B.Color.G / 255f, B.Color.B / 255f, B.Color.A / 255f),
							new CGColor(B.Color2.R / 255f, B.Color2.G / 255f, B.Color2.B / 255f, B.Color2.A / 255f),
						}, new float[]{ 0, 1 });
						// The gradient starts as a point at CenterPoint and widens out to a circle
						// of radius Width around the centre of B.Bounds.
						MyCanvas.DrawRadialGradient(gradient, B.CenterPoint.ToWinPointF(), 0, new System.Drawing.PointF((float)B.Bounds.Left + B.Bounds.Width / 2, (float)B.Bounds.Top + B.Bounds.Height / 2), Width, CGGradientDrawingOptions.DrawsBeforeStartLocation);
						gradient.Dispose();
                    }
                    else
                    {
                    	double F = 0;
                    	CGColor[] Ca = new CGColor[B.RadialBlend.Positions.Length];
                    	float[] Positions = new float[B.RadialBlend.Positions.Length];
                    	for (int i = 0; i < B.RadialBlend.Factors.Length; i++)
                    	{
                    		// Factors and Positions are reversed with 1-x. For each stop, Factor 0
                    		// gives Color2, Factor 1 gives Color, and the stop position is
                    		// measured from the outer circle inwards. The arrays are sized by
                    		// Positions but filled by Factors, so both must have the same length.
                    		F = 1 - B.RadialBlend.Factors[i];
                    		Positions[i] = 1 - (float)B.RadialBlend.Positions[i];
                    		Ca[i] = new CGColor((float)(B.Color.R + (B.Color2.R - B.Color.R) * F) / 255, (float)(B.Color.G + (B.Color2.G - B.Color.G) * F) / 255, (float)(B.Color.B + (B.Color2.B - B.Color.B) * F) / 255, (float)(B.Color.A + (B.Color2.A - B.Color.A) * F) / 255);
                    	}
						gradient = new CGGradient(space, Ca, Positions);
						MyCanvas.DrawRadialGradient(gradient, B.CenterPoint.ToWinPointF(), 0, new System.Drawing.PointF((float)B.Bounds.Left + B.Bounds.Width / 2, (float)B.Bounds.Top + B.Bounds.Height / 2), Width, CGGradientDrawingOptions.DrawsBeforeStartLocation);
						gradient.Dispose();
                    }
				}
				else
				{
					SetBrush(B); 
					MyCanvas.EOFillPath();
				}
				MyCanvas.RestoreState();
				break;
			default:
				SetBrush(B);
				// Solid brushes and any other type are filled using the even-odd rule.
				MyCanvas.AddPath(Path.GetCGPath());
				MyCanvas.EOFillPath();
				break;
			}
		}

		/// <summary>
		/// Fill a polygon.
		/// </summary>
		/// <param name="B">
		/// The brush to draw with.
		/// </param>
		/// <param name="Points">
		/// The points to fill.
		/// </param>
		public void FillPolygon(HCBrush B, HCPoint[] Points)
		{
			SetBrush(B);
			var P = new HCPath();
			// Each point is joined to the next one, and CloseFigure adds the edge back to the
			// start. With fewer than two points no line is added.
			for (int i = 0; i < Points.Length - 1; i++)
			{
				P.AddLine(Points[i].X, Points[i].Y, Points[i + 1].X, Points[i + 1].Y);
			}
			P.CloseFigure();
			MyCanvas.AddPath(P.GetCGPath());
			MyCanvas.FillPath();
		}

		/// <summary>
		/// Draw an arc.
		/// </summary>
		/// <param name="P">
		/// The pen to draw with.
		/// </param>
		/// <param name="Box">
		/// The box bounding the arc.
		/// </param>
		/// <param name="StartAngle">
		/// The starting angle.
		/// </param>
		/// <param name="Sweep">
		/// The sweep angle.
		/// </param>
		public void DrawArc(HCPen P, HCRectangle Box, float StartAngle, float Sweep)
		{
			SetPen(P);

			// Degrees are turned into radians, for example 90 becomes about 1.5708.
			StartAngle = StartAngle / 180f * (float)Math.PI;
			Sweep = Sweep / 180f * (float)Math.PI;
			
			// The sweep sign picks the direction, so a negative sweep goes the other way round.
			if (Sweep > 0)
			{
				// The radius is half the box height, so the arc is always circular. The box width
				// only affects where the centre sits.
				MyCanvas.AddArc(Box.Left + Box.Width / 2, Box.Top + Box.Height / 2, Box.Height / 2, StartAngle, StartAngle + Sweep, false);
			}
			else
			{
				MyCanvas.AddArc(Box.Left + Box.Width / 2, Box.Top + Box.Height / 2, Box.Height / 2, StartAngle, StartAngle + Sweep, true);
			}
			
			MyCanvas.StrokePath();
		}

		#endregion // Paths

		/// <summary>
		/// Fill a rectangle without antialiasing.
		/// </summary>
		/// <param name="B">
		/// The brush to draw with.
		/// </param>
		/// <param name="Box">
		/// The rectangle.
		/// </param>
		public void FillFlatRectangle(HCBrush B, HCRectangle Box)
		{
			// Antialiasing is switched off just for this fill. Smooth() at the end then turns on
			// both antialiasing and font smoothing, whatever they were before.
			RoughDrawing();
			if (B.Type == HCBrushTypes.Solid)
			{
				SetBrush(B);
				MyCanvas.FillRect(new System.Drawing.RectangleF(Box.Left, Box.Top, Box.Width, Box.Height));
			}
			else
			{
				var P = new HCPath();
				P.AddRectangle(Box);
				FillPath(B, P);
			}
			Smooth();
		}

		/// <summary>
		/// Fill a rectangle.
		/// </summary>
		/// <param name="B">
		/// The brush.
		/// </param>
		/// <param name="Left">
		/// The left.
		/// </param>
		/// <param name="Top">
		/// The top.
		/// </param>
		/// <param name="Width">
		/// The width.
		/// </param>
		/// <param name="Height">
		/// The height.
		/// </param>
		public void FillFlatRectangle(HCBrush B, int Left, int Top, int Width, int Height)
		{
			RoughDrawing();
			if (B.Type == HCBrushTypes.Solid)
			{
				SetBrush(B);
				MyCanvas.FillRect(new System.Drawing.RectangleF(Left, Top, Width, Height));
			}
			else
			{
				var P = new HCPath();
				P.AddRectangle(new HCRectangleD(Left, Top, Width, Height));
				FillPath(B, P);
			}
			Smooth();
		}

		/// <summary>
		/// Fill the clip region.
		/// </summary>
		/// <param name="B">
		/// The brush to fill the clip with.
		/// </param>
		public void FillClip(HCBrush B)
		{
			var P = new HCPath();
			P.AddRectangle(ClipBounds);
			FillPath(B, P);
		}

		/// <summary>
		/// Fit a Path to the clip region.
		/// </summary>
		/// <param name="Path">
		/// The path to fit.
		/// </param>
		/// <param name="ClipType">
		/// The type of clipping to do.
		/// </param>
		public void ClipPath(HCPath Path, GraphicsClipTypes ClipType = GraphicsClipTypes.Intersect)
		{
			// Replace and Intersect behave the same here, since CoreGraphics clipping can only
			// narrow the current clip.
			if (ClipType == GraphicsClipTypes.Intersect)
			{
				MyCanvas.AddPath(Path.GetCGPath());
				MyCanvas.Clip();
			}
			else if (ClipType == GraphicsClipTypes.Replace)
			{
				MyCanvas.AddPath(Path.GetCGPath());
				MyCanvas.Clip();
			}
			else if (ClipType == GraphicsClipTypes.Exclude)
			{
				// Adding the clip bounds plus the path and then clipping with even-odd keeps
				// everything inside the current clip except where the path covers it.
				MyCanvas.AddRect(ClipBounds.ToWinRectangleF());
				MyCanvas.AddPath(Path.GetCGPath());
				MyCanvas.EOClip();
			}
		}

		/// <summary>
		/// Add a rectangle to the clip.
		/// </summary>
		/// <param name="Box">
		/// The rectangle.
		/// </param>
		/// <param name="ClipType">
		/// The clip type.
		/// </param>
		public void ClipRectangle(HCRectangle Box, GraphicsClipTypes ClipType = GraphicsClipTypes.Intersect)
		{
			if (ClipType == GraphicsClipTypes.Intersect)
			{
				MyCanvas.AddRect(new System.Drawing.RectangleF(Box.Left, Box.Top, Box.Width, Box.Height));
				MyCanvas.Clip();
			}
			else if (ClipType == GraphicsClipTypes.Replace)
			{
				MyCanvas.AddRect(new System.Drawing.RectangleF(Box.Left, Box.Top, Box.Width, Box.Height));
				MyCanvas.Clip();
			}
			else if (ClipType == GraphicsClipTypes.Exclude)
			{
				MyCanvas.AddRect(ClipBounds.ToWinRectangleF());
				MyCanvas.AddRect(new System.Drawing.RectangleF(Box.Left, Box.Top, Box.Width, Box.Height));
				MyCanvas.EOClip();
			}
		}

		#endregion Drawing

		#region Private Methods

		/// <summary>
		/// Set the font parameters.
		/// </summary>
		/// <param name="F">
		/// The font to use.
		/// </param>
		void SetFont(HCFont F)
		{
			// SelectFont falls back to a fixed family name when F.Name is not an installed font
			// family.
			if (FontExists(F.Name))
				MyCanvas.SelectFont(F.Name, (float)F.Size, CGTextEncoding.MacRoman);
			else
				MyCanvas.SelectFont("Microsoft Sans Serif", (float)F.Size, CGTextEncoding.MacRoman);
		}

		/// <summary>
		/// Test font existance.
		/// </summary>
		/// <returns>
		/// The font exists.
		/// </returns>
		/// <param name='Name'>
		/// Name.
		/// </param>
		public static bool FontExists(string Name)
		{
			// The installed family list is read once, on first use, and then cached for the whole
			// process. Fonts installed later are not seen. The lookup is case-sensitive.
			if (MyFontsInstalled == null)
			{
				MyFontsInstalled = new Dictionary<string, bool>();
				for (int i = 0; i < NSFontManager.SharedFontManager.AvailableFontFamilies.Length; i++)
				{
					MyFontsInstalled.Add(NSFontManager.SharedFontManager.AvailableFontFamilies[i], true);
				}
			}

			return MyFontsInstalled.ContainsKey(Name);
		}

		/// <summary>
		/// Set the pen.
		/// </summary>
		/// <param name="P">
		/// The pen to set.
		/// </param>
		void SetPen(HCPen P)
		{
			MyCanvas.SetStrokeColor(P.Color.R / 255f, P.Color.G / 255f, P.Color.B / 255f, P.Color.A / 255f);
			MyCanvas.SetLineWidth(P.Width);
			// The dash pattern is only changed for a positive width. For a zero width, the
			// previous dash setting stays in place.
			if (P.Width > 0)
			{
				switch (P.DashStyle)
				{
				case BorderTypes.Solid:
					MyCanvas.SetLineDash(0, new float[]{});
					break;
				case BorderTypes.Dashed:
					// A dashed pattern is 1.75 widths on and 1.25 widths off, so a width of 2
					// gives 3.5 on and 2.5 off.
					MyCanvas.SetLineDash(0, new float[]{P.Width * 1.75f, P.Width * 1.25f});
					break;
				case BorderTypes.Dotted:
					MyCanvas.SetLineDash(0, new float[]{P.Width, P.Width});
					break;
				}
			}
		}

		/// <summary>
		/// Set the brush.
		/// </summary>
		/// <param name="B">
		/// The brush.
		/// </param>
		void SetBrush(HCBrush B)
		{
			// Linear brushes are skipped here, so the fill colour stays whatever was last set.
			if (B.Type != HCBrushTypes.Linear)
			{
				MyCanvas.SetFillColor(B.Color.R / 255f, B.Color.G / 255f, B.Color.B / 255f, B.Color.A / 255f);
			}
		}

		#endregion Private Methods
	}
}
