/*
 * An ordered list of option items, each with text, an id and a selected flag. It can be loaded
 * from an XML node's Value children, reordered in place, compared by text, and written back as XML
 * in the same Value/id/selected shape the loader reads. OptionListItem holds one entry, reports
 * each property change to GlobalChange, and supplies the editor hooks of IEditableObject.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.CustomValues
{
	/// <seealso cref="OptionList"/>
	public class OptionList
	{
		private List<OptionListItem> MyValue = new List<OptionListItem>();

		public OptionList()
		{
		}

		/// <summary>
		/// The list passed in becomes the backing list itself, so later changes made through either
		/// reference show in both.
		/// </summary>
		public OptionList(List<OptionListItem> NewValue)
		{
			this.MyValue = NewValue;
		}

		/// <summary>
		/// Only children named Value become items; any other child element is skipped.
		/// </summary>
		public OptionList(XmlNode M)
		{
			for (XmlNode A = M.FirstChild; A != null; A = A.NextSibling)
			{
				switch (A.Name)
				{
					case "Value":
						MyValue.Add(new OptionListItem(A));
						break;
				}
			}
		}

		public bool Contains(string Text)
		{
			for (int I = 0; I < MyValue.Count; I += 1)
			{
				if (MyValue[I].OptionText == Text)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The new list holds the same item objects: reordering the copy leaves this order alone,
		/// but editing an item's text or flags shows in both.
		/// </summary>
		public OptionList Duplicate()
		{
			OptionList NewOptions = new OptionList();
			for (int I = 0; I < MyValue.Count; I += 1)
				NewOptions.Value.Add(MyValue[I]);
			return NewOptions;
		}

		public void Reverse()
		{
			MyValue.Reverse();
		}

		public void Remove(int Index)
		{
			MyValue.RemoveAt(Index);
		}

		public void MoveToTop(int Index)
		{
			OptionListItem Item = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Insert(0, Item);
		}

		public void MoveToEnd(int Index)
		{
			OptionListItem Item = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Add(Item);
		}

		/// <summary>
		/// Index must be at least 1, since index 0 gives an insert position of -1.
		/// </summary>
		public void MoveUp(int Index)
		{
			OptionListItem Item = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Insert(Index - 1, Item);
		}

		/// <summary>
		/// Index must be below Count - 1, because after removal the list is one shorter; with
		/// A,B,C, MoveDown(1) gives A,C,B.
		/// </summary>
		public void MoveDown(int Index)
		{
			OptionListItem Item = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Insert(Index + 1, Item);
		}

		/// <summary>
		/// ToIndex counts positions after the removal, so moving 0 to 2 in A,B,C gives B,C,A.
		/// </summary>
		public void Move(int FromIndex, int ToIndex)
		{
			OptionListItem Item = MyValue[FromIndex];
			MyValue.RemoveAt(FromIndex);
			MyValue.Insert(ToIndex, Item);
		}

		public int Count
		{
			get
			{
				return MyValue.Count;
			}
		}

		public OptionListItem this[int Index]
		{
			get
			{
				return MyValue[Index];
			}
			set
			{
				MyValue[Index] = value;
			}
		}

		public List<OptionListItem> Value
		{
			get
			{
				return MyValue;
			}
			set
			{
				MyValue = value;
			}
		}

		public override int GetHashCode()
		{
			return MyValue.GetHashCode();
		}

		/// <summary>
		/// Compares the backing lists by reference, which matches GetHashCode hashing the list
		/// object rather than its contents.
		/// </summary>
		public override bool Equals(object obj)
		{
			return (obj is OptionList && ((OptionList)obj).Value == MyValue);
		}

		/// <summary>
		/// Compares by content: two nulls are equal and one null is not; otherwise the counts must
		/// match and so must the OptionText at each position, with ids and selected flags ignored.
		/// </summary>
		public static bool operator ==(OptionList x, OptionList y)
		{
			if ((object)x == null && (object)y != null) return false;
			if ((object)y == null && (object)x != null) return false;
			if ((object)x == null && (object)y == null) return true;
			if (x.Value.Count != y.Value.Count) return false;
			for (int I = 0; I < x.Value.Count; I += 1)
			{
				if (x.Value[I].OptionText != y.Value[I].OptionText)
				{
					return false;
				}
			}
			return true;
		}

		public static bool operator !=(OptionList x, OptionList y)
		{
			return !(x == y);
		}

		public override string ToString()
		{
			return "OptionList [" + MyValue.Count + " Options]";
		}

		public string ToXml()
		{
			return ToXml("OptionList");
		}

		/// <summary>
		/// Writes selected="true" only for selected items, which the XmlNode constructor reads back
		/// as true and otherwise leaves false; Name goes into the tags as given.
		/// </summary>
		public string ToXml(string Name)
		{
			HCStringBuilder SB = new HCStringBuilder();
			SB.Append("\t\t\t<" + Name + ">\r\n");
			for (int I = 0; I < MyValue.Count; I += 1)
			{
				if (MyValue[I].OptionSelected)
				{
					SB.Append("\t\t\t\t<Value id=\"" + Tools.AttEncode(MyValue[I].OptionId) + "\" selected=\"true\">" + Tools.XmlEncode(MyValue[I].OptionText) + "</Value>\r\n");
				}
				else
				{
					SB.Append("\t\t\t\t<Value id=\"" + Tools.AttEncode(MyValue[I].OptionId) + "\">" + Tools.XmlEncode(MyValue[I].OptionText) + "</Value>\r\n");
				}
			}
			SB.Append("\t\t\t</" + Name + ">\r\n");
			return SB.ToString();
		}
	}

	/// <seealso cref="OptionListItem"/>
	public class OptionListItem : IEditableObject
	{
		private string MyOptionText;
		private bool MyOptionSelected;
		private string MyOptionId = string.Empty;

		public OptionListItem(string NewText, string NewId)
		{
			this.MyOptionText = NewText;
			this.MyOptionId = NewId;
		}

		public OptionListItem(XmlNode N)
		{
			MyOptionText = N.InnerText;
			MyOptionId = N["id"].Value;
			// Convert.ToBoolean accepts true or false in any letter case and throws
			// FormatException on anything else.
			if (N["selected"] != null)
				MyOptionSelected = Convert.ToBoolean((N["selected"].Value));
		}

		public string OptionText
		{
			get
			{
				return MyOptionText;
			}
			// Each setter stores the value before calling GlobalChange.ChangeValue, so the new
			// value is already in place when the change is reported.
			set
			{
				MyOptionText = value;
				GlobalChange.ChangeValue(this, "OptionText");
			}
		}

		[Editable(Help = "~OptionIdHelp")]
		public string OptionId
		{
			get
			{
				return MyOptionId;
			}
			set
			{
				MyOptionId = value;
				GlobalChange.ChangeValue(this, "OptionId");
			}
		}

		[Editable(Help = "~OptionSelectedHelp")]
		public bool OptionSelected
		{
			get
			{
				return MyOptionSelected;
			}
			set
			{
				MyOptionSelected = value;
				GlobalChange.ChangeValue(this, "OptionSelected");
			}
		}

		public HCImage GetEditorImage()
		{
			return null;
		}

		public LangText GetEditorName()
		{
			return default(LangText);
		}

		public double GetEditorImageRatio()
		{
			return 0.0;
		}

		public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
		{
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, Box);
		}
	}
}
