using System.Drawing;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;

namespace PeldeLia.Menus{
	/// <summary>Describes an item used within a <see cref="HCMenuList"/> or <see cref="PopupMenu"/> control.</summary>
	public class HCMenuItem{

		/// <summary>The event raised when this menu item is clicked.</summary>
		public VObjectString OnClick;

		/// <summary>Creates a new instance of this class with the specified text, identification, image
		/// and click handler.</summary>
		public HCMenuItem(string NewText, string NewId, HCImage NewImage, VObjectString E)
		{
			Text = new PeldeLia.Languages.LangText(NewText);
			Id = NewId;
			MyImage = NewImage;
			OnClick += E;
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
		}

		public HCMenuItem(string NewText, string NewId, HCImage NewImage, VObjectString E,
			ShortcutKey NewShortcut)
		{
			Id = NewId;
			Text = new PeldeLia.Languages.LangText(NewText);
			MyImage = NewImage;
			Shortcut = NewShortcut;
			OnClick += E;
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
		}

		public HCMenuItem(string NewText, string NewId, HCImage NewImage, VObjectString E,
			ShortcutKey NewShortcut, ShortcutKey NewMacShortcut)
		{
			Id = NewId;
			Text = new PeldeLia.Languages.LangText(NewText);
			MyImage = NewImage;
			// Picks the Mac shortcut on the Mac and the other shortcut everywhere else.
			if(Tools.IsRunningOnMac){Shortcut = NewMacShortcut;}else{Shortcut = NewShortcut;}
			OnClick += E;
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
		}

		void HippoSettings_OnLanguageChanged()
		{
			MyText.Refresh();
		}

		/// <summary> Gets or sets a value indicating whether this control is a professional utility.</summary>
		public bool Pro{get{return MyPro;}set{MyPro = value;}}

		/// <summary> Gets or sets a value indicating whether to show the shortcut on this item.</summary>
		public bool ShowShortcut{get{return MyShowShortcut;}set{MyShowShortcut = value;}}

		/// <summary>The parent of this item if this item is not within the top level menu.</summary>
		public HCMenuItem Parent{get{return MyParent;}set{MyParent = value;}}

		public void Clear(){
			MySubMenu = null;
		}

		public void AddItem(HCMenuItem NewItem)
		{
			if(MySubMenu == null){
				MySubMenu = new PopupMenu();
			}
			NewItem.Parent = this;
			MySubMenu.AddItem(NewItem);
		}

		public bool MyShowShortcut = true;
		public string URL;

		/// <summary>Gets or sets the identification of this menu item.</summary>
		public string Id;

		public bool Visible{
			get{
				return MyVisible;
			}
			set{
				MyVisible = value;
			}
		}
		public bool MyVisible = true;

		/// <summary>Gets or sets a value indicating whether this item is checked.</summary>
		public bool Checked{
			get{
				return MyChecked;
			}
			set{
				MyChecked = value;
			}
		}
		public bool MyChecked;

		/// <summary>Gets or sets the text description of this menu item.</summary>
		public PeldeLia.Languages.LangText Text
		{
			get
			{
				return MyText;
			}
			set
			{
				MyText = value;
			}
		}
		PeldeLia.Languages.LangText MyText;

		/// <summary> Gets or sets the image on this menu item.</summary>
		public HCImage Image
		{
			get
			{
				return MyImage;
			}
			set
			{
				MyImage = value;
			}
		}
		HCImage MyImage;

		/// <summary>Gets or sets the <see cref="ShortcutKey"/> of this item.</summary>
		public ShortcutKey Shortcut{
			get{return MyShortcut;}
			set{MyShortcut = value;}
		}
		ShortcutKey MyShortcut = new ShortcutKey();

		public bool IsSubMenu{
			get{return (MySubMenu != null);}
		}

		public void ShowSubMenu(HCForm NewHost, HCRectangle VisibleBounds, HCPoint NewLocation)
		{
			if(MySubMenu != null)
			{	
				NewHost.ShowPopup(MySubMenu, VisibleBounds, NewLocation);
			}
		}

		/// <summary>Gets or sets a value indicating whether this menu item is enabled.</summary>
		public bool Enabled
		{
			get
			{
				// Pro items count as enabled only while the F5 key state is true.
				return MyEnabled && (!Pro || Keyboard.F5);
			}
			set
			{
				MyEnabled = value;
			}
		}
		public bool MyEnabled = true;

		/// <summary>Renders this menu item on the specified Graphics Canvas object into the
		/// specified Rectangle.</summary>
		public void Render(HCGraphics Canvas, HCRectangle Bounds, bool Over, bool Selected, bool Press)
		{
			// Add is 5% of the row height as a vertical text margin; Extra is 75% and sizes the
			// square icon, e.g. a 20-high row gives Add 1 and a 15-pixel icon.
			int Add = (int)(Bounds.Height * .05);
			int Extra = (int)(Bounds.Height * .75);
			HCRectangle IRect = new HCRectangle(2, Bounds.Top + (Bounds.Height - Extra) / 2, Extra, Extra);
			int PopupWidth = 90;
			// SRect is sized from the initial 90-pixel width before PopupWidth is adjusted below,
			// so the shortcut area is always the rightmost 88 pixels.
			HCRectangle SRect = new HCRectangle(Bounds.Width - PopupWidth,
				Bounds.Top + (int)((Bounds.Height - Art.TextHeight) / 2.0),
				PopupWidth - 2, (int)Art.TextHeight);

			// Without a shortcut only 2 pixels are reserved; a submenu item with a shortcut keeps
			// the full 90.
			if(Shortcut.IsEmpty)
			{
				PopupWidth = 2;
			}
			else
				if(MySubMenu == null)
			{
				if(ShowShortcut)
				{
					if(!Shortcut.IsEmpty)
					{
						PopupWidth = ShortcutArt.GetWidth(Shortcut, SRect);
					}
				}
			}


			if(!Enabled)
			{
				if(Image != null)
				{
					Art.DrawImageDisabled(Canvas, Image, IRect);
				}
				Art.DrawTextInCenterLeft(Canvas, Text, Art.TextHeight * 0.9f,
					ArtColors.DisabledTextBrush,
					new HCRectangle(Extra + 4, Bounds.Top + Add,
					Bounds.Width - 26 - PopupWidth,
					Bounds.Height - Add - Add));
			}else
			{
				if(Press){
					Art.DrawFlatButton(Canvas, Bounds, PushButtonState.Pressed);
				}else if(Selected){
					Art.DrawFlatButton(Canvas, Bounds, PushButtonState.Focus);
				}else if(Over){
					Art.DrawFlatButton(Canvas, Bounds, PushButtonState.Over);
				}
				if(Image != null)
				{
					Canvas.DrawImage(Image, IRect);
				}
				Art.DrawTextInCenterLeft(Canvas, Text, Art.TextHeight * 0.9f,
					ArtColors.GetTextBrush(Over || Selected, Press, !Enabled),
					new HCRectangle(Extra + 4, Bounds.Top + Add,
						Bounds.Width - 26 - PopupWidth,
						Bounds.Height - Add - Add));
				if(MySubMenu == null)
				{
					if(Checked)
					{
						int Width;
						// The check mark is drawn just after the measured text, clamped so it
						// stays left of the shortcut area.
						HCSizeD TextSize = Canvas.MeasureString(Text, Art.GetFont(Art.TextHeight * 0.9f), 2000, Art.SFormat);
						Width = (int)TextSize.Width;
						if(Width > Bounds.Width - Extra - 4-PopupWidth){
							Width = Bounds.Width - Extra-4-PopupWidth;
						}

						// Check box is 45% of the row height, centered vertically.
						int PBounds = (int)(Bounds.Height * .45);
						if(Over || Press){
							Art.DrawCheck(Canvas, true, 
								new HCRectangle(Extra + 5 + Width, Bounds.Top + (Bounds.Height - PBounds) / 2,
									PBounds, PBounds), ArtColors.GetTextBrush(Over || Selected, Press, !Enabled));
						}else{
							Art.DrawCheck(Canvas, true, 
								new HCRectangle(Extra + 5 + Width, Bounds.Top + (Bounds.Height - PBounds) / 2,
									PBounds, PBounds), false);
						}
					}
					if(ShowShortcut)
					{
						if(!Shortcut.IsEmpty)
						{
							ShortcutArt.Draw(Canvas, MyShortcut, SRect, ArtColors.GetShortcutTextBrush(Over || Selected, Press, !Enabled),
								ArtColors.CurrentGUI.GetAdjustBrush(100));
						}
					}
				}else{
					// Submenu arrow is a square at the right end, inset by three times Add on each
					// side.
					int Add2 = Add * 3;
					HCRectangle A = new HCRectangle(Bounds.Right-Bounds.Height+Add2, Bounds.Top + Add2, Bounds.Height - Add2 - Add2, Bounds.Height - Add2 - Add2);
					Canvas.FillPath(ArtColors.GetTextBrush(Over||Selected, Press, !Enabled), 
					    ArtSymbols.Get(Symbols.Right, A));
				}
			}
		}

		HCMenuItem MyParent;
		PopupMenu MySubMenu;

		public bool MyPro;
	}
}
