/*
 * Static clipboard helpers over the general pasteboard, with text under the UTF-8 plain-text type
 * and named data under the caller's type string. Each lookup scans every item and every type for
 * an exact string match and uses the first hit. Contains methods return false on any exception.
 * Get and Set methods show the exception in a MessageForm, and Get then returns null.
 */
using System;
using System.Collections.Generic;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;
using MonoMac.AppKit;
using PeldeLia.Languages;

namespace PeldeLia
{
    public class HCClipboard
    {
        /// <summary>
        /// Uniform type identifier for UTF-8 plain text, used both to write text and to detect it.
        /// </summary>
        static string TextType = "public.utf8-plain-text";
		
		public HCClipboard()
		{
			
		}
		
		public static bool ContainsText()
		{
			try
			{
				NSPasteboardItem[] List = NSPasteboard.GeneralPasteboard.PasteboardItems;
				for (int i = 0; i < List.Length; i++)
				{
					for(int k = 0; k < List[i].Types.Length; k++)
					{
						if(List[i].Types[k] == TextType)
						{
							return true;
						}
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		
		public static string GetText()
		{
			try
			{
				NSPasteboardItem[] List = NSPasteboard.GeneralPasteboard.PasteboardItems;
				for (int i = 0; i < List.Length; i++)
				{
					for(int k = 0; k < List[i].Types.Length; k++)
					{
						if(List[i].Types[k] == TextType)
						{
							return List[i].GetStringForType(TextType);
						}
					}
				}
				return null;
			}
			catch (Exception E)
			{
				MessageForm.Show(E.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
				return null;
			}
		}
		
		/// <summary>
		/// ClearContents runs first, so writing text discards everything already on the pasteboard,
		/// of every type.
		/// </summary>
		public static void SetText(string Value)
		{
			try
			{
				NSPasteboard.GeneralPasteboard.ClearContents();
				NSPasteboard.GeneralPasteboard.SetStringForType(Value, TextType);
			}
			catch (Exception E)
			{
				MessageForm.Show(E.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
			}
		}



		/// <summary>
		/// The pasteboard is cleared before the type check, so a non-string Value leaves it empty
		/// rather than unchanged.
		/// </summary>
		public static void SetData(string Name, object Value)
		{
			try
			{
				NSPasteboard.GeneralPasteboard.ClearContents();
				if(Value is string)
				{
					NSPasteboard.GeneralPasteboard.SetStringForType((string)Value, Name);	
				}
			}
			catch (Exception E)
			{
				MessageForm.Show(E.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
			}
		}
		
		public static bool ContainsData(string Name)
		{
			try
			{
				NSPasteboardItem[] List = NSPasteboard.GeneralPasteboard.PasteboardItems;
				for (int i = 0; i < List.Length; i++)
				{
					for(int k = 0; k < List[i].Types.Length; k++)
					{
						if(List[i].Types[k] == Name)
						{
							return true;
						}
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Returns a string read from the first item that carries Name, or null.
		/// </summary>
		public static object GetData(string Name)
		{
			try
			{
				NSPasteboardItem[] List = NSPasteboard.GeneralPasteboard.PasteboardItems;
				for (int i = 0; i < List.Length; i++)
				{
					for(int k = 0; k < List[i].Types.Length; k++)
					{
						if(List[i].Types[k] == Name)
						{
							return List[i].GetStringForType(Name);
						}
					}
				}
				return null;
			}
			catch (Exception E)
			{
				MessageForm.Show(E.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
				return null;
			}
		}
		
		public static bool ContainsImage()
		{
			try
			{
				return false;
			}
			catch
			{
				return false;
			}
		}
		
		public static HCImage GetImage()
		{
			try
			{
				return null;
			}
			catch (Exception E)
			{
				MessageForm.Show(E.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
				return null;
			}
		}


    }
}
