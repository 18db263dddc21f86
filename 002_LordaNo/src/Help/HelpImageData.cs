#region

using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

#endregion

namespace LordaNo.Help
{
	/// <summary>
	/// Contains data on a Help Menu image
	/// </summary>
	internal class HelpImageData : IHelpPageItem
	{
		/// <summary>
		/// Height of this icon
		/// </summary>
		private Int32 MyHeight;

		/// <summary>
		/// Height of this icon when printed
		/// </summary>
		private Int32 MyPrintHeight;

		private Version MyVersion = new Version(1, 0);
		private Version MyMaxVersion = new Version(Int32.MaxValue, 0);

		/// <summary>
		/// Contains the image
		/// </summary>
		private String MyImage;

		/// <summary>
		/// Can the image be saved by the user
		/// </summary>
		private Boolean MySave;

		/// <summary>
		/// Folder in which the images are stored
		/// </summary>
		private String MyImageFolder;

		private HCForm MyParent;
		/// <summary>
		/// The default constructor
		/// </summary>
		public HelpImageData(HCForm NewParent, XmlNode N, String NewImages)
		{
			MyParent = NewParent;
			if (null != N["maxversion"]) {
				MyMaxVersion = new Version(N["maxversion"].Value);
			}

			if (null != N["version"]) {
				MyVersion = new Version(N["version"].Value);
			}

			if (null != N["save"]) {
				MySave = Convert.ToBoolean(N["save"].Value);
			}

			MyImageFolder = NewImages;
			MyImage = N.InnerText;
		}

		/// <summary>
		/// Fills words with key/value pairs
		/// </summary>
		public void GetSearchWords(Dictionary<String, Int32> NewWords)
		{
		}

		/// <summary>
		/// Does this contain these words?
		/// </summary>
		public Boolean Contains(List<String> Words)
		{
			return false;
		}

		/// <summary>
		/// Contains the plain string
		/// </summary>
		public String BasicText
		{
			get { return null; }
		}

		/// <summary>
		/// Are we clickable
		/// </summary>
		public ClickableTypes Clickable
		{
			get
			{
				if (Save) {
					return ClickableTypes.Button;
				}
				return ClickableTypes.None;
			}
		}

		/// <summary>
		/// Cick happens
		/// </summary>
		public Boolean Click(HCControl Parent, HCPoint P)
		{
			if (!String.IsNullOrEmpty(MyImage)) {
				// Images are looked up by folder and name joined with a dot, the embedded resource
				// naming form.
				HCImage NewImage = HelpImageManager.Get(MyImageFolder + "." + MyImage);
				if (null != NewImage) {
					// Only PNG is offered; the image is saved only when the user confirms the
					// dialog.
					SaveFileDialog Save = new SaveFileDialog();
					Save.Filter = "Image (*.png)|*.png;";
					Save.FilterIndex = 1;
					Save.InitialDirectory = SoftwareSettings.GetRecentDirectory();
					Save.FileName = MyImage;
					DialogResult R = Save.ShowDialog(MyParent);
					if (R == DialogResult.OK) {
						NewImage.Save(Save.FileName);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The version that this was created with
		/// </summary>
		public Version Version
		{
			get { return MyVersion; }
		}

		/// <summary>
		/// The highest version this applies to
		/// </summary>
		public Version MaxVersion
		{
			get { return MyMaxVersion; }
		}

		/// <summary>
		/// Can the image be saved by the user
		/// </summary>
		public Boolean Save
		{
			get { return MySave; }
			set { MySave = value; }
		}

		/// <summary>
		/// The image name
		/// </summary>
		public String Image
		{
			get { return MyImage; }
			set { MyImage = value; }
		}

		public void Refresh()
		{
		}

		/// <summary>
		/// The height of this object
		/// </summary>
		public Int32 Height
		{
			get { return MyHeight; }
		}

		/// <summary>
		/// The height of this object when printed
		/// </summary>
		public Int32 PrintHeight
		{
			get { return MyPrintHeight; }
		}

		/// <summary>
		/// Measuring happens of the image
		/// </summary>
		public void Measure(HCGraphics Canvas, Int32 Width, Single Scale, Boolean Print)
		{
			if (!String.IsNullOrEmpty(MyImage)) {
				HCImage Icon = HelpImageManager.Get(MyImageFolder + "." + MyImage);
				if (null == Icon) {
					MyPrintHeight = 10;
					MyHeight = 10;
					return;
				}
				Single OutWidth = Icon.Width*Scale;
				Single Height = Icon.Height*Scale;
				// Images wider than the available width are scaled down keeping their aspect
				// ratio; narrower ones are never enlarged. For example a 600 by 300 image at scale
				// 1 in 400 pixels gives 400 by 200.
				if (OutWidth > Width) {
					Single DecRatio = (Single) Width/OutWidth;
					OutWidth *= DecRatio;
					Height *= DecRatio;
				}

				if (Print) {
					MyPrintHeight = (Int32) Height + 10;
				} else {
					MyHeight = (Int32) Height + 10;
				}
			} else {
				MyPrintHeight = 10;
				MyHeight = 10;
			}
		}

		public void Render(HCGraphics Canvas, Int32 Left, Int32 Top, Int32 Width, Single Scale, Boolean Over, Boolean Pressed, Boolean Print, List<String> Search)
		{
			if (!String.IsNullOrEmpty(MyImage)) {
				HCImage Icon = HelpImageManager.Get(MyImageFolder + "." + MyImage);
				// A missing image sets both heights to 10, matching Measure, and draws nothing.
				if (null == Icon) {
					MyPrintHeight = 10;
					MyHeight = 10;
					return;
				}
				Single OutWidth = Icon.Width*Scale;
				Single Height = Icon.Height*Scale;
				Single DecRatio;
				if (OutWidth > Width) {
					DecRatio = (Single) Width/OutWidth;
					OutWidth *= DecRatio;
					Height *= DecRatio;
				}

				Boolean RTL = DrarevexSettings.LanguageRTL;
				if (RTL) {
					Canvas.DrawImage(Icon, Left + Width - (Int32)OutWidth, Top, (Int32) OutWidth, (Int32) Height);
				} else {
					Canvas.DrawImage(Icon, Left, Top, (Int32) OutWidth, (Int32) Height);
				}

				// Saveable images show their file name beside the picture as a button label, white
				// while hovered or pressed.
				if (Save) {
					if (RTL) {
						// In right-to-left layout the label's width is measured so it can end just
						// left of the picture.
						HCSizeD ActualSize = Canvas.MeasureString(MyImage, Art.GetFont(16*Scale), 5000, Art.SFormat);
						if (Over || Pressed) {
							Art.DrawTextInCenterLeft(Canvas, MyImage, 16*Scale, HCBrush.White, new HCRectangle(Left + Width - (Int32)OutWidth - 10 - (Int32)ActualSize.Width, Top, Width - 10 - (Int32) OutWidth - Left, (Int32) Height));
						} else {
							Art.DrawTextInCenterLeft(Canvas, MyImage, 16*Scale, ArtColors.InputTextBrush, new HCRectangle(Left + Width - (Int32)OutWidth - 10 - (Int32)ActualSize.Width, Top, Width - 10 - (Int32) OutWidth - Left, (Int32) Height));
						}
					} else {
						if (Over || Pressed) {
							Art.DrawTextInCenterLeft(Canvas, MyImage, 16*Scale, HCBrush.White, new HCRectangle(Left + (Int32)OutWidth + 10, Top, Width - 10 - (Int32) OutWidth - Left, (Int32) Height));
						} else {
							Art.DrawTextInCenterLeft(Canvas, MyImage, 16*Scale, ArtColors.InputTextBrush, new HCRectangle(Left + (Int32)OutWidth + 10, Top, Width - 10 - (Int32) OutWidth - Left, (Int32) Height));
						}
					}
				}
			}
		}
	}
}
