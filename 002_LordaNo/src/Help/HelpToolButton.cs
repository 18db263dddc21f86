/*
 * Reads one tool button from XML: its label, its selected state and an icon name taken from the
 * node's inner text.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	internal class HelpToolButton
	{
		private bool MySelected = false;
		private string MyText = "~New";
		private string MyIcon = "New";

		public HelpToolButton(XmlNode N)
		{
			if (N["text"] != null)
			{
				MyText = N["text"].Value;
			}

			if (N["selected"] != null)
			{
				MySelected = Convert.ToBoolean(N["selected"].Value);
			}

			// This is assigned unconditionally, so the field's default icon name is always
			// replaced.
			MyIcon = N.InnerText;
		}

		public bool Selected { get { return MySelected; } }
		public string Text { get { return MyText; } }
		public string Icon { get { return MyIcon; } }
	}
}
