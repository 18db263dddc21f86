/*
 * Wraps an HCComboList in an HCPopupControlHolder so the list can be shown as a popup. The list's
 * Choice, IsFont and CurrentSelected pass straight through, and the holder's selection is
 * re-raised as OnSelect with this popup as sender. Setting Choice re-arranges the holder so that
 * its height follows the new entries.
 */
using System;
using System.Linq;
using LordaNo.Forms;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
    public class PopupCombo : HCPopup
    {
        public PopupCombo()
        {
            Control = MyHolder;
            MyHolder.Control = MyList;
            MyHolder.OnSelect += MyHolder_OnSelect;
        }

        void MyHolder_OnSelect(string Value1)
        {
            if(OnSelect != null)
            {
                OnSelect(this, Value1);
            }
        }


        HCPopupControlHolder MyHolder = new HCPopupControlHolder();
        HCComboList MyList = new HCComboList();

        public LangText[] Choice
        {
            get
            {
                return MyList.Choice;
            }
            set
            {
                MyList.Choice = value;
                MyHolder.Arrange();
            }
        }

        public bool IsFont
        {
            get
            {
                return MyList.IsFont;
            }
            set
            {
                MyList.IsFont = value;
            }
        }

        public int CurrentSelected
        {
            get
            {
                return MyList.CurrentSelected;
            }
            set
            {
                MyList.CurrentSelected = value;
                Invalidate();
            }
        }

        public override int PreferredHeight
        {
            get
            {
                // The holder's height plus 19 pixels of frame, capped at 220, so a holder of 150
                // gives 169 and one of 300 gives 220.
                return Math.Min(220, (MyHolder.GetPreferredHeight(this.PreferredWidth) + 2+2+3 + 12));
            }
        }

        public event VObjectString OnSelect;
        protected override void OnResize()
        {
            // Insets the holder by 5 on the left and top and leaves 19 pixels of width and height
            // for the frame.
            MyHolder.Bounds = new HCRectangle(5, 5, this.Width - 3 - 12 - 2-2, this.Height - 3 - 12 - 2 -2);
        }
    }
}
