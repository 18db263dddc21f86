namespace LordaNo.Scripting.Objects
{
	/// <summary>
	/// A host object that gives scripts its own type name in place of its .NET type name.
	/// </summary>
	public interface IDeclaredName
	{
		string Name { get; }
	}

	/// <summary>
	/// A host type that fills itself from a script value when one is written to a property of its
	/// type.
	/// </summary>
	public interface FromObjectConverter
	{
		void FromObject(object Value);
	}
}
