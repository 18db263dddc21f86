/*
 * Edits a copy of an image list: the viewer gets a Duplicate of the list passed in, and FinalList
 * returns that edited copy. The Add button opens the shared ImageChooserForm on the viewer's
 * library and appends the ids it returns on OK. Create shares one instance; SetList swaps in a
 * fresh duplicate, replacing any edits made to the previous copy.
 */
using DalraNia.Controls;
using LordaNo;
using LordaNo.Animation;
using LordaNo.CustomValues;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using System;

namespace DalraNia.Forms
{
    internal class ImageListForm : HCForm
    {
        public ImageList MyImageList;
        static ImageListForm MyForm;
        ScrollControl MyScroll = new ScrollControl();
        ImageListViewer MyChooser = new ImageListViewer();
        public ImageListForm(Library NewLibrary, ImageList NewImageList)
            : base(false, false)
        {
            Text = Lang.Get("ImageList");
            Icon = ImageManager.GetIconFromImage("ImageSequence");

            Controls.Add(MyScroll);
            MyScroll.Control = MyChooser;
            MyChooser.Library = NewLibrary;
            MyChooser.ImageList = NewImageList.Duplicate();

            AddDialogButton(DialogButtonTypes.AutoOK);
            AddDefaultDialogButton(DialogButtonTypes.Add);
            SetInnerSize(new HCSize(300, 300));
            CenterParent();
            LoadMax(true);

            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public static ImageListForm Create(Library NewLibrary, ImageList NewImageList)
        {
            if (MyForm == null)
            {
                MyForm = new ImageListForm(NewLibrary, NewImageList);
                MyForm.Disposed += MyForm_Disposed;
            }
            else
            {
                MyForm.SetList(NewLibrary, NewImageList);
                MyForm.LoadMax();
            }
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        public void SetList(Library NewLibrary, ImageList NewImageList)
        {
            MyChooser.Library = NewLibrary;
            MyChooser.ImageList = NewImageList.Duplicate();
        }

        void Art_OnInterfaceSizeChanged()
        {
            OnResize(null);
        }

        /// <summary>
        /// Id is not checked, so every call opens the chooser. This form stays open afterwards, and
        /// a chooser closed without OK adds nothing.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            ImageChooserForm Window = ImageChooserForm.Create(MyChooser.Library);
            DialogResult NewResult = Window.ShowDialog(this);
            if (NewResult == DialogResult.OK)
            {
                // Window.Values is the chooser's own list, which its next OK clears and refills,
                // so it is passed to Add straight away.
                MyChooser.Add(Window.Values);
            }
        }

        public ImageList FinalList
        {
            get
            {
                return MyChooser.ImageList;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            // The scroll control takes all of InnerBounds; there are no other inputs to lay out.
            MyScroll.Bounds = InnerBounds;
            Rendering = true;
            base.OnResize(e);
        }
    }
}
