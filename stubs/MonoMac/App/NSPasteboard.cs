// Stand-in for MonoMac (AppKit): NSPasteboard on the WinForms clipboard. Cocoa's plain text type maps
// to the clipboard's Unicode text; other types are stored under their own names.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSPasteboardItem : NSObject
	{
		readonly IDataObject Data;

		internal NSPasteboardItem(IDataObject NewData) { Data = NewData; }

		public string[] Types
		{
			get
			{
				List<string> List = new List<string>();
				foreach (string Format in Data.GetFormats(false))
				{
					string Type = NSPasteboard.TypeOf(Format);
					if (!List.Contains(Type)) List.Add(Type);
				}
				return List.ToArray();
			}
		}

		public string GetStringForType(string type)
		{
			return Data.GetData(NSPasteboard.FormatOf(type)) as string;
		}
	}

	public class NSPasteboard : NSObject
	{
		const string TextType = "public.utf8-plain-text";
		static readonly NSPasteboard MyGeneral = new NSPasteboard();
		DataObject Pending = new DataObject();

		public static NSPasteboard GeneralPasteboard { get { return MyGeneral; } }

		internal static string FormatOf(string Type) { return Type == TextType ? DataFormats.UnicodeText : Type; }

		internal static string TypeOf(string Format)
		{
			return Format == DataFormats.UnicodeText || Format == DataFormats.Text || Format == DataFormats.StringFormat || Format == DataFormats.OemText ? TextType : Format;
		}

		public NSPasteboardItem[] PasteboardItems
		{
			get
			{
				IDataObject Data = Clipboard.GetDataObject();
				return Data == null || Data.GetFormats(false).Length == 0 ? new NSPasteboardItem[0] : new NSPasteboardItem[] { new NSPasteboardItem(Data) };
			}
		}

		public int ClearContents()
		{
			Pending = new DataObject();
			Clipboard.Clear();
			return 0;
		}

		/// <summary>Adds the string under the type to what was written since ClearContents.</summary>
		public bool SetStringForType(string str, string type)
		{
			Pending.SetData(FormatOf(type), str);
			Clipboard.SetDataObject(Pending, true);
			return true;
		}
	}
}
