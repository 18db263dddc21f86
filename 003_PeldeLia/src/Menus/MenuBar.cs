/*
 * Lays out menu buttons, extra controls and up to two search boxes as a toolbar whose rows wrap,
 * and routes menu clicks and keyboard shortcuts. Add and AddCheck put items into one dropdown per
 * group, keep them by id, and map shortcut keys to those ids. A menu click or a matched shortcut
 * first offers listed editing ids to the focused control chain and raises OnSelect only if no
 * control handles it. Check items keep their state in SoftwareSettings. The order of MyButtons
 * fixes both the layout order and which entry Alt+digit opens.
 */
using System;
using System.Collections.Generic;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using Keys = System.Windows.Forms.Keys;

namespace PeldeLia.Menus
{
	public class MenuBar : HCControl
	{
		/// <summary>
		/// Every child in the order it was added, including plain controls and search boxes.
		/// </summary>
		List<HCControl> MyButtons = new List<HCControl>();
		/// <summary>
		/// Keyed by button id; a group button made on demand uses the group name as its id.
		/// </summary>
		Dictionary<string, HCMenuButton> MyHButtons = new Dictionary<string, HCMenuButton>();
		/// <summary>
		/// Keyed by item id; Dictionary.Add throws on a repeated id.
		/// </summary>
		Dictionary<string, HCMenuItem> Items = new Dictionary<string, HCMenuItem>();
		Dictionary<string, HCControl> MyHControls = new Dictionary<string, HCControl>();
		Dictionary<ShortcutKey, string> Shortcuts = new Dictionary<ShortcutKey, string>();
		/// <summary>
		/// Shortcuts of check items, kept apart so RunShortcut toggles them instead of running
		/// them.
		/// </summary>
		Dictionary<ShortcutKey, string> CheckShortcuts = new Dictionary<ShortcutKey, string>();
		Search MyTextSearch;
		Search MySearch;
		HCForm MyParent;
		
		/// <summary>
		/// Right-click popup for the toolbar icon style; each item id must name a ToolbarIcons
		/// value because OnIconMenuPress parses it.
		/// </summary>
		PopupMenu MyMenu = new PopupMenu();
		public MenuBar(HCForm NewParent)
		{
			MyParent = NewParent;
			DrarevexSettings.OnLanguageChanged+=new VEmpty(HippoSettings_OnLanguageChanged);
			Art.OnInterfaceSizeChanged+=new VEmpty(Art_OnInterfaceSizeChanged);
			MyMenu.AddItem(new HCMenuItem("~IconsBigText", "IconsBigText", null, OnIconMenuPress));
			MyMenu.AddItem(new HCMenuItem("~IconsBigNoText", "IconsBigNoText", null, OnIconMenuPress));
			MyMenu.AddItem(new HCMenuItem("~IconsSmallNoText", "IconsSmallNoText", null, OnIconMenuPress));
		}

		public void AddControl(string Name, HCControl NewC)
		{
			Controls.Add(NewC);
			MyButtons.Add(NewC);
			// Name must be unique, or Add throws.
			MyHControls.Add(Name, NewC);
		}
		
		public void ShowControl(string Name, bool Value)
		{
			// An unknown name throws KeyNotFoundException.
			MyHControls[Name].Visible = Value;
			OnResize();
		}
		
		public void Search(string Query)
		{
			if(MyTextSearch!=null && MyTextSearch.Visible) {MyTextSearch.RunSearch(Query);}
			if(MySearch!=null && MySearch.Visible) {MySearch.RunSearch(Query);}
		}
		
		public void FocusSearch()
		{
			if(MyTextSearch!=null && MyTextSearch.Visible) {MyTextSearch.Focus();}
			if(MySearch!=null && MySearch.Visible) {MySearch.Focus();}
		}
		
		public void ShowSearch(bool TextSearch, bool Visible)
		{
			// When TextSearch is true but no text search box exists, neither branch runs.
			if(TextSearch && MyTextSearch!=null)
			{
				if(MyTextSearch.Visible!=Visible)
				{
					MyTextSearch.Visible = Visible;
					// Lays the bar out again only when visibility really changes.
					Refresh();
				}
			}
			else if(!TextSearch && MySearch!=null && MySearch.Visible!=Visible)
			{
				MySearch.Visible = Visible;
				Refresh();
			}
		}
		
		public void AddSearch(bool TextSearch)
		{
			if(TextSearch)
			{
				MyTextSearch = new Search(TextSearch);
				Controls.Add(MyTextSearch);
				MyButtons.Add(MyTextSearch);
				// Both boxes share the same handlers, which pass this bar as sender, so
				// subscribers cannot tell which box fired.
				MyTextSearch.OnSearch+=new IntObjectString(MySearch_OnSearch);
				MyTextSearch.OnShowSearch+=new VObjectInt(MySearch_OnShowSearch);
			}
			else
			{
				MySearch = new Search(TextSearch);
				Controls.Add(MySearch);
				MyButtons.Add(MySearch);
				MySearch.OnSearch+=new IntObjectString(MySearch_OnSearch);
				MySearch.OnShowSearch+=new VObjectInt(MySearch_OnShowSearch);
			}
		}
		
		public void NextSearch()
		{
			if(MyTextSearch!=null)
			{
				MyTextSearch.NextSearch();
			}
		}
		
		void MySearch_OnShowSearch (object Value1, int Value2)
		{
			if(OnShowSearch!=null) {OnShowSearch(this, Value2);}
		}

		int MySearch_OnSearch (object Value1, string Value2)
		{
			// Returns 0 when nobody listens.
			if(OnSearch!=null) {return OnSearch(this, Value2);}
			return 0;
		}
		
		public event IntObjectString OnSearch;
		public event VObjectInt OnShowSearch;
		
		void OnIconMenuPress(object Sender, string Id)
		{
			// Drawing stays off while the global icon style changes and is saved.
			FindForm().Rendering = false;
			ArtColors.ToolbarIcons = (ToolbarIcons)Enum.Parse(typeof(ToolbarIcons), Id);
			SoftwareSettings.SetString("ToolbarIcons", ArtColors.ToolbarIcons.ToString());
			SoftwareSettings.Save();
			FindForm().Rendering = true;
		}
		
		public override void OnMouseUp (HCMouseEvent e)
		{
			// Needs F5 held and a right-button release inside the bar's bounds.
			if(Keyboard.F5 && e.Button==MouseButtons.Right)
			{
				HCRectangle R = new HCRectangle(0, 0, Width, Height);
				if(R.Contains(e.Location))
				{
					string IconValue = ArtColors.ToolbarIcons.ToString();
					MyMenu[0].Checked = (IconValue=="IconsBigText");
					MyMenu[1].Checked = (IconValue=="IconsBigNoText");
					MyMenu[2].Checked = (IconValue=="IconsSmallNoText");
					Controls.HostControl.ShowPopup(MyMenu, this, new HCPoint(e.X, e.Y));
				}
			}
		}
		
		public int ActualWidth
		{
			get
			{
				// Span from the first entry's left edge to the right edge of the last visible one,
				// even if the first is hidden; e.g. Left 1 and last visible Right 301 give 300.
				if(MyButtons.Count==0) {return 0;}
				for(int i=MyButtons.Count-1;i>=0;i--)
				{
					if(MyButtons[i].Visible) {return MyButtons[i].Right-MyButtons[0].Left;}
				}
				return 0;
			}
		}
		
		public bool RunShortcut(ShortcutKey NewKey)
		{
			// Returns true only when a regular shortcut is handled; a check toggle and Alt+digit
			// still return false.
			if(Shortcuts.ContainsKey(NewKey))
			{
				HCMenuItem NewItem = Items[Shortcuts[NewKey]];
				// Both the item and the menu holding it must be enabled.
				if(NewItem.Enabled && (NewItem.Parent==null || (NewItem.Parent!=null && NewItem.Parent.Enabled)))
				{
					if(RunStandardId(NewItem.Id))
					{
						return true;
					}

					if(OnSelect!=null)
					{
						var form = FindForm();
						if (form != null)
							form.HidePopups();
						OnSelect(NewItem, NewItem.Id);
					}
					// Counts as handled even with no OnSelect listener.
					return true;
				}
				return false;
			}
			else if(CheckShortcuts.ContainsKey(NewKey))
			{
				HCMenuItem NewItem = Items[CheckShortcuts[NewKey]];
				OnCheckMenuPress(NewItem, NewItem.Id);
			}
			else if(!NewKey.IsEmpty && NewKey.Key.Length==2 && NewKey.Key[0]==Keys.Alt)
			{
				Keys[] NK1 = new Keys[]{Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9};
				Keys[] NK2 = new Keys[]{Keys.NumPad1, Keys.NumPad2, Keys.NumPad3, Keys.NumPad4, Keys.NumPad5, Keys.NumPad6, Keys.NumPad7, Keys.NumPad8, Keys.NumPad9};
				for(int i=0;i<NK2.Length && i<MyButtons.Count;i++)
				{
					if(MyButtons[i] is HCMenuButton)
					{
						if(NewKey.Key[1]==NK2[i] || NewKey.Key[1]==NK1[i])
						{
							((HCMenuButton)MyButtons[i]).ShowMenu();
							break;
						}
					}
				}
			}
			return false;
		}

		private void HippoSettings_OnLanguageChanged()
		{
			for(int i=0;i<MyButtons.Count;i++)
			{
				if(MyButtons[i] is HCMenuButton)
				{
					LangText Text = ((HCMenuButton)MyButtons[i]).Text;
					Text.Refresh();
					// Width grows with text length, capped at 140; e.g. TextHeight 20 and "File"
					// give 10+4*20*0.6 = 58 wide and 32 high.
					MyButtons[i].Size = new HCSize((int)Math.Min(140, 10+Text.Text.Length*Art.TextHeight*0.6), (int)(Art.TextHeight*1.6));
				}
			}
			OnResize();
		}
		
		private void Art_OnInterfaceSizeChanged()
		{ 
			for(int i=0;i<MyButtons.Count;i++)
			{
				if(MyButtons[i] is HCMenuButton)
				{
					LangText Text = ((HCMenuButton)MyButtons[i]).Text;
					// Same sizing as a language change but without refreshing the text.
					MyButtons[i].Size = new HCSize((int)Math.Min(140, 10+Text.Text.Length*Art.TextHeight*0.6), (int)(Art.TextHeight*1.6));
				}
			}
			OnResize();
		}
		
		public void AddButton(HCMenuButton NewButton)
		{
			NewButton.Size = new HCSize((int)Math.Min(140, 10+NewButton.Text.Text.Length*Art.TextHeight*0.6), (int)(Art.TextHeight*1.6));
			MyButtons.Add(NewButton);
			MyHButtons.Add(NewButton.Id, NewButton);
			this.Controls.Add(NewButton);
			// Count after adding is this button's 1-based position, so the hint matches its
			// Alt+digit key.
			NewButton.Help = new LangText("Alt+"+MyButtons.Count);
		}

		public void Add(string NewText, string NewId, HCImage NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool Pro)
		{
			HCMenuItem ButtonMenuItem = new HCMenuItem(NewText, NewId, NewImage, OnMenuPress);
			ButtonMenuItem.Pro = Pro;
			// A group starting with "." nests the item under the item whose id follows the dot, so
			// that item must be added first.
			if(MenuGroup.StartsWith("."))
			{
				Items[MenuGroup.Substring(1)].AddItem(ButtonMenuItem);
			}
			else
			{
				HCMenuButton NewButton = null;
				if(!MyHButtons.ContainsKey(MenuGroup))
				{
					// A missing group gets a new button that uses the group name as both text and
					// id.
					NewButton = AddButton(MenuGroup, MenuGroup, null);
				}
				else
				{
					NewButton = MyHButtons[MenuGroup];
				}
				NewButton.Menu.AddItem(ButtonMenuItem);
			}
			if(!NewShortcut.IsEmpty)
			{
				ButtonMenuItem.ShowShortcut = true;
				// The Mac shortcut is used only when NewShortcut is also non-empty; an empty Mac
				// shortcut is shown but not registered.
				if(Tools.IsRunningOnMac)
				{
					ButtonMenuItem.Shortcut = NewMacShortcut;
					if(!NewMacShortcut.IsEmpty)
					{
						Shortcuts.Add(NewMacShortcut, NewId);
					}
				}
				else
				{
					ButtonMenuItem.Shortcut = NewShortcut;
					// A key already in Shortcuts throws.
					Shortcuts.Add(NewShortcut, NewId);
				}
			}
			// Added last, so a failure above leaves the id unregistered.
			Items.Add(NewId, ButtonMenuItem);
		}

		/// <summary>
		/// Unlike Add, takes no "." nesting, and the Mac and other shortcuts are checked
		/// independently.
		/// </summary>
		public void AddCheck(string NewText, string NewId, HCImage NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool DefaultValue, bool IsPro)
		{
			HCMenuButton NewButton = null;
			if(!MyHButtons.ContainsKey(MenuGroup))
			{
				NewButton = AddButton(MenuGroup, MenuGroup, null);
			}
			else
			{
				NewButton = MyHButtons[MenuGroup];
			}
			HCMenuItem ButtonMenuItem = new HCMenuItem(NewText, NewId, NewImage, OnCheckMenuPress);
			ButtonMenuItem.Pro = IsPro;
			// The saved value for this id wins over DefaultValue.
			bool Check = SoftwareSettings.GetBoolean(NewId, DefaultValue);
			if(Check)
			{
				ButtonMenuItem.Checked = true;
			}
			NewButton.Menu.AddItem(ButtonMenuItem);
			if(Tools.IsRunningOnMac)
			{
				if(!NewMacShortcut.IsEmpty)
				{
					ButtonMenuItem.ShowShortcut = true;
					ButtonMenuItem.Shortcut = NewMacShortcut;
					CheckShortcuts.Add(NewMacShortcut, NewId);
				}
			}
			else
			{
				if(!NewShortcut.IsEmpty)
				{
					ButtonMenuItem.ShowShortcut = true;
					ButtonMenuItem.Shortcut = NewShortcut;
					CheckShortcuts.Add(NewShortcut, NewId);
				}
			}
			Items.Add(NewId, ButtonMenuItem);
		}

		private void OnCheckMenuPress(object Sender, string NewId)
		{
			// Sender must be an HCMenuItem; RunShortcut passes the item itself.
			HCMenuItem Item = (HCMenuItem)Sender;
			Item.Checked = !Item.Checked;
			SoftwareSettings.SetBoolean(NewId, Item.Checked);
			SoftwareSettings.Save();
			// Announces the change through GlobalChange under the item's id.
			GlobalChange.ChangeValue(null, NewId);
		}
		
		public bool ContainsId(string NewId)
		{
			return Items.ContainsKey(NewId);
		}
		
		public bool ContainsButton(string NewId)
		{
			return MyHButtons.ContainsKey(NewId);
		}
		
		public HCMenuButton GetButton(string NewId)
		{
			// Throws on an unknown id, like the indexer below.
			return MyHButtons[NewId];
		}

		public HCMenuItem this[string NewId]
		{
			get {return Items[NewId];}
		}
		
		/// <summary>
		/// Static and built on first use, so all bars share it; every value is 0, so every listed
		/// id passes the check below.
		/// </summary>
		static Dictionary<string, int> StandardIds = null;
		
		bool RunStandardId(string NewId)
		{
			bool Done = false;
			if(NewId!=null)
			{
				if(StandardIds==null)
				{
					StandardIds = new Dictionary<string, int>();
					StandardIds.Add("Delete", 0);
					StandardIds.Add("MoveLeft", 0);
					StandardIds.Add("MoveRight", 0);
					StandardIds.Add("MoveUp", 0);
					StandardIds.Add("MoveDown", 0);
					StandardIds.Add("MoveFastLeft", 0);
					StandardIds.Add("MoveFastRight", 0);
					StandardIds.Add("MoveFastUp", 0);
					StandardIds.Add("MoveFastDown", 0);
					StandardIds.Add("PageUp", 0);
					StandardIds.Add("PageDown", 0);
					StandardIds.Add("IncreaseWidth", 0);
					StandardIds.Add("DecreaseWidth", 0);
					StandardIds.Add("IncreaseHeight", 0);
					StandardIds.Add("DecreaseHeight", 0);
					StandardIds.Add("RotateClockwise", 0);
					StandardIds.Add("RotateAnticlockwise", 0);
					StandardIds.Add("Rename", 0);
					StandardIds.Add("Duplicate", 0);
					StandardIds.Add("SelectAll", 0);
					StandardIds.Add("SelectNone", 0);
					StandardIds.Add("Undo", 0);
					StandardIds.Add("Redo", 0);
				}
				int value;
				if(StandardIds.TryGetValue(NewId, out value))
				{
					if(value==0)
					{
						// An open popup on the form takes the place of the focused control as the
						// start of the walk.
						HCControl C = Tools.ActiveControl;
						HCForm form = FindForm();
						if (form != null && form.HasPopups)
							C = Tools.ActivePopupControl;
						// Walks up the parent chain, offering the id to each IKeyControl until one
						// handles it.
						while(C!=null)
						{
							if(C is IKeyControl)
							{
								Done = ((IKeyControl)C).RunShortcut(NewId);
								if(Done)
								{
									return true;
								}
							}
							// Stops where a popup's chain reaches a parent outside the popup, so
							// the window behind the popup gets nothing.
							if(C.InPopup && C.Parent!=null && !C.Parent.InPopup)
							{
								return false;
							}
							C = C.Parent;
						}
						// Last chance goes to the host control.
						if(Controls.HostControl is IKeyControl)
						{
							Done = ((IKeyControl)Controls.HostControl).RunShortcut(NewId);
							if(Done)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		
		void OnMenuPress(object Sender, string NewId)
		{
			bool Done = RunStandardId(NewId);
			if(!Done && OnSelect!=null) {OnSelect(Sender, NewId);}
		}
		
		public HCMenuButton AddButton(string NewText, string NewId, string NewHelp)
		{
			HCMenuButton NewButton = new HCMenuButton();
			NewButton.Text = new LangText(NewText);
			NewButton.Id = NewId;
			AddButton(NewButton);
			// Replaces the Alt+N hint set by the other overload with NewHelp.
			NewButton.Help = new LangText(NewHelp);
			return NewButton;
		}
		
		public override void Refresh ()
		{
			// Only re-lays out the entries.
			OnResize();
		}

		public event VObjectString OnSelect;
		protected override void OnResize()
		{
			// NY is the x of the next entry, MaxH the top of the current row, and NX the 1-pixel
			// margin.
			int NX = 1;
			int NY = NX;
			int MaxH = NX;
			// When maximized, outside Mac, the first row starts after the border and the icon.
			if(MyParent.IsMaximized && !Tools.IsRunningOnMac)
			{
				NY+=SystemInformation.FormBorder;
				if(MyParent.Icon!=null && MyParent.ShowIcon)
				{
					NY += SystemInformation.TitleHeight+Art.Gap;
				}
				if(Tools.IsRunningOnMac)
				{
					NY+=64;
					if(MyParent.IsMinimizable)
					{
						NY+=32;
					}
					NY+=Art.Gap;
				}
			}
			int CurrentHei = 0;
			for(int i=0;i<MyButtons.Count;i++)
			{
				if(MyButtons[i].Visible)
				{
					// Wraps when the entry would cross the right margin; e.g. width 200 and three
					// entries 80 wide and 32 high put the third at x 1, y 34, and Height becomes
					// 67.
					if(NY+MyButtons[i].Width+NX>Width)
					{
						NY = NX;
						MaxH+=CurrentHei+NX;
						CurrentHei = 0;
					}
					MyButtons[i].Location = new HCPoint(NY, MaxH);
					NY+=MyButtons[i].Width;
					// A search box sets the row height only when it is the first entry in that
					// row.
					if(!(MyButtons[i] is Search) || CurrentHei==0)
					{
						if(CurrentHei<MyButtons[i].Height)
						{
							CurrentHei = MyButtons[i].Height;
						}
					}
				}
			}
			Height = MaxH+CurrentHei+NX;
		}
	}
}
