using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.Utilities;
using LordaNo.VectorDrawing;

namespace DalraNia.Forms
{
	/// <summary>
	/// Asks for a new width and height, kept in ratio while LockRatio is on (it starts as the
	/// movie's). Only OK keeps the values; otherwise they go back to the start values, which the
	/// callers read as no change.
	/// </summary>
	internal class ResizeForm : HCForm
	{
		protected PropertyInteger MyWidth = new PropertyInteger();
		protected PropertyInteger MyHeight = new PropertyInteger();
		protected PropertyBoolean MyLockRatio = new PropertyBoolean();
		private LayoutManager LM = new LayoutManager();
		private int MyStartWidth;
		private int MyStartHeight;

		public ResizeForm(string NewIcon, bool IsPercent) : base(false, false)
		{
			Text = Lang.Get(NewIcon);
			Icon = ImageManager.GetIconFromImage(NewIcon);
			Controls.Add(MyWidth);
			LM.AddInput(MyWidth);
			MyWidth.Name = new LangText("~Width");
			MyWidth.IsPercent = IsPercent;
			MyWidth.Min = 1;
			MyWidth.Max = IsPercent ? 1000 : 10000;
			MyWidth.OnChanged += new VObject(MyWidth_OnChanged);
			Controls.Add(MyHeight);
			LM.AddInput(MyHeight);
			MyHeight.Name = new LangText("~Height");
			MyHeight.IsPercent = IsPercent;
			MyHeight.Min = 1;
			MyHeight.Max = MyWidth.Max;
			MyHeight.OnChanged += new VObject(MyHeight_OnChanged);
			Controls.Add(MyLockRatio);
			LM.AddInput(MyLockRatio);
			MyLockRatio.Name = new LangText("~LockRatio");
			MyLockRatio.Help = new LangText("~LockRatioHelp");
			AddDefaultDialogButton(DialogButtonTypes.OK);
			AddDialogButton(DialogButtonTypes.Cancel);
			SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
			CenterParent();
		}

		protected void SetValues(ISceneHolder NewMovie, int NewWidth, int NewHeight)
		{
			MyStartWidth = NewWidth;
			MyStartHeight = NewHeight;
			MyLockRatio.Value = NewMovie.LockRatio;
			MyWidth.Value = NewWidth;
			MyHeight.Value = NewHeight;
		}

		private void MyWidth_OnChanged(object Value)
		{
			if (MyLockRatio.Value)
			{
				MyHeight.Value = Math.Max(1, (int)Math.Round((double)MyWidth.Value * MyStartHeight / MyStartWidth));
			}
		}

		private void MyHeight_OnChanged(object Value)
		{
			if (MyLockRatio.Value)
			{
				MyWidth.Value = Math.Max(1, (int)Math.Round((double)MyHeight.Value * MyStartWidth / MyStartHeight));
			}
		}

		public int NewImageWidth
		{
			get { return MyWidth.Value; }
		}

		public int NewImageHeight
		{
			get { return MyHeight.Value; }
		}

		public override void OnDialogButton(string Id)
		{
			DialogResult = Id == "OK" ? DialogResult.OK : DialogResult.Cancel;
			if (DialogResult != DialogResult.OK)
			{
				MyWidth.Value = MyStartWidth;
				MyHeight.Value = MyStartHeight;
			}
			Close();
		}

		protected override void OnResize(EventArgs e)
		{
			Rendering = false;
			LM.Arrange(InnerBounds);
			base.OnResize(e);
			Rendering = true;
		}
	}

	/// <summary>
	/// New image size in pixels.
	/// </summary>
	internal class ResizeImageForm : ResizeForm
	{
		public ResizeImageForm() : base("ResizeImage", false)
		{
		}

		public static ResizeImageForm Create(ISceneHolder NewMovie, HCImage NewImage)
		{
			ResizeImageForm F = new ResizeImageForm();
			F.SetValues(NewMovie, NewImage.Width, NewImage.Height);
			return F;
		}
	}

	/// <summary>
	/// New drawing size as percentages of the current one.
	/// </summary>
	internal class ResizeDrawingForm : ResizeForm
	{
		public ResizeDrawingForm() : base("ResizeDrawing", true)
		{
		}

		public static ResizeDrawingForm Create(ISceneHolder NewMovie, DrawingData NewDrawing)
		{
			ResizeDrawingForm F = new ResizeDrawingForm();
			F.SetValues(NewMovie, 100, 100);
			return F;
		}
	}
}
