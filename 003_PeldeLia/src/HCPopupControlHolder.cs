/*
 * Hosts one child list in a clipped area and shows a vertical scroll bar when the list's preferred
 * height exceeds the holder's height, moving the list up by the scroll value. When the child
 * implements IPopupControlList, its OnSelect is passed on through this holder's OnSelect, and each
 * selection change scrolls the selection box into view. OnResize, also reached through Arrange and
 * the Control setter, recomputes the scroll range and the child's bounds.
 */
using System.Collections.Generic;
using Core = PeldeLia;

namespace PeldeLia
{
    public class HCPopupControlHolder : Core.HCControl
    {
        private HCControl MyControl;
        private ScrollPlus MyScroll=new ScrollPlus();

        public HCPopupControlHolder():base()
        {
            ClipBounds = true;
            Controls.Add(MyScroll);
            MyScroll.Visible = false;
            MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
        }
        
        public event VString OnSelect;

        public override void Focus()
        {
            if (MyControl != null)
                MyControl.Focus();
        }


        public override void OnMouseDown(HCMouseEvent e)
        {
            Focus();
        }

        void MyScroll_OnValueChanged(object Value)
        {
            if (MyControl != null)
            {
                if (Controls.HostControl!=null)
                     Rendering=false;
                MyControl.Top = -MyScroll.Value;
                if (Controls.HostControl!=null)
                    Rendering=true;
            }
        }

        /// <summary>
        /// Setting a child rewires the list events and lays everything out again. The child must
        /// implement IPopupControlList, because OnResize casts it without checking.
        /// </summary>
        public HCControl Control
        {
            get
            {
                return MyControl;
            }
            set
            {
                // Handlers are removed from the old child before it is replaced, so a dropped list
                // no longer raises selection events here.
                if (MyControl != null)
                {
                    Controls.Remove(MyControl);
                    if ((MyControl) is IPopupControlList)
                    {
                        ((IPopupControlList)MyControl).OnSelectionChanged -= new VObject(PopupControlHolder_OnSelectionChanged);
                        ((IPopupControlList)MyControl).OnSelect -= new VString(PopupControlHolder_OnSelect);
                    }
                }
                MyControl = value;
                if (MyControl != null)
                {
                    Controls.Add(MyControl);
                    if ((MyControl) is IPopupControlList)
                    {
                        ((IPopupControlList)MyControl).OnSelectionChanged += new VObject(PopupControlHolder_OnSelectionChanged);
                        ((IPopupControlList)MyControl).OnSelect += new VString(PopupControlHolder_OnSelect);
                    }
                }
                OnResize();
            }
        }

        void PopupControlHolder_OnSelect(string Value1)
        {
            if (OnSelect != null)
                OnSelect(Value1);
        }

        void PopupControlHolder_OnSelectionChanged(object Value)
        {
            FitScroll();
        }

        void FitScroll()
        {
            // Scrolls only as far as needed. For example, with Height 100, a scroll value of 0 and
            // a selection box from 120 to 140, the value becomes 40. A box from 10 to 30 with a
            // value of 40 sets it to 10.
            if ((Height > 0) && (MyControl != null))
            {
                IPopupControlList L = (IPopupControlList)MyControl;
                HCRectangle R = L.GetSelectionBox();

                if (R.Bottom - MyScroll.Value > Height)
                    MyScroll.Value = R.Bottom - Height;
                else if (R.Top < MyScroll.Value)
                    MyScroll.Value = R.Top;
            }
        }


        public void Arrange()
        {
            OnResize();
        }

        public int GetPreferredHeight(int NewWidth)
        {
            if (MyControl!=null)
                return ((IPopupControlList)MyControl).GetPreferredHeight(NewWidth);
            return 0;
        }
        protected override void OnResize()
        {
            int H=0;
            if (MyControl!=null)
                H=((IPopupControlList)MyControl).GetPreferredHeight(Width);
            // The list is measured again at the width left beside the scroll bar, and the scroll
            // range comes from that height, as a narrower list may wrap and grow taller.
            if ((MyControl!=null) && (H>Height))
            {
                MyScroll.Visible = true;
                H = ((IPopupControlList)MyControl).GetPreferredHeight((Width - Tools.VScrollWidth));
                // For example, a list 300 high in a holder 100 high gives a maximum of 200,
                // letting the list move up until its bottom meets the holder's bottom.
                MyScroll.Maximum = H - Height;
            }
            else
                MyScroll.Visible = false;
            if (MyScroll.Visible==true)
            {
                int h=Tools.VScrollWidth;
                // The bar takes a strip as wide as Tools.VScrollWidth at the right edge, and the
                // child is shifted up by the current scroll value.
                MyScroll.Bounds = new HCRectangle(Size.Width - h, 0, h, Size.Height);
                if (MyControl!=null)
                    MyControl.Bounds = new HCRectangle(0, -MyScroll.Value, Size.Width - h, H);
            }
            else
            {
                if (MyControl!=null)
                    MyControl.Bounds = new HCRectangle(0, 0, Size.Width, H);
            }
            FitScroll();
        }
    }
}
