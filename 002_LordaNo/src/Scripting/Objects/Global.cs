/*
 * Provides the script's global scope for one engine. It holds shared NaN, Infinity, undefined and
 * null values, number parsing and testing, URI escaping, and alert, confirm and prompt dialogs
 * raised through events. The special values are created once in the constructor and returned by
 * reference, so other code can test for them by identity, as FunctionObject does with
 * engine.global.Null. The dialogs reach the host only through the three handler fields, which the
 * event accessors update without locks. With no subscriber, each dialog falls back to a fixed
 * result.
 */
using System;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Objects {
    public sealed class Global: ObjectBase {
        private ScriptAlertEventHandler AlertHandler;
        private ScriptConfirmEventHandler ConfirmHandler;
        private ScriptPromptEventHandler PromptHandler;

        private ScriptObject MyNaN;
        private ScriptObject MyInfinity;
        private ScriptObject MyUndefined;
        private ScriptObject MyNull;

        public Global(Engine NewEngine): base("global", NewEngine){
            // NaN is stored as a float while Infinity is a double; isNaN and isFinite handle both
            // types.
            MyNaN = new NumberObject(float.NaN, engine);
            MyInfinity = new NumberObject(double.PositiveInfinity, engine);
            // undefined is a plain ScriptObjectObject and null a ForeignObject; callers compare
            // against these exact instances.
            MyUndefined = new ScriptObjectObject(engine);
            MyNull = new ForeignObject(engine);
        }

        /// <summary>
        /// Each accessor reads the current delegate, builds the combined one and swaps it in with
        /// Interlocked.CompareExchange. If another thread changed the field in between, the
        /// exchange returns a different value and the loop retries with the new one.
        /// </summary>
        public event ScriptAlertEventHandler ScriptAlert {
            add {
                while (true) {
                    var Handler1 = AlertHandler;
                    ScriptAlertEventHandler Handler2;
                    Handler2 = (ScriptAlertEventHandler) Delegate.Combine(Handler1, value);
                    if (ReferenceEquals(
                            System.Threading.Interlocked.CompareExchange(ref AlertHandler, Handler2,
                                Handler1), Handler1)) {
                        break;
                    }
                }
            }
            // Removing a handler that was never added leaves the list as it was, because
            // Delegate.Remove then returns the source unchanged.
            remove {
                while (true) {
                    var Handler1 = AlertHandler;
                    ScriptAlertEventHandler Handler2;
                    Handler2 = (ScriptAlertEventHandler) Delegate.Remove(Handler1, value);
                    if (ReferenceEquals(
                            System.Threading.Interlocked.CompareExchange(ref AlertHandler, Handler2,
                                Handler1), Handler1)) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap pattern as ScriptAlert.
        /// </summary>
        public event ScriptConfirmEventHandler ScriptConfirm {
            add {
                while (true) {
                    var Handler1 = ConfirmHandler;
                    ScriptConfirmEventHandler Handler2;
                    Handler2 = (ScriptConfirmEventHandler) Delegate.Combine(Handler1, value);
                    if (ReferenceEquals(
                            System.Threading.Interlocked.CompareExchange(ref ConfirmHandler, Handler2,
                                Handler1), Handler1)) {
                        break;
                    }
                }
            }
            remove {
                while (true) {
                    var Handler1 = ConfirmHandler;
                    ScriptConfirmEventHandler Handler2;
                    Handler2 = (ScriptConfirmEventHandler) Delegate.Remove(Handler1, value);
                    if (ReferenceEquals(
                            System.Threading.Interlocked.CompareExchange(ref ConfirmHandler, Handler2,
                                Handler1), Handler1)) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap pattern as ScriptAlert.
        /// </summary>
        public event ScriptPromptEventHandler ScriptPrompt {
            add {
                while (true) {
                    var Handler1 = PromptHandler;
                    ScriptPromptEventHandler Handler2;
                    Handler2 = (ScriptPromptEventHandler) Delegate.Combine(Handler1, value);
                    if (ReferenceEquals(
                            System.Threading.Interlocked.CompareExchange(ref PromptHandler, Handler2,
                                Handler1), Handler1)) {
                        break;
                    }
                }
            }
            remove {
                while (true) {
                    var Handler1 = PromptHandler;
                    ScriptPromptEventHandler Handler2;
                    Handler2 = (ScriptPromptEventHandler) Delegate.Remove(Handler1, value);
                    if (ReferenceEquals(
                            System.Threading.Interlocked.CompareExchange(ref PromptHandler, Handler2,
                                Handler1), Handler1)) {
                        break;
                    }
                }
            }
        }

        [Declared]
        public ScriptObject NaN {
            get { return MyNaN; }
        }

        [Declared]
        public ScriptObject Infinity {
            get { return MyInfinity; }
        }

        [Declared]
        public ScriptObject undefined {
            get { return MyUndefined; }
        }

        [Declared("null")]
        public ScriptObject Null {
            get { return MyNull; }
        }

        /// <summary>
        /// A null value or the engine's null gives NaN, and a radix of 0 means 10. Digits are read
        /// from right to left, each multiplied by a place value that grows by the radix. For
        /// example, "ff" in radix 16 gives 15 + 15*16 = 255, and "-12.7" is cut to "12" and gives
        /// -12.
        /// </summary>
        [Declared]
        public ScriptObject parseInt(ScriptObject xVal, ScriptObject RadixVal) {
            if (xVal == null || (object) xVal == engine.global.Null) {
                return engine.global.NaN;
            }
            var TheString = Evaluate.GetString(xVal).Trim();
            int Radix = Evaluate.GetInt(RadixVal);
            if (Radix == 0) {
                Radix = 10;
            }

            bool Neg = false;
            if (TheString.Length > 0) {
                if (TheString[0] == '-') {
                    Neg = true;
                    TheString = TheString.Substring(1);
                }
            }
            if (TheString.Length > 0) {
                if (TheString[0] == '+') {
                    Neg = false;
                    TheString = TheString.Substring(1);
                }
            }

            // Only the part before a '.' is parsed. A character that is not a valid digit in the
            // radix ends the parse, so "1x2" reads as 1 in base 10; in radix 16 a leading "0x" is
            // the prefix.
            int i = TheString.IndexOf('.');
            if (i >= 0) {
                TheString = TheString.Substring(0, i);
            }
            if (Radix == 16 && TheString.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) {
                TheString = TheString.Substring(2);
            }

            // Total holds the digits read so far, and Mult is the place value of the next digit to
            // the left.
            int Total = 0;
            double Mult = 1;
            int Num = 0;
            bool Digits = false;
            for (i = TheString.Length - 1; i >= 0; i--) {
                char c = TheString[i];
                Num = -1;
                if (c >= '0' && c <= '9') {
                    Num = c - '0';
                }
                if (c >= 'A' && c <= 'Z') {
                    Num = c - 'A' + 10;
                }
                if (c >= 'a' && c <= 'z') {
                    Num = c - 'a' + 10;
                }
                if (Num >= 0 && Num < Radix) {
                    try {
                        // The place value is a double, so it cannot wrap; a sum beyond int range
                        // fails the checked conversion and the result is signed infinity.
                        Total = checked((int) (Total + Mult * Num));
                    } catch (Exception e) {
                        Tools.WriteLine(e);
                        if (Neg) {
                            return new NumberObject(double.NegativeInfinity, engine);
                        }
                        return new NumberObject(double.PositiveInfinity, engine);
                    }
                    Mult *= Radix;
                    Digits = true;
                }
                else {
                    // Reading from the right, what was read so far lies after the invalid
                    // character and is dropped.
                    Total = 0;
                    Mult = 1;
                    Digits = false;
                }
            }

            // No digit before the first invalid character means the string is not a number.
            if (!Digits) {
                return engine.global.NaN;
            }

            if (Neg) {
                return new NumberObject(-Total, engine);
            }
            return new NumberObject(Total, engine);
        }

        /// <summary>
        /// A null value or the engine's null gives NaN. Otherwise the whole string must parse as a
        /// double in the invariant culture, so "3.5" gives 3.5 while "3.5px" throws and yields NaN.
        /// </summary>
        [Declared]
        public ScriptObject parseFloat(ScriptObject x) {
            if (x == null || (object) x == engine.global.Null) {
                return engine.global.NaN;
            }

            try {
                return new NumberObject(Convert.ToDouble(Evaluate.GetString(x), System.Globalization.CultureInfo.InvariantCulture), engine);
            } catch (Exception e) {
                Tools.WriteLine(e);
                return engine.global.NaN;
            }
        }

        [Declared]
        public ScriptObject isNaN(ScriptObject VarVal) {
            // Only float, double and int values count as numbers here; values of any other type
            // are reported as NaN.
            object Value = VarVal.GetValue();
            if (Value == null) {
                return new BooleanObject(true, engine);
            }
            if (Value is float) {
                return new BooleanObject(float.IsNaN((float) Value), engine);
            }
            if (Value is double) {
                return new BooleanObject(double.IsNaN((double) Value), engine);
            }
            if (Value is int) {
                return new BooleanObject(false, engine);
            }
            return new BooleanObject(true, engine);
        }

        [Declared]
        public ScriptObject isFinite(ScriptObject VarVal) {
            // A null value and any value of another type are not finite; an int always is, and a
            // float or double must be neither infinite nor NaN.
            object Value = VarVal.GetValue();
            if (Value == null) {
                return new BooleanObject(false, engine);
            }
            if (Value is float) {
                if (float.IsInfinity((float) Value) || float.IsNaN((float) Value)) {
                    return new BooleanObject(false, engine);
                }
                return new BooleanObject(true, engine);
            }
            if (Value is double) {
                return new BooleanObject(!double.IsInfinity((double) Value) && !double.IsNaN((double) Value), engine);
            }
            if (Value is int) {
                return new BooleanObject(true, engine);
            }
            return new BooleanObject(false, engine);
        }

        [Declared]
        public ScriptObject encodeURI(ScriptObject URIVal) {
            var URI = Evaluate.GetString(URIVal);
            string Back = null;
            int c = 0;
            bool ok = false;
            int i;

            // A character left out of every range below is percent-escaped, one above 255 as its
            // UTF-8 bytes (a surrogate pair as one character); all others are copied unchanged.
            for (i = 0; i < URI.Length; i++) {
                ok = true;
                c = URI[i];
                if (c == '$') {
                    ok = false;
                }
                if (c == '!') {
                    ok = false;
                }
                if (c == '=') {
                    ok = false;
                }
                if (c == '^') {
                    ok = false;
                }
                if (c == '~') {
                    ok = false;
                }
                // The range '&' to ';' keeps & ' ( ) * + , - . / the digits : and ;, and the range
                // '?' to 'Z' keeps ? @ and the capital letters.
                if (c >= '&' && c <= ';') {
                    ok = false;
                }
                if (c >= '?' && c <= 'Z') {
                    ok = false;
                }
                if (c >= 'a' && c <= 'z') {
                    ok = false;
                }
                // Characters 128 to 255 are escaped as a single byte, so 'é' becomes "%E9", while
                // '€' becomes its three UTF-8 bytes "%E2%82%AC"; a space becomes "%20".
                if (ok && c > 255) {
                    string Ch = char.IsSurrogatePair(URI, i) ? URI.Substring(i++, 2) : URI[i].ToString();
                    foreach (byte b in System.Text.Encoding.UTF8.GetBytes(Ch)) {
                        Back += Uri.HexEscape((char) b);
                    }
                }
                else if (ok) {
                    Back += Uri.HexEscape(URI[i]);
                }
                else {
                    Back += URI[i].ToString();
                }
            }
            return new StringObject(Back, engine);
        }

        /// <summary>
        /// Uri.HexUnescape turns a valid %XX into one character and moves i past it, or returns the
        /// '%' and moves one place. The i-- undoes the loop's own increment, so the next read
        /// starts where HexUnescape stopped; for example, "a%41" gives "aA". An empty input leaves
        /// Back null.
        /// </summary>
        [Declared]
        public ScriptObject decodeURI(ScriptObject URIVal) {
            var URI = Evaluate.GetString(URIVal);
            string Back = null;
            int i;
            for (i = 0; i < URI.Length; i++) {
                if (URI[i] == '%') {
                    Back += Uri.HexUnescape(URI, ref i);
                    i--;
                }
                else {
                    Back += URI[i];
                }
            }
            return new StringObject(Back, engine);
        }

        /// <summary>
        /// Keeps only letters, digits and ! ' ( ) * - . ^ ~ unchanged. Reserved characters such as
        /// '/', '?' and '&amp;' are escaped too, so "a/b" becomes "a%2Fb". Characters above 255 are
        /// written as UTF-8 bytes, as in encodeURI.
        /// </summary>
        [Declared]
        public ScriptObject encodeURIComponent(ScriptObject URIVal) {
            var URI = Evaluate.GetString(URIVal);
            string Back = null;
            int c = 0;
            bool ok = false;
            int i;

            for (i = 0; i < URI.Length; i++) {
                ok = true;
                c = URI[i];
                if (c == '!') {
                    ok = false;
                }
                if (c == '^') {
                    ok = false;
                }
                if (c == '~') {
                    ok = false;
                }
                if (c >= '\'' && c <= '*') {
                    ok = false;
                }
                if (c >= '-' && c <= '.') {
                    ok = false;
                }
                if (c >= '0' && c <= '9') {
                    ok = false;
                }
                if (c >= 'A' && c <= 'Z') {
                    ok = false;
                }
                if (c >= 'a' && c <= 'z') {
                    ok = false;
                }
                if (ok && c > 255) {
                    string Ch = char.IsSurrogatePair(URI, i) ? URI.Substring(i++, 2) : URI[i].ToString();
                    foreach (byte b in System.Text.Encoding.UTF8.GetBytes(Ch)) {
                        Back += Uri.HexEscape((char) b);
                    }
                }
                else if (ok) {
                    Back += Uri.HexEscape(URI[i]);
                }
                else {
                    Back += URI[i].ToString();
                }
            }
            return new StringObject(Back, engine);
        }

        /// <summary>
        /// Decoding is the same for both forms, since decodeURI restores every escape it finds.
        /// </summary>
        [Declared]
        public ScriptObject decodeURIComponent(ScriptObject NewURI) {
            return decodeURI(NewURI);
        }

        [Declared]
        public ScriptObject alert(ScriptObject Message) {
            string Text;
            if (Message == null) {
                Text = "null";
            }
            else {
                Text = Evaluate.GetString(Message);
            }
            if (AlertHandler != null) {
                AlertHandler.Invoke(Text);
            }

            return engine.global.undefined;
        }

        [Declared]
        public ScriptObject confirm(ScriptObject Message) {
            string Text;
            if (Message == null) {
                Text = "null";
            }
            else {
                Text = Evaluate.GetString(Message);
            }
            // Without a confirm handler the answer is false.
            bool IsOk = false;
            if (ConfirmHandler != null) {
                IsOk = ConfirmHandler.Invoke(Text);
            }
            return new BooleanObject(IsOk, engine);
        }

        [Declared]
        public ScriptObject prompt(ScriptObject Message, ScriptObject DefaultValue) {
            string Text;
            // The default stays null when none is given; without a prompt handler the result wraps
            // a null string.
            string Default = null;
            if (Message == null) {
                Text = "null";
            }
            else {
                Text = Evaluate.GetString(Message);
            }
            if (DefaultValue != null) {
                Default = Evaluate.GetString(DefaultValue);
            }
            string Output = null;
            if (PromptHandler != null) {
                Output = PromptHandler.Invoke(Text, Default);
            }

            return new StringObject(Output, engine);
        }

        [Declared]
        public ScriptObject escape(ScriptObject Val) {
            return encodeURIComponent(Val);
        }

        [Declared]
        public ScriptObject unescape(ScriptObject Val) {
            return decodeURIComponent(Val);
        }
    }
}
