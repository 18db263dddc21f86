/*
 * Mirrors a parsed XML node as a read-only tree that scripts navigate with DOM-style properties.
 * The constructor copies the node's name, value and type and wraps its attributes. It then
 * recursively wraps each child, with itself as the parent. Only after every child exists does a
 * second pass link each child to its neighbours, because a child's next sibling has not been built
 * when that child is created. Scripts see the type under the name XMLNode.
 */
using Core = PeldeLia;
using LordaNo.Scripting.Objects;
using System.Collections.Generic;

namespace LordaNo.Scripting.CustomObjects
{
    internal class ScriptNode : Objects.IDeclaredName
    {
        private string MyNodeName;
        private string MyNodeValue;
        private List<ScriptNode> MyNodes = new List<ScriptNode>();
        private ScriptAttributes MyAttributes;
        private ScriptNode MyNextSibling;
        private ScriptNode MyPreviousSibling;
        private ScriptNode MyParent;
        private int MyNodeType;

		#region Constructor

        /// <summary>
        /// Leaves every field unset and the child list empty, so the navigation properties return
        /// null.
        /// </summary>
        public ScriptNode()
        {
        }

        /// <summary>
        /// Recursion depth follows the nesting depth of the XML.
        /// </summary>
        public ScriptNode(Core.Xml.XmlNode N, ScriptNode NewParent)
        {
            MyParent = NewParent;
            this.MyNodeName = N.Name;
            this.MyNodeValue = N.Value;
            MyNodeType = N.NodeType;
            if (N.HasAttributes)
            {
                // Nodes without attributes keep a null attributes value rather than an empty
                // collection.
                MyAttributes = new ScriptAttributes(N);
            }
            Core.Xml.XmlNode C = N.FirstChild;
            while (C != null)
            {
                this.MyNodes.Add(new ScriptNode(C, this));
                C = C.NextSibling;
            }
            ScriptNode P;
            ScriptNode N2;
            // For children A, B and C this gives A (null, B), B (A, C) and C (B, null).
            for (int i = 0; i < this.MyNodes.Count; i++)
            {
                P = null;
                N2 = null;
                if (i > 0)
                {
                    P = this.MyNodes[i - 1];
                }
                if (i < this.MyNodes.Count - 1)
                {
                    N2 = this.MyNodes[i + 1];
                }
                this.MyNodes[i].SetSiblings(P, N2);
            }
        }

        internal void SetSiblings(ScriptNode NewPrevious, ScriptNode NewNext)
        {
            MyNextSibling = NewNext;
            MyPreviousSibling = NewPrevious;
        }

		#endregion
		#region Properties

        [Declared(Foreign = true)]
        public ScriptAttributes attributes { get { return MyAttributes; } }

        [Declared(Foreign = true)]
        public string nodeName { get { return this.MyNodeName; } }

        [Declared(Foreign = true)]
        public string nodeValue { get { return this.MyNodeValue; } }

        [Declared(Foreign = true)]
        public int nodeType { get { return MyNodeType; } }

        [Declared(Foreign = true)]
        public ScriptNode parentNode { get { return MyParent; } }

        /// <summary>
        /// Returns null for a node without children; lastChild does the same.
        /// </summary>
        [Declared(Foreign = true)]
        public ScriptNode firstChild { get { if (this.MyNodes.Count > 0) { return this.MyNodes[0]; } return null; } }

        [Declared(Foreign = true)]
        public ScriptNode lastChild { get { if (this.MyNodes.Count > 0) { return this.MyNodes[this.MyNodes.Count - 1]; } return null; } }

        [Declared(Foreign = true)]
        public ScriptNode previousSibling { get { return this.MyPreviousSibling; } }

        [Declared(Foreign = true)]
        public ScriptNode nextSibling { get { return this.MyNextSibling; } }

		#endregion
		#region IDeclaredName Members

        public string Name
        {
            get { return "XMLNode"; }
        }

		#endregion
    }
}
