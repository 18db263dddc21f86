using Core = PeldeLia;
using System;

namespace LordaNo.Scripting.Objects {
  /// <summary>
  /// Script number wrapping an int, float or double. The int branches throughout keep integer
  /// arithmetic exact until a double operand appears.
  /// </summary>
  public sealed class NumberObject : ObjectBase {

    public NumberObject(Engine NewEngine) : base("Number", NewEngine) {
      this.SetValue(0);
    }

    /// <summary>
    /// A long is kept as an int when it fits and as a double when not. Any other value, such as a
    /// decimal, true or the string "42", is converted to a double; one that does not convert, such
    /// as "abc", gives NaN.
    /// </summary>
    public NumberObject(object NewVal, Engine NewEngine) : base("Number", NewEngine) {
      if (NewVal is long && (long)NewVal >= int.MinValue && (long)NewVal <= int.MaxValue) {
        SetValue((int)(long)NewVal);
      } else if (NewVal is int || NewVal is float || NewVal is double) {
        SetValue(NewVal);
      } else {
        try {
          SetValue(Convert.ToDouble(NewVal, System.Globalization.CultureInfo.InvariantCulture));
        } catch (Exception) {
          SetValue(double.NaN);
        }
      }
    }

    [Declared(DeclaredTypes.Constructor)]
    public static ScriptObject Number(RunBlock RB, ScriptObject NewValue) {
      // Passes the argument's raw value on to be converted; a blank string gives 0, as in
      // JavaScript.
      object Value = NewValue.GetValue();
      return new NumberObject(Value is string && ((string)Value).Trim().Length == 0 ? 0 : Value, RB.engine);
    }

    [Declared]
    public ScriptObject toExponential(ScriptObject NewValue) {
      // The precision argument is ignored; the value is shown in the "E" format, which has six
      // fraction digits.
      double N = Convert.ToDouble(GetValue());
      return new StringObject(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:E}", N), this.engine);
    }

    [Declared]
    public ScriptObject toFixed(ScriptObject NewValue) {
      // N gives the number of digits after the point. For N = 2 the pattern is "#0.00", so 3.14159
      // gives "3.14"; for N = 0 it is "#0.", which rounds to a whole number. A negative count
      // falls back to the default number text.
      int N = Evaluate.GetInt(NewValue);
      double S = Convert.ToDouble(GetValue());
      if (N >= 0) {
        return new StringObject(S.ToString("#0." + new string('0', N), System.Globalization.CultureInfo.InvariantCulture), this.engine);
      } else {
        return new StringObject(S.ToString(System.Globalization.CultureInfo.InvariantCulture), this.engine);
      }
    }

    [Declared]
    public ScriptObject toPrecision(ScriptObject NewValue) {
      // Walks the number's default text, counting digits until N significant digits are placed.
      // Digits before the point beyond N become '0', so N = 2 turns "12345" into "12000".
      int N = Evaluate.GetInt(NewValue);
      double S = Convert.ToDouble(GetValue());
      if (N > 0) {
        string T = S.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string R = string.Empty;
        int n = 0;
        bool Decimal = false;
        // The loop keeps going while still in the integer part, because the integer digits must be
        // zero-filled even after N digits have been counted.
        for (int i = 0; i < T.Length && (n < N || !Decimal); i++) {
          if (char.IsNumber(T[i])) {
            n++;
          } else if (T[i] == '.') {
            // Stops at the point when the integer part already holds more than N digits, so no
            // fraction is appended.
            if (n > N) break;
            Decimal = true;
          }
          if (!Decimal && n > N) {
            R += '0';
          } else {
            R += T[i];
          }
        }        
        return new StringObject(R, this.engine);
      }
      return new StringObject(S.ToString(System.Globalization.CultureInfo.InvariantCulture), this.engine);
    }

    [Declared]
    override public ScriptObject toString() {
      string val = "NaN";
      if (GetValue() is int) val = GetValue().ToString();
      if (GetValue() is double || GetValue() is float) {
        double N = Convert.ToDouble(GetValue());
        if (double.IsNegativeInfinity(N)) {
          val = "-Infinity";
        } else if (double.IsPositiveInfinity(N)) {
          val = "Infinity";
        } else if (double.IsNaN(N)) {
          val = "NaN";
        } else {
          // "F12" gives twelve fraction digits without group separators, so 1234.5 becomes
          // "1234.500000000000". The trailing-zero trim then leaves "1234.5".
          val = N.ToString("F12", System.Globalization.CultureInfo.InvariantCulture);
          // The trim runs only when a '0' appears somewhere, and strips a bare trailing separator
          // so 2.0 prints as "2".
          if (val.IndexOf('0') > -1) {
            while (val.EndsWith("0")) val = val.Substring(0, val.Length - 1);
            if (val.EndsWith(".")) val = val.Substring(0, val.Length - 1);
          }
        }
      }
      return new StringObject(val, engine);
    }


    override public ScriptObject Operate(ElementTypes E, ScriptObject A) {
      // NaN is the result whenever a branch leaves result unset, for example Minus with a
      // non-numeric operand.
      ScriptObject result = engine.global.NaN;
      try {
        switch (E) {
          case ElementTypes.Modulus:
            if (GetValue() is int && A.GetValue() is int && (int)A.GetValue() != 0) {
              // Integer modulus when both values are ints, taken in long so int.MinValue % -1
              // does not overflow; a zero divisor takes the double modulus below, which gives NaN.
              result = new NumberObject((long)(int)GetValue() % Convert.ToInt32(A.GetValue()), this.engine);
            } else {
              result = new NumberObject(Convert.ToDouble(GetValue()) % Convert.ToDouble(A.GetValue(), System.Globalization.CultureInfo.InvariantCulture), this.engine);
            }
            break;
          case ElementTypes.LeftShift:
            result = new NumberObject(Convert.ToInt32(GetValue()) << Convert.ToInt32(A.GetValue()), this.engine);
            break;
          case ElementTypes.RightShift:
            result = new NumberObject(Convert.ToInt32(GetValue()) >> Convert.ToInt32(A.GetValue()), this.engine);
            break;
          case ElementTypes.RightShiftUnsigned:
            // The value is shifted as an unsigned 32-bit number, so -8 >>> 1 gives 2147483644. A
            // result above int.MaxValue is held as a double.
            uint Unsigned = (uint)Convert.ToInt32(GetValue()) >> Convert.ToInt32(A.GetValue());
            result = new NumberObject(Unsigned > int.MaxValue ? (object)(double)Unsigned : (int)Unsigned, this.engine);
            break;
          case ElementTypes.CompareMoreThan:
            return new BooleanObject(Convert.ToDouble(GetValue()) > Convert.ToDouble(A.GetValue(), System.Globalization.CultureInfo.InvariantCulture), this.engine);
          case ElementTypes.CompareMoreThanEquals:
            return new BooleanObject(Convert.ToDouble(GetValue()) >= Convert.ToDouble(A.GetValue(), System.Globalization.CultureInfo.InvariantCulture), this.engine);
          case ElementTypes.CompareLessThan:
            return new BooleanObject(Convert.ToDouble(GetValue()) < Convert.ToDouble(A.GetValue(), System.Globalization.CultureInfo.InvariantCulture), this.engine);
          case ElementTypes.CompareLessThanEquals:
            return new BooleanObject(Convert.ToDouble(GetValue()) <= Convert.ToDouble(A.GetValue(), System.Globalization.CultureInfo.InvariantCulture), this.engine);
          case ElementTypes.CompareEquals:
            // Equality compares numerically, so the int 1 equals the double 1.0 here, unlike the
            // base class's object.Equals.
            return new BooleanObject(Convert.ToDouble(GetValue()) == Convert.ToDouble(A.GetValue(), System.Globalization.CultureInfo.InvariantCulture), this.engine);
          case ElementTypes.Not:
            if (GetValue() is int) {
              result = new NumberObject(~(int)GetValue(), this.engine);
            } else {
              result = base.Operate(E, A);
            }
            break;
          case ElementTypes.CompareLogicalAnd:
            if (GetValue() is int && A.GetValue() is int) {
              // For two ints, any value but zero counts as true, as in JavaScript.
              if ((int)GetValue() != 0 && (int)A.GetValue() != 0) {
                return new BooleanObject(true, this.engine);
              } else {
                return new BooleanObject(false, this.engine);
              }
            } else {
              result = base.Operate(E, A);
            }
            break;
          case ElementTypes.CompareLogicalOr:
            if (GetValue() is int && A.GetValue() is int) {
              if ((int)GetValue() != 0 || (int)A.GetValue() != 0) {
                return new BooleanObject(true, this.engine);
              } else {
                return new BooleanObject(false, this.engine);
              }
            } else {
              result = base.Operate(E, A);
            }
            break;
          case ElementTypes.Xor:
            if (GetValue() is int && A.GetValue() is int) {
              return new NumberObject((int)GetValue() ^ (int)A.GetValue(), this.engine);
            } else {
              result = base.Operate(E, A);
            }
            break;
          case ElementTypes.CompareBitwiseOr:
            if (GetValue() is int && A.GetValue() is int) {
              return new NumberObject((int)GetValue() | (int)A.GetValue(), this.engine);
            } else {
              result = base.Operate(E, A);
            }
            break;
          case ElementTypes.CompareBitwiseAnd:
            if (GetValue() is int && A.GetValue() is int) {
              return new NumberObject((int)GetValue() & (int)A.GetValue(), this.engine);
            } else {
              result = base.Operate(E, A);
            }
            break;
          default:
            // The nested switch covers the arithmetic operators; only its inner default passes
            // through to the base class and maps undefined results to NaN.
            switch (E) {
              case ElementTypes.PreIncrement:
                if (GetValue() is int) {
                  result = new NumberObject((long)(int)GetValue() + 1, this.engine);
                } else {
                  result = new NumberObject(Convert.ToDouble(GetValue()) + 1, this.engine);
                }
                break;
              case ElementTypes.PreDecrement:
                if (GetValue() is int) {
                  result = new NumberObject((long)(int)GetValue() - 1, this.engine);
                } else {
                  result = new NumberObject(Convert.ToDouble(GetValue()) - 1, this.engine);
                }
                break;
              case ElementTypes.Plus:
                // A string on the right turns addition into concatenation, using this number's
                // text form.
                if (A is StringObject) {
                  result = new StringObject(this.ToString() + A.ToString(), engine);
                } else
                  if (GetValue() is int && A.GetValue() is int) {
                    // Int arithmetic is done in long, and the constructor keeps a result that
                    // leaves the int range as a double, so it does not wrap.
                    result = new NumberObject((long)(int)GetValue() + Convert.ToInt32(A.GetValue()), this.engine);
                  } else {
                    result = new NumberObject(Convert.ToDouble(GetValue()) + Convert.ToDouble(A.GetValue()), this.engine);
                  }
                break;
              case ElementTypes.Times:
                if (GetValue() is int && A.GetValue() is int) {
                  result = new NumberObject((long)(int)GetValue() * Convert.ToInt32(A.GetValue()), this.engine);
                } else {
                  result = new NumberObject(Convert.ToDouble(GetValue()) * Convert.ToDouble(A.GetValue(), System.Globalization.CultureInfo.InvariantCulture), this.engine);
                }
                break;
              case ElementTypes.Minus:
                // A null operand means unary minus.
                if (A == null) {
                  if (GetValue() is int) {
                    result = new NumberObject(-(long)(int)GetValue(), this.engine);
                  } else {
                    result = new NumberObject(-Convert.ToDouble(GetValue()), this.engine);
                  }
                } else
                  if (GetValue() is int && A.GetValue() is int) {
                    result = new NumberObject((long)(int)GetValue() - Convert.ToInt32(A.GetValue()), this.engine);
                  } else if (GetValue() is int || GetValue() is float || GetValue() is double) {
                    if (A.GetValue() is int || A.GetValue() is float || A.GetValue() is double) {
                      result = new NumberObject(Convert.ToDouble(GetValue()) - Convert.ToDouble(A.GetValue()), this.engine);
                    }
                  }
                break;
              case ElementTypes.Divide:
                if (GetValue() is int) {
                  // Division always yields a double, even for two ints: 7 / 2 gives 3.5.
                  result = new NumberObject((int)GetValue() / Convert.ToDouble(A.GetValue(), System.Globalization.CultureInfo.InvariantCulture), this.engine);
                } else {
                  result = new NumberObject(Convert.ToDouble(GetValue()) / Convert.ToDouble(A.GetValue(), System.Globalization.CultureInfo.InvariantCulture), this.engine);
                }
                break;
              default:
                result = base.Operate(E, A);
                if (!result.defined) result = engine.global.NaN;
                break;
            }
            break;
        }
      } catch (Exception Error) {
        Core.Tools.WriteLine(Error);
        result = base.Operate(E, A);
      }
      return result;
    }
  }

}
