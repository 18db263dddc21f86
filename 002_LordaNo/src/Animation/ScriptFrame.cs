/*
 * A timeline frame that carries only a script, an optional label and an integer time, plus a link
 * to its FrameScripts parent. Every position, angle, zoom, skew, opacity and visibility member
 * returns a fixed default and ignores assignments, so only Time, Label and Script carry state. It
 * loads from a node's time and label attributes and its inner text, and ToXml writes that same
 * shape back. Changes to the three real properties raise GlobalChange notifications.
 */
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
    public class ScriptFrame : ITimelineFrame
    {
        private int MyTime;
        private FrameScripts MyParent;

        public ScriptFrame(FrameScripts NewParent) { MyParent = NewParent; }

        /// <summary>
        /// N is indexed without a null check, so it must not be null. A missing time attribute
        /// leaves the time at 0.
        /// </summary>
        public ScriptFrame(XmlNode N, FrameScripts NewParent)
        {
            if (N["time"] != null) MyTime = Tools.ToInt(N["time"].Value);
            if (N["label"] != null) MyLabel = N["label"].Value;
            MyScript = new Script(N.InnerText);
            MyParent = NewParent;
        }

        public ScriptFrame(ScriptFrame Copy, FrameScripts NewParent)
        {
            MyTime = Copy.Time;
            MyLabel = Copy.Label;
            // Builds a new Script from the copied frame's text rather than reusing that frame's
            // Script object.
            MyScript = new Script(Copy.Script.Value);
            MyParent = NewParent;
        }

        public ScriptFrame Duplicate(FrameScripts NewParent) { return new ScriptFrame(this, NewParent); }

        /// <summary>
        /// Frames match only when time, label (by string value) and script (by the Script type's !=
        /// operator) are all equal.
        /// </summary>
        public bool Match(ScriptFrame OldFrame)
        {
            if (MyTime != OldFrame.Time) return false;
            if (MyLabel != OldFrame.Label) return false;
            if (MyScript != OldFrame.Script) return false;
            return true;
        }

        #region ITimelineFrame Members

        public bool IsScript { get { return true; } }

        private string MyLabel;
        private Script MyScript = new Script();

        [Editable(Help = "~ScriptFrameHelp")]
        public Script Script
        {
            get { return MyScript; }
            set
            {
                if (MyScript != value)
                {
                    MyScript = value;
                    GlobalChange.ChangeValue(this, "Script");
                }
            }
        }

        [Editable(Help = "~LabelHelp")]
        public string Label
        {
            get { return MyLabel; }
            set
            {
                if (MyLabel != value)
                {
                    MyLabel = value;
                    GlobalChange.ChangeValue(this, "Label");
                }
            }
        }

        /// <summary>
        /// This is an exact comparison of a double against the integer Time, so a frame at time 12
        /// is visible at 12.0 but not at 12.5.
        /// </summary>
        public bool IsVisibleAt(double MovieTime) { return MovieTime == Time; }

        #endregion

        #region ITimelineFrame Members


        public CenterBound CenterBounds
        {
            get { return new CenterBound(); }
            set { }
        }

        public bool Hidden { get { return false; } }
        public bool Locked { get { return false; } }

        public bool Transition
        {
            get { return false; }
            set { }
        }

        public bool Visible
        {
            get { return true; }
            set { }
        }

        public bool UseTimeline
        {
            get { return true; }
            set { }
        }

        public Degrees Angle
        {
            get { return new Degrees(); }
            set { }
        }

        public Degrees ActualAngle
        {
            get { return new Degrees(); }
            set { }
        }

        public Percent Opacity
        {
            get { return new Percent(); }
            set { }
        }

        public Sprite Parent { get { return null; } }

        #endregion

        #region ITimelineFrame Members

        public double X
        {
            get { return 0; }
            set { }
        }

        public double Y
        {
            get { return 0; }
            set { }
        }

        public double ZoomX
        {
            get { return 0; }
            set { }
        }

        public double ZoomY
        {
            get { return 0; }
            set { }
        }

        public double CAngle
        {
            get { return 0; }
            set { }
        }

        public double CRadius
        {
            get { return 0; }
            set { }
        }

        public Easing SkewX
        {
            get { return new Easing(); }
            set { }
        }

        public Easing SkewY
        {
            get { return new Easing(); }
            set { }
        }

        #endregion

        /// <summary>
        /// Walks two levels up, from FrameScripts to its Parent and then to that object's Parent.
        /// It returns null if either of the first two links is missing.
        /// </summary>
        public ISceneHolder FindHolder { get { return MyParent != null && MyParent.Parent != null ? MyParent.Parent.Parent : null; } }

        /// <summary>
        /// Unlike Label and Script, this setter notifies on every assignment, even when the value
        /// does not change.
        /// </summary>
        public int Time { get { return MyTime; } set { MyTime = value; GlobalChange.ChangeValue(this, "Time"); } }

        #region ITimelineFrame Members


        /// <summary>
        /// Example: Time 5, label "go" and script text "x" give a `&lt;Script time="5"
        /// label="go"&gt;x&lt;/Script&gt;` element, indented by three tabs and ending in "\r\n". An
        /// empty label is omitted and reads back as null. The constructor takes InnerText, so the
        /// XML-encoded script decodes on load.
        /// </summary>
        public string ToXml()
        {
            HCStringBuilder Builder = new HCStringBuilder();
            Builder.Append("\t\t\t<Script time=\"" + Time + "\"");
            if (!string.IsNullOrEmpty(Label))
                Builder.Append(" label=\"" + Tools.XmlEncode(MyLabel) + "\"");
            Builder.Append(">" + Tools.XmlEncode(MyScript.ToString()) + "</Script>\r\n");
            return Builder.ToString();
        }

        #endregion
    }
}
