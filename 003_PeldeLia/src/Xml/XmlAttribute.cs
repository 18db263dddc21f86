/*
 * Holds a fixed name/value pair and renders it either as a bracketed debug string or as attribute
 * text in XML.
 */
namespace PeldeLia.Xml
{
    public class XmlAttribute
    {
        private string MyName;
        private string MyValue;

        public XmlAttribute(string NewName, string NewValue)
        {
            MyName = NewName;
            MyValue = NewValue;
        }

        public string Name { get { return MyName; } }

        public string Value { get { return MyValue; } }

        public override string ToString()
        {
            return "[" + Name + "=" + Value + "]";
        }

        /// <summary>
        /// A null value yields the bare name. Otherwise the value, but not the name, is passed
        /// through Tools.AttEncode and wrapped in double quotes.
        /// </summary>
        public string ToXML()
        {
            if (this.Value == null)
            {
                return Name;
            }
            return Name + "=\"" + Tools.AttEncode(this.Value) + "\"";
        }
    }
}
