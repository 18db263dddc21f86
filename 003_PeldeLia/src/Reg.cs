using System;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;


namespace PeldeLia
{
	public class Reg
	{
		public Reg()
		{
		}
		public const int KEY_QUERY_VALUE = 0x0001;
		public const int KEY_ALL_ACCESS = 0x003F;
		[DllImport("Advapi32.dll")]
        private static extern uint RegOpenKeyEx(UIntPtr hKey,string lpSubKey,uint ulOptions,int samDesired,out int phkResult);
		[DllImport("Advapi32.dll")]
        private static extern uint RegCloseKey (int hKey);
		public const int KEY_WOW64_64KEY = 0x0100;
		[DllImport("advapi32.dll", CharSet=CharSet.Unicode, SetLastError=true)]
        public static extern int RegQueryValueEx(int hKey, string lpValueName, int lpReserved, ref uint lpType, StringBuilder lpData, ref uint lpcbData);
  		public static string ReadMacAddress()
		{
			try
			{
				List<object> macAddresses = new List<object>();

                foreach (NetworkInterface nis in NetworkInterface.GetAllNetworkInterfaces()) {
                    string tMacAddress = string.Empty;
                    
                    string tMac = ((object)nis.GetPhysicalAddress()).ToString();
					// Short addresses are right-padded with zeros to 16 hex digits, so an empty
					// address becomes all zeros and is skipped by the next check.
					if(tMac.Length<16)tMac+=new string('0',16-tMac.Length);
					// Addresses whose first two bytes are zero are left out of the result.
					if(!tMac.StartsWith("0000"))
					{
						// Pairs of hex digits are joined with dashes, for example
						// "A1B2C3D4E5F60000" becomes "A1-B2-C3-D4-E5-F6-00-00".
						for(int i=0;i<tMac.Length;i+=2)
						{
							if(i>0){tMacAddress+="-";}
							tMacAddress+=tMac.Substring(i,2);
						}
						macAddresses.Add(tMacAddress);
					}
                }

				// The result is comma-separated, and empty when no interface qualifies; any
				// exception returns "Unknown" instead.
				string allMacAddress=string.Empty;
				for(int i=0;i<macAddresses.Count;i++)
				{
					if(i>0){allMacAddress+=",";}
					allMacAddress+=(string)macAddresses[i];
				}
				return allMacAddress;
			}
			catch
			{
				return "Unknown";
			}
		}
		public static string[] ReadEMailAddress()
		{
			string[] ret = new string[0];
			RegistryKey rk = null;
			try 
			{
				RegistryKey baseKey;
				string keyName;
				baseKey = Registry.CurrentUser;
				keyName = @"Software\Microsoft\Windows\CurrentVersion\UnreadMail";
				rk = baseKey.OpenSubKey(keyName);
				// The names of the subkeys under UnreadMail are returned as the accounts; a
				// missing key gives an empty array.
				if(rk!=null){ret=rk.GetSubKeyNames();}
				if(rk!=null)rk.Close();
			} 
			catch (Exception e)
			{
				Tools.WriteLine(e);
				if(rk!=null)rk.Close();
			} 

			return ret;
		}
		public static string ReadWindowsId()
		{
			return "OSX"+Environment.OSVersion.Version;
		}
		public static string ReadM64(string RegPath)
		{
			UIntPtr hKey32 = (UIntPtr)0x80000002; 

            int hKey = 0;

			// The text after the last backslash is the value name, and everything before it is the
			// key path. A path without a backslash makes Substring throw.
			int lastSlash = RegPath.LastIndexOf("\\");
			string relPath = RegPath.Substring(lastSlash+1);
			RegPath = RegPath.Substring(0,lastSlash);

			try
			{
                // The 64-bit view of the registry is requested, and any nonzero result returns an
                // empty string.
                uint lResult = RegOpenKeyEx(hKey32, RegPath, 0, KEY_QUERY_VALUE | KEY_WOW64_64KEY, out hKey);
				
				if(lResult != 0)
				{
					return string.Empty;
				}
                
				// The buffer holds 1024 characters, while lpcbData counts bytes, so the query
				// cannot overrun the builder.
				uint lpType = 1, lpcbData = 1024;
				StringBuilder AgentName = new StringBuilder(1024);

				RegQueryValueEx(hKey,relPath,0,ref lpType,AgentName,ref lpcbData);
				return ((object)AgentName).ToString();
			}
			finally
			{
				// The handle is closed only if it was opened, including after an early return.
				if(hKey != 0)
                {
                    RegCloseKey(hKey);
                }
			}
		}
	}
}
