/*
 * Reads a radial gradient element down to one start and end colour with opacity, plus a centre
 * point. The colours come from the first and last stop and the centre from the cx, cy, fx and fy
 * attributes. The constructor records an xlink:href target with any leading '#' removed, then
 * loads the element. UpdateLink must run later, once the stylesheet holds the linked object, to
 * fill in what this element did not give itself. Render and Convert do nothing, so the gradient
 * serves only as data read through its properties.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using LordaNo.VectorDrawing;
using PeldeLia.Xml;

namespace LordaNo.SVG
{
	internal class SVGRadialGradient : ISVGObject
	{
		private ISVGObject MyParent;
		private SVGStyle MyStyle;
		private string MyId;
		private string MyLink;
		/// <summary>
		/// With no stops and no usable link, both ends stay opaque black.
		/// </summary>
		private HCColor MyStartColor = HCColors.Black;
		private HCColor MyEndColor = HCColors.Black;
		/// <summary>
		/// The default centre is 50 with both percent flags true, that is, the middle of the box.
		/// </summary>
		private double MyCX = 50.0;
		private double MyCY = 50.0;
		private double MyStartOpacity = 1.0;
		private double MyEndOpacity = 1.0;
		private bool MyCXPercent = true;
		private bool MyCYPercent = true;
		/// <summary>
		/// Load sets these flags so that UpdateLink copies only the values this element lacks.
		/// </summary>
		private bool MyHasStops = false;
		private bool MyHasCentre = false;

		/// <summary>
		/// Leaves every field at its default, with no id and no link.
		/// </summary>
		public SVGRadialGradient()
		{
		}

		public SVGRadialGradient(XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS)
		{
			MyParent = NewParent;
			if (Node["xlink:href"] != null)
			{
				MyLink = Node["xlink:href"].Value;
				if (MyLink.StartsWith("#"))
					MyLink = MyLink.Substring(1);
			}
			// Load runs after the link is recorded but does not read it.
			Load(Node, SS);
		}

		/// <summary>
		/// Copies colours and opacities from the linked gradient, and also the centre when that
		/// gradient is radial; a linear gradient leaves the centre alone. Stops or a centre given
		/// on this gradient itself are kept. The linked gradient is resolved first, so chains are
		/// followed to their end.
		/// </summary>
		public void UpdateLink(SVGStyleSheet SS)
		{
			if (!string.IsNullOrEmpty(MyLink))
			{
				ISVGObject Object = SS.GetObject(MyLink);
				// Clearing the link before following it makes a second or nested call do nothing,
				// which ends the recursion of a chain that links back to this gradient.
				MyLink = null;
				if (Object != null && Object.Type == SVGObjectTypes.RadialGradient)
				{
					SVGRadialGradient NewGradient = (SVGRadialGradient)Object;
					NewGradient.UpdateLink(SS);
					if (!MyHasStops)
					{
						MyStartColor = NewGradient.StartColor;
						MyEndColor = NewGradient.EndColor;
						MyStartOpacity = NewGradient.StartOpacity;
						MyEndOpacity = NewGradient.EndOpacity;
					}
					if (!MyHasCentre)
					{
						MyCX = NewGradient.CX;
						MyCY = NewGradient.CY;
						MyCXPercent = NewGradient.CXPercent;
						MyCYPercent = NewGradient.CYPercent;
					}
				}
				else if (Object != null && Object.Type == SVGObjectTypes.LinearGradient)
				{
					SVGLinearGradient NewGradient = (SVGLinearGradient)Object;
					NewGradient.UpdateLink(SS);
					if (!MyHasStops)
					{
						MyStartColor = NewGradient.StartColor;
						MyEndColor = NewGradient.EndColor;
						MyStartOpacity = NewGradient.StartOpacity;
						MyEndOpacity = NewGradient.EndOpacity;
					}
				}
			}
		}

		public string Id
		{
			get
			{
				return MyId;
			}
		}

		public HCColor StartColor
		{
			get
			{
				return MyStartColor;
			}
		}

		public HCColor EndColor
		{
			get
			{
				return MyEndColor;
			}
		}

		public double StartOpacity
		{
			get
			{
				return MyStartOpacity;
			}
		}

		public double EndOpacity
		{
			get
			{
				return MyEndOpacity;
			}
		}

		public double CX
		{
			get
			{
				return MyCX;
			}
		}

		public double CY
		{
			get
			{
				return MyCY;
			}
		}

		public bool CXPercent
		{
			get
			{
				return MyCXPercent;
			}
		}

		public bool CYPercent
		{
			get
			{
				return MyCYPercent;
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
			if (Node["id"] != null)
				MyId = Node["id"].Value;
			if (Node["cx"] != null)
			{
				string Value = Node["cx"].Value;
				// The percent flag is only ever cleared here, so a value containing '%' keeps the
				// default true. For cx="120", CXPercent becomes false and CX becomes 120.
				if (Value.IndexOf('%') == -1)
					MyCXPercent = false;
				MyCX = Tools.ToDouble(Value);
			}
			if (Node["cy"] != null)
			{
				string Value = Node["cy"].Value;
				if (Value.IndexOf('%') == -1)
					MyCYPercent = false;
				MyCY = Tools.ToDouble(Value);
			}
			// fx and fy are read after cx and cy and overwrite them, so the focal point wins. For
			// cx="50%" with fx="20", CX is 20 and CXPercent is false.
			if (Node["fx"] != null)
			{
				string Value = Node["fx"].Value;
				if (Value.IndexOf('%') == -1)
					MyCXPercent = false;
				MyCX = Tools.ToDouble(Value);
			}
			if (Node["fy"] != null)
			{
				string Value = Node["fy"].Value;
				if (Value.IndexOf('%') == -1)
					MyCYPercent = false;
				MyCY = Tools.ToDouble(Value);
			}
			// Any one of the four attributes counts as a centre, so UpdateLink will not copy the
			// linked gradient's centre.
			MyHasCentre = Node["cx"] != null || Node["cy"] != null || Node["fx"] != null || Node["fy"] != null;
			XmlNode TempNode = Node.FirstChild;
			List<SVGStop> Stops = new List<SVGStop>();
			while (TempNode != null)
			{
				// Only children named "stop" are collected, and every other child, whitespace
				// included, is skipped.
				switch (Tools.StringToLower(TempNode.Name))
				{
					case "stop":
						Stops.Add(new SVGStop(TempNode));
						break;
					case "#significant-whitespace":
						break;
				}
				TempNode = TempNode.NextSibling;
			}
			// Stops are used in document order and not sorted by offset. Only the first and last
			// stop matter, so middle stops and offsets are dropped.
			if (Stops.Count > 0)
			{
				MyStartColor = Stops[0].Color;
				MyEndColor = Stops[Stops.Count - 1].Color;
				MyStartOpacity = Stops[0].Opacity;
				MyEndOpacity = Stops[Stops.Count - 1].Opacity;
				MyHasStops = true;
			}
		}

		#region ISVGObject Members

		public SVGObjectTypes Type
		{
			get
			{
				return SVGObjectTypes.RadialGradient;
			}
		}

		public void Render(HCGraphics Canvas)
		{
		}

		public void Convert(DrawingData Data, ConvertState State, int Quality)
		{
		}

		#endregion
	}
}
