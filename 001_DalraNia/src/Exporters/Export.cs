using System;
using System.IO;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.Utilities;

namespace DalraNia.Exporters
{
    /// <summary>
    /// The Export dialog: picks the kind of export (HTML, GIF, AVI, images or widget), the name,
    /// the folder, the frame rate and the frame range, and runs the matching exporter.
    /// </summary>
    internal class Export : HCForm
    {
		private Movie MyMovie;
		private PropertyChoice MyType = new PropertyChoice();
		private PropertyString MyName = new PropertyString();
		private PropertyFolder MyFolder = new PropertyFolder();
		private PropertyInteger MyFrameRate = new PropertyInteger();
		private PropertyInteger MyStartFrame = new PropertyInteger();
		private PropertyInteger MyEndFrame = new PropertyInteger();
		private LayoutManager LM = new LayoutManager();

		public Export(Movie NewMovie, string NewName) : base(false, false)
		{
			MyMovie = NewMovie;
			Text = Lang.Get("Export");
			Icon = ImageManager.GetIconFromImage("Export");
			MyType.Name = new LangText("~ExportType");
			MyType.Choice = new LangText[] { new LangText("~HTML"), new LangText("~GIF"), new LangText("~AVI"), new LangText("~Images"), new LangText("~Widget") };
			MyType.Value = SoftwareSettings.GetString("ExportType", "HTML");
			MyName.Name = new LangText("~Name");
			MyName.Value = NewName;
			MyFolder.Name = new LangText("~Folder");
			MyFolder.Value = SoftwareSettings.GetString("ExportFolder", SystemInformation.MyDocumentsFolder);
			MyFrameRate.Name = new LangText("~FrameRate");
			MyFrameRate.Min = 1;
			MyFrameRate.Max = 100;
			MyFrameRate.Value = SoftwareSettings.GetInteger("ExportFrameRate", 12);
			MyStartFrame.Name = new LangText("~StartFrame");
			MyStartFrame.Value = 0;
			MyEndFrame.Name = new LangText("~EndFrame");
			MyEndFrame.Value = MyMovie.TotalFrames - 1;
			foreach (HCControl C in new HCControl[] { MyType, MyName, MyFolder, MyFrameRate, MyStartFrame, MyEndFrame })
			{
				Controls.Add(C);
				LM.AddInput(C);
			}
			AddDefaultDialogButton(DialogButtonTypes.Export);
			AddDialogButton(DialogButtonTypes.OpenOutputFolder);
			AddDialogButton(DialogButtonTypes.AutoCancel);
			SetInnerSize(new HCSize(400, LM.GetFormHeight(400)));
			CenterParent();
		} // Export

		public static Export Create(Movie NewMovie, string NewName)
		{
			return new Export(NewMovie, NewName);
		} // Create

		/// <summary>
		/// Export runs the chosen exporter and closes the dialog when it succeeds; the exporters
		/// show their own messages when they fail.
		/// </summary>
		public override void OnDialogButton(string Id)
		{
			if (Id == "OpenOutputFolder")
			{
				if (Directory.Exists(MyFolder.Value)) Tools.OpenWebBrowser(new Uri(MyFolder.Value));
				return;
			}
			SoftwareSettings.SetString("ExportType", MyType.Value);
			SoftwareSettings.SetString("ExportFolder", MyFolder.Value);
			SoftwareSettings.SetInteger("ExportFrameRate", MyFrameRate.Value);
			SoftwareSettings.Save();
			string TestPage = null;
			bool OK = false;
			SetDialogExportState(true);
			switch (MyType.Value)
			{
				case "HTML":
					OK = HTMLExporter.ToHtml(this, MyMovie, MyName.Value, MyFolder.Value, "{Name}", MyFrameRate.Value.ToString(), "ExportClean", false, null, ref TestPage);
					break;
				case "GIF":
					OK = GIFExporter.ToGIF(this, MyMovie, MyName.Value, MyFolder.Value, MyStartFrame.Value, MyEndFrame.Value, ref TestPage, false);
					break;
				case "AVI":
					OK = AVIExporter.ToAVI(this, MyMovie, MyName.Value, MyFolder.Value, MyFrameRate.Value, MyStartFrame.Value, MyEndFrame.Value, ref TestPage, false);
					break;
				case "Images":
					OK = ImageExporter.ToImage(this, MyMovie, MyName.Value, MyFolder.Value, MyStartFrame.Value, MyEndFrame.Value, ref TestPage, false);
					break;
				case "Widget":
					OK = WidgetExporter.ToWidget(this, MyMovie, MyName.Value, MyFolder.Value, MyFrameRate.Value.ToString(), "ExportClean", ".zip", "DefaultOrientation", false, false);
					break;
			}
			SetDialogExportState(false);
			if (OK)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		} // OnDialogButton

		protected override void OnResize(EventArgs e)
		{
			Rendering = false;
			LM.Arrange(InnerBounds);
			base.OnResize(e);
			Rendering = true;
		} // OnResize
    } // Export
} // DalraNia.Exporters
