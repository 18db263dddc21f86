/*
 * Keeps one Scene's script frames in a list that is loaded from XML, copied, compared, edited and
 * written back out. Edits through AddFrame, RemoveFrame, AddItem, RemoveItem and Sort report to
 * GlobalChange under the name of what changed. LastTime reads the final entry, so it gives the end
 * of the timeline only after Sort has put the frames in time order.
 */
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
    public class FrameScripts : IUndoItemList
    {
        private Scene MyParent;
        private System.Collections.Generic.List<ScriptFrame> MyFrames = new System.Collections.Generic.List<ScriptFrame>();
        public FrameScripts(Scene NewParent)
        {
            MyParent = NewParent;
        }
        public FrameScripts(Scene NewParent, XmlNode N)
        {
            MyParent = NewParent;
            XmlNode SN = N.FirstChild;
            ScriptFrame Frame;
            // This starts at -1, so any first script whose time is not -1 is kept. A frame is
            // dropped only when its time equals that of the frame just kept: times 0, 5, 5, 3 load
            // as 0, 5, 3.
            int LastTime = -1;
            while (!(SN == null))
            {
                // Child names pass through StringToLower before the match, and children that do
                // not match are skipped.
                switch (PeldeLia.Tools.StringToLower(SN.Name))
                {
                    case "script":
                        Frame = new ScriptFrame(SN, this);

                        if ((Frame.Time != LastTime))
                        {
                            MyFrames.Add(Frame);
                            LastTime = Frame.Time;
                        }
                        break;
                }
                SN = SN.NextSibling;
            }
        }
        public FrameScripts(FrameScripts Copy, Scene NewParent)
        {
            MyParent = NewParent;
            for (int t = 0; (t < Copy.Count); t++)
            {
                MyFrames.Add(Copy[t].Duplicate(this));
            }
        }
        public ScriptFrame GetFirstScript()
        {
            if ((MyFrames.Count == 0))
            {
                return null;
            }
            return MyFrames[0];
        }
        /// <summary>
        /// The lists need the same count and a match at each index, so the same frames in another
        /// order do not match.
        /// </summary>
        public bool Match(FrameScripts OldSprite)
        {
            if ((MyFrames.Count != OldSprite.Count))
            {
                return false;
            }
            for (int t = 0; (t < MyFrames.Count); t++)
            {
                if (!MyFrames[t].Match(OldSprite[t]))
                {
                    return false;
                }
            }
            return true;
        }
        public object ParentItem
        {
            get { return MyParent; }
            set { MyParent = (Scene)value; }
        }
        public Scene Parent
        {
            get { return MyParent; }
        }
        public ScriptFrame this[int Index]
        {
            get { return MyFrames[Index]; }
        }

        public ISceneHolder FindHolder
        {
            get
            {
                if (((Parent != null)
                            && (Parent.Parent != null)))
                {
                    return Parent.Parent;
                }
                return null;
            }
        }
        /// <summary>
        /// This appends without sorting, so a frame earlier than the last one stays out of order
        /// until Sort runs.
        /// </summary>
        public void AddFrame(ScriptFrame NewFrame)
        {
            MyFrames.Add(NewFrame);
            GlobalChange.ChangeValue(this, "AddItem");
        }
        public void RemoveFrame(ScriptFrame NewFrame)
        {
            // Only the first occurrence is removed, and the change is reported even when the frame
            // was not in the list.
            MyFrames.Remove(NewFrame);
            GlobalChange.ChangeValue(this, "RemoveItem");
        }
        public bool HasFrame(int Time)
        {
            for (int t = 0; (t < MyFrames.Count); t++)
            {
                if ((MyFrames[t].Time == Time))
                {
                    return true;
                }
            }
            return false;
        }
        public FrameScripts Duplicate(Scene NewParent)
        {
            return new FrameScripts(this, NewParent);
        }
        /// <summary>
        /// This is a bubble sort that repeats passes until one makes no swap. Frames with equal
        /// times never swap, so they keep their order. For example, 4, 1, 3 becomes 1, 3, 4 in the
        /// first pass, and a second pass with no swaps ends the loop. "LastTime" is reported only
        /// when a swap happened.
        /// </summary>
        public void Sort()
        {
            ScriptFrame Box;
            bool Changed = false;
            bool Fixed = false;
            do
            {
                Changed = false;
                for (int t = 0; (t < (MyFrames.Count - 1)); t++)
                {
                    if ((MyFrames[t].Time > MyFrames[(t + 1)].Time))
                    {
                        Box = MyFrames[t];
                        MyFrames[t] = MyFrames[(t + 1)];
                        MyFrames[(t + 1)] = Box;
                        Changed = true;
                        Fixed = true;
                    }
                }
            }
            while (Changed);
            if (Fixed)
            {
                GlobalChange.ChangeValue(this, "LastTime");
            }
        }
        public int Count
        {
            get { return MyFrames.Count; }
        }
        /// <summary>
        /// This is one past the last entry's time, or 0 when the list is empty: frames at 0 and 9
        /// give 10.
        /// </summary>
        public int LastTime
        {
            get
            {
                if ((MyFrames.Count == 0))
                {
                    return 0;
                }
                return (MyFrames[(MyFrames.Count - 1)].Time + 1);
            }
        }
        private ISceneHolder FindMovie()
        {
            if ((Parent != null))
            {
                return Parent.Parent;
            }
            return null;
        }
        /// <summary>
        /// Indexes 0 to Count inclusive are accepted, and Count means append; any other index
        /// changes nothing and reports nothing. The new item becomes the selected frame of the
        /// holder FindMovie returns, which is null when there is no scene.
        /// </summary>
        public void AddItem(int Index, object NewItem)
        {
            if (((Index <= MyFrames.Count)
                        && (Index >= 0)))
            {
                MyFrames.Insert(Index, ((ScriptFrame)(NewItem)));
                LocalChange.Get(FindMovie()).SelectedFrame = ((ITimelineFrame)(NewItem));
                GlobalChange.ChangeValue(this, "AddItem");
            }
        }
        /// <summary>
        /// Only the first matching entry is removed and reported; an item not in the list changes
        /// nothing and reports nothing.
        /// </summary>
        public void RemoveItem(object NewItem)
        {
            for (int t = 0; (t < MyFrames.Count); t++)
            {
                if ((MyFrames[t] == ((ScriptFrame)(NewItem))))
                {
                    MyFrames.RemoveAt(t);
                    GlobalChange.ChangeValue(this, "RemoveItem");
                    break;
                }
            }
        }
        /// <summary>
        /// Each frame's own XML is written in list order inside a Scripts element. An empty list
        /// still yields both tags.
        /// </summary>
        public string ToXML()
        {
            HCStringBuilder Ss = new HCStringBuilder();
            Ss.Append("\t\t<Scripts>" + "\r\n");
            for (int t = 0; (t < MyFrames.Count); t++)
            {
                Ss.Append(MyFrames[t].ToXml());
            }
            Ss.Append("\t\t</Scripts>" + "\r\n");
            return Ss.ToString();
        }
    }
}
