/*
 * Shows an MP4 address as a black placeholder with a preview image, a play symbol and download
 * progress, and swaps in an embedded VideoPlayerHolder once a local copy of the file exists. Open
 * stores the address and options and closes any running holder. Play asks HCCache for the file and
 * then either creates and configures the holder or keeps the CacheDownload status. While a
 * download runs, OnRender draws its progress; when it succeeds, OnRender points MyUrl at the
 * downloaded file and calls Play again. Errors from the cache, the download and the holder all
 * surface through OnError.
 */
using System;
using LordaNo.AudioVideo;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class VideoViewer : HCControl
	{
		public VideoViewer ()
		{
		}

		private VObjectString OnErrorEvent;
		/// <summary>
		/// Each accessor swaps in the combined delegate with Interlocked.CompareExchange and
		/// retries if another thread changed OnErrorEvent between the read and the swap, so
		/// concurrent subscriptions are not lost.
		/// </summary>
		public event VObjectString OnError {
			add {
				VObjectString Handler;
				do {
					Handler = OnErrorEvent;
				} while (System.Threading.Interlocked.CompareExchange (ref OnErrorEvent, Handler + new VObjectString (value), Handler) != Handler);
			}
			remove {
				VObjectString Handler;
				do {
					Handler = OnErrorEvent;
				} while (System.Threading.Interlocked.CompareExchange (ref OnErrorEvent, Handler - new VObjectString (value), Handler) != Handler);
			}
		}
		private VObject OnEndingEvent;
		/// <summary>
		/// Uses the same compare-and-retry pattern as OnError, for the end-of-playback event.
		/// </summary>
		public event VObject OnEnding {
			add {
				VObject Handler;
				do {
					Handler = OnEndingEvent;
				} while (System.Threading.Interlocked.CompareExchange (ref OnEndingEvent, Handler + new VObject (value), Handler) != Handler);
			}
			remove {
				VObject Handler;
				do {
					Handler = OnEndingEvent;
				} while (System.Threading.Interlocked.CompareExchange (ref OnEndingEvent, Handler - new VObject (value), Handler) != Handler);
			}
		}

		public string ScriptId {
			get {
				return MyScriptId;
			}
			set {
				MyScriptId = value;
			}
		}
		/// <summary>
		/// Until a holder exists the value is kept in MyVolume (default 100), and Play copies it
		/// into a new holder. After that, reads and writes go to the holder; Close does not copy
		/// the holder's volume back.
		/// </summary>
		public int Volume {
			get {
				if (MyVideo == null) {
					return MyVolume;
				}

				return MyVideo.Volume;
			}
			set {				
				if (MyVideo == null) {
					MyVolume = value;
				} else {
					MyVideo.Volume = value;
				}				
			}
		}
		
		public void Play()
		{
			// Calling this again for the same address does nothing. PlayingUrl is set even when
			// nothing starts, so a failed attempt is not retried until Open or Close changes the
			// address; while the setting is off it is not set, so a later Play opens the address.
			if (PlayingUrl != MyUrl) {
				if (!String.IsNullOrEmpty(MyUrl)) {
					if (SoftwareSettings.GetBoolean("ShowVideoPlayer", false)) {
						string NewErrorMessage=null;
						// HCCache.Get reports problems through the ref message. The message is
						// raised here, but whether playback starts depends only on the returned
						// location below.
						string CloudLocation = HCCache.Get(MyUrl,ref NewErrorMessage);
						if (NewErrorMessage!=null) {
							if (OnErrorEvent!=null) {
								OnErrorEvent(this,NewErrorMessage);
							}
						}

						if (CloudLocation!=null) {
							// The holder is built on the first successful Play after an Open,
							// since Close disposes it. Calling OnResize after adding it sizes it
							// to this control.
							if (MyVideo == null) {
								MyVideo = new VideoPlayerHolder();
								MyVideo.Volume = MyVolume;
								MyVideo.OnError += new VObjectString(MyVideo_OnError);
								MyVideo.OnEnding += new VObject (MyVideo_OnEnding);
								Controls.Add(MyVideo);
								OnResize();
							}
							MyVideo.Visible = true;
							MyVideo.ShowControls = MyShowControls;
							MyVideo.AutoPlay = MyAutoPlay;
							MyVideo.PreviewImage = PreviewImage;
							MyVideo.PreviewImageScale = PreviewImageScale;
							MyVideo.FileName = CloudLocation;
						} else {
							// NewDownload marks a download whose failure has not yet been
							// reported, which OnRender uses to raise OnError only once.
							NewDownload = true;
							Download = HCCache.GetStatus(MyUrl);
						}
						PlayingUrl = MyUrl;
					}
				}
			}
		}
		/// <summary>
		/// Restarts the existing holder without touching the cache. It does nothing until Play has
		/// created one.
		/// </summary>
		public void Resume()
		{
			if (MyVideo != null) {
				MyVideo.Play();
			}
		}
		/// <summary>
		/// Returns -1 while there is no holder, as does Position.
		/// </summary>
		public double Duration {
			get {
				if (MyVideo != null) {
					return MyVideo.Duration;
				}
				return -1;				
			}
		}
		public double Position {
			get {
				if (MyVideo != null) {
					return MyVideo.CurrentPosition;
				}
				return -1;
			}
			set {
				if (MyVideo != null) {
					MyVideo.CurrentPosition = value;
				}
			}
		}
		public Animation.Video VideoItem {
			get {
				return MyVideoItem;
			}
			set {
				MyVideoItem = value;
			}
		}

		void MyVideo_OnEnding (object Value)
		{
			// A looping video is restarted from its own end event, so OnEnding is never raised
			// while MyLoop is set.
			if (MyLoop) {
				MyVideo.Play ();
			} else {
				if (OnEndingEvent!=null) {
					OnEndingEvent (this);
				}
			}
		}

		void MyVideo_OnError (object Value1, string Value2)
		{
			if (OnErrorEvent!=null) {
				OnErrorEvent (this, Value2);
			}
		}

		/// <summary>
		/// Stop keeps PlayingUrl and the holder, so a later Play for the same address does nothing;
		/// Resume restarts it instead.
		/// </summary>
		public void Stop()
		{
			if (PlayingUrl!=null) {
				if (MyVideo!=null) {
					MyVideo.Stop();
				}
			}			
		}
		/// <summary>
		/// Close only acts when a holder exists; while a download is still pending it leaves
		/// PlayingUrl set. Both addresses are cleared so the next Open and Play start fresh, and
		/// the holder is removed from Controls before it is disposed.
		/// </summary>
		public void Close()
		{
			if (PlayingUrl!=null) {
				if (MyVideo!=null) {
					PlayingUrl = null;
					MyUrl = null;
					MyVideo.Stop();					
					Controls.Remove(MyVideo);					
					MyVideo.Dispose();					
					MyVideo = null;
				}
			}
		}

		public HCImage PreviewImage {
			get {
				return MyPreviewImage;
			}
			set {
				MyPreviewImage = value;
			}
		}
		public PeldeLia.Utilities.BackImageScale PreviewImageScale {
			get {
				return MyPreviewImagescale;
			}
			set {
				MyPreviewImagescale = value;
			}
		}
		
		/// <summary>
		/// Forgets the previous download so OnRender stops showing its progress. Nothing is fetched
		/// until Play.
		/// </summary>
		public void Open (string MP4Url, bool Loop, bool AutoPlay, bool NewShowControls)
		{
			Close();
			Download = null;
			NewDownload = false;
			MyUrl = MP4Url;
			MyLoop = Loop;
			MyAutoPlay = AutoPlay;
			MyShowControls = NewShowControls;
		}
		

		public override void OnRender(PeldeLia.HCEvent e)
		{
			HCGraphics Canvas = e.Graphics;
			// A visible holder draws itself, so only the base rendering is needed.
			if ((MyVideo!=null)&&(MyVideo.Visible)) {
				base.OnRender(e);
				return;
			}
			HCRectangle r = new HCRectangle(0, 0, Width, Height);
			Canvas.FillFlatRectangle(HCBrush.Black, r);

			int one = 64;
			if (one > r.Width / 2)
			{
				one = r.Width / 2;
			}
			if (one > r.Height / 2)
			{
				one = r.Height / 2;
			}
			if (one < 4)
			{
				one = 4;
			}
			// three is the icon size: 80% of the dialog button height, capped at a quarter of the
			// inner width. For example, a height of 30 gives 24, but Width 80 with gap 6 caps it
			// at (80-12)/4 = 17.
			int two = Art.DialogButtonHeight;
			int three = (int)((double)two * 0.8);
			int gap = Art.Gap;
			if (three > (Width - gap - gap) / 4)
			{
				three = (Width - gap - gap) / 4;
			}
			if (PreviewImage != null)
			{
				Canvas.SaveState();
				Canvas.ClipRectangle(new HCRectangle(0, 0, Width, Height), GraphicsClipTypes.Intersect);
				Art.DrawBackImageScale(Canvas, PreviewImage, r, r.Width, r.Height, r, PreviewImageScale, false);
				Canvas.RestoreState();
			}
			// Three cases follow: a download that is running or failed, a finished download, and
			// no download with an address set.
			if (Download!=null) {
				if (!Download.Success) {
					HCRectangle Play = Art.DrawVideoPlay(e.Graphics, r, PreviewImage!=null);					
					if (Download.Failed) {
						// Clearing NewDownload first means later repaints of the same failed
						// download do not raise the error again.
						if (NewDownload) {							
							NewDownload = false;
							if (OnErrorEvent != null)
							{
								OnErrorEvent(this, Download.Error);
							}
						}
					} else {
						// The bar sits a tenth of the symbol's height below it. Its green fill is
						// Width*Position/Length, so a width of 200 with 250 of 1000 done fills 50.
						// The fill is skipped while Length is zero.
						HCRectangle pr = new HCRectangle(Play.Left, Play.Bottom + Play.Height / 10, Play.Width, Play.Height / 10);
						Canvas.FillFlatRectangle(HCBrush.DarkerGray, pr);
						if (Download.Length > 0) {
							Canvas.FillFlatRectangle(IconColors.GreenBrush, new HCRectangle(pr.Left, pr.Top, (int)(pr.Width* ((float)Download.Position/(float)Download.Length)), pr.Height));
						}
						Canvas.DrawRectangle(HCPen.White, pr);
					}
				} else {
					// The file name differs from PlayingUrl, so Play passes its check and asks
					// HCCache for the downloaded file. Repainting is what starts playback once a
					// download completes.
					MyUrl = Download.Filename;
					Play();
				}
			} else if (!String.IsNullOrEmpty(MyUrl)) {			
				// sr is the screen area above a bottom strip tr that is one button high. The icon
				// square is centred vertically in the strip, and the text starts just right of it.
				HCRectangle sr = new HCRectangle(r.Left+gap, r.Top+gap, Width -gap-gap, Height -gap-gap-two);
				HCRectangle tr = new HCRectangle(r.Left+gap, r.Bottom - gap - two, Width-gap-gap, two);

				HCRectangleD images = new HCRectangleD(r.Left+gap+2, tr.Top + (two-three)/2, three, three);
				HCRectangle text = new HCRectangle(r.Left+gap+three+3, tr.Top + 2, Width-4-three-gap-gap, two-3);

				if ((PreviewImage==null)&&(sr.Width>0)&&(sr.Height>0)) {
					Art.DrawBlankVideo(e.Graphics, sr);
				}

				if ((images.Width>0)&&(images.Height>0)) {
					Art.DrawVideoPlay(e.Graphics, r, PreviewImage!=null);
				}
				if ((!String.IsNullOrEmpty(MyUrl))&&(text.Width>0)&&(text.Height>0)) {
					string html = MyUrl;
					Art.DrawTextInCenterLeft(Canvas, html, Art.TextHeight, HCBrush.White, text);
				}
			} else {
				Art.DrawVideoPlay(e.Graphics, r, PreviewImage!=null);
			}
		}
	
		public void UpdateDownload ()
		{			
		}

		/// <summary>
		/// Keeps the holder the same size as this control.
		/// </summary>
		protected override void OnResize ()
		{
			if (MyVideo != null)
			{
				MyVideo.Size = Size;
			}
			base.OnResize ();
		}
		private VideoPlayerHolder MyVideo;		
		private string MyScriptId;
		private string MyUrl;
		private string PlayingUrl;
		private bool MyLoop;
		private bool MyAutoPlay;
		private int MyVolume = 100;
		private bool MyShowControls;
		private Animation.Video MyVideoItem;
		private CacheDownload Download;
		private bool NewDownload;

		private HCImage MyPreviewImage;
		private BackImageScale MyPreviewImagescale = BackImageScale.Fit;
	}
}
