/*
 * Shows a dialog that edits the grid settings of a DrawingData. Four inputs are seeded from the
 * data, laid out by one LayoutManager, and each writes its value back on change and marks the work
 * unsaved. The show, size and colour handlers also call GlobalChange.ChangeValue with "Grid".
 * Create keeps one live form in a static field and points it at new data instead of building
 * another. Disposed clears that field.
 */
using System;
using PeldeLia;
using LordaNo;
using LordaNo.Controls;
using LordaNo.VectorDrawing;
using PeldeLia.Languages;
using LordaNo.Utilities;
using PeldeLia.Utilities;

namespace DalraNia.Forms
{
	internal class DrawingGridForm : HCForm
	{
		private PropertyBoolean MyShowGrid = new PropertyBoolean();
		private PropertyBoolean MySnapToGrid = new PropertyBoolean();
		private PropertyInteger MyGridSize = new PropertyInteger();
		private PropertyColor MyGridColor = new PropertyColor();
		private DrawingData MyData;

		/// <summary>
		/// Arranges the inputs in the order they are added. Its GetFormHeight(300) sets the form
		/// height for a 300 px wide interior.
		/// </summary>
		LayoutManager LM = new LayoutManager();

		public DrawingGridForm(DrawingData NewData)
			: base(true, false)
		{
			Icon = ImageManager.GetIconFromImage("Grid");

			MyData = NewData;

			Text = Lang.Get("Grid");

			CenterParent();

			Controls.Add(MyShowGrid);
			LM.AddInput(MyShowGrid);
			MyShowGrid.Name = new LangText("~ShowGrid");
			MyShowGrid.Help = new LangText("~DrawingShowGridHelp");
			MyShowGrid.Value = NewData.ShowGrid;
			MyShowGrid.OnChanged += new PeldeLia.VObject(MyShowGrid_OnChanged);

			Controls.Add(MySnapToGrid);
			LM.AddInput(MySnapToGrid);
			MySnapToGrid.Name = new LangText("~SnapToGrid");
			MySnapToGrid.Help = new LangText("~DrawingSnapToGridHelp");
			MySnapToGrid.Value = NewData.SnapToGrid;
			MySnapToGrid.OnChanged += new PeldeLia.VObject(MySnapToGrid_OnChanged);

			Controls.Add(MyGridSize);
			LM.AddInput(MyGridSize);
			MyGridSize.Name = new LangText("~GridSize");
			MyGridSize.Help = new LangText("~GridSizeHelp");
			MyGridSize.Value = NewData.GridSize;
			// The size input accepts only 1 to 100.
			MyGridSize.Min = 1;
			MyGridSize.Max = 100;
			MyGridSize.OnChanged += new PeldeLia.VObject(MyGridSize_OnChanged);

			Controls.Add(MyGridColor);
			LM.AddInput(MyGridColor);
			MyGridColor.Name = new LangText("~GridColor");
			MyGridColor.Help = new LangText("~GridColorHelp");
			MyGridColor.Value = NewData.GridColor;
			MyGridColor.OnChanged += new PeldeLia.VObject(MyGridColor_OnChanged);

			AddDefaultDialogButton(DialogButtonTypes.AutoOK);

			SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));

			// When the interface size changes, the form is refitted the same way as above.
			Art.OnInterfaceSizeChanged += new PeldeLia.VEmpty(Art_OnInterfaceSizeChanged);
		}
		/// <summary>
		/// The single live form. It is null until the first Create and again after that form is
		/// disposed.
		/// </summary>
		static DrawingGridForm MyForm;
		public static DrawingGridForm Create(DrawingData NewData)
		{
			if (MyForm == null)
			{
				MyForm = new DrawingGridForm(NewData);
				// Resetting MyForm on dispose makes the next Create build a fresh form.
				MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
			{
				// The setter points the form at the new drawing and refreshes the inputs.
				MyForm.Data = NewData;
			}
			return MyForm;
		}
		static void MyForm_Disposed(object sender, EventArgs e)
		{
			MyForm = null;
		}
		public DrawingData Data
		{
			set
			{
				// MyData is set before the inputs are refreshed, so any change handler reached
				// during the refresh writes into the new drawing rather than the old one.
				MyData = value;
				MyShowGrid.Value = value.ShowGrid;
				MySnapToGrid.Value = value.SnapToGrid;
				MyGridSize.Value = value.GridSize;
				MyGridColor.Value = value.GridColor;
			}
			get
			{
				return MyData;
			}
		}
		private void Art_OnInterfaceSizeChanged()
		{
			SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
		}
		void MyGridSize_OnChanged(object Value)
		{
			MyData.GridSize = MyGridSize.Value;
			// Marks the document as having unsaved changes.
			LocalChange.Saved = false;
			GlobalChange.ChangeValue(MyData, "Grid");
		}
		void MyGridColor_OnChanged(object Value)
		{
			MyData.GridColor = MyGridColor.Value;
			LocalChange.Saved = false;
			GlobalChange.ChangeValue(MyData, "Grid");
		}
		void MySnapToGrid_OnChanged(object Value)
		{
			MyData.SnapToGrid = MySnapToGrid.Value;
			LocalChange.Saved = false;
		}
		void MyShowGrid_OnChanged(object Value)
		{
			MyData.ShowGrid = MyShowGrid.Value;
			LocalChange.Saved = false;
			GlobalChange.ChangeValue(MyData, "Grid");
		}

		protected override void OnResize(EventArgs e)
		{
			// Painting is paused while LM moves the inputs to fit the new inner bounds, then
			// turned back on.
			Rendering = false;
			LM.Arrange(InnerBounds);
			base.OnResize(e);
			Rendering = true;
		}
	}
}
