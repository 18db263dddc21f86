/*
 * Shows and edits an easing curve type as a row with a label, a preview of the chosen curve with
 * its localized name, and a drop-down button. The type is changed only through a modal
 * EasingTypeForm, opened by the button or by releasing the mouse over the preview area. The form
 * starts from the current value, and only an OK result stores the new type, repaints and raises
 * OnChanged. Setting Value in code neither repaints nor raises the event. Dispose detaches the
 * handlers from the static language and size events.
 */
using System;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;

using LordaNo.CustomValues;
using LordaNo.Forms;

namespace LordaNo.Controls {
    class PropertyEasingType : PeldeLia.HCControl, IPropertyInput {
        private PropertyName MyName = new PropertyName();
        PeldeLia.HCButton MyMore = new PeldeLia.HCButton();
        public PropertyEasingType() {
            Controls.Add(MyName);
            Controls.Add(MyMore);
            MyMore.Symbol = PeldeLia.Utilities.Symbols.DownDelta;
            MyMore.Arrangement = PeldeLia.ButtonArrangements.Symbol;
            MyMore.Click += new PeldeLia.VObject(MyMore_Click);

            Height = PeldeLia.Utilities.Art.PropertyMediumHeight;

            PeldeLia.DrarevexSettings.OnLanguageChanged += new PeldeLia.VEmpty(HippoSettings_OnLanguageChanged);
            PeldeLia.Utilities.Art.OnInterfaceSizeChanged += new PeldeLia.VEmpty(Art_OnInterfaceSizeChanged);
        }

        public override void Dispose()
        {
            // Static events would otherwise keep this control alive and keep calling its handlers
            // after disposal.
            PeldeLia.DrarevexSettings.OnLanguageChanged -= new PeldeLia.VEmpty(HippoSettings_OnLanguageChanged);
            PeldeLia.Utilities.Art.OnInterfaceSizeChanged -= new PeldeLia.VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }

        public event PeldeLia.VObject OnChanged;

        void Art_OnInterfaceSizeChanged() {
            Height = PeldeLia.Utilities.Art.PropertyMediumHeight;
        }

        #region IProperty
        public PeldeLia.Languages.LangText Help {
            get {
                return MyName.Help;
            }
            set {
                MyName.Help = value;
            }
        }
        public override void OnMouseDown(PeldeLia.HCMouseEvent e) {
            MyMore.Focus();
            base.OnMouseDown(e);
        }
        public override void OnMouseUp(PeldeLia.HCMouseEvent e) {
            // Anything right of the 115-pixel name column and vertically inside the row counts as
            // a click on the preview.
            if (e.X > 115 && e.Y > 0 && e.Y < Height) {
                MyMore_Click(null);
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Set by mouse enter and leave, and read only by OnRender to pick the hover or normal
        /// fill.
        /// </summary>
        bool MyOver;
        public override void OnMouseEnter() {
            MyOver = true;
            Invalidate();
        }
        public override void OnMouseLeave() {
            MyOver = false;
            Invalidate();
        }
        #endregion

        #region general

        void HippoSettings_OnLanguageChanged() {
            MyName.Refresh();
            Invalidate();
        }
        #endregion

        #region general

        public PeldeLia.Languages.LangText Name {
            get {
                return MyName.Text;
            }
            set {
                MyName.Text = value;
            }
        }

        /// <summary>
        /// A cancelled dialog leaves the value untouched and raises nothing.
        /// </summary>
        private void MyMore_Click(object Value) {
            var Dialog = EasingTypeForm.Create();
            Dialog.EasingType = MyValue;
            PeldeLia.DialogResult Result = Dialog.ShowDialog(Controls.HostControl);

            if (Result == DialogResult.OK) {
                MyValue = Dialog.EasingType;

                Invalidate();
                if (OnChanged != null) {
                    OnChanged(this);
                }
            }
        }

        EasingTypes MyValue;
        public EasingTypes Value {
            get {
                return MyValue;
            }
            set {
                if (MyValue != value) {
                    MyValue = value;
                }
            }
        }

        #endregion
        #region Rendering

        protected override void OnResize() {
            MyName.Bounds = new PeldeLia.HCRectangle(0, 0, 115, Height);
            // Square button at the right edge. The preview rectangle in OnRender ends one pixel
            // before its left side.
            MyMore.Bounds = new PeldeLia.HCRectangle(Width - Height + 4, 2, Height - 4, Height - 4);

        }
        public override void OnRender(PeldeLia.HCEvent e) {
            // Example with Height 24: the preview box is 23 high, and the thumbnail t is a
            // 19-pixel square at (117, 2). tBack starts 4 pixels lower and is 9 high, so curve
            // value 0 maps to y 15 and value 1 to y 6.
            PeldeLia.HCRectangle MyRect = new PeldeLia.HCRectangle(115, 0, Width - 115 + 3 - Height, Height - 1);
            if (MyOver) {
                e.Graphics.FillFlatRectangle(ArtColors.OverBrush, MyRect);
            }
            else {
                e.Graphics.FillFlatRectangle(ArtColors.InputBrush, MyRect);
            }


            PeldeLia.HCRectangle t = new PeldeLia.HCRectangle(MyRect.Left + 2, MyRect.Top + 2, MyRect.Height - 4, MyRect.Height - 4);
            // The middle band for 0..1 is left in the input colour, and the shaded bands above and
            // below show curve values outside that range.
            var tBack = new PeldeLia.HCRectangle(t.Left, t.Top + (int)(t.Height * 0.24), t.Width, (int)(t.Height * 0.52));
            
            e.Graphics.FillRectangle(ArtColors.InputBrush, t);
            e.Graphics.FillRectangle(ArtColors.LightShadowBrush, t.Left, t.Top, t.Width, tBack.Top - t.Top);
            e.Graphics.FillRectangle(ArtColors.LightShadowBrush, t.Left, tBack.Bottom, t.Width, t.Bottom - tBack.Bottom);
            e.Graphics.DrawRectangle(ArtColors.InputEdgePen, t);
            // The curve is drawn as straight segments between samples taken every 0.05 of the
            // input, with each end reusing the previous point.
            const Double Step = 0.05;
            Double yOld = CustomValues.EasingFunctions.Calculate(Value, 0);
            Double yNew = 0.0;
            for (Double i = Step; i <= 1; i += Step) {
                yNew = CustomValues.EasingFunctions.Calculate(Value, i);
                e.Graphics.DrawLineD(IconColors.RedPen, tBack.Left + (Single)((i-Step) * tBack.Width), tBack.Bottom - (Single)(yOld * tBack.Height), tBack.Left + (Single)((i) * tBack.Width), tBack.Bottom - (Single)(yNew * tBack.Height));
                yOld = yNew;
            }
         
            // The enum name is used as the language key, and the text is placed right of the
            // thumbnail square.
            Art.DrawTextInCenterLeft(e.Graphics, PeldeLia.Languages.Lang.Get(MyValue.ToString()), Art.TextHeight,
                ArtColors.InputTextBrush, new PeldeLia.HCRectangle(MyRect.Left + 2 + MyRect.Height, MyRect.Top + 2, MyRect.Width - MyRect.Height - 2, MyRect.Height - 4));


            base.OnRender(e);
        }
        #endregion

    }

}
