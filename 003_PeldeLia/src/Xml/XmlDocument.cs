using System;
using System.Collections.Generic;
using PeldeLia.Languages;
using PeldeLia;
#if MAC
#else
#endif

namespace PeldeLia.Xml
{
    /// <summary>
    /// XmlDocument flat implementation.
    /// </summary>
    public class XmlDocument
    {
        private enum XMLPosition
        {
            None,
            InTagName,
            InTag,
            InName,
            InValue,
            InValueQuote,
            Between,
            InEncoding,
            Comment,
            Block
        }
        private XmlNode MyDocumentElement;


        /// <summary>
        /// Initializes a new instance of the <see cref="XmlDocument"/> class.
        /// </summary>
        public XmlDocument()
        {
        }


        /// <summary>
        /// Loads from the specified source.
        /// </summary>
        /// <param name='Source'>
        /// Source.
        /// </param>
        public void LoadXml(string Source)
        {
            ParseXML(Source);
        }


        /// <summary>
        /// Load the specified document from the specified filename.
        /// </summary>
        /// <param name='Filename'>
        /// Filename.
        /// </param>
        public void Load(string Filename)
        {
            ParseXML(HCIO.Load(Filename));
        }


        /// <summary>
        /// Gets the document element.
        /// </summary>
        /// <value>
        /// The document element.
        /// </value>
        public XmlNode DocumentElement
        {
            get
            {
                return MyDocumentElement;
            }
        }


        /// <summary>
        /// Gets the elements by tag.
        /// </summary>
        /// <returns>The Elements</returns>
        /// <param name='Name'>
        /// Identifier.
        /// </param>
        public List<XmlNode> GetElementsByTagName(string Name)
        {
            List<XmlNode> L = new List<XmlNode>();
            if (MyDocumentElement != null)
            {
                GetElementsByTagName(Name, MyDocumentElement, L);
            }
            return L;
        }


        /// <summary>
        /// Gets the elements by tag.
        /// </summary>
        /// <param name='Name'>
        /// Identifier.
        /// </param>
        /// <param name='CurrentNode'>
        /// Curront node.
        /// </param>
        public void GetElementsByTagName(string Name, XmlNode CurrentNode, List<XmlNode> L)
        {
            if (CurrentNode != null)
            {
                if (CurrentNode.Name == Name)
                {
                    L.Add(CurrentNode);
                }
                for (XmlNode N = CurrentNode.FirstChild; N != null; N = N.NextSibling)
                {
                    GetElementsByTagName(Name, N, L);
                }
            }
        }


        /// <summary>
        /// Parses the XM.
        /// </summary>
        /// <param name='Source'>
        /// Original.
        /// </param>
        public void ParseXML(string Source)
        {
            try
            {
                char C;
                XMLPosition P = XMLPosition.None;
                HCStringBuilder Element = new HCStringBuilder();
                HCStringBuilder Comment = new HCStringBuilder();
                HCStringBuilder Name = new HCStringBuilder();
                HCStringBuilder Value = new HCStringBuilder();
                XmlNode CurrentNode = null;
                char Quote = '"';

                if (Source.Length > 0 && Source[0] != '<')
                {
                    throw new System.FormatException(Lang.Get("ErrorXMLFirst"));                    
                }

                for (int I = 0; I < Source.Length; I++)
                {
                    C = Source[I];

                    switch (C)
                    {
                        case '<':
                            if (P == XMLPosition.Between && Comment.Length > 0)
                            {
                                AddText(Comment.ToString(), ref CurrentNode); Comment.Length = 0;
                                P = XMLPosition.InTagName;
                            }
                            else if (P == XMLPosition.InValue || P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            else if (P == XMLPosition.None)
                            {
                                P = XMLPosition.InTagName;
                            }
                            else if (P == XMLPosition.Between)
                            {
                                P = XMLPosition.InTagName;
                            }
                            break;

                        case '>':
                            if (P == XMLPosition.InName && Name.Length > 0)
                            {
                                AddAttribute(Name.ToString(), null, ref CurrentNode); Name.Length = 0;
                                P = XMLPosition.Between;
                            }
                            else if (P == XMLPosition.InValue)
                            {
                                AddAttribute(Name.ToString(), Value.ToString(), ref CurrentNode); Name.Length = 0;
                                Value.Length = 0;
                                P = XMLPosition.Between;
                            }
                            else if (P == XMLPosition.InTagName && Element.Length > 0)
                            {
                                AddTagName(Element.ToString(), ref CurrentNode); Element.Length = 0;
                                P = XMLPosition.Between;
                            }
                            else if (P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            else if (P == XMLPosition.InEncoding)
                            {
                                P = XMLPosition.None;
                            }
                            else if (P == XMLPosition.InName)
                            {
                                P = XMLPosition.Between;
                            }
                            break;

                        case '=':
                            if (P == XMLPosition.InName && Name.Length > 0)
                            {
                                P = XMLPosition.InValue;
                            }
                            else if (P == XMLPosition.InValue || P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            break;

                        case '?':
                            if (P == XMLPosition.InTagName)
                            {
                                Element.Length = 0;
                                P = XMLPosition.InEncoding;
                            }
                            else if (P == XMLPosition.InValue || P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            break;

                        case '\t':
                        case '\n':
                        case '\r':
                        case ' ':
                            if (P == XMLPosition.InTagName && Element.Length > 0)
                            {
                                AddTagName(Element.ToString(), ref CurrentNode); Element.Length = 0;
                                P = XMLPosition.InName;
                            }
                            else if (P == XMLPosition.InName && Name.Length > 0)
                            {
                                AddAttribute(Name.ToString(), null, ref CurrentNode); Name.Length = 0;
                                P = XMLPosition.InName;
                            }
                            else if (P == XMLPosition.InValue && Name.Length > 0)
                            {
                                AddAttribute(Name.ToString(), Value.ToString(), ref CurrentNode); Name.Length = 0;
                                Value.Length = 0;
                                P = XMLPosition.InName;
                            }
                            else if (P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            break;

                        case '/':
                            if (P == XMLPosition.InName && Name.Length > 0)
                            {
                                AddAttribute(Name.ToString(), null, ref CurrentNode); Name.Length = 0;
                                P = XMLPosition.InEncoding;
                                CurrentNode = CurrentNode.ParentNode;
                            }
                            else if (P == XMLPosition.InValue)
                            {
                                AddAttribute(Name.ToString(), Value.ToString(), ref CurrentNode); Name.Length = 0;
                                Value.Length = 0;
                                P = XMLPosition.InEncoding;
                                CurrentNode = CurrentNode.ParentNode;
                            }
                            else if (P == XMLPosition.InName)
                            {
                                P = XMLPosition.InEncoding;
                                CurrentNode = CurrentNode.ParentNode;
                            }
                            else if (P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            else if (P == XMLPosition.InTagName)
                            {
                                Element.Append(C);
                            }
                            break;

                        case '"':
                        case '\'':
                            if (P == XMLPosition.InValue)
                            {
                                Quote = C;
                                P = XMLPosition.InValueQuote;
                            }
                            else if (P == XMLPosition.InValueQuote && C == Quote)
                            {
                                AddAttribute(Name.ToString(), Value.ToString(), ref CurrentNode); Name.Length = 0;
                                Value.Length = 0;
                                P = XMLPosition.InName;
                            }
                            else if (P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            break;

                        case '!':
                            if (P == XMLPosition.InTagName && Element.Length == 0 && I < Source.Length - 2 && 
                                Source[I + 1] == '-' && Source[I + 2] == '-')
                            {
                                P = XMLPosition.Comment; I += 2;
                            }
                            else if(P == XMLPosition.InTagName && Element.Length == 0 && I < Source.Length - 7 &&
                                Source.Substring(I+1, 7) == "[CDATA[")
                            {
                                P = XMLPosition.Block; I += 7;
                            }
                            else if (P == XMLPosition.InValue || P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            break;

                        case '-':
                            if (P == XMLPosition.Comment && Comment.Length > 0 && I < Source.Length - 2 && 
                                Source[I + 1] == '-' && Source[I + 2] == '>')
                            {
                                AddComment(Comment.ToString(), ref CurrentNode); Comment.Length = 0; I += 2;
                                P = XMLPosition.Between;
                            }
                            else if (P == XMLPosition.InValue || P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            else if (P == XMLPosition.InTagName)
                            {
                                Element.Append(C);
                            }
                            else if (P == XMLPosition.InName)
                            {
                                Name.Append(C);
                            }
                            break;

                        case ']':
                            if (P == XMLPosition.Block && Comment.Length > 0 && I < Source.Length - 2 && 
                                Source[I + 1] == ']' && Source[I + 2] == '>')
                            {
                                AddBlock(Comment.ToString(), ref CurrentNode); Comment.Length = 0; I += 2;
                                P = XMLPosition.Between;
                            }
                            else if (P == XMLPosition.InValue || P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            break;

                        default:
                            if (P == XMLPosition.InTagName)
                            {
                                Element.Append(C);
                            }
                            else if (P == XMLPosition.Between || P == XMLPosition.Comment || P == XMLPosition.Block)
                            {
                                Comment.Append(C);
                            }
                            else if (P == XMLPosition.InName)
                            {
                                Name.Append(C);
                            }
                            else if (P == XMLPosition.InValue || P == XMLPosition.InValueQuote)
                            {
                                Value.Append(C);
                            }
                            break;
                    }
                }
            }
            catch (System.FormatException E)
            {
                throw E;
            }
            catch (Exception Ex)
            {
                Tools.TrackError("XML Error - " + Ex.ToString());
                throw new Exception(Lang.Get("ErrorXML"));
            }
        }


        /// <summary>
        /// Decode the specified Text.
        /// </summary>
        /// <returns>
        /// The decode.
        /// </returns>
        /// <param name='Text'>
        /// Text.
        /// </param>
        private string Decode(string Text)
        {
            if (String.IsNullOrEmpty(Text)) return Text;

            HCStringBuilder Plain = new HCStringBuilder();
            HCStringBuilder Code = new HCStringBuilder();
            bool Coded = false;

            for (int I = 0; I < Text.Length; I++)
            {
                char C = Text[I];

                switch (C)
                {
                    case '&':
                        if (Coded)
                        {
                            System.Console.WriteLine("#Text value not found " + Code);
                            Plain.Append("&" + Code.ToString());
                            Code.Length = 0;
                        }
                        Coded = true;
                        break;

                    case ';':
                        if (Coded)
                        {
                            Coded = false;
                            switch (Code.ToString().ToLower())
                            {
                                case "amp":    //&amp;
                                    Plain.Append("&");
                                    break;

                                case "lt":      //&lt;
                                    Plain.Append("<");
                                    break;

                                case "gt":      //&gt;
                                    Plain.Append(">");
                                    break;

                                case "quot":    //&quot;
                                    Plain.Append("\"");
                                    break;

                                case "apos":    //&apos;
                                    Plain.Append("'");
                                    break;

                                default:        //&#169;
                                    if (Code.Length > 1 && Code[0] == '#')
                                    {
                                        Plain.Append((char)Tools.ToInt(Code.ToString().Substring(1)));
                                    }
                                    else
                                    {
                                        System.Console.WriteLine("#Text value not found " + Code);
                                        Plain.Append("&" + Code.ToString() + ";");
                                    }
                                    break;
                            }
                            Code.Length = 0;
                        }
                        else
                        {
                            Plain.Append(C);
                        }
                        break;

                    default:
                        if (Coded)
                        {
                            Code.Append(C);
                        }
                        else
                        {
                            Plain.Append(C);
                        }
                        break;
                }
            }

            if (Coded)
            {
                System.Console.WriteLine("#Text value not found " + Code);
                Plain.Append("&" + Code.ToString());
                Code.Length = 0;
            }

            return Plain.ToString();
        }


        /// <summary>
        /// Adds the text.
        /// </summary>
        /// <param name='Text'>
        /// Text.
        /// </param>
        /// <param name='CurrentNode'>
        /// Curront node.
        /// </param>
        private void AddText(string Text, ref XmlNode CurrentNode)
        {
            if (CurrentNode == null || CurrentNode.HasChildren) return;

            XmlNode N = new XmlNode("#Text", Decode(Text));
            if (CurrentNode == null)
            {
                MyDocumentElement = N;
            }
            else
            {
                CurrentNode.AppendChild(N);
            }
        }

        /// <summary>
        /// Adds the block.
        /// </summary>
        /// <param name='Text'>
        /// Text.
        /// </param>
        /// <param name='CurrentNode'>
        /// Curront node.
        /// </param>
        private void AddBlock(string Text, ref XmlNode CurrentNode)
        {
            if (CurrentNode == null || CurrentNode.HasChildren) return;

            XmlNode N = new XmlNode("#Text", Text);
            if (CurrentNode == null)
            {
                MyDocumentElement = N;
            }
            else
            {
                CurrentNode.AppendChild(N);
            }
        }

        
        /// <summary>
        /// Adds the comment.
        /// </summary>
        /// <param name='Text'>
        /// Text.
        /// </param>
        /// <param name='CurrentNode'>
        /// Curront node.
        /// </param>
        private void AddComment(string Text, ref XmlNode CurrentNode)
        {
            if (CurrentNode == null) return;

            XmlNode N = new XmlNode("#Comment", Decode(Text));
            if (CurrentNode == null)
            {
                MyDocumentElement = N;
            }
            else
            {
                CurrentNode.AppendChild(N);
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
        /// <param name='CurrentNode'>
        /// Curront node.
        /// </param>
        private void AddAttribute(string Name, string Value, ref XmlNode CurrentNode)
        {
            if (CurrentNode != null)
            {
                CurrentNode.AddAttribute(Name, Decode(Value));
            }
        }


        /// <summary>
        /// Adds the name of the tag.
        /// </summary>
        /// <param name='TagName'>
        /// Tag name.
        /// </param>
        /// <param name='CurrentNode'>
        /// Curront node.
        /// </param>
        private void AddTagName(string TagName, ref XmlNode CurrentNode)
        {
            if (TagName.StartsWith("/"))
            {                 //</tag>
                TagName = TagName.Substring(1);
                while (CurrentNode != null)
                {
                    if (CurrentNode.Name == TagName)
                    {
                        CurrentNode = CurrentNode.ParentNode;
                        break;
                    }
                    CurrentNode = CurrentNode.ParentNode;
                }
            }
            else if (TagName.EndsWith("/"))
            {      //<tag/>
                TagName = TagName.Substring(0, TagName.Length - 1);
                XmlNode N = new XmlNode(TagName);
                if (CurrentNode == null)
                {
                    MyDocumentElement = N;
                }
                else
                {
                    CurrentNode.AppendChild(N);
                }
            }
            else
            {    //<tag>
                XmlNode N = new XmlNode(TagName);
                if (CurrentNode == null)
                {
                    CurrentNode = N;
                    MyDocumentElement = N;
                }
                else
                {
                    CurrentNode.AppendChild(N);
                    CurrentNode = N;
                }
            }
        }


        /// <summary>
        /// Low speed outpuit.
        /// </summary>
        /// <returns>The to x.</returns>
        public string ToXML()
        {
            HCStringBuilder SB = new HCStringBuilder();

            if (MyDocumentElement != null)
            {
                SB.Append(MyDocumentElement.ToXML(0));
            }

            return SB.ToString();
        }
    }
}
