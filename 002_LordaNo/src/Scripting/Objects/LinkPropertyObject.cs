/*
 * Forwards reads and writes of one named member to another script object through getSubValue and
 * setSubValue, passing null as the second argument each time. Any exception from either call is
 * written out through Tools.WriteLine and rethrown as a script error naming the member. Reads
 * always go back to the linked object, so they return its current value.
 */
using System;
using LordaNo.Scripting.Objects.Errors;
using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Scripting.Objects
{
    public sealed class LinkPropertyObject: ObjectBase {
        private ScriptObject MyGlobal;
        private string MemberName;

        public LinkPropertyObject(string NewMemberName, ScriptObject FO, Engine NewEngine)
            : base("Property", NewEngine)
        {
            MemberName = NewMemberName;
            MyGlobal = FO;
        }

        public ScriptObject getPropertyValue() {
            try {
                return MyGlobal.getSubValue(MemberName, null);
            } catch(Exception e){
                Tools.WriteLine(e);
                throw new ErrorException(new ErrorObject(
                    new LangText("~ErrorVariableGet," + MemberName), engine));
            }
        }

        public void setPropertyValue(ScriptObject NewValue) {
            try {
                MyGlobal.setSubValue(MemberName, null, NewValue);
            } catch (Exception e) {
                Tools.WriteLine(e);
                throw new ErrorException(new ErrorObject(
                    new LangText("~ErrorPropertySet," + MemberName), engine));
            }
        }
    }
}
