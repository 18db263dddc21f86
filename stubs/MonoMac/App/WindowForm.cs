// Stand-in for MonoMac (AppKit): the WinForms Form behind an NSWindow. It paints the window's view
// tree and turns WinForms mouse and key input into NSEvents for NSWindow.SendEvent.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MonoMac.AppKit
{
	internal class WindowForm : Form
	{
		readonly NSWindow Window;
		internal bool InPaint;
		bool CommandDown, SkipKeyPress;
		Keys PendingKey = Keys.None, PendingModifiers;
		readonly Dictionary<Keys, string> KeyChars = new Dictionary<Keys, string>();
		int Clicks;
		DateTime LastDown;
		Point LastDownAt;

		public WindowForm(NSWindow NewWindow)
		{
			Window = NewWindow;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			StartPosition = FormStartPosition.Manual;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			InPaint = true;
			try { Window.ContentView.PaintTree(e.Graphics, e.ClipRectangle, ClientRectangle); }
			finally { InPaint = false; }
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			if (Window.ContentView != null) Window.ContentResized();
		}

		protected override void OnResizeBegin(EventArgs e) { Window.LiveResize = true; base.OnResizeBegin(e); }
		protected override void OnResizeEnd(EventArgs e) { Window.LiveResize = false; base.OnResizeEnd(e); }
		protected override void OnActivated(EventArgs e) { base.OnActivated(e); Window.BecomeKey(); }
		protected override void OnDeactivate(EventArgs e) { base.OnDeactivate(e); Window.ResignKey(); }

		/// <summary>The close box asks the window (WindowShouldClose) instead of closing the Form.</summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.CloseReason != CloseReason.UserClosing) return;
			e.Cancel = true;
			Window.PerformClose(Window);
		}

		NSEventModifierMask Flags(Keys Modifiers)
		{
			NSEventModifierMask M = 0;
			if ((Modifiers & Keys.Shift) != 0) M |= NSEventModifierMask.ShiftKeyMask;
			if ((Modifiers & Keys.Control) != 0) M |= NSEventModifierMask.ControlKeyMask;
			if ((Modifiers & Keys.Alt) != 0) M |= NSEventModifierMask.AlternateKeyMask;
			if (CommandDown) M |= NSEventModifierMask.CommandKeyMask;
			return M;
		}

		// A window a modal session has disabled takes no events, as in Cocoa (Mono still hands it clicks).
		void Mouse(MouseEventArgs e, NSEventType Left, NSEventType Right)
		{
			if (!Enabled) return;
			NSEventType Type = e.Button == MouseButtons.Right ? Right : Left;
			NSEvent Event = new NSEvent(Type, Window, new PointF(e.X, Window.ContentView.Frame.Height - e.Y), Flags(ModifierKeys));
			Event.ClickCount = Clicks;
			Window.SendEvent(Event);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right) return;
			Size Slop = SystemInformation.DoubleClickSize;
			bool Again = (DateTime.Now - LastDown).TotalMilliseconds <= SystemInformation.DoubleClickTime
				&& Math.Abs(e.X - LastDownAt.X) <= Slop.Width && Math.Abs(e.Y - LastDownAt.Y) <= Slop.Height;
			Clicks = Again ? Clicks + 1 : 1;
			LastDown = DateTime.Now;
			LastDownAt = e.Location;
			Mouse(e, NSEventType.LeftMouseDown, NSEventType.RightMouseDown);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right) Mouse(e, NSEventType.LeftMouseUp, NSEventType.RightMouseUp);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right) Mouse(e, NSEventType.LeftMouseDragged, NSEventType.RightMouseDragged);
			else if (e.Button == MouseButtons.None && Window.AcceptsMouseMovedEvents) Mouse(e, NSEventType.MouseMoved, NSEventType.MouseMoved);
		}

		// Every key reaches OnKeyDown, Tab and arrows too, as all keys reach a Cocoa window.
		protected override bool IsInputKey(Keys keyData) { return true; }
		protected override bool ProcessDialogKey(Keys keyData) { return false; }

		static NSEventModifierMask ModifierOf(Keys Key)
		{
			switch (Key)
			{
				case Keys.ShiftKey: return NSEventModifierMask.ShiftKeyMask;
				case Keys.ControlKey: return NSEventModifierMask.ControlKeyMask;
				case Keys.Menu: return NSEventModifierMask.AlternateKeyMask;
				case Keys.LWin: case Keys.RWin: return NSEventModifierMask.CommandKeyMask;
				default: return 0;
			}
		}

		void SendKey(NSEventType Type, Keys Key, NSEventModifierMask Modifiers, string Chars)
		{
			if (!Enabled) return;
			NSEvent Event = new NSEvent(Type, Window, PointF.Empty, Modifiers);
			Event.KeyCode = NSEvent.MacKeyCode(Key);
			Event.Characters = Event.CharactersIgnoringModifiers = Chars;
			Window.SendEvent(Event);
		}

		/// <summary>
		/// Modifier keys become FlagsChanged. Keys that type text wait for OnKeyPress to learn their
		/// character; the others (arrows, function keys, or keys held with Control, Option or Command)
		/// are sent at once with the character Cocoa gives them.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			Keys Key = e.KeyCode;
			NSEventModifierMask Modifier = ModifierOf(Key);
			if (Modifier != 0)
			{
				if (Modifier == NSEventModifierMask.CommandKeyMask) CommandDown = true;
				SendKey(NSEventType.FlagsChanged, Key, Flags(e.Modifiers) | Modifier, string.Empty);
				return;
			}
			if (PendingKey != Keys.None) SendKey(NSEventType.KeyDown, PendingKey, Flags(e.Modifiers), string.Empty);
			PendingKey = Keys.None;
			char C = NSEvent.FixedChar(Key);
			if (C == '\0' && (e.Control || e.Alt || CommandDown)) C = NSEvent.PlainChar(Key, e.Shift);
			if (C == '\0')
			{
				PendingKey = Key;
				PendingModifiers = e.Modifiers;
				return;
			}
			SkipKeyPress = true;
			KeyChars[Key] = C.ToString();
			SendKey(NSEventType.KeyDown, Key, Flags(e.Modifiers), C.ToString());
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			e.Handled = true;
			if (SkipKeyPress)
			{
				SkipKeyPress = false;
				return;
			}
			if (PendingKey == Keys.None) return;
			Keys Key = PendingKey;
			PendingKey = Keys.None;
			KeyChars[Key] = e.KeyChar.ToString();
			SendKey(NSEventType.KeyDown, Key, Flags(PendingModifiers), e.KeyChar.ToString());
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			Keys Key = e.KeyCode;
			NSEventModifierMask Modifier = ModifierOf(Key);
			if (Modifier != 0)
			{
				if (Modifier == NSEventModifierMask.CommandKeyMask) CommandDown = false;
				SendKey(NSEventType.FlagsChanged, Key, Flags(e.Modifiers) & ~Modifier, string.Empty);
				return;
			}
			SkipKeyPress = false;
			if (PendingKey == Key) SendKey(NSEventType.KeyDown, Key, Flags(e.Modifiers), string.Empty);
			if (PendingKey == Key) PendingKey = Keys.None;
			string Chars;
			if (!KeyChars.TryGetValue(Key, out Chars)) Chars = string.Empty;
			SendKey(NSEventType.KeyUp, Key, Flags(e.Modifiers), Chars);
		}
	}
}
