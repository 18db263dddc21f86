/*
 * Provides the program's shared drawing helpers: size metrics that all derive from one interface
 * size value, cached fonts, text fitting and word wrapping, rounded and cutout shapes, button
 * faces, colour mixing and background image placement. InterfaceSize is the single source for the
 * size fields, and UpdateSize recomputes all of them together whenever that value is loaded,
 * pinned or changed. OnInterfaceSizeChanged then tells listeners to lay out again. The text
 * helpers get their fonts through GetFont and GetFontBold, which keep one font per rounded size
 * for every caller. The shape helpers build paths through AddArc, which turns boxes with negative
 * width or height into valid arcs. Every member is static, so all of this state is global to the
 * program.
 */
using PeldeLia.Languages;
using System;
using System.Collections.Generic;

namespace PeldeLia.Utilities {
	public class Art {
		#region Interface Sizing

		/// <summary>
		/// Created on the first read of DropPen and reused after that; it stays null until then.
		/// </summary>
		private static HCPen MyDropPen = null;

		/// <summary>
		/// Raised by the InterfaceSize setter once every size field has been recomputed, and by
		/// ResizeInterface with no recomputation. Both raisers check for null first, so an event
		/// with no subscribers is skipped.
		/// </summary>
		public static event VEmpty OnInterfaceSizeChanged;

		/// <summary>
		/// C# runs these initializers in textual order, before the MyInterfaceSize initializer
		/// further down. So the first Get* call reads InterfaceSize while the backing field still
		/// holds its default 0, and the getter loads or pins a value and runs UpdateSize. The later
		/// -1 initializer resets the field, so the next InterfaceSize read loads or pins again and
		/// recomputes every field.
		/// </summary>
		public static int SplitWidth = GetSplitWidth();
		public static int TimelineSmallItemHeight = GetTimelineSmallItemHeight();
		public static int TimelineItemHeight = GetTimelineItemHeight();
		public static int MenuItemHeight = GetMenuItemHeight();
		public static int TextItemHeight = GetTextItemHeight();
		public static int ComboItemHeight = GetComboItemHeight();
		public static int NestItemHeight = GetNestItemHeight();
		public static int NestFolderHeight = GetNestFolderHeight();
		public static int PanelTitleHeight = GetPanelTitleHeight();
		public static int Gap = GetGap();
		public static int DialogButtonWidth = GetDialogButtonWidth();
		public static int DialogButtonHeight = GetDialogButtonHeight();
		/// <summary>
		/// Kept as a double so callers can scale it, as DrawPropertyName does by 0.9. GetTextHeight
		/// truncates before adding, so the stored value is always a whole number, for example 16 at
		/// size 6.
		/// </summary>
		public static double TextHeight = GetTextHeight();
		public static int ToolButtonLWT = GetToolButtonLWT();
		public static int ToolButtonL = GetToolButtonL();
		public static int ToolButtonS = GetToolButtonS();
		public static int RulerWidth = GetRulerWidth();
		public static int ColorPotWidth = GetColorPotWidth();
		public static int PropertySmallHeight = GetPropertySmallHeight();
		public static int PropertyMediumHeight = GetPropertyMediumHeight();
		public static int PropertyLargeHeight = GetPropertyLargeHeight();
		public static int PropertyTitleHeight = GetPropertyTitleHeight();

		/// <summary>
		/// Null means the setting has not been read yet; the ToolbarPosition getter fills it on
		/// first use.
		/// </summary>
		private static string MyToolbarPosition = null;

		/// <summary>
		/// With InterfaceSize pinned at 6 this gives 30 + 12 = 42.
		/// </summary>
		private static int GetPropertyTitleHeight() {
			return 30 + InterfaceSize * 2;
		}

		/// <summary>
		/// The three tool button sizes grow at different rates: at size 6 LWT is 60, L is 44 and S
		/// is 23 + 12 = 35.
		/// </summary>
		private static int GetToolButtonLWT() {
			return 54 + InterfaceSize;
		}

		private static int GetToolButtonL() {
			return 38 + InterfaceSize;
		}

		private static int GetToolButtonS() {
			return 23 + InterfaceSize * 2;
		}

		/// <summary>
		/// The cast truncates the scaled part: size 6 gives 4 + (int)3.6 = 7, and size 3 gives 4 +
		/// (int)1.8 = 5.
		/// </summary>
		private static int GetSplitWidth() {
			return 4 + (int)(InterfaceSize * 0.6);
		}

		/// <summary>
		/// Computed with the same truncation as SplitWidth, so size 6 gives 13 + 3 = 16.
		/// </summary>
		private static double GetTextHeight() {
			return 13 + (int)(InterfaceSize * 0.6);
		}

		private static int GetDialogButtonWidth() {
			return 80 + InterfaceSize * 4;
		}

		/// <summary>
		/// On Mac the base is 8 pixels smaller. At size 6 that gives 34 there and 42 elsewhere.
		/// </summary>
		private static int GetDialogButtonHeight() {
			if (Tools.IsRunningOnMac) {
				return 22 + InterfaceSize * 2;
			}
			return 30 + InterfaceSize * 2;
		}

		/// <summary>
		/// Size 6 gives 3 + (int)3.6 = 6, and size 3 gives 3 + 1 = 4.
		/// </summary>
		private static int GetGap() {
			return 3 + (int)(InterfaceSize * 0.6);
		}

		private static int GetRulerWidth() {
			return 19 + InterfaceSize;
		}

		private static int GetPanelTitleHeight() {
			return 19 + InterfaceSize;
		}

		private static int GetColorPotWidth() {
			return 23 + InterfaceSize;
		}

		private static int GetTimelineSmallItemHeight() {
			return 14 + InterfaceSize;
		}

		private static int GetTimelineItemHeight() {
			return 21 + InterfaceSize;
		}

		/// <summary>
		/// These use Math.Round rather than truncation: size 6 gives 22 + Round(7.2) = 29, and size
		/// 3 gives 22 + Round(3.6) = 26.
		/// </summary>
		private static int GetMenuItemHeight() {
			return 22 + (int)Math.Round(InterfaceSize * 1.2);
		}

		private static int GetTextItemHeight() {
			return 24 + (int)Math.Round(InterfaceSize * 1.2);
		}

		private static int GetComboItemHeight() {
			return 20 + InterfaceSize;
		}

		private static int GetPropertySmallHeight() {
			return 20 + (int)Math.Round(InterfaceSize * 1.2);
		}

		/// <summary>
		/// Each property height scales by its own factor: at size 6 small is 20 + 7 = 27, medium is
		/// 23 + Round(8.4) = 31 and large is 26 + Round(9.6) = 36.
		/// </summary>
		private static int GetPropertyMediumHeight() {
			return 23 + (int)Math.Round(InterfaceSize * 1.4);
		}

		private static int GetPropertyLargeHeight() {
			return 26 + (int)Math.Round(InterfaceSize * 1.6);
		}

		private static int GetNestItemHeight() {
			return 21 + InterfaceSize;
		}

		private static int GetNestFolderHeight() {
			return 15 + InterfaceSize;
		}

		/// <summary>
		/// Read lazily from SoftwareSettings with "Top" as the default. The setter writes and saves
		/// the settings at once, and only when the value actually differs from the cached one.
		/// </summary>
		public static string ToolbarPosition
		{
			get {
				if (MyToolbarPosition == null) {
					MyToolbarPosition = SoftwareSettings.GetString("ToolbarPosition", "Top");
				}
				return MyToolbarPosition;
			}
			set {
				if (MyToolbarPosition != value) {
					MyToolbarPosition = value;
					SoftwareSettings.SetString("ToolbarPosition", value);
					SoftwareSettings.Save();
				}
			}
		}

		/// <summary>
		/// -1 marks "not loaded yet" for the getter below; any value under 1 is treated the same
		/// way.
		/// </summary>
		private static int MyInterfaceSize = -1;

		/// <summary>
		/// Works in two modes chosen by Keyboard.F5. When it is true, the stored setting is used,
		/// loaded once. Otherwise the size is pinned at 6 on every read, and the fields are
		/// recomputed only the first time it moves to 6.
		/// </summary>
		public static int InterfaceSize
		{
			get {
				if (Keyboard.F5) {
					if (MyInterfaceSize < 1) {
						// The default is 3 when no setting is stored.
						MyInterfaceSize = SoftwareSettings.GetInteger("InterfaceSize", 3);
						// The field is assigned before UpdateSize. The Get* methods it calls read
						// InterfaceSize again, and with the field already set they take the cached
						// branch instead of loading once more.
						UpdateSize();
					}
					return MyInterfaceSize;
				}
				// Switching to the pinned value runs UpdateSize once. After that, later reads
				// return 6 without touching the fields.
				if (MyInterfaceSize != 6) {
					MyInterfaceSize = 6;
					UpdateSize();
				}
				return 6;
			}
			set {
				// Assignments are ignored unless Keyboard.F5 is true and the value changes. The
				// order matters: the setting is written, then the field, then every size is
				// recomputed, and only then is the event raised, so listeners read the new sizes.
				// Everything runs between DrarevexSettings.StartRender and EndRender.
				if (Keyboard.F5 && MyInterfaceSize != value) {
					DrarevexSettings.StartRender();
					SoftwareSettings.SetInteger("InterfaceSize", value);
					MyInterfaceSize = value;
					UpdateSize();
					if (OnInterfaceSizeChanged != null) {
						OnInterfaceSizeChanged();
					}
					DrarevexSettings.EndRender();
				}
			}
		}

		/// <summary>
		/// Reassigns all twenty-two size fields from the Get* methods. A new size field must be
		/// added here too, or it keeps the value from the last load.
		/// </summary>
		private static void UpdateSize() {
			TimelineSmallItemHeight = GetTimelineSmallItemHeight();
			TimelineItemHeight = GetTimelineItemHeight();
			MenuItemHeight = GetMenuItemHeight();
			TextItemHeight = GetTextItemHeight();
			NestItemHeight = GetNestItemHeight();
			NestFolderHeight = GetNestFolderHeight();
			PanelTitleHeight = GetPanelTitleHeight();
			TextHeight = GetTextHeight();
			ComboItemHeight = GetComboItemHeight();
			DialogButtonWidth = GetDialogButtonWidth();
			DialogButtonHeight = GetDialogButtonHeight();
			Gap = GetGap();
			SplitWidth = GetSplitWidth();
			ToolButtonLWT = GetToolButtonLWT();
			ToolButtonL = GetToolButtonL();
			ToolButtonS = GetToolButtonS();
			RulerWidth = GetRulerWidth();
			ColorPotWidth = GetColorPotWidth();
			PropertySmallHeight = GetPropertySmallHeight();
			PropertyMediumHeight = GetPropertyMediumHeight();
			PropertyLargeHeight = GetPropertyLargeHeight();
			PropertyTitleHeight = GetPropertyTitleHeight();
		}

		/// <summary>
		/// Lets callers ask listeners to lay out again without changing InterfaceSize or any size
		/// field.
		/// </summary>
		public static void ResizeInterface() {
			if (OnInterfaceSizeChanged != null) {
				OnInterfaceSizeChanged();
			}
		}

		#endregion

		/// <summary>
		/// A single red, width 1, dashed pen is built on first use and returned on every later
		/// call. Disposing it would break every later caller that draws with it.
		/// </summary>
		public static HCPen DropPen
		{
			get { 
				if (MyDropPen == null) {
					MyDropPen = new HCPen(IconColors.Red, 1);
					MyDropPen.DashStyle = BorderTypes.Dashed;
				}
				return MyDropPen;
			}
		}

		/// <summary>
		/// Optional hooks for the two methods below. When a hook is null, its method hands the
		/// bounds back unchanged.
		/// </summary>
		public static RectGraphicsRect OnDrawDialogBack;
		public static RectRect OnMeasureDialogMenu;

		#region Dialog Back Stuff

		/// <summary>
		/// Returns the hook's result when a handler is set, and otherwise Bounds itself, so callers
		/// get a rectangle to lay content into either way.
		/// </summary>
		public static HCRectangle DrawDialogBack(HCEvent e, HCRectangle Bounds) {
			if (OnDrawDialogBack != null) {
				return OnDrawDialogBack(e, Bounds);
			}
			return Bounds;
		}

		public static HCRectangle MeasureDialogMenu(HCRectangle Bounds) {
			if (OnMeasureDialogMenu != null) {
				return OnMeasureDialogMenu(Bounds);
			}
			return Bounds;
		}

		#endregion

		#region Error display functions

		/// <summary>
		/// Draws a red error panel at (10, 10). Its width is FullWidth - 20 but at least 150, and
		/// its height fits the wrapped message but is never below 30. For FullWidth 400 the panel
		/// is 380 wide, and the message is measured at 12 px in a 307 px column.
		/// </summary>
		public static void DrawError(HCGraphics Canvas, string Error, int Index, int Count, int FullWidth)
		{
			int w = Math.Max(FullWidth - 20, 150);
			HCSizeD s = Canvas.MeasureString(Error, Art.GetFont(12), w - 73, Art.SFormat);
			HCRectangle b = new HCRectangle(10, 10, w, Math.Max(30, 6 + (int)s.Height));

			// The shadow is filled first, 2 px down and right, so the red panel covers all of it
			// except that offset edge.
			Canvas.FillFlatRectangle(ArtColors.ShadowBrush, new HCRectangle(b.Left + 2, b.Top + 2, b.Width, b.Height));
			Canvas.FillFlatRectangle(IconColors.RedBrush, b);
			Art.DrawImageInCentre(Canvas, ImageManager.Get("Alert"), new HCRectangle(b.Left + 3, b.Top + 3, 24, 24));
			// Count > 0 adds "Index/Count", such as "Error 2/5 :". Otherwise only "Error :" is
			// shown. The label shrinks to fit its 60 px column.
			if (Count > 0) {
				Art.DrawBoldTextInCenterLeft(Canvas, Lang.Get("Error") + " " + Index + "/" + Count + " :", 14, HCBrush.White, new HCRectangle(b.Left + 30, b.Top + 3, 60, 24));
			} else {
				Art.DrawBoldTextInCenterLeft(Canvas, Lang.Get("Error") + " :", 14, HCBrush.White, new HCRectangle(b.Left + 30, b.Top + 3, 60, 24));
			}
			// The message starts 95 px in, to the right of the icon and label, and is centred
			// vertically in the panel.
			Art.DrawTextInCenterLeft(Canvas, Error, 12, HCBrush.White, new HCRectangle(b.Left + 95, b.Top + 3, b.Width - 98, b.Height - 6));
		}

		/// <summary>
		/// Lays out the panel the same way as DrawError, but rounded, in the info colours, with no
		/// counter label. The message starts right after the 24 px icon, at 30 px.
		/// </summary>
		public static void DrawInfo(HCGraphics Canvas, string Info, int FullWidth)
		{
			int w = Math.Max(FullWidth - 20, 150);
			HCSizeD s = Canvas.MeasureString(Info, Art.GetFont(12), w - 73, Art.SFormat);
			HCRectangle b = new HCRectangle(10, 10, w, Math.Max(30, 6 + (int)s.Height));

			Art.FillRoundRectangle(Canvas, ArtColors.ShadowBrush, new HCRectangle(b.Left + 2, b.Top + 2, b.Width, b.Height));
			Art.FillRoundRectangle(Canvas, ArtColors.InfoBrush, b);
			Art.DrawImageInCentre(Canvas, ImageManager.Get("Info"), new HCRectangle(b.Left + 3, b.Top + 3, 24, 24));
			Art.DrawTextInCenterLeft(Canvas, Info, 12, ArtColors.TextBrush, new HCRectangle(b.Left + 30, b.Top + 3, b.Width - 33, b.Height - 6));
		}

		#endregion

		#region Fonts

		/// <summary>
		/// Read only when a font is first built. Fonts already cached keep the old name after a
		/// change, because the caches are keyed by size alone.
		/// </summary>
		public static string FontName = "Arial";
		private static Dictionary<double, HCFont> MySystemFonts = new Dictionary<double, HCFont>();
		private static Dictionary<double, HCFont> MySystemFontsBold = new Dictionary<double, HCFont>();

		/// <summary>
		/// The size is passed through Tools.RoundDouble and held at no less than 1 pixel. Sizes
		/// that map to the same key share one cached bold font, which is built in pixel units on
		/// first request. Entries are never removed, so the returned font is shared and must not be
		/// disposed by callers.
		/// </summary>
		public static HCFont GetFontBold(double FSize) {
			double r = Tools.RoundDouble(FSize);
			if (r < 1) {
				r = 1;
			}
			if (MySystemFontsBold.ContainsKey(r)) {
				return MySystemFontsBold[r];
			} else {
				HCFont f = new HCFont(FontName, r, FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
				MySystemFontsBold.Add(r, f);
				return f;
			}
		}

		/// <summary>
		/// Same caching rule as GetFontBold, in a separate dictionary for regular fonts, so one
		/// size can be cached in both styles.
		/// </summary>
		public static HCFont GetFont(double FSize) {
			double r = Tools.RoundDouble(FSize);
			if (r < 1) {
				r = 1;
			}
			if (MySystemFonts.ContainsKey(r)) {
				return MySystemFonts[r];
			} else {
				HCFont f = new HCFont(FontName, r, FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
				MySystemFonts.Add(r, f);
				return f;
			}
		}

		#region DrawText

		/// <summary>
		/// Draws right-aligned with a 10 px right margin at 90% of TextHeight, for example 14.4 at
		/// size 6. Disabled names use the disabled text brush.
		/// </summary>
		public static void DrawPropertyName(HCGraphics Canvas, string Name, bool Enabled, HCRectangle Bounds)
		{
			if (Enabled) {
				DrawTextRight(Canvas, Name, TextHeight * 0.9f, ArtColors.TextBrush, new HCRectangle(Bounds.Left, Bounds.Top, Bounds.Width - 10, Bounds.Height));
			} else {
				DrawTextRight(Canvas, Name, TextHeight * 0.9f, ArtColors.DisabledTextBrush, new HCRectangle(Bounds.Left, Bounds.Top, Bounds.Width - 10, Bounds.Height));
			}
		}

		public static void DrawImageInCentre(HCGraphics Canvas, HCImage Img, HCRectangle Box)
		{
			DrawImageInCentre(Canvas, Img, Box, 0);
		}

		/// <summary>
		/// Padding shrinks the box on all four sides. The scale r starts at 1 and is lowered first
		/// to fit the height and then, if the scaled width still overflows, to fit the width, so
		/// images are shrunk but never enlarged. A 64x32 image in a 40x40 box gets r = 0.625 and is
		/// drawn 40x20 at y + 10. A null image draws nothing.
		/// </summary>
		public static void DrawImageInCentre(HCGraphics Canvas, HCImage Img, HCRectangle Box, int Padding)
		{
			if (Img != null) {
				if (Padding > 0) {
					Box = new HCRectangle(Box.Left + Padding, Box.Top + Padding, Box.Width - Padding - Padding, Box.Height - Padding - Padding);
				}
				double r = 1;
				if (Img.Height > Box.Height) {
					r = (double)Box.Height / (double)Img.Height;
				}
				if (Img.Width * r > Box.Width) {
					r = (double)Box.Width / (double)Img.Width;
				}
				Canvas.DrawImage(Img, Box.Left + (Box.Width - Img.Width * r) / 2, Box.Top + (Box.Height - Img.Height * r) / 2, Img.Width * r, Img.Height * r);
			}
		}

		/// <summary>
		/// Uses the same fit-without-enlarging scale as DrawImageInCentre, rounds the result to a
		/// whole-pixel rectangle and passes Scale on to DrawImageDisabled. There is no padding
		/// overload.
		/// </summary>
		public static void DrawImageCentredDisabled(HCGraphics Canvas, HCImage Img, HCRectangle Box, float Scale)
		{
			if (Img != null) {
				double r = 1;
				if (Img.Height > Box.Height) {
					r = (double)Box.Height / (double)Img.Height;
				}
				if (Img.Width * r > Box.Width) {
					r = (double)Box.Width / (double)Img.Width;
				}
				DrawImageDisabled(Canvas, Img, new HCRectangle((int)Math.Round(Box.Left + (Box.Width - Img.Width * r) / 2), (int)Math.Round(Box.Top + (Box.Height - Img.Height * r) / 2), (int)Math.Round(Img.Width * r), (int)Math.Round(Img.Height * r)), Scale);
			}
		}

		public static void DrawImageInCentreLeft(HCGraphics Canvas, HCImage Img, HCRectangle Box)
		{
			DrawImageInCentreLeft(Canvas, Img, Box, 0);
		}

		/// <summary>
		/// Scales the same way as DrawImageInCentre but keeps the image against the box's left edge
		/// and centres it only vertically.
		/// </summary>
		public static void DrawImageInCentreLeft(HCGraphics Canvas, HCImage Img, HCRectangle Box, int Padding)
		{
			if (Img != null) {
				if ((Padding > 0)) {
					Box = new HCRectangle(Box.Left + Padding, Box.Top + Padding, Box.Width - Padding - Padding, Box.Height - Padding - Padding);
				}
				double r = 1;
				if (Img.Height > Box.Height) {
					r = (double)Box.Height / (double)Img.Height;
				}
				if (Img.Width * r > Box.Width) {
					r = (double)Box.Width / (double)Img.Width;
				}
				Canvas.DrawImage(Img, Box.Left, Box.Top + (Box.Height - Img.Height * r) / 2, Img.Width * r, Img.Height * r);
			}
		}

		/// <summary>
		/// Returns without drawing for null text, a negative box size or a zero font size.
		/// Otherwise it measures bold text wrapped to the box width and centred, shrinks it to fit,
		/// and centres the block vertically.
		/// </summary>
		public static void DrawBoldTextInCenter(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0 || FontSize == 0) {
				return;
			}
			HCFont f = Art.GetFontBold(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			// Each pass scales the size by 0.9 until the text fits or the size is no longer above
			// MinFontSize (8). Starting at 12 the sizes go 10.8, 9.72, 8.748, then 7.87, so the
			// last step can end below 8. If even that does not fit, the text is drawn at that size
			// anyway.
			while ((FontSize > MinFontSize) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				FontSize *= 0.9f;
				f = Art.GetFontBold(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			}
			// The top offset is half the spare height. When the text still overflows, the offset
			// goes negative and the text starts above the box. The height is the measured height
			// plus 1, so the last line is not cut.
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - s.Height) / 2), Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SCFormat);
		}

		/// <summary>
		/// Uses the same guard, shrink loop and vertical centring as DrawBoldTextInCenter, with the
		/// same centred format.
		/// </summary>
		public static void DrawBoldValueInCenter(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if (Text == null || Box.Width < 0 || Box.Height < 0 || FontSize == 0) {
				return;
			}
			HCFont f = Art.GetFontBold(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			while (FontSize > MinFontSize && (s.Height > Box.Height || s.Width > Box.Width)) {
				FontSize *= 0.9f;
				f = Art.GetFontBold(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - s.Height) / 2), Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SCFormat);
		}

		/// <summary>
		/// Returns 0x0 for null text, a negative width or a zero size. Only the width drives the
		/// shrink loop here, so the text may be taller than any box. Both results are rounded up to
		/// whole pixels.
		/// </summary>
		public static HCSize MeasureBoldTextBox(HCGraphics Canvas, string Text, double FontSize, int NewWidth)
		{
			if (Text == null || NewWidth < 0 || FontSize == 0) {
				return new HCSize(0, 0);
			}
			HCFont f = Art.GetFontBold(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, NewWidth, Art.SCFormat);
			while ((FontSize > MinFontSize) && (s.Width > NewWidth)) {
				FontSize *= 0.9f;
				f = Art.GetFontBold(FontSize);
				s = Canvas.MeasureString(Text, f, NewWidth, Art.SCFormat);
			}
			return new HCSize((int)Math.Ceiling(s.Width), (int)Math.Ceiling(s.Height));
		}

		/// <summary>
		/// Fits the text like DrawBoldTextInCenter but with the near-aligned format, and has no
		/// zero-size guard. It returns the size measured at the final font size, so callers can
		/// place content after the text.
		/// </summary>
		public static HCSizeD DrawBoldTextInCenterLeft(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0) {
				return new HCSizeD(0, 0);
			}
			HCFont f = Art.GetFontBold(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SFormat);
			while ((FontSize > MinFontSize) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				FontSize *= 0.9f;
				f = Art.GetFontBold(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SFormat);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - s.Height) / 2), Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SFormat);
			return s;
		}

		/// <summary>
		/// Draws the text twice: first an offset copy in a contrast colour, then the text itself in
		/// brush B on top. There is no null guard and no shrinking. The block is centred vertically
		/// using the height measured with SFormat, while drawing uses the caller's SF.
		/// </summary>
		public static HCSizeD DrawBoldIndentText(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box, HCSFormat SF)
		{
			HCFont f = Art.GetFontBold(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SFormat);
			// The integer mean of the three channels decides the contrast copy. White (255) is
			// above 128 and gets a shadow 1 px up and to the left. Black (0) gets a tint 1 px down
			// and to the right.
			int brightness = (B.Color.R + B.Color.G + B.Color.B) / 3;
			int Ii = (int)((Box.Height - s.Height) / 2);
			if ((brightness > 128)) {
				Canvas.DrawString(Text, f, ArtColors.CurrentGUI.GetShadowBrush(120), new HCRectangle(Box.Left - 1, Box.Top - 1 + Ii, Box.Width, Box.Height), SF);
			} else {
				Canvas.DrawString(Text, f, ArtColors.CurrentGUI.GetTintBrush(120), new HCRectangle(Box.Left + 1, Box.Top + 1 + Ii, Box.Width, Box.Height), SF);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Ii, Box.Width, Box.Height), SF);
			return s;
		}

		/// <summary>
		/// Same two-layer drawing as DrawBoldIndentText with the regular font. It measures at a
		/// width of 5000, so the vertical offset assumes the text sits on a single line whatever
		/// the box width.
		/// </summary>
		public static HCSizeD DrawIndentText(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box, HCSFormat SF)
		{
			HCFont f = Art.GetFont(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, 5000, Art.SFormat);
			int brightness = (B.Color.R + B.Color.G + B.Color.B) / 3;
			int Ii = (int)((Box.Height - s.Height) / 2);
			if ((brightness > 128)) {
				Canvas.DrawString(Text, f, ArtColors.CurrentGUI.GetShadowBrush(120), new HCRectangle(Box.Left - 1, Box.Top - 1 + Ii, Box.Width, Box.Height), SF);
			} else {
				Canvas.DrawString(Text, f, ArtColors.CurrentGUI.GetTintBrush(120), new HCRectangle(Box.Left + 1, Box.Top + 1 + Ii, Box.Width, Box.Height), SF);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Ii, Box.Width, Box.Height), SF);
			return s;
		}

		/// <summary>
		/// Regular-weight version of DrawBoldTextInCenter. It has the same shrink to about
		/// MinFontSize and the same vertical centring, but no zero font size guard.
		/// </summary>
		public static void DrawTextInCenter(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0) {
				return;
			}
			HCFont f = Art.GetFont(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			while ((FontSize > MinFontSize) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				FontSize *= 0.9f;
				f = Art.GetFont(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - s.Height) / 2), Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SCFormat);
		}

		/// <summary>
		/// First shrinks the font in 5% steps only while the text is too tall yet narrower than the
		/// box. It then trims the text until it fits. The shrink stops at the 1 pixel size that
		/// GetFont clamps to.
		/// </summary>
		public static void DrawEllipseTextInCenter(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0) {
				return;
			}
			HCFont f = Art.GetFont(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			// With 5% steps, 12 becomes 11.4, then 10.83, and so on. Text as wide as the box or
			// wider is left at its size for the trimming loop below.
			while (FontSize > 1 && s.Height > Box.Height && s.Width < Box.Width) {
				FontSize *= 0.95f;
				f = Art.GetFont(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			}
			// Each pass drops three characters and adds "..", so the text shrinks by one character
			// net. "Hello World" becomes "Hello Wo..", then "Hello W..". The loop stops at three
			// characters, such as "H..", even if that still overflows.
			while ((Text.Length > 3) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				Text = Text.Substring(0, Text.Length - 3) + "..";
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - s.Height) / 2), Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SCFormat);
		}

		/// <summary>
		/// Measures, shrinks and trims exactly like DrawEllipseTextInCenter with the centred
		/// format, then draws with the near-aligned SFormat, so the fitted text sits against the
		/// left edge.
		/// </summary>
		public static void DrawEllipseTextInCenterLeft(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0) {
				return;
			}
			HCFont f = Art.GetFont(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			while (FontSize > 1 && s.Height > Box.Height && s.Width < Box.Width) {
				FontSize *= 0.95f;
				f = Art.GetFont(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			}
			while ((Text.Length > 3) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				Text = Text.Substring(0, Text.Length - 3) + "..";
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - s.Height) / 2), Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SFormat);
		}

		/// <summary>
		/// Trims but never shrinks the font, and draws into the whole box from its top edge with
		/// SFormat, with no vertical centring.
		/// </summary>
		public static void DrawEllipseText(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0) {
				return;
			}
			HCFont f = Art.GetFont(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			while ((Text.Length > 3) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				Text = Text.Substring(0, Text.Length - 3) + "..";
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			}
			Canvas.DrawString(Text, f, B, Box, Art.SFormat);
		}

		/// <summary>
		/// Fits like DrawTextInCenter but measures and draws with the far-aligned format, so the
		/// text hugs the right edge of the box.
		/// </summary>
		public static void DrawTextRight(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0) {
				return;
			}
			HCFont f = Art.GetFont(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SRFormat);
			while ((FontSize > MinFontSize) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				FontSize *= 0.9f;
				f = Art.GetFont(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SRFormat);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - s.Height) / 2), Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SRFormat);
		}

		/// <summary>
		/// Uses the same steps and the same centred format as DrawTextInCenter.
		/// </summary>
		public static void DrawValueInCenter(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0) {
				return;
			}
			HCFont f = Art.GetFont(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			while ((FontSize > MinFontSize) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				FontSize *= 0.9f;
				f = Art.GetFont(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SCFormat);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - s.Height) / 2), Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SCFormat);
		}

		/// <summary>
		/// Without a ScriptId, only the text is drawn and the whole box is returned. With one, a
		/// red badge is placed at the right edge, the text is fitted into the space to its left,
		/// and that remaining rectangle is returned for the caller's later layout.
		/// </summary>
		public static HCRectangle DrawScriptId(HCGraphics Canvas, string Text, string ScriptId, double FontSize, HCBrush B, HCRectangle Box) {
			if (string.IsNullOrEmpty(ScriptId)) {
				if (!string.IsNullOrEmpty( Text)) {
					DrawEllipseTextInCenterLeft(Canvas, Text, FontSize, B, Box);
				}
				return Box;
			}
			// Measured at 90% of FontSize with a width of 5000, so the id is sized as one
			// unwrapped line.
			HCSizeD s = Canvas.MeasureString(ScriptId, Art.GetFont(FontSize * 0.9f), 5000, Art.SFormat);
			int h = (int)(Box.Height * 0.05);
			// h is a 5% vertical margin and d is a third of the badge height. For a 30 px box, h =
			// (int)1.5 = 1 and d = 26 / 3 = 8, so the badge is 26 px tall and starts 2 px down.
			int d = ((Box.Height - 2 - h - h) / 3);
			
			// The badge is as wide as d plus the id width plus 3 px, up to 100 px. An id 40 px
			// wide gives 8 + 40 + 3 = 51.
			int im = d + (int)s.Width + 3;
			int iw = 100;
			if (im < iw) {
				iw = im;
			}
			HCRectangle r = new HCRectangle(Box.Right - iw , Box.Top + 1 + h, iw, Box.Height - 2 - h - h);
			// The text area ends 2 px before the badge. If the badge is wider than the box allows,
			// this width can come out negative, and the text helpers then skip drawing.
			HCRectangle t = new HCRectangle(Box.Left, Box.Top, r.Left - Box.Left - 2, Box.Height);
			Canvas.FillFlatRectangle(IconColors.RedBrush, r);
			// Three white bars, each d - 2 wide and d - 1 tall, are stacked at steps of d down the
			// badge's left side. With d = 8 they start at offsets 1, 9 and 17.
			Canvas.FillRectangle(HCBrush.White, r.Left + 1, r.Top + 1, d - 2, d - 1);
			Canvas.FillRectangle(HCBrush.White, r.Left + 1, r.Top + 1 + d, d - 2, d - 1);
			Canvas.FillRectangle(HCBrush.White, r.Left + 1, r.Top + 1 + d + d, d - 2, d - 1);

			if (!string.IsNullOrEmpty(Text)) {
				DrawEllipseTextInCenterLeft(Canvas, Text, FontSize, B, t);
			}
			// The id is drawn in white right of the bars, at 90% of FontSize, and is trimmed with
			// ".." if it overflows.
			DrawEllipseTextInCenterLeft(Canvas, ScriptId, FontSize * 0.9f, HCBrush.White, new HCRectangle(r.Left + d + 1, r.Top, r.Width - d, r.Height));
			return t;
		}

		/// <summary>
		/// Same fitting as DrawTextInCenter, but with the near-aligned format, so the text stays
		/// left while being centred vertically.
		/// </summary>
		public static void DrawTextInCenterLeft(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0) {
				return;
			}
			HCFont f = Art.GetFont(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SFormat);
			while ((FontSize > MinFontSize) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				FontSize *= 0.9f;
				f = Art.GetFont(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SFormat);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - s.Height) / 2), Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SFormat);
		}

		/// <summary>
		/// Fits like DrawTextInCenterLeft but draws from the box's top edge instead of centring
		/// vertically.
		/// </summary>
		public static void DrawTextLeft(HCGraphics Canvas, string Text, double FontSize, HCBrush B, HCRectangle Box)
		{
			if ((Text == null) || Box.Width < 0 || Box.Height < 0) {
				return;
			}
			HCFont f = Art.GetFont(FontSize);
			HCSizeD s = Canvas.MeasureString(Text, f, Box.Width, Art.SFormat);
			while ((FontSize > MinFontSize) && ((s.Height > Box.Height || s.Width > Box.Width))) {
				FontSize *= 0.9f;
				f = Art.GetFont(FontSize);
				s = Canvas.MeasureString(Text, f, Box.Width, Art.SFormat);
			}
			Canvas.DrawString(Text, f, B, new HCRectangle(Box.Left, Box.Top, Box.Width, Tools.RoundDouble(s.Height) + 1), Art.SFormat);
		}

		#endregion

		#endregion

		#region Colour Stuff

		/// <summary>
		/// Averages two colours channel by channel, alpha included. The halving uses an arithmetic
		/// shift, which rounds toward negative infinity: 10 and 15 give 10 + (5 &gt;&gt; 1) = 12,
		/// and 15 and 10 give 15 + (-5 &gt;&gt; 1) = 12.
		/// </summary>
		public static HCColor MixColors(HCColor ColorA, HCColor ColorB)
		{
			return new HCColor(ColorA.A + ((ColorB.A - ColorA.A) >> 1), ColorA.R + ((ColorB.R - ColorA.R) >> 1), ColorA.G + ((ColorB.G - ColorA.G) >> 1), ColorA.B + ((ColorB.B - ColorA.B) >> 1));
		}

		/// <summary>
		/// Moves from ColorA toward ColorB by Fraction on every channel, alpha included. The cast
		/// truncates toward zero: Fraction 0 returns A's channels, 1 returns B's, and 0.5 from 10
		/// to 15 gives 12. Values outside 0 to 1 are not clamped here.
		/// </summary>
		public static HCColor MixColors(HCColor ColorA, HCColor ColorB, double Fraction)
		{
			return new HCColor(ColorA.A + (int)((ColorB.A - ColorA.A) * Fraction), ColorA.R + (int)((ColorB.R - ColorA.R) * Fraction), ColorA.G + (int)((ColorB.G - ColorA.G) * Fraction), ColorA.B + (int)((ColorB.B - ColorA.B) * Fraction));
		}

		/// <summary>
		/// Adds the same amount to red, green and blue, clamps each to 0 to 255 and keeps alpha.
		/// For example, (200, 100, 10) adjusted by 80 gives (255, 180, 90).
		/// </summary>
		public static HCColor Adjust(HCColor NewColor, int Adjustment)
		{
			int rr = NewColor.R + Adjustment;
			int gg = NewColor.G + Adjustment;
			int bb = NewColor.B + Adjustment;
			if (rr < 0) {
				rr = 0;
			}
			if (gg < 0) {
				gg = 0;
			}
			if (bb < 0) {
				bb = 0;
			}
			if (rr > 255) {
				rr = 255;
			}
			if (gg > 255) {
				gg = 255;
			}
			if (bb > 255) {
				bb = 255;
			}
			return new HCColor(NewColor.A, rr, gg, bb);
		}

		#endregion

		#region Basic Shapes

		/// <summary>
		/// Default corner radius in pixels. The shape helpers start from a diameter of Corner * 2 =
		/// 30 and then cap it by the box size.
		/// </summary>
		public static int Corner = 15;
		/// <summary>
		/// Offset in pixels used by the shadow and cutout helpers, and by the FillCutout overload
		/// that takes no offsets.
		/// </summary>
		public static int ShadowOffset = 2;
		/// <summary>
		/// Caps the corner diameter at CornerFit * 2 times the box's shorter side, so with 0.2 the
		/// corners take at most 40% of that side.
		/// </summary>
		private static double DefaultCornerFit = 0.2f;

		public static void FillRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box)
		{
			FillRoundRectangle(Canvas, B, Box, DefaultCornerFit);
		}

		/// <summary>
		/// Draws nothing for a zero or negative size. The corner diameter is 30 unless the shorter
		/// side caps it, and is at least 1. A 50x20 box has a cap of 20 * 0.4 = 8, so it gets 8 px
		/// corners. A 200x100 box caps at 40, so it keeps 30. The four 90° arcs then run clockwise
		/// from the top-left.
		/// </summary>
		public static void FillRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				int Diametre = Corner * 2;
				int M = Math.Min(Box.Width, Box.Height);
				if (Diametre > M * CornerFit * 2) {
					Diametre = (int)(M * CornerFit * 2);
				}
				if (Diametre < 1) {
					Diametre = 1;
				}

				HCPath Path = new HCPath();
				AddArc(Path, Box.Left, Box.Top, Diametre, Diametre, 180, 90);
				AddArc(Path, Box.Right - Diametre, Box.Top, Diametre, Diametre, 270, 90);
				AddArc(Path, Box.Right - Diametre, Box.Bottom - Diametre, Diametre, Diametre, 0, 90);
				AddArc(Path, Box.Left, Box.Bottom - Diametre, Diametre, Diametre, 90, 90);

				Canvas.FillPath(B, Path);
			}

		}

		/// <summary>
		/// Builds a capsule from two half circles whose diameter is the box height: the left one
		/// sweeps 180° from the bottom through the left side, and the right one 180° from the top
		/// through the right side. CloseFigure joins the ends.
		/// </summary>
		public static void FillPill(HCGraphics Canvas, HCBrush B, HCRectangle Box)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				HCPath Path = new HCPath();

				AddArc(Path, Box.Left, Box.Top, Box.Height, Box.Height, 90, 180);
				AddArc(Path, Box.Right - Box.Height, Box.Top, Box.Height, Box.Height, 270, 180);
				Path.CloseFigure();

				Canvas.FillPath(B, Path);
			}

		}

		/// <summary>
		/// Outlines the same capsule shape as FillPill with the given pen.
		/// </summary>
		public static void DrawPill(HCGraphics Canvas, HCPen B, HCRectangle Box)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				HCPath Path = new HCPath();

				AddArc(Path, Box.Left, Box.Top, Box.Height, Box.Height, 90, 180);
				AddArc(Path, Box.Right - Box.Height, Box.Top, Box.Height, Box.Height, 270, 180);
				Path.CloseFigure();

				Canvas.DrawPath(B, Path);
			}
		}

		public static void FillRoundRectangle(HCGraphics Canvas, HCColor ColA, HCColor ColB, HCRectangle Box)
		{
			FillRoundRectangle(Canvas, ColA, ColB, Box, DefaultCornerFit);
		}

		/// <summary>
		/// Fills a rounded box with ColA in the middle and a ColA-to-ColB gradient along its
		/// border. The diameter is capped as in the brush overload but is at least 2, and is made
		/// even through Radius, so 9 becomes 8. After the centre is filled, the four corner wedges
		/// and the four edge strips are each filled with their own brush, which is disposed
		/// straight after use.
		/// </summary>
		public static void FillRoundRectangle(HCGraphics Canvas, HCColor ColA, HCColor ColB, HCRectangle Box, double CornerFit)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				int Diametre = Corner * 2;
				int M = Math.Min(Box.Width, Box.Height);
				if (Diametre > M * CornerFit * 2) {
					Diametre = (int)(M * CornerFit * 2);
				}
				if (Diametre < 2) {
					Diametre = 2;
				}

				int Radius = Diametre / 2;
				Diametre = Radius * 2;

				Canvas.RoughDrawing();
				HCBrush B = new HCBrush(ColA);
				Canvas.FillRectangle(B, Box.Left + Radius, Box.Top + Radius, Box.Width - Diametre, Box.Height - Diametre);
				B.Dispose();

				HCPath Path = new HCPath();
				AddArc(Path, Box.Left, Box.Top, Diametre, Diametre, 180, 90);
				Path.AddLine(Box.Left + Radius, Box.Top, Box.Left + Radius, Box.Top + Radius);
				Path.CloseFigure();
				// The corner brush is built from the corner's square, the point where the arc
				// meets the inner rectangle, the radius and both colours, so the gradient is
				// centred on that corner point.
				B = new HCBrush(new HCRectangle(Box.Left, Box.Top, Diametre, Diametre), new HCPoint(Box.Left + Radius, Box.Top + Radius), new HCSize(Radius, Radius), ColA, ColB);
				Canvas.FillPath(B, Path);
				B.Dispose();

				Path = new HCPath();
				AddArc(Path, Box.Right - Diametre, Box.Top, Diametre, Diametre, 270, 90);
				Path.AddLine(Box.Right, Box.Top + Radius, Box.Right - Radius, Box.Top + Radius);
				Path.CloseFigure();
				B = new HCBrush(new HCRectangle(Box.Right - Diametre, Box.Top, Diametre, Diametre), new HCPoint(Box.Right - Radius, Box.Top + Radius), new HCSize(Radius, Radius), ColA, ColB);
				Canvas.FillPath(B, Path);
				B.Dispose();

				Path = new HCPath();
				AddArc(Path, Box.Right - Diametre, Box.Bottom - Diametre, Diametre, Diametre, 0, 90);
				Path.AddLine(Box.Right - Radius, Box.Bottom, Box.Right - Radius, Box.Bottom - Radius);
				Path.CloseFigure();
				B = new HCBrush(new HCRectangle(Box.Right - Diametre, Box.Bottom - Diametre, Diametre, Diametre), new HCPoint(Box.Right - Radius, Box.Bottom - Radius), new HCSize(Radius, Radius), ColA, ColB);
				Canvas.FillPath(B, Path);
				B.Dispose();

				Path = new HCPath();
				AddArc(Path, Box.Left, Box.Bottom - Diametre, Diametre, Diametre, 90, 90);
				Path.AddLine(Box.Left, Box.Bottom - Radius, Box.Left + Radius, Box.Bottom - Radius);
				Path.CloseFigure();
				B = new HCBrush(new HCRectangle(Box.Left, Box.Bottom - Diametre, Diametre, Diametre), new HCPoint(Box.Left + Radius, Box.Bottom - Radius), new HCSize(Radius, Radius), ColA, ColB);
				Canvas.FillPath(B, Path);
				B.Dispose();

				// Each edge strip brush starts 1 px outside the strip, and the angle points
				// outward: 270 for the top, 90 for the bottom, 180 for the left and 0 for the
				// right.
				B = new HCBrush(new HCRectangle(Box.Left + Radius, Box.Top - 1, Box.Width - Diametre, Radius + 1), ColA, ColB, 270);
				Canvas.FillRectangle(B, new HCRectangle(Box.Left + Radius, Box.Top, Box.Width - Diametre, Radius));
				B.Dispose();

				B = new HCBrush(new HCRectangle(Box.Left + Radius, Box.Bottom - Radius - 1, Box.Width - Diametre, Radius + 1), ColA, ColB, 90);
				Canvas.FillRectangle(B, new HCRectangle(Box.Left + Radius, Box.Bottom - Radius, Box.Width - Diametre, Radius));
				B.Dispose();

				B = new HCBrush(new HCRectangle(Box.Left - 1, Box.Top + Radius, Radius + 1, Box.Height - Diametre), ColA, ColB, 180);
				Canvas.FillRectangle(B, new HCRectangle(Box.Left, Box.Top + Radius, Radius, Box.Height - Diametre));
				B.Dispose();

				B = new HCBrush(new HCRectangle(Box.Right - Radius - 1, Box.Top + Radius, Radius + 1, Box.Height - Diametre), ColA, ColB, 0);
				Canvas.FillRectangle(B, new HCRectangle(Box.Right - Radius, Box.Top + Radius, Radius, Box.Height - Diametre));
				B.Dispose();
			}
		}

		#region Offsetted

		#region Shadows

		public static void FillLeftRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box)
		{
			FillLeftRoundRectangle(Canvas, B, Box, DefaultCornerFit);
		}

		/// <summary>
		/// Rounds only the left corners: an arc at the top-left, a straight line down the right
		/// edge, then an arc at the bottom-left. The diameter follows the same capping rule as
		/// FillRoundRectangle.
		/// </summary>
		public static void FillLeftRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				int Diametre = Corner * 2;
				int M = Math.Min(Box.Width, Box.Height);
				if (Diametre > M * CornerFit * 2) {
					Diametre = (int)(M * CornerFit * 2);
				}
				if (Diametre < 1) {
					Diametre = 1;
				}

				HCPath Path = new HCPath();
				AddArc(Path, Box.Left, Box.Top, Diametre, Diametre, 180, 90);
				Path.AddLine(Box.Right, Box.Top, Box.Right, Box.Bottom);
				AddArc(Path, Box.Left, Box.Bottom - Diametre, Diametre, Diametre, 90, 90);

				Canvas.FillPath(B, Path);
			}
		}

		/// <summary>
		/// Each corner value is a percentage, and its diameter is value / 100 * shorter side * 2.
		/// So 50 gives a full half circle on the short side, and 25 on a 100x40 box gives 20 px.
		/// Negative widths or heights are allowed, and only a zero size skips drawing. The
		/// parameters are ordered TL, TR, BL, BR, while the path visits TL, TR, BR, BL.
		/// </summary>
		public static void FillRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box, int TopLeft, int TopRight, int BottomLeft, int BottomRight)
		{
			if ((Box.Width != 0) && (Box.Height != 0)) {
				int M = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height));
				TopLeft = Tools.RoundDouble(TopLeft / 100f * M * 2f);
				TopRight = Tools.RoundDouble(TopRight / 100f * M * 2f);
				BottomLeft = Tools.RoundDouble(BottomLeft / 100f * M * 2f);
				BottomRight = Tools.RoundDouble(BottomRight / 100f * M * 2f);
				int pW = 1;
				int pH = 1;
				// pW and pH carry the box's direction into each arc size, and AddArc then mirrors
				// the arcs back into a positive rectangle.
				if ((Box.Width < 0)) {
					pW = -1;
				}
				if ((Box.Height < 0)) {
					pH = -1;
				}
				HCPath Path = new HCPath();
				if (TopLeft > 0) {
					AddArc(Path, Box.Left, Box.Top, pW * TopLeft, pH * TopLeft, 180, 90);
				} else {
					// A zero-length line at the corner point keeps a square corner in the path, so
					// the next arc or line connects to that exact point.
					Path.AddLine(Box.Left, Box.Top, Box.Left, Box.Top);
				}
				if (TopRight > 0) {
					AddArc(Path, Box.Right - pW * TopRight, Box.Top, pW * TopRight, pH * TopRight, 270, 90);
				} else {
					Path.AddLine(Box.Right, Box.Top, Box.Right, Box.Top);
				}
				if (BottomRight > 0) {
					AddArc(Path, Box.Right - pW * BottomRight, Box.Bottom - pH * BottomRight, pW * BottomRight, pH * BottomRight, 0, 90);
				} else {
					Path.AddLine(Box.Right, Box.Bottom, Box.Right, Box.Bottom);
				}
				if (BottomLeft > 0) {
					AddArc(Path, Box.Left, Box.Bottom - pH * BottomLeft, pW * BottomLeft, pH * BottomLeft, 90, 90);
				} else {
					Path.AddLine(Box.Left, Box.Bottom, Box.Left, Box.Bottom);
				}
				Path.CloseAllFigures();
				Canvas.FillPath(B, Path);
			}
		}

		/// <summary>
		/// Same corner rules and path order as the percentage FillRoundRectangle overload, outlined
		/// with the pen.
		/// </summary>
		public static void DrawRoundRectangle(HCGraphics Canvas, HCPen P, HCRectangle Box, int TopLeft, int TopRight, int BottomLeft, int BottomRight)
		{
			if ((Box.Width != 0) && (Box.Height != 0)) {
				int M = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height));
				TopLeft = Tools.RoundDouble(TopLeft / 100f * M * 2f);
				TopRight = Tools.RoundDouble(TopRight / 100f * M * 2f);
				BottomLeft = Tools.RoundDouble(BottomLeft / 100f * M * 2f);
				BottomRight = Tools.RoundDouble(BottomRight / 100f * M * 2f);
				int pW = 1;
				int pH = 1;
				if ((Box.Width < 0)) {
					pW = -1;
				}
				if ((Box.Height < 0)) {
					pH = -1;
				}
				HCPath Path = new HCPath();
				if (TopLeft > 0) {
					AddArc(Path, Box.Left, Box.Top, pW * TopLeft, pH * TopLeft, 180, 90);
				} else {
					Path.AddLine(Box.Left, Box.Top, Box.Left, Box.Top);
				}
				if (TopRight > 0) {
					AddArc(Path, Box.Right - pW * TopRight, Box.Top, pW * TopRight, pH * TopRight, 270, 90);
				} else {
					Path.AddLine(Box.Right, Box.Top, Box.Right, Box.Top);
				}
				if (BottomRight > 0) {
					AddArc(Path, Box.Right - pW * BottomRight, Box.Bottom - pH * BottomRight, pW * BottomRight, pH * BottomRight, 0, 90);
				} else {
					Path.AddLine(Box.Right, Box.Bottom, Box.Right, Box.Bottom);
				}
				if (BottomLeft > 0) {
					AddArc(Path, Box.Left, Box.Bottom - pH * BottomLeft, pW * BottomLeft, pH * BottomLeft, 90, 90);
				} else {
					Path.AddLine(Box.Left, Box.Bottom, Box.Left, Box.Bottom);
				}
				Path.CloseAllFigures();
				Canvas.DrawPath(P, Path);
			}
		}

		/// <summary>
		/// Same construction as the percentage fill overload, returned instead of drawn. A zero
		/// width or height gives an empty path, not null.
		/// </summary>
		public static HCPath GetRoundRectanglePath(HCRectangle Box, int TopLeft, int TopRight, int BottomLeft, int BottomRight)
		{
			HCPath Path = new HCPath();
			if ((Box.Width != 0) && (Box.Height != 0)) {
				int M = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height));
				TopLeft = Tools.RoundDouble(TopLeft / 100f * M * 2f);
				TopRight = Tools.RoundDouble(TopRight / 100f * M * 2f);
				BottomLeft = Tools.RoundDouble(BottomLeft / 100f * M * 2f);
				BottomRight = Tools.RoundDouble(BottomRight / 100f * M * 2f);
				int pW = 1;
				int pH = 1;
				if ((Box.Width < 0)) {
					pW = -1;
				}
				if ((Box.Height < 0)) {
					pH = -1;
				}
				if (TopLeft > 0) {
					AddArc(Path, Box.Left, Box.Top, pW * TopLeft, pH * TopLeft, 180, 90);
				} else {
					Path.AddLine(Box.Left, Box.Top, Box.Left, Box.Top);
				}
				if (TopRight > 0) {
					AddArc(Path, Box.Right - pW * TopRight, Box.Top, pW * TopRight, pH * TopRight, 270, 90);
				} else {
					Path.AddLine(Box.Right, Box.Top, Box.Right, Box.Top);
				}
				if (BottomRight > 0) {
					AddArc(Path, Box.Right - pW * BottomRight, Box.Bottom - pH * BottomRight, pW * BottomRight, pH * BottomRight, 0, 90);
				} else {
					Path.AddLine(Box.Right, Box.Bottom, Box.Right, Box.Bottom);
				}
				if (BottomLeft > 0) {
					AddArc(Path, Box.Left, Box.Bottom - pH * BottomLeft, pW * BottomLeft, pH * BottomLeft, 90, 90);
				} else {
					Path.AddLine(Box.Left, Box.Bottom, Box.Left, Box.Bottom);
				}
				Path.CloseAllFigures();
			}
			return Path;
		}

		/// <summary>
		/// Uses the Corner and CornerFit rules on a closed path. Unlike the fill helpers it takes
		/// the plain Math.Min of width and height, so a negative side makes the diameter fall back
		/// to 1.
		/// </summary>
		public static HCPath GetRoundRectanglePath(HCRectangle Box, double CornerFit)
		{
			HCPath Path = new HCPath();
			if ((Box.Width != 0) && (Box.Height != 0)) {
				int Diametre = Corner * 2;
				int M = Math.Min(Box.Width, Box.Height);
				if (Diametre > M * CornerFit * 2) {
					Diametre = (int)(M * CornerFit * 2);
				}
				if (Diametre < 1) {
					Diametre = 1;
				}
				AddArc(Path, Box.Left, Box.Top, Diametre, Diametre, 180, 90);
				AddArc(Path, Box.Right - Diametre, Box.Top, Diametre, Diametre, 270, 90);
				AddArc(Path, Box.Right - Diametre, Box.Bottom - Diametre, Diametre, Diametre, 0, 90);
				AddArc(Path, Box.Left, Box.Bottom - Diametre, Diametre, Diametre, 90, 90);
				Path.CloseAllFigures();
			}
			return Path;
		}

		public static void FillTopRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box)
		{
			FillTopRoundRectangle(Canvas, B, Box, DefaultCornerFit);
		}

		/// <summary>
		/// Rounds only the top two corners, then closes along the bottom with a straight line from
		/// the bottom-right to the bottom-left.
		/// </summary>
		public static void FillTopRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				int Diametre = Corner * 2;
				int M = Math.Min(Box.Width, Box.Height);
				if (Diametre > M * CornerFit * 2) {
					Diametre = (int)(M * CornerFit * 2);
				}
				if (Diametre < 1) {
					Diametre = 1;
				}

				HCPath Path = new HCPath();
				AddArc(Path, Box.Left, Box.Top, Diametre, Diametre, 180, 90);
				AddArc(Path, Box.Right - Diametre, Box.Top, Diametre, Diametre, 270, 90);
				Path.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);

				Canvas.FillPath(B, Path);
			}
		}

		public static void FillRoundShadow(HCGraphics Canvas, HCRectangle Box)
		{
			FillRoundShadow(Canvas, ArtColors.ShadowBrush, Box, DefaultCornerFit);
		}

		/// <summary>
		/// Traces the box's right and bottom edges from the top-right corner at 315° to the
		/// bottom-left at 135°. It then comes back along the same corners moved up and left by
		/// ShadowOffset. The fill is the band between the two traces, about ShadowOffset wide,
		/// along the right and bottom.
		/// </summary>
		public static void FillRoundShadow(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				int Diametre = Corner * 2;
				int M = Math.Min(Box.Width, Box.Height);
				if (Diametre > M * CornerFit * 2) {
					Diametre = (int)(M * CornerFit * 2);
				}
				if (Diametre < 1) {
					Diametre = 1;
				}

				HCPath Path = new HCPath();
				AddArc(Path, Box.Right - Diametre, Box.Top, Diametre, Diametre, 315, 45);
				AddArc(Path, Box.Right - Diametre, Box.Bottom - Diametre, Diametre, Diametre, 0, 90);
				AddArc(Path, Box.Left, Box.Bottom - Diametre, Diametre, Diametre, 90, 45);

				AddArc(Path, Box.Left - ShadowOffset, Box.Bottom - Diametre - ShadowOffset, Diametre, Diametre, 135, -45);
				AddArc(Path, Box.Right - Diametre - ShadowOffset, Box.Bottom - Diametre - ShadowOffset, Diametre, Diametre, 90, -90);
				AddArc(Path, Box.Right - Diametre - ShadowOffset, Box.Top - ShadowOffset, Diametre, Diametre, 0, -45);
				Path.CloseFigure();

				Canvas.FillPath(B, Path);
			}
		}

		public static void FillTopRoundShadow(HCGraphics Canvas, HCRectangle Box)
		{
			FillTopRoundShadow(Canvas, ArtColors.ShadowBrush, Box, DefaultCornerFit);
		}

		/// <summary>
		/// Covers only the right edge: it runs from the top-right arc at 315° down to the bottom,
		/// then back along the same arc moved up and left by ShadowOffset.
		/// </summary>
		public static void FillTopRoundShadow(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				int Diametre = Corner * 2;
				int M = Math.Min(Box.Width, Box.Height);
				if (Diametre > M * CornerFit * 2) {
					Diametre = (int)(M * CornerFit * 2);
				}
				if (Diametre < 1) {
					Diametre = 1;
				}

				HCPath Path = new HCPath();
				AddArc(Path, Box.Right - Diametre, Box.Top, Diametre, Diametre, 315, 45);
				Path.AddLine(Box.Right, Box.Bottom, Box.Right - ShadowOffset, Box.Bottom);
				AddArc(Path, Box.Right - Diametre - ShadowOffset, Box.Top - ShadowOffset, Diametre, Diametre, 0, -45);

				Canvas.FillPath(B, Path);
			}
		}

		public static void FillCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box)
		{
			FillCutout(Canvas, B, Box, ShadowOffset, ShadowOffset);
		}

		/// <summary>
		/// Clips to Box, then fills a path holding Box and a copy moved by the offsets. With an
		/// even-odd fill their overlap stays empty and the clip drops what lies outside Box, which
		/// leaves a band along the top and left. SaveState and RestoreState undo the clip and must
		/// stay paired.
		/// </summary>
		public static void FillCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box, int ShadowOffsetX, int ShadowOffsetY)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				Canvas.SaveState();
				HCPath Path = new HCPath();
				Path.AddRectangle(Box);
				Canvas.ClipPath(Path, GraphicsClipTypes.Intersect);
				Path = new HCPath();
				Path.AddRectangle(Box);
				Path.AddRectangle(new HCRectangle(Box.Left + ShadowOffsetX, Box.Top + ShadowOffsetY, Box.Width, Box.Height));
				Canvas.FillPath(B, Path);
				Canvas.RestoreState();
			}
		}

		public static void FillRoundCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box)
		{
			FillRoundCutout(Canvas, B, Box, DefaultCornerFit);
		}

		/// <summary>
		/// Clips to Box and fills two rounded figures, the second moved by ShadowOffset, as in
		/// FillCutout, so what is drawn depends on the path's fill rule. The state is saved before
		/// the clip and restored after the fill.
		/// </summary>
		public static void FillRoundCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				int Diametre = Corner * 2;
				int M = Math.Min(Box.Width, Box.Height);
				if (Diametre > M * CornerFit * 2) {
					Diametre = (int)(M * CornerFit * 2);
				}
				if (Diametre < 1) {
					Diametre = 1;
				}
				Canvas.SaveState();
				Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
				HCPath Path = new HCPath();
				AddArc(Path, Box.Left, Box.Top, Diametre, Diametre, 180, 90);
				AddArc(Path, Box.Right - Diametre, Box.Top, Diametre, Diametre, 270, 90);
				AddArc(Path, Box.Right - Diametre, Box.Bottom - Diametre, Diametre, Diametre, 0, 90);
				AddArc(Path, Box.Left, Box.Bottom - Diametre, Diametre, Diametre, 90, 90);
				Path.CloseFigure();
				AddArc(Path, Box.Left + ShadowOffset, Box.Top + ShadowOffset, Diametre, Diametre, 180, 90);
				AddArc(Path, Box.Right - Diametre + ShadowOffset, Box.Top + ShadowOffset, Diametre, Diametre, 270, 90);
				AddArc(Path, Box.Right - Diametre, Box.Bottom - Diametre, Diametre, Diametre, 0, 90);
				AddArc(Path, Box.Left + ShadowOffset, Box.Bottom - Diametre + ShadowOffset, Diametre, Diametre, 90, 90);
				Path.CloseFigure();
				Canvas.FillPath(B, Path);
				Canvas.RestoreState();
			}
		}

		/// <summary>
		/// Same two-figure cutout as FillCutout, with ellipses. It clips to the ellipse, so only
		/// the band inside it along the side facing away from the offset is painted.
		/// </summary>
		public static void FillEllipseCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box, int ShadowOffsetX, int ShadowOffsetY)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				Canvas.SaveState();
				HCPath Path = new HCPath();
				Path.AddEllipse(Box);
				Canvas.ClipPath(Path, GraphicsClipTypes.Intersect);
				Path = new HCPath();
				Path.AddEllipse(Box);
				Path.AddEllipse(new HCRectangle(Box.Left + ShadowOffsetX, Box.Top + ShadowOffsetY, Box.Width, Box.Height));
				Canvas.FillPath(B, Path);
				Canvas.RestoreState();
			}
		}

		/// <summary>
		/// Same cutout approach with capsule shapes. The clip uses the pill outline, and the second
		/// pill is moved by the offsets.
		/// </summary>
		public static void FillPillCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box, int ShadowOffsetX, int ShadowOffsetY)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				Canvas.SaveState();
				HCPath Path = new HCPath();
				AddArc(Path, Box.Left, Box.Top, Box.Height, Box.Height, 90, 180);
				AddArc(Path, Box.Right - Box.Height, Box.Top, Box.Height, Box.Height, 270, 180);
				Canvas.ClipPath(Path, GraphicsClipTypes.Intersect);
				Path = new HCPath();
				AddArc(Path, Box.Left, Box.Top, Box.Height, Box.Height, 90, 180);
				AddArc(Path, Box.Right - Box.Height, Box.Top, Box.Height, Box.Height, 270, 180);
				Path.CloseFigure();
				AddArc(Path, Box.Left + ShadowOffsetX, Box.Top + ShadowOffsetY, Box.Height, Box.Height, 90, 180);
				AddArc(Path, Box.Right - Box.Height + ShadowOffsetX, Box.Top + ShadowOffsetY, Box.Height, Box.Height, 270, 180);
				Path.CloseFigure();
				Canvas.FillPath(B, Path);
				Canvas.RestoreState();
			}
		}

		#endregion

		#region Box

		public static void DrawRoundRectangle(HCGraphics Canvas, HCPen P, HCRectangle Box)
		{
			DrawRoundRectangle(Canvas, P, Box, DefaultCornerFit);
		}

		/// <summary>
		/// Outlines the rounded box built the same way as FillRoundRectangle and closes the figure
		/// so the stroke joins at the top-left.
		/// </summary>
		public static void DrawRoundRectangle(HCGraphics Canvas, HCPen P, HCRectangle Box, double CornerFit)
		{
			if ((Box.Width > 0) && (Box.Height > 0)) {
				int Diametre = Corner * 2;
				int M = Math.Min(Box.Width, Box.Height);
				if (Diametre > M * CornerFit * 2) {
					Diametre = (int)(M * CornerFit * 2);
				}
				if (Diametre < 1) {
					Diametre = 1;
				}

				HCPath Path = new HCPath();
				AddArc(Path, Box.Left, Box.Top, Diametre, Diametre, 180, 90);
				AddArc(Path, Box.Right - Diametre, Box.Top, Diametre, Diametre, 270, 90);
				AddArc(Path, Box.Right - Diametre, Box.Bottom - Diametre, Diametre, Diametre, 0, 90);
				AddArc(Path, Box.Left, Box.Bottom - Diametre, Diametre, Diametre, 90, 90);
				Path.CloseFigure();

				Canvas.DrawPath(P, Path);
			}
		}

		/// <summary>
		/// Accepts negative sizes by moving the box to its real top-left corner and mirroring the
		/// angles. A negative height reflects them as 360 - a, and a negative width as 180 - a.
		/// Start 180 with sweep 90 and a negative height becomes start 180, end 90, so the sweep is
		/// -90. The two +360 terms in the sweep cancel, so the sweep passed is An - Start.
		/// </summary>
		private static void AddArc(HCPath Path, int Left, int Top, int Width, int Height, double Start, double Sweep)
		{
			double An = Start + Sweep;
			if ((Height < 0)) {
				Top += Height;
				Height = -Height;
				Start = 360 - Start;
				An = 360 - An;
			}
			if ((Width < 0)) {
				Left += Width;
				Width = -Width;
				Start = 180 - Start;
				An = 180 - An;
			}
			Path.AddArc(Left, Top, Width, Height, Start, An + 360 - (Start + 360));
		}

		#endregion

		#endregion

		#endregion

		#region Box Images

		/// <summary>
		/// A true value draws a tick and a false value a cross. When Selected, both use the
		/// highlight text colour; otherwise the tick is green and the cross red. The brush is
		/// created for this call and disposed at the end.
		/// </summary>
		public static void DrawCheck(HCGraphics Canvas, bool Value, HCRectangle Bounds, bool Selected) {
			HCBrush B = null;
			if (Value) {
				if (Selected) {
					B = new HCBrush(ArtColors.HighlightText);
				} else {
					B = new HCBrush(IconColors.Green);
				}
				Canvas.FillPath(B, ArtSymbols.Get(Symbols.RoundTick, Bounds));
			} else {
				if (Selected) {
					B = new HCBrush(ArtColors.HighlightText);
				} else {
					B = new HCBrush(IconColors.Red);
				}
				Canvas.FillPath(B, ArtSymbols.Get(Symbols.RoundClose, Bounds));
			}
			B.Dispose();
		}

		/// <summary>
		/// Uses the caller's brush and leaves its disposal to the caller.
		/// </summary>
		public static void DrawCheck(HCGraphics Canvas, bool Value, HCRectangle Bounds, HCBrush Fill) {
			if (Value) {
				Canvas.FillPath(Fill, ArtSymbols.Get(Symbols.RoundTick, Bounds));
			} else {
				Canvas.FillPath(Fill, ArtSymbols.Get(Symbols.RoundClose, Bounds));
			}
		}

		/// <summary>
		/// Angle 0 gives a triangle with its apex at the bottom centre, 180 one with its apex at
		/// the top centre, and 270 one with its apex at the right middle. Any other Angle leaves
		/// the point array entries unset.
		/// </summary>
		public static void FillTriangle(HCGraphics Canvas, HCBrush B, int Angle, int Left, int Top, int Width, int Height)
		{
			HCPoint[] P = new HCPoint[3];
			switch (Angle) {
				case 0:
					P[0] = new HCPoint(Left, Top);
					P[1] = new HCPoint(Left + Width, Top);
					P[2] = new HCPoint(Left + Width / 2, Top + Height);
					break;
				case 180:
					P[0] = new HCPoint(Left, Top + Height);
					P[1] = new HCPoint(Left + Width, Top + Height);
					P[2] = new HCPoint((int)(Left + Width / 2), Top);
					break;
				case 270:
					P[0] = new HCPoint(Left, Top);
					P[1] = new HCPoint(Left + Width, Top + Height / 2);
					P[2] = new HCPoint(Left, Top + Height);
					break;
			}
			Canvas.FillPolygon(B, P);
		}

		/// <summary>
		/// Draws the whole image stretched into Box, passing 0.3f as the last DrawImage argument,
		/// which is the slot the Scale overload fills.
		/// </summary>
		public static void DrawImageDisabled(HCGraphics Canvas, HCImage Bit, HCRectangle Box)
		{
			Canvas.DrawImage(Bit, Box, 0, 0, Bit.Width, Bit.Height, 0.3f);
		}

		public static void DrawImageDisabled(HCGraphics Canvas, HCImage Bit, HCRectangle Box, float Scale)
		{
			Canvas.DrawImage(Bit, Box, 0, 0, Bit.Width, Bit.Height, Scale);
		}

		#endregion

		#region Buttons

		/// <summary>
		/// Works on a rectangle 1 px smaller in width and height, so the outline falls inside Box.
		/// Most visible states fill and then outline. Pressed only fills, and Disabled only
		/// outlines with an adjusted pen. Empty bounds skip drawing, and the face brush and edge
		/// pen are disposed here.
		/// </summary>
		public static void DrawButton(HCGraphics Canvas, HCRectangle Box, PushButtonState State)
		{
			HCRectangle Bounds = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
			HCBrush BackB = ArtColors.GetButtonFace(Bounds, State);
			HCPen BackP = ArtColors.GetButtonEdge(Bounds, State);
			switch (State) {
				case PushButtonState.Normal:
					if (Bounds.Width > 0 && Bounds.Height > 0) {
						Canvas.FillRectangle(BackB, Bounds);
						Canvas.DrawRectangle(BackP, Bounds);
					}
					break;
				case PushButtonState.Focus:
					if (Bounds.Width > 0 && Bounds.Height > 0) {
						Canvas.FillRectangle(BackB, Bounds);
						Canvas.DrawRectangle(BackP, Bounds);
					}
					break;
				case PushButtonState.ControlFocus:
					if (Bounds.Width > 0 && Bounds.Height > 0) {
						Canvas.FillRectangle(BackB, Bounds);
						Canvas.DrawRectangle(BackP, Bounds);
					}
					break;
				case PushButtonState.Over:
					if (Bounds.Width > 0 && Bounds.Height > 0) {
						Canvas.FillRectangle(BackB, Bounds);
						Canvas.DrawRectangle(BackP, Bounds);
					}
					break;
				case PushButtonState.ControlOver:
					if (Bounds.Width > 0 && Bounds.Height > 0) {
						Canvas.FillRectangle(BackB, Bounds);
						Canvas.DrawRectangle(BackP, Bounds);
					}
					break;
				case PushButtonState.Pressed:
					if (Bounds.Width > 0 && Bounds.Height > 0) {
						Canvas.FillRectangle(BackB, Bounds);
					}
					break;
				case PushButtonState.Disabled:
					if (Bounds.Width > 0 && Bounds.Height > 0) {
						Canvas.DrawRectangle(ArtColors.CurrentGUI.GetAdjustPen(100), Bounds);
					}
					break;
			}
			if (BackB != null) {
				BackB.Dispose();
			}
			if (BackP != null) {
				BackP.Dispose();
			}
		}

		/// <summary>
		/// Uses the same 1 px inset and state handling as DrawButton, with ellipses and no size
		/// guard. A translucent white inner ellipse is drawn on top in every state.
		/// </summary>
		public static void DrawCircleButton(HCGraphics Canvas, HCRectangle Box, PushButtonState State)
		{
			HCRectangle Bounds = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
			HCBrush BackB = ArtColors.GetButtonFace(Bounds, State);
			HCPen BackP = ArtColors.GetButtonEdge(Bounds, State);
			switch (State) {
				case PushButtonState.Normal:
					Canvas.FillEllipse(BackB, Bounds);
					Canvas.DrawEllipse(BackP, Bounds);
					break;
				case PushButtonState.Focus:
					Canvas.FillEllipse(BackB, Bounds);
					Canvas.DrawEllipse(BackP, Bounds);
					break;
				case PushButtonState.Over:
				case PushButtonState.ControlOver:
					Canvas.FillEllipse(BackB, Bounds);
					Canvas.DrawEllipse(BackP, Bounds);
					break;
				case PushButtonState.Pressed:
					Canvas.FillEllipse(BackB, Bounds);
					break;
				case PushButtonState.Disabled:
					Canvas.DrawEllipse(ArtColors.CurrentGUI.GetAdjustPen(100), Bounds);
					break;
			}
			// The highlight is inset by a quarter of the width on every side, so a 40x40 button
			// gets a 20x20 highlight at offset 10. The height inset uses the same width-based
			// amount.
			int d = (int)(Bounds.Width * 0.25);
			HCBrush b = new HCBrush(new HCColor(50, 255, 255, 255));
			Canvas.FillEllipse(b, Bounds.Left + d, Bounds.Top+d, Bounds.Width - d - d, Bounds.Height - d - d);
			b.Dispose();
			if (BackB != null) {
				BackB.Dispose();
			}
			if (BackP != null) {
				BackP.Dispose();
			}
		}

		/// <summary>
		/// Fills the full box for the listed states and outlines it with the shadow pen when
		/// Disabled. State values without a case draw nothing.
		/// </summary>
		public static void DrawRecButton(HCGraphics Canvas, HCRectangle Box, PushButtonState State)
		{
			HCRectangle Bounds = new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height);
			HCBrush BackB = ArtColors.GetButtonFaceBrush(Bounds, State);
			switch (State) {
				case PushButtonState.Normal:
					Canvas.FillFlatRectangle(BackB, Bounds);
					break;
				case PushButtonState.Focus:
					Canvas.FillFlatRectangle(BackB, Bounds);
					break;
				case PushButtonState.Over:
					Canvas.FillFlatRectangle(BackB, Bounds);
					break;
				case PushButtonState.Pressed:
					Canvas.FillFlatRectangle(BackB, Bounds);
					break;
				case PushButtonState.Disabled:
					Canvas.DrawRectangle(ArtColors.ShadowPen, Bounds);
					break;
			}
		}

		/// <summary>
		/// Follows the same steps as DrawRecButton.
		/// </summary>
		public static void DrawFlatButton(HCGraphics Canvas, HCRectangle Box, PushButtonState State)
		{
			HCRectangle Bounds = new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height);
			HCBrush BackB = ArtColors.GetButtonFaceBrush(Bounds, State);
			switch (State) {
				case PushButtonState.Normal:
					Canvas.FillFlatRectangle(BackB, Bounds);
					break;
				case PushButtonState.Focus:
					Canvas.FillFlatRectangle(BackB, Bounds);
					break;
				case PushButtonState.Over:
					Canvas.FillFlatRectangle(BackB, Bounds);
					break;
				case PushButtonState.Pressed:
					Canvas.FillFlatRectangle(BackB, Bounds);
					break;
				case PushButtonState.Disabled:
					Canvas.DrawRectangle(ArtColors.ShadowPen, Bounds);
					break;
			}
		}

		#endregion

		#region Render Text

		/// <summary>
		/// The gap between words as a fraction of font size: a 20 px font gets 5.8 px.
		/// </summary>
		private static double SpaceSize = 0.29f;
		/// <summary>
		/// Line advance factor. Each new line moves down by the measured text height * 1.04 * the
		/// font's LineHeight.
		/// </summary>
		private static double HeightSize = 1.04f;
		public static HCSFormat NoFormat = new HCSFormat(RenderSFormatTypes.Near, false);
		public static HCSFormat SFormat = new HCSFormat(RenderSFormatTypes.Near, true);
		public static HCSFormat SCFormat = new HCSFormat(RenderSFormatTypes.Center, true);
		public static HCSFormat SRFormat = new HCSFormat(RenderSFormatTypes.Far, true);
		/// <summary>
		/// Lower bound for the 0.9 shrink loops. The loop stops once the size is no longer above 8,
		/// so the final size can be just below it.
		/// </summary>
		private const int MinFontSize = 8;

		/// <summary>
		/// Follows RenderText's layout without drawing. Trimming first drops leading and trailing
		/// breaks. A word starts a new line when it would pass Width, unless it already starts a
		/// line, so a word wider than Width can make the result wider than Width. Width 100 with
		/// words 60 and 50 and a 4 px gap wraps the second word and returns a width of 60.
		/// </summary>
		public static HCSizeD MeasureRenderText(HCGraphics Canvas, string Text, HCFont F, double Width)
		{
			
			if (string.IsNullOrEmpty(Text)) {
				return new HCSizeD(0, 0);
			}
			Text = Text.Trim();
			List<string> Words = SplitWords(Text);

			HCSizeD WordSize;

			double l = 0;
			double t = 0;
			double mw = 0;
			double mh = 0;
			double sw = F.Size * SpaceSize;

			for (int i = 0; i < Words.Count; i++) {
				// A break moves down by the height of "A" but does not update mh, so only lines
				// that hold words count toward the height.
				if (Words[i] == "\n") {
					l = 0;

					WordSize = Canvas.MeasureString("A", F, (int)Width, NoFormat);
					t += (WordSize.Height * HeightSize * F.LineHeight);
				} else {
					Words[i] = Words[i].Trim();
					WordSize = Canvas.MeasureString(Words[i], F, (int)Width, NoFormat);

					if ((l + WordSize.Width > Width) && (l != 0)) {
						l = 0;
						t += (WordSize.Height * HeightSize * F.LineHeight);
					}

					if (l + WordSize.Width > mw) {
						mw = l + WordSize.Width;
					}
					if (t + WordSize.Height > mh) {
						mh = t + WordSize.Height;
					}
					l += WordSize.Width + sw;
				}
			}
			return new HCSizeD(mw, mh);
		}

		/// <summary>
		/// Trims the text, splits it into words and places them left to right, flushing a line
		/// through RenderTextLine at each "\n", at each wrap, and at the end. With Wrap off, only
		/// explicit breaks start new lines. The line width passed on is l - sw - Left, which
		/// removes the trailing gap, so a blank line passes -sw and draws nothing.
		/// </summary>
		public static void RenderText(HCGraphics Canvas, string Text, HCFont F, HCBrush B, double Left, double Top, double Width, HAligns Align, bool Wrap, bool RightToLeft) {
			if (string.IsNullOrEmpty(Text)) {
				return;
			}
			Text = Text.Trim();
			List<string> Words = SplitWords(Text);

			HCSizeD WordSize;

			double l = Left;
			double t = Top;
			List<string> Line = new List<string>();
			List<HCSizeD> WordSizes = new List<HCSizeD>();

			double sw = F.Size * SpaceSize;

			for (int i = 0; i < Words.Count; i++) {
				if (Words[i] == "\n") {
					RenderTextLine(Canvas, Line, WordSizes, F, B, Left, t, Width, l - sw - Left, Align, RightToLeft);
					l = Left;

					WordSize = Canvas.MeasureString("A", F, (int)Width, NoFormat);
					t += (WordSize.Height * HeightSize * F.LineHeight);
				} else {
					Words[i] = Words[i].Trim();

					// In right-to-left mode a trailing character that is neither a letter, a digit
					// nor '+' moves to the front, so "hello!" becomes "!hello" before the line's
					// word order is reversed.
					if (RightToLeft && Words[i].Length > 0) {
						char last = Words[i][Words[i].Length -1];
						if (!char.IsLetterOrDigit(last) && last != '+') {
							Words[i] = last + Words[i].Substring(0, Words[i].Length - 1);
						}
						
					}
					
					WordSize = Canvas.MeasureString(Words[i], F, (int)Width, NoFormat);

					if (Wrap && (l + WordSize.Width > Left + Width) && (l != Left)) {
						RenderTextLine(Canvas, Line, WordSizes, F, B, Left, t, Width, l - sw - Left, Align, RightToLeft);
						l = Left;
						// The wrap advance uses the height of the word that caused the wrap, while
						// a "\n" uses the height of "A".
						t += (WordSize.Height * HeightSize * F.LineHeight);
					}
					Line.Add(Words[i]);
					WordSizes.Add(WordSize);
					l += WordSize.Width + sw;
				}
			}
			if (Line.Count > 0) {
				RenderTextLine(Canvas, Line, WordSizes, F, B, Left, t, Width, l - sw - Left, Align, RightToLeft);
			}
		}

		/// <summary>
		/// Reverses the word and size lists for right-to-left text, then picks the start: Center
		/// starts at Left + (Width - LineWidth) / 2, so Width 200 and LineWidth 120 start 40 in,
		/// and Right starts 80 in. It clears both lists at the end, and the callers rely on that to
		/// reuse them for the next line.
		/// </summary>
		private static void RenderTextLine(HCGraphics Canvas, List<string> Line, List<HCSizeD> LineSize, HCFont F, HCBrush B, double Left, double Top, double Width, double LineWidth, HAligns Align, bool RightToLeft) {
			if (RightToLeft) {
				Line.Reverse();
				LineSize.Reverse();
			}

			double sw = F.Size * SpaceSize;
			double l = Left;
			if (Align == HAligns.Center) {
				l = Left + (Width - LineWidth) / 2;
			} else if (Align == HAligns.Right) {
				l = Left + Width - LineWidth;
			}
			for (int i = 0; i < Line.Count; i++) {
				Canvas.DrawString(Line[i], F, B, l, Top, NoFormat);
				l += LineSize[i].Width + sw;
			}

			Line.Clear();
			LineSize.Clear();
		}

		/// <summary>
		/// Uses the same word layout as RenderText, always wrapping and with no right-to-left
		/// handling, but adds each word to the clip instead of drawing it. Text must not be null,
		/// since Trim is called on it directly.
		/// </summary>
		public static void ClipRenderTextPath(HCGraphics Canvas, string Text, HCFont F, double Left, double Top, double Width, HAligns Align, GraphicsClipTypes Clip)
		{
			Text = Text.Trim();
			List<string> Words = SplitWords(Text);

			HCSizeD WordSize;
			double l = Left;
			double t = Top;
			List<string> Line = new List<string>();
			List<HCSizeD> WordSizes = new List<HCSizeD>();
			double sw = F.Size * SpaceSize;

			for (int i = 0; i < Words.Count; i++) {
				if (Words[i] == "\n") {
					ClipRenderTextLinePath(Canvas, Line, WordSizes, F, Left, t, Width, l - sw - Left, Align, Clip);
					l = Left;
					WordSize = Canvas.MeasureString("A", F, (int)Width, NoFormat);
					t += (WordSize.Height * HeightSize * F.LineHeight);
				} else {
					Words[i] = Words[i].Trim();
					WordSize = Canvas.MeasureString(Words[i], F, (int)Width, NoFormat);
					if ((l + WordSize.Width > Left + Width) && (l != Left)) {
						ClipRenderTextLinePath(Canvas, Line, WordSizes, F, Left, t, Width, l - sw - Left, Align, Clip);
						l = Left;
						t += (WordSize.Height * HeightSize * F.LineHeight);
					}
					Line.Add(Words[i]);
					WordSizes.Add(WordSize);
					l += WordSize.Width + sw;
				}
			}
			if (Line.Count > 0) {
				ClipRenderTextLinePath(Canvas, Line, WordSizes, F, Left, t, Width, l - sw - Left, Align, Clip);
			}
		}

		/// <summary>
		/// Aligns like RenderTextLine and clips each word at float coordinates with the given mode,
		/// then clears both lists for the caller's next line.
		/// </summary>
		private static void ClipRenderTextLinePath(HCGraphics Canvas, List<string> Line, List<HCSizeD> LineSize, HCFont F, double Left, double Top, double Width, double LineWidth, HAligns Align, GraphicsClipTypes Clip)
		{
			double sw = F.Size * SpaceSize;
			double l = Left;
			if (Align == HAligns.Center) {
				l = Left + (Width - LineWidth) / 2;
			} else if (Align == HAligns.Right) {
				l = Left + Width - LineWidth;
			}
			for (int i = 0; i < Line.Count; i++) {
				Canvas.ClipString(Line[i], F, (float)l, (float)Top, Clip);
				l += LineSize[i].Width + sw;
			}
			Line.Clear();
			LineSize.Clear();
		}

		/// <summary>
		/// Uses the same layout as ClipRenderTextPath, always wrapping, but draws through
		/// RenderTextLinePath. Text must not be null.
		/// </summary>
		public static void RenderTextPath(HCGraphics Canvas, string Text, HCFont F, HCBrush B, double Left, double Top, double Width, HAligns Align)
		{
			Text = Text.Trim();
			List<string> Words = SplitWords(Text);

			HCSizeD WordSize;
			double l = Left;
			double t = Top;
			List<string> Line = new List<string>();
			List<HCSizeD> WordSizes = new List<HCSizeD>();
			double sw = F.Size * SpaceSize;

			for (int i = 0; i < Words.Count; i++) {
				if (Words[i] == "\n") {
					RenderTextLinePath(Canvas, Line, WordSizes, F, B, Left, t, Width, l - sw - Left, Align);
					l = Left;
					WordSize = Canvas.MeasureString("A", F, (int)Width, NoFormat);
					t += (WordSize.Height * HeightSize * F.LineHeight);
				} else {
					Words[i] = Words[i].Trim();
					WordSize = Canvas.MeasureString(Words[i], F, (int)Width, NoFormat);
					if ((l + WordSize.Width > Left + Width) && (l != Left)) {
						RenderTextLinePath(Canvas, Line, WordSizes, F, B, Left, t, Width, l - sw - Left, Align);
						l = Left;
						t += (WordSize.Height * HeightSize * F.LineHeight);
					}
					Line.Add(Words[i]);
					WordSizes.Add(WordSize);
					l += WordSize.Width + sw;
				}
			}
			if (Line.Count > 0) {
				RenderTextLinePath(Canvas, Line, WordSizes, F, B, Left, t, Width, l - sw - Left, Align);
			}
		}

		/// <summary>
		/// Aligns like RenderTextLine but draws each word with SFormat instead of NoFormat, then
		/// clears both lists.
		/// </summary>
		private static void RenderTextLinePath(HCGraphics Canvas, List<string> Line, List<HCSizeD> LineSize, HCFont F, HCBrush B, double Left, double Top, double Width, double LineWidth, HAligns Align)
		{
			double sw = F.Size * SpaceSize;
			double l = Left;
			if (Align == HAligns.Center) {
				l = Left + (Width - LineWidth) / 2;
			} else if (Align == HAligns.Right) {
				l = Left + Width - LineWidth;
			}
			for (int i = 0; i < Line.Count; i++) {
				Canvas.DrawString(Line[i], F, B, l, Top, SFormat);
				l += LineSize[i].Width + sw;
			}
			Line.Clear();
			LineSize.Clear();
		}

		/// <summary>
		/// Splits on spaces and tabs, dropping empty runs. Every '\r' or '\n' becomes its own "\n"
		/// entry, so blank lines are kept. A '\n' directly after a '\r' is skipped, so
		/// "\r\n" counts as one break.
		/// </summary>
		private static List<string> SplitWords(string Text)
		{
			List<string> r = new List<string>();
			if (!string.IsNullOrEmpty(Text)) {
				char c;
				HCStringBuilder sb = new HCStringBuilder();
				for (int i = 0; i < Text.Length; i++) {
					c = Text[i];
					switch (c) {
						case ' ':
						case '\t':
							if (sb.Length > 0) {
								r.Add(sb.ToString());
							}
							// Resetting the length empties the builder, so the next word starts
							// fresh without a new allocation.
							sb.Length = 0;
							break;
						case '\r':
						case '\n':
							if (sb.Length > 0) {
								r.Add(sb.ToString());
							}
							r.Add("\n");
							sb.Length = 0;
							if (i < Text.Length - 1) {
								if (c == '\r' && Text[i + 1] == '\n') {
									i++;
								}
							}
							break;
						default:
							sb.Append(c);
							break;
					}
				}
				// Adds the last word, since text that does not end in whitespace never reaches a
				// separator case.
				if (sb.Length > 0) {
					r.Add(sb.ToString());
				}
			}
			return r;
		}

		#endregion

		#region Gradients

		/// <summary>
		/// CX and CY are percent offsets from the box centre, so 0 is the centre and -50 or 50 are
		/// the edges. For a 200 px wide box, CX 25 puts the centre at Left + Round(200 * 0.75) =
		/// Left + 150.
		/// </summary>
		public static HCBrush CreateRadialGradient(HCRectangle Box, HCColor ColA, HCColor ColB, double CX, double CY) {
			return new HCBrush(Box, new HCPoint(Box.Left + Tools.RoundDouble(Box.Width * ((CX + 50) / 100)), Box.Top + Tools.RoundDouble(Box.Height * ((CY + 50) / 100))), ColA, ColB);
		}

		#endregion

		#region Additions

		public static void DrawAddition(HCGraphics Canvas, Additions Addition, HCRectangle ABox) {
			DrawAddition(Canvas, Addition, ABox.ToRectangleD());
		}

		/// <summary>
		/// New fills the whole box with a red circle and a white star. ContainsNew shrinks to a
		/// centred square 70% of the width before drawing the same thing, so a 20 px box gives 14
		/// px at offset 3. Pro fills a full green circle and puts a plus in that smaller square.
		/// Other values draw nothing.
		/// </summary>
		public static void DrawAddition(HCGraphics Canvas, Additions Addition, HCRectangleD ABox) {
			switch (Addition) {
				case Additions.New:
					Canvas.FillEllipseD(IconColors.RedBrush, ABox);
					Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Star, ABox));
					break;
				case Additions.ContainsNew:
					int w = (int)(ABox.Width * 0.7);
					ABox = new HCRectangleD(ABox.Left + (ABox.Width - w) / 2.0, ABox.Top + (ABox.Height - w) / 2.0, w, w);
					Canvas.FillEllipseD(IconColors.RedBrush, ABox);
					Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Star, ABox));
					break;
				case Additions.Pro:
					Canvas.FillEllipseD(IconColors.GreenBrush, ABox);
					int w2 = (int)(ABox.Width * 0.7);
					ABox = new HCRectangleD(ABox.Left + (ABox.Width - w2) / 2.0, ABox.Top + (ABox.Height - w2) / 2.0, w2, w2);
					Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Plus, ABox));
					break;
			}
		}

		#endregion

		#region Misc

		/// <summary>
		/// Splits the width into six colour stripes. Each stripe's width is the difference of
		/// truncated running edges, so the stripes add up to the full width. At 100 px they are 16,
		/// 17, 17, 16, 17 and 17.
		/// </summary>
		public static void DrawBlankVideo(HCGraphics Canvas, HCRectangle Box) {
			HCBrush[] C = new HCBrush[] { IconColors.RedBrush, IconColors.OrangeBrush, IconColors.YellowBrush, IconColors.GreenBrush, IconColors.BlueBrush, IconColors.PurpleBrush};
			double d = (double)Box.Width / C.Length;
			for (int c = 0; c < C.Length; c++) {
				Canvas.FillFlatRectangle(C[c], new HCRectangle((int)(Box.Left + d * c), Box.Top, (int)(d * (c + 1)) - (int)(d * c), Box.Height));
			}
		}

		/// <summary>
		/// Places BackI by the scale mode and draws nothing when BackI is null. In edit mode the
		/// fixed-size modes scale the image by the zoom ratio EditZoomBounds.Width /
		/// EditNonZoomWidth. Outside edit mode they draw it at its own size in Bounds. Fit modes
		/// use the smaller box-to-image ratio and Fill modes the larger, and anchors place the
		/// image at offset 0, half the spare space, or all of it. Mode values without a case draw
		/// nothing.
		/// </summary>
		public static void DrawBackImageScale(HCGraphics Canvas, HCImage BackI, HCRectangle EditZoomBounds, int EditNonZoomWidth, int EditNonZoomHeight, HCRectangle Bounds, BackImageScale BackgroundImageScale, bool Edit) {
			if (BackI != null) {
				double r;
				HCBrush FB = null;
				if (Edit) {
					switch (BackgroundImageScale) {
						case BackImageScale.None:
							// The zoom ratio: a 600 px zoomed area for a 400 px document gives
							// 1.5, so a 100x50 image is drawn at 150x75.
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Center:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Fill:
							// Fill covers the whole area and may spill past it. A 400x300 box and
							// an 800x400 image give r = max(0.5, 0.75) = 0.75, so the image is
							// 600x300 at x offset -100.
							r = Math.Max((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Fit:
							// Fit shows the whole image. The same 400x300 box and 800x400 image
							// give r = 0.5, so it is 400x200, centred 50 px down.
							r = Math.Min((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Stretch:
							Canvas.DrawImage(BackI, EditZoomBounds);
							break;
						case BackImageScale.Tile:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							// The tile brush is scaled by the zoom ratio so tiles match the zoomed
							// image size. It is disposed after each fill.
							FB = new HCBrush(BackI);
							FB.Scale = new HCSizeD(r, r);
							Canvas.FillRectangle(FB, EditZoomBounds);
							FB.Dispose();
							break;
						case BackImageScale.TileHorizontal:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							FB = new HCBrush(BackI);
							FB.Scale = new HCSizeD(r, r);
							// Horizontal tiling fills only one scaled image height down from the
							// top, across the full width.
							Canvas.FillRectangle(FB, new HCRectangle(EditZoomBounds.Left, EditZoomBounds.Top, EditZoomBounds.Width, (int)Math.Round(BackI.Height * r)));
							FB.Dispose();
							break;
						case BackImageScale.TileVertical:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							FB = new HCBrush(BackI);
							FB.Scale = new HCSizeD(r, r);
							Canvas.FillRectangle(FB, new HCRectangle(EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(BackI.Width * r), EditZoomBounds.Height));
							FB.Dispose();
							break;
						case BackImageScale.TopLeft:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Top:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width) / 2, EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.TopRight:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width), EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Right:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.BottomRight:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Bottom:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.BottomLeft:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Left:
							r = (double)EditZoomBounds.Width / (double)EditNonZoomWidth;
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitTopLeft:
							r = Math.Min((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitTop:
							r = Math.Min((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width) / 2, EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitTopRight:
							r = Math.Min((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width), EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitRight:
							r = Math.Min((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitBottomRight:
							r = Math.Min((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitBottom:
							r = Math.Min((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitBottomLeft:
							r = Math.Min((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitLeft:
							r = Math.Min((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillTopLeft:
							r = Math.Max((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillTop:
							r = Math.Max((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width) / 2, EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillTopRight:
							r = Math.Max((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width), EditZoomBounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillRight:
							r = Math.Max((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillBottomRight:
							r = Math.Max((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillBottom:
							r = Math.Max((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - r * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillBottomLeft:
							r = Math.Max((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillLeft:
							r = Math.Max((double)EditZoomBounds.Width / (double)BackI.Width, (double)EditZoomBounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
					}
				} else {
					switch (BackgroundImageScale) {
						case BackImageScale.None:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Center:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width) / 2, Bounds.Top + (Bounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Fill:
							r = Math.Max((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width) / 2, Bounds.Top + (Bounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Fit:
							r = Math.Min((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width) / 2, Bounds.Top + (Bounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Stretch:
							Canvas.DrawImage(BackI, Bounds);
							break;
						case BackImageScale.Tile:
							// Outside edit mode the tiles are drawn at the image's own size, with
							// no scale set on the brush.
							FB = new HCBrush(BackI);
							Canvas.FillRectangle(FB, Bounds);
							FB.Dispose();
							break;
						case BackImageScale.TileHorizontal:
							FB = new HCBrush(BackI);
							Canvas.FillRectangle(FB, new HCRectangle(Bounds.Left, Bounds.Top, Bounds.Width, BackI.Height));
							FB.Dispose();
							break;
						case BackImageScale.TileVertical:
							FB = new HCBrush(BackI);
							Canvas.FillRectangle(FB, new HCRectangle(Bounds.Left, Bounds.Top, BackI.Width, Bounds.Height));
							FB.Dispose();
							break;
						case BackImageScale.TopLeft:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Top:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width) / 2, Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.TopRight:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width), Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Right:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width), Bounds.Top + (Bounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.BottomRight:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width), Bounds.Top + (Bounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Bottom:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width) / 2, Bounds.Top + (Bounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.BottomLeft:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.Left:
							r = 1;
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitTopLeft:
							r = Math.Min((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitTop:
							r = Math.Min((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width) / 2, Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitTopRight:
							r = Math.Min((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width), Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitRight:
							r = Math.Min((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width), Bounds.Top + (Bounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitBottomRight:
							r = Math.Min((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width), Bounds.Top + (Bounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitBottom:
							r = Math.Min((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width) / 2, Bounds.Top + (Bounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitBottomLeft:
							r = Math.Min((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FitLeft:
							r = Math.Min((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillTopLeft:
							r = Math.Max((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillTop:
							r = Math.Max((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width) / 2, Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillTopRight:
							r = Math.Max((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width), Bounds.Top, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillRight:
							r = Math.Max((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width), Bounds.Top + (Bounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillBottomRight:
							r = Math.Max((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width), Bounds.Top + (Bounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillBottom:
							r = Math.Max((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - r * BackI.Width) / 2, Bounds.Top + (Bounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillBottomLeft:
							r = Math.Max((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - r * BackI.Height), (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
						case BackImageScale.FillLeft:
							r = Math.Max((double)Bounds.Width / (double)BackI.Width, (double)Bounds.Height / (double)BackI.Height);
							Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - r * BackI.Height) / 2, (int)Math.Round(r * BackI.Width), (int)Math.Round(r * BackI.Height));
							break;
					}
				}
			}
		}

		/// <summary>
		/// The play symbol size d is 64 capped at half the box's width and height, and the circle
		/// size d2 is 96 capped at 65% of both. Each is at least 4. A 120x80 box gives d = 40 and
		/// d2 = 52.
		/// </summary>
		public static HCRectangle DrawVideoPlay(HCGraphics Canvas, HCRectangle Box, bool HasPoster) {
			int d = 64;
			int d2 = 96;
			if (d > Box.Width / 2) {
				d = Box.Width / 2;
			}
			if (d > Box.Height / 2) {
				d = Box.Height / 2;
			}
			if (d < 4) {
				d = 4;
			}
			if (d2 > Box.Width * 0.65) {
				d2 = (int)(Box.Width * 0.65);
			}
			if (d2 > Box.Height * 0.65) {
				d2 = (int)(Box.Height * 0.65);
			}
			if (d2 < 4) {
				d2 = 4;
			}
			// With a poster, a shadow disc, a white play symbol and a 2 px white ring are drawn
			// centred, and the disc's rectangle is returned. The pen is created here and disposed.
			if (HasPoster) {
				Canvas.FillEllipse(ArtColors.ShadowBrush, new HCRectangle(Box.Left + (Box.Width - d2) / 2, Box.Top + (Box.Height - d2) / 2, d2, d2));
				Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, new HCRectangle(Box.Left + (Box.Width - d) / 2, Box.Top + (Box.Height - d) / 2, d, d)));
				HCPen p = new HCPen(HCColors.White, 2);
				Canvas.DrawEllipse(p, new HCRectangle(Box.Left + (Box.Width - d2) / 2, Box.Top + (Box.Height - d2) / 2, d2, d2));
				p.Dispose();
				return new HCRectangle(Box.Left + (Box.Width - d2) / 2, Box.Top + (Box.Height - d2) / 2, d2, d2);
			} else {
				// Without a poster, the "Video" image and the play symbol sit side by side, each
				// d/2 square, in a d by d/2 strip whose top is moved d/4 below centre. For a
				// 120x80 box the strip is 40x20 at (Left + 40, Top + 30), and that strip is
				// returned.
				Canvas.DrawImage(ImageManager.Get("Video"), Box.Left + (Box.Width - d) / 2, Box.Top + (Box.Height - d) / 2 + (d / 4), d / 2, d / 2);
				Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, new HCRectangle(Box.Left + (Box.Width - d) / 2 + (d / 2), Box.Top + (Box.Height - d) / 2 + (d / 4), d / 2, d / 2)));
				return new HCRectangle(Box.Left + (Box.Width - d) / 2, Box.Top + (Box.Height - d) / 2 + (d / 4), d, d / 2);
			}
		}

		#endregion
	}

}
