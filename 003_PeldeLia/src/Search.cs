/*
 * A search box control: a text box with a search button and, when built with TextSearch,
 * previous/next buttons and an "index/total" counter. Running a search asks the OnSearch handler
 * for the number of matches for the text. OnShowSearch is then told which 1-based match to show as
 * the user steps forward or back, with wrap-around at both ends. Pressing Enter again on unchanged
 * text steps to the next match instead of searching anew. Until the box first gets focus it shows
 * a localised "Search" prompt that follows language changes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace PeldeLia
{
	class Search : HCControl
	{

		#region Private Fields (14) 

		/// <summary>
		/// Backing delegate for OnShowSearch, called with this control and the 1-based match index.
		/// </summary>
		VObjectInt dc;
		/// <summary>
		/// Backing delegate for OnSearch; its return value is taken as the match count.
		/// </summary>
		IntObjectString db;
		/// <summary>
		/// The next and previous buttons exist only in text-search mode, and the null checks on
		/// MyNext elsewhere stand for that mode.
		/// </summary>
		HCButton MyNext;
		HCButton MyPrevious;
		HCButton MySearch = new HCButton();
		HCTextBox MyText = new HCTextBox();

		/// <summary>
		/// Current 1-based match, or 0 when there are none.
		/// </summary>
		int MyIndex;
		int MyTotal;
		/// <summary>
		/// True while the text box still holds the prompt text.
		/// </summary>
		bool IsWaiting = true;
		/// <summary>
		/// Text of the last completed search, compared on Enter to decide between stepping and
		/// searching again.
		/// </summary>
		string MyLastSearchText;
		#endregion Private Fields 
	
		#region Public Constructors (1) 

		public Search(bool TextSearch)
		{
			Controls.Add(MyText);
			MyText.AllowClear = true;
			Controls.Add(MySearch);
			if (TextSearch)
			{
				MyNext = new HCButton();
				MyPrevious = new HCButton();
				Controls.Add(MyPrevious);
				Controls.Add(MyNext);
				MyPrevious.Arrangement = ButtonArrangements.Symbol;
				MyNext.Arrangement = ButtonArrangements.Symbol;
				MyNext.Symbol = Symbols.Right;
				MyPrevious.Symbol = Symbols.Left;
				// Stepping stays disabled until a search finds matches.
				MyPrevious.Enabled = false;
				MyNext.Enabled = false;
				MyPrevious.Click += MyPrevious_Click;
				MyNext.Click += MyNext_Click;
			}
			MySearch.Arrangement = ButtonArrangements.Symbol;
			MySearch.Symbol = Symbols.Search;
			MySearch.Click += MySearch_Click;
			MyText.OnEnterPressed += MyText_OnEnterPressed;
			MyText.Text = Lang.Get("Search");
			MyText.GotFocus += MyText_GotFocus;
			DrarevexSettings.OnLanguageChanged += HippoSettings_OnLanguageChanged;
			Size = new HCSize(300, Art.PropertyMediumHeight);
			Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
		}

		#endregion Public Constructors 

		public event IntObjectString OnSearch
		{
			add
			{
				IntObjectString initial;
				IntObjectString value2;
				do
				{
					initial = db;
					value2 = (IntObjectString)Delegate.Combine(initial, value);
				} while (Interlocked.CompareExchange(ref db, value2, initial) != initial);
			}
			remove
			{
				IntObjectString initial;
				IntObjectString value2;
				do
				{
					initial = db;
					value2 = (IntObjectString)Delegate.Remove(initial, value);
				} while (Interlocked.CompareExchange(ref db, value2, initial) != initial);
			}
		}


		public event VObjectInt OnShowSearch
		{
			add
			{
				VObjectInt initial;
				VObjectInt value2;
				do
				{
					initial = dc;
					value2 = (VObjectInt)Delegate.Combine(initial, value);
				} while (Interlocked.CompareExchange(ref dc, value2, initial) != initial);
			}
			remove
			{
				VObjectInt initial;
				VObjectInt value2;
				do
				{
					initial = dc;
					value2 = (VObjectInt)Delegate.Remove(initial, value);
				} while (Interlocked.CompareExchange(ref dc, value2, initial) != initial);
			}
		}

		public override bool OnDoubleClick()
		{
			return true;
		}

		/// <summary>
		/// Goes through the Enter path, so repeating the current query when it has matches steps to
		/// the next match rather than searching again.
		/// </summary>
		public void RunSearch(string Query) 
		{
			MyText.Text = Query;
			MyText.SelectAll();
			MyText_OnEnterPressed(null);
		}
        
        void Art_OnInterfaceSizeChanged()
        {
            Size = new HCSize(300, Art.PropertyLargeHeight);
        }

        void MyText_GotFocus(object sender)
        {
            // First focus clears the prompt; later focus keeps the user's text.
            if (IsWaiting)
            {
                IsWaiting = false;
                MyText.Text = string.Empty;
            }
        }

        public void Focus() 
		{
			MyText.Focus();
		}

        void HippoSettings_OnLanguageChanged()
        {
            // The prompt is re-translated only while it is still shown.
            if (IsWaiting)
            {
                MyText.Text = Lang.Get("Search");
            }
        }

        
        void MySearch_Click(object Value)
        {
            MyText_OnEnterPressed(null);
        }

        public override void OnMouseDown(HCMouseEvent e)
        {
            MyText.Focus();
            base.OnMouseDown(e);
        }

		/// <summary>
		/// Wraps past the last match to the first; with MyTotal 5, index 5 becomes 6 and then 1.
		/// </summary>
		void MyNext_Click(object Value)
		{		
				Rendering = false;
				MyIndex++;
				if (MyIndex > MyTotal)
				{
					MyIndex = 1;
				}
				Invalidate();
				ShowSearch(MyIndex);
				Rendering = true;
		}

		/// <summary>
		/// Wraps before the first match to the last; index 1 becomes 0 and then MyTotal.
		/// </summary>
		void MyPrevious_Click(object Value)
		{

				Rendering = false;
				MyIndex--;
				if (MyIndex < 1)
				{
					MyIndex = MyTotal;
				}
				Invalidate();
				ShowSearch(MyIndex);
				Rendering = true; 
		}

		void MyText_OnEnterPressed(object Value)
		{
			Tools.WriteLine(MyLastSearchText + " " + MyText.Text);
			if ((MyNext != null) && (MyLastSearchText == MyText.Text) && (MyTotal > 0))
			{
				MyNext_Click(MyNext);
			}
			else
			{
				if (db != null)
				{
					// The handler result becomes the total; with no matches the index is 0 and the
					// system Hand sound plays.
					MyTotal = db(this, MyText.Text);
                    if (MyTotal > 0)
                    {
                        MyIndex = 1;
                    }
                    else
                    {
                        MyIndex = 0;
                        System.Media.SystemSounds.Hand.Play();
                    }
				}
				else
				{
					MyTotal = 0;
					MyIndex = 0;

				}
				Rendering = false;
				if (MyPrevious != null)
				{
					MyPrevious.Enabled = (MyTotal > 0);
					MyNext.Enabled = (MyTotal > 0);
				}
				Invalidate();
				MyLastSearchText = MyText.Text;
				// A new search with matches shows the first one at once.
				if (MyIndex == 1)
				{					
					ShowSearch(MyIndex);

				}
				Rendering = true;
			}
		}

		void ShowSearch(int NewIndex) 
		{
			// Index notifications only go out in text-search mode.
			if ((MyNext != null) && (dc != null))
			{
				dc(this, NewIndex);
			}
		}

		/// <summary>
		/// Only steps when the buttons exist and the last search found matches.
		/// </summary>
		public void NextSearch() 
		{
			if ((MyNext != null) && (MyNext.Enabled))
			{
				MyNext_Click(MyNext);
			}
		}

		protected override void OnResize()
		{
			// Buttons are square, each side being the height less two pixels. With Height 24 (S
			// 22), Next sits at Width − 22, Previous at Width − 77, and the counter drawn by
			// OnRender at Width − 55 with width 33. Search sits at Width − 103, and the text box
			// runs from 4 with width Width − 110.
			int S = Height - 2;
			if (MyNext != null)
			{
				MyNext.Bounds = new HCRectangle(Width - S, 1, S, S);
				MySearch.Bounds = new HCRectangle(Width - (int)(S * 4.5) - 4, 1, S, S);
				MyPrevious.Bounds = new HCRectangle(Width - (int)(S * 3.5), 1, S, S);
				MyText.Bounds = new HCRectangle(4, 1, Width - 11 - (int)(S * 4.5), S);
			}
			else
			{
				MySearch.Bounds = new HCRectangle(Width - S - 2, 1, S, S);
				MyText.Bounds = new HCRectangle(4, 1, Width - 13 - S, S);
			}
		}
		public override void OnRender(HCEvent e)
		{
			if (MyNext != null)
			{
				int S = Height - 2;
				// The counter is greyed when there are no matches, showing "0/0".
				if (MyTotal > 0)
				{
					Art.DrawTextInCenter(e.Graphics, MyIndex + "/" + MyTotal, Art.TextHeight, ArtColors.TextBrush, new HCRectangle(Width - (int)(S * 2.5), 1, (int)(S * 1.5), S));
				}
				else
				{
					Art.DrawTextInCenter(e.Graphics, MyIndex + "/" + MyTotal, Art.TextHeight, ArtColors.DisabledTextBrush, new HCRectangle(Width - (int)(S * 2.5), 1, (int)(S * 1.5), S));
				}
			}
			base.OnRender(e);
		}
	}
}
