/*
 * Draws or converts a referenced object again under this element's transform. Load resolves
 * xlink:href against the stylesheet while parsing, so the target must already be registered; an
 * unknown id leaves nothing to draw. Render saves the canvas state, applies the transform, draws
 * and restores. Convert swaps State.Transform while the children run and then puts the old matrix
 * back.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using LordaNo.VectorDrawing;
using PeldeLia.Xml;

namespace LordaNo.SVG
{
	internal class SVGUse : ISVGObject
	{
		private List<ISVGObject> MyElements = new List<ISVGObject>();
		private HCMatrix MyTransform = new HCMatrix();

		private ISVGObject MyParent;
		private SVGStyle MyStyle;

		private string MyId;

		public SVGUse()
		{
		}

		public SVGUse(XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS)
		{
			MyParent = NewParent;
			// The style is built before Load and is exposed only through Style; Render and Convert
			// draw the referenced object with its own style.
			MyStyle = new SVGStyle(Node, this, SS);
			Load(Node, SS);
		}

		public string Id
		{
			get
			{
				return MyId;
			}
		}

		public SVGStyle Style
		{
			get
			{
				return MyStyle;
			}
		}

		public ISVGObject Parent
		{
			get
			{
				return MyParent;
			}
		}

		private void Load(XmlNode Node, SVGStyleSheet SS)
		{
			if (Node["transform"] != null)
				MyTransform = SVGStyleSheet.LoadTransform(Node["transform"].Value);
			if (Node["id"] != null)
				MyId = Node["id"].Value;
			if (Node["xlink:href"] != null)
			{
				string Boo = Node["xlink:href"].Value;
				if (Boo.StartsWith("#"))
					Boo = Boo.Substring(1);
				ISVGObject Mama = SS.GetObject(Boo);
				if (Mama != null)
					MyElements.Add(Mama);
			}
		}

		#region ISVGObject Members

		public SVGObjectTypes Type
		{
			get
			{
				return SVGObjectTypes.Use;
			}
		}

		public void Render(HCGraphics Canvas)
		{
			Canvas.SaveState();
			if (MyTransform != null)
				Canvas.MultiplyTransform(MyTransform);
			for (int a = 0; a < MyElements.Count; a++)
				MyElements[a].Render(Canvas);
			Canvas.RestoreState();
		}

		public void Convert(DrawingData Data, ConvertState State, int Quality)
		{
			HCMatrix OldTransform = State.Transform;
			if (MyTransform != null)
			{
				// The combined matrix is made from a Duplicate instead of by multiplying
				// State.Transform in place, and the previous matrix is restored after the
				// children.
				HCMatrix NewTransform = State.Transform.Duplicate();
				NewTransform.Multiply(MyTransform);
				State.Transform = NewTransform;
			}
			for (int a = 0; a < MyElements.Count; a++)
				MyElements[a].Convert(Data, State, Quality);
			State.Transform = OldTransform;
		}

		#endregion
	}
}
