/*
 * Thin wrapper over StringBuilder offering appends, length, indexed character access and the final
 * string.
 */
using System;
using System.Text;

namespace PeldeLia
{

    public class HCStringBuilder
    {
        StringBuilder MyBody = new StringBuilder();

        public HCStringBuilder()
        {
        }

        public void Append(string value)
        {
            MyBody.Append(value);
        }

        public void Append(char value)
        {
            MyBody.Append(value);
        }

        /// <summary>
        /// A null value is skipped, and any other object appends its ToString text.
        /// </summary>
        public void Append(object value)
        {
            if (value != null)
                MyBody.Append(value.ToString());
        }

        public int Length
        {
            get
            {
                return MyBody.Length;
            }

            // Setting a shorter length truncates the text, and a longer one pads it with null
            // characters.
            set
            {
                MyBody.Length = value;
            }
        }

        /// <summary>
        /// Index must be below Length, or StringBuilder throws.
        /// </summary>
        public char this[int Index]
        {
            get
            {
                return MyBody[Index];
            }

            set
            {
                MyBody[Index]=value;
            }
        }

        public override string ToString()
        {
            return MyBody.ToString();
        }
    }
}
