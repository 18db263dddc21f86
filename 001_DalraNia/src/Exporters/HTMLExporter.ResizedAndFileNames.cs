using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using LordaNo.Animation;

namespace DalraNia.Exporters
{
	internal partial class HTMLExporter
	{
		#region Create JavaScript
		/// <summary>
		/// Returns script text rather than running anything: each Append writes one statement
		/// B+="..."; followed by E, with ER placed just inside the closing quote. Rate is compared
		/// only with -1; any other value leaves the frame rate code out. A ResizedLoop definition
		/// is always written, while ResizedBackground is defined and called only when the movie
		/// names a background image.
		/// </summary>
		private static string Resized(Movie MyMovie, int Rate, string E, string ER)
		{
			HCStringBuilder Sb = new HCStringBuilder();
			// A null or empty name skips the whole background function. The same test guards the
			// call inside ResizedLoop, so the definition and the call stay in step.
			if (string.IsNullOrEmpty(MyMovie.BackgroundImage) == false)//1
			{
				Sb.Append("B+=\"function " + GetFunctionName("ResizedBackground") + "(){" + ER + "\";" + E);
				// The library is indexed by the name stored on the movie. A null item or null
				// image leaves the function with an empty body, but its closing brace is still
				// written after these blocks, so the emitted script stays balanced.
				ILibraryItem MyItem = MyMovie.Library[MyMovie.BackgroundImage];
				if (MyItem != null)//2
				{
					// This is an explicit cast, so a Value of some other type throws
					// InvalidCastException here, while a null Value passes and is caught by the
					// test below.
					HCImage MyImage = (HCImage)MyItem.Value;
					if (MyImage != null)//3
					{
						// The three Tile modes skip this reset. cssText replaces every
						// inline style, so it clears left, top, width and height left over from
						// the previous resize. The tile modes instead set display alone and
						// keep their other styles.
						if (MyMovie.BackgroundImageScale != BackImageScale.TileHorizontal &&
							MyMovie.BackgroundImageScale != BackImageScale.TileVertical &&
								MyMovie.BackgroundImageScale != BackImageScale.Tile)//4
						{
							Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"display:block;\\\";" + ER + "\";" + E);
						}//4

						// Each case writes style assignments for the one background element. Image
						// sizes are baked in as numbers, page size is read at run time through the
						// PageWidth and PageHeight names, and the value under the PX name is
						// appended to each number. Any mode without a case gets only the reset
						// above.
						switch (MyMovie.BackgroundImageScale)
						{
							// Centers at natural size with (page - image)/2 on both axes. A page
							// of 800x600 and an image of 600x400 give left 100 and top 100. An
							// image larger than the page gets a negative offset.
							case BackImageScale.Center:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-" + MyImage.Width + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-" + MyImage.Height + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Scales by the larger of the two ratios so the image covers the page,
							// then centers it. Page 800x600 and image 400x400 give BIZoom = max(2,
							// 1.5) = 2, a size of 800x800, left 0 and top (600-800)/2 = -100, so
							// the overflow is split evenly.
							case BackImageScale.Fill:
								Sb.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Scales by the smaller ratio so the whole image fits, then centers
							// it. Page 800x600 and image 400x400 give BIZoom = min(2, 1.5) = 1.5,
							// a size of 600x600, left (800-600)/2 = 100 and top 0.
							case BackImageScale.Fit:
								Sb.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Width and height are set to the page size regardless of the image's
							// proportions. Left and top stay as the cssText reset left them.
							case BackImageScale.Stretch:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=" + GetVariableName("PageWidth") + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=" + GetVariableName("PageHeight") + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// These three modes share one body. They skip the cssText reset, take
							// display from the Visible name instead of block, and size the element
							// to the whole page. Nothing here differs between horizontal, vertical
							// and full tiling.
							case BackImageScale.TileHorizontal:
							case BackImageScale.TileVertical:
							case BackImageScale.Tile:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.display=" + GetVariableName("Visible") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=" + GetVariableName("PageWidth") + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=" + GetVariableName("PageHeight") + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Only left is set, to the centered value, so top keeps its stylesheet
							// value after the reset. A page width of 800 and an image width of 600
							// give left 100.
							case BackImageScale.Top:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-" + MyImage.Width + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Right alignment uses the full leftover width, not half: a page of
							// 800 and an image of 600 give left 200, where centering would give
							// 100. Top is not set.
							case BackImageScale.TopRight:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-" + MyImage.Width + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Aligns to the right edge and centers vertically. Left is page width
							// minus image width, and top is half the leftover height.
							case BackImageScale.Right:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-" + MyImage.Width + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-" + MyImage.Height + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Both offsets use the full leftover space, so the image's bottom
							// right corner meets the page's. Page 800x600 and image 600x400 give
							// left 200 and top 200.
							case BackImageScale.BottomRight:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-" + MyImage.Width + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-" + MyImage.Height + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Centers horizontally and aligns to the bottom. Page 800x600 and
							// image 600x400 give left 100 and top 200.
							case BackImageScale.Bottom:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-" + MyImage.Width + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-" + MyImage.Height + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Only top is set, to the full leftover height, so the image sits on
							// the bottom edge.
							case BackImageScale.BottomLeft:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-" + MyImage.Height + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Only top is set, to half the leftover height, which centers the
							// image vertically.
							case BackImageScale.Left:
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-" + MyImage.Height + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// The ...TopLeft, ...BottomLeft and ...Left variants set no left value.
							// After the display reset above, left falls back to whatever the
							// stylesheet gives.
							case BackImageScale.FitTopLeft:
								// Uses the same fit scaling as Fit, but only width and height are
								// written, so the scaled image sits wherever the stylesheet's left
								// and top put it.
								Sb.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies fit scaling with horizontal centering and no top value. Page
							// 800x600 and image 400x400 give BIZoom 1.5 and left (800-600)/2 =
							// 100.
							case BackImageScale.FitTop:
								Sb.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							case BackImageScale.FitTopRight:
								Sb.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								// In this mode and the other ...Right modes, left is the full
								// remaining width, not half of it.
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies fit scaling against the right edge, centered vertically.
							// Page 600x800 and image 400x400 give BIZoom = min(1.5, 2) = 1.5, a
							// size of 600x600, left 0 and top (800-600)/2 = 100.
							case BackImageScale.FitRight:
								Sb.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies fit scaling with both offsets at the full leftover space
							// after scaling, so the scaled image's bottom right corner meets the
							// page's.
							case BackImageScale.FitBottomRight:
								Sb.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
								
							// Applies fit scaling, centered horizontally and aligned to the
							// bottom. Page 600x800 and image 400x400 give BIZoom 1.5, left 0 and
							// top 800-600 = 200.
							case BackImageScale.FitBottom:
								Sb.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies fit scaling aligned to the bottom, with no left value.
							case BackImageScale.FitBottomLeft:
								Sb.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies fit scaling centered vertically, with no left value.
							case BackImageScale.FitLeft:
								Sb.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// The Fill variants mirror the Fit ones but use Math.max, so the image
							// covers the page and offsets can go negative. In this mode neither
							// offset is written.
							case BackImageScale.FillTopLeft:
								Sb.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies cover scaling centered horizontally. Page 600x800 and image
							// 400x400 give BIZoom = max(1.5, 2) = 2, a size of 800x800 and left
							// (600-800)/2 = -100. Top is not set.
							case BackImageScale.FillTop:
								Sb.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies cover scaling against the right edge. Page 600x800 and image
							// 400x400 give BIZoom 2 and left 600-800 = -200, so the whole
							// horizontal overflow lies past the left side.
							case BackImageScale.FillTopRight:
								Sb.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies cover scaling, aligned right and centered vertically.
							case BackImageScale.FillRight:
								Sb.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies cover scaling with both offsets at the full leftover space,
							// so any overflow lies past the top and left edges.
							case BackImageScale.FillBottomRight:
								Sb.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies cover scaling, centered horizontally and aligned to the
							// bottom. Page 800x600 and image 400x400 give BIZoom 2, left 0 and top
							// 600-800 = -200.
							case BackImageScale.FillBottom:
								Sb.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth") + "-(BIZoom*" + MyImage.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies cover scaling aligned to the bottom, with no left value.
							case BackImageScale.FillBottomLeft:
								Sb.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
							// Applies cover scaling centered vertically, with no left value. Page
							// 800x600 and image 400x400 give BIZoom 2 and top (600-800)/2 = -100.
							case BackImageScale.FillLeft:
								Sb.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth") + "/" + MyImage.Width + ", " + GetVariableName("PageHeight") + "/" + MyImage.Height + ");" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight") + "-(BIZoom*" + MyImage.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + MyImage.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								Sb.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + MyImage.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
								break;
						}//3
					}//2
				}//1
				// Closes ResizedBackground. It sits inside the first test only, so it always pairs
				// with the opening line even when the item or image was missing.
				Sb.Append("B+=\"}" + ER + "\";" + E);
			}
			// ResizedLoop is always written. Its body follows this order: background placement,
			// page sizing, scene redraw, frame rate, then the flag reset.
			Sb.Append("B+=\"function " + GetFunctionName("ResizedLoop") + "(){" + ER + "\";" + E);
			if (string.IsNullOrEmpty(MyMovie.BackgroundImage) == false)
			{
				// The call is made only under the same test that wrote the definition, so the
				// emitted script calls ResizedBackground only when it was defined.
				Sb.Append("B+=\"" + GetFunctionName("ResizedBackground") + "();" + ER + "\";" + E);
			}

			// The background element is sized to the page when there is a background image or when
			// any of the three handler strings is non-empty.
			if (string.IsNullOrEmpty(MyMovie.BackgroundImage) == false ||
				string.IsNullOrEmpty(MyMovie.OnClick) == false ||
				string.IsNullOrEmpty(MyMovie.OnMove) == false ||
				string.IsNullOrEmpty(MyMovie.OnRelease) == false)
			{
				// Each \\\" in the C# source becomes \" inside B's statement and a plain quote in
				// the final script, so cssText receives
				// width:<PageWidth>px;height:<PageHeight>px;. Because cssText is replaced as a
				// whole, any other inline style on that element is dropped every time this runs.
				Sb.Append("B+=\"" + GetVariableName("Background") + ".style.cssText=\\\"width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;\\\";" + ER + "\";" + E);
			}
			// Redraws the current scene. The second argument is the movie's Clip value converted
			// to text and passed through Tools.StringToLower.
			Sb.Append("B+=\"" + GetFunctionName("ShowScene") + "(" + GetVariableName("CurrentScene") + "," + Tools.StringToLower(MyMovie.Clip.ToString()) + ");" + ER + "\";" + E);
			// A Rate of -1 selects the automatic frame rate, which the emitted code recomputes
			// from the screen width on every pass.
			if (Rate == -1)//auto				
			{
				// Thresholds are tested from widest down, and each comparison is strict. So 1280
				// gives 1, exactly 1024 falls through to 40, 500 gives 60, and exactly 400 gives
				// 80.
				Sb.Append("B+=\"if(screen.width>1024){" + GetVariableName("FrameRate") + "=1;}else if(screen.width>600){" + GetVariableName("FrameRate") + "=40;}else if(screen.width>400){" + GetVariableName("FrameRate") + "=60;}else{" + GetVariableName("FrameRate") + "=80;}" + ER + "\";" + E);
			}
			// The flag is cleared as the last statement, after the background, page, scene and
			// frame rate steps above.
			Sb.Append("B+=\"" + GetVariableName("Resized") + "=false;" + ER + "\";" + E);
			Sb.Append("B+=\"}" + ER + "\";" + E);
			return Sb.ToString();
		}
		/// <summary>
		/// Returns true as soon as any compared property differs between the two frames. Rotations
		/// is read from M alone, so any nonzero value there counts as movement even when every
		/// other property matches N. Each test can only return early, so their order does not
		/// change the result.
		/// </summary>
		private static bool HasMoved(Frame M, Frame N)
		{
			if (M.Angle != N.Angle)
			{
				return true;
			}
			if (M.Opacity != N.Opacity)
			{
				return true;
			}
			if (M.Rotations != 0)
			{
				return true;
			}
			if (M.X != N.X)
			{
				return true;
			}
			if (M.Y != N.Y)
			{
				return true;
			}
			if (M.ZoomX != N.ZoomX)
			{
				return true;
			}
			if (M.ZoomY != N.ZoomY)
			{
				return true;
			}
			if (M.SkewX != N.SkewX)
			{
				return true;
			}
			if (M.SkewY != N.SkewY)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// A style with an entry in the map is replaced by its mapped name. Either way the text
		/// goes through GetVariableName, so neither path returns the raw key.
		/// </summary>
		private static string GetRepeatStyle(Dictionary<string, string> RepeatStyle, string Style)
		{
			if (RepeatStyle.ContainsKey(Style))
			{
				return GetVariableName(RepeatStyle[Style]);
			}
			return GetVariableName(Style);
		}
		/// <summary>
		/// Returns the mapped image when the key is present and the image unchanged otherwise.
		/// Unlike GetRepeatStyle, nothing here passes through GetVariableName.
		/// </summary>
		private static string GetRepeatButtonImage(Dictionary<string, string> RepeatButtons, string Image)
		{
			if (RepeatButtons.ContainsKey(Image))
			{
				return RepeatButtons[Image];
			}
			return Image;
		}
		/// <summary>
		/// Does the same lookup as GetRepeatButtonImage, against the checkbox map.
		/// </summary>
		private static string GetRepeatCheckboxImage(Dictionary<string, string> RepeatCheckboxs, string Image)
		{
			if (RepeatCheckboxs.ContainsKey(Image))
			{
				return RepeatCheckboxs[Image];
			}
			return Image;
		}
		/// <summary>
		/// Drops every single and double quote and keeps all other characters, so it's "a" becomes
		/// its a. A null Filename throws in the foreach, and an empty one gives an empty string.
		/// </summary>
		private static string EncodeFilename(string Filename)
		{
			HCStringBuilder Sb = new HCStringBuilder();
			foreach (char MyChar in Filename)
			{
				if (MyChar != '\'' && MyChar != '"')
				{
					Sb.Append(MyChar);
				}
			}
			return Sb.ToString();
		}
		/// <summary>
		/// JPEG export adds .jpg. Any export value other than JPEG or Auto ends in .png, as does
		/// Auto when MyChangeExtension has no entry for the name.
		/// </summary>
		private static string GetImageFilename(string Filename, ImageExport Export)
		{
			if (Export == ImageExport.ImageExportJPEG)
			{
				return EncodeFilename(Filename) + ".jpg";
			}
			else if (Export == ImageExport.ImageExportAuto)
			{
				// For Auto only, MyChangeExtension can replace the extension. It is looked up by
				// the raw filename, before quotes are removed.
				if (MyChangeExtension.ContainsKey(Filename))
				{
					// A dot is added here, so a stored value of gif turns name into name.gif.
					return EncodeFilename(Filename) + "." + MyChangeExtension[Filename];
				}
				return EncodeFilename(Filename) + ".png";
			}
			return EncodeFilename(Filename) + ".png";
		}
		/// <summary>
		/// Quotes are stripped before .gif is appended, whatever the export setting.
		/// </summary>
		private static string GetGIFFilename(string Filename)
		{
			return EncodeFilename(Filename) + ".gif";
		}
		/// <summary>
		/// Strips quotes, then every space, and adds no extension, so my "hand" cur gives
		/// myhandcur.
		/// </summary>
		private static string GetCursorFilename(string Filename)
		{
			return EncodeFilename(Filename).Replace(" ", string.Empty);
		}
		/// <summary>
		/// With DebugNames on, keeps only letters and digits and appends _B64, so bg image.png
		/// gives bgimagepng_B64. Otherwise the suffix is added first and the whole string goes
		/// through GetVariableName.
		/// </summary>
		public static string GetBase64VariableName(string Filename)
		{
			if (DebugNames)
			{
				HCStringBuilder Sb = new HCStringBuilder();
				for (int Index = 0; Index < Filename.Length; Index++)
				{
					if (char.IsLetterOrDigit(Filename[Index]))
					{
						Sb.Append(Filename[Index]);
					}
				}
				return Sb + "_B64";
			}
			return GetVariableName(Filename + "_B64");
		}
		/// <summary>
		/// The value is rounded to two decimals before the replacement, so 2.456 gives 2.46.
		/// Negative values keep their sign, as in -1.50.
		/// </summary>
		private static string ToDoubleString(double Value)
		{
			// Formatted with a point whatever the culture, since the text is script. This removes
			// ".00" wherever it occurs in the formatted text. A value like 3.00 gives "3", but 3.50
			// keeps its decimals.
			return Value.ToString("F2", System.Globalization.CultureInfo.InvariantCulture).Replace(".00", string.Empty);
		}
		/// <summary>
		/// Keeps letters, digits and underscores, using char's Unicode tests, and drops everything
		/// else. For variables, a non-empty result that starts with a digit or underscore gets the
		/// ID prefix, so 3 dogs becomes 3dogs and then ID3dogs, and _x becomes ID_x. An input with
		/// no kept characters returns an empty string even when IsVariable is set.
		/// </summary>
		private static string GetSafeName(string Name, bool IsVariable)
		{
			HCStringBuilder Sb = new HCStringBuilder();
			for (int Index = 0; Index < Name.Length; Index++)
			{
				if (char.IsLetterOrDigit(Name[Index]) || Name[Index] == '_')
				{
					Sb.Append(Name[Index]);
				}
			}
			string SafeName = Sb.ToString();
			if (IsVariable && string.IsNullOrEmpty(SafeName) == false && char.IsLetter(SafeName[0]) == false)
			{
				//add back missing prefix
				SafeName = "ID" + SafeName;
			}
			return SafeName;
		}
		/// <summary>
		/// Exact halfway angles round up: 45 gives 90, -45 gives 0, and 135 gives 180. The result
		/// is not wrapped into a single turn, so 400 gives 360 and -100 gives -90.
		/// </summary>
		private static int ToNinety(double Angle)
		{
			// Shifting by 45 and flooring rounds to the nearest 90. So 100 gives 90, 180 gives 180,
			// 225 gives 270, and -30 gives 0.
			return ((int)Math.Floor((Angle + 45.0) / 90.0)) * 90;//return round 90 degree
		}
		#endregion
	}
}
