/*
 * Collects per-image export details for the HTML exporter and writes the JavaScript that sets
 * image sources when the page starts. AddImageEI and AddGridImage fill a shared dictionary keyed
 * by library item name, with grid thumbnails stored under the name plus "_Thumb". Each entry
 * merges preload and embed requests and raises the largest display size seen. AddSpriteEI sets
 * class-level flags for the CSS effects that sprite frames use, and SaveIcon writes 16-pixel ICO
 * and 144-pixel PNG icons and returns their link tags. SetImages emits a script function as B+=
 * lines: the background image first, then SetHolderImages walks every scene, layer and sprite and
 * recurses into timelines.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;

using PeldeLia;
using PeldeLia.Utilities;

using LordaNo.Utilities;

using LordaNo.CustomValues;

namespace DalraNia.Exporters {
	internal partial class HTMLExporter {
		// Shared
		private static ExporterImageDetails AddImageEI(ISceneHolder MyMovie, Sprite S, string ItemName, Dictionary<string, ExporterImageDetails> ImageDetails, bool InLoader, bool Preload, bool Embed) {
			// Returns the details entry for ItemName, or null when the name is empty or not in the
			// library. A repeated name reuses the stored entry, and later calls can only switch
			// Preload and Embed on, never off, so one sprite asking for embedding is enough.
			ExporterImageDetails EI = null;

			if (!string.IsNullOrEmpty(ItemName) && MyMovie.Library.Contains(ItemName)) {
				// Image Exporter Details
				if (ImageDetails.ContainsKey(ItemName)) {
					EI = ImageDetails[ItemName];
					// Preload can only be used with open scenes or web pages
					if (Preload) EI.Preload = true;
					// Decide if we need to embed this image or not
					if (Embed) EI.Embed = true;
				}
				else {
					EI = new ExporterImageDetails();
					// Decide if we need to embed this image or not
					EI.Preload = Preload;
					EI.Embed = Embed;

					// Export format and JPEG quality are copied only when the item is a
					// BitmapItem; other item types keep the ExporterImageDetails defaults.
					ILibraryItem li = MyMovie.Library[ItemName];
					if (li is BitmapItem) {
						EI.ImageExport = ((BitmapItem)li).Export;
						EI.ImageQuality = (int)((BitmapItem)li).JpegQuality;
					}

					// The entry is stored before the size pass below, so that pass updates the
					// same object the dictionary holds.
					ImageDetails.Add(ItemName, EI);
				}

				// See what the size will be for this image when
				// displayed
				// Check the particular sprite first
				if (S == null) AddImageEI(MyMovie, EI, InLoader);
				else AddImageEI(MyMovie, EI, S);
			}
			else {
				// Items absent from the library still have their frames scanned, so effect flags
				// are set even for sprites that produce no image entry.
				if (S != null) AddSpriteEI(S);
			}
			return EI;
		}
		/// <summary>
		/// Handles thumbnails for an image grid under ItemName + "_Thumb", apart from any full-size
		/// entry of the same image. Unlike AddImageEI, an existing entry is returned unchanged, and
		/// the size comes once from the grid's ImageWidth and ImageHeight.
		/// </summary>
		private static ExporterImageDetails AddGridImage(ISceneHolder MyMovie, Sprite S, string ItemName, Dictionary<string, ExporterImageDetails> ImageDetails, int Width, int Height) {
			ExporterImageDetails EI = null;

			if (!string.IsNullOrEmpty(ItemName) && MyMovie.Library.Contains(ItemName)) {
				// Image Exporter Details
				if (ImageDetails.ContainsKey(ItemName + "_Thumb")) {
					EI = ImageDetails[ItemName + "_Thumb"];
				}
				else {
					EI = new ExporterImageDetails();

					ILibraryItem li = MyMovie.Library[ItemName];
					if (li is BitmapItem) {
						EI.ImageExport = ((BitmapItem)li).Export;
						EI.ImageQuality = (int)((BitmapItem)li).JpegQuality;
						// Here Embed comes from the bitmap itself rather than from a caller flag.
						EI.Embed = ((BitmapItem)li).Embed;
					}

					// Decide if we need to embed this image or not
					EI.Preload = false;

					ImageDetails.Add(ItemName + "_Thumb", EI);

					// See what the size will be for this image when
					// displayed
					// Check the particular sprite first
					ImageGrid G = (ImageGrid)MyMovie.Library[S.ItemName];
					// The grid is looked up by the sprite's own item name, not by ItemName, which
					// is one image inside it, so S must be non-null on this path. The Preload of
					// false set above is overwritten by the grid's setting.
					EI.Preload = G.Preload;
					// Sizes are scaled by 0.01, so a 250-pixel thumbnail gives a zoom of 2.5.
					// MaxZoom keeps the larger of width and height, while MaxZoomX and MaxZoomY
					// each track one axis.
					if (G.ImageWidth * 0.01 > EI.MaxZoom) EI.MaxZoom = G.ImageWidth * 0.01;
					if (G.ImageHeight * 0.01 > EI.MaxZoom) EI.MaxZoom = G.ImageHeight * 0.01;
					if (G.ImageWidth * 0.01 > EI.MaxZoomX) EI.MaxZoomX = G.ImageWidth * 0.01;
					if (G.ImageHeight * 0.01 > EI.MaxZoomY) EI.MaxZoomY = G.ImageHeight * 0.01;

					// Records this size, in the same 0.01 units, for averaging.
					EI.AddAverageSize(G.ImageWidth * 0.01, G.ImageHeight * 0.01);
				}
			}
			return EI;
		}
		/// <summary>
		/// Size pass used when no sprite is given. For an image in a Movie's loader, the size is
		/// the loader bar width when the bar is shown and 120 otherwise, so a 300-wide bar gives
		/// zooms of 3.0. In any other case the holder's own size bounds the zoom: 800 by 600 from a
		/// smaller start sets MaxZoom and MaxZoomX to 8 and MaxZoomY to 6.
		/// </summary>
		private static void AddImageEI(ISceneHolder SceneHolder, ExporterImageDetails EI, bool InLoader) {
			// The cast to Movie is only reached after ChangeName reports a Movie.
			if (InLoader && SceneHolder.ChangeName == ISceneNames.Movie) {
				int Size = 120;
				Movie Scene = (Movie)SceneHolder;
				if (Scene.Loader.ShowLoaderBar) Size = (int)Scene.Loader.LoaderBarSize.X;
				if (Size * 0.01 > EI.MaxZoom) EI.MaxZoom = Size * 0.01;
				if (Size * 0.01 > EI.MaxZoom) EI.MaxZoom = Size * 0.01;
				if (Size * 0.01 > EI.MaxZoomX) EI.MaxZoomX = Size * 0.01;
				if (Size * 0.01 > EI.MaxZoomY) EI.MaxZoomY = Size * 0.01;
				EI.Loader = true;
			}
			else {
				if (SceneHolder.Width * 0.01 > EI.MaxZoom) EI.MaxZoom = SceneHolder.Width * 0.01;
				if (SceneHolder.Height * 0.01 > EI.MaxZoom) EI.MaxZoom = SceneHolder.Height * 0.01;
				if (SceneHolder.Width * 0.01 > EI.MaxZoomX) EI.MaxZoomX = SceneHolder.Width * 0.01;
				if (SceneHolder.Height * 0.01 > EI.MaxZoomY) EI.MaxZoomY = SceneHolder.Height * 0.01;
			}
		}
		/// <summary>
		/// Sets the class-level Has* flags when any frame uses opacity below 100, an angle or
		/// rotations, skew, a corner radius, or negative zoom. Flags are only ever set to true
		/// here, so they accumulate across every sprite passed in.
		/// </summary>
		private static void AddSpriteEI(Sprite S) {
			// See if we need to include the css
			for (int i = 0; i < S.Count; i++) {
				Frame F = S[i];
				// Opacity?
				if (F.Opacity < 100) HasOpacity = true;

				// Angle?
				if (F.Angle != 0.0 || F.Rotations > 0) HasRotate = true;

				// Skew?
				if (F.SkewX != 0.0 || F.SkewY != 0.0) HasSkew = true;

				if (F.CRadius > 0.0) HasPivot = true;

				// A negative ZoomX or ZoomY is treated as a mirror along that axis.
				if (F.ZoomX < 0.0) HasFlipH = true;
				if (F.ZoomY < 0.0) {
					HasFlipV = true;
					HasRotate = true; // FlipV needs rotate even if no rotate
				}
			}
		}

		// Return the html for an icon for mobile pages in the header area
		private static string SaveIcon(Movie MyMovie, string ImageFolder, string ImageFolderName, string E) {
			// Returns null when the movie has no icon or the icon item is not a BitmapItem with a
			// value, so no link tags are produced.
			if (!string.IsNullOrEmpty(MyMovie.Icon)) {
				ILibraryItem li = MyMovie.Library[MyMovie.Icon];
				if (li is BitmapItem && li.Value != null) {
					HCStringBuilder SB = new HCStringBuilder();

					// A trailing slash is added only when a folder name is set, so an empty name
					// yields bare file names in the href.
					if (!string.IsNullOrEmpty(ImageFolderName)) ImageFolderName = ImageFolderName + "/";

					// The icon is drawn centred into a 16 by 16 image and saved as Icon16.ico.
					// ImageFolder is concatenated directly, so it must already end with a
					// separator.
					HCImage im = new HCImage(16, 16);
					HCGraphics g = HCGraphics.FromImage(im);
					Art.DrawImageInCentre(g, (HCImage)li.Value, new HCRectangle(0, 0, 16, 16));
					g.Dispose();

					im.SaveICO(ImageFolder + "Icon16.ico");
					im.Dispose();

					SB.Append(@"<link rel=""shortcut icon"" href=""" + Tools.AttEncode(ImageFolderName + "Icon16.ico") + @""" />" + E);

					// A second, 144 by 144 copy is saved as Icon144.png for the touch icon. Each
					// graphics object and image is disposed before the next one is created.
					im = new HCImage(144, 144);
					g = HCGraphics.FromImage(im);
					Art.DrawImageInCentre(g, (HCImage)li.Value, new HCRectangle(0, 0, 144, 144));
					g.Dispose();

					ImageCompress.SaveHCImage(im, ImageFolder + "Icon144.png", ImageExport.ImageExportAuto, false);
					im.Dispose();

					SB.Append(@"<link rel=""apple-touch-icon"" href=""" + Tools.AttEncode(ImageFolderName + "Icon144.png") + @""" />" + E);

					return SB.ToString();
				}
			}

			return null;
		}
		
		// Set the css styles in the page
		private static string SetImages(Movie MyMovie, string ImageFolderName, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, Dictionary<string, ExporterImageDetails> ImageDetails, WebAppExport App, bool ShowErrors, string E, string ER) {
			// Builds JavaScript source that appends, line by line, to the variable B a function
			// named by GetFunctionName("SetImages"). Each emitted line is wrapped as B+="...";,
			// with ER ending it inside the string and E outside it. When ShowErrors is set, the
			// function first assigns "SetImages" to the StackTrace variable.
			HCStringBuilder SB = new HCStringBuilder();

			SB.Append(@"B+=""function " + GetFunctionName("SetImages") + @"(){" + ER + @""";" + E);
			if (ShowErrors) SB.Append(@"B+=""" + GetVariableName("StackTrace") + @"=\""SetImages\"";" + ER + @""";" + E);

			// Background Image
			if (!MyMovie.Loader.ShowBackgroundImage && !string.IsNullOrEmpty(MyMovie.BackgroundImage)) {
				// The background image is only set here when the loader is not already showing it.
				// An embeddable image is referenced through its base64 variable, otherwise through
				// MF plus the exported file name. Tile modes become a CSS background-image, using
				// repeat-x or repeat-y for one-axis tiling; every other scale sets the element's
				// src instead.
				if (CanEmbedImage(MyMovie, MyMovie.BackgroundImage)) {
					switch (MyMovie.BackgroundImageScale) {
						case BackImageScale.Tile:
							SB.Append(@"B+=""" + GetVariableName("BackgroundImage") + @".style.cssText=\""background-image:url('\""+" + GetBase64VariableName(MyMovie.BackgroundImage) + @"+\""');\"";" + ER + @""";" + E);
							break;
						case BackImageScale.TileHorizontal:
							SB.Append(@"B+=""" + GetVariableName("BackgroundImage") + @".style.cssText=\""background-image:url('\""+" + GetBase64VariableName(MyMovie.BackgroundImage) + @"+\""');background-repeat:repeat-x;\"";" + ER + @""";" + E);
							break;
						case BackImageScale.TileVertical:
							SB.Append(@"B+=""" + GetVariableName("BackgroundImage") + @".style.cssText=\""background-image:url('\""+" + GetBase64VariableName(MyMovie.BackgroundImage) + @"+\""');background-repeat:repeat-y;\"";" + ER + @""";" + E);
							break;
						default:
							SB.Append(@"B+=""" + GetVariableName("BackgroundImage") + @".src=" + GetBase64VariableName(MyMovie.BackgroundImage) + @";" + ER + @""";" + E);
							break;
					}
				}
				else {
					switch (MyMovie.BackgroundImageScale) {
						case BackImageScale.Tile:
							SB.Append(@"B+=""" + GetVariableName("BackgroundImage") + @".style.cssText=\""background-image:url('\""+MF+\""" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + @"');\"";" + ER + @""";" + E);
							break;
						case BackImageScale.TileHorizontal:
							SB.Append(@"B+=""" + GetVariableName("BackgroundImage") + @".style.cssText=\""background-image:url('\""+MF+\""" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + @"');background-repeat:repeat-x;\"";" + ER + @""";" + E);
							break;
						case BackImageScale.TileVertical:
							SB.Append(@"B+=""" + GetVariableName("BackgroundImage") + @".style.cssText=\""background-image:url('\""+MF+\""" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + @"');background-repeat:repeat-y;\"";" + ER + @""";" + E);
							break;
						default:
							SB.Append(@"B+=""" + GetVariableName("BackgroundImage") + @".src=MF+\""" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + @"\"";" + ER + @""";" + E);
							break;
					}
				}
			}

			// Scene Holders
			SB.Append(SetHolderImages(MyMovie, null, RepeatButtons, RepeatCheckboxes, App));

			// Finally make sure the browser sees the scene
			if (HasKeys) SB.Append(@"B+=""focus();" + ER + @""";" + E);
			// Closes the emitted function after the holder images and the optional focus() call.
			SB.Append(@"B+=""}" + ER + @""";" + E);
			
			return SB.ToString();
		}
		/// <summary>
		/// Emits one source assignment for each sprite that has at least one frame and an item name
		/// found in the library. Layers and sprites are walked from last to first. What is assigned
		/// depends on the library item type, and types with no case here get nothing.
		/// </summary>
		private static string SetHolderImages(ISceneHolder Holder, string ParentId, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, WebAppExport App) {
			HCStringBuilder SB = new HCStringBuilder();

			Sprite S;
			Scene Scene;
			ILibraryItem li;
			string VideoURL = null;
			string K;

			for (int i = 0; i < Holder.SceneCount; i++) {
				Scene = Holder[i];
				for (int j = Scene.LayerCount - 1; j >= 0; j--) {
					for (int a = Scene[j].Count - 1; a >= 0; a--) {
						S = Scene[j][a];
						// Check that this sprite has been animated
						if (S.Count > 0 && !string.IsNullOrEmpty(S.ItemName) &&
								Holder.Library.Contains(S.ItemName)) {

							li = Holder.Library[S.ItemName];
							if (li != null) {
								// Element id of the sprite. At top level ParentId is null and
								// concatenates as empty, so sprite 2 on layer 1 of scene 0 is
								// C0L1S2; inside a timeline whose id is C0L3S4 the same sprite
								// becomes C0L3S4C0L1S2.
								K = ParentId + "C" + i + "L" + j + "S" + a;

								// Check for any interactive content items
								switch (li.Type) {
									case LibraryItemTypes.YouTube: {
										// YouTube Video
										YouTube YT = (YouTube)li;
										if (!string.IsNullOrEmpty(YT.VideoId)) {
											// The video id is trimmed before use. Looping repeats
											// the id as a one-entry playlist, and autoplay and
											// hidden controls are added as further query
											// parameters. The element's title is then set to its
											// own src.
											VideoURL = "http://www.youtube.com/embed/" + YT.VideoId.Trim() + "?version=3&iv_load_policy=3&rel=0&showinfo=0&showsearch=0&modestbranding=1";
											if (YT.Loop) VideoURL += "&loop=1&playlist=" + YT.VideoId.Trim();
											if (YT.AutoPlay) VideoURL = VideoURL + "&autoplay=1";
											if (!YT.ShowControls) VideoURL = VideoURL + "&controls=0";

											SB.Append(@"B+=""" + K + @".src=\""" + VideoURL + @"\"";" + ER + @""";" + E);
											SB.Append(@"B+=""" + K + @".title=" + K + @".src;" + ER + @""";" + E);
										}
										break;
									}
									case LibraryItemTypes.Image: {
										// Embedded bitmaps use their base64 variable; others load
										// from MF plus the exported file name.
										BitmapItem bi = (BitmapItem)li;
										if (bi.Embed) SB.Append(@"B+=""" + K + @".src=" + GetBase64VariableName(S.ItemName) + @";" + ER + @""";" + E);
										else SB.Append(@"B+=""" + K + @".src=MF+\""" + GetImageFilename(S.ItemName, FindExport(Holder, S.ItemName)) + @"\"";" + ER + @""";" + E);
										break;
									}
									case LibraryItemTypes.GIF: {
										// GIFs always load as files under MF and are never
										// embedded here.
										SB.Append(@"B+=""" + K + @".src=MF+\""" + GetGIFFilename(S.ItemName) + @"\"";" + ER + @""";" + E);
										break;
									}
									case LibraryItemTypes.Vimeo: {
										// Vimeo Video
										Vimeo V = (Vimeo)li;
										if (!string.IsNullOrEmpty(V.VideoId)) {
											// Built like the YouTube case, but the id is not
											// trimmed and there is no controls option.
											VideoURL = "http://player.vimeo.com/video/" + V.VideoId + "?title=0&byline=0&portrait=0";
											if (V.Loop) VideoURL += "&loop=1";
											if (V.AutoPlay) VideoURL = VideoURL + "&autoplay=1";

											SB.Append(@"B+=""" + K + @".src=\""" + VideoURL + @"\"";" + ER + @""";" + E);
											SB.Append(@"B+=""" + K + @".title=" + K + @".src;" + ER + @""";" + E);
										}
										break;
									}
									case LibraryItemTypes.Page: {
										Page P = (Page)li;
										// See if the page needs to have its contents pre-loaded
										if (!P.Preload) {
											if (!string.IsNullOrEmpty(P.Url)) {
												SB.Append(@"B+=""" + K + @".src=\""" + P.Url + @"\"";" + ER + @""";" + E);
												SB.Append(@"B+=""" + K + @".title=" + K + @".src;" + ER + @""";" + E);
											}
										}
										break;
									}

									// The images would have been set up ready to go
									case LibraryItemTypes.ImageViewer: {
										// Pre-load image with first frame (i)
										SB.Append(@"B+=""" + GetFunctionName("IVSetImg") + @"(\""" + K + @"\""," + K + @",0,true);" + ER + @""";" + E);
										break;
									}
									case LibraryItemTypes.ImageSequence: {
										// Pre-load image with first image {i}
										SB.Append(@"B+=""" + GetFunctionName("ISSetImg") + @"(\""" + K + @"\""," + K + @",0);" + ER + @""";" + E);
										break;
									}
									case LibraryItemTypes.ImageGrid: {
										ImageGrid IG = (ImageGrid)li;
										// Each thumbnail element has the id K + "i" + index. Only
										// thumbnails whose image can be embedded are assigned,
										// using the base64 variable of the image name plus
										// "Thumb".
										for (int k = 0; k < IG.ImageList.Count; k++) {
											// Thumbnails should all be embeded also to make them load really quickly
											if (CanEmbedImage(Holder, IG.ImageList[k].Name)) {
												SB.Append(@"B+=""document.getElementById(\""" + K + @"i" + k + @"\"").src=" + GetBase64VariableName(IG.ImageList[k].Name + "Thumb") + @";" + ER + @""";" + E);
											}
										}
										break;
									}
									case LibraryItemTypes.Button:
									case LibraryItemTypes.ToggleButton: {
										// Multi-Part Buttons
										Button B = (Button)li;
										// HTML-filled buttons get no image. Buttons not filled
										// with a single image use their repeat image from
										// RepeatButtons, prefixed "Button_", either as a base64
										// variable or as a file under MF. Image-filled buttons use
										// B.Image only when it exists in the library.
										if (B.FillType != ButtonFillTypes.HTML) {
											// Check for repeated versions of images across all animations
											if (B.FillType != ButtonFillTypes.Image) {
												// For any non-changing images we need to use the Repeat Version of the image
												if (B.Embed) {
													string BI5 = "Button_" + GetBase64VariableName(GetRepeatButtonImage(RepeatButtons, S.ItemName));
													if (BI5 != null) SB.Append(@"B+=""" + K + @".src=" + Tools.AttEncode(BI5) + @";" + ER + @""";" + E);
												}
												else {
													string BI5 = "Button_" + GetImageFilename(GetRepeatButtonImage(RepeatButtons, S.ItemName), FindExport(Holder, GetRepeatButtonImage(RepeatButtons, S.ItemName)));
													if (BI5 != null) SB.Append(@"B+=""" + K + @".src=MF+\""" + Tools.AttEncode(BI5) + @"\"";" + ER + @""";" + E);
												}
											}
											else {
												if (CanEmbedImage(Holder, B.Image)) {
													string BI6 = null;
													if (!string.IsNullOrEmpty(B.Image) && Holder.Library.Contains(B.Image)) BI6 = GetBase64VariableName(B.Image);
													if (BI6 != null) SB.Append(@"B+=""" + K + @".src=" + Tools.AttEncode(BI6) + @";" + ER + @""";" + E);
												}
												else {
													string BI6 = null;
													if (!string.IsNullOrEmpty(B.Image) && Holder.Library.Contains(B.Image)) BI6 = GetImageFilename(B.Image, FindExport(Holder, B.Image));
													if (BI6 != null) SB.Append(@"B+=""" + K + @".src=MF+\""" + Tools.AttEncode(BI6) + @"\"";" + ER + @""";" + E);
												}
											}
										}

										break;
									}
									case LibraryItemTypes.InputCheckbox:
									case LibraryItemTypes.InputOption: {
										// Checkboxes and option buttons drawn with images
										InputCheckbox C = (InputCheckbox)li;
										// Native-styled inputs get no image. The src uses the
										// "CheckboxChecked_" or "Checkbox_" form of the repeat
										// image, matching the initial Checked state. Option
										// buttons in a named group also get the unchecked form in
										// alt.
										if (!C.UseNativeStyle) {
											if (C.Embed) {
												string CI = null;
												if (C.Checked) CI = "CheckboxChecked_" + GetBase64VariableName(GetRepeatCheckboxImage(RepeatCheckboxes, S.ItemName));
												else CI = "Checkbox_" + GetBase64VariableName(GetRepeatCheckboxImage(RepeatCheckboxes, S.ItemName));
												if (CI != null) SB.Append(@"B+=""" + K + @".src=" + Tools.AttEncode(CI) + @";" + ER + @""";" + E);

												if (C.Option && !string.IsNullOrEmpty((string)C.OptionGroup)) {
													CI = "Checkbox_" + GetBase64VariableName(GetRepeatCheckboxImage(RepeatCheckboxes, S.ItemName));
													if (CI != null) SB.Append(@"B+=""" + K + @".alt=" + Tools.AttEncode(CI) + @";" + ER + @""";" + E);
												}
											}
											else {
												string CI = null;
												if (C.Checked) CI = "CheckboxChecked_" + GetImageFilename(GetRepeatCheckboxImage(RepeatCheckboxes, S.ItemName), FindExport(Holder, GetRepeatCheckboxImage(RepeatCheckboxes, S.ItemName)));
												else CI = "Checkbox_" + GetImageFilename(GetRepeatCheckboxImage(RepeatCheckboxes, S.ItemName), FindExport(Holder, GetRepeatCheckboxImage(RepeatCheckboxes, S.ItemName)));
												if (CI != null) SB.Append(@"B+=""" + K + @".src=MF+\""" + Tools.AttEncode(CI) + @"\"";" + ER + @""";" + E);

												if (C.Option && !string.IsNullOrEmpty((string)C.OptionGroup)) {
													CI = "Checkbox_" + GetImageFilename(GetRepeatCheckboxImage(RepeatCheckboxes, S.ItemName), FindExport(Holder, GetRepeatCheckboxImage(RepeatCheckboxes, S.ItemName)));
													if (CI != null) SB.Append(@"B+=""" + K + @".alt=MF+\""" + Tools.AttEncode(CI) + @"\"";" + ER + @""";" + E);
												}
											}
										}
										break;
									}
									case LibraryItemTypes.Text: {
										Text T = (Text)li;
										// Text gets a source only when ConvertToImage is set; an
										// unembedded file name carries a "Text_" prefix.
										if (T.ConvertToImage) {
											if (T.Embed) SB.Append(@"B+=""" + K + @".src=" + GetBase64VariableName(S.ItemName) + @";" + ER + @""";" + E);
											else SB.Append(@"B+=""" + K + @".src=MF+\""Text_" + GetImageFilename(S.ItemName, FindExport(Holder, S.ItemName)) + @"\"";" + ER + @""";" + E);
										}
										break;
									}

									// Scene Holders
									case LibraryItemTypes.Timeline:
										// Recursive check for timelines
										SB.Append(SetHolderImages(((Timeline)li).TimelineData, K, RepeatButtons, RepeatCheckboxes, App));
										// The recursive call above passes K as the parent id, so
										// the timeline's nested sprite ids are prefixed with this
										// sprite's id.
										break;

									default: {
										// For shapes, the emitted if statement sits outside the
										// B+= string, so the fallback bitmap line is only added to
										// B when IE==-1&&!HasSVG holds at run time. The file name
										// is prefixed with the shape type and an underscore.
										if (li is Shapes) {
											Shapes Sp = (Shapes)li;
											SB.Append(@"if(IE==-1&&!HasSVG){B+=""" + K + @".src=MF+\""" + Sp.Type + @"_" + GetImageFilename(S.ItemName, FindExport(Holder, S.ItemName)) + @"\"";" + ER + @""";}" + E);
										}
										else if (li is Shape) {
											Shape Sh = (Shape)li;
											SB.Append(@"if(IE==-1&&!HasSVG){B+=""" + K + @".src=MF+\""" + Sh.Type + @"_" + GetImageFilename(S.ItemName, FindExport(Holder, S.ItemName)) + @"\"";" + ER + @""";}" + E);
										}
										break;
									}
								}
							}
						}
					}
				}
			}
		
			return SB.ToString();
		}
		/// <summary>
		/// Returns Shape for image-like items: GIFs, Shape and Shapes items, images, and buttons
		/// not filled with HTML. Otherwise the first matching rule wins in order, so a 90-degree
		/// item with both an outer border and vertical text gets Rotate90HasOuterBorderVText rather
		/// than Rotate90VText. Items caught by no rotation rule become WebPage if they have a web
		/// page, and Normal otherwise.
		/// </summary>
		private static ShowHideTypes GetShowHideType(ILibraryItem Item) {
			if (Item.Type == LibraryItemTypes.GIF || Item is Shape || Item is Shapes || Item.Type == LibraryItemTypes.Image || (Item is Button && ((Button)Item).FillType != ButtonFillTypes.HTML)) return ShowHideTypes.Shape;
			else if (Item.RotateDivision == 0 && Item.HasVerticalText) return ShowHideTypes.VText;
			else if (Item.RotateDivision == 90 && Item.HasOuterBorder && Item.HasVerticalText) return ShowHideTypes.Rotate90HasOuterBorderVText;
			else if (Item.RotateDivision == 90 && Item.HasVerticalText) return ShowHideTypes.Rotate90VText;
			else if (Item.RotateDivision == 90 && Item.HasOuterBorder) return ShowHideTypes.Rotate90HasOuterBorder;
			else if (Item.RotateDivision == 90) return ShowHideTypes.Rotate90;
			else if (Item.HasWebPage) return ShowHideTypes.WebPage;
			else return ShowHideTypes.Normal;
		}
	}
}
