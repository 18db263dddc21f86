/*
 * Interprets parsed script blocks. RunNewBlock walks a Nest element by element and dispatches each
 * one by its runtime class name to SetVariable or to a Run*Block method. Expression evaluates
 * value nests left to right, with FollowChain resolving names, members, calls and indexes. Break,
 * continue and return travel up through RB.Flow: each block stops at the first flow that is set,
 * and loops and switches clear the flows that belong to them. Errors travel as ErrorException, and
 * each catch on the way out fills in only a blank line number or name. Static counters shared by
 * all callers drive a timeout that Expression checks.
 */
using System;
using LordaNo.Scripting.Objects;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Scripting
{
    /// <summary>
    /// This class handles all evaluation of the javascript, it calls the expression class and sets variables and if statements.
    /// </summary>
	public sealed class Evaluate
	{
        /// <summary>
        /// Depth of nested calls to the two-argument RunNewBlock. Zero means no script is running,
        /// and then StartFreeze, EndFreeze and CheckTimeout do nothing. Only the outermost call,
        /// taking the depth from 0 to 1, resets StartEvaluate, so a nested block shares its
        /// caller's time budget.
        /// </summary>
        private static int Evaluating = 0;
        /// <summary>
        /// Timeout in seconds. It is read from the ScriptTimeout setting, with 10 as the fallback,
        /// when the type is first used and again by UpdateTimeout. A value of zero or less switches
        /// timing off entirely.
        /// </summary>
        private static int MyTimeout = SoftwareSettings.GetInteger("ScriptTimeout", 10);
        /// <summary>
        /// Moment the outermost evaluation began, moved forward by EndFreeze to discount a pause;
        /// CheckTimeout measures elapsed time from here.
        /// </summary>
        private static DateTime StartEvaluate;
        /// <summary>
        /// Each constant equals a block class's name as returned by GetType().Name, which is what
        /// the dispatch switch in RunNewBlock compares against. A renamed or derived block class no
        /// longer matches and falls to the bad-script error.
        /// </summary>
        private const string VariableDeclaration = "VariableDeclaration";
        private const string UnknownBlock = "UnknownBlock";
        private const string IfElseBlock = "IfElseBlock";
        private const string WhileBlock = "WhileBlock";
        private const string DoBlock = "DoBlock";
        private const string ForBlock = "ForBlock";
        private const string TryCatchBlock = "TryCatchBlock";
        private const string ThrowBlock = "ThrowBlock";
        private const string SwitchBlock = "SwitchBlock";
        private const string WithBlock = "WithBlock";
        private const string ContinueBlock = "ContinueBlock";
        private const string BreakBlock = "BreakBlock";
        private const string ReturnBlock = "ReturnBlock";
        private const string Block = "Block";
        private const string BlockBase = "BlockBase";
        /// <summary>
        /// Every member is static, so the class is never instantiated.
        /// </summary>
        private Evaluate()
        {
        }
        /// <summary>
        /// This runs a new block of code from start to finish.
        /// </summary>
        /// <param name="B">The block or nest block to run</param>
        /// <param name="RB">The current running block</param>
        /// <returns>The assigned value for continue, break and return statements.</returns>
        public static ScriptObject RunNewBlock(Nest B, RunBlock RB)
        {
            ScriptObject Return = null;
            // Only the outermost entry starts the clock, and a nested block inherits the running
            // start time. With the timeout off, StartEvaluate is left unchanged.
            if (Evaluating == 0 && MyTimeout > 0)
            {
                StartEvaluate = DateTime.Now;
            }
            Evaluating++;
            try
            {
                // Runs the whole nest, from element 0 to Count - 1. An empty nest gives Finish -1,
                // so the loop does not run and undefined is returned.
                Return = RunNewBlock(B, RB, 0, B.Count - 1);
            }
            catch (Exception ex)
            {
                // The depth is lowered before rethrowing, so an error still leaves the counter
                // balanced and the next outermost run restarts the clock.
                Evaluating--;
                throw ex;
            }
            Evaluating--;
            return Return;
        }
        /// <summary>
        /// Re-reads the ScriptTimeout setting. The new value applies from the next CheckTimeout,
        /// including one inside an evaluation that is already running.
        /// </summary>
        public static void UpdateTimeout()
        {
            MyTimeout = SoftwareSettings.GetInteger("ScriptTimeout", 10);
        }

        /// <summary>
        /// Set by StartFreeze and read by EndFreeze.
        /// </summary>
        private static DateTime FreezeTime;
        /// <summary>
        /// Records when a pause began, for example while the host waits on the user. It only has an
        /// effect while an evaluation is running and the timeout is above zero.
        /// </summary>
        public static void StartFreeze()
        {
            if (Evaluating != 0 && MyTimeout > 0)
            {
                FreezeTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Ends a pause begun by StartFreeze by moving StartEvaluate so that the time used before
        /// the pause is kept and at most 2 seconds of the pause count against the timeout. Example:
        /// evaluation started at T, was frozen at T+4 and ended at T+30. Then seconds is 4, elapsed
        /// is 26 capped to 2, and StartEvaluate becomes now minus 6, so 6 seconds count as used.
        /// </summary>
        public static void EndFreeze()
        {
            if (Evaluating != 0 && MyTimeout > 0)
            {
                // Time run before the pause; it survives the reset of StartEvaluate below.
                TimeSpan TS = FreezeTime - StartEvaluate;
                double seconds = TS.TotalSeconds;
                double elapsed = (DateTime.Now - FreezeTime).TotalSeconds;
                // The cap means a long wait on the host charges the script at most 2 seconds,
                // while a shorter pause is charged in full.
                if (elapsed > 2)
                {
                    elapsed = 2;
                }
                StartEvaluate = DateTime.Now.AddSeconds(- seconds - elapsed);
            }
        }
        /// <summary>
        /// Throws the localized script-timeout error once more than MyTimeout seconds have passed
        /// since StartEvaluate. Nothing is checked while no evaluation is running or when the
        /// timeout is zero or less.
        /// </summary>
        private static void CheckTimeout(Engine engine)
        {
            // Expression calls this on every evaluation, so any loop whose condition or body
            // evaluates an expression is checked on each pass. The thrown error is an
            // ErrorException, so a script try/catch can catch it like any other error.
            if (Evaluating != 0 && MyTimeout > 0)
            {
                if ((DateTime.Now - StartEvaluate).TotalSeconds > MyTimeout)
                {
                    throw new ErrorException(
                        new ErrorObject(
                            new LangText("~ErrorScriptTimeout"),
                        engine));
                }
            }
        }
        /// <summary>
        /// This runs a new block of code from start to finish. 
        /// </summary>
        /// <param name="B">The block or nest block to run</param>
        /// <param name="RB">The current running block</param>
        /// <param name="Start">The point to start from in the nest block</param>
        /// <param name="Finish">The point to finish at in the nest block</param>
        /// <returns>The assigned value for continue, break and return statements.</returns>
        public static ScriptObject RunNewBlock(Nest B, RunBlock RB,int Start,int Finish)
        {
            // Runs elements Start through Finish of B, both inclusive, in RB's scope. Callers use
            // this range form to run single parts of a for bracket, for example 0 to 0 for the
            // initialiser.
            try
            {
                // When RB carries a with object, it is logged through Tools.WriteLine before the
                // elements run.
                if (RB.With != null)
                {
                    Tools.WriteLine("With : " + RB.With);
                }
                for (int i = Start; i <= Finish; i++)
                {
                    object O = B.Element(i);
                    // Dispatch is by the element's class name string, matched against the
                    // constants above, not by type tests.
                    switch (O.GetType().Name)
                    {
                        case VariableDeclaration:
                            SetVariable((VariableDeclaration)O, RB);
                            break;
                        case UnknownBlock:
                            RunUnknownBlock((UnknownBlock)O, RB);
                            break;
                        case IfElseBlock:
                            RunIfElseBlock((IfElseBlock)O, RB);
                            break;
                        case WhileBlock:
                            RunWhileBlock((WhileBlock)O, RB);
                            break;
                        case DoBlock:
                            RunDoBlock((DoBlock)O, RB);
                            break;
                        case ForBlock:
                            RunForBlock((ForBlock)O, RB);
                            break;
                        case TryCatchBlock:
                            RunTryCatchBlock((TryCatchBlock)O, RB);
                            break;
                        case ThrowBlock:
                            RunThrowBlock((ThrowBlock)O, RB);
                            break;
                        case SwitchBlock:
                            RunSwitchBlock((SwitchBlock)O, RB);
                            break;
                        case WithBlock:
                            RunWithBlock((WithBlock)O, RB);
                            break;
                        case ContinueBlock:
                            // Continue and break only record the flow with its label. The check
                            // after this switch then returns, leaving RB.Flow for the enclosing
                            // loop or switch to read and clear.
                            RB.Flow = new ProgramFlow(FlowTypes.Continue, ((ContinueBlock)O).Label);
                            break;
                        case BreakBlock:
                            RB.Flow = new ProgramFlow(FlowTypes.Break, ((BreakBlock)O).Label);
                            break;
                        case ReturnBlock:
                            // The return value is evaluated now in RB and carried in the flow; the
                            // check after the switch returns it.
                            RB.Flow = new ProgramFlow(Expression(((ReturnBlock)O).Value, RB));
                            break;
                        case Block:
                            {
                                // A braced block gets its own child RunBlock, a new scope that is
                                // disposed when done. Only a Return flow is copied up to RB; any
                                // other flow the child ends with is dropped with it.
                                RunBlock NewRunBlock = new RunBlock((LordaNo.Scripting.Blocks.Block)O, RB);
                                ScriptObject RetValue = RunNewBlock((Nest)O, NewRunBlock);
                                if (NewRunBlock.Flow.FlowType == FlowTypes.Return)
                                {
                                    RB.Flow = NewRunBlock.Flow;
                                    NewRunBlock.Dispose();
                                    return RetValue;
                                }
                                NewRunBlock.Dispose();
                            }
                            break;
                        case BlockBase:
                            // A BlockBase runs in RB itself, so its declarations land in the
                            // current scope and any flow it sets is already on RB.
                            ScriptObject RetValue1 = RunNewBlock((Nest)O, RB);
                            if (RB.Flow.FlowType == FlowTypes.Return)
                            {
                                return RetValue1;
                            }
                            break;
                        default:
                            // Any element whose class name has no case is logged and reported as a
                            // bad script.
                            Tools.WriteLine("*** Unknown Block Error *** " + O);
                            throw new ErrorException(
                                new ErrorObject(
                                new LangText("~ErrorBadScript"),
                        B.engine));
                    }
                    // After each element, a break, continue or return ends this block at once and
                    // the remaining elements are skipped. Break and continue give undefined;
                    // return gives its value.
                    switch (RB.Flow.FlowType)
                    {
                        case FlowTypes.Break:
                            return RB.engine.global.undefined;
                        case FlowTypes.Continue:
                            return RB.engine.global.undefined;
                        case FlowTypes.Return:
                            return RB.Flow.ReturnValue;
                    }
                }
            }
            catch (ErrorException ex)
            {
                // Fills in where the error happened only if no inner block already did so. Inner
                // catches run first, so the innermost known line number and name are kept. The
                // same pattern closes the other Run methods, SetVariable and NewObject.
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = B.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = B.HelpfulName; }
                }
                throw ex;
            }
            // Reached only when every element in the range ran with no flow set.
            return RB.engine.global.undefined;
        }
        /// <summary>
        /// This is a helper method, It retrieves a element from the nest at a point
        /// If it is not found it returns an empty element
        /// </summary>
        /// <param name="E">The nest block to find the element</param>
        /// <param name="i">The point to find</param>
        /// <returns>The element found</returns>
        public static object Element(Nest E, int i)
        {
            // An index at or past Count yields an Empty element rather than reading E, so callers
            // can look ahead past the end.
            if (i < E.Count)
            {
                return E.Element(i);
            }
            return new ScriptElement(ElementTypes.Empty);
        }
        /// <summary>
        /// This function loops through a Nest and runs an expression, this includes double quotes, single quotes, brackets and regular expressions.
        /// </summary>
        /// <param name="E">The nest to loop through evaluating</param>
        /// <param name="RB">The current running block</param>
        /// <returns>The result of the expression as a script object</returns>
        public static ScriptObject Expression(Nest E, RunBlock RB)
        {
            // Starts with an empty parent. Callers that need the assignment target use the
            // overload with ref Parent.
            ElementParent parent = new ElementParent();
            return Expression(E, ref parent, RB);
        }
        /// <summary>
        /// This function loops through a Nest and runs an expression, this includes double quotes, single quotes, brackets and regular expressions.
        /// </summary>
        /// <param name="E">The nest to loop through evaluating</param>
        /// <param name="RB">The current running block</param>
        /// <param name="Parent">A parent passed by reference that can be set, for things like delete and increment and assignment</param>
        /// <returns>The result of the expression as a script object</returns>
        public static ScriptObject Expression(Nest E, ref ElementParent Parent, RunBlock RB)
        {
            // Evaluates one nest strictly left to right, with no precedence inside it. Left holds
            // the running value, a binary operator waits in CurrentMathOperator until the next
            // value arrives, and a unary one waits in CurrentUnaryOperator. For 1 + 2 * 3 in one
            // nest, Left becomes 1, then 1 Plus 2, then that result Times 3. Grouping comes only
            // from inner nests, which are evaluated recursively.
            Engine engine = E.engine;
            // Checked once per nest, so deep or repeated evaluation keeps polling the timeout.
            CheckTimeout(engine);
            // A new expression is a nest of its own kind and is handled whole by NewObject.
            if (E is NewDeclaration)
            {
                return NewObject((NewDeclaration)E, RB);
            }
            // Left starts as undefined; its defined flag tells later steps whether a value has
            // been seen yet.
            ScriptObject Left = engine.global.undefined;
            ScriptObject Result = Left;
            ElementTypes CurrentMathOperator = ElementTypes.Empty;
            ElementTypes CurrentUnaryOperator = ElementTypes.Empty;
            ScriptElement SE= new ScriptElement(ElementTypes.Empty);
            bool Changed;
            for (int i = 0; i < E.Count; i++)
            {
                Changed = false;
                // An inner nest is evaluated as a value, then any members, calls or indexes after
                // it are followed. FollowChain leaves i on the last element it used, so the loop
                // increment moves past it.
                if (Element(E, i) is Nest)
                {
                    Result = Expression((Nest)Element(E, i), RB);
                    Changed = true;
                    i++;
                    Result = FollowChain(Result, E, ref i, ref Parent, RB);
                }
                else
                {
                    SE = (ScriptElement)Element(E, i);
                    // Literals become objects and may also be followed by a chain, so a string
                    // literal can take a member or a call.
                    if (SE.ElementType == ElementTypes.String ||
                        SE.ElementType == ElementTypes.Number ||
                        SE.ElementType == ElementTypes.Boolean)
                    {
                        Result = ElementToObject(SE, RB, engine);
                        i++;
                        Result = FollowChain(Result, E, ref i, ref Parent, RB);
                        Changed = true;
                    }
                    else
                    {
                        switch (SE.ElementType)
                        {
                            case ElementTypes.TypeOf:
                            case ElementTypes.Delete:
                            case ElementTypes.Void:
                                CurrentUnaryOperator = SE.ElementType;
                                break;
                            case ElementTypes.Increment:
                                // Postfix form: a value has already been read and no binary
                                // operator waits. The target in Parent is set to Left plus 1 while
                                // Left keeps the old value, so with i = 5, i++ writes 6 and the
                                // expression gives 5. Otherwise the operator is taken as prefix
                                // and applied to the next value.
                                if (Left.defined && CurrentMathOperator == ElementTypes.Empty)
                                {
                                    Parent.Set(Left.Operate(ElementTypes.Plus, new
                                        NumberObject((object)1, engine)), RB);
                                }
                                else if (CurrentUnaryOperator == ElementTypes.Empty)
                                {
                                    CurrentUnaryOperator = ElementTypes.PreIncrement;
                                }
                                else
                                {
                                    // A ++ met while another unary operator waits is only logged
                                    // and otherwise ignored.
                                    Tools.WriteLine("Unknown Increment");
                                }
                                break;
                            case ElementTypes.Decrement:
                                // Works the same way as increment, adding -1 with Plus: with i =
                                // 5, i-- writes 4 and gives 5.
                                if (Left.defined && CurrentMathOperator == ElementTypes.Empty)
                                {
                                    Parent.Set(Left.Operate(ElementTypes.Plus, new
                                        NumberObject((object)-1, engine)), RB);
                                }
                                else if (CurrentUnaryOperator == ElementTypes.Empty)
                                {
                                    CurrentUnaryOperator = ElementTypes.PreDecrement;
                                }
                                else
                                {
                                    Tools.WriteLine("Unknown Decrement");
                                }
                                break;
                            case ElementTypes.Minus:
                            case ElementTypes.LogicalNot:
                            case ElementTypes.Not:
                                CurrentUnaryOperator = SE.ElementType;
                                break;
                            case ElementTypes.Unknown:
                                // A bare name: FollowChain looks it up and follows whatever chain
                                // comes after it.
                                Result = FollowChain(null, E, ref i, ref Parent, RB);
                                Changed = true;
                                break;
                            default:
                                // Any other element type is taken as a binary operator and waits
                                // for the next value.
                                CurrentMathOperator = SE.ElementType;
                                break;
                        }
                    }
                }
                // Changed means a value arrived in Result, and pending operators are applied to it
                // now.
                if (Changed)
                {
                    if (CurrentUnaryOperator != ElementTypes.Empty)
                    {
                        if (CurrentUnaryOperator == ElementTypes.Delete)
                        {
                            // delete yields whether Parent.Remove succeeded, as a boolean, rather
                            // than the value that was read.
                            Result = new BooleanObject(Parent.Remove(RB), engine);
                        }
                        else
                        {
                            Result = Result.Operate(CurrentUnaryOperator);
                        }
                        // Prefix ++ and -- write the new value back through Parent and also yield
                        // it: with i = 5, ++i writes 6 and gives 6.
                        if (CurrentUnaryOperator == ElementTypes.PreIncrement ||
                            CurrentUnaryOperator == ElementTypes.PreDecrement)
                        {
                            Parent.Set(Result, RB);
                        }
                        CurrentUnaryOperator = ElementTypes.Empty;
                    }

                    if (CurrentMathOperator == ElementTypes.Empty)
                    {
                        // Two values in a row with no operator between them are joined with Plus.
                        if (Left.defined)
                        {
                            Left = Left.Operate(ElementTypes.Plus, Result);
                        }
                        else
                        {
                            Left = Result;
                        }
                    }
                    else
                    {
                        // After a binary operator the result is no longer an assignable place, so
                        // Parent is reset. A target survives only when the nest is a single chain,
                        // which RunUnknownBlock relies on.
                        Left = Left.Operate(CurrentMathOperator, Result);
                        CurrentMathOperator = ElementTypes.Empty;
                        Parent = new ElementParent();
                    }
                    Left.initialise(RB);
                }
            }
            return Left;
        }
        /// <summary>
        /// Reads a chain of names, members, calls and indexes from the nest. With Start null,
        /// element i is a name such as "a.b.c": its first part is looked up in the with object,
        /// when that has it, or else in the run block, and each further part is read as a member.
        /// Otherwise Start is the value just read and i the element after it. Then a dot and name
        /// reads a member, a bracket calls the value with the object it was read from as this, and
        /// an array block reads an index or, for a non-number, a member. Parent is left naming the
        /// last variable, member or slot read, so assignment, ++ and delete can write to it. On
        /// return i is the last element used.
        /// </summary>
        private static ScriptObject FollowChain(ScriptObject Start, Nest E, ref int i, ref ElementParent Parent, RunBlock RB)
        {
            Engine engine = E.engine;
            ScriptObject Current = Start;
            ScriptObject This = engine.global.Null;
            if (Current == null)
            {
                // The name may carry dots. The first part decides the scope, with the with object
                // taking precedence when it has that property. The remaining parts are read as
                // members one by one, with This set to each owner.
                string[] Names = ((ScriptElement)E.Element(i)).Value.Split('.');
                if (RB.With != null && RB.With.hasProperty(Names[0]))
                {
                    This = RB.With;
                    Parent = new ElementParent(RB.With, Names[0]);
                    // PropertyValue unwraps a PropertyObject or LinkPropertyObject, so the name
                    // yields the value it holds rather than the property itself.
                    Current = PropertyValue(RB.With.getSubValue(Names[0], RB), RB.With);
                }
                else
                {
                    Parent = new ElementParent(null, Names[0]);
                    Current = PropertyValue(RB[Names[0]], null);
                }
                Current.initialise(RB);
                for (int n = 1; n < Names.Length; n++)
                {
                    This = Current;
                    Current = GetMember(Current, Names[n], ref Parent, RB);
                }
                // The name element is used up; i now points at the first element that may continue
                // the chain.
                i++;
            }
            else
            {
                // A chain that starts from an already computed value has no place to write to
                // until a member or index is read.
                Parent = new ElementParent();
            }
            while (i < E.Count)
            {
                object O = E.Element(i);
                if (O is BracketBlock)
                {
                    // Only a FunctionObject can be called; anything else raises a bad-function
                    // error with this nest's name and line.
                    if (!(Current is FunctionObject))
                    {
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBadFunction"), E.HelpfulName, E.LineNumber, engine));
                    }
                    FunctionObject FO = (FunctionObject)Current;
                    // The function's CurrentRunBlock is set to RB before the call. This is the
                    // object the function was read from, or Null for a bare call. After the call,
                    // the result has no owner and is not assignable.
                    FO.CurrentRunBlock = RB;
                    Current = FO.apply(This, BracketToObjects((BracketBlock)O, RB));
                    Current.initialise(RB);
                    This = engine.global.Null;
                    Parent = new ElementParent();
                }
                else if (O is ArrayBlock)
                {
                    // The index expression is evaluated in RB. A number on an enumerable reads a
                    // slot. Anything else, including a number on a non-enumerable object, is
                    // turned into a string and read as a member, so a["x"] reads the same as a.x.
                    ScriptObject Index = Expression((Nest)O, RB);
                    This = Current;
                    if (Index is NumberObject && Current.isEnumerable)
                    {
                        Parent = new ElementParent(Current, GetInt(Index));
                        Current = Current.GetValue(GetInt(Index));
                    }
                    else
                    {
                        Current = GetMember(Current, GetString(Index), ref Parent, RB);
                    }
                }
                else if (O is ScriptElement && (((ScriptElement)O).ElementType == ElementTypes.Dot || ((ScriptElement)O).ElementType == ElementTypes.Number && ((ScriptElement)O).Value == ".")
                    && i + 1 < E.Count && E.Element(i + 1) is ScriptElement && ((ScriptElement)E.Element(i + 1)).ElementType == ElementTypes.Unknown)
                {
                    // A dot may come as a Dot element or as a Number element holding "."; either
                    // must be followed by a name element. That name is consumed here and may
                    // itself hold further dots.
                    i++;
                    string[] Names = RemoveDot(((ScriptElement)E.Element(i)).Value).Split('.');
                    for (int n = 0; n < Names.Length; n++)
                    {
                        This = Current;
                        Current = GetMember(Current, Names[n], ref Parent, RB);
                    }
                }
                else
                {
                    // Any other element ends the chain and is left for the caller.
                    break;
                }
                i++;
            }
            // Steps back to the last element used, since the caller's loop increments i. Example:
            // for [a.b][(x)][+] starting at i = 0, the name leaves i at 1 and the call moves it to
            // 2. The + then breaks the loop, i becomes 1, and the caller's increment lands on + at
            // 2.
            i--;
            return Current;
        }
        /// <summary>
        /// Reads a named member of Owner, sets Parent to it, and gives a property its value.
        /// </summary>
        private static ScriptObject GetMember(ScriptObject Owner, string Name, ref ElementParent Parent, RunBlock RB)
        {
            // Parent is set before reading, so even a member that does not exist yet can be
            // assigned through it.
            Parent = new ElementParent(Owner, Name);
            ScriptObject Value = PropertyValue(Owner.getSubValue(Name, RB), Owner);
            Value.initialise(RB);
            return Value;
        }
        /// <summary>
        /// A property or link property read as a value gives what it holds; anything else is
        /// returned as it is.
        /// </summary>
        private static ScriptObject PropertyValue(ScriptObject Value, ScriptObject Owner)
        {
            // A PropertyObject is read with the owner object passed in; a LinkPropertyObject is
            // read with no owner.
            if (Value is PropertyObject)
            {
                return ((PropertyObject)Value).getPropertyValue(Owner);
            }
            if (Value is LinkPropertyObject)
            {
                return ((LinkPropertyObject)Value).getPropertyValue();
            }
            return Value;
        }
        /// <summary>
        /// This removes a dot from the beginning of a string. It is used for getting object properties. <example> window.{Value} </example>
        /// </summary>
        /// <param name="Value">The string</param>
        /// <returns>The string with the front dot removed</returns>
        private static string RemoveDot(string Value)
        {
            // Null, empty, or a string not starting with '.' comes back unchanged. Only one
            // leading dot is removed, for example ".x.y" gives "x.y".
            if (string.IsNullOrEmpty(Value) || Value[0] != '.')
            {
                return Value;
            }
            return Value.Substring(1);
        }
        /// <summary>
        /// Converts an ElementTypes to a Script Object. This is for reading from a Nest Block
        /// </summary>
        /// <param name="SE">The script element to convert</param>
        /// <param name="RB">The current running block</param>
        /// <param name="engine">The engine calling this function</param>
        /// <returns>The script object resulted from the element.</returns>
        public static ScriptObject ElementToObject(ScriptElement SE, RunBlock RB, Engine engine)
        {
            // Element types other than string, number and boolean give undefined.
            ScriptObject Result = engine.global.undefined;
            switch (SE.ElementType)
            {
                case ElementTypes.String:
                    Result =
                        new StringObject(
                            SE.Value,
                            engine);
                    break;
                // A literal with a '.' is parsed as double, otherwise as Int32. An integer literal
                // beyond the Int32 range, or a malformed literal, falls into the catch and becomes
                // NaN.
                case ElementTypes.Number:
                    Result = new NumberObject(
                            engine);
                    try
                    {
                        if (SE.Value.IndexOf('.') >= 0)
                        {
                            Result.SetValue(
                                Convert.ToDouble(
                                    SE.Value, System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            Result.SetValue(
                                Convert.ToInt32(
                                    SE.Value));
                        }
                    }
                    catch (Exception ex)
                    {
                        Tools.WriteLine(ex);
                        Result.SetValue(
                            float.NaN);
                    }
                    break;
                case ElementTypes.Boolean:
                    // Only the exact text "true" gives true; any other text gives false.
                    Result = new BooleanObject(SE.Value == "true", engine);
                    break;
            }
            Result.initialise(RB);
            return Result;
        }
        /// <summary>
        /// This sets a variable that is set in the code like 'var i=0;'
        /// </summary>
        /// <param name="VD">The variable declaration</param>
        /// <param name="RB">The current running block</param>
        public static void SetVariable(VariableDeclaration VD, RunBlock RB)
        {
            try
            {
                // The initial value is evaluated in RB and stored under the name through RB's
                // indexer, so RunBlock decides where it lands.
                ScriptObject Value = Expression(VD.InitialValue, RB);
                RB[VD.VariableName] = Value;
            }
            catch (ErrorException ex)
            {
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = VD.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = VD.HelpfulName; }
                }
                throw ex;
            }
        }
        /// <summary>
        /// This creates a new object. for things like i = new MyObject("Value");
        /// </summary>
        /// <param name="E">The new declaration</param>
        /// <param name="RB">The current running block</param>
        /// <returns>The script object created by this new object declaration</returns>
        public static ScriptObject NewObject(NewDeclaration E, RunBlock RB)
        {
            try
            {
                // A new applied to an inline function yields a function object over its parameter
                // list and body; the function is not called here.
                if (E.NewFunction != null)
                {
                    return new FunctionObject(
                        null,
                        E.NewFunction.FunctionVariableList,
                        E.NewFunction.FunctionBlock,
                        E.engine);
                }
                // The name must resolve to a function in RB, and the constructor is taken from
                // that function's prototype.
                HasVariableTypes HVT = RB.HasVariableName(E.NewObjectName, false);
                if (HVT == HasVariableTypes.Function || HVT == HasVariableTypes.RunFunction)
                {
                    FunctionObject FO = (FunctionObject)((Prototype)RB[E.NewObjectName].prototype).constructor;
                    FO.CurrentRunBlock = RB;
                    // A block function runs as a constructor: a fresh object named after the
                    // prototype is made, the function is applied with it as this, and that object
                    // is returned whatever apply gives. Any other function is applied with itself
                    // as this, and its result is returned.
                    if (FO.IsBlockFunction)
                    {
                        ScriptObject SO = new ScriptObjectObject(((Prototype)FO.prototype).Name, E.engine);
                        SO.defined = true;
                        FO.apply(SO, BracketToObjects(E.NewObjectVariableList, RB));
                        return SO;
                    }
                    else
                    {
                        return FO.apply(FO, BracketToObjects(E.NewObjectVariableList, RB));
                    }
                }
                // Anything else cannot be created; the error text carries the name after the
                // comma.
                LangText LT = new LangText("~ErrorBadCreate," + E.NewObjectName);
                throw new ErrorException(new ErrorObject(LT.ToString(), E.HelpfulName, E.LineNumber, E.engine));
            }
            catch (ErrorException ex)
            {
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = E.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = E.HelpfulName; }
                }
                throw ex;
            }
        }
        /// <summary>
        /// This turns a Block Base into an array of Script Objects
        /// </summary>
        /// <param name="B">The BlockBase to convert</param>
        /// <param name="RB">The current running block</param>
        /// <returns>An array of ScriptObjects</returns>
        public static ScriptObject[] BracketToObjects(BlockBase B, RunBlock RB)
        {
            // A null list gives an empty array rather than an error.
            if (B == null)
            {
                return new ScriptObject[0];
            }
            ScriptObject[] Results = new ScriptObject[B.Count];
            for (int i = 0; i < B.Count; i++)
            {
                // Each element is a separate argument nest, evaluated left to right in RB.
                Results[i] = Expression((Nest)Element(B, i), RB);
            }
            return Results;
        }
        /// <summary>
        /// This retrieves a float from a script object, converts a double
        /// </summary>
        /// <param name="SO">The script object to convert</param>
        /// <returns>The flot</returns>
        public static float GetFloat(ScriptObject SO)
        {
            try
            {
                // The value is converted to double and narrowed to float. A value that cannot be
                // converted, or a null SO, is logged and gives 0.
                return (float)Convert.ToDouble(SO.GetValue());
            }
            catch (Exception ex)
            {
                Tools.WriteLine(ex);
            }
            return 0;
        }
        /// <summary>
        /// This returns an integer from a script object.
        /// </summary>
        /// <param name="SO">The script object to convert</param>
        /// <returns>The integer</returns>
        public static int GetInt(ScriptObject SO)
        {
            try
            {
                // Convert.ToInt32 rounds a double to the nearest integer, with halves going to the
                // even one, so 2.5 gives 2 and 3.5 gives 4. Any failure, including a value out of
                // range or a null SO, is logged and gives 0.
                return Convert.ToInt32(SO.GetValue());
            }
            catch (Exception ex)
            {
                Tools.WriteLine(ex);
            }
            return 0;
        }
        /// <summary>
        /// This returns an integer from a script object with a default value if the script object is null.
        /// </summary>
        /// <param name="SO">The script object to convert</param>
        /// <param name="Default">The default value</param>
        /// <returns>The integer</returns>
        public static int GetInt(ScriptObject SO, int Default)
        {
            try
            {
                // Same conversion as GetInt, but a failure gives Default instead of 0; a null SO
                // also ends here through the caught exception.
                return Convert.ToInt32(SO.GetValue());
            }
            catch (Exception ex)
            {
                Tools.WriteLine(ex);
            }
            return Default;
        }
        /// <summary>
        /// This converts a Script Object to a string
        /// </summary>
        /// <param name="SO">The script object to convert</param>
        /// <returns>The string</returns>
        public static string GetString(ScriptObject SO)
        {
            try
            {
                // A null SO throws inside the try and gives the empty string.
                return SO.ToString();
            }
            catch (Exception ex)
            {
                Tools.WriteLine(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// This converts a ScriptObject to a boolean
        /// </summary>
        /// <param name="SO">The script object to convert</param>
        /// <returns>The boolean</returns>
        public static bool GetBoolean(ScriptObject SO)
        {
            try
            {
                // Convert.ToBoolean gives false for a null value and accepts only "true" or
                // "false" from a string. Any other text, "1" included, throws, is logged and gives
                // false. Numbers give true when not zero.
                return Convert.ToBoolean(SO.GetValue());
            }
            catch (Exception ex)
            {
                Tools.WriteLine(ex);
            }
            return false;
        }
        /// <summary>
        /// This runs an if else block
        /// </summary>
        /// <param name="B">The if else block to run</param>
        /// <param name="RB">The current running block</param>
        public static void RunIfElseBlock(IfElseBlock B, RunBlock RB)
        {
            try
            {
                // An if with no condition bracket is an error before anything runs.
                if (B.IfBracket == null || B.IfBracket.Count == 0)
                {
                    LangText LT = new LangText("~ErrorBracketNotFound");
                    throw new ErrorException(new ErrorObject(LT.ToString(), B.HelpfulName, B.LineNumber, B.engine));
                }
                ScriptObject SO;
                bool Flag = false;
                // Conditions and bodies are paired by index (if, else if, ...) and tested in
                // order, and only pairs present in both lists are considered. The first true
                // condition runs its body in a child scope and stops the search.
                for (int i = 0; i < B.IfBracket.Count && i < B.IfTrue.Count; i++)
                {
                    SO = Expression((Nest)B.IfBracket[i], RB);
                    if (GetBoolean(SO))
                    {
                        RunBlock NewRunBlock = new RunBlock((Block)B.IfTrue[i], RB);
                        RunNewBlock(B.IfTrue[i], NewRunBlock);
                        NewRunBlock.Dispose();
                        Flag = true;
                        break;
                    }
                }
                // The else body runs only when no condition was true, also in its own child scope.
                if (Flag == false)
                {
                    if (B.IfFalse != null)
                    {
                        RunBlock NewRunBlock = new RunBlock((Block)B.IfFalse, RB);
                        RunNewBlock(B.IfFalse, NewRunBlock);
                        NewRunBlock.Dispose();
                    }
                }
            }
            catch (ErrorException ex)
            {
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = B.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = B.HelpfulName; }
                }
                throw ex;
            }
        }
        /// <summary>
        /// This runs a with statement
        /// </summary>
        /// <param name="B">The with block to run</param>
        /// <param name="RB">The current running block</param>
        public static void RunWithBlock(WithBlock B, RunBlock RB)
        {
            try
            {
                // The with object is evaluated from the bracket in RB and handed to the child
                // RunBlock; FollowChain looks up each bare name in it first.
                RunBlock NewRunBlock = new RunBlock(B.WhileTrue, RB, Expression(B.WhileBracket, RB));
                RunNewBlock(B.WhileTrue, NewRunBlock);
                NewRunBlock.Dispose();
            }
            catch (ErrorException ex)
            {
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = B.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = B.HelpfulName; }
                }
                throw ex;
            }
        }

        /// <summary>
        /// This runs a while block
        /// </summary>
        /// <param name="B">The while block to run</param>
        /// <param name="RB">The current running block</param>
        public static void RunWhileBlock(WhileBlock B, RunBlock RB)
        {
            try
            {
                bool Stop = false;

                RunBlock NewRunBlock = null;
                // Each pass evaluates the condition in the outer scope and runs the body in a
                // fresh child RunBlock, which is disposed at the end of the pass.
                while (!Stop)
                {
                    if (GetBoolean(Expression(B.WhileBracket, RB)))
                    {
                        NewRunBlock = new RunBlock(B.WhileTrue, RB);
                        RunNewBlock(B.WhileTrue, NewRunBlock);

                        switch (RB.Flow.FlowType)
                        {
                            case FlowTypes.Break:
                                Stop = true;
                                // Label rule shared by the loops: a break or continue with no
                                // label, or with this loop's label, is cleared and handled here.
                                // One naming another label is left set and stops this loop, so an
                                // enclosing loop can take it.
                                if (NewRunBlock.Flow.Label != null &&
                                    NewRunBlock.Flow.Label.Length > 0 &&
                                    NewRunBlock.Flow.Label != B.Label)
                                { }
                                else
                                {
                                    NewRunBlock.Flow = new ProgramFlow();
                                }
                                break;

                            case FlowTypes.Continue:
                                if (NewRunBlock.Flow.Label != null &&
                                    NewRunBlock.Flow.Label.Length > 0 &&
                                    NewRunBlock.Flow.Label != B.Label)
                                {
                                    Stop = true;
                                }
                                else
                                {
                                    NewRunBlock.Flow = new ProgramFlow();
                                }
                                break;
                            // A return stops the loop, and its flow is left for the enclosing
                            // block.
                            case FlowTypes.Return:
                                Stop = true;
                                break;
                        }
                        NewRunBlock.Dispose();
                    }
                    else
                    {
                        Stop = true;
                    }
                }
            }
            catch (ErrorException ex)
            {
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = B.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = B.HelpfulName; }
                }
                throw ex;
            }
        }
        /// <summary>
        /// Evaluates the thrown value in RB and raises it as it is, so a thrown value that is not
        /// an error object reaches the catch variable unchanged. A trace line is written to the
        /// console first.
        /// </summary>
        public static void RunThrowBlock(ThrowBlock B, RunBlock RB)
        {
            Console.WriteLine("Throw!");
            throw new ErrorException(Expression(B.Value, RB));
        }
        /// <summary>
        /// Evaluates the switch value once, then walks the case list in order. Case bodies run in
        /// RB's own scope, with no child RunBlock.
        /// </summary>
        public static void RunSwitchBlock(SwitchBlock B, RunBlock RB)
        {
            try
            {
                ScriptObject SwitchValue = Expression(B.SwitchBracket, RB);
                bool Flag = false;
                bool Ending = false;

                int index = 0;
                while (!Ending)
                {
                    switch (B.MainBlock.Element(index).GetType().Name)
                    {
                        case "CaseBlock":
                            // Each case value is evaluated and compared with CompareEquals against
                            // the switch value. A matching case runs, and later cases are still
                            // tested one by one, so a case without break is followed only by later
                            // cases that also match.
                            if (GetBoolean(Expression(((CaseBlock)B.MainBlock.Element(index)).Value, RB).Operate(ElementTypes.CompareEquals, SwitchValue)))
                            {
                                RunNewBlock(((CaseBlock)B.MainBlock.Element(index)).IfBlock, RB);
                                Flag = true;
                                switch (RB.Flow.FlowType)
                                {
                                    case FlowTypes.Break:
                                        Ending = true;
                                        // An unlabelled break, or one naming this switch, is
                                        // consumed here. Continue, return and breaks naming
                                        // another label end the switch with the flow kept for an
                                        // enclosing loop or block.
                                        if (string.IsNullOrEmpty(RB.Flow.Label) ||
                                            RB.Flow.Label == B.Label)
                                        {
                                            RB.Flow = new ProgramFlow();
                                        }
                                        break;
                                    case FlowTypes.Continue:
                                        Ending = true;
                                        break;
                                    case FlowTypes.Return:
                                        Ending = true;
                                        break;
                                }
                            }
                            break;
                        case "DefaultBlock":
                            // The default runs only if no case before it in the list has matched;
                            // a default placed first runs before any case is tested.
                            if (!Flag)
                            {
                                RunNewBlock(((DefaultBlock)B.MainBlock.Element(index)).IfBlock, RB);
                                switch (RB.Flow.FlowType)
                                {
                                    case FlowTypes.Break:
                                        Ending = true;
                                        if (string.IsNullOrEmpty(RB.Flow.Label) ||
                                            RB.Flow.Label == B.Label)
                                        {
                                            RB.Flow = new ProgramFlow();
                                        }
                                        break;
                                    case FlowTypes.Continue:
                                        Ending = true;
                                        break;
                                    case FlowTypes.Return:
                                        Ending = true;
                                        break;
                                }
                            }
                            break;
                        default:
                            // Only case and default blocks may appear in the switch body.
                            throw new ErrorException(new ErrorObject(new LangText("~ErrorBadSwitch"), B.engine));
                    }
                    index++;
                    // The walk ends after the last element even when no break was met.
                    if (index >= B.MainBlock.Count)
                    {
                        Ending = true;
                    }
                }
            }
            catch (ErrorException ex)
            {
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = B.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = B.HelpfulName; }
                }
                throw ex;
            }

        }
        /// <summary>
        /// This runs a do block
        /// </summary>
        /// <param name="B">The dfo block to run</param>
        /// <param name="RB">The current running block</param>
        public static void RunDoBlock(DoBlock B, RunBlock RB)
        {
            try
            {
                bool Ending = false;

                RunBlock NewRunBlock = null;
                // The body runs before the first test, so it always runs at least once. The
                // condition is evaluated in the outer scope only when the body did not end the
                // loop.
                do
                {
                    NewRunBlock = new RunBlock(B.WhileTrue, RB);
                    RunNewBlock(B.WhileTrue, NewRunBlock);

                    switch (NewRunBlock.Flow.FlowType)
                    {
                        case FlowTypes.Break:
                            Ending = true;
                            if (NewRunBlock.Flow.Label != null && NewRunBlock.Flow.Label.Length > 0 &&
                                NewRunBlock.Flow.Label != B.Label)
                            { }
                            else
                            {
                                NewRunBlock.Flow = new ProgramFlow();
                            }
                            break;
                        case FlowTypes.Continue:
                            if (NewRunBlock.Flow.Label != null && NewRunBlock.Flow.Label.Length > 0 &&
                                NewRunBlock.Flow.Label != B.Label)
                            {
                                Ending = true;
                            }
                            else
                            {
                                NewRunBlock.Flow = new ProgramFlow();
                            }
                            break;
                        case FlowTypes.Return:
                            Ending = true;
                            break;
                    }
                    NewRunBlock.Dispose();
                    if (!Ending)
                    {
                        // A null while condition is found only after the first pass of the body.
                        if (B.WhileBracket == null)
                        {
                            throw new ErrorException(
                                new ErrorObject(
                                new LangText("~ErrorWhileNotFound"),
                        B.engine));
                        }
                        if (!GetBoolean(Expression(B.WhileBracket, RB)))
                        {
                            Ending = true;
                        }
                    }
                }
                while (!Ending);
            }
            catch (ErrorException ex)
            {
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = B.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = B.HelpfulName; }
                }
                throw ex;
            }
        }
        public static void RunForBlock(ForBlock B, RunBlock RB)
        {
            try
            {
                // i counts the parts of the for bracket: 2 for a for-in, and at least 3 for the
                // classic form.
                int i = B.ForBracket.Count;
                if (B.ForBracket.ForIn)
                {
                    // A for-in needs exactly two parts, the target and the collection.
                    if (i != 2)
                    {
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBadForIn"), B.engine));
                    }
                    ElementParent EP = new ElementParent();
                    // The target is either an expression, evaluated only to capture its assignable
                    // place in EP, or a var declaration, which is run first and then targeted by
                    // name.
                    if (B.ForBracket.Element(0) is UnknownBlock)
                    {
                        Expression(((UnknownBlock)B.ForBracket.Element(0)).LeftHandSide, ref EP, RB);
                    }
                    else if (B.ForBracket.Element(0) is BlockBase)
                    {
                        // Use var i in vars (support for var xyz)
                        if (((BlockBase)B.ForBracket.Element(0)).Element(0) is VariableDeclaration)
                        {
                            SetVariable((VariableDeclaration)((BlockBase)B.ForBracket.Element(0)).Element(0), RB);
                            // Force a new parent now that it has changed to the variable name
                            EP = new ElementParent(null, ((VariableDeclaration)((BlockBase)B.ForBracket.Element(0)).Element(0)).VariableName);
                        }
                    }
                    else
                    {
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBadForIn"), B.engine));
                    }
                    // The collection is evaluated once. It must be enumerable, and its length is
                    // read through ArrayObject.
                    ScriptObject SO = Expression((Nest)B.ForBracket.Element(1), RB);
                    if (SO.isEnumerable)
                    {
                        int Counter = 0;
                        bool Stop = false;
                        while (!Stop)
                        {
                            // Length is read again on every pass, so elements added or removed by
                            // the body change the number of passes.
                            if (Counter >= (int)((ArrayObject)SO).length.GetValue())
                            {
                                Stop = true;
                            }
                            else
                            {
                                // The loop variable is given the element's value at Counter, then
                                // the body runs in a fresh child scope. For [10, 20] the body sees
                                // 10, then 20.
                                EP.Set(SO.GetValue(Counter), RB);
                                RunBlock NewRunBlock = new RunBlock(B.WhileTrue, RB);
                                RunNewBlock(B.WhileTrue, NewRunBlock);
                                switch (NewRunBlock.Flow.FlowType)
                                {
                                    case FlowTypes.Break:
                                        Stop = true;
                                        if (NewRunBlock.Flow.Label != null && NewRunBlock.Flow.Label.Length > 0 &&
                                            NewRunBlock.Flow.Label != B.Label)
                                        { }
                                        else
                                        {
                                            NewRunBlock.Flow = new ProgramFlow();
                                        }
                                        break;
                                    case FlowTypes.Continue:
                                        if (NewRunBlock.Flow.Label != null && NewRunBlock.Flow.Label.Length > 0 &&
                                            NewRunBlock.Flow.Label != B.Label)
                                        {
                                            Stop = true;
                                        }
                                        else
                                        {
                                            NewRunBlock.Flow = new ProgramFlow();
                                            // Continue and a plain pass move on to the next
                                            // element; break and return stop without advancing.
                                            Counter++;
                                        }
                                        break;
                                    case FlowTypes.Return:
                                        Stop = true;
                                        break;
                                    case FlowTypes.None:
                                        Counter++;
                                        break;
                                }
                                NewRunBlock.Dispose();
                            }
                        }
                    }
                    else
                    {
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBadForIn"), B.engine));
                    }
                    return;
                }
                // The classic form needs an initialiser, a condition and at least one update part.
                if (i < 3)
                {
                    throw new ErrorException(new ErrorObject(
                        new LangText("~ErrorNotEnoughParameters,for"), B.engine));
                }
                if (i > 0)
                {
                    // The initialiser, part 0, runs once in RB itself, not in a child scope.
                    RunNewBlock((Nest)B.ForBracket, RB, 0, 0);
                }
                if (i > 1)
                {
                    bool Stop = false;
                    while (!Stop)
                    {
                        // The condition, part 1, is tested in RB before each pass; false ends the
                        // loop.
                        if (GetBoolean(Expression((Nest)B.ForBracket.Element(1), RB)))
                        {
                            RunBlock NewRunBlock = new RunBlock(B.WhileTrue, RB);
                            RunNewBlock(B.WhileTrue, NewRunBlock);

                            switch (NewRunBlock.Flow.FlowType)
                            {
                                case FlowTypes.Break:
                                    Stop = true;
                                    // A null label counts as unlabelled, as in the while and do
                                    // loops.
                                    if (NewRunBlock.Flow.Label != null &&
                                        (NewRunBlock.Flow.Label.Length > 0 &&
                                        NewRunBlock.Flow.Label != B.Label))
                                    {
                                    }
                                    else
                                    {
                                        NewRunBlock.Flow = new ProgramFlow();
                                    }
                                    break;

                                case FlowTypes.Continue:
                                    if (NewRunBlock.Flow.Label != null &&
                                        (NewRunBlock.Flow.Label.Length > 0 &&
                                        NewRunBlock.Flow.Label != B.Label))
                                    {
                                        Stop = true;
                                    }
                                    else
                                    {
                                        NewRunBlock.Flow = new ProgramFlow();
                                        if (i > 2)
                                        {
                                            // Update parts 2 onward run after a pass ends normally
                                            // or by continue, inside that pass's child scope
                                            // before it is disposed; break and return skip them.
                                            // For for (var i = 0; i < 3; i++) this gives passes
                                            // with i at 0, 1 and 2.
                                            RunNewBlock((Nest)B.ForBracket, NewRunBlock, 2, B.ForBracket.Count - 1);
                                        }
                                    }
                                    break;
                                case FlowTypes.Return:
                                    Stop = true;
                                    break;
                                case FlowTypes.None:
                                    if (i > 2)
                                    {
                                        RunNewBlock((Nest)B.ForBracket, NewRunBlock, 2, B.ForBracket.Count - 1);
                                    }
                                    break;
                            }
                            NewRunBlock.Dispose();
                        }
                        else
                        {
                            Stop = true;
                        }
                    }
                }
                else
                {
                    bool Stop = false;
                    while (!Stop)
                    {
                        RunBlock NewRunBlock = new RunBlock(B.WhileTrue, RB);
                        RunNewBlock(B.WhileTrue, NewRunBlock);

                        switch (NewRunBlock.Flow.FlowType)
                        {
                            case FlowTypes.Break:
                                Stop = true;
                                if (NewRunBlock.Flow.Label != null &&
                                    NewRunBlock.Flow.Label.Length > 0 &&
                                    NewRunBlock.Flow.Label != B.Label)
                                {
                                }
                                else
                                {
                                    NewRunBlock.Flow = new ProgramFlow();
                                }
                                break;

                            case FlowTypes.Continue:
                                if (NewRunBlock.Flow.Label != null &&
                                    NewRunBlock.Flow.Label.Length > 0 &&
                                    NewRunBlock.Flow.Label != B.Label)
                                {
                                    Stop = true;
                                }
                                else
                                {
                                    NewRunBlock.Flow = new ProgramFlow();
                                }
                                break;
                        }
                        NewRunBlock.Dispose();
                    }
                }
            }
            catch (ErrorException ex)
            {
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = B.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = B.HelpfulName; }
                }
                throw ex;
            }
        }
        /// <summary>
        /// Runs the try body in a child scope. The finally body, if any, runs after the try or
        /// catch part in every case, including when the catch part itself throws.
        /// </summary>
        public static void RunTryCatchBlock(TryCatchBlock B, RunBlock RB)
        {
            Tools.WriteLine("Running Try Catch Block");
            try
            {
                RunBlock NewRunBlock = new RunBlock(B.IfTry, RB);
                RunNewBlock(B.IfTry, NewRunBlock);
                NewRunBlock.Dispose();
                return;
            }
            catch (Exception ex)
            {
                // Every exception is caught, not only script errors, so host exceptions and the
                // timeout error also reach a script catch. Without a catch body the exception is
                // dropped, and only finally runs.
                if (B.IfCatch != null)
                {
                    RunBlock NewRunBlock = new RunBlock(B.IfCatch, RB);
                    // With exactly one bracket element, that element must be a name. It is bound
                    // in the catch scope to the thrown script value or, for a host exception, to a
                    // new error object built from the exception's message. Any other count binds
                    // nothing.
                    if (B.CatchBracket.Count == 1)
                    {
                        if (B.CatchBracket.Element(0) is ScriptElement)
                        {
                            ScriptElement SE = (ScriptElement)B.CatchBracket.Element(0);
                            if (SE.ElementType == ElementTypes.Unknown)
                            {
                                if (ex is ErrorException)
                                {
                                    NewRunBlock[SE.Value] = ((ErrorException)ex).Value;
                                }
                                else
                                {
                                    NewRunBlock[SE.Value] = new ErrorObject(
                                        new LangText(ex.Message),
                                        B.engine);
                                }
                            }
                            else
                            {
                                LangText LT = new LangText("~ErrorCatchVariableNameNotFound");
                                throw new ErrorException(new ErrorObject(LT.ToString(), B.HelpfulName, B.LineNumber, B.engine));
                            }
                        }
                        else
                        {
                            LangText LT = new LangText("~ErrorCatchVariableNameNotFound");
                            throw new ErrorException(new ErrorObject(LT.ToString(), B.HelpfulName, B.LineNumber, B.engine));
                        }
                    }
                    RunNewBlock(B.IfCatch, NewRunBlock);
                    NewRunBlock.Dispose();
                }
                return;
            }
            finally
            {
                if (B.IfFinally != null)
                {
                    // The finally body runs in its own child scope of RB.
                    RunBlock NewRunBlock = new RunBlock(B.IfFinally, RB);
                    RunNewBlock(B.IfFinally, NewRunBlock);
                }
            }
        }
        /// <summary>
        /// This is a set variable statement or an operator such as increment or assignment to a variable
        /// </summary>
        /// <param name="B">The unknown block to run</param>
        /// <param name="RB">The current running block</param>
        public static void RunUnknownBlock(UnknownBlock B, RunBlock RB)
        {
            try
            {
                ScriptObject Value = null;
                switch (B.UnknownType)
                {
                    case UnknownBlockTypes.SetVariable:

                        // The left side is evaluated once with a parent only to capture the place
                        // to write; a left side that is not a single chain leaves the parent
                        // empty.
                        ElementParent parent = new ElementParent();
                        Expression(B.LeftHandSide, ref parent, RB);
                        switch (B.SetVariable.Value)
                        {
                            case "=":
                                Value = Expression(B.Value, RB);
                                break;
                            // Compound forms read the current value by evaluating the left side
                            // again, then combine it with the right side. With x = 4, x -= 1
                            // computes 4 Minus 1 and writes the result through parent.
                            case "+=":
                                Value =
                                    Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.Plus, Expression(B.Value, RB));
                                break;
                            case "-=":
                                Value =
                                    Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.Minus, Expression(B.Value, RB));
                                break;
                            case "*=":
                                Value =
                                    Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.Times, Expression(B.Value, RB));
                                break;
                            case "%=":
                                Value =
                                    Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.Modulus, Expression(B.Value, RB));
                                break;
                            case "<<=":
                                Value =
                                    Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.LeftShift, Expression(B.Value, RB));
                                break;
                            case ">>=":
                                Value =
                                    Expression(B.LeftHandSide, RB)
                                        .Operate(
                                        ElementTypes.RightShift, Expression(B.Value, RB));
                                break;
                            case ">>>=":
                                Value =
                                    Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.RightShiftUnsigned, Expression(B.Value, RB));
                                break;
                            // &= and |= map to the CompareBitwise operators, and ^= maps to Xor.
                            case "&=":
                                Value = Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.CompareBitwiseAnd, Expression(B.Value, RB));
                                break;
                            case "|=":
                                Value = Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.CompareBitwiseOr, Expression(B.Value, RB));
                                break;
                            case "^=":
                                Value = Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.Xor, Expression(B.Value, RB));
                                break;
                            case "/=":
                                Value = Expression(B.LeftHandSide, RB)
                                        .Operate(ElementTypes.Divide, Expression(B.Value, RB));
                                break;
                            // Any other operator text is a variable-set error.
                            default:
                                throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableSet"), B.engine));
                        }
                        parent.Set(Value, RB);
                        break;
                    // A plain expression statement is evaluated for its effects, such as calls or
                    // ++, and its value is dropped.
                    case UnknownBlockTypes.Expression:
                        Expression(B.LeftHandSide, RB);
                        break;
                }
            }
            catch (ErrorException ex)
            {
                if (ex.Value is ErrorObject)
                {
                    ErrorObject EO = (ErrorObject)ex.Value;
                    if (EO.LineNumber <= 0) { EO.LineNumber = B.LineNumber; }
                    if (string.IsNullOrEmpty(EO.HelpfulName)) { EO.HelpfulName = B.HelpfulName; }
                }
                throw ex;
            }
        }
        /// <summary>
        /// Converts an object to a script object
        /// </summary>
        /// <param name="Value">The object to convert</param>
        /// <param name="engine">The engine</param>
        /// <returns>The script object returned</returns>
        public static ScriptObject ToScriptObject(object Value, Engine engine)
        {
            // Order matters: script objects pass through unchanged, and null becomes the global
            // Null before any type tests.
            if (Value is ScriptObject)
            {
                return (ScriptObject)Value;
            }
            else if (Value == null)
            {
                return engine.global.Null;
            }
            else if (Value is string)
            {
                return new StringObject((string)Value, engine);
            }
            else if (Value is bool)
            {
                return new BooleanObject((bool)Value, engine);
            }
            else if (Value is int)
            {
                // int stays an integer number, while float, double and decimal all become double.
                // Other integer types such as long are not listed and fall through to
                // ForeignObject.
                return new NumberObject((object)(int)Value, engine);
            }
            else if (Value is float || Value is double || Value is decimal)
            {
                return new NumberObject((object)Convert.ToDouble(Value), engine);
            }
            else if (Value is DateTime)
            {
                return new DateObject((DateTime)Value, engine);
            }
            else if (Value is System.Text.RegularExpressions.Regex)
            {
                // A Regex is rebuilt from its pattern and the text form of its options.
                return
                    new RegExpObject(((System.Text.RegularExpressions.Regex)Value).ToString(),
                        ((System.Text.RegularExpressions.Regex)Value).Options.ToString(), engine);
            }
            else if (Value.GetType().IsArray)
            {
                // Arrays are converted element by element, recursively, into a new script array.
                ArrayObject AO = new ArrayObject(engine);
                Array A = (Array)Value;
                for (int i = 0; i < A.Length; i++)
                {
                    AO.push(new ScriptObject[] { ToScriptObject(A.GetValue(i), engine) });
                }
                return AO;
            }
            else if (Value.GetType().Name == "__ComObject")
            {
                // COM objects are refused with a plain Exception, not a script error.
                throw new Exception("Unable to import com object. Try using a .net control instead.");
            }
            else
            {
                // Anything else is wrapped as a foreign object.
                return new ForeignObject(Value, engine);
            }
        }
        /// <summary>
        /// Converts a ScriptObject into it's value.
        /// </summary>
        /// <param name="Value">The script object</param>
        /// <returns>The object value</returns>
        public static object FromScriptObject(ScriptObject Value)
        {
            // A null script object gives null. An ArrayList value is unwrapped element by element
            // into an object[], with each element cast to ScriptObject and converted recursively.
            object O = null;
            if (Value != null)
            {
                O = Value.GetValue();
                if (O is System.Collections.ArrayList)
                {
                    object[] Return = new object[((System.Collections.ArrayList)O).Count];
                    for (int i = 0; i < Return.Length; i++)
                    {
                        Return[i] = FromScriptObject((ScriptObject)((System.Collections.ArrayList)O)[i]);
                    }
                    return Return;
                }
            }
            return O;
        }
        /// <summary>
        /// This extracts an object from a script object with a type. i.e. to will convert to a double.
        /// </summary>
        /// <param name="Value">The script object</param>
        /// <param name="NewType">The type to convert to</param>
        /// <returns>The converted object</returns>
        public static object FromScriptObject(ScriptObject Value, Type NewType)
        {
            object O = null;
            if (Value != null)
            {
                O = Value.GetValue();
                if (O is System.Collections.ArrayList)
                {
                    object[] Return = new object[((System.Collections.ArrayList)O).Count];
                    for (int i = 0; i < Return.Length; i++)
                    {
                        Return[i] = FromScriptObject((ScriptObject)((System.Collections.ArrayList)O)[i], NewType);
                    }
                    return Return;
                }
                else if (O is int && NewType == typeof(double))
                {
                    // Only int to double is converted. Other values keep the type GetValue gives,
                    // whatever NewType asks for, and NewType is passed on to array elements.
                    O = Convert.ToDouble(O);
                }
            }
            return O;
        }
        /// <summary>
        /// This tests a character to see if it passes as a recognised variable character
        /// </summary>
        /// <param name="SE">The script element to test</param>
        /// <returns>false if variable name is not the script element type</returns>
        public static bool TestName(object SE)
        {
            // True only for a ScriptElement of Unknown type whose text passes both the character
            // test and the reserved-name test.
            bool Result = true;
            if (!(SE is ScriptElement))
            {
                Result = false;
            }
            else
            {
                ScriptElement S = (ScriptElement)SE;
                if (S.ElementType != ElementTypes.Unknown)
                {
                    Result = false;
                }
                else
                {
                    ScriptElement Se = (ScriptElement)SE;
                    if (!TestName(Se.Value))
                    {
                        Result = false;
                    }
                    else if (!TestReservedNames(((ScriptElement)SE).Value))
                    {
                        Result = false;
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// This tests a character to ensure it is a valid variable name
        /// </summary>
        /// <param name="Name">The name to check</param>
        public static bool TestName(string Name)
        {
            // Checks character codes. A first character in 48 to 57 fails. After that, code 95
            // always passes, and any other code passes only inside 48 to 57, 65 to 90 or 97 to
            // 122.
            bool Result = true;
            for (int Char, i = 0; i < Name.Length; i++)
            {
                Char = (int)Name[i];
                if (i == 0 && Char >= 48 && Char <= 57)
                {
                    Result = false;
                    break;
                }
                else
                {
                    if (Char != 95)
                    {
                        if ((Char < 48 || (Char > 57 && Char < 65)) ||
                            ((Char > 90 && Char < 97) || Char > 122))
                        {
                            Result = false;
                            break;
                        }
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// This tests if a character is a reserved name or not, returning false if it is reserved.
        /// </summary>
        /// <param name="Name">The name to test</param>
        /// <returns>True if the name is not reserved.</returns>
        public static bool TestReservedNames(string Name)
        {
            // Names shorter than two characters are never reserved.
            if (Name == null || Name.Length < 2)
            {
                return true;
            }
            char c = Name[0];
            // A name is reserved when it starts with 'F' or 'V' and every later character is
            // numeric by Char.IsNumber. "F12" and "V3" are reserved; "F1a" and "Fx" are not.
            switch (c)
            {
                case 'F':
                case 'V':
                    for (int i = 1; i < Name.Length; i++)
                    {
                        if (!Char.IsNumber(Name[i]))
                        {
                            return true;
                        }
                    }
                    return false;
            }
            return true;
        }
	}
}
