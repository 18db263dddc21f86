/*
 * Defines the plain script Object type and its constructor, which returns a defined argument
 * unchanged and otherwise makes a new empty object.
 */
using System;

namespace LordaNo.Scripting.Objects {

  public sealed class ScriptObjectObject : ObjectBase {

    public ScriptObjectObject(string NewName, Engine NewEngine) : base(NewName, NewEngine) { }

    public ScriptObjectObject(Engine NewEngine) : base("Object", NewEngine) { }

    public ScriptObjectObject(object NewValue, Engine NewEngine, string NewHelpfulName) : base("Object", NewEngine) {
      SetValue(NewValue);
    }

    [Declared(DeclaredTypes.Constructor)]
    public static ScriptObject Object(RunBlock RB, ScriptObject NewValue) {
      if (NewValue == null || !NewValue.defined) {
        // The null name becomes "Object" in ObjectBase.
        ScriptObjectObject R = new ScriptObjectObject(null, RB.engine);
        R.defined = true;
        return R;
      }
      return NewValue;
    }


  }

}
