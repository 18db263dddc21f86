/*
 * Exposes a script-visible Math object whose constants and functions carry the Declared attribute.
 * Each function unwraps NumberObject arguments to C# numbers, calls System.Math and wraps the
 * result in a new NumberObject on the same engine. An argument that is not a NumberObject gives
 * the engine's shared undefined object rather than NaN. The only state is one Random instance,
 * which random draws from.
 */
using System;

namespace LordaNo.Scripting.Objects {
  public sealed class MathObject : ObjectBase {

    /// <summary>
    /// Created once per Math object, so successive random calls continue one sequence instead of
    /// starting a new generator each time.
    /// </summary>
    private Random R = new Random();

    public MathObject(Engine NewEngine) : base("Math", NewEngine) {
      // Set by hand because this object holds no value, and ObjectBase only marks an object
      // defined through SetValue. Property lookups on an undefined object throw.
      this.defined = true;
    }


    /// <summary>
    /// Each constant getter builds a new NumberObject on every read, so two reads of Math.PI give
    /// separate objects holding the same double.
    /// </summary>
    [Declared]
    public ScriptObject E {
      get {
        return new NumberObject(2.718281828459045, this.engine);
      }
    }

    [Declared]
    public ScriptObject LN10 {
      get {
        return new NumberObject(2.302585092994046, this.engine);
      }
    }

    [Declared]
    public ScriptObject LN2 {
      get {
        return new NumberObject(0.6931471805599453, this.engine);
      }
    }

    [Declared]
    public ScriptObject LOG2E {
      get {
        return new NumberObject(1.4426950408889634, this.engine);
      }
    }

    [Declared]
    public ScriptObject LOG10E {
      get {
        return new NumberObject(0.4342944819032518, this.engine);
      }
    }

    [Declared]
    public ScriptObject PI {
      get {
        return new NumberObject(3.141592653589793, this.engine);
      }
    }

    [Declared]
    public ScriptObject SQRT1_2 {
      get {
        return new NumberObject(0.7071067811865476, this.engine);
      }
    }

    [Declared]
    public ScriptObject SQRT2 {
      get {
        return new NumberObject(1.4142135623730951, this.engine);
      }
    }

    [Declared]
    public ScriptObject abs(ScriptObject x) {
      // An int stays an int, so abs(-5) holds the int 5; any other stored number is converted to
      // double first.
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Abs((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Abs(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject acos(ScriptObject x) {
      // Math.Acos gives NaN outside -1..1, so acos(2) returns a number holding NaN, not undefined.
      // The int is widened to double, so both branches give a double.
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Acos((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Acos(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject asin(ScriptObject x) {
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Asin((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Asin(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject atan(ScriptObject x) {
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Atan((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Atan(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject atan2(ScriptObject y, ScriptObject x) {
      // Arguments are taken as (y, x), the same order as Math.Atan2, so atan2(1, 0) gives about
      // 1.5708.
      if (x is NumberObject && y is NumberObject) {
        return new NumberObject(Math.Atan2(Convert.ToDouble(y.GetValue()), Convert.ToDouble(x.GetValue())), this.engine);
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject ceil(ScriptObject x) {
      if (x is NumberObject) {
        // An int is already whole, so the same argument object is returned instead of a copy.
        // ceil(2.1) instead goes through Math.Ceiling and holds the double 3.
        if (x.GetValue() is int) {
          return x;
        } else {
          return new NumberObject(Math.Ceiling(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject cos(ScriptObject x) {
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Cos((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Cos(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject exp(ScriptObject x) {
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Exp((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Exp(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject floor(ScriptObject x) {
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          // As in ceil, an int argument comes back as the same object.
          return x;
        } else {
          return new NumberObject(Math.Floor(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject log(ScriptObject x) {
      // Math.Log is the natural logarithm: log(0) gives -Infinity and a negative argument gives
      // NaN, both as numbers.
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Log((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Log(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject random() {
      // NextDouble is at least 0 and below 1.
      return new NumberObject(R.NextDouble(), this.engine);
    }

    [Declared]
    public ScriptObject round(ScriptObject x) {
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          // Rounds half upward by adding 0.5 and flooring, so 2.5 gives 3 and -2.5 gives -2. An
          // int argument also comes back as a double.
          return new NumberObject(Math.Floor(Convert.ToDouble(x.GetValue()) + 0.5), this.engine);
        } else {
          return new NumberObject(Math.Floor(Convert.ToDouble(x.GetValue()) + 0.5), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject sin(ScriptObject x) {
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Sin((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Sin(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject sqrt(ScriptObject x) {
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Sqrt((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Sqrt(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject tan(ScriptObject x) {
      if (x is NumberObject) {
        if (x.GetValue() is int) {
          return new NumberObject(Math.Tan((int)x.GetValue()), this.engine);
        } else {
          return new NumberObject(Math.Tan(Convert.ToDouble(x.GetValue())), this.engine);
        }
      }
      return this.engine.global.undefined;
    }

    [Declared]
    public ScriptObject min(params ScriptObject[] values) {
      // With no arguments the result is undefined.
      if (values.Length == 0) return engine.global.undefined;
      ScriptObject Result = null;
      for (int n = 0; n < values.Length; n++) {
        // One non-number anywhere makes the whole call undefined, even after earlier numbers were
        // compared.
        if (!(values[n] is NumberObject)) return engine.global.undefined;
        // Values are compared as doubles, but the chosen argument object itself is returned, so an
        // int stays an int. The strict test keeps the earlier of equal values, so for (3, 1.5,
        // 1.5) the first 1.5 is returned.
        if (Result == null || Convert.ToDouble(values[n].GetValue()) < Convert.ToDouble(Result.GetValue())) Result = values[n];
      }
      return Result;
    }

    [Declared]
    public ScriptObject max(params ScriptObject[] values) {
      if (values.Length == 0) return engine.global.undefined;
      ScriptObject Result = null;
      for (int n = 0; n < values.Length; n++) {
        if (!(values[n] is NumberObject)) return engine.global.undefined;
        // Mirrors min with the comparison reversed; ties again keep the earlier argument.
        if (Result == null || Convert.ToDouble(values[n].GetValue()) > Convert.ToDouble(Result.GetValue())) Result = values[n];
      }
      return Result;
    }

    [Declared]
    public ScriptObject pow(ScriptObject x, ScriptObject y) {
      if (x is NumberObject && y is NumberObject) {
        // Always computed in doubles, so pow(2, 3) holds the double 8 rather than the int 8.
        return new NumberObject(Math.Pow(Convert.ToDouble(x.GetValue()), Convert.ToDouble(y.GetValue())), this.engine);
      } else {
        return this.engine.global.undefined;
      }
    }

  }

}
