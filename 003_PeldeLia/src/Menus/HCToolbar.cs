/*
 * Lays out a wrapping toolbar of buttons and uses any spare space for the most recently used
 * optional buttons. AddButton and AddDropButton size each button with ResizeButton from the
 * current icon style, keep it in MyButtons in layout order and in MyHButtons by Id, and route its
 * clicks to NewButton_Click. OnResize groups buttons that carry an Optional value into MyOptions
 * and orders them by the favourites list. It then flows the fixed buttons in columns or rows and
 * shows as many options as fit. SetFavs loads favourites from SoftwareSettings, and AddFav moves a
 * clicked option to the front and saves the list when MyOptions changes order. The right-click
 * menu stores a new icon style, and the icon-style and interface-size events lead to the buttons
 * being resized and the layout redone.
 */
using System;
using System.Collections.Generic;

using PeldeLia.Utilities;

namespace PeldeLia.Menus
{
    /// <summary>Toolbar control used for editing</summary>
    public class HCToolbar : HCControl
    {
		/// <summary>
		/// Controls in the order they were added, which is also the order OnResize places them;
		/// MoveToEnd changes that order.
		/// </summary>
		List<HCControl> MyButtons = new List<HCControl>();
		/// <summary>
		/// The same toolbar buttons keyed by Id; AddButton uses Dictionary.Add, so adding a second
		/// button with an existing Id throws ArgumentException.
		/// </summary>
		Dictionary<string, HCToolbarButton> MyHButtons = new Dictionary<string, HCToolbarButton>();
		PopupMenu MyMenu = new PopupMenu();
		/// <summary>
		/// Favourite Ids, most recent first; AddFav removes an existing entry before inserting, so
		/// the entries it adds are unique, which the Dictionary.Add in SortOptions depends on.
		/// </summary>
		List<string> MyFavs = new List<string>();
		/// <summary>
		/// Settings key built by SetFavs ("TBFav_" plus the given id), under which AddFav saves the
		/// list.
		/// </summary>
		string MyFavId;
		/// <summary>
		/// Value of Keyboard.F5 at the last rebuild of MyOptions; when it or MyLastCount no longer
		/// matches, OnResize rebuilds the options.
		/// </summary>
		bool MyLastHP = Keyboard.F5;
		int MyLastCount = 0;
		/// <summary>
		/// Buttons with a non-empty Optional value, in priority order; null until OnResize first
		/// runs with a non-zero size.
		/// </summary>
		List<HCToolbarButton> MyOptions;

		/// <summary>Creates a new instance of the object</summary>
        public HCToolbar()
        {
			// Both events share one handler that resizes the toolbar buttons and redoes the
			// layout.
			Art.OnInterfaceSizeChanged += new VEmpty(ArtColors_OnToolbarIconsChanged);
			ArtColors.OnToolbarIconsChanged += new VEmpty(ArtColors_OnToolbarIconsChanged);
			// Item Ids must match ToolbarIcons member names because OnMenuPress parses them with
			// Enum.Parse; ShowMenu relies on items 0 to 2 keeping this order.
			MyMenu.AddItem(new HCMenuItem("~IconsBigText", "IconsBigText", null, new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new HCMenuItem("~IconsBigNoText", "IconsBigNoText", null, new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new HCMenuItem("~IconsSmallNoText", "IconsSmallNoText", null, new VObjectString(OnMenuPress)));
		}

		/// <summary>
		/// Holds the ButtonClick subscribers; NewButton_Click raises it only when it is non-null.
		/// </summary>
		VPushToolbarButton am;
		/// <summary>This action is called when a toolbar menu is pressed</summary>
		public event VPushToolbarButton ButtonClick { add { am += value; } remove { am -= value; } }

		/// <summary>Sets the value of a check item as a string, it is checked if contains this item</summary>
		public void SetCheck(string NewId, bool Value)
		{
			// Unknown Ids are ignored; the HoldValue setter repaints the button only when the
			// value actually changes.
			if (MyHButtons.ContainsKey(NewId) && MyHButtons[NewId] != null)
			{
				HCToolbarButton thisItem = MyHButtons[NewId];
				thisItem.HoldValue = Value;
			}
		}

		/// <summary>Called when the menu is pressed</summary>
		void OnMenuPress(object Sender, string Id)
		{
			// Rendering is switched off while the style is stored, so the changes that follow are
			// not drawn part way.
			FindForm().Rendering = false;
			// Enum.Parse throws if Id is not a ToolbarIcons member name.
			ArtColors.ToolbarIcons = (ToolbarIcons)Enum.Parse(typeof(ToolbarIcons), Id);
			SoftwareSettings.SetString("ToolbarIcons", ArtColors.ToolbarIcons.ToString());
			SoftwareSettings.Save();
			FindForm().Rendering = true;
		}

		/// <summary>Moves a toolbar menu to the end</summary>
		public void MoveToEnd(string MenuGroup)
		{
			// Throws KeyNotFoundException for an unknown Id. Removing and re-adding puts the
			// button last in both MyButtons and Controls, so the next layout places it after all
			// others; no relayout happens here.
			HCToolbarButton thisButton = MyHButtons[MenuGroup];
			MyButtons.Remove(thisButton);
			Controls.Remove(thisButton);
			MyButtons.Add(thisButton);
			Controls.Add(thisButton);
		}

		///<summary>Called when there is a right click</summary>
		public override void OnMouseUp(HCMouseEvent e)
		{
			// Releasing the right button opens the icon-style menu at the pointer.
			if (e.Button == MouseButtons.Right)
			{ ShowMenu(e.X, e.Y); }
		}

		/// <summary>Shows the popup menu</summary>
		public void ShowMenu(int X, int Y)
		{
			// The menu opens only while Keyboard.F5 is true and the point lies inside the toolbar;
			// HCToolbarButton converts its own click point to toolbar coordinates before calling.
			if (Keyboard.F5)
			{
				HCRectangle rClient = new HCRectangle(0, 0, Width, Height);
				if (rClient.Contains(new HCPoint(X, Y)))
				{
					// Only the item whose Id equals the current style name is checked.
					string Text = ArtColors.ToolbarIcons.ToString();
					MyMenu[0].Checked = Text == "IconsBigText";
					MyMenu[1].Checked = Text == "IconsBigNoText";
					MyMenu[2].Checked = Text == "IconsSmallNoText";
					Controls.HostControl.ShowPopup(MyMenu, this, new HCPoint(X, Y));
				}
			}
		}

		/// <summary>Called when the toolbar icons have changed</summary>
		void ArtColors_OnToolbarIconsChanged()
		{
			// Only HCToolbarButton entries are resized, while other controls keep their size;
			// OnResize then reflows everything with the new sizes.
			for (int i = 0; i < MyButtons.Count; i++)
			{
				if (MyButtons[i] is HCToolbarButton)
				{ ResizeButton((HCToolbarButton)MyButtons[i]); }
			}

			OnResize();
			Invalidate();
		}

		/// <summary>Adds a toolbar button</summary>
        public void AddButton(HCToolbarButton NewButton)
        {
			// The size is set before the button joins the lists, so the first layout already uses
			// the current icon style.
			ResizeButton(NewButton);
            MyButtons.Add(NewButton);
			MyHButtons.Add(NewButton.Id, NewButton);
            Controls.Add(NewButton);
            NewButton.Click += new VObject(NewButton_Click);
        }

		/// <summary>Resizes a button depending on the icon size</summary>
		void ResizeButton(HCToolbarButton NewButton)
		{
			// The size depends on the icon style, whether the button is a drop button, and the
			// toolbar side. With ToolButtonLWT of 50, a drop button is 50 by 20 on a Left or Right
			// toolbar and 20 by 50 otherwise. A normal button is 40 by 50 on any side.
			switch (ArtColors.ToolbarIcons)
			{
				case ToolbarIcons.IconsBigText:
					if (NewButton.Drop)
					{
						if (Art.ToolbarPosition == "Left" || Art.ToolbarPosition == "Right")
						{ NewButton.Size = new HCSize(Art.ToolButtonLWT, (int)((Art.ToolButtonLWT) * 0.4)); }
						else
						{ NewButton.Size = new HCSize((int)((Art.ToolButtonLWT) * 0.4), Art.ToolButtonLWT); }
					}
					else
					{
						if (Art.ToolbarPosition == "Left" || Art.ToolbarPosition == "Right")
						{ NewButton.Size = new HCSize((int)((Art.ToolButtonLWT) * 0.8), Art.ToolButtonLWT); }
						else
						{ NewButton.Size = new HCSize((int)((Art.ToolButtonLWT) * 0.8), Art.ToolButtonLWT); }
					}
					break;
				case ToolbarIcons.IconsBigNoText:
					if (NewButton.Drop)
					{
						if (Art.ToolbarPosition == "Left" || Art.ToolbarPosition == "Right")
						{ NewButton.Size = new HCSize((int)((Art.ToolButtonL)), (int)((Art.ToolButtonLWT) * 0.4)); }
						else
						{ NewButton.Size = new HCSize((int)((Art.ToolButtonLWT) * 0.4), (int)((Art.ToolButtonL))); }
					}
					else
					{ NewButton.Size = new HCSize((int)((Art.ToolButtonL)), (int)((Art.ToolButtonL))); }
					break;
				// With ToolButtonS of 20, a drop button is 20 by 12 on a side toolbar and 12 by 20
				// on a top or bottom one, and a normal button is 20 by 20.
				case ToolbarIcons.IconsSmallNoText:
					if (NewButton.Drop)
					{
						if (Art.ToolbarPosition == "Left" || Art.ToolbarPosition == "Right")
						{ NewButton.Size = new HCSize((int)((Art.ToolButtonS)), (int)((Art.ToolButtonS) * 0.6)); }
						else
						{ NewButton.Size = new HCSize((int)((Art.ToolButtonS) * 0.6), (int)((Art.ToolButtonS))); }
					}
					else
					{ NewButton.Size = new HCSize((int)((Art.ToolButtonS)), (int)((Art.ToolButtonS))); }
					break;
			}
		}

		/// <summary>Called when the button is clicked</summary>
        void NewButton_Click(object Value)
        {
            // Value is the clicked HCToolbarButton. Without a ButtonClick subscriber the click
            // does nothing, and no favourite is recorded either.
            if (am != null)
            {
                HCToolbarButton thisItem = (HCToolbarButton)Value;
                am(thisItem);
                // Clicking an optional button moves its Id to the front of the favourites.
                if (!string.IsNullOrEmpty(thisItem.Optional))
                { AddFav(thisItem.Id, thisItem.Optional); }
            }
        }

        /// <summary>Adds a fav</summary>
        public void AddFav(string Id)
        {
            // This overload also reflows, so a reordered MyOptions is shown at once.
            AddFav(Id, null);
			OnResize();
		}

        /// <summary>Adds a fav</summary>
        public void AddFav(string Id, string Drop)
        {
			int i;
			for (i = 0; i < MyFavs.Count; i++)
            {
                if (MyFavs[i] == Id)
                {
                    MyFavs.RemoveAt(i);
                    break;
                }
            }

            // Inserting at index 0 keeps the list ordered by most recent use: with [b, a, c],
            // AddFav("c") gives [c, b, a].
            MyFavs.Insert(0, Id);
            // Before the first OnResize with a size MyOptions is null and nothing is sorted yet;
            // OnResize sorts the options when it builds them.
            bool Changed = MyOptions != null && SortOptions();
            // The list is saved only when the options actually move, so clicking an option that
            // already holds its place writes nothing.
            if (Changed)
            {
                HCStringBuilder DText = new HCStringBuilder();
                for (i = 0; i < MyFavs.Count; i++)
                {
                    if (i > 0) { DText.Append(","); }
                    DText.Append(MyFavs[i]);
                }

                // Stored as Ids joined by commas, the format that SetFavs splits.
                SoftwareSettings.SetString(MyFavId, DText.ToString());
                SoftwareSettings.Save();
            }
        }

        /// <summary>Adds a button to the toolbar</summary>
        public HCToolbarButton AddButton(string NewText, string NewId, string NewHelp, HCImage NewImage)
        {
            HCToolbarButton thisButton = new HCToolbarButton();
            // Text is set before AddButton and Help after it, because the Help setter builds the
            // tooltip from Text and the current icon style.
            thisButton.Text = new PeldeLia.Languages.LangText(NewText);
            thisButton.Id = NewId;
            thisButton.Image = NewImage;
            AddButton(thisButton);
            thisButton.Help = new PeldeLia.Languages.LangText(NewHelp);
            return thisButton;
        }

        /// <summary>Sorts the drop down buttons according to the faves</summary>
        bool SortOptions()
        {
            bool Changed = false;
            // Rank is count + 1 - index, so with MyFavs [b, a, c] the ranks are b 4, a 3 and c 2;
            // Ids not in the list rank 0.
            Dictionary<string, int> Favs = new Dictionary<string, int>();
            int i;
            for (i = 0; i < MyFavs.Count; i++)
            { Favs.Add(MyFavs[i], MyFavs.Count + 1 - i); }

            int A = 0;
            int B = 0;
            bool R = false;
            HCToolbarButton T = null;
            // Bubble sort into descending rank, repeated until a pass makes no swap. Swapping only
            // on strict less-than keeps equal ranks, including all non-favourites, in their
            // relative order. Returns whether any swap happened.
            do
            {
                R = false;
                for (int J = 0; J < MyOptions.Count - 1; J++)
                {
                    if (Favs.ContainsKey(MyOptions[J].Id))
                    { A = Favs[MyOptions[J].Id]; }
                    else
                    { A = 0; }
                    if (Favs.ContainsKey(MyOptions[J + 1].Id))
                    { B = Favs[MyOptions[J + 1].Id]; }
                    else
                    { B = 0; }
                    if (A < B)
                    {
                        T = MyOptions[J];
                        MyOptions[J] = MyOptions[J + 1];
                        MyOptions[J + 1] = T;
                        R = true;
                        Changed = true;
                    }
                }
            } while (R);

            return Changed;
        }

        /// <summary>Sets the fav object</summary>
        public void SetFavs(string FavId, string Favs)
        {
            // With an empty FavId this only clears the list and leaves MyFavId as it was.
            MyFavs.Clear();
            if (!string.IsNullOrEmpty(FavId))
            {
                MyFavId = "TBFav_" + FavId;
                // Favs is passed to SoftwareSettings.GetString with the key; the result is split
                // on commas without trimming.
                string SFavs = SoftwareSettings.GetString(MyFavId, Favs);
                if (!string.IsNullOrEmpty(SFavs))
                {
                    string[] Chunks = SFavs.Split(',');
                    for (int J = 0; J < Chunks.Length; J++)
                    { MyFavs.Add(Chunks[J]); }
                }
            }
        }

        /// <summary>Adds a drop down button</summary>
        public HCToolbarButton AddDropButton(string NewId, string NewHelp)
        {
            HCToolbarButton thisButton = new HCToolbarButton();
            thisButton.Id = NewId;
            // Drop is set before AddButton so ResizeButton gives the button drop dimensions.
            thisButton.Drop = true;
            AddButton(thisButton);
            thisButton.Help = new PeldeLia.Languages.LangText(NewHelp);
            return thisButton;
        }

		/// <summary>Refreshes all items</summary>
		public override void Refresh() { OnResize(); }

		/// <summary>Returns a button based on an Id</summary>
		public HCToolbarButton this[string Id]
		{
			get
			{
				// Returns null for an unknown Id, whereas MoveToEnd throws.
				if (MyHButtons.ContainsKey(Id))
				{ return MyHButtons[Id]; }
				else
				{ return null; }
			}
		}

		/// <summary>Called when the buttons change size</summary>
		protected override void OnResize()
		{
			// Nothing is laid out while the toolbar has no size, so MyOptions may still be null
			// afterwards.
			if (Width > 0 || Height > 0)
			{
				HCForm FirstForm = Controls.HostControl;
				if (FirstForm != null) { FirstForm.Rendering = false; }
				/*
				 * If there are no options, they are created and the toolbar is recalculated
				 * */
				if (MyOptions == null || MyLastHP != Keyboard.F5 || MyLastCount != MyButtons.Count)
				{
					// The options are rebuilt when none exist yet, when Keyboard.F5 has changed,
					// or when the button count differs. A Pro button joins a group only while
					// Keyboard.F5 is true.
					MyLastHP = Keyboard.F5;
					MyLastCount = MyButtons.Count;
					MyOptions = new List<HCToolbarButton>();
					HCToolbarButton RButton = null;
					Dictionary<string, List<HCToolbarButton>> DOptions = new Dictionary<string, List<HCToolbarButton>>();
					List<HCToolbarButton> Options = null;
					int I;
					for (I = 0; I < MyButtons.Count; I++)
					{
						if (MyButtons[I] is HCToolbarButton)
						{
							if (!((HCToolbarButton)MyButtons[I]).Pro || Keyboard.F5)
							{
								RButton = (HCToolbarButton)MyButtons[I];
								// Buttons sharing an Optional value form one group, in MyButtons
								// order.
								if (!string.IsNullOrEmpty(RButton.Optional))
								{
									if (DOptions.ContainsKey(RButton.Optional))
									{ Options = DOptions[RButton.Optional]; }
									else
									{
										Options = new List<HCToolbarButton>();
										DOptions.Add(RButton.Optional, Options);
									}

									Options.Add(RButton);
								}
							}
						}
					}

					//Now sort them down
					Dictionary<string, List<HCToolbarButton>>.Enumerator Enums = DOptions.GetEnumerator();
					// The groups are merged round robin: each pass takes the first remaining
					// button of every group, so groups [a, b] and [c] enumerated in that order
					// give a, c, b. SortOptions then lifts favourites ahead of the rest.
					List<List<HCToolbarButton>> EnVals = new List<List<HCToolbarButton>>();
					while (Enums.MoveNext())
					{ EnVals.Add(Enums.Current.Value); }

					bool Changed = false;
					do
					{
						Changed = false;
						for (int X = 0; X < EnVals.Count; X++)
						{
							if (EnVals[X].Count > 0)
							{
								Changed = true;
								MyOptions.Add(EnVals[X][0]);
								EnVals[X].RemoveAt(0);
							}
						}
					} while (Changed);
					//At this point you can move the options around depending on the favs
					SortOptions();
				}

				// The same 2-pixel value serves as the margin and as the gap between columns or
				// rows.
				int LeftMargin = 2;
				int TopMargin = LeftMargin;
				int X2 = TopMargin;
				int Y = TopMargin;
				int LastH = 0;
				bool ToLeast = false;
				// Taller than wide means a vertical toolbar: buttons stack down in columns and
				// Width is derived. Otherwise they run across in rows and Height is derived.
				if (Height > Width)
				{
					// Fixed pass: Pro buttons are hidden unless Keyboard.F5 is true, and buttons
					// with an Optional value or with Show false are hidden. The rest stack
					// downward, and a new column starts when the next one would pass Height minus
					// the margin; ToLeast records that a wrap happened.
					for (int X = 0; X < MyButtons.Count; X++)
					{ if (MyButtons[X] is HCToolbarButton && ((HCToolbarButton)MyButtons[X]).Pro && !Keyboard.F5) { MyButtons[X].Visible = false; } else if (MyButtons[X] is HCToolbarButton) { if (((HCToolbarButton)MyButtons[X]).Optional == null && ((HCToolbarButton)MyButtons[X]).Show) { if (Y + MyButtons[X].Height + LeftMargin > Height) { Y = TopMargin; X2 = X2 + LastH + LeftMargin; LastH = 0; ToLeast = true; } MyButtons[X].Visible = true; MyButtons[X].Location = new HCPoint(X2, Y); Y += MyButtons[X].Height; if (LastH < MyButtons[X].Width) { LastH = MyButtons[X].Width; } } else { MyButtons[X].Visible = false; } } else if (!(MyButtons[X] is HCToolbarButton)) { if (MyButtons[X].Visible) { if (Y + MyButtons[X].Height + LeftMargin > Height) { Y = TopMargin; X2 = X2 + LastH + LeftMargin; LastH = 0; ToLeast = true; } MyButtons[X].Location = new HCPoint(X2, Y); Y += MyButtons[X].Height; if (LastH < MyButtons[X].Width) { LastH = MyButtons[X].Width; } } else { MyButtons[X].Visible = false; } } else { MyButtons[X].Visible = false; } }

					// Options get space only when the fixed items fit in one column; they become
					// visible in MyOptions order until the first one that does not fit.
					if (!ToLeast && MyOptions.Count > 0)
					{
						for (int X = 0; X < MyOptions.Count; X++)
						{
							if (MyOptions[X].Show)
							{
								if (Y + MyOptions[X].Height + LeftMargin > Height) { break; }
								Y += MyOptions[X].Height;
								MyOptions[X].Visible = true;
							}
						}

						//Do the whole recalc again
						X2 = LeftMargin;
						Y = TopMargin;
						LastH = 0;

						// This pass places every visible control in MyButtons order, so shown
						// options sit at their own position among the buttons, not in MyOptions
						// order.
						for (int X = 0; X < MyButtons.Count; X++)
						{
							if (MyButtons[X].Visible)
							{
								if (Y + MyButtons[X].Height + LeftMargin > Height)
								{ Y = TopMargin; X2 = X2 + LastH + LeftMargin; LastH = 0; ToLeast = true; }
								MyButtons[X].Location = new HCPoint(X2, Y);
								Y += MyButtons[X].Height;
								if (LastH < MyButtons[X].Width) { LastH = MyButtons[X].Width; }
							}
						}
					}

					// Width covers the last column: X2 is that column's left edge and LastH its
					// widest control.
					Width = X2 + LastH + LeftMargin;
				}
				else // HORIZONTAL LAYOUT
				{
					// Example with Width 100 and 30-pixel square buttons: X2 goes 2, 32, 62. The
					// fourth button would need 92 + 30 + 2 = 124 > 100, so it starts a new row at
					// Y = 34, and ToLeast then keeps the options hidden.
					for (int X = 0; X < MyButtons.Count; X++)
					{
						if (MyButtons[X] is HCToolbarButton && ((HCToolbarButton)MyButtons[X]).Pro && !Keyboard.F5)
						{ MyButtons[X].Visible = false; }
						else if (MyButtons[X] is HCToolbarButton)
						{
							if (((HCToolbarButton)MyButtons[X]).Optional == null && ((HCToolbarButton)MyButtons[X]).Show)
							{
								if (X2 + MyButtons[X].Width + LeftMargin > Width)
								{ X2 = LeftMargin; Y = Y + LastH + LeftMargin; LastH = 0; ToLeast = true; }
								MyButtons[X].Visible = true;
								MyButtons[X].Location = new HCPoint(X2, Y);
								X2 += MyButtons[X].Width;
								if (LastH < MyButtons[X].Height) { LastH = MyButtons[X].Height; }
							}
							else
							{ MyButtons[X].Visible = false; }
						}
						else if (!(MyButtons[X] is HCToolbarButton))
						{
							if (MyButtons[X].Visible)
							{
								if (X2 + MyButtons[X].Width + LeftMargin > Width)
								{ X2 = LeftMargin; Y = Y + LastH + LeftMargin; LastH = 0; ToLeast = true; }
								MyButtons[X].Location = new HCPoint(X2, Y);
								X2 += MyButtons[X].Width;
								if (LastH < MyButtons[X].Height) { LastH = MyButtons[X].Height; }
							}
							else
							{ MyButtons[X].Visible = false; }
						}
						else
						{ MyButtons[X].Visible = false; }
					}

					if (!ToLeast && MyOptions.Count > 0)
					{
						for (int X = 0; X < MyOptions.Count; X++)
						{
							if (MyOptions[X].Show)
							{
								// Options fill the rest of the row and stop at the first one that
								// does not fit, even if a later one is narrower.
								if (X2 + MyOptions[X].Width + LeftMargin > Width) { break; }
								X2 += MyOptions[X].Width;
								MyOptions[X].Visible = true;
							}
						}

						//Do the whole recalc again
						X2 = LeftMargin;
						Y = TopMargin;
						LastH = 0;

						for (int X = 0; X < MyButtons.Count; X++)
						{
							if (MyButtons[X].Visible)
							{
								if (X2 + MyButtons[X].Width + LeftMargin > Width)
								{ X2 = LeftMargin; Y = Y + LastH + LeftMargin; LastH = 0; ToLeast = true; }
								MyButtons[X].Location = new HCPoint(X2, Y);
								X2 += MyButtons[X].Width;
								if (LastH < MyButtons[X].Height) { LastH = MyButtons[X].Height; }
							}
						}
					}

					// Height fits the rows, with LastH being the tallest control of the last row.
					Height = Y + LastH + LeftMargin;
				}
				// Rendering resumes only if it was paused at the start.
				if (FirstForm != null) { FirstForm.Rendering = true; }
			}
		}
	}
}
