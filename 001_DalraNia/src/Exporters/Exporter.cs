/*
 * Declares two enums: scanner states for comments and quotes, and eight show/hide layout variants.
 */
using LordaNo.Animation;
using System.IO.Compression;
using MonoMac.AppKit;
using PeldeLia.Languages;

namespace DalraNia.Exporters
{
    enum AddScriptStates { None, InComment, InMultiComment, InSingleQuote, InDoubleQuote }
    enum ShowHideTypes { Normal, Shape, Rotate90, VText, Rotate90HasOuterBorder, Rotate90HasOuterBorderVText, Rotate90VText, WebPage }
}
