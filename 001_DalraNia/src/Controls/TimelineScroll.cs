/*
 * Shows a timeline: a TimeLineLabels control inside a clipping container, with a horizontal and a
 * vertical ScrollPlus bar. The vertical bar moves the whole labels control by setting its Top. The
 * horizontal bar only shifts its TimeLineLeft, so the label column of width LabelWidth stays put.
 * Adjust recomputes both bar ranges when the labels resize, the scroll width changes or the panel
 * resizes. Edit, drop and scroll events from the labels are passed on to listeners, and the
 * navigation methods change the current time held through LocalChange for the labels' movie.
 */
#pragma warning disable 109

using PeldeLia;
using DalraNia;
using LordaNo;
using LordaNo.Animation;
using PeldeLia.Utilities;

namespace DalraNia.Controls
{
    class TimelineScroll : HCControl
    {
        /// <summary>
        /// MyLabels sits inside the clipping MyScrollLabels, so the parts pushed above the viewport
        /// by a negative Top are hidden.
        /// </summary>
        public TimelineScroll()
        {
            IsSolid = true;
            Controls.Add(MyScrollLabels);

            MyHScroll.SmallChange = 40;

            MyVScroll.OnValueChanged += MyVScroll_ValueChanged;
            MyHScroll.OnValueChanged += MyHScroll_ValueChanged;
            MyScrollLabels.Controls.Add(MyLabels);
            Controls.Add(MyVScroll);
            Controls.Add(MyHScroll);
            MyScrollLabels.ClipBounds = true;
            MyLabels.SizeChanged += MyLabels_SizeChanged;
            MyLabels.OnShow += MyLabels_OnShow;
            MyLabels.OnScrollToTime += MyLabels_OnScrollToTime;
            MyLabels.OnEditSprite += MyLabels_OnEditSprite;
            MyLabels.OnEditFrame += MyLabels_OnEditFrame;
            MyLabels.OnDropLibraryItem += MyLabels_OnDropLibraryItem;
            MyLabels.MouseDrag += MyLabels_MouseDrag;
            MyLabels.OnScroll += MyLabels_OnScroll;
            MyLabels.OnScrollWidthChanged += MyLabels_OnScrollWidthChanged;
            AllowWheel = true;
        }

        public event VSprite OnEditSprite;
        public event VEmpty OnEditFrame;
        public event VObjectObject OnDropLibraryItem;
        public event VInt OnScroll;

      	/// <summary>
      	/// Setting the zoom scrolls the horizontal bar again so the current time stays in view at
      	/// the new scale.
      	/// </summary>
      	public int Zoom
        {
            get
            {
                return MyLabels.Zoom;
            }
            set
            {
                MyLabels.Zoom = value;
                MyLabels_OnScrollToTime();
            }
        }

        void MyLabels_OnScrollWidthChanged()
        {
            OnResize();
        }

        void MyLabels_OnScroll(int Value)
        {
            MyHScroll.Value += Value;
        }

        /// <summary>
        /// r is the visible viewport in the labels' own coordinates, because MyLabels.Top is minus
        /// the vertical offset. Dragging up to 20 pixels above or below it scrolls by half the
        /// distance: 10 pixels above scrolls up 5. Farther out, or only sideways, nothing scrolls.
        /// </summary>
        void MyLabels_MouseDrag(object Value, HCMouseEvent e)
        {
            HCRectangle r = new HCRectangle(-MyLabels.Left, -MyLabels.Top, MyScrollLabels.Width, MyScrollLabels.Height);

            if (e.X < r.Left || e.Y < r.Top || e.X > r.Right || e.Y > r.Bottom)
            {
                Rendering = false;
                if (e.Y < r.Top && e.Y > r.Top - 20)
                {
                    VerticalValue -= (r.Top - e.Y) / 2;
                }
                if (e.Y > r.Bottom && e.Y < r.Bottom + 20)
                {
                    VerticalValue += (e.Y - r.Bottom) / 2;
                }
                Rendering = true;
            }
        }

        void MyLabels_OnEditFrame()
        {
            if (OnEditFrame != null)
            {
                OnEditFrame();
            }
        }

        void MyLabels_OnDropLibraryItem(object Value1, object Value2)
        {
            if (OnDropLibraryItem != null)
            {
                OnDropLibraryItem(Value1, Value2);
            }
        }

        void MyLabels_OnEditSprite(Sprite NewSprite)
        {
            if (OnEditSprite != null)
            {
                OnEditSprite(NewSprite);
            }
        }

        /// <summary>
        /// Clamps to the range 0 to Maximum and forces 0 while the bar is hidden, so callers may
        /// add or subtract freely.
        /// </summary>
        int VerticalValue
        {
            get
            {
                return MyVScroll.Value;
            }
            set
            {
                if (value < 0) value = 0;
                if (value > MyVScroll.Maximum) value = MyVScroll.Maximum;
                if (!MyVScroll.Visible) value = 0;
                MyVScroll.Value = value;
            }
        }

        public override void OnMouseWheel(HCMouseEvent e)
        {
            // Integer division: a Delta of 120 moves 10 SmallChange steps, and a Delta under 12
            // moves nothing. A positive Delta scrolls up.
            VerticalValue -= e.Delta / 12 * MyVScroll.SmallChange;
        }

        public void ScrollToTime()
        {
            MyLabels_OnScrollToTime();
        }

        void MyLabels_OnScrollToTime()
        {
            MyLabels.ScrollToTime(MyHScroll, LocalChange.Get(MyLabels.Movie).Time);
        }

        /// <summary>
        /// Brings a shown child into view. If its bottom would fall below the viewport, that bottom
        /// is aligned with the viewport's bottom edge; for a viewport of 300, bounds 400 to 420 and
        /// offset 0, the offset becomes 120. The top is aligned only when the child lies wholly
        /// above the viewport, not when it is partly visible.
        /// </summary>
        void MyLabels_OnShow(HCControl Value)
        {
            HCRectangle b = Value.Bounds;

            if (b.Top - MyVScroll.Value > MyScrollLabels.Height - b.Height)
            {
                MyVScroll.Value = b.Bottom - MyScrollLabels.Height;
            }
            else
            {
                if (b.Bottom - MyVScroll.Value < 0)
                {
                    MyVScroll.Value = b.Top;
                }
            }
        }


        public void GoToStart()
        {
            MyHScroll.Value = 0;
            LocalChange.Get( MyLabels.Movie ).Time = 0;
        }

        /// <summary>
        /// The time jumps to the scene's last time, but the bar goes to its maximum rather than
        /// scrolling to that time.
        /// </summary>
        public void GoToEnd()
        {
            MyHScroll.Value = MyHScroll.Maximum;
            LocalChange.Get( MyLabels.Movie ).Time = MyLabels.Movie.CurrentScene.LastTime;
        }

        /// <summary>
        /// The time is capped at CommonSettings.TimeLineMaxFrame, and the bar follows the new time.
        /// </summary>
        public void GoForward()
        {
            if (LocalChange.Get( MyLabels.Movie ).Time < CommonSettings.TimeLineMaxFrame)
            {
                LocalChange.Get( MyLabels.Movie ).Time += 1;
                MyLabels.ScrollToTime( MyHScroll, LocalChange.Get( MyLabels.Movie ).Time );
            }
        }

        public void GoBackward()
        {
            if (LocalChange.Get( MyLabels.Movie ).Time > 0)
            {
                LocalChange.Get( MyLabels.Movie ).Time -= 1;
                MyLabels.ScrollToTime( MyHScroll, LocalChange.Get( MyLabels.Movie ).Time );
            }
        }

        /// <summary>
        /// Unlike GoToStart, this moves only the view and leaves the current time alone.
        /// </summary>
        public void GoToBeginning()
        {
            MyHScroll.Value = 0;
        }

        public void IncreaseTime()
        {
            TimeLine.IncreaseTime(MyHScroll);
        }

        public void DecreaseTime()
        {
            TimeLine.DecreaseTime(MyHScroll);
        }


    	/// <summary>
    	/// Rendering is off while the labels shift, so one redraw shows the new position.
    	/// </summary>
    	private void MyHScroll_ValueChanged(object sender)
        {
            Rendering = false;
            MyLabels.TimeLineLeft = -MyHScroll.Value;
            Invalidate();
            if (OnScroll != null)
            {
                OnScroll(MyHScroll.Value);
            }
            Rendering = true;
        }

        private void MyVScroll_ValueChanged(object sender)
        {
            Rendering = false;
            MyLabels.Top = -MyVScroll.Value;
            Invalidate();
            Rendering = true;
        }

        private void MyLabels_SizeChanged(object sender)
        {
            Adjust();
        }

        /// <summary>
        /// v is how far the labels extend below the area above the horizontal bar. With labels 500
        /// high, a panel 320 high and a 20-pixel bar, Maximum becomes 200. The current value is
        /// pulled back inside the new range before it is applied.
        /// </summary>
        private void Adjust()
        {
            bool vchange = MyVScroll.Visible;
            int v = MyLabels.Height - Height + Tools.HScrollHeight;
            if (v > 0)
            {
                MyVScroll.Visible = true;
                MyVScroll.Maximum = v;
            }
            else
            {
                MyVScroll.Visible = false;
                MyVScroll.Maximum = 0;
            }
            if (MyVScroll.Value > MyVScroll.Maximum)
            {
                MyVScroll.Value = MyVScroll.Maximum;
            }
            MyLabels.Top = -MyVScroll.Value;

            int r = 0;

            if (MyVScroll.Visible)
            {
                r = Tools.VScrollWidth;
            }


            // The horizontal range also counts the fixed label column and, when shown, the
            // vertical bar's width. If there is no overflow, the bar is disabled rather than
            // hidden.
            int h = MyLabels.TimeLineWidth - Width + LabelWidth + r;
            if (h > 0)
            {
                MyHScroll.Enabled = true;
                MyHScroll.Maximum = h;
            }
            else
            {
                MyHScroll.Enabled = false;
                MyHScroll.Maximum = 0;
            }
            if (MyHScroll.Value > MyHScroll.Maximum)
            {
                MyHScroll.Value = MyHScroll.Maximum;
            }

            MyLabels.TimeLineLeft = -MyHScroll.Value;
            // A change in vertical bar visibility changes the usable width, so the layout and
            // ranges are recomputed through OnResize.
            if (vchange != MyVScroll.Visible)
            {
                OnResize();
            }
        }


        public TimeLineLabels TimeLine
        {
            get
            {
                return MyLabels;
            }
        }

        /// <summary>
        /// Width of the fixed label column; the horizontal bar starts at this x.
        /// </summary>
        int LabelWidth = 225;
        TimeLineLabels MyLabels = new TimeLineLabels();
        ScrollPlus MyHScroll = new ScrollPlus();
        ScrollPlus MyVScroll = new ScrollPlus();
        ControlNoSelect MyScrollLabels = new ControlNoSelect();

		/// <summary>
		/// Resets the vertical scroll to the top before selecting the layer.
		/// </summary>
		public void SelectLayer( LordaNo.Animation.Layer L , bool Rename )
		{
            MyVScroll.Value = 0;
			MyLabels.SelectLayer( L , Rename );
		}

        /// <summary>
        /// When the vertical bar is visible, it takes its width from the viewport and from the
        /// horizontal bar. Its own bounds are set even when hidden.
        /// </summary>
        protected override void OnResize()
        {
            if (MyVScroll.Visible)
            {
                MyScrollLabels.Bounds = new HCRectangle(0, 0, Width - Tools.VScrollWidth, Height - Tools.HScrollHeight);
                MyHScroll.Bounds = new HCRectangle(LabelWidth, Height - Tools.HScrollHeight,
                             Width - LabelWidth - Tools.VScrollWidth, Tools.HScrollHeight);
            }
            else
            {
                MyScrollLabels.Bounds = new HCRectangle(0, 0, Width, Height - Tools.HScrollHeight);
                MyHScroll.Bounds = new HCRectangle(LabelWidth, Height - Tools.HScrollHeight,
                             Width - LabelWidth, Tools.HScrollHeight);

            }
            MyVScroll.Bounds = new HCRectangle(Width - Tools.VScrollWidth, 0, Tools.VScrollWidth, Height - Tools.HScrollHeight);
            Adjust();
        }

        /// <summary>
        /// Fills the bottom strip, including the corner under the label column that the horizontal
        /// bar does not cover, before base renders the children.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(220),
                    0, Height - Tools.HScrollHeight, Width, Tools.HScrollHeight);
            base.OnRender( e );
        }
    }
}
