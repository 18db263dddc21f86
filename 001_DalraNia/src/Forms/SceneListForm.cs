using System;
using DalraNia.Controls;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace DalraNia.Forms
{
	/// <summary>
	/// Edits a movie's scene list: order, copies, deletes, renames and new scenes. The changes
	/// stay in the list the dialog holds until the caller applies it after OK.
	/// </summary>
	internal class SceneListForm : HCForm
	{
		private static SceneListForm MyForm;
		private ISceneHolder MyMovie;
		private ScrollControl MyScroll = new ScrollControl();
		private SceneListViewer MyChooser = new SceneListViewer();

		public SceneListForm(ISceneHolder NewMovie, SceneList NewSceneList) : base(true, false)
		{
			Text = Lang.Get("Scenes");
			Icon = ImageManager.GetIconFromImage("Scene");
			Controls.Add(MyScroll);
			MyScroll.Bars = ScrollControlBars.Vertical;
			MyScroll.Control = MyChooser;
			SetList(NewMovie, NewSceneList);
			AddDialogButton(DialogButtonTypes.Add);
			AddDefaultDialogButton(DialogButtonTypes.AutoOK);
			AddDialogButton(DialogButtonTypes.AutoCancel);
			SetInnerSize(new HCSize(300, 300));
			CenterParent();
			LoadMax(true);
		}

		public static SceneListForm Create(ISceneHolder NewMovie, SceneList NewSceneList)
		{
			if (MyForm == null)
			{
				MyForm = new SceneListForm(NewMovie, NewSceneList);
				MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.SetList(NewMovie, NewSceneList);
				MyForm.LoadMax();
			}
			return MyForm;
		}

		private static void MyForm_Disposed(object sender, EventArgs e)
		{
			MyForm = null;
		}

		public void SetList(ISceneHolder NewMovie, SceneList NewSceneList)
		{
			MyMovie = NewMovie;
			MyChooser.SceneList = NewSceneList;
		}

		public SceneList SceneList
		{
			get { return MyChooser.SceneList; }
		}

		/// <summary>
		/// Add makes a new empty scene named with the lowest free number, e.g. "Scene2" when
		/// "Scene1" is taken.
		/// </summary>
		public override void OnDialogButton(string Id)
		{
			string Name;
			int Number = 0;
			bool Taken;
			do
			{
				Number++;
				Name = Lang.Get("Scene") + Number;
				Taken = false;
				for (int i = 0; i < SceneList.Count; i++)
				{
					Taken = Taken || SceneList.GetTempName(SceneList[i]) == Name;
				}
			}
			while (Taken);
			Scene NewScene = new Scene(MyMovie);
			NewScene.Name = Name;
			MyChooser.Add(NewScene);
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
