/*
 * Edits the guide settings of a scene holder live. Four inputs start from its ShowGuide,
 * SnapToGuide, LockGuide and GuideColor, and each change is written straight back with no commit
 * step, so the only button is AutoOK. Every change clears LocalChange.Saved; show and color
 * changes also call GlobalChange.ChangeValue with "Guide". Create shares one instance, and a later
 * call switches it to another scene holder through the Movie setter, which reloads all four
 * inputs.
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

namespace DalraNia.Forms
{
    internal class GuideForm : HCForm
    {
        /// <summary>
        /// The scene holder written by every OnChanged handler; replaced by the Movie setter.
        /// </summary>
        ISceneHolder MyMovie;
        static GuideForm MyForm;
        PropertyBoolean MyShowGuide = new PropertyBoolean();
        PropertyBoolean MySnapToGuide = new PropertyBoolean();
        PropertyBoolean MyLockGuide = new PropertyBoolean();
        PropertyColor MyGuideColor = new PropertyColor();
        LayoutManager LM = new LayoutManager();

        public GuideForm(ISceneHolder NewMovie)
            : base(false, false)
        {
            Icon = ImageManager.GetIconFromImage("Guides");
            MyMovie = NewMovie;
            Text = Lang.Get("Guides");
            CenterParent();

            Controls.Add(MyShowGuide);
            LM.AddInput(MyShowGuide);
            MyShowGuide.Name = new LangText("~ShowGuide");
            MyShowGuide.Help = new LangText("~ShowGuideHelp");
            // Each input's value is assigned before its OnChanged handler is attached, so the
            // handler is not yet hooked while the initial value goes in.
            MyShowGuide.Value = NewMovie.ShowGuide;
            MyShowGuide.OnChanged += MyShowGuide_OnChanged;

            Controls.Add(MySnapToGuide);
            LM.AddInput(MySnapToGuide);
            MySnapToGuide.Name = new LangText("~SnapToGuide");
            MySnapToGuide.Help = new LangText("~SnapToGuideHelp");
            MySnapToGuide.Value = NewMovie.SnapToGuide;
            MySnapToGuide.OnChanged += MySnapToGuide_OnChanged;

            Controls.Add(MyLockGuide);
            LM.AddInput(MyLockGuide);
            MyLockGuide.Name = new LangText("~LockGuide");
            MyLockGuide.Help = new LangText("~LockGuideHelp");
            MyLockGuide.Value = NewMovie.LockGuide;
            MyLockGuide.OnChanged += MyLockGuide_OnChanged;

            Controls.Add(MyGuideColor);
            LM.AddInput(MyGuideColor);
            MyGuideColor.Name = new LangText("~GuideColor");
            MyGuideColor.Help = new LangText("~GuideColorHelp");
            MyGuideColor.Value = NewMovie.GuideColor;
            MyGuideColor.OnChanged += MyGuideColor_OnChanged;

            // AutoOK is the only button and there is no OnDialogButton override, since edits are
            // already applied as they happen.
            AddDefaultDialogButton(DialogButtonTypes.AutoOK);
            SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
            LoadMax(true);
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public static GuideForm Create(ISceneHolder NewMovie)
        {
            if (MyForm == null)
            {
                MyForm = new GuideForm(NewMovie);
                MyForm.Disposed += MyForm_Disposed;
            }
            else
            {
                MyForm.Movie = NewMovie;
                MyForm.LoadMax();
            }
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        public ISceneHolder Movie
        {
            get { return MyMovie; }
            set
            {
                // MyMovie is replaced before the inputs are refreshed, so any handler that runs
                // during the refresh targets the new scene holder.
                MyMovie = value;
                MyShowGuide.Value = value.ShowGuide;
                MySnapToGuide.Value = value.SnapToGuide;
                MyLockGuide.Value = value.LockGuide;
                MyGuideColor.Value = value.GuideColor;
            }
        }

        void Art_OnInterfaceSizeChanged()
        {
            SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
        }

        /// <summary>
        /// Color and visibility changes also go through GlobalChange with "Guide"; snap and lock
        /// changes only clear LocalChange.Saved.
        /// </summary>
        void MyGuideColor_OnChanged(object Value)
        {
            MyMovie.GuideColor = MyGuideColor.Value;
            LocalChange.Saved = false;
            GlobalChange.ChangeValue(MyMovie, "Guide");
        }

        void MySnapToGuide_OnChanged(object Value)
        {
            MyMovie.SnapToGuide = MySnapToGuide.Value;
            LocalChange.Saved = false;
        }

        void MyLockGuide_OnChanged(object Value)
        {
            MyMovie.LockGuide = MyLockGuide.Value;
            LocalChange.Saved = false;
        }

        void MyShowGuide_OnChanged(object Value)
        {
            MyMovie.ShowGuide = MyShowGuide.Value;
            LocalChange.Saved = false;
            GlobalChange.ChangeValue(MyMovie, "Guide");
        }

        /// <summary>
        /// Rendering is off while the inputs are arranged within InnerBounds and the base handler
        /// runs, then turned back on.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }        
    }
}
