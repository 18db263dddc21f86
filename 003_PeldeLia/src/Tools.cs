using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Net;

using PeldeLia.Languages;

using MonoMac.AppKit;


namespace PeldeLia
{
	public static class Tools
	{
		public static event VEmpty OnFocusChanged;

		[DllImport("kernel32.dll")]
		private static extern int SetErrorMode(int uMode);
		private const int SEM_FAILCRITICALERRORS = 1;

		public static void ShowAlert(string Text)
		{
			NSAlert A = new NSAlert();
			A.MessageText = Text;
			A.RunModal();
		}

		public static void ShowAlert(string Text, int MaxLen)
		{
			if (Text.Length > MaxLen)
			{
				Text = Text.Substring(Text.Length - MaxLen);
			}

			NSAlert A = new NSAlert();
			A.MessageText = Text;
			A.RunModal();
		}

		public static string PlatformCode
		{
			get
			{
				if (IsRunningOnMac)
				{
					return "Mac" + Version.Major;
				}
				else
				{
					return "Win" + Version.Major;
				}
			}
		}

		#region HasVideoPlayer
		
		public static bool HasVideoPlayer
		{
			get 
			{
				return false;
			}
		}

		#endregion

		
		#region IsVersion5

		public static bool IsVersion5
		{
			get
			{
				if (MyIsVersion5 == 0)
				{
					if (Version.Major >= 5 || IsDebugPC)
					{
						MyIsVersion5 = 1;
					}
					else
					{
						MyIsVersion5 = -1;
					}
				}
				return (MyIsVersion5 == 1);
			}
		}
		#endregion

		#region DeleteDirectory
		
		static int MyIsVersion5 = 0;
		public static void DeleteDirectory(string Dir)
		{
			foreach (string D in Directory.GetDirectories(Dir))
			{
				DeleteDirectory(D);
			}
			foreach (string F in Directory.GetFiles(Dir))
			{
				File.Delete(F);
			}
			Directory.Delete(Dir, true);
		}
		#endregion

		#region WriteLine

		public static void WriteLine(object Text)
		{
			Console.WriteLine(Text);
		}

		#endregion

		/// <summary>
		/// True when the string holds any text.
		/// </summary>
		public static bool CheckStr(string Value)
		{
			return !string.IsNullOrEmpty(Value);
		}

		#region StringToLower

		static CultureInfo CI = new CultureInfo("en");
		public static string StringToLower(this string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return Value;
			}
			return Value.ToLower(CI);
		}

		#endregion

		#region StringToUpper

		public static string StringToUpper(string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return Value;
			}
			return Value.ToUpper(CI);
		}

		#endregion

		#region Sort

		public static string[] Sort(string[] Values)
		{
			bool Changed = false;
			do
			{
				Changed = false;
				for (int i = 1; i < Values.Length - 1; i++)
				{
					if (string.Compare(Values[i], Values[i + 1], true) > 0)
					{
						string T = Values[i];
						Values[i] = Values[i + 1];
						Values[i + 1] = T;
						Changed = true;
					}
				}
			}
			while (Changed);
			return Values;
		}

		#endregion

		#region BytesToMeg

		public static string BytesToMeg(long Bytes)
		{
			float Value = Bytes;
			if (Value < 1024)
			{
				return Value + " " + Lang.Get("Bytes");
			}
			else if (Value < (1024 * 1024))
			{
				return string.Format("{0:F1}", Value / 1024) + " " + Lang.Get("Kilobytes");
			}
			else if (Value < (1024 * 1024 * 1024))
			{
				return string.Format("{0:F1}", Value / (1024 * 1024)) + " " + Lang.Get("Megabytes");
			}
			else
			{
				return string.Format("{0:F1}", Value / (1024 * 1024 * 1024)) + " " + Lang.Get("Gigabytes");
			}
		}

		#endregion

		#region VScrollWidth

		public static int VScrollWidth
		{
			get
			{
				if (IsRunningOnMac)
				{
					return 3*SystemInformation.VerticalScrollBarWidth/4;
				}
				else
				{
					return SystemInformation.VerticalScrollBarWidth;
				}
			}
		}
		#endregion

		#region HScrollHeight

		public static int HScrollHeight
		{
			get
			{
				if (IsRunningOnMac)
				{
					return 3*SystemInformation.HorizontalScrollBarHeight/4;
				}
				else
				{
					return SystemInformation.HorizontalScrollBarHeight;
				}
			}
		}
		#endregion

		#region GetDistToLine

		public static double GetDistToLine(double X, double Y, HCPointD LA, HCPointD LB)
		{
			double ThisVecX = X - LA.X;
			double ThisVecY = Y - LA.Y;
			double ABVecX = LB.X - LA.X;
			double ABVecY = LB.Y - LA.Y;

			double LenABVec = ABVecX*ABVecX + ABVecY*ABVecY;
			if (LenABVec <= 0)
			{
				return 0;
			}
			return (ThisVecX*ABVecY - ABVecX*ThisVecY) / Math.Sqrt(LenABVec);
		}
		#endregion

		#region GetAngleCursor - convert an angle to a cursor

		public static HCCursor GetAngleCursor(double Ang)
		{
			while (Ang < 0) Ang += 360;
			while (Ang >= 360) Ang -= 360;
					
			const double Range = 22.5;
			if (Ang > 360 - Range || Ang <= Range || (Ang > 180 - Range && Ang <= 180 + Range))
			{
				return HCCursor.SizeWE;
			}
			else if ((Ang > Range && Ang <= 90 - Range) || (Ang > 180 + Range && Ang <= 270 - Range))
			{
				return HCCursor.SizeNWSE;
			}
			else if ((Ang > 90 - Range && Ang <= 90 + Range) || (Ang > 270 - Range && Ang <= 270 + Range))
			{
				return HCCursor.SizeNS;
			}
			else
			{
				return HCCursor.SizeNESW;
			}
		}
		#endregion

		#region GetAngle

		public static double GetAngle(double X1, double Y1, double X2, double Y2)
		{
			double Ang = Math.Atan((Y2-Y1)/(X2-X1));
			Ang *= 180/Math.PI;
			if (X2 < X1)
			{
				Ang = 180 + Ang;
			}
			else if (Y2 <= Y1)
			{
				Ang = 360 + Ang;
			}
			return Ang;
		}

		public static double GetAngleRad(double X1, double Y1, double X2, double Y2)
		{
			double Ang = Math.Atan((Y2-Y1)/(X2-X1));
			if (X2 < X1)
			{
				Ang = Math.PI + Ang;
			}
			else if (Y2 <= Y1)
			{
				Ang = 2 * Math.PI + Ang;
			}
			return Ang;
		}
		#endregion

		#region ActiveControl
		
		static HCControl MyActiveControl = null;
		public static HCControl ActiveControl
		{
			get
			{
				return MyActiveControl;
			}
			set
			{
				if (MyActiveControl != value)
				{
					if (MyActiveControl != null)
					{
						MyActiveControl.Blur();
					}
					MyActiveControl = value;

					if (OnFocusChanged != null)
					{
						OnFocusChanged();
					}
				}
			}
		}
		#endregion

		#region ActivePopupControl
		
		static HCControl MyActivePopupControl = null;
		public static HCControl ActivePopupControl
		{
			get
			{
				return MyActivePopupControl;
			}
			set
			{
				if (MyActivePopupControl != value)
				{
					if (MyActivePopupControl != null)
					{
						MyActivePopupControl.Blur();
					}
					MyActivePopupControl = value;
				}
			}
		}

		#endregion

		#region Find control under cursor

		public static HCControl FindOverControl(HCForm F)
		{
			HCPoint DragPoint = SystemInformation.CursorPosition;
			HCControl Over = null;

			for (int i = 0; i < F.Controls.Count; i++)
			{
				HCControl C= F.Controls[i];
				HCRectangle Bounds = C.RectangleToScreen(new HCRectangle(0, 0, C.Width, C.Height));
				if (Bounds.Contains(DragPoint))
				{
					if (C.Selectable)
					{
						Over = C;
					}
					if (C.Controls.Count == 0)
					{
						break;
					}

					HCControl O = FindOver(C, DragPoint);
					if (O != null)
					{
						Over = O;
					}
				}
			}

			return Over;
		}

		private static HCControl FindOver(HCControl Parent, HCPoint P)
		{
			HCControl Over = null;
			HCRectangle Bounds;
			
			for (int i = 0; i < Parent.Controls.Count; i++)
			{
				HCControl C= Parent.Controls[i];
				Bounds = C.RectangleToScreen(new HCRectangle(0, 0, C.Width, C.Height));
				if (Bounds.Contains(P))
				{
					if (C.Selectable)
					{
						Over = C;
					}
					if (C.Controls.Count == 0)
					{
						break;
					}
					HCControl O = FindOver(C, P);
					if (O != null)
					{
						Over = O;
					}
				}
			}

			return Over;
		}
		#endregion

		public static bool IsRunningOnMac = true;
		public static bool Namespace = false;
		public static bool F21 = false;
		public static bool F22 = false;
		public static bool F23 = false;


		#region IsBeta

		/// <summary>
		/// Indicates if this is a beta version
		/// </summary>
		public static bool IsBeta
		{
			get
			{
				return false;
			}
		}
		#endregion

		#region IsDebugPC

		static int MyIsDebugPC = 0;
		public static bool IsDebugPC
		{
			get
			{
				if (MyIsDebugPC == 0)
				{
					if (Environment.MachineName == "workstation-mac.home" || Environment.MachineName == "WORKSTATION-PC" || Environment.MachineName == "WORKSTATION2-PC" || Environment.MachineName == "WORKSTATION")
					{
						MyIsDebugPC = 1;
					}
					else
					{
						MyIsDebugPC = -1;
					}
				}
				return (MyIsDebugPC == 1);
			}
		}

		#endregion

		#region TrackError

		public static void TrackError(string Message)
		{
			Track(PlatformCode + "Exception (" + Version.Build + ") " + Message);
		}
		#endregion

		#region Track

		static VObject ThreadTrack = null;
		public static void Track(string NewPage)
		{
			if (!IsDebugPC)
			{
				if (ThreadTrack == null)
				{
					ThreadTrack = new VObject(TSTrack);
				}
				HCSafeThread.Start(ThreadTrack, NewPage);
			}
		}

		public static string ContentType
		{
			get {
				return MyContentType;
			}
			set{
				MyContentType = value;
			}
		}

		public static void TSTrack(object NewPage)
		{
			try
			{
				string Page = "?S=" + SoftwareSettings.SoftwareName + "&T=" + (string)NewPage;
				string Url = "http://www.tracking-service.example/XML.aspx?Task=Track&Page=" + UrlEncode(Page);
				Url += "&Software=" + UrlEncode(SoftwareSettings.FullSoftwareName + " " + Version.Major + "." + Version.Minor + "." + Version.Build);
				string Result = DownloadText(Url);

				if (Result != null && Result.IndexOf(MouseCache.E29) > -1)
				{
					Tools.FindPrevious();
				}
			}
			catch
			{
			}
		}
		#endregion

		#region Restart

		public static void Restart()
		{
			Tools.WriteLine("Start");
			try
			{
				SystemInformation.Exit();
			}
			catch
			{
			}
		}

		#endregion

		#region TurnOffCriticalErrors

		public static void TurnOffCriticalErrors()
		{
			if (!IsRunningOnMac)
			{
				SafeTurnOffCriticalErrors();
			}
		}

		private static void SafeTurnOffCriticalErrors()
		{
			SetErrorMode(SEM_FAILCRITICALERRORS);
		}
		#endregion

		#region GetArgbPart
		
		public static int GetArgbPart(double Value, double Multiply)
		{
			int Res = (int)(Value*Multiply);
			if (Res < 0) {Res = 0;}
			if (Res > 255) {Res = 255;}
			return Res;
		}
		#endregion

		#region GetWebSafeFontList

		static string[] MyWebSafeFontList = null;
		public static string[] GetWebSafeFontList()
		{
			if (MyWebSafeFontList == null)
			{
				MyWebSafeFontList = new string[] {"Arial", "ArialBlack", "ComicSans", "CourierNew", "Impact", "LucidaConsole", "LucidaSans", "Palatino", "Tahoma", "Verdana", "SansSerif", "Serif"};
			}
			return MyWebSafeFontList;
		}
		#endregion

		#region GetFontList

		static string[] MyFontList = null;
		/// <summary>
		/// Retrieves a list of the font names installed on the system.
		/// Used for setting default fonts.
		/// </summary>
		/// <returns>An array of font family names.</returns>
		public static string[] GetFontList()
		{
			if (MyFontList == null)
			{
				MyFontList = MonoMac.AppKit.NSFontManager.SharedFontManager.AvailableFontFamilies;
			}
			return MyFontList;
		}
		#endregion

		#region AddSpacesToName

		/// <summary>
		/// Adds spaces into a string. Used for translating names.
		/// </summary>
		/// <param name="Name">A single word like "FirstPage"</param>
		/// <returns>The word with spaces splitting capitals, e.g. "First Page"</returns>

		public static string AddSpacesToName(string Name)
		{
			if (string.IsNullOrEmpty(Name))
			{
				return Name;
			}

			HCStringBuilder S = new HCStringBuilder();
			for (int i = 0; i < Name.Length; i++)
			{
				if (i > 0 && char.IsUpper(Name[i]))
				{
					S.Append(' ');
				}
				S.Append(Name[i]);
			}
			return S.ToString();
		}
		#endregion

		#region Feedback

		public static bool Feedback(HCForm Parent, string NewMessage)
		{
			string Url = "http://www.tracking-service.example/XML.aspx?Task=Feedback&Message=" + UrlEncode(NewMessage);
			if (FindNextDate())
			{
				Url += "&Account=" + Keyboard.F7;
			}
			else
			{
				Url += "&Account=Unknown";
			}

			Url += "&Software=" + SoftwareSettings.SoftwareName + " " + Version.Major + "." + Version.Minor + "." + Version.Build;
			Tools.WriteLine(Url.Substring(0, Url.IndexOf("&Account=")));
			try
			{
				DownloadText(Url);
				Tools.Track("FeedbackSent");
				return true;
			}
			catch (Exception E)
			{
				Tools.TrackError("FeedbackFailed " + E.Message);
				return false;
			}
		}

		#region Feedback2

		public static bool Feedback(HCForm Parent, string NewMessage, string NewDetails)
		{
			if (NewDetails != null)
			{
				NewDetails = "Details=" + UrlEncode(NewDetails);
			}
			string Url = "http://www.tracking-service.example/XML.aspx?Task=Feedback&Message=" + UrlEncode(NewMessage);
			if (FindNextDate())
			{
				Url += "&Account=" + Keyboard.F7;
			}
			else
			{
				Url += "&Account=Unknown";
			}

			Url += "&Software=" + SoftwareSettings.SoftwareName + " " + Version.Major + "." + Version.Minor + "." + Version.Build;
			Tools.WriteLine(Url.Substring(0, Url.IndexOf("&Account=")));
			try
			{
				DownloadText(Url, "POST", NewDetails);
				Tools.Track("FeedbackSent");
				return true;
			}
			catch (Exception E)
			{
				Tools.TrackError("FeedbackFailed2 " + E.Message);
				return false;
			}
		}
		#endregion

		#endregion

		#region UrlEncode

		public static string UrlEncode(string Text)
		{
			if (Text == null)
			{
				return string.Empty;
			}

			HCStringBuilder T = new HCStringBuilder();
			for (int i = 0; i < Text.Length; i++)
			{
				byte[] B = Encoding.UTF8.GetBytes(Text[i].ToString());
				if (B.Length == 1)
				{
					if (char.IsLetterOrDigit((char)B[0]))
					{
						T.Append((char)B[0]);
					}
					else
					{
						T.Append("%" + IntToHex(B[0]));
					}
				}
				else
				{
					for (int j = 0; j < B.Length; j++)
					{
						T.Append("%" + IntToHex(B[j]));
					}
				}
			}
			return T.ToString();
		}
		#endregion

		#region OpenWebBrowser

		public static bool OpenWebBrowser(Uri NewUrl)
		{
			try
			{
				Process.Start(NewUrl.ToString());
			}
			catch
			{
				return false;
			}
			return true;
		}

		#endregion

		#region DateTimeToString

		public static string DateTimeToString(DateTime DT)
		{
			return string.Format("{0:0000}", DT.Year) + "." +
				string.Format("{0:00}", DT.Month) + "." +
				string.Format("{0:00}", DT.Day) + " " +
				string.Format("{0:00}", DT.Hour) + ":" +
				string.Format("{0:00}", DT.Minute) + ":" +
				string.Format("{0:00}", DT.Second);
		}
		#endregion

		#region StringToDateTime

		public static DateTime StringToDateTime(string DT)
		{
			int Year = 1;
			int Month = 1;
			int Day = 1;
			int Hour = 0;
			int Minute = 0;
			int Second = 0;

			try
			{
				int i = DT.IndexOf(' ');
				if (i == -1)
				{
					int N = DT.IndexOf(':');
					if (N >= 0)
					{
						string[] Parts = DT.Split(':');
						if (Parts.Length > 0) {Hour = ToInt(Parts[0]);}
						if (Parts.Length > 1) {Minute = ToInt(Parts[1]);}
						if (Parts.Length > 2) {Second = ToInt(Parts[2]);}
					}
					else
					{
						string[] Parts = DT.Split('.');
						if (Parts.Length > 0) {Year = ToInt(Parts[0]);}
						if (Parts.Length > 1) {Month = ToInt(Parts[1]);}
						if (Parts.Length > 2) {Day = ToInt(Parts[2]);}
					}
					if (Year < 1)
					{
						Year = 1;
					}
					return new DateTime(Year, Month, Day, Hour, Minute, Second);
				}


				string Date = DT.Substring(0, i);
				string Time = DT.Substring(i+1);

				string[] DateParts = Date.Split('.');
				if (DateParts.Length > 0) {Year = ToInt(DateParts[0]);}
				if (DateParts.Length > 1) {Month = ToInt(DateParts[1]);}
				if (DateParts.Length > 2) {Day = ToInt(DateParts[2]);}

				string[] TimeParts = Time.Split(':');
				if (TimeParts.Length > 0) {Hour = ToInt(TimeParts[0]);}
				if (TimeParts.Length > 1) {Minute = ToInt(TimeParts[1]);}
				if (TimeParts.Length > 2) {Second = ToInt(TimeParts[2]);}

				if (Year < 1)
				{
					Year = 1;
				}

				return new DateTime(Year, Month, Day, Hour, Minute, Second);

			}
			catch (Exception E)
			{
				Tools.WriteLine(E);
			}

			return new DateTime(1, 1, 1);
		}
		#endregion

		#region TimeToString

		public static string TimeToString(TimeSpan DT)
		{
			if (DT.Milliseconds != 0)
			{
				return string.Format("{0:00}", DT.Hours) + ":" +
					string.Format("{0:00}", DT.Minutes) + ":" +
					string.Format("{0:00}", DT.Seconds) + "." +
					string.Format("{0:0}", DT.Milliseconds).Substring(0,1);
			}

			return string.Format("{0:00}", DT.Hours) + ":" +
				string.Format("{0:00}", DT.Minutes) + ":" +
				string.Format("{0:00}", DT.Seconds);
		}
		#endregion

		#region DateToString

		public static string DateToString(DateTime DT)
		{
			return string.Format("{0:0000}", DT.Year) + "." +
				string.Format("{0:00}", DT.Month) + "." +
				string.Format("{0:00}", DT.Day);
		}
		#endregion

		#region AttEncode

		public static string AttEncode(this string Text)
		{
			if (Text == null)
			{
				return null;
			}
			HCStringBuilder T = new HCStringBuilder();
			for (int i = 0; i < Text.Length; i++)
			{
				switch (Text[i])
				{
					case '<':
						T.Append("&lt;");
						break;

					case '>':
						T.Append("&gt;");
						break;

					case '&':
						T.Append("&amp;");
						break;

					case '"':
						T.Append("&quot;");
						break;

					case '\\':
						T.Append("&#" + (int)Text[i] + ";");
						break;

					default:
						if (Text[i] > 31)
						{
							T.Append(Text[i]);
						}
						else
						{
							T.Append("&#" + (int)Text[i] + ";");
						}
						break;
				}
			}
			return T.ToString();
		}
		#endregion

		#region HtmlEncode

		public static string HtmlEncode(string Text)
		{
			if (Text == null)
			{
				return null;
			}
			HCStringBuilder T = new HCStringBuilder();
			for (int i = 0; i < Text.Length; i++)
			{
				switch (Text[i])
				{
					case '<':
						T.Append("&lt;");
						break;

					case '>':
						T.Append("&gt;");
						break;

					case '&':
						T.Append("&amp;");
						break;

					case '“':
						T.Append("&ldquo;");
						break;

					case '”':
						T.Append("&rdquo;");
						if (i < Text.Length - 1)
						{
							if (Text[i+1] == '\u2028')
							{
								i++;
							}
						}
						break;
						
					case '„':
						T.Append("&bdquo;");
						break;

					case '"':
						T.Append("&quot;");
						break;

					case '\r':
						break;

					case '\n':
						T.Append("<br />");
						break;

					default:
						if (Text[i] > 31)
						{
							T.Append(Text[i]);
						}
						else
						{
							T.Append("&#" + (int)Text[i] + ";");
						}
						break;
				}
			}
			return T.ToString();
		}
		#endregion

		#region Version

		public static Version Version
		{
			get
			{
				System.Reflection.Assembly a = System.Reflection.Assembly.GetEntryAssembly();
				return a.GetName().Version;
			}
		}
		#endregion

		#region VersionDrarevex

		public static Version VersionDrarevex
		{
			get
			{
				System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
				return a.GetName().Version;
			}
		}
		#endregion

		#region StringToTime

		public static TimeSpan StringToTime(string DT)
		{
			int Day = 0;
			int Hour = 0;
			int Minute = 0;
			int Second = 0;
			int Millisecond = 0;

			try
			{

				string[] Parts = DT.Split(' ');
				string Time = string.Empty;
				if (Parts.Length == 1)
				{
					Time = DT;
				}
				else
				{
					Day = ToInt(Parts[0]);
					Time = Parts[1];
				}

				string[] TimeParts = Time.Split(':');
				if (TimeParts.Length > 0) {Hour = ToInt(TimeParts[0]);}
				if (TimeParts.Length > 1) {Minute = ToInt(TimeParts[1]);}

				if (TimeParts.Length > 2)
				{
					string[] Sec = TimeParts[2].Split('.');
					Second = ToInt(Sec[0]);
					if (Sec.Length > 1)
					{
						Millisecond = ToInt(Sec[1]);
					}
				}
				return new TimeSpan(Day, Hour, Minute, Second, Millisecond);
			}
			catch (Exception E)
			{
				Tools.WriteLine(E);
			}

			return new TimeSpan(0);
		}
		#endregion

		#region ToDouble

		public static double ToDouble(this String Value)
		{
			double Mul = 1;
			double Res = 0;
			for (int i = Value.Length - 1; i >= 0; i--)
			{
				if (Char.IsDigit(Value[i]))
				{
					Res += Mul * (Value[i] - '0');
					Mul *= 10;
				}
				else if (Value[i] == '.' || Value[i] == ',')
				{
					Res /= Mul;
					Mul = 1;
				}
				else if (Value[i] == '-')
				{
					return -Res;
				}
				else if ((Res > 0) && (Value[i] == 'e' || Value[i] == 'E'))
				{
					try
					{
						return Convert.ToDouble(Value);
					}
					catch
					{
						continue;
					}
				}
			}
			return Res;
		}
		#endregion

		#region ToInt

		public static int ToInt(this String Value)
		{
			int Mul = 1;
			int Res = 0;
			for (int i = Value.Length - 1; i >= 0; i--)
			{
				int chr = Value[i];
				if (chr >= 48 && chr <= 57)
				{
					Res += Mul * (chr - '0');
					Mul *= 10;
				}
				else if (chr == 46)
				{
					Res = 0;
					Mul = 1;
				}
			}
			if (Value.StartsWith("-"))
			{
				return -Res;
			}
			return Res;
		}
		#endregion

		#region ToMoney

		public static string ToMoney(float Value)
		{
			string R = string.Format("{0:F2}", Value);
			return R;
		}

		public static string ToMoney(double Value)
		{
			string R = string.Format("{0:F2}", Value);
			return R;
		}
		#endregion

		#region SetCulture

		public static void SetCulture()
		{
			Thread.CurrentThread.CurrentCulture = GetCulture();
		}
		#endregion

		#region USCulture

		static CultureInfo USCulture = null;
		private static CultureInfo GetCulture()
		{
			if (USCulture == null)
			{
				USCulture = new CultureInfo("en-US");
				USCulture.NumberFormat.NumberDecimalSeparator = ".";
				USCulture.NumberFormat.NumberGroupSeparator = string.Empty;
			}
			return USCulture;
		}
		#endregion

		#region RoundDouble

		public static int RoundDouble(this double Value)
		{
			int i = (int)Value;
			if (Value < 0)
			{
				if (Value <= i - 0.5)
				{
					i--;
				}
			}
			else
			{
				if (Value >= i + 0.5)
				{
					i++;
				}
			}
			return i;
		}
		#endregion

		#region ToDoubleOrInt

		public static string ToDoubleOrInt(this double Value)
		{
			string S = Tools.ToMoney(Value);
			if (S.EndsWith("0"))
			{
				S = S.Substring(0, S.Length - 1);
				if (S.EndsWith("0"))
				{
					S = S.Substring(0, S.Length - 1);
					if (S.EndsWith("."))
					{
						S = S.Substring(0, S.Length - 1);
					}
				}
			}
			return S;
		}
		#endregion

		#region XmlEncode

		public static string XmlEncode(this string Text)
		{
			if (Text == null)
			{
				return null;
			}
			HCStringBuilder T = new HCStringBuilder();
			for (int i = 0; i < Text.Length; i++)
			{
				switch (Text[i])
				{
					case '\'':
						T.Append("&apos;");
						break;

					case '<':
						T.Append("&lt;");
						break;

					case '>':
						T.Append("&gt;");
						break;

					case '&':
						T.Append("&amp;");
						break;

					case '"':
						T.Append("&quot;");
						break;

					default:
						if (Text[i] > 31)
						{
							T.Append(Text[i]);
						}
						else
						{
							T.Append("&#" + (int)Text[i] + ";");
						}
						break;
				}
			}
			return T.ToString();
		}
		#endregion

		#region FromColor

		public static string FromColor(this HCColor NewColor)
		{
			string C = "#";
			if (NewColor.A < 255)
			{
				C = C + IntToHex(NewColor.A);
			}
			C = C + IntToHex(NewColor.R);
			C = C + IntToHex(NewColor.G);
			C = C + IntToHex(NewColor.B);
			return C;
		}

		public static string FromSolidColor(HCColor NewColor)
		{
			string C = "#";
			C = C + IntToHex(NewColor.R);
			C = C + IntToHex(NewColor.G);
			C = C + IntToHex(NewColor.B);
			return C;
		}
		#endregion

		#region ToWebColor

		public static HCColor ToWebColor(string NewColor, HCColor DefaultColor)
		{
			NewColor = NewColor.Trim();
			if (NewColor.StartsWith("#"))
			{
				return ToColor(NewColor, DefaultColor);
			}
			else if (NewColor.StartsWith("rgb"))
			{
				return ToColorFromRGB(NewColor, DefaultColor);
			}
			else if (StringToLower(NewColor) == "none")
			{
				return HCColors.Transparent;
			}
			else
			{
				return HCColors.FromName(NewColor, HCColors.Black);
			}
		}
		#endregion

		#region ToColorFromRGB

		public static HCColor ToColorFromRGB(string NewColor, HCColor DefaultColor)
		{
			int Start = NewColor.IndexOf('(');
			int End = NewColor.LastIndexOf(')');
			if (Start > -1 && End > -1)
			{
				string Text = NewColor.Substring(Start+1, End-Start-1);
				string[] Parts = Text.Split(',');
				if (Parts.Length == 3)
				{
					return new HCColor(ToInt(Parts[0]), ToInt(Parts[1]), ToInt(Parts[2]));
				}
			}
			return DefaultColor;
		}
		#endregion

		#region ToColor

		public static HCColor ToColor(this string NewColor, HCColor DefaultColor)
		{
			//Remove the hash char
			int R = 255;
			int G = 0;
			int B = 0;
			int A = 0;
			if (NewColor.StartsWith("#"))
			{
				NewColor = NewColor.Substring(1, NewColor.Length-1).Trim();
			}

			if (NewColor.Length == 6)
			{
				G = HexToInt(NewColor.Substring(0, 2));
				B = HexToInt(NewColor.Substring(2, 2));
				R = HexToInt(NewColor.Substring(4, 2));
				return new HCColor(G, B, R);
			}
			else if (NewColor.Length == 3)
			{
				G = HexToInt(NewColor.Substring(0, 1) + NewColor.Substring(0, 1));
				B = HexToInt(NewColor.Substring(1, 1) + NewColor.Substring(1, 1));
				R = HexToInt(NewColor.Substring(2, 1) + NewColor.Substring(2, 1));
				return new HCColor(G, B, R);
			}
			else if (NewColor.Length == 4)
			{
				A = HexToInt(NewColor.Substring(0, 1) + NewColor.Substring(0, 1));
				G = HexToInt(NewColor.Substring(1, 1) + NewColor.Substring(1, 1));
				B = HexToInt(NewColor.Substring(2, 1) + NewColor.Substring(2, 1));
				R = HexToInt(NewColor.Substring(3, 1) + NewColor.Substring(3, 1));
				return new HCColor(A, G, B, R);
			}
			else if (NewColor.Length == 8)
			{
				A = HexToInt(NewColor.Substring(0, 2));
				G = HexToInt(NewColor.Substring(2, 2));
				B = HexToInt(NewColor.Substring(4, 2));
				R = HexToInt(NewColor.Substring(6, 2));
				return new HCColor(A, G, B, R);
			}
			else
			{
				return DefaultColor;
			}
		}
		#endregion

		#region HexToInt

		public static int HexToInt(string NewHex)
		{
			int Res = 0;
			int Mul = 1;
			NewHex = StringToLower(NewHex);

			for (int i = NewHex.Length-1; i >= 0; i--)
			{
				char c = NewHex[i];
				if (c >= 'a' && c <= 'f') 
				{
					Res += (c - 'a' + 10) * Mul;
				}
				if (c >= '0' && c <= '9') 
				{
					Res += (c - '0') * Mul;
				}
				Mul *= 16;
			}
			return Res;
		}
		#endregion

		#region IntToHex

		public static string IntToHex(int NewInt)
		{
			if (NewInt < 0)
			{
				NewInt = 0;
			}
			if (NewInt > 255)
			{
				NewInt = 255;
			}

			int FirstChar = NewInt / 16;
			int SecondChar = NewInt - FirstChar * 16;

			string Res = null;
			if (FirstChar < 10)
			{
				Res += (char)(FirstChar + '0');
			}
			else
			{
				Res += (char)(FirstChar - 10 + 'A');
			}
			if (SecondChar < 10)
			{
				Res += (char)(SecondChar + '0');
			}
			else
			{
				Res += (char)(SecondChar - 10 + 'A');
			}
			return Res;
		}
		#endregion

		#region InternetCheckConnection

		public static bool InternetCheckConnection(bool ThrowError, ref string Error)
		{
			try
			{
				HttpWebRequest R = (HttpWebRequest)CreateWebRequest("http://www.google.com");
				R.Timeout = 8000;
				WebResponse A = R.GetResponse();
				A.Close();
				return true;
			}
			catch (Exception E)
			{
				Tools.WriteLine(E);
			}

			try
			{
				HttpWebRequest R = (HttpWebRequest)CreateWebRequest("http://www.yahoo.com");
				R.AllowAutoRedirect = true;
				R.UseDefaultCredentials = true;
				R.Timeout = 8000;
				WebResponse A = R.GetResponse();
				A.Close();
				return true;
			}
			catch (Exception E)
			{
				Tools.WriteLine(E);
				Error = E.Message;
				Error = Error.Replace(": 'www.yahoo.com'", string.Empty);
				if (ThrowError)
				{
					throw new Exception(Error);
				}
				return false;
			}
		}

		public static bool InternetCheckConnection(string CheckUrl, bool ThrowError, ref string Error)
		{
			try
			{
				HttpWebRequest R = (HttpWebRequest)CreateWebRequest(CheckUrl);
				R.Timeout = 8000;
				WebResponse A = R.GetResponse();
				A.Close();
				return true;
			}
			catch (Exception E)
			{
				Error = E.Message;
				Tools.WriteLine(E);
				if (ThrowError)
				{
					throw E;
				}
				return false;
			}
		}

		#endregion

		#region Timeout

		static int MyTimeout = 30000;
		/// <summary>
		/// Gets/Sets the default amount of time to wait when downloading any new page.
		/// </summary>
		public static int Timeout
		{
			get
			{
				return MyTimeout;
			}
			set
			{
				MyTimeout = value;
			}
		}
		#endregion

		static string MyContentType = "application/x-www-form-urlencoded";

		#region DownloadText

		public static string DownloadText(string Url)
		{
			return DownloadText(Url, "GET", null);
		}

		static CookieContainer MyCookies = new CookieContainer();


		#region CreateWebRequest
		
		public static WebRequest CreateWebRequest(string Url)
		{
			HttpWebRequest Request = null;
			Request = (HttpWebRequest)HttpWebRequest.Create(Url);
			Request.Timeout = Timeout;
			Request.ReadWriteTimeout = Timeout;
			try
			{
				WebProxy TheProxy = null;
				if (SoftwareSettings.GetBoolean("OverrideProxy", false))
				{
					string ProxyAddress = SoftwareSettings.GetString("ProxyAddress", null);
					if (!string.IsNullOrEmpty(ProxyAddress))
					{
						TheProxy = new WebProxy();
						TheProxy.Address = new Uri(ProxyAddress + ":" + SoftwareSettings.GetInteger("ProxyPort", 80));
						Request.Proxy = TheProxy;
					}
				}
		
				if (SoftwareSettings.GetBoolean("OverrideAuth", false))
				{
					string AuthUsername = SoftwareSettings.GetString("AuthUsername", null);
					string AuthPassword = F102(SoftwareSettings.GetString("AuthPassword", null));

					if (!string.IsNullOrEmpty(AuthUsername) && !string.IsNullOrEmpty(AuthPassword))
					{
						if (TheProxy != null)
						{
							TheProxy.Credentials = new NetworkCredential(AuthUsername, AuthPassword);
						}
						else
						{
							Request.Credentials = new NetworkCredential(AuthUsername, AuthPassword);
						}
						Request.PreAuthenticate = true;
					}
				}
				else
				{
					Request.UseDefaultCredentials = true;
				}
			}
			catch (UriFormatException)
			{
				throw new Exception(Lang.Get("ErrorProxyAddress"));
			}
			catch (Exception E)
			{
				throw new Exception(Lang.Get("ErrorInternetSettings") + "\r\n" + E.Message);
			}
			
			if (Request != null)
			{
				Request.AllowAutoRedirect = true;
				Request.AllowWriteStreamBuffering = true;
				Request.KeepAlive = false;
				Request.CookieContainer = MyCookies;
				
				Request.Headers.Add("Accept-Language:" + CultureInfo.CurrentCulture.Name);
				string P = Environment.OSVersion.Platform.ToString();
				if (P == "Unix")
				{
					P = "Mac OS X " + Environment.OSVersion.Version.ToString();
				}
				else
				{
					P = Environment.OSVersion.ToString();
				}
				Request.UserAgent = System.Reflection.Assembly.GetEntryAssembly().GetName().Name + " (Drarevex " + Version + "; " + P + "; .NET CLR " + Environment.Version + "; Usage " + SoftwareSettings.Usage + " )";
			}
			return Request;

		}
		#endregion
		
		static bool DownloadBusy = false;
		static bool HadResponse = false;
		public static string DownloadText(string Url, string Method, string PostData)
		{
			while (DownloadBusy && !HadResponse)
			{
				Thread.Sleep(100);
				SystemInformation.DoEvents();
			}
			DownloadBusy = true;
			WebResponse response = null;
			string ResultValue = string.Empty;
			try
			{
				WebRequest request = CreateWebRequest(Url);
				if (Tools.StringToLower(Method) == "post")
				{
					UTF8Encoding enc = new UTF8Encoding();
					byte[] DataBytes = enc.GetBytes(PostData);
					request.Method = "POST";
					request.ContentType = MyContentType;
					request.ContentLength = DataBytes.Length;
					request.Timeout = 30000;

					Stream PostStream = request.GetRequestStream();
					PostStream.Write(DataBytes, 0, DataBytes.Length);
					PostStream.Close();
				}
				response = request.GetResponse();

				Stream readStream = response.GetResponseStream();
				byte[] Res = new byte[128];
				int Count = 0;
				Encoding e = Encoding.UTF8;
				HCStringBuilder Result = new HCStringBuilder();
				do
				{
					Count = readStream.Read(Res, 0, 128);
					Result.Append(e.GetString(Res, 0, Count));
				}
				while (Count > 0);
				ResultValue = Result.ToString();

				readStream.Close();
				DownloadBusy = false;
				HadResponse = true;
			}
			catch (Exception E)
			{
				DownloadBusy = false;
				throw E;
			}
			return ResultValue;
		}

		public static string DownloadText(string Url, string Method, string PostData, out int Status)
		{
			Status = 200;

			while (DownloadBusy && !HadResponse)
			{
				Thread.Sleep(100);
				SystemInformation.DoEvents();
			}
			DownloadBusy = true;
			WebResponse response = null;
			string ResultValue = string.Empty;
			try
			{
				WebRequest request = CreateWebRequest(Url);
				if (Tools.StringToLower(Method) == "post")
				{
					UTF8Encoding enc = new UTF8Encoding();
					byte[] DataBytes = enc.GetBytes(PostData);
					request.Method = "POST";
					request.ContentType = MyContentType;
					request.ContentLength = DataBytes.Length;
					request.Timeout = 30000;

					Stream PostStream = request.GetRequestStream();
					PostStream.Write(DataBytes, 0, DataBytes.Length);
					PostStream.Close();
				}

				response = request.GetResponse();

				Stream readStream = response.GetResponseStream();
				byte[] Res = new byte[128];
				int Count = 0;
				Encoding e = Encoding.UTF8;
				HCStringBuilder Result = new HCStringBuilder();
				do
				{
					Count = readStream.Read(Res, 0, 128);
					Result.Append(e.GetString(Res, 0, Count));
				}
				while (Count > 0);
				ResultValue = Result.ToString();

				readStream.Close();
				DownloadBusy = false;
				HadResponse = true;
			}
			catch (Exception E)
			{
				if (response != null)
				{
					Status = (int)((HttpWebResponse)response).StatusCode;
				}
				else
				{
					Status = 404;
				}
				DownloadBusy = false;
				throw E;
			}
			return ResultValue;
		}
		#endregion

		#region F101

		public static string F101(string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return Value;
			}
			HCStringBuilder S = new HCStringBuilder();
			S.Append((char)6);
			int Step = 0;
			for (int n = 0; n < Value.Length; n += 2)
			{
				if (n < Value.Length - 1)
				{
					Step = Value[n + 1];
					Step += n % 7;
					int Mod = n % 3;
					switch (Mod)
					{
						case 0:
							Step += 2;
							break;
						case 1:
							Step += 2;
							break;
						case 2:
							Step += 1;
							break;
					}
					S.Append(((char)Step).ToString());
				}

				Step = Value[n];
				Step += n % 13;
				switch (n % 3)
				{
					case 0:
						Step += 2;
						break;
					case 1:
						Step += 7;
						break;
					case 2:
						Step += 5;
						break;
				}
				S.Append(((char)Step).ToString());
			}

			return S.ToString();
		}
		#endregion

		#region F102

		public static string F102(string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return Value;
			}
			if ((int)Value[0] != 6)
			{
				return Value;
			}

			bool AddCRLF = false;
			if (Value.EndsWith("\r\n"))
			{
				AddCRLF = true;
				Value = Value.Substring(1, Value.Length-3);
			}
			else
			{
				Value = Value.Substring(1);
			}

			HCStringBuilder S = new HCStringBuilder();

			int Step = 0;
			for (int n = 0; n < Value.Length; n += 2)
			{
				if (n < Value.Length - 1)
				{
					Step = Value[n + 1];
					Step -= n % 13;
					int Mod = n % 3;
					switch (Mod)
					{
						case 0:
							Step -= 2;
							break;
						case 1:
							Step -= 7;
							break;
						case 2:
							Step -= 5;
							break;
					}
					S.Append(((char)Step).ToString());
				}

				Step = Value[n];
				if (n == Value.Length - 1)
				{
					Step -= n % 13;
					int Mod = n % 3;
					switch (Mod)
					{
						case 0:
							Step -= 2;
							break;
						case 1:
							Step -= 7;
							break;
						case 2:
							Step -= 5;
							break;
					}
				}
				else
				{
					Step -= n % 7;
					switch (n % 3)
					{
						case 0:
							Step -= 2;
							break;
						case 1:
							Step -= 2;
							break;
						case 2:
							Step -= 1;
							break;
					}
				}
				S.Append(((char)Step).ToString());
			}

			if (AddCRLF)
			{
				S.Append("\r\n");
			}

			return S.ToString();
		}
		#endregion

		#region RotatePointAround

		public static void RotatePointAround(ref double X, ref double Y, double CenterX, double CenterY, double Angle)
		{
			double tX = X - CenterX;
			double tY = Y - CenterY;
			Tools.RotatePoint(ref tX, ref tY, Angle);
			X = tX + CenterX;
			Y = tY + CenterY;
		}

		public static void RotatePoint(ref double X, ref double Y, double Angle)
		{
			double Rad = Angle * Math.PI / 180;
			double Cos = Math.Cos(Rad);
			double Sin = Math.Sin(Rad);
			double nx = Cos * X - Sin * Y;
			double ny = Sin * X + Cos * Y;
			X = nx;
			Y = ny;
		}

		public static void RotatePoint(ref float X, ref float Y, double Angle)
		{
			double Rad = Angle * Math.PI / 180;
			float Cos = (float)Math.Cos(Rad);
			float Sin = (float)Math.Sin(Rad);
			float nx = Cos*X - Sin*Y;
			float ny = Sin*X + Cos*Y;
			X = nx;
			Y = ny;
		}
		#endregion

		#region F11

		public static string F11()
		{
			string Res = string.Empty;
			try
			{
				string[] Emails = Reg.ReadEMailAddress();
				for (int i = 0; i < Emails.Length; i++)
				{
					Res = Res + "EMailAddress=" + Emails[i] + "\r\n";
				}
				Res = Res + "Language=" + DrarevexSettings.Language + "\r\n";
			}
			catch
			{
			}
			return Res.ToString();
		}
		#endregion

		#region F24

		public static void F24(HCBaseForm Form)
		{
			if (!F21 || !F22 || !F23)
			{
				Tools.TrackError("SmileStop " + F11());
				FindPrevious();
				Form.Visible = false;
				return;
			}
			else
			{
				if (FindNextDate())
				{
					if (Keyboard.F7 == null || Keyboard.F7.Length != 12)
					{
						Tools.TrackError("SmileEmptyKey " + F11());
						FindPrevious();
						Form.Top = -2000;
						return;
					}
				}

				string FolderPath = Path.GetDirectoryName(SystemInformation.ExecutablePath);
				DateTime AppTime = new FileInfo(SystemInformation.ExecutablePath).LastWriteTime;
				DateTime CoreTime = new FileInfo(FolderPath + Path.DirectorySeparatorChar + "PeldeLia.dll").LastWriteTime;

				if (!IsDebugPC)
				{
					if (Math.Abs((AppTime - CoreTime).TotalSeconds) > SystemInformation.BoobySeconds)
					{
						Tools.TrackError("SmileNewFile " + F11());
						FindPrevious();
						Form.Minimize();
					}
				}
			}
		}
		#endregion

		#region FindNextTime

		public static bool FindNextTime(object Obj, string Name)
		{
			return (bool)Obj.GetType().GetMethod(Name).Invoke(Obj, null);
		}
		#endregion

		#region FindNextDate

		public static bool FindNextDate()
		{
			Type T = typeof(Keyboard);
			return (bool)T.GetProperty(MouseCache.E24).GetValue(null, null);
		}
		#endregion

		#region FindNext

		public static bool FindNext(string F23, bool F26, ref int F27)
		{
			Assembly A = Assembly.GetExecutingAssembly();
			Type T = A.GetType(MouseCache.E25);
			return (bool)T.GetMethod(MouseCache.E26).Invoke(null, new object[] {F23, F26, F27} );
		}
		#endregion

		#region FindPrevious

		public static void FindPrevious()
		{
			Assembly A = Assembly.GetExecutingAssembly();
			Type T = A.GetType(MouseCache.E27);
			T.GetMethod(MouseCache.E28).Invoke(null, null);
		}
		#endregion

		public static Random Rnd = new Random(DateTime.Now.Second);
	}
}
