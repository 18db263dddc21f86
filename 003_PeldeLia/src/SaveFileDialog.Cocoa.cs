/*
 * Wraps an NSSavePanel with a FiletypeView accessory listing extensions. Filter parses "*.ext"
 * entries into MyFileTypes, and the 1-based FilterIndex chooses which of them goes first.
 * SortFileTypes pushes that reordered list into both the panel's allowed types and the accessory,
 * which gets the names with leading dots. Choosing an extension in the accessory rewrites the
 * extension in the name field and moves FilterIndex to match.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace PeldeLia
{
	public class SaveFileDialog
	{
		private NSSavePanel MyDialog = new NSSavePanel();
		private string[] MyFileTypes = new string[0];
		private FiletypeView BC = new FiletypeView();
		private int MyFilterIndex = 1;
        public SaveFileDialog() 
           	{
				MyDialog.ExtensionHidden = false;
				MyDialog.AccessoryView = BC;
				// Sizes the accessory to the panel's content width.
				BC.SetWidth(MyDialog.ContentView.Frame.Width);
				BC.OnSelect += OnSelectExt;
			}
			private void OnSelectExt(object sender, string NewExt)
			{
				// The last dot is used, so "a.b.jpg" with png becomes "a.b.png", and "photo"
				// without a dot becomes "photo.png".
				int I = MyDialog.NameFieldStringValue.LastIndexOf ('.');
				if (I == -1)
				{
					MyDialog.NameFieldStringValue += "." + NewExt;
				}
				else
				{
					MyDialog.NameFieldStringValue = MyDialog.NameFieldStringValue.Substring(0, I) + "." + NewExt;
				}
				// If no type matches, the index stays; if a type appears twice, the last match
				// wins.
				for (int F = 0; F < MyFileTypes.Length; F++)
				{
					if (MyFileTypes[F] == NewExt)
					{
						MyFilterIndex = F + 1;
					}
				}
			}
        	
           	public string DefaultExt
			{
				get {
					if ((MyFileTypes == null)||(MyFileTypes.Length == 0))
					{
 						return null;
					}
					// Reads the unsorted MyFileTypes, so with [jpg, png] and FilterIndex 2 the
					// result is ".png".
					return "." + MyFileTypes[FilterIndex - 1];
				}
           	}
           	public string FileName
			{
				get {
					return MyDialog.Url.Path;
				}
				set {
					MyDialog.NameFieldStringValue = value;
				}
			}
		   	public string InitialDirectory
		   	{
				get {
					return MyDialog.DirectoryUrl.Path;
				}
				// Null or empty values are ignored, and exceptions while building the NSUrl are
				// swallowed, keeping the previous directory.
				set {
					if (!string.IsNullOrEmpty(value) )
					{
						try
						{
							MyDialog.DirectoryUrl = new NSUrl(value, true);
						}
						catch
						{
						}
					}
				}
		   	}
		   public string Filter
		   {
				set {
					// IF Foto|*.jpg;*.jpeg;*.png;*.bmp;*.tif;*.tiff|Zeichnung|*.svg
					Tools.WriteLine(value);
					List<string> AllowedFileTypes = new List<string>();
					int IndexA = 0;
					int Index1 = 0;
					int Index2 = 0;
					int Index3 = 0;
					do {
						// The loop ends when no "*." remains or the scan passes the end, so an
						// empty filter gives an empty list.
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
							// An extension ends at a ';' or the end of the filter, before the next
							// "*.", so a label such as "(*.png)" is skipped.
							if (Index2 <= Index3)
							{
								AllowedFileTypes.Add(value.Substring(Index1 + 2, Index2 - Index1 - 2));
								// The scan resumes just past the ';' that closed this extension.
								IndexA = Index2 + 1;
							}
							else
							{
								IndexA = Index1 + 2;
							}
						}
					} while ((IndexA < value.Length)&&(Index1 > -1));
					
					string[] Extensions = new string[AllowedFileTypes.Count];
					for (int I = 0; I < Extensions.Length; I++)
					{
						Extensions[I] = AllowedFileTypes[I];
					}
					
					MyFileTypes = Extensions;
					// FilterIndex falls back to 1 when it lies beyond the new list.
					if (MyFilterIndex > Extensions.Length)
					{
						MyFilterIndex = 1;
					}
					// Reorders and republishes the types for the new list.
					SortFileTypes();
				}
		   }
		   public int FilterIndex
		   {
				get {
					return MyFilterIndex;
				}
				set {
					// The value must lie between 1 and the number of types whenever types exist,
					// because SortFileTypes indexes with it.
					if (MyFilterIndex != value)
					{
						MyFilterIndex = value;
						SortFileTypes();
					}
				}
		   }
		   /// <summary>
		   /// Moves the selected type to the front and keeps the rest in order: FilterIndex 3 with
		   /// [jpg, png, svg] gives [svg, jpg, png].
		   /// </summary>
		   private void SortFileTypes()
		   {
				string[] NewFilterTypes = new string[MyFileTypes.Length];
				if (MyFileTypes.Length > 0)
				{
					NewFilterTypes[0] = MyFileTypes[MyFilterIndex - 1];
					int Index = 1;
					for (int I = 0; I < MyFileTypes.Length; I++)
					{
						if (I != MyFilterIndex - 1)
						{
							NewFilterTypes[Index] = MyFileTypes[I];
							Index ++;
						}
					}
				}
				// The panel gets the names before the loop below prefixes each entry with a dot
				// for the accessory.
				MyDialog.AllowedFileTypes = NewFilterTypes;
				for (int I = 0; I < NewFilterTypes.Length; I++)
				{
					NewFilterTypes[I] = "." + NewFilterTypes[I];
				}
				BC.AllowedFileTypes = NewFilterTypes;
		   }
		public DialogResult ShowDialog(HCForm NewForm)
		{
			MyDialog.CanCreateDirectories = true;
			MyDialog.Center();
			// Only a modal result of 1 maps to OK, and anything else maps to Cancel.
			return HCConvert.FromModalResult(MyDialog.RunModal());
		}
	}
}
