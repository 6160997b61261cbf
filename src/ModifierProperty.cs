using System;

/// <summary>
/// One named modifier setting; Value holds a bool, float or int.
/// </summary>
[Serializable]
public class ModifierProperty {
	public string Name;
	public object Value;
	
	public ModifierProperty(string name, object value) {
		Name = name;
		Value = value;
	}
	
	public ModifierProperty Clone() {
		return new ModifierProperty(Name, Value);
	}
}
