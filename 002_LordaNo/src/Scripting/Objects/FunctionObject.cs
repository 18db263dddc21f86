/*
 * Represents a script-callable function whose body is either a parsed script Block or a reflected
 * MethodInfo, and runs that body through apply. Each constructor fills Body, Parameters,
 * ParamString and Length. Parameters holds name strings for script bodies and ParameterInfo
 * objects for reflected ones. The static Function builds a function from source text at run time.
 * apply takes one of three paths: built-in methods marked Declared, script blocks run in a fresh
 * RunBlock, or foreign methods whose arguments are converted first. apply reads the public
 * CurrentRunBlock as the parent scope, as the first argument to Declared constructors and as the
 * block whose Return flow it clears, so it has to hold the caller's block before a call.
 */
using System;
using System.Reflection;
using LordaNo.Scripting.Objects.Errors;
using LordaNo.Scripting.Blocks;
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Objects {
    public sealed class FunctionObject: ObjectBase {
        /// <summary>
        /// Holds a Block for script functions, a MethodInfo for reflected ones, or null when
        /// neither was given; toString, InBuilt, IsBlockFunction and apply all branch on its
        /// runtime type.
        /// </summary>
        private object Body;

        /// <summary>
        /// Stays -1 until a line number is supplied; it is passed into the error objects that apply
        /// raises.
        /// </summary>
        private int MyLineNumber = -1;

        /// <summary>
        /// Holds string names for script bodies and ParameterInfo objects for reflected methods;
        /// apply casts the entries according to its branch, so the two kinds must not be mixed in
        /// one function.
        /// </summary>
        private object[] Parameters;
        public RunBlock CurrentRunBlock;

        /// <summary>
        /// When true, a reflected method takes the converting path in apply instead of the Declared
        /// path.
        /// </summary>
        private bool Foreign;
        private bool MyCanConstruct;
        /// <summary>
        /// When true, apply refuses to run the function unless the engine's AllowScriptId is set.
        /// </summary>
        private bool MyHasScriptId;
        private string MyName;
        /// <summary>
        /// Comma-joined parameter names shown by toString; the block constructor leaves it null
        /// when the brackets are empty.
        /// </summary>
        private string ParamString;
        private ScriptObject MyPrototype;
        /// <summary>
        /// Count reported by length; for reflected methods it also counts a RunBlock parameter.
        /// </summary>
        private int Length;
        /// <summary>
        /// Instance used as the target for non-static foreign methods; when it is null, the value
        /// behind thisArg is used instead.
        /// </summary>
        public object Owner;
        private string MyHelpfulName;

        /// <summary>
        /// Builds a script function from parsed parameter brackets and a body block. Each bracket
        /// element is read as a ScriptElement name, so (a, b) gives Parameters ["a","b"],
        /// ParamString "a,b" and Length 2. The prototype is a new Prototype linked to this
        /// function.
        /// </summary>
        public FunctionObject(string NewName,
            BracketBlock NewParameters, Block FunctionBlock, Engine NewEngine):
            base("Function", NewEngine)
        {

            MyName = NewName;
            int i;

            var Names = new string[NewParameters.Count];

            for (i = 0; i < NewParameters.Count; i++)
            {
                Names[i] = ((ScriptElement) NewParameters.Element(i)).Value;
                ParamString += Names[i];
                if (i < NewParameters.Count - 1)
                {
                    ParamString += ",";
                }
            }
            Length = NewParameters.Count;
            Body = FunctionBlock;
            Parameters = Names;
            MyPrototype = new Prototype(NewName, this);
            defined = true;
        }

        /// <summary>
        /// Builds a function from name strings, where one entry may hold several comma-separated
        /// names. For example, ("a, b", "c") joins to "a, b,c", loses its spaces to become "a,b,c"
        /// and splits into three names. With no names at all, Split yields one empty entry, so
        /// Length is 1.
        /// </summary>
        public FunctionObject(string NewName, Engine NewEngine, params string[] NewParameters): base("Function", NewEngine)
        {
		
            MyName = NewName;
            string P;
            int i;

            P = string.Empty;
            for (i = 0; i < NewParameters.Length; i++)
            {
                P += NewParameters[i];
                if (i < NewParameters.Length - 1)
                {
                    P += ",";
                }
            }
            P = P.Replace(" ", string.Empty);
            P = P.Replace(",,", ",");

            ParamString = P;
            Parameters = P.Split(',');
            Length = Parameters.Length;
            defined = true;
            MyPrototype = new Prototype(NewName, engine);
        }

        /// <summary>
        /// Creates a function with no body or parameters that carries only a name for messages and
        /// a line number; its prototype is the engine's Null object.
        /// </summary>
        public FunctionObject(Engine NewEngine, string NewHelpfulName, int NewLineNumber): base("Function", NewEngine)
        {
            MyHelpfulName = NewHelpfulName;
            MyLineNumber = NewLineNumber;
            MyPrototype = NewEngine.global.Null;
            defined = true;
            Length = 0;
        }


        /// <summary>
        /// Wraps a reflected method. Parameters of type RunBlock are left out of ParamString but
        /// are kept in Parameters and counted in Length.
        /// </summary>
        public FunctionObject(MemberInfo MI, Prototype NewPrototype, Engine NewEngine,
            bool NewForeign,
            bool NewHasScriptId): base("Function", NewEngine)
        {
            MyHasScriptId = NewHasScriptId;

            MyName = MI.Name;
            Body = MI;

            // MI must be a MethodInfo even though it is typed as MemberInfo; any other member kind
            // throws InvalidCastException here.
            Parameters = ((MethodInfo) MI).GetParameters();

            int i;
            for (i = 0; i < Parameters.Length; i++)
            {
                if (((ParameterInfo) Parameters[i]).ParameterType != typeof (RunBlock))
                {
                    ParamString += ((ParameterInfo) Parameters[i]).Name;
                    if (i < Parameters.Length - 1)
                    {
                        ParamString += ",";
                    }
                }
            }
            MyPrototype = NewPrototype;
            defined = true;
            Foreign = NewForeign;
            Length = Parameters.Length;
        }

        /// <summary>
        /// Wraps a reflected method as foreign, with the Null prototype; unlike the constructor
        /// above, it leaves ParamString null.
        /// </summary>
        public FunctionObject(MethodInfo MI, Engine NewEngine) : base("Function", NewEngine)
        {
            MyPrototype = NewEngine.global.Null;

            MyName = MI.Name;
            Body = MI;
            Parameters = MI.GetParameters();
            Length = Parameters.Length;
            Foreign = true;
            defined = true;
        }

        /// <summary>
        /// Sets only the name and prototype; Body, Parameters and defined are not assigned here.
        /// </summary>
        public FunctionObject(string NewName, Prototype NewPrototype, Engine NewEngine) : base("Function", NewEngine)
        {
            MyName = NewName;
            MyPrototype = NewPrototype;
        }

        public bool HasScriptId
        {
            get { return MyHasScriptId; }
            set { MyHasScriptId = value; }
        }

        public bool IsConstructor
        {
            get { return MyCanConstruct; }
            set { MyCanConstruct = value; }
        }

        public bool IsBlockFunction
        {
            get { return Body is Block; }
        }

        /// <summary>
        /// Script-visible Function constructor: the caller's run block definition is cast to Nest
        /// and handed to the overload below.
        /// </summary>
        [Declared(DeclaredTypes.Constructor)]
        public static ScriptObject Function(RunBlock RB, string NewHelpfulName, int NewLineNumber,
            params ScriptObject[] NewParameters)
        {
            return Function((Nest)RB.BlockDef, NewHelpfulName, NewLineNumber, NewParameters);
        }

        /// <summary>
        /// Every argument must be a string object. The last one is the body source, parsed into a
        /// new Block with a trailing line break added; the others are parameter names. For example,
        /// ("a", "b", "return a+b") gives names a and b plus a parsed body. With no arguments, the
        /// block stays empty.
        /// </summary>
        public static ScriptObject Function(Nest RB, string NewHelpfulName, int NewLineNumber,
            params ScriptObject[] NewParameters)
        {
            int i;
            var FB = new Block(RB, RB.engine, NewHelpfulName, NewLineNumber);

            if (NewParameters.Length > 0)
            {
                for (i = 0; i < NewParameters.Length; i++)
                {
                    if (!(NewParameters[i] is StringObject))
                    {
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBadParameter"), RB.engine));
                    }
                }

                Parse.Script(FB, NewParameters[NewParameters.Length - 1].GetValue() + "\r\n", false, "Function");
            }

            // Math.Max keeps the length at zero when there are no arguments, where Length - 1
            // would be -1.
            var Names = new string[Math.Max(NewParameters.Length - 1, 0)];

            if (NewParameters.Length > 1)
            {
                for (i = 0; i < NewParameters.Length - 1; i++)
                {
                    Names[i] = (string) NewParameters[i].GetValue();
                }
            }
            // The string constructor supplies the names and prototype; Body is then replaced with
            // the parsed block.
            var F = new FunctionObject(string.Empty, RB.engine, Names);
            F.Body = FB;
            F.defined = true;
            F.HelpfulName = NewHelpfulName;
            F.LineNumber = NewLineNumber;
            return F;
        }

        public string HelpfulName
        {
            get { return MyHelpfulName; }
            set { MyHelpfulName = value; }
        }

        public int LineNumber
        {
            get { return MyLineNumber; }
            set { MyLineNumber = value; }
        }

        /// <summary>
        /// Only a Nest body has brackets to fix; a MethodInfo body or a null body is left alone.
        /// </summary>
        public override void FixBrackets()
        {
            if ((Body != null))
            {
                if (Body is Nest)
                {
                    ((Nest) Body).FixBrackets();
                }
            }
        }

        [Declared]
        public override ScriptObject prototype
        {
            get { return MyPrototype; }
        }

        /// <summary>
        /// Replaces the body with a block and clears Parameters, so apply binds no named
        /// parameters; the values still reach the block through "arguments".
        /// </summary>
        public void SetBody(Block B)
        {
            Body = B;
            Parameters = new object[0];
        }

        /// <summary>
        /// True for any reflected body, whether foreign or not.
        /// </summary>
        public bool InBuilt
        {
            get { return Body is MethodInfo; }
        }


        /// <summary>
        /// Produces "function name(params){body}" text. An empty ParamString shows as
        /// "[parameters]", a reflected body as "[script]", and a block body is placed after a line
        /// break. For example, name f with ParamString "a,b" and a block body gives "function
        /// f(a,b){\r\n" followed by the block's text and "}".
        /// </summary>
        [Declared]
        public override ScriptObject toString()
        {
            var S = new StringObject(engine);

            string temp = null;
            if (defined)
            {
                temp = "function " + MyName + "(";
                if (ParamString != null && ParamString.Length == 0)
                {
                    temp += "[parameters]";
                }
                else
                {
                    temp += ParamString;
                }
                temp += "){";
                if (Body is MethodInfo)
                {
                    temp += "[script]";
                }
                else if ((Body != null))
                {
                    temp += "\r\n" + Body.ToString() + "";
                }
                temp += "}";
            }
            else
            {
                temp = "undefined function";
            }
            S.SetValue(temp);
            return S;
        }

        /// <summary>
        /// Gives the same body text as toString without the header or braces; a defined function
        /// with a null body returns null.
        /// </summary>
        public string ToInnerString()
        {
            string temp = null;
            if (defined)
            {
                if (Body is MethodInfo)
                {
                    temp += "[script]";
                }
                else if ((Body != null))
                {
                    temp += Body.ToString() + "";
                }
            }
            else
            {
                temp = "undefined function";
            }
            return temp;
        }

        [Declared]
        public ScriptObject apply(ScriptObject thisArg, ScriptObject[] argArray)
        {
            // A function flagged with a script id is rejected before any body runs unless the
            // engine allows script ids.
            if (HasScriptId)
            {
                if (!engine.AllowScriptId)
                {
                    throw new ErrorException(new ErrorObject(
                        new LangText("~ErrorScriptIdInGeneral," + MyName), HelpfulName, LineNumber, engine));
                }
            }

            // Stays undefined when no branch assigns it, for example for a reflected method that
            // lacks a Declared attribute.
            ScriptObject result = engine.global.undefined;

            try
            {
                if (Body is MethodInfo && !Foreign)
                {
                    var MI = (MethodInfo) Body;
                    object[] T;
                    T = MI.GetCustomAttributes(typeof (Declared), true);
                    if (T != null)
                    {
                        if (T.Length > 0)
                        {
                            // Declared constructors take the current run block as their first
                            // argument, and their result is initialised with that block.
                            if (((Declared) T[0]).DeclaredType == DeclaredTypes.Constructor)
                            {
                                object[] args;
                                args = GetArgs(MI, argArray, true);

                                result = (ScriptObject) MI.Invoke(MI.DeclaringType, args);
                                result.initialise(CurrentRunBlock);
                            }
                            else
                            {
                                object[] args;
                                args = GetArgs(MI, argArray, false);

                                // With no this (null or the engine's Null), static methods are
                                // invoked directly, and instance methods run on the engine's
                                // global object for the declaring type.
                                if ((object) thisArg == engine.global.Null || thisArg == null)
                                {
                                    if (MI.IsStatic)
                                    {
                                        result = Evaluate.ToScriptObject(MI.Invoke(MI.DeclaringType, args), engine);
                                    }
                                    else
                                    {
                                        result = Evaluate.ToScriptObject(
                                            MI.Invoke(engine.GetGlobalObject(MI.DeclaringType), args), engine);
                                    }
                                }
                                else
                                {
                                    // A FunctionObject used as this receives the caller's run
                                    // block, so its own call or apply sees the same scope.
                                    if (thisArg is FunctionObject) {
                            ((FunctionObject) (object) thisArg).CurrentRunBlock = CurrentRunBlock;
                                    }

                                    result = Evaluate.ToScriptObject(MI.Invoke(thisArg, args), engine);
                                }

                                if (CurrentRunBlock != null)
                                {
                                    result.initialise(CurrentRunBlock);
                                }
                            }
                        }
                    }
                }
                else if (Body is Block)
                {
                    // Script path: a new RunBlock built from the body and the caller's block holds
                    // this, each named parameter, and arguments. For example, parameters (a, b)
                    // called with one value bind a to that value and b to undefined. Called with
                    // three values, the third is reachable only through arguments.
                    var RB = new RunBlock((Block) Body, CurrentRunBlock);

                    // The engine's Null as thisArg leaves "this" unbound in the new block.
                    if ((object) thisArg != engine.global.Null)
                    {
                        RB.Set("this", thisArg);
                    }
                    if (argArray == null)
                    {
                        argArray = new ScriptObject[0];
                    }
                    int i;
                    for (i = 0; i < Parameters.Length; i++)
                    {
                        if (i < argArray.Length)
                        {
                            RB.Set((string) Parameters[i], argArray[i]);
                        }
                        else
                        {
                            RB.Set((string) Parameters[i], engine.global.undefined);
                        }
                    }
                    var AO = new ArrayObject(engine);
                    for (i = 0; i < argArray.Length; i++)
                    {
                        AO.push(argArray[i]);
                    }
                    RB.Set("arguments", AO);

                    result = Evaluate.RunNewBlock((Nest)(Block)Body, RB);

                    RB.Dispose();
                }
                else if (Foreign)
                {
                    // The foreign path requires exactly one argument per reflected parameter;
                    // otherwise it raises a bad-parameters error that names the function.
                    if (argArray.Length != Parameters.Length)
                    {
                        throw new ErrorException(new ErrorObject(
                            new LangText("~ErrorBadParameters," + MyName), HelpfulName, LineNumber, engine));
                    }

                    var PassMe = new object[argArray.Length];
                    var PTYPES = new ParameterInfo[Parameters.Length];

                    
                    for (int i = 0; i < PTYPES.Length; i++) {
                        PTYPES[i] = (ParameterInfo) Parameters[i];
                    }

                    bool Success = true;

                    int j;
                    for (j = 0; j < argArray.Length; j++) {
                        // Each script value is first converted toward its parameter's type by
                        // Evaluate.FromScriptObject.
                        PassMe[j] = Evaluate.FromScriptObject(argArray[j], PTYPES[j].ParameterType);
                    }

                    var MI = (MethodInfo) Body;
                    Success = true;
                    int do_idx;
                    // Non-null values that still have another type go through Convert.ChangeType
                    // when they are IConvertible, so a double 2.0 meeting an int parameter becomes
                    // 2. A failed conversion sets Success to false and ends the loop by moving
                    // do_idx to the end.
                    for (do_idx = 0; do_idx < PTYPES.Length; do_idx++) {
                        if (PassMe[do_idx]!=null) {
                            if (PTYPES[do_idx].ParameterType != PassMe[do_idx].GetType()) {
                                try {
                                    if (PassMe[do_idx] is IConvertible) {
                                        PassMe[do_idx] = Convert.ChangeType(PassMe[do_idx], PTYPES[do_idx].ParameterType);
                                    }
                                } catch (Exception e) {
                                    Tools.WriteLine("Foriegn Param Conversion Error!\r\n" + e);
                                    Success = false;
                                    do_idx = PTYPES.Length;
                                }
                            }
                        }
                    }


                    if (Success)
                    {
                        // Static methods ignore the target; instance methods run on Owner when it
                        // is set, otherwise on the value behind thisArg.
                        if (MI.IsStatic)
                        {
                            result = Evaluate.ToScriptObject(MI.Invoke(MI.DeclaringType, PassMe), engine);
                        }
                        else
                        {
                            if (Owner != null)
                            {
                                result = Evaluate.ToScriptObject(MI.Invoke(Owner, PassMe), engine);
                            }
                            else
                            {
                                result = Evaluate.ToScriptObject(MI.Invoke(thisArg.GetValue(), PassMe), engine);
                            }
                        }
                    }
                    else
                    {
                        throw new ErrorException(new ErrorObject(
                            new LangText("~ErrorBadParameters," + MyName), engine));
                    }
                }

                // A Return flow left on the caller's run block is reset to None after the call, so
                // it does not carry past this function.
                if (CurrentRunBlock != null)
                {
                    if (CurrentRunBlock.Flow.FlowType == FlowTypes.Return)
                    {
                        CurrentRunBlock.Flow = new ProgramFlow(FlowTypes.None);
                    }
                }
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps an exception thrown inside the invoked method; the innermost
                // exception's message becomes the text of the script error.
                Tools.WriteLine(e);
                Exception ex = e;
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                throw new ErrorException(new ErrorObject(
                    new LangText("~ErrorFunctionFailed," + MyName + "," + ex.Message), engine));
            }
            catch (TargetException e)
            {
                // A TargetException, such as a missing target for an instance method, is reported
                // the same way through its innermost message.
                Exception ex = e;
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                throw new ErrorException(new ErrorObject(
                    new LangText("~ErrorFunctionFailed," + MyName + "," + ex.Message), engine));
            }
            catch (System.Threading.ThreadAbortException e)
            {
                // Abort and null-reference failures are also turned into a function-failed script
                // error that names the function.
                throw new ErrorException(new ErrorObject(
                        new LangText("~ErrorFunctionFailed," + MyName + "," + e.Message), engine));
            }
            catch (NullReferenceException e)
            {
                Tools.WriteLine(e);
                throw new ErrorException(new ErrorObject(
                    new LangText("~ErrorFunctionFailed," + MyName + "," + e.Message), engine));
            }

            return result;
        }

        /// <summary>
        /// Maps script arguments onto a built-in method's parameter list. With AddRB, slot 0 gets
        /// CurrentRunBlock and the script arguments shift one place right. Slots before the last
        /// are filled in order, or with undefined once the arguments run out. The last slot either
        /// collects the remaining arguments as an array or takes a single argument. Example:
        /// parameters (RunBlock, a, b) with AddRB and one argument x give [block, x, undefined].
        /// </summary>
        private object[] GetArgs(MethodInfo M, ScriptObject[] argArray, bool AddRB)
        {
            int TargetLength = M.GetParameters().Length;
            int start = 0;
            string s = null;
            ParameterInfo[] PI = M.GetParameters();

            var args = new object[PI.Length];

            if (AddRB)
            {
                start = 1;
                args[0] = CurrentRunBlock;
            }

            int i;
            for (i = start; i < TargetLength - 1; i++)
            {
                if (i - start < argArray.Length)
                {
                    args[i] = argArray[i - start];
                }
                else
                {
                    args[i] = engine.global.undefined;
                }
            }

            if (TargetLength - start > 0)
            {
                if (PI[PI.Length - 1].ParameterType.IsArray)
                {
                    // The remaining argument count: for 3 parameters with start 1 and 5 arguments,
                    // 5 - 3 + 1 + 1 = 4 arguments go into the array. With fewer arguments it is empty.
                    int SubLength = Math.Max(0, argArray.Length - args.Length + 1 + start);
                    var ReplaceMe = new ScriptObject[SubLength];

                    s = "\t Sub: " + ReplaceMe.Length + "\r\n";
                    for (i = 0; i < ReplaceMe.Length; i++)
                    {
                        // Array elements start at argArray index PI.Length - 1 - start, the first
                        // argument not placed in a fixed slot.
                        ReplaceMe[i] = argArray[PI.Length - 1 + i - start];
                        s += "\t" + ReplaceMe[i].className + "=" + ReplaceMe[i] + "\r\n";
                    }
                    args[PI.Length - 1] = ReplaceMe;
                }
                else
                {
                    // The last fixed parameter takes argument PI.Length - 1 - start if the caller
                    // passed that many, otherwise undefined.
                    if (PI.Length - 1 < argArray.Length + start)
                    {
                        args[PI.Length - 1] = argArray[PI.Length - 1 - start];
                    }
                    else
                    {
                        args[PI.Length - 1] = engine.global.undefined;
                    }
                }
            }

            return args;
        }

        /// <summary>
        /// The params array is handed to apply as the argument array, so call(t, x, y) and apply(t,
        /// [x, y]) take the same path.
        /// </summary>
        [Declared]
        public ScriptObject call(ScriptObject thisArg,
            params ScriptObject[] argArray)
        {
            return apply(thisArg, argArray);
        }

        [Declared]
        public ScriptObject length
        {
            // A new NumberObject is built from Length on each read.
            get { return new NumberObject((object) Length, engine); }
        }

        public override object GetValue()
        {
            return this;
        }
    }
}
