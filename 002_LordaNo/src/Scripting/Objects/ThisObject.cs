using PeldeLia;
namespace LordaNo.Scripting.Objects
{
	/// <summary>
	/// Forwards every member read and write to the current run block's variables, so the members of
	/// this are the variables in scope.
	/// </summary>
	public sealed class ThisObject:ObjectBase
	{
		public ThisObject(Engine NewEngine):base("Global",NewEngine)
		{
			defined=true;
		}
		public override ScriptObject getSubValue(string Name, RunBlock RB)
		{
			return (RB[Name]);
		}
		public override void setSubValue(string Name, RunBlock RB, ScriptObject NewValue)
		{
			RB[Name]=NewValue;
		}
		/// <summary>
		/// Takes no prototype, since its members are the variables in scope and no type is
		/// registered under its class name.
		/// </summary>
		public override void initialise(RunBlock RB)
		{
		}
	}
}
