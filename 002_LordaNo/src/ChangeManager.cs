using System;
using System.Collections.Generic;
using PeldeLia;
using LordaNo.Animation;

namespace LordaNo
{
	/// <summary>
	/// Editing state of one scene holder: the playhead time, the selected layer, the selected
	/// frames (the first-chosen main frame plus any others) and the undo history. Each change is
	/// announced through GlobalChange.ChangeItem under the holder's ChangeName, e.g. "MovieTime"
	/// or "TimelineSelectedFrame".
	/// </summary>
	public class ChangeManager
	{
		private string MyName;
		private UndoHistory MyUndo;
		private int MyTime;
		private Layer MySelectedLayer;
		private ITimelineFrame MySelectedFrame;
		private List<ITimelineFrame> MyFrames = new List<ITimelineFrame>();

		public ChangeManager(ISceneNames NewName)
		{
			MyName = NewName.ToString();
			MyUndo = new UndoHistory(MyName);
		}

		public UndoHistory Undo
		{
			get { return MyUndo; }
		}

		public int Time
		{
			get { return MyTime; }
			set
			{
				if (MyTime != value)
				{
					MyTime = value;
					GlobalChange.ChangeItem(MyName + "Time");
				}
			}
		}

		public Layer SelectedLayer
		{
			get { return MySelectedLayer; }
			set
			{
				if (MySelectedLayer != value)
				{
					MySelectedLayer = value;
					GlobalChange.ChangeItem(MyName + "SelectedLayer");
				}
			}
		}

		/// <summary>
		/// The main selected frame. Setting it drops every other selected frame; null clears the
		/// selection.
		/// </summary>
		public ITimelineFrame SelectedFrame
		{
			get { return MySelectedFrame; }
			set
			{
				MyFrames.Clear();
				if (value != null)
				{
					MyFrames.Add(value);
				}
				MySelectedFrame = value;
				GlobalChange.ChangeItem(MyName + "SelectedFrame");
			}
		}

		public int SelectedFrameCount
		{
			get { return MyFrames.Count; }
		}

		/// <summary>
		/// Adds the frame to the selection and makes it the main one, keeping the others.
		/// </summary>
		public void SelectFrame(ITimelineFrame NewFrame)
		{
			if (NewFrame == null) { return; }
			if (!MyFrames.Contains(NewFrame))
			{
				MyFrames.Add(NewFrame);
			}
			MySelectedFrame = NewFrame;
			GlobalChange.ChangeItem(MyName + "SelectedFrame");
		}

		/// <summary>
		/// Removes the frame from the selection; when it was the main one, the last one chosen
		/// before it becomes the main frame.
		/// </summary>
		public void DeselectFrame(ITimelineFrame OldFrame)
		{
			if (MyFrames.Remove(OldFrame))
			{
				if (MySelectedFrame == OldFrame)
				{
					MySelectedFrame = MyFrames.Count > 0 ? MyFrames[MyFrames.Count - 1] : null;
				}
				GlobalChange.ChangeItem(MyName + "SelectedFrame");
			}
		}

		public bool HasSelectedFrame(ITimelineFrame Frame)
		{
			return Frame != null && MyFrames.Contains(Frame);
		}

		/// <summary>
		/// The selected frames; with IncludeSelected false the main frame is left out.
		/// </summary>
		public ITimelineFrame[] GetSelectedFrames(bool IncludeSelected)
		{
			List<ITimelineFrame> Frames = new List<ITimelineFrame>();
			for (int i = 0; i < MyFrames.Count; i++)
			{
				if (IncludeSelected || MyFrames[i] != MySelectedFrame)
				{
					Frames.Add(MyFrames[i]);
				}
			}
			return Frames.ToArray();
		}

		/// <summary>
		/// The sprites of the selected frames, each once; script frames have none.
		/// </summary>
		public Sprite[] GetSelectedSprites(bool IncludeSelected)
		{
			List<Sprite> Sprites = new List<Sprite>();
			ITimelineFrame[] Frames = GetSelectedFrames(IncludeSelected);
			for (int i = 0; i < Frames.Length; i++)
			{
				if (Frames[i].Parent != null && !Sprites.Contains(Frames[i].Parent))
				{
					Sprites.Add(Frames[i].Parent);
				}
			}
			return Sprites.ToArray();
		}

		/// <summary>
		/// Each selected frame's time less the main frame's time, so a dragged selection keeps its
		/// spacing.
		/// </summary>
		public Dictionary<ITimelineFrame, int> GetSelectedTimeOffsets()
		{
			Dictionary<ITimelineFrame, int> Offsets = new Dictionary<ITimelineFrame, int>();
			int MainTime = MySelectedFrame != null ? MySelectedFrame.Time : 0;
			for (int i = 0; i < MyFrames.Count; i++)
			{
				Offsets[MyFrames[i]] = MyFrames[i].Time - MainTime;
			}
			return Offsets;
		}

		/// <summary>
		/// The selected frames as clipboard xml: a Frames element whose time is the earliest frame
		/// time, holding a Scripts element for script frames and a Sprite element per sprite.
		/// </summary>
		public string GetSelectedXml()
		{
			int StartTime = int.MaxValue;
			HCStringBuilder Scripts = new HCStringBuilder();
			List<Sprite> Sprites = new List<Sprite>();
			Dictionary<Sprite, HCStringBuilder> SpriteFrames = new Dictionary<Sprite, HCStringBuilder>();
			for (int i = 0; i < MyFrames.Count; i++)
			{
				ITimelineFrame Frame = MyFrames[i];
				if (Frame.Time < StartTime) { StartTime = Frame.Time; }
				if (Frame.IsScript || Frame.Parent == null)
				{
					Scripts.Append(Frame.ToXml());
				}
				else
				{
					if (!SpriteFrames.ContainsKey(Frame.Parent))
					{
						Sprites.Add(Frame.Parent);
						SpriteFrames.Add(Frame.Parent, new HCStringBuilder());
					}
					SpriteFrames[Frame.Parent].Append(Frame.ToXml());
				}
			}
			if (StartTime == int.MaxValue) { StartTime = 0; }

			HCStringBuilder Ret = new HCStringBuilder();
			Ret.Append("<Frames time=\"" + StartTime + "\">\r\n");
			if (Scripts.Length > 0)
			{
				Ret.Append("\t<Scripts>\r\n" + Scripts.ToString() + "\t</Scripts>\r\n");
			}
			for (int i = 0; i < Sprites.Count; i++)
			{
				Ret.Append("\t<Sprite item=\"" + Tools.XmlEncode(Sprites[i].ItemName) + "\">\r\n" + SpriteFrames[Sprites[i]].ToString() + "\t</Sprite>\r\n");
			}
			Ret.Append("</Frames>\r\n");
			return Ret.ToString();
		}
	}
}
