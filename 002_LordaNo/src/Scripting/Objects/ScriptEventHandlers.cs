namespace LordaNo.Scripting.Objects
{
	public delegate void ScriptAlertEventHandler(string Message);
	public delegate bool ScriptConfirmEventHandler(string Message);
	public delegate string ScriptPromptEventHandler(string Message, string DefaultValue);
}
namespace LordaNo.Scripting.Objects.Errors
{
	public delegate void ScriptErrorEventHandler(object Sender, ScriptErrorEventArgs Error);
}
