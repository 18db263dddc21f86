/*
 * Stores a list of text snapshots, each with a start and end position, plus an index that callers
 * maintain. TextHistory only adds, replaces and removes entries, and does no range checks of its
 * own.
 */
using System;

namespace PeldeLia
{
	#region TextHistoryItem structure
	public struct TextHistoryItem
	{
		public string Text;
		public int Start;
		public int End;
		
		public TextHistoryItem(string NewText, int NewStart, int NewEnd)
		{
			Text = NewText;
			Start = NewStart;
			End = NewEnd;
		}
		
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		public static bool operator ==(TextHistoryItem A, TextHistoryItem B)
		{
			// Two items are equal when start, end and text all match, with the text compared by
			// value.
			return (A.Start == B.Start) && (A.End == B.End) && (A.Text == B.Text);
		}
		
		public static bool operator !=(TextHistoryItem A, TextHistoryItem B)
		{
			return (A.Start != B.Start) || (A.End != B.End) || (A.Text != B.Text);
		}
	}
	#endregion
	
	#region TextHistory class
	public class TextHistory
	{
		private System.Collections.Generic.List<TextHistoryItem> MyHistory = new System.Collections.Generic.List<TextHistoryItem>();
		/// <summary>
		/// Set freely by callers. Add, Clear and RemoveAt never adjust it, and it is never checked
		/// against Count.
		/// </summary>
		private int MyHistoryIndex = 0;
		
		public TextHistory()
		{
		}
		
		public int HistoryIndex
		{
			get
			{
				return MyHistoryIndex;
			}
			set
			{
				MyHistoryIndex = value;
			}
		}
		
		public int Count
		{
			get
			{
				return MyHistory.Count;
			}
		}
		
		public TextHistoryItem this[int Index]
		{
			get
			{
				return MyHistory[Index];
			}
			set
			{
				MyHistory[Index] = value;
			}
		}
		
		public void Add(TextHistoryItem NewHistory)
		{
			MyHistory.Add(NewHistory);
		}
		
		public void Clear()
		{
			MyHistory.Clear();
		}
		
		public void RemoveAt(int Index)
		{
			MyHistory.RemoveAt(Index);
		}
	}
	#endregion
}
