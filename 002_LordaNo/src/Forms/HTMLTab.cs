/*
 * Edits HTML-valued properties of an owner object in a multi-line text box, reaching each property
 * by reflection through the name held in MyEvent. Switching owner or property writes the box text
 * back into the old property as a new HTMLSource and stores the caret position. It then loads the
 * new property's text and restores its undo history and caret from per-owner, per-property
 * dictionaries that are filled lazily. A header list offers a menu of the owner's other HTML
 * properties, filtered by EditableAttribute version and requirements. Edits mark the project
 * unsaved through GlobalChange, and changes made elsewhere to the edited property are pulled back
 * into the box.
 */
using System;
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Languages;
using LordaNo.Controls;
using LordaNo.CustomValues;
using System.Reflection;
using PeldeLia.Utilities;
using System.Collections.Generic;

namespace LordaNo.Forms
{
	public class HTMLTab:MultiTabControl
	{
		private object MyOwner;
		private string MyOwnerName;
		private string MyEvent;

		/// <summary>
		/// Keyed by owner object, then by property name. Entries survive switching away, so
		/// returning to a property restores its undo history and caret.
		/// </summary>
		private Dictionary<object,Dictionary<string,TextHistory>> MyHistory = new Dictionary<object,Dictionary<string,TextHistory>>();
		private Dictionary<object,Dictionary<string,int[]>> MyPositions = new Dictionary<object, Dictionary<string, int[]>>();

		private HCTextBox MyValue = new HCTextBox();
      private CSSVariableList MyVariableList = new CSSVariableList();

		private string MySearchValue;

		public HTMLTab():base()
		{
         MyVariableList.OnShowOtherEventsMenu+=new BoolObjectObject(MyVariableList_OnShowOtherEventsMenu);
			Controls.Add(MyVariableList);
			
			Controls.Add(MyValue);
			MyValue.Multiline = true;
			MyValue.ParseType = PeldeLia.TextBoxParseTypes.None;
			// When the box accepts Tab as text, tab navigation between controls is turned off, and
			// the other way round. GlobalChange_OnValueChanged refreshes both when the AllowTab
			// setting changes.
			MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab",true);
			
			MyValue.TextChanged += new VObject(MyValue_TextChanged);
			MyValue.LostFocus += new VObject(MyValue_LostFocus);
			AllowTabbing=!MyValue.AllowTab;
         GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
			MyValue.Focus();
			MyValue.ForceEmptyLine();
			Tools.Track(Tools.PlatformCode+"HTML");
			Art.OnInterfaceSizeChanged+=new VEmpty(Art_OnInterfaceSizeChanged);
		}

		/// <summary>
		/// Returns the history for the current owner and property, creating and storing an empty
		/// one on first access. GetPosition follows the same pattern with a three-element position
		/// array.
		/// </summary>
		private TextHistory GetHistory()
		{
			if (MyHistory.ContainsKey(MyOwner))
			{
				Dictionary<string,TextHistory> H = MyHistory[MyOwner];
				if (H.ContainsKey(MyEvent))
				{
					return H[MyEvent];
				}
				else
				{
					TextHistory NewHistory = new TextHistory();
					H.Add(MyEvent,NewHistory);
					return NewHistory;
				}			
			}
			else
			{
				Dictionary<string,TextHistory> H = new Dictionary<string, TextHistory>();
				TextHistory NewHistory = new TextHistory();
				H.Add(MyEvent,NewHistory);
				MyHistory.Add(MyOwner,H);
				return NewHistory;
			}
		}

		public override void Clear()
		{
			// Only the undo histories are dropped; stored caret positions remain.
			MyHistory.Clear();
			MyEvent=null;
		}

		private int[] GetPosition()
		{
			if (MyPositions.ContainsKey(MyOwner))
			{
				Dictionary<string, int[]> P = MyPositions[MyOwner];
				if (P.ContainsKey(MyEvent))
				{
					int[] Pos = P[MyEvent];
					return Pos;
				}
				else
				{
					int[] NewPos = new int[3];
					P.Add(MyEvent, NewPos);
					return NewPos;
				}
			}
			else
			{
				Dictionary<string, int[]> P = new Dictionary<string, int[]>();
				int[] NewPos = new int[3];
				P.Add(MyEvent, NewPos);
				MyPositions.Add(MyOwner,P);
				return NewPos;
			}
		}

		private void SetPosition(int[] NewPos)
		{
			if (MyPositions.ContainsKey(MyOwner))
			{
				Dictionary<string, int[]> P = MyPositions[MyOwner];
				if (P.ContainsKey(MyEvent))
				{
					P[MyEvent] = NewPos;
				}
				else
				{
					P.Add(MyEvent,NewPos);
				}
			}
			else
			{
				Dictionary<string,int[]> P = new Dictionary<string,int[]>();
				P.Add(MyEvent,NewPos);
				MyPositions.Add(MyOwner,P);
			}
		}

		protected void SetHTML(object NewOwner,string NewOwnerName, string NewEvent)
		{
			MyOwnerName = NewOwnerName;
			MyValue.History=new TextHistory();
			// MyEvent is cleared before the owner changes so that SetNewEvent does not write the
			// box text into a property of the new owner. Any text in the box is therefore dropped,
			// and the box gets a fresh history.
			MyEvent=null;
			MyOwner=NewOwner;
			SetNewEvent(NewEvent);
		}

		public override void Rename(string OldName,string NewName)
		{
			// Refreshes the header only when the owner being edited is the one renamed.
			if (!string.IsNullOrEmpty(MyOwnerName) && MyOwnerName==OldName)
			{
				MyOwnerName = NewName;
				MyVariableList.Text=MyOwnerName+" : "+Lang.Parse("~"+MyEvent);
			}
		}

		private void MyValue_TextChanged(object Value)
		{
			GlobalChange.Set("Saved",false);
		}

		public void SetEvent(object NewOwner,string NewOwnerName,string NewEvent)
		{
			// Unlike SetHTML, this first saves the current text into the old owner's property and
			// stores its caret. MyEvent is then cleared so SetNewEvent does not save the text a
			// second time into the new owner.
			if (MyOwner!=null)
			{
				Type MyType = MyOwner.GetType();
				if (MyEvent!=null)
				{
					MyValue.History=new TextHistory();
					MyType.GetProperty(MyEvent).SetValue(MyOwner,new HTMLSource(MyValue.Text),null);
					SetPosition(MyValue.CurrentPosition);
					MyEvent=null;
				}
			}

			MyOwnerName=NewOwnerName;
			MyOwner = NewOwner;
			SetNewEvent(NewEvent);

		}

		private void MyValue_LostFocus(object Value)
		{
			if (MyEvent!=null)
			{
				// Saves on every focus loss, so the owner's property stays current even without
				// switching.
				MyOwner.GetType().GetProperty(MyEvent).SetValue(MyOwner,new HTMLSource(MyValue.Text),null);
			}
		}

		private void OnOtherEventsMenuPress(object Sender,string NewId)
		{
			if (NewId!=MyEvent)
			{
				SetNewEvent(NewId);
			}
		}

		private void SetNewEvent(string NewId)
		{
			// Requires MyOwner to be set and NewId to name a readable property on it. Any text
			// being edited is saved first, then the new property's value is loaded through
			// ToString.
			Type MyType = MyOwner.GetType();
			if (MyEvent!=null)
			{
				MyValue.History=new TextHistory();
				MyType.GetProperty(MyEvent).SetValue(MyOwner,new HTMLSource(MyValue.Text),null);
				SetPosition(MyValue.CurrentPosition);
			}
			MyEvent = NewId;
			PropertyInfo HTMLInfo = MyType.GetProperty(MyEvent);
         MyValue.Text = HTMLInfo.GetValue(MyOwner, null).ToString();
			MyValue.History=GetHistory();
			MyValue.CurrentPosition = GetPosition();
			MyValue.Focus();

			// The header shows the translated property name, prefixed with the owner name when one
			// is known.
			if (string.IsNullOrEmpty(MyOwnerName))
			{
				MyVariableList.Text = Lang.Parse("~"+MyEvent);
			}
			else
			{
				MyVariableList.Text = MyOwnerName+" : "+Lang.Parse("~"+MyEvent);
			}
		}

		private bool MyVariableList_OnShowOtherEventsMenu(object Value1,object Value2)
		{
			PopupMenu MyMenu = (PopupMenu)Value2;
			MyMenu.Clear();
			List<string> Names = new List<string>();
				
			if (MyOwner!=null)
			{
				Type OwnerType = MyOwner.GetType();
				PropertyInfo[] MyProperties = OwnerType.GetProperties();
				for (int i=0;i<MyProperties.Length;i++)
				{
               EditableAttribute[] MyAttributes = (EditableAttribute[])MyProperties[i].GetCustomAttributes(typeof(EditableAttribute), true);
					if (MyAttributes.Length>0)
					{
						// A property is offered only if it has EditableAttribute, its Version is
						// at most the running major version (or the machine is a debug PC), its
						// type is HTMLSource by full name, and CheckRequires passes.
						if (MyAttributes[0].Version <= Tools.Version.Major || Tools.IsDebugPC)
						{
                     if (MyProperties[i].PropertyType.ToString() == "PeldeLia.CustomValues.HTMLSource")
                     {
                        if (CheckRequires(MyAttributes[0].Requires, MyAttributes[0].RequiresValue))
                        {
                           Names.Add(MyProperties[i].Name);
                        }
                     }
						}
					}
				}
         }
         
			if (Names.Count>0)
			{
				// Bubble sort by case-insensitive name, repeating passes until one makes no swap.
				// For example, [onLoad, OnClick] becomes [OnClick, onLoad].
				bool Swapped=false;
				do
				{
					Swapped=false;
					for (int j=0;j<Names.Count-1;j++)
					{
						if (string.Compare(Names[j],Names[j+1],true)>0)
						{
							string Temp=Names[j];
							Names[j]=Names[j+1];
							Names[j+1]=Temp;
							Swapped=true;
						}
					}
				}
				while (Swapped);
				for (int i=0;i<Names.Count;i++)
				{
					if (!string.IsNullOrEmpty(MyOwnerName))
					{
						MyMenu.AddItem(new PeldeLia.Menus.HCMenuItem(MyOwnerName+" : "+Lang.Get(Names[i]),
							Names[i],null,new VObjectString(OnOtherEventsMenuPress)));
					}
					else
					{
						MyMenu.AddItem(new PeldeLia.Menus.HCMenuItem((Lang.Get(Names[i])),
							Names[i],null,new VObjectString(OnOtherEventsMenuPress)));
					}
				}
			}
			// Returning false tells the caller there is nothing to show.
			return Names.Count>0;

		}

		private bool CheckRequires(string[] Requirements,string[] ValueRequirements)
		{

			// Each entry names a bool property that must be true, or, with a leading !, must be
			// false.
			if (Requirements!=null)
			{
				for (int i=0;i<Requirements.Length;i++)
				{
					if (Requirements[i].StartsWith("!"))
					{
						PropertyInfo MyInfo = MyOwner.GetType().GetProperty(Requirements[i].Substring(1));
						if ((bool)MyInfo.GetValue(MyOwner,null))
						{
							return false;
						}
					}
					else
					{
						PropertyInfo MyInfo = MyOwner.GetType().GetProperty(Requirements[i]);
						if (!(bool)MyInfo.GetValue(MyOwner,null))
						{
							return false;
						}
					}
				}
			}

         if (ValueRequirements != null)
         {
            // Entries come in name/value pairs compared through ToString. For example, {"Mode",
            // "!Off"} fails when Mode is Off, while {"Mode", "On"} fails unless Mode is On.
            for (int i = 0; i < ValueRequirements.Length; i += 2)
            {
               PropertyInfo MyInfo = MyOwner.GetType().GetProperty(ValueRequirements[i]);
               if (ValueRequirements[i+1].StartsWith("!"))
               {
                  if (MyInfo.GetValue(MyOwner, null).ToString()==ValueRequirements[i+1].Substring(1))
                  {
                     return false;
                  }
               }
               else if (MyInfo.GetValue(MyOwner, null).ToString() != ValueRequirements[i+1])
               {
                  return false;
               }
            }
         }

			return true;
		}


		public override int Search(string Query)
		{
			if (string.IsNullOrEmpty(Query))
			{
				return 0;
			}
			int In=0;
			// Counts matches without regard to case. The scan resumes one character after each
			// hit, so overlapping matches count; for example, "aa" in "aaa" gives 2. The lowered
			// query is kept for ShowSearch.
			string Source = MyValue.Text.ToLower();
			Query = Query.ToLower();
			MySearchValue=Query;
			int Res=-1;
			List<int> Indexes = new List<int>();
			do
			{
				Res = Source.IndexOf(Query,In);
				if (Res>-1)
				{
					Indexes.Add(Res);
					In=Res+1;
				}
			}
			while(Res>-1);

			return Indexes.Count;
		}
		/// <summary>
		/// Index is 1-based. The method walks the same overlapping matches as Search and selects
		/// the Index-th one; an index out of range selects nothing.
		/// </summary>
		public override void ShowSearch(int Index)
		{
			if (string.IsNullOrEmpty(MySearchValue))
			{
				return;
			}
			int In=0;
			string Source = MyValue.Text.ToLower();
			int Res=-1;
			int Ind=0;
			do
			{
				Res = Source.IndexOf(MySearchValue,In);
				if (Res>-1)
				{
					Ind++;
					if (Ind == Index)
					{
						MyValue.Focus();
						MyValue.SelectionStart = Res;
						MyValue.SelectionLength=MySearchValue.Length;
						break;
					}
					In=Res+1;
				}
			}
			while(Res>-1);
			
		}

      void GlobalChange_OnValueChanged(object Value1,string Value2)
		{
			// Reacts only to a change of the property being edited, and only when the new value
			// differs from the box text, so the box's own saves do not reset it. The caret is
			// kept, clamped to the new text length.
			if (MyEvent!=null && Value1==MyOwner && Value2==MyEvent)
			{
				Type MyType = MyOwner.GetType();
				HTMLSource MyHTML = (HTMLSource)MyType.GetProperty(MyEvent).GetValue(MyOwner,null);
            if (MyHTML.Value != MyValue.Text)
            {
               int Pos = MyValue.SelectionStart;
               MyValue.Text = MyHTML.Value;
               if (Pos > MyValue.Text.Length)
               {
                  Pos = MyValue.Text.Length;
               }
               MyValue.SelectionStart = Pos;
            }
			}
			else if (Value2=="AllowTab")
			{
				MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab",true);
				AllowTabbing=!MyValue.AllowTab;
			}
		}

		private void Art_OnInterfaceSizeChanged()
		{
			OnResize();
		}

		public override void OnToolBarSelect(object Value1,string NewId)
		{
			Rendering=false;
			switch (NewId)
			{
				case "Indent":
					MyValue.Indent();
					break;
				case "Unindent":
					MyValue.Unindent();
					break;
			}
			Rendering=true;
		}

		/// <summary>
		/// A new HTMLSource built from the box's current text, which may not yet have been saved
		/// into the owner.
		/// </summary>
		public HTMLSource HTML
		{
			get
			{
				return new HTMLSource(MyValue.Text);
			}
		}


		protected override void OnResize()
		{
         Rendering = false;
         // The header list takes one menu-item height at the top, and the editor fills the rest.
         MyVariableList.Bounds=new PeldeLia.HCRectangle(0,0,Width,Art.MenuItemHeight);
			MyValue.Bounds=new PeldeLia.HCRectangle(0,Art.MenuItemHeight,Width,Height-Art.MenuItemHeight);	
         Rendering = true;
		}
	}
}
