/*
 * Holds one guide line as a vertical flag and a position, read from the node's vertical and value
 * entries and written back by ToXml as attributes of those names. Only the Value setter reports
 * through GlobalChange.ChangeValue; the constructors, Duplicate and the Vertical setter set fields
 * directly.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.CustomValues
{
	public class Guide
	{
		public Guide()
		{ }

		public Guide(bool NewVertical, double NewValue)
		{
			MyVertical = NewVertical;
			MyValue = NewValue;
		}

		public Guide(XmlNode N)
		{
			if (N["vertical"] != null)
				MyVertical = Convert.ToBoolean(N["vertical"].Value);

			if (N["value"] != null)
				MyValue = Tools.ToDouble(N["value"].Value);
		}

		public bool Match(Guide OldGuide)
		{
			return (MyValue == OldGuide.Value && MyVertical == OldGuide.Vertical);
		}

		public Guide Duplicate()
		{
			return new Guide(MyVertical, MyValue);
		}

		private double MyValue;
		public bool Vertical
		{
			get { return MyVertical; }
			set { MyVertical = value; }
		}

		private bool MyVertical;
		public double Value
		{
			get { return MyValue; }
			set
			{
				MyValue = value;
				GlobalChange.ChangeValue(this, "Value");
			}
		}

		public string ToXml()
		{
			return "\t\t<Guide vertical=\"" + Vertical
				+ "\" value=\"" + Value + "\" />\r\n";
		}
	}
}
