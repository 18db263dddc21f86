namespace LordaNo.Scripting.Objects
{
	/// <summary>
	/// A script value: ObjectBase and its kinds, Prototype and ForeignObject. Values are read and
	/// written whole through GetValue/SetValue, by index for arrays, and by name through
	/// getSubValue/setSubValue; Operate applies an operator.
	/// </summary>
	public interface ScriptObject
	{
		Engine engine { get; }
		bool native { get; }
		string className { get; set; }
		bool defined { get; set; }
		bool isError { get; }
		bool isEnumerable { get; }
		ScriptObject prototype { get; }
		ScriptObject constructor { get; }
		bool remove(string Name);
		void initialise(RunBlock RB);
		ScriptObject GetValue(int index);
		void SetValue(int index, ScriptObject NewValue);
		object GetValue();
		void SetValue(object NewValue);
		ScriptObject getSubValue(string Name, RunBlock RB);
		void setSubValue(string Name, RunBlock RB, ScriptObject NewValue);
		bool hasProperty(string Name);
		ScriptObject hasOwnProperty(ScriptObject Name);
		ScriptObject propertyIsEnumerable(ScriptObject Name);
		ScriptObject toString();
		ScriptObject Operate(ElementTypes E);
		ScriptObject Operate(ElementTypes E, ScriptObject A);
	}
}
