namespace LordaNo.Scripting.Objects
{
	/// <summary>
	/// How a member marked Declared is exposed: as a prototype member, a static member or the
	/// constructor of its type.
	/// </summary>
	public enum DeclaredTypes
	{
		Normal,
		Static,
		Constructor
	}
}
