using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Help
{
	/// <summary>
	/// Draws the small mock-ups of the program's windows, panels and menus that help pages show.
	/// Heights are in units at scale 1; every Render call draws at Top and moves Top down by the
	/// height it used.
	/// </summary>
	internal static class HelpRender
	{
		public const int TitlebarHeight = 30;
		public const int MenuBarHeight = 24;
		public const int ToolBarHeight = 44;
		public const int TabHeight = 28;
		public const int PanelbarHeight = 26;
		public const int DialogButtonsHeight = 40;
		public const int CodeEventHeight = 24;
		public const int PropertyObjectHeight = 30;
		public const int TimelineLayerHeight = 22;
		public const int TimelineSpriteHeight = 20;
		private const int RowHeight = 26;
		private const int MenuItemHeight = 22;
		private const int MenuWidth = 180;
		private const int Border = 4;
		private const int NameWidth = 140;
		private const int FrameWidth = 10;

		private static int S(float Scale, double Value)
		{
			return (int)(Value * Scale);
		}

		private static void DrawIconText(HCGraphics Canvas, string Icon, string Text, HCBrush Brush, HCRectangle Box, float Scale)
		{
			int x = Box.Left + S(Scale, 4);
			if (!string.IsNullOrEmpty(Icon))
			{
				HCImage I = ImageManager.Get(Icon);
				int s = Math.Min(Box.Height - S(Scale, 6), S(Scale, 20));
				if (I != null && s > 0) Canvas.DrawImage(I, new HCRectangle(x, Box.Top + (Box.Height - s) / 2, s, s));
				x += s + S(Scale, 6);
			}
			if (!string.IsNullOrEmpty(Text)) Art.DrawTextInCenterLeft(Canvas, Lang.Parse(Text), Art.TextHeight * Scale, Brush, new HCRectangle(x, Box.Top, Math.Max(0, Box.Right - x), Box.Height));
		}

		private static HCRectangle Bar(HCGraphics Canvas, HCBrush Brush, int Left, ref int Top, int Width, int Height)
		{
			HCRectangle R = new HCRectangle(Left, Top, Width, Height);
			Canvas.FillRectangle(Brush, R);
			Top += Height;
			return R;
		}

		public static void RenderTitlebar(HCGraphics Canvas, string Icon, string Text, bool Dialog, int Left, ref int Top, int Width, float Scale)
		{
			HCRectangle R = Bar(Canvas, ArtColors.ControlDarkBrush, Left, ref Top, Width, S(Scale, TitlebarHeight));
			DrawIconText(Canvas, Icon, Text, ArtColors.TextBrush, R, Scale);
			// A window has three buttons on the right; a dialog only its close button.
			int b = S(Scale, 14);
			for (int i = 0; i < (Dialog ? 1 : 3); i++)
				Canvas.FillEllipse(ArtColors.ButtonFaceBrush, R.Right - (i + 1) * (b + S(Scale, 6)), R.Top + (R.Height - b) / 2, b, b);
		}

		public static void RenderMenuBar(HCGraphics Canvas, List<HelpMenuButton> Items, int Left, ref int Top, int Width, float Scale)
		{
			HCRectangle R = Bar(Canvas, ArtColors.ControlLightBrush, Left, ref Top, Width, S(Scale, MenuBarHeight));
			int x = R.Left;
			for (int i = 0; i < Items.Count; i++)
			{
				DrawIconText(Canvas, null, Items[i].Text, ArtColors.TextBrush, new HCRectangle(x, R.Top, S(Scale, 70), R.Height), Scale);
				x += S(Scale, 70);
			}
		}

		public static void RenderToolBar(HCGraphics Canvas, List<HelpToolButton> Items, int Left, ref int Top, int Width, float Scale)
		{
			HCRectangle R = Bar(Canvas, ArtColors.ControlBrush, Left, ref Top, Width, S(Scale, ToolBarHeight));
			int s = R.Height - S(Scale, 4);
			for (int i = 0; i < Items.Count; i++)
			{
				HCRectangle B = new HCRectangle(R.Left + S(Scale, 2) + i * (s + S(Scale, 2)), R.Top + S(Scale, 2), s, s);
				if (Items[i].Selected) Art.DrawButton(Canvas, B, PushButtonState.Pressed);
				HCImage I = ImageManager.Get(Items[i].Icon);
				if (I != null) Art.DrawImageInCentre(Canvas, I, B, S(Scale, 8));
			}
		}

		public static void RenderTab(HCGraphics Canvas, string Icon, string Text, bool Dialog, int Left, ref int Top, int Width, float Scale)
		{
			RenderTab(Canvas, Icon, Text, null, null, Dialog, Left, ref Top, Width, Scale);
		}

		/// <summary>
		/// A tab strip whose selected tab comes first; a second tab, if given, follows it.
		/// </summary>
		public static void RenderTab(HCGraphics Canvas, string Icon, string Text, string Icon2, string Text2, bool Dialog, int Left, ref int Top, int Width, float Scale)
		{
			HCRectangle R = Bar(Canvas, Dialog ? ArtColors.ControlLightBrush : ArtColors.ControlBrush, Left, ref Top, Width, S(Scale, TabHeight));
			int w = Math.Min(S(Scale, 160), R.Width / 2);
			HCRectangle T = new HCRectangle(R.Left + S(Scale, 2), R.Top + S(Scale, 3), w, R.Height - S(Scale, 3));
			Canvas.FillRectangle(ArtColors.WindowBrush, T);
			DrawIconText(Canvas, Icon, Text, ArtColors.TextBrush, T, Scale);
			if (Text2 != null) DrawIconText(Canvas, Icon2, Text2, ArtColors.TextBrush, new HCRectangle(T.Right + S(Scale, 2), T.Top, w, T.Height), Scale);
		}

		/// <summary>
		/// A panel title bar; Icons is a comma separated list of button icons drawn at the right.
		/// </summary>
		public static void RenderPanelbar(HCGraphics Canvas, string Icons, string Text, int Left, ref int Top, int Width, float Scale)
		{
			HCRectangle R = Bar(Canvas, ArtColors.ControlDarkBrush, Left, ref Top, Width, S(Scale, PanelbarHeight));
			DrawIconText(Canvas, null, Text, ArtColors.TextBrush, R, Scale);
			if (string.IsNullOrEmpty(Icons)) return;
			string[] I = Icons.Split(',');
			int s = R.Height - S(Scale, 4);
			for (int i = 0; i < I.Length; i++)
			{
				HCImage Img = ImageManager.Get(I[i]);
				if (Img != null) Art.DrawImageInCentre(Canvas, Img, new HCRectangle(R.Right - (I.Length - i) * (s + S(Scale, 2)), R.Top + S(Scale, 2), s, s), S(Scale, 3));
			}
		}

		public static void RenderZoomPanelbar(HCGraphics Canvas, string Text, int Zoom, int Left, ref int Top, int Width, float Scale)
		{
			int t = Top;
			RenderPanelbar(Canvas, null, Text, Left, ref Top, Width, Scale);
			Art.DrawTextInCenterLeft(Canvas, Zoom + "%", Art.TextHeight * Scale, ArtColors.TextBrush, new HCRectangle(Left + Width - S(Scale, 50), t, S(Scale, 50), Top - t));
		}

		public static void RenderTimelinePanelbar(HCGraphics Canvas, string Text, bool Timeline, int Frame, HelpMenuData Menu, int Left, ref int Top, int Width, float Scale)
		{
			int t = Top;
			RenderPanelbar(Canvas, null, Text, Left, ref Top, Width, Scale);
			// The frame numbers run along the bar over the frame columns, every fifth one shown.
			for (int f = 0; S(Scale, NameWidth + f * FrameWidth) < Width; f += 5)
			{
				HCRectangle R = new HCRectangle(Left + S(Scale, NameWidth + f * FrameWidth), t, S(Scale, FrameWidth * 5), Top - t);
				if (f == Frame - Frame % 5) Canvas.FillRectangle(ArtColors.HighlightBrush, new HCRectangle(Left + S(Scale, NameWidth + Frame * FrameWidth), t, S(Scale, FrameWidth), Top - t));
				Art.DrawTextInCenterLeft(Canvas, (f + 1).ToString(), Art.TextHeight * Scale * .8, ArtColors.TextBrush, R);
			}
		}

		public static void RenderDialogButtons(HCGraphics Canvas, string LeftButton, string RightButton, int Left, ref int Top, int Width, float Scale)
		{
			HCRectangle R = Bar(Canvas, ArtColors.ControlBrush, Left, ref Top, Width, S(Scale, DialogButtonsHeight));
			int w = S(Scale, 90), h = S(Scale, 26), y = R.Top + (R.Height - h) / 2;
			HCRectangle B = new HCRectangle(R.Right - w - S(Scale, 7), y, w, h);
			Art.DrawButton(Canvas, B, PushButtonState.Normal);
			Art.DrawTextInCenter(Canvas, Lang.Parse(RightButton), Art.TextHeight * Scale, ArtColors.TextBrush, B);
			if (LeftButton == null) return;
			B = new HCRectangle(R.Left + S(Scale, 7), y, w, h);
			Art.DrawButton(Canvas, B, PushButtonState.Normal);
			Art.DrawTextInCenter(Canvas, Lang.Parse(LeftButton), Art.TextHeight * Scale, ArtColors.TextBrush, B);
		}

		public static int MeasureLibraryAndBorders(List<HelpLibraryItem> Items, float Scale)
		{
			return S(Scale, Items.Count * RowHeight + Border * 2);
		}

		public static void RenderLibrary(HCGraphics Canvas, List<HelpLibraryItem> Items, int Left, ref int Top, int Width, float Scale)
		{
			Canvas.FillRectangle(ArtColors.WindowBrush, new HCRectangle(Left, Top, Width, MeasureLibraryAndBorders(Items, Scale)));
			Top += S(Scale, Border);
			for (int i = 0; i < Items.Count; i++)
			{
				HelpLibraryItem I = Items[i];
				HCRectangle R = new HCRectangle(Left + S(Scale, Border), Top, Width - S(Scale, Border * 2), S(Scale, RowHeight));
				if (I.Selected) Canvas.FillRectangle(ArtColors.HighlightBrush, R);
				if (I.Color != null)
				{
					HCBrush B = new HCBrush(Tools.ToColor(I.Color, HCColors.White));
					Canvas.FillRectangle(B, new HCRectangle(R.Left, R.Top + S(Scale, 4), S(Scale, 4), R.Height - S(Scale, 8)));
					B.Dispose();
				}
				DrawIconText(Canvas, I.Type, I.Text ?? I.Type + I.Index, I.Selected ? ArtColors.HighlightTextBrush : ArtColors.TextBrush, R, Scale);
				if (I.Tick) Art.DrawCheck(Canvas, true, new HCRectangle(R.Right - R.Height, R.Top + S(Scale, 4), R.Height - S(Scale, 8), R.Height - S(Scale, 8)), I.Selected);
				Top += R.Height;
			}
			Top += S(Scale, Border);
		}

		public static int MeasurePropertiesAndBorders(List<HelpProperty> Items, float Scale)
		{
			return S(Scale, Items.Count * RowHeight + Border * 2);
		}

		public static void RenderProperties(HCGraphics Canvas, List<HelpProperty> Items, int Left, ref int Top, int Width, float Scale)
		{
			Canvas.FillRectangle(ArtColors.ControlLightBrush, new HCRectangle(Left, Top, Width, MeasurePropertiesAndBorders(Items, Scale)));
			Top += S(Scale, Border);
			int n = Math.Min(S(Scale, 115), Width / 2);
			for (int i = 0; i < Items.Count; i++)
			{
				HCRectangle R = new HCRectangle(Left + S(Scale, Border), Top, Width - S(Scale, Border * 2), S(Scale, RowHeight));
				Art.DrawTextInCenterLeft(Canvas, Lang.Parse(Items[i].Text), Art.TextHeight * Scale, ArtColors.TextBrush, new HCRectangle(R.Left, R.Top, n, R.Height));
				HCRectangle V = new HCRectangle(R.Left + n, R.Top + S(Scale, 2), R.Width - n, R.Height - S(Scale, 4));
				Canvas.FillRectangle(ArtColors.InputBrush, V);
				Canvas.DrawRectangle(ArtColors.InputEdgePen, V);
				if (Items[i].Type == "Color") Canvas.FillRectangle(new HCBrush(Tools.ToColor(Items[i].Value, HCColors.White)), new HCRectangle(V.Left + S(Scale, 3), V.Top + S(Scale, 3), V.Height - S(Scale, 6), V.Height - S(Scale, 6)));
				else Art.DrawTextInCenterLeft(Canvas, Lang.Parse(Items[i].Value), Art.TextHeight * Scale, ArtColors.InputTextBrush, new HCRectangle(V.Left + S(Scale, 3), V.Top, V.Width - S(Scale, 3), V.Height));
				Top += R.Height;
			}
			Top += S(Scale, Border);
		}

		/// <summary>
		/// The properties as they stand on a dialog page, framed by a border.
		/// </summary>
		public static void RenderTabProperties(HCGraphics Canvas, List<HelpProperty> Items, int Left, ref int Top, int Width, float Scale)
		{
			int t = Top;
			RenderProperties(Canvas, Items, Left, ref Top, Width, Scale);
			Canvas.DrawRectangle(ArtColors.BorderPen, new HCRectangle(Left, t, Width - 1, Top - t - 1));
		}

		public static void RenderPropertyObject(HCGraphics Canvas, string Icon, string Text, string Type, int Index, int Left, ref int Top, int Width, float Scale)
		{
			HCRectangle R = Bar(Canvas, ArtColors.ControlBrush, Left, ref Top, Width, S(Scale, PropertyObjectHeight));
			DrawIconText(Canvas, Icon, (Text ?? Type) + Index, ArtColors.TextBrush, R, Scale);
		}

		public static int MeasureMenu(HelpMenuData Menu, float Scale)
		{
			return S(Scale, Menu.Count * MenuItemHeight + Border * 2);
		}

		/// <summary>
		/// A popup menu at the menu's own X and Y, counted from Left and Top.
		/// </summary>
		public static void RenderMenu(HCGraphics Canvas, HelpMenuData Menu, int Left, ref int Top, float Scale)
		{
			HCRectangle R = new HCRectangle(Left + S(Scale, Math.Max(0, Menu.X)), Top + S(Scale, Math.Max(0, Menu.Y)), S(Scale, MenuWidth), MeasureMenu(Menu, Scale));
			Canvas.FillRectangle(ArtColors.ShadowBrush, new HCRectangle(R.Left + 3, R.Top + 3, R.Width, R.Height));
			Canvas.FillRectangle(ArtColors.ControlLightBrush, R);
			Canvas.DrawRectangle(ArtColors.BorderPen, R);
			int y = R.Top + S(Scale, Border);
			for (int i = 0; i < Menu.Count; i++)
			{
				HCRectangle I = new HCRectangle(R.Left + S(Scale, Border), y, R.Width - S(Scale, Border * 2), S(Scale, MenuItemHeight));
				if (Menu[i].Selected) Canvas.FillRectangle(ArtColors.HighlightBrush, I);
				DrawIconText(Canvas, Menu[i].Icon, Menu[i].Text == null ? null : (string)Menu[i].Text, Menu[i].Selected ? ArtColors.HighlightTextBrush : ArtColors.TextBrush, I, Scale);
				y += I.Height;
			}
			Top = R.Bottom;
		}

		private static HCFont CodeFont(float Scale)
		{
			return Art.GetFont(14 * Scale);
		}

		public static int MeasureCode(HCGraphics Canvas, StringPlus Text, bool Edit, int Width, float Scale)
		{
			int p = S(Scale, Edit ? 8 : 4);
			int x = p, y = p;
			HCFont f = CodeFont(Scale);
			HelpArt.MeasureTextPlus(Canvas, Text, f, p, Width - p, ref x, ref y);
			return y + (int)(f.Size * 1.5) + p;
		}

		public static void RenderCode(HCGraphics Canvas, StringPlus Text, bool Edit, int Left, ref int Top, int Width, float Scale)
		{
			int h = MeasureCode(Canvas, Text, Edit, Width, Scale);
			HCRectangle R = new HCRectangle(Left, Top, Width, h);
			Canvas.FillRectangle(ArtColors.InputBrush, R);
			Canvas.DrawRectangle(ArtColors.InputEdgePen, R);
			int p = S(Scale, Edit ? 8 : 4);
			int x = Left + p, y = Top + p;
			HelpArt.DrawTextPlus(Canvas, Text, CodeFont(Scale), ArtColors.InputTextBrush, Left + p, Left + Width - p, ref x, ref y, false, null);
			Top += h;
		}

		public static void RenderCodeEvent(HCGraphics Canvas, string Text, int Left, ref int Top, int Width, float Scale)
		{
			HCRectangle R = Bar(Canvas, ArtColors.ControlLightBrush, Left, ref Top, Width, S(Scale, CodeEventHeight));
			DrawIconText(Canvas, null, Text, ArtColors.TextBrush, R, Scale);
		}

		/// <summary>
		/// Draws help objects in an area: a shape, button, text or image at X, Y (units, scaled by
		/// Zoom), with a frame around the selected ones.
		/// </summary>
		private static void RenderObjects(HCGraphics Canvas, List<HelpObject> Items, string ImageFolder, HCRectangle Area, float Zoom)
		{
			Canvas.SaveState();
			Canvas.ClipRectangle(Area, GraphicsClipTypes.Intersect);
			for (int i = 0; i < Items.Count; i++)
			{
				HelpObject O = Items[i];
				HCRectangle R = new HCRectangle(Area.Left + S(Zoom, O.X), Area.Top + S(Zoom, O.Y), S(Zoom, O.Width), S(Zoom, O.Height));
				HCBrush B = new HCBrush(new HCColor((int)(255 * O.Opacity / 100), O.Color));
				if (O.Rotate != 0) Canvas.RotateTransformAt(O.Rotate, R.Left + R.Width / 2f, R.Top + R.Height / 2f);
				HCImage I = string.IsNullOrEmpty(O.Src) ? null : HelpImageManager.Get(ImageFolder + "." + O.Src);
				if (I != null) Canvas.DrawImage(I, R);
				else if (O.Count > 1)
				{
					HCPoint[] P = new HCPoint[O.Count];
					for (int j = 0; j < O.Count; j++) P[j] = new HCPoint(R.Left + (int)(R.Width * O[j].X / 100), R.Top + (int)(R.Height * O[j].Y / 100));
					Canvas.FillPolygon(B, P);
				}
				else if (O.Type == "Circle" || O.Type == "Ellipse") Canvas.FillEllipse(B, R);
				else if (O.Type == "Text") { }
				else Art.FillRoundRectangle(Canvas, B, R, O.Type == "Button" ? 0.3 : 0);
				B.Dispose();
				if (O.BorderType != "none") Canvas.DrawRectangle(new HCPen(O.BorderColor, 2 * Zoom), R);
				if (!string.IsNullOrEmpty(O.Text))
				{
					HCBrush T = new HCBrush(O.Type == "Text" ? O.Color : O.ForeColor);
					Art.DrawTextInCenter(Canvas, Lang.Parse(O.Text), Art.TextHeight * Zoom, T, R);
					T.Dispose();
				}
				if (O.Rotate != 0) Canvas.RotateTransformAt(-O.Rotate, R.Left + R.Width / 2f, R.Top + R.Height / 2f);
				if (O.Selected || O.AlsoSelected) Canvas.DrawRectangle(O.Selected ? ArtColors.GrabPen : ArtColors.GrabLightPen, new HCRectangle(R.Left - 2, R.Top - 2, R.Width + 4, R.Height + 4));
			}
			Canvas.RestoreState();
		}

		private static HCRectangle Stage(HCGraphics Canvas, HCColor Color, int Left, int Top, int Width, int Height)
		{
			HCRectangle R = new HCRectangle(Left, Top, Width, Math.Max(0, Height));
			HCBrush B = new HCBrush(Color);
			Canvas.FillRectangle(B, R);
			B.Dispose();
			Canvas.DrawRectangle(ArtColors.BorderPen, R);
			return R;
		}

		/// <summary>
		/// The editor area under its zoom bar, filling the rest of the 400 unit mock-up: the
		/// background image if any, then the objects at the editor's zoom, then an open menu.
		/// </summary>
		public static void RenderEditor(HCGraphics Canvas, HelpEditor Editor, List<HelpObject> Items, int Left, ref int Top, int Width, float Scale)
		{
			int h = S(Scale, 400 - PanelbarHeight);
			HCRectangle R = Stage(Canvas, Editor.Color, Left, Top, Width, h);
			if (!string.IsNullOrEmpty(Editor.Image))
			{
				HCImage I = HelpImageManager.Get(Editor.ImageFolder + "." + Editor.Image);
				if (I != null) Art.DrawImageInCentre(Canvas, I, R);
			}
			RenderObjects(Canvas, Items, Editor.ImageFolder, R, Scale * Editor.Zoom / 100f);
			if (Editor.Menu != null)
			{
				int t = R.Top;
				RenderMenu(Canvas, Editor.Menu, R.Left, ref t, Scale);
			}
			Top += h;
		}

		public static void RenderPlayer(HCGraphics Canvas, HelpPlayer Player, List<HelpObject> Items, int Left, ref int Top, int Width, float Scale)
		{
			RenderStage(Canvas, Player.Color, Player.ImageFolder, Player.Menu, Items, Left, ref Top, Width, S(Scale, 400 - TitlebarHeight), Scale);
		}

		public static void RenderTimelinePlayer(HCGraphics Canvas, HelpTimelinePlayer Player, List<HelpObject> Items, int Left, ref int Top, int Width, float Scale)
		{
			RenderStage(Canvas, Player.Color, Player.ImageFolder, Player.Menu, Items, Left, ref Top, Width, S(Scale, 325 - TitlebarHeight), Scale);
		}

		public static void RenderTestPage(HCGraphics Canvas, HelpTestPage Page, List<HelpObject> Items, int Left, ref int Top, int Width, float Scale)
		{
			RenderStage(Canvas, Page.Color, Page.ImageFolder, null, Items, Left, ref Top, Width, S(Scale, 592), Scale);
		}

		/// <summary>
		/// A stage of height h with its objects at the page's scale, then an open menu if any.
		/// </summary>
		private static void RenderStage(HCGraphics Canvas, HCColor Color, string ImageFolder, HelpMenuData Menu, List<HelpObject> Items, int Left, ref int Top, int Width, int h, float Scale)
		{
			HCRectangle R = Stage(Canvas, Color, Left, Top, Width, h);
			RenderObjects(Canvas, Items, ImageFolder, R, Scale);
			if (Menu != null)
			{
				int t = R.Top;
				RenderMenu(Canvas, Menu, R.Left, ref t, Scale);
			}
			Top += h;
		}

		/// <summary>
		/// One timeline row: the name column, then a cell per frame (key frames dotted, the current
		/// frame highlighted).
		/// </summary>
		public static void RenderSprite(HCGraphics Canvas, string Icon, string Text, HCColor Color, HelpMenuData Menu, bool UseTimeline, List<HelpTimelineFrame> Frames, int Frame, bool Lock, int Left, ref int Top, int Width, float Scale)
		{
			HCRectangle R = Bar(Canvas, ArtColors.WindowBrush, Left, ref Top, Width, S(Scale, TimelineSpriteHeight));
			DrawIconText(Canvas, Icon, Text, Lock ? ArtColors.ShadowBrush : ArtColors.TextBrush, new HCRectangle(R.Left + S(Scale, 12), R.Top, S(Scale, NameWidth - 12), R.Height), Scale);
			if (!UseTimeline || Frames == null) return;
			HCBrush B = new HCBrush(Color);
			for (int i = 0; i < Frames.Count; i++)
			{
				int end = i + 1 < Frames.Count ? Frames[i + 1].Time : Frames[i].Time + 1;
				HCRectangle F = new HCRectangle(R.Left + S(Scale, NameWidth + Frames[i].Time * FrameWidth), R.Top + 1, Math.Max(1, S(Scale, (end - Frames[i].Time) * FrameWidth)), R.Height - 2);
				if (Frames[i].Visible) Canvas.FillRectangle(Frames[i].Selected ? ArtColors.HighlightBrush : B, F);
				Canvas.DrawRectangle(ArtColors.BorderPen, F);
				Canvas.FillEllipse(Frames[i].Play ? IconColors.BlueBrush : ArtColors.TextBrush, F.Left + S(Scale, 2), F.Top + F.Height / 2 - S(Scale, 2), S(Scale, 5), S(Scale, 5));
			}
			B.Dispose();
			Canvas.DrawLine(ArtColors.GrabPen, R.Left + S(Scale, NameWidth + Frame * FrameWidth + FrameWidth / 2), R.Top, R.Left + S(Scale, NameWidth + Frame * FrameWidth + FrameWidth / 2), R.Bottom);
		}

		/// <summary>
		/// A layer row and its sprite rows; returns the menu open on the layer or one of its
		/// sprites, the last one found.
		/// </summary>
		public static HelpMenuData RenderLayer(HCGraphics Canvas, string Text, HelpTimelineLayer Layer, int Frame, int Left, ref int Top, int Width, float Scale)
		{
			HelpMenuData m = Layer.Menu;
			HCRectangle R = Bar(Canvas, ArtColors.ControlLightBrush, Left, ref Top, Width, S(Scale, TimelineLayerHeight));
			DrawIconText(Canvas, Layer.Lock ? "Lock" : "Layer", Text, ArtColors.TextBrush, new HCRectangle(R.Left, R.Top, S(Scale, NameWidth), R.Height), Scale);
			for (int i = 0; i < Layer.Count; i++)
			{
				HelpTimelineSprite P = Layer[i];
				RenderSprite(Canvas, P.Type, P.Text ?? P.Id ?? Lang.Get(P.Type) + P.Index, P.Color, P.Menu, P.UseTimeline, P.Frames, Frame, Layer.Lock, Left, ref Top, Width, Scale);
				if (P.Menu != null) m = P.Menu;
			}
			return m;
		}

		/// <summary>
		/// The main window's body: the timeline across the top, then the library, the editor and
		/// the properties side by side, within the 670 unit mock-up.
		/// </summary>
		public static void RenderAnimator(HCGraphics Canvas, HelpTimeline Timeline, HelpLibrary Library, HelpEditor Editor, HelpProperties Properties, int Left, ref int Top, int Width, float Scale)
		{
			if (Timeline != null)
			{
				Timeline.Measure(Canvas, Width, Scale, false);
				Timeline.Render(Canvas, Left, Top, Width, Scale, false, false, false, null);
				Top += Timeline.Height;
			}
			RenderPanels(Canvas, Library, Editor, Properties, Left, ref Top, Width, Scale);
		}

		public static void RenderAnimatorDrawing(HCGraphics Canvas, HelpLibrary Library, HelpEditor Editor, HelpProperties Properties, int Left, ref int Top, int Width, float Scale)
		{
			RenderPanels(Canvas, Library, Editor, Properties, Left, ref Top, Width, Scale);
		}

		public static void RenderAnimatorImage(HCGraphics Canvas, HelpEditor Editor, HelpProperties Properties, int Left, ref int Top, int Width, float Scale)
		{
			RenderPanels(Canvas, null, Editor, Properties, Left, ref Top, Width, Scale);
		}

		private static void RenderPanels(HCGraphics Canvas, HelpLibrary Library, HelpEditor Editor, HelpProperties Properties, int Left, ref int Top, int Width, float Scale)
		{
			int l = Library == null ? 0 : Width / 5;
			int p = Properties == null ? 0 : Width / 4;
			int h = 0;
			if (Library != null)
			{
				Library.Measure(Canvas, l, Scale, false);
				Library.Render(Canvas, Left, Top, l, Scale, false, false, false, null);
				h = Math.Max(h, Library.Height);
			}
			if (Editor != null)
			{
				Editor.Measure(Canvas, Width - l - p, Scale, false);
				Editor.Render(Canvas, Left + l, Top, Width - l - p, Scale, false, false, false, null);
				h = Math.Max(h, Editor.Height);
			}
			if (Properties != null)
			{
				Properties.Measure(Canvas, p, Scale, false);
				Properties.Render(Canvas, Left + Width - p, Top, p, Scale, false, false, false, null);
				h = Math.Max(h, Properties.Height);
			}
			Top += h;
		}
	}
}
