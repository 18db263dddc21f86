/*
 * Acts as a script object whose named members live in two tables: values the script assigns and
 * fixed members the host adds through setFixedSubValue. Lookups and membership checks consult the
 * script table first, so a script assignment hides a fixed member of the same name without
 * replacing it. The object always reports itself as defined, has the class name Prototype and
 * prints as [object Object]. Its constructor link may only be set to a function object or the
 * engine's Null.
 */
using System;
using System.Collections;

using LordaNo.Scripting;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Objects
{
	/// <summary>
	/// Prototype object. Which is also used for {} objects.
	/// </summary>
	public sealed class Prototype : ScriptObject, IDisposable
	{
		/// <summary>
		/// After any script assignment this holds a FunctionObject or the engine's Null; it is null
		/// when built with the engine-only constructor.
		/// </summary>
		private ScriptObject MyConstructor;
		private Engine MyEngine;
		/// <summary>
		/// Values assigned by script through setSubValue; every lookup checks this table before
		/// MyFixedVariables.
		/// </summary>
		private Hashtable MyVariables = new Hashtable();
		/// <summary>
		/// Members added by the host; setSubValue and remove never touch this table, so a fixed
		/// member survives a script value of the same name.
		/// </summary>
		private Hashtable MyFixedVariables = new Hashtable();
        private string MyName = "Unknown";
        public Prototype(string NewName, FunctionObject NewConstructor)
        {
            // The engine is taken from the constructor function, so the prototype and its
            // constructor share one engine.
            MyEngine = NewConstructor.engine;
            MyConstructor = NewConstructor;
            MyName = NewName;
        }
		public Prototype(string NewName, Engine NewEngine)
		{
			MyEngine = NewEngine;
			MyConstructor = null;
            MyName = NewName;
		}
        public string Name { get { return MyName; } }
		public bool native { get { return true; } }
		#region Dynamic or fixed elements

			[Declared] public ScriptObject constructor 
			{
				get { return MyConstructor; }
				set 
				{
					// Any other value, including undefined, raises a script error that names its
					// class.
					if ((value is FunctionObject) || (value == engine.global.Null))
						MyConstructor = value;
					else
						throw new ErrorException(new ErrorObject("Constructors can not be '" + value.className + "' objects.", null, -1, engine));
				}
			}
			public Engine engine { get { return MyEngine; } }

			/// <summary>
			/// Looks at both script-set values and fixed members.
			/// </summary>
			public ScriptObject hasOwnProperty(ScriptObject Name)
			{
				if (MyVariables.ContainsKey(Evaluate.GetString(Name)) || MyFixedVariables.ContainsKey(Evaluate.GetString(Name)))
					return new BooleanObject(true, engine);
				else
					return new BooleanObject(false, engine);
			}

			public ScriptObject isPrototypeOf(ScriptObject Val)
			{
				// Only class names are compared and no chain is walked, so this is true whenever
				// Val's className is Prototype.
				return new BooleanObject(this.className == Val.className, engine);
			}

			public ScriptObject propertyIsEnumerable(ScriptObject Name)
			{
				// Only the fixed table is consulted, so script-set values always report false; a
				// fixed member reports its own isEnumerable.
				if (MyFixedVariables.ContainsKey(Evaluate.GetString(Name)))
					return new BooleanObject(((ScriptObject)MyFixedVariables[Evaluate.GetString(Name)]).isEnumerable, engine);
				else
					return new BooleanObject(false, engine);
			}

			public ScriptObject getSubValue(string Name, RunBlock RB)
			{
				// Get a variable
				// Search user defined functions/variables
				if (MyVariables.ContainsKey(Name))
					return (ScriptObject)MyVariables[Name];

				// Continue search on fixed variables
				if (MyFixedVariables.ContainsKey(Name))
					return (ScriptObject)MyFixedVariables[Name];

				// A name found in neither table yields undefined rather than an error; RB is not
				// used.
				return engine.global.undefined;
			}

			public void setSubValue(string Name, RunBlock RB, ScriptObject NewValue)
			{
				// Set a variable
				if (MyVariables.ContainsKey(Name))
					MyVariables.Remove(Name);
				MyVariables.Add(Name, NewValue);
			}

			public void setFixedSubValue(string Name, ScriptObject NewValue)
			{
				// Hashtable.Add throws ArgumentException if the same name is added as a fixed
				// member twice.
				MyFixedVariables.Add(Name, NewValue);
			}
		#endregion

        public void Dispose()
        {
        }

        #region ScriptObject members

        public string className { get { return "Prototype"; } set { } }
        public bool isEnumerable { get { return false; } }
        public ScriptObject GetValue(int index) { return this.engine.global.undefined; }
        public void SetValue(int index, ScriptObject NewValue) { }
        public object GetValue() { return this; }
        public void SetValue(object NewValue) { }
        [Declared] public ScriptObject toString() { return new StringObject("[object Object]", engine); }
        [Declared] public ScriptObject toLocaleString() { return this.toString(); }
        [Declared] public ScriptObject valueOf() { return this; }
		public bool defined { get { return true; } set { } }
		public void initialise(RunBlock RB) { }
        public bool isError { get { return false; } }

        public ScriptObject Operate(ElementTypes E) { return this.Operate(E, null); }
        public ScriptObject Operate(ElementTypes E, ScriptObject A)
        {
			if (A != null)
			{
				// With an operand, Plus with a String joins the two texts, so "[object Object]" +
				// "x" gives "[object Object]x". Equality compares the GetValue results, and
				// because GetValue returns this object, a prototype equals another value only when
				// that value's GetValue is this same instance. Any other binary operator is a
				// script error.
				if (E == ElementTypes.Plus && defined == false)
					return A;
				else if (E == ElementTypes.Plus && defined && (A.className == "String"))
                    return new StringObject(this.ToString() + (A).ToString(), engine);
				else if (E == ElementTypes.CompareNotEquals)
					return new BooleanObject(!Object.Equals(GetValue(), A.GetValue()), engine);
				else if (E == ElementTypes.CompareEquals)
					return new BooleanObject(Object.Equals(GetValue(), A.GetValue()), engine);
				throw new ErrorException(new ErrorObject(new LangText("~ErrorRunScript"), engine));
			}
			else
			{
				// Without an operand, only typeof (giving Prototype) and void (giving undefined)
				// are handled; other unary operators fall through to the error below.
				if (E == ElementTypes.TypeOf)
				{
					if (defined)
						return new StringObject(this.className, engine);
					return new StringObject("undefined", engine);
				}
				else if (E == ElementTypes.Void)
					return engine.global.undefined;
			}
			throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableNull"), engine));
        }

        /// <summary>
        /// Only script-set values can be removed; a fixed member makes this return false and stays
        /// in place.
        /// </summary>
        public bool @remove(string Name)
        {
            if (MyVariables.ContainsKey(Name))
            {
                MyVariables.Remove(Name);
                return true;
            }
            return false;
        }

        public ScriptObject prototype { get { return engine.global.Null; } }
		/// <summary>
		/// Going through toString keeps the .NET text the same as the script text.
		/// </summary>
		public override string ToString() { return this.toString().GetValue().ToString(); }
        public bool hasProperty(string Name)
        {
            if (MyVariables.ContainsKey(Name))
            	return true;
            if (MyFixedVariables.ContainsKey(Name))
            	return true;
            return false;
        }
        #endregion
    }
}
