/*
 * Holds the image tool settings, loading each one from SoftwareSettings when constructed and
 * writing it back, followed by a save, when it changes. Enum settings are stored by name and
 * parsed back; a failed parse is swallowed and keeps the field's initial value. Setters notify
 * GlobalChange with the property's name before storing. CurrentTool's setter always does this,
 * while the other setters return early when the value is unchanged. The Is* properties derive from
 * the tool, border type and fill type, and the Editable attributes refer to them by name in string
 * form. Renaming one therefore means changing those strings too.
 */
using System;
using System.Text;

using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.Animation;
using LordaNo.CustomValues;

namespace DalraNia.Controls
{
    internal class ImageToolProperties
    {
        public ImageToolProperties()
        {
            try
            {
                // Enum.Parse matches the stored name; an unknown name throws, and the empty catch
                // keeps MyCurrentTool at the zero value of ImageTools, since its field has no
                // initializer.
                MyCurrentTool = (ImageTools)Enum.Parse(typeof(ImageTools), SoftwareSettings.GetString("ImageTool", "Draw"));
            }
            catch { }
            try
            {
                MyShape = (ImageCuts)Enum.Parse(typeof(ImageCuts), SoftwareSettings.GetString("ImageToolShape", "Rectangle"));
            }
            catch { }
            // The fallbacks passed here match the field initializers, so a missing setting and a
            // fresh object agree.
            MyClose = SoftwareSettings.GetBoolean("ImageToolClose", false);
            MyColor = SoftwareSettings.GetColor("ImageToolColor", IconColors.Blue);
            MyBorderColor = SoftwareSettings.GetColor("ImageToolBorderColor", IconColors.DarkBlue);
            MyGradientColor = SoftwareSettings.GetColor("ImageToolGradientColor", IconColors.LightBlue);
            try
            {
                MyFillType = (FillTypes)Enum.Parse(typeof(FillTypes), SoftwareSettings.GetString("ImageToolFillType", "None"));
            }
            catch { }
            try
            {
                MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), SoftwareSettings.GetString("ImageToolBorderType", "Solid"));
            }
            catch { }
            MyBorderWidth = SoftwareSettings.GetInteger("ImageToolBorderWidth", 1);
            MyWidth = SoftwareSettings.GetInteger("ImageToolWidth", 20);
            // Doubles are wrapped in Degrees or Easing and integers in Percent. These keys must
            // match the ones the setters write, or saved values won't be read back.
            MyGradientAngle = new Degrees(SoftwareSettings.GetDouble("ImageToolGradientAngle", 0));
            MyGradientCenterX = new Easing(SoftwareSettings.GetDouble("ImageToolGradientCenterX", 0));
            MyGradientCenterY = new Easing(SoftwareSettings.GetDouble("ImageToolGradientCenterY", 0));
            MyOpacity = new Percent(SoftwareSettings.GetInteger("ImageToolOpacity", 100));
            MyTolerance = new Percent(SoftwareSettings.GetInteger("ImageToolTolerance", 25));
        }

        /// <summary>
        /// Joins the tool, three colours, border type, border width, gradient angle, both centres
        /// and width with no separator. Fill type, shape, opacity, tolerance and Close are not part
        /// of it, so settings that differ only in those give the same string.
        /// </summary>
        public string ToolStringCode
        {
            get
            {
                return CurrentTool + Tools.FromColor(Color) +
                    Tools.FromColor(BorderColor) + Tools.FromColor(GradientColor) + BorderType + BorderWidth +
                    GradientAngle + GradientCenterX + GradientCenterY + Width;
            }
        }

        /// <summary>
        /// Initializers act as fallbacks when a parse in the constructor fails; MyBorderType and
        /// MyCurrentTool have none, so they fall back to their enum's zero value.
        /// </summary>
        private BorderTypes MyBorderType;
        private bool MyClose;
        private ImageTools MyCurrentTool;
        private HCColor MyColor = IconColors.Blue;
        private HCColor MyBorderColor = IconColors.DarkBlue;
        private HCColor MyGradientColor = IconColors.LightBlue;
        private FillTypes MyFillType = FillTypes.None;
        private int MyBorderWidth = 1;
        private int MyWidth = 20;
        private Degrees MyGradientAngle = new Degrees(0);
        private Easing MyGradientCenterX = new Easing(0);
        private Easing MyGradientCenterY = new Easing(0);
        private ImageCuts MyShape = ImageCuts.Rectangle;
        private Percent MyOpacity = new Percent(100);
        private Percent MyTolerance = new Percent(25);

        /// <summary>
        /// Has no equality check: assigning the current tool still notifies listeners and saves the
        /// settings.
        /// </summary>
        public ImageTools CurrentTool
        {
            get { return MyCurrentTool; }
            set
            {
                MyCurrentTool = value;
                GlobalChange.ChangeValue(this, "CurrentTool");
                SoftwareSettings.SetString("ImageTool", value.ToString());
                SoftwareSettings.Save();
            }
        }

        /// <summary>
        /// True for the four drawing tools; most Editable properties below name it in Requires.
        /// </summary>
        public bool IsDrawing
        {
            get { return MyCurrentTool == ImageTools.Draw || MyCurrentTool == ImageTools.DrawBox || MyCurrentTool == ImageTools.DrawCircle || MyCurrentTool == ImageTools.DrawLine; }
        }

        /// <summary>
        /// Draw and FloodFill always qualify; box, circle and line qualify only when the border
        /// type isn't None. For example, DrawBox with BorderType None gives false, so BorderColor's
        /// requirement is not met.
        /// </summary>
        public bool IsDrawingOrDrop
        {
            get { return MyCurrentTool == ImageTools.Draw || MyCurrentTool == ImageTools.FloodFill || (MyBorderType != BorderTypes.None && (MyCurrentTool == ImageTools.DrawBox || MyCurrentTool == ImageTools.DrawCircle || MyCurrentTool == ImageTools.DrawLine)); }
        }

        /// <summary>
        /// FloodFill always qualifies; the four drawing tools qualify only when the fill type isn't
        /// None. Color is gated by this property.
        /// </summary>
        public bool IsDrawingOrDropOrFill
        {
            get { return MyCurrentTool == ImageTools.FloodFill || MyCurrentTool == ImageTools.FloodFill || (MyFillType != FillTypes.None && (MyCurrentTool == ImageTools.Draw || MyCurrentTool == ImageTools.DrawBox || MyCurrentTool == ImageTools.DrawCircle || MyCurrentTool == ImageTools.DrawLine)); }
        }

        /// <summary>
        /// True for Cutout and Crop, the tools that Shape applies to.
        /// </summary>
        public bool IsCut
        {
            get { return MyCurrentTool == ImageTools.Cutout || MyCurrentTool == ImageTools.Crop; }
        }

        /// <summary>
        /// Like the setters below, this one returns early on an equal value, so re-selecting the
        /// same shape neither notifies nor saves.
        /// </summary>
        [Editable(Requires = new string[] { "IsCut" }, Help="~ShapeHelp")]
        public ImageCuts Shape
        {
            get { return MyShape; }
            set
            {
                if (MyShape != value)
                {
                    MyShape = value;
                    GlobalChange.ChangeValue(this, "Shape");
                    SoftwareSettings.SetString("ImageToolShape", value.ToString());
                    SoftwareSettings.Save();
                }
            }
        }

        [Editable(Requires = new string[] { "IsDrawing" }, Help = "~FillTypeHelp")]
        public FillTypes FillType
        {
            get { return MyFillType; }
            set
            {
                if (MyFillType != value)
                {
                    MyFillType = value;
                    GlobalChange.ChangeValue(this, "FillType");
                    SoftwareSettings.SetString("ImageToolFillType", value.ToString());
                    SoftwareSettings.Save();
                }
            }
        }

        /// <summary>
        /// RequiresValue pairs a property name with a value, tying the angle to a FillType of
        /// Gradient; the inner Value is what gets saved.
        /// </summary>
        [Editable(Requires = new string[] { "IsDrawing" }, RequiresValue = new string[] { "FillType", "Gradient" }, Help = "~GradientAngleHelp")]
        public Degrees GradientAngle
        {
            get { return MyGradientAngle; }
            set
            {
                if (MyGradientAngle != value)
                {
                    MyGradientAngle = value;
                    GlobalChange.ChangeValue(this, "GradientAngle");
                    SoftwareSettings.SetDouble("ImageToolGradientAngle", value.Value);
                    SoftwareSettings.Save();
                }
            }
        }

        /// <summary>
        /// The -50 to 50 range is declared only in the attribute; the setter stores whatever it is
        /// given.
        /// </summary>
        [Editable(Requires = new string[] { "IsDrawing" }, Min = -50, Max = 50, RequiresValue = new string[] { "FillType", "RadialGradient" }, Help = "~GradientCenterXHelp")]
        public Easing GradientCenterX
        {
            get { return MyGradientCenterX; }
            set
            {
                if (MyGradientCenterX != value)
                {
                    MyGradientCenterX = value;
                    GlobalChange.ChangeValue(this, "GradientCenterX");
                    SoftwareSettings.SetDouble("ImageToolGradientCenterX", value.Value);
                    SoftwareSettings.Save();
                }
            }
        }

        [Editable(Requires = new string[] { "IsDrawing" }, Min = -50, Max = 50, RequiresValue = new string[] { "FillType", "RadialGradient" }, Help = "~GradientCenterYHelp")]
        public Easing GradientCenterY
        {
            get { return MyGradientCenterY; }
            set
            {
                if (MyGradientCenterY != value)
                {
                    MyGradientCenterY = value;
                    GlobalChange.ChangeValue(this, "GradientCenterY");
                    SoftwareSettings.SetDouble("ImageToolGradientCenterY", value.Value);
                    SoftwareSettings.Save();
                }
            }
        }

        /// <summary>
        /// Gated by IsDrawingOrDropOrFill, so it applies to flood fill and to filled shapes.
        /// </summary>
        [Editable(Requires = new string[] { "IsDrawingOrDropOrFill" }, AllowAlpha = true, Help = "~ColorHelp")]
        public HCColor Color
        {
            get { return MyColor; }
            set
            {
                if (MyColor != value)
                {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                    SoftwareSettings.SetColor("ImageToolColor", value);
                    SoftwareSettings.Save();
                }
            }
        }

        /// <summary>
        /// Covers both gradient kinds, whereas the angle applies only to Gradient and the centres
        /// only to RadialGradient.
        /// </summary>
        public bool IsGradientFill
        {
            get
            {
                return FillType == FillTypes.Gradient || FillType == FillTypes.RadialGradient;
            }
        }

        /// <summary>
        /// Requires lists two property names; the gradient colour is tied to drawing tools and to
        /// either gradient kind.
        /// </summary>
        [Editable(AllowAlpha = true, Requires = new string[] { "IsDrawing", "IsGradientFill" }, Help = "~GradientColorHelp")]
        public HCColor GradientColor
        {
            get { return MyGradientColor; }
            set
            {
                if (MyGradientColor != value)
                {
                    MyGradientColor = value;
                    GlobalChange.ChangeValue(this, "GradientColor");
                    SoftwareSettings.SetColor("ImageToolGradientColor", value);
                    SoftwareSettings.Save();
                }
            }
        }

        [Editable(Requires = new string[] { "IsDrawing" }, Help = "~BorderTypeHelp")]
        public BorderTypes BorderType
        {
            get { return MyBorderType; }
            set
            {
                if (MyBorderType != value)
                {
                    MyBorderType = value;
                    GlobalChange.ChangeValue(this, "BorderType");
                    SoftwareSettings.SetString("ImageToolBorderType", value.ToString());
                    SoftwareSettings.Save();
                }
            }
        }

        [Editable(Requires = new string[] { "IsDrawingOrDrop" }, AllowAlpha = true, Help = "~BorderColorHelp")]
        public HCColor BorderColor
        {
            get { return MyBorderColor; }
            set
            {
                if (MyBorderColor != value)
                {
                    MyBorderColor = value;
                    GlobalChange.ChangeValue(this, "BorderColor");
                    SoftwareSettings.SetColor("ImageToolBorderColor", value);
                    SoftwareSettings.Save();
                }
            }
        }

        /// <summary>
        /// The 0 to 100 range is declared in the attribute; the setter itself does not limit the
        /// value.
        /// </summary>
        [Editable(Requires = new string[] { "IsDrawing" }, Min = 0, Max = 100, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
        public int BorderWidth
        {
            get { return MyBorderWidth; }
            set
            {
                if (MyBorderWidth != value)
                {
                    MyBorderWidth = value;
                    GlobalChange.ChangeValue(this, "BorderWidth");
                    SoftwareSettings.SetInteger("ImageToolBorderWidth", value);
                    SoftwareSettings.Save();
                }
            }
        }

        /// <summary>
        /// Tied to the Erase tool through RequiresValue; the value is saved as an integer through a
        /// cast.
        /// </summary>
        [Editable(Min = 1, Max = 100, RequiresValue = new string[] { "CurrentTool", "Erase" }, Help = "~OpacityHelp")]
        public Percent Opacity
        {
            get { return MyOpacity; }
            set
            {
                if (MyOpacity != value)
                {
                    MyOpacity = value;
                    GlobalChange.ChangeValue(this, "Opacity");
                    SoftwareSettings.SetInteger("ImageToolOpacity", (int)value);
                    SoftwareSettings.Save();
                }
            }
        }

        /// <summary>
        /// The declared range is 0 to 255, with IsPercent false, although the value is held in a
        /// Percent. It defaults to 25 and is saved as an integer.
        /// </summary>
        [Editable(Min = 0, Max = 255, IsPercent = false, RequiresValue = new string[] { "CurrentTool", "FloodFill" }, Help = "~ToleranceHelp")]
        public Percent Tolerance
        {
            get { return MyTolerance; }
            set
            {
                if (MyTolerance != value)
                {
                    MyTolerance = value;
                    GlobalChange.ChangeValue(this, "Tolerance");
                    SoftwareSettings.SetInteger("ImageToolTolerance", (int)value);
                    SoftwareSettings.Save();
                }
            }
        }

        /// <summary>
        /// Tied to the Erase tool like Opacity, within 1 to 100, with 20 as the fallback.
        /// </summary>
        [Editable(Min = 1, Max = 100, RequiresValue = new string[] { "CurrentTool", "Erase" }, Help = "~ImageToolWidthHelp")]
        public int Width
        {
            get { return MyWidth; }
            set
            {
                if (MyWidth != value)
                {
                    MyWidth = value;
                    GlobalChange.ChangeValue(this, "Width");
                    SoftwareSettings.SetInteger("ImageToolWidth", value);
                    SoftwareSettings.Save();
                }
            }
        }

        /// <summary>
        /// Gated by IsDrawing and saved as a boolean, defaulting to false.
        /// </summary>
        [Editable(Requires = new string[] { "IsDrawing" }, Help = "~CloseShapeHelp")]
        public bool Close
        {
            get { return MyClose; }
            set
            {
                if (MyClose != value)
                {
                    MyClose = value;
                    GlobalChange.ChangeValue(this, "Close");
                    SoftwareSettings.SetBoolean("ImageToolClose", value);
                    SoftwareSettings.Save();
                }
            }
        }

    }
}
