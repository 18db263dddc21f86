/*
 * Collects the width, height and background colour for a new image in a single-instance dialog
 * with OK, Cancel and Import buttons. The fields start from the saved "NewImageWidth",
 * "NewImageHeight" and "NewImageBackColor" settings (300, 200 and transparent if unset), and only
 * OK saves them back. The outcome is told apart by DialogResult, and the chosen values are exposed
 * through NewWidth, NewHeight and NewColor. Create reuses the open form until it is disposed,
 * which clears the static reference.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using LordaNo.Utilities;


namespace DalraNia.Forms
{
    internal class NewImageForm: HCForm
    {
		private static NewImageForm MyForm;
		private PropertyInteger MyWidth = new PropertyInteger();
		private PropertyInteger MyHeight = new PropertyInteger();
		private PropertyColor MyBackColor = new PropertyColor();
		private LayoutManager LM = new LayoutManager();

        public NewImageForm(ISceneHolder NewMovie) : base(false, false)
        {
            Text = Lang.Get("NewImage");
			Icon = ImageManager.GetIconFromImage("Image");
			Controls.Add(MyWidth);
			LM.AddInput(MyWidth);
			MyWidth.Name = new LangText("~Width");
			MyWidth.Help = new LangText("~WidthHelp");
			// Width and height are both limited to 1 to 5000.
			MyWidth.Min = 1;
			MyWidth.Max = 5000;
			MyWidth.Value = (int)new Percent(SoftwareSettings.GetInteger("NewImageWidth", 300));
			Controls.Add(MyHeight);
			LM.AddInput(MyHeight);
			MyHeight.Name = new LangText("~Height");
			MyHeight.Help = new LangText("~HeightHelp");
			MyHeight.Min = 1;
			MyHeight.Max = 5000;
			MyHeight.Value = (int)new Percent(SoftwareSettings.GetInteger("NewImageHeight", 200));
			Controls.Add(MyBackColor);
			LM.AddInput(MyBackColor);
			MyBackColor.Name = new LangText("~BackColor");
			MyBackColor.Help = new LangText("~BackColorHelp");
			// Alpha is allowed, so the stored default can be fully transparent.
			MyBackColor.AllowAlpha = true;
			MyBackColor.Value = SoftwareSettings.GetColor("NewImageBackColor", HCColors.Transparent);
			AddDefaultDialogButton(DialogButtonTypes.OK);
			AddDialogButton(DialogButtonTypes.AutoCancel);
			AddDialogButton(DialogButtonTypes.Import);
			// The form is at least 300 wide but widens to fit the three dialog buttons; e.g. if
			// they need 340, the inner width is 340 and the height is worked out for that width.
			// The interface-size handler repeats this.
			int NewWidth = System.Math.Max(300, GetMinDialogButtonWidth());
			SetInnerSize(new HCSize(NewWidth, LM.GetFormHeight(NewWidth)));
			CenterParent();
			LoadMax(true);
			// The form is retitled whenever the language changes.
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		} // Constructor

		public static NewImageForm Create(ISceneHolder NewMovie)
		{
			if (MyForm == null)
			{
				MyForm = new NewImageForm(NewMovie);
				MyForm.Disposed +=new System.EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.SetMovie(NewMovie);
				MyForm.LoadMax();
			} // if
			return MyForm;
		} // Create
		private static void MyForm_Disposed(object sender, System.EventArgs e)
		{
			MyForm = null;
		} // MyForm_Disposed
		public void SetMovie(ISceneHolder NewMovie)
		{
		} // SetMovie
		private void HippoSettings_OnLanguageChanged()
		{
			Text = Lang.Get("NewImage");
		} // HippoSettings_OnLanguageChanged
		private void Art_OnInterfaceSizeChanged()
		{
			int NewWidth = System.Math.Max(300, GetMinDialogButtonWidth());
			SetInnerSize(new HCSize(NewWidth, LM.GetFormHeight(NewWidth)));
		} // Art_OnInterfaceSizeChanged
		public int NewWidth
		{
			get
			{
				return MyWidth.Value;
			} // get
		} // NewWidth
		public int NewHeight
		{
			get
			{
				return MyHeight.Value;
			} // get
		} // NewHeight
		public HCColor NewColor
		{
			get
			{
				return MyBackColor.Value;
			} // get
		} // NewColor
		/// <summary>
		/// Cancel is an AutoCancel button, which HCForm closes without saving; Import closes without
		/// saving the fields; OK saves size and colour for next time and returns OK.
		/// </summary>
		public override void OnDialogButton(string Id)
		{
			// Import sets its own result and closes without touching the saved settings.
			if (Id == "Import")
			{
				DialogResult = DialogResult.Import;
				Close();
			}
			else
			{
				DialogResult = DialogResult.OK;
				// The values are saved before Close, so the next dialog opens with them.
				SoftwareSettings.SetInteger("NewImageWidth", MyWidth.Value);
				SoftwareSettings.SetInteger("NewImageHeight", MyHeight.Value);
				SoftwareSettings.SetColor("NewImageBackColor", MyBackColor.Value);
				SoftwareSettings.Save();
				Close();
			} // if
		} // OnDialogButton
		protected override void OnResize(System.EventArgs e)
		{
			Rendering = false;
			LM.Arrange(InnerBounds);
			base.OnResize(e);
			Rendering = true;
		} // OnResize
    } // NewImageForm
} // DalraNia
