/*
 * Clamps each value in a value-time list to optional lower and upper bounds while keeping the
 * times. On every Modify it reads its five settings from the property list by name. Each setting
 * can be switched on or off separately, and the whole modifier does nothing when IsEnabled is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Limits values to MinClamp and MaxClamp, each only where its toggle is on.
/// </summary>
[Serializable]
public class ClampModifierModel : ModifierModel {
	
	/// <summary>
	/// Used by JSON and by Clone. It sets only the type, and the property list comes from the
	/// deserializer or the object initializer.
	/// </summary>
	[JsonConstructor]
	ClampModifierModel() {
		ModifierType = ModifierType.Clamp;
	}
	
	public ClampModifierModel(bool isMinClamp, float minClamp, bool isMaxClamp, float maxClamp) : this() {
		_propertyList = new List<ModifierProperty>();
		_propertyList.Add(new ModifierProperty("IsEnabled", true));
		_propertyList.Add(new ModifierProperty("IsMinClamp", isMinClamp));
		_propertyList.Add(new ModifierProperty("MinClamp", minClamp));
		_propertyList.Add(new ModifierProperty("IsMaxClamp", isMaxClamp));
		_propertyList.Add(new ModifierProperty("MaxClamp", maxClamp));
	}
	
	// Interface
	public override ModifierModel Clone() {
		// Each property is cloned, so changing the copy leaves this modifier as it is.
		return new ClampModifierModel {
			PropertyList = PropertyList.Select(x => x.Clone()).ToList()
		};
	}
	
	public override List<ValueTime> Modify(List<ValueTime> valueTimeList) {
		if (GetBoolProperty("IsEnabled")) {
			bool isMinClamp = GetBoolProperty("IsMinClamp");
			float minClamp = GetFloatProperty("MinClamp");
			bool isMaxClamp = GetBoolProperty("IsMaxClamp");
			float maxClamp = GetFloatProperty("MaxClamp");
			List<ValueTime> modifiedValueTimeList = new List<ValueTime>();
			foreach (ValueTime valueTime in valueTimeList) {
				float value = valueTime.Value;
				// The minimum is applied before the maximum. With min 5, max 3 and both on, a
				// value of 1 goes to 5 and then to 3.
				if (isMinClamp && value < minClamp) {
					value = minClamp;
				}
				if (isMaxClamp && value > maxClamp) {
					value = maxClamp;
				}
				modifiedValueTimeList.Add(new ValueTime(value, valueTime.Time));
			}
			return modifiedValueTimeList;
		}
		// When disabled, the input list itself is returned, not a copy.
		return valueTimeList;
	}
}
