using System;
using System.Collections.Generic;
using System.Reflection;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using LordaNo.Controls;
using LordaNo.CustomValues;

namespace DalraNia.Forms
{
	/// <summary>
	/// Editor tab for one Script property (the "event") of an owner object, found by reflection.
	/// Undo history and caret position are kept per owner and per event, so switching back
	/// restores them. The script options menu inserts function calls at the caret.
	/// </summary>
	internal class ScriptTab : MultiTabControl
	{
		private object MyOwner;
		private string MyOwnerName;
		private string MyEvent;
		private string MySearchValue;
		private Dictionary<object, Dictionary<string, TextHistory>> MyHistory = new Dictionary<object, Dictionary<string, TextHistory>>();
		private Dictionary<object, Dictionary<string, int[]>> MyPositions = new Dictionary<object, Dictionary<string, int[]>>();
		private HCTextBox MyValue = new HCTextBox();

		public ScriptTab()
		{
			Controls.Add(MyValue);
			MyValue.Multiline = true;
			MyValue.ParseType = TextBoxParseTypes.Script;
			MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
			MyValue.TextChanged += new VObject(MyValue_TextChanged);
			MyValue.LostFocus += new VObject(MyValue_LostFocus);
			AllowTabbing = !MyValue.AllowTab;
			GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
			Tools.Track(Tools.PlatformCode + "Script");
			Art.OnInterfaceSizeChanged += new VEmpty(OnResize);
		}

		/// <summary>
		/// Writes the edited text back to the owner's property, then shows the new owner's event.
		/// </summary>
		public void SetEvent(object NewOwner, string NewOwnerName, string NewEvent)
		{
			Store();
			MyOwner = NewOwner;
			MyOwnerName = NewOwnerName;
			MyEvent = NewEvent;
			MyValue.History = new TextHistory();
			object Value = MyOwner.GetType().GetProperty(MyEvent).GetValue(MyOwner, null);
			MyValue.Text = Value == null ? string.Empty : Value.ToString();
			MyValue.History = Get(MyHistory, () => new TextHistory());
			MyValue.CurrentPosition = Get(MyPositions, () => new int[3]);
			MyValue.Focus();
			Invalidate();
		}

		/// <summary>
		/// The entry for the current owner and event, made on first use.
		/// </summary>
		private T Get<T>(Dictionary<object, Dictionary<string, T>> Table, Func<T> NewValue)
		{
			if (!Table.ContainsKey(MyOwner))
			{
				Table.Add(MyOwner, new Dictionary<string, T>());
			}
			if (!Table[MyOwner].ContainsKey(MyEvent))
			{
				Table[MyOwner].Add(MyEvent, NewValue());
			}
			return Table[MyOwner][MyEvent];
		}

		private void Store()
		{
			if (MyOwner != null && MyEvent != null)
			{
				MyOwner.GetType().GetProperty(MyEvent).SetValue(MyOwner, new Script(MyValue.Text), null);
				MyPositions[MyOwner][MyEvent] = MyValue.CurrentPosition;
			}
		}

		public override void Clear()
		{
			MyHistory.Clear();
			MyEvent = null;
		}

		public override void Rename(string OldName, string NewName)
		{
			if (MyOwnerName == OldName)
			{
				MyOwnerName = NewName;
				Invalidate();
			}
		}

		private void MyValue_TextChanged(object Value)
		{
			GlobalChange.Set("Saved", false);
		}

		private void MyValue_LostFocus(object Value)
		{
			if (MyEvent != null)
			{
				MyOwner.GetType().GetProperty(MyEvent).SetValue(MyOwner, new Script(MyValue.Text), null);
			}
		}

		/// <summary>
		/// Reloads the text when the shown property is changed elsewhere, keeping the caret.
		/// </summary>
		private void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			if (MyEvent != null && Value1 == MyOwner && Value2 == MyEvent)
			{
				string NewValue = MyOwner.GetType().GetProperty(MyEvent).GetValue(MyOwner, null).ToString();
				if (NewValue != MyValue.Text)
				{
					int OldIndex = Math.Min(MyValue.SelectionStart, NewValue.Length);
					MyValue.Text = NewValue;
					MyValue.SelectionStart = OldIndex;
				}
			}
			else if (Value2 == "AllowTab")
			{
				MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
				AllowTabbing = !MyValue.AllowTab;
			}
		}

		/// <summary>
		/// Counts the matches of the query, ignoring case.
		/// </summary>
		public override int Search(string Query)
		{
			MySearchValue = string.IsNullOrEmpty(Query) ? null : Query.ToLower();
			int Count = 0;
			for (int x = Find(0); x > -1; x = Find(x + 1))
			{
				Count++;
			}
			return Count;
		}

		private int Find(int StartIndex)
		{
			return MySearchValue == null ? -1 : MyValue.Text.ToLower().IndexOf(MySearchValue, StartIndex);
		}

		/// <summary>
		/// Selects the match with the 1-based index that Search counted.
		/// </summary>
		public override void ShowSearch(int Index)
		{
			int Count = 0;
			for (int x = Find(0); x > -1; x = Find(x + 1))
			{
				Count++;
				if (Count == Index)
				{
					MyValue.Focus();
					MyValue.SelectionStart = x;
					MyValue.SelectionLength = MySearchValue.Length;
					return;
				}
			}
		}

		/// <summary>
		/// Script options come as "~" and a script function name, which is inserted as a call
		/// with the function's parameter names, or as the text to insert itself.
		/// </summary>
		public override void OnToolBarSelect(object Value1, string NewId)
		{
			Rendering = false;
			switch (NewId)
			{
				case "Indent":
					MyValue.Indent();
					break;
				case "Unindent":
					MyValue.Unindent();
					break;
				case "Comment":
					MyValue.Comment();
					break;
				case "Uncomment":
					MyValue.Uncomment();
					break;
				default:
					// Only an item of a Script Options submenu is inserted; other commands are no text.
					HCMenuItem Item = Value1 as HCMenuItem;
					if (Item != null && Item.Parent != null && Item.Parent.Id.StartsWith("ScriptOptions"))
					{
						MyValue.Focus();
						MyValue.AddText(NewId.StartsWith("~") ? GetCall(NewId.Substring(1)) : NewId);
					}
					break;
			}
			Rendering = true;
		}

		/// <summary>
		/// A script function as a call, e.g. "GotoAndPlay(Value);".
		/// </summary>
		private static string GetCall(string Name)
		{
			Type ScriptMovie = typeof(Script).Assembly.GetType("LordaNo.Scripting.CustomObjects.ScriptMovie");
			MethodInfo Method = ScriptMovie == null ? null : ScriptMovie.GetMethod(Name);
			List<string> Names = new List<string>();
			if (Method != null)
			{
				foreach (ParameterInfo P in Method.GetParameters())
				{
					Names.Add(P.Name);
				}
			}
			return Name + "(" + string.Join(",", Names.ToArray()) + ");";
		}

		public override void OnRender(HCEvent e)
		{
			e.Graphics.Clear(ArtColors.CurrentGUI.GetColor(220));
			string Title = Lang.Parse("~" + MyEvent);
			if (!string.IsNullOrEmpty(MyOwnerName))
			{
				Title = MyOwnerName + " : " + Title;
			}
			Art.DrawTextInCenterLeft(e.Graphics, Title, Art.TextHeight * 0.9f, ArtColors.TextBrush, new HCRectangle(Art.Gap, 0, Width - Art.Gap, Art.MenuItemHeight));
			base.OnRender(e);
		}

		protected override void OnResize()
		{
			MyValue.Bounds = new HCRectangle(0, Art.MenuItemHeight, Width, Height - Art.MenuItemHeight);
		}
	}
}
