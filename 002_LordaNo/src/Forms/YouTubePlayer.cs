/*
 * Shows a YouTube video in a resizable form with an embedded browser. Create keeps one shared
 * form: the first call builds it, later calls reload it through SetUrl, and its Disposed handler
 * clears the static reference so the next call builds a new one. The video id and an optional
 * playlist are appended to a player address carrying autoplay and display options.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using System;

namespace LordaNo.Forms
{
    public class YouTubePlayer : HCForm
    {
        private string MyUrl;
        private string MyText;
        private BaseWebBrowser MyBrowser = new BaseWebBrowser();
        /// <summary>
        /// Shared instance used by Create; it is null before the first call and again after that
        /// form is disposed.
        /// </summary>
        private static YouTubePlayer MyForm;
        public YouTubePlayer(string NewText, string NewUrl, string NewPlaylist) : base(true, true)
        {
            MyUrl = NewUrl;
            MyText = NewText;
            Icon = ImageManager.GetIconFromImage("YouTube");
            MinimumSize = new HCSize(300, 200);
            Text = Lang.Parse(MyText);
            Controls.Add(MyBrowser);
            string H = "http://www.youtube.com/embed/" + MyUrl + "?version=3&iv_load_policy=3&rel=0&showinfo=0&showsearch=0&modestbranding=1&autoplay=1&controls=1&vq=hd720";
            // The playlist parameter is added only when non-empty.
            if (!string.IsNullOrEmpty(NewPlaylist))
            {
                H += "&playlist=" + NewPlaylist;
            }
            // The inner size is set before centering, so the form is centered at its 980 by 600
            // inner size.
            SetInnerSize(new HCSize(980, 600));
            MyBrowser.Navigate(H);
            CenterParent();
            LoadMax(true);
            Tools.Track(Tools.PlatformCode + "YouTubePlayer," + MyUrl);
        }
        public static YouTubePlayer Create(string NewText, string NewUrl, string NewPlaylist)
        {
            if (MyForm == null)
            {
                MyForm = new YouTubePlayer(NewText, NewUrl, NewPlaylist);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetUrl(NewText, NewUrl, NewPlaylist);
            }
            return MyForm;
        }
        static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }
        /// <summary>
        /// Reloads the open form with a new title and video; its address uses a different player
        /// path from the constructor's and has no quality option.
        /// </summary>
        public void SetUrl(string NewText, string NewUrl, string NewPlaylist)
        {
            MyUrl = NewUrl;
            MyText = NewText;
            Text = Lang.Parse(MyText);
            string H = "http://www.youtube.com/v/" + MyUrl + "?version=3&iv_load_policy=3&rel=0&showinfo=0&showsearch=0&modestbranding=1&autoplay=1&controls=1";
            if (!string.IsNullOrEmpty(NewPlaylist))
            {
                H += "&playlist=" + NewPlaylist;
            }
            MyBrowser.Navigate(H);
            LoadMax();
        }
        /// <summary>
        /// The browser is fitted to the inner area before the base resize runs.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            MyBrowser.Bounds = InnerBounds;
            base.OnResize(e);
        }
    }
}
