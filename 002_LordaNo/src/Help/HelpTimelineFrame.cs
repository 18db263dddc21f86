/*
 * Holds one keyframe of a help timeline, read once from an XML node: selected, play, visible and
 * transition flags plus a time value. Each one keeps its field default unless the node supplies
 * it.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.Help
{
	internal class HelpTimelineFrame
	{
		private bool MySelected = false;
		private bool MyPlay = false;
		private int MyTime = 0;
		private bool MyVisible = true;
		private bool MyTransition = true;

		/// <summary>
		/// Each attribute is optional. A missing one keeps the defaults above: visible and
		/// transition true, the other flags false, time 0.
		/// </summary>
		public HelpTimelineFrame(XmlNode N)
		{
			if (N["selected"] != null)
			{
				MySelected = Convert.ToBoolean(N["selected"].Value);
			}

			if (N["transition"] != null)
			{
				MyTransition = Convert.ToBoolean(N["transition"].Value);
			}

			if (N["play"] != null)
			{
				MyPlay = Convert.ToBoolean(N["play"].Value);
			}

			if (N["visible"] != null)
			{
				MyVisible = Convert.ToBoolean(N["visible"].Value);
			}

			if (N["time"] != null)
			{
				MyTime = Tools.ToInt(N["time"].Value);
			}
		}

		public bool Play { get { return MyPlay; } }
		public bool Transition { get { return MyTransition; } }
		public bool Selected { get { return MySelected; } }
		public bool Visible { get { return MyVisible; } }
		public int Time { get { return MyTime; } }
	}
}
