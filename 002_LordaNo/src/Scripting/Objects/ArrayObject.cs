/*
 * Implements the script Array type over an ArrayList of ScriptObjects, with declared methods
 * modelled on JavaScript array operations that mostly change the list in place. Slots that must
 * exist but have no value hold the engine's global undefined object, and out-of-range reads return
 * it too. Invalid writes, slices and splices throw an ErrorException wrapping an ErrorObject built
 * from a language key. Dispose also disposes any elements that are disposable.
 */
using System;
using System.Collections;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Objects
{
    public sealed class ArrayObject : ObjectBase
    {
        /// <summary>
        /// Off by default, so toString uses the base text until displayContents is set to true.
        /// </summary>
        bool MyDisplayContents = false;
        private ArrayList Items = new ArrayList();

		#region Constructor

        public ArrayObject(Engine NewEngine)
            : base("Array", NewEngine)
        {
            this.defined = true;
        }
        /// <summary>
        /// Zero or negative lengths give an empty array; otherwise every slot holds the same
        /// undefined instance.
        /// </summary>
        public ArrayObject(long Length, Engine NewEngine)
            : base("Array", NewEngine)
        {
            if (Length > 0)
            {
                for (long i = 0; i < Length; i++)
                {
                    Items.Add(engine.global.undefined);
                }
            }
            this.defined = true;
        }

		#endregion

        public bool displayContents { set { this.MyDisplayContents = value; } }

        #region Constructor

        [Declared(DeclaredTypes.Constructor)]
        public static ScriptObject Array(RunBlock RB, params ScriptObject[] NewValue)
        {
            ArrayObject Array;
            // A single Number argument is a length, not an element: Array(3) gives three undefined
            // slots, while Array(1, 2) and Array("3") store their arguments through push.
            if (NewValue.Length == 1 && NewValue[0] is NumberObject)
            {
                return new ArrayObject((long)Evaluate.GetInt(NewValue[0]), RB.engine);
            }
            else
            {
                Array = new ArrayObject(RB.engine);
                Array.push(NewValue);
                return Array;
            }
        }

		#endregion

        [Declared]
        public override ScriptObject toString()
        {
            // Joins the elements' ToString text with commas and no spaces; an empty array leaves
            // the text null.
            if (MyDisplayContents)
            {
                string Result = null;
                for (int i = 0; i < Items.Count; i++)
                {
                    Result = Result + Items[i].ToString();
                    if (i < Items.Count - 1)
                    {
                        Result = Result + ",";
                    }
                }
                return new StringObject(Result, engine);
            }
            else
            {
                return base.toString();
            }
        }

        public override object GetValue()
        {
            return this.Items;
        }

        public override ScriptObject GetValue(int index)
        {
            // Out-of-range indexes, negative ones included, read as undefined instead of throwing.
            if (index >= 0 && index < Items.Count)
            {
                return (ScriptObject)Items[index];
            }
            return this.engine.global.undefined;
        }
        public override void SetValue(int index, ScriptObject NewValue)
        {
            // Writing past the end pads with undefined: with two items, setting index 4 adds
            // indexes 2, 3 and 4, then replaces 4. Negative indexes throw.
            if (index >= 0)
            {
                while (index >= Items.Count)
                {
                    Items.Add(this.engine.global.undefined);
                }
                Items[index] = NewValue;
            }
            else
            {
                throw new ErrorException(new ErrorObject(new LangText("~ErrorArraySet"), engine));
            }
        }



        [Declared]
        public StringObject join(ScriptObject separator)
        {
            // Any separator that is not a String, undefined included, falls back to a comma; an
            // empty array gives null text.
            string Separated = null;
            string SeparateCharacter = ",";
            if (separator.className == "String")
            {
                SeparateCharacter = separator.ToString();

            }
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0)
                {
                    Separated = Separated + SeparateCharacter + ((ScriptObject)Items[i]).ToString();
                }
                else
                {
                    Separated = Separated + ((ScriptObject)Items[i]).ToString();
                }
            }
            return new StringObject(Separated, engine);
        }
        [Declared]
        public ScriptObject pop()
        {
            // An empty array yields undefined instead of an error; shift behaves the same way.
            if (this.Items.Count == 0)
            { return this.engine.global.undefined; ; }
            ScriptObject NewScriptObject = (ScriptObject)Items[Items.Count - 1];
            this.Items.RemoveAt(Items.Count - 1);
            return NewScriptObject;
        }
        [Declared]
        public ScriptObject insert(ScriptObject NewPosition, params ScriptObject[] NewValue)
        {
            // Every value goes in at the same position, so later arguments end up first: insert(1,
            // a, b) on [x, y] gives [x, b, a, y]. ArrayList rejects positions below zero or above
            // the count.
            int Position = Evaluate.GetInt(NewPosition);
            for (int i = 0; i < NewValue.Length; i++)
            {
                this.Items.Insert(Position, NewValue[i]);
            }
            return this.length;
        }
        [Declared]
        public ScriptObject push(params ScriptObject[] NewValue)
        {
            for (int i = 0; i < NewValue.Length; i++)
            {
                this.Items.Add(NewValue[i]);
            }
            // Returns the new length as a NumberObject, as insert and unshift also do.
            return this.length;
        }
        [Declared]
        public ScriptObject length
        {
            get
            {
                return new NumberObject(this.Items.Count, engine);
            }
        }
        [Declared]
        public ScriptObject indexOf(ScriptObject Value)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // Reference equality is checked first, then the element's CompareEquals operation;
                // the first match wins, and -1 means no match.
                if (Items[i] == Value)
                {
                    return new NumberObject(i, engine);
                }
                if (Items[i] is ScriptObject && Value != null)
                {
                    ScriptObject Check = ((ScriptObject)Items[i]).Operate(ElementTypes.CompareEquals, Value);
                    if (Evaluate.GetBoolean(Check))
                    {
                        return new NumberObject(i, engine);
                    }

                }

            }
            return new NumberObject(-1, engine);
        }
        [Declared]
        public ScriptObject reverse()
        {
            // Builds a new list and swaps it in, then returns this same array object.
            ArrayList Reversed = new ArrayList();
            for (int i = Items.Count - 1; i > -1; i--)
            {
                Reversed.Add(Items[i]);
            }
            this.Items = Reversed;
            return this;
        }
        [Declared]
        public ScriptObject shift()
        {
            if (this.Items.Count == 0)
            { return this.engine.global.undefined; ; }
            ScriptObject NewScriptObject = (ScriptObject)Items[0];
            this.Items.RemoveAt(0);
            return NewScriptObject;
        }
        [Declared]
        public ScriptObject slice(ScriptObject start, ScriptObject end)
        {
            ArrayObject Sliced = new ArrayObject(engine);
            int Start = 0;
            int End = this.Items.Count;
            // Non-Number arguments keep the defaults 0 and the length. Negative values count from
            // the end: with five items, slice(-2, undefined) gives Start 3 and End 5, so it
            // returns items 3 and 4.
            if (start.className == "Number")
            {
                Start = Evaluate.GetInt(start);
                if (Start < 0)
                {
                    Start = this.Items.Count + Start;
                }
            }
            if (end.className == "Number")
            {
                End = Evaluate.GetInt(end);
                if (End < 0)
                {
                    End = this.Items.Count + End;
                }
            }
            // Slicing an empty array, starting at or past the end, or ending before the start
            // throws; End equal to a valid Start passes this check and returns an empty array.
            if (End < 0 || Start < 0 || End < Start || End > this.Items.Count || Start >= this.Items.Count)
            {
                throw new ErrorException(new ErrorObject(new LangText("~ErrorArrayGet"), engine));
            }
            for (int i = Start; i < End; i++)
            {
                Sliced.push((ScriptObject)Items[i]);
            }
            return Sliced;
        }
        [Declared]
        public ScriptObject sort(ScriptObject comparefn)
        {
            ScriptObject Value;
            // Both branches bubble-sort in place: adjacent pairs swap when out of order, and
            // passes repeat until one makes no swap.
            if (comparefn.className == "Function")
            {
                bool Sorted = false;
                FunctionObject function = (FunctionObject)comparefn;
                do
                {
                    Sorted = false;
                    for (int i = 0; i < this.Items.Count - 1; i++)
                    {
                        Value = function.call(this, (ScriptObject)Items[i], (ScriptObject)Items[i + 1]);
                        // Only a Number result above zero swaps the pair; any other return value
                        // leaves it in place.
                        if (Value.className == "Number" && Evaluate.GetInt(Value) > 0)
                        {
                            Value = (ScriptObject)Items[i];
                            Items[i] = Items[i + 1];
                            Items[i + 1] = Value;
                            Sorted = true;
                        }

                    }
                }
                while (Sorted);
            }
            else
            {
                bool Sorted = false;
                do
                {
                    Sorted = false;
                    for (int i = 0; i < this.Items.Count - 1; i++)
                    {
                        // Without a compare function, elements are ordered by their ToString text,
                        // ignoring case.
                        if (string.Compare(((ScriptObject)Items[i]).ToString(), ((ScriptObject)Items[i + 1]).ToString(), true) > 0)
                        {
                            Value = (ScriptObject)Items[i];
                            Items[i] = Items[i + 1];
                            Items[i + 1] = Value;
                            Sorted = true;
                        }

                    }
                }
                while (Sorted);
            }
            return this;
        }
        [Declared]
        public ScriptObject splice(ScriptObject start, ScriptObject deletecount, params ScriptObject[] item)
        {
            ArrayObject Spliced = new ArrayObject(engine);
            int Start = 0;
            // This default is replaced below either way; a non-Number deletecount deletes from
            // Start to the end.
            int Delete = this.Items.Count;
            if (start.className == "Number")
            {
                Start = Evaluate.GetInt(start);
            }

            if (deletecount.className == "Number")
            {
                Delete = Evaluate.GetInt(deletecount);
            }
            else
            {
                Delete = this.Items.Count - Start;
            }
            // Start must point at an existing item, so inserting at the end or splicing an empty
            // array throws.
            if (Delete < 0 || Start < 0 || Start + Delete > Items.Count || Start >= this.Items.Count)
            {
                throw new ErrorException(new ErrorObject(new LangText("~ErrorArrayGet"), engine));
            }
            for (int i = 0; i < Delete; i++)
            {
                // Removing at Start each time works because later items shift down into that
                // index.
                Spliced.push((ScriptObject)Items[Start]);
                Items.RemoveAt(Start);
            }
            // Inserting backwards at Start keeps the argument order: splice(1, 1, a, b) on [x, y,
            // z] removes y, inserts b and then a, giving [x, a, b, z]; the removed items are
            // returned.
            for (int i = item.Length - 1; i >= 0; i--)
            {
                Items.Insert(Start, item[i]);
            }
            return Spliced;
        }
        [Declared]
        public ScriptObject unshift(params ScriptObject[] NewValue)
        {
            // The same reverse-order insertion as splice, so unshift(a, b) puts a first and b
            // second.
            for (int i = NewValue.Length - 1; i > -1; i--)
            {
                this.Items.Insert(0, NewValue[i]);
            }
            return this.length;
        }

        public override bool isEnumerable
        {
            get
            {
                return true;
            }
        }


        public override void Dispose()
        {
            // Elements are disposed before the base object.
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] is IDisposable)
                {
                    ((IDisposable)Items[i]).Dispose();
                }
            }
            base.Dispose();
        }
    }
}
