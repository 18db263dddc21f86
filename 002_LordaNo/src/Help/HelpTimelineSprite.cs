/*
 * Reads one timeline sprite from XML: id, shape type, label, colour, index, a timeline flag and
 * its own list of keyframes. Each optional attribute falls back to the field default.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	internal class HelpTimelineSprite
	{
		private HelpMenuData MyMenu = null;
		private string MyText;
		private string MyId;
		private List<HelpTimelineFrame> MyItems = new List<HelpTimelineFrame>();
		private int MyIndex = 1;
		/// <summary>
		/// Kept whenever the node has no type attribute.
		/// </summary>
		private string MyType = "Circle";
		private HCColor MyColor = HCColors.White;
		private bool MyUseTimeline = true;

		public HelpTimelineSprite(XmlNode N)
		{
			if (N["index"] != null)
			{
				MyIndex = Tools.ToInt(N["index"].Value);
			}

			if (N["id"] != null)
			{
				MyId = N["id"].Value;
			}

			if (N["type"] != null)
			{
				MyType = N["type"].Value;
			}

			if (N["text"] != null)
			{
				MyText = N["text"].Value;
			}

			if (N["usetimeline"] != null)
			{
				MyUseTimeline = Convert.ToBoolean(N["usetimeline"].Value);
			}

			if (N["color"] != null)
			{
				// White is passed as the second argument, the same value as the field default.
				MyColor = Tools.ToColor(N["color"].Value, HCColors.White);
			}

			// Frame children become this sprite's keyframes in file order, and a later Menu child
			// replaces an earlier one.
			for (XmlNode Child = N.FirstChild; Child != null; Child = Child.NextSibling)
			{
				if (Child.Name == "Frame")
				{
					MyItems.Add(new HelpTimelineFrame(Child));
				}
				else if (Child.Name == "Menu")
				{
					MyMenu = new HelpMenuData(Child);
				}
			}
		}

		public HelpMenuData Menu { get { return MyMenu; } }
		public HCColor Color { get { return MyColor; } }
		public bool UseTimeline { get { return MyUseTimeline; } }
		public int Index { get { return MyIndex; } }
		public string Id { get { return MyId; } }
		public string Type { get { return MyType; } }
		public string Text { get { return MyText; } }
		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public List<HelpTimelineFrame> Frames { get { return MyItems; } }
	}
}
