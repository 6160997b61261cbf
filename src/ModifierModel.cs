using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// Base of the modifiers on items and tracks: a named property list, "IsEnabled" first, and the
/// Modify passes that rewrite a cache.
/// </summary>
[Serializable]
public abstract class ModifierModel {
	
	protected List<ModifierProperty> _propertyList;
	
	[JsonConverter(typeof(StringEnumConverter))]
	public ModifierType ModifierType { get; set; }
	public List<ModifierProperty> PropertyList {
		get {
			return _propertyList;
		}
		set {
			_propertyList = value;
		}
	}
	
	public abstract ModifierModel Clone();
	public abstract List<ValueTime> Modify(List<ValueTime> valueTimeList);
	/// <summary>
	/// Only the Master track's modifiers get transforms, and it takes Banking alone, which
	/// overrides this; the other kinds, when enabled, return a new list with the same transforms and
	/// times.
	/// </summary>
	public virtual List<TransformTime> Modify(List<TransformTime> transformTimeList) {
		if (GetBoolProperty("IsEnabled")) {
			return transformTimeList.Select(x => new TransformTime(x.Transform, x.Time)).ToList();
		}
		return transformTimeList;
	}
	
	/// <summary>
	/// Values read back from a document come as bool, double or long, so they are converted.
	/// </summary>
	public bool GetBoolProperty(string name) {
		return Convert.ToBoolean(_propertyList.Find(x => x.Name == name).Value);
	}
	
	public float GetFloatProperty(string name) {
		return Convert.ToSingle(_propertyList.Find(x => x.Name == name).Value);
	}
	
	/// <summary>
	/// Returns a copy of the property list with one property set; the model itself is left as it
	/// is, so a command can apply the copy and undo back to the old list.
	/// </summary>
	public List<ModifierProperty> SetProperty<T>(string name, T value) {
		List<ModifierProperty> propertyList = _propertyList.Select(x => x.Clone()).ToList();
		propertyList.Find(x => x.Name == name).Value = value;
		return propertyList;
	}
	
	public delegate void ModifierModelEvent(object sender, EventArgs e);
	static public event ModifierModelEvent OnModified;
	public void Modified() {
		if (OnModified != null) {
			OnModified(this, new EventArgs());
		}
	}
}
