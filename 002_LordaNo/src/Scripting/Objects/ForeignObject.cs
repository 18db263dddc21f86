using System;
using System.Text;
using System.Collections;
using System.Reflection;
using System.IO.Ports;

using PeldeLia.Languages;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Objects
{
	/// <summary>
	/// Represents an object which is based on a reference to the .NET environment.
	/// </summary>
	[Declared]
	public sealed class ForeignObject : ScriptObject, IDisposable
	{
		/// <summary>
		/// Holds the wrapped .NET value. It is null only for the one-argument constructor or after
		/// SetValue(null).
		/// </summary>
		private object MyValue;
		/// <summary>
		/// Set only by the two-argument constructor from the value's type. A later SetValue does
		/// not recompute it.
		/// </summary>
		private bool IsDeclared;
		/// <summary>
		/// Script-added properties and cached method wrappers. Hashtable string keys compare
		/// case-sensitively.
		/// </summary>
		private Hashtable MyVariables = new Hashtable();
		private Engine MyEngine;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="NewEngine">The scripting Engine.</param>
		public ForeignObject(Engine NewEngine)
		{
			MyEngine = NewEngine;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="NewValue">The underlying .NET value.</param>
		/// <param name="NewEngine">The scripting Engine.</param>
		public ForeignObject(object NewValue, Engine NewEngine)
		{
			MyEngine = NewEngine;
			MyValue = NewValue;
			// A null NewValue throws here on GetType.
			object[] DValues = NewValue.GetType().GetCustomAttributes(typeof(Declared), true);
			if (DValues.Length > 0)
			{
				IsDeclared = true;
			}
		}

		/// <summary>
		/// Returns the Engine.
		/// </summary>
		public Engine engine
		{
			get
			{
				return MyEngine;
			}
		}

		/// <summary>
		/// Determines whether the object is native.
		/// </summary>
		public bool native
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the constructor function for this object.
		/// </summary>
		[Declared]
		public ScriptObject constructor
		{
			get
			{
				return engine.global.undefined;
			}
		}

		/// <summary>
		/// Removes a given property.
		/// </summary>
		/// <param name="Name">The variable name.</param>
		public bool remove(string Name)
		{
			if (MyVariables.ContainsKey(Name))
			{
				MyVariables.Remove(Name);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Visible to scripting, this returns the string representation of the
		/// object, in a scripting context.
		/// </summary>
		/// <returns>The string representation of the object.</returns>
		[Declared]
		public ScriptObject toString()
		{
			if (GetValue() == null)
			{
				return new StringObject("null", engine);
			}
			return new StringObject(MyValue.ToString(), engine);
		}

		/// <summary>
		/// Initialises the variable and declares itself into the RunBlock.
		/// </summary>
		/// <param name="RB">The RunBlock.</param>
		public void initialise(RunBlock RB)
		{
		}

		/// <summary>
		/// Determines whether the type of this object is defined.
		/// </summary>
		public bool isError
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets or sets whether this object type is defined.
		/// </summary>
		public bool defined
		{
			get
			{
				return true; // Should never be called, as a ForeignObject is defined by definition.
			}

			set
			{
			}
		}

		/// <summary>
		/// Gets the prototype which is used.
		/// </summary>
		public ScriptObject prototype
		{
			get
			{
				return engine.global.Null;
			}
		}

		/// <summary>
		/// Gets or sets the unique class name.
		/// </summary>
		public string className
		{
			get
			{
				if (MyValue == null)
				{
					return null;
				}
				return MyValue.GetType().Name;
			}
			set
			{
				// Not valid.
			}
		}

		/// <summary>
		/// Determines whether the underlying .NET value is an enumeration -- this should
		/// ideally only be the case for an array.
		/// </summary>
		public bool isEnumerable
		{
			get
			{
				// Only arrays count. Other enumerable types such as lists give false. Throws if no
				// value is wrapped.
				return MyValue.GetType().IsArray;
			}
		}

		/// <summary>
		/// Returns the value at a given index for an enumeration (for example, an array).
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The value at that index.</returns>
		public ScriptObject GetValue(int index)
		{
			if (MyValue.GetType().IsArray)
			{
				return Evaluate.ToScriptObject(((Array)MyValue).GetValue(index), engine);
			}
			throw new ErrorException(new ErrorObject(new LangText("~ErrorBadArray"), engine));
		}

		/// <summary>
		/// Sets the value at a given index for an enumeration (for example, an array).
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="NewValue">The new value.</param>
		public void SetValue(int index, ScriptObject NewValue)
		{
			// The script value is converted to a .NET value of the array's element type before
			// it is stored.
			if (MyValue.GetType().IsArray)
			{
				object Val = Evaluate.FromScriptObject(NewValue);
				Type ElemType = MyValue.GetType().GetElementType();
				if (Val != null && !ElemType.IsInstanceOfType(Val))
				{
					Val = Convert.ChangeType(Val, Nullable.GetUnderlyingType(ElemType) ?? ElemType);
				}
				((Array)MyValue).SetValue(Val, index);
				return;
			}
			throw new ErrorException(new ErrorObject(new LangText("~ErrorBadArray"), engine));
		}

		/// <summary>
		/// Returns the underlying value.
		/// </summary>
		/// <returns>The underlying value.</returns>
		public object GetValue()
		{
			return MyValue;
		}

		/// <summary>
		/// Sets the underlying value.
		/// </summary>
		/// <param name="NewValue">The system type.</param>
		public void SetValue(object NewValue)
		{
			MyValue = NewValue;
		}

		/// <summary>
		/// Returns the value of a subvariable.
		/// </summary>
		/// <param name="Name">The subvariable name.</param>
		/// <param name="RB">The run block information.</param>
		/// <returns>The scripting object.</returns>
		public ScriptObject getSubValue(string Name, RunBlock RB)
		{
			// If this value, or the subvalue which has been requested, dont exist, throw an
			// exception to that effect (as would be correct for Javascript).
			if (MyValue == null)
			{
				// With no wrapped value, every member read is a script error naming the member.
				throw new ErrorException(new ErrorObject(new LangText("~ErrorParameter," + Name), engine));
			}

			// If the variable is within the table, return it; we dont have to check
			// for case sensitivity in this case ---> we are supposed to be case sensitive.
			if (MyVariables.ContainsKey(Name))
			{
				// Script-added properties and previously fetched methods are returned before
				// reflection is tried.
				return (ScriptObject)MyVariables[Name];
			}
			
			// Get the underlying .NET type; this is what we will be using for reflection.
			object TargetValue = MyValue;

			// Get the underlying system type.
			MemberInfo[] Members = TargetValue.GetType().GetMember(Name);
			// Names missing from the wrapped type are looked up on this wrapper, which supplies
			// helpers such as toString and hasOwnProperty. GetMember matches public members only,
			// case-sensitively.
			if (Members.Length == 0)
			{
				TargetValue = this;
				Members = TargetValue.GetType().GetMember(Name);
			}
			if (Members.Length == 0)
			{
				// An unknown name gives undefined rather than an error.
				return engine.global.undefined;
			}
			
			// For a type marked Declared, only members marked Declared are visible, and existing
			// undeclared ones raise property-not-found. With overloads, only the first member
			// found is checked and used.
			if (IsDeclared)
			{
				object[] Atts = Members[0].GetCustomAttributes(typeof(Declared), true);
				if (Atts.Length == 0)
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorPropertyNotFound," + Name), engine));
				}
			}

			// Literally return the value; we dont need to do fancy Javascript and C# property checking
			// because the underlying .NET compiler does that for us.
			if (Members[0] is PropertyInfo)
			{
				// A write-only property raises a get error.
				if (((PropertyInfo)Members[0]).CanRead)
				{
					object RetVal = ((PropertyInfo)Members[0]).GetValue(TargetValue, null);
					return Evaluate.ToScriptObject(RetVal, engine);
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableGet," + Name), engine));
				}
			}
			else if (Members[0] is MethodInfo)
			{
				// Methods are wrapped once and cached, so later reads return the same
				// FunctionObject. Helpers found on the wrapper are bound to it through Owner.
				FunctionObject Fn = new FunctionObject((MethodInfo)Members[0], engine);
				if (TargetValue != MyValue)
				{
					Fn.Owner = this;
				}
				MyVariables.Add(Name, Fn);
				return Fn;
			}
			else if (Members[0] is FieldInfo)
			{
				object RetVal = ((FieldInfo)Members[0]).GetValue(TargetValue);
				return Evaluate.ToScriptObject(RetVal, engine);
			}
			else
			{
				return engine.global.undefined;
			}
		}

		/// <summary>
		/// Sets the value of a subvariable.
		/// </summary>
		/// <param name="Name">The subvariable.</param>
		/// <param name="RB">The RunBlock.</param>
		/// <param name="NewValue">The new value.</param>
		public void setSubValue(string Name, RunBlock RB, ScriptObject NewValue)
		{
			if (MyValue == null)
			{
				throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableNull"), engine));
			}

			// Get the underlying .NET type; this is what we will be using for reflection.
			object TargetValue = MyValue;

			// Get the underlying system type.
			MemberInfo[] Members = TargetValue.GetType().GetMember(Name);
			// Same lookup order as getSubValue: the wrapped type first, then this wrapper.
			if (Members.Length == 0)
			{
				TargetValue = this;
				Members = TargetValue.GetType().GetMember(Name);
			}
			if (Members.Length == 0)
			{
				// Unknown names become script-side properties, which getSubValue finds first on
				// later reads.
				if (MyVariables.ContainsKey(Name))
				{
					MyVariables[Name] = NewValue;
				}
				else
				{
					MyVariables.Add(Name, NewValue);
				}
			}
			else
			{
				object[] Atts = null;
				// Atts is filled only when IsDeclared is true. The Finite checks below read it
				// only under that same condition.
				if (IsDeclared)
				{
					Atts = Members[0].GetCustomAttributes(typeof(Declared), true);
					if (Atts.Length == 0)
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorPropertyNotFound," + Name), engine));
					}
				}

				if (Members[0] is PropertyInfo)
				{
					if (((PropertyInfo)Members[0]).CanWrite)
					{
						// And what if we are trying to set it to undefined?
						if (NewValue == engine.global.undefined)
						{
							// undefined cannot be written to a .NET property. A null script value
							// passes through as null.
							throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableSetTo,undefined"), engine));
						}
						object RetVal = Evaluate.FromScriptObject(NewValue);
						// NaN or infinity is written straight through without type conversion,
						// unless the member's Declared attribute sets Finite.
						if (RetVal is double)
						{
							if (Double.IsNaN((double)RetVal) || Double.IsInfinity((double)RetVal))
							{
								if (IsDeclared && Atts[0] is Declared && ((Declared)Atts[0]).Finite)
								{
									throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableSetTo," + RetVal), engine));
								}
								// Set the property and return, as NaN and Infinity are allowed to be defined.
								((PropertyInfo)Members[0]).SetValue(TargetValue, RetVal, null);
								return;
							}
						}
						else if (RetVal is float)
						{
							if (Single.IsNaN((float)RetVal) || Single.IsInfinity((float)RetVal))
							{
								if (IsDeclared && Atts[0] is Declared && ((Declared)Atts[0]).Finite)
								{
									throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableSetTo," + RetVal), engine));
								}
								// Set the property and return, as NaN and Infinity are allowed to be defined.
								((PropertyInfo)Members[0]).SetValue(TargetValue, RetVal, null);
								return;
							}
						}
						Type DefType = ((PropertyInfo)Members[0]).PropertyType;
						// Any non-null value bound for a string property is replaced by its string
						// form first.
						if (DefType == typeof(String) && RetVal != null)
						{
							RetVal = RetVal.ToString();
						}
						// On a type mismatch, an instance of the target type is created. If it is
						// a FromObjectConverter, it fills itself from the value. Otherwise
						// Convert.ChangeType converts the value, which throws for types it cannot
						// handle.
						if (RetVal != null && !DefType.IsInstanceOfType(RetVal))
						{
							Assembly ass = Assembly.GetAssembly(DefType);
							object o = ass.CreateInstance(DefType.FullName);
							if (o is FromObjectConverter)
							{
								((FromObjectConverter)o).FromObject(RetVal);
								((PropertyInfo)Members[0]).SetValue(TargetValue, o, null);
							}
							else
							{
								o = Convert.ChangeType(RetVal, Nullable.GetUnderlyingType(DefType) ?? DefType);
								((PropertyInfo)Members[0]).SetValue(TargetValue, o, null);
							}
						}
						else
						{
							((PropertyInfo)Members[0]).SetValue(TargetValue, RetVal, null);
						}
					}
					else
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorPropertySet," + Name), engine));
					}
				}
				else if (Members[0] is FieldInfo)
				{
					// Fields take the same conversion path, but without the undefined, NaN/Finite
					// or string handling.
					object RetVal = Evaluate.FromScriptObject(NewValue);
					Type DefType = ((FieldInfo)Members[0]).FieldType;
					if (RetVal != null && !DefType.IsInstanceOfType(RetVal))
					{
						Assembly ass = Assembly.GetAssembly(DefType);
						object o = ass.CreateInstance(DefType.FullName);
						if (o is FromObjectConverter)
						{
							((FromObjectConverter)o).FromObject(RetVal);
							((FieldInfo)Members[0]).SetValue(TargetValue, o);
						}
						else
						{
							o = Convert.ChangeType(RetVal, DefType);
							((FieldInfo)Members[0]).SetValue(TargetValue, o);
						}
					}
					else
					{
						((FieldInfo)Members[0]).SetValue(TargetValue, RetVal);
					}
				}
				else
				{
					// Methods and other non-data members are shadowed by a script-side value.
					// Because getSubValue checks MyVariables first, scripts see that value from
					// then on.
					if (MyVariables.ContainsKey(Name))
					{
						MyVariables[Name] = NewValue;
					}
					else
					{
						MyVariables.Add(Name, NewValue);
					}
				}
			}
		}

		/// <summary>
		/// Visible to scripting, this converts the object into a localised
		/// string representation.
		/// </summary>
		/// <returns>The string representation.</returns>
		[Declared]
		public ScriptObject toLocaleString()
		{
			return toString();
		}

		/// <summary>
		/// Visible to scripting, this returns the object itself. Used to obtain the literal
		/// underlying value of primitive types.
		/// </summary>
		/// <returns>The object itself.</returns>
		[Declared]
		public ScriptObject valueOf()
		{
			return this;
		}

		/// <summary>
		/// Visible to scripting, this determines if the property is defined
		/// within the object.
		/// </summary>
		/// <param name="Name">The propery name.</param>
		/// <returns>Whether or not the name has been found.</returns>
		[Declared]
		public ScriptObject hasOwnProperty(ScriptObject Name)
		{
			// Only public properties count. Fields, methods and script-added names give false
			// here.
			return new BooleanObject(MyValue.GetType().GetProperty(Evaluate.GetString(Name)) != null, engine);
		}

		/// <summary>
		/// Determines whether a given property name exists.
		/// </summary>
		/// <param name="Name">The property name.</param>
		/// <returns>Whether the property exists or not.</returns>
		public bool hasProperty(string Name)
		{
			if (MyVariables.ContainsKey(Name))
			{
				return true;
			}
			// Unlike hasOwnProperty, this also counts script-added names and cached methods.
			return MyValue.GetType().GetProperty(Name) != null;
		}

		/// <summary>
		/// Visible to scripting, this determines whether or not the value is a prototype
		/// of another value.
		/// </summary>
		/// <param name="Val">The value to determine.</param>
		/// <returns>Whether the object is a prorotype of the given object.</returns>
		[Declared]
		public ScriptObject isPrototypeOf(ScriptObject Val)
		{
			// Compares type names only, so any two wrappers over the same .NET type match.
			return new BooleanObject(className == Val.className, engine);
		}

		/// <summary>
		/// Determines whether the property is enumerable.
		/// </summary>
		/// <param name="Name">The property name.</param>
		/// <returns>Whether the object is enumerable.</returns>
		[Declared]
		public ScriptObject propertyIsEnumerable(ScriptObject Name)
		{
			PropertyInfo pi = MyValue.GetType().GetProperty(Evaluate.GetString(Name));
			if (pi == null)
			{
				return new BooleanObject(false, engine);
			}
			// ReflectedType is the wrapped value's type, so this is true only when that value is
			// an array.
			return new BooleanObject(pi.ReflectedType.IsArray, engine);
		}

		/// <summary>
		/// Operates the given element on the current value alone. (Mainly used
		/// for negation/not-ing or returning a new type).
		/// </summary>
		/// <param name="E">The element type.</param>
		/// <returns>The new value.</returns>
		public ScriptObject Operate(ElementTypes E)
		{
			return Operate(E, null);
		}

		/// <summary>
		/// Operates the given element on the current value and another parameter.
		/// </summary>
		/// <param name="E">The element type.</param>
		/// <param name="A">The second parameter.</param>
		/// <returns>The new value.</returns>
		public ScriptObject Operate(ElementTypes E, ScriptObject A)
		{
			if (A != null)
			{
				if (E == ElementTypes.Plus && !defined)
				{
					return A;
				}
				// Concatenation uses ToString below, giving "[object TypeName]" rather than the
				// value's own text.
				if (E == ElementTypes.Plus && defined && A.className == "String")
				{
					return new StringObject(ToString() + A.ToString(), engine);
				}
				else if (E == ElementTypes.CompareNotEquals)
				{
					// Compares the underlying .NET values with object.Equals, so wrappers over
					// equal values compare equal.
					return new BooleanObject(!object.Equals(GetValue(), A.GetValue()), engine);
				}
				else if (E == ElementTypes.CompareEquals)
				{
					return new BooleanObject(object.Equals(GetValue(), A.GetValue()), engine);
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorRunScript"), engine));
				}
			}
			else
			{
				if (E == ElementTypes.TypeOf)
				{
					if (defined)
					{
						// typeof gives the .NET type name, not "object".
						return new StringObject(className, engine);
					}
					else
					{
						return new StringObject("undefined", engine);
					}
				}
				else if (E == ElementTypes.Void)
				{
					return engine.global.undefined;
				}
				else if (E == ElementTypes.Delete)
				{
					// delete on a foreign object always reports false.
					return new BooleanObject(false, engine);
				}
				else
				{
					throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableNull"), engine));
				}
			}
		}

		public override string ToString()
		{
			if (MyValue == null)
			{
				return "null";
			}
			else if (MyValue is IDeclaredName)
			{
				// IDeclaredName supplies a display name that takes the place of the .NET type
				// name.
				return "[object " + ((IDeclaredName)MyValue).Name + "]";
			}
			else
			{
				return "[object " + MyValue.GetType().Name + "]";
			}
		}

		public void Dispose()
		{
		}
	}
}
