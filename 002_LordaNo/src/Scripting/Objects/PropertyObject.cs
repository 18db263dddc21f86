/*
 * Wraps a reflected property so that scripts can read and write it. A read picks its target from
 * the foreign flag, whether the getter is static and what kind of this-argument arrives, then
 * converts the result to a script object. A write picks its target the same way. Any reflection
 * failure is logged and rethrown as a script error.
 */
using Core = PeldeLia;
using System;
using System.Reflection;

namespace LordaNo.Scripting.Objects {

  public sealed class PropertyObject : ObjectBase {

    private PropertyInfo P;
    private bool MyForeign;
    public object Owner;

    public PropertyObject(MemberInfo MI, Engine NewEngine, bool NewForeign) : base("Property", NewEngine) {
      // The cast throws for any MemberInfo that is not a property.
      P = (PropertyInfo)MI;
      MyForeign = NewForeign;
    }

    public ScriptObject getPropertyValue(ScriptObject thisArg) {
      try {
        if (MyForeign) {
          if (P.GetGetMethod().IsStatic) {
            return Evaluate.ToScriptObject(P.GetValue(P.DeclaringType, null), this.engine);
          } else {
            return Evaluate.ToScriptObject(P.GetValue(this.Owner, null), this.engine);
          }
        } else {
          if (P.GetGetMethod().IsStatic) {
            return Evaluate.ToScriptObject(P.GetValue(P.DeclaringType, null), this.engine);
          } else if (thisArg == null || thisArg == (ScriptObject)this) {
            // With no separate receiver, the target is the engine's global object for the
            // declaring type. The result is cast rather than converted, so the property must
            // return a script object.
            return (ScriptObject)P.GetValue(engine.GetGlobalObject(P.DeclaringType), null);
          } else if (thisArg.GetValue() == null) {
            return (ScriptObject)P.GetValue(thisArg, null);
          } else if (thisArg is ForeignObject) {
            return Evaluate.ToScriptObject(P.GetValue(thisArg.GetValue(), null), this.engine);
          } else {
            return Evaluate.ToScriptObject(P.GetValue(thisArg, null), this.engine);
          }
        }
      } catch (Exception Error) {
        Core.Tools.WriteLine(Error);
        throw new Errors.ErrorException(new Errors.ErrorObject(new PeldeLia.Languages.LangText("~ErrorVariableGet," + P.Name), this.engine));
      }
    }

    public void setPropertyValue(ScriptObject thisArg, ScriptObject NewValue) {
      try {
        if (MyForeign && !P.GetSetMethod().IsStatic) {
          // A foreign instance property receives the unwrapped raw value on Owner; the other paths
          // pass the script object itself.
          P.SetValue(this.Owner, NewValue.GetValue(), null);
        } else if (thisArg == null) {
          P.SetValue(typeof(Global), NewValue, null);
        } else {
          P.SetValue(thisArg, NewValue, null);
        }
      } catch (Exception Error) {
        Core.Tools.WriteLine(Error);
        throw new Errors.ErrorException(new Errors.ErrorObject(new PeldeLia.Languages.LangText("~ErrorPropertySet," + NewValue), engine));
      }
    }

  }

}
