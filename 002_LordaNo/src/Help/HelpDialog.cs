using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Xml;
using System;
using System.Collections.Generic;

namespace LordaNo.Help
{
	/// <summary>
	/// Mock-up of a plain dialog box made of a title bar, a property list and an OK button; it is
	/// drawn only and is never searched or clicked.
	/// </summary>
	internal class HelpDialog : IHelpPageItem
	{
		private int MyHeight;
		private int MyPrintHeight;
		private System.Collections.Generic.List<HelpProperty> MyItems = new System.Collections.Generic.List<HelpProperty>();
		/// <summary>
		/// Defaults to version 1.0 with no upper limit, so a node without version attributes is
		/// always shown.
		/// </summary>
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(int.MaxValue, 0);
		private string MyIcon = "HTML";
		private string MyText = "Button1";
		
		/// <summary>
		/// Main initialization function for a static window
		/// </summary>
		/// <param name="N">XML Node containing specifications</param>
		public HelpDialog(XmlNode N, string NewImageFolder)
		{
			if (N["maxversion"] != null) {
				// A malformed version string makes the Version constructor throw, and that aborts
				// loading the help.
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
			// The mock-up is capped at 300 units times Scale, so it keeps dialog proportions on
			// wide panes; Render applies the same cap so that the measured height and the drawing
			// agree.
			if (Width > (int)(Scale * 300f)) {
				Width = (int)(Scale * 300f);
			}
			if (Print) {
				// Printing and screen use separate heights, so measuring for print does not
				// disturb the on-screen layout.
				MyPrintHeight = 10 + (int)(Scale * (HelpRender.TitlebarHeight + HelpRender.DialogButtonsHeight)) + HelpRender.MeasurePropertiesAndBorders(MyItems, Scale);
			} else {
				MyHeight = 10 + (int)(Scale * (HelpRender.TitlebarHeight + HelpRender.DialogButtonsHeight)) + HelpRender.MeasurePropertiesAndBorders(MyItems, Scale);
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
			// Right is taken before the cap so that, in right-to-left languages, the narrowed
			// mock-up is aligned to the right edge of the area.
			int Right = Left + Width;
			if (Width > (int)(Scale * 300f)) {
				Width = (int)(Scale * 300f);
			}
			if (DrarevexSettings.LanguageRTL) {
				Left = Right - Width;
			}
			
			int y = Top;
			// Each Render helper moves y down by the height it drew, so the order of these calls
			// sets the vertical stacking.
			HelpRender.RenderTitlebar(Canvas, Icon, Text, true, Left, ref y, Width, Scale);
			HelpRender.RenderTabProperties(Canvas, MyItems, Left, ref y, Width, Scale);
			HelpRender.RenderDialogButtons(Canvas, null, "~OK", Left, ref y, Width, Scale);
		}
	}
}
