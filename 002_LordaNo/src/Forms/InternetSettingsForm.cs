using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Controls;
using LordaNo.Utilities;

namespace LordaNo.Forms
{
	/// <summary>
	/// Dialog for the proxy the program's web requests go through: OverrideProxy, ProxyAddress and
	/// ProxyPort in the software settings. OK saves them; Cancel leaves them as they were.
	/// </summary>
	public class InternetSettingsForm : HCForm
	{
		private static InternetSettingsForm MyForm;
		private PropertyBoolean MyOverrideProxy = new PropertyBoolean();
		private PropertyString MyProxyAddress = new PropertyString();
		private PropertyInteger MyProxyPort = new PropertyInteger();
		private LayoutManager LM = new LayoutManager();

		public InternetSettingsForm() : base(false, false)
		{
			Text = Lang.Get("InternetSettings");
			Icon = ImageManager.GetIconFromImage("Earth");
			Controls.Add(MyOverrideProxy);
			LM.AddInput(MyOverrideProxy);
			MyOverrideProxy.Name = new LangText("~OverrideProxy");
			Controls.Add(MyProxyAddress);
			LM.AddInput(MyProxyAddress);
			MyProxyAddress.Name = new LangText("~ProxyAddress");
			Controls.Add(MyProxyPort);
			LM.AddInput(MyProxyPort);
			MyProxyPort.Name = new LangText("~ProxyPort");
			MyProxyPort.Min = 1;
			MyProxyPort.Max = 65535;
			LoadSettings();
			AddDefaultDialogButton(DialogButtonTypes.OK);
			AddDialogButton(DialogButtonTypes.Cancel);
			int NewWidth = System.Math.Max(300, GetMinDialogButtonWidth());
			SetInnerSize(new HCSize(NewWidth, LM.GetFormHeight(NewWidth)));
			CenterParent();
		}

		public static InternetSettingsForm Create()
		{
			if (MyForm == null)
			{
				MyForm = new InternetSettingsForm();
				MyForm.Disposed += new System.EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.LoadSettings();
			}
			return MyForm;
		}

		private static void MyForm_Disposed(object sender, System.EventArgs e)
		{
			MyForm = null;
		}

		private void LoadSettings()
		{
			MyOverrideProxy.Value = SoftwareSettings.GetBoolean("OverrideProxy", false);
			MyProxyAddress.Value = SoftwareSettings.GetString("ProxyAddress", null);
			MyProxyPort.Value = SoftwareSettings.GetInteger("ProxyPort", 80);
		}

		public override void OnDialogButton(string Id)
		{
			if (Id == "OK")
			{
				SoftwareSettings.SetBoolean("OverrideProxy", MyOverrideProxy.Value);
				SoftwareSettings.SetString("ProxyAddress", MyProxyAddress.Value);
				SoftwareSettings.SetInteger("ProxyPort", MyProxyPort.Value);
				SoftwareSettings.Save();
				DialogResult = DialogResult.OK;
			}
			else DialogResult = DialogResult.Cancel;
			Close();
		}

		protected override void OnResize(System.EventArgs e)
		{
			Rendering = false;
			LM.Arrange(InnerBounds);
			base.OnResize(e);
			Rendering = true;
		}
	}
}
