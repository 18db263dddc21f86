/*
 * Shows a modal dialog for one filter's strength number and color, reading and writing both
 * through SoftwareSettings under keys built from the filter name. Create keeps a single shared
 * instance. The first call constructs it and hooks its Disposed event; later calls reload it
 * through SetMovie and LoadMax; disposal clears the shared field so the next call builds a new
 * form. Values are persisted only on OK, and NewStrength and NewColor let the caller read the
 * chosen values afterwards. Language and interface size events refresh the title and size while
 * the form lives.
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
    internal class FilterColorStrengthForm : HCForm
    {
        /// <summary>
        /// Kept so OnDialogButton writes back under the same keys that were read; for example
        /// "Blur" gives "FilterBlurStrength" and "FilterBlurColorStrength".
        /// </summary>
        string MyFilterName;
        /// <summary>
        /// Shared instance handed out by Create; null until the first call and again after the form
        /// is disposed.
        /// </summary>
        static FilterColorStrengthForm MyForm;
        PropertyPercent MyWidth = new PropertyPercent();
        PropertyColor MyColor = new PropertyColor();
        LayoutManager LM = new LayoutManager();
        public FilterColorStrengthForm(ISceneHolder NewMovie, string NewFilterName, HCColor DefaultColor, int Default, int Min, int Max)
            : base(false, false)
        {
            MyFilterName = NewFilterName;
            Text = Lang.Get("Filters");
            Icon = ImageManager.GetIconFromImage("Image");

            Controls.Add(MyWidth);
            LM.AddInput(MyWidth);
            MyWidth.Name = new LangText("~FilterStrength");
            MyWidth.Help = new LangText("~FilterStrengthHelp");
            MyWidth.IsPercent = false;
            MyWidth.Min = Min;
            MyWidth.Max = Max;
            // The stored setting is used when present, otherwise Default; Min and Max are already
            // in place when the value is assigned.
            MyWidth.Value = new LordaNo.CustomValues.Percent(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Strength", Default));

            Controls.Add(MyColor);
            LM.AddInput(MyColor);
            MyColor.Name = new LangText("~Color");
            MyColor.Help = new LangText("~FilterColorStrengthHelp");
            MyColor.Value = SoftwareSettings.GetColor("Filter" + NewFilterName + "ColorStrength", DefaultColor);

            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            // The inner width is fixed at 300 and the height is computed only after both inputs
            // are added; the same call runs again when the interface size changes.
            SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
            CenterParent();
            LoadMax(true);
            // Static events keep a reference to this form; they are hooked once per instance, in
            // the constructor only, and unhooked in Dispose.
            DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public static FilterColorStrengthForm Create(ISceneHolder NewMovie, string NewFilterName, HCColor DefaultColor, int Default, int Min, int Max)
        {
            // On the reuse path an existing form keeps its controls and event hooks and only has
            // its filter name, range and values replaced.
            if (MyForm == null)
            {
                MyForm = new FilterColorStrengthForm(NewMovie, NewFilterName, DefaultColor, Default, Min, Max);
                MyForm.Disposed += MyForm_Disposed;
            }
            else
            {
                MyForm.SetMovie(NewMovie, NewFilterName, DefaultColor, Default, Min, Max);
                MyForm.LoadMax();
            }
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            // Clearing the field is what lets Create build a new form once this one has been
            // disposed.
            MyForm = null;
        }

        /// <summary>
        /// Reloads the controls for another filter. The strength value is assigned after the new
        /// Min and Max, as in the constructor.
        /// </summary>
        public void SetMovie(ISceneHolder NewMovie, string NewFilterName, HCColor DefaultColor, int Default, int Min, int Max)
        {
            MyFilterName = NewFilterName;
            MyWidth.Min = Min;
            MyWidth.Max = Max;
            MyWidth.Value = new LordaNo.CustomValues.Percent(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Strength", Default));
            MyColor.Value = SoftwareSettings.GetColor("Filter" + NewFilterName + "ColorStrength", DefaultColor);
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
        /// Reflects the control as the user left it, not the saved setting, so callers should read
        /// it only after OK.
        /// </summary>
        public int NewStrength
        {
            get
            {
                return (int)MyWidth.Value;
            }
        }

        public HCColor NewColor
        {
            get
            {
                return MyColor.Value;
            }
        }

        /// <summary>
        /// Cancel is an AutoCancel button, which HCForm closes without saving; OK ends up here: values
        /// are written under "Filter" + name + "Strength" / "ColorStrength" and saved at once.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            DialogResult = DialogResult.OK;
            // Uses MyFilterName, so values land under the filter most recently passed to Create.
            SoftwareSettings.SetInteger("Filter" + MyFilterName + "Strength", (int)MyWidth.Value);
            SoftwareSettings.SetColor("Filter" + MyFilterName + "ColorStrength", MyColor.Value);
            // Saved once, after both the strength and the color have been set.
            SoftwareSettings.Save();
            Close();
        }

        protected override void OnResize(EventArgs e)
        {
            // Rendering is off while the inputs are arranged within InnerBounds and the base
            // handler runs, then turned back on.
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }
    }
}
