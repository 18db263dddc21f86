/*
 * Shows a loader for editing: a preview panel and a scrollable property editor side by side under
 * one panel manager. SetLoader points both at a movie and loader and moves the change subscription
 * to the new loader, so its changes repaint the preview. The property editor's custom choices are
 * filled with the movie's bitmap items.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using System.Collections.Generic;


namespace DalraNia.Forms
{
	internal class LoaderTab: MultiTabControl
	{
		private Loader MyLoader;
        private Movie MyMovie;
		private PanelManager MyPanelManager = new PanelManager("Loader");
		private PropertyEditor MyProperties = new PropertyEditor();
		private LoaderPreview MyPreview = new LoaderPreview();
		private ScrollControl MyPropertiesScroll = new ScrollControl();
		private EditPanel MyPropertiesPanel = new EditPanel();
		private EditPanel MyPreviewPanel = new EditPanel();

        public LoaderTab()
		{
            Controls.Add(MyPanelManager);
			MyProperties.OnCustomChoice += new StringArrayString(MyProperties_OnCustomChoice);
			MyPropertiesScroll.Bars = ScrollControlBars.Both;
			MyPropertiesScroll.Control = MyProperties;
			MyPreviewPanel.Control = MyPreview;
			MyPropertiesPanel.Control = MyPropertiesScroll;
			MyPropertiesPanel.Text = new LangText("~Properties");
			MyPanelManager.SetControls(MyPreviewPanel, MyPropertiesPanel, null, null);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        } // Constructor

		/// <summary>
		/// Unsubscribing from the old loader first stops it repainting this preview; removal with a
		/// new delegate works because delegates compare equal by target and method. A null loader
		/// leaves nothing subscribed.
		/// </summary>
		public void SetLoader(Movie NewMovie, Loader NewLoader, HCColor NewMovieBackColor)
		{
			if (MyLoader != null)
			{
				MyLoader.OnChanged -= new VObject(MyLoader_OnChanged);
			} // if
			MyMovie = NewMovie;
			MyLoader = NewLoader;
			MyPreview.Movie = NewMovie;
			MyPreview.Loader = NewLoader;
			MyProperties.SetObject(MyLoader, null);
			if (MyLoader != null)
			{
				MyLoader.OnChanged += new VObject(MyLoader_OnChanged);
			} // if
		} // SetLoader
		/// <summary>
		/// Needs a movie from SetLoader. Slot 0 of the result stays null, giving an empty first
		/// choice, and the bitmap names follow in library order; e.g. a library holding bitmap a,
		/// non-bitmap b and bitmap c gives [null, a, c].
		/// </summary>
		private string[] MyProperties_OnCustomChoice(string Value1)
		{
			Library L = MyMovie.Library;
			List<string> Models = new List<string>();
			for (int i = 0; i < L.Count; i++)
			{
				// L[i] yields a name, which is looked up again to get the item itself.
				if (L[L[i]] is BitmapItem)
				{
					Models.Add(L[i]);
				} // if
			} // for
			string[] M = new string[1 + Models.Count];
			for (int i = 0; i < Models.Count; i++)
			{
				M[i + 1] = Models[i];
			} // for
			return M;
		} // MyProperties_OnCustomChoice
		private void Art_OnInterfaceSizeChanged()
		{
			OnResize();
		} // Art_OnInterfaceSizeChanged
		public Loader Loader
		{
			get
			{
				return MyLoader;
			} // get
		} // Loader
		private void MyLoader_OnChanged(object Value)
		{
			MyPreview.Invalidate();
		} // MyLoader_OnChanged
		protected override void OnResize()
		{
			MyPanelManager.Size = Size;
		} // OnResize		
    } // LoaderTab
} // DalraNia
