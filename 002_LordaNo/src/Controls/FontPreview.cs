/*
 * Draws a preview box for a web font: a filled surface with a dark border and a shadow band along
 * the top and left edges, then a fixed sample string drawn with that font inside a 5-pixel inset
 * and clipped to the control. The Font setter only stores the value and does not invalidate, so a
 * new font appears at the next render. With no font set, only the empty box is drawn. Subcontrols
 * are rendered last, on top of the preview.
 */
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	/// <summary>
	/// Internal use.
	/// </summary>
	internal class FontPreview : HCControl
	{
		// ** Constructor
		public FontPreview()
		{
		}

		/// <summary>
		/// Gets or sets the font for this control.
		/// </summary>
		public LordaNo.CustomValues.WebFont Font
		{
			get { return MyWebFont; }
			set { MyWebFont = value; }
		}
		
		// -> Render content of this control.
		public override void OnRender(HCEvent e)
		{
			// -> Draw surface.
			HCRectangle SurfaceRectangle = new HCRectangle(0,0,Width, Height);
			e.Graphics.FillFlatRectangle(ArtColors.InputBrush, SurfaceRectangle);
			e.Graphics.DrawRectangle(ArtColors.ControlDarkPen, SurfaceRectangle);
			HCPath P = new HCPath();
			P.AddLine(SurfaceRectangle.Left, SurfaceRectangle.Top, SurfaceRectangle.Right, SurfaceRectangle.Top);
			// With the top line and the closing edge back to the start, the three segments outline
			// an L-shaped band ShadowOffset wide along the top and left edges.
			P.AddLine(SurfaceRectangle.Right, SurfaceRectangle.Top + Art.ShadowOffset, SurfaceRectangle.Left + Art.ShadowOffset, SurfaceRectangle.Top + Art.ShadowOffset);
			P.AddLine(SurfaceRectangle.Left + Art.ShadowOffset, SurfaceRectangle.Bottom, SurfaceRectangle.Left, SurfaceRectangle.Bottom);
			e.Graphics.FillPath(ArtColors.ShadowBrush, P);

			// -> Draw text.
			e.Graphics.SaveState();
			// SaveState here and RestoreState below scope this clip to the text, so subcontrols
			// are not clipped.
			e.Graphics.ClipRectangle(SurfaceRectangle, GraphicsClipTypes.Intersect);
			// A 100x40 control gives a text area of (5,5,90,30).
			SurfaceRectangle = new HCRectangle(SurfaceRectangle.Left + 5, SurfaceRectangle.Top + 5, SurfaceRectangle.Width - 10, SurfaceRectangle.Height - 10);
			if (MyWebFont != null)
				MyWebFont.Render(e.Graphics, MyText, HCBrush.Black, SurfaceRectangle,1, false, false, true, ArtColors.ShadowBrush, 1, 1);
			e.Graphics.RestoreState();
			
			// -> Now render subcontrols.
			base.OnRender(e);
		}
		
		// ** Private
		private LordaNo.CustomValues.WebFont MyWebFont;
		/// <summary>
		/// Has no setter, so every preview shows this sample.
		/// </summary>
		private string MyText = "ABC abc 123";
	}
}
