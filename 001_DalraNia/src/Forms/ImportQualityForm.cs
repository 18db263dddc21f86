/*
 * Asks for a drawing quality percentage in a single-instance dialog. Create builds the form once
 * and hands back the same one until it is disposed; at that point the static reference is cleared,
 * so the next call builds a new one. The slider starts from the saved "DrawingQuality" setting (50
 * if unset), and OK writes it back before closing.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using LordaNo.Utilities;


namespace DalraNia.Forms
{
    internal class ImportQualityForm: HCForm
    {
		private static ImportQualityForm MyForm;
		private PropertyPercent MyWidth = new PropertyPercent();
		private LayoutManager LM = new LayoutManager();
        public ImportQualityForm(ISceneHolder NewMovie) : base(false, false)
        {
            Text = Lang.Get("Drawing");
			Icon = ImageManager.GetIconFromImage("Drawing");
			Controls.Add(MyWidth);
			LM.AddInput(MyWidth);
			MyWidth.Name = new LangText("~DrawingQuality");
			MyWidth.Help = new LangText("~DrawingQualityHelp");
			MyWidth.Value = new Percent(100);
			MyWidth.IsPercent = true;
			MyWidth.Min = 1;
			MyWidth.Max = 100;
			// The range is 1 to 100 percent, and the saved value replaces the 100 set above.
			MyWidth.Value = new Percent(SoftwareSettings.GetInteger("DrawingQuality", 50));
			AddDefaultDialogButton(DialogButtonTypes.OK);
			AddDialogButton(DialogButtonTypes.AutoCancel);
			// The width is fixed at 300, and the layout manager gives the height its inputs need
			// at that width; the interface-size handler repeats this.
			SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
			CenterParent();
			LoadMax(true);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		} // ImportQualityForm

		public static ImportQualityForm Create(ISceneHolder NewMovie)
		{
			if (MyForm == null)
			{
				MyForm = new ImportQualityForm(NewMovie);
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
		private void Art_OnInterfaceSizeChanged()
		{
			SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
		} // Art_OnInterfaceSizeChanged
		/// <summary>
		/// The chosen percentage as a whole number, via the Percent cast.
		/// </summary>
		public int NewQuality
		{
			get
			{
				return (int)MyWidth.Value;
			} // get
		} // NewQuality
		/// <summary>
		/// Cancel is an AutoCancel button, which HCForm closes without saving; OK ends up here, saves
		/// the value and returns OK.
		/// </summary>
		public override void OnDialogButton(string Id)
		{
			DialogResult = DialogResult.OK;
			SoftwareSettings.SetInteger("DrawingQuality", (int)MyWidth.Value);
			SoftwareSettings.Save();
			Close();
		} // OnDialogButton
		/// <summary>
		/// Rendering is off while the layout manager places the input inside InnerBounds, then the
		/// base resize runs before drawing resumes.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			Rendering = false;
			LM.Arrange(InnerBounds);
			base.OnResize(e);
			Rendering = true;
		} // OnResize
    } // ImportQualityForm
} // DalraNia
