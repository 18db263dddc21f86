using System;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
	/// <summary>An area of formatted text that can scroll.</summary>
	[Editable(ReadOnly = true)]
	public class TextBox : ILibraryItem, IEditableObject, IPropertyPreview, IAnimatedObject
	{
		#region Static

		#endregion

		#region Members

		/// <summary>The text to display.</summary>
		string MyText;

		/// <summary>Color to draw the text.</summary>
		HCColor MyColor = HCColors.Black;

		/// <summary>The text options.</summary>
		WebFont MyFont = new WebFont(string.Empty, FontBase.Normal);

		/// <summary>The folder the text is on.</summary>
		string MyFolder;

		/// <summary>Indicates whether the text area has a scroll bar.</summary>
		bool MyScroll;

		/// <summary>Indicates whether the text will be scaled when the movie is scaled.</summary>
		TextScaleTypes MyTextScale;

		/// <summary>Indicates whether text will wrap.</summary>
		bool MyAllowWrap = true;

		/// <summary>Most recent content of each ScriptId.</summary>
		System.Collections.Generic.Dictionary<string, HTMLStateDetails> MyIdDetails = new System.Collections.Generic.Dictionary<string, HTMLStateDetails>();

		#endregion

		#region Initialize

		/// <summary>Make a TextBox with default settings and the given text.</summary>
		/// <param name="NewText">The text to display.</param>
		public TextBox(string NewText)
		{
			MyText = NewText;
		}

		/// <summary>Load a text box from XML.</summary>
		/// <param name="N">The node to read.</param>
		public TextBox(XmlNode N)
		{
			MyText = N.InnerText;
			if (N["folder"] != null) MyFolder = N["folder"].Value;
			if (N["color"] != null) MyColor = Tools.ToColor(N["color"].Value, HCColors.Black);
			if (N["scroll"] != null) MyScroll = Convert.ToBoolean(N["scroll"].Value);
            if (N["allowwrap"] != null) MyAllowWrap = Convert.ToBoolean(N["allowwrap"].Value);
			if (N["textscale"] != null)
			{
				try
				{
					// An unknown textscale value leaves the scale at its default instead of
					// failing the whole load.
					MyTextScale = (TextScaleTypes)Enum.Parse(typeof(TextScaleTypes), N["textscale"].Value);
				}
				catch
				{
				}
			}
			else if (N["scalefontsize"] != null)
			{
				if (Convert.ToBoolean(N["scalefontsize"].Value))
					MyTextScale = TextScaleTypes.TextScaleMovie;
				else
					MyTextScale = TextScaleTypes.TextScaleNone;
			}
			// The font is read last so it starts from the XML node rather than the empty default
			// set on the field.
			MyFont = new WebFont(string.Empty, N, FontBase.Normal);
		}

		/// <summary>Clone a TextBox.</summary>
		/// <param name="NewTextBox">The TextBox to clone.</param>
		public TextBox(TextBox NewTextBox)
		{
			// The per-id content and font sizes are not copied, so a clone starts with none and
			// falls back to its own text and font.
			MyText = NewTextBox.Content;
			MyColor = NewTextBox.Color;
			// The font is duplicated because it is mutable: the render methods change its vertical
			// alignment in place.
			MyFont = NewTextBox.Font.Duplicate();
			MyFolder = NewTextBox.Folder;
			MyScroll = NewTextBox.Scroll;
			MyAllowWrap = NewTextBox.AllowWrap;
			MyTextScale = NewTextBox.TextScale;
		}

		#endregion

		#region ILibraryItem

		public bool HasScriptId { get { return true; } }
		public bool HasVerticalText { get { return !Scroll; } }
		public bool HasWebPage { get { return false; } }
		public bool HasOuterBorder { get { return false; } }
		/// <summary>
		/// Only a scrolling box gets 360, and only a non-scrolling one reports vertical text.
		/// </summary>
		public int RotateDivision { get { return Scroll ? 360 : 0; } }
		public bool AllowInTimeline { get { return false; } }
		public bool AllowReload { get { return false; } }
		public bool AllowRename { get { return false; } }
		public bool AllowSave { get { return false; } }
		public bool AllowInMovie { get { return true; } }
		public bool AllowConvertToImage { get { return false; } }
		public bool ContainsImages { get { return false; } }
		public bool ContainsImage(string Image) { return false; }
		public bool AllowFlip { get { return true; } }
		public bool AllowSkew { get { return true; } }
		public bool AllowEdit { get { return false; } }
		public string Folder
		{
			get
			{
				return MyFolder;
			}
			set
			{
				MyFolder = value;
			}
		}
		public void Update(double TimeChange, double MovieSpeed) { }
		/// <summary>Called when starting to play the animation.</summary>
		public void Reset()
		{
			// Dropping every per-id override means each playback starts from the stored text and
			// font size.
			MyIdDetails.Clear();
		}
		public void AddState(Sprite S) { }
		public string GetContent(string NewId)
		{
			// A null id is stored and looked up as the empty string, so null and "" share one
			// entry.
			if (NewId == null) NewId = string.Empty;
			if (MyIdDetails.ContainsKey(NewId))
				return MyIdDetails[NewId].Content;
			else
				return MyText;
		}
		public void SetContent(string NewId, string NewContent)
		{
			if (NewId == null) NewId = string.Empty;
			if (MyIdDetails.ContainsKey(NewId))
				MyIdDetails[NewId].Content = NewContent;
			else
			{
				// A new entry takes the current color and font size, so a later font size request
				// for this id reads the size as it was here.
				HTMLStateDetails D = new HTMLStateDetails(NewContent, Color, BasicFillTypes.None);
				D.FontSize = MyFont.FontSize;
				MyIdDetails.Add(NewId, D);
			}
		}
		public double GetFontSize(string NewId)
		{
			if (NewId == null) NewId = string.Empty;
			if (MyIdDetails.ContainsKey(NewId))
				return MyIdDetails[NewId].FontSize;
			else
				return MyFont.FontSize;
		}
		public void SetFontSize(string NewId, double NewFontSize)
		{
			if (NewId == null) NewId = string.Empty;
			if (MyIdDetails.ContainsKey(NewId))
				MyIdDetails[NewId].FontSize = NewFontSize;
			else
			{
				// Setting only the font size still creates an entry, holding a copy of the base
				// text; later changes to Content do not reach this id.
				HTMLStateDetails D = new HTMLStateDetails(MyText, Color, BasicFillTypes.None);
				D.FontSize = NewFontSize;
				MyIdDetails.Add(NewId, D);
			}
		}
		public HCSize DefaultSize { get { return new HCSize(200, 50); } }
		public LibraryItemTypes Type { get { return LibraryItemTypes.TextBox; } }
		public ILibraryItem Duplicate()
		{
			return new TextBox(this);
		}

		#endregion

		#region IEditableObject

		/// <summary>The text to display.</summary>
		[Editable(MultiLine = true)]
		public string Content
		{
			get { return MyText; }
			set { MyText = value; GlobalChange.ChangeValue(this, "Content"); }
		}
        /// <summary>Whether to wrap the text</summary>
        [Editable(Help = "~AllowWrapHelp")]
        public bool AllowWrap
        {
            get { return MyAllowWrap; }
            set
            {
                if (MyAllowWrap != value)
                {
                    MyAllowWrap = value;
                    GlobalChange.ChangeValue(this, "AllowWrap");
                }
            }
        }
		/// <summary>Color to draw the text.</summary>
		[Editable(Help = "~ColorHelp")]
		public HCColor Color
		{
			get { return MyColor; }
			set
			{
				if (MyColor != value)
				{
					MyColor = value;
					GlobalChange.ChangeValue(this, "Color");
				}
			}
		}
		/// <summary>The font options for the text.</summary>
		[Editable(Help = "~WebFontHelp")]
		public WebFont Font
		{
			get { return MyFont; }
			set
			{
				// The font is replaced, and a change reported, only when the new one differs by
				// its own comparison.
				if (!MyFont.Matches(value))
				{
					MyFont = value;
					GlobalChange.ChangeValue(this, "Font");
				}
			}
		}
        /// <summary>Indicates whether the text will be scaled when the movie is resized.</summary>
        [Editable(Help = "~TextScaleHelp")]
        public TextScaleTypes TextScale
        {
            get { return MyTextScale; }
            set
            {
                if (MyTextScale != value)
                {
                    MyTextScale = value;
                    GlobalChange.ChangeValue(this, "TextScale");
                }
            }
        }
        /// <summary>Indicates whether the text box scrolls.</summary>
        [Editable(Help = "~ScrollHelp")]
        public bool Scroll
        {
            get { return MyScroll; }
            set
            {
                if (MyScroll != value)
                {
                    MyScroll = value;
                    GlobalChange.ChangeValue(this, "Scroll");
                }
            }
        }
		/// <summary>The text as a value to implement IEditableObject.</summary>
		public object Value
		{
			get { return MyText; }
			set { MyText = (string)value; GlobalChange.ChangeValue(this, "Value"); }
		}

		#endregion

		#region Members

        /// <summary>Free resources.</summary>
        public void Dispose()
        {
        }

		/// <summary>Determines the objects match the same way-independent settings</summary>
		public bool MatchesStyle(TextBox NewTextBox)
		{
			// Wrapping is not compared, so boxes that differ only in wrapping still match.
			return NewTextBox.Font.Matches(Font) &&
				NewTextBox.Color == Color &&
				NewTextBox.Scroll == Scroll &&
				NewTextBox.TextScale == TextScale;
		}

		/// <summary>Retrieves an image for display in a list.</summary>
		public HCImage GetEditorImage() { return ImageManager.Get("TextBox"); }

		/// <summary>Retrieves a name for display in a list.</summary>
		public LangText GetEditorName()
		{
			return new LangText("~" + this.GetType().Name);
		}

		/// <summary>Writes the current instance as an XML node.</summary>
		/// <param name="Name">The name to give the item.</param>
		/// <returns>XML representation of the current value.</returns>
		public string ToXml(string Name)
		{
			HCStringBuilder SubXml = new HCStringBuilder();

			// Initialize
			SubXml.Append("\t\t<TextBox name=\"" + Tools.AttEncode(Name) + "\"");
			if (!string.IsNullOrEmpty(MyFolder))
				SubXml.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			// Attributes equal to their defaults are left out, and the reader falls back to those
			// same defaults, so output stays short without changing what loads.
			if (MyColor != HCColors.Black) SubXml.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");
			if (!AllowWrap) SubXml.Append(" allowwrap=\"" + AllowWrap.ToString() + "\"");
			if (MyScroll) SubXml.Append(" scroll=\"" + MyScroll.ToString() + "\"");
			if (MyTextScale != TextScaleTypes.TextScaleNone) SubXml.Append(" textscale=\"" + MyTextScale.ToString() + "\"");
			SubXml.Append(MyFont.ToXml());
			// The text is the element body; the reader takes it back through InnerText.
			SubXml.Append(" >" + Tools.XmlEncode(MyText) + "</TextBox>\r\n");
			return SubXml.ToString();
		}

        /// <summary>The sortable version of the library item's name.</summary>
        public string SortName
        {
            get
            {
                // Empty text sorts as null rather than as an empty string.
                if (string.IsNullOrEmpty(MyText)) return null;
                return MyText;
            }
        }

        /// <summary>Provides the width/height that the image should be drawn inside.</summary>
        public double GetEditorImageRatio() { return 1; }


        /// <summary>Draws the library item in a preview.</summary>
        /// <param name="Canvas">The HCGraphics used for drawing.</param>
        /// <param name="Box">Where to draw the item.</param>
        /// <param name="Name">Name of the shape being rendered.</param>
        /// <param name="ScriptId">ScriptId of the shape being rendered.</param>
        /// <param name="TextBrush">Color for the text.</param>
        /// <param name="State">Millisecond timer for the state.</param>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            // The script id label takes space from the box, and the text is drawn in what is left
            // and clipped to it.
            Box = Art.DrawScriptId(Canvas, null, ScriptId, Art.TextHeight, TextBrush, Box);
            HCBrush FontBrush = new HCBrush(Color);
            Canvas.SaveState();
            Canvas.ClipRectangle(Box);
            // The saved alignment must be put back even though only this draw needs Top.
            VAligns VA = MyFont.VerticalAlign;
            // A scrolling box always draws from the top; the font's own alignment is restored
            // afterwards because the font object is shared.
            if (Scroll) MyFont.VerticalAlign = VAligns.Top;
            MyFont.Render(Canvas, Content, FontBrush, Box, 1.0, true, false, true, AllowWrap, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
            MyFont.VerticalAlign = VA;
            Canvas.RestoreState();
            FontBrush.Dispose();
        }

        /// <summary>Displays mouse editable item in a box.</summary>
        /// <param name="Canvas">The HCGraphics that can be drawn on.</param>
        /// <param name="Box">Where to draw the item.</param>
        /// <param name="Mouse">Where the mouse is.</param>
        /// <param name="State">Millisecond timer for the state.</param>
        public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
        {
            HCBrush FontBrush = new HCBrush(Color);
            VAligns VA = MyFont.VerticalAlign;
            if (Scroll) MyFont.VerticalAlign = VAligns.Top;
            MyFont.Render(Canvas, Content, FontBrush, Box, 1.0, false, false, true, AllowWrap, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
            MyFont.VerticalAlign = VA;
            FontBrush.Dispose();
        }
        #endregion
    }
}
