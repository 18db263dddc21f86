/*
 * Holds the settings of a library item with no image data: scripts for click, release, mouse over
 * and mouse out, a tooltip, a folder and cursor choices. The XML constructor reads the attributes
 * that ToXml writes, and takes a "script" attribute as the click script when "onclick" is absent.
 * The setters report to GlobalChange: script setters report every assignment, while flag, text and
 * cursor setters report only real changes. In the editor it draws as a dashed red square and
 * previews as text only. Value is always null, and Dispose has nothing to release.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.CustomValues;
using LordaNo.Controls;

namespace LordaNo.Animation
{
    [Editable(ReadOnly = true)]
    public class HotSpot : ILibraryItem, IEditableObject, ICursorItem, IPropertyPreview
    {
        private string MyTooltip;
        private Script MyOnClick;
        private Script MyOnOver;
        private Script MyOnOut;
        private Script MyOnRelease;
        private bool MyUseMouseOver;
        private bool MyUseRelease;
        private string MyCustomCursor;
        private string MyFolder;
        /// <summary>
        /// The cursor defaults to CursorPointer rather than the enum's zero value. ToXml leaves out
        /// exactly this value, so a saved default reloads as the same cursor.
        /// </summary>
        private MovieCursors MyCursor = MovieCursors.CursorPointer;
        public HotSpot() { }
        /// <summary>
        /// Every attribute is optional. Missing ones leave the defaults: no scripts, both flags
        /// false, and the pointer cursor.
        /// </summary>
        public HotSpot(XmlNode N)
        {
            if (N["folder"] != null)
            {
                MyFolder = N["folder"].Value;
            }
            if (N["usemouseover"] != null)
            {
                // Convert.ToBoolean accepts "True" or "False" in any case. It throws on other
                // text, and that error is not caught here.
                MyUseMouseOver = Convert.ToBoolean(N["usemouseover"].Value);
            }
            if (N["userelease"] != null)
            {
                MyUseRelease = Convert.ToBoolean(N["userelease"].Value);
            }
            // When both attributes exist, "onclick" wins; "script" is read only when "onclick" is
            // absent.
            if (N["onclick"] != null)
            {
                MyOnClick = new Script(N["onclick"].Value);
            }
            else if (N["script"] != null)
            {
                MyOnClick = new Script(N["script"].Value);
            }
            if (N["onrelease"] != null)
            {
                MyOnRelease = new Script(N["onrelease"].Value);
            }
            if (N["onover"] != null)
            {
                MyOnOver = new Script(N["onover"].Value);
            }
            if (N["onout"] != null)
            {
                MyOnOut = new Script(N["onout"].Value);
            }
            if (N["tooltip"] != null)
            {
                MyTooltip = N["tooltip"].Value;
            }
            if (N["cursor"] != null)
            {
                try
                {
                    // An unknown name is swallowed by the empty catch, and the cursor stays
                    // CursorPointer.
                    MyCursor = (MovieCursors)(Enum.Parse(typeof(MovieCursors), N["cursor"].Value));
                }
                catch { }
            }
            if (N["customcursor"] != null)
            {
                MyCustomCursor = N["customcursor"].Value;
            }
        }
        /// <summary>
        /// Every setting is read through the public getters, including the four scripts and both
        /// flags.
        /// </summary>
        public HotSpot(HotSpot NewHotSpot)
        {
            MyUseMouseOver = NewHotSpot.UseMouseOver;
            MyUseRelease = NewHotSpot.UseRelease;
            MyOnClick = NewHotSpot.OnClick;
            MyOnRelease = NewHotSpot.OnRelease;
            MyOnOver = NewHotSpot.OnOver;
            MyOnOut = NewHotSpot.OnOut;
            MyTooltip = NewHotSpot.Tooltip;
            MyFolder = NewHotSpot.Folder;
            MyCursor = NewHotSpot.Cursor;
            MyCustomCursor = NewHotSpot.CustomCursor;
        }
        public double GetEditorImageRatio()
        {
            return 0.0;
        }
        public bool HasScriptId
        {
            get { return (false); }
        }
        public bool HasVerticalText
        {
            get { return (false); }
        }
        public bool HasWebPage
        {
            get { return (false); }
        }
        public bool HasOuterBorder
        {
            get { return (false); }
        }
        public int RotateDivision
        {
            get { return (360); }
        }
        public bool AllowInTimeline
        {
            get { return (true); }
        }
        public bool AllowReload
        {
            get { return (false); }
        }
        public bool AllowRename
        {
            get { return (true); }
        }
        public bool AllowSave
        {
            get { return (false); }
        }
        public bool AllowInMovie
        {
            get { return (true); }
        }
        public bool AllowConvertToImage
        {
            get { return (false); }
        }
        public bool ContainsImages
        {
            get { return (false); }
        }
        public bool ContainsImage(string Image)
        {
            return (false);
        }
        public bool AllowFlip
        {
            get { return (true); }
        }
        public bool AllowSkew
        {
            get { return (true); }
        }
        public bool AllowEdit
        {
            get { return (false); }
        }
        public string Folder
        {
            get { return (MyFolder); }
            set { MyFolder = value; }
        }
        /// <summary>
        /// This is always 100 by 100, because there is no image to measure.
        /// </summary>
        public HCSize DefaultSize
        {
            get { return (new HCSize(100, 100)); }
        }
        public LibraryItemTypes Type
        {
            get { return (LibraryItemTypes.HotSpot); }
        }
        public ILibraryItem Duplicate()
        {
            return new HotSpot(this);
        }
        /// <summary>
        /// The four script setters report on every assignment, even of an equal value. UseRelease,
        /// UseMouseOver, Tooltip, Cursor and CustomCursor report only when the value differs.
        /// </summary>
        [Editable(Help = "~OnClickHelp")]
        public Script OnClick
        {
            get { return (MyOnClick); }
            set
            {
                MyOnClick = value; GlobalChange.ChangeValue(this, "OnClick");
            }
        }
        [Editable(Requires = new string[] { "UseMouseOver" }, Help = "~OnOverHelp")]
        public Script OnOver
        {
            get { return (MyOnOver); }
            set
            {
                MyOnOver = value; GlobalChange.ChangeValue(this, "OnOver");
            }
        }
        [Editable(Requires = new string[] { "UseMouseOver" }, Help = "~UseMouseOverHelp")]
        public Script OnOut
        {
            get { return (MyOnOut); }
            set
            {
                MyOnOut = value; GlobalChange.ChangeValue(this, "OnOut");
            }
        }
        [Editable(Help = "~UseReleaseHelp")]
        public bool UseRelease
        {
            get { return (MyUseRelease); }
            set
            {
                if ((MyUseRelease != value))
                {
                    MyUseRelease = value;
                    GlobalChange.ChangeValue(this, "UseRelease");
                }
            }
        }
        [Editable(Help = "~OnReleaseHelp", Requires = new string[] { "UseRelease" })]
        public Script OnRelease
        {
            get { return (MyOnRelease); }
            set
            {
                MyOnRelease = value; GlobalChange.ChangeValue(this, "OnRelease");
            }
        }
        [Editable(Help = "~UseMouseOverHelp")]
        public bool UseMouseOver
        {
            get { return (MyUseMouseOver); }
            set
            {
                if ((MyUseMouseOver != value))
                {
                    MyUseMouseOver = value;
                    GlobalChange.ChangeValue(this, "UseMouseOver");
                }
            }
        }
        /// <summary>
        /// The getter always returns null, and assignments are ignored.
        /// </summary>
        public object Value
        {
            get { return (null); }
            set { }
        }
        [Editable(Help = "~TooltipHelp")]
        public string Tooltip
        {
            get { return (MyTooltip); }
            set
            {
                if ((MyTooltip != value))
                {
                    MyTooltip = value;
                    GlobalChange.ChangeValue(this, "Tooltip");
                }
            }
        }
        /// <summary>
        /// This returns Keyboard.F5 unchanged. Cursor and CustomCursor list it under Requires.
        /// </summary>
        public bool IsPro
        {
            get { return (Keyboard.F5); }
        }
        [Editable(Help = "~CursorHelpDetails", Requires = new string[] { "IsPro" })]
        public MovieCursors Cursor
        {
            get { return (MyCursor); }
            set
            {
                if ((MyCursor != value))
                {
                    MyCursor = value;
                    GlobalChange.ChangeValue(this, "Cursor");
                }
            }
        }
        /// <summary>
        /// Only a custom cursor equal to OldName is switched to NewName.
        /// </summary>
        public void Rename(string OldName, string NewName)
        {
            if ((MyCustomCursor == OldName))
            {
                MyCustomCursor = NewName;
            }
        }
        [Editable(Choice = new string[] { "#LibraryCursor" }, Requires = new string[] {
            "IsPro"}, Help = "~CustomCursorHelp", RequiresValue = new string[] {
            "Cursor",
            "CursorCustom"})]
        public string CustomCursor
        {
            get { return (MyCustomCursor); }
            set
            {
                if ((MyCustomCursor != value))
                {
                    MyCustomCursor = value;
                    GlobalChange.ChangeValue(this, "CustomCursor");
                }
            }
        }
        public void Dispose()
        {
        }
        public HCImage GetEditorImage()
        {
            return (PeldeLia.Utilities.ImageManager.Get("HotSpot"));
        }
        public LangText GetEditorName()
        {
            return new LangText("~HotSpot");
        }
        /// <summary>
        /// Scripts are tested with string.IsNullOrEmpty, which takes a string, so each Script is
        /// converted to one first. userelease is always written, usemouseover only when true, and
        /// cursor only when it is not CursorPointer. For example, an item with only a click script
        /// set carries name, onclick and userelease="False".
        /// </summary>
        public string ToXml(string Name)
        {
            HCStringBuilder MyXml = new HCStringBuilder();
            MyXml.Append("\t\t");
            MyXml.Append(string.Concat("<HotSpot name=\"", Tools.AttEncode(Name) + "\""));
            if (!string.IsNullOrEmpty(MyFolder))
            {
                MyXml.Append(string.Concat(" folder=\"", Tools.AttEncode(MyFolder) + "\""));
            }
            if (!string.IsNullOrEmpty(MyOnClick))
            {
                MyXml.Append(string.Concat(" onclick=\"", Tools.AttEncode(MyOnClick) + "\""));
            }
            if (!string.IsNullOrEmpty(MyOnRelease))
            {
                MyXml.Append(string.Concat(" onrelease=\"", Tools.AttEncode(MyOnRelease) + "\""));
            }
            if (!string.IsNullOrEmpty(MyOnOver))
            {
                MyXml.Append(string.Concat(" onover=\"", Tools.AttEncode(MyOnOver) + "\""));
            }
            if (!string.IsNullOrEmpty(MyOnOut))
            {
                MyXml.Append(string.Concat(" onout=\"", Tools.AttEncode(MyOnOut) + "\""));
            }
            if (MyUseMouseOver)
            {
                MyXml.Append(string.Concat(" usemouseover=\"", UseMouseOver.ToString() + "\""));
            }
            MyXml.Append(string.Concat(" userelease=\"", UseRelease.ToString() + "\""));
            if (!string.IsNullOrEmpty(Tooltip))
            {
                MyXml.Append(string.Concat(" tooltip=\"", Tools.AttEncode(MyTooltip) + "\""));
            }
            if (MyCursor != MovieCursors.CursorPointer)
            {
                MyXml.Append(string.Concat(" cursor=\"", MyCursor.ToString() + "\""));
            }
            if (!string.IsNullOrEmpty(CustomCursor))
            {
                MyXml.Append(string.Concat(" customcursor=\"", Tools.AttEncode(MyCustomCursor) + "\""));
            }
            MyXml.Append(" />\r\n");

            return (MyXml.ToString());
        }
        public string SortName
        {
            get { return (null); }
        }

        /// <summary>
        /// Only the name and script id are drawn, inset by 1 pixel on each side.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
        {
            PeldeLia.Utilities.Art.DrawScriptId(Canvas, Name, ScriptId, PeldeLia.Utilities.Art.TextHeight, TextBrush, new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Width - 2, Box.Height - 2));
        }

        /// <summary>
        /// The square's side is Box.Width unless that exceeds Box.Height, in which case it is
        /// Box.Height. For a 200 by 80 box, Ratio 2 gives 200, which is more than 80, so Ratio
        /// becomes 0.8 and the side is 80. The square then sits 60 in from the left and 0 down,
        /// centred in the box.
        /// </summary>
        public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
        {
            float Ratio = Box.Width / 100f;
            if ((int)(Ratio * 100) > Box.Height)
            {
                Ratio = Box.Height / 100f;
            }
            HCRectangle MyBox;

            MyBox = new HCRectangle(Box.Left + Box.Width / 2 - (int)(Ratio * 100 * 0.5), Box.Top + Box.Height / 2 - (int)(Ratio * 100 * 0.5), (int)(Ratio * 100), (int)(Ratio * 100));
            HCPen PenToUse = new HCPen(PeldeLia.Utilities.IconColors.Red, 2);
            PenToUse.DashStyle = BorderTypes.Dashed;
            Canvas.DrawRectangle(PenToUse, MyBox);
            // A new pen is made on each call, so it is disposed right after the rectangle is
            // drawn.
            PenToUse.Dispose();
        }
    }
}
