using System;
using DalraNia.Controls;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace DalraNia.Forms
{
	/// <summary>
	/// Picks the library item a sprite is swapped to: sounds for a sound, otherwise the items
	/// allowed where the sprite is (any in the movie, those allowed in a timeline elsewhere).
	/// OK needs a picked item; Value holds it.
	/// </summary>
	internal class SwapForm : HCForm
	{
		private static SwapForm MyForm;
		private ScrollControl MyScroll = new ScrollControl();
		private LibraryChooser MyChooser = new LibraryChooser();
		private string MyValue;

		public SwapForm(Library NewLibrary, bool IsSound, bool IsGlobalScene) : base(false, false)
		{
			Text = Lang.Get("Swap");
			Icon = ImageManager.GetIconFromImage("Swap");
			Controls.Add(MyScroll);
			MyScroll.Bars = ScrollControlBars.Vertical;
			MyScroll.Control = MyChooser;
			MyChooser.OnSelectItem += new VString(MyChooser_OnSelectItem);
			SetList(NewLibrary, IsSound, IsGlobalScene);
			AddDefaultDialogButton(DialogButtonTypes.OK);
			AddDialogButton(DialogButtonTypes.AutoCancel);
			SetInnerSize(new HCSize(300, 300));
			CenterParent();
			LoadMax(true);
		}

		public static SwapForm Create(Library NewLibrary, bool IsSound, bool IsGlobalScene)
		{
			if (MyForm == null)
			{
				MyForm = new SwapForm(NewLibrary, IsSound, IsGlobalScene);
				MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.SetList(NewLibrary, IsSound, IsGlobalScene);
				MyForm.LoadMax();
			}
			return MyForm;
		}

		private static void MyForm_Disposed(object sender, EventArgs e)
		{
			MyForm = null;
		}

		/// <summary>
		/// The filter flags are set before the library, since the list is built when it is set.
		/// </summary>
		public void SetList(Library NewLibrary, bool IsSound, bool IsGlobalScene)
		{
			MyValue = null;
			MyChooser.IsSound = IsSound;
			MyChooser.IsTimeline = !IsGlobalScene;
			MyChooser.Library = NewLibrary;
			MyChooser.Refresh();
		}

		private void MyChooser_OnSelectItem(string Value)
		{
			MyValue = Value;
		}

		public string Value
		{
			get { return MyValue; }
		}

		public override void OnDialogButton(string Id)
		{
			if (MyValue != null)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		protected override void OnResize(EventArgs e)
		{
			Rendering = false;
			MyScroll.Bounds = InnerBounds;
			base.OnResize(e);
			Rendering = true;
		}
	}
}
