/*
 * Shows a fatal-error dialog that counts down and then closes itself, and reports the exception in
 * the background. ShowError starts SendError on a separate thread, builds the form around the
 * exception and blocks in TSShowDialog. A recurring timer drives OnTick, which moves onto the UI
 * thread and lowers Seconds until the dialog closes with OK. The Pause button's caption doubles as
 * the paused flag, and Cancel closes early with the default Cancel result. LastChance is a
 * separate static path that runs the OnError hook and may restart the application.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using System.Security.Cryptography;

namespace LordaNo.Forms
{
   public class ErrorForm:HCForm
	{
      /// <summary>
      /// Optional static hook that LastChance invokes before a possible restart; when null, nothing
      /// runs.
      /// </summary>
      public static VEmpty OnError;

		private Exception MyError;

		private HCTextBox ErrorBox = new HCTextBox();
		
		/// <summary>
		/// Countdown shown in the message line. It starts at 5, and the form closes with OK once
		/// TSTimer brings it to -1, which happens on the sixth unpaused tick.
		/// </summary>
		private int Seconds = 5;
		
		private HCButton MyPause = new HCButton();
		private HCButton MyCancel = new HCButton();
		/// <summary>
		/// Disposed on every close path (Cancel, timeout, Dispose, finalizer), and each path nulls
		/// it so the next path skips it.
		/// </summary>
		private HCSafeTimer MyTimer;

      public ErrorForm(Exception NewError):base(false, false)
		{
			ErrorBox.Multiline = true;
			ErrorBox.ReadOnly = true;
			// Goes through the Error property so the text box is filled and its selection is
			// reset.
			Error = NewError;

			Center();
			Version V = Tools.Version;
			Text = Lang.Parse("~FatalApplicationError");


			SetInnerSize(SoftwareSettings.DialogSize);

			// This is the default result, so only the timeout in TSTimer reports OK; closing by
			// Cancel leaves Cancel and makes ShowError return false.
			DialogResult = PeldeLia.DialogResult.Cancel;
			
			Controls.Add(ErrorBox);
			Controls.Add(MyPause);
			MyPause.Text = new PeldeLia.Languages.LangText("~Pause");
			MyPause.Click += new VObject(MyPause_Click);
			Controls.Add(MyCancel);
			MyCancel.Text = new PeldeLia.Languages.LangText("~Cancel");
			MyCancel.Click += new VObject(MyCancel_Click);

			// Counting starts as soon as the form is built. Ticks arrive through OnTick, which may
			// run off the UI thread.
			MyTimer = new HCSafeTimer(new VObject(OnTick), 1000, 1000);

		}

      public static void LastChance(bool AllowRestart)
      {
         // Pumps pending messages first, then runs the hook and the optional restart; any
         // exception from either is swallowed so this final step cannot throw.
         SystemInformation.DoEvents();
         try
         {
            if (OnError!=null)
            {
               Tools.WriteLine("Last Chance");
               OnError();
            }
            if (AllowRestart && SoftwareSettings.RestartOnFatalError)
            {
               Tools.Restart();
            }
         }
         catch
         {

         }
      }
      /// <summary>
      /// Cached delegate for SendError, created on the first ShowError call that receives an
      /// exception.
      /// </summary>
      static VObject SendErrorHandler;

      private static void SendError(object NewErr)
      {
         // Skipped entirely on a debug machine. The report holds the platform code, the build
         // number and the full exception text with the placeholder frame text removed, URL-encoded
         // into a request sent by Tools.DownloadText. Any failure is ignored.
         if (!Tools.IsDebugPC)
         {
            try
            {
               Exception Err = (Exception)NewErr;
               string Track = Tools.PlatformCode + "Exception (" + Tools.Version.Build + ") ";
               if (Err != null)
               {
                  Track += " Fatal " + Err.ToString().Replace("[0x00000] in <filename unknown>:0 ", string.Empty) + " - ";
               }
               string Text = "http://tracking.example/XML.aspx?Task=Track&Page=" + Tools.UrlEncode(Track);
               Text += "&Software=" + Tools.UrlEncode(SoftwareSettings.FullSoftwareName+" "+Tools.Version);
               Tools.DownloadText(Text);
            }
            catch
            {
            }
         }
      }

		private void MyPause_Click(object sender)
		{
			// The caption value is the pause state: TSTimer counts down only while it reads
			// ~Pause, so switching it to ~Continue freezes the countdown.
			if (MyPause.Text.Value == "~Pause")
			{
				MyPause.Text = new PeldeLia.Languages.LangText("~Continue");
			}
			else
			{
				MyPause.Text = new PeldeLia.Languages.LangText("~Pause");
			}
		}
		
		private void MyCancel_Click(object sender)
		{
			// Stops the timer before closing so a later tick cannot set OK after the user
			// cancelled.
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
			Close();
		}
		
		public Exception Error
		{
			get
			{
				return MyError;
			}
			set
			{
				MyError = value;
				if (MyError == null)
				{
					ErrorBox.Text = null;
				}
				else
				{
					// Shows the message, a blank line, then the stack trace. Placeholder frame
					// markers become line breaks so each frame reads on its own line, and the
					// caret is moved back to the start.
					ErrorBox.Text = (MyError.Message + "\r\n\r\n" + MyError.StackTrace).Replace("[0x00000] in <filename unknown>:0 ", "\r\n");
					ErrorBox.SelectionLength = 0;
					ErrorBox.SelectionStart = 0;
				}
			}
		}


		private void OnTick(object State)
		{
         try
         {
            // The timer may call back off the UI thread, so the countdown is marshalled onto it.
            // Any exception here is ignored.
            if (InvokeRequired)
            {
               Invoke(new VEmpty(TSTimer));
            }
            else
            {
               TSTimer();
            }
         }
         catch
         {

         }
		}

      ~ErrorForm()
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
			base.Dispose(disposing);
		}
		
		private void TSTimer()
		{
			if (MyPause.Text.Value == "~Pause")
			{
				// AddInvalidate repaints the message line with the new count. For example, the
				// counts 4, 3, 2, 1, 0 are shown in turn, and the tick that takes 0 to -1 stops
				// the timer and closes with OK.
				Seconds-=1;
				AddInvalidate();
				if (Seconds == -1)
				{
					if (MyTimer != null)
					{
						MyTimer.Dispose();
						MyTimer = null;
					}
               DialogResult = PeldeLia.DialogResult.OK;
					Close();
				}
			}
		}


      /// <summary>
      /// Returns true when the dialog timed out (OK) and false when it was cancelled; any exception
      /// while building or showing it also yields true. A null or non-Exception argument still
      /// shows the form, with an empty text box, but sends no report.
      /// </summary>
      public static bool ShowError(object NewException)
      {
         try
         {
            if (NewException != null && NewException is Exception)
            {
               if (SendErrorHandler == null)
               {
                  SendErrorHandler = new VObject(SendError);
               }
               // The report runs on its own thread so the dialog appears without waiting for the
               // send.
               HCSafeThread.Start(SendErrorHandler, NewException);
            }

            ErrorForm MyForm = null;
            Tools.WriteLine("Show Error");
            if (NewException != null && NewException is Exception)
            {
               MyForm = new ErrorForm((Exception)NewException);
            }
            else
            {
               MyForm = new ErrorForm(null);
            }
            Tools.WriteLine("Show Error Form");
            PeldeLia.DialogResult MyResult = MyForm.TSShowDialog();
            return MyResult == PeldeLia.DialogResult.OK;
         }
         catch
         {
            return true;
         }
      }

      protected override void OnShown(EventArgs e)
      {
         BringToFront();
         base.OnShown(e);
      }

	   protected override void OnResize(EventArgs e)
      {
         Rendering = false;
         HCRectangle AvailableBounds = Art.MeasureDialogMenu(InnerBounds);
         // The box starts 40 units below the top to leave room for the two 20-high text lines that
         // OnRender draws.
         ErrorBox.Bounds = new HCRectangle(AvailableBounds.Left, AvailableBounds.Top + 40, AvailableBounds.Width, AvailableBounds.Height-40);

			// Both buttons sit at the bottom right: Cancel is one gap in from the right edge, and
			// Pause is one button width and one gap further left.
			MyPause.Bounds=new HCRectangle(InnerBounds.Right - Art.Gap-Art.DialogButtonWidth-Art.Gap-Art.DialogButtonWidth, InnerBounds.Bottom - Art.Gap-Art.DialogButtonHeight,Art.DialogButtonWidth,Art.DialogButtonHeight);
			MyCancel.Bounds=new HCRectangle(InnerBounds.Right - Art.Gap-Art.DialogButtonWidth,InnerBounds.Bottom-Art.Gap-Art.DialogButtonHeight,Art.DialogButtonWidth,Art.DialogButtonHeight);
         base.OnResize(e);
         Rendering = true;
      }
		
		

		protected override void OnRender(HCEvent e)
		{
			base.OnRender(e);

         HCRectangle AvailableBounds = Art.DrawDialogBack(e, InnerBounds);
			
			// Draws the title in the top 20 units. The line below shows the countdown with
			// Seconds, picking restart or exit wording and icon by RestartOnFatalError, with the
			// text indented 30 units past the 20-wide icon.
			Art.DrawBoldTextInCenterLeft(e.Graphics,Lang.Parse("~FatalApplicationError"),Art.TextHeight,HCBrush.White,new HCRectangle(AvailableBounds.Left,AvailableBounds.Top,AvailableBounds.Width,20));

			if (SoftwareSettings.RestartOnFatalError)
			{
				Art.DrawTextInCenterLeft(e.Graphics,Lang.Get("ApplicationErrorRestart",Seconds),Art.TextHeight,HCBrush.White,new HCRectangle(AvailableBounds.Left+30,AvailableBounds.Top+20,AvailableBounds.Width-30,20));

				e.Graphics.FillPath(HCBrush.White,ArtSymbols.Get(Symbols.Info,new HCRectangle(AvailableBounds.Left,AvailableBounds.Top+20,20,20)));
			}
			else
			{
				Art.DrawTextInCenterLeft(e.Graphics,Lang.Get("ApplicationErrorExit",Seconds),Art.TextHeight,HCBrush.White,new HCRectangle(AvailableBounds.Left+30,AvailableBounds.Top+20,AvailableBounds.Width-30,20));

				e.Graphics.FillPath(HCBrush.White,ArtSymbols.Get(Symbols.Plus,new HCRectangle(AvailableBounds.Left,AvailableBounds.Top+20,20,20)));
			}
		}
	}
}
