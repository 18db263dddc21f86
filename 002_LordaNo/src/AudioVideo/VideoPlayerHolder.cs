/*
 * Wraps a video player and an on-screen movie control bar in one control, and keeps the two in
 * sync in both directions. Button presses and seeks on the bar drive the player. The player's
 * pause, resume, position, ratio and error callbacks update the bar or re-run the layout, and some
 * are re-raised through this holder's own OnError, OnStopping and OnEnding events with the holder
 * as sender. While the player is hidden, the holder paints a black area, an optional preview image
 * and a play glyph, and a click starts playback once a file name is set. Layout keeps the video at
 * its aspect ratio inside the space above the bar.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using LordaNo.Controls;

namespace LordaNo.AudioVideo
{
    internal class VideoPlayerHolder : HCControl
    {
        /// <summary>
        /// Child player that starts hidden. Play shows it, and so does FileName when AutoPlay is
        /// on. It is hidden again on error, and at the end of playback when a preview image is set.
        /// </summary>
        private VideoPlayer MyVideo = new VideoPlayer();

        /// <summary>
        /// Pixel height kept at the bottom for the control bar while ShowControls is true; OnResize
        /// takes it off the video area.
        /// </summary>
        private int ControlsHeight = 28;
        /// <summary>
        /// Control bar, hidden until ShowControls is set to true.
        /// </summary>
        private MovieControl MyControls = new MovieControl();
        private bool MyShowControls;
        private HCImage MyPreviewImage;
        /// <summary>
        /// How OnRender scales the preview image into the bounds; Fill by default.
        /// </summary>
        private BackImageScale MyPreviewImagescale = BackImageScale.Fill;


        public VideoPlayerHolder()
        {
            Controls.Add(MyVideo);
            Controls.Add(MyControls);
            MyControls.ShowFullscreen = false;
            MyControls.ShowVolume = true;
            MyControls.ShowTime = true;
            MyControls.Visible = false;
            // Bar events go to handlers that act on the player, and the player events below go to
            // handlers that update the bar, so each side reflects actions taken on the other.
            MyControls.OnRestart += new VEmpty(MyControls_OnRestart);
            MyControls.OnPause += new VEmpty(MyControls_OnPause);
            MyControls.OnResume += new VEmpty(MyControls_OnResume);
            MyControls.OnSelectFrame += new VDouble(MyControls_OnSelectFrame);
            MyControls.SetPosition(0, 0);
            MyControls.OnVolumeChanged += new VEmpty(MyControls_OnVolumeChanged);

            // The player passes itself as sender; the handlers that re-raise these events pass
            // this holder instead.
            MyVideo.OnError += new VObjectString(MyVideo_OnError);
            MyVideo.OnStopping += new VObject(MyVideo_OnStopping);
            MyVideo.OnEnding += new VObject(MyVideo_OnEnding);
            MyVideo.OnPositionChanged += new VObject(MyVideo_OnPositionChanged);
            MyVideo.OnRatioChanged += new VObject(MyVideo_OnRatioChanged);
            MyVideo.OnPause += new VObject(MyVideo_OnPause);
            MyVideo.OnResume += new VObject(MyVideo_OnResume);
            MyVideo.Visible = false;
        }

        // * OnError
        private VObjectString MyOnError;
        /// <summary>
        /// The custom accessors change the handler field without a lock. Each pass combines the
        /// handler into the value last read and stores the result only if the field still holds
        /// that value, looping otherwise, so concurrent add and remove calls don't lose each
        /// other's changes. OnStopping and OnEnding follow the same pattern.
        /// </summary>
        public event VObjectString OnError
        {
            add
            {
                VObjectString current = MyOnError;
                VObjectString previous;
                do
                {
                    previous = current;
                    // CompareExchange returns the field's value from before the attempt. If that
                    // differs from previous, another thread changed the field, and the loop
                    // retries with the new value.
                    current = System.Threading.Interlocked.CompareExchange<VObjectString>(ref MyOnError, (VObjectString)System.Delegate.Combine(previous, value), current);
                }
                while ((object)current != (object)previous);
            }
            remove
            {
                VObjectString current = MyOnError;
                VObjectString previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<VObjectString>(ref MyOnError, (VObjectString)System.Delegate.Remove(previous, value), current);
                }
                while ((object)current != (object)previous);
            }
        }

        // * OnStopping
        private VObject MyOnStopping;
        public event VObject OnStopping
        {
            add
            {
                VObject current = MyOnStopping;
                VObject previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<VObject>(ref MyOnStopping, (VObject)System.Delegate.Combine(previous, value), current);
                }
                while ((object)current != (object)previous);
            }
            remove
            {
                VObject current = MyOnStopping;
                VObject previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<VObject>(ref MyOnStopping, (VObject)System.Delegate.Remove(previous, value), current);
                }
                while ((object)current != (object)previous);
            }
        }

        // * OnEnding
        private VObject MyOnEnding;
        public event VObject OnEnding
        {
            add
            {
                VObject current = MyOnEnding;
                VObject previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<VObject>(ref MyOnEnding, (VObject)System.Delegate.Combine(previous, value), current);
                }
                while ((object)current != (object)previous);
            }
            remove
            {
                VObject current = MyOnEnding;
                VObject previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<VObject>(ref MyOnEnding, (VObject)System.Delegate.Remove(previous, value), current);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// With a preview image, the player is hidden and rewound to 0 so OnRender shows the
        /// preview and play glyph again. Without one, the player stays visible. Subscribers are
        /// notified in either case.
        /// </summary>
        private void MyVideo_OnEnding(object Value)
        {
            if (PreviewImage != null)
            {
                MyVideo.Visible = false;
                MyVideo.CurrentPosition = 0;
            }

            if (MyOnEnding != null)
                MyOnEnding(this);
        }

        public HCImage PreviewImage
        {
            get
            {
                return MyPreviewImage;
            }
            set
            {
                MyPreviewImage = value;
            }
        }

        public BackImageScale PreviewImageScale
        {
            get
            {
                return MyPreviewImagescale;
            }
            set
            {
                MyPreviewImagescale = value;
            }
        }

        private void MyVideo_OnResume(object Value)
        {
            MyControls.SetPlaying(true);
        }

        private void MyVideo_OnPause(object Value)
        {
            MyControls.SetPlaying(false);
        }

        /// <summary>
        /// Passes the volume chosen on the bar to the player.
        /// </summary>
        private void MyControls_OnVolumeChanged()
        {
            MyVideo.Volume = MyControls.Volume;
        }

        public int Volume
        {
            get
            {
                return MyVideo.Volume;
            }
            // The bar gets the value read back from the player, not the raw input, so it shows
            // whatever the player accepted.
            set
            {
                MyVideo.Volume = value;
                MyControls.Volume = MyVideo.Volume;
            }
        }

        /// <summary>
        /// A new aspect ratio from the player re-runs the fitted layout in OnResize.
        /// </summary>
        private void MyVideo_OnRatioChanged(object Value)
        {
            OnResize();
        }

        /// <summary>
        /// Seeks the player to the frame picked on the bar. While the player is not running, the
        /// bar is also moved here directly, using the bar's own duration.
        /// </summary>
        private void MyControls_OnSelectFrame(double Value)
        {
            MyVideo.CurrentPosition = Value;
            if (!MyVideo.Running)
                MyControls.SetPosition(Value, MyControls.Duration);
        }

        private void MyVideo_OnPositionChanged(object Value)
        {
            MyControls.SetPosition(MyVideo.CurrentPosition, MyVideo.Duration);
        }

        private void MyControls_OnResume()
        {
            Play();
        }

        /// <summary>
        /// Pause on the bar calls Stop on the player.
        /// </summary>
        private void MyControls_OnPause()
        {
            Stop();
        }

        /// <summary>
        /// Rewinds through CurrentPosition, which also resets the bar, then plays and switches the
        /// bar to its playing state.
        /// </summary>
        private void MyControls_OnRestart()
        {
            CurrentPosition = 0;
            Play();
            MyControls.SetPlaying(true);
        }

        /// <summary>
        /// A click anywhere on the holder starts playback once a file name is set. With no file,
        /// the click only reaches the base handler.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            if (!String.IsNullOrEmpty(MyVideo.FileName))
            {
                Play();
                MyControls.SetPlaying(true);
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Makes the player visible before playing, which ends the placeholder that OnRender paints
        /// while the player is hidden.
        /// </summary>
        public void Play()
        {
            if (!MyVideo.Visible)
                MyVideo.Visible = true;
            MyVideo.Play();
        }

        public void Stop()
        {
            MyVideo.Stop();
        }

        private void MyVideo_OnStopping(object Value)
        {
            if (MyOnStopping != null)
                MyOnStopping(this);
        }

        /// <summary>
        /// Hides the player so OnRender falls back to the black area and preview, then forwards
        /// only the message string, with the holder as sender.
        /// </summary>
        private void MyVideo_OnError(object Value1, string Value2)
        {
            MyVideo.Visible = false;
            if (MyOnError != null)
                MyOnError(this, Value2);
        }

        public bool ShowControls
        {
            get
            {
                return MyShowControls;
            }
            // Only a real change toggles the bar and re-runs the layout, since the video area
            // shrinks or grows by ControlsHeight.
            set
            {
                if (MyShowControls != value)
                {
                    MyShowControls = value;
                    MyControls.Visible = value;
                    OnResize();
                }
            }
        }

        public bool AutoPlay
        {
            get
            {
                return MyVideo.AutoPlay;
            }
            set
            {
                MyVideo.AutoPlay = value;
            }
        }

        public double CurrentPosition
        {
            get
            {
                return MyVideo.CurrentPosition;
            }
            // The bar is given the player's position as read back after the set, together with the
            // player's duration.
            set
            {
                MyVideo.CurrentPosition = value;
                MyControls.SetPosition(MyVideo.CurrentPosition, MyVideo.Duration);
            }
        }

        public double Duration
        {
            get
            {
                return MyVideo.Duration;
            }
        }

        public string FileName
        {
            get
            {
                return MyVideo.FileName;
            }
            // With AutoPlay on, the player is shown before the file is assigned. Otherwise it
            // stays hidden until Play.
            set
            {
                if (AutoPlay && !MyVideo.Visible)
                    MyVideo.Visible = true;
                MyVideo.FileName = value;
            }
        }

        /// <summary>
        /// Paints the placeholder only while the player is hidden: a black fill, then the preview
        /// image clipped to the bounds and scaled by PreviewImageScale, then the play glyph, which
        /// is told whether a preview is present.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            if (!MyVideo.Visible)
            {
                HCRectangle bounds = new HCRectangle(0, 0, Width, Height);
                e.Graphics.FillFlatRectangle(HCBrush.Black, bounds);

                if (PreviewImage != null)
                {
                    e.Graphics.SaveState();
                    e.Graphics.ClipRectangle(new HCRectangle(0, 0, Width, Height), GraphicsClipTypes.Intersect);
					Art.DrawBackImageScale(e.Graphics, PreviewImage, bounds, bounds.Width, bounds.Height, bounds, PreviewImageScale, false);
                    e.Graphics.RestoreState();
                }

                Art.DrawVideoPlay(e.Graphics, bounds, !(PreviewImage == null));
            }

            base.OnRender(e);
        }


        /// <summary>
        /// Fits the video inside the available area at the player's ratio and centres it. Example
        /// with ShowControls off and a 400 by 300 area: a ratio of 16/9 is not below 400/300, so
        /// height becomes (int)(400 / 1.777...) = 225 and the top offset is (300 - 225) / 2 = 37. A
        /// ratio of 1.0 is below it, so width becomes 300 and the left offset is 50.
        /// </summary>
        protected override void OnResize()
        {
            // The video area starts at this control's origin as translated by PointToHost, while
            // the bar's bounds are given from 0, 0.
            HCPoint origin = PointToHost(new HCPoint(0, 0));

            HCRectangle area;
            if (ShowControls)
            {
                area = new HCRectangle(origin.X, origin.Y, Width, Height - ControlsHeight);
                MyControls.Bounds = new HCRectangle(0, Height - ControlsHeight, Width, ControlsHeight);
            }
            else
                area = new HCRectangle(origin.X, origin.Y, Width, Height);

            // A video narrower than the area gets the full height with space left and right;
            // otherwise it gets the full width with space above and below.
            if (MyVideo.VideoRatio < (float)area.Width / (float)area.Height)
            {
                int videoWidth = (int)(area.Height * MyVideo.VideoRatio);
                MyVideo.Bounds = new HCRectangle(area.Left + (area.Width - videoWidth) / 2, area.Top, videoWidth, area.Height);
            }
            else
            {
                int videoHeight = (int)(area.Width / MyVideo.VideoRatio);
                MyVideo.Bounds = new HCRectangle(area.Left, area.Top + (area.Height - videoHeight) / 2, area.Width, videoHeight);
            }

            base.OnResize();
        }
    }
}
