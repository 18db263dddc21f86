/*
 * Builds and runs a form's menu bar, toolbar and toolbar drop-down popups as one command system
 * keyed by string ids. The Add overloads all funnel into one ten-argument Add, which can place an
 * id on the toolbar, in a drop popup and in a menu group; Drops and DropItems let later Show and
 * SetCheck calls find the same id in each place. Toolbar clicks, popup presses and menu selections
 * all end in DoSelect, which handles a few built-in ids itself and raises OnSelect for the rest.
 * AllowedBounds lays out the menu bar first and then the toolbar relative to it, and size changes
 * of either bar are reported through OnHeightChanged.
 */
using System;
using System.Collections.Generic;
using PeldeLia.Utilities;
using Keys = System.Windows.Forms.Keys;

namespace PeldeLia.Menus{
	public class MenuManager{
		/// <summary>
		/// Popup menus for toolbar drop buttons, keyed by the drop button's id; AddDrop must create
		/// an entry before Add can put items into it or a click can open it.
		/// </summary>
		private Dictionary<string, PopupMenu> Drops = new Dictionary<string, PopupMenu>();
		/// <summary>
		/// Popup items by command id, so Show and SetCheck can reach an item inside a drop popup as
		/// well as its menu bar and toolbar twins.
		/// </summary>
		private Dictionary<string, HCMenuItem> DropItems = new Dictionary<string, HCMenuItem>();
		private HCToolbar MyToolBar = new HCToolbar();
		private MenuBar MyMenuBar;
		private HCForm MyForm;
		/// <summary>
		/// Last box passed to AllowedBounds; Bottom and the interface-size handler read it, so it
		/// must hold a real layout before those are used.
		/// </summary>
		private HCRectangle MyAllowedBounds = new HCRectangle();
		/// <summary>
		/// Both bars are added to the form and wired here; both SizeChanged events go to the same
		/// handler so any bar height change is reported once through OnHeightChanged.
		/// </summary>
		public MenuManager(HCForm NewForm){
			MyForm = NewForm;
			NewForm.Controls.Add(MyToolBar);
			MyToolBar.ButtonClick += MyToolbar_ButtonClick;
			MyToolBar.SizeChanged += MyToolbar_SizeChanged;
			MyMenuBar = new MenuBar(NewForm);
			NewForm.Controls.Add(MyMenuBar);
			MyMenuBar.SizeChanged += MyToolbar_SizeChanged;
			MyMenuBar.OnSelect += MyMenuBar_OnSelect;
			MyMenuBar.OnSearch += MyToolbar_OnSearch;
			MyMenuBar.OnShowSearch += MyToolbar_OnShowSearch;
			Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
		}
		
		public event IntObjectString OnSearch;
		public event VObjectInt OnShowSearch;
		public event VObjectString OnSelect;
		public event VObjectString OnSelectRecent;
		public event VEmpty OnHeightChanged;

		/// <summary>
		/// Keeps the LanguageEditor command hidden while the language is US English and shown
		/// otherwise; unlike AddHelp it makes no exception for a debug PC.
		/// </summary>
		private void HippoSettings_OnLanguageChanged(){
			if(DrarevexSettings.Language == LanguageNames.USEnglish){
				Show("LanguageEditor", false);
			} else {
				Show("LanguageEditor", true);
			}
		}
		
		public void RefreshToolbar(){
			MyToolBar.Refresh();
		}
		
		/// <summary>
		/// Reapplies the stored bounds with Force set, so the layout is redone even though the box
		/// itself has not changed.
		/// </summary>
		private void Art_OnInterfaceSizeChanged(){
			MyMenuBar.Width = MyAllowedBounds.Width;
			AllowedBounds(MyAllowedBounds, true);
		}
		
		public void Search(string Query){
			MyMenuBar.Search(Query);
		}
		
		/// <summary>
		/// Skips the work when the same box is passed again unless Force is set, and ignores boxes
		/// with zero or negative width or height, keeping the previous bounds.
		/// </summary>
		public void AllowedBounds(HCRectangle Box, bool Force){
			if(MyAllowedBounds != Box || Force){
				if(Box.Width > 0 && Box.Height > 0){
				MyAllowedBounds = Box;
					// On a maximized form (not on Mac) the menu bar is raised by the title height
					// plus 2; MenuHeight and Bottom subtract the same amount. Example: TitleHeight
					// 23 and Top 0 put the bar at -25.
					if(MyForm.IsMaximized && Tools.IsRunningOnMac == false){
						MyMenuBar.Location = new HCPoint(MyAllowedBounds.Left, MyAllowedBounds.Top - SystemInformation.TitleHeight - 2);
					} else {
						MyMenuBar.Location = MyAllowedBounds.Location;
					}
					MyMenuBar.Width = Box.Width;
					// The toolbar is always placed after the menu bar, since Left, Right and the
					// default case read MyMenuBar.Bottom.
					switch(Art.ToolbarPosition){
						case "Left":
							MyToolBar.Location = new HCPoint(MyAllowedBounds.Left, MyMenuBar.Bottom);
							// A zero width is passed here; the toolbar's own Width is read
							// afterwards, as the Right case shows.
							MyToolBar.Size = new HCSize(0, Box.Height);
							break;
						case "Right":
							// Size is set before Location because the X position is computed from
							// the toolbar's resulting Width.
							MyToolBar.Size = new HCSize(0, Box.Height);
							MyToolBar.Location = new HCPoint(MyAllowedBounds.Right - MyToolBar.Width, MyMenuBar.Bottom);
							break;
						case "Bottom":
							// Size comes first again, so the Bottom position can use the toolbar's
							// resulting Height.
							MyToolBar.Size = new HCSize(Box.Width, 0);
							MyToolBar.Location = new HCPoint(MyAllowedBounds.Left, MyAllowedBounds.Bottom - MyToolBar.Height);
							break;
						// Any other ToolbarPosition value, including unset, puts the toolbar under
						// the menu bar across the full box width.
						default:
							MyToolBar.Size = new HCSize(Box.Width, 0);
							MyToolBar.Location = new HCPoint(MyAllowedBounds.Left, MyMenuBar.Bottom);
							MyToolBar.Width = Box.Width;
							break;
					}
				}
			}
		}

		public bool RunShortcut(ShortcutKey keyData){
			return MyMenuBar.RunShortcut(keyData);
		}

		private void MyMenuBar_OnSelect(object Value1, string Value2){
			DoSelect(Value1, Value2);
		}
		
		private void MyToolbar_SizeChanged(object sender){
			if(OnHeightChanged != null){
				OnHeightChanged();
			}
		}
		
		/// <summary>
		/// Drop buttons open their popup anchored at half the button width and three quarters of
		/// its height, e.g. (16, 24) for a 32×32 button; other buttons go straight to DoSelect
		/// without the favourite bookkeeping that OnMenuPress does.
		/// </summary>
		private void MyToolbar_ButtonClick(HCToolbarButton Button){
			if(Button.Drop){
				Button.Controls.HostControl.ShowPopup(Drops[Button.Id], Button, new HCPoint((int)(Button.Width / 2), (int)(Button.Height * 0.75)));
			} else {
				DoSelect(Button, Button.Id);
			}
		}
		public void FocusSearch(){
			MyMenuBar.FocusSearch();
		}
		public void AddSearch(bool TextSearch){
			MyMenuBar.AddSearch(TextSearch);
		}
		public void AddControl(string Name, HCControl NewC){
			MyMenuBar.AddControl(Name, NewC);
		}
		public void ShowControl(string Name, bool Value){
			MyMenuBar.ShowControl(Name, Value);
		}
		public void NextSearch(){
			MyMenuBar.NextSearch();
		}
		/// <summary>
		/// Re-raises the menu bar's search events with this manager as sender instead of the menu
		/// bar.
		/// </summary>
		private void MyToolbar_OnShowSearch(object Value1, int Value2){
			if(OnShowSearch != null){
				OnShowSearch(this, Value2);
			}
		}
		/// <summary>
		/// Returns 0 when nobody handles OnSearch.
		/// </summary>
		private int MyToolbar_OnSearch(object Value1, string Value2){
			if(OnSearch != null){
				return OnSearch(this, Value2);
			} else {
				return 0;
			}
		}
		public void SetFavs(string NewId, string Favs){
			MyToolBar.SetFavs(NewId, Favs);
		}
		/// <summary>
		/// Creates the popup only for a new id, so calling AddDrop twice with one id keeps the
		/// first popup and its items.
		/// </summary>
		public HCToolbarButton AddDrop(string NewId, string NewHelp){
			HCToolbarButton ReturnValue = MyToolBar.AddDropButton(NewId, NewHelp);
			PopupMenu NewMenu = null;
			if(Drops.ContainsKey(NewId) == false){
				NewMenu = new PopupMenu();
				Drops.Add(NewId, NewMenu);
			}
			return ReturnValue;
		}
		/// <summary>
		/// The shorter Add overloads fill in defaults: no drop, Pro false, AddToToolbar true unless
		/// given, and a single shortcut is used for both the Windows and the Mac shortcut; this
		/// first one uses empty shortcuts.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, HCImage NewImage, string MenuGroup){
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, new ShortcutKey(), new ShortcutKey(), true, false);
		}
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, HCImage NewImage, string MenuGroup, ShortcutKey NewShortcut){
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewShortcut, true, false);
		}
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, HCImage NewImage, string MenuGroup, ShortcutKey NewShortcut, bool AddToToolbar){
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewShortcut, AddToToolbar, false);
		}
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, HCImage NewImage, string MenuGroup, ShortcutKey NewShortcut, bool AddToToolbar, bool Pro){
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewShortcut, AddToToolbar, Pro);
		}
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, HCImage NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool AddToToolbar){
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewMacShortcut, AddToToolbar, false);
		}
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, HCImage NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool AddToToolbar, bool Pro){
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewMacShortcut, AddToToolbar, Pro);
		}
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, HCImage NewImage, string MenuGroup, string MenuDrop, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool AddToToolbar){
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, MenuDrop, NewShortcut, NewMacShortcut, AddToToolbar, false);
		}
		/// <summary>
		/// Returns null when AddToToolbar is false. A non-null MenuDrop hides the toolbar button
		/// and records the drop id in Optional; the popup item is only created if AddDrop already
		/// made that drop, and adding the same id to drops twice makes DropItems.Add throw. A null
		/// MenuGroup keeps the command off the menu bar.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, HCImage NewImage, string MenuGroup, string MenuDrop, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool AddToToolbar, bool Pro){
			HCToolbarButton ReturnValue = null;
			if(AddToToolbar){
				ReturnValue = MyToolBar.AddButton(NewText, NewId, NewHelp, NewImage);
				ReturnValue.Pro = Pro;
				if(MenuDrop != null){
					ReturnValue.Optional = MenuDrop;
					ReturnValue.Visible = false;
				}
			}
			if(MenuDrop != null && Drops.ContainsKey(MenuDrop)){
				HCMenuItem MenuItem = new HCMenuItem(NewText, NewId, NewImage, OnMenuPress);
				PopupMenu NewPush = Drops[MenuDrop];
				MenuItem.Pro = Pro;
				NewPush.AddItem(MenuItem);
				DropItems.Add(NewId, MenuItem);
				// After each new popup item the drop button is moved to the end of the toolbar.
				MyToolBar.MoveToEnd(MenuDrop);
			}
			if(MenuGroup != null){
				MyMenuBar.Add(NewText, NewId, NewImage, MenuGroup, NewShortcut, NewMacShortcut, Pro);
			}
			return ReturnValue;
		}
		
		public void AddCheckMenu(string NewText, string NewId, HCImage NewImage, string MenuGroup, ShortcutKey NewShortcut, bool DefaultValue, bool IsPro){
			MyMenuBar.AddCheck(NewText, NewId, NewImage, MenuGroup, NewShortcut, new ShortcutKey(), DefaultValue, IsPro);
		}
		public void AddCheckMenu(string NewText, string NewId, HCImage NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool DefaultValue, bool IsPro){
			MyMenuBar.AddCheck(NewText, NewId, NewImage, MenuGroup, NewShortcut, NewMacShortcut, DefaultValue, IsPro);
		}
		/// <summary>
		/// Creates the "Recent" menu item that UpdateRecent fills, so it must be called before
		/// UpdateRecent.
		/// </summary>
		public void AddRecentList(string MenuGroup){
			MyMenuBar.Add("~Recent", "Recent", null, MenuGroup, new ShortcutKey(), new ShortcutKey(), false);
			UpdateRecent();
		}
		/// <summary>
		/// Rebuilds the Recent submenu from settings keys Recent1 to RecentMax, e.g.
		/// Recent1..Recent5 for a maximum of 5. Empty keys and files no longer on disk are skipped;
		/// each item shows the file name and carries the full path as its Id, which
		/// OnRecentMenuPress passes on.
		/// </summary>
		public void UpdateRecent(){
			HCMenuItem RecentMenu = null;
			RecentMenu = MyMenuBar["Recent"];
			RecentMenu.Clear();
			string DLString = null;
			for(int I=0; I<SoftwareSettings.RecentMax; I++){
				DLString = SoftwareSettings.GetString("Recent" + (I+1));
				if(DLString != null && System.IO.File.Exists(DLString)){
					HCMenuItem NewItem = new HCMenuItem(System.IO.Path.GetFileName(DLString), null, ImageManager.Get("New"), OnRecentMenuPress);
					NewItem.Id = DLString;
					RecentMenu.AddItem(NewItem);
				}
			}
		}
		/// <summary>
		/// The menu bar entry is changed unconditionally, while the toolbar button only if one
		/// exists for the id.
		/// </summary>
		public void Enable(string NewId, bool Value){
			MyMenuBar[NewId].Enabled = Value;
			if(MyToolBar[NewId] != null){
				MyToolBar[NewId].Enabled = Value;
			}
		}
		public void ShowSearch(bool TextSearch, bool Visible){
			MyMenuBar.ShowSearch(TextSearch, Visible);
		}
		/// <summary>
		/// Applies visibility to every place the id lives: menu item, toolbar button, drop popup
		/// item and menu bar button. Redraws only happen when a value actually changes. The drop
		/// item is only updated when a toolbar button with that id also exists.
		/// </summary>
		public void Show(string NewId, bool Value){
			if(MyMenuBar.ContainsId(NewId)){
				HCMenuItem MyMenuItem = MyMenuBar[NewId];
				if(MyMenuItem.Visible != Value){
					MyMenuItem.Visible = Value;
					MyMenuBar.Invalidate();
				}
			}
			if(MyToolBar[NewId] != null){
				HCToolbarButton MyButton = MyToolBar[NewId];
				if(MyButton.Show != Value){
					MyButton.Show = Value;
				}
				if(DropItems.ContainsKey(NewId)){
					DropItems[NewId].Visible = Value;
				}
			}
			if(MyMenuBar.ContainsButton(NewId)){
				if(MyMenuBar.GetButton(NewId).Visible != Value){
					MyMenuBar.GetButton(NewId).Visible = Value;
					MyMenuBar.Refresh();
					MyMenuBar.Invalidate();
				}
			}
		}
		public void Highlight(string NewId, bool Value){
			if(MyToolBar[NewId] != null){
				MyToolBar[NewId].Highlight = Value;
			}
		}
		/// <summary>
		/// Does nothing, not even saving or notifying, when the menu item already has the value.
		/// Otherwise the toolbar and drop item follow, the setting is written and saved only if the
		/// stored value differs, and GlobalChange is told the id changed.
		/// </summary>
		public void SetCheck(string NewId, bool Value, bool Save){
			if(MyMenuBar[NewId].Checked != Value){
				MyMenuBar[NewId].Checked = Value;
				MyToolBar.SetCheck(NewId, Value);
				if(DropItems.ContainsKey(NewId)){
					DropItems[NewId].Checked = Value;
				}
				if(Save){
					if(SoftwareSettings.GetBoolean(NewId) != Value){
						SoftwareSettings.SetBoolean(NewId, Value);
						SoftwareSettings.Save();
					}
				}
				GlobalChange.ChangeValue(null, NewId);
			}
		}
		/// <summary>
		/// Presses from drop popup items register the id as a toolbar favourite before the normal
		/// selection path.
		/// </summary>
		private void OnMenuPress(object Sender, string NewId){
			MyToolBar.AddFav(NewId);
			DoSelect(Sender, NewId);
		}
		/// <summary>
		/// Recent items bypass DoSelect; the sender and the file path id go only to OnSelectRecent.
		/// </summary>
		private void OnRecentMenuPress(object Sender, string NewId){
			if(OnSelectRecent != null){
				OnSelectRecent(Sender, NewId);
			}
		}

		public int MenuWidth{
			get{
				return MyMenuBar.ActualWidth;
			}
		}
		/// <summary>
		/// Removes the same title-height-plus-2 offset AllowedBounds applies on a maximized form,
		/// giving the bar's visible height.
		/// </summary>
		public int MenuHeight{
			get{
				if(MyForm.IsMaximized){
					return MyMenuBar.Height - SystemInformation.TitleHeight - 2;
				} else {
					return MyMenuBar.Height;
				}
			}
		}
		public int ToolbarHeight{
			get{
				return MyToolBar.Height;
			}
		}
		public int ToolbarWidth{
			get{
				return MyToolBar.Width;
			}
		}
		/// <summary>
		/// Sums the bounds top with both bar heights, less the maximized offset; this assumes the
		/// toolbar is stacked with the menu bar.
		/// </summary>
		public int Bottom{
			get{
				if(MyForm.IsMaximized){
					return MyAllowedBounds.Top + MyToolBar.Height + MyMenuBar.Height - SystemInformation.TitleHeight - 2;
				} else {
					return MyAllowedBounds.Top + MyToolBar.Height + MyMenuBar.Height;
				}
			}
		}
		
		/// <summary>
		/// Built-in ids are handled here and return early, so OnSelect is never raised for them;
		/// any other id is forwarded to OnSelect with the original sender.
		/// </summary>
		private void DoSelect(object Value1, string Value2){
			switch(Value2){
				case "Quit":
					// Quit
					MyForm.Close();
					return;
				case "Facebook":
					// Facebook
					Tools.OpenWebBrowser(new Uri("http://www.facebook.com/ExampleVendor"));
					return;
				case "Google+":
					// GooglePlus
					Tools.OpenWebBrowser(new Uri("https://plus.google.com/+ExampleVendor"));
					return;
				case "Twitter":
					// Twitter
					Tools.OpenWebBrowser(new Uri("https://twitter.com/#!/ExampleVendor"));
					return;
				case "Forum":
					// Forum
					Tools.OpenWebBrowser(new Uri("http://forum.vendor.example/"));
					return;
				case "Hippo":
					// Website
					Tools.OpenWebBrowser(new Uri("http://www.vendor.example"));
					return;
				// The beta branch appends the major version to the price parameter, e.g. software
				// name X and version 3 give P=XPrice3; otherwise P=XPrice.
				case "BuyFull":
					// BuyFull
					if(Tools.IsBeta){
						Tools.OpenWebBrowser(new Uri("http://www.vendor.example?S=" + SoftwareSettings.SoftwareName + "&P=" + SoftwareSettings.SoftwareName + "Price" + Tools.Version.Major + "&Language=" + DrarevexSettings.Language));
					} else {
						Tools.OpenWebBrowser(new Uri("http://www.vendor.example?S=" + SoftwareSettings.SoftwareName + "&P=" + SoftwareSettings.SoftwareName + "Price" + "&Language=" + DrarevexSettings.Language));
					}
					return;
				case "Mail":
					// Mail
					Tools.OpenWebBrowser(new Uri("mailto:info@vendor.example"));
					return;
			}
			if(OnSelect != null){
				OnSelect(Value1, Value2);
			}
		}
		/// <summary>
		/// Registers the standard help group; the Help entry goes on the toolbar, the Demos entry
		/// only when Tools.FindNextDate() returns false, and the rest only into the menu.
		/// </summary>
		public void AddHelp(bool IncludeDemos){
			Add("~Help", "Help", "~HelpHelp", ImageManager.Get("Help"), "~TopHelp", new ShortcutKey(Keys.F1), new ShortcutKey(Keys.Control, Keys.OemBackslash), true);
			if(IncludeDemos){
				Add("~Demos", "Demos", "~DemosHelp", ImageManager.Get("Download"), "~TopHelp", new ShortcutKey(Keys.Control, Keys.Shift, Keys.M), Tools.FindNextDate() == false, false);
			}
			Add("~Update", "Update", "", ImageManager.Get("Update"), "~TopHelp", new ShortcutKey(Keys.Control, Keys.U), false);
			Add("~LanguageEditor", "LanguageEditor", "~LanguageEditorHelp", ImageManager.Get("Earth"), "~TopHelp", new ShortcutKey(Keys.F4), new ShortcutKey(Keys.Control, Keys.Shift, Keys.L), false);
			Add("www.vendor.example", "Hippo", "", ImageManager.Get("Hippo"), "~TopHelp", new ShortcutKey(), false);
			Add("Info@vendor.example", "Mail", "", ImageManager.Get("Mail"), "~TopHelp", new ShortcutKey(), false);
			Add("Twitter", "Twitter", "", ImageManager.Get("Twitter"), "~TopHelp", new ShortcutKey(), false);
			Add("Facebook", "Facebook", "", ImageManager.Get("Facebook"), "~TopHelp", new ShortcutKey(), false);
			Add("Google+", "Google+", "", ImageManager.Get("Google+"), "~TopHelp", new ShortcutKey(), false);
			Add("~Forum", "Forum", "", ImageManager.Get("Feedback"), "~TopHelp", new ShortcutKey(), false);
			Add("~About", "About", "", ImageManager.Get("Info"), "~TopHelp", new ShortcutKey(), false);
			// Hides LanguageEditor for US English unless this is a debug PC; later language
			// changes toggle it through HippoSettings_OnLanguageChanged.
			if(DrarevexSettings.Language == LanguageNames.USEnglish && Tools.IsDebugPC == false){
				Show("LanguageEditor", false);
			}
		}
		/// <summary>
		/// Registers a preset command into MenuGroup. Preset commands with sub-entries first add a
		/// parent id, then add each child into the group named "." plus that parent id, such as
		/// ".Move".
		/// </summary>
		public void Add(CommonMenus NewMenu, string MenuGroup){
			switch(NewMenu){
				case CommonMenus.Preferences:
					Add("~Preferences", "Preferences", null, ImageManager.Get("Edit"), MenuGroup, new ShortcutKey(Keys.F3), new ShortcutKey(Keys.Control, Keys.Oemcomma), false);
					break;
				case CommonMenus.BuyFull:
					// BuyFull is the only preset placed on the toolbar explicitly; New, Open and
					// Save also land there through the overload whose default is AddToToolbar
					// true.
					Add("~BuyFull", "BuyFull", "~BuyFullHelp", ImageManager.Get("BuyFull"), MenuGroup, new ShortcutKey(), new ShortcutKey(), true, false);
					break;
				case CommonMenus.Quit:
					Add("~Quit", "Quit", null, ImageManager.Get("Close"), MenuGroup, new ShortcutKey(Keys.Control, Keys.Q), false);
					break;
				case CommonMenus.New:
					Add("~New", "New", "~NewHelp", ImageManager.Get("New"), MenuGroup, new ShortcutKey(Keys.Control, Keys.N));
					break;
				case CommonMenus.Open:
					Add("~Open", "Open", "~OpenHelp", ImageManager.Get("Open"), MenuGroup, new ShortcutKey(Keys.Control, Keys.O));
					break;
				case CommonMenus.Save:
					Add("~Save", "Save", "~SaveHelp", ImageManager.Get("Save"), MenuGroup, new ShortcutKey(Keys.Control, Keys.S));
					break;
				case CommonMenus.SaveAs:
					Add("~SaveAs", "SaveAs", null, ImageManager.Get("SaveAs"), MenuGroup, new ShortcutKey(Keys.Control, Keys.Shift, Keys.S), false);
					break;
				case CommonMenus.Undo:
					Add("~Undo", "Undo", null, ImageManager.Get("Undo"), MenuGroup, new ShortcutKey(Keys.Control, Keys.Z), false);
					break;
				case CommonMenus.Redo:
					// Redo uses a separate Mac shortcut, as do Preferences, Rename and Delete; the
					// other presets share one shortcut for both platforms.
					Add("~Redo", "Redo", null, ImageManager.Get("Redo"), MenuGroup, new ShortcutKey(Keys.Control, Keys.Y), new ShortcutKey(Keys.LWin, Keys.Shift, Keys.Z), false);
					break;
				case CommonMenus.Duplicate:
					Add("~Duplicate", "Duplicate", null, ImageManager.Get("Copy"), MenuGroup, new ShortcutKey(Keys.Control, Keys.D), false);
					break;
				case CommonMenus.SelectAll:
					Add("~SelectAll", "SelectAll", null, null, MenuGroup, new ShortcutKey(Keys.Control, Keys.A), false);
					break;
				case CommonMenus.SelectNone:
					Add("~SelectNone", "SelectNone", null, null, MenuGroup, new ShortcutKey(Keys.Control, Keys.B), false);
					break;
				case CommonMenus.Rename:
					Add("~Rename", "Rename", null, ImageManager.Get("InputText"), MenuGroup, new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R), false);
					break;
				case CommonMenus.Delete:
					Add("~Delete", "Delete", null, ImageManager.Get("Delete"), MenuGroup, new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back), false);
					break;
				case CommonMenus.Move:
					Add("~Move", "Move", null, null, MenuGroup, new ShortcutKey(), false);
					Add("~MoveLeft", "MoveLeft", null, null, ".Move", new ShortcutKey(Keys.Left), false);
					Add("~MoveRight", "MoveRight", null, null, ".Move", new ShortcutKey(Keys.Right), false);
					Add("~MoveUp", "MoveUp", null, null, ".Move", new ShortcutKey(Keys.Up), false);
					Add("~MoveDown", "MoveDown", null, null, ".Move", new ShortcutKey(Keys.Down), false);
					Add("~PageUp", "PageUp", null, null, ".Move", new ShortcutKey(Keys.PageUp), false);
					Add("~PageDown", "PageDown", null, null, ".Move", new ShortcutKey(Keys.PageDown), false);
					Add("~MoveFastLeft", "MoveFastLeft", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Left), false);
					Add("~MoveFastRight", "MoveFastRight", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Right), false);
					Add("~MoveFastUp", "MoveFastUp", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Up), false);
					Add("~MoveFastDown", "MoveFastDown", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Down), false);
					break;
				case CommonMenus.Resize:
					Add("~Resize", "Resize", null, null, MenuGroup, new ShortcutKey(), false);
					Add("~DecreaseWidth", "DecreaseWidth", null, null, ".Resize", new ShortcutKey(Keys.Control, Keys.Shift, Keys.Left), false);
					Add("~IncreaseWidth", "IncreaseWidth", null, null, ".Resize", new ShortcutKey(Keys.Control, Keys.Shift, Keys.Right), false);
					Add("~IncreaseHeight", "IncreaseHeight", null, null, ".Resize", new ShortcutKey(Keys.Control, Keys.Shift, Keys.Up), false);
					Add("~DecreaseHeight", "DecreaseHeight", null, null, ".Resize", new ShortcutKey(Keys.Control, Keys.Shift, Keys.Down), false);
					break;
				case CommonMenus.Rotate:
					Add("~Rotate", "Rotate", null, null, MenuGroup, new ShortcutKey(), false);
					Add("~RotateClockwise", "RotateClockwise", null, null, ".Rotate", new ShortcutKey(Keys.Shift, Keys.OemPeriod), false);
					Add("~RotateAnticlockwise", "RotateAnticlockwise", null, null, ".Rotate", new ShortcutKey(Keys.Shift, Keys.Oemcomma), false);
					break;
				case CommonMenus.Align:
					Add("~Align", "Align", null, null, MenuGroup, new ShortcutKey(), false);
					Add("~AlignTops", "AlignTops", null, ImageManager.Get("AlignTop"), ".Align", new ShortcutKey(), false);
					Add("~AlignBottoms", "AlignBottoms", null, ImageManager.Get("AlignBottom"), ".Align", new ShortcutKey(), false);
					Add("~AlignLefts", "AlignLefts", null, ImageManager.Get("AlignLeft"), ".Align", new ShortcutKey(), false);
					Add("~AlignRights", "AlignRights", null, ImageManager.Get("AlignRight"), ".Align", new ShortcutKey(), false);
					Add("~AlignVCenters", "AlignVCenters", null, ImageManager.Get("AlignVerticalCenter"), ".Align", new ShortcutKey(), false);
					Add("~AlignHCenters", "AlignHCenters", null, ImageManager.Get("AlignHorizontalCenter"), ".Align", new ShortcutKey(), false);
					Add("~AlignHeights", "AlignHeights", null, ImageManager.Get("AlignSameHeight"), ".Align", new ShortcutKey(), false);
					Add("~AlignWidths", "AlignWidths", null, ImageManager.Get("AlignSameWidth"), ".Align", new ShortcutKey(), false);
					Add("~AlignSizes", "AlignSize", null, ImageManager.Get("AlignSameSize"), ".Align", new ShortcutKey(), false);
					Add("~AlignSpaceH", "AlignSpaceH", null, ImageManager.Get("AlignSpaceHorizontally"), ".Align", new ShortcutKey(), false);
					Add("~AlignSpaceV", "AlignSpaceV", null, ImageManager.Get("AlignSpaceVertically"), ".Align", new ShortcutKey(), false);
					Add("~AlignSpaceCentersH", "AlignSpaceCentersH", null, ImageManager.Get("AlignSpaceCenterHorizontally"), ".Align", new ShortcutKey(), false);
					Add("~AlignSpaceCentersV", "AlignSpaceCentersV", null, ImageManager.Get("AlignSpaceCenterVertically"), ".Align", new ShortcutKey(), false);
					Add("~AlignCenterH", "AlignCenterH", null, ImageManager.Get("AlignCenterHorizontally"), ".Align", new ShortcutKey(), false);
					Add("~AlignCenterV", "AlignCenterV", null, ImageManager.Get("AlignCenterVertically"), ".Align", new ShortcutKey(), false);
					break;
				case CommonMenus.Transform:
					Add("~Transform", "Transform", null, ImageManager.Get("ResizeMovie"), MenuGroup, new ShortcutKey(Keys.Control, Keys.T), false);
					break;
			}
		}
	}
}
