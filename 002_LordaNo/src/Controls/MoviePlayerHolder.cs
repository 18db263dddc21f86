/*
 * Hosts one MoviePlayer inside a clipped container. In the two document scale modes it sizes the
 * player to fill one dimension while keeping the movie's aspect ratio, and shows a scrollbar for
 * the other dimension. The Control and Scale setters both end in OnResize, which recomputes the
 * player size, scrollbar bounds and scroll range. Scrollbar value changes move the player by the
 * negated value. In any other mode the scrollbar is hidden and the player simply takes the
 * holder's size.
 */
using PeldeLia;
using LordaNo.Animation;
using System.Collections.Generic;
using System.Drawing;

namespace LordaNo.Controls {
  public class MoviePlayerHolder : HCControl {
    private MoviePlayer MyControl;
    private ScrollPlus MyScroll = new ScrollPlus();
    private MovieScale MyScale;
    public MoviePlayerHolder() {
      ClipBounds = true;
      IsSolid = true;
      Controls.Add(MyScroll);
      MyScroll.Visible = false;
      MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
    }
    /// <summary>
    /// Shifts the player by the negated scroll value, so a value of 50 in vertical mode sets Top to
    /// -50 and clips the top 50 pixels away; other modes leave the player where it is.
    /// </summary>
    private void MyScroll_OnValueChanged(object Value) {
      switch (MyScale) {
        case MovieScale.VerticalDocument: MyControl.Top = -MyScroll.Value; break;
        case MovieScale.HorizontalDocument: MyControl.Left = -MyScroll.Value; break;
      }
    }
    /// <summary>
    /// Only the axis that matches the current mode is applied and the other argument is ignored;
    /// outside the document modes both calls do nothing.
    /// </summary>
    public void ScrollBy(int X, int Y) {
      switch (MyScale) {
        case MovieScale.VerticalDocument: MyScroll.Value += Y; break;
        case MovieScale.HorizontalDocument: MyScroll.Value += X; break;
      }
    }
    public void ScrollTo(int X, int Y) {
      switch (MyScale) {
        case MovieScale.VerticalDocument: MyScroll.Value = Y; break;
        case MovieScale.HorizontalDocument: MyScroll.Value = X; break;
      }
    }
    /// <summary>
    /// The old player is removed from Controls before the new one is added, so the holder never has
    /// two players; null just clears it, and OnResize refits whatever remains.
    /// </summary>
    public MoviePlayer Control {
      get { return MyControl; }
      set {
        if (MyControl != null) Controls.Remove(MyControl);
        MyControl = value;
        if (MyControl != null) Controls.Add(MyControl);
        OnResize();
      }
    }
    /// <summary>
    /// Switching mode puts the player and the scroll value back at 0 so no offset from the previous
    /// mode carries over.
    /// </summary>
    public MovieScale Scale {
      get { return MyScale; }
      set {
        MyScale = value;
        if (MyControl != null) {
          MyControl.Left = 0;
          MyControl.Top = 0;
        }
        MyScroll.Value = 0;
        MyScroll.Visible = (MyScale == MovieScale.VerticalDocument || MyScale == MovieScale.HorizontalDocument);
        OnResize();
      }
    }
    /// <summary>
    /// Vertical example: holder 400 wide, scrollbar 16, movie 640x480 gives a player 384 wide and
    /// 384*0.75 = 288 high; the scroll range is player height minus holder height, and a player no
    /// taller than the holder gets range 0 and Top 0.
    /// </summary>
    protected override void OnResize() {
      if (MyControl != null) {
        switch (MyScale) {
          case MovieScale.VerticalDocument:
            int W = Tools.VScrollWidth;
            MyControl.Size = new HCSize(Size.Width - W, (int)((Size.Width - W) * (((double)MyControl.Movie.Height) / ((double)MyControl.Movie.Width))));
            MyScroll.Bounds = new HCRectangle(Size.Width - W, 0, W, Size.Height);
            int temp = MyControl.Height - Size.Height;
            if (temp > 0) {
              MyScroll.Maximum = temp;
            } else {
              MyScroll.Maximum = 0;
              MyControl.Top = 0;
            }
            break;
          case MovieScale.HorizontalDocument:
            int H = Tools.HScrollHeight;
            // Width is the available height divided by height/width, so 284 available pixels with
            // a 640x480 movie give 284/0.75 = 378.
            MyControl.Size = new HCSize((int)((Size.Height - H) / (((double)MyControl.Movie.Height) / ((double)MyControl.Movie.Width))), Size.Height - H);
            MyScroll.Bounds = new HCRectangle(0, Size.Height - H, Size.Width, H);
            int temp2 = MyControl.Width - Size.Width;
            if (temp2 > 0) {
              MyScroll.Maximum = temp2;
            } else {
              MyScroll.Maximum = 0;
              MyControl.Left = 0;
            }
            break;
          default:
            MyControl.Size = Size; break;
        }
      }
    }
  }
}
