/*
 * Shows a modal dialog for a single filter strength number, read from and written to
 * SoftwareSettings under "Filter" + name + "Strength". Create hands out one shared instance: it
 * builds it and hooks Disposed the first time, and otherwise calls SetMovie and LoadMax on it; the
 * Disposed handler resets the field. The setting is written and saved only on OK, while
 * NewStrength exposes the control's value to the caller.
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
    internal class FilterStrengthForm : HCForm
    {
        /// <summary>
        /// Remembered for OnDialogButton, so the strength is saved under the key it was read from.
        /// </summary>
        string MyFilterName;
        /// <summary>
        /// Shared instance for Create; null before the first call and after disposal.
        /// </summary>
        static FilterStrengthForm MyForm;
        PropertyPercent MyWidth = new PropertyPercent();
        LayoutManager LM = new LayoutManager();
        public FilterStrengthForm(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
            : base(false, false)
        {
            MyFilterName = NewFilterName;
            Text = Lang.Get("Filters");
            Icon = ImageManager.GetIconFromImage("Image");

            Controls.Add(MyWidth);
            LM.AddInput(MyWidth);
            MyWidth.Name = new LangText("~FilterStrength");
            MyWidth.Help = new LangText("~FilterStrengthHelp");
            // Overwritten a few lines later by the stored setting; only the value assigned last
            // remains in the control.
            MyWidth.Value = new LordaNo.CustomValues.Percent(100);
            MyWidth.IsPercent = false;
            MyWidth.Min = Min;
            MyWidth.Max = Max;
            // Falls back to Default when nothing is stored under the key; assigned after Min and
            // Max.
            MyWidth.Value = new LordaNo.CustomValues.Percent(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Strength", Default));

            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            // The width is fixed at 300 and the height is computed once the input is added; the
            // same call runs on interface size changes.
            SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
            CenterParent();
            LoadMax(true);
            DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public static FilterStrengthForm Create(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
        {
            if (MyForm == null)
            {
                MyForm = new FilterStrengthForm(NewMovie, NewFilterName, Default, Min, Max);
                // Hooked once per instance, right after construction; the static handler only
                // clears the shared field.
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
        /// Reloads the controls for another filter; the value is assigned after the new Min and
        /// Max.
        /// </summary>
        public void SetMovie(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
        {
            MyFilterName = NewFilterName;
            MyWidth.Min = Min;
            MyWidth.Max = Max;
            MyWidth.Value = new LordaNo.CustomValues.Percent(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Strength", Default));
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

        /// <summary>
        /// Returns the control's current value, which is not necessarily the saved setting; callers
        /// read it after an OK result.
        /// </summary>
        public int NewStrength
        {
            get
            {
                return (int)MyWidth.Value;
            }
        }

        /// <summary>
        /// Cancel is an AutoCancel button, which HCForm closes without saving; OK confirms: the strength
        /// is stored and saved before closing.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            DialogResult = DialogResult.OK;
            SoftwareSettings.SetInteger("Filter" + MyFilterName + "Strength", (int)MyWidth.Value);
            SoftwareSettings.Save();
            Close();
        }

        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            // Rendering is off while the input is arranged within InnerBounds and the base handler
            // runs, then turned back on.
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }
    }
}
