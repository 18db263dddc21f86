/*
 * Rasterises scene items (shapes, vector drawings, text, video previews, buttons and checkboxes)
 * into images, then either saves each one under a .png name in ImageFolder or returns it as a
 * base64 string. Each public per-item entry point (Shape, Drawing, Text, Video, Button, Checkbox)
 * works out a pixel size from the zoom extents, in some cases capped to the movie's width and
 * height. It then hands that size to the matching *Image or Drawing method, which paints on an
 * HCGraphics canvas and returns the bitmap for the caller to save and dispose. Buttons and
 * checkboxes produce one image per visual state, in a fixed order. When MaxZoom is 0, or a shape
 * or drawing comes out smaller than one pixel, a 1×1 placeholder is written so that the expected
 * file or list entry still exists. The only shared state is the static ShadowBrush, which no
 * method here reassigns.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Utilities;
using LordaNo.Animation;

namespace LordaNo.Utilities
{
	public class PNGRender
	{
        /// <summary>
        /// Holds no state. Every member in this class is static, so rendering never needs an
        /// instance.
        /// </summary>
        public PNGRender()
        {
        }

        /// <summary>
        /// Builds a copy of the name with every single-quote and double-quote character dropped;
        /// all other characters, including dots and path separators, pass through unchanged. For
        /// example, it's "a".x becomes its a.x. A null name throws when Length is read.
        /// </summary>
        private static string EncodeFilename(string Filename)
        {
            HCStringBuilder Output = new HCStringBuilder();
            
			char Current;

			for(int Count = 0; Count < Filename.Length; Count++)
			{
				Current = Filename[Count];
                if ((Current != '\'') && (Current != '\"'))
                    Output.Append(Current);
			}
			return Output.ToString();
        }

        /// <summary>
        /// Cuts the name at its last dot, strips quotes from the part before it and appends ".png".
        /// For example, logo.final.jpg becomes logo.final.png, logo becomes logo.png, and .hidden
        /// becomes just .png because the cut falls at index 0. The dot search runs before quotes
        /// are removed, so a dot inside a quoted part still counts.
        /// </summary>
        private static string GetPngFilename(string Filename)
        {
            int Location = Filename.LastIndexOf('.');
            if (Location == -1)
                return EncodeFilename(Filename) + ".png";
            else
                return EncodeFilename(Filename.Substring(0, Location)) + ".png";
        }

        /// <summary>
        /// The single brush shared by every shadow, indent and cutout drawn in this class, built
        /// from black with the value 100. It is passed to FillPath, FillClip and Font.HCPath but
        /// never replaced. Inside FillSmoothButton and FillGlassButton, a local of the same name
        /// hides it.
        /// </summary>
        private static HCBrush ShadowBrush = new HCBrush(new HCColor(100, HCColors.Black));

        /// <summary>
        /// Renders one shape to a file named "&lt;Type&gt;_&lt;name&gt;.png" in ImageFolder. The
        /// 100-unit base box is scaled by the zoom extents and, if that is larger than the movie,
        /// by a shrink factor. MaxZoom and the App-style extras are not read here; AveRatio is
        /// passed through to the shape's path builder.
        /// </summary>
        public static void Shape(ISceneHolder MyMovie, Shape Item, String ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, double AveRatio, String ImageFolder)
        {
            HCImage Temp;

            // The factor starts at 1 and is replaced by each check that trips, so when both axes
            // exceed the movie, the height ratio wins. For example, with zoom 4×3 and a 300×200
            // movie, the width check sets 0.75, then the height check sets 200/300 ≈ 0.667, giving
            // ceil(266.7)=267 by 200.
            double Factor = 1;
            if ((MaxZoomX * 100) > MyMovie.Width)
                Factor = MyMovie.Width / (MaxZoomX * 100);

            if ((MaxZoomY * 100) > MyMovie.Height)
                Factor = MyMovie.Height / (MaxZoomY * 100);

            
            // Math.Ceiling rounds fractional pixel sizes up, so a zoom of 0.004 still yields a
            // 1-pixel side rather than 0.
            HCSize NewSize = new HCSize((int)Math.Ceiling(Factor * 100 * MaxZoomX), (int)Math.Ceiling(Factor * 100 * MaxZoomY));

            // A zoom of 0 or a negative extent gives a side below 1. In that case a 1×1 image is
            // written straight to PNG with the same name the full render would use, so the
            // exporter still finds a file.
            if ((NewSize.Width < 1) || (NewSize.Height < 1))
            {
                Temp = new HCImage(1, 1);
                Temp.Save(ImageFolder + Item.Type.ToString() + "_" + GetPngFilename(ItemName), HCImageFormats.Png);
                Temp.Dispose();
            }
            else
            {
                Shape NewShape = Item;
                float BWidth = 0;

                // The border width is used unscaled here. The path rectangle is inset by it on
                // every side, so for a 200×100 canvas with BorderWidth 4, the path is laid out in
                // (4,4,192,92), leaving room for the stroke that DrawPathBorder draws later.
                if (NewShape.BorderType != BorderTypes.None)
                    BWidth = NewShape.BorderWidth;

                // Tools.RoundDouble turns the double insets back into whole pixels. AveRatio is
                // forwarded so the shape can build its outline for the item's aspect.
                HCPath Path = NewShape.GetPath(new HCRectangle(Tools.RoundDouble(BWidth), Tools.RoundDouble(BWidth), Tools.RoundDouble(NewSize.Width - BWidth - BWidth), Tools.RoundDouble(NewSize.Height - BWidth - BWidth)), AveRatio);

                Temp = new HCImage(NewSize.Width, NewSize.Height);
                HCGraphics Draw1 = HCGraphics.FromImage(Temp);
                Draw1.VerySmooth();


                // Only closed outlines are filled; an open shape gets just its border. Solid uses
                // the shape colour; RadialGradient needs GradientCenterX and GradientCenterY to
                // hold values, since .Value is read; any other fill type becomes a linear gradient
                // from Color to GradientColor at GradientAngle + 90.
                if ((NewShape.FillType != FillTypes.None) && Item.IsClosed)
                {
                    HCBrush Brush = null;
                    // The gradient rectangles reach one pixel past the canvas on the right and
                    // bottom, so the brush spans the whole 0..Width and 0..Height range.
                    if (NewShape.FillType == FillTypes.Solid)
                        Brush = new HCBrush(NewShape.Color);
                    else if (NewShape.FillType == FillTypes.RadialGradient)
                        Brush = Art.CreateRadialGradient(new HCRectangle(0, 0, NewSize.Width + 1, NewSize.Height + 1), NewShape.Color, NewShape.GradientColor, NewShape.GradientCenterX.Value, NewShape.GradientCenterY.Value);
                    else
                        Brush = new HCBrush(new HCRectangle(0, 0, NewSize.Width + 1, NewSize.Height + 1), NewShape.Color, NewShape.GradientColor, 90 + (float)Item.GradientAngle);
                    
                    // The brush is disposed as soon as the fill is done, because the border pass
                    // uses its own pen.
                    Draw1.FillPath(Brush, Path);
                    Brush.Dispose();
                }

                // The border is stroked after the fill along the same path, so it sits on top of
                // the fill edge.
                DrawPathBorder(Draw1, Path, NewShape.BorderType, NewShape.BorderColor, BWidth);

                Draw1.Dispose();

                // The canvas is disposed before the save so all drawing on the bitmap is finished.
                // The full render goes through ImageCompress.SaveHCImage, whereas the placeholder
                // uses a direct PNG save.
                ImageCompress.SaveHCImage(Temp, ImageFolder + NewShape.Type.ToString() + "_" + GetPngFilename(ItemName));
                Temp.Dispose();
            }
        }


        /// <summary>
        /// Renders a shape into a square bitmap of ceil(100 × Scale) pixels per side and returns
        /// it. The caller owns the image and must dispose it. For example, Scale 1.5 gives a
        /// 150×150 canvas.
        /// </summary>
        public static HCImage ShapeImage(Shape Item, float Scale)
        {
            HCSize NewSize = new HCSize((int)Math.Ceiling(100 * Scale), (int)Math.Ceiling(100 * Scale));
		
			Shape NewShape = Item;
            float BWidth = 0;

            // Unlike Shape, the border width is scaled with the canvas. With Scale 1.5 and
            // BorderWidth 2, BWidth is 3 and the path rectangle becomes (3,3,144,144).
            if (NewShape.BorderType != BorderTypes.None)
                BWidth = NewShape.BorderWidth * Scale;

            // An aspect ratio of 1 is passed because the canvas here is always square.
            HCPath Path = NewShape.GetPath(new HCRectangle(Tools.RoundDouble(BWidth), Tools.RoundDouble(BWidth), Tools.RoundDouble(NewSize.Width - BWidth - BWidth), Tools.RoundDouble(NewSize.Height - BWidth - BWidth)), 1);

            HCImage Temp = new HCImage(NewSize.Width, NewSize.Height);
		    HCGraphics Draw1 = HCGraphics.FromImage(Temp);
		    Draw1.VerySmooth();


            // Fill selection matches Shape: closed outlines only, with solid, radial or linear
            // brushes chosen by FillType.
            if ((NewShape.FillType != FillTypes.None) && Item.IsClosed)
            {
                HCBrush Brush = null;
                if (NewShape.FillType == FillTypes.Solid)
                    Brush = new HCBrush(NewShape.Color);
                else if (NewShape.FillType == FillTypes.RadialGradient)
                    Brush = Art.CreateRadialGradient(new HCRectangle(0, 0, NewSize.Width + 1, NewSize.Height + 1), NewShape.Color, NewShape.GradientColor, NewShape.GradientCenterX.Value, NewShape.GradientCenterY.Value);
                else
                    Brush = new HCBrush(new HCRectangle(0, 0, NewSize.Width + 1, NewSize.Height + 1), NewShape.Color, NewShape.GradientColor, 90 + (float)Item.GradientAngle);
                
                Draw1.FillPath(Brush, Path);
                Brush.Dispose();
            }

            DrawPathBorder(Draw1, Path, NewShape.BorderType, NewShape.BorderColor, BWidth);
            Draw1.Dispose();

            // The returned image is not saved here; the caller decides where it goes and disposes
            // it.
            return Temp;
        }

        /// <summary>
        /// Renders a shape into a bitmap of exactly Width by Height and returns it for the caller
        /// to dispose. Neither dimension is checked, so the caller must pass positive sizes.
        /// </summary>
        public static HCImage ShapeImage(Shape Item, int Width, int Height)
        {
            HCSize NewSize = new HCSize(Width, Height);

            Shape NewShape = Item;
            float BWidth = 0;

            if (NewShape.BorderType != BorderTypes.None)
                BWidth = NewShape.BorderWidth * (Math.Min(Width, Height) / 100.0f);


            // An aspect ratio of 1 is passed even for non-square sizes, so the stretch to Width by
            // Height comes from the rectangle alone.
            HCPath Path = NewShape.GetPath(new HCRectangle(Tools.RoundDouble(BWidth), Tools.RoundDouble(BWidth), Tools.RoundDouble(NewSize.Width - BWidth - BWidth), Tools.RoundDouble(NewSize.Height - BWidth - BWidth)), 1);

            HCImage Temp = new HCImage(NewSize.Width, NewSize.Height);
            HCGraphics Draw1 = HCGraphics.FromImage(Temp);
            Draw1.VerySmooth();


            if ((NewShape.FillType != FillTypes.None) && Item.IsClosed)
            {
                HCBrush Brush = null;
                if (NewShape.FillType == FillTypes.Solid)
                    Brush = new HCBrush(NewShape.Color);
                else if (NewShape.FillType == FillTypes.RadialGradient)
                    Brush = Art.CreateRadialGradient(new HCRectangle(0, 0, NewSize.Width + 1, NewSize.Height + 1), NewShape.Color, NewShape.GradientColor, NewShape.GradientCenterX.Value, NewShape.GradientCenterY.Value);
                else
                    Brush = new HCBrush(new HCRectangle(0, 0, NewSize.Width + 1, NewSize.Height + 1), NewShape.Color, NewShape.GradientColor, 90 + (float)Item.GradientAngle);

                Draw1.FillPath(Brush, Path);
                Brush.Dispose();
            }

            DrawPathBorder(Draw1, Path, NewShape.BorderType, NewShape.BorderColor, BWidth);
            Draw1.Dispose();

            // The caller owns the returned bitmap.
            return Temp;
        }
        /// <summary>
        /// Renders a text item and returns its base64 image when NewText.Embed is set; otherwise it
        /// saves "Text_&lt;name&gt;.png" in ImageFolder and returns a builder with nothing
        /// appended. The text is drawn at zoom 1 into a canvas already sized in pixels.
        /// </summary>
        public static String Text(ISceneHolder MyMovie, Text NewText, String ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, String ImageFolder, WebAppExport App)
        {
			HCImage Temp;

            // The size is capped to the movie in two passes. The height check runs on the
            // already-shrunk size, so both limits hold and the aspect is kept. For example, zoom
            // 4×4 in a 200×100 movie gives 400×400, then 200×200 after the width pass, then
            // 100×100 after the height pass.
            HCSize NewSize = new HCSize((int)Math.Ceiling(100 * MaxZoomX), (int)Math.Ceiling(100 * MaxZoomY));
			float Factor = 1;
            if (NewSize.Width > MyMovie.Width)
            {
                Factor = (float)MyMovie.Width / NewSize.Width;
                NewSize.Width = (int)(Factor * NewSize.Width);
                NewSize.Height = (int)(Factor * NewSize.Height);
            }
            if (NewSize.Height > MyMovie.Height)
            {
                Factor = (float)MyMovie.Height / NewSize.Height;
                NewSize.Width = (int)(Factor * NewSize.Width);
                NewSize.Height = (int)(Factor * NewSize.Height);
            }
            
            HCStringBuilder Output = new HCStringBuilder();
            
            // The placeholder case is chosen by MaxZoom alone, not by the computed size. A 1×1
            // image is embedded or saved under the same name the full render would use.
            if (MaxZoom == 0)
            {
                Temp = new HCImage(1, 1);
                if (NewText.Embed)
                {
                    Output.Append(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                }
                else
                {
                    Temp.Save(ImageFolder + "Text_" + GetPngFilename(ItemName), HCImageFormats.Png);
                }
                Temp.Dispose();
            }
            else
            {
                // Zoom factors of 1.0 are passed because NewSize already includes the zoom;
                // TextImage uses them only to scale shadow offsets.
                Temp = TextImage(NewText, NewSize, 1.0, 1.0);

                if (NewText.Embed)
                {
                    Output.Append(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveHCImage(Temp, ImageFolder + "Text_" + GetPngFilename(ItemName));
                }
                Temp.Dispose();
            }

            // In file mode, nothing has been appended, so the returned string carries no image
            // data.
            return Output.ToString();
        }

        /// <summary>
        /// Renders a video preview frame. When AddPlayIcon is set, "_Play" is appended to the file
        /// name so the version with the play icon and the plain version get separate files. The
        /// name is kept whole, dots included, as the exporter refers to it.
        /// </summary>
        public static String Video(ISceneHolder MyMovie, Video NewVideo, String ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, String ImageFolder, WebAppExport App, bool AddPlayIcon)
        {
			HCImage Temp;

            // Unlike Text and Button, the size is not capped to the movie dimensions.
            HCSize NewSize = new HCSize((int)Math.Ceiling(100 * MaxZoomX), (int)Math.Ceiling(100 * MaxZoomY));

            HCStringBuilder Output = new HCStringBuilder();
			// Concatenating a null string in C# adds nothing. Without a play icon the name stays
			// ItemName; with one, clip.mp4 becomes Video_clip.mp4_Play.png. Quotes are stripped
			// from the combined name.
			String PlayText = null;
			if(AddPlayIcon)
				PlayText = "_Play";
			
            if (MaxZoom == 0)
            {
                Temp = new HCImage(1, 1);
                if (NewVideo.Embed)
                {
					Output.Append(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                }
                else
                {
                    // The placeholder uses the same file name as the full render, so either path
                    // leaves one file per play-icon variant.
                    Temp.Save(ImageFolder + "Video_" + EncodeFilename(ItemName + PlayText) + ".png", HCImageFormats.Png);
                }
                Temp.Dispose();
            }
            else
            {
                // The movie's library is passed so the preview image can be looked up by key.
                Temp = VideoImage(MyMovie.Library, NewVideo, NewSize, 1.0, 1.0, AddPlayIcon);
                if (NewVideo.Embed)
                {
                    Output.Append(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveHCImage(Temp, ImageFolder + "Video_" + EncodeFilename(ItemName + PlayText) + ".png");
                }
                Temp.Dispose();

            }

            return Output.ToString();
        }


        /// <summary>
        /// Draws a video's preview frame into a NewSize bitmap on a black background and returns it
        /// for the caller to dispose. ZoomX and ZoomY are not read.
        /// </summary>
        public static HCImage VideoImage(Library Lib, Video NewVideo, HCSize NewSize, double ZoomX, double ZoomY, bool AddPlayIcon)
        {
            // Negative sizes are flipped to positive, so a -120×-80 request produces a 120×80
            // image.
            if (NewSize.Width < 0)
                NewSize.Width = -NewSize.Width;
            if (NewSize.Height < 0)
                NewSize.Height = -NewSize.Height;


			HCImage Temp = new HCImage(NewSize.Width, NewSize.Height);
            HCGraphics Draw1 = HCGraphics.FromImage(Temp);
			// The black clear shows wherever the preview image does not cover the canvas, or
			// everywhere when there is no preview.
			Draw1.Clear(HCColors.Black);

			Draw1.Smooth();
				
			HCRectangle Box = new HCRectangle(0, 0, Temp.Width, Temp.Height);
				
			// Both tests must pass: the key must be in the library and its value must be an
			// HCImage. Otherwise the cast would fail, so a missing or non-bitmap preview leaves a
			// plain black frame.
			if((Lib.Contains(NewVideo.PreviewImage)) && (Lib[NewVideo.PreviewImage].Value is HCImage))
			{
				HCImage Image = (HCImage)(Lib[NewVideo.PreviewImage].Value);
				Art.DrawBackImageScale(Draw1, Image, Box, Box.Width, Box.Height, Box, NewVideo.PreviewImageScale, false);
			}
			
			// The play icon is drawn last so it sits on top of the preview.
			if(AddPlayIcon)
				Art.DrawVideoPlay(Draw1, Box, true);

			Draw1.Dispose();
			return Temp;
        }


        /// <summary>
        /// Draws a text item's content into a NewSize bitmap with its shadow or cutout effect and
        /// returns it for the caller to dispose. Zoom factors only scale the effect offsets and the
        /// main text's scale argument.
        /// </summary>
        public static HCImage TextImage(Text NewText, HCSize NewSize, double ZoomX, double ZoomY)
        {
            // Shadow offsets scale by the smaller zoom so they stay proportionate. With ZoomX 2,
            // ZoomY 1.5 and ShadowWidth 4, the horizontal offset is (int)6 = 6.
            double Factor = Math.Min(ZoomX, ZoomY);
            if (NewSize.Width < 0)
                NewSize.Width = -NewSize.Width;
            if (NewSize.Height < 0)
                NewSize.Height = -NewSize.Height;

            
            HCImage Temp = new HCImage(NewSize.Width, NewSize.Height);
            HCGraphics Draw1 = HCGraphics.FromImage(Temp);
            Draw1.Smooth();

            HCBrush FillBrush = new HCBrush(NewText.Color);
			
            HCRectangle Box = new HCRectangle(0, 0, NewSize.Width, NewSize.Height);
            HCRectangle Size = new HCRectangle();

            // These offsets are truncated toward zero, and they are recomputed at half size for
            // the cutout pass further down.
            int Width = (int)(NewText.ShadowWidth * Factor);
            int Height = (int)(NewText.ShadowHeight * Factor);

            //Text
            if (NewText.TextEffect == TextEffects.Shadow)
            {
                // The text box shrinks by the offset so that the shadow, drawn in a copy shifted
                // by the same offset, stays inside the canvas. For 200×80 with offsets 6 and 3,
                // Box is (0,0,194,77) and Box2 is (6,3,194,77).
                Box = new HCRectangle(0, 0, Box.Width - Width, Box.Height - Height);
                HCRectangle Box2 = new HCRectangle(Box.Left + Width, Box.Top + Height, Box.Width, Box.Height);
                
                // The shadow is drawn first so the main text, drawn next in the else branch below,
                // lands over it. Size receives the measured text bounds.
                NewText.Font.HCPath(Draw1, NewText.Content, ShadowBrush, Box2, 1, false, NewText.ConvertToImage, out Size);
            }
            //Text
            if (NewText.TextEffect == TextEffects.Cutout)
            {
                // The clip is saved, narrowed to Box and then to the glyph outlines, filled, and
                // restored. Later drawing is therefore not clipped.
                Draw1.SaveState();

                Draw1.ClipRectangle(Box, GraphicsClipTypes.Intersect);
                NewText.Font.ClipPath(Draw1, NewText.Content, Box, GraphicsClipTypes.Intersect, 1, false, NewText.ConvertToImage, out Size);
                // A zero-width measurement means no glyphs were laid out, so the fill is skipped.
                // Otherwise FillClip would paint the whole box.
                if (Size.Width > 0)
                {
                    Draw1.FillClip(FillBrush);
                }
                Draw1.RestoreState();
            }
            else
            {
                // Shadow and plain text both reach this branch, since only Cutout takes the one
                // above.
                NewText.Font.HCPath(Draw1, NewText.Content, FillBrush, Box, ZoomY, false, NewText.ConvertToImage, out Size);
            }

            if (NewText.TextEffect == TextEffects.Cutout)
            {
                // The cutout offset is half the shadow offset. For example, ShadowWidth 4 at zoom
                // 1 gives 2 pixels.
                Width = (int)(NewText.ShadowWidth * Factor * 0.5);
                Height = (int)(NewText.ShadowHeight * Factor * 0.5);
                Draw1.SaveState();

                // Clips accumulate within this saved state. First the glyphs are filled with the
                // shadow brush over the colour laid down above; then the clip is narrowed further
                // to the same glyphs shifted by half the offset.
                Draw1.ClipRectangle(Box, GraphicsClipTypes.Intersect);
                NewText.Font.ClipPath(Draw1, NewText.Content, Box, GraphicsClipTypes.Intersect, 1, false, NewText.ConvertToImage, out Size);
                if (Size.Width > 0)
                {
                    Draw1.FillClip(ShadowBrush);
                }
                // After the second ClipPath, only the overlap of the glyphs and their shifted copy
                // remains. The refill there restores the text colour, while the rest of each glyph
                // keeps the shadow tint.
                HCRectangle Box2 = new HCRectangle(Box.Left + Width, Box.Top + Height, Box.Width, Box.Height);
                HCRectangle Size2;
                NewText.Font.ClipPath(Draw1, NewText.Content, Box2, GraphicsClipTypes.Intersect, 1, false, NewText.ConvertToImage, out Size2);
                if (Size.Width > 0)
                {
                    Draw1.FillClip(FillBrush);
                }
                Draw1.RestoreState();
            }

            
            FillBrush.Dispose();
            Draw1.Dispose();
            return Temp;
        }

        /// <summary>
        /// Draws a button's normal state into a NewSize bitmap and returns it for the caller to
        /// dispose. Image buttons just stretch their library image. All other fill types run the
        /// same pipeline: shadow, face fill, fill-type overlay, border, then text and icon.
        /// </summary>
        public static HCImage ButtonImage(Library Lib, Button NewButton, HCSize NewSize, double ZoomX, double ZoomY, bool NewShrink)
        {
            if (NewSize.Width < 0)
                NewSize.Width = -NewSize.Width;
            if (NewSize.Height < 0)
                NewSize.Height = -NewSize.Height;
            // The smaller zoom scales the border width, so borders stay uniform on stretched
            // buttons.
            double Factor = Math.Min(ZoomX, ZoomY);
            HCImage Temp = new HCImage(NewSize.Width, NewSize.Height);

            // Image buttons skip shadow, border and text. If the key is empty or missing, or the
            // value is null, the bitmap is returned as created. The cast requires the library
            // value to be an HCImage.
            if (NewButton.FillType == ButtonFillTypes.Image)
            {
                if ((!String.IsNullOrEmpty(NewButton.Image)) && (Lib.Contains(NewButton.Image)))
                {
                    HCImage BackImage = (HCImage)(Lib[NewButton.Image].Value);
                    if (BackImage != null)
                    {
                        HCGraphics Draw1 = HCGraphics.FromImage(Temp);
                        Draw1.DrawImage(BackImage, 0, 0, NewSize.Width, NewSize.Height);
                        Draw1.Dispose();
                    }
                }
            }
            else
            {
                // BWidth stays 0 when there is no border, so the face then fills the whole canvas
                // less one pixel.
                double BWidth = 0;

                if (NewButton.BorderType != BorderTypes.None)
                    BWidth = Factor * NewButton.BorderWidth;


                // The face area is inset by the border on each side and by one more pixel on the
                // right and bottom. For example, 120×40 with BWidth 2 gives (2,2,115,35).
                HCRectangle Box = new HCRectangle(Tools.RoundDouble(BWidth), Tools.RoundDouble(BWidth), Tools.RoundDouble((NewSize.Width - BWidth - BWidth)) - 1, Tools.RoundDouble((NewSize.Height - BWidth - BWidth)) - 1);
                // The face shrinks further to make room for the drop shadow, and the same
                // rectangle drives the fill, border and text placement.
                HCRectangle FaceBox = GetButtonFaceRect(NewButton, Box, ZoomX, ZoomY);

                HCPath ButtonPath = NewButton.GetHCPath(FaceBox);

                HCBrush FillBrush = null;
                HCGraphics Canvas = HCGraphics.FromImage(Temp);
                Canvas.Smooth();

                // The shadow is drawn before the face so the face covers it. FillButtonShadow also
                // clips out the face shape, so a transparent face does not reveal shadow beneath
                // it.
                FillButtonShadow(Canvas, NewButton, FaceBox, ZoomX, ZoomY, BWidth);


                // The fill and overlays are skipped when the face collapses to 0 or -1 in either
                // direction; the border and text are still drawn.
                if ((FaceBox.Width != 0) && (FaceBox.Height != 0) && (FaceBox.Width != -1) && (FaceBox.Height != -1))
                {

                    // Solid, Smooth and HTML start from a flat colour, with Smooth getting its
                    // shading overlay below. None paints transparent. Each Texture type tiles the
                    // library bitmap scaled by the zoom, falling back to transparent. Glass uses a
                    // vertical gradient between two Art.Adjust variants. RadialGradient uses the
                    // gradient centre. Every remaining type, Bevel included, uses a linear
                    // gradient at GradientAngle + 90.
                    if ((NewButton.FillType == ButtonFillTypes.Solid) || (NewButton.FillType == ButtonFillTypes.Smooth) || (NewButton.FillType == ButtonFillTypes.HTML))
                        FillBrush = new HCBrush(NewButton.Color);
                    else if (NewButton.FillType == ButtonFillTypes.None)
                        FillBrush = new HCBrush(HCColors.Transparent);
                    else if ((NewButton.FillType == ButtonFillTypes.Texture) || (NewButton.FillType == ButtonFillTypes.TextureGlass) || (NewButton.FillType == ButtonFillTypes.TextureBevel) || (NewButton.FillType == ButtonFillTypes.TextureSmooth))
                    {
                        // A transparent brush is set first so a missing texture still leaves a
                        // disposable brush for FillPath.
                        FillBrush = new HCBrush(HCColors.Transparent);
                        if ((!String.IsNullOrEmpty(NewButton.Image)) && (Lib[NewButton.Image] is BitmapItem))
                        {
                            HCImage BackImage = (HCImage)(Lib[NewButton.Image].Value);
                            if (BackImage != null)
                            {
                                FillBrush = new HCBrush(BackImage);
                                FillBrush.Scale = new HCSizeD((float)ZoomX, (float)ZoomY);
                            }
                        }
                    }
                    else if (NewButton.FillType == ButtonFillTypes.Glass)
                        FillBrush = new HCBrush(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), Art.Adjust(NewButton.Color, -35), Art.Adjust(NewButton.Color, 35), 90);
                    else if (NewButton.FillType == ButtonFillTypes.RadialGradient)
                        FillBrush = Art.CreateRadialGradient(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.Color, NewButton.GradientColor, NewButton.GradientCenterX.Value, NewButton.GradientCenterY.Value);
                    else
                        FillBrush = new HCBrush(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.Color, NewButton.GradientColor, (int)NewButton.GradientAngle + 90);

                    Canvas.FillPath(FillBrush, ButtonPath);
                    FillBrush.Dispose();

                    // Bevel paints an inner face in the mix of both colours, inset by BevelWidth
                    // percent of the smaller side. For example, a 100×40 face with BevelWidth 10
                    // gives an inset of min(10,4) = 4, so the inner face is at (+4,+4) and 92×32.
                    if (NewButton.FillType == ButtonFillTypes.Bevel)
                    {
                        int Width = (int)Math.Min(FaceBox.Width * ((int)NewButton.BevelWidth / 100.0f), FaceBox.Height * ((int)NewButton.BevelWidth / 100.0f));

                        HCRectangle FaceBox2 = new HCRectangle(FaceBox.Left + Width, FaceBox.Top + Width, FaceBox.Width - Width - Width, FaceBox.Height - Width - Width);
                        FillBrush = new HCBrush(Art.MixColors(NewButton.Color, NewButton.GradientColor));

                        HCPath ButtonPath2 = NewButton.GetHCPath(FaceBox2);
                        Canvas.FillPath(FillBrush, ButtonPath2);
                        FillBrush.Dispose();
                    }
                    else if ((NewButton.FillType == ButtonFillTypes.Glass) || (NewButton.FillType == ButtonFillTypes.TextureGlass))
                        FillGlassButton(Canvas, NewButton, FaceBox);
                    else if (NewButton.FillType == ButtonFillTypes.TextureBevel)
                    {
                        FillBevelButton(Canvas, NewButton, FaceBox);
                    }
                    else if ((NewButton.FillType == ButtonFillTypes.TextureSmooth) || (NewButton.FillType == ButtonFillTypes.Smooth))
                        FillSmoothButton(Canvas, NewButton, FaceBox);
                }

                // The border follows the full face path and is drawn after all fills, so overlays
                // never cover it.
                DrawPathBorder(Canvas, ButtonPath, NewButton.BorderType, NewButton.BorderColor, BWidth);
                // Pressed is false, so toggle buttons show their normal content and icon.
                DrawText(Canvas, Lib, NewButton, FaceBox, NewButton.FontColor, ZoomX, ZoomY, false, NewShrink);
                Canvas.Dispose();
            }
            return Temp;
        }

        /// <summary>
        /// Draws the mouse-over state with the same steps as ButtonImage. The differences are
        /// OverImage, OverColor and OverGradientColor for fills, BorderOverColor and FontOverColor.
        /// Layout, shadow and overlays are identical, so the hover image lines up pixel for pixel
        /// with the normal one.
        /// </summary>
        public static HCImage ButtonOverImage(Library Lib, Button NewButton, HCSize NewSize, double ZoomX, double ZoomY, bool NewShrink)
        {
            if (NewSize.Width < 0)
                NewSize.Width = -NewSize.Width;
            if (NewSize.Height < 0)
                NewSize.Height = -NewSize.Height;
            double Factor = Math.Min(ZoomX, ZoomY);
            HCImage Temp = new HCImage(NewSize.Width, NewSize.Height);

            if (NewButton.FillType == ButtonFillTypes.Image)
            {
                if ((!String.IsNullOrEmpty(NewButton.OverImage)) && (Lib.Contains(NewButton.OverImage)))
                {
                    HCImage BackImage = (HCImage)(Lib[NewButton.OverImage].Value);
                    if (BackImage != null)
                    {
                        HCGraphics Draw1 = HCGraphics.FromImage(Temp);
                        Draw1.DrawImage(BackImage, 0, 0, NewSize.Width, NewSize.Height);
                        Draw1.Dispose();
                    }
                }
            }
            else
            {
                double BWidth = 0;

                if (NewButton.BorderType != BorderTypes.None)
                    BWidth = Factor * NewButton.BorderWidth;
                HCRectangle Box = new HCRectangle(Tools.RoundDouble(BWidth), Tools.RoundDouble(BWidth), Tools.RoundDouble((NewSize.Width - BWidth - BWidth)) - 1, Tools.RoundDouble((NewSize.Height - BWidth - BWidth)) - 1);
                HCRectangle FaceBox = GetButtonFaceRect(NewButton, Box, ZoomX, ZoomY);


                HCPath ButtonPath = NewButton.GetHCPath(FaceBox);

                HCBrush FillBrush = null;
                HCGraphics Canvas = HCGraphics.FromImage(Temp);
                Canvas.Smooth();
                FillButtonShadow(Canvas, NewButton, FaceBox, ZoomX, ZoomY, BWidth);


                if ((FaceBox.Width != 0) && (FaceBox.Height != 0) && (FaceBox.Width != -1) && (FaceBox.Height != -1))
                {

                    // Only the colour sources differ from the normal state; the brush choice by
                    // fill type is unchanged.
                    if ((NewButton.FillType == ButtonFillTypes.Solid) || (NewButton.FillType == ButtonFillTypes.Smooth) || (NewButton.FillType == ButtonFillTypes.HTML))
                        FillBrush = new HCBrush(NewButton.OverColor);
                    else if (NewButton.FillType == ButtonFillTypes.None)
                        FillBrush = new HCBrush(HCColors.Transparent);
                    else if ((NewButton.FillType == ButtonFillTypes.Texture) || (NewButton.FillType == ButtonFillTypes.TextureGlass) || (NewButton.FillType == ButtonFillTypes.TextureBevel) || (NewButton.FillType == ButtonFillTypes.TextureSmooth))
                    {
                        FillBrush = new HCBrush(HCColors.Transparent);
                        // Texture fills read OverImage, so a hover image can differ from the
                        // normal texture.
                        if ((!String.IsNullOrEmpty(NewButton.OverImage)) && (Lib[NewButton.OverImage] is BitmapItem))
                        {
                            HCImage BackImage = (HCImage)(Lib[NewButton.OverImage].Value);
                            if (BackImage != null)
                            {
                                FillBrush = new HCBrush(BackImage);
                                FillBrush.Scale = new HCSizeD((float)ZoomX, (float)ZoomY);
                            }
                        }
                    }
                    else if (NewButton.FillType == ButtonFillTypes.Glass)
                        FillBrush = new HCBrush(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), Art.Adjust(NewButton.OverColor, -35), Art.Adjust(NewButton.OverColor, 35), 90);
                    else if (NewButton.FillType == ButtonFillTypes.RadialGradient)
                        FillBrush = Art.CreateRadialGradient(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.OverColor, NewButton.OverGradientColor, NewButton.GradientCenterX.Value, NewButton.GradientCenterY.Value);
                    else
                        FillBrush = new HCBrush(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.OverColor, NewButton.OverGradientColor, (int)NewButton.GradientAngle + 90);

                    Canvas.FillPath(FillBrush, ButtonPath);
                    FillBrush.Dispose();

                    if (NewButton.FillType == ButtonFillTypes.Bevel)
                    {
                        int Width = (int)Math.Min(FaceBox.Width * ((int)NewButton.BevelWidth / 100.0f), FaceBox.Height * ((int)NewButton.BevelWidth / 100.0f));

                        HCRectangle FaceBox2 = new HCRectangle(FaceBox.Left + Width, FaceBox.Top + Width, FaceBox.Width - Width - Width, FaceBox.Height - Width - Width);
                        FillBrush = new HCBrush(Art.MixColors(NewButton.OverColor, NewButton.OverGradientColor));

                        HCPath ButtonPath2 = NewButton.GetHCPath(FaceBox2);
                        Canvas.FillPath(FillBrush, ButtonPath2);
                        FillBrush.Dispose();
                    }
                    else if ((NewButton.FillType == ButtonFillTypes.Glass) || (NewButton.FillType == ButtonFillTypes.TextureGlass))
                        FillGlassButton(Canvas, NewButton, FaceBox);
                    else if (NewButton.FillType == ButtonFillTypes.TextureBevel)
                    {
                        FillBevelButton(Canvas, NewButton, FaceBox);
                    }
                    else if ((NewButton.FillType == ButtonFillTypes.TextureSmooth) || (NewButton.FillType == ButtonFillTypes.Smooth))
                        FillSmoothButton(Canvas, NewButton, FaceBox);
                }

                // The hover border colour is used here, and the same BWidth keeps the outline in
                // place.
                DrawPathBorder(Canvas, ButtonPath, NewButton.BorderType, NewButton.BorderOverColor, BWidth);

                // Pressed stays false, so hover shows the normal toggle content.
                DrawText(Canvas, Lib, NewButton, FaceBox, NewButton.FontOverColor, ZoomX, ZoomY, false, NewShrink);

                Canvas.Dispose();
            }
            return Temp;
        }

        /// <summary>
        /// Draws the pressed state from PressImage, PressColor, PressGradientColor,
        /// BorderPressColor and FontPressColor. No drop shadow is drawn before the face. The face
        /// still uses GetButtonFaceRect, so it keeps the same position as the other states; an
        /// inner cutout shadow is added after the text instead.
        /// </summary>
        public static HCImage ButtonPressImage(Library Lib, Button NewButton, HCSize NewSize, double ZoomX, double ZoomY, bool NewShrink)
        {
            if (NewSize.Width < 0)
                NewSize.Width = -NewSize.Width;
            if (NewSize.Height < 0)
                NewSize.Height = -NewSize.Height;
            double Factor = Math.Min(ZoomX, ZoomY);
            HCImage Temp = new HCImage(NewSize.Width, NewSize.Height);

            if (NewButton.FillType == ButtonFillTypes.Image)
            {
                if ((!String.IsNullOrEmpty(NewButton.PressImage)) && (Lib.Contains(NewButton.PressImage)))
                {
                    HCImage BackImage = (HCImage)(Lib[NewButton.PressImage].Value);
                    if (BackImage != null)
                    {
                        HCGraphics Draw1 = HCGraphics.FromImage(Temp);
                        Draw1.DrawImage(BackImage, 0, 0, NewSize.Width, NewSize.Height);
                        Draw1.Dispose();
                    }
                }
            }
            else
            {
                double BWidth = 0;

                if (NewButton.BorderType != BorderTypes.None)
                    BWidth = Factor * NewButton.BorderWidth;

                HCRectangle Box = new HCRectangle(Tools.RoundDouble(BWidth), Tools.RoundDouble(BWidth), Tools.RoundDouble((NewSize.Width - BWidth - BWidth)) - 1, Tools.RoundDouble((NewSize.Height - BWidth - BWidth)) - 1);
                HCRectangle FaceBox = GetButtonFaceRect(NewButton, Box, ZoomX, ZoomY);

                HCPath ButtonPath = NewButton.GetHCPath(FaceBox);

                HCBrush FillBrush = null;
                HCGraphics Canvas = HCGraphics.FromImage(Temp);
                Canvas.Smooth();


                // Same fill pipeline as the other states, with the press colours as inputs.
                if ((FaceBox.Width != 0) && (FaceBox.Height != 0) && (FaceBox.Width != -1) && (FaceBox.Height != -1))
                {

                    if ((NewButton.FillType == ButtonFillTypes.Solid) || (NewButton.FillType == ButtonFillTypes.Smooth) || (NewButton.FillType == ButtonFillTypes.HTML))
                        FillBrush = new HCBrush(NewButton.PressColor);
                    else if (NewButton.FillType == ButtonFillTypes.None)
                        FillBrush = new HCBrush(HCColors.Transparent);
                    else if ((NewButton.FillType == ButtonFillTypes.Texture) || (NewButton.FillType == ButtonFillTypes.TextureGlass) || (NewButton.FillType == ButtonFillTypes.TextureBevel) || (NewButton.FillType == ButtonFillTypes.TextureSmooth))
                    {
                        FillBrush = new HCBrush(HCColors.Transparent);
                        if ((!String.IsNullOrEmpty(NewButton.PressImage)) && (Lib[NewButton.PressImage] is BitmapItem))
                        {
                            HCImage BackImage = (HCImage)(Lib[NewButton.PressImage].Value);
                            if (BackImage != null)
                            {
                                FillBrush = new HCBrush(BackImage);
                                FillBrush.Scale = new HCSizeD((float)ZoomX, (float)ZoomY);
                            }
                        }
                    }
                    else if (NewButton.FillType == ButtonFillTypes.Glass)
                        FillBrush = new HCBrush(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), Art.Adjust(NewButton.PressColor, -35), Art.Adjust(NewButton.PressColor, 35), 90);
                    else if (NewButton.FillType == ButtonFillTypes.RadialGradient)
                        FillBrush = Art.CreateRadialGradient(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.PressColor, NewButton.PressGradientColor, NewButton.GradientCenterX.Value, NewButton.GradientCenterY.Value);
                    else
                        FillBrush = new HCBrush(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.PressColor, NewButton.PressGradientColor, (int)NewButton.GradientAngle + 90);

                    Canvas.FillPath(FillBrush, ButtonPath);
                    FillBrush.Dispose();

                    if (NewButton.FillType == ButtonFillTypes.Bevel)
                    {
                        int Width = (int)Math.Min(FaceBox.Width * ((int)NewButton.BevelWidth / 100.0f), FaceBox.Height * ((int)NewButton.BevelWidth / 100.0f));
                        HCRectangle FaceBox2 = new HCRectangle(FaceBox.Left + Width, FaceBox.Top + Width, FaceBox.Width - Width - Width, FaceBox.Height - Width - Width);
                        FillBrush = new HCBrush(Art.MixColors(NewButton.PressColor, NewButton.PressGradientColor));

                        HCPath ButtonPath2 = NewButton.GetHCPath(FaceBox2);
                        Canvas.FillPath(FillBrush, ButtonPath2);
                        FillBrush.Dispose();
                    }
                    else if ((NewButton.FillType == ButtonFillTypes.Glass) || (NewButton.FillType == ButtonFillTypes.TextureGlass))
                        FillGlassButton(Canvas, NewButton, FaceBox);
                    else if (NewButton.FillType == ButtonFillTypes.TextureBevel)
                    {
                        FillBevelButton(Canvas, NewButton, FaceBox);
                    }
                    else if ((NewButton.FillType == ButtonFillTypes.TextureSmooth) || (NewButton.FillType == ButtonFillTypes.Smooth))
                        FillSmoothButton(Canvas, NewButton, FaceBox);
                }

                // The pressed border uses BorderPressColor along the unchanged face path.
                DrawPathBorder(Canvas, ButtonPath, NewButton.BorderType, NewButton.BorderPressColor, BWidth);

                // Pressed is true, so a toggle button shows PressContent and the press icon.
                DrawText(Canvas, Lib, NewButton, FaceBox, NewButton.FontPressColor, ZoomX, ZoomY, true, NewShrink);

                // The indent goes on last so it shades over the face, border and text alike.
                FillButtonCutout(Canvas, NewButton, FaceBox, ZoomX, ZoomY, BWidth);
                Canvas.Dispose();
            }
            return Temp;
        }

        /// <summary>
        /// Paints an inner shadow along the face edges for pressed buttons that have Shadows and
        /// IndentOnPress set. Image buttons are excluded. The face outline, grown by the border
        /// width, is filled with ShadowBrush while a copy shifted by the shadow offset is clipped
        /// out, so only a strip along the leading edges stays shaded.
        /// </summary>
        private static void FillButtonCutout(HCGraphics Canvas, Button NewButton, HCRectangle FaceBox, double ZoomX, double ZoomY, double BWidth)
        {
            if (NewButton.Shadows && NewButton.IndentOnPress && NewButton.FillType != ButtonFillTypes.Image)
            {
                Canvas.SaveState();
                // For face (0,0,100,40), shadow 4 by 4 at zoom 1 and BWidth 2, the excluded shape
                // is (3,3,102,42) and the filled one is (-1,-1,102,42). The shade therefore shows
                // on the top and left between -1 and 3.
                HCPath BPath = NewButton.GetHCPath(new HCRectangle(FaceBox.X + (int)(NewButton.ShadowWidth * ZoomX) - (int)(BWidth / 2), FaceBox.Y + (int)(NewButton.ShadowHeight * ZoomY) - (int)(BWidth / 2), FaceBox.Width + (int)BWidth, FaceBox.Height + (int)BWidth));
                // Exclude removes the shifted outline from the clip. Without it, the whole face
                // would be covered by the shadow brush.
                Canvas.ClipPath(BPath, GraphicsClipTypes.Exclude);
                HCPath ButtonPath = NewButton.GetHCPath(new HCRectangle(FaceBox.X - (int)(BWidth / 2), FaceBox.Y - (int)(BWidth / 2), FaceBox.Width + (int)BWidth, FaceBox.Height + (int)BWidth));

                Canvas.FillPath(ShadowBrush, ButtonPath);
                Canvas.RestoreState();
            }


        }
        /// <summary>
        /// Draws the drop shadow: the face outline moved by the shadow offset, with everything
        /// under the face itself clipped out. The caller must pass the face already shrunk by
        /// GetButtonFaceRect so the offset copy fits on the canvas.
        /// </summary>
        private static void FillButtonShadow(HCGraphics Canvas, Button NewButton, HCRectangle FaceBox, double ZoomX, double ZoomY, double BWidth)
        {
            if (NewButton.Shadows && NewButton.FillType != ButtonFillTypes.Image)
            {
                // For face (0,0,96,36) with shadow 4 by 4 at zoom 1, the shadow sits at
                // (4,4,96,36).
                HCRectangle Box = new HCRectangle(FaceBox.Left + (int)(NewButton.ShadowWidth * ZoomX), FaceBox.Top + (int)(NewButton.ShadowHeight * ZoomY), FaceBox.Width, FaceBox.Height);

                // With a border, the shadow grows by the border width and shifts back by half of
                // it, matching the stroke's outer edge. With BWidth 2, the example above becomes
                // (3,3,98,38).
                if (NewButton.BorderType != BorderTypes.None)
                {
                    Box.X -= (int)(BWidth / 2);
                    Box.Y -= (int)(BWidth / 2);
                    Box.Width += (int)BWidth;
                    Box.Height += (int)BWidth;
                }


                // The clip is saved and restored so that the Exclude clip does not carry over into
                // the face fill that follows.
                Canvas.SaveState();
                HCPath SPath = NewButton.GetHCPath(FaceBox);
                // Excluding the face outline keeps the shadow out from under semi-transparent or
                // None fills.
                Canvas.ClipPath(SPath, GraphicsClipTypes.Exclude);

                HCPath ButtonPath = NewButton.GetHCPath(Box);
                Canvas.FillPath(ShadowBrush, ButtonPath);
                Canvas.RestoreState();
            }

        }

        /// <summary>
        /// Returns the face rectangle after reserving room for the drop shadow. Shadows count only
        /// when enabled and the fill is not Image. The face shrinks by the absolute offset on each
        /// axis and moves right or down only when that offset is negative, so the shadow always
        /// fits on the side it points to.
        /// </summary>
        private static HCRectangle GetButtonFaceRect(Button NewButton, HCRectangle Box, double ZoomX, double ZoomY)
        {
            HCRectangle Size = new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height);

            if (NewButton.Shadows && NewButton.FillType != ButtonFillTypes.Image)
            {

                // For Box (2,2,115,35), ShadowWidth 4, ShadowHeight -3 and zoom 1: X stays 2, Y
                // becomes 5, Width becomes 111 and Height becomes 32. The face sits low, leaving 3
                // pixels above it for the upward shadow.
                Size.X += (int)Math.Max(0, -(NewButton.ShadowWidth) * ZoomX);
                Size.Y += (int)Math.Max(0, -(NewButton.ShadowHeight) * ZoomY);
                Size.Width -= (int)Math.Abs(NewButton.ShadowWidth * ZoomX);
                Size.Height -= (int)Math.Abs(NewButton.ShadowHeight * ZoomY);
            }

            return Size;
        }


        /// <summary>
        /// Renders every state a button needs and returns them in order: normal, pressed, then
        /// hover only when UseMouseOver is set. With Embed, the list holds base64 strings;
        /// otherwise files named Button_, ButtonPress_ and ButtonOver_ plus the PNG name are
        /// written and the list stays empty.
        /// </summary>
        public static List<String> Button(ISceneHolder MyMovie, Button NewButton, String ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, double AveRatio, String ImageFolder, WebAppExport App)
        {
            HCImage Temp;

            List<String> Output = new List<String>();
            bool Embed = NewButton.Embed;

            // The size is capped to the movie in the same two passes as Text, so buttons and text
            // share the same sizing.
            HCSize NewSize = new HCSize((int)Math.Ceiling(100 * MaxZoomX), (int)Math.Ceiling(100 * MaxZoomY));
            float Factor = 1;

            if (NewSize.Width > MyMovie.Width)
            {
                Factor = (float)MyMovie.Width / NewSize.Width;
                NewSize.Width = (int)(Factor * NewSize.Width);
                NewSize.Height = (int)(Factor * NewSize.Height);
            }
            if (NewSize.Height > MyMovie.Height)
            {
                Factor = (float)MyMovie.Height / NewSize.Height;
                NewSize.Width = (int)(Factor * NewSize.Width);
                NewSize.Height = (int)(Factor * NewSize.Height);
            }
            
            // With MaxZoom 0, one 1×1 image stands in for every state, and it is encoded or saved
            // once per state in the same order as the full render.
            if (MaxZoom == 0)
            {
                Temp = new HCImage(1, 1);
                if (Embed)
                {
                    Output.Add(Temp.SavePNGToBase64(32));
                    Output.Add(Temp.SavePNGToBase64(32));
                    if (NewButton.UseMouseOver)
                        Output.Add(Temp.SavePNGToBase64(32));
                }
                else
                {
                    Temp.Save(ImageFolder + "Button_" + GetPngFilename(ItemName), HCImageFormats.Png);
                    Temp.Save(ImageFolder + "ButtonPress_" + GetPngFilename(ItemName), HCImageFormats.Png);
                    if (NewButton.UseMouseOver)
                        Temp.Save(ImageFolder + "ButtonOver_" + GetPngFilename(ItemName), HCImageFormats.Png);
                }
                Temp.Dispose();
            }
            else
            {
                // Zoom is passed as 1.0 because NewSize is already in pixels; shadow offsets and
                // border widths are therefore used at their stored values.
                Temp = ButtonImage(MyMovie.Library, NewButton, NewSize, 1.0, 1.0, false);
                if (Embed)
                {
                    Output.Add(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveHCImage(Temp, ImageFolder + "Button_" + GetPngFilename(ItemName));
                }
                Temp.Dispose();

                // The pressed image is produced for every button regardless of Toggle or
                // IndentOnPress, so there are always at least two entries.
                Temp = ButtonPressImage(MyMovie.Library, NewButton, NewSize, 1.0, 1.0, false);
                if (Embed)
                {
                    Output.Add(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveHCImage(Temp, ImageFolder + "ButtonPress_" + GetPngFilename(ItemName));
                }
                Temp.Dispose();

                // The hover image is optional and is added last, so consumers find it at index 2
                // only when hover is enabled.
                if (NewButton.UseMouseOver)
                {
                    Temp = ButtonOverImage(MyMovie.Library, NewButton, NewSize, 1.0, 1.0, false);
                    if (Embed)
                    {
                        Output.Add(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveHCImage(Temp, ImageFolder + "ButtonOver_" + GetPngFilename(ItemName));
                    }
                    Temp.Dispose();
                }
            }

            // In file mode, the list is empty and only the files carry the images.
            return Output;
        }

        /// <summary>
        /// Draws the button caption and its icon inside the face. Space for the icon is carved from
        /// the face on the IconAlign side, then the text is drawn with the chosen effect. The icon
        /// is placed next to the measured text bounds, or in the middle third of the face when
        /// there is no text.
        /// </summary>
        private static void DrawText(HCGraphics Canvas, Library Lib, Button NewButton, HCRectangle FaceBox, HCColor FontColor, double MaxZoomX, double MaxZoomY, bool Pressed, bool NewShrink)
        {
            String HText = NewButton.Content;

            String HIconImage = NewButton.IconImage;
            Symbols HIconSymbol = NewButton.IconSymbol;

            // Only toggle buttons switch content: the pressed render shows PressContent,
            // PressIconImage and PressIconSymbol.
            if (NewButton.Toggle)
            {
                if (Pressed)
                {
                    HText = NewButton.PressContent;

                    HIconImage = NewButton.PressIconImage;
                    HIconSymbol = NewButton.PressIconSymbol;
                }
            }

            int IconSize = 0;
            if (NewButton.IconType != IconTypes.None)
            {
                // The icon side is the smaller face side times IconSize/90. For example, a 120×40
                // face with IconSize 45 gives min(60,20) = 20 pixels.
                IconSize = (int)Math.Min(FaceBox.Width * ((int)NewButton.IconSize / 90.0f), FaceBox.Height * ((int)NewButton.IconSize / 90.0f));
            }
            // The face is shrunk only when both an icon and text exist, so a lone icon or lone
            // text keeps the whole face.
            if ((IconSize > 0) && (!String.IsNullOrEmpty(HText)))
            {
                // Each case removes one icon size from the sides the icon occupies. For example,
                // TopRight moves the text area down and narrows it from the right, and Left moves
                // it right by IconSize.
                switch (NewButton.IconAlign)
                {
                    case IconAligns.TopRight:
                        FaceBox = new HCRectangle(FaceBox.Left, FaceBox.Top + IconSize, FaceBox.Width - IconSize, FaceBox.Height - IconSize);
                        break;
                    case IconAligns.BottomRight:
                        FaceBox = new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width - IconSize, FaceBox.Height - IconSize);
                        break;
                    case IconAligns.TopLeft:
                        FaceBox = new HCRectangle(FaceBox.Left + IconSize, FaceBox.Top + IconSize, FaceBox.Width - IconSize, FaceBox.Height - IconSize);
                        break;
                    case IconAligns.BottomLeft:
                        FaceBox = new HCRectangle(FaceBox.Left + IconSize, FaceBox.Top, FaceBox.Width - IconSize, FaceBox.Height - IconSize);
                        break;
                    case IconAligns.Left:
                        FaceBox = new HCRectangle(FaceBox.Left + IconSize, FaceBox.Top, FaceBox.Width - IconSize, FaceBox.Height);
                        break;
                    case IconAligns.Right:
                        FaceBox = new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width - IconSize, FaceBox.Height);
                        break;
                    case IconAligns.Top:
                        FaceBox = new HCRectangle(FaceBox.Left, FaceBox.Top + IconSize, FaceBox.Width, FaceBox.Height - IconSize);
                        break;
                    case IconAligns.Bottom:
                        FaceBox = new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width, FaceBox.Height - IconSize);
                        break;
                }
            }

            // Size defaults to the middle third of the face. For (0,0,90,60), that is
            // (30,20,30,20). When text is drawn, the out parameter replaces it with the measured
            // text bounds, which the icon placement then uses.
            HCRectangle Size = new HCRectangle(FaceBox.Left + FaceBox.Width / 3, FaceBox.Top + FaceBox.Height / 3, FaceBox.Width / 3, FaceBox.Height / 3);
            if ((!String.IsNullOrEmpty(HText)) && (FaceBox.Width > 0) && (FaceBox.Height > 0))
            {
                HCRectangle Rect;
                // The shadow is drawn at half the shadow offset before the caption so the caption
                // covers it. The last argument turns text into an image for every fill type except
                // HTML.
                if (NewButton.TextEffect == TextEffects.Shadow)
                {
                    Rect = new HCRectangle(FaceBox.Left + (int)(NewButton.ShadowWidth * MaxZoomX * 0.5f), FaceBox.Top + (int)(NewButton.ShadowHeight * MaxZoomY * 0.5f), FaceBox.Width, FaceBox.Height);
                    NewButton.Font.HCPath(Canvas, HText, ShadowBrush, Rect, 1, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out Size);
                }
                HCBrush FillBrush = new HCBrush(FontColor);
                
                // Same saved-clip cutout as TextImage: the face is clipped to the glyphs and
                // filled with the font colour only if any glyph was laid out.
                if (NewButton.TextEffect == TextEffects.Cutout)
                {
                    Canvas.SaveState();

                    Canvas.ClipRectangle(FaceBox, GraphicsClipTypes.Intersect);
                    NewButton.Font.ClipPath(Canvas, HText, FaceBox, GraphicsClipTypes.Intersect, 1, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out Size);
                    if (Size.Width > 0)
                    {
                        Canvas.FillClip(FillBrush);
                    }

                    Canvas.RestoreState();
                }
                else
                {
                    NewButton.Font.HCPath(Canvas, HText, FillBrush, FaceBox, 1, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out Size);
                }

                // The second cutout pass tints the glyphs with the shadow brush, then narrows the
                // clip to the glyphs shifted by half the offset and refills that overlap with the
                // font colour.
                if (NewButton.TextEffect == TextEffects.Cutout)
                {
                    Canvas.SaveState();

                    Canvas.ClipRectangle(FaceBox, GraphicsClipTypes.Intersect);
                    NewButton.Font.ClipPath(Canvas, HText, FaceBox, GraphicsClipTypes.Intersect, 1, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out Size);
                    if (Size.Width > 0)
                    {
                        Canvas.FillClip(ShadowBrush);
                    }
                    HCRectangle Box2 = new HCRectangle(FaceBox.Left + (int)(NewButton.ShadowWidth * MaxZoomX * 0.5f), FaceBox.Top + (int)(NewButton.ShadowHeight * MaxZoomY * 0.5f), FaceBox.Width, FaceBox.Height);
                    HCRectangle Size2;
                    NewButton.Font.ClipPath(Canvas, HText, Box2, GraphicsClipTypes.Intersect, 1, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out Size2);
                    if (Size.Width > 0)
                    {
                        Canvas.FillClip(FillBrush);
                    }

                    Canvas.RestoreState();
                }

                FillBrush.Dispose();
            }

			// The icon needs both a type and a positive size. A face smaller than 90/IconSize
			// pixels on its short side truncates IconSize to 0 and hides the icon.
			if((NewButton.IconType != IconTypes.None) && (IconSize > 0))
			{
				// The icon is centred on Size by default. The switch below instead places it just
				// outside Size with a gap of 10% of IconSize. For Left with Size (30,20,30,20) and
				// IconSize 20, it lands at (8,20,20,20).
				HCRectangle Size2 = new HCRectangle(Size.Left + (Size.Width - IconSize) / 2, Size.Top + (Size.Height - IconSize) / 2, IconSize, IconSize);
					
				switch(NewButton.IconAlign)
				{
				case IconAligns.TopRight:
					Size2 = new HCRectangle(Size.Right + (int)(IconSize * 0.1), Size.Top - (int)(IconSize * 1.1), IconSize, IconSize);
					break;
				case IconAligns.BottomRight:
					Size2 = new HCRectangle(Size.Right + (int)(IconSize * 0.1), Size.Bottom + (int)(IconSize * 0.1), IconSize, IconSize);
					break;
				case IconAligns.TopLeft:
					Size2 = new HCRectangle(Size.Left - (int)(IconSize * 1.1), Size.Top - (int)(IconSize * 1.1), IconSize, IconSize);
					break;
				case IconAligns.BottomLeft:
					Size2 = new HCRectangle(Size.Left - (int)(IconSize * 1.1), Size.Bottom + (int)(IconSize * 0.1), IconSize, IconSize);
					break;
				case IconAligns.Left:
					Size2 = new HCRectangle(Size.Left - (int)(IconSize * 1.1), Size.Top + (Size.Height - IconSize) / 2, IconSize, IconSize);
					break;
				case IconAligns.Right:
					Size2 = new HCRectangle(Size.Right + (int)(IconSize * 0.1), Size.Top + (Size.Height - IconSize) / 2, IconSize, IconSize);
					break;
				case IconAligns.Top:
					Size2 = new HCRectangle(Size.Left + (Size.Width - IconSize) / 2, Size.Top - (int)(IconSize * 1.1), IconSize, IconSize);
					break;
				case IconAligns.Bottom:
					Size2 = new HCRectangle(Size.Left + (Size.Width - IconSize) / 2, Size.Bottom + (int)(IconSize * 0.1), IconSize, IconSize);
					break;
				}
					
					
				// Image icons are drawn centred in their square. The library value must be an
				// HCImage for the cast, and a missing key or null value draws nothing.
				if(NewButton.IconType == IconTypes.Image)
				{
					if((!String.IsNullOrEmpty(HIconImage)) && (Lib.Contains(HIconImage)))
					{
						HCImage Image = (HCImage)Lib[HIconImage].Value;
						if (Image != null)
						{
							Art.DrawImageInCentre(Canvas, Image, Size2);
						}
					}
				}
				else if(NewButton.IconType == IconTypes.Symbol)
				{
					// Symbols.None draws nothing, even when IconType is Symbol.
					if (HIconSymbol != Symbols.None)
					{
                        HCPath SymbolPath;
                        // For the shadow effect, the symbol shadow uses the same half offset as
                        // the caption shadow.
                        if (NewButton.TextEffect == TextEffects.Shadow)
                        {
                            SymbolPath = ArtSymbols.Get(HIconSymbol, new HCRectangleD(Size2.Left + (int)(NewButton.ShadowWidth * MaxZoomX * 0.5f), Size2.Top + (int)(NewButton.ShadowHeight * MaxZoomY * 0.5f), Size2.Width, Size2.Height));
                            Canvas.FillPath(ShadowBrush, SymbolPath);
                        }

                        SymbolPath = ArtSymbols.Get(HIconSymbol, new HCRectangleD(Size2.Left, Size2.Top, Size2.Width, Size2.Height));
						HCBrush FillBrush = new HCBrush(FontColor);
						Canvas.FillPath(FillBrush, SymbolPath);

                        // The symbol is painted over with the shadow brush; then its half-offset
                        // copy is clipped out and the font colour is refilled. Only the part of
                        // the symbol outside the shifted copy regains the font colour.
                        if (NewButton.TextEffect == TextEffects.Cutout)
                        {
                            Canvas.SaveState();
                            HCRectangleD SymbolBox2 = new HCRectangleD(Size2.Left + (int)(NewButton.ShadowWidth * MaxZoomX * 0.5f), Size2.Top + (int)(NewButton.ShadowHeight * MaxZoomY * 0.5f), Size2.Width, Size2.Height);
                            Canvas.FillPath(ShadowBrush, SymbolPath);
                            HCPath SymbolPath2 = ArtSymbols.Get(HIconSymbol, SymbolBox2);
                            Canvas.ClipPath(SymbolPath2, GraphicsClipTypes.Exclude);
                            Canvas.FillPath(FillBrush, SymbolPath);
                            Canvas.RestoreState();
                        }

						
						FillBrush.Dispose();
					}
				}
				
			}

        }


        #region Brushes

        /// <summary>
        /// Adds the shaded edge for TextureBevel buttons. A white-to-black gradient is painted over
        /// the whole face but clipped to the inner bevel shape, so only that inner area picks up
        /// the light-to-dark shading over the texture.
        /// </summary>
        private static void FillBevelButton(HCGraphics Canvas, Button NewButton, HCRectangle FaceBox)
        {
            HCPath ButtonPath = NewButton.GetHCPath(FaceBox);

            Canvas.SaveState();

            //Rectangle is transformed to fill the clip rectangle, but excluding the specified width of edge using bounds of path.
            int Width = (int)Math.Min(FaceBox.Width * ((int)NewButton.BevelWidth / 100.0f), FaceBox.Height * ((int)NewButton.BevelWidth / 100.0f));
            HCRectangle FaceBox2 = new HCRectangle(FaceBox.Left + Width, FaceBox.Top + Width, FaceBox.Width - Width - Width, FaceBox.Height - Width - Width);
			
			HCPath ButtonPath2 = NewButton.GetHCPath(FaceBox2);			
            // Intersect confines the gradient to the inner bevel outline. The state is restored
            // below so later drawing is unclipped.
            Canvas.ClipPath(ButtonPath2, GraphicsClipTypes.Intersect);
			
			// The two-colour gradient only sets the direction, GradientAngle + 90. The blend
			// assigned next replaces its colours with three stops at 0, 0.5 and 1.
			HCBrush LightBrush = new HCBrush(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), HCColors.White, HCColors.Black, 90 + (int)NewButton.GradientAngle);
			HCLinearBlend LightBrushBlend = new HCLinearBlend(
				new HCColor[] { new HCColor(150, HCColors.White),  HCColors.Transparent, new HCColor(150, HCColors.Black)},
				new double[] { 0, 0.5,  1 });
			LightBrush.LinearBlend = LightBrushBlend;

            Canvas.FillPath(LightBrush, ButtonPath);
            LightBrush.Dispose();
            Canvas.RestoreState();
        }

        /// <summary>
        /// Adds the Smooth shading: a light-to-dark linear overlay followed by a radial darkening
        /// across the face bounds. Its blend stops use the value 100, below the 150 used by
        /// FillBevelButton.
        /// </summary>
        private static void FillSmoothButton(HCGraphics Canvas, Button NewButton, HCRectangle FaceBox)
        {
            HCPath ButtonPath = NewButton.GetHCPath(FaceBox);

            HCBrush LightBrush = new HCBrush(new HCRectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), HCColors.White, HCColors.Black, 90 + (int)NewButton.GradientAngle);
			HCLinearBlend LightBrushBlend = new HCLinearBlend(
				new HCColor[] { new HCColor(100, HCColors.White),  HCColors.Transparent, new HCColor(100, HCColors.Black)},
				new double[] { 0, 0.5,  1 });
			LightBrush.LinearBlend = LightBrushBlend;

            Canvas.FillPath(LightBrush, ButtonPath);
            LightBrush.Dispose();

            // This local brush hides the static ShadowBrush within the method; it is built over
            // the path bounds from transparent to a black colour with the value 75.
            HCBrush ShadowBrush = new HCBrush(ButtonPath.GetBounds(), HCColors.Transparent, new HCColor(75, 0, 0, 0));
			HCBrush ShadowBrushCopy = ShadowBrush;
			
			// The radial blend sets its factor to 0 at position 0, 1 at 0.15, and 1 at position 1.
			ShadowBrushCopy.RadialBlend = new HCNonLinearBlend(new double[]{0, 0.15f, 1}, new double[]{0,1, 1});
			
            Canvas.FillPath(ShadowBrush, ButtonPath);
            ShadowBrush.Dispose();
        }

        /// <summary>
        /// Adds the Glass look: the same radial darkening as FillSmoothButton, then a white
        /// highlight fading to transparent over roughly the upper half of the face. The highlight
        /// box is shaped per ButtonShapes value.
        /// </summary>
        private static void FillGlassButton(HCGraphics Canvas, Button NewButton, HCRectangle FaceBox)
        {
            HCPath ButtonPath = NewButton.GetHCPath(FaceBox);

            HCBrush ShadowBrush = new HCBrush(ButtonPath.GetBounds(), HCColors.Transparent, new HCColor(75, 0, 0, 0));
			HCBrush ShadowBrushCopy = ShadowBrush;
			
			ShadowBrushCopy.RadialBlend = new HCNonLinearBlend(new double[]{0, 0.15f, 1}, new double[]{0,1, 1});
			
            Canvas.FillPath(ShadowBrush, ButtonPath);
            ShadowBrush.Dispose();

            HCRectangle HighlightBox = new HCRectangle();

            // All insets are 10% of face dimensions. Box and RoundBox use the smaller side; the
            // other shapes use width and height separately.
            int ShadowWidth2 = (int)Math.Min(FaceBox.Width * 0.1, FaceBox.Height * 0.1);
            int ShadowHeight2 = (int)(FaceBox.Width * 0.1);
            int ShadowHeight = (int)(FaceBox.Height * 0.1);

            // For a 100×40 box face, the inset is 4, giving a highlight of (4,4,92,12), since 40/2
            // - 8 = 12.
            if ((NewButton.Shape == ButtonShapes.Box) || (NewButton.Shape == ButtonShapes.RoundBox))
            {
                HighlightBox = new HCRectangle(FaceBox.Left + ShadowWidth2, FaceBox.Top + ShadowWidth2, FaceBox.Width - ShadowWidth2 - ShadowWidth2, FaceBox.Height / 2 - ShadowWidth2 - ShadowWidth2);
            }
            else if (NewButton.Shape == ButtonShapes.Circle)
            {
                // For a 100×100 circle, the highlight is (20,10,60,30), kept well inside the
                // curve.
                HighlightBox = new HCRectangle(FaceBox.Left + ShadowHeight2 * 2, FaceBox.Top + ShadowHeight, FaceBox.Width - ShadowHeight2 * 4, FaceBox.Height / 2 - ShadowHeight * 2);
            }
            else if (NewButton.Shape == ButtonShapes.Star)
            {
                HighlightBox = new HCRectangle(FaceBox.Left + (int)(ShadowHeight2 * 2.5), FaceBox.Top + ShadowHeight * 2, FaceBox.Width - ShadowHeight2 * 5, FaceBox.Height / 2);
            }
            else if (NewButton.Shape == ButtonShapes.RegularShape)
            {
                HighlightBox = new HCRectangle(FaceBox.Left + (int)(ShadowHeight2 * 2.5), FaceBox.Top + ShadowHeight, FaceBox.Width - ShadowHeight2 * 5, FaceBox.Height / 2);
            }
            else
            {
                HighlightBox = new HCRectangle(FaceBox.Left + (int)(ShadowHeight2 * 3.5), FaceBox.Top + ShadowHeight, FaceBox.Width - ShadowHeight2 * 7, FaceBox.Height / 2 - ShadowHeight * 2);
            }
			
            // Zero-sized highlights pass this test, but negative ones, which come from very small
            // faces, skip the highlight entirely.
            if ((HighlightBox.Width > -1) && (HighlightBox.Height > -1))
            {
                HCPath HighlightPath = NewButton.GetHCPath(HighlightBox);

                // The highlight brush runs at 90 from white with the value 200 to transparent,
                // over the highlight box plus one pixel.
                HCBrush HighlightBrush = new HCBrush(new HCRectangle(HighlightBox.Left, HighlightBox.Top, HighlightBox.Width + 1, HighlightBox.Height + 1), new HCColor(200, 255, 255, 255), HCColors.Transparent, 90);
                Canvas.FillPath(HighlightBrush, HighlightPath);
                HighlightBrush.Dispose();
            }
        }



        #endregion

        #region "Draw path"

        /// <summary>
        /// Strokes a path with the border colour at width BWidth when the border type is not None.
        /// Round joins keep corners from spiking on thick borders. The border type value is
        /// assigned directly as the dash style, and the pen is disposed after use.
        /// </summary>
        private static void DrawPathBorder(HCGraphics Canvas, HCPath Path, BorderTypes BorderType, HCColor BorderColor, double BWidth)
        {
            if (BorderType != BorderTypes.None)
            {
                HCPen BorderPen = new HCPen(BorderColor, (float)BWidth);
                BorderPen.LineJoin = LineJoin.Round;
                BorderPen.MiterLimit = 1;
				BorderPen.DashStyle = BorderType;
                Canvas.DrawPath(BorderPen, Path);
                BorderPen.Dispose();
            }
        }

        /// <summary>
        /// Renders a vector drawing to "&lt;Type&gt;_&lt;name&gt;.png" using the same sizing and
        /// 1×1 placeholder rule as Shape. The bitmap itself comes from the Drawing overload that
        /// takes the library.
        /// </summary>
        public static void Drawing(ISceneHolder MyMovie, Drawing Item, String ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, double AveRatio, String ImageFolder)
        {
            HCImage Temp;

            // As in Shape, the height check overwrites the width factor when both axes exceed the
            // movie.
            double Factor = 1;
            if ((MaxZoomX * 100) > MyMovie.Width)
                Factor = MyMovie.Width / (MaxZoomX * 100);

            if ((MaxZoomY * 100) > MyMovie.Height)
                Factor = MyMovie.Height / (MaxZoomY * 100);


            HCSize NewSize = new HCSize((int)Math.Ceiling(Factor * 100 * MaxZoomX), (int)Math.Ceiling(Factor * 100 * MaxZoomY));

            if ((NewSize.Width < 1) || (NewSize.Height < 1))
            {
                Temp = new HCImage(1, 1);
                Temp.Save(ImageFolder + Item.Type.ToString() + "_" + GetPngFilename(ItemName), HCImageFormats.Png);
                Temp.Dispose();
            }
            else
            {
                // Drawing adds one pixel to each side of NewSize, so the saved file is one pixel
                // wider and taller than the computed size.
                Temp = Drawing(MyMovie.Library, Item, NewSize);
                ImageCompress.SaveHCImage(Temp, ImageFolder + Item.Type.ToString() + "_" + GetPngFilename(ItemName));
                Temp.Dispose();
            }
        }

        /// <summary>
        /// Maps every layer of the drawing into a bitmap of NewSize plus one pixel and returns it
        /// for the caller to dispose. Layers are drawn in order, each with its own path, fill and
        /// border, so later layers paint over earlier ones.
        /// </summary>
        public static HCImage Drawing(Library Lib, Drawing Item, HCSize NewSize)
        {
            if (NewSize.Width < 0)
                NewSize.Width = -NewSize.Width;
            if (NewSize.Height < 0)
                NewSize.Height = -NewSize.Height;
            // The extra pixel on each side gives room for strokes that reach the far edge.
            HCImage Temp = new HCImage(NewSize.Width + 1, NewSize.Height + 1);

            HCGraphics Draw1 = HCGraphics.FromImage(Temp);
            Draw1.Smooth();

            VectorDrawing.DrawingLayer Section;
            VectorDrawing.IDrawingShape Shape;
            VectorDrawing.DrawingLine Line;
            HCPointD A;
            HCPointD B;

            HCPen Pen1;

            // Shp is the drawing's own bounding box; every point is moved by its Left and Top
            // before scaling, so the drawing's top-left lands at the border margin.
            HCRectangle Shp = Item.DrawingData.GetBounds();
            // MxAmntX is the uniform scale used only for pen widths. For a 200×100 target and
            // 50×25 bounds, it is min(4,4) = 4.
            double MxAmntX = Math.Min(((double)NewSize.Width / (double)Shp.Width), ((double)NewSize.Height / (double)Shp.Height));

            // Half the widest border, truncated, is kept as a margin on every side: 6 gives 3, 5
            // gives 2.
            int WidthBy2 = Item.GetMaxBorderWidth() / 2;


            // Points are scaled separately per axis into the area left after the margins. With
            // 200×100, margin 3 and bounds (10,20,50,25), ScaleWidth is 194/50 = 3.88, and point
            // (35,20) maps to (100,3).
            double ScaleWidth = (NewSize.Width - WidthBy2 - WidthBy2) / (double)Shp.Width;
            double ScaleHeight = (NewSize.Height - WidthBy2 - WidthBy2) / (double)Shp.Height;

            HCPath Path = null;
            for (int Cou = 0; Cou < Item.DrawingData.Count; Cou++)
            {
                Section = Item.DrawingData[Cou];

                // Each layer gets a fresh path, so its fill and border never include another
                // layer's outline.
                Path = new HCPath();




                for (int Count = 0; Count < Section.Count; Count++)
                {
                    Shape = Section[Count];
                    // In open layers, each shape after the first starts a new figure, so its lines
                    // do not join onto the previous shape's end.
                    if (!Section.IsClosed && Count > 0)
                        Path.StartFigure();

                    for (int Count2 = 0; Count2 < Shape.Count; Count2++)
                    {
                        Line = Shape[Count2];
                        // Adjust 0 marks a straight segment. Any other value is drawn as an arc
                        // from the segment's own arc bounds and angles.
                        if (Line.Adjust == 0)
                        {

                            A = new HCPointD(WidthBy2 + (float)(ScaleWidth * (Line.A.X - Shp.Left)), WidthBy2 + (float)(ScaleHeight * (Line.A.Y - Shp.Top)));
                            B = new HCPointD(WidthBy2 + (float)(ScaleWidth * (Line.B.X - Shp.Left)), WidthBy2 + (float)(ScaleHeight * (Line.B.Y - Shp.Top)));
                            Path.AddLine(A.X, A.Y, B.X, B.Y);
                        }
                        else
                        {
                            // Arcs whose bounds are zero in both directions, or that collapse to
                            // zero on either axis after scaling, are dropped rather than added.
                            HCRectangleD Sect = Line.GetArcBounds();
                            if ((Sect.Width > 0) || (Sect.Height > 0))
                            {

                                HCRectangleD Sect2 = new HCRectangleD(WidthBy2 + (float)(ScaleWidth * (Sect.X - Shp.Left)), WidthBy2 + (float)(ScaleHeight * (Sect.Y - Shp.Top)), (float)(ScaleWidth * Sect.Width), (float)(ScaleHeight * Sect.Height));
                                if ((Sect2.Width > 0) && (Sect2.Height > 0))
                                    Path.AddArc(Sect2, Line.GetStartAngle(), Line.GetSweepAngle());
                            }
                        }
                    }
                    // Closed layers close every shape's figure, which is what lets the fill below
                    // cover them.
                    if (Section.IsClosed)
                    {
                        Path.CloseFigure();
                    }
                }

                // Only closed layers are filled. Gradient fills span this layer's path bounds,
                // truncated to whole pixels, rather than the whole canvas.
                if ((Section.IsClosed) && (Section.FillType != FillTypes.None))
                {
                    HCBrush Brush = null;
                    if (Section.FillType == FillTypes.Solid)
                        Brush = new HCBrush(Section.Color);
                    else if (Section.FillType == FillTypes.RadialGradient)
                    {
                        HCRectangleD PathBox = Path.GetBounds();
                        Brush = Art.CreateRadialGradient(new HCRectangle((int)PathBox.Left, (int)PathBox.Top, (int)PathBox.Width, (int)PathBox.Height), Section.Color, Section.GradientColor, Section.GradientCenterX.Value, Section.GradientCenterY.Value);
                    }
                    else
                    {
                        HCRectangleD PathBox = Path.GetBounds();
                        Brush = new HCBrush(new HCRectangle((int)PathBox.Left, (int)PathBox.Top, (int)PathBox.Width, (int)PathBox.Height), Section.Color, Section.GradientColor, 90 + (float)Section.GradientAngle);
                    }

                    if (Brush != null)
                    {
                        Draw1.FillPath(Brush, Path);
                        Brush.Dispose();
                    }
                }
                if ((Section.BorderType != BorderTypes.None) && (Section.BorderWidth > 0))
                {
                    // Border widths scale by the uniform MxAmntX, so a width of 1.5 in a drawing
                    // shown at 4× strokes at 6 pixels regardless of axis stretch.
                    Pen1 = new HCPen(Section.BorderColor, (float)(MxAmntX * Section.BorderWidth));
                    Pen1.LineJoin = LineJoin.Round;
                    Pen1.MiterLimit = 1;
                    Pen1.DashStyle = Section.BorderType;
                    Draw1.DrawPath(Pen1, Path);
                    Pen1.Dispose();
                }
            }

            Draw1.Dispose();
            return Temp;
        }

        #endregion

        #region "Input Fields"

        //Draw the checkbox
        public static void DrawCheckbox(HCGraphics Canvas, InputCheckbox Item, HCRectangle Box, double ZoomX, double ZoomY, bool Checked, bool Over, bool Focused, bool Shrink)
        {
            // Draws one checkbox state into Box on an existing canvas. Native style draws a fixed
            // 15-pixel box or radio circle. Custom style draws background, inner shadow, mark and
            // border, or a sliding pill with a knob. Focus colours take priority over hover
            // colours, and each applies only when UseFocus or UseMouseOver is set.
            if (Item.UseNativeStyle)
            {
                // The native control does not scale with zoom; it is centred in Box. For Box
                // (0,0,40,20), the square is at (12,2,15,15).
                int size = 15;
                HCRectangle Size = new HCRectangle(Box.Left + (int)((Box.Width - size) / 2), Box.Top + (int)((Box.Height - size) / 2), size, size);
                // Option items draw as radio circles. A focus or hover edge is drawn one pixel in
                // from the outer edge.
                if (Item.Option)
                {
                    Canvas.FillEllipse(ArtColors.InputBrush, Size);
                    if (Focused)
                        Canvas.DrawEllipse(ArtColors.InputFocusEdgePen, new HCRectangle(Size.Left + 1, Size.Top + 1, Size.Width - 2, Size.Height - 2));
                    else if (Over)
                        Canvas.DrawEllipse(ArtColors.InputOverEdgePen, new HCRectangle(Size.Left + 1, Size.Top + 1, Size.Width - 2, Size.Height - 2));
                    else
                        Canvas.DrawEllipse(ArtColors.InputEdgePen, Size);

                    if (Checked)
                        Canvas.FillEllipseD(ArtColors.InputTextBrush, new HCRectangleD(Size.Left + 3, Size.Top + 3, Size.Width - 6, Size.Height - 6));
                }
                else
                {
                    Canvas.FillRectangle(ArtColors.InputBrush, Size);
                    if (Focused)
                        Canvas.DrawRectangle(ArtColors.InputFocusEdgePen, new HCRectangle(Size.Left + 1, Size.Top + 1, Size.Width - 2, Size.Height - 2));
                    else if (Over)
                        Canvas.DrawRectangle(ArtColors.InputOverEdgePen, new HCRectangle(Size.Left + 1, Size.Top + 1, Size.Width - 2, Size.Height - 2));
                    else
                        Canvas.DrawRectangle(ArtColors.InputEdgePen, Size);

                    if (Checked)
                        Canvas.FillPath(ArtColors.InputTextBrush, ArtSymbols.Get(Symbols.Tick, new HCRectangleD(Size.Left + 3, Size.Top + 4, Size.Width - 6, Size.Height - 6)));
                }
                return;
            }
            else
            {
                // Custom style scales the border by ZoomY and truncates it to whole pixels.
                int BWidth = 0;
                if ((Item.BorderType != BorderTypes.None) && (Item.BorderWidth > 0))
                {
                    BWidth = (int)(Item.BorderWidth * ZoomY);
                    // Shrink snaps the width into three sizes: 1 to 3 becomes 1, 4 to 7 becomes 2,
                    // and every other value becomes 3.
                    if (Shrink)
                    {
                        if ((BWidth > 0) && (BWidth < 4))
                            BWidth = 1;
                        else if ((BWidth >= 4) && (BWidth < 8))
                            BWidth = 2;
                        else
                            BWidth = 3;
                    }
                    // The border is capped at a quarter of each side so the inner area cannot
                    // vanish. For a 40×20 box with BWidth 8, the height cap reduces it to 5.
                    if (BWidth > Box.Width * 0.25)
                        BWidth = (int)(Box.Width * 0.25);
					if (BWidth > Box.Height * 0.25)
                        BWidth = (int)(Box.Height * 0.25);
					
                }


                // The background colour follows the same focus, hover, normal precedence as every
                // other colour choice in this method.
                HCBrush BackColorBrush = null;

                if (Focused && Item.UseFocus)
                    BackColorBrush = new HCBrush(Item.BackFocusColor);
                else if (Over && Item.UseMouseOver)
                    BackColorBrush = new HCBrush(Item.BackOverColor);
                else
                    BackColorBrush = new HCBrush(Item.BackColor);



                //Slide Checkbox
                if ((Item.CheckboxType == CheckboxTypes.CircleSlide) || (Item.CheckboxType == CheckboxTypes.SquareSlide))
                {

                    // For slide types, Padding is a share of the inner side out of 200. For the
                    // non-slide types below, it is out of 100. For example, a min side of 30 less
                    // 2 × 2 border, with Padding 25, gives round(26 × 0.125) = 3.
                    int Padding = (int)Math.Round((Math.Min(Box.Width, Box.Height) - BWidth - BWidth) * (Item.Padding / 200.0));
                    
                    float MaxRatio = 2;
                    // HalfWidth is the track height. Wide boxes, with aspect above 2, use the box
                    // height and a track twice as wide; otherwise the track is the full width and
                    // half as tall. A 100×30 box gives track (20,0,60,30); a 60×40 box gives
                    // (0,5,60,30).
                    float AspectRatio = (float)Box.Width / (float)Box.Height;
                    int HalfWidth = 1;
                    if (AspectRatio > MaxRatio)
                        HalfWidth = Box.Height;
                    else
                        HalfWidth = Box.Width / 2;

                    HCRectangle OuterSize = new HCRectangle(Box.Left + (int)((Box.Width - (HalfWidth * 2)) / 2), Box.Top + (int)((Box.Height - HalfWidth) / 2), HalfWidth * 2, HalfWidth);

                    HCBrush StateBrush;

                    // When checked, the track is filled with the checked colour; when unchecked,
                    // with the background colour. Pill ends are used for CircleSlide and square
                    // corners for SquareSlide.
                    if (Checked)
                    {
                        StateBrush = null;
                        if (Focused && Item.UseFocus)
                            StateBrush = new HCBrush(Item.CheckedFocusColor);
                        else if (Over && Item.UseMouseOver)
                            StateBrush = new HCBrush(Item.CheckedOverColor);
                        else
                            StateBrush = new HCBrush(Item.CheckedColor);

                        if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                            Art.FillPill(Canvas, StateBrush, OuterSize);
                        else
                            Canvas.FillRectangle(StateBrush, OuterSize);
                        
                        StateBrush.Dispose();
                    }
                    else
                    {
                        if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                            Art.FillPill(Canvas, BackColorBrush, OuterSize);
                        else
                            Canvas.FillRectangle(BackColorBrush, OuterSize);
                    }

                    HCPath CrossCut = null;
                    // The inner shadow is skipped when shrinking, when shadows are off, or when
                    // the border leaves no inside.
                    if (!Shrink && (Box.Width - BWidth - BWidth > 0) && (Box.Height - BWidth - BWidth > 0) && Item.Shadows)
                    {
                        Canvas.SaveState();
                        CrossCut = new HCPath();
                        if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                        {
                            // Two half-circle arcs, from 90 through 270 on the left and from 270
                            // through 450 on the right, join into the pill outline that clips the
                            // inner shadow.
                            CrossCut.AddArc(OuterSize.Left, OuterSize.Top, OuterSize.Height, OuterSize.Height, 90, 180);
                            CrossCut.AddArc(OuterSize.Right - OuterSize.Height, OuterSize.Top, OuterSize.Height, OuterSize.Height, 270, 180);
                            CrossCut.CloseFigure();
                        }
                        else
                        {
                            CrossCut.AddRectangle(OuterSize);
                        }
                        Canvas.ClipPath(CrossCut, GraphicsClipTypes.Intersect);

                        if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                            Art.FillPillCutout(Canvas, ArtColors.ShadowBrush, new HCRectangle(OuterSize.Left + BWidth - 1, OuterSize.Top + BWidth - 1, OuterSize.Width - BWidth - BWidth + 2, OuterSize.Height - BWidth - BWidth + 2), (int)(Item.ShadowWidth * ZoomX), (int)(Item.ShadowHeight * ZoomY));
                        else
                            Art.FillCutout(Canvas, ArtColors.ShadowBrush, new HCRectangle(OuterSize.Left + BWidth - 1, OuterSize.Top + BWidth - 1, OuterSize.Width - BWidth - BWidth + 2, OuterSize.Height - BWidth - BWidth + 2), (int)(Item.ShadowWidth * ZoomX), (int)(Item.ShadowHeight * ZoomY));
                        Canvas.RestoreState();
                    }



                    // The knob travels inside the track inset by padding and border. Track
                    // (20,0,60,30) with Padding 3 and BWidth 2 gives (25,5,50,20).
                    HCRectangle InnerSize = new HCRectangle(OuterSize.Left + Padding + BWidth, OuterSize.Top + Padding + BWidth, OuterSize.Width - Padding - Padding - BWidth - BWidth, OuterSize.Height - Padding - Padding - BWidth - BWidth);

                    //Calculate the location of the sliding knob
                    HCBrush FaceBrush = null;
                    if (Focused && Item.UseFocus)
                        FaceBrush = new HCBrush(Item.ForeFocusColor);
                    else if (Over && Item.UseMouseOver)
                        FaceBrush = new HCBrush(Item.ForeOverColor);
                    else
                        FaceBrush = new HCBrush(Item.ForeColor);

                    HCRectangle FaceRect;

                    // The knob is a square of the inner height, placed at the right end when
                    // checked and at the left end otherwise. In the example above, it is
                    // (55,5,20,20) or (25,5,20,20).
                    if (Checked)
                        FaceRect = new HCRectangle(InnerSize.Right - InnerSize.Height, InnerSize.Top, InnerSize.Height, InnerSize.Height);
                    else
                        FaceRect = new HCRectangle(InnerSize.Left, InnerSize.Top, InnerSize.Height, InnerSize.Height);

                    

                    // The knob shadow is clipped to the track outline so it never spills outside
                    // the pill or rectangle.
                    if (!Shrink && Item.Shadows)
                    {
                        Canvas.SaveState();
                        HCPath CrossCut2 = new HCPath();
                        if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                        {
                            CrossCut2.AddArc(OuterSize.Left, OuterSize.Top, OuterSize.Height, OuterSize.Height, 90, 180);
                            CrossCut2.AddArc(OuterSize.Right - OuterSize.Height, OuterSize.Top, OuterSize.Height, OuterSize.Height, 270, 180);
                            CrossCut2.CloseFigure();
                        }
                        else
                        {
                            CrossCut2.AddRectangle(OuterSize);
                        }
                        Canvas.ClipPath(CrossCut2, GraphicsClipTypes.Intersect);

                        if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                            Canvas.FillEllipseD(ArtColors.ShadowBrush, new HCRectangleD(FaceRect.Left + (int)(Item.ShadowWidth * ZoomX), FaceRect.Top + (int)(Item.ShadowHeight * ZoomY), FaceRect.Width, FaceRect.Height));
                        else
                            Canvas.FillRectangleD(ArtColors.ShadowBrush, new HCRectangleD(FaceRect.Left + (int)(Item.ShadowWidth * ZoomX), FaceRect.Top + (int)(Item.ShadowHeight * ZoomY), FaceRect.Width, FaceRect.Height));

                        Canvas.RestoreState();
                    }
                    
                    // The knob is drawn after its shadow so it sits on top.
                    if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                        Canvas.FillEllipse(FaceBrush, FaceRect);
                    else
                        Canvas.FillRectangle(FaceBrush, FaceRect);
                    FaceBrush.Dispose();

                    if (BWidth > 0)
                    {
                        // The border colour follows the focus, hover, normal precedence, always
                        // with round joins.
                        HCPen BorderPen = null;
                        if (Focused && Item.UseFocus)
                        {
                            BorderPen = new HCPen(Item.BorderFocusColor, (float)BWidth);
                            BorderPen.LineJoin = LineJoin.Round;
                        }
                        else if (Over && Item.UseMouseOver)
                        {
                            BorderPen = new HCPen(Item.BorderOverColor, (float)BWidth);
                            BorderPen.LineJoin = LineJoin.Round;
                        }
                        else
                        {
                            BorderPen = new HCPen(Item.BorderColor, (float)BWidth);
                            BorderPen.LineJoin = LineJoin.Round;
                        }
                        BorderPen.DashStyle = Item.BorderType;
                        // The stroke is centred half a border width inside the track, so the whole
                        // line stays within OuterSize.
                        if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                            Art.DrawPill(Canvas, BorderPen, new HCRectangle(OuterSize.X + (int)(BWidth / 2), OuterSize.Y + (int)(BWidth / 2), OuterSize.Width - BWidth, OuterSize.Height - BWidth));
                        else
                            Canvas.DrawRectangle(BorderPen, new HCRectangle(OuterSize.X + (int)(BWidth / 2), OuterSize.Y + (int)(BWidth / 2), OuterSize.Width - BWidth, OuterSize.Height - BWidth));
                        BorderPen.Dispose();
                    }
                }
                else
                {
                    // Non-slide types use Padding out of 100. For a 30×30 box with BWidth 2 and
                    // Padding 10, that is round(2.6) = 3 on each side of the mark.
                    int Padding = (int)Math.Round((Math.Min(Box.Width, Box.Height) - BWidth - BWidth) * (Item.Padding / 100.0));

                    //Draw Checkbox
                    if (Item.CheckboxType == CheckboxTypes.Circle)
                        Canvas.FillEllipse(BackColorBrush, Box);
                    else
                        Canvas.FillRectangle(BackColorBrush, Box);

                    // The inner shadow follows the box outline: an ellipse for Circle and a
                    // rectangle for every other type.
                    if (!Shrink && (Box.Width - BWidth - BWidth > 0) && (Box.Height - BWidth - BWidth > 0) && Item.Shadows)
                    {
                        Canvas.SaveState();
                        HCPath CrossCut = new HCPath();
                        switch (Item.CheckboxType)
                        {
                            default:
                                CrossCut.AddRectangle(Box);
                                break;
                            case CheckboxTypes.Circle:
                                CrossCut.AddEllipse(Box);
                                break;
                        }
                        Canvas.ClipPath(CrossCut, GraphicsClipTypes.Intersect);

                        if (Item.CheckboxType == CheckboxTypes.Circle)
                            Art.FillEllipseCutout(Canvas, ArtColors.ShadowBrush, new HCRectangle(Box.Left + BWidth - 1, Box.Top + BWidth - 1, Box.Width - BWidth - BWidth + 2, Box.Height - BWidth - BWidth + 2), (int)(Item.ShadowWidth * ZoomX), (int)(Item.ShadowHeight * ZoomY));
                        else
                            Art.FillCutout(Canvas, ArtColors.ShadowBrush, new HCRectangle(Box.Left + BWidth - 1, Box.Top + BWidth - 1, Box.Width - BWidth - BWidth + 2, Box.Height - BWidth - BWidth + 2), (int)(Item.ShadowWidth * ZoomX), (int)(Item.ShadowHeight * ZoomY));
                        Canvas.RestoreState();
                    }

                    // The mark is drawn only when there is space inside the border.
                    if (Checked)
                    {
                        //Draw checkmark
                        if ((Box.Width - BWidth - BWidth > 0) && (Box.Height - BWidth - BWidth > 0))
                        {

                            HCBrush FaceBrush = null;
                            // TickAndCross shows its tick in the checked colours; every other type
                            // uses the fore colours for its mark.
                            if (Item.CheckboxType == CheckboxTypes.TickAndCross)
                            {
                                if (Focused && Item.UseFocus)
                                    FaceBrush = new HCBrush(Item.CheckedFocusColor);
                                else if (Over && Item.UseMouseOver)
                                    FaceBrush = new HCBrush(Item.CheckedOverColor);
                                else
                                    FaceBrush = new HCBrush(Item.CheckedColor);
                            }
                            else
                            {
                                if (Focused && Item.UseFocus)
                                    FaceBrush = new HCBrush(Item.ForeFocusColor);
                                else if (Over && Item.UseMouseOver)
                                    FaceBrush = new HCBrush(Item.ForeOverColor);
                                else
                                    FaceBrush = new HCBrush(Item.ForeColor);
                            }

                            // The mark and its shadow are clipped to the box outline so they
                            // cannot overflow onto the border area.
                            Canvas.SaveState();
                            HCPath CrossCut = new HCPath();
                            switch (Item.CheckboxType)
                            {
                                default:
                                    CrossCut.AddRectangle(Box);
                                    break;
                                case CheckboxTypes.Circle:
                                    CrossCut.AddEllipse(Box);
                                    break;
                            }
                            Canvas.ClipPath(CrossCut, GraphicsClipTypes.Intersect);

                            // The mark box is the box inset by padding plus border on each side.
                            HCRectangle Size = new HCRectangle(Box.Left + Padding + BWidth, Box.Top + Padding + BWidth, Box.Width - Padding - Padding - BWidth - BWidth, Box.Height - Padding - Padding - BWidth - BWidth);

                            if ((Item.CheckboxType == CheckboxTypes.Tick) || (Item.CheckboxType == CheckboxTypes.TickAndCross))
                            {
                                // The tick box is nudged down 4% and sized 95% wide by 103% tall,
                                // so the symbol sits within the inset area.
                                Size = new HCRectangle(Size.Left + (int)(Size.Width * 0.0), Size.Top + (int)(Size.Height * 0.04), (int)(Size.Width * 0.95), (int)(Size.Height * 1.03));
                                if (!Shrink && Item.Shadows)
                                {
                                    Canvas.FillPath(ArtColors.ShadowBrush, ArtSymbols.Get(Symbols.Tick, new HCRectangleD(Size.Left + (int)(Item.ShadowWidth * ZoomX), Size.Top + (int)(Item.ShadowHeight * ZoomY), Size.Width, Size.Height)));
                                }
                                Canvas.FillPath(FaceBrush, ArtSymbols.Get(Symbols.Tick, Size));
                            }
                            else if (Item.CheckboxType == CheckboxTypes.Cross)
                            {
                                // The cross uses a 4% inset on all sides, 92% of the mark box.
                                Size = new HCRectangle(Size.Left + (int)(Size.Width * 0.04), Size.Top + (int)(Size.Height * 0.04), (int)(Size.Width * 0.92), (int)(Size.Height * 0.92));
                                if (!Shrink && Item.Shadows)
                                {
                                    Canvas.FillPath(ArtColors.ShadowBrush, ArtSymbols.Get(Symbols.Close, new HCRectangleD(Size.Left + (int)(Item.ShadowWidth * ZoomX), Size.Top + (int)(Item.ShadowHeight * ZoomY), Size.Width, Size.Height)));
                                }
                                Canvas.FillPath(FaceBrush, ArtSymbols.Get(Symbols.Close, Size));
                            }
                            else if (Item.CheckboxType == CheckboxTypes.Square)
                            {
                                // Square and Circle marks fill the whole mark box, giving a solid
                                // inner block or dot.
                                if (!Shrink && Item.Shadows)
                                {
                                    Canvas.FillFlatRectangle(ArtColors.ShadowBrush, new HCRectangle(Size.Left + (int)(Item.ShadowWidth * ZoomX), Size.Top + (int)(Item.ShadowHeight * ZoomY), Size.Width, Size.Height));
                                }
                                Canvas.FillFlatRectangle(FaceBrush, Size);
                            }
                            else if (Item.CheckboxType == CheckboxTypes.Circle)
                            {
                                if (!Shrink && Item.Shadows)
                                {
                                    Canvas.FillEllipseD(ArtColors.ShadowBrush, new HCRectangleD(Size.Left + (int)(Item.ShadowWidth * ZoomX), Size.Top + (int)(Item.ShadowHeight * ZoomY), Size.Width, Size.Height));
                                }
                                Canvas.FillEllipse(FaceBrush, Size);
                            }

                            Canvas.RestoreState();
                            FaceBrush.Dispose();
                        }
                    }
                    else
                    {
                        //Draw cross
                        if (Item.CheckboxType == CheckboxTypes.TickAndCross)
                        {
                            // Unchecked TickAndCross shows a cross in the fore colours; the other
                            // types show nothing when unchecked.
                            if ((Box.Width - BWidth - BWidth > 0) && (Box.Height - BWidth - BWidth > 0))
                            {

                                HCBrush FaceBrush = null;

                                if (Focused && Item.UseFocus)
                                    FaceBrush = new HCBrush(Item.ForeFocusColor);
                                else if (Over && Item.UseMouseOver)
                                    FaceBrush = new HCBrush(Item.ForeOverColor);
                                else
                                    FaceBrush = new HCBrush(Item.ForeColor);


                                Canvas.SaveState();
                                HCPath CrossCut = new HCPath();
                                // In this branch the type is always TickAndCross, so the default
                                // case applies and the clip is the box rectangle.
                                switch (Item.CheckboxType)
                                {
                                    default:
                                        CrossCut.AddRectangle(Box);
                                        break;
                                    case CheckboxTypes.Circle:
                                        CrossCut.AddEllipse(Box);
                                        break;
                                }
                                Canvas.ClipPath(CrossCut, GraphicsClipTypes.Intersect);

                                HCRectangle Size = new HCRectangle(Box.Left + Padding + BWidth, Box.Top + Padding + BWidth, Box.Width - Padding - Padding - BWidth - BWidth, Box.Height - Padding - Padding - BWidth - BWidth);
                                // The cross gets the same 4% inset and 92% size as the checked
                                // Cross type.
                                Size = new HCRectangle(Size.Left + (int)(Size.Width * 0.04), Size.Top + (int)(Size.Height * 0.04), (int)(Size.Width * 0.92), (int)(Size.Height * 0.92));
                                if (!Shrink && Item.Shadows)
                                {
                                    Canvas.FillPath(ArtColors.ShadowBrush, ArtSymbols.Get(Symbols.Close, new HCRectangleD(Size.Left + (int)(Item.ShadowWidth * ZoomX), Size.Top + (int)(Item.ShadowHeight * ZoomY), Size.Width, Size.Height)));
                                }
                                Canvas.FillPath(FaceBrush, ArtSymbols.Get(Symbols.Close, Size));

                                Canvas.RestoreState();
                                FaceBrush.Dispose();
                            }
                        }
                    }


                    // The border is drawn last, on top of the mark, with an ellipse for Circle and
                    // a rectangle for every other type.
                    if (BWidth > 0)
                    {
                        HCPen BorderPen = null;
                        if (Focused && Item.UseFocus)
                        {
                            BorderPen = new HCPen(Item.BorderFocusColor, (float)BWidth);
                            BorderPen.LineJoin = LineJoin.Round;
                        }
                        else if (Over && Item.UseMouseOver)
                        {
                            BorderPen = new HCPen(Item.BorderOverColor, (float)BWidth);
                            BorderPen.LineJoin = LineJoin.Round;
                        }
                        else
                        {
                            BorderPen = new HCPen(Item.BorderColor, (float)BWidth);
                            BorderPen.LineJoin = LineJoin.Round;
                        }
                        BorderPen.DashStyle = Item.BorderType;
                        if (Item.CheckboxType == CheckboxTypes.Circle)
                            Canvas.DrawEllipse(BorderPen, new HCRectangle(Box.X + (int)(BWidth / 2), Box.Y + (int)(BWidth / 2), Box.Width - BWidth, Box.Height - BWidth));
                        else
                            Canvas.DrawRectangle(BorderPen, new HCRectangle(Box.X + (int)(BWidth / 2), Box.Y + (int)(BWidth / 2), Box.Width - BWidth, Box.Height - BWidth));
                        BorderPen.Dispose();
                    }
                    BackColorBrush.Dispose();

                }

            }
        }

        /// <summary>
        /// Renders one checkbox state into a new bitmap the size of Size and returns it for the
        /// caller to dispose. Shrink is always false here, so shadows and the unsnapped border
        /// width are used.
        /// </summary>
        public static HCImage CheckboxImage(InputCheckbox Item, HCSize Size, double ZoomX, double ZoomY, bool Checked, bool Over, bool Focused)
        {
            HCImage Temp = new HCImage(Size.Width, Size.Height);
            HCGraphics Draw1 = HCGraphics.FromImage(Temp);
            Draw1.VerySmooth();
            DrawCheckbox(Draw1, Item, new HCRectangle(0, 0, Size.Width, Size.Height), ZoomX, ZoomY, Checked, Over, Focused, false);
            Draw1.Dispose();
            return Temp;
        }

        /// <summary>
        /// Renders every checkbox state in a fixed order of six: unchecked normal, focus and hover,
        /// then checked normal, focus and hover. Focus and hover are produced only when UseFocus or
        /// UseMouseOver is set. With Embed, the list holds base64 strings; otherwise files with the
        /// Checkbox prefixes are written.
        /// </summary>
        public static List<String> Checkbox(ISceneHolder MyMovie, InputCheckbox NewCheckbox, String ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, double AveRatio, String ImageFolder, WebAppExport App)
        {
            HCImage Temp;

            List<String> Output = new List<String>();
            bool Embed = NewCheckbox.Embed;

            // The size is capped to the movie in the same two passes as Button and Text.
            HCSize NewSize = new HCSize((int)Math.Ceiling(100 * MaxZoomX), (int)Math.Ceiling(100 * MaxZoomY));
            float Factor = 1;

            if (NewSize.Width > MyMovie.Width)
            {
                Factor = (float)MyMovie.Width / NewSize.Width;
                NewSize.Width = (int)(Factor * NewSize.Width);
                NewSize.Height = (int)(Factor * NewSize.Height);
            }
            if (NewSize.Height > MyMovie.Height)
            {
                Factor = (float)MyMovie.Height / NewSize.Height;
                NewSize.Width = (int)(Factor * NewSize.Width);
                NewSize.Height = (int)(Factor * NewSize.Height);
            }
            
            // With MaxZoom 0, a 1×1 image stands in for every state.
            if (MaxZoom == 0)
            {
                Temp = new HCImage(1, 1);
                if (Embed)
                {
                    // When embedding, disabled focus and hover states take null entries, so each
                    // state keeps its index from 0 to 5.
                    Output.Add(Temp.SavePNGToBase64(32));
                    if (NewCheckbox.UseFocus)
                        Output.Add(Temp.SavePNGToBase64(32));
                    else
                        Output.Add(null);
                    if (NewCheckbox.UseMouseOver)
                        Output.Add(Temp.SavePNGToBase64(32));
                    else
                        Output.Add(null);

                    Output.Add(Temp.SavePNGToBase64(32));
                    if (NewCheckbox.UseFocus)
                        Output.Add(Temp.SavePNGToBase64(32));
                    else
                        Output.Add(null);
                    if (NewCheckbox.UseMouseOver)
                        Output.Add(Temp.SavePNGToBase64(32));
                    else
                        Output.Add(null);
                }
                else
                {
                    // In file mode, disabled states are skipped, and nothing is added to the list
                    // on this path.
                    Temp.Save(ImageFolder + "Checkbox_" + GetPngFilename(ItemName), HCImageFormats.Png);
                    if (NewCheckbox.UseFocus)
                        Temp.Save(ImageFolder + "CheckboxFocus_" + GetPngFilename(ItemName), HCImageFormats.Png);
                    if (NewCheckbox.UseMouseOver)
                        Temp.Save(ImageFolder + "CheckboxOver_" + GetPngFilename(ItemName), HCImageFormats.Png);

                    Temp.Save(ImageFolder + "CheckboxChecked_" + GetPngFilename(ItemName), HCImageFormats.Png);
                    if (NewCheckbox.UseFocus)
                        Temp.Save(ImageFolder + "CheckboxFocusChecked_" + GetPngFilename(ItemName), HCImageFormats.Png);
                    if (NewCheckbox.UseMouseOver)
                        Temp.Save(ImageFolder + "CheckboxOverChecked_" + GetPngFilename(ItemName), HCImageFormats.Png);
                }
                Temp.Dispose();
            }
            else
            {
                // The states are drawn in slot order, each passing the Checked, Over and Focused
                // flags for that slot.
                Temp = CheckboxImage(NewCheckbox, NewSize, 1.0, 1.0, false, false, false);
                if (Embed)
                {
                    Output.Add(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveHCImage(Temp, ImageFolder + "Checkbox_" + GetPngFilename(ItemName));
                }
                Temp.Dispose();
                if (NewCheckbox.UseFocus)
                {
                    Temp = CheckboxImage(NewCheckbox, NewSize, 1.0, 1.0, false, false, true);
                    if (Embed)
                    {
                        Output.Add(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveHCImage(Temp, ImageFolder + "CheckboxFocus_" + GetPngFilename(ItemName));
                    }
                    Temp.Dispose();
                }
                else
                {
                    // This null is added in both embed and file mode on the full-render path, so
                    // the disabled slot is present in either mode.
                    Output.Add(null);
                }

                if (NewCheckbox.UseMouseOver)
                {
                    Temp = CheckboxImage(NewCheckbox, NewSize, 1.0, 1.0, false, true, false);
                    if (Embed)
                    {
                        Output.Add(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveHCImage(Temp, ImageFolder + "CheckboxOver_" + GetPngFilename(ItemName));
                    }
                    Temp.Dispose();
                }
                else
                {
                    Output.Add(null);
                }

                // Checked states follow in the same focus-then-hover order, filling slots 3 to 5.
                Temp = CheckboxImage(NewCheckbox, NewSize, 1.0, 1.0, true, false, false);
                if (Embed)
                {
                    Output.Add(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveHCImage(Temp, ImageFolder + "CheckboxChecked_" + GetPngFilename(ItemName));
                }
                Temp.Dispose();

                if (NewCheckbox.UseFocus)
                {
                    Temp = CheckboxImage(NewCheckbox, NewSize, 1.0, 1.0, true, false, true);
                    if (Embed)
                    {
                        Output.Add(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveHCImage(Temp, ImageFolder + "CheckboxFocusChecked_" + GetPngFilename(ItemName));
                    }
                    Temp.Dispose();
                }
                else
                {
                    Output.Add(null);
                }

                if (NewCheckbox.UseMouseOver)
                {
                    Temp = CheckboxImage(NewCheckbox, NewSize, 1.0, 1.0, true, true, false);
                    if (Embed)
                    {
                        Output.Add(ImageCompress.SaveBase64Image(Temp, ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveHCImage(Temp, ImageFolder + "CheckboxOverChecked_" + GetPngFilename(ItemName));
                    }
                    Temp.Dispose();

                }
                else
                {
                    Output.Add(null);
                }
            }
            // With Embed, the list holds six entries. In file mode it holds only the null entries
            // for disabled states.
            return Output;
        }
        #endregion

    }
}
