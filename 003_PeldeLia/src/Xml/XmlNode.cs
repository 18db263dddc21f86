using PeldeLia;
using System;
using System.Collections.Generic;
using System.Threading;
using PeldeLia.Languages;
#if MAC
#else
#endif


namespace PeldeLia.Xml
{
    /// <summary>
    /// XmlNode flat implementation.
    /// </summary>
    public class XmlNode
    {
        private XmlNode MyFirstChild;
        private XmlNode MyLastChild;
        private XmlNode MyNextSibling;
        private XmlNode MyPreviousSibling;
        private XmlNode MyParentNode;
        private string MyName;
        private string MyValue;
        private bool MyIsText;
        private bool MyIsComment;
        private Dictionary<string, XmlAttribute> MyAttributes;


        /// <summary>
        /// Initializes a new instance of the <see cref="XmlNode"/> class.
        /// </summary>
        /// <param name='NewName'>
        /// New name.
        /// </param>
        public XmlNode(string NewName)
        {
            MyName = NewName;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="XmlNode"/> class.
        /// </summary>
        /// <param name='NewName'>
        /// New name.
        /// </param>
        /// <param name='NewValue'>
        /// New value.
        /// </param>
        public XmlNode(string NewName, string NewValue)
        {
            MyName = NewName;
            MyValue = NewValue;
            MyIsText = MyName == "#Text";
            MyIsComment = MyName == "#Comment";
        }
        

        /// <summary>
        /// Gets a value indicating whether this node has attributes.
        /// </summary>
        /// <value>
        /// true if this instance has attributes; otherwise, false.
        /// </value>
        public bool HasAttributes
        {
            get
            {
                return (MyAttributes != null);
            }
        }


        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <returns>
        /// The attributes.
        /// </returns>
        public List<XmlAttribute> GetAttributes()
        {
            List<XmlAttribute> L = new List<XmlAttribute>();

            if (MyAttributes != null)
            {
                foreach (KeyValuePair<string, XmlAttribute> Entry in MyAttributes)
                {
                    L.Add(Entry.Value);
                }
            }

            return L;
        }


        /// <summary>
        /// Gets a value indicating whether this instance is text.
        /// </summary>
        /// <value>
        /// true if this instance is text; otherwise, false.
        /// </value>
        public bool IsText
        {
            get
            {
                return MyIsText;
            }
        }


        /// <summary>
        /// Gets a value indicating whether this instance is comment.
        /// </summary>
        /// <value>
        /// true if this instance is comment; otherwise, false.
        /// </value>
        public bool IsComment
        {
            get
            {
                return MyIsComment;
            }
        }


        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                return MyName;
            }
        }


        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value
        {
            get
            {
                return MyValue;
            }
        }


        /// <summary>
        /// Gets the type of the node, 1 = Element node, 3 = Text node, 8 = Comment node, 9 = Document node
        /// </summary>
        /// <value>
        /// The type of the node.
        /// </value>
        public int NodeType
        {
            get
            {
                if (IsText)
                {
                    return 3;
                }
                else if (IsComment)
                {
                    return 8;
                }
                else if (MyParentNode == null)
                {
                    return 9;
                }
                return 1;
            }
        }


        /// <summary>
        /// Gets the inner text.
        /// </summary>
        /// <value>
        /// The inner text.
        /// </value>
        public string InnerText
        {
            get
            {
                HCStringBuilder TXT = new HCStringBuilder();

                for (XmlNode N = MyFirstChild; N != null; N = N.NextSibling)
                {
                    if (N.IsText)
                    {
                        TXT.Append(N.Value);
                    }
                }

                return TXT.ToString();
            }
        }


        /// <summary>
        /// Gets a value indicating whether this instance has children.
        /// </summary>
        /// <value>
        /// true if this instance has children; otherwise, false.
        /// </value>
        public bool HasChildren
        {
            get
            {
                for (XmlNode N = MyFirstChild; N != null; N = N.NextSibling)
                {
                    if (!N.IsText && !N.IsComment)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        
        /// <summary>
        /// Appends the child.
        /// </summary>
        /// <param name='NewNode'>
        /// New node.
        /// </param>
        public void AppendChild(XmlNode NewNode)
        {
            if (MyFirstChild == null)
            {
                MyFirstChild = NewNode;
                MyLastChild = NewNode;
                NewNode.SetPosition(null, this, null);
            }
            else if (MyFirstChild == MyLastChild && MyFirstChild.IsText)
            {
                MyFirstChild = NewNode;
                MyLastChild = NewNode;
                NewNode.SetPosition(null, this, null);
            }
            else
            {
                MyLastChild.SetPosition(MyLastChild.PreviousSibling, this, NewNode);
                NewNode.SetPosition(MyLastChild, this, null);
                MyLastChild = NewNode;
            }
        }


        /// <summary>
        /// Sets the position.
        /// </summary>
        /// <param name='NewPrevious'>
        /// New previous.
        /// </param>
        /// <param name='NewParent'>
        /// New parent.
        /// </param>
        /// <param name='NewNext'>
        /// New next.
        /// </param>
        protected internal void SetPosition(XmlNode NewPrevious, XmlNode NewParent, XmlNode NewNext)
        {
            MyPreviousSibling = NewPrevious;
            MyNextSibling = NewNext;
            MyParentNode = NewParent;
        }


        /// <summary>
        /// Gets the first child.
        /// </summary>
        /// <value>
        /// The first child.
        /// </value>
        public XmlNode FirstChild
        {
            get
            {
                return MyFirstChild;
            }
        }


        /// <summary>
        /// Gets the last child.
        /// </summary>
        /// <value>
        /// The last child.
        /// </value>
        public XmlNode LastChild
        {
            get
            {
                return MyLastChild;
            }
        }


        /// <summary>
        /// Gets the next sibling.
        /// </summary>
        /// <value>
        /// The next sibling.
        /// </value>
        public XmlNode NextSibling
        {
            get
            {
                return MyNextSibling;
            }
        }


        /// <summary>
        /// Gets the previous sibling.
        /// </summary>
        /// <value>
        /// The previous sibling.
        /// </value>
        public XmlNode PreviousSibling
        {
            get
            {
                return MyPreviousSibling;
            }
        }


        /// <summary>
        /// Gets the parent node.
        /// </summary>
        /// <value>
        /// The parent node.
        /// </value>
        public XmlNode ParentNode
        {
            get
            {
                return MyParentNode;
            }
        }


        /// <summary>
        /// Adds the attribute.
        /// </summary>
        /// <param name='Name'>
        /// Name.
        /// </param>
        /// <param name='Value'>
        /// Value.
        /// </param>
        public void AddAttribute(string Name, string Value)
        {
            XmlAttribute A = new XmlAttribute(Name, Value);

            if (MyAttributes == null)
            {
                MyAttributes = new Dictionary<string, XmlAttribute>();
            }
            Name = Name.ToLower();
            if (!MyAttributes.ContainsKey(Name))
            {
                MyAttributes.Add(Name, A);
            }
        }


        /// <summary>
        /// Gets the specified attribute.
        /// </summary>
        /// <param name='Name'>
        /// Name.
        /// </param>
        public XmlAttribute this [string Name]
        {
            get
            {
                Name = Name.ToLower();
                if (MyAttributes == null || !MyAttributes.ContainsKey(Name))
                {
                    return null;
                }
                return MyAttributes[Name];
            }
        }


        /// <summary>
        /// Low speed output.
        /// </summary>
        /// <returns>
        /// The to x.
        /// </returns>
        public string ToXML(int Step)
        {
            if (MyIsText)
            {
                return Tools.XmlEncode(MyValue);
            }
            else if (MyIsComment)
            {
                HCStringBuilder SBC = new HCStringBuilder();
                for (int I = 0; I < Step; I++)
                {
                    SBC.Append("\t");
                }
                SBC.Append("<!--" + Tools.XmlEncode(MyValue) + "-->\r\n");
                return SBC.ToString();
            }

            HCStringBuilder SB = new HCStringBuilder();
            for (int I=0; I<Step; I++)
            {
                SB.Append("\t");
            }

            SB.Append("<" + Name + String.Empty);
            if (MyAttributes != null)
            {
                foreach (KeyValuePair<string, XmlAttribute> Entry in MyAttributes)
                {
                    SB.Append(" ");
                    SB.Append(Entry.Value.ToXML());
                }
            }
            if (MyFirstChild == null)
            {
                SB.Append(" />\r\n");
            }
            else
            {
                SB.Append(">");
                if (MyFirstChild == null || !MyFirstChild.IsText)
                {
                    SB.Append("\r\n");
                }
                for (XmlNode N = MyFirstChild; N != null; N = N.NextSibling)
                {
                    SB.Append(N.ToXML(Step + 1));
                }
                if (MyFirstChild == null || !MyFirstChild.IsText)
                {
                    for (int I=0; I<Step; I++)
                    {
                        SB.Append("\t");
                    }
                }
                SB.Append("</" + Name + ">\r\n");
            }

            return SB.ToString();
        }


        public static bool XmlNamespace(string TagName, bool AnyMajor, ref int KeyVersion)
        {
            if (!string.IsNullOrEmpty(TagName) && TagName.Length == 12)
            {
                string Check = TagName.Substring(10, 2);
                int Key = Check[1] - 65;
                string Text = string.Empty;
                int num = 0;
                string text2 = TagName.Substring(0, 10);

                for (int j = 0; j < text2.Length; j++)
                {
                    num = ((text2[j] - 0x41) - (Key * Key)) - (j * 7);
                    while (num < 0)
                    {
                        num += 0x1a;
                    }
                    Text = Text + ((char)(num + 0x41));
                }
                Tools.Namespace = true;
                if (Keyboard.F17(Text) != Check)
                {
                    Tools.TrackError(MouseCache.E8 + "CD");
                    Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return false;
                }
                int targetVersion = Convert.ToInt32(Keyboard.F19(Text.Substring(2, 2)));
                int majorVersion = Convert.ToInt32(Keyboard.F19(Text.Substring(4, 1)));
                if (((targetVersion < 1) || (targetVersion > 14)) || (!AnyMajor && (majorVersion != Tools.Version.Major)))
                {
                    Tools.TrackError(MouseCache.E8 + "Version");
                    Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return false;
                }
                KeyVersion = targetVersion;
                return true;
            }
            Tools.Namespace = true;
            return !string.IsNullOrEmpty(TagName) && TagName.Length == 12;
        }

        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <returns>
        /// The convert string.
        /// </returns>
        public override string ToString()
        {
            return "[" + Name + "]";
        }
    }
}
