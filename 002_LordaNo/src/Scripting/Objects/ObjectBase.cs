/*
 * Provides the Declared attribute, which marks script-visible members, and ObjectBase, the shared
 * base for script objects. An ObjectBase holds one raw value, a table of named variables created
 * on first write, a defined flag and a prototype link. Property reads check the object's own
 * table, then walk the prototype chain until it reaches the engine's global Null object. Operate
 * is the fallback for operators that subclasses leave alone: it handles concatenation, raw-value
 * equality, typeof and void, and throws a script error for the rest. SetValue sets the defined
 * flag, and lookups on an undefined object throw.
 */
using Core = PeldeLia;
using System;
using System.Collections;
using PeldeLia.Languages;
using LordaNo.Scripting;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Objects {

  /// <summary>
  /// This attribute denotes the type of the member method or field, is it a normal function, constructor, etc?
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public sealed class Declared : Attribute {

    public DeclaredTypes DeclaredType;
    public string Name;
    public bool Foreign;
    public bool HasScriptId;
    /// <summary>
    /// No constructor sets this field, so it stays true unless it is set by name where the
    /// attribute is applied.
    /// </summary>
    public bool Finite = true;

    public Declared(DeclaredTypes NewDeclaredTypes) {
      this.DeclaredType = NewDeclaredTypes;
    }

    public Declared() {
      this.DeclaredType = DeclaredTypes.Normal;
    }

    /// <summary>
    /// Sets Name along with a Normal type; the other two constructors leave Name null.
    /// </summary>
    public Declared(string NewName) {
      this.DeclaredType = DeclaredTypes.Normal;
      this.Name = NewName;
    }
  }

  [Declared(DeclaredTypes.Normal)]
  public class ObjectBase : ScriptObject, IDisposable {

    private string MyClassName;
    private object MyValue = null;
    private Hashtable MyVariables = null;
    private bool MyDefined = false;
    private bool MyInitialised = false;
    private ScriptObject MyPrototype = null;
    private Engine MyEngine;

    public ObjectBase(string NewName, Engine NewEngine) {
      // Before the engine's global object exists, the prototype stays null instead of pointing at
      // the global Null object.
      if (NewEngine.global != null) this.MyPrototype = NewEngine.global.Null;
      MyEngine = NewEngine;
      // A null or empty name becomes "Object", so className is never empty.
      if (NewName == null || NewName.Length == 0) NewName = "Object";
      MyClassName = NewName;
    }


    public Engine engine {
      get {
        return MyEngine;
      }
    }

    virtual public void FixBrackets() { }
    virtual public bool native {
      get {
        return true;
      }
    }

    public bool remove(string Name) {
      // Removes only an own variable. It returns false when the table was never created or lacks
      // the name, and it never touches the prototype.
      if (this.MyVariables == null) return false;
      if (MyVariables.ContainsKey(Name)) {
        MyVariables.Remove(Name);
        return true;
      }
      return false;
    }

    virtual public void initialise(RunBlock RB) {
      // Runs the lookup only on the first call: if the run block maps the class name to a
      // function, that function's prototype replaces the initial one. The flag is set even when no
      // function is found, so later calls never retry.
      if (!MyInitialised) {
        ScriptObject R = RB[this.className];
        if (R is FunctionObject) {
          FunctionObject FR = (FunctionObject)R;
          MyPrototype = FR.prototype;
        }
      }
      MyInitialised = true;
    }

    virtual public bool isError {
      get { return false; }
    }

    public bool defined {
      get {
        return MyDefined;
      }
      set {
        MyDefined = value;
      }
    }

    virtual public ScriptObject prototype { get { return MyPrototype; } }

    [Declared]
    virtual public ScriptObject constructor {
      get {
        // With nothing beyond the global Null object there is no constructor to ask, so the result
        // is undefined; otherwise the prototype's constructor is returned.
        if (MyPrototype == engine.global.Null) return engine.global.undefined;
        return MyPrototype.constructor;
      }
    }

    public string className {
      get {
        return MyClassName;
      }
      set {
        MyClassName = value;
      }
    }

    virtual public bool isEnumerable {
      get {
        return false;
      }
    }

    //Values
    virtual public ScriptObject GetValue(int index) {
      // Indexed access is for array-like subclasses; here it always throws a bad-array script
      // error.
      throw new ErrorException(new ErrorObject(new LangText("~ErrorBadArray"), engine));
    }

    virtual public void SetValue(int index, ScriptObject NewValue) {
      MyDefined = true;
      throw new ErrorException(new ErrorObject(new LangText("~ErrorBadArray"), engine));
    }

    virtual public object GetValue() {
      return MyValue;
    }

    public void SetValue(object NewValue) {
      MyValue = NewValue;
      MyDefined = true;
    }

    virtual public ScriptObject getSubValue(string Name, RunBlock RB) {
      // Lookup order is own variables, then the prototype if it reports the name anywhere in its
      // chain, then undefined. A name missing everywhere gives undefined, not an error.
      if (!defined) throw new ErrorException(new ErrorObject(new LangText("~ErrorParameter," + Name), engine));
      if (MyVariables != null && MyVariables.ContainsKey(Name)) return (ScriptObject)MyVariables[Name];
      if (this.MyPrototype == engine.global.Null) return engine.global.undefined;
      if (this.MyPrototype.hasProperty(Name)) return this.MyPrototype.getSubValue(Name, RB);
      // For a function object this reads the virtual prototype property, which a subclass may
      // override to differ from the stored prototype.
      if (this is FunctionObject && prototype != engine.global.Null && prototype.hasProperty(Name)) return prototype.getSubValue(Name, RB);
      return engine.global.undefined;
    }

    virtual public void setSubValue(string Name, RunBlock RB, ScriptObject NewValue) {
      if (!defined) throw new ErrorException(new ErrorObject(new LangText("~ErrorParameter," + Name), engine));
      // The table is created on the first write. An existing entry is removed first so that Add
      // does not throw on the duplicate key, which turns the write into a replace.
      if (MyVariables == null) MyVariables = new Hashtable();
      else if (MyVariables.ContainsKey(Name)) MyVariables.Remove(Name);
      MyVariables.Add(Name, NewValue);
    }

    [Declared]
    virtual public ScriptObject toString() {
      StringObject R = new StringObject(engine);
      if (defined) {
        // A Math object, for example, gives "[object Math]".
        R.SetValue("[object " + this.className + "]");
      } else {
        R.SetValue("undefined");
      }
      return R;
    }

    [Declared]
    virtual public ScriptObject toLocaleString() {
      return toString();
    }


    [Declared]
    virtual public ScriptObject valueOf() {
      return this;
    }

    [Declared]
    public ScriptObject hasOwnProperty(ScriptObject Name) {
      if (!defined) throw new ErrorException(new ErrorObject(new LangText("~ErrorParameter," + Name), engine));
      if (MyVariables != null && MyVariables.ContainsKey(Evaluate.GetString(Name))) return new BooleanObject(true, engine);
      // Only the object's own variables count; the prototype chain is not consulted.
      return new BooleanObject(false, engine);
    }

    public bool hasProperty(string Name) {
      if (!defined) throw new ErrorException(new ErrorObject(new LangText("~ErrorParameter," + Name), engine));
      // Recurses through the prototype chain until a prototype is the global Null object. Each
      // level throws if its prototype is undefined.
      if (MyVariables != null && MyVariables.ContainsKey(Name)) return true;
      if (MyPrototype == engine.global.Null) return false;
      return MyPrototype.hasProperty(Name);
    }

    [Declared]
    public ScriptObject isPrototypeOf(ScriptObject Val) {
      // Compares class names only, so any two Number objects give true whatever their prototype
      // links are.
      return new BooleanObject(this.className == Val.className, engine);
    }

    [Declared]
    public ScriptObject propertyIsEnumerable(ScriptObject Name) {
      if (MyVariables != null && MyVariables.ContainsKey(Evaluate.GetString(Name))) return new BooleanObject(true, engine);
      // This walk stops at a null prototype, not at the global Null object that hasProperty checks
      // for.
      if (MyPrototype == null) return new BooleanObject(false, engine);
      return this.MyPrototype.propertyIsEnumerable(Name);
    }

    virtual public ScriptObject Operate(ElementTypes E) {
      return this.Operate(E, null);
    }

    virtual public ScriptObject Operate(ElementTypes E, ScriptObject A) {
      if (A != null) {
        // Adding to an undefined object gives the right operand itself.
        if (E == ElementTypes.Plus && !defined) {
          return A;
        }
        if (E == ElementTypes.Plus && defined & A.className == "String") {
          return new StringObject(this.ToString() + A.ToString(), engine);
        }
        // Equality uses object.Equals on the raw values. A boxed int 1 and a double 1.0 therefore
        // compare unequal, while two objects whose values are both null compare equal.
        if (E == ElementTypes.CompareNotEquals) return new BooleanObject(!object.Equals(this.GetValue(), A.GetValue()), engine);
        if (E == ElementTypes.CompareEquals) return new BooleanObject(object.Equals(this.GetValue(), A.GetValue()), engine);
        Core.Tools.WriteLine(this + " " + E);
        // Every other binary operator is logged and then raised as a script error. Logical and
        // bitwise operators get a bad-comparison message, assignment gets a variable-set message
        // and the rest get a bad-arithmetic message.
        switch (E) {
          case ElementTypes.CompareLogicalAnd:
          case ElementTypes.CompareLogicalOr:
          case ElementTypes.CompareBitwiseAnd:
          case ElementTypes.CompareBitwiseOr:
            throw new ErrorException(new ErrorObject(new LangText("~ErrorBadComparison," + this + "," + A), engine));
          default:
            if (E == ElementTypes.SetVariable) {
              throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableSetTo," + A), engine));
            } else {
              throw new ErrorException(new ErrorObject(new LangText("~ErrorBadArithmetic," + this + "," + A), engine));
            }
        }
      } else {
        // With no operand, only typeof and void are handled; typeof reports the class name, such
        // as "Math", for a defined object.
        if (E == ElementTypes.TypeOf) {
          if (defined) return new StringObject(this.className, engine);
          return new StringObject("undefined", engine);
        } else if (E == ElementTypes.Void) {
          return engine.global.undefined;
        } else {
          throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableNull"), engine));
        }
      }
    }

    override public string ToString() {
      if (defined) {
        // Goes through the script-level toString, so overriding that also changes this C# text; a
        // null raw value gives an empty string.
        object R = toString().GetValue();
        if (R == null) return string.Empty;
        return R.ToString();
      } else {
        return "undefined";
      }
    }

    virtual public void Dispose() { }
  }
}
