/*
 * Implements the script Error type, storing the message as the object's value alongside a line
 * number and a helpful name. ErrorException reads the line number, and ScriptErrorEventArgs reads
 * both, to append location text when the line number is above zero or the name is not empty.
 */
using Core = PeldeLia;
using System.Text;

namespace LordaNo.Scripting.Objects.Errors
{
    public sealed class ErrorObject : ObjectBase
    {
        private int MyLineNumber;
        private string MyHelpfulName;

        public ErrorObject(Engine NewEngine) : base("Error", NewEngine)
        {
            // Starts with an empty message, so the message property reads as empty text.
            this.SetValue(string.Empty);
        }

        public ErrorObject(Core.Languages.LangText NewMessage, Engine NewEngine)
            : base("Error", NewEngine)
        {
            SetValue(NewMessage);
        }

        public ErrorObject(object NewMessage, string NewHelpfulName, int NewLineNumber, Engine NewEngine)
            : base("Error", NewEngine)
        {
            this.LineNumber = NewLineNumber;
            this.HelpfulName = NewHelpfulName;

            // Any message is turned into text first, and a null message becomes an empty string.
            SetValue(new Core.Languages.LangText(string.Empty + NewMessage));
        }

        public override bool isError
        {
            get { return true; }
        }

        [Declared(DeclaredTypes.Constructor)]
        public static ScriptObject Error(RunBlock RB, ScriptObject NewValue)
        {
            // Line number 0 means no location is shown.
            return new ErrorObject(NewValue.GetValue(), null, 0, NewValue.engine);
        }

        public int LineNumber
        {
            get { return MyLineNumber; }
            set { MyLineNumber = value; }
        }

        public string HelpfulName
        {
            get { return MyHelpfulName; }
            set { MyHelpfulName = value; }
        }


        [Declared]
        public ScriptObject name
        {
            get
            {
                // Returns the class name, which this type sets to Error.
                return new StringObject(this.className, engine);
            }
        }

        [Declared]
        public ScriptObject message
        {
            get
            {
                // The message is held as a LangText or, once set by a script, a string.
                return new StringObject(string.Empty + GetValue(), engine);
            }
            set
            {
                // Stores a plain string, replacing any LangText the constructors set.
                SetValue(Evaluate.GetString(value));
            }
        }
    }
}
