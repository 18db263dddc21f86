/*
 * Draws a description of a web address instead of a page: a bordered box with an earth icon, the
 * address without its query plus the frame name, and one "name = value" line per query parameter.
 * Setting Url splits the query into MyNames and MyValues, which the paint handler and GetHeight
 * read. The static DrawContent overload does the same split into local lists. Post appends further
 * pairs, but the next Url assignment clears them.
 */
using System;
using PeldeLia;
using System.Collections.Generic;
using PeldeLia.Utilities;
using ControlStyles = System.Windows.Forms.ControlStyles;

namespace LordaNo.Controls
{
	public class WebViewer : BaseControl
	{
		public WebViewer ()
		{
			// These flags request a full repaint on resize, double buffering, and all painting in
			// the paint handler.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}

		public string FrameName {
			get {
				return MyFrame;
			}
			set {
				MyFrame = value;
			}
		}

		/// <summary>
		/// Pairs are appended in dictionary enumeration order, and names already in the lists are
		/// kept as duplicates. A null dictionary adds nothing.
		/// </summary>
		public void Post(Dictionary<string, string> Values)
		{
			if (Values!=null) {
				foreach (KeyValuePair<string, string> p in Values) {
					MyNames.Add(p.Key);
					MyValues.Add(p.Value);
				}
			}
		}

		public string Url {
			get {
				return MyUrl;
			}
			set {
				// The stored address has its query removed; Invalidate repaints with the new
				// parameter lines.
				MyUrl = ParseUrl(value, MyNames, MyValues);
				Invalidate();
			}
		}

		/// <summary>
		/// Clears both lists, then splits everything after the first '?' on '&amp;'. An '='
		/// switches to the value and is itself dropped, so later '=' characters vanish, and pairs
		/// with an empty name are skipped. Nothing is decoded. For example,
		/// "p?a=1&amp;b&amp;=x&amp;c=2=3" gives a/1, b/(empty) and c/23, and returns "p".
		/// </summary>
		private static string ParseUrl(string NewUrl, List<string> NewNames, List<string> NewValues)
		{
			NewNames.Clear();
			NewValues.Clear();
			if (!String.IsNullOrEmpty(NewUrl)) {
				int i = NewUrl.IndexOf('?');
				if (i>-1) {
					HCStringBuilder n = new HCStringBuilder();
					HCStringBuilder v = new HCStringBuilder();
					bool IsN=true;
					for (int ni=i+1; ni<NewUrl.Length;ni++) {						
						char c = NewUrl[ni];
						if (c == '=') {
							IsN = false;
						} else if (c == '&') {
							if (n.Length>0) {
								NewNames.Add(n.ToString());
								NewValues.Add(v.ToString());
							}
							n.Length = 0;
							v.Length = 0;
							IsN = true;
						} else if (IsN) {
							n.Append(c);
						} else {
							v.Append(c);
						}
					}

					if (n.Length>0) {
							NewNames.Add(n.ToString());
							NewValues.Add(v.ToString());
					}
					n.Length = 0;
					v.Length = 0;

					NewUrl = NewUrl.Substring(0,i);
				}
			}
			return NewUrl;
		}

		public int Count {
			get {
				return MyNames.Count;
			}
		}

		/// <summary>
		/// Creates and disposes its own graphics for measuring and wraps text at W less 12. It
		/// starts from 47, and each parameter adds its measured height plus 5; when W is 12 or less
		/// the result stays 47.
		/// </summary>
		public int GetHeight(int W)
		{
			HCGraphics Canvas = CreateGraphics();
			int one=35;
			int gap = 6;
			int Height = gap+gap+one;
			HCFont MFont = Art.GetFont(Art.TextHeight*0.8f);
			for (int i=0; i<MyNames.Count; i++) {
				if (W - gap - gap > 0) {
					HCSizeD s = Art.MeasureRenderText(Canvas, MyNames[i] + " = " + MyValues[i], MFont, W - gap - gap);
					Height+= (int)s.Height +5;
				}
			}
			Canvas.Dispose();
			return Height;
		}
		/// <summary>
		/// A shared dark-grey brush for the parameter lines.
		/// </summary>
		private static HCBrush TextB = new HCBrush(new HCColor(80, 80, 80));
		public static void DrawContent(PeldeLia.HCGraphics Canvas, string NewUrl, string Frame, HCRectangle Box)
		{
			List<string> Names = new List<string>();
			List<string> Values = new List<string>();
			NewUrl = ParseUrl(NewUrl, Names, Values);
			DrawContent(Canvas, NewUrl, Frame, Box, Names, Values);

		}
		private static void DrawContent(PeldeLia.HCGraphics Canvas, string NewUrl, string Frame, HCRectangle Box, List<string> NewNames, List<string> NewValues)
		{
			// Clipping to Box inside a saved state keeps the drawing within Box; RestoreState at
			// the end undoes it.
			Canvas.SaveState();
			Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
			Canvas.FillFlatRectangle(ArtColors.InputBrush, Box);

			Canvas.DrawRectangle(ArtColors.InputEdgePen, new HCRectangle(Box.Left, Box.Top, Box.Width-1, Box.Height-1));

			int two = Art.DialogButtonHeight;
			int three = (int)((double)two*0.8);
			int gap = Art.Gap;
			if (three>(Box.Width-gap-gap)/4) {
				three = (Box.Width - gap - gap) / 4;
			}

			HCRectangle tr = new HCRectangle(Box.Left+gap, Box.Top+gap, Box.Width-gap-gap, two);

			// The icon square sits in the light-grey strip at the top, centred vertically, with
			// the address text to its right.
			HCRectangle images = new HCRectangle(Box.Left+gap+2, Box.Top+gap+2+(two-3-three)/2, three, three);
			HCRectangle text = new HCRectangle(Box.Left+gap+three+3, Box.Top+gap+2, Box.Width-4-three-gap-gap, two-3);

			if ((tr.Width>0)&&(tr.Height>0)) {
				Canvas.FillFlatRectangle(HCBrush.LightGray, tr);
			}

			if ((images.Width>0)&&(images.Height>0)) {
				Art.DrawImageInCentre(Canvas, ImageManager.Get("Earth"), images);
			}
			if ((!String.IsNullOrEmpty(NewUrl))&&(text.Width>0)&&(text.Height>0)) {
				string html = NewUrl;
				if (!String.IsNullOrEmpty(Frame)) {
					html = html + " (" + Frame + ")";
				}
				Art.DrawTextInCenterLeft(Canvas, html, Art.TextHeight, ArtColors.InputTextBrush, text);
			}

			// Parameter lines start below the strip, and each one moves y down by its wrapped
			// height plus 5.
			int y = Box.Top+gap+gap+two;
			HCFont MFont = Art.GetFont(Art.TextHeight*0.8f);
			for (int i=0; i<NewNames.Count; i++) {
				if (Box.Width - gap - gap > 0) {
					HCSizeD s = Art.MeasureRenderText(Canvas, NewNames[i] + " = " + NewValues[i], MFont, Box.Width - gap - gap);
					Art.RenderText(Canvas, NewNames[i] + " = " + NewValues[i], MFont, TextB, Box.Left+gap, y, Box.Width - gap - gap, HAligns.Left, true, false);
					y = y + (int)s.Height + 5;
				}

			}
			Canvas.RestoreState();
		}

		protected override void OnBasePaint (PeldeLia.HCGraphics Canvas, PeldeLia.HCRectangle ClipRectangle)
		{
			// Only an address equal to "about:blank" after Tools.StringToLower skips the content;
			// a null address still draws the empty box. The grey border is drawn in both cases.
			if ((MyUrl == null)||(Tools.StringToLower(MyUrl)!="about:blank")) {
				DrawContent(Canvas, Url, FrameName, new HCRectangle(0,0,Width,Height), MyNames, MyValues);
			} else {
				Canvas.FillRectangle(ArtColors.InputBrush, 0, 0, Width-1, Height-1);
			}
			Canvas.DrawRectangle(HCPen.Gray, 0, 0, Width-1, Height-1);			
		}

		private string MyUrl;
		private string MyFrame;
		List<string> MyNames = new List<string>();
		List<string> MyValues = new List<string>();	
	}
}
