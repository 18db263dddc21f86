/*
 * Pairs a render format type with a wrap flag, stored inverted so that NoWrap is true when
 * wrapping is not allowed.
 */
using System;

namespace PeldeLia
{
    public class HCSFormat
    {
        bool MyNoWrap;
        RenderSFormatTypes MyType;
        public HCSFormat(RenderSFormatTypes NewType,bool AllowWrap)
        {
            MyType = NewType;
            MyNoWrap = !AllowWrap;
        }

        public RenderSFormatTypes Type
        {
            get
            {
                return MyType;
            }
        }

        public bool NoWrap
        {
            get
            {
                return MyNoWrap;
            }
        }
    }
}
