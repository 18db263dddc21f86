/*
 * Lets the user edit a working copy of an option list, with a list of items on one side and a
 * property editor for the selected item on the other. A single shared form is handed out by Create
 * and reused until it is disposed. Each Create or SetList call loads a fresh duplicate of the
 * given list into the chooser, so the caller's list is only changed if it takes FinalList back.
 * Selection and rename events from the chooser keep the property editor and the item text in step,
 * and the Add dialog button appends uniquely named items.
 */
using System;
using PeldeLia;
using PeldeLia.Menus;
using LordaNo.Controls;
using LordaNo.Animation;
using PeldeLia.Utilities;
using DalraNia.Controls;
using LordaNo.CustomValues;
using PeldeLia.Languages;

namespace DalraNia.Forms
{
    class OptionListForm : HCForm
    {
        /// <summary>
        /// Shared instance returned by Create; MyForm_Disposed sets it back to null so that the
        /// next Create builds a new form.
        /// </summary>
        private static OptionListForm MyForm;
        private PanelManager MyPanelManager = new PanelManager("OptionList", 0.5);
        private EditPanel MyListPanel = new EditPanel();
        private EditPanel MyPropertiesPanel = new EditPanel();
        private ScrollControl MyListScroll = new ScrollControl();
        private PropertyEditor MyPropertyEditor = new PropertyEditor();
        private ScrollControl MyPropertiesScroll = new ScrollControl();
        private OptionListViewer MyChooser= new OptionListViewer();

        public OptionListForm(Library NewLibrary, OptionList NewOptionList)
            : base(true, false)
        {
            Text = Lang.Get("OptionList");
            Icon = ImageManager.GetIconFromImage("OptionList");

            Controls.Add(MyPanelManager);
            // Nesting runs panel manager, edit panel, scroll control, then the chooser on the list
            // side and the property editor on the properties side.
            MyPanelManager.SetControls(MyListPanel, MyPropertiesPanel, null, null);
            MyListPanel.Control = MyListScroll;
            MyPropertiesPanel.Control = MyPropertiesScroll;
            MyListScroll.Control = MyChooser;
            MyPropertiesScroll.Control = MyPropertyEditor;

            MyChooser.Library = NewLibrary;
            // The chooser works on a duplicate, so renames and additions touch only the copy that
            // FinalList later returns.
            MyChooser.OptionList = NewOptionList.Duplicate();
            MyChooser.OnRenamed += new StringNestItemString(MyChooser_OnRenamed);
            MyChooser.OnShow += new VNestItem(MyChooser_OnShow);
            SetList(NewLibrary, NewOptionList);
            if (NewOptionList.Count > 0)
            {
                // The editor starts on the first item of the duplicate shown in the chooser.
                MyPropertyEditor.SetObject(MyChooser.OptionList[0], null);
            }
            else
            {
                MyPropertyEditor.SetObject(null, null);
            }

            // Clicking Add lands in OnDialogButton, which appends a new option.
            AddDialogButton(DialogButtonTypes.Add);
            AddDefaultDialogButton(DialogButtonTypes.AutoOK);
            SetInnerSize(new HCSize(500, 330));
            CenterParent();
            LoadMax(true);
            // Re-runs the layout in OnResize whenever the interface size changes.
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        public static OptionListForm Create(Library NewLibrary, OptionList NewOptionList)
        {
            if (MyForm == null)
            {
                MyForm = new OptionListForm(NewLibrary, NewOptionList);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                // When a form already exists, its list is replaced with a fresh duplicate and the
                // form is reloaded instead of being rebuilt.
                MyForm.SetList(NewLibrary, NewOptionList);
                MyForm.LoadMax();
            }
            return MyForm;
        }

        static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        public void SetList(Library NewLibrary, OptionList NewOptionList)
        {
            MyChooser.Library = NewLibrary;
            MyChooser.OptionList = NewOptionList.Duplicate();
            // An empty list leaves the editor with no object, because there is no first item to
            // show.
            if (NewOptionList.Count > 0)
            {
                MyPropertyEditor.SetObject(MyChooser.OptionList[0], null);
            }
            else
            {
                MyPropertyEditor.SetObject(null, null);
            }
        }

        string MyChooser_OnRenamed(NestItem Item, string Value)
        {
            // Only OptionListItem objects take the new text; whatever the item is, Value is
            // returned unchanged as the accepted name.
            if (Item.Object is OptionListItem)
            {
                ((OptionListItem)Item.Object).OptionText = Value;
            }
            return Value;
        }

        void MyChooser_OnShow(NestItem Item)
        {
            // A null item means nothing is selected, so the editor is cleared.
            if (Item != null)
            {
                // The list scrolls to bring the item's bounds into view before its properties are
                // shown.
                MyListScroll.ShowBox(Item.Bounds);
                MyPropertyEditor.SetObject(Item.Object, null);
            }
            else
            {
                MyPropertyEditor.SetObject(null, null);
            }
        }

        void Art_OnInterfaceSizeChanged()
        {
            OnResize(null);
        }

        protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            // Toolbar shortcuts are skipped while a text box has focus, so those keys reach the
            // text box for editing.
            if ((!(PeldeLia.Tools.ActiveControl is HCTextBox)) && (ToolBar.RunShortcut(keyData)))
            {
                return true;
            }
            return base.OnBaseCmdKeyPressed(keyData);
        }

        public override void OnDialogButton(string Id)
        {
            // Id is not checked. The loop finds the smallest x for which the localized "Option"
            // plus a space plus x is not yet used. With "Option 1" and "Option 2" present, x = 1
            // and x = 2 match and x = 3 does not, so the new item is "Option 3".
            string st = Lang.Get("Option") + " ";
            int x = 0;
            bool Ok = false;
            int i;
            do
            {
                x++;
                Ok = false;
                for (i = 0; i < MyChooser.OptionList.Count; i++)
                {
                    if (MyChooser.OptionList[i].OptionText == st + x)
                    {
                        Ok = true;
                        break;
                    }
                }
            } while (Ok);

            // The new item is selected and loaded into the editor so it can be edited straight
            // away.
            OptionListItem NewItem = MyChooser.Add(st + x);
            MyChooser.Select(NewItem, true);
            MyPropertyEditor.SetObject(NewItem, null);
        }

        /// <summary>
        /// The edited duplicate held by the chooser, not the list that was passed in.
        /// </summary>
        public OptionList FinalList
        {
            get { return MyChooser.OptionList; }
        }

        protected override void OnResize(EventArgs e)
        {
            // The panel manager fills the inner area before the base resize runs.
            MyPanelManager.Bounds = InnerBounds;
            base.OnResize(e);
        }
    }
}
