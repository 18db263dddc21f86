/*
 * Lets a user edit one bitmap at a zoom between 10 and 400 percent: drawing shapes and strokes,
 * cropping, cutting out, erasing, flood filling, picking colors and applying filters, with undo
 * and redo. Mouse handlers collect control-pixel points in StartGrab, EndGrab and MyDrawPoints.
 * The editing methods divide those points by Zoom/100 to reach bitmap pixels, paint onto a fresh
 * bitmap and swap it into MyImage.Bitmap. Each swap first goes through AddHistory, whose image and
 * type lists share one position with Undo and Redo. SetMovie must run before rendering or editing,
 * since OnRender reads grid settings from MyMovie and every tool reads MyImage.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;
using LordaNo.CustomValues;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using DalraNia.Forms;
namespace DalraNia.Controls
{
    class ImageEditor : HCControl
    {
        /// <summary>
        /// Raised with the pointer's screen position on each move, and with (-1, -1) in place of a
        /// position when the pointer leaves.
        /// </summary>
        public event VIntInt OnMove;
        /// <summary>
        /// Raised with the control's top-left corner in screen coordinates and the current zoom.
        /// </summary>
        public event VIntIntInt OnMoveScroll;
        /// <summary>
        /// Stack of bitmaps for undo. The entry at MyHistoryPos is the image currently shown, and
        /// later entries are redo steps. MyHistoryTypes runs parallel with one operation name per
        /// image, and both lists are grown, trimmed and cleared together.
        /// </summary>
        private List<HCImage> MyHistoryImages = new List<HCImage>();
        private List<string> MyHistoryTypes = new List<string>();
        /// <summary>
        /// Index into both history lists. Undo and Redo move it, and AddHistory advances it only
        /// when it appends.
        /// </summary>
        private int MyHistoryPos;
        private BitmapItem MyImage;
        /// <summary>
        /// Zoom in percent. Each tool turns it into Ratio = MyZoom / 100 to map between control
        /// pixels and bitmap pixels.
        /// </summary>
        private int MyZoom = 100;
        /// <summary>
        /// True while a mouse-driven tool is collecting points. The click-by-click tools (Draw, and
        /// Region crops and cutouts) stay grabbed across several presses until a right click, a
        /// double click or focus loss finishes them.
        /// </summary>
        private bool Grabbed;
        /// <summary>
        /// Press point and the current or release point, in control pixels. OnMouseDown clamps both
        /// to the image area.
        /// </summary>
        private HCPoint StartGrab = new HCPoint();
        private HCPoint EndGrab = new HCPoint();
        /// <summary>
        /// Vertices of a freehand stroke or of a clicked outline, in control pixels. The editing
        /// methods scale them to bitmap pixels.
        /// </summary>
        private List<HCPoint> MyDrawPoints = new List<HCPoint>();
        private ISceneHolder MyMovie;
        private ImageToolProperties MyToolProperties = new ImageToolProperties();
        public ImageEditor()
        {
            IsSolid = true;
            // The stored zoom goes through the Zoom setter, so an out-of-range saved value is
            // clamped to 10..400 before use.
            Zoom = SoftwareSettings.GetInteger("ImageZoom", 100);
            Selectable = true;
            Cursor = HCCursor.Cross;
        }
        public void SetMovie(ISceneHolder NewMovie, BitmapItem NewImage)
        {
            MyMovie = NewMovie;
            // ClearHistory runs while MyImage still refers to the previous item, so that item's
            // current bitmap is skipped rather than disposed. On the first call the history is
            // empty and MyImage is not read.
            ClearHistory();
            MyImage = NewImage;
            // The starting bitmap becomes history entry 0 with a null type, so the first named
            // edit appends a new entry instead of replacing the original.
            MyHistoryImages.Add(NewImage.Bitmap);
            MyHistoryTypes.Add(null);
            // Refresh sizes the control to the new bitmap at the current zoom, and Invalidate
            // repaints it.
            Refresh();
            Invalidate();
        }
        public ImageToolProperties ToolProperties
        {
            get
            {
                return MyToolProperties;
            }
            set
            {
                MyToolProperties = value;
            }
        }
        public void UpdateRulers()
        {
            DrawShapeViewer_LocationChanged(null);
        }
        /// <summary>
        /// Converts the control's top-left corner to screen coordinates and passes it, with the
        /// zoom, to OnMoveScroll when anything is subscribed.
        /// </summary>
        private void DrawShapeViewer_LocationChanged(object Value)
        {
            if (OnMoveScroll != null)
            {
                HCPoint Loc = new HCPoint(0, 0);
                Loc = PointToScreen(Loc);
                OnMoveScroll(Loc.X, Loc.Y, Zoom);
            }
        }
        /// <summary>
        /// Flood fills from one clicked pixel. The click is divided by the zoom ratio and rounded:
        /// at zoom 200, a click at (400, 10) maps to (200, 5), which fails the bounds test on a
        /// 200-pixel-wide bitmap, so nothing happens. A hit is filled by ImageEffects.FloodFill
        /// with the tool color and tolerance.
        /// </summary>
        private void FloodFill(HCPoint P)
        {
            float Ratio = Zoom / 100.0f;
            HCPoint P2 = new HCPoint(Tools.RoundDouble(P.X / Ratio), Tools.RoundDouble(P.Y / Ratio));
            if (P2.X >= 0 && P2.Y >= 0 && P2.X < MyImage.Bitmap.Width && P2.Y < MyImage.Bitmap.Height)
            {
                HCImage NewBitmap = ImageEffects.FloodFill(MyImage.Bitmap, P2.X, P2.Y, MyToolProperties.Color, (int)MyToolProperties.Tolerance);
                // Consecutive fills share the type "FloodFill", so AddHistory folds a run of them
                // into one undo step and disposes each replaced intermediate bitmap.
                AddHistory(NewBitmap, MyImage.Bitmap, "FloodFill");
                MyImage.Bitmap = NewBitmap;
                Invalidate();
            }
        }
        /// <summary>
        /// Samples the bitmap pixel under the click. The left button sets the fill color and any
        /// other button sets the border color. The color's text form from FromColor goes to the
        /// clipboard and is shown as a tip on the owning form, if there is one. An exception is
        /// caught and ignored, so the steps after it are skipped.
        /// </summary>
        private void Dropper(HCPoint P, MouseButtons Button)
        {
            try
            {
                float Ratio = Zoom / 100.0f;
                HCPoint P2 = new HCPoint(Tools.RoundDouble(P.X / Ratio), Tools.RoundDouble(P.Y / Ratio));
                HCColor Resultant = MyImage.Bitmap.GetColor(P2);
                if (Button == MouseButtons.Left)
                {
                    ToolProperties.Color = Resultant;
                }
                else
                {
                    ToolProperties.BorderColor = Resultant;
                }
                string HTMLValue; HTMLValue = PeldeLia.Tools.FromColor(Resultant);
                HCClipboard.SetText(HTMLValue);
                HCForm Parent = FindForm();
                if (Parent != null)
                {
                    Parent.ShowTip(new LangText(HTMLValue));
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Replaces the image with a part of it. Box arrives in control pixels and is scaled to
        /// bitmap pixels as Box2: at zoom 50, a box (20, 10, 100, 60) becomes (40, 20, 200, 120).
        /// For Circle and Region shapes, the box is replaced by the bounds of the outline points.
        /// Rendering is switched off while the bitmap is swapped.
        /// </summary>
        private void Crop(HCRectangle Box)
        {
            if (Box.Width == 0 || Box.Height == 0)
            {
                return;
            }
            try
            {
                Rendering = false;
                float Ratio = Zoom / 100.0f;
                HCRectangle Box2 = new HCRectangle(PeldeLia.Tools.RoundDouble(Box.X / Ratio), PeldeLia.Tools.RoundDouble(Box.Y / Ratio), PeldeLia.Tools.RoundDouble(Box.Width / Ratio), PeldeLia.Tools.RoundDouble(Box.Height / Ratio));
                // For Circle and Region, the outline decides the crop. Its path bounds, in control
                // pixels, are scaled and truncated to bitmap pixels: bounds (30, 12, 61, 41) at
                // zoom 200 give (15, 6, 30, 20).
                if (MyToolProperties.Shape == ImageCuts.Circle || MyToolProperties.Shape == ImageCuts.Region)
                {
                    if (MyDrawPoints.Count >= 0)
                    {
                        HCPoint LastPoint; LastPoint = MyDrawPoints[0];
                        HCPath NewPath = new HCPath();
                        for (int i = 1; i <= MyDrawPoints.Count - 1; i++)
                        {
                            NewPath.AddLine(LastPoint.X, LastPoint.Y, MyDrawPoints[i].X, MyDrawPoints[i].Y);
                            LastPoint = MyDrawPoints[i];
                        }
                        NewPath.CloseAllFigures();
                        HCRectangleD NewBox = NewPath.GetBounds();
                        Box2 = new HCRectangle((int)(NewBox.Left / Ratio), (int)(NewBox.Top / Ratio), (int)(NewBox.Width / Ratio), (int)(NewBox.Height / Ratio));
                    }
                }
                // A second size check is needed because scaling and truncation can shrink a small
                // box to zero pixels. Rendering is restored before leaving.
                if (Box2.Width == 0 || Box2.Height == 0)
                {
                    Rendering = true;
                    return;
                }
                HCImage NewBitmap = new HCImage(Box2.Width, Box2.Height);
                HCGraphics NewCanvas = HCGraphics.FromImage(NewBitmap);
                // Rectangle crops copy the whole box. Every other shape clips the new canvas
                // first.
                if (MyToolProperties.Shape != ImageCuts.Rectangle)
                {
                    HCPath P = new HCPath();
                    switch (MyToolProperties.Shape)
                    {
                        case ImageCuts.Circle:
                        case ImageCuts.Region:
                            // Outline vertices are scaled to bitmap pixels and shifted by Box2's
                            // corner, so the path sits in the cropped bitmap's own coordinates.
                            HCPoint LastPoint; LastPoint = MyDrawPoints[0];
                            for (int i = 1; i <= MyDrawPoints.Count - 1; i++)
                            {
                                P.AddLine(LastPoint.X / Ratio - Box2.Left, LastPoint.Y / Ratio - Box2.Top, MyDrawPoints[i].X / Ratio - Box2.Left, MyDrawPoints[i].Y / Ratio - Box2.Top);
                                LastPoint = MyDrawPoints[i];
                            }
                            P.CloseAllFigures();
                            break;
                        case ImageCuts.Ellipse:
                            // An ellipse crop keeps the ellipse inscribed in the whole new bitmap.
                            P.AddEllipse(new HCRectangle(0, 0, Box2.Width, Box2.Height));
                            break;
                    }
                    NewCanvas.ClipPath(P, GraphicsClipTypes.Intersect);
                }
                // The source rectangle Box2 is copied to the destination's origin; outside a clip
                // path the new bitmap stays empty. The source is measured from the image's bottom
                // left, as NSImage measures it.
                NewCanvas.DrawImageWithClip(MyImage.Bitmap, new HCRectangle(0, 0, Box2.Width, Box2.Height), new HCRectangle(Box2.Left, MyImage.Bitmap.Height - Box2.Bottom, Box2.Width, Box2.Height));
                NewCanvas.Dispose();
                // The old bitmap is handed to AddHistory before MyImage.Bitmap is replaced, so
                // Undo can return to it. Refresh then shrinks the control to the cropped size.
                AddHistory(NewBitmap, MyImage.Bitmap, "Crop");
                MyImage.Bitmap = NewBitmap;
                Refresh();
                Rendering = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Clears a shape out of the image while keeping the image's size. The whole bitmap is
        /// redrawn onto a same-sized canvas whose clip excludes a path. That path is built from
        /// Box2, or from the outline points, in bitmap pixels. The box is tested for zero size both
        /// before and after scaling.
        /// </summary>
        private void Cutout(HCRectangle Box)
        {
            if (Box.Width == 0 || Box.Height == 0)
            {
                return;
            }
            try
            {
                float Ratio = Zoom / 100.0f;
                HCRectangle Box2 = new HCRectangle(PeldeLia.Tools.RoundDouble(Box.X / Ratio), PeldeLia.Tools.RoundDouble(Box.Y / Ratio), PeldeLia.Tools.RoundDouble(Box.Width / Ratio), PeldeLia.Tools.RoundDouble(Box.Height / Ratio));
                if (Box2.Width == 0 || Box2.Height == 0)
                {
                    return;
                }
                HCImage NewBitmap = new HCImage(MyImage.Bitmap.Width, MyImage.Bitmap.Height);
                HCGraphics NewCanvas = HCGraphics.FromImage(NewBitmap);
                HCPath P = new HCPath();
                switch (MyToolProperties.Shape)
                {
                    case ImageCuts.Rectangle:
                        P.AddRectangle(Box2);
                        break;
                    case ImageCuts.Ellipse:
                        P.AddEllipse(Box2);
                        break;
                    case ImageCuts.Circle:
                    case ImageCuts.Region:
                        // Unlike in Crop, the outline is not shifted, because the new canvas has
                        // the full image's size and origin.
                        HCPoint LastPoint; LastPoint = MyDrawPoints[0];
                        for (int i = 1; i <= MyDrawPoints.Count - 1; i++)
                        {
                            P.AddLine(LastPoint.X / Ratio, LastPoint.Y / Ratio, MyDrawPoints[i].X / Ratio, MyDrawPoints[i].Y / Ratio);
                            LastPoint = MyDrawPoints[i];
                        }
                        P.CloseAllFigures();
                        break;
                }
                // Exclude clipping makes the following DrawImage paint everywhere except inside the
                // path, leaving the cut area empty.
                NewCanvas.ClipPath(P, GraphicsClipTypes.Exclude);
                NewCanvas.DrawImage(MyImage.Bitmap, 0, 0, MyImage.Bitmap.Width, MyImage.Bitmap.Height);
                NewCanvas.Dispose();
                AddHistory(NewBitmap, MyImage.Bitmap, "Cutout");
                MyImage.Bitmap = NewBitmap;
                Refresh();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Bakes the collected points into the image as a polyline painted by PaintPath, which
        /// closes it when Close is set. The current image is first copied onto a new smoothed
        /// canvas, and with fewer than two points that copy still becomes a history step. The
        /// recorded type is the tool's ToolStringCode, so successive strokes with the same tool
        /// merge into one undo step.
        /// </summary>
        private void Draw()
        {
            try
            {
                float Ratio = Zoom / 100.0f;
                HCImage NewBitmap = new HCImage(MyImage.Bitmap.Width, MyImage.Bitmap.Height);
                HCGraphics NewCanvas = HCGraphics.FromImage(NewBitmap);
                NewCanvas.VerySmooth();
                NewCanvas.DrawImage(MyImage.Bitmap, 0, 0, MyImage.Bitmap.Width, MyImage.Bitmap.Height);
                if (MyDrawPoints.Count > 1)
                {
                    HCPath NewPath = new HCPath();
                    HCPoint LastPoint; LastPoint = MyDrawPoints[0];
                    for (int i = 1; i <= MyDrawPoints.Count - 1; i++)
                    {
                        NewPath.AddLine(LastPoint.X / Ratio, LastPoint.Y / Ratio, MyDrawPoints[i].X / Ratio, MyDrawPoints[i].Y / Ratio);
                        LastPoint = MyDrawPoints[i];
                    }
                    PaintPath(NewCanvas, NewPath);
                }
                NewCanvas.Dispose();
                AddHistory(NewBitmap, MyImage.Bitmap, MyToolProperties.ToolStringCode);
                MyImage.Bitmap = NewBitmap;
                Refresh();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds two same-sized bitmaps: a plain copy of the image, and a mask on which PaintErase
        /// strokes the collected path in white at the tool's opacity. ImageEffects.Erase combines
        /// them into the result. Both inputs are disposed afterwards, and only the result enters
        /// history.
        /// </summary>
        private void Erase()
        {
            try
            {
                float Ratio = Zoom / 100.0f;
                HCImage OrigBitmap = new HCImage(MyImage.Bitmap.Width, MyImage.Bitmap.Height);
                HCGraphics NewCanvas = HCGraphics.FromImage(OrigBitmap);
                NewCanvas.DrawImage(MyImage.Bitmap, 0, 0, MyImage.Bitmap.Width, MyImage.Bitmap.Height);
                NewCanvas.Dispose();
                HCImage MaskBitmap = new HCImage(MyImage.Bitmap.Width, MyImage.Bitmap.Height);
                NewCanvas = HCGraphics.FromImage(MaskBitmap);
                NewCanvas.VerySmooth();
                if (MyDrawPoints.Count > 1)
                {
                    HCPath NewPath = new HCPath();
                    HCPoint LastPoint; LastPoint = MyDrawPoints[0];
                    for (int i = 1; i <= MyDrawPoints.Count - 1; i++)
                    {
                        NewPath.AddLine(LastPoint.X / Ratio, LastPoint.Y / Ratio, MyDrawPoints[i].X / Ratio, MyDrawPoints[i].Y / Ratio);
                        LastPoint = MyDrawPoints[i];
                    }
                    PaintErase(NewCanvas, NewPath);
                }
                NewCanvas.Dispose();
                HCImage NewBitmap = ImageEffects.Erase(OrigBitmap, MaskBitmap);
                OrigBitmap.Dispose();
                MaskBitmap.Dispose();
                AddHistory(NewBitmap, MyImage.Bitmap, MyToolProperties.ToolStringCode);
                MyImage.Bitmap = NewBitmap;
                Refresh();
            }
            catch
            {
            }
        }
        /// <summary>
        /// The top edge runs left to right and the bottom edge right to left, so the corners follow
        /// one another around the box. At zoom 200, a drag from (20, 10) to (80, 50) gives corners
        /// (10, 5) and (40, 25) in bitmap pixels.
        /// </summary>
        private void DrawBox()
        {
            float Ratio = Zoom / 100.0f;
            HCPath NewPath = new HCPath();
            NewPath.AddLine(StartGrab.X / Ratio, StartGrab.Y / Ratio, EndGrab.X / Ratio, StartGrab.Y / Ratio);
            NewPath.AddLine(EndGrab.X / Ratio, EndGrab.Y / Ratio, StartGrab.X / Ratio, EndGrab.Y / Ratio);
            DrawShape(NewPath);
        }
        /// <summary>
        /// Straight line between the press and release points, scaled to bitmap pixels.
        /// </summary>
        private void DrawLine()
        {
            float Ratio = Zoom / 100.0f;
            HCPath NewPath = new HCPath();
            NewPath.AddLine(StartGrab.X / Ratio, StartGrab.Y / Ratio, EndGrab.X / Ratio, EndGrab.Y / Ratio);
            DrawShape(NewPath);
        }
        /// <summary>
        /// Ellipse bounded by the grab rectangle. OnMouseUp sorts the corners and checks both sizes
        /// before calling it, so width and height are positive.
        /// </summary>
        private void DrawCircle()
        {
            float Ratio = Zoom / 100.0f;
            HCPath NewPath = new HCPath();
            NewPath.AddEllipse(StartGrab.X / Ratio, StartGrab.Y / Ratio, (EndGrab.X - StartGrab.X) / Ratio, (EndGrab.Y - StartGrab.Y) / Ratio);
            DrawShape(NewPath);
        }
        /// <summary>
        /// Paints a shape's path, in bitmap coordinates, onto a copy of the image as one history step.
        /// </summary>
        private void DrawShape(HCPath NewPath)
        {
            try
            {
                HCImage NewBitmap = new HCImage(MyImage.Bitmap.Width, MyImage.Bitmap.Height);
                HCGraphics NewCanvas = HCGraphics.FromImage(NewBitmap);
                NewCanvas.VerySmooth();
                // Copying the old image first keeps the rest of the picture, and the shape is then
                // painted over it at smoothed quality.
                NewCanvas.DrawImage(MyImage.Bitmap, 0, 0, MyImage.Bitmap.Width, MyImage.Bitmap.Height);
                PaintPath(NewCanvas, NewPath);
                NewCanvas.Dispose();
                AddHistory(NewBitmap, MyImage.Bitmap, MyToolProperties.ToolStringCode);
                MyImage.Bitmap = NewBitmap;
                Refresh();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Paints the fill first and the border second, so the border lies on top of the fill. When
        /// Close is set, every figure is closed before either step.
        /// </summary>
        private void PaintPath(HCGraphics Canvas, HCPath Path)
        {
            if (MyToolProperties.Close == true)
            {
                Path.CloseAllFigures();
            }
            if (MyToolProperties.FillType != FillTypes.None)
            {
                HCRectangleD Bounds = Path.GetBounds();
                // The gradient rectangle is the path bounds truncated and widened by one pixel:
                // bounds 10.6 wide give 10 + 1 = 11.
                var R = new HCRectangle((int)Bounds.X, (int)Bounds.Y, (int)Bounds.Width + 1, (int)Bounds.Height + 1);
                HCBrush B = null;
                if (MyToolProperties.FillType == FillTypes.Solid)
                {
                    B = new HCBrush(MyToolProperties.Color);
                }
                else if (MyToolProperties.FillType == FillTypes.RadialGradient)
                {
                    B = Art.CreateRadialGradient(R, MyToolProperties.Color, MyToolProperties.GradientColor, MyToolProperties.GradientCenterX.Value, MyToolProperties.GradientCenterY.Value);
                }
                else
                {
                    // Any fill type other than Solid and RadialGradient gets a linear gradient
                    // with its angle offset by 90 degrees, so a GradientAngle of 0 gives 90.
                    B = new HCBrush(R, MyToolProperties.Color, MyToolProperties.GradientColor, 90 + (float)MyToolProperties.GradientAngle);
                }
                Canvas.FillPath(B, Path);
                B.Dispose();
            }
            // The border is drawn only with a positive width, a color with non-zero alpha and a
            // border type other than None. The border type also sets the dash style.
            if (MyToolProperties.BorderWidth > 0)
            {
                if (MyToolProperties.BorderColor.A > 0 && MyToolProperties.BorderType != BorderTypes.None)
                {
                    HCPen P = new HCPen(MyToolProperties.BorderColor, MyToolProperties.BorderWidth);
                    P.LineJoin = LineJoin.MiterClipped;
                    // Corner joins are clipped at a miter limit of 1, so sharp angles do not spike
                    // out beyond the stroke.
                    P.MiterLimit = 1.0f;
                    P.DashStyle = MyToolProperties.BorderType;
                    Canvas.DrawPath(P, Path);
                    P.Dispose();
                }
            }
        }
        /// <summary>
        /// Shows the resize dialog modally and stretches the image to the size it returns. Only a
        /// size different from the current one creates a "Resize" history step; the size alone
        /// decides whether anything changes.
        /// </summary>
        public void ResizeImage()
        {
            ResizeImageForm F = ResizeImageForm.Create(MyMovie, MyImage.Bitmap);
            F.ShowDialog(Controls.HostControl);
            if (F.NewImageWidth != MyImage.Bitmap.Width || F.NewImageHeight != MyImage.Bitmap.Height)
            {
                Rendering = false;
                HCImage NewBitmap = new HCImage(F.NewImageWidth, F.NewImageHeight);
                HCGraphics NewCanvas = HCGraphics.FromImage(NewBitmap);
                NewCanvas.DrawImage(MyImage.Bitmap, 0, 0, F.NewImageWidth, F.NewImageHeight);
                NewCanvas.Dispose();
                AddHistory(NewBitmap, MyImage.Bitmap, "Resize");
                MyImage.Bitmap = NewBitmap;
                Refresh();
                Rendering = true;
            }
        }
        /// <summary>
        /// Applies ImageEffects.Blur as many times as the chosen strength, each pass working on the
        /// previous pass's output. Every pass records "Blur". The first pass appends unless the
        /// current step is already a blur, and later passes replace it, so strength 3 leaves one
        /// undo step back to the unblurred image.
        /// </summary>
        public void BlurImage()
        {
            FilterStrengthForm F = FilterStrengthForm.Create(MyMovie, "Blur", 1, 1, 20);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = null;
                for (int Count = 0; Count <= F.NewStrength - 1; Count++)
                {
                    NewBitmap = ImageEffects.Blur(MyImage.Bitmap);
                    AddHistory(NewBitmap, MyImage.Bitmap, "Blur");
                    MyImage.Bitmap = NewBitmap;
                }
                Invalidate();
            }
        }
        /// <summary>
        /// Repeats ImageEffects.Sharpen per strength level in the same way as BlurImage, with all
        /// passes folding into one "Sharpen" undo step.
        /// </summary>
        public void Sharpen()
        {
            FilterStrengthForm F = FilterStrengthForm.Create(MyMovie, "Sharpen", 1, 1, 10);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = null;
                for (int Count = 0; Count <= F.NewStrength - 1; Count++)
                {
                    NewBitmap = ImageEffects.Sharpen(MyImage.Bitmap);
                    AddHistory(NewBitmap, MyImage.Bitmap, "Sharpen");
                    MyImage.Bitmap = NewBitmap;
                }
                Invalidate();
            }
        }
        /// <summary>
        /// Effects without a dialog apply once and record their own type. Only Invalidate follows,
        /// so the control keeps its current size.
        /// </summary>
        public void Grayscale()
        {
            HCImage NewBitmap = ImageEffects.Grayscale(MyImage.Bitmap);
            AddHistory(NewBitmap, MyImage.Bitmap, "Grayscale");
            MyImage.Bitmap = NewBitmap;
            Invalidate();
        }
        public void Sepia()
        {
            HCImage NewBitmap = ImageEffects.Sepia(MyImage.Bitmap);
            AddHistory(NewBitmap, MyImage.Bitmap, "Sepia");
            MyImage.Bitmap = NewBitmap;
            Invalidate();
        }
        public void Shadow()
        {
            HCImage NewBitmap = ImageEffects.Shadow(MyImage.Bitmap);
            AddHistory(NewBitmap, MyImage.Bitmap, "Shadow");
            MyImage.Bitmap = NewBitmap;
            Invalidate();
        }
        /// <summary>
        /// The chosen strength is passed to ImageEffects.Brighten unchanged.
        /// </summary>
        public void Brighten()
        {
            FilterStrengthForm F = FilterStrengthForm.Create(MyMovie, "Brighten", 10, 1, 255);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = ImageEffects.Brighten(MyImage.Bitmap, F.NewStrength);
                AddHistory(NewBitmap, MyImage.Bitmap, "Brighten");
                MyImage.Bitmap = NewBitmap;
                Invalidate();
            }
        }
        /// <summary>
        /// Darkening passes the negated strength to Brighten and records the type "Brighten", so a
        /// brighten followed directly by a darken merges into one undo step.
        /// </summary>
        public void Darken()
        {
            FilterStrengthForm F = FilterStrengthForm.Create(MyMovie, "Darken", 10, 1, 255);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = ImageEffects.Brighten(MyImage.Bitmap, -F.NewStrength);
                AddHistory(NewBitmap, MyImage.Bitmap, "Brighten");
                MyImage.Bitmap = NewBitmap;
                Invalidate();
            }
        }
        /// <summary>
        /// Refresh follows the tilt, so the control is resized to whatever dimensions the tilted
        /// bitmap has.
        /// </summary>
        public void TiltX()
        {
            FilterEasingForm F = FilterEasingForm.Create(MyMovie, "TiltX", 0, -90, 90);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = ImageEffects.TiltX(MyImage.Bitmap, F.NewStrength);
                AddHistory(NewBitmap, MyImage.Bitmap, "TiltX");
                MyImage.Bitmap = NewBitmap;
                Refresh();
            }
        }
        public void TiltY()
        {
            FilterEasingForm F = FilterEasingForm.Create(MyMovie, "TiltY", 0, -90, 90);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = ImageEffects.TiltY(MyImage.Bitmap, F.NewStrength);
                AddHistory(NewBitmap, MyImage.Bitmap, "TiltY");
                MyImage.Bitmap = NewBitmap;
                Refresh();
            }
        }
        /// <summary>
        /// Passes the negated strength to ImageEffects.Contrast, while DecreaseContrast passes it
        /// unchanged. Both record "Contrast", so consecutive contrast changes share one undo step.
        /// </summary>
        public void IncreaseContrast()
        {
            FilterStrengthForm F = FilterStrengthForm.Create(MyMovie, "IncreaseContrast", 5, 1, 128);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = ImageEffects.Contrast(MyImage.Bitmap, -F.NewStrength);
                AddHistory(NewBitmap, MyImage.Bitmap, "Contrast");
                MyImage.Bitmap = NewBitmap;
                Invalidate();
            }
        }
        public void DecreaseContrast()
        {
            FilterStrengthForm F = FilterStrengthForm.Create(MyMovie, "DecreaseContrast", 5, 1, 128);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = ImageEffects.Contrast(MyImage.Bitmap, F.NewStrength);
                AddHistory(NewBitmap, MyImage.Bitmap, "Contrast");
                MyImage.Bitmap = NewBitmap;
                Invalidate();
            }
        }
        public void Negative()
        {
            HCImage NewBitmap = ImageEffects.Negative(MyImage.Bitmap);
            AddHistory(NewBitmap, MyImage.Bitmap, "Negative");
            MyImage.Bitmap = NewBitmap;
            Invalidate();
        }
        public void Noise()
        {
            FilterStrengthForm F = FilterStrengthForm.Create(MyMovie, "Noise", 20, 1, 100);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = ImageEffects.Noise(MyImage.Bitmap, F.NewStrength);
                AddHistory(NewBitmap, MyImage.Bitmap, "Noise");
                MyImage.Bitmap = NewBitmap;
                Invalidate();
            }
        }
        public void Tint()
        {
            FilterColorStrengthForm F = FilterColorStrengthForm.Create(MyMovie, "Tint", HCColors.Red, 20, 1, 100);
            if (F.ShowDialog(FindForm()) == DialogResult.OK)
            {
                HCImage NewBitmap = ImageEffects.Tint(MyImage.Bitmap, F.NewColor, F.NewStrength);
                AddHistory(NewBitmap, MyImage.Bitmap, "Tint");
                MyImage.Bitmap = NewBitmap;
                Invalidate();
            }
        }
        public void FlipHorizontal()
        {
            HCImage NewBitmap = ImageEffects.FlipHorizontal(MyImage.Bitmap);
            AddHistory(NewBitmap, MyImage.Bitmap, "FlipHorizontal");
            MyImage.Bitmap = NewBitmap;
            Invalidate();
        }
        public void FlipVertical()
        {
            HCImage NewBitmap = ImageEffects.FlipVertical(MyImage.Bitmap);
            AddHistory(NewBitmap, MyImage.Bitmap, "FlipVertical");
            MyImage.Bitmap = NewBitmap;
            Invalidate();
        }
        /// <summary>
        /// Rotating a non-square image swaps its width and height, so Refresh resizes the control
        /// before Invalidate repaints it.
        /// </summary>
        public void RotateClockwise()
        {
            HCImage NewBitmap = ImageEffects.RotateClockwise(MyImage.Bitmap);
            AddHistory(NewBitmap, MyImage.Bitmap, "RotateClockwise");
            MyImage.Bitmap = NewBitmap;
            Refresh();
            Invalidate();
        }
        public void RotateAnticlockwise()
        {
            HCImage NewBitmap = ImageEffects.RotateAnticlockwise(MyImage.Bitmap);
            AddHistory(NewBitmap, MyImage.Bitmap, "RotateAnticlockwise");
            MyImage.Bitmap = NewBitmap;
            Refresh();
            Invalidate();
        }
        /// <summary>
        /// Records an edit. If NewType matches the type at the current position, the edit replaces
        /// that entry: OldImage, the image held there, is disposed and any redo entries are
        /// dropped. Otherwise the redo entries are disposed and removed, the new image and type are
        /// appended, and the position advances. Example: with A(null), B("Crop"), C("Negative") at
        /// position 0, adding D("Grayscale") disposes C and B and leaves A, D at position 1.
        /// Callers pass MyImage.Bitmap as OldImage and assign NewImage to it afterwards.
        /// </summary>
        private void AddHistory(HCImage NewImage, HCImage OldImage, string NewType)
        {
            // Indexing here needs a non-empty history, which SetMovie provides by seeding entry 0.
            if (NewType == MyHistoryTypes[MyHistoryPos])
            {
                OldImage.Dispose();
                MyHistoryImages[MyHistoryPos] = NewImage;
                while ((MyHistoryImages.Count - 1 > MyHistoryPos))
                {
                    HCImage B = MyHistoryImages[MyHistoryImages.Count - 1];
                    B.Dispose();
                    MyHistoryImages.RemoveAt(MyHistoryImages.Count - 1);
                    MyHistoryTypes.RemoveAt(MyHistoryTypes.Count - 1);
                }
            }
            else
            {
                while ((MyHistoryImages.Count - 1 > MyHistoryPos))
                {
                    HCImage B = MyHistoryImages[MyHistoryImages.Count - 1];
                    B.Dispose();
                    MyHistoryImages.RemoveAt(MyHistoryImages.Count - 1);
                    MyHistoryTypes.RemoveAt(MyHistoryTypes.Count - 1);
                }
                MyHistoryImages.Add(NewImage);
                MyHistoryTypes.Add(NewType);
                MyHistoryPos += 1;
            }
        }
        /// <summary>
        /// Disposes every stored bitmap except the one MyImage shows, empties both lists and resets
        /// the position. MyImage is read only when the list has entries.
        /// </summary>
        public void ClearHistory()
        {
            foreach (HCImage B in MyHistoryImages)
            {
                if (B != MyImage.Bitmap)
                {
                    B.Dispose();
                }
            }
            MyHistoryImages.Clear();
            MyHistoryTypes.Clear();
            MyHistoryPos = 0;
        }
        /// <summary>
        /// Steps back one entry and shows it without disposing anything, so Redo can return.
        /// Refresh is needed because entries can differ in size.
        /// </summary>
        public void Undo()
        {
            if (MyHistoryPos > 0)
            {
                MyHistoryPos -= 1;
                MyImage.Bitmap = MyHistoryImages[MyHistoryPos];
                Refresh();
                Invalidate();
            }
        }
        /// <summary>
        /// Moves forward only while redo entries remain. These survive until the next AddHistory
        /// trims them.
        /// </summary>
        public void Redo()
        {
            if (MyHistoryPos < MyHistoryImages.Count - 1)
            {
                MyHistoryPos += 1;
                MyImage.Bitmap = MyHistoryImages[MyHistoryPos];
                Refresh();
                Invalidate();
            }
        }
        /// <summary>
        /// Finishes a click-by-click operation still in progress when focus leaves. Draw strokes
        /// are baked in, and Region cutouts and crops are applied from the clicked points. Any
        /// other grabbed tool is dropped without a change.
        /// </summary>
        protected override void OnLostFocus()
        {
            if (Grabbed)
            {
                if (MyToolProperties.CurrentTool == ImageTools.Draw)
                {
                    Draw();
                }
                else if (MyToolProperties.CurrentTool == ImageTools.Cutout && MyToolProperties.Shape == ImageCuts.Region)
                {
                    Cutout(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                }
                else if (MyToolProperties.CurrentTool == ImageTools.Crop && MyToolProperties.Shape == ImageCuts.Region)
                {
                    Crop(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                }
                Grabbed = false;
            }
        }
        /// <summary>
        /// Completes the same pending operations as focus loss, then reports true.
        /// </summary>
        public override bool OnDoubleClick()
        {
            if (Grabbed)
            {
                if (MyToolProperties.CurrentTool == ImageTools.Draw)
                {
                    Draw();
                }
                else if (MyToolProperties.CurrentTool == ImageTools.Cutout && MyToolProperties.Shape == ImageCuts.Region)
                {
                    Cutout(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                }
                else if (MyToolProperties.CurrentTool == ImageTools.Crop && MyToolProperties.Shape == ImageCuts.Region)
                {
                    Crop(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                }
                Grabbed = false;
            }
            return true;
        }
        public override void OnMouseLeave()
        {
            if (OnMove != null)
            {
                OnMove(-1, -1);
            }
        }
        /// <summary>
        /// A right press during a grab finishes the pending operation, as a double click does, and
        /// returns before clamping or the base handler.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            Focus();
            if (e.Button == MouseButtons.Right && Grabbed)
            {
                if (MyToolProperties.CurrentTool == ImageTools.Draw)
                {
                    Draw();
                }
                else if (MyToolProperties.CurrentTool == ImageTools.Cutout && MyToolProperties.Shape == ImageCuts.Region)
                {
                    Cutout(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                }
                else if (MyToolProperties.CurrentTool == ImageTools.Crop && MyToolProperties.Shape == ImageCuts.Region)
                {
                    Crop(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                }
                Grabbed = false;
                return;
            }
            // Offset is the shadow band that Refresh adds to the control size: 2 pixels times the
            // ratio, truncated, for example 3 at zoom 150. Clamping keeps the press between 0 and
            // Width - Offset, inside the image area.
            float Ratio = Zoom / 100.0f;
            int Offset = (int)(2.0f * Ratio);
            EndGrab = new HCPoint(e.X, e.Y);
            if (EndGrab.X < 0)
                EndGrab.X = 0;
            if (EndGrab.Y < 0)
                EndGrab.Y = 0;
            if (EndGrab.X > Width - Offset)
                EndGrab.X = Width - Offset;
            if (EndGrab.Y > Height - Offset)
                EndGrab.Y = Height - Offset;
            StartGrab = new HCPoint(EndGrab.X, EndGrab.Y);
            // Erase, Smudge and Circle-shaped crops and cutouts restart their point list on every
            // press, because each drag is one stroke.
            if (ToolProperties.CurrentTool == ImageTools.Erase || ToolProperties.CurrentTool == ImageTools.Smudge || (ToolProperties.CurrentTool == ImageTools.Crop && ToolProperties.Shape == ImageCuts.Circle) || (ToolProperties.CurrentTool == ImageTools.Cutout && ToolProperties.Shape == ImageCuts.Circle))
            {
                MyDrawPoints.Clear();
                MyDrawPoints.Add(StartGrab);
            }
            else if (ToolProperties.CurrentTool == ImageTools.Draw || (ToolProperties.CurrentTool == ImageTools.Crop && ToolProperties.Shape == ImageCuts.Region) || (ToolProperties.CurrentTool == ImageTools.Cutout && ToolProperties.Shape == ImageCuts.Region))
            {
                // Draw and Region tools start a new list only on the first press. Later presses
                // while grabbed add nothing here, because the release adds the vertex.
                if (!Grabbed)
                {
                    MyDrawPoints.Clear();
                    MyDrawPoints.Add(StartGrab);
                }
            }
            // The dropper and flood fill act on release and never grab.
            if (ToolProperties.CurrentTool != ImageTools.ColorDropper && ToolProperties.CurrentTool != ImageTools.FloodFill)
            {
                Grabbed = true;
            }
            Invalidate();
            base.OnMouseDown(e);
        }
        /// <summary>
        /// Dropper and flood fill act on every release. For click-by-click tools, a release only
        /// adds a vertex. Any other grab ends here and applies its tool to the sorted grab
        /// rectangle or collected stroke.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {
            if (ToolProperties.CurrentTool == ImageTools.ColorDropper)
            {
                Dropper(new HCPoint(e.X, e.Y), e.Button);
            }
            else if (ToolProperties.CurrentTool == ImageTools.FloodFill)
            {
                FloodFill(new HCPoint(e.X, e.Y));
            }
            else if (Grabbed)
            {
                // Each release adds EndGrab as a vertex and returns while still grabbed, so the
                // outline keeps growing until it is finished elsewhere.
                if (ToolProperties.CurrentTool == ImageTools.Draw || (ToolProperties.CurrentTool == ImageTools.Crop && ToolProperties.Shape == ImageCuts.Region) || (ToolProperties.CurrentTool == ImageTools.Cutout && ToolProperties.Shape == ImageCuts.Region))
                {
                    MyDrawPoints.Add(EndGrab);
                    Invalidate();
                    return;
                }
            }
            if (Grabbed)
            {
                Grabbed = false;
                // A line keeps its press and release points, so it is drawn before the corners are sorted.
                if (ToolProperties.CurrentTool == ImageTools.DrawLine && (StartGrab.X != EndGrab.X || StartGrab.Y != EndGrab.Y))
                {
                    DrawLine();
                }
                int temp;
                // Sorting makes StartGrab the top-left corner: a drag from (50, 40) to (10, 20)
                // becomes StartGrab (10, 20) and EndGrab (50, 40).
                if (StartGrab.X > EndGrab.X)
                {
                    temp = StartGrab.X;
                    StartGrab.X = EndGrab.X;
                    EndGrab.X = temp;
                }
                if (StartGrab.Y > EndGrab.Y)
                {
                    temp = StartGrab.Y;
                    StartGrab.Y = EndGrab.Y;
                    EndGrab.Y = temp;
                }
                // Box tools need a non-zero width and height. A flat drag goes on only to Crop or
                // Cutout with the Circle shape.
                if (StartGrab.X != EndGrab.X && StartGrab.Y != EndGrab.Y)
                {
                    switch (ToolProperties.CurrentTool)
                    {
                        case ImageTools.Crop:
                            Crop(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                            break;
                        case ImageTools.Cutout:
                            Cutout(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                            break;
                        case ImageTools.DrawBox:
                            DrawBox();
                            break;
                        case ImageTools.DrawCircle:
                            DrawCircle();
                            break;
                    }
                }
                else
                {
                    switch (ToolProperties.CurrentTool)
                    {
                        case ImageTools.Crop:
                            if (ToolProperties.Shape == ImageCuts.Circle)
                            {
                                Crop(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                            }
                            break;
                        case ImageTools.Cutout:
                            if (ToolProperties.Shape == ImageCuts.Circle)
                            {
                                Cutout(new HCRectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
                            }
                            break;
                    }
                }
                // Smudge and Erase apply their stroke on every release, whatever its extent.
                // Smudge paints it through Draw.
                switch (ToolProperties.CurrentTool)
                {
                    case ImageTools.Smudge:
                        Draw();
                        break;
                    case ImageTools.Erase:
                        Erase();
                        break;
                }
                Invalidate();
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Only Crop and ColorDropper clamp the moving point, so other tools can collect points
        /// outside the image area.
        /// </summary>
        public override void OnMouseMove(HCMouseEvent e)
        {
            if (Grabbed)
            {
                float Ratio = Zoom / 100.0f;
                int Offset = (int)(2.0f * Ratio);
                EndGrab = new HCPoint(e.X, e.Y);
                if (ToolProperties.CurrentTool == ImageTools.Crop || ToolProperties.CurrentTool == ImageTools.ColorDropper)
                {
                    if (EndGrab.X < 0)
                        EndGrab.X = 0;
                    if (EndGrab.Y < 0)
                        EndGrab.Y = 0;
                    if (EndGrab.X > Width - Offset)
                        EndGrab.X = Width - Offset;
                    if (EndGrab.Y > Height - Offset)
                        EndGrab.Y = Height - Offset;
                }
                switch (ToolProperties.CurrentTool)
                {
                    // Freehand strokes and Circle outlines gain one vertex per move event.
                    case ImageTools.Smudge:
                    case ImageTools.Erase:
                        MyDrawPoints.Add(EndGrab);
                        break;
                    case ImageTools.Crop:
                    case ImageTools.Cutout:
                        if (ToolProperties.Shape == ImageCuts.Circle)
                        {
                            MyDrawPoints.Add(EndGrab);
                        }
                        break;
                }
                Invalidate();
            }
            // Listeners get the pointer in screen coordinates on every move, grabbed or not.
            if (OnMove != null)
            {
                int MouseX = e.X;
                int MouseY = e.Y;
                HCPoint Loc = PointToScreen(new HCPoint(MouseX, MouseY));
                OnMove(Loc.X, Loc.Y);
            }
        }
        /// <summary>
        /// Values are clamped to 10..400, so setting 500 stores 400. A changed value is saved to
        /// settings under "ImageZoom" and Refresh resizes the control. Setting the current value
        /// does nothing.
        /// </summary>
        public int Zoom
        {
            get
            {
                return MyZoom;
            }
            set
            {
                if (value < 10)
                {
                    value = 10;
                }
                else if (value > 400)
                {
                    value = 400;
                }
                if (MyZoom != value)
                {
                    MyZoom = value;
                    SoftwareSettings.SetInteger("ImageZoom", MyZoom);
                    SoftwareSettings.Save();
                    Refresh();
                }
            }
        }
        /// <summary>
        /// Sizes the control to the bitmap at the zoom plus the Offset shadow band: a 200 x 100
        /// bitmap at zoom 150 gives 300 + 3 by 150 + 3, which is 303 x 153. Without an image the
        /// control shrinks to 1 x 1. When hosted, Rendering is off during the size change and the
        /// host is asked to invalidate.
        /// </summary>
        public override void Refresh()
        {
            if (Controls.HostControl != null)
            {
                Rendering = false;
                Controls.HostControl.AddInvalidate();
            }
            if (MyImage == null)
            {
                Size = new HCSize(1, 1);
            }
            else
            {
                float Ratio = Zoom / 100.0f;
                int Offset = (int)(2.0f * Ratio);
                Size = new HCSize(Tools.RoundDouble((double)Ratio * MyImage.Bitmap.Width) + Offset, Tools.RoundDouble((double)Ratio * MyImage.Bitmap.Height) + Offset);
            }
            if (Controls.HostControl != null)
            {
                Rendering = true;
            }
        }
        /// <summary>
        /// Paints, in order: a white background, the movie's grid, the shadow band, the image
        /// stretched to the area left of and above the band, and, while grabbed, a preview of the
        /// tool in control pixels.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            e.Graphics.FillFlatRectangle(HCBrush.White, new HCRectangle(0, 0, Width, Height));
            float Ratio = Zoom / 100.0f;
            int Offset = (int)(2.0f * Ratio);
            // Grid spacing follows the zoom and is at least 1, so a movie grid of 10 at zoom 50
            // gives 5. Every tenth line, counted from 0, uses the grid color darkened by 80
            // through Art.Adjust.
            int GridSize = Math.Max(1, (int)(MyMovie.GridSize * Ratio));
            HCPen P1 = new HCPen(MyMovie.GridColor);
            HCPen P2 = new HCPen(Art.Adjust(MyMovie.GridColor, -80));
            for (int x = 0; x <= Width; x += GridSize)
            {
                if ((x / GridSize) % 10 == 0)
                {
                    e.Graphics.DrawLine(P2, x, 0, x, Height);
                }
                else
                {
                    e.Graphics.DrawLine(P1, x, 0, x, Height);
                }
            }
            for (int y = 0; y <= Height; y += GridSize)
            {
                if ((y / GridSize) % 10 == 0)
                {
                    e.Graphics.DrawLine(P2, 0, y, Width, y);
                }
                else
                {
                    e.Graphics.DrawLine(P1, 0, y, Width, y);
                }
            }
            P1.Dispose();
            P2.Dispose();
            // The band is Offset wide along the bottom and right edges. The image is drawn into
            // Width - Offset by Height - Offset, which matches the scaled bitmap size that Refresh
            // computed.
            e.Graphics.FillRectangle(ArtColors.ShadowBrush, 0, Height - Offset, Width, Offset);
            e.Graphics.FillRectangle(ArtColors.ShadowBrush, Width - Offset, 0, Offset, Height);
            HCPath NewPath = new HCPath();
            NewPath.AddRectangle(new HCRectangle(Offset, Height - Offset, Width - Offset - Offset, Offset));
            NewPath.AddRectangle(new HCRectangle(Width - Offset, Offset, Offset, Height - Offset));
            e.Graphics.FillPath(ArtColors.ShadowBrush, NewPath);
            if (MyImage != null)
            {
                // Rough is set for the image draw, and Smooth is restored after it.
                e.Graphics.Rough();
                e.Graphics.DrawImage(MyImage.Bitmap, 0, 0, Width - Offset, Height - Offset);
                e.Graphics.Smooth();
            }
            if (Grabbed)
            {
                switch (ToolProperties.CurrentTool)
                {
                    case ImageTools.Crop:
                    case ImageTools.Cutout:
                        HCPath NewPath2 = new HCPath();
                        // S and E take the smaller and larger coordinates, because OnMouseUp has
                        // not sorted the corners yet during a drag.
                        HCPoint S = StartGrab;
                        HCPoint E = EndGrab;
                        if (StartGrab.X > EndGrab.X)
                        {
                            S.X = EndGrab.X;
                            E.X = StartGrab.X;
                        }
                        if (StartGrab.Y > EndGrab.Y)
                        {
                            S.Y = EndGrab.Y;
                            E.Y = StartGrab.Y;
                        }
                        switch (ToolProperties.Shape)
                        {
                            case ImageCuts.Rectangle:
                                NewPath2.AddRectangle(S.X, S.Y, E.X - S.X, E.Y - S.Y);
                                break;
                            case ImageCuts.Ellipse:
                                NewPath2.AddEllipse(S.X, S.Y, E.X - S.X, E.Y - S.Y);
                                break;
                            case ImageCuts.Circle:
                            case ImageCuts.Region:
                                // Outline previews draw the collected segments plus a rubber-band
                                // line from the last vertex to EndGrab.
                                if (MyDrawPoints.Count > 1)
                                {
                                    HCPoint LastPoint; LastPoint = MyDrawPoints[0];
                                    for (int i = 1; i <= MyDrawPoints.Count - 1; i++)
                                    {
                                        NewPath2.AddLine(LastPoint.X, LastPoint.Y, MyDrawPoints[i].X, MyDrawPoints[i].Y);
                                        LastPoint = MyDrawPoints[i];
                                    }
                                }
                                if (MyDrawPoints.Count > 0)
                                {
                                    e.Graphics.DrawLine(ArtColors.GrabBackPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
                                    e.Graphics.DrawLine(ArtColors.GrabPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
                                }
                                break;
                        }
                        e.Graphics.DrawPath(ArtColors.GrabBackPen, NewPath2);
                        e.Graphics.DrawPath(ArtColors.GrabPen, NewPath2);
                        break;
                    // Box, line and circle previews go through PaintEdit in control pixels. The
                    // box preview is closed here.
                    case ImageTools.DrawBox:
                        HCPath Path = new HCPath();
                        Path.AddLine(StartGrab.X, StartGrab.Y, EndGrab.X, StartGrab.Y);
                        Path.AddLine(EndGrab.X, EndGrab.Y, StartGrab.X, EndGrab.Y);
                        Path.CloseAllFigures();
                        PaintEdit(e.Graphics, Path);
                        break;
                    case ImageTools.DrawLine:
                        HCPath LinePath = new HCPath();
                        LinePath.AddLine(StartGrab.X, StartGrab.Y, EndGrab.X, EndGrab.Y);
                        PaintEdit(e.Graphics, LinePath);
                        break;
                    case ImageTools.DrawCircle:
                        HCPath Path2 = new HCPath();
                        Path2.AddEllipse(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y);
                        PaintEdit(e.Graphics, Path2);
                        break;
                    case ImageTools.Draw:
                    case ImageTools.Smudge:
                        if (MyDrawPoints.Count > 1)
                        {
                            HCPath Path3 = new HCPath();
                            HCPoint LastPoint; LastPoint = MyDrawPoints[0];
                            for (int i = 1; i <= MyDrawPoints.Count - 1; i++)
                            {
                                Path3.AddLine(LastPoint.X, LastPoint.Y, MyDrawPoints[i].X, MyDrawPoints[i].Y);
                                LastPoint = MyDrawPoints[i];
                            }
                            PaintEdit(e.Graphics, Path3);
                        }
                        if (MyDrawPoints.Count > 0)
                        {
                            e.Graphics.DrawLine(ArtColors.GrabBackPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
                            e.Graphics.DrawLine(ArtColors.GrabPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
                        }
                        break;
                    // Erase previews use PaintErase's white translucent pen over the shown image.
                    case ImageTools.Erase:
                        if (MyDrawPoints.Count > 1)
                        {
                            HCPath Path3 = new HCPath();
                            HCPoint LastPoint; LastPoint = MyDrawPoints[0];
                            for (int i = 1; i <= MyDrawPoints.Count - 1; i++)
                            {
                                Path3.AddLine(LastPoint.X, LastPoint.Y, MyDrawPoints[i].X, MyDrawPoints[i].Y);
                                LastPoint = MyDrawPoints[i];
                            }
                            PaintErase(e.Graphics, Path3);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Draws a preview outline with the tool's border pen, its width scaled by the zoom: a
        /// width of 4 at zoom 150 is drawn 6 pixels wide. When no border would be visible, it falls
        /// back to the grab pens so the shape still shows.
        /// </summary>
        private void PaintEdit(HCGraphics Canvas, HCPath Path)
        {
            if (MyToolProperties.BorderWidth > 0)
            {
                if (MyToolProperties.BorderColor.A > 0 && MyToolProperties.BorderType != BorderTypes.None)
                {
                    float Ratio = Zoom / 100.0f;
                    HCPen P = new HCPen(MyToolProperties.BorderColor, MyToolProperties.BorderWidth * Ratio);
                    P.LineJoin = LineJoin.MiterClipped;
                    P.MiterLimit = 1.0f;
                    P.DashStyle = MyToolProperties.BorderType;
                    Canvas.DrawPath(P, Path);
                    P.Dispose();
                    return;
                }
            }
            Canvas.DrawPath(ArtColors.GrabBackPen, Path);
            Canvas.DrawPath(ArtColors.GrabPen, Path);
        }
        /// <summary>
        /// Strokes the path in white with alpha equal to Opacity, truncated to an int, times 2.55
        /// and rounded, so an opacity of 40 gives 102. The pen width is the tool width multiplied
        /// by the zoom ratio.
        /// </summary>
        private void PaintErase(HCGraphics Canvas, HCPath Path)
        {
            float Ratio = Zoom / 100.0f;
            int A = (int)Math.Round((double)((int)(MyToolProperties.Opacity) * 2.55f));
            HCPen P = new HCPen(new HCColor(A, HCColors.White), MyToolProperties.Width * Ratio);
            P.LineJoin = LineJoin.MiterClipped;
            P.MiterLimit = 1.0f;
            Canvas.DrawPath(P, Path);
            P.Dispose();
        }
    }
}
