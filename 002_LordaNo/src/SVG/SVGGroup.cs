/*
 * Builds a tree of SVG objects from the children of one XML node. It picks a type by the
 * lowercased element name, adds each built child to an ordered list, registers every child that
 * has an id in a style sheet, and feeds style nodes into that sheet. The one sheet instance is
 * passed down into nested groups, so ids from any depth land in the same sheet. Render saves the
 * canvas state, applies the group transform, draws the children in document order and then
 * restores the state. Convert composes the group transform onto a copy of the current ConvertState
 * transform, converts the children and then puts the previous transform back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PeldeLia;
using PeldeLia.Xml;
using LordaNo.VectorDrawing;

namespace LordaNo.SVG
{
	class SVGGroup : ISVGObject
	{
		private ISVGObject MyParent;
		private SVGStyle MyStyle;
		private string MyId;
		/// <summary>
		/// Children are kept in document order, and Render and Convert walk them in this order, so
		/// later elements are handled after earlier ones.
		/// </summary>
		private List<ISVGObject> MyElements = new List<ISVGObject>();
		/// <summary>
		/// Starts as a new matrix and is replaced only when a transform value is found; Render and
		/// Convert still check for null before using it.
		/// </summary>
		private HCMatrix MyTransform = new HCMatrix();

		public SVGGroup() { }

		/// <summary>
		/// Constructor for nested groups. The style is built from the node before Load runs, and
		/// the caller's sheet is reused so ids registered here stay visible to the whole tree.
		/// </summary>
		public SVGGroup(XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS)
		{
			MyParent = NewParent;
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

		/// <summary>
		/// Parses the text and loads its root element through Load(XmlNode), so it gets a fresh
		/// style sheet. Elements are appended and never cleared, so a second call adds to the
		/// existing children.
		/// </summary>
		public void LoadFromXml(string Source)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Source);
			Load(doc.DocumentElement);
		}

		public void Load(XmlNode Node)
		{
			// The new empty sheet is shared only by this load and the objects built under it.
			SVGStyleSheet SS = new SVGStyleSheet();
			Load(Node, SS);
		}

		private void Load(XmlNode Node, SVGStyleSheet SS)
		{
			if (Node["transform"] != null)
			{
				MyTransform = SVGStyleSheet.LoadTransform(Node["transform"].Value);
			}

			if (Node["id"] != null)
				MyId = Node["id"].Value;

			// Walks the direct children through NextSibling. Nested levels are handled by the
			// child constructors, not by this loop.
			XmlNode node = Node.FirstChild;
			ISVGObject Child = null;
			while (node != null)
			{
                // Lowercasing lets mixed-case names such as linearGradient match the lowercase
                // case labels.
                switch (Tools.StringToLower(node.Name))
                {
                    case "defs":
                        Child = new SVGDefs(node, this, SS);
                        MyElements.Add(Child);
                        if (Child.Id != null)
                            SS.Add(Child.Id, Child);
                        break;
                    case "g":
                    case "switch":
                        // A switch element is loaded like a plain group, so every one of its
                        // children is kept.
                        Child = new SVGGroup(node, this, SS);
                        MyElements.Add(Child);
                        if (Child.Id != null)
                            SS.Add(Child.Id, Child);
                        break;
                    case "use":
                        Child = new SVGUse(node, this, SS);
                        MyElements.Add(Child);
                        if (Child.Id != null) SS.Add(Child.Id, Child);
                        break;
                    case "path":
                        Child = new SVGPath(node, this, SS);
                        MyElements.Add(Child);
                        if (Child.Id != null)
                            SS.Add(Child.Id, Child);
                        break;
                    case "rect":
                    case "circle":
                    case "ellipse":
                    case "polyline":
                    case "polygon":
                    case "line":
                        // The lowercased element name is passed so that the one SVGPath type can
                        // tell which basic shape it is building.
                        Child = new SVGPath(Tools.StringToLower(node.Name), node, this, SS);
                        MyElements.Add(Child);
                        if (Child.Id != null)
                            SS.Add(Child.Id, Child);
                        break;
                    // Style content goes only into the sheet, and nothing is added to MyElements.
                    case "style":
                        SS.Add(node);
                        break;
                    case "lineargradient":
                        Child = new SVGLinearGradient(node, this, SS);
                        MyElements.Add(Child);
                        if (Child.Id != null) SS.Add(Child.Id, Child);
                        break;
                    case "radialgradient":
                        Child = new SVGRadialGradient(node, this, SS);
                        MyElements.Add(Child);
                        if (Child.Id != null) SS.Add(Child.Id, Child);
                        break;
                    // These names, and any name not listed, produce no child and are skipped.
                    case "title":
                    case "desc":
                    case "#comment":
                    case "text":
                    case "#significant-whitespace":
                    case "inkscape:path-effect":
                        break;
                }
                node = node.NextSibling;
			}
		}

		public SVGObjectTypes Type
		{
			get { return SVGObjectTypes.Group; }
		}

		public void Render(HCGraphics Canvas)
		{
			// SaveState is paired with RestoreState so this group's transform does not carry over
			// to the siblings drawn after it.
			Canvas.SaveState();
			if (MyTransform != null)
				Canvas.MultiplyTransform(MyTransform);
			for (int i = 0; i < MyElements.Count; i++)
			{
				MyElements[i].Render(Canvas);
			}
			Canvas.RestoreState();
		}

		public void Convert(DrawingData Data, int Quality)
		{
			ConvertState State = new ConvertState();

			Convert(Data, State, Quality);

		}

        public void Convert(DrawingData Data, ConvertState State, int Quality)
		{
			// Holds the incoming matrix so it can be restored after the children are converted.
			HCMatrix m = State.Transform;

			if (MyTransform != null)
			{
				// Multiplies a duplicate so the parent's matrix object is left unchanged while the
				// children use the combined transform.
				HCMatrix n = State.Transform.Duplicate();
				n.Multiply(MyTransform);
				State.Transform = n;
			}

			for (int i = 0; i < MyElements.Count; i++)
			{
                MyElements[i].Convert(Data, State, Quality);
			}
            // Restores the parent's transform even when this group had none.
            State.Transform = m;
		}
	}
}
