/*
 * Edits XML text kept in XMLSource properties of an owner object, one property (called an event
 * here) at a time, with a variable bar above a multiline XML text box. When SetXML, SetEvent or
 * the bar's menu switches owner or event, the box text is first written back into the current
 * property as a new XMLSource and the caret position is saved. Then the new property's text is
 * loaded, along with its own undo history and caret position, both kept per owner and per property
 * name. Losing focus also writes the text back, and GlobalChange notices reload the box when the
 * same property changes elsewhere. Search counts case-insensitive matches and ShowSearch selects
 * one of them.
 */
using LordaNo.Controls;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LordaNo.Forms
{
    /// <summary>
    /// Most members reflect on MyOwner, so an owner must be set through SetXML or SetEvent before
    /// an event is loaded or written back.
    /// </summary>
    public class XMLTab : MultiTabControl
    {
        /// <summary>
        /// Object whose XMLSource properties are edited; it is also the outer key of MyHistory and
        /// MyPositions.
        /// </summary>
        private object MyOwner;
        private string MyOwnerName;
        /// <summary>
        /// Name of the property currently shown in MyValue; while it is null, the write-back paths
        /// skip their work.
        /// </summary>
        private string MyEvent;
        /// <summary>
        /// Lower-cased query from the last non-empty Search, reused by ShowSearch.
        /// </summary>
        private string MySearchValue;
        /// <summary>
        /// Undo histories keyed by owner and then by property name, so going back to a property
        /// restores its undo state.
        /// </summary>
        private System.Collections.Generic.Dictionary<object, Dictionary<string, TextHistory>> MyHistory = new System.Collections.Generic.Dictionary<object, Dictionary<string, TextHistory>>();
        /// <summary>
        /// Caret positions keyed the same way; each value is the int[] read from and given to
        /// MyValue.CurrentPosition.
        /// </summary>
        private System.Collections.Generic.Dictionary<object, Dictionary<string, int[]>> MyPositions = new System.Collections.Generic.Dictionary<object, Dictionary<string, int[]>>();
        private HCTextBox MyValue = new HCTextBox();
        private CSSVariableList MyVariableList = new CSSVariableList();
        public XMLTab()
        {
            MyVariableList.OnShowOtherEventsMenu += new PeldeLia.BoolObjectObject(MyVariableList_OnShowOtherEventsMenu);
            Controls.Add(MyVariableList);
            Controls.Add(MyValue);
            MyValue.Multiline = true;
            MyValue.ParseType = TextBoxParseTypes.XML;
            MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
            MyValue.TextChanged += new PeldeLia.VObject(MyValue_TextChanged);
            MyValue.LostFocus += new PeldeLia.VObject(MyValue_LostFocus);
            // AllowTabbing is always the opposite of the box's AllowTab, and
            // GlobalChange_OnValueChanged refreshes both when the AllowTab setting changes.
            AllowTabbing = !MyValue.AllowTab;
            GlobalChange.OnValueChanged += new PeldeLia.VObjectString(GlobalChange_OnValueChanged);
            MyValue.Focus();
            MyValue.ForceEmptyLine();
            Tools.Track(Tools.PlatformCode + "XML");
            Art.OnInterfaceSizeChanged += new PeldeLia.VEmpty(Art_OnInterfaceSizeChanged);
        }
        /// <summary>
        /// Returns the history for the current owner and event, creating and storing an empty one
        /// (and the owner's inner dictionary) on first use, so later calls return the same
        /// instance; MyEvent must be non-null because Dictionary rejects null keys.
        /// </summary>
        private TextHistory GetHistory()
        {
            Dictionary<string, TextHistory> EventsHistory = null;
            if (MyHistory.ContainsKey(MyOwner))
            {
                EventsHistory = MyHistory[MyOwner];
            }
            else
            {
                EventsHistory = new Dictionary<string, TextHistory>();
                MyHistory.Add(MyOwner, EventsHistory);
            }
            if (EventsHistory.ContainsKey(MyEvent))
            {
                return EventsHistory[MyEvent];
            }
            TextHistory History = new TextHistory();
            EventsHistory.Add(MyEvent, History);
            return History;
        }
        /// <summary>
        /// Drops every undo history and forgets the current event, so the next switch writes
        /// nothing back; MyPositions and MyOwner are kept.
        /// </summary>
        public override void Clear()
        {
            MyHistory.Clear();
            MyEvent = null;
        }
        /// <summary>
        /// Same lookup as GetHistory but for caret positions; a property never visited gets a new
        /// zeroed int[3], which is stored so the caret starts at zero.
        /// </summary>
        private int[] GetPosition()
        {
            Dictionary<string, int[]> EventsPositions = null;
            if (MyPositions.ContainsKey(MyOwner))
            {
                EventsPositions = MyPositions[MyOwner];
            }
            else
            {
                EventsPositions = new Dictionary<string, int[]>();
                MyPositions.Add(MyOwner, EventsPositions);
            }
            if (EventsPositions.ContainsKey(MyEvent))
            {
                return EventsPositions[MyEvent];
            }
            int[] P = new int[3];
            EventsPositions.Add(MyEvent, P);
            return P;
        }
        /// <summary>
        /// Stores the given array as is, replacing any earlier entry for this owner and event.
        /// </summary>
        private void SetPosition(int[] NewPos)
        {
            Dictionary<string, int[]> EventsPositions = null;
            if (MyPositions.ContainsKey(MyOwner))
            {
                EventsPositions = MyPositions[MyOwner];
            }
            else
            {
                EventsPositions = new Dictionary<string, int[]>();
                MyPositions.Add(MyOwner, EventsPositions);
            }
            if (EventsPositions.ContainsKey(MyEvent))
            {
                EventsPositions[MyEvent] = NewPos;
            }
            else
            {
                EventsPositions.Add(MyEvent, NewPos);
            }
        }
        /// <summary>
        /// MyOwner is assigned before SetNewEvent because SetNewEvent reflects on it to read the
        /// new property.
        /// </summary>
        protected void SetXML(object NewOwner, string NewOwnerName, string NewEvent)
        {
            MyOwnerName = NewOwnerName;
            MyOwner = NewOwner;
            SetNewEvent(NewEvent);
        }
        /// <summary>
        /// Only the name shown in the bar changes; the history and position tables are keyed by the
        /// owner object, not its name, so they need no update.
        /// </summary>
        public override void Rename(string OldName, string NewName)
        {
            if (!string.IsNullOrEmpty(MyOwnerName))
            {
                if (MyOwnerName == OldName)
                {
                    MyOwnerName = NewName;
                    MyVariableList.Text = MyOwnerName + " : " + Lang.Parse("~" + MyEvent);
                }
            }
        }
        /// <summary>
        /// Any edit marks the document unsaved through the global Saved flag.
        /// </summary>
        void MyValue_TextChanged(object Value)
        {
            GlobalChange.Set("Saved", false);
        }
        /// <summary>
        /// Saves the current property back into the old owner before switching, then clears MyEvent
        /// so that SetNewEvent does not write the same text again into the new owner.
        /// </summary>
        public void SetEvent(object NewOwner, string NewOwnerName, string NewEvent)
        {
            if (MyOwner != null)
            {
                System.Type T = MyOwner.GetType();
                if (MyEvent != null)
                {
                    // The box gets a throwaway history before its text is replaced, so the stored
                    // history of the old property is no longer attached to the box.
                    MyValue.History = new TextHistory();
                    T.GetProperty(MyEvent).SetValue(MyOwner, new XMLSource(MyValue.Text), null);
                    SetPosition(MyValue.CurrentPosition);
                    MyEvent = null;
                }
            }
            MyOwnerName = NewOwnerName;
            MyOwner = NewOwner;
            SetNewEvent(NewEvent);
        }
        /// <summary>
        /// Writes the box text into the current property whenever focus leaves, so the owner stays
        /// current without switching events.
        /// </summary>
        void MyValue_LostFocus(object Value)
        {
            if (MyEvent != null)
            {
                System.Type T = MyOwner.GetType();
                T.GetProperty(MyEvent).SetValue(MyOwner, new XMLSource(MyValue.Text), null);
            }
        }
        /// <summary>
        /// NewId is the property name carried as the menu item's id; choosing the property already
        /// shown does nothing, which avoids a write-back and reload.
        /// </summary>
        void OnOtherEventsMenuPress(object Sender, string NewId)
        {
            if (NewId != MyEvent)
            {
                SetNewEvent(NewId);
            }
        }
        /// <summary>
        /// Order matters: the old property's text and caret are saved while MyEvent still names it,
        /// then MyEvent changes and the new text, history and caret are loaded, with the caret
        /// restored only after its text is in place.
        /// </summary>
        private void SetNewEvent(string NewId)
        {
            System.Type T = MyOwner.GetType();
            if (MyEvent != null)
            {
                MyValue.History = new TextHistory();
                T.GetProperty(MyEvent).SetValue(MyOwner, new XMLSource(MyValue.Text), null);
                SetPosition(MyValue.CurrentPosition);
            }
            MyEvent = NewId;
            PropertyInfo P = T.GetProperty(MyEvent);
            // The text comes from ToString of the property value, so that value must be non-null.
            MyValue.Text = P.GetValue(MyOwner, null).ToString();
            MyValue.History = GetHistory();
            MyValue.CurrentPosition = GetPosition();
            MyValue.Focus();
            // Variable Bar
            if (string.IsNullOrEmpty(MyOwnerName))
            {
                MyVariableList.Text = Lang.Parse("~" + MyEvent);
            }
            else
            {
                MyVariableList.Text = MyOwnerName + " : " + Lang.Parse("~" + MyEvent);
            }
        }
        /// <summary>
        /// Fills the bar's menu with the owner's properties that are marked Editable, are not newer
        /// than the running major version (unless on a debug PC), are of type XMLSource and meet
        /// their Requires conditions; returns true only if at least one item was added.
        /// </summary>
        private bool MyVariableList_OnShowOtherEventsMenu(object Value1, object Value2)
        {
            PopupMenu Menu = (PopupMenu)Value2;
            Menu.Clear();
            List<string> Events = new System.Collections.Generic.List<string>();
            if (MyOwner != null)
            {
                System.Type T = MyOwner.GetType();
                PropertyInfo[] Properties = T.GetProperties();
                for (int a = 0; a < Properties.Length; a++)
                {
                    EditableAttribute[] E = (EditableAttribute[])Properties[a].GetCustomAttributes(typeof(EditableAttribute), true);
                    if (E.Length > 0)
                    {
                        if (E[0].Version <= Tools.Version.Major || Tools.IsDebugPC)
                        {
                            // The type is matched by comparing its full name as a string.
                            if (Properties[a].PropertyType.ToString() == "LordaNo.CustomValues.XMLSource")
                            {
                                if (CheckRequires(E[0].Requires, E[0].RequiresValue))
                                {
                                    Events.Add(Properties[a].Name);
                                }
                            }
                        }
                    }
                }
            }
            if (Events.Count > 0)
            {
                bool b;
                // Case-insensitive bubble sort that repeats passes until one makes no swap; for
                // example, [b, A, c] becomes [A, b, c] in the first pass, and the second pass
                // swaps nothing and ends.
                do
                {
                    b = false;
                    for (int a = 0; a < Events.Count - 1; a++)
                    {
                        if (string.Compare(Events[a], Events[a + 1], true) > 0)
                        {
                            string S = Events[a];
                            Events[a] = Events[a + 1];
                            Events[a + 1] = S;
                            b = true;
                        }
                    }
                } while (b);
                for (int a = 0; a < Events.Count; a++)
                {
                    if (!string.IsNullOrEmpty(MyOwnerName))
                    {
                        // The caption uses Lang.Get on the property name, unlike the "~" parse
                        // used for the bar text; the id carries the name back to
                        // OnOtherEventsMenuPress.
                        Menu.AddItem(new PeldeLia.Menus.HCMenuItem(MyOwnerName + " : " + Lang.Get(Events[a]), Events[a], null, new PeldeLia.VObjectString(OnOtherEventsMenuPress)));
                    }
                    else
                    {
                        Menu.AddItem(new PeldeLia.Menus.HCMenuItem(Lang.Get(Events[a]), Events[a], null, new PeldeLia.VObjectString(OnOtherEventsMenuPress)));
                    }
                }
            }
            return (Events.Count > 0);
        }
        /// <summary>
        /// Requirements names bool properties of the owner that must be true, or false when the
        /// name starts with "!". ValueRequirements is a flat list of name/value pairs compared with
        /// the property's ToString, where a leading "!" on the value means it must differ; for
        /// example, {"Mode", "!None"} fails when Mode reads "None". Any failed check returns false,
        /// and null or empty arrays pass.
        /// </summary>
        private bool CheckRequires(string[] Requirements, string[] ValueRequirements)
        {
            PropertyInfo p;
            if (Requirements != null)
            {
                if (Requirements.Length > 0)
                {
                    for (int a = 0; a < Requirements.Length; a++)
                    {
                        if (Requirements[a].StartsWith("!"))
                        {
                            p = MyOwner.GetType().GetProperty(Requirements[a].Substring(1));
                            if ((bool)p.GetValue(MyOwner, null))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            p = MyOwner.GetType().GetProperty(Requirements[a]);
                            if (!(bool)p.GetValue(MyOwner, null))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            if (ValueRequirements != null)
            {
                if (ValueRequirements.Length > 0)
                {
                    // Steps by two because entries come as name, value pairs.
                    for (int a = 0; a < ValueRequirements.Length; a += 2)
                    {
                        p = MyOwner.GetType().GetProperty(ValueRequirements[a]);
                        if (ValueRequirements[a + 1].StartsWith("!"))
                        {
                            if (p.GetValue(MyOwner, null).ToString() == ValueRequirements[a + 1].Substring(1))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (p.GetValue(MyOwner, null).ToString() != ValueRequirements[a + 1])
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Counts case-insensitive matches, overlapping ones included, because each new search
        /// starts one character after the previous hit: "aa" in "aaa" hits at 0 and 1, giving 2. An
        /// empty query returns 0 and keeps the previous MySearchValue.
        /// </summary>
        public override int Search(string Query)
        {
            if (string.IsNullOrEmpty(Query))
            {
                return 0;
            }
            int a = 0;
            string S = MyValue.Text.ToLower();
            Query = Query.ToLower();
            MySearchValue = Query;
            int i = -1;
            List<int> Values = new List<int>();
            do
            {
                i = S.IndexOf(Query, a);
                if (i > -1)
                {
                    Values.Add(i);
                    a = i + 1;
                }
            }
            while (i > -1);
            return Values.Count;
        }
        /// <summary>
        /// Index is 1-based: it walks matches the same way Search does and selects the Index-th
        /// one; an Index of 0 or above the match count selects nothing.
        /// </summary>
        public override void ShowSearch(int Index)
        {
            if (string.IsNullOrEmpty(MySearchValue))
            {
                return;
            }
            int a = 0;
            string S = MyValue.Text.ToLower();
            int i = -1;
            int l = 0;
            do
            {
                i = S.IndexOf(MySearchValue, a);
                if (i > -1)
                {
                    l++;
                    if (l == Index)
                    {
                        MyValue.Focus();
                        MyValue.SelectionStart = i;
                        MyValue.SelectionLength = MySearchValue.Length;
                        break;
                    }
                    a = i + 1;
                }
            }
            while (i > -1);
        }
        /// <summary>
        /// When the shown property changed elsewhere and differs from the box, it reloads the text
        /// and keeps the caret, clamped to the new length; for example, caret 50 in text shrunk to
        /// 30 characters moves to 30.
        /// </summary>
        void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            if (MyEvent != null && Value1 == MyOwner && Value2 == MyEvent)
            {
                System.Type T = MyOwner.GetType();
                XMLSource X = (XMLSource)T.GetProperty(MyEvent).GetValue(MyOwner, null);
                // Equal text is left alone, so the caret is not disturbed.
                if (X.Value != MyValue.Text)
                {
                    int a = MyValue.SelectionStart;
                    MyValue.Text = X.Value;
                    if (a > MyValue.Text.Length)
                    {
                        a = MyValue.Text.Length;
                    }
                    MyValue.SelectionStart = a;
                }
            }
            else if (Value2 == "AllowTab")
            {
                MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
                AllowTabbing = !MyValue.AllowTab;
            }
        }
        void Art_OnInterfaceSizeChanged()
        {
            OnResize();
        }
        /// <summary>
        /// Only the ids "Indent" and "Unindent" act on the text; any other id changes nothing.
        /// </summary>
        public override void OnToolBarSelect(object Value1, string NewId)
        {
            Rendering = false;
            switch (NewId)
            {
                case "Indent":
                    MyValue.Indent();
                    break;
                case "Unindent":
                    MyValue.Unindent();
                    break;
            }
            Rendering = true;
        }
        /// <summary>
        /// A new XMLSource snapshot of the box text; reading it writes nothing to the owner.
        /// </summary>
        public XMLSource XML
        {
            get
            {
                return new XMLSource(MyValue.Text);
            }
        }
        /// <summary>
        /// The bar takes a strip of Art.MenuItemHeight at the top and the text box fills the rest,
        /// so the layout is also rerun when the interface size changes.
        /// </summary>
        protected override void OnResize()
        {
            Rendering = false;
            MyVariableList.Bounds = new HCRectangle(0, 0, Width, Art.MenuItemHeight);
            MyValue.Bounds = new HCRectangle(0, Art.MenuItemHeight, Width, Height - Art.MenuItemHeight);
            Rendering = true;
        }
    }
}
