/*
 * Reads one gradient stop: an integer offset, plus a colour and opacity. The stop-color and
 * stop-opacity attributes are applied first and the inline style attribute last, so a style
 * declaration overrides the attribute of the same name.
 */
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.SVG
{
	internal class SVGStop
	{
		public int Offset = 0;
		public HCColor Color = HCColors.Black;
		public double Opacity = 1.0;

		public SVGStop(XmlNode Node)
		{
			if (Node["offset"] != null)
				Offset = Tools.ToInt(Node["offset"].Value);
			if (Node["stop-color"] != null)
				SetStyle("stop-color", Node["stop-color"].Value);
			if (Node["stop-opacity"] != null)
				SetStyle("stop-opacity", Node["stop-opacity"].Value);
			if (Node["style"] != null)
				Parse(Node["style"].Value);
		}

		/// <summary>
		/// Names are matched exactly, with no trimming or lowercasing, so "Stop-Color" is ignored.
		/// </summary>
		private void SetStyle(string Name, string Value)
		{
			switch (Name)
			{
				case "stop-color":
					// A colour Tools.ToWebColor cannot read falls back to black.
					Color = Tools.ToWebColor(Value, HCColors.Black);
					break;
				case "stop-opacity":
					// Unlike in SVGStyle, the opacity is not clamped to 0..1 here.
					Opacity = Tools.ToDouble(Value);
					break;
			}
		}

		private void Parse(string Body)
		{
			if (!string.IsNullOrEmpty(Body))
			{
				char Current;
				// While Stage is true, characters build the name; after ':' they build the value.
				// Spaces are dropped from names but kept in values, and tabs and line breaks are
				// dropped everywhere.
				bool Stage = true;
				HCStringBuilder Name = new HCStringBuilder();
				HCStringBuilder Value = new HCStringBuilder();

				for (int a = 0; a < Body.Length; a++)
				{
					Current = Body[a];

					switch (Current)
					{
						case ':':
							Stage = false;
							break;
						case ';':
							Stage = true;
							SetStyle(Name.ToString(), Value.ToString());
							Name.Length = 0;
							Value.Length = 0;
							break;
						case '\t':
						case '\n':
						case '\r':
							break;
						default:
							switch (Current)
							{
								case ' ':
									if (!Stage)
										Value.Append(Current);
									break;
								default:
									if (Stage)
										Name.Append(Current);
									else
										Value.Append(Current);
									break;
							}
							break;
					}
				}

				// Applies a last declaration that has no closing ';'.
				if (Name.Length > 0)
					SetStyle(Name.ToString(), Value.ToString());
			}
		}
	}
}
