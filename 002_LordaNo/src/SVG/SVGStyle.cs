/*
 * Resolves an element's paint settings: fill, stroke, stroke width, opacities, a fill reference id
 * and a dash length. The node constructor starts from defaults for the owner's type. SS.SetBase
 * then copies values from the parent, the tag rule and the class rules, and the element's own
 * attributes and style override them. Each *Set flag records that a value was set on this style
 * itself, and SVGStyleSheet.AddBase copies only flagged values into other styles. The string
 * constructor parses a CSS rule body for the stylesheet.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.SVG
{
	internal class SVGStyle
	{
		/// <summary>
		/// Transparent stands for "not painted" until something sets a colour.
		/// </summary>
		private HCColor MyFill = HCColors.Transparent;
		private HCColor MyStroke = HCColors.Transparent;
		private double MyStrokeWidth = 1.0;
		private double MyStrokeOpacity = 1.0;
		private double MyFillOpacity = 1.0;
		private double MyOpacity = 1.0;
		private string MyFillId = null;
		private double MyDashLength = 0.0;
        public bool DashLengthSet = false;

		public bool FillSet = false;
		public bool StrokeSet = false;
		public bool StrokeWidthSet = false;
		public bool OpacitySet = false;
		public bool FillOpacitySet = false;
		public bool StrokeOpacitySet = false;

		public SVGStyle(XmlNode Node, ISVGObject NewOwner, SVGStyleSheet SS)
		{
			switch (NewOwner.Type)
			{
				case SVGObjectTypes.Path:
					// Only path owners default to a black fill.
					MyFill = HCColors.Black;
					break;
				default:
					break;
			}

			// Inherited values are applied before this element's own attributes so that the
			// element's values win.
			SS.SetBase(Node, NewOwner, this);

			if (Node["fill"] != null)
				SetStyle("fill", Node["fill"].Value);
			if (Node["stroke"] != null)
				SetStyle("stroke", Node["stroke"].Value);
			if (Node["stroke-width"] != null)
				SetStyle("stroke-width", Node["stroke-width"].Value);
			// The style attribute is parsed after fill, stroke and stroke-width but before the
			// opacity and dasharray attributes. So for opacity, stroke-opacity, fill-opacity and
			// stroke-dasharray the attribute beats the style declaration.
			if (Node["style"] != null)
				Parse(Node["style"].Value);
			if (Node["opacity"] != null)
				SetStyle("opacity", Node["opacity"].Value);
			if (Node["stroke-opacity"] != null)
				SetStyle("stroke-opacity", Node["stroke-opacity"].Value);
			if (Node["fill-opacity"] != null)
				SetStyle("fill-opacity", Node["fill-opacity"].Value);
			if (Node["stroke-dasharray"] != null)
				SetStyle("stroke-dasharray", Node["stroke-dasharray"].Value);
		}

		public SVGStyle(string Body)
		{
			Parse(Body);
		}

		private void SetStyle(string Name, string Value)
		{
			// An empty name or value is ignored. The name is trimmed and lowercased, but only the
			// fill value is trimmed.
			if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Value))
			{
				switch (Tools.StringToLower(Name.Trim()))
				{
					case "stroke-width":
						MyStrokeWidth = Tools.ToDouble(Value);
						// A width between 0 and 1 is raised to 1 (0.5 becomes 1), while 0 and
						// negative widths are kept.
						if (MyStrokeWidth > 0 && MyStrokeWidth < 1)
							MyStrokeWidth = 1;
                        StrokeWidthSet = true;
						break;
					case "stroke":
						MyStroke = Tools.ToWebColor(Value, MyStroke);
                        StrokeSet = true;
						break;
					case "fill":
						Value = Value.Trim();
						// "none" makes the fill transparent without setting FillSet or clearing
						// FillId, so AddBase does not pass it on.
						if (Value != "none")
						{
							// A url(...) fill records the referenced id and leaves the fill colour
							// unchanged.
							if (Value.StartsWith("url"))
								SetFillId(Value);
							else
								MyFill = Tools.ToWebColor(Value, MyFill);
                            FillSet = true;
						}
						else
							MyFill = HCColors.Transparent;
						break;
					case "opacity":
						MyOpacity = Tools.ToDouble(Value);
						// Clamped into 0..1: 1.7 becomes 1 and -0.2 becomes 0.
						if (MyOpacity < 0)
							MyOpacity = 0;
						else if (MyOpacity > 1)
							MyOpacity = 1;
                        OpacitySet = true;
						break;
					case "stroke-opacity":
						MyStrokeOpacity = Tools.ToDouble(Value);
						if (MyStrokeOpacity < 0)
							MyStrokeOpacity = 0;
						else if (MyStrokeOpacity > 1)
							MyStrokeOpacity = 1;
                        StrokeOpacitySet = true;
						break;
					case "fill-opacity":
						MyFillOpacity = Tools.ToDouble(Value);
						if (MyFillOpacity < 0)
							MyFillOpacity = 0;
						else if (MyFillOpacity > 1)
							MyFillOpacity = 1;
                        FillOpacitySet = true;
						break;
					case "stroke-dasharray":
						// The dash length is the average of the space-separated entries: "5 3"
						// gives 8 / 2 = 4. Empty entries from repeated spaces still count in the
						// divisor.
						string[] Values = Value.Split(new char[] { ' ' });
						double ValuesCount = 0;
						for(int b = 0; b < Values.Length; b++)
							ValuesCount += Tools.ToDouble(Values[b]);
						MyDashLength = ValuesCount / Values.Length;
						DashLengthSet = true;
						break;
				}
			}
		}

		public double DashLength
		{
			get
			{
				return MyDashLength;
			}
			set
			{
				MyDashLength = value;
			}
		}

		private void SetFillId(string Value)
		{
			// Takes the text between the first '(' and the last ')', trimmed and without a leading
			// '#': "url(#grad1)" gives "grad1". If either bracket is missing, FillId is left
			// unchanged.
			int Start = Value.IndexOf('(');
			int End = Value.LastIndexOf(')');
			if (Start > -1 && End > -1)
			{
				string FillId = Value.Substring(Start + 1, End - Start - 1).Trim();
				if (FillId.StartsWith("#"))
					FillId = FillId.Substring(1);
				MyFillId = FillId;
			}
		}

		/// <summary>
		/// Splits "name:value;" pairs: spaces are kept only in values, and tabs and line breaks are
		/// dropped. A final pair without ';' is applied after the loop.
		/// </summary>
		private void Parse(string Body)
		{
			if (!string.IsNullOrEmpty(Body))
			{
				char Current;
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

				if (Name.Length > 0)
					SetStyle(Name.ToString(), Value.ToString());
			}
		}

		public string FillId
		{
			get
			{
				return MyFillId;
			}
			set
			{
				MyFillId = value;
			}
		}

		/// <summary>
		/// These setters, used by AddBase, do not set the matching *Set flags.
		/// </summary>
		public HCColor Fill
		{
			get
			{
				return MyFill;
			}
			set
			{
				MyFill = value;
			}
		}

		public HCColor Stroke
		{
			get
			{
				return MyStroke;
			}
			set
			{
				MyStroke = value;
			}
		}

		public double StrokeWidth
		{
			get
			{
				return MyStrokeWidth;
			}
			set
			{
				MyStrokeWidth = value;
			}
		}

		public double StrokeOpacity
		{
			get
			{
				return MyStrokeOpacity;
			}
			set
			{
				MyStrokeOpacity = value;
			}
		}

		public double FillOpacity
		{
			get
			{
				return MyFillOpacity;
			}
			set
			{
				MyFillOpacity = value;
			}
		}

		public double Opacity
		{
			get
			{
				return MyOpacity;
			}
			set
			{
				MyOpacity = value;
			}
		}
	}
}
