using System;

namespace PeldeLia
{
    /// <summary>
    /// Definition of the index for the ARGB array.
    /// </summary>
    public class ARGB
    {
        /// <summary>
        /// ARGB alpha index.
        /// </summary>
        public const Int16 A = 0;

        /// <summary>
        /// ARGB red index.
        /// </summary>
        public const Int16 R = 1;

        /// <summary>
        /// ARGB green index.
        /// </summary>
        public const Int16 G = 2;

        /// <summary>
        /// ARGB blue index.
        /// </summary>
        public const Int16 B = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="ARGB"/> class.
        /// </summary>
        public ARGB()
        {
        }
    }
}
