/*
 * Represents a path close command, which carries no coordinates; the only state kept is whether
 * the command letter in the first token was lowercase.
 */
using System;
using System.Collections.Generic;

namespace LordaNo.SVG
{
    /// <summary>
    /// Used by path.
    /// </summary>
    internal class SVGCloseElement : ISVGElement
    {
        private bool MyRelative = false;

        public SVGCloseElement(List<string> Values)
        {
            MyRelative = char.IsLower(Values[0][0]);
        }

        /// <summary>
        /// With no tokens, Relative stays false.
        /// </summary>
        public SVGCloseElement()
        {
        }
        public bool Relative
        {
            get { return MyRelative; }
        }

        public SVGElementTypes Type
        {
            get { return SVGElementTypes.Close; }
        }
    }
}
