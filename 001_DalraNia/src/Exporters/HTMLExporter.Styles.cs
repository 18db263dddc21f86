/*
 * Generates the style part of the HTML export as script text. Each CSS rule is written as a
 * statement that appends a class rule to a script variable named B, with ER placed inside the
 * string literal after the rule and E after the statement. GetStyles walks every scene, layer and
 * sprite of a scene holder, looks up each sprite's library item and, by item type, either recurses
 * into a nested timeline or writes class rules for that item. StylesAdded, RepeatStyle and
 * ObjectList belong to the caller and are passed down through the recursion. So an item name is
 * styled once across the whole walk, an item that looks like an earlier one is mapped to that
 * earlier class in RepeatStyle instead of getting a new rule, and ObjectList collects the ids of
 * scenes and placed sprites.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;
using PeldeLia;
using LordaNo;

namespace DalraNia.Exporters
{
	internal partial class HTMLExporter
	{
		/// <summary>
		/// Builds and returns the style script for every scene of MyMovie. ParentId prefixes every
		/// sprite id built here. StylesAdded records item names already handled, and RepeatStyle
		/// maps an item's rule key to the key of the earlier rule it reuses. ObjectList is extended
		/// in place with comma-separated ids. ImageFolderName is only passed on to nested calls.
		/// Returns an empty string when there are no scenes or no styled items.
		/// </summary>
		static string GetStyles(ISceneHolder MyMovie, string ParentId, Dictionary<string, bool> StylesAdded, Dictionary<string, string> RepeatStyle,
		                        ref string ObjectList, string ImageFolderName, string E, string ER)
		{
			// Collects the script text. Output from a nested timeline is appended at the point
			// where its sprite is met, so nested rules sit between the rules of the enclosing
			// level.
			HCStringBuilder B = new HCStringBuilder();
			Sprite S;
			ILibraryItem T;
			// Each of these maps a rule key (item name plus a suffix such as "Style") to the item
			// the rule was written from. The match loops below compare the current item against
			// these values. Because they are local, each recursive call starts with them empty, so
			// reuse is found only among items met in the same call.
			Dictionary<string, Text> CreatedTexts = new Dictionary<string, Text>();
			Dictionary<string, TextBox> CreatedTextBoxes = new Dictionary<string, TextBox>();
			Dictionary<string, InputText> CreatedInputTexts = new Dictionary<string, InputText>();
			Dictionary<string, InputSelect> CreatedInputSelects = new Dictionary<string, InputSelect>();
			Dictionary<string, Link> CreatedLinks = new Dictionary<string, Link>();
			Dictionary<string, Button> CreatedButtons = new Dictionary<string, Button>();
			Dictionary<string, HotSpot> CreatedHotSpots = new Dictionary<string, HotSpot>();
			Dictionary<string, ImageViewer> CreatedImageViewers = new Dictionary<string, ImageViewer>();
			Dictionary<string, ImageGrid> CreatedImageGrids = new Dictionary<string, ImageGrid>();
			Dictionary<string, HTMLItem> CreatedHTMLSprites = new Dictionary<string, HTMLItem>();
			Dictionary<string, BitmapItem> CreatedBitmapSprites = new Dictionary<string, BitmapItem>();
			Dictionary<string, GIFItem> CreatedGIFSprites = new Dictionary<string, GIFItem>();
			Dictionary<string, Line> CreatedLines = new Dictionary<string, Line>();
			
			// Scene index C becomes part of every id built inside this scene.
			for(int C = 0; C < MyMovie.SceneCount; C++)
			{
				Scene CurrentScene = MyMovie[C];
				// Only when ChangeName is Movie does the scene itself join ObjectList, as "C" plus
				// its index with no ParentId.
				if(MyMovie.ChangeName == ISceneNames.Movie)
				{
					// C# concatenation treats null as empty, so the first id goes in without a
					// leading comma. For example, null becomes "C0", then "C0,C1".
					if(ObjectList != null) ObjectList += ",";
					ObjectList += "C" + C;
				}
				// Layers and sprites are walked from the highest index down. That order decides
				// which of two equal-looking items is met first and owns the shared class, and it
				// sets the order of ids in ObjectList.
				for(int L = CurrentScene.LayerCount - 1; L >= 0; L--)
				{
					for(int X = CurrentScene[L].Count - 1; X >= 0; X--)
					{
						S = CurrentScene[L][X];
						// A sprite with Count 0, an empty item name, or a name the library lacks
						// is skipped entirely: it gets no id and no style.
						if(S.Count > 0 && !string.IsNullOrEmpty(S.ItemName) && MyMovie.Library.Contains(S.ItemName))
						{
							T = MyMovie.Library[S.ItemName];
							if(T.Type != LibraryItemTypes.Timeline && T.Type != LibraryItemTypes.Timeline && T.Type != LibraryItemTypes.Timeline)
							{
								// The sprite id is ParentId followed by the scene, layer and
								// sprite indexes. For example, ParentId "C0L1S2" with scene 0,
								// layer 3 and sprite 4 gives "C0L1S2C0L3S4".
								if(ObjectList != null) ObjectList += ",";
								ObjectList += ParentId + "C" + C + "L" + L + "S" + X;
							}
							// A timeline recurses with this sprite's id as the new ParentId, so
							// its sprites get ids prefixed by the path to them. StylesAdded,
							// RepeatStyle and ObjectList are shared with the nested call; the
							// per-type lists are not.
							if(T.Type == LibraryItemTypes.Timeline)
							B.Append(GetStyles(((Timeline)T).TimelineData, ParentId + "C" + C + "L" + L + "S" + X, StylesAdded, RepeatStyle, ref ObjectList, ImageFolderName, E, ER));
							else if(T.Type == LibraryItemTypes.Text)
							{
								// A text marked ConvertToImage gets no class, and its name is not
								// recorded in StylesAdded.
								Text CreatedText = (Text)T;
								if(!CreatedText.ConvertToImage && !StylesAdded.ContainsKey(S.ItemName))
								{
									// The name is recorded before matching, so the same library
									// item placed in many sprites or scenes is styled only on its
									// first placement.
									StylesAdded.Add(S.ItemName, true);
									
									// Linear search through earlier text rules. The first whose
									// MatchesStyle accepts this text lends its key, and the break
									// stops the search there.
									Dictionary<string, Text>.Enumerator E1 = CreatedTexts.GetEnumerator();
									bool StyleFound = false;
									while(E1.MoveNext())
									{
										if(E1.Current.Value.MatchesStyle(CreatedText))
										{
											// Maps this item's key to the earlier one, for example
											// "Item2Style" to "Item1Style", and no new rule is
											// written for it.
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											StyleFound = true;
											break;
										}
									}
									
									if(!StyleFound)
									{
										// Only items that get their own rule are added to the
										// list, so later items are matched against rule owners
										// only.
										CreatedTexts.Add(S.ItemName + "Style", CreatedText);
										
										// The class name comes from GetVariableName applied to the
										// key. The rule holds the font CSS and the colour, then
										// "}" plus ER closes the literal and E follows the
										// statement.
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										B.Append(CreatedText.Font.ToCSS());
										B.Append("color:" + Tools.FromColor(CreatedText.Color) + ";");
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
							else if(T.Type == LibraryItemTypes.TextBox)
							{
								TextBox CreatedTextBox = (TextBox)T;
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									
									// Same single-rule search as for texts, over earlier text
									// boxes only.
									Dictionary<string, TextBox>.Enumerator E1 = CreatedTextBoxes.GetEnumerator();
									bool StyleFound = false;
									while(E1.MoveNext())
									{
										if(E1.Current.Value.MatchesStyle(CreatedTextBox))
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											StyleFound = true;
											break;
										}
									}
									
									if(!StyleFound)
									{
										CreatedTextBoxes.Add(S.ItemName + "Style", CreatedTextBox);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										B.Append(CreatedTextBox.Font.ToCSS());
										B.Append("color:" + Tools.FromColor(CreatedTextBox.Color) + ";");
										// A scrolling text box becomes a relatively positioned
										// block that fills its parent, with automatic scrollbars.
										if(CreatedTextBox.Scroll) B.Append("display:block;position:relative;overflow:auto;width:100%;height:100%;");
										if(CreatedTextBox.TextScale == TextScaleTypes.TextScaleNone) B.Append("font-size:" + ToDoubleString(CreatedTextBox.Font.FontSize) +"px;");
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
							else if(T.Type == LibraryItemTypes.InputText || T.Type == LibraryItemTypes.InputPassword || T.Type == LibraryItemTypes.InputMultilineText)
							{
								// Text, password and multiline inputs are all handled as InputText
								// and share one list.
								InputText CurrentInputText = (InputText)T;
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									
									Dictionary<string, InputText>.Enumerator E1 = CreatedInputTexts.GetEnumerator();
									bool StyleFound = false;
									// A single pass looks for three reusable rules: base, over and
									// focus. Each flag stops its own search after the first hit,
									// and there is no break, so the loop visits every entry.
									bool OverFound = false;
									bool FocusFound = false;
									while(E1.MoveNext())
									{
										if(!StyleFound && E1.Current.Value.MatchesStyle(CurrentInputText))
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											StyleFound = true;
										}
										// A reusable over rule must be stored under an "OverStyle"
										// key, belong to an item with mouse-over enabled, and
										// satisfy MatchesOverStyle.
										if(!OverFound && E1.Current.Value.UseMouseOver && E1.Current.Key.EndsWith("OverStyle") && E1.Current.Value.MatchesOverStyle(CurrentInputText))
										{
											RepeatStyle.Add(S.ItemName + "OverStyle", E1.Current.Key);
											OverFound = true;
										}
										// Focus reuse follows the same rule with "FocusStyle"
										// keys, UseFocus and MatchesFocusStyle.
										if(!FocusFound && E1.Current.Value.UseFocus && E1.Current.Key.EndsWith("FocusStyle") && E1.Current.Value.MatchesFocusStyle(CurrentInputText))
										{
											RepeatStyle.Add(S.ItemName + "FocusStyle", E1.Current.Key);
											FocusFound = true;
										}
									}
									
									if(!StyleFound)
									{
										CreatedInputTexts.Add(S.ItemName + "Style", CurrentInputText);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										B.Append(CurrentInputText.Font.ToCSS());
										// With UseNativeStyle, only the font and possibly the size
										// are written, so colours and borders stay at the
										// browser's default look for the control.
										if(!CurrentInputText.UseNativeStyle)
										{
											B.Append("color:" + Tools.FromColor(CurrentInputText.FontColor) + ";");
											B.Append("background-color:" + Tools.FromColor(CurrentInputText.BackColor) + ";");
											// Border colour and style are written only when there
											// is a border type and a positive width; otherwise
											// borders are turned off. The width itself is not
											// written in this rule.
											if(CurrentInputText.BorderType != BorderTypes.None && CurrentInputText.BorderWidth > 0)
											{
												B.Append("border-color:" + Tools.FromColor(CurrentInputText.BorderColor) + ";");
												B.Append("border-style:" + Tools.StringToLower(CurrentInputText.BorderType.ToString()) + ";");
											}
											else B.Append("border-style:none;");
										}
										// When ScaleFontSize is off, the pixel size is fixed in
										// the rule.
										if(!CurrentInputText.ScaleFontSize) B.Append("font-size:" + ToDoubleString(CurrentInputText.Font.FontSize) + "px;");
										B.Append("}" + ER + "\";" + E);
									}
									
									// An over rule is written only when mouse-over is enabled and
									// no earlier over rule matched. It uses the same layout as the
									// base rule with the over colours.
									if(CurrentInputText.UseMouseOver && !OverFound)
									{
										CreatedInputTexts.Add(S.ItemName + "OverStyle", CurrentInputText);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "OverStyle") + "{");
										B.Append(CurrentInputText.Font.ToCSS());
										if(!CurrentInputText.UseNativeStyle)
										{
											B.Append("color:" + Tools.FromColor(CurrentInputText.FontOverColor) + ";");
											B.Append("background-color:" + Tools.FromColor(CurrentInputText.BackOverColor) + ";");
											if(CurrentInputText.BorderType != BorderTypes.None && CurrentInputText.BorderWidth > 0)
											{
												B.Append("border-color:" + Tools.FromColor(CurrentInputText.BorderOverColor) + ";");
												B.Append("border-style:" + Tools.StringToLower(CurrentInputText.BorderType.ToString()) + ";");
											}
											else B.Append("border-style:none;");
										}
										if(!CurrentInputText.ScaleFontSize) B.Append("font-size:" + ToDoubleString(CurrentInputText.Font.FontSize) + "px;");
										B.Append("}" + ER + "\";" + E);
									}
									
									// A focus rule is written under the same conditions as the
									// over rule, using the focus colours.
									if(CurrentInputText.UseFocus && !FocusFound)
									{
										CreatedInputTexts.Add(S.ItemName + "FocusStyle", CurrentInputText);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "FocusStyle") + "{");
										B.Append(CurrentInputText.Font.ToCSS());
										if(!CurrentInputText.UseNativeStyle)
										{
											B.Append("color:" + Tools.FromColor(CurrentInputText.FontFocusColor) + ";");
											B.Append("background-color:" + Tools.FromColor(CurrentInputText.BackFocusColor) + ";");
											if(CurrentInputText.BorderType != BorderTypes.None && CurrentInputText.BorderWidth > 0)
											{
												B.Append("border-color:" + Tools.FromColor(CurrentInputText.BorderFocusColor) + ";");
												B.Append("border-style:" + Tools.StringToLower(CurrentInputText.BorderType.ToString()) + ";");
											}
											else B.Append("border-style:none;");
										}
										if(!CurrentInputText.ScaleFontSize) B.Append("font-size:" + ToDoubleString(CurrentInputText.Font.FontSize) + "px;");
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
							else if(T.Type == LibraryItemTypes.InputSelect)
							{
								// Select inputs follow the same three-rule pattern as text inputs,
								// using their own list.
								InputSelect CurrentInputSelect = (InputSelect)T;
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									
									Dictionary<string, InputSelect>.Enumerator E1 = CreatedInputSelects.GetEnumerator();
									bool StyleFound = false;
									bool OverFound = false;
									bool FocusFound = false;
									while(E1.MoveNext())
									{
										if(!StyleFound && E1.Current.Value.MatchesStyle(CurrentInputSelect))
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											StyleFound = true;
										}
										if(!OverFound && E1.Current.Value.UseMouseOver && E1.Current.Key.EndsWith("OverStyle") && E1.Current.Value.MatchesOverStyle(CurrentInputSelect))
										{
											RepeatStyle.Add(S.ItemName + "OverStyle", E1.Current.Key);
											OverFound = true;
										}
										if(!FocusFound && E1.Current.Value.UseFocus && E1.Current.Key.EndsWith("FocusStyle") && E1.Current.Value.MatchesFocusStyle(CurrentInputSelect))
										{
											RepeatStyle.Add(S.ItemName + "FocusStyle", E1.Current.Key);
											FocusFound = true;
										}
									}
									
									if(!StyleFound)
									{
										CreatedInputSelects.Add(S.ItemName + "Style", CurrentInputSelect);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										B.Append(CurrentInputSelect.Font.ToCSS());
										if(!CurrentInputSelect.UseNativeStyle)
										{
											B.Append("color:" + Tools.FromColor(CurrentInputSelect.FontColor) + ";");
											B.Append("background-color:" + Tools.FromColor(CurrentInputSelect.BackColor) + ";");
											if(CurrentInputSelect.BorderType != BorderTypes.None && CurrentInputSelect.BorderWidth > 0)
											{
												B.Append("border-color:" + Tools.FromColor(CurrentInputSelect.BorderColor) + ";");
												B.Append("border-style:" + Tools.StringToLower(CurrentInputSelect.BorderType.ToString()) + ";");
											}
											else B.Append("border-style:none;");
										}
										if(!CurrentInputSelect.ScaleFontSize) B.Append("font-size:" + ToDoubleString(CurrentInputSelect.Font.FontSize) + "px;");
										B.Append("}" + ER + "\";" + E);
									}
									
									// The over rule for a select, built with the over colours.
									if(CurrentInputSelect.UseMouseOver && !OverFound)
									{
										CreatedInputSelects.Add(S.ItemName + "OverStyle", CurrentInputSelect);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "OverStyle") + "{");
										B.Append(CurrentInputSelect.Font.ToCSS());
										if(!CurrentInputSelect.UseNativeStyle)
										{
											B.Append("color:" + Tools.FromColor(CurrentInputSelect.FontOverColor) + ";");
											B.Append("background-color:" + Tools.FromColor(CurrentInputSelect.BackOverColor) + ";");
											if(CurrentInputSelect.BorderType != BorderTypes.None && CurrentInputSelect.BorderWidth > 0)
											{
												B.Append("border-color:" + Tools.FromColor(CurrentInputSelect.BorderOverColor) + ";");
												B.Append("border-style:" + Tools.StringToLower(CurrentInputSelect.BorderType.ToString()) + ";");
											}
											else B.Append("border-style:none;");
										}
										if(!CurrentInputSelect.ScaleFontSize) B.Append("font-size:" + ToDoubleString(CurrentInputSelect.Font.FontSize) + "px;");
										B.Append("}" + ER + "\";" + E);
									}
									
									// The focus rule for a select, built with the focus colours.
									if(CurrentInputSelect.UseFocus && !FocusFound)
									{
										CreatedInputSelects.Add(S.ItemName + "FocusStyle", CurrentInputSelect);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "FocusStyle") + "{");
										B.Append(CurrentInputSelect.Font.ToCSS());
										if(!CurrentInputSelect.UseNativeStyle)
										{
											B.Append("color:" + Tools.FromColor(CurrentInputSelect.FontFocusColor) + ";");
											B.Append("background-color:" + Tools.FromColor(CurrentInputSelect.BackFocusColor) + ";");
											if(CurrentInputSelect.BorderType != BorderTypes.None && CurrentInputSelect.BorderWidth > 0)
											{
												B.Append("border-color:" + Tools.FromColor(CurrentInputSelect.BorderFocusColor) + ";");
												B.Append("border-style:" + Tools.StringToLower(CurrentInputSelect.BorderType.ToString()) + ";");
											}
											else B.Append("border-style:none;");
										}
										if(!CurrentInputSelect.ScaleFontSize) B.Append("font-size:" + ToDoubleString(CurrentInputSelect.Font.FontSize) + "px;");
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
							// A link gets two rules: a "TableStyle" rule for alignment and pointer
							// events, and a "Style" rule for font, colour and link states.
							if(T.Type == LibraryItemTypes.Link)
							{
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									Link CreatedLink = (Link)T;
									
									Dictionary<string, Link>.Enumerator E1 = CreatedLinks.GetEnumerator();
									bool StyleFound = false;
									bool TableFound = false;
									// One pass searches for both rules. Style matches skip
									// TableStyle keys, and table matches consider only TableStyle
									// keys. The loop breaks as soon as both have been found.
									while(E1.MoveNext())
									{
										if(!E1.Current.Key.EndsWith("TableStyle") && E1.Current.Value.MatchesStyle(CreatedLink))
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											StyleFound = true;
											if(TableFound) break;
										}
										else if(E1.Current.Key.EndsWith("TableStyle") && E1.Current.Value.MatchesTableStyle(CreatedLink))
										{
											RepeatStyle.Add(S.ItemName + "TableStyle", E1.Current.Key);
											TableFound = true;
											if(StyleFound) break;
										}
									}
									
									if(!TableFound)
									{
										CreatedLinks.Add(S.ItemName + "TableStyle", CreatedLink);
										
										// The table rule holds only pointer-events:auto plus the
										// alignment CSS from ToAlignCSS.
										B.Append("B+=\"." + GetVariableName(S.ItemName + "TableStyle") + "{pointer-events:auto;");
										B.Append(CreatedLink.Font.ToAlignCSS());
										B.Append("}" + ER + "\";" + E);
									}
									
									if(!StyleFound)
									{
										CreatedLinks.Add(S.ItemName + "Style", CreatedLink);
										
										// The selector covers the class and its :visited state, so
										// a visited link keeps the same colour.
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + ",." + GetVariableName(S.ItemName + "Style") + ":visited{cursor:pointer;");
										B.Append("color:" + Tools.FromColor(CreatedLink.Color) + ";");
										B.Append(CreatedLink.Font.ToFontCSS());
										// Without underline or strikeout, text-decoration is
										// turned off, which removes the default link underline.
										if(!CreatedLink.Font.Underline && !CreatedLink.Font.Strikeout) B.Append("text-decoration:none;");
										B.Append("}" + ER + "\";" + E);
										// A :hover rule is written only when UseMouseOver is set.
										// The :active rule with PressColor is written every time a
										// link gets its own Style rule.
										if(CreatedLink.UseMouseOver) B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + ":hover{color:" + Tools.FromColor(CreatedLink.OverColor) + ";}" + ER + "\";" + E);
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + ":active{color:" + Tools.FromColor(CreatedLink.PressColor) + ";}" + ER + "\";" + E);
									}
								}
							}
							else if(T.Type == LibraryItemTypes.ImageViewer)
							{
								// Image viewers use a single-rule search like texts.
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									ImageViewer CreatedImageViewer = (ImageViewer)T;
									
									Dictionary<string, ImageViewer>.Enumerator E1 = CreatedImageViewers.GetEnumerator();
									bool StyleFound = false;
									while(E1.MoveNext())
									{
										if(E1.Current.Value.MatchesStyle(CreatedImageViewer))
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											StyleFound = true;
											break;
										}
									}
									
									if(!StyleFound)
									{
										CreatedImageViewers.Add(S.ItemName + "Style", CreatedImageViewer);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										// A background colour is written only for a solid fill.
										if(CreatedImageViewer.FillType != BasicFillTypes.None && CreatedImageViewer.FillType == BasicFillTypes.Solid)
											B.Append("background-color:" + Tools.FromColor(CreatedImageViewer.Color) + ";");
										if(CreatedImageViewer.BorderType != BorderTypes.None && CreatedImageViewer.BorderWidth > 0)
										{
											B.Append("border-color:" + Tools.FromColor(CreatedImageViewer.BorderColor) + ";");
											B.Append("border-style:" + Tools.StringToLower(CreatedImageViewer.BorderType.ToString()) + ";");
										}
										// overflow:hidden clips the content to the viewer's box.
										B.Append("overflow:hidden;");
										// A pointer cursor is used when swiping is allowed or an
										// OnClick value is set.
										if(CreatedImageViewer.AllowSwipe || !string.IsNullOrEmpty(CreatedImageViewer.OnClick))
											B.Append("cursor:pointer;");
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
							else if(T.Type == LibraryItemTypes.ImageGrid)
							{
								// An image grid can get four rules: the container "Style", and
								// "ImageStyle", "ImageOverStyle" and "ImagePressStyle" for its
								// images.
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									ImageGrid CreatedImageGrid = (ImageGrid)T;
									
									Dictionary<string, ImageGrid>.Enumerator E1 = CreatedImageGrids.GetEnumerator();
									bool StyleFound = false;
									bool ImageFound = false;
									bool ImageOverFound = false;
									bool ImagePressFound = false;
									// One pass with four flags; each flag takes the first matching
									// entry for its own key suffix.
									while(E1.MoveNext())
									{
										if(!StyleFound && E1.Current.Value.MatchesStyle(CreatedImageGrid))
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											StyleFound = true;
										}
										if(!ImageFound && E1.Current.Key.EndsWith("ImageStyle"))
										{
											RepeatStyle.Add(S.ItemName + "ImageStyle", E1.Current.Key);
											ImageFound = true;
										}
										if(!ImageOverFound && E1.Current.Key.EndsWith("ImageOverStyle") && E1.Current.Value.MatchesImageOverStyle(CreatedImageGrid))
										{
											RepeatStyle.Add(S.ItemName + "ImageOverStyle", E1.Current.Key);
											ImageOverFound = true;
										}
										if(!ImagePressFound && E1.Current.Key.EndsWith("ImagePressStyle") && E1.Current.Value.MatchesImagePressStyle(CreatedImageGrid))
										{
											RepeatStyle.Add(S.ItemName + "ImagePressStyle", E1.Current.Key);
											ImagePressFound = true;
										}
									}
									
									if(!StyleFound)
									{
										CreatedImageGrids.Add(S.ItemName + "Style", CreatedImageGrid);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										// Scrolling arrangements get overflow:auto, and all other
										// arrangements get overflow:hidden.
										if(CreatedImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll || CreatedImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll)
											B.Append("overflow:auto;");
										else B.Append("overflow:hidden;");
										if(CreatedImageGrid.FillType != BasicFillTypes.None && CreatedImageGrid.FillType == BasicFillTypes.Solid)
											B.Append("background-color:" + Tools.FromColor(CreatedImageGrid.Color) + ";");
										if(CreatedImageGrid.BorderType != BorderTypes.None && CreatedImageGrid.BorderWidth > 0)
										{
											B.Append("border-color:" + Tools.FromColor(CreatedImageGrid.BorderColor) + ";");
											B.Append("border-style:" + Tools.StringToLower(CreatedImageGrid.BorderType.ToString()) + ";");
											// The grid rule also writes the border width in
											// pixels. For example, a BorderWidth of 2 gives
											// "border-width:2px;".
											B.Append("border-width:" + CreatedImageGrid.BorderWidth + "px;");
										}
										
										if(!string.IsNullOrEmpty(CreatedImageGrid.OnClick))
											B.Append("cursor:pointer;");
										
										B.Append("}" + ER + "\";" + E);
									}
									
									if(!ImageFound)
									{
										CreatedImageGrids.Add(S.ItemName + "ImageStyle", CreatedImageGrid);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "ImageStyle") + "{display:block;overflow:hidden;");
										// With a positive BorderImageWidth, images get a
										// transparent solid border. The width value itself is not
										// written here.
										if(CreatedImageGrid.BorderImageWidth > 0)
										{
											B.Append("border-color:transparent;");
											B.Append("border-style:solid;");
										}
										B.Append("}" + ER + "\";" + E);
									}
									if(!ImageOverFound)
									{
										CreatedImageGrids.Add(S.ItemName + "ImageOverStyle", CreatedImageGrid);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "ImageOverStyle") + "{display:block;overflow:hidden;");
										// The over and press image rules use their own border
										// types and colours, but only when BorderImageWidth is
										// positive.
										if(CreatedImageGrid.BorderImageOverType != BorderTypes.None && CreatedImageGrid.BorderImageWidth > 0)
										{
											B.Append("border-color:" + Tools.FromColor(CreatedImageGrid.BorderImageOverColor) + ";");
											B.Append("border-style:" + Tools.StringToLower(CreatedImageGrid.BorderImageOverType.ToString()) + ";");
										}
										B.Append("}" + ER + "\";" + E);
									}
									if(!ImagePressFound)
									{
										CreatedImageGrids.Add(S.ItemName + "ImagePressStyle", CreatedImageGrid);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "ImagePressStyle") + "{display:block;overflow:hidden;");
										if(CreatedImageGrid.BorderImagePressType != BorderTypes.None && CreatedImageGrid.BorderImageWidth > 0)
										{
											B.Append("border-color:" + Tools.FromColor(CreatedImageGrid.BorderImagePressColor) + ";");
											B.Append("border-style:" + Tools.StringToLower(CreatedImageGrid.BorderImagePressType.ToString()) + ";");
										}
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
							else if(T.Type == LibraryItemTypes.HTML)
							{
								// HTML items use a single-rule search like texts.
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									HTMLItem CreatedHTMLSprite = (HTMLItem)T;
									
									Dictionary<string, HTMLItem>.Enumerator E1 = CreatedHTMLSprites.GetEnumerator();
									bool StyleFound = false;
									while(E1.MoveNext())
									{
										if(E1.Current.Value.MatchesStyle(CreatedHTMLSprite))
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											StyleFound = true;
											break;
										}
									}
									
									if(!StyleFound)
									{
										CreatedHTMLSprites.Add(S.ItemName + "Style", CreatedHTMLSprite);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										if(CreatedHTMLSprite.FillType != BasicFillTypes.None && CreatedHTMLSprite.FillType == BasicFillTypes.Solid)
											B.Append("background-color:" + Tools.FromColor(CreatedHTMLSprite.Color) + ";");
										if(CreatedHTMLSprite.BorderType != BorderTypes.None && CreatedHTMLSprite.BorderWidth > 0)
										{
											B.Append("border-color:" + Tools.FromColor(CreatedHTMLSprite.BorderColor) + ";");
											B.Append("border-style:" + Tools.StringToLower(CreatedHTMLSprite.BorderType.ToString()) + ";");
										}
										// Padding is written in pixels on all sides.
										B.Append("padding:" + CreatedHTMLSprite.Padding + "px;");
										// ShowScrollbars gives permanent scrollbars; otherwise
										// overflow is hidden.
										if(CreatedHTMLSprite.ShowScrollbars) B.Append("overflow:scroll;");
										else B.Append("overflow:hidden;");
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
							else if(T.Type == LibraryItemTypes.Line)
							{
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									Line CreatedLine = (Line)T;
									
									Dictionary<string, Line>.Enumerator E1 = CreatedLines.GetEnumerator();
									bool StyleFound = false;
									while(E1.MoveNext())
									{
										if(E1.Current.Value.MatchesStyle(CreatedLine))
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											StyleFound = true;
											break;
										}
									}
									
									if(!StyleFound)
									{
										CreatedLines.Add(S.ItemName + "Style", CreatedLine);
										
										// The choice is made when the script runs. When the
										// variable IE is above -1 and below 9, the class is empty.
										// Otherwise only the top border is drawn, using the
										// lower-cased type name for the top side and none for the
										// other three.
										B.Append("if(IE>-1&&IE<9){");
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{}" + ER + "\";" + E);
										B.Append("}else{");
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										if(CreatedLine.BorderType != BorderTypes.None && CreatedLine.BorderWidth > 0)
										{
											B.Append("border-color:" + Tools.FromColor(CreatedLine.BorderColor) + ";");
											B.Append("border-style:" + Tools.StringToLower(CreatedLine.BorderType.ToString()) + " none none none;");
										}
										B.Append("}" + ER + "\";" + E);
										B.Append("}");
									}
								}
							}
							else if(T.Type == LibraryItemTypes.Button || T.Type == LibraryItemTypes.ToggleButton)
							{
								// Toggle buttons are handled the same way as buttons.
								Button CurrentButton = (Button)T;
								// Only HTML-filled buttons get colour and border rules. Image
								// buttons fall to the branch below, which sets only the cursor.
								if(CurrentButton.FillType == ButtonFillTypes.HTML)
								{
									if(!StylesAdded.ContainsKey(S.ItemName))
									{
										StylesAdded.Add(S.ItemName, true);
										
										Dictionary<string, Button>.Enumerator E1 = CreatedButtons.GetEnumerator();
										bool StyleFound = false;
										bool OverFound = false;
										bool PressFound = false;
										while(E1.MoveNext())
										{
											if(!StyleFound && E1.Current.Value.MatchesStyle(CurrentButton))
											{
												RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
												StyleFound = true;
											}
											// Over reuse is searched only when the current button
											// uses mouse-over, since otherwise no over rule is
											// needed.
											if(CurrentButton.UseMouseOver && !OverFound && E1.Current.Key.EndsWith("OverStyle") && E1.Current.Value.MatchesOverStyle(CurrentButton))
											{
												RepeatStyle.Add(S.ItemName + "OverStyle", E1.Current.Key);
												OverFound = true;
											}
											// A press rule is always searched for and, when none
											// matches, always written for an HTML button.
											if(!PressFound && E1.Current.Key.EndsWith("PressStyle") && E1.Current.Value.MatchesPressStyle(CurrentButton))
											{
												RepeatStyle.Add(S.ItemName + "PressStyle", E1.Current.Key);
												PressFound = true;
											}
										}
										
										if(!StyleFound)
										{
											CreatedButtons.Add(S.ItemName + "Style", CurrentButton);
											
											// pointer-events:auto and the fill colour are always
											// written. The text colour and font are added only
											// when the button has content.
											B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{pointer-events:auto;");
											B.Append("background-color:" + Tools.FromColor(CurrentButton.Color) + ";");
											if(CurrentButton.BorderType != BorderTypes.None && CurrentButton.BorderWidth > 0)
											{
												B.Append("border-color:" + Tools.FromColor(CurrentButton.BorderColor) + ";");
												B.Append("border-style:" + Tools.StringToLower(CurrentButton.BorderType.ToString()) + ";");
											}
											if(!string.IsNullOrEmpty(CurrentButton.Content))
											{
												B.Append("color:" + Tools.FromColor(CurrentButton.FontColor) + ";");
												B.Append(CurrentButton.Font.ToCSS());
											}
											// The cursor value comes from Library.GetCSSCursor,
											// using both the cursor kind and the custom cursor.
											B.Append("cursor:" + Library.GetCSSCursor(CurrentButton.Cursor, CurrentButton.CustomCursor) + ";");
											
											LordaNo.CustomValues.CSS CSS = CurrentButton.CSS;
											// With no custom CSS, the rule is closed here.
											// Otherwise the literal is closed without the brace,
											// and AddScriptToB receives the custom CSS followed by
											// "}", so the custom declarations end the same rule.
											if(string.IsNullOrEmpty(CSS.Value))
												B.Append("}" + ER + "\";" + E);
											else
											{
												B.Append(ER + "\";" + E);
												AddScriptToB(B, CurrentButton.CSS.Value + "}", null, false, E, ER);
											}
										}
										// The over rule repeats the base layout with the over
										// colours and OverCSS.
										if(CurrentButton.UseMouseOver && !OverFound)
										{
											CreatedButtons.Add(S.ItemName + "OverStyle", CurrentButton);
											
											B.Append("B+=\"." + GetVariableName(S.ItemName + "OverStyle") + "{pointer-events:auto;");
											B.Append("background-color:" + Tools.FromColor(CurrentButton.OverColor) + ";");
											if(CurrentButton.BorderType != BorderTypes.None && CurrentButton.BorderWidth > 0)
											{
												B.Append("border-color:" + Tools.FromColor(CurrentButton.BorderOverColor) + ";");
												B.Append("border-style:" + Tools.StringToLower(CurrentButton.BorderType.ToString()) + ";");
											}
											if(!string.IsNullOrEmpty(CurrentButton.Content))
											{
												B.Append("color:" + Tools.FromColor(CurrentButton.FontOverColor) + ";");
												B.Append(CurrentButton.Font.ToCSS());
											}
											B.Append("cursor:" + Library.GetCSSCursor(CurrentButton.Cursor, CurrentButton.CustomCursor) + ";");
											
											LordaNo.CustomValues.CSS CSS = CurrentButton.OverCSS;
											if(string.IsNullOrEmpty(CSS.Value))
												B.Append("}" + ER + "\";" + E);
											else
											{
												B.Append(ER + "\";" + E);
												AddScriptToB(B, CurrentButton.OverCSS.Value + "}", null, false, E, ER);
											}
										}
										// The press rule repeats the base layout with the press
										// colours and PressCSS.
										if(!PressFound)
										{
											CreatedButtons.Add(S.ItemName + "PressStyle", CurrentButton);
											
											B.Append("B+=\"." + GetVariableName(S.ItemName + "PressStyle") + "{pointer-events:auto;");
											B.Append("background-color:" + Tools.FromColor(CurrentButton.PressColor) + ";");
											if(CurrentButton.BorderType != BorderTypes.None && CurrentButton.BorderWidth > 0)
											{
												B.Append("border-color:" + Tools.FromColor(CurrentButton.BorderPressColor) + ";");
												B.Append("border-style:" + Tools.StringToLower(CurrentButton.BorderType.ToString()) + ";");
											}
											if(!string.IsNullOrEmpty(CurrentButton.Content))
											{
												B.Append("color:" + Tools.FromColor(CurrentButton.FontPressColor) + ";");
												B.Append(CurrentButton.Font.ToCSS());
											}
											B.Append("cursor:" + Library.GetCSSCursor(CurrentButton.Cursor, CurrentButton.CustomCursor) + ";");
											
											LordaNo.CustomValues.CSS CSS = CurrentButton.PressCSS;
											if(string.IsNullOrEmpty(CSS.Value))
												B.Append("}" + ER + "\";" + E);
											else
											{
												B.Append(ER + "\";" + E);
												AddScriptToB(B, CurrentButton.PressCSS.Value + "}", null, false, E, ER);
											}
										}
									}
								}
								else
								{
									// Buttons that are not HTML-filled get a cursor-only rule.
									if(!StylesAdded.ContainsKey(S.ItemName))
									{
										StylesAdded.Add(S.ItemName, true);
										
										Dictionary<string, Button>.Enumerator E1 = CreatedButtons.GetEnumerator();
										bool StyleFound = false;
										while(E1.MoveNext())
										{
											// Non-CSS buttons share the same map as CSS buttons
											// but match only other non-CSS buttons, on Cursor.
											// CustomCursor is not compared.
											if(!StyleFound && E1.Current.Value.FillType != ButtonFillTypes.HTML && E1.Current.Value.Cursor == CurrentButton.Cursor)
											{
												RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
												StyleFound = true;
											}
										}
										
										if(!StyleFound)
										{
											// A new cursor-only rule is written only when no other
											// non-HTML button in this call has the same Cursor.
											CreatedButtons.Add(S.ItemName + "Style", CurrentButton);
											
											B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
											B.Append("cursor:" + Library.GetCSSCursor(CurrentButton.Cursor, CurrentButton.CustomCursor) + ";");
											B.Append("}" + ER + "\";" + E);
										}
									}
								}
							}
							else if(T.Type == LibraryItemTypes.HotSpot)
							{
								// Hotspots reuse an earlier hotspot's rule when the Cursor values
								// are equal. CustomCursor is not compared.
								HotSpot CurrentHotSpot = (HotSpot)T;
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									
									Dictionary<string, HotSpot>.Enumerator E1 = CreatedHotSpots.GetEnumerator();
									bool CheapFound = false;
									while(E1.MoveNext())
									{
										if(!CheapFound && E1.Current.Value.Cursor == CurrentHotSpot.Cursor)
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											CheapFound = true;
										}
									}
									
									if(!CheapFound)
									{
										CreatedHotSpots.Add(S.ItemName + "Style", CurrentHotSpot);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										// Besides the cursor, the rule sets font-size:10000px and
										// overflow:hidden.
										B.Append("cursor:" + Library.GetCSSCursor(CurrentHotSpot.Cursor, CurrentHotSpot.CustomCursor) + ";font-size:10000px;overflow:hidden;");
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
							else if(T.Type == LibraryItemTypes.Image)
							{
								// Bitmap images use the same cursor-only matching and rule as
								// hotspots, with their own list.
								BitmapItem CurrentBitmap = (BitmapItem)T;
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									
									Dictionary<string, BitmapItem>.Enumerator E1 = CreatedBitmapSprites.GetEnumerator();
									bool CheapFound = false;
									while(E1.MoveNext())
									{
										if(!CheapFound && E1.Current.Value.Cursor == CurrentBitmap.Cursor)
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											CheapFound = true;
										}
									}
									
									if(!CheapFound)
									{
										CreatedBitmapSprites.Add(S.ItemName + "Style", CurrentBitmap);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										B.Append("cursor:" + Library.GetCSSCursor(CurrentBitmap.Cursor, CurrentBitmap.CustomCursor) + ";font-size:10000px;overflow:hidden;");
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
							else if(T.Type == LibraryItemTypes.GIF)
							{
								// GIF items use the same cursor-only matching and rule as
								// hotspots, with their own list.
								GIFItem CurrentGIFItem = (GIFItem)T;
								if(!StylesAdded.ContainsKey(S.ItemName))
								{
									StylesAdded.Add(S.ItemName, true);
									
									Dictionary<string, GIFItem>.Enumerator E1 = CreatedGIFSprites.GetEnumerator();
									bool CheapFound = false;
									while(E1.MoveNext())
									{
										if(!CheapFound && E1.Current.Value.Cursor == CurrentGIFItem.Cursor)
										{
											RepeatStyle.Add(S.ItemName + "Style", E1.Current.Key);
											CheapFound = true;
										}
									}
									
									if(!CheapFound)
									{
										CreatedGIFSprites.Add(S.ItemName + "Style", CurrentGIFItem);
										
										B.Append("B+=\"." + GetVariableName(S.ItemName + "Style") + "{");
										B.Append("cursor:" + Library.GetCSSCursor(CurrentGIFItem.Cursor, CurrentGIFItem.CustomCursor) + ";font-size:10000px;overflow:hidden;");
										B.Append("}" + ER + "\";" + E);
									}
								}
							}
						}
					}
				}
			}
			
			// Returns this level's rules, with the output of nested timelines already merged in
			// place.
			return B.ToString();
		}
	}
}
