/*
 * Loads an SVG defs container from an XML node into a list of child objects and hands each child
 * that has an id to the shared style sheet under that id. The constructor sets the parent, builds
 * this object's style from the node, and only then walks the children. Nested containers recurse
 * with the same style sheet, so ids at any depth reach one table. Render and Convert have empty
 * bodies, so nothing under defs is drawn or converted through this object. ConvertState carries
 * the transform matrix used during conversion.
 */
using LordaNo.VectorDrawing;
using PeldeLia;
using PeldeLia.Xml;
using System;
using System.Collections.Generic;

namespace LordaNo.SVG
{
    internal class SVGDefs : ISVGObject
    {
        private ISVGObject MyParent;
        private SVGStyle MyStyle;
        private string MyId;
        private List<ISVGObject> MyElements = new List<ISVGObject>();

        /// <summary>
        /// Leaves parent, style and id all null.
        /// </summary>
        public SVGDefs()
        {
        }

        public SVGDefs(XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS)
        {
            MyParent = NewParent;
            // The style is built before Load runs, so it exists before any child is constructed;
            // each child receives this object as its parent.
            MyStyle = new SVGStyle(Node, this, SS);
            Load(Node, SS);
        }

        public string Id
        {
            get { return MyId; }
        }

        public SVGStyle Style
        {
            get { return MyStyle; }
        }

        public ISVGObject Parent
        {
            get { return MyParent; }
        }

        private void Load(XmlNode Node, SVGStyleSheet SS)
        {
            // The id attribute is optional. Without it MyId stays null, and a parent's Load then
            // skips registering this object, because registration checks Id != null.
            if ((Node["id"] != null))
            {
                MyId = Node["id"].Value;
            }

            XmlNode CurrentNode = Node.FirstChild;
            ISVGObject NewElement = null;
            while ((CurrentNode != null))
            {
                // The case labels are all lowercase, so the tag name is passed through
                // Tools.StringToLower before matching.
                switch (Tools.StringToLower(CurrentNode.Name))
                {
                    case "defs":
                        NewElement = new SVGDefs(CurrentNode, this, SS);
                        MyElements.Add(NewElement);
                        if (NewElement.Id != null)
                        {
                            SS.Add(NewElement.Id, NewElement);
                        }
                        break;
                    case "g":
                        NewElement = new SVGGroup(CurrentNode, this, SS);
                        MyElements.Add(NewElement);
                        if (NewElement.Id != null)
                        {
                            SS.Add(NewElement.Id, NewElement);
                        }
                        break;
                    case "use":
                        NewElement = new SVGUse(CurrentNode, this, SS);
                        MyElements.Add(NewElement);
                        if (NewElement.Id != null)
                        {
                            SS.Add(NewElement.Id, NewElement);
                        }
                        break;
                    case "path":
                        NewElement = new SVGPath(CurrentNode, this, SS);
                        MyElements.Add(NewElement);
                        if (NewElement.Id != null)
                        {
                            SS.Add(NewElement.Id, NewElement);
                        }
                        break;
                    case "rect":
                    case "circle":
                    case "ellipse":
                    case "polyline":
                    case "polygon":
                    case "line":
                        // Basic shapes are routed to SVGPath along with their lowercased tag name,
                        // which distinguishes them from a plain "path" element built by the other
                        // constructor.
                        NewElement = new SVGPath(Tools.StringToLower(CurrentNode.Name), CurrentNode, this, SS);
                        MyElements.Add(NewElement);
                        if (NewElement.Id != null)
                        {
                            SS.Add(NewElement.Id, NewElement);
                        }
                        break;
                    case "style":
                        // A style element does not become a child; its node goes straight to the
                        // style sheet. This happens after this object's own SVGStyle was built.
                        SS.Add(CurrentNode);
                        break;
                    case "lineargradient":
                        NewElement = new SVGLinearGradient(CurrentNode, this, SS);
                        MyElements.Add(NewElement);
                        if (NewElement.Id != null)
                        {
                            SS.Add(NewElement.Id, NewElement);
                        }
                        break;
                    case "radialgradient":
                        NewElement = new SVGRadialGradient(CurrentNode, this, SS);
                        MyElements.Add(NewElement);
                        if (NewElement.Id != null)
                        {
                            SS.Add(NewElement.Id, NewElement);
                        }
                        break;
                    // These tags are skipped explicitly. Any other tag is skipped as well, because
                    // the switch has no default case.
                    case "title":
                    case "desc":
                    case "#comment":
                    case "#significant-whitespace":
                    case "text":
                    case "inkscape:path-effect":
                        //Ignore these.
                        break;
                }

                // The walk ends when NextSibling returns null.
                CurrentNode = CurrentNode.NextSibling;
            }
        }

        public SVGObjectTypes Type
        {
            get
            {
                return SVGObjectTypes.Defs;
            }
        }

        public void Render(HCGraphics Canvas)
        {
        }
        public void Convert(DrawingData Data, ConvertState State, int Quality)
        {
        }
    }

    /// <summary>
    /// Carries the current transform through conversion. It starts as a fresh HCMatrix, and the
    /// setter replaces the reference rather than changing the matrix in place.
    /// </summary>
    internal class ConvertState
    {
        private HCMatrix MyTransform = new HCMatrix();

        public ConvertState()
        { }

        public HCMatrix Transform
        {
            get { return MyTransform; }
            set { MyTransform = value; }
        }
    }
}
