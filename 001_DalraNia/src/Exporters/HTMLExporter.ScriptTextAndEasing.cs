using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Languages;
using LordaNo;
using LordaNo.Animation;
using LordaNo.CustomValues;

#if MONOMAC
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;
#elif IOS
using UIKit;
using Foundation;
using CoreGraphics;
using ImageIO;
using MobileCoreServices;
#endif

namespace DalraNia.Exporters
{
	partial class HTMLExporter
	{
		#region Methods

		#region AddStates

		static string AddStates(Movie NewMovie)
		{
			HCStringBuilder sbBody = new HCStringBuilder();

			if (HasStates)
			{
				sbBody.Append("B+=\"var " + GetVariableName("States") + "=new Array(),"
							   + GetVariableName("StateId") + "=0;" + ER + "\";" + E);

				ILibraryItem Item;
				Sprite Sprite;
				Scene Scene;

				for (int iScene = 0; iScene < NewMovie.SceneCount; iScene++)
				{
					Scene = NewMovie[iScene];

					for (int iLayer = 0; iLayer < Scene.LayerCount; iLayer++)
					{
						for (int iSprite = 0; iSprite < Scene[iLayer].Count; iSprite++)
						{
							Sprite = Scene[iLayer][iSprite];
							Item = NewMovie.Library[Sprite.ItemName];
							if (!Sprite.UseTimeline &&
								Item != null &&
								!String.IsNullOrEmpty(Sprite.ScriptId))
							{
								Frame State = Sprite.StateFrame;
								if (State != null)
								{
									sbBody.Append("B+=\"var ");

									string
										on = "null",
										off = "null";

									if (Item.Type == LibraryItemTypes.ImageViewer)
										on = GetFunctionName("IVUpdate" + Sprite.ItemName);
									else if (Item.Type == LibraryItemTypes.ImageSequence)
										on = GetFunctionName("ISUpdate" + Sprite.ItemName);
									else if (Item.Type == LibraryItemTypes.ImageGrid)
										on = GetFunctionName("IGUpdate" + Sprite.ItemName);
									else if (Item.Type == LibraryItemTypes.Timeline)
									{
										on = GetFunctionName("ShowTimeline" + Sprite.ItemName);
										off = GetFunctionName("HideTimeline" + Sprite.ItemName);
									}

									string tb = FontBorderParams(Item, null);
									if (String.IsNullOrEmpty(tb))
										tb = ",0,0";

									sbBody.Append(Sprite.ScriptId + "=" + GetFunctionName("GetState")
												  + "(" + Tools.ToDoubleOrInt(State.X) + "," + Tools.ToDoubleOrInt(State.Y) + "," + Tools.ToDoubleOrInt(State.ZoomX * 100) + "," + Tools.ToDoubleOrInt(State.ZoomY * 100)
												  + "," + Tools.ToDoubleOrInt(State.Angle) + "," + Tools.ToDoubleOrInt((int)State.Opacity) + "," + Tools.StringToLower(State.Visible.ToString())
												  + "," + Tools.ToDoubleOrInt(State.SkewX) + "," + Tools.ToDoubleOrInt(State.SkewY) + ","
												  + Tools.ToDoubleOrInt(State.CAngle) + "," + Tools.ToDoubleOrInt(State.CRadius)
												  + String.Empty + tb
												  + "," + iScene + "," + (int)Item.Type + ",\\\"" + (string)State.ScriptId
												  + "\\\",\\\"C" + iScene + "L" + iLayer + "S" + iSprite + "\\\","
												  + on + "," + off + ")");

									sbBody.Append(";" + GetVariableName("States") + ".push(" + Sprite.ScriptId + ");" + ER + "\";" + E);
								}
							}
						}
					}
				}
			}
			return sbBody.ToString();
		}

		#endregion

		#region AddScript

		private static void AddScript(Movie MyMovie, Script NewScript, Dictionary<string, bool> ScriptsUsed)
		{
			if (!string.IsNullOrEmpty((string)NewScript) && !String.IsNullOrEmpty(NewScript.Value))
			{
				string[] names = Enum.GetNames(typeof(Scripts));

				string s;
				for (int iScript = 0; iScript < names.Length; iScript++)
				{
					s = Tools.StringToLower(names[iScript]);
					if (!ScriptsUsed.ContainsKey(s))
					{
						if (NewScript.Value.Contains(names[iScript]))
						{
							ScriptsUsed.Add(s, true);
							if (s == "fullscreen" || s == "fullscreentoggle")
								HasFullscreen = true;
						}
					}
				}

				string key;
				ILibraryItem Item;

				for (int iLibrary = 0; iLibrary < MyMovie.Library.Count; iLibrary++)
				{
					key = MyMovie.Library[iLibrary];
					Item = MyMovie.Library[key];
					if (Item.Type == LibraryItemTypes.Sound || Item.Type == LibraryItemTypes.SoundLink)
					{
						s = Tools.StringToLower(key);
						if (!SoundsUsed.ContainsKey(key))
						{
							if (NewScript.Value.Contains("\"" + key + "\"") || NewScript.Value.Contains("'" + key + "'"))
							{
								SoundItem Sound = (SoundItem)Item;
								SoundsUsed.Add(key, Sound.IsLink);
								if (Sound.IsLink && !String.IsNullOrEmpty(Sound.OggUrl))
									HasOggAudio = true;
								else if (!Sound.IsLink && !String.IsNullOrEmpty(Sound.OggFile))
									HasOggAudio = true;
							}
						}
					}
				}
				if (ScriptsUsed.Count == 0)
					ScriptsUsed.Add(String.Empty, false);
			}
		}

		#endregion

		#region AddScriptToB

		private static void AddScriptToB(HCStringBuilder Body, string Script, string Name, bool ShowErrors, string E, string ER)
		{
			// Add script, but remove unecessary characters
			if (Script != null)
				Script = Script.Trim();
			if (!String.IsNullOrEmpty(Script))
			{
				int i;
				if (ShowErrors)
				{
					if (Script.StartsWith("function "))
					{
						i = Script.IndexOf('{');
						Script = Script.Substring(0, i + 1) + GetVariableName("StackTrace") + "=\"" + Lang.Parse(Name) + "\";" + Script.Substring(i + 1);
					}
					else
						Body.Append("B+=\"" + GetVariableName("StackTrace") + "=\\\"" + Lang.Parse(Name) + "\\\";" + ER + "\";" + E);
				}

				bool space = false;

				Body.Append("B+=\"");

				AddScriptStates States = AddScriptStates.None;

				char c;
				for (i = 0; i < Script.Length; i++)
				{
					c = Script[i];
					switch (c)
					{
						case (char)10:
						case (char)13:
							char c2;
							if (Body.Length > 0)
							{
								c2 = Body[Body.Length - 1];
								if (Char.IsLetterOrDigit(c2) && States == AddScriptStates.None)
									Body.Append(" ");
							}
							space = true;
							if (States == AddScriptStates.InComment)
								States = AddScriptStates.None;
							break;
						case (char)9: // tab
							space = true;
							break;
						case (char)34: // "
							space = false;
							if (States == AddScriptStates.None)
							{
								Body.Append((char)92 + Char.ConvertFromUtf32(34)); // \" 
								States = AddScriptStates.InDoubleQuote;
							}
							else if (States == AddScriptStates.InDoubleQuote)
							{
								Body.Append((char)92 + Char.ConvertFromUtf32(34)); // \" 
								States = AddScriptStates.None;
							}
							else if (States != AddScriptStates.InComment && States != AddScriptStates.InMultiComment)
								Body.Append((char)92 + Char.ConvertFromUtf32(34)); // \" 
							break;
						case (char)39: // '
							space = false;
							if (States == AddScriptStates.None)
							{
								Body.Append("'");
								States = AddScriptStates.InSingleQuote;
							}
							else if (States == AddScriptStates.InSingleQuote)
							{
								Body.Append("'");
								States = AddScriptStates.None;
							}
							else if (States != AddScriptStates.InComment && States != AddScriptStates.InMultiComment)
								Body.Append("'");
							break;
						case (char)42: // *
							space = false;
							if (States == AddScriptStates.InMultiComment)
							{
								if (i < Script.Length - 1 && Script[i + 1] == '/')
								{
									States = AddScriptStates.None;
									i++;
								}
							}
							else if (States != AddScriptStates.InComment)
								Body.Append("*");
							break;
						case (char)92: // \
							space = false;
							if (States == AddScriptStates.InDoubleQuote)
							{
								Body.Append("\\\\");
								if (i < Script.Length - 1 && Script[i + 1] == '"')
								{
									Body.Append((char)92 + Char.ConvertFromUtf32(34));
									i++;
								}
							}
							else if (States == AddScriptStates.InSingleQuote)
							{
								Body.Append("\\\\");
								if (i < Script.Length - 1 && Script[i + 1] == '\'')
								{
									Body.Append("'");
									i++;
								}
							}
							else if (States != AddScriptStates.InComment && States != AddScriptStates.InMultiComment)
								Body.Append("\\\\");
							break;
						case (char)47: // /
							if (States != AddScriptStates.InComment && States != AddScriptStates.InMultiComment)
							{
								space = false;
								if (States != AddScriptStates.InSingleQuote && States != AddScriptStates.InDoubleQuote)
								{
									if (i < Script.Length - 1 && Script[i + 1] == '/')
									{
										States = AddScriptStates.InComment;
										i++;
									}
									else if (i < Script.Length - 1 && Script[i + 1] == '*')
									{
										States = AddScriptStates.InMultiComment;
										i++;
									}
									else
										Body.Append("/");
								}
								else
									Body.Append("/");
							}
							break;
						case (char)125: // }
							if (States != AddScriptStates.InComment && States != AddScriptStates.InMultiComment)
							{
								if (c == ' ' && States == AddScriptStates.None)
								{
									if (!space)
									{
										space = true;
										Body.Append(c);
									}
								}
								else
								{
									space = false;
									Body.Append(c);
								}
							}
							break;
						default:
							if (c >= ' ')
							{
								if (States != AddScriptStates.InComment && States != AddScriptStates.InMultiComment)
								{
									if (c == ' ' && States == AddScriptStates.None)
									{
										if (!space)
										{
											space = true;
											Body.Append(c);
										}
									}
									else
									{
										space = false;
										Body.Append(c);
									}
								}
							}
							break;
					}
				}
				Body.Append(ER + "\";" + E);
			}
		}

		#endregion

		#region AddHTMLToB

		private static void AddHTMLToB(HCStringBuilder Body, string Script, string E, string ER)
		{
			// Add script, but remove unecessary characters
			if (!String.IsNullOrEmpty(Script))
			{
				int i;
				if (!String.IsNullOrEmpty(Script))
				{
					i = Tools.StringToLower(Script).IndexOf("</script");
					if (i > -1)
						Script = Script.Substring(0, i + 2) + "\u206A" + Script.Substring(i + 2);
				}

				bool space = false;

				Body.Append("B+=\"");

				AddScriptStates States = AddScriptStates.None;

				char c;
				for (i = 0; i < Script.Length; i++)
				{
					c = Script[i];
					switch (c)
					{
						case '\u206A': // special fix for </script>
							Body.Append("\"+\"");
							break;
						case (char)34: // "
							space = false;
							if (States == AddScriptStates.None)
							{
								Body.Append((char)92 + Char.ConvertFromUtf32(34)); // \" 
								States = AddScriptStates.InDoubleQuote;
							}
							else if (States == AddScriptStates.InDoubleQuote)
							{
								Body.Append((char)92 + Char.ConvertFromUtf32(34)); // \" 
								States = AddScriptStates.None;
							}
							else
								Body.Append((char)92 + Char.ConvertFromUtf32(34)); // \" 
							break;
						case (char)39: // '
							space = false;
							if (States == AddScriptStates.None)
							{
								Body.Append("'");
								States = AddScriptStates.InSingleQuote;
							}
							else if (States == AddScriptStates.InSingleQuote)
							{
								Body.Append("'");
								States = AddScriptStates.None;
							}
							else
								Body.Append("'");
							break;
						case (char)10:
						case (char)13:
							space = true;
							States = AddScriptStates.None;
							break;
						case (char)9: // tab
							space = true;
							break;
						case (char)92:
							space = false;
							if (States == AddScriptStates.InDoubleQuote)
							{
								Body.Append("\\\\");
								if (i < Script.Length - 1 && Script[i + 1] == '"')
								{
									Body.Append((char)92 + Char.ConvertFromUtf32(34));
									i++;
								}
							}
							else if (States == AddScriptStates.InSingleQuote)
							{
								Body.Append("\\\\");
								if (i < Script.Length - 1 && Script[i + 1] == '\'')
								{
									Body.Append("'");
									i++;
								}
							}
							break;
						default:
							if (c >= ' ')
							{
								if (c == ' ' && States == AddScriptStates.None)
								{
									if (!space)
									{
										space = true;
										Body.Append(c);
									}
								}
								else
								{
									space = false;
									Body.Append(c);
								}
							}
							break;
					}
				}
				Body.Append(ER + "\";" + E);
			}
		}

		#endregion

		#region AddEasingScripts

		private static string AddEasingScripts(Movie MyMovie, string E, string ER)
		{
			bool HasBounce = false;
			HCStringBuilder b;
			Dictionary<EasingTypes, bool> EasingsUsed = new Dictionary<EasingTypes, bool>();
			AddEasing(MyMovie, EasingsUsed);

			b = new HCStringBuilder();

			Dictionary<EasingTypes, bool>.Enumerator EnumEasing = EasingsUsed.GetEnumerator();

			string
				Func = null;

			while (EnumEasing.MoveNext())
			{
				if (EnumEasing.Current.Key != EasingTypes.EaseLinear)
				{
					switch (EnumEasing.Current.Key)
					{
						case EasingTypes.EaseInQuad:
							Func = "return Pos * Pos;";
							break;
						case EasingTypes.EaseOutQuad:
							Func = "return -Pos * (Pos - 2);";
							break;
						case EasingTypes.EaseInOutQuad:
							Func = "if ((Pos /= .5) < 1) return .5 * Pos * Pos;return -.5 * ((--Pos) * (Pos - 2) - 1);";
							break;
						case EasingTypes.EaseInCubic:
							Func = "return Pos * Pos * Pos;";
							break;
						case EasingTypes.EaseOutCubic:
							Func = "return ((Pos = Pos - 1) * Pos * Pos + 1);";
							break;
						case EasingTypes.EaseInOutCubic:
							Func = "if ((Pos /= .5) < 1) { return .5 * Pos * Pos * Pos; }return .5 * ((Pos -= 2) * Pos * Pos + 2);";
							break;
						case EasingTypes.EaseInQuart:
							Func = "return (Pos /= 1) * Pos * Pos * Pos;";
							break;
						case EasingTypes.EaseOutQuart:
							Func = "return -((Pos = Pos - 1) * Pos * Pos * Pos - 1);";
							break;
						case EasingTypes.EaseInOutQuart:
							Func = "if ((Pos /= .5) < 1) { return .5 * Pos * Pos * Pos * Pos; }return -.5 * ((Pos -= 2) * Pos * Pos * Pos - 2);";
							break;
						case EasingTypes.EaseInQuint:
							Func = "return Pos * Pos * Pos * Pos * Pos;";
							break;
						case EasingTypes.EaseOutQuint:
							Func = "return ((Pos = Pos - 1) * Pos * Pos * Pos * Pos + 1);";
							break;
						case EasingTypes.EaseInOutQuint:
							Func = "if ((Pos /= .5) < 1) { return .5 * Pos * Pos * Pos * Pos * Pos; }return .5 * ((Pos -= 2) * Pos * Pos * Pos * Pos + 2);";
							break;
						case EasingTypes.EaseInSine:
							Func = "return -Math.cos(Pos * (Math.PI / 2)) + 1;";
							break;
						case EasingTypes.EaseOutSine:
							Func = "return Math.sin(Pos * (Math.PI / 2));";
							break;
						case EasingTypes.EaseInOutSine:
							Func = "return -.5 * (Math.cos(Math.PI * Pos) - 1);";
							break;
						case EasingTypes.EaseInExpo:
							Func = "if (Pos == 0) { return 0; } else { return 1 * Math.pow(2, 10 * (Pos / 1 - 1)); }";
							break;
						case EasingTypes.EaseOutExpo:
							Func = "if (Pos == 1) { return 1; } else { return 1 * (-Math.pow(2, -10 * Pos / 1) + 1); }";
							break;
						case EasingTypes.EaseInOutExpo:
							Func = "if (Pos == 0) { return 0; }if (Pos == 1) { return 1; };if ((Pos /= .5) < 1) { return .5 * Math.pow(2, 10 * (Pos - 1)); }return .5 * (-Math.pow(2, -10 * --Pos) + 2);";
							break;
						case EasingTypes.EaseInCirc:
							Func = "return -(Math.sqrt(1 - Pos * Pos) - 1);";
							break;
						case EasingTypes.EaseOutCirc:
							Func = "return Math.sqrt(1 - (Pos = Pos - 1) * Pos);";
							break;
						case EasingTypes.EaseInOutCirc:
							Func = "if ((Pos /= .5) < 1) return -.5 * (Math.sqrt(1 - Pos * Pos) - 1);return .5 * (Math.sqrt(1 - (Pos -= 2) * Pos) + 1);";
							break;
						case EasingTypes.EaseInElastic:
							Func = "if (Pos == 0) { return 0; }if (Pos == 1) { return 1; }var p = .3;var s = p / (2 * Math.PI) * Math.asin(1);return -(1 * Math.pow(2, 10 * (Pos -= 1)) * Math.sin((Pos * 1 - s) * (2 * Math.PI) / p));";
							break;
						case EasingTypes.EaseOutElastic:
							Func = "if (Pos == 0) { return 0; }if (Pos == 1) { return 1; }var p = .3;var s = p / (2 * Math.PI) * Math.asin(1);return 1 * Math.pow(2, -10 * Pos) * Math.sin((Pos * 1 - s) * (2 * Math.PI) / p) + 1;";
							break;
						case EasingTypes.EaseInOutElastic:
							Func = "if (Pos == 0) { return 0; }if ((Pos /= .5) == 2) { return 1; }var p = (.3 * 1.5);var s = p / (2 * Math.PI) * Math.asin(1);if (Pos < 1) { return -.5 * (Math.pow(2, 10 * (Pos -= 1)) * Math.sin((Pos * 1 - s) * (2 * Math.PI) / p)); }return Math.pow(2, -10 * (Pos -= 1)) * Math.sin((Pos * 1 - s) * (2 * Math.PI) / p) * .5 + 1;";
							break;
						case EasingTypes.EaseInBack:
							Func = "var s = 1.70158;return (Pos) * Pos * ((s + 1) * Pos - s);";
							break;
						case EasingTypes.EaseOutBack:
							Func = "var s = 1.70158;return ((Pos = Pos - 1) * Pos * ((s + 1) * Pos + s) + 1);";
							break;
						case EasingTypes.EaseInOutBack:
							Func = "var s = 1.70158;if ((Pos /= .5) < 1) return .5 * (Pos * Pos * (((s *= (1.525)) + 1) * Pos - s));return .5 * ((Pos -= 2) * Pos * (((s *= (1.525)) + 1) * Pos + s) + 2);";
							break;
						case EasingTypes.EaseInBounce:
							Func = "return " + GetFunctionName("InBounceF") + "(Pos);";
							HasBounce = true;
							break;
						case EasingTypes.EaseOutBounce:
							Func = "return " + GetFunctionName("OutBounceF") + "(Pos);";
							HasBounce = true;
							break;
						case EasingTypes.EaseInOutBounce:
							Func = "if (Pos < .5) { return " + GetFunctionName("InBounceF") + "(Pos * 2) * .5; }return " + GetFunctionName("OutBounceF") + "(Pos * 2 - 1) * .5 + 1 * .5;";
							HasBounce = true;
							break;
					}
					b.Append("B+=\"function " + GetFunctionName(EnumEasing.Current.Key.ToString()) + "(Pos){" + Func + "}" + ER + "\";" + E);
				}
			}
			if (HasBounce)
			{
				b.Append("B+=\"function " + GetFunctionName("InBounceF") + "(Pos){return 1 - " + GetFunctionName("OutBounceF")
						 + "(1 - Pos);}" + ER + "\";" + E);
				b.Append("B+=\"function " + GetFunctionName("OutBounceF") + "(Pos){if ((Pos /= 1) < (1 / 2.75)){return (7.5625 * Pos * Pos);}else if (Pos < (2 / 2.75))"
						 + "{return (7.5625 * (Pos -= (1.5 / 2.75)) * Pos + .75);}else if (Pos < (2.5 / 2.75)){return (7.5625 * (Pos -= (2.25 / 2.75)) * Pos + .9375);}else"
						 + "{return (7.5625 * (Pos -= (2.625 / 2.75)) * Pos + .984375);}}" + ER + "\";" + E);
			}
			return b.ToString();
		}

		#endregion

		#region EaseInBounce

		private static double EaseInBounce(double Pos)
		{
			return 1 - EaseOutBounce(1 - Pos);
		}

		#endregion

		#region EaseOutBounce

		private static double EaseOutBounce(double Pos)
		{
			if ((Pos = Pos / 1) < (1 / 2.75))
				return 7.5625 * Pos * Pos;
			else if (Pos < (2 / 2.75))
			{
				double v = Pos - (1.5 / 2.75);
				Pos = v;
				return 7.5625 * v * Pos + .75;
			}
			else if (Pos < (2.5 / 2.75))
			{
				double v = Pos - (2.25 / 2.75);
				Pos = v;
				return 7.5625 * v * Pos + .9375;
			}
			else
			{
				double v = Pos - (2.625 / 2.75);
				Pos = v;
				return 7.5625 * v * Pos + .984375;
			}
		}

		#endregion

		#region AddEasing

		private static void AddEasing(ISceneHolder SceneHolder, Dictionary<EasingTypes, bool> Easings)
		{
			Sprite Sprite;
			Scene Scene;
			ILibraryItem Item;
			ImageViewer ImageViewer;

			for (int iScene = 0; iScene < SceneHolder.SceneCount; iScene++)
			{
				Scene = SceneHolder[iScene];

				for (int iLayer = Scene.LayerCount - 1; iLayer >= 0; iLayer--)
				{
					for (int iSprite = Scene[iLayer].Count - 1; iSprite >= 0; iSprite--)
					{
						Sprite = Scene[iLayer][iSprite];
						Item = SceneHolder.Library[Sprite.ItemName];
						if (Item != null && Item.Type == LibraryItemTypes.ImageViewer &&
							Sprite.Count > 0)
						{
							ImageViewer = (ImageViewer)Item;
							if (!Easings.ContainsKey(ImageViewer.EasingType))
								Easings.Add(ImageViewer.EasingType, true);
						}
						for (int iFrame = 0; iFrame < Sprite.Count; iFrame++)
						{
							if (Sprite[iFrame].Visible && Sprite[iFrame].Transition
								&& !Sprite[iFrame].IsSound && Sprite[iFrame].UseTimeline
								&& !Easings.ContainsKey(Sprite[iFrame].EasingType))
							{
								Easings.Add(Sprite[iFrame].EasingType, true);
							}
							if (Sprite[iFrame].Visible &&
								Item != null &&
								Item.Type == LibraryItemTypes.Timeline)
							{
								AddEasing(((Timeline)Item).TimelineData, Easings);
							}
						}
					}
				}
			}
		}

		#endregion

		#endregion

	}
}
