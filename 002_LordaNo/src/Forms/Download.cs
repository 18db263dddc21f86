/*
 * Downloads one URL into the download folder in a dialog with a progress bar, then closes with OK
 * and exposes the saved path through Filename. Create keeps a single live instance, and a second
 * call re-targets that form instead of opening another. The copy runs on a worker thread started
 * when the form is shown. That thread stores the percentage and detail text in fields and marshals
 * progress, repaint, error and close calls to the UI thread. Cancelling or closing the form aborts
 * the worker, which then sets Cancel.
 */
using System;
using System.Drawing;
using System.IO;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.Controls;
using LordaNo.Utilities;
using System.Threading;
using System.Net;

namespace LordaNo.Forms
{
    /// <summary>
    /// This class is used to downlaod files.
    /// </summary>
    public class Download : HCForm
    {
        /// <summary>
        /// Worker running StartCheck; it is nulled once the worker finishes or is aborted, so
        /// closing afterwards aborts nothing.
        /// </summary>
        private Thread MyThread;
        private string MyError;
        /// <summary>
        /// Percentage from 0 to 100, written by the worker and copied to the progress bar by
        /// UpdateProgress.
        /// </summary>
        private int MyPercent;
        private long MyDownloadLength;
        private string MyUrl;
        /// <summary>
        /// Set only after the whole response has been written, so it stays null after a cancel or
        /// error.
        /// </summary>
        private string MyFilename;
        private Progress MyProgress = new Progress();
        private LayoutManager LM = new LayoutManager();
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Download(string NewUrl): base(false, false)
        {
            Icon = ImageManager.GetIconFromImage("Download");
            MyUrl = NewUrl;
            MyDetails = null;
            Version V = Tools.Version;
            Text = Lang.Get("Download");
            Controls.Add(MyProgress);
            LM.AddInput(MyProgress);
            MyProgress.Max = 100;
            MyProgress.Min = 0;
            AddDialogButton(DialogButtonTypes.Cancel);
            SetInnerSize(new HCSize(400, LM.GetFormHeight(400)));
            CenterParent();
            LoadMax(true);
            Tools.Track(Tools.PlatformCode + "Download");
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            DrarevexSettings.OnLanguageChanged += new VEmpty(DrarevexSettings_OnLanguageChanged);
        }
        /// <summary>
        /// The one live form, cleared when it is disposed so that the next Create builds a fresh
        /// one.
        /// </summary>
        private static Download MyForm;
        /// <summary>
        /// Creates a new download form.
        /// </summary>
        public static Download Create(string NewUrl)
        {
            if (MyForm == null)
            {
                MyForm = new Download(NewUrl);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else MyForm.SetUrl(NewUrl);
            return MyForm;
        }
        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }
        /// <summary>
        /// Sets the url to check.
        /// </summary>
        protected void SetUrl(string NewUrl)
        {
            // Only resets the state; the download itself starts when the form is shown.
            MyProgress.Value = 0;
            MyDetails = null;
            MyUrl = NewUrl;
            LoadMax();
        }
        /// <summary>
        /// Fires when the language has changed.
        /// </summary>
        private void DrarevexSettings_OnLanguageChanged()
        {
            Text = Lang.Get("Download");
        }
        /// <summary>
        /// Fires when the interface size has changed.
        /// </summary>
        private void Art_OnInterfaceSizeChanged()
        {
            SetInnerSize(new HCSize(400, LM.GetFormHeight(400)));
        }
        /// <summary>
        /// Gets the outputted filename.
        /// </summary>
        public string Filename { get { return MyFilename; } }
        /// <summary>
        /// Fires when the form has just been shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            MyThread = HCSafeThread.Start(StartCheck);
            base.OnShown(e);
        }
        /// <summary>
        /// Cancel closes the form, which stops the download.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            // Every dialog button is treated as Cancel; closing the form triggers the abort in
            // OnBaseClosing.
            DialogResult = DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// Fires when the form is closing.
        /// </summary>
        public override void OnBaseClosing(HCCancelEvent e)
        {
            // Aborting makes StartCheck take its ThreadAbortException path, which closes the
            // streams and sets Cancel.
            if (MyThread != null)
            {
                MyThread.Abort();
                MyThread = null;
            }
            base.OnBaseClosing(e);
        }
        /// <summary>
        /// Downloads the file.
        /// </summary>
        private void StartCheck()
        {
            HttpWebRequest Web = null;
            HttpWebResponse Response = null;
            FileStream Save = null;
            Stream sr = null;
            try
            {
                // The file name is everything after the last slash or backslash in the URL,
                // appended directly to the folder path, which therefore must end with a separator.
                // A URL ending in /files/demo.zip saves demo.zip, replacing any existing file of
                // that name.
                string MyDownloadFolder = SystemInformation.DownloadFolder;
                if (!Directory.Exists(MyDownloadFolder))
                    Directory.CreateDirectory(MyDownloadFolder);
                int pos = MyUrl.LastIndexOfAny(new char[] { '/', '\\' });
                MyDownloadFolder += MyUrl.Substring(pos + 1);
                if (File.Exists(MyDownloadFolder)) File.Delete(MyDownloadFolder);
                Web = (HttpWebRequest)Tools.CreateWebRequest(MyUrl);
                Web.Method = "GET";
                Response = (HttpWebResponse)Web.GetResponse();
                sr = Response.GetResponseStream();
                // The response is copied in chunks of up to 1024 bytes.
                byte[] Data = new Byte[1024];
                int bytesRead = 0;
                long totalBytes = 0;
                Save = HCIO.FileOpenWrite(MyDownloadFolder);
                // ContentLength is -1 when the server sends no length; the copy still runs, but no
                // percentage is computed.
                long Length = Response.ContentLength;
                MyDownloadLength = Length;
                MyDetails = Path.GetFileName(MyDownloadFolder) + "\r\n" + Tools.BytesToMeg(MyDownloadLength);
                TSInvalidate();
                do
                {
                    bytesRead = sr.Read(Data, 0, 1024);
                    if (bytesRead > 0)
                    {
                        Save.Write(Data, 0, bytesRead);
                        totalBytes += bytesRead;
                        if (Length > 0)
                        {
                            // For example, 524288 bytes read of 2097152 gives 100 × 0.25 = 25
                            // percent.
                            MyPercent = Tools.RoundDouble(100f * ((float)totalBytes / (float)Length));
                            TSUpdate();
                            SystemInformation.DoEvents();
                        }
                    }
                    // Pauses 10 ms after every read, including the last empty one.
                    Thread.Sleep(10);
                }
                while (bytesRead > 0);
                Save.Close();
                sr.Close();
                Save.Dispose();
                sr.Dispose();
                MyFilename = MyDownloadFolder;
                // DialogResult is OK here; the form is closed through TSClose after the try block.
                DialogResult = DialogResult.OK;
            }
            catch (ThreadAbortException)
            {
                try
                {
                    Save.Close();
                    sr.Close();
                    Save.Dispose();
                    sr.Dispose();
                }
                catch { }
                DialogResult = DialogResult.Cancel;
            }
            catch (Exception E)
            {
                try
                {
                    if (Save != null) Save.Close();
                    if (sr != null) sr.Close();
                    if (Response != null) Response.Close();
                }
                catch { }
                MyError = E.Message;
                try
                {
                    if (InvokeRequired)
                        Invoke(new VEmpty(TSShowError));
                    else TSShowError();
                }
                catch { }
                return;
            }
            // Clearing the thread first keeps the close below from aborting the worker that is
            // running this code.
            MyThread = null;
            TSClose();
        }
        /// <summary>
        /// Shows an error message box.
        /// </summary>
        private void TSShowError()
        {
            // Shows the stored message, then closes with Cancel and without a thread left to
            // abort.
            MessageForm.Show(this, MyError, Lang.Get("Download"), "Error", MessageBoxButtons.OK);
            DialogResult = DialogResult.Cancel;
            MyThread = null;
            Close();
        }
        /// <summary>
        /// Invalidates the control.
        /// </summary>
        private void TSInvalidate()
        {
            // TS helpers may be called from the worker: each runs its action directly on the UI
            // thread or marshals it there with Invoke.
            if (InvokeRequired)
                Invoke(new VEmpty(Invalidate));
            else Invalidate();
        }
        /// <summary>
        /// Closes the form.
        /// </summary>
        private void TSClose()
        {
            try
            {
                if (InvokeRequired)
                    Invoke(new VEmpty(Close));
                else Close();
            }
            catch { } 
        }
        /// <summary>
        /// Updates the progress bar.
        /// </summary>
        private void TSUpdate()
        {
            if (InvokeRequired)
                Invoke(new VEmpty(UpdateProgress));
            else UpdateProgress();
        }
        /// <summary>
        /// Updates the progrese.
        /// </summary>
        private void UpdateProgress()
        {
            MyProgress.Value = MyPercent;
        }
        /// <summary>
        /// Fires when the form is being resized.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true; 
        }
        /// <summary>
        /// Fires when the form is being redrawn.
        /// </summary>
        protected override void OnRender(HCEvent e)
        {
            base.OnRender(e);
            // The file name and size appear in the strip below the inner area, to the left of the
            // dialog button, once the response has arrived.
            if (MyDetails != null)
            {
                HCRectangle R;
                HCRectangle Area = InnerBounds;
                R = new HCRectangle(Area.Left, InnerBounds.Bottom, InnerBounds.Right - Art.DialogButtonWidth - Art.Gap, Art.DialogButtonHeight);
                Art.DrawTextInCenterLeft(e.Graphics, MyDetails, Art.TextHeight, ArtColors.TextBrush, R);
            }
        }
        /// <summary>
        /// File name and size text set by the worker; null hides the strip text.
        /// </summary>
        private string MyDetails;
    }
}
