#region

using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;

#endregion

namespace LordaNo.Help
{
	/// <summary>
	/// Contains data on the help menu library
	/// </summary>
	internal class HelpLibrary : IHelpPageItem
	{
		private Int32 MyHeight;

		private Int32 MyPrintHeight;

		/// <summary>
		/// Contains the list of items
		/// </summary>
		private List<HelpLibraryItem> MyItems = new List<HelpLibraryItem>();

		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(Int32.MaxValue, 0);

		private Boolean MyDrawing;

		/// <summary>
		/// The regular constructor
		/// </summary>
		public HelpLibrary(XmlNode N)
		{
			if (null != N["maxversion"]) {
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (null != N["version"]) {
				MyVersion = new Version(N["version"].Value);
			}

			if (null != N["drawing"]) {
				MyDrawing = Convert.ToBoolean(N["drawing"].Value);
			}

			for (XmlNode X = N.FirstChild; X != null; X = X.NextSibling) {
				if (X.Name == "LibraryItem") {
					MyItems.Add(new HelpLibraryItem(X));
				}
			}
		}

		/// <summary>
		/// Contains the plain string
		/// </summary>
		public String BasicText
		{
			get { return null; }
		}

		/// <summary>
		/// The version that this was created with
		/// </summary>
		public Version Version
		{
			get { return MyVersion; }
		}

		/// <summary>
		/// The highest version this applies to
		/// </summary>
		public Version MaxVersion
		{
			get { return MyMaxVersion; }
		}

		/// <summary>
		/// Is this a drawing program?
		/// </summary>
		public Boolean Drawing
		{
			get { return MyDrawing; }
		}

		/// <summary>
		/// Are we clickable
		/// </summary>
		public ClickableTypes Clickable
		{
			get { return ClickableTypes.None; }
		}

		/// <summary>
		/// Cick happens
		/// </summary>
		public Boolean Click(HCControl Parent, HCPoint P)
		{
			return false;
		}

		/// <summary>
		/// Fills words with key/value pairs
		/// </summary>
		public void GetSearchWords(Dictionary<String, Int32> NewWords)
		{
		}

		/// <summary>
		/// Does this contain these words?
		/// </summary>
		public Boolean Contains(List<String> Words)
		{
			return false;
		}

		public void Refresh()
		{
		}

		/// <summary>
		/// The height of this object
		/// </summary>
		public Int32 Height
		{
			get { return MyHeight; }
		}

		/// <summary>
		/// The height of this object when printed
		/// </summary>
		public Int32 PrintHeight
		{
			get { return MyPrintHeight; }
		}

		/// <summary>
		/// Measuring happens of the title and list
		/// </summary>
		public void Measure(HCGraphics Canvas, Int32 Width, Single Scale, Boolean Print)
		{
			// The library panel is never wider than 300 scaled pixels; Render applies the same
			// limit so heights match.
			if (Width > Scale*300) {
				Width = (Int32) (Scale*300);
			}

			if (Print) {
				// Height is the panel bar plus the listed items and their borders, with 10 pixels
				// of padding.
				MyPrintHeight = 10 + (Int32)(Scale*HelpRender.PanelbarHeight) + HelpRender.MeasureLibraryAndBorders(MyItems, Scale);
			} else {
				MyHeight = 10 + (Int32)(Scale*HelpRender.PanelbarHeight) + HelpRender.MeasureLibraryAndBorders(MyItems, Scale);
			}
		}

		public void Render(HCGraphics Canvas, Int32 Left, Int32 Top, Int32 Width, Single Scale, Boolean Over, Boolean Pressed, Boolean Print, List<String> Search)
		{
			// The right edge is kept before narrowing so that in right-to-left layouts the panel
			// stays aligned right.
			Int32 OldLeft = Left + Width;

			if (Width > Scale*300) {
				Width = (Int32) (Scale*300);
			}

			if (DrarevexSettings.LanguageRTL) {
				Left = OldLeft - Width;
			}

			// Drawing programs show a layers bar; others show a library bar with folder, import
			// and sort buttons.
			if (Drawing) {
				HelpRender.RenderPanelbar(Canvas, "ShapeLayer,LineLayer", "~Layers", Left, ref Top, Width, Scale);
			} else {
				HelpRender.RenderPanelbar(Canvas, "AddFolder,Import,Sort", "~Library", Left, ref Top, Width, Scale);
			}
			HelpRender.RenderLibrary(Canvas, MyItems, Left, ref Top, Width, Scale);
		}
	}

	/// <summary>
	/// One row of the sample library panel, read from a LibraryItem node.
	/// </summary>
	internal class HelpLibraryItem
	{
		private Boolean MySelected;

		private Boolean MyTick;

		private String MyText;

		private String MyColor = null;

		/// <summary>
		/// Null when the node has no Menu child.
		/// </summary>
		private HelpMenuData MyMenu;

		private Boolean MyShowButton = true;

		private String MyType = "Button";

		private Int32 MyIndex = 1;

		public HelpLibraryItem(XmlNode N)
		{
			if (null != N["selected"])
				MySelected = Convert.ToBoolean(N["selected"].Value);

			if (null != N["showbutton"])
				MyShowButton = Convert.ToBoolean(N["showbutton"].Value);

			if (null != N["tick"])
				MyTick = Convert.ToBoolean(N["tick"].Value);

			if (null != N["index"])
				MyIndex = Tools.ToInt(N["index"].Value);

			if (null != N["type"])
				MyType = N["type"].Value;

			if (null != N["text"])
				MyText = N["text"].Value;

			if (null != N["color"])
				MyColor = N["color"].Value;

			// If several Menu children exist, only the last one is kept.
			for (XmlNode X = N.FirstChild; X != null; X = X.NextSibling) {
				if (X.Name == "Menu") {
					MyMenu = new HelpMenuData(X);
				}
			}
		}

		public HelpMenuData Menu
		{
			get { return MyMenu; }
		}

		public Int32 Index
		{
			get { return MyIndex; }
		}

		public Boolean Selected
		{
			get { return MySelected; }
		}

		public Boolean Tick
		{
			get { return MyTick; }
		}

		public Boolean ShowButton
		{
			get { return MyShowButton; }
		}

		public String Color
		{
			get { return MyColor; }
		}

		public String Text
		{
			get { return MyText; }
		}

		public String Type
		{
			get { return MyType; }
		}
	}
}
