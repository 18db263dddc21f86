/*
 * Serves as a base class for editor tabs. Most of its members are virtual placeholders that do
 * nothing or return empty results (a null folder name, false for shortcuts, zero search hits)
 * until a subclass overrides them. Subclasses pass requests outward through protected internal
 * helpers. Each helper raises the matching event if something subscribed, and otherwise does
 * nothing or falls back to a default value. The draw and image tools are only stored here; their
 * change events fire only when DrawToolChanged or ImageToolChanged is called explicitly.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Menus;
using LordaNo.CustomValues;

namespace LordaNo.Controls {
  public class MultiTabControl : HCControl {
    private DrawTools MyDrawTool = DrawTools.Draw;
    private ImageTools MyImageTool;
    private bool MyAllowTabbing = true;
    public MultiTabControl() {
      Selectable = false;
      IsSolid = true;
    }
    public virtual void Clear() {
    }
    public virtual void Rename(string OldName, string NewName) { }

    public virtual string CurrentFolderName { get { return null; } }
    public virtual void SelectLibrary(object NewObject, bool Rename) { }
    public virtual void SetProperty(object NewObject, string NewName) { }
    public event VObjectString OnRequestSearch;
    public event VObject OnNextSearch;
    public event StringArrayString OnCustomChoice;
    public event ObjectObject OnCustomEdit;
    public event VObjectStringStringParse OnScriptEdit;
    public event VObject OnImport;
    public event VObject OnDrawToolChanged;
    public event VObject OnImageToolChanged;
    public virtual void OnToolBarSelect(object Value1, string NewId) { }
    /// <summary>
    /// The base handles no keys, so it returns false for every shortcut.
    /// </summary>
    public virtual bool RunShortcut(ShortcutKey NewKey) {
      return false;
    }
    /// <summary>
    /// The base finds nothing, so it always reports 0 matches.
    /// </summary>
    public virtual int Search(string Query) {
      return 0;
    }
    public virtual void ShowSearch(int Index) {
    }
    /// <summary>
    /// Passes this as the sender so a shared handler can tell which tab made the request.
    /// </summary>
    protected internal void RequestSearch(string Query) {
      if (OnRequestSearch != null) OnRequestSearch(this, Query);
    }
    protected internal void NextSearch() {
      if (OnNextSearch != null) OnNextSearch(this);
    }
    protected internal void Import() {
      if (OnImport != null) OnImport(this);
    }
    /// <summary>
    /// With no handler this returns an empty array rather than null, so the result can be iterated
    /// without a null check.
    /// </summary>
    protected internal string[] CustomChoice(string Value1) {
      if (OnCustomChoice != null) {
        return OnCustomChoice(Value1);
      }
      return new string[] { };
    }

    /// <summary>
    /// With no handler the value comes back unchanged, so the edit does nothing.
    /// </summary>
    protected internal object CustomEdit(object Value1) {
      if (OnCustomEdit != null) {
        return OnCustomEdit(Value1);
      }
      return Value1;
    }
    protected internal void ScriptEdit(object NewOwner, string NewOwnerName, string NewEvent, TextBoxParseTypes ParseType) {
      if (OnScriptEdit != null) OnScriptEdit(NewOwner, NewOwnerName, NewEvent, ParseType);
    }
    protected internal void DrawToolChanged() {
      if (OnDrawToolChanged != null) OnDrawToolChanged(this);
    }
    /// <summary>
    /// The setter only stores the tool; subscribers learn of a change only through DrawToolChanged.
    /// </summary>
    public virtual DrawTools DrawTool {
      get { return MyDrawTool; }
      set { MyDrawTool = value; }
    }
    protected internal void ImageToolChanged() {
      if (OnImageToolChanged != null) OnImageToolChanged(this);
    }
    public virtual ImageTools ImageTool {
      get { return MyImageTool; }
      set { MyImageTool = value; }
    }
    /// <summary>
    /// Only stored here; nothing in this class reads it.
    /// </summary>
    public bool AllowTabbing { get { return MyAllowTabbing; } set { MyAllowTabbing = value; } }

  }
}
