/*
 * Edits CSS-valued properties of an owner object through reflection, using a multiline text box
 * with a header strip above it. The owner object and one of its property names (the "event")
 * choose what is shown. Switching owner or property writes the editor text back into the old
 * property as a new CSS value and stores the caret. It then loads the new property's text, plus an
 * undo history and caret position kept per owner and per property name. The header button fills a
 * sorted menu of the owner's other editable CSS properties, and a global change notification
 * reloads the text when the loaded property is changed elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PeldeLia;
using PeldeLia.Menus;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Controls;
using LordaNo.CustomValues;

namespace LordaNo.Forms
{
    /// <summary>
    /// MyOwner and MyEvent must be set through SetCSS or SetEvent before most members work, because
    /// both serve as dictionary keys and reflection targets.
    /// </summary>
    public class CSSTab : MultiTabControl
    {
        /// <summary>
        /// Object whose CSS properties are edited; it is the first key into MyHistory and
        /// MyPositions, so those maps group entries by this object's own equality.
        /// </summary>
        private object MyOwner;
        /// <summary>
        /// Display prefix for the header and menu entries; when it is empty, only the translated
        /// property name is shown.
        /// </summary>
        private string MyOwnerName;
        /// <summary>
        /// Name of the property now in the editor; null means nothing is loaded, which makes
        /// SetNewEvent skip the write-back of the editor text.
        /// </summary>
        private string MyEvent;
        /// <summary>
        /// Undo histories keyed by owner, then by property name, so returning to a property
        /// restores its own undo stack; GetHistory creates entries on first use.
        /// </summary>
        private Dictionary<object, Dictionary<string, TextHistory>> MyHistory = new Dictionary<object, Dictionary<string, TextHistory>>();
        /// <summary>
        /// Caret positions keyed the same way, stored as the int arrays the text box exchanges
        /// through CurrentPosition.
        /// </summary>
        private Dictionary<object, Dictionary<string, int[]>> MyPositions = new Dictionary<object, Dictionary<string, int[]>>();
        private HCTextBox MyValue = new HCTextBox();
        private CSSVariableList MyVariableList = new CSSVariableList();
        /// <summary>
        /// Lowercased query from the last non-empty Search call, which ShowSearch scans for again.
        /// </summary>
        private string MySearchValue;

        /// <summary>
        /// Sets AllowTabbing to the inverse of the editor's AllowTab setting, so when the editor
        /// takes the Tab key, the container does not also use it to move focus.
        /// </summary>
        public CSSTab()
		{
            MyVariableList.OnShowOtherEventsMenu += new BoolObjectObject(MyVariableList_OnShowOtherEventsMenu);
            Controls.Add(MyVariableList);
            Controls.Add(MyValue);
            MyValue.Multiline = true;
            MyValue.ParseType = TextBoxParseTypes.CSS;
            MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
            MyValue.TextChanged += new VObject(MyValue_TextChanged);
            MyValue.LostFocus += new VObject(MyValue_LostFocus);
            AllowTabbing = !MyValue.AllowTab;
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
            MyValue.Focus();
            MyValue.ForceEmptyLine();
            Tools.Track(Tools.PlatformCode + "CSS");
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        /// <summary>
        /// Gets the current text history.
        /// </summary>
        private TextHistory GetHistory()
        {
            // Two-level lookup that adds missing levels: an empty map for a new owner, then a new
            // TextHistory under MyEvent. Later calls for the same owner and property return that
            // same instance. Both keys must be non-null, because Dictionary rejects null keys.
            Dictionary<string, TextHistory> H = null;
            if (MyHistory.ContainsKey(MyOwner))
                H = MyHistory[MyOwner];
            else
            {
                H = new Dictionary<string, TextHistory>();
                MyHistory.Add(MyOwner, H);
            }
            if (H.ContainsKey(MyEvent))
                return H[MyEvent];
            TextHistory N = new TextHistory();
            H.Add(MyEvent, N);
            return N;
        }
        /// <summary>
        /// Clears the entire history.
        /// </summary>
        public override void Clear()
        {
            // Drops every undo history and unloads the current property; caret positions and the
            // owner are kept, and the next SetNewEvent writes nothing back because MyEvent is
            // null.
            MyHistory.Clear();
            MyEvent = null;
        }
        /// <summary>
        /// Gets the position of the current cursors.
        /// </summary>
        private int[] GetPosition()
        {
            // Same lazy two-level lookup as GetHistory; a property not seen before gets a zeroed
            // three-element array, stored so that SetPosition later replaces it.
            Dictionary<string, int[]> P = null;
            if (MyPositions.ContainsKey(MyOwner))
                P = MyPositions[MyOwner];
            else
            {
                P = new Dictionary<string, int[]>();
                MyPositions.Add(MyOwner, P);
            }
            if (P.ContainsKey(MyEvent))
                return P[MyEvent];
            int[] N = new int[3];
            P.Add(MyEvent, N);
            return N;
        }
        /// <summary>
        /// Sets the position
        /// </summary>
        private void SetPosition(int[] NewPos)
        {
            // Stores the given array reference itself, replacing any earlier entry for this owner
            // and property.
            Dictionary<string, int[]> P = null;
            if (MyPositions.ContainsKey(MyOwner))
                P = MyPositions[MyOwner];
            else
            {
                P = new Dictionary<string, int[]>();
                MyPositions.Add(MyOwner, P);
            }
            if (P.ContainsKey(MyEvent))
                P[MyEvent] = NewPos;
            else
                P.Add(MyEvent, NewPos);
        }
        /// <summary>
        /// Sets an initial CSS.
        /// </summary>
        protected void SetCSS(object NewOwner, string NewOwnerName, string NewEvent)
        {
            // The owner fields change before SetNewEvent runs, so if a property is already loaded,
            // its text is written to the property of the same name on NewOwner; SetEvent is the
            // variant that saves to the previous owner first.
            MyOwnerName = NewOwnerName;
            MyOwner = NewOwner;
            SetNewEvent(NewEvent);
        }
        /// <summary>
        /// Renames the values.
        /// </summary>
        public override void Rename(string OldName, string NewName)
        {
            // Only the display name changes, and only when the current owner name equals OldName;
            // the header is rebuilt in the same "owner : property" form SetNewEvent uses.
            if (!string.IsNullOrEmpty(MyOwnerName))
                if (MyOwnerName == OldName)
                {
                    MyOwnerName = NewName;
                    MyVariableList.Text = MyOwnerName + " : " + Lang.Parse("~" + MyEvent);
                }
        }
        /// <summary>
        /// Fires when text has changed.
        /// </summary>
        private void MyValue_TextChanged(object Value)
        {
            // Any edit clears the global Saved flag; the owner's property itself is updated only
            // on focus loss or when switching property.
            GlobalChange.Set("Saved", false);
        }
        /// <summary>
        /// Sets the current owner and event.
        /// </summary>
        public void SetEvent(object NewOwner, string NewOwnerName, string NewEvent)
        {
            // Saves the text into the previous owner's property before switching, so edits land on
            // the object they were made on. MyEvent is then cleared, so the SetNewEvent call below
            // does not write the same text again, now onto NewOwner.
            if (MyOwner != null)
            {
                Type MyType = MyOwner.GetType();
                if (MyEvent != null)
                {
                    MyValue.History = new TextHistory();
                    MyType.GetProperty(MyEvent).SetValue(MyOwner, new LordaNo.CustomValues.CSS(MyValue.Text), null);
                    SetPosition(MyValue.CurrentPosition);
                    MyEvent = null;
                }
            }
            MyOwnerName = NewOwnerName;
            MyOwner = NewOwner;
            SetNewEvent(NewEvent);
        }
        /// <summary>
        /// Updates control on lost focus.
        /// </summary>
        private void MyValue_LostFocus(object Value)
        {
            // Writes the editor text back as a new CSS value each time the editor loses focus
            // while a property is loaded.
            if (MyEvent != null)
                MyOwner.GetType().GetProperty(MyEvent).SetValue(MyOwner, new LordaNo.CustomValues.CSS(MyValue.Text), null);
        }
        /// <summary>
        /// Fires when another type has been selected.
        /// </summary>
        private void OnOtherEventsMenuPress(object Sender, string NewId)
        {
            // Picking the property already shown does nothing, which avoids writing back and
            // reloading the same text.
            if (NewId != MyEvent)
                SetNewEvent(NewId);
        }
        /// <summary>
        /// Sets a new event.
        /// </summary>
        private void SetNewEvent(string NewId)
        {
            // Order matters. The old property is saved and its caret stored while MyEvent still
            // names it. Only then does MyEvent move to NewId, and the text, history and caret for
            // the new property are loaded. The text comes from the property value's ToString.
            Type MyType = MyOwner.GetType();
            if (MyEvent != null)
            {
                MyValue.History = new TextHistory();
                MyType.GetProperty(MyEvent).SetValue(MyOwner, new LordaNo.CustomValues.CSS(MyValue.Text), null);
                SetPosition(MyValue.CurrentPosition);
            }
            MyEvent = NewId;
            PropertyInfo MyPro = MyType.GetProperty(MyEvent);
            MyValue.Text = MyPro.GetValue(MyOwner, null).ToString();
            MyValue.History = GetHistory();
            MyValue.CurrentPosition = GetPosition();
            MyValue.Focus();
            // Header reads "owner : translated property", or just the translated property name
            // when no owner name is set.
            if (string.IsNullOrEmpty(MyOwnerName))
                MyVariableList.Text = Lang.Parse("~" + MyEvent);
            else MyVariableList.Text = MyOwnerName + " : " + Lang.Parse("~" + MyEvent);
        }
        /// <summary>
        /// Fires when showing the other events menu.
        /// </summary>
        private bool MyVariableList_OnShowOtherEventsMenu(object Value1, object Value2)
        {
            // Value2 is the popup menu to fill; it is cleared and rebuilt on every opening, so the
            // entries follow the owner's current flag and value properties.
            PopupMenu MyMenu = (PopupMenu)Value2;
            MyMenu.Clear();
            List<string> AvailableTypes = new List<string>();
            if (MyOwner != null)
            {
                Type MyType = MyOwner.GetType();
                PropertyInfo[] Properties = MyType.GetProperties();
                foreach (PropertyInfo Property in Properties)
                {
                    // Only properties with EditableAttribute are considered, inherited ones
                    // included; the first such attribute found decides.
                    object[] Attributes = Property.GetCustomAttributes(typeof(EditableAttribute), true);
                    if (Attributes.Length > 0)
                    {
                        EditableAttribute Attribute = (EditableAttribute)Attributes[0];
                        // Offered when the attribute's Version is not above the running major
                        // version (or always on a debug PC), the property type's full name is
                        // exactly LordaNo.CustomValues.CSS, and CheckRequires passes.
                        if (Attribute.Version <= Tools.Version.Major || Tools.IsDebugPC)
                        {
                            if (Property.PropertyType.ToString() == "LordaNo.CustomValues.CSS")
                                if (CheckRequires(Attribute.Requires, Attribute.RequiresValue))
                                    AvailableTypes.Add(Property.Name);
                        }
                    }
                }
            }
            if (AvailableTypes.Count > 0)
            {
                // Case-insensitive bubble sort that repeats passes until one makes no swap; for
                // example [margin, Border, color] becomes [Border, color, margin] after one
                // swapping pass and one clean pass.
                bool HasSwapped = false;
                do
                {
                    HasSwapped = false;
                    for (int i = 0; i < AvailableTypes.Count - 1; i++)
                    {
                        if (string.Compare(AvailableTypes[i], AvailableTypes[i + 1], true) > 0)
                        {
                            string Swap = AvailableTypes[i];
                            AvailableTypes[i] = AvailableTypes[i + 1];
                            AvailableTypes[i + 1] = Swap;
                            HasSwapped = true;
                        }
                    }
                } while (HasSwapped);
                // Each item's id is the raw property name, which OnOtherEventsMenuPress receives
                // as NewId.
                for (int i = 0; i < AvailableTypes.Count; i++)
                {
                    if (!string.IsNullOrEmpty(MyOwnerName))
                        MyMenu.AddItem(new HCMenuItem(MyOwnerName + " : " + Lang.Get(AvailableTypes[i]), AvailableTypes[i], null, new VObjectString(OnOtherEventsMenuPress)));
                    else MyMenu.AddItem(new HCMenuItem(Lang.Get(AvailableTypes[i]), AvailableTypes[i], null, new VObjectString(OnOtherEventsMenuPress)));
                }
            }
            // The result says whether the menu has any items; CSSVariableList passes it back as
            // the answer to the button's menu request.
            return AvailableTypes.Count > 0;
        }
        /// <summary>
        /// Checks if the requirements are met.
        /// </summary>
        private bool CheckRequires(string[] Requirements, string[] ValueRequirements)
        {
            // Requirements names boolean properties of the owner that must be true, or false when
            // the name starts with "!". The first failing check returns false; null or empty lists
            // pass.
            if (Requirements != null)
                if (Requirements.Length > 0)
                {
                    for (int i = 0; i < Requirements.Length; i++)
                    {
                        if (Requirements[i].StartsWith("!"))
                        {
                            PropertyInfo BoolProperty = MyOwner.GetType().GetProperty(Requirements[i].Substring(1));
                            if ((bool)BoolProperty.GetValue(MyOwner, null))
                                return false;
                        }
                        else
                        {
                            PropertyInfo BoolProperty = MyOwner.GetType().GetProperty(Requirements[i]);
                            if (!(bool)BoolProperty.GetValue(MyOwner, null))
                                return false;
                        }
                    }
                }
            // ValueRequirements is a flat list of property-name and expected-value pairs, compared
            // by ToString, so it must hold an even number of entries.
            if (ValueRequirements != null)
                if (ValueRequirements.Length > 0)
                {
                    for (int i = 0; i < ValueRequirements.Length; i += 2)
                    {
                        PropertyInfo ValueProperty = MyOwner.GetType().GetProperty(ValueRequirements[i]);
                        // A "!" prefix on the expected value means the property must differ from
                        // it; for example the pair Mode, !None fails only when Mode's ToString is
                        // "None".
                        if (ValueRequirements[i + 1].StartsWith("!"))
                        {
                            if (ValueProperty.GetValue(MyOwner, null).ToString() == ValueRequirements[i + 1].Substring(1))
                                return false;
                        }
                        else if (ValueProperty.GetValue(MyOwner, null).ToString() != ValueRequirements[i + 1])
                            return false;
                    }
                }
            return true;
        }
        /// <summary>
        /// Searches in editor.
        /// </summary>
        public override int Search(string Query)
        {
            // Counts case-insensitive matches and returns the count. An empty query returns 0
            // without replacing the stored query.
            if (string.IsNullOrEmpty(Query)) return 0;
            int Start = 0;
            string Original = MyValue.Text.ToLower();
            Query = Query.ToLower();
            MySearchValue = Query;
            int Index = -1;
            List<int> Indexes = new List<int>();
            do
            {
                Index = Original.IndexOf(Query, Start);
                if (Index > -1)
                {
                    Indexes.Add(Index);
                    // Restarting one character after each hit counts overlapping matches: "aa" in
                    // "aaa" is found at 0 and 1, giving 2.
                    Start = Index + 1;
                }
            } while (Index > -1);
            return Indexes.Count;
        }
        /// <summary>
        /// Fires when a search result has been selected.
        /// </summary>
        public override void ShowSearch(int Index)
        {
            // Index is one-based. This repeats Search's overlapping scan and selects the Index-th
            // match. An Index below 1 or above the match count selects nothing.
            if (string.IsNullOrEmpty(MySearchValue)) return;
            int Start = 0;
            string Original = MyValue.Text.ToLower();
            int Location = -1;
            int Count = 0;
            do
            {
                Location = Original.IndexOf(MySearchValue, Start);
                if (Location > -1)
                {
                    Count++;
                    if (Count == Index)
                    {
                        MyValue.Focus();
                        MyValue.SelectionStart = Location;
                        MyValue.SelectionLength = MySearchValue.Length;
                        break;
                    }
                    Start = Location + 1;
                }
            } while (Location > -1);
        }
        /// <summary>
        /// Global values changed.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            // Reloads only when the change names the loaded owner (by reference) and property, and
            // the stored CSS text differs from the editor's. This avoids resetting the caret after
            // the editor's own write-back.
            if (MyEvent != null && Value1 == MyOwner && Value2 == MyEvent)
            {
                Type MyType = MyOwner.GetType();
                LordaNo.CustomValues.CSS MyValue2 = (LordaNo.CustomValues.CSS)MyType.GetProperty(MyEvent).GetValue(MyOwner, null);
                if (MyValue2.Value != MyValue.Text)
                {
                    int Location = MyValue.SelectionStart;
                    MyValue.Text = MyValue2.Value;
                    // Keeps the caret where it was, clamped to the new length; a caret at 50 on a
                    // 30-character replacement ends at 30.
                    if (Location > MyValue.Text.Length) Location = MyValue.Text.Length;
                    MyValue.SelectionStart = Location;
                }
            }
            else if (Value2 == "AllowTab")
            {
                MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
                AllowTabbing = !MyValue.AllowTab;
            }
        }
        /// <summary>
        /// Fires when the interface size has changed.
        /// </summary>
        private void Art_OnInterfaceSizeChanged()
        {
            OnResize();
        }
        /// <summary>
        /// Called when the toolbar is pressed.
        /// </summary>
        public override void OnToolBarSelect(object Value1, string NewId)
        {
            // Rendering is off while the editor changes indentation and is turned back on
            // afterwards.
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
        /// Gets the CSS value.
        /// </summary>
        public LordaNo.CustomValues.CSS CSS { get { return new LordaNo.CustomValues.CSS(MyValue.Text); } }
        /// <summary>
        /// Fires when the control is being resized.
        /// </summary>
        protected override void OnResize()
        {
            // The header takes one menu-item height across the top and the editor fills the rest
            // of the height.
            Rendering = false;
            MyVariableList.Bounds = new HCRectangle(0, 0, Width, Art.MenuItemHeight);
            MyValue.Bounds = new HCRectangle(0, Art.MenuItemHeight, Width, Height - Art.MenuItemHeight);
            Rendering = true;
        }
    }
    /// <summary>
    /// Header strip: a square button at the left opens the properties menu, and Text is drawn to
    /// its right.
    /// </summary>
    internal class CSSVariableList : HCControl
    {
        /// <summary>
        /// Backing delegate for the OnShowOtherEventsMenu event.
        /// </summary>
        private BoolObjectObject OnShowOtherEventsMenuF = null;
        private PopupMenu MyOtherMenu = new PopupMenu();
        private PanelButton MyOtherEvents = new PanelButton();
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CSSVariableList()
        {
            ClipBounds = true;
            Controls.Add(MyOtherEvents);
            MyOtherEvents.Menu = MyOtherMenu;
            MyOtherEvents.OnShowMenu += new BoolObjectObject(MyOtherEvents_OnShowMenu);
            MyOtherEvents.Help = new LangText("~OtherProperties");
            MyOtherEvents.Symbol = Symbols.Right;
        }
        /// <summary>
        /// Fires when the other events menu is about to be shown.
        /// </summary>
        public event BoolObjectObject OnShowOtherEventsMenu
        {
            add { OnShowOtherEventsMenuF += value; }
            remove { OnShowOtherEventsMenuF -= value; }
        }
        /// <summary>
        /// Fires when the other events button has been pressed.
        /// </summary>
        private bool MyOtherEvents_OnShowMenu(object Value1, object Value2)
        {
            // Forwards the request with this control as sender and the menu as the second value;
            // with no subscriber the answer is false.
            if (OnShowOtherEventsMenuF != null)
                return OnShowOtherEventsMenuF(this, Value2);
            return false;
        }
        /// <summary>
        /// Fires when the control is being resized.
        /// </summary>
        protected override void OnResize()
        {
            // The button is a square one pixel in from the top-left, with sides two less than the
            // strip height.
            MyOtherEvents.Bounds = new HCRectangle(1, 1, Height - 2, Height - 2); 
        }
        /// <summary>
        /// Fires when the control is being rendered.
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            // The background colour index depends on whether the containing form has an Owner;
            // FindForm must return an HCBaseForm here.
            if (((HCBaseForm)FindForm()).Owner == null)
                e.Graphics.Clear(ArtColors.CurrentGUI.GetColor(220));
            else e.Graphics.Clear(ArtColors.CurrentGUI.GetColor(200)); 
            // Text starts just past the square button and is drawn at nine tenths of the normal
            // text height.
            Art.DrawTextInCenterLeft(e.Graphics, Text, Art.TextHeight * 0.9f, ArtColors.TextBrush, new HCRectangle(1 + Height, 1, Width - 2 - Height, Height - 2));
            base.OnRender(e);
        }
    }
}
