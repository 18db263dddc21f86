/*
 * Reduces a linear gradient element to a start colour and opacity (from the first stop), an end
 * colour and opacity (from the last stop) and a direction angle in degrees computed from x1, y1,
 * x2 and y2. A link given in xlink:href is stored without its '#' and resolved later by
 * UpdateLink, which copies values from the referenced gradient only where this one has none of its
 * own. Render and Convert draw nothing, so other code reads the gradient only through its
 * properties.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;
using LordaNo.VectorDrawing;

namespace LordaNo.SVG
{
	class SVGLinearGradient : ISVGObject
	{
		private ISVGObject MyParent;
		private SVGStyle MyStyle;
		private string MyId;
		private double MyAngle;
        /// <summary>
        /// Id of the referenced gradient without the leading '#'. It is set to null once UpdateLink
        /// has run.
        /// </summary>
        private string MyLink;
		private HCColor MyStartColor = HCColors.Black;
		private HCColor MyEndColor = HCColors.Black;
		private double MyStartOpacity = 1.0;
		private double MyEndOpacity = 1.0;
		/// <summary>
		/// The two flags record values loaded from this element, so that UpdateLink does not
		/// overwrite them with linked ones.
		/// </summary>
		private bool MyHasStops = false;
		private bool MyHasAngle = false;

		/// <summary>
		/// Factor for converting degrees to radians. GetAng divides by it to turn radians into
		/// degrees.
		/// </summary>
		private double Rad = Math.PI / 180;

		public SVGLinearGradient() { }

		public SVGLinearGradient(XmlNode Node, ISVGObject NewParent,SVGStyleSheet SS)
		{
			MyParent = NewParent;

            if (Node["xlink:href"] != null)
            {
                MyLink = Node["xlink:href"].Value;
                // The '#' is removed so the link matches ids as they were registered in the style
                // sheet.
                if (MyLink.StartsWith("#")) MyLink = MyLink.Substring(1);
            }
			Load(Node, SS);
		}

        /// <summary>
        /// Copies colours from the referenced gradient, resolving that gradient's own link first.
        /// The link is cleared before that, so a later or nested call does nothing.
        /// </summary>
        public void UpdateLink(SVGStyleSheet SS)
        {
            if (!string.IsNullOrEmpty(MyLink))
            {
                ISVGObject Object = SS.GetObject(MyLink);
                MyLink = null;
                if (Object != null && Object.Type == SVGObjectTypes.LinearGradient)
                {
                    SVGLinearGradient Link = (SVGLinearGradient)Object;
                    Link.UpdateLink(SS);
                    if (!MyHasStops)
                    {
                        MyStartColor = Link.StartColor;
                        MyEndColor = Link.EndColor;
                        MyStartOpacity = Link.StartOpacity;
                        MyEndOpacity = Link.EndOpacity;
                    }
                    if (!MyHasAngle)
                        MyAngle = Link.Angle;
                }
                else if (Object != null && Object.Type == SVGObjectTypes.RadialGradient)
                {
                    // A radial target supplies colours and opacities only, and the angle stays as
                    // loaded.
                    SVGRadialGradient Link = (SVGRadialGradient)Object;
                    Link.UpdateLink(SS);
                    if (!MyHasStops)
                    {
                        MyStartColor = Link.StartColor;
                        MyEndColor = Link.EndColor;
                        MyStartOpacity = Link.StartOpacity;
                        MyEndOpacity = Link.EndOpacity;
                    }
                }
            }
        }

		public string Id
		{
			get { return MyId; }
		}

		public HCColor StartColor
		{
			get { return MyStartColor; }
		}

		public HCColor EndColor
		{
			get { return MyEndColor; }
		}

		public double StartOpacity
		{
			get { return MyStartOpacity; }
		}

		public double EndOpacity
		{
			get { return MyEndOpacity; }
		}

		public double Angle
		{
			get { return MyAngle; }
		}

		public SVGStyle Style
		{
			get { return MyStyle; }
		}

		public ISVGObject Parent
		{
			get { return MyParent; }
		}

		private void Load(XmlNode Node,SVGStyleSheet SS)
		{
			if (Node["id"] != null)
				MyId = Node["id"].Value;

			// A missing coordinate counts as 0, and any single coordinate is enough to set the
			// angle. For example, only x2="1" gives dx=1, dy=0, which is 0 degrees.
			double x1 = 0, y1 = 0;
			double x2 = 0, y2 = 0;
			bool Has = false;
			if (Node["x1"] != null)
			{
				 x1 = Tools.ToDouble(Node["x1"].Value);
				 Has = true;
			}
			if (Node["x2"] != null)
			{
				x2 = Tools.ToDouble(Node["x2"].Value);
				 Has = true;
			}
			if (Node["y1"] != null)
			{
				y1 = Tools.ToDouble(Node["y1"].Value);
				 Has = true;
			}
			if (Node["y2"] != null)
			{
				y2 = Tools.ToDouble(Node["y2"].Value);
				 Has = true;
			}

			if (Has)
				MyAngle = GetAng(x2 - x1, y2 - y1);
			MyHasAngle = Has;
			
			XmlNode node = Node.FirstChild;
			List<SVGStop> Stops = new List<SVGStop>();
			while (node != null)
			{
                switch (Tools.StringToLower(node.Name))
                {
                    case "stop":
                        Stops.Add(new SVGStop(node));
                        break;
                    case "#significant-whitespace":
                        break;
                }
                node = node.NextSibling;
			}

			// Stops between the first and the last are ignored. With no stops, the colours stay
			// black and fully opaque.
			if (Stops.Count > 0)
			{
				MyStartColor = Stops[0].Color;
				MyEndColor = Stops[Stops.Count - 1].Color;
				MyStartOpacity = Stops[0].Opacity;
				MyEndOpacity = Stops[Stops.Count - 1].Opacity;
				MyHasStops = true;
			}
		}

		/// <summary>
		/// Takes atan(|AY|/|AX|) to get an angle of 0 to 90 degrees, then moves it into its
		/// quadrant. For example, AX=-1, AY=1 gives 45, which becomes 180-45=135. AX=0 with AY&lt;0
		/// gives atan(infinity)=90, which becomes 360-90=270.
		/// </summary>
		private double GetAng(double AX, double AY)
		{
			double value = Math.Atan(Math.Abs(AY) / Math.Abs(AX));
			value = Math.Abs(value);
			value /= Rad;
			if (AX < 0 && AY < 0)
			{
				value = 180 + value;
			}
			else if (AX < 0 && AY >= 0)
			{
				value = 180 - value;
			}
			else if (AY < 0 && AX >= 0)
			{
				value = 360 - value;
			}

			return value;
		}

		public SVGObjectTypes Type
		{
			get { return SVGObjectTypes.LinearGradient; }
		}

		public void Render(HCGraphics Canvas)
		{ }

        public void Convert(DrawingData Data, ConvertState State, int Quality)
		{ }
	}
}
