using PeldeLia;
using PeldeLia.Xml;
using System;
using System.Collections.Generic;

namespace LordaNo.Help
{
	/// <summary>
	/// Mock-up of an export dialog: a title bar, one tab with its properties, and an Export button.
	/// </summary>
	internal class HelpExport : IHelpPageItem
	{
		private int MyHeight;
		private int MyPrintHeight;
		private System.Collections.Generic.List<HelpProperty> MyItems = new System.Collections.Generic.List<HelpProperty>();
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(int.MaxValue, 0);
		/// <summary>
		/// These defaults are used only when the node has no icon or text attribute.
		/// </summary>
		private string MyIcon = "HTML";
		private string MyText = "Button1";
		/// <summary>
		/// Main initialization function for a static window
		/// </summary>
		/// <param name="N">XML Node containing specifications</param>
		public HelpExport(XmlNode N, string NewImageFolder)
		{
			if (N["maxversion"] != null) {
				MyMaxVersion = new Version(N["maxversion"].Value);
			}
			if (N["version"] != null) {
				MyVersion = new Version(N["version"].Value);
			}
			if (N["icon"] != null) {
				MyIcon = N["icon"].Value;
			}
			if (N["text"] != null) {
				MyText = N["text"].Value;
			}

			for (XmlNode i = N.FirstChild; i != null; i = i.NextSibling) {
				if (i.Name == "Property") {
					MyItems.Add(new HelpProperty(i, NewImageFolder));
				}
			}
		}
		/// <summary>
		/// Returns the tab name
		/// </summary>
		public string Text {
			get {
				return MyText;
			}
		}
		/// <summary>
		/// Returns the tab icon
		/// </summary>
		public string Icon {
			get {
				return MyIcon;
			}
		}
		/// <summary>
		/// Dialog boxes don't have basic text for searching
		/// </summary>
		public string BasicText {
			get {
				return null;
			}
		}
		/// <summary>
		/// The minimum version that this section is available
		/// </summary>
		public Version Version {
			get {
				return MyVersion;
			}
		}
		/// <summary>
		/// The maximum version that this section is available
		/// </summary>
		public Version MaxVersion {
			get {
				return MyMaxVersion;
			}
		}
		/// <summary>
		/// Dialog boxes are not clickable
		/// </summary>
		public ClickableTypes Clickable {
			get {
				return ClickableTypes.None;
			}
		}
		/// <summary>
		/// Dialog boxes are not clickable
		/// </summary>
		public bool Click(HCControl Parent, HCPoint P)
		{
			return false;
		}
		/// <summary>
		/// Dialog boxes have no search terms
		/// </summary>
		public void GetSearchWords(System.Collections.Generic.Dictionary<string,int> NewWords)
		{
		}
		/// <summary>
		/// Dialog boxes have no search terms
		/// </summary>
		public bool Contains(System.Collections.Generic.List<string> Words)
		{
			return false;
		}
		/// <summary>
		/// Dialog boxes have nothing to refresh
		/// </summary>
		public void Refresh()
		{
		}
		/// <summary>
		/// Fetches the current height in pixels
		/// </summary>
		public int Height {
			get {
				return MyHeight;
			}
		}
		/// <summary>
		/// Fetches the current print height in pixels
		/// </summary>
		public int PrintHeight {
			get {
				return MyPrintHeight;
			}
		}
		/// <summary>
		/// Measure the height of the item
		/// </summary>
		public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
		{
			if (Width > (int)(Scale * 300f)) {
				Width = (int)(Scale * 300f);
			}
			if (Print) {
				// Unlike HelpDialog, the height includes TabHeight because Render draws a tab row.
				MyPrintHeight = 10 + (int)(Scale * (HelpRender.TitlebarHeight + HelpRender.TabHeight + HelpRender.DialogButtonsHeight)) + HelpRender.MeasurePropertiesAndBorders(MyItems, Scale);
			} else {
				MyHeight = 10 + (int)(Scale * (HelpRender.TitlebarHeight + HelpRender.TabHeight + HelpRender.DialogButtonsHeight)) + HelpRender.MeasurePropertiesAndBorders(MyItems, Scale);
			}
		}
		/// <summary>
		/// Main function for drawing the tab
		/// </summary>
		/// <param name="Width">Rendering area width</param>
		/// <param name="Scale">Relative scaling 1=normal, 2=double, and so on</param>
		/// <param name="Over">True if the cursor is over the help item</param>
		/// <param name="Pressed">True if the cursor is over the help item and the mouse button is pressed</param>
		/// <param name="Print">True to skip non-printable parts such as scrollbars</param>
		public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, System.Collections.Generic.List<string> Search)
		{
			// Right is taken before the 300-unit cap so that right-to-left layouts align the
			// narrowed mock-up to the right edge.
			int Right = Left + Width;
			if (Width > (int)(Scale * 300f)) {
				Width = (int)(Scale * 300f);
			}
			
			if (DrarevexSettings.LanguageRTL) {
				Left = Right - Width;
			}
			
			int y = Top;
			// Title bar, tab, properties and buttons must stay in this order because each call
			// moves y down.
			HelpRender.RenderTitlebar(Canvas, "Export", "~Export", true, Left, ref y, Width, Scale);
			HelpRender.RenderTab(Canvas, Icon, Text, true, Left, ref y, Width, Scale);
			HelpRender.RenderTabProperties(Canvas, MyItems, Left, ref y, Width, Scale);
			HelpRender.RenderDialogButtons(Canvas, null, "~Export", Left, ref y, Width, Scale);
		}
	}
}
