using System;
using System.Collections.Generic;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace PeldeLia
{
	public class OpenFileDialog
	{
		private NSOpenPanel MyDialog = new NSOpenPanel();
		public OpenFileDialog ()
		{
		}
        public string InitialDirectory
		{
			get {
				return MyDialog.DirectoryUrl.Path;
			}
			set {
				// The value must be an absolute path beginning with "/"; an empty one gives the root.
				MyDialog.DirectoryUrl = new NSUrl(value + "/", true);
			}
		}
		
		public string DefaultExt
		{
			set {
				// Applies only while no filter has set the allowed types. It does not override a
				// filter.
				if (MyDialog.AllowedFileTypes == null)
				{
					MyDialog.AllowedFileTypes = new string[] { value };
				}
			}
		}
		public string FileName
		{
			get {
				return MyDialog.Url.Path;
			}
		}
		public string[] FileNames
		{
			get {
				string[] S = new string[MyDialog.Urls.Length];
				for (int I = 0; I < S.Length; I++)
				{
					S[I] = MyDialog.Urls[I].Path;
				}
				return S;
			}
		}
		public bool Multiselect
		{
			get {
				return MyDialog.AllowsMultipleSelection;
			}
			set {
				MyDialog.AllowsMultipleSelection = value;
			}
		}
		/// <summary>
		/// An extension is kept when a ';' or the end of the filter follows it before the next "*.".
		/// For "*.jpg;*.png;" and for "*.jpg;*.png" this gives jpg and png.
		/// </summary>
		public string Filter
		{
			set {
				// *.jpg;*.jpeg;*.png;*.bmp;*.tif;*.tiff
				List<string> AllowedFileTypes = new List<string>();
				int IndexA = 0;
				int Index1 = 0;
				int Index2 = 0;
				int Index3 = 0;
				do {
					Index1 = value.IndexOf("*.", IndexA);
					if (Index1 > -1)
					{
						Index3 = value.IndexOf("*.", Index1 + 2);
						if (Index3 == -1)
						{
							Index3 = value.Length;
						}
						Index2 = value.IndexOf(";", Index1);
						if (Index2 == -1)
						{
							Index2 = value.Length;
						}
						if ((Index2 <= Index3)||(Index3 == -1))
						{
							AllowedFileTypes.Add(value.Substring(Index1 + 2, Index2 - Index1 - 2));
							IndexA = Index2 + 1;
							continue;
						}
						IndexA = Index1 + 2;
					}
				} while ((IndexA < value.Length)&&(Index1 > -1));
				
				string[] Extensions = new string[AllowedFileTypes.Count];
				for (int I = 0; I < Extensions.Length; I++)
				{
					Extensions[I] = AllowedFileTypes[I];
				}
				
				MyDialog.AllowedFileTypes = Extensions;
 			}
		}
		public DialogResult ShowDialog(HCForm NewForm)
		{
			MyDialog.Center();
			// The parent form is not used. The panel runs app-modal and centred on screen.
			return HCConvert.FromModalResult(MyDialog.RunModal());
		}
	}
}
