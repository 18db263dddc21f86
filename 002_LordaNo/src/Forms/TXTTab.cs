/*
 * An editor tab that binds a multiline text box to one TXT-typed property of an owner object,
 * chosen by name through reflection. Switching owner or property writes the box text back into the
 * old property, saves its caret position, and loads the new property's text together with the undo
 * history and position remembered for that owner and property. A header strip shows the owner and
 * property name and opens a sorted menu of the owner's other editable TXT properties. Global
 * change notifications keep the box in step with outside edits, and search counts and selects
 * case-insensitive matches.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia.Languages;
using System.Reflection;

namespace LordaNo.Forms
{
	public class TXTTab : MultiTabControl
	{
		private object MyOwner = null;
		private string MyOwnerName = null;
		private string MyEvent = null;
		private string MySearchValue = null;

		/// <summary>
		/// Keyed by owner object, then by property name, so returning to a property restores its
		/// own undo history.
		/// </summary>
		private Dictionary<object, Dictionary<string, TextHistory>> MyHistory = new Dictionary<object, Dictionary<string, TextHistory>>();
		/// <summary>
		/// Three-element arrays taken from, and given back to, the box's CurrentPosition, under the
		/// same owner-then-property keys as the histories.
		/// </summary>
		private Dictionary<object, Dictionary<string, int[]>> MyPositions = new Dictionary<object, Dictionary<string, int[]>>();

		private HCTextBox MyValue = new HCTextBox();
		private TXTVariableList MyVariableList = new TXTVariableList();

		public TXTTab()
		{
			MyVariableList.OnShowOtherEventsMenu += MyVariableList_OnShowOtherEventsMenu;
			Controls.Add(MyVariableList);

			Controls.Add(MyValue);
			MyValue.Multiline = true;
			MyValue.ParseType = TextBoxParseTypes.None;
			MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
			MyValue.TextChanged += MyValue_TextChanged;
			MyValue.LostFocus += MyValue_LostFocus;
			// When the box accepts the Tab key itself, tabbing between controls is turned off, and
			// the reverse.
			this.AllowTabbing = !MyValue.AllowTab;

			PeldeLia.GlobalChange.OnValueChanged += GlobalChange_OnValueChanged;

			MyValue.Focus();
			MyValue.ForceEmptyLine();

			Tools.Track(Tools.PlatformCode + "TXT");

			Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
		}

		/// <summary>
		/// Creates any missing inner dictionary or entry, so it never returns null; MyOwner and
		/// MyEvent must be non-null because Dictionary rejects null keys.
		/// </summary>
		private TextHistory GetHistory()
		{
			Dictionary<string, TextHistory> Temp = null;
			if (MyHistory.ContainsKey(MyOwner))
			{
				Temp = MyHistory[MyOwner];
			}
			else
			{
				Temp = new Dictionary<string, TextHistory>();
				MyHistory.Add(MyOwner, Temp);
			}
			if (Temp.ContainsKey(MyEvent))
			{
				return Temp[MyEvent];
			}
			else
			{
				TextHistory Result = new TextHistory();
				Temp.Add(MyEvent, Result);
				return Result;
			}
		}

		/// <summary>
		/// Drops histories only; positions and the owner stay, and clearing MyEvent stops the next
		/// SetNewEvent from writing the box text into a property.
		/// </summary>
		public override void Clear()
		{
			MyHistory.Clear();
			MyEvent = null;
		}

		private int[] GetPosition()
		{
			Dictionary<string, int[]> Temp = null;
			if (MyPositions.ContainsKey(MyOwner))
			{
				Temp = MyPositions[MyOwner];
			}
			else
			{
				Temp = new Dictionary<string, int[]>();
				MyPositions.Add(MyOwner, Temp);
			}
			if (Temp.ContainsKey(MyEvent))
			{
				return Temp[MyEvent];
			}
			else
			{
				// A first visit gets a zeroed array, stored before it is returned so later edits
				// land in the map.
				int[] Result = new int[3];
				Temp.Add(MyEvent, Result);
				return Result;
			}
		}

		private void SetPosition(int[] NewPos)
		{
			Dictionary<string, int[]> Temp = null;
			if (MyPositions.ContainsKey(MyOwner))
			{
				Temp = MyPositions[MyOwner];
			}
			else
			{
				Temp = new Dictionary<string, int[]>();
				MyPositions.Add(MyOwner, Temp);
			}
			if (Temp.ContainsKey(MyEvent))
			{
				Temp[MyEvent] = NewPos;
			}
			else
			{
				Temp.Add(MyEvent, NewPos);
			}
		}

		/// <summary>
		/// The owner is replaced before SetNewEvent runs, so any write-back there goes to NewOwner;
		/// SetEvent commits to the old owner first.
		/// </summary>
		protected void SetTXT(object NewOwner, string NewOwnerName, string NewEvent)
		{
			this.MyOwnerName = NewOwnerName;
			this.MyOwner = NewOwner;
			SetNewEvent(NewEvent);
		}

		public override void Rename(string OldName, string NewName)
		{
			// Only the header changes; menu items are rebuilt with the current name each time the
			// menu opens.
			if (!string.IsNullOrEmpty(MyOwnerName) && MyOwnerName == OldName)
			{
				MyOwnerName = NewName;
				MyVariableList.Text = MyOwnerName + " : " + Lang.Parse("~" + MyEvent);
			}
		}

		void MyValue_TextChanged(object Value)
		{
			GlobalChange.Set("Saved", false);
		}

		public void SetEvent(object NewOwner, string NewOwnerName, string NewEvent)
		{
			if (MyOwner != null)
			{
				Type me = MyOwner.GetType();
				if (MyEvent != null)
				{
					// The saved history is detached before the box text is replaced, so loading
					// the next property is not recorded into it.
					MyValue.History = new TextHistory();
					me.GetProperty(MyEvent).SetValue(MyOwner, MyValue.Text);
					SetPosition(MyValue.CurrentPosition);
					// Cleared so SetNewEvent does not write the same text again, now into the new
					// owner.
					MyEvent = null;
				}
			}
			this.MyOwnerName = NewOwnerName;
			this.MyOwner = NewOwner;
			SetNewEvent(NewEvent);
		}

		void MyValue_LostFocus(object Value)
		{
			if (MyEvent != null)
			{
				MyOwner.GetType().GetProperty(MyEvent).SetValue(MyOwner, MyValue.Text);
			}
		}

		void OnOtherEventsMenuPress(object Sender, string NewId)
		{
			if (NewId != MyEvent)
			{
				SetNewEvent(NewId);
			}
		}

		/// <summary>
		/// Needs a non-null MyOwner with a readable property named NewId whose value is not null,
		/// or reflection and ToString throw.
		/// </summary>
		private void SetNewEvent(string NewId)
		{
			Type me = MyOwner.GetType();
			if (MyEvent != null)
			{
				MyValue.History = new TextHistory();
				me.GetProperty(MyEvent).SetValue(MyOwner, MyValue.Text);
				SetPosition(MyValue.CurrentPosition);
			}
			MyEvent = NewId;
			PropertyInfo NewValue = me.GetProperty(MyEvent);

			// Text is loaded before the stored history is attached, so the load is not an undo
			// step in it.
			MyValue.Text = NewValue.GetValue(MyOwner).ToString();
			MyValue.History = GetHistory();
			MyValue.CurrentPosition = GetPosition();
			MyValue.Focus();

			if (string.IsNullOrEmpty(MyOwnerName))
			{
				MyVariableList.Text = Lang.Parse("~" + MyEvent);
			}
			else
			{
				MyVariableList.Text = MyOwnerName + " : " + Lang.Parse("~" + MyEvent);
			}
		}

		/// <summary>
		/// Value2 is the popup menu to fill; the return value tells whether it has any items.
		/// </summary>
		bool MyVariableList_OnShowOtherEventsMenu(object Value1, object Value2)
		{
			PopupMenu MyMenu = (PopupMenu)Value2;
			MyMenu.Clear();

			List<string> Events = new List<string>();
			if (MyOwner != null)
			{
				Type me = MyOwner.GetType();
				PropertyInfo[] props = me.GetProperties();
				for(int i = 0; i < props.Length; i++)
				{
					EditableAttribute[] attributes = (EditableAttribute[])(props[i].GetCustomAttributes(typeof(EditableAttribute), true));

					if (attributes.Length > 0)
					{
						if (attributes[0].Version <= PeldeLia.Tools.Version.Major || Tools.IsDebugPC)
						{
							// A property qualifies only if its type name is exactly
							// LordaNo.CustomValues.TXT and its attribute requirements hold for the
							// current owner.
							if (props[i].PropertyType.ToString() == "LordaNo.CustomValues.TXT" && CheckRequires(attributes[0].Requires, attributes[0].RequiresValue))
							{
								Events.Add(props[i].Name);
							}
						}
					}
				}
			}
			if (Events.Count > 0)
			{
				bool Changed = false;
				// Case-insensitive bubble sort repeated until a pass makes no swap: OnStep,
				// oncreate, Draw becomes oncreate, Draw, OnStep, then Draw, oncreate, OnStep.
				do
				{
					Changed = false;
					for (int i = 0; i < Events.Count - 1; i++)
					{
						if (string.Compare(Events[i], Events[i+1], true) > 0)
						{
							string temp = Events[i];
							Events[i] = Events[i + 1];
							Events[i + 1] = temp;
							Changed = true;
						}
					}
				} while (Changed);
				for (int i = 0; i < Events.Count; i++)
				{
					if (!string.IsNullOrEmpty(MyOwnerName))
					{
						// The item id is the raw property name, which OnOtherEventsMenuPress
						// passes to SetNewEvent.
						MyMenu.AddItem(new HCMenuItem(MyOwnerName + " : " + Lang.Get(Events[i]), Events[i], null, OnOtherEventsMenuPress));
					}
					else
					{
						MyMenu.AddItem(new HCMenuItem(Lang.Get(Events[i]), Events[i], null, OnOtherEventsMenuPress));
					}
				}
			}
			return Events.Count > 0;
		}

		/// <summary>
		/// Each requirement names a bool property that must be true, or false with a leading "!";
		/// value requirements are name-value pairs compared as strings, "!" meaning not equal. For
		/// example, Visible with !Locked passes only when Visible is true and Locked false.
		/// </summary>
		private bool CheckRequires(string[] Requirements, string[] ValueRequirements)
		{
			PropertyInfo MyProperty;
			if (Requirements != null && Requirements.Length > 0)
			{
				for (int i = 0; i < Requirements.Length; i++)
				{
					if (Requirements[i].StartsWith("!"))
					{
						MyProperty = MyOwner.GetType().GetProperty(Requirements[i].Substring(1));
						if ((bool)MyProperty.GetValue(MyOwner))
						{
							return false;
						}
					}
					else
					{
						MyProperty = MyOwner.GetType().GetProperty(Requirements[i]);
						if (!(bool)MyProperty.GetValue(MyOwner))
						{
							return false;
						}
					}
				}
			}

			if (ValueRequirements != null && ValueRequirements.Length > 0)
			{
				for (int i = 0; i < ValueRequirements.Length; i = i + 2)
				{
					MyProperty = MyOwner.GetType().GetProperty(ValueRequirements[i]);
					if (ValueRequirements[i + 1].StartsWith("!"))
					{
						if (MyProperty.GetValue(MyOwner).ToString() == ValueRequirements[i + 1].Substring(1))
						{
							return false;
						}
					}
					else if (MyProperty.GetValue(MyOwner).ToString() != ValueRequirements[i + 1])
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Both sides are lowercased, and the query is kept for ShowSearch. Restarting one
		/// character after each hit counts overlaps: "aa" in "aaa" gives 2.
		/// </summary>
		public override int Search(string Query)
		{
			if (string.IsNullOrEmpty(Query))
			{
				return 0;
			}
			int StartIndex = 0;
			string TEMP = MyValue.Text.ToLower();
			Query = Query.ToLower();
			MySearchValue = Query;

			int x = -1;
			List<int> Results = new List<int>();
			do
			{
				x = TEMP.IndexOf(Query, StartIndex);
				if (x > -1)
				{
					Results.Add(x);
					StartIndex = x + 1;
				}
			} while (x > -1);

			return Results.Count;
		}

		/// <summary>
		/// Index is 1-based and matches the count from Search by repeating the same scan; 0 or a
		/// value past the last match selects nothing.
		/// </summary>
		public override void ShowSearch(int Index)
		{
			if (string.IsNullOrEmpty(MySearchValue))
			{
				return;
			}
			int StartIndex = 0;
			string TEMP = MyValue.Text.ToLower();
			int x = -1;
			int NewIndex = 0;
			do
			{
				x = TEMP.IndexOf(MySearchValue, StartIndex);
				if (x > -1)
				{
					NewIndex++;
					if (NewIndex == Index)
					{
						MyValue.Focus();
						MyValue.SelectionStart = x;
						MyValue.SelectionLength = MySearchValue.Length;
						break;
					}
					StartIndex = x + 1;
				}
			} while (x > -1);
		}

		void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			// Value1 is compared by reference, so only the exact owner object being edited
			// triggers a reload.
			if (MyEvent != null && Value1 == MyOwner && Value2 == MyEvent)
			{
				Type me = MyOwner.GetType();
				string NewValue = (string)me.GetProperty(MyEvent).GetValue(MyOwner);
				if (NewValue != MyValue.Text)
				{
					int OldIndex = MyValue.SelectionStart;
					MyValue.Text = NewValue;
					// The caret is clamped to the new text: a caret at 20 in text shortened to 12
					// characters moves to 12.
					if (OldIndex > MyValue.Text.Length)
					{
						OldIndex = MyValue.Text.Length;
					}
					MyValue.SelectionStart = OldIndex;
				}
			}
			else if (Value2 == "AllowTab")
			{
				MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
				this.AllowTabbing = !MyValue.AllowTab;
			}
		}

		void Art_OnInterfaceSizeChanged()
		{
			this.OnResize();
		}

		/// <summary>
		/// The live box text, which may not yet be written back to the owner's property.
		/// </summary>
		public string TXT
		{
			get
			{
				return MyValue.Text;
			}
		}

		protected override void OnResize()
		{
			// Layout runs with rendering paused: with Height 300 and a header of 24, the box sits
			// at y 24 with height 276.
			Rendering = false;
			MyVariableList.Bounds = new HCRectangle(0, 0, Width, Art.MenuItemHeight);
			MyValue.Bounds = new HCRectangle(0, Art.MenuItemHeight, Width, Height - Art.MenuItemHeight);
			Rendering = true;
		}

		public override void OnToolBarSelect(object Value1, string NewId)
		{
			// Ids other than the two below change nothing, though rendering is still paused and
			// resumed.
			this.Rendering = false;
			switch(NewId)
			{
				case "Indent":
					{
						MyValue.Indent();
						break;
					}
				case "Unindent":
					{
						MyValue.Unindent();
						break;
					}
			}
			this.Rendering = true;
		}
	}
}
