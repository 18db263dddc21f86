/*
 * Implements the script Boolean type around a bool value. toString returns the words true and
 * false. Operate handles logical not, and also and, or and xor against another boolean, passing
 * any other operation to the base object.
 */
using System;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Objects
{
    public sealed class BooleanObject : ObjectBase
    {
        #region Constructor

        public BooleanObject(Engine NewEngine) :
            base("Boolean", NewEngine)
        { }

        public BooleanObject(bool NewValue, Engine NewEngine)
            : base("Boolean", NewEngine)
        {
            SetValue(NewValue);
        }

        [Declared(DeclaredTypes.Constructor)]
        public static ScriptObject Boolean(RunBlock RB, ScriptObject NewValue)
        {
            bool Value = false;
            // Only a BooleanObject argument carries its value; anything else, such as a number or
            // a string, gives false, so Boolean(1) is false.
            if (NewValue is BooleanObject)
            {
                Value = (bool)NewValue.GetValue();
            }
            return new BooleanObject(Value, NewValue.engine);
        }

        #endregion

        [Declared]
        public override ScriptObject toString()
        {
            if ((bool)GetValue())
            {
                return new StringObject("true", engine);
            }
            else
            {
                return new StringObject("false", engine);
            }
        }

        public override ScriptObject Operate(ElementTypes E)
        {
            switch (E)
            {
                case ElementTypes.LogicalNot:
                    return new BooleanObject(!(bool)GetValue(), engine);
                default:
                    return base.Operate(E);
            }
        }
        public override ScriptObject Operate(ElementTypes E, ScriptObject A)
        {
            if (A.defined)
            {
                // A defined non-boolean operand supports only Plus, which concatenates text: true
                // + "x" gives "truex". Any other operation throws a bad-comparison error whose
                // language key has both operands appended.
                if (!(A.GetValue() is bool))
                {
                    if (E == ElementTypes.Plus)
                    {
                        return new StringObject(((bool)GetValue() ? "true" : "false") + A.GetValue(), engine);
                    }
                    else
                    {
                        throw new ErrorException(new ErrorObject(new LangText(@"~ErrorBadComparison," + this + "," + A), engine));
                    }
                }
                switch (E)
                {
                    // The bitwise and logical forms share the non-short-circuiting & and |
                    // operators, as both operands are already evaluated.
                    case ElementTypes.CompareBitwiseAnd:
                    case ElementTypes.CompareLogicalAnd:
                        return new BooleanObject((bool)this.GetValue() & (bool)A.GetValue(), engine);
                    case ElementTypes.CompareBitwiseOr:
                    case ElementTypes.CompareLogicalOr:
                        return new BooleanObject((bool)this.GetValue() | (bool)A.GetValue(), engine);
                    case ElementTypes.Xor:
                        return new BooleanObject((bool)this.GetValue() ^ (bool)A.GetValue(), engine);
                    default:
                        return base.Operate(E, A);
                }

            }
            // With an undefined operand, only LogicalNot is handled here, negating this value; the
            // rest go to the base object.
            if (E == ElementTypes.LogicalNot)
            {
                return new BooleanObject(!(bool)GetValue(), engine);
            }
            return base.Operate(E, A);
        }
    }
}
