/*
 * Shows a picker window with one button per value of the Symbols enum, laid out in a grid inside a
 * scroll area; clicking a button stores that symbol, sets the dialog result to OK and closes the
 * form. Create keeps one shared instance until it is disposed.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Controls;

namespace LordaNo.Forms
{
	public class SymbolForm : HCForm
	{
		#region Attributes

		/// <summary>
		/// Shared instance returned by Create; MyForm_Disposed clears it so the next Create builds
		/// a new form.
		/// </summary>
		private static SymbolForm MyForm = null;

		private Symbols MySymbol;
		private GridViewer MyGrid = new GridViewer();
		private ScrollControl MyScroll = new ScrollControl();

		#endregion

		#region Constructors

		public SymbolForm() : base(true, false)
		{
			Icon = ImageManager.GetIconFromImage("Arrow");
			Text = Lang.Get("Symbol");

			Symbols[] SS = (Symbols[])Enum.GetValues(typeof(Symbols));
			SymbolButton SB = null;
			for (int i = 0; i < SS.Length; i++)
			{
				SB = new SymbolButton(SS[i]);
				MyGrid.Add(SB);
				// Each button passes itself as the value, so SB_Click can read its Symbol.
				SB.Click += new VObject(SB_Click);
			}

			MyScroll.Bars = ScrollControlBars.Both;
			Controls.Add(MyScroll);
			MyScroll.Control = MyGrid;

			MinimumSize = new HCSize(300, 300);
			SetInnerSize(new HCSize(300, 300));
			CenterParent();
			LoadMax(true);
		}

		#endregion

		#region Methods

		public static SymbolForm Create()
		{
			if (MyForm == null)
			{
				MyForm = new SymbolForm();
				MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
				MyForm.LoadMax();

			return MyForm;
		}

		static void MyForm_Disposed(object sender, EventArgs e)
		{
			MyForm = null;
		}

		void SB_Click(object Value)
		{
			MySymbol = ((SymbolButton)Value).Symbol;
			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Before any click this is the default value of Symbols.
		/// </summary>
		public Symbols Symbol
		{
			get { return MySymbol; }
		}

		#endregion

		#region Event Handlers

		private void HippoSettings_OnLanguageChanged()
		{
			Text = Lang.Get("Symbol");
		}

		protected override void OnResize(EventArgs e)
		{
			// Rendering stays off while the scroll area is moved to the inner bounds and the base
			// resize runs.
			Rendering = false;
			MyScroll.Bounds = InnerBounds;
			base.OnResize(e);
			Rendering = true;
		}

		#endregion
	}
}
