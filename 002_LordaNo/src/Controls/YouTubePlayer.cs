/*
 * Plays a YouTube video by loading its embed address in an embedded BaseWebBrowser. While no
 * browser is visible, it draws a black placeholder with the video id, a play symbol and a YouTube
 * image. Open builds the address from the id and flags without loading it. Play creates, navigates
 * and shows the browser. Stop hides it behind a blank black page and clears PlayingUrl. OnResize
 * keeps the browser over the control in host coordinates.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class YouTubePlayer : HCControl
	{
		public YouTubePlayer ()
		{
		}
		public string ScriptId {
			get {
				return MyScriptId;
			}
			set {
				MyScriptId = value;
			}
		}

		public override void OnRender(PeldeLia.HCEvent e)
		{
			HCGraphics Canvas = e.Graphics;
			if ((MyBrowser!=null)&& MyBrowser.Visible) {
				base.OnRender(e);
				return;
			}			
			HCRectangle r = new HCRectangle(0,0,Width,Height);
			Canvas.FillFlatRectangle(HCBrush.Black, r);

			// one sizes the play symbol drawn when no id is set: at most 64, no more than 4 less
			// than either side, and at least 4. A 50x30 control gives 26, drawn as a 13x13 symbol.
			int one=64;
			if (one>r.Width-4) {
				one = r.Width-4;
			}
			if (one>r.Height-4) {
				one = r.Height-4;
			}
			if (one<4) {
				one = 4;
			}

			int two = Art.DialogButtonHeight;
			int three = (int)((double)two*0.8);
			int gap = Art.Gap;
			if (three>(Width-gap-gap)/4) {
				three = (Width-gap-gap)/4;
			}

			if (!String.IsNullOrEmpty(MyVideoId)) {
				HCRectangle sr = new HCRectangle(r.Left+gap, r.Top+gap, Width -gap-gap, Height -gap-gap-two);
				HCRectangle tr = new HCRectangle(r.Left+gap, r.Bottom - gap - two, Width-gap-gap, two);

				HCRectangleD images = new HCRectangleD(r.Left+gap+2, tr.Top + (two-three)/2, three, three);
				HCRectangle text = new HCRectangle(r.Left+gap+three+3, tr.Top + 2, Width-4-three-gap-gap, two-3);

				if ((sr.Width>0)&&(sr.Height>0)) {
				// With the setting off, no browser is ever opened, so a blank-video picture is
				// drawn in the screen area.
				if (!SoftwareSettings.GetBoolean("ShowVideoPlayer", false))  {
						Art.DrawBlankVideo(e.Graphics, sr);
					} else {
						e.Graphics.FillFlatRectangle(HCBrush.Black, sr);
					}
				}
				
				if ((images.Width>0)&&(images.Height>0)) {
					Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, images));
				}

				// r2 is a square at the right end of the bottom strip that holds the YouTube
				// image.
				HCRectangle r2 = new HCRectangle(tr.Right - tr.Height+2, tr.Top + 2, tr.Height-2, tr.Height-2);
				Art.DrawImageInCentre(e.Graphics, ImageManager.Get("YouTube"), r2);

				if ((!String.IsNullOrEmpty(MyVideoId))&&(text.Width>0)&&(text.Height>0)) {					
					string html = MyVideoId;
					Art.DrawTextInCenterLeft(Canvas, html, Art.TextHeight, HCBrush.White, text);
				}
			} else {
				Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, new HCRectangle(r.Left + (r.Width-one)/2 + one/4, r.Top + (r.Height-one)/2 + one/4, one/2, one/2)));
			}
		}
		
		/// <summary>
		/// Runs only when the address has changed, and only when the "ShowVideoPlayer" setting is
		/// on. PlayingUrl is recorded only when the address is opened, so a Play after the setting
		/// is turned on opens it.
		/// </summary>
		public void Play()
		{
			if (PlayingUrl != MyUrl) {
				if ((!String.IsNullOrEmpty(MyUrl)) && SoftwareSettings.GetBoolean("ShowVideoPlayer", false)) {
					if ((!String.IsNullOrEmpty(MyUrl))) {
						// The browser is created hidden on a black page and positioned by OnResize
						// before its first navigation.
						if (MyBrowser == null) {
							MyBrowser = new BaseWebBrowser();
							MyBrowser.Visible = false;
							MyBrowser.ScrollBarsEnabled = false;
							MyBrowser.DocumentText = "<html><body style=\"overflow:hidden;background-color:black;\"></body></html>";
							Controls.Add(MyBrowser);
							OnResize ();
						}
						MyBrowser.Navigate(MyUrl);
						MyBrowser.Visible = true;
						PlayingUrl = MyUrl;
					}
				}
			}
		}
		public void Stop()
		{
			// Clearing PlayingUrl lets Play load the same address again, while the browser is kept
			// for reuse.
			if (PlayingUrl!=null) {
				if (MyBrowser!=null) {
					PlayingUrl = null;
					MyBrowser.Visible = false;															
					MyBrowser.DocumentText = "<html><body style=\"overflow:hidden;background-color:black;\"></body></html>";					
				}
			}			
		}

		protected override void OnResize ()
		{
			if (MyBrowser != null)
			{
				// PointToHost converts this control's origin, so the browser is placed in the
				// host's coordinates.
				HCPoint p = PointToHost(new HCPoint());
				MyBrowser.Bounds = new HCRectangle(p.X, p.Y, Width, Height);
			}
			base.OnResize ();
		}
		
		/// <summary>
		/// The id is trimmed only for display; the address uses it as given. A whitespace-only id
		/// still produces an address, but the placeholder shows the centred play symbol because
		/// MyVideoId is empty. Looping also adds a playlist of the same id. Hiding controls adds
		/// controls=0. A null or empty id leaves MyUrl null.
		/// </summary>
		public void Open(string VideoId, bool Loop, bool AutoPlay, bool ShowControls)
		{
			MyVideoId = VideoId == null ? null : VideoId.Trim();
			MyUrl = null;
			if (!String.IsNullOrEmpty(VideoId)) {
				MyUrl = "http://www.youtube.com/embed/" + VideoId + "?version=3&iv_load_policy=3&rel=0&showinfo=0&showsearch=0&modestbranding=1";
				if (Loop) {
					MyUrl = MyUrl + "&loop=1" + "&playlist=" + VideoId;
				}
				if (AutoPlay) {
					MyUrl+= "&autoplay=1";
				}
				if (!ShowControls) {
					MyUrl+= "&controls=0";
				}				
			}
		}

		private BaseWebBrowser MyBrowser;

		private string MyScriptId;
		private string MyUrl;
		private string PlayingUrl;
		private string MyVideoId;
	}
}
