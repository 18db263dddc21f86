/*
 * Shows a help page as a zoomable sheet that sizes itself to its content, and raises OnLinkClick
 * when a link or a previous/next button is clicked. Refresh measures every page item at the
 * current zoom. OnMouseMove then finds the hovered item by adding up those heights from the top
 * margin, and OnRender stacks items the same way, so both rely on the heights Refresh last stored.
 * OverItem, LinkIndex and Pressed are shared by the mouse handlers and the renderer to draw hover
 * and pressed states. The four other classes are fixed-height page items that read optional parts
 * from XML and draw them through HelpRender.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using PeldeLia.Languages;
using System.Collections.Generic;

namespace LordaNo.Help
{
	/// <summary>
	/// Page layout from the top: a previous/next bar when the page has a neighbour, the page items,
	/// a second previous/next bar, then the language note for any language other than US English.
	/// </summary>
	internal class DocumentViewer : HCControl , PeldeLia.IScrollControl
	{
		private IHelpPage MyPage;
		private bool MyPressed;
		private IHelpPageItem MyOverItem;
		private HelpNextPreviousLink MyLinks;
		/// <summary>
		/// Last LinkIndex seen by the OverItem setter, so that moving between halves or bars of the
		/// same MyLinks object still counts as a change and repaints.
		/// </summary>
		private int OldLinkIndex;
		/// <summary>
		/// Percent scale; 100 means Scale 1.0 in measuring, hit-testing and rendering.
		/// </summary>
		private int MyZoom = 100;
		private List<string> MySearchWords = new List<string>();
		/// <summary>
		/// Extra note drawn at the page bottom when the interface language is not US English; its
		/// text is refreshed when the language changes.
		/// </summary>
		private HelpIconData MyLanguageNote = new HelpIconData();

		public DocumentViewer()
		{
			MyLanguageNote.Image = "Earth";
			MyLanguageNote.SubText = new LangText("~LanguageNote");

			// Goes through the clamping setter; a stored 100 equals the default, so nothing is
			// saved or remeasured then.
			Zoom = SoftwareSettings.GetInteger("HelpZoom", 100);
			base.Selectable = true;
			ImageCache.OnImageLoaded += OnVideoImageLoaded;
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
		}

		/// <summary>
		/// Receives the target page name: the text after "Page=" and its first dot for a link, or
		/// the neighbouring page's Text value for previous/next.
		/// </summary>
		public event VString OnLinkClick;

		/// <summary>
		/// Which previous/next half is hovered: 1 top previous, 2 top next, 3 bottom previous, 4
		/// bottom next, and -1 before the first hover. OnRender treats values below 3 as the top
		/// bar and above 2 as the bottom bar.
		/// </summary>
		private int LinkIndex = -1;


		private void HippoSettings_OnLanguageChanged()
		{
			this.MyLanguageNote.Refresh();
		}

		/// <summary>
		/// May be raised off the UI thread, so the repaint is marshalled with Invoke when needed;
		/// any exception here is swallowed and does not reach the raiser of the event.
		/// </summary>
		private void OnVideoImageLoaded(string Url)
		{
			try
			{
				if (InvokeRequired)
				{
					base.Invoke(new VEmpty(Invalidate));
				}
				else
				{
					Invalidate();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Setting the list repaints so items can highlight the words; the list is kept by
		/// reference, not copied.
		/// </summary>
		public List<string> SearchWords
		{
			get
			{
				return MySearchWords;
			}
			set
			{
				MySearchWords = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Text items become pressed only with the right button, other hovered items with any
		/// button; nothing happens when no item is hovered.
		/// </summary>
		public override void OnMouseDown(HCMouseEvent e)
		{
			Focus();

			if (OverItem != null)
			{
				if (OverItem.Clickable != ClickableTypes.Text || e.Button == MouseButtons.Right)
				{
					Pressed = true;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Acts only if the press began on an item. Rendering is switched off during handling and
		/// back on at the end, around any page change that OnLinkClick triggers.
		/// </summary>
		public override void OnMouseUp(HCMouseEvent e)
		{
			if (Pressed)
			{
				Rendering = false;
				Pressed = false;

				if (OverItem != null)
				{
					if (OverItem.Clickable != ClickableTypes.Text || e.Button == MouseButtons.Right)
					{
						// Navigation happens only if the item's own Click accepts the point.
						if (OverItem.Click(this, e.Location))
						{
							if (OverItem is HelpLink)
							{
								HelpLink Link = (HelpLink)OverItem;

								// Only "Page=" links navigate; the text is cut after its first
								// dot, e.g. "Page=a.b.c" gives "b.c" and "Page=b" gives "b".
								if (Link.Url.StartsWith("Page="))
								{
									string New = Link.Url.Substring(5);

									int i = New.IndexOf('.');
									if (i > -1)
									{
										New = New.Substring(i + 1);
									}

									if (OnLinkClick != null)
									{
										OnLinkClick(New);
									}
								}
							}
							else if (OverItem is HelpNextPreviousLink)
							{
								HelpNextPreviousLink Link = (HelpNextPreviousLink)OverItem;

								// OverRight was set by OnMouseMove from the half of the bar the
								// pointer was over.
								if (Link.OverRight == false)
								{
									if (OnLinkClick != null && Link.Page.PreviousPage != null)
									{
										OnLinkClick(Link.Page.PreviousPage.Text.Value);
									}

								}
								else
								{
									if (OnLinkClick != null && Link.Page.NextPage != null)
									{
										OnLinkClick(Link.Page.NextPage.Text.Value);
									}

								}
							}
						}
					}
				}

				Invalidate();
				Rendering = true;
			}
		}

		/// <summary>
		/// Hit-tests in the order OnRender draws: top bar, items, bottom bar, with hcty as the
		/// running top. Frozen while pressed so the target cannot change before mouse up. A point
		/// below every row, or exactly on a row edge since both bounds are exclusive, leaves
		/// OverItem as it was.
		/// </summary>
		public override void OnMouseMove(HCMouseEvent e)
		{
			if (MyPage != null && Pressed == false)
			{
				Rendering = false;

				IHelpPageItem Item;

				float Scale = Zoom / 100f;
				// Top margin at the current zoom, e.g. Zoom 150 gives 45 px, the same value as
				// Spacing in Refresh and OnRender.
				int cwy = (int)(30f * Scale);
				int hcty = cwy;

				//Previous and Next Links
				if (MyLinks.Page != null)
				{
					// The bar exists only when the page has a neighbour; the same test in Refresh
					// and OnRender keeps hit areas and drawn areas aligned.
					if (MyLinks.Page.PreviousPage != null || MyLinks.Page.NextPage != null)
					{
						Item = MyLinks;

						if (e.Y > hcty && e.Y < hcty + Item.Height)
						{
							// The left half of the control is previous and the right half is next;
							// hovering a side with no page clears the hover.
							if (e.X < (Width / 2))
							{
								//Previous Link
								if (MyLinks.Page.PreviousPage == null)
								{
									OverItem = null;
									Rendering = true;
									return;
								}

								LinkIndex = 1;
								MyLinks.OverRight = false;
							}
							else
							{
								//Next Link
								if (MyLinks.Page.NextPage == null)
								{
									OverItem = null;
									Rendering = true;
									return;
								}

								LinkIndex = 2;
								MyLinks.OverRight = true;
							}
							// LinkIndex is set before OverItem so the setter sees the new index
							// and repaints even though the item is still MyLinks.
							OverItem = Item;
							Rendering = true;

							return;
						}

						hcty += Item.Height;
					}
				}

				for (int i = 0; i < MyPage.Count; i++)
				{
					Item = MyPage[i];

					if (e.Y > hcty && e.Y < hcty + Item.Height)
					{
						// Items with ClickableTypes.None never become OverItem, so they get no
						// hover, cursor change or click.
						if (Item.Clickable != ClickableTypes.None)
						{
							OverItem = Item;
						}
						else
						{
							OverItem = null;
						}

						Rendering = true;
						return;
					}

					hcty += Item.Height;
				}

				//Previous and Next Links
				if (MyLinks.Page != null)
				{
					if (MyLinks.Page.PreviousPage != null || MyLinks.Page.NextPage != null)
					{
						Item = MyLinks;

						if (e.Y > hcty && e.Y < hcty + Item.Height)
						{
							if (e.X < (Width / 2))
							{
								//Previous Link
								if (MyLinks.Page.PreviousPage == null)
								{
									OverItem = null;
									Rendering = true;
									return;
								}

								LinkIndex = 3;
								MyLinks.OverRight = false;
							}
							else
							{
								//Next Link
								if (MyLinks.Page.NextPage == null)
								{
									OverItem = null;
									Rendering = true;
									return;
								}

								LinkIndex = 4;
								MyLinks.OverRight = true;
							}
							OverItem = Item;
							Rendering = true;

							return;
						}

						hcty += Item.Height;
					}
				}

				Rendering = true;
			}
		}

		/// <summary>
		/// A pressed item keeps its hover when the pointer leaves, so mouse up can still act on it.
		/// </summary>
		public override void OnMouseLeave()
		{
			if (Pressed == false && OverItem != null)
			{
				OverItem = null;
			}
		}

		private bool Pressed
		{
			get
			{
				return MyPressed;
			}
			set
			{
				MyPressed = value;
			}
		}

		/// <summary>
		/// The setter repaints and sets the cursor only on change: hand for buttons and grids,
		/// I-beam for other clickable items, arrow for none.
		/// </summary>
		private IHelpPageItem OverItem
		{
			get
			{
				return MyOverItem;
			}
			set
			{
				if (MyOverItem != value || LinkIndex != OldLinkIndex)
				{
					OldLinkIndex = LinkIndex;
					MyOverItem = value;

					Invalidate();

					if (MyOverItem == null)
					{
						Cursor = HCCursor.Arrow;
					}
					else
					{
						if (MyOverItem.Clickable == ClickableTypes.Button || MyOverItem.Clickable == ClickableTypes.Grid)
						{
							Cursor = HCCursor.Hand;
						}
						else
						{
							Cursor = HCCursor.IBeam;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clamped to 40 to 200, e.g. 250 becomes 200; a changed value is saved to settings at once
		/// and the layout is remeasured.
		/// </summary>
		public int Zoom
		{
			get
			{
				return MyZoom;
			}
			set
			{
				if (value < 40)
				{
					value = 40;
				}
				else if (value > 200)
				{
					value = 200;
				}

				if (MyZoom != value)
				{
					MyZoom = value;
					SoftwareSettings.SetInteger("HelpZoom", MyZoom);
					SoftwareSettings.Save();
					Refresh();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Form rendering is suspended while the page and layout change. MyLinks is created on the
		/// first assignment, which OnMouseMove and OnRender rely on whenever MyPage is set; only
		/// HelpPageData pages get previous/next bars.
		/// </summary>
		public IHelpPage Page
		{
			get
			{
				return MyPage;
			}
			set
			{
				if (MyPage != value)
				{
					HCForm f = FindForm();
					if (f != null)
					{
						f.Rendering = false;
					}

					MyPage = value;

					if (MyLinks == null)
					{
						MyLinks = new HelpNextPreviousLink(FindForm(), null);
					}

					if (value is HelpPageData)
					{
						MyLinks.Page = (HelpPageData)value;
					}
					else
					{
						MyLinks.Page = null;
					}

					Refresh();
					Focus();

					Invalidate();

					if (f != null)
					{
						f.Rendering = true;
					}
				}
			}
		}

		/// <summary>
		/// Skips layout while the parent is missing or 20 px wide or less.
		/// </summary>
		public override void Refresh()
		{
			if (Parent != null && Parent.Width > 20)
			{
				Refresh(Parent.Width, Parent.Height);
			}
		}

		/// <summary>
		/// Width is the parent width but not under 600 px times Scale, e.g. Zoom 150 with parent
		/// 700 gives 900. Height sums the top margin, each item measured at width minus both
		/// margins, the language note, the links bar twice and a bottom margin; the control takes
		/// the larger of that and the parent height, and at least 400.
		/// </summary>
		public void Refresh(int NewParentWidth, int NewParentHeight)
		{
			if (Parent != null && NewParentWidth > 20)
			{
				int NewWidth = NewParentWidth;

				float Scale = Zoom / 100f;

				if (NewWidth < 600f * Scale)
				{
					NewWidth = (int)(600f * Scale);
				}

				int Height = 0;

				if (MyPage != null)
				{
					IHelpPageItem Item;
					HCGraphics CloneCanvas = CreateGraphics();

					int Spacing = (int)(30f * Scale);
					int NewHeight = Spacing;

					for (int i = 0; i < MyPage.Count; i++)
					{
						Item = MyPage[i];
						Item.Measure(CloneCanvas, NewWidth - Spacing - Spacing, Scale, false);
						NewHeight += Item.Height;
					}

					if (DrarevexSettings.Language != PeldeLia.LanguageNames.USEnglish)
					{
						MyLanguageNote.Measure(CloneCanvas, NewWidth - Spacing - Spacing, Scale, false);
						NewHeight += MyLanguageNote.Height;
					}

					if (MyLinks.Page != null)
					{
						if (MyLinks.Page.PreviousPage != null || MyLinks.Page.NextPage != null)
						{
							MyLinks.Measure(CloneCanvas, NewWidth - Spacing - Spacing, Scale, false);
							// Counted twice because the bar is drawn both above and below the
							// items.
							NewHeight += MyLinks.Height + MyLinks.Height;
						}
					}

					CloneCanvas.Dispose();

					// Example at Scale 1 with items of 300 and 200 and no note or bar: 30 + 500 +
					// 30 = 560; with parent height 700 the control gets 700, with parent height
					// 300 it gets 560.
					Height = NewHeight + Spacing;

					if (Height < NewParentHeight)
					{
						Height = NewParentHeight;
					}
					else
					{
						NewParentHeight = Height;
					}
				}

				if (NewParentHeight < 400)
				{
					NewParentHeight = 400;
				}

				Size = new HCSize(NewWidth, NewParentHeight);
			}
		}

		/// <summary>
		/// Paints in layers: workspace background, a page sheet inset by Shadow, a border and
		/// shadow path, then content in the same stacking order as Refresh and OnMouseMove.
		/// </summary>
		public override void OnRender(HCEvent e)
		{
			e.Graphics.Rough();

			//Background
			e.Graphics.FillRectangle(ArtColors.AppWorkspaceBrush, new HCRectangle(0, 0, Width, Height));

			//Page
			float Scale = Zoom / 100f;

			int Shadow = (int)(10f * Scale);
			e.Graphics.FillRectangle(ArtColors.InputBrush, Shadow, Shadow, Width - Shadow - Shadow, Height - Shadow - Shadow);

			HCPath DownRight = new HCPath();
			int Border = (int)(2f * Scale);
			// Thin strips along the top and left edges, and double-width strips offset by Shadow
			// along the right and bottom, which form the drop shadow.
			DownRight.AddRectangle(new HCRectangle(0, 0, Width, Border));
			DownRight.AddRectangle(new HCRectangle(0, Border, Border, Height - Border));
			DownRight.AddRectangle(new HCRectangle(Width - Shadow, Shadow + Border + Border, Border + Border, Height - Shadow - Shadow));
			DownRight.AddRectangle(new HCRectangle(Shadow + Border + Border, Height - Shadow, Width - Shadow - Shadow - Border - Border, Border + Border));

			e.Graphics.FillPath(ArtColors.ShadowBrush, DownRight);

			//Content
			int Spacing = (int)(30f * Scale);
			int Top = Spacing;

			e.Graphics.Smooth();

			if (MyPage != null)
			{
				if (MyLinks.Page != null)
				{
					if (MyLinks.Page.PreviousPage != null || MyLinks.Page.NextPage != null)
					{
						// Only the top bar is highlighted here; LinkIndex 3 and 4 belong to the
						// bottom bar.
						if (OverItem == MyLinks && LinkIndex < 3)
						{
							int LinkLeft = 0;

							if (LinkIndex == 2)
							{
								// Each half-button is (content width + 10) / 2 wide, so the next
								// button starts that far right; e.g. Width 800 at Scale 1 gives
								// (740 + 10) / 2 = 375, next button at x 400.
								LinkLeft = (Width - Spacing - Spacing + 10) / 2;
							}

							if (Pressed)
							{
								Art.DrawFlatButton(e.Graphics, new HCRectangle(Spacing - 5 + LinkLeft, Top - 5, (Width - Spacing - Spacing + 10) / 2, MyLinks.Height), PushButtonState.Pressed);
							}
							else
							{
								Art.DrawFlatButton(e.Graphics, new HCRectangle(Spacing - 5 + LinkLeft, Top - 5, (Width - Spacing - Spacing + 10) / 2, MyLinks.Height), PushButtonState.Over);
							}
						}

						MyLinks.Render(e.Graphics, Spacing, Top, Width - Spacing - Spacing, Scale, OverItem == MyLinks && LinkIndex < 3, OverItem == MyLinks && LinkIndex < 3 && Pressed, false, null);
						Top += MyLinks.Height;
					}
				}

				IHelpPageItem Item;

				for (int i = 0; i < MyPage.Count; i++)
				{
					Item = MyPage[i];

					// Items outside the clip rectangle are not drawn, but Top still advances so
					// later items keep their positions.
					if (Top + Item.Height > e.Clip.Top && Top < e.Clip.Bottom)
					{
						if (OverItem == Item && OverItem.Clickable == ClickableTypes.Button)
						{
							if (Pressed)
							{
								Art.DrawFlatButton(e.Graphics, new HCRectangle(Spacing - 5, Top - 5, Width - Spacing - Spacing + 10, Item.Height), PushButtonState.Pressed);
							}
							else
							{
								Art.DrawFlatButton(e.Graphics, new HCRectangle(Spacing - 5, Top - 5, Width - Spacing - Spacing + 10, Item.Height), PushButtonState.Over);
							}
						}

						Item.Render(e.Graphics, Spacing, Top, Width - Spacing - Spacing, Scale, OverItem == Item, OverItem == Item && Pressed, false, MySearchWords);
					}

					Top += Item.Height;
				}

				if (MyLinks.Page != null)
				{
					if (MyLinks.Page.PreviousPage != null || MyLinks.Page.NextPage != null)
					{
						int LinkLeft = 0;

						if (LinkIndex == 4)
						{
							LinkLeft = (Width - Spacing - Spacing + 10) / 2;
						}

						if (OverItem == MyLinks && LinkIndex > 2)
						{
							if (Pressed)
							{
								Art.DrawFlatButton(e.Graphics, new HCRectangle(Spacing - 5 + LinkLeft, Top - 5, (Width - Spacing - Spacing + 10) / 2, MyLinks.Height), PushButtonState.Pressed);
							}
							else
							{
								Art.DrawFlatButton(e.Graphics, new HCRectangle(Spacing - 5 + LinkLeft, Top - 5, (Width - Spacing - Spacing + 10) / 2, MyLinks.Height), PushButtonState.Over);
							}
						}

						MyLinks.Render(e.Graphics, Spacing, Top, Width - Spacing - Spacing, Scale, OverItem == MyLinks && LinkIndex > 2, OverItem == MyLinks && LinkIndex > 2 && Pressed, false, null);
						Top += MyLinks.Height;
					}
				}
			}

			// Drawn even with no page, then at the top margin.
			if (DrarevexSettings.Language != PeldeLia.LanguageNames.USEnglish)
			{
				MyLanguageNote.Render(e.Graphics, Spacing, Top, Width - Spacing - Spacing, Scale, false, false, false, null);
			}
		}
	}

	/// <summary>
	/// A help item that draws a mock application window: menu bar, toolbar, a tab, and timeline,
	/// library, editor and properties panels built from the XML node's children. It cannot be
	/// clicked or searched and adds no search words.
	/// </summary>
	class HelpAnimator : IHelpPageItem
	{
		private int MyHeight;
		private int MyPrintHeight;
		private HelpMenuBar MyMenuBar;
		private HelpToolBar MyToolBar;
		private HelpTimeline MyTimeline;
		private HelpLibrary MyLibrary;
		private HelpEditor MyEditor;
		private HelpProperties MyProperties;
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(int.MaxValue, 0);

		/// <summary>
		/// The version and maxversion entries are optional, defaulting to 1.0 and int.MaxValue.0.
		/// Children are matched by name: unknown names are ignored, a repeated name keeps the last
		/// one, and any missing part stays null.
		/// </summary>
		public HelpAnimator(XmlNode N, string NewImages)
		{
			if (N["maxversion"] != null)
			{
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (N["version"] != null)
			{
				MyVersion = new Version(N["version"].Value);
			}

			XmlNode n = N.FirstChild;

			while (n != null)
			{
				if (n.Name == "MenuBar")
				{
					MyMenuBar = new HelpMenuBar(n);
				}
				else if (n.Name == "ToolBar")
				{
					MyToolBar = new HelpToolBar(n);
				}
				else if (n.Name == "Timeline")
				{
					MyTimeline = new HelpTimeline(n, NewImages);
				}
				else if (n.Name == "Library")
				{
					MyLibrary = new HelpLibrary(n);
				}
				else if (n.Name == "Editor")
				{
					MyEditor = new HelpEditor(n, NewImages);
				}
				else if (n.Name == "Properties")
				{
					MyProperties = new HelpProperties(n, NewImages);
				}

				n = n.NextSibling;
			}
		}

		public string BasicText
		{
			get { return null; }
		}
		public Version Version
		{
			get { return MyVersion; }
		}
		public Version MaxVersion
		{
			get { return MyMaxVersion; }
		}
		public ClickableTypes Clickable
		{
			get { return ClickableTypes.None; }
		}
		public bool Click(HCControl Parent, HCPoint P)
		{
			return false;
		}
		public void GetSearchWords(Dictionary<string, int> NewWords) { }
		public bool Contains(List<string> Words)
		{
			return false;
		}
		public void Refresh() { }

		public int Height
		{
			get { return MyHeight; }
		}
		public int PrintHeight
		{
			get { return MyPrintHeight; }
		}

		/// <summary>
		/// Height ignores content and width: 10 plus 670 scaled, e.g. Scale 1.5 gives 1015. Print
		/// and screen heights are stored apart so one measure does not overwrite the other.
		/// </summary>
		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
		{
			if (Print)
			{
				MyPrintHeight = 10 + (int)(Scale * 670);
			}
			else
			{
				MyHeight = 10 + (int)(Scale * 670);
			}
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
		{
			// Right is taken before the cap so a right-to-left layout can keep the mock aligned to
			// the right edge.
			int Right = Left + Width;

			// Width is capped at 900 scaled; e.g. Width 1200, Left 30, Scale 1 gives Width 900,
			// and in right-to-left Left becomes 1230 - 900 = 330.
			if (Width > (int)(Scale * 900))
			{
				Width = (int)(Scale * 900);
			}

			if (DrarevexSettings.LanguageRTL)
			{
				Left = Right - Width;
			}

			// NewTop is passed by reference through every HelpRender call below, so each call can
			// move it down for the next section.
			int NewTop = Top;

			HelpRender.RenderTitlebar(Canvas, "Movie", Lang.Get("Untitled") + ".hani : DalraNia 4", false, Left, ref NewTop, Width, Scale);

			// Menu bar and toolbar are skipped when absent; the panel parts are passed on even
			// when null.
			if (MyMenuBar != null)
			{
				HelpRender.RenderMenuBar(Canvas, MyMenuBar.Items, Left, ref NewTop, Width, Scale);
			}

			if (MyToolBar != null)
			{
				HelpRender.RenderToolBar(Canvas, MyToolBar.Items, Left, ref NewTop, Width, Scale);
			}

			HelpRender.RenderTab(Canvas, "Movie", Lang.Get("Untitled"), false, Left, ref NewTop, Width, Scale);

			HelpRender.RenderAnimator(Canvas, MyTimeline, MyLibrary, MyEditor, MyProperties, Left, ref NewTop, Width, Scale);
		}
	}

	/// <summary>
	/// The same mock window without a timeline, showing a drawing tab beside the movie tab, with a
	/// shorter fixed height.
	/// </summary>
	class HelpAnimatorDrawing : IHelpPageItem
	{
		private int MyHeight;
		private int MyPrintHeight;
		private HelpMenuBar MyMenuBar;
		private HelpToolBar MyToolBar;
		private HelpLibrary MyLibrary;
		private HelpEditor MyEditor;
		private HelpProperties MyProperties;
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(int.MaxValue, 0);

		/// <summary>
		/// Same parsing rules as HelpAnimator; a Timeline child is ignored here.
		/// </summary>
		public HelpAnimatorDrawing(XmlNode N, string NewImages)
		{
			if (N["maxversion"] != null)
			{
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (N["version"] != null)
			{
				MyVersion = new Version(N["version"].Value);
			}

			XmlNode n = N.FirstChild;

			while (n != null)
			{
				if (n.Name == "MenuBar")
				{
					MyMenuBar = new HelpMenuBar(n);
				}
				else if (n.Name == "ToolBar")
				{
					MyToolBar = new HelpToolBar(n);
				}
				else if (n.Name == "Library")
				{
					MyLibrary = new HelpLibrary(n);
				}
				else if (n.Name == "Editor")
				{
					MyEditor = new HelpEditor(n, NewImages);
				}
				else if (n.Name == "Properties")
				{
					MyProperties = new HelpProperties(n, NewImages);
				}

				n = n.NextSibling;
			}
		}

		public string BasicText
		{
			get { return null; }
		}
		public Version Version
		{
			get { return MyVersion; }
		}
		public Version MaxVersion
		{
			get { return MyMaxVersion; }
		}
		public ClickableTypes Clickable
		{
			get { return ClickableTypes.None; }
		}
		public bool Click(HCControl Parent, HCPoint P)
		{
			return false;
		}
		public void GetSearchWords(Dictionary<string, int> NewWords) { }
		public bool Contains(List<string> Words)
		{
			return false;
		}
		public void Refresh() { }

		public int Height
		{
			get { return MyHeight; }
		}
		public int PrintHeight
		{
			get { return MyPrintHeight; }
		}

		/// <summary>
		/// Fixed at 10 plus 535 scaled, e.g. Scale 1 gives 545, with screen and print heights kept
		/// apart.
		/// </summary>
		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
		{
			if (Print)
			{
				MyPrintHeight = 10 + (int)(Scale * 535);
			}
			else
			{
				MyHeight = 10 + (int)(Scale * 535);
			}
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
		{
			int Right = Left + Width;

			// Same width cap and right-to-left alignment as HelpAnimator.Render.
			if (Width > (int)(Scale * 900))
			{
				Width = (int)(Scale * 900);
			}

			if (DrarevexSettings.LanguageRTL)
			{
				Left = Right - Width;
			}

			int NewTop = Top;

			HelpRender.RenderTitlebar(Canvas, "Movie", Lang.Get("Untitled") + ".hani : DalraNia 4", false, Left, ref NewTop, Width, Scale);

			if (MyMenuBar != null)
			{
				HelpRender.RenderMenuBar(Canvas, MyMenuBar.Items, Left, ref NewTop, Width, Scale);
			}

			if (MyToolBar != null)
			{
				HelpRender.RenderToolBar(Canvas, MyToolBar.Items, Left, ref NewTop, Width, Scale);
			}

			HelpRender.RenderTab(Canvas, "Drawing", Lang.Get("Drawing") + "1", "Movie", Lang.Get("Untitled"), false, Left, ref NewTop, Width, Scale);

			HelpRender.RenderAnimatorDrawing(Canvas, MyLibrary, MyEditor, MyProperties, Left, ref NewTop, Width, Scale);
		}
	}

	/// <summary>
	/// A mock window showing an image tab beside the movie tab, with only editor and properties
	/// panels below the bars.
	/// </summary>
	class HelpAnimatorImage : IHelpPageItem
	{
		private int MyHeight;
		private int MyPrintHeight;
		private HelpMenuBar MyMenuBar;
		private HelpToolBar MyToolBar;
		private HelpEditor MyEditor;
		private HelpProperties MyProperties;
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(int.MaxValue, 0);

		/// <summary>
		/// Timeline and Library children are ignored here; other parsing rules match HelpAnimator.
		/// </summary>
		public HelpAnimatorImage(XmlNode N, string NewImages)
		{
			if (N["maxversion"] != null)
			{
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (N["version"] != null)
			{
				MyVersion = new Version(N["version"].Value);
			}

			XmlNode n = N.FirstChild;

			while (n != null)
			{
				if (n.Name == "MenuBar")
				{
					MyMenuBar = new HelpMenuBar(n);
				}
				else if (n.Name == "ToolBar")
				{
					MyToolBar = new HelpToolBar(n);
				}
				else if (n.Name == "Editor")
				{
					MyEditor = new HelpEditor(n, NewImages);
				}
				else if (n.Name == "Properties")
				{
					MyProperties = new HelpProperties(n, NewImages);
				}

				n = n.NextSibling;
			}
		}

		public string BasicText
		{
			get { return null; }
		}
		public Version Version
		{
			get { return MyVersion; }
		}
		public Version MaxVersion
		{
			get { return MyMaxVersion; }
		}
		public ClickableTypes Clickable
		{
			get { return ClickableTypes.None; }
		}
		public bool Click(HCControl Parent, HCPoint P)
		{
			return false;
		}
		public void GetSearchWords(Dictionary<string, int> NewWords) { }
		public bool Contains(List<string> Words)
		{
			return false;
		}
		public void Refresh() { }

		public int Height
		{
			get { return MyHeight; }
		}
		public int PrintHeight
		{
			get { return MyPrintHeight; }
		}

		/// <summary>
		/// Fixed at 10 plus 535 scaled, the same height as HelpAnimatorDrawing.
		/// </summary>
		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
		{
			if (Print)
			{
				MyPrintHeight = 10 + (int)(Scale * 535);
			}
			else
			{
				MyHeight = 10 + (int)(Scale * 535);
			}
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
		{
			int Right = Left + Width;

			if (Width > (int)(Scale * 900))
			{
				Width = (int)(Scale * 900);
			}

			if (DrarevexSettings.LanguageRTL)
			{
				Left = Right - Width;
			}

			int NewTop = Top;

			HelpRender.RenderTitlebar(Canvas, "Movie", Lang.Get("Untitled") + ".hani : DalraNia 4", false, Left, ref NewTop, Width, Scale);

			if (MyMenuBar != null)
			{
				HelpRender.RenderMenuBar(Canvas, MyMenuBar.Items, Left, ref NewTop, Width, Scale);
			}

			if (MyToolBar != null)
			{
				HelpRender.RenderToolBar(Canvas, MyToolBar.Items, Left, ref NewTop, Width, Scale);
			}

			HelpRender.RenderTab(Canvas, "Image", "Cat", "Movie", Lang.Get("Untitled"), false, Left, ref NewTop, Width, Scale);

			HelpRender.RenderAnimatorImage(Canvas, MyEditor, MyProperties, Left, ref NewTop, Width, Scale);
		}
	}

	/// <summary>
	/// Same parts, parsing and 670-based height as HelpAnimator, but the tab row shows a timeline
	/// tab beside the movie tab.
	/// </summary>
	class HelpAnimatorTimeline : IHelpPageItem
	{
		private int MyHeight;
		private int MyPrintHeight;
		private HelpMenuBar MyMenuBar;
		private HelpToolBar MyToolBar;
		private HelpTimeline MyTimeline;
		private HelpLibrary MyLibrary;
		private HelpEditor MyEditor;
		private HelpProperties MyProperties;
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(int.MaxValue, 0);

		public HelpAnimatorTimeline(XmlNode N, string NewImages)
		{
			if (N["maxversion"] != null)
			{
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (N["version"] != null)
			{
				MyVersion = new Version(N["version"].Value);
			}

			XmlNode n = N.FirstChild;

			while (n != null)
			{
				if (n.Name == "MenuBar")
				{
					MyMenuBar = new HelpMenuBar(n);
				}
				else if (n.Name == "ToolBar")
				{
					MyToolBar = new HelpToolBar(n);
				}
				else if (n.Name == "Timeline")
				{
					MyTimeline = new HelpTimeline(n, NewImages);
				}
				else if (n.Name == "Library")
				{
					MyLibrary = new HelpLibrary(n);
				}
				else if (n.Name == "Editor")
				{
					MyEditor = new HelpEditor(n, NewImages);
				}
				else if (n.Name == "Properties")
				{
					MyProperties = new HelpProperties(n, NewImages);
				}

				n = n.NextSibling;
			}
		}

		public string BasicText
		{
			get { return null; }
		}
		public Version Version
		{
			get { return MyVersion; }
		}
		public Version MaxVersion
		{
			get { return MyMaxVersion; }
		}
		public ClickableTypes Clickable
		{
			get { return ClickableTypes.None; }
		}
		public bool Click(HCControl Parent, HCPoint P)
		{
			return false;
		}
		public void GetSearchWords(Dictionary<string, int> NewWords) { }
		public bool Contains(List<string> Words)
		{
			return false;
		}
		public void Refresh() { }

		public int Height
		{
			get { return MyHeight; }
		}
		public int PrintHeight
		{
			get { return MyPrintHeight; }
		}

		/// <summary>
		/// Fixed at 10 plus 670 scaled, e.g. Scale 0.5 gives 345.
		/// </summary>
		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
		{
			if (Print)
			{
				MyPrintHeight = 10 + (int)(Scale * 670);
			}
			else
			{
				MyHeight = 10 + (int)(Scale * 670);
			}
		}

		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
		{
			int Right = Left + Width;

			if (Width > (int)(Scale * 900))
			{
				Width = (int)(Scale * 900);
			}

			if (DrarevexSettings.LanguageRTL)
			{
				Left = Right - Width;
			}

			int NewTop = Top;

			HelpRender.RenderTitlebar(Canvas, "Movie", Lang.Get("Untitled") + ".hani : DalraNia 4", false, Left, ref NewTop, Width, Scale);

			if (MyMenuBar != null)
			{
				HelpRender.RenderMenuBar(Canvas, MyMenuBar.Items, Left, ref NewTop, Width, Scale);
			}

			if (MyToolBar != null)
			{
				HelpRender.RenderToolBar(Canvas, MyToolBar.Items, Left, ref NewTop, Width, Scale);
			}

			HelpRender.RenderTab(Canvas, "Timeline", Lang.Get("Timeline") + "1", "Movie", Lang.Get("Untitled"), false, Left, ref NewTop, Width, Scale);

			HelpRender.RenderAnimator(Canvas, MyTimeline, MyLibrary, MyEditor, MyProperties, Left, ref NewTop, Width, Scale);
		}
	}
}
