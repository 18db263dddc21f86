/*
 * Turns an exception from script execution into a name, a message and an optional stack for
 * reporting. Script-thrown ErrorException values keep their class name and value text, while
 * non-error values are reported as thrown and not caught; in either case an ErrorObject may add
 * location text. Any other exception takes its .NET type name, message and stack trace, and is
 * also passed to the core error tracker.
 */
using Core = PeldeLia;
using System;
using System.Collections.Generic;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Objects.Errors
{
    public sealed class ScriptErrorEventArgs: EventArgs
    {
        string MyName;
        string MyMessage;
        string MyStack;

		#region Constructor

        public ScriptErrorEventArgs(Exception NewError)
        {
            if (NewError is ErrorException)
            {
                // With a helpful name and a line number above zero, the location text shows the
                // parsed name, a colon and the line; with only one of them, it shows just that
                // one; with neither, nothing is added.
                string Area = null;
                if (((ErrorException)NewError).Value is ErrorObject)
                {
                    ErrorObject E = (ErrorObject)((ErrorException)NewError).Value;
                    if (!string.IsNullOrEmpty(E.HelpfulName) && E.LineNumber > 0)
                    {
                        Area = " (" + Lang.Parse(E.HelpfulName) + " : " + Lang.Get("LineNumber") + " " + E.LineNumber + ")";
                    }
                    else if (!string.IsNullOrEmpty(E.HelpfulName))
                    {
                        Area = " (" + Lang.Parse(E.HelpfulName) + ")";
                    }
                    else if (E.LineNumber > 0)
                    {
                        Area = " (" + Lang.Get("LineNumber") + " " + E.LineNumber + ")";
                    }
                }
                if (((ErrorException)NewError).Value.isError)
                {
                    this.MyName = ((ErrorException)NewError).Value.className;
                    this.MyMessage = ((ErrorException)NewError).Value.GetValue().ToString() + Area;
                }
                else
                {
                    this.MyName = "Error";
                    this.MyMessage = "The value \"" + ((ErrorException)NewError).Value.GetValue().ToString() + "\" was thrown and not caught." + Area;                    
                }
            }
            else
            {
                this.MyName = NewError.GetType().Name;
                this.MyMessage = NewError.Message;
                if (NewError.StackTrace != null)
                {
                    // Only set here, so Stack stays null for script-thrown values.
                    this.MyStack = NewError.StackTrace;
                }
                
                Core.Tools.TrackError("Script " + NewError.ToString());
            }
        }

		#endregion
		#region Properties

        public string Name { get { return this.MyName; } }

        public string Message { get { return this.MyMessage; } set { MyMessage = value; } }

        public string Stack { get { return this.MyStack; } }

		#endregion

        public override string  ToString()
        {
            // Formats as the name in brackets, a colon, then the message.
            return "[" + this.MyName + "] : " + this.MyMessage;
        }

    }
}
