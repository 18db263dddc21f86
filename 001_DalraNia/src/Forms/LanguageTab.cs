using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Controls;

namespace DalraNia.Forms
{
	/// <summary>
	/// Language editor tab: the phrase list on one side, the chosen phrase's words in the current
	/// language on the other. Each edit goes straight into the loaded language, which marks it for
	/// saving, so Lang.SaveTempAndSend writes it out as the program ends.
	/// </summary>
	internal class LanguageTab : MultiTabControl
	{
		private PanelManager MyPanelManager = new PanelManager("Language", 0.4);
		private EditPanel MyListPanel = new EditPanel();
		private EditPanel MyWordsPanel = new EditPanel();
		private ScrollControl MyListScroll = new ScrollControl();
		private PhraseViewer MyPhrases = new PhraseViewer();
		private HCTextBox MyWords = new HCTextBox();
		private string MyID;

		public LanguageTab()
		{
			Controls.Add(MyPanelManager);
			MyPanelManager.SetControls(MyListPanel, MyWordsPanel, null, null);
			MyListPanel.Text = new LangText("~LanguageEditor");
			MyListPanel.Control = MyListScroll;
			MyListScroll.Bars = ScrollControlBars.Vertical;
			MyListScroll.Control = MyPhrases;
			MyWordsPanel.Control = MyWords;
			MyWords.Multiline = true;
			MyWords.Enabled = false;
			MyWords.TextChanged += new VObject(MyWords_TextChanged);
			MyPhrases.OnShow += new VNestItem(MyPhrases_OnShow);
			MyPhrases.Refresh();
			Tools.Track(Tools.PlatformCode + "Language");
		}

		/// <summary>
		/// Shows the phrase with the given id for editing; an id the list does not hold shows
		/// nothing.
		/// </summary>
		public void SetID(string NewID)
		{
			int Index = MyPhrases.FindIndexFromText(NewID);
			if (Index > -1)
			{
				MyPhrases.SelectNearest(Index);
			}
		}

		private void MyPhrases_OnShow(NestItem Item)
		{
			Rendering = false;
			// The id is cleared first, so loading the words into the box does not write them back.
			MyID = null;
			if (Item == null)
			{
				MyWordsPanel.Text = new LangText(null);
				MyWordsPanel.SubText = new LangText(null);
				MyWords.Text = string.Empty;
				MyWords.Enabled = false;
			}
			else
			{
				string NewID = Item.Text.Value;
				MyWordsPanel.Text = new LangText(NewID);
				// The US English words are shown beside the id as the wording to translate.
				MyWordsPanel.SubText = new LangText(Lang.GetWords(NewID, LanguageNames.USEnglish));
				MyWords.Text = Lang.GetWords(NewID);
				MyWords.Enabled = true;
				MyID = NewID;
			}
			Rendering = true;
		}

		private void MyWords_TextChanged(object Value)
		{
			if (MyID != null)
			{
				Lang.SetWords(MyID, MyWords.Text);
				MyPhrases.Change(MyID);
			}
		}

		/// <summary>
		/// Lists the phrases whose id or words hold every word of the query, and returns how many.
		/// </summary>
		public override int Search(string Query)
		{
			MyPhrases.Search(Query);
			return MyPhrases.FindIndex(MyPhrases.FindNearest(int.MaxValue)) + 1;
		}

		/// <summary>
		/// Index is 1-based, as counted by Search.
		/// </summary>
		public override void ShowSearch(int Index)
		{
			if (Index > 0)
			{
				MyPhrases.SelectNearest(Index - 1);
			}
		}

		protected override void OnResize()
		{
			MyPanelManager.Size = Size;
		}
	}
}
