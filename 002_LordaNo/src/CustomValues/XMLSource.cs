/*
 * Wraps a single string in a value type that converts implicitly back to a string. Equality, the
 * == and != operators and the hash code all go through the wrapped text, so two instances holding
 * equal strings compare equal and hash alike.
 */
namespace LordaNo.CustomValues
{
    public struct XMLSource
    {
        private string MyValue;

        public XMLSource(string NewValue)
        {
            MyValue = NewValue;
        }

        public string Value
        {
            get { return MyValue; }
            set { MyValue = value; }
        }

        /// <summary>
        /// Returns zero when the wrapped string is null, as in a default-constructed value.
        /// </summary>
        public override int GetHashCode()
        {
            return MyValue == null ? 0 : MyValue.GetHashCode();
        }

        /// <summary>
        /// Only another boxed XMLSource can match here; a plain string with the same text returns
        /// false even though the implicit conversion to string exists.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is XMLSource)
            {
                XMLSource x = (XMLSource)obj;
                return x.Value == MyValue;
            }

            return false;
        }

        public static bool operator ==(XMLSource x, XMLSource y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(XMLSource x, XMLSource y)
        {
            return x.Value != y.Value;
        }

        public static implicit operator string(XMLSource x)
        {
            return x.Value;
        }

        public override string ToString()
        {
            return MyValue;
        }

    }
}
