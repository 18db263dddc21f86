/*
 * Shows a modal dialog for one filter's easing value, loaded from and saved to SoftwareSettings
 * under "Filter" + name + "Easing". Create shares one instance: it constructs it and hooks
 * Disposed on first use, and otherwise reloads range and value with SetMovie and LoadMax; disposal
 * clears the field. The value is rounded to an int both when read through NewStrength and when
 * saved on OK.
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
    internal class FilterEasingForm : HCForm
    {
        /// <summary>
        /// Key part reused by OnDialogButton so the easing is saved under the filter it was loaded
        /// for.
        /// </summary>
        string MyFilterName;
        /// <summary>
        /// Shared instance for Create; reset to null by the static Disposed handler.
        /// </summary>
        static FilterEasingForm MyForm;
        PropertyEasing MyWidth = new PropertyEasing();
        LayoutManager LM = new LayoutManager();
        public FilterEasingForm(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
            : base(false, false)
        {
            MyFilterName = NewFilterName;
            Text = Lang.Get("Filters");
            Icon = ImageManager.GetIconFromImage("Image");

            Controls.Add(MyWidth);
            LM.AddInput(MyWidth);
            MyWidth.Name = new LangText("~FilterStrength");
            MyWidth.Help = new LangText("~FilterStrengthHelp");
            // Replaced below once Min and Max are set; the value left in the control is the stored
            // setting or Default.
            MyWidth.Value = new LordaNo.CustomValues.Easing(100);

            MyWidth.Min = Min;
            MyWidth.Max = Max;
            MyWidth.Value = new LordaNo.CustomValues.Easing(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Easing", Default));

            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
            CenterParent();
            LoadMax(true);
            // Both static events are unhooked in Dispose, so a disposed form no longer receives
            // them.
            DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public static FilterEasingForm Create(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
        {
            if (MyForm == null)
            {
                MyForm = new FilterEasingForm(NewMovie, NewFilterName, Default, Min, Max);
                MyForm.Disposed += MyForm_Disposed;
            }
            else
            {
                MyForm.SetMovie(NewMovie, NewFilterName, Default, Min, Max);
                MyForm.LoadMax();
            }
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        /// <summary>
        /// Points the form at another filter. Later saves use the new name, and range and value are
        /// reloaded in the same order as the constructor.
        /// </summary>
        public void SetMovie(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
        {
            MyFilterName = NewFilterName;
            MyWidth.Min = Min;
            MyWidth.Max = Max;
            MyWidth.Value = new LordaNo.CustomValues.Easing(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Easing", Default));
        }

        void HippoSettings_OnLanguageChanged()
        {
            Text = Lang.Get("Filters");
        }

        void Art_OnInterfaceSizeChanged()
        {
            SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
        }

        protected override void Dispose(bool disposing)
        {
            DrarevexSettings.OnLanguageChanged -= HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            base.Dispose(disposing);
        }

        public int NewStrength
        {
            get
            {
                // Math.Round rounds halves to even by default, so 42.5 gives 42 and 43.5 gives 44;
                // OnDialogButton stores the same rounded number.
                return (int)Math.Round(MyWidth.Value.Value);
            }
        }

        /// <summary>
        /// Cancel is an AutoCancel button, which HCForm closes without saving; OK confirms: the rounded
        /// easing is stored and settings are saved before closing.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            DialogResult = DialogResult.OK;
            SoftwareSettings.SetInteger("Filter" + MyFilterName + "Easing", (int)Math.Round(MyWidth.Value.Value));
            SoftwareSettings.Save();
            Close();
        }

        protected override void OnResize(EventArgs e)
        {
            // Rendering is off while the input is arranged within InnerBounds and the base handler
            // runs, then turned back on.
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }
    }
}
