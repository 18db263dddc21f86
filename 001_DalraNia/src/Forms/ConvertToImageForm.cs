/*
 * Dialog that asks for a width and a height, each from 1 to 5000. It starts from the values saved
 * by its last OK and saves them again on OK. Create hands out one shared instance held in MyForm,
 * reusing it while it lives and building a new one once the old one is disposed.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.Animation;
using LordaNo.Utilities;
using LordaNo.Controls;
using LordaNo.CustomValues;

namespace DalraNia.Forms
{
   class ConvertToImageForm:HCForm
   {
      private static ConvertToImageForm MyForm;

      PropertyInteger MyWidth = new PropertyInteger();
      PropertyInteger MyHeight = new PropertyInteger();
      LayoutManager LM = new LayoutManager();

      public ConvertToImageForm()
         : base(false,false)
      {
         Text = Lang.Get("ConvertToImage");
         Icon = ImageManager.GetIconFromImage("Image");

         Controls.Add(MyWidth);
         LM.AddInput(MyWidth);
         MyWidth.Name = new LangText("~Width");
         MyWidth.Help = new LangText("~WidthHelp");
         MyWidth.Min = 1;
         MyWidth.Max = 5000;
         // The stored value, or 100 when nothing is saved, is passed through Percent before it is
         // shown.
         MyWidth.Value = (int)new Percent(SoftwareSettings.GetInteger("ConvertToImageWidth",100));

         Controls.Add(MyHeight);
         LM.AddInput(MyHeight);
         MyHeight.Name = new LangText("~Height");
         MyHeight.Help = new LangText("~HeightHelp");
         MyHeight.Min = 1;
         MyHeight.Max = 5000;
         MyHeight.Value = (int)new Percent(SoftwareSettings.GetInteger("ConvertToImageHeight",100));

         AddDefaultDialogButton(DialogButtonTypes.OK);
         AddDialogButton(DialogButtonTypes.AutoCancel);

         // The form is 300 units wide and as tall as the LayoutManager needs for its inputs at
         // that width, plus one gap. The same size is recomputed when the interface size changes.
         SetInnerSize(new HCSize(300,LM.GetFormHeight(300) + Art.Gap));
         CenterParent();
         LoadMax(true);

         DrarevexSettings.OnLanguageChanged +=new VEmpty(HippoSettings_OnLanguageChanged);
         Art.OnInterfaceSizeChanged +=new VEmpty(Art_OnInterfaceSizeChanged);
      }

      static public ConvertToImageForm Create()
      {
         if (MyForm == null)
         {
            MyForm = new ConvertToImageForm();
            MyForm.Disposed +=new EventHandler(MyForm_Disposed);
         }
         else MyForm.LoadMax();
         return MyForm;
      }

      static void MyForm_Disposed(object sender,EventArgs e) 
      {
         // Clearing the reference lets the next Create build a fresh form instead of returning a
         // disposed one.
         MyForm = null;
      }

      private void HippoSettings_OnLanguageChanged()
      {
         Text = Lang.Get("ConvertToImage");
      }

      private void Art_OnInterfaceSizeChanged()
      {
         SetInnerSize(new HCSize(300,LM.GetFormHeight(300) + Art.Gap));
      }

      public int NewWidth 
      {
         get
         {
            return MyWidth.Value;
         }
      }

      public int NewHeight
      {
         get
         {
            return MyHeight.Value;
         }
      }

      /// <summary>
      /// Cancel is an AutoCancel button, which HCForm closes with a Cancel result without saving;
      /// OK sets OK and saves the current values.
      /// </summary>
      public override void  OnDialogButton(string Id)
      {
         // Id is not checked, and the values are stored even if unchanged.
         DialogResult = DialogResult.OK;

         SoftwareSettings.SetInteger("ConvertToImageWidth",MyWidth.Value);
         SoftwareSettings.SetInteger("ConvertToImageHeight",MyHeight.Value);
         SoftwareSettings.Save();

         Close();
      }

      protected override void OnResize(EventArgs e)
      {
         Rendering = false;
         // Inputs are laid out in the new inner bounds before the base resize runs.
         LM.Arrange(InnerBounds);
         base.OnResize(e);
         Rendering = true;
      }
   }
}
