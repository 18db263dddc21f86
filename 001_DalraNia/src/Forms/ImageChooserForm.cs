/*
 * Lets the user pick several images from a library and returns their ids. The chooser sits inside
 * a scroll control that fills the form. Selecting with the add or remove key held calls
 * ToggleChosen with both the previous and the current id, and OK copies every chosen item's Id
 * into MyValues for the caller to read through Values. Create shares one instance and refreshes it
 * for a new library through SetList.
 */
using DalraNia.Controls;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using System;
using System.Collections.Generic;

namespace DalraNia.Forms
{
    internal class ImageChooserForm : HCForm
    {
        /// <summary>
        /// Id from the previous OnSelectItem call, null before the first; updated on every call,
        /// including empty ones.
        /// </summary>
        string LastPressed;
        static ImageChooserForm MyForm;
        ScrollControl MyScroll = new ScrollControl();
        LibraryChooser MyChooser = new LibraryChooser();
        public List<string> MyValues = new List<string>();
        public ImageChooserForm(Library NewLibrary)
            : base(false, false)
        {
            Text = Lang.Get("Add");
            Icon = ImageManager.GetIconFromImage("Image");

            Controls.Add(MyScroll);
            MyScroll.Control = MyChooser;
            MyChooser.AllowMulti = true;
            MyChooser.IsImage = true;
            MyChooser.Library = NewLibrary;
            MyChooser.Refresh();
            MyChooser.OnSelectItem += MyChooser_OnSelect;

            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            SetInnerSize(new HCSize(300, 300));
            CenterParent();
            LoadMax(true);

            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public static ImageChooserForm Create(Library NewLibrary)
        {
            if (MyForm == null)
            {
                MyForm = new ImageChooserForm(NewLibrary);
                MyForm.Disposed += MyForm_Disposed;
            }
            else
            {
                MyForm.SetList(NewLibrary);
                MyForm.LoadMax();
            }
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        public void SetList(Library NewLibrary)
        {
            MyChooser.Library = NewLibrary;
            MyChooser.Refresh();
        }

        void Art_OnInterfaceSizeChanged()
        {
            // Re-lays out through the same path as a real resize, with null event args.
            OnResize(null);
        }

        void MyChooser_OnSelect(string Value1)
        {
            // With neither key held, or with an empty id, nothing is toggled, but the id still
            // becomes LastPressed.
            if (KeyboardInfo.IsAddPressed && !string.IsNullOrEmpty(Value1))
            {
                MyChooser.ToggleChosen(LastPressed, Value1, true);
            }
            else if (KeyboardInfo.IsRemovePressed && !string.IsNullOrEmpty(Value1))
            {
                MyChooser.ToggleChosen(LastPressed, Value1, false);
            }
            LastPressed = Value1;
        }

        public List<string> Values
        {
            get
            {
                return MyValues;
            }
        }

        public override void OnDialogButton(string Id)
        {
            DialogResult = DialogResult.OK;
            // Cleared first because a reused form keeps the list; Values returns this same object,
            // so a caller holding it from an earlier OK sees it emptied and refilled.
            MyValues.Clear();
            List<NestItem> Chosen = MyChooser.GetChosen();
            for (int Pos = 0; Pos < Chosen.Count; Pos++)
            {
                MyValues.Add(Chosen[Pos].Id);
            }
            Close();
        }

        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            MyScroll.Bounds = InnerBounds;
            base.OnResize(e);
            Rendering = true;
        }

    }
}
