/*
 * Draws a horizontal slider: a dark track, a blue filled part, a round handle and an optional
 * label at its left. Value can be set by clicking, by dragging, or by the left and right keys.
 * Each of those user actions raises OnSelect, but setting Value from code does not. Value is
 * always clamped to the range 0..Max. SetPos and OnRender each compute the same track rectangle on
 * their own, so a layout change must be made in both.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Menus;
using System.Drawing;

namespace LordaNo.Controls {
  public class MovieProgress : HCControl {
    private double MyMax = 100;
    private double MyValue;
    private bool MyOver;
    private bool MyShowText = true;
    private bool MyShowTime;
    private bool MyShowSeconds;
    public MovieProgress() {
      Selectable = true;
    }
    public event VDouble OnSelect;
    public override void OnMouseEnter() {
      MyOver = true;
      Invalidate();
    }
    public override void OnMouseLeave() {
      MyOver = false;
      Invalidate();
    }
    protected override void OnLostFocus() {
      Invalidate();
    }
    protected override void OnGotFocus() {
      Invalidate();
    }
    public bool ShowText {
      get { return MyShowText; }
      set { MyShowText = value; }
    }
    public bool ShowTime {
      get { return MyShowTime; }
      set { MyShowTime = value; }
    }
    public bool ShowSeconds {
      get { return MyShowSeconds; }
      set { MyShowSeconds = value; }
    }
    /// <summary>
    /// Steps by 1 in either direction; OnSelect fires even when clamping leaves the value
    /// unchanged, for example when Right is pressed at Max.
    /// </summary>
    public override bool ProcessCmdKey(ShortcutKey keyData) {
      if (keyData.IsRight) {
        Value += 1;
        if (OnSelect != null) OnSelect(Value);
        return true;
      }
      if (keyData.IsLeft) {
        Value -= 1;
        if (OnSelect != null) OnSelect(Value);
        return true;
      }
      return false;
    }
    /// <summary>
    /// Example with Height 30, Width 200 and no label: margin 9, h = 29-18 = 11, track left 5 and
    /// width 188, so X = 99 maps to (99-5)/188 = 0.5 of Max, which is 50 when Max is 100. The
    /// result is clamped, and OnSelect fires only if the value changed.
    /// </summary>
    private void SetPos(int X) {
      int w = 0;
      if (ShowText) w = (int)(Art.TextHeight * 3.5);
      int margin = (int)(Height * 0.33);
      int h = (Height - 1) - margin - margin;
      HCRectangle r = new HCRectangle(w + (h / 2), margin, Width - 1 - w - h, h);
      double temp = Max * ((X - r.Left) / ((float)r.Width));
      if (temp < 0) temp = 0;
      if (temp > Max) temp = Max;
      if (temp != Value) {
        Value = temp;
        if (OnSelect != null) OnSelect(temp);
      }
    }
    public override void OnMouseDrag(HCMouseEvent e) {
      SetPos(e.X);
    }
    public override void OnMouseDown(HCMouseEvent e) {
      SetPos(e.X);
      base.OnMouseDown(e);
    }
    /// <summary>
    /// Lowering Max pulls a larger current value down to it directly, without a redraw.
    /// </summary>
    public double Max {
      get { return MyMax; }
      set {
        if (MyValue > value) MyValue = value;
        MyMax = value;
      }
    }
    /// <summary>
    /// Equal values skip the redraw; a redraw happens only once the control has a host, and it goes
    /// through Invoke when the setter runs on another thread.
    /// </summary>
    public double Value {
      get { return MyValue; }
      set {
        if (value < 0) value = 0;
        if (value > Max) value = Max;
        if (MyValue != value) {
          MyValue = value;
          if (Controls.HostControl != null) {
            if (InvokeRequired) {
              Invoke(new VEmpty(Invalidate));
            } else {
              Invalidate();
            }
          }
        }
      }
    }
    /// <summary>
    /// The filled width is (track width - track height) * Value/Max, so the handle centre stays
    /// inside the track; with a track of 188 by 11 and Value 25 of 100 it is 177*0.25, about 44.
    /// Max 0 draws an empty fill, and a disabled control draws nothing. The handle is white while
    /// the mouse is over the control and red otherwise.
    /// </summary>
    public override void OnRender(HCEvent e) {
      int w = 0;
      if (ShowText) w = (int)(Art.TextHeight * 3.5);
      int margin = (int)(Height * 0.33);
      int h = (Height - 1) - margin - margin;
      HCRectangle r = new HCRectangle(w + (h / 2), margin, Width - 1 - w - h, h);
      int ch = (int)(Height * 0.75);
      double percent = 0;
      if (Max > 0) percent = ((float)MyValue / (float)Max);
      int change = Tools.RoundDouble((r.Width - r.Height) * percent);
      HCRectangle button = new HCRectangle(r.Left + change - (r.Height / 2) - 1, r.Top - 1, r.Height + 2, r.Height + 2);
      margin = (int)(ch * 0.2);
      if (Enabled) {
        e.Graphics.FillFlatRectangle(HCBrush.DarkerGray, r);
        e.Graphics.FillFlatRectangle(IconColors.BlueBrush, new HCRectangle(r.Left, r.Top, change, r.Height));
        if (MyOver) e.Graphics.FillEllipse(HCBrush.White, button); else e.Graphics.FillEllipse(IconColors.RedBrush, button);
        if (ShowText) {
          // Label precedence is seconds, then m:ss, then whole counts when Max is over 10, then
          // the compact decimal form; with ShowTime, a Value of 125.7 gives 2 minutes and 5
          // seconds, shown as "2:05".
          if (ShowSeconds) {
            Art.DrawTextInCenter(e.Graphics, ((int)Value).ToString(), Art.TextHeight, HCBrush.White, new HCRectangle(0, 0, w, Height));
          } else if (ShowTime) {
            int Mins = (int)Math.Floor(Value / 60);
            int Secs = (int)Math.Floor(Value - (Mins * 60));
            string Result = Mins + ":" + string.Format("{0:00}", Secs);
            Art.DrawTextInCenter(e.Graphics, Result, Art.TextHeight, HCBrush.White, new HCRectangle(0, 0, w, Height));
          } else if (Max > 10) {
            Art.DrawTextInCenter(e.Graphics, ((int)Math.Floor(Value)) + "/" + ((int)Math.Ceiling(Max)), Art.TextHeight, HCBrush.White, new HCRectangle(0, 0, w, Height));
          } else {
            Art.DrawTextInCenter(e.Graphics, ToDoubleOrInt(Value) + "/" + ToDoubleOrInt(Max), Art.TextHeight, HCBrush.White, new HCRectangle(0, 0, w, Height));
          }
        }
      }
    }
    /// <summary>
    /// Formats to one decimal, then strips a trailing zero and dot: 2.0 gives "2", 2.5 stays "2.5",
    /// and 0.04 rounds to "0.0" and ends as "0".
    /// </summary>
    public static string ToDoubleOrInt(double Value) {
      string temp = string.Format("{0:F1}", Value);
      if (temp.EndsWith("0")) {
        temp = temp.Substring(0, temp.Length - 1);
        if (temp.EndsWith(".")) temp = temp.Substring(0, temp.Length - 1);
      }
      return temp;
    }
  }
}
