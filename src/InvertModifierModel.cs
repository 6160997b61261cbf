/*
 * Reflects each value in a value-time list about a pivot and keeps the times. It reads IsEnabled
 * and Pivot from the property list on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Mirrors each value about Pivot: 2 * Pivot - value.
/// </summary>
[Serializable]
public class InvertModifierModel : ModifierModel {
	
	[JsonConstructor]
	InvertModifierModel() {
		ModifierType = ModifierType.Invert;
	}
	
	public InvertModifierModel(float pivot) : this() {
		_propertyList = new List<ModifierProperty>();
		_propertyList.Add(new ModifierProperty("IsEnabled", true));
		_propertyList.Add(new ModifierProperty("Pivot", pivot));
	}
	
	// Interface
	public override ModifierModel Clone() {
		return new InvertModifierModel {
			PropertyList = PropertyList.Select(x => x.Clone()).ToList()
		};
	}
	
	public override List<ValueTime> Modify(List<ValueTime> valueTimeList) {
		if (GetBoolProperty("IsEnabled")) {
			float pivot = GetFloatProperty("Pivot");
			// With pivot 2, a value of 5 becomes 2 * 2 - 5 = -1. A pivot of 0 simply negates.
			return valueTimeList.Select(x => new ValueTime(2 * pivot - x.Value, x.Time)).ToList();
		}
		// When disabled, the input list itself is returned, not a copy.
		return valueTimeList;
	}
}
