/*
 * Draws the header row for a scene's script frames on the timeline and gives it a popup menu. The
 * menu opens from the More button, a right click, Enter or the Apps key, and offers copy and paste
 * of frames, moving the selected script frame by one frame, and shifting every script frame at or
 * after the current time by one. Selection, current time and undo come from the shared
 * LocalChange.Get(MyMovie) state. Each time change is recorded with Undo.ChangeProperty before the
 * value is modified. Pasting, and the change after moving a single frame, are passed on through
 * the OnPasteFrames and OnFramesChanged events.
 */
#region Using Directives

using System.Collections.Generic;

using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;

#endregion

namespace DalraNia.Controls
{
    class TimelineScript : HCControl
    {
        #region Events

        public event VEmpty OnFramesChanged;
        public event VEmpty OnPasteFrames;
        #endregion

        #region Event Handling
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            // Ctrl+Alt+Right and Ctrl+Alt+Left do the same as the Insert Time and Remove Time menu
            // items. Returning true stops the key from being processed further.
            if (keyData == ShortcutKey.ControlAltRight)
            {
                InsertTime();
                return true;
            }
            else if (keyData == ShortcutKey.ControlAltLeft)
            {
                RemoveTime();
                return true;
            }
            return base.ProcessCmdKey(keyData);
        }
        public override void Dispose()
        {
            // Unhooks the handler attached in the constructor before the base class disposes the
            // children.
            MyMenuButton.Click -= MyMenuButton_Click;
            base.Dispose();
        }
        #endregion

        #region Private Members
        private string MyIcon;
        private FlatButton MyMenuButton;
        private bool MyPressed;
        private ISceneHolder MyMovie;
        private bool MyOver;
        private PopupMenu MySpriteMenu;
        #endregion

        #region Constructor

        public TimelineScript(ISceneHolder NewMovie)
        {
            MyMovie = NewMovie;
            Selectable = true;
            MyMenuButton = new FlatButton();
            MyMenuButton.Symbol = Symbols.More;
            MyMenuButton.Click += MyMenuButton_Click;
            Controls.Add(MyMenuButton);
            // The order is the one ShowSpriteMenu addresses by index: copy, paste, increase and
            // decrease time first.
            MySpriteMenu = new PopupMenu();
            MySpriteMenu.AddItem(new HCMenuItem("~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), OnSpriteMenuPress));
            MySpriteMenu.AddItem(new HCMenuItem("~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), OnSpriteMenuPress));
            MySpriteMenu.AddItem(new HCMenuItem("~IncreaseTime", "IncreaseTime", ImageManager.Get("AddTime"), OnSpriteMenuPress));
            MySpriteMenu.AddItem(new HCMenuItem("~DecreaseTime", "DecreaseTime", ImageManager.Get("RemoveTime"), OnSpriteMenuPress));
            MySpriteMenu.AddItem(new HCMenuItem("~InsertTime", "InsertTime", ImageManager.Get("AddTime"), OnSpriteMenuPress));
            MySpriteMenu.AddItem(new HCMenuItem("~RemoveTime", "RemoveTime", ImageManager.Get("RemoveTime"), OnSpriteMenuPress));
        }

        #endregion

        #region Sprite Menu

        private void MyMenuButton_Click(object Value)
        {
            // When no script frame is selected, the first script becomes the selection, so the
            // time items below can be checked against a real frame.
            if (LocalChange.Get(MyMovie).SelectedFrame == null || LocalChange.Get(MyMovie).SelectedFrame.IsScript == false)
            {
                if (MyMovie.CurrentScene.Scripts.Count > 0)
                {
                    LocalChange.Get(MyMovie).SelectedFrame = MyMovie.CurrentScene.Scripts.GetFirstScript();
                }
            }
            ShowSpriteMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
        }

        /// <summary>
        /// Sets the visibility of menu items 0 to 3 from the current selection and clipboard, then
        /// shows the menu at X,Y in this control's coordinates. Items 4 and 5 keep whatever
        /// visibility they already have.
        /// </summary>
        private void ShowSpriteMenu(int X, int Y)
        {
            if (Visible == false)
            {
                return;
            }
            if (LocalChange.Get(MyMovie).SelectedLayer == null)
            {
                MySpriteMenu[0].Visible = false;
            }
            else
            {
                MySpriteMenu[0].Visible = (LocalChange.Get(MyMovie).SelectedFrame == null) ? false : true;
            }
            // If the clipboard check throws, Paste is simply hidden instead of the error reaching
            // the user.
            try
            {
                MySpriteMenu[1].Visible = HCClipboard.ContainsData("Hippo.Frames");
            }
            catch
            {
                MySpriteMenu[1].Visible = false;
            }

            if (LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame Prev = null;
                ITimelineFrame Next = null;
                ITimelineFrame SelectedFrame = LocalChange.Get(MyMovie).SelectedFrame;
                FrameScripts Infos = MyMovie.CurrentScene.Scripts;
                // Prev ends as the last earlier frame seen before the first later one, which stops
                // the loop. Worked example with times 2, 5 and 9 and 5 selected: Prev = 2 and Next
                // = 9. Increase shows because 9 > 6, and Decrease shows because 2 < 4. Another
                // frame at exactly the selected time matches neither branch.
                for (int i = 0; i < Infos.Count; ++i)
                {
                    if (SelectedFrame != Infos[i] && Infos[i].Time < SelectedFrame.Time)
                    {
                        Prev = Infos[i];
                    }
                    else if (SelectedFrame != Infos[i] && Infos[i].Time > SelectedFrame.Time)
                    {
                        Next = Infos[i];
                        break;
                    }
                }
                // Increase moves by one frame, so it only shows below TimeLineMaxFrame and when
                // the next frame is more than one frame away.
                MySpriteMenu[2].Visible = (SelectedFrame.Time < CommonSettings.TimeLineMaxFrame && (Next == null || Next.Time > SelectedFrame.Time + 1)) ? true : false;
                // Decrease needs a time above zero (0.001 allows for rounding) and more than one
                // frame of gap before the previous frame.
                MySpriteMenu[3].Visible = (SelectedFrame.Time > 0.001 && (Prev == null || Prev.Time < SelectedFrame.Time - 1)) ? true : false;
            }
            else
            {
                MySpriteMenu[2].Visible = false;
                MySpriteMenu[3].Visible = false;
            }
            Controls.HostControl.ShowPopup(MySpriteMenu, this, new HCPoint(X, Y));
        }

        /// <summary>
        /// Shifts every script frame at or after the current time one frame later. Nothing moves if
        /// the last frame in the list has already reached TimeLineMaxFrame. Worked example: at time
        /// 10 with scripts at 4, 10 and 15, the frames become 4, 11 and 16.
        /// </summary>
        private void InsertTime()
        {
            ScriptFrame[] After = GetFramesAfterTime();
            if (After.Length > 0 && After[After.Length - 1].Time < CommonSettings.TimeLineMaxFrame)
            {
                // The whole set is recorded as one undo step before any Time is changed, so undo
                // restores the old times.
                LocalChange.Get(MyMovie).Undo.ChangeProperty(After, "Time");
                for (int i = 0; i < After.Length; ++i)
                {
                    After[i].Time += 1;
                }
            }
        }

        /// <summary>
        /// Shifts the same set one frame earlier, but only when the first of them lies after the
        /// current time. This means there must be a free frame to close. Worked example: at time 10
        /// with scripts at 12 and 15, they become 11 and 14. A script exactly at 10 blocks the
        /// shift.
        /// </summary>
        private void RemoveTime()
        {
            ScriptFrame[] After = GetFramesAfterTime();
            if (After.Length > 0 && After[0].Time > LocalChange.Get(MyMovie).Time)
            {
                LocalChange.Get(MyMovie).Undo.ChangeProperty(After, "Time");
                for (int i = 0; i < After.Length; ++i)
                {
                    After[i].Time -= 1;
                }
            }
        }

        /// <summary>
        /// Collects the script frames whose Time is at or after the current time, in the scene's
        /// Scripts order. InsertTime and RemoveTime rely on that order when they read the first and
        /// last element.
        /// </summary>
        private ScriptFrame[] GetFramesAfterTime()
        {
            List<ScriptFrame> Before = new List<ScriptFrame>();
            for (int i = 0; i < MyMovie.CurrentScene.Scripts.Count; ++i)
            {
                if (MyMovie.CurrentScene.Scripts[i].Time >= LocalChange.Get(MyMovie).Time)
                {
                    Before.Add(MyMovie.CurrentScene.Scripts[i]);
                }
            }
            ScriptFrame[] After = new ScriptFrame[Before.Count];
            for (int i = 0; i < Before.Count; ++i)
            {
                After[i] = Before[i];
            }
            return After;
        }


        private void OnSpriteMenuPress(object Sender, string NewId)
        {
            Layer CurrentLayer = LocalChange.Get(MyMovie).SelectedLayer;
            HCForm Form = Controls.HostControl;
            switch (NewId)
            {
                case "InsertTime":
                    InsertTime();
                    break;

                case "RemoveTime":
                    RemoveTime();
                    break;

                // The selected frames go to the clipboard as XML under the same format name that
                // Paste checks. A failure is shown to the user rather than thrown.
                case "CopyFrames":
                    try
                    {
                        HCClipboard.SetData("Hippo.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                    }
                    catch (System.Exception E)
                    {
                        MessageForm.Show(this, E.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                    }
                    break;

                case "PasteFrames":
                    // This control only raises the event; the actual paste is done by whoever
                    // handles OnPasteFrames.
                    if (HCClipboard.ContainsData("Hippo.Frames") && OnPasteFrames != null)
                    {
                        OnPasteFrames();
                    }
                    break;

                case "IncreaseTime":
                    if (LocalChange.Get(MyMovie).SelectedFrame != null)
                    {
                        // Rendering is turned off while the time changes and listeners react, then
                        // turned back on, so the form draws once after the whole update.
                        Form.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.ChangeProperty(LocalChange.Get(MyMovie).SelectedFrame, "Time");
                        LocalChange.Get(MyMovie).SelectedFrame.Time += 1;
                        if (OnFramesChanged != null)
                        {
                            OnFramesChanged();
                        }
                        Form.Rendering = true;
                    }
                    break;

                case "DecreaseTime":
                    if (LocalChange.Get(MyMovie).SelectedFrame != null)
                    {
                        Form.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.ChangeProperty(LocalChange.Get(MyMovie).SelectedFrame, "Time");
                        LocalChange.Get(MyMovie).SelectedFrame.Time -= 1;
                        if (OnFramesChanged != null)
                        {
                            OnFramesChanged();
                        }
                        Form.Rendering = true;
                    }
                    break;
            }
        }
        #endregion

        #region Events

        protected override void OnGotFocus()
        {
            Invalidate();
        }

        protected override void OnLostFocus()
        {
            Invalidate();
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
            // A selected frame that has a Parent is not one of this row's scripts, so the first
            // script takes its place.
            if (LocalChange.Get(MyMovie).SelectedFrame == null || LocalChange.Get(MyMovie).SelectedFrame.Parent != null)
            {
                if (MyMovie.CurrentScene.Scripts.Count > 0)
                {
                    LocalChange.Get(MyMovie).SelectedFrame = MyMovie.CurrentScene.Scripts.GetFirstScript();
                }
            }
            Focus();
            Invalidate();
            // A null event, or any button other than right, counts as a press. Right opens the
            // menu at the pointer instead.
            if (e == null || e.Button != MouseButtons.Right)
            {
                Pressed = true;
            }
            else if(e.Button == MouseButtons.Right)
            {
                ShowSpriteMenu(e.X, e.Y);
            }
        }

        /// <summary>
        /// OnKeyUp passes null here when Enter is released, and this opens the menu at the More
        /// button's centre. Rendering is paused while the menu is built and shown.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {
            Pressed = false;
            HCForm F = null;
            if (Controls.HostControl != null)
            {
                F = Controls.HostControl;
            }
            if (F != null)
            {
                F.Rendering = false;
            }
            Invalidate();
            if (e == null)
            {
                ShowSpriteMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
            }
            else if (e.Button == MouseButtons.Right)
            {
                ShowSpriteMenu(e.X, e.Y);
            }
            if (F != null)
            {
                F.Rendering = true;
            }
        }

        public override void OnKeyDown(HCKeyEvent e)
        {
            // Enter gives the same pressed look as a mouse press, and its release opens the menu
            // through OnMouseUp.
            if (e.Key.IsReturn)
            {
                Pressed = true;
                Invalidate();
            }
            base.OnKeyDown(e);
        }

        public override void OnKeyUp(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                OnMouseUp(null);
            }
            else if (e.Key.IsApps)
            {
                ShowSpriteMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
            }
            base.OnKeyUp(e);
        }
        #endregion

        #region Public Interface


        private bool Pressed
        {
            get
            {
                return MyPressed;
            }
            set
            {
                MyPressed = value;
            }
        }

        public string Icon
        {
            get
            {
                return MyIcon;
            }
            set
            {
                MyIcon = value;
            }
        }

        protected override void OnResize()
        {
            // Keeps the More button square at the right edge, inset by 2 pixels. Worked example:
            // with a height of 24 the button sits at x = Width-22, y = 2, and is 20 by 20.
            MyMenuButton.Bounds = new HCRectangle(Width - Height + 2, 2, Height - 4, Height - 4);
        }

        public override void OnRender(HCEvent e)
        {
            int x = 0;
            // Background by priority: pressed, then focused, then hover, otherwise a flat window
            // fill.
            if (Pressed)
            {
                Art.DrawRecButton(e.Graphics, new HCRectangle(0, 0, Width - 1, Height - 1), PushButtonState.Pressed);
            }
            else if (Focused)
            {
                Art.DrawRecButton(e.Graphics, new HCRectangle(0, 0, Width - 1, Height - 1), PushButtonState.Normal);
            }
            else if (MyOver)
            {
                Art.DrawRecButton(e.Graphics, new HCRectangle(0, 0, Width - 1, Height - 1), PushButtonState.Over);
            }
            else
            {
                e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, new HCRectangle(0, 0, Width - 1, Height - 1));
            }
            // The bottom and right border lines separate this row from its neighbours on the
            // timeline.
            e.Graphics.DrawLine(ArtColors.BorderPen, 0, Height - 1, Width, Height - 1);
            e.Graphics.DrawLine(ArtColors.BorderPen, Width - 1, 0, Width - 1, Height);
            Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Script"), new HCRectangle(x, 2, Height - 6, Height - 6), 2);
            x += Height - 4;
            // The label starts at x = Height, to the right of the icon square. Its colour is
            // highlighted while the row has hover or focus.
            Art.DrawTextInCenterLeft(e.Graphics, Lang.Get("Script"), Art.TextHeight, ArtColors.GetTextBrush((MyOver || Focused), Pressed, false), new HCRectangle(Height, 0, Width - Height, Height));
            x += Height - 2;
            base.OnRender(e);
        }
        #endregion
    }
}
