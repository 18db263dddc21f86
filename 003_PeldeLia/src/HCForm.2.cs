/*
 * Handles licence keys, trial-period counting and purchase prompts, and also provides a reusable
 * modal message box and a popup menu wrapper. Keyboard stores keys in global settings, encoded
 * with Tools.F101 together with the machine's Windows ID. It reads them back through Tools.F102
 * and rejects any entry whose prefix, field count, key length or machine ID does not match. Trial
 * days are kept twice, in a global setting and in a text file, each as a "start-last" date pair;
 * F15 updates both and throws when either pair runs backwards or the two disagree. Every storage
 * key comes from a MouseCache string plus a major-version suffix, so each major version keeps
 * separate records.
 */
using System;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace PeldeLia
{
	public class Keyboard
	{
		public Keyboard()
		{
		}

		/// <summary>
		/// When Smile is true, arms the delayed timer through F24 instead of opening the store
		/// page. Otherwise it opens the page at once, adding the major version to the product
		/// parameter for beta builds. Any exception, from building the Uri or from launching the
		/// browser, is shown in a message box over Parent.
		/// </summary>
		public static void F4(HCForm Parent, bool Smile)
		{
			try {
				if (Smile)
				{
					F24();
				} else {
					if (Tools.IsBeta)
					{
						Tools.OpenWebBrowser(new Uri($"http://www.vendor-store.example?S={SoftwareSettings.SoftwareName}&P={SoftwareSettings.SoftwareName}Price{Tools.Version.Major}&Language={DrarevexSettings.Language}"));
					}
					else
					{
						Tools.OpenWebBrowser(new Uri($"http://www.vendor-store.example?S={SoftwareSettings.SoftwareName}&P={SoftwareSettings.SoftwareName}Price&Language={DrarevexSettings.Language}"));
					}
				}
			} catch (Exception Ex) {
				MessageForm.Show(Parent, Ex.Message, Lang.Get("BuyNow"), "Error", MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Starts FindNext at -1 with false as its second argument and returns the position it
		/// leaves behind; FindNext's boolean result is discarded.
		/// </summary>
		public static int F3(string K)
		{
			int Position = -1;
			Tools.FindNext(K, false, ref Position);
			return Position;
		}
		/// <summary>
		/// Runs the same search as F3 but returns FindNext's boolean and discards the position.
		/// </summary>
		public static bool F2(string K)
		{
			int Position = -1;
			return Tools.FindNext(K, false, ref Position);
		}

		/// <summary>
		/// Returns the stored 12-character key, or null. On success it also sets MyLicensedVersion
		/// and MyLicensedValue from the third and fourth fields. On a machine-ID mismatch it zeroes
		/// them, and on every other failure it leaves them unchanged.
		/// </summary>
		public static string F7
		{
			get
			{
				string Stored = SoftwareSettings.GetGlobalString(MouseCache.E13+VersionSuffix);
				if (string.IsNullOrEmpty(Stored))
				{
					return null;
				}
				// Stored values must begin with character code 6, the same prefix every MouseCache
				// literal carries. Anything else is logged with the raw value and rejected before
				// decoding.
				if (Stored[0] != 6)
				{
					Tools.TrackError(MouseCache.E8+"Mix,"+Stored);
					// Each logged rejection pauses 100 ms and pumps pending UI events before
					// returning null.
					System.Threading.Thread.Sleep(100);
					SystemInformation.DoEvents();
					return null;
				}
				string Decoded = Tools.F102(Stored);
				if (string.IsNullOrEmpty(Decoded))
				{
					return null;
				}
				// The decoded record is "key,windowsId,version,value", the layout F10 writes. For
				// example, a 12-character key with a matching ID returns the key and sets both
				// counters through Tools.ToInt.
				string[] Parts = Decoded.Split(new char[]{','});
				if (Parts.Length != 4)
				{
					Tools.TrackError(MouseCache.E8+","+Stored);
					System.Threading.Thread.Sleep(100);
					SystemInformation.DoEvents();
					return null;
				}
				if (string.IsNullOrEmpty(Parts[0]) || Parts[0].Length != 12)
				{
					Tools.TrackError(MouseCache.E8+"Length,"+Stored);
					System.Threading.Thread.Sleep(100);
					SystemInformation.DoEvents();
					return null;
				}
				// The record only counts on the machine whose Windows ID was appended when it was
				// written.
				if (Parts[1] == Reg.ReadWindowsId())
				{
					MyLicensedVersion = Tools.ToInt(Parts[2]);
					MyLicensedValue = Tools.ToInt(Parts[3]);
					return Parts[0];
				}
				Tools.TrackError(MouseCache.E8+"Id,"+Stored);
				MyLicensedVersion = 0;
				MyLicensedValue = 0;
				System.Threading.Thread.Sleep(100);
				SystemInformation.DoEvents();
				return null;
			}
		}
		/// <summary>
		/// Reads the second key record, written by F11 as "key,windowsId". It applies the same
		/// prefix, field-count, length and machine checks as F7, but the record has no version or
		/// value fields and this getter never touches the licensed counters.
		/// </summary>
		public static string F9
		{
			get
			{
				string Stored = SoftwareSettings.GetGlobalString(MouseCache.E1+VersionSuffix);
				if (string.IsNullOrEmpty(Stored))
				{
					return null;
				}
				if (Stored[0] != 6)
				{
					Tools.TrackError(MouseCache.E8+"MixUp,"+Stored);
					System.Threading.Thread.Sleep(100);
					SystemInformation.DoEvents();
					return null;
				}
				string Decoded = Tools.F102(Stored);
				if (string.IsNullOrEmpty(Decoded))
				{
					return null;
				}
				string[] Parts = Decoded.Split(new char[]{','});
				if (Parts.Length != 2)
				{
					Tools.TrackError(MouseCache.E8+"Up,"+Stored);
					System.Threading.Thread.Sleep(100);
					SystemInformation.DoEvents();
					return null;
				}
				if (string.IsNullOrEmpty(Parts[0]) || Parts[0].Length != 12)
				{
					Tools.TrackError(MouseCache.E8+"LengthUp,"+Stored);
					System.Threading.Thread.Sleep(100);
					SystemInformation.DoEvents();
					return null;
				}
				if (Parts[1] == Reg.ReadWindowsId())
				{
					return Parts[0];
				}
				Tools.TrackError(MouseCache.E8+"IdUp,"+Stored);
				System.Threading.Thread.Sleep(100);
				SystemInformation.DoEvents();
				return null;
			}
		}
		/// <summary>
		/// Writes K, the current Windows ID, NewVersion and NewValue as one encoded record. A null
		/// key, or one that is not exactly 12 characters, clears the setting instead. SaveGlobal is
		/// not called here.
		/// </summary>
		public static void F10(string K, int NewVersion, int NewValue)
		{
			if (K == null || K.Length != 12)
			{
				SoftwareSettings.SetGlobalString(MouseCache.E13+VersionSuffix, null);
			}
			else
			{
				SoftwareSettings.SetGlobalString(MouseCache.E13+VersionSuffix, Tools.F101(K+","+Reg.ReadWindowsId()+","+NewVersion+","+NewValue));
			}
		}
		/// <summary>
		/// Counterpart of F10 for the record F9 reads: it stores only the key and Windows ID, and
		/// clears the setting for a null or wrong-length key.
		/// </summary>
		public static void F11(string K)
		{
			if (K == null || K.Length != 12)
			{
				SoftwareSettings.SetGlobalString(MouseCache.E1+VersionSuffix, null);
			}
			else
			{
				SoftwareSettings.SetGlobalString(MouseCache.E1+VersionSuffix, Tools.F101(K+","+Reg.ReadWindowsId()));
			}
		}
		/// <summary>
		/// Sums each character's offset from 'A' (code 65) and renders the sum mod 676 (26 squared)
		/// as two letters. Example: "ABC" gives 0+1+2 = 3, which becomes "AD". A negative sum
		/// leaves a negative remainder, which ToLetters turns into "AA".
		/// </summary>
		public static string F17(string Value)
		{
			int Sum = 0;
			for (int Index = 0; Index < Value.Length; Index++)
			{
				Sum += Value[Index] - 65;
			}
			return ToLetters(Sum % 676, 2);
		}
		/// <summary>
		/// Writes N in base 26 with A–Z as digits, most significant first, then left-pads with 'A'
		/// to at least L letters. Example: 27 gives remainder 1 then 1, so "BB". Zero or negative N
		/// produces padding only, for example "AA" when L is 2.
		/// </summary>
		private static string ToLetters(long N, int L)
		{
			string Result = null;
			long Rest = 0;
			for (; N > 0; N = Rest)
			{
				Rest = N / 26;
				Result = ((char)(65 + N - 26 * Rest)).ToString() + Result;
			}
			for (; Result == null || Result.Length < L; Result="A" + Result)
			{
			}
			return Result;
		}
		/// <summary>
		/// Reverse of ToLetters: reads N as base 26 with 'A' as 0 and the rightmost letter least
		/// significant. "BB" gives 1*26+1 = 27; leading 'A's add nothing, so "AABB" is also 27.
		/// </summary>
		public static long F19(string N)
		{
			long Factor = 1;
			long Sum = 0;
			for (int Index = N.Length - 1; Index >= 0; Index--)
			{
				Sum += (N[Index] - 65) * Factor;
				Factor *= 26;
			}
			return Sum;
		}

		/// <summary>
		/// Same search as F2 but passes true as FindNext's second argument.
		/// </summary>
		public static bool F12(string K)
		{
			int Position = -1;
			return Tools.FindNext(K, true, ref Position);
		}
		/// <summary>
		/// Backing flag for F5; it starts true, so F5 does not consult FindNextDate until the flag
		/// is set to false.
		/// </summary>
		private static bool MyF5=true;
		
		/// <summary>
		/// Reading this calls F7, so it also updates the licensed version and value exactly as F7
		/// does.
		/// </summary>
		public static bool F6
		{
			get
			{
				bool Found = F2(F7);
				Tools.F22 = true;
				return Found && Tools.F22;
			}
		}

		/// <summary>
		/// Returns true while MyF5 is set, otherwise falls back to Tools.FindNextDate. The setter
		/// also sets Tools.F23 to true.
		/// </summary>
		public static bool F5
		{
			get
			{
				return MyF5 || Tools.FindNextDate();
			}
			set
			{
				MyF5 = value;
				Tools.F23 = true;
			}
		}

		/// <summary>
		/// Filled only by F7 and exposed read-only through F22 and F21; both stay 0 until F7
		/// succeeds.
		/// </summary>
		private static int MyLicensedVersion = 0;
		private static int MyLicensedValue = 0;
		public static int F22
		{
			get
			{
				return MyLicensedVersion;
			}
		}
		public static int F21
		{
			get
			{
				return MyLicensedValue;
			}
		}

		/// <summary>
		/// MyTimerStarted is never reset, including after the timer fires and is disposed, so F24
		/// can arm the timer at most once per process.
		/// </summary>
		private static HCSafeTimer MyTimer = null;
		private static bool MyTimerStarted = false;
		private static VObject MyTimerCallback = null;
		/// <summary>
		/// Arms only when the current second is a multiple of 5 and no timer exists yet; a call at
		/// any other second does nothing.
		/// </summary>
		public static void F24()
		{
			if (DateTime.Now.Second % 5 == 0 && MyTimer == null && !MyTimerStarted)
			{
				MyTimerStarted = true;
				if (MyTimerCallback == null)
				{
					MyTimerCallback = new VObject(OnTimerElapsed);
				}
				MyTimer = new HCSafeTimer(MyTimerCallback, 10000, 60000);
			}
		}

		/// <summary>
		/// Disposes the timer, opens the store page with Smile=true, increments a per-build
		/// counter, saves settings and exits the application. Every exception is swallowed, so a
		/// failure at any step silently skips the steps after it.
		/// </summary>
		private static void OnTimerElapsed(object State)
		{
			try {
				if (MyTimer != null)
				{
					MyTimer.Dispose();
					MyTimer = null;
				}
				if (Tools.IsBeta)
				{
					Tools.OpenWebBrowser(new Uri($"http://www.vendor-store.example?S={SoftwareSettings.SoftwareName}&P={SoftwareSettings.SoftwareName}Price{Tools.Version.Major}&Smile=true&Language={DrarevexSettings.Language}"));
				}
				else
				{
					Tools.OpenWebBrowser(new Uri($"http://www.vendor-store.example?S={SoftwareSettings.SoftwareName}&P={SoftwareSettings.SoftwareName}Price&Smile=true&Language={DrarevexSettings.Language}"));
				}
				// The counter key combines MouseCache.E29 with the build number, so each build is
				// counted separately.
				int Count = SoftwareSettings.GetInteger(MouseCache.E29+Tools.Version.Build, 0);
				SoftwareSettings.SetInteger(MouseCache.E29+Tools.Version.Build, Count+1);
				SoftwareSettings.Save();
				SystemInformation.Exit();
			} catch {
			}
		}
		
		/// <summary>
		/// File-based twin of the record F15 keeps in settings. The folder name is stored encoded
		/// and defaults to MouseCache.E3 on first use. The file holds "start-last" and is created
		/// as today-today when missing or empty. It is reset and an exception is thrown when it is
		/// malformed or out of order; otherwise it is rewritten with today as the last date, and
		/// the method returns the F14 trial length minus the days elapsed.
		/// </summary>
		private static int ReadTrialFileDays()
		{
			DateTime Now = DateTime.Now;
			string Dates = null;
			string Folder = SoftwareSettings.GetGlobalString(MouseCache.E2+VersionSuffix);
			if (string.IsNullOrEmpty(Folder))
			{
				Folder = MouseCache.E3;
				SoftwareSettings.SetGlobalString(MouseCache.E2+VersionSuffix, Tools.F101(Folder));
				SoftwareSettings.SaveGlobal();
			}
			else
			{
				Folder = Tools.F102(Folder);
			}
			string Root = SoftwareSettings.F8();
			if (System.IO.File.Exists(Root+System.IO.Path.DirectorySeparatorChar+Folder+System.IO.Path.DirectorySeparatorChar+MouseCache.E5+VersionSuffix+".txt"))
			{
				Dates = HCIO.Load(Root+System.IO.Path.DirectorySeparatorChar+Folder+System.IO.Path.DirectorySeparatorChar+MouseCache.E5+VersionSuffix+".txt");
			}
			// The folder is created after the read attempt but before any save, so the first
			// HCIO.Save has a directory to write into.
			if (!System.IO.Directory.Exists(Root+System.IO.Path.DirectorySeparatorChar+Folder))
			{
				System.IO.Directory.CreateDirectory(Root+System.IO.Path.DirectorySeparatorChar+Folder);
			}
			if (string.IsNullOrEmpty(Dates))
			{
				Dates = Tools.DateToString(Now);
				Dates = Dates+"-"+Tools.DateToString(Now);
				HCIO.Save(Root+System.IO.Path.DirectorySeparatorChar+Folder+System.IO.Path.DirectorySeparatorChar+MouseCache.E5+VersionSuffix+".txt", Dates);
			}
			// Exactly two parts are needed, so Tools.DateToString output must contain no '-'; a
			// hyphen inside a date would make every record look malformed.
			string[] Parts = Dates.Split(new char[]{'-'});
			if (Parts.Length != 2)
			{
				// Both dates are replaced with default(DateTime) before throwing. If they read
				// back as that default, a later call passes the checks with a start far in the
				// past and returns a large negative day count.
				Dates = Tools.DateToString(default(DateTime)) +"-"+ Tools.DateToString(default(DateTime));
				HCIO.Save(Root+System.IO.Path.DirectorySeparatorChar+Folder+System.IO.Path.DirectorySeparatorChar+MouseCache.E5+VersionSuffix+".txt", Dates);
				throw new Exception("~"+MouseCache.E7);
			}
			DateTime Start = Tools.StringToDateTime(Parts[0]).Date;
			DateTime Last = Tools.StringToDateTime(Parts[1]).Date;
			// Rejects the pair if last precedes start or if either date lies after now. Start and
			// Last are date-only while Now keeps its time of day, so a last date of today still
			// passes.
			if (Last < Start || Now < Last || Now < Start)
			{
				Dates = Tools.DateToString(default(DateTime)) + "-" + Tools.DateToString(default(DateTime));
				HCIO.Save(Root+System.IO.Path.DirectorySeparatorChar+Folder+System.IO.Path.DirectorySeparatorChar+MouseCache.E5+VersionSuffix+".txt", Dates);
				throw new Exception("~"+MouseCache.E7);
			}
			Dates = Tools.DateToString(Start)+"-"+Tools.DateToString(Now);
			HCIO.Save(Root+System.IO.Path.DirectorySeparatorChar+Folder+System.IO.Path.DirectorySeparatorChar+MouseCache.E5+VersionSuffix+".txt", Dates);
			// Example: F14 is 30 and Start was 10 days ago at midnight, with Now at noon. Start
			// plus 30 days is 19.5 days ahead, and .Days truncates that to 19.
			int Days = (Start.AddDays(F14)-Now).Days;
			return Days;
		}

		/// <summary>
		/// Same start-last handling as ReadTrialFileDays, but applied to a global setting and
		/// logging error codes "1" to "3". It saves its own record first, then compares its day
		/// count with the file's. A mismatch while Days is 0 or more resets the setting and throws,
		/// but once Days is negative a mismatch is tolerated. Exceptions thrown by
		/// ReadTrialFileDays propagate out of this method.
		/// </summary>
		public static int F15()
		{
			DateTime Now = DateTime.Now;
			string Dates = SoftwareSettings.GetGlobalString(MouseCache.E5+VersionSuffix);
			if (string.IsNullOrEmpty(Dates))
			{
				Dates = Tools.DateToString(Now);
				Dates = Dates +"-"+ Tools.DateToString(Now);
				SoftwareSettings.SetGlobalString(MouseCache.E5+VersionSuffix, Dates);
				SoftwareSettings.SaveGlobal();
			}
			string[] Parts = Dates.Split(new char[]{'-'});
			if (Parts.Length != 2)
			{
				Tools.TrackError(MouseCache.E6+"1");
				Dates = Tools.DateToString(default(DateTime))+"-"+Tools.DateToString(default(DateTime));
				SoftwareSettings.SetGlobalString(MouseCache.E5+VersionSuffix, Dates);
				SoftwareSettings.SaveGlobal();
				throw new Exception("~"+MouseCache.E7);
			}
			DateTime Start = Tools.StringToDateTime(Parts[0]).Date;
			DateTime Last = Tools.StringToDateTime(Parts[1]).Date;
			if (Last < Start || Now < Last || Now < Start)
			{
				Tools.TrackError(MouseCache.E6+"2");
				Dates = Tools.DateToString(default(DateTime))+"-"+Tools.DateToString(default(DateTime));
				SoftwareSettings.SetGlobalString(MouseCache.E5+VersionSuffix, Dates);
				SoftwareSettings.SaveGlobal();
				throw new Exception("~"+MouseCache.E7);
			}
			Dates = Tools.DateToString(Start)+"-"+Tools.DateToString(Now);
			SoftwareSettings.SetGlobalString(MouseCache.E5+VersionSuffix, Dates);
			SoftwareSettings.SaveGlobal();
			// Each side counts from its own start date, so the two counts agree only if the
			// setting and the file began on the same day.
			int Days = (Start.AddDays(F14) - Now).Days;
			int FileDays = ReadTrialFileDays();
			if (FileDays != Days && Days > -1)
			{
				Tools.TrackError(MouseCache.E6+"3");
				Dates = Tools.DateToString(default(DateTime))+"-"+Tools.DateToString(default(DateTime));
				SoftwareSettings.SetGlobalString(MouseCache.E5+VersionSuffix, Dates);
				SoftwareSettings.SaveGlobal();
				throw new Exception("~"+MouseCache.E7);
			}
			return Days;
		}

		/// <summary>
		/// Trial length in days, chosen by a stored plan letter: "B" gives 60 and "D" gives 180.
		/// "A", any other value or a missing value gives 30, and a missing value is first written
		/// as "A" and saved.
		/// </summary>
		public static int F14
		{
			get
			{
				string Plan = SoftwareSettings.GetGlobalString(MouseCache.E4+VersionSuffix);
				if (string.IsNullOrEmpty(Plan))
				{
					SoftwareSettings.SetGlobalString(MouseCache.E4+VersionSuffix, "A");
					SoftwareSettings.SaveGlobal();
				} else if (Plan == "B") {
					return 60;
				} else if (Plan == "D") {
					return 180;
				}
				return 30;
			}
		}
		/// <summary>
		/// Empty for major version 0 or 1, otherwise the major number, for example "3". It is
		/// appended to every key and file name above, so versions from 2 upward keep separate
		/// licence and trial records.
		/// </summary>
		private static string VersionSuffix
		{
			get
			{
				if (Tools.Version.Major <= 1)
				{
					return string.Empty;
				}
				return Tools.Version.Major.ToString();
			}
		}
	}

	/// <summary>
	/// Modal message box with a 48-pixel icon column, wrapped text 400 pixels wide and a button set
	/// chosen by MessageBoxButtons. OKCancelText adds a text box whose content is carried between
	/// calls through the static PromptValue.
	/// </summary>
	public class MessageForm : HCForm
	{
		public MessageForm(string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons): base(false, false)
		{
			AllowArrowTabbing = true;

			SetMessage(NewText, NewTitle, Icon, Buttons);
		}

		/// <summary>
		/// Returns the single shared form, building it on first use and otherwise reconfiguring it
		/// in place. The Disposed handler clears MyForm so the next call builds a fresh form.
		/// </summary>
		public static MessageForm Create(string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons)
		{
			if (MyForm == null)
			{
				MyForm = new MessageForm(NewText, NewTitle, Icon, Buttons);
				MyForm.Disposed += (object sender, EventArgs e) => {
					MyForm = null;
				};
			}
			else
			{
				MyForm.SetMessage(NewText, NewTitle, Icon, Buttons);
			}
			return MyForm;
		}

		private MessageBoxButtons MyLastButtons = MessageBoxButtons.None;
		/// <summary>
		/// Rebuilds the buttons only when the button set differs from the last call; icon, text and
		/// size are refreshed on every call.
		/// </summary>
		protected void SetMessage(string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons)
		{
			MyIcon = Icon;
			if (!string.IsNullOrEmpty(MyIcon))
			{
				this.Icon = ImageManager.GetIconFromImage(MyIcon);
			}
			else
			{
				this.Icon = null;
			}
			ShowIcon = false;

			if (MyLastButtons != Buttons)
			{
				// When the button set changes, any existing prompt text box is removed from
				// Controls before the new buttons are added.
				ClearDialogButtons();
				if (MyPrompt != null)
				{
					Controls.Remove(MyPrompt);
				}

				switch (Buttons)
				{
					case MessageBoxButtons.OK:
						AddDefaultDialogButton(DialogButtonTypes.AutoOK);
						break;
					case MessageBoxButtons.OKCancel:
						AddDefaultDialogButton(DialogButtonTypes.AutoOK);
						AddDialogButton(DialogButtonTypes.AutoCancel);
						break;
					case MessageBoxButtons.YesNo:
						AddDefaultDialogButton(DialogButtonTypes.AutoYes);
						AddDialogButton(DialogButtonTypes.AutoNo);
						break;
					case MessageBoxButtons.YesNoCancel:
						AddDefaultDialogButton(DialogButtonTypes.AutoYes);
						AddDialogButton(DialogButtonTypes.AutoNo);
						AddDialogButton(DialogButtonTypes.AutoCancel);
						break;
					case MessageBoxButtons.OKCancelText:
						MyPrompt = new HCTextBox();
						Controls.Add(MyPrompt);
						AddDefaultDialogButton(DialogButtonTypes.AutoOK);
						AddDialogButton(DialogButtonTypes.AutoCancel);
						break;
				}

				MyLastButtons = Buttons;
			}

			// Height reserved for the prompt row; OnRender subtracts the same amount so the icon
			// and text are centred above it.
			int Adj = 0;
			if (MyPrompt != null)
			{
				MyPrompt.Text = PromptValue;
				MyPrompt.Focus();
				MyPrompt.SelectAll();
				Adj = Art.Gap + Art.PropertyMediumHeight - 2;
			}

			Text = NewTitle;
			MyValue = NewText;
			HCGraphics Graphics = CreateGraphics();
			// Text is measured wrapped at TextWidth. The height used is at least 48, the icon
			// size, so a message measuring 20 high still gets 48 plus gaps and the button row.
			HCSizeD Size = Graphics.MeasureString(NewText, Art.GetFont(Art.TextHeight), TextWidth, Art.SFormat);
			Graphics.Dispose();

			// Width is the icon, five gaps and the text width; height is four gaps, the button
			// row, max(48, text height) and the prompt row.
			SetInnerSize(new HCSize(MessageForm.IconSize + Art.Gap*5 + TextWidth, Art.Gap*4 + Art.DialogButtonHeight + (int)Math.Max(48, Size.Height) + Adj));
			OnResize(null);
			CenterParent();
			Invalidate();
		}

		public static string PromptValue
		{
			get
			{
				return MyPromptValue;
			}
			set
			{
				MyPromptValue = value;
			}
		}

		/// <summary>
		/// Converts by string concatenation, so a null argument becomes an empty message.
		/// </summary>
		public static DialogResult Show(object NewText)
		{
			return Show((HCForm)null, NewText+"", SoftwareSettings.FullSoftwareName, "Info", MessageBoxButtons.OK);
		}
		public static DialogResult Show(string NewText)
		{
			return Show((HCForm)null, NewText, SoftwareSettings.FullSoftwareName, "Info", MessageBoxButtons.OK);
		}
		public static DialogResult Show(string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons)
		{
			return Show((HCForm)null, NewText, NewTitle, Icon, Buttons);
		}
		/// <summary>
		/// A null parent goes straight to the HCForm overload; otherwise the control's
		/// Controls.HostControl is passed as the parent.
		/// </summary>
		public static DialogResult Show(HCControl Parent, string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons)
		{
			if (Parent == null)
			{
				return Show((HCForm)null, NewText, NewTitle, Icon, Buttons);
			}
			else
			{
				return Show(Parent.Controls.HostControl, NewText, NewTitle, Icon, Buttons);
			}
		}
		/// <summary>
		/// Reconfigures the shared form before checking Showing. A nested call made while a dialog
		/// is open therefore replaces the visible dialog's message and returns Cancel without
		/// waiting. After the dialog closes, the prompt's text is copied into PromptValue.
		/// </summary>
		public static DialogResult Show(HCForm Parent, string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons)
		{
			MessageForm Dialog = Create(NewText, NewTitle, Icon, Buttons);
			if (Showing)
			{
				return DialogResult.Cancel;
			}
			Showing = true;
			DialogResult Result = Dialog.ShowDialog(Parent);
			Showing = false;

			if (Dialog.MyPrompt != null)
			{
				PromptValue = Dialog.MyPrompt.Text;
			}

			return Result;
		}

		private static bool Showing
		{
			get
			{
				return MyShowing;
			}
			set
			{
				MyShowing = value;
			}
		}

		#region Private constants
		private const int TextWidth = 400;
		private const int IconSize = 48;
		#endregion Private constants

		#region Private member variables
		HCTextBox MyPrompt = null;
		string MyValue = null;
		string MyIcon=null;
		private static string MyPromptValue = null;
		#endregion Private member variables

		#region Private static member variables
		private static MessageForm MyForm = null;
		private static bool MyShowing = false;
		#endregion Private static member variables

		#region Event Overrides
		/// <summary>
		/// Places the prompt just above the button row, aligned with the text column. Rendering is
		/// switched off while bounds change and switched back on after the base handler runs.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			Rendering = false;

			if (MyPrompt != null)
			{
				MyPrompt.Bounds = new HCRectangle(InnerBounds.Left + IconSize + Art.Gap*4, InnerBounds.Height - Art.Gap - Art.PropertyMediumHeight + 2 - Art.DialogButtonHeight, TextWidth, Art.PropertyMediumHeight - 2);
			}

			base.OnResize(e);
			Rendering = true;
		}

		/// <summary>
		/// Draws the icon vertically centred in the area above the prompt row, and the text
		/// left-aligned and vertically centred in the 400-wide column beside it. An icon that fails
		/// to draw is logged, not rethrown.
		/// </summary>
		protected override void OnRender(HCEvent e)
		{
			base.OnRender(e);

			int Adj = 0;
			if (MyPrompt != null)
			{
				Adj = Art.Gap + Art.PropertyMediumHeight - 2;
			}

			int Height = InnerBounds.Height - Adj;

			if (!string.IsNullOrEmpty(MyIcon))
			{
				try
				{
					e.Graphics.DrawImage(ImageManager.Get(MyIcon), new HCRectangle(InnerBounds.Left + Art.Gap, InnerBounds.Top + (Height-MessageForm.IconSize)/2, MessageForm.IconSize, MessageForm.IconSize));
				}
				catch
				{
					Tools.TrackError("Icon "+MyIcon);
				}
			}

			if (!string.IsNullOrEmpty(MyValue))
			{
				Art.DrawTextInCenterLeft(e.Graphics, MyValue, Art.TextHeight, ArtColors.TextBrush, new HCRectangle(InnerBounds.Left + MessageForm.IconSize + Art.Gap*5, InnerBounds.Top, TextWidth, Height));
			}
		}
		#endregion Event Overrides
	}

	/// <summary>
	/// Encoded constants decoded by Tools.F102 when the class initializes. Keyboard uses them as
	/// settings keys, file and folder names, and error-log prefixes. Each literal starts with
	/// character code 6, the prefix F7 and F9 also require of stored values.
	/// </summary>
	public class MouseCache
	{
		public static string E1 = Tools.F102('\u0006'+"rWunjlSm{r");
		public static string E2 = Tools.F102('\u0006'+"NV");
		public static string E3 = Tools.F102('\u0006'+"rCvw");
		public static string E4 = Tools.F102('\u0006'+"FV");
		public static string E5 = Tools.F102('\u0006'+"V");
		public static string E6 = Tools.F102('\u0006'+"tVdpLwqiy");
		public static string E7 = Tools.F102('\u0006'+"VVphk{z");
		public static string E8 = Tools.F102(string.Empty+'\u0006'+'c'+'D'+'N'+'k'+'\u007F'+'p');
		public static string E9 = Tools.F102(string.Empty+'\u0006'+'d'+'C'+'x'+'v'+'\u007F');
		public static string E10 = Tools.F102(string.Empty+'\u0006'+'k'+'N'+'h'+'j'+'y'+'y'+'m');
		public static string E11 = Tools.F102(string.Empty+'\u0006'+'t'+'V'+'d'+'p'+'R'+'w'+'k'+'q'+'p'+'r'+'j'+'\u0084');
		public static string E12 = Tools.F102('\u0006'+"pWlskn{vfr");
		public static string E13 = Tools.F102('\u0006'+"kNhjyySm{r");
		public static string E14 = Tools.F102('\u0006'+"3H>");
		public static string E15 = Tools.F102('\u0006'+"eCl{g\u0081m|");
		public static string E16 = Tools.F102(string.Empty+'\u0006'+'g'+'F'+'f'+'h'+'o'+'\u007F'+'i'+'~'+'g'+'\u0081');
		public static string E17 = Tools.F102(string.Empty+'\u0006'+'e'+'C'+'l'+'{'+'g'+'\u0081'+'m'+'|'+'h'+'\\'+'q'+'w'+'u'+'w'+'k');
		public static string E18 = Tools.F102(string.Empty+'\u0006'+'t'+'G'+'r'+'y'+'G'+'}'+'|'+'k'+'x'+'v'+'y'+'r'+'P'+'s'+'w'+'t'+'p'+'k'+'j'+'p');
		public static string E19 = Tools.F102(string.Empty+'\u0006'+'t'+'G'+'r'+'y'+'J'+'}'+'i'+'m'+'v'+'p'+'{'+'z'+'{'+'o'+'P'+'k'+'p'+'x'+'t'+'p'+'q');
		public static string E20 = Tools.F102(string.Empty+'\u0006'+'t'+'G'+'r'+'y'+'G'+'}'+'|'+'k'+'x'+'v'+'y'+'r'+'V'+'s'+'m'+'t'+'r'+'s'+'l');
		public static string E21 = Tools.F102(string.Empty+'\u0006'+'p'+'W'+'l'+'s'+'k'+'n'+'{'+'v'+'f'+'r');
		public static string E22 = Tools.F102(string.Empty+'\u0006'+'r'+'W'+'u'+'n'+'j'+'l'+'m');
		public static string E23 = Tools.F102(string.Empty+'\u0006'+'c'+'N'+'w'+'z'+'x'+'_'+'i'+'q'+'F'+'y'+'y'+'r'+'s');
		public static string E24 = Tools.F102('\u0006'+"8H");
		public static string E25 = Tools.F102(string.Empty+'\u0006'+'k'+'J'+'s'+'w'+'4'+'z'+'w'+'K'+'g'+'\u007F'+']'+'?'+'s'+'{'+'Y'+'4'+'p'+'w'+'u'+'U'+'l'+'p');
		public static string E26 = Tools.F102(string.Empty+'\u0006'+'o'+'Z'+'Q'+'s'+'s'+'l'+'{'+'m'+'c'+'}'+'j'+'t');
		public static string E27 = Tools.F102(string.Empty+'\u0006'+'k'+'J'+'s'+'w'+'4'+'z'+'w'+'K'+'g'+'\u007F'+'P'+'?'+'\u0080'+'s'+'p'+'h'+'v'+'k'+'k');
		public static string E28 = Tools.F102(string.Empty+'\u0006'+'4'+'H'+';');
		public static string E29 = Tools.F102(string.Empty+'\u0006'+'k'+'R'+'d'+'y'+'k'+'\u007F');
	}
	/// <summary>
	/// Popup that hosts an HCMenuList inside an HCPopupControlHolder. Selections reported by the
	/// holder are re-raised through OnSelect with this popup as the sender.
	/// </summary>
	public class PopupMenu: HCPopup
	{
		public PopupMenu()
		{
			Control = MyHolder;
			MyHolder.Control = MyList;
			MyHolder.OnSelect += MyHolder_OnSelect;
		}

		private void MyHolder_OnSelect(string Value1)
		{
			if (OnSelect != null)
			{
				OnSelect(this, Value1);
			}
		}

		private HCPopupControlHolder MyHolder = new HCPopupControlHolder();
		private PeldeLia.Menus.HCMenuList MyList = new PeldeLia.Menus.HCMenuList();

		public void Clear()
		{
			MyList.Clear();
		}
		public void AddItem(PeldeLia.Menus.HCMenuItem NewItem)
		{
			MyList.AddItem(NewItem);
		}

		public PeldeLia.Menus.HCMenuItem this[int Index]
		{
			get
			{
				return MyList[Index];
			}
		}

		public int Count
		{
			get
			{
				return MyList.Count;
			}
		}

		public int CurrentSelected
		{
			get
			{
				return MyList.CurrentSelected;
			}
			set
			{
				MyList.CurrentSelected = value;
				Invalidate();
			}
		}

		public event VObjectString OnSelect;

		private int MyMaxHeight = -1;
		public int MaxHeight
		{
			get
			{
				return MyMaxHeight;
			}
			set
			{
				MyMaxHeight = value;
			}
		}

		/// <summary>
		/// The holder's preferred height at PreferredWidth plus 19 pixels of frame, capped by
		/// MaxHeight when it is 0 or more; -1 means no cap. Example: a holder height of 200 gives
		/// 219, which is capped to 150 when MaxHeight is 150.
		/// </summary>
		public override int PreferredHeight
		{
			get
			{
				int Result = MyHolder.GetPreferredHeight(PreferredWidth) + 3+12+2+2;

				if (MyMaxHeight>-1 && Result>MyMaxHeight)
				{
					Result = MyMaxHeight;
				}

				return Result;
			}
		}

		/// <summary>
		/// Calls Stop on the list before the base class handles the visibility change.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			MyList.Stop();
			base.OnVisibleChanged(e);
		}

		#region Event Overrides
		protected override void OnResize()
		{
			// Insets the holder 5 pixels and shrinks it by the same 19 pixels that PreferredHeight
			// adds.
			MyHolder.Bounds = new HCRectangle(5, 5, Width-3-12-2-2, Height-3-12-2-2);
		}
		#endregion Event Overrides
	}
}
