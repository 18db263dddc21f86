/*
 * Edits a font in a dialog that keeps a single shared instance. Create builds the form once and,
 * on later calls, swaps in a new start font; the Disposed handler clears the static field so the
 * next Create builds a new form. The form always works on a duplicate of the caller's font, shown
 * in a preview panel next to a property editor bound to the same duplicate, and any change to it
 * repaints the form. After closing, the caller reads WebFont and checks DialogResult, which
 * OnDialogButton sets to OK only for the OK button.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using LordaNo.Controls;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using LordaNo.CustomValues;

namespace LordaNo.Forms
{
	public class FontForm:HCForm
	{
		private static FontForm MyForm;

		private PanelManager MyPanelManager = new PanelManager("Font",0.5F);
		
		private EditPanel MyPropertiesPanel = new EditPanel();
		private EditPanel MyPreviewPanel = new EditPanel();
		
		private FontPreview MyPreview = new FontPreview();
		private PropertyEditor MyProperties = new PropertyEditor();
		private ScrollControl MyBox = new ScrollControl();
		public FontForm(WebFont NewFont):base(true,false)
		{
			// Uses a duplicate, so edits in the property editor leave the caller's font untouched
			// until the caller reads WebFont.
			MyPreview.Font = NewFont.Duplicate();
         MyPreview.Font.OnChanged += new VObject(MyWebFont_OnChanged);


			CenterParent();

			Text = Lang.Get("Font");
			Icon = ImageManager.GetIconFromImage("Text");
         
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);

			AddDefaultDialogButton(DialogButtonTypes.OK);
			AddDialogButton(DialogButtonTypes.Cancel);

			Controls.Add(MyPanelManager);

			MyPanelManager.SetControls(MyPreviewPanel,MyPropertiesPanel,null,null);

         MyPropertiesPanel.Control = MyBox;
         MyPreviewPanel.Control = MyPreview;

			MyBox.Control = MyProperties;
			MyProperties.SetObject(MyPreview.Font,null);
		
			SetInnerSize(new HCSize(500,330));

			LoadMax(true);

			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		}


		public static FontForm Create(WebFont NewFont)
		{
			if (MyForm == null)
			{
				MyForm = new FontForm(NewFont);
            MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.SetStartFont(NewFont);
			}
			return MyForm;

		}

      static void MyForm_Disposed(object sender, EventArgs e)
      {
         MyForm = null;
      }

		protected void SetStartFont(WebFont NewFont)
		{
         // Unhooks the old duplicate first so it stops repainting this form after it is replaced.
         MyPreview.Font.OnChanged -= new VObject(MyWebFont_OnChanged);

         MyPreview.Font = NewFont.Duplicate();

         MyPreview.Font.OnChanged += new VObject(MyWebFont_OnChanged);

			MyProperties.SetObject(MyPreview.Font,null);
			LoadMax();
		}

		private void Art_OnInterfaceSizeChanged()
		{
			base.OnResize(null);
		}

		public WebFont WebFont 
		{
			get
			{
				return MyPreview.Font;
			}
			set
			{
				MyPreview.Font = value;
				MyProperties.SetObject(value,null);
				Invalidate();
			}
		}

		public override void OnDialogButton(string Id)
		{
			DialogResult = Id == "OK" ? DialogResult.OK : DialogResult.Cancel;
			Close();
		}

      void MyWebFont_OnChanged(object Value)
      {
         Invalidate();
      }


		private void HippoSettings_OnLanguageChanged()
		{
			Text = Lang.Get("Font");
		}

		protected override void OnResize(EventArgs e)
		{
			MyPanelManager.Bounds = InnerBounds;
			base.OnResize(e);
		}


	}
}
