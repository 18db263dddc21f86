using Core = PeldeLia;
using System;

namespace LordaNo.Scripting.Objects.Errors
{
    /// <summary>
    /// Carries a script value through .NET exception handling so a script throw can cross host
    /// frames.
    /// </summary>
    public sealed class ErrorException : Exception
    {
        private ScriptObject MyValue;

        public ErrorException(ScriptObject NewValue)
        {
            this.MyValue = NewValue;
        }

        public ScriptObject Value
        {
            get { return MyValue; }
        }

        /// <summary>
        /// The value is expected to be a LangText or a string; for ErrorObject values any other type makes the cast throw.
        /// Only ErrorObject values get the line number suffix, and only when it is above zero.
        /// </summary>
        public override string Message
        {
            get { object V = MyValue.GetValue();
            if (MyValue is ErrorObject)
            {
                ErrorObject E = (ErrorObject)MyValue;
                string LineNumber = null;
                if (E.LineNumber > 0)
                {
                    LineNumber = " (" + Core.Languages.Lang.Get("LineNumber") + " " + E.LineNumber + ")";
                }
                if (V is Core.Languages.LangText)
                {
                    Core.Languages.LangText LT = (Core.Languages.LangText)MyValue.GetValue();
                    return LT.Text + LineNumber;
                }
                else
                {
                    return (string)MyValue.GetValue() + LineNumber;
                }
            }
            if (V is Core.Languages.LangText)
            {
                return ((Core.Languages.LangText)MyValue.GetValue()).Text;
            }
            else
            {
                return Convert.ToString(V);
            }
            }
        }
    }
}
