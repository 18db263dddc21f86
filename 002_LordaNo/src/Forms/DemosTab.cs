/*
 * Shows a grid of demos fetched as XML from a web service and raises OnDownload with the clicked
 * demo's reference. The constructor starts LoadDemos on a background thread. That method downloads
 * the text and hands it to LoadXML on the UI thread, which builds one DemoButton per valid record
 * and fills the grid. Any image finishing in the shared image cache triggers a repaint, marshalled
 * to the UI thread when needed.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.Controls;

namespace LordaNo.Forms
{
    public class DemosTab : MultiTabControl
    {
        private ScrollControl MyScroll = new ScrollControl();
        private GridViewer MyList = new GridViewer();
        /// <summary>
        /// Fires when the demo download button has been clicked.
        /// </summary>
        public event VObjectString OnDownload;
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DemosTab()
        {
            // The grid shows a loading notice until LoadDemos clears it, whether the download
            // succeeds or fails.
            MyList.GridSize = GridSizes.Demo;
            MyList.Info = Lang.Get("Loading");
            Controls.Add(MyScroll);
            MyScroll.Control = MyList;
            Tools.Track(Tools.PlatformCode + "Demos");
            ImageCache.OnImageLoaded += new VString(DemoButton_OnImageLoaded);
            HCSafeThread.Start(LoadDemos);
        }
        private void DemoButton_OnImageLoaded(string Url)
        {
            if (InvokeRequired)
                Invoke(new VEmpty(Invalidate));
            else Invalidate(); 
        }
        /// <summary>
        /// Loads the demos.
        /// </summary>
        private void LoadDemos()
        {
            // Failures in the download stay on the worker thread and show up as the grid's error
            // text.
            try
            {
                string Url = "http://www.demo-gallery.example/xml.aspx?Task=GetAllRecords&Data=AnimatorGallery&Language=" + Tools.UrlEncode(DrarevexSettings.Language.ToString());
                Tools.WriteLine(Url);
                string Result = Tools.DownloadText(Url);
                MyList.Info = null;
                // Parsing and adding controls happen on the UI thread; Invoke waits until LoadXML
                // has finished.
                if (InvokeRequired)
                    Invoke(new VString(LoadXML), Result);
                else LoadXML(Result);
            }
            catch (Exception E)
            {
                MyList.Info = null;
                MyList.Error = E.Message;
            }
        }
        /// <summary>
        /// Loads the XML result.
        /// </summary>
        private void LoadXML(string Source)
        {
            List<DemoButton> Buttons = new List<DemoButton>();
            try
            {
                XmlDocument XDoc = new XmlDocument();
                XDoc.LoadXml(Source);
                // Records are read from the document element's last child backwards, so they
                // appear in reverse document order. Records missing a reference or a title are
                // dropped.
                XmlNode Root = XDoc.DocumentElement.LastChild;
                while (Root != null)
                {
                    DemoButton D = new DemoButton(Root);
                    if (!string.IsNullOrEmpty(D.Reference) && !string.IsNullOrEmpty(D.Title))
                    {
                        Buttons.Add(D);
                        D.Click += new VObject(B_Click);
                    }
                    Root = Root.PreviousSibling;
                }
            }
            catch (Exception E)
            {
                MyList.Error = E.Message;
                Tools.TrackError("Bad Demo XML " + E.Message);
            }
            // Normally demos whose Pro flag is false come first, then those with it set, each
            // group in reading order. While Keyboard.F5 is set, all demos keep plain reading
            // order.
            if (!Keyboard.F5)
            {
                for (int i = 0; i < Buttons.Count; i++)
                    if (!Buttons[i].Pro)
                        MyList.Add(Buttons[i]);

                for (int i = 0; i < Buttons.Count; i++)
                    if (Buttons[i].Pro)
                        MyList.Add(Buttons[i]);
            }
            else
            {
                for (int i = 0; i < Buttons.Count; i++)
                    MyList.Add(Buttons[i]);
            }
            MyList.Refresh();
            Invalidate();
        }
        /// <summary>
        /// Fires when a demo has been clicked.
        /// </summary>
        private void B_Click(object Value)
        {
            // The sender is the clicked DemoButton; its Reference is passed on to the OnDownload
            // subscribers.
            DemoButton B = (DemoButton)Value;
            if (OnDownload != null)
                OnDownload(this, B.Reference);
        }
        /// <summary>
        /// Fires when the form is being resized.
        /// </summary>
        protected override void OnResize()
        {
            Rendering = false;
            MyScroll.Size = Size;
            Rendering = true;
        }

    }
}
