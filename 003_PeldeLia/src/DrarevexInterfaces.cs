/*
 * Contracts that let containers treat controls alike: visibility, adjusted bounds and disposal for
 * any control, keyboard shortcuts limited to allowed key types, popup lists that size themselves
 * to a width, scroll content refreshed with its parent's size, and path parts that add themselves
 * to a Core Graphics path.
 */
using System;

namespace PeldeLia
{
    public interface IControl
    {
        bool Visible
        {
            get;
            set;
        }

        HCRectangle AdjustedBounds
        {
            get;
            set;
        }

        void Dispose();
    }

    /// <summary>
    /// Marks the view that fills a form's content; BaseControl takes its height to flip Y.
    /// </summary>
    public interface ICustomView
    {
    }

    internal interface IHCPathPart
    {
        HCPathPartTypes Type { get; }

        /// <summary>
        /// Start is passed by reference, so each part can read and change one flag shared across
        /// all parts added to the same path.
        /// </summary>
        void AddToCGPath(MonoMac.CoreGraphics.CGPath Path, ref bool Start);
    }

    public interface IKeyControl
    {
        KeyControlTypes AllowedKeyTypes
        {
            get;
        }

        bool RunShortcut(string NewId);
    }

    public interface IPopupControlList
    {
        int GetPreferredHeight(int NewWidth);

        HCRectangle GetSelectionBox();

        event VObject OnSelectionChanged;

        event VString OnSelect;
    }

    public interface IScrollControl
    {
        void Refresh(int NewParentWidth, int NewParentHeight);
    }
}
