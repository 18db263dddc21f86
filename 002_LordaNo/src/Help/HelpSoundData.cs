/*
 * Shows a sound in help as a speaker image with the sound's name beside it. When saving is
 * enabled, a click lets the user save the sound as an MP3 file. The XML node gives the sound name
 * as inner text and optional version and "save" attributes; the folder is passed in. The image and
 * the sound are both fetched from HelpImageManager with keys that start with the folder. Measure
 * sizes the image to fit the width, and Render repeats that sizing, then draws the image and the
 * name in left-to-right or right-to-left order.
 */
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System.Collections.Generic;

namespace LordaNo.Help
{
    internal class HelpSoundData : IHelpPageItem
    {
        private int MyHeight;
        private int MyPrintHeight;
        private string MySound;
        private string MySoundFolder;
        /// <summary>
        /// Set from the "save" attribute; it decides whether the item acts as a button.
        /// </summary>
        private bool MySave;
        /// <summary>
        /// Owner window for the save dialog.
        /// </summary>
        private HCForm MyParent;
        private System.Version MyVersion = new System.Version(1, 0);
        private System.Version MyMaxVersion = new System.Version(int.MaxValue, 0);

        public HelpSoundData(HCForm NewParent, XmlNode N, string NewSounds)
        {
            MyParent = NewParent;
            if (N["maxversion"] != null)
            {
                MyMaxVersion = new System.Version(N["maxversion"].Value);
            }
            if (N["version"] != null)
            {
                MyVersion = new System.Version(N["version"].Value);
            }

            if (N["save"] != null)
            {
                // Convert.ToBoolean accepts "true" or "false" in any case and throws on other
                // text.
                MySave = System.Convert.ToBoolean(N["save"].Value);
            }
            MySoundFolder = NewSounds;
            // The inner text is the sound name: a key suffix, the default file name and the label.
            MySound = N.InnerText;
        }

        public string BasicText
        {
            get
            {
                return null;
            }
        }

        #region IHelpPageItem Members


        public void GetSearchWords(Dictionary<string, int> NewWords)
        {
        }
        public bool Contains(List<string> Words)
        {
            return false;
        }

        /// <summary>
        /// Clickable only when saving is enabled.
        /// </summary>
        public ClickableTypes Clickable
        {
            get
            {
                if (Save)
                {
                    return ClickableTypes.Button;
                }
                return ClickableTypes.None;
            }
        }
        public System.Version Version
        {
            get
            {
                return MyVersion;
            }
        }
        public System.Version MaxVersion
        {
            get
            {
                return MyMaxVersion;
            }
        }

        /// <summary>
        /// The sound key is folder + "." + name; folder "Snd" and name "Beep.mp3" give
        /// "Snd.Beep.mp3". An empty name or a missing stream does nothing. It always returns false.
        /// </summary>
        public bool Click(HCControl Parent, HCPoint P)
        {
            if (!string.IsNullOrEmpty(MySound))
            {
                System.IO.MemoryStream St = HelpImageManager.GetSound(MySoundFolder + "." + MySound);
                if (St != null)
                {
                    SaveFileDialog Dialog = new SaveFileDialog();
                    Dialog.Filter = "Sound (*.mp3)|*.mp3";
                    Dialog.FilterIndex = 1;
                    Dialog.InitialDirectory = SoftwareSettings.GetRecentDirectory();
                    Dialog.FileName = MySound;
                    DialogResult Result = Dialog.ShowDialog(MyParent);
                    if (Result == DialogResult.OK)
                    {
                        // The file is written only when the user confirms the dialog.
                        HCIO.SaveStream(Dialog.FileName, St);
                    }
                }
            }
            return false;
        }

        public bool Save
        {
            get
            {
                return MySave;
            }
            set
            {
                MySave = value;
            }
        }
        /// <summary>
        /// Reads and writes the sound name, the same value used as key and label.
        /// </summary>
        public string Image
        {
            get
            {
                return MySound;
            }
            set
            {
                MySound = value;
            }
        }

        public void Refresh()
        {

        }
        #endregion

        #region IHelpItem Members

        public int Height
        {
            get
            {
                return MyHeight;
            }
        }

        public int PrintHeight
        {
            get
            {
                return MyPrintHeight;
            }
        }
        public void Measure(HCGraphics Canvas, int Width, float Scale, bool Print)
        {
            if (!string.IsNullOrEmpty(MySound))
            {
                // Every sound in a folder uses the same image key, folder + ".Sound.png".
                HCImage I = HelpImageManager.Get(MySoundFolder + ".Sound.png");
                if (I == null)
                {
                    // Without an image, both heights fall back to a 10 px strip.
                    MyPrintHeight = 10;
                    MyHeight = 10;
                }
                else
                {
                    float ImageWidth = I.Width * Scale;
                    float ImageHeight = I.Height * Scale;
                    // The image is shrunk with its aspect ratio kept. A 64×64 image at Scale 2 is
                    // 128×128; in a width of 100 the ratio is 0.78125, giving 100×100 and a height
                    // of 110.
                    if (ImageWidth > Width)
                    {
                        float WidthHeightRatio = Width / ImageWidth;
                        ImageWidth *= WidthHeightRatio;
                        ImageHeight *= WidthHeightRatio;
                    }
                    if (Print)
                    {
                        MyPrintHeight = ((int)ImageHeight) + 10;
                    }
                    else
                    {
                        MyHeight = ((int)ImageHeight) + 10;
                    }
                }
            }
            else
            {
                MyPrintHeight = 10;
                MyHeight = 10;
            }
        }

        public void Render(HCGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            if (!string.IsNullOrEmpty(MySound))
            {
                HCImage I = HelpImageManager.Get(MySoundFolder + ".Sound.png");
                // This repeats Measure's sizing so the drawing matches the measured height; when
                // the image is missing, it only resets the heights and draws nothing.
                if (I == null)
                {
                    MyPrintHeight = 10;
                    MyHeight = 10;
                }
                else
                {
                    float ImageWidth = I.Width * Scale;
                    float ImageHeight = I.Height * Scale;
                    if (ImageWidth > Width)
                    {
                        float WidthHeightRatio = Width / ImageWidth;
                        ImageWidth *= WidthHeightRatio;
                        ImageHeight *= WidthHeightRatio;
                    }
                    if (DrarevexSettings.LanguageRTL)
                    {
                        // Right-to-left: the image sits at the right edge, and the label's box is
                        // placed the measured text width plus 10 px to its left.
                        Canvas.DrawImage(I, Left + Width - ((int)ImageWidth), Top, (int)ImageWidth, (int)ImageHeight);

                        HCSizeD TextSize = Canvas.MeasureString(MySound, Art.GetFont(Scale * 16), 5000, Art.SFormat);
                        if (Over || Pressed)
                        {
                            Art.DrawTextInCenterLeft(Canvas, MySound, Scale * 16, HCBrush.White, new HCRectangle(Left + Width - ((int)ImageWidth) - 10 - ((int)TextSize.Width), Top, Width - 10 - ((int)ImageWidth) - Left, (int)ImageHeight));
                        }
                        else
                        {
                            Art.DrawTextInCenterLeft(Canvas, MySound, Scale * 16, ArtColors.InputTextBrush, new HCRectangle(Left + Width - ((int)ImageWidth) - 10 - ((int)TextSize.Width), Top, Width - 10 - ((int)ImageWidth) - Left, (int)ImageHeight));
                        }
                    }
                    else
                    {
                        // Left-to-right: the image sits at Left and the label starts 10 px after
                        // it, centred vertically against the image.
                        Canvas.DrawImage(I, Left, Top, (int)ImageWidth, (int)ImageHeight);
                        if (Over || Pressed)
                        {
                            Art.DrawTextInCenterLeft(Canvas, MySound, Scale * 16, HCBrush.White, new HCRectangle(Left + ((int)ImageWidth) + 10, Top, Width - 10 - ((int)ImageWidth) - Left, (int)ImageHeight));
                        }
                        else
                        {
                            Art.DrawTextInCenterLeft(Canvas, MySound, Scale * 16, ArtColors.InputTextBrush, new HCRectangle(Left + ((int)ImageWidth) + 10, Top, Width - 10 - ((int)ImageWidth) - Left, (int)ImageHeight));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
