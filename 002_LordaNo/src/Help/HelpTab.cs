/*
 * Builds the help tab. It loads HelpData and places a contents tree and a document viewer, each
 * inside a scroll control and an EditPanel, under one PanelManager. Link clicks, tree selection,
 * search-result clicks and toolbar buttons each reset the scroll, set the viewer's page and push
 * that page onto a history list. Previous and Next only move HistoryIndex and show the stored
 * page. Print and PrintAll pass a per-sheet callback to HCPrintDocument. The callbacks keep their
 * position in the shared Print fields between sheets and reset it when Page is 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Controls;

namespace LordaNo.Help
{
	public class HelpTab: MultiTabControl
	{
		#region Fields

		private HelpData MyData;
		private Contents MyContents = new Contents();
		private DocumentViewer MyDocumentViewer = new DocumentViewer();
		private PanelManager MyPanelManager = new PanelManager("Help",.2);
		private EditPanel MyPanelContents = new EditPanel();
		private EditPanel MyPanelDocumentViewer = new EditPanel();
		private PeldeLia.ScrollControl MyScrollDocument = new PeldeLia.ScrollControl();
		/// <summary>
		/// The same list is passed to MyData.Search, the viewer and each search page, so the
		/// current search words are used for highlighting on screen and in print.
		/// </summary>
		private List<string> MySearchWords = new List<string>();
		private PeldeLia.ScrollControl MyScrollContents = new PeldeLia.ScrollControl();
		private List<HelpSearchResult> MySearchResults;
		private PanelLabel ZoomLabel = null;
		private HCForm MyParent;
		/// <summary>
		/// This is the index of the next item to print on the current help page. It carries the
		/// position from one printed sheet to the next.
		/// </summary>
		private int PrintIndex = 0;
		private int PrintDocumentIndex = 0;
		private HelpPageData PrintDocument = null;
		/// <summary>
		/// This holds the help pages in print order, flattened from the data tree by PrintAll.
		/// </summary>
		private List<HelpPageData> PrintPages = new List<HelpPageData>();

		#endregion Fields
		#region Constructors

		public HelpTab(HCForm NewParent, string File, string NewImages): base()
		{
			MyParent = NewParent;
			MyData = new HelpData(NewParent, File, NewImages);
			MyContents.Data = MyData;
			
			MyDocumentViewer.Page = MyData.GetFirstPage();
			// The first page becomes history entry 0, so Previous has a starting point.
			AddHistory(MyDocumentViewer.Page);
			
			MyPanelDocumentViewer.Text = MyDocumentViewer.Page.Text;
			MyPanelDocumentViewer.AddButton("Previous", "~Previous", Symbols.Left);
			MyPanelDocumentViewer.AddButton("Next", "~Next", Symbols.Right);
			MyPanelDocumentViewer.AddRepeatButton("ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"));
			ZoomLabel = MyPanelDocumentViewer.AddLabel(50);
			ZoomLabel.Text = new LangText(MyDocumentViewer.Zoom + "%");
			MyPanelDocumentViewer.AddRepeatButton("ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"));
			// Panel button presses are sent to OnToolBarSelect, so the panel buttons and the
			// toolbar share one dispatcher.
			MyPanelDocumentViewer.OnSelect += new VString(MyPanelDocumentViewer_OnSelect);
			Version v = Tools.Version;
			Text = SoftwareSettings.FullSoftwareName + " " + v.Major + "." + v.Minor + " " + Lang.Get("Help");
			MyContents.BackColor = HCColors.White;
			Controls.Add(MyPanelManager);
			MyPanelManager.SetControls(MyPanelContents, MyPanelDocumentViewer, null, null);
			MyDocumentViewer.BackColor = HCColors.White;
			MyDocumentViewer.OnLinkClick += new VString(MyDocumentViewer_OnLinkClick);
			MyPanelContents.Control = MyScrollContents;
			MyScrollContents.Control = MyContents;
			MyScrollContents.Bars = ScrollControlBars.Both;
			MyPanelContents.Text = new LangText("~Contents");
			MyContents.OnFocusItem += new VNestItem(MyContents_OnSelect);
			MyContents.OnShow += new VNestItem(MyContents_OnShow);
			MyPanelDocumentViewer.Control = MyScrollDocument;
			MyScrollDocument.Control = MyDocumentViewer;
			MyScrollDocument.Bars = ScrollControlBars.Both;
			// When the language changes, the tab title and the help data are rebuilt and the
			// viewer is redrawn.
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
		}


		#endregion Constructors

		#region History

		private List<IHelpPage> MyHistory = new List<IHelpPage>();
		/// <summary>
		/// The index is -1 while the history is empty, so the first AddHistory call makes it 0.
		/// </summary>
		private int HistoryIndex = -1;

		/// <summary>
		/// Adding a page discards any forward entries. For example, with history [A,B,C] after
		/// going back to index 0, adding D sets the index to 1, removes B and C, and leaves [A,D].
		/// </summary>
		private void AddHistory(IHelpPage NewPage)
		{
			HistoryIndex++;
			while (MyHistory.Count > HistoryIndex) MyHistory.RemoveAt(HistoryIndex);
			MyHistory.Add(NewPage);
		}

		/// <summary>
		/// This shows the entry at HistoryIndex without adding to the history. Previous and Next
		/// can therefore move back and forth without changing the list.
		/// </summary>
		private void ShowHistory()
		{
			IHelpPage p = MyHistory[HistoryIndex];
			MyScrollDocument.HorizontalValue = 0;
			MyScrollDocument.VerticalValue = 0;
			MyDocumentViewer.Page = p;
			// The entry can be null, because a link that matched no page still adds a history
			// entry. The panel title is then left unchanged.
			if (p == null) MyScrollDocument.VerticalValue = 0;
			else
			{
				MyPanelDocumentViewer.Text = p.Text;
				if (p is HelpPageData) MyContents.SelectPage((HelpPageData)p);
			}
		}

		#endregion History
		#region Events

		private void MyDocumentViewer_OnLinkClick(string Value1)
		{
			// If the link names no known page, p is null. Null is still shown and added to
			// history, but only a found page is tracked.
			HelpPageData p = MyData.FindPage(Value1);
			MyScrollDocument.HorizontalValue = 0;
			MyScrollDocument.VerticalValue = 0;
			MyDocumentViewer.Page = p;
			AddHistory(p);
			if (p == null) MyScrollDocument.VerticalValue = 0;
			else
			{
				MyPanelDocumentViewer.Text = p.Text;
				MyContents.SelectPage(p);
				Tools.Track(Tools.PlatformCode + "HelpPage," + p.Text.Value);
			}
		}

		private void MyContents_OnShow(NestItem Item)
		{
			MyScrollContents.ShowBox(Item.Bounds);
		}

		private void MyPanelDocumentViewer_OnSelect(string Value1)
		{
			OnToolBarSelect(null, Value1);
		}

		private void P_OnClickPage(object Value)
		{
			HelpSearchResult s = (HelpSearchResult)Value;
			// A result with alternative words stands for a suggested query. The words are joined
			// with spaces, for example ["red","box"] becomes "red box", and the search runs again.
			// Appending to the null q yields just the first word.
			if (s.Alternative != null)
			{
				string q = null;
				for(int i = 0; i < s.Alternative.Count; i++)
				{
					if (i > 0) q += " ";
					q += s.Alternative[i];
				}
				RequestSearch(q);
				Tools.Track(Tools.PlatformCode + "HelpSearchAlt," + q);
			}
			else
			{
				MyScrollDocument.HorizontalValue = 0;
				MyScrollDocument.VerticalValue = 0;
				MyDocumentViewer.Page = s.Page;
				AddHistory(MyDocumentViewer.Page);
				if (s.Page == null) MyScrollDocument.VerticalValue = 0;
				else
				{
					MyPanelDocumentViewer.Text = s.Page.Text;
					// This scrolls to the matched item by adding up the heights of the items
					// before it. With s.Index 2 and heights 40 and 60, the view scrolls to y =
					// 100.
					int y = 0;
					for(int i = 0; i < s.Index; i++) y += s.Page[i].Height;
					MyScrollDocument.VerticalValue = y;
					MyContents.SelectPage(s.Page);
					Tools.Track(Tools.PlatformCode + "HelpPage," + s.Page.Text.Value);
				}
			}
		}

		public override void Dispose()
		{
			HelpImageManager.Clear();
		}

		#endregion Events

		#region MultiTabControl Members

		public override int Search(string Query)
		{
			Tools.Track(Tools.PlatformCode + "SearchHelp2," + Query + "," + DrarevexSettings.Language);
			// The number of results is returned to the caller. The results page goes into the
			// history so that Previous can return to the page shown before the search.
			MySearchResults = MyData.Search(Query, MySearchWords);
			MyDocumentViewer.SearchWords = MySearchWords;
			HelpSearchPage ps = new HelpSearchPage(MySearchResults, MySearchWords);
			ps.OnClickPage += new VObject(P_OnClickPage);
			MyDocumentViewer.Page = ps;
			AddHistory(ps);
			MyScrollDocument.VerticalValue = 0;
			return MySearchResults.Count;
		}

		private void MyContents_OnSelect(NestItem Item)
		{
			// Only page entries open in the viewer, so selecting a folder does nothing.
			if (Item.Object is HelpPageData)
			{
				HelpPageData pgd = (HelpPageData)Item.Object;
				// This skips re-selecting the page already shown, which would add a duplicate
				// history entry.
				if (MyDocumentViewer.Page != pgd)
				{
					MyScrollDocument.HorizontalValue = 0;
					MyScrollDocument.VerticalValue = 0;
					MyDocumentViewer.Page = pgd;
					AddHistory(MyDocumentViewer.Page);
					MyPanelDocumentViewer.Text = pgd.Text;
					Tools.Track(Tools.PlatformCode + "HelpPage," + pgd.Text.Value);
				}
			}
		}

		private void HippoSettings_OnLanguageChanged()
		{
			Version v = Tools.Version;
			Text = SoftwareSettings.FullSoftwareName + " " + v.Major + "." + v.Minor + " " + Lang.Get("Help");
			MyData.Refresh();
			MyDocumentViewer.Refresh();
			MyDocumentViewer.Invalidate();
		}

		static Dictionary<string, int> ToolBarIndex = null;

		public override void OnToolBarSelect(object Value1, string NewId)
		{
			if (NewId != null)
			{
				// The id map is static and built on first use, so all help tabs share it. An id
				// that is not in the map is ignored.
				if (ToolBarIndex == null) ToolBarIndex = new Dictionary<string, int>(7)
				{
					{ "Next", 0 },
					{ "Previous", 1 },
					{ "Print", 2 },
					{ "PrintAll", 3 },
					{ "ZoomPlus", 4 },
					{ "ZoomMinus", 5 },
					{ "NextSearch", 6 }
				};

				int a2;
				if (ToolBarIndex.TryGetValue(NewId, out a2))
				{
					switch(a2)
					{
						case 0:
							// Next and Previous move only within the list's bounds and then show
							// the entry through ShowHistory.
							if (HistoryIndex < MyHistory.Count - 1)
							{
								HistoryIndex++;
								ShowHistory();
							}
							break;

						case 1:
							if (HistoryIndex > 0)
							{
								HistoryIndex--;
								ShowHistory();
							}
							break;

						case 2: Print(); break;
						case 3: PrintAll(); break;

						case 4:
							// The zoom changes in steps of 10 and the label is refreshed to show
							// the new percentage.
							MyDocumentViewer.Zoom += 10;
							ZoomLabel.Text = new LangText(MyDocumentViewer.Zoom + "%");
							break;

						case 5:
							MyDocumentViewer.Zoom -= 10;
							ZoomLabel.Text = new LangText(MyDocumentViewer.Zoom + "%");
							break;

						case 6: NextSearch(); break;
					}
				}
			}
		}

		private void PrintAll()
		{
			// This flattens the data tree depth-first into PrintPages. Folders are expanded
			// recursively through AddPrintFolder, and every other entry is cast to HelpPageData.
			PrintPages.Clear();
			for(int i = 0; i < MyData.Count; i++)
			{
				if (MyData[i] is HelpFolderData) AddPrintFolder((HelpFolderData)MyData[i]);
				else PrintPages.Add((HelpPageData)MyData[i]);
			}

			// The title uses a hyphen between the major and minor version, unlike the dotted tab
			// title.
			HCPrintDocument d = new HCPrintDocument(MyParent, SoftwareSettings.FullSoftwareName + " " + Tools.Version.Major + "-" + Tools.Version.Minor, new BoolDrawPage(Doc_PrintAllPage));
			d.Print(MyParent);
			d.Dispose();
		}

		private void AddPrintFolder(HelpFolderData Folder)
		{
			for(int i = 0; i < Folder.Count; i++)
			{
				if (Folder[i] is HelpFolderData) AddPrintFolder((HelpFolderData)Folder[i]);
				else PrintPages.Add((HelpPageData)Folder[i]);
			}
		}

		/// <summary>
		/// This is called once per printed sheet. Returning true asks for another sheet. Page 0
		/// restarts at the first help page.
		/// </summary>
		private bool Doc_PrintAllPage(HCPrintDocument Document, HCGraphics Canvas, Rectangle Bounds, int Page)
		{
			if (Page == 0)
			{
				PrintDocument = PrintPages[0];
				PrintDocumentIndex = 0;
				PrintIndex = 0;
			}

			int y = Bounds.Top;
			IHelpPageItem pgi;
			// Items are measured at scale 1 for print and placed one below another. The bottom 24
			// pixels are kept for the page number. Because y starts at Bounds.Top, the first item
			// on each sheet is always drawn even if it is taller than the sheet. For example, with
			// the page-number band starting at 1026, an item at y 900 with height 200 waits for
			// the next sheet.
			while (PrintIndex < PrintDocument.Count)
			{
				pgi = PrintDocument[PrintIndex];
				pgi.Measure(Canvas, Bounds.Width, 1, true);
				if (y > Bounds.Top && y + pgi.PrintHeight > Bounds.Bottom - 24) break;
				pgi.Render(Canvas, Bounds.Left, y, Bounds.Width, 1, false, false, true, MySearchWords);
				y += pgi.PrintHeight;
				PrintIndex++;
			}

			Art.DrawTextInCenter(Canvas, Lang.Get("PageNumber", Page + 1), 16, ArtColors.InputTextBrush, new HCRectangle(Bounds.Left, Bounds.Bottom - 24, Bounds.Width, 24));

			// When a help page is finished, the next one starts on a new sheet. False is returned
			// only after the last page.
			if (PrintIndex < PrintDocument.Count) return true;
			PrintDocumentIndex++;
			if (PrintDocumentIndex < PrintPages.Count)
			{
				PrintDocument = PrintPages[PrintDocumentIndex];
				PrintIndex = 0;
				return true;
			}
			return false;
		}

		private void Print()
		{
			if (MyDocumentViewer.Page == null) return;
			HCPrintDocument d = new HCPrintDocument(MyParent, (string)MyDocumentViewer.Page.Text, new BoolDrawPage(Doc_PrintPage));
			d.Print(MyParent);
			d.Dispose();
		}

		/// <summary>
		/// This works like Doc_PrintAllPage but only for the page the viewer is currently showing.
		/// It uses the same PrintIndex, which is reset on sheet 0.
		/// </summary>
		private bool Doc_PrintPage(HCPrintDocument Document, HCGraphics Canvas, Rectangle Bounds, int Page)
		{
			IHelpPageItem pgi;
			int y = Bounds.Top;
			if (Page == 0) PrintIndex = 0;
			while (PrintIndex < MyDocumentViewer.Page.Count)
			{
				pgi = MyDocumentViewer.Page[PrintIndex];
				pgi.Measure(Canvas, Bounds.Width, 1, true);
				if (y > Bounds.Top && y + pgi.PrintHeight > Bounds.Bottom - 24) break;
				pgi.Render(Canvas, Bounds.Left, y, Bounds.Width, 1, false, false, true, MySearchWords);
				y += pgi.PrintHeight;
				PrintIndex++;
			}

			Art.DrawTextInCenter(Canvas, Lang.Get("PageNumber", Page + 1), 16, ArtColors.InputTextBrush, new HCRectangle(Bounds.Left, Bounds.Bottom - 24, Bounds.Width, 24));

			return PrintIndex < MyDocumentViewer.Page.Count;
		}

		#endregion MultiTabControl Members
		#region Overriden MultiTabControl Members

		protected override void OnResize()
		{
			// The panel manager is kept the same size as the tab so that both panels fill it.
			MyPanelManager.Size = Size;
		}

		#endregion Overriden MultiTabControl Members
	}
}
