/*
 * Draws a clickable button showing either an image or a vector symbol over a state-dependent
 * background, and turns mouse and Return key input into Click events or a popup menu. When a menu
 * is assigned, release asks OnShowMenu whether to show it and then opens it centred on the button
 * instead of raising Click. In repeat mode, pressing raises Click at once and a timer keeps
 * raising it every 100 ms on the UI thread until release. Language changes refresh the help text
 * through a subscription that Dispose removes.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class PanelButton: HCControl
	{
		public event BoolObjectObject OnShowMenu;
		public event VObject Click;

		private LangText MyHelp;
		private bool MyPressed;
		private HCImage MyImage;
		private string MyId;
		private bool MyOver;
		private bool MyRepeat;
		private PopupMenu MyMenu;
		private Symbols MySymbol;
		private HCSafeTimer MyTimer;

		public PanelButton()
		{
			Selectable = true;
			BackColor = HCColors.Transparent;
			Cursor = HCCursor.Hand;
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
		}

		public bool Repeat
		{
			get { return MyRepeat; }
			set { MyRepeat = value; }
		}

		public Symbols Symbol
		{
			get { return MySymbol; }
			set { MySymbol = value; }
		}

		public PopupMenu Menu
		{
			get { return MyMenu; }
			set { MyMenu = value; }
		}

		public override void Dispose()
		{
			DrarevexSettings.OnLanguageChanged -= new VEmpty(HippoSettings_OnLanguageChanged);

			base.Dispose();
		}

		void HippoSettings_OnLanguageChanged()
		{
			MyHelp.Refresh();
		}

		public LangText Help
		{
			get { return MyHelp; }
			set
			{
				if (value != MyHelp)
				{
					MyHelp = value;
					if (!MyHelp.IsEmpty)
						Tip = new HCTooltip(value);
				}
			}
		}

		public string Id
		{
			get { return MyId; }
			set { MyId = value; }
		}

		protected override void OnGotFocus()
		{
			Invalidate();
		}

		protected override void OnLostFocus()
		{
			Invalidate();
		}

		public HCImage Image
		{
			get { return MyImage; }
			set { MyImage = value; }
		}

		public override void OnMouseEnter()
		{
			MyOver = true;
			Invalidate();
		}

		public override void OnMouseLeave()
		{
			MyOver = false;
			Invalidate();
		}

		public override void OnMouseDown(HCMouseEvent e)
		{
			Focus();
			Pressed = true;
			Rendering = false;
			Invalidate();

			// Repeat buttons fire on press, not on release, so OnMouseUp only stops their timer.
			if (Repeat)
			{
				StartTimer();
				if (Click != null)
					Click(this);
			}

			Rendering = true;
		}

		public override void OnMouseUp(HCMouseEvent e)
		{
			if (Repeat)
				StopTimer();

			Pressed = false;
			Rendering = false;
			Invalidate();

			if (MyMenu == null)
			{
				if (!Repeat && Click != null)
					Click(this);
			}
			else
			{
				var Continue = true;
				// A handler returning false suppresses the menu; with no handler attached, the
				// menu is shown.
				if (OnShowMenu != null)
					Continue = OnShowMenu(this, MyMenu);

				if (Continue)
					Controls.HostControl.ShowPopup(MyMenu, this, new HCPoint(Width / 2, Height / 2));
			}

			Rendering = true;
		}

		void StartTimer()
		{
			if (MyTimer == null)
				MyTimer = new HCSafeTimer(new VObject(OnTick), 100, 100);
		}

		void StopTimer()
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
		}

		void OnTick(object state)
		{
			// Timer callbacks may arrive off the UI thread, so Click is raised on the control's
			// thread.
			if (InvokeRequired)
				Invoke(new VEmpty(TSTick));
			else
				TSTick();
		}

		void TSTick()
		{
			if (Click != null)
				Click(this);
		}

		bool Pressed
		{
			get { return MyPressed; }
			set { MyPressed = value; }
		}

		public override void OnKeyDown(HCKeyEvent e)
		{
			if (e.Key.IsReturn)
			{
				Pressed = true;
				Invalidate();
			}
			
			base.OnKeyDown(e);
		}

		public override void OnKeyUp(HCKeyEvent e)
		{
			// Keyboard activation acts on release of Return, like the mouse path, but raises Click
			// once with no repeat.
			if (e.Key.IsReturn)
			{
				Pressed = false;

				if (MyMenu == null)
				{
					if (Click != null)
						Click(this);
				}
				else
				{
					var Continue = true;
					if (OnShowMenu != null)
						Continue = OnShowMenu(this, MyMenu);
					
					if (Continue)
						Controls.HostControl.ShowPopup(MyMenu, this, new HCPoint(Width / 2, Height / 2));
				}

				Invalidate();
			}
		}

		public override void OnRender(HCEvent e)
		{			
			var Rect = new HCRectangle(0, 0, Width, Height);
			var SymbolRect = new HCRectangle();

			// The symbol square is 85% of the height, centred. For example, a 40x20 button gives A
			// = 17 and a 16x16 rect at (11, 1).
			var A = Tools.RoundDouble(Rect.Height * (float)0.85);
			SymbolRect = new HCRectangle(Rect.Left + (Rect.Width - A) / 2, Rect.Top + (Rect.Height - A) / 2, A - 1, A - 1);
			
			if (Enabled)
			{
				// A background is drawn only when enabled and pressed, focused or hovered, with
				// pressed first; otherwise the transparent back colour shows through.
				if (Pressed)
					Art.DrawButton(e.Graphics, Rect, PushButtonState.Pressed);
				else if (Focused)
					Art.DrawButton(e.Graphics, Rect, PushButtonState.Focus);
				else if (MyOver)
					Art.DrawButton(e.Graphics, Rect, PushButtonState.Normal);
			}
			
			if (SymbolRect.Width > 0)
			{
				if (Image != null)
				{
					if (Enabled)
						e.Graphics.DrawImage(Image, SymbolRect);
					else
						Art.DrawImageDisabled(e.Graphics, Image, SymbolRect);
				}
				else
				{
					if (Symbol != 0)
						e.Graphics.FillPath(ArtColors.GetTextBrush(MyOver || Focused, MyPressed, !Enabled), ArtSymbols.Get(Symbol, SymbolRect));
				}
			}
		}
	}
}
