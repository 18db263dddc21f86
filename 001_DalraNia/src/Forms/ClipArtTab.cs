/*
 * Clip art search tab: a query goes to the "Google" site or, for any other setting, the default
 * service, and the results fill a scrolling grid of buttons. Clicking a result raises OnDownload
 * with its URL. Search clears the grid and resets paging only when the query or site has changed.
 * LoadArt then downloads on a background thread and hands the text to LoadGoogleJSON or
 * LoadOpenClipArtXML on the UI thread through Invoke. A full page ends with a next button; N_Click
 * removes it, advances MyPage and loads again, appending to the grid.
 */
using System;
using System.Collections.Generic;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace DalraNia.Forms
{
	public class ClipArtTab:MultiTabControl
	{
      private Dictionary<string,string> MyCache = new Dictionary<string,string>();

		private GridViewer MyList = new GridViewer();
      private ScrollControl MyScroll = new ScrollControl();

      private string MySiteChoice;

      /// <summary>
      /// The query and site of the results on show; Search compares against them to decide whether
      /// to start over. A parse failure sets MyCurrentSearch to null so the same query is fetched
      /// again.
      /// </summary>
      private string MyCurrentSearch;
      private string MyCurrentSite;

      /// <summary>
      /// One-based number of the last page requested.
      /// </summary>
      private int MyPage = 1;

      public ClipArtTab()
      {
         MySiteChoice = SoftwareSettings.GetString("ClipArtSite","OpenClipArt.org");

         MyList.GridSize = GridSizes.Symbol;

         MyScroll.Bars = ScrollControlBars.Vertical;
         Controls.Add(MyScroll);
         MyScroll.Control = MyList;

         ImageCache.OnImageLoaded += new VString(DemoButton_OnImageLoaded);
      }

      public event VObjectString OnDownload;

      public string SiteChoice
      {
         get
         {
            return MySiteChoice;
         }
         set
         {
            // After the new site is saved, the last query is run again; the site now differs from
            // MyCurrentSite, so Search restarts from page 1.
            if (MySiteChoice != value)
            {
               MySiteChoice = value;
               SoftwareSettings.SetString("ClipArtSite",SiteChoice);
               SoftwareSettings.Save();
               if (MyCurrentSearch != null) Search(MyCurrentSearch);
            }
         }
      }

      private void DemoButton_OnImageLoaded(string Url)
      {
         // The image-loaded event can arrive off the UI thread, so the repaint is marshalled with
         // Invoke.
         if (InvokeRequired)
            Invoke(new VEmpty(Invalidate));
         else
            Invalidate();
      }

      public override int Search(string Query)
      {
         // Queries are trimmed and lowercased before comparing, so " Cat " and "cat" count as the
         // same search. Blank or null input changes nothing, and the return value is always 0.
         if (Query != null) Query = Tools.StringToLower(Query.Trim());

         if (string.IsNullOrEmpty(Query)) return 0;

         if ((Query != MyCurrentSearch) || (MySiteChoice != MyCurrentSite))
         {
            MyPage = 1;
            MyCurrentSearch = Query;
            MyCurrentSite = MySiteChoice;
            Tools.Track(Tools.PlatformCode + "SearchClipArt," + MyCurrentSite);
            MyScroll.VerticalValue = 0;

            // Handlers are detached before Clear so discarded buttons no longer call back into
            // this tab; every grid item is expected to be either a clip art button or a next
            // button.
            for (int i = 0;i < MyList.Count;i++)
            {
               if (MyList[i] is DalraNia.Controls.ClipArtButton)
               {
                  ((DalraNia.Controls.ClipArtButton)MyList[i]).Click -= new VObject(B_Click);
               }
               else
               {
                  ((DalraNia.Controls.NextListButton)MyList[i]).Click -= new VObject(N_Click);
               }
            }
            MyList.Clear();

            if (!string.IsNullOrEmpty(MyCurrentSearch))
            {
               MyList.Info = Lang.Get("Loading");
               HCSafeThread.Start(new VEmpty(LoadArt));
            }
         }
         return 0;
      }

      private string DownloadText(string Url)
      {
         if (MyCache.ContainsKey(Url)) return MyCache[Url];
         string Result = Tools.DownloadText(Url);
         // Only cache if there is no bad data.
         if (Result.IndexOf("qps rate exceeded") == -1) MyCache.Add(Url,Result);
         return Result;
      }

      private void LoadArt()
      {
         try
         {
            string URL = null;
            string Source = null;
            switch (MyCurrentSite)
            {
            case "Google":
               // Pages hold 8 results, so start skips (MyPage - 1) * 8; page 3 starts at 16. The
               // default service takes the page number itself.
               URL = "https://ajax.googleapis.com/ajax/services/search/images?v=1.0&rsz=8&start=" + ((MyPage - 1) * 8) + "&q=" + Tools.UrlEncode(MyCurrentSearch);
               Tools.WriteLine(URL);
               Source = Tools.DownloadText(URL);
               MyList.Info = null;
               if (InvokeRequired)
                  Invoke(new VString(LoadGoogleJSON),Source);
               else
                  LoadGoogleJSON(Source);
               break;
            default:
               URL = "http://openclipart.org/api/search/?query=" + Tools.UrlEncode(MyCurrentSearch) + "&page=" + MyPage;
               Tools.WriteLine(URL);
               Source = Tools.DownloadText(URL);
               MyList.Info = null;
               if (InvokeRequired)
                  Invoke(new VString(LoadOpenClipArtXML),Source);
               else
                  LoadOpenClipArtXML(Source);
               break;
            }
         }
         catch (Exception ex)
         {
            MyList.Info = null;
            MyList.Error = ex.Message;
         }
      }

      private void LoadGoogleJSON(string Source)
      {
         try
         {
            // On a rate limit, N_Click has already advanced MyPage, so it is stepped back and a
            // next button for the same page is added again for a retry. A failed page 3 leaves
            // MyPage 2 and a button for page 3.
            if (Source.IndexOf("qps rate exceeded") > -1)
            {
               if (MyList.Count > 0)
               {
                  MyPage--;
                  DalraNia.Controls.NextListButton N = new DalraNia.Controls.NextListButton(MyPage + 1,true);
                  N.Click += new VObject(N_Click);
                  MyList.Add(N);
               }
               // When no retry button is offered, clearing the search means the same query typed
               // again will start over instead of being ignored.
               if (MyList.Count == 0) MyCurrentSearch = null;
               MyList.Error = Lang.Get("GoogleRateExceeded");
               MyList.Refresh();
               Invalidate();
               return;
            }
            else if (Source.IndexOf("out of range") > -1)
            {
               // This response returns with the grid's items left as they were.
               return;
            }

            MyList.Error = null;
            JSON json = new JSON(Source);
            JElement ResponseData = json.Root.GetChild(0).GetElement("responseData");
            JElement Images = ResponseData.GetElement("results");
            for (int lp = 0;lp < Images.CountChildren;lp++)
            {
               DalraNia.Controls.ClipArtButton B = new DalraNia.Controls.ClipArtButton(Images.GetChild(lp));
               // Results without a URL or title are dropped, but the full-page test below counts
               // all children. A page of 8 with one dropped still gets a next button.
               if (!string.IsNullOrEmpty(B.Url) && !string.IsNullOrEmpty(B.Title))
               {
                  MyList.Add(B);
                  B.Click += new VObject(B_Click);
               }
            }
            if (Images.CountChildren == 8)
            {
               DalraNia.Controls.NextListButton N = new DalraNia.Controls.NextListButton(MyPage + 1,true);
               N.Click += new VObject(N_Click);
               MyList.Add(N);
            }
         }
         catch (Exception ex)
         {
            MyCurrentSearch = null;
            MyList.Error = ex.Message;
			   Tools.TrackError("Bad Clip Art Google Image XML " + ex.Message);
         }         
         MyList.Refresh();
         Invalidate();
      }


      private void LoadOpenClipArtXML(string Source)
      {
         try
         {
            int loc = Source.IndexOf("<?xml");
            // Discards anything before the XML declaration; a loc of 0 or -1 leaves Source
            // unchanged.
            if (loc > 0) Source = Source.Substring(loc);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Source);
            List<XmlNode> Items = doc.GetElementsByTagName("item");
            MyList.Error = null;
            for (int lp = 0;lp < Items.Count;lp++)
            {
               DalraNia.Controls.ClipArtButton B = new DalraNia.Controls.ClipArtButton(Items[lp]);
               if (!string.IsNullOrEmpty(B.Url) && !string.IsNullOrEmpty(B.Title))
               {
                  MyList.Add(B);
                  B.Click += new VObject(B_Click);
               }
            }
            // A page of exactly 20 items is treated as full, so a next button is added.
            if (Items.Count == 20)
            {
               DalraNia.Controls.NextListButton N = new DalraNia.Controls.NextListButton(MyPage + 1,true);
               N.Click += new VObject(N_Click);
               MyList.Add(N);
            }
         }
         catch (Exception ex)
         {
            MyCurrentSearch = null;
            MyList.Error = ex.Message;
			   Tools.TrackError("Bad Clip Art XML " + ex.Message);
         }
         MyList.Refresh();
         Invalidate();
      }

      private void B_Click(object Value)
      {
         DalraNia.Controls.ClipArtButton B = (DalraNia.Controls.ClipArtButton)Value;
         if (OnDownload != null) OnDownload.Invoke(this,B.Url);
      }

      private void N_Click(object Value)
      {
         MyPage++;
         ((DalraNia.Controls.NextListButton)MyList[MyList.Count - 1]).Click -= new VObject(N_Click);
         MyList.RemoveAt(MyList.Count - 1);
         if (!string.IsNullOrEmpty(MyCurrentSearch))
         {
            MyList.Info = Lang.Get("Loading");
            HCSafeThread.Start(new VEmpty(LoadArt));
         }
      }

      private void HippoSettings_OnLanguageChanged()
      {
         Text = Lang.Get("ClipArt");
      }

      protected override void OnResize()
      {
         // Drawing is held off while the scroll control is resized to fill the tab.
         Rendering = false;
         MyScroll.Size = Size;
         Rendering = true;
      }
	}
}
