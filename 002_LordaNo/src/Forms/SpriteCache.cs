/*
 * A multi-page dialog that moves the user through a warning page, a choice between trial,
 * activation and the free version, key and upgrade-key entry, offline activation, a trial status
 * page and a first-run interface and layout choice. The field MyPage picks the current page.
 * MySetPage hides every control and then shows the ones that page needs, OnResize lays them out,
 * and OnRender draws that page's text. MyNext_Click and MyPrevious_Click move between pages and
 * save settings, and Start treats a close with DialogResult.OK as success. ConnectKeyCode and
 * DeactivateKeyCode send key and machine data to a web server and accept a reply only when its XML
 * root is "success".
 */
using LordaNo.Controls;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System;
using System.Globalization;
using System.IO;
using System.Media;
using System.Net;
using System.Threading;

namespace LordaNo.Forms
{
	/// <summary>
	/// One instance is shared through Create. A background probe started in the constructor and in
	/// SetAbout can set IsOnline to false, and then it rebuilds the current page on the UI thread.
	/// </summary>
	public class SpriteCache : HCForm
	{
		/// <summary>
		/// Starts with the text of Keyboard.F7. Its Text is passed to F2, F3, F10, ConnectKeyCode
		/// and GetProductCode, so the key shown here is the key that gets sent and stored.
		/// </summary>
		private KInput MyK = new KInput();

		/// <summary>
		/// Shares MyK's bounds in OnResize. Only one of the two is shown at a time: the LK page
		/// shows MyK and the UpLK page shows MyU.
		/// </summary>
		private KInput MyU = new KInput();

		private DrarevexButton MyCopy = new DrarevexButton();

		private DrarevexButton MyPaste = new DrarevexButton();

		private DrarevexButton MyNext = new DrarevexButton();

		private DrarevexButton MyPrevious = new DrarevexButton();

		private DrarevexButton MyBuyNow = new DrarevexButton();

		private DrarevexButton MyD = new DrarevexButton();

		private DrarevexButton MyAOffline = new DrarevexButton();

		private DrarevexButton MyInternetSettings = new DrarevexButton();

		private DrarevexRadioButton MyANow = new DrarevexRadioButton();

		private DrarevexRadioButton MyFreeT = new DrarevexRadioButton();

		private DrarevexRadioButton MyIDark = new DrarevexRadioButton();

		private DrarevexRadioButton MyILight = new DrarevexRadioButton();

		private DrarevexRadioButton MyLBeginner = new DrarevexRadioButton();

		private DrarevexRadioButton MyLIntermediate = new DrarevexRadioButton();

		private DrarevexRadioButton MyLPro = new DrarevexRadioButton();

		private DrarevexRadioButton MyFree = new DrarevexRadioButton();

		/// <summary>
		/// Read-only box on the offline page. It holds the bracketed product code the user copies
		/// out.
		/// </summary>
		private HCTextBox MyGenText = new HCTextBox();

		/// <summary>
		/// The user types or pastes the reply code here on the offline page. Each change sets
		/// MyNext.Enabled by whether the box is empty.
		/// </summary>
		private HCTextBox MyActiveText = new HCTextBox();

		private PropertyChoice MyLanguages = new PropertyChoice();

		/// <summary>
		/// The constructor never assigns this, so it stays at the enum's default until SetAbout
		/// sets Warning and calls MySetPage.
		/// </summary>
		private LPage MyPage;

		/// <summary>
		/// Set only when Keyboard.F15 throws in the constructor. While it is non-empty, the T page
		/// draws "TrialInvalid" instead of a day count, and the message goes into the startup
		/// tracking string.
		/// </summary>
		private string TError;

		/// <summary>
		/// Decides the title, the Next caption, where Warning and LK lead, and whether the Internet
		/// settings button exists.
		/// </summary>
		private bool MyAbout;

		/// <summary>
		/// The single shared form. The Disposed handler sets it back to null, so the next Create
		/// builds a fresh instance.
		/// </summary>
		private static SpriteCache MyForm;

		/// <summary>
		/// Starts true, so offline-only controls stay hidden until the background probe fails.
		/// GetOnline writes it from a worker thread, and ConnectKeyCode writes it on failures.
		/// </summary>
		private bool IsOnline = true;

		private LinkButton WebLink = new LinkButton();

		private LinkButton EMailLink = new LinkButton();

		/// <summary>
		/// Makes the default radio choice on the TChoice page happen only on the first visit, so
		/// later visits keep what the user picked.
		/// </summary>
		private bool SetChoice;

		/// <summary>
		/// Static so that the static NextDate can read it. It holds the result of Keyboard.F15, or
		/// -1 when that call throws. Above -1 the trial radio is enabled, and at 0 or more the T
		/// page shows Next.
		/// </summary>
		private static int T = -1;

		public SpriteCache(bool NewAbout) : base(false, !NewAbout)
		{
			// The connectivity probe starts before any control exists. It touches the form only
			// through Invoke, and only when it finds no connection.
			Thread thread = HCSafeThread.Start(GetOnline);
			thread.Priority = ThreadPriority.BelowNormal;
			MyAbout = NewAbout;
			base.Icon = ImageManager.GetIconFromImage("Info");
			if (NewAbout)
			{
				base.Text = Lang.Get(MouseCache.E9);
			}
			else
			{
				base.Text = Lang.Get(MouseCache.E10);
			}
			if (Tools.IsBeta)
			{
				HCForm hCForm = this;
				hCForm.Text = string.Concat(hCForm.Text, " [Beta]");
			}
			base.Controls.Add(WebLink);
			WebLink.Text = new LangText("www.vendor.example");
			WebLink.Url = "http://www.vendor.example";
			base.Controls.Add(EMailLink);
			EMailLink.Text = new LangText("info@vendor.example");
			EMailLink.Url = "mailto:info@vendor.example";
			base.Controls.Add(MyK);
			// Text is assigned after the handler is attached, so the handler may run here. It does
			// nothing unless MyPage is LK.
			MyK.OnTextChanged += MyProjectKeyCode_OnTextChanged;
			MyK.OnSubmit += OK_Click;
			MyK.Text = Keyboard.F7;
			base.Controls.Add(MyU);
			MyU.OnTextChanged += MyUpgradeCode_OnTextChanged;
			MyU.OnSubmit += MyUpgrade_Click;
			MyU.Text = Keyboard.F9;
			MyU.Visible = false;
			base.Controls.Add(MyCopy);
			base.Controls.Add(MyPaste);
			MyCopy.Text = new LangText("~Copy");
			MyPaste.Text = new LangText("~Paste");
			MyCopy.Click += MyCopy_Click;
			MyPaste.Click += MyPaste_Click;
			MyCopy.Visible = false;
			MyPaste.Visible = false;
			base.Controls.Add(MyPrevious);
			MyPrevious.Text = new LangText("~Previous");
			base.Controls.Add(MyNext);
			base.Controls.Add(MyFreeT);
			base.Controls.Add(MyANow);
			base.Controls.Add(MyFree);
			base.Controls.Add(MyBuyNow);
			base.Controls.Add(MyIDark);
			base.Controls.Add(MyILight);
			base.Controls.Add(MyLBeginner);
			base.Controls.Add(MyLIntermediate);
			base.Controls.Add(MyLPro);
			MyIDark.Visible = false;
			MyILight.Visible = false;
			MyLBeginner.Visible = false;
			MyLIntermediate.Visible = false;
			MyLPro.Visible = false;
			MyIDark.Click += MyIDark_Click;
			MyILight.Click += MyILight_Click;
			MyLBeginner.Click += MyLBeginner_Click;
			MyLIntermediate.Click += MyLIntermediate_Click;
			MyLPro.Click += MyLPro_Click;
			// Exactly one of the two interface radios is checked when ArtColors.Interface is Dark
			// or Light.
			MyIDark.Checked = (ArtColors.Interface == Interfaces.Dark);
			MyILight.Checked = (ArtColors.Interface == Interfaces.Light);
			// The size buckets cover every integer exactly once: above 4 is beginner, 3 to 4 is
			// intermediate, below 3 is pro. For example, size 5 checks beginner, 3 checks
			// intermediate and 1 checks pro.
			MyLBeginner.Checked = (Art.InterfaceSize > 4);
			MyLIntermediate.Checked = (Art.InterfaceSize >= 3 && Art.InterfaceSize <= 4);
			MyLPro.Checked = (Art.InterfaceSize < 3);
			// In about mode the Internet settings button is never added, which matches the
			// !MyAbout tests in MySetPage, OnResize and OnRender.
			if (!NewAbout)
			{
				base.Controls.Add(MyInternetSettings);
			}
			base.Controls.Add(MyAOffline);
			base.Controls.Add(MyD);
			MyInternetSettings.Text = new LangText("~InternetSettings");
			MyAOffline.Text = new LangText("~" + MouseCache.E17);
			MyNext.EnabledChanged += MyNext_EnabledChanged;
			MyK.Visible = false;
			MyPrevious.Visible = false;
			MyBuyNow.Visible = false;
			MyD.Visible = false;
			MyD.Text = new LangText("~" + MouseCache.E16);
			MyD.Click += MyDeactivate_Click;
			MyAOffline.Visible = false;
			MyAOffline.Click += MyOffline_Click;
			MyInternetSettings.Visible = false;
			MyInternetSettings.Click += MyInternetSettings_Click;
			MyBuyNow.Text = new LangText("~BuyNow");
			MyFreeT.Text = (string)new LangText("~FreeTrial");
			MyFreeT.Visible = false;
			MyFreeT.Click += MyFreeT_Click;
			MyANow.Text = (string)new LangText("~" + MouseCache.E15);
			MyANow.Visible = false;
			MyANow.Click += MyANow_Click;
			MyFree.Text = (string)new LangText("~FreeVersion");
			MyFree.Visible = false;
			MyFree.Click += MyFree_Click;
			MyPrevious.Click += MyPrevious_Click;
			MyNext.Click += MyNext_Click;
			MyBuyNow.Click += MyBuyNow_Click;
			MyNext.Focus();
			base.Controls.Add((HCControl)MyGenText);
			MyGenText.Multiline = true;
			((HCControl)MyGenText).Visible = false;
			MyGenText.ReadOnly = true;
			base.Controls.Add((HCControl)MyActiveText);
			((HCControl)MyActiveText).Visible = false;
			MyActiveText.TextChanged += MyOfflineText_OnTextChanged;
			((HCControl)MyGenText).GotFocus += MyScancodeText_GotFocus;
			if (MyAbout)
			{
				MyNext.Text = new LangText("~" + MouseCache.E10);
			}
			else
			{
				MyNext.Text = new LangText("~Agree");
			}
			SetInnerSize(SoftwareSettings.DialogSize);
			if (NewAbout)
			{
				CenterParent();
			}
			else
			{
				((MonoMac.AppKit.NSWindow)this).Center();
			}
			// Raising TopMost and then clearing it brings the window in front of others without
			// keeping it always on top.
			base.TopMost = true;
			base.TopMost = false;
			// A throw here leaves T at -1 and keeps the message in TError for rendering and
			// tracking.
			try
			{
				T = Keyboard.F15();
			}
			catch (Exception ex)
			{
				TError = ex.Message;
				T = -1;
			}
			MyLanguages.ShowName = false;
			base.Controls.Add(MyLanguages);
			MyLanguages.Name = new LangText("~Language");
			MyLanguages.Sort = true;
			MyLanguages.Choice = Lang.GetLoadedNames();
			// The current language is set before OnChanged is attached, so this first assignment
			// does not write back to DrarevexSettings.
			MyLanguages.Value = DrarevexSettings.Language.ToString();
			MyLanguages.OnChanged += MyLanguages_OnChanged;
			// The title is rebuilt whenever the language changes, so it follows the new
			// translation.
			DrarevexSettings.OnLanguageChanged += Refresh;
			if (!NewAbout)
			{
				DrarevexSettings.OnChanged += DrarevexSettings_OnChanged;
			}
			// Sends exactly one tracking token. About mode sends E9. If T is above -1 and
			// FindNextDate is false, it sends E11 with T and TError. If FindNextDate is true, it
			// sends E10. Otherwise it sends E21.
			if (NewAbout)
			{
				Tools.Track(Tools.PlatformCode + MouseCache.E9);
			}
			else if (T > -1 && !Tools.FindNextDate())
			{
				Tools.Track(Tools.PlatformCode + MouseCache.E11 + "," + T + "," + TError);
			}
			else if (Tools.FindNextDate())
			{
				Tools.Track(Tools.PlatformCode + MouseCache.E10);
			}
			else
			{
				Tools.Track(Tools.PlatformCode + MouseCache.E21);
			}
			Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
		}

		/// <summary>
		/// The first call builds the form without calling SetAbout. Later calls reuse the live
		/// instance and send it through SetAbout, which resets the page to Warning and restarts the
		/// probe.
		/// </summary>
		public static SpriteCache Create(bool NewAbout)
		{
			if (MyForm == null)
			{
				MyForm = new SpriteCache(NewAbout);
				MyForm.Disposed += delegate
				{
					MyForm = null;
				};
			}
			else
			{
				MyForm.SetAbout(NewAbout);
			}
			return MyForm;
		}

		/// <summary>
		/// Re-runs the connectivity probe and builds a title that, unlike the constructor and
		/// Refresh, includes the product name and major.minor version. For example, version 2.3
		/// gives "&lt;name&gt; 2.3 &lt;text&gt;". It then resets to the Warning page.
		/// </summary>
		protected void SetAbout(bool NewAbout)
		{
			Thread thread = HCSafeThread.Start(GetOnline);
			thread.Priority = ThreadPriority.BelowNormal;
			MyAbout = NewAbout;
			Version version = Tools.Version;
			if (NewAbout)
			{
				base.Text = SoftwareSettings.FullSoftwareName + " " + version.Major + "." + version.Minor + " " + Lang.Get(MouseCache.E9);
			}
			else
			{
				base.Text = SoftwareSettings.FullSoftwareName + " " + version.Major + "." + version.Minor + " " + Lang.Get(MouseCache.E10);
			}
			if (Tools.IsBeta)
			{
				HCForm hCForm = this;
				hCForm.Text = string.Concat(hCForm.Text, " [Beta]");
			}
			if (MyAbout)
			{
				MyNext.Text = new LangText("~" + MouseCache.E10);
			}
			else
			{
				MyNext.Text = new LangText("~Agree");
			}
			MyPage = LPage.Warning;
			MySetPage();
		}

		/// <summary>
		/// The three layout radios are made exclusive by hand. Each handler clears the other two
		/// and leaves the clicked button's own state to the control.
		/// </summary>
		private void MyLPro_Click(object Value)
		{
			MyLBeginner.Checked = false;
			MyLIntermediate.Checked = false;
		}

		private void MyLBeginner_Click(object Value)
		{
			MyLPro.Checked = false;
			MyLIntermediate.Checked = false;
		}

		private void MyLIntermediate_Click(object Value)
		{
			MyLPro.Checked = false;
			MyLBeginner.Checked = false;
		}

		/// <summary>
		/// Same manual exclusion for the pair of interface radios.
		/// </summary>
		private void MyILight_Click(object Value)
		{
			MyIDark.Checked = false;
		}

		private void MyIDark_Click(object Value)
		{
			MyILight.Checked = false;
		}

		/// <summary>
		/// A new interface size changes button metrics, so the layout is recomputed.
		/// </summary>
		private void Art_OnInterfaceSizeChanged()
		{
			OnResize(null);
		}

		/// <summary>
		/// Runs on a worker thread. It tries the server's Hello task first, then a general host,
		/// and stores the result. Exceptions from Invoke are swallowed because the form can be
		/// disposed between the IsDisposed check and the call.
		/// </summary>
		private void GetOnline()
		{
			string Message = string.Empty;
			bool flag = Tools.InternetCheckConnection("http://www.vendor.example/Xml.aspx?Task=Hello", false, ref Message);
			if (!flag)
			{
				flag = Tools.InternetCheckConnection("http://www.google.com", false, ref Message);
			}
			// A successful probe leaves IsOnline true and triggers no redraw, because the field
			// already started as true.
			IsOnline = flag;
			if (!IsOnline && !IsDisposed)
			{
				try
				{
					if (InvokeRequired)
					{
						Invoke(new VEmpty(GetOnline2));
					}
					else
					{
						GetOnline2();
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Must run on the UI thread. It rebuilds the page so the offline activation button can
		/// appear, then lays out and repaints.
		/// </summary>
		private void GetOnline2()
		{
			MySetPage();
			OnResize(null);
			Invalidate();
		}

		/// <summary>
		/// Settings changes can come from another thread, so the handler re-enters itself through
		/// Invoke before refreshing.
		/// </summary>
		private void DrarevexSettings_OnChanged()
		{
			if (InvokeRequired)
			{
				Invoke(new VEmpty(DrarevexSettings_OnChanged));
			}
			else
			{
				DrarevexSettings.Refresh();
			}
		}

		/// <summary>
		/// Rebuilds only the localized title and Beta suffix. Unlike SetAbout, it leaves out the
		/// version.
		/// </summary>
		private void Refresh()
		{
			if (MyAbout)
			{
				base.Text = Lang.Get(MouseCache.E9);
			}
			else
			{
				base.Text = Lang.Get(MouseCache.E10);
			}
			if (Tools.IsBeta)
			{
				HCForm hCForm = this;
				hCForm.Text = string.Concat(hCForm.Text, " [Beta]");
			}
			Invalidate();
		}

		/// <summary>
		/// Spaces are removed so a display name maps to an enum identifier; for example, "Foo Bar"
		/// is parsed as "FooBar". If parsing fails, the exception is swallowed and the language
		/// stays unchanged.
		/// </summary>
		private void MyLanguages_OnChanged(object Value)
		{
			try
			{
				DrarevexSettings.Language = (LanguageNames)Enum.Parse(typeof(LanguageNames), MyLanguages.Value.Replace(" ", string.Empty));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Records the language in effect when the dialog closes.
		/// </summary>
		public override void OnBaseClosing(HCCancelEvent e)
		{
			Tools.Track(Tools.PlatformCode + "Language," + DrarevexSettings.Language);
			base.OnBaseClosing(e);
		}

		/// <summary>
		/// Next is enabled exactly when the reply box holds any text. This overrides the
		/// Keyboard.F2 check MySetPage made when it entered the offline page.
		/// </summary>
		private void MyOfflineText_OnTextChanged(object sender)
		{
			if (!string.IsNullOrEmpty(((HCControl)MyActiveText).Text))
			{
				MyNext.Enabled = true;
			}
			else
			{
				MyNext.Enabled = false;
			}
		}

		/// <summary>
		/// Selects all the text on focus so the product code can be copied in one step.
		/// </summary>
		private void MyScancodeText_GotFocus(object sender)
		{
			MyGenText.SelectionStart = 0;
			MyGenText.SelectionLength = ((HCControl)MyGenText).Text.Length;
		}

		/// <summary>
		/// The handler is called directly afterwards so Next reflects the pasted text right away.
		/// </summary>
		private void MyPaste_Click(object Value)
		{
			if (HCClipboard.ContainsText())
			{
				((HCControl)MyActiveText).Text = HCClipboard.GetText();
				MyOfflineText_OnTextChanged(null);
			}
		}

		private void MyCopy_Click(object Value)
		{
			HCClipboard.SetText(((HCControl)MyGenText).Text);
		}

		/// <summary>
		/// On the LK page with major version above 1, an F3 result of 2 for the typed key leads to
		/// the upgrade page instead of offline activation.
		/// </summary>
		private void MyOffline_Click(object Value)
		{
			if (MyPage == LPage.LK && Tools.Version.Major > 1)
			{
				int num = Keyboard.F3(MyK.Text);
				if (num == 2)
				{
					MyPage = LPage.UpLK;
					MySetPage();
					return;
				}
			}
			MyPage = LPage.AOffline;
			MySetPage();
		}

		private void MyInternetSettings_Click(object Value)
		{
			InternetSettingsForm internetSettingsForm = InternetSettingsForm.Create();
			internetSettingsForm.ShowDialog(this);
		}

		/// <summary>
		/// Submit in the key field moves on only when Keyboard.F2 accepts the text. Otherwise the
		/// key is ignored without any message.
		/// </summary>
		private void OK_Click(object Value)
		{
			if (Keyboard.F2(MyK.Text))
			{
				MyNext_Click(null);
			}
		}

		/// <summary>
		/// The upgrade field works the same way, using Keyboard.F12.
		/// </summary>
		private void MyUpgrade_Click(object Value)
		{
			if (Keyboard.F12(MyU.Text))
			{
				MyNext_Click(null);
			}
		}

		private void MyNext_EnabledChanged(object sender)
		{
			Invalidate();
		}

		/// <summary>
		/// Returns true without showing the dialog in three cases: FindNextDate reports true or the
		/// XML file activation succeeds; the FV flag is set and the stored E23 date is today; or
		/// F15 gives a positive value and the stored date is today. Otherwise it returns whether
		/// the dialog closed with OK.
		/// </summary>
		public bool Start()
		{
			Tools.F21 = true;
			if (Tools.FindNextDate() || DetectInternet())
			{
				Tools.F23 = !string.IsNullOrEmpty(Keyboard.F7);
				Tools.Track(Tools.PlatformCode + "Start," + Keyboard.F7);
				return true;
			}
			if (SoftwareSettings.GetBoolean("FV"))
			{
				// The stored value is written as DateTime.Now.Date, so the difference is a whole
				// number of days. Today gives 0, which is below 1 and skips the dialog; yesterday
				// gives 1.0, which does not. The default of 2000-01-01 always forces the dialog.
				DateTime dateTime = Tools.StringToDateTime(SoftwareSettings.GetGlobalString(MouseCache.E23, "2000.01.01 00:00:00"));
				TimeSpan timeSpan = DateTime.Today - dateTime;
				if (timeSpan.TotalDays < 1.0)
				{
					Keyboard.F5 = false;
					Tools.Track(Tools.PlatformCode + "StartFV");
					return true;
				}
				DialogResult dialogResult = ShowDialog();
				return dialogResult == DialogResult.OK;
			}
			// If F15 throws, num stays -1, the date shortcut is skipped and the dialog is shown.
			int num = -1;
			try
			{
				num = Keyboard.F15();
			}
			catch
			{
			}
			if (num > 0)
			{
				DateTime dateTime2 = Tools.StringToDateTime(SoftwareSettings.GetGlobalString(MouseCache.E23, "2000.01.01 00:00:00"));
				if ((DateTime.Today - dateTime2).TotalDays < 1.0)
				{
					Tools.F23 = true;
					return true;
				}
			}
			DialogResult dialogResult2 = ShowDialog();
			return dialogResult2 == DialogResult.OK;
		}

		/// <summary>
		/// Looks for "&lt;E15&gt;.xml" beside the executable. On Mac, "MonoBundle" in the directory
		/// path is replaced with "Resources". Any exception, a missing file or a wrong root name
		/// returns false, so Start falls through to the dialog.
		/// </summary>
		private bool DetectInternet()
		{
			try
			{
				string text = null;
				text = ((!Tools.IsRunningOnMac) ? (Path.GetDirectoryName(SystemInformation.ExecutablePath) + Path.DirectorySeparatorChar + MouseCache.E15 + ".xml") : (Path.GetDirectoryName(SystemInformation.ExecutablePath).Replace("MonoBundle", "Resources") + Path.DirectorySeparatorChar + MouseCache.E15 + ".xml"));
				if (File.Exists(text))
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.LoadXml(HCIO.Load(text));
					if (xmlDocument.DocumentElement != null && Tools.StringToLower(xmlDocument.DocumentElement.Name) == Tools.StringToLower(MouseCache.E15))
					{
						string text2 = null;
						string text3 = null;
						// Child names are matched case-insensitively, and a later duplicate
						// overwrites an earlier one. Dashes are removed, so "AB-CD" becomes
						// "ABCD".
						for (XmlNode xmlNode = xmlDocument.DocumentElement.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
						{
							switch (Tools.StringToLower(xmlNode.Name))
							{
							case "key":
								text2 = xmlNode.InnerText.Trim().Replace("-", string.Empty);
								break;
							case "upgrade":
								text3 = xmlNode.InnerText.Trim().Replace("-", string.Empty);
								break;
							}
						}
						if (Tools.Version.Major > 1)
						{
							// An even F3 result of 14 or less without an upgrade code stops the
							// automatic path here, leaving the user to enter an upgrade in the
							// dialog.
							int productOption = Keyboard.F3(text2);
							if (productOption % 2 == 0 && productOption <= 14 && string.IsNullOrEmpty(text3))
							{
								Tools.WriteLine("Auto Up");
								return false;
							}
						}
						Tools.WriteLine("Auto " + text2 + "," + text3);
						int LVersion = 0;
						int LSpec = 0;
						// Passes null as parent, so any failure messages appear without an owner
						// window. Only on success are the key and upgrade stored and the global
						// settings saved.
						if (ConnectKeyCode(null, text2, text3, ref LVersion, ref LSpec))
						{
							Keyboard.F10(text2, LVersion, LSpec);
							Keyboard.F11(text3);
							SoftwareSettings.SaveGlobal();
							return true;
						}
					}
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Acts only when a stored key exists and the server confirms deactivation. It then clears
		/// the key, version, spec and upgrade, saves, and rebuilds the page.
		/// </summary>
		private void MyDeactivate_Click(object Value)
		{
			if (Keyboard.F7 != null && SpriteCache.DeactivateKeyCode(this, Keyboard.F7))
			{
				Keyboard.F10(null, 0, 0);
				Keyboard.F11(null);
				SoftwareSettings.SaveGlobal();
				MySetPage();
			}
		}

		/// <summary>
		/// Changes are ignored on other pages. On LK, Next and the offline button are enabled
		/// together by Keyboard.F2's result.
		/// </summary>
		private void MyProjectKeyCode_OnTextChanged(object Value)
		{
			if (MyPage == LPage.LK)
			{
				MyNext.Enabled = Keyboard.F2(MyK.Text);
				MyAOffline.Enabled = MyNext.Enabled;
			}
		}

		/// <summary>
		/// An upgrade code equal to the current key is refused even if Keyboard.F12 accepts it.
		/// </summary>
		private void MyUpgradeCode_OnTextChanged(object Value)
		{
			if (MyPage == LPage.UpLK)
			{
				MyNext.Enabled = (MyU.Text != MyK.Text && Keyboard.F12(MyU.Text));
				MyAOffline.Enabled = MyNext.Enabled;
			}
		}

		private void MyBuyNow_Click(object Value)
		{
			Keyboard.F4(this, false);
		}

		/// <summary>
		/// Rendering is paused while every control is hidden and the page's controls are shown, so
		/// no half-built page is painted. A new control must be hidden in the first block too, or
		/// it stays visible on every page.
		/// </summary>
		private void MySetPage()
		{
			base.Rendering = false;
			WebLink.Visible = false;
			EMailLink.Visible = false;
			MyCopy.Visible = false;
			MyPaste.Visible = false;
			((HCControl)MyGenText).Visible = false;
			((HCControl)MyActiveText).Visible = false;
			MyPrevious.Visible = false;
			MyK.Visible = false;
			MyU.Visible = false;
			MyBuyNow.Visible = false;
			MyFreeT.Visible = false;
			MyANow.Visible = false;
			MyFree.Visible = false;
			MyD.Visible = false;
			MyAOffline.Visible = false;
			MyInternetSettings.Visible = false;
			MyLanguages.Visible = false;
			MyNext.Visible = false;
			MyIDark.Visible = false;
			MyILight.Visible = false;
			MyLBeginner.Visible = false;
			MyLIntermediate.Visible = false;
			MyLPro.Visible = false;
			switch (MyPage)
			{
			case LPage.Interface:
				MyIDark.Visible = true;
				MyILight.Visible = true;
				MyLBeginner.Visible = true;
				MyLIntermediate.Visible = true;
				MyLPro.Visible = true;
				MyNext.Visible = true;
				MyNext.Enabled = true;
				MyPrevious.Visible = true;
				MyPrevious.Enabled = true;
				MyNext.Text = new LangText("~StartTrial");
				break;
			// The trial radio is enabled only when T is above -1. On the first visit, the default
			// is Free if the FV flag is set, otherwise Trial if enabled, otherwise Activate now.
			case LPage.TChoice:
				MyFreeT.Visible = true;
				MyFreeT.Enabled = (T > -1);
				MyANow.Visible = true;
				MyFree.Visible = true;
				if (!SetChoice)
				{
					if (SoftwareSettings.GetBoolean("FV"))
					{
						MyFree.Checked = true;
					}
					else if (MyFreeT.Enabled)
					{
						MyFreeT.Checked = true;
					}
					else
					{
						MyANow.Checked = true;
					}
					SetChoice = true;
				}
				MyNext.Visible = true;
				MyNext.Enabled = true;
				MyPrevious.Visible = true;
				MyPrevious.Enabled = true;
				MyNext.Text = new LangText("~Continue");
				break;
			case LPage.Warning:
				MyLanguages.Visible = true;
				MyNext.Visible = true;
				MyNext.Enabled = true;
				WebLink.Visible = true;
				EMailLink.Visible = true;
				if (MyAbout)
				{
					MyNext.Text = new LangText("~" + MouseCache.E10);
				}
				else
				{
					MyNext.Text = new LangText("~Agree");
				}
				MyNext.Focus();
				break;
			// When FindNextDate reports true, the upgrade field is disabled and focus goes to
			// Previous. Next needs Keyboard.F12 to accept the text and the text to differ from
			// MyK.
			case LPage.UpLK:
				MyPrevious.Visible = true;
				MyU.Visible = true;
				MyU.Enabled = !Tools.FindNextDate();
				MyNext.Visible = true;
				MyInternetSettings.Visible = !MyAbout;
				// The offline button only appears when the last probe failed. It is enabled only
				// when Next is, so an offline activation needs an acceptable code first.
				MyAOffline.Visible = !Tools.FindNextDate() && !IsOnline;
				MyNext.Enabled = (Keyboard.F12(MyU.Text) && MyU.Text != MyK.Text);
				MyNext.Text = new LangText("~" + MouseCache.E22);
				MyAOffline.Enabled = (!IsOnline && MyNext.Enabled);
				if (MyU.Enabled)
				{
					MyU.Focus();
				}
				else
				{
					MyPrevious.Focus();
				}
				break;
			// When FindNextDate reports true, the key field is locked and Buy is hidden,
			// Deactivate appears, and Next reads Continue (hidden in about mode). Otherwise Next
			// follows Keyboard.F2 on the typed key.
			case LPage.LK:
				MyPrevious.Visible = true;
				MyK.Visible = true;
				MyK.Enabled = !Tools.FindNextDate();
				MyBuyNow.Visible = !Tools.FindNextDate();
				MyInternetSettings.Visible = !MyAbout;
				MyAOffline.Visible = !Tools.FindNextDate() && !IsOnline;
				MyD.Visible = Tools.FindNextDate();
				if (MyK.Enabled)
				{
					MyK.Focus();
				}
				else
				{
					MyPrevious.Focus();
				}
				MyNext.Visible = true;
				if (Tools.FindNextDate())
				{
					MyNext.Visible = !MyAbout;
					MyNext.Text = new LangText("~Continue");
				}
				else
				{
					MyNext.Enabled = Keyboard.F2(MyK.Text);
					MyNext.Text = new LangText("~" + MouseCache.E15);
					MyAOffline.Enabled = (!IsOnline && MyNext.Enabled);
				}
				break;
			// Next is shown only when T is 0 or more, so a failed F15 call leaves only Previous
			// and Buy.
			case LPage.T:
				MyPrevious.Visible = true;
				MyBuyNow.Visible = true;
				MyNext.Visible = (T >= 0);
				MyNext.Enabled = true;
				MyNext.Focus();
				if (SoftwareSettings.GetBoolean("InterfaceChoiceShown", false))
				{
					MyNext.Text = new LangText("~StartTrial");
				}
				else
				{
					MyNext.Text = new LangText("~Continue");
				}
				break;
			// Shows the product code, formatted by Tools.F101, inside brackets, with everything
			// selected for copying. Next starts enabled by Keyboard.F2 on the reply box and
			// afterwards follows MyOfflineText_OnTextChanged.
			case LPage.AOffline:
				((HCControl)MyGenText).Visible = true;
				((HCControl)MyActiveText).Visible = true;
				MyPrevious.Visible = true;
				MyCopy.Visible = true;
				MyPaste.Visible = true;
				((HCControl)MyGenText).Text = "[" + MouseCache.E15 + ": " + Tools.F101(GetProductCode()) + " ]";
				((HCControl)MyGenText).Focus();
				MyGenText.SelectionStart = 0;
				MyGenText.SelectionLength = ((HCControl)MyGenText).Text.Length;
				MyNext.Text = new LangText("~" + MouseCache.E15);
				MyNext.Enabled = Keyboard.F2(((HCControl)MyActiveText).Text);
				MyNext.Visible = true;
				break;
			}
			// Layout runs before rendering is turned back on, so newly shown controls get their
			// bounds before they are drawn.
			AddInvalidate();
			OnResize(null);
			base.Rendering = true;
		}

		/// <summary>
		/// Builds a comma-separated string: key (plus "|upgrade" when MyU has text and major
		/// version is above 1), LCode, major version, PC name, organization, culture name, Windows
		/// id and MAC address. For example: "KEY,L1,2,PC,Org,English (United States),id,mac".
		/// </summary>
		private string GetProductCode()
		{
			// GetScanCode removes commas from each user-facing field so the field count stays
			// fixed. The expected offline reply suffix is computed from this exact string, so any
			// change here changes which replies are accepted.
			string text = GetScanCode(MyK.Text);
			if (MyU.Text != null && Tools.Version.Major > 1)
			{
				string text2 = text;
				text = text2 + "|" + GetScanCode(MyU.Text);
			}
			string text3 = text;
			text = text3 + "," + SoftwareSettings.LCode + "," + Tools.Version.Major + "," + GetScanCode(SoftwareSettings.PCName) + "," + GetScanCode(SoftwareSettings.PCOrganization) + "," + GetScanCode(CultureInfo.CurrentCulture.EnglishName);
			text = text + "," + Reg.ReadWindowsId();
			string text4 = Reg.ReadMacAddress();
			text = text + "," + text4;
			return text;
		}

		/// <summary>
		/// Choosing the trial clears the FV flag and saves at once. The other two choices write
		/// nothing until Next.
		/// </summary>
		private void MyFreeT_Click(object Value)
		{
			MyANow.Checked = false;
			MyFree.Checked = false;
			SoftwareSettings.SetBoolean("FV", false);
			SoftwareSettings.Save();
		}

		private void MyANow_Click(object Value)
		{
			MyFreeT.Checked = false;
			MyFree.Checked = false;
		}

		private void MyFree_Click(object Value)
		{
			MyFreeT.Checked = false;
			MyANow.Checked = false;
		}

		/// <summary>
		/// Null or empty input is returned unchanged, so a null field just joins as an empty
		/// string.
		/// </summary>
		private string GetScanCode(string Text)
		{
			if (string.IsNullOrEmpty(Text))
			{
				return Text;
			}
			return Text.Replace(",", string.Empty);
		}

		/// <summary>
		/// Back map: Interface to T, LK to Warning (about mode) or TChoice, TChoice to Warning,
		/// UpLK to LK, T to TChoice, AOffline to LK. Warning has no back step.
		/// </summary>
		private void MyPrevious_Click(object Value)
		{
			switch (MyPage)
			{
			case LPage.Interface:
				MyPage = LPage.T;
				MySetPage();
				break;
			case LPage.LK:
				if (MyAbout)
				{
					MyPage = LPage.Warning;
				}
				else
				{
					MyPage = LPage.TChoice;
				}
				MySetPage();
				break;
			case LPage.TChoice:
				MyPage = LPage.Warning;
				MySetPage();
				break;
			case LPage.UpLK:
				MyPage = LPage.LK;
				MySetPage();
				break;
			case LPage.T:
				MyPage = LPage.TChoice;
				MySetPage();
				break;
			case LPage.AOffline:
				MyPage = LPage.LK;
				MySetPage();
				break;
			}
		}

		private void MyNext_Click(object Value)
		{
			switch (MyPage)
			{
			// Saves the interface colour, then moves the size only when it lies outside the chosen
			// bucket. Beginner at size 4 becomes 5 with small icons and no text, while beginner at
			// size 6 keeps both its size and its icons. ToolbarIcons is saved either way.
			case LPage.Interface:
				if (MyILight.Checked)
				{
					ArtColors.Interface = Interfaces.Light;
					SoftwareSettings.SetString("Interface", "Light");
				}
				else
				{
					ArtColors.Interface = Interfaces.Dark;
					SoftwareSettings.SetString("Interface", "Dark");
				}
				if (MyLBeginner.Checked)
				{
					if (Art.InterfaceSize < 5)
					{
						Art.InterfaceSize = 5;
						ArtColors.ToolbarIcons = ToolbarIcons.IconsSmallNoText;
					}
				}
				else if (MyLIntermediate.Checked)
				{
					if (Art.InterfaceSize < 3 || Art.InterfaceSize > 4)
					{
						Art.InterfaceSize = 3;
						ArtColors.ToolbarIcons = ToolbarIcons.IconsSmallNoText;
					}
				}
				else if (Art.InterfaceSize > 2)
				{
					Art.InterfaceSize = 1;
					ArtColors.ToolbarIcons = ToolbarIcons.IconsBigText;
				}
				SoftwareSettings.SetString("ToolbarIcons", ArtColors.ToolbarIcons.ToString());
				// Marks the interface choice as done, so a later Next on the T page closes
				// directly instead of coming back here.
				SoftwareSettings.SetBoolean("InterfaceChoiceShown", true);
				SoftwareSettings.Save();
				base.DialogResult = DialogResult.OK;
				Tools.F23 = true;
				Close();
				break;
			// Trial leads to the T page and Activate leads to LK. Free sets FV, stores today's
			// date under E23 for Start's same-day check, closes with OK and sets Keyboard.F5 to
			// false. MySetPage still runs after Close in that branch.
			case LPage.TChoice:
				if (MyFreeT.Checked)
				{
					MyPage = LPage.T;
				}
				else if (MyFree.Checked)
				{
					SoftwareSettings.SetBoolean("FV", true);
					Tools.Track(Tools.PlatformCode + "StartFV");
					SoftwareSettings.Save();
					SoftwareSettings.SetGlobalString(MouseCache.E23, Tools.DateTimeToString(DateTime.Now.Date));
					SoftwareSettings.SaveGlobal();
					base.DialogResult = DialogResult.OK;
					Keyboard.F5 = false;
					Close();
				}
				else
				{
					MyPage = LPage.LK;
				}
				MySetPage();
				break;
			case LPage.Warning:
				if (MyAbout)
				{
					MyPage = LPage.LK;
				}
				else
				{
					MyPage = LPage.TChoice;
				}
				MySetPage();
				break;
			// Stores today's date under E23 before deciding. This is the date Start compares with
			// the current day when F15 gives a positive value.
			case LPage.T:
				SoftwareSettings.SetGlobalString(MouseCache.E23, Tools.DateTimeToString(DateTime.Now.Date));
				SoftwareSettings.SaveGlobal();
				if (SoftwareSettings.GetBoolean("InterfaceChoiceShown", false))
				{
					SoftwareSettings.Save();
					base.DialogResult = DialogResult.OK;
					Tools.F23 = true;
					Close();
				}
				else
				{
					MyPage = LPage.Interface;
					MySetPage();
				}
				break;
			// The server is contacted only when FindNextDate is false, the upgrade is exactly 12
			// characters and differs from the key. In any other case the dialog closes with OK. On
			// failure the page stays as it is; ConnectKeyCode has already shown the message.
			case LPage.UpLK:
				if (!Tools.FindNextDate() && MyU.Text.Length == 12 && MyU.Text != MyK.Text)
				{
					int LVersion = 0;
					int LSpec = 0;
					if (ConnectKeyCode(this, MyK.Text, MyU.Text, ref LVersion, ref LSpec))
					{
						Keyboard.F10(MyK.Text, LVersion, LSpec);
						Keyboard.F11(MyU.Text);
						SoftwareSettings.SaveGlobal();
						MyPage = LPage.LK;
						MySetPage();
						SystemSounds.Exclamation.Play();
					}
				}
				else
				{
					base.DialogResult = DialogResult.OK;
					Close();
				}
				break;
			case LPage.LK:
				if (!Tools.FindNextDate() && MyK.Text.Length == 12)
				{
					int LVersion2 = 0;
					int LSpec2 = 0;
					// With major version above 1, an even F3 result of 14 or less sends the user
					// to the upgrade page before any server call.
					if (Tools.Version.Major > 1)
					{
						int productOption = Keyboard.F3(MyK.Text);
						if (productOption % 2 == 0 && productOption <= 14)
						{
							MyPage = LPage.UpLK;
							MySetPage();
							return;
						}
					}
					if (ConnectKeyCode(this, MyK.Text, null, ref LVersion2, ref LSpec2))
					{
						Keyboard.F10(MyK.Text, LVersion2, LSpec2);
						SoftwareSettings.SaveGlobal();
						// After the key is stored, MySetPage rebuilds the LK page so it reflects
						// the newly stored key, and a beep confirms success.
						MySetPage();
						SystemSounds.Exclamation.Play();
					}
				}
				else
				{
					base.DialogResult = DialogResult.OK;
					Close();
				}
				break;
			case LPage.AOffline:
			{
				// The expected suffix comes from the product code: each character times its
				// 1-based position, summed, then the integer square root. For "AB": 65·1+66·2 =
				// 197, whose square root is about 14.03, giving 14.
				string productCode = GetProductCode();
				long num = 0L;
				for (int i = 0; i < productCode.Length; i++)
				{
					num += productCode[i] * (i + 1);
				}
				num = (int)Math.Sqrt(num);
				string text = num.ToString();
				string text2 = null;
				// Each digit is shifted by 17, which turns '0'..'9' (48–57) into 'A'..'J'. So 14
				// becomes "BE".
				for (int j = 0; j < text.Length; j++)
				{
					text2 += (char)(17 + text[j]);
				}
				// The reply needs more than 3 characters. The first letter minus 'A' is num2, the
				// second is num3, and the third and fourth form the two digits of num4. "ABCD"
				// gives 0, 1 and 23, and (0+23) % 10 = 3 ≠ 1, so it is rejected.
				string text3 = ((HCControl)MyActiveText).Text.Trim().ToUpper();
				if (text3.Length > 3)
				{
					int num2 = text3[0] - 65;
					int num3 = text3[1] - 65;
					int num4 = 10 * (text3[2] - 65) + (text3[3] - 65);
					if (Tools.StringToUpper(text3.Trim()).EndsWith(text2) && (num2 + num4) % 10 == num3)
					{
						// num2 and num4 take the version and spec positions that ConnectKeyCode's
						// results fill in the online path.
						Keyboard.F10(MyK.Text, num2, num4);
						SoftwareSettings.SaveGlobal();
						// Storing alone is not treated as success. Only if FindNextDate reports
						// true and a key is stored does the dialog go back to LK; otherwise the
						// failure is tracked with the key and a message is shown.
						if (Tools.FindNextDate() && Keyboard.F7 != null)
						{
							MyPage = LPage.LK;
							MySetPage();
							SystemSounds.Exclamation.Play();
							Tools.Track(Tools.PlatformCode + MouseCache.E17);
						}
						else
						{
							Tools.Track(Tools.PlatformCode + MouseCache.E17 + "Failed," + MyK.Text);
							MessageForm.Show(this, Lang.Get(MouseCache.E18), Lang.Get(MouseCache.E15), "Alert", MessageBoxButtons.OK);
						}
					}
					else
					{
						MessageForm.Show(this, Lang.Get(MouseCache.E18), Lang.Get(MouseCache.E15), "Alert", MessageBoxButtons.OK);
					}
				}
				else
				{
					MessageForm.Show(this, Lang.Get(MouseCache.E18), Lang.Get(MouseCache.E15), "Alert", MessageBoxButtons.OK);
				}
				break;
			}
			}
		}

		/// <summary>
		/// Disposes the two key inputs here before the base class disposes the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				MyK.Dispose();
				MyU.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sends only the key part before the first comma, together with "WindowsId,MAC"
		/// URL-encoded as the PC value. When the Hello probe fails, a second general check picks
		/// the message: no connection at all, or the server unreachable.
		/// </summary>
		public static bool DeactivateKeyCode(HCForm NewParent, string KeyCode)
		{
			KeyCode = KeyCode.Split(',')[0];
			string text = Reg.ReadWindowsId();
			string text2 = Reg.ReadMacAddress();
			text = text + "," + text2;
			string text3 = "http://" + ServerWeb + "/XML.aspx?Task=" + MouseCache.E16 + "&Key=" + KeyCode + "&PC=" + Tools.UrlEncode(text);
			bool flag = false;
			bool flag2 = false;
			string Message = null;
			flag = Tools.InternetCheckConnection("http://" + ServerWeb + "/XML.aspx?Task=Hello", false, ref Message);
			if (!flag)
			{
				flag2 = Tools.InternetCheckConnection(false, ref Message);
			}
			if (!flag)
			{
				if (!flag2)
				{
					MessageForm.Show(NewParent, Lang.Get("ErrorInternetConnection") + "\r\n" + Message, Lang.Get(MouseCache.E16), "Alert", MessageBoxButtons.OK);
				}
				else
				{
					MessageForm.Show(NewParent, Lang.Get(MouseCache.E19) + "\r\n" + Message, Lang.Get(MouseCache.E16), "Alert", MessageBoxButtons.OK);
				}
				return false;
			}
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(Tools.DownloadText(text3));
				if (xmlDocument.DocumentElement == null || Tools.StringToLower(xmlDocument.DocumentElement.Name) != "success")
				{
					string innerText = xmlDocument.DocumentElement.InnerText;
					if (innerText != null)
					{
						// A "~KeyNotFound" reply counts as success, since there is nothing left to
						// release on the server. Any other non-success text is localized through
						// Lang.Parse and shown with a support note.
						switch (innerText)
						{
						case "~KeyNotFound":
							return true;
						}
					}
					MessageForm.Show(NewParent, Lang.Parse(xmlDocument.DocumentElement.InnerText) + "\r\n" + Lang.Get("ContactSupport"), Lang.Get(MouseCache.E16), "Mail", MessageBoxButtons.OK);
					return false;
				}
				// Defaults of 0 used and volume 1 mean a reply without these nodes shows no volume
				// message. A message appears only when the volume is above 1.
				int Used = 0;
				int Vol = 1;
				for (XmlNode xmlNode = xmlDocument.DocumentElement.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
				{
					switch (Tools.StringToLower(xmlNode.Name))
					{
					case "used":
						Used = Tools.ToInt(xmlNode.InnerText);
						break;
					case "volume":
						Vol = Tools.ToInt(xmlNode.InnerText);
						break;
					}
				}
				if (Vol > 1)
				{
					MessageForm.Show(NewParent, Lang.Get(MouseCache.E15 + "VolumeCount", Used, Vol), Lang.Get(MouseCache.E15), "Info", MessageBoxButtons.OK);
				}
				return true;
			}
			catch (Exception ex)
			{
				Tools.WriteLine(ex);
				MessageForm.Show(NewParent, Lang.Get(MouseCache.E19) + "\r\n" + ex.Message + "\r\n" + Lang.Get("ContactSupportError"), Lang.Get(MouseCache.E16), "Mail", MessageBoxButtons.OK);
			}
			return false;
		}

		/// <summary>
		/// Host used to build every request URL in the static calls.
		/// </summary>
		private static string ServerWeb
		{
			get
			{
				string text = "www.vendor.example";
				return text;
			}
		}

		/// <summary>
		/// Returns true only when the server's XML root is "success". LVersion and LSpec are
		/// written only if the reply contains version and spec nodes; otherwise they keep the
		/// caller's values.
		/// </summary>
		public bool ConnectKeyCode(SpriteCache NewParent, string V1, string V2, ref int LVersion, ref int LSpec)
		{
			Tools.Track(Tools.PlatformCode + MouseCache.E15 + "," + V1 + "," + V2);
			V1 = V1.Split(',')[0];
			if (V2 != null)
			{
				V2 = V2.Split(',')[0];
			}
			// The details text is a set of "Name=value" lines separated by CRLF. An address line
			// is added for each entry Reg.ReadEMailAddress returns, and an IP line for each DNS
			// address. DNS failures are logged and those lines are skipped.
			string text = "Date=" + Tools.DateTimeToString(DateTime.Now.ToUniversalTime()) + "\r\n";
			text = text + "Name=" + SoftwareSettings.PCName + "\r\nLocation=" + SoftwareSettings.PCOrganization + "\r\n";
			string[] array = Reg.ReadEMailAddress();
			string[] array2 = array;
			foreach (string value in array2)
			{
				text = text + "EMailAddress=" + value + "\r\n";
			}
			text = text + "Country=" + CultureInfo.CurrentCulture.EnglishName + "\r\n";
			text = text + "Machine Name=" + Environment.MachineName + "\r\n";
			text = text + "OS=" + Environment.OSVersion + "\r\n";
			text = text + "OSId=" + Reg.ReadWindowsId() + "\r\n";
			string text2 = Reg.ReadWindowsId();
			string text3 = Reg.ReadMacAddress();
			text = text + "Mac=" + text3 + "\r\n";
			text2 = text2 + "," + text3;
			try
			{
				string hostName = Dns.GetHostName();
				IPHostEntry hostEntry = Dns.GetHostEntry(hostName);
				text = text + "Host=" + hostName + "\r\n";
				IPAddress[] addressList = hostEntry.AddressList;
				foreach (IPAddress arg in addressList)
				{
					text = text + "IP=" + arg + "\r\n";
				}
			}
			catch (Exception ex)
			{
				Tools.WriteLine(ex);
			}
			// A null V2 joins as an empty parameter value. The PC value uses the same
			// "WindowsId,MAC" format as DeactivateKeyCode.
			string text4 = "http://" + ServerWeb + "/XML.aspx?Task=" + MouseCache.E15 + "&Key=" + V1 + "&" + MouseCache.E22 + "=" + V2 + "&PN=" + SoftwareSettings.LCode + "&V=" + Tools.Version.Major + "&PC=" + Tools.UrlEncode(text2) + "&Details=" + Tools.UrlEncode(text);
			bool flag = false;
			bool flag2 = false;
			string Message = null;
			flag = Tools.InternetCheckConnection("http://" + ServerWeb + "/XML.aspx?Task=Hello", false, ref Message);
			if (!flag)
			{
				flag2 = Tools.InternetCheckConnection(false, ref Message);
			}
			// Without any connection, NextDate's trial text is added to the message, the parent is
			// marked offline and its page rebuilt so the offline button appears. If only the
			// server is unreachable, the error is tracked and a different message is shown.
			if (!flag)
			{
				if (!flag2)
				{
					MessageForm.Show(NewParent, Lang.Get("ErrorInternetConnection") + "\r\n" + Message + NextDate(), Lang.Get(MouseCache.E15), "Error", MessageBoxButtons.OK);
					NewParent.IsOnline = false;
					if (!NewParent.IsOnline && !NewParent.IsDisposed)
					{
						try
						{
							if (NewParent.InvokeRequired)
							{
								NewParent.Invoke(new VEmpty(NewParent.GetOnline2));
							}
							else
							{
								NewParent.GetOnline2();
							}
						}
						catch
						{
						}
					}
				}
				else
				{
					Tools.Track(Tools.PlatformCode + MouseCache.E15 + "Error," + Message);
					MessageForm.Show(NewParent, Lang.Get(MouseCache.E20) + "\r\n" + Message + NextDate(), Lang.Get(MouseCache.E15), "Error", MessageBoxButtons.OK);
				}
			}
			else
			{
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					string text5 = Tools.DownloadText(text4);
					Tools.WriteLine(text5);
					xmlDocument.LoadXml(text5);
					if (xmlDocument.DocumentElement == null || Tools.StringToLower(xmlDocument.DocumentElement.Name) != "success")
					{
						string innerText = xmlDocument.DocumentElement.InnerText;
						Tools.Track(Tools.PlatformCode + MouseCache.E15 + "Error," + innerText);
						MessageForm.Show(NewParent, Lang.Parse(innerText) + "\r\n\r\n" + Lang.Get("ContactSupport") + NextDate(), Lang.Get(MouseCache.E15), "Mail", MessageBoxButtons.OK);
						return false;
					}
					// Used and volume default to 1, so the volume message appears only when the
					// reply reports a volume above 1.
					int Used = 1;
					int Vol = 1;
					for (XmlNode xmlNode = xmlDocument.DocumentElement.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
					{
						switch (Tools.StringToLower(xmlNode.Name))
						{
						case "spec":
							LSpec = Tools.ToInt(xmlNode.InnerText);
							break;
						case "version":
							LVersion = Tools.ToInt(xmlNode.InnerText);
							break;
						case "used":
							Used = Tools.ToInt(xmlNode.InnerText);
							break;
						case "volume":
							Vol = Tools.ToInt(xmlNode.InnerText);
							break;
						}
					}
					Tools.F23 = true;
					if (Vol > 1)
					{
						MessageForm.Show(NewParent, Lang.Get(MouseCache.E15 + "VolumeCount", Used, Vol), Lang.Get(MouseCache.E15), "Info", MessageBoxButtons.OK);
					}
					return true;
				}
				catch (Exception ex2)
				{
					Tools.WriteLine(ex2);
					Tools.Track(Tools.PlatformCode + MouseCache.E15 + "Error," + ex2.Message);
					MessageForm.Show(NewParent, Lang.Get(MouseCache.E20) + "\r\n" + ex2.Message + "\r\n" + Lang.Get("ContactSupportError") + NextDate(), Lang.Get(MouseCache.E15), "Mail", MessageBoxButtons.OK);
					MyAOffline.Visible = true;
					IsOnline = false;
					MyAOffline.Enabled = true;
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Everything is placed relative to the dialog's menu area. num is the right margin: with
		/// Right 600 and button width 100, Next starts at 488 and Previous at 378, 10 pixels to its
		/// left.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			HCRectangle hCRectangle = Art.MeasureDialogMenu(base.InnerBounds);
			MyLanguages.Bounds = new HCRectangle(hCRectangle.Left, hCRectangle.Top, 125, MyLanguages.Height);
			int num = 12;
			MyK.Bounds = new HCRectangle(hCRectangle.Left, hCRectangle.Top + 20, hCRectangle.Width, 40);
			MyU.Bounds = MyK.Bounds;
			WebLink.Bounds = new HCRectangle(hCRectangle.Left, hCRectangle.Bottom - 50, hCRectangle.Width - 150, 20);
			EMailLink.Bounds = new HCRectangle(hCRectangle.Left, hCRectangle.Bottom - 30, hCRectangle.Width - 150, 20);
			MyPrevious.Bounds = new HCRectangle(base.InnerBounds.Right - num - Art.DialogButtonWidth * 2 - 10, base.InnerBounds.Bottom - 10 - Art.DialogButtonHeight, Art.DialogButtonWidth, Art.DialogButtonHeight);
			MyNext.Bounds = new HCRectangle(base.InnerBounds.Right - num - Art.DialogButtonWidth, base.InnerBounds.Bottom - 10 - Art.DialogButtonHeight, Art.DialogButtonWidth, Art.DialogButtonHeight);
			int num2 = hCRectangle.Top;
			num2 += 56;
			MyIDark.Bounds = new HCRectangle(hCRectangle.Left, num2, 30, 30);
			num2 += 36;
			MyILight.Bounds = new HCRectangle(hCRectangle.Left, num2, 30, 30);
			num2 = hCRectangle.Top + 56;
			// The layout radios shrink from 30 to 26 to 22 pixels. Each is moved right by 2 so all
			// three stay centred on the same vertical axis, since (30−26)/2 = 2.
			MyLBeginner.Bounds = new HCRectangle(hCRectangle.Left + hCRectangle.Width / 2, num2, 30, 30);
			num2 += 36;
			MyLIntermediate.Bounds = new HCRectangle(hCRectangle.Left + hCRectangle.Width / 2 + 2, num2, 26, 26);
			num2 += 32;
			MyLPro.Bounds = new HCRectangle(hCRectangle.Left + hCRectangle.Width / 2 + 4, num2, 22, 22);
			num2 = hCRectangle.Top;
			MyFreeT.Bounds = new HCRectangle(hCRectangle.Left, num2, 30, 30);
			num2 += 36;
			MyANow.Bounds = new HCRectangle(hCRectangle.Left, num2, 30, 30);
			num2 += 36;
			MyFree.Bounds = new HCRectangle(hCRectangle.Left, num2, 30, 30);
			num2 += 46;
			// Buy is centred in a 200-pixel slot. With width 400 its left edge is Left+100.
			MyBuyNow.Bounds = new HCRectangle(hCRectangle.Left + (hCRectangle.Width - 200) / 2, num2, 200, 30);
			num2 += 36;
			// The optional buttons stack in 36-pixel steps. Internet settings (not in about mode)
			// and the offline button (only when offline and visible) take a step only when placed,
			// so Deactivate never leaves a gap.
			if (!MyAbout)
			{
				MyInternetSettings.Bounds = new HCRectangle(hCRectangle.Left, num2, 100, 30);
				num2 += 36;
			}
			if (!IsOnline && MyAOffline.Visible)
			{
				MyAOffline.Bounds = new HCRectangle(hCRectangle.Left, num2, 100, 30);
				num2 += 36;
			}
			MyD.Bounds = new HCRectangle(hCRectangle.Left, num2, 100, 30);
			((HCControl)MyGenText).Bounds = new HCRectangle(hCRectangle.Left, hCRectangle.Top + 65, hCRectangle.Width - 100, ((HCControl)MyGenText).Height);
			// Copy fills what is left of the row after the 100-pixel reserve and a 10-pixel gap.
			// With width 400 the text box is 300 wide and Copy is 90.
			MyCopy.Bounds = new HCRectangle(((HCControl)MyGenText).Right + 10, ((HCControl)MyGenText).Top, hCRectangle.Width - ((HCControl)MyGenText).Width - 10, 30);
			((HCControl)MyActiveText).Bounds = new HCRectangle(hCRectangle.Left, hCRectangle.Top + 143, hCRectangle.Width - 100, ((HCControl)MyActiveText).Height);
			MyPaste.Bounds = new HCRectangle(((HCControl)MyActiveText).Right + 10, ((HCControl)MyActiveText).Top, hCRectangle.Width - ((HCControl)MyActiveText).Width - 10, 30);
			base.OnResize(e);
		}

		/// <summary>
		/// Draws only text and decoration, choosing it by the same MyPage value that MySetPage used
		/// for the controls.
		/// </summary>
		protected override void OnRender(HCEvent e)
		{
			base.OnRender(e);
			HCRectangle hCRectangle = Art.DrawDialogBack(e, base.InnerBounds);
			switch (MyPage)
			{
			case LPage.Interface:
				// A trial length above 30 is shown in whole months by integer division, so 45
				// shows 1 and 90 shows 3; otherwise it is shown in days.
				if (Keyboard.F14 > 30)
				{
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialMonthHelp", Keyboard.F14 / 30), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top, hCRectangle.Width, 20));
				}
				else
				{
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialHelp", Keyboard.F14), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top, hCRectangle.Width, 20));
				}
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("Interface"), Art.TextHeight, HCBrush.White, new HCRectangle(MyIDark.Right + 10, hCRectangle.Top + 25, hCRectangle.Width / 2 - MyIDark.Width - 10, 30));
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("Layout"), Art.TextHeight, HCBrush.White, new HCRectangle(MyLBeginner.Right + 10, hCRectangle.Top + 25, hCRectangle.Width / 2 - MyLBeginner.Width - 10, 30));
				Art.FillRoundRectangle(e.Graphics, HCBrush.DarkerGray, new HCRectangle(MyIDark.Right + 10, MyIDark.Top + 2, hCRectangle.Width / 2 - 30 - MyIDark.Width, MyIDark.Height - 4), 0.1f);
				Art.FillRoundRectangle(e.Graphics, HCBrush.LightGray, new HCRectangle(MyILight.Right + 10, MyILight.Top + 2, hCRectangle.Width / 2 - 30 - MyILight.Width, MyILight.Height - 4), 0.1f);
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("DarkInterface"), Art.TextHeight, HCBrush.White, new HCRectangle(MyIDark.Right + 20, MyIDark.Top, hCRectangle.Width / 2 - 50 - MyILight.Width, 30));
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LightInterface"), Art.TextHeight, HCBrush.Black, new HCRectangle(MyILight.Right + 20, MyILight.Top, hCRectangle.Width / 2 - 50 - MyILight.Width, 30));
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LayoutBeginner"), 18.0, HCBrush.White, new HCRectangle(MyLBeginner.Right + 10, MyLBeginner.Top, hCRectangle.Width - MyLBeginner.Width - 10, MyLBeginner.Height));
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LayoutIntermediate"), 15.0, HCBrush.White, new HCRectangle(MyLIntermediate.Right + 12, MyLIntermediate.Top, hCRectangle.Width - MyLIntermediate.Width - 10, MyLIntermediate.Height));
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LayoutProfessional"), 12.0, HCBrush.White, new HCRectangle(MyLPro.Right + 14, MyLPro.Top, hCRectangle.Width - MyLPro.Width - 10, MyLPro.Height));
				break;
			case LPage.TChoice:
				if (!MyAbout && !Tools.FindNextDate())
				{
					// The trial help is drawn in the shadow colour when the trial radio is
					// disabled. Nothing is drawn in about mode or when FindNextDate reports true.
					if (MyFreeT.Enabled)
					{
						if (Keyboard.F14 > 30)
						{
							Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialMonthHelp", Keyboard.F14 / 30), Art.TextHeight, HCBrush.White, new HCRectangle(MyFreeT.Right + 10, MyFreeT.Top, hCRectangle.Width - MyFreeT.Width - 10, 30));
						}
						else
						{
							Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialHelp", Keyboard.F14), Art.TextHeight, HCBrush.White, new HCRectangle(MyFreeT.Right + 10, MyFreeT.Top, hCRectangle.Width - MyFreeT.Width - 10, 30));
						}
					}
					else if (Keyboard.F14 > 30)
					{
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialMonthHelp", Keyboard.F14 / 30), Art.TextHeight, ArtColors.ShadowBrush, new HCRectangle(MyFreeT.Right + 10, MyFreeT.Top, hCRectangle.Width - MyFreeT.Width - 10, 30));
					}
					else
					{
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialHelp", Keyboard.F14), Art.TextHeight, ArtColors.ShadowBrush, new HCRectangle(MyFreeT.Right + 10, MyFreeT.Top, hCRectangle.Width - MyFreeT.Width - 10, 30));
					}
				}
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E15 + "Help"), Art.TextHeight, HCBrush.White, new HCRectangle(MyANow.Right + 10, MyANow.Top, hCRectangle.Width - MyANow.Width - 10, 30));
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeVersionHelp"), Art.TextHeight, HCBrush.White, new HCRectangle(MyFree.Right + 10, MyFree.Top, hCRectangle.Width - MyFree.Width - 10, 30));
				break;
			case LPage.Warning:
				// The warning text is formatted with the current year.
				Art.DrawTextLeft(e.Graphics, Lang.Get(MouseCache.E10 + "Warning", DateTime.Now.Year), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top + 35, hCRectangle.Width, hCRectangle.Height - 105));
				break;
			case LPage.UpLK:
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E22 + "Help"), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top, hCRectangle.Width, 20));
				if (MyAOffline.Visible)
				{
					if (MyAOffline.Enabled)
					{
						Art.DrawTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E17 + "Help"), Art.TextHeight, HCBrush.White, new HCRectangle(MyAOffline.Right + 10, MyAOffline.Top, hCRectangle.Width - 10 - MyAOffline.Width, 30));
					}
					else
					{
						Art.DrawTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E17 + "Help"), Art.TextHeight, ArtColors.ShadowBrush, new HCRectangle(MyAOffline.Right + 10, MyAOffline.Top, hCRectangle.Width - 10 - MyAOffline.Width, 30));
					}
				}
				if (!MyAbout)
				{
					Art.DrawTextInCenterLeft(e.Graphics, Lang.Get("InternetSettingsHelp"), Art.TextHeight, HCBrush.White, new HCRectangle(MyInternetSettings.Right + 10, MyInternetSettings.Top, hCRectangle.Width - 10 - MyInternetSettings.Width, 30));
				}
				break;
			case LPage.LK:
				// When FindNextDate reports true, a check mark inside a highlight circle is drawn
				// beside the E10+E15+"d" text.
				if (Tools.FindNextDate())
				{
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E10 + MouseCache.E15 + "d"), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left + 24, hCRectangle.Top, hCRectangle.Width - 24, 20));
					e.Graphics.FillEllipse(ArtColors.HighlightBrush, hCRectangle.Left - 1, hCRectangle.Top - 1, 22, 22);
					Art.DrawCheck(e.Graphics, true, new HCRectangle(hCRectangle.Left + 2, hCRectangle.Top + 2, 16, 16), true);
				}
				else
				{
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E10 + "Help"), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top, hCRectangle.Width, 20));
				}
				if (!MyAbout)
				{
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("InternetSettingsHelp"), Art.TextHeight, HCBrush.White, new HCRectangle(MyInternetSettings.Right + 10, MyInternetSettings.Top, hCRectangle.Width - MyInternetSettings.Width - 10, 30));
				}
				if (MyD.Visible)
				{
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E16 + "Help"), Art.TextHeight, HCBrush.White, new HCRectangle(MyD.Right + 10, MyD.Top, hCRectangle.Width - MyInternetSettings.Width - 10, 30));
				}
				if (MyAOffline.Visible)
				{
					if (MyAOffline.Enabled)
					{
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E17 + "Help"), Art.TextHeight, HCBrush.White, new HCRectangle(MyAOffline.Right + 10, MyAOffline.Top, hCRectangle.Width - MyInternetSettings.Width - 10, 30));
					}
					else
					{
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E17 + "Help"), Art.TextHeight, ArtColors.ShadowBrush, new HCRectangle(MyAOffline.Right + 10, MyAOffline.Top, hCRectangle.Width - MyInternetSettings.Width - 10, 30));
					}
				}
				break;
			case LPage.T:
				if (Keyboard.F14 > 30)
				{
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialMonthHelp", Keyboard.F14 / 30), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top, hCRectangle.Width, 20));
				}
				else
				{
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialHelp", Keyboard.F14), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top, hCRectangle.Width, 20));
				}
				if (string.IsNullOrEmpty(TError))
				{
					// The count shown is T+1: 2 to 30 gives days left, above 30 gives months (45
					// shows 1), 1 gives the last-day text and 0 (T = -1) gives the ended text.
					int num = T + 1;
					if (num > 1 && num <= 30)
					{
						Art.DrawTextLeft(e.Graphics, Lang.Get("TrialDaysLeft", num), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top + 30, hCRectangle.Width, hCRectangle.Height - 20));
					}
					else if (num > 30)
					{
						Art.DrawTextLeft(e.Graphics, Lang.Get("TrialMonthsLeft", num / 30), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top + 30, hCRectangle.Width, hCRectangle.Height - 20));
					}
					else if (num == 2)
					{
						Art.DrawTextLeft(e.Graphics, Lang.Get("TrialDayLeft", num), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top + 30, hCRectangle.Width, hCRectangle.Height - 20));
					}
					else if (num == 1)
					{
						Art.DrawTextLeft(e.Graphics, Lang.Get("TrialLastDay", num), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top + 30, hCRectangle.Width, hCRectangle.Height - 20));
					}
					else if (num == 0)
					{
						Art.DrawTextLeft(e.Graphics, Lang.Get("TrialEnded"), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top + 30, hCRectangle.Width, hCRectangle.Height - 20));
					}
				}
				else
				{
					Art.DrawTextLeft(e.Graphics, Lang.Get("TrialInvalid"), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top + 30, hCRectangle.Width, hCRectangle.Height - 20));
				}
				break;
			case LPage.AOffline:
				Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get(MouseCache.E17 + "Help"), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top, hCRectangle.Width, 20));
				Art.DrawTextLeft(e.Graphics, Lang.Get(MouseCache.E17 + "Inst1"), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, hCRectangle.Top + 20, hCRectangle.Width, 34));
				Art.DrawBoldTextInCenterLeft(e.Graphics, "http://www.vendor.example/" + MouseCache.E10, Art.TextHeight, IconColors.LightBlueBrush, new HCRectangle(hCRectangle.Left, hCRectangle.Top + 39, hCRectangle.Width, 20));
				Art.DrawTextLeft(e.Graphics, Lang.Get(MouseCache.E17 + "Inst2"), Art.TextHeight, HCBrush.White, new HCRectangle(hCRectangle.Left, ((HCControl)MyGenText).Bottom + 5, hCRectangle.Width, 42));
				break;
			}
		}

		/// <summary>
		/// Appended to activation error messages. T of 0 or 2 to 30 gives the plural days text, 1
		/// gives the singular, and any other value returns null, which appends nothing.
		/// </summary>
		private static string NextDate()
		{
			if (T == 0 || (T > 1 && T <= 30))
			{
				return "\r\n\r\n" + Lang.Get("TrialDaysLeft", T);
			}
			if (T == 1)
			{
				return "\r\n\r\n" + Lang.Get("TrialDayLeft", T);
			}
			return null;
		}
	}
}
