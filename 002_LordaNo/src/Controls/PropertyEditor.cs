/*
 * Builds a property grid at run time. SetObject reflects over the edited object's properties and
 * creates one input control for each property that carries EditableAttribute, choosing the control
 * by the property's type name, then LayoutManager lays them out. When the user edits an input, its
 * change handler records an undo step through GetUndo and writes the new value back by reflection,
 * finding the property from the input's Name text. GlobalChange_OnValueChanged works in the other
 * direction: it pushes values changed elsewhere into the inputs while their handlers are detached,
 * and it rebuilds shared choice lists. CheckRequires decides whether each input is visible, using
 * other properties of the same object, and UpdateRequirements runs that check again after changes
 * that can affect it. MyInputs holds the inputs in layout order and MyHInputs indexes them by
 * property name, and SetObject rebuilds both every time it runs.
 */
using System;
using System.Drawing;

using System.Reflection;
using System.Collections.Generic;
using LordaNo.CustomValues;
using LordaNo.Utilities;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	/// <summary>
	/// An automatic property grid. Pass an object whose properties carry the Editable attribute to SetObject.
	/// </summary>
	public class PropertyEditor : HCControl,IScrollControl
	{
		/// <summary>
		/// Map between class object names and reflection properties
		/// </summary>
		Dictionary<Type,PropertyInfo[]> MyInfos=new Dictionary<Type,PropertyInfo[]>();

		/// <summary>
		/// Small inline view.
		/// </summary>
		PropertyCustomPreview MyPreview;

		/// <summary>
		/// The property grid allows the user to alter a simple or complex object
		/// </summary>
		public PropertyEditor()
		{
			IsSolid = true;

			// Subscribed once, in the constructor. GlobalChange_OnValueChanged filters messages by
			// the edited object, so it ignores changes to other objects except the GlobalChoice
			// message.
			GlobalChange.OnValueChanged+=new VObjectString(GlobalChange_OnValueChanged);
			// A change in interface size runs the layout again. SetObject detaches and reattaches
			// this same handler around each rebuild, so there stays exactly one subscription.
			Art.OnInterfaceSizeChanged+=new VEmpty(Art_OnInterfaceSizeChanged);
		}

		/// <summary>
		/// Occurs before the edited object is replaced
		/// </summary>
		public event VEmpty OnSetScroll;

		/// <summary>
		/// Occurs after the edited object has been replaced
		/// </summary>
		public event VEmpty OnGetScroll;

		/// <summary>
		/// This event is occured by a property editor when the user request a custom choice
		/// </summary>
		public event StringArrayString OnCustomChoice;

		/// <summary>
		/// This event is occured by a property editor when the user request to edit a custom class
		/// </summary>
		public event ObjectObject OnCustomEdit;

		/// <summary>
		/// This event is occured by a property editor when the user request a resource to edit
		/// </summary>
		public event VObjectStringStringParse OnScriptEdit;

		/// <summary>
		/// An art change occured
		/// </summary>
		void Art_OnInterfaceSizeChanged()
		{
			// Goes through the parameterless Refresh, so nothing is laid out until the editor has
			// a parent.
			Refresh();
		}

		/// <summary>
		/// Allow-set the default undo/redo for property changes
		/// It is recomemended to use a modal undo history for property editors
		/// </summary>
		public void SetUndoHistory(UndoHistory NewHistory)
		{
			// Passing null restores the default, because GetUndo falls back to LocalChange.Undo
			// whenever this field is null.
			MyHistory=NewHistory;
		}

		/// <summary>
		/// The undo history (user customizable)
		/// </summary>
		UndoHistory MyHistory= null;

		/// <summary>
		/// Get the current ruling undohistory
		/// </summary>
		UndoHistory GetUndo()
		{
			// Every change handler asks here instead of reading MyHistory directly. A history set
			// later through SetUndoHistory therefore applies to the next edit without rebuilding
			// the inputs.
			if(MyHistory != null)
			{
				return MyHistory;
			}
			return LocalChange.Undo;
		}

		/// <summary>
		/// Called when rendering gets occured
		/// </summary>
		public override void OnRender(HCEvent e)
		{
			// The background is painted first over the whole control. base.OnRender then draws the
			// child inputs on top of it; reversing the order would cover them.
			e.Graphics.FillFlatRectangle(ArtColors.WindowBrush,new HCRectangle(0,0,Width,Height));

			base.OnRender(e);
		}

		/// <summary>
		/// Called when the editor is clicked.
		/// </summary>
		public override void OnMouseDown(HCMouseEvent e)
		{
			// Acts only when the editor is unfocused, so clicking the background of an already
			// focused editor leaves focus where it is.
			if(!Focused)
			{
				SelectAnyControl();
			}
		}

		/// <summary>
		/// Global properties are updated when another property editor changes a value
		/// </summary>
		void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			if(Controls.HostControl != null)
			{
				// Rendering is turned off while inputs are updated and turned back on at the end,
				// so a batch of updates shows as one repaint. Both toggles use the same
				// HostControl check, so they always happen in pairs.
				Rendering = false;
			}
			HCControl TheInput=null;
			// This is a reference comparison, so only changes on the exact instance being edited
			// are mirrored. Value2 is then the property name, which is also the key into
			// MyHInputs.
			if(Value1 == MyObject)
			{
				// Properties with no input are absent from MyHInputs and are skipped. That covers
				// properties without the attribute, those removed by the version gate, and those
				// of an unhandled type.
				if(MyHInputs.ContainsKey(Value2))
				{
					TheInput=MyHInputs[Value2];

					if(TheInput is PropertyDouble)
					{
						PropertyDouble Temp1=(PropertyDouble)TheInput;
						// The handler is detached before Value is set and reattached afterwards.
						// If assigning Value raises OnChanged, this stops it from recording a new
						// undo step and writing the same value back to the object. Each input type
						// below repeats the pattern.
						Temp1.OnChanged-=new VObject(PDouble_OnChanged);
							((PropertyDouble)TheInput).Value=(double)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp1.OnChanged+=new VObject(PDouble_OnChanged);
					}
					else if(TheInput is PropertyString)
					{
						PropertyString Temp2=(PropertyString)TheInput;
						Temp2.OnChanged-=new VObject(PString_OnChanged);
						((PropertyString)TheInput).Value=(string)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp2.OnChanged+=new VObject(PString_OnChanged);
					}
					else if(TheInput is PropertyScriptId)
					{
						PropertyScriptId Temp3=(PropertyScriptId)TheInput;
						Temp3.OnChanged-=new BoolObject(PScriptId_OnChanged);
						((PropertyScriptId)TheInput).Value=(ScriptId)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp3.OnChanged+=new BoolObject(PScriptId_OnChanged);
					}
					else if(TheInput is PropertyChoice)
					{
						PropertyChoice Temp4=(PropertyChoice)TheInput;
						// Enum and string choices both use PropertyChoice, but SetObject hooked
						// them to different handlers. IsEnum tells which one to detach and
						// reattach.
						if(Temp4.IsEnum)
						{
							Temp4.OnChanged-=new VObject(PEnum_OnChanged);
						}
						else
						{
							Temp4.OnChanged-=new VObject(PChoice_OnChanged);
						}
						object val=Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						// The choice input works on text. Strings and null are stored as they are,
						// and any other value, such as an enum, is stored as its ToString text,
						// the same way SetObject fills it.
						if(val == null || val is string)
						{
							Temp4.Value=(string)val;
						}
						else
						{
							Temp4.Value=val.ToString ();
						}
						if(Temp4.IsEnum)
						{
							Temp4.OnChanged+=new VObject(PEnum_OnChanged);
						}
						else
						{
							Temp4.OnChanged+=new VObject(PChoice_OnChanged);
						}
						// Only this branch also runs UpdateRequirements and Refresh, so inputs
						// whose visibility depends on this property are shown or hidden. The other
						// branches update the value only.
						UpdateRequirements();
						Refresh();
					}
					else if(TheInput is PropertyColor)
					{
						PropertyColor Temp5=(PropertyColor)TheInput;
						Temp5.OnChanged-=new VObject(PColor_OnChanged);
							((PropertyColor)TheInput).Value=(HCColor)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp5.OnChanged+=new VObject(PColor_OnChanged);
					}
					else if(TheInput is PropertySymbol)
					{
						PropertySymbol Temp6=(PropertySymbol)TheInput;
						Temp6.OnChanged-=new VObject(PSymbol_OnChanged);
						((PropertySymbol)TheInput).Value=(Symbols)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp6.OnChanged+=new VObject(PSymbol_OnChanged);
					}
					else if(TheInput is PropertyEasingType)
					{
						PropertyEasingType Temp7=(PropertyEasingType)TheInput;
						Temp7.OnChanged-=new VObject(PEasingType_OnChanged);
						((PropertyEasingType)TheInput).Value=(EasingTypes)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp7.OnChanged+=new VObject(PEasingType_OnChanged);
					}
					else if(TheInput is PropertyBoolean)
					{
						PropertyBoolean Temp8=(PropertyBoolean)TheInput;
						Temp8.OnChanged-=new VObject(PBoolean_OnChanged);
						((PropertyBoolean)TheInput).Value=(bool)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp8.OnChanged+=new VObject(PBoolean_OnChanged);
					}
					else if(TheInput is PropertyScript)
					{
						((PropertyScript)TheInput).Value=(object)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
					}
					else if(TheInput is PropertyPixelSize)
					{
						PropertyPixelSize Temp9=(PropertyPixelSize)TheInput;
						Temp9.OnChanged-=new VObject(PPixelSize_OnChanged);
						((PropertyPixelSize)TheInput).Value=(PixelSize)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp9.OnChanged+=new VObject(PPixelSize_OnChanged);
					}
					else if(TheInput is PropertyEasing)
					{
						PropertyEasing Temp10=(PropertyEasing)TheInput;
						Temp10.OnChanged-=new VObject(PEasing_OnChanged);
						((PropertyEasing)TheInput).Value=(Easing)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp10.OnChanged+=new VObject(PEasing_OnChanged);
					}
					else if(TheInput is PropertyWebFont)
					{
						PropertyWebFont Temp11=(PropertyWebFont)TheInput;
						Temp11.OnChanged-=new VObject(PWebFont_OnChanged);
						((PropertyWebFont)TheInput).Value=(WebFont)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp11.OnChanged+=new VObject(PWebFont_OnChanged);
					}
					else if(TheInput is PropertyPercent)
					{
						PropertyPercent Temp12=(PropertyPercent)TheInput;
						Temp12.OnChanged-=new VObject(PPercent_OnChanged);
						((PropertyPercent)TheInput).Value=(Percent)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp12.OnChanged+=new VObject(PPercent_OnChanged);
					}
					else if(TheInput is PropertyDegrees)
					{
						PropertyDegrees Temp13=(PropertyDegrees)TheInput;
						Temp13.OnChanged-=new VObject(PDegrees_OnChanged);
						((PropertyDegrees)TheInput).Value=(Degrees)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp13.OnChanged+=new VObject(PDegrees_OnChanged);
					}
					else if(TheInput is PropertyInteger)
					{
						PropertyInteger Temp14=(PropertyInteger)TheInput;
						Temp14.OnChanged-=new VObject(PInteger_OnChanged);
						((PropertyInteger)TheInput).Value=(int)Value1.GetType().GetProperty(Value2).GetValue(Value1,null);
						Temp14.OnChanged+=new VObject(PInteger_OnChanged);
					}
					else
					{
						// Input types not matched above only produce a log line, and their display
						// keeps the old value.
						Tools.WriteLine("Unknown property change:\r\n" + Value1 + " to " + Value2 + "\r\n" + TheInput);
					}
				}
			}
			else if(Value1 is string && ((string)Value1) == "GlobalChoice")
			{
				// In the "GlobalChoice" message, Value2 carries a choice key instead of a property
				// name. Every PropertyChoice whose CustomChoice equals that key gets its list
				// rebuilt.
				string[] NewChoice=null;
				LangText[] ChoiceLang;
				PropertyChoice Temp4=null;

				for(int i=0; i<MyInputs.Count; i++)
				{
					TheInput=MyInputs[i];
					NewChoice=null;
					if(TheInput is PropertyChoice)
					{
						Temp4=(PropertyChoice)TheInput;
						// SetObject sets CustomChoice only for string properties whose Choice
						// attribute has exactly one entry. That single entry is the key compared
						// here.
						if(Temp4.CustomChoice == (string)Value2)
						{
							switch((string)Value2)
							{
								// Uses the same keys as SetObject: the two font-list keys are
								// resolved here, and any other key goes to OnCustomChoice. If no
								// handler is attached, the result is an empty list. This rebuild
								// leaves IsFont as it was.
								case "#StandardFontList":
									NewChoice=Tools.GetFontList();
									break;
								case "#WebSafeFontList":
									NewChoice=Tools.GetWebSafeFontList();
									break;
								default:
									if(OnCustomChoice == null)
									{
										NewChoice=new string[0];
									}
									else
									{
										NewChoice=OnCustomChoice(Value2);
									}
									break;
							}

							// The choice texts are wrapped as they are, without the "~" prefix
							// that enum member names get in SetObject.
							ChoiceLang=new LangText[NewChoice.Length];
							for(int j=0; j<NewChoice.Length ; j++)
							{
								ChoiceLang[j]=new LangText(NewChoice[j]);
							}
							// Only the list is replaced; the selected Value stays unchanged.
							Temp4.Choice=ChoiceLang;
						}
					}
				}
			}

			if(Controls.HostControl != null)
			{
				Rendering = true;
			}
		}

		/// <summary>
		/// Gets the current object managed by the property editor
		/// </summary>
		public object GetObject()
		{
			// Returns whatever was last passed to SetObject, which may be null.
			return MyObject;
		}

		/// <summary>
		/// Reloads and updates the current property editor from the current object
		/// </summary>
		public void Reload()
		{
			// Rebuilds every input from scratch with the stored id and state. This picks up new
			// values on the object and re-evaluates every attribute condition.
			SetObject (MyObject, MyId, MyState);
		}

		/// <summary>
		/// Sets the current object to edit
		/// </summary>
		public void SetObject(object NewObject, string NewId)
		{
			// The two-argument form clears any earlier state, because MyState is overwritten with
			// null.
			SetObject(NewObject, NewId, null);
		}

		/// <summary>
		/// Sets the current object to edit and pass NewState to it
		/// </summary>
		public void SetObject(object NewObject, string NewId, object NewState)
		{
			// Detached for the duration of the rebuild and reattached at the end. The -= and +=
			// pair keeps exactly one subscription however often SetObject runs.
			Art.OnInterfaceSizeChanged -=new VEmpty(Art_OnInterfaceSizeChanged);

			// The id and state are stored first so that Reload can repeat this call with the same
			// arguments.
			MyId = NewId;
			MyState = NewState;

			// OnSetScroll fires while MyObject still refers to the previous object, and only if
			// there was a previous object.
			if(MyObject != null && OnSetScroll != null)
			{
				OnSetScroll();
			}

			MyObject = NewObject;

			// Walks backwards, removing each old input from Controls and disposing it, so no input
			// built for the previous object remains.
			for (int i = MyInputs.Count-1; i >= 0; i--)
			{
				HCControl T = MyInputs[i];
				Controls.Remove(T);
				T.Dispose();
			}
			MyInputs.Clear();
			MyHInputs.Clear();

			// A null object leaves the grid empty. Refresh below still runs, but OnGetScroll does
			// not.
			if(MyObject != null)
			{
				PropertyInfo[] TheInfos=null;
				Type TheType = MyObject.GetType();
				// Property lists are cached per runtime type in MyInfos, so each type's properties
				// are enumerated once per editor instance. The attribute lookups for each property
				// below still run on every call.
				if(MyInfos.ContainsKey(TheType))
				{
					TheInfos=MyInfos[TheType];
				}
				else
				{
					TheInfos=TheType.GetProperties();
					MyInfos.Add(TheType,TheInfos);
				}

				PropertyInteger Temp1=null;
				PropertyDouble Temp2=null;
				PropertyBoolean Temp3=null;
				PropertyChoice Temp4=null;
				PropertyColor Temp5=null;
				PropertySymbol Temp6=null;
				PropertyEasingType Temp7=null;
				PropertyScriptId Temp8=null;
				PropertyPercent Temp9=null;
				PropertyDegrees Temp10=null;
				PropertyEasing Temp11=null;
				PropertyScript Temp12=null;
				PropertyPixelSize Temp13=null;
				PropertyWebFont Temp14=null;
				PropertyCustom Temp15 = null;

				// An EditableAttribute on the class itself adds an inline preview of the whole
				// object. It is the first entry in MyInputs, so it is laid out above all property
				// inputs.
				EditableAttribute[] TheHosts = (EditableAttribute[])MyObject.GetType().GetCustomAttributes (typeof (EditableAttribute), true);
				if (TheHosts.Length > 0) {
					// Version gate: an attribute whose Version is above the running major version
					// is hidden, except on a debug machine, which shows everything. For example,
					// Version 3 under major version 2 is skipped unless Tools.IsDebugPC is true.
					if (TheHosts[0].Version <= Tools.Version.Major || Tools.IsDebugPC) {
						MyPreview = new PropertyCustomPreview (TheHosts[0].ReadOnly);
						MyPreview.Name = new LangText ("~Edit");
						MyPreview.Value = MyObject;
						MyPreview.State = NewState;
						MyInputs.Add (MyPreview);
						Controls.Add (MyPreview);
						// The preview is not added to MyHInputs, so global value changes never
						// update it directly. Each change handler invalidates it instead.
						MyPreview.OnEdit += new BoolObject (PCustomPreview_OnEdit);
						MyPreview.Visible = CheckRequires (TheHosts[0].Requires, TheHosts[0].RequiresValue);
					}
				}

				for(int i=0; i<TheInfos.Length; i++)
				{
					// Only the first EditableAttribute found on a property is used.
					EditableAttribute[] TheEditors = (EditableAttribute[])TheInfos[i].GetCustomAttributes (typeof (EditableAttribute), true);

					if(TheEditors.Length == 0)
					{
						continue;
					}

					if (TheEditors[0].Version > Tools.Version.Major && Tools.IsDebugPC == false) {
						continue;
					}

					// Dispatch compares the full type name as a string, so a type must match
					// exactly. Nullable wrappers such as Nullable of Int32 print a different name
					// and fall through to the default case.
					switch(TheInfos[i].PropertyType.ToString ())
					{
						case "System.Int32":
						{
							// Each input is named "~" followed by the property name. The change
							// handlers drop the first character to find the property again, so
							// this prefix and the property name must stay in step.
							Temp1=new PropertyInteger ();
							Temp1.Name = new LangText ("~" + TheInfos[i].Name);
							Temp1.Value = (int)TheInfos[i].GetValue (MyObject,null);
							Temp1.Max = TheEditors[0].Max;
							Temp1.Min = TheEditors[0].Min;
							MyInputs.Add (Temp1);
							Controls.Add (Temp1);
							MyHInputs.Add (TheInfos[i].Name,Temp1);

							// The change handler is attached after Value is set, so the initial
							// assignment does not go through it.
							Temp1.OnChanged+=new VObject(PInteger_OnChanged);
							Temp1.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							// A ReadOnly property still gets an input. The input is disabled
							// rather than left out, and it still receives global updates.
							Temp1.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp1.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "System.Double":
						{
							Temp2=new PropertyDouble ();
							Temp2.Name = new LangText ("~" + TheInfos[i].Name);
							Temp2.Value = (Double)TheInfos[i].GetValue (MyObject,null);
							Temp2.Max = TheEditors[0].Max;
							Temp2.Min = TheEditors[0].Min;
							MyInputs.Add (Temp2);
							MyHInputs.Add (TheInfos[i].Name,Temp2);
							Controls.Add (Temp2);
							Temp2.OnChanged+=new VObject(PDouble_OnChanged);
							Temp2.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp2.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp2.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "System.String":
						{
							// A string property with a Choice list becomes a choice input. Without
							// one, it becomes the script text editor in the else branch.
							if(TheEditors[0].Choice != null)
							{
								Temp4=new PropertyChoice ();
								Temp4.Name = new LangText ("~" + TheInfos[i].Name);
								string[] Choice = TheEditors[0].Choice;
								// A single Choice entry names a list rather than being a one-item
								// list. For example, { "#WebSafeFontList" } produces the web-safe
								// font names, and the key is kept in CustomChoice for later
								// GlobalChoice refreshes. Any key other than the two font keys
								// goes to OnCustomChoice, or gives an empty list when no handler
								// is attached.
								if(Choice.Length == 1)
								{
									Temp4.CustomChoice = Choice[0];

									switch(Choice[0])
									{
										case "#StandardFontList":
											Choice=Tools.GetFontList();
											// IsFont is set only for the standard font list, not
											// for the web-safe one.
											Temp4.IsFont = true;
											break;
										case "#WebSafeFontList":
											Choice=Tools.GetWebSafeFontList();
											break;
										default:
											if(OnCustomChoice == null)
											{
												Choice=new string[0];
											}
											else
											{
												Choice=OnCustomChoice(Choice[0]);
											}
											break;
									}
								}
								LangText[] NewChoice=new LangText[Choice.Length];
								for(int j=0; j<Choice.Length; j++)
								{
									NewChoice[j]=new LangText(Choice[j]);
								}
								Temp4.Choice = NewChoice;
								object val = TheInfos[i].GetValue (MyObject,null);
								// A null string stays null in the input instead of becoming empty
								// text.
								if(val == null)
								{
									Temp4.Value = null;
								}
								else
								{
									Temp4.Value = val.ToString ();
								}
								MyInputs.Add (Temp4);
								Controls.Add (Temp4);
								MyHInputs.Add (TheInfos[i].Name,Temp4);
								// String choices use PChoice_OnChanged, which writes the selected
								// text back as it is. Enums use PEnum_OnChanged, which parses the
								// text.
								Temp4.OnChanged+=new VObject(PChoice_OnChanged);
								Temp4.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
								Temp4.Enabled = !TheEditors[0].ReadOnly;
								if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
								{
									Temp4.Help = new LangText (TheEditors[0].Help);
								}
							}
							else
							{
								Temp12=new PropertyScript ();
								// Chooses the owner name passed to the script editor. It is NewId
								// when NewId is non-empty and the object implements
								// IEditableObject; otherwise it is the localized type name. For
								// example, an empty NewId always falls back to Lang.Get of the
								// type name.
								if(string.IsNullOrEmpty(NewId) || (NewObject is IEditableObject) == false)
								{
									Temp12.OwnerName = Lang.Get(NewObject.GetType ().Name);
								}
								else
								{
									Temp12.OwnerName = NewId;
								}
								Temp12.Owner = NewObject;
								Temp12.Name = new LangText("~" + TheInfos[i].Name);
								Temp12.Multiline = TheEditors[0].MultiLine;
								// PositionId joins the object's hash code and the property name,
								// for example "12345.Text". The same instance and property
								// therefore get the same id across rebuilds, as long as the hash
								// code does not change.
								Temp12.PositionId = MyObject.GetHashCode().ToString() + "." + TheInfos[i].Name;
								Temp12.Value = TheInfos[i].GetValue (MyObject,null);

								MyInputs.Add (Temp12);
								MyHInputs.Add (TheInfos[i].Name,Temp12);
								Controls.Add (Temp12);
								// Script inputs get no OnChanged hook. An edit is only forwarded
								// through OnEdit to the OnScriptEdit event, and this class neither
								// writes the value back nor records undo for it.
								Temp12.OnEdit+=new VObjectStringStringParse(PScript_OnEdit);
								Temp12.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
								Temp12.Enabled = !TheEditors[0].ReadOnly;
								if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
								{
									Temp12.Help = new LangText (TheEditors[0].Help);
								}
								Temp12.Variables = TheEditors[0].Variables;
							}
							continue;
						}
						case "LordaNo.CustomValues.ScriptId":
						{
							Temp8=new PropertyScriptId ();
							Temp8.Name = new LangText ("~" + TheInfos[i].Name);
							Temp8.Value = (ScriptId)TheInfos[i].GetValue (MyObject,null);
							MyInputs.Add (Temp8);
							MyHInputs.Add (TheInfos[i].Name,Temp8);
							Controls.Add (Temp8);
							Temp8.OnChanged+=new BoolObject(PScriptId_OnChanged);
							Temp8.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp8.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp8.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						// All four typed source values share the script editor. Unlike plain
						// strings, they take no MultiLine setting from the attribute.
						case "LordaNo.CustomValues.Script":
						case "LordaNo.CustomValues.CSS":
						case "LordaNo.CustomValues.HTMLSource":
						case "LordaNo.CustomValues.XMLSource":
						{
							Temp12=new PropertyScript ();
							if(string.IsNullOrEmpty(NewId) || (NewObject is IEditableObject) == false)
							{
								Temp12.OwnerName = Lang.Get(NewObject.GetType ().Name);
							}
							else
							{
								Temp12.OwnerName = NewId;
							}
							Temp12.Owner = NewObject;
							Temp12.Name = new LangText("~" + TheInfos[i].Name);
							Temp12.PositionId = MyObject.GetHashCode().ToString() + "." + TheInfos[i].Name;
							Temp12.Value = TheInfos[i].GetValue (MyObject,null);

							MyInputs.Add (Temp12);
							MyHInputs.Add (TheInfos[i].Name,Temp12);
							Controls.Add (Temp12);
							Temp12.OnEdit+=new VObjectStringStringParse(PScript_OnEdit);
							Temp12.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp12.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp12.Help = new LangText (TheEditors[0].Help);
							}
							Temp12.Variables = TheEditors[0].Variables;
							continue;
						}
						case "LordaNo.CustomValues.PixelSize":
						{
							Temp13=new PropertyPixelSize ();
							Temp13.Name = new LangText ("~" + TheInfos[i].Name);
							Temp13.Value = (PixelSize)TheInfos[i].GetValue (MyObject,null);
							Temp13.Max = TheEditors[0].Max;
							Temp13.Min = TheEditors[0].Min;
							// XY from the attribute is passed to the pixel-size input along with
							// Min and Max.
							Temp13.XY = TheEditors[0].XY;
							MyInputs.Add (Temp13);
							MyHInputs.Add (TheInfos[i].Name,Temp13);
							Controls.Add (Temp13);
							Temp13.OnChanged+=new VObject(PPixelSize_OnChanged);
							Temp13.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp13.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp13.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "System.Boolean":
						{
							Temp3=new PropertyBoolean ();
							Temp3.Name = new LangText ("~" + TheInfos[i].Name);
							Temp3.Value = (bool)TheInfos[i].GetValue (MyObject,null);
							MyInputs.Add (Temp3);
							Controls.Add (Temp3);
							MyHInputs.Add (TheInfos[i].Name,Temp3);
							Temp3.OnChanged+=new VObject(PBoolean_OnChanged);
							Temp3.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp3.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp3.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "LordaNo.CustomValues.Percent":
						{
							Temp9=new PropertyPercent ();
							Temp9.Name = new LangText ("~" + TheInfos[i].Name);
							Temp9.Max = TheEditors[0].Max;
							Temp9.Min = TheEditors[0].Min;
							Temp9.IsPercent = TheEditors[0].IsPercent;
							Temp9.Value = (Percent)TheInfos[i].GetValue (MyObject,null);
							MyInputs.Add (Temp9);
							Controls.Add (Temp9);
							MyHInputs.Add (TheInfos[i].Name,Temp9);
							Temp9.OnChanged+=new VObject(PPercent_OnChanged);
							Temp9.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp9.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp9.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "LordaNo.CustomValues.Degrees":
						{
							Temp10=new PropertyDegrees ();
							Temp10.Name = new LangText ("~" + TheInfos[i].Name);
							Temp10.Value = (Degrees)TheInfos[i].GetValue (MyObject,null);
							MyInputs.Add (Temp10);
							Controls.Add (Temp10);
							MyHInputs.Add (TheInfos[i].Name,Temp10);
							Temp10.OnChanged+=new VObject(PDegrees_OnChanged);
							Temp10.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp10.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp10.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "LordaNo.CustomValues.Easing":
						{
							Temp11=new PropertyEasing ();
							Temp11.Name = new LangText ("~" + TheInfos[i].Name);
							Temp11.Max = TheEditors[0].Max;
							Temp11.Min = TheEditors[0].Min;
							Temp11.Value = (Easing)TheInfos[i].GetValue (MyObject,null);
							MyInputs.Add (Temp11);
							Controls.Add (Temp11);
							MyHInputs.Add (TheInfos[i].Name,Temp11);
							Temp11.OnChanged+=new VObject(PEasing_OnChanged);
							Temp11.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp11.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp11.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "LordaNo.CustomValues.WebFont":
						{
							Temp14=new PropertyWebFont ();
							Temp14.Name = new LangText ("~" + TheInfos[i].Name);
							Temp14.Value = (WebFont)TheInfos[i].GetValue (MyObject,null);
							MyInputs.Add (Temp14);
							Controls.Add (Temp14);
							MyHInputs.Add (TheInfos[i].Name,Temp14);
							Temp14.OnChanged+=new VObject(PWebFont_OnChanged);
							Temp14.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp14.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp14.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "PeldeLia.HCColor":
						{
							Temp5=new PropertyColor ();
							Temp5.Name = new LangText ("~" + TheInfos[i].Name);
							Temp5.AllowAlpha = TheEditors[0].AllowAlpha;
							Temp5.Value = (HCColor)TheInfos[i].GetValue (MyObject,null);
							MyInputs.Add (Temp5);
							Controls.Add (Temp5);
							MyHInputs.Add (TheInfos[i].Name,Temp5);
							Temp5.OnChanged+=new VObject(PColor_OnChanged);
							Temp5.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp5.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp5.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "PeldeLia.Utilities.Symbols":
						{
							Temp6=new PropertySymbol ();
							Temp6.Name = new LangText ("~" + TheInfos[i].Name);
							Temp6.Value = (Symbols)TheInfos[i].GetValue (MyObject,null);
							MyInputs.Add (Temp6);
							Controls.Add (Temp6);
							MyHInputs.Add (TheInfos[i].Name,Temp6);
							Temp6.OnChanged+=new VObject(PSymbol_OnChanged);
							Temp6.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp6.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp6.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}
						case "LordaNo.CustomValues.EasingTypes":
						{
							Temp7=new PropertyEasingType ();
							Temp7.Name = new LangText ("~" + TheInfos[i].Name);
							Temp7.Value = (EasingTypes)TheInfos[i].GetValue (MyObject,null);
							MyInputs.Add (Temp7);
							Controls.Add (Temp7);
							MyHInputs.Add (TheInfos[i].Name,Temp7);
							Temp7.OnChanged+=new VObject(PEasingType_OnChanged);
							Temp7.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
							Temp7.Enabled = !TheEditors[0].ReadOnly;
							if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
							{
								Temp7.Help = new LangText (TheEditors[0].Help);
							}
							continue;
						}	
						default:
						{
							// Enums are recognized by their base type, so any enum type gets a
							// choice list of its member names, each prefixed with "~". The current
							// value is stored as its ToString text.
							if(TheInfos[i].PropertyType.BaseType.ToString() == "System.Enum")
							{
								Temp4=new PropertyChoice ();
								Temp4.Name = new LangText ("~" + TheInfos[i].Name);
								string[] Choice = Enum.GetNames(TheInfos[i].PropertyType);
								LangText[] NewChoice=new LangText[Choice.Length];
								for(int j=0; j<Choice.Length; j++)
								{
									NewChoice[j]=new LangText("~" + Choice[j]);
								}
								Temp4.Choice = NewChoice;
								Temp4.Value = TheInfos[i].GetValue (MyObject,null).ToString();
								MyInputs.Add (Temp4);
								Controls.Add (Temp4);
								MyHInputs.Add (TheInfos[i].Name,Temp4);
								Temp4.OnChanged+=new VObject(PEnum_OnChanged);
								// GlobalChange_OnValueChanged reads IsEnum to decide which handler
								// to detach and reattach.
								Temp4.IsEnum = true;
								Temp4.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
								Temp4.Enabled = !TheEditors[0].ReadOnly;
								if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
								{
									Temp4.Help = new LangText (TheEditors[0].Help);
								}
							}
							else if(TheEditors[0].Custom)
							{
								Temp15 = new PropertyCustom ();
								Temp15.Icon = TheEditors[0].Icon;
								Temp15.Name = new LangText ("~" + TheInfos[i].Name);
								Temp15.Value = TheInfos[i].GetValue (MyObject,null);
								MyInputs.Add (Temp15);
								MyHInputs.Add (TheInfos[i].Name,Temp15);
								Controls.Add (Temp15);
								Temp15.OnChanged+=new VObject(PCustom_OnChanged);
								Temp15.OnEdit+=new BoolObject(PCustom_OnEdit);
								Temp15.Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
								Temp15.Enabled = !TheEditors[0].ReadOnly;
								if(string.IsNullOrEmpty(TheEditors[0].Help) == false)
								{
									Temp15.Help = new LangText (TheEditors[0].Help);
								}
							}
							else
							{
								// A property that matches nothing is only logged by its type name
								// and gets no input.
								Tools.WriteLine(TheInfos[i].PropertyType.ToString ());
							}
						}
							// This break has the same effect as the continue in the other cases,
							// because nothing follows the switch inside the loop.
							break;
					}
				}

			}
			// Layout also runs for a null object, so the emptied grid is resized.
			Refresh ();

			// OnGetScroll fires after layout, so a listener sees the new grid at its final size.
			if(MyObject != null &&  OnGetScroll != null)
			{
				OnGetScroll();
			}

			// Reattached last, after layout and OnGetScroll, so no size-change refresh runs on a
			// half-built grid.
			Art.OnInterfaceSizeChanged+=new VEmpty(Art_OnInterfaceSizeChanged);
		}

		/// <summary>
		/// An event occured to edit a native script
		/// </summary>
		void PScript_OnEdit(object NewOwner, string NewOwnerName, string NewEvent, TextBoxParseTypes ParseType)
		{
			// Forwarded unchanged; with no listener, the edit request is dropped.
			if(OnScriptEdit != null)
			{
				OnScriptEdit(NewOwner,NewOwnerName,NewEvent,ParseType);
			}
		}

		/// <summary>
		/// An event occured to set a custom class
		/// </summary>
		bool PCustom_OnEdit(object Value)
		{
			// The sender is the input itself, which is why the value is read from the cast
			// control.
			PropertyCustom Prop = (PropertyCustom)Value;
			if(OnCustomEdit != null)
			{
				object Res = OnCustomEdit(Prop.Value);
				// This is a reference comparison. Returning the same instance, even one changed in
				// place, counts as no change and returns false. Only a different object is stored
				// on the input and reported as true.
				if(Res != Prop.Value)
				{
					Prop.Value = Res;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An event occured to set a custom class in inline view
		/// </summary>
		bool PCustomPreview_OnEdit(object Value)
		{
			// Follows the same rule as PCustom_OnEdit, applied to the inline preview of the whole
			// object.
			PropertyCustomPreview Prop = (PropertyCustomPreview)Value;
			if(OnCustomEdit != null)
			{
				object Res = OnCustomEdit(Prop.Value);
				if(Res != Prop.Value)
				{
					Prop.Value = Res;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Called when visibility is changed
		/// </summary>
		protected override void OnVisibleChanged(System.EventArgs e)
		{
			// Layout is recalculated when the editor is shown or hidden, before the base class
			// handles the change.
			Refresh();

			base.OnVisibleChanged (e);
		}
		
		/// <summary>
		/// Update the viewable inputs
		/// </summary>
		void UpdateRequirements()
		{
			if(MyObject != null)
			{
				PropertyInfo RefProp = null;
				EditableAttribute[] TheEditors = null;
				string VarName = null;
				for(int i =0 ; i < MyInputs.Count; i++)
				{
					// The property name is the input's Name text minus its first character, which
					// reverses the "~" prefix added in SetObject. An input whose name matches no
					// property keeps its current visibility.
					VarName = ((IPropertyInput)MyInputs[i]).Name.Value.Substring(1);
					RefProp = MyObject.GetType().GetProperty(VarName);
					if(RefProp != null)
					{
						TheEditors = (EditableAttribute[])RefProp.GetCustomAttributes (typeof (EditableAttribute), true);
						MyInputs[i].Visible = CheckRequires (TheEditors[0].Requires,TheEditors[0].RequiresValue);
					}
				}
			}
		}


		/// <summary>
		/// Checks if input is limited by conditions
		/// </summary>
		bool CheckRequires(string[] Requirements, string[] ValueRequirements)
		{
			PropertyInfo TheProp;
			// Each Requirements entry names a boolean property. A plain name must be true, and a
			// name starting with "!" must be false; names that match no property are ignored. For
			// example, { "Enabled", "!Locked" } shows the input only while Enabled is true and
			// Locked is false.
			if(Requirements != null && Requirements.Length > 0)
			{
				for(int r=0;r<Requirements.Length;r++)
				{
					if(Requirements[r].StartsWith("!"))
					{
						TheProp=MyObject.GetType().GetProperty(Requirements[r].Substring(1));
						if(TheProp != null)
						{
							// The named property must be a bool, because the result is cast to
							// bool.
							if((bool)TheProp.GetValue(MyObject,null) == true)
							{
								return false;
							}
						}
					}
					else
					{
						TheProp=MyObject.GetType().GetProperty(Requirements[r]);
						if(TheProp != null)
						{
							if((bool)TheProp.GetValue(MyObject,null) == false)
							{
								return false;
							}
						}
					}
				}
			}

			// ValueRequirements is read in pairs: a property name, then the expected text,
			// compared against the property's ToString. A "!" before the text inverts the test.
			// For example, { "Mode", "Grid", "Align", "!None" } shows the input only when Mode
			// prints "Grid" and Align does not print "None". The array needs an even length, and
			// each name must exist.
			if(ValueRequirements != null && ValueRequirements.Length > 0)
			{
				for(int r=0;r<ValueRequirements.Length;r+=2)
				{
					TheProp=MyObject.GetType().GetProperty(ValueRequirements[r]);
					if(ValueRequirements[r+1].StartsWith("!"))
					{
						if(TheProp.GetValue(MyObject,null).ToString() == ValueRequirements[r+1].Substring(1))
						{
							return false;
						}
					}
					else
					{
						if(TheProp.GetValue(MyObject,null).ToString() != ValueRequirements[r+1])
						{
							return false;
						}
					}
				}
			}
			// A null or empty pair of lists leaves the input visible.
			return true;
		}

		void PColor_OnChanged(object Value)
		{
			// Each change handler first invalidates the inline preview, because the preview shows
			// the whole object that is about to change.
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyColor Prop=(PropertyColor)Value;
			string VarName=Prop.Name.Value.Substring(1);
			// ChangeProperty runs before SetValue, so the history is called while the property
			// still holds its old value.
			GetUndo().ChangeProperty(MyObject,VarName);
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
		}

		void PSymbol_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertySymbol Prop=(PropertySymbol)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
		}

		void PEasingType_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyEasingType Prop=(PropertyEasingType)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
			// Rendering is suspended around UpdateRequirements and Refresh, so hiding and moving
			// inputs appears as one repaint.
			Rendering = false;
			UpdateRequirements ();
			Refresh();
			Rendering = true;
		}

		void PEnum_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyChoice Prop=(PropertyChoice)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			// The selected text is parsed into the property's own enum type with ignoreCase set to
			// true, so "left" and "Left" give the same member.
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Enum.Parse(MyObject.GetType().GetProperty(VarName).PropertyType,Prop.Value,true),null);
			Rendering = false;
			UpdateRequirements ();
			Refresh();
			Rendering = true;
		}

		void PChoice_OnChanged(object Value)
		{
			if(MyObject != null)
			{
				if(MyPreview != null)
				{
					MyPreview.Invalidate();
				}
				PropertyChoice Prop=(PropertyChoice)Value;
				string VarName;
				VarName=Prop.Name.Value.Substring(1);
				GetUndo().ChangeProperty(MyObject,VarName);
				MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
				// Unlike the other handlers, this one suspends rendering on the host form rather
				// than on the editor itself, and only when there is a host.
				HCForm Client = Controls.HostControl;
				if(Client != null)
				{
					Client.Rendering = false;
				}
				UpdateRequirements ();
				Refresh();
				if(Client != null)
				{
					Client.Rendering = true;
				}
			}
		}

		void PBoolean_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyBoolean Prop=(PropertyBoolean)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
			Rendering = false;
			UpdateRequirements ();
			Refresh();
			Rendering = true;
		}

		void PPercent_OnChanged(object Value)
		{
			if(MyObject != null)
			{
				if(MyPreview != null)
				{
					MyPreview.Invalidate();
				}
				PropertyPercent Prop=(PropertyPercent)Value;
				if(Prop != null)
				{
					string VarName;
					VarName=Prop.Name.Value.Substring(1);
					GetUndo().ChangeProperty(MyObject,VarName);
					// If no property of that name exists, the undo step is still recorded but
					// nothing is written.
					PropertyInfo TheProp=MyObject.GetType().GetProperty(VarName);
					if(TheProp != null)
					{
						TheProp.SetValue(MyObject,Prop.Value,null);
					}
					UpdateRequirements ();
					Refresh();
				}
			}
		}

		void PDegrees_OnChanged(object Value)
		{
			if(MyObject != null)
			{
				if(MyPreview != null)
				{
					MyPreview.Invalidate();
				}
				PropertyDegrees Prop=(PropertyDegrees)Value;
				if(Prop != null)
				{
					string VarName=Prop.Name.Value.Substring(1);
					GetUndo().ChangeProperty(MyObject,VarName);
					MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
					// Degrees, easing, web font and percent changes also recheck requirements and
					// lay out again, but without suspending rendering.
					UpdateRequirements ();
					Refresh();
				}
			}
		}

		void PEasing_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyEasing Prop=(PropertyEasing)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
			UpdateRequirements ();
			Refresh();
		}

		void PWebFont_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyWebFont Prop=(PropertyWebFont)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
			UpdateRequirements ();
			Refresh();
		}

		void PCustom_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyCustom Prop=(PropertyCustom)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
		}

		void PPixelSize_OnChanged(object Value)
		{
			if(MyObject != null)
			{
				if(MyPreview != null)
				{
					MyPreview.Invalidate();
				}
				PropertyPixelSize Prop=(PropertyPixelSize)Value;
				if(Prop != null && MyObject != null)
				{
					string VarName;
					VarName=Prop.Name.Value.Substring(1);
					// A failure while recording undo is reported through Tools.TrackError, and the
					// new size is still written to the object. No requirement check or layout
					// follows.
					try
					{
						if(GetUndo() != null)
						{
							GetUndo().ChangeProperty(MyObject,VarName);
						}
					}
					catch(Exception e)
					{
						Tools.TrackError ("PixelSize " + MyObject + "," + VarName + "," + Prop.Value + " " + e);
					}
					PropertyInfo TheProp=MyObject.GetType().GetProperty(VarName);
					if(TheProp != null)
					{
						TheProp.SetValue(MyObject,Prop.Value,null);
					}
				}
			}
		}

		void PString_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyString Prop=(PropertyString)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
		}

		bool PScriptId_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyScriptId Prop=(PropertyScriptId)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			PropertyInfo TheProp=MyObject.GetType().GetProperty(VarName);
			TheProp.SetValue(MyObject,Prop.Value,null);
			// Returns whether the property reads back equal, by ==, to the value the input holds.
			// A setter that rejects or adjusts the id therefore makes this return false.
			return Prop.Value == (ScriptId)TheProp.GetValue(MyObject,null);
		}

		void PInteger_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyInteger Prop=(PropertyInteger)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			// Integer, double, color, symbol and custom changes are not followed by
			// UpdateRequirements. Inputs that depend on these values keep their visibility until
			// another change or a Reload.
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
		}

		void PDouble_OnChanged(object Value)
		{
			if(MyPreview != null)
			{
				MyPreview.Invalidate();
			}
			PropertyDouble Prop=(PropertyDouble)Value;
			string VarName=Prop.Name.Value.Substring(1);
			GetUndo().ChangeProperty(MyObject,VarName);
			MyObject.GetType().GetProperty(VarName).SetValue(MyObject,Prop.Value,null);
		}

		/// <summary>
		/// Set the position of all the properties in the grid with default Gap
		/// </summary>
		public override void Refresh()
		{
			// Layout needs a parent wider than two gaps; otherwise the call does nothing and the
			// current size stays.
			if(Parent != null && Parent.Width > Art.Gap*2)
			{
				Refresh(Parent.Width,Parent.Height);
			}
		}

		/// <summary>
		/// Set the position of all the properties in the grid
		/// </summary>
		public void Refresh(int NewParentWidth,int NewParentHeight)
		{
			int Gap = Art.Gap;
			if(Parent != null && NewParentWidth > Gap + Gap)
			{
				// Example: a parent 300 wide with Gap 8 gives 284. A parent 150 wide gives 134,
				// which is raised to the 200 minimum, so the grid is then wider than its parent.
				int Width = NewParentWidth-Gap-Gap;
				if(Width < 200)
				{
					Width = 200;
				}
				LayoutManager Manager = new LayoutManager();
				for(int i =0 ; i < MyInputs.Count; i++)
				{
					// Hidden inputs are left out of the layout entirely and take no space.
					if(MyInputs[i].Visible)
					{
						Manager.AddInput(MyInputs[i]);
					}
				}
				// Inputs start at (Gap, Gap). The editor's size becomes that width minus one, by
				// the height LayoutManager reports for it.
				Manager.Arrange(Gap,Gap,Width-1);
				Size=new HCSize(Width-1,Manager.GetFormHeight(Width-1));
			}
		}

		/// <summary>
		/// The current edited object
		/// </summary>
		object MyObject;

		/// <summary>
		/// The HostControlsCollection of all properties , based on arrays
		/// </summary>
		List<HCControl> MyInputs=new List<HCControl>();

		/// <summary>
		/// The HostControlscollection of all properties, based on a hashtable
		/// </summary>
		Dictionary<string,HCControl> MyHInputs=new Dictionary<string,HCControl>();

		/// <summary>
		/// Last ID sent to this editor for a chance in the case user wants to reload view
		/// </summary>
		string MyId = null;

		/// <summary>
		/// Last State sent to this editor when setting the object
		/// </summary>
		object MyState = null;
	}
}
