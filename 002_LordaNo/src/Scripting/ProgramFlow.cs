/*
 * Tells how a statement ended: a flow type with an optional label, or, from the value constructor,
 * always Return with its value.
 */
using LordaNo.Scripting.Objects;
namespace LordaNo.Scripting
{
	public struct ProgramFlow
	{
		public FlowTypes FlowType;
		public string Label;
		public ScriptObject ReturnValue;
		public ProgramFlow(FlowTypes NewFlowType, string NewLabel)
		{
			FlowType=NewFlowType;
			Label=NewLabel;
			ReturnValue= null;
		}
		public ProgramFlow(FlowTypes NewFlowType)
		{
			FlowType=NewFlowType;
			Label=null;
			ReturnValue= null;
		}
		public ProgramFlow(ScriptObject NewReturn)
		{
			FlowType=FlowTypes.Return;
			Label=null;
			ReturnValue=NewReturn;
		}
	}
}
