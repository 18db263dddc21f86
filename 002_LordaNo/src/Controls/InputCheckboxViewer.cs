/*
 * Shows one InputCheckbox, which may behave as an option box, and turns pointer and keyboard input
 * into the events Focus, Blur, Change and KeyPressed. Nearly every handler does nothing while the
 * model is ReadOnly, and the Checked setter ignores writes then. OnMouseMove stores the result of
 * its hit test in the cursor, and OnMouseUp and OnRender read the cursor back to decide whether
 * the pointer is over the box. Drawing is handed entirely to PNGRender.DrawCheckbox.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using LordaNo.Animation;
using PeldeLia.Menus;
using LordaNo.Utilities;
using LordaNo.CustomValues;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using Keys = System.Windows.Forms.Keys;

namespace LordaNo.Controls
{
    /// <summary>
    /// Viewer for an Input Checkbox
    /// </summary>
    public class InputCheckboxViewer : HCControl
    {
        private VObject MyFocus;
        private VObject MyBlur;
        private VObject MyChange;
        private VObjectInt MyKeyPressed;
        private string MyScriptId;
        private string MyContent;
        private int MyScene;
        private bool MyOver;
        private bool MyChecked;
        private double MyZoomY = 1;
        private HCColor MyBorderColor = HCColors.DarkGray;
        private InputCheckbox MyInputCheckbox;


        public InputCheckboxViewer(InputCheckbox NewInputCheckbox, int NewScene)
        {
            MyScene = NewScene;
            // The control takes focus only when the model asks for focus or for the native look.
            Selectable = NewInputCheckbox.UseFocus || NewInputCheckbox.UseNativeStyle;
            MyInputCheckbox = NewInputCheckbox;
            // The checked state and the content are copied from the model once, so later changes
            // through the viewer do not write back to the InputCheckbox.
            MyChecked = MyInputCheckbox.Checked;
            MyContent = MyInputCheckbox.Content;

            // A tooltip is created only for non-empty tooltip text.
            if (!String.IsNullOrEmpty(MyInputCheckbox.Tooltip))
            {
                Tip = new HCTooltip(new LangText(MyInputCheckbox.Tooltip));
            }
        }

        /// <summary>
        /// Occurs when focused.
        /// </summary>
        public event VObject OnFocus
        {
            add { this.MyFocus = (VObject)Delegate.Combine(this.MyFocus, value); }
            remove { this.MyFocus = (VObject)Delegate.Remove(this.MyFocus, value); }
        }

        /// <summary>
        /// Occurs when not focused.
        /// </summary>
        public event VObject OnBlur
        {
            add { this.MyBlur = (VObject)Delegate.Combine(this.MyBlur, value); }
            remove { this.MyBlur = (VObject)Delegate.Remove(this.MyBlur, value); }
        }

        /// <summary>
        /// Occurs value was changed.
        /// </summary>
        public event VObject OnChange
        {
            add { this.MyChange = (VObject)Delegate.Combine(this.MyChange, value); }
            remove { this.MyChange = (VObject)Delegate.Remove(this.MyChange, value); }
        }


        /// <summary>
        /// Occurs when a key is pressed.
        /// </summary>
        public event VObjectInt OnKeyPressed
        {
            add { this.MyKeyPressed = (VObjectInt)Delegate.Combine(this.MyKeyPressed, value); }
            remove { this.MyKeyPressed = (VObjectInt)Delegate.Remove(this.MyKeyPressed, value); }
        }

        /// <summary>
        /// Clears the field directly: it skips the ReadOnly check, the repaint and the Change event
        /// that the Checked setter performs.
        /// </summary>
        public void UnCheck()
        {
            MyChecked = false;
        }

        public int Scene
        {
            get { return MyScene; }
        }

        public bool Option
        {
            get { return MyInputCheckbox.Option; }
        }

        public string OptionGroup
        {
            get { return MyInputCheckbox.OptionGroup; }
        }
       
        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        public string Content
        {
            get { return MyContent; }
            set { MyContent = value; }
        }

        public override void OnMouseEnter()
        {
            // Hover is tracked and the base handler is called only when the box is editable.
            if (!MyInputCheckbox.ReadOnly)
            {
                MyOver = true;
                Invalidate();
                base.OnMouseEnter();
            }
        }

        public override void OnMouseLeave()
        {
            if (!MyInputCheckbox.ReadOnly)
            {
                MyOver = false;
                Invalidate();
                base.OnMouseLeave();
            }
        }

        public InputCheckbox InputCheckbox
        {
            get { return MyInputCheckbox; }
        }

        /// <summary>
        /// Works on a copy of the key so that the caller's object keeps its modifiers. Removing
        /// modifiers makes Shift+Enter count as Enter. Only Enter and Escape are reported, as their
        /// Keys values, and the method returns false whatever the key is.
        /// </summary>
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            if (!MyInputCheckbox.ReadOnly)
            {
                keyData = keyData.Duplicate();
                keyData.RemoveModifiers();
                switch (keyData.GetFirstKey())
                {
                    case Keys.Enter:
                        if (!MyInputCheckbox.ReadOnly)
                        {
                            if (MyKeyPressed != null)
                            {
                                MyKeyPressed(this, Convert.ToInt32(Keys.Enter));
                            }
                        }
                        break;
                    case Keys.Escape:
                        if (!MyInputCheckbox.ReadOnly)
                        {
                            if (MyKeyPressed != null)
                            {
                                MyKeyPressed(this, Convert.ToInt32(Keys.Escape));
                            }
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the character code through KeyPressed; typing 'a' reports 97.
        /// </summary>
        public override void OnKeyPress(HCKeyEvent e)
        {
            if (!MyInputCheckbox.ReadOnly)
            {
                if (MyKeyPressed != null)
                {
                    MyKeyPressed(this, Convert.ToInt32(e.KeyChar));
                }
            }
        }

        /// <summary>
        /// The Blur and Focus events are raised only for an editable box.
        /// </summary>
        protected override void OnLostFocus()
        {
            if (!MyInputCheckbox.ReadOnly)
            {
                Invalidate();
                if (MyBlur != null)
                {
                    MyBlur(this);
                }
            } 
        }

        protected override void OnGotFocus()
        {
            if (!MyInputCheckbox.ReadOnly)
            {
                Invalidate();
                if (MyFocus != null)
                {
                    MyFocus(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the border color.
        /// </summary>
        public HCColor BorderColor
        {
            get { return MyBorderColor; }
            set { MyBorderColor = value; }
        }

        public double ZoomY
        {
            get { return MyZoomY; }
            set { MyZoomY = value; }
        }

        /// <summary>
        /// Gets or sets the scipt id.
        /// </summary>
        public string ScriptId
        {
            get { return MyScriptId; }
            set { this.MyScriptId = value; }
        }


        /// <summary>
        /// Clicking an editable box focuses it before the base handler runs.
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            if (!MyInputCheckbox.ReadOnly)
            {
                Focus();
            }
            base.OnMouseDown(e);
        }

        public override void OnMouseUp(HCMouseEvent e)
        {
            if (!MyInputCheckbox.ReadOnly)
            {
                if (MyOver)
                {
                    if (Cursor == HCCursor.Hand)
                    {
                        // An option box can be switched on by a click but never off; a plain
                        // checkbox toggles. The hand cursor, set by OnMouseMove, means the release
                        // happened over the hit area.
                        if (!Option || !Checked)
                        {
                            Checked = !Checked;
                        }
                    }
                }
            }
            base.OnMouseUp(e);
        }

        public bool Checked
        {
            get { return MyChecked; }
            set
            {
                if (!MyInputCheckbox.ReadOnly)
                {
                    // Repaints and raises Change only on a real change.
                    if (MyChecked != value)
                    {
                        MyChecked = value;
                        Invalidate();
                        if (MyChange != null)
                        {
                            MyChange(this);
                        }
                    }
                }
            }
        }

        public override void OnMouseMove(HCMouseEvent e)
        {
            if (!MyInputCheckbox.ReadOnly)
            {
                HCRectangle MyRect = new HCRectangle(0, 0, Width, Height);
                // In native style only a centred 15 by 15 square is clickable. In a 100 by 21
                // control it starts at (42, 3).
                if (MyInputCheckbox.UseNativeStyle)
                {
                    int sz = 15;
                    MyRect = new HCRectangle(MyRect.Left + (MyRect.Width - sz) / 2, MyRect.Top + (MyRect.Height - sz) / 2, sz, sz);
                }
                if (MyRect.Contains(e.X, e.Y))
                {
                    Cursor = HCCursor.Hand;
                }
                else
                {
                    Cursor = HCCursor.Arrow;
                }
            }
            base.OnMouseMove(e);
        }

        public override void OnRender(HCEvent e)
        {
            // The hover highlight appears only when the pointer is over the box and the hit test
            // has set the hand cursor.
            PNGRender.DrawCheckbox(e.Graphics, MyInputCheckbox, new HCRectangle(0, 0, Width, Height), 1, 1, Checked, MyOver && Cursor == HCCursor.Hand, this.Focused, false);
        }
    }
}
