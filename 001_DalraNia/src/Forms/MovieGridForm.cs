/*
 * Edits a scene holder's grid settings in a single-instance dialog with show, snap, size and
 * colour inputs. Each input writes straight back to the holder when changed and marks the document
 * unsaved. Show, size and colour also announce a "Grid" change through GlobalChange, while snap
 * does not. Create reuses the open form and repoints it at the new holder through the Movie
 * setter. Disposing the form clears the static reference, so the next call builds a fresh one.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.Utilities;


namespace DalraNia.Forms
{
	// Also used by Scene
	internal class MovieGridForm: HCForm
    {
        private ISceneHolder MyMovie;
		private static MovieGridForm MyForm;
		private PropertyBoolean MyShowGrid = new PropertyBoolean();
		private PropertyBoolean MySnapToGrid = new PropertyBoolean();
		private PropertyInteger MyGridSize = new PropertyInteger();
		private PropertyColor MyGridColor = new PropertyColor();
		private LayoutManager LM = new LayoutManager();

        public MovieGridForm(ISceneHolder NewMovie) : base(false, false)
        {
			Icon = ImageManager.GetIconFromImage("Grid");
			MyMovie = NewMovie;
			Text = Lang.Get("Grid");
			CenterParent();
			Controls.Add(MyShowGrid);
			LM.AddInput(MyShowGrid);
			MyShowGrid.Name = new LangText("~ShowGrid");
			MyShowGrid.Help = new LangText("~MovieShowGridHelp");
			MyShowGrid.Value = NewMovie.ShowGrid;
			// Handlers are attached after each initial value is set, so loading the values cannot
			// reach them.
			MyShowGrid.OnChanged += new VObject(MyShowGrid_OnChanged);
			Controls.Add(MySnapToGrid);
			LM.AddInput(MySnapToGrid);
			MySnapToGrid.Name = new LangText("~SnapToGrid");
			MySnapToGrid.Help = new LangText("~MovieSnapToGridHelp");
			MySnapToGrid.Value = NewMovie.SnapToGrid;
			MySnapToGrid.OnChanged += new VObject(MySnapToGrid_OnChanged);
			Controls.Add(MyGridSize);
			LM.AddInput(MyGridSize);
			MyGridSize.Name = new LangText("~GridSize");
			MyGridSize.Help = new LangText("~GridSizeHelp");
			MyGridSize.Value = NewMovie.GridSize;
			// Grid size is limited to 1 to 100.
			MyGridSize.Min = 1;
			MyGridSize.Max = 100;
			MyGridSize.OnChanged += new VObject(MyGridSize_OnChanged);
			Controls.Add(MyGridColor);
			LM.AddInput(MyGridColor);
			MyGridColor.Name = new LangText("~GridColor");
			MyGridColor.Help = new LangText("~GridColorHelp");
			MyGridColor.Value = NewMovie.GridColor;
			MyGridColor.OnChanged += new VObject(MyGridColor_OnChanged);
			// Only an auto-OK button is added, and edits take effect as they happen.
			AddDefaultDialogButton(DialogButtonTypes.AutoOK);
			SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
			LoadMax(true);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		} // MovieGridForm

		public static MovieGridForm Create(ISceneHolder NewMovie)
		{
			if (MyForm == null)
			{
				MyForm = new MovieGridForm(NewMovie);
				MyForm.Disposed +=new System.EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.Movie = NewMovie;
				MyForm.LoadMax();
			} // if
			return MyForm;
		} // Create
		private static void MyForm_Disposed(object sender, System.EventArgs e)
		{
			MyForm = null;
		} // MyForm_Disposed
		public ISceneHolder Movie
		{
			get
			{
				return MyMovie;
			} // get
			// Repoints the form and reloads all four inputs from the new holder, so a reused form
			// shows that holder's values.
			set
			{
				MyMovie = value;
				MyShowGrid.Value = value.ShowGrid;
				MySnapToGrid.Value = value.SnapToGrid;
				MyGridSize.Value = value.GridSize;
				MyGridColor.Value = value.GridColor;
			} // set
		} // Movie
		private void Art_OnInterfaceSizeChanged()
		{
			SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
		} // Art_OnInterfaceSizeChanged
		/// <summary>
		/// Writes the size to the holder, clears the saved flag and announces the change under
		/// "Grid"; the colour and show handlers do the same for their values.
		/// </summary>
		private void MyGridSize_OnChanged(object Value)
		{
			MyMovie.GridSize = MyGridSize.Value;
			LocalChange.Saved = false;
			GlobalChange.ChangeValue(MyMovie, "Grid");
		} // MyGridSize_OnChanged
		private void MyGridColor_OnChanged(object Value)
		{
			MyMovie.GridColor = MyGridColor.Value;
			LocalChange.Saved = false;
			GlobalChange.ChangeValue(MyMovie, "Grid");
		} // MyGridColor_OnChanged
		/// <summary>
		/// Unlike the other three handlers, this one only updates the holder and the saved flag,
		/// with no "Grid" change notice.
		/// </summary>
		private void MySnapToGrid_OnChanged(object Value)
		{
			MyMovie.SnapToGrid = MySnapToGrid.Value;
			LocalChange.Saved = false;
		} // MySnapToGrid_OnChanged
		private void MyShowGrid_OnChanged(object Value)
		{
			MyMovie.ShowGrid = MyShowGrid.Value;
			LocalChange.Saved = false;
			GlobalChange.ChangeValue(MyMovie, "Grid");
		} // MyShowGrid_OnChanged
		/// <summary>
		/// Rendering is off while the inputs are arranged in InnerBounds and the base resize runs,
		/// then drawing resumes.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			Rendering = false;
			LM.Arrange(InnerBounds);
			base.OnResize(e);
			Rendering = true;
		} // OnResize
    } // MovieGridForm
} // DalraNia
