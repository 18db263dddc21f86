/*
 * A titled panel control hosts one content control and an optional title control beneath a title
 * row. The title row holds left-side buttons, spacers and labels, then the title text, an optional
 * sub-icon and sub-text, and then drop-menu buttons. OnResize computes every child's bounds, and
 * OnRender draws the title row at positions that depend on that layout, so the add methods and
 * property setters take visual effect only after a relayout. In timeline mode the right part of
 * the title row becomes a frame ruler: dragging on it sets Time and raises OnTime. Dragging the
 * label area instead starts a drag-and-drop that another EditPanel answers by raising SwapPanel.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.CustomValues;

namespace LordaNo.Controls
{
	#region Declarations _________________________________________

	public class EditPanel : HCControl
	{
		/// <summary>
		/// Raised with the Id of a clicked PanelButton created by AddButton or AddRepeatButton;
		/// menu buttons are not wired to it.
		/// </summary>
		public event VString OnSelect;
		/// <summary>
		/// Raised with this panel and the new frame number while the user drags across the timeline
		/// strip.
		/// </summary>
		public event VObjectInt OnTime;
		/// <summary>
		/// Raised with (this, dropped panel) when an EditPanel is dropped here; the actual swap is
		/// left to the handler.
		/// </summary>
		public event VObjectObject SwapPanel;
		/// <summary>
		/// Inset in pixels around the title row, title control and content control.
		/// </summary>
		private int Border = 1;
		private HCControl MyControl;
        private HCControl MyTitleControl;
        private LangText MyText;
        private LangText MySubText;
		private string MySubIcon;
		/// <summary>
		/// Timeline scale in pixels per frame.
		/// </summary>
		private int MyFrameZoom = 8;
		private bool MySingle;
		/// <summary>
		/// Set by ShowTimeline; once set it stays set, and it switches the title row and mouse
		/// handling into timeline mode.
		/// </summary>
		private bool MyShowTimeline = false;
		private bool MyAllowDrag;
		/// <summary>
		/// Changing the zoom repaints only the timeline strip, the title row right of LabelWidth,
		/// because layout does not depend on it.
		/// </summary>
		public int FrameZoom { get { return MyFrameZoom; } set { if (MyFrameZoom != value) { MyFrameZoom = value; Invalidate(new HCRectangle(LabelWidth, 0, Width - LabelWidth, Art.PanelTitleHeight)); } } }
		public bool AllowDrag { get { return MyAllowDrag; } set { MyAllowDrag = value; } }
        /// <summary>
        /// Enables timeline mode and stores the scroll offset in pixels and the current frame,
        /// repainting the strip only when either value changed.
        /// </summary>
        public void ShowTimeline(int NewOffsetX, int NewTime)
		{
			MyShowTimeline = true;
			if (Time != NewTime || OffsetX != NewOffsetX)
			{
				Time = NewTime;
                OffsetX = NewOffsetX;
				Invalidate(new HCRectangle(LabelWidth, 0, Width - LabelWidth, Art.PanelTitleHeight));
			}
		}

        /// <summary>
        /// Subscribes to language, focus and interface-size notifications so that the title is
        /// re-localized, the focus highlight follows focus, and the layout follows the interface
        /// scale.
        /// </summary>
        public EditPanel() : base()
		{
			IsSolid = true;
			ClipBounds = true;
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
			Tools.OnFocusChanged += new VEmpty(Tools_OnFocusChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		}
        private void Art_OnInterfaceSizeChanged()
        {
            OnResize();
        }

        /// <summary>
        /// When true, the focus brush and focus frame are not drawn, and focus changes cause no
        /// repaint.
        /// </summary>
        public bool Single { get { return MySingle; } set { MySingle = value; } }
        private void InvalidateTitle()
        {
            Invalidate(new HCRectangle(0, 0, Width, Art.PanelTitleHeight));
        }
        /// <summary>
        /// Caches the last focus state so that an app-wide focus change repaints this panel only
        /// when its own state flips.
        /// </summary>
        private bool MyLastContainsFocus = false;
        private void Tools_OnFocusChanged()
        {
            if (!Single)
            {
                bool NewValue = ContainsFocus();
                if (NewValue != MyLastContainsFocus)
                {
                    MyLastContainsFocus = NewValue;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Left-side title items in insertion order; MyDropButtons holds the items laid out after
        /// the title texts.
        /// </summary>
        private List<HCControl> MyButtons = new List<HCControl>();
        private List<HCControl> MyDropButtons = new List<HCControl>();
        /// <summary>
        /// Each Add method puts the item both in a layout list and in Controls; positions are
        /// assigned only by the next OnResize.
        /// </summary>
        public void AddButton(string NewId, string NewHelp, HCImage NewImage)
		{
            PanelButton NewButton = new PanelButton();
            NewButton.Id = NewId;
            NewButton.Help = new LangText(NewHelp);
            NewButton.Image = NewImage;
            MyButtons.Add(NewButton);
            Controls.Add(NewButton);
            NewButton.Click += new VObject(B_Click);
		}
		/// <summary>
		/// Adds a narrow gap, about half a title height wide, between left buttons.
		/// </summary>
		public void AddSpacer()
		{
            PanelSpacer NewButton = new PanelSpacer();
            MyButtons.Add(NewButton);
            Controls.Add(NewButton);
        }
        public void AddButton(string NewId, string NewHelp, Symbols NewSymbol)
        {
            PanelButton NewButton = new PanelButton();
            NewButton.Id = NewId;
            NewButton.Help = new LangText(NewHelp);
            NewButton.Symbol = NewSymbol;
            MyButtons.Add(NewButton);
            Controls.Add(NewButton);
            NewButton.Click += new VObject(B_Click);
        }
        public void AddButton(string NewId, string NewTitle, string NewHelp, HCImage NewImage)
		{
			PanelButton NewButton = new PanelButton();
			NewButton.Id = NewId;
			NewButton.Help = new LangText(NewHelp);
            NewButton.Tip.Title = new LangText(NewTitle);
            NewButton.Image = NewImage;
			MyButtons.Add(NewButton);
			this.Controls.Add(NewButton);
			NewButton.Click += new VObject(B_Click);
		}
		/// <summary>
		/// Same as the image AddButton, but the button is flagged to repeat.
		/// </summary>
		public void AddRepeatButton(string NewId, string NewHelp, HCImage NewImage)
		{
			PanelButton NewButton = new PanelButton();
			NewButton.Id = NewId;
			NewButton.Help = new LangText(NewHelp);
			NewButton.Image = NewImage;
			NewButton.Repeat = true;
			MyButtons.Add(NewButton);
			this.Controls.Add(NewButton);
			NewButton.Click += new VObject(B_Click);
		}
		/// <summary>
		/// The button only opens the popup menu; no click handler is attached, so it never raises
		/// OnSelect.
		/// </summary>
		public void AddMenu(string NewId, string NewHelp, HCImage NewImage, PopupMenu NewMenu)
		{
			PanelButton NewButton = new PanelButton();
			NewButton.Id = NewId;
			NewButton.Help = new LangText(NewHelp);
			NewButton.Image = NewImage;
			MyButtons.Add(NewButton);
			this.Controls.Add(NewButton);
      		NewButton.Menu = NewMenu;
		}
		/// <summary>
		/// Goes into MyDropButtons, so it is placed after the title text, and it uses the
		/// down-delta symbol.
		/// </summary>
		public void AddDropMenu(string NewId, string NewHelp, PopupMenu NewMenu)
		{
			PanelButton NewButton = new PanelButton();
			NewButton.Id = NewId;
			NewButton.Help = new LangText(NewHelp);
			NewButton.Symbol = Symbols.DownDelta;
			MyDropButtons.Add(NewButton);
			this.Controls.Add(NewButton);
			NewButton.Menu = NewMenu;
		}
		/// <summary>
		/// Width of the label area when the timeline is shown; the timeline strip starts at this x.
		/// </summary>
		int LabelWidth = 225;
		/// <summary>
		/// The label is returned so the caller can fill it in; the Width set here is used as-is by
		/// the layout.
		/// </summary>
		public PanelLabel AddLabel(int NewWidth)
		{
			PanelLabel NewButton = new PanelLabel();
			NewButton.Width = NewWidth;
			MyButtons.Add(NewButton);
			this.Controls.Add(NewButton);
			return NewButton;
		}
		/// <summary>
		/// Value is the PanelButton that was clicked; only buttons wired in the Add methods arrive
		/// here.
		/// </summary>
		void B_Click(object Value)
		{
            if (OnSelect != null) OnSelect((Value as PanelButton).Id);
        }

        void HippoSettings_OnLanguageChanged()
        {
            MyText.Refresh();
            InvalidateTitle();
        }
        
        /// <summary>
        /// Text and SubText trigger a relayout because the drop buttons are placed after the
        /// measured text widths.
        /// </summary>
        public LangText Text { get { return MyText; } set { MyText = value; OnResize(); InvalidateTitle(); } }
		public LangText SubText { get { return MySubText; } set { MySubText = value; OnResize(); InvalidateTitle(); } }
		/// <summary>
		/// Name looked up through ImageManager.Get when rendering; the title row reserves space for
		/// the icon when it is set.
		/// </summary>
		public string SubIcon { get { return MySubIcon; } set { MySubIcon = value; InvalidateTitle(); } }
		/// <summary>
		/// Replacing the content removes the old control from Controls before adding the new one;
		/// its bounds come from OnResize.
		/// </summary>
		public HCControl Control
		{
            get { return MyControl; }
			set
			{
				if (MyControl != null) Controls.Remove(MyControl);
				MyControl = value;
				if (MyControl != null) Controls.Add(MyControl);
			}
		}
		/// <summary>
		/// Optional strip of height Art.PropertyTitleHeight between the title row and the content.
		/// </summary>
		public HCControl TitleControl
		{
            get { return MyTitleControl; }
			set
			{
                if (MyTitleControl != null) Controls.Remove(MyTitleControl);
				MyTitleControl = value;
                if (MyTitleControl != null) Controls.Add(MyTitleControl);
			}
		}
		bool Grabbed;
		HCPoint GrabPoint = new HCPoint(0, 0);
		/// <summary>
		/// Selects a control, records the grab point for drag detection, and forwards to
		/// OnMouseMove so that a click in the timeline sets the frame immediately.
		/// </summary>
		public override void OnMouseDown(HCMouseEvent e)
		{
            Controls.SelectAnyControl();
			Grabbed = true;
            GrabPoint = new HCPoint(e.X, e.Y);
			this.OnMouseMove(e);
		}
		/// <summary>
		/// Ends the grab, so later moves neither drag nor scrub.
		/// </summary>
		public override void OnMouseUp(HCMouseEvent e)
		{
			Grabbed = false;
			base.OnMouseUp(e);
		}
		/// <summary>
		/// Lays out the children with host rendering suspended; nothing happens without a host form
		/// or without a content control.
		/// </summary>
		protected override void OnResize()
		{
			HCForm h = Controls.HostControl;
			if (h != null)
			{
				h.Rendering = false;
                if (MyControl != null)
				{
                    // With a title control, for example PropertyTitleHeight 20 and Border 1,
                    // TitleHeight is 21, and the title control gets a height of 20.
                    int TitleHeight = 0;
                    if (MyTitleControl != null)
					{
                        TitleHeight = Art.PropertyTitleHeight + Border;
					}
					// With a title row, the title control sits just below it and the content below
					// both; otherwise the title control and content start at the top border.
					if (!string.IsNullOrEmpty(Text) || MyButtons.Count > 0 || MyDropButtons.Count > 0)
					{
                        if (MyTitleControl != null)
                        {
                            MyTitleControl.Bounds = new HCRectangle(Border, Art.PanelTitleHeight + Border + 1, Width - Border - Border, TitleHeight - Border);
                        }
						// If the panel is too small, the content keeps its previous bounds instead
						// of getting a non-positive size.
						if (Width > Border * 2 && Height > Border * 3 + Art.PanelTitleHeight + TitleHeight)
						{
                            MyControl.Bounds = new HCRectangle(Border, Border + Art.PanelTitleHeight + TitleHeight, Size.Width - Border - Border, Size.Height - Border - Border - Art.PanelTitleHeight - TitleHeight);
                        }
						// left buttons
						int lLeft = 2;
						// With PanelTitleHeight 24, a button is 22 pixels wide at x=2 and the next
						// item starts at 26; a spacer is 10 wide and advances 14; a label advances
						// by its width plus 3.
						for (int i = 0; i < MyButtons.Count; i++)
						{
							if (MyButtons[i] is PanelLabel)
							{
								MyButtons[i].Bounds = new HCRectangle(lLeft, 2, MyButtons[i].Width, Art.PanelTitleHeight - 4);
								lLeft += MyButtons[i].Width + 3;
							}
							else if (MyButtons[i] is PanelSpacer)
							{
								MyButtons[i].Bounds = new HCRectangle(lLeft, 2, Art.PanelTitleHeight / 2 - 2, Art.PanelTitleHeight - 2);
								lLeft += Art.PanelTitleHeight / 2 + 2;
							}
							else
							{
								MyButtons[i].Bounds = new HCRectangle(lLeft, 2, Art.PanelTitleHeight - 2, Art.PanelTitleHeight - 2);
								lLeft += Art.PanelTitleHeight;
							}
						}
						// right buttons
						int lRight = lLeft + 10;
						// Drop buttons start 10 pixels after the last left item, then skip the
						// title text measured at 0.65 of the title height plus 5, the icon, and
						// the sub-text measured at 0.55; this roughly follows the offsets OnRender
						// uses when drawing them.
						if (!string.IsNullOrEmpty(Text) && MyDropButtons.Count > 0)
						{
							// The graphics object exists only for text measurement and is disposed
							// right away.
							HCGraphics g = CreateGraphics();
							HCSize lmeasure = Art.MeasureBoldTextBox(g, " " + Text, Art.PanelTitleHeight * 0.65f, 5000);
							g.Dispose();
							lRight += lmeasure.Width + 5;
						}
						if (!string.IsNullOrEmpty(SubIcon))
						{
							lRight += Art.PanelTitleHeight - 3;
						}
						if (!string.IsNullOrEmpty(SubText) && MyDropButtons.Count > 0)
						{
							HCGraphics g = CreateGraphics();
							HCSize lmeasure = Art.MeasureBoldTextBox(g, " " + SubText, Art.PanelTitleHeight * 0.55f, 5000);
							g.Dispose();
							lRight += lmeasure.Width;
						}
						// Drop items are laid out like the left items, minus the spacer case.
						for (int i = 0; i < MyDropButtons.Count; i++)
						{
							if (MyDropButtons[i] is PanelLabel)
							{
								MyDropButtons[i].Bounds = new HCRectangle(lRight, 2, MyDropButtons[i].Width, Art.PanelTitleHeight - 4);
								lRight += MyDropButtons[i].Width + 3;
							}
							else
							{
								MyDropButtons[i].Bounds = new HCRectangle(lRight, 2, Art.PanelTitleHeight - 2, Art.PanelTitleHeight - 2);
								lRight += Art.PanelTitleHeight;
							}
						}
					}
					else
					{
                        if (MyTitleControl != null)
                        {
                            MyTitleControl.Bounds = new HCRectangle(Border, Border, Width - Border - Border, TitleHeight - Border);
                        }
						if (Width > Border * 2 && Height > Border * 2 + TitleHeight)
						{
							MyControl.Bounds = new HCRectangle(Border, Border + TitleHeight, Size.Width - Border - Border, Size.Height - Border - Border - TitleHeight);
						}
					}
				}
				h.Rendering = true;
			}
		}
		/// <summary>
		/// True while another EditPanel is dragged over this one; OnRender then draws the drop
		/// frame.
		/// </summary>
		bool ShowDrop;
		public override void OnDragLeave()
		{
			if (ShowDrop)
			{
				ShowDrop = false;
				Invalidate();
			}
		}
		/// <summary>
		/// Only the first offered data format is checked, and the drop is accepted only for a
		/// NamedObject that wraps a different EditPanel, which is the payload OnMouseMove starts a
		/// drag with.
		/// </summary>
		public override void OnDragEnter(HCDragEvent drgevent)
		{
			string[] lFormats = drgevent.GetFormats();
			object l = drgevent.GetData(lFormats[0]);
			object lNewPanel = null;
			if (l is NamedObject) lNewPanel = (l as NamedObject).Object;
			if (lNewPanel is EditPanel && lNewPanel != this)
			{
				drgevent.Effect = DragDropEffects.Move;
				ShowDrop = true;
				Invalidate();
			}
		}
		/// <summary>
		/// Unlike OnDragEnter, this does not exclude this panel itself; after the handler swaps, a
		/// relayout is run.
		/// </summary>
		public override void OnDragDrop(HCDragEvent drgevent)
		{
			string[] lFormats = drgevent.GetFormats();
			object l = drgevent.GetData(lFormats[0]);
			object lNewPanel = null;
			if (l is NamedObject) lNewPanel = (l as NamedObject).Object;
			if (lNewPanel is EditPanel)
			{
				ShowDrop = false;
                if (SwapPanel != null) SwapPanel(this, lNewPanel);
				Invalidate();
				base.OnResize();
			}
		}
		/// <summary>
		/// Frame under the red marker; OffsetX is the timeline's horizontal scroll in pixels.
		/// </summary>
		int Time = 0;
		int OffsetX = 0;
		/// <summary>
		/// A drag starts only after the pointer leaves a 2-pixel band in both X and Y, because the
		/// checks are nested. In timeline mode this applies only left of LabelWidth - 10; elsewhere
		/// the pointer x maps to a frame.
		/// </summary>
		public override void OnMouseMove(HCMouseEvent e)
		{
			if (!MyShowTimeline)
			{
				if (Grabbed && AllowDrag)
				{
					if (e.X < GrabPoint.X - 2 || e.X > GrabPoint.X + 2)
					{
						if (e.Y < GrabPoint.Y - 2 || e.Y > GrabPoint.Y + 2)
						{
							Grabbed = false;
							NamedObject lNamedObject = new NamedObject(Text, this);
							lNamedObject.Spare = this.Parent;
							DoDragDrop(lNamedObject, DragDropEffects.Move);
						}
					}
				}
			}
			else
			{
				if (Grabbed && AllowDrag && e.X < LabelWidth - 10)
				{
					if (e.X < GrabPoint.X - 2 || e.X > GrabPoint.X + 2)
					{
						if (e.Y < GrabPoint.Y - 2 || e.Y > GrabPoint.Y + 2)
						{
							Grabbed = false;
							NamedObject lNamedObject = new NamedObject(Text, this);
							lNamedObject.Spare = this.Parent;
							DoDragDrop(lNamedObject, DragDropEffects.Move);
						}
					}
				}
				else
				{
					HCRectangle lBox = new HCRectangle(LabelWidth, 0, Width - LabelWidth, Art.PanelTitleHeight);
					// Inverse of the drawing formula: with LabelWidth 225, FrameZoom 8, OffsetX 0
					// and e.X 285, (285-225-20)/8 gives frame 5; negative results clamp to 0.
					int lMyValue = Tools.RoundDouble((e.X - lBox.Left - 20 + OffsetX) / (double)FrameZoom);
					if (lMyValue < 0) lMyValue = 0;
					// Only a held button changes the frame; hovering just updates the cursor.
					if (Grabbed && Time != lMyValue)
					{
						Time = lMyValue;
						// freeze rendering
						HCForm h = Controls.HostControl;
						// Rendering is suspended around the repaint and OnTime, so that changes
						// made by the handler appear together.
						if (h != null)
						{
							h.Rendering = false;
						}
						Invalidate(new HCRectangle(LabelWidth, 0, Width - LabelWidth, Art.PanelTitleHeight));
                        if (OnTime != null)
                        {
                            OnTime(this, Time);
                        }
                        // unfreeze rendering
                        if (h != null)
                        {
                            h.Rendering = true;
                        }
					}
					// The hand cursor shows when the pointer is over the current frame.
					if (e.X > LabelWidth && lMyValue == Time) Cursor = HCCursor.Hand;
					else Cursor = HCCursor.Arrow;
				}
			}
			base.OnMouseMove(e);
		}
		/// <summary>
		/// Frame f is drawn at x = Box.Left + 20 + FrameZoom*f - OffsetX; the clip is saved and
		/// restored around the drawing.
		/// </summary>
		private void DrawTimeline(HCEvent e, HCRectangle Box)
		{
			e.Graphics.SaveState();
			e.Graphics.ClipRectangle(Box);
			e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(180), Box);
                // draw my rectangle
                e.Graphics.DrawLine(ArtColors.BorderPen, Box.Left, Box.Top, Box.Left, Box.Bottom);
                // draw small hillos
                if (FrameZoom > 4)
                {
                    // Small ticks sit half a frame left of each frame position, are drawn only
                    // when FrameZoom is above 4, and are skipped outside the clip.
                    int k = Box.Left + 20 - (FrameZoom / 2) - OffsetX;
                    while (k < Width)
                    {
                        if (k > e.Clip.Left - FrameZoom && k < e.Clip.Right)
                        {
                            e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(140), k, Box.Bottom - (int)(Box.Height * 0.2), k, Box.Bottom);
                            e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(140), k, Box.Top + (int)(Box.Height * 0.1), k, Box.Top);
                        }
                        k += FrameZoom;
                    }
                }
                // draw big hillos
                int j = 0;
                // A number is drawn every 10 frames, with multiples of 50 larger and the others
                // only when FrameZoom is above 2; at zoom 8 numbers fall 80 pixels apart.
                int l = Box.Left + 20 - OffsetX;
                while (l < Width)
                {
                    if (l > e.Clip.Left - FrameZoom && l < e.Clip.Right)
                    {
                        if (j % 50 == 0)
                        {
                            Art.DrawBoldTextInCenter(e.Graphics, j.ToString(), Box.Height * 0.85f, ArtColors.CurrentGUI.GetBrush(0), new HCRectangle(l - 30, Box.Top + 2, 60, Box.Height - 4));
                        }
                        else if (FrameZoom > 2)
                        {
                            Art.DrawBoldTextInCenter(e.Graphics, j.ToString(), Box.Height * 0.60f, ArtColors.CurrentGUI.GetBrush(0), new HCRectangle(l - 30, Box.Top + 7, 60, Box.Height - 9));
                        }
                    }
                    j += 10;
                    l += FrameZoom * 10;
                }
                // draw red rectangle
                HCRectangle lredframe = new HCRectangle(Box.Left + 20 + FrameZoom * Time - (FrameZoom / 2) - OffsetX, Box.Top + (Box.Height - FrameZoom) / 2, FrameZoom, FrameZoom);
                // A quarter of the zoom, floored, narrows the full-height bar; a wider box extends
                // 8 pixels either side and carries the frame number in white.
                int lshadow = Convert.ToInt32(Math.Floor(FrameZoom * 0.25));
                e.Graphics.FillFlatRectangle(IconColors.RedBrush, lredframe.Left + lshadow, Box.Top, lredframe.Width - lshadow - lshadow + 1, Box.Height + 1);
                e.Graphics.FillFlatRectangle(IconColors.RedBrush, lredframe.Left - 8, Box.Top + (int)(0.08 * Box.Height) + 1, lredframe.Width + 16, (int)(Box.Height * 0.84) - 1);
                Art.DrawBoldTextInCenter(e.Graphics, Time.ToString(), Box.Height * 0.5f, HCBrush.White, new HCRectangle(lredframe.Left - 7, Box.Top + (int)(0.08 * Box.Height) + 1, lredframe.Width + 14, (int)(Box.Height * 0.84)));

			e.Graphics.RestoreState();
		}
        /// <summary>
        /// The title row is drawn only when there is text or a left button. In timeline mode only
        /// the label area gets the title brush, and the strip is redrawn only when it intersects
        /// the clip.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            if (!string.IsNullOrEmpty(Text) || MyButtons.Count > 0)
            {
                // render title
                HCRectangle lBox = new HCRectangle(Border, Border, Width - Border - Border, Art.PanelTitleHeight);
                HCBrush lBrush = null;
                bool lContainsFocus = !Single && ContainsFocus();
                if (lContainsFocus) lBrush = ArtColors.FocusBrush; else lBrush = ArtColors.CurrentGUI.GetBrush(180);
                if (MyShowTimeline)
                {
                    e.Graphics.FillFlatRectangle(lBrush, new HCRectangle(lBox.Left, lBox.Top, LabelWidth, lBox.Height));
                    HCRectangle lTimeBox = new HCRectangle(lBox.Left + LabelWidth, lBox.Top, lBox.Width - LabelWidth, lBox.Height);
                    if (e.Clip.IntersectsWith(lTimeBox))
                    {
                        DrawTimeline(e, lTimeBox);
                    }
                }
                else
                {
                    e.Graphics.FillFlatRectangle(lBrush, lBox);
                }
                int lLeft = 0;
                // The title text starts just right of the last left item.
                if (MyButtons.Count > 0) lLeft = MyButtons[MyButtons.Count - 1].Right + 1;
                HCSizeD lmeasure;
                int X = lBox.Left + lLeft;
                if (lContainsFocus)
                {
                    lmeasure = Art.DrawBoldTextInCenterLeft(e.Graphics, " " + Text, Art.PanelTitleHeight * 0.65f, ArtColors.CurrentGUI.PanelActiveTextBrush, new HCRectangle(X, lBox.Top, 5000, lBox.Height));
                }
                else
                {
                    lmeasure = Art.DrawBoldTextInCenterLeft(e.Graphics, " " + Text, Art.PanelTitleHeight * 0.65f, ArtColors.CurrentGUI.PanelInactiveTextBrush, new HCRectangle(X, lBox.Top, 5000, lBox.Height));
                }
                // X moves past the measured title text so that the sub-icon and sub-text follow
                // it.
                X += (int)lmeasure.Width + 5;

                if (!string.IsNullOrEmpty(SubIcon))
                {
                    e.Graphics.DrawImage(ImageManager.Get(SubIcon), new HCRectangle(X, lBox.Top + 2, lBox.Height - 4, lBox.Height - 4));
                    X += lBox.Height - 3;
                }

                if (!SubText.IsEmpty)
                {
                    // In timeline mode the sub-text is limited to the space left of LabelWidth and
                    // is skipped when under 20 pixels.
                    int lsubwidth = 5000;
                    if (MyShowTimeline)
                    {
                        lsubwidth = LabelWidth - X;
                    }
                    if (lsubwidth > 20)
                    {
                        if (lContainsFocus)
                        {
                            lmeasure = Art.DrawBoldTextInCenterLeft(e.Graphics, " " + SubText, Art.PanelTitleHeight * 0.55f, ArtColors.CurrentGUI.PanelActiveTextBrush, new HCRectangle(X, lBox.Top, lsubwidth, lBox.Height));
                        }
                        else
                        {
                            lmeasure = Art.DrawBoldTextInCenterLeft(e.Graphics, " " + SubText, Art.PanelTitleHeight * 0.55f, ArtColors.CurrentGUI.PanelInactiveTextBrush, new HCRectangle(X, lBox.Top, lsubwidth, lBox.Height));
                        }
                    }
                }

                if (!Single)
                {
                    if (lContainsFocus)
                    {
                        e.Graphics.DrawRectangle(ArtColors.FocusPen, new HCRectangle(0, 0, Width - 1, Height - 1));
                    }
                }
            }
            // The drop frame is drawn even when the title row is not.
            if (ShowDrop)
            {
                e.Graphics.DrawRectangle(Art.DropPen, new HCRectangle(0, 0, Width - 1, Height - 1));
            }
            base.OnRender(e);
        }
    }
	#endregion Declarations ______________________________________
} // namespace
