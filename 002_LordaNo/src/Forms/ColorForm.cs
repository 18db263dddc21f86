/*
 * A color-picker dialog with three tabs: a palette of 216 evenly spaced colors ordered by
 * ColorValue, an advanced page with a wheel, opacity, RGB and hue/saturation/lightness sliders and
 * a text code, and 100 custom swatches stored as a comma-separated list in SoftwareSettings. Every
 * input path ends in the Color property setter, which stores the color and pushes it back out to
 * the wheel, sliders and code box while Busy is set and most slider handlers are unhooked, so
 * those writes don't feed back in. Create hands out one shared instance until it is disposed, and
 * the selected tab id is saved and restored between openings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.CustomValues;
using LordaNo.Controls;

namespace LordaNo.Forms
{
    public class ColorForm : HCForm
    {
        private HCTab MyTabs = new HCTab();

        private MultiTabControl MyBasic = new MultiTabControl();
        private MultiTabControl MySwatches = new MultiTabControl();
        private MultiTabControl MyWheel = new MultiTabControl();
        /// <summary>
        /// MyPots holds the basic palette in sorted order; MyCustomPots holds the swatches, whose
        /// index order matches the order of the saved list.
        /// </summary>
        private List<ColorPot> MyPots = new List<ColorPot>();
        private List<ColorPot> MyCustomPots = new List<ColorPot>();
        private HCButton MyAddCustom = new HCButton();
        private HCButton MyClearCustom = new HCButton();

        /// <summary>
        /// When false, pot clicks drop the alpha channel and OnResize leaves the opacity slider out
        /// of the layout.
        /// </summary>
        private bool MyAllowAlpha;
        private HCColor MyColor = HCColors.Black;
        /// <summary>
        /// Rebuilt on every Color assignment; the previous brush is disposed first.
        /// </summary>
        private HCBrush MyBrush = new HCBrush(HCColors.Black);
        /// <summary>
        /// The start color: OnDialogOldColor restores it, and the Color setter passes it to
        /// AddDialogColors with the current color.
        /// </summary>
        private HCColor MyOldColor = HCColors.Black;

        /// <summary>
        /// The one instance handed out by Create; cleared when that form is disposed.
        /// </summary>
        private static ColorForm MyForm;

        /// <summary>
        /// Id of the selected tab, restored in the constructor and written back to the settings on
        /// every tab change.
        /// </summary>
        private string MyTabSelected = SoftwareSettings.GetString("ColorTabSelected", "BasicColors");
        private PropertyInteger MyRed = new PropertyInteger();
        private PropertyInteger MyGreen = new PropertyInteger();
        private PropertyInteger MyBlue = new PropertyInteger();
        private PropertyInteger MyAlpha = new PropertyInteger();
        private PropertyInteger MyLightness = new PropertyInteger();
        private PropertyInteger MyHue = new PropertyInteger();
        private PropertyInteger MySaturation = new PropertyInteger();
        private HCTextBox MyCode = new HCTextBox();
        private ColorWheel MyColorWheel = new ColorWheel();
        /// <summary>
        /// Set while the Color setter runs, so nested assignments raised by its own control updates
        /// return at once.
        /// </summary>
        private bool MyBusy = false;

        public ColorForm(HCColor NewColor)
            : base(false, false)
        {
            this.Icon = ImageManager.GetIconFromImage("Color");
            this.Text = Lang.Get("Color");
            // Removed again in Dispose, together with the interface-size handler.
            DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
            this.AddDefaultDialogButton(DialogButtonTypes.OK);
            this.AddDialogButton(DialogButtonTypes.Cancel);
			Controls.Add(MyTabs);
			MyTabs.AddPage(new LangText("~BasicColors"), "BasicColors", null, false, MyBasic);
            MyTabs.AddPage(new LangText("~AdvancedColors"), "AdvancedColors", null, false, MyWheel);
            MyWheel.Controls.Add(MyColorWheel);
            MyColorWheel.OnColorChanged += new VObject(MyColorWheel_OnColorChanged);
            MyTabs.AddPage(new LangText("~CustomColors"), "CustomColors", null, false, MySwatches);
            ColorPot P;

            // Builds the 6×6×6 cube: R steps by 51, and when it passes 255 it wraps to 0 and G
            // steps, then G wraps into B. For example, after (255,0,0) R becomes 306, so the next
            // entry is (0,51,0). The 216 passes give every combination of 0, 51, 102, 153, 204 and
            // 255.
            int R = 0;
            int G = 0;
            int B = 0;
            List<HCColor> ColorList = new List<HCColor>();
            for (int i = 0; i < 216; i++)
            {
                ColorList.Add(new HCColor(R, G, B));
                R += 51;
                if (R > 255)
                {
                    R = 0;
                    G += 51;
                    if (G > 255)
                    {
                        G = 0;
                        B += 51;
                    }
                }
            }

            HCColor C;
            HCColor CN;

            // Bubble sort by ColorValue: one full pass over adjacent pairs per color, swapping
            // when the left key is larger, so the palette is grouped by ColorValue's channel
            // category and then ordered by brightness within it.
            for (int o = 0; o < ColorList.Count; o++)
            {
                for (int i = 0; i < ColorList.Count - 1; i++)
                {
                    C = ColorList[i];
                    CN = ColorList[i + 1];
                    if (ColorValue(C) > ColorValue(CN))
                    {
                        ColorList[i] = CN;
                        ColorList[i + 1] = C;
                    }
                }
            }

            // Basic pots share P_Click and show their color code as help text.
            for (int i = 0; i < ColorList.Count; i++)
            {
                P = new ColorPot();
                P.Color = ColorList[i];
                P.Click += new VObject(P_Click);
                MyBasic.Controls.Add(P);
                P.Help = new LangText(Tools.FromColor(ColorList[i]));
                MyPots.Add(P);
            }

            MyWheel.Controls.Add(MyAlpha);
            MyWheel.Controls.Add(MyRed);
            MyWheel.Controls.Add(MyGreen);
            MyWheel.Controls.Add(MyBlue);
            MyWheel.Controls.Add(MyHue);
            MyWheel.Controls.Add(MySaturation);
            MyWheel.Controls.Add(MyLightness);
            MyWheel.Controls.Add(MyCode);
            MyAlpha.NameWidth = MyRed.NameWidth = MyGreen.NameWidth = MyBlue.NameWidth = MyHue.NameWidth = MySaturation.NameWidth = MyLightness.NameWidth = 75;

            MySwatches.Controls.Add(MyClearCustom);
            MyClearCustom.Text = new LangText("~ClearCustomColors");
            MyClearCustom.Click += new VObject(MyClearCustom_Click);

            MySwatches.Controls.Add(MyAddCustom);
            MyAddCustom.Text = new LangText("~AddCustomColor");
            MyAddCustom.Click += new VObject(MyAddCustom_Click);

            // The saved list is color codes separated by commas, each parsed with Tools.ToColor
            // with white as the second argument.
            string CustomList = SoftwareSettings.GetString("CustomColorList");
            HCColor[] Colors = new HCColor[0];
            if (String.IsNullOrEmpty(CustomList) == false)
            {
                string[] ColorValues = CustomList.Split(',');
                Colors = new HCColor[ColorValues.Length];
                for (int i = 0; i < Colors.Length; i++)
                {
                    Colors[i] = Tools.ToColor(ColorValues[i], HCColors.White);
                }
            }

            // Always exactly 100 swatches: slots past the saved list start white, and saved
            // entries past 100 are not shown. Each accepts drops, and P_DragDrop saves the list
            // again afterwards.
            for (int i = 0; i < 100; i++)
            {
                P = new ColorPot();
                if (i < Colors.Length)
                {
                    P.Color = Colors[i];
                }
                else
                {
                    P.Color = HCColors.White;
                }
                P.AllowDrop = true;
                P.Click += new VObject(P_Click);
				P.DragDrop += new VObjectDrag(P_DragDrop);
				MySwatches.Controls.Add(P);
                P.Help = new LangText(Tools.FromColor(P.Color));
                MyCustomPots.Add(P);
            }

            MyCode.Text = Tools.FromColor(NewColor);
            // Sliders work in raw 0–255 values rather than percentages; all seven, hue included,
            // are capped at 255.
            MyRed.IsPercent = false;
            MyGreen.IsPercent = false;
            MyBlue.IsPercent = false;
            MyAlpha.IsPercent = false;
            MyAlpha.Max = 255;
            MyRed.Max = 255;
            MyGreen.Max = 255;
            MyBlue.Max = 255;
            MyHue.Max = 255;
            MySaturation.Max = 255;
            MyLightness.Max = 255;
            MyRed.Name = new LangText("~Red");
            MyGreen.Name = new LangText("~Green");
            MyBlue.Name = new LangText("~Blue");
            MyAlpha.Name = new LangText("~Opacity");
            MyLightness.Name = new LangText("~Lightness");
            MyHue.Name = new LangText("~Hue");
            MySaturation.Name = new LangText("~Saturation");

            // MyOldColor must be set before Color, because the setter passes it to
            // AddDialogColors.
            MyOldColor = NewColor;
            Color = NewColor;
            MyRed.OnChanged += new VObject(MyRed_OnChanged);
            MyGreen.OnChanged += new VObject(MyGreen_OnChanged);
            MyBlue.OnChanged += new VObject(MyBlue_OnChanged);
            MyAlpha.OnChanged += new VObject(MyAlpha_OnChanged);
            MyHue.OnChanged += new VObject(MyHue_OnChanged);
            MySaturation.OnChanged += new VObject(MySaturation_OnChanged);
            MyLightness.OnChanged += new VObject(MyLightness_OnChanged);
            MyCode.OnEnterPressed += new VObject(MyCode_OnEnterPressed);
            MyCode.TextChanged += new VObject(MyCode_TextChanged);
            MyCode.LostFocus += new VObject(MyCode_LostFocus);
            // Selects the tab whose id matches the saved one; an unknown id leaves the default
            // selection. The change handler is hooked only afterwards, so the restore does not
            // save the setting again.
            for (int i = 0; i < MyTabs.Count; i++)
            {
                if (MyTabs[i].Id == MyTabSelected)
                {
                    MyTabs.SelectedIndex = i;
                    break;
                }
            }
            MyTabs.OnSelectedIndexChanged += new VObject(MyTabs_SelectedIndexChanged);
            // The height follows from the fixed width of 596 through FindHeight, and is recomputed
            // the same way when the interface size changes.
            this.Size = new HCSize(596, this.FindHeight(596));
            CenterParent();
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        /// <summary>
        /// Reuses the shared form when one exists, only resetting its start color, so its swatches
        /// and selected tab stay as they are.
        /// </summary>
        public static ColorForm Create(HCColor NewColor)
        {
            if (MyForm == null)
            {
                MyForm = new ColorForm(NewColor);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetStartColor(NewColor);
            }

            return MyForm;
        }

        /// <summary>
        /// Clearing the field lets the next Create build a new form.
        /// </summary>
        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        /// <summary>
        /// MyOldColor is updated before Color, so the setter's AddDialogColors call pairs the new
        /// start color with itself.
        /// </summary>
        protected void SetStartColor(HCColor NewColor)
        {
            this.AddDialogColors(NewColor, NewColor);
            MyOldColor = NewColor;
            this.Color = NewColor;
        }

        /// <summary>
        /// Also called directly by the hue, saturation and lightness handlers, so wheel edits and
        /// those sliders take the same path into Color.
        /// </summary>
        private void MyColorWheel_OnColorChanged(object Value)
        {
            Color = MyColorWheel.Color;
        }

        private void Art_OnInterfaceSizeChanged()
        {
            this.Size = new HCSize(596, this.FindHeight(596));
        }

        /// <summary>
        /// OnResize positions the opacity slider only when this is true, so a change hides or shows
        /// it and then re-runs the layout.
        /// </summary>
        public bool AllowAlpha
        {
            get
            {
                return MyAllowAlpha;
            }
            set
            {
                if (MyAllowAlpha != value)
                {
                    MyAllowAlpha = value;
                    MyAlpha.Visible = value;
                    OnResize(null);
                    Console.WriteLine(MyAllowAlpha);
                }
            }
        }

        /// <summary>
        /// Applies the code while the user types once it reaches 7 characters, the length of a code
        /// such as "#FFFFFF". The selection is saved and restored because the Color setter rewrites
        /// MyCode.Text.
        /// </summary>
        private void MyCode_TextChanged(object sender)
        {
            if (MyCode.Focused && MyCode.Text.Length == 7)
            {
                int OldSelectionStart = MyCode.SelectionStart;
                int OldSelectionLength = MyCode.SelectionLength;
                MyCode_OnEnterPressed(null);
                MyCode.SelectionStart = OldSelectionStart;
                MyCode.SelectionLength = OldSelectionLength;
            }
        }

        protected override void Dispose(bool disposing)
        {
            DrarevexSettings.OnLanguageChanged -= new VEmpty(HippoSettings_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resets every swatch to white and stores an empty list, so the next constructor creates
        /// only white swatches.
        /// </summary>
        private void MyClearCustom_Click(object Value)
        {
            for (int i = 0; i < MyCustomPots.Count; i++)
            {
                MyCustomPots[i].Color = HCColors.White;
                MyCustomPots[i].Help = new LangText("#FFFFFF");
            }
            SoftwareSettings.SetString("CustomColorList", String.Empty);
            SoftwareSettings.Save();
        }

        /// <summary>
        /// Saves the swatches up to and including the last non-white one. White gaps before it are
        /// saved as white so positions survive, and trailing white slots are dropped. Example: if
        /// only slots 0 and 3 are non-white, HighestSelected is 4 and four codes are written.
        /// </summary>
        private void P_DragDrop(object sender, HCDragEvent e)
        {
			int HighestSelected = 0;
			for (int i = 0; i < MyCustomPots.Count; i++)
            {
                if (MyCustomPots[i].Color != HCColors.White)
                {
                    HighestSelected = i + 1;
                }
            }
            HCStringBuilder SB = new HCStringBuilder();
			for (int i = 0; i < HighestSelected; i++)
            {
                if (i > 0)
                {
                    SB.Append(",");
                }
                SB.Append(Tools.FromColor(MyCustomPots[i].Color));
            }
            SoftwareSettings.SetString("CustomColorList", SB.ToString());
            SoftwareSettings.Save();
		}

		/// <summary>
		/// Puts the current color in the slot after the last non-white swatch. Example: last
		/// non-white at index 4 gives HighestSelected 5, raised to 6, so index 5 is written. When
		/// slot 99 is already non-white, every swatch shifts left, dropping slot 0, and the color
		/// goes into slot 99. The list is then saved up to the new entry.
		/// </summary>
		private void MyAddCustom_Click(object Value)
        {
            int HighestSelected = 0;
            for (int i = 0; i < MyCustomPots.Count; i++)
            {
                if (MyCustomPots[i].Color != HCColors.White)
                {
                    HighestSelected = i + 1;
                }
            }
            if (HighestSelected == MyCustomPots.Count)
            {
                for (int i = 0; i < MyCustomPots.Count - 1; i++)
                {
                    MyCustomPots[i].Color = MyCustomPots[i + 1].Color;
                    MyCustomPots[i].Help = MyCustomPots[i + 1].Help;
                }
                HighestSelected--;
            }

            HighestSelected++;
            MyCustomPots[HighestSelected - 1].Color = this.Color;
            MyCustomPots[HighestSelected - 1].Help = new LangText(Tools.FromColor(this.Color));

            HCStringBuilder SB = new HCStringBuilder();
            for (int i = 0; i < HighestSelected; i++)
            {
                if (i > 0)
                {
                    SB.Append(",");
                }
                SB.Append(Tools.FromColor(MyCustomPots[i].Color));
            }
            SoftwareSettings.SetString("CustomColorList", SB.ToString());
            SoftwareSettings.Save();
        }

        /// <summary>
        /// Applies the typed code only when it differs from the current color's code, with black
        /// passed as the second argument to Tools.ToColor.
        /// </summary>
        private void MyCode_LostFocus(object sender)
        {
            if (MyCode.Text != Tools.FromColor(this.Color))
            {
                this.Color = Tools.ToColor(MyCode.Text, HCColors.Black);
            }
        }

        /// <summary>
        /// Same check as on losing focus, so pressing Enter on an unchanged code does not run the
        /// Color setter again.
        /// </summary>
        private void MyCode_OnEnterPressed(object Value)
        {
            if (MyCode.Text != Tools.FromColor(this.Color))
            {
                Color = Tools.ToColor(MyCode.Text, HCColors.Black);
            }
        }

        /// <summary>
        /// Hue, saturation and lightness write into the wheel, then pull the wheel's resulting
        /// color into Color. The byte cast holds because the slider maximum is 255.
        /// </summary>
        private void MyLightness_OnChanged(object Value)
        {
            MyColorWheel.Lightness = (byte)MyLightness.Value;
            MyColorWheel_OnColorChanged(MyColorWheel);
        }

        private void MySaturation_OnChanged(object Value)
        {
            MyColorWheel.Saturation = (byte)MySaturation.Value;
            MyColorWheel_OnColorChanged(MyColorWheel);
        }

        private void MyHue_OnChanged(object Value)
        {
            MyColorWheel.Hue = (byte)MyHue.Value;
            MyColorWheel_OnColorChanged(MyColorWheel);
        }

        /// <summary>
        /// Each channel handler rebuilds the color only when its slider differs from the stored
        /// channel. The alpha handler stays hooked during the Color setter, where Busy makes the
        /// nested assignment return.
        /// </summary>
        private void MyAlpha_OnChanged(object Value)
        {
            if (MyColor.A != MyAlpha.Value)
            {
                Color = new HCColor(MyAlpha.Value, (int)MyColor.R, (int)MyColor.G, (int)MyColor.B);
            }
        }

        private void MyBlue_OnChanged(object Value)
        {
            if (MyColor.B != MyBlue.Value)
            {
                Color = new HCColor((int)MyColor.A, (int)MyColor.R, (int)MyColor.G, MyBlue.Value);
            }
        }

        private void MyGreen_OnChanged(object Value)
        {
            if (MyColor.G != MyGreen.Value)
            {
                Color = new HCColor((int)MyColor.A, (int)MyColor.R, MyGreen.Value, (int)MyColor.B);
            }
        }

        private void MyRed_OnChanged(object Value)
        {
            if (MyColor.R != MyRed.Value)
            {
                Color = new HCColor((int)MyColor.A, MyRed.Value, (int)MyColor.G, (int)MyColor.B);
            }
        }

        /// <summary>
        /// The tab id is saved on every switch, so the next constructor opens the same page.
        /// </summary>
        private void MyTabs_SelectedIndexChanged(object sender)
        {
            MyTabSelected = MyTabs.SelectedId;
            SoftwareSettings.SetString("ColorTabSelected", MyTabSelected);
            SoftwareSettings.Save();
        }

        public override void OnDialogOldColor()
        {
            Color = MyOldColor;
        }

        /// <summary>
        /// Any button id other than "OK" gives a Cancel result.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            DialogResult = Id == "OK" ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Without alpha, a translucent pot color is rebuilt from its R, G and B only before it is
        /// applied.
        /// </summary>
        private void P_Click(object Value)
        {
            if (AllowAlpha)
            {
                Color = ((ColorPot)Value).Color;
            }
            else
            {
                HCColor C = ((ColorPot)Value).Color;
                if (C.A < 255)
                {
                    C = new HCColor((int)C.R, (int)C.G, (int)C.B);
                }
                Color = C;
            }
        }

        /// <summary>
        /// Sort key for the palette: the integer part comes from the first channel test that
        /// matches, and the fraction BW is the channel sum over 765, from 0 to 1. Example:
        /// (255,51,0) has R largest, giving 1 + 306/765 = 1.4. (51,0,255) fails the first test but
        /// has G smallest, giving 2.4. Black fails every strict test, giving 7.
        /// </summary>
        private float ColorValue(HCColor C)
        {
            float BW = ((int)C.R + (int)C.G + (int)C.B) / 765f;
            if (((int)C.R > (int)C.G) & ((int)C.R) > (int)C.B)
            {
                return 1 + BW;
            }
            if ((int)C.G < (int)C.R && (int)C.G < (int)C.B)
            {
                return 2 + BW;
            }
            if ((int)C.B > (int)C.R && (int)C.B > (int)C.G)
            {
                return 3 + BW;
            }
            if ((int)C.R < (int)C.G && (int)C.R < (int)C.B)
            {
                return 4 + BW;
            }
            if ((int)C.G > (int)C.R && (int)C.G > (int)C.B)
            {
                return 5 + BW;
            }
            if ((int)C.B < (int)C.R && (int)C.B < (int)C.G)
            {
                return 6 + BW;
            }
            return 7 + BW;
        }

        private bool Busy
        {
            get
            {
                return MyBusy;
            }
            set
            {
                MyBusy = value;
            }
        }

        /// <summary>
        /// The Busy guard stops re-entry. Rendering is turned off during the update, and the RGB
        /// and HSL handlers are unhooked so the slider writes below don't call back into this
        /// setter.
        /// </summary>
        public HCColor Color
        {
            get
            {   
                return MyColor; 
            }
            set
            {
                
                if (Busy)
                {
                    return;
                }

                Busy = true;

                Rendering = false;
                MyRed.OnChanged -= new VObject(MyRed_OnChanged);
                MyGreen.OnChanged -= new VObject(MyGreen_OnChanged);
                MyBlue.OnChanged -= new VObject(MyBlue_OnChanged);
                MyHue.OnChanged -= new VObject(MyHue_OnChanged);
                MySaturation.OnChanged -= new VObject(MySaturation_OnChanged);
                MyLightness.OnChanged -= new VObject(MyLightness_OnChanged);

                MyColor = value;
                // The wheel is updated before the sliders, because the hue, saturation and
                // lightness sliders read their values back from it.
                MyColorWheel.Color = value;
                MyBrush.Dispose();
                MyBrush = new HCBrush(value);
                MyAlpha.Value = (int)(new Percent(value.A));
                MyRed.Value = (int)(new Percent(value.R));
                MyGreen.Value = (int)(new Percent(value.G));
                MyBlue.Value = (int)(new Percent(value.B));
                MyLightness.Value = MyColorWheel.Lightness;
                MyHue.Value = MyColorWheel.Hue;
                MySaturation.Value = MyColorWheel.Saturation;
                // Hands the start and current colors to the base dialog, then writes the code box
                // last.
                this.AddDialogColors(MyOldColor, value);
                MyCode.Text = Tools.FromColor(value);

                MyHue.OnChanged += new VObject(MyHue_OnChanged);
                MySaturation.OnChanged += new VObject(MySaturation_OnChanged);
                MyLightness.OnChanged += new VObject(MyLightness_OnChanged);
                MyRed.OnChanged += new VObject(MyRed_OnChanged);
                MyGreen.OnChanged += new VObject(MyGreen_OnChanged);
                MyBlue.OnChanged += new VObject(MyBlue_OnChanged);
                Rendering = true;
                Busy = false;
            }
        }
        private void HippoSettings_OnLanguageChanged()
        {
            this.Text = Lang.Get("Color");
        }

        /// <summary>
        /// Estimates the height the basic palette needs at a given width: pots per row come from
        /// the width left after margins and borders, and rows are the pot count divided by that,
        /// rounded up. Example: with a pot width of 32 and a border of 4, 596 − 5 − 32 − 8 = 551
        /// gives 17 per row and ceil(216/17) = 13 rows. The fixed extras (10, 4, title, gap, button
        /// height) are then added.
        /// </summary>
        private int FindHeight(int NewWidth)
        {
            int Border = SystemInformation.FormBorder;
            // A maximized form has no border to subtract.
            if (IsMaximized)
            {
                Border = 0;
            }

            int Horizontal = NewWidth - 5 - Art.ColorPotWidth - Border - Border;
            int PotsM = (int)Math.Floor((float)Horizontal / (float)Art.ColorPotWidth);
            int Verticals = (int)Math.Ceiling((float)MyPots.Count / (float)PotsM);
            return InnerBounds.Top + (Art.ColorPotWidth * Verticals) + 10 + 4 + Art.PanelTitleHeight + Art.Gap + Art.DialogButtonHeight + Border;
        }

        protected override void OnResize(EventArgs e)
        {
            // Drawing is suspended for the whole layout and turned back on after base.OnResize.
            Rendering = false;

            MyTabs.Bounds = InnerBounds;
			
			int W = Art.ColorPotWidth;
            int H = Art.ColorPotWidth;
            int X = 5;
            int Y = 5;
            // Basic pots fill rows from x = 5, wrapping when the next pot would pass the page
            // width minus 5 and one pot width.
            for (int i = 0; i < MyPots.Count; i++)
            {
                MyPots[i].Bounds = new HCRectangle(X, Y, W, H);
                X += W;
                if (X > MyBasic.Width - 5 - W)
                {
                    X = 5;
                    Y += H;
                }
            }

            // YB vertically centers four slider rows on the page. The left column stacks opacity
            // (only with alpha, plus an extra gap) and then R, G and B; the right column restarts
            // at YB.
            int YB = (MyWheel.Height - MyRed.Height * 4 - Art.Gap * 4) / 2;
            int Y1 = YB;
            int Width = 150;
            
            if (AllowAlpha)
            {
                MyAlpha.Bounds = new HCRectangle(0, Y1, Width, MyAlpha.Height);
                Y1 += MyAlpha.Height + Art.Gap + Art.Gap;
            }

            MyRed.Bounds = new HCRectangle(0, Y1, Width, MyRed.Height);
            Y1 += MyRed.Height + Art.Gap;

            MyGreen.Bounds = new HCRectangle(0, Y1, Width, MyGreen.Height);
            Y1 += MyGreen.Height + Art.Gap;


            MyBlue.Bounds = new HCRectangle(0, Y1, Width, MyBlue.Height);
            Y1 += MyBlue.Height + Art.Gap;

            Y1 = YB;

            MyHue.Bounds = new HCRectangle(Width + Art.Gap, Y1, Width, MyHue.Height);
            Y1 += MyHue.Height + Art.Gap;

            MySaturation.Bounds = new HCRectangle(Width + Art.Gap, Y1, Width, MySaturation.Height);
            Y1 += MySaturation.Height + Art.Gap;

            MyLightness.Bounds = new HCRectangle(Width + Art.Gap, Y1, Width, MyLightness.Height);
            Y1 += MyLightness.Height + Art.Gap + Art.Gap;
            // The code box is indented by 75, the NameWidth given to every slider, so it lines up
            // with the slider value fields.
            MyCode.Bounds = new HCRectangle(Width + Art.Gap + 75, Y1, Width - 75, MyCode.Height);
            Y1 += MyCode.Height + Art.Gap;

            X = 5;
            Y = 5;
            // Custom pots are hidden once a new row would not fit the page height. Visible ones
            // wrap when X passes the width minus 5 and 32.
            for (int i = 0; i < MyCustomPots.Count; i++)
            {
                if (Y > MySwatches.Height - H)
                {
                    MyCustomPots[i].Visible = false;
                }
                else
                {
                    MyCustomPots[i].Visible = true;
                    MyCustomPots[i].Bounds = new HCRectangle(X, Y, W, H);
                    X += W;
                    if (X > MySwatches.Width - 5 - 32)
                    {
                        X = 5;
                        Y += H;
                    }
                }
            }
            // The two buttons go one pot row below the last row's Y, plus two gaps.
            if (X > 0)
            {
                Y1 = Y + H;
            }
            Y1 += Art.Gap + Art.Gap;

            MyClearCustom.Bounds = new HCRectangle(5, Y1, Art.DialogButtonWidth, Art.DialogButtonHeight);
            MyAddCustom.Bounds = new HCRectangle(5 + Art.DialogButtonWidth + Art.Gap, Y1, Art.DialogButtonWidth, Art.DialogButtonHeight);
            Y1 += MyAddCustom.Height + 10;

            // The wheel is square: its side is the lesser of the space right of the code box and
            // the page height minus two gaps, and it is centered vertically.
            int WheelWidth = MyWheel.Right - MyCode.Right - Art.Gap - Art.Gap;
            if (MyWheel.Height - Art.Gap - Art.Gap < WheelWidth)
            {
                WheelWidth = MyWheel.Height - Art.Gap - Art.Gap;
            }
            MyColorWheel.Bounds = new HCRectangle(MyCode.Right + Art.Gap, (MyWheel.Height - WheelWidth) / 2, WheelWidth, WheelWidth);

            base.OnResize(e);
            Rendering = true;
        }
    }
}
