/*
 * Keeps two lookups: CSS rule styles by selector text, taken from style element text, and parsed
 * objects by id for href and url references. SVGStyle's constructor calls SetBase, which layers
 * the parent style, then the tag-name rule, then class rules in the order of the class attribute
 * onto a style, so each later one overrides earlier values. LoadTransform turns a transform
 * attribute into one matrix, or returns null when the attribute holds no function.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.SVG
{
	internal class SVGStyleSheet
	{
		private Dictionary<string, SVGStyle> MyStyles = new Dictionary<string, SVGStyle>();
		private Dictionary<string, ISVGObject> MyObjects = new Dictionary<string, ISVGObject>();

		public SVGStyleSheet()
		{
		}

		/// <summary>
		/// A later object with the same id replaces the earlier one.
		/// </summary>
		public void Add(string Id, ISVGObject NewObject)
		{
			if (MyObjects.ContainsKey(Id))
				MyObjects.Remove(Id);
			MyObjects.Add(Id, NewObject);
		}

		/// <summary>
		/// Returns null for an unknown id, and callers check for it. A null id throws from
		/// Dictionary.
		/// </summary>
		public ISVGObject GetObject(string Id)
		{
			if (MyObjects.ContainsKey(Id))
				return MyObjects[Id];
			return null;
		}

		public void Add(XmlNode Node)
		{
			// Text before '{' is the selector and text up to '}' is the body. Spaces are dropped
			// from selectors, so "g .a" becomes the key "g.a" and "rect, circle" becomes
			// "rect,circle"; such keys match neither a tag nor a single class.
			string Body = Node.InnerText;
			if (!string.IsNullOrEmpty(Body))
			{
				char Current;
				bool Stage = true;
				HCStringBuilder Selector = new HCStringBuilder();
				HCStringBuilder SelectorBody = new HCStringBuilder();

				for (int a = 0; a < Body.Length; a++)
				{
					Current = Body[a];

					switch (Current)
					{
						case '{':
							Stage = false;
							break;
						case '}':
							Stage = true;
							Add(Selector.ToString(), new SVGStyle(SelectorBody.ToString()));
							Selector.Length = 0;
							SelectorBody.Length = 0;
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
										SelectorBody.Append(Current);
									break;
								default:
									if (Stage)
										Selector.Append(Current);
									else
										SelectorBody.Append(Current);
									break;
							}
							break;
					}
				}

				// Keeps a final rule whose closing '}' is missing.
				if (Selector.Length > 0 && SelectorBody.Length > 0)
					Add(Selector.ToString(), new SVGStyle(SelectorBody.ToString()));
			}
		}

		/// <summary>
		/// The first rule for a selector is kept and later ones with the same text are ignored,
		/// unlike object ids.
		/// </summary>
		private void Add(string NewSelector, SVGStyle NewStyle)
		{
			if (!MyStyles.ContainsKey(NewSelector))
				MyStyles.Add(NewSelector, NewStyle);
		}

		public void SetBase(XmlNode Node, ISVGObject SVGObject)
		{
			SetBase(Node, SVGObject, SVGObject.Style);
		}

		public void SetBase(XmlNode Node, ISVGObject SVGObject, SVGStyle Style)
		{
			// The parent's style is applied first, so the tag rule and then the class rules
			// override it.
			if (SVGObject.Parent != null && SVGObject.Parent.Style != null)
				AddBase(Style, SVGObject.Parent.Style);
			// The tag name is lowercased for the lookup but stored selectors are not, so a rule
			// written "Rect" never matches.
			if (MyStyles.ContainsKey(Tools.StringToLower(Node.Name)))
				AddBase(Style, MyStyles[Tools.StringToLower(Node.Name)]);
			if (Node["class"] != null)
			{
				// Classes are applied in attribute order, so for class="a b" a value set by ".b"
				// overrides one set by ".a".
				string[] ClassNames = Node["class"].Value.Split(new char[] { ' ' });
				for (int a = 0; a < ClassNames.Length; a++)
				{
					if (!string.IsNullOrEmpty(ClassNames[a]))
					{
						string Class = "." + ClassNames[a];
						if (MyStyles.ContainsKey(Class))
							AddBase(Style, MyStyles[Class]);
					}
				}
			}
		}

		/// <summary>
		/// Only values flagged as set on AddStyle are copied, and FillId travels with Fill. The
		/// property setters leave BaseStyle's flags unchanged.
		/// </summary>
		private void AddBase(SVGStyle BaseStyle, SVGStyle AddStyle)
		{
			if (AddStyle.FillSet)
            {
				BaseStyle.Fill = AddStyle.Fill;
                BaseStyle.FillId = AddStyle.FillId;
            }
			if (AddStyle.StrokeSet)
				BaseStyle.Stroke = AddStyle.Stroke;
			if (AddStyle.StrokeWidthSet)
				BaseStyle.StrokeWidth = AddStyle.StrokeWidth;
			if (AddStyle.StrokeOpacitySet)
				BaseStyle.StrokeOpacity = AddStyle.StrokeOpacity;
			if (AddStyle.FillOpacitySet)
				BaseStyle.FillOpacity = AddStyle.FillOpacity;
			if (AddStyle.OpacitySet)
				BaseStyle.Opacity = AddStyle.Opacity;
			if (AddStyle.DashLengthSet)
				BaseStyle.DashLength = AddStyle.DashLength;
		}

		/// <summary>
		/// Parses a list such as "translate(10,5) scale(2)". Each function name is the trimmed,
		/// lowercased text before its '(', and its arguments are split on commas and spaces.
		/// Parsing stops at the first '(' with no name text before it, or at a '(' with no closing
		/// ')'. An empty value returns null.
		/// </summary>
		public static HCMatrix LoadTransform(string Value)
		{
			HCMatrix Transform = null;
			int Start = 0;
			int End = 0;
			int Sub = 0;
			do
			{
				Start = Value.IndexOf('(', Sub);
				if (Start > Sub)
				{
					End = Value.IndexOf(')', Start);
					if (End > Start)
					{
						string Name = Tools.StringToLower(Value.Substring(Sub, Start - Sub).Trim());
						string[] Values = Value.Substring(Start + 1, End - Start - 1).Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
						float[] NewValues = new float[Values.Length];
						// If a number fails to parse, the error is logged and that entry and the
						// ones after it stay 0.
						try
						{
							for (int a = 0; a < Values.Length; a++)
								NewValues[a] = (float)Tools.ToDouble(Values[a]);
						}
						catch (Exception e)
						{
							Tools.WriteLine(e);
							Tools.WriteLine("bad transform ");
						}
						if (Transform == null)
							Transform = new HCMatrix();
						// SVG applies the rightmost function first and an element's own transform
						// before its parent's: each function is built alone and put before those on
						// its left, and Before makes a caller's Multiply put the list first.
						Transform.Before = true;
						HCMatrix Outer = Transform;
						Transform = new HCMatrix();
						// An unknown function name leaves its matrix as new and combines it
						// without other changes.
						switch (Name)
						{
							case "translate":
								if (NewValues.Length >= 2)
									Transform.Translate(NewValues[0], NewValues[1]);
								break;
							// Three arguments rotate by that many degrees about the point (cx,
							// cy); one argument rotates about the origin.
							case "rotate":
								if (NewValues.Length >= 3)
									Transform.RotateAt(NewValues[0], new HCPointD(NewValues[1], NewValues[2]));
								else if (NewValues.Length >= 1)
									Transform.Rotate(NewValues[0]);
								break;
							case "scale":
								if (NewValues.Length >= 2)
									Transform.Scale(NewValues[0], NewValues[1]);
								else if (NewValues.Length >= 1)
									Transform.Scale(NewValues[0], NewValues[0]);
								break;
							case "skewx":
								// The angle is in degrees and its tangent fills the shear entry:
								// skewX(45) gives tan(π/4) = 1, that is, the matrix (1,0,1,1,0,0).
								HCMatrix SkewX = new HCMatrix(1, 0, (float)Math.Tan(Math.PI * (NewValues[0] / 180f)), 1, 0, 0);
								Transform.Multiply(SkewX);
								break;
							case "skewy":
								HCMatrix SkewY = new HCMatrix(1, (float)Math.Tan(Math.PI * (NewValues[0] / 180f)), 0, 1, 0, 0);
								Transform.Multiply(SkewY);
								break;
							case "matrix":
								if (NewValues.Length >= 6)
								{
									HCMatrix TempTransform = new HCMatrix(NewValues[0], NewValues[1], NewValues[2], NewValues[3], NewValues[4], NewValues[5]);
									Transform.Multiply(TempTransform);
								}
								break;
						}
						Outer.MultiplyBefore(Transform);
						Transform = Outer;
						// Scanning resumes after this ')' to find the next function.
						Sub = End + 1;
					}
					else
						Sub = Value.Length;
				}
				else
					Sub = Value.Length;
			} while (Sub < Value.Length);
			return Transform;
		}
	}
}
