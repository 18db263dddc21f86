using PeldeLia;
using PeldeLia.Xml;
using System;
using System.Collections.Generic;

namespace LordaNo.Help
{
	/// <summary>
	/// Mock-up of the editor window made of a zoom or panel bar and a canvas with objects; it has a
	/// fixed height and is not searchable.
	/// </summary>
	internal class HelpEditor : IHelpPageItem
	{
		private int MyHeight;
		private int MyPrintHeight;
		private string MyImageFolder;
		private string MyImage;
		private HelpMenuData MyMenu;
		private bool MyClip;
		private bool MyTimeline;
		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(int.MaxValue, 0);
		private System.Collections.Generic.List<HelpObject> MyItems = new System.Collections.Generic.List<HelpObject>();
		/// <summary>
		/// Zoom defaults to 100 and is passed unchanged to the panel bar.
		/// </summary>
		private int MyZoom = 100;
		private HCColor MyColor = HCColors.White;
		/// <summary>
		/// Main initialization function for a static window
		/// </summary>
		/// <param name="N">XML Node containing specifications</param>
		public HelpEditor(XmlNode N, string NewImages)
		{
			MyImageFolder = NewImages;
			if (N["maxversion"] != null) {
				MyMaxVersion = new Version(N["maxversion"].Value);
			}
			if (N["version"] != null) {
				MyVersion = new Version(N["version"].Value);
			}
			if (N["color"] != null) {
				// A colour that cannot be parsed falls back to white.
				MyColor = Tools.ToColor(N["color"].Value, HCColors.White);
			}
			if (N["zoom"] != null) {
				MyZoom = Tools.ToInt(N["zoom"].Value);
			}
			if (N["clip"] != null) {
				// Convert.ToBoolean accepts only "True" or "False" in any case; any other value
				// throws and stops loading.
				MyClip = Convert.ToBoolean(N["clip"].Value);
			}
			if (N["timeline"] != null) {
				MyTimeline = Convert.ToBoolean(N["timeline"].Value);
			}
			if (N["image"] != null) {
				MyImage = N["image"].Value;
			}
			for (XmlNode i = N.FirstChild; i != null; i = i.NextSibling) {
				if (i.Name == "Object") {
					MyItems.Add(new HelpObject(i));
				} else if (i.Name == "Menu") {
					// Only the last Menu child is kept if several are present.
					MyMenu = new HelpMenuData(i);
				}
			}
		}
		public HelpMenuData Menu {
			get {
				return MyMenu;
			}
		}
		public string Image {
			get {
				return MyImage;
			}
		}
		public bool Clip {
			get {
				return MyClip;
			}
		}
		public bool Timeline {
			get {
				return MyTimeline;
			}
		}
		public string ImageFolder {
			get {
				return MyImageFolder;
			}
		}
		public int Zoom {
			get {
				return MyZoom;
			}
		}
		public HCColor Color {
			get {
				return MyColor;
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
			// The cap here is 600 units times Scale, twice the width of a dialog, and the height
			// is a fixed 400 units times Scale plus 10 no matter how many objects there are.
			if (Width > (int)(Scale * 600f)) {
				Width = (int)(Scale * 600f);
			}
			if (Print) {
				MyPrintHeight = 10 + (int)(Scale * 400f);
			} else {
				MyHeight = 10 + (int)(Scale * 400f);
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
			// Right is taken before the cap so that right-to-left layouts keep the mock-up flush
			// right.
			int Right = Left + Width;
			if (Width > (int)(Scale * 600f)) {
				Width = (int)(Scale * 600f);
			}
			
			if (DrarevexSettings.LanguageRTL) {
				Left = Right - Width;
			}
			
			if (!string.IsNullOrEmpty(Image)) {
				// Top is passed by ref, so the editor body starts right below the bar.
				HelpRender.RenderZoomPanelbar(Canvas, null, Zoom, Left, ref Top, Width, Scale);
			} else {	// No image, so use the Untitled window text
				HelpRender.RenderZoomPanelbar(Canvas, "~Untitled", Zoom, Left, ref Top, Width, Scale);
			}
			HelpRender.RenderEditor(Canvas, this, MyItems, Left, ref Top, Width, Scale);
		}
	}
}
