#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PeldeLia
{
    /// <summary>
    /// HCPrintDocument calls this with page indexes counting up from 0. Returning true asks for the
    /// next page and false ends the run, so a handler must eventually return false.
    /// </summary>
    public delegate bool BoolDrawPage(HCPrintDocument Document, HCGraphics Canvas, Rectangle Bounds, int Page);

    public delegate bool BoolEmpty();

    public delegate bool BoolObject(object Value);

    public delegate bool BoolObjectObject(object Value1, object Value2);

    public delegate bool BoolString(string Value);

    public delegate int IntObjectString(object Value1, string Value2);

    public delegate HCRectangle RectGraphicsRect(HCEvent e, HCRectangle Box);

    public delegate HCRectangle RectRect(HCRectangle Box);

    public delegate object ObjectObject(object Value);

    #region Void Delegates

    public delegate void VBoolean(bool Value);

    public delegate void VBooleanIntInt(bool Value, int Value2, int Value3);

    public delegate void VControl(HCControl Value);

    public delegate void VDouble(double Value);

    public delegate void VEmpty();

    public delegate void VException(Exception err);

    public delegate void VInt(int Value);

    public delegate void VIntInt(int Value1, int Value2);

    public delegate void VIntIntInt(int Value1, int Value2, int Value3);

    public delegate void VObject(object Value);

    public delegate void VObjectDrag(object Value, HCDragEvent drgevent);

    public delegate void VObjectInt(object Value1, int Value2);

    public delegate void VObjectKey(object Value, HCKeyEvent e);

    public delegate void VObjectMouse(object Value, HCMouseEvent e);

    public delegate void VObjectObject(object Value1, object Value2);

    public delegate void VObjectString(object Value1, string Value2);

    public delegate void VObjectStringString(object NewOwner, string NewOwnerName, string NewEvent);

    /// <summary>
    /// Same shape as VObjectStringString with a TextBoxParseTypes value added, where None means the
    /// text is not parsed.
    /// </summary>
    public delegate void VObjectStringStringParse(object NewOwner, string NewOwnerName, string NewEvent, TextBoxParseTypes ParseType);

    public delegate void VPoint(HCPoint Value);

    public delegate void VPushToolbarButton(Menus.HCToolbarButton Button);

    public delegate void VString(string Value1);

    public delegate void VStringIntInt(string Value1, int Value2, int Value3);

    public delegate void VStringString(string Value1, string Value2);

    public delegate void VStringStringDic(string Value1, string Value2, Dictionary<string, string> Dic);

    #endregion

    /// <summary>
    /// The result is the library's own DialogResult enum, which includes Import. Being internal,
    /// only this assembly can declare or call it.
    /// </summary>
    internal delegate DialogResult ResEmpty();

    public delegate string[] StringArrayString(string Value1);
}
