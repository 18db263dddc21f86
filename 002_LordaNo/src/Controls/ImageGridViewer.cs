/*
 * Lays out the images of an ImageGrid as equal cells, paints them inside an optional filled and
 * bordered frame, and reports which cell was clicked. OnResize repeats the painting layout only to
 * find the total grid size, from which it sets the scrollbar's range and visibility. DrawGridImage
 * recomputes every cell on each paint and stores the cells in MyBoxes. The mouse handlers hit-test
 * against those stored cells, so hover and click only work after a first paint. ZoomY scales every
 * measure, and the scroll value shifts the grid along the axis it scrolls on.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    /// <summary>
    /// A image grid viewer.
    /// </summary>
    public class ImageGridViewer : HCControl
    {
        private string MyScriptId;
        /// <summary>
        /// Created for every arrangement, but only the two scroll arrangements add it as a child
        /// control. The other arrangements still read its Value when painting, so ScrollX and
        /// ScrollY can move them without a visible bar.
        /// </summary>
        private ScrollPlus MyScroll = new ScrollPlus();
        private VObjectInt MyClick;
        private ImageGrid MyImageGrid;
        /// <summary>
        /// Cell rectangles from the last paint, one per image in list order, including cells
        /// outside the visible area; null until the first paint.
        /// </summary>
        private HCRectangle[] MyBoxes;
        private Library MyLibrary;
        private double MyZoomY = 1;
        private double MyOpacity = 100;
        /// <summary>
        /// Index of the hovered cell, or -1 when none is hovered.
        /// </summary>
        private int MyCurrentOver = -1;
        /// <summary>
        /// Index of the cell under the pointer when the button went down, or -1 when there is none.
        /// </summary>
        private int MyCurrentPress = -1;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public ImageGridViewer(ImageGrid NewImageGrid, Library NewLibrary)
        {
            MyLibrary = NewLibrary;
            MyImageGrid = NewImageGrid;
            if (NewImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll || NewImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
            {
                Controls.Add(MyScroll);
                MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
            }
        }

        /// <summary>
        /// Called when an item in viewer was clicked.
        /// </summary>
        public event VObjectInt OnClick
        {
            add { this.MyClick = (VObjectInt)Delegate.Combine(this.MyClick, value); }
            remove { this.MyClick = (VObjectInt)Delegate.Remove(this.MyClick, value); }
        }


        /// <summary>
        /// Gets the Image Grid.
        /// </summary>
        public ImageGrid Grid
        {
            get { return MyImageGrid; }
        }

        public ImageList ImageList
        {
            get { return MyImageGrid.ImageList; }
        }

        public double ZoomY
        {
            get { return MyZoomY; }
            // When the grid does not scale its image size, the zoom is held at 1 and the value
            // written is ignored.
            set { if (MyImageGrid.ScaleImageSize) { MyZoomY = value; } else { MyZoomY = 1; } }
        }

        public double Opacity
        {
            get { return MyOpacity; }
            set { MyOpacity = value; }
        }

        private void MyScroll_OnValueChanged(object Value)
        {
            Invalidate();
        }

        /// <summary>
        /// Gets or sets the scipt id.
        /// </summary>
        public string ScriptId
        {
            get { return MyScriptId; }
            set { this.MyScriptId = value; }
        }

        /// <summary>
        /// Takes the first stored cell that contains the pointer; with no stored cells or no match,
        /// nothing is hovered.
        /// </summary>
        public override void OnMouseMove(HCMouseEvent e)
        {
            if (MyBoxes != null)
            {
                for (int A = 0; A < MyBoxes.Length; A++)
                {
                    if (MyBoxes[A].Contains(e.X, e.Y))
                    {
                        CurrentOver = A;
                        return;
                    }
                }
            }
            CurrentOver = -1;
        }

        public override void OnMouseDown(HCMouseEvent e)
        {
            // Remembers the hovered cell at press time so that OnMouseUp can check the release
            // happens on the same cell.
            CurrentPress = MyCurrentOver;
        }

        public override void OnMouseUp(HCMouseEvent e)
        {
            // A click fires only when press and release land on the same cell: pressing on cell 2
            // and releasing on cell 3 raises nothing. The press is cleared afterwards in every
            // case.
            if (CurrentPress == CurrentOver && CurrentPress > -1)
            {
                if (MyClick != null)
                {
                    MyClick(this, CurrentPress);
                }
            } 
            CurrentPress = -1;
        }

        public override void OnMouseLeave()
        {
            CurrentOver = -1;
        }
        
        /// <summary>
        /// Hover changes always switch the cursor between hand and arrow, but they repaint only
        /// when the grid uses mouse-over borders.
        /// </summary>
        int CurrentOver
        {
            get { return MyCurrentOver; }
            set
            {
                if (MyCurrentOver != value)
                {
                    MyCurrentOver = value;
                    if (MyImageGrid.UseMouseOver)
                    {
                        Invalidate();
                    }
                    if (MyCurrentOver == -1)
                    {
                        Cursor = HCCursor.Arrow;
                    }
                    else
                    {
                        Cursor = HCCursor.Hand;
                    }
                }
            }
        }

        /// <summary>
        /// Any change repaints, because the pressed cell gets its own border colour.
        /// </summary>
        int CurrentPress
        {
            get { return MyCurrentPress; }
            set
            {
                if (MyCurrentPress != value)
                {
                    MyCurrentPress = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Only the horizontal arrangements scroll on X; for the others the getter returns 0 and
        /// the setter does nothing. ScrollY mirrors this for the vertical arrangements.
        /// </summary>
        public int ScrollX
        {
            get
            {
                if (this.MyImageGrid.ArrangeType == GridArrangeTypes.Horizontal || this.MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll)
                {
                    return MyScroll.Value;
                }
                return 0;
            }
            set
            {
                if (this.MyImageGrid.ArrangeType == GridArrangeTypes.Horizontal || this.MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll)
                {
                    MyScroll.Value = value;
                }
            }
        }

        public int ScrollY
        {
            get
            {
                if (this.MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || this.MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
                {
                    return MyScroll.Value;
                }
                return 0;
            }
            set
            {
                if (this.MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || this.MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
                {
                    MyScroll.Value = value;
                }
            }
        }

        /// <summary>
        /// Measures the whole grid with the same insets and wrapping rules as painting, then sets
        /// the scrollbar range to the overflow. For example, a content height of 500 in a 200-high
        /// area gives a Maximum of 300. Cell positions here start at 0 instead of the area's
        /// corner, because only the total size matters.
        /// </summary>
        protected override void OnResize()
        {
            if (Width > 0 && Height > 0)
            {
                HCRectangle ClientRect = new HCRectangle(0, 0, Width, Height);
                HCRectangle OutsideBox = ClientRect;
                int BorderSpace = 0;
                if (MyImageGrid.BorderType != BorderTypes.None)
                {
                    // Half the zoomed border width, so the stroke drawn on the path lies inside
                    // the control. With BorderWidth 4 and ZoomY 1 this is 2; with BorderWidth 5
                    // the 2.5 rounds to even, giving 2.
                    BorderSpace = (int)Math.Round(ZoomY * (MyImageGrid.BorderWidth) * 0.5);
                    OutsideBox = new HCRectangle(OutsideBox.Left + BorderSpace, OutsideBox.Top + BorderSpace, OutsideBox.Width - BorderSpace - BorderSpace, OutsideBox.Height - BorderSpace - BorderSpace);
                }

                if (MyImageGrid.BorderType != BorderTypes.None)
                {

                    // A second inset by the same amount, matching OnRender, which insets once to
                    // place the border path and again after drawing it.
                    OutsideBox = new HCRectangle(OutsideBox.Left + BorderSpace, OutsideBox.Top + BorderSpace, OutsideBox.Width - BorderSpace - BorderSpace, OutsideBox.Height - BorderSpace - BorderSpace);
                }
                // Padding plus one pixel is removed from every side before the cells are laid out,
                // as DrawGridImage also does.
                int Space = (int)Math.Round(MyImageGrid.Padding * ZoomY);
                OutsideBox = new HCRectangle(OutsideBox.Left + 1 + Space, OutsideBox.Top + 1 + Space, OutsideBox.Width - 1 - Space - Space, OutsideBox.Height - 1 - Space - Space);
                ImageList L = MyImageGrid.ImageList;
                int TotalWidth = 0;
                int TotalHeight = 0;
                HCRectangle DestRect;
                if (L.Count > 0)
                {
                    int X = 0;
                    int Y = 0;
                    int AddWidth;
                    int AddHeight;

                    // Every cell has the same zoomed size, so the grid's extent depends only on
                    // the image count and the wrapping.
                    AddWidth = (int)Math.Round(MyImageGrid.ImageWidth * ZoomY);
                    AddHeight = (int)Math.Round(MyImageGrid.ImageHeight * ZoomY);
                    int AddSpace = (int)Math.Round(MyImageGrid.ImageSpacing * ZoomY);
                    for (int A = 0; A < L.Count; A++)
                    {
                        DestRect = new HCRectangle(X, Y, AddWidth, AddHeight);
                        if (DestRect.Right > TotalWidth) { TotalWidth = DestRect.Right; }
                        if (DestRect.Bottom > TotalHeight) { TotalHeight = DestRect.Bottom; }
                        // The vertical arrangements fill a row from left to right and wrap
                        // downward. For example, with a width of 300, cell width 80 and spacing
                        // 10, X takes the values 0, 90, 180 and then 270, and 270 > 220 starts a
                        // new row, giving three cells per row. VerticalScroll also reserves the
                        // scrollbar's width.
                        if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
                        {
                            X += AddWidth + AddSpace;
                            if (X > Math.Max(0, OutsideBox.Width - (MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll ? Tools.VScrollWidth : 0)) - AddWidth)
                            {
                                X = 0;
                                Y += AddHeight + AddSpace;
                            }
                        }
                        else
                        {
                            // The horizontal arrangements fill a column from top to bottom and
                            // wrap to the right.
                            Y += AddHeight + AddSpace;
                            if (Y > OutsideBox.Height - AddHeight)
                            {
                                Y = 0;
                                X += AddWidth + AddSpace;
                            }
                        }
                    }
                }
                // The scroll arrangements place the bar along the right or bottom edge of the
                // inner area and show it only when the content overflows.
                if (MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
                {
                    int ScrollWidth = Tools.VScrollWidth;
                    MyScroll.Bounds = new HCRectangle(OutsideBox.Right - ScrollWidth, OutsideBox.Top, ScrollWidth, OutsideBox.Height);
                    if (TotalHeight > OutsideBox.Height)
                    {
                        MyScroll.Maximum = TotalHeight - OutsideBox.Height;
                        MyScroll.Visible = true;
                    }
                    else
                    {
                        MyScroll.Maximum = 0;
                        MyScroll.Visible = false;
                    }
                }
                else if (MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll)
                {
                    int ScrollHeight = Tools.HScrollHeight;
                    MyScroll.Bounds = new HCRectangle(OutsideBox.Left, OutsideBox.Bottom - ScrollHeight, OutsideBox.Width, ScrollHeight);
                    if (TotalWidth > OutsideBox.Width)
                    {
                        MyScroll.Maximum = TotalWidth - OutsideBox.Width;
                        MyScroll.Visible = true;
                    }
                    else
                    {
                        MyScroll.Maximum = 0;
                        MyScroll.Visible = false;
                    }
                }
                // The plain arrangements keep the bar hidden but still set its range, which limits
                // how far ScrollX or ScrollY can shift the grid.
                if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical)
                {
                    if (TotalHeight > OutsideBox.Height)
                    {
                        MyScroll.Maximum = TotalHeight - OutsideBox.Height;
                        MyScroll.Visible = false;
                    }
                    else
                    {
                        MyScroll.Maximum = 0;
                        MyScroll.Visible = false;
                    }
                }
                else if (MyImageGrid.ArrangeType == GridArrangeTypes.Horizontal)
                {
                    if (TotalWidth > OutsideBox.Width)
                    {
                        MyScroll.Maximum = TotalWidth - OutsideBox.Width;
                        MyScroll.Visible = false;
                    }
                    else
                    {
                        MyScroll.Maximum = 0;
                        MyScroll.Visible = false;
                    }
                }
            }
        }

        public override void OnRender(HCEvent e)
        {
            if (Width > 0 && Height > 0)
            {
                e.Graphics.SaveState();
                HCRectangle ClientRect = new HCRectangle(0, 0, Width, Height);
                // Clips to the control so that a thick border or an overflowing cell cannot paint
                // outside it.
                e.Graphics.ClipRectangle(ClientRect, GraphicsClipTypes.Replace);

                HCRectangle OutsideBox = ClientRect;
                int BorderSpace = 0;
                if (MyImageGrid.BorderType != BorderTypes.None)
                {
                    BorderSpace = (int)Math.Round(ZoomY * (MyImageGrid.BorderWidth) * 0.5); 
                    OutsideBox = new HCRectangle(OutsideBox.Left + BorderSpace, OutsideBox.Top + BorderSpace, OutsideBox.Width - BorderSpace - BorderSpace, OutsideBox.Height - BorderSpace - BorderSpace);
                }
                //Draw Outside Fill Area
                HCPath MyPath = new HCPath();
                // The path is built from the box's top and bottom edges and then closed, and it is
                // used both for the fill and for the border stroke.
                MyPath.AddLine(OutsideBox.Left, OutsideBox.Top, OutsideBox.Right, OutsideBox.Top);
                MyPath.AddLine(OutsideBox.Right, OutsideBox.Bottom, OutsideBox.Left, OutsideBox.Bottom);
                MyPath.CloseAllFigures();

                if (MyImageGrid.FillType != BasicFillTypes.None)
                {
                    HCBrush MyBrush = null;
                    if (MyImageGrid.FillType == BasicFillTypes.Solid) { MyBrush = new HCBrush(MyImageGrid.Color); }
                    e.Graphics.FillPath(MyBrush, MyPath);
                    MyBrush.Dispose();
                }

                //Draw Outside Border
                if (MyImageGrid.BorderType != BorderTypes.None)
                {
                    HCPen MyPen = new HCPen(MyImageGrid.BorderColor, (float)ZoomY * MyImageGrid.BorderWidth);
                    MyPen.DashStyle = MyImageGrid.BorderType;
                    e.Graphics.DrawPath(MyPen, MyPath);
                    MyPen.Dispose();
                    // After the border is drawn, the box shrinks by the same half-width again, so
                    // images start clear of the stroke.
                    OutsideBox = new HCRectangle(OutsideBox.Left + BorderSpace, OutsideBox.Top + BorderSpace, OutsideBox.Width - BorderSpace - BorderSpace, OutsideBox.Height - BorderSpace - BorderSpace);
                }
                if (MyImageGrid.ImageList.Count > 0)
                {
                    DrawGridImage(e.Graphics, OutsideBox);
                }
                e.Graphics.RestoreState();
            }
            base.OnRender(e);
        }

        private void DrawGridImage(HCGraphics Canvas, HCRectangle Box)
        {
            int Space = (int)Math.Round(MyImageGrid.Padding * ZoomY);
            HCRectangle OutsideBox = Box;
            // Removes padding plus one pixel from each side, then the scrollbar's width or height
            // for the scroll arrangements, and finally clamps negative sizes to 0.
            Box = new HCRectangle(Box.Left + 1 + Space, Box.Top + 1 + Space, Box.Width - 1 - Space - Space, Box.Height - 1 - Space - Space);
            if (MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
            {
                int ScrollWidth = Tools.VScrollWidth;
                Box = new HCRectangle(Box.Left, Box.Top, Box.Width - ScrollWidth, Box.Height);
            }
            else if (MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll)
            {
                int ScrollHeight = Tools.HScrollHeight;
                Box = new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height - ScrollHeight);
            }
            if (Box.Width < 0) { Box.Width = 0; }
            if (Box.Height < 0) { Box.Height = 0; }
            ImageList L = MyImageGrid.ImageList;
            // The image area is clipped, and the state is restored at the end so that the caller's
            // clip is back in place.
            Canvas.SaveState();            
            Canvas.ClipRectangle(Box, GraphicsClipTypes.Replace);
            // Reallocated on every paint so that hit-testing always matches the current image
            // count and layout.
            MyBoxes = new HCRectangle[L.Count];
            if (L.Count > 0)
            {
                int X = Box.Left;
                int Y = Box.Top;
                // The scroll value moves the starting corner backward along the scroll axis, so
                // scrolling by 50 draws the first row 50 pixels above the top of the area.
                if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
                {
                    Y -= MyScroll.Value;
                }
                else if (MyImageGrid.ArrangeType == GridArrangeTypes.Horizontal || MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll)
                {
                    X -= MyScroll.Value;
                }
                HCRectangle DestRect;
                int AddWidth;
                int AddHeight;

                AddWidth = (int)Math.Round(MyImageGrid.ImageWidth * ZoomY);
                AddHeight = (int)Math.Round(MyImageGrid.ImageHeight * ZoomY);
                int AddSpace = (int)Math.Round(MyImageGrid.ImageSpacing * ZoomY);
                HCImage I;
                for (int A = 0; A < L.Count; A++)
                {
                    DestRect = new HCRectangle(X, Y, AddWidth, AddHeight);
                    MyBoxes[A] = DestRect;
                    // Images are fetched and drawn only for cells that overlap the visible area;
                    // cells that are not drawn still keep their rectangles in MyBoxes.
                    if (DestRect.IntersectsWith(Box))
                    {
                        I = Sprite.GetImage(MyImageGrid, this.MyLibrary, A);
                        Canvas.SaveState();
                        // For the image itself, the clip is widened to the box from before padding
                        // was removed, and then restored.
                        Canvas.ClipRectangle(OutsideBox, GraphicsClipTypes.Replace);
                        Sprite.DrawImage(Canvas, I, DestRect, MyImageGrid.ImageScale, 1);
                        Canvas.RestoreState();
                        // While any cell is pressed, no hover border is drawn anywhere. Both the
                        // press border and the hover border also require the grid's outer border
                        // type to be other than None.
                        if (MyCurrentPress > -1)
                        {
                            if (A == MyCurrentPress && MyImageGrid.BorderType != BorderTypes.None)
                            {
                                HCPen MyPen = new HCPen(MyImageGrid.BorderImagePressColor, (float)ZoomY * MyImageGrid.BorderImageWidth);
                                MyPen.DashStyle = MyImageGrid.BorderImagePressType;
                                Canvas.DrawRectangle(MyPen, DestRect);
                                MyPen.Dispose();
                            }
                        }
                        else if (MyCurrentOver > -1 && MyImageGrid.UseMouseOver && A == MyCurrentOver && MyImageGrid.BorderType != BorderTypes.None)
                        {
                            HCPen MyPen = new HCPen(MyImageGrid.BorderImageOverColor, (float)ZoomY * MyImageGrid.BorderImageWidth);
                            MyPen.DashStyle = MyImageGrid.BorderImageOverType;
                            Canvas.DrawRectangle(MyPen, DestRect);
                            MyPen.Dispose();
                        }
                    }
                    // The same wrapping as in OnResize, measured against the inner box's right or
                    // bottom edge, so columns or rows restart at the box's left or top.
                    if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
                    {
                        X += AddWidth + AddSpace;
                        if (X > Box.Right - AddWidth)
                        {
                            X = Box.Left;
                            Y += AddHeight + AddSpace;
                        }
                    }
                    else
                    {
                        Y += AddHeight + AddSpace;
                        if (Y > Box.Bottom - AddHeight)
                        {
                            Y = Box.Top;
                            X += AddWidth + AddSpace;
                        }
                    }
                }
            }
            Canvas.RestoreState();
        }

    }
}
