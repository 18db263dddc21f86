/*
 * Shows one TimelineMoviePlayer inside a holder that can scroll it when the movie is laid out as a
 * document. In VerticalDocument mode the player fills the width left of a vertical scroll bar and
 * takes its height from the movie's aspect ratio; HorizontalDocument is the same turned sideways,
 * with the scroll bar along the bottom. Moving the scroll bar shifts the player by the negative
 * scroll value. Setting Control or Scale resets the offset to zero and reruns OnResize, so size,
 * scroll range and offset always start again together.
 */
#region Using Directives


using LordaNo;
using LordaNo.Animation;
using PeldeLia;

#endregion

namespace DalraNia.Controls
{
    public class TimelineMoviePlayerHolder : HCControl
    {
        #region Private Members
        private ScrollPlus MyScroll = new ScrollPlus();
        private TimelineMoviePlayer MyControl;
        private MovieScale MyScale;
        #endregion

        #region Constructor
        public TimelineMoviePlayerHolder()
        {
            // Child controls that run past the holder's edges are clipped, which is what lets the
            // scrolled player show only its visible part.
            IsSolid = true;
            ClipBounds = true;

            Controls.Add(MyScroll);
            // The scroll bar stays hidden until Scale picks one of the two document modes.
            MyScroll.Visible = false;
            MyScroll.OnValueChanged += MyScroll_OnValueChanged;
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// A scroll value of 40 in vertical mode sets Top to -40, moving the player up so that its
        /// 40th row sits at the holder's top edge. In any other mode the value is ignored.
        /// </summary>
        private void MyScroll_OnValueChanged(object Value)
        {
            if (MyControl == null)
            {
                return;
            }
            switch (MyScale)
            {
                case MovieScale.VerticalDocument:
                    MyControl.Top = -MyScroll.Value;
                    break;

                case MovieScale.HorizontalDocument:
                    MyControl.Left = -MyScroll.Value;
                    break;
            }
        }
        #endregion

        #region Public Interface

        public TimelineMoviePlayer Control
        {
            get
            {
                return MyControl;
            }
            set
            {
                // The old player is detached before the new one is added, so the holder never has
                // two players as children.
                if (MyControl != null)
                {
                    Controls.Remove(MyControl);
                }
                MyControl = value;
                if (MyControl != null)
                {
                    MyControl.Left = 0;
                    MyControl.Top = 0;
                    Controls.Add(MyControl);
                }
                MyScroll.Value = 0;
                OnResize();
            }
        }

        public MovieScale Scale
        {
            get
            {
                return MyScale;
            }
            set
            {
                MyScale = value;
                if (MyControl != null)
                {
                    MyControl.Left = 0;
                    MyControl.Top = 0;
                }
                MyScroll.Value = 0;
                // Only the two document modes scroll; every other scale fits the player to the
                // holder, so no scroll bar is needed.
                MyScroll.Visible = (MyScale == MovieScale.VerticalDocument || MyScale == MovieScale.HorizontalDocument);
                OnResize();
            }
        }

        protected override void OnResize()
        {
            if (MyControl != null)
            {
                switch (MyScale)
                {
                    case MovieScale.VerticalDocument:
                        // Worked example: holder 500x300, scroll bar 16 wide, movie 640x480. The
                        // player becomes 484 wide and 484*480/640 = 363 tall, so Diff = 63 and the
                        // scroll range is 0..63.
                        int ScrollWidth = Tools.VScrollWidth;
                        MyControl.Size = new HCSize(Size.Width - ScrollWidth, (int)((Size.Width - ScrollWidth) * (MyControl.Movie.Height / (double)MyControl.Movie.Width)));
                        MyScroll.Bounds = new HCRectangle(Size.Width - ScrollWidth, 0, ScrollWidth, Size.Height);
                        int Diff = MyControl.Height - Size.Height;
                        if (Diff > 0)
                        {
                            MyScroll.Maximum = Diff;
                        }
                        else
                        {
                            // The player fits fully, so the range collapses and any earlier offset
                            // is cleared.
                            MyScroll.Maximum = 0;
                            MyControl.Top = 0;
                        }
                        break;

                    case MovieScale.HorizontalDocument:
                        // Worked example: holder height 300, scroll bar 16 high, movie 640x480.
                        // The player becomes 284 tall and 284/0.75 = 378 wide, and the range is
                        // that width minus the holder width.
                        int ScrollHeight = Tools.HScrollHeight;
                        MyControl.Size = new HCSize(
                            (int)((Size.Height - ScrollHeight) / (MyControl.Movie.Height / (double)MyControl.Movie.Width)),
                            Size.Height - ScrollHeight);
                        MyScroll.Bounds = new HCRectangle(0, Size.Height - ScrollHeight, Size.Width, ScrollHeight);
                        int Diff2 = MyControl.Width - Size.Width;
                        if (Diff2 > 0)
                        {
                            MyScroll.Maximum = Diff2;
                        }
                        else
                        {
                            MyScroll.Maximum = 0;
                            MyControl.Left = 0;
                        }
                        break;

                    default:
                        MyControl.Size = Size;
                        break;
                }
            }
        }
        #endregion
    }
}
