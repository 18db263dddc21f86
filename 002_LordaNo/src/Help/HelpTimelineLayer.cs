/*
 * Reads one timeline layer from XML: a lock flag, an index and its Sprite children. The sprites
 * are exposed read-only through Count and the indexer.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	internal class HelpTimelineLayer
	{
		private bool MyLock = false;
		private HelpMenuData MyMenu = null;
		private List<HelpTimelineSprite> MyItems = new List<HelpTimelineSprite>();
		private int MyIndex = 1;

		public HelpTimelineLayer(XmlNode N)
		{
			if (N["lock"] != null)
			{
				MyLock = Convert.ToBoolean(N["lock"].Value);
			}

			if (N["index"] != null)
			{
				MyIndex = Tools.ToInt(N["index"].Value);
			}

			// Sprite children are kept in file order. If several Menu children appear, the last
			// one wins, and other child names are ignored.
			for (XmlNode Child = N.FirstChild; Child != null; Child = Child.NextSibling)
			{
				if (Child.Name == "Sprite")
				{
					MyItems.Add(new HelpTimelineSprite(Child));
				}
				else if (Child.Name == "Menu")
				{
					MyMenu = new HelpMenuData(Child);
				}
			}
		}

		public HelpMenuData Menu { get { return MyMenu; } }
		public int Index { get { return MyIndex; } }
		public bool Lock { get { return MyLock; } }
		public int Count { get { return MyItems.Count; } }
		public HelpTimelineSprite this[int Index] { get { return MyItems[Index]; } }
	}
}
