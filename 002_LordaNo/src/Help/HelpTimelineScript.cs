/*
 * Reads a timeline script from XML, collecting its Frame children in file order. Frames returns
 * the internal list itself, so changes made through it alter this object.
 */
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	internal class HelpTimelineScript
	{
		private HelpMenuData MyMenu = null;
		private List<HelpTimelineFrame> MyItems = new List<HelpTimelineFrame>();

		public HelpTimelineScript(XmlNode N)
		{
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

		public List<HelpTimelineFrame> Frames { get { return MyItems; } }
	}
}
